/*
 * Lets the user reorder a set of grid rows by hand and returns the new order in the same list.
 * OnInitCtrls loads a local grid with a new list built from the shared row list and with the
 * columns of a source grid, both found through FindParam, and ties four move buttons to it.
 * OnReadCtrlData then empties the shared list and refills it in the grid's current order.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.UserControls
{
    public class MyCtrl_UserDefSort : MyUserControl
    {
        private MyGrid  m_Grid;
        private Panel   m_Panel_Btn;
        private Button  m_Btn_Top;
        private Button  m_Btn_Up;
        private Button  m_Btn_Down;
        private Button  m_Btn_Bottom;

        /// <summary>
        /// Looked up through FindParam on each access rather than cached. OnReadCtrlData changes
        /// this list's contents in place.
        /// </summary>
        private MyList<MyGridRowBase> p_Rows
        {
            get { return FindParam<MyList<MyGridRowBase>>(); }
        }

        public MyCtrl_UserDefSort(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            m_Grid          = new MyGrid();
            m_Panel_Btn     = new Panel();
            m_Btn_Top       = new Button();
            m_Btn_Up        = new Button();
            m_Btn_Down      = new Button();
            m_Btn_Bottom    = new Button();

            SuspendLayout();

            m_Grid.Dock     = DockStyle.Fill;
            m_Grid.Name     = "m_Grid";

            // The three arrays are parallel, so button i gets command i and caption i. Buttons
            // stack 32 pixels apart at y = 6, 38, 70 and 102 with height 26, which leaves 6-pixel
            // gaps. The 112-pixel panel is the 100-pixel button plus 6 on each side.
            Button[] buttons = { m_Btn_Top, m_Btn_Up, m_Btn_Down, m_Btn_Bottom };
            GridCmd[] cmds = { GridCmd.MoveTop, GridCmd.MoveUp, GridCmd.MoveDown, GridCmd.MoveBottom };
            string[] texts = { MyCult.GetStr(StrID.Top), "\u2191", "\u2193", MyCult.GetStr(StrID.Bottom) };
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].Location = new Point(6, 6 + i * 32);
                buttons[i].Size     = new Size(100, 26);
                buttons[i].Tag      = cmds[i];
                buttons[i].Text     = texts[i];
                buttons[i].UseVisualStyleBackColor = true;
                m_Panel_Btn.Controls.Add(buttons[i]);
            }

            m_Panel_Btn.Dock    = DockStyle.Right;
            m_Panel_Btn.Width   = 112;
            m_Panel_Btn.Name    = "m_Panel_Btn";

            BackColor   = Color.White;
            Controls.Add(m_Grid);
            Controls.Add(m_Panel_Btn);
            Name        = "MyCtrl_UserDefSort";
            Size        = new Size(600, 400);

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnInitCtrls()
        {
            MyGrid source = FindParam<MyGrid>();
            m_Grid.BindCtrls(m_Btn_Top, m_Btn_Up, m_Btn_Down, m_Btn_Bottom);
            // The grid receives a new list rather than p_Rows itself, so p_Rows keeps its order
            // until OnReadCtrlData. The flags hide line numbers and turn on user-defined sorting.
            m_Grid.QuickLoad(new MyGridData(new MyList<MyGridRowBase>(p_Rows), source.p_Data.p_Columns), GridFlag.NoLineNumber | GridFlag.UserDefSort);
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            // Clearing and refilling keeps the same list object the parameter holds, so whoever
            // supplied it sees the user's order. This read always returns true.
            p_Rows.Clear();
            p_Rows.AddRange(m_Grid.p_Data.p_Rows);
            return true;
        }
    }
}
