/*
 * One display row of an article: variant and option numbers with descriptions, a free text and a
 * status image.
 */
using System.Drawing;

namespace KeyMagic.Sources.Article
{
    public class MyArtDispItem
    {
        public string VarNo { get; set; }
        public string VarDesc { get; set; }
        public string OptNo { get; set; }
        public string OptDesc { get; set; }
        public string DispFreeText { get; set; }
        public Image StatusImg { get; set; }

        /// <summary>
        /// Passes empty strings, so no text property of a default row starts null.
        /// </summary>
        public MyArtDispItem()
        : this(string.Empty, string.Empty, string.Empty, string.Empty)
        {
        }

        /// <summary>
        /// The four strings are stored as given, null included; free text starts empty and the
        /// image unset.
        /// </summary>
        public MyArtDispItem(string VarNo, string VarDesc, string OptNo, string OptDesc)
        {
            this.VarNo = VarNo;
            this.VarDesc = VarDesc;
            this.OptNo = OptNo;
            this.OptDesc = OptDesc;
            DispFreeText = string.Empty;
            StatusImg = null;
        }
    }
}
