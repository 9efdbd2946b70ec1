/*
 * Shows one table's records linked to the current record of the previous table, under a heading
 * label with the layout text and table image. The grid takes its columns, comparer and flags from
 * the table through GridActionHandler, and passes column sort and layout changes back to it. Goto,
 * row double-click, print and export are passed on as main actions. OnHeavyLoadData does the
 * actual loading of rows.
 */
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.UserControls
{
    public partial class MyCtrl_SingleGrid : MyUserControl
    {
        public MyCtrl_SingleGrid(MyUserCtrlInitData InitData)
            : base(InitData)
        {
        }

        public MyTblMain_Module p_Tbl
        {
            get { return p_Lay.p_Tbl; }
        }

        public override void OnInitDesignerCode()
        {
            InitializeComponent();
        }

        public override void OnInitCtrls()
        {
            OnRefreshCtrls();
            // The context menu offers goto, print, export, copy to clipboard and select all;
            // OnContextParam supplies the table and grid to these actions.
            myGrid1.ContextMenuStrip = OnCreateContextMenuStrip(new object[] { MainAction.Goto, MainAction.Separator, MainAction.Print, MainAction.Export, MainAction.Grid_ClipBoard_Copy, MainAction.SelectAll });
        }

        public override void OnRefreshCtrls()
        {
            myLabel1.Text = p_Lay.p_Text;
            myLabel1.p_Image = p_Tbl.p_Img;
            RefreshToolStripItems(p_Strip, CreateToolStripLabel(null, p_InitData));
            // Binds only the handler; the rows come later from OnHeavyLoadData.
            myGrid1.BindGridData(GridActionHandler);
        }

        public override void OnHeavyLoadData(bool SetFocus)
        {
            // Loads the rows that belong to the previous table's current record.
            myGrid1.HeavyLoad(DbM_Cluster.M.LoadList_OneGrid(p_Lay.p_PrevTbl.LoadRec_Current(), LoadRecFlag.Load_One, p_Tbl, null));
            if (SetFocus)
            {
                myGrid1.Focus();
            }
        }

        public override bool OnContextParam(MainAction Action, Control SourceControl, object[] ParamIn, out object[] ParamOut)
        {
            // Every context action receives the same two parameters: the table and the grid.
            ParamOut = new object[] { p_Tbl, myGrid1 };
            return true;
        }

        private object GridActionHandler(MyGrid Grid, GridAction Action, MyGridActionArg Arg)
        {
            switch (Action)
            {
                case GridAction.GetFlags:
                    return GridFlag.ColChangeable | GridFlag.ColSortable | GridFlag.ColUserChangeable | GridFlag.MultiSelect | GridFlag.Sort;

                case GridAction.GetColumns:
                    return p_Tbl.NewGridCol_List();

                case GridAction.GetComparer:
                    return p_Tbl.NewComparer_GridRow();

                case GridAction.ColDblClick:
                    // Passes the grid and the clicked column to the table to update sorting.
                    p_Tbl.UpdGridColSort(Grid, (MyGridCol_Main)Arg.p_Col);
                    break;

                case GridAction.ColChg:
                    p_Tbl.UpdGridColChg(Grid);
                    break;


                case GridAction.Goto:
                case GridAction.RowDblClick:
                case GridAction.Print:
                case GridAction.Export:
                    // These four grid actions are mapped to their main action equivalents and run
                    // against this table and grid; every handled action returns null.
                    MyMainAction.OnAction(MyMainAction.ConvertToMainAction(Action), p_Tbl, Grid);
                    break;
            }
            return null;
        }
    }
}
