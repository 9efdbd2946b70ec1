/*
 * Declares the option, flag, result and event values for opening and using the database; each set
 * starts counting at 0 with a neutral first member.
 */
using System;

namespace KeyMagic.Sources.DataBase
{
    // ------------------------------------------------------------------

    public enum DbOpenMode
    {
        Unknown,
        Existing,
        New,
    }

    // ------------------------------------------------------------------

    public enum DbOpenFlag
    {
        None,
        ForcePack
    }

    // ------------------------------------------------------------------

    [Flags]
    public enum DbFlag
    {
        /// <summary>
        /// None is 0 and HasFld_OpenCnt takes 1, the only bit named here.
        /// </summary>
        None,
        HasFld_OpenCnt
    }

    // ------------------------------------------------------------------

    public enum DbResult
    {
        Unknown,

        /// <summary>
        /// Because Unknown holds 0, an unset result reads as Unknown, not OK, which is 1.
        /// </summary>
        OK,
        Cancled,
        Err,

        NotExist,
        AccessViolation,
        InvalidDBFormat,
        ReadOnly,
        Stamp,
        Version,
        LimitReached,
    }

    // ------------------------------------------------------------------

    public enum DbEventID
    {
        Unknown,

        RecInsert,
        RecUpdate,
        RecDelete,
    }

    // ------------------------------------------------------------------
}
