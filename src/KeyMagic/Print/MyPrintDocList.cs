/*
 * Prints a document as one list: a main table whose records each carry their own child records
 * from the main table's sub-tables. The print class lays out a single middle area between header
 * and footer and builds per-table print info and grid data for the settings screen. It then loads
 * records into one MyDocListData and returns it inside a MyDocDataList. Test modes fill rows from
 * a static test record, while Print mode takes main records from the data pool and loads each
 * active sub-table per main record. MyDocListData records which sub-table types are loaded, which
 * IsLoadRequired and IsLoadOfAnySubTablesRequired consult, and measures the widest cell of a
 * field.
 */
using KeyMagic.Sources;
using System;
using System.Collections.Generic;
using System.Drawing;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Printing;
using KeyMagic.Threading;
using CommonClasses;
using CommonControls;

namespace KeyMagic.Print
{
    public class MyPrintDocList : MyPrintDoc
    {
        #region プロパティ
        public MyGridData p_MainGridData1 { get; set; }
        public MyGridData p_MainGridData2 { get; set; }
        public MyGridData p_SubTblGridData { get; set; }
        public Dictionary<DocuObjTblType, MyGridData> p_GridDataDict1 { get; set; }
        public Dictionary<DocuObjTblType, MyGridData> p_GridDataDict2 { get; set; }
        #endregion

        #region コンストラクタ
        public MyPrintDocList(MyCont_Docu Docu, PrintMode Mode)
            : base(Docu, Mode)
        {
        }
        #endregion

        #region 外部メソッド
        public override void CalcItemBorders(MyGraphics g, MyDocData DocData)
        {
            // The middle area runs from the header's bottom to the footer's top, at the header's X
            // and width. With a header bottom of 100 and a footer top of 700 its height is 600; if
            // the footer top were 90, Math.Max keeps the height at 0 instead of -10.
            RectangleF HeaderBRect_First = CalcBoundingRect(g, DocData, DocuObjPos.Header_First);
            RectangleF FooterBRect_First = CalcBoundingRect(g, DocData, DocuObjPos.Footer_First);

            RectangleF MiddleBRect = new RectangleF(
                HeaderBRect_First.X, HeaderBRect_First.Bottom,
                HeaderBRect_First.Width,
                Math.Max(FooterBRect_First.Top - HeaderBRect_First.Bottom, 0));

            // First and later pages share one middle area, since LayID2Position maps layouts only
            // to the _First header and footer positions.
            p_MiddleBordersOther = MiddleBRect;
            p_MiddleBordersFirst = MiddleBRect;

            // Each table object then works out its own borders with the same graphics and document
            // data.
            p_PrintDocObj[DocuObjPos.Table].ForEach(i => i.p_Metrics.CalcBorders(g, DocData));
        }

        /// <summary>
        /// Only the list header and footer layouts have a position; any other LayoutID throws.
        /// </summary>
        public override DocuObjPos LayID2Position(LayoutID LayID)
        {
            switch (LayID)
            {
                case LayoutID.Docu_List_Header: return DocuObjPos.Header_First;
                case LayoutID.Docu_List_Footer: return DocuObjPos.Footer_First;
                default: throw new Exception();
            }
        }

        /// <summary>
        /// IsFirstPage is not consulted, so the table, header and footer print on every page and
        /// all other positions on none.
        /// </summary>
        public override Boolean PrintObjOnThisPage(DocuObjPos Pos, Boolean IsFirstPage)
        {
            switch (Pos)
            {
                case DocuObjPos.Table: case DocuObjPos.Header_First: case DocuObjPos.Footer_First: return true;
                default: return false;
            }
        }

