/*
 * Shows an animated progress indicator while a caller does long work on the UI thread, and holds
 * it on screen for a minimum time. The static New method picks a display mode from the control's
 * exact runtime type. The constructor builds or takes over a MyProgressBar, attaches it to the
 * parent, sets the wait cursor and queues a pool job that advances the bar. The job and the Save_*
 * methods share a stopwatch under m_LockThis, and a stopped stopwatch means suspended. Dispose
 * waits out the minimum time, cancels the job, waits for it to stop, then detaches the bar and
 * restores the cursor.
 */
namespace KeyMagic.Sources.Threading
{
    using CommonClasses;
    using CommonControls;
    using KeyMagic.Threading;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Windows.Forms;

    public class MyForm_Wait : IDisposable
    {
        /// <summary>
        /// Null in ProgressBar mode, where the caller's own bar is used; otherwise this is the item
        /// or control added to the parent and disposed in Dispose.
        /// </summary>
        private Component m_Component;
        private Cursor m_SavedCursor;
        private MyThreadJob m_Thread;
        private long m_MinWaitInMilliseconds;
        private Stopwatch m_StopWatch;
        private MyProgressBar m_ProgBar;
        private Control m_Parent;
        private FormWaitMode m_Mode;
        private object m_LockThis = new object();

        private MyForm_Wait(FormWaitMode Mode, Control Parent, long MinWaitInMilliseconds, string Text, Color Gradient1, Color Gradient2, Color Bar, Color BackGrnd)
        {
            m_Parent = Parent;
            m_Mode = Mode;
            // The stopwatch starts before setup, so setup time counts toward the minimum wait.
            lock (m_LockThis)
            {
                m_StopWatch = new Stopwatch();
                m_StopWatch.Start();
            }
            switch (Mode)
            {
                case FormWaitMode.StatusStrip_ColorGradient:
                case FormWaitMode.StatusStrip_ColorSolid:
                    {
                        m_Component = new MyNewToolStripProgressBar();
                        m_ProgBar = ((MyNewToolStripProgressBar)m_Component).ProgressBar;
                        m_ProgBar.Height = 25;
                        // Clamped to 30..800 pixels: a parent width of 1000 gives 800, 500 gives
                        // 470, and 40 gives 30.
                        m_ProgBar.Width = Math.Min(Math.Max(Parent.Width - 30, 30), 800);
                        m_ProgBar.p_Style = Mode == FormWaitMode.StatusStrip_ColorGradient ? ProgBarStyle.StatusStrip_ColorGradient : ProgBarStyle.StatusStrip_ColorSolid;
                        break;
                    }
                case FormWaitMode.Panel_SplashScreen:
                    {
                        m_Component = m_ProgBar = new MyProgressBar();
                        m_ProgBar.Location = new Point(0, 0);
                        m_ProgBar.Height = Parent.Height;
                        m_ProgBar.Width = Parent.Width;
                        m_ProgBar.p_Style = ProgBarStyle.Panel;
                        break;
                    }
                case FormWaitMode.ProgressBar:
                    {
                        // In this mode the parent is the bar itself, so nothing is added to or
                        // removed from a container.
                        m_ProgBar = (MyProgressBar)Parent;
                        m_ProgBar.p_Style = ProgBarStyle.Dialog_Small;
                        break;
                    }
                default:
                    throw new Exception();
            }
            m_ProgBar.p_Color_Gradient1 = Gradient1;
            m_ProgBar.p_Color_Gradient2 = Gradient2;
            m_ProgBar.p_Color_Bar = Color.FromArgb(0x24, 0x24, 0x24);
            m_ProgBar.p_Color_BackGrnd = BackGrnd;
            m_ProgBar.p_UseDoubleBuffer = true;
            m_ProgBar.AutoSize = false;
            m_ProgBar.Font = MyAppearance.Font_GridBold;
            m_ProgBar.Visible = true;
            m_ProgBar.Value = 0;
            m_ProgBar.MinValue = 0;
            // One step per value, so a bar 800 pixels wide takes 800 steps per sweep and a narrow
            // one still takes at least 100.
            m_ProgBar.MaxValue = Math.Max(m_ProgBar.Width, 100);
            m_ProgBar.DisplayText = Text;
            switch (Mode)
            {
                case FormWaitMode.StatusStrip_ColorGradient:
                case FormWaitMode.StatusStrip_ColorSolid:
                    {
                        // Only under a debugger, warns when the status strip already holds a
                        // progress item; the break leaves the scan, and the new bar is added
                        // anyway.
                        if (MyEnvironment.p_IsDebuggerAttached)
                        {
                            foreach (object tsi in ((MyStatusStrip)Parent).Items)
                                if (tsi.GetType() == typeof(MyNewToolStripProgressBar))
                                {
                                    MessageBox.Show("Wait already in progress");
                                    break;
                                }
                        }
                        ((MyStatusStrip)Parent).Items.Add((ToolStripItem)m_Component);
                        break;
                    }
                case FormWaitMode.Panel_SplashScreen:
                    {
                        Parent.Controls.Add((Control)m_Component);
                        break;
                    }
            }
            // In ProgressBar mode the parent is m_ProgBar, so the refresh below covers it.
            if (Mode != FormWaitMode.ProgressBar)
                Parent.Refresh();
            m_ProgBar.Refresh();
            Application.UseWaitCursor = true;
            // Saved so Dispose can put back the cursor that was current before the wait began.
            m_SavedCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            m_MinWaitInMilliseconds = MinWaitInMilliseconds;
            // The animation runs on a pool thread, so the UI thread stays free for the caller's
            // own work between the constructor and Dispose.
            m_Thread = new MyThreadJob();
            m_Thread.p_Job = _Job;
            m_Thread.InitJob();
            MyThreadPool.p_ThreadPool.AddThreadJob(m_Thread);
        }

