/*
 * Bundles the layout, tool strip and layout handler a user control is built from. The tree node
 * text and small image are read from the layout on every access, so they follow later changes to
 * it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace KeyMagic.UserControls
{
    public class MyUserCtrlInitData
    {
        public MyUserCtrlInitData(MyLayout Lay, ToolStrip Strip, MyLayoutHandler LayHandler)
        {
            p_Lay        = Lay;
            p_Strip      = Strip;
            p_LayHandler = LayHandler;
        }

        public MyLayout         p_Lay           { get; private set; }
        public ToolStrip        p_Strip         { get; private set; }
        public MyLayoutHandler  p_LayHandler    { get; private set; }

        public string           p_TreeNodeText  { get { return p_Lay.p_Text; } }
        public Image            p_ImgSmall      { get { return p_Lay.p_Img; } }
    }
}
