/*
 * Lists hit-test results; Nowhere is 0 and so is the default value.
 */
namespace KeyMagic.Sources
{
    public enum HitPos
    {
        Nowhere = 0,

        OnVerSplitterCol1,
        OnVerSplitter,
        OnHorSplitter,
        OnCross,
        OnCrossOutOfRange,
        OnKeySuiting,
        OnCylSuiting,
    }
}
