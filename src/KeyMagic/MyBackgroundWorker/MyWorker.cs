/*
 * Runs a caller-supplied DoWork handler on a BackgroundWorker and wraps each run in Start and End
 * progress notifications, with a state callback whenever p_IsRunning is assigned. Run starts the
 * work and passes the worker itself as the DoWork argument, so the handler reads its input through
 * ParamAs. While working, the handler polls the static helpers to pump UI messages or report Step
 * progress and to learn whether Cancel or Terminate was asked for; those helpers share one
 * stopwatch throttle. Completion clears p_IsRunning, sends End and stops the stopwatch.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

namespace KeyMagic.MyBackgroundWorker
{
    /// <summary>
    /// Carried as ProgressChangedEventArgs.UserState; every report here passes 0 as the percentage,
    /// so state and count hold all the information.
    /// </summary>
    public class ProgressStateArgs
    {
        int m_Count = 0;

        public ProgressStateArgs(ProgressState State, int Count)
        {
            m_Count = Count;
            m_State = State;
        }

        public ProgressStateArgs(ProgressState State)
        {
            m_State = State;
        }

        public int p_ProgressCount
        {
            get { return m_Count; }
        }

        ProgressState m_State;

        public ProgressState p_ProgressState
        {
            get { return m_State; }
        }
    }

    public class MyWorker : BackgroundWorker
    {
        public delegate void WorkerStateChangedEventHandler(MyWorker Worker);
        WorkerStateChangedEventHandler m_WorkerStateChangedEventHandler = null;

        bool m_Terminate = false;
        /// <summary>
        /// Cancel and Terminate request cancellation the same way through CancelAsync; these flags
        /// only tell the work code which one was asked for, and Run resets both.
        /// </summary>
        bool m_Cancel = false;
        public bool p_IsTerminated { get { return m_Terminate; } }
        public bool p_IsCancelled { get { return m_Cancel; } }
        public bool p_StopWorker { get { return p_IsTerminated || p_IsCancelled; } }

        bool m_Running = false;
        public bool p_IsRunning
        {
            get { return m_Running; }
            set
            {
                m_Running = value;
                if (m_WorkerStateChangedEventHandler != null) { m_WorkerStateChangedEventHandler(this); }
            }
        }

        object m_Param = null;

        ProgressChangedEventHandler m_ProgressHandler = null;

        Stopwatch m_Watch;

        /// <summary>
        /// WorkHandler must not be null, because its Invoke is bound directly to DoWork. Progress
        /// reporting is enabled only when ProgressHandler is given; without it, MyReportProgress
        /// makes ReportProgress throw InvalidOperationException.
        /// </summary>
        public MyWorker(DoWorkEventHandler WorkHandler, ProgressChangedEventHandler ProgressHandler, WorkerStateChangedEventHandler StateHandler, object Param)
        {
            WorkerSupportsCancellation = true;

            m_ProgressHandler = ProgressHandler;
            m_Watch = new System.Diagnostics.Stopwatch();

            RunWorkerCompleted += new RunWorkerCompletedEventHandler(_OnCompleted);
            DoWork += WorkHandler.Invoke;
            m_Param = Param;
            if (ProgressHandler != null)
            {
                WorkerReportsProgress = true;
                ProgressChanged += ProgressHandler.Invoke;
            }
            if (StateHandler != null)
            {
                m_WorkerStateChangedEventHandler += StateHandler;
            }
        }

        public void Run()
        {
            p_IsRunning = true;
            m_Terminate = m_Cancel = false;
            // Stopwatch.Start resumes rather than restarts, so elapsed time keeps counting from
            // any earlier run, while the throttle mark goes back to 0.
            m_LastStep = 0;
            m_Watch.Start();

            if (m_ProgressHandler != null)
            {
                // Start reaches the handler by a direct call on the calling thread before the
                // async work begins, not through ReportProgress.
                m_ProgressHandler(this, new ProgressChangedEventArgs(0, new ProgressStateArgs(ProgressState.Start)));
            }
            RunWorkerAsync(this);
        }

        /// <summary>
        /// BackgroundWorker raises this after DoWork returns, whether it finished, was cancelled or
        /// threw.
        /// </summary>
        private void _OnCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            p_IsRunning = false;
            if (m_ProgressHandler != null)
            {
                m_ProgressHandler(this, new ProgressChangedEventArgs(0, new ProgressStateArgs(ProgressState.End)));
            }
            m_Watch.Stop();
        }

        /// <summary>
        /// Goes through ReportProgress, so the handler runs on the context that called Run.
        /// </summary>
        public void MyReportProgress(ProgressState State, int Count)
        {
            ReportProgress(0, new ProgressStateArgs(State, Count));
        }

        public void MyReportProgress(ProgressState State)
        {
            ReportProgress(0, new ProgressStateArgs(State));
        }

        public void Cancel()
        {
            if (IsBusy)
            {
                m_Cancel = true;
                CancelAsync();
            }
        }

        public void Terminate()
        {
            if (IsBusy)
            {
                m_Terminate = true;
                CancelAsync();
            }
        }

        long m_LastStep = 0;

        // true if elapsed
        private bool _IsTimeStepElapsed(long Step)
        {
            // Returns true at most once per interval. With Step 50, mark 100 and 151 ms elapsed,
            // 51 > 50 gives true and moves the mark to 151; at 150 ms it gives false.
            if (m_Watch.ElapsedMilliseconds - m_LastStep > Step)
            {
                m_LastStep = m_Watch.ElapsedMilliseconds;
                return true;
            }
            return false;
        }

        private bool _IsTimeElapsed(long Time)
        {
            // Time is an absolute stopwatch reading, not a duration counted from now.
            return m_Watch.ElapsedMilliseconds - Time > 0;
        }

        public static void DoAppEvents(MyWorker Worker, long Time)
        {
            if (Worker != null)
            {
                while (!Worker.p_StopWorker && !Worker._IsTimeElapsed(Time))
                {
                    Application.DoEvents();
                }
            }
        }

        public static void DoAppEvents(MyWorker Worker)
        {
            if (Worker != null && !Worker.p_StopWorker)
            {
                Application.DoEvents();
            }
        }

        public static bool DoAppEventsStep(MyWorker Worker, long Step)
        {
            if (Worker != null)
            {
                // Stop is checked again after pumping, because handlers run by DoEvents may call
                // Cancel or Terminate. Pumping uses a fixed 50 ms interval.
                if (Worker.p_StopWorker) { return true; }
                if (Worker._IsTimeStepElapsed(50)) { Application.DoEvents(); }
                return Worker.p_StopWorker;
            }
            return false;
        }

        public static bool DoProgressStep(MyWorker Worker, long Step)
        {
            if (Worker != null)
            {
                if (Worker.p_StopWorker) { return true; }
                if (Worker._IsTimeStepElapsed(Step)) { Worker.MyReportProgress(ProgressState.Step); }
                return Worker.p_StopWorker;
            }
            return false;
        }

        public static bool StopWorker(MyWorker Worker)
        {
            return Worker != null && Worker.p_StopWorker;
        }

        public T ParamAs<T>()
        {
            // This is a direct cast: a mismatched type throws InvalidCastException, and a null
            // parameter with a value-type T throws NullReferenceException.
            return (T)m_Param;
        }
    }
}
