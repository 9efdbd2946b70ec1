/*
 * Startup item for release notes of one type. Items of the "latest" types do not download a file
 * of their own. Instead, they wait for the worker of the item named by m_TypeOther and copy its
 * destination. All other items download to a destination file and delete older files with their
 * prefix.
 */
using System;

using CommonClasses;

namespace KeyMagic.Sources
{
    public class MyStartupItem_ReleaseNotes : MyStartupItem
    {
        #region [private] Fields
        private StartupItemType m_Type;
        private StartupItemType m_TypeOther;
        private FileType m_FileType;
        private string m_Prefix;
        #endregion
        #region [public] [Constructor]
        public MyStartupItem_ReleaseNotes(StartupItemType Type, StartupItemType TypeOther, FileType FileType, string Prefix)
        {
            m_Type = Type;
            m_TypeOther = TypeOther;
            m_FileType = FileType;
            m_Prefix = Prefix;
            UpdInfo = new MyUpdateInfo(Type);
        }
        #endregion
        #region [public] Type, Flag, FileType, IsLatest
        public override StartupItemType Type
        {
            get
            {
                return m_Type;
            }
        }
        public override StartupFlag Flag
        {
            get
            {
                // Latest items have only a worker-thread step: no destination file and no cleanup.
                if (IsLatest)
                {
                    //the latest release notes are those of the other item, which downloads them
                    return StartupFlag.HasWorker_OtherThread;
                }
                return StartupFlag.HasWorker_OtherThread | StartupFlag.HasDestFile | StartupFlag.HasWorker_Cleanup;
            }
        }
        public override FileType FileType
        {
            get
            {
                return m_FileType;
            }
        }
        /// <summary>
        /// True only for the four ReleaseNotesLatest types DE, FR, IT and EN.
        /// </summary>
        public bool IsLatest
        {
            get
            {
                switch (m_Type)
                {
                    case StartupItemType.ReleaseNotesLatestDE:
                    case StartupItemType.ReleaseNotesLatestFR:
                    case StartupItemType.ReleaseNotesLatestIT:
                    case StartupItemType.ReleaseNotesLatestEN:
                        return true;
                    default:
                        return false;
                }
            }
        }
        #endregion
        #region [public] (override) Worker_Other, Worker_Cleanup
        public override string Worker_Other()
        {
            string errMsg = base.Worker_Other();
            // Waits only if the other item exists and its worker task has started. Wait blocks
            // this worker until that task ends, and a fault in that task is raised here.
            if (IsLatest && MyStartup.TryGetItem(m_TypeOther, out MyStartupItem itemOther) && itemOther.TaskOtherWorker != null)
            {
                itemOther.TaskOtherWorker.Wait();
                MyUpdateInfo updInfoOther = MyStartup.GetUpdInfo(m_TypeOther);
                lock (UpdInfo)
                {
                    // The other item's destination is copied with CloneIt under the lock on this
                    // item's UpdInfo.
                    UpdInfo.UpdItemDest = updInfoOther.UpdItemDest.CloneIt();
                }
            }
            return errMsg;
        }
        public override void Worker_Cleanup()
        {
            MyUpdateInfo updInfo = MyStartup.GetUpdInfo(Type);
            // Cleanup is skipped when no valid destination exists.
            if (!updInfo.UpdItemDest.IsValid)
            {
                return;
            }
            MyFileInfo fileInfo = MyFileInfo.New(FileTypeMode.Standard, FileType);
            // Deletes files with this prefix and an underscore, compared case-insensitively, that
            // parse as this file type, except the current destination file.
            CleanupFiles(fileInfo.PathLocal, x => x.StartsWith(m_Prefix + "_", StringComparison.OrdinalIgnoreCase) && x != updInfo.UpdItemDest.Path.FileAndExt && fileInfo.TryParseFileName(x));
        }
        #endregion
    }
}
