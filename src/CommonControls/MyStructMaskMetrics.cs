/*
 * Holds four integer column widths as public mutable fields.
 */
namespace CommonControls
{
    public class MyStructMaskMetrics
    {
        public int colWidth1;
        public int colWidth2;
        public int colWidth3;
        public int colWidth4;
    }
}
