/*
 * Starts each added job on its own new background thread, so jobs do not keep the process alive.
 */
using System.Threading;

namespace KeyMagic.Threading
{
    public class MyThreadPool
    {
        public static MyThreadPool p_ThreadPool;

        public void AddThreadJob(MyThreadJob Job)
        {
            Thread thread = new Thread(Job.Run) { IsBackground = true };
            thread.Start();
        }
    }
}
