/*
 * Shows the progress of an export in a read-only grid and controls a button that opens the
 * export's error and hint dialog. The hosting dialog calls OnStep as each analyse or export step
 * starts and ends. Each call hands the grid to the dialog data for display and updates both this
 * button and the dialog's accept button mode. The error dialog opens from the button with no
 * parameter, or from a row double-click with that row's data, but only while the button is
 * enabled.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonControls;
using KeyMagic.Sources;

namespace KeyMagic.UserControls
{
    public class MyCtrl_ExpInfo : MyUserControl, IMyImpExp_StepCtrl
    {
        private MyGrid      m_Grid;
        private Panel       m_Panel_Bottom;
        private Button      m_Btn_ShowErr;

        /// <summary>
        /// Dialog data of the hosting form, fetched anew on each access; the export stage is read
        /// from it and button state changes are reported through it.
        /// </summary>
        private MyDlgData_Export p_DlgData
        {
            get { return p_FormDataAs<MyDlgData_Export>(); }
        }

        public MyCtrl_ExpInfo(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            m_Grid          = new MyGrid();
            m_Panel_Bottom  = new Panel();
            m_Btn_ShowErr   = new Button();

            SuspendLayout();

            m_Grid.Dock = DockStyle.Fill;
            m_Grid.Name = "m_Grid";

            m_Btn_ShowErr.Anchor        = AnchorStyles.Top | AnchorStyles.Right;
            m_Btn_ShowErr.Location      = new Point(400, 4);
            m_Btn_ShowErr.Size          = new Size(150, 26);
            m_Btn_ShowErr.Enabled       = false;
            m_Btn_ShowErr.Name          = "m_Btn_ShowErr";
            m_Btn_ShowErr.UseVisualStyleBackColor = true;
            // The button always opens the dialog without a row, unlike a row double-click.
            m_Btn_ShowErr.Click        += (s, e) => _ShowErr(null);

            m_Panel_Bottom.Dock         = DockStyle.Bottom;
            m_Panel_Bottom.Height       = 36;
            m_Panel_Bottom.Name         = "m_Panel_Bottom";
            m_Panel_Bottom.Controls.Add(m_Btn_ShowErr);

            BackColor   = Color.White;
            Dock        = DockStyle.Fill;
            Controls.Add(m_Grid);
            Controls.Add(m_Panel_Bottom);
            Name        = "MyCtrl_ExpInfo";

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.No;
        }

        public override void OnInitCtrls()
        {
            m_Btn_ShowErr.Text      = MyCult.GetStr_Format("{0} / {1}", StrID.Error, StrID.Hint_p);
            // Keeps the button 8 pixels from the panel's right edge, a gap the right anchor then
            // preserves on resize; e.g. a 560 wide panel gives Left = 560 - 150 - 8 = 402.
            m_Btn_ShowErr.Left      = m_Panel_Bottom.Width - m_Btn_ShowErr.Width - 8;
            // A page opened after analysis has finished starts with the button enabled, without
            // waiting for another step.
            m_Btn_ShowErr.Enabled   = p_DlgData.m_Stage == ImpExpStage.Analyse_Done;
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
            MyDlgData_Export Data = p_DlgData;
            Data.DisplayGridData(m_Grid, Step, Result);

            switch (Step)
            {
                case ImpExpStep.Analyse_Enter:
                case ImpExpStep.Export_Enter:
                    // The button stays disabled while a step runs.
                    m_Btn_ShowErr.Enabled = false;
                    Data.OnBtnStateChanged(AcceptBtnMode.Running_Enter);
                    break;

                case ImpExpStep.Analyse_Leave:
                case ImpExpStep.Export_Leave:
                    // Only an Error or Hint result enables the button. Error or Cancelled puts the
                    // accept button into Next_Error and any other result into Running_Leave; e.g.
                    // Hint enables the button and still gives Running_Leave.
                    m_Btn_ShowErr.Enabled = Result.p_Result == ImpExpResult.Error || Result.p_Result == ImpExpResult.Hint;
                    Data.OnBtnStateChanged(Result.p_Result == ImpExpResult.Error || Result.p_Result == ImpExpResult.Cancelled ? AcceptBtnMode.Next_Error : AcceptBtnMode.Running_Leave);
                    break;
            }
        }

        private void _ShowErr(object Param)
        {
            if (MyDlgData_Export.p_Export != null)
                MyDlgData_Export.p_Export.ErrDlg_Show(p_Form, Param);
        }

        private object _GridActionHandler(MyGrid Grid, GridAction Action, MyGridActionArg Arg)
        {
            switch (Action)
            {
            case GridAction.GetFlags: return GridFlag.NoLineNumber | GridFlag.IsRO;
            case GridAction.RowDblClick:
                {
                    MyGridRowBase Row = Grid.p_CurrentRow;
                    // The button's enabled state also gates row double-clicks; without a current
                    // row null is passed, as the button does.
                    if (m_Btn_ShowErr.Enabled) _ShowErr(Row == null ? null : Row.p_Data);
                    return null;
                }
            }
            return null;
        }
    }
}
