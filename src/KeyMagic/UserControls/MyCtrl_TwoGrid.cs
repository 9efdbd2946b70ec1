/*
 * Shows two grids for the current record of the master table: myGrid1 is loaded with the Con list
 * and myGrid2 with the NotCon list, both produced by a single LoadList_TwoGrid call. Remove works
 * from myGrid1 and Add from myGrid2. Both run through MyMainAction with a parameter array that
 * also names the opposite grid. Afterwards the buttons of both grids are refreshed and an Overview
 * control event is fired. p_Tbl and p_MasterTbl are read from the current layout on each access,
 * and p_Tbl supplies the grid columns, sort updates and comparer.
 */
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using MyRecB = KeyMagic.Sources.DataBase.MyDbMaster<KeyMagic.Sources.DataBase.TblID_Main, KeyMagic.Sources.DataBase.FldID_Main>.MyRecB;

namespace KeyMagic.UserControls.MyTwoGridCtrl
{
    public partial class MyCtrl_TwoGrid : MyUserControl
    {
        public MyCtrl_TwoGrid(MyUserCtrlInitData InitData)
            : base(InitData)
        {
        }

        public MyTblMain_Module p_Tbl
        {
            get { return p_Lay.p_Tbl; }
        }

        public MyTblMain_Module p_MasterTbl
        {
            get { return p_Lay.p_PrevTbl; }
        }

        private LoadRecFlag p_SideFlag
        {
            // The side comes from the name of the layout ID. An ID whose ToString ends in "_SideB"
            // (for example Foo_SideB) loads side B; any other ID loads side A.
            get { return p_Lay.p_ID.ToString().EndsWith("_SideB") ? LoadRecFlag.Load_SideB : LoadRecFlag.Load_SideA; }
        }

        #region Layout

        public override void OnInitDesignerCode()
        {
            InitializeComponent();
        }

        public override void OnInitCtrls()
        {
            // OnRefreshCtrls runs first, so texts, button visibility and grid bindings exist
            // before the menus are attached. myGrid1's menu offers Rem, and myGrid2's offers Add.
            OnRefreshCtrls();
            myGrid1.ContextMenuStrip = OnCreateContextMenuStrip(new object[] { MainAction.Rem, MainAction.Goto, MainAction.Separator, MainAction.Print, MainAction.Grid_ClipBoard_Copy, MainAction.SelectAll });
            myGrid2.ContextMenuStrip = OnCreateContextMenuStrip(new object[] { MainAction.Add, MainAction.Goto, MainAction.Separator, MainAction.Print, MainAction.Grid_ClipBoard_Copy, MainAction.SelectAll });
        }

        public override void OnRefreshCtrls()
        {
            myLabel1.Text = MyCult.GetStr(StrID.Con);
            myLabel1.p_Image = p_Tbl.p_Img;
            myLabel2.Text = MyCult.GetStr(StrID.Available);
            myLabel2.p_Image = p_Tbl.p_Img;
            button_Rem.Text = MyCult.GetStr(StrID.Remove);
            button_Add.Text = MyCult.GetStr(StrID.Add);
            // The buttons show only when the layout supports add and remove and the privilege
            // check allows it. Both buttons take one value, so they are always both visible or
            // both hidden.
            button_Rem.Visible = button_Add.Visible = MyLayout.HasAddRemBtn(p_Lay.p_ID) && MyPrivilege.CanAddOrRem(p_Lay.p_ID);

            RefreshToolStripItems(p_Strip, CreateToolStripLabel(null, p_InitData));
            myGrid1.BindGridData(GridActionHandler);
            myGrid2.BindGridData(GridActionHandler);
            // Each grid is bound to the button for its own action: myGrid1 to Remove, myGrid2 to
            // Add.
            myGrid1.BindCtrls(button_Rem);
            myGrid2.BindCtrls(button_Add);
        }

