/*
 * Runs key and order module actions end to end through MyMainAction, using a shown MainForm and a
 * new project. The constructor sets the main thread, thread pool, culture, databases, main form
 * and a project holding one lock system, and Dispose releases them. Modal dialogs opened by an
 * action are answered from the Application.Idle handler _OnIdle. It hands each newly shown modal
 * form to the next answer queued in m_Answers and records what it saw in m_Shown. So a test
 * enqueues its answers before calling the action, then asserts on m_Shown and on the reloaded
 * records.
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
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Dialogs;
using KeyMagic.Sources.Forms_and_Controls;
using KeyMagic.Sources.Printing;
using KeyMagic.Threading;
using KeyMagic.UserControls;
using Xunit;

namespace System.Runtime.CompilerServices { internal sealed class ModuleInitializerAttribute : Attribute { } }

namespace KeyMagic.Tests
{
    /// <summary>
    /// The module initializer runs Init once when the test module loads, before any test class's
    /// constructor.
    /// </summary>
    internal static class TestStart
    {
        // the quick-find box of the module views, as the start-up's first step sets it up, for every test class
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init() => MyTextBox_ToolStripFind.InitClass(GridCmd.Find, 200, Properties.Resources.Find_16x16, Properties.Resources.Find_Cancel_16x16, MyCult.GetStr_Obj, StrID.Find, StrID.FindDelete);
    }

    // jobs 40 (find), 41 (replace), 50 (status change with journal), 51 (order undo), 52 (user-defined sort), 30-31 (sort and consolidation favourites applied), 19 and 53 (structure behind the KeyLink right, filter) of JOBS.md through MyMainAction on the key view's grid, with the dialog each opens answered as a user would
    public class FindReplaceStatusTests : IDisposable
    {
        private readonly string m_Root = Path.Combine(Path.GetTempPath(), "km_frs_" + Path.GetRandomFileName());
        /// <summary>
        /// Holds, in order, each answered form's type name, or a tiny message box's primary text.
        /// When an answer throws, the exception text is appended, so the m_Shown asserts fail
        /// showing the cause.
        /// </summary>
        private readonly List<string> m_Shown = new List<string>();
        /// <summary>
        /// One answer is consumed per newly shown modal form, in the order they were enqueued.
        /// </summary>
        private Queue<Action<Form>> m_Answers = new Queue<Action<Form>>();
        /// <summary>
        /// The form last handed out is excluded from the search, so a dialog still closing is not
        /// answered again on later idles.
        /// </summary>
        private Form m_LastAnswered;
        /// <summary>
        /// The lock system created in the constructor; every key and order the tests create belongs
        /// to it.
        /// </summary>
        private MyRecMain_LockSys m_LockSys;

        public FindReplaceStatusTests()
        {
            // The main thread and thread pool are set before anything that may start workers.
            Directory.CreateDirectory(m_Root);            MyEnvironment.MainThread = Thread.CurrentThread;
            MyThreadPool.p_ThreadPool = new MyThreadPool();
            MyCultureInfos.Init(CultureInfo.CurrentUICulture);
            MyLocation.Init_StartUp(CultureInfo.CurrentCulture);
            MyDb_Cluster.Init();
            TestLicense.Start_FirstInstallation();
            ZipFile.ExtractToDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/WebServer/data/customer/2/appdata/keymag/appdata_1.0.0.0_1.0.1.0.zip"), m_Root);
            Assert.True(DbP_Cluster.Sys_Open_MultiprocessReadOnly(_File("appdata_1.0.0.0_1.0.1.0.dksdb")).IsSuccess);
            Assert.True(DbP_Cluster.Cus_CreateOrOpen(_File("custdata.dksdb")).IsSuccess);
            // Window user data and the backup path are placed inside the test folder.
            Assert.True(DbU_Cluster.CreateOrOpen(_File("WndUserData.dksdb")).IsSuccess);
            MyEnvironment.p_HasConfig = false;
            DbU_Cluster.SetPath(PathIndex.Backup, _File("backup"));
            // The idle handler is hooked before the form is shown, so dialogs opened by later
            // actions get answered.
            MyEnvironment.MainForm = Program.MainForm = new MainForm();
            Application.Idle += _OnIdle;
            Program.MainForm.Show();
            // The private static _New is called through reflection with the project path, false
            // and the logged-in user's light template. Its message is shown if creation fails.
            MethodInfo m = typeof(MyMainAction).GetMethod("_New", BindingFlags.NonPublic | BindingFlags.Static);
            var res = (MyDbResult)m.Invoke(null, new object[] { _File("p.dkdb"), false, DbP_Cluster.GetRec_Template_Light_User_LoggedIn() });
            Assert.True(res.IsSuccess, res.m_Msg);
            m_LockSys = DbM_Cluster.M.NewRec_LockSys(SystemType.Other, StuPlanningType.Conventional);
            m_LockSys.InsertRec();
        }

        public void Dispose()
        {
            // The idle handler is unhooked first, so it does not handle forms while they are
            // disposed. The event handler and login are static and would otherwise carry into the
            // next test.
            Application.Idle -= _OnIdle;
            Program.MainForm.Dispose();
            MyEvent.p_ProgramEventHandler = null;
            DbM_Cluster.Close();
            MyDb_Cluster.Close();
            DbP_Cluster.User_LoggedIn = null;
            Directory.Delete(m_Root, true);
        }

        private string _File(string Name) => Path.Combine(m_Root, Name);

        // each modal form that opens is handed to the next answer; with none left it is cancelled
        private void _OnIdle(object Sender, EventArgs E)
        {
            // Picks the last visible modal form not yet answered; when there is none, this idle
            // does nothing.
            Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal && x.Visible && x != m_LastAnswered);
            if (f == null) return;
            m_LastAnswered = f;
            // A tiny message box is recorded by its primary text, so tests compare it against a
            // string resource. Other forms are recorded by type name.
            m_Shown.Add(f is MyDlg_MsgBoxTiny tiny ? tiny.p_Data.p_Primary : f.GetType().Name);
            // An answer that throws still cancels the form, so the blocked action returns and the
            // test can go on.
            if (m_Answers.Count > 0) try { m_Answers.Dequeue()(f); } catch (Exception x) { m_Shown.Add(x.ToString()); f.DialogResult = DialogResult.Cancel; }
            else f.DialogResult = DialogResult.Cancel;
        }

        private static IEnumerable<Control> _Controls(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(_Controls(x)));
        /// <summary>
        /// Find searches all descendants and [0] takes the first match. A name that is absent
        /// throws IndexOutOfRangeException.
        /// </summary>
        private static T _Ctrl<T>(Form f, string Name) where T : Control => (T)f.Controls.Find(Name, true)[0];
        // presses the button; a dialog that stays open (nothing found, a refused input) is aborted so the test cannot hang
        private static void _Press(Form f, string Btn) { _Ctrl<Button>(f, "m_Btn_" + Btn).PerformClick(); if (f.DialogResult == DialogResult.None) f.DialogResult = DialogResult.Abort; }

        private MyRecMain_Key[] _Keys(params string[] Descs)
        {
            // Each text is stored in both Desc and Note, so the replace test can tell which of the
            // two changed.
            return Descs.Select(d => { MyRecMain_Key k = DbM_Cluster.M.NewRec_Key(m_LockSys.p_ID); k.p_Desc = k.p_Note = d; k.InsertRec(); return k; }).ToArray();
        }

        // the key module's view, as Project > Keys shows it, with its grid of keys all selected
        private MyGrid _KeyGrid()
        {
            // Keys must exist first, because the grid is recognised by its first row being a key.
            // The loop polls up to 100 × 50 ms with DoEvents while the view is built.
            MyMainAction.OnAction(MainAction.ProjectChgLayout, LayoutID.Key);
            MyGrid grid = null;
            for (int i = 0; i < 100 && grid == null; i++, Application.DoEvents(), Thread.Sleep(50))
                grid = _Controls(Program.MainForm).OfType<MyGrid>().FirstOrDefault(g => g.p_Data != null && g.p_Data.p_Rows.Count > 0 && g.p_Data.p_Rows[0] is MyRecMain_Key);
            grid.Select_All();
            return grid;
        }

        /// <summary>
        /// Reloading by primary ID makes the asserts see stored values, not the in-memory record.
        /// </summary>
        private static MyRecMain_Key _Load(MyRecMain_Key k) => DbM_Cluster.M.LoadRec_ByPrimaryId<MyRecMain_Key>(k.p_ID);

        [Fact]
        public void StatusChg_OfSelectedKeys_SavesTheStatus_AndWritesAJournalRecordEach_ButOffersNoIssuedForUnreservedKeys()
        {
            MyRecMain_Key[] keys = _Keys("Front", "Back");
            MyGrid grid = _KeyGrid();
            List<Status> offered = null;
            // The offered statuses are captured before Key_Defect is chosen, so the assert can
            // check that Key_Issued was missing.
            m_Answers.Enqueue(f =>
            {
                ComboBox status = _Ctrl<ComboBox>(f, "m_ComboBox_Status");
                offered = status.Items.Cast<MyComboBoxItem>().Select(i => i.p_Value).OfType<Status>().ToList();
                status.SelectedIndex = offered.IndexOf(Status.Key_Defect);
                _Press(f, "OK");
            });
            MyMainAction.OnAction(MainAction.StatusChg, MyTblMain.p_Key, grid);
            Assert.Equal(new[] { "MyDlg_ChgState" }, m_Shown);
            Assert.DoesNotContain(Status.Key_Issued, offered);
            Assert.All(keys, k => Assert.Equal(Status.Key_Defect, _Load(k).p_Status));
            // Two keys changed, so two journal records are expected.
            Assert.Equal(2, DbM_Cluster.M.LoadList_All(MyTblMain.p_JourKey).Count);
        }

        [Fact]
        public void Find_WithAWildcardInTheNote_SelectsTheMatchingKeys()
        {
            MyRecMain_Key[] keys = _Keys("Front door", "Back door", "Front gate");
            MyGrid grid = _KeyGrid();
            // Only "Back door" is selected before the find, so the assert below shows the find
            // replaced the selection with its matches.
            grid.SelectByRows(new MyList<MyGridRowBase> { grid.p_Data.p_Rows.First(r => ((MyRecMain_Key)r).p_ID == keys[1].p_ID) });
            m_Answers.Enqueue(f =>
            {
                ((MyDlg_Find)f).p_Data.Items.First(i => i.Col.p_Fld.p_FldID == FldID_Main.Key_Note).TextBox.p_TextBox.Text = "Front*";
                _Press(f, "OK");
            });
            MyMainAction.OnAction(MainAction.FindShowDlg, MyTblMain.p_Key, grid);
            Assert.Equal(new[] { "MyDlg_Find" }, m_Shown);
            using (MyList<MyGridRowBase> sel = grid.GetSelected())
                Assert.Equal(new[] { keys[0].p_ID, keys[2].p_ID }, sel.Cast<MyRecMain_Key>().Select(k => k.p_ID).OrderBy(i => i));
        }

        // waits, the dialog still open, until its worker has finished
        private static void _WaitWorker(Form f, Func<bool> Done) { for (int i = 0; i < 200 && !Done(); i++) { Application.DoEvents(); Thread.Sleep(25); } }

        [Fact]
        public void Replace_Complete_WritesTheValueIntoTheNoteOfTheSelectedKeys_AndLeavesTheRest()
        {
            MyRecMain_Key[] keys = _Keys("Front", "Back", "Side");
            MyGrid grid = _KeyGrid();
            // Every key but "Side" is selected.
            grid.SelectByRows(new MyList<MyGridRowBase>(grid.p_Data.p_Rows.Where(r => ((MyRecMain_Key)r).p_ID != keys[2].p_ID)));
            m_Answers.Enqueue(f =>
            {
                var data = ((MyDlg_ReplaceNew)f).p_Data;
                // The field combo is the visible one that lists MyFldInfo_RepNew items. The value
                // goes into the first visible editable text box, Start runs the worker, and Close
                // is pressed once it reports success.
                MyComboBox fld = _Controls(f).OfType<MyComboBox>().First(c => c.Visible && c.Items.Cast<MyComboBoxItem>().Any(i => i.p_Value is MyFldInfo_RepNew));
                fld.SelectedItem = fld.Items.Cast<MyComboBoxItem>().First(i => i.p_Value is MyFldInfo_RepNew x && x.m_Fld.p_FldID == FldID_Main.Key_Note);
                _Controls(f).OfType<MyTextBox>().First(t => t.Visible && !t.p_TextBox.ReadOnly).p_TextBox.Text = "Basement";
                _Controls(f).OfType<MyButton>().First(b => b.Text == MyCult.GetStr(StrID.Start)).PerformClick();
                _WaitWorker(f, () => data.GetProcessStatus() == ReplaceProcessStatus.Worker_Success);
                _Press(f, "Close");
            });
            MyMainAction.OnAction(MainAction.Replace, MyTblMain.p_Key, grid);
            Assert.Equal(new[] { "MyDlg_ReplaceNew" }, m_Shown);
            Assert.Equal(new[] { "Basement", "Basement", "Side" }, keys.Select(k => _Load(k).p_Note));
            // Desc still holds the original texts, so only the chosen field was written.
            Assert.Equal(new[] { "Front", "Back", "Side" }, keys.Select(k => _Load(k).p_Desc));
        }

        [Fact]
        public void OrderUndo_SetsTheOrderAndItsKeysBackToProjected_AndUnprotectsThem()
        {
            // Sets up an ordered, protected order with two ordered, protected keys on it, so the
            // undo has something to reverse.
            MyRecMain_Order order = (MyRecMain_Order)DbM_Cluster.M.NewRec(MyTblMain.p_Order);
            order.p_LockSysID = m_LockSys.p_ID;
            order.p_Status = Status.Ord_Ordered;
            order.p_ProtectType = ProtectType.Protected;
            order.InsertRec();
            MyRecMain_Key[] keys = _Keys("Front", "Back");
            foreach (MyRecMain_Key k in keys) { k.p_OrderID = order.p_ID; k.p_Status = Status.Key_Ordered; k.p_ProtectType = ProtectType.Protected; k.UpdateRec(); }
            MyMainAction.OnAction(MainAction.ProjectChgLayout, LayoutID.Order);
            // Unlike _KeyGrid, the order grid is looked up once without polling.
            MyGrid grid = _Controls(Program.MainForm).OfType<MyGrid>().First(g => g.p_Data != null && g.p_Data.p_Rows.Count == 1 && g.p_Data.p_Rows[0] is MyRecMain_Order);
            grid.Select_All();
            // OK starts the undo, then the answer waits until the dialog closes itself with OK.
            m_Answers.Enqueue(f => { _Ctrl<Button>(f, "m_Btn_OK").PerformClick(); _WaitWorker(f, () => f.DialogResult == DialogResult.OK); });
            MyMainAction.OnAction(MainAction.OrderUndo, MyTblMain.p_Order, grid);
            Assert.Equal(new[] { "MyDlg_Order_Undo" }, m_Shown);
            MyRecMain_Order o = DbM_Cluster.M.LoadRec_ByPrimaryId<MyRecMain_Order>(order.p_ID);
            Assert.Equal((Status.Ord_Projected, ProtectType.NotProtected), (o.p_Status, o.p_ProtectType));
            Assert.All(keys, k => Assert.Equal((Status.Key_Projected, ProtectType.NotProtected), (_Load(k).p_Status, _Load(k).p_ProtectType)));
        }

        // the notes of the key highlighted in the grid, of the grid's current key and of the key the view's mask shows
        private static string[] _HighlightedCurrentAndMasksKey(MyGrid grid)
        {
            // Single requires exactly one highlighted row.
            return new[] { ((MyRecMain_Key)grid.p_Data.p_Rows.Single(r => r.GetRowSelect())).p_Note, ((MyRecMain_Key)grid.p_CurrentRow).p_Note, _MasksNote() };
        }

        private static string _MasksNote()
        {
            // The mask's private m_MaskInfo is read through reflection from the layout's first
            // module-mask control. Its note text box is the entry whose write field is Key_Note.
            var mask = (MyMaskInfo)typeof(MyCtrl_ModuleMask).GetField("m_MaskInfo", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Program.MainForm.p_LayoutHandler.GetUserCtrl_First<MyCtrl_ModuleMask>());
            return ((MyTextBox)mask.GetList_FldInfo().First(x => x.m_CtrlType == MaskCtrlType.TextBox && x.m_Fld_Write.p_FldID == FldID_Main.Key_Note).m_Ctrl).p_TextBox.Text;
        }

        [Fact]
        public void UserDefSort_MovingTheLastKeyToTheTop_IsKeptInTheSortKeys_AndTheMaskStaysOnTheHighlightedKey()
        {
            MyRecMain_Key[] keys = _Keys("A", "B", "C");
            MyGrid grid = _KeyGrid();
            // Row 1 ("B") is highlighted. In the sort dialog the last row ("C") is moved to the
            // top, so ordinal order of the stored sort keys gives C, A, B.
            grid.SelectByRows(new MyList<MyGridRowBase> { grid.p_Data.p_Rows[1] });
            m_Answers.Enqueue(f =>
            {
                MyGrid sort = _Ctrl<MyGrid>(f, "m_Grid");
                sort.SelectByRows(new MyList<MyGridRowBase> { sort.p_Data.p_Rows.Last() });
                _Controls(f).OfType<Button>().First(b => b.Text == MyCult.GetStr(StrID.Top)).PerformClick();
                _Press(f, "OK");
            });
            MyMainAction.OnAction(MainAction.UserDefSort, MyTblMain.p_Key, grid);
            Assert.Equal(new[] { "MyDlg_UserDefSort" }, m_Shown);
            Assert.Equal(new[] { "C", "A", "B" }, keys.Select(k => _Load(k)).OrderBy(k => k.p_SortKey, StringComparer.Ordinal).Select(k => k.p_Note));
            Assert.Equal(new[] { "B", "B", "B" }, _HighlightedCurrentAndMasksKey(grid));
        }

        [Fact]
        public void SortFavorite_SortsTheGrid_KeepsTheMaskOnTheHighlightedRow_AndIsKeptAsTheActiveSort()
        {
            _Keys("B", "C", "A");
            MyGrid grid = _KeyGrid();
            // A descending note sort added as a favourite. Keys inserted as B, C, A show B at row
            // 0, which stays highlighted after the grid becomes C, B, A.
            var fav = new MyCont_Sort { p_Name = "Note down" };
            fav.p_List.Add(new MyDbMaster<TblID_Main, FldID_Main>.MySortFldB(FldID_Main.Key_Note, SortFunction.Text, SortDirection.Descending));
            MyTblMain.p_Key.p_Module.p_List_Sort_Favorite.Add(fav);
            grid.SelectByRows(new MyList<MyGridRowBase> { grid.p_Data.p_Rows[0] });
            MyMainAction.OnAction(MainAction.Sett_Proj_User_Sort_Favorite, MyTblMain.p_Key, grid, fav);
            Assert.Equal(new[] { "C", "B", "A" }, grid.p_Data.p_Rows.Cast<MyRecMain_Key>().Select(k => k.p_Note));
            Assert.Equal(new[] { "B", "B", "B" }, _HighlightedCurrentAndMasksKey(grid));
            // The active sort's name is read back from the user's stored template, which shows it
            // was saved.
            Assert.Equal("Note down", DbM_Cluster.M.LoadRec_ByPrimaryId<MyRecMain_User>(DbM_Cluster.M.p_Rec_User.p_ID).p_Container.p_Template.p_ModuleDict[TblID_Main.Key].p_Sort_Active.p_Name);
        }

        [Fact]
        public void ConsolidateFavorite_GroupsTheRowsWithTheirQuantities_KeptOverASettingsSave_AndRestoreBringsTheKeysBack()
        {
            // Three keys each with quantity 2. Consolidating by note and quantity sums the two A
            // rows to A:4 and leaves B:2.
            foreach (MyRecMain_Key k in _Keys("A", "B", "A")) { k.p_Quantity = 2; k.UpdateRec(); }
            MyGrid grid = _KeyGrid();
            var cons = MyCont_Cons.New(new MyList<MyFldMain> { MyFldMain.Get(FldID_Main.Key_Note), MyFldMain.Get(FldID_Main.Key_Quantity) });
            MyMainAction.OnAction(MainAction.Sett_Proj_User_Consolidate_Favorite_All, MyTblMain.p_Key, grid, cons);
            var rows = grid.p_Data.p_Rows.Cast<MyRecMain_Consolidate>().Where(r => r.p_Rec != null).ToList();
            Assert.Equal(new[] { "A:4", "B:2" }, rows.Select(r => r.GetCellInfo(MyFldMain.Get(FldID_Main.Key_Note)).m_Text1 + ":" + r.GetCellInfo(MyFldMain.Get(FldID_Main.Key_Quantity)).m_Text1));
            // a user-settings dialog's OK (it asks every view to re-sort) leaves the consolidated list as it is
            m_Answers.Enqueue(f => _Press(f, "OK"));
            MyMainAction.OnAction(MainAction.Sett_Proj_User_Grid, MyTblMain.p_Key);
            Assert.Equal(new[] { "MyDlg_ProjSettUser" }, m_Shown);
            Assert.Equal(rows, grid.p_Data.p_Rows.Cast<MyRecMain_Consolidate>().Where(r => r.p_Rec != null));
            // a consolidated row is no record: a click on it and a quick find that leaves it alone leave the mask empty
            grid.SelectByRows(new MyList<MyGridRowBase> { rows[1] });
            Assert.Equal("", _MasksNote());
            var find = _Controls(Program.MainForm).OfType<MyTextBox_ToolStripFind>().Single(c => c.Visible);
            find.p_TextBox.Text = "B";
            find.OnClick();
            // Quick find "B" switches the grid to Consolidate_Find, showing only the B row with
            // the mask still empty. A second OnClick follows before the actions below.
            Assert.Equal((GridSwapMode.Consolidate_Find, rows[1], ""), (grid.GetSwapMode(), grid.p_Data.p_Rows.Single(), _MasksNote()));
            find.OnClick();
            // from the consolidated list a status change (a record's action) is refused, and Print prints the consolidation
            PrintDataMode mode = PrintDataMode.Standard;
            // The print answer records the dialog data's mode and cancels. StatusChg opens no
            // dialog, so m_Shown gains only MyDlg_Print.
            m_Answers.Enqueue(f => { mode = ((MyForm)f).DataAs<MyDlgData_Print>().p_Mode; f.DialogResult = DialogResult.Cancel; });
            MyCtrl_ModuleMask view = Program.MainForm.p_LayoutHandler.GetUserCtrl_First<MyCtrl_ModuleMask>();
            view.OnContextAction(MainAction.StatusChg, grid);
            view.OnContextAction(MainAction.Print, grid);
            Assert.Equal(new[] { "MyDlg_ProjSettUser", "MyDlg_Print" }, m_Shown);
            Assert.Equal(PrintDataMode.Consolidate, mode);
            MyMainAction.OnAction(MainAction.Sett_Proj_User_Consolidate_Restore, MyTblMain.p_Key, grid);
            // After restore the grid again holds the three key records.
            Assert.Equal(3, grid.p_Data.p_Rows.OfType<MyRecMain_Key>().Count());
        }

        // without the licence's KeyLink right (the grace period's New_Standard licence of a KeyMag installation holds none) structure edits are refused
        [Fact]
        public void StructEdit_WithoutTheKeyLinkRight_IsRefusedWithTheLicenceMessage()
        {
            // The lock system's cache item yields the structure data for keys. New1_ByBtn is
            // answered with OK, and m_Shown holds the licence text because tiny message boxes are
            // recorded by their primary text.
            Assert.False(MyLicLoader.Stat.HasRight_KeyLink);
            Assert.True(MyLockSys_Cache.TryGet(m_LockSys, out MyLockSys_CacheItem cache));
            var stu = (MyCtrlData_Struct)cache.AddItem(LayoutID.LockSys_StructItem, LayoutID.LockSys_StructMatrix, KeyMagic.UserControls.StructItemID.Key, 0, 0)[0];
            m_Answers.Enqueue(f => f.DialogResult = DialogResult.OK);
            stu.OnEvent(Event.New1_ByBtn);
            Assert.Equal(new[] { MyCult.GetStr(StrID.InfoCtrl_NoStuLicense) }, m_Shown);
            Assert.Empty(DbM_Cluster.M.LoadList_All(MyTblMain.p_Key));
        }
    }
}
