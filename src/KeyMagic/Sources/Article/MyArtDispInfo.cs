/*
 * Holds an article's display data: title, description and hint texts that start empty, a status
 * image, an old-article flag, and a row list that can be filled but not replaced.
 */
using System.Drawing;
using CommonClasses;

namespace KeyMagic.Sources.Article
{
    public class MyArtDispInfo
    {
        public string ArtDescTitle { get; set; } = string.Empty;
        public string ArtDesc { get; set; } = string.Empty;
        public string ArtHint { get; set; } = string.Empty;
        public Image ArtStatusImage { get; set; }
        public bool IsOldArt { get; set; }
        public MyList<MyArtDispItem> listDispItem { get; private set; } = new MyList<MyArtDispItem>();
    }
}
