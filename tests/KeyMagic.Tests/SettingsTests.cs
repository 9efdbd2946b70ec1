/*
 * Opens the program's settings dialogs through their main-window actions and checks what each
 * setting changes in the user data, the customer data, the open project and the open views. The
 * set-up matches the project tests: statics, three databases in a fresh temp folder, a shown main
 * form and an Application.Idle hook. Instead of queued answers, _Steps holds one action that
 * drives the next dialog of the program's own form type through its private fields, reached by
 * reflection with _Field, _Click and _Ctrl. m_Shown lists the dialogs in the order they opened,
 * and most tests compare it whole to prove that no other dialog appeared.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.UserControls;
using KeyMagic.UserControls.MyProjSettFldDesc;
using KeyMagic.UserControls.MyProjSettList;
using KeyMagic.UserControls.MyProjSettSort;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Dialogs;
using KeyMagic.Sources.Forms_and_Controls;
using KeyMagic.Sources.Printing;
using KeyMagic.Threading;
using Xunit;

namespace KeyMagic.Tests
{
    public class SettingsTests : IDisposable
    {
        private readonly string m_Root = Path.Combine(Path.GetTempPath(), "km_sett_" + Path.GetRandomFileName());
        private readonly List<string> m_Shown = new List<string>();
        /// <summary>
        /// Used once: _OnIdle clears it as soon as any dialog appears, whether or not that dialog
        /// received it.
        /// </summary>
        private Action<Form> m_Step;
        private Form m_LastAnswered;

        public SettingsTests()
        {
            Directory.CreateDirectory(m_Root);
            MyEnvironment.MainThread = Thread.CurrentThread; MyThreadPool.p_ThreadPool = new MyThreadPool();
            MyCultureInfos.Init(CultureInfo.CurrentUICulture); MyLocation.Init_StartUp(CultureInfo.CurrentCulture); MyDb_Cluster.Init();
            TestLicense.Start_FirstInstallation();
            ZipFile.ExtractToDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/WebServer/data/customer/2/appdata/keymag/appdata_1.0.0.0_1.0.1.0.zip"), m_Root);
            // Joined with && so one assertion covers all three opens; when one fails, the
            // databases after it are not opened.
            Assert.True(DbP_Cluster.Sys_Open_MultiprocessReadOnly(_File("appdata_1.0.0.0_1.0.1.0.dksdb")).IsSuccess
                && DbP_Cluster.Cus_CreateOrOpen(_File("custdata.dksdb")).IsSuccess && DbU_Cluster.CreateOrOpen(_File("WndUserData.dksdb")).IsSuccess);
            MyEnvironment.p_HasConfig = false; DbU_Cluster.SetPath(PathIndex.Backup, _File("backup"));
            MyEnvironment.MainForm = Program.MainForm = new MainForm();
            Application.Idle += _OnIdle; Program.MainForm.Show();
        }

        public void Dispose()
        {
            Application.Idle -= _OnIdle; Program.MainForm.Dispose();
            DbM_Cluster.Close(); MyDb_Cluster.Close();
            DbP_Cluster.User_LoggedIn = null;
            // No check for unexpected dialogs runs here; the tests compare m_Shown themselves.
            Directory.Delete(m_Root, true);
        }

        private string _File(string Name) => Path.Combine(m_Root, Name);

        // the first dialog of the program's own gets the step (set its controls, press a button); any other is cancelled
        private void _Steps(Action<Form> Step) => m_Step = Step;
        /// <summary>
        /// Finds the dialog the same way as the project tests: the last modal, visible form that
        /// was not answered just before, reached when the dialog's own message loop goes idle.
        /// </summary>
        private void _OnIdle(object Sender, EventArgs E)
        {
            Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal && x.Visible && x != m_LastAnswered);
            if (f == null) return;
            m_LastAnswered = f;
            // The log entry is a small box's primary text, a MyForm's type name, or, for any other
            // form, the values of its private string fields joined by "|".
            m_Shown.Add(f is MyDlg_MsgBoxTiny tiny ? tiny.p_Data.p_Primary : f is MyForm ? f.GetType().Name : string.Join("|", f.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Select(x => x.GetValue(f)).OfType<string>()));
            // m_Step is cleared before the step runs, so a dialog opened from inside the step is
            // cancelled rather than given the step again.
            Action<Form> step = f is MyForm ? m_Step : null; m_Step = null;
            if (step != null) step(f); else f.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// GetField returns null for an unknown name, so a misspelled field fails with a null
        /// reference and not with an assertion message.
        /// </summary>
        private static T _Field<T>(object o, string Name) => (T)o.GetType().GetField(Name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        private static void _Click(Form f, string Btn) => _Field<Button>(f, Btn).PerformClick();
        private static IEnumerable<Control> _Controls(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(_Controls(x)));
        /// <summary>
        /// The form must hold exactly one control of type T; Single throws otherwise.
        /// </summary>
        private static T _Ctrl<T>(Form f) => _Controls(f).OfType<T>().Single();

        // what Project > New reaches after its file dialog
        private void _New(string Name) => Assert.True(((MyDbResult)typeof(MyMainAction).GetMethod("_New", BindingFlags.NonPublic | BindingFlags.Static)
            .Invoke(null, new object[] { _File(Name), false, DbP_Cluster.GetRec_Template_Light_User_LoggedIn() })).IsSuccess);

        [Fact]
        public void LangAndLocation_AreKeptInTheUserData_TheLocationFiltersTheSystemTypes()
        {
            // Any program culture except the current one, so that the change can be seen.
            MyCult cult = MyCultureInfos.List_ProgCult.First(x => x != MyCultureInfos.Current);
            MyMainAction.OnAction(MainAction.Lang, cult);
            Assert.True(cult == MyCultureInfos.Current && cult.p_ID == DbU_Cluster.p_CultID);
            // The menu is rebuilt in the new language: a top-level menu item carries the new
            // culture's settings text.
            Assert.Contains(_Controls(Program.MainForm).OfType<MenuStrip>().SelectMany(x => x.Items.Cast<ToolStripItem>()), x => x.Text == MyCult.GetStr(StrID.Setting_p));
            // Each location is applied in turn, and the system types it allows are recorded as one
            // comma-joined string; the last location applied stays current.
            var lists = MyLocation.List.Select(x => { MyMainAction.OnAction(MainAction.Location, x); return string.Join(",", MySysInfo.GetList(MyLocation.Current.SysInfoFlag_Location, SystemType.Undefined)); }).ToList();
            Assert.True(MyLocation.List.Last().m_ID == DbU_Cluster.p_LocationID && MyLocation.List.Last().m_ID == MyLocation.CurrentID);
            // At least two locations must give different lists, which shows that the location
            // filters them.
            Assert.True(lists.Distinct().Count() > 1);
        }

        [Fact]
        public void SaveLocation_MovesTheCustomerDataFile()
        {
            // The customer data path points at the temp folder, where the customer file was
            // opened, so the move starts from there.
            DbU_Cluster.SetPath(PathIndex.CommonUserData, m_Root);
            string moved = Directory.CreateDirectory(_File("moved")).FullName;
            _Steps(f => { ((MyForm)f).DataAs<MyDlgData_SaveLocation>().m_GridData.p_Rows.Cast<MyGridRow_SaveLoc>().First(x => x.m_RowID == SaveLoc_RowID.ProgSett_Custom).SetPath(moved); _Click(f, "m_Btn_OK"); });
            MyMainAction.OnAction(MainAction.SaveLocation);
            Assert.Equal(new[] { "MyDlg_SaveLocation" }, m_Shown);
            // The file exists in the new folder under the customer data file name, and the new
            // folder is the stored path.
            Assert.True(File.Exists(Path.Combine(moved, DbP_Cluster.Cus_GetFileName())) && moved == DbU_Cluster.GetPath(PathIndex.CommonUserData));
        }

        [Fact]
        public void ProgOptions_SaveTheLoginMode_AndAreRefusedToANonAdministrator()
        {
            MyRecAppData_User admin = DbP_Cluster.User_LoggedIn;
            // A user made from a new Guid replaces the administrator for the first call, which
            // must be refused; with no step set, that box is cancelled.
            DbP_Cluster.User_LoggedIn = DbP_Cluster.Cus_NewRec_User(Guid.NewGuid());
            MyMainAction.OnAction(MainAction.Sett_Prog_Common);
            DbP_Cluster.User_LoggedIn = admin;
            // The login mode starts off, so a true value afterwards comes from the dialog.
            Assert.False(DbP_Cluster.Cus_UseLogin);
            _Steps(f => { _Controls(f).OfType<RadioButton>().First(x => x.Name == "radioButton_LoginRequired").Checked = true; _Click(f, "m_Btn_OK"); });
            MyMainAction.OnAction(MainAction.Sett_Prog_Common);
            Assert.Equal(new[] { MyCult.GetStr(StrID.Msg_NotAdmin), "MyDlg_ProgSett_Options" }, m_Shown);
            Assert.True(DbP_Cluster.Cus_UseLogin);
        }

        [Theory, InlineData(MainAction.Sett_Prog_ProgUsers), InlineData(MainAction.Sett_Prog_Addresses), InlineData(MainAction.Sett_Prog_Privileges), InlineData(MainAction.Sett_Prog_Templates)]
        public void ProgUsersAddressesPrivilegesTemplates_AnAddedOneIsKept(MainAction Action)
        {
            // Counts the records the given action edits; the privileges action falls through to
            // the last branch.
            Func<int> count = () => Action == MainAction.Sett_Prog_ProgUsers ? DbP_Cluster.GetList_User(AppDataLoadMode.Refresh_Full).Count
                : Action == MainAction.Sett_Prog_Addresses ? DbP_Cluster.GetList_Addr_Cus().Count
                : Action == MainAction.Sett_Prog_Templates ? DbP_Cluster.LoadList_Template().Count : DbP_Cluster.LoadList_Privilege().Count;
            int before = count();
            // Add and then OK in the list dialog, after which one more record must be stored.
            _Steps(f => { _Click(f, "m_Btn_Add"); _Click(f, "m_Btn_OK"); });
            MyMainAction.OnAction(Action);
            Assert.Equal(before + 1, count());
        }

        [Fact]
        public void FnctKey_AssignedToNewRecord_TriggersIt()
        {
            _New("keys.dkdb");
            FnctKey key = FnctKey.Unknown;
            // The keys control keeps one combo box per action. The New box gets the last key that
            // no other box holds, so the new assignment clashes with none.
            _Steps(f => { var boxes = _Field<MyDictionary<StrID, ComboBox>>(_Ctrl<MyCtrl_AssignementOfKeys>(f), "m_Dict_ComboBox");
                var used = boxes.Where(x => x.Key != StrID.New).Select(x => ((MyComboBoxItem)x.Value.SelectedItem)?.p_Value).ToList();
                boxes[StrID.New].SelectedItem = boxes[StrID.New].Items.Cast<MyComboBoxItem>().Last(x => !used.Contains(x.p_Value));
                // The key is read back from the chosen item, so the test knows which key to press
                // afterwards.
                key = (FnctKey)((MyComboBoxItem)boxes[StrID.New].SelectedItem).p_Value; _Click(f, "m_Btn_OK"); });
            MyMainAction.OnAction(MainAction.Sett_Proj_User_AssignementOfKeys);
            Assert.True(m_Shown.SequenceEqual(new[] { "MyDlg_ProjSettUser" }) && key == DbM_Cluster.M.p_Rec_User.p_Container.p_Template.p_New);
            // The lock systems layout is opened so that the key reaches a module grid.
            MyMainAction.OnAction(MainAction.ProjectChgLayout, LayoutID.LockSys);
            // the key pressed in the lock systems' grid
            Message msg = Message.Create(Program.MainForm.p_LayoutHandler.GetUserCtrl_First<MyCtrl_ModuleMask>().p_Grid.Handle, 0x100, IntPtr.Zero, IntPtr.Zero);
            // ProcessCmdKey is protected, so it is invoked by reflection on the main form. The
            // matching Keys value is found by the same offset from F1, which needs FnctKey's F
            // keys to run in the same order as Keys.F1 onward.
            typeof(Form).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Program.MainForm, new object[] { msg, Keys.F1 + (key - FnctKey.F1) });
            // The new-record command opens the lock system dialog, which _OnIdle cancels because
            // no step is left.
            Assert.Equal(new[] { "MyDlg_ProjSettUser", "MyDlg_LockSysNewOrChg" }, m_Shown);
        }

        [Fact]
        public void Privilege_RemovedFromTheUser_ForbidsTheAction()
        {
            _New("priv.dkdb");
            // The address right is granted at first, so losing it is the dialog's doing.
            Assert.True(MyPrivilege.p_CanChg_AllUser_Address);
            _Steps(f => { var rights = _Field<CheckedListBox>(_Ctrl<MyCtrl_ProjSettPrivileges>(f), "m_List_Rights");
                // The right's row is found by its value among the list items and unchecked.
                rights.SetItemChecked(rights.Items.Cast<MyComboBoxItem>().ToList().FindIndex(x => (UserRightID)x.p_Value == UserRightID.Proj_AllUser_Address), false); _Click(f, "m_Btn_OK"); });
            MyMainAction.OnAction(MainAction.Sett_Proj_User_Privileges);
            // The user's privilege record in the project no longer holds the right.
            Assert.False(DbM_Cluster.M.p_Rec_User.p_Container.p_Privilege.HasUserRight(UserRightID.Proj_AllUser_Address));
            MyMainAction.OnAction(MainAction.Sett_Proj_UserAll_AddressParent);
            // The later address action is refused with the privilege message, logged after the
            // settings dialog.
            Assert.Equal(new[] { "MyDlg_ProjSettUser", MyPrivilege.Msg }, m_Shown);
        }

        // a favourite added in the sort or consolidation page of the user's module settings, under a name
        private void _AddFavorite<T>(MainAction Action, MyTblMain_Module Module, string Name) where T : Control
        {
            _New("fav.dkdb");
            // The name is typed only after the new-favourite button is pressed, and OK saves the
            // dialog; the user settings dialog must be the only one to open.
            _Steps(f => { _Field<Button>(_Ctrl<T>(f), "m_Btn_FavNew").PerformClick(); _Field<TextBox>(_Ctrl<T>(f), "m_TextBox_Name").Text = Name; _Click(f, "m_Btn_OK"); });
            MyMainAction.OnAction(Action, Module);
            Assert.Equal(new[] { "MyDlg_ProjSettUser" }, m_Shown);
        }

        [Fact]
        public void SortAndConsolidateFavorites_DefinedInTheDialog_AreKeptForTheModule()
        {
            _AddFavorite<MyCtrl_ProjSettSort>(MainAction.Sett_Proj_User_Sort_Active, MyTblMain.p_Key, "Fav X");
            Assert.Contains(DbM_Cluster.M.p_Rec_User.p_Container.p_Template.p_ModuleDict[TblID_Main.Key].p_List_Sort_Favorite, x => x.p_Name == "Fav X");
            // Cleared so that the second call's check for a single dialog holds.
            m_Shown.Clear();
            // The first of the key and lock system modules that can consolidate; First throws if
            // neither can.
            MyTblMain_Module module = new[] { MyTblMain.p_Key, MyTblMain.p_LockSys }.First(x => x.p_CanConsolidate);
            _AddFavorite<MyCtrl_Consolidate>(MainAction.Sett_Proj_User_Consolidate_Active, module, "Cons X");
            Assert.Contains(DbM_Cluster.M.p_Rec_User.p_Container.p_Template.p_ModuleDict[module.p_TblID].p_List_Cons_Favorite, x => x.p_Name == "Cons X");
        }

        /// <summary>
        /// Every item of a tool strip, with the drop-down items of menu items gathered recursively.
        /// </summary>
        private static IEnumerable<ToolStripItem> _MenuItems(ToolStripItemCollection Items) =>
            Items.Cast<ToolStripItem>().SelectMany(i => new[] { i }.Concat(i is ToolStripMenuItem m ? _MenuItems(m.DropDownItems) : Enumerable.Empty<ToolStripItem>()));

        [Fact]
        public void SettingsSaved_RebuildTheOpenViewsMenu_WithTheNewSortFavorite_AndTheSavedConsolidation()
        {
            _New("menu.dkdb");
            MyMainAction.OnAction(MainAction.ProjectChgLayout, LayoutID.Key);
            // Taken before the settings change, so the checks read the menu of the view that was
            // already open.
            MyGrid grid = Program.MainForm.p_LayoutHandler.GetUserCtrl_First<MyCtrl_ModuleMask>().p_Grid;
            _Steps(f => { _Field<Button>(_Ctrl<MyCtrl_ProjSettSort>(f), "m_Btn_FavNew").PerformClick(); _Field<TextBox>(_Ctrl<MyCtrl_ProjSettSort>(f), "m_TextBox_Name").Text = "Fav X"; _Click(f, "m_Btn_OK"); });
            MyMainAction.OnAction(MainAction.Sett_Proj_User_Sort_Active, MyTblMain.p_Key);
            Assert.Contains(_MenuItems(grid.ContextMenuStrip.Items), i => i.Text.Contains("Fav X"));

            // OK with no changes still saves the consolidation settings.
            _Steps(f => _Click(f, "m_Btn_OK"));
            MyMainAction.OnAction(MainAction.Sett_Proj_User_Consolidate_Active, MyTblMain.p_Key);
            // Exactly one menu item must carry the consolidate-all action in its tag parameter.
            MyToolStripItemParam consAll = _MenuItems(grid.ContextMenuStrip.Items).Select(i => i.Tag as MyToolStripItemParam).Single(p => p?.p_Action == MainAction.Sett_Proj_User_Consolidate_Active_All);
            // Assert.Same checks reference identity: the menu holds the module's active
            // consolidation object itself.
            Assert.Same(MyTblMain.p_Key.p_Module.p_Cons_Active, consAll.p_Params.OfType<MyCont_Cons>().Single());
        }

        // the settings dialog of the Action adds the first not active field of the module's List and saves: the field added
        private object _AddFirstField(MainAction Action, MyTblMain_Module Module, MyListType List)
        {
            object added = null;
            // The dialog data keeps, for each module and list type, the grid of fields not yet
            // active. Its first row is selected and added, and p_Rows[0] throws if every field is
            // already active.
            _Steps(f => { MyGridData notActive = ((MyForm)f).DataAs<MyProjSettUserData>().p_TemplateData.p_ListDict1[Module][List];
                _Field<MyGrid>(_Ctrl<MyCtrl_ProjSettList>(f), "m_Grid1").SelectByRows(new MyList<MyGridRowBase>(notActive.p_Rows[0]));
                added = notActive.p_Rows[0].p_Data; _Field<Button>(_Ctrl<MyCtrl_ProjSettList>(f), "m_Btn_Add").PerformClick(); _Click(f, "m_Btn_OK"); });
            MyMainAction.OnAction(Action, Module);
            Assert.Equal(new[] { "MyDlg_ProjSettUser" }, m_Shown);
            // Set inside the step, so it is null unless the settings dialog really opened.
            return added;
        }

        [Fact]
        public void ModuleColumns_ChosenInTheUserTemplate_AreTheGridsColumns()
        {
            _New("cols.dkdb");
            object added = _AddFirstField(MainAction.Sett_Proj_User_Grid, MyTblMain.p_Key, MyListType.Grid);
            // The field added for the key module's grid list must be in the key module's grid list
            // of the user template.
            Assert.Contains(added, DbM_Cluster.M.p_Rec_User.p_Container.p_Template.p_ModuleDict[TblID_Main.Key].GetList(MyListType.Grid).Cast<object>());
        }

        // a field added to the persons' main mask shows at once in the open mask, and the name typed in the mask before is kept
        [Fact]
        public void MainMaskField_ChosenInTheUserTemplate_ShowsInTheOpenMask_AndThePendingEditIsKept()
        {
            _New("mask.dkdb");
            // One person is stored so the mask has a record to show.
            MyRecMain_Person person = DbM_Cluster.M.NewRec<MyRecMain_Person>();
            person.p_Name1 = "Huber";
            person.InsertRec();
            MyMainAction.OnAction(MainAction.ProjectChgLayout, LayoutID.Person);
            MyCtrl_ModuleMask view = Program.MainForm.p_LayoutHandler.GetUserCtrl_First<MyCtrl_ModuleMask>();
            // Loads the view's data now, so the mask holds its field controls before the name box
            // is looked up.
            view.OnHeavyLoadData(false);
            // Looked up again on each call, because adding a field changes the mask's field list;
            // it finds the text box whose write field is the first name.
            TextBox NameBox() => ((MyTextBox)_Field<MyMaskInfo>(view, "m_MaskInfo").GetList_FldInfo().First(i => i.m_CtrlType == MaskCtrlType.TextBox && i.m_Fld_Write?.p_FldID == FldID_Main.Person_Name1).m_Ctrl).p_TextBox;
            // Typed but not saved, so it stays a pending edit.
            NameBox().Text = "Hubert";
            object added = _AddFirstField(MainAction.Sett_Proj_User_Main, MyTblMain.p_Pers, MyListType.Main);
            Assert.Contains(_Field<MyMaskInfo>(view, "m_MaskInfo").GetList_FldInfo(), i => i.m_Fld_Reference == added);
            Assert.Equal("Hubert", NameBox().Text);
            // The database holds the typed name, so the pending edit was saved while the settings
            // were applied.
            Assert.Equal("Hubert", DbM_Cluster.M.LoadList_All(MyTblMain.p_Pers).Cast<MyRecMain_Person>().Single().p_Name1);
        }

        [Fact]
        public void ProjAddress_AnAddressWithLogoIsSavedInTheProject()
        {
            _New("addr.dkdb");
            // The added address is the last of the other addresses, and an 8 by 8 bitmap becomes
            // its logo.
            _Steps(f => { _Click(f, "m_Btn_Add"); ((MyForm)f).DataAs<MyDlgData_ProgSettAddress>().p_List_Other.Last().p_Logo = new System.Drawing.Bitmap(8, 8); _Click(f, "m_Btn_OK"); });
            MyMainAction.OnAction(MainAction.Sett_Proj_UserAll_AddressParent);
            // A fresh load from the database, so the logo must have been stored and not only held
            // by the dialog.
            var data = new MyDlgData_ProgSettAddress(false); data.Load();
            Assert.NotNull(Assert.Single(data.p_List_Other).p_Logo);
        }

        [Fact]
        public void FldAndStatusDesc_ChangedForTheCulture_ShowInTheHeaderAndTheStatusCell()
        {
            _New("desc.dkdb");
            // The first user-defined field of the key table.
            MyFldMain fld = MyDbMaster<TblID_Main, FldID_Main>.MyDbB.GetFldList_All<MyFldMain>().First(x => x.p_IsUserDef && x.p_Tbl.p_TblID == TblID_Main.Key);
            // The first status whose text can be changed.
            Status stat = MyTools.GetEnumValues<Status>(Status.Unknown).First(MyFldValues.IsStatus_TextChangeable);
            _Steps(f => { var data = ((MyForm)f).DataAs<MyDlgData_ProjSettAllUser>().p_AllUserData; var ctrl = _Ctrl<MyCtrl_FldDesc>(f);
                // The description box edits the selected row, so the field's row in the current
                // culture's grid is selected first; the status text is set on its own row
                // directly.
                _Field<MyGrid>(ctrl, "m_Grid").SelectByRows(new MyList<MyGridRowBase>(data.p_DescFldGridDict[MyCultureInfos.Current].p_Rows.First(x => ((MyGridRow_DescFld)x).p_Fld == fld)));
                _Field<TextBox>(ctrl, "m_TextBox_Desc").Text = "Floor";
                ((MyGridRow_DescStatus)data.p_DescStatusGridDict[MyCultureInfos.Current].p_Rows.First(x => ((MyGridRow_DescStatus)x).p_Status == stat)).p_Text = "Lent"; _Click(f, "m_Btn_OK"); });
            MyMainAction.OnAction(MainAction.Sett_Proj_UserAll_FldDesc, MyCultureInfos.Current);
            Assert.Equal(new[] { "MyDlg_ProjSettAllUser" }, m_Shown);
            // The grid column header and the status display text both show the new texts at once.
            Assert.Equal("Floor", MyGridCol_Main.NewGridCol_List(fld.p_FldID)[0].p_Text);
            Assert.Equal("Lent", MyFldValues.GetDispText(stat));
        }

        [Fact]
        public void ProjOptions_AreSavedInTheProject()
        {
            _New("opt.dkdb");
            // Zero items are generated by default, so a false value later comes from the dialog.
            Assert.True(DbM_Cluster.M.p_Rec_System.p_Container.p_Template.p_Opt_GenZeroItems);
            _Steps(f => { _Field<RadioButton>(_Ctrl<MyCtrl_ProjSett_Options>(f), "m_Radio_GenZeroItemsNo").Checked = true; _Click(f, "m_Btn_OK"); });
            MyMainAction.OnAction(MainAction.Sett_Proj_UserAll_Settings);
            Assert.Equal(new[] { "MyDlg_ProjSettAllUser" }, m_Shown);
            // Read back from the single system record loaded from the database.
            Assert.False(DbM_Cluster.M.LoadList_All(MyTblMain.p_System).Cast<MyRecMain_System>().Single().p_Container.p_Template.p_Opt_GenZeroItems);
        }
    }
}
