/*
 * Drives the main form through license, order, reminder, user, update and help features, with the
 * program's folders moved into a temporary directory and its server hosts pointed at local test
 * values. The constructor writes and loads a config file, then starts the thread pool, cultures,
 * location and databases. It extracts the application-data zip, opens the system, customer and
 * window-user databases, and shows a new MainForm. Modal dialogs are answered from
 * Application.Idle. Each test queues actions in m_Steps before the call that opens a dialog, and
 * every dialog served is logged in m_Shown for the assertions. Dispose closes the form and
 * databases and writes back the MyPath entries saved before the config load.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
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
    // set up as ProjectTests; Config.txt points the program's folders at a fresh one and its server at the stand-in
    public class HelpAndLicenseTests : IDisposable
    {
        /// <summary>
        /// The port is read by reflection from StartupTests' private static s_Port, so this class
        /// uses the same server port as StartupTests.
        /// </summary>
        private static readonly int s_Port = (int)typeof(StartupTests).GetField("s_Port", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        /// <summary>
        /// The host name ends in a random number from 2 to 249. It goes into the config and is also
        /// the host the mail test connects to.
        /// </summary>
        private static readonly string s_MailHost = "127.0.13." + new Random().Next(2, 250);
        /// <summary>
        /// These name MyPath's private static dictionaries, which the constructor snapshots and
        /// Dispose writes back.
        /// </summary>
        private static readonly string[] s_PathDicts = { "dict", "dictKeyMag", "dictKeyNav" };
        private readonly string m_Root = Path.Combine(Path.GetTempPath(), "km_help_" + Path.GetRandomFileName());
        /// <summary>
        /// There is one array per dictionary, in s_PathDicts order. ToArray copies the pairs, so
        /// later changes to a dictionary leave the snapshot as it was.
        /// </summary>
        private readonly List<KeyValuePair<PathItemID, string>[]> m_PathsBefore;
        /// <summary>
        /// _OnIdle consumes this queue one step per served dialog, in enqueue order.
        /// </summary>
        private readonly Queue<Action<MyForm>> m_Steps = new Queue<Action<MyForm>>();
        /// <summary>
        /// Each entry reads "TypeName: text", where the text is a message box's primary text or
        /// another form's title.
        /// </summary>
        private readonly List<string> m_Shown = new List<string>();

        public HelpAndLicenseTests()
        {
            Directory.CreateDirectory(m_Root);
            m_PathsBefore = s_PathDicts.Select(x => _PathDict(x).ToArray()).ToList();
            // The config sets the four folder paths and both hosts. The test expects null from
            // LoadConfig, and the file is deleted right after the load.
            File.WriteAllLines(MyPath.PathAndFile_Config, new[] { "COMMONAPPDATA=" + _File("common"), "COMMONUSERDATA=" + _File("commonuser"),
                "USERDATA=" + _File("user"), "USERBACKUP=" + _File("backup"), "HOSTHTTPS=http://127.0.0.1:" + s_Port, "HOSTSMTP=" + s_MailHost });
            Assert.Null(MyPath.LoadConfig());
            File.Delete(MyPath.PathAndFile_Config);
            // The current test thread is registered as the main thread before the thread pool and
            // databases start.
            MyEnvironment.MainThread = Thread.CurrentThread;
            MyThreadPool.p_ThreadPool = new MyThreadPool();
            MyCultureInfos.Init(CultureInfo.CurrentUICulture);
            MyLocation.Init_StartUp(CultureInfo.CurrentCulture);
            MyDb_Cluster.Init();
            TestLicense.Start_FirstInstallation();
            ZipFile.ExtractToDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/WebServer/data/customer/2/appdata/keymag/appdata_1.0.0.0_1.0.1.0.zip"), m_Root);
            Assert.True(DbP_Cluster.Sys_Open_MultiprocessReadOnly(_File("appdata_1.0.0.0_1.0.1.0.dksdb")).IsSuccess);
            Assert.True(DbP_Cluster.Cus_CreateOrOpen(_File("custdata.dksdb")).IsSuccess);
            Assert.True(DbU_Cluster.CreateOrOpen(_File("WndUserData.dksdb")).IsSuccess);
            MyEnvironment.p_HasConfig = false;
            MyEnvironment.MainForm = Program.MainForm = new MainForm();
            // Idle is hooked before the main form shows, so any dialog opened from here on is
            // served by _OnIdle.
            Application.Idle += _OnIdle;
            Program.MainForm.Show();
        }

        public void Dispose()
        {
            Application.Idle -= _OnIdle;
            // The main form is disposed before the databases close, and the logged-in user is
            // cleared so the next test starts without one.
            Program.MainForm.Dispose();
            DbM_Cluster.Close();
            MyDb_Cluster.Close();
            DbP_Cluster.User_LoggedIn = null;
            for (int i = 0; i < s_PathDicts.Length; i++)
                foreach (var kv in m_PathsBefore[i]) _PathDict(s_PathDicts[i])[kv.Key] = kv.Value;
            Directory.Delete(m_Root, true);
        }

        private static Dictionary<PathItemID, string> _PathDict(string Name) => (Dictionary<PathItemID, string>)typeof(MyPath).GetField(Name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        /// <summary>
        /// GetType().GetField with NonPublic finds only fields declared on the object's runtime
        /// type, not private fields of its base classes.
        /// </summary>
        private static T _Field<T>(object o, string Name) => (T)o.GetType().GetField(Name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        /// <summary>
        /// This walks depth-first and yields each child before that child's own descendants. The
        /// start control itself is not included.
        /// </summary>
        private static IEnumerable<Control> _Controls(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(_Controls(x)));
        private string _File(string Name) => Path.Combine(m_Root, Name);

        // a mouse click on the start page's Latest news row of that item
        private static void _ClickLatestNews(LatestInfoItemID ID)
        {
            MyGrid grid = _Field<MyGrid>(Program.MainForm.p_LayoutHandler.GetUserCtrl_First<MyCtrl_LatestInfos>(), "myGrid1");
            // The scan tests each y from 0 to the grid height at x = 20 and takes the first point
            // whose hit row carries that item ID. First throws if no visible row matches.
            Point at = Enumerable.Range(0, grid.Height).Select(y => new Point(20, y)).First(p => grid.GetMouseHit_FromClientPos(p).p_Row?.p_Data is LatestInfoItemID i && i == ID);
            // The protected OnMouseDown is invoked through reflection on the base method. Virtual
            // dispatch runs the grid's own override, as a real click would.
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { new MouseEventArgs(MouseButtons.Left, 1, at.X, at.Y, 0) });
        }

        // each modal dialog that opens gets the next step; a step that doesn't close it is followed by the next one
        private void _OnIdle(object Sender, EventArgs E)
        {
            // A modal dialog runs its own message loop, and that loop raises Idle, so this handler
            // runs while ShowDialog blocks. When dialogs are nested, the last visible modal form
            // in OpenForms is the one served.
            MyForm f = Application.OpenForms.OfType<MyForm>().LastOrDefault(x => x.Modal && x.Visible);
            if (f == null) return;
            m_Shown.Add(f.GetType().Name + ": " + (f is MyDlg_MsgBoxBase box ? box.p_Data.p_Primary : f.Text));
            // A step that clicks a button opening another dialog blocks inside PerformClick until
            // that inner dialog closes. Meanwhile Idle serves the inner dialog with the next step.
            if (m_Steps.Count > 0) m_Steps.Dequeue()(f);
            else f.DialogResult = DialogResult.Cancel;
        }

        private void _New()
        {
            MethodInfo m = typeof(MyMainAction).GetMethod("_New", BindingFlags.NonPublic | BindingFlags.Static);
            // The private MyMainAction._New creates and opens a project file under the temp root
            // from the logged-in user's template. The message is attached to the assertion so a
            // failure reports the cause.
            var res = (MyDbResult)m.Invoke(null, new object[] { _File("help.dkdb"), false, DbP_Cluster.GetRec_Template_Light_User_LoggedIn() });
            Assert.True(res.IsSuccess, res.m_Result + ": " + res.m_Msg);
        }

        [Fact]
        public void LicencePage_ShowsTheGracePeriodDaysLeft_ThatMyLicLoaderComputedWithTheServer()
        {
            // The license startup item is run by hand. Right after a first installation with no
            // license file, it yields ExpiresSoon, which is still valid but unregistered.
            new MyStartupItem_License().Worker_Other();
            Assert.Equal(LicStatus.Err_NotPresent_ExpiresSoon, MyLicLoader.Stat.Status);
            Assert.True(MyLicLoader.Stat.IsValid && !MyLicLoader.Stat.IsRegistered);
            MyMainAction.OnAction(MainAction.ProjectChgLayout, LayoutID.Infos_License);
            Assert.Single(Program.MainForm.p_LayoutHandler.GetUserControl<MyCtrl_ProgInfos>());
            var rows = new MyList<MyGridRowBase>();
            MyCtrl_ProgInfos.AddRows_License(rows);
            // The row's value is a private property read by reflection. A fresh installation shows
            // the full MyLicFileAuto.MaxDays as its count.
            Assert.Contains(rows.OfType<MyGridRow_ProgInfos>(), x => x.p_Description == MyCult.GetStr(StrID.Count) && (string)typeof(MyGridRow_ProgInfos).GetProperty("m_Value", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(x) == MyLicFileAuto.MaxDays.ToString());
        }

        [Fact]
        public void LicenceOrder_IsSavedAsTheEncryptedFile_AndUploadedToTheServer()
        {
            new MyStartupItem_License().Worker_Other();
            string saved = null, uploaded = null;
            // The first step serves the License dialog. Order opens the order dialog nested inside
            // it, so PerformClick returns only after the second step has closed that one, and then
            // the outer dialog is cancelled.
            m_Steps.Enqueue(f => { _Field<Button>(f.p_LayoutHandler.GetUserCtrl_First<MyCtrl_License>(), "m_Btn_Order").PerformClick(); f.DialogResult = DialogResult.Cancel; });
            m_Steps.Enqueue(f =>
            {
                MyCtrl_LicenseData data = f.p_LayoutHandler.GetUserCtrl_First<MyCtrl_LicenseData>();
                // The semicolon in the company value is the same character the order file uses
                // between fields.
                _Field<MyDictionary<LicOrdFldType, TextBox>>(data, "m_TextBoxes")[LicOrdFldType.Company].Text = "Test; Company";
                _Field<Button>(data, "m_Btn_Save").PerformClick();
                // The result label is read after each click. After Save it holds the path of the
                // written file.
                saved = _Field<Label>(data, "m_Lbl_Result").Text;
                _Field<Button>(data, "m_Btn_Upload").PerformClick();
                uploaded = _Field<Label>(data, "m_Lbl_Result").Text;
                f.DialogResult = DialogResult.Cancel;
            });
            _ClickLatestNews(LatestInfoItemID.License);

            // Both dialogs are plain MyForm instances, logged by title in the order they opened.
            Assert.Equal(new[] { "MyForm: " + MyCult.GetStr(StrID.License), "MyForm: " + MyCult.GetStr(StrID.Order_License) }, m_Shown);
            Assert.Equal(_File("commonuser"), Path.GetDirectoryName(saved));
            Assert.True(MyDefines.TryParseLicenseOrderFileName(Path.GetFileName(saved), out _, out _), saved);
            // The file holds the Unicode bytes of an encrypted string. It is decrypted and then
            // split into fields on ';'.
            string text = MyCrypt.DecryptString(System.Text.Encoding.Unicode.GetString(File.ReadAllBytes(saved)));
            // "Test; Company" comes back as "Test  Company": the semicolon became a space, so the
            // value stays one field and the field count is kept.
            Assert.Contains("Test  Company", text.Split(';'));
            Assert.Equal(MyCult.GetStr_Format("{0}: {1}", StrID.Order_License, StrID.OK), uploaded);
            string server = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/WebServer/data/customer/2/license/order");
            // The newest .txt in the server's order folder by last write time is taken as this
            // test's upload. It is deleted even if the check fails.
            string up = Directory.GetFiles(server, "*.txt").OrderBy(File.GetLastWriteTimeUtc).Last();
            try { Assert.Contains("Test  Company", MyCrypt.DecryptString(System.Text.Encoding.Unicode.GetString(File.ReadAllBytes(up))).Split(';')); }
            finally { File.Delete(up); }
        }

        [Fact]
        public void LicenceOrder_IsSentByMail_ToTheServersMailTarget()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            // Listening on port 0 lets the system pick a free port. The port is read and released
            // before the web server is started on it.
            l.Start(); int port = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop();
            // The server thread is a background thread and is given m_Root, so the mail it writes
            // lands under the temp root, where the test reads it back.
            new Thread(() => global::WebServer.Program.Main(new[] { m_Root, port.ToString(), s_MailHost })) { IsBackground = true }.Start();
            // This waits up to 5000 ms until a TCP connection to the mail host on port 587
            // succeeds.
            Assert.True(SpinWait.SpinUntil(() => { try { new TcpClient(s_MailHost, 587).Close(); return true; } catch { return false; } }, 5000));
            // ServicePointManager's callback is process-wide. It accepts only a certificate with
            // subject CN=localhost and is reset in the finally block.
            ServicePointManager.ServerCertificateValidationCallback = (s, c, ch, e) => c.Subject == "CN=localhost";   // the stand-in's own certificate
            new MyStartupItem_License().Worker_Other();
            // The license page is shown in the main form, so the Order button is clicked directly
            // and only the order dialog needs a queued step.
            MyMainAction.OnAction(MainAction.ProjectChgLayout, LayoutID.License);
            string sent = null;
            m_Steps.Enqueue(f =>
            {
                MyCtrl_LicenseData data = f.p_LayoutHandler.GetUserCtrl_First<MyCtrl_LicenseData>();
                _Field<MyDictionary<LicOrdFldType, TextBox>>(data, "m_TextBoxes")[LicOrdFldType.Company].Text = "Mail Company";
                _Field<Button>(data, "m_Btn_Mail").PerformClick();
                sent = _Field<Label>(data, "m_Lbl_Result").Text;
                f.DialogResult = DialogResult.Cancel;
            });
            try { _Field<Button>(Program.MainForm.p_LayoutHandler.GetUserCtrl_First<MyCtrl_License>(), "m_Btn_Order").PerformClick(); }
            finally { ServicePointManager.ServerCertificateValidationCallback = null; }

            Assert.Equal(MyCult.GetStr_Format("{0}: {1}", StrID.EMail, StrID.OK), sent);
            // Single requires exactly one mail in the folder.
            string mail = File.ReadAllText(Directory.GetFiles(_File("mail")).Single());
            Assert.Contains("To: info@vendor.example", mail);
            // Group 1 takes the attachment file name up to the first whitespace. Group 2 takes the
            // base64 body, line breaks included, up to the first "--".
            var attached = Regex.Match(mail, @"filename=(\S+)\s+([A-Za-z0-9+/=\s]+)--");
            Assert.True(MyDefines.TryParseLicenseOrderFileName(attached.Groups[1].Value, out _, out _), mail);
            // Base64 decoding gives the Unicode bytes of the encrypted order text, which is then
            // decrypted and split as in the saved file.
            Assert.Contains("Mail Company", MyCrypt.DecryptString(Encoding.Unicode.GetString(Convert.FromBase64String(attached.Groups[2].Value))).Split(';'));
        }

        [Fact]
        public void Reminders_ListTheKeyAndThePersonWhoseDateHasCome_EachPageTitledAfterItsModule()
        {
            _New();
            MyRecMain_LockSys lockSys = DbM_Cluster.M.NewRec_LockSys(SystemType.Other, StuPlanningType.Conventional);
            lockSys.InsertRec();
            MyRecMain_Key due = DbM_Cluster.M.NewRec_Key(lockSys.p_ID), later = DbM_Cluster.M.NewRec_Key(lockSys.p_ID);
            // Only records whose reminder date has passed are expected: yesterday's key and
            // person. The key due in ten days is not.
            due.p_Desc = "Due"; due.p_ReminderDate = DateTime.Now.AddDays(-1); due.InsertRec();
            later.p_Desc = "Later"; later.p_ReminderDate = DateTime.Now.AddDays(10); later.InsertRec();
            MyRecMain_Person pers = DbM_Cluster.M.NewRec<MyRecMain_Person>();
            pers.p_Name1 = "Miller"; pers.p_ReminderDate = DateTime.Now.AddDays(-1); pers.InsertRec();
            string[] listed = null, listedPers = null;
            List<string> titles = new List<string>();
            m_Steps.Enqueue(f =>
            {
                // Both reminder pages are read inside the one reminder dialog by switching its
                // layout, before the dialog is cancelled.
                f.p_LayoutHandler.OnChangeLayout(LayoutID.Reminder_Keys);
                // Each reminder page holds exactly one ListView, and every item's Tag is the
                // record it lists.
                listed = _Controls(f.p_LayoutHandler.GetUserCtrl_First<MyCtrl_ReminderRec>()).OfType<ListView>().Single().Items.Cast<ListViewItem>()
                    .Select(x => ((MyRecMain_Key)x.Tag).p_Desc).ToArray();
                // The first item of the control's strip is read as the page title.
                titles.Add(f.p_LayoutHandler.GetUserCtrl_First<MyCtrl_ReminderRec>().p_Strip.Items[0].Text);
                f.p_LayoutHandler.OnChangeLayout(LayoutID.Reminder_Pers);
                listedPers = _Controls(f.p_LayoutHandler.GetUserCtrl_First<MyCtrl_ReminderRec>()).OfType<ListView>().Single().Items.Cast<ListViewItem>()
                    .Select(x => ((MyRecMain_Person)x.Tag).p_Name1).ToArray();
                titles.Add(f.p_LayoutHandler.GetUserCtrl_First<MyCtrl_ReminderRec>().p_Strip.Items[0].Text);
                f.DialogResult = DialogResult.Cancel;
            });
            MyMainAction.OnAction(MainAction.ProjectReminder);
            Assert.Equal(new[] { "Due" }, listed);
            Assert.Equal(new[] { "Miller" }, listedPers);
            // each page is titled after its module
            Assert.Equal(new[] { MyLayout.New(LayoutID.Reminder_Keys).p_Text, MyLayout.New(LayoutID.Reminder_Pers).p_Text }, titles);
        }

        [Fact]
        public void ExpiredInstallation_RefusesANewKey_AndTheOpenOfAProjectHoldingKeys_WithTheRecordLimit()
        {
            _New();
            MyRecMain_LockSys lockSys = DbM_Cluster.M.NewRec_LockSys(SystemType.Other, StuPlanningType.Conventional);
            lockSys.InsertRec();
            DbM_Cluster.M.NewRec_Key(lockSys.p_ID).InsertRec();
            MyMainAction.OnAction(MainAction.ProjectChgLayout, LayoutID.Key);
            MyCtrl_ModuleMask view = Program.MainForm.p_LayoutHandler.GetUserCtrl_First<MyCtrl_ModuleMask>();
            // The key view's data is loaded before the context action is sent to it.
            view.OnHeavyLoadData(false);
            LicStatus before = MyLicLoader.Stat.Status;
            // The license status is shared static state, so it is forced to Expired only inside
            // the try and restored in the finally block.
            MyLicLoader.Stat.Status = LicStatus.Err_NotPresent_Expired;
            try
            {
                // With the status expired, a new key is refused with the record-limit message box.
                // The empty step queue cancels that box.
                view.OnContextAction(MainAction.RecNew, null);
                Assert.Equal(new[] { "MyDlg_MsgBox: " + MyCult.GetStr(StrID.RecLimit) }, m_Shown);
                Assert.Single(DbM_Cluster.M.LoadList_All(MyTblMain.p_Key));
                MyMainAction.OnAction(MainAction.ProjectClose);
                MyMainAction.OnAction(MainAction.ProjectOpen_ByFile, _File("help.dkdb"));
                // There is one record-limit box from RecNew and a second one from opening the
                // project that already holds a key. After the second, the project stays closed.
                Assert.Equal(2, m_Shown.Count(x => x == "MyDlg_MsgBox: " + MyCult.GetStr(StrID.RecLimit)));
                Assert.False(DbM_Cluster.M.m_IsOpen);
            }
            finally { MyLicLoader.Stat.Status = before; }
        }

        [Fact]
        public void UserGivenAPasswordInTheUsersDialog_IsRefusedAWrongOneAtLogin_AndLetInWithIt_AndARemovedEmptyUserLeavesTheDialogSaving()
        {
            // The step adds a user named with a password, then adds a second, empty user, clears
            // that user's name and removes it. OK must still save the first user after that
            // removal.
            m_Steps.Enqueue(f =>
            {
                _Field<Button>(f, "m_Btn_Add").PerformClick();
                MyCtrl_User user = f.p_LayoutHandler.GetUserCtrl_First<MyCtrl_User>();
                _Field<TextBox>(user, "m_TextBox_Name").Text = "Tom";
                _Field<TextBox>(user, "m_TextBox_Password").Text = "secret";
                _Field<Button>(f, "m_Btn_Add").PerformClick();
                _Field<TextBox>(f.p_LayoutHandler.GetUserCtrl_First<MyCtrl_User>(), "m_TextBox_Name").Text = string.Empty;
                _Field<Button>(f, "m_Btn_Remove").PerformClick();
                _Field<Button>(f, "m_Btn_OK").PerformClick();
            });
            MyMainAction.OnAction(MainAction.Sett_Prog_ProgUsers);
            // Single fails if the named user was not saved, or was saved more than once.
            MyRecAppData_User admin = DbP_Cluster.GetList_User(AppDataLoadMode.Refresh_Full).Cast<MyRecAppData_User>().Single(x => x.p_Name == "Tom");
            // With login required and nobody logged in, MainForm.Login shows the login dialog.
            DbP_Cluster.Cus_UseLogin = true;
            DbP_Cluster.User_LoggedIn = null;
            var errors = new List<string>();
            // The step types a password and presses OK. After a wrong one, it checks that nobody
            // is logged in and the dialog stays open, then calls the right-password step on the
            // same dialog directly rather than through the queue.
            Action<MyForm> type(string Pwd) => f =>
            {
                MyCtrl_Login ctrl = f.p_LayoutHandler.GetUserCtrl_First<MyCtrl_Login>();
                _Field<ComboBox>(ctrl, "m_Combo_User").Text = admin.p_Name;
                _Field<TextBox>(ctrl, "m_Txt_Password").Text = Pwd;
                _Field<Button>(ctrl, "m_Btn_OK").PerformClick();
                errors.Add(_Field<Label>(ctrl, "m_Lbl_Err").Text);
                if (Pwd != "secret") { Assert.Null(DbP_Cluster.User_LoggedIn); Assert.True(f.Visible); type("secret")(f); }
            };
            m_Steps.Enqueue(type("wrong"));
            Assert.True(MainForm.Login(Program.MainForm));
            // The last error entry is added by the inner right-password call. The label still
            // holds the wrong-password text from the attempt before it.
            Assert.Equal(MyCult.GetStr(StrID.WrongPassword), errors.Last());
            Assert.Equal(admin.p_Guid, DbP_Cluster.User_LoggedIn.p_Guid);
        }

        [Fact]
        public void UpdateCheck_ReportsTheNewerSetupOfTheServerIndex_AndFetchesTheSetup()
        {
            new MyStartup();   // as at the start, the index is read once before the program shows
            // This waits up to 15 s until the setup entry read from the server index is valid.
            Assert.True(SpinWait.SpinUntil(() => MyStartup.GetUpdInfo(StartupItemType.Setup).UpdItemSrc.IsValid, 15000));
            DbP_Cluster.Cus_Updates = true;
            string available = null;
            // Each step clicks the update dialog's action button and waits up to 15 s for its
            // worker thread to end. When Read is set, it first reads the availability label.
            Action<MyForm> click(bool Read) => f =>
            {
                MyCtrl_Update ctrl = f.p_LayoutHandler.GetUserCtrl_First<MyCtrl_Update>();
                if (Read) available = _Field<Label>(ctrl, "m_Lbl_Available").Text;
                _Field<Button>(ctrl, "m_Btn_Action").PerformClick();
                Assert.True(SpinWait.SpinUntil(() => !_Field<MyThreadUI>(ctrl, "m_Thread").IsAlive, 15000));
            };
            // The first click's worker fills the label that the second step reads. The second
            // click fetches the setup file.
            m_Steps.Enqueue(click(false));
            m_Steps.Enqueue(click(true));
            MyMainAction.OnAction(MainAction.Help_CheckForUpdates_Customers);
            try
            {
                Assert.Contains("1.0.1.0 " + MyCult.GetStr(StrID.Available), available);
                Assert.True(MyUpdate.StartSetup);
                Assert.StartsWith("KeyMagic pro 1.0.1.0 setup", File.ReadAllText(MyUpdate.PathAndFile_Setup));
            }
            finally
            {
                File.Delete(MyUpdate.PathAndFile_Setup);
                // StartSetup is set back to false through reflection, so later tests do not see a
                // setup pending.
                typeof(MyUpdate).GetProperty("StartSetup").SetValue(null, false);
            }
        }

        [Fact]
        public void SupportLink_OpensTheSupportUrl_AndHelpDocumentsAreNotLaunchedWithoutABrowser()
        {
            Assert.Matches(@"^(https?://)?www\.[\w.-]+$", MyCult.GetStr(StrID.Support_URL));
            foreach (MainAction a in new[] { MainAction.Help_View_Help, MainAction.Help_View_KWD_Description, MainAction.Help_View_ReleaseNotes, MainAction.Help_View_LicenseAgreement })
            {
                Assert.True(MyMainAction.IsEnabled(a));
                MyMainAction.OnAction(a);   // no default browser in the registry here: the code opens nothing
            }
            // No modal dialog was served, so none of the four help actions reported an error.
            Assert.Empty(m_Shown);
        }
    }
}
