/*
 * Defines four value sets for articles with no behaviour of their own; VarFlag alone is a bit set
 * whose members combine with |.
 */
namespace KeyMagic.Sources.Article
{
    // ------------------------------------------------------------------

    public enum ArtDispMode
    {
        Standard,
        Standard_No,
    }

    // ------------------------------------------------------------------

    public enum ArtType
    {
        /// <summary>
        /// Counting starts at 1, so FreeText is 2 and Empty is 3, and an unset value of 0 matches
        /// no member.
        /// </summary>
        Article = 1,
        FreeText,
        Empty,
    }

    // ------------------------------------------------------------------

    public enum RuleID
    {
        Mapping_One2One = 1,
        Mapping_Two2One,
    }

    // ------------------------------------------------------------------

    [System.Flags]
    public enum VarFlag
    {
        /// <summary>
        /// Each member after None is one separate bit, so IsFloat | IsLength gives 0x5.
        /// </summary>
        None = 0,
        IsFloat = 0x1,
        IsReadOnly = 0x2,
        IsLength = 0x4,
        IsColor = 0x8,
        HasDynamicRule = 0x10,
        IsLangDepMask = 0x20,
    }

    // ------------------------------------------------------------------
}
