/*
 * Opens the customer database in main-thread step 2. It creates the folder if needed and, if the
 * current file is missing, copies in an existing file from an older version first. Then it opens
 * or creates the database and throws if that fails.
 */
using System;
using System.IO;
using System.Linq;

using CommonClasses;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
    public class MyStartupItem_CustData : MyStartupItem
    {
        #region [public] Type, Flag
        public override StartupItemType Type
        {
            get
            {
                return StartupItemType.CustData;
            }
        }
        public override StartupFlag Flag
        {
            get
            {
                return StartupFlag.HasWorker_MainThread_Step2;
            }
        }
        #endregion
        #region [public] (override) Worker_MainThread_Step2
        public override void Worker_MainThread_Step2()
        {
            string pathAndFile = DbU_Cluster.GetPathAndFileName_CustData();
            string path = Path.GetDirectoryName(pathAndFile);
            // CreateDirectory does nothing if the folder already exists.
            Directory.CreateDirectory(path);

            //customer data of an older version is taken over and converted on opening
            if (!File.Exists(pathAndFile))
            {
                // Of the names in the history that exist in the same folder, the last one in list
                // order is taken; null means none exists and nothing is copied.
                string pathAndFileOld = DbP_Cluster.Cus_GetFileNameHistory(false).Select(x => Path.Combine(path, x)).LastOrDefault(x => File.Exists(x));
                if (pathAndFileOld != null)
                {
                    File.Copy(pathAndFileOld, pathAndFile);
                }
            }

            MyDbResult res = DbP_Cluster.Cus_CreateOrOpen(pathAndFile);
            if (!res.IsSuccess)
            {
                throw new Exception(MyStartup.FormatExceptionMsg("CustData: " + res.m_Result.ToString(), res.m_Msg + "\n" + pathAndFile));
            }
        }
        #endregion
    }
}
