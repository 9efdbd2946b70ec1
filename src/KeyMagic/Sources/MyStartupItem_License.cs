/*
 * Downloads the license data on a worker thread and hands it to MyLicLoader.StartupWorker.
 * Download and loader failures are caught and never leave this method.
 */
using System;

using CommonClasses;

namespace KeyMagic.Sources
{
    public class MyStartupItem_License : MyStartupItem
    {
        #region [public] Type, Flag
        public override StartupItemType Type
        {
            get
            {
                return StartupItemType.License;
            }
        }
        public override StartupFlag Flag
        {
            get
            {
                return StartupFlag.HasWorker_OtherThread;
            }
        }
        #endregion
        #region [public] (override) Worker_Other
        public override string Worker_Other()
        {
            string data;
            try
            {
                data = MyWeb.Access<string>(WebServerItem.LicenseNew, x => x.DownloadZipToStr(x.Path + x.FileName));
                // The lock serializes this with other code that locks the same UpdInfo; CheckTime
                // is set only after a successful download.
                lock (UpdInfo)
                {
                    UpdInfo.CheckTime = DateTime.Now;
                }
            }
            catch
            {
                // A failed download still calls the loader, with an empty string.
                data = string.Empty;
            }

            try
            {
                MyLicLoader.StartupWorker(data);
            }
            catch
            {
                // A loader exception sets the status to Err instead of passing the exception on.
                MyLicLoader.Stat.Status = LicStatus.Err;
            }
            // Always returns an empty error message.
            return string.Empty;
        }
        #endregion
    }
}
