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
using KeyMagic.Threading;
using Xunit;

namespace KeyMagic.Tests
{
    // jobs 40 (find) and 50 (status change with journal) of JOBS.md through MyMainAction on the key view's grid, with the dialog each opens answered as a user would
    public class FindReplaceStatusTests : IDisposable
    {
        private readonly string m_Root = Path.Combine(Path.GetTempPath(), "km_frs_" + Path.GetRandomFileName());
        private readonly List<string> m_Shown = new List<string>();
        private Queue<Action<Form>> m_Answers = new Queue<Action<Form>>();
        private Form m_LastAnswered;
        private MyRecMain_LockSys m_LockSys;

        public FindReplaceStatusTests()
        {
            Directory.CreateDirectory(m_Root);            MyEnvironment.MainThread = Thread.CurrentThread;
            MyThreadPool.p_ThreadPool = new MyThreadPool();
            MyCultureInfos.Init(CultureInfo.CurrentUICulture);
            MyLocation.Init_StartUp(CultureInfo.CurrentCulture);
            MyDb_Cluster.Init();
            ZipFile.ExtractToDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/WebServer/data/customer/2/appdata/keymag/appdata_1.0.0.0_1.0.1.0.zip"), m_Root);
            Assert.True(DbP_Cluster.Sys_Open_MultiprocessReadOnly(_File("appdata_1.0.0.0_1.0.1.0.dksdb")).IsSuccess);
            Assert.True(DbP_Cluster.Cus_CreateOrOpen(_File("custdata.dksdb")).IsSuccess);
            Assert.True(DbU_Cluster.CreateOrOpen(_File("WndUserData.dksdb")).IsSuccess);
            MyEnvironment.p_HasConfig = false;
            DbU_Cluster.SetPath(PathIndex.Backup, _File("backup"));
            MyEnvironment.MainForm = Program.MainForm = new MainForm();
            Application.Idle += _OnIdle;
            Program.MainForm.Show();
            MethodInfo m = typeof(MyMainAction).GetMethod("_New", BindingFlags.NonPublic | BindingFlags.Static);
            var res = (MyDbResult)m.Invoke(null, new object[] { _File("p.dkdb"), false, DbP_Cluster.GetRec_Template_Light_User_LoggedIn() });
            Assert.True(res.IsSuccess, res.m_Msg);
            m_LockSys = DbM_Cluster.M.NewRec_LockSys(SystemType.Other, StuPlanningType.Conventional);
            m_LockSys.InsertRec();
        }

        public void Dispose()
        {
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
            Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal && x.Visible && x != m_LastAnswered);
            if (f == null) return;
            m_LastAnswered = f;
            m_Shown.Add(f is MyDlg_MsgBoxTiny tiny ? tiny.p_Data.p_Primary : f.GetType().Name);
            if (m_Answers.Count > 0) try { m_Answers.Dequeue()(f); } catch (Exception x) { m_Shown.Add(x.ToString()); f.DialogResult = DialogResult.Cancel; }
            else f.DialogResult = DialogResult.Cancel;
        }

        private static IEnumerable<Control> _Controls(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(_Controls(x)));
        private static T _Ctrl<T>(Form f, string Name) where T : Control => (T)f.Controls.Find(Name, true)[0];
        // presses the button; a dialog that stays open (nothing found, a refused input) is aborted so the test cannot hang
        private static void _Press(Form f, string Btn) { _Ctrl<Button>(f, "m_Btn_" + Btn).PerformClick(); if (f.DialogResult == DialogResult.None) f.DialogResult = DialogResult.Abort; }

        private MyRecMain_Key[] _Keys(params string[] Descs)
        {
            return Descs.Select(d => { MyRecMain_Key k = DbM_Cluster.M.NewRec_Key(m_LockSys.p_ID); k.p_Desc = k.p_Note = d; k.InsertRec(); return k; }).ToArray();
        }

        // the key module's view, as Project > Keys shows it, with its grid of keys all selected
        private MyGrid _KeyGrid()
        {
            MyMainAction.OnAction(MainAction.ProjectChgLayout, LayoutID.Key);
            MyGrid grid = null;
            for (int i = 0; i < 100 && grid == null; i++, Application.DoEvents(), Thread.Sleep(50))
                grid = _Controls(Program.MainForm).OfType<MyGrid>().FirstOrDefault(g => g.p_Data != null && g.p_Data.p_Rows.Count > 0 && g.p_Data.p_Rows[0] is MyRecMain_Key);
            grid.Select_All();
            return grid;
        }

        private static MyRecMain_Key _Load(MyRecMain_Key k) => DbM_Cluster.M.LoadRec_ByPrimaryId<MyRecMain_Key>(k.p_ID);

        [Fact]
        public void StatusChg_OfSelectedKeys_SavesTheStatus_AndWritesAJournalRecordEach_ButOffersNoIssuedForUnreservedKeys()
        {
            MyRecMain_Key[] keys = _Keys("Front", "Back");
            MyGrid grid = _KeyGrid();
            List<Status> offered = null;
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
            Assert.Equal(2, DbM_Cluster.M.LoadList_All(MyTblMain.p_JourKey).Count);
        }

        [Fact]
        public void Find_WithAWildcardInTheNote_SelectsTheMatchingKeys()
        {
            MyRecMain_Key[] keys = _Keys("Front door", "Back door", "Front gate");
            MyGrid grid = _KeyGrid();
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
    }
}
