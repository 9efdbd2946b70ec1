/*
 * Downloads an available setup program into the local temporary folder and launches it later.
 * PrepareSetup sets StartSetup after the download succeeds, and CheckForLaunchSetup, called
 * afterwards, starts the file once and clears the flag.
 */
using System;
using System.Diagnostics;
using System.IO;

using CommonClasses;

namespace KeyMagic.Sources
{
    public static class MyUpdate
    {
        #region [public] (static) StartSetup, PathAndFile_Setup
        public static bool StartSetup { get; private set; }

        public static string PathAndFile_Setup
        {
            get { return MyPath.Get(PathItemID.PathLocal_Tmp, PathItemID.File_SetupExe).LocalPathAndFile; }
        }
        #endregion
        #region [public] (static) Prepare Setup
        public static bool PrepareSetup(EnvUser User)
        {
            // Customers get the general setup item; every other user kind gets the per-user one.
            StartupItemType type = (User == EnvUser.Customers) ? StartupItemType.Setup : StartupItemType.SetupUser;
            MyUpdateInfo updInfo = MyStartup.GetUpdInfo(type);
            if (!updInfo.IsUpdateAvailable)
            {
                return false;
            }
            // The file type of the registered startup item picks the web location, falling back to
            // Setup. The zip named in the update info is extracted to PathAndFile_Setup, and if
            // this throws, StartSetup stays unchanged.
            MyWeb.Access
            (
                MyStartup.TryGetItem(type, out MyStartupItem item) ? item.FileType : FileType.Setup,
                x => x.DownloadZipToFile(x.Path + updInfo.UpdItemSrc.Path.FileAndExt, PathAndFile_Setup)
            );
            StartSetup = true;
            return true;
        }
        #endregion
        #region [public] (static) Check For Launch Setup
        public static void CheckForLaunchSetup()
        {
            if (!StartSetup || !File.Exists(PathAndFile_Setup))
            {
                return;
            }
            // The flag is cleared before the process starts, so a second call does nothing even if
            // Process.Start throws.
            StartSetup = false;
            Process.Start(new ProcessStartInfo(PathAndFile_Setup) { UseShellExecute = true });
        }
        #endregion
    }
}
