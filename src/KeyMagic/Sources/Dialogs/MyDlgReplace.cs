/*
 * Enumerations that drive the replace dialog. They name the event or job that triggers a refresh,
 * the layout to show and the current stage of a replace run. A second group covers field
 * capabilities, grid columns, replace modes and status codes.
 */
using System;

namespace KeyMagic.Sources.Dialogs {

  public enum ExtFindMode {
    Undefined,

    Replace,
    Add,
    Subtract

  }

  public enum ReplaceEvent {
    Unknown,

    RadioButton_Mode,
    InitCtrls,

    ComboBox_FldA,
    ComboBox_FldB,

    TextBox_Complete,

    ComboBox_Complete_SuitingType,
    ComboBox_Complete_KeyType,
    ComboBox_Complete_CylType,
    ComboBox_Complete_Epos,

    CheckBox_CaseSens,

    TextBox_SearchFor, TextBox_ReplaceBy,
    TextBox_Prefix, TextBox_Suffix, TextBox_Start, TextBox_Step,
    ProcessStatus
  }

  public enum ReplaceEventJob {
    Unknown,

    Layout, InitCtrls,

    ComboBox_FldA, ComboBox_FldB,
    GridColumns, Grid,
    DataTypeA, DataTypeB,

    TextBox_Complete,

    ComboBox_Complete_SuitingType,
    ComboBox_Complete_KeyType,
    ComboBox_Complete_CylType,
    ComboBox_Complete_Epos,

    CheckBox_CaseSens,

    TextBox_SearchFor, TextBox_ReplaceBy,
    TextBox_Prefix, TextBox_Suffix, TextBox_Start, TextBox_Step

  }

  public enum ReplaceLayoutMode {
    Unknown,
    Empty,

    Complete_TextBox,
    Complete_ComboBox_SuitingType,
    Complete_ComboBox_KeyType,
    Complete_ComboBox_CylType,
    Complete_ComboBox_Epos,

    SearchAnsReplace,
    Number,
    Fld
  }

  /// <summary>
  /// Stages of a replace run: querying and confirming input, then the worker starting, stepping and
  /// ending either cancelled or successful.
  /// </summary>
  public enum ReplaceProcessStatus {
    Unknown,

    QueryInput_Init, QueryInput,
    QueryInput_Confirm, QueryInput_Processing,

    Worker_Start,
    Worker_ProcessStarted,
    Worker_Step,
    Worker_Canceled,
    Worker_Success,
    Worker_Succeeded
  }

  #region Version 2

  /// <summary>
  /// Field capabilities as bits from 1 to 512; F_Mask is 1023, the sum of all of them, so value
  /// &amp; F_Mask keeps only these flags.
  /// </summary>
  [Flags]
  public enum FldInfo_RepFlagNew : int {

    None = 0,

    F_Str = 1,

    F_Float = 2,
    F_Int = 4,

    F_Date_EmptyAllowed = 8,

    F_Suiting = 16,
    F_SuitingType = 32,

    F_KeyType = 64,

    F_CylType = 128,

    F_Epos = 256,

    F_PleaseSelect = 512,

    F_Mask = 1023

  }

  public enum GridColID_RepNew {
    StatImage,

    Col_ValA, Col_ValB,

    Col_ValA_Preview,
    Col_ValB_Preview,

    Col_Note
  }

  /// <summary>
  /// Coarse mode class, kept alongside the finer ReplaceModeNew.
  /// </summary>
  public enum ReplaceModeClass {
    Unknown,

    Complete,
    SearchAndReplace,
    Number,
    Fld
  }

  public enum ReplaceModeNew {
    Unknown,

    Complete_Full,
    Complete_Before,
    Complete_After,
    Complete_LTrim,
    Complete_RTrim,

    SearchAndReplace,

    Number_Replace,
    Number_Before,
    Number_After,

    Fld_Copy,
    Fld_Move,
    Fld_Swap,
    Fld_Switch

  }

  /// <summary>
  /// Explicit numbers: 0 for other errors, 1 for OK, 2 for input errors and 3 for record errors.
  /// </summary>
  public enum ReplaceStatusClassNew {

    Error_Others = 0,

    OK = 1,
    Error_Input = 2,
    Error_Record = 3,

  }

  /// <summary>
  /// After OK (1), the input errors take 2 to 7 and the record errors take 8 to 15, all with
  /// explicit values.
  /// </summary>
  public enum ReplaceStatusNew {
    Unknown,

    OK,

    Error_Input_Fld_PleaseSel = 2,
    Error_Input_Fld_NotCompatibleWithMode = 3,
    Error_Input_Fld_NotCompatibleWithFld = 4,
    Error_Input_Fld_Equal = 5,

    Error_Input_Value = 6,

    Error_Input_NotEqualLockSys = 7,

    Error_Record_Protected = 8,
    Error_Record_OnlyElec = 9,
    Error_Record_OnlySideA = 10,

    Error_Record_NoLockSys = 11,
    Error_Record_Value = 12,

    Error_Record_EposMediaType = 13,

    Error_Record_KeyType_NotCompatible = 14,
    Error_Record_CylType_NotCompatible = 15
  }

  #endregion // Version 2

}
