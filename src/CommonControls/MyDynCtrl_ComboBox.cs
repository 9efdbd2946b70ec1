/*
 * Binds a combo box editor to a grid cell, with the control kind fixed to ComboBox.
 */
using System.Drawing;

namespace CommonControls
{
    public class MyDynCtrl_ComboBox : MyDynCtrl
    {
        public MyDynCtrl_ComboBox(MyComboBox ComboBox, MyGridCell Cell, Rectangle CellRect, Point CellIndex)
            : base(GridCellCtrlType.ComboBox, ComboBox, Cell, CellRect, CellIndex)
        {
        }
    }
}
