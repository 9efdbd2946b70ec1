/*
 * Carries out the copy chosen in the copy dialog under a worker whose cancellation is checked
 * between items. MyCpyItemSrc wraps each selected source record and caches data that is slow to
 * load, a person's picture or a suiting's crosses, so it is fetched once however many copies are
 * made. MyCpyData reads its settings from MyDlgData_Copy, and DoCopy walks sources and copies in
 * an order that depends on the sort mode. CopyItem clones one record, resets its state, gives it a
 * sort key, clears deselected fields, inserts it and adds it to the grid. Inserts, sort-key and
 * matrix calls and grid updates run through Dlg.ThreadSave, and the matrix is saved once after all
 * copies.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.Threading;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace KeyMagic.Sources.Dialogs {
	public class MyCpyItemSrc {
		/// <summary>
		/// Set once CopyItem has handled the first copy of this source, so later copies of the same
		/// source reuse the loaded picture or crosses.
		/// </summary>
		public bool InitDone;
		public MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec { get; set; }

		/// <summary>
		/// Loaded once per source suiting and reused for each of its copies; it stays null when
		/// crosses are not copied.
		/// </summary>
		public Tuple<MyList<MyGridRowBase>, MyList<MyGridRowBase>> tu_CopyCrosses;
		public Image Picture;

		public MyCpyItemSrc(MyDbMaster<TblID_Main, FldID_Main>.MyRecB rec) {
			Rec = rec;
			InitDone = false;
			tu_CopyCrosses = null;
			Picture = null;
		}

		public static MyList<MyCpyItemSrc> NewList(IEnumerable<MyGridRowBase> rows) {
			MyList<MyCpyItemSrc> L = new MyList<MyCpyItemSrc>();
			// The foreach casts each grid row to the record type, so every row passed in must be
			// such a record.
			foreach (MyDbMaster<TblID_Main, FldID_Main>.MyRecB f in rows) {
				L.Add(new MyCpyItemSrc(f));
			}
			return L;
		}
	}

	/// <summary>
	/// Per-run state for one copy operation: it is built from the dialog's data and the worker,
	/// DoCopy drives it, and CopyItem shares fields such as NewList, contNo and the grid batch
	/// across its calls.
	/// </summary>
	public class MyCpyData {
		MyDlg_Copy Dlg;
		MyDlgData_Copy Data;
		MyForm_Worker Worker;

		MyList<MyGridRowBase> AddList;
		MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB> NewList;

		MyDbMaster<TblID_Main, FldID_Main>.MyRecB LastSelectedRec;
		MyDbMaster<TblID_Main, FldID_Main>.MyRecB LastSelectedRecNext;


		MyGrid.SelFlag FlagsFirstRow;
		MyGrid.SelFlag Flags;

		bool CpyCrosses;
		bool CpyPicture;
		bool ClearNote;
		bool ClearArticle;
		bool ClearOrder;
		bool ClearSuiting;
		bool ClearBuild;
		int SelectedCnt;
		int srcCnt;
		int contNo;


		int TotalCnt; // Total Cnt for package size (for Dlg.Grid.AddRow)
		int MaxCnt; // MaxCnt = p_Grid.p_SelectedCount * p_Copies
		int PackageSize;
		int TotalCpyCnt; // Only for display

		public MyCpyData(MyDlg_Copy dlg, MyForm_Worker worker) {
			Dlg = dlg;
			Data = dlg.p_Data;
			Worker = worker;
			// Drops any picture or crosses still held by the source items before the run starts.
			foreach (MyCpyItemSrc item in Data.p_RowsSelected) {
				item.Picture = null;
				item.tu_CopyCrosses = null;
			}

			AddList = new MyList<MyGridRowBase>();
			NewList = new MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>();


			// Last() requires at least one selected row. The last selected record and its
			// successor in the user-defined sort bound where copies go when they are not inserted
			// behind each source.
			LastSelectedRec = Data.p_RowsSelected.Last().Rec;
			LastSelectedRecNext = MyLockSys_Cache.FindNextRec_UserDefSort(Data.p_Tbl, LastSelectedRec);


			// The first grid batch selects all added rows, makes the first one the first row and
			// scrolls to it; later batches switch to SetSel.
			FlagsFirstRow = MyGrid.SelFlag.SelectAll | MyGrid.SelFlag.MakeFirstRow | MyGrid.SelFlag.ScrollToRow;
			Flags = MyGrid.SelFlag.SetSel;

			// An option that is absent for the table gives false, so nothing is copied or cleared
			// for it.
			CpyCrosses = Data.p_CopyOptDict.HasKeyAndValue(CopyOpt.Crosses, v => v.p_Checked == true);
			CpyPicture = Data.p_CopyOptDict.HasKeyAndValue(CopyOpt.Picture, v => v.p_Checked == true);
			ClearNote = Data.p_CopyOptDict.HasKeyAndValue(CopyOpt.Note, v => v.p_Checked == false);
			ClearArticle = Data.p_CopyOptDict.HasKeyAndValue(CopyOpt.Article, v => v.p_Checked == false);
			ClearOrder = Data.p_CopyOptDict.HasKeyAndValue(CopyOpt.Order, v => v.p_Checked == false);
			ClearSuiting = Data.p_CopyOptDict.HasKeyAndValue(CopyOpt.Suiting, v => v.p_Checked == false);
			ClearBuild = Data.p_CopyOptDict.HasKeyAndValue(CopyOpt.Build, v => v.p_Checked == false);


			SelectedCnt = Data.p_Grid.p_SelectedCount;
			TotalCnt = 0;
			MaxCnt = SelectedCnt * Data.p_Copies;
			// Grid batch size is a fifth of the expected total, kept between 1 and 100: 12 copies
			// give 2, 4 give 1, and 1000 give 100.
			PackageSize = Math.Min(100, Math.Max(1, MaxCnt / 5));
			TotalCpyCnt = 0;
			srcCnt = 0;
			contNo = 0;
		}

		//NOTE: This is called from MyDlg_Copy.WorkerHdlr_Work in the context of the Worker thread.
		public void DoCopy() {
			// CalcContNo is only relevant if we insert in front of src. We know that sort sequence will match ContNo.
			// We don't allow it is if we insert behind (copy behind), because then the LockSys may have already another ContNo-inerval.
			if (Data.p_Tbl.p_CanHaveUserDefSort && !Data.p_InsertBehindSrc) {
				contNo = Data.p_ContNo;
				// Copies form the outer loop: each round copies every source with the same contNo,
				// so ContNo 5 with two copies of A and B gives A5, B5, A6, B6.
				for (int iCpy = 0; iCpy < Data.p_Copies && !Worker.p_IsCancellationPending; iCpy++) {
					srcCnt = 0;
					foreach (MyCpyItemSrc SrcItem in Data.p_RowsSelected) {
						if (Worker.p_IsCancellationPending) break;
						CopyItem(SrcItem, iCpy);
					}
					++contNo;
				}
			}
			else {
				// Sources form the outer loop: contNo restarts at p_ContNo for each source, giving
				// A5, A6, B5, B6, and each source's copies follow one another.
				srcCnt = 0;
				foreach (MyCpyItemSrc SrcItem in Data.p_RowsSelected) {
					// Cancellation is checked before each source and each copy; copies already
					// inserted stay in place.
					if (Worker.p_IsCancellationPending) break;
					contNo = Data.p_ContNo;
					for (int iCpy = 0; iCpy < Data.p_Copies && !Worker.p_IsCancellationPending; iCpy++) {
						CopyItem(SrcItem, iCpy);
						++contNo;
					}
				}
			}

			//NOTE: This call to Matrix_Save_All is safe, because Matrix_IsModified was always checked (and shown) after changing the Matrix SLCs.
			//      Changes of the Matrix always cause changes in the Mainteance Table.
			Dlg.ThreadSave(() => DbM_Cluster.M.Matrix_Save_All());
		}

		/// <summary>
		/// Copies one source a single time; cpyIndex 0 marks its first copy, which decides the
		/// anchor when inserting behind the source.
		/// </summary>
		public void CopyItem(MyCpyItemSrc srcItem, int cpyIndex) {
			MyDbMaster<TblID_Main, FldID_Main>.MyRecB SrcRec = srcItem.Rec;
			// On the first visit to this source, load its picture or crosses once if those options
			// are checked.
			if (!srcItem.InitDone) {
				//
				// This could take time -> Therefore we are already in this separate thread.
				//
				srcCnt++;
				switch (Data.p_Tbl.p_TblID) {
				case TblID_Main.Person:
					if (CpyPicture) Dlg.ThreadSave(() => srcItem.Picture = ((MyRecMain_Person)SrcRec).Picture_Load());
					break;

				case TblID_Main.CylSuiting:
				case TblID_Main.KeySuiting:
					if (CpyCrosses) Dlg.ThreadSave(() => srcItem.tu_CopyCrosses = DbM_Cluster.M.LoadList_Suiting_ForCopyCrosses((MyRecMain_Suiting)SrcRec, Data.p_Tbl, Worker));
					break;
				}

				srcItem.InitDone = true;
			}

			TotalCpyCnt++;
			// TotalCpyCnt counts every attempt, including those where Cpy returns null.
			Worker.p_ProgressText = MyCult.GetStr_Format("{0}: {1} {2} {3}", StrID.Copy, TotalCpyCnt, StrID.Of, MaxCnt);

			bool FirstItem = (cpyIndex == 0);
			MyDbMaster<TblID_Main, FldID_Main>.MyRecB CpyRec = SrcRec.Cpy(CpyMode.New_UniqueValues); // WILL ALSO EXECUTE OnCpying_Restricted.

			// A null copy skips everything below: nothing is inserted, added to the grid or
			// counted in TotalCnt.
			if (CpyRec != null) {
				// Copies start unprotected; keys, cylinders and orders also go back to projected
				// status, and key copies lose their person.
				switch (Data.p_Tbl.p_TblID_Write) {
				case TblID_Main.LockSys:
					MyRecMain_LockSys LockSys = CpyRec as MyRecMain_LockSys;
					LockSys.p_ProtectType = ProtectType.NotProtected;
					break;

				case TblID_Main.Key:
					MyRecMain_Key KeyRec = CpyRec as MyRecMain_Key;
					// With p_CalcContNo set, the copy gets the current contNo from DoCopy, written
					// as text.
					if (Data.p_CalcContNo) KeyRec.p_ContNo = contNo.ToString();
					KeyRec.p_Status = Status.Key_Projected;
					KeyRec.p_ProtectType = ProtectType.NotProtected;
					KeyRec.p_PersonID = 0;
					break;

				case TblID_Main.Cyl:
					MyRecMain_Cyl CylRec = CpyRec as MyRecMain_Cyl;
					if (Data.p_CalcContNo) CylRec.p_ContNo = contNo.ToString();
					CylRec.p_Status = Status.Cyl_Projected;
					CylRec.p_ProtectType = ProtectType.NotProtected;
					break;

				case TblID_Main.Suiting:
					MyRecMain_Suiting Suiting = CpyRec as MyRecMain_Suiting;
					Suiting.p_ProtectType = ProtectType.NotProtected;
					break;

				case TblID_Main.Order:
					MyRecMain_Order Order = CpyRec as MyRecMain_Order;
					Order.p_Status = Status.Ord_Projected;
					Order.p_ProtectType = ProtectType.NotProtected;
					break;

				case TblID_Main.Person:
					// No further edits
					break;

				case TblID_Main.Build:
					// No further edits
					break;
				}

				if (Data.p_Tbl.p_CanHaveUserDefSort) {
					MyDbMaster<TblID_Main, FldID_Main>.MyRecB RecA;
					MyDbMaster<TblID_Main, FldID_Main>.MyRecB RecB;
					string NewSortKey = null;
					// Suiting copies use their lock system ID for their sort keys; other tables
					// use 0.
					int LockSysID = Data.p_Tbl.p_IsKeyOrCylSuiting ? ((MyRecMain_Suiting)CpyRec).p_LockSysID : 0;


					// Behind the source: the first copy goes after the source and each later copy
					// after the previous copy, placed before that record's successor, or at the
					// end if there is none.
					if (Data.p_InsertBehindSrc) {
						if (FirstItem)
							RecA = SrcRec;
						else
							RecA = NewList.LastOrDefault(); // SHOULD NOT BE NULL

						MyDbMaster<TblID_Main, FldID_Main>.MyRecB _B = MyLockSys_Cache.FindNextRec_UserDefSort(Data.p_Tbl, RecA);
						if (_B != null)
							RecB = _B;
						else
							RecB = null;
					}
					else {
						// Otherwise all copies go after the last selected record, each one after
						// the previous new one, and before the record that followed the selection.
						if (NewList.Count == 0) {
							RecA = LastSelectedRec;
							RecB = LastSelectedRecNext;
						}
						else {
							RecA = NewList.LastOrDefault();
							RecB = LastSelectedRecNext;
						}
					}


					//NOTE: Always get a new SortKey per record to have a strictly monotonically increasing values.
					//NOTE: Cyl-Sorting would suffice, but we want to respect the LockSys Sorting if avaliable.
					if (RecA == null) {
						MyEnvironment.ShowDebugMsgBox("SortKey problem");
						Dlg.ThreadSave(() => NewSortKey = Data.p_Tbl.EnsureSortKey_Last(LockSysID));
					}
					else if (RecB == null) {
						// The anchor is last in the sort, so the new key is appended at the end.
						Dlg.ThreadSave(() => NewSortKey = Data.p_Tbl.EnsureSortKey_Last(LockSysID));
					}
					else {
						Dlg.ThreadSave(() => NewSortKey = Data.p_Tbl.EnsureSortKey_Between(RecA, RecB, LockSysID));
					}

					string NewSortKey_Other = null;
					// Suiting copies also get a key appended at the end of the other suiting
					// table's sort.
					Dlg.ThreadSave(() => {
						switch (Data.p_Tbl.p_TblID) {
						case TblID_Main.CylSuiting:
							NewSortKey_Other = MyTblMain.p_KeySuiting.EnsureSortKey_Last(LockSysID); break;
						case TblID_Main.KeySuiting:
							NewSortKey_Other = MyTblMain.p_CylSuiting.EnsureSortKey_Last(LockSysID); break;
						}
					});

					//
					// Set new SortKey:
					//
					switch (Data.p_Tbl.p_TblID) {
					case TblID_Main.CylSuiting:
						CpyRec.SetValue(FldID_Main.KeySuiting_SortKey_C, NewSortKey);
						CpyRec.SetValue(FldID_Main.KeySuiting_SortKey_K, NewSortKey_Other);
						break;

					case TblID_Main.KeySuiting:
						CpyRec.SetValue(FldID_Main.KeySuiting_SortKey_K, NewSortKey);
						CpyRec.SetValue(FldID_Main.KeySuiting_SortKey_C, NewSortKey_Other);
						break;

					default:
						CpyRec.SetValue(Data.p_Tbl.p_Fld_SortKey, NewSortKey);
						break;
					}
				}

				//
				// Clear Note:
				//
				if (ClearNote) CpyRec.SetValue(Data.p_Tbl.p_Fld_Note, "");

				//
				// Clear Article:
				//
				if (ClearArticle) CpyRec.SetValue(Data.p_Tbl.p_Fld_Article, "");

				//
				// Clear Order:
				//
				if (ClearOrder) CpyRec.SetForeignRecID(MyTblMain.p_Order, 0);

				// Clear building:
				if (ClearBuild) CpyRec.SetForeignRecID(MyTblMain.p_Build, 0);


				//
				// Clear Suiting:
				//
				if (ClearSuiting) {
					// Only key and cylinder records have suiting sides, and both side A and side B
					// are cleared.
					IMyRecMain_KeyOrCyl Rec = CpyRec as IMyRecMain_KeyOrCyl;
					if (Rec != null) {
						Rec.SetSuitingID(RecFlag.SideA, 0);
						Rec.SetSuitingID(RecFlag.SideB, 0);
					}
					else {
						MyEnvironment.ShowDebugMsgBox("should not happen");
					}
				}


				// The copy is inserted only after its sort key and cleared fields are set, and
				// before its picture or crosses are written.
				Dlg.ThreadSave(() => CpyRec.InsertRec());


				switch (Data.p_Tbl.p_TblID) {
				case TblID_Main.Person:
					// Writes the cached source picture to the new person.
					if (CpyPicture && srcItem.Picture != null) Dlg.ThreadSave(() => ((MyRecMain_Person)CpyRec).Picture_Save(srcItem.Picture));
					break;

				case TblID_Main.CylSuiting:
				case TblID_Main.KeySuiting:
					if (CpyCrosses && srcItem.tu_CopyCrosses != null) {
						MyRecMain_Suiting Suiting = (MyRecMain_Suiting)CpyRec;
						MyLockSysMatrix Matrix = null;

						//
						// Fetch new Matrix for insert of crosses:
						//
						Dlg.ThreadSave(() => Matrix = DbM_Cluster.M.Matrix_Load(Suiting.p_LockSysID, Worker));

						// Crosses are set only if the matrix for the copy's lock system loaded.
						// Item1 suitings take the second argument with the copy first, and Item2
						// suitings take the first argument with the copy second.
						if (Matrix != null) {
							foreach (MyRecMain_Suiting rec_KeySuiting in srcItem.tu_CopyCrosses.Item1) Dlg.ThreadSave(() => Matrix.Cross_Set(Suiting, rec_KeySuiting, true));
							foreach (MyRecMain_Suiting rec_CylSuiting in srcItem.tu_CopyCrosses.Item2) Dlg.ThreadSave(() => Matrix.Cross_Set(rec_CylSuiting, Suiting, true));
						}
					}
					break;
				}


				AddList.Add(CpyRec);
				NewList.Add(CpyRec);
				// TotalCnt is checked before it is incremented, so the first inserted copy always
				// goes out with FlagsFirstRow; after that every PackageSize-th copy takes this
				// path, e.g. copies 1, 3 and 5 with size 2.
				if (TotalCnt % PackageSize == 0) {
					Dlg.ThreadSave(() => {
						Data.p_Grid.AddRow(AddList, FlagsFirstRow, Flags);
						Data.p_Grid.Update(); //NOTE: really useful in a worker
					});
					AddList.Clear();

					FlagsFirstRow = MyGrid.SelFlag.SetSel;
				}

				TotalCnt++;
			}


			//
			// If there are any remaining items in AddedList, add them now:
			//
			if (AddList.Count > 0) {
				// Adds whatever the step above left in AddList before the call returns, so each
				// CopyItem call ends with AddList empty and its copy shown in the grid.
				Dlg.ThreadSave(() => {
					Data.p_Grid.AddRow(AddList, FlagsFirstRow, Flags);
					Data.p_Grid.Refresh(); //NOTE: really useful in a worker
				});
				AddList.Clear();
			}
		}
	}
}
