/*
 * Shows one documentation table entry as a grid row with a table column and an active column.
 */
using CommonClasses;
using CommonControls;

namespace KeyMagic.Sources.DataBase
{
    public class MyGridRow_DocuTbl : MyGridRowBase
    {
        public IMyDocuTbl p_DocuTbl { get; private set; }

        public MyGridRow_DocuTbl(IMyDocuTbl DocuTbl)
            : base(DocuTbl)
        {
            p_DocuTbl = DocuTbl;
        }

        public MyTblMain_Module p_Tbl
        {
            // The table is derived from the entry's type on each read and is not stored.
            get { return MyCont_Docu.TblType2Tbl(p_DocuTbl.p_Type); }
        }

        public override MyCellInfo GetCellInfo(object o, params object[] p)
        {
            MyFldMain Col = MyCellInfo.Extract<MyFldMain>(o);
            if (Col == null)
                return MyCellInfo.Empty;

            switch (Col.p_FldID)
            {
                case FldID_Main.NoTbl_Tbl:
                    // If p_Tbl is null, the cell shows the text without an image.
                    return new MyCellInfo(MyCont_Docu.TblType2Text(p_DocuTbl.p_Type), p_Tbl != null ? p_Tbl.p_Img : null);
                case FldID_Main.NoTbl_DocuActive:
                    // Active entries show the localized Yes; inactive ones get an empty cell.
                    return new MyCellInfo(p_DocuTbl.p_Active ? MyCult.GetStr(StrID.Yes) : string.Empty);
                default:
                    return MyCellInfo.Empty;
            }
        }
    }
}
