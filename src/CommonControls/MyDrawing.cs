/*
 * Paints boxes onto a GDI+ Graphics: an optional outline, a solid, hatched or gradient fill, an
 * optional image and a caption, with each stage clipped to the box. DrawBrushRectString sets the
 * order. It draws the border first, then the fill, inset by a pixel when there is a border. Next
 * comes the image, whose returned size shrinks the rectangle left for the text, and then the
 * string. Each clipped stage saves the current clip through SetClip and assigns it back when done.
 * The shorter overloads forward to the full one with fixed defaults.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace CommonControls
{
    public class MyDrawing
    {
        /// <summary>
        /// The clip is widened by one pixel to the right and bottom of rc. An empty current clip is
        /// replaced, otherwise it is intersected. The previous clip comes back in Saved, and the
        /// caller must assign it to g.Clip afterwards.
        /// </summary>
        public static void SetClip(Graphics g, Rectangle rc, out Region Saved)
        {
            Saved = g.Clip;
            Rectangle rClip = rc;
            rClip.Width += 1;
            rClip.Height += 1;
            g.SetClip(rClip, g.IsClipEmpty ? CombineMode.Replace : CombineMode.Intersect);
        }
        public static Brush NewBrush(BrushStyle Style, Rectangle rc, Color c1, Color c2)
        {
            Brush ret = null;
            switch (Style)
            {
                case BrushStyle.Solid:
                    ret = new SolidBrush(c1);
                    break;
                case BrushStyle.Hatch_Percent30:
                    ret = new HatchBrush(HatchStyle.Percent30, c1, c2);
                    break;
                case BrushStyle.LinearGradient_LeftRight:
                    // The gradient runs from one pixel left of rc to its right edge. With rc.X =
                    // 10 and Width = 20 it spans x = 9 to x = 30, going from c1 to c2.
                    ret = new LinearGradientBrush(new Point(rc.X - 1, rc.Y), new Point(rc.X - 1 + rc.Width + 1, rc.Y), c1, c2);
                    break;
                case BrushStyle.LinearGradient_TopDown:
                    // This is the vertical counterpart: from one pixel above rc down to rc.Bottom.
                    ret = new LinearGradientBrush(new Point(rc.X, rc.Y - 1), new Point(rc.X, rc.Y - 1 + rc.Height + 1), c1, c2);
                    break;
            }
            return ret;
        }
        public static void FillClippedRectangle(Graphics g, Rectangle rc, Color c1, Color c2, BrushStyle Style, bool InflateBorder)
        {
            // With InflateBorder the filled area shrinks by one pixel on every side, so a box at
            // 0,0 of size 10x10 is filled at 1,1 with size 8x8. The brush is still built from the
            // full rc, so the gradient ends line up with the outline box.
            Rectangle rMy = rc;
            if (InflateBorder)
            {
                rMy.X += 1;
                rMy.Y += 1;
                rMy.Height -= 2;
                rMy.Width -= 2;
            }
            Region Saved;
            SetClip(g, rMy, out Saved);
            Brush b = NewBrush(Style, rc, c1, c2);
            g.FillRectangle(b, rMy);
            b.Dispose();
            g.Clip = Saved;
        }
        private static void _DrawClippedRectangle(Graphics g, Rectangle rc, Color c)
        {
            Pen p = new Pen(c);
            Region Saved;
            SetClip(g, rc, out Saved);
            // DrawRectangle with a one-pixel pen covers Width+1 by Height+1 pixels. Shrinking by
            // one keeps the outline on rc's own last column and row: for X 0 and Width 10, the
            // vertical lines fall at x=0 and x=9.
            rc.Height -= 1;
            rc.Width -= 1;
            g.DrawRectangle(p, rc);
            g.Clip = Saved;
            p.Dispose();
        }
        /// <summary>
        /// Returns the pixels the image uses plus a 5-pixel gap, along the axis the caption runs.
        /// It returns 0 when there is no image, so the caller's rectangle stays as it is.
        /// </summary>
        private static int _DrawClippedImage(Graphics g, Rectangle rc, Image img, bool Rotate)
        {
            if (img == null)
            {
                return 0;
            }
            Image img1;
            Region Saved;
            SetClip(g, rc, out Saved);
            Rectangle imgR;
            int ret;
            if (Rotate)
            {
                // Rotation is applied to a clone, so the caller's image is not turned in place.
                // The rotated image is centred horizontally and sits 5 pixels above the bottom.
                // The value returned is its height plus 5.
                img1 = (Image)img.Clone();
                img1.RotateFlip(RotateFlipType.Rotate270FlipNone);
                imgR = new Rectangle(rc.Left + (rc.Width - img1.Width) / 2, rc.Top + rc.Height - img1.Height - 5,
                    img1.Width, img1.Height);
                ret = img1.Height + 5;
            }
            else
            {
                img1 = img;
                // The image sits 5 pixels from the left. The odd pixel of vertical slack goes
                // above it: for rc.Height 21 and a 16-pixel image, delta is 5 and the offset is
                // 2+1 = 3.
                int delta = rc.Height - img1.Height;
                imgR = new Rectangle(rc.Left + 5, rc.Top + delta / 2 + delta % 2, img1.Width, img1.Height);
                ret = img1.Width + 5;
            }
            g.DrawImage(img1, imgR);
            g.Clip = Saved;
            return ret;
        }

        /// <summary>
        /// Each side gets its own pen. The lines use rc.Right and rc.Bottom, which lie one pixel
        /// past rc's last column and row.
        /// </summary>
        public static void DrawRectangle(Graphics g, Rectangle rc, Pen Left, Pen Top, Pen Bottom, Pen Right)
        {
            Point p1 = new Point(rc.Left, rc.Top);
            Point p2 = new Point(rc.Right, rc.Top);
            Point p3 = new Point(rc.Left, rc.Bottom);
            Point p4 = new Point(rc.Right, rc.Bottom);
            g.DrawLine(Left, p3, p1);
            g.DrawLine(Top, p1, p2);
            g.DrawLine(Right, p2, p4);
            g.DrawLine(Bottom, p3, p4);
        }
        private static void _DrawClippedString(Graphics g, Rectangle rc, Color c, Font f, string s, bool Rotate,
            StringAlignment sa, TextPosition tp)
        {
            // Null or empty text draws nothing. Rotated text goes through DrawString with sf, so
            // only that path uses sa. Horizontal text goes through TextRenderer with flags chosen
            // from tp.
            if (!string.IsNullOrEmpty(s))
            {
                Brush b = new SolidBrush(c);
                StringFormat sf = new StringFormat();
                sf.Trimming = StringTrimming.EllipsisCharacter;
                sf.Alignment = sa;
                sf.LineAlignment = StringAlignment.Center;
                sf.FormatFlags |= StringFormatFlags.FitBlackBox | StringFormatFlags.NoWrap;
                Rectangle rText = rc;
                if (Rotate)
                {
                    rText.Height -= 2;
                    rText.Y += 1;
                    rText.X -= 1;
                }
                else
                {
                    rText.X += 1;
                    switch (tp)
                    {
                        case TextPosition.Left_Top_TextBox:
                        {
                            rText.Y += 3;
                            break;
                        }
                        default:
                        {
                            // Rectangles of even height move down one pixel, and Left_Top moves
                            // down three more.
                            rText.Y += rc.Height%2 == 0 ? 1 : 0;
                            rText.Y += tp == TextPosition.Left_Top ? 3 : 0;
                            break;
                        }
                    }
                    rText.Width -= 2;
                }

                Region Saved;
                SetClip(g, rText, out Saved);
                if (Rotate)
                {
                    // The text is laid out in a box at the origin with width and height swapped.
                    // It is rotated -90 degrees so it reads bottom to top, then moved so it starts
                    // at rText.Bottom. The x position uses integer division to centre one font
                    // height inside rText.
                    Matrix m = new Matrix();
                    m.Rotate(-90, MatrixOrder.Append);
                    m.Translate((float) (rText.Left + (rText.Width - f.Height)/2), rText.Bottom, MatrixOrder.Append);
                    g.Transform = m;
                    g.DrawString(s, f, b, new Rectangle(0, 0, rText.Height, rText.Width), sf);
                    g.ResetTransform();
                }
                else
                {
                    TextFormatFlags tf;
                    switch (tp)
                    {
                        case TextPosition.Left_Center:
                        {
                            tf = TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter;
                            break;
                        }
                        case TextPosition.Left_Top_TextBox:
                        {
                            tf = TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak;
                            break;
                        }
                        case TextPosition.Right_Center:
                        {
                            tf = TextFormatFlags.Right | TextFormatFlags.VerticalCenter;
                            break;
                        }
                        case TextPosition.Middle_Center:
                        {
                            tf = TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter |
                                 TextFormatFlags.VerticalCenter;
                            break;
                        }
                        case TextPosition.Top_HorCenter_TextBox:
                        {
                            tf = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter |
                                 TextFormatFlags.WordBreak;
                            break;
                        }
                        default:
                        {
                            tf = TextFormatFlags.EndEllipsis;
                            break;
                        }
                    }
                    TextRenderer.DrawText(g, s, f, rText, c, tf);
                }
                g.Clip = Saved;
                b.Dispose();
            }
        }
        public static void DrawBrushRectString(Graphics g, Color cBorder, Color cBack1, Color cBack2,
            BrushStyle Style, Rectangle rc, Image img, string s, Font f, Color cFore, bool Rotate,
            StringAlignment sa, TextPosition tp)
        {
            // Color.Empty means no outline. When there is an outline, the fill is inset by one
            // pixel so it stays inside it.
            bool Border = (cBorder != Color.Empty);
            if (Border)
            {
                _DrawClippedRectangle(g, rc, cBorder);
            }
            FillClippedRectangle(g, rc, cBack1, cBack2, Style, Border);
            if (img != null)
            {
                // The image's share is cut from the text area. Rotated, it comes off the height.
                // Otherwise it comes off the left: X 0, Width 100 and a 16-pixel image give delta
                // 21, so the text starts at X 21 with Width 79.
                int delta = _DrawClippedImage(g, rc, img, Rotate);
                if (Rotate)
                {
                    rc.Height -= delta;
                }
                else
                {
                    rc.Width -= delta;
                    rc.X += delta;
                }
            }
            _DrawClippedString(g, rc, cFore, f, s, Rotate, sa, tp);
        }
        public static void DrawBrushRectString(Graphics g, Color cBorder, Color cBack,
            BrushStyle Style, Rectangle rc, Image img, string s, Font f, Color cFore, bool Rotate, StringAlignment sa)
        {
            // White is passed as the first fill colour and cBack as the second. With
            // BrushStyle.Solid only the first is used, so the fill is white.
            DrawBrushRectString(g, cBorder, Color.White, cBack,
                Style, rc, img, s, f, cFore, Rotate, sa, TextPosition.Left_Center);
        }
        public static void DrawBrushRect(Graphics g, Color cBorder,
            Color cBrush, BrushStyle Style, Rectangle rc)
        {
            // There is no image and the text is null, so only the border and fill are drawn. The
            // fill colours follow the same White-first rule as the overload above.
            DrawBrushRectString(g, cBorder, Color.White, cBrush,
                Style, rc, null, null, null, Color.Red, false, StringAlignment.Near, TextPosition.Left_Center);
        }
        public static void DrawBrushRect(Graphics g, BrushStyle Style, Color cBrush1, Color cBrush2, Rectangle rc)
        {
            // This fills the whole rc with no clipping, no border inset and no clip to restore.
            Brush b = NewBrush(Style, rc, cBrush1, cBrush2);
            g.FillRectangle(b, rc);
            b.Dispose();
        }
    }
}
