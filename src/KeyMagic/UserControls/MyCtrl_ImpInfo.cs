/*
 * Shows the progress of an import in a read-only grid, with two option checkboxes and a button
 * that opens the import's error and hint dialog. The hosting dialog calls OnStep as each load,
 * analyse or import step starts and ends. Each call hands the grid to the dialog data for display
 * and updates the button and the accept button mode. The dialog data keeps references to the
 * checkboxes, and each newly created page copies their state before putting its own in their
 * place. In-cell controls of Excel load rows are handled by MyGridInfo_ImpLoadExcel.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonControls;
using KeyMagic.Sources;

namespace KeyMagic.UserControls
{
    public class MyCtrl_ImpInfo : MyUserControl, IMyImpExp_StepCtrl
    {
        private MyGrid      m_Grid;
        private Panel       m_Panel_Bottom;
        private CheckBox    m_Check_ShowOpt;
        private CheckBox    m_Check_ShowHint;
        private Button      m_Btn_ShowErr;

        private MyDlgData_Import p_DlgData
        {
            get { return p_FormDataAs<MyDlgData_Import>(); }
        }

        public MyCtrl_ImpInfo(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            m_Grid          = new MyGrid();
            m_Panel_Bottom  = new Panel();
            m_Check_ShowOpt = new CheckBox();
            m_Check_ShowHint= new CheckBox();
            m_Btn_ShowErr   = new Button();

            SuspendLayout();

            m_Grid.Dock = DockStyle.Fill;
            m_Grid.Name = "m_Grid";

            // Both checkboxes start checked; OnInitCtrls replaces this with any state the dialog
            // data already holds.
            m_Check_ShowOpt.AutoSize    = true;
            m_Check_ShowOpt.Location    = new Point(8, 8);
            m_Check_ShowOpt.Checked     = true;
            m_Check_ShowOpt.Name        = "m_Check_ShowOpt";

            m_Check_ShowHint.AutoSize   = true;
            m_Check_ShowHint.Location   = new Point(200, 8);
            m_Check_ShowHint.Checked    = true;
            m_Check_ShowHint.Name       = "m_Check_ShowHint";

            m_Btn_ShowErr.Anchor        = AnchorStyles.Top | AnchorStyles.Right;
            m_Btn_ShowErr.Location      = new Point(400, 4);
            m_Btn_ShowErr.Size          = new Size(150, 26);
            m_Btn_ShowErr.Enabled       = false;
            m_Btn_ShowErr.Name          = "m_Btn_ShowErr";
            m_Btn_ShowErr.UseVisualStyleBackColor = true;
            m_Btn_ShowErr.Click        += (s, e) => _ShowErr();

            m_Panel_Bottom.Dock         = DockStyle.Bottom;
            m_Panel_Bottom.Height       = 36;
            m_Panel_Bottom.Name         = "m_Panel_Bottom";
            m_Panel_Bottom.Controls.Add(m_Check_ShowOpt);
            m_Panel_Bottom.Controls.Add(m_Check_ShowHint);
            m_Panel_Bottom.Controls.Add(m_Btn_ShowErr);

            BackColor   = Color.White;
            Dock        = DockStyle.Fill;
            Controls.Add(m_Grid);
            Controls.Add(m_Panel_Bottom);
            Name        = "MyCtrl_ImpInfo";

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.No;
        }

        public override void OnInitCtrls()
        {
            m_Check_ShowOpt.Text    = MyCult.GetStr(StrID.ShowOpt);
            m_Check_ShowHint.Text   = MyCult.GetStr(StrID.Hint_p);
            m_Btn_ShowErr.Text      = MyCult.GetStr_Format("{0} / {1}", StrID.Error, StrID.Hint_p);
            // Keeps an 8 pixel gap to the panel's right edge, which the right anchor preserves on
            // resize.
            m_Btn_ShowErr.Left      = m_Panel_Bottom.Width - m_Btn_ShowErr.Width - 8;

            MyDlgData_Import Data = p_DlgData;
            // Copies Checked and Visible from an earlier page's checkboxes, so a recreated page
            // keeps the user's choices. On first use the references are null and the defaults
            // stay.
            if (Data.CheckboxShowOpt != null)
            {
                m_Check_ShowOpt.Checked = Data.CheckboxShowOpt.Checked;
                m_Check_ShowOpt.Visible = Data.CheckboxShowOpt.Visible;
            }
            if (Data.CheckboxShowHint != null)
            {
                m_Check_ShowHint.Checked = Data.CheckboxShowHint.Checked;
                m_Check_ShowHint.Visible = Data.CheckboxShowHint.Visible;
            }
            // From here on the dialog data refers to this page's checkboxes, which a page created
            // later copies from.
            Data.CheckboxShowOpt    = m_Check_ShowOpt;
            Data.CheckboxShowHint   = m_Check_ShowHint;
            // A page opened after analysis has finished starts with the button enabled.
            m_Btn_ShowErr.Enabled   = Data.m_Stage == ImpExpStage.Analyse_Done;

            m_Grid.BindGridData(new GridActionHandler(_GridActionHandler));
        }

        public override void OnWriteCtrlData()
        {
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            return true;
        }

        public void OnStep(ImpExpStep Step, MyImpExpResult Result)
        {
            MyDlgData_Import Data = p_DlgData;
            Data.DisplayGridData(m_Grid, Step, Result);

            switch (Step)
            {
                case ImpExpStep.Load_Enter:
                case ImpExpStep.Analyse_Enter:
                case ImpExpStep.Import_Enter:
                    m_Btn_ShowErr.Enabled = false;
                    Data.OnBtnStateChanged(AcceptBtnMode.Running_Enter);
                    break;

                case ImpExpStep.Load_Leave:
                case ImpExpStep.Analyse_Leave:
                case ImpExpStep.Import_Leave:
                    // The button is enabled only when the stage is Analyse_Done and there is
                    // something to show: an Error or Hint result, or a nonzero count in the error
                    // info. E.g. a leave step before analysis is done keeps it disabled whatever
                    // the result. A leave step at Analyse_Done with some other result but two
                    // stored hints enables it.
                    m_Btn_ShowErr.Enabled = Data.m_Stage == ImpExpStage.Analyse_Done && (Result.p_Result == ImpExpResult.Error || Result.p_Result == ImpExpResult.Hint || _HasErrOrHint());
                    // Error or Cancelled gives Next_Error; any other result gives Running_Leave.
                    Data.OnBtnStateChanged(Result.p_Result == ImpExpResult.Error || Result.p_Result == ImpExpResult.Cancelled ? AcceptBtnMode.Next_Error : AcceptBtnMode.Running_Leave);
                    break;
            }
        }

        private bool _HasErrOrHint()
        {
            if (MyDlgData_Import.p_Import == null) return false;
            // The counts come from loading the error info with no parameter; with no importer,
            // there is nothing to show.
            MyImpExpErr_Info Info = MyDlgData_Import.p_Import.ErrDlg_LoadInfo(null);
            // E.g. 0 errors and 2 hints give 2 > 0, so true.
            return Info.m_Count_Error + Info.m_Count_Hint > 0;
        }

        private void _ShowErr()
        {
            if (MyDlgData_Import.p_Import != null)
                MyDlgData_Import.p_Import.ErrDlg_Show(p_Form, null);
        }

        private object _GridActionHandler(MyGrid Grid, GridAction Action, MyGridActionArg Arg)
        {
            switch (Action)
            {
            case GridAction.GetFlags: return GridFlag.NoLineNumber | GridFlag.IsRO;
            case GridAction.RowDblClick:
                {
                    MyGridRowBase Row = Grid.p_CurrentRow;
                    // A row double-click opens the same dialog only while the button is enabled,
                    // passing the row's data, or null when there is no current row.
                    if (m_Btn_ShowErr.Enabled && MyDlgData_Import.p_Import != null)
                        MyDlgData_Import.p_Import.ErrDlg_Show(p_Form, Row == null ? null : Row.p_Data);
                    return null;
                }
            case GridAction.DynCtrl_Init:
            case GridAction.DynCtrl_Chg:
                // Only cells of Excel load rows get their dynamic controls handled. The action's
                // result is discarded, and Invalidate repaints the grid to show the change.
                if (Arg.p_Cell != null && Arg.p_Cell.p_Row is MyGridRow_ImpLoadExcel)
                {
                    MyGridInfo_ImpLoadExcel.Grid_Action(Action, Arg, out object Result);
                    Grid.Invalidate();
                }
                return null;
            }
            return null;
        }
    }
}
