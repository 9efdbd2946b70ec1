/*
 * Lays out and draws the tables of one printable document object, one under another, in the
 * document's middle area. CalcBorders must run first: it rebuilds the layout info for each table
 * type from the document and measures it against the middle borders, and Draw and _DrawTable then
 * look that info up by table type. Draw first checks that each non-empty table could at least
 * start on an empty middle area. It then draws the printable tables in order, moving the
 * document's shared p_NextTop down. _DrawTable draws a title, a header row and one block per
 * record, recursing into active subtables, and stops as soon as space runs out, leaving each
 * record list's p_CurrPos on the record not yet finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

using CommonClasses;
using KeyMagic.Sources;
using DataBase = KeyMagic.Sources.DataBase;

using Doc = KeyMagic.Print.MyPrintDoc;
using PrintObj = KeyMagic.Print.MyPrintObj;
using DocuObj_Tbl = KeyMagic.Sources.MyCont_DocuObjTbl;


namespace KeyMagic.Print
{
    /// <summary>
    /// Table implementation of IMyPrintObjMetrics; its only layout state is the dictionary filled
    /// by CalcBorders.
    /// </summary>
    public class PrintObjMetrics_Table : IMyPrintObjMetrics
    {
        #region Members

        private PrintObj m_PrintObj;

        private Doc m_Doc;

        private DocuObj_Tbl m_DocuObjTbl;

        /// <summary>
        /// Layout info per table type, replaced on every CalcBorders call; Draw and _DrawTable
        /// index it directly, so a table type missing from it throws KeyNotFoundException.
        /// </summary>
        private Dictionary<DocuObjTblType, MyPrintTblInfo> m_PrintTblDict;

        #endregion Members

        #region Constructor

        /// <summary>
        /// The cast requires the print object's p_DocuObj to be a MyCont_DocuObjTbl, otherwise
        /// InvalidCastException is thrown; the dictionary starts empty until CalcBorders fills it.
        /// </summary>
        public PrintObjMetrics_Table( PrintObj PrintObj )
        {
            m_PrintObj = PrintObj;
            m_Doc = PrintObj.p_Doc;

            m_DocuObjTbl = (DocuObj_Tbl)PrintObj.p_DocuObj;
            m_PrintTblDict = new Dictionary<DocuObjTblType, MyPrintTblInfo>();

        } // PrintObjMetrics_Table( PrintObj)

        #endregion Constructor

        #region Private Methods (Main)

        public void CalcBorders( MyGraphics g, MyDocData DocData )
        {
            //
            // Clean memory resources.
            m_PrintTblDict.Clear();
            m_PrintTblDict = null;

            //
            // Init before recalcing..
            //
            m_PrintTblDict = m_Doc.InitPrintTblInfo(m_DocuObjTbl);

            // Every table is measured against the left edge and width of the document's first
            // middle borders, both rounded to whole units, with the last two arguments passed as
            // zero.
            foreach (MyPrintTblInfo OnePrintTbl in m_PrintTblDict.Values)
                OnePrintTbl.CalcMeasurement(g, m_Doc, DocData, m_Doc.p_MiddleBordersFirst.Left.RoundToInt(), m_Doc.p_MiddleBordersFirst.Width.RoundToInt(), 0, 0);

        } // CalcBorders( MyGraphics, MyDocData)

        /// <summary>
        /// Returns the table title in the document's current culture, or an empty string when there
        /// is none. TblTitle placeholders are only substituted when drawing on paper or preview; in
        /// other modes the raw text is returned, which still decides whether _DrawTable reserves a
        /// title line. Every such placeholder other than T_TotCnt becomes "?".
        /// </summary>
        private String _ReplacePlaceHolder_Title(DocuObjDrawMode Mode, IMyDocuTbl DocuTbl, MyTblRecList TblRecs)
        {
            String lTitle = DocuTbl.p_Dict_Title.TryGetOrDefault(m_Doc.p_TempCult.p_Cult) ?? String.Empty;
            if (Mode == DocuObjDrawMode.DrawOnPaperOrPreview)
            {
                foreach (PlaceHolder ph in MyTools.GetEnumValues<PlaceHolder>(delegate (PlaceHolder ph) { return MyPlaceHolderInfo.GetClass(ph) == PlaceHolderClass.TblTitle; }))
                {
                    String lReplaceStr = "?";
                    if (ph == PlaceHolder.T_TotCnt)
                    {
                        // T_TotCnt defaults to the number of records, e.g. "3" for three records.
                        lReplaceStr = TblRecs.p_List.Count.ToString();
                        //
                        // Ermitteln, ob sich die Anzahl (im Falle von Auftragen oder Schliesszylinden) nicht ermitteln lassen kann, ohne das Dataset komplett durchzugehen.
                        // Problem im Falle von Schlüsseln ist die Menge, die ja grösser als 1 sein kann.
                        // Daher sind diese Tables hier auch von dieser Massnahme betroffen.
                        if (TblRecs.p_List.Count > 0)
                        {
                            // For key, cylinder and journal tables the count becomes the summed
                            // quantity instead: three key records with quantities 2, 1 and 5 give
                            // "8" rather than "3". The table ID of the first record decides the
                            // cast for every record in the list.
                            switch (TblRecs.p_List[0].p_Rec.p_Tbl.p_TblID)
                            {
                                case DataBase.TblID_Main.Cyl:
                                case DataBase.TblID_Main.JourKey:
                                case DataBase.TblID_Main.JourCyl:
                                case DataBase.TblID_Main.Key:
                                    Int32 lTotCnt = 0;
                                    foreach (MyTblRec OneRec in TblRecs.p_List)
                                        switch (TblRecs.p_List[0].p_Rec.p_Tbl.p_TblID)
                                        {
                                            case DataBase.TblID_Main.Cyl:
                                            case DataBase.TblID_Main.Key:
                                                lTotCnt += ((DataBase.IMyRecMain_KeyOrCyl)OneRec.p_Rec).p_Quantity;
                                                break;

                                            case DataBase.TblID_Main.JourKey:
                                                lTotCnt += ((DataBase.MyRecMain_JourKey)OneRec.p_Rec).p_Key_Quantity;
                                                break;

                                            case DataBase.TblID_Main.JourCyl:
                                                lTotCnt += ((DataBase.MyRecMain_JourCyl)OneRec.p_Rec).p_Cyl_Quantity;
                                                break;
                                        }
                                    lReplaceStr = lTotCnt.ToString();
                                    break;

                                default:
                                    break;
                            }
                        }
                    }

                    // Replace substitutes every occurrence of the placeholder text in the title.
                    lTitle = lTitle.Replace(MyPlaceHolderInfo.PlaceHolder2Str(ph), lReplaceStr);
                }
            }
            return lTitle;
        } // _ReplacePlaceHolder_Title(DocuObjDrawMode,IMyDocuTbl,MyTblRecList)

        /// <summary>
        /// Draws, or in any other mode only measures, one table from NextTop and returns the top
        /// below it. The first pass of the loop is the header row of field captions; each later
        /// pass handles the record at p_CurrPos and then advances it. When CheckNextSpace refuses
        /// the next part, it returns at once with EnoughSpace false.
        /// </summary>
        private Single _DrawTable(MyGraphics g, DocuObjDrawMode Mode, MyDocData DocData, RectangleF Borders,
                                  IMyDocuTbl DocuTbl, MyTblRecList TblRecs, Single NextTop, out Boolean EnoughSpace)
        {
            Boolean lDraw = Mode == DocuObjDrawMode.DrawOnPaperOrPreview;
            String lTitle = _ReplacePlaceHolder_Title(Mode, DocuTbl, TblRecs);
            // The resource cache is built from the table's font string and disposed when the table
            // is done.
            using (MyPrintResourceCache lResourceCache = MyPrintResourceCache.New_ByFontStr(DocuTbl.p_Font))
            {
                Boolean lFirstTime = true;
                MyPrintTblInfo lPrintTblInfo = m_PrintTblDict[DocuTbl.p_Type];
                // An empty list still enters the loop once, so the space check and the title run;
                // the break after the title leaves it, and no header row is drawn.
                while (TblRecs.p_CurrPos < TblRecs.p_List.Count || TblRecs.p_List.Count == 0)
                {
                    // The title belongs only before the first record and only when it has visible
                    // text.
                    Boolean PrintTitle = TblRecs.p_CurrPos == 0 && !String.IsNullOrWhiteSpace(lTitle);
                    MyTblRec OneRec = TblRecs.p_List.Count == 0 ? null : (MyTblRec)TblRecs.p_List[TblRecs.p_CurrPos];
                    // The check is told whether a title and the header row are still due and
                    // compares against the bottom of the borders.
                    EnoughSpace = lPrintTblInfo.CheckNextSpace(OneRec, PrintTitle, lFirstTime, NextTop, Borders.Bottom);
                    if (!EnoughSpace)
                        return NextTop;

                    // The title takes one line height and is drawn bold.
                    if (PrintTitle && lFirstTime)
                    {
                        if (lDraw)
                        {
                            RectangleF lRectF = new RectangleF(lPrintTblInfo.p_Left, NextTop, lPrintTblInfo.p_Width, lPrintTblInfo.p_LineHeight);
                            lResourceCache.PrintText(g, lRectF, lTitle, Print_Flag.Font_Bold);
                        }
                        NextTop += lPrintTblInfo.p_LineHeight;
                    }

                    if (TblRecs.p_List.Count == 0)
                        break;

                    //
                    // Nur auf der Preview etwas fuellen..
                    if (lDraw)
                        g.FillRectangle(Color.Black, lFirstTime ? Color.FromArgb(220, 220, 220) : Color.Transparent,
                                        new RectangleF(lPrintTblInfo.p_Left, NextTop, lPrintTblInfo.p_Width, lPrintTblInfo.p_RowHeight));

                    for (Int32 i = 0; i < lPrintTblInfo.p_CalculatedLinesPerRow; i++)
                    {
                        Boolean lFirstRow = i == 0;
                        Int32 ColLeft = lPrintTblInfo.p_Left;
                        for (Int32 j = 0; j < lPrintTblInfo.p_FldsPerLine; j++)
                        {
                            // p_ColWidth holds one width per column; ColLeft adds them up from the
                            // table's left edge.
                            Int32 lColWidth = lPrintTblInfo.p_ColWidth[j];
                            Boolean lFirstCol = j == 0;

                            //
                            // Vertikale Trennlinien nur auf den nicht ersten Spalten
                            if (lDraw && !lFirstCol)
                                g.DrawLine(ColLeft, NextTop, ColLeft, NextTop + lPrintTblInfo.p_LineHeight);

                            //
                            // Horizontale Trennlinien nur zwischen den Zeilen anzeigen
                            if (lDraw && !lFirstRow)
                                g.DrawPatternLine(ColLeft, NextTop, ColLeft + lColWidth, NextTop);

                            //
                            // Check, if sufficient space to print the field
                            int lFldIndex = (i * lPrintTblInfo.p_FldsPerLine) + j;
                            if (lDraw && lFldIndex < lPrintTblInfo.p_Flds.Count)
                            {
                                DataBase.MyFldMain OneFld = (DataBase.MyFldMain)lPrintTblInfo.p_Flds[lFldIndex];
                                RectangleF lPrintRect = lPrintTblInfo.CalcRect_Row(ColLeft, NextTop, lColWidth, lPrintTblInfo.p_LineHeight);
                                // On the header pass the cell shows the field caption in the
                                // current culture instead of record data.
                                if (lFirstTime)
                                    // Title..
                                    lResourceCache.PrintText(g, lPrintRect, OneFld.GetText_Temp(m_Doc.p_TempCult.p_Cult), Print_Flag.None);
                                else
                                {
                                    Print_Flag lPrintFlag = Print_Flag.None;
                                    // OneRec is not null here, because an empty list has already
                                    // left the loop.
                                    CommonControls.MyCellInfo lCellDescr = OneRec.p_Rec.GetCellInfo(OneFld, m_Doc.p_TempCult.p_Cult, DocuTbl.p_ArtForm, lPrintTblInfo.p_MatrixFlag);

                                    // Bold takes precedence over fixed pitch; right alignment can
                                    // be added to either.
                                    if (OneRec.p_Rec.IsFontBold(OneFld))
                                        lPrintFlag |= Print_Flag.Font_Bold;

                                    else if (lCellDescr.p_FixedPitch)
                                        lPrintFlag |= Print_Flag.Font_FixPitch;

                                    if (OneFld.p_Alignment == DataBase.FldMain_Alignment.Right)
                                        lPrintFlag |= Print_Flag.Alignement_Right;

                                    // Splitten, bei evtl. unterschiedlichen Texten...
                                    if (lCellDescr.p_Dual || (lCellDescr.p_Dual_Possible && (lPrintFlag & Print_Flag.Alignement_Right) == Print_Flag.Alignement_Right))
                                    {
                                        // A dual cell, or a right-aligned cell that could be dual,
                                        // is split in half: a 120 wide rectangle gives two 60 wide
                                        // parts. Max keeps the right part from getting a negative
                                        // width. The separator is solid for dual cells and
                                        // patterned otherwise.
                                        RectangleF lLeft = lPrintRect;
                                        lLeft.Width /= 2;
                                        RectangleF lRight = lLeft;
                                        lRight.X = lLeft.Right;
                                        lRight.Width = Math.Max(0, lPrintRect.Width - lLeft.Width);

                                        lResourceCache.PrintText(g, lLeft, lCellDescr.m_Text1, lPrintFlag);
                                        lResourceCache.PrintText(g, lRight, lCellDescr.m_Text2, lPrintFlag);

                                        if (lCellDescr.p_Dual)
                                            g.DrawLine(lLeft.Right, lLeft.Top, lLeft.Right, lLeft.Bottom);

                                        else
                                            g.DrawPatternLine(lLeft.Right, lLeft.Top, lLeft.Right, lLeft.Bottom);
                                    }
                                    else
                                        lResourceCache.PrintText(g, lPrintRect, lCellDescr.m_Text1, lPrintFlag);
                                } // else first Time...
                            }
                            ColLeft += lColWidth;
                        }
                        NextTop += lPrintTblInfo.p_LineHeight;
                    } // for( int i )

                    // Subtables and the position step apply only to record passes, not to the
                    // header pass.
                    if (!lFirstTime)
                    {
                        MyCont_Tbl lTbl = DocuTbl as MyCont_Tbl;
                        if (OneRec.p_SubTblDict != null && lTbl != null)
                        {
                            Boolean lWasPrinted = false;
                            foreach (MyCont_TblSub OneSubTbl in lTbl.p_List_TblSub)
                            {
                                MyTblRecList OneTblRecList;
                                if (OneSubTbl.p_Active && OneRec.p_SubTblDict.TryGetValue(OneSubTbl.p_Type, out OneTblRecList) && OneTblRecList.p_List.Count > 0)
                                {
                                    // A 25 unit gap goes before each printed subtable and once
                                    // more after the group.
                                    NextTop += 25;
                                    // The subtable uses its own layout entry by p_Type and its own
                                    // record list and p_CurrPos, within the same borders.
                                    NextTop = _DrawTable(g, Mode, DocData, Borders, OneSubTbl, OneTblRecList, NextTop, out EnoughSpace);
                                    // The parent's p_CurrPos is not advanced here, so the parent
                                    // record stays current while the subtable list keeps its own
                                    // position.
                                    if (!EnoughSpace)
                                        return NextTop;

                                    lWasPrinted = true;
                                }
                            } // foreach( OneSubTbl)

                            // Subtabellen wurden gedruckt, dann etwaas Luft lassen..
                            if (lWasPrinted)
                                NextTop += 25;
                        }

                        TblRecs.p_CurrPos++;
                    }
                    lFirstTime = false;
                } // while (...)
            }

            // Reached only after every record has been drawn, or after the title of an empty
            // table.
            EnoughSpace = true;
            return NextTop;
        }// _DrawTable( MyGraphics, DocuObjDrawMode, MyDocData, RectangleF, IMyDocuTbl, MyTblRecList, Single, out Boolean)


        /// <summary>
        /// Returns true when a table ran out of space partway, false when all printable tables were
        /// drawn. It also returns false without drawing anything when some non-empty table cannot
        /// fit its title, header and first record even at the top of an empty middle area.
        /// </summary>
        public Boolean Draw( MyGraphics g, MyDocData DocData, DocuObjDrawMode Mode )
        {
            RectangleF lMiddleRect = m_Doc.GetMiddleRect(DocData);

            foreach (MyCont_Tbl OneCont in m_DocuObjTbl.p_List_Tbl)
            {
                MyTblRecList OneTblRecs = DocData.GetTblRecList(OneCont.p_Type);
                if (OneTblRecs != null)
                    if (OneTblRecs.p_List.Count > 0 && !m_PrintTblDict[OneCont.p_Type].CheckNextSpace(OneTblRecs.p_List[0], true, true, lMiddleRect.Top, lMiddleRect.Bottom))
                        return false;
            }

            // p_NextTop is shared document state; drawing always restarts at the top of the middle
            // area.
            m_Doc.p_NextTop = lMiddleRect.Top;
            // Only tables accepted by CanPrintMainDocuTbl are drawn, while the space check above
            // covered all tables.
            foreach (MyCont_Tbl OneCont in m_DocuObjTbl.p_List_Tbl.FindAll(d=>m_Doc.CanPrintMainDocuTbl(d,DocData)))
            {
                Single lCurTop = m_Doc.p_NextTop;
                Boolean lEnoughSpace = false;

                // p_NextTop takes the position where drawing stopped, even when space ran out.
                m_Doc.p_NextTop = _DrawTable(g, Mode, DocData, lMiddleRect, OneCont, DocData.GetTblRecList(OneCont.p_Type), lCurTop, out lEnoughSpace);

                // If there is not enough space to generate the remaining information, then, create a new Page with the same DocuObj..
                if (!lEnoughSpace)
                    return true;

                // 25 units of spacing are left between consecutive tables.
                m_Doc.p_NextTop += 25;

                // Signal, that a new Page is not necessary...
            } // foreach( OneCont)
            return false;
        }//Draw(...)

        #endregion Private Methods (Main)
    }
}
