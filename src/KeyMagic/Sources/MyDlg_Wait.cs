/*
 * Runs a ThreadWorker_Job behind a small modal dialog with an optional Cancel button. ShowDlg
 * creates the dialog, shows it modally and disposes it; OnShown starts the worker, and
 * OnWorker_Completed sets DialogResult, which closes the modal form. Cancelling goes through
 * OnCancelBtnClick, which asks the worker to stop, and the final result is Cancel whenever the
 * worker reports it was cancelled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using KeyMagic.Threading;
using KeyMagic.UserControls;

namespace KeyMagic.Sources
{
    public class MyDlg_Wait : MyForm
    {
        private const int MIN_WAIT = 500;

        #region Controls

        private Panel           m_Panel_Ctrl;
        private Panel           m_Panel_Btn;
        private Button          m_Btn_Cancel;

        #endregion

        #region static ShowDlg

        public static DialogResult ShowDlg(IWin32Window Owner, string Text, ThreadWorker_Job Job)
        {
            // Shortcut that always allows cancelling (NoCancel is false).
            return ShowDlg(Owner, new MyDlgData_Wait(Text, Job, false));
        }

        /// <summary>
        /// The using block disposes the dialog after ShowDialog returns, and the returned value is
        /// the DialogResult set on completion.
        /// </summary>
        public static DialogResult ShowDlg(IWin32Window Owner, MyDlgData_Wait Data)
        {
            using (MyDlg_Wait Dlg = new MyDlg_Wait(Data))
            {
                return Dlg.ShowDialog(Owner);
            }
        }

        #endregion

        /// <summary>
        /// The cancel button is read right after base(Data), so it must already exist when the base
        /// constructor returns.
        /// </summary>
        public MyDlg_Wait(MyDlgData_Wait Data)
        : base(Data)
        {
            FormFlag Flag = FormFlag.FormWorker;
            // With NoCancel, FormWorker_NoCloseWhenBusy is added and both the Cancel button and
            // the title-bar control box are hidden.
            if (Data.p_NoCancel) Flag |= FormFlag.FormWorker_NoCloseWhenBusy;

            m_Btn_Cancel.Visible = !Data.p_NoCancel;
            ControlBox           = !Data.p_NoCancel;

            InitDialog(FormID.WaitDlg, new MyLayoutHandler(this, new UserCtrlID[] { UserCtrlID.Row1_Col1 }, new Panel[] { m_Panel_Ctrl }, null),
                       LayoutID.Wait, Flag);
            Text = MyDefines.ProgName;
        }

        public MyDlgData_Wait p_Data { get { return DataAs<MyDlgData_Wait>(); } }

        /// <summary>
        /// Creates a fill panel for the layout handler's content and a 40-pixel button panel docked
        /// at the bottom of a 400x130 client area.
        /// </summary>
        public override void OnMyInitComponents()
        {
            m_Panel_Ctrl    = new Panel();
            m_Panel_Btn     = new Panel();
            m_Btn_Cancel    = new Button();

            SuspendLayout();

            m_Panel_Ctrl.Dock       = DockStyle.Fill;
            m_Panel_Ctrl.Name       = "m_Panel_Ctrl";

            // At x=290 and width 100 the button ends at 390, and the right anchor keeps that
            // 10-pixel gap to the panel's right edge.
            m_Btn_Cancel.Anchor     = AnchorStyles.Top | AnchorStyles.Right;
            m_Btn_Cancel.Location   = new Point(290, 6);
            m_Btn_Cancel.Size       = new Size(100, 26);
            m_Btn_Cancel.Text       = MyCult.GetStr(StrID.Cancel);
            m_Btn_Cancel.Name       = "m_Btn_Cancel";
            m_Btn_Cancel.UseVisualStyleBackColor = true;

            m_Panel_Btn.Dock        = DockStyle.Bottom;
            m_Panel_Btn.Size        = new Size(400, 40);
            m_Panel_Btn.Name        = "m_Panel_Btn";
            m_Panel_Btn.Controls.Add(m_Btn_Cancel);

            ClientSize      = new Size(400, 130);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition   = FormStartPosition.CenterParent;
            ShowInTaskbar   = false;
            ShowIcon        = false;
            MinimizeBox     = false;
            MaximizeBox     = false;
            Controls.Add(m_Panel_Ctrl);
            Controls.Add(m_Panel_Btn);
            Name            = "MyDlg_Wait";

            // Registers the button as the form's cancel button so clicks reach OnCancelBtnClick.
            p_CancelBtn     = m_Btn_Cancel;

            ResumeLayout(false);
        }

        /// <summary>
        /// The worker starts only once the form is shown, so the dialog is visible while the job
        /// runs; MIN_WAIT is passed to Worker_Start together with the dialog data.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Worker_Start(p_Data.p_Job, MIN_WAIT, true, p_Data);
        }

        public override void OnWorker_Completed()
        {
            DialogResult = Worker_IsCancelled() ? DialogResult.Cancel : DialogResult.OK;
        }

        /// <summary>
        /// The button is disabled first so repeated clicks cannot request cancellation again while
        /// the worker is stopping.
        /// </summary>
        public override void OnCancelBtnClick()
        {
            m_Btn_Cancel.Enabled = false;
            Worker_Cancel();
        }
    }
}
