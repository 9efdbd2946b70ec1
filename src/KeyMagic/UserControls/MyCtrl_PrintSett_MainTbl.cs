/*
 * Restricts the table-selection settings control to a document's main table: with no table list,
 * the table panel stays hidden and no table reordering happens, and the main table is loaded
 * directly.
 */
using CommonControls;
using KeyMagic.Print;
using KeyMagic.Sources;

namespace KeyMagic.UserControls
{
    public class MyCtrl_PrintSett_MainTbl : MyCtrl_PrintSett_SelTbl
    {
        public MyCtrl_PrintSett_MainTbl(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        protected override MyGridData GetTblGridData(MyPrintDoc Doc)
        {
            return null;
        }

        protected override IMyDocuTbl GetFirstTbl(MyPrintDoc Doc)
        {
            return Doc.p_Docu.p_DocuTbl_Main;
        }
    }
}
