/*
 * Subclasses MyUserCtrlInstanceData, adding nothing beyond a constructor that calls base.
 */
using KeyMagic.UserControls;


namespace KeyMagic.Sources.Printing
{
    class MyDocuMatrixTblData : MyUserCtrlInstanceData
    {
        public MyDocuMatrixTblData():base() { }
    }
}
