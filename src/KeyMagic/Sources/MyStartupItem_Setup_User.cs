/*
 * Startup item for the per-user setup: it reports the SetupUser item type and file type and asks
 * only for a worker that runs on a thread other than the main thread.
 */
using CommonClasses;

namespace KeyMagic.Sources
{
    public class MyStartupItem_Setup_User : MyStartupItem
    {
        #region [public] Type, Flag, FileType
        public override StartupItemType Type
        {
            get
            {
                return StartupItemType.SetupUser;
            }
        }
        public override StartupFlag Flag
        {
            get
            {
                return StartupFlag.HasWorker_OtherThread;
            }
        }
        public override FileType FileType
        {
            get
            {
                return FileType.SetupUser;
            }
        }
        #endregion
    }
}
