using System;
using System.Drawing;

namespace CommonControls
{
  #region ================== enums ==================

  public enum BrushStyle
  {
    Solid,
    Hatch_Percent30,
    SmallCheckerBoard,
    LinearGradient_LeftRight,
    LinearGradient_TopDown,
    DarkUpwardDiagonal
  }

  public enum GridCmd
  {
    Unknown,

    MoveFirst,
    MoveLast,
    MovePrev,
    MoveNext,

    Delete,

    New,
    Save,
    Copy,
    Copy_ShowDlg,
    Find,
    Find_Execute,
    Find_Restore,
    Find_ShowDlg,
    Goto,
    Add_Multiple,
    Add_Single,
    Rem,
    Print,
    Replace,
    Export,
    Order_Undo,
    StatusChg,
    KeyArticle,
    CylArticle,
    Consolidate,
    ConsolidateRestore,

    MoveUp,
    MoveDown,
    MoveBottom,
    MoveTop,
    SwapBottom,
    SwapTop,

    Custom1,
    Custom2,
    Custom3
  }

  [Flags]
  public enum GridColumnFlag
  {
    None = 0,
    RightAligned = 0x1,

    CalculateWidth = 0x2,

    HasTitelImage = 0x8,
    HasImage = 0x10,
    Bold = 0x20,

    Title_Font_Bold = 0x40,
    Title_Font_FixedPitch = 0x80,

    Tiny = 0x100,

    Marked_A = 0x200,
    Marked_B = 0x400,
    Marked_C = 0x800,

    HasTitleComboBox = 0x1000,

    Selected = 0x00020000,
    Selectable = 0x00040000,

    FixWidth = 0x00080000,

    ComboBox_Possible = 0x100000,
    CheckBox_Possible = 0x200000,

    FindRemWhiteSpace = 0x00400000
  }

  [Flags]
  public enum GridDataInitFlag
  {
    BitArray = 0x1,
    Sort = 0x4
  }

  [Flags]
  public enum GridFlag
  {
    None = 0,
    EnableColDrag = 0x1,
    DisableCalcColWidth = 2,
    LoadCol = 4,
    LoadComparer = 8,
    Sort = 0x10,
    Synch = 0x20,
    NoSelectAfterLoad = 64,
    DoNotProcessCtrlEvent = 128,
    NoLineNumber = 256,
    NoSel_Row = 512,
    Sel_Col = 1024,
    NoHotCell = 2048,
    UserDefSort = 0x1000
  }

  public enum GridRowMove
  {
    Unused,
    Top,
    Bottom,
    Up,
    Down
  }

  public enum GridSwapMode
  {
    Unknown,
    Standard,
    Standard_Find,
    Consolidate,
    Consolidate_Find
  }

  public enum GridUserDefSort
  {
    None = 0,
    OnRecTop = 0x1,
    OnRecBottom = 0x2
  }

  public enum HitLocation
  {
    NoWhere,
    OnVerColumnResize,
    OnHorColumnResize,
    OnHorOverviewSplitter,
    OnVerSplitterA,
    OnHorSplitterA,
    OnVerSplitterB,
    OnHorSplitterB,
    OnCrossAreaA,
    OnCrossAreaB,
    OnRowAreaA,
    OnRowAreaB,
    OnColAreaA,
    OnColAreaB
  }

  public enum LabelAppearance
  {
    Unknown,
    Normal,
    Title,
    Title_ForeDarkRed,
    Marked,
    UserDef,
    Working,
    Error
  }

  public enum MouseHit
  {
    NoWhere,
    OnCol,
    OnCol_Resize,
    OnCol_Title,
    OnRec,
    OnRec_Cell,
    OnRec_LineNumber
  }

  public enum MxChangeType
  {
    Undefined,
    Cross_Changed
  }

  public enum MxCrossFlag
  {
    None = 0,
    Changeable = 0x1,
    Changed = 2,
    Set = 4,
    Valid = 8
  }

  public enum MxCrossSign
  {
    Error,
    OutOfRange,
    NoSuiting,
    X,
    I,
    E,
    M,
    Z,
    Spec,
    Unknown
  }

