/*
 * Handles the startup work for the setup file: a worker on another thread plus a cleanup step.
 * Cleanup deletes a setup file already on disk at MyUpdate.PathAndFile_Setup, but only when no
 * setup start is requested now.
 */
using System.IO;

using CommonClasses;

namespace KeyMagic.Sources
{
    public class MyStartupItem_Setup : MyStartupItem
    {
        #region [public] Type, Flag, FileType
        public override StartupItemType Type
        {
            get
            {
                return StartupItemType.Setup;
            }
        }
        public override StartupFlag Flag
        {
            get
            {
                return StartupFlag.HasWorker_OtherThread | StartupFlag.HasWorker_Cleanup;
            }
        }
        public override FileType FileType
        {
            get
            {
                return FileType.Setup;
            }
        }
        #endregion
        #region [public] (override) Worker_Cleanup
        public override void Worker_Cleanup()
        {
            //setup of an update that has been started before
            if (!MyUpdate.StartSetup && File.Exists(MyUpdate.PathAndFile_Setup))
            {
                File.Delete(MyUpdate.PathAndFile_Setup);
            }
        }
        #endregion
    }
}
