/*
 * Print document for structure output, with separate header and footer areas for the first page
 * and for later pages. CalcItemBorders measures those areas and sets the printable middle region
 * between header and footer. LoadData makes at most one MyDocStructData, using the lock system
 * that MyPrintDocMatrix.GetLockSys resolves.
 */
using System;
using System.Drawing;
using CommonClasses;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using KeyMagic.Threading;

namespace KeyMagic.Print
{
    public class MyPrintDocStruct : MyPrintDoc
    {
        #region Constructor

        public MyPrintDocStruct(MyCont_Docu Docu, PrintMode Mode)
            : base(Docu, Mode)
        {
        }

        #endregion

        #region Page design

        public override void CalcItemBorders(MyGraphics g, MyDocData DocData)
        {
            RectangleF HeaderFirst = CalcBoundingRect(g, DocData, DocuObjPos.Header_First);
            RectangleF FooterFirst = CalcBoundingRect(g, DocData, DocuObjPos.Footer_First);
            RectangleF HeaderOther = CalcBoundingRect(g, DocData, DocuObjPos.Header_Other);
            RectangleF FooterOther = CalcBoundingRect(g, DocData, DocuObjPos.Footer_Other);

            // The middle area runs from the header's bottom to the footer's top, clamped at zero
            // height. A header ending at 300 and a footer starting at 2700 leave a height of 2400;
            // overlapping areas give 0. X and width come from the header rectangle.
            p_MiddleBordersFirst = new RectangleF(HeaderFirst.X, HeaderFirst.Bottom, HeaderFirst.Width, Math.Max(FooterFirst.Top - HeaderFirst.Bottom, 0));
            p_MiddleBordersOther = new RectangleF(HeaderOther.X, HeaderOther.Bottom, HeaderOther.Width, Math.Max(FooterOther.Top - HeaderOther.Bottom, 0));

            p_PrintDocObj[DocuObjPos.Struct].ForEach(i => i.p_Metrics.CalcBorders(g, DocData));
        }

        public override DocuObjPos LayID2Position(LayoutID LayID)
        {
            switch (LayID)
            {
                case LayoutID.Docu_Struct_Header_First: return DocuObjPos.Header_First;
                case LayoutID.Docu_Struct_Header_Other: return DocuObjPos.Header_Other;
                case LayoutID.Docu_Struct_Footer_First: return DocuObjPos.Footer_First;
                case LayoutID.Docu_Struct_Footer_Other: return DocuObjPos.Footer_Other;
                default: throw new Exception();
            }
        }

        /// <summary>
        /// First-page headers and footers print only on the first page and the others only on later
        /// pages. The structure prints on every page.
        /// </summary>
        public override bool PrintObjOnThisPage(DocuObjPos Pos, bool IsFirstPage)
        {
            switch (Pos)
            {
                case DocuObjPos.Header_First:
                case DocuObjPos.Footer_First:
                    return IsFirstPage;
                case DocuObjPos.Header_Other:
                case DocuObjPos.Footer_Other:
                    return !IsFirstPage;
                case DocuObjPos.Struct:
                    return true;
                default:
                    return false;
            }
        }

        #endregion

        #region Load data

        public override MyDocDataList LoadData(MyForm_Worker Worker)
        {
            MyDocDataList DocDataList = new MyDocDataList(p_Docu.p_Type);
            if (MyForm_Worker.IsCancellationPending(Worker))
                return null;
            // In print mode nothing is added without a resolved lock system, so the list stays
            // empty. Other modes always get one item with no lock system.
            if (p_Mode == PrintMode.Print)
            {
                MyRecMain_LockSys LockSys = MyPrintDocMatrix.GetLockSys(p_DocDataPool);
                if (LockSys != null)
                    DocDataList.Add(new MyDocStructData(p_DocDataPool, LockSys));
            }
            else
                DocDataList.Add(new MyDocStructData(p_DocDataPool, null));
            return DocDataList;
        }

        #endregion
    }
}
