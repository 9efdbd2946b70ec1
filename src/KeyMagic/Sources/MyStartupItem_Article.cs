/*
 * Startup item for the article data file. The flags ask for a worker-thread download to a
 * destination file, a main-thread step 2 and a cleanup. Step 2 loads the destination file into
 * MyArtData. Cleanup deletes older article files.
 */
using System;

using CommonClasses;
using KeyMagic.Sources.Article;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
    public class MyStartupItem_Article : MyStartupItem
    {
        #region [public] Type, Flag, FileType
        public override StartupItemType Type
        {
            get
            {
                return StartupItemType.Article;
            }
        }
        public override StartupFlag Flag
        {
            get
            {
                return StartupFlag.HasWorker_OtherThread | StartupFlag.HasDestFile | StartupFlag.HasWorker_MainThread_Step2 | StartupFlag.HasWorker_Cleanup;
            }
        }
        public override FileType FileType
        {
            get
            {
                return FileType.Article;
            }
        }
        #endregion
        #region [public] (override) Worker_MainThread_Step2, Worker_Cleanup
        public override void Worker_MainThread_Step2()
        {
            MyUpdateInfo updInfo = MyStartup.GetUpdInfo(Type);
            MyDbResult res = MyArtData.LoadNew(updInfo.UpdItemDest.Path.LocalPathAndFile);
            if (!res.IsSuccess)
            {
                // A failed load throws, and the message includes the result code, the message and
                // the file path.
                throw new Exception(MyStartup.FormatExceptionMsg("Article: " + res.m_Result.ToString(), res.m_Msg + "\n" + updInfo.UpdItemDest.Path.LocalPathAndFile));
            }
        }
        public override void Worker_Cleanup()
        {
            MyUpdateInfo updInfo = MyStartup.GetUpdInfo(Type);
            // Without a valid destination, cleanup is skipped and the existing files are kept.
            if (!updInfo.UpdItemDest.IsValid)
            {
                return;
            }
            MyFileInfo fileInfo = MyFileInfo.New(FileTypeMode.Standard, FileType);
            // Deletes every file in the local folder whose name parses as this file type, except
            // the current destination file.
            CleanupFiles(fileInfo.PathLocal, x => x != updInfo.UpdItemDest.Path.FileAndExt && fileInfo.TryParseFileName(x));
        }
        #endregion
    }
}
