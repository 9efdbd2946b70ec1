/*
 * Binds a text box editor to a grid cell and holds two text fields and a cancel flag; p_TextBox
 * casts the base control back to MyTextBox.
 */
using System.Drawing;

namespace CommonControls
{
    public class MyDynCtrl_TextBox : MyDynCtrl
    {
        public string m_Text = string.Empty;
        public string m_Text_Initial = string.Empty;
        public bool m_Cancled;

        public MyDynCtrl_TextBox(MyTextBox TextBox, MyGridCell Cell, Rectangle CellRect, Point CellIndex)
            : base(GridCellCtrlType.TextBox, TextBox, Cell, CellRect, CellIndex)
        {
        }

        public MyTextBox p_TextBox
        {
            get { return (MyTextBox)m_Ctrl; }
        }
    }
}
