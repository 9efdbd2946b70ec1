/*
 * Context menu strip that takes its background color, text color and font from the shared
 * appearance settings and shows the image margin.
 */
using System.Windows.Forms;
using CommonClasses;

namespace KeyMagic.UserControls
{
    public class MyContextMenuStrip : ContextMenuStrip
    {
        public MyContextMenuStrip()
        {
            BackColor = MyAppearance.GetColor(ColorID.Menu_Back);
            ForeColor = MyAppearance.GetColor(ColorID.Menu_Fore_Text);
            Font      = MyAppearance.Font_Menu;
            ShowImageMargin = true;
        }
    }
}
