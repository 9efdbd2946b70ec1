/*
 * Declares value sets for structure planning, suiting, validation and web updates, none with
 * behaviour of its own. StuElemType packs a type, class, group and index into one integer, and its
 * own mask members split that integer apart. SuitingType and StuCellInfoParamFlag are bit sets.
 * StuPlanningType, StuValidCode and SuitingType give some values two names, and several sets use
 * explicit numbers that leave gaps.
 */
using System;

namespace KeyMagic.Sources
{
    // ------------------------------------------------------------------

    public enum StripItemTag
    {
        TreeNewBtn,
        TreeCpyBtn,
        TreeDelBtn,
        TreeCpyLayBtn,
        TreePasteLayBtn,
    }

    // ------------------------------------------------------------------

    public enum StructTreeNodeInfoMode
    {
        Undefined,
        Node_Short,
        Node,
    }

    // ------------------------------------------------------------------

    public enum StuAnalyseErr
    {
        /// <summary>
        /// OK is 0, so an unset result reads as OK.
        /// </summary>
        OK,
        Min_YNC,
        No_ES_G,
        Overflow_HG,
        Overflow_G,
        Overflow_YNC,
        Overflow_YNC_HG,
        Overflow_YNK,
        Overflow_ES_GHS,
        Overflow_ES_HG,
        Overflow_ES_G,
        Overflow_Criteria,
        Len_Increase,
        Len,
        Pattern_HG,
        Pattern_G,
        Pattern_ES,
    }

    // ------------------------------------------------------------------

    public enum StuCellInfoParamFlag
    {
        /// <summary>
        /// Each flag is one bit, so IsFrozen | Suiting_Possible gives 64 + 2 = 66.
        /// </summary>
        None = 0,
        Faked_Display = 1,
        Suiting_Possible = 2,
        Assigne_Possible = 4,
        Suiting_Duplicate = 8,
        Suiting_ColorFree = 16,
        Suiting_EmptyColor = 32,
        IsFrozen = 64,
        IsNoElec = 128,
        Faked_Suiting = 256,
    }

    // ------------------------------------------------------------------

    public enum StuCriteriaMode
    {
        Unknown,
        Symelor_Star_V1,
        Symelor_Star_V2,
        Symelor_Star_Cross,
        Symelor_20_V1,
        Symelor_20_V2,
        Symelor_20_V3,
        Symelor_Penta,
        Open,
    }

    // ------------------------------------------------------------------

    public enum StuElemType
    {
        None = 0,

        // Type
        Type_Mask = 0xF00000,
        /// <summary>
        /// Bits 20 to 23, under Type_Mask, hold the type: Has_HG 0x122014 &amp; 0xF00000 =
        /// 0x100000, which is Type_Bool.
        /// </summary>
        Type_Bool = 0x100000,
        Type_Long = 0x200000,
        Type_Enum_Pattern = 0x300000,
        Type_Enum_PlanningType = 0x400000,
        Type_List_DispOrder = 0x500000,

        // Class
        Class_Mask = 0x0F0000,
        /// <summary>
        /// Bits 16 to 19, under Class_Mask, hold the class: Has_HG &amp; 0x0F0000 = 0x020000, which
        /// is Class_Calc.
        /// </summary>
        Class_DB = 0x010000,
        Class_Calc = 0x020000,
        Class_Fix = 0x030000,
        Class_Elem = 0x040000,

        // Group
        Grp_Mask = 0x00F000,
        /// <summary>
        /// Bits 12 to 15, under Grp_Mask, hold the group: Has_HG &amp; 0x00F000 = 0x002000, which
        /// is Grp_YN.
        /// </summary>
        Grp_NoStruct = 0x001000,
        Grp_YN = 0x002000,

        // Index
        Index_Mask = 0x000FFF,

        /// <summary>
        /// The low 12 bits, under Index_Mask, hold the index, so Has_HG &amp; 0x000FFF = 0x014,
        /// index 20. The five members from here carry only an index, with type, class and group all
        /// 0, and each named member has its own index.
        /// </summary>
        SysType = 1,
        PlanningType = 2,
        Location = 3,
        Dummy1 = 4,
        Dummy2 = 5,

