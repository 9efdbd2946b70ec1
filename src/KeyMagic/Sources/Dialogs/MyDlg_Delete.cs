/*
 * Runs a record deletion as a modal dialog backed by a form worker. The OK button drives a small
 * state machine on p_Data.p_Stat, and the worker runs DoDelete on the shared MyDlgData_Delete.
 * When the worker finishes, the grid is refreshed. The dialog then either closes with OK or
 * becomes an acknowledgement screen with a single OK button.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Threading;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlg_Delete : MyForm
    {
        #region Controls

        private Panel           m_Panel_Ctrl;
        private Panel           m_Panel_Btn;
        private Button          m_Btn_OK;
        private Button          m_Btn_Cancel;
        private MyStatusStrip   m_StatusStrip;

        #endregion

        #region static ShowDlg

        /// <summary>
        /// The dialog is disposed when ShowDialog returns, but Data stays with the caller, so the
        /// outcome can still be read from it afterwards.
        /// </summary>
        public static DialogResult ShowDlg(IWin32Window Owner, MyDlgData_Delete Data)
        {
            using (MyDlg_Delete Dlg = new MyDlg_Delete(Data))
            {
                return Dlg.ShowDialog(Owner);
            }
        }

        #endregion

        public MyDlg_Delete(MyDlgData_Delete Data)
        : base(Data)
        {
            // The buttons, panel and status strip passed here are only created in
            // OnMyInitComponents, so that method has to have run before this body.
            InitDialog(FormID.Delete, MyImageResource.GetImage(ImgID.Del_16x16), MyCult.GetStr(StrID.Delete), null, null,
                       m_Btn_OK, m_Btn_Cancel, m_StatusStrip, null, null,
                       new MyLayoutHandler(this, new UserCtrlID[] { UserCtrlID.Row1_Col2 }, new Panel[] { m_Panel_Ctrl }, null),
                       new MyLayout(LayoutID.Delete_General, Data), null, FormFlag.FormWorker | FormFlag.FormWorker_NoCloseWhenBusy);
        }

        public MyDlgData_Delete p_Data { get { return DataAs<MyDlgData_Delete>(); } }

        public override void OnMyInitComponents()
        {
            m_Panel_Ctrl    = new Panel();
            m_Panel_Btn     = new Panel();
            m_Btn_OK        = new Button();
            m_Btn_Cancel    = new Button();
            m_StatusStrip   = new MyStatusStrip();

            SuspendLayout();

            m_Panel_Ctrl.Dock       = DockStyle.Fill;
            m_Panel_Ctrl.Name       = "m_Panel_Ctrl";

            InitBtnPanel(m_Panel_Btn, m_Btn_OK, StrID.Delete, m_Btn_Cancel, 480);

            m_StatusStrip.Dock      = DockStyle.Bottom;
            m_StatusStrip.Name      = "m_StatusStrip";

            ClientSize      = new Size(480, 320);
            MinimumSize     = new Size(360, 240);
            StartPosition   = FormStartPosition.CenterParent;
            ShowInTaskbar   = false;
            MinimizeBox     = false;
            // The fill panel is added first and the status strip last. Docking runs in reverse
            // order, so the strip sits at the very bottom, the button panel above it, and the fill
            // panel takes the rest.
            Controls.Add(m_Panel_Ctrl);
            Controls.Add(m_Panel_Btn);
            Controls.Add(m_StatusStrip);
            Name            = "MyDlg_Delete";

            p_AcceptBtn     = m_Btn_OK;
            p_CancelBtn     = m_Btn_Cancel;

            ResumeLayout(false);
        }

        public override void OnAcceptBtnClick()
        {
            // None keeps the modal form open; only the default branch below and OnWorker_Completed
            // set a closing result.
            DialogResult = DialogResult.None;

            switch (p_Data.p_Stat)
            {
                // First click: the delete privilege for the table is checked, then OK is disabled
                // until the worker completes, so the job is not started twice.
                case DelStat.Waiting_ForStart:
                    if (!MyPrivilege.CanDeleteRec(p_Data.p_Tbl))
                    {
                        MyPrivilege.ShowMsg();
                        return;
                    }
                    m_Btn_OK.Enabled = false;
                    Worker_Start(_Job_Delete, 250, false, null);
                    break;
                // Clicks while the job runs leave the dialog open and do nothing.
                case DelStat.Working:
                    break;
                // Every other state closes with OK. This is the path of the click after a run that
                // did not end in Done_OK, once OnWorker_Completed has re-enabled the button.
                default:
                    DialogResult = DialogResult.OK;
                    break;
            }
        }

        /// <summary>
        /// Worker body; the whole job is delegated to the data object, which gets both the form and
        /// the worker.
        /// </summary>
        private object _Job_Delete(MyForm_Worker Worker)
        {
            return p_Data.DoDelete(this, Worker);
        }

        public override void OnWorker_Started()
        {
            // Refreshes the layout controls from p_Data as soon as the worker starts.
            p_LayoutHandler.OnWriteData();
        }

        public override void OnWorker_Completed()
        {
            // Runs whatever the outcome, so the grid is refreshed even when the run did not end in
            // Done_OK.
            p_Data.UpdateGrid();
            p_LayoutHandler.OnWriteData();

            if (p_Data.p_Stat == DelStat.Done_OK)
            {
                DialogResult = DialogResult.OK;
                return;
            }
            // The dialog stays open here. OK becomes a plain acknowledgement button and Cancel is
            // hidden, so the next click falls into the default branch of OnAcceptBtnClick and
            // closes with OK.
            m_Btn_OK.Text       = MyCult.GetStr(StrID.OK);
            m_Btn_OK.Enabled    = true;
            m_Btn_Cancel.Visible = false;
        }
    }
}
