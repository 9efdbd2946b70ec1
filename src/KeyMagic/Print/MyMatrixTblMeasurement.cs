/*
 * Computes the column layout of a printed matrix table. The fields are wrapped over one or more
 * lines per row, grouped into columns, measured against the records' cell text and then fitted
 * into the available width. The public CalcMeasurementForMatrix opens the fonts and tries line
 * counts until the private overload reports a fit. That overload sets Left, Width, CalcLinesPerRow
 * and FldsPerLine, lets CalcColWidthHelper measure every field and rebuild ListCol, and then
 * assigns each column its Width. RowHeight and Count read CalcLinesPerRow, so they only mean
 * something after a layout call.
 */
using System;
using System.Linq;
using CommonClasses;
using KeyMagic.Sources;
using DataBase = KeyMagic.Sources.DataBase;

namespace KeyMagic.Print {
    public class MyMatrixTblMeasurement {
        public MyCont_DocuObjMatrix DocuObjMatrix;
        public DocuObjTblType TblType;
        public MyList<MyMatrixFldInfo> Flds;
        public MyList<MyMatrixColInfo> ListCol;
        public string FontStr;
        public int LinesPerRow;
        /// <summary>
        /// Line count actually used by the last layout pass, whereas LinesPerRow 0 asks for an
        /// automatic choice.
        /// </summary>
        public int CalcLinesPerRow;
        public ArtInfoStrFormat ArtForm;
        public PrintMatrix_Flag MatrixFlag;
        public int LineHeight;
        public int FontFixOffset;
        /// <summary>
        /// Upper bound for the automatic line-count search, set to 3 in the constructor.
        /// </summary>
        public int MaxLinesPerRow;
        public int Left;
        public int Width;
        public float Height;
        public int FldsPerLine;
        /// <summary>
        /// Caps a single field's width as a share of Width in thousandths; 1000 allows the full
        /// width.
        /// </summary>
        public int MaxFldWidthPerMille;

        public float RowHeight {
            get { return CalcLinesPerRow * LineHeight; }
        }

        public int Count {
            // Number of whole rows that fit into Height, with the fraction dropped; e.g. Height
            // 100 with 2 lines of 12 gives 100 / 24 = 4 rows.
            get { return (int)(Height / RowHeight); }
        }

        public MyMatrixTblMeasurement(MyGraphics g, DocuObjTblType tblType, MyList<DataBase.MyFldMain> flds, string fontStr, int linesPerRow, ArtInfoStrFormat artForm, PrintMatrix_Flag matrixFlag, float height, int lineHeight, int fontFixOffset) {
            this.TblType = tblType;
            Flds = new MyList<MyMatrixFldInfo>();
            foreach (var fld in flds)
                Flds.Add(new MyMatrixFldInfo(fld));
            ListCol = new MyList<MyMatrixColInfo>();
            this.FontStr = fontStr;
            this.LinesPerRow = linesPerRow;
            this.ArtForm = artForm;
            this.MatrixFlag = matrixFlag;
            MaxLinesPerRow = 3;
            MaxFldWidthPerMille = 1000;
            this.Height = height;
            this.LineHeight = lineHeight;
            this.FontFixOffset = fontFixOffset;
        }

        public System.Drawing.RectangleF CalcRect_Row(float x, float y, float Width, float Height) {
            // Moves the row's top down by FontFixOffset and shortens it by the same amount, so the
            // bottom edge stays where it was.
            return new System.Drawing.RectangleF(x, y + FontFixOffset, Width, Height - FontFixOffset);
        }

        public System.Drawing.RectangleF CalcRect_Col(float x, float y, float Width, float Height) {
            // Insets left and top by FontFixOffset but reduces only the width, so the rectangle
            // reaches that much lower.
            return new System.Drawing.RectangleF(x + FontFixOffset, y + FontFixOffset, Width - FontFixOffset, Height);
        }

        public void CalcMeasurementForMatrix(MyGraphics g, MyPrintDoc Doc, MyList<CommonControls.IMyMatrixRec> listRec, int Left, int Width, int FirstTitleWidthSpacing, int LastTitleWidthSpacing) {
            // The fonts are disposed when this method ends, so they serve only for measuring
            // during layout.
            using (var font = FontStr.ConvertToFont())
            using (var fontFix = MyPrintResourceCache.NewFont_ByFontHeight(font, "Consolas", System.Drawing.FontStyle.Regular))
            using (var fontBold = new System.Drawing.Font(font, System.Drawing.FontStyle.Bold)) {
                // Tries 1, 2 and 3 lines per row and stops at the first that fits; if none fits,
                // the layout from the last attempt stays in the fields.
                if (LinesPerRow == 0) { // calc optimial LinesPerRow
                    for (int newLinesPerRow = 1; newLinesPerRow <= MaxLinesPerRow; newLinesPerRow++)
                        if (CalcMeasurementForMatrix(g, Doc, listRec, font, fontFix, fontBold,
                            newLinesPerRow, Left, Width, FirstTitleWidthSpacing, LastTitleWidthSpacing))
                            break;
                }
                else { // use given LinesPerRow
                    CalcMeasurementForMatrix(g, Doc, listRec, font, fontFix, fontBold,
                        LinesPerRow, Left, Width, FirstTitleWidthSpacing, LastTitleWidthSpacing);
                }
            }
        }

