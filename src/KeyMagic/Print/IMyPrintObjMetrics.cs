/*
 * Declares the two calls every printable object provides: one that computes its borders and one
 * that draws or only measures it, depending on a DocuObjDrawMode.
 */
namespace KeyMagic.Print
{
    using Sources;

    public interface IMyPrintObjMetrics
    {
        void CalcBorders(MyGraphics g, MyDocData DocData);
        bool Draw(MyGraphics g, MyDocData DocData, DocuObjDrawMode Mode);
    }
}
