// Stands in for Excel's interop (Microsoft.Office.Interop.Excel): the cells of a sheet, kept in memory.
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
    public class Worksheet
    {
        private readonly Dictionary<long, object> m_Cells = new Dictionary<long, object>();

        internal int RowCount { get; private set; }

        internal int ColCount { get; private set; }

        /// <summary>
        /// Always starts at A1 here, whereas Excel's UsedRange starts at the first used cell.
        /// </summary>
        public Range UsedRange => new Range(this, 1, 1, RowCount, ColCount);

        /// <summary>
        /// Only a single-cell address is read here and Cell2 is ignored; Excel also accepts ranges
        /// such as "A1:C4" and a second corner.
        /// </summary>
        public Range get_Range(object Cell1, object Cell2)
        {
            string Address = ((string)Cell1).ToUpperInvariant();
            int Pos = 0;
            while (Pos < Address.Length && char.IsLetter(Address[Pos]))
            {
                Pos++;
            }
            return new Range(this, int.Parse(Address.Substring(Pos)), ColumnIndex(Address.Substring(0, Pos)), 1, 1);
        }

        internal object GetCell(int Row, int Col)
        {
            m_Cells.TryGetValue(((long)Row << 20) + Col, out object Value);
            return Value;
        }

        internal void SetCell(int Row, int Col, object Value)
        {
            long Key = ((long)Row << 20) + Col;
            if (Value == null || (Value is string Str && Str.Length == 0))
            {
                m_Cells.Remove(Key);
                return;
            }
            m_Cells[Key] = Value;
            RowCount = Math.Max(RowCount, Row);
            ColCount = Math.Max(ColCount, Col);
        }

        internal static int ColumnIndex(string Name)
        {
            int Index = 0;
            foreach (char C in Name.ToUpperInvariant())
            {
                Index = Index * 26 + (C - 'A' + 1);
            }
            return Index;
        }

        internal static string ColumnName(int Index)
        {
            string Name = string.Empty;
            while (Index > 0)
            {
                Index--;
                Name = (char)('A' + Index % 26) + Name;
                Index /= 26;
            }
            return Name;
        }
    }
}
