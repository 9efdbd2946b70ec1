/*
 * Wraps one document object for printing, tying it to its print document and choosing a metrics
 * object from the document object's class.
 */
using KeyMagic.Sources;

namespace KeyMagic.Print
{
    public class MyPrintObj
    {
        #region Members

        public MyPrintDoc p_Doc { get; private set; }
        public IMyDocuObj p_DocuObj { get; private set; }
        public IMyPrintObjMetrics p_Metrics { get; private set; }

        #endregion

        #region Constructor

        public MyPrintObj(MyPrintDoc Doc, IMyDocuObj DocuObj)
        {
            // Both properties are assigned before the metrics are built, so they are already set
            // when this object is handed to a metrics constructor.
            p_Doc = Doc;
            p_DocuObj = DocuObj;
            switch (DocuObj.p_Class)
            {
                case DocuObjClass.Table:
                    p_Metrics = new PrintObjMetrics_Table(this);
                    break;
                case DocuObjClass.Matrix:
                    p_Metrics = new PrintObjMetrics_Matrix(this);
                    break;
                case DocuObjClass.Struct:
                    p_Metrics = new PrintObjMetrics_Struct(this);
                    break;
                // Any class other than Table, Matrix or Struct gets header-or-footer metrics.
                default:
                    p_Metrics = new PrintObjMetrics_HeaderOrFooter(this);
                    break;
            }
        }

        #endregion
    }
}
