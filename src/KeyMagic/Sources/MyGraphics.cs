/*
 * Wraps one GDI+ Graphics, and optionally the control that owns it, so that screen and printer
 * drawing share one set of helpers for text, rectangles, lines, images, rich text and rounded
 * buttons. Most drawing and measuring members run their work through LockAndThreadSave, which
 * takes a lock shared by all instances and moves the call to the control's UI thread when needed.
 * InitGraphic should run before drawing: it sets the page units, and under libgdiplus it swaps
 * millimetre units for a scale transform plus a font scale factor that ScaledFont later applies to
 * every font. Rich text is laid out and drawn by sending EM_FORMATRANGE to a temporary
 * RichTextBox. Rounded buttons are built from CreateRoundedPath and filled with a shadow gradient.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;

namespace KeyMagic.Sources {
    public class MyGraphics {
        /// <summary>
        /// Mirrors the native RECT layout field by field, because it is copied into unmanaged
        /// memory as part of STRUCT_FORMATRANGE; the field order must stay as it is.
        /// </summary>
        private struct STRUCT_RECT {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }
        /// <summary>
        /// Character range for EM_FORMATRANGE; a cpMax of -1 means "to the end of the text".
        /// </summary>
        private struct STRUCT_CHARRANGE {
            public int cpMin, cpMax;
        }
        /// <summary>
        /// Native FORMATRANGE layout; the field order decides the unmanaged layout that
        /// StructureToPtr produces.
        /// </summary>
        private struct STRUCT_FORMATRANGE {
            public IntPtr hdc;
            public IntPtr hdcTarget;
            public STRUCT_RECT rc;
            public STRUCT_RECT rcPage;
            public STRUCT_CHARRANGE chrg;
        }
        private const int EM_FORMATRANGE = 1081;
        /// <summary>
        /// Optional owner control; when null, calls run on the calling thread with no marshalling.
        /// </summary>
        public Control m_Ctrl;
        private Graphics m_Graphics;
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private extern static int SendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam);
        /// <summary>
        /// Static, so one lock serialises GDI+ use across every MyGraphics instance, not just this
        /// one.
        /// </summary>
        private static object m_GraphicsLock = new object(); /* Use GDI+ not thread-save */
        /// <summary>
        /// Shared by all instances and never disposed; callers must not dispose it.
        /// </summary>
        private static Pen m_BlackPen = new Pen(Color.Black, 1);
        /// <summary>
        /// Created by the first constructor call; the dash pattern 7, 7 gives dashes and gaps each
        /// seven pen widths long.
        /// </summary>
        private static Pen m_BlackDottedPen = null;
        private static readonly bool m_IsLibGdiPlus = Type.GetType("Mono.Runtime") != null; /* libgdiplus ignores PageScale, draws text in untransformed units at 96 dpi */
        private float m_FontScale = 1f;
        /// <summary>
        /// Maps each caller font to its enlarged copy so a font is only rescaled once per instance;
        /// it stays empty while m_FontScale is 1.
        /// </summary>
        private MyDictionary<Font, Font> m_ScaledFonts = new MyDictionary<Font, Font>();
        public MyGraphics(Control c, Graphics g) {
            m_Ctrl = c;
            m_Graphics = g;
            if (m_BlackDottedPen == null) {
                m_BlackDottedPen = new Pen(Color.Black, 1);
                m_BlackDottedPen.DashPattern = new float[] { 7, 7 };
            }
        }
        /// <summary>
        /// Sets page unit and scale on the wrapped Graphics; under libgdiplus with millimetres it
        /// instead draws in device units and applies the millimetre scale as a transform.
        /// </summary>
        public void InitGraphic(GraphicsUnit gu, float PageScale) {
            LockAndThreadSave((Action)delegate () {
                m_Graphics.PageUnit = gu;
                m_Graphics.PageScale = PageScale;
                if (m_IsLibGdiPlus && gu == GraphicsUnit.Millimeter) {
                    // An empty visible clip is taken to mean a printer Graphics, which then uses
                    // points (72 per inch) instead of the screen DPI.
                    bool Printer = m_Graphics.VisibleClipBounds.IsEmpty;
                    // Device units per page unit, e.g. at 96 dpi and PageScale 0.1 (tenth mm): 96
                    // * 0.1 / 25.4 ≈ 0.378 pixels per unit.
                    float Scale = (Printer ? 72f : m_Graphics.DpiX) * PageScale / 25.4f;
                    m_Graphics.PageUnit = Printer ? GraphicsUnit.Point : GraphicsUnit.Pixel;
                    m_Graphics.PageScale = 1f;
                    m_Graphics.ScaleTransform(Scale, Scale);
                    // Fonts are enlarged so that the transform shrinks them back: with PageScale
                    // 0.1 this gives 25.4 / 9.6 ≈ 2.646, and 2.646 * 0.378 ≈ 1, so a 10pt font
                    // still shows as 10pt on a 96 dpi screen.
                    m_FontScale = 25.4f / (PageScale * 96f);
                }
            });
        }
        /// <summary>
        /// Returns the font unchanged when no scaling is active; otherwise it returns a cached copy
        /// whose size is multiplied by m_FontScale and which keeps the family, style and unit.
        /// </summary>
        private Font ScaledFont(Font f) {
            if (m_FontScale == 1f) {
                return f;
            }
            if (!m_ScaledFonts.TryGetValue(f, out Font Scaled)) {
                Scaled = new Font(f.FontFamily, f.Size * m_FontScale, f.Style, f.Unit);
                m_ScaledFonts.Add(f, Scaled);
            }
            return Scaled;
        }
        /// <summary>
        /// Runs under the lock and on the owner thread like the drawing calls; the Func form only
        /// returns the value it has just assigned.
        /// </summary>
        public void InitSmoothingMode(SmoothingMode SmoothingMode) {
            LockAndThreadSave((Func<SmoothingMode>)delegate () {
                return m_Graphics.SmoothingMode = SmoothingMode;
            });
        }
        public void InitInterpolationMode(InterpolationMode InterpolationMode) {
            LockAndThreadSave((Func<InterpolationMode>)delegate () {
                return m_Graphics.InterpolationMode = InterpolationMode;
            });
        }
        /// <summary>
        /// Builds the FORMATRANGE for one print pass: the target rectangle is converted to twips,
        /// and it is used both as the drawing area and as the page.
        /// </summary>
        private STRUCT_FORMATRANGE GetFormatRange(Rectangle rc, int StartIndex) {
            STRUCT_FORMATRANGE fmt = new STRUCT_FORMATRANGE();
            Rectangle rcTwips;
            // Tenth-millimetre and pixel Graphics need different conversions; any other page setup
            // is treated as pixels.
            if (GetGraphUnit() == GraphUnit.TenthOfMilliMeter) {
                rcTwips = MyTools.TenthMilliMeter2Twips(rc);
            }
            else {
                rcTwips = ConvertPixelsRectToTwips(rc);
            }
            STRUCT_RECT rcC;
            rcC.top = rcTwips.Top;
            rcC.left = rcTwips.Left;
            rcC.bottom = rcTwips.Bottom;
            rcC.right = rcTwips.Right;
            fmt.rc = rcC;
            fmt.rcPage = fmt.rc;
            // Layout starts at StartIndex and may run to the end of the text; the control stops at
            // the first character that does not fit.
            fmt.chrg.cpMin = StartIndex;
            fmt.chrg.cpMax = -1;
            return fmt;
        }
        /// <summary>
        /// Sends EM_FORMATRANGE with the struct copied to unmanaged memory; wParam 1 renders to the
        /// HDC and 0 only measures. The result is the index of the first character that did not
        /// fit, or 0 if an exception was swallowed.
        /// </summary>
        private int RichTextBoxFormatRange(RichTextBox rtb, bool draw, ref STRUCT_FORMATRANGE fmt) {
            int Draw = (draw ? 1 : 0);
            IntPtr lParam = default(IntPtr);
            int NextindexForPrintText = 0;
            try {
                /* Allocate memory for the FORMATRANGE struct and return a pointer to it. */
                lParam = Marshal.AllocCoTaskMem(Marshal.SizeOf(fmt));
                /* Copy the contents of the FORMATRANGE into the memory block. */
                Marshal.StructureToPtr(fmt, lParam, false);
                /* Send a  EM_FORMATRANGE message to format the text that we have copied. */
                NextindexForPrintText = SendMessage(rtb.Handle, EM_FORMATRANGE, Draw, lParam);
            }
            catch { }
            finally {
                /* Free the block of memory allocated. */
                Marshal.FreeCoTaskMem(lParam);
            }
            /* Free the cached information needed for formatting. */
            IntPtr Dummy = (IntPtr)0;
            // Sent outside the try block, so the cache is cleared even when the formatting call
            // threw.
            MyGraphics.SendMessage(rtb.Handle, MyGraphics.EM_FORMATRANGE, 0, Dummy);
            return NextindexForPrintText;
        }
        /// <summary>
        /// Loads the RTF, then formats into this Graphics' HDC. The Graphics cannot be used for
        /// other drawing while the HDC is held, so it is released in finally.
        /// </summary>
        private int RichTextBoxPrint(RichTextBox rtb, string rtf, Rectangle rc, int startIndex, bool draw) {
            int loopIndex = 0;
            /* Load Rtf into RichTextBox */
            rtb.Rtf = rtf;
            STRUCT_FORMATRANGE fmt = GetFormatRange(rc, startIndex);
            try {
                fmt.hdc = m_Graphics.GetHdc();
                // Using the same HDC as the target means text is measured against the device it is
                // drawn on.
                fmt.hdcTarget = fmt.hdc;
                loopIndex = this.RichTextBoxFormatRange(rtb, draw, ref fmt);
            }
            catch { }
            finally {
                m_Graphics.ReleaseHdc(fmt.hdc);
            }
            return loopIndex;
        }
        private delegate int PrintTextDelegate(Rectangle rc, string RtfText, int StartIndex, bool Paint);
        /* RichTextbox.Printtext is not thread save */
        public int RichTextBoxPrintText(Rectangle rc, string RtfText, int StartIndex, bool draw) {
            int NextStartIndex = 0;
            LockAndThreadSave((Action)delegate () {
                RichTextBox rtb = new RichTextBox();
                try {
                    if (rtb.InvokeRequired) {
                        NextStartIndex =
                            (int)rtb.Invoke((Delegate)new PrintTextDelegate(RichTextBoxPrintText),
                                                    new object[] { rc, RtfText, StartIndex, draw }
                                           );
                    }
                    else {
                        NextStartIndex = RichTextBoxPrint(rtb, RtfText, rc, StartIndex, draw);
                    }
                }
                catch { }
                finally {
                    if (rtb != null) {
                        rtb.Dispose();
                    }
                }
            });
            return NextStartIndex;
        }
        /// <summary>
        /// With scaling active, the height is taken from the enlarged font at 96 dpi, which matches
        /// how libgdiplus draws text in untransformed 96 dpi units.
        /// </summary>
        public float GetFontHeight(Font f) {
            return LockAndThreadSave<float>((Func<float>)delegate () {
                return m_FontScale == 1f ? f.GetHeight(m_Graphics) : ScaledFont(f).GetHeight(96f);
            });
        }
        public SizeF MeasureString(string text, Font font) {
            return LockAndThreadSave<SizeF>((Func<SizeF>)delegate () {
                return m_Graphics.MeasureString(text, ScaledFont(font));     /* use class variables only avec LockAndThreadSave<T> */
            });
        }
        public SizeF MeasureString(string text, Font font, int Width) {
            return LockAndThreadSave<SizeF>((Func<SizeF>)delegate () {
                return m_Graphics.MeasureString(text, ScaledFont(font), Width); /* use class variables only avec LockAndThreadSave<T> */
            });
        }
        /// <summary>
        /// Draws a single line of text, centred vertically, with the font, alignment and trimming
        /// chosen by Flag. The rotation flags draw the text along the rectangle's height instead of
        /// its width.
        /// </summary>
        public void PrintText(MyPrintResourceCache Cache, RectangleF rc, string s, Color Color_Fore, Print_Flag Flag) {
            if (string.IsNullOrEmpty(s)) {
                return;
            }
            LockAndThreadSave((Action)delegate () {
                Font f = ScaledFont(Cache.GetFont(Flag));
                using (Brush br = new SolidBrush(Color_Fore)) {
                    using (StringFormat drawFormat = new StringFormat()) {
                        // Trimming choice: character trimming, a hard cut with the width reduced
                        // by 5 units, no trimming, or by default an ellipsis.
                        if (Cache.IsFlagSet(Flag, Print_Flag.TrimStrChar)) {
                            drawFormat.Trimming = StringTrimming.Character;
                        }
                        else if (Cache.IsFlagSet(Flag, Print_Flag.TrimStrCut)) {
                            drawFormat.Trimming = StringTrimming.None;
                            // Clamped at 0 so that a rectangle narrower than 5 units does not get
                            // a negative width.
                            rc.Width = Math.Max(0, rc.Width - 5);
                        }
                        else if (Cache.IsFlagSet(Flag, Print_Flag.TrimStrNone)) {
                            drawFormat.Trimming = StringTrimming.None;
                        }
                        else {
                            drawFormat.Trimming = StringTrimming.EllipsisCharacter;
                        }
                        drawFormat.Alignment = Cache.GetAlignement(Flag);
                        drawFormat.LineAlignment = StringAlignment.Center;
                        drawFormat.FormatFlags |= StringFormatFlags.NoWrap | StringFormatFlags.FitBlackBox;
                        if (Cache.IsFlagSet(Flag, Print_Flag.Rot_90_Degrees_Clockwise)) {
                            using (Matrix Matrix = new Matrix()) {
                                // The matrix maps local (x, 0) to (0, -x), so the text runs upward
                                // from the bottom-left corner of rc and its lines stack toward the
                                // right.
                                Matrix.Rotate(-90f, MatrixOrder.Append);
                                Matrix.Translate(rc.Left, rc.Bottom, MatrixOrder.Append);
                                Matrix Saved = m_Graphics.Transform;
                                // Appending the saved transform makes the page scale or transform
                                // set up earlier still apply after the rotation.
                                Matrix.Multiply(Saved, MatrixOrder.Append);
                                m_Graphics.Transform = Matrix;
                                // Width and height are swapped because, in rotated space, the text
                                // runs along rc's height.
                                m_Graphics.DrawString(s, f, br, new RectangleF(0, 0, rc.Height, rc.Width), drawFormat);
                                m_Graphics.Transform = Saved;
                                // Saved is restored before returning, so later calls draw
                                // unrotated.
                                return;
                            }
                        }
                        else if (Cache.IsFlagSet(Flag, Print_Flag.Rot_270_Degrees_Clockwise)) {
                            using (Matrix Matrix = new Matrix()) {
                                // The matrix maps local (x, 0) to (0, x), so the text runs
                                // downward from the top-right corner of rc and its lines stack
                                // toward the left.
                                Matrix.Rotate(90f, MatrixOrder.Append);
                                Matrix.Translate(rc.Right, rc.Top, MatrixOrder.Append);
                                Matrix Saved = m_Graphics.Transform;
                                Matrix.Multiply(Saved, MatrixOrder.Append);
                                m_Graphics.Transform = Matrix;
                                m_Graphics.DrawString(s, f, br, new RectangleF(0, 0, rc.Height, rc.Width), drawFormat);
                                m_Graphics.Transform = Saved;
                                return;
                            }
                        }
                        m_Graphics.DrawString(s, f, br, rc, drawFormat);
                    }
                }
            });
        }
        public static Brush NewBrush(Color c) {
            return new SolidBrush(c);
        }
        /// <summary>
        /// Hatch brushes use c1 as the foreground colour and c2 as the background colour.
        /// </summary>
        public static Brush NewBrush_Hatch30(Color c1, Color c2) {
            return new HatchBrush(HatchStyle.Percent30, c1, c2);
        }
        public static Brush NewBrush_SmallCheckerBoard(Color c1, Color c2) {
            return new HatchBrush(HatchStyle.SmallCheckerBoard, c1, c2);
        }
        public static Brush NewBrush_LinearGradient_LeftRight(Rectangle rc, Color c1, Color c2) {
            // The gradient runs from one unit left of the rectangle to its right edge, e.g. X 10,
            // Width 20 gives 9 to 30, so that columns 10 to 29 all fall inside the blend.
            return new LinearGradientBrush(new Point(rc.X - 1, rc.Y), new Point(rc.X - 1 + rc.Width + 1, rc.Y), c1, c2);
        }
        public static Brush NewBrush_LinearGradient_TopDown(Rectangle rc, Color c1, Color c2) {
            return new LinearGradientBrush(new Point(rc.X, rc.Y - 1), new Point(rc.X, rc.Y - 1 + rc.Height + 1), c1, c2);
        }
        /// <summary>
        /// Maps a BrushStyle to its factory; any style not listed yields null. The caller owns the
        /// returned brush and must dispose it.
        /// </summary>
        public static Brush NewBrush(BrushStyle Style, Rectangle rc, Color c1, Color c2) {
            switch (Style) {
                case BrushStyle.Solid:
                    return NewBrush(c1);
                case BrushStyle.Hatch_Percent30:
                    return NewBrush_Hatch30(c1, c2);
                case BrushStyle.SmallCheckerBoard:
                    return NewBrush_SmallCheckerBoard(c1, c2);
                case BrushStyle.LinearGradient_LeftRight:
                    return NewBrush_LinearGradient_LeftRight(rc, c1, c2);
                case BrushStyle.LinearGradient_TopDown:
                    return NewBrush_LinearGradient_TopDown(rc, c1, c2);
            }
            return null;
        }
        public void DrawBrush(Rectangle rc, BrushStyle Style, Color cBrush1, Color cBrush2) {
            // The brush is created and disposed outside the lock; only the fill itself is
            // serialised.
            using (Brush br = NewBrush(Style, rc, cBrush1, cBrush2)) {
                LockAndThreadSave((Action)delegate () {
                    m_Graphics.FillRectangle(br, rc);
                });
            }
        }
        public void DrawSolidBrush(Rectangle rc, Color cBrush) {
            using (Brush br = NewBrush(BrushStyle.Solid, rc, cBrush, cBrush)) {
                LockAndThreadSave((Action)delegate () {
                    m_Graphics.FillRectangle(br, rc);
                });
            }
        }
        public void FillRectangle(Color c, RectangleF rc) {
            using (Brush br = new SolidBrush(c)) {
                LockAndThreadSave((Action)delegate () {
                    m_Graphics.FillRectangle(br, rc);
                });
            }
        }
        /// <summary>
        /// Fills the inside, then draws a 1-unit border on rc's outline. For rc (0,0,10,10) the
        /// fill covers (1,1,9,9), and the border drawn afterwards covers any overlap on the right
        /// and bottom edges.
        /// </summary>
        public void FillRectangle(Color cBorder, Color cBrush, RectangleF rc) {
            RectangleF rcBrush = rc;
            rcBrush.X += 1;
            rcBrush.Y += 1;
            rcBrush.Width -= 1;
            rcBrush.Height -= 1;
            using (Brush br = new SolidBrush(cBrush)) {
                using (Pen p = new Pen(cBorder, 1)) {
                    LockAndThreadSave((Action)delegate () {
                        m_Graphics.FillRectangle(br, rcBrush);
                        m_Graphics.DrawRectangle(p, rc.Left, rc.Top, rc.Width, rc.Height);
                    });
                }
            }
        }
        public void DrawLine(Pen p, float X1, float Y1, float X2, float Y2) {
            LockAndThreadSave((Action)delegate () {
                m_Graphics.DrawLine(p, X1, Y1, X2, Y2);
            });
        }
        public void DrawLine(float X1, float Y1, float X2, float Y2) {
            LockAndThreadSave((Action)delegate () {
                m_Graphics.DrawLine(m_BlackPen, X1, Y1, X2, Y2);
            });
        }
        public void DrawPatternLine(float X1, float Y1, float X2, float Y2) {
            LockAndThreadSave((Action)delegate () {
                m_Graphics.DrawLine(m_BlackDottedPen, X1, Y1, X2, Y2);
            });
        }
        public void DrawRectangle(Pen p, Rectangle rc) {
            LockAndThreadSave((Action)delegate () {
                m_Graphics.DrawRectangle(p, rc);
            });
        }
        public void DrawRectangle(Rectangle rc, int Width) {
            using (Pen p = new Pen(Color.Black, Width)) {
                LockAndThreadSave((Action)delegate () {
                    m_Graphics.DrawRectangle(p, rc);
                });
            }
        }
        public void DrawRectangle(Rectangle rc) {
            LockAndThreadSave((Action)delegate () {
                m_Graphics.DrawRectangle(m_BlackPen, rc);
            });
        }
        /// <summary>
        /// Insets the rectangle by the pen width so the border is drawn inside rc; e.g. rc
        /// (0,0,100,50) with Width 2 is drawn as (2,2,97,47).
        /// </summary>
        public void DrawRectangleBorder(Rectangle rc, Color Border, int Width) {
            Rectangle rcTmp = rc;
            /* Draw rc image is smaller than rc */
            rcTmp.X += Width;
            rcTmp.Y += Width;
            rcTmp.Width -= (Width + 1);
            rcTmp.Height -= (Width + 1);

            using (Pen p = new Pen(Border, Width)) {
                LockAndThreadSave((Action)delegate () {
                    m_Graphics.DrawRectangle(p, rcTmp);
                });
            }
        }
        /// <summary>
        /// Same inset as the Rectangle overload, done in float coordinates.
        /// </summary>
        public void DrawRectangleBorder(RectangleF rc, Color Border, int Width) {
            RectangleF rcTmp = rc;
            /* Draw rc image is smaller than rc */
            rcTmp.X += Width;
            rcTmp.Y += Width;
            rcTmp.Width -= (Width + 1);
            rcTmp.Height -= (Width + 1);

            using (Pen p = new Pen(Border, Width)) {
                LockAndThreadSave((Action)delegate () {
                    m_Graphics.DrawRectangle(p, rcTmp.Left, rcTmp.Top, rcTmp.Width, rcTmp.Height);
                });
            }
        }
        /// <summary>
        /// Runs a as a single locked step. With no control, or when already on the control's
        /// thread, it runs right away; otherwise Control.Invoke blocks until the UI thread has run
        /// it. The lock is taken on whichever thread runs the work.
        /// </summary>
        private void LockAndThreadSave(Action a) {
            MethodInvoker m = new MethodInvoker(delegate () { lock (m_GraphicsLock) { a(); } });
            if (m_Ctrl == null || !m_Ctrl.InvokeRequired) {
                m.Invoke();
            }
            else {
                m_Ctrl.Invoke(m);
            }
        }
        /// <summary>
        /// Value-returning form of the same rule; the result crosses threads through Control.Invoke
        /// and is cast back to T.
        /// </summary>
        private T LockAndThreadSave<T>(Func<T> f) {
            Func<T> g = new Func<T>(() => { lock (m_GraphicsLock) { return f(); } });
            if (m_Ctrl == null || !m_Ctrl.InvokeRequired) {
                return g();
            }
            else {
                return (T)m_Ctrl.Invoke(g);
            }
        }
        public void DrawImage(Image Img, Rectangle rc) {
            LockAndThreadSave((Action)delegate () {
                m_Graphics.DrawImage(Img, rc);
            });
        }
        public void DrawImage(Image Img, RectangleF rc) {
            LockAndThreadSave((Action)delegate () {
                m_Graphics.DrawImage(Img, rc);
            });
        }
        public void DrawImage(Image Img, int x, int y) {
            LockAndThreadSave((Action)delegate () {
                m_Graphics.DrawImage(Img, x, y);
            });
        }
        public void DrawImage(Image Img, float x, float y) {
            LockAndThreadSave((Action)delegate () {
                m_Graphics.DrawImage(Img, x, y);
            });
        }
        public void DrawImage(Image Img, int x, int y, int Width, int Height) {
            LockAndThreadSave((Action)delegate () {
                m_Graphics.DrawImage(Img, x, y, Width, Height);
            });
        }
        public void DrawString(String s, Font font, Brush brush, RectangleF layoutRectangle, StringFormat format) {
            LockAndThreadSave((Action)delegate () {
                m_Graphics.DrawString(s, ScaledFont(font), brush, layoutRectangle, format);
            });
        }
        /// <summary>
        /// Reports tenth-millimetre only for millimetres at a scale of exactly 0.1 and reports
        /// pixel for everything else. Under libgdiplus, InitGraphic leaves PageUnit at Point or
        /// Pixel, so this then reports pixel.
        /// </summary>
        private GraphUnit GetGraphUnit() {
            if (m_Graphics.PageUnit == GraphicsUnit.Millimeter &&
                      m_Graphics.PageScale == 0.1f) {
                return (GraphUnit.TenthOfMilliMeter);
            }
            else {
                return GraphUnit.Pixel;
            }
        }
        /// <summary>
        /// Locked form of GetGraphUnit for outside callers; internal callers already run under the
        /// lock.
        /// </summary>
        public GraphUnit GetGraphUnitThreadSave() {
            return LockAndThreadSave<GraphUnit>((Func<GraphUnit>)delegate () {
                return GetGraphUnit();
            });
        }
        private float GetDpiX() {
            return m_Graphics.DpiX;
        }
        private float GetDpiY() {
            return m_Graphics.DpiY;
        }
        public float ConvertXPixelsToTenthMilliMeterThreadSave(float pixelsX) {
            return LockAndThreadSave<float>((Func<float>)delegate () {
                // 254 tenth-millimetres per inch, so 96 px at 96 dpi gives 254.
                return pixelsX * 254.0F / GetDpiX();
            });
        }
        public float ConvertYPixelsToTenthMilliMeterThreadSave(float pixelsY) {
            return LockAndThreadSave<float>((Func<float>)delegate () {
                return pixelsY * 254.0F / GetDpiY();
            });
        }
        private int ConvertXPixelsToTwips(int pixelsX) {
            // 1440 twips per inch, so 96 px at 96 dpi gives 1440; the result is truncated to int.
            return (int)(pixelsX * 1440.0 / GetDpiX());
        }
        private int ConvertYPixelsToTwips(int pixelsY) {
            return (int)(pixelsY * 1440.0 / GetDpiY());
        }
        /// <summary>
        /// Converts position and size separately, so the result's Right and Bottom follow from the
        /// converted width and height.
        /// </summary>
        private Rectangle ConvertPixelsRectToTwips(Rectangle rc) {
            return new Rectangle(ConvertXPixelsToTwips(rc.Left),
                                ConvertYPixelsToTwips(rc.Top),
                                ConvertXPixelsToTwips(rc.Width),
                                ConvertYPixelsToTwips(rc.Height));
        }
        /// <summary>
        /// Keeps the top-left corner and shrinks width and height by the shadow distance, truncated
        /// to int, which leaves the right and bottom strips for the shadow.
        /// </summary>
        public static Rectangle RoundBtnRect(Rectangle Rect, float ShadowDistance) {
            Rectangle rc = Rect;
            rc.Width -= (int)ShadowDistance;
            rc.Height -= (int)ShadowDistance;
            return rc;
        }
        /// <summary>
        /// The shadow fills the whole button rectangle; the body drawn on top is smaller.
        /// </summary>
        public static Rectangle RoundBtnShadowRect(Rectangle Rect) {
            Rectangle rc = Rect;
            return rc;
        }
        public static GraphicsPath NewRoundBtnGraphicsPath(int Radius, int ShadowDistance, Rectangle Rect) {
            return CreateRoundedPath(RoundBtnRect(Rect, ShadowDistance), Radius, MyRectangleCorners.All);
        }
        /// <summary>
        /// Hit-tests a point against the button outline, using a region built from the path and
        /// disposed afterwards.
        /// </summary>
        public static bool IsPointInRoundBtn(GraphicsPath Path, Point pt) {
            using (Region rgn = new Region(Path)) {
                return rgn.IsVisible(pt);
            }
        }
        public void FillPath(Brush brush, GraphicsPath path) {
            LockAndThreadSave((Action)delegate () {
                m_Graphics.FillPath(brush, path);
            });
        }
        /// <summary>
        /// Draws the shadow, then the body, the optional 3-unit border and an optional centred
        /// image, all in one locked step with anti-aliasing. Exceptions are swallowed, so the
        /// smoothing and interpolation modes saved at the start are still restored.
        /// </summary>
        public void DrawRoundBtn(Rectangle Rect, Brush BackBrush, int Radius, int ShadowDistance, Color BorderColor, Image Img) {
            LockAndThreadSave((Action)delegate () {
                SmoothingMode m_SavSmoothingMode = m_Graphics.SmoothingMode;
                InterpolationMode m_SavInterpolationMode = m_Graphics.InterpolationMode;
                m_Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                m_Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                Rectangle ShadowRect = RoundBtnShadowRect(Rect);
                Rectangle NormalRect = RoundBtnRect(Rect, ShadowDistance);
                try {
                    using (GraphicsPath pthShadow = CreateRoundedPath(ShadowRect, Radius, MyRectangleCorners.All)) {
                        using (PathGradientBrush BrushShadow = new PathGradientBrush(pthShadow)) {
                            BrushShadow.WrapMode = WrapMode.Clamp;
                            // For a PathGradientBrush, position 0 is the path outline and 1 is its
                            // centre: the shadow fades from transparent at the edge to alpha 170
                            // black at fRatio, and stays that colour inward.
                            ColorBlend cb = new ColorBlend(3);
                            cb.Colors = new Color[] { Color.Transparent, Color.FromArgb(170, Color.Black), Color.FromArgb(170, Color.Black) };
                            // E.g. ShadowDistance 4 and width 100 give 0.08, so the fade spans
                            // about twice the shadow distance.
                            float fRatio = 2.0F * ShadowDistance / ShadowRect.Width;
                            cb.Positions = new float[] { 0.0f, fRatio, 1.0f };
                            BrushShadow.InterpolationColors = cb;
                            m_Graphics.FillPath(BrushShadow, pthShadow);
                        }
                        using (GraphicsPath pthNormal = CreateRoundedPath(NormalRect, Radius, MyRectangleCorners.All)) {
                            m_Graphics.FillPath(BackBrush, pthNormal);
                            if (BorderColor != Color.Empty) {
                                using (Pen pen = new Pen(BorderColor, 3)) {
                                    m_Graphics.DrawPath(pen, pthNormal);
                                }
                            }
                        }
                        if (Img != null) {
                            // Centres the image in the body at its own size; e.g. a body of
                            // (0,0,96,96) with a 32x32 image draws at (32,32).
                            m_Graphics.DrawImage(Img,
                                                    NormalRect.X + (NormalRect.Width - Img.Width) / 2,
                                                    NormalRect.Y + (NormalRect.Height - Img.Height) / 2, Img.Width, Img.Height);
                        }
                    }
                }
                catch (Exception) {

                }
                m_Graphics.SmoothingMode = m_SavSmoothingMode;
                m_Graphics.InterpolationMode = m_SavInterpolationMode;
            });
        }
        /// <summary>
        /// The solid brush lives only for the duration of the drawing call.
        /// </summary>
        public void DrawRoundBtn(Rectangle Rect, Color ColorBack, int Radius, int ShadowDistance, Color BorderColor, Image Img) {
            using (Brush BackBrush = new SolidBrush(ColorBack)) {
                DrawRoundBtn(Rect, BackBrush, Radius, ShadowDistance, BorderColor, Img);
            }
        }
        public void DrawRoundBtn(Rectangle Rect, Color LinearBrushColorTop, Color LinearBrushColorBottom,
                                        int Radius, int ShadowDistance, Image Img) {
            using (Brush BackBrush = MyDrawing.NewBrush(BrushStyle.LinearGradient_TopDown, Rect,
                                                                        LinearBrushColorTop, LinearBrushColorBottom)) {
                DrawRoundBtn(Rect, BackBrush, Radius, ShadowDistance, Color.Empty, Img);
            }
        }
        /// <summary>
        /// Sizes the button from the measured text plus Margin and centres it on CenterPoint; e.g.
        /// text 50x20 with Margin 10 at (100,100) gives rc (70,85,60,30). The text is then centred
        /// over the full rc, shadow strips included.
        /// </summary>
        public void DrawRoundBtn(Point CenterPoint, Color LinearBrushColorTop, Color LinearBrushColorBottom,
                                        int Radius, int ShadowDistance,
                                        Font f, Color Fore, string s, int Width, int Margin) {
            SizeF szf = MeasureString(s, f, Width);
            int Width_1 = (int)szf.Width + Margin;
            int Height_1 = (int)szf.Height + Margin;
            Rectangle rc = new Rectangle(
                CenterPoint.X - Width_1 / 2,
                CenterPoint.Y - Height_1 / 2,
                Width_1, Height_1);
            /* draw Rounded Button with shadow */
            DrawRoundBtn(rc, LinearBrushColorTop, LinearBrushColorBottom, Radius, ShadowDistance, null);
            using (StringFormat fmt = new StringFormat()) {
                fmt.Alignment = StringAlignment.Center;
                fmt.LineAlignment = StringAlignment.Center;
                fmt.FormatFlags = StringFormatFlags.FitBlackBox | StringFormatFlags.LineLimit;
                using (Brush br = new SolidBrush(Fore)) {
                    DrawString(s, f, br, rc, fmt);
                }
            }
        }
        /// <summary>
        /// Builds a closed outline with x+width-1 and y+height-1 as the last pixel coordinates.
        /// Each corner named in corners gets a quarter arc in a 2*radius square, and the rest meet
        /// at a right angle. Straight lines join the corners clockwise from the top left.
        /// </summary>
        private static GraphicsPath CreateRoundedPath(int x, int y, int width, int height, int radius, MyRectangleCorners corners) {
            int xw = x + width - 1;
            int yh = y + height - 1;

            int xwr = xw - radius;
            int yhr = yh - radius;
            int xr = x + radius;
            int yr = y + radius;
            int r2 = radius * 2;
            int xwr2 = xw - r2;
            int yhr2 = yh - r2;

            /* Start ArcPath */
            GraphicsPath p = new GraphicsPath();
            p.StartFigure();

            /* Top Left Corner */
            if ((int)(MyRectangleCorners.TopLeft) == ((int)corners & (int)MyRectangleCorners.TopLeft)) {
                p.AddArc(x, y, r2, r2, 180, 90);
            }
            else {
                p.AddLine(x, yr, x, y);
                p.AddLine(x, y, xr, y);
            }
            p.AddLine(xr, y, xwr, y);

            /* Top Right Corner */
            if ((int)(MyRectangleCorners.TopRight) == ((int)corners & (int)MyRectangleCorners.TopRight)) {
                // E.g. x 0, width 100, radius 10: xw 99, so the arc box starts at 79 and its
                // 20-unit square ends at 99.
                p.AddArc(xwr2, y, r2, r2, 270, 90);
            }
            else {
                p.AddLine(xwr, y, xw, y);
                p.AddLine(xw, y, xw, yr);
            }
            p.AddLine(xw, yr, xw, yhr);

            /* Bottom Right Corner */
            if ((int)(MyRectangleCorners.BottomRight) == ((int)corners & (int)MyRectangleCorners.BottomRight)) {
                p.AddArc(xwr2, yhr2, r2, r2, 0, 90);
            }
            else {
                p.AddLine(xw, yhr, xw, yh);
                p.AddLine(xw, yh, xwr, yh);
            }
            p.AddLine(xwr, yh, xr, yh);

            /* Bottom Left Corner */
            if ((int)(MyRectangleCorners.BottomLeft) == ((int)corners & (int)MyRectangleCorners.BottomLeft)) {
                p.AddArc(x, yhr2, r2, r2, 90, 90);
            }
            else {
                p.AddLine(xr, yh, x, yh);
                p.AddLine(x, yh, x, yhr);
            }
            p.AddLine(x, yhr, x, yr);

            // Closing the figure adds the last side back to the start of the top-left corner.
            p.CloseFigure();
            return p;
        }
        private static GraphicsPath CreateRoundedPath(Rectangle Rect, int Radius, MyRectangleCorners Corners) {
            return CreateRoundedPath(Rect.Left, Rect.Top, Rect.Width, Rect.Height, Radius, Corners);
        }
    }
}
