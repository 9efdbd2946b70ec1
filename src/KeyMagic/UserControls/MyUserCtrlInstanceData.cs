/*
 * Default per-instance data for a user control, whose load and save hooks do nothing. SaveToDb
 * falls back to SaveNoneDb, so a derived class that overrides only SaveNoneDb changes both; unless
 * overridden, both return CtrlFlag.None.
 */
using CommonClasses;

namespace KeyMagic.UserControls
{
    public class MyUserCtrlInstanceData : IMyUserCtrlInstanceData
    {
        public MyUserCtrlInstanceData()
        {
            p_UserCtrl = null;
        }

        public MyUserControl p_UserCtrl { get; set; }

        public virtual void Load() { }

        public virtual CtrlFlag SaveNoneDb()
        {
            return CtrlFlag.None;
        }

        public virtual CtrlFlag SaveToDb()
        {
            return SaveNoneDb();
        }
    }
}
