/*
 * Keeps a static, process-wide cache of lock systems keyed by record id, each held as a
 * MyLockSys_CacheItem that owns per-table record dictionaries (Suiting, Cyl, Key, CylSuiting,
 * KeySuiting, Epos). Readers reach an item through TryGet, which forces the item to load before
 * returning it, and then pull filtered lists from its dictionaries. The OnEvent_Ins, OnEvent_Del
 * and OnEvent_Upd handlers keep the cached items in step with database changes. They also update a
 * lazily built user-defined sort index for Key and Cyl rows. SaveChangedValues writes changed lock
 * system state back to the lock system record. The remaining classes are small data holders for
 * overview height groups, filter elements, record positions and per-structure display state.
 */
using System.Collections.Generic;
using System.Linq;
using CommonClasses;
using CommonControls;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.DataBase
{
    using MyDbB = MyDbMaster<TblID_Main, FldID_Main>;

    public class MyLockSys_Cache
    {
        /// <summary>
        /// Maps lock system id to its cache item. Entries are added only by OnEvent_Ins for LockSys
        /// records, and removed by OnEvent_Del or Clear.
        /// </summary>
        private static MyDictionary<int, MyLockSys_CacheItem> m_Dict = new MyDictionary<int, MyLockSys_CacheItem>();
        public static bool m_lock_KeyLink_Ensure_YN_CylSuiting = false;
        /// <summary>
        /// Per table (Key or Cyl), every cached row of that table across all lock systems, keyed by
        /// record id and ordered by the comparer below (ordinal p_SortKey). A table's entry exists
        /// only after GetDict_UserDefSort has built it. The event handlers update an entry only
        /// once it exists.
        /// </summary>
        private static MyDictionary<TblID_Main, MySortedDictionary< int,MyGridRowBase>> m_dict_UserDefSort = new MyDictionary<TblID_Main, MySortedDictionary<int, MyGridRowBase>>();
        // user defined sort
        private static IComparer<MyGridRowBase> m_comparer_UserDefSort_KeyOrCyl = new MyComparer_WithDelegate<MyGridRowBase>((A, B) => string.CompareOrdinal( ((IMyRecMain_KeyOrCyl)A).p_SortKey, ((IMyRecMain_KeyOrCyl)B).p_SortKey));
        /// <summary>
        /// Counts registered lock systems only; it does not force any item to load.
        /// </summary>
        public static bool HasLockSys
        {
            get { return m_Dict.Count > 0;}
        }
        /// <summary>
        /// Resets all static state. The user sort index is rebuilt from the current items on the
        /// next GetDict_UserDefSort call.
        /// </summary>
        public static void Clear()
        {
            m_Dict.Clear();
            m_lock_KeyLink_Ensure_YN_CylSuiting = false;
            m_dict_UserDefSort.Clear();
        }

        /// <summary>
        /// Builds the sort index for a table on first request and returns the cached one
        /// afterwards. Building calls TryGet for every lock system, so it forces every item to
        /// load.
        /// </summary>
        private static MySortedDictionary<int, MyGridRowBase> GetDict_UserDefSort(MyTblMain_Module tbl)
        {
            MySortedDictionary<int, MyGridRowBase> dict;
            if (! m_dict_UserDefSort.TryGetValue(tbl.p_TblID, out dict))
            {
                dict = new MySortedDictionary<int, MyGridRowBase>();
                // The new dictionary is registered before it is filled, so the entry exists even
                // if no lock system contributes rows.
                m_dict_UserDefSort.Add(tbl.p_TblID, dict);
                // insert items
                foreach(int locksys_id in GetList_LockSys().Select(x=> ((MyRecMain_LockSys)x).p_ID))
                {
                    if (TryGet(locksys_id, out MyLockSys_CacheItem item))
                    {
                        foreach (MyGridRowBase crec in item.GetList(tbl.p_TblID))
                        {
                            dict.Add(((MyDbB.MyRecB)crec).p_ID, crec);
                        }
                    }
                }

                // The comparer is set and the list sorted by p_SortKey, so the BinarySearch in
                // FindNextRec_UserDefSort runs on ordered data.
                dict.p_Comparer = m_comparer_UserDefSort_KeyOrCyl;
                dict.p_List.SortExt(m_comparer_UserDefSort_KeyOrCyl);

            }
            return dict;
        }



        /// <summary>
        /// Returns the row after rec in user-defined sort order, or null when rec is null, the
        /// table has no user sort, rec is not found or rec is last. Key and Cyl rows use the global
        /// sorted list across all lock systems. Suiting rows ask their own lock system's item.
        /// </summary>
        public static MyDbB.MyRecB FindNextRec_UserDefSort(MyTblMain_Module tbl, MyDbB.MyRecB rec)
        {
            if (!tbl.p_CanHaveUserDefSort) return null;
            if (rec == null) return null;
            switch (tbl.p_TblID)
            {
                case TblID_Main.Key:
                case TblID_Main.Cyl:
                        MySortedDictionary<int, MyGridRowBase> dict_user = GetDict_UserDefSort(tbl);
                        // The search matches by p_SortKey. Example: sort keys "A1","A2","B1". A
                        // rec with "A2" is found at 1 and "B1" is returned. A rec with "B1" is
                        // found at 2, 3 is not below Count 3, so the method returns null.
                        int i = dict_user.p_List.BinarySearch((MyGridRowBase)rec, m_comparer_UserDefSort_KeyOrCyl);
                        if (i >= 0)
                        {
                            int i2 = i + 1;
                            if (i2 < dict_user.p_List.Count)
                            {
                                return (MyDbB.MyRecB)dict_user.p_List[i2];
                            }
                        }
                    break;
                case TblID_Main.CylSuiting:
                case TblID_Main.KeySuiting:
                        // The cast assumes a suiting table row is a MyRecMain_Suiting so its lock
                        // system id can be read.
                        if (TryGet(((MyRecMain_Suiting)rec).p_LockSysID, out MyLockSys_CacheItem item))
                        {
                            return item.FindNextRec_UserDefSort(tbl, rec);
                        }
                    break;
                default:
                    MyEnvironment.ShowDebugMsgBox();
                    break;
            }
            return null;
        }

        /// <summary>
        /// Forwards to every registered item without going through TryGet, so no item is
        /// force-loaded here.
        /// </summary>
        public static void KeyLink_Ensure_YN_CylSuiting()
        {
            foreach (MyLockSys_CacheItem item in m_Dict.Values)
            {
                item.KeyLink_Ensure_YN_CylSuiting();
            }
        }

        /// <summary>
        /// For each item, compares the current lock system state with the snapshot taken at load
        /// time. Only when it differs is the state copied onto the record's container and the
        /// record updated with UpdFlag.NoSqlTransaction.
        /// </summary>
        public static void SaveChangedValues()
        {
            foreach (MyLockSys_CacheItem item in m_Dict.Values)
            {
                bool db_update = false;
                
                // locksystate
                if (item.m_locksysState.HasChanged(item.m_locksysStateInit))
                {
                    item.m_rec_locksys.p_Container.p_Status = item.m_locksysState;
                    db_update = true;
                }

                // db update
                if (db_update)
                {
                    item.m_rec_locksys.UpdateRec(UpdFlag.NoSqlTransaction);
                }
            }
        }


        /// <summary>
        /// Returns a new list of the cached lock system records in dictionary enumeration order;
        /// items are not loaded.
        /// </summary>
        public static MyList<MyGridRowBase> GetList_LockSys()
        {
            return new MyList<MyGridRowBase>(m_Dict.Values.Select(x=>x.m_rec_locksys));
        }

        /// <summary>
        /// Only the six listed child tables are served. An unlisted table or an unknown lock system
        /// reaches the debug box and gets an empty list rather than null.
        /// </summary>
        public static MyList<MyGridRowBase> GetList(int lockSysID, TblID_Main tbl_id)
        {
            switch (tbl_id)
            {
                case TblID_Main.Suiting:
                case TblID_Main.Cyl:
                case TblID_Main.CylSuiting:
                case TblID_Main.Key:
                case TblID_Main.KeySuiting:
                case TblID_Main.Epos:
                    if (TryGet(lockSysID, out MyLockSys_CacheItem item))
                    {
                        return item.GetList(tbl_id);
                    }
                    break;
            }
            MyEnvironment.ShowDebugMsgBox();
            return new MyList<MyGridRowBase>();
        }
        public static MyList<MyGridRowBase> GetList( MyRecMain_LockSys locksys, TblID_Main tbl_id)
        {
            return GetList(locksys.p_ID, tbl_id);
        }
        /// <summary>
        /// A null key yields an empty dictionary. Otherwise the key's own lock system and its
        /// EposMediaType_Article select the entry.
        /// </summary>
        public static MySortedDictionary<int, MyComboBoxItem> GetEposList_ComboBox( MyRecMain_Key recKey)
        {
            if (recKey == null) return new MySortedDictionary<int, MyComboBoxItem>();
            return GetEposList_ComboBox(recKey==null? null : recKey.GetForeignRec_LockSys(), recKey.EposMediaType_Article);
        }
        /// <summary>
        /// Returns the item's dictionary for the given media type when present. A null or uncached
        /// lock system, or a type with no entry, yields a fresh empty dictionary.
        /// </summary>
        public static MySortedDictionary<int, MyComboBoxItem> GetEposList_ComboBox( MyRecMain_LockSys recLockSys, EposMediaType eposType)
        {
            if (recLockSys != null && TryGet(recLockSys, out MyLockSys_CacheItem item))
            {
                if (item.GetEposComboBoxDict().TryGetValue(eposType, out MySortedDictionary<int, MyComboBoxItem> dict))
                {
                    return dict;
                }
            }
            return new MySortedDictionary<int, MyComboBoxItem>();
        }
        /// <summary>
        /// Collects the distinct suiting rows referenced by the given keys or cylinders through
        /// p_SuitingA_ID and p_SuitingB_ID. An id of 0 means no suiting, and an id missing from the
        /// table is skipped. Example: cylinders with (A=5,B=7) and (A=5,B=0) give suitings 5 and 7
        /// once each, since TryAdd ignores the repeated 5.
        /// </summary>
        public static MyList<MyGridRowBase> GetList_SuitingByKeyOrCylList(MyRecMain_LockSys locksys, IEnumerable<MyGridRowBase> keyOrCylCollection, TblID_Main tbl_id)
        {
            if (tbl_id == TblID_Main.CylSuiting || tbl_id == TblID_Main.KeySuiting)
            {
                if (TryGet(locksys, out MyLockSys_CacheItem item_locksys))
                {
                    using (MyDictionary<int, MyGridRowBase> dict = new MyDictionary<int, MyGridRowBase>())
                    {
                        foreach(  IMyRecMain_KeyOrCyl rec in keyOrCylCollection)
                        {
                            {
                                int a_id = rec.p_SuitingA_ID;
                                if (a_id != 0)
                                {
                                    if (item_locksys.m_Dict[tbl_id].TryGetValue(a_id, out MyDbB.MyRecB rec_a))
                                    {
                                        dict.TryAdd(rec_a.p_ID, rec_a);
                                    }
                                }
                            }
                            {
                                int b_id = rec.p_SuitingB_ID;
                                if (b_id != 0)
                                {
                                    if (item_locksys.m_Dict[tbl_id].TryGetValue(b_id, out MyDbB.MyRecB rec_b))
                                    {
                                        dict.TryAdd(rec_b.p_ID, rec_b);
                                    }
                                }
                            }
                        }
                        // The result list is built from the dictionary values while still inside
                        // the using block, before the temporary dictionary is disposed.
                        return new MyList<MyGridRowBase>( dict.Values);
                    }
                }
            }
            MyEnvironment.ShowDebugMsgBox();
            return new MyList<MyGridRowBase>();
        }
        /// <summary>
        /// The reverse lookup: returns every cached key or cylinder whose A or B suiting id is one
        /// of the ids in suiting_list. Example: suiting ids {5}; a key with A=3,B=5 matches, a key
        /// with A=3,B=4 does not.
        /// </summary>
        public static MyList<MyGridRowBase> GetList_KeyOrCylBySuitingList(MyRecMain_LockSys locksys, IEnumerable<MyGridRowBase> suiting_list, TblID_Main tbl_id)
        {
            if (tbl_id == TblID_Main.Cyl || tbl_id == TblID_Main.Key)
            {
                if (TryGet(locksys, out MyLockSys_CacheItem item_locksys))
                {
                    using (MyHashSet<int> hash = new MyHashSet<int>(suiting_list.Select(x => ((MyDbB.MyRecB)x).p_ID)))
                    {
                        return new MyList<MyGridRowBase>(item_locksys.m_Dict[tbl_id]
                            .Values
                            .Where(y => 
                            { 
                                IMyRecMain_KeyOrCyl kc = ((IMyRecMain_KeyOrCyl)y); 
                                return hash.Contains(kc.p_SuitingA_ID) || hash.Contains(kc.p_SuitingB_ID);
                            }));
                    }
                }
            }
            MyEnvironment.ShowDebugMsgBox();
            return new MyList<MyGridRowBase>();
        }









        /// <summary>
        /// Loads the order's lock system from the database, not from the cache, then scans the
        /// cached Key and Cyl rows for ones carrying this order id. Both flags stay false when
        /// there is no lock system or it is not cached.
        /// </summary>
        public static void Get_OrderInfo(MyRecMain_Order order, out MyRecMain_LockSys locksys, out bool hasKey, out bool hasCyl)
        {
            locksys = DbM_Cluster.M.LoadRec_LockSys_ByOrder(order, null);
            hasKey = false;
            hasCyl = false;
            if (locksys == null) return;
            if (!TryGet(locksys, out MyLockSys_CacheItem item)) return;
            hasKey = item.m_Dict[TblID_Main.Key].Values.Any(x => ((IMyRecMain_KeyOrCyl)x).p_OrderID == order.p_ID);
            hasCyl = item.m_Dict[TblID_Main.Cyl].Values.Any(x => ((IMyRecMain_KeyOrCyl)x).p_OrderID == order.p_ID);
        }
        

        /// <summary>
        /// tblID indexes item.m_Dict directly and every row is cast to IMyRecMain_KeyOrCyl. An
        /// uncached lock system returns an empty list.
        /// </summary>
        public static MyList<MyGridRowBase> GetList_KeyOrCyl_ByLockSysAndOrder(MyRecMain_LockSys locksys, MyRecMain_Order order, TblID_Main tblID)
        {
            MyList<MyGridRowBase> list = new MyList<MyGridRowBase>();
            if( TryGet(locksys, out MyLockSys_CacheItem item))
            {
                list.AddRange(item.m_Dict[tblID].Values.Where(x => ((IMyRecMain_KeyOrCyl)x).p_OrderID == order.p_ID));
            }
            return list;
        }


        /// <summary>
        /// Reacts to a record inserted into the database. A LockSys record gets a new cache item; a
        /// duplicate id shows the debug box and leaves the existing item in place.
        /// </summary>
        public static void OnEvent_Ins(MyDbB.MyRecB rec, InsFlag flag)
        {
            switch (rec.p_TblID)
            {
                case TblID_Main.LockSys:
                    {
                        MyLockSys_CacheItem item = new MyLockSys_CacheItem((MyRecMain_LockSys)rec);
                        if( !m_Dict.TryAdd(rec.p_ID, item))
                        {
                            MyEnvironment.ShowDebugMsgBox();
                            return;
                        }
                    }
                    break;
                case TblID_Main.Suiting:
                case TblID_Main.Cyl:
                case TblID_Main.Key:
                    // Child rows go into the owning item only when it resolves and reports
                    // IsLoaded.
                    if (TryGet(((IMyRecMain_KeyOrCylOrSuiting)rec).p_LockSysID, out MyLockSys_CacheItem item2) && item2.IsLoaded)
                    {
                        item2.Ins(rec);
                    }

                    // user defined sort
                    switch (rec.p_TblID)
                        {
                            case TblID_Main.Suiting:
                                {
                                    MyRecMain_Suiting recSuiting = (MyRecMain_Suiting)rec;
                                    // For suitings, the owning item keeps its own user sort, found
                                    // by comparing each item's lock system id.
                                    foreach (MyLockSys_CacheItem item in m_Dict.Values.Where( x=> x.m_rec_locksys.p_ID == recSuiting.p_LockSysID))
                                    {
                                        item.Ins_UserDefSort(rec);
                                    }
                                }
                                break;
                            default:
                                // For Key and Cyl, the global index is touched only if already
                                // built. TryAddOrModify lets the re-insert done by OnEvent_Upd
                                // replace the stored row.
                                if ( m_dict_UserDefSort.TryGetValue(rec.p_TblID, out MySortedDictionary<int, MyGridRowBase> dict_user))
                                {
                                    dict_user.TryAddOrModify( rec.p_ID, rec );
                                }
                                break;
                        }
                    break;
                case TblID_Main.Epos:
                    if (TryGet(((MyRecMain_Epos)rec).p_LockSysID, out MyLockSys_CacheItem item3) && item3.IsLoaded)
                    {
                        item3.Ins(rec);
                    }
                    // user defined sort
                    // not needed
                    break;
                default:
                    // 다른 테이블은 처리할 필요가 없다.
                    break;
            }
        }
        /// <summary>
        /// Reacts to a deleted record. A LockSys removal drops its whole cache item; a missing id
        /// shows the debug box.
        /// </summary>
        public static void OnEvent_Del(MyDbB.MyRecB rec, DelFlag flag)
        {
            switch(rec.p_TblID)
            {
                case TblID_Main.LockSys:
                    if (!m_Dict.TryRemove(rec.p_ID))
                    {
                        MyEnvironment.ShowDebugMsgBox();
                        return;
                    }
                    break;
                case TblID_Main.Suiting:
                case TblID_Main.Cyl:
                case TblID_Main.Key:
                case TblID_Main.Epos:
                     // 모든 locksys의 해당 항목 삭제 시도
                     // 어디에 속한 항목인지 모르기 때문에 모두 검색해서 지우려고 시도해본다                    
                    foreach (MyLockSys_CacheItem item in m_Dict.Values.Where(x => x.IsLoaded))
                    {
                        item.Del(rec);
                    }

                    // Epos rows fall to the default branch, but m_dict_UserDefSort only ever gets
                    // Key or Cyl entries, so nothing is removed for them.
                    switch (rec.p_TblID)
                    {
                        case TblID_Main.Suiting:
                            {
                                MyRecMain_Suiting recSuiting = (MyRecMain_Suiting)rec;
                                foreach (MyLockSys_CacheItem item in m_Dict.Values.Where(x => x.m_rec_locksys.p_ID == recSuiting.p_LockSysID))
                                {
                                    item.Del_UserDefSort(rec);
                                }
                            }
                            break;
                        default:
                            if (m_dict_UserDefSort.TryGetValue(rec.p_TblID, out MySortedDictionary<int, MyGridRowBase> dict_user))
                            {
                                dict_user.TryRemove(rec.p_ID);
                            }
                            break;
                    }
                    break;
                // Unlike OnEvent_Ins, an unexpected table here shows the debug box.
                default:
                    // 다른 테이블은 처리할 필요가 없다.
                    MyEnvironment.ShowDebugMsgBox();
                    break;
            }
        }
        /// <summary>
        /// Reacts to an updated record. A LockSys update swaps the record reference kept in its
        /// item. Child rows are deleted and re-inserted so that the item dictionaries and sort
        /// indexes drop the old values and take the new ones.
        /// </summary>
        public static void OnEvent_Upd(MyDbB.MyRecB rec, UpdFlag flag)
        {
            switch (rec.p_TblID)
            {
                case TblID_Main.LockSys:
                    if (m_Dict.TryGetValue(rec.p_ID, out MyLockSys_CacheItem item))
                    {
                        item.m_rec_locksys = (MyRecMain_LockSys)rec;
                    }
                    else
                    {
                        MyEnvironment.ShowDebugMsgBox();
                    }
                    break;
                case TblID_Main.Suiting:
                case TblID_Main.Epos:
                    // Delete runs first so the row is removed from every loaded item, including
                    // one it may no longer belong to, before being inserted under its current lock
                    // system.
                    OnEvent_Del(rec, DelFlag.None);
                    OnEvent_Ins(rec, InsFlag.None);
                    break;
                case TblID_Main.Cyl:
                case TblID_Main.Key:
                    // upd은 ids가 바뀌기 때문에
                    OnEvent_Del(rec, DelFlag.None);
                    OnEvent_Ins(rec, InsFlag.None);

                    IMyRecMain_KeyOrCyl rec_kc = rec as IMyRecMain_KeyOrCyl;
                    if( rec_kc!=null)
                    {
                        

                        // After re-insertion, the recent type and, only with
                        // UpdFlag.Article_Changed, the recent article are stored in the lock
                        // system state. That state now differs from its snapshot, so a later
                        // SaveChangedValues writes it to the database.
                        if (TryGet(rec_kc.p_LockSysID, out MyLockSys_CacheItem item2))
                        {
                            // LockSysState에 관련 정보를 보관함. 그래서 기종변경 시 체결하기 쉽게 함
                            MyKeyOrCylTypeInfo info = rec_kc.GetTypeInfo();
                            bool article_modified = MyDbMaster<TblID_Main, FldID_Main>.MyDbB.IsUpdFlagSet(flag, UpdFlag.Article_Changed);
                            switch (rec.p_TblID)
                            {
                                case TblID_Main.Cyl:
                                    if (article_modified)
                                    {
                                        item2.m_locksysState.p_RecentArticle_Cyl = rec_kc.p_Article;
                                    }
                                    item2.m_locksysState.p_RecentType_Cyl = (CylType)info.m_Type;
                                    break;
                                case TblID_Main.Key:
                                    if ( article_modified)
                                    {
                                        item2.m_locksysState.p_RecentArticle_Key = rec_kc.p_Article;
                                    }
                                    item2.m_locksysState.p_RecentType_Key = (KeyType)info.m_Type;
                                    break;
                                default:
                                    MyEnvironment.ShowDebugMsgBox();
                                    break;
                            }
                        }
                    }
                    break;
                default:
                    // 다른 테이블은 처리할 필요가 없다.
                    MyEnvironment.ShowDebugMsgBox();
                    break;
            }
        }

       

        /// <summary>
        /// A null lock system returns false with item null, and no debug box is shown.
        /// </summary>
        public static bool TryGet(MyRecMain_LockSys locksys, out MyLockSys_CacheItem item)
        {
            item = null;
            if (locksys == null) return false;
            return TryGet(locksys.p_ID, out item);
        }
        /// <summary>
        /// Every cache read goes through here. Id 0 returns false silently, while an unknown
        /// non-zero id shows the debug box and returns false. A found item is force-loaded before
        /// true is returned, so callers always get a loaded item.
        /// </summary>
        public static bool TryGet(int locksys_id, out MyLockSys_CacheItem item)
        {
            item = null;
            if (locksys_id != 0)
            {
                if( m_Dict.TryGetValue(locksys_id, out item))
                {
                    item.ForceLoad();
                    return true;
                }
                else
                {
                    MyEnvironment.ShowDebugMsgBox();
                }
            }
            return false;
        }

        
    }

    


    /// <summary>
    /// Holds one height group entry: its number, whether it is selected, and its height. IsEqual
    /// compares all three fields by value.
    /// </summary>
    public class MyOverviewHG
    {
        public int HG;
        public bool Selected;
        public int Height;
        public MyOverviewHG( int hg, bool selected, int height)
        {
            HG = hg;
            Selected = selected;
            Height = height;
        }

        public bool IsEqual(MyOverviewHG item)
        {
            return HG == item.HG
                && Selected == item.Selected
                && Height == item.Height;
        }
    }

    /// <summary>
    /// Pairs an object type with its selection flag.
    /// </summary>
    public class MyFilterElem
    {
        public StuObjType ObjType;
        public bool Selected;
        public MyFilterElem(StuObjType objType, bool selected)
        {
            ObjType = objType;
            Selected = selected;
        }
    }
    /// <summary>
    /// Holds a record's flag and object type plus position values hg, g and pos. The shorter
    /// constructors set the omitted trailing values to 0. Example: (type, flag, 3) gives hg 3, g 0,
    /// pos 0.
    /// </summary>
    public class MyRecItem
    {
        public RecFlag m_flag;
        public StuObjType m_objtype;
        public long m_hg;
        public long m_g;
        public long m_pos;
        public MyRecItem(StuObjType obj_type, RecFlag flag)
        {
            m_objtype = obj_type;
            m_flag = flag;
            m_hg = 0;
            m_g = 0;
            m_pos = 0;
        }
        public MyRecItem(StuObjType obj_type, RecFlag flag, long hg)
        {
            m_objtype = obj_type;
            m_flag = flag;
            m_hg = hg;
            m_g = 0;
            m_pos = 0;
        }
        public MyRecItem(StuObjType obj_type, RecFlag flag, long hg, long g)
        {
            m_objtype = obj_type;
            m_flag = flag;
            m_hg = hg;
            m_g = g;
            m_pos = 0;
        }
        public MyRecItem(StuObjType obj_type, RecFlag flag, long hg, long g, long pos)
        {
            m_objtype = obj_type;
            m_flag = flag;
            m_hg = hg;
            m_g = g;
            m_pos = pos;
        }
    }
    /// <summary>
    /// Holds the display state of one structure view. The constructor sets defaults from the id:
    /// key in line on, numbering off, and both last record ids 0. The show flags depend on the id.
    /// </summary>
    public class MyStructItem_State
    {
        public StructItemID m_id;
        public bool m_key_in_line;
        public bool m_show_key;
        public bool m_show_cyl;
        public bool m_show_hor_numbers;
        public bool m_show_ver_numbers;
        public int m_last_rec_id_key;
        public int m_last_rec_id_cyl;
        public MyStructItem_State(StructItemID id)
        {
            m_id = id;
            m_key_in_line = true;
            m_show_hor_numbers = false;
            m_show_ver_numbers = false;
            m_last_rec_id_key = 0;
            m_last_rec_id_cyl = 0;
            // Example: Key_YN and Key_YN_HG show cylinders but not keys, Cyl_ES_G shows keys but
            // not cylinders, and Cyl_YN shows neither. An unlisted id shows the debug box and
            // falls back to showing both.
            switch (id)
            {
                case StructItemID.Key_GHS:
                case StructItemID.Key_Free_GHS:
                case StructItemID.Key_Free_HG:
                case StructItemID.Cyl_YN:
                case StructItemID.Cyl_YN_HG:
                    m_show_key = false;
                    m_show_cyl = false;
                    break;
                case StructItemID.Key_YN:
                case StructItemID.Key_YN_HG:
                    m_show_key = false;
                    m_show_cyl = true;
                    break;
                case StructItemID.Key_Free_G:
                case StructItemID.Cyl_ES_GHS:
                case StructItemID.Cyl_ES_HG:
                case StructItemID.Cyl_ES_G:
                    m_show_key = true;
                    m_show_cyl = false;
                    break;
                case StructItemID.Key:
                case StructItemID.Key_Error:
                case StructItemID.Key_Elec:
                case StructItemID.Key_Overview:
                case StructItemID.Key_HG:
                case StructItemID.Cyl:
                case StructItemID.Cyl_Error:
                case StructItemID.Cyl_Elec:
                case StructItemID.Cyl_Overview:
                case StructItemID.Cyl_HG:
                    m_show_key = true;
                    m_show_cyl = true;
                    break;
                case StructItemID.Mixed_Overview:
                    m_show_key = true;
                    m_show_cyl = true;
                    break;
                default:
                    MyEnvironment.ShowDebugMsgBox();
                    m_show_key = true;
                    m_show_cyl = true;
                    break;
            }
        }
    }
}
