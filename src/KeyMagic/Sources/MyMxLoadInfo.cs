/*
 * Gathers the four row lists (keys, cylinders, key suitings, cylinder suitings) that a matrix is
 * filled from, choosing the source of each list by the load type. A constructor fixes the type and
 * resolves the lock system record, either from a given record and struct item or from the first
 * row of a given list. Load then appends rows into m_dict. Load appends to the same lists each
 * time, so calling it twice duplicates rows; the worker it takes is only passed on in the Order
 * case.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
    public class MyMxLoadInfo
    {
        /// <summary>
        /// Decides both how the list constructor resolves m_recLockSys and which sources Load reads
        /// for each of the four lists.
        /// </summary>
        public MxLoadDataType m_type;
        public MyRecMain_LockSys m_recLockSys;
        public MyRecMain_Order m_recOrder;
        /// <summary>
        /// Rows supplied by the caller, null when the lock system constructor is used; for the
        /// filtered types these rows go into their own list unchanged and narrow a related list.
        /// </summary>
        public MyList<MyGridRowBase> m_list;
        /// <summary>
        /// Read only by Load for Struct_Filtered and set only by the constructor that takes it.
        /// </summary>
        public MyCtrlData_Struct m_struct_item;
        public MyDictionary<TblID_Main, MyList<MyGridRowBase>> m_dict;

        // コンストラクタ

        public MyMxLoadInfo(MxLoadDataType type)
        {
            m_type = type;
            m_list = null;
            m_struct_item = null;
            m_recLockSys = null;
            m_recOrder = null;
            // Created with exactly these four keys, each holding an empty list, so Load can index
            // any of them without checking whether the key exists.
            m_dict = new MyDictionary<TblID_Main, MyList<MyGridRowBase>>() {
                { TblID_Main.Key     , new MyList<MyGridRowBase>() },
                { TblID_Main.Cyl     , new MyList<MyGridRowBase>() },
                { TblID_Main.KeySuiting, new MyList<MyGridRowBase>() },
                { TblID_Main.CylSuiting, new MyList<MyGridRowBase>() }
            };
        }

        /// <summary>
        /// Used when the lock system is already known, as for Struct_Filtered, which the list
        /// constructor rejects; m_list stays null here, so Order and the key, cylinder and suiting
        /// filtered types need the list constructor.
        /// </summary>
        public MyMxLoadInfo(MxLoadDataType type, MyRecMain_LockSys recLockSys, MyCtrlData_Struct struct_item) : this(type)
        {
            m_recLockSys = recLockSys;
            m_struct_item = struct_item;
        }

        public MyMxLoadInfo(MxLoadDataType type, MyList<MyGridRowBase> list) : this(type)
        {
            m_list = list;

            // Every branch reads the first row, so the list must hold at least one row; the lock
            // system is taken from that row, looked up from its order, or followed from a key,
            // cylinder or suiting row's lock system link.
            switch (type)
            {
                case MxLoadDataType.LockSys:
                    m_recLockSys = (MyRecMain_LockSys)m_list[0];
                    break;

                case MxLoadDataType.Order:
                    // The first row must be an order record here; it is stored in m_recOrder only
                    // later, by Load.
                    m_recLockSys = DbM_Cluster.M.LoadRec_LockSys_ByOrder((MyRecMain_Order)m_list[0], null);
                    break;

                case MxLoadDataType.Key_Filtered:
                    m_recLockSys = ((IMyRecMain_KeyOrCylOrSuiting)m_list[0]).GetForeignRec_LockSys();
                    break;

                case MxLoadDataType.Cyl_Filtered:
                    m_recLockSys = ((IMyRecMain_KeyOrCylOrSuiting)m_list[0]).GetForeignRec_LockSys();
                    break;

                case MxLoadDataType.KeySuiting_Filtered:
                    m_recLockSys = ((IMyRecMain_KeyOrCylOrSuiting)m_list[0]).GetForeignRec_LockSys();
                    break;

                case MxLoadDataType.CylSuiting_Filtered:
                    m_recLockSys = ((IMyRecMain_KeyOrCylOrSuiting)m_list[0]).GetForeignRec_LockSys();
                    break;

                // Struct_Filtered and any other type throw here, so struct-based loads must use
                // the constructor that takes a struct item.
                default:
                    throw new Exception();
            }
        }

        // データ読み込み

        public void Load(IMyWorker worker)
        {
            switch (m_type)
            {
                // Only the Key and Cyl lists are filled from the cache, so both suiting lists stay
                // empty for a whole lock system load.
                case MxLoadDataType.LockSys:
                    m_dict[TblID_Main.Key].AddRange(MyLockSys_Cache.GetList(m_recLockSys, TblID_Main.Key));
                    m_dict[TblID_Main.Cyl].AddRange(MyLockSys_Cache.GetList(m_recLockSys, TblID_Main.Cyl));
                    break;

                case MxLoadDataType.Order:
                    // An empty list leaves all four lists empty instead of failing.
                    if (m_list.Count > 0)
                    {
                        m_recOrder = (MyRecMain_Order)m_list[0];
                        // The lock system's keys and cylinders, restricted to this order, go in,
                        // and four int-keyed dictionaries come out; only their values are copied
                        // into the four lists.
                        MyRecMain_Suiting.LoadList_Affected_ByKeyCyl_ForMatrix(
                            MyLockSys_Cache.GetList_KeyOrCyl_ByLockSysAndOrder(m_recLockSys, m_recOrder, TblID_Main.Key),
                            MyLockSys_Cache.GetList_KeyOrCyl_ByLockSysAndOrder(m_recLockSys, m_recOrder, TblID_Main.Cyl),
                            out MyDictionary<int, MyGridRowBase> key_suiting_dict,
                            out MyDictionary<int, MyGridRowBase> cyl_suiting_dict,
                            out MyDictionary<int, MyGridRowBase> key_dict,
                            out MyDictionary<int, MyGridRowBase> cyl_dict,
                            worker);
                        m_dict[TblID_Main.KeySuiting].AddRange(key_suiting_dict.Values);
                        m_dict[TblID_Main.CylSuiting].AddRange(cyl_suiting_dict.Values);
                        m_dict[TblID_Main.Key].AddRange(key_dict.Values);
                        m_dict[TblID_Main.Cyl].AddRange(cyl_dict.Values);
                    }
                    break;

                // In the four filtered cases the caller's rows fill their own list, the paired
                // list is narrowed to rows selected by them, and the two other lists are loaded in
                // full. Example: for Key_Filtered with two keys, KeySuiting gets only suitings
                // selected by those two keys, while CylSuiting and Cyl get every row of the lock
                // system.
                case MxLoadDataType.Key_Filtered:
                    m_dict[TblID_Main.KeySuiting].AddRange(MyLockSys_Cache.GetList_SuitingByKeyOrCylList(m_recLockSys, m_list, TblID_Main.KeySuiting));
                    m_dict[TblID_Main.CylSuiting].AddRange(MyLockSys_Cache.GetList(m_recLockSys, TblID_Main.CylSuiting));
                    m_dict[TblID_Main.Key].AddRange(m_list);
                    m_dict[TblID_Main.Cyl].AddRange(MyLockSys_Cache.GetList(m_recLockSys, TblID_Main.Cyl));
                    break;

                case MxLoadDataType.Cyl_Filtered:
                    m_dict[TblID_Main.KeySuiting].AddRange(MyLockSys_Cache.GetList(m_recLockSys, TblID_Main.KeySuiting));
                    m_dict[TblID_Main.CylSuiting].AddRange(MyLockSys_Cache.GetList_SuitingByKeyOrCylList(m_recLockSys, m_list, TblID_Main.CylSuiting));
                    m_dict[TblID_Main.Key].AddRange(MyLockSys_Cache.GetList(m_recLockSys, TblID_Main.Key));
                    m_dict[TblID_Main.Cyl].AddRange(m_list);
                    break;

                case MxLoadDataType.KeySuiting_Filtered:
                    m_dict[TblID_Main.KeySuiting].AddRange(m_list);
                    m_dict[TblID_Main.CylSuiting].AddRange(MyLockSys_Cache.GetList(m_recLockSys, TblID_Main.CylSuiting));
                    m_dict[TblID_Main.Key].AddRange(MyLockSys_Cache.GetList_KeyOrCylBySuitingList(m_recLockSys, m_list, TblID_Main.Key));
                    m_dict[TblID_Main.Cyl].AddRange(MyLockSys_Cache.GetList(m_recLockSys, TblID_Main.Cyl));
                    break;

                case MxLoadDataType.CylSuiting_Filtered:
                    m_dict[TblID_Main.KeySuiting].AddRange(MyLockSys_Cache.GetList(m_recLockSys, TblID_Main.KeySuiting));
                    m_dict[TblID_Main.CylSuiting].AddRange(m_list);
                    m_dict[TblID_Main.Key].AddRange(MyLockSys_Cache.GetList(m_recLockSys, TblID_Main.Key));
                    m_dict[TblID_Main.Cyl].AddRange(MyLockSys_Cache.GetList_KeyOrCylBySuitingList(m_recLockSys, m_list, TblID_Main.Cyl));
                    break;

                // Ignores m_recLockSys and m_list and takes all four lists from the struct item,
                // which must be non-null.
                case MxLoadDataType.Struct_Filtered:
                    m_dict[TblID_Main.KeySuiting].AddRange(m_struct_item.GetList_Matrix_KeySuiting());
                    m_dict[TblID_Main.CylSuiting].AddRange(m_struct_item.GetList_Matrix_CylSuiting());
                    m_dict[TblID_Main.Key].AddRange(m_struct_item.GetList_Matrix_Key());
                    m_dict[TblID_Main.Cyl].AddRange(m_struct_item.GetList_Matrix_Cyl());
                    break;

                // Any type not handled above throws a plain Exception with no message.
                default:
                    throw new Exception();
            }
        }
    }
}
