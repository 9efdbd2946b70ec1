/*
 * Central dispatch of program events to a single handler, marshalled onto the main form's UI
 * thread when raised elsewhere.
 */
using System.Windows.Forms;

namespace CommonClasses
{
    public static class MyEvent
    {
        public static ProgramEventHandler p_ProgramEventHandler { get; set; }

        public static void FireProgEvent(object Sender, ProgramEventArgs e)
        {
            Form mainForm = MyEnvironment.MainForm;
            if (mainForm != null && !mainForm.IsDisposed && mainForm.InvokeRequired)
            {
                // Invoke is synchronous and re-enters this method on the UI thread, where
                // InvokeRequired is false, so the handler runs there while the caller waits.
                mainForm.Invoke(new ProgramEventHandler(FireProgEvent), Sender, e);
                return;
            }

            // Without a live main form the handler runs on the calling thread.
            p_ProgramEventHandler?.Invoke(Sender, e);
        }

        public static void FireProgEventCtrl(object Sender, CtrlFlag Flags)
        {
            FireProgEvent(Sender, new ProgramEventArgs(ProgramEvent.Ctrl, Flags));
        }
    }
}
