/*
 * Holds the state of the replace dialog for the grid rows the user has selected, and runs the
 * replace over them. The constructor copies the selected records into grid rows, builds one
 * replace-mode object per mode, and collects the editable fields of the table into a sorted
 * dictionary. It also preselects the clicked field as the left side. GetGridData chooses the
 * replace grid's columns from the selected mode and the process status. Job_Replace runs on a
 * worker thread and sends each row's replace and grid update to the form through ThreadSave. It
 * then moves the status to Worker_Success and marks the column headers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using CommonClasses;
using CommonControls;
using KeyMagic.Properties;
using KeyMagic.Threading;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources.Dialogs
{
	/// <summary>
	/// 置き換え (新規) データオブジェクトクラス
	/// </summary>
	public class MyDlgData_ReplaceNew : IDisposable
	{
		/// <summary>
		/// 置き換え設定情報オブジェクト (未選択情報)
		/// </summary>
		public MyFldInfo_RepNew m_Info_PleaseSelect = new MyFldInfo_RepNew(MyFldMain.Fld_PleaseSelect, FldInfo_RepFlagNew.F_PleaseSelect);

		/// <summary>
		/// メインフォームオブジェクト
		/// </summary>
		public MyForm m_Form;

		/// <summary>
		/// フィールド置き換え設定情報辞書オブジェクト (参照フィールド)
		/// </summary>
		public MySortedDictionary<MyFldMain, MyFldInfo_RepNew> m_Dict_Info;

		/// <summary>
		/// グリッド行リストオブジェクト
		/// </summary>
		public MyList<MyGridRowBase> m_Rows;

		/// <summary>
		/// 現在処理中のグリッド行オブジェクト
		/// </summary>
		public MyGridRow_RepNew m_Row_Processing;

		/// <summary>
		/// 処理対象行数
		/// </summary>
		public int m_Cnt;

		/// <summary>
		/// 処理完了行数
		/// </summary>
		public int m_Cnt_Processed;

		/// <summary>
		/// 処理結果 ステータス変更数
		/// </summary>
		public int m_Cnt_Status_OK;

		/// <summary>
		/// 処理結果 ステータス不変数
		/// </summary>
		public int m_Cnt_Status_Err;

		/// <summary>
		/// 親グリッドオブジェクト
		/// </summary>
		public MyGrid m_Grid;

		/// <summary>
		/// 自分のグリッドオブジェクト
		/// </summary>
		public MyGrid m_Grid_Rep;

		/// <summary>
		/// 自分のグリッドデータオブジェクト
		/// </summary>
		public MyGridData m_GridData;

		/// <summary>
		/// DBテーブルオブジェクト (グラフ互換モジュール型)
		/// </summary>
		public MyTblMain_Module m_Tbl;

		/// <summary>
		/// 置き換えモード基底クラスオブジェクト一覧辞書オブジェクト
		/// </summary>
		public MyDictionary<ReplaceModeNew, MyReplaceModeBase> m_Dict_ReplaceMode;

		/// <summary>
		/// 選択中置き換えモード基底クラスオブジェクト
		/// </summary>
		public MyReplaceModeBase m_ReplaceModeSel;

		/// <summary>
		/// 直前の置き換えレイアウトモード列挙型
		/// </summary>
		public ReplaceLayoutMode m_LastRepLayoutMode;

		/// <summary>
		/// 選択中の左辺置き換え設定情報オブジェクト (参照フィールド)
		/// </summary>
		public MyFldInfo_RepNew m_FldInfoA;

		/// <summary>
		/// 選択中の右辺置き換え設定情報オブジェクト (参照フィールド)
		/// </summary>
		public MyFldInfo_RepNew m_FldInfoB;

		/// <summary>
		/// UIスレッドオブジェクトリストオブジェクト
		/// </summary>
		public MyList<MyThreadUI> m_List_ThreadUI;

		/// <summary>
		/// Starts in QueryInput_Init and is changed only through SetProcessStatus, so that the
		/// selected mode can be notified of each change.
		/// </summary>
		private ReplaceProcessStatus m_ProcessStatus = ReplaceProcessStatus.QueryInput_Init;

		/// <summary>
		/// 終了中か否か
		/// </summary>
		public bool m_InClosing;

		/// <summary>
		/// 直近使用値オブジェクト
		/// </summary>
		public MyRecentlyUsedVal m_RecentlyUsedVal;

		/// <summary>
		/// 選択中グリッド行に等しい錠前装置オブジェクト
		/// </summary>
		public MyRecMain_LockSys m_EqualLockSys;

		/// <summary>
		/// 処理状態取得
		/// </summary>
		public ReplaceProcessStatus GetProcessStatus()
		{
			return this.m_ProcessStatus;
		}

		/// <summary>
		/// 処理状態設定・イベント発生指定
		/// </summary>
		public void SetProcessStatus(ReplaceProcessStatus processStatus, bool fireEvent)
		{
			// The field is stored before the event is raised, so a handler that calls
			// GetProcessStatus already sees the new value.
			this.m_ProcessStatus = processStatus;

			// While no mode is selected (m_ReplaceModeSel is null after construction), the status
			// is still stored but no event is raised.
			if (this.m_ReplaceModeSel != null && fireEvent)
			{
				this.m_ReplaceModeSel.OnEvent(ReplaceEvent.ProcessStatus);
			}
		}

		/// <summary>
		/// 処理状態設定
		/// </summary>
		public void SetProcessStatus(ReplaceProcessStatus processStatus)
		{
			// Shorthand that always raises the ProcessStatus event on the selected mode.
			this.SetProcessStatus(processStatus, true);
		}

		/// <summary>
		/// グリッドデータを作成し取得
		/// </summary>
		public MyGridData GetGridData()//Call on GUI thread.
		{
			// Reads m_ReplaceModeSel.m_Mode below without a null check, so a replace mode must be
			// selected before this is called.
			ReplaceProcessStatus processStatus = this.GetProcessStatus();
			GridColID_RepNew[] param;

			// In the confirm and processing states the preview columns are left out, so only the
			// current values and the note are shown.
			if (processStatus == ReplaceProcessStatus.QueryInput_Confirm ||
				processStatus == ReplaceProcessStatus.QueryInput_Processing)
			{
				// The field-to-field modes (copy, move, swap) involve a second field, so they add
				// the B value column. For example, Fld_Swap gives 4 columns here and 6 in the
				// input states.
				switch (this.m_ReplaceModeSel.m_Mode)
				{
					case ReplaceModeNew.Fld_Copy:
					case ReplaceModeNew.Fld_Move:
					case ReplaceModeNew.Fld_Swap:
						param = new GridColID_RepNew[] { GridColID_RepNew.StatImage, GridColID_RepNew.Col_ValA, GridColID_RepNew.Col_ValB, GridColID_RepNew.Col_Note };
						break;
					default:
						param = new GridColID_RepNew[] { GridColID_RepNew.StatImage, GridColID_RepNew.Col_ValA, GridColID_RepNew.Col_Note };
						break;
				}
			}
			else
			{
				switch (this.m_ReplaceModeSel.m_Mode)
				{
					case ReplaceModeNew.Fld_Copy:
					case ReplaceModeNew.Fld_Move:
					case ReplaceModeNew.Fld_Swap:
						param = new GridColID_RepNew[] { GridColID_RepNew.StatImage, GridColID_RepNew.Col_ValA, GridColID_RepNew.Col_ValB, GridColID_RepNew.Col_ValA_Preview, GridColID_RepNew.Col_ValB_Preview, GridColID_RepNew.Col_Note };
						break;
					default:
						param = new GridColID_RepNew[] { GridColID_RepNew.StatImage, GridColID_RepNew.Col_ValA, GridColID_RepNew.Col_ValA_Preview, GridColID_RepNew.Col_Note };
						break;
				}
			}

			// Each column object keeps a reference to this data object, so it can read the current
			// field infos and rows when it draws.
			MyList<MyGridColumnBase> cols = new MyList<MyGridColumnBase>();

			foreach (GridColID_RepNew colID in param)
			{
				cols.Add(new MyGridCol_RepNew(this, colID));
			}

			// The rows list is passed in directly, so the new grid data is built over m_Rows and
			// not over a separate set of rows.
			return new MyGridData(this.m_Rows, cols, null, GridDataInitFlag.BitArray);
		}

		/// <summary>
		/// フィールド選択コンボボックステキスト取得
		/// </summary>
		public string GetComboBoxText_Fld(MyFldInfo_RepNew fldInfo)//receive value
		{
			// Shows the field's A/B text, which is also the text the field dictionary is sorted
			// by.
			return fldInfo.m_Fld.p_Text_AorB;
		}

		/// <summary>
		/// スタッフィングの種類選択コンボボックステキスト取得
		/// </summary>
		public string GetComboBoxText_SuitingType(SuitingType st)//receive value
		{
			return MyFldValues.GetDispText(st);
		}

		/// <summary>
		/// キー 方向選択コンボボックステキスト取得
		/// </summary>
		public string GetComboBoxText_KeyType(KeyType keyType)//receive value
		{
			return MyFldValues.GetDispText(keyType);
		}

		/// <summary>
		/// シリンダタイプ選択コンボボックステキスト取得
		/// </summary>
		public string GetComboBoxText_CylType(CylType cylType)//receive value
		{
			return MyFldValues.GetDispText(cylType);
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public MyDlgData_ReplaceNew(MyTblMain_Module Tbl, MyGrid Grid, MyFldMain HitFld)
		{
			// Must run on the GUI thread, because it reads the parent grid's selection and count.
			this.m_Tbl = Tbl; //Call on GUI thread.
			this.m_Grid = Grid;
			// The number of rows to process is taken from the parent grid's selection at the
			// moment the dialog opens.
			this.m_Cnt = this.m_Grid.p_SelectedCount;
			this.m_List_ThreadUI = new MyList<MyThreadUI>();
			this.m_InClosing = false;
			// The recently-used values start from the "please select" entry.
			this.m_RecentlyUsedVal = new MyRecentlyUsedVal(this.m_Info_PleaseSelect);

			// One object for each replace mode. Complete, Number and Fld objects take their
			// variant in the constructor, and search-and-replace has a single variant.
			MyReplaceModeBase[] list = new MyReplaceModeBase[]{
				new MyReplaceMode_Complete(ReplaceModeNew.Complete_Full),
				new MyReplaceMode_Complete(ReplaceModeNew.Complete_Before),
				new MyReplaceMode_Complete(ReplaceModeNew.Complete_After),
				new MyReplaceMode_SearchAndReplace(),
				new MyReplaceMode_Number(ReplaceModeNew.Number_Replace),
				new MyReplaceMode_Number(ReplaceModeNew.Number_Before),
				new MyReplaceMode_Number(ReplaceModeNew.Number_After),
				new MyReplaceMode_Fld(ReplaceModeNew.Fld_Copy),
				new MyReplaceMode_Fld(ReplaceModeNew.Fld_Move),
				new MyReplaceMode_Fld(ReplaceModeNew.Fld_Swap)
			};

			// Keyed by each object's own m_Mode, so a mode enum value from the UI maps straight to
			// its handler.
			this.m_Dict_ReplaceMode = new MyDictionary<ReplaceModeNew, MyReplaceModeBase>();

			foreach (MyReplaceModeBase replaceMode in list)
			{
				this.m_Dict_ReplaceMode.Add(replaceMode.m_Mode, replaceMode);
			}

			// No mode is selected yet. Code that dereferences m_ReplaceModeSel (GetGridData,
			// Job_Replace) depends on a later selection.
			this.m_ReplaceModeSel = null;

			TblID_Main tblID = Tbl.p_TblID;
			// Filled per table by Populate_Dict_Info. When a field appears in more than one call,
			// the flag of the first call that adds it is kept.
			this.m_Dict_Info = new MySortedDictionary<MyFldMain, MyFldInfo_RepNew>();

			//参照フィールド
			switch (tblID)
			{
				// Each table lists its candidate field IDs per data kind (string, float, date and
				// so on). Only the IDs that also occur in the module's grid columns or main field
				// list end up in the dictionary.
				case TblID_Main.Person:
					this.Populate_Dict_Info(FldInfo_RepFlagNew.F_Str,
						FldID_Main.Person_FirstName,
						FldID_Main.Person_Name1,
						FldID_Main.Person_Name2,
						FldID_Main.Person_Company,
						FldID_Main.Person_StaffNumber,
						FldID_Main.Person_Address1,
						FldID_Main.Person_Address2,
						FldID_Main.Person_Department,
						FldID_Main.Person_PostCode,
						FldID_Main.Person_Place,
						FldID_Main.Person_PhoneOffice,
						FldID_Main.Person_PhoneHome,
						FldID_Main.Person_Email,
						FldID_Main.Person_Note,
						FldID_Main.Person_Title,
						FldID_Main.Person_UserDef1,
						FldID_Main.Person_UserDef2,
						FldID_Main.Person_UserDef3,
						FldID_Main.Person_UserDef4,
						FldID_Main.Person_UserDef5,
						FldID_Main.Person_Fax,
						FldID_Main.Person_Function,
						FldID_Main.Person_Abreviation,
						FldID_Main.Person_Country,
						FldID_Main.Person_Salutation,
						FldID_Main.Person_WebAddress
					);
					this.Populate_Dict_Info(FldInfo_RepFlagNew.F_Float,
						FldID_Main.Person_Deposit,
						FldID_Main.Person_BalanceRest
					);
					this.Populate_Dict_Info(FldInfo_RepFlagNew.F_Date_EmptyAllowed,
						FldID_Main.Person_ReminderDate
					);
					break;
				case TblID_Main.Build:
					this.Populate_Dict_Info(FldInfo_RepFlagNew.F_Str,
						FldID_Main.Build_DoorNumber,
						FldID_Main.Build_RoomDescA,
						FldID_Main.Build_RoomDescB,
						FldID_Main.Build_Renter1,
						FldID_Main.Build_Renter2,
						FldID_Main.Build_Level,
						FldID_Main.Build_ObjName1,
						FldID_Main.Build_ObjName2,
						FldID_Main.Build_Addr1,
						FldID_Main.Build_Addr2,
						FldID_Main.Build_Country,
						FldID_Main.Build_Place,
						FldID_Main.Build_PostCode,
						FldID_Main.Build_RoomNumber,
						FldID_Main.Build_Desc,
						FldID_Main.Build_Note,
						FldID_Main.Build_UserDef1,
						FldID_Main.Build_UserDef2,
						FldID_Main.Build_UserDef3,
						FldID_Main.Build_UserDef4,
						FldID_Main.Build_UserDef5
					);
					break;
				case TblID_Main.Key:
					this.Populate_Dict_Info(FldInfo_RepFlagNew.F_Str,
						FldID_Main.Key_User,
						FldID_Main.Key_ContNo,
						FldID_Main.Key_ElecDesc,
						FldID_Main.Key_ElecNo,
						FldID_Main.Key_Note,
						FldID_Main.Key_Repository,
						FldID_Main.Key_UserDef1,
						FldID_Main.Key_UserDef2,
						FldID_Main.Key_UserDef3,
						FldID_Main.Key_UserDef4,
						FldID_Main.Key_UserDef5,
						FldID_Main.Key_Desc,
						FldID_Main.Key_CustomerMatNo
					);
					// Suiting fields are added even when read-only, because Populate_Dict_Info
					// skips the read-only check for F_Suiting and F_Epos.
					this.Populate_Dict_Info(FldInfo_RepFlagNew.F_Suiting,
						FldID_Main.Key_Desc_VirtDisp,
						FldID_Main.Key_Suiting_VirtDisp
					);
					this.Populate_Dict_Info(FldInfo_RepFlagNew.F_Int,
						FldID_Main.Key_Quantity
					);
					this.Populate_Dict_Info(FldInfo_RepFlagNew.F_Float,
						FldID_Main.Key_Deposit
					);
					this.Populate_Dict_Info(FldInfo_RepFlagNew.F_Date_EmptyAllowed,
						FldID_Main.Key_ReminderDate
					);
					this.Populate_Dict_Info(FldInfo_RepFlagNew.F_Epos,
						FldID_Main.Key_Epos_VirtDisp
					);
					this.Populate_Dict_Info(FldInfo_RepFlagNew.F_KeyType,
						FldID_Main.Key_Type
					);
					break;
				case TblID_Main.Cyl:
					this.Populate_Dict_Info(FldInfo_RepFlagNew.F_Str,
						FldID_Main.Cyl_RoomDescA,
						FldID_Main.Cyl_RoomDescB,
						FldID_Main.Cyl_DoorNumber,
						FldID_Main.Cyl_ElecDescA,
						FldID_Main.Cyl_ElecDescB,
						FldID_Main.Cyl_Note,
						FldID_Main.Cyl_UserDef1,
						FldID_Main.Cyl_UserDef2,
						FldID_Main.Cyl_UserDef3,
						FldID_Main.Cyl_UserDef4,
						FldID_Main.Cyl_UserDef5,
						FldID_Main.Cyl_ElecNo,
						FldID_Main.Cyl_ContNo,
						FldID_Main.Cyl_Desc,
						FldID_Main.Cyl_CustomerMatNo
					);
					this.Populate_Dict_Info(FldInfo_RepFlagNew.F_Suiting,
						FldID_Main.Cyl_Desc_VirtDispA,
						FldID_Main.Cyl_Desc_VirtDispB,
						FldID_Main.Cyl_Suiting_VirtDispA,
						FldID_Main.Cyl_Suiting_VirtDispB
					);
					this.Populate_Dict_Info(FldInfo_RepFlagNew.F_Int,
						FldID_Main.Cyl_Quantity,
						FldID_Main.Cyl_KeyQuantityA,
						FldID_Main.Cyl_KeyQuantityB
					);
					this.Populate_Dict_Info(FldInfo_RepFlagNew.F_Date_EmptyAllowed,
						FldID_Main.Cyl_ReminderDate
					);
					this.Populate_Dict_Info(FldInfo_RepFlagNew.F_CylType,
						FldID_Main.Cyl_Type
					);
					break;
				case TblID_Main.LockSys:
					this.Populate_Dict_Info(FldInfo_RepFlagNew.F_Str,
						FldID_Main.LockSys_Number,
						FldID_Main.LockSys_ObjNumber,
						FldID_Main.LockSys_ObjName1,
						FldID_Main.LockSys_ObjName2,
						FldID_Main.LockSys_ObjAddr1,
						FldID_Main.LockSys_ObjAddr2,
						FldID_Main.LockSys_ObjPostCode,
						FldID_Main.LockSys_ObjPlace,
						FldID_Main.LockSys_ObjCountry,
						FldID_Main.LockSys_Note,
						FldID_Main.LockSys_Style,
						FldID_Main.LockSys_UserDef1,
						FldID_Main.LockSys_UserDef2,
						FldID_Main.LockSys_UserDef3,
						FldID_Main.LockSys_UserDef4,
						FldID_Main.LockSys_UserDef5,
						FldID_Main.LockSys_Code1,
						FldID_Main.LockSys_Code2,
						FldID_Main.LockSys_Code3,
						FldID_Main.LockSys_Code4,
						FldID_Main.LockSys_Code5,
						FldID_Main.LockSys_Code_Note,
						FldID_Main.LockSys_SecurityCard,
						FldID_Main.LockSys_SystemInfo,
						FldID_Main.LockSys_SystemDesc
					);
					break;
				case TblID_Main.Order:
					this.Populate_Dict_Info(FldInfo_RepFlagNew.F_Str,
						FldID_Main.Order_Commission,
						FldID_Main.Order_Number,
						FldID_Main.Order_ContactPerson,
						FldID_Main.Order_Responsible,
						FldID_Main.Order_Kind,
						FldID_Main.Order_CustID,
						FldID_Main.Order_UserDef1,
						FldID_Main.Order_UserDef2,
						FldID_Main.Order_UserDef3,
						FldID_Main.Order_UserDef4,
						FldID_Main.Order_UserDef5,
						FldID_Main.Order_Manufacturer,
						FldID_Main.Order_ManufacturerNumber,
						FldID_Main.Order_ShipperNumber,
						FldID_Main.Order_Note,
						FldID_Main.Order_ShipmentNote
					);
					this.Populate_Dict_Info(FldInfo_RepFlagNew.F_Date_EmptyAllowed,
						FldID_Main.Order_Date,
						FldID_Main.Order_Date_Target,
						FldID_Main.Order_DeliveryDate
					);
					break;
				case TblID_Main.JourKey:
					this.Populate_Dict_Info(FldInfo_RepFlagNew.F_Str,
						FldID_Main.JourKey_Comment,
						FldID_Main.JourKey_Activity,
						FldID_Main.JourKey_UserDef1,
						FldID_Main.JourKey_UserDef2,
						FldID_Main.JourKey_UserDef3,
						FldID_Main.JourKey_UserDef4,
						FldID_Main.JourKey_UserDef5,
						FldID_Main.JourKey_Note
					);
					break;
				case TblID_Main.JourCyl:
					this.Populate_Dict_Info(FldInfo_RepFlagNew.F_Str,
						FldID_Main.JourCyl_Comment,
						FldID_Main.JourCyl_Activity,
						FldID_Main.JourCyl_UserDef1,
						FldID_Main.JourCyl_UserDef2,
						FldID_Main.JourCyl_UserDef3,
						FldID_Main.JourCyl_UserDef4,
						FldID_Main.JourCyl_UserDef5,
						FldID_Main.JourCyl_Note
					);
					break;
				case TblID_Main.JourOrd:
					this.Populate_Dict_Info(FldInfo_RepFlagNew.F_Str,
						FldID_Main.JourOrd_Comment,
						FldID_Main.JourOrd_Activity,
						FldID_Main.JourOrd_UserDef1,
						FldID_Main.JourOrd_UserDef2,
						FldID_Main.JourOrd_UserDef3,
						FldID_Main.JourOrd_UserDef4,
						FldID_Main.JourOrd_UserDef5,
						FldID_Main.JourOrd_Note
					);
					break;
				case TblID_Main.KeySuiting:
					this.Populate_Dict_Info(FldInfo_RepFlagNew.F_Str,
						FldID_Main.KeySuiting_Code1,
						FldID_Main.KeySuiting_Code2,
						FldID_Main.KeySuiting_Code3,
						FldID_Main.KeySuiting_Code4,
						FldID_Main.KeySuiting_Code5,
						FldID_Main.KeySuiting_Code_Note,
						FldID_Main.KeySuiting_Desc,
						FldID_Main.KeySuiting_Note,
						FldID_Main.KeySuiting_Number,
						FldID_Main.KeySuiting_SpecDesc,
						FldID_Main.KeySuiting_Style,
						FldID_Main.KeySuiting_UserDef1,
						FldID_Main.KeySuiting_UserDef2,
						FldID_Main.KeySuiting_UserDef3,
						FldID_Main.KeySuiting_UserDef4,
						FldID_Main.KeySuiting_UserDef5
					);
					this.Populate_Dict_Info(FldInfo_RepFlagNew.F_Suiting,
						FldID_Main.KeySuiting_Unique_VirtDisp
					);
					this.Populate_Dict_Info(FldInfo_RepFlagNew.F_SuitingType,
						FldID_Main.KeySuiting_Type
					);
					break;
				case TblID_Main.CylSuiting:
					this.Populate_Dict_Info(FldInfo_RepFlagNew.F_Str,
						FldID_Main.CylSuiting_Code1,
						FldID_Main.CylSuiting_Code2,
						FldID_Main.CylSuiting_Code3,
						FldID_Main.CylSuiting_Code4,
						FldID_Main.CylSuiting_Code5,
						FldID_Main.CylSuiting_Code_Note,
						FldID_Main.CylSuiting_Desc,
						FldID_Main.CylSuiting_Note,
						FldID_Main.CylSuiting_Number,
						FldID_Main.CylSuiting_SpecDesc,
						FldID_Main.CylSuiting_Style,
						FldID_Main.CylSuiting_UserDef1,
						FldID_Main.CylSuiting_UserDef2,
						FldID_Main.CylSuiting_UserDef3,
						FldID_Main.CylSuiting_UserDef4,
						FldID_Main.CylSuiting_UserDef5
					);
					this.Populate_Dict_Info(FldInfo_RepFlagNew.F_Suiting,
						FldID_Main.CylSuiting_Unique_VirtDisp
					);
					this.Populate_Dict_Info(FldInfo_RepFlagNew.F_SuitingType,
						FldID_Main.CylSuiting_Type
					);
					break;
				default:
					// For an unlisted table nothing is added, not even the "please select" entry,
					// so the dictionary stays empty.
					MyEnvironment.ShowDebugMsgBox();
					break;
			}

			// Both sides start as "please select". Only the left side can be preselected below,
			// from the clicked column.
			this.m_FldInfoA = this.m_Info_PleaseSelect;
			this.m_FldInfoB = this.m_Info_PleaseSelect;

			if (HitFld != null)
			{
				// Maps the clicked display columns to the suiting field actually stored in the
				// dictionary. For example, Cyl_Desc_VirtDisp becomes Cyl_Suiting_VirtDispA. Cases
				// that only break leave HitFld as it is.
				switch (HitFld.p_FldID)
				{
					case FldID_Main.Key_Desc_VirtDisp: HitFld = MyFldMain.Get(FldID_Main.Key_Suiting_VirtDisp); break;
					case FldID_Main.Cyl_Desc_VirtDisp: HitFld = MyFldMain.Get(FldID_Main.Cyl_Suiting_VirtDispA); break;
					case FldID_Main.Cyl_Desc_VirtDispA: HitFld = MyFldMain.Get(FldID_Main.Cyl_Suiting_VirtDispA); break;
					case FldID_Main.Cyl_Desc_VirtDispB: HitFld = MyFldMain.Get(FldID_Main.Cyl_Suiting_VirtDispB); break;
					case FldID_Main.Cyl_Article_VirtDisp: break;
					case FldID_Main.Cyl_RoomDesc_VirtDisp: break;
					case FldID_Main.Cyl_Suiting_VirtDisp: HitFld = MyFldMain.Get(FldID_Main.Cyl_Suiting_VirtDispA); break;
					case FldID_Main.Cyl_LockSys_VirtDisp: break;
				}

				MyFldInfo_RepNew fldInfoGet;
				// If the clicked field is not a replace candidate, the left side stays at "please
				// select".
				if (this.m_Dict_Info.TryGetValue(HitFld, out fldInfoGet))
				{
					this.m_FldInfoA = fldInfoGet;
				}
			}

			// Orders the entries in three groups: "please select" first (kind 0), then fields of
			// this table (kind 1), then fields of other tables (kind 2). Within a group, entries
			// are ordered by display text.
			this.m_Dict_Info.p_List.SortExt(
				new MyComparer_WithDelegate<MyFldInfo_RepNew>(
					delegate(MyFldInfo_RepNew A, MyFldInfo_RepNew B)
					{
						int AKind;
						// Example: for a Key table, a Key field gets kind 1 and a LockSys field
						// gets kind 2, so every Key field sorts before any LockSys field.
						if (A.m_Fld.p_FldID == FldID_Main.NoTbl_PleaseSelect) { AKind = 0; } else if (A.m_Fld.p_TblID == this.m_Tbl.p_TblID) { AKind = 1; } else { AKind = 2; }

						int BKind;
						if (B.m_Fld.p_FldID == FldID_Main.NoTbl_PleaseSelect) { BKind = 0; } else if (B.m_Fld.p_TblID == this.m_Tbl.p_TblID) { BKind = 1; } else { BKind = 2; }

						int rc = AKind.CompareTo(BKind);

						if (rc != 0) { return rc; }

						return A.m_Fld.p_Text_AorB.CompareTo(B.m_Fld.p_Text_AorB);
					}
				)
			);

			// True only until the first selected row has been handled. It marks that row as the
			// one that seeds m_EqualLockSys.
			bool aEquaAll = true;

			this.m_EqualLockSys = null;

			this.m_Rows = new MyList<MyGridRowBase>();

			foreach (MyDbMaster<TblID_Main, FldID_Main>.MyRecB rec in this.m_Grid.GetSelected())
			{
				// The current count is the new row's zero-based index, because it is read before
				// Add.
				this.m_Rows.Add(new MyGridRow_RepNew(this, rec, this.m_Rows.Count));
				// Only key records are checked for a shared lock system. For other tables
				// m_EqualLockSys stays null.
				if (this.m_Tbl.p_TblID == TblID_Main.Key)
				{
					if (aEquaAll)
					{
						// The first key seeds the candidate, which may itself be null if that key
						// has no lock system.
						this.m_EqualLockSys = ((MyRecMain_Key)rec).GetForeignRec_LockSys();
						aEquaAll = false;
					}
					else if (this.m_EqualLockSys != null)
					{
						MyRecMain_LockSys lockSys = ((MyRecMain_Key)rec).GetForeignRec_LockSys();

						// Once any key has no lock system or a different one, the candidate is
						// cleared and stays null. Example: lock system IDs 5, 5, 7 give 5 after
						// the second row and null after the third.
						if (lockSys == null || lockSys.p_ID != this.m_EqualLockSys.p_ID)
						{
							this.m_EqualLockSys = null;
						}
					}
				}
			}
		}

		/// <summary>
		/// 置き換え設定情報を抽出
		/// </summary>
		public void Populate_Dict_Info(FldInfo_RepFlagNew Flag, params FldID_Main[] FldIDs)
		{
			// Adds the "please select" entry on every call, so it is present whenever at least one
			// field group was populated.
			this.m_Dict_Info.TryAdd(MyFldMain.Fld_PleaseSelect, this.m_Info_PleaseSelect);

			// The hash set makes the membership test in the loop below independent of how many
			// field IDs were passed.
			MyHashSet<FldID_Main> hash = new MyHashSet<FldID_Main>(FldIDs);

			MyHashSet<MyFldMain> hitSet = new MyHashSet<MyFldMain>();

			// The candidates are every field shown in the module's grid plus its main field list.
			// The set merges duplicates, so each field is handled once.
			hitSet.TryAddRange(this.m_Tbl.p_Module.p_List_Grid.Cast<MyGridCol_Main>().Select(x => x.p_Fld));
			hitSet.TryAddRange(this.m_Tbl.p_Module.p_List_Main);

			foreach (MyFldMain fldOrg in hitSet)
			{
				MyFldMain fldCnv;

				// Key and cylinder display or description columns are folded into their suiting
				// field. Several grid columns can therefore lead to the same dictionary entry.
				switch (fldOrg.p_FldID)
				{
					case FldID_Main.Key_Desc_VirtDisp:
					case FldID_Main.Key_Suiting_VirtDisp: fldCnv = MyFldMain.Get(FldID_Main.Key_Suiting_VirtDisp); break;
					case FldID_Main.Cyl_Desc_VirtDisp:
					case FldID_Main.Cyl_Suiting_VirtDisp: fldCnv = MyFldMain.Get(FldID_Main.Cyl_Suiting_VirtDisp); break;
					default: fldCnv = fldOrg; break;
				}

				MyFldMain[] array;

				// A field with both an A and a B side is replaced side by side. Only the sides are
				// offered, not the combined field.
				if (fldCnv.p_Fld_SideA != null && fldCnv.p_Fld_SideB != null)
				{
					array = new MyFldMain[] { (MyFldMain)fldCnv.p_Fld_SideA, (MyFldMain)fldCnv.p_Fld_SideB };
				}
				else
				{
					array = new MyFldMain[] { fldCnv };
				}

				// Of the side or field candidates, only those whose IDs were passed for this flag
				// are considered.
				foreach (MyFldMain fld in array.Where(x => hash.Contains(x.p_FldID)))
				{
					bool add;

					// Only the kind bits of the flag (under F_Mask) decide the read-only rule. Any
					// other bits pass through unchanged into the new info.
					switch (Flag & FldInfo_RepFlagNew.F_Mask)
					{
						case FldInfo_RepFlagNew.F_Suiting:
						case FldInfo_RepFlagNew.F_Epos:
							add = true;
							break;
						default:
							// Every other kind is offered only if the field is writable under the
							// main mask.
							add = (!fld.IsReadOnly_MainMask());
							break;
					}

					// The first call that adds a field wins, and later calls with another flag do
					// not replace it.
					if (add && (!this.m_Dict_Info.ContainesKey(fld)))
					{
						this.m_Dict_Info.Add(fld, new MyFldInfo_RepNew(fld, Flag));
					}
				}
			}
		}

		/// <summary>
		/// 置き換え列ヘッダマーク設定
		/// </summary>
		public void SetGridColMarked(bool marked, bool err)//manipulate
		{
			// Does nothing until the replace grid has been assigned to m_Grid_Rep.
			if (this.m_Grid_Rep != null)
			{
				bool reFresh = false;

				foreach (MyGridCol_RepNew col in this.m_Grid_Rep.p_Columns.Cast<MyGridCol_RepNew>())
				{
					// A marks success and C marks error, so at most one of them is set on a
					// column.
					bool markedA = marked && (!err);

					bool markedC = marked && err;

					Image img = null;

					// Only the status image column gets an icon: a warning when there were errors,
					// otherwise OK.
					if (marked && (col.m_ColID == GridColID_RepNew.StatImage))
					{
						img = err ? Resources.Warning2_16x16 : Resources.OK_16x16;
					}

					if (!reFresh)
					{
						// Checks for a difference only until the first column that differs. From
						// that column on, every column is written, and the earlier columns already
						// matched.
						reFresh = !(col.p_Image == img && col.p_Marked_A == markedA && col.p_Marked_C == markedC);
					}

					if (reFresh)
					{
						col.p_Image = img;
						col.p_Marked_A = markedA;
						col.p_Marked_C = markedC;
					}
				}

				// Repaints only when some header actually changed, so repeated calls with the same
				// arguments cause no redraw.
				if (reFresh)
				{
					this.m_Grid_Rep.Refresh();
				}
			}
		}

		/// <summary>
		/// 置き換え列ヘッダマーク除去
		/// </summary>
		public void RemGridColMarked()//manipulate
		{
			// Unlike SetGridColMarked, this clears every column and repaints even when nothing was
			// marked.
			if (this.m_Grid_Rep != null)
			{
				foreach (MyGridColumnBase col in this.m_Grid_Rep.p_Columns)
				{
					col.p_Image = null;
					col.p_Marked_A = false;
					col.p_Marked_C = false;
				}

				this.m_Grid_Rep.Refresh();
			}
		}

		/// <summary>
		/// 「置き換え」 実行ジョブ
		/// </summary>
		public object Job_Replace(MyForm_Worker Worker)//Call on worker thread.
		{
			// Clears all three counters before the run. This method only resets the status
			// counters, and its final marking reads m_Cnt_Status_Err.
			this.m_Cnt_Processed =
			this.m_Cnt_Status_OK =
			this.m_Cnt_Status_Err = 0;

			foreach (MyGridRow_RepNew row in this.m_Rows)
			{
				// Set before the cancel check, so after a cancel it points at the first row that
				// was not replaced.
				this.m_Row_Processing = row;

				// Cancellation is checked once per row, so a row already passed to ThreadSave is
				// not interrupted.
				if (Worker.p_IsCancellationPending) { break; }

				// The replace and the grid updates go through the form's ThreadSave, because they
				// touch UI controls from this worker thread.
				this.m_Form.ThreadSave(delegate
					{
						this.m_ReplaceModeSel.Replace(row);

						// Scrolls when the row lies more than half a page below the top visible
						// row. With 21 rows per page the limit is (21-1)/2 = 10, so row 15 with
						// the view top at 0 moves the view.
						if (row.m_RowOff - this.m_Grid_Rep.p_View_Top > (this.m_Grid_Rep.RowsPerPage - 1) / 2)
						{
							this.m_Grid_Rep.MoveToRow(row.m_RowOff);
						}

						this.m_Grid_Rep.Refresh();
					}
				);
			}

			//この後の「戻る」ボタンによって置換をキャンセルできるように、処理状態を変更しておく。
			this.m_Form.ThreadSave(delegate
				{
					// The event is suppressed here, so the mode gets only the InitCtrls event that
					// follows and not a ProcessStatus event as well.
					this.SetProcessStatus(ReplaceProcessStatus.Worker_Success, false);//Form.Closingでの状態参照を避けるために、状態はイベント発火前に設定しておくこと。
					this.m_ReplaceModeSel.OnEvent(ReplaceEvent.InitCtrls);
					// Marks the headers with the error style and warning icon if any row counted
					// as an error, otherwise with the OK style.
					this.SetGridColMarked(true, this.m_Cnt_Status_Err > 0);
				}
			);

			// The job passes back no result, and its outcome is held in the counters and the
			// process status.
			return null;
		}

		public void Dispose()
		{
		}
	}
}
