/*
 * Horizontal scroll bar: a MyScrollBase created with the HorScroll style.
 */
namespace CommonControls
{
    public class MyHScroll : MyScrollBase
    {
        public MyHScroll()
            : base(ScrollCtrlStyle.HorScroll)
        {
        }
    }
}
