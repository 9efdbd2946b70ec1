/*
 * Hosts a MyProgressBar in a tool strip with auto-sizing off, so the size set on the item is kept.
 */
using System.Windows.Forms;

namespace CommonControls
{
    public class MyNewToolStripProgressBar : ToolStripControlHost
    {
        public MyNewToolStripProgressBar()
            : base(new MyProgressBar())
        {
            AutoSize = false;
        }

        public MyProgressBar ProgressBar
        {
            get { return (MyProgressBar)Control; }
        }
    }
}
