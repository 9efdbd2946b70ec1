using KeyMagic.UserControls;
using KeyMagic.Forms;
using KeyMagic.Help;

using Service;

namespace KeyMagic.Sources.Printing
{
    class MyDocuMatrixTblData : MyUserCtrlInstanceData
    {
        public MyDocuMatrixTblData():base() { }
    }
}
