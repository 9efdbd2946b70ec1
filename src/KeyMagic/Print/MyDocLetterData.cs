/*
 * Holds the data for one printed letter: a person list, a key list and an already-issued key list,
 * plus the base record whose address fills the letter. Callers fill the lists through AddToTbl.
 * Each call also marks its table type as loaded, and IsLoadRequired later checks those marks.
 * PrintThisDocu, CanPrintDocuObj and FormatPlaceHolder all read the same filled lists and base
 * record. They use them to decide whether the letter, its person address and its address
 * placeholders print.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using KeyMagic.Threading;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using MyRecMain_Record = KeyMagic.Sources.DataBase.MyDbMaster<KeyMagic.Sources.DataBase.TblID_Main, KeyMagic.Sources.DataBase.FldID_Main>.MyRecB;

namespace KeyMagic.Print
{
    // --- CLASS --------------------------------------------------------------
    public class MyDocLetterData : MyDocData
    {
        // --- FIELDS -------------------------
        public Dictionary<DocuObjTblType, MyTblRecList> m_MainTblRecDict;
        /// <summary>
        /// Every table type passed to AddToTbl is recorded here, even with a null record or an
        /// empty sequence. This lets IsLoadRequired tell a table filled with nothing apart from one
        /// never filled.
        /// </summary>
        private HashSet<DocuObjTblType> m_LoadedHash;
        public MyRecMain_Record m_PersOrJourKey;	// Base record - Needed for properties.

        // --- CTOR ---------------------------
        public MyDocLetterData(MyDocDataPool DocDataPool)
            : base(DocDataPool)
        {
            // Init tables
            m_MainTblRecDict = new Dictionary<DocuObjTblType, MyTblRecList>();
            // Only these three table types exist in the dictionary, so GetTblRecList, AddToTbl and
            // GetMaxFldWidth throw KeyNotFoundException for any other type. Key and
            // Key_AlreadyIssued both wrap the key table but keep separate lists.
            m_MainTblRecDict.Add(DocuObjTblType.Person, new MyTblRecList(MyTblMain.p_Pers, new MyList<MyTblRec>()));
            m_MainTblRecDict.Add(DocuObjTblType.Key, new MyTblRecList(MyTblMain.p_Key, new MyList<MyTblRec>()));
            m_MainTblRecDict.Add(DocuObjTblType.Key_AlreadyIssued, new MyTblRecList(MyTblMain.p_Key, new MyList<MyTblRec>()));

            m_LoadedHash = new HashSet<DocuObjTblType>();

            m_PersOrJourKey = null;
        }
        // --- METHODS (public) ---------------
        override public MyTblRecList GetTblRecList(DocuObjTblType TblType)
        {
            return m_MainTblRecDict[TblType];
        }
        override public void InitData(DocDataInitFlag flag)
        {
            // Init Current Rec
            foreach (MyTblRecList MainTblRec in m_MainTblRecDict.Values)
            {
                MainTblRec.InitCurrent();
            }
        }

        public override bool PrintThisDocu(MyDocDataList docDataList)
        {
            // Only Letter_2 can suppress a letter. It prints when the user chose to print letters
            // without keys, or when at least one already-issued key exists. Example: Letter_2 with
            // the flag false and 0 issued keys returns false, so the letter is skipped.
            if (docDataList.p_DocuType != DocuType.Letter_2)
            {
                return true;
            }
            if (docDataList.p_Letter2_PrintNoKeys)
            {
                return true;
            }

            MyTblRecList tblRecList;
            if (!m_MainTblRecDict.TryGetValue(DocuObjTblType.Key_AlreadyIssued, out tblRecList)) 
            { 
                return true; 
            }
            return (tblRecList.p_List.Count > 0);
        }

        // --- METHODS (public) ---------------
        public void AddToTbl(DocuObjTblType TblType, MyRecMain_Record Rec)
        {
            if (!m_LoadedHash.Contains(TblType)) 
            { 
                m_LoadedHash.Add(TblType); 
            }

            // A null record still marks the table as loaded, which leaves a letter without a
            // person with an empty Person table.
            if (Rec != null)
            {
                m_MainTblRecDict[TblType].p_List.Add(new MyTblRec(Rec));
            }
        }
        public void AddToTbl(DocuObjTblType TblType, IEnumerable<MyGridRowBase> Recs, MyForm_Worker Worker)
        {
            if (!m_LoadedHash.Contains(TblType)) 
            {
                m_LoadedHash.Add(TblType); 
            }

            // The foreach casts each grid row to the record type, so a row of another type throws
            // InvalidCastException. On cancellation the rows added so far stay, and the table
            // remains marked as loaded.
            foreach (MyRecMain_Record Rec in Recs)
            {
                if (MyForm_Worker.IsCancellationPending(Worker)) { return; }
                m_MainTblRecDict[TblType].p_List.Add(new MyTblRec(Rec));
            }
        }

        // --- (direct inherit from base class) ---
        override public int GetMaxFldWidth(MyGraphics g, DocuObjTblType TblType, bool IsSubTbl, Font f, MyFldMain Fld, MyCult Cult, ArtInfoStrFormat ArtForm)
        {
            // Starting at 0 makes an empty table report width 0; otherwise the widest formatted
            // cell of the field wins.
            int Width = 0;
            foreach (var i in m_MainTblRecDict[TblType].p_List)
            {
                Width = (int)Math.Max(Width, GetCellWidth(g, f, i.p_Rec.GetCellInfo(Fld, Cult, ArtForm), false, false));
            }
            return Width;
        }

        private static bool IsLoadOfTableRequired(DocuObjTblType TblType, MyDocLetterData DocLetterData, MyList<MyCont_Tbl> MainTbls)
        {
            // A table needs loading only if it has not been filled yet and the document both
            // contains it and has it active. A table missing from the document counts as not
            // required.
            if (DocLetterData.m_LoadedHash.Contains(TblType)) return false;
            MyCont_Tbl Tbl = MainTbls.FirstOrDefault(delegate(MyCont_Tbl d) { return (d.p_Type == TblType); });
            return ((Tbl != null) && (Tbl.p_Active));
        }
        public override bool IsLoadRequired(MyPrintDoc Doc)
        {
            if (Doc.p_Mode != PrintMode.Print)
            {
                return false;		// Load only in Print Mode
            }
            MyList<MyCont_Tbl> MainTbls = Doc.p_Docu.p_List_DocuTbl_Main;
            // The first table of this document type that still needs loading answers true; if none
            // does, the loop falls through to false.
            using (MyList<DocuObjTblType> TblTypes = MyCont_Docu.DocuType2TblTypes(Doc.p_Docu.p_Type))
            {
                foreach (DocuObjTblType TblType in TblTypes)
                {
                    if (IsLoadOfTableRequired(TblType, this, MainTbls))
                    {
                        return true;
                    }
                }
            }
            
            return false;
            // This method helps to avoid useless load of data for the table columns or tables.
        }
        public override bool CanPrintDocuObj(DocuObjDrawMode Mode, IMyDocuObj DocuObj)
        {
            if (Mode == DocuObjDrawMode.DrawOnPaperOrPreview)
            {
                // The connected-person address would be empty without a base record, so it is left
                // out on paper and preview; other draw modes always allow it.
                if (DocuObj.p_Type == DocuObjType.Address && ((MyCont_DocuObjAddr)DocuObj).p_AddrType == DocuObjAddrType.Conn_Pers)
                {
                    // Only print this address if data is filled in
                    return (this.m_PersOrJourKey != null);
                }
            }

            return true;
        }
        override public string FormatPlaceHolder(MyPrintDoc Doc, DocuObjDrawMode Mode, MyPrintObj PrintObj, PlaceHolder ph)
        {
            // Address placeholders are resolved from the base record viewed as IMyAddress, in the
            // document's current culture. Every other placeholder class prints a literal "?".
            if (MyPlaceHolderInfo.GetClass(ph) == PlaceHolderClass.AddressFld)
                return MyPlaceHolderInfo.FormatAddress(ph, this.m_PersOrJourKey as IMyAddress, Doc.p_TempCult.p_Cult);
            return "?";
        }
    }
}
