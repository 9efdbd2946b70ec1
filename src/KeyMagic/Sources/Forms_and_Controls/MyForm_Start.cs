/*
 * Startup outcome, plus delegates that run startup work against the splash form and show an error
 * message over an owner window.
 */
using System.Windows.Forms;

namespace KeyMagic.Sources.Forms_and_Controls {
  public enum StartUpState { Unknown, Success, Error };

  public delegate void StartUpWorker(SplashForm Splash);

  public delegate void StartUpShowErrMsg(IWin32Window ownerWnd, string msg);
}