        /// <summary>
        /// Elem members carry Class_Elem (0x040000) and no type bits; Elem_Pos 0x04300C, for
        /// example, has index 12.
        /// </summary>
        Elem_ObjType = 0x04300B,
        Elem_Pos = 0x04300C,
        Elem_HG = 0x04200D,
        Elem_YNC_or_Pos = 0x04200E,
        Elem_G = 0x04200F,
        Elem_YNK_or_ES = 0x042010,
        Elem_YNK_Index = 0x042011,

        Has_HG = 0x122014,
        Has_YNC_or_Pos = 0x132015,
        Has_G = 0x122016,
        Has_YNK_or_ES = 0x132017,
        Has_YNK_Index = 0x122018,
        Has_Pos = 0x13301F,
        Has_GHS = 0x132020,
        Has_Free = 0x132021,
        Has_YNK = 0x122022,
        Has_YNK_HG = 0x122023,
        Has_YNC = 0x122024,
        Has_YNC_HG = 0x122025,
        Has_ES_GHS = 0x122026,
        Has_ES_HG = 0x122027,
        Has_ES_G = 0x122028,

        SpecPerm = 0x112029,
        Dummy3 = 0x11202A,

        /// <summary>
        /// Every Cnt member decodes as Type_Long: Cnt_YNK 0x212032 is Type_Long, Class_DB and
        /// Grp_YN with index 50.
        /// </summary>
        Cnt_YNK = 0x212032,
        Cnt_YNC = 0x212033,
        Cnt_YNC_HG = 0x212034,
        Cnt_Free = 0x222035,
        Cnt_HG = 0x212036,
        Cnt_G = 0x212037,
        Cnt_ES_GHS = 0x212038,
        Cnt_ES_HG = 0x212039,
        Cnt_ES_G = 0x21203A,
        Cnt_YNK_Index = 0x22203B,

        Len_Pos = 0x23303D,
        Len_HG = 0x22203E,
        Len_YNC_or_Pos = 0x22203F,
        Len_G = 0x222040,
        Len_YNK_or_ES = 0x222041,
        Len_YNK_Index = 0x222042,
        Len_Total = 0x222043,

        /// <summary>
        /// 0x512044 decodes as Type_List_DispOrder, Class_DB and Grp_YN with index 68.
        /// </summary>
        DispOrderAndLen = 0x512044,

        /// <summary>
        /// Pattern members carry Type_Enum_Pattern (0x300000); Pattern_HG 0x31204A is Class_DB with
        /// index 74.
        /// </summary>
        Pattern_Pos = 0x333047,
        Pattern_Zero = 0x332048,
        Pattern_Dash = 0x332049,
        Pattern_HG = 0x31204A,
        Pattern_Free = 0x33204B,
        Pattern_YNC = 0x33204C,
        Pattern_G = 0x31204D,
        Pattern_ES = 0x31204E,
        Pattern_YNK = 0x33204F,
        Pattern_YNK_Index = 0x332050,
        Pattern_X = 0x332051,

        /// <summary>
        /// These two have no group bits: 0x120055 is Type_Bool and Class_Calc with index 85.
        /// </summary>
        HasAny_YNK = 0x120055,
        HasAny_ES = 0x120056,

        Possible_YNC_HG = 0x12205A,
        Possible_YNK_HG = 0x12205B,
        Possible_ES_GHS = 0x12205C,
        Possible_ES_HG = 0x12205D,
        Possible_ES_G = 0x12205E,
        Possible_SpecPerm = 0x13205F,
        Possible_G = 0x132060,
        /// <summary>
        /// These are declared last but are numbered 0x042012 and 0x042013, which fills the index
        /// gap between Elem_YNK_Index (0x11) and Has_HG (0x14).
        /// </summary>
        Elem_Suiting_1 = 0x042012,
        Elem_Suiting_2 = 0x042013,
    }

    // ------------------------------------------------------------------

