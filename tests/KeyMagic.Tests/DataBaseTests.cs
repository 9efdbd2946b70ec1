using System;
using System.Globalization;
using System.IO;
using CommonClasses;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KeyMagic.Tests
{
    public class DataBaseTests : IDisposable
    {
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
            DbP_Cluster.User_LoggedIn = null;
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

        [Fact]
        public void CustomerData_CreateOrOpen_CreatesTheSystemUsers_AndReopensTheFile()
        {
            _AssertOK(DbP_Cluster.Cus_CreateOrOpen(_File("custdata.dksdb")));
            Guid admin = DbP_Cluster.User_Administrator.p_Guid;
            Assert.NotNull(DbP_Cluster.Addr_YourOrg);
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
            Assert.Equal(2, DbU_Cluster.U.Rec_System.GetValue<int>(DbU_Cluster.fldOpenCnt));

            DbU_Cluster.Close();
            Assert.Equal(DbResult.Version, DbU_Cluster.CreateOrOpen(file).m_Result);
        }

        [Fact]
        public void Open_ForeignFile_GivesTheProgramsDbResult()
        {
            _AssertOK(DbP_Cluster.Cus_CreateOrOpen(_File("custdata.dksdb")));
            DbP_Cluster.Close();
            Assert.Equal(DbResult.Stamp, DbU_Cluster.CreateOrOpen(_File("custdata.dksdb")).m_Result);
            Assert.False(DbU_Cluster.U.m_IsOpen);

            File.WriteAllText(_File("text.dksdb"), "no database");
            MyDbResult res = DbU_Cluster.CreateOrOpen(_File("text.dksdb"));
            Assert.Equal(DbResult.Err, res.m_Result);
            Assert.Contains("text.dksdb", res.m_Msg);
        }
    }
}
