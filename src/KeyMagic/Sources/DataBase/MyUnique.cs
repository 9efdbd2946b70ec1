/*
 * Keeps an in-memory index of suiting records, grouped first by lock system ID and then by
 * structure value, so that records sharing one structure inside a lock system can be found
 * quickly. OnDbEvent keeps the index in step with the Suiting table by sending inserts, updates
 * and deletes to TryAdd, TryUpd and TryRem. The lookup methods take the items stored under one
 * structure and filter them by cylinder or key suiting type, depending on the table asking. They
 * then fetch the matching records from the cluster cache by ID. All state lives in one static
 * dictionary, which Clear disposes and empties.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CommonClasses;

namespace KeyMagic.Sources.DataBase
{
    #region

    public static class MyUnique
    {
        /// <summary>
        /// Outer map from lock system ID to a dictionary keyed by suiting ID, from which the
        /// lookups below fetch the item list for one MyCont_Struct value; items hold only the
        /// record ID and type, never the record itself.
        /// </summary>
        static MyDictionary<int, MyDuplicateValuesDictionary<int,
                              MyCont_Struct, SuitingItem>> m_Dict =
            new MyDictionary<int, MyDuplicateValuesDictionary
                                 <int, MyCont_Struct, 
                                  SuitingItem>>();

        public static void TryAdd(int LockSysID, int SuitingID,
            MyCont_Struct Suiting_Struct, SuitingType Type)
        {
            MyDuplicateValuesDictionary<int, MyCont_Struct,
                                SuitingItem> Suitings;
            // Creates the per-lock-system dictionary on first use, so an add for a lock system not
            // seen before still records the item.
            if (m_Dict.TryGetValue(LockSysID, out Suitings) == false)
            {
                Suitings = new MyDuplicateValuesDictionary
                               <int, MyCont_Struct,
                                SuitingItem>();
                m_Dict.Add(LockSysID, Suitings);
            }
            Suitings.TryAdd(SuitingID, Suiting_Struct,
                new SuitingItem(SuitingID, Type));
        }

        public static void TryRem(int LockSysID, int SuitingID)
        {
            MyDuplicateValuesDictionary<int, MyCont_Struct,
                                SuitingItem> Suitings;
            // An unknown lock system is ignored; the per-lock-system dictionary stays in the outer
            // map even after its last item is removed.
            if (m_Dict.TryGetValue(LockSysID, out Suitings) == false)
                return;
            Suitings.TryRem(SuitingID);
        }

        public static void TryUpd(int LockSysID, int SuitingID,
            MyCont_Struct Suiting_Struct, SuitingType Type)
        {
            MyDuplicateValuesDictionary<int, MyCont_Struct,
                                SuitingItem> Suitings;
            // Same lazy creation as in TryAdd, so an update for a lock system with no entry yet
            // still records the item.
            if (m_Dict.TryGetValue(LockSysID, out Suitings) == false)
            {
                Suitings = new MyDuplicateValuesDictionary
                               <int, MyCont_Struct,
                                SuitingItem>();
                m_Dict.Add(LockSysID, Suitings);
            }
            Suitings.TryUpd(SuitingID, Suiting_Struct,
                new SuitingItem(SuitingID, Type));
        }

        public static void OnDbEvent(DbEventID ID, MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec)
        {
            // Only records of the Suiting write table are indexed, and a record that is not a
            // MyRecMain_Suiting is ignored; the record's lock system ID becomes the outer key and
            // its ID the inner key.
            if (((MyTblMain)Rec.p_Tbl).p_TblID_Write == TblID_Main.Suiting)
            {
                MyRecMain_Suiting R = Rec as MyRecMain_Suiting;
                if (R == null)
                    return;
                // Event IDs other than insert, update and delete leave the index unchanged.
                switch (ID)
                {
                    case DbEventID.RecInsert:
                        TryAdd(R.p_LockSysID, R.p_ID,
                            R.p_Struct, R.p_SuitingType);
                        break;
                    case DbEventID.RecUpdate:
                        TryUpd(R.p_LockSysID, R.p_ID,
                            R.p_Struct, R.p_SuitingType);
                        break;
                    case DbEventID.RecDelete:
                        TryRem(R.p_LockSysID, R.p_ID);
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the first cached suiting record with an equal structure whose type fits the
        /// asking table: cylinder types for CylSuiting, key types for KeySuiting. It returns null
        /// when the lock system, the structure or a fitting type is absent, or when the record is
        /// not in the cache.
        /// </summary>
        public static MyRecMain_Suiting TryGetSuiting_First(MyTblMain Tbl,
            int LockSysID, MyCont_Struct Suiting_Struct)
        {
            MyDuplicateValuesDictionary<int,
                                MyCont_Struct, SuitingItem> Suitings;
            MyList<SuitingItem> List;

            if (m_Dict.TryGetValue(LockSysID, out Suitings))
            {
                if (Suitings.TryGetKeyItemList(Suiting_Struct, out List))
                {
                    SuitingItem SI;
                    switch (Tbl.p_TblID)
                    {
                        case TblID_Main.CylSuiting:
                            SI = List.FirstOrDefault(
                                   i => MyFldValues.IsCylSuitingType(i.m_Type));
                            break;
                        case TblID_Main.KeySuiting:
                            SI = List.FirstOrDefault(
                                    i => MyFldValues.IsKeySuitingType(i.m_Type));
                            break;
                        default:
                            SI = null; // vec nikdy nenastane
                            break;
                    }
                    // The item stores only the record ID, so the record itself is fetched from the
                    // cache of the Suiting table.
                    if (SI != null)
                        return DbM_Cluster.M.TryGetFromCache(
                            MyTblMain.p_Suiting, SI.p_Key) as MyRecMain_Suiting;

                }
            }
            return null;
        }

        /// <summary>
        /// List form of TryGetSuiting_First that never returns null: nothing found gives an empty
        /// list. Records missing from the cache are skipped, so the list can be shorter than the
        /// number of matching items.
        /// </summary>
        public static MyList<MyRecMain_Suiting> TryGetSuiting_List(MyTblMain Tbl,
            int LockSysID, MyCont_Struct Suiting_Struct)
        {
            MyList<MyRecMain_Suiting> L = new MyList<MyRecMain_Suiting>();
            MyDuplicateValuesDictionary<int,
                                MyCont_Struct, SuitingItem> D;
            MyList<SuitingItem> List;

            if (m_Dict.TryGetValue(LockSysID, out D))
            {
                if (D.TryGetKeyItemList(Suiting_Struct, out List))
                {
                    IEnumerable<SuitingItem> IE;
                    switch (Tbl.p_TblID)
                    {
                        case TblID_Main.CylSuiting:
                            IE = List.Where(
                                   i => MyFldValues.IsCylSuitingType(i.m_Type));
                            break;
                        case TblID_Main.KeySuiting:
                            IE = List.Where(
                                    i => MyFldValues.IsKeySuitingType(i.m_Type));
                            break;
                        default:
                            IE = null; // vec nikdy nenastane
                            break;
                    }

                    if (IE != null)
                        foreach (SuitingItem I in IE)
                        {
                            MyRecMain_Suiting R = DbM_Cluster.M.TryGetFromCache(
                                                    MyTblMain.p_Suiting, I.p_Key)
                                                  as MyRecMain_Suiting;
                            if (R != null)
                                L.Add(R);
                        }
                }
            }
            return L;
        }

        /// <summary>
        /// Two cylinder suitings with equal structure give a count of 2, which is greater than 1,
        /// so the result is true. One cylinder and one key suiting give false for both tables,
        /// because each table counts only its own types.
        /// </summary>
        public static bool HasDuplicate(TblID_Main TblID, int LockSysID, MyCont_Struct Suiting_Struct)
        {
            MyDuplicateValuesDictionary<int, MyCont_Struct, SuitingItem> D;
            MyList<SuitingItem> List;

            if (m_Dict.TryGetValue(LockSysID, out D))
            {
                if (D.TryGetKeyItemList(Suiting_Struct, out List))
                {
                    switch (TblID)
                    {
                        case TblID_Main.CylSuiting:
                            return List.Count(x => MyFldValues.IsCylSuitingType(x.m_Type)) > 1;
                        case TblID_Main.KeySuiting:
                            return List.Count(x => MyFldValues.IsKeySuitingType(x.m_Type)) > 1;
                    }
                    // Reached only for table IDs other than the two suiting tables; after the
                    // debug message the method returns false.
                    MyEnvironment.ShowDebugMsgBox();
                }
            }
            return false;
        }

        public static void Clear()
        {
            // Every inner dictionary is disposed before the outer map is cleared.
            foreach (var D in m_Dict.Values)
            {
                D.Dispose();
            }
            m_Dict.Clear();
        }
    }

    #endregion

    /// <summary>
    /// Index entry pairing a suiting record ID, which p_Key holds and the lookups use to fetch the
    /// record from the cache, with the suiting type they filter on.
    /// </summary>
    class SuitingItem : IMyKeyItem<int>
    {
        public int p_Key { get; set; }
        public SuitingType m_Type;

        public SuitingItem(int Key, SuitingType Type)
        {
            p_Key = Key;
            m_Type = Type;
        }
    }

}
