// Stands in for Excel's interop (Microsoft.Office.Interop.Excel): a workbook of one sheet, written to .xlsx by MiniExcel.
using System.Collections.Generic;
using MiniExcelLibs;

namespace Microsoft.Office.Interop.Excel
{
    public class Workbook
    {
        private readonly Workbooks m_Owner;
        private readonly Worksheet m_Sheet;

        internal Workbook(Workbooks Owner, Worksheet Sheet)
        {
            m_Owner = Owner;
            m_Sheet = Sheet;
        }

        public object ActiveSheet => m_Sheet;

        public void SaveAs(object Filename)
        {
            List<Dictionary<string, object>> Rows = new List<Dictionary<string, object>>();
            for (int Row = 1; Row <= m_Sheet.RowCount; Row++)
            {
                Dictionary<string, object> Cells = new Dictionary<string, object>();
                for (int Col = 1; Col <= m_Sheet.ColCount; Col++)
                {
                    Cells.Add(Worksheet.ColumnName(Col), m_Sheet.GetCell(Row, Col));
                }
                Rows.Add(Cells);
            }
            MiniExcel.SaveAs((string)Filename, Rows, printHeader: false, overwriteFile: !m_Owner.m_App.DisplayAlerts);
        }

        /// <summary>
        /// SaveChanges is ignored and nothing is saved here; Excel saves the workbook first when it
        /// is true.
        /// </summary>
        public void Close(object SaveChanges)
        {
            m_Owner.Remove(this);
        }
    }
}
