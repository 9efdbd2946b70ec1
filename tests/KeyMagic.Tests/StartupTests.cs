/*
 * Starts the program three ways against a local web server run from the stubs data: a first start
 * into empty folders, a second start over what the first one left, and a start with nothing
 * listening on the port. The server is started once for the class and logs its requests to the
 * console, which each test redirects into m_Requests. _Start passes the folder settings to a new
 * domain and runs _Start_InDomain there. That method walks the start-up steps and stores the
 * results as named domain data, which the tests read with _Get before they unload the domain.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CommonClasses;
using KeyMagic.Sources;
using KeyMagic.Sources.Article;
using KeyMagic.Sources.DataBase;
using KeyMagic.Threading;
using Xunit;

namespace KeyMagic.Tests
{
    // Each start runs in its own AppDomain, as a start of the program runs in its own process: the program's statics
    // (MyTypes, MyArtData, MyLicLoader...) are set up once a start. The server stand-in runs in the test's domain.
    public class StartupTests : IDisposable
    {
        /// <summary>
        /// Static, so the server starts once, on the class's first use, and every test shares its
        /// port.
        /// </summary>
        private static readonly int s_Port = _StartServer();
        private readonly string m_Root = Path.Combine(Path.GetTempPath(), "km_start_" + Path.GetRandomFileName());
        /// <summary>
        /// The constructor wraps it as synchronized, since the server writes from its own thread
        /// while the test reads it.
        /// </summary>
        private readonly StringWriter m_Requests = new StringWriter();
        private readonly TextWriter m_PrevOut = Console.Out;

        public StartupTests() => Console.SetOut(TextWriter.Synchronized(m_Requests));

        public void Dispose()
        {
            Console.SetOut(m_PrevOut);
            // The config file lies beside the test host, so it is removed before another test
            // writes its own.
            File.Delete(MyPath.PathAndFile_Config);
            // Errors are ignored, so a file still held open does not fail the test during cleanup.
            try { Directory.Delete(m_Root, true); } catch { }
        }

        private static int _FreePort()
        {
            // Port 0 lets the system pick a free port. The listener stops at once, so the port is
            // free and nothing listens on it, which the offline start relies on.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            try { return ((IPEndPoint)l.LocalEndpoint).Port; } finally { l.Stop(); }
        }

        private static int _StartServer()
        {
            string dir = Path.GetDirectoryName(new Uri(typeof(StartupTests).Assembly.CodeBase).LocalPath);
            // Climbs from the test assembly's folder until one holds stubs/WebServer/data; past
            // the root, GetDirectoryName returns null and Path.Combine throws.
            while (!Directory.Exists(Path.Combine(dir, "stubs", "WebServer", "data")))
                dir = Path.GetDirectoryName(dir);
            int port = _FreePort();
            // The server's Main runs on a background thread, so it does not keep the test process
            // alive.
            new Thread(() => global::WebServer.Program.Main(new[] { Path.Combine(dir, "stubs", "WebServer", "data"), port.ToString() })) { IsBackground = true }.Start();
            // Polls for up to five seconds until the index is served, and a WebException means the
            // server is not up yet. The result is not checked, so a slow server shows up later as
            // failed downloads.
            SpinWait.SpinUntil(() => { try { return new WebClient().DownloadString($"http://127.0.0.1:{port}/customer/2/index_keymag.txt") != null; } catch (WebException) { return false; } }, 5000);
            return port;
        }

        private string _Dir(string Name) => Path.Combine(m_Root, Name);

        /// <summary>
        /// The files a first start must fetch into the common folder: nine PDFs, the count the
        /// start waits for, plus the app data and article databases.
        /// </summary>
        private string[] _Downloaded => new[] { "helpDE", "helpFR", "helpIT", "helpEN", "helpkwd", "releaseNotesDE", "releaseNotesFR", "releaseNotesIT",
            "releaseNotesEN" }.Select(x => x + "_1.0.0.0_1.0.0.1.pdf").Concat(new[] { "appdata_1.0.0.0_1.0.1.0.dksdb", "art_1.0.0.0_0.0.0.51.dksdb" })
            .Select(x => Path.Combine(_Dir("common"), x)).ToArray();

        // Config.txt beside the program, then a start in a fresh domain; gives back what the start left in the statics
        private AppDomain _Start(int Port)
        {
            // Uses this domain's setup, so the new domain finds the same assemblies and the same
            // config path.
            AppDomain domain = AppDomain.CreateDomain("start", null, AppDomain.CurrentDomain.SetupInformation);
            domain.SetData("config", new[] { "COMMONAPPDATA=" + _Dir("common"), "COMMONUSERDATA=" + _Dir("commonuser"),
                "USERDATA=" + _Dir("user"), "USERBACKUP=" + _Dir("backup"), "HOSTHTTPS=http://127.0.0.1:" + Port });
            // Any port other than the server's counts as offline, which only shortens the waits.
            domain.SetData("online", Port == s_Port);
            // DoCallBack runs the static method in the new domain; the domain is returned still
            // loaded, so the caller must unload it.
            domain.DoCallBack(_Start_InDomain);
            return domain;
        }

        private static T _Get<T>(AppDomain Domain, string Name) => (T)Domain.GetData(Name);

        // as Program.Main and MyStartup.DoWork, step by step. MyStartupItem_CheckEnvironment is left out: it checks the
        // files beside the running exe (MyStartup.cs:863), and under the test host that is the SDK's TestHostNetFramework.
        private static void _Start_InDomain()
        {
            AppDomain d = AppDomain.CurrentDomain;
            bool online = (bool)d.GetData("online");
            // Config.txt lies beside the test host, a folder that other test runs on this machine share: read it at once
            File.WriteAllLines(MyPath.PathAndFile_Config, (string[])d.GetData("config"));
            // LoadConfig must return null, which the test takes as no error.
            Assert.Null(MyPath.LoadConfig());
            MyEnvironment.MainThread = Thread.CurrentThread;
            MyThreadPool.p_ThreadPool = new MyThreadPool();
            MyCultureInfos.Init(CultureInfo.CurrentUICulture);
            MyLocation.Init_StartUp(CultureInfo.CurrentCulture);
            var startup = new MyStartup();
            try
            {
                MyStartup.TryGetItem(StartupItemType.InitStep1, out MyStartupItem init);
                // The first start step runs on this thread, which was set as the program's main
                // thread above.
                init.Worker_MainThread_Step1();
                // the index is read in the background; its last line is the article data
                SpinWait.SpinUntil(() => MyStartup.GetUpdInfo(StartupItemType.Article).UpdItemSrc.IsValid, online ? 15000 : 2000);
                startup.Start_ThreadOther();
                // Runs the other thread's items, then waits for them and does the main thread's
                // second step.
                startup.Wait_ThreadOther_And_DoWork_ThreadMain_Step2();
                // Each item with a cleanup worker has it run.
                foreach (StartupItemType type in Enum.GetValues(typeof(StartupItemType)))
                    if (MyStartup.TryGetItem(type, out MyStartupItem item) && item.IsFlagSet(StartupFlag.HasWorker_Cleanup))
                        item.Worker_Cleanup();
                // the help files are fetched after the start (LazyDownload)
                string common = MyPath.Path_CommonAppData;
                // Waits for all nine PDFs and no partial .download file; offline the timeout is 0,
                // so the condition is checked once.
                SpinWait.SpinUntil(() => Directory.GetFiles(common, "*.pdf").Length == 9 && Directory.GetFiles(common, "*.download").Length == 0, online ? 10000 : 0);

                MyUpdateInfo appData = MyStartup.GetUpdInfo(StartupItemType.AppData);
                // Only strings, bools, enums and dates are stored, because the test reads them
                // from the other domain.
                foreach (var (name, value) in new (string, object)[] {
                    ("Status", MyLicLoader.Stat.Status), ("StatusStrID", MyLicLoader.Stat.StatusStrID),
                    ("InstallExpire", MyLicLoader.Stat.Install.DateExpire), ("IsValid", MyLicLoader.Stat.IsValid),
                    ("IsRegistered", MyLicLoader.Stat.IsRegistered), ("Msg_Upd6", MyCult.GetStr(StrID.Msg_Upd6)),
                    ("AppData", appData.UpdItemDest.Path.LocalPathAndFile), ("AppDataUpdate", appData.Disp_Update),
                    ("AppDataVers", DbP_Cluster.p_Vers_Sys), ("Article", MyArtData.m_FileName), ("ArticleVers", MyArtData.Vers_Str),
                    ("CustData", DbU_Cluster.GetPathAndFileName_CustData()), ("CustDataAdmin", DbP_Cluster.User_Administrator != null),
                    ("WndUserDataOpen", DbU_Cluster.U.m_IsOpen) })
                    d.SetData(name, value);
            }
            finally
            {
                // In finally, so the databases close and release their files even when a step
                // fails, before Dispose deletes the folders.
                MyStartup.Terminate();
                MyDb_Cluster.Close();
            }
        }

        [Fact]
        public void FirstStart_DownloadsTheDataAndOpensTheDatabases_LicenceInItsGracePeriod()
        {
            AppDomain d = _Start(s_Port);

            Assert.All(_Downloaded, x => Assert.True(File.Exists(x), x));
            Assert.Equal(Path.Combine(_Dir("common"), "appdata_1.0.0.0_1.0.1.0.dksdb"), _Get<string>(d, "AppData"));
            Assert.False(string.IsNullOrEmpty(_Get<string>(d, "AppDataVers")));
            Assert.Equal(Path.Combine(_Dir("common"), "art_1.0.0.0_0.0.0.51.dksdb"), _Get<string>(d, "Article"));
            Assert.False(string.IsNullOrEmpty(_Get<string>(d, "ArticleVers")));
            string custData = _Get<string>(d, "CustData");
            Assert.True(File.Exists(custData) && Path.GetDirectoryName(custData) == _Dir("commonuser"), custData);
            Assert.True(_Get<bool>(d, "CustDataAdmin"));
            // Exactly one backup of the customer data was made during the start.
            Assert.Single(Directory.GetFiles(_Dir("backup"), Path.GetFileNameWithoutExtension(custData) + " [*].backup.dksdb"));
            Assert.True(File.Exists(Path.Combine(_Dir("user"), MyPath.FileWndUserDataDksdb)));
            Assert.True(_Get<bool>(d, "WndUserDataOpen"));

            // never registered, the served licence list doesn't hold it: the installation's grace period
            Assert.True(File.Exists(Path.Combine(_Dir("common"), "_k7s15.txt")));
            Assert.Equal(LicStatus.Err_NotPresent_ExpiresSoon, _Get<LicStatus>(d, "Status"));
            // The installation expires MaxDays after today.
            Assert.Equal(DateTime.Now.Date.AddDays(MyLicFileAuto.MaxDays), _Get<DateTime>(d, "InstallExpire").Date);
            Assert.Equal(StrID.InstallationExpiresSoon, _Get<StrID>(d, "StatusStrID"));
            Assert.True(_Get<bool>(d, "IsValid"));
            Assert.False(_Get<bool>(d, "IsRegistered"));
            AppDomain.Unload(d);
        }

        [Fact]
        public void SecondStart_DoesNotFetchAgainWhatTheIndexShowsItHas()
        {
            AppDomain.Unload(_Start(s_Port));
            // Write times of the first start's files, used to show that the second start leaves
            // them untouched.
            DateTime[] times = _Downloaded.Select(File.GetLastWriteTimeUtc).ToArray();
            // Empties the request log, so only the second start's requests count.
            m_Requests.GetStringBuilder().Clear();

            AppDomain d = _Start(s_Port);

            string[] requests = m_Requests.ToString().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToArray();
            // Lines are trimmed of '\r' and sorted, so their order does not matter: only the index
            // and the licence archive are fetched.
            Assert.Equal(new[] { "GET /customer/2/index_keymag.txt", "GET /customer/2/license/lic_1.0.4.0_0.0.0.1.zip" }, requests.OrderBy(x => x));
            Assert.Equal(times, _Downloaded.Select(File.GetLastWriteTimeUtc).ToArray());
            Assert.Equal(Path.Combine(_Dir("common"), "appdata_1.0.0.0_1.0.1.0.dksdb"), _Get<string>(d, "AppData"));
            Assert.Equal(LicStatus.Err_NotPresent_ExpiresSoon, _Get<LicStatus>(d, "Status"));
            AppDomain.Unload(d);
        }

        [Fact]
        public void StartWithoutServer_ComesUpFromTheLocalFiles_AndSaysTheServerIsNotReachable()
        {
            // A first start online leaves the local files that the offline start needs.
            AppDomain.Unload(_Start(s_Port));

            // A free port with nothing listening, so the server cannot be reached.
            AppDomain d = _Start(_FreePort());

            Assert.Equal(Path.Combine(_Dir("common"), "appdata_1.0.0.0_1.0.1.0.dksdb"), _Get<string>(d, "AppData"));
            Assert.False(string.IsNullOrEmpty(_Get<string>(d, "AppDataVers")));
            Assert.False(string.IsNullOrEmpty(_Get<string>(d, "ArticleVers")));
            Assert.True(_Get<bool>(d, "WndUserDataOpen"));
            // The app data update display includes the Msg_Upd6 text, the same string ID the
            // licence status reports.
            Assert.Contains(_Get<string>(d, "Msg_Upd6"), _Get<string>(d, "AppDataUpdate"));
            Assert.Equal(LicStatus.Err_NotOnline, _Get<LicStatus>(d, "Status"));
            Assert.Equal(StrID.Msg_Upd6, _Get<StrID>(d, "StatusStrID"));
            AppDomain.Unload(d);
        }
    }
}
