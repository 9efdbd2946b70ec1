/*
 * Applies the culture and location stored in the user settings in main-thread step 2.
 */
using CommonClasses;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
    public class MyStartupItem_InitStep2 : MyStartupItem
    {
        #region [public] Type, Flag
        public override StartupItemType Type
        {
            get
            {
                return StartupItemType.InitStep2;
            }
        }
        public override StartupFlag Flag
        {
            get
            {
                //after the user settings are open
                return StartupFlag.HasWorker_MainThread_Step2;
            }
        }
        #endregion
        #region [public] (override) Worker_MainThread_Step2
        public override void Worker_MainThread_Step2()
        {
            // A stored culture is applied only if it is known and flagged for the program;
            // otherwise the current culture stays.
            if (MyCultureInfos.TryGet(DbU_Cluster.p_CultID, out MyCult cult) && cult.IsFlagSet(CultureFlag.Program))
            {
                MyCultureInfos.Current = cult;
            }

            MyLocation location = MyLocation.Get(DbU_Cluster.p_LocationID);
            // An unknown location id leaves the current location unchanged.
            if (location != null)
            {
                MyLocation.CurrentID = location.m_ID;
            }
        }
        #endregion
    }
}
