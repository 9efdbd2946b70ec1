/*
 * Shows the wait cursor for the lifetime of an instance, typically inside a using block. A static
 * counter turns Application.UseWaitCursor on for the outermost instance and off when the last one
 * is disposed. Nested instances should be disposed in reverse order, since each one restores the
 * cursor it saw at construction.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace CommonClasses
{
    public class MyWaitCursor : IDisposable
    {
        private static int m_Nesting;

        private readonly Stopwatch m_StopWatch;
        private readonly int m_MinWaitInMilliseconds;
        private readonly bool m_KeepMinWait;
        private readonly Cursor m_SavedCursor;
        private bool m_Disposed;

        public MyWaitCursor(int MinWaitInMilliseconds, bool KeepMinWait)
        {
            m_MinWaitInMilliseconds = MinWaitInMilliseconds;
            m_KeepMinWait = KeepMinWait;
            m_StopWatch = Stopwatch.StartNew();
            m_SavedCursor = Cursor.Current;
            if (m_Nesting++ == 0)
            {
                Application.UseWaitCursor = true;
            }
            Cursor.Current = Cursors.WaitCursor;
        }

        public MyWaitCursor(int MinWaitInMilliseconds)
            : this(MinWaitInMilliseconds, true)
        {
        }

        public void Dispose()
        {
            // A repeated Dispose returns here, so the shared counter is decremented only once per
            // instance.
            if (m_Disposed)
            {
                return;
            }
            m_Disposed = true;

            long rest = m_MinWaitInMilliseconds - m_StopWatch.ElapsedMilliseconds;
            if (m_KeepMinWait && rest > 0)
            {
                // Sleeps the calling thread for the rest of the minimum; e.g. a 500 ms minimum
                // after 120 ms elapsed sleeps 380 ms.
                Thread.Sleep((int)rest);
            }

            if (--m_Nesting == 0)
            {
                Application.UseWaitCursor = false;
            }
            Cursor.Current = m_SavedCursor ?? Cursors.Default;
        }
    }
}
