/*
 * States of a deletion run, from waiting to a final result.
 */
namespace KeyMagic.Sources.Dialogs {

  public enum DelStat {

    Undefined,

    Waiting_ForStart,

    Working,

    Done_Cancled,
    Done_Error,
    Done_OK
  }
}
