/*
 * Runs the real message box and wait dialogs modally and drives them from a Windows Forms timer
 * that keeps ticking inside their modal loop. _Show starts the timer and then calls the blocking
 * Show delegate. On each tick it finds the visible dialog of the requested type and calls the
 * test's action until the action returns true. An exception from the action, or ten seconds
 * passing, makes the tick close the dialog so that the failure can be rethrown once Show returns.
 * _All flattens the control tree so the tests can find labels, buttons and the grid wherever the
 * dialog places them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Dialogs;
using KeyMagic.Threading;
using Xunit;

namespace KeyMagic.Tests
{
    public class MsgBoxAndWorkerTests
    {
        /// <summary>
        /// This is the Win32 key-down message, used to feed a synthetic Enter press to the focused
        /// control.
        /// </summary>
        private const int WM_KEYDOWN = 0x100;

        /// <summary>
        /// Records which thread runs the completion callback, so the test can compare it with the
        /// UI thread.
        /// </summary>
        private class MyDlg_WaitSeen : MyDlg_Wait
        {
            /// <summary>
            /// Stays 0 until OnWorker_Completed runs.
            /// </summary>
            public int m_CompletedThread;

            public MyDlg_WaitSeen(ThreadWorker_Job Job) : base(new MyDlgData_Wait("Working", Job, false)) { }

            public override void OnWorker_Completed()
            {
                m_CompletedThread = Thread.CurrentThread.ManagedThreadId;
                base.OnWorker_Completed();
            }
        }

        public MsgBoxAndWorkerTests()
        {
            MyCultureInfos.Init(CultureInfo.CurrentUICulture);
            // xUnit builds a new instance for each test, so the null check keeps the cluster from
            // being initialized again for every test.
            if (DbM_Cluster.M == null) DbM_Cluster.Init();
        }

        private static DialogResult _Show<T>(Func<DialogResult> Show, Func<T, bool> Act) where T : Form
        {
            Exception Error = null;
            bool Acted = false;
            // The deadline is ten seconds from now, compared against Environment.TickCount in
            // milliseconds.
            int Deadline = Environment.TickCount + 10000;
            // A Windows Forms timer ticks through the UI thread's message loop, so it keeps firing
            // while ShowDialog blocks in its nested loop.
            using (System.Windows.Forms.Timer Timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                Timer.Tick += (s, e) =>
                {
                    // Nothing happens until a visible dialog of type T exists, so ticks before the
                    // dialog appears are skipped.
                    T Dlg = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                    if (Dlg == null) return;
                    // Once Acted is true, the || skips Act on later ticks. Exceptions are stored
                    // rather than thrown inside the message loop.
                    try { Acted = Acted || Act(Dlg); }
                    catch (Exception ex) { Error = ex; }
                    // With no error and time left, the tick waits for the dialog to close itself.
                    // After a click on No, for example, the next tick finds no visible dialog and
                    // returns early.
                    if (Error == null && Environment.TickCount < Deadline) return;
                    // An error from Act takes precedence. Otherwise the tick reports that the
                    // deadline has passed.
                    Error = Error ?? new TimeoutException(typeof(T).Name + " still open");
                    Timer.Stop();
                    // Closing the dialog ends its modal loop, so Show returns and the stored error
                    // can be rethrown.
                    Dlg.Close();
                    Dlg.Dispose();
                };
                Timer.Start();
                DialogResult Result = Show();
                // The original exception is kept as the inner exception.
                if (Error != null) throw new Exception(Error.Message, Error);
                return Result;
            }
        }

        /// <summary>
        /// The order is depth-first: each control comes first, followed by all of its descendants.
        /// </summary>
        private static IEnumerable<Control> _All(Control Parent)
        {
            foreach (Control c in Parent.Controls)
            {
                yield return c;
                foreach (Control d in _All(c)) yield return d;
            }
        }

        [Fact]
        public void MsgBox_ShowsTheText_AndReturnsThePressedButton()
        {
            string[] Shown = null;
            DialogResult Result = _Show<MyDlg_MsgBox>(
                () => MyDlg_MsgBox.ShowDlg_Question(null, "Delete the order?", "It has 3 positions.", MessageBoxOpt.BtnInfo_YES_no_cancel),
                Dlg =>
                {
                    // Texts are taken from every non-button control, so the assertions hold
                    // wherever the dialog puts the primary and secondary text.
                    Shown = _All(Dlg).Where(c => !(c is Button)).Select(c => c.Text).ToArray();
                    // The button is matched by its localized caption. Single throws unless exactly
                    // one button matches, and _Show reports that error.
                    _All(Dlg).OfType<Button>().Single(b => b.Text == MyCult.GetStr(StrID.No)).PerformClick();
                    return true;
                });

            Assert.Equal(DialogResult.No, Result);
            Assert.Contains("Delete the order?", Shown);
            Assert.Contains("It has 3 positions.", Shown);
        }

        [Fact]
        public void MsgBox_ListsLongTextInAGrid_AndEnterReturnsTheDefaultButton()
        {
            string[] Lines = Enumerable.Range(1, 20).Select(i => "Line " + i).ToArray();
            string[] Rows = null;
            DialogResult Result = _Show<MyDlg_MsgBox>(
                () => MyDlg_MsgBox.ShowDlg_Info(null, "Some rows were not imported", string.Join("\n", Lines), MessageBoxOpt.BtnInfo_OK_cancel),
                Dlg =>
                {
                    Rows = _All(Dlg).OfType<MyGrid>().Single().p_Data.p_Rows.Select(r => ((MyGridRow_MsgBox)r).p_Line).ToArray();
                    Message Enter = Message.Create(Dlg.ActiveControl.Handle, WM_KEYDOWN, (IntPtr)Keys.Enter, IntPtr.Zero);
                    // The return value of PreProcessMessage becomes Act's result. If the key is
                    // not handled, the next tick sends Enter again.
                    return Dlg.ActiveControl.PreProcessMessage(ref Enter);
                });

            Assert.Equal(DialogResult.OK, Result);
            Assert.Equal(Lines, Rows);
        }

        [Fact]
        public void Worker_RunsTheJobOnAnotherThread_AndReportsItsEndOnTheUIThread()
        {
            // JobThread starts equal to UIThread, so the NotEqual check below passes only if the
            // job really ran and recorded its thread.
            int UIThread = Thread.CurrentThread.ManagedThreadId, JobThread = UIThread;
            MyForm_Worker Seen = null;
            using (MyDlg_WaitSeen Dlg = new MyDlg_WaitSeen(Worker =>
            {
                JobThread = Thread.CurrentThread.ManagedThreadId;
                Seen = Worker;
                return 42;
            }))
            {
                // The action returns true straight away, because the dialog is expected to close
                // by itself with OK when the job ends.
                Assert.Equal(DialogResult.OK, _Show<MyDlg_WaitSeen>(() => Dlg.ShowDialog(), d => true));
                Assert.Equal(UIThread, Dlg.m_CompletedThread);
            }

            Assert.NotEqual(UIThread, JobThread);
            // The job's return value, 42, must show up as the worker's result, and the worker must
            // no longer be busy.
            Assert.Equal(42, Seen.p_Result);
            Assert.False(Seen.p_Busy);
        }

        [Fact]
        public void Worker_CancelledJob_ReportsCancellation()
        {
            bool Started = false, SawCancel = false;
            DialogResult Result = _Show<MyDlg_Wait>(
                () => MyDlg_Wait.ShowDlg(null, "Working", Worker =>
                {
                    Started = true;
                    // The job polls the cancel flag for up to ten seconds. SpinUntil returns true
                    // only if the flag was seen within that time.
                    SawCancel = SpinWait.SpinUntil(() => Worker.p_IsCancellationPending, 10000);
                    return null;
                }),
                Dlg =>
                {
                    // The action waits until the job has started, so the Cancel click reaches a
                    // running job.
                    if (!Started) return false;
                    _All(Dlg).OfType<Button>().Single(b => b.Text == MyCult.GetStr(StrID.Cancel)).PerformClick();
                    return true;
                });

            Assert.True(SawCancel);
            Assert.Equal(DialogResult.Cancel, Result);
        }
    }
}
