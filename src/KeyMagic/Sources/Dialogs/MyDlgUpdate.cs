/*
 * Types for the update dialog: a worker callback that receives a ManualResetEventSlim, the
 * progress phases, and the update steps and exit results.
 */
using System.Threading;

namespace KeyMagic.Sources.Dialogs {

  public delegate void ThreadDelegateUI(ManualResetEventSlim isCancled);

  public enum UpdateProgressStatus {

    Unknown,

    Checking,

    Downloading
  }

  public enum UpdateStep {

    Unknown,

    ReadyFor_Check,
    ReadyFor_Download,

    Cancel,

    Exit_OK,
    Exit_Install,
    Exit_Admin,
    Exit_Error

  }
}
