/*
 * Runs one job at a time for a form on a MyWorker and reflects it in the UI. Start resets all
 * per-run state and starts the worker. _DoWork runs the job off the UI thread and holds the run
 * open until a minimum time has passed. Progress reports return through _OnProgressChanged: Start
 * adds an animated bar to the status strip, Step shows the latest progress text, and End tears
 * everything down and notifies the form and its user controls. The progress text and pending-step
 * flag are shared across threads under m_LockThis.
 */
namespace KeyMagic.Threading
{
    using CommonClasses;
    using CommonControls;
    using KeyMagic.MyBackgroundWorker;
    using KeyMagic.Sources;
    using KeyMagic.Sources.Dialogs;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Windows.Forms;

    public class MyForm_Worker : IMyWorker
    {
        #region Member

        private MyForm                      m_Form;
        private MyWorker                    m_Worker;
        private ThreadWorker_Job            m_Job;
        private Stopwatch                   m_StopWatch             = new Stopwatch();
        /// <summary>
        /// Minimum run duration in milliseconds, checked against m_StopWatch in _DoWork.
        /// </summary>
        private long                        m_MinWaitInMilliseconds;
        private bool                        m_CloseFormWhenCompleted;
        private MyNewToolStripProgressBar   m_ProgressBarHost;
        private Timer                       m_Timer;
        private object                      m_LockThis              = new object();
        private string                      m_ProgressText          = string.Empty;
        /// <summary>
        /// True while a Step report has been sent but _OnStep has not yet consumed it; guarded by
        /// m_LockThis.
        /// </summary>
        private bool                        m_ProgressStepPending;
        private volatile bool               m_IsCancellationPending;
        private volatile bool               m_ClosePending;
        /// <summary>
        /// Exception thrown by the job, captured in _DoWork and shown as a warning in _OnCompleted.
        /// </summary>
        private Exception                   m_Error;

        #endregion

        #region Construct

        public MyForm_Worker(MyForm Form)
        {
            m_Form = Form;
            p_Busy = false;
        }

        #endregion

        #region Properties

        public bool     p_Busy                  { get; private set; }
        public object   p_Param                 { get; private set; }
        public object   p_Result                { get; private set; }

        public bool p_IsCancellationPending
        {
            // A close request also counts as cancellation, so the minimum-wait loop ends early and
            // any job polling this property sees it.
            get { return m_IsCancellationPending || m_ClosePending; }
            set
            {
                m_IsCancellationPending = value;
                // Setting false only clears the flag; setting true also asks the running worker to
                // cancel.
                if (value && m_Worker != null) m_Worker.Cancel();
            }
        }

        public bool p_ClosePending
        {
            get { return m_ClosePending; }
            set
            {
                m_ClosePending = value;
                if (value && m_Worker != null) m_Worker.Cancel();
            }
        }

        public string p_ProgressText
        {
            get { lock (m_LockThis) return m_ProgressText; }
            set
            {
                bool Report;
                lock (m_LockThis)
                {
                    m_ProgressText = value ?? string.Empty;
                    // Reports are coalesced: if a Step is already pending, only the text changes,
                    // and _OnStep later shows the newest value. For example, three quick
                    // assignments before the UI runs produce one Step showing the third text.
                    Report = !m_ProgressStepPending && m_Worker != null && m_Worker.IsBusy;
                    if (Report) m_ProgressStepPending = true;
                }
                // The report is sent outside the lock, so the lock is not held while calling into
                // the worker.
                if (Report) m_Worker.MyReportProgress(ProgressState.Step);
            }
        }

        /// <summary>
        /// Null-safe check, so code holding a possibly null worker can test for cancellation.
        /// </summary>
        public static bool IsCancellationPending(MyForm_Worker Worker)
        {
            return Worker != null && Worker.p_IsCancellationPending;
        }

        #endregion

        #region Start

        public void Start(ThreadWorker_Job Job, int MinWait, bool CloseFormWhenCompleted, object Param)
        {
            // A second Start during an active run is refused with a debug message, and the new job
            // is dropped.
            if (p_Busy)
            {
                MyEnvironment.ShowDebugMsgBox("ThreadWorker busy");
                return;
            }

            m_Job                       = Job;
            m_MinWaitInMilliseconds     = MinWait;
            m_CloseFormWhenCompleted    = CloseFormWhenCompleted;
            m_IsCancellationPending     = false;
            m_ClosePending              = false;
            m_ProgressStepPending       = false;
            m_ProgressText              = string.Empty;
            m_Error                     = null;
            p_Param                     = Param;
            p_Result                    = null;
            p_Busy                      = true;

            m_Worker = new MyWorker(_DoWork, _OnProgressChanged, null, Param);
            m_Worker.Run();
        }

        private void _DoWork(object sender, DoWorkEventArgs e)
        {
            m_StopWatch.Restart();
            try
            {
                // Runs on the worker's thread. An exception is stored rather than rethrown, so
                // completion handling still runs.
                p_Result = m_Job(this);
            }
            catch (Exception ex)
            {
                m_Error = ex;
            }

            // Pads short jobs up to the minimum wait, polling every 10 ms; a cancel or close
            // request ends the wait early. For example, with MinWait 500 and a job taking 120 ms,
            // the loop sleeps about 380 ms more.
            while (!p_IsCancellationPending && m_StopWatch.ElapsedMilliseconds < m_MinWaitInMilliseconds)
                System.Threading.Thread.Sleep(10);
            m_StopWatch.Stop();
        }

