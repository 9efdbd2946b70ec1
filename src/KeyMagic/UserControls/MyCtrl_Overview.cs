/*
 * Shows a read-only, two-column grid of descriptions and values for the current layout's overview
 * entries. Rows are rebuilt on every heavy load, and again on overview or language events while
 * the database cluster is open. For each entry, NewRows loads that table's current record. A table
 * entry adds a heading plus one row per overview field of its module, and an article entry adds an
 * article heading plus one article row; with no current record, only the heading appears.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using MyRecB = KeyMagic.Sources.DataBase.MyDbMaster<KeyMagic.Sources.DataBase.TblID_Main, KeyMagic.Sources.DataBase.FldID_Main>.MyRecB;

namespace KeyMagic.UserControls
{
    public partial class MyCtrl_Overview : MyUserControl
    {
        public MyCtrl_Overview(MyUserCtrlInitData InitData)
            : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            InitializeComponent();
        }

        public override void OnInitCtrls()
        {
            RefreshToolStripItems(p_Strip, CreateToolStripLabel(null, StrID.Overview));
            // Columns and flags come from GridActionHandler. Rows are supplied later by
            // OnHeavyLoadData and OnProgEventCtrl.
            myGrid1.BindGridData(GridActionHandler);
        }

        public override void OnHeavyLoadData(bool SetFocus)
        {
            myGrid1.HeavyLoad(NewRows());
        }

        public override void OnProgEventCtrl(object Sender, CtrlFlag Flags)
        {
            base.OnProgEventCtrl(Sender, Flags);
            // The open check stops the rows from being rebuilt, and records loaded, while no
            // database is open.
            if ((Flags & (CtrlFlag.Overview | CtrlFlag.Language)) != 0 && DbM_Cluster.M.m_IsOpen)
            {
                myGrid1.HeavyLoad(NewRows());
            }
        }

        private object GridActionHandler(MyGrid Grid, GridAction Action, MyGridActionArg Arg)
        {
            switch (Action)
            {
                case GridAction.GetFlags:
                    // Display only: no line numbers, no row selection, no hot cell, read-only, and
                    // nothing selected after loading.
                    return GridFlag.NoLineNumber | GridFlag.NoSel_Row | GridFlag.NoHotCell | GridFlag.IsRO | GridFlag.NoSelectAfterLoad;

                case GridAction.GetColumns:
                    return new MyList<MyGridColumnBase>
                    {
                        new MyGridCol_ProgInfos(FldID_Main.NoTbl_ProgInfos_Description),
                        new MyGridCol_ProgInfos(FldID_Main.NoTbl_ProgInfos_Value)
                    };
            }
            return null;
        }

        private MyList<MyGridRowBase> NewRows()
        {
            MyList<MyGridRowBase> Rows = new MyList<MyGridRowBase>();
            foreach (MyOverviewInfo Info in p_Lay.GetOverviewInfos())
            {
                // Loaded before the switch because both entry types need it; null means the table
                // has no current record.
                MyRecB Rec = Info.p_Tbl.LoadRec_Current();
                switch (Info.p_Type)
                {
                    // Entry types other than Table and Article add no rows, because the switch has
                    // no default case.
                    case OverviewType.Table:
                        Rows.Add(new MyGridRow_ProgInfos(Info.p_Tbl.p_Text));
                        if (Rec != null)
                        {
                            foreach (MyFldMain Fld in Info.p_Tbl.p_Module.GetList_Overview())
                            {
                                Rows.Add(new MyGridRow_ProgInfos(Fld.p_Text, Rec.GetText_Disp(Fld)));
                            }
                        }
                        break;

                    case OverviewType.Article:
                        Rows.Add(new MyGridRow_ProgInfos(StrID.Article));
                        if (Rec != null)
                        {
                            // Key tables use the key article field, and every other table uses the
                            // cylinder article field.
                            MyFldMain Fld = MyFldMain.Get(Info.p_Tbl.p_TblID == TblID_Main.Key ? FldID_Main.Key_Article_VirtDisp : FldID_Main.Cyl_Article_VirtDisp);
                            Rows.Add(new MyGridRow_ProgInfos(Fld.p_Text, Rec.GetText_Disp(Fld)));
                        }
                        break;
                }
            }
            return Rows;
        }
    }
}
