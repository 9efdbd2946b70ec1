/*
 * Summarises an import or export error report in a two-column read-only grid and lets the user
 * open one of its record grids. OnWriteCtrlData builds the rows from the MyImpExpErr_Info
 * parameter: error and hint totals first, then one row per record grid with its text and row
 * count. Double-clicking a record-grid row switches the layout to the record view and passes the
 * info and that grid info as parameters.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;

namespace KeyMagic.UserControls
{
    public class MyCtrl_ImpExp_ShowErr_General : MyUserControl
    {
        private MyGrid m_Grid;

        private MyImpExpErr_Info p_Info
        {
            get { return FindParam<MyImpExpErr_Info>(); }
        }

        public MyCtrl_ImpExp_ShowErr_General(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            m_Grid = new MyGrid();

            SuspendLayout();

            m_Grid.Dock = DockStyle.Fill;
            m_Grid.Name = "m_Grid";

            BackColor   = Color.White;
            Dock        = DockStyle.Fill;
            Controls.Add(m_Grid);
            Name        = "MyCtrl_ImpExp_ShowErr_General";

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnInitCtrls()
        {
            m_Grid.BindGridData(new GridActionHandler(_GridActionHandler));
        }

        public override void OnWriteCtrlData()
        {
            MyImpExpErr_Info Info = p_Info;
            MyList<MyGridRowBase> Rows = new MyList<MyGridRowBase>();
            if (Info != null)
            {
                // The two total rows carry no m_Param, so double-clicking them does nothing.
                Rows.Add(new MyGridRow_ImpExpInfo(new string[] { MyCult.GetStr(StrID.Error), Info.m_Count_Error.ToString() }, new Image[] { KeyMagic.Properties.Resources.Stop_16x16, null }));
                Rows.Add(new MyGridRow_ImpExpInfo(new string[] { MyCult.GetStr(StrID.Hint), Info.m_Count_Hint.ToString() }, new Image[] { KeyMagic.Properties.Resources.Warning2_16x16, null }));
                foreach (MyImpExpErr_GridInfo GridInfo in Info.m_List_GridInfo)
                {
                    // The second column is the row count of that grid's data; e.g. a grid holding
                    // 3 rows shows "3".
                    MyGridRow_ImpExpInfo Row = new MyGridRow_ImpExpInfo(new string[] { GridInfo.m_Text, GridInfo.m_GridData.p_Rows.Count.ToString() }, new Image[] { MyImageResource.GetImage(GridInfo.m_ImgID), null });
                    // m_Param lets the double-click handler find the grid to open.
                    Row.m_Param = GridInfo;
                    Rows.Add(Row);
                }
            }
            // Column 0 is headed Overview and column 1 has an empty header. With a null info, the
            // grid loads these columns with no rows.
            MyList<MyGridColumnBase> Cols = new MyList<MyGridColumnBase>(new MyGridCol_ImpExpInfo(0, MyCult.GetStr(StrID.Overview)), new MyGridCol_ImpExpInfo(1, string.Empty, true));
            m_Grid.QuickLoad(new MyGridData(Rows, Cols, null, GridDataInitFlag.BitArray), GridFlag.Default);
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            return true;
        }

        private object _GridActionHandler(MyGrid Grid, GridAction Action, MyGridActionArg Arg)
        {
            switch (Action)
            {
            case GridAction.GetFlags: return GridFlag.NoLineNumber | GridFlag.IsRO;
            case GridAction.RowDblClick:
                {
                    MyGridRow_ImpExpInfo Row = Grid.GetFirstSelectedAs<MyGridRow_ImpExpInfo>();
                    MyImpExpErr_GridInfo GridInfo = Row == null ? null : Row.m_Param as MyImpExpErr_GridInfo;
                    // Only rows built from a grid info switch the layout; the current info is
                    // passed along with the grid info.
                    if (GridInfo != null) p_LayHandler.OnChangeLayout(LayoutID.ImpExp_ShowErr_Rec, p_Info, GridInfo);
                    return null;
                }
            }
            return null;
        }
    }
}
