/*
 * Status strip drawn by MyRenderer without a sizing grip. It keeps a ToolStripAppearance value,
 * starting at Normal, and Appearance_Swap stores a new value and repaints at once.
 */
using System.Windows.Forms;

namespace CommonControls
{
    public class MyStatusStrip : System.Windows.Forms.StatusStrip
    {
        private ToolStripAppearance m_Appearance;
        public MyStatusStrip()
            : base()
        {
            m_Appearance = ToolStripAppearance.Normal;
            SizingGrip = false;
            Renderer = new MyRenderer();
        }
        public ToolStripAppearance GetAppearance()
        {
            return m_Appearance;
        }
        public void Appearance_Swap(ToolStripAppearance New)
        {
            m_Appearance = New;
            this.Refresh();
        }
    }
}
