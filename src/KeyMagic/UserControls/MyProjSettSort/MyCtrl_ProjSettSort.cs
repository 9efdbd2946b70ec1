/*
 * Edits a sort definition with two grids. A fifth button flips the direction of the selected sort
 * fields in the second grid. A check box chooses between sorting by those fields and sorting by
 * input order. The name, both lists and the sort mode all live on a MyDlgData_SettSort parameter.
 * The check box is shown only for a module table that allows a user-defined sort, and only a
 * visible box writes the mode back on read. Favorite changes are passed to
 * MyDlgData_User_Template's tree methods, using the form's tree control and this layout.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.UserControls.MyProjSettSort
{
    public class MyCtrl_ProjSettSort : MyCtrl_Consolidate
    {
        #region Controls

        private Button          m_Btn_Direction;
        private CheckBox        m_CheckBox_InputOrder;

        #endregion

        private MyDlgData_SettSort p_Data
        {
            get { return FindParam<MyDlgData_SettSort>(); }
        }

        protected override bool p_HasData
        {
            get { return p_Data != null; }
        }

        protected override string p_DataName
        {
            get { return p_Data.p_Name; }
            set { p_Data.p_Name = value; }
        }

        protected override MyGridData p_GridData1
        {
            get { return p_Data == null ? null : p_Data.p_GridData1; }
        }

        protected override MyGridData p_GridData2
        {
            get { return p_Data == null ? null : p_Data.p_GridData2; }
        }

        protected override bool p_IsFavorite
        {
            // The control counts as the favorite variant only when its layout ID is
            // Sett_SortFavorite.
            get { return p_Lay.p_ID == LayoutID.Sett_SortFavorite; }
        }

        protected override Button[] p_ListBtns
        {
            // Adds the direction button as a fifth entry in the button list used by the base
            // setup.
            get { return new[] { m_Btn_Add, m_Btn_Remove, m_Btn_Up, m_Btn_Down, m_Btn_Direction }; }
        }

        public MyCtrl_ProjSettSort(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            // Both controls are created ahead of base.OnInitDesignerCode, so they already exist if
            // the base setup reads p_ListBtns, which returns m_Btn_Direction.
            m_Btn_Direction         = new Button();
            m_CheckBox_InputOrder   = new CheckBox();

            base.OnInitDesignerCode();

            m_Btn_Direction.Text    = "\u2191\u2193";
            m_Btn_Direction.Click  += new EventHandler(_OnDirectionClick);

            m_CheckBox_InputOrder.Location  = new Point(440, 8);
            m_CheckBox_InputOrder.Size      = new Size(250, 22);
            // m_Panel_Top comes from the base class, so the check box can only be added after the
            // base call has run.
            m_Panel_Top.Controls.Add(m_CheckBox_InputOrder);
        }

        public override void OnInitCtrls()
        {
            base.OnInitCtrls();
            m_CheckBox_InputOrder.Text = MyCult.GetStr(StrID.UserDefSort);
        }

        public override void OnWriteCtrlData()
        {
            if (p_Data == null) return;
            MyTblMain_Module Tbl    = FindParam<MyTblMain_Module>();
            // Hidden when there is no module table or the table cannot have a user-defined sort;
            // the checked state still mirrors p_Mode.
            m_CheckBox_InputOrder.Visible = Tbl != null && Tbl.p_CanHaveUserDefSort;
            m_CheckBox_InputOrder.Checked = p_Data.p_Mode == SortMode.SortByInputOrder;

            base.OnWriteCtrlData();
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            // While the box is hidden, p_Mode is left as it was rather than being reset to
            // SortByFld.
            if (p_Data != null && m_CheckBox_InputOrder.Visible)
                p_Data.p_Mode = m_CheckBox_InputOrder.Checked ? SortMode.SortByInputOrder : SortMode.SortByFld;
            return base.OnReadCtrlData(Reason);
        }

        protected override void OnFavorite(bool New)
        {
            if (New) MyDlgData_User_Template.Tree_NewSortFavorite(p_Form.p_TreeCtrl, p_Lay);
            else     MyDlgData_User_Template.Tree_DelSortFavorite(p_Form.p_TreeCtrl, p_Lay);
        }

        private void _OnDirectionClick(object sender, EventArgs e)
        {
            // Only rows whose data is a MySortFldB are toggled; any other row is skipped by the
            // as-cast. The direction is changed on the sort field in place, so no list is
            // reordered and only a redraw follows.
            foreach (MyGridRowBase Row in m_Grid2.GetSelected())
            {
                MyDbMaster<TblID_Main, FldID_Main>.MySortFldB SortFld = Row.p_Data as MyDbMaster<TblID_Main, FldID_Main>.MySortFldB;
                if (SortFld != null)
                    SortFld.m_Direction = SortFld.m_Direction == SortDirection.Ascending ? SortDirection.Descending : SortDirection.Ascending;
            }
            m_Grid2.Refresh();
        }
    }
}
