/*
 * Delegates and modes for running jobs on a worker form. They cover the cancel policy, the job
 * itself, hooks before and after the job, and callbacks for escape, close, cancel and accept.
 */
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Forms_and_Controls;
using KeyMagic.Sources.Threading;
using System.Windows.Forms;

namespace KeyMagic.Threading {
  public enum ThreadMode {

    Unknown,

    CancelNotAllowed,

    CancelJob,

    CancelJobAndClose

  }

  /// <summary>
  /// A job runs with the worker form and hands back its result as an object.
  /// </summary>
  public delegate object ThreadWorker_Job(MyForm_Worker Worker);

  public delegate void AfterJobDelegate();

  public delegate void BeforeJobDelegate();

  public delegate void ThreadCallBackDelegate(ThreadCallBackMode Mode, ThreadCallBackArg Arg);

  public enum ThreadCallBackMode {

    Unknown,

    Escape,

    Close,

    CancelBtn,

    AcceptBtn

  }

  public enum ThreadCallBackResult {

    Unknown,

    Handled

  }

  public delegate void ThreadJobDelegate(MyThreadJob Job);

  public delegate void ThreadJobDelegate_Params(MyThreadJob Job, params object[] args);

  public delegate void ThreadJobDelegate_NoParams();
}
