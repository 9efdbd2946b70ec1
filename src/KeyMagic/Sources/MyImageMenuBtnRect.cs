using System.Drawing;
using System.Windows.Forms;
using CommonClasses;

namespace KeyMagic.Sources
{
    /// <summary>
    /// One clickable menu button: its hover state, a hit test against its rectangle, a click that
    /// runs the callback unless disabled, and drawing of the fill, border, image and text lines.
    /// </summary>
    public class MyImageMenuBtnRect
    {
        public MyImageMenuBtnRect(MyImageMenu Menu, MyImageMenuBtn_Param Param)
        {
            this.p_Menu = Menu;
            this.p_Param = Param;
            this.p_State = ImageMenuBtnState.Normal;
        }

        #region Properties

        public MyImageMenu p_Menu { get; }

        public MyImageMenuBtn_Param p_Param { get; }

        public ImageMenuBtnState p_State { get; set; }

        #endregion

        public bool HitTest(Point Pt) => this.p_Param.m_Rect.Contains(Pt);

        /// <summary>
        /// A disabled button ignores clicks, and a null callback does nothing.
        /// </summary>
        public void Click()
        {
            if (!this.p_Param.m_Disabled)
            {
                this.p_Param.m_OnClick?.Invoke(this.p_Param.m_Params);
            }
        }

        public void Draw(Graphics g)
        {
            var rc = this.p_Param.m_Rect;
            var drawInfo = this.p_Param.m_DrawInfo;
            // A disabled button is always drawn with the Normal fill, even while hovered.
            var state = this.p_Param.m_Disabled ? ImageMenuBtnState.Normal : this.p_State;
            g.FillRectangle(drawInfo[state], rc);
            if (state == ImageMenuBtnState.Hover || this.p_Param.m_Checked)
            {
                // Width and height are reduced by 1 so the border stays inside rc.
                g.DrawRectangleBorder(new Rectangle(rc.X, rc.Y, rc.Width - 1, rc.Height - 1), drawInfo[ImageMenuBtnState.Unknown]);
            }

            // m_Txt must not be null, since it is enumerated; null entries are skipped both when
            // measuring and when drawing.
            int txtHeight = 0;
            foreach (var txt in this.p_Param.m_Txt)
            {
                if (txt != null)
                {
                    txtHeight += TextRenderer.MeasureText(txt.m_Text, txt.m_Font).Height;
                }
            }

            var img = this.p_Param.m_Img;
            // Centers the image and text block vertically; for example, a height of 100, an image
            // of 32 and two 15-pixel lines give y = top+19, the image spans top+19 to 51, and the
            // lines fill 51 to 81.
            int y = rc.Top + (rc.Height - txtHeight - (img?.Height ?? 0)) / 2;
            if (img != null)
            {
                var rcImg = new Rectangle(rc.Left + (rc.Width - img.Width) / 2, y, img.Width, img.Height);
                if (this.p_Param.m_Disabled)
                {
                    // Disabled images are drawn greyed on the fill color of the state.
                    ControlPaint.DrawImageDisabled(g, img, rcImg.X, rcImg.Y, drawInfo[state]);
                }
                else
                {
                    g.DrawImage(img, rcImg);
                }
                y = rcImg.Bottom;
            }

            foreach (var txt in this.p_Param.m_Txt)
            {
                if (txt == null)
                {
                    continue;
                }
                var size = TextRenderer.MeasureText(txt.m_Text, txt.m_Font);
                var rcTxt = new Rectangle(rc.Left, y, rc.Width, size.Height);
                // Each line gets the full button width and its measured height, centered and cut
                // with an ellipsis; disabled buttons use GrayText.
                TextRenderer.DrawText(g, txt.m_Text, txt.m_Font, rcTxt, this.p_Param.m_Disabled ? SystemColors.GrayText : txt.m_Color, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                y = rcTxt.Bottom;
            }
        }
    }
}
