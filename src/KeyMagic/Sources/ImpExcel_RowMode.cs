/*
 * Marks a row as new, update or ignored; Undefined shares 0 with Unknown, so both names compare
 * equal and both are the default.
 */
namespace KeyMagic.Sources
{
    public enum ImpExcel_RowMode
    {
        Unknown = 0,

        New,
        Upd,
        Ignored,
        Undefined = Unknown,
    }
}
