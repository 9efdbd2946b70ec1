/*
 * Runs the program's database layers end to end against real files in a temporary folder, which
 * each test instance creates and deletes again. The constructor sets up cultures, location and
 * MyDb_Cluster, and Dispose closes the clusters, clears the logged-in user and removes the folder.
 * The clusters are reached through static members such as DbP_Cluster.User_LoggedIn and
 * DbM_Cluster.M, so every test shares their state, and the assembly attribute below keeps the
 * tests from running in parallel. Project tests go through _NewProjectWithLockSys, which unpacks
 * and opens the shipped application data, opens the customer data, logs in and creates a project
 * holding one lock system.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using CommonClasses;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Forms_and_Controls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KeyMagic.Tests
{
    public class DataBaseTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own random folder under
        /// the temp path and never sees another test's files.
        /// </summary>
        private readonly string m_Root = Path.Combine(Path.GetTempPath(), "km_db_" + Path.GetRandomFileName());

        public DataBaseTests()
        {
            Directory.CreateDirectory(m_Root);
            MyCultureInfos.Init(CultureInfo.CurrentUICulture);
            MyLocation.Init_StartUp(CultureInfo.CurrentCulture);
            MyDb_Cluster.Init();
        }

        public void Dispose()
        {
            MyDb_Cluster.Close();
            // The login is static and is set by MainForm.Login in _OpenAppAndCustData; clearing it
            // keeps the next test from starting as a logged-in user.
            DbP_Cluster.User_LoggedIn = null;
            // The clusters are closed on the line above first, so no database file in the folder
            // is still held open when the folder is deleted.
            Directory.Delete(m_Root, true);
        }

        private string _File(string Name)
        {
            return Path.Combine(m_Root, Name);
        }

        private static void _AssertOK(MyDbResult Res)
        {
            Assert.True(Res.IsSuccess, Res.m_Result + ": " + Res.m_Msg);
        }

        private void _OpenAppAndCustData()
        {
            // The path is relative to the test output folder and climbs five levels to the stubs
            // folder, so it breaks if the output folder sits at another depth.
            string zip = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/WebServer/data/customer/2/appdata/keymag/appdata_1.0.0.0_1.0.1.0.zip");
            ZipFile.ExtractToDirectory(zip, m_Root);
            _AssertOK(DbP_Cluster.Sys_Open_MultiprocessReadOnly(_File("appdata_1.0.0.0_1.0.1.0.dksdb")));
            _AssertOK(DbP_Cluster.Cus_CreateOrOpen(_File("custdata.dksdb")));
            Assert.True(MainForm.Login(null));
        }

        private MyRecMain_LockSys _NewProjectWithLockSys()
        {
            _OpenAppAndCustData();
            // The template comes from the logged-in user, so this only works after the Login call
            // in _OpenAppAndCustData has succeeded.
            MyRecAppData_Template template = DbP_Cluster.LoadRec_Template(DbP_Cluster.User_LoggedIn.p_Template_Guid);
            _AssertOK(DbM_Cluster.M.CreateAndOpen_ExclusiveReadWrite(_File("project.dkdb"), template.p_Container.p_AllUser_Template, template.p_Container.p_User_Template));

            MyRecMain_LockSys lockSys = DbM_Cluster.M.NewRec_LockSys(SystemType.Other, StuPlanningType.Conventional);
            lockSys.InsertRec();
            return lockSys;
        }

        [Fact]
        public void NewProject_KeysCylsAndSuitings_ReadBackByDbMQueries()
        {
            MyRecMain_LockSys lockSys = _NewProjectWithLockSys();
            DbM dbm = DbM_Cluster.M;
            dbm.NewRec_Suiting(lockSys.p_ID, SuitingType.KeyNormal).InsertRec();
            MyRecMain_Key key = dbm.NewRec_Key(lockSys.p_ID);
            key.p_Desc = "Main door";
            key.p_Quantity = 3;
            key.InsertRec();
            dbm.NewRec_Cyl(lockSys.p_ID).InsertRec();

            MyRecMain_Key loaded = dbm.LoadRec_Key_Top_ByLockSys(lockSys.p_ID);
            Assert.Equal(key.p_ID, loaded.p_ID);
            Assert.Equal("Main door", loaded.p_Desc);
            Assert.Equal(3, loaded.p_Quantity);
            Assert.NotNull(dbm.LoadRec_Cyl_Top_ByLockSys(lockSys.p_ID));
            // Only lockSys.p_ID has a cylinder, so the query for the next id gives null, which
            // shows that the lookup filters by lock system.
            Assert.Null(dbm.LoadRec_Cyl_Top_ByLockSys(lockSys.p_ID + 1));
            Assert.Single(dbm.LoadList_Suiting_ByLockSys(MyTblMain.p_KeySuiting, lockSys.p_ID));
            Assert.Empty(dbm.LoadList_Suiting_ByLockSys(MyTblMain.p_CylSuiting, lockSys.p_ID));
        }

        [Fact]
        public void DeleteLockSys_RefusedWhileKeysHangOnIt_ThenTakesItsOwnRowsAlong()
        {
            MyRecMain_LockSys lockSys = _NewProjectWithLockSys();
            DbM dbm = DbM_Cluster.M;
            MyRecMain_Key key = dbm.NewRec_Key(lockSys.p_ID);
            key.InsertRec();

            // A key still refers to the lock system, so this delete leaves the row in place, and
            // the test expects no exception from it.
            lockSys.DeleteRec();
            Assert.NotNull(dbm.LoadRec_ByPrimaryId<MyRecMain_LockSys>(lockSys.p_ID));

            key.DeleteRec();
            lockSys.DeleteRec();
            Assert.Null(dbm.LoadRec_ByPrimaryId<MyRecMain_LockSys>(lockSys.p_ID));
            // Once the key is gone, the delete goes through and takes the sort-key rows of this
            // lock system along, while sort-key rows that belong to no lock system remain.
            Assert.False(dbm.HasRec_Equal(MyTblMain.p_SortKey, FldID_Main.SortKey_FK_LockSys_ID, lockSys.p_ID, null));
            Assert.True(dbm.HasRec_IsNull(MyTblMain.p_SortKey, FldID_Main.SortKey_FK_LockSys_ID));
        }

        [Fact]
        public void CustomerData_CreateOrOpen_CreatesTheSystemUsers_AndReopensTheFile()
        {
            _AssertOK(DbP_Cluster.Cus_CreateOrOpen(_File("custdata.dksdb")));
            Guid admin = DbP_Cluster.User_Administrator.p_Guid;
            Assert.NotNull(DbP_Cluster.Addr_YourOrg);
            // This flag is set before the close, and after the reopen it reads back true, so it is
            // stored in the file; the unchanged administrator guid shows that the reopen did not
            // create the system users again.
            DbP_Cluster.Cus_Updates = true;

            DbP_Cluster.Close();
            _AssertOK(DbP_Cluster.Cus_CreateOrOpen(_File("custdata.dksdb")));

            Assert.Equal(admin, DbP_Cluster.User_Administrator.p_Guid);
            Assert.True(DbP_Cluster.Cus_Updates);
        }

        [Fact]
        public void WindowData_SetValue_RetriesWhenAnotherProcessChangedTheRow()
        {
            string file = _File("WndUserData.dksdb");
            _AssertOK(DbU_Cluster.CreateOrOpen(file));
            var other = new DbU_Cluster.DbU();
            _AssertOK(other.CreateOrOpen_MultiProcessReadWrite(file));
            other.Close();

            DbU_Cluster.p_Version = "99.0.0.0";
            // The count includes the open by other, which changed the row after U had read it, so
            // it reads back 2.
            Assert.Equal(2, DbU_Cluster.U.Rec_System.GetValue<int>(DbU_Cluster.fldOpenCnt));

            DbU_Cluster.Close();
            Assert.Equal(DbResult.Version, DbU_Cluster.CreateOrOpen(file).m_Result);
        }

        [Fact]
        public void Open_ForeignFile_GivesTheProgramsDbResult()
        {
            _AssertOK(DbP_Cluster.Cus_CreateOrOpen(_File("custdata.dksdb")));
            DbP_Cluster.Close();
            // A customer data file opened as window data is refused with DbResult.Stamp and leaves
            // U closed, while a text file gives DbResult.Err with the file name in the message.
            Assert.Equal(DbResult.Stamp, DbU_Cluster.CreateOrOpen(_File("custdata.dksdb")).m_Result);
            Assert.False(DbU_Cluster.U.m_IsOpen);

            File.WriteAllText(_File("text.dksdb"), "no database");
            MyDbResult res = DbU_Cluster.CreateOrOpen(_File("text.dksdb"));
            Assert.Equal(DbResult.Err, res.m_Result);
            Assert.Contains("text.dksdb", res.m_Msg);
        }
    }
}
