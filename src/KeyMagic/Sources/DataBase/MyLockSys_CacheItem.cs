/*
 * Caches the key, cylinder, key-suiting, cylinder-suiting and Epos records of one lock system in
 * per-table maps keyed by record ID, together with data derived from them: struct item controls
 * and states, grid row lists, grid columns, Epos combo box contents and user-defined suiting sort
 * orders. ForceLoad fills the maps through ForceLoadCommon, either by querying the database on the
 * first load or by replaying the cached records when the lock system comparison snapshot no longer
 * matches. Ins and Del keep the maps current and invalidate the Epos combo box and the key-suiting
 * counter, while Ins_UserDefSort and Del_UserDefSort maintain the sorted suiting lists that
 * GetItem_UserDefSort builds on first use. Loading ends with KeyLink_Ensure_YN_CylSuiting, which
 * inserts any missing cylinder suiting records for YN structures.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.UserControls;
using System;
using System.Collections.Generic;
using System.Linq;
namespace KeyMagic.Sources.DataBase
{
	public class MyLockSys_CacheItem
	{
		public MyRecMain_LockSys m_rec_locksys;

		/// <summary>
		/// Per-table maps from record ID to record. The constructor creates exactly five tables. A
		/// suiting record that is both key and cylinder suiting is stored in both suiting maps (see
		/// Ins).
		/// </summary>
		public MyDictionary<TblID_Main, MyDictionary<int, MyDbMaster<TblID_Main, FldID_Main>.MyRecB>> m_Dict;

		/// <summary>
		/// Stays null until ForceLoadCommon runs, which is what IsLoaded tests. ForceLoad compares
		/// it with a fresh snapshot to decide whether a reload is needed.
		/// </summary>
		public MyLockSys_Compare m_locksys_compare;

		public MyDictionary<StructItemID, MyStructItem_State> m_dict_structitem_state;

		/// <summary>
		/// Control data from AddItem, keyed by item ID, hg and g. It is cleared when ForceLoad
		/// reloads from cached records.
		/// </summary>
		private MyDictionary<Tuple<StructItemID, long, long>, MyCtrlData_Struct> m_dict_item;

		/// <summary>
		/// Row lists stored by callers through AddGrid2List. ForceLoad clears them when the lock
		/// system snapshot changes.
		/// </summary>
		private MyDictionary<Tuple<StuObjType, long, long>, MyList<MyGridRowBase>> m_dict_grid2_List;

		private MyDictionary<Tuple<Grid3ListType, Grid3ListFlag, long, long>, MyList<MyGridRowBase>> m_dict_grid3_List;

		/// <summary>
		/// The four column lists are rebuilt by ForceLoadCommon and stay empty when the lock system
		/// structure is not MyStu_YN.
		/// </summary>
		public MyList<MyGridColumnBase> m_list_keysuiting_col2;

		public MyList<MyGridColumnBase> m_list_keysuiting_col3;

		public MyList<MyGridColumnBase> m_list_cylsuiting_col2;

		public MyList<MyGridColumnBase> m_list_cylsuiting_col3;

		/// <summary>
		/// Increased each time _Add stores a key-suiting record and each time Del removes one, so a
		/// caller that remembers an earlier value can tell that key suitings changed.
		/// </summary>
		public ulong m_last_timestamp_key_suiting;

		/// <summary>
		/// Set by ForceLoadCommon and null before the first load.
		/// </summary>
		public MyComparer_WithDelegate<MyGridRowBase> m_row_comparer;

		/// <summary>
		/// Both state fields come from separate Clone calls on the record container's status in the
		/// constructor.
		/// </summary>
		public MyCont_LockSysState m_locksysState;

		public MyCont_LockSysState m_locksysStateInit;

		/// <summary>
		/// Built on demand by GetEposComboBoxDict. Null means it must be rebuilt, and every Epos
		/// insert or successful Epos delete resets it to null.
		/// </summary>
		private MyDictionary<EposMediaType, MySortedDictionary<int, MyComboBoxItem>> m_dict_EposComboBox;

		/// <summary>
		/// For each suiting table, a comparer plus a sorted map of its rows. Entries are created on
		/// first use by GetItem_UserDefSort and afterwards kept current only through
		/// Ins_UserDefSort and Del_UserDefSort.
		/// </summary>
		private MyDictionary<TblID_Main, (IComparer<MyGridRowBase> m_comparer, MySortedDictionary<int, MyGridRowBase> m_sorted_suiting)> m_dict_UserDefSort = new MyDictionary<TblID_Main, (IComparer<MyGridRowBase>, MySortedDictionary<int, MyGridRowBase>)>();

		private static IComparer<MyGridRowBase> m_comparer_UserDefSort_KeySuiting;

		private static IComparer<MyGridRowBase> m_comparer_UserDefSort_CylSuiting;

		static MyLockSys_CacheItem()
		{
			// The comparison is ordinal, so rows order by character code regardless of culture.
			// Each row must be a MyRecMain_Suiting, or the cast throws InvalidCastException.
			m_comparer_UserDefSort_KeySuiting = new MyComparer_WithDelegate<MyGridRowBase>((MyGridRowBase A, MyGridRowBase B) => string.CompareOrdinal(((MyRecMain_Suiting)A).p_Sort_K, ((MyRecMain_Suiting)B).p_Sort_K));
			m_comparer_UserDefSort_CylSuiting = new MyComparer_WithDelegate<MyGridRowBase>((MyGridRowBase A, MyGridRowBase B) => string.CompareOrdinal(((MyRecMain_Suiting)A).p_Sort_C, ((MyRecMain_Suiting)B).p_Sort_C));
		}

		public MyLockSys_CacheItem(MyRecMain_LockSys rec_locksys)
		{
			if (rec_locksys == null)
			{
				MyEnvironment.ShowDebugMsgBox();
			}
			m_rec_locksys = rec_locksys;
			m_locksys_compare = null;
			// Each call to Clone produces its own state object, so the current state and the
			// initial state are held separately.
			m_locksysState = rec_locksys.p_Container.p_Status.Clone();
			m_locksysStateInit = rec_locksys.p_Container.p_Status.Clone();
			// Only these five tables get maps. Suiting records are never stored under
			// TblID_Main.Suiting; they go to KeySuiting and/or CylSuiting.
			m_Dict = new MyDictionary<TblID_Main, MyDictionary<int, MyDbMaster<TblID_Main, FldID_Main>.MyRecB>>
			{
				{
					TblID_Main.Key,
					new MyDictionary<int, MyDbMaster<TblID_Main, FldID_Main>.MyRecB>()
				},
				{
					TblID_Main.Cyl,
					new MyDictionary<int, MyDbMaster<TblID_Main, FldID_Main>.MyRecB>()
				},
				{
					TblID_Main.KeySuiting,
					new MyDictionary<int, MyDbMaster<TblID_Main, FldID_Main>.MyRecB>()
				},
				{
					TblID_Main.CylSuiting,
					new MyDictionary<int, MyDbMaster<TblID_Main, FldID_Main>.MyRecB>()
				},
				{
					TblID_Main.Epos,
					new MyDictionary<int, MyDbMaster<TblID_Main, FldID_Main>.MyRecB>()
				}
			};
			m_dict_EposComboBox = null;
			m_dict_structitem_state = new MyDictionary<StructItemID, MyStructItem_State>();
			m_dict_item = new MyDictionary<Tuple<StructItemID, long, long>, MyCtrlData_Struct>();
			m_dict_grid2_List = new MyDictionary<Tuple<StuObjType, long, long>, MyList<MyGridRowBase>>();
			m_dict_grid3_List = new MyDictionary<Tuple<Grid3ListType, Grid3ListFlag, long, long>, MyList<MyGridRowBase>>();
			m_list_keysuiting_col2 = new MyList<MyGridColumnBase>();
			m_list_keysuiting_col3 = new MyList<MyGridColumnBase>();
			m_list_cylsuiting_col2 = new MyList<MyGridColumnBase>();
			m_list_cylsuiting_col3 = new MyList<MyGridColumnBase>();
			m_last_timestamp_key_suiting = 0uL;
		}

		/// <summary>
		/// True once ForceLoadCommon has created the comparison snapshot. Before that,
		/// KeyLink_Ensure_YN_CylSuiting does nothing.
		/// </summary>
		public bool IsLoaded => m_locksys_compare != null;

		/// <summary>
		/// Creates control data for one struct item cell and stores it under (item_id, hg, g),
		/// replacing an earlier entry with the same key. The ints are widened to long to match the
		/// tuple key type. The data is returned as the only element of an object array.
		/// </summary>
		public object[] AddItem(LayoutID layoutid_structitem, LayoutID layoutid_structitem_matrix, StructItemID item_id, int hg, int g)
		{
			Tuple<StructItemID, long, long> key = Tuple.Create(item_id, (long)hg, (long)g);
			MyCtrlData_Struct data = new MyCtrlData_Struct(this, layoutid_structitem, layoutid_structitem_matrix, item_id, hg, g);
			m_dict_item.TryUpdateOrAdd(key, data);
			return new object[1]
			{
				data
			};
		}

		/// <summary>
		/// Returns the comparer and sorted rows for a suiting table, building them on the first
		/// call from the current GetList rows keyed by record ID. KeySuiting gets the p_Sort_K
		/// comparer and any other table gets the p_Sort_C comparer. Later calls return the cached
		/// entry, so rows stored afterwards reach it only through Ins_UserDefSort.
		/// </summary>
		private (IComparer<MyGridRowBase> m_comparer, MySortedDictionary<int, MyGridRowBase> m_sorted_suiting) GetItem_UserDefSort(MyTblMain_Module tbl)
		{
			if (!m_dict_UserDefSort.TryGetValue(tbl.p_TblID, out var entry))
			{
				entry = new ValueTuple<IComparer<MyGridRowBase>, MySortedDictionary<int, MyGridRowBase>>(tbl.p_TblID == TblID_Main.KeySuiting ? m_comparer_UserDefSort_KeySuiting : m_comparer_UserDefSort_CylSuiting, new MySortedDictionary<int, MyGridRowBase>());
				m_dict_UserDefSort.Add(tbl.p_TblID, entry);
				foreach (MyGridRowBase row in GetList(tbl.p_TblID))
				{
					entry.m_sorted_suiting.Add(((MyDbMaster<TblID_Main, FldID_Main>.MyRecB)row).p_ID, row);
				}
				// The rows are added first, and the comparer is then attached and the list sorted
				// once in a single pass.
				entry.m_sorted_suiting.p_Comparer = entry.m_comparer;
				entry.m_sorted_suiting.p_List.SortExt(entry.m_comparer);
			}
			return entry;
		}

		/// <summary>
		/// Returns the record after rec in user-defined sort order. It returns null when the table
		/// cannot sort, when rec is null, when rec is not found, or when rec is last. For example,
		/// with rows sorted "A","B","C", the row "B" is found at index 1 and "C" is returned; "C"
		/// at index 2 gives nextIndex 3, which equals Count, so the result is null.
		/// </summary>
		public MyDbMaster<TblID_Main, FldID_Main>.MyRecB FindNextRec_UserDefSort(MyTblMain_Module tbl, MyDbMaster<TblID_Main, FldID_Main>.MyRecB rec)
		{
			if (!tbl.p_CanHaveUserDefSort || rec == null)
			{
				return null;
			}
			switch (tbl.p_TblID)
			{
			case TblID_Main.KeySuiting:
			case TblID_Main.CylSuiting:
			{
				var (comparer, sorted) = GetItem_UserDefSort(tbl);
				// The binary search uses the same comparer that sorted the list, so it locates rec
				// by its sort string and not by its ID.
				int index = sorted.p_List.BinarySearch((MyGridRowBase)rec, comparer);
				if (index >= 0)
				{
					int nextIndex = index + 1;
					if (nextIndex < sorted.p_List.Count)
					{
						return (MyDbMaster<TblID_Main, FldID_Main>.MyRecB)sorted.p_List[nextIndex];
					}
				}
				break;
			}
			default:
				MyEnvironment.ShowDebugMsgBox();
				break;
			}
			return null;
		}

		/// <summary>
		/// Builds the Epos combo box contents once and caches them until an Epos change resets the
		/// field. It creates one map per media type, except the excluded undefined and "Old_"
		/// types. User_AllTechnologies first receives the uncoded entry. Epos records are then
		/// sorted with the description comparer and added to their media type's map under their ID.
		/// </summary>
		public MyDictionary<EposMediaType, MySortedDictionary<int, MyComboBoxItem>> GetEposComboBoxDict()
		{
			if (m_dict_EposComboBox == null)
			{
				MyHashSet<EposMediaType> hashExclude = new MyHashSet<EposMediaType>
				{
					EposMediaType.Undefined,
					EposMediaType.Old_MasterA_Legic,
					EposMediaType.Old_MasterB_Legic,
					EposMediaType.Old_MasterT_Legic,
					EposMediaType.Old_SecCard_C1_Legic,
					EposMediaType.Old_SecCard_C2_Legic,
					EposMediaType.Old_SecCard_C_Mifare,
					EposMediaType.Old_MasterA_Mifare,
					EposMediaType.Old_MasterB_Mifare,
					EposMediaType.Old_MasterT_Mifare,
					EposMediaType.Old_User
				};
				m_dict_EposComboBox = new MyDictionary<EposMediaType, MySortedDictionary<int, MyComboBoxItem>>();
				EposMediaType[] enumValues = MyTools.GetEnumValues((EposMediaType x) => !hashExclude.Contains(x));
				foreach (EposMediaType key in enumValues)
				{
					MySortedDictionary<int, MyComboBoxItem> mediaItems = new MySortedDictionary<int, MyComboBoxItem>();
					if (key == EposMediaType.User_AllTechnologies)
					{
						mediaItems.Add(MyRecMain_Epos.m_recUncoded.p_ID, MyRecMain_Epos.m_recUncoded.NewComboBoxItem());
					}
					m_dict_EposComboBox.Add(key, mediaItems);
				}
				MyList<MyGridRowBase> eposList = GetList(TblID_Main.Epos);
				eposList.SortExt(MyRecMain_Epos.GetComparer(MyRecMain_Epos.Fld_Desc, true));
				foreach (MyRecMain_Epos epos in eposList)
				{
					if (m_dict_EposComboBox.TryGetValue(epos.p_MediaType, out var items))
					{
						items.Add(epos.p_ID, epos.NewComboBoxItem());
					}
					else
					{
						// A record whose media type has no map, such as one of the excluded types,
						// is reported and left out of the combo box.
						MyEnvironment.ShowDebugMsgBox();
					}
				}
			}
			return m_dict_EposComboBox;
		}

		/// <summary>
		/// Returns the state for id, creating and storing a new one on first request, so repeated
		/// calls share the same object.
		/// </summary>
		public MyStructItem_State GetStructItem_State(StructItemID id)
		{
			if (m_dict_structitem_state.TryGetValue(id, out var state))
			{
				return state;
			}
			state = new MyStructItem_State(id);
			m_dict_structitem_state.Add(id, state);
			return state;
		}

		/// <summary>
		/// Fills the maps from the given rows and rebuilds the row comparer and column lists. The
		/// snapshot is created first so that IsLoaded is already true when
		/// KeyLink_Ensure_YN_CylSuiting runs, because that method returns early otherwise.
		/// Re-inserting a record that is already cached overwrites it by ID.
		/// </summary>
		private void ForceLoadCommon(IEnumerable<MyGridRowBase> rowsKey, IEnumerable<MyGridRowBase> rowsCyl, IEnumerable<MyGridRowBase> rowsSuiting, IEnumerable<MyGridRowBase> rowsEpos)
		{
			m_locksys_compare = new MyLockSys_Compare(m_rec_locksys);
			foreach (MyDbMaster<TblID_Main, FldID_Main>.MyRecB recKey in rowsKey)
			{
				Ins(recKey);
			}
			foreach (MyDbMaster<TblID_Main, FldID_Main>.MyRecB recCyl in rowsCyl)
			{
				Ins(recCyl);
			}
			foreach (MyDbMaster<TblID_Main, FldID_Main>.MyRecB recSuiting in rowsSuiting)
			{
				Ins(recSuiting);
			}
			foreach (MyDbMaster<TblID_Main, FldID_Main>.MyRecB recEpos in rowsEpos)
			{
				Ins(recEpos);
			}
			KeyLink_Ensure_YN_CylSuiting();
			m_list_keysuiting_col2.Clear();
			m_list_keysuiting_col3.Clear();
			m_list_cylsuiting_col2.Clear();
			m_list_cylsuiting_col3.Clear();
			// Grid columns and row ordering exist only for YN structures. Rows are compared by
			// their structure objects through Obj_Compare.
			if (m_rec_locksys.p_Stu is MyStu_YN stu_yn)
			{
				m_row_comparer = new MyComparer_WithDelegate<MyGridRowBase>((MyGridRowBase A, MyGridRowBase B) => stu_yn.Obj_Compare(((MyGridRow_Stu)A).m_obj, ((MyGridRow_Stu)B).m_obj));
				m_list_keysuiting_col2.AddRange(new MyGridColumnBase[3]
				{
					new MyGridCol_StuNew(FldID_Main.NoTbl_Stu_Con_Key, GridColumnFlag.BreakCell | GridColumnFlag.BreakRow),
					new MyGridCol_StuNew(FldID_Main.KeySuiting_Unique_VirtDisp, GridColumnFlag.BreakCell | GridColumnFlag.BreakRow),
					new MyGridCol_StuNew(FldID_Main.KeySuiting_Desc, GridColumnFlag.HasTitelImage)
				});
				m_list_cylsuiting_col2.AddRange(new MyGridColumnBase[4]
				{
					new MyGridCol_StuNew(FldID_Main.NoTbl_Stu_Con_Key, GridColumnFlag.BreakCell | GridColumnFlag.BreakRow),
					new MyGridCol_StuNew(FldID_Main.NoTbl_Stu_Con_Cyl, GridColumnFlag.BreakCell | GridColumnFlag.BreakRow),
					new MyGridCol_StuNew(FldID_Main.CylSuiting_Unique_VirtDisp, GridColumnFlag.BreakCell | GridColumnFlag.BreakRow),
					new MyGridCol_StuNew(FldID_Main.CylSuiting_Desc, GridColumnFlag.HasTitelImage)
				});
				// Adds one hidden column per YNK index, labelled by YN_Index_Str, ahead of the
				// unique and description columns. With Cnt_YNK_Index = 3, the key-suiting column 3
				// list ends up with 3 + 2 = 5 columns.
				for (long index = 0L; index < stu_yn.Cnt_YNK_Index; index++)
				{
					GridColumnFlag flag = GridColumnFlag.BreakCell | GridColumnFlag.BreakRow | GridColumnFlag.Hide | GridColumnFlag.Hidden;
					MyGridColumnBase column = new MyGridCol_StuNew(FldID_Main.NoTbl_Stu_YNK_Index, MyStu_YN.YN_Index_Str(index), index, flag);
					m_list_keysuiting_col3.Add(column);
				}
				m_list_keysuiting_col3.AddRange(new MyGridColumnBase[2]
				{
					new MyGridCol_StuNew(FldID_Main.KeySuiting_Unique_VirtDisp, GridColumnFlag.BreakCell | GridColumnFlag.BreakRow),
					new MyGridCol_StuNew(FldID_Main.KeySuiting_Desc, GridColumnFlag.HasTitelImage)
				});
				m_list_cylsuiting_col3.AddRange(new MyGridColumnBase[4]
				{
					new MyGridCol_StuNew(FldID_Main.NoTbl_Stu_Con_Key, GridColumnFlag.BreakCell | GridColumnFlag.BreakRow),
					new MyGridCol_StuNew(FldID_Main.NoTbl_Stu_Con_Cyl, GridColumnFlag.BreakCell | GridColumnFlag.BreakRow),
					new MyGridCol_StuNew(FldID_Main.CylSuiting_Unique_VirtDisp, GridColumnFlag.BreakCell | GridColumnFlag.BreakRow),
					new MyGridCol_StuNew(FldID_Main.CylSuiting_Desc, GridColumnFlag.HasTitelImage)
				});
			}
			else
			{
				// For other structures every pair compares equal, and all column lists stay empty.
				m_row_comparer = new MyComparer_WithDelegate<MyGridRowBase>((MyGridRowBase A, MyGridRowBase B) => 0);
			}
		}

		/// <summary>
		/// Returns the cached list for the key, or null when none was stored.
		/// </summary>
		public MyList<MyGridRowBase> TryGetGrid2List(Tuple<StuObjType, long, long> tu)
		{
			if (!m_dict_grid2_List.TryGetValue(tu, out var list))
			{
				return null;
			}
			return list;
		}

		/// <summary>
		/// Stores or replaces the list for the key.
		/// </summary>
		public void AddGrid2List(Tuple<StuObjType, long, long> tu, MyList<MyGridRowBase> list)
		{
			m_dict_grid2_List.TryUpdateOrAdd(tu, list);
		}

		/// <summary>
		/// Returns null when no list was stored for this key.
		/// </summary>
		public MyList<MyGridRowBase> TryGetGrid3List(Tuple<Grid3ListType, Grid3ListFlag, long, long> tu)
		{
			if (!m_dict_grid3_List.TryGetValue(tu, out var list))
			{
				return null;
			}
			return list;
		}

		public void AddGrid3List(Tuple<Grid3ListType, Grid3ListFlag, long, long> tu, MyList<MyGridRowBase> list)
		{
			m_dict_grid3_List.TryUpdateOrAdd(tu, list);
		}

		/// <summary>
		/// Does one of three things. On the first load it queries the database. When the cached
		/// snapshot differs from a fresh one, it clears the derived caches and replays the cached
		/// records. When the snapshots are equal, it does nothing.
		/// </summary>
		public void ForceLoad()
		{
			MyLockSys_Compare lcmp = new MyLockSys_Compare(m_rec_locksys);
			if (m_rec_locksys == null)
			{
				MyEnvironment.ShowDebugMsgBox();
			}
			else if (!IsLoaded)
			{
				// The rows are queried by lock system ID: keys and cylinders through the
				// key/cyl/order loader, suitings through the suiting loader, and Epos records
				// through an equality filter on their lock system field.
				ForceLoadCommon(DbM_Cluster.M.LoadList_KeyOrCylOrOrder_ByLockSys(MyTblMain.p_Key, m_rec_locksys.p_ID, true, null), DbM_Cluster.M.LoadList_KeyOrCylOrOrder_ByLockSys(MyTblMain.p_Cyl, m_rec_locksys.p_ID, true, null), DbM_Cluster.M.LoadList_Suiting_ByLockSys(m_rec_locksys.p_ID), DbM_Cluster.M.LoadList_Equal(MyTblMain.p_Epos, MyRecMain_Epos.Fld_LockSys_ID, m_rec_locksys.p_ID, null));
			}
			else if (!m_locksys_compare.IsEqual(lcmp))
			{
				// Item and grid list caches depend on the loaded records, so they are dropped
				// before the replay. Column lists and the comparer are rebuilt inside
				// ForceLoadCommon.
				m_dict_item.Clear();
				m_dict_grid2_List.Clear();
				m_dict_grid3_List.Clear();
				// ToArray copies each value collection before ForceLoadCommon writes back into the
				// same maps through Ins. A record in both suiting maps appears twice and simply
				// overwrites itself.
				ForceLoadCommon(m_Dict[TblID_Main.Key].Values.ToArray(), m_Dict[TblID_Main.Cyl].Values.ToArray(), m_Dict[TblID_Main.KeySuiting].Values.Concat(m_Dict[TblID_Main.CylSuiting].Values).ToArray(), m_Dict[TblID_Main.Epos].Values.ToArray());
			}
		}

		/// <summary>
		/// Classifies one side of a record for the grid. For YNG planning, the result is flagged
		/// Valid when that side's BackError flag is clear, checked in flag set 2 for side B and
		/// flag set 1 otherwise. The object type decides which coordinates are carried. Any case
		/// that breaks out of the switch is reported and returns Undefined; for example,
		/// Cyl_Stu_YN_HG in a structure without HG.
		/// </summary>
		private static MyRecItem New_RecItem(TblID_Main tbl_id, RecFlag rec_flag, MyDbMaster<TblID_Main, FldID_Main>.MyRecB rec)
		{
			if (!(rec.GetForeignRec(MyTblMain.p_LockSys) is MyRecMain_LockSys rec_locksys))
			{
				return new MyRecItem(StuObjType.Undefined, rec_flag);
			}
			// Pos planning types return Pos without checking cell info, so they never gain the
			// Valid flag here.
			switch (rec_locksys.p_PlanningType)
			{
			case StuPlanningType.YNG_K:
			case StuPlanningType.YNG_C:
			{
				MyCellInfo cellInfo = ((IMyRecMain_KeyOrCylOrSuiting)rec).GetCellInfo_Stu(rec_flag);
				MyStuCellInfoParam cellParam = cellInfo.ParamAs<MyStuCellInfoParam>();
				if (DbM_Common.IsFlagSet(rec_flag, RecFlag.SideB))
				{
					if (!cellInfo.IsFlagSet2(CellInfoFlag.BackError))
					{
						rec_flag |= RecFlag.Valid;
					}
				}
				else if (!cellInfo.IsFlagSet1(CellInfoFlag.BackError))
				{
					rec_flag |= RecFlag.Valid;
				}
				MyStu_YN stu_yn = (MyStu_YN)rec_locksys.p_Stu;
				switch (cellParam.m_ObjType)
				{
				case StuObjType.Empty:
				case StuObjType.Pos:
				case StuObjType.Elec:
				case StuObjType.Key_Stu_YN:
				case StuObjType.Cyl_Stu_YN:
				case StuObjType.Cyl_Stu_ES_GHS:
				case StuObjType.Key_Stu_GHS:
				case StuObjType.Undefined:
					return new MyRecItem(cellParam.m_ObjType, rec_flag);
				case StuObjType.Key_Stu_YN_HG:
				case StuObjType.Cyl_Stu_YN_HG:
				case StuObjType.Cyl_Stu_ES_HG:
					if (stu_yn.Has_HG)
					{
						return new MyRecItem(cellParam.m_ObjType, rec_flag, cellParam.m_Obj.GetValue_Long(StuElemType.Elem_HG));
					}
					break;
				case StuObjType.Cyl_Stu_ES_G:
					if (tbl_id == TblID_Main.CylSuiting || tbl_id == TblID_Main.Cyl)
					{
						// A coordinate that the structure lacks is passed as 0.
						long hg = (stu_yn.Has_HG ? cellParam.m_Obj.GetValue_Long(StuElemType.Elem_HG) : 0);
						long g = (stu_yn.Has_G ? cellParam.m_Obj.GetValue_Long(StuElemType.Elem_G) : 0);
						return new MyRecItem(cellParam.m_ObjType, rec_flag, hg, g);
					}
					break;
				case StuObjType.Key_Stu_Free:
				{
					long ync_or_pos = cellParam.m_Obj.GetValue_Long(StuElemType.Elem_YNC_or_Pos);
					long hg = (stu_yn.Has_HG ? cellParam.m_Obj.GetValue_Long(StuElemType.Elem_HG) : 0);
					long g = 0L;
					if (stu_yn.Has_G)
					{
						// G is taken only for key records. Key suitings always use 0.
						switch (tbl_id)
						{
						case TblID_Main.Key:
							g = cellParam.m_Obj.GetValue_Long(StuElemType.Elem_G);
							break;
						case TblID_Main.KeySuiting:
							g = 0L;
							break;
						default:
							MyEnvironment.ShowDebugMsgBox();
							g = 0L;
							break;
						}
					}
					return new MyRecItem(cellParam.m_ObjType, rec_flag, hg, g, ync_or_pos);
				}
				}
				break;
			}
			case StuPlanningType.Pos_K:
			case StuPlanningType.Pos_C:
				return new MyRecItem(StuObjType.Pos, rec_flag);
			}
			MyEnvironment.ShowDebugMsgBox();
			return new MyRecItem(StuObjType.Undefined, rec_flag);
		}

		/// <summary>
		/// Returns one item per relevant side. Cylinders with a side B give two items (A then B).
		/// Suiting records give one item only if their flag matches the requested table. Every
		/// other case returns an empty array.
		/// </summary>
		public static MyRecItem[] Get_RecItemArray(TblID_Main tbl_id, MyDbMaster<TblID_Main, FldID_Main>.MyRecB rec)
		{
			switch (tbl_id)
			{
			case TblID_Main.Key:
				return new MyRecItem[1]
				{
					New_RecItem(tbl_id, RecFlag.SideA, rec)
				};
			case TblID_Main.Cyl:
				if (((MyRecMain_Cyl)rec).GetTypeInfo().m_HasSideB)
				{
					return new MyRecItem[2]
					{
						New_RecItem(tbl_id, RecFlag.SideA, rec),
						New_RecItem(tbl_id, RecFlag.SideB, rec)
					};
				}
				return new MyRecItem[1]
				{
					New_RecItem(tbl_id, RecFlag.SideA, rec)
				};
			case TblID_Main.KeySuiting:
				if (((MyRecMain_Suiting)rec).p_IsKeySuiting)
				{
					return new MyRecItem[1]
					{
						New_RecItem(tbl_id, RecFlag.Suiting, rec)
					};
				}
				break;
			case TblID_Main.CylSuiting:
				if (((MyRecMain_Suiting)rec).p_IsCylSuiting)
				{
					return new MyRecItem[1]
					{
						New_RecItem(tbl_id, RecFlag.Suiting, rec)
					};
				}
				break;
			default:
				MyEnvironment.ShowDebugMsgBox();
				break;
			}
			return new MyRecItem[0];
		}

		/// <summary>
		/// Stores rec under its ID, replacing any earlier record with that ID. The counter or combo
		/// box reset then signals the change to callers.
		/// </summary>
		private void _Add(TblID_Main tbl_id, MyDbMaster<TblID_Main, FldID_Main>.MyRecB rec)
		{
			if (m_Dict[tbl_id].ContainsKey(rec.p_ID))
			{
				m_Dict[tbl_id][rec.p_ID] = rec;
			}
			else
			{
				m_Dict[tbl_id].Add(rec.p_ID, rec);
			}
			switch (tbl_id)
			{
			case TblID_Main.KeySuiting:
				m_last_timestamp_key_suiting++;
				break;
			case TblID_Main.Epos:
				m_dict_EposComboBox = null;
				break;
			}
		}

		/// <summary>
		/// Routes a record by its table. A suiting record goes to KeySuiting, CylSuiting, or both
		/// according to its flags, and is not stored if neither flag is set. The user-defined sort
		/// lists are not touched here.
		/// </summary>
		public void Ins(MyDbMaster<TblID_Main, FldID_Main>.MyRecB rec)
		{
			switch (rec.p_TblID)
			{
			case TblID_Main.Key:
				_Add(TblID_Main.Key, rec);
				break;
			case TblID_Main.Cyl:
				_Add(TblID_Main.Cyl, rec);
				break;
			case TblID_Main.Suiting:
			{
				MyRecMain_Suiting recSuiting = (MyRecMain_Suiting)rec;
				if (recSuiting.p_IsKeySuiting)
				{
					_Add(TblID_Main.KeySuiting, rec);
				}
				if (recSuiting.p_IsCylSuiting)
				{
					_Add(TblID_Main.CylSuiting, rec);
				}
				break;
			}
			case TblID_Main.Epos:
				_Add(TblID_Main.Epos, rec);
				break;
			default:
				MyEnvironment.ShowDebugMsgBox();
				break;
			}
		}

		/// <summary>
		/// Adds or replaces the suiting record in every sorted list already built, whatever its
		/// key/cylinder flags are. Lists not yet built pick the record up when GetItem_UserDefSort
		/// builds them.
		/// </summary>
		public void Ins_UserDefSort(MyDbMaster<TblID_Main, FldID_Main>.MyRecB rec)
		{
			if (rec.p_TblID == TblID_Main.Suiting)
			{
				if (m_dict_UserDefSort.ContainsKey(TblID_Main.KeySuiting))
				{
					m_dict_UserDefSort[TblID_Main.KeySuiting].m_sorted_suiting.TryAddOrModify(rec.p_ID, (MyGridRowBase)rec);
				}
				if (m_dict_UserDefSort.ContainsKey(TblID_Main.CylSuiting))
				{
					m_dict_UserDefSort[TblID_Main.CylSuiting].m_sorted_suiting.TryAddOrModify(rec.p_ID, (MyGridRowBase)rec);
				}
			}
			else
			{
				MyEnvironment.ShowDebugMsgBox();
			}
		}

		/// <summary>
		/// Removes the record from its map. The Epos combo box is reset and the key-suiting counter
		/// bumped only if a removal actually happened. A suiting record is removed from both
		/// suiting maps.
		/// </summary>
		public void Del(MyDbMaster<TblID_Main, FldID_Main>.MyRecB rec)
		{
			switch (rec.p_TblID)
			{
			case TblID_Main.Key:
			case TblID_Main.Cyl:
				m_Dict[rec.p_TblID].TryRemove(rec.p_ID);
				break;
			case TblID_Main.Epos:
				if (m_Dict[rec.p_TblID].TryRemove(rec.p_ID))
				{
					m_dict_EposComboBox = null;
				}
				break;
			case TblID_Main.Suiting:
				if (m_Dict[TblID_Main.KeySuiting].TryRemove(rec.p_ID))
				{
					m_last_timestamp_key_suiting++;
				}
				m_Dict[TblID_Main.CylSuiting].TryRemove(rec.p_ID);
				break;
			default:
				MyEnvironment.ShowDebugMsgBox();
				break;
			}
		}

		/// <summary>
		/// Removes the suiting record from each sorted list that has been built.
		/// </summary>
		public void Del_UserDefSort(MyDbMaster<TblID_Main, FldID_Main>.MyRecB rec)
		{
			if (rec.p_TblID == TblID_Main.Suiting)
			{
				if (m_dict_UserDefSort.ContainsKey(TblID_Main.KeySuiting))
				{
					m_dict_UserDefSort[TblID_Main.KeySuiting].m_sorted_suiting.TryRemove(rec.p_ID);
				}
				if (m_dict_UserDefSort.ContainsKey(TblID_Main.CylSuiting))
				{
					m_dict_UserDefSort[TblID_Main.CylSuiting].m_sorted_suiting.TryRemove(rec.p_ID);
				}
			}
			else
			{
				MyEnvironment.ShowDebugMsgBox();
			}
		}

		/// <summary>
		/// Returns a new list. For Suiting, it merges key suitings with cylinder suitings that are
		/// not also key suitings, so a record stored in both maps appears once, taken from the key
		/// map.
		/// </summary>
		public MyList<MyGridRowBase> GetList(TblID_Main tbl_id)
		{
			if (tbl_id == TblID_Main.Suiting)
			{
				MyList<MyGridRowBase> list = new MyList<MyGridRowBase>();
				list.AddRange(m_Dict[TblID_Main.KeySuiting].Values);
				list.AddRange(m_Dict[TblID_Main.CylSuiting].Values.Where((MyDbMaster<TblID_Main, FldID_Main>.MyRecB x) => !((MyRecMain_Suiting)x).p_IsKeySuiting));
				return list;
			}
			return new MyList<MyGridRowBase>((IEnumerable<MyGridRowBase>)m_Dict[tbl_id].Values);
		}

		/// <summary>
		/// Creates cylinder suiting records for every YNC value (and every HG × YNC pair) that no
		/// valid existing cylinder suiting covers. It does nothing while the static lock flag is
		/// set, before loading, or for structures without YNC.
		/// </summary>
		public void KeyLink_Ensure_YN_CylSuiting()
		{
			if (MyLockSys_Cache.m_lock_KeyLink_Ensure_YN_CylSuiting || !IsLoaded)
			{
				return;
			}
			MyStu_YN stu_yn = m_rec_locksys.p_Stu as MyStu_YN;
			if (stu_yn == null || !stu_yn.HasAny_YNC)
			{
				return;
			}
			bool[] foundYnc = null;
			MyStuObjFix objFixYnc = null;
			if (stu_yn.Has_YNC)
			{
				// The found arrays are indexed 0-based, while stored values are 1-based, hence the
				// -1 when marking and the +1 when creating.
				foundYnc = new bool[stu_yn.Cnt_YNC];
				objFixYnc = stu_yn.m_Dict_Info[TblID_Main.CylSuiting][StuObjType.Cyl_Stu_YN];
			}
			bool[,] foundYncHg = null;
			MyStuObjFix objFixYncHg = null;
			if (stu_yn.Has_YNC_HG)
			{
				foundYncHg = new bool[stu_yn.Cnt_HG, stu_yn.Cnt_YNC_HG];
				objFixYncHg = stu_yn.m_Dict_Info[TblID_Main.CylSuiting][StuObjType.Cyl_Stu_YN_HG];
			}
			foreach (MyDbMaster<TblID_Main, FldID_Main>.MyRecB rec in m_Dict[TblID_Main.CylSuiting].Values)
			{
				MyCont_Struct p_Struct = ((MyRecMain_Suiting)rec).p_Struct;
				switch (p_Struct.p_ObjType)
				{
				case StuObjType.Cyl_Stu_YN:
					if (foundYnc != null)
					{
						MyCont_Struct.ToStuObj(TblID_Main.CylSuiting, objFixYnc, p_Struct, MyCont_Struct.m_Empty, out var obj);
						// Objects that fail validation do not count as found, so their slot gets a
						// new suiting.
						if (stu_yn.IsValid_Obj(obj) == StuValidCode.OK)
						{
							long ync = obj.GetValue_Long(StuElemType.Elem_YNC_or_Pos) - 1;
							if (ync < foundYnc.GetLength(0) && ync >= 0)
							{
								foundYnc[ync] = true;
							}
							else
							{
								MyEnvironment.ShowDebugMsgBox();
							}
						}
					}
					break;
				case StuObjType.Cyl_Stu_YN_HG:
					if (foundYncHg != null)
					{
						MyCont_Struct.ToStuObj(TblID_Main.CylSuiting, objFixYncHg, p_Struct, MyCont_Struct.m_Empty, out var obj);
						if (stu_yn.IsValid_Obj(obj) == StuValidCode.OK)
						{
							long hg = obj.GetValue_Long(StuElemType.Elem_HG) - 1;
							long ync = obj.GetValue_Long(StuElemType.Elem_YNC_or_Pos) - 1;
							if (hg < foundYncHg.GetLength(0) && hg >= 0 && ync < foundYncHg.GetLength(1) && ync >= 0)
							{
								foundYncHg[hg, ync] = true;
							}
							else
							{
								MyEnvironment.ShowDebugMsgBox();
							}
						}
					}
					break;
				}
			}
			// For example, with Cnt_YNC = 3 and existing valid suitings for YNC 1 and 3, foundYnc
			// is [true, false, true], and one CylNormal suiting with YNC 2 is inserted.
			if (foundYnc != null)
			{
				for (int i = 0; i < foundYnc.GetLength(0); i++)
				{
					if (!foundYnc[i])
					{
						MyRecMain_Suiting newSuiting = DbM_Cluster.M.NewRec_Suiting(m_rec_locksys.p_ID, SuitingType.CylNormal);
						int yncValue = i + 1;
						newSuiting.p_Struct = MyCont_Struct.StuObjToSuiting(objFixYnc.NewObj(StuElemType.Elem_YNC_or_Pos, yncValue));
						newSuiting.InsertRec();
					}
				}
			}
			// The HG grid exists only when the structure has YNC_HG.
			if (foundYncHg == null)
			{
				return;
			}
			// Every unmarked (hg, ync) cell produces one new suiting carrying both 1-based values.
			for (int j = 0; j < foundYncHg.GetLength(0); j++)
			{
				for (int k = 0; k < foundYncHg.GetLength(1); k++)
				{
					if (foundYncHg[j, k])
					{
						continue;
					}
					MyRecMain_Suiting newSuiting = DbM_Cluster.M.NewRec_Suiting(m_rec_locksys.p_ID, SuitingType.CylNormal);
					int hgValue = j + 1;
					int yncValue = k + 1;
					newSuiting.p_Struct = MyCont_Struct.StuObjToSuiting(objFixYncHg.NewObj(StuElemType.Elem_HG, hgValue, StuElemType.Elem_YNC_or_Pos, yncValue));
					newSuiting.InsertRec();
				}
			}
		}
	}
}
