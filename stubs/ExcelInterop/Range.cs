// Stands in for Excel's interop (Microsoft.Office.Interop.Excel): a block of cells, with Value2 as Excel gives it.
using System;

namespace Microsoft.Office.Interop.Excel
{
    public class Range
    {
        private readonly Worksheet m_Sheet;
        private readonly int m_Row;
        private readonly int m_Col;
        private readonly int m_RowCount;
        private readonly int m_ColCount;

        internal Range(Worksheet Sheet, int Row, int Col, int RowCount, int ColCount)
        {
            m_Sheet = Sheet;
            m_Row = Row;
            m_Col = Col;
            m_RowCount = RowCount;
            m_ColCount = ColCount;
        }

        /// <summary>
        /// An omitted size (Type.Missing) throws in Convert.ToInt32 here, whereas Excel keeps the
        /// range's current size for it.
        /// </summary>
        public Range get_Resize(object RowSize, object ColumnSize)
        {
            return new Range(m_Sheet, m_Row, m_Col, Convert.ToInt32(RowSize), Convert.ToInt32(ColumnSize));
        }

        public object Value2
        {
            get
            {
                if (m_RowCount <= 1 && m_ColCount <= 1)
                {
                    return m_Sheet.GetCell(m_Row, m_Col);
                }
                object[,] Values = (object[,])Array.CreateInstance(typeof(object), new int[] { m_RowCount, m_ColCount }, new int[] { 1, 1 });
                for (int Row = 0; Row < m_RowCount; Row++)
                {
                    for (int Col = 0; Col < m_ColCount; Col++)
                    {
                        Values[Row + 1, Col + 1] = m_Sheet.GetCell(m_Row + Row, m_Col + Col);
                    }
                }
                return Values;
            }
            set
            {
                if (value is Array Values && Values.Rank == 2)
                {
                    int RowBase = Values.GetLowerBound(0);
                    int ColBase = Values.GetLowerBound(1);
                    // An array smaller than the range leaves the extra cells untouched here, while
                    // Excel fills them with #N/A.
                    for (int Row = 0; Row < Math.Min(m_RowCount, Values.GetLength(0)); Row++)
                    {
                        for (int Col = 0; Col < Math.Min(m_ColCount, Values.GetLength(1)); Col++)
                        {
                            m_Sheet.SetCell(m_Row + Row, m_Col + Col, Values.GetValue(RowBase + Row, ColBase + Col));
                        }
                    }
                    return;
                }
                for (int Row = 0; Row < m_RowCount; Row++)
                {
                    for (int Col = 0; Col < m_ColCount; Col++)
                    {
                        m_Sheet.SetCell(m_Row + Row, m_Col + Col, value);
                    }
                }
            }
        }
    }
}
