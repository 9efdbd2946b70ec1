// Stands in for Excel's interop (Microsoft.Office.Interop.Excel): the open workbooks, read from .xlsx by MiniExcel.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiniExcelLibs;

namespace Microsoft.Office.Interop.Excel
{
    public class Workbooks
    {
        private readonly List<Workbook> m_List = new List<Workbook>();

        internal readonly Application m_App;

        internal Workbooks(Application App)
        {
            m_App = App;
        }

        public int Count => m_List.Count;

        /// <summary>
        /// Template is ignored, so the workbook always gets one empty sheet; Excel bases a new
        /// workbook on a given template file.
        /// </summary>
        public Workbook Add(object Template)
        {
            Workbook Book = new Workbook(this, new Worksheet());
            m_List.Add(Book);
            return Book;
        }

        /// <summary>
        /// Only Filename is used here; Excel also applies ReadOnly, Password and the other
        /// arguments.
        /// </summary>
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password, object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable, object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
        {
            if (!File.Exists(Filename))
            {
                throw new FileNotFoundException(Filename);
            }

            Worksheet Sheet = new Worksheet();
            int Row = 1;
            foreach (IDictionary<string, object> Cells in MiniExcel.Query(Filename, useHeaderRow: false).Cast<IDictionary<string, object>>())
            {
                foreach (KeyValuePair<string, object> Cell in Cells)
                {
                    if (Cell.Value != null)
                    {
                        Sheet.SetCell(Row, Worksheet.ColumnIndex(Cell.Key), Cell.Value is DateTime Date ? Date.ToOADate() : Cell.Value);
                    }
                }
                Row++;
            }

            Workbook Book = new Workbook(this, Sheet);
            m_List.Add(Book);
            return Book;
        }

        internal void Remove(Workbook Book)
        {
            m_List.Remove(Book);
        }

        internal void Clear()
        {
            m_List.Clear();
        }
    }
}
