/*
 * Shows the column mapping of an Excel import in a grid and checks it before the import goes on.
 * The import object is fetched from MyDlgData_Import.p_Import and cast to MyImport_Excel on each
 * access. When the current import is of another kind, writing does nothing and reading fails.
 * OnWriteCtrlData rebuilds the grid from that object, and dynamic-control changes in the grid go
 * through MyGridInfo_ImpLoadExcel, which can trigger a reload. OnReadCtrlData, also reached
 * through OnReadOption, validates the selections and marks columns that are still unassigned as
 * ignored.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.Dialogs;

namespace KeyMagic.UserControls
{
    public class MyCtrl_Import_Excel_Module : MyUserControl, IMyImpExp_OptionCtrl
    {
        private MyGrid m_Grid;

        /// <summary>
        /// Null whenever the current import is not an Excel import, so both the read and write
        /// paths check it before use.
        /// </summary>
        private MyImport_Excel p_Imp
        {
            get { return MyDlgData_Import.p_Import as MyImport_Excel; }
        }

        public MyCtrl_Import_Excel_Module(MyUserCtrlInitData InitData)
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
            Name        = "MyCtrl_Import_Excel_Module";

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
            MyImport_Excel Imp = p_Imp;
            if (Imp != null)
            {
                // Rebuilds the whole grid data from the import object, so the grid reflects the
                // column assignments as they stand now.
                m_Grid.QuickLoad(Imp.NewGridData(), GridFlag.AllowAllZoom | GridFlag.UseHeaderX2_W);
            }
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            MyImport_Excel Imp = p_Imp;
            if (Imp == null)
            {
                return false;
            }

            string Text = null;
            // Fails when title or module is unselected, when the lock system is shown but
            // unselected, or when no column has a target field (an empty column list also fails);
            // e.g. two columns both at DestFldType.None fail here even with every selection made.
            if (!Imp.IsTitleSelected || !Imp.IsModuleSelected || (Imp.ShowLockSys && !Imp.IsLockSysSelected) || !Imp.m_List_Cols.Any(x => x.m_Type != DestFldType.None))
            {
                Text = MyCult.GetStr(StrID.PleaseSelect);
            }
            else if (Imp.m_List_Cols.Count(x => x.m_Type == DestFldType.Unique) > 1)
            {
                // Exactly one or no column mapped as Unique passes; two or more are rejected with
                // their own message.
                Text = MyCult.GetStr(StrID.Err_IdFld_Multiple);
            }

            if (Text != null)
            {
                MyDlg_MsgBox.ShowDlg_Warning(FindForm(), Text);
                return false;
            }

            // Reached only after validation passed: columns left at None become Ignore, so no
            // column leaves this step still marked None.
            foreach (MyImpExcel_Col Col in Imp.m_List_Cols.Where(x => x.m_Type == DestFldType.None))
            {
                Col.m_Type = DestFldType.Ignore;
            }
            return true;
        }

        public bool OnReadOption(out LayoutID Next)
        {
            // This page picks no following layout; the result only reports whether validation
            // passed.
            Next = LayoutID.Unknown;
            return OnReadCtrlData(ReadReason.Unknown);
        }

        private object _GridActionHandler(MyGrid Grid, GridAction Action, MyGridActionArg Arg)
        {
            object Result;
            switch (Action)
            {
            case GridAction.GetFlags: return GridFlag.NoLineNumber;
            case GridAction.DynCtrl_Init:
                // The helper's Result is discarded, and the handler answers null for
                // initialisation.
                MyGridInfo_ImpLoadExcel.Grid_Action(Action, Arg, out Result);
                return null;
            case GridAction.DynCtrl_Chg:
                // When the helper reports a change, the grid is rebuilt from the import object; it
                // is repainted in either case.
                if (MyGridInfo_ImpLoadExcel.Grid_Action(Action, Arg, out Result))
                {
                    OnWriteCtrlData();
                }
                Grid.Invalidate();
                return null;
            }
            return null;
        }
    }
}
