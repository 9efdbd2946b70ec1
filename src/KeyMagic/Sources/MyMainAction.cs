/*
 * Routes application commands, identified by MainAction, through one static dispatcher that
 * answers two questions with the same code: whether a command is currently available (Enable mode)
 * and, in Action mode, carrying it out. BigHandler hands each action to a group handler, which
 * reads its inputs by type from an untyped object[] with FindParam, sets Enabled first and acts
 * only when Mode is Action and Enabled is true. Project file work (new, open, import, save copy,
 * close, exit) runs through _FileHandler, which first offers to save an open temporary project,
 * then calls _Close, switches the layout and finally calls _Open or _New. The open project in
 * DbM_Cluster.M is shared state for almost every handler. The copied row selection in
 * m_LastSelection is shared between the copy, toggle and paste handlers, and _Close clears it
 * through CleanUp.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;

using CommonClasses;
using CommonControls;
using KeyMagic.UserControls;
using KeyMagic.Sources.Dialogs;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Forms_and_Controls;
using KeyMagic.Sources.Journal;
using KeyMagic.Sources.Printing;
using KeyMagic.Sources.Threading;


namespace KeyMagic.Sources
{
	/// <summary>
	/// Stateless apart from the two selection fields near the end; every member is static, so
	/// callers use it through IsEnabled, OnAction and the conversion and file helpers.
	/// </summary>
	public class MyMainAction
	{
		/// <summary>
		/// Result of Find_FileType; Unknown is 0, so a default-initialised value reads as unknown.
		/// </summary>
		public enum FileType
		{
			Unknown = 0,
			DB,
			KWD,
			Excel
		}

		#region method BigHandler

		/// <summary>
		/// Single entry point for both modes: picks the group handler for Action and lets it set
		/// Enabled. Any exception thrown by a handler, including dialogs it opens, ends up in a
		/// message box here and is never passed to the caller of IsEnabled or OnAction. On_Help is
		/// the only group handler that does not receive Param, and only On_Context receives Flags.
		/// </summary>
		static void BigHandler(MainActionMode Mode, MainAction Action, MainActionFlag Flags, object[] Param, out bool Enabled)
		{
			// Preset so that an exception, or an action that falls into the default branch,
			// reports the command as disabled.
			Enabled = false;

			try
			{
			switch (Action)
			{
				case MainAction.ProgramExit: case MainAction.ProgramClosing: On_Program(Mode, Action, Param, out Enabled); break;
				// Project menu entries, including the parent menu items, which On_Project and its
				// helpers report as enabled without doing anything.
				case MainAction.Project: case MainAction.ProjectNew_ByTemplate_Parent: case MainAction.ProjectNew_ByTemplate: case MainAction.ProjectNew_ByTemplate_Default: case MainAction.ProjectNew_ByTemplate_Project: case MainAction.ProjectNew_ByImport_Parent: case MainAction.ProjectNew_ByImport_KWD: case MainAction.ProjectNew_ByImport_Excel: case MainAction.ProjectOpen_ByFile_Parent: case MainAction.ProjectOpen_ByFile: case MainAction.ProjectOpen_ByDlg: case MainAction.ProjectSaveCopyAs: case MainAction.ProjectClose: case MainAction.ProjectReminder: case MainAction.ProjectImport_Parent: case MainAction.ProjectImport_KWD: case MainAction.ProjectImport_Excel: case MainAction.ProjectExport: case MainAction.ProjectChgLayout: On_Project(Mode, Action, Param, out Enabled); break;
				case MainAction.Lang_Parent: case MainAction.Lang: On_Lang(Mode, Action, Param, out Enabled); break;
				case MainAction.Location_Parent: case MainAction.Location: On_Location(Mode, Action, Param, out Enabled); break;
				case MainAction.SaveLocation: On_SaveLocation(Mode, Action, Param, out Enabled); break;
				// The settings list continues on the next line; both lines share the single call
				// to On_Sett.
				case MainAction.Sett_Proj: case MainAction.Sett_Proj_UserAll_DocuParent: case MainAction.Sett_Proj_UserAll_Docu: case MainAction.Sett_Proj_UserAll_DescParent: case MainAction.Sett_Proj_UserAll_FldDescParent: case MainAction.Sett_Proj_UserAll_FldDesc: case MainAction.Sett_Proj_UserAll_StatusDescParent: case MainAction.Sett_Proj_UserAll_StatusDesc: case MainAction.Sett_Proj_UserAll_AddressParent: case MainAction.Sett_Proj_UserAll_Settings: case MainAction.Sett_Proj_User: case MainAction.Sett_Proj_User_Privileges: case MainAction.Sett_Proj_User_AssignementOfKeys: case MainAction.Sett_Proj_User_ModuleParent: case MainAction.Sett_Proj_User_Module: case MainAction.Sett_Proj_User_Sort_Active: case MainAction.Sett_Proj_User_Consolidate_Active: case MainAction.Sett_Proj_User_MainParent: case MainAction.Sett_Proj_User_Main: case MainAction.Sett_Proj_User_GridParent: case MainAction.Sett_Proj_User_Grid: case MainAction.Sett_Proj_User_KeyLink: case MainAction.Sett_Proj_User_MatrixParent: case MainAction.Sett_Proj_User_MatrixSubMenu: case MainAction.Sett_Proj_User_Matrix:
				case MainAction.Sett_Prog_Common: case MainAction.Sett_Prog_Addresses: case MainAction.Sett_Prog_Templates: case MainAction.Sett_Prog_ProgUsers: case MainAction.Sett_Prog_Privileges: On_Sett(Mode, Action, Param, out Enabled); break;
				case MainAction.Help: case MainAction.Help_Support_Web: case MainAction.Help_View_KWD_Description: case MainAction.Help_View_Help: case MainAction.Help_View_LicenseAgreement: case MainAction.Help_View_ReleaseNotes: case MainAction.Help_CheckForUpdates_Customers: case MainAction.Help_CheckForUpdates_Intern: case MainAction.Help_Beat1: case MainAction.Help_Beat2: case MainAction.Help_ProgVers_Chg: case MainAction.Help_Replace_ProgSett_Template: case MainAction.Help_MachineDependingEncryptFile: case MainAction.Help_MachineDependingDecryptFile: case MainAction.Help_DecryptCompressedLicFile: On_Help(Mode, Action, out Enabled); break;
				// Grid and record commands. The favourite sort and consolidate entries are listed
				// here rather than under settings, so they are handled by On_Context together with
				// the grid commands.
				case MainAction.Sett_Proj_User_Sort_FavoriteSubMenu: case MainAction.Sett_Proj_User_Sort_Favorite: case MainAction.Sett_Proj_User_Consolidate_Active_All: case MainAction.Sett_Proj_User_Consolidate_Active_Selected: case MainAction.Sett_Proj_User_Consolidate_SubMenu: case MainAction.Sett_Proj_User_Consolidate_Favorite_All: case MainAction.Sett_Proj_User_Consolidate_Favorite_Selected: case MainAction.Sett_Proj_User_Consolidate_Restore: case MainAction.Grid_ClipBoard_Copy: case MainAction.SelectAll: case MainAction.Selection_Copy: case MainAction.Selection_Paste: case MainAction.Selection_Toggle: case MainAction.Print: case MainAction.Goto: case MainAction.Export: case MainAction.Filter: case MainAction.OrderUndo: case MainAction.UserDefSort: case MainAction.Rem: case MainAction.Add: case MainAction.FindShowDlg: case MainAction.Replace: case MainAction.StatusChg: case MainAction.KeyArticle: case MainAction.CylArticle: case MainAction.LockSysChg: case MainAction.Order_Addr_Billing: case MainAction.Order_Addr_Recipient: case MainAction.Order_Addr_Sender: case MainAction.Order_Addr_Shipping: case MainAction.Epos: case MainAction.Sel_Rec_LockSys: case MainAction.Sel_Rec_Suiting: case MainAction.RecNew: case MainAction.RecCpy: case MainAction.RecDel: case MainAction.RecSave: case MainAction.RecNext: case MainAction.RecPrev: On_Context(Mode, Action, Flags, Param, out Enabled); break;
				// Title and the "more" entry are always available and have no action of their own.
				case MainAction.Title: Enabled = true; break;
				case MainAction.ProjectOpen_ByFile_More: Enabled = true; break;
				// An action with no branch here only triggers the debug message; Enabled stays
				// false, so the command shows as disabled.
				default: MyEnvironment.ShowDebugMsgBox("Not implemented: " + Action.ToString()); break;
			}
			}
			catch (MyException ex) { MessageBox.Show(ex.Message); }
			catch (Exception ex) { MessageBox.Show(ex.Message); }
		}

		#endregion

		#region interface to external

		/// <summary>
		/// Runs the chosen handler in Enable mode. The handlers act only when Mode is Action, so
		/// this evaluates availability from Param without opening dialogs.
		/// </summary>
		public static bool IsEnabled(MainAction Action, object[] Param)
		{
			// Filled in by BigHandler through its out parameter; it is false whenever the handler
			// throws.
			bool Enabled;

			BigHandler(MainActionMode.Enable, Action, MainActionFlag.None, Param, out Enabled);

			return Enabled;
		}

		/// <summary>
		/// Passes an empty array instead of null for actions that need no parameters.
		/// </summary>
		public static bool IsEnabled(MainAction Action)
		{
			return IsEnabled(Action, new object[] { });
		}

		/// <summary>
		/// Variant for callers that pass flags such as FromContextMenu (read by On_Replace) or
		/// InitKeyCylRecentValues (read by On_RecNew).
		/// </summary>
		public static void OnAction(MainAction Action, MainActionFlag Flags, object[] Param)
		{
			bool Enabled;	// not used

			// Enabled is produced but ignored; the handler itself decides whether to act.
			BigHandler(MainActionMode.Action, Action, Flags, Param, out Enabled);		
		}

		/// <summary>
		/// A call such as OnAction(MainAction.ProjectChgLayout, ID) lands here, with the LayoutID
		/// boxed into a one-element array for FindParam.
		/// </summary>
		public static void OnAction(MainAction Action, params object[] Param)
		{
			bool Enabled;	// not used

			BigHandler(MainActionMode.Action, Action, MainActionFlag.None, Param, out Enabled);
		}

		/// <summary>
		/// A call with just the action resolves to this overload rather than the params one, so
		/// Param reaches the handler as null, not as an empty array.
		/// </summary>
		public static void OnAction(MainAction Action)
		{
			bool Enabled;	// not used

			BigHandler(MainActionMode.Action, Action, MainActionFlag.None, null, out Enabled);
		}

		#endregion

		#region on Convert Action to MainAction

		/// <summary>
		/// Looks the pressed function key up in the record-command key assignments of the current
		/// user's template. The checks run in a fixed order, so if one key were assigned to two
		/// commands, New wins over Cpy, Cpy over Del, and so on down to Print.
		/// </summary>
		static MainAction _FnctKey2MainAction(KeyMagic.Sources.FnctKey Key)
		{
			// Reads through DbM_Cluster.M.p_Rec_User, so a project must be open with a user record
			// loaded.
			MyCont_User_Template Template = DbM_Cluster.M.p_Rec_User.p_Container.p_Template;

			if (Template.p_New == Key) return MainAction.RecNew;
			if (Template.p_Cpy == Key) return MainAction.RecCpy;
			if (Template.p_Del == Key) return MainAction.RecDel;
			if (Template.p_Save == Key) return MainAction.RecSave;
			if (Template.p_Next == Key) return MainAction.RecNext;
			if (Template.p_Prev == Key) return MainAction.RecPrev;
			if (Template.p_Print == Key) return MainAction.Print;

			// A key with no record command assigned maps to Unknown, which ConvertToMainAction
			// reports in debug mode.
			return MainAction.Unknown;
		}

		/// <summary>
		/// Translates a grid-level command into the matching MainAction. RowDblClick is treated the
		/// same as Goto, and any grid action not listed here stays Unknown.
		/// </summary>
		static MainAction _GridAction2MainAction(GridAction GridAction)
		{
			MainAction Result = MainAction.Unknown;

			switch (GridAction)
			{
			case GridAction.Print: Result = MainAction.Print; break;
			case GridAction.Replace: Result = MainAction.Replace; break;
			case GridAction.FindShowDlg: Result = MainAction.FindShowDlg; break;
			case GridAction.StatusChg: Result = MainAction.StatusChg; break;
			case GridAction.KeyArticle: Result = MainAction.KeyArticle; break;
			case GridAction.CylArticle: Result = MainAction.CylArticle; break;
			case GridAction.Export: Result = MainAction.Export; break;
			case GridAction.OrderUndo: Result = MainAction.OrderUndo; break;
			case GridAction.Goto: case GridAction.RowDblClick: Result = MainAction.Goto; break;
			case GridAction.Add: Result = MainAction.Add; break;
			case GridAction.Rem: Result = MainAction.Rem; break;
			case GridAction.New: Result = MainAction.RecNew; break;
			case GridAction.CpyShowDlg: Result = MainAction.RecCpy; break;
			case GridAction.Del: Result = MainAction.RecDel; break;
			case GridAction.Save: Result = MainAction.RecSave; break;
			}

			return Result;
		}

		/// <summary>
		/// Maps a field to the action tied to it. All five lock system info fields share
		/// LockSysChg, the three status fields share StatusChg, and the lock system foreign keys of
		/// orders, keys and cylinders all map to Sel_Rec_LockSys.
		/// </summary>
		static MainAction _Fld2MainAction(MyFldMain Fld)
		{
			switch (Fld.p_FldID)
			{
			case FldID_Main.LockSys_Info_SysType_Virt: case FldID_Main.LockSys_Info_PlanningType_Virt: case FldID_Main.LockSys_Info_Location_Virt: case FldID_Main.LockSys_ObjectCategory: case FldID_Main.LockSys_Brand: return MainAction.LockSysChg;
			case FldID_Main.Order_Status: case FldID_Main.Key_Status: case FldID_Main.Cyl_Status: return MainAction.StatusChg;
			case FldID_Main.Key_Article_VirtDisp: return MainAction.KeyArticle;
			case FldID_Main.Cyl_Article_VirtDisp: return MainAction.CylArticle;
			case FldID_Main.Order_Billing_VirtDisp: return MainAction.Order_Addr_Billing;
			case FldID_Main.Order_Recipient_VirtDisp: return MainAction.Order_Addr_Recipient;
			case FldID_Main.Order_Sender_VirtDisp: return MainAction.Order_Addr_Sender;
			case FldID_Main.Order_Shipping_VirtDisp: return MainAction.Order_Addr_Shipping;
			case FldID_Main.Order_FK_LockSys_ID: case FldID_Main.Key_FK_LockSys_ID: case FldID_Main.Cyl_FK_LockSys_ID: return MainAction.Sel_Rec_LockSys;
			case FldID_Main.Key_FK_Epos_ID: return MainAction.Epos;
			default: return MainAction.Unknown;
			}
		}

		/// <summary>
		/// Accepts the sources that can trigger a command: a MainAction itself, a GridAction, a
		/// field or a function key. ActionObj must not be null, because GetType is called on it
		/// directly.
		/// </summary>
		public static MainAction ConvertToMainAction(object ActionObj)
		{
			MainAction Result = MainAction.Unknown;

			// Compares exact runtime types, so an object of a type derived from MyFldMain would
			// not match and would give Unknown.
			if (ActionObj.GetType() == typeof(MainAction)) {
				Result = (MainAction)ActionObj;
			}
			else if (ActionObj.GetType() == typeof(GridAction)) {
				Result = _GridAction2MainAction((GridAction)ActionObj);
			}
			else if (ActionObj.GetType() == typeof(MyFldMain)) {
				Result = _Fld2MainAction((MyFldMain)ActionObj);
			}
			else if (ActionObj.GetType() == typeof(KeyMagic.Sources.FnctKey)) {
				Result = _FnctKey2MainAction((KeyMagic.Sources.FnctKey)ActionObj);
			}

			// In debug mode, any unmapped object is reported by its ToString text; Unknown is
			// still returned either way.
			if (MyEnvironment.p_ShowDebugMsgBox && Result == MainAction.Unknown) {
				MessageBox.Show(ActionObj.ToString() + " not in ConvertToMainAction()");
			}

			return Result;
		}

		#endregion

		#region method On_ProjectXXX

		/// <summary>
		/// Parent entries only open submenus, so they are enabled with no action. Default and both
		/// import variants start from the logged-in user's template. ByTemplate takes the template
		/// record passed in Param. ByTemplate_Project opens a dialog instead of going through
		/// _FileHandler. Every other action is disabled.
		/// </summary>
		static void On_ProjectNew(MainActionMode Mode, MainAction Action, object[] Param, out bool Enabled)
		{

			switch (Action)
			{
			case MainAction.ProjectNew_ByTemplate_Parent:
			case MainAction.ProjectNew_ByImport_Parent:
				Enabled = true;
				return;
			case MainAction.ProjectNew_ByTemplate:
			case MainAction.ProjectNew_ByTemplate_Default:
			case MainAction.ProjectNew_ByTemplate_Project:
			case MainAction.ProjectNew_ByImport_KWD:
			case MainAction.ProjectNew_ByImport_Excel:
				Enabled = true;
				// Enabled was just set to true, so in practice only Mode decides whether the
				// action runs.
				if (Mode == MainActionMode.Action && Enabled) {
					switch (Action) {
					case MainAction.ProjectNew_ByTemplate_Default:
					case MainAction.ProjectNew_ByImport_KWD:
					case MainAction.ProjectNew_ByImport_Excel:
						_FileHandler(Action, string.Empty, DbP_Cluster.GetRec_Template_Light_User_LoggedIn());
						break;
					case MainAction.ProjectNew_ByTemplate:
						// The template chosen from the menu arrives as a
						// MyRecProgSett_Template_Light in Param; _New throws if it is missing.
						_FileHandler(Action, string.Empty, Param.FindParam<MyRecProgSett_Template_Light>());
						break;
					case MainAction.ProjectNew_ByTemplate_Project:
						MyDlg_NewByProject.ShowDlg(Program.MainForm);
						break;
					default: throw new Exception();
					}
				}
				break;
			default: Enabled = false; return;
			}
		}

		/// <summary>
		/// ProjectOpen_ByFile is enabled only if Param carries a non-blank string. For example, an
		/// entry passing its file path as a string is enabled, while one with no string in Param is
		/// greyed out.
		/// </summary>
		static void On_ProjectOpen(MainActionMode Mode, MainAction Action, object[] Param, out bool Enabled)
		{
			string FileName = string.Empty;

			switch (Action) {
			case MainAction.ProjectOpen_ByFile_Parent: case MainAction.ProjectOpen_ByDlg: Enabled = true; break;
			case MainAction.ProjectOpen_ByFile: FileName = Param.FindParam<string>(); Enabled = !string.IsNullOrWhiteSpace(FileName); break;
			default: Enabled = false; return;
			}

			// The parent entry only opens a submenu, so only the two leaf actions reach
			// _FileHandler; the open-by-dialog case picks its file later, inside _FileHandler.
			if (Mode == MainActionMode.Action && Enabled && (Action == MainAction.ProjectOpen_ByFile || Action == MainAction.ProjectOpen_ByDlg))
				_FileHandler(Action, FileName, DbP_Cluster.GetRec_Template_Light_User_LoggedIn());
		}

		/// <summary>
		/// The reminder dialog needs an open project; without one the entry is disabled.
		/// </summary>
		static void On_ProjectReminder(MainActionMode Mode, out bool Enabled)
		{
			Enabled = DbM_Cluster.M.m_IsOpen;

			if (Mode == MainActionMode.Action && Enabled)
				Dialogs.MyDlg_Reminder.ShowDlg(Program.MainForm);
		}

		/// <summary>
		/// Copies the project file into the user's backup folder before every open, overwriting a
		/// backup with the same formatted name, and creates the folder on first use. A blank backup
		/// path skips the backup. A failing copy throws into _Open's catch, so the project is then
		/// not opened and the error is shown.
		/// </summary>
		static void _Backup(string source)
		{
			// hint: if var =null -> exception (f.e. if backup path user setting empty)
			string BackupPath = DbU_Cluster.GetPath(PathIndex.Backup);

			if (!string.IsNullOrWhiteSpace(BackupPath))
			{
				if (!Directory.Exists(BackupPath)) Directory.CreateDirectory(BackupPath);
				string BackupToFileName = Path.Combine(BackupPath, DbU_Cluster.FormatFileName_Backup(source));
				File.Copy(source, BackupToFileName, true);
			}
		}

		/// <summary>
		/// Closes the current project and returns the file name it had, which the callers then
		/// move, delete or copy. The name is read before the check, so it is returned even when
		/// nothing is open. The temp flag and the copied selection are reset in every case, so
		/// record IDs from one project cannot be pasted into the next.
		/// </summary>
		static string _Close()
		{
			string ret = DbM_Cluster.M.m_FileName;

            if (DbM_Cluster.M.m_IsOpen)
            {
                // Layout state and instance data are captured while the database is still open,
                // before M.Close runs.
                Program.MainForm.p_LayoutHandler.OnGetState();
                Program.MainForm.p_LayoutHandler.OnSaveInstData();

                DbM_Cluster.M.Close();
            }

            DbM_Cluster.M.m_IsTemp = false;
			CleanUp();

			return ret;
		}

		/// <summary>
		/// Goes through the public OnAction path, so the layout switch runs in On_ProjectChgLayout
		/// inside BigHandler's exception handling. Afterwards the window title and the main menu
		/// are rebuilt for the new state.
		/// </summary>
		static void _ChgLayout(LayoutID ID)
		{
			OnAction(MainAction.ProjectChgLayout, ID);

			MyEnvironment.MainForm.Text = MyCult.GetStr(StrID.MainTitle);
			MyMainMenu.CreateOrRefreshMenu();
		}

		/// <summary>
		/// Temporary projects are not passed to OnLruFileChanged; only real project files are.
		/// After that the module layout is shown.
		/// </summary>
		public static void On_Open_Success()
		{
			if (!DbM_Cluster.M.m_IsTemp)
				DbU_Cluster.OnLruFileChanged(DbM_Cluster.M.m_FileName);

			_ChgLayout(LayoutID.Proj_Modules);
		}

		/// <summary>
		/// The open sequence is: close the current project, show the start layout, back up the
		/// file, then open it exclusively. Every failure, including a blank name or a failed
		/// backup, becomes an Err result carrying the exception, which _FileHandler then shows to
		/// the user.
		/// </summary>
		static MyDbResult _Open(string filename)
		{
			MyDbResult Res = MyDbResult.Err;

			try {
				if (string.IsNullOrWhiteSpace(filename))
					throw new Exception("filename not valid");

				// The wait dialog is created with a delay value of 250 and is disposed when the
				// block ends, whether the open succeeds or fails.
				using (MyForm_Wait MyWaitDlg = Program.MainForm.NewWait(250, MyCult.GetStr_Dots(StrID.Opening))) {

					_Close();

					_ChgLayout(LayoutID.Start_Lru);

					_Backup(filename);

					// Only the Upgrading and Packing progress states change the wait text; any
					// other status leaves the text as it is.
					Res = DbM_Cluster.M.Open_ExclusiveReadWrite(filename,
						Status =>
						{
							switch (Status) {
							case ProgressStatus.Upgrading: MyWaitDlg.Save_SetText(MyCult.GetStr_Dots(StrID.Upgrading)); break;
							case ProgressStatus.Packing: MyWaitDlg.Save_SetText(MyCult.GetStr_Dots(StrID.Packing)); break;
							}
						}
					);

					// Layout and recent-file handling run only after a fully successful open.
					if (Res.m_Result == DbResult.OK) {
						On_Open_Success();
					}
				}
			}
			catch (Exception ex) {
				Res = new MyDbResult(DbResult.Err, ex);
			}

			return Res;
		}

		/// <summary>
		/// Creates a project file from a stored template and opens it. The current project is
		/// closed and the start layout shown before the arguments are validated, so a missing
		/// template still leaves no project open. With is_temp set, the passed name is ignored: for
		/// example, an import calls _New(string.Empty, true, ...) and gets a random file name in
		/// the system temp folder.
		/// </summary>
		static MyDbResult _New(string filename, bool is_temp, MyRecProgSett_Template_Light template_light)
		{
			MyDbResult Res = MyDbResult.Err;

			try {
				_Close();

				_ChgLayout(LayoutID.Start_Lru);

				if (is_temp)
					filename = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

				if (string.IsNullOrWhiteSpace(filename))
					throw new Exception("filename not valid");

				if (template_light == null)
					throw new Exception("template_light not valid");

				// The light record only identifies the template; the full template, with both the
				// all-user and the user containers, is loaded by its Guid.
				MyRecAppData_Template template = DbP_Cluster.LoadRec_Template(template_light.p_Guid);
				if (template == null)
					throw new Exception("template not loaded");

				using (Program.MainForm.NewWait(250, MyCult.GetStr_Dots(StrID.Opening))) {

					Res = DbM_Cluster.M.CreateAndOpen_ExclusiveReadWrite(filename, template.p_Container.p_AllUser_Template, template.p_Container.p_User_Template);

					if (Res.m_Result == DbResult.OK) {
						// Set only after a successful create, so _SaveTempProject and
						// On_Open_Success treat the file as temporary only once it exists.
						DbM_Cluster.M.m_IsTemp = is_temp;
						On_Open_Success();
					}
				}
			}
			catch (Exception ex) {
				Res = new MyDbResult(DbResult.Err, ex);
			}

			return Res;
		}

		/// <summary>
		/// Does nothing unless the open project is temporary. Yes asks for a target name and moves
		/// the temp file there. No closes the project and deletes the temp file. Cancel, in the
		/// prompt or in the file dialog, returns Cancled, which every caller treats as a request to
		/// abort its own action.
		/// </summary>
		static MyDbResult _SaveTempProject()
		{
			if (!DbM_Cluster.M.m_IsOpen || !DbM_Cluster.M.m_IsTemp)
				return MyDbResult.OK;

			DialogResult Dr = MyDlg_MsgBoxTiny.ShowDlg(Program.MainForm, Properties.Resources.Save_16x16, StrID.Save, StrID.SaveTempProj, MessageBoxTinyOpt.BtnYes_NO_Cancel);

			if (Dr == DialogResult.Cancel)
				return MyDbResult.Cancled;
			
			if (Dr == DialogResult.Yes) {
				string NewFileName = SaveFileDlg(PathIndex.Lru_NewOrOpenOrSave, StrID.ProjectSaveAs, StrID.DlgFilter_SaveAs, string.Empty);
				if (string.IsNullOrWhiteSpace(NewFileName))
					return MyDbResult.Cancled;

				using (Program.MainForm.NewWait(250, MyCult.GetStr_Dots(StrID.SavingData))) {

					// _Close runs first so that the database has released the file before it is
					// moved or deleted.
					string TempFileName = _Close();
					DbU_Cluster.OnLruFileChanged(NewFileName);
					_ChgLayout(LayoutID.Start_Lru);

					// Any existing file at the target is removed first, because File.Move throws
					// when the destination exists; the save dialog has already asked whether to
					// overwrite it.
					if (File.Exists(NewFileName)) File.Delete(NewFileName);
					File.Move(TempFileName, NewFileName);
				}
				return MyDbResult.OK;
			}
			else if (Dr == DialogResult.No) {
				using(Program.MainForm.NewWait(250, MyCult.GetStr_Dots(StrID.SavingData))) {

					string TempFileName = _Close();
					_ChgLayout(LayoutID.Start_Lru);

					File.Delete(TempFileName);
				}
				return MyDbResult.OK;
			}
			else throw new Exception("unknown dialog return code");
		}

		/// <summary>
		/// Shared workflow for every file-level command. Res starts as Cancled, so each early
		/// return (a cancelled dialog or a missing file that was already reported) shows no error.
		/// The finally block shows an error dialog only for results other than OK and Cancled.
		/// filename_passed is updated once a file is chosen, so the error names that file.
		/// </summary>
		static void _FileHandler(MainAction action, string filename_passed, MyRecProgSett_Template_Light template_light)
		{
			MyDbResult Res = MyDbResult.Cancled;
			try {
				//
				// check filename (for Open only)
				//
				if (action == MainAction.ProjectOpen_ByFile) {
					// Only opening by path needs a name up front; the other actions obtain their
					// names from dialogs further down.
					if (string.IsNullOrWhiteSpace(filename_passed))
						throw new Exception("filename not valid");
				}

				//
				// handle temp project
				//
				bool handleTemp;
				// Decides whether an open temporary project must first be saved or discarded.
				// SaveCopyAs and the two imports work on the project that is open, so they skip
				// the prompt. Opening a path whose lowercased extension equals DotExtKwd or
				// DotExtExcel imports into the open project, so it skips the prompt too.
				// Open-by-dialog asks before the file is chosen, so it always prompts.
				switch (action) {
				case MainAction.ProjectSaveCopyAs: case MainAction.ProjectImport_KWD: case MainAction.ProjectImport_Excel:
					handleTemp = false;
					break;
				case MainAction.ProjectOpen_ByFile: {
					string extPassed = Path.GetExtension(filename_passed).ToLower();
					handleTemp = !(extPassed == MyPath.DotExtKwd || extPassed == MyPath.DotExtExcel);
				} break;
				default:
					handleTemp = true;
					break;
				}

				// Choosing Cancel in the save prompt ends the whole command with no error dialog.
				if (handleTemp && _SaveTempProject().m_Result == DbResult.Cancled)
					return;

				//
				// -action-
				//
				switch (action)
				{
				// The new file's name is chosen before anything is created, and an empty name ends
				// the command quietly.
				case MainAction.ProjectNew_ByTemplate: case MainAction.ProjectNew_ByTemplate_Default: {
					string filename_to_use = SaveFileDlg(PathIndex.Lru_NewOrOpenOrSave, StrID.ProjectNew, StrID.DlgFilter_New, string.Empty);
					if (string.IsNullOrWhiteSpace(filename_to_use)) return;
					Res = _New(filename_to_use, false, template_light);
				} break;

				case MainAction.ProjectOpen_ByFile: case MainAction.ProjectOpen_ByDlg: {
					string filename_to_use = string.Empty;
					// Copying the chosen name into filename_passed makes a later error message
					// name this file.
					if (action == MainAction.ProjectOpen_ByDlg) {
						string filename = OpenFileDlg(PathIndex.Lru_NewOrOpenOrSave, StrID.Open, StrID.DlgFilter_Open_Proj_And_Import, string.Empty);
						if (string.IsNullOrWhiteSpace(filename)) return;
						filename_to_use = filename;
						filename_passed = filename;
					}
					else if (action == MainAction.ProjectOpen_ByFile) {
						if (string.IsNullOrWhiteSpace(filename_passed)) throw new Exception("filename not valid");
						filename_to_use = filename_passed;
					}
					else throw new Exception("action not supported");
					try {
						// A missing file gets its own warning and a return with Res still Cancled,
						// so the finally block shows no second dialog.
						if (!File.Exists(filename_to_use)) {
							MyDlg_MsgBox.ShowDlg_Warning(Program.MainForm, MyCult.GetStr(StrID.Err_FileOpen), MyCult.GetStr(StrID.Err_FileMissing), MessageBoxOpt.BtnInfo_OK);
							return;
						}
					}
					catch { } // ignore.. probably some access error

					string ext = Path.GetExtension(filename_to_use).ToLower();
					// Files with an import extension are imported rather than opened as projects:
					// directly into the open project if there is one, otherwise into a freshly
					// created temporary project. Any other extension is opened as a project file.
					if (ext == MyPath.DotExtExcel || ext == MyPath.DotExtKwd) {
						if (DbM_Cluster.M.m_IsOpen) {
							MyDlg_Import.ShowDlg(Program.MainForm, filename_to_use);
						}
						else {
							Res = _New(string.Empty, true, template_light);
							if (Res.IsSuccess)
								MyDlg_Import.ShowDlg(Program.MainForm, filename_to_use);
						}
					}
					else Res = _Open(filename_to_use);
				} break;

				// The New_ByImport variants always start a new temporary project from the
				// template. The Import variants require an open project and import into it.
				case MainAction.ProjectNew_ByImport_KWD: case MainAction.ProjectNew_ByImport_Excel: case MainAction.ProjectImport_KWD: case MainAction.ProjectImport_Excel: {
					if ((action == MainAction.ProjectImport_KWD || action == MainAction.ProjectImport_Excel) && !DbM_Cluster.M.m_IsOpen)
						throw new Exception("no project open");

					StrID strDlgFilter = StrID.None;
					switch (action) {
					case MainAction.ProjectNew_ByImport_KWD: case MainAction.ProjectImport_KWD: strDlgFilter = StrID.DlgFilter_Open_Import_KWD; break;
					case MainAction.ProjectNew_ByImport_Excel: case MainAction.ProjectImport_Excel: strDlgFilter = StrID.DlgFilter_Open_Import_Excel; break;
					default: throw new Exception("case not handled");
					}

					// Import files are picked from the import/export folder remembered under
					// Lru_ImpOrExp, not from the project folder.
					string filename = OpenFileDlg(PathIndex.Lru_ImpOrExp, StrID.Select_File, strDlgFilter, string.Empty);
					if (string.IsNullOrWhiteSpace(filename)) return;
					filename_passed = filename;

					switch (action) {
					case MainAction.ProjectNew_ByImport_KWD: case MainAction.ProjectNew_ByImport_Excel: // can only import into empty project
						Res = _New(string.Empty, true, template_light);
						break;
					case MainAction.ProjectImport_KWD: case MainAction.ProjectImport_Excel:
						Res = MyDbResult.OK;
						break;
					default: throw new Exception("action not supported");
					}

					if (Res.IsSuccess)
						MyDlg_Import.ShowDlg(Program.MainForm, filename_passed);
				} break;

				// Saves the open project under a new name and continues working in the copy. The
				// FileOk hook rejects the current project's own path, compared without case, by
				// setting args.Cancel, which keeps the save dialog open.
				case MainAction.ProjectSaveCopyAs: {
					//
					// check filename: get filename
					//
					string filenameProject = DbM_Cluster.M.m_FileName;

					// ... prepare file name
					string FileName = SaveFileDlg(PathIndex.Lru_NewOrOpenOrSave, StrID.ProjectSaveAs, StrID.DlgFilter_SaveAs, string.Empty,
						(o, args) =>
						{
							SaveFileDialog Dlg = (SaveFileDialog)o;
							if (string.Equals(filenameProject, Dlg.FileName, StringComparison.OrdinalIgnoreCase)) {
								MyDlg_MsgBoxTiny.ShowDlg_Info(Program.MainForm, StrID.CopySaveAsNameEqual);
								args.Cancel = true;
							}
						}
					);

					// ... exit if dlg canceled
					if (string.IsNullOrWhiteSpace(FileName)) return;

					//
					// open & close
					//
					try {
						// The project is closed first, so the copy is taken from the file on disk
						// as it stood when the database closed.
						using (Program.MainForm.NewWait(250, MyCult.GetStr_Dots(StrID.SavingData))) {
							// ... close current opened project
							string TempFileName = _Close();

							_ChgLayout(LayoutID.Start_Lru);

							// ... copy file
							File.Copy(TempFileName, FileName, true);
						}
					}
					catch (Exception ex) {
						// ... show error
						MyDlg_MsgBoxTiny.ShowDlg_Warning(Program.MainForm, ex.Message);
					}
					finally {
						// ... open copy file
						Res = _Open(FileName);
					}
				} break;

				// Going through _FileHandler means closing an open temporary project first asks
				// whether to save it.
				case MainAction.ProjectClose: {
					_Close();
					_ChgLayout(LayoutID.Start_Lru);
				} break;

				// ProgramExit is not in the no-prompt list, so a temporary project is offered for
				// saving before the main form is asked to close.
				case MainAction.ProgramExit: {
					MyEnvironment.MainForm.Close();
				} break;
				}
			}
			catch (Exception ex) {
				Res = new MyDbResult(DbResult.Err, ex);
			}
			finally {
				// Cancled counts as a normal ending here, so a cancelled dialog never produces an
				// error message.
				if (Res.m_Result != DbResult.OK && Res.m_Result != DbResult.Cancled)
					On_Open_DbResult(Res, filename_passed);
			}
		}

		/// <summary>
		/// Recognises the KWD format by content. The first line must be longer than two characters;
		/// its second character is taken as the field separator, and the first character of the
		/// first field must convert to KwdRidChar.Header. For example, a first line "X|abc" splits
		/// on '|' and tests 'X'. An unreadable file throws to the caller.
		/// </summary>
		static bool FileType_IsKWD(string FileName)
		{
			string line = File.ReadLines(FileName).FirstOrDefault();
			if (string.IsNullOrWhiteSpace(line) || line.Length <= 2) return false;
			//
			string[] da = line.Split(line[1]).Select(x => x.Trim()).ToArray();
			if (da.Length < 1) return false;
			//
			KwdRidChar RID;
			if (da[0].Length < 1 || !MyTools.TryConvert2Enum<KwdRidChar>((int)da[0].First(), out RID) || RID != KwdRidChar.Header) return false;
			//
			return true;
		}

		/// <summary>
		/// Checks in a fixed order: a missing file is Unknown, then the Excel and DB types are
		/// decided by extension alone, and only then is the content tested for KWD, whatever the
		/// extension.
		/// </summary>
		public static FileType Find_FileType(string FileName)
		{
			if (!File.Exists(FileName)) return FileType.Unknown;

			//
			// check excel
			//
			string ext = Path.GetExtension(FileName).ToLower();
			if (ext == MyPath.DotExtExcel) return FileType.Excel;

			//
			// check db
			//
			if (ext == MyPath.DotExtDb) return FileType.DB;

			//
			// check kwd
			//
			if (FileType_IsKWD(FileName)) return FileType.KWD;

			return FileType.Unknown;
		}

		/// <summary>
		/// Start-up state: nothing open and the start layout shown.
		/// </summary>
		public static void On_Init()
		{
			_Close();

			_ChgLayout(LayoutID.Start_Lru);
		}

		/// <summary>
		/// Shows why an open or create failed. A record-limit result gets its own warning with the
		/// result's message. Every other result is shown as "title: reason", a blank line and then
		/// the file name. A null or blank file name is shown as empty.
		/// </summary>
		public static void On_Open_DbResult(MyDbResult Res, string filename)
		{
			if (string.IsNullOrWhiteSpace(filename)) filename = string.Empty;

			if (Res.m_Result == DbResult.LimitReached) {
				MyDlg_MsgBox.ShowDlg_Warning(Program.MainForm, MyCult.GetStr(StrID.RecLimit), Res.m_Msg, MessageBoxOpt.BtnInfo_OK);
			}
			else {
				object ObjError;
				if (Res.m_Result == DbResult.Version)
					ObjError = StrID.Err_FileVers_NotSupported;
				else
					ObjError = MyCult.GetStr_DbResult(Res);

				MyDlg_MsgBoxTiny.ShowDlg_Info(Program.MainForm, MyCult.GetStr_Format("{0}: {1}\n\n{2}", StrID.Err_FileOpen, MyCult.GetStr_Obj(ObjError), filename), MessageBoxTinyOpt.BtnInfo_OK);
			}
		}

		/// <summary>
		/// Enabled only with an open project; the work, including the temp-project prompt, happens
		/// in _FileHandler.
		/// </summary>
		static void On_ProjectClose(MainActionMode Mode, out bool Enabled)
		{
			Enabled = DbM_Cluster.M.m_IsOpen;

			if (Mode == MainActionMode.Action && Enabled)
				_FileHandler(MainAction.ProjectClose, string.Empty, null);
		}

		/// <summary>
		/// The project name is taken inside _FileHandler, so nothing needs to be passed here.
		/// </summary>
		static void On_ProjectSaveCopyAs(MainActionMode Mode, out bool Enabled)
		{
			Enabled = DbM_Cluster.M.m_IsOpen;

			if (Mode == MainActionMode.Action && Enabled)
				_FileHandler(MainAction.ProjectSaveCopyAs, string.Empty, null);
		}

		/// <summary>
		/// Handles the main form closing. Cancel is reset first. When the user closes or the system
		/// shuts down while a project is open, unsaved control data is read in and a temp project
		/// is offered for saving; a failed read or a Cancel keeps the form open and the project
		/// untouched. Any other close reason, or null args, closes the project directly.
		/// </summary>
		static void _On_Exit(FormClosingEventArgs EventArgs)
		{
			if (EventArgs != null)
			{
				EventArgs.Cancel = false;

				if (EventArgs.CloseReason == CloseReason.WindowsShutDown || EventArgs.CloseReason == CloseReason.UserClosing)
				{
					if (DbM_Cluster.M.m_IsOpen)
					{
						// OnReadData runs first; if it returns false, the save prompt is never
						// shown.
						if (!Program.MainForm.p_LayoutHandler.OnReadData() || _SaveTempProject().m_Result == DbResult.Cancled) {
							EventArgs.Cancel = true;
							return;
						}
					}
				}
			}
			_Close();
		}

		/// <summary>
		/// Always enabled; the FormClosingEventArgs come from Param.
		/// </summary>
		static void On_ProgramClosing(MainActionMode Mode, object[] Param, out bool Enabled)
		{
			Enabled = true;

			if (Mode == MainActionMode.Action && Enabled)
				_On_Exit(Param.FindParam<FormClosingEventArgs>());
		}

		/// <summary>
		/// Always enabled; the exit is carried out through _FileHandler so that the temp-project
		/// prompt runs.
		/// </summary>
		static void On_ProgramExit(MainActionMode Mode, out bool Enabled)
		{
			Enabled = true;

			if (Mode == MainActionMode.Action && Enabled)
				_FileHandler(MainAction.ProgramExit, string.Empty, null);
		}

		

		/// <summary>
		/// The target layout arrives in Param; a LayoutID of 0 means none was passed, and the
		/// action is then disabled.
		/// </summary>
		static void On_ProjectChgLayout(MainActionMode Mode, object[] Param, out bool Enabled)
		{
			LayoutID ID = Param.FindParam<LayoutID>();
			Enabled = ID != 0;

			if (Mode == MainActionMode.Action && Enabled) {
					MyLayout lay = new MyLayout(ID);
				// A fresh MyLayout is built for every switch and handed to the layout handler.
				Program.MainForm.p_LayoutHandler.OnChangeLayout(lay, true, true, true);
			}
		}

		/// <summary>
		/// The parent entry is enabled together with the two import commands, but only the two
		/// import commands act.
		/// </summary>
		static void On_ProjectImport(MainActionMode Mode, MainAction Action, out bool Enabled)
		{
			if (Action == MainAction.ProjectImport_Parent || Action == MainAction.ProjectImport_KWD || Action == MainAction.ProjectImport_Excel)
				Enabled = DbM_Cluster.M.m_IsOpen;
			else Enabled = false;

			if (Mode == MainActionMode.Action && Enabled && (Action == MainAction.ProjectImport_KWD || Action == MainAction.ProjectImport_Excel))
				_FileHandler(Action, string.Empty, null);
		}

		static void On_ProjectExport(MainActionMode Mode, MainAction Action, out bool Enabled)
		{
			if (Action == MainAction.ProjectExport)
				Enabled = DbM_Cluster.M.m_IsOpen;
			else Enabled = false;

			// Opened with an empty row list and MyTblMain.p_Undefined, unlike the grid export in
			// On_Export, which passes the rows and the module.
			if (Mode == MainActionMode.Action && Enabled && (Action == MainAction.ProjectExport))
				MyDlg_Export.ShowDlg(Program.MainForm, new MyList<MyGridRowBase>(), MyTblMain.p_Undefined);
		}

		/// <summary>
		/// Second-level routing for project commands; each helper sets Enabled according to its own
		/// rule.
		/// </summary>
		static void On_Project(MainActionMode Mode, MainAction Action, object[] Param, out bool Enabled)
		{
			switch (Action)
			{
			case MainAction.Project: Enabled = true; break;

			case MainAction.ProjectNew_ByTemplate_Parent:
			case MainAction.ProjectNew_ByTemplate:
			case MainAction.ProjectNew_ByTemplate_Default:
			case MainAction.ProjectNew_ByTemplate_Project:
			case MainAction.ProjectNew_ByImport_Parent:
			case MainAction.ProjectNew_ByImport_KWD:
			case MainAction.ProjectNew_ByImport_Excel: On_ProjectNew(Mode, Action, Param, out Enabled); break;

			case MainAction.ProjectOpen_ByFile_Parent:
			case MainAction.ProjectOpen_ByFile:
			case MainAction.ProjectOpen_ByDlg: On_ProjectOpen(Mode, Action, Param, out Enabled); break;

			case MainAction.ProjectSaveCopyAs: On_ProjectSaveCopyAs(Mode, out Enabled); break;
			case MainAction.ProjectReminder: On_ProjectReminder(Mode, out Enabled); break;

			case MainAction.ProjectImport_Parent:
			case MainAction.ProjectImport_KWD:
			case MainAction.ProjectImport_Excel: On_ProjectImport(Mode, Action, out Enabled); break;

			case MainAction.ProjectExport: On_ProjectExport(Mode, Action, out Enabled); break;

			case MainAction.ProjectClose: On_ProjectClose(Mode, out Enabled); break;
			case MainAction.ProjectChgLayout: On_ProjectChgLayout(Mode, Param, out Enabled); break;

			default: Enabled = false; break;
			}
		}

		/// <summary>
		/// ProgramClosing comes from the form's closing event with its args in Param; ProgramExit
		/// is the menu command.
		/// </summary>
		static void On_Program(MainActionMode Mode, MainAction Action, object[] Param, out bool Enabled)
		{
			switch (Action)
			{
			case MainAction.ProgramExit: On_ProgramExit(Mode, out Enabled); break;
			case MainAction.ProgramClosing: On_ProgramClosing(Mode, Param, out Enabled); break;
			default: Enabled = false; break;
			}
		}

		#endregion

		#region method On_Sett, On_Lang, On_Location

		/// <summary>
		/// Splits settings into project-wide (all users), project per user, and program-level
		/// settings.
		/// </summary>
		static void On_Sett(MainActionMode Mode, MainAction Action, object[] Param, out bool Enabled)
		{
			switch (Action)
			{
			case MainAction.Sett_Proj: Enabled = true; break;

			case MainAction.Sett_Proj_UserAll_DocuParent: case MainAction.Sett_Proj_UserAll_Docu: case MainAction.Sett_Proj_UserAll_DescParent: case MainAction.Sett_Proj_UserAll_FldDescParent: case MainAction.Sett_Proj_UserAll_FldDesc: case MainAction.Sett_Proj_UserAll_StatusDescParent: case MainAction.Sett_Proj_UserAll_StatusDesc: case MainAction.Sett_Proj_UserAll_AddressParent: case MainAction.Sett_Proj_UserAll_Settings:
				On_Sett_Proj_AllUser(Mode, Action, Param, out Enabled); break;

			case MainAction.Sett_Proj_User: case MainAction.Sett_Proj_User_Privileges: case MainAction.Sett_Proj_User_AssignementOfKeys: case MainAction.Sett_Proj_User_ModuleParent: case MainAction.Sett_Proj_User_Module: case MainAction.Sett_Proj_User_Sort_Active: case MainAction.Sett_Proj_User_Consolidate_Active: case MainAction.Sett_Proj_User_MainParent: case MainAction.Sett_Proj_User_Main: case MainAction.Sett_Proj_User_GridParent: case MainAction.Sett_Proj_User_Grid: case MainAction.Sett_Proj_User_KeyLink: case MainAction.Sett_Proj_User_MatrixParent: case MainAction.Sett_Proj_User_MatrixSubMenu: case MainAction.Sett_Proj_User_Matrix:
				On_Sett_Proj_User(Mode, Action, Param, out Enabled); break;

			case MainAction.Sett_Prog_Common: case MainAction.Sett_Prog_Addresses: case MainAction.Sett_Prog_Templates: case MainAction.Sett_Prog_ProgUsers: case MainAction.Sett_Prog_Privileges:
				On_Sett_Prog(Mode, Action, Param, out Enabled); break;

			default: Enabled = false; break;
			}
		}

		/// <summary>
		/// Program settings are always shown as enabled. Non-administrators get an info message
		/// when they try one, instead of a greyed-out entry.
		/// </summary>
		static void On_Sett_Prog(MainActionMode Mode, MainAction Action, object[] Param, out bool Enabled)
		{
			Enabled = true;

			if (Mode == MainActionMode.Action && Enabled) {
				switch (Action)
				{
				case MainAction.Sett_Prog_Common: case MainAction.Sett_Prog_Addresses: case MainAction.Sett_Prog_Templates: case MainAction.Sett_Prog_ProgUsers: case MainAction.Sett_Prog_Privileges:
					if (!MyPrivilege.p_IsAdministrator) {
						MyDlg_MsgBoxTiny.ShowDlg_Info(Program.MainForm, StrID.Info, StrID.Msg_NotAdmin);
						return;
					}
					switch (Action)
					{
					case MainAction.Sett_Prog_Common: MyDlg_ProgSett_Options.ShowDlg(Program.MainForm); break;
					case MainAction.Sett_Prog_ProgUsers: MyDlg_UserAccounts.ShowDlg(Program.MainForm); break;
					case MainAction.Sett_Prog_Addresses: MyDlg_SettAddress.ShowDlg(Program.MainForm, true); break;
					case MainAction.Sett_Prog_Templates: MyDlg_ProgSettTemplate.ShowDlg(Program.MainForm); break;
					case MainAction.Sett_Prog_Privileges: MyDlg_ProgSettPrivileges.ShowDlg(Program.MainForm); break;
					}
					break;
				}
			}
		}

		/// <summary>
		/// Lang needs a MyCult in Param. Switching sets the current culture, stores its ID in the
		/// user settings and fires Lang plus Refresh, so the controls reload their texts.
		/// </summary>
		static void On_Lang(MainActionMode Mode, MainAction Action, object[] Param, out bool Enabled)
		{
			switch (Action)
			{
			case MainAction.Lang_Parent: Enabled = true; break;
			case MainAction.Lang: {
				MyCult Cult = Param.FindParam<MyCult>();
				Enabled = (Cult != null);

				if (Mode == MainActionMode.Action && Enabled) {
					MyCultureInfos.Current = Cult;
					DbU_Cluster.p_CultID = Cult.p_ID;
					MyEvent.FireProgEventCtrl(null, CtrlFlag.Lang | CtrlFlag.Refresh);
				}
			} break;
			default: Enabled = false; break;
			}
		}

		/// <summary>
		/// The chosen location's ID is set as current and also stored in the user settings, the
		/// same pattern as the language switch.
		/// </summary>
		static void On_Location(MainActionMode Mode, MainAction Action, object[] Param, out bool Enabled)
		{
			switch (Action)
			{
			case MainAction.Location_Parent: Enabled = true; break;
			case MainAction.Location: {
				MyLocation Location = Param.FindParam<MyLocation>();
				Enabled = (Location != null);

				if (Mode == MainActionMode.Action && Enabled) {
					MyLocation.CurrentID = Location.m_ID;
					DbU_Cluster.p_LocationID = Location.m_ID;
				}
			} break;
			default: Enabled = false; break;
			}
		}

		/// <summary>
		/// The save-location dialog is only offered while no configuration exists; otherwise an
		/// info message is shown.
		/// </summary>
		static void On_SaveLocation(MainActionMode Mode, MainAction Action, object[] Param, out bool Enabled)
		{
			Enabled = (Action == MainAction.SaveLocation);

			if (Mode == MainActionMode.Action && Enabled) {
				if (!MyEnvironment.p_HasConfig)
					MyDlg_SaveLocation.ShowDlg(Program.MainForm);
				else MyDlg_MsgBoxTiny.ShowDlg_Info(Program.MainForm, StrID.Info, StrID.Msg_Config);
			}
		}

		#endregion

		#region method On_Context

		/// <summary>
		/// Routing for grid and record commands; these handlers take the module, grid or record
		/// they work on from Param, so the same action can serve different grids.
		/// </summary>
		static void On_Context(MainActionMode Mode, MainAction Action, MainActionFlag Flags, object[] Param, out bool Enabled)
		{
			switch (Action)
			{
			case MainAction.Print: On_Print(Mode, Param, out Enabled); break;
			case MainAction.Goto: On_Goto(Mode, Param, out Enabled); break;
			case MainAction.Export: On_Export(Mode, Param, out Enabled); break;
			case MainAction.Filter: On_Filter(Mode, Param, out Enabled); break;
			case MainAction.OrderUndo: On_OrderUndo(Mode, Param, out Enabled); break;
			case MainAction.UserDefSort: On_UserDefSort(Mode, Param, out Enabled); break;
			case MainAction.Replace: On_Replace(Mode, Flags, Param, out Enabled); break;
			case MainAction.FindShowDlg: On_Find(Mode, Flags, Param, out Enabled); break;
			case MainAction.LockSysChg: On_LockSysChg(Mode, Param, out Enabled); break;
			case MainAction.StatusChg: On_StatusChg(Mode, Param, out Enabled); break;
			case MainAction.KeyArticle: case MainAction.CylArticle: On_Article(Mode, Param, out Enabled); break;
			case MainAction.Sett_Proj_User_Consolidate_Active_All: case MainAction.Sett_Proj_User_Consolidate_Active_Selected: case MainAction.Sett_Proj_User_Consolidate_SubMenu: case MainAction.Sett_Proj_User_Consolidate_Favorite_All: case MainAction.Sett_Proj_User_Consolidate_Favorite_Selected: case MainAction.Sett_Proj_User_Consolidate_Restore: On_Consolidate(Mode, Action, Param, out Enabled); break;
			case MainAction.Sett_Proj_User_Sort_FavoriteSubMenu: case MainAction.Sett_Proj_User_Sort_Favorite: On_Sort(Mode, Action, Param, out Enabled); break;
			case MainAction.Order_Addr_Billing: case MainAction.Order_Addr_Recipient: case MainAction.Order_Addr_Sender: case MainAction.Order_Addr_Shipping: On_OrderAddr(Mode, Param, out Enabled); break;
			case MainAction.Epos: On_Epos(Mode, Param, out Enabled); break;
			case MainAction.Sel_Rec_Suiting: On_SelectRec_Suiting(Mode, Action, Param, out Enabled); break;
			case MainAction.Sel_Rec_LockSys: On_SelectRec_LockSys(Mode, Action, Param, out Enabled); break;
			case MainAction.Rem: case MainAction.Add: On_AddOrRem(Mode, Action, Param, out Enabled); break;
			case MainAction.RecNew: On_RecNew(Mode, Flags, Param, out Enabled); break;
			case MainAction.RecCpy: On_RecCpy(Mode, Param, out Enabled); break;
			case MainAction.RecDel: On_RecDel(Mode, Param, out Enabled); break;
			case MainAction.RecSave: On_RecSave(Mode, Param, out Enabled); break;
			case MainAction.RecNext: On_RecNext(Mode, Param, out Enabled); break;
			case MainAction.RecPrev: On_RecPrev(Mode, Param, out Enabled); break;
			case MainAction.Grid_ClipBoard_Copy: On_Grid_ClipBoard_Copy(Mode, Param, out Enabled); break;
			case MainAction.SelectAll: On_SelectAll(Mode, Param, out Enabled); break;
			case MainAction.Selection_Copy: On_Selection_Copy(Mode, Param, out Enabled); break;
			case MainAction.Selection_Paste: On_Selection_Paste(Mode, Param, out Enabled); break;
			case MainAction.Selection_Toggle: On_Selection_Toggle(Mode, Param, out Enabled); break;
			default: Enabled = false; break;
			}
		}

		#endregion

		/// <summary>
		/// Reads the ProgId the current user chose for http links, then that ProgId's open command,
		/// and returns the text inside the first pair of double quotes. For example, a command
		/// "C:\Apps\Viewer.exe" -url "%1" gives C:\Apps\Viewer.exe; an unquoted command gives an
		/// empty string. A missing key ends in an exception, which ViewPDF swallows.
		/// </summary>
		static string GetPathToDefaultBrowser() {
			using (RegistryKey userChoiceKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice", false)) {
				string progId = userChoiceKey.GetValue("ProgId").ToString();
				using (RegistryKey pathKey = Registry.ClassesRoot.OpenSubKey(progId + @"\shell\open\command", false)) {
					string path = (string)pathKey.GetValue(""); // The value of ""
					// The lookbehind and lookahead keep the quotes themselves out of the match,
					// and the lazy .*? stops at the first closing quote.
					Regex removePercentOneRegex = new Regex("(?<=\").*?(?=\")");
					Match match = removePercentOneRegex.Match(path);
					return match.Success ? match.Value : "";
				}
			}
		}
		/// <summary>
		/// Opens a document in the default browser. The path is wrapped in quotes so that spaces
		/// survive as one argument. Any failure is ignored and nothing is shown to the user.
		/// </summary>
		internal static void ViewPDF(string fullName)
		{
			try {
				Process.Start(GetPathToDefaultBrowser(), string.Format("\"{0}\"", fullName));
			}
			catch { }
		}

		#region method On_Help

		/// <summary>
		/// Only the customer update check depends on DbP_Cluster.Cus_Updates; every other help
		/// entry is always enabled.
		/// </summary>
		static void On_Help(MainActionMode Mode, MainAction Action, out bool Enabled)
		{
			if (Action == MainAction.Help_CheckForUpdates_Customers)
				Enabled = DbP_Cluster.Cus_Updates;
			else
				Enabled = true;

			if (Mode == MainActionMode.Action && Enabled)
			{
				switch (Action)
				{
				case MainAction.Help_Support_Web:
					// The support link is a localised string started through the shell; failures
					// are ignored.
					try { Process.Start(MyCult.GetStr(StrID.Support_URL)); }
					catch { }	// ignore
					break;
					
				case MainAction.Help_View_LicenseAgreement:
					// The licence file name depends on the current culture.
					ViewPDF(MyPath.Get(MyPath.Path_LicenseAgreement, MyCultureInfos.Current.FileNameLicenseAgreement).LocalPathAndFile);
					break;

				case MainAction.Help_View_KWD_Description:
				case MainAction.Help_View_Help:
				case MainAction.Help_View_ReleaseNotes:
					try {
						// Help and release notes resolve to culture-specific startup items, while
						// the KWD description is fixed. The file is only shown when its local copy
						// exists.
						StartupItemType Type = StartupItemType.Unknown;
						switch (Action)
						{
						case MainAction.Help_View_Help: Type = MyCultureInfos.Current.HelpStartupItemType; break;
						case MainAction.Help_View_KWD_Description: Type = StartupItemType.Helpkwd; break;
						case MainAction.Help_View_ReleaseNotes: Type = MyCultureInfos.Current.ReleaseNotesStartupItemType; break;
						}
						if (Type != StartupItemType.Unknown)
						{
							MyUpdateInfo UpdInfo = MyStartup.GetUpdInfo(Type);
							if (UpdInfo.UpdItemDest.Path.LocalFileExists())
								ViewPDF(UpdInfo.UpdItemDest.Path.LocalPathAndFile);
						}
					}
					catch {	}	// ignore
					break;

				case MainAction.Help_CheckForUpdates_Customers:		// call before intern case, because user intern can do everything
				case MainAction.Help_CheckForUpdates_Intern:
					try {
						EnvUser User;
						switch (Action)
						{
						case MainAction.Help_CheckForUpdates_Customers: User = EnvUser.Customers; break;
						case MainAction.Help_CheckForUpdates_Intern: User = MyEnvironment.p_Current.m_User; break;
						default: throw new Exception();
						}

						// Customers always check as EnvUser.Customers; the internal entry uses the
						// current environment user.
						MyDlg_Update.ShowDlg(Program.MainForm, User);

						// When the update dialog has scheduled a setup, the project is closed and
						// the program exited through the normal handlers, so a temp project is
						// still offered for saving.
						if (MyUpdate.StartSetup) {
							bool Ret;
							On_ProjectClose(MainActionMode.Action, out Ret);
							On_ProgramExit(MainActionMode.Action, out Ret);
						}

					}
					catch { }	// ignore
					break;

				case MainAction.Help_Beat1:
				// The two beat entries are enabled but do nothing.
				case MainAction.Help_Beat2: break;

				case MainAction.Help_ProgVers_Chg: {
					// Flips between the two program variants on each call.
					if (MyDefines.m_ProgVariant == ProgVariant.KeyMag)
						MyDefines.m_ProgVariant = ProgVariant.KeyNav;
					else
						MyDefines.m_ProgVariant = ProgVariant.KeyMag;
				} break;

				}
			}
		}

		#endregion

		// hint: a result (empty container) will be always returned
		private static MyList<MyGridRowBase> _Obj2List(object[] Param)
		{
			// Collects the rows a command works on, first match wins: a grid (every row in
			// consolidate mode, otherwise the selected rows), then a single record, then a
			// ready-made row list. If none of these is passed, or Param is null, an empty list is
			// returned.
			if (Param != null) {
				MyGrid Grid = Param.FindParam<MyGrid>();
				if (Grid != null) {
					if (Grid.GetSwapMode() == GridSwapMode.Consolidate)
						return Grid.GetAll();
					else return Grid.GetSelected();
				}

				// hint: record must be of type MyGridRowBase, otherwise passing the record in MyList<MyGridRowBase> cast fails
				MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec = Param.FindParam<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>();
				if (Rec != null) {
					return new MyList<MyGridRowBase>(Rec);
				}

				// hint: MyList<T> _must_ be of type MyGridRowBase, otherwise the cast fails
				MyList<MyGridRowBase> RowList = Param.FindParam<MyList<MyGridRowBase>>();
				if (RowList != null) {
					return RowList;
				}
			}

			return new MyList<MyGridRowBase>();
		}

		/// <summary>
		/// Needs a module and at least one row; the consolidation container is optional and is
		/// passed to the print dialog as given.
		/// </summary>
		static void On_Print(MainActionMode Mode, object[] Param, out bool Enabled)
		{
			MyTblMain_Module Module = Param.FindParam<MyTblMain_Module>();

			MyCont_Cons ContCons = Param.FindParam<MyCont_Cons>();

			using(MyList<MyGridRowBase> Rows = _Obj2List(Param)) {
				Enabled = Module != null && Rows.Count > 0;

				if (Mode == MainActionMode.Action && Enabled)
					MyDlg_Print.ShowDlg(new MyDlgData_Print(Module, Rows, ContCons));
			}
		}

		/// <summary>
		/// Parent entries need only an open project. Module-specific pages also need a module, and
		/// the active consolidation page additionally needs the module to allow that list type. One
		/// dialog serves every page, and the action tells it which one to show.
		/// </summary>
		static void On_Sett_Proj_User(MainActionMode Mode, MainAction Action, object[] Param, out bool Enabled)
		{
			DocuClassType DocuClass = Param.FindParam<DocuClassType>();
			MyCult MyCul = Param.FindParam<MyCult>();

			MyTblMain_Module Module = Param.FindParam<MyTblMain_Module>();

			switch (Action)
			{
			case MainAction.Sett_Proj_User: case MainAction.Sett_Proj_User_Privileges: case MainAction.Sett_Proj_User_AssignementOfKeys: case MainAction.Sett_Proj_User_ModuleParent: case MainAction.Sett_Proj_User_MainParent: case MainAction.Sett_Proj_User_GridParent: case MainAction.Sett_Proj_User_MatrixParent:
				Enabled = true; break;

			case MainAction.Sett_Proj_User_Module: case MainAction.Sett_Proj_User_Sort_Active: case MainAction.Sett_Proj_User_Sort_FavoriteSubMenu: case MainAction.Sett_Proj_User_Sort_Favorite: case MainAction.Sett_Proj_User_Main: case MainAction.Sett_Proj_User_Grid: case MainAction.Sett_Proj_User_KeyLink: case MainAction.Sett_Proj_User_MatrixSubMenu: case MainAction.Sett_Proj_User_Matrix:
				Enabled = (Module != null); break;

			case MainAction.Sett_Proj_User_Consolidate_Active: Enabled = (Module != null && Module.IsListTypePossible(MyListType.ConsolidateActive)); break;

			default: Enabled = false; return;
			}

			// Every branch above still requires an open project, so in Enable mode no project
			// means disabled.
			Enabled = Enabled && DbM_Cluster.M.m_IsOpen;

			if (Mode == MainActionMode.Action && Enabled)
				MyDlg_ProjSettUser.ShowDlg(Action, DbM_Cluster.M.p_Rec_User, Module, MyCul, DocuClass);
		}

		/// <summary>
		/// Parent entries are enabled with an open project; Docu needs a DocuClassType other than
		/// 0, and the field and status descriptions need a culture.
		/// </summary>
		static void On_Sett_Proj_AllUser(MainActionMode Mode, MainAction Action, object[] Param, out bool Enabled)
		{
			DocuClassType DocuClass = Param.FindParam<DocuClassType>();
			MyCult MyCul = Param.FindParam<MyCult>();

			switch (Action)
			{
			case MainAction.Sett_Proj_UserAll_DocuParent:
			case MainAction.Sett_Proj_UserAll_DescParent:
			case MainAction.Sett_Proj_UserAll_FldDescParent:
			case MainAction.Sett_Proj_UserAll_StatusDescParent:
			case MainAction.Sett_Proj_UserAll_AddressParent:
			case MainAction.Sett_Proj_UserAll_Settings:
				Enabled = true; break;
			case MainAction.Sett_Proj_UserAll_Docu:
				Enabled = (DocuClass != 0); break;
			case MainAction.Sett_Proj_UserAll_FldDesc: case MainAction.Sett_Proj_UserAll_StatusDesc:
				Enabled = (MyCul != null); break;
			default: Enabled = false; return;
			}

			Enabled = Enabled && DbM_Cluster.M.m_IsOpen;

			if (Mode == MainActionMode.Action && Enabled) {
				// Project addresses use the address dialog in project mode (false), unlike the
				// program-level call in On_Sett_Prog, and they are checked against the user's
				// privilege first.
				if (Action == MainAction.Sett_Proj_UserAll_AddressParent) {
					if (MyPrivilege.p_CanChg_AllUser_Address)
						MyDlg_SettAddress.ShowDlg(Program.MainForm, false);
					else MyDlg_MsgBoxTiny.ShowDlg_Info(Program.MainForm, StrID.Info, MyPrivilege.Msg);
				}
				else MyDlg_ProjSettAllUser.ShowDlg(Action, Param);
			}
		}

		/// <summary>
		/// Navigates to the first collected row only; the row is passed with an "as" cast, so it
		/// arrives as null if it is not a record.
		/// </summary>
		static void On_Goto(MainActionMode Mode, object[] Param, out bool Enabled)
		{
			MyTblMain_Module Module = Param.FindParam<MyTblMain_Module>();
			using (MyList<MyGridRowBase> Rows = _Obj2List(Param)) {
				Enabled = (Module != null && Rows.Count > 0);

				if (Mode == MainActionMode.Action && Enabled)
					MyTblMain.Goto(Module, Rows[0] as MyDbMaster<TblID_Main, FldID_Main>.MyRecB);
			}
		}

		/// <summary>
		/// Exports the rows that _Obj2List collects, so in consolidate mode that means every row,
		/// not just the selection.
		/// </summary>
		static void On_Export(MainActionMode Mode, object[] Param, out bool Enabled)
		{
			MyTblMain_Module Module = Param.FindParam<MyTblMain_Module>();
			using (MyList<MyGridRowBase> Rows = _Obj2List(Param)) {
				Enabled = (Module != null && Rows.Count > 0);

				if (Mode == MainActionMode.Action && Enabled)
					MyDlg_Export.ShowDlg(Program.MainForm, Rows, Module);
			}
		}

		static void On_Filter(MainActionMode Mode, object[] Param, out bool Enabled)
		{
			MyCtrlData_Struct Struct = Param.FindParam<MyCtrlData_Struct>();
			
			Enabled = (Struct != null);

			if (Mode == MainActionMode.Action && Enabled) {
				MyDlg_FilterKeyLink.ShowDlg(Program.MainForm, Struct);
			}
		}

		/// <summary>
		/// Needs exactly one selected row, and it must be an order; any other selection disables
		/// the command.
		/// </summary>
		static void On_OrderUndo(MainActionMode Mode, object[] Param, out bool Enabled)
		{
			MyGrid GridOrders = Param.FindParam<MyGrid>();
			MyRecMain_Order Order = (GridOrders != null && GridOrders.p_SelectedCount == 1) ? GridOrders.p_FirstSelected as MyRecMain_Order : null;

			Enabled = Order != null;
			if (Mode == MainActionMode.Action && Enabled)
				MyDlg_Order_Undo.ShowDlg(Program.MainForm, GridOrders, Order);
		}

		/// <summary>
		/// Custom sorting is available for key and cylinder modules, and for suiting modules only
		/// when a lock system is passed, since suiting rows belong to one lock system.
		/// </summary>
		static void On_UserDefSort(MainActionMode Mode, object[] Param, out bool Enabled)
		{
			MyTblMain_Module Module = Param.FindParam<MyTblMain_Module>();
			MyGrid GridItems = Param.FindParam<MyGrid>();
			MyRecMain_LockSys LockSys = Param.FindParam<MyRecMain_LockSys>();

			Enabled = (Module != null && GridItems != null && GridItems.p_Count > 0) && ((Module.p_TblID_Write == TblID_Main.Suiting && LockSys != null) || Module.p_TblID_Write == TblID_Main.Key || Module.p_TblID_Write == TblID_Main.Cyl);

			if (Mode == MainActionMode.Action && Enabled)
				MyDlg_UserDefSort.ShowDlg(Program.MainForm, GridItems, Module, LockSys);
		}

		#region method On_Replace

		/// <summary>
		/// Opens the replace dialog for the selected rows. Only when the command comes from the
		/// context menu is a field preselected, from the cell or column title that was under the
		/// cursor when the menu opened.
		/// </summary>
		static void On_Replace(MainActionMode Mode, MainActionFlag Flags, object[] Param, out bool Enabled)
		{
			MyTblMain_Module Module = Param.FindParam<MyTblMain_Module>();
			MyGrid Grid = Param.FindParam<MyGrid>();

			Enabled = (Module != null && Grid != null && Grid.p_SelectedCount > 0);

			if (Mode == MainActionMode.Action && Enabled) {

				MyFldMain FldMain = null;
				if ((Flags & MainActionFlag.FromContextMenu) == MainActionFlag.FromContextMenu)
				{
					// Tbl= Cyl. Fld= CylSuiting_Unique_VirtDisp. Click on Side A or Side B. Sorting doesnt matter.
					// Tbl= Key. Fld= KeySuiting_Unique_VirtDisp. Click on Side A or Side B. Sorting doesnt matter.
					Point pCur = MyUserControl.p_ContextMenuCursorPosWhenOpened;
					// The cursor position saved when the context menu opened is used, not the
					// current one, because the mouse has moved to the menu item since.
					MyGrid.MyMouseHit Hit = Grid.GetMouseHit_FromScreenPos(pCur);
					if (Hit != null)
					{
						Rectangle rcCell = Hit.p_CellRect;
						if (Hit.p_Col != null) {
							FldMain = Hit.p_Col.p_Data as MyFldMain;
							if (FldMain != null)
							{
								bool isHit = false;
								// The unique-suiting display columns are swapped for the combined
								// suiting field, so that the split into side A and side B below
								// can apply.
								TblID_Main MyRecMainTbl = Module.p_TblID;
								if (MyRecMainTbl == TblID_Main.Cyl) {
									if (FldMain.p_FldID == FldID_Main.CylSuiting_Unique_VirtDisp)
										FldMain = MyRecMain_Cyl.Fld_Suiting_VirtDisp;
								}
								else if (MyRecMainTbl == TblID_Main.Key)
								{
									if (FldMain.p_FldID == FldID_Main.KeySuiting_Unique_VirtDisp)
										FldMain = MyRecMain_Key.Fld_Suiting_VirtDisp;
								}

								switch (Hit.p_MouseHit)
								{
								// A column title counts as two-sided only when the field has both
								// side fields; a data cell counts as two-sided when its row
								// reports it as dual.
								case MouseHit.OnCol_Title: isHit = FldMain.p_Fld_SideA != null && FldMain.p_Fld_SideB != null; break;
								case MouseHit.OnRec_Cell: isHit = Hit.p_Row != null && Hit.p_Row.GetCellInfo(Hit.p_Col).p_Dual; break;		// hint: GetCellInfo works with empty strings just fine. No need to check for empty string.
								default: break;
								}

								if (isHit) {
									// The left half of the cell picks side A, anything else picks
									// side B. For example, with Left 100 and Width 80, X from 100
									// to 139 gives side A and X of 140 or more gives side B.
									if (Hit.p_HitPoint.X >= Hit.p_CellRect.Left && Hit.p_HitPoint.X < Hit.p_CellRect.Left + Hit.p_CellRect.Width / 2)
										FldMain = FldMain.p_Fld_SideA as MyFldMain;
									else FldMain = FldMain.p_Fld_SideB as MyFldMain;
								}
							}
						}
					}
				}

				MyDlg_ReplaceNew.ShowDlg(Program.MainForm, Module, Grid, FldMain);
			}
		}

		#endregion

		#region method On_Find
		static void On_Find(MainActionMode Mode, MainActionFlag Flags, object[] Param, out bool Enabled)
		{
			MyTblMain_Module Module = Param.FindParam<MyTblMain_Module>();
			MyGrid Grid = Param.FindParam<MyGrid>();

			// Depends on the grid's row count, not its selection, so the dialog can be opened with
			// nothing selected.
			Enabled = (Module != null && Grid != null && Grid.p_Data.p_Rows.Count > 0);

			if (Mode == MainActionMode.Action && Enabled) {

				// show dialog
				MyDlg_Find.ShowDlg(Program.MainForm, Module, Grid);
			}
		}
		#endregion

		#region method On_LockSysChg
		/// <summary>
		/// Needs exactly one selected lock system row. Only when the dialog returns a record is the
		/// row saved and the grid refreshed.
		/// </summary>
		static void On_LockSysChg(MainActionMode Mode, object[] Param, out bool Enabled)
		{
			MyGrid Grid = Param.FindParam<MyGrid>();
			MyRecMain_LockSys Rec = (Grid != null && Grid.p_SelectedCount == 1) ? Grid.p_FirstSelected as MyRecMain_LockSys : null;
			Enabled = Rec != null;

			if (Mode == MainActionMode.Action && Enabled) {
				if (MyDlg_LockSysNewOrChg.ShowDlg(Program.MainForm, Rec) != null)
				{
					Rec.UpdateRec();
					Grid.OnSelChanged();
					Grid.Refresh();
				}
			}
		}
		#endregion

		#region method On_StatusChg
		/// <summary>
		/// Availability only needs a selection; in Action mode only order, cylinder and key modules
		/// open the status dialog, and other tables fall to the debug message.
		/// </summary>
		static void On_StatusChg(MainActionMode Mode, object[] Param, out bool Enabled)
		{
			MyTblMain_Module Module = Param.FindParam<MyTblMain_Module>();
			MyGrid Grid = Param.FindParam<MyGrid>();

			Enabled = (Module != null && Grid != null && Grid.p_SelectedCount > 0);

			if (Mode == MainActionMode.Action && Enabled) {

				switch (Module.p_TblID)
				{
				case TblID_Main.Order: case TblID_Main.Cyl: case TblID_Main.Key: MyDlg_ChgState.ShowDlg_Chg(Grid, Module); break;
				default: MyEnvironment.ShowDebugMsgBox("not implemented"); break;
				}
			}
		}
		#endregion

		#region method On_Article
		static void On_Article(MainActionMode Mode, object[] Param, out bool Enabled)
		{
			MyGrid Grid = Param.FindParam<MyGrid>();

			Enabled = (Grid != null && Grid.p_SelectedCount > 0);

			if (Mode == MainActionMode.Action && Enabled) {
				MyDlg_Article.ShowDlg(Program.MainForm, Grid);
			}
		}
		#endregion

		#region method On_Consolidate
		/// <summary>
		/// Every variant needs a module that allows consolidation and a grid. The submenu and the
		/// All variants need rows, the Selected variants need a selection, and the apply variants
		/// also need a consolidation container. Restore hands the grid its consolidate command.
		/// </summary>
		static void On_Consolidate(MainActionMode Mode, MainAction Action, object[] Param, out bool Enabled)
		{
			MyTblMain_Module Module = Param.FindParam<MyTblMain_Module>();
			MyGrid Grid = Param.FindParam<MyGrid>();
			MyCont_Cons ContCons = Param.FindParam<MyCont_Cons>();

			switch (Action) {
			case MainAction.Sett_Proj_User_Consolidate_SubMenu: Enabled = (Module != null && Module.p_CanConsolidate && Grid != null && Grid.p_Count > 0); break;
			case MainAction.Sett_Proj_User_Consolidate_Active_Selected: case MainAction.Sett_Proj_User_Consolidate_Favorite_Selected: Enabled = (Module != null && Module.p_CanConsolidate && Grid != null && Grid.p_SelectedCount > 0 && ContCons != null); break;
			case MainAction.Sett_Proj_User_Consolidate_Active_All: case MainAction.Sett_Proj_User_Consolidate_Favorite_All: Enabled = (Module != null && Module.p_CanConsolidate && Grid != null && Grid.p_Count > 0 && ContCons != null); break;
			case MainAction.Sett_Proj_User_Consolidate_Restore: Enabled = (Module != null && Module.p_CanConsolidate && Grid != null); break;
			default: Enabled = false; break;
			}

			if (Mode == MainActionMode.Action && Enabled) {
				switch (Action) {
				case MainAction.Sett_Proj_User_Consolidate_Active_All: case MainAction.Sett_Proj_User_Consolidate_Active_Selected: case MainAction.Sett_Proj_User_Consolidate_Favorite_All: case MainAction.Sett_Proj_User_Consolidate_Favorite_Selected:
					using(Program.MainForm.NewWait(250, MyCult.GetStr_Dots(StrID.Consolidate))) {
						// The Active variants first store a copy of the container as the module's
						// active consolidation and save the user record; the Favorite variants
						// consolidate without changing what is stored.
						if (Action == MainAction.Sett_Proj_User_Consolidate_Active_All || Action == MainAction.Sett_Proj_User_Consolidate_Active_Selected) {
							Module.p_Module.p_Cons_Active = MyCont_Cons.New(ContCons);
							DbM_Cluster.M.p_Rec_User.UpdateRec();
						}

						using (MyConsolidate Cons = new MyConsolidate(Module, ContCons)) {
							bool HandleAll;
							switch (Action) {
							case MainAction.Sett_Proj_User_Consolidate_Active_Selected: case MainAction.Sett_Proj_User_Consolidate_Favorite_Selected: HandleAll = false; break;
							case MainAction.Sett_Proj_User_Consolidate_Active_All: case MainAction.Sett_Proj_User_Consolidate_Favorite_All: HandleAll = true; break;
							default: throw new Exception();
							}
							// All uses every grid row, Selected only the selection; the result of
							// MyConsolidate.Create is handed back to the grid together with the
							// container.
							using (MyList<MyGridRowBase> Rows = HandleAll ? Grid.GetAll() : Grid.GetSelected())
								Grid.OnConsolidate(Cons.Create(Rows), ContCons);
						}
					}
					break;

				case MainAction.Sett_Proj_User_Consolidate_Restore: Grid.OnDoCmd(GridCmd.Consolidate); break;
				}
			}
		}
		#endregion

		/// <summary>
		/// Both entries require an open project, a user record, a module and at least one favourite
		/// sort. The submenu entry only opens; choosing a favourite stores a copy of it as the
		/// active sort, saves the user record and fires a Sort event.
		/// </summary>
		static void On_Sort(MainActionMode Mode, MainAction Action, object[] Param, out bool Enabled)
		{
			MyTblMain_Module Module = Param.FindParam<MyTblMain_Module>();
			MyCont_Sort ContSort = Param.FindParam<MyCont_Sort>();

			switch (Action) {
			case MainAction.Sett_Proj_User_Sort_FavoriteSubMenu: Enabled = (DbM_Cluster.M.p_Rec_User != null && Module != null && DbM_Cluster.M.m_IsOpen && Module.p_Module.p_List_Sort_Favorite.Count > 0); break;
			case MainAction.Sett_Proj_User_Sort_Favorite: Enabled = (DbM_Cluster.M.p_Rec_User != null && Module != null && DbM_Cluster.M.m_IsOpen && Module.p_Module.p_List_Sort_Favorite.Count > 0 && ContSort != null); break;
			default: Enabled = false; break;
			}

			if (Mode == MainActionMode.Action && Enabled && Action == MainAction.Sett_Proj_User_Sort_Favorite) {
				using (Program.MainForm.NewWait(250, MyCult.GetStr_Dots(StrID.Sorting))) {
					Module.p_Module.p_Sort_Active = MyCont_Sort.New(ContSort);
					DbM_Cluster.M.p_Rec_User.UpdateRec();
					MyEvent.FireProgEventCtrl(null, CtrlFlag.Sort);
				}
			}
		}

		/// <summary>
		/// Address editing applies only to order modules, with one selected order and the address
		/// field passed.
		/// </summary>
		static void On_OrderAddr(MainActionMode Mode, object[] Param, out bool Enabled)
		{
			MyTblMain_Module Module = Param.FindParam<MyTblMain_Module>();
			MyGrid Grid = Param.FindParam<MyGrid>();
			MyFldMain FldMain = Param.FindParam<MyFldMain>();

			Enabled = (Module != null && Module.p_TblID == TblID_Main.Order && FldMain != null && Grid != null && Grid.p_SelectedCount == 1);

			if (Mode == MainActionMode.Action && Enabled) {
				MyDlg_OrderAddress.ShowDlg(Program.MainForm, Grid, FldMain);
			}
		}

		/// <summary>
		/// Available only in key modules with exactly one selected key.
		/// </summary>
		static void On_Epos(MainActionMode Mode, object[] Param, out bool Enabled)
		{
			MyTblMain_Module Module = Param.FindParam<MyTblMain_Module>();
			MyGrid Grid = Param.FindParam<MyGrid>();

			Enabled = (Module != null && Module.p_TblID == TblID_Main.Key && Grid != null && Grid.p_SelectedCount == 1);

			if (Mode == MainActionMode.Action && Enabled) {
				MyDlg_Epos.ShowDlg(Grid);
			}
		}

		#region method On_SelectRec_...
		/// <summary>
		/// Needs a field, one selected row and a string in Param; an empty string is allowed, null
		/// is not. The current row must implement IMyRecMain_KeyOrCyl; otherwise the cast throws
		/// and BigHandler shows the message. The row's lock system must exist too.
		/// </summary>
		static void On_SelectRec_Suiting(MainActionMode Mode, MainAction Action, object[] Param, out bool Enabled)
		{
			MyGrid Grid = Param.FindParam<MyGrid>();
			MyFldMain FldMain = Param.FindParam<MyFldMain>();
			string SGtoUse = Param.FindParam<string>();

			MyRecMain_LockSys RecMain_LockSys = null;
			MyDbMaster<TblID_Main, FldID_Main>.MyRecB RecMain = null;
			if (FldMain != null && Grid != null && Grid.p_SelectedCount == 1 && SGtoUse != null) {
				RecMain = Grid.p_CurrentRow as MyDbMaster<TblID_Main, FldID_Main>.MyRecB;
				if (RecMain != null)
					RecMain_LockSys = ((IMyRecMain_KeyOrCyl)RecMain).GetForeignRec_LockSys();
				Enabled = (RecMain != null && RecMain_LockSys != null);
			}
			else Enabled = false;

			if (Mode == MainActionMode.Action && Enabled) {

				// Protected records get the protect message instead of the dialog.
				if (FldMain.IsReadOnly_Protect(RecMain)) {
					MyDlg_MsgBox.ShowDlg_Protect(Program.MainForm);
					return;
				}

				// do not change switch()-conformations while the structure plan type is selected.
				StuPlanningType PlanningType = RecMain_LockSys.p_PlanningType;
				if (PlanningType == StuPlanningType.MainKey || PlanningType == StuPlanningType.Cylinder) {
					MyDlg_MsgBox.ShowDlg_Warning(Program.MainForm, StrID.InfoCtrl_NoConChgForStu);
					return;
				}
				MyDlg_SelectRec.ShowDlg(Program.MainForm, Grid, FldMain, RecMain_LockSys, SGtoUse);
			}
		}

		/// <summary>
		/// Reassigns the current row to another lock system. The foreign-key field is looked up
		/// from the row's table, protection is checked, and the chosen ID is written back.
		/// </summary>
		static void On_SelectRec_LockSys(MainActionMode Mode, MainAction Action, object[] Param, out bool Enabled)
		{
			MyGrid Grid = Param.FindParam<MyGrid>();
			MyDbMaster<TblID_Main, FldID_Main>.MyRecB RecMain = (Grid == null) ? null : Grid.p_CurrentRow as MyDbMaster<TblID_Main, FldID_Main>.MyRecB;
			Enabled = (Grid != null && Grid.p_SelectedCount == 1 && RecMain != null);

			bool HandleClick = Mode == MainActionMode.Action && Enabled;
			if (HandleClick) {
				MyFldMain FldMain = (MyFldMain)RecMain.p_Tbl.GetForeignFld(MyTblMain.p_LockSys);
				if (FldMain.IsReadOnly_Protect(RecMain)) {
					MyDlg_MsgBox.ShowDlg_Protect(Program.MainForm);
					return;
				}

				MyRecMain_LockSys RecMainLockSys = MyDlg_SelectLockSys.ShowDlg(Program.MainForm, RecMain.GetForeignRec(FldMain) as MyRecMain_LockSys, true);
				if (RecMainLockSys == null)
					return;

				// Only a lock system actually chosen in the dialog is written; closing the dialog
				// without one leaves the row as it was.
				RecMain.SetValue(FldMain, RecMainLockSys.p_ID);

				switch (RecMain.p_Tbl.p_TblID) {
				case TblID_Main.Cyl: case TblID_Main.Key:
					// A suiting that belongs to a different lock system cannot stay linked. For
					// example, a key moved to lock system 7 whose side A suiting belongs to lock
					// system 5 gets its side A suiting ID set to 0; a missing suiting is also
					// reset to 0.
					IMyRecMain_KeyOrCyl RecKeyOrCyl = (IMyRecMain_KeyOrCyl)RecMain;
					RecFlag[] ab = { RecFlag.SideA, RecFlag.SideB };
					foreach (RecFlag r in ab) {
						MyRecMain_Suiting suit = RecKeyOrCyl.GetForeignRec_Suiting(r);
						if (suit == null || suit.p_LockSysID != RecMainLockSys.p_ID) RecKeyOrCyl.SetSuitingID(r, 0);
					}
					break;
				}

				// The record is saved before the grid is told the selection changed, so the
				// refresh shows the stored values.
				RecMain.UpdateRec();
				Grid.OnSelChanged();
				Grid.Refresh();
			}
		}
		#endregion

		#region method On_Rec...

		/// <summary>
		/// Creates one record for the module shown in the grid and inserts it into the database and
		/// the grid. A delegate passed in Param can override both the enable check and the
		/// creation; it must return a bool in Enable mode and a record in Action mode. Privilege,
		/// the lock system requirement for keys and cylinders, and the record limit are checked in
		/// that order before anything is created.
		/// </summary>
		static void On_RecNew(MainActionMode Mode, MainActionFlag flag, object[] Param, out bool Enabled)
		{
			MyTblMain_Module Module = Param.FindParam<MyTblMain_Module>();
			MyGrid Grid = Param.FindParam<MyGrid>();
			OnAction_Delegate OnNewDelegate = Param.FindParam<OnAction_Delegate>();

			Enabled = (Module != null && Grid != null && !Module.p_IsJour);	// jour tables are append only (no new/del of rows)
			if (Enabled && OnNewDelegate != null)
			{
				object ObjPtGT = OnNewDelegate(MainActionMode.Enable, MainAction.RecNew);
				// A delegate answer that is not a bool disables the command.
				Enabled = ObjPtGT is bool ? (bool)ObjPtGT : false;
			}

			if (Mode == MainActionMode.Action && Enabled) {
				if (!MyPrivilege.CanEditRec(Module)) {
					MyPrivilege.ShowMsg();
					return;
				}

				if (Module.p_IsKeyOrCyl && !MyLockSys_Cache.HasLockSys) {		// key or cyl and no lock sys
					// hint: only for new. Do not deteriorate importing. Do not deteriorate assignments
					if (MyDlg_MsgBox.ShowDlg_Question(Program.MainForm, MyCult.GetStr(StrID.No_LockSys_Msg1), MyCult.GetStr(StrID.No_LockSys_Msg2), MessageBoxOpt.BtnInfo_YES_no) == DialogResult.Yes)
						MyTblMain.Goto(MyTblMain.p_LockSys, null);
					return;
				}

				// The limit is checked for one record; a false result stops creation here.
				if (MyLimit.CanAddRec(Module, 1, true)) {

					MyDbMaster<TblID_Main, FldID_Main>.MyRecB NewRec = null;
					if (OnNewDelegate == null) {
						switch (Module.p_TblID_Write) {
						case TblID_Main.Suiting: {
							// Suiting rows belong to the current lock system; with none selected
							// nothing is created and nothing is inserted.
							if (MyTblMain.p_LockSys.p_CurrRecID == 0) break;
							MyRecMain_Suiting RecSuitingCurrent = Grid.GetFirstSelectedAs<MyRecMain_Suiting>();
							string SortL, SortH;
							// With no suiting selected, both sort keys are placed at the end of
							// the current lock system's key and cylinder suiting lists.
							if (RecSuitingCurrent == null) {
								SortL = MyTblMain.p_KeySuiting.EnsureSortKey_Last(MyTblMain.p_LockSys.p_CurrRecID);
								SortH = MyTblMain.p_CylSuiting.EnsureSortKey_Last(MyTblMain.p_LockSys.p_CurrRecID);
							}
							else {
								switch (Module.p_TblID) {
								case TblID_Main.CylSuiting:
									// add cyl, one row ..
									// before: L_pos | cyl[pos] | _new_ | [pos+1+] | H_last
									// after:  L_pos | cyl[pos] | _new_        | H_last
									SortL = MyTblMain.p_KeySuiting.EnsureSortKey_Last(MyTblMain.p_LockSys.p_CurrRecID);
									SortH = Module.EnsureSortKey_Between(RecSuitingCurrent, MyLockSys_Cache.FindNextRec_UserDefSort(Module, RecSuitingCurrent), RecSuitingCurrent.p_LockSysID);
									break;
								case TblID_Main.KeySuiting:
									// add key, one row ..
									// before: L_last_of_p | key[pos] | _new_ | [pos+1+] | H_last
									// after:  L_last_of_p | key[pos] | _new_|           | H_last | (where _new_ is L)
									SortL = Module.EnsureSortKey_Between(RecSuitingCurrent, MyLockSys_Cache.FindNextRec_UserDefSort(Module, RecSuitingCurrent), RecSuitingCurrent.p_LockSysID);
									SortH = MyTblMain.p_CylSuiting.EnsureSortKey_Last(MyTblMain.p_LockSys.p_CurrRecID);
									break;
								default: throw new Exception();
								}
							}

							// The suiting type is determined by whether the module's main field
							// list contains the Suiting_Type field.
							NewRec = DbM_Cluster.M.NewRec_Suiting(MyTblMain.p_LockSys.p_CurrRecID, MyRecMain_Suiting.EnsureSuitingType(
								Module, Module.p_Module.p_List_Main.Exists(f => f.p_MappedFld.p_FldID == FldID_Main.Suiting_Type)), SortL, SortH);
						} break;

						case TblID_Main.Cyl: case TblID_Main.Key:
							// The lock system for a new key or cylinder comes from the current
							// lock system, else from the selected row, else from a dialog;
							// cancelling the dialog creates nothing.
							MyRecMain_LockSys RecLockSys = MyTblMain.p_LockSys.LoadRec_Current() as MyRecMain_LockSys;
							IMyRecMain_KeyOrCyl RecCurrentKeyOrCyl = Grid.p_FirstSelected as IMyRecMain_KeyOrCyl;

							if (RecLockSys == null) {
								if (RecCurrentKeyOrCyl != null) RecLockSys = RecCurrentKeyOrCyl.GetForeignRec_LockSys();
								if (RecLockSys == null) RecLockSys = MyDlg_SelectLockSys.ShowDlg(Program.MainForm, null, false);
							}
							if (RecLockSys == null) break;

							MyTblMain.p_LockSys.p_Module.p_CurrRecID = RecLockSys.p_ID;

							string Sort;
							// With nothing selected the new record goes at the end of the custom
							// sort order; otherwise it goes between the selected record and the
							// next one.
							if (RecCurrentKeyOrCyl == null) {
								// add cyl or key at the end of the list
								Sort = Module.EnsureSortKey_Last(MyTblMain.p_LockSys.p_CurrRecID);
							}
							else {
								// add cyl or key behind the currently selected one (user defined sort)
								MyDbMaster<TblID_Main, FldID_Main>.MyRecB RecCurrent = (MyDbMaster<TblID_Main, FldID_Main>.MyRecB)RecCurrentKeyOrCyl;
								Sort = Module.EnsureSortKey_Between(RecCurrent, MyLockSys_Cache.FindNextRec_UserDefSort(Module, RecCurrent), RecLockSys.p_ID);
							}

							// The InitKeyCylRecentValues flag is passed on to the key and cylinder
							// factories.
							bool flagInitKeyCylCord0 = ((flag & MainActionFlag.InitKeyCylRecentValues) == MainActionFlag.InitKeyCylRecentValues);
							switch(Module.p_TblID_Write) {
							case TblID_Main.Cyl: NewRec = DbM_Cluster.M.NewRec_Cyl(RecLockSys.p_ID, flagInitKeyCylCord0, Sort); break;
							case TblID_Main.Key: NewRec = DbM_Cluster.M.NewRec_Key(RecLockSys.p_ID, flagInitKeyCylCord0, Sort); break;
							} break;

						case TblID_Main.Person: case TblID_Main.Build:
							NewRec = DbM_Cluster.M.NewRec(Module);
							break;

						case TblID_Main.LockSys:
							NewRec = MyDlg_LockSysNewOrChg.ShowDlg(Program.MainForm, null);
							break;

						case TblID_Main.Order:
							NewRec = DbM_Cluster.M.NewRec(Module);
							if (NewRec != null) {
								MyRecMain_LockSys RecOrderLockSys = Param.FindParam<MyRecMain_LockSys>();
								MyRecMain_Order RecOrder = (MyRecMain_Order)NewRec;
								// A new order is dated today at midnight and linked to the lock
								// system passed in Param, or to 0 when none is passed.
								RecOrder.p_Date = DateTime.Now.Date;
								if (RecOrderLockSys == null) RecOrder.p_LockSysID = 0;
								else RecOrder.p_LockSysID = RecOrderLockSys.p_ID;
							}
							break;

						default: MyEnvironment.ShowDebugMsgBox(); throw new Exception();
						}
					}
					else {
						NewRec = OnNewDelegate(MainActionMode.Action, MainAction.RecNew) as MyDbMaster<TblID_Main, FldID_Main>.MyRecB;
					}

					// A null record, from a cancelled dialog or an early break above, inserts
					// nothing.
					if (NewRec != null) {
						NewRec.InsertRec();
						Grid.NewRow(NewRec);
					}
				}
			}
		}

		static void On_RecDel(MainActionMode Mode, object[] Param, out bool Enabled)
		{
			MyTblMain_Module Module = Param.FindParam<MyTblMain_Module>();
			MyGrid Grid = Param.FindParam<MyGrid>();
			MyDlgData_Delete DlgData = Param.FindParam<MyDlgData_Delete>();

			// force using DataDlg, if DataDlg is present.
			// Module and Grid will still be used, when HandleClick is true.
			if (DlgData == null) Enabled = (Module != null && Grid != null && Grid.p_SelectedCount > 0);
			else Enabled = DlgData.p_Tbl != null && DlgData.m_List_Delete.Count > 0;

			if (Mode == MainActionMode.Action && Enabled) {
				if (DlgData == null) DlgData = new MyDlgData_Delete(Module, Grid);
				MyDlg_Delete.ShowDlg(Program.MainForm, DlgData);
			}
		}

		/// <summary>
		/// Copying shares the journal rule of On_RecNew and also needs a selection; the copy itself
		/// happens in the dialog.
		/// </summary>
		static void On_RecCpy(MainActionMode Mode, object[] Param, out bool Enabled)
		{
			MyTblMain_Module Module = Param.FindParam<MyTblMain_Module>();
			MyGrid Grid = Param.FindParam<MyGrid>();

			Enabled = (Module != null && Grid != null && !Module.p_IsJour && Grid.p_SelectedCount > 0);	// jour tables are append only (no new/del of rows)

			if (Mode == MainActionMode.Action && Enabled) {
				MyDlg_Copy.ShowDlg(Program.MainForm, Module, Grid);
			}
		}
		#endregion

		#region On_RecSave
		/// <summary>
		/// This handler and the ones after it look up a MyTblMain, not a MyTblMain_Module. Saving
		/// needs exactly one selected row with changed control contents, and it is done by asking
		/// the first module mask control to read its data.
		/// </summary>
		static void On_RecSave(MainActionMode Mode, object[] Param, out bool Enabled)
		{
			MyTblMain Module = Param.FindParam<MyTblMain>();
			MyGrid Grid = Param.FindParam<MyGrid>();

			Enabled = (Module != null && Grid != null && Grid.p_Count > 0 && Grid.p_SelectedCount == 1 && Grid.p_CtrlContentsChanged);

			if (Mode == MainActionMode.Action && Enabled) {
				MyUserControl UserCtrl = (MyUserControl) Program.MainForm.p_LayoutHandler.GetUserCtrl_First<MyCtrl_ModuleMask>();
				if (UserCtrl != null)
					UserCtrl.OnReadCtrlData(ReadReason.Unknown);
			}
		}
		#endregion

		/// <summary>
		/// Moves to the next row; exactly one row must be selected.
		/// </summary>
		static void On_RecNext(MainActionMode Mode, object[] Param, out bool Enabled)
		{
			MyTblMain Module = Param.FindParam<MyTblMain>();
			MyGrid Grid = Param.FindParam<MyGrid>();

			Enabled = (Module != null && Grid != null && Grid.p_Count > 0 && Grid.p_SelectedCount == 1);

			if (Mode == MainActionMode.Action && Enabled)
				Grid.OnMoveNext();	
		}

		/// <summary>
		/// Same rule as On_RecNext, moving the other way.
		/// </summary>
		static void On_RecPrev(MainActionMode Mode, object[] Param, out bool Enabled)
		{
			MyTblMain Module = Param.FindParam<MyTblMain>();
			MyGrid Grid = Param.FindParam<MyGrid>();

			Enabled = (Module != null && Grid != null && Grid.p_Count > 0 && Grid.p_SelectedCount == 1);

			if (Mode == MainActionMode.Action && Enabled)
				Grid.OnMovePrev();
		}

		/// <summary>
		/// Builds a text table: a null row inserted at index 0 produces the header from the column
		/// titles, columns are joined by ";" and each row ends with a line break. Dual cells are
		/// written as "A | B" unless side B is blank. For example, two columns and one row give
		/// "C1;C2", then "v1;x | y".
		/// </summary>
		static void On_Grid_ClipBoard_Copy(MainActionMode Mode, object[] Param, out bool Enabled)
		{
			MyTblMain Module = Param.FindParam<MyTblMain>();
			MyGrid Grid = Param.FindParam<MyGrid>();

			Enabled = (Module != null && Grid != null && Grid.p_SelectedCount > 0);

			if (Mode == MainActionMode.Action && Enabled) {
				using (new MyWaitCursor(150)) {
					StringBuilder SB = new StringBuilder();

					MyList<MyGridRowBase> Selected = Grid.GetSelected();

					string colSep = ";";
					string sideSep = " | ";

					Selected.Insert(0, null);

					for (int r = 0; r < Selected.Count; r++) {
						MyGridRowBase Row = Selected[r];

						for (int c = 0; c < Grid.p_Data.p_Columns.Count; c++) {
							MyGridColumnBase Column = Grid.p_Data.p_Columns[c];
							bool isLast = (c == Grid.p_Data.p_Columns.Count - 1);

							if (Row == null) {
								SB.Append(Column.p_Text);
							}
							else {
								MyCellInfo cinfo = Row.GetCellInfo(Column);
								SB.Append(cinfo.m_Text1);
								if (cinfo.p_Dual && !string.IsNullOrWhiteSpace(cinfo.m_Text2)) {
									SB.Append(sideSep);
									SB.Append(cinfo.m_Text2);
								}
							}
							SB.Append(isLast ? Environment.NewLine : colSep);
						}
					}

					Clipboard.SetText(SB.ToString());
				}
			}
		}

		static void On_SelectAll(MainActionMode Mode, object[] Param, out bool Enabled)
		{
			MyTblMain Module = Param.FindParam<MyTblMain>();
			MyGrid Grid = Param.FindParam<MyGrid>();

			Enabled = (Module != null && Grid != null && Grid.p_Count > 0);

			if (Mode == MainActionMode.Action && Enabled) {
				Grid.Select_All();
			}
		}

		/// <summary>
		/// IDs of the last copied or toggled selection, and the table they came from; pasting is
		/// offered only in a grid of that same table.
		/// </summary>
		static MyHashSet<int> m_LastSelection = new MyHashSet<int>();
		static MyTblMain m_LastSelectionTbl = null;

		/// <summary>
		/// Called by _Close, so a stored selection never outlives its project.
		/// </summary>
		public static void CleanUp()
		{
			m_LastSelection.Clear();
			m_LastSelectionTbl = null;
		}

		/// <summary>
		/// Replaces the stored IDs with those of the selected rows; each row is cast to a record,
		/// so a row of any other type would throw.
		/// </summary>
		static void On_Selection_Copy(MainActionMode Mode, object[] Param, out bool Enabled)
		{
			MyTblMain Module = Param.FindParam<MyTblMain>();
			MyGrid Grid = Param.FindParam<MyGrid>();

			Enabled = (Module != null && Grid != null && Grid.p_SelectedCount > 0);

			if (Mode == MainActionMode.Action && Enabled) {
				using (new MyWaitCursor(100)) {
					m_LastSelection.Clear();

					using(MyList<MyGridRowBase> Rows = Grid.GetSelected())
					foreach (MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec in Rows)
						m_LastSelection.Add(Rec.p_ID);

					m_LastSelectionTbl = Module;
				}
			}
		}

		static void On_Selection_Paste(MainActionMode Mode, object[] Param, out bool Enabled)
		{
			MyTblMain Module = Param.FindParam<MyTblMain>();
			MyGrid Grid = Param.FindParam<MyGrid>();

			// The table is compared by reference, not by value, and there must be stored IDs to
			// restore.
			Enabled = (Module != null && ((object)Module == (object)m_LastSelectionTbl) && Grid != null && Grid.p_Count > 0 && m_LastSelection.Count > 0);

			if (Mode == MainActionMode.Action && Enabled) {
				using (MyList<MyGridRowBase> Rows = Grid.GetAll()) {
					using (MyList<MyGridRowBase> Selected = new MyList<MyGridRowBase>()) {
						using (new MyWaitCursor(100)) {

							// Selects every row whose ID is stored and remembers where the first
							// one is. For example, stored IDs {4, 9} and row IDs [1, 4, 7, 9] give
							// FirstIndex 1 and select rows 1 and 3. With no match, FirstIndex
							// stays 0 and the list is empty.
							int FirstIndex = 0;
							for (int i = 0; i < Rows.Count; i++) {
								if (m_LastSelection.Contains((Rows[i] as MyDbMaster<TblID_Main, FldID_Main>.MyRecB).p_ID)) {
									if (Selected.Count == 0)
										FirstIndex = i;
									Selected.Add(Rows[i]);
								}
							}
							Grid.SelectByRows(FirstIndex, Selected);
						}
					}
				}
			}
		}

		/// <summary>
		/// Inverts the selection of every row and stores the newly selected IDs as the copied
		/// selection, so a later paste restores the inverted set.
		/// </summary>
		static void On_Selection_Toggle(MainActionMode Mode, object[] Param, out bool Enabled)
		{
			MyTblMain Module = Param.FindParam<MyTblMain>();
			MyGrid Grid = Param.FindParam<MyGrid>();

			Enabled = (Module != null && Grid != null && Grid.p_Count > 0);

			if (Mode == MainActionMode.Action && Enabled) {
				using (new MyWaitCursor(100)) {
					m_LastSelection.Clear();

					foreach (MyGridRowBase Row in Grid.GetAll()) {
						if (Row.p_IsRowSelected)
							Row.RemRowSelect(Grid);
						else {
							MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec = Row as MyDbMaster<TblID_Main, FldID_Main>.MyRecB;
							Row.SetRowSelect(Grid);
							m_LastSelection.Add(Rec.p_ID);
						}
					}
					m_LastSelectionTbl = Module;
				}
			}
		}

		/// <summary>
		/// Starts adding or removing links between two grids. The first grid in Param holds the
		/// selected record, and the last grid is the add/remove target. The record named RecLeft is
		/// loaded from ModRight, the last module passed. Missing grids, modules or record disable
		/// the command.
		/// </summary>
		static void On_AddOrRem(MainActionMode Mode, MainAction Action, object[] Param, out bool Enabled)
		{
			LayoutID LayID = Param.FindParam<LayoutID>();

			MyGrid GridWithSelectedRecord = Param.FindParam<MyGrid>();				// hint: find left grid first, since multiple grids in layout possible
			MyGrid AddRemSwitch = Param.FindParamLast<MyGrid>();

			MyTblMain_Module ModLeft = Param.FindParam<MyTblMain_Module>();
			MyTblMain_Module ModRight = Param.FindParamLast<MyTblMain_Module>();

			MyDbMaster<TblID_Main, FldID_Main>.MyRecB RecLeft = (ModRight == null) ? null : ModRight.LoadRec_Current();

			if (GridWithSelectedRecord == null || AddRemSwitch == null || ModLeft == null || ModRight == null || RecLeft == null)
				Enabled = false;
			else {
				// In single-selection layouts, Add needs an empty target grid and exactly one
				// selected record, and Rem needs exactly one selected record; other layouts accept
				// any non-empty selection.
				if (MyLayout.HasSingleSelectionGrid(LayID)) {
					if (Action == MainAction.Add) Enabled = (AddRemSwitch.p_SelectedCount == 0 && GridWithSelectedRecord.p_SelectedCount == 1);
					else Enabled = GridWithSelectedRecord.p_SelectedCount == 1;
				}
				else Enabled = (GridWithSelectedRecord.p_SelectedCount > 0);
			}

			if (Enabled) {
				// These two suiting layouts work only when the loaded record is a suiting.
				if (LayID == LayoutID.LockSys_KeySuiting_CylSuiting || LayID == LayoutID.LockSys_CylSuiting_KeySuiting) {
					MyRecMain_Suiting RecSuiting = RecLeft as MyRecMain_Suiting;
					Enabled = (RecSuiting != null);
				}
			}

			if (Mode == MainActionMode.Action && Enabled) {

				switch (LayID)
				{
				case LayoutID.LockSys_Key_Order: case LayoutID.LockSys_Cyl_Order: case LayoutID.LockSys_Order_Key: case LayoutID.LockSys_Order_Cyl: case LayoutID.Key_Order: case LayoutID.Cyl_Order: case LayoutID.Order_Key: case LayoutID.Order_Cyl:
					// Order layouts stop when the loaded record or any selected row is protected.
					if (DbM.IsProtected_Rec(RecLeft) || DbM.IsProtected_AnyRec(GridWithSelectedRecord.GetSelected())) {
						MyDlg_MsgBox.ShowDlg_Protect(Program.MainForm);
						return;
					}
					break;

				case LayoutID.LockSys_Key_Assignment: case LayoutID.LockSys_Cyl_Assignment: case LayoutID.LockSys_Order_Assignment: case LayoutID.LockSys_Key: case LayoutID.LockSys_Key_KeySuiting: case LayoutID.LockSys_Cyl: case LayoutID.LockSys_Cyl_CylSuiting_SideA: case LayoutID.LockSys_Cyl_CylSuiting_SideB: case LayoutID.LockSys_Order: case LayoutID.LockSys_KeySuiting_Key: case LayoutID.LockSys_CylSuiting_Cyl_SideA: case LayoutID.LockSys_CylSuiting_Cyl_SideB: case LayoutID.Key_KeySuiting: case LayoutID.Cyl_CylSuiting_SideA: case LayoutID.Cyl_CylSuiting_SideB:
					switch (LayID) {
					case LayoutID.LockSys_Key_Assignment: case LayoutID.LockSys_Cyl_Assignment: case LayoutID.LockSys_Order_Assignment: case LayoutID.LockSys_Key: case LayoutID.LockSys_Cyl: case LayoutID.LockSys_Order: case LayoutID.LockSys_KeySuiting_Key: case LayoutID.LockSys_CylSuiting_Cyl_SideA: case LayoutID.LockSys_CylSuiting_Cyl_SideB:
						if (DbM.IsProtected_AnyRec(GridWithSelectedRecord.GetSelected())) {
							MyDlg_MsgBox.ShowDlg_Protect(Program.MainForm);
							return;
						}
						break;
					}
					switch (LayID) {
					case LayoutID.LockSys_Key_KeySuiting: case LayoutID.LockSys_Cyl_CylSuiting_SideA: case LayoutID.LockSys_Cyl_CylSuiting_SideB: case LayoutID.LockSys_KeySuiting_Key: case LayoutID.LockSys_CylSuiting_Cyl_SideA: case LayoutID.LockSys_CylSuiting_Cyl_SideB: case LayoutID.Key_KeySuiting: case LayoutID.Cyl_CylSuiting_SideA: case LayoutID.Cyl_CylSuiting_SideB:
					{
						MyRecMain_LockSys LockSys = null;
						switch (ModRight.p_TblID) {
						case TblID_Main.LockSys: LockSys = RecLeft as MyRecMain_LockSys; break;
						case TblID_Main.Key: case TblID_Main.Cyl: case TblID_Main.KeySuiting: case TblID_Main.CylSuiting: LockSys = RecLeft.GetForeignRec(MyTblMain.p_LockSys) as MyRecMain_LockSys; break;
						default: throw new Exception();
						}
						if (LockSys != null) {
							StuPlanningType PlanningType = LockSys.p_PlanningType;
							// Lock systems planned as MainKey or Cylinder refuse suiting changes
							// in these layouts, with the same warning as On_SelectRec_Suiting.
							if (PlanningType == StuPlanningType.MainKey || PlanningType == StuPlanningType.Cylinder) {
								MyDlg_MsgBox.ShowDlg_Warning(Program.MainForm, StrID.InfoCtrl_NoConChgForStu);
								return;
							}
						}
					} break;
					}
					break;

				case LayoutID.LockSys_Key_Cyl_SideA: case LayoutID.LockSys_Key_Cyl_SideB: case LayoutID.LockSys_Cyl_Key_SideA: case LayoutID.LockSys_Cyl_Key_SideB: case LayoutID.Key_Cyl_SideA: case LayoutID.Key_Cyl_SideB: case LayoutID.Cyl_Key_SideA: case LayoutID.Cyl_Key_SideB:
					{
						RecFlag r;
						switch (LayID) {
						// Only LockSys_Cyl_Key_SideB and Cyl_Key_SideB test side B; every other
						// layout in this group, including the Key_Cyl SideB ones, tests side A.
						case LayoutID.LockSys_Key_Cyl_SideA: case LayoutID.LockSys_Key_Cyl_SideB: case LayoutID.LockSys_Cyl_Key_SideA: case LayoutID.Key_Cyl_SideA: case LayoutID.Key_Cyl_SideB: case LayoutID.Cyl_Key_SideA: r = RecFlag.SideA; break;
						case LayoutID.LockSys_Cyl_Key_SideB: case LayoutID.Cyl_Key_SideB: r = RecFlag.SideB; break;
						default: throw new Exception();
						}
						IMyRecMain_KeyOrCyl RecKeyOrCyl = (IMyRecMain_KeyOrCyl)RecLeft;
						// The loaded record must already have a suiting on that side before links
						// can be added or removed.
						if (RecKeyOrCyl.GetForeignRec_Suiting(r) == null) {
							MyDlg_MsgBox.ShowDlg_Warning(Program.MainForm, StrID.No_Suiting);
							return;
						}
					}
					break;
				}

				// Add and Rem map to the two-grid modes; the modules are passed as ModRight then
				// ModLeft, and the grids as target then source.
				MyAddOrRem.Start(Action == MainAction.Add ? AddOrRemMode.TwoGrid_Add : AddOrRemMode.TwoGrid_Rem, LayID, ModRight, ModLeft, AddRemSwitch, GridWithSelectedRecord);
			}
		}

		/// <summary>
		/// Shows a save dialog titled and filtered from a StrID or a string. It asks before
		/// overwriting and starts in the folder stored for path_index. After OK, the chosen folder
		/// is stored for next time. Cancel, a blank name or any exception gives an empty string,
		/// which every caller treats as cancelled. isFileOK lets a caller reject a name while the
		/// dialog is still open.
		/// </summary>
		public static string SaveFileDlg(PathIndex path_index, object strobj_title, object strobj_filter, string file_name, CancelEventHandler isFileOK)
		{
			try {
				SaveFileDialog Dlg = new SaveFileDialog();
				Dlg.Title = MyCult.GetStr_Obj(strobj_title);
				Dlg.Filter = MyCult.GetStr_Obj(strobj_filter);
				Dlg.FilterIndex = 0;
				Dlg.FileName = file_name;
				Dlg.OverwritePrompt = true;
				Dlg.InitialDirectory = DbU_Cluster.GetPath(path_index);
				if (isFileOK != null)
					Dlg.FileOk += isFileOK;
				if (Dlg.ShowDialog(MyEnvironment.MainForm) != DialogResult.OK || string.IsNullOrWhiteSpace(Dlg.FileName))
					return string.Empty;
				DbU_Cluster.SetPath(path_index, Path.GetDirectoryName(Dlg.FileName));
				return Dlg.FileName;
			} catch { return string.Empty; }
		}
		public static string SaveFileDlg(PathIndex path_index, object strobj_title, object strobj_filter, string file_name)
		{ return SaveFileDlg(path_index, strobj_title, strobj_filter, file_name, null); }

		/// <summary>
		/// Same flow as SaveFileDlg without the overwrite prompt or a validation hook; the folder
		/// stored for path_index is updated only after OK with a non-blank name.
		/// </summary>
		public static string OpenFileDlg(PathIndex path_index, object strobj_title, object strobj_filter, string file_name)
		{
			try {
				OpenFileDialog Dlg = new OpenFileDialog();
				Dlg.Title = MyCult.GetStr_Obj(strobj_title);
				Dlg.Filter = MyCult.GetStr_Obj(strobj_filter);
				Dlg.FilterIndex = 0;
				Dlg.InitialDirectory = DbU_Cluster.GetPath(path_index);
				Dlg.FileName = file_name;
				if (Dlg.ShowDialog(MyEnvironment.MainForm) != DialogResult.OK || string.IsNullOrWhiteSpace(Dlg.FileName))
					return string.Empty;
				DbU_Cluster.SetPath(path_index, Path.GetDirectoryName(Dlg.FileName));
				return Dlg.FileName;
			} catch { return string.Empty; }
		}

	}
}
