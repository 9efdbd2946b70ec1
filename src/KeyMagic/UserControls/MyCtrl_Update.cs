/*
 * Drives a two-stage update inside a MyDlg_Update dialog: the button first checks for an update
 * and, once one is found, downloads it. Each press reads the dialog's step, the item type and the
 * user on the UI thread, runs the work on a MyThreadUI, and posts the outcome to _OnThreadDone
 * through BeginInvoke. _OnThreadDone stores the next step on the dialog, shows the result and
 * calls _ShowInfo, which reads that step to set the button's text and enabled state. Disposing the
 * control sets Cancel on a running worker, and the worker also checks IsDisposed before it posts
 * its result.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.Dialogs;

namespace KeyMagic.UserControls
{
    public class MyCtrl_Update : MyUserControl
    {
        #region Fields
        private Label m_Lbl_Current;
        private Label m_Lbl_Available;
        private Label m_Lbl_Status;
        private Button m_Btn_Action;
        /// <summary>
        /// Worker for the current press. _OnAction ignores new presses while it is alive.
        /// </summary>
        private MyThreadUI m_Thread;
        #endregion

        #region Construction
        public MyCtrl_Update(MyUserCtrlInitData InitData)
            : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            SuspendLayout();
            m_Lbl_Current   = new Label { Location = new Point(20, 20), Size = new Size(440, 24), BackColor = Color.Transparent, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
            m_Lbl_Available = new Label { Location = new Point(20, 50), Size = new Size(440, 24), BackColor = Color.Transparent, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
            m_Lbl_Status    = new Label { Location = new Point(20, 84), Size = new Size(440, 90), BackColor = Color.Transparent, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
            m_Btn_Action    = new Button { Location = new Point(20, 190), Size = new Size(200, 30), TabIndex = 0, UseVisualStyleBackColor = true };
            m_Btn_Action.Click += _OnAction;
            Controls.AddRange(new Control[] { m_Lbl_Current, m_Lbl_Available, m_Lbl_Status, m_Btn_Action });
            Name = "MyCtrl_Update";
            Size = new Size(480, 240);
            ResumeLayout(false);
        }

        public override void OnDispose()
        {
            if (m_Thread != null) m_Thread.Cancel = true;
        }
        #endregion

        #region Properties
        private MyDlg_Update p_Dlg { get { return p_FormAs<MyDlg_Update>(); } }

        private StartupItemType p_Type
        {
            // Without a dialog, or for the Customers user, the Setup item is used; any other user
            // gets SetupUser.
            get { return p_Dlg == null || p_Dlg.p_User == EnvUser.Customers ? StartupItemType.Setup : StartupItemType.SetupUser; }
        }
        #endregion

        #region Layout
        public override void OnInitCtrls()
        {
            foreach (Label l in new Label[] { m_Lbl_Current, m_Lbl_Available, m_Lbl_Status })
            {
                l.Font = MyAppearance.Font_Label;
                l.ForeColor = MyAppearance.Color_TextForeColor;
            }
            m_Lbl_Current.Text = MyCult.GetStr_Format("{0}: {1}", StrID.Current_Vers, MyVers.Vers_Exe.ToString());
            _ShowInfo();
        }

        private void _ShowInfo()
        {
            // Without a dialog the control behaves as if it were ready to check.
            UpdateStep Step = p_Dlg == null ? UpdateStep.ReadyFor_Check : p_Dlg.p_Step;
            MyUpdateInfo Info = MyStartup.GetUpdInfo(p_Type);
            string Avail = Info.IsUpdateAvailable ? Info.Disp_Update : "-";
            m_Lbl_Available.Text = MyCult.GetStr(StrID.Update_Available) + ": " + Avail;
            switch (Step)
            {
                case UpdateStep.ReadyFor_Check:
                    m_Btn_Action.Text = MyCult.GetStr_Dots(StrID.CheckFor_Upd);
                    m_Btn_Action.Enabled = true;
                    break;
                case UpdateStep.ReadyFor_Download:
                    m_Btn_Action.Text = MyCult.GetStr(StrID.Update);
                    m_Btn_Action.Enabled = true;
                    break;
                // Every other step, including the exit steps, disables the button, so it cannot be
                // pressed again after Exit_OK or Exit_Error.
                default:
                    m_Btn_Action.Enabled = false;
                    break;
            }
        }
        #endregion

        #region Actions
        private void _OnAction(object sender, EventArgs e)
        {
            MyDlg_Update Dlg = p_Dlg;
            // Ignores the press when there is no dialog or when a worker is still running.
            if (Dlg == null || (m_Thread != null && m_Thread.IsAlive)) return;

            // These values are captured by the lambda, so the worker does not read the dialog from
            // its own thread.
            UpdateStep Step = Dlg.p_Step;
            StartupItemType Type = p_Type;
            EnvUser User = Dlg.p_User;
            // The button stays disabled until _OnThreadDone calls _ShowInfo.
            m_Btn_Action.Enabled = false;
            m_Lbl_Status.ForeColor = MyAppearance.Color_TextForeColor;
            m_Lbl_Status.Text = Step == UpdateStep.ReadyFor_Download ? MyCult.GetStr_Dots(StrID.Download_Running) : MyCult.GetStr_Dots(StrID.CheckFor_Upd);

            m_Thread = new MyThreadUI(IsCanceled =>
            {
                UpdateStep Next;
                string Msg = string.Empty;
                try
                {
                    if (Step == UpdateStep.ReadyFor_Download)
                    {
                        // Download stage: when PrepareSetup returns true the step becomes
                        // Exit_Install, which closes the dialog with OK; false counts as finished
                        // without an install.
                        Next = MyUpdate.PrepareSetup(User) ? UpdateStep.Exit_Install : UpdateStep.Exit_OK;
                    }
                    else
                    {
                        // Check stage: refreshes the index for this item type only, then reads its
                        // info. An error leads to Exit_Error, an available update to
                        // ReadyFor_Download so the next press downloads, and anything else to
                        // Exit_OK.
                        MyStartupItem.RefreshIndexItems(new MyHashSet<StartupItemType> { Type });
                        MyUpdateInfo Info = MyStartup.GetUpdInfo(Type);
                        if (Info.IsOnError)
                        {
                            Next = UpdateStep.Exit_Error;
                            Msg = MyCult.GetStr(StrID.Msg_Upd6);
                        }
                        else
                        {
                            Next = Info.IsUpdateAvailable ? UpdateStep.ReadyFor_Download : UpdateStep.Exit_OK;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception becomes Exit_Error, and its message is shown in the status
                    // label.
                    Next = UpdateStep.Exit_Error;
                    Msg = ex.Message;
                }
                // The result is dropped if cancellation was signalled or the control is disposed,
                // because BeginInvoke on a disposed control would fail.
                if (IsCanceled.IsSet || IsDisposed) return;
                BeginInvoke(new MethodInvoker(() => _OnThreadDone(Next, Msg)));
            });
        }

        private void _OnThreadDone(UpdateStep Next, string Msg)
        {
            MyDlg_Update Dlg = p_Dlg;
            // Checked again on the UI thread because the dialog or the control may have gone away
            // while the call was queued.
            if (Dlg == null || IsDisposed) return;
            Dlg.p_Step = Next;
            switch (Next)
            {
                case UpdateStep.Exit_Install:
                    // Returns without calling _ShowInfo because the dialog is closing.
                    Dlg.DialogResult = DialogResult.OK;
                    Dlg.Close();
                    return;
                case UpdateStep.Exit_Error:
                    m_Lbl_Status.ForeColor = Color.Firebrick;
                    m_Lbl_Status.Text = MyCult.GetStr(StrID.Error) + ": " + Msg;
                    break;
                case UpdateStep.Exit_OK:
                    m_Lbl_Status.Text = MyCult.GetStr_Format("{0}: {1}", StrID.Current_Vers, MyVers.Vers_Exe.ToString());
                    break;
                // Only ReadyFor_Download reaches this branch from the worker, after a successful
                // check that found an update.
                default:
                    m_Lbl_Status.Text = MyCult.GetStr(StrID.Update_Available) + ": " + MyStartup.GetUpdInfo(p_Type).Disp_Update;
                    break;
            }
            _ShowInfo();
        }
        #endregion
    }
}
