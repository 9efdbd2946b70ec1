/*
 * Describes the tables of the main database and how each one is set up and used. Static accessors
 * look tables up by TblID_Main through MyDbB on every read. Init runs once per table: it scans
 * that table's fields to fill role slots such as status, note or sort key, and picks the table's
 * icon. PostInit then works across all tables. It links foreign-key fields to the tables they
 * point to, flags which tables are cached, populates journal info and pairs fields with their side
 * A/B partners. Further helpers rank tables in a fixed order, resolve display text and build row
 * comparers from the table's sort fields.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.UserControls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace KeyMagic.Sources.DataBase
{
    using MyDbB = MyDbMaster<TblID_Main, FldID_Main>.MyDbB;
    using MyTblB = MyDbMaster<TblID_Main, FldID_Main>.MyTblB;
    using MyFldB = MyDbMaster<TblID_Main, FldID_Main>.MyFldB;
    using MyRecB = MyDbMaster<TblID_Main, FldID_Main>.MyRecB;

    /// <summary>
    /// Tables compare by a fixed rank from m_Dict_Tbl2Order, not by name or id value, so every Sort
    /// overload below yields the same table order.
    /// </summary>
    public class MyTblMain : MyTblB, System.IComparable<MyTblMain>
    {
        #region Properties

        #region Tables

        private static MyList<MyTblMain_Module> m_TblList_Main = new MyList<MyTblMain_Module>();

        /// <summary>
        /// None of these accessors caches its result; each read repeats the lookup. Those typed
        /// MyTblMain_Module ask MyDbB for that type, the rest go through Get, which asks for
        /// MyTblMain.
        /// </summary>
        public static MyTblMain_Module p_Undefined { get { return MyDbB.GetTbl<MyTblMain_Module>(TblID_Main.Undefined); } }
        public static MyTblMain p_System { get { return Get(TblID_Main.System); } }
        public static MyTblMain p_User { get { return Get(TblID_Main.User); } }
        public static MyTblMain_Module p_LockSys { get { return MyDbB.GetTbl<MyTblMain_Module>(TblID_Main.LockSys); } }
        public static MyTblMain_Module p_Build { get { return MyDbB.GetTbl<MyTblMain_Module>(TblID_Main.Build); } }
        public static MyTblMain_Module p_Pers { get { return MyDbB.GetTbl<MyTblMain_Module>(TblID_Main.Person); } }
        public static MyTblMain_Module p_Order { get { return MyDbB.GetTbl<MyTblMain_Module>(TblID_Main.Order); } }
        public static MyTblMain_Module p_Key { get { return MyDbB.GetTbl<MyTblMain_Module>(TblID_Main.Key); } }
        public static MyTblMain_Module p_Cyl { get { return MyDbB.GetTbl<MyTblMain_Module>(TblID_Main.Cyl); } }
        public static MyTblMain p_Suiting { get { return Get(TblID_Main.Suiting); } }
        public static MyTblMain_Module p_KeySuiting { get { return MyDbB.GetTbl<MyTblMain_Module>(TblID_Main.KeySuiting); } }
        public static MyTblMain_Module p_CylSuiting { get { return MyDbB.GetTbl<MyTblMain_Module>(TblID_Main.CylSuiting); } }
        public static MyTblMain_Module p_JourKey { get { return MyDbB.GetTbl<MyTblMain_Module>(TblID_Main.JourKey); } }
        public static MyTblMain_Module p_JourCyl { get { return MyDbB.GetTbl<MyTblMain_Module>(TblID_Main.JourCyl); } }
        public static MyTblMain_Module p_JourOrd { get { return MyDbB.GetTbl<MyTblMain_Module>(TblID_Main.JourOrd); } }
        public static MyTblMain_Module p_JourCommon { get { return MyDbB.GetTbl<MyTblMain_Module>(TblID_Main.JourCommon); } }
        public static MyTblMain p_Image { get { return Get(TblID_Main.Image); } }
        public static MyTblMain p_Address { get { return Get(TblID_Main.Address); } }

        public static MyTblMain p_Matrix { get { return Get(TblID_Main.Matrix); } }

        public static MyTblMain p_SortKey { get { return Get(TblID_Main.SortKey); } }

        public static MyTblMain p_Epos { get { return Get(TblID_Main.Epos); } }


        public static MyList<MyTblMain_Module> p_TblList_Main { get { return m_TblList_Main; } }

        /// <summary>
        /// Copies the input into a new list, so the caller's sequence is left unchanged, then
        /// orders by GetOrder. For example Cyl (rank 2) lands after Key (0) but before Build (10),
        /// and any unranked table such as Image gets 11 and goes last.
        /// </summary>
        public static MyList<MyTblMain> Sort(IEnumerable<MyTblMain> List)
        {
            MyList<MyTblMain>       Out = new MyList<MyTblMain>(List);
            Out.SortExt(new MyComparer_WithDelegate<MyTblMain>((A, B) => A.CompareTo(B)));
            return Out;
        }

        /// <summary>
        /// Layouts are ordered by the rank of their p_Tbl. A layout without a table sorts after any
        /// layout that has one, and two table-less layouts compare equal.
        /// </summary>
        public static MyList<MyLayout> Sort(IEnumerable<MyLayout> List)
        {
            MyList<MyLayout>        Out = new MyList<MyLayout>(List);
            Out.SortExt(new MyComparer_WithDelegate<MyLayout>((A, B) => {
                MyTblMain_Module    TblA = A.p_Tbl, TblB = B.p_Tbl;
                if (TblA == null && TblB != null) return 1;
                if (TblB == null && TblA != null) return -1;
                if (TblA == null) return 0;
                return TblA.CompareTo(TblB);
            }));
            return Out;
        }

        /// <summary>
        /// Maps each field id to its MyFldMain, sorts by the rank of the owning table and maps back
        /// to ids. Fields of the same table compare equal, so their relative order is left to
        /// SortExt.
        /// </summary>
        public static MyList<FldID_Main> Sort(IEnumerable<FldID_Main> List)
        {
            MyList<MyFldMain>   Tmp = new MyList<MyFldMain>(MyFldMain.GetList(List));
            Tmp.SortExt(new MyComparer_WithDelegate<MyFldMain>((A, B) => A.p_Tbl.CompareTo(B.p_Tbl)));
            return new MyList<FldID_Main>(Tmp.Select(x => x.p_FldID));
        }

        #endregion // Tables

        #region Images

        private static MyList<MyTblMain_Module>     m_TblList_MainMenu  = new MyList<MyTblMain_Module>();

        public static MyList<MyTblMain_Module>      p_TblList_MainMenu  { get { return m_TblList_MainMenu; } }

        /// <summary>
        /// Resolved from p_ImgID on each read; p_ImgID is only set by Init, so before Init this
        /// returns whatever image the default ImgID maps to.
        /// </summary>
        public Image                                p_Img               { get { return MyImageResource.GetImage(p_ImgID); } }
        /// <summary>
        /// Init sets p_ImgAlternateID only for LockSys (the right-facing icon); other tables keep
        /// the default id.
        /// </summary>
        public Image                                p_ImgAlternate      { get { return MyImageResource.GetImage(p_ImgAlternateID); } }

        public ImgID                                p_ImgID { get; set; }
        public ImgID                                p_ImgAlternateID { get; set; }

        #endregion // Images

        #region FileInfo // FI

        /// <summary>
        /// Filled by Init with the field flagged p_IsLastUser; if several fields carry that flag,
        /// the last one in p_FldList wins.
        /// </summary>
        public MyFldMain                            p_Fld_LastUser { get; set; }

        #endregion // FileInfo // FI

        #region Jour

        /// <summary>
        /// Only the three per-entity journals count; JourCommon is not a journal by this test.
        /// </summary>
        public static bool IsJour(TblID_Main TblID)
        {
            return TblID == TblID_Main.JourKey || TblID == TblID_Main.JourCyl || TblID == TblID_Main.JourOrd;
        }
        public bool                                 p_IsJour            { get { return IsJour(p_TblID); } }

        #endregion

        #region JourType

        public MyFldMain                            p_Fld_JourDate { get; set; }

        #endregion

        #region Status

        public MyFldMain                            p_Fld_Status { get; set; }
        /// <summary>
        /// Key, Cyl and Order are the tables for which Init assigns p_Fld_Status, so this is true
        /// exactly where a status slot can be filled.
        /// </summary>
        public bool                                 p_IsStatus          { get { return p_TblID == TblID_Main.Key || p_TblID == TblID_Main.Cyl || p_TblID == TblID_Main.Order; } }

        #endregion

        #region Quantity

        public MyFldMain                            p_Fld_Quantity { get; set; }

        #endregion

        #region Reminder 

        public MyFldMain                            p_Fld_Reminder { get; set; }

        #endregion

        #region Note

        public MyFldMain                            p_Fld_Note { get; set; }

        #endregion

        #region Article

        public MyFldMain                            p_Fld_Article { get; set; }

        #endregion

        #region SortKey

        /// <summary>
        /// Used by the static suiting helpers and by p_CanHaveUserDefSort to group Key with Cyl.
        /// </summary>
        public static bool IsKeyOrCyl(TblID_Main TblID)
        {
            return TblID == TblID_Main.Key || TblID == TblID_Main.Cyl;
        }
        public bool                                 p_IsKeyOrCyl { get { return IsKeyOrCyl(p_TblID); } }

        public static bool IsKeyOrCylSuiting(TblID_Main TblID)
        {
            return TblID == TblID_Main.KeySuiting || TblID == TblID_Main.CylSuiting;
        }
        public bool                                 p_IsKeyOrCylSuiting { get { return IsKeyOrCylSuiting(p_TblID); } }

        /// <summary>
        /// Pairs a key table with its suiting counterpart, unlike the Key/Cyl and
        /// KeySuiting/CylSuiting groupings above.
        /// </summary>
        public static bool IsKeyOrKeySuiting(TblID_Main TblID)
        {
            return TblID == TblID_Main.Key || TblID == TblID_Main.KeySuiting;
        }

        /// <summary>
        /// True for Key, Cyl, KeySuiting and CylSuiting, the four tables whose Init branch can
        /// assign p_Fld_SortKey.
        /// </summary>
        public bool                                 p_CanHaveUserDefSort { get { return p_IsKeyOrCyl || p_IsKeyOrCylSuiting; } }

        public MyFldMain                            p_Fld_SortKey { get; set; }

        #endregion SortKey

        #region Guid

        public MyFldMain                            p_Fld_Guid { get; set; }

        #endregion Guid

        #region ImportDate

        public MyFldMain                            p_Fld_ImportDate { get; set; }

        #endregion ImportDate

        #region MyCtrl_ModuleMask

        /// <summary>
        /// Set by Init when any field of a main, Suiting or Epos table is marked fixed in the
        /// corresponding mask; once true they stay true for the rest of that pass.
        /// </summary>
        public bool                                 p_HasFixFldInMainMask { get; set; }
        public bool                                 p_HasFixFldInConMask { get; set; }
        public bool                                 p_HasFixFldInKeyLinkMask { get; set; }

        public bool                                 p_HasFrozen { get; set; }

        #endregion MyCtrl_ModuleMask

        #region SuitingTables

        /// <summary>
        /// KeySuiting maps to CylSuiting; every other id, CylSuiting included, maps to KeySuiting,
        /// so callers must pass one of the two suiting ids.
        /// </summary>
        public static MyTblMain KeyOrCylSuitingToOther(TblID_Main TblID)
        {
            return TblID == TblID_Main.KeySuiting ? p_CylSuiting : p_KeySuiting;
        }

        /// <summary>
        /// Key maps to KeySuiting; any other id, not only Cyl, falls through to CylSuiting.
        /// </summary>
        public static MyTblMain_Module KeyOrCyl2Suiting(TblID_Main TblID)
        {
            return TblID == TblID_Main.Key ? p_KeySuiting : p_CylSuiting;
        }

        #endregion SuitingTables

        public override string ToString() { return p_TblID.ToString(); }

        #endregion Properties

        /// <summary>
        /// Fixes the display/sort rank used by GetOrder: Key 0, LockSys 1, Cyl 2, the suiting
        /// tables 3–4, the journals 5–7, then Order, Person and Build. Tables not listed all share
        /// rank 11, the dictionary's count.
        /// </summary>
        static MyTblMain()
        {
            m_Dict_Tbl2Order = new MyDictionary<TblID_Main, int>()
            {
                { TblID_Main.Key, 0 },
                { TblID_Main.LockSys, 1 },
                { TblID_Main.Cyl, 2 },
                { TblID_Main.KeySuiting, 3 },
                { TblID_Main.CylSuiting, 4 },
                { TblID_Main.JourKey, 5 },
                { TblID_Main.JourCyl, 6 },
                { TblID_Main.JourOrd, 7 },
                { TblID_Main.Order, 8 },
                { TblID_Main.Person, 9 },
                { TblID_Main.Build, 10 },
            };
        }

        public MyTblMain(TblID_Main TblID, TblID_Main TblID_Write, System.Type RecType, TblFlag Flags, MyList<MyFldB> Columns)
            : base(TblID, TblID_Write, RecType, Flags, Columns)
        {

        }

        /// <summary>
        /// Clears every role slot first, so a repeated Init cannot keep a field from an earlier
        /// pass. It then makes one pass over p_FldList, so if two fields match the same slot the
        /// later one wins.
        /// </summary>
        public override
        void                                        Init()
        {
            p_Fld_JourDate = null;
            p_Fld_Status = null;
            p_Fld_Quantity = null;
            p_Fld_Reminder = null;
            p_Fld_Note = null;
            p_Fld_Article = null;
            p_Fld_SortKey = null;
            p_Fld_Guid = null;
            p_Fld_ImportDate = null;

            p_HasFixFldInMainMask = false;
            p_HasFixFldInConMask = false;
            p_HasFixFldInKeyLinkMask = false;

            p_HasFrozen = false;

            foreach(MyFldMain Fld in p_FldList)
            {
                // Guid, fixed-mask and import-date detection applies only to tables where p_IsMain
                // is true, plus Suiting and Epos; other tables keep these slots null and the flags
                // false.
                if(p_IsMain || p_TblID == TblID_Main.Suiting || p_TblID == TblID_Main.Epos)
                {
                    if(Fld.p_IsGuid)
                    {
                        p_Fld_Guid = Fld;
                    }
                    if(Fld.p_IsFixInMainMask)
                    {
                        p_HasFixFldInMainMask = true;
                    }
                    if(Fld.p_IsFixInConMask)
                    {
                        p_HasFixFldInConMask = true;
                    }
                    if(Fld.p_IsFixInKeyLinkMask)
                    {
                        p_HasFixFldInKeyLinkMask = true;
                    }
                    if(Fld.p_IsImportDate)
                    {
                        p_Fld_ImportDate = Fld;
                    }
                }
                // A container-member field needs its table's container master to exist; Init
                // throws otherwise. The member's query field is redirected to the master's mapped
                // field.
                if(Fld.p_IsCont_Member)
                {
                    if(p_Fld_Cont_Master == null) throw new Exception();
                    Fld.p_QryFld = p_Fld_Cont_Master.p_MappedFld;
                }
                if(Fld.p_IsLastUser)
                {
                    p_Fld_LastUser = Fld;
                }
                // Maps table-specific field ids onto the shared role slots, so callers can read
                // p_Fld_Note or p_Fld_Status without knowing the table. Tables not listed, such as
                // Suiting or Epos, keep all these slots null.
                switch(p_TblID)
                {
                case TblID_Main.Key:
                    switch(Fld.p_FldID)
                    {
                    case FldID_Main.Key_Status: p_Fld_Status = Fld; break;
                    case FldID_Main.Key_Quantity: p_Fld_Quantity = Fld; break;
                    case FldID_Main.Key_Article: p_Fld_Article = Fld; break;
                    case FldID_Main.Key_Note: p_Fld_Note = Fld; break;
                    case FldID_Main.Key_ReminderDate: p_Fld_Reminder = Fld; break;
                    case FldID_Main.Key_SortKey: p_Fld_SortKey = Fld; break;
                    }
                    break;
                case TblID_Main.Cyl:
                    switch(Fld.p_FldID)
                    {
                    // The two key-quantity fields of a cylinder are matched on purpose and
                    // ignored, so they never become p_Fld_Quantity; only Cyl_Quantity fills that
                    // slot.
                    case FldID_Main.Cyl_KeyQuantityA: break;
                    case FldID_Main.Cyl_KeyQuantityB: break;
                    case FldID_Main.Cyl_Status: p_Fld_Status = Fld; break;
                    case FldID_Main.Cyl_Quantity: p_Fld_Quantity = Fld; break;
                    case FldID_Main.Cyl_Article: p_Fld_Article = Fld; break;
                    case FldID_Main.Cyl_Note: p_Fld_Note = Fld; break;
                    case FldID_Main.Cyl_ReminderDate: p_Fld_Reminder = Fld; break;
                    case FldID_Main.Cyl_SortKey: p_Fld_SortKey = Fld; break;
                    }
                    break;
                case TblID_Main.Order:
                    switch (Fld.p_FldID)
                    {
                    case FldID_Main.Order_Status: p_Fld_Status = Fld; break;
                    case FldID_Main.Order_Note: p_Fld_Note = Fld; break;
                    }
                    break;
                case TblID_Main.JourKey:
                    switch(Fld.p_FldID)
                    {
                    case FldID_Main.JourKey_Date: p_Fld_JourDate = Fld; break;
                    case FldID_Main.JourKey_Note: p_Fld_Note = Fld; break;
                    }
                    break;
                case TblID_Main.JourCyl:
                    switch(Fld.p_FldID)
                    {
                    case FldID_Main.JourCyl_Date: p_Fld_JourDate = Fld; break;
                    case FldID_Main.JourCyl_Note: p_Fld_Note = Fld; break;
                    }
                    break;
                case TblID_Main.JourOrd:
                    switch(Fld.p_FldID)
                    {
                    case FldID_Main.JourOrd_Date: p_Fld_JourDate = Fld; break;
                    case FldID_Main.JourOrd_Note: p_Fld_Note = Fld; break;
                    }
                    break;
                case TblID_Main.Person:
                    switch(Fld.p_FldID)
                    {
                    case FldID_Main.Person_ReminderDate: p_Fld_Reminder = Fld; break;
                    case FldID_Main.Person_Note: p_Fld_Note = Fld; break;
                    }
                    break;
                case TblID_Main.KeySuiting:
                    switch(Fld.p_FldID)
                    {
                    // The suiting tables get their sort key here, which together with Key and Cyl
                    // covers every table where p_CanHaveUserDefSort is true.
                    case FldID_Main.KeySuiting_SortKey_K: p_Fld_SortKey = Fld; break;
                    case FldID_Main.KeySuiting_Note: p_Fld_Note = Fld; break;
                    }
                    break;
                case TblID_Main.CylSuiting:
                    switch(Fld.p_FldID)
                    {
                    case FldID_Main.CylSuiting_SortKey_C: p_Fld_SortKey = Fld; break;
                    case FldID_Main.CylSuiting_Note: p_Fld_Note = Fld; break;
                    }
                    break;
                case TblID_Main.Build:
                    switch(Fld.p_FldID)
                    {
                    case FldID_Main.Build_Note: p_Fld_Note = Fld; break;
                    }
                    break;
                case TblID_Main.LockSys:
                    switch(Fld.p_FldID)
                    {
                    case FldID_Main.LockSys_Note: p_Fld_Note = Fld; break;
                    }
                    break;
                }
            }

            // Every TblID_Main value must have a case here, because the default throws. Adding a
            // new table id without an icon makes Init fail for that table.
            switch(p_TblID)
            {
                case TblID_Main.Undefined: p_ImgID = ImgID.Warning1_16x16; break;
                case TblID_Main.Test: p_ImgID = ImgID.Warning1_16x16; break;
                case TblID_Main.Test_MatrixKey: p_ImgID = ImgID.Warning1_16x16; break;
                case TblID_Main.Test_MatrixCyl: p_ImgID = ImgID.Warning1_16x16; break;
                case TblID_Main.Test_MatrixSuiting: p_ImgID = ImgID.Warning1_16x16; break;
                case TblID_Main.Consolidate: p_ImgID = ImgID.Warning1_16x16; break;
                case TblID_Main.NoTbl: p_ImgID = ImgID.Warning1_16x16; break;

                case TblID_Main.System: p_ImgID = ImgID.Circle_Petrol_16x16; break;
                case TblID_Main.User: p_ImgID = ImgID.Circle_Petrol_16x16; break;
                case TblID_Main.Image: p_ImgID = ImgID.Circle_Petrol_16x16; break;

                case TblID_Main.SortKey: p_ImgID = ImgID.Circle_Petrol_16x16; break;
                case TblID_Main.Address: p_ImgID = ImgID.Circle_Petrol_16x16; break;

                case TblID_Main.Epos:p_ImgID = ImgID.Epos_16x16; break;

                // LockSys is the only table given an alternate image, a left/right pair.
                case TblID_Main.LockSys: p_ImgID = ImgID.LockSysLeft_16x16; p_ImgAlternateID = ImgID.LockSysRight_16x16; break;
                case TblID_Main.Build: p_ImgID = ImgID.Build_16x16; break;
                case TblID_Main.Person: p_ImgID    = ImgID.Person_16x16; break;
                case TblID_Main.Order: p_ImgID     = ImgID.Order_16x16; break;
                case TblID_Main.Key: p_ImgID       = ImgID.Key_16x16; break;
                case TblID_Main.Cyl: p_ImgID       = ImgID.Cyl_16x16; break;
                case TblID_Main.Suiting: p_ImgID   = ImgID.Suiting_16x16; break;
                case TblID_Main.Matrix: p_ImgID    = ImgID.SuitingMx_16x16; break;
                case TblID_Main.KeySuiting: p_ImgID= ImgID.KeySuiting_16x16; break;
                case TblID_Main.CylSuiting: p_ImgID= ImgID.CylSuiting_16x16; break;
                case TblID_Main.JourKey: p_ImgID   = ImgID.JourKey_16x16; break;
                case TblID_Main.JourCyl: p_ImgID   = ImgID.JourCyl_16x16; break;
                case TblID_Main.JourOrd: p_ImgID   = ImgID.JourOrd_16x16; break;
                case TblID_Main.JourCommon: p_ImgID= ImgID.JournalCommon_16x16; break;
                default: throw new Exception();
            }
        }

        #region Misc

        /// <summary>
        /// Moves the UI to a table and, optionally, a record in it. A null table does nothing. A
        /// table with no module and no usable Suiting record also does nothing.
        /// </summary>
        public static void                       Goto(MyTblMain Tbl, MyRecB Rec)
        {
            if (Tbl == null) return;
            MyTblMain_Module Tbl_Module;
            // The mixed Suiting table has no mask of its own. Its record is cast to
            // MyRecMain_Suiting and sent to the key or cylinder suiting module by p_IsKeySuiting,
            // so Rec must be that type here.
            if (Tbl.p_TblID == TblID_Main.Suiting && Rec != null)
            {
                var s = (MyRecMain_Suiting)Rec;
                Tbl_Module = s.p_IsKeySuiting ? p_KeySuiting : p_CylSuiting;
            }
            else
            {
                Tbl_Module = Tbl as MyTblMain_Module;
            }

            if (Tbl_Module == null) return;
            if (Rec != null)
            {
                // For suiting modules the lock system's current record is set before the module's
                // own current record, so the lock system matches the record being shown.
                if (Tbl_Module.p_TblID_Write == TblID_Main.Suiting)
                {
                    p_LockSys.p_CurrRecID = ((MyRecMain_Suiting)Rec).p_LockSysID;
                }
                Tbl_Module.p_CurrRecID = Rec.p_ID;
            }
            // If the first module mask already shows this module, only the grid selection changes.
            // It picks the row whose id equals p_CurrRecID, or the first row. Otherwise the layout
            // switches to the module's main layout. With Rec null, p_CurrRecID keeps its previous
            // value.
            var UCtrl = Program.MainForm.p_LayoutHandler.GetUserCtrl_First<MyCtrl_ModuleMask>();
            if (UCtrl != null && UCtrl.p_Tbl == Tbl_Module)
            {
                UCtrl.p_Grid.SelectMatch_OrFirst(r => ((MyRecB)r).p_ID == Tbl_Module.p_CurrRecID);
            }
            else
            {
                MyMainAction.OnAction(MainAction.ProjectChgLayout, Tbl_Module.p_MainLayID);
            }
        }

        /// <summary>
        /// Needs every table and field to be registered and resolvable through MyDbB, since it
        /// reads tables and fields from all of them. Its steps run in order: foreign keys, cache
        /// flags, journal info, side A/B links.
        /// </summary>
        public static void                      PostInit()
        {

            #region Foreign Table references

            // Keyed by the referenced table, with the foreign-key field ids in other tables that
            // point to it. For example, Person is referenced by the image, key and key-journal
            // tables.
            MyDictionary<MyTblMain, MyList<FldID_Main>> ForeignKeysByTable = new MyDictionary<MyTblMain, MyList<FldID_Main>>();
            ForeignKeysByTable.Add(p_Pers, new MyList<FldID_Main>(FldID_Main.Image_FK_Person_ID, FldID_Main.Key_FK_Person_ID, FldID_Main.JourKey_FK_Person_ID));
            ForeignKeysByTable.Add(p_Build, new MyList<FldID_Main>(FldID_Main.Cyl_FK_Build_ID, FldID_Main.JourCyl_FK_Build_ID));
            ForeignKeysByTable.Add(p_LockSys, new MyList<FldID_Main>(FldID_Main.Key_FK_LockSys_ID, FldID_Main.Cyl_FK_LockSys_ID, FldID_Main.Suiting_FK_LockSys_ID, FldID_Main.KeySuiting_FK_LockSys_ID, FldID_Main.CylSuiting_FK_LockSys_ID, FldID_Main.Order_FK_LockSys_ID, FldID_Main.Matrix_FK_LockSys_ID, FldID_Main.SortKey_FK_LockSys_ID, FldID_Main.Epos_FK_LockSys_ID));
            ForeignKeysByTable.Add(p_Suiting, new MyList<FldID_Main>(FldID_Main.Key_FK_Suiting_ID, FldID_Main.Cyl_FK_SuitingA_ID, FldID_Main.Cyl_FK_SuitingB_ID));
            ForeignKeysByTable.Add(p_Order, new MyList<FldID_Main>(FldID_Main.Key_FK_Order_ID, FldID_Main.Cyl_FK_Order_ID, FldID_Main.JourOrd_FK_Order_ID));
            ForeignKeysByTable.Add(p_Key, new MyList<FldID_Main>(FldID_Main.JourKey_FK_Key_ID));
            ForeignKeysByTable.Add(p_Cyl, new MyList<FldID_Main>(FldID_Main.JourCyl_FK_Cyl_ID));
            ForeignKeysByTable.Add(p_Epos, new MyList<FldID_Main>(FldID_Main.Key_FK_Epos_ID));

            // Each foreign-key field learns its target table and is filed in its owning table's
            // m_FldDict_ForeignKey under that target. The list is created on first use. For
            // example, Key_FK_Person_ID adds the entry p_Pers → [Key_FK_Person_ID] to the Key
            // table's dictionary, and Key_FK_LockSys_ID later adds p_LockSys →
            // [Key_FK_LockSys_ID].
            foreach(var TblIDList in ForeignKeysByTable)
            {
                foreach(var FldID in TblIDList.Value)
                {
                    var     Fld = MyFldMain.Get(FldID);
                    Fld.p_ForeignTbl = TblIDList.Key;
                    MyList<MyFldB>   List;
                    if(!Fld.p_Tbl.m_FldDict_ForeignKey.TryGetValue(Fld.p_ForeignTbl, out List))
                    {
                        List = new MyList<MyFldB>();
                        Fld.p_Tbl.m_FldDict_ForeignKey.Add(Fld.p_ForeignTbl, List);
                    }
                    List.Add(Fld);
                }
            }

            #endregion // Foreign Table references
            #region Cash settings

            // Records for each table which foreign tables it keeps cached. Key, for example,
            // caches lock system, person, suiting, order and Epos.
            foreach(MyTblMain Tbl in MyDbB.GetTblList_All<MyTblMain>())
            {
                switch(Tbl.p_TblID)
                {
                case TblID_Main.Key: Tbl.m_Hash_ForeignTbl_Cash.AddRange(p_LockSys, p_Pers, p_Suiting, p_Order, p_Epos); break;
                case TblID_Main.Cyl: Tbl.m_Hash_ForeignTbl_Cash.AddRange(p_LockSys, p_Build, p_Suiting, p_Order); break;

                case TblID_Main.Suiting: Tbl.m_Hash_ForeignTbl_Cash.Add(p_LockSys); break;
                case TblID_Main.CylSuiting: Tbl.m_Hash_ForeignTbl_Cash.Add(p_LockSys); break;
                case TblID_Main.KeySuiting: Tbl.m_Hash_ForeignTbl_Cash.Add(p_LockSys); break;

                case TblID_Main.Epos: Tbl.m_Hash_ForeignTbl_Cash.Add(p_LockSys); break;

                case TblID_Main.JourKey: Tbl.m_Hash_ForeignTbl_Cash.AddRange(p_Key, p_Pers); break;
                case TblID_Main.JourCyl: Tbl.m_Hash_ForeignTbl_Cash.AddRange(p_Cyl, p_Build); break;
                }

                // Only tables that are record-cache masters mark their foreign tables as cached. A
                // table listed above that is not a master adds entries to its own set but flags
                // nothing.
                if (Tbl.p_IsRecCache_Master == false) continue;

                foreach(MyTblB TblCash in Tbl.m_Hash_ForeignTbl_Cash)
                {
                    TblCash.m_IsCashed = true;
                }
            }

            #endregion // Cash settings

            // Runs after the foreign-key links and cache flags above are in place.
            MyJourInfo.Populate();

            #region Init SideA // SideB

            // For each field listed in m_Dict_SideAB, the tuple gives the ids of its side A and
            // side B partners, which are resolved to field objects. Fields without an entry keep
            // their current side links.
            foreach(MyFldMain Fld in MyDbB.GetFldList_All())
            {
                Tuple<FldID_Main, FldID_Main> SideIDs;
                if(MyFldMain.m_Dict_SideAB.TryGetValue(Fld.p_FldID, out SideIDs))
                {
                    Fld.p_Fld_SideA = MyFldMain.Get(SideIDs.Item1);
                    Fld.p_Fld_SideB = MyFldMain.Get(SideIDs.Item2);
                }
            }

            #endregion // Init SideA // SideB
        }

        #endregion // Misc

        #region "Text" ... String

        /// <summary>
        /// Returns the table as MyTblMain whatever its concrete type; the module accessors above
        /// ask MyDbB for the derived type directly.
        /// </summary>
        public static MyTblMain                 Get(TblID_Main TblID) { return MyDbB.GetTbl<MyTblMain>(TblID); }
        #region GetStrID
        /// <summary>
        /// Tables without a case, such as Matrix, Image, Address or SortKey, stay StrID.Undefined.
        /// The Plural flag is still applied to the result.
        /// </summary>
        public StrID GetStrID(GetStrFlag f)
        {
            StrID ID = StrID.Undefined;
            switch(p_TblID)
            {
            case TblID_Main.System: ID = StrID.System; break;
            case TblID_Main.User: ID = StrID.User; break;
            case TblID_Main.LockSys: ID = StrID.LockSys; break;
            case TblID_Main.Build: ID = StrID.Build; break;
            case TblID_Main.Person: ID = StrID.Pers; break;
            case TblID_Main.Order: ID = StrID.Order; break;
            case TblID_Main.Key: ID = StrID.Key; break;
            case TblID_Main.Cyl: ID = StrID.Cyl; break;
            case TblID_Main.Suiting: ID = StrID.Suiting; break;
            case TblID_Main.KeySuiting: ID = StrID.KeySuiting; break;
            case TblID_Main.CylSuiting: ID = StrID.CylSuiting; break;
            case TblID_Main.JourKey: ID = StrID.JourKey; break;
            case TblID_Main.JourCyl: ID = StrID.JourCyl; break;
            case TblID_Main.JourOrd: ID = StrID.JourOrd; break;
            case TblID_Main.JourCommon: ID = StrID.Jour; break;
            case TblID_Main.Epos: ID = StrID.Epos; break;
            }
            // Bit test, so Plural is honoured when combined with other flags such as NoDbgInfo.
            if((f & GetStrFlag.Plural) == GetStrFlag.Plural) return MyCult.Convert2Plural(ID);
            return ID;
        }
        #endregion // GetStrID

        /// <summary>
        /// Falls back to the enum name when GetStrID yields Undefined. For example, Matrix with no
        /// flags gives "Matrix".
        /// </summary>
        public string                            GetText(MyCult Cult, GetStrFlag f)
        {
            StrID ID = GetStrID(f);
            return ID == StrID.Undefined ? p_TblID.ToString() : MyCult.GetStr(ID, Cult, f);
        }
        public string                            GetText() { return GetText(null, GetStrFlag.None); }
        public string                            GetText_Plural() { return GetText(null, GetStrFlag.Plural); }
        /// <summary>
        /// Same lookup with NoDbgInfo added, for text shown as-is.
        /// </summary>
        public string                                  p_Text { get { return GetText(null, GetStrFlag.NoDbgInfo); } }
        public string                                  p_TextPlural { get { return GetText(null, GetStrFlag.NoDbgInfo | GetStrFlag.Plural); } }
        /// <summary>
        /// Plural only when Count is above 1, so 0 and 1 both use the singular. For example, 3 keys
        /// format as "3" followed by the plural key string.
        /// </summary>
        public string                            GetSelectionText(int Count) { return MyCult.GetStr_Format("{0} {1}", Count, GetStrID(Count > 1 ? GetStrFlag.Plural : GetStrFlag.None)); }

        #endregion // "Text" ... String

        #region Order

        private static MyDictionary<TblID_Main, int> m_Dict_Tbl2Order;

        /// <summary>
        /// Unranked tables return the dictionary's count (11), so they sort after all ranked tables
        /// and tie with each other.
        /// </summary>
        public int                               GetOrder()
        {
            if(m_Dict_Tbl2Order.TryGetValue(p_TblID, out int rv)) return rv;
            return m_Dict_Tbl2Order.Count;
        }

        /// <summary>
        /// other must not be null, since its GetOrder is called directly.
        /// </summary>
        public int                               CompareTo(MyTblMain other)
        {
            return GetOrder().CompareTo(other.GetOrder());
        }

        #endregion // Order

        #region Comparer

        /// <summary>
        /// The mixed Suiting table gets its own comparer. Every other table is cast to
        /// MyTblMain_Module, so calling this on a table of another type throws. The comparer is
        /// built from the write table id and the currently active sort fields.
        /// </summary>
        public IComparer<MyGridRowBase> NewComparer_GridRow()
        {
            if(p_TblID == TblID_Main.Suiting)
            {
                return new NewComparer_ForMixedSuiting();
            }
            return DbM_Cluster.M.NewComparer(p_TblID_Write, ((MyTblMain_Module)this).GetActiveSortFldList());
        }

        /// <summary>
        /// Same cast requirement, but no special case for Suiting. It uses the user-defined sort
        /// fields instead of the active ones.
        /// </summary>
        public IComparer<MyGridRowBase> NewComparer_GridRow_UserDefSort()
        {
            return DbM_Cluster.M.NewComparer(p_TblID_Write, ((MyTblMain_Module)this).GetUserDefSortFldList());
        }

        /// <summary>
        /// Builds the grid comparer once and adapts it, so later sort-field changes are not seen by
        /// the returned comparer. Each IMyMatrixRec passed in must be a MyGridRowBase for the casts
        /// to succeed.
        /// </summary>
        public IComparer<IMyMatrixRec> NewComparer_MatrixRec()
        {
            IComparer<MyGridRowBase>    Comparer = NewComparer_GridRow();
            return new MyComparer_WithDelegate<IMyMatrixRec>((A, B) => Comparer.Compare((MyGridRowBase)A, (MyGridRowBase)B));
        }

        #endregion // Comparer
    }

}