        #endregion

        #region Progress

        private void _OnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            ProgressStateArgs Args = e.UserState as ProgressStateArgs;
            // Reports that carry no ProgressStateArgs are ignored.
            if (Args == null) return;

            switch (Args.p_ProgressState)
            {
                case ProgressState.Start:   _OnStarted();   break;
                case ProgressState.Step:    _OnStep();      break;
                case ProgressState.End:     _OnCompleted(); break;
            }
        }

        private void _OnStarted()
        {
            // Without a status strip, no bar or timer is created, but the form and controls are
            // still notified.
            if (m_Form.p_StatusStrip != null)
            {
                m_ProgressBarHost                               = new MyNewToolStripProgressBar();
                m_ProgressBarHost.ProgressBar.AutoSize          = false;
                // Width is the strip width minus 30, kept between 30 and 800. A width of 500 gives
                // 470, 20 gives 30, and 1000 gives 800.
                m_ProgressBarHost.ProgressBar.Width             = Math.Min(Math.Max(m_Form.p_StatusStrip.Width - 30, 30), 800);
                m_ProgressBarHost.ProgressBar.Height            = 24;
                m_ProgressBarHost.ProgressBar.Font              = MyAppearance.Font_GridBold;
                m_ProgressBarHost.ProgressBar.p_Style           = ProgBarStyle.StatusStrip_ColorSolid;
                m_ProgressBarHost.ProgressBar.p_Color_BackGrnd  = MyAppearance.GetColor(ColorID.ToolStrip_Back);
                m_ProgressBarHost.ProgressBar.p_UseDoubleBuffer = true;
                m_ProgressBarHost.ProgressBar.MinValue          = 0;
                // The maximum equals the bar width but is at least 100, so a 470-pixel bar has 470
                // steps.
                m_ProgressBarHost.ProgressBar.MaxValue          = Math.Max(m_ProgressBarHost.ProgressBar.Width, 100);
                m_ProgressBarHost.ProgressBar.Value             = 0;
                m_ProgressBarHost.ProgressBar.DisplayText       = string.Empty;
                m_ProgressBarHost.Size                          = m_ProgressBarHost.ProgressBar.Size;
                m_Form.p_StatusStrip.Items.Add(m_ProgressBarHost);

                m_Timer          = new Timer();
                // Each 20 ms tick advances the bar by one and wraps to zero at the maximum, giving
                // an endless animation unrelated to real progress. A 470-step bar cycles roughly
                // every 9.4 seconds.
                m_Timer.Interval = 20;
                m_Timer.Tick    += _OnTimerTick;
                m_Timer.Start();
            }

            m_Form.OnWorker_Started();
            _ForEach_UserControl((Ctrl) => { Ctrl.OnWorker_Init(); });
        }

        private void _OnTimerTick(object sender, EventArgs e)
        {
            MyProgressBar Bar = m_ProgressBarHost.ProgressBar;
            if (Bar.Value < Bar.MaxValue) Bar.Value++;
            else                          Bar.Value = Bar.MinValue;
        }

        private void _OnStep()
        {
            string Text;
            lock (m_LockThis)
            {
                // Clearing the pending flag lets the next p_ProgressText assignment send a new
                // Step.
                m_ProgressStepPending = false;
                Text = m_ProgressText;
            }
            if (m_ProgressBarHost != null) m_ProgressBarHost.ProgressBar.DisplayText = Text;

            m_Form.OnWorker_ProgressStep();
            _ForEach_UserControl((Ctrl) =>
            {
                Ctrl.OnWorker_ProgressStep();
                Ctrl.OnWorker_ProgressText(this);
            });
        }

        private void _OnCompleted()
        {
            if (m_Timer != null)
            {
                // The timer and bar are removed first, so no tick runs against a disposed bar.
                m_Timer.Stop();
                m_Timer.Dispose();
                m_Timer = null;
            }
            if (m_ProgressBarHost != null)
            {
                if (m_Form.p_StatusStrip != null) m_Form.p_StatusStrip.Items.Remove(m_ProgressBarHost);
                m_ProgressBarHost.Dispose();
                m_ProgressBarHost = null;
            }

            m_Worker.Dispose();
            m_Worker = null;
            // p_Busy is cleared before the disposed-form check, so Start accepts a new job even
            // when the form is already gone.
            p_Busy   = false;

            if (m_Form.IsDisposed) return;

            // Close is decided before the callbacks run, from the caller's option or a close
            // request.
            bool Close = m_CloseFormWhenCompleted || m_ClosePending;
            if (m_Error != null) MyDlg_MsgBox.ShowDlg_Warning(m_Form, m_Error.Message);

            _ForEach_UserControl((Ctrl) => { Ctrl.OnWorker_Completed(this); });
            m_Form.OnWorker_Completed();

            // The form is closed only if it is still open and no dialog result has been set, for
            // example by one of the callbacks.
            if (Close && !m_Form.IsDisposed && m_Form.DialogResult == DialogResult.None) m_Form.Close();
        }

        private void _ForEach_UserControl(Action<KeyMagic.UserControls.MyUserControl> action)
        {
            // Forms without a layout handler have no user controls to notify.
            if (m_Form.p_LayoutHandler != null) m_Form.ForEach_UserControl(action);
        }

        #endregion
    }
}