        public override void OnHeavyLoadData(bool SetFocus)
        {
            MyList<MyGridRowBase> Con;
            MyList<MyGridRowBase> NotCon;
            // The master record is read fresh on each heavy load, so both lists follow whatever
            // record is current in the previous table.
            DbM_Cluster.M.LoadList_TwoGrid(p_MasterTbl.LoadRec_Current(), p_SideFlag, p_Tbl, out Con, out NotCon);
            myGrid1.HeavyLoad(Con);
            myGrid2.HeavyLoad(NotCon);
            if (SetFocus)
            {
                myGrid1.Focus();
            }
        }

        public override bool OnContextParam(MainAction Action, Control SourceControl, object[] ParamIn, out object[] ParamOut)
        {
            MyGrid Grid = SourceControl as MyGrid;
            // Sources other than a grid get an empty parameter array, and the method reports
            // false.
            if (Grid == null)
            {
                ParamOut = new object[0];
                return false;
            }
            ParamOut = _NewParam(Action, Grid);
            return true;
        }

        private object[] _NewParam(MainAction Action, MyGrid Grid)
        {
            switch (Action)
            {
                case MainAction.Add:
                case MainAction.Rem:
                    // Add and Rem receive the layout ID, the source grid, both tables and the
                    // other grid. For example, an Add from myGrid2 passes myGrid1 last. Every
                    // other action receives only the table and the grid.
                    return new object[] { p_Lay.p_ID, Grid, p_Tbl, p_MasterTbl, Grid == myGrid1 ? myGrid2 : myGrid1 };
                default:
                    return new object[] { p_Tbl, Grid };
            }
        }

        #endregion

        #region Grid

        private object GridActionHandler(MyGrid Grid, GridAction Action, MyGridActionArg Arg)
        {
            switch (Action)
            {
                case GridAction.GetFlags:
                    return GridFlag.ColChangeable | GridFlag.ColSortable | GridFlag.ColUserChangeable | GridFlag.MultiSelect | GridFlag.Sort | GridFlag.NoSelectAfterLoad;

                case GridAction.GetColumns:
                    return p_Tbl.NewGridCol_List();

                case GridAction.GetComparer:
                    return p_Tbl.NewComparer_GridRow();

                case GridAction.ColDblClick:
                    p_Tbl.UpdGridColSort(Grid, (MyGridCol_Main)Arg.p_Col);
                    break;

                case GridAction.ColChg:
                    p_Tbl.UpdGridColChg(Grid);
                    break;


                case GridAction.IsCmdEnable:
                    switch (Arg.p_Cmd)
                    {
                        case GridCmd.Add_Multiple:
                            // Each command is enabled only on its own grid, and only when
                            // MyMainAction agrees for the parameters the action would get:
                            // Add_Multiple on myGrid2, Rem on myGrid1. Other commands leave
                            // p_IsEnabled unchanged.
                            Arg.p_IsEnabled = Grid == myGrid2 && MyMainAction.IsEnabled(MainAction.Add, _NewParam(MainAction.Add, Grid));
                            break;
                        case GridCmd.Rem:
                            Arg.p_IsEnabled = Grid == myGrid1 && MyMainAction.IsEnabled(MainAction.Rem, _NewParam(MainAction.Rem, Grid));
                            break;
                    }
                    break;

                case GridAction.SelectionChanged:
                    Grid.RefreshButtons();
                    break;

                case GridAction.Add:
                case GridAction.Rem:
                    {
                        // The grid action is mapped to the matching MainAction, so the parameters
                        // match those used from the context menu. Both grids refresh their buttons
                        // afterwards because the action passes both grids.
                        MainAction MainAct = MyMainAction.ConvertToMainAction(Action);
                        MyMainAction.OnAction(MainAct, _NewParam(MainAct, Grid));
                        myGrid1.RefreshButtons();
                        myGrid2.RefreshButtons();
                        MyEvent.FireProgEventCtrl(this, CtrlFlag.Overview);
                        break;
                    }

                case GridAction.Goto:
                case GridAction.RowDblClick:
                case GridAction.Print:
                    // These actions pass the table and the grid as separate arguments, not the
                    // array built by _NewParam.
                    MyMainAction.OnAction(MyMainAction.ConvertToMainAction(Action), p_Tbl, Grid);
                    break;
            }
            // Only the flag, column and comparer queries return a value; every other action
            // returns null.
            return null;
        }

        #endregion
    }
}
