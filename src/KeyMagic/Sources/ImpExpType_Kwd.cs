/*
 * Declares the options, query modes, record flags, add modes and delimiters used by keyword
 * export, plus item flags and text types for HG items. Most of these are bit sets built from
 * single-bit hex values, but only KwdExpFlag carries [Flags]. For the others, ToString on a
 * combined value yields a number rather than names, while bitwise tests work the same way.
 */
using System;

namespace KeyMagic.Sources
{
    /// <summary>
    /// Several later members alias earlier bits: Enable = Export (0x1), Dependend = CheckBox_Disp
    /// (0x4), Record = Disp_Grid (0x20), Header = SetStatus_Ordered (0x80), and so on. A value with
    /// an aliased bit set tests true for both names, and which name ToString shows is not
    /// guaranteed.
    /// </summary>
    public enum KwdExpModuleFlag
    {
        None        = 0,

        Export      = 0x00000001, 
        Export_PersFromOrder = 0x00000002,

        CheckBox_Disp = 0x00000004,
        CheckBox_Disabled = 0x00000008,
        CheckBox_Set = 0x00000010,

        Disp_Grid  = 0x00000020,

        Loaded      = 0x00000040,

        SetStatus_Ordered               = 0x00000080,
        SetStatus_Ordered_CreateJour    = 0x00000100,
        SetProtected                    = 0x00000200, 
        Merge_Journal                   = 0x00000400, 
        Foreign_Reference               = 0x00000800,
        Fix_Empty_LockSys               = 0x00001000,
        CheckMechAgainstElec            = 0x00002000, 
        CheckElecAgainstMech            = 0x00004000,
        CheckOnlyOrder                  = 0x00008000,
        IgnoreNotConnectedEpos          = 0x00010000,

        Enable                          = Export,
        Record                          = Disp_Grid,
        Header                          = SetStatus_Ordered,
        Required                        = SetStatus_Ordered_CreateJour,
        Dependend                       = CheckBox_Disp,
        Merge_Dependend                 = CheckBox_Disabled,
        Merge_Master                    = CheckBox_Set,
        ClearMasterGuid                 = SetProtected,
        /// <summary>
        /// The members from here on use bits 0x02000000 to 0x40000000, above all other members, so
        /// they cannot collide with the lower flags or their aliases.
        /// </summary>
        MustBeAbove                     = 0x02000000,
        MustBeBelow                     = 0x04000000,
        Dispatch                        = 0x08000000,
        Key_Epos                        = 0x10000000,
        Reorder_Item                    = 0x20000000,
        Disp_Other                      = 0x40000000,
    }

    /// <summary>
    /// Values run from 0 to 17 in steps of one, so OR-ing two of them gives another member or none:
    /// 1|2 = 3 = AllFrom_LockSys.
    /// </summary>
    public enum KwdExpQueryMode
    {
        None                = 0,

        PassedList          = 1,

        All                 = 2,

        AllFrom_LockSys     = 3,
        AllFrom_LockSys_Symelor_Exos = 4, 

        AllFrom_Suitings    = 5,

        AllFrom_Order       = 6,
        AllFrom_Order_Affected = 7,
        AllFrom_Order_Symelor_New = 8,
        AllFrom_Order_Symelor_Reorder = 9,
        AllFrom_Order_Symelor_Struct = 10,

        AllFrom_KeyCyl      = 11, 
        AllFrom_Key         = 12, 
        AllFrom_Cyl         = 13,

        AllFrom_KeyJourKey  = 14, 
        AllFrom_CylJourCyl  = 15,

        AllFrom_JourKey = 16,
        AllFrom_JourCyl = 17,
    }

    /// <summary>
    /// Shares names with KwdExpModuleFlag but not values: SetStatus_Ordered is 0x10 here and 0x80
    /// there, and SetProtected is 0x40 against 0x200, so a value must not be cast from one enum to
    /// the other.
    /// </summary>
    public enum KwdExpRecFlag
    {
        Unknown                         = 0,

