/*
 * Carries a tree node and its edited label, with flags a handler can set. p_Processed starts true
 * and p_Cancel false, so an instance no handler touches reads as handled and not cancelled.
 */
using System.Windows.Forms;

namespace KeyMagic.UserControls
{
    public class MyTreeNodeEditArgs
    {
        public MyTreeNodeEditArgs(TreeNode Node, string Label)
        {
            p_Node      = Node;
            p_Label     = Label;
            p_Processed = true;
            p_Cancel    = false;
        }

        public TreeNode p_Node      { get; private set; }
        public string   p_Label     { get; set; }
        public bool     p_Processed { get; set; }
        public bool     p_Cancel    { get; set; }
    }
}
