/*
 * Keeps dated backup copies of the customer data file. Step 2 only records the data file and
 * backup folder paths, so Worker_Cleanup depends on it having run first. Cleanup makes at most one
 * copy per day and then deletes the oldest backups beyond the limit.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;

using CommonClasses;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
    public class MyStartupItem_DataBackup : MyStartupItem
    {
        #region [private] Fields
        /// <summary>
        /// The limit applies only to files whose names parse as backups of this data file.
        /// </summary>
        private const int MaxCnt_Backup = 10;
        private string m_PathAndFile_CustData;
        private string m_Path_Backup;
        #endregion
        #region [public] Type, Flag
        public override StartupItemType Type
        {
            get
            {
                return StartupItemType.DataBackup;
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
            m_PathAndFile_CustData = DbU_Cluster.GetPathAndFileName_CustData();
            m_Path_Backup = DbU_Cluster.GetPath(PathIndex.Backup);
        }
        public override void Worker_Cleanup()
        {
            // If step 2 has not run, no backup path is set, or the data file does not exist,
            // nothing is done.
            if (string.IsNullOrWhiteSpace(m_Path_Backup) || !File.Exists(m_PathAndFile_CustData))
            {
                return;
            }
            Directory.CreateDirectory(m_Path_Backup);

            //one backup of the customer data a day, the newest are kept
            string fileWithoutExt = Path.GetFileNameWithoutExtension(m_PathAndFile_CustData);
            MyList<Tuple<DateTime, string>> backupLi = new MyList<Tuple<DateTime, string>>();
            foreach (string file in Directory.EnumerateFiles(m_Path_Backup).Select(x => Path.GetFileName(x)))
            {
                if (TryParseBackup(fileWithoutExt, file, out DateTime dt))
                {
                    backupLi.Add(Tuple.Create(dt, file));
                }
            }
            // A new copy is made only if no parsed backup carries today's date; the date comes
            // from the file name, not from the file's timestamps.
            if (!backupLi.Any(x => x.Item1.Date == DateTime.Now.Date))
            {
                File.Copy(m_PathAndFile_CustData, Path.Combine(m_Path_Backup, MyPath.FormatFileName_CustomerDataBackup(fileWithoutExt, DateTime.Now)), true);
            }

            // The list is taken from before today's copy, and the newest 9 are kept. For example,
            // with 12 parsed backups the 3 oldest are deleted.
            MyHashSet<string> hashOld = new MyHashSet<string>(backupLi.OrderByDescending(x => x.Item1).Skip(MaxCnt_Backup - 1).Select(x => x.Item2));
            CleanupFiles(m_Path_Backup, x => hashOld.Contains(x));
        }
        #endregion
        #region [private] Try Parse Backup
        /// <summary>
        /// Builds a sample name from DateTime.MinValue to find where the timestamp sits. It then
        /// accepts a file only if it has the same prefix, suffix and length, and if the timestamp
        /// part parses.
        /// </summary>
        private static bool TryParseBackup(string fileWithoutExt, string file, out DateTime dt)
        {
            // <file> [2021-08-10 11-39].backup.dksdb
            dt = DateTime.MinValue;
            string dtFormat = "yyyy-MM-dd HH-mm";
            string sample = MyPath.FormatFileName_CustomerDataBackup(fileWithoutExt, dt);
            // The search starts after the base name's length, so date-like text inside the base
            // name is not mistaken for the timestamp.
            int pos = sample.IndexOf(dt.ToString(dtFormat), fileWithoutExt.Length);
            string start = sample.Substring(0, pos);
            string end = sample.Substring(pos + dtFormat.Length);
            // The timestamp format has a fixed width, so a matching name must be exactly as long
            // as the sample.
            if (!file.StartsWith(start) || !file.EndsWith(end) || file.Length != sample.Length)
            {
                return false;
            }
            // The timestamp is parsed exactly with the invariant culture; on failure, dt holds its
            // default value and false is returned.
            return DateTime.TryParseExact(file.Substring(pos, dtFormat.Length), dtFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt);
        }
        #endregion
    }
}
