/*
 * Lists the modules of a keyword import and their matched connections in a grid where import
 * options are edited. OnWriteCtrlData builds one row per module that has no matches, or one row
 * per match with the first tagged as the module row. It then loads these rows with five fixed
 * columns. Edits in the grid's combo boxes go through MyGridInfo_ImpOpt and only cause a repaint,
 * not a rebuild. OnReadCtrlData always succeeds, so this page never blocks the dialog.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;

namespace KeyMagic.UserControls
{
    public class MyCtrl_Import_KWD_Option : MyUserControl, IMyImpExp_OptionCtrl
    {
        private MyGrid m_Grid;

        /// <summary>
        /// Null unless the current import is a keyword import; in that case the grid is loaded with
        /// its columns but no rows.
        /// </summary>
        private MyKwdImp p_Imp
        {
            get { return MyDlgData_Import.p_Import as MyKwdImp; }
        }

        public MyCtrl_Import_KWD_Option(MyUserCtrlInitData InitData)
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
            Name        = "MyCtrl_Import_KWD_Option";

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
            MyList<MyGridRowBase> Rows = new MyList<MyGridRowBase>();
            MyKwdImp Imp = p_Imp;
            if (Imp != null)
            {
                foreach (MyKwdModImp Mod in Imp.GetModules_Sorted_ForOpt())
                {
                    // A module without any matched connection still gets a single module row, with
                    // null as its connection.
                    if (Mod.m_List_MatchCon.Count == 0)
                    {
                        Rows.Add(MyGridRow_ImpOpt.New(GridRowID_ImpOpt.Module, Mod, null));
                        continue;
                    }
                    // Example: a module with three matches yields rows Module, Con, Con, each
                    // holding the module and its own match at index i.
                    for (int i = 0; i < Mod.m_List_MatchCon.Count; i++)
                        Rows.Add(MyGridRow_ImpOpt.New(i == 0 ? GridRowID_ImpOpt.Module : GridRowID_ImpOpt.Con, Mod, Mod.m_List_MatchCon[i]));
                }
            }
            MyList<MyGridColumnBase> Cols = new MyList<MyGridColumnBase>(
                MyGridCol_ImpOpt.New(GridColID_ImpOpt.Module),
                MyGridCol_ImpOpt.New(GridColID_ImpOpt.Import),
                MyGridCol_ImpOpt.New(GridColID_ImpOpt.Fld),
                MyGridCol_ImpOpt.New(GridColID_ImpOpt.Module_Con),
                MyGridCol_ImpOpt.New(GridColID_ImpOpt.Con));
            m_Grid.QuickLoad(new MyGridData(Rows, Cols, null, GridDataInitFlag.BitArray), GridFlag.Load | GridFlag.DoColAutoSizeAfterLoad);
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            // Always succeeds; this page has no check of its own.
            return true;
        }

        public bool OnReadOption(out LayoutID Next)
        {
            Next = LayoutID.Unknown;
            return OnReadCtrlData(ReadReason.Unknown);
        }

        private object _GridActionHandler(MyGrid Grid, GridAction Action, MyGridActionArg Arg)
        {
            switch (Action)
            {
            case GridAction.GetFlags: return GridFlag.NoLineNumber;
            case GridAction.DynCtrl_Init:
                MyGridInfo_ImpOpt.ComboBox_Action(Action, Arg);
                return null;
            case GridAction.DynCtrl_Chg:
                // Unlike the Excel page, a change does not rebuild the rows; only a repaint
                // follows.
                MyGridInfo_ImpOpt.ComboBox_Action(Action, Arg);
                Grid.Invalidate();
                return null;
            }
            return null;
        }
    }
}
