/*
 * Table layout panel with double buffering switched on to cut flicker.
 */
using System.Windows.Forms;

namespace CommonControls
{
    public class MyTableLayoutPanel : TableLayoutPanel
    {
        public MyTableLayoutPanel()
        {
            DoubleBuffered = true;
        }
    }
}
