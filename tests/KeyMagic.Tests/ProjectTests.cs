/*
 * Drives the real main window through project actions (new, new from a project, close, open, save
 * a copy, temporary projects, exit and layout changes) against databases placed in a fresh temp
 * folder. The constructor sets up the program's statics and databases, shows the main form and
 * hooks Application.Idle. _OnIdle then answers each modal dialog the actions open, using the
 * answers queued by _Answer, and logs every dialog in m_Shown. A dialog met with no queued answer
 * is cancelled and logged in m_Unexpected, which Dispose checks last, after cleanup has run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CommonClasses;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Dialogs;
using KeyMagic.Sources.Forms_and_Controls;
using KeyMagic.Threading;
using Xunit;

namespace KeyMagic.Tests
{
    public class ProjectTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own folder, since xUnit builds a new instance of the class for every
        /// test; Dispose deletes it with all its contents.
        /// </summary>
        private readonly string m_Root = Path.Combine(Path.GetTempPath(), "km_proj_" + Path.GetRandomFileName());
        private readonly List<string> m_Shown = new List<string>();
        private readonly List<string> m_Unexpected = new List<string>();
        /// <summary>
        /// _Answer replaces this queue rather than refilling it, so a new call drops any answers an
        /// earlier action left unused.
        /// </summary>
        private Queue<object> m_Answers = new Queue<object>();
        /// <summary>
        /// Keeps a dialog from being answered twice, since after PerformClick or a set DialogResult
        /// the form can still be open and visible on the next idle pass.
        /// </summary>
        private Form m_LastAnswered;

        public ProjectTests()
        {
            Directory.CreateDirectory(m_Root);
            // These statics are process-wide, so each test sets them again before it opens any
            // database.
            MyEnvironment.MainThread = Thread.CurrentThread;
            MyThreadPool.p_ThreadPool = new MyThreadPool();
            MyCultureInfos.Init(CultureInfo.CurrentUICulture);
            MyLocation.Init_StartUp(CultureInfo.CurrentCulture);
            MyDb_Cluster.Init();
            TestLicense.Start_FirstInstallation();
            // The archive is found five folders above the build output; the three databases are
            // then opened from the temp folder, the system data read-only.
            ZipFile.ExtractToDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/WebServer/data/customer/2/appdata/keymag/appdata_1.0.0.0_1.0.1.0.zip"), m_Root);
            Assert.True(DbP_Cluster.Sys_Open_MultiprocessReadOnly(_File("appdata_1.0.0.0_1.0.1.0.dksdb")).IsSuccess);
            Assert.True(DbP_Cluster.Cus_CreateOrOpen(_File("custdata.dksdb")).IsSuccess);
            Assert.True(DbU_Cluster.CreateOrOpen(_File("WndUserData.dksdb")).IsSuccess);
            MyEnvironment.p_HasConfig = false;
            // Backups made when a project is opened land in the test's own folder, where the open
            // test counts them.
            DbU_Cluster.SetPath(PathIndex.Backup, _File("backup"));
            MyEnvironment.MainForm = Program.MainForm = new MainForm();
            // Hooked before Show, so a dialog raised while the form is being shown is answered as
            // well.
            Application.Idle += _OnIdle;
            Program.MainForm.Show();
        }

        public void Dispose()
        {
            // Unhooked first, so that no dialog raised while the form is disposed gets answered.
            Application.Idle -= _OnIdle;
            Program.MainForm.Dispose();
            MyEvent.p_ProgramEventHandler = null;
            DbM_Cluster.Close();
            MyDb_Cluster.Close();
            // The logged-in user is static; clearing it keeps it from carrying over into the next
            // test.
            DbP_Cluster.User_LoggedIn = null;
            Directory.Delete(m_Root, true);
            // Runs after the folder is deleted, so a failure here still leaves no files behind.
            Assert.Empty(m_Unexpected);
        }

        private string _File(string Name) => Path.Combine(m_Root, Name);

        // answers the modal dialogs in turn: a DialogResult clicks that button, a string is typed into the file dialog; others are cancelled
        private void _Answer(params object[] Answers) => m_Answers = new Queue<object>(Answers);

        private void _OnIdle(object Sender, EventArgs E)
        {
            // Application.Idle also fires in the message loop that ShowDialog runs, which is how a
            // modal dialog is reached while the action that opened it waits; the last open form
            // counts as the topmost dialog.
            Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal && x.Visible && x != m_LastAnswered);
            if (f == null) return;
            m_LastAnswered = f;
            // A small message box is logged by its primary text; any other form is logged as its
            // type name, a colon and its caption.
            m_Shown.Add(f is MyDlg_MsgBoxTiny tiny ? tiny.p_Data.p_Primary : f.GetType().Name + ": " + f.Text);
            object a = m_Answers.Count > 0 ? m_Answers.Dequeue() : null;
            // A string answer is written into the first editable combo box in the dialog's control
            // tree, and then the accept button is pressed.
            if (a is string name) _Controls(f).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = name;
            if (a == null) m_Unexpected.Add(m_Shown.Last());
            if (a == null) f.DialogResult = DialogResult.Cancel;
            else (a is string ? f.AcceptButton : (IButtonControl)f.Controls.Find("m_Btn_" + a, true)[0]).PerformClick();
        }

        /// <summary>
        /// Lists every control below c depth-first, each parent before its children.
        /// </summary>
        private static IEnumerable<Control> _Controls(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(_Controls(x)));

        // what Project > New reaches after its file dialog; an empty name makes a temporary project
        private string _New(string Name)
        {
            // The private method is reached by reflection, so no file dialog opens. An empty name
            // passes the empty string and true; any other name passes its full path in the temp
            // folder and false.
            MethodInfo m = typeof(MyMainAction).GetMethod("_New", BindingFlags.NonPublic | BindingFlags.Static);
            var res = (MyDbResult)m.Invoke(null, new object[] { Name == string.Empty ? Name : _File(Name), Name == string.Empty, DbP_Cluster.GetRec_Template_Light_User_LoggedIn() });
            Assert.True(res.IsSuccess, res.m_Result + ": " + res.m_Msg);
            // The path is read back from the open project, which is the only place a temporary
            // project's name is known.
            return DbM_Cluster.M.m_FileName;
        }

        private static string _Flat(IMyContainer Cont) { var flat = new StringBuilder(); Cont.ToFlatTree(flat, 0); return flat.ToString(); }

        private static void _AssertOpen(string FileName)
        {
            // After a create, open or copy, the project must be open, present on disk, first in
            // the recently used list and shown with the modules layout.
            Assert.True(DbM_Cluster.M.m_IsOpen && File.Exists(FileName));
            Assert.Equal(FileName, DbM_Cluster.M.m_FileName);
            Assert.Equal(FileName, DbU_Cluster.GetLruFiles_DB().First());
            Assert.Equal(LayoutID.Proj_Modules, Program.MainForm.p_LayoutHandler.GetCurrentLayID());
        }

        [Fact]
        public void New_ByDefaultTemplate_CreatesTheFile_WithTheTemplatesSettings()
        {
            // Read before the project is created, so it can be compared with what the new project
            // received.
            MyRecAppData_Template template = DbP_Cluster.LoadRec_Template(DbP_Cluster.User_LoggedIn.p_Template_Guid);
            _AssertOpen(_New("new.dkdb"));
            // The all-user template goes into the project's system record, and the user template
            // into its user record.
            Assert.Equal(_Flat(template.p_Container.p_AllUser_Template), _Flat(DbM_Cluster.M.p_Rec_System.p_Container.p_Template));
            Assert.Equal(_Flat(template.p_Container.p_User_Template), _Flat(DbM_Cluster.M.p_Rec_User.p_Container.p_Template));
        }

        [Fact]
        public void New_ByProject_CreatesASecondProjectThatIsOpen()
        {
            string source = _New("source.dkdb");
            var data = new MyDlgData_NewByProject { p_FileName = _File("byproject.dkdb") };
            // The dialog data takes the project that is open as its default source.
            Assert.Equal(source, data.p_SourceFileName);
            Assert.True(data.Save(Program.MainForm));
            _AssertOpen(_File("byproject.dkdb"));
            Assert.True(File.Exists(source));
        }

        [Fact]
        public void Close_LeavesNoProjectOpen_AndTheStartPageListsTheFile()
        {
            string file = _New("close.dkdb");
            MyMainAction.OnAction(MainAction.ProjectClose);
            Assert.False(DbM_Cluster.M.m_IsOpen || MyMainAction.IsEnabled(MainAction.ProjectClose));
            Assert.Equal(LayoutID.Start_Lru, Program.MainForm.p_LayoutHandler.GetCurrentLayID());
            Assert.Equal(file, DbU_Cluster.GetLruFiles_DB().First());
        }

        [Fact]
        public void Open_ByFile_OpensTheClosedProject_AfterABackup_AndAForeignFileGivesTheProgramsError()
        {
            string file = _New("open.dkdb");
            MyMainAction.OnAction(MainAction.ProjectClose);
            MyMainAction.OnAction(MainAction.ProjectOpen_ByFile, file);
            _AssertOpen(file);
            // Reopening the closed project made exactly one backup, named after the project with a
            // bracketed part.
            Assert.Single(Directory.GetFiles(_File("backup"), "open [*].backup.dkdb"));
            File.WriteAllText(_File("text.dkdb"), "no database");
            // Queued before the attempt: the program's error box gets OK, and it must be the only
            // dialog shown, naming the text file.
            _Answer(DialogResult.OK);
            MyMainAction.OnAction(MainAction.ProjectOpen_ByFile, _File("text.dkdb"));
            Assert.False(DbM_Cluster.M.m_IsOpen);
            Assert.Contains(_File("text.dkdb"), Assert.Single(m_Shown));
        }

        [Fact]
        public void SaveCopyAs_WritesASecondFile_AndOpensIt()
        {
            string file = _New("orig.dkdb");
            // The string answer is typed into the save dialog and accepted.
            _Answer(_File("copy.dkdb"));
            MyMainAction.OnAction(MainAction.ProjectSaveCopyAs);
            Assert.True(File.Exists(file));
            _AssertOpen(_File("copy.dkdb"));
        }

        [Fact]
        public void TempProject_Dropped_DeletesTheFile()
        {
            string temp = _New(string.Empty);
            // The question raised when a temporary project closes is answered No, which drops the
            // project.
            _Answer(DialogResult.No);
            MyMainAction.OnAction(MainAction.ProjectClose);
            Assert.Single(m_Shown);
            Assert.False(DbM_Cluster.M.m_IsOpen || File.Exists(temp));
        }

        [Fact]
        public void Exit_KeepsTheTempProjectUnderAChosenName_AndClosesTheWindow()
        {
            string temp = _New(string.Empty);
            // Yes keeps the temporary project, and the name then goes into the file dialog that
            // follows.
            _Answer(DialogResult.Yes, _File("kept.dkdb"));
            MyMainAction.OnAction(MainAction.ProgramExit);
            Assert.Equal(2, m_Shown.Count);
            Assert.False(DbM_Cluster.M.m_IsOpen || File.Exists(temp) || Program.MainForm.Visible);
            Assert.True(File.Exists(_File("kept.dkdb")));
            Assert.Equal(_File("kept.dkdb"), DbU_Cluster.GetLruFiles_DB().First());
        }

        [Fact]
        public void ChgLayout_ShowsEachModuleView()
        {
            _New("layout.dkdb");
            // Each layout must have a node in the main tree, become the current layout and show at
            // least one user control.
            foreach (LayoutID ID in new[] { LayoutID.LockSys, LayoutID.Key, LayoutID.Cyl, LayoutID.Person, LayoutID.Build, LayoutID.Order, LayoutID.JourKey, LayoutID.JourCyl, LayoutID.JourOrd,
                                             LayoutID.LockSys_KeySuiting_Key })
            {
                Assert.NotNull(Program.MainForm.FindTreeNode(MyLayout.New(ID)));
                MyMainAction.OnAction(MainAction.ProjectChgLayout, ID);
                Assert.Equal(ID, Program.MainForm.p_LayoutHandler.GetCurrentLayID());
                Assert.NotEmpty(Program.MainForm.p_LayoutHandler.GetUserControl());
            }
        }
    }
}
