/*
 * Owner-drawn progress bar whose range, value and caption can be set from any thread. Each setter
 * stores its value under a lock and asks for a repaint, which is marshalled to the UI thread with
 * BeginInvoke when needed. OnPaint copies the values under the same lock and fills the background.
 * It then draws a bar whose width is proportional to the value within the range, adds a border for
 * the dialog styles and centres the caption over the whole control. The constructor takes colours
 * and font from MyAppearance.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using CommonClasses;

namespace CommonControls
{
    public class MyProgressBar : Control
    {
        /// <summary>
        /// Guards the four value fields shared by setter threads and the paint thread.
        /// </summary>
        private readonly object m_Lock = new object();
        private int m_MinValue;
        private int m_MaxValue = 100;
        private int m_Value;
        private string m_DisplayText = string.Empty;
        private ProgBarStyle m_Style = ProgBarStyle.ToolStrip_Color_Gradient;

        public MyProgressBar()
        {
            // All drawing happens in OnPaint and is repeated on resize. Clearing Selectable keeps
            // the control from taking focus.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.Selectable, false);
            // Gradient1 starts as the background colour and Gradient2 as the bar colour, so the
            // gradient blends from background to bar.
            p_Color_Gradient1 = MyAppearance.GetColor(ColorID.ProgBar_Back);
            p_Color_Gradient2 = MyAppearance.GetColor(ColorID.ProgBar_BackBar);
            p_Color_Bar = MyAppearance.GetColor(ColorID.ProgBar_BackBar);
            p_Color_BackGrnd = MyAppearance.GetColor(ColorID.ProgBar_Back);
            Font = MyAppearance.Font_ProgressBarBold;
            Size = new Size(100, 20);
        }

        #region Properties

        /// <summary>
        /// m_Style is read in OnPaint without the lock.
        /// </summary>
        public ProgBarStyle p_Style
        {
            get { return m_Style; }
            set
            {
                m_Style = value;
                _Invalidate();
            }
        }

        /// <summary>
        /// The colour properties do not invalidate. A change shows at the next repaint.
        /// </summary>
        public Color p_Color_Gradient1 { get; set; }

        public Color p_Color_Gradient2 { get; set; }

        public Color p_Color_Bar { get; set; }

        public Color p_Color_BackGrnd { get; set; }

        /// <summary>
        /// Toggles OptimizedDoubleBuffer directly in the control styles. The constructor does not
        /// set it.
        /// </summary>
        public bool p_UseDoubleBuffer
        {
            get { return GetStyle(ControlStyles.OptimizedDoubleBuffer); }
            set { SetStyle(ControlStyles.OptimizedDoubleBuffer, value); }
        }

        /// <summary>
        /// No check keeps Min below Max or Value inside the range. OnPaint clamps instead.
        /// </summary>
        public int MinValue
        {
            get { lock (m_Lock) return m_MinValue; }
            set
            {
                lock (m_Lock) m_MinValue = value;
                _Invalidate();
            }
        }

        public int MaxValue
        {
            get { lock (m_Lock) return m_MaxValue; }
            set
            {
                lock (m_Lock) m_MaxValue = value;
                _Invalidate();
            }
        }

        public int Value
        {
            get { lock (m_Lock) return m_Value; }
            set
            {
                lock (m_Lock) m_Value = value;
                _Invalidate();
            }
        }

        public string DisplayText
        {
            get { lock (m_Lock) return m_DisplayText; }
            set
            {
                // Null is stored as empty, so painting skips the caption.
                lock (m_Lock) m_DisplayText = value ?? string.Empty;
                _Invalidate();
            }
        }

        public string NewDisplayText
        {
            get { return DisplayText; }
            set { DisplayText = value; }
        }

        #endregion

        /// <summary>
        /// Without a live handle neither Invalidate nor BeginInvoke can run, so the request is
        /// dropped. The stored values still show at the first paint. BeginInvoke does not block, so
        /// a worker thread setting Value does not wait for the UI.
        /// </summary>
        private void _Invalidate()
        {
            if (IsDisposed || !IsHandleCreated)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(new Action(Invalidate));
            }
            else
            {
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle rc = ClientRectangle;
            int min, max, value;
            string text;
            // Taking one snapshot stops a concurrent setter from mixing old and new values within
            // a single paint.
            lock (m_Lock)
            {
                min = m_MinValue;
                max = m_MaxValue;
                value = m_Value;
                text = m_DisplayText;
            }

            g.FillRectangle(p_Color_BackGrnd, rc);

            // A range of at least 1 avoids division by zero when max is not above min. The long
            // product avoids overflow. Example: width 200, range 0 to 100, value 30 gives 60 px.
            // Value 150 is clamped to 200 px, and value -5 gives no bar.
            int range = Math.Max(1, max - min);
            int w = (int)((long)rc.Width * Math.Max(0, Math.Min(value - min, range)) / range);
            Rectangle rcBar = new Rectangle(rc.Left, rc.Top, w, rc.Height);
            if (rcBar.Width > 0 && rcBar.Height > 0)
            {
                switch (m_Style)
                {
                    case ProgBarStyle.ToolStrip_Color_Gradient:
                    case ProgBarStyle.Panel:
                        // The brush spans the whole client rectangle, not just the bar. Colours
                        // therefore depend on position, and a short bar shows only the starting
                        // colour.
                        using (Brush b = new LinearGradientBrush(rc, p_Color_Gradient1, p_Color_Gradient2, LinearGradientMode.Horizontal))
                        {
                            g.FillRectangle(b, rcBar);
                        }
                        break;
                    default:
                        g.FillRectangle(p_Color_Bar, rcBar);
                        break;
                }
            }

            if (m_Style == ProgBarStyle.Dialog_Small || m_Style == ProgBarStyle.Dialog_Big)
            {
                // The rectangle is shrunk by one pixel because DrawRectangle covers width plus one
                // pixel.
                g.DrawRectangle(MyAppearance.GetColor(ColorID.ProgBar_Border), new Rectangle(0, 0, rc.Width - 1, rc.Height - 1));
            }

            if (!string.IsNullOrEmpty(text))
            {
                // The caption is centred over the full control, shortened with an ellipsis when
                // too long, and shown with '&' taken literally.
                TextRenderer.DrawText(g, text, Font, rc, MyAppearance.GetColor(ColorID.WaitCtrl_Fore_Title), TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.EndEllipsis);
            }
        }
    }
}
