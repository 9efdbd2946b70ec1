/*
 * Shows an animated progress bar while a long operation runs, either as a child control of the
 * parent or as a strip item when the parent is a MyStatusStrip, and optionally switches to the
 * wait cursor. The constructor adds the bar and starts a background thread that advances it one
 * step about every 15 ms under a shared lock. Dispose sets a flag that stops that thread, keeps
 * animating on the calling thread until the minimum wait since construction has passed, then
 * removes the bar and resets the cursor. A static list allows one active instance per parent.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Diagnostics;
using System.Windows.Forms;

using CommonClasses;

namespace CommonControls
{
	public class MyWait : IDisposable
	{
		/// <summary>
		/// Parents that have an active wait. A parent appears here at most once, so a second wait
		/// on the same control does nothing.
		/// </summary>
		static MyList<Control> m_ParentList = new MyList<Control>();
		MyProgressBar   m_ProgBar;
		bool			m_Disposed;
		Stopwatch		m_StopWatch;
		long			m_MinWait;
		Object			m_Lock;
		Cursor			m_SavedCursor;

		MyStatusStrip	m_Strip;
		MyNewToolStripProgressBar	m_Host; 

		Control			m_Parent;

		public MyWait(Control Parent, Point Location, int Width, int Height, long MinWaitInMilliseconds, Font Font, string DisplayText, bool UseWaitCursor)
		{
			// A duplicate parent leaves m_Lock null, so Dispose on that instance returns at once
			// without touching any bar.
			if (m_ParentList.Contains(Parent)) return; 
			m_ParentList.Add(Parent);

			m_Lock = new object();
			m_Parent = Parent;

			m_StopWatch = new Stopwatch();
			m_StopWatch.Start();


			if ((m_Strip = Parent as MyStatusStrip) == null)
			{
				m_Host = null;
				m_ProgBar = new MyProgressBar();
			} 
			else
			{
				m_Host = new MyNewToolStripProgressBar();
				m_ProgBar = m_Host.ProgressBar;
			}

			m_ProgBar.AutoSize		= false;
			m_ProgBar.Location 		= Location;
			m_ProgBar.Width    		= Width;
			m_ProgBar.Height   		= Height;
			m_ProgBar.Font     		= Font;
			m_ProgBar.Visible  		= true;
			m_ProgBar.MinValue 		= 0;
			// There are at least 100 steps. For example, a width of 250 gives 250 steps, which is
			// about 3.75 s per sweep at 15 ms per step.
			m_ProgBar.MaxValue 		= Math.Max(m_ProgBar.Width, 100);
			m_ProgBar.Value 		= m_ProgBar.MinValue;

			if (m_Host == null)
				Parent.Controls.Add(m_ProgBar);
			else
				m_Strip.Items.Add(m_Host);

			Parent.Refresh();

			if (UseWaitCursor)
			{
                Application.UseWaitCursor = true;
				m_SavedCursor = Cursor.Current;
				Cursor.Current = Cursors.WaitCursor;
			}	

			p_DisplayText = DisplayText;
			m_MinWait = MinWaitInMilliseconds;

			Thread LThread = new Thread(WaitThread);
			LThread.Priority = ThreadPriority.AboveNormal;
			LThread.Start();
		}

		public MyWait(Control Parent, Point Location, int Width, int Height, long MinWaitInMilliseconds, Font Font, string DisplayText)
		: this(Parent, Location, Width, Height, MinWaitInMilliseconds, Font, DisplayText, true)
		{
		}

		public MyWait(Control Parent, Rectangle WaitArea, long MinWaitInMilliseconds, Font Font, string DisplayText, bool UseWaitCursor)
		: this(Parent, WaitArea.Location, WaitArea.Width, WaitArea.Height, MinWaitInMilliseconds, Font, DisplayText, UseWaitCursor)
		{
		}

		public MyWait(Control Parent, Rectangle WaitArea, long MinWaitInMilliseconds, Font Font, string DisplayText)
		: this(Parent, WaitArea.Location, WaitArea.Width, WaitArea.Height, MinWaitInMilliseconds, Font, DisplayText, true)
		{
		}

		void _DrawStep()
		{
			// Past MaxValue the bar wraps back to MinValue, so it keeps cycling instead of
			// stopping full.
			int LNewVal = m_ProgBar.Value + 1;
			if (LNewVal > m_ProgBar.MaxValue)
				m_ProgBar.Value = m_ProgBar.MinValue;
			else	
				m_ProgBar.Value = LNewVal;
		}

		public string p_DisplayText
		{
			get {return m_ProgBar == null ? string.Empty : m_ProgBar.DisplayText; }
			set {if (m_ProgBar != null)	m_ProgBar.DisplayText = value;}
		}

		private void _DrawThreadSave()
		{
			if (m_ProgBar != null) _DrawStep ();
		}

		public void Dispose()
		{
			if (m_Lock == null) return;
			m_ParentList.Remove(m_Parent);
			// Setting the flag under the lock makes the worker thread leave its loop before its
			// next draw.
			lock (m_Lock) m_Disposed = true;
			long LLastTime = 0;
			while(true)
			{
				lock (m_Lock) 
					_DrawThreadSave();
				// Keeps drawing on this thread until m_MinWait is reached. For example, a 500 ms
				// minimum disposed at 200 ms keeps animating for about 300 ms more.
				if (_Sleep (ref LLastTime)) continue;
				lock (m_Lock) 
				{
					if (m_Strip == null)
					{
						m_ProgBar.Parent.Controls.Remove(m_ProgBar);
						m_ProgBar.Dispose();
					}
					else
						m_Strip.Items.Remove(m_Host);
				}
				break;
			}
			// m_SavedCursor is set only when the wait cursor was requested.
			if (m_SavedCursor != null) Cursor.Current = m_SavedCursor;
            
            Application.UseWaitCursor = false;
            Cursor.Position = Cursor.Position;
		}

		const int SLEEP_STEP = 15;
		private bool _Sleep(ref long LastTime)
		{
			// Sleeps only the rest of a 15 ms step measured from the previous call. If LastTime is
			// 30 and 40 ms have elapsed, it sleeps 5 ms. If over 15 ms have passed, it does not
			// sleep.
			long LOfs = (LastTime + SLEEP_STEP) - m_StopWatch.ElapsedMilliseconds;
			LastTime = m_StopWatch.ElapsedMilliseconds;
			if (LOfs > 0) 
				Thread.Sleep((int)LOfs);

			// True while the minimum wait since construction has not yet elapsed.
			return m_StopWatch.ElapsedMilliseconds < m_MinWait;
		}

		private void WaitThread()
		{
			long LLastTime = 0;
			while (true)
			{
				lock (m_Lock)
				{
					// The flag check and the draw share one lock, so no step runs after Dispose
					// has removed the bar.
					if (m_Disposed) break;
					_DrawThreadSave();
				} 
				// The result is ignored here, and the worker runs until Dispose whatever the
				// minimum wait.
				_Sleep (ref LLastTime);
			}
		}
	}
}
