/*
 * Part of the partial class MyCtrlData_Struct, handling layout, saved state and context parameters
 * for a data control that shows Key and Cyl structure items. The static constructor builds lookup
 * tables shared by every instance: grid actions and main actions to Event values, and structure
 * item IDs to the StuObjType values they cover. OnInitCtrls sets splitter minimum sizes for three
 * layouts (plain, overview, mixed overview). Each splitter move writes all splitter positions into
 * the cached lock-system state through OnGetState, and _OnSetState writes them back. The static
 * loadedCtrl records the control most recently added, so database change notifications for Suiting
 * records can refresh its overview.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Properties;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using KeyMagic.UserControls;

namespace KeyMagic.Sources {
	public partial class MyCtrlData_Struct {
		public StructItemID m_item_id;
		public MyStu_YN m_stu_yn;
		public MyList<MyStuObjFix> m_list_objfix1a, m_list_objfix1b;
		public bool m_is_level_hg, m_is_level_g, m_can_edit_tree_node;
		public int m_hg, m_g;
		public MyList<MyGridRowBase> m_list_grid2;
		public LayoutID m_layoutid_structitem_matrix, m_layoutid_structitem;
		public MyStructItem_State m_structitem_state;
		public MyLockSys_CacheItem m_cache;
		public MyRecMain_LockSys m_recLocksys;

		/// <summary>
		/// Translates a grid toolbar action into the Event it raises. GridAction.New maps to
		/// Event.New1_ByBtn, and Filter has no entry here, unlike in m_Mapper_mainaction_event.
		/// </summary>
		static MyDictionary<GridAction, Event>			m_Mapper_gridaction_to_event;
		/// <summary>
		/// Gives, for each StructItemID, the set of StuObjType values it covers. The plain and
		/// overview IDs of a family carry the whole family; for example Key_HG covers Key_Stu_YN_HG
		/// and Key_Stu_Free, while Key_Free_HG and Key_Free_G each cover only Key_Stu_Free.
		/// </summary>
		static MyDictionary<StructItemID, MyHashSet<StuObjType>>			m_Mapper_id2objfix;
		/// <summary>
		/// Bidirectional, so a MainAction can be turned into an Event and an Event back into its
		/// MainAction. It covers more actions than the grid map, such as Filter, Epos, the
		/// selection actions and the settings actions.
		/// </summary>
		public static MyDictionary_BiDirectional<MainAction, Event>	m_Mapper_mainaction_event;
		/// <summary>
		/// Keyed by item ID and PredicateMode; it is filled by BuildPredicateDict at the end of the
		/// static constructor.
		/// </summary>
		static MyDictionary<Tuple<StructItemID, PredicateMode>, MyFunc>	m_dict_predicate;

		/// <summary>
		/// Runs once, before the type is first used, so all four maps are static and shared by
		/// every instance of the control.
		/// </summary>
		static MyCtrlData_Struct() {
			m_Mapper_gridaction_to_event = new MyDictionary<GridAction, Event>() {
				{ GridAction.CpyShowDlg, Event.Cpy },
				{ GridAction.New, Event.New1_ByBtn },
				{ GridAction.Del, Event.Del },
				{ GridAction.Save, Event.Save },
				{ GridAction.Replace, Event.Replace },
				{ GridAction.Print, Event.Print },
				{ GridAction.FindShowDlg, Event.FindShowDlg },
				{ GridAction.Export, Event.Export },
				{ GridAction.Goto, Event.Goto },
				{ GridAction.KeyArticle, Event.KeyArticle },
				{ GridAction.CylArticle, Event.CylArticle },
				{ GridAction.StatusChg, Event.Status },
			};
			m_Mapper_id2objfix = new MyDictionary<StructItemID, MyHashSet<StuObjType>> {
				{ StructItemID.Key, new MyHashSet<StuObjType> {
					StuObjType.Key_Stu_GHS,
					StuObjType.Key_Stu_YN,
					StuObjType.Key_Stu_YN_HG,
					StuObjType.Key_Stu_Free,
				} },
				{ StructItemID.Key_Overview, new MyHashSet<StuObjType> {
					StuObjType.Key_Stu_GHS,
					StuObjType.Key_Stu_YN,
					StuObjType.Key_Stu_YN_HG,
					StuObjType.Key_Stu_Free,
				} },
				{ StructItemID.Key_GHS, new MyHashSet<StuObjType> {
					StuObjType.Key_Stu_GHS,
				} },
				{ StructItemID.Key_YN, new MyHashSet<StuObjType> {
					StuObjType.Key_Stu_YN,
				} },
				{ StructItemID.Key_Free_GHS, new MyHashSet<StuObjType> {
					StuObjType.Key_Stu_Free,
				} },
				{ StructItemID.Key_HG, new MyHashSet<StuObjType> {
					StuObjType.Key_Stu_YN_HG,
					StuObjType.Key_Stu_Free,
				} },
				{ StructItemID.Key_YN_HG, new MyHashSet<StuObjType> {
					StuObjType.Key_Stu_YN_HG,
				} },
				{ StructItemID.Key_Free_HG, new MyHashSet<StuObjType> {
					StuObjType.Key_Stu_Free,
				} },
				{ StructItemID.Key_Free_G, new MyHashSet<StuObjType> {
					StuObjType.Key_Stu_Free,
				} },
				{ StructItemID.Cyl, new MyHashSet<StuObjType> {
					StuObjType.Cyl_Stu_YN,
					StuObjType.Cyl_Stu_ES_GHS,
					StuObjType.Cyl_Stu_YN_HG,
					StuObjType.Cyl_Stu_ES_HG,
					StuObjType.Cyl_Stu_ES_G,
				} },
				{ StructItemID.Cyl_Overview, new MyHashSet<StuObjType> {
					StuObjType.Cyl_Stu_YN,
					StuObjType.Cyl_Stu_ES_GHS,
					StuObjType.Cyl_Stu_YN_HG,
					StuObjType.Cyl_Stu_ES_HG,
					StuObjType.Cyl_Stu_ES_G,
				} },
				{ StructItemID.Cyl_YN, new MyHashSet<StuObjType> {
					StuObjType.Cyl_Stu_YN,
				} },
				{ StructItemID.Cyl_ES_GHS, new MyHashSet<StuObjType> {
					StuObjType.Cyl_Stu_ES_GHS,
				} },
				{ StructItemID.Cyl_HG, new MyHashSet<StuObjType> {
					StuObjType.Cyl_Stu_YN_HG,
					StuObjType.Cyl_Stu_ES_HG,
					StuObjType.Cyl_Stu_ES_G,
				} },
				{ StructItemID.Cyl_YN_HG, new MyHashSet<StuObjType> {
					StuObjType.Cyl_Stu_YN_HG,
				} },
				{ StructItemID.Cyl_ES_HG, new MyHashSet<StuObjType> {
					StuObjType.Cyl_Stu_ES_HG,
				} },
				{ StructItemID.Cyl_ES_G, new MyHashSet<StuObjType> {
					StuObjType.Cyl_Stu_ES_G,
				} },
			};

			// Built from an array of pairs rather than an initializer list, because this
			// dictionary type takes the pairs through its constructor.
			m_Mapper_mainaction_event = new MyDictionary_BiDirectional<MainAction, Event>(new KeyValuePair<MainAction, Event>[] {
				new KeyValuePair<MainAction, Event>(MainAction.RecCpy, Event.Cpy),
				new KeyValuePair<MainAction, Event>(MainAction.RecDel, Event.Del),
				new KeyValuePair<MainAction, Event>(MainAction.RecSave, Event.Save),
				new KeyValuePair<MainAction, Event>(MainAction.Replace, Event.Replace),
				new KeyValuePair<MainAction, Event>(MainAction.Print, Event.Print),
				new KeyValuePair<MainAction, Event>(MainAction.FindShowDlg, Event.FindShowDlg),
				new KeyValuePair<MainAction, Event>(MainAction.Export, Event.Export),
				new KeyValuePair<MainAction, Event>(MainAction.Filter, Event.Filter),
				new KeyValuePair<MainAction, Event>(MainAction.Goto, Event.Goto),
				new KeyValuePair<MainAction, Event>(MainAction.KeyArticle, Event.KeyArticle),
				new KeyValuePair<MainAction, Event>(MainAction.CylArticle, Event.CylArticle),
				new KeyValuePair<MainAction, Event>(MainAction.Epos, Event.Epos),
				new KeyValuePair<MainAction, Event>(MainAction.StatusChg, Event.Status),
				new KeyValuePair<MainAction, Event>(MainAction.SelectAll, Event.SelectAll),
				new KeyValuePair<MainAction, Event>(MainAction.Grid_ClipBoard_Copy, Event.Grid_ClipBoard_Copy),
				new KeyValuePair<MainAction, Event>(MainAction.Selection_Copy, Event.Selection_Copy),
				new KeyValuePair<MainAction, Event>(MainAction.Selection_Paste, Event.Selection_Paste),
				new KeyValuePair<MainAction, Event>(MainAction.Selection_Toggle, Event.Selection_Toggle),
				new KeyValuePair<MainAction, Event>(MainAction.Sett_Proj_User_Sort_FavoriteSubMenu, Event.Sett_Proj_User_Sort_FavoriteSubMenu),
				new KeyValuePair<MainAction, Event>(MainAction.Sett_Proj_User_Grid, Event.Sett_Proj_User_Grid),
				new KeyValuePair<MainAction, Event>(MainAction.Sett_Proj_User_KeyLink, Event.Sett_Proj_User_KeyLink),
				new KeyValuePair<MainAction, Event>(MainAction.Sett_Proj_User_Sort_Active, Event.Sett_Proj_User_Sort_Active),
				new KeyValuePair<MainAction, Event>(MainAction.Sett_Proj_User_Sort_Favorite, Event.Sett_Proj_User_Sort_Favorite),
				new KeyValuePair<MainAction, Event>(MainAction.UserDefSort, Event.UserDefSort),
			});

			// Called last, once the other maps already exist.
			BuildPredicateDict();
		}

		/// <summary>
		/// Host user control. OnRegisterDataHandlingType sets it to read-write, and OnCtrlAdded
		/// publishes it through the static loadedCtrl.
		/// </summary>
		private MyUserControl Ctrl;
		/// <summary>
		/// HorSplit2 is set up only in the overview layouts and HorSplit3 only in the mixed
		/// overview. The handlers below therefore null-check them before laying them out.
		/// </summary>
		public MySplitContainer VerSplit1, VerSplit2, HorSplit1, HorSplit2, HorSplit3;
		public void OnRegisterDataHandlingType() {
			Ctrl.p_DataHandlingType = DataHandlingType.ReadWrite;
		}
		/// <summary>
		/// Refreshes the data behind a wait indicator. With SetFocus true it raises Refresh1,
		/// otherwise RefreshList1. Only after the wait scope is disposed does it clear
		/// EnterGrid1Locked and enter the first grid.
		/// </summary>
		public void OnHeavyLoadData(bool SetFocus) {
			using (Program.MainForm.NewWait(50, MyCult.GetStr(StrID.LoadingData))) {
				OnEvent(SetFocus ? Event.Refresh1 : Event.RefreshList1);
			}
			EnterGrid1Locked = false;
			OnGrid1Enter(true, true);
		}

		ToolStripButton
			m_btn_new2,
			m_btn_del2,
			m_btn_synch_suiting,
			m_btn_assign2,
			m_btn_assign3,
			m_btn_assign4,
			m_btn_show_matrix,
			m_btn_show_struct;
		public MyGrid myGrid1a, myGrid1b, myGrid2, myGrid3;
		MyToolStrip myStrip1, myStrip1a, myStrip1b, myStrip2, myStrip3, myStrip4;
		public MyCtrl_OverviewHG myCtrlOverviewHG;
		public Panel panel4;
		MyCtrlData_Struct m_lastGrid2;
		MyList<Tuple<Grid3ListType, Grid3ListFlag, long, long>> m_lastGrid3;
		MyDictionary<Event, Job[]> m_dict_event_2_jobs;

		public MyHG_Data m_HG_Data;
		public MyCtrl_StructMask m_maskCtrl1a, m_maskCtrl1b;
		Event m_event_in_progress;
		ulong m_last_timestamp_key_suiting;

		MyDictionary<Keys, FnctKey> m_mapper_key_2_fnctkey;

		/// <summary>
		/// Sets splitter minimum sizes for the current layout. Inner splitters are sized before the
		/// outer ones, because each outer panel minimum is copied from the inner splitter's minimum
		/// total size. Swapping that order would read a stale MinimumSize.
		/// </summary>
		public void OnInitCtrls() {
			if (IsOverview) {
				if (IsOverviewMixed) {
					VerSplit2.SplitterMoved += VerSplit2_SplitterMoved;
					VerSplit2.Panel1MinSize = 100;
					VerSplit2.Panel2MinSize = 100;
					// VerSplit2 needs 100 + 100 = 200 px of width, so VerSplit1.Panel2MinSize
					// becomes 200 and VerSplit1 needs 160 + 200 = 360 px.
					VerSplit2.MinimumSize = new Size(VerSplit2.Panel1MinSize+ VerSplit2.Panel2MinSize, 100);
					VerSplit1.SplitterMoved += VerSplit1_SplitterMoved;
					VerSplit1.Panel1MinSize = 160;
					VerSplit1.Panel2MinSize = VerSplit2.MinimumSize.Width;
					VerSplit1.MinimumSize = new Size(VerSplit1.Panel1MinSize + VerSplit1.Panel2MinSize, 100);
					HorSplit3.SplitterMoved += HorSplit3_SplitterMoved;
					HorSplit3.Panel1MinSize = 100;
					HorSplit3.Panel2MinSize = 100;
					// In the mixed overview HorSplit3 needs 200 px of height and HorSplit2 100 +
					// 200 = 300 px. HorSplit1 takes these as its panel minimums, so it needs 200 +
					// 300 = 500 px.
					HorSplit3.MinimumSize = new Size(100, HorSplit3.Panel1MinSize + HorSplit3.Panel2MinSize);
					HorSplit2.SplitterMoved += HorSplit2_SplitterMoved;
					HorSplit2.Panel1MinSize = 100;
					HorSplit2.Panel2MinSize = 200;
					HorSplit2.MinimumSize = new Size(100, HorSplit2.Panel1MinSize + HorSplit2.Panel2MinSize);
					HorSplit1.SplitterMoved += HorSplit1_SplitterMoved;
					HorSplit1.Panel1MinSize = HorSplit3.MinimumSize.Height;
					HorSplit1.Panel2MinSize = HorSplit2.MinimumSize.Height;
					HorSplit1.MinimumSize = new Size(100, HorSplit1.Panel1MinSize + HorSplit1.Panel2MinSize);
					// Repaints every splitter after all minimums are set, so none is shown with
					// partly applied limits.
					VerSplit1.Refresh();
					VerSplit2.Refresh();
					HorSplit1.Refresh();
					HorSplit2.Refresh();
					HorSplit3.Refresh();
				} else {
					VerSplit2.SplitterMoved += VerSplit2_SplitterMoved;
					VerSplit2.Panel1MinSize = 100;
					VerSplit2.Panel2MinSize = 100;
					VerSplit2.MinimumSize = new Size(VerSplit2.Panel1MinSize+ VerSplit2.Panel2MinSize, 100);
					VerSplit1.SplitterMoved += VerSplit1_SplitterMoved;
					VerSplit1.Panel1MinSize = 160;
					VerSplit1.Panel2MinSize = VerSplit2.MinimumSize.Width;
					VerSplit1.MinimumSize = new Size(VerSplit1.Panel1MinSize + VerSplit1.Panel2MinSize, 100);
					HorSplit2.SplitterMoved += HorSplit2_SplitterMoved;
					HorSplit2.Panel1MinSize = 100;
					HorSplit2.Panel2MinSize = 200;
					HorSplit2.MinimumSize = new Size(100, HorSplit2.Panel1MinSize + HorSplit2.Panel2MinSize);
					HorSplit1.SplitterMoved += HorSplit1_SplitterMoved;
					HorSplit1.Panel1MinSize = 100;
					// Without HorSplit3, the first panel of HorSplit1 keeps a fixed 100 px
					// minimum, and HorSplit1 needs 100 + 300 = 400 px.
					HorSplit1.Panel2MinSize = HorSplit2.MinimumSize.Height;
					HorSplit1.MinimumSize = new Size(100, HorSplit1.Panel1MinSize + HorSplit1.Panel2MinSize);
					VerSplit1.Refresh();
					VerSplit2.Refresh();
					HorSplit1.Refresh();
					HorSplit2.Refresh();
				}
				// Returns early so the plain-layout settings below do not overwrite the overview
				// minimums.
				return;
			}

			// In the plain layout VerSplit2 needs 100 + 300 = 400 px of width, so VerSplit1 needs
			// 100 + 400 = 500 px. HorSplit1 needs 100 + 200 = 300 px of height.
			VerSplit2.SplitterMoved += VerSplit2_SplitterMoved;
			VerSplit2.Panel1MinSize = 100;
			VerSplit2.Panel2MinSize = 300;
			VerSplit2.MinimumSize = new Size(VerSplit2.Panel1MinSize+ VerSplit2.Panel2MinSize, 100);
			VerSplit1.SplitterMoved += VerSplit1_SplitterMoved;
			VerSplit1.Panel1MinSize = 100;
			VerSplit1.Panel2MinSize = VerSplit2.MinimumSize.Width;
			VerSplit1.MinimumSize = new Size(VerSplit1.Panel1MinSize + VerSplit1.Panel2MinSize, 100);
			HorSplit1.SplitterMoved += HorSplit1_SplitterMoved;
			HorSplit1.Panel1MinSize = 100;
			HorSplit1.Panel2MinSize = 200;
			HorSplit1.MinimumSize = new Size(100, HorSplit1.Panel1MinSize + HorSplit1.Panel2MinSize);
			VerSplit1.Refresh();
			VerSplit2.Refresh();
			HorSplit1.Refresh();
		}

		/// <summary>
		/// Saves all splitter positions, refreshes every tool strip when in overview mode, then
		/// relays out VerSplit2, whose available width has just changed.
		/// </summary>
		private void VerSplit1_SplitterMoved(object sender, SplitterEventArgs e) {
			OnGetState();
			if (IsOverview) {
				OnEvent(Event.Refresh_ToolStripAll);
			}
			if (VerSplit2 != null) {
				VerSplit2.PerformLayout();
			}
		}
		private void VerSplit2_SplitterMoved(object sender, SplitterEventArgs e) {
			OnGetState();
		}

		/// <summary>
		/// HorSplit1 holds HorSplit3 and HorSplit2 in the mixed overview, so both are relaid out
		/// after it moves, provided they exist.
		/// </summary>
		private void HorSplit1_SplitterMoved(object sender, SplitterEventArgs e) {
			OnGetState();
			if (HorSplit3 != null) {
				HorSplit3.PerformLayout();
			}
			if (HorSplit2 != null) {
				HorSplit2.PerformLayout();
			}
		}
		private void HorSplit2_SplitterMoved(object sender, SplitterEventArgs e) {
			OnGetState();
		}

		/// <summary>
		/// A move of HorSplit3 changes the space left to HorSplit2, so HorSplit2 is relaid out as
		/// well.
		/// </summary>
		private void HorSplit3_SplitterMoved(object sender, SplitterEventArgs e) {
			OnGetState();
			if (HorSplit2 != null) {
				HorSplit2.PerformLayout();
			}
		}
		/// <summary>
		/// Only one control is tracked at a time. A later add replaces the earlier one, and
		/// removing any control clears the field.
		/// </summary>
		public void OnCtrlAdded() {
			loadedCtrl = Ctrl;
		}
		public void OnCtrlRemoving() {
			loadedCtrl = null;
		}

		static UserControls.MyUserControl loadedCtrl;

		/// <summary>
		/// Refreshes HG data only when every condition holds. A control must be loaded, and the
		/// record must be a non-null Suiting record. The loaded control's parameters must include a
		/// MyCtrlData_Struct in overview mode, with both m_HG_Data and myCtrlOverviewHG set. Any
		/// failed check returns silently. Because it reads the static loadedCtrl, the refresh
		/// targets the most recently added control.
		/// </summary>
		private static void DoEvent(KeyMagic.Sources.DataBase.MyDbMaster<TblID_Main, FldID_Main>.MyRecB rec) {
			if (loadedCtrl == null) {
				return;
			}
			if (rec == null) {
				return;
			}
			if (rec.p_TblID != TblID_Main.Suiting) {
				return;
			}
			MyCtrlData_Struct Ctrl = MyTools.FindParam<MyCtrlData_Struct>(loadedCtrl.p_Lay.p_Param);
			if (Ctrl == null) {
				return;
			}
			if (!Ctrl.IsOverview) {
				return;
			}
			if (Ctrl.m_HG_Data == null) {
				return;
			}
			if (Ctrl.myCtrlOverviewHG == null) {
				return;
			}
			Ctrl.m_HG_Data.Refresh(Ctrl.myCtrlOverviewHG, true);
		}

		/// <summary>
		/// The insert, delete and update handlers ignore their flags and forward only the record to
		/// DoEvent.
		/// </summary>
		public static void OnEvent_Ins(KeyMagic.Sources.DataBase.MyDbMaster<TblID_Main, FldID_Main>.MyRecB rec, InsFlag flag) {
			DoEvent(rec);
		}

		public static void OnEvent_Del(KeyMagic.Sources.DataBase.MyDbMaster<TblID_Main, FldID_Main>.MyRecB rec, DelFlag flag) {
			DoEvent(rec);
		}

		public static void OnEvent_Upd(KeyMagic.Sources.DataBase.MyDbMaster<TblID_Main, FldID_Main>.MyRecB rec, UpdFlag flag) {
			DoEvent(rec);
		}

		/// <summary>
		/// Copies the current splitter distances into the cached lock-system state. Key, Cyl, Key
		/// overview, Cyl overview and mixed overview each have their own fields, so each mode keeps
		/// its own layout. ShowSideA is stored in every mode except the two Key modes. An
		/// exception, such as a null splitter or cache, ends the copy where it occurred, and
		/// nothing is reported.
		/// </summary>
		public void OnGetState() {
			try {
				MyCont_LockSysState state = m_cache.m_locksysState;
				if (!IsOverview) {
					if (IsKey) {
						state.p_HorSplitt1_Key = HorSplit1.SplitterDistance;
						state.p_VerSplitt1_Key = VerSplit1.SplitterDistance;
						state.p_VerSplitt2_Key = VerSplit2.SplitterDistance;
					} else {
						state.p_ShowSideA = ShowSideA;
						state.p_HorSplitt1_Cyl = HorSplit1.SplitterDistance;
						state.p_VerSplitt1_Cyl = VerSplit1.SplitterDistance;
						state.p_VerSplitt2_Cyl = VerSplit2.SplitterDistance;
					}
				} else {
					if (IsOverviewMixed) {
						state.p_ShowSideA = ShowSideA;
						state.p_HorSplitt1_MixedOverview = HorSplit1.SplitterDistance;
						state.p_HorSplitt2_MixedOverview = HorSplit2.SplitterDistance;
						state.p_HorSplitt3_MixedOverview = HorSplit3.SplitterDistance;
						state.p_VerSplitt1_MixedOverview = VerSplit1.SplitterDistance;
						state.p_VerSplitt2_MixedOverview = VerSplit2.SplitterDistance;
					} else {
						if (IsKey) {
							state.p_HorSplitt1_KeyOverview = HorSplit1.SplitterDistance;
							state.p_HorSplitt2_KeyOverview = HorSplit2.SplitterDistance;
							state.p_VerSplitt1_KeyOverview = VerSplit1.SplitterDistance;
							state.p_VerSplitt2_KeyOverview = VerSplit2.SplitterDistance;
						} else {
							state.p_ShowSideA = ShowSideA;
							state.p_HorSplitt1_CylOverview = HorSplit1.SplitterDistance;
							state.p_HorSplitt2_CylOverview = HorSplit2.SplitterDistance;
							state.p_VerSplitt1_CylOverview = VerSplit1.SplitterDistance;
							state.p_VerSplitt2_CylOverview = VerSplit2.SplitterDistance;
						}
					}
				}
			} catch (Exception) {
			}
		}
		/// <summary>
		/// Mirror of OnGetState. It first lets the state recompute its splitter distances for the
		/// current mode and control, then assigns them and calls RefreshSplitter on each splitter
		/// it set. Key modes always force ShowSideA to false. In overview modes the HG overview
		/// control receives both flags before the splitters are positioned. Exceptions are
		/// swallowed in the same way as in OnGetState.
		/// </summary>
		void _OnSetState(bool forceRefreshState, bool optimiseHeight) {
			try {
				MyCont_LockSysState state = m_cache.m_locksysState;
				state.RefreshSplitterDistance(IsKey, IsOverview, IsOverviewMixed, Ctrl);
				if (!IsOverview) {
					if (IsKey) {
						ShowSideA = false;
						HorSplit1.SplitterDistance = state.p_HorSplitt1_Key;
						VerSplit1.SplitterDistance = state.p_VerSplitt1_Key;
						VerSplit2.SplitterDistance = state.p_VerSplitt2_Key;
					} else {
						ShowSideA = state.p_ShowSideA;
						HorSplit1.SplitterDistance = state.p_HorSplitt1_Cyl;
						VerSplit1.SplitterDistance = state.p_VerSplitt1_Cyl;
						VerSplit2.SplitterDistance = state.p_VerSplitt2_Cyl;
					}
					HorSplit1.RefreshSplitter();
					VerSplit1.RefreshSplitter();
					VerSplit2.RefreshSplitter();
				} else {
					myCtrlOverviewHG.OnSetState(this, forceRefreshState, optimiseHeight);
					if (IsOverviewMixed) {
						ShowSideA = state.p_ShowSideA;
						HorSplit1.SplitterDistance = state.p_HorSplitt1_MixedOverview;
						HorSplit2.SplitterDistance = state.p_HorSplitt2_MixedOverview;
						HorSplit3.SplitterDistance = state.p_HorSplitt3_MixedOverview;
						VerSplit1.SplitterDistance = state.p_VerSplitt1_MixedOverview;
						VerSplit2.SplitterDistance = state.p_VerSplitt2_MixedOverview;
						HorSplit1.RefreshSplitter();
						HorSplit2.RefreshSplitter();
						HorSplit3.RefreshSplitter();
						VerSplit1.RefreshSplitter();
						VerSplit2.RefreshSplitter();
					} else {
						if (IsKey) {
							ShowSideA = false;
							HorSplit1.SplitterDistance = state.p_HorSplitt1_KeyOverview;
							HorSplit2.SplitterDistance = state.p_HorSplitt2_KeyOverview;
							VerSplit1.SplitterDistance = state.p_VerSplitt1_KeyOverview;
							VerSplit2.SplitterDistance = state.p_VerSplitt2_KeyOverview;
						} else {
							ShowSideA = state.p_ShowSideA;
							HorSplit1.SplitterDistance = state.p_HorSplitt1_CylOverview;
							HorSplit2.SplitterDistance = state.p_HorSplitt2_CylOverview;
							VerSplit1.SplitterDistance = state.p_VerSplitt1_CylOverview;
							VerSplit2.SplitterDistance = state.p_VerSplitt2_CylOverview;
						}
						HorSplit1.RefreshSplitter();
						HorSplit2.RefreshSplitter();
						VerSplit1.RefreshSplitter();
						VerSplit2.RefreshSplitter();
					}
				}
			} catch (Exception) {
			}
		}
		/// <summary>
		/// OnSetState forces the state refresh. The OnSynchState overloads do not force it, and
		/// only the one-argument overload can ask for height optimisation.
		/// </summary>
		public void OnSetState() {
			_OnSetState(true, false);
		}
		public void OnSynchState() {
			_OnSetState(false, false);
		}
		public void OnSynchState(bool optimiseHeight) {
			_OnSetState(false, optimiseHeight);
		}

		/// <summary>
		/// Each flag bit is tested on its own, so a combined Flags value runs the Culture,
		/// KeyLinkMask and Privileges blocks in that order. The mask controls may be null and are
		/// skipped when absent.
		/// </summary>
		public void OnProgEventCtrl(Object Sender, CommonClasses.CtrlFlag Flags) {
			if ((Flags & CtrlFlag.Culture) != 0) {
				OnEvent(Event.Refresh_ToolStripAll);
				if (m_maskCtrl1a != null) {
					m_maskCtrl1a.RefreshCulture();
				}
				if (m_maskCtrl1b != null) {
					m_maskCtrl1b.RefreshCulture();
				}
			}
			if ((Flags & CtrlFlag.KeyLinkMask) != 0) {
				if (m_maskCtrl1a != null) {
					m_maskCtrl1a.RegisterList();
				}
				if (m_maskCtrl1b != null) {
					m_maskCtrl1b.RegisterList();
				}
			}
			if ((Flags & CtrlFlag.Privileges) != 0) {
				if (IsOverview) {
					myCtrlOverviewHG.OnRefreshMetrics();
				}
				if (m_maskCtrl1a != null) {
					m_maskCtrl1a.ReadonlyEnableClear();
				}
				if (m_maskCtrl1b != null) {
					m_maskCtrl1b.ReadonlyEnableClear();
				}
			}
		}

		/// <summary>
		/// Builds the extra parameters a main action needs. Filter appends this control to the
		/// incoming parameters, whatever the source control is. Every other action needs the source
		/// to be a MyGrid or a MyCtrl_StructMask, whose Grid is used instead; otherwise it returns
		/// false with ParamOut null.
		/// </summary>
		public bool OnContextParam(MainAction Action, Control SourceControl, object[] ParamIn, out object[] ParamOut) {
			ParamOut = null;
			if (Action == MainAction.Filter) {
				using (MyList<object> list = new MyList<object>()) {
					if (ParamIn != null && ParamIn.Length != 0) {
						list.AddRange(ParamIn);
					}
					list.Add(this);
					ParamOut = list.ToArray();
				}
				return true;
			}
			MyGrid grid = SourceControl as MyGrid;
			if (grid == null) {
				MyCtrl_StructMask maskCtrl = SourceControl as MyCtrl_StructMask;
				if (maskCtrl == null) {
					return false;
				}
				grid = maskCtrl.Grid;
			}
			// Only myGrid1a selects Tbl1a; any other grid, myGrid2 included, gets Tbl1b.
			KeyMagic.Sources.DataBase.MyTblMain_Module sql_generic = grid == myGrid1a ? Tbl1a : Tbl1b;
			switch (Action) {
			case MainAction.ScreenShot_Data:
			case MainAction.Grid_ClipBoard_Copy:
			case MainAction.SelectAll:
			case MainAction.Selection_Copy:
			case MainAction.Selection_Paste:
			case MainAction.Selection_Toggle:
			case MainAction.Goto:
			case MainAction.Export:
			case MainAction.UserDefSort:
			case MainAction.FindShowDlg:
			// These three groups append the same three objects after the incoming parameters. For
			// example, RecSave from myGrid1a with ParamIn {x} returns {x, current user record,
			// m_recLocksys, Tbl1a}.
			using (MyList<object> list = new MyList<object>()) {
				if (ParamIn != null && ParamIn.Length != 0) {
					list.AddRange(ParamIn);
				}
				list.AddRange(new object[] { DbM_Cluster.M.p_Rec_User, m_recLocksys, sql_generic });
				ParamOut = list.ToArray();
			}
			return true;
			case MainAction.Replace:
			case MainAction.StatusChg:
			case MainAction.KeyArticle:
			case MainAction.CylArticle:
			case MainAction.Epos:
			using (MyList<object> list = new MyList<object>()) {
				if (ParamIn != null && ParamIn.Length != 0) {
					list.AddRange(ParamIn);
				}
				list.AddRange(new object[] { DbM_Cluster.M.p_Rec_User, m_recLocksys, sql_generic });
				ParamOut = list.ToArray();
			}
			return true;
			case MainAction.RecCpy:
			case MainAction.RecDel:
			case MainAction.RecSave:
			using (MyList<object> list = new MyList<object>()) {
				if (ParamIn != null && ParamIn.Length != 0) {
					list.AddRange(ParamIn);
				}
				list.AddRange(new object[] { DbM_Cluster.M.p_Rec_User, m_recLocksys, sql_generic });
				ParamOut = list.ToArray();
			}
			return true;
			case MainAction.Print:
			using (MyList<object> list = new MyList<object>()) {
				if (ParamIn != null && ParamIn.Length != 0) {
					list.AddRange(ParamIn);
				}
				// Print appends the chosen table and the list GetList1 builds from it, instead of
				// the user and lock-system records.
				list.AddRange(new object[] {
					sql_generic,
					GetList1(sql_generic) });
				ParamOut = list.ToArray();
			}
			return true;
			}
			// Reached for any action not listed above, with ParamOut still null.
			return false;
		}
	}
}
