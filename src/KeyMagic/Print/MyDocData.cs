/*
 * Base class for a document's print data, linked to a MyDocDataPool, that tracks the page being
 * printed and the total page count. Subclasses supply the record list for each table type, data
 * initialisation and the load check. Base helpers measure the widest cell of a field across those
 * records. They also fill field placeholders from the first record of the document's main table.
 */
using System;
using System.Drawing;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Print
{
    public abstract class MyDocData
    {
        #region Members

        public MyDocDataPool p_DocDataPool { get; private set; }
        public int p_PagePrinting { get; set; }
        public int p_TotalPages { get; set; }

        /// <summary>
        /// Both 0, the starting value, and 1 count as the first page.
        /// </summary>
        public bool p_IsFirstPage
        {
            get { return p_PagePrinting <= 1; }
        }

        #endregion

        #region Constructor

        public MyDocData(MyDocDataPool DocDataPool)
        {
            p_DocDataPool = DocDataPool;
            p_PagePrinting = 0;
            p_TotalPages = 0;
        }

        #endregion

        #region Overridables

        public abstract MyTblRecList GetTblRecList(DocuObjTblType TblType);
        public abstract void InitData(DocDataInitFlag flag);
        public abstract bool IsLoadRequired(MyPrintDoc Doc);

        /// <summary>
        /// The result is the widest cell over every record, each measured by GetCellWidth with its
        /// padding. It is 0 when the list is missing or empty.
        /// </summary>
        public virtual int GetMaxFldWidth(MyGraphics g, DocuObjTblType TblType, bool IsSubTbl, Font f, MyFldMain Fld, MyCult Cult, ArtInfoStrFormat ArtForm)
        {
            int W = 0;
            MyTblRecList TblRecList = GetTblRecList(TblType);
            if (TblRecList != null)
                foreach (MyTblRec Rec in TblRecList.p_List)
                    W = (int)Math.Max(W, GetCellWidth(g, f, Rec.p_Rec.GetCellInfo(Fld, Cult, ArtForm), false, false));
            return W;
        }

        /// <summary>
        /// By default every document is printed and every document object is drawn.
        /// </summary>
        public virtual bool PrintThisDocu(MyDocDataList DocDataList)
        {
            return true;
        }

        public virtual bool CanPrintDocuObj(DocuObjDrawMode Mode, IMyDocuObj DocuObj)
        {
            return true;
        }

        /// <summary>
        /// Only Fld_L placeholders get field text, taken from the first record of the document's
        /// main table. The result is empty when the field, the list or its records are missing, and
        /// "?" for every other placeholder class.
        /// </summary>
        public virtual string FormatPlaceHolder(MyPrintDoc Doc, DocuObjDrawMode Mode, MyPrintObj PrintObj, PlaceHolder ph)
        {
            if (MyPlaceHolderInfo.GetClass(ph) == PlaceHolderClass.Fld_L)
            {
                MyFldMain Fld = MyPlaceHolderInfo.TryGetFldMain(ph);
                if (Fld != null)
                {
                    MyTblRecList TblRecList = GetTblRecList(MyCont_Docu.DocuType2MainTblType(Doc.p_Docu.p_Type));
                    if (TblRecList != null && TblRecList.p_List.Count > 0)
                        return TblRecList.p_List[0].p_Rec.GetCellInfo(Fld, Doc.p_TempCult.p_Cult, ArtInfoStrFormat.Disp_Art_With_Options).m_Text1;
                }
                return string.Empty;
            }
            return "?";
        }

        #endregion

        #region Helpers

        /// <summary>
        /// A null cell measures 0 with no padding. Dual cells take twice the wider of the two
        /// texts. Example: texts 40 and 55 wide give 2*55+10 = 120.
        /// </summary>
        public static float GetCellWidth(MyGraphics g, Font f, MyCellInfo CellInfo, bool IsMxCylSideB, bool IsMatrix)
        {
            if (CellInfo == null)
                return 0;
            float W = string.IsNullOrEmpty(CellInfo.m_Text1) ? 0 : g.MeasureString(CellInfo.m_Text1, f).Width;
            if (CellInfo.p_Dual || CellInfo.p_Dual_Possible)
            {
                float W2 = string.IsNullOrEmpty(CellInfo.m_Text2) ? 0 : g.MeasureString(CellInfo.m_Text2, f).Width;
                W = 2 * Math.Max(W, W2);
            }
            return W + 10;
        }

        #endregion
    }
}
