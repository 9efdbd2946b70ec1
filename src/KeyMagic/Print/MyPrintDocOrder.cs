/*
 * Lays out and loads data for an order printout, which has first-page and later-page headers and
 * footers, tables and a closing end text. MyPrintDocOrder works out page geometry, decides which
 * objects print on which page and builds the settings grids. Its LoadData fills one MyDocOrderData
 * with a record list per table type, honoring worker cancellation between steps. MyDocOrderData
 * keeps those lists plus a set of the types whose data has been loaded. IsLoadOfTableRequired uses
 * that set so each type is loaded at most once. FormatPlaceHolder later reads addresses from the
 * first Order record.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using CommonClasses;
using CommonControls;

using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using KeyMagic.Threading;

namespace KeyMagic.Print
{
    /// <summary>
    /// Print document for orders; the geometry is set by CalcItemBorders, and GetEndTextRect relies
    /// on the end-text rectangle stored there, so CalcItemBorders must run first.
    /// </summary>
    public class MyPrintDocOrder : MyPrintDoc
    {
        #region MEMBERS

        /// <summary>
        /// GRID FOR SETTINGS DIALOG.
        /// </summary>
        public MyGridData p_SortableTblGridData { get; set; }

        /// <summary>
        /// DICTIONARY OF SETTINGS DIALOG GRIDS.
        /// </summary>
        public Dictionary<DocuObjTblType, MyGridData> p_GridDataDict1 { get; set; }

        /// <summary>
        /// DICTIONARY OF SETTINGS DIALOG GRIDS.
        /// </summary>
        public Dictionary<DocuObjTblType, MyGridData> p_GridDataDict2 { get; set; }

        /// <summary>
        /// Bounding rectangle of the end text as last computed by CalcItemBorders; it stays Empty
        /// until then.
        /// </summary>
        private RectangleF EndText = RectangleF.Empty;

        #endregion MEMBERS

        #region CONSTRUC

        /// <summary>
        /// ORDER
        /// </summary>
        public MyPrintDocOrder(MyCont_Docu Docu, PrintMode Mode) : base(Docu, Mode) { }

        #endregion CONSTRUC

        #region METHODS

        /// <summary>
        /// Computes the bounding rectangle of each header and footer and stores the end-text
        /// rectangle, then derives the printable middle band for the first page and for other
        /// pages.
        /// </summary>
        public override void CalcItemBorders(MyGraphics g, MyDocData DocData)
        {
            RectangleF R_H_F = CalcBoundingRect(g, DocData, DocuObjPos.Header_First);
            RectangleF R_F_F = CalcBoundingRect(g, DocData, DocuObjPos.Footer_First);
            RectangleF R_H_O = CalcBoundingRect(g, DocData, DocuObjPos.Header_Other);
            RectangleF R_F_O = CalcBoundingRect(g, DocData, DocuObjPos.Footer_Other);
            EndText = CalcBoundingRect(g, DocData, DocuObjPos.EndText);
            // Band runs from the header bottom to the footer top and is clamped at zero height.
            // Example: header bottom 100, footer top 750 gives height 650; footer top 90 gives 0
            // rather than -10.
            p_MiddleBordersFirst = new RectangleF(R_H_F.X, R_H_F.Bottom, R_H_F.Width, System.Math.Max(R_F_F.Top - R_H_F.Bottom, 0f));
            p_MiddleBordersOther = new RectangleF(R_H_O.X, R_H_O.Bottom, R_H_O.Width, System.Math.Max(R_F_O.Top - R_H_O.Bottom, 0f));
            // Each table object computes its own borders through its metrics, using the same
            // graphics and data.
            p_PrintDocObj[DocuObjPos.Table].ForEach(i => i.p_Metrics.CalcBorders(g, DocData));
        }

        /// <summary>
        /// Keeps the X position, width and height measured in CalcItemBorders, but moves the top to
        /// p_NextTop.
        /// </summary>
        public override RectangleF GetEndTextRect()
        {
            return new RectangleF(EndText.X, p_NextTop, EndText.Width, EndText.Height);
        }

        /// <summary>
        /// Maps the five order layout IDs to page positions; any other ID throws, and Table has no
        /// layout ID here.
        /// </summary>
        public override DocuObjPos LayID2Position(LayoutID LayID)
        {
            switch (LayID)
            {
                case LayoutID.Docu_Order_Header_First: return DocuObjPos.Header_First;
                case LayoutID.Docu_Order_Header_Other: return DocuObjPos.Header_Other;
                case LayoutID.Docu_Order_Footer_First: return DocuObjPos.Footer_First;
                case LayoutID.Docu_Order_Footer_Other: return DocuObjPos.Footer_Other;
                case LayoutID.Docu_Order_EndText: return DocuObjPos.EndText;
                default: throw new System.Exception();
            }
        }

        /// <summary>
        /// First-page header and footer print only on page one, the "Other" ones only on later
        /// pages, and table and end text on every page; unknown positions never print.
        /// </summary>
        public override bool PrintObjOnThisPage(DocuObjPos Pos, bool IsFirstPage)
        {
            switch (Pos)
            {
                case DocuObjPos.Header_First:
                case DocuObjPos.Footer_First: return IsFirstPage;
                case DocuObjPos.Header_Other:
                case DocuObjPos.Footer_Other: return !IsFirstPage;
                case DocuObjPos.Table:
                case DocuObjPos.EndText: return true;
                default: return false;
            }
        }

        /// <summary>
        /// Builds one print-info entry per table in the container, keyed by table type, from that
        /// table's fields, font, lines per row and format.
        /// </summary>
        public override MyDictionary<DocuObjTblType, MyPrintTblInfo> InitPrintTblInfo(MyCont_DocuObjTbl DocuObjTbl)
        {
            var TblInfo = new MyDictionary<DocuObjTblType, MyPrintTblInfo>();
            foreach (var TblCont in DocuObjTbl.p_List_Tbl)
            {
                // Every table gets the same fixed options: row texts repeat value 5, no horizontal
                // line after the data and no matrix flags.
                TblInfo.Add(TblCont.p_Type,
                    new MyPrintTblInfo(
                        TblCont.p_Type,
                        TblCont.p_List_Fld,
                        TblCont.p_Font,
                        TblCont.p_LinesPerRow,
                        /*RepeatRowTexts*/5,
                        /*IsHorLineAtEndOfData*/false,
                        TblCont.p_ArtForm,
                        PrintMatrix_Flag.None));
            }
            return TblInfo;
        }

        /// <summary>
        /// Builds the grids for the settings dialog from the document's main tables: one row per
        /// table, plus two field grids per table type.
        /// </summary>
        public override void InitDataForSetting()
        {
            MyList<MyCont_Tbl> TblList = p_Docu.p_List_DocuTbl_Main;
            MyList<MyGridRowBase> TblList2 = new MyList<MyGridRowBase>();
            p_GridDataDict1 = new Dictionary<DocuObjTblType, MyGridData>();
            p_GridDataDict2 = new Dictionary<DocuObjTblType, MyGridData>();
            // Both field grids show the same two columns, field and table.
            FldID_Main[] FldIDArray = new FldID_Main[] { FldID_Main.NoTbl_Fld, FldID_Main.NoTbl_Tbl };
            foreach (MyCont_Tbl TblCont in TblList)
            {
                TblList2.Add(new MyGridRow_DocuTbl(TblCont));

                MyList<MyGridRowBase> FldRows1, FldRows2;
                // The first out list goes into FldRows2 and the second into FldRows1, so the names
                // are swapped relative to the dictionaries they fill below.
                MyGridRow_Fld.NewGridRow_List(TblCont.p_List_Fld, MyListType.Print, TblCont.p_Tbl, p_TempCult, out FldRows2, out FldRows1);
                // Dictionary 1 holds sorted data and uses the table's field comparer;
                // Dictionary.Add throws if two main tables share a type.
                p_GridDataDict1.Add(TblCont.p_Type, new MyGridData(FldRows2,
                    MyGridCol_Main.NewGridCol_List(FldIDArray), MyGridRow_Fld.NewComparer(TblCont.p_Tbl), GridDataInitFlag.SortedData | GridDataInitFlag.BitArray));
                // Dictionary 2 holds the other field list, unsorted and with no comparer.
                p_GridDataDict2.Add(TblCont.p_Type, new MyGridData(FldRows1,
                    MyGridCol_Main.NewGridCol_List(FldIDArray), null, GridDataInitFlag.BitArray));
            }

            // Table list grid with the table and active-flag columns, unsorted.
            p_SortableTblGridData = new MyGridData(TblList2, MyGridCol_Main.NewGridCol_List(new FldID_Main[] { FldID_Main.NoTbl_Tbl, FldID_Main.NoTbl_DocuActive }), null, GridDataInitFlag.BitArray);
        }

        /// <summary>
        /// Returns one data object in a list, or null as soon as the worker reports cancellation.
        /// </summary>
        public override MyDocDataList LoadData(MyForm_Worker Worker)
        {
            MyDocDataList List = new MyDocDataList(p_Docu.p_Type);
            var DocData = new MyDocOrderData(p_DocDataPool);
            if (MyForm_Worker.IsCancellationPending(Worker)) return null;
            // The table types this document type uses; they decide which placeholder lists are
            // added below.
            using (var TblTypes = MyCont_Docu.DocuType2TblTypes(p_Docu.p_Type))
            {
                switch (p_Mode)
                {
                    case PrintMode.Print:
                        MyList<MyCont_Tbl> DocuTbl = p_Docu.p_List_DocuTbl_Main;
                        if (MyForm_Worker.IsCancellationPending(Worker)) return null;
                        // What gets loaded depends on the source table of the pool records; any
                        // source other than Order, Key or Cyl throws.
                        switch (p_DocDataPool.p_Tbl.p_TblID)
                        {
                            case TblID_Main.Order:
                                // Order source: the pool records themselves become the Order list,
                                // if that table is active and not yet loaded.
                                if (DocData.IsLoadOfTableRequired(DocuObjTblType.Order, DocuTbl))
                                {
                                    //ORDER LOAD.
                                    MyTblRecList MainTblRecList = MyTblRecList.NewList(MyTblMain.p_Order, p_DocDataPool.p_Recs, Worker);
                                    if (MyForm_Worker.IsCancellationPending(Worker)) return null;
                                    DocData.AddTblRecList(DocuObjTblType.Order, MainTblRecList, true);
                                }
                                if (MyForm_Worker.IsCancellationPending(Worker)) return null;
                                // Key records are loaded through the first pool record cast to
                                // MyRecB, so this path expects at least one pool record.
                                if (DocData.IsLoadOfTableRequired(DocuObjTblType.Key, DocuTbl))
                                {
                                    //KEY LOAD.
                                    MyTblRecList MainTblRecList = MyTblRecList.NewList(MyTblMain.p_Key,
                                        DbM_Cluster.M.LoadList_OneGrid((MyDbMaster<TblID_Main, FldID_Main>.MyRecB)p_DocDataPool.p_Recs[0], LoadRecFlag.Load_One, MyTblMain.p_Key, Worker), Worker);
                                    if (MyForm_Worker.IsCancellationPending(Worker)) return null;
                                    DocData.AddTblRecList(DocuObjTblType.Key, MainTblRecList, true);
                                }
                                // Cyl records are loaded from the first pool record in the same
                                // way as Key.
                                if (DocData.IsLoadOfTableRequired(DocuObjTblType.Cyl, DocuTbl))
                                {
                                    //CYL LOAD.
                                    MyTblRecList MainTblRecList = MyTblRecList.NewList(MyTblMain.p_Cyl,
                                        DbM_Cluster.M.LoadList_OneGrid((MyDbMaster<TblID_Main, FldID_Main>.MyRecB)p_DocDataPool.p_Recs[0], LoadRecFlag.Load_One, MyTblMain.p_Cyl, Worker), Worker);
                                    if (MyForm_Worker.IsCancellationPending(Worker)) return null;
                                    DocData.AddTblRecList(DocuObjTblType.Cyl, MainTblRecList, true);
                                }
                                break;
                            case TblID_Main.Key:
                                // Key source: the pool records are used directly as the Key list.
                                if (DocData.IsLoadOfTableRequired(DocuObjTblType.Key, DocuTbl))
                                {
                                    //KEY LOAD.
                                    MyTblRecList MainTblRecList = MyTblRecList.NewList(MyTblMain.p_Key, p_DocDataPool.p_Recs, Worker);
                                    if (MyForm_Worker.IsCancellationPending(Worker)) return null;      
                                    DocData.AddTblRecList(DocuObjTblType.Key, MainTblRecList, true);
                                }
                                break;
                            case TblID_Main.Cyl:
                                // Cyl source: the pool records are used directly as the Cyl list.
                                if (DocData.IsLoadOfTableRequired(DocuObjTblType.Cyl, DocuTbl))
                                {
                                    //CYL LOAD.
                                    MyTblRecList MainTblRecList = MyTblRecList.NewList(MyTblMain.p_Cyl, p_DocDataPool.p_Recs, Worker);
                                    if (MyForm_Worker.IsCancellationPending(Worker)) return null; 
                                    DocData.AddTblRecList(DocuObjTblType.Cyl, MainTblRecList, true);
                                }
                                break;
                            default:
                                throw new System.Exception();
                        }

                        // Any type the document uses that still has no list gets one built without
                        // records and is not marked loaded, so GetTblRecList finds an entry for
                        // every type.
                        foreach (DocuObjTblType TblType in TblTypes)
                        {
                            if (!DocData.m_MainTblRecDict.ContainsKey(TblType))
                                DocData.AddTblRecList(TblType, MyTblRecList.NewList(MyCont_Docu.TblType2Tbl(TblType), /*Recs*/null, Worker), false);
                        }
                        break;
                    // Test mode fills every type with two copies of the static test record and
                    // marks each type loaded, so no database access happens.
                    case PrintMode.Test:
                        foreach (DocuObjTblType TblType in TblTypes)
                        {
                            DocData.AddTblRecList(TblType, MyTblRecList.NewList(MyCont_Docu.TblType2Tbl(TblType),
                                new MyGridRowBase[] { MyRecMain_Test.p_StaticRec, MyRecMain_Test.p_StaticRec }, Worker), true);
                            // Adding the type again is harmless, because AddTblRecList already
                            // added it and HashSet ignores duplicates.
                            DocData.m_LoadedHash.Add(TblType);
                        }
                        break;
                }
            }
            List.Add(DocData);
            return List;
        }
        #endregion METHODS
    }

    #region MyDocOrderData

    /// <summary>
    /// Order print data: one record list per table type, plus the set of types whose lists hold
    /// loaded or test data and not just a placeholder.
    /// </summary>
    public class MyDocOrderData : MyDocData
    {
        #region MEMBERS

        /// <summary>
        /// Record list per table type; it is filled by AddTblRecList and read by the getters and
        /// width calculations.
        /// </summary>
        public Dictionary<DocuObjTblType, MyTblRecList> m_MainTblRecDict;
        /// <summary>
        /// Table types that count as loaded; IsLoadOfTableRequired checks this set.
        /// </summary>
        public HashSet<DocuObjTblType> m_LoadedHash;

        #endregion MEMBERS

        #region CONSTRUC

        public MyDocOrderData(MyDocDataPool DocDataPool) : base(DocDataPool) 
        {
            m_MainTblRecDict = new Dictionary<DocuObjTblType, MyTblRecList>();
            m_LoadedHash = new HashSet<DocuObjTblType>();
        }

        #endregion CONSTRUC

        #region METHODS

        /// <summary>
        /// Uses the Dictionary indexer, so a type without a list throws KeyNotFoundException.
        /// </summary>
        public override MyTblRecList GetTblRecList(DocuObjTblType TblType)
        {
            return m_MainTblRecDict[TblType];
        }

        /// <summary>
        /// Resets the current position of every record list.
        /// </summary>
        public override void InitData(DocDataInitFlag flag)
        {
            foreach (MyTblRecList TblRecList in m_MainTblRecDict.Values)
                TblRecList.InitCurrent();
        }

        /// <summary>
        /// Replaces any list already stored for the type; the type is marked loaded only when
        /// AddToHash is true.
        /// </summary>
        public void AddTblRecList(DocuObjTblType TblType, MyTblRecList TblRecList, bool AddToHash)
        {
            if (m_MainTblRecDict.ContainsKey(TblType))
                m_MainTblRecDict[TblType] = TblRecList;
            else
                m_MainTblRecDict.Add(TblType, TblRecList);
            if (AddToHash) m_LoadedHash.Add(TblType);
        }

        /// <summary>
        /// True only if the type is not yet loaded and the main tables contain an active table of
        /// that type. Example: Key is active but already in m_LoadedHash, so the result is false;
        /// Cyl is not in the list, so the result is false.
        /// </summary>
        public bool IsLoadOfTableRequired(DocuObjTblType TblType, MyList<MyCont_Tbl> MainTbls)
        {
            if (m_LoadedHash.Contains(TblType)) return false;
            var TblCont = MainTbls.FirstOrDefault(d => d.p_Type == TblType);
            return TblCont != null && TblCont.p_Active;
        }

        /// <summary>
        /// Outside Print mode nothing needs loading; otherwise the check follows the same
        /// source-table cases as LoadData, using this object's loaded set.
        /// </summary>
        public override bool IsLoadRequired(MyPrintDoc Doc)
        {
            if (Doc.p_Mode != PrintMode.Print) return false;
            MyList<MyCont_Tbl> DocuTbl = Doc.p_Docu.p_List_DocuTbl_Main;
            MyPrintDocOrder PrintDoc = (MyPrintDocOrder)Doc;

            switch (Doc.p_DocDataPool.p_Tbl.p_TblID)
            {
                case TblID_Main.Order:
                    // For an Order source, a load is needed if any of the three types still needs
                    // one; || stops at the first true.
                    return IsLoadOfTableRequired(DocuObjTblType.Order, DocuTbl) ||
                        IsLoadOfTableRequired(DocuObjTblType.Key, DocuTbl) ||
                        IsLoadOfTableRequired(DocuObjTblType.Cyl, DocuTbl);
                case TblID_Main.Key:
                    return IsLoadOfTableRequired(DocuObjTblType.Key, DocuTbl);
                case TblID_Main.Cyl:
                    return IsLoadOfTableRequired(DocuObjTblType.Cyl, DocuTbl);
                default:
                    throw new System.Exception();
            }
        }
        /// <summary>
        /// Widest cell of the field over all records of the type, or 0 if there are none.
        /// </summary>
        public override int GetMaxFldWidth(MyGraphics g, DocuObjTblType TblType, bool IsSubTbl, Font f, MyFldMain Fld, MyCult Cult, ArtInfoStrFormat ArtForm)
        {
            int Width = 0;
            foreach (var TblRec in m_MainTblRecDict[TblType].p_List)
            {
                // Math.Max of an int and a float yields a float, and the cast truncates it.
                // Example: widths 12.7 and then 30.2 give 12 and then 30.
                Width = (int)System.Math.Max(Width, GetCellWidth(g, f, TblRec.p_Rec.GetCellInfo(Fld, Cult, ArtForm), /*IsLink*/false, false));
            }
            return Width;
        }

        /// <summary>
        /// NOTE:    Address placeholders are filled from the first Order record.
        /// </summary>
        public override string FormatPlaceHolder(MyPrintDoc Doc, DocuObjDrawMode Mode, MyPrintObj PrintObj, PlaceHolder ph)
        {
            // Only address placeholders are handled; any other class yields "?".
            if (MyPlaceHolderInfo.GetClass(ph) == PlaceHolderClass.AddressFld)
            {
                var DocuObjAddr = PrintObj.p_DocuObj as MyCont_DocuObjAddr;
                if (DocuObjAddr != null)
                {
                    // Address objects with no Order records produce an empty string.
                    var TblRecList = GetTblRecList(DocuObjTblType.Order);
                    if (TblRecList != null && TblRecList.p_List.Count > 0)
                    {
                        var Rec = TblRecList.p_List[0].p_Rec as MyRecMain_Order;
                        if (Rec != null)
                        {
                            IMyAddress Addr = null;
                            // Picks the address matching the object's type; an unlisted type
                            // leaves Addr null when it is passed to FormatAddress.
                            switch (DocuObjAddr.p_AddrType)
                            {
                                case DocuObjAddrType.Conn_Sett_Billing: Addr = Rec.p_Container.p_Addr_Billing; break;
                                case DocuObjAddrType.Conn_Sett_Recipient: Addr = Rec.p_Container.p_Addr_Recipient; break;
                                case DocuObjAddrType.Conn_Sett_Sender: Addr = Rec.p_Container.p_Addr_Sender; break;
                                case DocuObjAddrType.Conn_Sett_Shipping: Addr = Rec.p_Container.p_Addr_Shipping; break;
                            }
                            // Formats with the document's temporary culture.
                            return MyPlaceHolderInfo.FormatAddress(ph, Addr, Doc.p_TempCult.p_Cult);
                        }
                    }
                    else return string.Empty;
                }
            }
            // Reached for non-address placeholders, for objects that are not address objects, and
            // when the first record is not an order record.
            return "?";
        }
        #endregion METHODS
    }

    #endregion MyDocOrderData
}
