using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using CoolPrintPreview;
using KeyMagic.UserControls;
using KeyMagic.UserControls.MyProjSettList;
using KeyMagic.UserControls.MyProjSettSort;
using KeyMagic.Print;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Dialogs;
using KeyMagic.Sources.Printing;
using KeyMagic.Sources.Forms_and_Controls;
using KeyMagic.Threading;
using Xunit;

namespace KeyMagic.Tests
{
    public class PrintTests : IDisposable
    {
        private readonly string m_Root = Path.Combine(Path.GetTempPath(), "km_print_" + Path.GetRandomFileName());
        private readonly List<string> m_Shown = new List<string>();
        private Action<Form> m_Step;
        private Form m_LastAnswered;

        public PrintTests()
        {
            Directory.CreateDirectory(m_Root);
            MyEnvironment.MainThread = Thread.CurrentThread; MyThreadPool.p_ThreadPool = new MyThreadPool();
            MyCultureInfos.Init(CultureInfo.CurrentUICulture); MyLocation.Init_StartUp(CultureInfo.CurrentCulture); MyDb_Cluster.Init();
            ZipFile.ExtractToDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/WebServer/data/customer/2/appdata/keymag/appdata_1.0.0.0_1.0.1.0.zip"), m_Root);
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
            Directory.Delete(m_Root, true);
        }

        private string _File(string Name) => Path.Combine(m_Root, Name);

        // the first dialog of the program's own gets the step (set its controls, press a button); any other is cancelled
        private void _Steps(Action<Form> Step) => m_Step = Step;
        private void _OnIdle(object Sender, EventArgs E)
        {
            Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal && x.Visible && x != m_LastAnswered);
            if (f == null) return;
            m_LastAnswered = f;
            m_Shown.Add(f is MyDlg_MsgBoxTiny tiny ? tiny.p_Data.p_Primary : f is MyForm ? f.GetType().Name : string.Join("|", f.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Select(x => x.GetValue(f)).OfType<string>()));
            Action<Form> step = f is MyForm ? m_Step : null; m_Step = null;
            if (step != null) step(f); else f.DialogResult = DialogResult.Cancel;
        }

        private static T _Field<T>(object o, string Name) => (T)o.GetType().GetField(Name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        private static void _Click(Form f, string Btn) => _Field<Button>(f, Btn).PerformClick();
        private static IEnumerable<Control> _Controls(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(_Controls(x)));
        private static T _Ctrl<T>(Form f) => _Controls(f).OfType<T>().Single();

        // what Project > New reaches after its file dialog
        private void _New(string Name) => Assert.True(((MyDbResult)typeof(MyMainAction).GetMethod("_New", BindingFlags.NonPublic | BindingFlags.Static)
            .Invoke(null, new object[] { _File(Name), false, DbP_Cluster.GetRec_Template_Light_User_LoggedIn() })).IsSuccess);

        private static MyList<MyCont_Docu> _Docus(MyCont_AllUser_Template t) => new MyList<MyCont_Docu>(t.p_Dict_Docu.Values.SelectMany(x => x)
            .Where(d => MyCont_Docu.Type2Class(d.p_Type) == DocuClassType.List || MyCont_Docu.Type2Class(d.p_Type) == DocuClassType.Letter || MyCont_Docu.Type2Class(d.p_Type) == DocuClassType.Order));

        [Fact]
        public void Templates_FromTheAppData_HoldATableObjectPerListLetterAndOrderDocument()
        {
            var docus = _Docus(DbP_Cluster.LoadRec_Template(DbP_Cluster.User_LoggedIn.p_Template_Guid).p_Container.p_AllUser_Template);
            Assert.NotEmpty(docus);
            Assert.All(docus, d => Assert.Single(d.p_Dict_Obj[DocuObjPos.Table].OfType<MyCont_DocuObjTbl>()));
        }

        [Fact]
        public void ProjDocuments_DialogOpens_AndSavesTheTemplate()
        {
            _New("docu.dkdb");
            Guid changed = Guid.Empty;
            _Steps(f =>
            {
                var data = (MyDlgData_ProjSettAllUser)f.GetType().GetProperty("p_Data", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
                MyCont_Docu docu = data.p_AllUserData.p_SortedDocuDict[DocuClassType.List].Values.First().First().p_Docu;
                changed = docu.p_Guid; docu.p_Landscape = true; docu.p_Name = "Changed list";
                docu.p_Dict_Obj[DocuObjPos.Table].OfType<MyCont_DocuObjTbl>().Single().p_List_Tbl[0].p_Font = "Courier New; 14pt";
                _Click(f, "m_Btn_OK");
            });
            MyMainAction.OnAction(MainAction.Sett_Proj_UserAll_Docu, DocuClassType.List);
            Assert.Equal(new[] { "MyDlg_ProjSettAllUser" }, m_Shown);
            // read back from the project file
            var docus = _Docus(DbM_Cluster.M.LoadList_All(MyTblMain.p_System).Cast<MyRecMain_System>().Single().p_Container.p_Template);
            Assert.All(docus, d => Assert.Single(d.p_Dict_Obj[DocuObjPos.Table]));
            MyCont_Docu saved = docus.Single(d => d.p_Guid == changed);
            Assert.True(saved.p_Landscape);
            Assert.Equal("Changed list", saved.p_Name);
            Assert.Equal("Courier New; 14pt", ((MyCont_DocuObjTbl)saved.p_Dict_Obj[DocuObjPos.Table][0]).p_List_Tbl[0].p_Font);
        }

        // the preview renders the key list's page; its text can't be read back (libgdiplus leaves pages drawn in millimetre units blank), the records it prints can
        [Fact]
        public void KeyList_PrintDialog_PreviewRendersAPageOfTheSelectedKeys()
        {
            _New("print.dkdb");
            MyRecMain_LockSys lockSys = DbM_Cluster.M.NewRec_LockSys(SystemType.Other, StuPlanningType.Conventional);
            lockSys.InsertRec();
            MyRecMain_Key key = DbM_Cluster.M.NewRec_Key(lockSys.p_ID);
            key.p_Desc = "Front door";
            key.InsertRec();
            int pages = 0; MyPrintDoc doc = null;
            _Steps(f =>
            {
                var preview = _Controls(f).OfType<MyCtrl_Print_Preview>().Single();
                preview.RenderPreview(true);
                pages = _Field<CoolPrintPreviewControl>(preview, "m_Preview").PageCount;
                doc = _Field<MyPrintDoc>(preview, "m_RenderedDoc");
                _Click(f, "m_Btn_Cancel");
            });
            MyMainAction.OnAction(MainAction.Print, MyTblMain.p_Key, key);
            Assert.Equal(new[] { "MyDlg_Print" }, m_Shown);
            Assert.Equal(1, pages);
            Assert.Equal(DocuClassType.List, doc.p_Docu.p_Class);
            MyCont_Tbl tbl = doc.p_Docu.p_Dict_Obj[DocuObjPos.Table].OfType<MyCont_DocuObjTbl>().Single().p_List_Tbl[0];
            MyTblRec rec = doc.GetDocData().GetList(true).Single().GetTblRecList(tbl.p_Type).p_List.Single();
            Assert.Equal("Front door", ((MyRecMain_Key)rec.p_Rec).p_Desc);
        }
    }
}
