/*
 * Starts a background thread in the constructor that runs the job delegate once, passing it a
 * manual reset event as its cancel signal. Setting Cancel sets or resets that event, and the job
 * has to watch it itself. IsAlive reports whether the thread is still running. As a background
 * thread, it does not keep the process alive at exit.
 */
using System.Threading;

namespace KeyMagic.Sources.Dialogs
{
    public class MyThreadUI
    {
        private readonly ManualResetEventSlim m_Canceled = new ManualResetEventSlim(false);
        private readonly Thread m_Thread;
        private readonly ThreadDelegateUI m_Job;

        public MyThreadUI(ThreadDelegateUI Job)
        {
            m_Job = Job;
            m_Thread = new Thread(_Run) { IsBackground = true, Name = "MyThreadUI" };
            m_Thread.Start();
        }

        private void _Run()
        {
            m_Job(m_Canceled);
        }

        public bool Cancel
        {
            get { return m_Canceled.IsSet; }
            set
            {
                if (value) m_Canceled.Set();
                else       m_Canceled.Reset();
            }
        }

        public bool IsAlive
        {
            get { return m_Thread.IsAlive; }
        }
    }
}
