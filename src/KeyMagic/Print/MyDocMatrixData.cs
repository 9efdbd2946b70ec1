/*
 * Holds the matrix data of one lock system and pages it out as blocks of rows and columns. The
 * constructor loads the matrix when a lock system is given. GetRecs picks the record collection
 * for a matrix data type and can narrow it to the pool's selected records. GetNextPageRecs keeps
 * the row and column offsets between calls, and InitData flags a restart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using KeyMagic.Threading;

namespace KeyMagic.Print
{
    public class MyDocMatrixData : MyDocData
    {
        #region Members

        /// <summary>
        /// Set when lines per row must be recomputed. InitData sets it for the TotalPages or
        /// MxLinePerRow flags.
        /// </summary>
        public bool m_InitLinePerRow;
        /// <summary>
        /// When set, the next GetNextPageRecs call starts again at row 0 and column 0, and clears
        /// the flag.
        /// </summary>
        public bool m_InitNextPageRecs;
        public MyRecMain_LockSys m_LockSys;
        int m_RowStart;
        int m_ColStart;

        public MyMatrixData p_MxData { get; private set; }

        #endregion

        #region Constructor

        public MyDocMatrixData(MyDocDataPool DocDataPool, MyRecMain_LockSys LockSys, MyForm_Worker Worker)
            : base(DocDataPool)
        {
            m_LockSys = LockSys;
            m_InitLinePerRow = true;
            m_InitNextPageRecs = true;
            p_MxData = new MyMatrixData(LockSys);
            // Without a lock system the matrix data is created but never loaded.
            if (LockSys != null)
                p_MxData.Load(new MyMxLoadInfo(MxLoadDataType.LockSys, new MyList<MyGridRowBase>(LockSys)), Worker);
        }

        #endregion

        #region MyDocData

        public override MyTblRecList GetTblRecList(DocuObjTblType TblType)
        {
            return null;
        }

        public override void InitData(DocDataInitFlag flag)
        {
            if ((flag & (DocDataInitFlag.TotalPages | DocDataInitFlag.MxLinePerRow)) != DocDataInitFlag.None)
                m_InitLinePerRow = true;
            if ((flag & DocDataInitFlag.MxNextPageRecs) == DocDataInitFlag.MxNextPageRecs)
                m_InitNextPageRecs = true;
        }

        public override bool IsLoadRequired(MyPrintDoc Doc)
        {
            return false;
        }

        #endregion

        #region Pages

        public MyList<IMyMatrixRec> GetRecs(MxDataType Type, DocuObjMatrixRange Range)
        {
            IEnumerable<IMyMatrixRec> Recs;
            switch (Type)
            {
                case MxDataType.KeySuiting: Recs = p_MxData.p_Dict_KeySuiting.Values; break;
                case MxDataType.KeySuitingWithoutTrueE: Recs = p_MxData.p_Dict_KeySuitingWithoutTrueE.Values; break;
                case MxDataType.KeySuitingRot: Recs = p_MxData.p_Dict_KeySuitingRot.Values; break;
                case MxDataType.CylSuiting: Recs = p_MxData.p_Dict_CylSuiting.Values; break;
                case MxDataType.CylSuitingRot: Recs = p_MxData.p_Dict_CylSuitingRot.Values; break;
                case MxDataType.Key: Recs = p_MxData.p_Dict_Key.Values; break;
                case MxDataType.KeyWithoutTrueE: Recs = p_MxData.p_Dict_KeyWithoutTrueE.Values; break;
                case MxDataType.KeyPacked: Recs = p_MxData.p_Dict_KeyPacked.Values; break;
                case MxDataType.KeyPackedWithoutTrueE: Recs = p_MxData.p_Dict_KeyPackedWithoutTrueE.Values; break;
                case MxDataType.Cyl: Recs = p_MxData.p_List_Cyl; break;
                case MxDataType.CylPacked: Recs = p_MxData.p_List_CylPacked; break;
                default: Recs = Enumerable.Empty<IMyMatrixRec>(); break;
            }
            // OnlyAffected keeps only the records that are among the pool's selected records. If
            // nothing is selected or nothing matches, the full collection is returned rather than
            // an empty one.
            if (Range == DocuObjMatrixRange.OnlyAffected && p_DocDataPool.p_Recs != null && p_DocDataPool.p_Recs.Count > 0)
            {
                HashSet<MyGridRowBase> Affected = new HashSet<MyGridRowBase>(p_DocDataPool.p_Recs);
                MyList<IMyMatrixRec> Filtered = new MyList<IMyMatrixRec>(Recs.Where(r => Affected.Contains(r as MyGridRowBase)));
                if (Filtered.Count > 0)
                    return Filtered;
            }
            return new MyList<IMyMatrixRec>(Recs);
        }

        public bool GetNextPageRecs(MxDataType RowType, int RowCount, DocuObjMatrixRange RowRange,
                                    MxDataType ColType, int ColCount, DocuObjMatrixRange ColRange,
                                    out MyList<IMyMatrixRec> Rows, out MyList<IMyMatrixRec> Cols)
        {
            if (m_InitNextPageRecs)
            {
                m_RowStart = 0;
                m_ColStart = 0;
                m_InitNextPageRecs = false;
            }
            MyList<IMyMatrixRec> AllRows = GetRecs(RowType, RowRange);
            MyList<IMyMatrixRec> AllCols = GetRecs(ColType, ColRange);
            // Counts below 1 are raised to 1, so each page moves forward by at least one row or
            // column.
            RowCount = Math.Max(RowCount, 1);
            ColCount = Math.Max(ColCount, 1);

            // The page is cut at the current offsets before they are moved on below.
            Rows = new MyList<IMyMatrixRec>(AllRows.Skip(m_RowStart).Take(RowCount));
            Cols = new MyList<IMyMatrixRec>(AllCols.Skip(m_ColStart).Take(ColCount));

            // Columns advance fastest. With 5 rows, 7 columns and pages of 2 rows by 3 columns,
            // rows 0-1 get columns 0-2, 3-5, then 6. The column offset then resets and rows 2-3
            // begin. The int.MaxValue test comes first, so the sum is not evaluated for that
            // count.
            if (ColCount == int.MaxValue || m_ColStart + ColCount >= AllCols.Count)
            {
                m_ColStart = 0;
                // An unbounded row count jumps past the last row and ends paging.
                if (RowCount == int.MaxValue)
                    m_RowStart = AllRows.Count;
                else
                    m_RowStart += RowCount;
            }
            else
                m_ColStart += ColCount;
            // True means another page remains. In the example, the page for row 4 leaves the row
            // offset at 6, so it returns false.
            return m_RowStart < AllRows.Count;
        }

        #endregion
    }
}
