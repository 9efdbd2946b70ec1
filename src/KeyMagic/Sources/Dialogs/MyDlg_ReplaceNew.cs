using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.Threading;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Dialogs
{
    /// <summary>
    /// Runs a replace over grid records on a worker. One button toggles between start and cancel,
    /// and a status strip reports progress.
    /// </summary>
    public class MyDlg_ReplaceNew : MyForm
    {
        #region Controls

        private SplitContainer  m_VerSplit;
        private Panel           m_Panel_Btn;
        private Button          m_Btn_Close;
        private MyStatusStrip   m_StatusStrip;

        #endregion

        #region static ShowDlg

        /// <summary>
        /// The grid is refreshed whenever at least one record was replaced, whatever the dialog
        /// result.
        /// </summary>
        public static DialogResult ShowDlg(IWin32Window Owner, MyTblMain_Module Module, MyGrid Grid, MyFldMain HitFld)
        {
            using (MyDlgData_ReplaceNew Data = new MyDlgData_ReplaceNew(Module, Grid, HitFld))
            using (MyDlg_ReplaceNew Dlg = new MyDlg_ReplaceNew(Data))
            {
                DialogResult res = Dlg.ShowDialog(Owner);
                if (Data.m_Cnt_Status_OK > 0)
                {
                    Grid.OnSelChanged();
                    Grid.Refresh();
                }
                return res;
            }
        }

        #endregion

        public MyDlgData_ReplaceNew p_Data { get { return DataAs<MyDlgData_ReplaceNew>(); } }

        public MyDlg_ReplaceNew(MyDlgData_ReplaceNew Data)
        : base(Data)
        {
            // The data object gets a back-reference to this form.
            Data.m_Form = this;
            BindDialogCtrls(m_VerSplit);
            InitDialog(FormID.ReplaceNew, MyImageResource.GetImage(ImgID.Replace_16x16), MyCult.GetStr_Format("{0} - {1}", StrID.Replace, Data.m_Tbl.GetText_Plural()), null, null,
                       null, m_Btn_Close, m_StatusStrip, null, null,
                       new MyLayoutHandler(this, new UserCtrlID[] { UserCtrlID.Row1_Col1, UserCtrlID.Row1_Col2 }, new Panel[] { m_VerSplit.Panel1, m_VerSplit.Panel2 }, null),
                       new MyLayout(LayoutID.Replace, Data), null, FormFlag.FormWorker | FormFlag.FormWorker_NoCloseWhenBusy);
        }

        public override void OnMyInitComponents()
        {
            m_VerSplit      = new SplitContainer();
            m_Panel_Btn     = new Panel();
            m_Btn_Close     = new Button();
            m_StatusStrip   = new MyStatusStrip();

            SuspendLayout();

            m_VerSplit.Dock             = DockStyle.Fill;
            m_VerSplit.Orientation      = Orientation.Vertical;
            m_VerSplit.Size             = new Size(900, 518);
            m_VerSplit.SplitterDistance = 380;
            // Matching the splitter distance stops the left panel from being dragged narrower than
            // its starting width.
            m_VerSplit.Panel1MinSize    = 380;
            m_VerSplit.Name             = "m_VerSplit";

            m_Btn_Close.Anchor      = AnchorStyles.Top | AnchorStyles.Right;
            m_Btn_Close.Location    = new Point(790, 8);
            m_Btn_Close.Size        = new Size(100, 26);
            m_Btn_Close.Text        = MyCult.GetStr(StrID.Close);
            m_Btn_Close.Name        = "m_Btn_Close";
            m_Btn_Close.DialogResult = DialogResult.Cancel;
            m_Btn_Close.UseVisualStyleBackColor = true;

            m_Panel_Btn.Dock        = DockStyle.Bottom;
            m_Panel_Btn.Size        = new Size(900, 42);
            m_Panel_Btn.Name        = "m_Panel_Btn";
            m_Panel_Btn.Controls.Add(m_Btn_Close);

            m_StatusStrip.Dock      = DockStyle.Bottom;
            m_StatusStrip.Name      = "m_StatusStrip";

            ClientSize      = new Size(900, 560);
            MinimumSize     = new Size(700, 420);
            StartPosition   = FormStartPosition.CenterParent;
            ShowInTaskbar   = false;
            MinimizeBox     = false;
            Controls.Add(m_VerSplit);
            Controls.Add(m_Panel_Btn);
            Controls.Add(m_StatusStrip);
            Name            = "MyDlg_ReplaceNew";

            p_CancelBtn     = m_Btn_Close;

            ResumeLayout(false);
        }

        /// <summary>
        /// Input states start the worker, and a starting or running worker is cancelled. Any other
        /// state, such as after completion or cancellation, returns to input.
        /// </summary>
        public void OnStartBtn()
        {
            switch (p_Data.GetProcessStatus())
            {
                case ReplaceProcessStatus.QueryInput_Init:
                case ReplaceProcessStatus.QueryInput:
                    // The status is set before the worker starts, so a second click in between
                    // cancels instead of starting again.
                    p_Data.SetProcessStatus(ReplaceProcessStatus.Worker_Start);
                    Worker_Start(p_Data.Job_Replace, 0, false, null);
                    break;
                case ReplaceProcessStatus.Worker_Start:
                case ReplaceProcessStatus.Worker_ProcessStarted:
                    Worker_Cancel();
                    break;
                default:
                    p_Data.SetProcessStatus(ReplaceProcessStatus.QueryInput_Init);
                    break;
            }
        }

        public override void OnWorker_Started()
        {
            p_Data.SetProcessStatus(ReplaceProcessStatus.Worker_ProcessStarted);
        }

        public override void OnWorker_Completed()
        {
            // Completion maps only to Canceled or Succeeded. No separate failure state is set
            // here.
            p_Data.SetProcessStatus(Worker_IsCancelled() ? ReplaceProcessStatus.Worker_Canceled : ReplaceProcessStatus.Worker_Succeeded);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // This records whether closing was still going ahead before the base handler ran.
            // Handlers called from the base may still cancel the close afterwards.
            p_Data.m_InClosing = !e.Cancel;
            base.OnFormClosing(e);
        }
    }
}
