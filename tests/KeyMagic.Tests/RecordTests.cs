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
using KeyMagic.UserControls;
using Xunit;

namespace KeyMagic.Tests
{
    public class RecordTests : IDisposable
    {
        private readonly string m_Root = Path.Combine(Path.GetTempPath(), "km_rec_" + Path.GetRandomFileName());
        private readonly List<string> m_Shown = new List<string>();
        private Queue<Action<Form>> m_Answers = new Queue<Action<Form>>();
        private Form m_LastAnswered;

        public RecordTests()
        {
            Directory.CreateDirectory(m_Root);
            MyEnvironment.MainThread = Thread.CurrentThread;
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
            var res = (MyDbResult)m.Invoke(null, new object[] { _File("rec.dkdb"), false, DbP_Cluster.GetRec_Template_Light_User_LoggedIn() });
            Assert.True(res.IsSuccess, res.m_Result + ": " + res.m_Msg);
            // painting a grid that holds main records ends the process with SIGSEGV under Mono/Xvfb: the views work hidden
            Program.MainForm.Hide();
        }

        public void Dispose()
        {
            Application.Idle -= _OnIdle;
            MyTblMain.p_LockSys.p_Module.p_CurrRecID = 0;
            Program.MainForm.Dispose();
            DbM_Cluster.Close();
            MyDb_Cluster.Close();
            DbP_Cluster.User_LoggedIn = null;
            Directory.Delete(m_Root, true);
        }

        private string _File(string Name) => Path.Combine(m_Root, Name);

        // answers the modal dialogs in turn: each answer sets the dialog's controls and presses a button; none cancels
        private void _Answer(params Action<Form>[] Answers) => m_Answers = new Queue<Action<Form>>(Answers);

        private void _OnIdle(object Sender, EventArgs E)
        {
            Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal && x.Visible && x != m_LastAnswered);
            if (f == null) return;
            m_LastAnswered = f;
            m_Shown.Add(f is MyDlg_MsgBoxTiny tiny ? tiny.p_Data.p_Primary : f.GetType().Name + ": " + f.Text);
            try { if (m_Answers.Count > 0) m_Answers.Dequeue()(f); else f.DialogResult = DialogResult.Cancel; }
            catch (Exception ex) { m_Shown.Add(ex.ToString()); f.DialogResult = DialogResult.Cancel; }
            if (f.DialogResult != DialogResult.None) return;
            m_Shown.Add("refused: " + string.Join("|", _All(f).OfType<MyTextBox>().Where(c => c.Visible).Select(c => c.Text)));
            f.DialogResult = DialogResult.Cancel;
        }

        private static IEnumerable<Control> _All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(_All(x)));

        // the named control, by its Name or by the field of the view that holds it
        private static T _Ctrl<T>(Form f, string Name) where T : Control => (T)(f.Controls.Find(Name, true).FirstOrDefault() ?? _All(f).Select(c => c.GetType().GetField(Name, BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(c)).First(x => x != null));
        private static void _Press(Form f, string Btn) => _Ctrl<Button>(f, "m_Btn_" + Btn).PerformClick();

        private static MyCtrl_ModuleMask _View(LayoutID ID)
        {
            MyMainAction.OnAction(MainAction.ProjectChgLayout, ID);
            return Program.MainForm.p_LayoutHandler.GetUserCtrl_First<MyCtrl_ModuleMask>();
        }

        private static MyRecMain_LockSys _LockSys()
        {
            MyRecMain_LockSys ls = DbM_Cluster.M.NewRec_LockSys(SystemType.Other, StuPlanningType.Conventional);
            ls.InsertRec();
            MyTblMain.p_LockSys.p_Module.p_CurrRecID = ls.p_ID;
            return ls;
        }

        private static MyRecMain_Key _Key(MyRecMain_LockSys ls, string Desc)
        {
            MyRecMain_Key k = DbM_Cluster.M.NewRec_Key(ls.p_ID);
            k.p_Desc = Desc;
            k.InsertRec();
            return k;
        }

        private static MyCtrl_ModuleMask _Keys(params string[] Desc)
        {
            MyRecMain_LockSys ls = _LockSys();
            foreach (string d in Desc) _Key(ls, d);
            MyCtrl_ModuleMask view = _View(LayoutID.Key);
            view.OnHeavyLoadData(false);
            view.p_Grid.Select_First();
            return view;
        }

        // fills the new lock system dialog: a planning that needs no KeyLink right, a category, number and description
        private static Action<Form> _LockSysDlg(string Number) => f =>
        {
            _Ctrl<ComboBox>(f, "m_ComboBox_Planning").SelectedItem = StuPlanningType.Conventional_E;
            _Ctrl<ComboBox>(f, "m_ComboBox_ObjCat").SelectedItem = LockSys_ObjCat.ObjCat_NotDefined;
            _Ctrl<MyTextBox>(f, "m_TextBox_Number").p_TextBox.Text = Number;
            _Ctrl<MyTextBox>(f, "m_TextBox_SystemDesc").p_TextBox.Text = "Main building";
            _Press(f, "OK");
        };

        [Fact]
        public void RecNew_LockSys_SavesTheDialogsNumberAndDesc_AndAnEmptyNumberIsRefused()
        {
            MyCtrl_ModuleMask view = _View(LayoutID.LockSys);
            _Answer(_LockSysDlg(" "), f => f.DialogResult = DialogResult.OK);
            view.OnContextAction(MainAction.RecNew, null);
            Assert.Empty(DbM_Cluster.M.LoadList_All(MyTblMain.p_LockSys));
            Assert.StartsWith("refused", m_Shown.Last());
            _Answer(_LockSysDlg("LS-1"));
            view.OnContextAction(MainAction.RecNew, null);
            Assert.True(DbM_Cluster.M.LoadList_All(MyTblMain.p_LockSys).Count == 1, string.Join("\n", m_Shown));
            MyRecMain_LockSys ls = DbM_Cluster.M.LoadList_All(MyTblMain.p_LockSys).Cast<MyRecMain_LockSys>().Single();
            Assert.Equal("LS-1", ls.p_Number);
            Assert.Equal("Main building", ls.p_SystemDesc);
            Assert.Equal(1, view.p_Grid.p_Count);
        }

        [Fact]
        public void RecNextAndPrev_MoveTheCurrentRow()
        {
            MyCtrl_ModuleMask view = _Keys("A", "B");
            MyGridRowBase first = view.p_Grid.p_CurrentRow;
            view.OnContextAction(MainAction.RecNext, null);
            Assert.NotSame(first, view.p_Grid.p_CurrentRow);
            view.OnContextAction(MainAction.RecPrev, null);
            Assert.Same(first, view.p_Grid.p_CurrentRow);
        }

        [Fact]
        public void ClipBoardCopy_HasTheHeaderLine_AndSemicolonRows()
        {
            MyCtrl_ModuleMask view = _Keys("A", "B");
            view.OnContextAction(MainAction.SelectAll, null);
            Assert.Equal(2, view.p_Grid.p_SelectedCount);
            view.OnContextAction(MainAction.Grid_ClipBoard_Copy, null);
            string[] lines = Clipboard.GetText().Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(3, lines.Length);
            Assert.Contains(";", lines[1]);
        }
    }
}
