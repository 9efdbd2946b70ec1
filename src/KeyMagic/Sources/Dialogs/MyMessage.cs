/*
 * Option bit sets for message boxes, and a validation flag that asks for trimming.
 */
using System;

namespace KeyMagic.Sources.Dialogs {

  [Flags]
  public enum MessageBoxOpt {
    Unknown = 0,

    Beep = 1,

    BtnInfo_OK = 2,
    BtnInfo_OK_cancel = 4,
    BtnInfo_ok_CANCEL = 8,
    BtnInfo_YES_no = 16,
    BtnInfo_YES_no_cancel = 32,

    BtnInfo_Cancel = 64,

    /// <summary>
    /// Ok and OkCancel are aliases of BtnInfo_OK (2) and BtnInfo_OK_cancel (4).
    /// </summary>
    Ok = BtnInfo_OK,
    OkCancel = BtnInfo_OK_cancel
  };

  [Flags]
  public enum MessageBoxTinyOpt {
    Unknown = 0,

    Info = 1,
    Warning = 2,

    Beep = 4,

    BtnInfo_OK = 8,
    BtnInfo_OK_cancel = 16,
    BtnInfo_ok_CANCEL = 32,
    BtnInfo_YES_no_cancel = 64,
    BtnYes_NO_Cancel = 128,

    /// <summary>
    /// The text alignment bits start at 1024, which leaves 256 and 512 unassigned.
    /// </summary>
    TextAligne_TopLeft = 1024,
    TextAligne_TopCenter = 2048,
    TextAligne_MiddleCenter = 4096,
  };

  [Flags]
  public enum ValidateFlag {

    None = 0,
    Trim = 1

  }
}