    public enum StuInfoFlag
    {
        HasGrpChar = 1,
    }

    // ------------------------------------------------------------------

    public enum StuObjType
    {
        Undefined = 0,

        /// <summary>
        /// Each group sits in its own range: 10 to 12, Key from 40 to 48, Cyl from 60 to 67, then
        /// 80 to 81 and 90 to 91.
        /// </summary>
        Empty = 10,
        Pos = 11,
        Elec = 12,

        Key_Stu_GHS = 40,
        Key_Stu_YN = 41,
        Key_Stu_YN_HG = 42,
        Key_Stu_Free = 43,

        Cyl_Stu_YN = 60,
        Cyl_Stu_YN_HG = 61,
        Cyl_Stu_ES_G = 62,
        Cyl_Stu_ES_HG = 63,
        Cyl_Stu_ES_GHS = 64,
        /// <summary>
        /// Though listed after the Cyl members, these continue the Key range at 44 and count up to
        /// 48.
        /// </summary>
        Key_Stu_ESYN = 44,
        Key_Stu_ESYN_GHD = 45,
        Key_Stu_X = 46,
        Key_Stu_XX = 47,
        Key_Stu_CC__ = 48,
        /// <summary>
        /// These continue the Cyl range, from 65 to 67.
        /// </summary>
        Cyl_Stu_PlusPlusX = 65,
        Cyl_Stu_MinusMinusX = 66,
        Cyl_Stu_MinusMinusMinusMinusMinus = 67,
        EHand_Ele_Free = 80,
        Mot_Stu_Free = 81,
        MkSuiting = 90,
        MkSuitingClon = 91,
    }

    // ------------------------------------------------------------------

    public enum StuPatternType
    {
        Unknown,
        ObjType,
        Pos,
        Numeric,
        Numeric_YNK,
        Alpha,
        Alpha_Numeric,
        Alpha_Numeric_Pos,
        Alpha_YNK_Index,
        Fix_Zero,
        Fix_Dash,
        Fix_X,
        Alpha_CupS,
    }

    // ------------------------------------------------------------------

    public enum StuPlanningType
    {
        /// <summary>
        /// With implicit numbering, KeyLink is 0 through Cylinder at 8. D and DK are aliases for 1
        /// and 3, and K and KD are aliases for 0 and 2.
        /// </summary>
        KeyLink,
        KeyLink_CUPS,
        Conventional,
        Conventional_E,
        Closing,
        Computed,
        ComputedAndStored,
        Customer,
        Cylinder,
        D = KeyLink_CUPS,
        DK = Conventional_E,
        /// <summary>
        /// Without the explicit 11, Electronical would count on from DK at 3 and take 4, the value
        /// Closing already holds. FreeDimension and GeoMK follow at 12 and 13.
        /// </summary>
        Electronical = 11,
        FreeDimension,
        GeoMK,
        K = KeyLink,
        KD = Conventional,
        /// <summary>
        /// The explicit 16 keeps Key_Stu off 3, which counting on from KD at 2 would give and which
        /// Conventional_E already holds. Later members run up to YNG_K at 39.
        /// </summary>
        Key_Stu = 16,
        MainKey,
        MasterKeySystem,
        Mechanical,
        Normal,
        NumlockType,
        Opening,
        PetTur1,
        PetTur3,
        PetTur3_Bat,
        Pos_C,
        Pos_K,
        Series,
        Stored,
        Stu,
        SuitingAdaptive,
        SuitingExact,
        Suiting_Plan_YNN,
        Suiting_Plan_YNN_ABCDE,
        Transponder,
        /// <summary>
        /// Undefined is 36 and Unknown is 37, so an unset value of 0 reads as KeyLink, not as
        /// either of them.
        /// </summary>
        Undefined,
        Unknown,
        YNG_C,
        YNG_K,
    }

    // ------------------------------------------------------------------

    public enum StuSaveMode
    {
        Full,
        Omit_Desc,
    }

    // ------------------------------------------------------------------

