using System.Drawing;

namespace KeyMagic.Sources
{
    /// <summary>
    /// Immutable text line of a menu button: the text and the font and color it is drawn with.
    /// </summary>
    public class MyImageMenuBtnTxt
    {
        public readonly string m_Text;
        public readonly Font m_Font;
        public readonly Color m_Color;

        public MyImageMenuBtnTxt(string Text, Font Font, Color Color)
        {
            this.m_Text = Text;
            this.m_Font = Font;
            this.m_Color = Color;
        }
    }
}
