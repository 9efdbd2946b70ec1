/*
 * Integration tests that create a project, add key and person records, and drive the print and
 * settings dialogs through the real main form. Each test instance extracts the app data into its
 * own temp folder, opens the system, customer and user databases, shows the main form and hooks
 * Application.Idle. _OnIdle answers each new modal dialog once: it records a name for it in
 * m_Shown and runs the armed step on a MyForm dialog or cancels the dialog otherwise. A step can
 * arm the next step for a dialog that it opens. _PrintDlg selects a document in the print dialog
 * and reads or prints its preview, and _PrintPdf also reads back the text of the PDF the printer
 * writes. The tests assert both the results and the order of the dialogs.
 */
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
        /// <summary>
        /// xUnit creates an instance per test, so each test gets its own folder and databases.
        /// </summary>
        private readonly string m_Root = Path.Combine(Path.GetTempPath(), "km_print_" + Path.GetRandomFileName());
        /// <summary>
        /// Holds one entry per answered dialog, in the order the dialogs were handled.
        /// </summary>
        private readonly List<string> m_Shown = new List<string>();
        /// <summary>
        /// A one-shot step that is cleared as soon as a dialog takes it.
        /// </summary>
        private Action<Form> m_Step;
        /// <summary>
        /// Idle fires repeatedly while a dialog is open, so this set keeps any dialog from being
        /// handled twice.
        /// </summary>
        private readonly HashSet<Form> m_Answered = new HashSet<Form>();

        public PrintTests()
        {
            Directory.CreateDirectory(m_Root);
            MyEnvironment.MainThread = Thread.CurrentThread; MyThreadPool.p_ThreadPool = new MyThreadPool();
            MyCultureInfos.Init(CultureInfo.CurrentUICulture); MyLocation.Init_StartUp(CultureInfo.CurrentCulture); MyDb_Cluster.Init();
            TestLicense.Start_FirstInstallation();
            // The zip path is resolved relative to the test binary folder and extracted into this
            // test's folder.
            ZipFile.ExtractToDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/WebServer/data/customer/2/appdata/keymag/appdata_1.0.0.0_1.0.1.0.zip"), m_Root);
            // The && chain skips the later opens once one fails, and the assertion then fails.
            Assert.True(DbP_Cluster.Sys_Open_MultiprocessReadOnly(_File("appdata_1.0.0.0_1.0.1.0.dksdb")).IsSuccess
                && DbP_Cluster.Cus_CreateOrOpen(_File("custdata.dksdb")).IsSuccess && DbU_Cluster.CreateOrOpen(_File("WndUserData.dksdb")).IsSuccess);
            // p_HasConfig is a static flag that MyPath.LoadConfig sets to true, so it is reset
            // here. Backups are redirected into the temp folder.
            MyEnvironment.p_HasConfig = false; DbU_Cluster.SetPath(PathIndex.Backup, _File("backup"));
            MyEnvironment.MainForm = Program.MainForm = new MainForm();
            // Idle is hooked before any action runs, so dialogs opened later are answered from
            // inside their own modal loop.
            Application.Idle += _OnIdle; Program.MainForm.Show();
        }

        public void Dispose()
        {
            // The handler is removed before the main form is disposed.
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
            // LastOrDefault takes the most recently opened unanswered modal form, so a question
            // shown over the print dialog is handled before the print dialog itself.
            Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal && x.Visible && !m_Answered.Contains(x));
            if (f == null) return;
            m_Answered.Add(f);
            // A tiny message box is logged by its primary text, a MyForm by its type name, and any
            // other form by its non-public string fields joined with "|".
            m_Shown.Add(f is MyDlg_MsgBoxTiny tiny ? tiny.p_Data.p_Primary : f is MyForm ? f.GetType().Name : string.Join("|", f.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Select(x => x.GetValue(f)).OfType<string>()));
            // m_Step is cleared even when the dialog is not a MyForm, so each armed step is used
            // at most once.
            Action<Form> step = f is MyForm ? m_Step : null; m_Step = null;
            // Without a step, setting DialogResult to Cancel closes the modal dialog.
            if (step != null) step(f); else f.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// This reads a non-public instance field by name through reflection, and throws if the
        /// field does not exist.
        /// </summary>
        private static T _Field<T>(object o, string Name) => (T)o.GetType().GetField(Name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        private static void _Click(Form f, string Btn) => _Field<Button>(f, Btn).PerformClick();
        /// <summary>
        /// Flattens the control tree depth-first, like _All in the message box tests.
        /// </summary>
        private static IEnumerable<Control> _Controls(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(_Controls(x)));
        /// <summary>
        /// Single throws unless the form holds exactly one control of type T.
        /// </summary>
        private static T _Ctrl<T>(Form f) => _Controls(f).OfType<T>().Single();
        private static IEnumerable<TreeNode> _Nodes(TreeNodeCollection n) => n.Cast<TreeNode>().SelectMany(x => new[] { x }.Concat(_Nodes(x.Nodes)));

        // what Project > New reaches after its file dialog
        private void _New(string Name) => Assert.True(((MyDbResult)typeof(MyMainAction).GetMethod("_New", BindingFlags.NonPublic | BindingFlags.Static)
            .Invoke(null, new object[] { _File(Name), false, DbP_Cluster.GetRec_Template_Light_User_LoggedIn() })).IsSuccess);

        /// <summary>
        /// Flattens the lists in the template's document dictionary and keeps only the list, letter
        /// and order documents.
        /// </summary>
        private static MyList<MyCont_Docu> _Docus(MyCont_AllUser_Template t) => new MyList<MyCont_Docu>(t.p_Dict_Docu.Values.SelectMany(x => x)
            .Where(d => MyCont_Docu.Type2Class(d.p_Type) == DocuClassType.List || MyCont_Docu.Type2Class(d.p_Type) == DocuClassType.Letter || MyCont_Docu.Type2Class(d.p_Type) == DocuClassType.Order));

        [Fact]
        public void Templates_FromTheAppData_HoldATableObjectPerListLetterAndOrderDocument()
        {
            // The template belongs to the logged-in user and is loaded from the app data database.
            var docus = _Docus(DbP_Cluster.LoadRec_Template(DbP_Cluster.User_LoggedIn.p_Template_Guid).p_Container.p_AllUser_Template);
            Assert.NotEmpty(docus);
            // Every such document must hold exactly one table object at the Table position.
            Assert.All(docus, d => Assert.Single(d.p_Dict_Obj[DocuObjPos.Table].OfType<MyCont_DocuObjTbl>()));
        }

        [Fact]
        public void ProjDocuments_DialogOpens_NamesTheListsFields_AndSavesTheTemplate()
        {
            _New("docu.dkdb");
            Guid changed = Guid.Empty;
            List<string> fields = null;
            _Steps(f =>
            {
                // The dialog's data is a non-public property, so it is read through reflection.
                var data = (MyDlgData_ProjSettAllUser)f.GetType().GetProperty("p_Data", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
                var list = (MyPrintDocList)data.p_AllUserData.p_SortedDocuDict[DocuClassType.List].Values.First().First();
                // The list document is initialized before its grid rows are read.
                list.Ensure_Initialization();
                // The first column's text of each row is taken as a field name. The test expects a
                // non-empty list with no blank names.
                fields = list.p_MainGridData2.p_Rows.Select(r => r.GetCellInfo(list.p_MainGridData2.p_Columns[0]).m_Text1).ToList();
                MyCont_Docu docu = data.p_AllUserData.p_SortedDocuDict[DocuClassType.List].Values.First().First().p_Docu;
                // The document's Guid is kept so that the same document can be found after reading
                // it back from the project.
                changed = docu.p_Guid; docu.p_Landscape = true; docu.p_Name = "Changed list";
                docu.p_Dict_Obj[DocuObjPos.Table].OfType<MyCont_DocuObjTbl>().Single().p_List_Tbl[0].p_Font = "Courier New; 14pt";
                // Clicking OK saves the changes and closes the dialog, which lets OnAction return.
                _Click(f, "m_Btn_OK");
            });
            MyMainAction.OnAction(MainAction.Sett_Proj_UserAll_Docu, DocuClassType.List);
            Assert.Equal(new[] { "MyDlg_ProjSettAllUser" }, m_Shown);
            Assert.NotEmpty(fields);
            Assert.DoesNotContain(string.Empty, fields);
            // read back from the project file
            var docus = _Docus(DbM_Cluster.M.LoadList_All(MyTblMain.p_System).Cast<MyRecMain_System>().Single().p_Container.p_Template);
            // Single here covers every object at the Table position, so no other object may have
            // been added there.
            Assert.All(docus, d => Assert.Single(d.p_Dict_Obj[DocuObjPos.Table]));
            MyCont_Docu saved = docus.Single(d => d.p_Guid == changed);
            Assert.True(saved.p_Landscape);
            Assert.Equal("Changed list", saved.p_Name);
            Assert.Equal("Courier New; 14pt", ((MyCont_DocuObjTbl)saved.p_Dict_Obj[DocuObjPos.Table][0]).p_List_Tbl[0].p_Font);
        }

        /// <summary>
        /// Keys need a lock system, so one is inserted first. Then one key is inserted per number,
        /// and the keys are returned in the order given.
        /// </summary>
        private MyList<MyGridRowBase> _Keys(params string[] Numbers)
        {
            MyRecMain_LockSys lockSys = DbM_Cluster.M.NewRec_LockSys(SystemType.Other, StuPlanningType.Conventional);
            lockSys.InsertRec();
            var keys = new MyList<MyGridRowBase>();
            foreach (string no in Numbers)
            {
                MyRecMain_Key key = DbM_Cluster.M.NewRec_Key(lockSys.p_ID);
                key.p_ContNo = no;
                key.InsertRec();
                keys.Add(key);
            }
            return keys;
        }

        // the print dialog for the records (keys unless Tbl is given), its tree on the first document of the class (or of the Type);
        // Show gets its preview's page, Print prints it and a question it asks gets the Answer
        private void _PrintDlg(IEnumerable<MyGridRowBase> Recs, DocuClassType Class, Action<Image> Show, bool Print = false, MyTblMain Tbl = null, DocuType Type = DocuType.Unknown, StrID Answer = StrID.Yes)
        {
            _Steps(f =>
            {
                TreeView tree = _Controls(f).OfType<TreeView>().First();
                // The node chosen is the first leaf whose layout holds a print document of the
                // requested class, and DocuType.Unknown accepts any type. First throws if no node
                // matches.
                tree.SelectedNode = _Nodes(tree.Nodes).First(n => n.Nodes.Count == 0 && ((MyLayout)n.Tag).FindParam<MyPrintDoc>()?.p_Docu is MyCont_Docu d && d.p_Class == Class && (Type == DocuType.Unknown || d.p_Type == Type));
                // The preview control is a private field of the print preview user control.
                var preview = _Field<CoolPrintPreviewControl>(_Ctrl<MyCtrl_Print_Preview>(f), "m_Preview");
                Show?.Invoke(preview.PageImages[0]);
                // This arms the step for the next dialog. If that dialog is a message box, a no-op
                // step is armed for the wait dialog that follows, so the wait dialog is not
                // cancelled, and then the Answer button is clicked.
                _Steps(q => { if (q is MyDlg_MsgBox) { _Steps(w => { }); _Controls(q).OfType<Button>().Single(b => b.Text == MyCult.GetStr(Answer)).PerformClick(); } });
                // Cancel only closes the dialog after the preview has been read, while Print
                // starts the printout.
                _Click(f, Print ? "m_Btn_Print" : "m_Btn_Cancel");
            });
            // Records are printed from the key table unless Tbl is given.
            MyMainAction.OnAction(MainAction.Print, Tbl ?? MyTblMain.p_Key, new MyList<MyGridRowBase>(Recs));
        }

        // printed to the system's default printer, CUPS's PDF printer: the text of the file it writes
        private string _PrintPdf(IEnumerable<MyGridRowBase> Recs, DocuClassType Class, MyTblMain Tbl = null, DocuType Type = DocuType.Unknown, StrID Answer = StrID.Yes)
        {
            // The PDF printer writes its files to a PDF folder under HOME.
            string dir = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF"), pdf = null;
            // Starting one second early lets a file written within the same second still count as
            // new.
            DateTime start = DateTime.Now.AddSeconds(-1);
            _PrintDlg(Recs, Class, null, true, Tbl, Type, Answer);
            // The folder is polled up to 120 times, 500 ms apart, for about 60 seconds in total.
            // The sleep runs after each check.
            for (int i = 0; i < 120 && pdf == null; i++, Thread.Sleep(500))
                pdf = Directory.Exists(dir) ? Directory.GetFiles(dir, "*.pdf").FirstOrDefault(x => File.GetLastWriteTime(x) > start) : null;
            Assert.NotNull(pdf);
            long len = 0;
            // The loop waits until the file size is non-zero and unchanged between two reads taken
            // one second apart, for up to 60 tries.
            for (int i = 0; i < 60 && (len == 0 || len != new FileInfo(pdf).Length); i++) { len = new FileInfo(pdf).Length; Thread.Sleep(1000); }
            // The text tool keeps the page layout with -layout, and "-" sends its output to
            // standard output, which is read here.
            var pdftotext = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("pdftotext", "-layout \"" + pdf + "\" -") { RedirectStandardOutput = true, UseShellExecute = false });
            string text = pdftotext.StandardOutput.ReadToEnd();
            File.Delete(pdf);
            return text;
        }

        /// <summary>
        /// Samples every second pixel in both directions and counts those with brightness below
        /// 0.5. An 800×1100 page gives 400×550 = 220000 samples.
        /// </summary>
        private static int _Dark(Image Page) => Enumerable.Range(0, Page.Width / 2).SelectMany(x => Enumerable.Range(0, Page.Height / 2).Select(y => ((Bitmap)Page).GetPixel(x * 2, y * 2))).Count(c => c.GetBrightness() < 0.5);

        [Fact]
        public void KeyList_OfThreeKeys_PreviewDrawsThePage_AndPrintsTheirNumbersToThePdfPrinter()
        {
            _New("print3.dkdb");
            var keys = _Keys("K-701", "K-702", "K-703");
            int dark = 0;
            // This run is a preview only, because the step clicks Cancel.
            _PrintDlg(keys, DocuClassType.List, page => dark = _Dark(page));
            Assert.True(dark > 100);
            string text = _PrintPdf(keys, DocuClassType.List);
            // The list shows no question, so the dialogs are the preview's print dialog, the
            // printing print dialog and the wait dialog.
            Assert.Equal(new[] { "MyDlg_Print", "MyDlg_Print", "MyDlg_Wait" }, m_Shown);
            Assert.All(new[] { "K-701", "K-702", "K-703" }, no => Assert.Contains(no, text));
        }

        [Fact]
        public void LetterAndOrderForm_PrintTheProjectsAddress()
        {
            _New("letter.dkdb");
            MyRecAppData_Address org = DbP_Cluster.Addr_YourOrg;
            org.SetPlaceHolderText(PlaceHolder.A_Company, "Acme Locks AG");
            DbP_Cluster.Synch_Addr(new MyList<MyRecAppData_Address> { org }, new MyList<MyRecAppData_Address>());
            MyRecMain_Person person = DbM_Cluster.M.NewRec<MyRecMain_Person>();
            person.p_Name1 = "Muster";
            person.InsertRec();
            var keys = _Keys("K-901");
            MyRecMain_Key key = (MyRecMain_Key)keys[0];
            // The key is reserved and tied to the person before the letter and the order form are
            // printed.
            key.p_Status = Status.Key_Reserved; key.p_PersonID = person.p_ID;
            key.UpdateRec();
            Assert.Contains("Acme Locks AG", _PrintPdf(keys, DocuClassType.Letter));
            Assert.Contains("Acme Locks AG", _PrintPdf(keys, DocuClassType.Order));
        }

        // Document letter 2 (the persons' letter): the preview shows a person without keys; printing asks once whether to print
        // persons without keys, Yes prints a letter for each person, No only for those with keys
        [Fact]
        public void PersonLetter_PreviewShowsAPersonWithoutKeys_PrintAsksOnce_YesPrintsEach_NoOnlyThoseWithKeys()
        {
            _New("persletter.dkdb");
            var persons = new MyList<MyGridRowBase>();
            foreach (string name in new[] { "Huber", "Schmid" })
            {
                MyRecMain_Person person = DbM_Cluster.M.NewRec<MyRecMain_Person>();
                person.p_Name1 = name;
                person.InsertRec();
                persons.Add(person);
            }
            MyRecMain_Key key = (MyRecMain_Key)_Keys("K-1")[0];
            key.p_Status = Status.Key_Issued; key.p_PersonID = ((MyRecMain_Person)persons[0]).p_ID;
            key.UpdateRec();
            int dark = 0;
            // Skip(1) previews only the second person, who has no key. The first person holds the
            // issued key.
            _PrintDlg(persons.Skip(1), DocuClassType.Letter, page => dark = _Dark(page), false, MyTblMain.p_Pers, DocuType.Letter_2);
            Assert.True(dark > 100, dark.ToString());
            // Both persons are printed twice: once answering Yes to the question and once
            // answering No.
            string yes = _PrintPdf(persons, DocuClassType.Letter, MyTblMain.p_Pers, DocuType.Letter_2, StrID.Yes);
            string no = _PrintPdf(persons, DocuClassType.Letter, MyTblMain.p_Pers, DocuType.Letter_2, StrID.No);
            // Each printout adds a question box between its print dialog and its wait dialog.
            Assert.Equal(new[] { "MyDlg_Print", "MyDlg_Print", "MyDlg_MsgBox", "MyDlg_Wait", "MyDlg_Print", "MyDlg_MsgBox", "MyDlg_Wait" }, m_Shown);
            Assert.Contains("Huber", yes); Assert.Contains("Schmid", yes);
            // With No, the person without keys is left out.
            Assert.Contains("Huber", no); Assert.DoesNotContain("Schmid", no);
        }

        // the key plan draws its grid: many rows of the page are dark from side to side
        [Fact]
        public void Matrix_OfTheKeys_PreviewDrawsItsGrid()
        {
            _New("matrix.dkdb");
            int lines = 0;
            // A row counts as a grid line when more than Width/16 of its Width/4 samples are dark,
            // which is over a quarter of the samples. An 800-pixel page gives 200 samples per row
            // and a threshold of 50.
            _PrintDlg(_Keys("K-1", "K-2", "K-3"), DocuClassType.MatrixOrStruct, page => lines = Enumerable.Range(0, page.Height)
                .Count(y => Enumerable.Range(0, page.Width / 4).Count(x => ((Bitmap)page).GetPixel(x * 4, y).GetBrightness() < 0.5) > page.Width / 16));
            Assert.Equal(new[] { "MyDlg_Print" }, m_Shown);
            Assert.True(lines > 20, lines.ToString());
        }

        [Fact]
        public void NoRecordSelected_PrintIsDisabled_AndShowsNothing()
        {
            _New("none.dkdb");
            _Keys("K-1");
            // The layout is switched to the key view so that its grid can be loaded and emptied of
            // any selection.
            MyMainAction.OnAction(MainAction.ProjectChgLayout, LayoutID.Key);
            MyCtrl_ModuleMask view = Program.MainForm.p_LayoutHandler.GetUserCtrl_First<MyCtrl_ModuleMask>();
            view.OnHeavyLoadData(false);
            view.p_Grid.ClearSelection();
            Assert.Empty(view.p_Grid.GetSelected());
            Assert.False(MyMainAction.IsEnabled(MainAction.Print, new object[] { MyTblMain.p_Key, view.p_Grid }));
            // Even when called directly, the action must open no dialog while nothing is selected.
            MyMainAction.OnAction(MainAction.Print, MyTblMain.p_Key, view.p_Grid);
            Assert.Empty(m_Shown);
        }

        // a bigger table font set in Settings > project documents draws more of the key list's page
        [Fact]
        public void ChangedTemplate_ChangesTheRenderedPage()
        {
            _New("tmpl.dkdb");
            var keys = _Keys("K-1", "K-2", "K-3");
            int before = 0, after = 0;
            _PrintDlg(keys, DocuClassType.List, page => before = _Dark(page));
            _Steps(f =>
            {
                var data = (MyDlgData_ProjSettAllUser)f.GetType().GetProperty("p_Data", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
                // The document picked is the first list document whose type maps to the key table.
                MyCont_Docu docu = data.p_AllUserData.p_SortedDocuDict[DocuClassType.List].Values.SelectMany(x => x).Select(x => x.p_Docu).First(d => MyCont_Docu.DocuType2Tbl(d.p_Type) == MyTblMain.p_Key);
                docu.p_Dict_Obj[DocuObjPos.Table].OfType<MyCont_DocuObjTbl>().Single().p_List_Tbl[0].p_Font = "Arial, 16pt";
                _Click(f, "m_Btn_OK");
            });
            MyMainAction.OnAction(MainAction.Sett_Proj_UserAll_Docu, DocuClassType.List);
            _PrintDlg(keys, DocuClassType.List, page => after = _Dark(page));
            Assert.Equal(new[] { "MyDlg_Print", "MyDlg_ProjSettAllUser", "MyDlg_Print" }, m_Shown);
            // Integer arithmetic is used here: with 1000 dark samples before, more than 1500 are
            // needed after.
            Assert.True(after > before * 3 / 2, before + " " + after);
        }
    }
}
