/*
 * Classifies an ID info as Unknown (0, the default), empty, valid, valid but not supported, or in
 * error.
 */
namespace KeyMagic.Sources
{
    public enum IdInfoState
    {
        Unknown = 0,

        Empty,
        Valid,
        Valid_NotSupported, 
        Error,
    }
}
