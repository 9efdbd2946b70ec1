/*
 * Lays out one printed table: how its fields spread over lines within a row, each column's width,
 * line and row heights, and whether another row fits on the page. The constructor sets defaults.
 * CalcMeasurement must run with a graphics context before these values match the font and data.
 * CheckNextSpace and CalcRect_Row then use them.
 */
using System;
using System.Drawing;
using CommonClasses;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Print
{
    public class MyPrintTblInfo
    {
        #region Members

        const int CELL_SPACING = 10;

        string m_FontStr;
        int m_LinesPerRow;
        int m_RepeatRowTexts;
        bool m_IsSubTbl;

        public DocuObjTblType p_Type { get; private set; }
        public MyList<MyFldMain> p_Flds { get; private set; }
        public ArtInfoStrFormat p_ArtForm { get; private set; }
        public PrintMatrix_Flag p_MatrixFlag { get; private set; }

        public int p_Left { get; private set; }
        public int p_Width { get; private set; }
        public float p_LineHeight { get; private set; }
        public int p_CalculatedLinesPerRow { get; private set; }
        public int p_FldsPerLine { get; private set; }
        public MyList<int> p_ColWidth { get; private set; }

        public float p_RowHeight
        {
            get { return p_CalculatedLinesPerRow * p_LineHeight; }
        }

        #endregion

        #region Constructor

        public MyPrintTblInfo(DocuObjTblType Type, MyList<MyFldMain> Flds, string FontStr, int LinesPerRow, int RepeatRowTexts, bool IsSubTbl, ArtInfoStrFormat ArtForm, PrintMatrix_Flag MatrixFlag)
        {
            p_Type = Type;
            p_Flds = Flds ?? new MyList<MyFldMain>();
            m_FontStr = FontStr;
            m_LinesPerRow = LinesPerRow;
            m_RepeatRowTexts = RepeatRowTexts;
            m_IsSubTbl = IsSubTbl;
            p_ArtForm = ArtForm;
            p_MatrixFlag = MatrixFlag;
            p_ColWidth = new MyList<int>();
            p_CalculatedLinesPerRow = Math.Max(1, LinesPerRow);
            p_FldsPerLine = 1;
            p_LineHeight = 40;
        }

        #endregion

        #region Measurement

        public void CalcMeasurement(MyGraphics g, MyPrintDoc Doc, MyDocData DocData, int Left, int Width, int IndentLeft, int IndentRight)
        {
            p_Left = Left + IndentLeft;
            p_Width = Math.Max(Width - IndentLeft - IndentRight, 100);
            // Lines per row is the configured value, or 1 if it is not positive, capped at the
            // field count. Fields per line is the rounded-up quotient. So 7 fields with 3 lines
            // give 3 fields per line, and field i falls in column i % 3.
            p_CalculatedLinesPerRow = Math.Max(1, Math.Min(m_LinesPerRow <= 0 ? 1 : m_LinesPerRow, Math.Max(p_Flds.Count, 1)));
            p_FldsPerLine = Math.Max(1, (p_Flds.Count + p_CalculatedLinesPerRow - 1) / p_CalculatedLinesPerRow);

            using (MyPrintResourceCache rc = MyPrintResourceCache.New_ByFontStr(m_FontStr))
            {
                Font f = rc.p_Font;
                Font fBold = rc.GetFont(Print_Flag.Font_Bold);
                // Line height is the bold font height plus 25 %, rounded up.
                p_LineHeight = (float)Math.Ceiling(g.GetFontHeight(fBold) * 1.25f);

                float[] Wanted = new float[p_FldsPerLine];
                for (int i = 0; i < p_Flds.Count; i++)
                {
                    MyFldMain Fld = p_Flds[i];
                    int Col = i % p_FldsPerLine;
                    float w = g.MeasureString(Fld.GetText_Temp(Doc.p_TempCult.p_Cult), f).Width + 2 * CELL_SPACING;
                    // A column wants the widest of its captions, and when data is given its widest
                    // value, plus spacing on both sides.
                    if (DocData != null)
                        w = Math.Max(w, DocData.GetMaxFldWidth(g, p_Type, m_IsSubTbl, f, Fld, Doc.p_TempCult.p_Cult, p_ArtForm) + 2 * CELL_SPACING);
                    Wanted[Col] = Math.Max(Wanted[Col], w);
                }

                float Sum = 0;
                foreach (float w in Wanted)
                    Sum += w;
                p_ColWidth = new MyList<int>();
                int Used = 0;
                // Columns share p_Width in proportion to their wanted widths, and the last column
                // takes the remainder so the total matches. Width 1000 with wants 200, 200 and 400
                // gives 250, 250 and 500. If no width is wanted at all, the columns before the
                // last split it evenly.
                for (int j = 0; j < p_FldsPerLine; j++)
                {
                    int w;
                    if (j == p_FldsPerLine - 1)
                        w = p_Width - Used;
                    else if (Sum <= 0)
                        w = p_Width / p_FldsPerLine;
                    else
                        w = (int)(p_Width * Wanted[j] / Sum);
                    p_ColWidth.Add(Math.Max(w, 0));
                    Used += w;
                }
            }
        }

        public bool CheckNextSpace(MyTblRec Rec, bool PrintTitle, bool FirstTime, float NextTop, float Bottom)
        {
            float Needed = p_RowHeight;
            // The first check also needs the title line and one more row. With 3 lines of 40, that
            // is 120 + 40 + 120 = 280.
            if (PrintTitle && FirstTime)
                Needed += p_LineHeight;
            if (FirstTime && Rec != null)
                Needed += p_RowHeight;
            return NextTop + Needed <= Bottom;
        }

        public RectangleF CalcRect_Row(float Left, float Top, float Width, float Height)
        {
            // The cell is inset by the spacing on both sides, and its width never goes below zero.
            return new RectangleF(Left + CELL_SPACING, Top, Math.Max(Width - 2 * CELL_SPACING, 0), Height);
        }

        #endregion
    }
}