        public int GetMaxFldWidthForMatrix(MyGraphics g, MyList<CommonControls.IMyMatrixRec> listRec, System.Drawing.Font font, System.Drawing.Font fontFixPitch, DataBase.MyFldMain Fld, MyCult Cult, ArtInfoStrFormat ArtForm, PrintMatrix_Flag matrixFlag) {
            int maxWidth = 0;
            foreach (var rec in listRec) {
                var cellInfo = rec.GetCellInfo(Fld, Cult, ArtForm, matrixFlag);
                // Uses the fixed-pitch font for cells that ask for it; an empty record list yields
                // 0, which the caller raises to at least 10.
                maxWidth = (int)Math.Max(maxWidth, MyDocData.GetCellWidth(g, cellInfo.p_FixedPitch ? fontFixPitch : font, cellInfo, rec.IsMxCylSideB, true));
            }
            return maxWidth;
        }

        /// <summary>
        /// A field that is alone in its line gets both extra spacings, since it is first and last
        /// at once.
        /// </summary>
        public int GetSpecialTitleSpacing(bool firstCol, bool lastCol, int firstTitleWidthSpacing, int lastTitleWidthSpacing) {
            int spacing = 0;
            if (firstCol) spacing += firstTitleWidthSpacing;
            if (lastCol) spacing += lastTitleWidthSpacing;
            return spacing;
        }

        void CalcColWidthHelper(MyGraphics g, MyCult cult, MyList<CommonControls.IMyMatrixRec> listRec, System.Drawing.Font font, System.Drawing.Font fontFixPitch, System.Drawing.Font fontBold,
            int firstTitleWidthSpacing, int lastTitleWidthSpacing, int width) {
            // Integer per-mille cap taken from the Width field; e.g. Width 800 at 500 per mille
            // caps each field at 400.
            var widthMaxRec = Width * MaxFldWidthPerMille / 1000;

            float recWidthSpacingLTR = 2f;

            foreach (var fldInfo in Flds) {
                var iCol = Flds.IndexOf(fldInfo);
                // Position of the field within its printed line, since fields wrap every
                // FldsPerLine entries.
                var iFldInCol = iCol % FldsPerLine;
                var firstCol = iFldInCol == 0;
                var lastCol = iFldInCol == FldsPerLine - 1;
                var fld = fldInfo.Fld;
                var titleWidthSpacing = GetSpecialTitleSpacing(firstCol, lastCol, firstTitleWidthSpacing, lastTitleWidthSpacing);
                // Every field starts with its long title, and the backward loop below shortens
                // titles only as far as needed.
                fldInfo.UseLongForm = true;
                fldInfo.spacingTitle = recWidthSpacingLTR + titleWidthSpacing;
                fldInfo.spacingFld = recWidthSpacingLTR;
                fldInfo.widthShortTitle = Math.Max(g.MeasureString(fld.GetText(cult, true, true), fontBold).Width + fldInfo.spacingTitle, 10f);
                fldInfo.widthLongTitle = Math.Max(g.MeasureString(fld.GetText(cult, true, false), fontBold).Width + fldInfo.spacingTitle, 10f);
                fldInfo.widthFld = Math.Max(GetMaxFldWidthForMatrix(g, listRec, font, fontFixPitch, fld, cult, ArtForm, MatrixFlag) + fldInfo.spacingFld, 10f);


                // A field is as wide as the wider of its title and its widest cell, but never
                // wider than the per-mille cap.
                fldInfo.widthLong = Math.Min(Math.Max(fldInfo.widthLongTitle, fldInfo.widthFld), widthMaxRec);
                fldInfo.widthShort = Math.Min(Math.Max(fldInfo.widthShortTitle, fldInfo.widthFld), widthMaxRec);
            }

            ListCol.Clear();
            // Builds one column per field position in a line; field i goes to column i %
            // FldsPerLine, so with 5 fields and 3 per line, column 0 stacks fields 0 and 3.
            for (int i = 0; i < FldsPerLine; i++)
                ListCol.Add(new MyMatrixColInfo());
            for (int i = 0; i < Flds.Count; i++) {
                var fldInfo = Flds[i];
                var iCol = i % FldsPerLine;
                ListCol[iCol].ListFld.Add(fldInfo);
            }

            // Switches titles to the short form from the last field backwards and stops as soon as
            // the columns' summed WidthMax fits Width, so leading fields keep their long titles
            // longest.
            for (int i1 = Flds.Count - 1; i1 >= 0; i1--) {
                var fldInfo = Flds[i1];
                if (ListCol.Sum(f => f.WidthMax) <= Width) break;
                fldInfo.UseLongForm = false;
                if (ListCol.Sum(f => f.WidthMax) <= Width) break;
            }
        }

