/*
 * Declares the named value sets used by the CommonControls namespace. Plain enums number their
 * members from zero in declaration order, so the first member is also the value of any unassigned
 * field of that type. [Flags] enums give each member its own bit, so members are combined with |
 * and tested with &. Some enums add alias members that reuse another member's number, and some add
 * members built by OR-ing others. GridColumnFlag and GridFlag use long as the underlying type
 * because their bits go past 32.
 */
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

  /// <summary>
  /// Each member is one bit from 0x1 to 0x100000, so any subset fits in one int; for example Bold |
  /// Italic is 0x1 | 0x8000 = 0x8001. Error (0x200) and Err (0x400) are different bits, so testing
  /// for one does not detect the other.
  /// </summary>
  [Flags]
  public enum CellInfoFlag
  {
    None = 0,
    Bold = 0x1,
    FixedPitch = 0x2,
    ForeMarked = 0x4,
    BackError = 0x8,
    Dual = 0x10,
    Dual_Calc = 0x20,
    Dual_Possible = 0x40,
    NoBorder_Error = 0x80,
    NoBorder_Marked = 0x100,
    Error = 0x200,
    Err = 0x400,
    Err_MuteIfNormal = 0x800,
    Warning = 0x1000,
    ReadOnly = 0x2000,
    Gray = 0x4000,
    Italic = 0x8000,
    AlignTopLeft = 0x10000,
    UseBackColor = 0x20000,
    UseBlackFont = 0x40000,
    Row_Height_Normal = 0x80000,
    Cell_Padding_Normal = 0x100000
  }

  /// <summary>
  /// None is 0, so HasFlag(None) returns true for every value; test for a real bit to tell whether
  /// anything is set.
  /// </summary>
  [Flags]
  public enum ComboBoxDrawFlag
  {
    None = 0,
    Arrow = 0x1,
    Disabled = 0x2,
    Focused = 0x4,
    ReadOnly = 0x8,
    Selected = 0x10,
    PaintOnGrid = 0x20,
    OnError1 = 0x40,
    OnError2 = 0x80
  }

  /// <summary>
  /// No member has the value 0, so an unassigned ComboBoxFlag matches none of the names and
  /// ToString prints "0".
  /// </summary>
  [Flags]
  public enum ComboBoxFlag
  {
    EnableTextSearch = 0x1,
    Text_Right = 0x2,
    OnError1 = 0x4,
    OnError2 = 0x8
  }

  /// <summary>
  /// Normal is bit 0x1 rather than 0, so an item with no bits (None) is distinct from one marked
  /// Normal.
  /// </summary>
  [Flags]
  public enum ComboBoxItemFlag
  {
    None = 0,
    Normal = 0x1,
    OnError1 = 0x2,
    OnError2 = 0x4,
    Invisible = 0x8,
    Hide_SimpleMode = 0x10
  }

  public enum DynamicChildCtrlMode
  {
    CtrlCreate,
    CtrlCreateByMouseHit,
    CtrlChanged,
    CtrlDestroy
  }

  public enum FindCmd
  {
    Execute,
    Restore
  }

  /// <summary>
  /// FindStart and FindStop reuse the numbers of Find (1) and Cancel (2), so they compare equal to
  /// those members, and ToString on such a value may return either name.
  /// </summary>
  public enum FindMode
  {
    Unknown,
    Find,
    Cancel,
    FindStart = Find,
    FindStop = Cancel
  }

  public enum FindOperator
  {
    None,
    Empty,
    EqualPartial,
    EqualExact,
    EqualValue,
    WildCard,
    WildCardMultiple,
    WildCardSingle,
    GreaterThan,
    GreaterThanOrEqual,
    Less,
    LessOrEqual,
    Range,
    Duplicate
  }

  /// <summary>
  /// The members take consecutive numbers from GetFlags = 0 to CylArticle = 46. Inserting a member
  /// in the middle shifts every later number, which matters wherever these values are cast to int
  /// or stored.
  /// </summary>
  public enum GridAction
  {
    GetFlags,
    GetColumns,
    GetRows,
    GetComparer,
    SetComparer,
    SetInitText,
    Select_AfterLoad,
    SelectRow,
    SelectionChanging,
    SelectionChanged,
    Col_Sel_Changed,
    ColChg,
    ColDblClick,
    RowDblClick,
    RowsMoved,
    RowsSwapped,
    CanSwapRows,
    GridDataSwapped,
    IsCmdEnable,
    PreCmdHook,
    IsRadioBtnSet,
    RadioBtnHit,
    IsCheckBoxSet,
    CheckBoxHit,
    DynCtrl_Init,
    DynCtrl_Chg,
    DynCtrl_Destroy,
    LeftMouseBtnClick_Anywhere,
    RightMouseBtnClick_Col,
    RightMouseBtnClick_ColTitle,
    New,
    Save,
    QryDel,
    Del,
    Cpy,
    CpyShowDlg,
    FindShowDlg,
    Goto,
    Add,
    Rem,
    Print,
    Replace,
    Export,
    OrderUndo,
    StatusChg,
    KeyArticle,
    CylArticle
  }

  public enum GridCellCtrlType
  {
    None,
    TextBox,
    ComboBox,
    CheckBox,
    CheckBoxDisabled
  }

  [Flags]
  public enum GridCellFlag
  {
    None = 0,
    HasText = 0x1,
    HasImage = 0x2,
    HasTextBox = 0x4,
    HasComboBox = 0x8,
    ComboBox_Disabled = 0x10,
    CheckBox = 0x20,
    CheckBox_Disabled = 0x40,
    CheckBox_Placeholder = 0x80
  }

  /// <summary>
  /// The blank lines only group the members, and the numbering runs on across them: Unknown is 0,
  /// Delete is 5, New is 6 and Custom3 is 35.
  /// </summary>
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

  /// <summary>
  /// Uses long because the bits from IdentDynCtrl (0x100000000) up to Marked_Yellow (0x8000000000)
  /// do not fit in 32 bits; casting a value to int drops them.
  /// </summary>
  [Flags]
  public enum GridColumnFlag : long
  {
    None = 0,
    RightAligned = 0x1,

    CalculateWidth = 0x2,

    /// <summary>
    /// Bit 0x4 is unassigned, so HasTitelImage starts at 0x8.
    /// </summary>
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

    /// <summary>
    /// Bits 0x2000 through 0x10000 are unassigned between HasTitleComboBox and Selected.
    /// </summary>
    Selected = 0x00020000,
    Selectable = 0x00040000,

    FixWidth = 0x00080000,

    ComboBox_Possible = 0x100000,
    CheckBox_Possible = 0x200000,

    FindRemWhiteSpace = 0x00400000,

    BreakCell = 0x00800000,
    BreakRow = 0x01000000,
    LimitedWidth = 0x02000000,
    /// <summary>
    /// Visible and Hide are separate bits, so a value can carry both or neither, and each must be
    /// tested on its own.
    /// </summary>
    Visible = 0x04000000,
    Hide = 0x08000000,
    Centered = 0x10000000,
    CopyCutPaste = 0x20000000,
    DynCtrl = 0x40000000,
    Ident = 0x80000000,
    IdentDynCtrl = 0x100000000,
    LockedSize = 0x200000000,
    Move = 0x400000000,
    NextToGrow = 0x800000000,
    UserIndex = 0x1000000000,
    Marked = 0x2000000000,
    Marked_Red = 0x4000000000,
    Marked_Yellow = 0x8000000000,

    /// <summary>
    /// Each alias shares the value of the member it names; for example Hidden == Hide ==
    /// 0x08000000, so old and new names set the same bit.
    /// </summary>
    AutoSize = CalculateWidth,
    FixedWidth = FixWidth,
    Hidden = Hide,
    Sel = Selected,
    TitleImage = HasTitelImage
  }

  /// <summary>
  /// No member is 0. Default is BitArray | Sort = 0x1 | 0x4 = 0x5.
  /// </summary>
  [Flags]
  public enum GridDataInitFlag
  {
    BitArray = 0x1,
    ObjectArray = 0x2,
    Sort = 0x4,
    SortedData = 0x8,
    ComboBoxList = 0x10,
    Address = 0x20,
    Default = BitArray | Sort
  }

  /// <summary>
  /// Decimal and hex literals are mixed, but each member is still one bit; for example NoHotCell
  /// 2048 is 0x800. UseHeaderX2_W (0x100000000) needs the long base type.
  /// </summary>
  [Flags]
  public enum GridFlag : long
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
    UserDefSort = 0x1000,
    AllowAllZoom = 0x2000,
    BackColorScroll = 0x4000,
    CellDoubleBorder = 0x8000,
    Col1_GrayBackColor = 0x10000,
    ColChangeable = 0x20000,
    ColSortable = 0x40000,
    ColUserChangeable = 0x80000,
    ContextMenu = 0x100000,
    DblClickToEdit = 0x200000,
    DoColAutoSizeAfterLoad = 0x400000,
    HideColHeaderIfOnlyOneColumn = 0x800000,
    IsRO = 0x1000000,
    MultiSelect = 0x2000000,
    NotMuteReadOnly = 0x4000000,
    OddColouring = 0x8000000,
    Padding_Normal = 0x10000000,
    Scrollbars_Optimize = 0x20000000,
    SkipEmptyCols = 0x40000000,
    SkipEmptyRows = 0x80000000,
    UseHeaderX2_W = 0x100000000,

    Default = None,
    /// <summary>
    /// Load is LoadComparer | Sort = 0x8 | 0x10 = 0x18 (24); it does not include LoadCol (4).
    /// </summary>
    Load = LoadComparer | Sort
  }

  public enum GridRowMove
  {
    Unused,
    Top,
    Bottom,
    Up,
    Down
  }

  /// <summary>
  /// Normal equals Standard (1) and Swapped equals Consolidate (3), while an unassigned value is
  /// Unknown (0).
  /// </summary>
  public enum GridSwapMode
  {
    Unknown,
    Standard,
    Standard_Find,
    Consolidate,
    Consolidate_Find,
    Normal = Standard,
    Swapped = Consolidate
  }

  /// <summary>
  /// There is no [Flags] attribute, so OR-ing OnRecTop and OnRecBottom gives 3, which has no name,
  /// and ToString prints "3".
  /// </summary>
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

  /// <summary>
  /// Default is Normal (1), not 0, so an unassigned field holds Unknown and does not equal Default.
  /// Mark is the same value as Marked (4).
  /// </summary>
  public enum LabelAppearance
  {
    Unknown,
    Normal,
    Title,
    Title_ForeDarkRed,
    Marked,
    UserDef,
    Working,
    Error,
    Default = Normal,
    Mark = Marked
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

  /// <summary>
  /// The values are single bits but the enum has no [Flags] attribute; for example Set | Valid is
  /// 12, which ToString prints as "12".
  /// </summary>
  public enum MxCrossFlag
  {
    None = 0,
    Changeable = 0x1,
    Changed = 2,
    Set = 4,
    Valid = 8
  }

  /// <summary>
  /// Error is 0, so a zero or unassigned value reads as Error; Unknown is the last member (9).
  /// </summary>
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

  /// <summary>
  /// Unknown shares 0 with the empty set, so it means no bit is set.
  /// </summary>
  [Flags]
  public enum OverviewAppearance
  {
    Unknown = 0,
    CalcColWidth = 1
  }

  /// <summary>
  /// NoFrame equals Normal (1) and GrayOut equals Disabled (3).
  /// </summary>
  public enum PictureBoxDisplayStyle
  {
    Unknown,
    Normal,
    Normal_Transparent_Border,
    Disabled,
    Disabled_Border,
    Hidden,
    NoFrame = Normal,
    GrayOut = Disabled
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

  /// <summary>
  /// The StatusStrip names reuse 0 and 1, so an unassigned value is ToolStrip_Color_Gradient.
  /// </summary>
  public enum ProgBarStyle
  {
    ToolStrip_Color_Gradient,
    ToolStrip_Color_Solid,
    Panel,
    Dialog_Small,
    Dialog_Big,
    StatusStrip_ColorGradient = ToolStrip_Color_Gradient,
    StatusStrip_ColorSolid = ToolStrip_Color_Solid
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

  /// <summary>
  /// Here Default is Normal = 0, so an unassigned value equals Default, unlike LabelAppearance and
  /// ToolStripAppearance. MetroFlat equals NewLook (1).
  /// </summary>
  public enum ScrollAppearance
  {
    Normal,
    NewLook,
    Default = Normal,
    MetroFlat = NewLook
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

  /// <summary>
  /// Internal, so it is usable only inside this assembly.
  /// </summary>
  internal enum SelectMouseEvent
  {
    Click_Down,
    Click_Up,
    Move
  }

  /// <summary>
  /// Number is IsInt | IsFloat = 0x4000 | 0x8000 = 0xC000, and String is 1 | 2 | 4 = 7.
  /// HasFlag(String) is true only when all three text-box bits are set, while (x &amp; String) != 0
  /// is true when any one of them is set.
  /// </summary>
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
    IsStatus = 0x80000,
    Number = IsInt | IsFloat,
    /// <summary>
    /// Date is the same bit as IsDate (0x20000).
    /// </summary>
    Date = IsDate,
    String = TextBox | TextBoxMultiLine | TextBoxWithBtn
  }

  public enum TextBoxBtnMode
  {
    Unknown,
    Custom,
    CustomHighLighted,
    Calendar,
    UpDown
  }

  /// <summary>
  /// Internal; it numbers Border through BackBtn as 0 to 3.
  /// </summary>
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
    Working,
    Invalid,
    AssignOK,
    AssignInvalid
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

  /// <summary>
  /// Default equals Normal (1); an unassigned value is Unknown (0).
  /// </summary>
  public enum ToolStripAppearance
  {
    Unknown,
    Normal,
    Marked0,
    Marked1,
    Default = Normal
  }

  /// <summary>
  /// Unknown is 0 and OK is 1; the Err_ codes run from 2 to 9.
  /// </summary>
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
