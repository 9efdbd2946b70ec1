/*
 * Declares the shared enumerations and one callback delegate for the KeyMagic.Sources namespace:
 * record type codes and their file letters, licence, order and import/export states, menu actions,
 * import match rules, print and startup bit flags, placeholder codes, and key, cylinder and order
 * statuses. The types hold no state and call nothing. They only fix the integer values that other
 * code compares, stores and casts. A member with no explicit number takes the previous value plus
 * one, so inserting or reordering such members changes the numbers of every member after it.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net.Sockets;
using System.Security.Policy;
using System.Windows.Forms;

namespace KeyMagic.Sources
{
    /// <summary>
    /// Unknown is 0, so a default or unset field reads as Unknown. The four languages follow in the
    /// order DE, FR, IT, EN with values 1 to 4.
    /// </summary>
    public enum ArtLang
    {
        Unknown = 0,
        DE = 1,
        FR = 2,
        IT = 3,
        EN = 4,
    }

    /// <summary>
    /// The only member carries the constant itself, so casting Standard to an integer yields 0xA001
    /// (40961). No member has the value 0, so default(Crc16Mode) is an unnamed value.
    /// </summary>
    public enum Crc16Mode
    {
        Standard = 0xA001,
    }

    /// <summary>
    /// None takes the implicit value 0 and the other members are numbered 1 to 11. The export group
    /// puts OK (6) before Waiting (7) and Running (8), while the analyse group puts OK after
    /// Running. Numeric order therefore does not follow the order of steps, and comparing values
    /// with &lt; or &gt; does not tell which status is further along.
    /// </summary>
    public enum KwdModExpStatus
    {
        None,

        Analyse_Waiting = 1,
        Analyse_Running = 2,
        Analyse_OK = 3,
        Analyse_Hint = 4,
        Analyse_Err = 5,

        /// <summary>
        /// This is the lowest export value, below Export_Waiting and Export_Running.
        /// </summary>
        Export_OK = 6,
        Export_Waiting = 7,
        Export_Running = 8,
        Export_Err = 9,

        Cancelled = 10,
        Pending = 11,
    }

    /// <summary>
    /// None is 0 and the remaining members run from 1 to 12. The analyse group spans 1 to 6 and the
    /// import group spans 7 to 12, so a value's range tells which phase it belongs to.
    /// </summary>
    public enum KwdModImpStatus
    {
        None,

        /// <summary>
        /// Analyse_OK is 1, below Waiting (2) and Running (3), so the numbers do not grow with
        /// progress.
        /// </summary>
        Analyse_OK = 1,
        Analyse_Waiting = 2,
        Analyse_Running = 3,
        Analyse_Hint = 4,
        Analyse_Err = 5,
        Analyse_Abort = 6,

        Import_OK = 7,
        Import_Waiting = 8,
        Import_Running = 9,
        Import_Hint = 10,
        Import_Err = 11,
        Import_Abort = 12,
    }

    /// <summary>
    /// The numbering starts at 1, so default(KwdPlanningType), which is 0, has no name, and
    /// Enum.IsDefined returns false for it.
    /// </summary>
    public enum KwdPlanningType
    {
        // ==========================================================
        // Be careful: Do not change or delete existing enum values
        // ==========================================================

        KeyLink = 1,
        KeyLink_CUPS = 2,

        Conventional = 3,
        Conventional_E = 4,
    }

    public enum KwdRid
    {
        // ==========================================================
        // Be careful: Do not change or delete existing enum values
        // ==========================================================

        Unknown,
        /// <summary>
        /// The members are numbered implicitly from Unknown = 0 through Ignored = 19. For example,
        /// Key is 4 and Order is 10. Adding a member anywhere but the end would shift every later
        /// value.
        /// </summary>
        Header,
        LockSys,
        Cyl,
        Key,
        Build,
        Pers,
        KeySuiting,
        CylSuiting,
        Suiting,
        Order,
        JourKey,
        JourCyl,
        JourOrd,
        Journal,
        MechFunc,
        Conn_Pers_Ord,
        TimeObj,
        Epos,
        Ignored,
    }
    /// <summary>
    /// Each value is the character code of a letter, so a cast to char gives the letter (Header
    /// becomes 'O', which is 79). Casting a read character to KwdRidChar gives the matching member,
    /// and a letter outside this list gives an unnamed value.
    /// </summary>
    public enum KwdRidChar
    {
        // ==========================================================
        // Be careful: Do not change or delete existing enum values
        // ==========================================================

        Unknown = 0,
        /// <summary>
        /// The members do not pair one to one with KwdRid. This enum has ElecFunc, Note, Signature
        /// and Checksum, which KwdRid lacks, and a single Suiting letter where KwdRid has three
        /// suiting members. Converting between the two enums therefore needs an explicit mapping,
        /// not a cast.
        /// </summary>
        Header = 'O',
        LockSys = 'L',
        Cyl = 'D',
        Key = 'K',
        Build = 'B',
        Pers = 'P',
        Suiting = 'C',
        Order = 'S',
        Journal = 'J',
        MechFunc = 'F',
        /// <summary>
        /// Each letter occurs once in this enum, so no two members share a value.
        /// </summary>
        ElecFunc = 'E',
        Conn_Pers_Ord = 'W',
        Conn_Pers_Build = 'V',
        Note = 'X',
        Signature = 'G',
        Checksum = 'R',
        TimeObject = 'Z',
    }

    // Kwd from Sea or Symelor CES-Client?
    public enum KwdRidSystemClass
    {
        // ==========================================================
        // Be careful: Do not change or delete existing enum values
        // ==========================================================

        Unknown,
        Sea,
        Symelor,
    }

    /// <summary>
    /// Unknown is 0, so a default value reads as Unknown. The two named kinds take 1 and 2.
    /// </summary>
    public enum LicAttended
    {
        // ==========================================================
        // Be careful: Do not change or delete existing enum values
        // ==========================================================

        // in Lic
        Unknown = 0,
        OSC = 1,
        Dirk = 2,
    }

    /// <summary>
    /// Invalid takes the implicit value 0, so a status that was never assigned counts as Invalid
    /// rather than as either valid kind.
    /// </summary>
    public enum LicCodeStatus
    {
        // ==========================================================
        // Be careful: Do not change or delete existing enum values
        // ==========================================================

        Invalid,
        ValidStandard,
        ValidServer,
    }

    /// <summary>
    /// Unknown is 0 and the named states run from 1 to 6 with no gaps.
    /// </summary>
    public enum LicContractStatus
    {
        // ==========================================================
        // Be careful: Do not change or delete existing enum values
        // ==========================================================

        // in Lic
        Unknown = 0,
        Free = 1,
        Updates = 2,

        Contract_Service = 3,

        Blocked = 4,
        OutOfOrder = 5,

        /// <summary>
        /// Contract_Subscription is 6, after Blocked and OutOfOrder, so the two contract kinds (3
        /// and 6) do not sit next to each other.
        /// </summary>
        Contract_Subscription = 6,
    }

    public enum LicOrdFldType
    {
        // ==========================================================
        // Be careful: Do not change or delete existing enum values
        // ==========================================================

        WorksTitle = -1,

        /// <summary>
        /// Together the data fields cover every integer from 0 to 26 with no gap, which is 27
        /// values. The two title members are negative, so a check for value &gt;= 0 separates
        /// fields from titles.
        /// </summary>
        WorksProduct = 0,
        WorksNumber = 1,
        WorksCode = 2,
        WorksLicType = 3,
        WorksModuleKeyLink = 4,
        WorksFamilyName = 5,
        WorksFirstName = 6,

        /// <summary>
        /// CompanyTitle is -2, below WorksTitle at -1, and sits among positive members only in
        /// declaration order.
        /// </summary>
        CompanyTitle = -2,

        CompanyNumber = 7,
        Company = 8,
        CompanyRetailerNumber = 9,
        CompanyFamilyName = 10,
        CompanyFirstName = 11,
        CompanyPhone = 12,
        /// <summary>
        /// NotUsed0 holds 13, so the company fields after it keep their numbers.
        /// </summary>
        NotUsed0 = 13,
        CompanyEMail = 14,
        CompanyAddr1 = 15,
        CompanyAddr2 = 16,
        CompanyPostalCode = 17,
        CompanyPlace = 18,
        CompanyCountry = 19,
        Comment = 20,

        /// <summary>
        /// The Works fields continue at 21 to 26, after Comment. As a result the Works fields are
        /// split across two numeric ranges, 0 to 6 and 21 to 26.
        /// </summary>
        WorksEMail = 21,
        WorksPhone = 22,
        WorksAddr1 = 23,
        WorksAddr2 = 24,
        WorksPostalCode = 25,
        WorksPlace = 26,
    }

    public enum LicOrdStatus
    {
        // ==========================================================
        // Be careful: Do not change or delete existing enum values
        // ==========================================================

        // in Lic
        Undefined = 0,

        NotLoaded = 1,
        NotOnline = 2,
        OK = 3,

        Err_File = 4,
        Err_FileName = 5,

        Err = 6,
    }

    public enum LicOrdStrType
    {
        // ==========================================================
        // Be careful: Do not change or delete existing enum values
        // ==========================================================

        // in Lic
        Undefined = 0,

        File = 1,
        TextBox = 2,
    }

    public enum LicOrigin
    {
        // ==========================================================
        // Be careful: Do not change or delete existing enum values
        // ==========================================================
        Undefined,

        /// <summary>
        /// Undefined takes the implicit value 0 and the named origins are 1 to 4.
        /// </summary>
        Cloud = 1,
        LocalAuto = 2,
        LocalManual = 3,
        Debug = 4,
    }

    /// <summary>
    /// Unknown is 0 and the price bases run from 1 to 11 without gaps.
    /// </summary>
    public enum LicPriceBase
    {
        // ==========================================================
        // Be careful: Do not change or delete existing enum values
        // ==========================================================

        // in Lic
        Unknown = 0,

        First = 1,
        Second = 2,
        Further = 3,
        NoPrice = 4,
        Free = 5,
        Borrow = 6,
        School = 7,
        Server = 8,
        Intern = 9,
        Special = 10,
        /// <summary>
        /// PleaseSelect has the highest value, 11, rather than 0, so a default value is Unknown,
        /// not PleaseSelect.
        /// </summary>
        PleaseSelect = 11,
    }

    public enum LicProduct
    {
        // ==========================================================
        // Be careful: Do not change or delete existing enum values
        // ==========================================================
        Unknown = 0,
        Old = 1,
        New_KeyNav = 2,
        New_KeyMag = 3,
    }

    public enum LicResult
    {
        // ==========================================================
        // Be careful: Do not change or delete existing enum values
        // ==========================================================

        Undefined = 0,
        OK = 1,
        Other = 2,

        AccessDenied = 3,
        NotOnline = 4,

        Format = 5,
        NoLicense = 6,

        FileDoesNotExist = 7,
    }

    // licence status
    public enum LicStatus
    {
        // ==========================================================
        // Be careful: Do not change or delete existing enum values
        // ==========================================================

        // in Lic
        Undefined = 0,

        OK = 1,

        Err_Present_Expired = 2,
        Err_Present_ExpiresSoon = 3,

        Err_NotPresent_ExpiresSoon = 4,
        Err_NotPresent_Expired = 5,

        Err_NotOnline = 6,
        Err_Contract_Blocked = 7,
        Err_Contract_OutOfOrder = 8,
        Err_Contract = 9,

        Err = 10,
    }

    /// <summary>
    /// The old licence types hold 1 to 7 and the new ones hold 20 to 23. Nothing uses 8 to 19, so a
    /// value of 20 or more marks a new type.
    /// </summary>
    public enum LicType
    {
        // ==========================================================
        // Be careful: Do not change or delete existing enum values
        // ==========================================================

        // in Lic
        Unknown = 0,

        /// <summary>
        /// PleaseSelect shares the value 0 with Unknown. Both names parse to 0, but ToString on 0
        /// returns only one of the two names, and .NET does not guarantee which one.
        /// </summary>
        PleaseSelect = 0,

        Old_Standard = 1,
        Old_Free = 2,

        Old_500 = 3,
        Old_Small = 4,
        Old_Light = 5,

        Old_1000 = 6,
        Old_Medium = 7,

        /// <summary>
        /// New_Free is 20, the start of the new-type range.
        /// </summary>
        New_Free = 20,

        New_Medium = 21,
        New_Standard = 22,
        New_Professional = 23,
    }

    /// <summary>
    /// ObjCat_PleaseSelect is 0, so an unset category reads as the prompt entry. The real
    /// categories follow as 1 to 15.
    /// </summary>
    public enum LockSys_ObjCat 
    {
        // ==========================================================
        // Be careful: Do not change or delete existing enum values
        // ==========================================================

        ObjCat_PleaseSelect = 0,
        ObjCat_NotDefined = 1,
        ObjCat_Airports = 2,
        ObjCat_Banks = 3,
        ObjCat_Business = 4,
        ObjCat_Energy = 5,
        ObjCat_Healthcare = 6,
        ObjCat_Hotels = 7,
        ObjCat_Malls = 8,
        ObjCat_Military = 9,
        ObjCat_PublicBuildings = 10,
        ObjCat_PrivateBuildings = 11,
        ObjCat_Schooling = 12,
        ObjCat_Transportation = 13,
        ObjCat_Telecom = 14,
        ObjCat_OtherBuildings = 15,
    }

    /// <summary>
    /// Only Unknown, Separator and Title have explicit numbers (0, 1 and 2). Every later member
    /// counts up from there. For example, Project is 3, ProjectNew_ByTemplate_Parent is 4,
    /// ProgramClosing is 24 and Sett_Proj is 25. Inserting a member anywhere before the end
    /// renumbers everything that follows it.
    /// </summary>
    public enum MainAction
    {
        // ==========================================================
        // Be careful: Do not change or delete existing enum values
        // ==========================================================
        Unknown = 0,

        Separator = 1,
        Title = 2,

        // ==========================================================
        Project,

        /// <summary>
        /// The menu groups are separated only by comments. The numbering runs straight through
        /// them, so a group has no fixed base value.
        /// </summary>
        ProjectNew_ByTemplate_Parent,
        ProjectNew_ByTemplate,
        ProjectNew_ByTemplate_Default,
        ProjectNew_ByTemplate_Project,
        ProjectNew_ByImport_Parent,
        ProjectNew_ByImport_KWD,
        ProjectNew_ByImport_Excel,

        ProjectOpen_ByFile_Parent,
        ProjectOpen_ByFile_More,
        ProjectOpen_ByFile,
        ProjectOpen_ByDlg,

        ProjectSaveCopyAs,

        ProjectClose,
        ProjectReminder,

        ProjectImport_Parent,
        ProjectImport_KWD,
        ProjectImport_Excel,
        ProjectExport,

        ProjectChgLayout,

        ProgramExit,
        ProgramClosing,

        // ==========================================================
        Sett_Proj,

        Sett_Proj_UserAll_DocuParent,
        Sett_Proj_UserAll_Docu,

        Sett_Proj_UserAll_DescParent,
        Sett_Proj_UserAll_FldDescParent,
        Sett_Proj_UserAll_FldDesc,

        Sett_Proj_UserAll_StatusDescParent,
        Sett_Proj_UserAll_StatusDesc,

        Sett_Proj_UserAll_AddressParent,
        Sett_Proj_UserAll_Settings,

        // ----------------------------------------------------------
        Sett_Proj_User,

        Sett_Proj_User_Privileges,
        Sett_Proj_User_AssignementOfKeys,

        // ----------------------------------------------------------
        Sett_Proj_User_ModuleParent,
        Sett_Proj_User_Module,

        Sett_Proj_User_Sort_Active,
        Sett_Proj_User_Sort_FavoriteSubMenu,
        Sett_Proj_User_Sort_Favorite,

        Sett_Proj_User_Consolidate_Active,
        Sett_Proj_User_Consolidate_Active_All,
        Sett_Proj_User_Consolidate_Active_Selected,
        Sett_Proj_User_Consolidate_SubMenu,
        Sett_Proj_User_Consolidate_Favorite_All,
        Sett_Proj_User_Consolidate_Favorite_Selected,
        Sett_Proj_User_Consolidate_Restore,

        Sett_Proj_User_MainParent,
        Sett_Proj_User_Main,

        Sett_Proj_User_GridParent,
        Sett_Proj_User_Grid,

        Sett_Proj_User_KeyLink,

        Sett_Proj_User_MatrixParent,
        Sett_Proj_User_MatrixSubMenu,
        Sett_Proj_User_Matrix,

        // ==========================================================
        SaveLocation,

        Lang_Parent,
        Lang,

        Location_Parent,
        Location,

        // ==========================================================
        Sett_Prog_Common,
        Sett_Prog_Addresses,
        Sett_Prog_Templates,
        Sett_Prog_ProgUsers,
        Sett_Prog_Privileges,

        // ==========================================================
        Help,

        Help_Support_Web,
        Help_View_KWD_Description,
        Help_View_Help,
        Help_View_LicenseAgreement,
        Help_View_ReleaseNotes,
        Help_CheckForUpdates_Customers,
        Help_CheckForUpdates_Intern,

        Help_Beat1,
        Help_Beat2,
        Help_ProgVers_Chg,
        Help_Replace_ProgSett_Template,

        Help_MachineDependingEncryptFile,
        Help_MachineDependingDecryptFile,
        Help_DecryptCompressedLicFile,


        // ==========================================================
        Grid_ClipBoard_Copy,

        SelectAll,

        Selection_Copy,
        Selection_Paste,
        Selection_Toggle,

        Print,

        Goto,
        Export,
        Filter,
        OrderUndo,
        UserDefSort,

        Rem,
        Add,

        FindShowDlg,
        Replace,

        StatusChg,

        KeyArticle,
        CylArticle,
        LockSysChg,

        Order_Addr_Billing,
        Order_Addr_Recipient,
        Order_Addr_Sender,
        Order_Addr_Shipping,

        Epos,

        Sel_Rec_LockSys,
        Sel_Rec_Suiting,

        RecNew,
        RecCpy,
        RecDel,
        RecSave,
        RecNext,
        RecPrev,
        ScreenShot_Data,
    }

    /// <summary>
    /// The values 1 and 2 are distinct bits, so both flags can be combined as 3. The enum lacks
    /// [Flags], though, so ToString on 3 prints "3" and Enum.IsDefined(3) returns false.
    /// </summary>
    public enum MainActionFlag
    {
        // ==========================================================
        // Be careful: Do not change or delete existing enum values
        // ==========================================================

        None,
        FromContextMenu = 1,
        InitKeyCylRecentValues = 2,
    }

    /// <summary>
    /// Unknown is 0, and Enable and Action are 1 and 2.
    /// </summary>
    public enum MainActionMode
    {
        // ==========================================================
        // Be careful: Do not change or delete existing enum values
        // ==========================================================

        Unknown,
        Enable,
        Action,
    }

    public enum MatchCon
    {
        // ==========================================================
        // Be careful: Do not change or delete existing enum values
        // ==========================================================

        Unknown,

        Only_None,
        Only_All,
        All,
        Existing,
    }

    /// <summary>
    /// This single enum holds three groups of rules, counted implicitly from Unknown = 0. The
    /// record rules run from 1 to 6, the field overwrite rules from 7 to 12, and the connection
    /// rules from 13 to 17.
    /// </summary>
    public enum MatchMode
    {
        // ==========================================================
        // Be careful: Do not change or delete existing enum values
        // ==========================================================

        Unknown,

        // Records
        Rec_Import_NoneIncrementCnt,
        Rec_Import_NoneNoIncrementCnt,
        Rec_Import_Match,
        Rec_Import_New,

        Rec_Import_New_KeyCyl_IgnoreZero,
        Rec_Import_Match_KeyCyl_IgnoreZero,

        // Fields
        Fld_OverWrite_None,
        /// <summary>
        /// Fld_OverWrite_All is 8. The variants with the KeyCyl_Article suffix follow at 10, 11 and
        /// 12.
        /// </summary>
        Fld_OverWrite_All,
        Fld_OverWrite_OnlyEmpty,

        Fld_OverWrite_All_KeyCyl_ArticleNever,
        Fld_OverWrite_OnlyEmpty_KeyCyl_ArticleNever,
        Fld_OverWrite_OnlyEmpty_KeyCyl_ArticleAlways,

        // Connection
        Con_Match_None,
        /// <summary>
        /// Con_Match_AllExisting is 14. NoSynch (16) and SynchFlexible (17) continue the same count
        /// even though their names lack the Con_ prefix.
        /// </summary>
        Con_Match_AllExisting,
        Con_Match_All,
        NoSynch,
        SynchFlexible,


    }

    public enum MouseEvent
    {
        // ==========================================================
        // Be careful: Do not change or delete existing enum values
        // ==========================================================

        Unknown,

        Move,
        Enter,
        Leave,
        Down,
        Up,
        Click,
    }

    public enum MxLoadDataType
    {
        // ==========================================================
        // Be careful: Do not change or delete existing enum values
        // ==========================================================


        Unknown,

        LockSys,

        Struct_Filtered,
        Key_Filtered,
        Cyl_Filtered,

        //------------------
        KeySuiting_Filtered,
        CylSuiting_Filtered,

        //------------------
        Order,
    }

    /// <summary>
    /// A single signature serves every MainActionMode, and the result is typed as object. Each
    /// caller must therefore know what the handler returns for the mode it passed and cast the
    /// result itself.
    /// </summary>
    public delegate object OnAction_Delegate(MainActionMode Mode, MainAction Action);

    /// <summary>
    /// Undefined, PleaseSelect and Empty take 0, 1 and 2. The real types start at 5, so 3 and 4
    /// have no name.
    /// </summary>
    public enum OrderType
    {
        // ==========================================================
        // Be careful: Do not change or delete existing enum values
        // ==========================================================

        Undefined,
        PleaseSelect,
        Empty,

        /// <summary>
        /// Reorder and NoOrderType count on from here, taking 6 and 7.
        /// </summary>
        New = 5,
        Reorder,
        NoOrderType,
    }

    /// <summary>
    /// The members are numbered 0 to 3 in declaration order.
    /// </summary>
    public enum PathIndex
    {
        CommonUserData,
        Lru_NewOrOpenOrSave,
        Lru_ImpOrExp,
        Backup,
        /// <summary>
        /// Max_Path is 4, which equals the number of members declared before it. That makes it
        /// usable as a count or array size for the indices above, provided new indices are inserted
        /// before it.
        /// </summary>
        Max_Path,
    }

    /// <summary>
    /// Each group starts at its own explicit base: general codes at 0, the table title at 20,
    /// address fields at 30, top fields at 100 and left fields at 200. Within a group the members
    /// count up by one from that base.
    /// </summary>
    public enum PlaceHolder
    {
        // ==========================================================
        // Be careful: Do not change or delete existing enum values
        // ==========================================================

        // General
        Unknown = 0,
        /// <summary>
        /// Page through Time take 1 to 4.
        /// </summary>
        Page,
        PageTot,
        Date,
        Time,

        // TblTitle
        T_TotCnt = 20,

        // AdressFld
        A_Company = 30,
        /// <summary>
        /// Counting from A_Company = 30, the thirty address members fill 30 to 59. A_KQty is 59, so
        /// the group stays below the top-field base of 100.
        /// </summary>
        A_FName,
        A_Name1,        
        A_Name2,        
        A_Addr1,
        A_Addr2,
        A_ZIP,
        A_Place,
        A_Phone,
        A_Fax,
        A_Email,
        A_Title,
        A_Salut,
        A_Web,
        A_Country,
        A_Abrev,
        A_Deposit,
        A_BalRest,
        A_PhoneH,
        A_Depart,
        A_Func,
        A_StaffNo,
        A_UDef1,
        A_UDef2,
        A_UDef3,
        A_UDef4,
        A_UDef5,
        A_RDate,
        A_Bal,
        A_KQty,

        // Top
        FNL_Numb = 100,
        /// <summary>
        /// The FNL members run from 100 to 127. FNL_ODate is 127.
        /// </summary>
        FNL_SysType,
        FNL_PlanningType,
        FNL_Location,
        FNL_ObjectCategory,
        FNL_SysDesc,
        FNL_Style,
        FNL_Code,
        FNL_OName1,
        FNL_OName2,
        FNL_OAddr1,
        FNL_OAddr2,
        FNL_OZIP,
        FNL_OPlace,
        FNL_OCountry,
        FNL_Code1,
        FNL_Code2,
        FNL_Code3,
        FNL_Code4,
        FNL_Code5,
        FNL_SecCard,
        FNL_UDef1,
        FNL_UDef2,
        FNL_UDef3,
        FNL_UDef4,
        FNL_UDef5,
        FNL_ONumber,
        FNL_ODate,

        // Left
        FL_Numb = 200,
        /// <summary>
        /// The FL members repeat the FNL names in the same order, from 200 to 227. Each FL value is
        /// therefore its FNL counterpart plus 100. For example, FL_Code is 207 and FNL_Code is 107.
        /// </summary>
        FL_SysType,
        FL_PlanningType,
        FL_Location,
        FL_ObjectCategory,
        FL_SysDesc,
        FL_Style,
        FL_Code,
        FL_OName1,
        FL_OName2,
        FL_OAddr1,
        FL_OAddr2,
        FL_OZIP,
        FL_OPlace,
        FL_OCountry,
        FL_Code1,
        FL_Code2,
        FL_Code3,
        FL_Code4,
        FL_Code5,
        FL_SecCard,
        FL_UDef1,
        FL_UDef2,
        FL_UDef3,
        FL_UDef4,
        FL_UDef5,
        FL_ONumber,
        FL_ODate,

    }

    /// <summary>
    /// Unknown is 0 and the classes count up to Fld_L_Name at 5.
    /// </summary>
    public enum PlaceHolderClass
    {
        // ==========================================================
        // Be careful: Do not change or delete existing enum values
        // ==========================================================
        
        Unknown,

        General,

        TblTitle,
        AddressFld,

        Fld_L,
        Fld_L_Name,
    }

    public enum PrintMatrix_Flag
    {
        // ==========================================================
        // Be careful: Do not change or delete existing enum values
        // ==========================================================

        None,

        /// <summary>
        /// Each member sets a single bit, so any mix of these flags fits in 0x1F (31) and is built
        /// with |. The enum lacks [Flags], so a combined value prints as a number and is not
        /// reported by Enum.IsDefined.
        /// </summary>
        KeyQuantity = 0x0001,           // print key quantities
        KeyPackedQuantity = 0x0002,     // print packed key quantities
        KeyPackedQuantityWithoutTrueE = 0x0004, // print packed key quantities without True E Keys
        CylQuantity = 0x0008,           // print true cylinder quantities
        CylPackedQuantity = 0x0010,     // print packed cylinder quantities
    }

    /// <summary>
    /// The bits run from 0x0001 to 0x0200 with no overlap except for the alias at the end. The enum
    /// lacks [Flags], so ToString on a combination prints a number. Nothing in the type prevents
    /// setting several alignment, rotation or trim bits together.
    /// </summary>
    public enum Print_Flag
    {
        // ==========================================================
        // Be careful: Do not change or delete existing enum values
        // ==========================================================

        None,

        // align
        Alignement_Right = 0x0001,
        Alignement_Center = 0x0002,
        
        // Font
        Font_Bold = 0x0004,
        Font_FixPitch = 0x0008,
        
        // Rotate
        Rot_90_Degrees_Clockwise = 0x0010,
        Rot_270_Degrees_Clockwise = 0x0020,
        
        // Multiline
        TrimStrChar = 0x0040,
        TrimStrCut = 0x0080,
        TrimStrNone = 0x0100,
        NeverCut = 0x0200,
        /// <summary>
        /// Style_Bold equals Font_Bold (4), so the two names cannot be told apart at run time, and
        /// ToString on 4 may return either name.
        /// </summary>
        Style_Bold = Font_Bold,
    }

    /// <summary>
    /// With [Flags], ToString lists the set corners by name. For example, 3 prints "TopLeft,
    /// TopRight". No member is 0, so an empty set prints "0".
    /// </summary>
    [Flags]
    public enum MyRectangleCorners
    {
        TopLeft = 1,
        TopRight = 2,
        BottomLeft = 4,
        BottomRight = 8,
        /// <summary>
        /// All is 1|2|4|8 = 15. Because [Flags] formatting prefers an exact match, 15 prints as
        /// "All".
        /// </summary>
        All = TopLeft | TopRight | BottomLeft | BottomRight,
    }

    public enum ProtectType
    {
        // ==========================================================
        // Be careful: Do not change or delete existing enum values
        // ==========================================================
        
        Undefined,
        NotProtected,
        Protected
    }

    /// <summary>
    /// The layout matches OrderType: Undefined, PleaseSelect and Empty take 0 to 2, and 3 and 4 are
    /// unnamed.
    /// </summary>
    public enum ShipmentType
    {
        // ==========================================================
        // Be careful: Do not change or delete existing enum values
        // ==========================================================
        
        Undefined,
        PleaseSelect,
        Empty,

        /// <summary>
        /// Collect to Express hold 5 to 8, and NoShipmentType counts on to 9.
        /// </summary>
        Collect = 5,
        Economy = 6,
        Priority = 7,
        Express = 8,
        NoShipmentType,
    }

    public enum SortMode 
    {
        // ==========================================================
        // Be careful: Do not change or delete existing enum values
        // ==========================================================
        
        Unknown,

        SortByFld,              // Sorting by field
        SortByInputOrder,       // Sorting by input order
    }

    /// <summary>
    /// The first flag is 1 &lt;&lt; 1 = 2, so bit 0 (value 1) is never set. The values run 2, 4, 8
    /// up to LazyDownload = 256. The enum lacks [Flags], so combined values print as numbers.
    /// </summary>
    public enum StartupFlag
    {
        // ==========================================================
        // Be careful: Do not change or delete existing enum values
        // ==========================================================

        None = 0,

        /// <summary>
        /// The worker flags use bits 1 to 6 (values 2 to 64), and the file and download flags use
        /// bits 7 and 8.
        /// </summary>
        HasWorker_MainThread_Step1 = (1 << 1),
        HasWorker_OtherThread = (1 << 2),
        HasWorker_MainThread_Step2 = (1 << 3),
        HasWorker_Cleanup = (1 << 4),
        HasWorker_Timer = (1 << 5),
        HasWorker_Terminate = (1 << 6),

        HasDestFile = (1 << 7),
        LazyDownload = (1 << 8),
    }

    /// <summary>
    /// The numbering is implicit, from Unknown = 0 through Hosts = 26. Each four-language group
    /// keeps the order DE, FR, IT, EN, which is the same order as ArtLang.
    /// </summary>
    public enum StartupItemType
    {
        // ==========================================================
        // Be careful: Do not change or delete existing enum values
        // ==========================================================

        Unknown,

        Article,

        /// <summary>
        /// HelpDE to HelpEN hold 2 to 5. Each value is the matching ArtLang value plus 1, so HelpFR
        /// (3) is ArtLang.FR (2) plus 1.
        /// </summary>
        HelpDE,
        HelpFR,
        HelpIT,
        HelpEN,

        Helpkwd,

        License,
        AppData,
        CheckEnvironment,
        InitStep1,
        WndUserData,

        CustData,
        InitStep2,
        DataBackup,

        Setup,
        SetupUser,
        
        /// <summary>
        /// The release-notes members hold 17 to 20, which is ArtLang plus 16.
        /// </summary>
        ReleaseNotesDE,
        ReleaseNotesFR,
        ReleaseNotesIT,
        ReleaseNotesEN,

        /// <summary>
        /// The latest-release-notes members hold 21 to 24, which is ArtLang plus 20.
        /// </summary>
        ReleaseNotesLatestDE,
        ReleaseNotesLatestFR,
        ReleaseNotesLatestIT,
        ReleaseNotesLatestEN,

        Help,
        Hosts,
    }

    /// <summary>
    /// Dividing a status by 100 gives its family: 0 for the general entries, 1 for keys, 3 for
    /// cylinders and 5 for orders. Because Enum.GetValues sorts by value, it lists NotUsed right
    /// after Select, even though NotUsed is declared near the end.
    /// </summary>
    public enum Status
    {
        // ==========================================================
        // Be careful: Do not change or delete existing enum values
        // ==========================================================

        Unknown = 0,
        Select = 1,

        /// <summary>
        /// The key statuses at 100 + n pair with the cylinder statuses at 300 + n. Key_Issued (102)
        /// and Cyl_Mounted (302) share the same offset despite their different names.
        /// </summary>
        Key_Projected = 100,
        Key_Reserved = 101,
        Key_Issued = 102,
        Key_Ordered = 103,
        Key_Defect = 104,
        Key_Loss = 105,
        Key_Destroied = 106,
        Key_Depot01 = 107,
        Key_Depot02 = 108,
        Key_Depot03 = 109,
        Key_Depot04 = 110,
        Key_Depot05 = 111,
        Key_Depot06 = 112,
        Key_Depot07 = 113,
        Key_Depot08 = 114,
        Key_Depot09 = 115,
        Key_Depot10 = 116,
        Key_Depot11 = 117,
        Key_Depot12 = 118,
        Key_Depot13 = 119,
        Key_Depot14 = 120,
        Key_Depot15 = 121,
        Key_Depot16 = 122,
        Key_UserDef_Status1 = 123,
        Key_UserDef_Status2 = 124,
        Key_UserDef_Status3 = 125,
        Key_Protocol = 126,
        Key_Import = 127,
        Key_Export = 128,
        Key_Produced = 129,

        /// <summary>
        /// The cylinder range mirrors the key range exactly, from 300 to 331, with the same depot,
        /// user-defined and transfer slots.
        /// </summary>
        Cyl_Projected = 300,
        Cyl_Reserved = 301,
        Cyl_Mounted = 302,
        Cyl_Ordered = 303,
        Cyl_Defect = 304,
        Cyl_Loss = 305,
        Cyl_Destroied = 306,
        Cyl_Depot01 = 307,
        Cyl_Depot02 = 308,
        Cyl_Depot03 = 309,
        Cyl_Depot04 = 310,
        Cyl_Depot05 = 311,
        Cyl_Depot06 = 312,
        Cyl_Depot07 = 313,
        Cyl_Depot08 = 314,
        Cyl_Depot09 = 315,
        Cyl_Depot10 = 316,
        Cyl_Depot11 = 317,
        Cyl_Depot12 = 318,
        Cyl_Depot13 = 319,
        Cyl_Depot14 = 320,
        Cyl_Depot15 = 321,
        Cyl_Depot16 = 322,
        Cyl_UserDef_Status1 = 323,
        Cyl_UserDef_Status2 = 324,
        Cyl_UserDef_Status3 = 325,
        Cyl_Protocol = 326,
        Cyl_Import = 327,
        Cyl_Export = 328,
        Cyl_Produced = 329,

        /// <summary>
        /// The order statuses use only 500 to 509 and have no depot or transfer entries.
        /// </summary>
        Ord_Projected = 500,
        Ord_Delivered = 501,
        Ord_AtCustomer = 502,
        Ord_Ordered = 503,
        Ord_Charged = 504,
        Ord_Finished = 505,
        Ord_Complained = 506,
        Ord_UserDef_Status1 = 507,
        Ord_UserDef_Status2 = 508,
        Ord_UserDef_Status3 = 509,
        /// <summary>
        /// NotUsed takes 2 in the general range, next to Unknown (0) and Select (1).
        /// </summary>
        NotUsed = 2,
        /// <summary>
        /// Key_Planned and Key_Eradicated continue the key range after Key_Produced (129).
        /// Cyl_Planned and Cyl_Eradicated do the same at 330 and 331, so the key-to-cylinder offset
        /// of 200 still holds.
        /// </summary>
        Key_Planned = 130,
        Key_Eradicated = 131,
        Cyl_Planned = 330,
        Cyl_Eradicated = 331,
    }

    /// <summary>
    /// The numbering is implicit, with Grid2 = 0 through New_ByDblClick = 4. A default value
    /// therefore reads as Grid2.
    /// </summary>
    public enum StatusType
    {
        // ==========================================================
        // Be careful: Do not change or delete existing enum values
        // ==========================================================

        Grid2,
        Grid3,
        Grid4,

        New_ByBtn,
        New_ByDblClick,
    }
}