  public enum MxDataType
  {
    Undefined,
    KeySuiting,
    KeySuitingWithoutTrueE,
    KeySuitingRot,
    CylSuiting,
    CylSuitingRot,
    Key,
    KeyWithoutTrueE,
    Cyl,
    KeyPacked,
    KeyPackedWithoutTrueE,
    CylPacked
  }

  public enum MxPaintMode
  {
    Undefined,
    Normal,
    Clip,
    Bitmap,
    Bitmap_Rotate270
  }

  public enum MxRecType
  {
    Undefined,
    Suiting,
    Key,
    Cyl
  }

  public enum MxSelectMode
  {
    Standard,
    Rectangle,
    Line,
    Diagonal
  }

  [Flags]
  public enum OverviewAppearance
  {
    Unknown = 0,
    CalcColWidth = 1
  }

  public enum PictureBoxDisplayStyle
  {
    Unknown,
    Normal,
    Normal_Transparent_Border,
    Disabled,
    Disabled_Border,
    Hidden
  }

  public enum PictureBoxSizeStyle
  {
    Unknown,
    CenterSize,
    TopLeftSize,
    CenterOtherwiseSize,
    TopRightSize,
    TopRight
  }

  public enum ProgBarStyle
  {
    ToolStrip_Color_Gradient,
    ToolStrip_Color_Solid,
    Panel,
    Dialog_Small,
    Dialog_Big
  }

  public enum RichTextBoxDisplayStyle
  {
    Unknown,
    Normal,
    Error,
    MarkedA,
    MarkedB,
    Working
  }

  public enum RowFlag
  {
    Selected,
    ForeMarked,
    BackMarked,
    Error
  }

  public enum ScrollAppearance
  {
    Normal,
    NewLook
  }

  public enum ScrollCtrlStyle
  {
    HorScroll,
    VerScroll
  }

  public enum ScrollDrawItem
  {
    Back,
    Border,
    Triangle,
    TriangleHit
  }

  public enum ScrollMouseHit
  {
    None,
    Decrement,
    Increment,
    Thumb,
    Page_Decrement,
    Page_Increment
  }

  internal enum SelectMouseEvent
  {
    Click_Down,
    Click_Up,
    Move
  }

  [Flags]
  public enum StructMaskFlag
  {
    None = 0,
    TextBox = 1,
    TextBoxMultiLine = 2,
    TextBoxWithBtn = 4,
    ComboBox = 8,
    ComboBoxWithBtn = 16,
    RadioBtn = 32,
    SmallWidth = 64,
    Dual = 128,
    DualPossible = 256,
    IsMech = 512,
    IsElec = 1024,
    IsArticle = 2048,
    IsEpos = 4096,
    IsType = 8192,
    IsInt = 16384,
    IsFloat = 32768,
    InitialFocusPossible = 0x10000,
    IsDate = 0x20000,
    ReadOnly = 0x40000,
    IsStatus = 0x80000
  }

  public enum TextBoxBtnMode
  {
    Unknown,
    Custom,
    CustomHighLighted,
    Calendar,
    UpDown
  }

  internal enum TextBoxColorItem
  {
    Border,
    Back,
    Fore,
    BackBtn
  }

  public enum TextBoxDisplayStyle
  {
    Unknown,
    Normal,
    Error,
    HighLighted2,
    HighLighted3,
    Fade_to_Normal,
    Fade_to_Error,
    Dimmed,
    MarkedA,
    MarkedB,
    Working
  }

  public enum TextChgMode
  {
    User,
    Assign
  }

  public enum TextPosition
  {
    Unknown,
    Left_Center,
    Left_Top,
    Left_Top_TextBox,
    Middle_Center,
    Right_Center,
    Top_HorCenter_TextBox
  }

  public enum ToolStripAppearance
  {
    Unknown,
    Normal,
    Marked0,
    Marked1
  }

  public enum ValidationRes
  {
    Unknown,
    OK,
    Err_Format_Int,
    Err_Format_String,
    Err_Format_EMail,
    Err_Value,
    Err_Type,
    Err_StringLen,
    Err_Range_DateTime,
    Err_Range_Int
  }
  #endregion
}