        private bool CalcMeasurementForMatrix(MyGraphics g, MyPrintDoc Doc, MyList<CommonControls.IMyMatrixRec> listRec,
            System.Drawing.Font font, System.Drawing.Font fontFixPitch, System.Drawing.Font FontBold,
            int linesPerRow, int left, int width, int FirstTitleWidthSpacing, int LastTitleWidthSpacing) {
            this.Left = left;
            this.Width = width;
            this.CalcLinesPerRow = linesPerRow;
            // Ceiling division; e.g. 7 fields over 3 lines gives 2 + 1 = 3 fields per line.
            this.FldsPerLine = Flds.Count / linesPerRow + (Flds.Count % linesPerRow != 0 ? 1 : 0);
            // Returning true here ends the automatic search without building any columns.
            if (Flds.Count == 0) return true;
            if (Width < 100) return true;
            CalcColWidthHelper(g, Doc.p_TempCult.p_Cult, listRec, font, fontFixPitch, FontBold, FirstTitleWidthSpacing, LastTitleWidthSpacing, width);

            float totalWidthMax = ListCol.Sum(f => f.WidthMax);
            bool magicRes;
            if (totalWidthMax <= Width) {
                // everything fits, distribute rest over the flds
                float wDistrib = (Width - totalWidthMax) / FldsPerLine;
                foreach (var item in ListCol) {
                    item.Width = Math.Max(item.WidthMax + wDistrib, 10f);
                }
            }
            else {
                var totalWidthMin = ListCol.Sum(f => f.WidthMin);
                if (totalWidthMin <= Width) {
                    // we should reduce/compress, distribute rest
                    var totalWidthMaxMinDiff = ListCol.Sum(x => x.WidthMax - x.WidthMin);
                    float widthRest = Width - totalWidthMin;
                    // Every column gets the same fraction of its max-min span; e.g. minimum total
                    // 400, maximum total 700 and Width 550 give 150 / 300 = 0.5, so a column
                    // spanning 100 to 200 becomes 150.
                    float widthMaxDiffFactor = widthRest == 0 ? 1 : widthRest / totalWidthMaxMinDiff;

                    foreach (var item in ListCol) {
                        item.Width = Math.Min(item.WidthMin + (item.WidthMax - item.WidthMin) * widthMaxDiffFactor, item.WidthMax);
                    }
                }
                else {
                    // no place to print all flds
                    // we calc first n in a line that fit on a line
                    int cnt = 0;
                    float curW = 0;
                    // Keeps leading columns at their minimum width while they fit and drops the
                    // remaining columns from ListCol.
                    foreach (var item in ListCol) {
                        float minW = item.WidthMin;
                        if (curW + minW > Width) break;
                        item.Width = minW;
                        curW += minW;
                        cnt++;
                    }
                    if (cnt == 0) {
                        // If even the first column does not fit at its minimum, it alone is kept
                        // and stretched to the full Width.
                        ListCol = new MyList<MyMatrixColInfo>(ListCol.Take(1));
                        ListCol[0].Width = Width;
                    }
                    else {
                        ListCol = new MyList<MyMatrixColInfo>(ListCol.Take(cnt));
                    }
                }
            }

            // True tells the public overload to stop trying further line counts.
            magicRes = ListCol.Sum(x => x.Width) <= Width;

            #region Adjust Last
            if (magicRes) {
                if (ListCol.Count == 1) {
                    ListCol[0].Width = Width;
                    return magicRes;
                }
                var lastFld = ListCol[ListCol.Count - 1];
                // The last column takes whatever width the others leave, so the widths add up to
                // exactly Width.
                lastFld.Width = Width - ListCol.Take(ListCol.Count - 1).Sum(x => x.Width);
            }
            #endregion

            return magicRes;
        }
    }
}
