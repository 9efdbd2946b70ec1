/*
 * Lays out and draws a printed cross-reference matrix: row records run down a strip on one side,
 * column records run across the top as rotated text, and a sign is printed in each cell where a
 * row and a column cross. CalcBorders splits the page borders into a corner header area, two title
 * strips and two data strips, and builds the row and column table measurements. Draw uses that
 * state: it resolves lines per row when matrixData.m_InitLinePerRow is set, fetches the next page
 * of records, measures again, builds the cross-sign size dictionary if needed, and in paper or
 * preview mode draws lines, text and signs in that order. The whole layout is mirrored by
 * p_HdrLeft: the header sits top-left with text rotated 90 degrees, or top-right with 270.
 * CalcBorders must run before Draw, since Draw reads rowTbl, colTbl and the rectangles it sets.
 */
using KeyMagic.Sources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Print
{
    /// <summary>
    /// All geometry lives in the private fields below; CalcBorders fills them and Draw with its
    /// helpers reads them, so calls to Draw before CalcBorders find rowTbl and colTbl null.
    /// </summary>
    public class PrintObjMetrics_Matrix : IMyPrintObjMetrics
    {
        private MyPrintObj m_PrintObj;
        private MyPrintDoc m_Doc;
        private MyCont_DocuObjMatrix m_DocuObjMatrix;

        /// <summary>
        /// Corner rectangle, x2 by y2, at the top-left or top-right of the borders; _PrintFormLines
        /// stops the column-title separator lines at its edge.
        /// </summary>
        public RectangleF p_InnerHdrRect { get; set; }

        // Coordinates for lines
        private float x0, y0;                                 // intersection at Border Rect for lines
        /// <summary>
        /// Set to the border width and height minus x0 and y0, i.e. the length left for the data
        /// grid; y1 goes to the row table and x1 to the column table as available space.
        /// </summary>
        private float x1, y1;                                 // where Rows first begin
        private float x2, y2;          // width (x2) and height (y2) FOR THE HEADER (rectangular area in the edge)
        private float x3, y3;          // width (x3) and height (y3) FOR THE ROW AND COL HEADERS (titles)
        /// <summary>
        /// Both are set to the caption height in CalcBorders; the row one steps title lines down,
        /// the column one steps the rotated title strips sideways.
        /// </summary>
        private float RowTitleLineHeight;
        private float ColTitleLineWidth;

        private Rectangle RowTitleRect;  // Area of the vertical headers
        private Rectangle ColTitleRect;  // Area of the horizontal headers
        /// <summary>
        /// Copies RowTitleRect's horizontal extent but starts at y0 below the border top and runs
        /// y1 tall.
        /// </summary>
        private Rectangle RowRect;      // Area of the vertical rows of data
        private Rectangle ColRect;    // Area of the horizontal rows of data

        private const int Spacing1 = 10;    // Space between columns of text
        /// <summary>
        /// 90 degrees clockwise with the header on the left, 270 otherwise; added to column titles
        /// and column record text.
        /// </summary>
        private Print_Flag Flag_RotateMode;

        /// <summary>
        /// Null until Draw builds it; Draw clears it whenever lines per row are recomputed, because
        /// the zoom multiplier used for the sign font depends on CalcLinesPerRow.
        /// </summary>
        private Dictionary<MxCrossSign, MyMxCrossMeasurement> CrossMeasurementDict;
        MyMatrixTblMeasurement rowTbl;
        MyMatrixTblMeasurement colTbl;

        /// <summary>
        /// The explicit cast throws InvalidCastException if the print object carries another kind
        /// of document object.
        /// </summary>
        public PrintObjMetrics_Matrix(MyPrintObj PrintObj)
        {
            m_PrintObj = PrintObj;
            m_Doc = m_PrintObj.p_Doc;
            m_DocuObjMatrix = (MyCont_DocuObjMatrix)m_PrintObj.p_DocuObj;
            CrossMeasurementDict = null;
        }

        /// <summary>
        /// Key and KeyWithoutTrueE share KeyQuantity; any type not listed, such as KeySuitingRot,
        /// yields None.
        /// </summary>
        public PrintMatrix_Flag GetPackFlag(MxDataType type)
        {
            switch (type)
            {
                case MxDataType.Key:
                case MxDataType.KeyWithoutTrueE:
                    return PrintMatrix_Flag.KeyQuantity;
                case MxDataType.KeyPacked:
                    return PrintMatrix_Flag.KeyPackedQuantity;
                case MxDataType.KeyPackedWithoutTrueE:
                    return PrintMatrix_Flag.KeyPackedQuantityWithoutTrueE;

                case MxDataType.Cyl:
                    return PrintMatrix_Flag.CylQuantity;
                case MxDataType.CylPacked:
                    return PrintMatrix_Flag.CylPackedQuantity;

                default:
                    return PrintMatrix_Flag.None;
            }
        }

        /// <summary>
        /// The result depends only on docuObjMatrix and the row flag: rows take the horizontal data
        /// type, columns the vertical one.
        /// </summary>
        private MxDataType ForceMxDataType(MyPrintDoc Doc, MyDocMatrixData matrixData, MyCont_DocuObjMatrix docuObjMatrix, bool row)
        {
            if (row)
                return docuObjMatrix.p_HorDataType;
            else
                return docuObjMatrix.p_VerDataType;
        }

        /// <summary>
        /// Smaller of the two CalcLinesPerRow values, capped at 2: rows 3 and columns 1 give 1,
        /// rows 4 and columns 3 give 2, and a 0 on either side gives 0. Used as the zoom for the
        /// cross-sign font.
        /// </summary>
        private int GetZoomMultiplier()
        {
            return Math.Min(((rowTbl.CalcLinesPerRow <= colTbl.CalcLinesPerRow) ? rowTbl.CalcLinesPerRow : colTbl.CalcLinesPerRow), 2);
        }

        public void CalcBorders(MyGraphics g, MyDocData DocData)
        {
            MyDocMatrixData matrixData = (MyDocMatrixData)DocData;
            MxDataType RowType = ForceMxDataType(m_Doc, matrixData, m_DocuObjMatrix, true);
            MxDataType ColType = ForceMxDataType(m_Doc, matrixData, m_DocuObjMatrix, false);
            DocuObjTblType RowTblType = MyCont_DocuObjMatrix.MxDataType2DocuObjTblType(RowType);
            DocuObjTblType ColTblType = MyCont_DocuObjMatrix.MxDataType2DocuObjTblType(ColType);

            int captionHeight;
            // Caption height is 115% of the bold matrix font's height, rounded; the spacer is 5%
            // of that. Example: font height 40 gives caption 46 and spacer 2.
            using (Font font = new Font(m_DocuObjMatrix.p_Font.ConvertToFont(), FontStyle.Bold))
                captionHeight = (g.GetFontHeight(font) * 1.15f).RoundToInt();
            int captionSpacer = (captionHeight * 0.05f).RoundToInt();

            // The header starts as the whole print area and is then capped at 80% of the borders;
            // with borders 2000 wide and a print area 2100 wide, x2 becomes 1600.
            Size area = m_Doc.PrintArea_InTenthMilliMeters();
            x2 = area.Width; y2 = area.Height;    // header area
            // Width and height of the header area are limited to 80% of the border width and height
            x2 = Math.Min(x2, m_Doc.p_Borders.Width * 0.8f);
            y2 = Math.Min(y2, m_Doc.p_Borders.Height * 0.8f);

            // Three title lines plus two spacings: a caption of 46 gives x3 = y3 = 3*46 + 10 + 10
            // = 158.
            int titleLineCount = 3;
            RowTitleLineHeight = ColTitleLineWidth = captionHeight;
            x3 = (titleLineCount * ColTitleLineWidth) + Spacing1 + Spacing1;
            y3 = (titleLineCount * RowTitleLineHeight) + Spacing1 + Spacing1;
            // With borders 2000 wide, x2 1600 and x3 158, the grid starts x0 = 1758 in from the
            // header side and x1 = 242 is left for columns.
            x0 = x2 + x3; y0 = y2 + y3;
            x1 = m_Doc.p_Borders.Width - x0; y1 = m_Doc.p_Borders.Height - y0;

            // The row table measures against the grid height y1 and the column table against the
            // grid width x1, each with its own field list, lines per row, form and pack flag.
            rowTbl = new MyMatrixTblMeasurement(g, RowTblType, m_DocuObjMatrix.Get_List_Fld(RowTblType), m_DocuObjMatrix.p_Font,
                                                  m_DocuObjMatrix.Get_LinesPerRow(RowTblType), m_DocuObjMatrix.Get_ArtForm(RowTblType), 
                                                  GetPackFlag(RowType), y1, captionHeight, captionSpacer);
            colTbl = new MyMatrixTblMeasurement(g, ColTblType, m_DocuObjMatrix.Get_List_Fld(ColTblType), m_DocuObjMatrix.p_Font,
                                                  m_DocuObjMatrix.Get_LinesPerRow(ColTblType), m_DocuObjMatrix.Get_ArtForm(ColTblType), 
                                                  GetPackFlag(ColType), x1, captionHeight, captionSpacer);

            if (m_DocuObjMatrix.p_HdrLeft)
            {
                // Header on Left.  top/left edge of page
                p_InnerHdrRect = new RectangleF(m_Doc.p_Borders.Left, m_Doc.p_Borders.Top, x2, y2);
                // RowTitleRect is the strip below the header, x0 wide and y3 tall; ColTitleRect is
                // the strip beside the header, x3 wide and y0 tall, so the two overlap in the y3
                // by x3 corner.
                RowTitleRect = new Rectangle(m_Doc.p_Borders.Left, m_Doc.p_Borders.Top + (int)y2, (int)x0, (int)y3);
                ColTitleRect = new Rectangle(m_Doc.p_Borders.Left + (int)x2, m_Doc.p_Borders.Top, (int)x3, (int)y0);
                Flag_RotateMode = Print_Flag.Rot_90_Degrees_Clockwise;
            }
            else
            {
                // Header on Right.  top/right edge of page
                p_InnerHdrRect = new RectangleF(m_Doc.p_Borders.Right - x2, m_Doc.p_Borders.Top, x2, y2);
                // Both title strips start x0 in from the right border; ColTitleRect, being x3
                // wide, ends at Right - x2, where the header begins.
                RowTitleRect = new Rectangle((m_Doc.p_Borders.Right - x0).RoundToInt(), m_Doc.p_Borders.Top + (int)y2, (int)x0, (int)y3);
                ColTitleRect = new Rectangle((m_Doc.p_Borders.Right - x0).RoundToInt(), m_Doc.p_Borders.Top, (int)x3, (int)y0);
                Flag_RotateMode = Print_Flag.Rot_270_Degrees_Clockwise;
            }

            RowRect = RowTitleRect;
            RowRect.Y = m_Doc.p_Borders.Top + (int)y0;
            RowRect.Height = (int)y1;

            // ColRect keeps ColTitleRect's vertical extent; with the header on the right the data
            // columns begin at the left border, since the right x0 is taken by the title strips.
            ColRect = ColTitleRect;
            if (m_DocuObjMatrix.p_HdrLeft)
                ColRect.X = m_Doc.p_Borders.Left + (int)x0;
            else
                ColRect.X = m_Doc.p_Borders.Left;
            ColRect.Width = (int)x1;
        }

        /// <summary>
        /// Draws the border 4 wide, then the grid, the title separators and the header frame; grid
        /// lines run the full border height or width, so they also cross the title strips.
        /// </summary>
        private void _PrintFormLines(MyGraphics g)
        {
            Rectangle borders = m_Doc.p_Borders;

            g.DrawRectangle(borders, 4);
            using (Pen pen = new Pen(System.Drawing.Color.Black, 1))
            {
                using (Pen penMajor = new Pen(System.Drawing.Color.Black, 4))
                {
                    float Position;
                    // Line i sits i column heights from the grid edge, mirrored from the right
                    // border when the header is on the right; i = 0, 5, 10 and so on use the
                    // 4-wide pen, so the grid edge itself is a major line.
                    for (int i = 0; i < colTbl.Count; i++)   // Vertical lines
                    {
                        float pos;
                        if (m_DocuObjMatrix.p_HdrLeft)
                            pos = borders.Left + x0 + (i * colTbl.RowHeight);
                        else
                            pos = borders.Right - x0 - (i * colTbl.RowHeight);
                        bool major = i % 5 == 0;
                        g.DrawLine(major ? penMajor : pen, pos, borders.Top, pos, borders.Bottom);
                    }
                    for (int i = 0; i < rowTbl.Count; i++)  // Horizontal lines
                    {
                        float pos = borders.Top + y0 + (i * rowTbl.RowHeight);
                        bool major = i % 5 == 0;
                        g.DrawLine(major ? penMajor : pen, borders.Left, pos, borders.Right, pos);
                    }

                    // Separators between row-title columns are placed at running sums of column
                    // widths from RowTitleRect.Left and run from below the header to the bottom
                    // border.
                    Position = RowTitleRect.Left;
                    foreach (MyMatrixColInfo col in rowTbl.ListCol)  // vertical line for left Title of Rows
                    {
                        Position += col.Width;
                        g.DrawLine(pen, Position, borders.Top + y2, Position, borders.Bottom);
                    }

                    // Column-title separators start at the grid top and step upward by each column
                    // width with the header on the left, or start at the border top and step
                    // downward otherwise, spanning from the header's edge to the opposite border.
                    float pos0;
                    if (m_DocuObjMatrix.p_HdrLeft)
                        pos0 = ((borders.Top + y0).RoundToInt());
                    else
                        pos0 = borders.Top;
                    foreach (MyMatrixColInfo col in colTbl.ListCol)  // horizontal line for Title of Cols
                    {
                        if (m_DocuObjMatrix.p_HdrLeft)
                        {
                            pos0 -= col.Width;
                            g.DrawLine(pen, p_InnerHdrRect.Right, pos0, borders.Right, pos0);
                        }
                        else
                        {
                            pos0 += col.Width;
                            g.DrawLine(pen, borders.Left, pos0, p_InnerHdrRect.Left, pos0);
                        }
                    }
                    // Two thick lines frame the header: one along its bottom across the full x0
                    // width, one along its inner vertical edge.
                    if (m_DocuObjMatrix.p_HdrLeft)
                    {
                        g.DrawLine(penMajor, borders.Left, borders.Top + y2, borders.Left + x0, borders.Top + y2);
                        g.DrawLine(penMajor, borders.Left + x2, borders.Top, borders.Left + x2, borders.Top + y2);
                    }
                    else
                    {
                        g.DrawLine(penMajor, borders.Right - x0, borders.Top + y2, borders.Right, borders.Top + y2);
                        g.DrawLine(penMajor, borders.Right - x2, borders.Top, borders.Right - x2, borders.Top + y2);
                    }

                }
            }

        }

        /// <summary>
        /// Four passes share one print resource: row titles, row record lines, rotated column
        /// titles, then rotated column record lines.
        /// </summary>
        private void _PrintFormText(MyGraphics g, MyList<IMyMatrixRec> Rows, MyList<IMyMatrixRec> Cols)
        {
            MyPrintResourceCache printResource = MyPrintResourceCache.New_ByFontStr(m_DocuObjMatrix.p_Font);
            using (printResource)
            {

                RectangleF rect;
                float y, x;
            
                // Title line i prints the i-th field of every column that has more than i fields;
                // x only advances by columns printed on that line.
                for (int i = 0; i < rowTbl.CalcLinesPerRow; i++) // Headers
                {
                    y = RowTitleRect.Top + (i * RowTitleLineHeight);
                    x = RowTitleRect.Left;
                    foreach (MyMatrixColInfo hdr0 in rowTbl.ListCol.Where(MyMatrixFldInfo => i < MyMatrixFldInfo.ListFld.Count))
                    {
                        MyMatrixFldInfo hdr = hdr0.ListFld[i];
                        rect = rowTbl.CalcRect_Row(x, y, hdr0.Width, RowTitleLineHeight);
                        // The short title is used when UseLongForm is false; titles are bold and
                        // trimmed to their rectangle.
                        printResource.PrintText(g, rect, hdr.Fld.GetText(m_Doc.p_TempCult.p_Cult,true, !hdr.UseLongForm), Print_Flag.Font_Bold | Print_Flag.TrimStrCut);
                        x += hdr0.Width;
                    }
                }

                // Record i takes one RowHeight starting at RowRect.Top, split into CalcLinesPerRow
                // lines of LineHeight; line k prints the k-th field of each column.
                for (int i = 0; i < Rows.Count; i++)
                {
                    IMyMatrixRec rec = Rows[i];
                    y = RowRect.Top + (i * rowTbl.RowHeight);
                    for (int k = 0; k < rowTbl.CalcLinesPerRow; k++) // Row Info
                    {
                        x = RowRect.Left;
                        foreach (MyMatrixColInfo hdr0 in rowTbl.ListCol.Where(MyMatrixFldInfo => k < MyMatrixFldInfo.ListFld.Count))
                        {
                            float colWidth = hdr0.Width;
                            MyMatrixFldInfo hdr = hdr0.ListFld[k];
                            MyFldMain fld = hdr.Fld;
                            rect = rowTbl.CalcRect_Row(x, y, colWidth, rowTbl.LineHeight);
                            // Cell text comes from the record with this table's ArtForm and
                            // MatrixFlag; NeverCut fields are printed uncut, others trimmed.
                            printResource.PrintText(g, rect, rec, rec.GetCellInfo(fld, m_Doc.p_TempCult.p_Cult, rowTbl.ArtForm, rowTbl.MatrixFlag), fld,
                                                            (hdr.NeverCut ? Print_Flag.NeverCut : Print_Flag.TrimStrCut));
                            x += colWidth;
                        }
                        y += rowTbl.LineHeight;
                    }
                }

                // Title line i is a vertical strip ColTitleLineWidth wide, counted rightward from
                // the left edge with fields stacked upward from the bottom, or leftward from the
                // right edge with fields stacked downward from the top.
                for (int i = 0; i < colTbl.CalcLinesPerRow; i++) // Headers
                {
                    float y1;
                    if (m_DocuObjMatrix.p_HdrLeft) {
                        x = ColTitleRect.Left + (i * ColTitleLineWidth);
                        y1 = ColTitleRect.Bottom;
                    } else {
                        x = ColTitleRect.Right - ((i + 1) * ColTitleLineWidth);
                        y1 = ColTitleRect.Top;
                    }
                    for (int k = 0; k < colTbl.ListCol.Count; k++)
                    {
                        MyMatrixColInfo hdr0 = colTbl.ListCol[k];
                        if (i < hdr0.ListFld.Count)
                        {
                            bool first = k == 0;
                            bool last = (k + 1) == colTbl.ListCol.Count;
                            MyMatrixFldInfo fld = hdr0.ListFld[i];
                            float fldWidth = hdr0.Width;
                            if (m_DocuObjMatrix.p_HdrLeft)
                            {
                                y1 -= fldWidth;
                                // The field nearest the strip's bottom, the first here and the
                                // last in the other branch, loses y3 of height so it stays clear
                                // of the corner shared with RowTitleRect.
                                rect = colTbl.CalcRect_Col(x, y1, ColTitleLineWidth, first ? fldWidth - y3 : fldWidth);
                            }
                            else
                            {
                                rect = colTbl.CalcRect_Col(x, y1, ColTitleLineWidth, last ? fldWidth - y3 : fldWidth);
                                y1 += fldWidth;
                            }
                            printResource.PrintText(g, rect, fld.Fld.GetText(m_Doc.p_TempCult.p_Cult,true, !fld.UseLongForm),
                                                    Flag_RotateMode | Print_Flag.Font_Bold | Print_Flag.TrimStrCut);
                        }
                    }
                }

                // Column i occupies a RowHeight slot from the grid edge; on the right side Pos0
                // also subtracts one LineHeight, so the first line lies flush with the slot's
                // right edge.
                for (int i = 0; i < Cols.Count; i++)
                {   // Col Infos
                    IMyMatrixRec rec = Cols[i];
                    int Pos0;
                    if (m_DocuObjMatrix.p_HdrLeft)
                        Pos0 = (ColRect.Left + (i * colTbl.RowHeight)).RoundToInt();
                    else
                        Pos0 = (ColRect.Right - (i * colTbl.RowHeight) - colTbl.LineHeight).RoundToInt();
                    // Each line k restarts at the strip bottom or top and stacks fields as the
                    // titles do, without the y3 trim; Pos0 then moves one LineHeight inward.
                    for (int k = 0; k < colTbl.CalcLinesPerRow; k++)
                    {
                        float y1;
                        if (m_DocuObjMatrix.p_HdrLeft)
                            y1 = ColRect.Bottom;
                        else
                            y1 = ColRect.Top;
                        foreach (MyMatrixColInfo hdr0 in colTbl.ListCol.Where(MyMatrixFldInfo => k < MyMatrixFldInfo.ListFld.Count))
                        {
                            float fldWidth = hdr0.Width;
                            MyMatrixFldInfo hdr = hdr0.ListFld[k];
                            MyFldMain fld = hdr.Fld;
                            if (m_DocuObjMatrix.p_HdrLeft) {
                                y1 -= fldWidth;
                                rect = colTbl.CalcRect_Col(Pos0, y1, colTbl.LineHeight, fldWidth);
                            } else {
                                rect = colTbl.CalcRect_Col(Pos0, y1, colTbl.LineHeight, fldWidth);
                                y1 += fldWidth;
                            }
                            printResource.PrintText(g, rect, rec, rec.GetCellInfo(fld, m_Doc.p_TempCult.p_Cult, colTbl.ArtForm, colTbl.MatrixFlag), fld, Flag_RotateMode |
                                                    (hdr.NeverCut ? Print_Flag.NeverCut : Print_Flag.TrimStrCut));
                        }
                        if (m_DocuObjMatrix.p_HdrLeft)
                            Pos0 += colTbl.LineHeight;
                        else
                            Pos0 -= colTbl.LineHeight;
                    }
                }
            }
        }

        /// <summary>
        /// For each row and column pair it asks p_MxData for cross info and, when set, prints the
        /// sign centred in that cell with the zoomed font.
        /// </summary>
        private void _PrintFormMatrix(MyGraphics g, MyDocMatrixData MatrixData, MxDataType RowType, MyList<IMyMatrixRec> Rows, MxDataType ColType, MyList<IMyMatrixRec> Cols)
        {
            MyPrintResourceCache printResource = MyPrintResourceCache.New_ByFontStr(rowTbl.FontStr, GetZoomMultiplier());
            using (printResource)
            {
                Print_Flag DataFlag;
                // Signs stay upright with the header on the left and are rotated 270 degrees
                // otherwise.
                if (m_DocuObjMatrix.p_HdrLeft)
                    DataFlag = Print_Flag.None;
                else
                    DataFlag = Print_Flag.Rot_270_Degrees_Clockwise;

                for (int i = 0; i < Rows.Count; i++)
                {
                    IMyMatrixRec row = Rows[i];
                    MxDataType rowType;
                    // A KeySuitingRot row whose record is a suiting with p_IsCylSuiting set is
                    // looked up as CylSuitingRot; columns get the same treatment below.
                    if (RowType == MxDataType.KeySuitingRot && row.p_MxRecType == MxRecType.Suiting && ((IMyMatrixRec_Suiting)row).p_IsCylSuiting)
                        rowType = MxDataType.CylSuitingRot;
                    else
                        rowType = RowType;

                    for (int j = 0; j < Cols.Count; j++)
                    {
                        IMyMatrixRec col = Cols[j];
                        MxDataType colType;
                        if (ColType == MxDataType.KeySuitingRot && col.p_MxRecType == MxRecType.Suiting && ((IMyMatrixRec_Suiting)col).p_IsCylSuiting)
                            colType = MxDataType.CylSuitingRot;
                        else
                            colType = ColType;
                        MxCrossInfo cross = MatrixData.p_MxData.GetCrossInfo(rowType, row, colType, col);
                        if (cross.p_IsSet)
                        {
                            // The dictionary indexer throws KeyNotFoundException if the sign has
                            // no entry.
                            MyMxCrossMeasurement measur = CrossMeasurementDict[cross.m_Sign];
                            SizeF size = measur.p_Size;
                            // The 270-degree rotation turns the measured width into height, so the
                            // two are swapped before centring.
                            if (!m_DocuObjMatrix.p_HdrLeft)
                            {
                                // switch because we have (size.Width => size.Height) (size.Height = size.Width)
                                float aux = size.Width;
                                size.Width = size.Height;
                                size.Height = aux;
                            }
                            // Centring example: RowHeight 60 and sign height 20 place the sign 20
                            // below the cell top. On the right side column j spans from Right - x0
                            // - (j+1)*RowHeight, hence j + 1.
                            int ySign = (m_Doc.p_Borders.Top + y0 + (i * rowTbl.RowHeight) + (rowTbl.RowHeight - size.Height) / 2).RoundToInt();
                            int xSign;
                            if (m_DocuObjMatrix.p_HdrLeft)
                                xSign = (m_Doc.p_Borders.Left + x0 + (j * colTbl.RowHeight) + (colTbl.RowHeight - size.Width) / 2).RoundToInt();
                            else
                                xSign = (m_Doc.p_Borders.Right - x0 - ((j + 1) * colTbl.RowHeight) + (colTbl.RowHeight - size.Width) / 2).RoundToInt();
                            Rectangle r = new Rectangle(xSign, ySign, size.Width.RoundToInt(), size.Height.RoundToInt());
                            printResource.PrintText(g, r, cross.m_SignStr, DataFlag);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// If either configured LinesPerRow is 0, all records are fetched with int.MaxValue limits
        /// and measured, then m_InitNextPageRecs is set to true; otherwise the configured counts
        /// are copied as they stand.
        /// </summary>
        private void CalcLinePerRow(MyGraphics g, MyDocData DocData, MxDataType rowMxType, MxDataType colMxType, DocuObjMatrixRange rowRange, DocuObjMatrixRange colRange)
        {
            MyDocMatrixData matrixData = (MyDocMatrixData)DocData;
            if (rowTbl.LinesPerRow == 0 || colTbl.LinesPerRow == 0)
            {  // Auto
                matrixData.GetNextPageRecs(rowMxType, int.MaxValue, rowRange,
                                           colMxType, int.MaxValue, colRange,
                                           out MyList<IMyMatrixRec> listRows, out MyList<IMyMatrixRec> listCols);
                CalcRowAndColMeasurement(g, listRows, listCols);
                matrixData.m_InitNextPageRecs = true;
            }
            else
            {
                rowTbl.CalcLinesPerRow = rowTbl.LinesPerRow;
                colTbl.CalcLinesPerRow = colTbl.LinesPerRow;
            }
        }

        /// <summary>
        /// Rows are measured against the row title strip width, columns against the column title
        /// strip height; y3 goes in the first offset with the header on the left and the second
        /// otherwise, the same end where column title text gives up y3.
        /// </summary>
        private void CalcRowAndColMeasurement(MyGraphics g, MyList<IMyMatrixRec> listRows, MyList<IMyMatrixRec> listCols)
        {
            rowTbl.CalcMeasurementForMatrix(g, m_Doc, listRows, RowTitleRect.Left, RowTitleRect.Width, 0, 0);
            colTbl.CalcMeasurementForMatrix(g, m_Doc, listCols, ColTitleRect.Left, ColTitleRect.Height,
                                            m_DocuObjMatrix.p_HdrLeft ? y3.RoundToInt() : 0, m_DocuObjMatrix.p_HdrLeft ? 0 : y3.RoundToInt());
        }

        /// <summary>
        /// rowTbl.Count and colTbl.Count cap the records fetched per page and the result of
        /// GetNextPageRecs is returned; measuring and paging happen in every mode, but drawing only
        /// in DrawOnPaperOrPreview.
        /// </summary>
        public Boolean Draw(MyGraphics g, MyDocData DocData, DocuObjDrawMode Mode)
        {
            var matrixData = (MyDocMatrixData)DocData;

            // Table Calc
            MxDataType RowType = ForceMxDataType(m_Doc, matrixData, m_DocuObjMatrix, true);
            MxDataType ColType = ForceMxDataType(m_Doc, matrixData, m_DocuObjMatrix, false);
            var RowTblType = MyCont_DocuObjMatrix.MxDataType2DocuObjTblType(RowType);
            var ColTblType = MyCont_DocuObjMatrix.MxDataType2DocuObjTblType(ColType);

            DocuObjMatrixRange rowRange = m_DocuObjMatrix.Get_Range(RowTblType);
            DocuObjMatrixRange colRange = m_DocuObjMatrix.Get_Range(ColTblType);

            if (matrixData.m_InitLinePerRow)
            {
                CalcLinePerRow(g, DocData, RowType, ColType, rowRange, colRange);

                CrossMeasurementDict = null;
                matrixData.m_InitLinePerRow = false;
            }

            // Print Table
            bool bRet = matrixData.GetNextPageRecs(RowType, rowTbl.Count, rowRange,
                                                   ColType, colTbl.Count, colRange,
                                                   out MyList<IMyMatrixRec> Rows,        // Row is Left Column
                                                   out MyList<IMyMatrixRec> Cols);       // Cols is the top line

            CalcRowAndColMeasurement(g, Rows, Cols);

            // Fill Dictionary to width
            if (CrossMeasurementDict == null)
            {
                // Built with the same font string and zoom multiplier that _PrintFormMatrix uses,
                // so the stored sizes match the printed signs.
                MyPrintResourceCache printResource = MyPrintResourceCache.New_ByFontStr(rowTbl.FontStr, GetZoomMultiplier());
                using (printResource)
                {
                    MyMxCrossMeasurement.BuildDict(g, printResource.p_Font, ref CrossMeasurementDict);
                }
            }

            if (Mode == DocuObjDrawMode.DrawOnPaperOrPreview)
            {
                _PrintFormLines(g);
                _PrintFormText(g, Rows, Cols);
                _PrintFormMatrix(g, matrixData, RowType, Rows, ColType, Cols);
            }
            return bRet;
        }
    }

    /// <summary>
    /// Holds one field's title and value widths; Width returns widthLong or widthShort according to
    /// UseLongForm, and every width starts at 10 with spacings at 0.
    /// </summary>
    public class MyMatrixFldInfo
    {
        public MyFldMain Fld;
        public bool UseLongForm;
        public bool NeverCut;

        public float widthFld;
        public float widthShortTitle;
        public float widthLongTitle;
        public float widthLong;
        public float widthShort;
        public float spacingTitle;
        public float spacingFld;

        public MyMatrixFldInfo(MyFldMain fld)
        {
            Fld = fld;
            UseLongForm = true;
            NeverCut = fld.NeverCutInPrintMatrix;
            spacingTitle = spacingFld = 0;
            widthFld = widthShortTitle = widthLongTitle = widthLong = widthShort = 10;
        }

        public float Width{
            get{
                if (UseLongForm)
                    return widthLong;
                else
                    return widthShort;
            }
        }
    }

    /// <summary>
    /// One title column holding a field per title line; Width is assigned from outside, while
    /// WidthMax and WidthMin are computed on demand.
    /// </summary>
    public class MyMatrixColInfo
    {
        public MyList<MyMatrixFldInfo> ListFld;
        public MyMatrixColInfo()
        {
            ListFld = new MyList<MyMatrixFldInfo>();
        }
     
        /// <summary>
        /// The widest field; like WidthMin, LINQ Max throws InvalidOperationException when ListFld
        /// is empty.
        /// </summary>
        public float WidthMax{
            get{ return ListFld.Max(f => f.Width); }
        }
        /// <summary>
        /// NeverCut fields count at full width and all others at 10, so a column with fields has a
        /// minimum of at least 10.
        /// </summary>
        public float WidthMin{
            get{ return ListFld.Max(f => f.NeverCut ? f.Width : 10); }
        }
        public float Width{ get; set; }
    }
}
