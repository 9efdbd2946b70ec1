/*
 * Builds the data for one structure-item control from a lock-system cache entry. It takes the
 * cache's record and that record's structure object, works out from G and HG whether the item sits
 * at the G level or the HG level, and fetches or creates the per-item state kept in the cache's
 * dictionary. It then collects the fixed structure objects to display. A mixed overview item gets
 * two lists, one from the key table and one from the cylinder table. Any other item gets one list
 * from the table its id maps to, plus an empty second list.
 */
using CommonClasses;
using KeyMagic.Sources.DataBase;
using KeyMagic.UserControls;

namespace KeyMagic.Sources
{
    public partial class MyCtrlData_Struct
    {
        public MyCtrlData_Struct(MyLockSys_CacheItem Cache, LayoutID LayoutID_StructItem, LayoutID LayoutID_StructItem_Matrix, StructItemID ItemID, int HG, int G)
        {
            m_cache = Cache;
            m_recLocksys = Cache.m_rec_locksys;
            // The `as` cast yields null when the structure is not a MyStu_YN; NewList_ObjFix then
            // returns empty lists.
            m_stu_yn = m_recLocksys.p_Stu as MyStu_YN;
            m_layoutid_structitem = LayoutID_StructItem;
            m_layoutid_structitem_matrix = LayoutID_StructItem_Matrix;
            m_item_id = ItemID;
            m_hg = HG;
            m_g = G;
            // G wins over HG: HG=2, G=3 gives level g true and level hg false; HG=2, G=0 gives
            // level hg true; both zero gives neither.
            m_is_level_g = G > 0;
            m_is_level_hg = HG > 0 && !m_is_level_g;

            // The state is shared by every control data built for the same ItemID from this cache,
            // so the first construction creates it and later ones reuse it.
            if (!Cache.m_dict_structitem_state.TryGetValue(ItemID, out m_structitem_state))
            {
                m_structitem_state = new MyStructItem_State(ItemID);
                Cache.m_dict_structitem_state.Add(ItemID, m_structitem_state);
            }

            if (ItemID == StructItemID.Mixed_Overview)
            {
                m_list_objfix1a = NewList_ObjFix(TblID_Main.Key, StructItemID.Key_Overview);
                m_list_objfix1b = NewList_ObjFix(TblID_Main.Cyl, StructItemID.Cyl_Overview);
            }
            else
            {
                m_list_objfix1a = NewList_ObjFix(ItemID2TblID(ItemID), ItemID);
                m_list_objfix1b = new MyList<MyStuObjFix>();
            }
        }

        private static TblID_Main ItemID2TblID(StructItemID ItemID)
        {
            // This relies on enum order: every id at or after Cyl maps to the cylinder table,
            // every id below it to the key table.
            return ItemID >= StructItemID.Cyl ? TblID_Main.Cyl : TblID_Main.Key;
        }

        private MyList<MyStuObjFix> NewList_ObjFix(TblID_Main TblID, StructItemID ItemID)
        {
            MyList<MyStuObjFix> list = new MyList<MyStuObjFix>();

            // A missing structure object, a missing mapper entry or a missing table entry each
            // give an empty list rather than an error.
            if (m_stu_yn == null || !m_Mapper_id2objfix.TryGetValue(ItemID, out MyHashSet<StuObjType> hash)
                || !m_stu_yn.m_Dict_Info.TryGetValue(TblID, out MySortedDictionary<StuObjType, MyStuObjFix> dict))
            {
                return list;
            }
            // The sorted dictionary sets the order, so the list follows its key order, filtered to
            // the types the mapper allows for this item.
            foreach (var kv in dict)
            {
                if (hash.Contains(kv.Key))
                {
                    list.Add(kv.Value);
                }
            }
            return list;
        }
    }
}
