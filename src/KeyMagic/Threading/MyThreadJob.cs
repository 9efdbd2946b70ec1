/*
 * Wraps a ThreadJobDelegate with volatile running and cancelled flags. InitJob should be called
 * before the job goes to a thread, so that p_Running reads true until Run finishes.
 */
namespace KeyMagic.Threading
{
    public class MyThreadJob
    {
        private volatile bool m_IsCancelled;
        private volatile bool m_Running;

        public ThreadJobDelegate p_Job { get; set; }

        public bool p_IsCancelled => m_IsCancelled;

        public bool p_Running => m_Running;

        public void InitJob()
        {
            m_IsCancelled = false;
            m_Running = true;
        }

        public void CancelJob()
        {
            m_IsCancelled = true;
        }

        public void Run()
        {
            try
            {
                // A job cancelled before its thread starts never runs. The finally clears the
                // running flag even if the job throws.
                if (!m_IsCancelled && p_Job != null)
                    p_Job(this);
            }
            finally
            {
                m_Running = false;
            }
        }
    }
}
