/*
 * Holds the shared enumerations of the database layer. These cover table and field IDs, field
 * storage classes, template, user and privilege IDs, record, table, update and insert flags, list
 * kinds, sorting, progress and login modes. Some are bit sets whose members are powers of two,
 * combined with the | operator. The others are plain numbered IDs, where a few members carry
 * explicit values that leave gaps in the numbering.
 */
namespace KeyMagic.Sources.DataBase {

  public enum TblID_WndUser : int {
    Undefined,
    System
  }

  public enum FldID_WndUser : int {
    Undefined,
    /// <summary>
    /// Numbering jumps to 100 here, so System_Stamp is 101 and System_Timestamp is 106, while
    /// Undefined stays 0.
    /// </summary>
    System_ID = 100,
    System_Stamp,
    System_Version,
    System_Container,
    System_SubCont_WndUser,
    System_OpenCnt,
    System_Timestamp,
  }

  /// <summary>
  /// The members carry no explicit values, so their numbers follow declaration order, and inserting
  /// one in the middle shifts every later number.
  /// </summary>
  public enum FldTypeClass : int {
    Undefined,
    Bool,
    Int,
    Int_PrimaryKey,
    Int_ForeignKey,
    Int_Enum,
    Guid,
    Version,
    String_FixLen,
    String_FixLen_Crypted,
    String_VarLen,
    Container,
    Container_Compressed,
    DateTime,
    DateTime_EmptyAllowed,
    DateTime_Auto,
    Image,
    ByteArray,
    Float,
    SubContainer,
    Timestamp,
    Double,
    Date,
    Time,
  }

  public enum FldMain_Alignment : int {
    Undefined,
    Left,
    Right,
  }

  public enum TemplateID : int {
    Unknown = 0,
    Switzerland = 1,
    Germany = 2,

    Custom = 3
  }

  public enum UserID : int {
    Unknown = 0,
    Administrator = 1,

    Custom = 2
  }

  public enum PrivilegeID : int {
    Unknown = 0,
    Administrator = 1,
    Planer = 2,
    Admin = 3,
    Info = 4,

    Custom = 5
  }

  /// <summary>
  /// Rights are grouped by hundreds: project-wide items from 100, journal creation and data
  /// transfer from 200, administration and planner at 300 and 301, and journal deletion at 400.
  /// </summary>
  public enum UserRightID : int {

    Unknown = 0,

    Proj_AllUser_FldDesc = 100,
    Proj_AllUser_StatusDesc = 101,
    Proj_AllUser_Docu = 102,
    Proj_AllUser_Address = 103,

    CreateKeyJour = 200,
    CreateCylJour = 201,
    CreateOrdJour = 202,

    Export = 203,
    Import = 204,
    Print = 205,

    Administration = 300,

    Planer = 301,

    DeleteJour = 400,

  }

  public enum MxExpInfo { OK, NoCross, NoCross_Changeable };

  /// <summary>
  /// Bit set in which each member is a separate power of two, so for example Load_One | Load_SideA
  /// is 1 + 4 = 5.
  /// </summary>
  public enum LoadRecFlag { None = 0, Load_One = 1, Load_Two = 2, Load_SideA = 4, Load_SideB = 8, ToDict_All_Internal = 16 };

  public enum MyListType {
    Unknown,
    /// <summary>
    /// Default is an alias of Unknown; both are 0, so a check against either one matches the same
    /// value.
    /// </summary>
    Default = Unknown,

    SortActive,
    SortFavorite,

    ConsolidateActive,
    ConsolidateFavorite,

    Grid,

    Main,
    Con,
    ConFld1,
    ConFld2,
    ConFld3,

    Matrix,

    Print,
    Desc,

    Import_Unique,
    Import_Other,

    KeyLink
  };

  /// <summary>
  /// The combined names are aliases: KeySuiting, SuitingSideA and QueryB all equal Suiting | SideA
  /// = 4 + 1 = 5, while SuitingSideB and QueryC equal Suiting | SideB = 4 + 2 = 6.
  /// </summary>
  public enum RecFlag { None = 0, SideA = 1, SideB = 2, Suiting = 4, Valid = 8, KeySuiting = Suiting | SideA, SuitingSideA = Suiting | SideA, SuitingSideB = Suiting | SideB, QueryB = Suiting | SideA, QueryC = Suiting | SideB };

  /// <summary>
  /// Table properties as powers of two from 1 to 256, which can be combined freely.
  /// </summary>
  public enum TblFlag { None = 0, IsInDb = 1, HasView = 2, IsMain = 4, IsRecCache_Master = 8, IsInMainMenu = 16, NoReload_OnUpdate = 32, HasOpenCnt = 64, HasInsDel = 128, IsHidden = 256 };

  public enum TblID_AppData : int {
    Undefined,
    System,
    ProgUser,
    Address,
    Template,
    Privilege
  }

  public enum TblID_Article : int {
    Undefined,
    Sys,
    Art,
    VarOpt,
    SpecFeat,
    OldArt,
    OldVarOpt
  }

  public enum TblID_Main : int {

    Undefined,

    System,
    User,
    Image,
    SortKey,
    Address,

    /// <summary>
    /// LockSys is fixed at 10, so Person is 11, Order is 12, and the members after it keep counting
    /// up from there.
    /// </summary>
    LockSys = 10,
    Person,

    Order,

    Build,

    Suiting,

    Cyl,
    CylSuiting,
    JourCommon,
    JourKey,
    JourCyl,
    JourOrd,

    Key,
    KeySuiting,

    Matrix,
    Epos,

    Test,
    Test_MatrixKey,
    Test_MatrixCyl,
    Test_MatrixSuiting,

    Consolidate,

    NoTbl
  };

  /// <summary>
  /// Update options as bits from 1 to 128; None (0) sets none of them.
  /// </summary>
  public enum UpdFlag {
    None = 0,

    No_SetAutoDateTime = 1,
    No_CleanUpSuiting = 2,

    Article_Changed = 4,
    Epos_Changed = 8,

    No_Event = 16,

    NoSqlTransaction = 32,
    CalcFld = 64,
    RelatedSuitingValues = 128

  }

  /// <summary>
  /// Insert options as bits from 1 to 8.
  /// </summary>
  public enum InsFlag {
    None = 0,

    MxID_Recycle = 1,
    MxID_AllreadySet = 2,

    No_Event = 4,
    Suiting_Local = 8

  }

  /// <summary>
  /// Callback that receives one ProgressStatus value for each stage it reports.
  /// </summary>
  public delegate void ProgressCallback(ProgressStatus Satus);
  public enum ProgressStatus { Unknown, Opening, Upgrading, Packing };

  public enum SortDirection { Undefined, Ascending, Descending };
  public enum SortFunction { Undefined, Text, Number, DecimalNumber, Date, TextOrdinal };

  public enum SuitingTypeChgMode {
    None,
    Cancel,
    SplitE,
    ShrinkE
  }

  public enum LoginMode {
    LoginRequired,
    WithoutLogin,
    /// <summary>
    /// NoLogin is an alias of WithoutLogin and shares its value, 1.
    /// </summary>
    NoLogin = WithoutLogin
  }
}
