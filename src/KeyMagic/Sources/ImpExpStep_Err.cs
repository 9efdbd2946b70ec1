/*
 * Holds four enums: the result codes of an import/export run, the status of an imported field, and
 * the error and hint codes of keyword and Excel imports. In both error code enums every error is
 * negative and every hint is positive, so the sign alone separates them.
 */
namespace KeyMagic.Sources
{
    /// <summary>
    /// Unknown (0) is the default, and the rest follow in declaration order, ending with OK as 5.
    /// </summary>
    public enum ImpExpResult
    {
        Unknown = 0,

        Running,
        Cancelled,
        Error,
        Hint, 
        OK,
    }

    /// <summary>
    /// Has no explicit values, so Valid1 is 0 and is what default(ImpFldStatus) yields.
    /// </summary>
    public enum ImpFldStatus
    {
        // 1. Bedingung: Datensätze sind identisch
        // 2. Bedingung: Integer-Werte in Stringlisten gespeichert und beide Datensätze sind nicht FK_Pers_Sender gesetzt

        Valid1, 
        Valid2,
        Empty,
        FormatError,
        BaseError,
        NoID,
        Used,
    }

    public enum ImpErrKwd
    {
        Unknown = 0,

        /// <summary>
        /// Err is int.MinValue, and each Err_ member adds a small offset, for example
        /// Err_Header_Vers = int.MinValue + 2, so all errors stay negative while hints run from 1
        /// to 6.
        /// </summary>
        Err                  = -2147483648,  // 0x80000000

        Err_Header                      = -2147483647,
        Err_Header_Vers                 = -2147483646,
        Err_Header_Vers_NotSupported    = -2147483645,
        Err_Header_Mode                 = -2147483644,      // ist entweder NEW oder UPD
        Err_Header_Mode_NotSupported    = -2147483643,      // ist entweder NEW oder UPD
        Err_Header_CharSet              = -2147483642,
        Err_Header_CharSet_NotSupported = -2147483641,
        Err_Header_Delimiter            = -2147483640,
        Err_Header_FileNumber           = -2147483639,
        Err_Header_FileCount            = -2147483638,
        Err_Header_IdFld                = -2147483635,
        Err_Header_IdFld_NotSupported   = -2147483634,
        Err_Header_IdFld_Missing        = -2147483633,

        Err_LimitReached                = -2147483632,

        Err_Fld                         = -2147483631,

        Err_IdFld                       = -2147483628,
        Err_IdFld_Dupplicate            = -2147483627,

        Err_Master_Order_Missing        = -2147483618,
        Err_Master_LockSys_Missing      = -2147483617,

        Hint                            = 1,
        Hint_Fld                        = 2,
        Hint_Ignored                    = 3,        // Betrifft Datensatz, der Daten enthält, aber aufgrund von IdFld oder Mode ignoriert wird         
        Hint_Unknown                    = 4,

        Hint_Header_IdFld_Missing       = 5, 
        Hint_IgnoreQuantityZero         = 6, 
    }

    public enum ImpErrExcel
    {
        Unknown = 0,

        /// <summary>
        /// Uses the same scheme as ImpErrKwd: errors count upward from int.MinValue (Err_FileType
        /// is int.MinValue + 3), and hints run from 1 to 6.
        /// </summary>
        Err                             = -2147483648,
        Err_NotInstalled                = -2147483647,
        Err_FileEmpty                   = -2147483646,
        Err_FileType                    = -2147483645,

        Err_LimitReached                = -2147483644, 

        Hint_Src_Fld                    = 1,
        Hint_Src_Fld_Duplicate          = 2,
        Hint_Src_Fld_Unique             = 3,
        Hint_Dest_Fld_Duplicate         = 4,
        Hint_Dest_SuitingType           = 5,
        Hint_Dest_LockSys               = 6, 
    }
}
