/*
 * Double-buffered split container that paints its splitter in an appearance colour after the base
 * paint. p_InterceptTabKey is the inverse of TabStop.
 */
using System.Windows.Forms;
using CommonClasses;

namespace CommonControls
{
    public class MySplitContainer : SplitContainer
    {
        public MySplitContainer()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
        }

        public bool p_InterceptTabKey
        {
            get { return !TabStop; }
            set { TabStop = !value; }
        }

        public void RefreshSplitter()
        {
            Invalidate(SplitterRectangle);
            // Update paints the invalidated splitter immediately instead of waiting for the
            // message queue.
            Update();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.FillRectangle(MyAppearance.GetColor(ColorID.Splitter_Back), SplitterRectangle);
        }
    }
}
