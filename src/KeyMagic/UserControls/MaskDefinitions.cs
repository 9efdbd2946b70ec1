/*
 * Shared enums and delegate types for the mask fields of the user controls.
 */
using System;
using System.Windows.Forms;

namespace KeyMagic.UserControls {

  #region Tools

  public enum MaskCtrlType { Label, TextBox, ComboBox, PictureBox, ComboBoxWithButton };

  public enum MaskGroup { Main, Con, Con_Jour, Con_Suiting_Other }

  public enum MaskTag { Label_Btn_Goto, Picture_Remove, Picture_Select, TextBox_Btn, ComboBox_Btn };

  /// <summary>
  /// Each member is a distinct power of two, so values combine with | and are tested bit by bit;
  /// None is 0, the value with no bits set.
  /// </summary>
  [Flags]
  public enum MaskFlag {
    None = 0,

    Label_Marked = 1, Label_Btn = 2, MultiLine = 4,

    TextBox_Btn_Edit = 8, TextBox_Btn_Calendar = 16,

    IsSuitingConnect = 32,
    IsSuitingOther = 64,
    IsSuitingType = 128,

    IsPicture = 256,

    IsType = 512,

    IsSideA = 1024,
    IsSideB = 2048,

    IsMech = 4096,
    IsElec = 8192,

    ComboBox_Btn = 16384,

    IsLockTypeMask = 32768
  }

  /// <summary>
  /// Signature for actions raised from a mask control, carrying the tag, the control, the field
  /// info and a free parameter.
  /// </summary>
  public delegate void Handler_Action(MaskTag Tag, Control c, MyMaskFldInfo FldInfo, object Param);

  public delegate void Handler_Ctrl_Changed(MyMaskFldInfo FldInfo);
  #endregion
}
