using KeyMagic.Threading;

namespace KeyMagic.Sources
{
    /// <summary>
    /// Carries the parameters of a wait dialog (message, job to run, and whether cancelling is
    /// blocked); a null text is stored as an empty string.
    /// </summary>
    public class MyDlgData_Wait
    {
        public MyDlgData_Wait(string Text, ThreadWorker_Job Job, bool NoCancel)
        {
            p_Text      = Text ?? string.Empty;
            p_Job       = Job;
            p_NoCancel  = NoCancel;
        }

        public string           p_Text      { get; private set; }
        public ThreadWorker_Job p_Job       { get; private set; }
        public bool             p_NoCancel  { get; private set; }
    }
}