    public enum StuValidCode
    {
        OK,
        /// <summary>
        /// Valid is another name for OK, 0, and Err_Empty counts on from it as 1.
        /// </summary>
        Valid = OK,
        Err_Empty,
        Err_CharSet,
        Err_Len,
        Err_NotPermutable,
        Err_OutOfRange_Value,
        Err_OutOfRange_Type,
        Err_Parse,
        Err_Parse_Group_Cnt,
        Err_Unknown,
        Err_E_NotAllowed,
        Err_Duplicate,
    }

    // ------------------------------------------------------------------

    public enum SuitingType
    {
        /// <summary>
        /// The base members are single bits from 1 to 128, with 256 and 512 below; the combined
        /// names are ORs of these bits.
        /// </summary>
        Undefined = 0,
        PleaseSelect = 1,
        Key = 2,
        Cyl = 4,
        Normal = 8,
        M = 16,
        Z = 32,
        Spec = 64,
        Empty = 128,

        /// <summary>
        /// KeyNormal is 2 | 8 = 10 and KeySpec is 2 | 64 = 66.
        /// </summary>
        KeyNormal = Key | Normal,
        KeySpec = Key | Spec,

        /// <summary>
        /// E sets both the Key and Cyl bits, giving 6, so M_With_E is 22 and Z_With_E is 38.
        /// </summary>
        E = Key | Cyl,
        M_With_E = E | M,
        Z_With_E = E | Z,

        /// <summary>
        /// CylNormal is 12, CylM 20 and CylZ 36; KeySuiting and CylSuiting repeat 10 and 12.
        /// </summary>
        CylNormal = Cyl | Normal,
        CylM = Cyl | M,
        CylZ = Cyl | Z,
        KeySuiting = KeyNormal,
        CylSuiting = CylNormal,
        Cyl_ABCD = 256,
        Cyl_ABCDE = 512,
        /// <summary>
        /// RotA and RotB are further names for 256 and 512.
        /// </summary>
        RotA = Cyl_ABCD,
        RotB = Cyl_ABCDE,
    }

    // ------------------------------------------------------------------

    public enum SystemCode
    {
        Unknown,
        F,
        E,
    }

    // ------------------------------------------------------------------

    public enum TxtAlignment
    {
        Unknown,
        Right,
        Left,
        Centered,
    }

    // ------------------------------------------------------------------

    public enum UpdaterItemStatus
    {
        Undefined,
        NoSrc,
        NoDest,
        NoSrcAndDest,
        NewerAvailable,
        OK,
    }

    // ------------------------------------------------------------------

    public enum VarItemStatus
    {
        OK,
        Opt_PleaseSel,
        Opt_Unknown,
        Var_Delete,
        Matrix,
    }

    // ------------------------------------------------------------------

    public enum WebServer
    {
        None,
        Velridor,
        Renrara,
    }

    // ------------------------------------------------------------------

    public enum WebServerEncoding
    {
        Default,
        UTF8,
        Unicode,
    }

    // ------------------------------------------------------------------

    public enum WebServerItem
    {
        /// <summary>
        /// Values are given explicitly, and 8 is left without a member.
        /// </summary>
        None = 0,
        Help = 1,
        Helpkwd = 2,
        ReleaseNotes = 3,
        Article = 4,
        AppData = 5,
        Setup = 6,
        Index = 7,
        LicenseBackupNew = 9,
        LicenseBackupOld = 10,
        LicenseNew = 11,
        LicenseOld = 12,
        LicenseOrder = 13,
        LicenseArchive = 14,
    }

    // ------------------------------------------------------------------

    public enum WebServerProduct
    {
        None,
        KeyNav,
        KeyMag,
        License,
        Builder,
    }

    // ------------------------------------------------------------------

    public enum WebServerProtocol
    {
        None,
        Ftp,
        Sftp,
        Https,
    }

    // ------------------------------------------------------------------

    public enum YN_ES
    {
        /// <summary>
        /// Any is -1, outside the 0 and 1 of No and Yes, so an unset value reads as No.
        /// </summary>
        Any = -1,
        No = 0,
        Yes = 1,
    }

    // ------------------------------------------------------------------
}
