/*
 * Serves as the main database layer for lock systems, their suitings, keys, cylinders, orders,
 * persons, buildings and journals, built on the DbM_Common base. Factory methods create new
 * records with defaults and sort keys. Event handlers pass insert, update and delete notifications
 * on to the lock system cache, reminders, calculated fields, counters and UI controls. Loader
 * methods build connected and not-connected row lists from SQL queries and the lock system matrix,
 * sharing the lock system cache with the factories. CloseStep_Pre saves cache values before
 * matrices and the system and user records, and export code expands package quantities by
 * inserting copies.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.UserControls;
using System;
using System.Collections.Generic;
using System.Linq;
using static KeyMagic.Sources.DataBase.DbM_Common;
using static KeyMagic.Sources.DataBase.MyDbMaster<KeyMagic.Sources.DataBase.TblID_Main, KeyMagic.Sources.DataBase.FldID_Main>;

namespace KeyMagic.Sources.DataBase
{
    /// <summary>
    /// Many calls here (NewRec, ExecuteReader_Rec, LoadList_Equal, Matrix_Load, m_Address_Cache,
    /// p_Rec_User, p_Rec_System) come from DbM_Common; the SQL helpers format table and field IDs
    /// into the statement text through MyDbB.SqlFormat and pass values separately as MyVistaParam
    /// parameters.
    /// </summary>
    public class DbM : DbM_Common
    {
        /// <summary>
        /// Lock system cache instance, created once in the constructor before the development
        /// checks run.
        /// </summary>
        public MyLockSys_Cache m_LockSys_Cache;

        /// <summary>
        /// On internal workstations only, the constructor cross-checks enum values against the
        /// validation helpers; a mismatch only raises a debug message box and nothing is thrown, so
        /// construction completes either way.
        /// </summary>
        public DbM()
        {
            m_LockSys_Cache = new MyLockSys_Cache();

            // Do development system approvals
            if (MyEnvironment.p_IsWorkstation_Intern)
            {
                // Each key suiting type from the value list must be accepted by
                // MyStu.IsSuitingCompatible for the default mechanical system type of the
                // Symelor_Star subclass; continue skips the message for accepted types.
                foreach (SuitingType type in MyFldValues.GetList(FldValueListType.KeySuiting_Type))
                {
                    if (MyStu.IsSuitingCompatible(MySysInfo.GetDefSysType_Mech(SysSubClass.Symelor_Star), type))
                        continue;

                    MyEnvironment.ShowDebugMsgBox("SuitingType in IsSuitingCompatible() not defined");
                }

                // Same check for the cylinder suiting type list against the same default system
                // type, so both suiting sides must be covered by IsSuitingCompatible.
                foreach (SuitingType type in MyFldValues.GetList(FldValueListType.CylSuiting_Type))
                {
                    if (MyStu.IsSuitingCompatible(MySysInfo.GetDefSysType_Mech(SysSubClass.Symelor_Star), type))
                        continue;

                    MyEnvironment.ShowDebugMsgBox("SuitingType in IsSuitingCompatible() not defined");
                }

                // GetEnumValues is filtered by name prefix, so every Status member whose name
                // starts with Key_ must be recognised by IsKeyStatus; a new Key_ member without a
                // matching IsKeyStatus entry produces the message.
                foreach (var status in MyTools.GetEnumValues<Status>(delegate (Status s) { return s.ToString().StartsWith("Key_"); }))
                {
                    if (MyFldValues.IsKeyStatus(status))
                        continue;

                    MyEnvironment.ShowDebugMsgBox("Status not defined");
                }

                // Same rule for Status members prefixed Cyl_, checked with IsCylStatus.
                foreach (var status in MyTools.GetEnumValues<Status>(delegate (Status s) { return s.ToString().StartsWith("Cyl_"); }))
                {
                    if (MyFldValues.IsCylStatus(status))
                        continue;

                    MyEnvironment.ShowDebugMsgBox("Status not defined");
                }

                // Same rule for Status members prefixed Ord_, checked with IsOrdStatus.
                foreach (var status in MyTools.GetEnumValues<Status>(delegate (Status s) { return s.ToString().StartsWith("Ord_"); }))
                {
                    if (MyFldValues.IsOrdStatus(status))
                        continue;

                    MyEnvironment.ShowDebugMsgBox("Status not defined");
                }
            }
        }

        #region >New Rec<
        /// <summary>
        /// Builds the structure object from the system and planning type through MyStu.New, then
        /// uses the overload below to attach it to a new record.
        /// </summary>
        public MyRecMain_LockSys NewRec_LockSys(SystemType sysType, StuPlanningType planningType)
        {
            return NewRec_LockSys(MyStu.New(sysType, planningType));
        }

        /// <summary>
        /// Creates the record through NewRec and sets only p_Stu; every other field keeps what
        /// NewRec gives it.
        /// </summary>
        public MyRecMain_LockSys NewRec_LockSys(MyStu stu)
        {
            MyRecMain_LockSys rec = NewRec<MyRecMain_LockSys>();
            rec.p_Stu = stu;
            return rec;
        }

        /// <summary>
        /// Rejects lock system ID 0, or a type that IsSuitingType does not accept, with a plain
        /// Exception. Each successful call advances two sort-key counters of the lock system in the
        /// database, one for the key side and one for the cylinder side, even if the returned
        /// record is never saved.
        /// </summary>
        public MyRecMain_Suiting NewRec_Suiting(int LockSysID, SuitingType Type)
        {
            if (LockSysID == 0 || !MyFldValues.IsSuitingType(Type))
                throw new Exception();

            MyRecMain_Suiting rec = NewRec<MyRecMain_Suiting>();
            rec.p_LockSysID = LockSysID;
            rec.p_SuitingType = Type;
            // New_SortKey_Next returns the value stored before it advanced the counter, so this
            // record takes that value while the SortKey table now holds the next one.
            rec.p_Sort_K = New_SortKey_Next(MyTblMain.p_KeySuiting, LockSysID);
            // Second counter is the cylinder-side column of the same lock system row, so one
            // suiting gets a position in both the key ordering and the cylinder ordering.
            rec.p_Sort_C = New_SortKey_Next(MyTblMain.p_CylSuiting, LockSysID);
            return rec;
        }

        /// <summary>
        /// No lock system ID check here, unlike the suiting factories; the record starts with
        /// status Active and the given media type.
        /// </summary>
        public MyRecMain_Epos NewRec_Epos(int LockSysID, EposMediaType mediaType)
        {
            MyRecMain_Epos rec = NewRec<MyRecMain_Epos>();
            rec.p_LockSysID = LockSysID;
            rec.p_MediaType = mediaType;
            rec.p_Status = EposStatus.Active;
            return rec;
        }

        /// <summary>
        /// Overload for callers that already have both sort keys: no counter in the SortKey table
        /// is touched, and a null, empty or whitespace key on either side throws.
        /// </summary>
        public MyRecMain_Suiting NewRec_Suiting(int LockSysID, SuitingType Type, string SortK, string SortC)
        {
            if (LockSysID == 0 || !MyFldValues.IsSuitingType(Type) || string.IsNullOrWhiteSpace(SortK) || string.IsNullOrWhiteSpace(SortC))
                throw new Exception();

            MyRecMain_Suiting rec = NewRec<MyRecMain_Suiting>();
            rec.p_LockSysID = LockSysID;
            rec.p_SuitingType = Type;
            rec.p_Sort_K = SortK;
            rec.p_Sort_C = SortC;
            return rec;
        }

        /// <summary>
        /// A blank SortKey throws, after NewRec has already run. With initRecentValues set and the
        /// lock system present in the cache, the cylinder type and article are copied from the lock
        /// system's recently used values; otherwise type and article keep their NewRec defaults.
        /// </summary>
        public MyRecMain_Cyl NewRec_Cyl(int lockSysID, bool initRecentValues, string SortKey)
        {
            MyRecMain_Cyl rec = NewRec<MyRecMain_Cyl>();

            if (string.IsNullOrWhiteSpace(SortKey))
                throw new Exception();

            MyLockSys_CacheItem locksys_item;
            if (initRecentValues && MyLockSys_Cache.TryGet(lockSysID, out locksys_item))
            {
                // Use last selected values as new values
                rec.p_CylType = locksys_item.m_locksysState.p_RecentType_Cyl;
                // The stored recent article string is parsed in the context of the lock system's
                // system type and structure location, flagged as a cylinder article.
                MyArtItem artItem = MyArtItem.New_ByParse(locksys_item.m_rec_locksys.p_SysType, locksys_item.m_rec_locksys.p_Stu.Location, ArtFlag.Cyl, locksys_item.m_locksysState.p_RecentArticle_Cyl);
                // Fix_ByArtItem is called on the lock system's feature info with the parsed
                // article before formatting, so the record receives the formatted result of that
                // step, not the raw recent string.
                locksys_item.m_rec_locksys.p_FeatureInfo.Fix_ByArtItem(false, artItem);
                rec.p_Article = artItem.Format_ForDB();
            }

            // Lock system ID and sort key are set on both paths, after the optional recent values.
            rec.p_LockSysID = lockSysID;
            rec.p_SortKey = SortKey;

            return rec;
        }

        /// <summary>
        /// Takes the next global cylinder sort key; for key and cylinder tables New_SortKey_Next
        /// does not use the lock system ID, so 0 is passed. Recent values are not applied. If the
        /// counter lookup fails and returns an empty string, the three-argument overload throws.
        /// </summary>
        public MyRecMain_Cyl NewRec_Cyl(int lockSysID)
        {
            return NewRec_Cyl(lockSysID, false, New_SortKey_Next(MyTblMain.p_Cyl, 0));
        }

        /// <summary>
        /// Key counterpart of the cylinder overload above: next global key sort key, no recent
        /// values, and an empty key from the counter leads to an exception.
        /// </summary>
        public MyRecMain_Key NewRec_Key(int lockSysID)
        {
            return NewRec_Key(lockSysID, false, New_SortKey_Next(MyTblMain.p_Key, 0));
        }

        /// <summary>
        /// Mirror of NewRec_Cyl for keys: a blank SortKey throws, and with initRecentValues and a
        /// cache hit the recent key type and key article are applied.
        /// </summary>
        public MyRecMain_Key NewRec_Key(int lockSysID, bool initRecentValues, string SortKey)
        {
            MyRecMain_Key rec = NewRec<MyRecMain_Key>();

            if (string.IsNullOrWhiteSpace(SortKey))
                throw new Exception();

            MyLockSys_CacheItem locksys_item;
            if (initRecentValues && MyLockSys_Cache.TryGet(lockSysID, out locksys_item))
            {
                // Use last selected values as new values
                rec.p_KeyType = locksys_item.m_locksysState.p_RecentType_Key;
                // Parsed with the key article flag; formatting and feature handling follow the
                // cylinder path.
                MyArtItem artItem = MyArtItem.New_ByParse(locksys_item.m_rec_locksys.p_SysType, locksys_item.m_rec_locksys.p_Stu.Location, ArtFlag.Key, locksys_item.m_locksysState.p_RecentArticle_Key);
                locksys_item.m_rec_locksys.p_FeatureInfo.Fix_ByArtItem(false, artItem);
                rec.p_Article = artItem.Format_ForDB();
            }

            rec.p_LockSysID = lockSysID;
            rec.p_SortKey = SortKey;

            return rec;
        }

        /// <summary>
        /// Wraps an existing master record for consolidation and prepares one fresh
        /// MyConsolidate_Values accumulator per field in List_Sum, keyed by the field object; an
        /// empty List_Sum leaves the dictionary empty.
        /// </summary>
        public MyRecMain_Consolidate NewRec_Consolidate(MyDbMaster<TblID_Main, FldID_Main>.MyRecB RecMaster, MyList<MyFldMain> List_Sum)
        {
            MyRecMain_Consolidate rec = NewRec<MyRecMain_Consolidate>();
            rec.p_Rec = RecMaster;

            rec.p_Dict_Sum = new MyDictionary<MyFldMain, MyConsolidate_Values>();
            foreach (var fld in List_Sum)
                rec.p_Dict_Sum.Add(fld, new MyConsolidate_Values());

            return rec;
        }

        /// <summary>
        /// Only the ID and suiting type are set on the new test matrix record.
        /// </summary>
        public MyRecMain_Test_MatrixSuiting NewRec_Test_MatrixSuiting(int ID, SuitingType Type)
        {
            MyRecMain_Test_MatrixSuiting rec = NewRec<MyRecMain_Test_MatrixSuiting>();

            rec.p_ID = ID;
            rec.p_SuitingType = Type;

            return rec;
        }
        #endregion

        /// <summary>
        /// The cylinder test record keeps a reference to its suiting object in m_Suiting rather
        /// than a suiting ID.
        /// </summary>
        public MyRecMain_Test_MatrixCyl NewRec_Test_MatrixCyl(int ID, IMyMatrixRec_Suiting Suiting)
        {
            MyRecMain_Test_MatrixCyl rec = NewRec<MyRecMain_Test_MatrixCyl>();

            rec.p_ID = ID;
            rec.m_Suiting = Suiting;

            return rec;
        }

        /// <summary>
        /// Same as the cylinder test record, for keys.
        /// </summary>
        public MyRecMain_Test_MatrixKey NewRec_Test_MatrixKey(int ID, IMyMatrixRec_Suiting Suiting)
        {
            MyRecMain_Test_MatrixKey rec = NewRec<MyRecMain_Test_MatrixKey>();

            rec.p_ID = ID;
            rec.m_Suiting = Suiting;

            return rec;
        }

        #region >Event handling<
        /// <summary>
        /// Only the User table gets a custom order; every other table gets
        /// MyComparer_GridRowBase_Main built from Flag and SortFldList, which the user comparer
        /// does not use.
        /// </summary>
        public override IComparer<MyGridRowBase> NewComparer(ComparerFlag Flag, TblID_Main TblID, MyList<MyDbMaster<TblID_Main, FldID_Main>.MySortFldB> SortFldList)
        {
            switch (TblID)
            {
                case TblID_Main.User:
                    return new MyComparer_WithDelegate<MyGridRowBase>(delegate (MyGridRowBase A, MyGridRowBase B)
                    {
                        MyRecMain_User ra = (MyRecMain_User)A;
                        MyRecMain_User rb = (MyRecMain_User)B;

                        // Logged-in users sort before logged-out ones: if A is logged in and B is
                        // not, -1 puts A first; when both share the same state the name comparison
                        // decides.
                        if (ra.p_IsLoggedIn && !rb.p_IsLoggedIn)
                            return -1;
                        else
                            if (!ra.p_IsLoggedIn && rb.p_IsLoggedIn)
                            return 1;

                        // Names come from GetName(true) and are compared with string.CompareTo,
                        // which uses the current culture.
                        int result = ra.GetName(true).CompareTo(rb.GetName(true));

                        // Equal names fall back to the ID, so distinct IDs never compare equal;
                        // two users with the same name and IDs 7 and 12 sort 7 first.
                        if (result == 0)
                            result = ra.p_ID.CompareTo(rb.p_ID);

                        return result;
                    });
                default:
                    return new MyComparer_GridRowBase_Main(Flag, SortFldList);
            }
        }

        /// <summary>
        /// Routes an insert notification by table to the listeners that track it; tables without a
        /// case reach only the MyCount call at the end. No control event is fired on insert.
        /// </summary>
        public override void OnEvent_Ins(MyDbMaster<TblID_Main, FldID_Main>.MyRecB rec, InsFlag flag)
        {
            DbEventID eventID = DbEventID.RecInsert;

            switch (rec.p_TblID)
            {
                case TblID_Main.Cyl:
                case TblID_Main.Key:
                    // For keys and cylinders the lock system cache is updated first, then
                    // reminders and calculated fields.
                    MyLockSys_Cache.OnEvent_Ins(rec, flag);
                    MyReminder.OnDbEvent(eventID, rec);
                    MyCalcFld.OnDbEvent(eventID, rec);
                    break;
                case TblID_Main.Person:
                    MyReminder.OnDbEvent(eventID, rec);
                    break;
                case TblID_Main.Suiting:
                    // A new suiting goes to the cache, the unique-suiting tracker and the
                    // structure control data, in that order.
                    MyLockSys_Cache.OnEvent_Ins(rec, flag);
                    MyUniqueSuiting.OnDbEvent(eventID, rec);
                    MyCtrlData_Struct.OnEvent_Ins(rec, flag);
                    break;
                case TblID_Main.LockSys:
                    MyLockSys_Cache.OnEvent_Ins(rec, flag);
                    MyCtrl_Tree.OnDbEvent(eventID, rec);
                    break;
                case TblID_Main.Epos:
                    MyLockSys_Cache.OnEvent_Ins(rec, flag);
                    break;
                case TblID_Main.Address:
                    m_Address_Cache.OnEvent_Ins(rec, flag);
                    break;
                // SortKey and Matrix inserts are forwarded to the import handler; the update and
                // delete handlers forward only SortKey.
                case TblID_Main.SortKey:
                case TblID_Main.Matrix:
                    MyDdaImport.OnDbEvent(eventID, rec);
                    break;
            }

            // Counted for every table, after the table-specific listeners.
            MyCount.OnDbEvent(eventID, rec);
        }

        /// <summary>
        /// Routes an update notification by table, then fires one control event; it starts as
        /// Overview and may gain SimulateGridSelChanged for key or cylinder updates. Updates do not
        /// reach MyCount.
        /// </summary>
        public override void OnEvent_Upd(MyDbMaster<TblID_Main, FldID_Main>.MyRecB rec, UpdFlag flag)
        {
            DbEventID eventID = DbEventID.RecUpdate;
            CtrlFlag ctrlFlag = CtrlFlag.Overview;

            switch (rec.p_TblID)
            {
                case TblID_Main.User:
                    // When the updated user row has the same ID as the signed-in user record, the
                    // held record is replaced by the updated instance, so later reads and the
                    // UpdateRec in CloseStep_Pre use it.
                    if (p_Rec_User.p_ID == rec.p_ID)
                        p_Rec_User = (MyRecMain_User)rec;
                    break;
                case TblID_Main.Cyl:
                case TblID_Main.Key:
                    MyLockSys_Cache.OnEvent_Upd(rec, flag);
                    MyReminder.OnDbEvent(eventID, rec);
                    MyCalcFld.OnDbEvent(eventID, rec);
                    // Unlike insert and delete, key and cylinder updates also notify the tree
                    // control.
                    MyCtrl_Tree.OnDbEvent(eventID, rec);
                    // When IsAnyUpdFlagSet reports CalcFld or RelatedSuitingValues in flag, the
                    // control event also carries SimulateGridSelChanged, e.g. Overview |
                    // SimulateGridSelChanged.
                    if (IsAnyUpdFlagSet(flag, UpdFlag.CalcFld | UpdFlag.RelatedSuitingValues))
                        ctrlFlag |= CtrlFlag.SimulateGridSelChanged;
                    break;
                case TblID_Main.Person:
                    MyReminder.OnDbEvent(eventID, rec);
                    break;
                case TblID_Main.Suiting:
                    MyLockSys_Cache.OnEvent_Upd(rec, flag);
                    MyUniqueSuiting.OnDbEvent(eventID, rec);
                    MyCtrlData_Struct.OnEvent_Upd(rec, flag);
                    break;
                case TblID_Main.Epos:
                    MyLockSys_Cache.OnEvent_Upd(rec, flag);
                    break;
                case TblID_Main.LockSys:
                    MyLockSys_Cache.OnEvent_Upd(rec, flag);
                    MyCtrl_Tree.OnDbEvent(eventID, rec);
                    break;
                case TblID_Main.Address:
                    m_Address_Cache.OnEvent_Upd(rec, flag);
                    break;
                case TblID_Main.SortKey:
                    MyDdaImport.OnDbEvent(eventID, rec);
                    break;
            }

            // Fired for every updated table with a null sender, including tables without a case
            // above.
            MyEvent.FireProgEventCtrl(null, ctrlFlag);
        }

        /// <summary>
        /// Routes a delete notification; afterwards MyCount is told and an Overview control event
        /// is fired for every table.
        /// </summary>
        public override void OnEvent_Del(MyDbMaster<TblID_Main, FldID_Main>.MyRecB rec, DelFlag flag)
        {
            DbEventID eventID = DbEventID.RecDelete;

            switch (rec.p_TblID)
            {
                case TblID_Main.Cyl:
                case TblID_Main.Key:
                    // On delete the reminder and calculated-field handlers run before the lock
                    // system cache, the reverse of the insert and update order, so they are called
                    // before the cache processes the removal.
                    MyReminder.OnDbEvent(eventID, rec);
                    MyCalcFld.OnDbEvent(eventID, rec);
                    MyLockSys_Cache.OnEvent_Del(rec, flag);
                    break;
                case TblID_Main.Person:
                    MyReminder.OnDbEvent(eventID, rec);
                    break;
                case TblID_Main.Suiting:
                    // Same ordering for suitings: unique tracker first, then cache, then structure
                    // control data.
                    MyUniqueSuiting.OnDbEvent(eventID, rec);
                    MyLockSys_Cache.OnEvent_Del(rec, flag);
                    MyCtrlData_Struct.OnEvent_Del(rec, flag);
                    break;
                case TblID_Main.LockSys:
                    // The tree control hears about a deleted lock system before the cache does.
                    MyCtrl_Tree.OnDbEvent(eventID, rec);
                    MyLockSys_Cache.OnEvent_Del(rec, flag);
                    break;
                case TblID_Main.Epos:
                    MyLockSys_Cache.OnEvent_Del(rec, flag);
                    break;
                case TblID_Main.Address:
                    m_Address_Cache.OnEvent_Del(rec, flag);
                    break;
                case TblID_Main.SortKey:
                    MyDdaImport.OnDbEvent(eventID, rec);
                    break;
            }

            MyCount.OnDbEvent(eventID, rec);
            MyEvent.FireProgEventCtrl(null, CtrlFlag.Overview);
        }
        #endregion

        #region >Clean-up<
        /// <summary>
        /// Clears reminders, calculated fields, counters, unique suitings, both caches and the
        /// structure data, then calls the base clean-up last.
        /// </summary>
        public override void CleaningUp()
        {
            MyReminder.Clear();
            MyCalcFld.Clear();
            MyCount.Clear();
            MyUniqueSuiting.Clear();
            MyLockSys_Cache.Clear();
            m_Address_Cache.Clear();
            MyStu.Clear();
            base.CleaningUp();
        }

        /// <summary>
        /// Runs before closing: the cache save is attempted first and any exception it throws is
        /// swallowed, so matrix saving and the system and user record updates still run.
        /// </summary>
        public override void CloseStep_Pre()
        {
            try
            {
                MyLockSys_Cache.SaveChangedValues();
            }
            catch { }

            // Matrices are saved after the cache values and before the two record updates.
            Matrix_Save_All();

            // p_Rec_User may have been replaced in OnEvent_Upd, so the latest user instance is the
            // one written.
            p_Rec_System.UpdateRec();
            p_Rec_User.UpdateRec();
        }
        #endregion

        #region >Load Suiting Rec<
        public MyRecMain_Suiting LoadRec_Suiting_Top_ByLockSys(MyTblMain Tbl, int LockSysID)
        {
            if (LockSysID == 0)
                return null;

            string sql = MyDbB.SqlFormat("SELECT TOP 1 {0}.* FROM {0} WHERE ({1} & @0 = @0) AND {2} = @1", TblID_Main.Suiting, FldID_Main.Suiting_Type, FldID_Main.Suiting_FK_LockSys_ID);

            return (MyRecMain_Suiting)ExecuteReader_Rec(Tbl, sql, null
                                         , new MyVistaParam("@0", Tbl == MyTblMain.p_KeySuiting ? (int)SuitingType.Key : (int)SuitingType.Cyl)
                                         , new MyVistaParam("@1", LockSysID));
        }

        /// <summary>
        /// Lock system 0 short-circuits to an empty list without a query; otherwise the same side
        /// filter as above returns every matching suiting of that lock system.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_Suiting_ByLockSys(MyTblMain Tbl, int LockSysID, IMyWorker Worker)
        {
            if (LockSysID == 0)
                return new MyList<MyGridRowBase>();

            string sql = MyDbB.SqlFormat("SELECT * FROM {0} WHERE ({1} & @0 = @0) AND {2} = @1", TblID_Main.Suiting, FldID_Main.Suiting_Type, FldID_Main.Suiting_FK_LockSys_ID);

            return ExecuteReader_RecList(Tbl, sql, Worker
                                         , new MyVistaParam("@0", Tbl == MyTblMain.p_KeySuiting ? (int)SuitingType.Key : (int)SuitingType.Cyl)
                                         , new MyVistaParam("@1", LockSysID));
        }

        /// <summary>
        /// Overload without a progress or cancellation worker.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_Suiting_ByLockSys(MyTblMain Tbl, int LockSysID)
        {
            return LoadList_Suiting_ByLockSys(Tbl, LockSysID, null);
        }

        /// <summary>
        /// Loads every suiting of the lock system regardless of side through an equality query on
        /// the lock system foreign key; 0 gives an empty list.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_Suiting_ByLockSys(int LockSysID, IMyWorker Worker)
        {
            if (LockSysID == 0)
                return new MyList<MyGridRowBase>();

            return LoadList_Equal(MyTblMain.p_Suiting, FldID_Main.Suiting_FK_LockSys_ID, LockSysID, Worker);
        }

        public MyList<MyGridRowBase> LoadList_Suiting_ByLockSys(int LockSysID)
        {
            return LoadList_Suiting_ByLockSys(LockSysID, null);
        }

        /// <summary>
        /// All suitings of one side across every lock system; the side bit is chosen the same way
        /// as in the lock-system queries.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_Suiting_ByTbl(MyTblMain Tbl, IMyWorker Worker)
        {
            string sql = MyDbB.SqlFormat("SELECT * FROM {0} WHERE ({1} & @0 = @0)", TblID_Main.Suiting, FldID_Main.Suiting_Type);

            return ExecuteReader_RecList(Tbl, sql, Worker
                                         , new MyVistaParam("@0", Tbl == MyTblMain.p_KeySuiting ? (int)SuitingType.Key : (int)SuitingType.Cyl));
        }

        /// <summary>
        /// True when at least one suiting of the lock system has ProtectType Protected; only
        /// existence matters and the loaded record is discarded. There is no early return for ID 0
        /// here.
        /// </summary>
        public bool HasRec_Suiting_Protected_ByLockSys(int LockSysID, IMyWorker Worker)
        {
            string sql = MyDbB.SqlFormat("SELECT TOP 1 {0}.* FROM {0} WHERE {1} = @0 AND {2} = @1", TblID_Main.Suiting, FldID_Main.Suiting_FK_LockSys_ID, FldID_Main.Suiting_ProtectType);

            return ExecuteReader_Rec(MyTblMain.p_Suiting, sql, Worker
                                         , new MyVistaParam("@0", LockSysID)
                                         , new MyVistaParam("@1", (int)ProtectType.Protected)) != null;
        }

        /// <summary>
        /// Splits the suitings of the other side into those crossed with Suiting (Con) and those
        /// not crossed (NotCon). Both lists start empty and stay empty for a null Suiting or when
        /// no matrix loads for its lock system.
        /// </summary>
        public void LoadList_Suiting_BySuiting(MyRecMain_Suiting Suiting, MyTblMain TblOther, IMyWorker Worker, out MyList<MyGridRowBase> Con, out MyList<MyGridRowBase> NotCon)
        {
            Con = new MyList<MyGridRowBase>();
            NotCon = new MyList<MyGridRowBase>();

            if (Suiting != null)
            {
                // ... load matrix
                MyRecMain_LockSys locksys = Suiting.GetForeignRec_LockSys();
                // Matrix_Load takes the lock system ID and may return null, which leaves both
                // lists empty.
                MyLockSysMatrix matrix = Matrix_Load(locksys.p_ID);

                // Candidates are the cached rows of TblOther's table for this lock system record,
                // not the result of a query.
                if (matrix != null)
                {
                    // ... load from cache
                    foreach (MyRecMain_Suiting other in MyLockSys_Cache.GetList(locksys, TblOther.p_TblID))
                    {
                        MyRecMain_Suiting rec_cyl;
                        MyRecMain_Suiting rec_key;

                        // The switch fixes which of the pair goes into which argument position of
                        // GetCrossInfo and Cross_IsSet; any TblOther other than the two suiting
                        // tables throws.
                        switch (TblOther.p_TblID)
                        {
                            case TblID_Main.CylSuiting:
                                rec_cyl = Suiting;
                                rec_key = other;
                                break;
                            case TblID_Main.KeySuiting:
                                rec_cyl = other;
                                rec_key = Suiting;
                                break;
                            default:
                                throw new Exception();
                        }

                        bool isSet;
                        // For Closing and Opening planning, per-pair cross information from MyStu
                        // takes precedence: a non-null result decides alone (set only if valid and
                        // set), and the matrix is consulted only when it returns null. Other
                        // planning types use the matrix alone.
                        switch (locksys.p_PlanningType)
                        {
                            case StuPlanningType.Closing:
                            case StuPlanningType.Opening:
                                MxCrossInfo crInfo = MyStu.GetCrossInfo(RecFlag.None, null, null, rec_key, rec_cyl);
                                if (crInfo != null)
                                    isSet = crInfo.p_IsValid && crInfo.p_IsSet;
                                else
                                    isSet = matrix.Cross_IsSet(rec_key, rec_cyl);

                                break;
                            default:
                                isSet = matrix.Cross_IsSet(rec_key, rec_cyl);
                                break;
                        }

                        // Every candidate lands in exactly one of the two lists.
                        if (isSet)
                            Con.Add(other);
                        else
                            NotCon.Add(other);
                    }
                }
            }
        }
        #endregion

        #region >Load Suiting List<
        /// <summary>
        /// Collects suitings whose matrix crosses can be copied, in Item1 (ffrom) and Item2 (fto).
        /// The tuple wraps the two lists created first, so every early return, including
        /// cancellation mid-loop, hands back whatever was added so far. Worker is read directly in
        /// the loop and must be non-null.
        /// </summary>
        public Tuple<MyList<MyGridRowBase>, MyList<MyGridRowBase>> LoadList_Suiting_ForCopyCrosses(MyRecMain_Suiting Suiting, MyTblMain Tbl, IMyWorker Worker)
        {
            MyList<MyGridRowBase> ffrom = new MyList<MyGridRowBase>(); MyList<MyGridRowBase> fto = new MyList<MyGridRowBase>();
            Tuple<MyList<MyGridRowBase>, MyList<MyGridRowBase>> result = Tuple.Create(ffrom, fto);

            if (Suiting == null)
                return result;

            // A missing lock system record, matrix or cache entry each shows a debug message and
            // returns the empty tuple.
            MyRecMain_LockSys locksys = Suiting.GetForeignRec_LockSys();
            if (locksys == null)
            {
                MyEnvironment.ShowDebugMsgBox();
                return result;
            }

            // OtherTbl is the opposite suiting table of Tbl, used as the candidate source for
            // ordinary suitings.
            MyTblMain OtherTbl = MyTblMain.KeyOrCylSuitingToOther(Tbl.p_TblID);
            MyLockSysMatrix matrix = Matrix_Load(locksys.p_ID);
            if (matrix == null)
            {
                MyEnvironment.ShowDebugMsgBox();
                return result;
            }

            MyLockSys_CacheItem locksys_item;
            if (!MyLockSys_Cache.TryGet(locksys, out locksys_item))
            {
                MyEnvironment.ShowDebugMsgBox();
                return result;
            }

            // An E suiting (p_IsE) is compared against every suiting of the lock system; any other
            // suiting only against the opposite side.
            IEnumerable<MyGridRowBase> list = locksys_item.GetList(Suiting.p_IsE ? TblID_Main.Suiting : OtherTbl.p_TblID);
            foreach (MyRecMain_Suiting other in list)
            {
                if (Worker.p_IsCancellationPending)
                    return result;

                // A break inside this switch only leaves the switch, so the loop goes on to the
                // next candidate without adding the current one.
                switch (locksys.p_PlanningType)
                {
                    case StuPlanningType.Closing:
                    case StuPlanningType.Opening:
                        // For Closing and Opening planning, protected candidates and any pair
                        // involving an E suiting are skipped.
                        if (other.p_ProtectType == ProtectType.Protected)
                            break;
                        if (Suiting.p_IsE || other.p_IsE)
                            break;

                        switch (Tbl.p_TblID)
                        {
                            case TblID_Main.CylSuiting:
                                // Pairs for which MyStu returns cross information are excluded, so
                                // only crosses held purely in the matrix are offered; a set cross
                                // goes to ffrom when Tbl is the cylinder-suiting table and to fto
                                // when it is the key-suiting table.
                                if (MyStu.GetCrossInfo(RecFlag.None, null, null, Suiting, other) != null)
                                    break;
                                if (!matrix.Cross_IsSet(Suiting, other))
                                    break;
                                ffrom.Add(other);
                                break;
                            case TblID_Main.KeySuiting:
                                if (MyStu.GetCrossInfo(RecFlag.None, null, null, other, Suiting) != null)
                                    break;
                                if (!matrix.Cross_IsSet(other, Suiting))
                                    break;
                                fto.Add(other);
                                break;
                            default:
                                MyEnvironment.ShowDebugMsgBox();
                                break;
                        }
                        break;
                    default:
                        // Other planning types skip only the suiting itself, which is among the
                        // candidates when an E suiting reads all suitings.
                        if (Suiting.p_ID == other.p_ID)
                            break;

                        switch (Tbl.p_TblID)
                        {
                            case TblID_Main.CylSuiting:
                                // For an E cylinder suiting both directions are checked: a
                                // key-suiting candidate crossed as (Suiting, other) goes to ffrom,
                                // and a cylinder-suiting candidate crossed as (other, Suiting)
                                // goes to fto; a candidate that is both key and cylinder suiting
                                // can land in both lists.
                                if (Suiting.p_IsE)
                                {
                                    if (other.p_IsKeySuiting && matrix.Cross_IsSet(Suiting, other))
                                        ffrom.Add(other);
                                    if (!other.p_IsCylSuiting || !matrix.Cross_IsSet(other, Suiting))
                                        break;
                                    fto.Add(other);
                                }
                                else
                                {
                                    // A plain cylinder suiting compares only against opposite-side
                                    // candidates, adding crossed ones to ffrom.
                                    if (!matrix.Cross_IsSet(Suiting, other))
                                        break;
                                    ffrom.Add(other);
                                }
                                break;
                            case TblID_Main.KeySuiting:
                                // Key side mirrors the cylinder case with argument order and
                                // target lists swapped: cylinder-suiting candidates crossed as
                                // (other, Suiting) go to fto, key-suiting candidates crossed as
                                // (Suiting, other) to ffrom.
                                if (Suiting.p_IsE)
                                {
                                    if (other.p_IsCylSuiting && matrix.Cross_IsSet(other, Suiting))
                                        fto.Add(other);
                                    if (!other.p_IsKeySuiting || !matrix.Cross_IsSet(Suiting, other))
                                        break;
                                    ffrom.Add(other);
                                }
                                else
                                {
                                    // A plain key suiting adds crossed opposite-side candidates to
                                    // fto.
                                    if (!matrix.Cross_IsSet(other, Suiting))
                                        break;
                                    fto.Add(other);
                                }
                                break;
                            default:
                                MyEnvironment.ShowDebugMsgBox();
                                break;
                        }
                        break;
                }
            }

            return result;
        }
        #endregion

        #region >KeyOrCyl<
        #region >Suiting< 
        /// <summary>
        /// Fills Con with the current suiting and NotCon with the other suitings of the same side
        /// in the lock system. Load_One is tested before Load_Two, so if both are set Load_One wins
        /// and NotCon stays empty.
        /// </summary>
        void _LoadList_Suiting_ByKeyOrCyl(LoadRecFlag Flag, int LockSysID, int SuitingID,  MyTblMain TblSuiting, SuitingType Type, IMyWorker Worker, out MyList<MyGridRowBase> Con, out MyList<MyGridRowBase> NotCon)
        {
            Con = new MyList<MyGridRowBase>();
            NotCon = new MyList<MyGridRowBase>();

            // With no suiting assigned, Con stays empty; under Load_Two NotCon gets every suiting
            // of that side in the lock system.
            if (SuitingID == 0)
            {
                // No Id is set, show instead all rows (without those connected from LoadRecFlag.Load_Two)
                if (IsFlagSet(Flag, LoadRecFlag.Load_One))
                    return;
                else
                    if (IsFlagSet(Flag, LoadRecFlag.Load_Two))
                    NotCon = LoadList_Suiting_ByLockSys(TblSuiting, LockSysID, Worker);
                else
                    MyEnvironment.ShowDebugMsgBox("Should not happen");
            }
            else
            {
                // Con holds at most the one suiting with this primary ID, read from the general
                // suiting table.
                Con = LoadList_ByPrimaryId(MyTblMain.p_Suiting, SuitingID, Worker);

                // Under Load_Two, NotCon holds suitings of the same lock system, except this ID,
                // whose type has every bit of Type set; for lock system 4, suiting 17 and Type Key
                // that is the key suitings of lock system 4 other than 17.
                if (IsFlagSet(Flag, LoadRecFlag.Load_One))
                    return;
                else
                    if (IsFlagSet(Flag, LoadRecFlag.Load_Two))
                    NotCon = ExecuteReader_RecList(MyTblMain.p_Suiting, MyDbB.SqlFormat("SELECT * FROM {0} WHERE {0}.{1} = @0 AND {0}.{2} <> @1 AND ({0}.{3} & @2 = @2)", TblSuiting, FldID_Main.Suiting_FK_LockSys_ID, FldID_Main.Suiting_ID, FldID_Main.Suiting_Type), Worker
                                                                     , new MyVistaParam("@0", LockSysID)
                                                                     , new MyVistaParam("@1", SuitingID)
                                                                     , new MyVistaParam("@2", (int)Type));
                else
                    MyEnvironment.ShowDebugMsgBox("Should not happen");
            }
        }

        /// <summary>
        /// Entry point for a key or cylinder master: returns empty lists for records that are not
        /// keys or cylinders, unsaved records (ID 0), records without a lock system, or types
        /// without mechanics. A key uses its single suiting on the key side.
        /// </summary>
        public void LoadList_Suiting_ByKeyOrCyl(MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec, LoadRecFlag Flag, IMyWorker Worker, out MyList<MyGridRowBase> Con, out MyList<MyGridRowBase> NotCon)
        {
            IMyRecMain_KeyOrCyl KeyOrCyl = Rec as IMyRecMain_KeyOrCyl;

            Con = new MyList<MyGridRowBase>();
            NotCon = new MyList<MyGridRowBase>();

            if (KeyOrCyl == null || KeyOrCyl.p_ID == 0 || KeyOrCyl.p_LockSysID == 0)
                return;

            var typeInfo = KeyOrCyl.GetTypeInfo();
            if (!typeInfo.m_HasMech)
                return;

            if (KeyOrCyl.p_IsKey)
                _LoadList_Suiting_ByKeyOrCyl(Flag, KeyOrCyl.p_LockSysID, KeyOrCyl.p_SuitingA_ID, MyTblMain.p_KeySuiting, SuitingType.Key, Worker, out Con, out NotCon);
            else
            {
                // For cylinders Load_SideA is tested first, so a flag with both sides loads side A
                // only; side B is loaded only when Load_SideA is absent and the type has a side B.
                if (IsFlagSet(Flag, LoadRecFlag.Load_SideA))
                    _LoadList_Suiting_ByKeyOrCyl(Flag, KeyOrCyl.p_LockSysID, KeyOrCyl.p_SuitingA_ID, MyTblMain.p_CylSuiting, SuitingType.Cyl, Worker, out Con, out NotCon);
                else
                    if (IsFlagSet(Flag, LoadRecFlag.Load_SideB))
                {
                    if (!typeInfo.m_HasSideB)
                        return;

                    _LoadList_Suiting_ByKeyOrCyl(Flag, KeyOrCyl.p_LockSysID, KeyOrCyl.p_SuitingB_ID, MyTblMain.p_CylSuiting, SuitingType.Cyl, Worker, out Con, out NotCon);
                }
                else
                    MyEnvironment.ShowDebugMsgBox("Should not happen");
            }
        }

        /// <summary>
        /// Finds a lock system for an order in three steps: the order's own lock system, then one
        /// key of the order that has a lock system, then one cylinder; null when none of them
        /// yields one.
        /// </summary>
        public MyRecMain_LockSys LoadRec_LockSys_ByOrder(MyRecMain_Order order, IMyWorker worker)
        {
            MyRecMain_LockSys locksys = order.GetForeignRec_LockSys();
            if (locksys != null)
                return locksys;

            // LoadRec_Key_WithLockSys_ByOrder only returns keys whose lock system foreign key is
            // not NULL, so a found key normally leads to a lock system.
            MyRecMain_Key key = DbM_Cluster.M.LoadRec_Key_WithLockSys_ByOrder(order, worker);
            if (key != null)
            {
                locksys = key.GetForeignRec_LockSys();
                if (locksys != null)
                    return locksys;
            }

            MyRecMain_Cyl cyl = DbM_Cluster.M.LoadRec_Cyl_WithLockSys_ByOrder(order, worker);
            if (cyl != null)
            {
                locksys = cyl.GetForeignRec_LockSys();
                if (locksys != null)
                    return locksys;
            }

            return null;
        }

        /// <summary>
        /// Loads the suiting records referenced by a list of keys or cylinders. The foreign key
        /// fields are chosen per table: the key's suiting field, or the cylinder's side A and/or
        /// side B fields by flag; a cylinder table with neither flag passes an empty field list.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_Suiting_ByKeyOrCyl(MyTblMain tbl, MyList<MyGridRowBase> list, LoadRecFlag Flag, IMyWorker Worker)
        {
            using (MyList<MyDbMaster<TblID_Main, FldID_Main>.MyFldB> flist = new MyList<MyDbMaster<TblID_Main, FldID_Main>.MyFldB>())
            {
                switch (tbl.p_TblID)
                {
                    case TblID_Main.Key:
                        flist.Add(MyRecMain_Key.Fld_Suiting_ID);
                        break;
                    case TblID_Main.Cyl:
                        if (IsFlagSet(Flag, LoadRecFlag.Load_SideA))
                            flist.Add(MyRecMain_Cyl.Fld_SuitingA_ID);
                        if (IsFlagSet(Flag, LoadRecFlag.Load_SideB))
                            flist.Add(MyRecMain_Cyl.Fld_SuitingB_ID);
                        break;
                    // Any table other than key or cylinder shows a debug message and returns an
                    // empty list.
                    default:
                        MyEnvironment.ShowDebugMsgBox();
                        return new MyList<MyGridRowBase>();
                }

                return LoadList_Foreign_ByBaseList(tbl, list, flist, MyTblMain.p_Suiting, Worker);
            }
        }

        /// <summary>
        /// Returns the primary IDs of keys or cylinders whose given suiting field holds any ID in
        /// hash_suiting_id; IdListToken marks where the ID list goes in the IN clause, and
        /// ExecuteReader_Hash_ById receives the hash together with the statement.
        /// </summary>
        public MyHashSet<int> LoadHash_Expanded_KeyOrCylID_BySuitingID(MyDbMaster<TblID_Main, FldID_Main>.MyTblB tbl_key_or_cyl, MyHashSet<int> hash_suiting_id, MyDbMaster<TblID_Main, FldID_Main>.MyFldB fld_suiting_id, IMyWorker Worker)
        {
            string sql = MyDbB.SqlFormat("SELECT {0}.{1} FROM {0} WHERE {0}.{2} IN({3})", tbl_key_or_cyl, tbl_key_or_cyl.p_PrimaryKey, fld_suiting_id, IdListToken);

            return ExecuteReader_Hash_ById(hash_suiting_id, sql, Worker);
        }

        #region >KeyOrCylOrOrder<
        /// <summary>
        /// The || short-circuits, so the cylinder query runs only when the lock system has no key.
        /// </summary>
        public bool HasAny_KeyOrCyl_ByLockSys(MyRecMain_LockSys locksys)
        {
            return HasAny_Key_ByLockSys(locksys) || HasAny_Cyl_ByLockSys(locksys);
        }

        /// <summary>
        /// Connected selects rows whose lock system foreign key equals LockSysID; not connected
        /// selects rows with a NULL lock system key, and LockSysID is then not used. Only order,
        /// cylinder and key tables are served; others get an empty list.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_KeyOrCylOrOrder_ByLockSys(MyTblMain Tbl, int LockSysID, bool Connected, IMyWorker Worker)
        {
            MyDbMaster<TblID_Main, FldID_Main>.MyFldB fld = Tbl.GetForeignFld(MyTblMain.p_LockSys);

            switch (Tbl.p_TblID)
            {
                case TblID_Main.Order:
                case TblID_Main.Cyl:
                case TblID_Main.Key:
                    if (Connected)
                        return LoadList_Equal(Tbl, fld, LockSysID, Worker);
                    else
                        return LoadList_IsNull(Tbl, fld, Worker);
            }

            return new MyList<MyGridRowBase>();
        }

        /// <summary>
        /// Existence check: true when any key of the order is protected.
        /// </summary>
        public bool HasRec_Key_Protected_ByOrder(int orderID, IMyWorker Worker)
        {
            string sql = MyDbB.SqlFormat("SELECT TOP 1 {0}.* FROM {0} WHERE {1} = @0 AND {2} = @1", TblID_Main.Key, FldID_Main.Key_FK_Order_ID, FldID_Main.Key_ProtectType);

            return ExecuteReader_Rec(MyTblMain.p_Key, sql, Worker
                                         , new MyVistaParam("@0", orderID)
                                         , new MyVistaParam("@1", (int)ProtectType.Protected)) != null;
        }

        /// <summary>
        /// Cylinder counterpart of the order check above.
        /// </summary>
        public bool HasRec_Cyl_Protected_ByOrder(int orderID, IMyWorker Worker)
        {
            string sql = MyDbB.SqlFormat("SELECT TOP 1 {0}.* FROM {0} WHERE {1} = @0 AND {2} = @1", TblID_Main.Cyl, FldID_Main.Cyl_FK_Order_ID, FldID_Main.Cyl_ProtectType);

            return ExecuteReader_Rec(MyTblMain.p_Cyl, sql, Worker
                                         , new MyVistaParam("@0", orderID)
                                         , new MyVistaParam("@1", (int)ProtectType.Protected)) != null;
        }

        /// <summary>
        /// Checks the order's lock system record itself; IsProtected_Rec returns false for a null
        /// record.
        /// </summary>
        public bool HasRec_LockSys_Protected_ByOrder(MyRecMain_Order order, IMyWorker Worker)
        {
            return IsProtected_Rec(order.GetForeignRec_LockSys());
        }
        #endregion

        /// <summary>
        /// Decides which suiting sides of a key or cylinder take part in matrix lookups. False,
        /// with both outputs false, for a null row, lock system 0, missing type info or a type
        /// without mechanics. Keys use side A whenever a suiting is set, ignoring the flags;
        /// cylinders need the matching flag and suiting ID, and side B also needs m_HasSideB. A
        /// cylinder with SuitingA 5, SuitingB 0 and flags SideA|SideB gives a true, b false, result
        /// true.
        /// </summary>
        private bool _Check(IMyRecMain_KeyOrCyl key_or_cyl, LoadRecFlag flag, out bool a, out bool b)
        {
            a = b = false;
            if ((key_or_cyl == null) || (key_or_cyl.p_LockSysID == 0))
                return false;

            var type = key_or_cyl.GetTypeInfo();
            if ((type == null) || !type.m_HasMech)
                return false;

            if (key_or_cyl.p_IsKey)
            {
                a = (key_or_cyl.p_SuitingA_ID != 0);
                b = false;
            }
            else
            {
                a = (IsFlagSet(flag, LoadRecFlag.Load_SideA) && (key_or_cyl.p_SuitingA_ID != 0));
                b = (IsFlagSet(flag, LoadRecFlag.Load_SideB) && (key_or_cyl.p_SuitingB_ID != 0) && type.m_HasSideB);
            }

            return (a || b);
        }

        /// <summary>
        /// Groups the usable rows by their lock system record, storing one (row, suiting) tuple per
        /// enabled side, so a cylinder with both sides contributes two tuples. Rows failing _Check
        /// are dropped. Grouping relies on the equality of the records returned by
        /// GetForeignRec_LockSys.
        /// </summary>
        private MyDictionary<MyRecMain_LockSys, MyList<Tuple<IMyRecMain_KeyOrCyl, MyRecMain_Suiting>>> _Populate_dict(IEnumerable<MyGridRowBase> key_or_cyl_enum, LoadRecFlag flag)
        {
            MyDictionary<MyRecMain_LockSys, MyList<Tuple<IMyRecMain_KeyOrCyl, MyRecMain_Suiting>>> result = new MyDictionary<MyRecMain_LockSys, MyList<Tuple<IMyRecMain_KeyOrCyl, MyRecMain_Suiting>>>();

            foreach (IMyRecMain_KeyOrCyl row in key_or_cyl_enum)
            {
                bool sideA, sideB;
                if (_Check(row, flag, out sideA, out sideB))
                {
                    MyRecMain_LockSys locksys = row.GetForeignRec_LockSys();

                    MyList<Tuple<IMyRecMain_KeyOrCyl, MyRecMain_Suiting>> list;
                    if (!result.TryGetValue(locksys, out list))
                    {
                        list = new MyList<Tuple<IMyRecMain_KeyOrCyl, MyRecMain_Suiting>>();
                        result.Add(locksys, list);
                    }

                    if (sideA)
                        list.Add(Tuple.Create(row, row.GetForeignRec_Suiting(RecFlag.SideA)));

                    if (sideB)
                        list.Add(Tuple.Create(row, row.GetForeignRec_Suiting(RecFlag.SideB)));
                }
            }

            return result;
        }

        /// <summary>
        /// Keeps only rows for which _Check finds at least one side; the side outputs are
        /// discarded.
        /// </summary>
        private MyList<IMyRecMain_KeyOrCyl> _Populate_list(IEnumerable<MyGridRowBase> key_or_cyl_enum, LoadRecFlag flag)
        {
            MyList<IMyRecMain_KeyOrCyl> result = new MyList<IMyRecMain_KeyOrCyl>();

            foreach (IMyRecMain_KeyOrCyl key_or_cyl in key_or_cyl_enum)
            {
                bool sideA, sideB;
                if (_Check(key_or_cyl, flag, out sideA, out sideB))
                    result.Add(key_or_cyl);
            }

            return result;
        }

        /// <summary>
        /// Finds rows of the opposite table (keys for cylinder masters, cylinders for key masters)
        /// connected to the masters, one lock system at a time. Hash_Other is shared with the
        /// caller and receives every added ID, so a row reached through several suitings or lock
        /// systems is added once and the caller can tell which rows were connected. Lock systems
        /// without a matrix are skipped.
        /// </summary>
        private MyList<MyGridRowBase> _LoadList_KeyOrCyl_ByCylOrKey(MyTblMain Tbl_Master, IEnumerable<MyGridRowBase> Enum_Master, LoadRecFlag flag, IMyWorker Worker, MyHashSet<int> Hash_Other)
        {
            MyList<MyGridRowBase> list = new MyList<MyGridRowBase>();

            MyTblMain Tbl_Other;
            MyTblMain Tbl_OtherSuiting;
            switch (Tbl_Master.p_TblID)
            {
                case TblID_Main.Cyl:
                    Tbl_Other = MyTblMain.p_Key;
                    Tbl_OtherSuiting = MyTblMain.p_KeySuiting;
                    break;
                case TblID_Main.Key:
                    Tbl_Other = MyTblMain.p_Cyl;
                    Tbl_OtherSuiting = MyTblMain.p_CylSuiting;
                    break;
                default:
                    // Only the cylinder and key tables are valid master tables.
                    throw new Exception();
            }

            using (MyDictionary<MyRecMain_LockSys, MyList<Tuple<IMyRecMain_KeyOrCyl, MyRecMain_Suiting>>> topdict = _Populate_dict(Enum_Master, flag))
            {
                foreach (KeyValuePair<MyRecMain_LockSys, MyList<Tuple<IMyRecMain_KeyOrCyl, MyRecMain_Suiting>>> item in topdict)
                {
                    MyLockSysMatrix matrix = Matrix_Load(item.Key.p_ID);
                    if (matrix == null)
                        continue;

                    // Although default comes first, the Closing and Opening labels still match
                    // their values; every other planning type takes the suiting-based path.
                    switch (item.Key.p_PlanningType)
                    {
                        default:
                            {
                                // Load list of connected SuitingIDs
                                using (MyList<MyGridRowBase> other_suiting_list = LoadList_Suiting_ByLockSys(Tbl_OtherSuiting, item.Key.p_ID, Worker))
                                {
                                    // Default path: collects in suiting_id the IDs of
                                    // opposite-side suitings of the lock system that are crossed
                                    // with any master suiting, then loads the opposite rows
                                    // referencing those IDs.
                                    using (MyHashSet<int> suiting_id = new MyHashSet<int>())
                                    {
                                        // For each key/cyl do find key/cyl.SideA.Suiting/.Key.Suiting and go through all SuitingIDs.
                                        // If connected, then add key/cyl
                                        foreach (Tuple<IMyRecMain_KeyOrCyl, MyRecMain_Suiting> x in item.Value)
                                        {
                                            // Find any suiting that is connected
                                            foreach (MyRecMain_Suiting y in other_suiting_list)
                                            {
                                                MyRecMain_Suiting cyl, key;
                                                // The master's suiting becomes cyl for cylinder
                                                // masters and key for key masters, so Cross_IsSet
                                                // always receives (cyl, key) in the same order.
                                                switch (Tbl_Master.p_TblID)
                                                {
                                                    case TblID_Main.Cyl:
                                                        cyl = x.Item2;
                                                        key = y;
                                                        break;
                                                    case TblID_Main.Key:
                                                        cyl = y;
                                                        key = x.Item2;
                                                        break;
                                                    default:
                                                        throw new Exception();
                                                }

                                                // TryAdd ignores repeated IDs, so a suiting crossed
                                                // with several master suitings is stored once.
                                                if (matrix.Cross_IsSet(cyl, key))
                                                    suiting_id.TryAdd(y.p_ID);
                                            }
                                        }

                                        // Load all keys/cyls that have any of the suitingIDs
                                        using (MyList<IMyRecMain_KeyOrCyl> temp_list = _Populate_list(LoadList_ByForeignId(Tbl_Other, Tbl_OtherSuiting, suiting_id, Worker), flag))
                                        {
                                            // Rows referencing a collected suiting still have to
                                            // pass _Check with the caller's flags before they are
                                            // added.
                                            foreach (IMyRecMain_KeyOrCyl item2 in temp_list)
                                            {
                                                // TryAdd returns true only for an ID not yet in
                                                // Hash_Other, so duplicates across suitings and lock
                                                // systems are skipped.
                                                if (Hash_Other.TryAdd(item2.p_ID))
                                                    list.Add((MyGridRowBase)item2);
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        // Closing and Opening: every connected opposite row of the lock system is
                        // tested pairwise against each master tuple, since MyStu.GetCrossInfo
                        // takes the key and cylinder rows as well as their suitings.
                        case StuPlanningType.Closing:
                        case StuPlanningType.Opening:
                            {
                                // Load all cyls or keys of locksys
                                using (MyList<MyGridRowBase> list_other = LoadList_KeyOrCylOrOrder_ByLockSys(Tbl_Other, item.Key.p_ID, true, Worker))
                                {
                                    foreach (Tuple<IMyRecMain_KeyOrCyl, MyRecMain_Suiting> x in item.Value)
                                    {
                                        foreach (MyGridRowBase y in list_other)
                                        {
                                            bool sideA, sideB;
                                            // The side outputs come from the opposite row y, not
                                            // from the master: for a key y only side A can be
                                            // true, for a cylinder y the flags and its side B
                                            // support decide.
                                            if (!_Check(y as IMyRecMain_KeyOrCyl, flag, out sideA, out sideB))
                                                continue;

                                            MyRecMain_Key key;
                                            MyRecMain_Cyl cyl;
                                            MyRecMain_Suiting key_suiting;
                                            // For a cylinder master the key's suiting is read from
                                            // the key row itself; for a key master it comes from
                                            // the tuple.
                                            switch (Tbl_Master.p_TblID)
                                            {
                                                case TblID_Main.Cyl:
                                                    cyl = (MyRecMain_Cyl)x.Item1;
                                                    key = (MyRecMain_Key)y;
                                                    key_suiting = key.GetForeignRec_Suiting(RecFlag.SideA);
                                                    break;
                                                case TblID_Main.Key:
                                                    cyl = (MyRecMain_Cyl)y;
                                                    key = (MyRecMain_Key)x.Item1;
                                                    key_suiting = x.Item2;
                                                    break;
                                                default:
                                                    throw new Exception();
                                            }

                                            // Side A is tested first and side B only when side A
                                            // found no connection, so one connected side is
                                            // enough.
                                            bool isSet = false;

                                            if (sideA)
                                            {
                                                MyRecMain_Suiting cyl_suiting;
                                                // With a cylinder master the tuple's suiting serves
                                                // as cylinder suiting for either side; with a key
                                                // master the cylinder's own side A suiting is read.
                                                switch (Tbl_Master.p_TblID)
                                                {
                                                    case TblID_Main.Cyl:
                                                        cyl_suiting = x.Item2;
                                                        break;
                                                    case TblID_Main.Key:
                                                        cyl_suiting = cyl.GetForeignRec_Suiting(RecFlag.SideA);
                                                        break;
                                                    default:
                                                        throw new Exception();
                                                }

                                                // Non-null cross information decides alone (valid
                                                // and set); null falls back to the matrix. For
                                                // cylinder C with side-A suiting S1 and key K with
                                                // suiting S2 under Closing, a null
                                                // GetCrossInfo(SideA, C, K, S1, S2) makes the result
                                                // matrix.Cross_IsSet(S1, S2).
                                                MxCrossInfo crossInfo = MyStu.GetCrossInfo(RecFlag.SideA, cyl, key, cyl_suiting, key_suiting);
                                                if (crossInfo != null)
                                                    isSet = (crossInfo.p_IsValid && crossInfo.p_IsSet);
                                                else
                                                    isSet = matrix.Cross_IsSet(cyl_suiting, key_suiting);
                                            }

                                            if (sideB && !isSet)
                                            {
                                                MyRecMain_Suiting cyl_suiting;
                                                // Same selection for side B: a key master reads the
                                                // cylinder's side B suiting, a cylinder master still
                                                // uses the tuple's suiting.
                                                switch (Tbl_Master.p_TblID)
                                                {
                                                    case TblID_Main.Cyl:
                                                        cyl_suiting = x.Item2;
                                                        break;
                                                    case TblID_Main.Key:
                                                        cyl_suiting = cyl.GetForeignRec_Suiting(RecFlag.SideB);
                                                        break;
                                                    default:
                                                        throw new Exception();
                                                }

                                                MxCrossInfo crossInfo = MyStu.GetCrossInfo(RecFlag.SideB, cyl, key, cyl_suiting, key_suiting);
                                                if (crossInfo != null)
                                                    isSet = (crossInfo.p_IsValid && crossInfo.p_IsSet);
                                                else
                                                    isSet = matrix.Cross_IsSet(cyl_suiting, key_suiting);
                                            }

                                            // A connected row is added only the first time its ID
                                            // enters Hash_Other.
                                            if (isSet && Hash_Other.TryAdd(((IMyRecMain_KeyOrCyl)y).p_ID))
                                                list.Add(y);
                                        }
                                    }
                                }
                            }
                            break;
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Uses a fresh hash per call, so duplicates are removed only within this one result.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_KeyOrCyl_ByCylOrKey(MyTblMain Tbl_Master, IEnumerable<MyGridRowBase> Enum_Master, LoadRecFlag flag, IMyWorker Worker)
        {
            using (MyHashSet<int> Hash_Other = new MyHashSet<int>())
                return _LoadList_KeyOrCyl_ByCylOrKey(Tbl_Master, Enum_Master, flag, Worker, Hash_Other);
        }


        /// <summary>
        /// Single-master variant that also fills NotCon. Con holds the connected opposite rows;
        /// NotCon holds opposite rows of the same lock system that have mechanics and a suiting on
        /// the relevant side but were not connected. Lock system 0 returns two empty lists.
        /// </summary>
        public void LoadList_KeyOrCyl_ByCylOrKey(IMyRecMain_KeyOrCyl Master, LoadRecFlag flag, IMyWorker Worker, out MyList<MyGridRowBase> Con, out MyList<MyGridRowBase> NotCon)
        {
            NotCon = new MyList<MyGridRowBase>();

            if (Master.p_LockSysID == 0)
            {
                Con = new MyList<MyGridRowBase>();
                return;
            }

            using (MyHashSet<int> Hash_Other = new MyHashSet<int>())
            {
                // The helper fills Hash_Other with the connected IDs, which the NotCon filter
                // below relies on.
                Con = _LoadList_KeyOrCyl_ByCylOrKey((MyTblMain)Master.p_Tbl, new MyGridRowBase[] { (MyGridRowBase)Master }, flag, Worker, Hash_Other);

                // Candidate pool: connected rows of the opposite table in the master's lock
                // system.
                MyTblMain Other = Master.p_Tbl.p_TblID == TblID_Main.Key ? MyTblMain.p_Cyl : MyTblMain.p_Key;
                using (MyList<MyGridRowBase> List_Pool = LoadList_KeyOrCylOrOrder_ByLockSys(Other, Master.p_LockSysID, true, Worker))
                {
                    foreach (MyRecB item in List_Pool)
                    {
                        var rec = item as IMyRecMain_KeyOrCyl;
                        var typeInfo = rec.GetTypeInfo();

                        if (!typeInfo.m_HasMech)
                            continue;

                        // Keys without a side-A suiting are not candidates.
                        if (rec.p_IsKey)
                        {
                            if (rec.p_SuitingA_ID == 0)
                                continue;
                        }
                        else
                        {
                            // For cylinders Load_SideB takes priority: with it set the cylinder
                            // needs a side-B suiting and side-B support, without it a side-A
                            // suiting; with both side flags set only side B is checked here.
                            if (IsFlagSet(flag, LoadRecFlag.Load_SideB))
                            {
                                if (rec.p_SuitingB_ID == 0)
                                    continue;

                                if (!typeInfo.m_HasSideB)
                                    continue;
                            }
                            else
                                if (rec.p_SuitingA_ID == 0)
                                continue;
                        }

                        // Rows already connected through the helper are left out of NotCon.
                        if (!Hash_Other.Contains(item.p_ID))
                            NotCon.Add(item);
                    }
                }
            }
        }
        #endregion
        #region >Load Key<
        /// <summary>
        /// Rewrites the suiting foreign keys of every key or cylinder pointing to Suiting,
        /// replacing its ID with NewID, then writes just those fields back. The loads run without a
        /// worker. Tables other than key and cylinder show a debug message and change nothing.
        /// </summary>
        void _KeyOrCyl_SetSuitingID_BySuiting(MyRecMain_Suiting Suiting, int NewID, MyTblMain KeyOrCylTbl)
        {
            // ... get all connected keys/cyls
            MyFldMain[] Fld_SuitingID;
            MyList<MyGridRowBase> list;
            switch (KeyOrCylTbl.p_TblID)
            {
                case TblID_Main.Key:
                    list = LoadList_Key_BySuiting(Suiting, null);
                    Fld_SuitingID = new MyFldMain[1] { MyRecMain_Key.Fld_Suiting_ID };
                    break;
                case TblID_Main.Cyl:
                    // Cylinders are loaded when either side references the suiting, and both side
                    // fields are listed for the write.
                    list = LoadList_Cyl_BySuiting(Suiting, null);
                    Fld_SuitingID = new MyFldMain[2] { MyRecMain_Cyl.Fld_SuitingA_ID, MyRecMain_Cyl.Fld_SuitingB_ID };
                    break;
                default:
                    MyEnvironment.ShowDebugMsgBox("Should not happen");
                    return;
            }

            // Update their suiting pointers
            list.ForEach(delegate (MyGridRowBase r)
            {
                IMyRecMain_KeyOrCyl row = (IMyRecMain_KeyOrCyl)r;

                // Each field is compared separately, so a cylinder whose sides A and B both hold
                // the old ID gets both replaced, while a side with another ID stays as it is.
                foreach (var fid in Fld_SuitingID)
                {
                    if (row.GetSuitingID(fid) == Suiting.p_ID)
                        row.SetSuitingID(fid, NewID);
                }
            });

            // BlockUpdate_ById receives the whole loaded list and the field array, so only the
            // suiting fields are written.
            BlockUpdate_ById(list, Fld_SuitingID);
        }

        /// <summary>
        /// NewID 0 detaches every key or cylinder from the suiting.
        /// </summary>
        public void KeyOrCyl_RemoveAll_BySuiting(MyRecMain_Suiting Suiting, MyTblMain KeyOrCyl)
        {
            _KeyOrCyl_SetSuitingID_BySuiting(Suiting, 0, KeyOrCyl);
        }

        /// <summary>
        /// Moves every reference from Suiting to NewSuitingID.
        /// </summary>
        public void KeyOrCyl_SwapAll_BySuiting(MyRecMain_Suiting Suiting, int NewSuitingID, MyTblMain KeyOrCyl)
        {
            _KeyOrCyl_SetSuitingID_BySuiting(Suiting, NewSuitingID, KeyOrCyl);
        }
        #endregion

        #region >Key<
        /// <summary>
        /// First key whose lock system foreign key equals LockSysID, as LoadRec_Equal_First defines
        /// first.
        /// </summary>
        public MyRecMain_Key LoadRec_Key_Top_ByLockSys(int LockSysID)
        {
            return LoadRec_Equal_First<MyRecMain_Key>(MyRecMain_Key.Fld_LockSys_ID.p_FldID, LockSysID);
        }

        /// <summary>
        /// Existence test on the key table's lock system field.
        /// </summary>
        public bool HasAny_Key_ByLockSys(MyRecMain_LockSys locksys)
        {
            return HasRec_Equal(MyTblMain.p_Key, MyRecMain_Key.Fld_LockSys_ID.p_FldID, locksys.p_ID);
        }

        /// <summary>
        /// One key of the order that also has a lock system; TOP 1 without ORDER BY leaves which
        /// key unspecified, and the as cast yields null for no match.
        /// </summary>
        public MyRecMain_Key LoadRec_Key_WithLockSys_ByOrder(MyRecMain_Order Order, IMyWorker Worker)
        {
            string sql = MyDbB.SqlFormat("SELECT TOP 1 {0}.* FROM {0} WHERE {1} = @0 AND {2} IS NOT NULL", MyTblMain.p_Key, FldID_Main.Key_FK_Order_ID, FldID_Main.Key_FK_LockSys_ID);

            return ExecuteReader_Rec(MyTblMain.p_Key, sql, Worker
                                         , new MyVistaParam("@0", Order.p_ID)) as MyRecMain_Key;
        }

        /// <summary>
        /// Delegates to the shared lock-system loader with the key table.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_Key_ByLockSys(int LockSysID, bool Connected, IMyWorker Worker)
        {
            return LoadList_KeyOrCylOrOrder_ByLockSys(MyTblMain.p_Key, LockSysID, Connected, Worker);
        }

        /// <summary>
        /// Con holds keys referencing the suiting. Under Load_Two, NotCon holds keys in the
        /// suiting's lock system or in none, with no suiting, whose key type is in m_KeyType_Mech.
        /// Load_One wins over Load_Two; a null suiting gives two empty lists.
        /// </summary>
        public void LoadList_Key_BySuiting(MyRecMain_Suiting Suiting, LoadRecFlag Flag, IMyWorker Worker, out MyList<MyGridRowBase> Con, out MyList<MyGridRowBase> NotCon)
        {
            Con = new MyList<MyGridRowBase>();
            NotCon = new MyList<MyGridRowBase>();

            if (Suiting == null)
                return;

            Con = LoadList_Equal(MyTblMain.p_Key, MyRecMain_Key.Fld_Suiting_ID, Suiting.p_ID, Worker);

            if (IsFlagSet(Flag, LoadRecFlag.Load_One))
                return;
            else
                if (IsFlagSet(Flag, LoadRecFlag.Load_Two))
                NotCon = ExecuteReader_RecList(MyTblMain.p_Key, MyDbB.SqlFormat("SELECT {0}.* FROM {0} WHERE ({1} = @0 OR {1} IS NULL) AND ({2} IS NULL) AND ({3} IN({4}))", MyTblMain.p_Key, MyRecMain_Key.Fld_LockSys_ID, MyRecMain_Key.Fld_Suiting_ID, MyRecMain_Key.Fld_KeyType, m_KeyType_Mech), Worker
                                                                 , new MyVistaParam("@0", Suiting.p_LockSysID));
            else
                MyEnvironment.ShowDebugMsgBox("Should not happen");
        }

        /// <summary>
        /// Connected keys only; a null suiting gives an empty list.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_Key_BySuiting(MyRecMain_Suiting Suiting, IMyWorker Worker)
        {
            if (Suiting == null)
                return new MyList<MyGridRowBase>();

            return LoadList_Equal(MyTblMain.p_Key, MyRecMain_Key.Fld_Suiting_ID, Suiting.p_ID, Worker);
        }

        /// <summary>
        /// Keys whose suiting foreign key matches any record of the given key-suiting list.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_Key_BySuiting(IEnumerable<MyGridRowBase> Suitings, IMyWorker Worker)
        {
            return LoadList_ByForeignId(MyTblMain.p_Key, MyTblMain.p_KeySuiting, Suitings, Worker);
        }

        /// <summary>
        /// Con loads the order's keys. Otherwise keys without an order, limited to the order's lock
        /// system when it has one: an order with lock system 3 returns only unordered keys of lock
        /// system 3, an order with none returns every unordered key.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_Key_ByOrder(MyRecMain_Order Order, bool Con, IMyWorker Worker)
        {
            if (Con)
                return LoadList_Equal(MyTblMain.p_Key, MyRecMain_Key.Fld_Order_ID, Order.p_ID, Worker);
            else
            {
                if (Order.p_LockSysID == 0)
                    return LoadList_IsNull(MyTblMain.p_Key, MyRecMain_Key.Fld_Order_ID, Worker);
                else
                    return ExecuteReader_RecList(MyTblMain.p_Key, MyDbB.SqlFormat("SELECT * FROM {0} WHERE {1} IS NULL AND {2} = @0 ", MyTblMain.p_Key, FldID_Main.Key_FK_Order_ID, FldID_Main.Key_FK_LockSys_ID), Worker, new MyVistaParam("@0", Order.p_LockSysID));
            }
        }

        /// <summary>
        /// Keys of a building: its connected cylinders are loaded first, then keys crossed with
        /// either cylinder side.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_Key_ByBuild(MyRecMain_Build Build, IMyWorker Worker)
        {
            using (MyList<MyGridRowBase> cyllist = LoadList_Cyl_ByBuild(Build, true, Worker))
                return LoadList_KeyOrCyl_ByCylOrKey(MyTblMain.p_Cyl, cyllist, LoadRecFlag.Load_SideA | LoadRecFlag.Load_SideB, Worker);
        }

        /// <summary>
        /// Con with OnlyIssued loads the person's keys with status Key_Issued; Con alone loads all
        /// keys of the person. Not connected ignores PersonID and OnlyIssued and loads keys without
        /// a person whose status lies between MinKeyStatus and MaxKeyStatus, both ends included by
        /// BETWEEN.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_Key_ByPerson(int PersonID, bool OnlyIssued, bool Con, IMyWorker Worker)
        {
            if (Con)
            {
                if (OnlyIssued)
                    return ExecuteReader_RecList(MyTblMain.p_Key, MyDbB.SqlFormat("SELECT * FROM {0} WHERE (@0 = {1} AND @1 = {2})", TblID_Main.Key, FldID_Main.Key_FK_Person_ID, FldID_Main.Key_Status), Worker, new MyVistaParam("@0", PersonID), new MyVistaParam("@1", (int)Status.Key_Issued));
                else
                    return LoadList_Equal(MyTblMain.p_Key, MyRecMain_Key.Fld_Person_ID, PersonID, Worker);
            }
            else
                return ExecuteReader_RecList(MyTblMain.p_Key, MyDbB.SqlFormat("SELECT * FROM {0} WHERE ({1} IS NULL AND {2} BETWEEN @0 AND @1)", TblID_Main.Key, FldID_Main.Key_FK_Person_ID, FldID_Main.Key_Status), Worker, new MyVistaParam("@0", (int)MinMaxRange.MinKeyStatus), new MyVistaParam("@1", (int)MinMaxRange.MaxKeyStatus));
        }

        /// <summary>
        /// Shorthand for the person's issued, connected keys.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_Key_ByPerson_Issued(int PersonID, IMyWorker Worker)
        {
            return LoadList_Key_ByPerson(PersonID, true, true, Worker);
        }

        /// <summary>
        /// Cylinder master with key results through the shared key/cylinder loader.
        /// </summary>
        public void LoadList_Key_ByCyl(MyRecMain_Cyl Cyl, LoadRecFlag flag, IMyWorker Worker, out MyList<MyGridRowBase> Con, out MyList<MyGridRowBase> NotCon)
        {
            LoadList_KeyOrCyl_ByCylOrKey(Cyl, flag, Worker, out Con, out NotCon);
        }

        /// <summary>
        /// True when a protected key references the suiting.
        /// </summary>
        public bool HasRec_Key_Protected_BySuiting(int SuitingID, IMyWorker Worker)
        {
            string sql = MyDbB.SqlFormat("SELECT TOP 1 {0}.* FROM {0} WHERE {1} = @0 AND {2} = @1", TblID_Main.Key, FldID_Main.Key_FK_Suiting_ID, FldID_Main.Key_ProtectType);

            return ExecuteReader_Rec(MyTblMain.p_Key, sql, Worker
                                         , new MyVistaParam("@0", SuitingID)
                                         , new MyVistaParam("@1", (int)ProtectType.Protected)) != null;
        }

        /// <summary>
        /// True when any key of the lock system is protected.
        /// </summary>
        public bool HasRec_Key_Protected_ByLockSys(int LockSysID, IMyWorker Worker)
        {
            string sql = MyDbB.SqlFormat("SELECT TOP 1 {0}.* FROM {0} WHERE {1} = @0 AND {2} = @1", TblID_Main.Key, FldID_Main.Key_FK_LockSys_ID, FldID_Main.Key_ProtectType);

            return ExecuteReader_Rec(MyTblMain.p_Key, sql, Worker
                                         , new MyVistaParam("@0", LockSysID)
                                         , new MyVistaParam("@1", (int)ProtectType.Protected)) != null;
        }

        /// <summary>
        /// Keys of the lock system except Planned and Eradicated; rows with a NULL status also fail
        /// the != tests under SQL comparison rules.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_Key_ExcludeStatusPlaned_ByLockSys(int LockSysID, IMyWorker Worker)
        {
            return ExecuteReader_RecList(MyTblMain.p_Key, MyDbB.SqlFormat("SELECT * FROM {0} WHERE ({1} = @0 AND {2} != @1 AND {2} != @2)", TblID_Main.Key, FldID_Main.Key_FK_LockSys_ID, FldID_Main.Key_Status), Worker, new MyVistaParam("@0", LockSysID), new MyVistaParam("@1", (int)Status.Key_Planned), new MyVistaParam("@2", (int)Status.Key_Eradicated));
        }
        #endregion
        #region >Cyl<
        /// <summary>
        /// First cylinder with this lock system ID, as in the key version.
        /// </summary>
        public MyRecMain_Cyl LoadRec_Cyl_Top_ByLockSys(int LockSysID)
        {
            return LoadRec_Equal_First<MyRecMain_Cyl>(MyRecMain_Cyl.Fld_LockSys_ID.p_FldID, LockSysID);
        }

        /// <summary>
        /// Existence test on the cylinder lock system field.
        /// </summary>
        public bool HasAny_Cyl_ByLockSys(MyRecMain_LockSys locksys)
        {
            return HasRec_Equal(MyTblMain.p_Cyl, MyRecMain_Cyl.Fld_LockSys_ID.p_FldID, locksys.p_ID);
        }

        /// <summary>
        /// One cylinder of the order that has a lock system; which row is not fixed by the query.
        /// </summary>
        public MyRecMain_Cyl LoadRec_Cyl_WithLockSys_ByOrder(MyRecMain_Order Order, IMyWorker Worker)
        {
            string sql = MyDbB.SqlFormat("SELECT TOP 1 {0}.* FROM {0} WHERE {1} = @0 AND {2} IS NOT NULL", MyTblMain.p_Cyl, FldID_Main.Cyl_FK_Order_ID, FldID_Main.Cyl_FK_LockSys_ID);

            return ExecuteReader_Rec(MyTblMain.p_Cyl, sql, Worker
                                         , new MyVistaParam("@0", Order.p_ID)) as MyRecMain_Cyl;
        }

        /// <summary>
        /// Delegates to the shared lock-system loader with the cylinder table.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_Cyl_ByLockSys(int LockSysID, bool Connected, IMyWorker Worker)
        {
            return LoadList_KeyOrCylOrOrder_ByLockSys(MyTblMain.p_Cyl, LockSysID, Connected, Worker);
        }

        /// <summary>
        /// Cylinder version with side flags; a null suiting returns two empty lists. The first
        /// branch runs when IsFlagSet reports the combined side mask and loads cylinders
        /// referencing the suiting on either side; it returns only for Load_One, so with Load_Two
        /// control reaches the debug message at the end with NotCon empty. The single-side branches
        /// return for both Load_One and Load_Two.
        /// </summary>
        public void LoadList_Cyl_BySuiting(MyRecMain_Suiting Suiting, LoadRecFlag Flag, IMyWorker Worker, out MyList<MyGridRowBase> Con, out MyList<MyGridRowBase> NotCon)
        {
            Con = new MyList<MyGridRowBase>();
            NotCon = new MyList<MyGridRowBase>();

            if (Suiting == null)
                return;

            if (IsFlagSet(Flag, LoadRecFlag.Load_SideA | LoadRecFlag.Load_SideB))
            {
                Con = ExecuteReader_RecList(MyTblMain.p_Cyl, MyDbB.SqlFormat("SELECT * FROM {0} WHERE ({1} = @0 OR {2} = @0)", TblID_Main.Cyl, MyRecMain_Cyl.Fld_SuitingA_ID, MyRecMain_Cyl.Fld_SuitingB_ID), Worker
                                           , new MyVistaParam("@0", Suiting.p_ID));

                if (IsFlagSet(Flag, LoadRecFlag.Load_One))
                    return;
            }
            else
                if (IsFlagSet(Flag, LoadRecFlag.Load_SideA))
            {
                Con = LoadList_Equal(MyTblMain.p_Cyl, MyRecMain_Cyl.Fld_SuitingA_ID, Suiting.p_ID, Worker);

                if (IsFlagSet(Flag, LoadRecFlag.Load_One))
                    return;

                if (IsFlagSet(Flag, LoadRecFlag.Load_Two))
                {
                    // Side-A candidates: cylinders of the suiting's lock system or of none, with
                    // an empty side A and a cylinder type from m_CylType_MechSideA, which is
                    // written into the SQL text as an integer list.
                    NotCon = ExecuteReader_RecList(MyTblMain.p_Cyl, MyDbB.SqlFormat("SELECT {0}.* FROM {0} WHERE ({1} = @0 OR {1} IS NULL) AND ({2} IS NULL) AND ({3} IN({4}))", MyTblMain.p_Cyl, MyRecMain_Cyl.Fld_LockSys_ID, MyRecMain_Cyl.Fld_SuitingA_ID, MyRecMain_Cyl.Fld_CylType, m_CylType_MechSideA), Worker
                                                                     , new MyVistaParam("@0", Suiting.p_LockSysID));
                    return;
                }
            }
            else
                if (IsFlagSet(Flag, LoadRecFlag.Load_SideB))
            {
                Con = LoadList_Equal(MyTblMain.p_Cyl, MyRecMain_Cyl.Fld_SuitingB_ID, Suiting.p_ID, Worker);

                if (IsFlagSet(Flag, LoadRecFlag.Load_One))
                    return;

                if (IsFlagSet(Flag, LoadRecFlag.Load_Two))
                {
                    // Side-B candidates use the side-B field and the shorter m_CylType_MechSideB
                    // list.
                    NotCon = ExecuteReader_RecList(MyTblMain.p_Cyl, MyDbB.SqlFormat("SELECT {0}.* FROM {0} WHERE ({1} = @0 OR {1} IS NULL) AND ({2} IS NULL) AND ({3} IN({4}))", MyTblMain.p_Cyl, MyRecMain_Cyl.Fld_LockSys_ID, MyRecMain_Cyl.Fld_SuitingB_ID, MyRecMain_Cyl.Fld_CylType, m_CylType_MechSideB), Worker
                                                                     , new MyVistaParam("@0", Suiting.p_LockSysID));
                    return;
                }
            }

            // Reached when none of the side branches applies, when a single-side branch has
            // neither Load_One nor Load_Two, or after the combined branch without Load_One.
            MyEnvironment.ShowDebugMsgBox("Should not happen");
        }

        /// <summary>
        /// Cylinders referencing the suiting on side A or side B, without flags.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_Cyl_BySuiting(MyRecMain_Suiting Suiting, IMyWorker Worker)
        {
            if (Suiting == null)
                return new MyList<MyGridRowBase>();
            else
                return ExecuteReader_RecList(MyTblMain.p_Cyl, MyDbB.SqlFormat("SELECT * FROM {0} WHERE ({1} = @0 OR {2} = @0)", MyTblMain.p_Cyl, MyRecMain_Cyl.Fld_SuitingA_ID, MyRecMain_Cyl.Fld_SuitingB_ID), Worker, new MyVistaParam("@0", Suiting.p_ID));
        }

        /// <summary>
        /// Cylinders whose suiting foreign keys match records of the given cylinder-suiting list.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_Cyl_BySuiting(IEnumerable<MyGridRowBase> Suitings, IMyWorker Worker)
        {
            return LoadList_ByForeignId(MyTblMain.p_Cyl, MyTblMain.p_CylSuiting, Suitings, Worker);
        }

        /// <summary>
        /// Same rules as the key order loader: connected cylinders of the order, or unordered
        /// cylinders limited to the order's lock system when set.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_Cyl_ByOrder(MyRecMain_Order Order, bool Con, IMyWorker Worker)
        {
            if (Con)
                return LoadList_Equal(MyTblMain.p_Cyl, MyRecMain_Cyl.Fld_Order_ID, Order.p_ID, Worker);
            else
            {
                if (Order.p_LockSysID == 0)
                    return LoadList_IsNull(MyTblMain.p_Cyl, MyRecMain_Cyl.Fld_Order_ID, Worker);
                else
                    return ExecuteReader_RecList(MyTblMain.p_Cyl, MyDbB.SqlFormat("SELECT * FROM {0} WHERE {1} IS NULL AND {2} = @0 ", MyTblMain.p_Cyl, FldID_Main.Cyl_FK_Order_ID, FldID_Main.Cyl_FK_LockSys_ID), Worker, new MyVistaParam("@0", Order.p_LockSysID));
            }
        }

        /// <summary>
        /// Not connected returns every cylinder without a building, independent of Build.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_Cyl_ByBuild(MyRecMain_Build Build, bool Con, IMyWorker Worker)
        {
            if (Con)
                return LoadList_Equal(MyTblMain.p_Cyl, MyRecMain_Cyl.Fld_Build_ID, Build.p_ID, Worker);
            else
                return LoadList_IsNull(MyTblMain.p_Cyl, MyRecMain_Cyl.Fld_Build_ID, Worker);
        }

        /// <summary>
        /// Cylinders of a person: all of the person's keys, not only issued ones, then cylinders
        /// crossed with them on either side.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_Cyl_ByPerson(MyRecMain_Person Person, IMyWorker Worker)
        {
            using (MyList<MyGridRowBase> keylist = LoadList_Key_ByPerson(Person.p_ID, false, true, Worker))
                return LoadList_KeyOrCyl_ByCylOrKey(MyTblMain.p_Key, keylist, LoadRecFlag.Load_SideA | LoadRecFlag.Load_SideB, Worker);
        }

        /// <summary>
        /// Key master with cylinder results through the shared loader.
        /// </summary>
        public void LoadList_Cyl_ByKey(MyRecMain_Key Key, LoadRecFlag flag, IMyWorker Worker, out MyList<MyGridRowBase> Con, out MyList<MyGridRowBase> NotCon)
        {
            LoadList_KeyOrCyl_ByCylOrKey(Key, flag, Worker, out Con, out NotCon);
        }

        /// <summary>
        /// True when a protected cylinder references the suiting on either side.
        /// </summary>
        public bool HasRec_Cyl_Protected_BySuiting(int SuitingID, IMyWorker Worker)
        {
            string sql = MyDbB.SqlFormat("SELECT TOP 1 {0}.* FROM {0} WHERE ({1} = @0 OR {2} = @0) AND {3} = @1", TblID_Main.Cyl, FldID_Main.Cyl_FK_SuitingA_ID, FldID_Main.Cyl_FK_SuitingB_ID, FldID_Main.Cyl_ProtectType);

            return ExecuteReader_Rec(MyTblMain.p_Cyl, sql, Worker
                                         , new MyVistaParam("@0", SuitingID)
                                         , new MyVistaParam("@1", (int)ProtectType.Protected)) != null;
        }

        /// <summary>
        /// True when any cylinder of the lock system is protected.
        /// </summary>
        public bool HasRec_Cyl_Protected_ByLockSys(int LockSysID, IMyWorker Worker)
        {
            string sql = MyDbB.SqlFormat("SELECT TOP 1 {0}.* FROM {0} WHERE {1} = @0 AND {2} = @1", TblID_Main.Cyl, FldID_Main.Cyl_FK_LockSys_ID, FldID_Main.Cyl_ProtectType);

            return ExecuteReader_Rec(MyTblMain.p_Cyl, sql, Worker
                                         , new MyVistaParam("@0", LockSysID)
                                         , new MyVistaParam("@1", (int)ProtectType.Protected)) != null;
        }

        /// <summary>
        /// Cylinder counterpart of the key status filter, excluding Cyl_Planned and Cyl_Eradicated.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_Cyl_ExcludeStatusPlaned_ByLockSys(int LockSysID, IMyWorker Worker)
        {
            return ExecuteReader_RecList(MyTblMain.p_Cyl, MyDbB.SqlFormat("SELECT * FROM {0} WHERE ({1} = @0 AND {2} != @1 AND {2} != @2)", TblID_Main.Cyl, FldID_Main.Cyl_FK_LockSys_ID, FldID_Main.Cyl_Status), Worker, new MyVistaParam("@0", LockSysID), new MyVistaParam("@1", (int)Status.Cyl_Planned), new MyVistaParam("@2", (int)Status.Cyl_Eradicated));
        }
        #endregion
        #region >Pers<
        /// <summary>
        /// Persons of a cylinder: keys crossed with either side of the cylinder, then the person
        /// records those keys reference.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_Pers_ByCyl(MyRecMain_Cyl Cyl, IMyWorker Worker)
        {
            using (MyList<MyGridRowBase> keylist = LoadList_KeyOrCyl_ByCylOrKey(MyTblMain.p_Cyl, new MyGridRowBase[] { Cyl }, LoadRecFlag.Load_SideA | LoadRecFlag.Load_SideB, Worker))
                return LoadList_Foreign_ByBaseList(MyTblMain.p_Key, keylist, MyTblMain.p_Pers, Worker);
        }

        /// <summary>
        /// Chains building to cylinders to crossed keys to persons; the intermediate lists are
        /// disposed when the using blocks end.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_Pers_ByBuild(MyRecMain_Build Build, IMyWorker Worker)
        {
            using (MyList<MyGridRowBase> cyllist = LoadList_Cyl_ByBuild(Build, true, Worker))
            using (MyList<MyGridRowBase> keylist = LoadList_KeyOrCyl_ByCylOrKey(MyTblMain.p_Cyl, cyllist, LoadRecFlag.Load_SideA | LoadRecFlag.Load_SideB, Worker))
                return LoadList_Foreign_ByBaseList(MyTblMain.p_Key, keylist, MyTblMain.p_Pers, Worker);
        }
        #endregion
        #region >Build<
        /// <summary>
        /// Person to keys to crossed cylinders to the buildings those cylinders reference.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_Build_ByPerson(MyRecMain_Person Person, IMyWorker Worker)
        {
            using (MyList<MyGridRowBase> keylist = LoadList_Key_ByPerson(Person.p_ID, false, true, Worker))
            using (MyList<MyGridRowBase> cyllist = LoadList_KeyOrCyl_ByCylOrKey(MyTblMain.p_Key, keylist, LoadRecFlag.Load_SideA | LoadRecFlag.Load_SideB, Worker))
                return LoadList_Foreign_ByBaseList(MyTblMain.p_Cyl, cyllist, MyTblMain.p_Build, Worker);
        }

        /// <summary>
        /// Buildings reached through the cylinders crossed with the key.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_Build_ByKey(MyRecMain_Key Key, IMyWorker Worker)
        {
            using (MyList<MyGridRowBase> cyllist = LoadList_KeyOrCyl_ByCylOrKey(MyTblMain.p_Key, new MyGridRowBase[] { Key }, LoadRecFlag.Load_SideA | LoadRecFlag.Load_SideB, Worker))
                return LoadList_Foreign_ByBaseList(MyTblMain.p_Cyl, cyllist, MyTblMain.p_Build, Worker);
        }

        /// <summary>
        /// The else belongs to if (Con), not to the null check. Con returns the cylinder's building
        /// when set; not connected returns all buildings, or all except the cylinder's own. A null
        /// cylinder, or Con with building 0, gives an empty list.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_Build_ByCyl(MyRecMain_Cyl Cyl, bool Con, IMyWorker Worker)
        {
            if (Cyl != null)
                if (Con)
                {
                    if (Cyl.p_BuildID != 0)
                        return LoadList_Equal(MyTblMain.p_Build, MyRecMain_Build.Fld_ID, Cyl.p_BuildID, Worker);
                }
                else
                {
                    if (Cyl.p_BuildID == 0)
                        return LoadList_All(MyTblMain.p_Build, Worker);
                    else
                        return LoadList_NotEqual(MyTblMain.p_Build, MyRecMain_Build.Fld_ID, Cyl.p_BuildID, Worker);
                }

            return new MyList<MyGridRowBase>();
        }
        #endregion
        #region >Order<
        /// <summary>
        /// First order of the lock system.
        /// </summary>
        public MyRecMain_Order LoadRec_Order_Top_ByLockSys(int LockSysID)
        {
            return LoadRec_Equal_First<MyRecMain_Order>(MyRecMain_Order.Fld_LockSys_ID.p_FldID, LockSysID);
        }

        /// <summary>
        /// Connected or unassigned orders through the shared lock-system loader.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_Order_ByLockSys(int LockSysID, bool Connected, IMyWorker Worker)
        {
            return LoadList_KeyOrCylOrOrder_ByLockSys(MyTblMain.p_Order, LockSysID, Connected, Worker);
        }

        /// <summary>
        /// Con returns the key's order when set. Not connected: without an order, all orders or
        /// those of the key's lock system; with an order, all other orders, limited to the lock
        /// system when set. A key with order 8 and lock system 2 returns orders of lock system 2
        /// except 8. A null key, or Con with order 0, gives an empty list.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_Order_ByKey(MyRecMain_Key Key, bool Con, IMyWorker Worker)
        {
            if (Key != null)
                if (Con)
                {
                    if (Key.p_OrderID != 0)
                        return LoadList_Equal(MyTblMain.p_Order, MyRecMain_Order.Fld_ID, Key.p_OrderID, Worker);
                }
                else
                {
                    if (Key.p_OrderID == 0)
                        if (Key.p_LockSysID == 0)
                            return LoadList_All(MyTblMain.p_Order, Worker);
                        else
                            return LoadList_Equal(MyTblMain.p_Order, MyRecMain_Order.Fld_LockSys_ID, Key.p_LockSysID, Worker);
                    else
                        if (Key.p_LockSysID == 0)
                        return LoadList_NotEqual(MyTblMain.p_Order, MyRecMain_Order.Fld_ID, Key.p_OrderID, Worker);
                    else
                        return ExecuteReader_RecList(MyTblMain.p_Order, MyDbB.SqlFormat("SELECT * FROM {0} WHERE {1} != @0 AND {2} = @1", MyTblMain.p_Order, MyRecMain_Order.Fld_ID, MyRecMain_Order.Fld_LockSys_ID), Worker, new MyVistaParam("@0", Key.p_OrderID), new MyVistaParam("@1", Key.p_LockSysID));
                }

            return new MyList<MyGridRowBase>();
        }

        /// <summary>
        /// Cylinder version with the same rules as LoadList_Order_ByKey.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_Order_ByCyl(MyRecMain_Cyl Cyl, bool Con, IMyWorker Worker)
        {
            if (Cyl != null)
                if (Con)
                {
                    if (Cyl.p_OrderID != 0)
                        return LoadList_Equal(MyTblMain.p_Order, MyRecMain_Order.Fld_ID, Cyl.p_OrderID, Worker);
                }
                else
                {
                    if (Cyl.p_OrderID == 0)
                        if (Cyl.p_LockSysID == 0)
                            return LoadList_All(MyTblMain.p_Order, Worker);
                        else
                            return LoadList_Equal(MyTblMain.p_Order, MyRecMain_Order.Fld_LockSys_ID, Cyl.p_LockSysID, Worker);
                    else
                        if (Cyl.p_LockSysID == 0)
                        return LoadList_NotEqual(MyTblMain.p_Order, MyRecMain_Order.Fld_ID, Cyl.p_OrderID, Worker);
                    else
                        return ExecuteReader_RecList(MyTblMain.p_Order, MyDbB.SqlFormat("SELECT * FROM {0} WHERE {1} != @0 AND {2} = @1", MyTblMain.p_Order, MyRecMain_Order.Fld_ID, MyRecMain_Order.Fld_LockSys_ID), Worker, new MyVistaParam("@0", Cyl.p_OrderID), new MyVistaParam("@1", Cyl.p_LockSysID));
                }

            return new MyList<MyGridRowBase>();
        }

        /// <summary>
        /// Orders of the lock system only; 0 returns an empty list without a query, unlike the
        /// Connected overload.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_Order_ByLockSys(int LockSysID, IMyWorker Worker)
        {
            if (LockSysID == 0)
                return new MyList<MyGridRowBase>();
            else
                return LoadList_Equal(MyTblMain.p_Order, MyRecMain_Order.Fld_LockSys_ID, LockSysID, Worker);
        }
        #endregion
        #region >Jour<
        /// <summary>
        /// Key journal rows whose key foreign key matches records of KeyList.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_JourKey_ByKeyList(MyList<MyGridRowBase> KeyList, IMyWorker Worker)
        {
            return LoadList_ByForeignId(MyTblMain.p_JourKey, MyTblMain.p_Key, KeyList, Worker);
        }

        /// <summary>
        /// Key journal rows recorded for the person.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_JourKey_ByPerson(int PersonID, IMyWorker Worker)
        {
            return LoadList_Equal(MyTblMain.p_JourKey, MyRecMain_JourKey.Fld_Person_ID, PersonID, Worker);
        }

        /// <summary>
        /// Key journal rows of one key.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_JourKey_ByKey(int KeyID, IMyWorker Worker)
        {
            return LoadList_Equal(MyTblMain.p_JourKey, MyRecMain_JourKey.Fld_JourKey_Key_ID, KeyID, Worker);
        }

        /// <summary>
        /// Cylinder journal rows matching records of CylList.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_JourCyl_ByCylList(MyList<MyGridRowBase> CylList, IMyWorker Worker)
        {
            return LoadList_ByForeignId(MyTblMain.p_JourCyl, MyTblMain.p_Cyl, CylList, Worker);
        }

        /// <summary>
        /// Cylinder journal rows of one cylinder.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_JourCyl_ByCyl(MyRecMain_Cyl Cyl, IMyWorker Worker)
        {
            return LoadList_Equal(MyTblMain.p_JourCyl, MyRecMain_JourCyl.Fld_Cyl_ID, Cyl.p_ID, Worker);
        }

        /// <summary>
        /// Order journal rows of one order.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_JourOrd_ByOrder(MyRecMain_Order Order, IMyWorker Worker)
        {
            return LoadList_Equal(MyTblMain.p_JourOrd, MyRecMain_JourOrd.Fld_Order_ID, Order.p_ID, Worker);
        }
        #endregion
        #region >SortKey<
        /// <summary>
        /// Maps a table to its SortKey column: cylinders and cylinder suitings share SortKey_C,
        /// keys and key suitings SortKey_K. Suitings use their lock system's SortKey row, keys and
        /// cylinders the row whose lock system key is NULL. Other tables show a debug message and
        /// return Undefined_Undefined.
        /// </summary>
        public FldID_Main GetSortKeyFld(MyTblMain Tbl)
        {
            switch (Tbl.p_TblID)
            {
                case TblID_Main.Cyl:
                case TblID_Main.CylSuiting:
                    return FldID_Main.SortKey_C;
                case TblID_Main.Key:
                case TblID_Main.KeySuiting:
                    return FldID_Main.SortKey_K;
            }

            MyEnvironment.ShowDebugMsgBox("GetSortKeyFld: Tbl not valid");
            return FldID_Main.Undefined_Undefined;
        }

        /// <summary>
        /// Overwrites a sort-key counter with SortKey: for keys and cylinders the global row, for
        /// suitings the lock system's row. A suiting table with lock system 0 shows a debug
        /// message, and the update still runs with 0.
        /// </summary>
        public void Update_SortKey(MyTblMain Tbl, string SortKey, int LockSysID)
        {
            if (Tbl.p_IsKeyOrCylSuiting && (LockSysID == 0))
                MyEnvironment.ShowDebugMsgBox("LockSysID not set");

            var FldSortKey = GetSortKeyFld(Tbl);
            // An undefined field returns without writing.
            if (FldSortKey == FldID_Main.Undefined_Undefined)
                return;

            if (Tbl.p_IsKeyOrCyl)
                ExecuteNonQuery(MyDbB.SqlFormat("UPDATE {0} SET {1} = @0 WHERE {2} IS NULL", TblID_Main.SortKey, FldSortKey, FldID_Main.SortKey_FK_LockSys_ID), new MyVistaParam("@0", SortKey));
            else
                ExecuteNonQuery(MyDbB.SqlFormat("UPDATE {0} SET {1} = @0 WHERE {2} = @1", TblID_Main.SortKey, FldSortKey, FldID_Main.SortKey_FK_LockSys_ID), new MyVistaParam("@0", SortKey), new MyVistaParam("@1", LockSysID));
        }

        /// <summary>
        /// Generates new SortKey and updates DB
        /// </summary>
        /// <param name="tbl">Table loc, key, crsu, ksu</param>
        /// <param name="locksysID">will be ignored for loc or key</param>
        /// <returns>old SortKey</returns>
        public string New_SortKey_Next(MyTblMain tbl, int locksysID)
        {
            // A suiting table needs a lock system ID; 0 returns an empty string after the debug
            // message, and the NewRec factories receiving that blank key then throw.
            if (tbl.p_IsKeyOrCylSuiting && (locksysID == 0))
            {
                MyEnvironment.ShowDebugMsgBox("LockSysID not set");
                return string.Empty;
            }

            var FldSortKey = GetSortKeyFld(tbl);
            // A table without a SortKey column also returns an empty string.
            if (FldSortKey == FldID_Main.Undefined_Undefined)
            {
                MyEnvironment.ShowDebugMsgBox("SortKeyFld undefined");
                return string.Empty;
            }

            object[] values;
            // Key and cylinder counters live in the single row with a NULL lock system key, so
            // locksysID is not used for them.
            if (tbl.p_IsKeyOrCyl)
            {
                values = ExecuteReader_Value(MyDbB.SqlFormat("SELECT {0} FROM {1} WHERE {2} IS NULL", FldSortKey, TblID_Main.SortKey, FldID_Main.SortKey_FK_LockSys_ID));
            }
            else
            {
                values = ExecuteReader_Value(MyDbB.SqlFormat("SELECT {0} FROM {1} WHERE {2} = @0", FldSortKey, TblID_Main.SortKey, FldID_Main.SortKey_FK_LockSys_ID), new MyVistaParam("@0", locksysID));
            }

            // The first column of the result is taken as the current key string.
            var oldKey = (string)values[0];
            // MyUserSort.After produces the key following oldKey; it is stored back and oldKey
            // returned, so the caller's record takes the old value and the next call gets the new
            // one.
            var newKey = MyUserSort.After(oldKey);

            if (tbl.p_IsKeyOrCyl)
            {
                // Writes to the same row that was read, global or per lock system, matching the
                // SELECT above.
                ExecuteNonQuery(MyDbB.SqlFormat("UPDATE {0} SET {1} = @0 WHERE {2} IS NULL", TblID_Main.SortKey, FldSortKey, FldID_Main.SortKey_FK_LockSys_ID), new MyVistaParam("@0", newKey));
            }
            else
            {
                ExecuteNonQuery(MyDbB.SqlFormat("UPDATE {0} SET {1} = @0 WHERE {2} = @1", TblID_Main.SortKey, FldSortKey, FldID_Main.SortKey_FK_LockSys_ID), new MyVistaParam("@0", newKey), new MyVistaParam("@1", locksysID));
            }

            return oldKey;
        }
        #endregion
        #region >Symelor->Export<
        /// <summary>
        /// Groups rows by p_LockSysID into Dict, keeping input order within each group; rows with
        /// lock system 0 form their own group under key 0.
        /// </summary>
        void _TryAddLockSys(MyDictionary<int, MyList<MyGridRowBase>> Dict, IEnumerable<MyGridRowBase> KeyOrCyl)
        {
            foreach (IMyRecMain_KeyOrCyl row in KeyOrCyl)
            {
                // ... sort rows by locksys
                int LockSysID = row.p_LockSysID;
                MyList<MyGridRowBase> list;
                if (!Dict.TryGetValue(LockSysID, out list))
                {
                    list = new MyList<MyGridRowBase>();
                    Dict.Add(LockSysID, list);
                }

                list.Add((MyGridRowBase)row);
            }
        }

        /// <summary>
        /// Gathers the data for a Symelor export of an order. Order keys and cylinders are grouped
        /// by lock system, and those with a lock system are expanded into single-quantity records,
        /// which inserts new rows. Conventional adds other described keys and cylinders and, with
        /// New, all suitings of the lock systems; otherwise affected suitings come from
        /// LoadList_AffectedFor_Struct. Epos records follow by one of three rules, and cancellation
        /// returns the lists filled so far.
        /// </summary>
        public void LoadList_KwdExport_Symelor_ByOrder(bool Conventional, bool New, bool ignoreNotConnectedEpos, MyRecMain_Order Order
                                                   , out MyDictionary<int, MyGridRowBase> Dict_LockSys
                                                   , out MyList<MyGridRowBase> List_Key_Expanded
                                                   , out MyList<MyGridRowBase> List_Key_Others
                                                   , out MyList<MyGridRowBase> List_Cyl_Expanded
                                                   , out MyList<MyGridRowBase> List_Cyl_Others
                                                   , out MyList<MyGridRowBase> List_KeySuiting
                                                   , out MyList<MyGridRowBase> List_CylSuiting
                                                   , out MyList<MyGridRowBase> List_Epos
                                                   , IMyWorker Worker)
        {

            // All outputs are created first, so every early return hands back lists, possibly
            // empty.
            Dict_LockSys = new MyDictionary<int, MyGridRowBase>();
            List_Key_Expanded = new MyList<MyGridRowBase>();
            List_Key_Others = new MyList<MyGridRowBase>();
            List_Cyl_Expanded = new MyList<MyGridRowBase>();
            List_Cyl_Others = new MyList<MyGridRowBase>();
            List_KeySuiting = new MyList<MyGridRowBase>();
            List_CylSuiting = new MyList<MyGridRowBase>();
            List_Epos = new MyList<MyGridRowBase>();

            if (MyDbB.IsCancellationPending(Worker))
                return;

            using (MyDictionary<int, MyList<MyGridRowBase>> KeyList = new MyDictionary<int, MyList<MyGridRowBase>>())
            using (MyDictionary<int, MyList<MyGridRowBase>> CylList = new MyDictionary<int, MyList<MyGridRowBase>>())
            using (MyList<MyGridRowBase> List_Key = LoadList_Key_ByOrder(Order, true, Worker))
            using (MyList<MyGridRowBase> List_Cyl = LoadList_Cyl_ByOrder(Order, true, Worker))
            {
                // Order keys and cylinders are grouped by lock system before expansion.
                _TryAddLockSys(KeyList, List_Key);
                _TryAddLockSys(CylList, List_Cyl);

                foreach (var row in KeyList)
                {
                    // ... add Key to order. This can be auto-added and lock.LockSysID can be 0
                    if (row.Key == 0)
                    {
                        // Rows without a lock system go to the expanded list as they are, with no
                        // package expansion and no lock system record.
                        List_Key_Expanded.AddRange(row.Value);
                        continue;
                    }

                    // TryAdd keeps the entry from the key pass when the cylinder pass meets the
                    // same lock system; the record is still loaded each time as the argument.
                    Dict_LockSys.TryAdd(row.Key, LoadRec_ByPrimaryId(MyTblMain.p_LockSys, row.Key, Worker));
                    if (MyDbB.IsCancellationPending(Worker))
                        return;

                    // Load ALL keys of locking system
                    using (MyList<MyGridRowBase> list = LoadList_Key_ByLockSys(row.Key, true, Worker))
                    {
                        // All keys of the lock system are loaded so package expansion can place
                        // new copies in sort-key order among them; Expand_Key_Packages then splits
                        // the order's keys with quantity above 1.
                        if (MyDbB.IsCancellationPending(Worker))
                            return;

                        // keys not part of order, have to be expanded
                        List_Key_Expanded.AddRange(Expand_Key_Packages(row.Value, list, Worker));
                        if (MyDbB.IsCancellationPending(Worker))
                            return;

                        // load keys not for expanded list
                        if (Conventional)
                        {
                            if (List_Key_Others == null)
                            {
                                MyEnvironment.ShowDebugMsgBox();
                                continue;
                            }

                            // Only keys outside this order with a non-empty virtual description
                            // become Others.
                            foreach (MyRecMain_Key key in list)
                            {
                                // key not part of this order and have some desc
                                if (key.p_OrderID != Order.p_ID)
                                    if (key.p_Desc_VirtDisp.Length > 0)
                                        List_Key_Others.Add(key);
                            }
                        }
                    }
                }

                // The cylinder pass mirrors the key pass.
                foreach (var row in CylList)
                {
                    // ... add Cyl to order. This can be auto-added and lock.LockSysID can be 0
                    if (row.Key == 0)
                    {
                        List_Cyl_Expanded.AddRange(row.Value);
                        continue;
                    }

                    Dict_LockSys.TryAdd(row.Key, LoadRec_ByPrimaryId(MyTblMain.p_LockSys, row.Key, Worker));
                    if (MyDbB.IsCancellationPending(Worker))
                        return;

                    // Load ALL cyls of locking system
                    using (MyList<MyGridRowBase> list = LoadList_Cyl_ByLockSys(row.Key, true, Worker))
                    {
                        if (MyDbB.IsCancellationPending(Worker))
                            return;

                        // cyls not part of order, have to be expanded
                        List_Cyl_Expanded.AddRange(Expand_Cyl_Packages(row.Value, list, Worker));
                        if (MyDbB.IsCancellationPending(Worker))
                            return;

                        // load cyls not for expanded list
                        if (Conventional)
                        {
                            if (List_Cyl_Others == null)
                            {
                                MyEnvironment.ShowDebugMsgBox();
                                continue;
                            }

                            // A cylinder qualifies as Other when it belongs to another order and
                            // either side has a virtual description.
                            foreach (MyRecMain_Cyl cyl in list)
                            {
                                // cyl not part of this order and some desc available
                                if (cyl.p_OrderID != Order.p_ID)
                                    if (cyl.p_Desc_VirtDispA.Length > 0 || cyl.p_Desc_VirtDispB.Length > 0)
                                        List_Cyl_Others.Add(cyl);
                            }
                        }
                    }
                }

                // load suitings for all locksys
                if (Conventional)
                {
                    // ... load only suitings for locksys
                    if (New)
                    {
                        if ((List_KeySuiting == null) || (List_CylSuiting == null))
                        {
                            MyEnvironment.ShowDebugMsgBox();
                        }
                        else
                        {
                            // With Conventional and New, every suiting of each exported lock
                            // system is split by side; a suiting flagged as both key and cylinder
                            // suiting goes into both lists. Conventional without New loads no
                            // suitings.
                            foreach (int LockSysID in Dict_LockSys.Keys)
                            {
                                using (MyList<MyGridRowBase> suiting_list = LoadList_Suiting_ByLockSys(LockSysID, Worker))
                                {
                                    if (MyDbB.IsCancellationPending(Worker))
                                        return;

                                    foreach (MyRecMain_Suiting suiting in suiting_list)
                                    {
                                        if (suiting.p_IsKeySuiting)
                                            List_KeySuiting.Add(suiting);

                                        if (suiting.p_IsCylSuiting)
                                            List_CylSuiting.Add(suiting);
                                    }

                                    if (MyDbB.IsCancellationPending(Worker))
                                        return;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // ... load all suitings that might be affected
                    if ((List_KeySuiting == null) || (List_CylSuiting == null))
                    {
                        MyEnvironment.ShowDebugMsgBox();
                    }
                    else
                    {
                        // The non-conventional export asks the suiting class for the suitings
                        // affected by the expanded keys and cylinders, lock system by lock system,
                        // filling both suiting lists.
                        foreach (int LockSysID in Dict_LockSys.Keys)
                            MyRecMain_Suiting.LoadList_AffectedFor_Struct(LockSysID, List_Key_Expanded, List_Cyl_Expanded, List_KeySuiting, List_CylSuiting, Worker);
                    }
                }

                if (List_Epos == null)
                {
                    MyEnvironment.ShowDebugMsgBox();
                    return;
                }

                // Epos selection: ignoreNotConnectedEpos takes only epos referenced by expanded
                // and other keys; otherwise New takes every epos of the exported lock systems;
                // otherwise epos are loaded as foreign records of both key lists.
                if (ignoreNotConnectedEpos)
                {
                    // Load epos for expanded keys
                    var hash = new MyHashSet<int>();
                    // Iterates a list built from both key lists; epos ID 0 is skipped and the hash
                    // removes repeats before one primary-ID load.
                    foreach (MyRecMain_Key key in new MyList<MyGridRowBase>(List_Key_Expanded, List_Key_Others))
                    {
                        if (key.p_EposID != 0)
                            hash.TryAdd(key.p_EposID);
                    }

                    List_Epos.AddRange(LoadList_ByPrimaryId(MyTblMain.p_Epos, hash, Worker));
                }
                else if (New)
                {
                    // Load epos for expanded locksys
                    using (var hashLocksys = new MyHashSet<int>(Dict_LockSys.Keys))
                    {
                        // Epos whose lock system foreign key is one of the exported lock systems.
                        List_Epos.AddRange(LoadList_ByForeignId(MyTblMain.p_Epos, MyTblMain.p_LockSys, hashLocksys, Worker));
                    }
                }
                else
                {
                    List_Epos.AddRange(LoadList_Foreign_ByBaseList(MyTblMain.p_Key, List_Key_Expanded, MyTblMain.p_Key, List_Key_Others, MyTblMain.p_Epos, Worker));
                }
            }
        }
        #endregion
        #region >Packages<
        /// <summary>
        /// Expands package rows: each row of List_KeyOrCyl_Expand found in the lock system list
        /// gets quantity 1 and quantity minus 1 copies inserted into the database directly after it
        /// in user sort order. List_KeyOrCyl is sorted in place. The result holds the originals,
        /// the copies and any expand rows not found in the list.
        /// </summary>
        MyList<MyGridRowBase> _Expand_KeyCyl_Packages(MyTblMain_Module Tbl, MyList<MyGridRowBase> List_KeyOrCyl_Expand, MyList<MyGridRowBase> List_KeyOrCyl, IMyWorker Worker)
        {
            // Convert to expanded set by creating packages:
            // Go through list row-by-row. If in smaller subset, take row as is, otherwise set row.Quantity = 1 and insert Quantity - 1 rows after current row
            List_KeyOrCyl.SortExt(Tbl.NewComparer_GridRow_UserDefSort());
            // dict collects result rows by ID; hash holds the IDs to expand for quick lookup.
            using (MyDictionary<int, MyGridRowBase> dict = new MyDictionary<int, MyGridRowBase>())
            using (MyHashSet<int> hash = new MyHashSet<int>(List_KeyOrCyl_Expand.Select(x => ((IMyRecMain_KeyOrCyl)x).p_ID)))
            {
                for (int i = 0; i < List_KeyOrCyl.Count; i++)
                {
                    // On cancellation between rows the rows collected so far are returned; later
                    // rows are neither expanded nor included.
                    if (MyDbB.IsCancellationPending(Worker))
                    {
                        MyList<MyGridRowBase> undo_result = new MyList<MyGridRowBase>(dict.Values);

                        return undo_result;
                    }

                    IMyRecMain_KeyOrCyl rec = (IMyRecMain_KeyOrCyl)List_KeyOrCyl[i];
                    if (hash.Contains(rec.p_ID))
                    {
                        dict.Add(rec.p_ID, (MyGridRowBase)rec);

                        // Rows with quantity 1 or less are kept unchanged.
                        int q = rec.p_Quantity;

                        if (q > 1)
                        {
                            // find next boundary row and insert after it
                            int k = i + 1;
                            // nextRec is the neighbour after the original in the sorted list, or
                            // null at the end, which decides between a key between two rows and a
                            // key after the last row.
                            MyRecB nextRec = (k < List_KeyOrCyl.Count) ? (MyRecB)List_KeyOrCyl[k] : null;

                            int insert = q - 1;
                            // The original is saved with quantity 1 before any copy is inserted.
                            rec.p_Quantity = 1;
                            ((IMyRecB)rec).UpdateRec();

                            int LockSysID = rec.p_LockSysID;
                            for (int j = 0; j < insert; j++)
                            {
                                if (MyDbB.IsCancellationPending(Worker))
                                {
                                    // On cancellation inside the copy loop the original takes back
                                    // the quantity not yet split off, keeping the total: q 4 gives
                                    // insert 3; cancelling at j 1, after one copy, sets the
                                    // original to 3, and 3 + 1 = 4.
                                    rec.p_Quantity = 1 + insert - j;
                                    ((IMyRecB)rec).UpdateRec();
                                    MyList<MyGridRowBase> undo_result = new MyList<MyGridRowBase>(dict.Values);

                                    return undo_result;
                                }

                                // Copies are made with CpyMode.New_UniqueValues and then receive
                                // their own sort key.
                                MyRecB newRec = rec.Cpy(CpyMode.New_UniqueValues);

                                // create sort key
                                string newKey;
                                // Because nextRec becomes the new copy, each further copy goes
                                // between the original and the previous copy: original R with
                                // neighbour N and quantity 3 ends as R, copy2, copy1, N.
                                if (nextRec == null)
                                    newKey = Tbl.EnsureSortKey_Last(LockSysID);
                                else
                                    newKey = Tbl.EnsureSortKey_Between((MyRecB)rec, nextRec, LockSysID);

                                // Cylinder copies start with both key quantities at 0.
                                if (newRec.p_TblID == TblID_Main.Cyl)
                                {
                                    ((MyRecMain_Cyl)newRec).p_KeyQuantityA = 0;
                                    ((MyRecMain_Cyl)newRec).p_KeyQuantityB = 0;
                                }

                                newRec.SetValue(Tbl.p_Fld_SortKey, newKey);
                                // Each copy is inserted into the database at once; copies are not
                                // added to List_KeyOrCyl, so the loop index is unaffected.
                                newRec.InsertRec();
                                nextRec = newRec;

                                dict.Add(newRec.p_ID, (MyGridRowBase)newRec);
                            }
                        }
                    }
                }

                // Expand rows missing from the sorted list, such as rows whose lock system is 0,
                // are added unchanged; TryAdd skips those already present.
                foreach (IMyRecMain_KeyOrCyl rec in List_KeyOrCyl_Expand)
                {
                    // ... add remaining keys too, just in case that the foreign LockSys is 0
                    dict.TryAdd(rec.p_ID, (MyGridRowBase)rec);
                }

                MyList<MyGridRowBase> result = new MyList<MyGridRowBase>(dict.Values);

                return result;
            }
        }

        /// <summary>
        /// Key table for the package expansion above.
        /// </summary>
        public MyList<MyGridRowBase> Expand_Key_Packages(MyList<MyGridRowBase> List_Expand, MyList<MyGridRowBase> List, IMyWorker Worker)
        {
            return _Expand_KeyCyl_Packages(MyTblMain.p_Key, List_Expand, List, Worker);
        }

        /// <summary>
        /// Cylinder table for the package expansion above.
        /// </summary>
        public MyList<MyGridRowBase> Expand_Cyl_Packages(MyList<MyGridRowBase> List_Expand, MyList<MyGridRowBase> List, IMyWorker Worker)
        {
            return _Expand_KeyCyl_Packages(MyTblMain.p_Cyl, List_Expand, List, Worker);
        }
        #endregion

        #region >Misc<
        /// <summary>
        /// Dispatches a master record and query table to a specialised loader, filling Con and
        /// NotCon. Pairs not handled below fall through to _LoadRecs_OldStyle: Load_One fills only
        /// Con, Load_Two fills both through two calls, and neither flag gives a debug message with
        /// empty lists. A null master or one with ID 0 gives two empty lists.
        /// </summary>
        void _LoadList(MyDbMaster<TblID_Main, FldID_Main>.MyRecB MasterRec, LoadRecFlag Flag, MyTblMain QryTbl,  IMyWorker Worker, out MyList<MyGridRowBase> Con, out MyList<MyGridRowBase> NotCon)
        {
            if (MasterRec != null && MasterRec.p_ID != 0)
            {
                TblID_Main MasterTblID = MasterRec.p_TblID;
                switch (MasterTblID)
                {
                    // All three suiting tables as master share the same routing by query table.
                    case TblID_Main.Suiting:
                    case TblID_Main.KeySuiting:
                    case TblID_Main.CylSuiting:
                        switch (QryTbl.p_TblID)
                        {
                            case TblID_Main.KeySuiting:
                            case TblID_Main.CylSuiting:
                                // The as casts give null for a record of another type, which the
                                // suiting loaders treat as no master and answer with empty lists.
                                LoadList_Suiting_BySuiting(MasterRec as MyRecMain_Suiting, QryTbl, Worker, out Con, out NotCon);
                                return;
                            case TblID_Main.Cyl:
                                LoadList_Cyl_BySuiting(MasterRec as MyRecMain_Suiting, Flag, Worker, out Con, out NotCon);
                                return;
                            case TblID_Main.Key:
                                LoadList_Key_BySuiting(MasterRec as MyRecMain_Suiting, Flag, Worker, out Con, out NotCon);
                                return;
                        }
                        break;
                    case TblID_Main.Person:
                        switch (QryTbl.p_TblID)
                        {
                            case TblID_Main.Cyl:
                                // Person-based results have only a connected list; NotCon is an
                                // empty list.
                                Con = LoadList_Cyl_ByPerson(MasterRec as MyRecMain_Person, Worker);
                                NotCon = new MyList<MyGridRowBase>();
                                return;
                            case TblID_Main.Build:
                                Con = LoadList_Build_ByPerson(MasterRec as MyRecMain_Person, Worker);
                                NotCon = new MyList<MyGridRowBase>();
                                return;
                        }
                        break;
                    case TblID_Main.Key:
                        switch (QryTbl.p_TblID)
                        {
                            case TblID_Main.Cyl:
                                // Key master: cylinders with the Con/NotCon split, buildings as
                                // connected only, and key suitings through the key/cylinder
                                // suiting loader.
                                LoadList_Cyl_ByKey((MyRecMain_Key)MasterRec, Flag, Worker, out Con, out NotCon);
                                return;
                            case TblID_Main.Build:
                                Con = LoadList_Build_ByKey(MasterRec as MyRecMain_Key, Worker);
                                NotCon = new MyList<MyGridRowBase>();
                                return;
                            case TblID_Main.KeySuiting:
                                LoadList_Suiting_ByKeyOrCyl(MasterRec, Flag, Worker, out Con, out NotCon);
                                return;
                        }
                        break;
                    case TblID_Main.Cyl:
                        switch (QryTbl.p_TblID)
                        {
                            case TblID_Main.Key:
                                // Cylinder master: keys with the Con/NotCon split, persons
                                // connected only, and cylinder suitings through the suiting loader
                                // with the side flags.
                                LoadList_Key_ByCyl(MasterRec as MyRecMain_Cyl, Flag, Worker, out Con, out NotCon);
                                return;
                            case TblID_Main.Person:
                                Con = LoadList_Pers_ByCyl(MasterRec as MyRecMain_Cyl, Worker);
                                NotCon = new MyList<MyGridRowBase>();
                                return;
                            case TblID_Main.CylSuiting:
                                LoadList_Suiting_ByKeyOrCyl(MasterRec, Flag, Worker, out Con, out NotCon);
                                return;
                        }
                        break;
                    case TblID_Main.Build:
                        switch (QryTbl.p_TblID)
                        {
                            case TblID_Main.Key:
                                // Building master: keys and persons, both connected only.
                                Con = LoadList_Key_ByBuild(MasterRec as MyRecMain_Build, Worker);
                                NotCon = new MyList<MyGridRowBase>();
                                return;
                            case TblID_Main.Person:
                                Con = LoadList_Pers_ByBuild(MasterRec as MyRecMain_Build, Worker);
                                NotCon = new MyList<MyGridRowBase>();
                                return;
                        }
                        break;
                }

                // Load_One is tested first, so it wins if both flags are set.
                if (IsFlagSet(Flag, LoadRecFlag.Load_One))
                {
                    Con = _LoadRecs_OldStyle(MasterRec.p_Tbl, MasterRec, QryTbl, true, Worker);
                    NotCon = new MyList<MyGridRowBase>();
                }
                else
                    if (IsFlagSet(Flag, LoadRecFlag.Load_Two))
                {
                    Con = _LoadRecs_OldStyle(MasterRec.p_Tbl, MasterRec, QryTbl, true, Worker);
                    NotCon = _LoadRecs_OldStyle(MasterRec.p_Tbl, MasterRec, QryTbl, false, Worker);
                }
                else
                {
                    MyEnvironment.ShowDebugMsgBox("Should not happen");
                    Con = new MyList<MyGridRowBase>();
                    NotCon = new MyList<MyGridRowBase>();
                }
                return;
            }

            Con = new MyList<MyGridRowBase>();
            NotCon = new MyList<MyGridRowBase>();
        }

        /// <summary>
        /// Adds Load_Two to the caller's flags and runs without a worker; a caller that also passes
        /// Load_One gets Load_One behaviour from loaders that test it first.
        /// </summary>
        public void LoadList_TwoGrid(MyDbMaster<TblID_Main, FldID_Main>.MyRecB MasterRec, LoadRecFlag Flag, MyTblMain Tbl, out MyList<MyGridRowBase> Con, out MyList<MyGridRowBase> NotCon)
        {
            _LoadList(MasterRec, Flag | LoadRecFlag.Load_Two, Tbl, null, out Con, out NotCon);
        }

        /// <summary>
        /// Returns only the connected list; NotCon is computed by some loaders and then dropped. A
        /// null master returns an empty list directly.
        /// </summary>
        public MyList<MyGridRowBase> LoadList_OneGrid(MyDbMaster<TblID_Main, FldID_Main>.MyRecB MasterRec, LoadRecFlag Flag, MyTblMain QryTbl, IMyWorker Worker)
        {
            if (MasterRec == null)
                return new MyList<MyGridRowBase>();

            MyList<MyGridRowBase> Con;
            MyList<MyGridRowBase> NotCon;

            _LoadList(MasterRec, Flag, QryTbl, Worker, out Con, out NotCon);

            return Con;
        }

        /// <summary>
        /// For a one-to-one foreign link: Con gives a list with the foreign record or an empty
        /// list; not Con gives every row of ForeignTbl except the first one whose ID matches the
        /// linked record.
        /// </summary>
        public static MyList<MyGridRowBase> LoadRec_SingleCon(MyDbMaster<TblID_Main, FldID_Main>.MyRecB BaseRec, MyTblMain ForeignTbl, bool Con, IMyWorker Worker)
        {
            MyDbMaster<TblID_Main, FldID_Main>.MyRecB ForeignRec = BaseRec.GetForeignRec(ForeignTbl, Worker);

            MyList<MyGridRowBase> FRecs;

            if (Con)
            {
                // Note: Equal Relationship. Only 1 match is allowed
                if (ForeignRec == null)
                    FRecs = new MyList<MyGridRowBase>();
                else
                    FRecs = new MyList<MyGridRowBase>(ForeignRec);
            }
            else
            {
                FRecs = DbM_Cluster.M.LoadList_All(ForeignTbl, Worker);

                if (ForeignRec != null)
                    FRecs.RemoveFirst(row => ((MyDbMaster<TblID_Main, FldID_Main>.MyRecB)row).p_ID == ForeignRec.p_ID);
            }

            return FRecs;
        }

        /// <summary>
        /// Fallback routing by master and query table; Connected selects the connected or the
        /// complementary list. Combinations not listed, including lock system with building or
        /// suiting, return an empty list.
        /// </summary>
        private MyList<MyGridRowBase> _LoadRecs_OldStyle(MyDbMaster<TblID_Main, FldID_Main>.MyTblB MasterTbl, MyDbMaster<TblID_Main, FldID_Main>.MyRecB MasterRec, MyTblMain QryTbl, bool Connected, IMyWorker Worker)
        {
            switch (MasterTbl.p_TblID)
            {
                case TblID_Main.LockSys:
                    switch (QryTbl.p_TblID)
                    {
                        case TblID_Main.Build:
                        case TblID_Main.Suiting:
                            break;
                        case TblID_Main.Key:
                            return LoadList_Key_ByLockSys(MasterRec.p_ID, Connected, Worker);
                        case TblID_Main.Cyl:
                            return LoadList_Cyl_ByLockSys(MasterRec.p_ID, Connected, Worker);
                        case TblID_Main.Order:
                            return LoadList_Order_ByLockSys(MasterRec.p_ID, Connected, Worker);
                        case TblID_Main.KeySuiting:
                            // The suiting loaders here, like the journal loaders below, take no
                            // Connected argument and return the same rows for either value.
                            return LoadList_Suiting_ByLockSys(MyTblMain.p_KeySuiting, MasterRec.p_ID, Worker);
                        case TblID_Main.CylSuiting:
                            return LoadList_Suiting_ByLockSys(MyTblMain.p_CylSuiting, MasterRec.p_ID, Worker);

                    }
                    break;
                case TblID_Main.Person:
                    switch (QryTbl.p_TblID)
                    {
                        case TblID_Main.Key:
                            // Passes OnlyIssued false, so Connected picks either all of the
                            // person's keys or unassigned keys in the status range.
                            return LoadList_Key_ByPerson(MasterRec.p_ID, false, Connected, Worker);
                        case TblID_Main.JourKey:
                            return LoadList_JourKey_ByPerson(MasterRec.p_ID, Worker);
                    }
                    break;
                case TblID_Main.Key:
                    switch (QryTbl.p_TblID)
                    {
                        case TblID_Main.Person:
                            // A key's person is a single link, handled by LoadRec_SingleCon.
                            return LoadRec_SingleCon(MasterRec, QryTbl, Connected, Worker);
                        case TblID_Main.Order:
                            return LoadList_Order_ByKey(MasterRec as MyRecMain_Key, Connected, Worker);
                        case TblID_Main.JourKey:
                            return LoadList_JourKey_ByKey(MasterRec.p_ID, Worker);
                    }
                    break;
                case TblID_Main.Cyl:
                    switch (QryTbl.p_TblID)
                    {
                        case TblID_Main.Build:
                            return LoadList_Build_ByCyl(MasterRec as MyRecMain_Cyl, Connected, Worker);
                        case TblID_Main.JourCyl:
                            return LoadList_JourCyl_ByCyl(MasterRec as MyRecMain_Cyl, Worker);
                        case TblID_Main.Order:
                            return LoadList_Order_ByCyl(MasterRec as MyRecMain_Cyl, Connected, Worker);
                    }
                    break;
                case TblID_Main.Build:
                    if (QryTbl.p_TblID == TblID_Main.Cyl)
                        return LoadList_Cyl_ByBuild(MasterRec as MyRecMain_Build, Connected, Worker);
                    break;
                case TblID_Main.Order:
                    switch (QryTbl.p_TblID)
                    {
                        case TblID_Main.Key:
                            return LoadList_Key_ByOrder(MasterRec as MyRecMain_Order, Connected, Worker);
                        case TblID_Main.Cyl:
                            return LoadList_Cyl_ByOrder(MasterRec as MyRecMain_Order, Connected, Worker);
                        case TblID_Main.JourOrd:
                            return LoadList_JourOrd_ByOrder(MasterRec as MyRecMain_Order, Worker);
                    }
                    break;
            }

            return new MyList<MyGridRowBase>();
        }

        /// <summary>
        /// False for null or for records not implementing IMyRecMain_Protect; otherwise true only
        /// for ProtectType.Protected.
        /// </summary>
        public static bool IsProtected_Rec(MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec)
        {
            IMyRecMain_Protect recProtect = Rec as IMyRecMain_Protect;
            return recProtect != null && recProtect.p_ProtectType == ProtectType.Protected;
        }

        /// <summary>
        /// True if at least one row is protected; an empty list gives false. Each row is cast to
        /// MyRecB.
        /// </summary>
        public static bool IsProtected_AnyRec(MyList<MyGridRowBase> List)
        {
            return List.Any(x => IsProtected_Rec((MyRecB)x));
        }
        #endregion

        #region >GridRow Comparer< 
        /// <summary>
        /// Represents a GridRowBase comparer that supports sortiing of most Tables 
        /// </summary>
        public class MyComparer_GridRowBase_Main : MyComparer_GridRowBase
        {
            /// <summary>
            /// Passes flag and sort fields to the base comparer; only GetSortFld is customised.
            /// </summary>
            public MyComparer_GridRowBase_Main(ComparerFlag Flag, MyList<MySortFldB> SortFld)
                : base(Flag, SortFld)
            { }

            /// <summary>
            /// Resolves a sort field into up to two fields on the destination table (A and B sides)
            /// plus the foreign keys that reach them when the field lives in another table. Outputs
            /// start as null and are set only when a field is found; lookup failures show a debug
            /// message and leave the affected outputs null.
            /// </summary>
            public override void GetSortFld(MyTblB Base_Tbl, MySortFldB SortFld, out MyFldB FldA, out MyFldB FldA_ForeignKey, out MyFldB FldB, out MyFldB FldB_ForeignKey)
            {
                MyTblMain Destination_Tbl = (MyTblMain)Base_Tbl;

                MyFldMain fldX = (MyFldMain)SortFld.m_Fld;
                MyFldMain fld = null;
                MyFldMain fldA = null;
                MyFldMain fldB = null;

                // fld is null at these assignments, so all four outputs start as null.
                FldB = null;
                FldA = fld;
                fld = null;
                FldB_ForeignKey = null;
                FldA_ForeignKey = fld;

                bool OtherProcess = false;
                switch (Destination_Tbl.p_TblID)
                {
                    case TblID_Main.JourKey:
                    case TblID_Main.JourCyl:
                    case TblID_Main.JourOrd:
                        // For journal tables a field that already belongs to a journal table is
                        // used directly.
                        if (fldX.p_Tbl.p_IsJour)
                        {
                            // ... already a jour field, use it as is
                            fldA = fldX;
                            break;
                        }

                        // for A/B Cyl fields, we can lookup jour fields
                        Tuple<FldID_Main, FldID_Main> sideAB;
                        // An A/B field pair is mapped side by side through this journal table's
                        // original-to-journal dictionary; a mapping is accepted only when it
                        // yields a single journal field (m_FldB null).
                        if (MyFldMain.m_Dict_SideAB.TryGetValue(fldX.p_FldID, out sideAB))
                        {
                            MyJourAB jourAB;
                            if (MyJourInfo.m_Dict_Orig2Jour[Destination_Tbl.p_TblID].TryGetValue(MyFldMain.Get(sideAB.Item1), out jourAB))
                            {
                                if (jourAB.m_FldB == null)
                                    fldA = jourAB.m_FldA;
                                else
                                    MyEnvironment.ShowDebugMsgBox();
                            }
                            else
                                MyEnvironment.ShowDebugMsgBox();

                            if (MyJourInfo.m_Dict_Orig2Jour[Destination_Tbl.p_TblID].TryGetValue(MyFldMain.Get(sideAB.Item2), out jourAB))
                            {
                                if (jourAB.m_FldB == null)
                                    fldB = jourAB.m_FldA;
                                else
                                    MyEnvironment.ShowDebugMsgBox();
                            }
                            else
                                MyEnvironment.ShowDebugMsgBox();
                        }
                        else
                        {
                            // fallback for non-A/B fields (prob. not required but keept for safety)
                            MyJourAB jourAB;
                            // Fields outside the A/B dictionary take both journal fields of their
                            // mapping directly.
                            if (MyJourInfo.m_Dict_Orig2Jour[Destination_Tbl.p_TblID].TryGetValue(fldX, out jourAB))
                            {
                                fldA = jourAB.m_FldA;
                                fldB = jourAB.m_FldB;
                            }
                            else
                                MyEnvironment.ShowDebugMsgBox();
                        }
                        break;
                    case TblID_Main.Key:
                        // Sorting keys by the unique key-suiting display uses the key's own
                        // description field.
                        if (fldX.p_FldID == FldID_Main.KeySuiting_Unique_VirtDisp)
                        {
                            fldA = MyRecMain_Key.Fld_Desc_VirtDisp;
                            fldB = null;
                        }
                        else
                            OtherProcess = true;
                        break;
                    case TblID_Main.Cyl:
                        // The cylinder counterpart maps to the cylinder's side A and side B
                        // descriptions.
                        if (fldX.p_FldID == FldID_Main.CylSuiting_Unique_VirtDisp)
                        {
                            fldA = MyRecMain_Cyl.Fld_Desc_VirtDispA;
                            fldB = MyRecMain_Cyl.Fld_Desc_VirtDispB;
                        }
                        else
                            OtherProcess = true;
                        break;
                    default:
                        OtherProcess = true;
                        break;
                }

                if (OtherProcess)
                {
                    // ... Handle A-B fields
                    Tuple<FldID_Main, FldID_Main> sideAB;
                    // Outside the special cases, an A/B field resolves to its two side fields.
                    if (MyFldMain.m_Dict_SideAB.TryGetValue(fldX.p_FldID, out sideAB))
                    {
                        fldA = MyFldMain.Get(sideAB.Item1);
                        fldB = MyFldMain.Get(sideAB.Item2);

                        // When the field's write table differs from the destination's, exactly one
                        // foreign key from the destination to that table must exist and serves
                        // both sides; none or several gives a debug message.
                        if (Destination_Tbl.p_Tbl_Write != fldX.p_Tbl.p_Tbl_Write)
                        {
                            // In case that destination table does not match with where the A/B fields belong
                            // we take the A/B fields from the destination table instead.
                            MyList<MyFldB> FldList_ForeignKey;
                            if (Destination_Tbl.m_FldDict_ForeignKey.TryGetValue(fldX.p_Tbl.p_Tbl_Write, out FldList_ForeignKey))
                            {
                                if (FldList_ForeignKey.Count == 1)
                                    FldA_ForeignKey = FldB_ForeignKey = FldList_ForeignKey[0];
                                else
                                    MyEnvironment.ShowDebugMsgBox();
                            }
                            else
                                MyEnvironment.ShowDebugMsgBox();
                        }
                    }
                    else
                    {
                        // ... let's see if it is a foreign key
                        if (Destination_Tbl.p_Tbl_Write != fldX.p_Tbl.p_Tbl_Write)
                        {
                            // ... in case that destination table does not match with where the fields belong
                            MyList<MyFldB> FldList_ForeignKey;
                            // Non-A/B field of another table: one foreign key sorts by that field
                            // through it; two foreign keys use the same field through each key as
                            // side A and side B.
                            if (Destination_Tbl.m_FldDict_ForeignKey.TryGetValue(fldX.p_Tbl.p_Tbl_Write, out FldList_ForeignKey))
                            {
                                switch (FldList_ForeignKey.Count)
                                {
                                    case 1:
                                        fldA = fldX;
                                        FldA_ForeignKey = FldList_ForeignKey[0];
                                        break;
                                    case 2:
                                        fldA = fldX;
                                        FldA_ForeignKey = FldList_ForeignKey[0];
                                        fldB = fldX;
                                        FldB_ForeignKey = FldList_ForeignKey[1];
                                        break;
                                    default:
                                        MyEnvironment.ShowDebugMsgBox();
                                        break;
                                }
                            }
                            else
                                MyEnvironment.ShowDebugMsgBox();
                        }
                        else
                            // ... plain 1:1 field
                            fldA = fldX;
                    }
                }

                // Only non-null results replace the null defaults.
                if (fldA != null)
                    FldA = fldA;

                if (fldB != null)
                    FldB = fldB;
            }
        }
        #endregion
        #endregion

        #region >Misc, Fld Values<
        /// <summary>
        /// Comma-separated integer values of the mechanical and nonspecific key types, inserted
        /// directly into the IN(...) clause of the key candidate query.
        /// </summary>
        private static string m_KeyType_Mech = string.Format("{0}, {1}", (int)KeyType.Mech, (int)KeyType.Nonspecific);
        /// <summary>
        /// Cylinder types accepted as side-A candidates, formatted the same way for the side-A IN
        /// clause.
        /// </summary>
        private static string m_CylType_MechSideA = string.Format("{0}, {1}, {2}, {3}, {4}, {5}", (int)CylType.TypeAMech, (int)CylType.TypeAPrepBoth, (int)CylType.TypeBMech, (int)CylType.TypeZNAPreA, (int)CylType.TypeZNAPreB, (int)CylType.TypeZNAMech);
        /// <summary>
        /// Cylinder types accepted as side-B candidates; both values also appear in the side-A
        /// list.
        /// </summary>
        private static string m_CylType_MechSideB = string.Format("{0}, {1}", (int)CylType.TypeBMech, (int)CylType.TypeZNAMech);
        #endregion
    }
}