        private void Save_Start()
        {
            lock (m_LockThis)
                m_StopWatch.Start();
        }

        /// <summary>
        /// Stopping the stopwatch both pauses _Job and leaves the suspended time out of the
        /// minimum-wait count in Dispose.
        /// </summary>
        public void Save_Suspend()
        {
            lock (m_LockThis)
            {
                m_StopWatch.Stop();
                m_ProgBar.Visible = false;
                m_Parent.Refresh();
            }
        }

        public void Save_Resume()
        {
            lock (m_LockThis)
            {
                m_StopWatch.Start();
                m_ProgBar.Visible = true;
                m_Parent.Refresh();
            }
        }

        public bool Save_IsSuspended()
        {
            lock (m_LockThis)
                return !m_StopWatch.IsRunning;
        }

        public long Save_ElapsedMilliseconds()
        {
            lock (m_LockThis)
                return m_StopWatch.ElapsedMilliseconds;
        }

        public void Save_SetText(string Text)
        {
            lock (m_LockThis)
                m_ProgBar.DisplayText = Text;
        }

        /// <summary>
        /// Loops until cancelled and sleeps in 5 ms slices, so CancelJob takes effect within a few
        /// milliseconds. While suspended the stopwatch is stopped and no step is taken.
        /// </summary>
        private void _Job(MyThreadJob Job)
        {
            long old = 0;

            while (!Job.p_IsCancelled)
            {
                if (Save_IsSuspended())
                {
                    System.Threading.Thread.Sleep(5);
                    continue;
                }
                _DoProgressBarStep();
                // Waits until at least 15 ms have passed since the last step. With old = 100,
                // elapsed 110 gives 20 - 10 = 10 > 5 and keeps sleeping; elapsed 115 gives 5 and
                // exits.
                while (20L - (Save_ElapsedMilliseconds() - old) > 5L) // min animation step: 20ms
                {
                    if (Job.p_IsCancelled)
                        return;
                    System.Threading.Thread.Sleep(5);
                }
                old = Save_ElapsedMilliseconds();
            }
        }

        /// <summary>
        /// Wraps back to MinValue after reaching MaxValue, so the bar sweeps over and over rather
        /// than stopping full.
        /// </summary>
        private void _DoProgressBarStep()
        {
            if (m_ProgBar.Value < m_ProgBar.MaxValue)
                m_ProgBar.Value++;
            else
                m_ProgBar.Value = m_ProgBar.MinValue;
        }

        public void Dispose()
        {
            int WaitTime;
            // For example, MinWait 500 and elapsed 200 give a 290 ms sleep; once elapsed is within
            // 10 ms of the minimum, or past it, there is no sleep.
            lock (m_LockThis)
                WaitTime = (int)(m_MinWaitInMilliseconds - m_StopWatch.ElapsedMilliseconds) - 10;
            if (WaitTime > 0)
                System.Threading.Thread.Sleep(WaitTime);
            m_Thread.CancelJob();
            // The job thread writes m_ProgBar.Value, so the bar is detached only after the job has
            // stopped.
            while (m_Thread.p_Running)
                System.Threading.Thread.Sleep(1);
            switch (m_Mode)
            {
                case FormWaitMode.StatusStrip_ColorGradient:
                case FormWaitMode.StatusStrip_ColorSolid:
                    {
                        ((MyStatusStrip)m_Parent).Items.Remove((ToolStripItem)m_Component);
                        break;
                    }
                case FormWaitMode.ProgressBar:
                    {
                        m_ProgBar.Visible = false;
                        break;
                    }
                // Reached by Panel_SplashScreen, whose bar was added to Parent.Controls.
                default:
                    {
                        m_Parent.Controls.Remove((Control)m_Component);
                        break;
                    }
            }
            // Null-conditional because ProgressBar mode never sets m_Component, and the caller's
            // bar is left undisposed.
            m_Component?.Dispose();
            lock (m_LockThis)
                m_StopWatch.Stop();
            if (m_SavedCursor != null)
                Cursor.Current = m_SavedCursor;
            Application.UseWaitCursor = false;
            Cursor.Position = Cursor.Position; // force mouse icon update
        }

        /// <summary>
        /// Compares exact types, so a subclass of Panel or of MyStatusStrip falls to the throw.
        /// </summary>
        public static MyForm_Wait New(Control c, long MinWaitTime, string Text)
        {
            Color Gradient1 = Color.Red;
            Color Gradient2 = Color.Red;
            FormWaitMode Mode;
            ColorID Bar = ColorID.ProgBar_BackBar;
            ColorID BackGrnd;
            Type T = c.GetType();
            if (T == typeof(MyStatusStrip))
            {
                Mode = FormWaitMode.StatusStrip_ColorSolid;
                BackGrnd = ColorID.ToolStrip_Back;
            }
            else
                if (T == typeof(Panel))
            {
                Mode = FormWaitMode.Panel_SplashScreen;
                BackGrnd = ColorID.Splash_Back_AreaB;
            }
            else if (T == typeof(MyProgressBar))
            {
                Mode = FormWaitMode.ProgressBar;
                BackGrnd = ColorID.Panel_Back;
            }
            else
                throw new Exception();
            return new MyForm_Wait(Mode, c, MinWaitTime, Text, Gradient1, Gradient2, MyAppearance.GetColor(Bar), MyAppearance.GetColor(BackGrnd));

        }
    }
}
