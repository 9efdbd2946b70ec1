/*
 * Scroll control from MyScrollBase, fixed to the vertical style.
 */
namespace CommonControls
{
    public class MyVScroll : MyScrollBase
    {
        public MyVScroll()
            : base(ScrollCtrlStyle.VerScroll)
        {
        }
    }
}
