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
        Article = 1,
        FreeText,
        Empty,
    }

    // ------------------------------------------------------------------
}
