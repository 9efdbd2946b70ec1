/*
 * Opens or creates the per-user window data database during the second main-thread startup step,
 * and at cleanup removes old backup copies of it. Step2 stores the data directory in m_Path, and
 * Worker_Cleanup reuses it, so cleanup relies on Step2 having run first. If an existing file
 * cannot be opened because of its format, stamp or version, it is copied to a timestamped backup
 * beside it and a fresh database is created in its place. Any other failure, or a failed retry,
 * throws.
 */
using System;
using System.IO;

using CommonClasses;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
    public class MyStartupItem_WndUserData : MyStartupItem
    {
        #region [private] Fields
        /// <summary>
        /// Age limit in days for backup copies. A backup stamped 31 days before now matches the
        /// cleanup predicate; one stamped 29 days before does not.
        /// </summary>
        private const int MaxDays_Backup = 30;
        private string m_Path;
        #endregion
        #region [public] Type, Flag
        public override StartupItemType Type
        {
            get
            {
                return StartupItemType.WndUserData;
            }
        }
        public override StartupFlag Flag
        {
            get
            {
                return StartupFlag.HasWorker_MainThread_Step2 | StartupFlag.HasWorker_Cleanup;
            }
        }
        #endregion
        #region [public] (override) Worker_MainThread_Step2, Worker_Cleanup
        public override void Worker_MainThread_Step2()
        {
            MyPathRes path = MyPath.Get(PathItemID.PathLocal_UserData, MyPath.FileWndUserDataDksdb);
            path.LocalEnsureDirectories();
            m_Path = path.LocalDirectories;

            MyDbResult res = DbU_Cluster.CreateOrOpen(path.LocalPathAndFile);
            // Only these three results, and only when the file actually exists, lead to replacing
            // the file. Other errors fall straight through to the exception below.
            if (!res.IsSuccess && path.LocalFileExists() && (res.m_Result == DbResult.InvalidDBFormat || res.m_Result == DbResult.Stamp || res.m_Result == DbResult.Version))
            {
                //keep the unusable file as backup and start with a new one
                DbU_Cluster.Close();
                // The cluster is closed first so the file is no longer held open when it is copied
                // and deleted. The backup name comes from the current time, and an existing file
                // with that name is overwritten.
                File.Copy(path.LocalPathAndFile, MyPath.Get(m_Path, MyPath.FormatFileName_WndUserData(DateTime.Now)).LocalPathAndFile, true);
                File.Delete(path.LocalPathAndFile);
                res = DbU_Cluster.CreateOrOpen(path.LocalPathAndFile);
            }
            if (!res.IsSuccess)
            {
                throw new Exception(MyStartup.FormatExceptionMsg("WndUserData: " + res.m_Result.ToString(), res.m_Msg + "\n" + path.LocalPathAndFile));
            }
        }
        public override void Worker_Cleanup()
        {
            DateTime dtMin = DateTime.Now.AddDays(-MaxDays_Backup);
            // m_Path is the directory set in Step2. The predicate passed to CleanupFiles selects
            // only names that parse as window data backups with a timestamp older than dtMin.
            CleanupFiles(m_Path, x => MyPath.TryParse_WndUserData(x, out DateTime dt) && dt < dtMin);
        }
        #endregion
    }
}
