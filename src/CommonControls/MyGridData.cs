/*
 * Holds the rows and columns behind a grid, together with its display flags, title and current
 * row, and sizes its columns. The constructor turns null lists into empty ones and can then sort
 * the rows with the given comparer and number the columns. The CalculateColumnWidth overloads pick
 * the columns whose width may be computed and pass each one to _CalculateColumnWidth. That method
 * collects every row's cell text and side extras, measures the longest candidates with
 * TextRenderer, and stores the result in the column's limited-width fields.
 * GridFlag.DisableCalcColWidth turns off the collection-wide overloads but not the single-column
 * one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonClasses;

namespace CommonControls
{
    public class MyGridData
    {
        /// <summary>
        /// Pixel padding added after each dual part and again to the final column width.
        /// </summary>
        private const int COL_PADDING = 10;
        /// <summary>
        /// Only this many of the longest texts, judged by character count, are measured in pixels,
        /// which caps the TextRenderer calls per column whatever the row count.
        /// </summary>
        private const int MEASURE_CANDIDATES = 20;

        private MyList<MyGridColumnBase> m_Columns;

        public MyGridData(MyList<MyGridRowBase> Rows, MyList<MyGridColumnBase> Columns, IComparer<MyGridRowBase> Comparer, GridDataInitFlag Flags)
        {
            // A null Rows falls back to an empty list; Columns goes through the property setter,
            // which does the same.
            p_Rows = Rows ?? new MyList<MyGridRowBase>();
            p_Columns = Columns;
            p_Comparer = Comparer;
            // The init flags only steer construction; the display flags always start empty and the
            // current row starts at the grid's invalid index.
            p_Flags = GridFlag.None;
            p_CurrentRowIndex = MyGrid.INVALDE_ROW_INDEX;

            if ((Flags & GridDataInitFlag.SortedData) == GridDataInitFlag.SortedData)
            {
                // With SortedData the comparer is also handed to the row list itself, and the rows
                // are then sorted below just as with Sort.
                p_Rows.p_Comparer = Comparer;
            }
            if ((Flags & (GridDataInitFlag.Sort | GridDataInitFlag.SortedData)) != 0)
            {
                Sort();
            }
            // The convenience constructors pass only BitArray and no comparer, so they number the
            // columns but never sort.
            if ((Flags & GridDataInitFlag.BitArray) == GridDataInitFlag.BitArray)
            {
                InitBitArrayIndex();
            }
        }

        public MyGridData(MyList<MyGridRowBase> Rows, MyList<MyGridColumnBase> Columns)
            : this(Rows, Columns, null, GridDataInitFlag.BitArray)
        {
        }

        public MyGridData(MyList<MyGridRowBase> Rows)
            : this(Rows, null, null, GridDataInitFlag.BitArray)
        {
        }

        public MyGridData()
            : this(null, null, null, GridDataInitFlag.BitArray)
        {
        }

        #region Properties

        public MyList<MyGridRowBase> p_Rows { get; set; }

        public MyList<MyGridColumnBase> p_Columns
        {
            get { return m_Columns; }
            set { m_Columns = value ?? new MyList<MyGridColumnBase>(); }
        }

        public IComparer<MyGridRowBase> p_Comparer { get; set; }

        public GridFlag p_Flags { get; set; }

        public int p_CurrentRowIndex { get; set; }

        public string p_TitleText { get; set; }

        public Image p_TitleImage { get; set; }

        public bool p_HasTitle
        {
            get { return !string.IsNullOrEmpty(p_TitleText); }
        }

        public bool p_HasLineNumber
        {
            get { return (p_Flags & GridFlag.NoLineNumber) != GridFlag.NoLineNumber; }
        }

        public bool p_Sel_Row
        {
            get { return (p_Flags & GridFlag.NoSel_Row) != GridFlag.NoSel_Row; }
        }

        public bool p_Sel_Col
        {
            get { return (p_Flags & GridFlag.Sel_Col) == GridFlag.Sel_Col; }
        }

        #endregion

        #region Methods

        public void InitBitArrayIndex()
        {
            // Columns are numbered from 1 in list order as of this call, so the first column gets
            // index 1.
            for (int i = 0; i < p_Columns.Count; i++)
            {
                p_Columns[i].p_BitArrayIndex = i + 1;
            }
        }

        public void Sort()
        {
            // With no comparer, no row list, or fewer than two rows, the list is left untouched.
            if (p_Comparer == null || p_Rows == null || p_Rows.Count < 2)
            {
                return;
            }

            // The sorted rows are copied to an array first because OrderBy is lazy, and clearing
            // the list before enumerating would leave nothing to sort. OrderBy is stable, so rows
            // the comparer ranks equal keep their current order.
            MyGridRowBase[] sorted = p_Rows.OrderBy(r => r, p_Comparer).ToArray();
            p_Rows.Clear();
            p_Rows.AddRange(sorted);
        }

        public void CalculateColumnWidth()
        {
            // This overload recomputes from all rows and replaces each width, so a column can
            // shrink.
            if ((p_Flags & GridFlag.DisableCalcColWidth) == GridFlag.DisableCalcColWidth)
            {
                return;
            }

            foreach (MyGridColumnBase Col in p_Columns)
            {
                if (_IsCalcCol(Col))
                {
                    _CalculateColumnWidth(Col, p_Rows, false);
                }
            }
        }

        /// <summary>
        /// Grows widths to fit the given rows without ever shrinking below the current width; a
        /// null list still measures the titles.
        /// </summary>
        public void CalculateColumnWidth(MyList<MyGridRowBase> Rows)
        {
            if ((p_Flags & GridFlag.DisableCalcColWidth) == GridFlag.DisableCalcColWidth)
            {
                return;
            }

            foreach (MyGridColumnBase Col in p_Columns)
            {
                if (_IsCalcCol(Col))
                {
                    _CalculateColumnWidth(Col, Rows, true);
                }
            }
        }

        /// <summary>
        /// Ignores DisableCalcColWidth and the CalculateWidth flag; only a null or fixed-width
        /// column is skipped, and the width is replaced, not grown.
        /// </summary>
        public void CalculateColumnWidth(MyGridColumnBase Col)
        {
            if (Col != null && !Col.GetFlag(GridColumnFlag.FixWidth))
            {
                _CalculateColumnWidth(Col, p_Rows, false);
            }
        }

        private static bool _IsCalcCol(MyGridColumnBase Col)
        {
            // A column takes part in the bulk overloads only when it asks for calculation and is
            // not fixed.
            return Col.GetFlag(GridColumnFlag.CalculateWidth) && !Col.GetFlag(GridColumnFlag.FixWidth);
        }

        private static int _MeasureText(string s, Font f)
        {
            // NoPrefix keeps an ampersand from being read as a mnemonic marker and dropped from
            // the measurement; null or empty text measures 0 without calling TextRenderer.
            return string.IsNullOrEmpty(s) ? 0 : TextRenderer.MeasureText(s, f, Size.Empty, TextFormatFlags.NoPrefix).Width;
        }

        private static int _MeasureLongest(IEnumerable<Tuple<string, Font>> Items)
        {
            int max = 0;
            // Character count stands in for pixel width when choosing candidates. A shorter string
            // in a larger font, or with wider glyphs, that falls outside the first 20 is therefore
            // never measured. Empty input returns 0.
            foreach (Tuple<string, Font> item in Items.OrderByDescending(x => x.Item1.Length).Take(MEASURE_CANDIDATES))
            {
                max = Math.Max(max, _MeasureText(item.Item1, item.Item2));
            }
            return max;
        }

        private static int _TitleWidth(MyGridColumnBase Col)
        {
            // Title width is the text, plus each image with 3 pixels of spacing, plus the title
            // combo button; e.g. 60 px of text and a 16 px image give 79 before padding.
            int w = _MeasureText(Col.p_Text, Col.p_Title_Font);
            if (Col.p_Image != null)
            {
                w += Col.p_Image.Width + 3;
            }
            if (Col.p_SortImage != null)
            {
                w += Col.p_SortImage.Width + 3;
            }
            if (Col.GetFlag(GridColumnFlag.HasTitleComboBox))
            {
                w += MyGrid.CB_BTN_WIDTH;
            }
            return w;
        }

        private void _CalculateColumnWidth(MyGridColumnBase Col, IEnumerable<MyGridRowBase> Rows, bool OnlyGrow)
        {
            var text1 = new List<Tuple<string, Font>>();
            var text2 = new List<Tuple<string, Font>>();
            int extra = 0;
            bool dual = false;

            if (Rows != null)
            {
                foreach (MyGridRowBase Row in Rows)
                {
                    MyCellInfo CellInfo;
                    try
                    {
                        // A row that throws while building its cell info is measured as the error
                        // cell info instead, so one bad row does not abort the calculation; rows
                        // returning null are skipped.
                        CellInfo = Row.GetCellInfo(Col);
                    }
                    catch
                    {
                        CellInfo = MyCellInfo.Error;
                    }
                    if (CellInfo == null)
                    {
                        continue;
                    }

                    Font f = CellInfo.p_Font;
                    // The cut text is what gets measured, and null text counts as empty.
                    text1.Add(Tuple.Create(CellInfo.p_Text1_Cutted ?? string.Empty, f));
                    if (CellInfo.p_Dual)
                    {
                        dual = true;
                        text2.Add(Tuple.Create(CellInfo.p_Text2_Cutted ?? string.Empty, f));
                    }

                    // Extras are not summed across rows: the column reserves only the largest
                    // per-cell extra, e.g. a row with a 16 px image needs 24 and another row with
                    // a combo button needs the button width, and the larger of the two is kept.
                    int cellExtra = 0;
                    if (Col.GetFlag(GridColumnFlag.HasImage) && CellInfo.m_Image1 != null)
                    {
                        cellExtra += CellInfo.m_Image1.Width + 8;
                    }
                    switch (MyGrid._GetCtrlType(Row, Col))
                    {
                        case GridCellCtrlType.CheckBox:
                        case GridCellCtrlType.CheckBoxDisabled:
                            cellExtra += MyGrid.CHECKBOX_OFF_TXT;
                            break;
                        case GridCellCtrlType.ComboBox:
                            cellExtra += MyGrid.CB_BTN_WIDTH;
                            break;
                    }
                    extra = Math.Max(extra, cellExtra);
                }
            }

            // Worked example: longest first text 50, extra 16, title 40. Single: cells 66, width
            // max(40, 66) + 10 = 76. Dual with longest second text 30: Dual1 = 76, Dual2 = 40,
            // cells = 106, width 116.
            int w1 = _MeasureLongest(text1);
            int cells = w1 + extra;
            if (dual)
            {
                int w2 = _MeasureLongest(text2);
                Col.p_LimitedWidth_Dual1 = w1 + extra + COL_PADDING;
                Col.p_LimitedWidth_Dual2 = w2 + COL_PADDING;
                cells = w1 + w2 + extra + COL_PADDING;
            }

            int width = Math.Max(_TitleWidth(Col), cells) + COL_PADDING;
            // OnlyGrow keeps the larger of the old and the new width.
            Col.p_LimitedWidth = OnlyGrow ? Math.Max(Col.p_LimitedWidth, width) : width;
        }

        #endregion
    }
}
