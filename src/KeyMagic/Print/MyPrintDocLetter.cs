/*
 * Lays out, configures and loads the data for letter documents. Page design splits each page into
 * header, body and footer bands, with different bands on the first page and on later ones. The end
 * text follows the current flow position. In print mode, LoadData groups the selected persons,
 * journal keys or keys into one MyDocLetterData per person or journal key. It then adds each
 * person's issued keys and sorts the resulting letters. Setting modes get a single letter of test
 * records instead. Print_PreHook and CanPrintMainDocuTbl use a flag on the shared data list to
 * decide what happens with Letter_2 letters that have no issued keys.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Dialogs;
using KeyMagic.Threading;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MyRecMain_Record = KeyMagic.Sources.DataBase.MyDbMaster<KeyMagic.Sources.DataBase.TblID_Main, KeyMagic.Sources.DataBase.FldID_Main>.MyRecB;

namespace KeyMagic.Print
{
    // --- CLASS ---
    public class MyPrintDocLetter : MyPrintDoc
    {
        // --- PROPERTIES ---------------------
        public MyGridData p_SortableTblGridData { get; set; }
        /// <summary>
        /// Both dictionaries are keyed by table type and filled together in InitDataForSetting. The
        /// first holds the primary field rows with a sort comparer, the second the secondary field
        /// rows without one.
        /// </summary>
        public Dictionary<DocuObjTblType, MyGridData> p_GridDataDict1 { get; set; }
        public Dictionary<DocuObjTblType, MyGridData> p_GridDataDict2 { get; set; }

        // --- CTOR ---------------------------
        public MyPrintDocLetter(MyCont_Docu Docu, PrintMode Mode)
            : base(Docu, Mode)
        {

        }
        #region PAGE DESIGN
        // --- FIELDS -------------------------
        private RectangleF EndText = RectangleF.Empty;

        // --- METHODS (public) ---------------
        public override void CalcItemBorders(MyGraphics g, MyDocData DocData)
        {
            // The bounding rectangles come from the objects placed in each band, so these depend
            // on the current data. The end text rectangle is kept for GetEndTextRect.
            RectangleF RectFirstHeader = CalcBoundingRect(g, DocData, DocuObjPos.Header_First);
            RectangleF RectFirstFooter = CalcBoundingRect(g, DocData, DocuObjPos.Footer_First);
            RectangleF RectOtherHeader = CalcBoundingRect(g, DocData, DocuObjPos.Header_Other);
            RectangleF RectOtherFooter = CalcBoundingRect(g, DocData, DocuObjPos.Footer_Other);
            EndText = CalcBoundingRect(g, DocData, DocuObjPos.EndText);

            // The body area runs from the header's bottom edge to the footer's top edge, with the
            // header's horizontal extent. The height is clamped at 0, so a header bottom of 100
            // and a footer top of 80 give a zero-height body rather than a negative one.
            p_MiddleBordersFirst = new RectangleF(
                RectFirstHeader.X,
                RectFirstHeader.Bottom,
                RectFirstHeader.Width,
                Math.Max(RectFirstFooter.Top - RectFirstHeader.Bottom, 0));
            p_MiddleBordersOther = new RectangleF(
                RectOtherHeader.X,
                RectOtherHeader.Bottom,
                RectOtherHeader.Width,
                Math.Max(RectOtherFooter.Top - RectOtherHeader.Bottom, 0));

            // Table borders are recomputed after the bands, with the same graphics and data.
            p_PrintDocObj[DocuObjPos.Table].ForEach(i => i.p_Metrics.CalcBorders(g, DocData));
        }
        public override RectangleF GetEndTextRect()
        {
            // Only the size and X come from the end text's layout; its top is the current flow
            // position p_NextTop, so the end text follows whatever was printed last.
            return new RectangleF(EndText.X, p_NextTop, EndText.Width, EndText.Height);
        }
        public override DocuObjPos LayID2Position(LayoutID LayID)
        {
            switch (LayID)
            {
                case LayoutID.Docu_Letter_Header_First: return DocuObjPos.Header_First;
                case LayoutID.Docu_Letter_Header_Other: return DocuObjPos.Header_Other;
                case LayoutID.Docu_Letter_EndText: return DocuObjPos.EndText;
                case LayoutID.Docu_Letter_Footer_First: return DocuObjPos.Footer_First;
                case LayoutID.Docu_Letter_Footer_Other: return DocuObjPos.Footer_Other;
                // Only the five letter layouts are mapped; any other layout ID throws.
                default: throw new Exception();
            }
        }
        public override bool PrintObjOnThisPage(DocuObjPos Pos, bool IsFirstPage)
        {
            switch (Pos)
            {
                // First-page bands print only on page one and the other-page bands only on later
                // pages. Tables and end text print on every page, and any other position never
                // prints.
                case DocuObjPos.Header_First:
                case DocuObjPos.Footer_First:
                    return IsFirstPage;
                case DocuObjPos.Header_Other:
                case DocuObjPos.Footer_Other:
                    return !IsFirstPage;
                case DocuObjPos.Table:
                case DocuObjPos.EndText:
                    return true;
                default:
                    return false;
            }
        }
        #endregion
        #region DOCU SETTING
        // --- METHODS (public) ---------------
        public override MyDictionary<DocuObjTblType, MyPrintTblInfo> InitPrintTblInfo(MyCont_DocuObjTbl DocuObjTbl)
        {
            MyDictionary<DocuObjTblType, MyPrintTblInfo> TblInfoDict = new MyDictionary<DocuObjTblType, MyPrintTblInfo>();
            foreach (MyCont_Tbl DocuTbl in DocuObjTbl.p_List_Tbl)
            {
                // Each table of the object gets its own print info, built from the table's fields,
                // font, lines per row and article format, with no print matrix flags.
                TblInfoDict.Add(
                    DocuTbl.p_Type, 
                    new MyPrintTblInfo(
                        DocuTbl.p_Type,
                        DocuTbl.p_List_Fld, 
                        DocuTbl.p_Font, 
                        DocuTbl.p_LinesPerRow, 
                        5, 
                        false, 
                        DocuTbl.p_ArtForm, 
                        PrintMatrix_Flag.None));
            }
            return TblInfoDict;
        }
        // --- METHODS (private) --------------
        private bool CanPrintBasedOnJour
        {
            get
            {
                // These letter types get an extra frozen-field column in the setting grids; all
                // others get only the field and table columns.
                switch (p_Docu.p_Type)
                {
                    case DocuType.Letter_1: return true;
                    case DocuType.Letter_3: return true;
                    case DocuType.Letter_4: return true;
                    case DocuType.Letter_6: return true;
                    case DocuType.Letter_7: return true;
                    default: return false;
                }
            }
        }
        public override void InitDataForSetting()
        {
            MyList<MyCont_Tbl> MainTbl = p_Docu.p_List_DocuTbl_Main;

            MyList<MyGridRowBase> FldTblRows = new MyList<MyGridRowBase>();
            p_GridDataDict1 = new Dictionary<DocuObjTblType, MyGridData>();
            p_GridDataDict2 = new Dictionary<DocuObjTblType, MyGridData>();

            FldID_Main[] FldIDTbl = new FldID_Main[] 
            { 
                FldID_Main.NoTbl_Fld, 
                FldID_Main.NoTbl_Tbl 
            };
            FldID_Main[] FldIDTbl_Jour = new FldID_Main[] 
            { 
                FldID_Main.NoTbl_Fld, 
                FldID_Main.NoTbl_Tbl, 
                FldID_Main.NoTbl_Fld_Frozen 
            };

            foreach (MyCont_Tbl DocuTbl in MainTbl)
            {
                // Every main table gets a row in the sortable table grid, in the document's table
                // order.
                FldTblRows.Add(new MyGridRow_DocuTbl(DocuTbl));

                // Init Row
                MyList<MyGridRowBase> FldRows, FldRows2;
                // One call produces two separate row lists for the same fields; the first goes to
                // p_GridDataDict1 and the second to p_GridDataDict2.
                MyGridRow_Fld.NewGridRow_List(DocuTbl.p_List_Fld, MyListType.Print, DocuTbl.p_Tbl, p_TempCult, out FldRows, out FldRows2);

                // Init Col
                MyList<MyGridColumnBase> Col = MyGridCol_Main.NewGridCol_List(CanPrintBasedOnJour ? FldIDTbl_Jour : FldIDTbl);
                // A second column list is built from the same IDs so each grid gets its own column
                // objects instead of sharing Col.
                MyList<MyGridColumnBase> FldCols = MyGridCol_Main.NewGridCol_List(CanPrintBasedOnJour ? FldIDTbl_Jour : FldIDTbl);

                // Add To Dict
                p_GridDataDict1.Add(DocuTbl.p_Type, new MyGridData(
                    FldRows,
                    Col,
                    MyGridRow_Fld.NewComparer(DocuTbl.p_Tbl),
                    GridDataInitFlag.ObjectArray | GridDataInitFlag.BitArray));

                // Only the first grid gets a comparer and object-array data; this one is unsorted
                // and keeps bit-array data only.
                p_GridDataDict2.Add(DocuTbl.p_Type, new MyGridData(
                    FldRows2,
                    FldCols,
                    null,
                    GridDataInitFlag.BitArray));
            }
            FldID_Main[] arrCol = new FldID_Main[]
            {
                FldID_Main.NoTbl_Tbl,
                FldID_Main.NoTbl_DocuActive
            };
            // This grid lists the tables with their active state, one row per main table added
            // above.
            p_SortableTblGridData = new MyGridData(
                FldTblRows,
                MyGridCol_Main.NewGridCol_List(arrCol),
                null,
                GridDataInitFlag.BitArray);
        }
        #endregion
        #region LOAD DATA
        /// <summary>
        /// Removes from ListA every key that ListB already contains. A ListB record from the key
        /// table is used as is. Any other record is replaced by the key record it references,
        /// looked up through the worker. Records whose key cannot be found remove nothing.
        /// </summary>
        private void SubtractKeysAlreadyInListB(MyList<MyGridRowBase> ListA, MyList<MyTblRec> ListB, MyForm_Worker Worker)
        {
            foreach (MyTblRec RecItemB in ListB)
            {
                MyRecMain_Record KeyOrJourKey;

                if (RecItemB.p_Rec.p_Tbl.p_TblID == TblID_Main.Key)
                {
                    KeyOrJourKey = RecItemB.p_Rec;
                }
                else
                {
                    KeyOrJourKey = RecItemB.p_Rec.GetForeignRec(MyTblMain.p_Key, Worker);
                }

                if (KeyOrJourKey != null)
                {
                    // Matching is by record ID, so ListA rows are treated as main records.
                    ListA.TryRemove(delegate(MyGridRowBase r) { return ((MyRecMain_Record)r).p_ID == KeyOrJourKey.p_ID; });
                }
            }
        }
        private void AddToDocData(
            MyDictionary<MyRecMain_Record, MyDocLetterData> Dict,
            MyRecMain_Record PersRef, MyRecMain_Record PersBase, IEnumerable<MyGridRowBase> Recs,
            MyForm_Worker Worker)
        {
            MyDocLetterData DocData;
            // Letters are grouped by PersRef. The first record for a reference creates the letter
            // and sets its base record, and later records only add keys to it.
            if (!Dict.TryGetValue(PersRef, out DocData))
            {
                // File Doc Data
                DocData = new MyDocLetterData(p_DocDataPool);
                Dict.Add(PersRef, DocData);
                // On cancellation the new, still empty letter is already in Dict; the caller stops
                // when it sees the cancellation.
                if (MyForm_Worker.IsCancellationPending(Worker)) { return; }
                // The empty-person sentinel yields no base record and an empty but loaded Person
                // table. As a result the letter prints no person address and resolves its address
                // placeholders from null.
                if (PersBase == MyRecMain_Person.EmptyPers)
                {
                    DocData.m_PersOrJourKey = null;
                    DocData.AddToTbl(DocuObjTblType.Person, null);
                }
                else
                {
                    DocData.m_PersOrJourKey = PersBase;
                    DocData.AddToTbl(DocuObjTblType.Person, PersBase);
                }
            }

            // if it's not document 2, add data to Tbl1 (keys)
            if (p_Docu.p_Type != DocuType.Letter_2)
            {
                DocData.AddToTbl(DocuObjTblType.Key, Recs, Worker);
            }
        }
        new private MyList<MyDocData> _BuildDocDataList(MyForm_Worker Worker)
        {
            MyDictionary<MyRecMain_Record, MyDocLetterData> Dict = new MyDictionary<MyRecMain_Record, MyDocLetterData>();

            MyRecMain_Record PersRef, PersBase;
            TblID_Main TblID;

            MyRecMain_Record Pers; MyRecMain_Record JourKey;

            // Without state-change data the letters come from the pool's selected records, whose
            // meaning depends on the pool's table. With it, the prepared person-to-records
            // dictionary is used directly, the person acting as both reference and base.
            if (p_DocDataPool.p_ChgKeyStatePrintData == null)
            {
                foreach (MyRecMain_Record RecX in p_DocDataPool.p_Recs)
                {
                    PersRef = null;
                    PersBase = null;
                    using (MyList<MyGridRowBase> RecY = new MyList<MyGridRowBase>())
                    {
                        TblID = p_DocDataPool.p_Tbl.p_TblID;
                        if (TblID == TblID_Main.Person)
                        {
                            // A selected person heads its own letter and receives all keys loaded
                            // for that person.
                            Pers = RecX;
                            PersRef = Pers;
                            PersBase = Pers;
                            RecY.AddRange(DbM_Cluster.M.LoadList_Key_ByPerson(Pers.p_ID, true, true, Worker));
                        }
                        else if (TblID == TblID_Main.JourKey)
                        {
                            JourKey = RecX;
                            MyRecMain_Record PersRef2 = JourKey.GetForeignRec(MyTblMain.p_Pers, Worker);
                            // A journal key is grouped under its person if it has one, otherwise
                            // it forms its own letter. Either way it stays the base record, so its
                            // address fills the letter.
                            PersRef = (PersRef2 == null) ? JourKey : PersRef2;
                            PersBase = JourKey;
                            RecY.Add(JourKey);
                        }
                        else if (TblID == TblID_Main.Key)
                        {
                            MyRecMain_Record Key = RecX;
                            MyRecMain_Record PersRef2 = Key.GetForeignRec(MyTblMain.p_Pers, Worker);
                            // Keys without a person all share one letter keyed by the empty-person
                            // sentinel; keys with a person are grouped under that person.
                            PersRef = (PersRef2 == null) ? MyRecMain_Person.EmptyPers : PersRef2;
                            RecY.Add(Key);
                            PersBase = PersRef;
                        }
                        else
                        {
                            // Any other pool table is not supported and throws.
                            throw new Exception();
                        }

                        if (MyForm_Worker.IsCancellationPending(Worker)) { return null; }
                        AddToDocData(Dict, PersRef, PersBase, RecY, Worker);
                    }
                    if (MyForm_Worker.IsCancellationPending(Worker)) { return null; }
                }
            }
            else
            {
                foreach (var RecX in p_DocDataPool.p_ChgKeyStatePrintData.p_Dict)
                {
                    if (MyForm_Worker.IsCancellationPending(Worker)) { return null; }
                    AddToDocData(Dict, RecX.Key, RecX.Key, RecX.Value, Worker);
                    if (MyForm_Worker.IsCancellationPending(Worker)) { return null; }
                }
            }

            MyRecMain_Record PersRec;
            int PersID;
            foreach (var RecX in Dict)
            {
                PersRec = RecX.Key;
                if (MyForm_Worker.IsCancellationPending(Worker)) { return null; }
                // The person ID for the issued-key lookup is 0 for a null key. A person record
                // gives its own ID. Anything else is cast to a journal key and gives its person
                // ID, so a key record of another type would throw InvalidCastException.
                PersID = (PersRec == null) ? 0 :
                            (PersRec.p_Tbl.p_TblID == TblID_Main.Person) ? PersRec.p_ID : ((MyRecMain_JourKey)PersRec).p_PersonID;
                MyList<MyGridRowBase> Rows = DbM_Cluster.M.LoadList_Key_ByPerson_Issued(PersID, Worker);
                if (MyForm_Worker.IsCancellationPending(Worker)) { return null; }
                // For these letter types, keys already listed in the key table are dropped from
                // the issued keys so none appears twice. Example: with keys 7 and 9 listed and 7,
                // 8 and 9 issued, only 8 remains.
                if ((p_Docu.p_Type == DocuType.Letter_3) || (p_Docu.p_Type == DocuType.Letter_5) || (p_Docu.p_Type == DocuType.Letter_6))
                {
                    SubtractKeysAlreadyInListB(Rows, RecX.Value.GetTblRecList(DocuObjTblType.Key).p_List, Worker);
                    if (MyForm_Worker.IsCancellationPending(Worker)) { return null; }
                }
                // The issued list is always added, even when empty, which marks Key_AlreadyIssued
                // as loaded.
                RecX.Value.AddToTbl(DocuObjTblType.Key_AlreadyIssued, Rows, Worker);
                if (MyForm_Worker.IsCancellationPending(Worker)) { return null; }
                // Each of the three lists of every letter is sorted before the letters themselves
                // are ordered.
                foreach (MyTblRecList m_MainTblRec in RecX.Value.m_MainTblRecDict.Values)
                {
                    m_MainTblRec.Sort();
                    if (MyForm_Worker.IsCancellationPending(Worker)) { return null; }
                }
            }

            // Save Docu Data List
            MyDocData[] DocDataArray = Dict.Values.ToArray();
            MyList<MyDocData> DocDataList = new MyList<MyDocData>(DocDataArray);
            // Letters come out ordered by their base record, with letters without one first.
            DocDataList.SortExt(NewComparer_DocLetterData());
            return DocDataList;
        }
        public static IComparer<MyDocData> NewComparer_DocLetterData()
        {
            return new MyComparer_WithDelegate<MyDocData>(
                delegate(MyDocData A, MyDocData B)
                {
                    MyRecMain_Record PersOrJourKey1 = ((MyDocLetterData)A).m_PersOrJourKey;
                    MyRecMain_Record PersOrJourKey2 = ((MyDocLetterData)B).m_PersOrJourKey;

                    // Letters without a base record sort before all others and tie with each
                    // other; the rest compare with the person table's grid row comparer. Example:
                    // A without a record and B with a person gives -1, so A prints first.
                    if (PersOrJourKey1 == null && PersOrJourKey2 == null) { return 0; }
                    if (PersOrJourKey1 == null) { return -1; }
                    if (PersOrJourKey2 == null) { return 1; }

                    return MyTblMain.p_Pers.NewComparer_GridRow().Compare(PersOrJourKey1, PersOrJourKey2);
                });
        }
        override public MyDocDataList LoadData(MyForm_Worker Worker)
        {
            MyDocDataList DocDataList = new MyDocDataList(p_Docu.p_Type);

            if (MyForm_Worker.IsCancellationPending(Worker)) { return null; }
            using (MyList<DocuObjTblType> TblObjTypes = MyCont_Docu.DocuType2TblTypes(p_Docu.p_Type))
            {
                switch (p_Mode)
                {
                    case PrintMode.Setting_Frame:
                    case PrintMode.Setting_Layout:
                        // Create Doc Data
                        MyDocLetterData DocData = new MyDocLetterData(p_DocDataPool);
                        // Setting modes need no database. A single letter gets 1 test record for
                        // the person table, 30 for the issued keys and 2 for any other table, so
                        // the layout preview shows filled tables.
                        foreach (DocuObjTblType TblObjType in TblObjTypes)
                        {
                            int RecsCount;
                            switch (TblObjType)
                            {
                                case DocuObjTblType.Person: RecsCount = 1; break;
                                case DocuObjTblType.Key_AlreadyIssued: RecsCount = 30; break;
                                default: RecsCount = 2; break;
                            }

                            for (int i = 0; i < RecsCount; i++)
                            {
                                DocData.AddToTbl(TblObjType, MyRecMain_Test.p_StaticRec);
                            }
                        }
                        DocDataList.Add(DocData);
                        break;
                    case PrintMode.Print:
                        // _BuildDocDataList returns null only on cancellation, and the check below
                        // then returns before the null list is added. Other modes return the empty
                        // list.
                        using (MyList<MyDocData> DocDataList2 = _BuildDocDataList(Worker))
                        {
                            if (MyForm_Worker.IsCancellationPending(Worker)) { return null; }
                            DocDataList.Add(DocDataList2);
                        }
                        break;
                }
            }

            return DocDataList;
        }
        public override void Print_PreHook(out bool Cancelled)
        {
            // Special check
            Cancelled = false;

            if (p_Docu.p_Type == DocuType.Letter_2)
            {
                // The question is asked only for Letter_2 documents whose issued-key table is
                // active.
                if (p_Docu.p_List_DocuTbl_Main.Exists(delegate(MyCont_Tbl d) { return ((d.p_Type == DocuObjTblType.Key_AlreadyIssued) && d.p_Active); }))
                {
                    MyDocDataList DocDataList = GetDocData();
                    foreach (var DocData in DocDataList.GetList(true))
                    {
                        // The first letter without issued keys triggers the question, and the
                        // method returns right after it, so the user is asked at most once. If all
                        // letters have keys, the flag is not touched.
                        if (((MyDocLetterData)DocData).m_MainTblRecDict[DocuObjTblType.Key_AlreadyIssued].p_List.Count == 0)
                        {
                            switch (MyDlg_MsgBox.ShowDlg_Print(Program.MainForm, MyCont_Docu.Type2Text(DocuType.Letter_2, GetStrFlag.None), MyCult.GetStr(StrID.Qry_Print_PersWithoutKey), MessageBoxOpt.BtnInfo_YES_no))
                            {
                                // Yes lets PrintThisDocu keep keyless letters, and No makes it
                                // skip them. Any other answer cancels printing.
                                case DialogResult.Yes:
                                    DocDataList.p_Letter2_PrintNoKeys = true;
                                    break;
                                case DialogResult.No:
                                    DocDataList.p_Letter2_PrintNoKeys = false;
                                    break;
                                default:
                                    Cancelled = true;
                                    break;
                            }
                            return;
                        }
                    }
                }
            }
        }
        public override bool CanPrintMainDocuTbl(MyCont_Tbl DocuTbl, MyDocData DocData)
        {
            // An inactive table never prints, whatever the base class decides.
            if (!DocuTbl.p_Active)
            {
                return false;
            }
            if (base.CanPrintMainDocuTbl(DocuTbl, DocData))
            {
                return true;
            }
            // When the base class refuses, a Letter_2 issued-key table is still printed if the
            // user chose to print letters without keys, so those letters show the table even when
            // it is empty.
            return ((p_Docu.p_Type == DocuType.Letter_2) && (DocuTbl.p_Type == DocuObjTblType.Key_AlreadyIssued) && GetDocData().p_Letter2_PrintNoKeys);
        }
        #endregion
    }
}
