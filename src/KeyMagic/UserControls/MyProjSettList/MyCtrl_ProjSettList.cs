/*
 * Moves rows between two grid-data lists shown in the two panes of a split container, and reorders
 * rows within the second list. The add and remove buttons move every selected row from one list to
 * the other and re-sort the receiving list when it has a comparer. The up and down buttons shift
 * the single selected row of the second list by one position. The lists come from the p_ListDict1
 * and p_ListDict2 dictionaries of a MyDlgData_User_Template parameter, indexed first by the module
 * table and then by the list type. Both getters are virtual, as is p_ListBtns. All changes are
 * made directly on the row lists, so OnReadCtrlData has nothing to copy back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.UserControls.MyProjSettList
{
    public class MyCtrl_ProjSettList : MyUserControl
    {
        #region Controls

        protected SplitContainer  m_Split;
        protected MyGrid          m_Grid1;
        protected MyGrid          m_Grid2;
        protected Panel           m_Panel_Btn;
        protected Button          m_Btn_Add;
        protected Button          m_Btn_Remove;
        protected Button          m_Btn_Up;
        protected Button          m_Btn_Down;

        #endregion

        /// <summary>
        /// Evaluated anew on every access, so each button click works on the current lists. Gives
        /// null when either the template data or the module table parameter is absent; otherwise it
        /// indexes the first dictionary by table, then by the MyListType parameter.
        /// </summary>
        protected virtual MyGridData p_GridData1
        {
            get
            {
                MyDlgData_User_Template Data = FindParam<MyDlgData_User_Template>();
                MyTblMain_Module Tbl = FindParam<MyTblMain_Module>();
                return Data == null || Tbl == null ? null : Data.p_ListDict1[Tbl][FindParam<MyListType>()];
            }
        }

        /// <summary>
        /// Same lookup as p_GridData1, but through the second dictionary.
        /// </summary>
        protected virtual MyGridData p_GridData2
        {
            get
            {
                MyDlgData_User_Template Data = FindParam<MyDlgData_User_Template>();
                MyTblMain_Module Tbl = FindParam<MyTblMain_Module>();
                return Data == null || Tbl == null ? null : Data.p_ListDict2[Tbl][FindParam<MyListType>()];
            }
        }

        /// <summary>
        /// Built on every call. OnInitDesignerCode lays out and adds whatever this returns, so an
        /// override that adds buttons must create them before that method runs.
        /// </summary>
        protected virtual Button[] p_ListBtns
        {
            get { return new[] { m_Btn_Add, m_Btn_Remove, m_Btn_Up, m_Btn_Down }; }
        }

        public MyCtrl_ProjSettList(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            m_Split         = new SplitContainer();
            m_Grid1         = new MyGrid();
            m_Grid2         = new MyGrid();
            m_Panel_Btn     = new Panel();
            m_Btn_Add       = new Button();
            m_Btn_Remove    = new Button();
            m_Btn_Up        = new Button();
            m_Btn_Down      = new Button();

            SuspendLayout();

            m_Grid1.Dock    = DockStyle.Fill;
            // The tags let the single shared _GridActionHandler tell the two grids apart.
            m_Grid1.Tag     = ItemTag.Grid1;
            m_Grid2.Dock    = DockStyle.Fill;
            m_Grid2.Tag     = ItemTag.Grid2;

            m_Split.Dock    = DockStyle.Fill;
            m_Split.Panel1.Controls.Add(m_Grid1);
            m_Split.Panel2.Controls.Add(m_Grid2);

            // Lays the buttons out left to right, 60 pixels wide with 6-pixel gaps: x = 6, 72,
            // 138, 204, and 270 for a fifth button.
            int x = 6;
            foreach (Button b in p_ListBtns)
            {
                b.Location  = new Point(x, 6);
                b.Size      = new Size(60, 26);
                b.UseVisualStyleBackColor = true;
                x += 66;
            }
            m_Btn_Add.Text      = "\u2192";
            m_Btn_Remove.Text   = "\u2190";
            m_Btn_Up.Text       = "\u2191";
            m_Btn_Down.Text     = "\u2193";
            m_Btn_Add.Click    += new EventHandler(_OnAddClick);
            m_Btn_Remove.Click += new EventHandler(_OnRemoveClick);
            m_Btn_Up.Click     += new EventHandler(_OnUpClick);
            m_Btn_Down.Click   += new EventHandler(_OnDownClick);

            m_Panel_Btn.Dock    = DockStyle.Bottom;
            m_Panel_Btn.Height  = 38;
            m_Panel_Btn.Controls.AddRange(p_ListBtns);

            BackColor   = Color.White;
            Dock        = DockStyle.Fill;
            // The split container is added before the button panel so that, when docking from the
            // back, the 38-pixel bottom panel is placed first and the split fills the remaining
            // space.
            Controls.Add(m_Split);
            Controls.Add(m_Panel_Btn);
            Name        = GetType().Name;

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnWriteCtrlData()
        {
            MyGridData Data1 = p_GridData1;
            MyGridData Data2 = p_GridData2;
            // Both lists are needed; if either is missing, neither grid is bound or loaded.
            if (Data1 == null || Data2 == null) return;

            m_Grid1.BindGridData(new GridActionHandler(_GridActionHandler), Data1);
            m_Grid2.BindGridData(new GridActionHandler(_GridActionHandler), Data2);
            m_Grid1.QuickLoad(Data1);
            m_Grid2.QuickLoad(Data2);
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            return true;
        }

        private object _GridActionHandler(MyGrid Grid, GridAction Action, MyGridActionArg Arg)
        {
            switch (Action)
            {
            // The first grid is sorted, multi-select and without line numbers. The second is
            // multi-select only and leaves out Sort, which fits the up and down buttons that
            // reorder that list by position.
            case GridAction.GetFlags: return (ItemTag)Grid.Tag == ItemTag.Grid1 ? GridFlag.Sort | GridFlag.MultiSelect | GridFlag.NoLineNumber : GridFlag.MultiSelect;
            }
            return null;
        }

        /// <summary>
        /// An empty selection does nothing. Otherwise each selected row is removed from the source
        /// list and appended to the target, both grids are reloaded, and the moved rows are
        /// selected again in the target so they stay highlighted.
        /// </summary>
        private static void _Move(MyGrid From, MyGridData DataFrom, MyGrid To, MyGridData DataTo)
        {
            MyList<MyGridRowBase> Rows = From.GetSelected();
            if (Rows.Count == 0) return;

            foreach (MyGridRowBase Row in Rows)
            {
                DataFrom.p_Rows.Remove(Row);
                DataTo.p_Rows.Add(Row);
            }
            // Only the target is re-sorted, since removing rows does not disturb the order of the
            // source. With no comparer, moved rows stay appended at the end in the order they were
            // selected.
            if (DataTo.p_Comparer != null) DataTo.p_Rows.Sort(DataTo.p_Comparer);

            From.QuickLoad(DataFrom);
            To.QuickLoad(DataTo);
            To.SelectByRows(Rows);
        }

        /// <summary>
        /// Acts only when exactly one row of the second grid is selected. Example: with rows [A, B,
        /// C], B selected and Step -1, i = 1 and j = 0; removing B gives [A, C], and inserting at 0
        /// gives [B, A, C].
        /// </summary>
        private void _MoveInList(int Step)
        {
            MyGridData Data2 = p_GridData2;
            MyList<MyGridRowBase> Rows = m_Grid2.GetSelected();
            if (Data2 == null || Rows.Count != 1) return;

            int i = Data2.p_Rows.IndexOf(Rows[0]);
            int j = i + Step;
            // Stops when the row is not in the list (i = -1), when it is already first and moving
            // up (j = -1), or when it is already last and moving down (j = Count).
            if (i < 0 || j < 0 || j >= Data2.p_Rows.Count) return;

            Data2.p_Rows.RemoveAt(i);
            Data2.p_Rows.Insert(j, Rows[0]);
            m_Grid2.QuickLoad(Data2);
            // Reselects the moved row, so repeated clicks keep moving the same row.
            m_Grid2.SelectByRows(Rows);
        }

        private void _OnAddClick(object sender, EventArgs e)
        {
            if (p_GridData1 != null) _Move(m_Grid1, p_GridData1, m_Grid2, p_GridData2);
        }

        private void _OnRemoveClick(object sender, EventArgs e)
        {
            if (p_GridData1 != null) _Move(m_Grid2, p_GridData2, m_Grid1, p_GridData1);
        }

        private void _OnUpClick(object sender, EventArgs e)
        {
            _MoveInList(-1);
        }

        private void _OnDownClick(object sender, EventArgs e)
        {
            _MoveInList(1);
        }
    }
}