        public override MyDictionary<DocuObjTblType, MyPrintTblInfo> InitPrintTblInfo(MyCont_DocuObjTbl DocuObjTbl)
        {
            MyDictionary<DocuObjTblType, MyPrintTblInfo> DocObjTblInfoDict = new MyDictionary<DocuObjTblType, MyPrintTblInfo>();
            // Only the first table of the object table is treated as the main table; its
            // sub-tables come from that table's p_List_TblSub.
            MyCont_Tbl MainTbl = DocuObjTbl.p_List_Tbl[0];

            // The main entry passes false as the sixth argument and each sub-table entry below
            // passes true; all entries share the literal 5 and no matrix flags.
            DocObjTblInfoDict.Add(MainTbl.p_Type, new MyPrintTblInfo(
                MainTbl.p_Type, MainTbl.p_List_Fld, MainTbl.p_Font, MainTbl.p_LinesPerRow, 5, false, MainTbl.p_ArtForm, PrintMatrix_Flag.None));

            foreach (MyCont_TblSub TblSub in MainTbl.p_List_TblSub)
            {
                DocObjTblInfoDict.Add(TblSub.p_Type, new MyPrintTblInfo(
                    TblSub.p_Type, TblSub.p_List_Fld, TblSub.p_Font, TblSub.p_LinesPerRow, 5, true, TblSub.p_ArtForm, PrintMatrix_Flag.None));
            }

            return DocObjTblInfoDict;
        }


        public override void InitDataForSetting()
        {
            MyCont_Tbl DocuTbl = p_Docu.p_DocuTbl_Main;

            // Both lists are out parameters, so each NewGridRow_List call below overwrites them
            // with the next sub-table's rows before they are wrapped.
            MyList<MyGridRowBase> List_Test, List_Empty;
            MyGridRow_Fld.NewGridRow_List(DocuTbl.p_List_Fld, MyListType.Print, DocuTbl.p_Tbl, p_TempCult, out List_Empty, out List_Test);

            FldID_Main[] BaseCols = new FldID_Main[] { FldID_Main.NoTbl_Fld, FldID_Main.NoTbl_Tbl };
            // Each table gets two grids: one over the empty rows with a comparer and the Address
            // flag, one over the test rows without a comparer.
            p_MainGridData1 = new MyGridData(List_Empty, MyGridCol_Main.NewGridCol_List(BaseCols), MyGridRow_Fld.NewComparer(DocuTbl.p_Tbl), GridDataInitFlag.BitArray | GridDataInitFlag.Address);
            p_MainGridData2 = new MyGridData(List_Test, MyGridCol_Main.NewGridCol_List(BaseCols), null, GridDataInitFlag.BitArray);

            p_GridDataDict1 = new Dictionary<DocuObjTblType, MyGridData>();
            p_GridDataDict2 = new Dictionary<DocuObjTblType, MyGridData>();

            // Holds one row per sub-table for p_SubTblGridData, shown with the table and active
            // columns.
            MyList<MyGridRowBase> SubTbls = new MyList<MyGridRowBase>();
            foreach (var TblSub in DocuTbl.p_List_TblSub)
            {
                SubTbls.Add(new MyGridRow_DocuTbl(TblSub));
                MyGridRow_Fld.NewGridRow_List(TblSub.p_List_Fld, MyListType.Print, TblSub.p_Tbl, p_TempCult, out List_Empty, out List_Test);
                p_GridDataDict1.Add(TblSub.p_Type, new MyGridData(List_Empty, MyGridCol_Main.NewGridCol_List(BaseCols), MyGridRow_Fld.NewComparer(TblSub.p_Tbl), GridDataInitFlag.BitArray | GridDataInitFlag.Address));
                p_GridDataDict2.Add(TblSub.p_Type, new MyGridData(List_Test, MyGridCol_Main.NewGridCol_List(BaseCols), null, GridDataInitFlag.BitArray));
            }

            p_SubTblGridData = new MyGridData(SubTbls, MyGridCol_Main.NewGridCol_List(new FldID_Main[] { FldID_Main.NoTbl_Tbl, FldID_Main.NoTbl_DocuActive }), null, GridDataInitFlag.BitArray);
        }


