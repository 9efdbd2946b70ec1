/*
 * Job handlers for the structure view. Each returns an EventResult, where OK lets the caller go on
 * and any other value stops it, and most work through a MyStatusInfo that GetStatusInfo builds
 * fresh for one grid or event. The creation jobs store suiting, key or cylinder records in the
 * database before adding their rows to a grid. The delete job removes grid rows and then the
 * suiting records behind them. Grid 2 is fed by Qry_Grid2, which merges rows generated from the
 * active obj_fix list (Load_Grid2_ListA, cached in m_cache) with rows built from stored suitings
 * (Load_Grid2_ListB) through the sorted merge in JoinList.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Properties;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Dialogs;
using KeyMagic.UserControls;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using MyRecB = KeyMagic.Sources.DataBase.MyDbMaster<KeyMagic.Sources.DataBase.TblID_Main, KeyMagic.Sources.DataBase.FldID_Main>.MyRecB;

namespace KeyMagic.Sources
{
	public partial class MyCtrlData_Struct
	{
		//-----------------------------------------------------------------------------------------
		// Job
		//-----------------------------------------------------------------------------------------
		private EventResult Job_Refresh_ToolStrip4(params object[] p)
		{
			RefreshToolStripItems(StatusType.Grid4);

			return EventResult.OK;
		}

		private EventResult Job_Refresh_ToolStrip_All(params object[] p)
		{
			// Runs the six refresh jobs in this order and returns the first result other than OK
			// at once, so every later job is skipped; e.g. if Job_Refresh_ToolStrip2 returns
			// Cancel, 3 and 4 never run.
			foreach (Job job in new Job[] {
				Job_Refresh_ToolStrip1, 
				Job_Refresh_ToolStrip1a, 
				Job_Refresh_ToolStrip1b, 
				Job_Refresh_ToolStrip2, 
				Job_Refresh_ToolStrip3, 
				Job_Refresh_ToolStrip4 })
			{
				EventResult evres_1 = job();
				if (evres_1 != EventResult.OK)
					return evres_1;
			}

			return EventResult.OK;
		}

		private EventResult Job_Assign2(params object[] p)
		{
			// Each assign job builds a new status info for its grid and turns a false Assign
			// result into Cancel_Error; Job_Assign3 and Job_Assign4 differ only in the StatusType
			// passed.
			if (!GetStatusInfo(StatusType.Grid2).Assign())
				return EventResult.Cancel_Error;

			return EventResult.OK;
		}

		private long GetYnIndex()
		{
			// Scans grid 3 columns in order and returns the m_YNK_Index of the first column that
			// both shows the YNK index field and is selected, so -1 means no such column exists.
			foreach (MyGridCol_StuNew colx in myGrid3.p_Columns)
				if (colx.m_Fld.p_FldID == FldID_Main.NoTbl_Stu_YNK_Index && colx.GetFlag(GridColumnFlag.Selected))
					return colx.m_YNK_Index;
			return -1;
		}

		private EventResult Job_Assign3(params object[] p)
		{
			if (!GetStatusInfo(StatusType.Grid3).Assign())
				return EventResult.Cancel_Error;

			return EventResult.OK;
		}

		private EventResult Job_Assign4(params object[] p)
		{
			if (!GetStatusInfo(StatusType.Grid4).Assign())
				return EventResult.Cancel_Error;

			return EventResult.OK;
		}

		//-----------------------------------------------------------------------------------------
		// Job
		//-----------------------------------------------------------------------------------------
		private EventResult Job_New2(params object[] p)
		{
			MyStatusInfo status_info = GetStatusInfo(StatusType.Grid2);
			// A disabled New button ends the job with OK rather than an error result, and nothing
			// is created.
			if (!status_info.ToolStripBtn_New2_Enabled)
				return EventResult.OK;

			// Only the first pending entry is used: Item1 is the position handed to InsertRow and
			// Item2 the row whose suiting structure goes into the new record.
			Tuple<int, MyGridRow_Stu> item = status_info.m_list_new2[0];
			// The suiting type follows the active suiting table: KeySuiting for the key suiting
			// table, CylSuiting for any other.
			MyRecMain_Suiting rec_suiting = DbM_Cluster.M.NewRec_Suiting(m_recLocksys.p_ID, TblSuitingActive.p_TblID == TblID_Main.KeySuiting ? SuitingType.KeySuiting : SuitingType.CylSuiting);
			rec_suiting.p_Struct = item.Item2.m_struct_suiting;
			rec_suiting.InsertRec();

			// The row is inserted into the grid only after the record has been stored.
			myGrid2.InsertRow(item.Item2, item.Item1, MyGrid.SelFlag.InsertBelow | MyGrid.SelFlag.CallEvent | MyGrid.SelFlag.EnsureVisible);

			return EventResult.OK;
		}

		private EventResult Job_Del2(params object[] p)
		{
			MyStatusInfo status_info = GetStatusInfo(StatusType.Grid2);
			if (!status_info.ToolStripBtn_Delete2_Enabled)
				return EventResult.OK;

			//-----------------------------------------------------------------------------------------
			// Ask user if any key is connected
			//-----------------------------------------------------------------------------------------
			MyList<Tuple<MyGridRow_Stu, MyList<MyRecMain_Suiting>>> list_row_suiting_list_key_cyl = new MyList<Tuple<MyGridRow_Stu, MyList<MyRecMain_Suiting>>>();
			// Suitings of every row to delete are fetched now, before DeleteBySelection, and kept
			// for the deletion step below; the connected-key test stops running once one connected
			// key has been found.
			bool any_key_connected = false;
			foreach (MyGridRow_Stu row_stu in status_info.m_list_delete2)
			{
				MyList<MyRecMain_Suiting> suiting_list = row_stu.Get_Suitings();
				if (!any_key_connected)
					any_key_connected = suiting_list.Any(x => x.HasAnyKeyConnected());
				list_row_suiting_list_key_cyl.Add(Tuple.Create(row_stu, suiting_list));
			}
			// The confirmation appears only when some suiting has a connected key; declining
			// returns OK with nothing deleted.
			if (any_key_connected)
				if (MyDlg_MsgBox.ShowDlg_Question(Program.MainForm, MyCult.GetStr(StrID.Delete), MyCult.GetStr(StrID.Suiting_QryKeysCon), MessageBoxOpt.BtnInfo_OK_cancel) != DialogResult.OK)
					return EventResult.OK;

			//-----------------------------------------------------------------------------------------
			// Do and update UI
			//-----------------------------------------------------------------------------------------
			myGrid2.DeleteBySelection(true, null);
			// Grid rows are removed first, then every suiting record gathered above is deleted
			// from the database.
			foreach (Tuple<MyGridRow_Stu, MyList<MyRecMain_Suiting>> item in list_row_suiting_list_key_cyl)
				foreach (MyRecMain_Suiting rec_suiting in item.Item2)
					rec_suiting.DeleteRec();

			return EventResult.OK;
		}

		private IMyRecMain_KeyOrCyl NewRec(MyRecMain_Suiting rec_suiting, MyCont_Struct struct_key_or_cyl)
		{
			// A record is linked to a suiting only when both arguments are given; NewRec(null,
			// null) creates an unlinked record.
			bool assign = rec_suiting != null && struct_key_or_cyl != null;

			IMyRecMain_KeyOrCyl rec_key_cyl;
			// Both branches give the new record a sort key between the first selected record and
			// the next one in user-defined order, so it sorts directly after the selection; they
			// differ in record type and in a key taking the suiting description as its user text.
			if (IsKey)
			{
				MyRecB rec_selected = GridActive.p_FirstSelected as MyRecB;
				MyRecB rec_next = MyLockSys_Cache.FindNextRec_UserDefSort(TblActive, rec_selected);
				MyRecMain_Key rec_key = DbM_Cluster.M.NewRec_Key(m_recLocksys.p_ID, true, TblActive.EnsureSortKey_Between(rec_selected, rec_next, m_recLocksys.p_ID));
				if (assign)
					rec_key.p_User = rec_suiting.p_Desc;
				rec_key_cyl = rec_key;
			}
			else
			{
				MyRecB rec_selected = GridActive.p_FirstSelected as MyRecB;
				MyRecB rec_next = MyLockSys_Cache.FindNextRec_UserDefSort(TblActive, rec_selected);
				MyRecMain_Cyl rec_cyl = DbM_Cluster.M.NewRec_Cyl(m_recLocksys.p_ID, true, TblActive.EnsureSortKey_Between(rec_selected, rec_next, m_recLocksys.p_ID));
				rec_key_cyl = rec_cyl;
			}
			// Linking sets the side A suiting ID and the side A structure; the record is returned
			// without being inserted, so the caller calls InsertRec.
			if (assign)
			{
				rec_key_cyl.p_SuitingA_ID = rec_suiting.p_ID;
				rec_key_cyl.SetStruct(RecFlag.SideA, struct_key_or_cyl);
			}

			return rec_key_cyl;
		}

		private EventResult Job_New1(params object[] p)
		{
			MyGrid.SelFlag sel_flag = MyGrid.SelFlag.InsertBelow | MyGrid.SelFlag.CallEvent | MyGrid.SelFlag.EnsureVisible;
			MyStatusInfo status_info;

			// The status info used depends on the event currently being handled; any other event
			// cancels the job.
			switch (m_event_in_progress)
			{
				case Event.New1_ByBtn: status_info = GetStatusInfo(StatusType.New_ByBtn); break;
				case Event.New1_ByDblClick: status_info = GetStatusInfo(StatusType.New_ByDblClick); break;
				default: return EventResult.Cancel;
			}

			// Without a valid assign list only electronic key or cylinder items create a blank
			// record; every other item cancels.
			if (!status_info.ListValid_Assign)
			{
				IMyRecMain_KeyOrCyl rec_key_cyl;
				switch (ItemIDActive)
				{
					case StructItemID.Key_Elec:
					case StructItemID.Cyl_Elec:
						rec_key_cyl = NewRec(null, null);
						break;
					default:
						rec_key_cyl = null;
						break;
				}
				if (rec_key_cyl == null)
					return EventResult.Cancel;

				rec_key_cyl.InsertRec();

				GridActive.AddRow((MyRecB)rec_key_cyl, sel_flag);
				GridActive.Update();
			}
			else
			{
				// Each assign element is parsed into a structure object; a blank text or an
				// invalid object cancels the job, and records already inserted for earlier
				// elements stay in place.
				foreach (MyAssignElem elem in status_info.m_list_assign)
				{
					string text = elem.GetAssignText();
					if (string.IsNullOrWhiteSpace(text))
						return EventResult.Cancel;

					MyStuObj obj = m_stu_yn.NewObj_FromDisp(TblActive.p_TblID, text);
					if (obj == null || m_stu_yn.IsValid_Obj(obj) != StuValidCode.Valid)
						return EventResult.Cancel;

					MyCont_Struct struct_suiting, struct_key_or_cyl;
					// The object is split into its suiting part and its key or cylinder part.
					MyCont_Struct.FromStuObj(obj, out struct_suiting, out struct_key_or_cyl);

					// The first existing suiting found for this structure is reused; a new suiting
					// record is inserted only when none is found.
					MyRecMain_Suiting rec_suiting = MyUniqueSuiting.TryGetSuiting_First(TblSuitingActive, m_recLocksys, struct_suiting);
					if (rec_suiting == null)
					{
						rec_suiting = DbM_Cluster.M.NewRec_Suiting(m_recLocksys.p_ID, TblSuitingActive.p_TblID == TblID_Main.KeySuiting ? SuitingType.KeySuiting : SuitingType.CylSuiting);
						rec_suiting.p_Struct = struct_suiting;
						rec_suiting.InsertRec();
					}

					IMyRecMain_KeyOrCyl rec_key_cyl = NewRec(rec_suiting, struct_key_or_cyl);
					if (rec_key_cyl == null)
						return EventResult.Cancel;

					rec_key_cyl.InsertRec();

					GridActive.AddRow((MyRecB)rec_key_cyl, sel_flag);
					GridActive.Update();
					// Only the first row is added with InsertBelow, CallEvent and EnsureVisible;
					// every later row of the same run uses SetSel alone.
					sel_flag = MyGrid.SelFlag.SetSel;
				}
			}

			return EventResult.OK;
		}

		private void Job_Load_Grid1(MyGrid grid, MyTblMain_Module tbl)
		{
			// Wraps GetList1 for the given table in grid data and loads it in one QuickLoad call.
			MyGridData grid_data = new MyGridData(GetList1(tbl));
			grid.QuickLoad(grid_data, GridFlag.Scrollbars_Optimize | GridFlag.HideColHeaderIfOnlyOneColumn);
		}

		private EventResult Job_Load_Grid1(params object[] p)
		{
			try
			{
				// EnterGrid1Locked stays true for the whole load and is cleared in finally, so it
				// is reset even when loading throws; exceptions are caught and the job still
				// returns OK.
				EnterGrid1Locked = true;

				Job_Load_Grid1(myGrid1a, Tbl1a);

				// Grid 1b is loaded only in the mixed overview.
				if (IsOverviewMixed)
					Job_Load_Grid1(myGrid1b, Tbl1b);
			}
			catch
			{
			}
			finally
			{
				EnterGrid1Locked = false;
			}

			return EventResult.OK;
		}

		private void Job_Sel_Grid1(MyGrid grid, MyTblMain_Module tbl)
		{
			// The key table reads the key slot and any other table the cylinder slot; 0 means
			// nothing is remembered and the first row is selected, otherwise the row with that ID,
			// falling back to the first row.
			int last_rec_id = tbl.p_TblID == TblID_Main.Key ? m_structitem_state.m_last_rec_id_key : m_structitem_state.m_last_rec_id_cyl;

			if (last_rec_id == 0)
				grid.Select_First();
			else
				grid.SelectMatch_OrFirst(x => ((MyRecB)x).p_ID == last_rec_id);
		}

		private EventResult Job_Load_Grid3(params object[] p)
		{
			MyStatusInfo status_info = GetStatusInfo(StatusType.Grid3);
			if (status_info != null)
				status_info.Load_Grid3();

			return EventResult.OK;
		}

		private EventResult Job_Sel_Grid3(params object[] p)
		{
			MyStatusInfo status_info = GetStatusInfo(StatusType.Grid3);
			if (status_info != null)
				status_info.Sel_Grid3();

			return EventResult.OK;
		}

		private MyStatusInfo GetStatusInfo(StatusType type)
		{
			// Each call builds a new status info from the active mask's pending structure object,
			// the active tree item and grids 2 and 3, and calls Init before returning it.
			Tuple<RecFlag, MyKeyOrCylTypeInfo, MyStuObj> triple = MaskActive.TryGetStuObjNew();
			// Clearing m_lastGrid2 makes the next Qry_Grid2 call return its cached list instead of
			// null; m_lastGrid3 is cleared alongside it.
			m_lastGrid2 = null;
			m_lastGrid3 = null;
			MyStatusInfo status_info = new MyStatusInfo()
			{
				m_type = type,
				m_TreeView_ItemID = ItemIDActive,
				m_grid2 = myGrid2,
				m_grid3 = myGrid3,
				Data = this,
				m_tuTemp = triple,
			};
			status_info.Init();

			return status_info;
		}

		private EventResult Job_ContextAction(params object[] p)
		{
			// An event with no mapped main action shows the debug message box and ends with
			// Cancel_Error; otherwise the MyGrid found among the parameters and all parameters go
			// to Ctrl.OnContextAction.
			if (!m_Mapper_mainaction_event.TryGetValueA(m_event_in_progress, out MainAction mainaction))
			{
				MyEnvironment.ShowDebugMsgBox();
				return EventResult.Cancel_Error;
			}
			else
			{
				MyGrid grid = MyTools.FindParam<MyGrid>(p);
				Ctrl.OnContextAction(mainaction, grid, p);
				return EventResult.OK;
			}
		}

		private EventResult Job_Load_Grid2(params object[] p)
		{
			MyStatusInfo status_info = GetStatusInfo(StatusType.Grid2);
			if (status_info != null)
				status_info.Load_Grid2();

			return EventResult.OK;
		}

		private EventResult Job_Sel_Grid2(params object[] p)
		{
			MyStatusInfo status_info = GetStatusInfo(StatusType.Grid2);
			if (status_info != null)
				status_info.Sel_Grid2();

			return EventResult.OK;
		}

		private EventResult Job_Write(params object[] p)
		{
			// Clears the changed flag on grid 1a before writing the active mask;
			// Job_Write_DoNotSetFocus does the same but passes false to Write.
			myGrid1a.p_CtrlContentsChanged = false;
			MaskActive.Write(true);

			return EventResult.OK;
		}

		private EventResult Job_Write_DoNotSetFocus(params object[] p)
		{
			myGrid1a.p_CtrlContentsChanged = false;
			MaskActive.Write(false);

			return EventResult.OK;
		}

		private EventResult Job_ReadonlyEnableClear(params object[] p)
		{
			MaskActive.ReadonlyEnableClear();

			return EventResult.OK;
		}

		//-----------------------------------------------------------------------------------------
		// NewGridRow_StuNew
		//-----------------------------------------------------------------------------------------
		private void Add(MyList<MyGridRowBase> list, MyStuObj obj, StuCellInfoParamFlag flag)
		{
			// A row is added when the caller marks it Faked_Display, whatever the object's
			// validity, or when the object is valid; otherwise the object is dropped without
			// notice.
			if ((flag & StuCellInfoParamFlag.Faked_Display) == StuCellInfoParamFlag.Faked_Display || m_stu_yn.IsValid_Obj(obj) == StuValidCode.Valid)
			{
				MyCellInfo cell_info = m_stu_yn.New_CellInfo(obj, flag);
				list.Add(new MyGridRow_Stu(this, cell_info));
			}
		}
		/// <summary>
		/// These overloads create one object from obj_fix with zero to three set element values and
		/// hand it to Add.
		/// </summary>
		public void NewGridRow_StuNew(MyList<MyGridRowBase> list, MyStuObjFix obj_fix, StuCellInfoParamFlag flag)
		{
			Add(list, obj_fix.NewObj(), flag);
		}
		public void NewGridRow_StuNew(MyList<MyGridRowBase> list, MyStuObjFix obj_fix, StuElemType elem_type_fix1, long value_fix1, StuCellInfoParamFlag flag)
		{
			Add(list, obj_fix.NewObj(elem_type_fix1, value_fix1), flag);
		}
		public void NewGridRow_StuNew(MyList<MyGridRowBase> list, MyStuObjFix obj_fix, StuElemType elem_type_fix1, long value_fix1, StuElemType elem_type_fix2, long value_fix2, StuCellInfoParamFlag flag)
		{
			Add(list, obj_fix.NewObj(elem_type_fix1, value_fix1, elem_type_fix2, value_fix2), flag);
		}
		public void NewGridRow_StuNew(MyList<MyGridRowBase> list, MyStuObjFix obj_fix, StuElemType elem_type_fix1, long value_fix1, StuElemType elem_type_fix2, long value_fix2, StuElemType elem_type_fix3, long value_fix3, StuCellInfoParamFlag flag)
		{
			Add(list, obj_fix.NewObj(elem_type_fix1, value_fix1, elem_type_fix2, value_fix2, elem_type_fix3, value_fix3), flag);
		}
		public void NewGridRow_StuNew_Range(MyList<MyGridRowBase> list, MyStuObjFix obj_fix, long value_start, long value_cnt, StuElemType elem_type_range, StuCellInfoParamFlag flag)
		{
			// The loop runs from value_start to value_cnt inclusive, so value_cnt acts as the last
			// value: start 1 and value_cnt 3 give rows for 1, 2 and 3, and a start above value_cnt
			// gives none.
			for (long index = value_start; index <= value_cnt; index++)
				Add(list, obj_fix.NewObj(elem_type_range, index), flag);
		}
		public void NewGridRow_StuNew_Range(MyList<MyGridRowBase> list, MyStuObjFix obj_fix, long value_start, long value_cnt, StuElemType elem_type_range, StuElemType elem_type_fix, long value_fix, StuCellInfoParamFlag flag)
		{
			for (long index = value_start; index <= value_cnt; index++)
				Add(list, obj_fix.NewObj(elem_type_range, index, elem_type_fix, value_fix), flag);
		}
		public void NewGridRow_StuNew_Range(MyList<MyGridRowBase> list, MyStuObjFix obj_fix, long value_start, long value_cnt, StuElemType elem_type_range, StuElemType elem_type_fix1, long value_fix1, StuElemType elem_type_fix2, long value_fix2, StuCellInfoParamFlag flag)
		{
			for (long index = value_start; index <= value_cnt; index++)
				Add(list, obj_fix.NewObj(elem_type_range, index, elem_type_fix1, value_fix1, elem_type_fix2, value_fix2), flag);
		}


		public void DebugTestSortOrder(MyList<MyGridRowBase> list)
		{
			// Shows the debug message box at the first pair of suiting-possible rows out of strict
			// ascending order. When row a is suiting-possible and row b is not, only b advances:
			// for P1, X, P2 with X not suiting-possible, P1 is compared with P2.
			if (list.Count >= 2)
			{
				int idx_a = 0, idx_b = 1;
				while (idx_b < list.Count)
				{
					// Every row must be a MyGridRow_Stu, or the cast throws.
					MyGridRow_Stu row_a = (MyGridRow_Stu)list[idx_a];
					MyGridRow_Stu row_b = (MyGridRow_Stu)list[idx_b];

					if (row_a.m_param.p_Suiting_Possible && !row_b.m_param.p_Suiting_Possible)
						idx_b++;
					else
					{
						// Only a result of exactly -1 counts as correctly ordered; equal rows (0)
						// are reported as well as reversed ones.
						if (row_a.m_param.p_Suiting_Possible && row_b.m_param.p_Suiting_Possible &&
							m_stu_yn.Obj_Compare(row_a.m_param.m_Obj, row_b.m_param.m_Obj) != -1)
						{
							MyEnvironment.ShowDebugMsgBox();
							return;
						}

						idx_a++;
						idx_b++;
					}
				}
			}
		}

		private MyList<MyGridRowBase> JoinList(MyList<MyGridRowBase> List_A, MyList<MyGridRowBase> List_B)
		{
			// The sort check on List_A runs only on internal workstations.
			if (MyEnvironment.p_IsWorkstation_Intern)
				DebugTestSortOrder(List_A);

			MyList<MyGridRowBase> result = new MyList<MyGridRowBase>();

			// Merges two lists, each sorted by Obj_Compare, into one sorted list; TryGetOrDefault
			// yields null past the end, which marks a list as used up.
			int idx_a = 0, idx_b = 0;
			MyGridRow_Stu row_a = List_A.TryGetOrDefault(idx_a) as MyGridRow_Stu;
			MyGridRow_Stu row_b = List_B.TryGetOrDefault(idx_b) as MyGridRow_Stu;

			while (row_a != null || row_b != null)
			{
				int cmp;
				MyStuCellInfoParam param_a, param_b;

				// A used-up side forces the comparison: only B left gives 1, only A left gives -1.
				if (row_a == null)
				{
					param_a = null;
					param_b = row_b.m_param;
					cmp = 1;
				}
				else if (row_b == null)
				{
					param_a = row_a.m_param;
					param_b = null;
					cmp = -1;
				}
				else
				{
					param_a = row_a.m_param;
					param_b = row_b.m_param;

					// A row from List_B that is already Faked_Display makes the merge throw; A
					// rows that are faked and not suiting-possible go first without comparing.
					if (param_b.p_FakedDisp)
						throw new Exception();
					if (param_a.p_FakedDisp && !param_a.p_Suiting_Possible)
						cmp = -1;
					else
						cmp = m_stu_yn.Obj_Compare(param_a.m_Obj, param_b.m_Obj);
				}

				// Example: A = [a1, a3], B = [b2, b3] with a3 equal to b3: a1 vs b2 gives -1 and
				// a1 is taken, a3 vs b2 gives 1 and b2 is taken, a3 vs b3 gives 0 and a3 is kept
				// while b3 is skipped, giving [a1, b2, a3]. Any other compare result throws.
				switch (cmp)
				{
					case -1: result.Add(row_a); row_a = List_A.TryGetOrDefault(++idx_a) as MyGridRow_Stu; break;
					case 0: result.Add(row_a); row_a = List_A.TryGetOrDefault(++idx_a) as MyGridRow_Stu; row_b = List_B.TryGetOrDefault(++idx_b) as MyGridRow_Stu; break;
					// A row found only in B gets Faked_Display and Faked_Suiting added to its own
					// parameter object before it is added, so the flags stay on that row object.
					case 1: param_b.m_Flag |= StuCellInfoParamFlag.Faked_Display | StuCellInfoParamFlag.Faked_Suiting; result.Add(row_b); row_b = List_B.TryGetOrDefault(++idx_b) as MyGridRow_Stu; break;
					default: throw new Exception();
				}
			}

			return result;
		}

		private MyList<MyGridRowBase> Load_Grid2_ListA(bool force_load_key_free)
		{
			MyCont_LockSysState struct_locksys = m_cache.m_locksysState;

			// In the overview only (HG, G) combinations that pass the grid 2 display filter are
			// collected; outside it every combination is kept.
			Action<StuObjType, long, long, MyList<Tuple<StuObjType, long, long>>> AddToHGList_IfNotFiltered = delegate (StuObjType objType, long hg, long g, MyList<Tuple<StuObjType, long, long>> hglist)
			{
				if (!IsOverview || struct_locksys.DispFiltered(m_stu_yn, DispFilter.Grid2, objType, (int)hg, (int)g))
					hglist.Add(new Tuple<StuObjType, long, long>(objType, hg, g));
			};

			MyList<MyGridRowBase> list = new MyList<MyGridRowBase>();
			// For each obj_fix a list of (type, HG, G) tuples is built first, then each tuple's
			// rows are taken from the cache or generated.
			foreach (MyStuObjFix obj_fix in ListObjFixActive)
			{
				MyList<Tuple<StuObjType, long, long>> hglist = new MyList<Tuple<StuObjType, long, long>>();
				switch (obj_fix.m_Type)
				{
					// Types without HG or G values get the single tuple (0, 0).
					case StuObjType.Key_Stu_GHS:
					case StuObjType.Key_Stu_YN:
					case StuObjType.Cyl_Stu_YN:
					case StuObjType.Cyl_Stu_ES_GHS:
						AddToHGList_IfNotFiltered(obj_fix.m_Type, 0, 0, hglist);
						break;
					// HG types use the current HG at HG level, otherwise every HG from 1 to
					// Cnt_HG.
					case StuObjType.Key_Stu_YN_HG:
					case StuObjType.Cyl_Stu_YN_HG:
					case StuObjType.Cyl_Stu_ES_HG:
						if (m_is_level_hg)
							AddToHGList_IfNotFiltered(obj_fix.m_Type, m_hg, 0, hglist);
						else
						{
							for (long hg = 1; hg <= m_stu_yn.Cnt_HG; hg++)
								AddToHGList_IfNotFiltered(obj_fix.m_Type, hg, 0, hglist);
						}
						break;
					// Free keys with HG use the current HG at G or HG level, otherwise 0, each HG
					// from 1 to Cnt_HG, then -1; e.g. Cnt_HG 2 gives 0, 1, 2, -1. Without HG only
					// 0 is used.
					case StuObjType.Key_Stu_Free:
						if (m_stu_yn.Has_HG)
						{
							if (m_is_level_g || m_is_level_hg)
							{
								AddToHGList_IfNotFiltered(obj_fix.m_Type, m_hg, 0, hglist);
							}
							else
							{
								AddToHGList_IfNotFiltered(obj_fix.m_Type, 0, 0, hglist);
								for (long hg = 1; hg <= m_stu_yn.Cnt_HG; hg++)
									AddToHGList_IfNotFiltered(obj_fix.m_Type, hg, 0, hglist);
								AddToHGList_IfNotFiltered(obj_fix.m_Type, -1, 0, hglist);
							}
						}
						else
							AddToHGList_IfNotFiltered(obj_fix.m_Type, 0, 0, hglist);
						break;
					// Builds the cross product of the HG and G lists: with HG, neither level,
					// Cnt_HG 2 and Cnt_G 3 this yields 6 tuples; without HG the HG value is 0.
					case StuObjType.Cyl_Stu_ES_G:
						using (MyList<long> hglist_hg = new MyList<long>())
						using (MyList<long> hglist_g = new MyList<long>())
						{
							if (m_stu_yn.Has_HG)
							{
								if (m_is_level_g || m_is_level_hg)
								{
									hglist_hg.Add(m_hg);
								}
								else
								{
									for (long hg = 1; hg <= m_stu_yn.Cnt_HG; hg++)
										hglist_hg.Add(hg);
								}
							}
							else
								hglist_hg.Add(0);

							if (m_is_level_g)
								hglist_g.Add(m_g);
							else
							{
								for (long g = 1; g <= m_stu_yn.Cnt_G; g++)
									hglist_g.Add(g);
							}

							foreach (long hg in hglist_hg)
								foreach (long g in hglist_g)
									AddToHGList_IfNotFiltered(obj_fix.m_Type, hg, g, hglist);
						}
						break;
					default:
						MyEnvironment.ShowDebugMsgBox();
						break;
				}

				foreach (Tuple<StuObjType, long, long> item in hglist)
				{
					bool create = true;
					// The cached list for a tuple is reused unless a free-key reload is forced and
					// the tuple is a free-key tuple, so a forced reload regenerates only free-key
					// rows.
					if (!force_load_key_free || item.Item1 != StuObjType.Key_Stu_Free)
					{
						MyList<MyGridRowBase> temp = m_cache.TryGetGrid2List(item);
						if (temp != null)
						{
							list.AddRange(temp);
							create = false;
						}
					}

					if (create)
					{
						long hg = item.Item2;
						long g = item.Item3;

						MyList<MyGridRowBase> list_new = new MyList<MyGridRowBase>();
						switch (item.Item1)
						{
							case StuObjType.Key_Stu_GHS:
								// Generated rows carry Faked_Display, so Add keeps them even when
								// their object is not valid.
								NewGridRow_StuNew(list_new, obj_fix, StuCellInfoParamFlag.Faked_Display);
								break;
							case StuObjType.Key_Stu_YN:
								NewGridRow_StuNew_Range(list_new, obj_fix, 1, m_stu_yn.Cnt_YNK, StuElemType.Elem_YNK_or_ES, StuCellInfoParamFlag.Faked_Display);
								break;
							case StuObjType.Key_Stu_YN_HG:
								NewGridRow_StuNew_Range(list_new, obj_fix, 1, m_stu_yn.Cnt_YNK, StuElemType.Elem_YNK_or_ES, StuElemType.Elem_HG, hg, StuCellInfoParamFlag.Faked_Display);
								break;
							case StuObjType.Key_Stu_Free:
								// A free-key tuple yields exactly three rows, with YNC or position
								// values 0, 1 and -1 under the tuple's HG.
								foreach (long ync_or_pos in new long[] { 0, 1, -1 })
									NewGridRow_StuNew(list_new, obj_fix, StuElemType.Elem_HG, hg, StuElemType.Elem_YNC_or_Pos, ync_or_pos, StuCellInfoParamFlag.Faked_Display);
								break;
							case StuObjType.Cyl_Stu_YN:
								NewGridRow_StuNew_Range(list_new, obj_fix, 1, m_stu_yn.Cnt_YNC, StuElemType.Elem_YNC_or_Pos, StuCellInfoParamFlag.Faked_Display);
								break;
							case StuObjType.Cyl_Stu_YN_HG:
								NewGridRow_StuNew_Range(list_new, obj_fix, 1, m_stu_yn.Cnt_YNC_HG, StuElemType.Elem_YNC_or_Pos, StuElemType.Elem_HG, hg, StuCellInfoParamFlag.Faked_Display);
								break;
							case StuObjType.Cyl_Stu_ES_GHS:
								NewGridRow_StuNew_Range(list_new, obj_fix, 1, m_stu_yn.Cnt_ES_GHS, StuElemType.Elem_YNK_or_ES, StuCellInfoParamFlag.Faked_Display);
								break;
							case StuObjType.Cyl_Stu_ES_HG:
								NewGridRow_StuNew_Range(list_new, obj_fix, 1, m_stu_yn.Cnt_ES_HG, StuElemType.Elem_YNK_or_ES, StuElemType.Elem_HG, hg, StuCellInfoParamFlag.Faked_Display);
								break;
							case StuObjType.Cyl_Stu_ES_G:
								NewGridRow_StuNew_Range(list_new, obj_fix, 1, m_stu_yn.Cnt_ES_G, StuElemType.Elem_YNK_or_ES, StuElemType.Elem_HG, hg, StuElemType.Elem_G, g, StuCellInfoParamFlag.Faked_Display);
								break;
							default:
								MyEnvironment.ShowDebugMsgBox();
								break;
						}
						// A newly built list is stored in the cache under its tuple for later
						// queries and appended to the result.
						m_cache.AddGrid2List(item, list_new);
						list.AddRange(list_new);
					}
				}
			}

			return list;
		}

		private MyList<MyGridRowBase> Load_Grid2_ListB()
		{
			MyList<MyGridRowBase> list_b = new MyList<MyGridRowBase>();
			MyCont_LockSysState struct_locksys = m_cache.m_locksysState;

			// Rows from GetList2 are treated as suiting records; only valid ones that pass the
			// overview filter are kept, and the hash set on the display text keeps just the first
			// record for each text.
			using (MyList<MyGridRowBase> rows = GetList2())
			using (MyHashSet<string> set = new MyHashSet<string>())
			{
				foreach (MyRecMain_Suiting rec in rows)
				{
					MyCellInfo cell_info = rec.GetCellInfo_Stu(RecFlag.Suiting);
					MyStuCellInfoParam param = (MyStuCellInfoParam)cell_info.m_Param;
					MyStuObj obj = param.m_Obj;
					if (param.m_ValidCode == StuValidCode.Valid &&
						(!IsOverview || struct_locksys.DispFiltered(m_stu_yn, DispFilter.Grid2, obj.m_Fix.m_Type, (int)obj.GetValue_Long(StuElemType.Elem_HG), (int)obj.GetValue_Long(StuElemType.Elem_G))))
						if (set.TryAdd(cell_info.m_Text1))
							list_b.Add(new MyGridRow_Stu(this, cell_info));
				}
				// Sorting with the cache comparer gives JoinList the ordered input its merge
				// depends on.
				list_b.SortExt(m_cache.m_row_comparer);
			}

			return list_b;
		}

		public bool HasKeyFree => ListObjFixActive.Any(x => x.m_Type == StuObjType.Key_Stu_Free);

		/// <summary>
		/// Overview items always reload free keys; other items reload them only when free keys
		/// exist and the cache's suiting timestamp differs from the one saved here, after which the
		/// new timestamp is saved.
		/// </summary>
		public MyList<MyGridRowBase> Qry_Grid2()
		{
			bool has_key_free = HasKeyFree;

			bool force_load_key_free;
			if (m_cache != null)
			{
				switch (ItemIDActive)
				{
					case StructItemID.Key_Overview:
					case StructItemID.Cyl_Overview:
						force_load_key_free = true;
						break;
					default:
						force_load_key_free = has_key_free && m_cache.m_last_timestamp_key_suiting != m_last_timestamp_key_suiting;
						break;
				}
				m_last_timestamp_key_suiting = m_cache.m_last_timestamp_key_suiting;
			}
			else
			{
				// Without a cache a reload is forced and the debug message box is shown.
				force_load_key_free = true;
				MyEnvironment.ShowDebugMsgBox();
			}

			bool return_list;
			// A rebuild happens when no list exists yet or a reload is forced: with free keys the
			// generated rows are merged with stored suitings, otherwise the generated rows are
			// used alone.
			if (m_list_grid2 == null || force_load_key_free)
			{
				if (has_key_free)
					using (MyList<MyGridRowBase> listB = Load_Grid2_ListB())
					using (MyList<MyGridRowBase> listA = Load_Grid2_ListA(force_load_key_free))
						m_list_grid2 = JoinList(listA, listB);
				else
					m_list_grid2 = Load_Grid2_ListA(force_load_key_free);
				return_list = true;
			}
			else
				return_list = m_lastGrid2 != this;

			m_lastGrid2 = this;

			// Null means the list was not rebuilt and m_lastGrid2 already referred to this
			// control, so it was returned before and nothing has cleared m_lastGrid2 since, as
			// GetStatusInfo does.
			if (!return_list)
				return null;
			return m_list_grid2;
		}
	}
}
