/*
 * Gathers value sets for the database layer: address kinds, copy, compare and delete outcomes, and
 * FldFlag, whose powers of two describe a field's role and can be combined. MinMaxRange takes both
 * of its bounds from Status members.
 */
namespace KeyMagic.Sources.DataBase
{
    // ------------------------------------------------------------------

    public enum AddressID
    {
        Unknown,
        YourOrg,
        Custom,
        Renrara,
    }

    // ------------------------------------------------------------------

    public enum ClearCrossesFlag
    {
        /// <summary>
        /// Only 0 and 2 are named; 1 matches no member.
        /// </summary>
        ClearRow_Cyl = 0,
        ClearRow_Key = 2,
    }

    // ------------------------------------------------------------------

    public enum ComparerFlag
    {
        None,
        AddPrimaryKey,
    }

    // ------------------------------------------------------------------

    public enum CpyMode
    {
        None,
        New_UniqueValues,
        Keep_UniqueValues,
    }

    // ------------------------------------------------------------------

    public enum DeleteState
    {
        /// <summary>
        /// OK is 0, so an unset state reads as OK.
        /// </summary>
        OK,
        Key_ReservedOrIssued,
        Cyl_ReservedOrMounted,
        LockSys_With_KeyCylSuiting,
        Order_With_KeyCyl,
        Protect,
    }

    // ------------------------------------------------------------------

    public enum FldFlag
    {
        /// <summary>
        /// Each member is one bit, so a field that is both IsPrimaryKey and IsUnique is 1 | 64 =
        /// 65.
        /// </summary>
        None = 0,
        IsPrimaryKey = 1,
        IsForeignKey = 2,
        OnDeleteCascade = 4,
        OnDeleteSetNull = 8,
        IsInDb = 16,
        IsVirtual = 32,
        IsUnique = 64,
        IsCont_Master = 128,
        IsCont_Member = 256,
        ForceContMemb = 512,
        IsTimeStamp = 1024,
        IsNote = 2048,
        Search = 4096,
        Suspend_UpdateMask = 8192,
        Auto_SortUpdate = 16384,
        IsGuid = 32768,
        /// <summary>
        /// These two are aliases that add no bit: IsContainer equals IsCont_Master (128) and
        /// IsTimestamp equals IsTimeStamp (1024).
        /// </summary>
        IsContainer = IsCont_Master,
        IsTimestamp = IsTimeStamp,
    }

    // ------------------------------------------------------------------

    public enum MinMaxRange
    {
        /// <summary>
        /// Both values are copied from Status as constants when compiled, so they follow any
        /// renumbering of those members.
        /// </summary>
        MinKeyStatus = (int)Status.Key_Projected,
        MaxKeyStatus = (int)Status.Key_Produced,
    }

    // ------------------------------------------------------------------
}
