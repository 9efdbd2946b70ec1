/*
 * Unchanging bundle of an access flag, a text source object and a text box display style. The
 * display text is resolved from the source object through the culture lookup each time it is read.
 */
using CommonControls;
using KeyMagic.Sources;

namespace KeyMagic.UserControls
{
    public class MyCtrData_Infos
    {
        /// <summary>
        /// Defaults to access granted and the normal display style.
        /// </summary>
        public MyCtrData_Infos(object TextObj)
            : this(true, TextObj, TextBoxDisplayStyle.Normal)
        {
        }

        public MyCtrData_Infos(bool HasAccessRight, object TextObj, TextBoxDisplayStyle Style)
        {
            p_HasAccessRight = HasAccessRight;
            p_TextObj = TextObj;
            p_Style = Style;
        }

        public bool                 p_HasAccessRight    { get; private set; }
        public object               p_TextObj           { get; private set; }
        public TextBoxDisplayStyle  p_Style             { get; private set; }
        public string               p_Text              { get { return MyCult.GetStr_Obj(p_TextObj); } }
    }
}
