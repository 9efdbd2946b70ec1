/*
 * Chooses how error strings are joined: none, slash, or dash and return, with Unknown as the 0
 * default.
 */
namespace KeyMagic.Sources
{
    public enum ImpExpErrStrFormat
    {
        Unknown = 0,

        None,
        Slash,
        DashAndReturn,
    }
}
