/*
 * Results of the find dialog and the kinds of input control it uses.
 */
namespace KeyMagic.Sources.Dialogs {

  public enum DlgResult_Find {
    Cancel,
    SelectRec,
    SelectList
  }

  public enum FindCtrlType {
    Undefined,

    TextBox,

    ComboBox_Status
  }
}