        Export                          = 0x00000001,
        Export_Other                    = 0x00000002,
        Unique_Test                     = 0x00000004,
        Unique_Test_MechElec            = 0x00000008,
        SetStatus_Ordered               = 0x00000010,
        SetStatus_Ordered_CreateJour    = 0x00000020,
        SetProtected                    = 0x00000040,
        RecChanged                      = 0x00000080,

        Pers_Recipient                  = 0x00000100,
        Pers_Sender                     = 0x00000200,
        Pers_Shipping                   = 0x00000400,
        Pers_Billing                    = 0x00000800,

        SideA                           = 0x00001000,
        SideB                           = 0x00002000,
        ClearArticle                    = 0x00004000,
        Dependend                       = 0x00008000,
        Pers_FromOrder                  = 0x00010000,
    }

    /// <summary>
    /// Each member of this set is one distinct bit, from 0x1 to 0x4000.
    /// </summary>
    [Flags]
    public enum KwdExpFlag
    {
        None            = 0x00000000,

        Has_CheckBox_KeyCyl_Affected     = 0x00000001, 
        KeyCyl_Affected                  = 0x00000002, 

        /// <summary>
        /// Durch MWC in die Tabelle JourCyl eingetragenen FK_All_Var werden in die Matrix übernommen
        /// </summary>
        FullMatrix      = 0x00000004, 

        /// <summary>
        /// Mittig getrennt, bleibt dann FK_Key_SymelorData
        /// </summary>
        Symelor_CutLen     = 0x00000008,

        /// <summary>
        /// Das einzige Fld, wo FK_Key_K bzw. FK_Key_Jour_K explizit NULL gesetzt wird.
        /// </summary>
        Clear_FK_Key_Pers       = 0x00000010,

        ShowSymelorWebPortalMsg    = 0x00000020,
        Clear_Quantity          = 0x00000040, 

        Clear_FK_KeyCyl_Order = 0x00000080,

        Exos = 0x00000100,

        Article_AddAsterisk = 0x00000200, 

        ClearArticle        = 0x00000400, 

        ClearStatus         = 0x00000800,
        CreateMissingKey    = 0x00001000,
        CreateMissingCyl    = 0x00002000,
        Export              = 0x00004000,
    }

    /// <summary>
    /// Normal is 0 and so the default; AddDummyID is 1.
    /// </summary>
    public enum KwdExpAddMode
    {
        Normal = 0, 
        AddDummyID, 
    }

    //-------------------------------------------------
    // F  O  R  M  A  T  S
    //-------------------------------------------------

    public enum KwdDelimiter
    {
        /// <summary>
        /// None aliases Unknown at 0. The other members store the character code of their
        /// delimiter, so (char)KwdDelimiter.Semicolon yields ';' and Tab yields '\t'.
        /// </summary>
        Unknown = 0,
        None = Unknown,

        Pipe        = (int)'|',
        Tab         = (int)'\t',
        Comma       = (int)',',
        Semicolon   = (int)';',
    }

    /// <summary>
    /// Each item bit from 0x1 to 0x400 is distinct, so combinations can be tested with AND.
    /// </summary>
    public enum HG_ItemFlag
    {
        None                        = 0,
        IsAlternate                 = 0x00000001,
        IsCrossArea                 = 0x00000002,   // nur für valid
        IsTitleAreaFirst            = 0x00000004,
        IsTitleArea                 = 0x00000008,
        IsProtected                 = 0x00000010,   // nur für valid

        IsVirtual                   = 0x00000020,
        IsFakedCylSuiting           = 0x00000040,
        IsFirstVisible              = 0x00000080,
        IsSetSF                     = 0x00000100,
        IsProtectedMatrix           = 0x00000200,
        IsHG_Col                    = 0x00000400,
    }

    /// <summary>
    /// Normal is 0 and so the default; Dynamic is 1.
    /// </summary>
    public enum HG_ItemTextType
    {
        Normal = 0,
        Dynamic
    }
}
