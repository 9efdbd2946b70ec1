/*
 * Startup item for the Helpkwd file. It is downloaded lazily on a worker thread, and cleanup
 * deletes stale copies.
 */
using CommonClasses;

namespace KeyMagic.Sources
{
    public class MyStartupItem_Helpkwd : MyStartupItem
    {
        #region [public] Type, Flag, FileType
        public override StartupItemType Type
        {
            get
            {
                return StartupItemType.Helpkwd;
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
                return FileType.Helpkwd;
            }
        }
        #endregion
        #region [public] (override) Worker_Cleanup
        public override void Worker_Cleanup()
        {
            MyUpdateInfo updInfo = MyStartup.GetUpdInfo(Type);
            // Cleanup runs only when a valid destination exists.
            if (!updInfo.UpdItemDest.IsValid)
            {
                return;
            }
            MyFileInfo fileInfo = MyFileInfo.New(FileTypeMode.Standard, FileType);
            // Deletes files that parse as this file type, except the current destination file.
            CleanupFiles(fileInfo.PathLocal, x => x != updInfo.UpdItemDest.Path.FileAndExt && fileInfo.TryParseFileName(x));
        }
        #endregion
    }
}
