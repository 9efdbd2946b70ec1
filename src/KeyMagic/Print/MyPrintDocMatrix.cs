/*
 * Print document for matrix output. The page has no header or footer areas, only the matrix
 * objects and the matrix header. LoadData resolves the lock system from the pool's selected
 * records and wraps it in one MyDocMatrixData. Border calculation then lets each matrix and
 * matrix-header object measure itself against that data.
 */
using System;
using System.Drawing;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using KeyMagic.Threading;

namespace KeyMagic.Print
{
    public class MyPrintDocMatrix : MyPrintDoc
    {
        #region Constructor

        public MyPrintDocMatrix(MyCont_Docu Docu, PrintMode Mode)
            : base(Docu, Mode)
        {
        }

        #endregion

        #region Page design

        public override void CalcItemBorders(MyGraphics g, MyDocData DocData)
        {
            // Both middle areas are the full page borders, since there are no headers or footers.
            p_MiddleBordersFirst = p_Borders;
            p_MiddleBordersOther = p_Borders;
            p_PrintDocObj[DocuObjPos.Matrix].ForEach(i => i.p_Metrics.CalcBorders(g, DocData));
            p_PrintDocObj[DocuObjPos.Header_Matrix].ForEach(i => i.p_Metrics.CalcBorders(g, DocData));
        }

        public override DocuObjPos LayID2Position(LayoutID LayID)
        {
            switch (LayID)
            {
                case LayoutID.Docu_Matrix_Header: return DocuObjPos.Header_Matrix;
                case LayoutID.Docu_Matrix_KeyTbl:
                case LayoutID.Docu_Matrix_CylTbl:
                case LayoutID.Docu_Matrix_Options: return DocuObjPos.Matrix;
                // Only the matrix layout IDs are valid here; any other ID throws.
                default: throw new Exception();
            }
        }

        public override bool PrintObjOnThisPage(DocuObjPos Pos, bool IsFirstPage)
        {
            switch (Pos)
            {
                case DocuObjPos.Matrix:
                case DocuObjPos.Header_Matrix:
                    return true;
                default:
                    return false;
            }
        }

        #endregion

        #region Load data

        public static MyRecMain_LockSys GetLockSys(MyDocDataPool DocDataPool)
        {
            // Only the first selected record is looked at. A lock system, an order, or a key,
            // cylinder or suiting record is mapped to its lock system. Anything else gives null.
            if (DocDataPool.p_Recs == null || DocDataPool.p_Recs.Count == 0)
                return null;
            MyGridRowBase Rec = DocDataPool.p_Recs[0];
            if (Rec is MyRecMain_LockSys LockSys)
                return LockSys;
            if (Rec is MyRecMain_Order Order)
            {
                MyLockSys_Cache.Get_OrderInfo(Order, out MyRecMain_LockSys OrderLockSys, out _, out _);
                return OrderLockSys;
            }
            if (Rec is IMyRecMain_KeyOrCylOrSuiting KeyOrCylOrSuiting)
                return KeyOrCylOrSuiting.GetForeignRec_LockSys();
            if (Rec is IMyRecMain_KeyOrCylOrJourKeyOrCyl KeyOrCyl)
                return KeyOrCyl.GetForeignRec_LockSys();
            return null;
        }

        public override MyDocDataList LoadData(MyForm_Worker Worker)
        {
            MyDocDataList DocDataList = new MyDocDataList(p_Docu.p_Type);
            // Cancellation returns null instead of a list, and MyDocDataPool.Load turns that into
            // an empty list that is not cached.
            if (MyForm_Worker.IsCancellationPending(Worker))
                return null;
            // Outside print mode no lock system is resolved, so the matrix data is built without
            // loading.
            MyRecMain_LockSys LockSys = p_Mode == PrintMode.Print ? GetLockSys(p_DocDataPool) : null;
            if (MyForm_Worker.IsCancellationPending(Worker))
                return null;
            DocDataList.Add(new MyDocMatrixData(p_DocDataPool, LockSys, Worker));
            return DocDataList;
        }

        #endregion
    }
}
