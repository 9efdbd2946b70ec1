/*
 * Startup item for one help file, set up by type, file type and name prefix. The flags ask for a
 * lazy worker-thread download to a destination file plus a cleanup. Cleanup deletes older files
 * that carry this item's prefix.
 */
using System;

using CommonClasses;

namespace KeyMagic.Sources
{
    public class MyStartupItem_Help : MyStartupItem
    {
        #region [private] Fields
        private StartupItemType m_Type;
        private FileType m_FileType;
        private string m_Prefix;
        #endregion
        #region [public] [Constructor]
        public MyStartupItem_Help(StartupItemType Type, FileType FileType, string Prefix)
        {
            m_Type = Type;
            m_FileType = FileType;
            m_Prefix = Prefix;
            // Each instance gets its own update info, created for its Type.
            UpdInfo = new MyUpdateInfo(Type);
        }
        #endregion
        #region [public] Type, Flag, FileType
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
                return StartupFlag.HasWorker_OtherThread | StartupFlag.HasDestFile | StartupFlag.LazyDownload | StartupFlag.HasWorker_Cleanup;
            }
        }
        public override FileType FileType
        {
            get
            {
                return m_FileType;
            }
        }
        #endregion
        #region [public] (override) Worker_Cleanup
        public override void Worker_Cleanup()
        {
            MyUpdateInfo updInfo = MyStartup.GetUpdInfo(Type);
            // No valid destination means no cleanup, so the files stay.
            if (!updInfo.UpdItemDest.IsValid)
            {
                return;
            }
            MyFileInfo fileInfo = MyFileInfo.New(FileTypeMode.Standard, FileType);
            // The case-insensitive prefix plus underscore limits deletion to this item's files
            // when items share a folder. For example, the prefix "X" matches "x_a" but not "XY_a".
            // The current destination file is always kept.
            CleanupFiles(fileInfo.PathLocal, x => x.StartsWith(m_Prefix + "_", StringComparison.OrdinalIgnoreCase) && x != updInfo.UpdItemDest.Path.FileAndExt && fileInfo.TryParseFileName(x));
        }
        #endregion
    }
}