        public override MyDocDataList LoadData(MyForm_Worker Worker)
        {
            MyDocDataList Recs_New = new MyDocDataList(p_Docu.p_Type);
            MyDocListData DocData = new MyDocListData(p_DocDataPool);

            // Every cancellation check in this method returns null and discards whatever has been
            // loaded so far.
            if (MyForm_Worker.IsCancellationPending(Worker)) { return null; }

            MyCont_Tbl DocuTbl_Main = p_Docu.p_DocuTbl_Main;

            switch (p_Mode)
            {
                case PrintMode.Test_New:
                case PrintMode.Test_Changed:
                    // Two copies of the static test record give two main rows, and the loop below
                    // gives each of them four rows for every sub-table.
                    DocData.m_MainTblRecs = MyTblRecList.NewList(
                        DocuTbl_Main.p_Tbl, new MyGridRowBase[] { MyRecMain_Test.p_StaticRec, MyRecMain_Test.p_StaticRec },
                        Worker);

                    if (MyForm_Worker.IsCancellationPending(Worker)) { return null; }


                    foreach (MyTblRec MainRec in DocData.m_MainTblRecs.p_List)
                    {
                        foreach (MyCont_TblSub TSub in DocuTbl_Main.p_List_TblSub)
                        {
                            if (MyForm_Worker.IsCancellationPending(Worker)) { return null; }

                            // The sub-table dictionary is created on first use, so a main record
                            // with no sub-tables keeps a null p_SubTblDict.
                            if (MainRec.p_SubTblDict == null) { MainRec.p_SubTblDict = new Dictionary<DocuObjTblType, MyTblRecList>(); }
                            MainRec.p_SubTblDict.Add(TSub.p_Type,
                                MyTblRecList.NewList(TSub.p_Tbl,
                                    new MyDbMaster<TblID_Main, FldID_Main>.MyRecB[] { MyRecMain_Test.p_StaticRec, MyRecMain_Test.p_StaticRec, MyRecMain_Test.p_StaticRec, MyRecMain_Test.p_StaticRec },
                                    Worker));
                        }
                    }

                    break;

                case PrintMode.Print:
                    if (DocData.m_MainTblRecs == null)
                    {
                        // Main records come from the data pool's table and record list.
                        DocData.m_MainTblRecs = MyTblRecList.NewList(
                            p_DocDataPool.p_Tbl, p_DocDataPool.p_Recs,
                            Worker);
                        if (MyForm_Worker.IsCancellationPending(Worker)) { return null; }
                    }


                    // In Consolidate data mode this check is false, so no sub-table is loaded at
                    // all.
                    if (DocData.IsLoadOfAnySubTablesRequired(this))
                    {
                        foreach (MyCont_TblSub TblSub in DocuTbl_Main.p_List_TblSub)
                        {
                            if (MyForm_Worker.IsCancellationPending(Worker)) { return null; }

                            // Inactive sub-tables and types already in m_LoadedHash are skipped; a
                            // type is added to the hash only after every main record has been
                            // given its list.
                            if (TblSub.p_Active && !DocData.m_LoadedHash.Contains(TblSub.p_Type))
                            {
                                foreach (MyTblRec MainRec in DocData.m_MainTblRecs.p_List)
                                {
                                    if (MyForm_Worker.IsCancellationPending(Worker)) { return null; }

                                    if (MainRec.p_SubTblDict == null) { MainRec.p_SubTblDict = new Dictionary<DocuObjTblType, MyTblRecList>(); }
                                    // A main record that already holds this type keeps its list,
                                    // so a type is never added twice to one record.
                                    if (!MainRec.p_SubTblDict.ContainsKey(TblSub.p_Type))
                                    {
                                        // Sub-records are loaded for this main record's underlying
                                        // record, wrapped in a list and sorted before being
                                        // stored.
                                        MyList<MyGridRowBase> SubRecs = DbM_Cluster.M.LoadList_OneGrid(
                                            MainRec.p_Rec, LoadRecFlag.ToDict_All_Internal, TblSub.p_Tbl, Worker);
                                        if (MyForm_Worker.IsCancellationPending(Worker)) { return null; }

                                        MyTblRecList RecList = MyTblRecList.NewList(TblSub.p_Tbl, SubRecs, Worker);
                                        if (MyForm_Worker.IsCancellationPending(Worker)) { return null; }

                                        RecList.Sort();
                                        if (MyForm_Worker.IsCancellationPending(Worker)) { return null; }

                                        MainRec.p_SubTblDict.Add(TblSub.p_Type, RecList);
                                    }
                                }

                                DocData.m_LoadedHash.Add(TblSub.p_Type);
                            }
                        }
                    }
                    break;
            }

            // Unless cancelled, the result holds exactly one MyDocListData.
            Recs_New.Add(DocData);
            return Recs_New;
        }
        #endregion
    }


    /// <summary>
    /// Keeps the main record list of a list document; sub-table records live in each main record's
    /// p_SubTblDict rather than here.
    /// </summary>
    public class MyDocListData : MyDocData
    {
        public HashSet<DocuObjTblType> m_LoadedHash;
        public MyTblRecList m_MainTblRecs;

        public MyDocListData(MyDocDataPool DocDataPool)
            : base(DocDataPool)
        {
            m_LoadedHash = new HashSet<DocuObjTblType>();
            m_MainTblRecs = null;
        }

        public override MyTblRecList GetTblRecList(DocuObjTblType TblType)
        {
            // TblType is ignored: every table type gets the main record list, and sub-table
            // records are reached through each of its records.
            return m_MainTblRecs;
        }

        public Boolean IsLoadOfAnySubTablesRequired(MyPrintDoc doc)
        {
            // Returns true when at least one active sub-table type is not yet in m_LoadedHash;
            // with no sub-tables or in Consolidate mode it is false.
            if (doc.p_DataMode == PrintDataMode.Consolidate) { return false; }

            foreach (MyCont_TblSub TblSub in doc.p_Docu.p_DocuTbl_Main.p_List_TblSub)
            {
                if (TblSub.p_Active && !m_LoadedHash.Contains(TblSub.p_Type))
                {
                    return true;
                }
            }

            return false;
        }

        public override Boolean IsLoadRequired(MyPrintDoc Doc)
        {
            // Only Print mode loads data; test modes report no load needed.
            if (Doc.p_Mode != PrintMode.Print) { return false; }
            return m_MainTblRecs == null || IsLoadOfAnySubTablesRequired(Doc);
        }

        public override void InitData(DocDataInitFlag flag)
        {
            // m_MainTblRecs must already be loaded, as this calls into it without a null check.
            m_MainTblRecs.InitCurrent();
        }

        /// <summary>
        /// Returns the widest rendered cell of Fld, over the sub-records of type TblType when
        /// IsSubTbl is set, else over the main records; with no records the result is 0. Any
        /// fractional width is truncated: widths 30.4 then 52.9 give 30, then 52.
        /// </summary>
        public override int GetMaxFldWidth(MyGraphics g, DocuObjTblType TblType, Boolean IsSubTbl, Font f, MyFldMain Fld, MyCult Cult, ArtInfoStrFormat ArtForm)
        {
            int W = 0;

            if (IsSubTbl)
            {
                foreach (MyTblRec Rec in m_MainTblRecs.p_List)
                {
                    MyTblRecList SubTblRecList;
                    // Main records without a sub-table dictionary or without this type add nothing
                    // to the width.
                    if ((Rec.p_SubTblDict != null) && Rec.p_SubTblDict.TryGetValue(TblType, out SubTblRecList))
                    {
                        foreach (MyTblRec SubRec in SubTblRecList.p_List)
                        {
                            W = (int)Math.Max(W, MyDocData.GetCellWidth(g, f, SubRec.p_Rec.GetCellInfo(Fld, Cult, ArtForm), false, false));
                        }
                    }
                }
            }
            else
            {
                foreach (MyTblRec Rec in m_MainTblRecs.p_List)
                {
                    W = (int)Math.Max(W, MyDocData.GetCellWidth(g, f, Rec.p_Rec.GetCellInfo(Fld, Cult, ArtForm), false, false));
                }
            }

            return W;
        }
    }
}
