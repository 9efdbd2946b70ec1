/*
 * Gives the rest of the program one static entry point to two application-data databases: a
 * read-only system database (Sys) and a read-write customer database (Cus), both built on the
 * shared DbP_Common schema of system, address, privilege, template and user tables. Init must run
 * before any other member, since every accessor goes through the static Sys and Cus instances. Sys
 * caches are filled once at open, while reads of Cus data first compare stored per-row timestamps
 * with the cached records and reload only rows that changed, so edits made by another process
 * become visible. Writes go through the Synch_* methods, which delete, insert or update rows and
 * then replace the matching Cus cache. Opening a new or existing database ends in Finalize_Common,
 * which inserts any missing built-in rows and reports an error when it cannot.
 */
namespace KeyMagic.Sources.DataBase
{
    using System;
    using System.Linq;
    using System.Collections;
    using System.Windows.Forms;
    using System.Collections.Generic;
    using VistaDB.DDA;
    using CommonClasses;
    using CommonControls;

    public static class DbP_Cluster
    {
        /// <summary>
        /// Written into the stamp field of the system record when a database is created, via the
        /// Stamp override of DbP_Common.
        /// </summary>
        public const string Stamp = "application or customer data";

        /// <summary>
        /// Both instances are created by Init and stay null until then; Close tolerates that null
        /// state, but every other member dereferences them directly.
        /// </summary>
        private static DbP_Sys Sys;
        private static DbP_Cus Cus;

        /// <summary>
        /// Only constructs the two objects; opening happens later through
        /// Sys_Open_MultiprocessReadOnly and Cus_CreateOrOpen, and the caches stay empty until
        /// then.
        /// </summary>
        public static void Init()
        {
            Sys = new DbP_Sys();
            Cus = new DbP_Cus();
        }

        public static void Close()
        {
            if (Sys != null)
                Sys.Close();

            if (Cus != null)
                Cus.Close();
        }

        /// <summary>
        /// Opens the system database so that several processes can read it while none writes to it.
        /// </summary>
        public static MyDbResult Sys_Open_MultiprocessReadOnly(string File) =>
            Sys.Open_MultiProcessReadOnly(File);

        /// <summary>
        /// Creates the customer database file when it does not exist, otherwise opens it, in a mode
        /// that lets several processes read and write it.
        /// </summary>
        public static MyDbResult Cus_CreateOrOpen(string File) =>
            Cus.CreateOrOpen_MultiProcessReadWrite(File);

        /// <summary>
        /// Builds the distinct file names, first occurrence kept, from the Item5 name of each
        /// conversion step in table order. With the five steps of GetConversionInfo the first two
        /// share the fixed name "CustomerData.dksdb", so includeLatest true yields four names and
        /// false (cnt = 4) yields three, leaving out the newest one.
        /// </summary>
        public static MyList<string> Cus_GetFileNameHistory(bool includeLatest)
        {
            MyList<string> l1 = new MyList<string>(Cus.GetConversionInfo().Select(x => x.Item5));
            MyHashSet<string> hashNames = new MyHashSet<string>();
            MyList<string> ret = new MyList<string>();

            // Dropping the last entry excludes the file name that belongs to the current target
            // version.
            int cnt = includeLatest ? l1.Count : l1.Count - 1;

            for (int i = 0; i < cnt; i++)
            {
                // TryAdd returns false for a name already seen, which keeps the list free of
                // repeats and in the original order.
                if (hashNames.TryAdd(l1[i]))
                    ret.Add(l1[i]);
            }

            return ret;
        }

        /// <summary>
        /// Name from the last conversion step, which is the file name of the newest database
        /// version.
        /// </summary>
        public static string Cus_GetFileName() => Cus.GetConversionInfo().Last().Item5;

        /// <summary>
        /// Each accessor here and in the following properties first reloads the system record if
        /// another process changed it, so that reads see the stored value and the setter changes
        /// the current record instead of writing back a stale copy.
        /// </summary>
        public static bool Cus_UseLogin
        {
            get
            {
                // Must come before reading p_Container, because it may replace Cus.Rec_System with
                // a freshly loaded record.
                MultiprocessRefreshSysRec();
                return Cus.Rec_System.p_Container.p_LoginMode == LoginMode.LoginRequired;
            }
            set
            {
                MultiprocessRefreshSysRec();
                // Any value other than true becomes NoLogin; the getter in turn reports true only
                // for LoginRequired.
                Cus.Rec_System.p_Container.p_LoginMode = value ? LoginMode.LoginRequired : LoginMode.NoLogin;
                Cus.Rec_System.UpdateRec();
            }
        }

        public static bool Cus_Updates
        {
            get
            {
                MultiprocessRefreshSysRec();
                return Cus.Rec_System.p_Container.p_Updates;
            }
            set
            {
                MultiprocessRefreshSysRec();
                Cus.Rec_System.p_Container.p_Updates = value;
                Cus.Rec_System.UpdateRec();
            }
        }

        public static bool Cus_GenZeroItems
        {
            get
            {
                MultiprocessRefreshSysRec();
                // Only GenerateZeroItemsMode.Yes reads as true; every other stored mode reads as
                // false.
                return Cus.Rec_System.p_Container.p_GenZeroItemsMode == GenerateZeroItemsMode.Yes;
            }
            set
            {
                MultiprocessRefreshSysRec();
                Cus.Rec_System.p_Container.p_GenZeroItemsMode = value ? GenerateZeroItemsMode.Yes : GenerateZeroItemsMode.No;
                Cus.Rec_System.UpdateRec();
                Cus.Rec_System.GetSqlValue(MyFldProgSett.Get(FldID_AppData.System_Container));
            }
        }

        public static MyDictionary<string, string> Cus_Feature
        {
            get
            {
                MultiprocessRefreshSysRec();
                return Cus.Rec_System.p_Container.p_Feature;
            }
            set
            {
                MultiprocessRefreshSysRec();
                // Replaces the whole dictionary in the container and saves the system record right
                // away.
                Cus.Rec_System.p_Container.p_Feature = value;
                Cus.Rec_System.UpdateRec();
            }
        }

        /// <summary>
        /// Moves the customer database files to another folder: closes Cus, copies each historical
        /// file name from oldPath to newPath, and reopens the database at the end. A file errors
        /// only into errMsg, so the loop keeps going with the remaining names. Because errMsg is
        /// never reset, one failed copy makes the final reopen use the file in oldPath instead of
        /// the copy.
        /// </summary>
        public static void Cus_CopyFile(string oldPath, string newPath)
        {
            // Includes the latest name, so the last iteration handles the file that is reopened
            // afterwards.
            MyList<string> fileNames = Cus_GetFileNameHistory(true);
            string errMsg = null;

            try
            {
                // The open database is closed before copying, so its files are copied while not
                // held open; Cus stays closed until the last iteration reopens it.
                Cus.Close();

                for (int i = 0; i < fileNames.Count; i++)
                {
                    string fileName = fileNames[i];
                    bool isLastIter = i == fileNames.Count - 1;

                    string oldPathAndFile = System.IO.Path.Combine(oldPath, fileName);
                    string newPathAndFile = System.IO.Path.Combine(newPath, fileName);

                    try
                    {
                        // Names that do not exist in oldPath are skipped without an error; older
                        // versions may never have been present.
                        if (System.IO.File.Exists(oldPathAndFile))
                        {
                            if (System.IO.File.Exists(newPathAndFile))
                            {
                                // A file already at the target is not overwritten in place; it is
                                // moved first into the backup directory below newPath, under a
                                // name built from the file's base name and the current time.
                                MyPathRes resCustDataBackupBak = MyPath.Get(PathFlag.None, newPath,
                                    PathItemID.Directory_Backup,
                                    MyPath.FormatFileName_CustomerDataBackup(System.IO.Path.GetFileNameWithoutExtension(fileName), DateTime.Now));
                                resCustDataBackupBak.LocalEnsureDirectories();
                                System.IO.File.Move(newPathAndFile, resCustDataBackupBak.LocalPathAndFile);
                            }

                            // The overwrite flag only matters if a file appeared at the target
                            // after the move above.
                            System.IO.File.Copy(oldPathAndFile, newPathAndFile, true);
                        }
                    }
                    catch (Exception ex) { errMsg = ex.Message; }

                    if (isLastIter)
                    {
                        // When any copy failed, the database is reopened from the old location, so
                        // the program keeps working on the untouched original.
                        bool useOldFile = !string.IsNullOrEmpty(errMsg);
                        MyDbResult res = Cus_CreateOrOpen(useOldFile ? oldPathAndFile : newPathAndFile);
                        if (res.m_Result != DbResult.OK)
                        {
                            // When the fallback reopen also fails, both messages are joined so
                            // that the copy error is not lost.
                            throw new Exception(useOldFile ? $"{errMsg}\n\n{res.m_Msg}" : res.m_Msg);
                        }
                    }
                }
            }
            catch (Exception ex) { errMsg = ex.Message; throw; }
        }

        /******************************************************************/

        public static T CpyRec<T>(T rec) where T : MyDbMaster<TblID_AppData, FldID_AppData>.MyRecB => (T)rec.Cpy(CpyMode.New_UniqueValues, Cus);

        /******************************************************************/

        public static MyRecAppData_Address Cus_NewRec_Address()
        {
            return Cus.NewRec<MyRecAppData_Address>();
        }

        /******************************************************************/

        private static void RefreshDict(MyDictionary<Guid, IMyRecAppData> dict, params IEnumerable<IMyRecAppData>[] listArray)
        {
            dict.Clear();

            foreach (IEnumerable<IMyRecAppData> l1 in listArray)
                dict.TryAddRange(l1, x => x.p_Guid);
        }

        /******************************************************************/

        private static void MultiprocessRefresh(MyTblProgSett tbl, MyDictionary<Guid, IMyRecAppData> dictOld_Guid, Func<MyHashSet<int>, IEnumerable<IMyRecAppData>> loadList)
        {
            MyDbMaster<TblID_AppData, FldID_AppData>.MyFldB fldID = tbl.p_PrimaryKey;
            MyDbMaster<TblID_AppData, FldID_AppData>.MyFldB fldTimestamp = tbl.p_TimeStamp;

            // Each returned row is an array in the requested field order: [0] is the int primary
            // key and [1] is the Int64 timestamp, matching the casts below.
            MyList<object[]> l1 = Cus.LoadList_Values(tbl.p_TblID, new[] { fldID.p_FldID, fldTimestamp.p_FldID });

            MyDictionary<int, long> dictNew = new MyDictionary<int, long>();
            l1.ForEach(x => dictNew.Add((int)x[0], (long)x[1]));

            MyDictionary<int, IMyRecAppData> dictOld_ID = new MyDictionary<int, IMyRecAppData>();
            // The cache is keyed by Guid, but the table diff works on primary IDs, so a second
            // index by p_ID is built here.
            dictOld_ID.TryAddRange(dictOld_Guid.Values, x => x.p_ID);

            MyList<IMyRecAppData> loaded = new MyList<IMyRecAppData>();
            MyHashSet<int> changedIDs = new MyHashSet<int>();

            foreach (KeyValuePair<int, long> kv in dictNew)
            {
                // A missing ID means a row inserted by another process; a different timestamp
                // means a row updated elsewhere. Both are reloaded.
                if (!dictOld_ID.TryGetValue(kv.Key, out IMyRecAppData rec0) || kv.Value != rec0.p_Timestamp)
                    changedIDs.Add(kv.Key);
                else
                    loaded.Add(rec0);
            }

            // A count difference with no changed IDs means only deletions happened; the cache is
            // then rebuilt from the kept records alone, since loadList is called with an empty
            // set.
            if (changedIDs.Count > 0 || loaded.Count != dictOld_Guid.Count)
                RefreshDict(dictOld_Guid, loaded, loadList(changedIDs));
        }

        /// <summary>
        /// Reloads Cus.Rec_System only when the stored timestamp differs from the cached one, e.g.
        /// cached 100 and stored 105.
        /// </summary>
        private static void MultiprocessRefreshSysRec()
        {
            MyDbMaster<TblID_AppData, FldID_AppData>.MyFldB TimestampFld = MyTblProgSett.p_System.p_TimeStamp;

            object[] l1 = Cus.ExecuteReader_Value(MyDbMaster<TblID_AppData, FldID_AppData>.MyDbB.SqlFormat("SELECT TOP 1 {0} FROM {1}", new object[] { TimestampFld, MyTblProgSett.p_System }));
            // Every check must hold before the reload: a null result, a wrong column count or a
            // non-Int64 value leaves the cached record as it is.
            if (l1 != null && l1.Length == 1 && l1[0] != null && l1[0].GetType() == typeof(Int64) && Cus.Rec_System.GetValue<Int64>(TimestampFld) != (Int64)l1[0])
                Cus.Rec_System = Cus.LoadRec_Top<MyRecAppData_System>();
        }

        /******************************************************************/

        public static MyRecAppData_User Cus_NewRec_User(Guid g)
        {
            Guid privID = g == MyRecAppData_User.Guid_Administrator ?
                MyRecAppData_Privilege.Administrator : MyRecAppData_Privilege.Default;

            Guid tmplID = MyLocation.CurrentID_StartUp == LocationID.Germany ?
                MyRecAppData_Template.Germany : MyRecAppData_Template.Switzerland;

            return Cus.NewRec<MyRecAppData_User>(new[]
                {
                    Tuple.Create<FldID_AppData, object>(FldID_AppData.User_Guid, g),
                    Tuple.Create<FldID_AppData, object>(FldID_AppData.User_Name, string.Empty),
                    Tuple.Create<FldID_AppData, object>(FldID_AppData.User_Privilege_Guid, privID),
                    Tuple.Create<FldID_AppData, object>(FldID_AppData.User_Template_Guid, tmplID)
                });
        }

        /******************************************************************/

        public static string p_Vers_Sys => Sys.p_Version;
        public static string p_Vers_Cus => Cus.p_Version;

        /******************************************************************/

        private static void MultiprocessRefresh_Template(AppDataLoadMode mode)
        {
            if (mode == AppDataLoadMode.Refresh_Partial)
            {
                MultiprocessRefresh(MyTblProgSett.p_Template, Cus.m_Dict_Template_Light,
                    hashID => Cus.LoadList_TemplateLight().Where(y => hashID.Contains(y.p_ID)));
            }
            else
            {
                RefreshDict(Cus.m_Dict_Template_Light, Cus.LoadList_TemplateLight());
            }
        }

        /// <summary>
        /// System templates are looked up first in the Sys cache, which is filled at open and never
        /// refreshed. Only on a miss is the Cus cache refreshed and searched. Returns null when the
        /// Guid is in neither.
        /// </summary>
        public static MyRecProgSett_Template_Light GetRec_Template_Light(Guid g)
        {
            MyRecProgSett_Template_Light ret = Sys.m_Dict_Template_Light.TryGetOrDefault(g) as MyRecProgSett_Template_Light;
            if (ret == null)
            {
                MultiprocessRefresh_Template(AppDataLoadMode.Refresh_Partial);
                ret = Cus.m_Dict_Template_Light.TryGetOrDefault(g) as MyRecProgSett_Template_Light;
            }

            return ret;
        }

        public static MyRecProgSett_Template_Light GetRec_Template_Light_User_LoggedIn()
        {
            // Without a logged-in user there is no template Guid to resolve, so null is returned
            // instead of looking one up.
            if (User_LoggedIn == null)
                return null;

            return GetRec_Template_Light(User_LoggedIn.p_Template_Guid);
        }

        /// <summary>
        /// Sys cache only, with no refresh, since that database is opened read-only.
        /// </summary>
        public static MyList<MyRecProgSett_Template_Light> GetList_Template_Light_Sys() =>
            new MyList<MyRecProgSett_Template_Light>(Sys.m_Dict_Template_Light.Values.Cast<MyRecProgSett_Template_Light>());

        public static MyList<MyRecProgSett_Template_Light> GetList_Template_Light_Cus()
        {
            // Refreshes first, so templates added or changed by another process are listed.
            MultiprocessRefresh_Template(AppDataLoadMode.Refresh_Partial);
            return new MyList<MyRecProgSett_Template_Light>(Cus.m_Dict_Template_Light.Values.Cast<MyRecProgSett_Template_Light>());
        }

        public static MyList<CommonControls.MyComboBoxItem> New_ComboBoxList_Template()
        {
            MyList<CommonControls.MyComboBoxItem> ret = new MyList<CommonControls.MyComboBoxItem>();

            // The merged list is only needed while the items are built, so it is disposed at the
            // end of the block.
            using (MyList<MyRecProgSett_Template_Light> l1 = new MyList<MyRecProgSett_Template_Light>(GetList_Template_Light_Sys(), GetList_Template_Light_Cus()))
            {
                foreach (MyRecProgSett_Template_Light rec in l1)
                    ret.Add(new MyComboBoxItem(rec, rec.p_Name));
            }

            // Sorts by name, using the Guid as tie-breaker, so templates with equal names still
            // get a fixed order.
            ret.SortExt(new CommonClasses.MyComparer_WithDelegate<MyComboBoxItem>((MyComboBoxItem A, MyComboBoxItem B) =>
            {
                MyRecProgSett_Template_Light recA = (MyRecProgSett_Template_Light)A.p_Value;
                MyRecProgSett_Template_Light recB = (MyRecProgSett_Template_Light)B.p_Value;
                int cmp = recA.p_Name.CompareTo(recB.p_Name);

                if (cmp == 0)
                    return recA.p_Guid.CompareTo(recB.p_Guid);

                return cmp;
            }));

            return ret;
        }

        /// <summary>
        /// Deletes the records in List_Del first, then inserts or updates the records in
        /// List_InsOrUpd. The Cus light cache is then replaced with lights built from List_InsOrUpd
        /// alone, so other customer templates missing from it drop out of the cache until the next
        /// partial refresh finds their IDs again.
        /// </summary>
        public static void Synch_Template(MyList<MyRecAppData_Template> List_InsOrUpd, MyList<MyRecAppData_Template> List_Del)
        {
            try
            {
                foreach (MyRecAppData_Template rec in List_Del)
                    rec.DeleteRec();

                MyList<MyRecProgSett_Template_Light> lightList = new MyList<MyRecProgSett_Template_Light>();

                foreach (MyRecAppData_Template rec in List_InsOrUpd)
                {
                    rec.InsertOrUpdateRec();
                    lightList.Add(new MyRecProgSett_Template_Light(rec));
                }

                RefreshDict(Cus.m_Dict_Template_Light, lightList);
            }
            catch
            {
                // The exception is passed on unchanged; rows written before the failure stay
                // written, and the cache is not replaced.
                throw;
            }
        }

        /// <summary>
        /// Light records carry only ID, Guid, timestamp, name and description. The full record is
        /// read by primary ID from the database the light came from, chosen by its p_IsSystem flag.
        /// </summary>
        public static MyRecAppData_Template LoadRec_Template(Guid g)
        {
            MyRecProgSett_Template_Light light = GetRec_Template_Light(g);
            if (light != null)
            {
                MyDbMaster<TblID_AppData, FldID_AppData>.MyDbB db = light.p_IsSystem ? (MyDbMaster<TblID_AppData, FldID_AppData>.MyDbB)Sys : Cus;
                return db.LoadRec_ByPrimaryId<MyRecAppData_Template>(light.p_ID);
            }

            return null;
        }

        public static MyList<MyGridRowBase> LoadList_Template()
        {
            using (MyDictionary<Guid, MyGridRowBase> dict = new())
            {
                // System rows go in first, so a customer row with the same Guid is not added and
                // its system counterpart wins.
                foreach (MyRecAppData_Template rec in Sys.LoadList_All(MyTblProgSett.p_Template))
                    dict.TryAdd(rec.p_Guid, rec);

                MyList<MyRecProgSett_Template_Light> list = new();
                // Only customer rows whose Guid was not already taken become lights; the Cus cache
                // thus receives exactly the customer templates shown in the returned list.
                foreach (MyRecAppData_Template rec in Cus.LoadList_All(MyTblProgSett.p_Template))
                    if (dict.TryAdd(rec.p_Guid, rec))
                        list.Add(new MyRecProgSett_Template_Light(rec));

                RefreshDict(Cus.m_Dict_Template_Light, list);

                return new MyList<MyGridRowBase>(dict.Values);
            }
        }

        /******************************************************************/

        private static void MultiprocessRefresh_Privilege(AppDataLoadMode mode)
        {
            if (mode == AppDataLoadMode.Refresh_Partial)
            {
                MultiprocessRefresh(MyTblProgSett.p_Privilege, Cus.m_Dict_Privilege_Light,
                    hashID => Cus.LoadList_PrivilegeLight().Where(y => hashID.Contains(y.p_ID)));
            }
            else
            {
                RefreshDict(Cus.m_Dict_Privilege_Light, Cus.LoadList_PrivilegeLight());
            }
        }

        public static MyList<MyRecProgSett_Privilege_Light> GetList_Privilege_Light_Sys() =>
            new MyList<MyRecProgSett_Privilege_Light>(Sys.m_Dict_Privilege_Light.Values.Cast<MyRecProgSett_Privilege_Light>());

        public static MyList<MyRecProgSett_Privilege_Light> GetList_Privilege_Light_Cus()
        {
            MultiprocessRefresh_Privilege(AppDataLoadMode.Refresh_Partial);
            return new MyList<MyRecProgSett_Privilege_Light>(Cus.m_Dict_Privilege_Light.Values.Cast<MyRecProgSett_Privilege_Light>());
        }

        /// <summary>
        /// Sys cache first, then a partial refresh and a lookup in the Cus cache; null when the
        /// Guid is unknown to both.
        /// </summary>
        public static MyRecProgSett_Privilege_Light GetRec_Privilege_Light(Guid g)
        {
            MyRecProgSett_Privilege_Light ret = Sys.m_Dict_Privilege_Light.TryGetOrDefault(g) as MyRecProgSett_Privilege_Light;
            if (ret == null)
            {
                MultiprocessRefresh_Privilege(AppDataLoadMode.Refresh_Partial);
                ret = Cus.m_Dict_Privilege_Light.TryGetOrDefault(g) as MyRecProgSett_Privilege_Light;
            }

            return ret;
        }

        public static MyList<CommonControls.MyComboBoxItem> New_ComboBoxList_Privilege()
        {
            MyList<CommonControls.MyComboBoxItem> ret = new MyList<CommonControls.MyComboBoxItem>();

            // Joins the system and refreshed customer privilege lights; like the template list,
            // they are then sorted by name with the Guid as tie-breaker.
            using (MyList<MyRecProgSett_Privilege_Light> l1 = new MyList<MyRecProgSett_Privilege_Light>(GetList_Privilege_Light_Sys(), GetList_Privilege_Light_Cus()))
            {
                foreach (MyRecProgSett_Privilege_Light rec in l1)
                    ret.Add(new MyComboBoxItem(rec, rec.p_Name));
            }

            ret.SortExt(new CommonClasses.MyComparer_WithDelegate<MyComboBoxItem>((MyComboBoxItem A, MyComboBoxItem B) =>
            {
                MyRecProgSett_Privilege_Light recA = (MyRecProgSett_Privilege_Light)A.p_Value;
                MyRecProgSett_Privilege_Light recB = (MyRecProgSett_Privilege_Light)B.p_Value;
                int cmp = recA.p_Name.CompareTo(recB.p_Name);

                if (cmp == 0)
                    return recA.p_Guid.CompareTo(recB.p_Guid);

                return cmp;
            }));

            return ret;
        }

        /// <summary>
        /// Goes through GetRec_Privilege_Light, so a privilege deleted elsewhere resolves to null.
        /// </summary>
        public static MyRecAppData_Privilege LoadRec_Privilege_User_LoggedIn()
        {
            if (User_LoggedIn == null)
                return null;

            return LoadRec_Privilege(User_LoggedIn.p_Privilege_Guid);
        }

        /// <summary>
        /// Deletes first, then inserts or updates, then replaces the Cus privilege light cache with
        /// lights built from List_InsOrUpd, as in Synch_Template.
        /// </summary>
        public static void Synch_Privilege(MyList<MyRecAppData_Privilege> List_InsOrUpd, MyList<MyRecAppData_Privilege> List_Del)
        {
            try
            {
                foreach (MyRecAppData_Privilege rec in List_Del)
                    rec.DeleteRec();

                MyList<MyRecProgSett_Privilege_Light> lightList = new MyList<MyRecProgSett_Privilege_Light>();

                foreach (MyRecAppData_Privilege rec in List_InsOrUpd)
                {
                    rec.InsertOrUpdateRec();
                    lightList.Add(new MyRecProgSett_Privilege_Light(rec));
                }

                RefreshDict(Cus.m_Dict_Privilege_Light, lightList);
            }
            catch
            {
                throw;
            }
        }

        public static MyRecAppData_Privilege LoadRec_Privilege(Guid g)
        {
            MyRecProgSett_Privilege_Light light = GetRec_Privilege_Light(g);
            if (light != null)
            {
                MyDbMaster<TblID_AppData, FldID_AppData>.MyDbB db = light.p_IsSystem ? (MyDbMaster<TblID_AppData, FldID_AppData>.MyDbB)Sys : Cus;
                return db.LoadRec_ByPrimaryId<MyRecAppData_Privilege>(light.p_ID);
            }

            return null;
        }

        /// <summary>
        /// System privileges are added first; customer rows only when their Guid is new, and only
        /// those become the new Cus light cache.
        /// </summary>
        public static MyList<MyGridRowBase> LoadList_Privilege()
        {
            using (MyDictionary<Guid, MyGridRowBase> dict = new())
            {
                foreach (MyRecAppData_Privilege rec in Sys.LoadList_All(MyTblProgSett.p_Privilege))
                    dict.TryAdd(rec.p_Guid, rec);

                MyList<MyRecProgSett_Privilege_Light> list = new();
                foreach (MyRecAppData_Privilege rec in Cus.LoadList_All(MyTblProgSett.p_Privilege))
                    if (dict.TryAdd(rec.p_Guid, rec))
                        list.Add(new MyRecProgSett_Privilege_Light(rec));

                RefreshDict(Cus.m_Dict_Privilege_Light, list);

                return new MyList<MyGridRowBase>(dict.Values);
            }
        }

        /******************************************************************/

        public static void Synch_User(MyList<MyRecAppData_User> List_InsOrUpd, MyList<MyRecAppData_User> List_Del)
        {
            try
            {
                foreach (MyRecAppData_User rec in List_Del)
                    rec.DeleteRec();

                foreach (MyRecAppData_User rec in List_InsOrUpd)
                    rec.InsertOrUpdateRec();

                RefreshDict(Cus.m_Dict_User, List_InsOrUpd);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Refreshes on every call, so each lookup costs at least one read of the user IDs and
        /// timestamps.
        /// </summary>
        public static MyRecAppData_User GetRec_User(Guid g)
        {
            MultiprocessRefresh_User(AppDataLoadMode.Refresh_Partial);
            return Cus.m_Dict_User.TryGetOrDefault(g) as MyRecAppData_User;
        }

        /// <summary>
        /// Resolved afresh on every access; DbP_Cus.Finalize_Common relies on it not being null.
        /// </summary>
        public static MyRecAppData_User User_Administrator => GetRec_User(MyRecAppData_User.Guid_Administrator);

        /// <summary>
        /// Set by callers; null means no one is logged in, which the members below turn into null,
        /// empty text or false.
        /// </summary>
        public static MyRecAppData_User User_LoggedIn { get; set; }

        public static bool IsUserLoggedIn(Guid g)
        {
            if (User_LoggedIn == null)
                return false;

            return User_LoggedIn.p_Guid == g;
        }

        public static string User_LoggedIn_Name
        {
            get
            {
                if (User_LoggedIn == null)
                    return string.Empty;

                return User_LoggedIn.p_Name;
            }
        }

        public static bool User_LoggedIn_IsAdmin
        {
            get
            {
                if (User_LoggedIn == null)
                    return false;

                return User_LoggedIn.p_IsAdministrator;
            }
        }

        /// <summary>
        /// The partial path reloads full user records for the changed IDs only; any other mode
        /// reloads the whole user table.
        /// </summary>
        private static void MultiprocessRefresh_User(AppDataLoadMode mode)
        {
            if (mode == AppDataLoadMode.Refresh_Partial)
            {
                MultiprocessRefresh(MyTblProgSett.p_User, Cus.m_Dict_User,
                       hash => Cus.LoadList_ByPrimaryId(MyTblProgSett.p_User, hash).Cast<IMyRecAppData>());
            }
            else
            {
                RefreshDict(Cus.m_Dict_User, Cus.LoadList_All(MyTblProgSett.p_User).Cast<IMyRecAppData>());
            }
        }

        /// <summary>
        /// The mode is passed straight to the refresh, so callers choose between the timestamp diff
        /// and a full reload.
        /// </summary>
        public static MyList<MyGridRowBase> GetList_User(AppDataLoadMode mode)
        {
            MultiprocessRefresh_User(mode);
            return new MyList<MyGridRowBase>(Cus.m_Dict_User.Values.Cast<MyGridRowBase>());
        }

        public static IComparer<MyGridRowBase> NewComparer_Cus(TblID_AppData TblID)
        {
            return Cus.NewComparer(TblID);
        }

        public static IComparer<MyGridRowBase> NewComparer_Cus(TblID_AppData TblID, MyDbMaster<TblID_AppData, FldID_AppData>.MySortFldB sortFld)
        {
            return Cus.NewComparer(TblID, sortFld);
        }

        public static MyList<CommonControls.MyComboBoxItem> New_ComboBoxList_User()
        {
            MyList<CommonControls.MyComboBoxItem> ret = new();

            MyList<MyGridRowBase> l1 = GetList_User(AppDataLoadMode.Refresh_Partial);
            // The ProgUser comparer puts system users first, then orders by name and then by ID.
            l1.Sort(Cus.NewComparer(TblID_AppData.ProgUser));

            foreach (MyRecAppData_User rec in l1)
                ret.Add(new MyComboBoxItem(rec, rec.p_Name));

            return ret;
        }

        /******************************************************************/

        public static MyRecAppData_Address GetRec_Addr(Guid g)
        {
            if (Sys.m_Dict_Addr.TryGetOrDefault(g) is MyRecAppData_Address ret)
                return ret;

            MultiprocessRefresh_Addr(AppDataLoadMode.Refresh_Partial);
            return Cus.m_Dict_Addr.TryGetOrDefault(g) as MyRecAppData_Address;
        }

        public static MyRecAppData_Address Addr_YourOrg => GetRec_Addr(MyRecAppData_Address.YourOrg);

        public static MyRecAppData_Address Addr_Renrara => GetRec_Addr(MyRecAppData_Address.Renrara);

        /// <summary>
        /// Address refresh reloads full records by primary ID, like users, because the address
        /// cache holds whole records and not lights.
        /// </summary>
        private static void MultiprocessRefresh_Addr(AppDataLoadMode mode)
        {
            if (mode == AppDataLoadMode.Refresh_Partial)
            {
                MultiprocessRefresh(MyTblProgSett.p_Address, Cus.m_Dict_Addr,
                       hash => Cus.LoadList_ByPrimaryId(MyTblProgSett.p_Address, hash).Cast<IMyRecAppData>());
            }
            else
            {
                RefreshDict(Cus.m_Dict_Addr, Cus.LoadList_All(MyTblProgSett.p_Address).Cast<IMyRecAppData>());
            }
        }

        public static MyList<MyGridRowBase> GetList_Addr_Cus()
        {
            MultiprocessRefresh_Addr(AppDataLoadMode.Refresh_Partial);
            return new MyList<MyGridRowBase>(Cus.m_Dict_Addr.Values.Cast<MyGridRowBase>());
        }

        public static MyList<MyGridRowBase> GetList_Addr_Sys() =>
            new MyList<MyGridRowBase>(Sys.m_Dict_Addr.Values.Cast<MyGridRowBase>());

        /// <summary>
        /// System addresses followed by customer addresses, joined without dropping entries that
        /// share a Guid.
        /// </summary>
        public static MyList<MyGridRowBase> GetList_Addr() =>
            new MyList<MyGridRowBase>(GetList_Addr_Sys(), GetList_Addr_Cus());

        /// <summary>
        /// Same delete-then-write order as the other Synch methods; afterwards the Cus address
        /// cache holds exactly List_InsOrUpd, so system addresses stored in the customer database
        /// stay in it only if the caller passes them.
        /// </summary>
        public static void Synch_Addr(MyList<MyRecAppData_Address> List_InsOrUpd, MyList<MyRecAppData_Address> List_Del)
        {
            try
            {
                foreach (MyRecAppData_Address rec in List_Del)
                    rec.DeleteRec();

                foreach (MyRecAppData_Address rec in List_InsOrUpd)
                    rec.InsertOrUpdateRec();

                RefreshDict(Cus.m_Dict_Addr, List_InsOrUpd);
            }
            catch
            {
                throw;
            }
        }

        /******************************************************************/

        private abstract class DbP_Common : MyDbMaster<TblID_AppData, FldID_AppData>.MyDbB
        {
            public override DbFlag Flags => DbFlag.HasFld_OpenCnt;

            public override string Stamp => DbP_Cluster.Stamp;

            public override Version Vers => MyVers.Vers_ProgSettDB;

            /// <summary>
            /// Points the base class at the System table and its stamp, version and open-count
            /// fields, which it uses to identify and version a database file.
            /// </summary>
            public override TblID_AppData TblID_System => TblID_AppData.System;

            public override FldID_AppData FldID_Stamp => FldID_AppData.System_Stamp;

            public override FldID_AppData FldID_Version => FldID_AppData.System_Version;

            public override FldID_AppData FldID_OpenCnt => FldID_AppData.System_OpenCnt;

            public abstract bool IsSystem { get; }

            /// <summary>
            /// Lights for templates and privileges, whole records for addresses, all keyed by Guid;
            /// DbP_Cluster reads and replaces these directly.
            /// </summary>
            public MyDictionary<Guid, IMyRecAppData> m_Dict_Template_Light = new();

            public MyDictionary<Guid, IMyRecAppData> m_Dict_Privilege_Light = new();

            public MyDictionary<Guid, IMyRecAppData> m_Dict_Addr = new();

            /// <summary>
            /// Typed view of the base class's system record; the setter is how
            /// MultiprocessRefreshSysRec swaps in a reloaded record.
            /// </summary>
            public MyRecAppData_System Rec_System
            {
                get => (MyRecAppData_System)RecB_System;
                set => RecB_System = value;
            }

            /// <summary>
            /// Empties the three caches so that stale entries do not survive into the next open.
            /// </summary>
            public override void CleaningUp()
            {
                m_Dict_Template_Light.Clear();
                m_Dict_Privilege_Light.Clear();
                m_Dict_Addr.Clear();
            }

            private bool IsVersPatternOld(Version vers) => vers <= new Version(0, 0, 0, 5);

            private void GetVers(Version vers, out int revision, out Version versMasked)
            {
                Version actualVers = IsVersPatternOld(vers) ?
                    new Version(0, 0, vers.Revision, 0) : vers;

                versMasked = new Version(actualVers.Major, actualVers.Minor, actualVers.Build, 0);
                revision = actualVers.Revision;
            }

            /// <summary>
            /// The system database is never converted. Old-pattern versions always are. Otherwise a
            /// conversion is due when the masked version is below the current schema version, so a
            /// differing revision alone never triggers one.
            /// </summary>
            public override bool ConversionRequired(Version vers)
            {
                if (IsSystem) return false;
                if (IsVersPatternOld(vers)) return true;

                GetVers(vers, out int _, out Version versToCheck);
                return versToCheck < Vers;
            }

            /// <summary>
            /// Accepts a file whose masked version equals the current schema version, whatever its
            /// revision.
            /// </summary>
            public override bool CheckVers(Version vers) { GetVers(vers, out int _, out Version versToCheck); return versToCheck == Vers; }

            public abstract MyDbResult Finalize_Common();

            /*
             *  Item1: Vers von
             *  Item2: Vers zu
             *  Item3: Conversion function
             *  Item4: dkskey version, welches man zum öffnen nimmt.
             *  Item5: Name der sdb
             */
            public MyList<Tuple<Version, Version, Action, Version, string>> GetConversionInfo()
            {
                // Item5 here is a flag, not a name: true means the file name is built from the
                // version numbers, false means the fixed name. The rows must stay in ascending,
                // chained order (each row's target is the next row's source), because
                // StepupConversion walks them in a single pass.
                Tuple<Version, Version, Action, Version, bool>[] ConvData = new[]
                {
                    new Tuple<Version, Version, Action, Version, bool> ( new Version("0.0.3.0"), new Version("0.0.4.0"), _Conv_0_0_3_0_to_0_0_4_0, new Version("0.0.11.0"), false ),
                    new Tuple<Version, Version, Action, Version, bool> ( new Version("0.0.4.0"), new Version("0.0.5.0"), _Conv_0_0_4_0_to_0_0_5_0, new Version("0.0.14.0"), false ),
                    new Tuple<Version, Version, Action, Version, bool> ( new Version("0.0.5.0"), new Version("0.0.6.0"), _Conv_0_0_5_0_to_0_0_6_0, new Version("0.0.16.0"), true ),
                    new Tuple<Version, Version, Action, Version, bool> ( new Version("0.0.6.0"), new Version("1.0.0.0"), _Conv_0_0_6_0_to_1_0_0_0, new Version("1.0.0.0"), true ),
                    new Tuple<Version, Version, Action, Version, bool> ( new Version("1.0.0.0"), new Version("1.0.1.0"), _Conv_1_0_0_0_to_1_0_1_0, new Version("1.0.1.0"), true ),
                };

                MyList<Tuple<Version, Version, Action, Version, string>> ret = new();
                foreach (Tuple<Version, Version, Action, Version, bool> ConvDat in ConvData)
                {
                    string fileName = ConvDat.Item5 ?
                        MyPath.FormatFileName_Prefix_Vers_Vers_DotExt(MyPath.Prefix_CustData, ConvDat.Item4, ConvDat.Item2, MyPath.DotExtCustDataDb) :
                        "CustomerData.dksdb";

                    ret.Add(new Tuple<Version, Version, global::System.Action, Version, string>(ConvDat.Item1, ConvDat.Item2, ConvDat.Item3, ConvDat.Item4, fileName));
                }

                return ret;
            }

            public override void StepupConversion(Version versOld, out Version versNew)
            {
                GetVers(versOld, out int revision, out Version vers);

                foreach (Tuple<Version, Version, Action, Version, string> ConvInfo in GetConversionInfo())
                {
                    if (vers == ConvInfo.Item1)
                    {
                        ConvInfo.Item3();
                        vers = ConvInfo.Item2;
                    }
                }

                versNew = new Version(vers.Major, vers.Minor, vers.Build, revision);
            }

            public override void Init_Class()
            {
                // Registers one table for each enum value except Undefined. A new TblID_AppData
                // value without its own case reaches the default branch and throws, so every table
                // must be listed here with its record type and fields.
                foreach (TblID_AppData tblID in MyTools.GetEnumValues<TblID_AppData>(TblID_AppData.Undefined))
                {
                    Type recType;
                    FldID_AppData[] fldArray;

                    switch (tblID)
                    {
                        case TblID_AppData.System:
                            recType = typeof(MyRecAppData_System);
                            fldArray = new[] {
                                FldID_AppData.System_ID, FldID_AppData.System_Stamp, FldID_AppData.System_Version, FldID_AppData.System_OpenCnt,
                                FldID_AppData.System_Timestamp, FldID_AppData.System_Container, FldID_AppData.System_LoginMode,
                                FldID_AppData.System_GenZeroItemsMode, FldID_AppData.System_Feature, FldID_AppData.System_Updates
                            };
                            break;

                        case TblID_AppData.Address:
                            recType = typeof(MyRecAppData_Address);
                            fldArray = new[] {
                                FldID_AppData.Address_ID, FldID_AppData.Address_Guid, FldID_AppData.Address_Container, FldID_AppData.Address_Name,
                                FldID_AppData.Address_Company, FldID_AppData.Address_FirstName, FldID_AppData.Address_Name1, FldID_AppData.Address_Name2,
                                FldID_AppData.Address_Address1, FldID_AppData.Address_Address2, FldID_AppData.Address_PostCode, FldID_AppData.Address_Place,
                                FldID_AppData.Address_PhoneOffice, FldID_AppData.Address_Fax, FldID_AppData.Address_Email, FldID_AppData.Address_Title,
                                FldID_AppData.Address_Salutation, FldID_AppData.Address_WebAddress, FldID_AppData.Address_Country,
                                FldID_AppData.Address_Abreviation, FldID_AppData.Address_Timestamp, FldID_AppData.Address_Logo
                            };
                            break;

                        case TblID_AppData.Privilege:
                            recType = typeof(MyRecAppData_Privilege);
                            fldArray = new[] {
                                FldID_AppData.Privilege_ID, FldID_AppData.Privilege_Guid, FldID_AppData.Privilege_Name, FldID_AppData.Privilege_Desc,
                                FldID_AppData.Privilege_Container, FldID_AppData.Privilege_SubCont_Privilege, FldID_AppData.Privilege_Timestamp
                            };
                            break;

                        case TblID_AppData.Template:
                            recType = typeof(MyRecAppData_Template);
                            fldArray = new[] {
                                FldID_AppData.Template_ID, FldID_AppData.Template_Guid, FldID_AppData.Template_Name, FldID_AppData.Template_Desc,
                                FldID_AppData.Template_Container, FldID_AppData.Template_SubCont_User_Template,
                                FldID_AppData.Template_SubCont_AllUser_Template, FldID_AppData.Template_Timestamp
                            };
                            break;

                        case TblID_AppData.ProgUser:
                            recType = typeof(MyRecAppData_User);
                            fldArray = new[] {
                                FldID_AppData.User_ID, FldID_AppData.User_Guid, FldID_AppData.User_Name, FldID_AppData.User_Template_Guid,
                                FldID_AppData.User_Privilege_Guid, FldID_AppData.User_Container, FldID_AppData.User_Password, FldID_AppData.User_Timestamp
                            };
                            break;

                        default:
                            throw new Exception();
                    }

                    // Fields are registered in array order, so each array defines the column set
                    // of its table.
                    MyList<MyDbMaster<TblID_AppData, FldID_AppData>.MyFldB> fldList = new();
                    foreach (FldID_AppData fldID in fldArray)
                        fldList.Add(MyFldProgSett.New(fldID));

                    Register_Tbl(new MyTblProgSett(tblID, recType, fldList));
                }
            }

            private void _Conv_0_0_3_0_to_0_0_4_0()
            {
                // Adds the open-count column to the System table as an int column, passing 1 as
                // the last argument.
                DDA_AddColumn_int(MyDbMaster<TblID_AppData, FldID_AppData>.MyTblB.MakeTblName(TblID_AppData.System), FldID_AppData.System_OpenCnt.ToString(), 1);
            }

            private void _Conv_0_0_4_0_to_0_0_5_0()
            {
                // Each call adds the timestamp column that the multi-process refresh depends on;
                // the arrays name the table's fields, including the new timestamp field.
                AddTimestampColumn(TblID_AppData.System, new[] {
                    FldID_AppData.System_ID, FldID_AppData.System_Stamp, FldID_AppData.System_Version, FldID_AppData.System_OpenCnt, FldID_AppData.System_Timestamp
                } );

                AddTimestampColumn(TblID_AppData.ProgUser, new[] {
                    FldID_AppData.User_ID, FldID_AppData.User_Guid, FldID_AppData.User_Name, FldID_AppData.User_Template_Guid, FldID_AppData.User_Privilege_Guid, FldID_AppData.User_Container, FldID_AppData.User_Timestamp
                } );

                AddTimestampColumn(TblID_AppData.Address, new[] {
                    FldID_AppData.Address_ID, FldID_AppData.Address_Container, FldID_AppData.Address_Timestamp
                } );

                AddTimestampColumn(TblID_AppData.Privilege, new[] {
                    FldID_AppData.Privilege_ID, FldID_AppData.Privilege_Guid, FldID_AppData.Privilege_Name,
                    FldID_AppData.Privilege_Desc, FldID_AppData.Privilege_Container, FldID_AppData.Privilege_Timestamp
                } );

                AddTimestampColumn(TblID_AppData.Template, new[] {
                    FldID_AppData.Template_ID, FldID_AppData.Template_Guid, FldID_AppData.Template_Name,
                    FldID_AppData.Template_Desc, FldID_AppData.Template_Container, FldID_AppData.Template_Timestamp
                } );

                // Kundendatenbank:
                //      Systemvorlagen/profile, die man nicht im KeyMaker ändern darf, dürfen in der Kundendatenbank nicht gelöscht werden.
                //      Bei einem Update aus dem KeyMaker kommen sie wieder hinzu und der Lieferant könnte sein Eigentum verlieren.
                if (IsSystem == false)
                {
                    // The keys of the static system-Guid dictionaries name the rows whose deletion
                    // is blocked.
                    BlockDelete(TblID_AppData.Template, FldID_AppData.Template_Guid, MyRecAppData_Template.p_Dict_System_Guid.Keys.Cast<object>());
                    BlockDelete(TblID_AppData.Privilege, FldID_AppData.Privilege_Guid, MyRecAppData_Privilege.p_Dict_System_Guid.Keys.Cast<object>());
                }
            }

            /// <summary>
            /// Dropping the table discards every stored address row; afterwards Finalize_Common
            /// inserts any missing built-in addresses again unless the database is read-only.
            /// </summary>
            private void _Conv_0_0_5_0_to_0_0_6_0()
            {
                // recreate table
                DropTable(MyTblProgSett.p_Address);
                // The new table gets only these five columns.
                MyList<MyFldProgSett> newFldList = MyDbMaster<TblID_AppData, FldID_AppData>.MyDbB.GetFldList<MyFldProgSett>(new MyList<FldID_AppData>()
                {
                    FldID_AppData.Address_ID, FldID_AppData.Address_Guid, FldID_AppData.Address_Container, FldID_AppData.Address_Timestamp,
                    FldID_AppData.Address_Logo
                });

                CreateTable(MyTblProgSett.p_Address, newFldList);
            }

            private void _Conv_0_0_6_0_to_1_0_0_0()
            {
            }

            private void _Conv_1_0_0_0_to_1_0_1_0()
            {
                // Adds the container column to the System table.
                AddColumn(MyTblProgSett.p_System, MyRecAppData_System.Fld_System_Container);
            }

            /******************************************************************/

            public MyList<MyRecProgSett_Template_Light> LoadList_TemplateLight()
            {
                FldID_AppData[] fldArray = new[] { FldID_AppData.Template_ID, FldID_AppData.Template_Guid, FldID_AppData.Template_Timestamp,
                                                   FldID_AppData.Template_Name, FldID_AppData.Template_Desc };

                using (MyList<object[]> l1 = LoadList_Values(TblID_AppData.Template, fldArray))
                {
                    MyList<MyRecProgSett_Template_Light> ret = new();

                    foreach (object[] vArr in l1)
                    {
                        // A row with an unexpected column count is skipped and only shows a debug
                        // message box, so the returned list can have fewer entries than the table.
                        if (vArr.Length == fldArray.Length)
                        {
                            int id = (int)vArr[0];
                            Guid guid = (Guid)vArr[1];
                            long timestamp = (Int64)vArr[2];
                            string name = (string)vArr[3];
                            string desc = (string)vArr[4];

                            ret.Add(new MyRecProgSett_Template_Light(id, guid, timestamp, name, desc));
                        }
                        else
                        {
                            MyEnvironment.ShowDebugMsgBox();
                        }
                    }

                    return ret;
                }
            }

            /// <summary>
            /// Same column-only load as for templates, applied to the privilege table.
            /// </summary>
            public MyList<MyRecProgSett_Privilege_Light> LoadList_PrivilegeLight()
            {
                FldID_AppData[] fldArray = new[] { FldID_AppData.Privilege_ID, FldID_AppData.Privilege_Guid, FldID_AppData.Privilege_Timestamp,
                                                   FldID_AppData.Privilege_Name, FldID_AppData.Privilege_Desc };

                using (MyList<object[]> l1 = LoadList_Values(TblID_AppData.Privilege, fldArray))
                {
                    MyList<MyRecProgSett_Privilege_Light> ret = new();

                    foreach (object[] vArr in l1)
                    {
                        if (vArr.Length == fldArray.Length)
                        {
                            int id = (int)vArr[0];
                            Guid guid = (Guid)vArr[1];
                            long timestamp = (Int64)vArr[2];
                            string name = (string)vArr[3];
                            string desc = (string)vArr[4];

                            ret.Add(new MyRecProgSett_Privilege_Light(id, guid, timestamp, name, desc));
                        }
                        else
                        {
                            MyEnvironment.ShowDebugMsgBox();
                        }
                    }

                    return ret;
                }
            }

            /// <summary>
            /// Runs when a new database file is created. The subclass overrides insert their
            /// built-in rows first and then call this. It inserts the single system record with
            /// stamp, current schema version and an open count of 1, then runs the subclass check.
            /// </summary>
            public override MyDbResult OpenStep_New(params object[] Arg)
            {
                MyRecAppData_System rec = NewRec<MyRecAppData_System>();
                // Rec_System is set before the insert so that it refers to the new record for the
                // rest of the open.
                Rec_System = rec;

                rec.p_Stamp = Stamp;
                rec.p_Version = MyVers.Vers_ProgSettDB.ToString();
                rec.p_OpenCnt = 1;

                rec.InsertRec();

                MyDbResult resFin = Finalize_Common();
                if (!resFin.IsSuccess) return resFin;

                return MyDbResult.OK;
            }

            /// <summary>
            /// Fills the light caches only with entries whose Guid matches this database's kind:
            /// the system database keeps system Guids, the customer database keeps the others.
            /// Addresses are all loaded; TryAdd skips Guids already present, such as those loaded
            /// earlier by DbP_Cus.
            /// </summary>
            public override MyDbResult OpenStep_Existing(params object[] Arg)
            {
                m_Dict_Template_Light.TryAddRange(LoadList_TemplateLight().Where(x => IsSystem == MyRecAppData_Template.IsSystemGuid(x.p_Guid)), x => x.p_Guid);
                m_Dict_Privilege_Light.TryAddRange(LoadList_PrivilegeLight().Where(x => IsSystem == MyRecAppData_Privilege.IsSystemGuid(x.p_Guid)), x => x.p_Guid);

                foreach (MyRecAppData_Address rec in LoadList_All(MyTblProgSett.p_Address).Cast<MyRecAppData_Address>())
                    m_Dict_Addr.TryAdd(rec.p_Guid, rec);

                // The subclass check can insert missing built-in rows or turn the open into an
                // error.
                MyDbResult resFin = Finalize_Common();
                if (!resFin.IsSuccess) return resFin;

                return MyDbResult.OK;
            }

            /// <summary>
            /// Template and user comparers put system records first. Templates and privileges then
            /// order by name, addresses by AddrDesc, users by name, each with p_ID as tie-breaker
            /// so that equal keys keep a fixed order. Other tables use the base comparer.
            /// </summary>
            public override IComparer<MyGridRowBase> NewComparer(ComparerFlag Flag, TblID_AppData TblID, MyList<MyDbMaster<TblID_AppData, FldID_AppData>.MySortFldB> SortFldList)
            {
                switch (TblID)
                {
                    case TblID_AppData.Template:
                        return new CommonClasses.MyComparer_WithDelegate<MyGridRowBase>((MyGridRowBase A, MyGridRowBase B) =>
                        {
                            MyRecAppData_Template recA = (MyRecAppData_Template)A;
                            MyRecAppData_Template recB = (MyRecAppData_Template)B;

                            if (recA.p_IsSystem && !recB.p_IsSystem)
                                return -1;

                            if (!recA.p_IsSystem && recB.p_IsSystem)
                                return 1;

                            int cmp = recA.p_Name.CompareTo(recB.p_Name);

                            if (cmp == 0)
                                return recA.p_ID.CompareTo(recB.p_ID);

                            return cmp;
                        });

                    case TblID_AppData.Privilege:
                        return new CommonClasses.MyComparer_WithDelegate<MyGridRowBase>((MyGridRowBase A, MyGridRowBase B) =>
                        {
                            MyRecAppData_Privilege recA = (MyRecAppData_Privilege)A;
                            MyRecAppData_Privilege recB = (MyRecAppData_Privilege)B;

                            int cmp = recA.p_Name.CompareTo(recB.p_Name);

                            if (cmp == 0)
                                return recA.p_ID.CompareTo(recB.p_ID);

                            return cmp;
                        });

                    case TblID_AppData.Address:
                        return new CommonClasses.MyComparer_WithDelegate<MyGridRowBase>((MyGridRowBase A, MyGridRowBase B) =>
                        {
                            MyRecAppData_Address recA = (MyRecAppData_Address)A;
                            MyRecAppData_Address recB = (MyRecAppData_Address)B;

                            int cmp = recA.AddrDesc.CompareTo(recB.AddrDesc);

                            if (cmp == 0)
                                return recA.p_ID.CompareTo(recB.p_ID);

                            return cmp;
                        });

                    case TblID_AppData.ProgUser:
                        return new CommonClasses.MyComparer_WithDelegate<MyGridRowBase>((MyGridRowBase A, MyGridRowBase B) =>
                        {
                            MyRecAppData_User recA = (MyRecAppData_User)A;
                            MyRecAppData_User recB = (MyRecAppData_User)B;

                            if (recA.p_IsSystem && !recB.p_IsSystem)
                                return -1;

                            if (!recA.p_IsSystem && recB.p_IsSystem)
                                return 1;

                            int cmp = recA.p_Name.CompareTo(recB.p_Name);

                            if (cmp == 0)
                                return recA.p_ID.CompareTo(recB.p_ID);

                            return cmp;
                        });

                    default:
                        return base.NewComparer(Flag, TblID, SortFldList);
                }
            }

            /******************************************************************/

            public string p_Version
            {
                get
                {
                    // No system record means the database is not open, so there is no version to
                    // show.
                    if (Rec_System == null)
                        return string.Empty;

                    return MyTools.Format_Version(Rec_System.p_Version);
                }
            }
        }

        /******************************************************************/

        private class DbP_Sys : DbP_Common
        {
            public override bool IsSystem => true;

            /// <summary>
            /// Seeds every built-in template, privilege and system address from the static Guid
            /// dictionaries, with empty name and description, and puts them into the caches with
            /// Add, which assumes an empty cache; then the base method writes the system record.
            /// </summary>
            public override MyDbResult OpenStep_New(params object[] Arg)
            {
                foreach (KeyValuePair<Guid, TemplateID> kv in MyRecAppData_Template.p_Dict_System_Guid)
                {
                    MyRecAppData_Template rec = NewRec<MyRecAppData_Template>();

                    rec.p_Guid = kv.Key;
                    rec.p_Name = rec.p_Desc = string.Empty;
                    rec.p_Container.Init(kv.Value);
                    rec.InsertRec();

                    m_Dict_Template_Light.Add(rec.p_Guid, new MyRecProgSett_Template_Light(rec));
                }

                foreach (KeyValuePair<Guid, PrivilegeID> kv in MyRecAppData_Privilege.p_Dict_System_Guid)
                {
                    MyRecAppData_Privilege rec = NewRec<MyRecAppData_Privilege>();

                    rec.p_Guid = kv.Key;
                    rec.p_Name = rec.p_Desc = string.Empty;
                    rec.p_Container.Init(kv.Key);
                    rec.InsertRec();

                    m_Dict_Privilege_Light.Add(rec.p_Guid, new MyRecProgSett_Privilege_Light(rec));
                }

                foreach (Guid guid in MyRecAppData_Address.p_Dict_System_Sys_Guid.Keys)
                {
                    MyRecAppData_Address rec = NewRec<MyRecAppData_Address>();
                    rec.p_Guid = guid;
                    MyRecAppData_Address.FillSystemRec(rec);
                    rec.InsertRec();
                    m_Dict_Addr.Add(guid, rec);
                }

                return base.OpenStep_New(Arg);
            }

            /// <summary>
            /// Re-inserts missing system addresses when the file is writable, and fails when it is
            /// read-only. Missing built-in templates or privileges are never re-created: any gap in
            /// either cache is reported as an error.
            /// </summary>
            public override MyDbResult Finalize_Common()
            {
                foreach (Guid guid in MyRecAppData_Address.p_Dict_System_Sys_Guid.Keys)
                {
                    if (m_Dict_Addr.ContainsKey(guid) == false)
                    {
                        if (VistaOpenMode_ReadOnly == true) return MyDbResult.Err;

                        MyRecAppData_Address recU = NewRec<MyRecAppData_Address>();

                        recU.p_Guid = guid;
                        MyRecAppData_Address.FillSystemRec(recU);
                        recU.InsertRec();

                        m_Dict_Addr.Add(guid, recU);
                    }
                }

                if (MyRecAppData_Template.p_Dict_System_Guid.Keys.All(x => m_Dict_Template_Light.ContainsKey(x)) == false ||
                    MyRecAppData_Privilege.p_Dict_System_Guid.Keys.All(x => m_Dict_Privilege_Light.ContainsKey(x)) == false)
                {
                    return MyDbResult.Err;
                }

                return MyDbResult.OK;
            }
        }

        /// <summary>
        /// The customer database; besides the shared caches it holds users, and the cluster's
        /// login, feature and update settings live in its system record.
        /// </summary>
        private class DbP_Cus : DbP_Common
        {
            public override bool IsSystem => false;

            /// <summary>
            /// Logged-in state kept per instance, separate from the static
            /// DbP_Cluster.User_LoggedIn; the members at the end of the class read it.
            /// </summary>
            private MyRecAppData_User m_Rec_User_LoggedIn = null;

            public MyDictionary<Guid, IMyRecAppData> m_Dict_User = new MyDictionary<Guid, IMyRecAppData>();

            /// <summary>
            /// Clears the user state before the shared caches, so nothing from the previous file is
            /// left after a close.
            /// </summary>
            public override void CleaningUp()
            {
                m_Rec_User_LoggedIn = null;
                m_Dict_User.Clear();
                base.CleaningUp();
            }

            /// <summary>
            /// Inserts any missing built-in users and customer system addresses when writable; a
            /// read-only open with any of them missing returns Err.
            /// </summary>
            public override MyDbResult Finalize_Common()
            {
                foreach (Guid guid in MyRecAppData_User.p_Dict_System_Guid.Keys)
                {
                    if (m_Dict_User.ContainsKey(guid) == false)
                    {
                        if (VistaOpenMode_ReadOnly == true) return MyDbResult.Err;

                        // Goes through the static Cus_NewRec_User, which creates the record on
                        // DbP_Cluster.Cus; this works only while that field is this instance.
                        MyRecAppData_User recU = Cus_NewRec_User(guid);

                        recU.InsertRec();
                        m_Dict_User.Add(guid, recU);
                    }
                }

                foreach (Guid guid in MyRecAppData_Address.p_Dict_System_Cus_Guid.Keys)
                {
                    if (m_Dict_Addr.ContainsKey(guid) == false)
                    {
                        if (VistaOpenMode_ReadOnly == true) return MyDbResult.Err;

                        MyRecAppData_Address recA = NewRec<MyRecAppData_Address>();
                        recA.p_Guid = guid;
                        MyRecAppData_Address.FillSystemRec(recA);
                        recA.InsertRec();

                        m_Dict_Addr.Add(guid, recA);
                    }
                }

                // Both properties read through the static Cus field and refresh from the table, so
                // this checks what is stored, not only this instance's caches.
                if (Addr_YourOrg == null || User_Administrator == null)
                    return MyDbResult.Err;

                return MyDbResult.OK;
            }

            /// <summary>
            /// Inserts the built-in users and customer system addresses before the base method
            /// writes the system record and runs Finalize_Common, which then finds them present.
            /// </summary>
            public override MyDbResult OpenStep_New(params object[] Arg)
            {
                foreach (Guid guid in MyRecAppData_User.p_Dict_System_Guid.Keys)
                {
                    MyRecAppData_User recU = Cus_NewRec_User(guid);
                    recU.InsertRec();
                    m_Dict_User.Add(guid, recU);
                }

                foreach (Guid guid in MyRecAppData_Address.p_Dict_System_Cus_Guid.Keys)
                {
                    MyRecAppData_Address recA = NewRec<MyRecAppData_Address>();
                    recA.p_Guid = guid;
                    MyRecAppData_Address.FillSystemRec(recA);
                    recA.InsertRec();
                    m_Dict_Addr.Add(guid, recA);
                }

                return base.OpenStep_New(Arg);
            }

            /// <summary>
            /// Users and addresses are loaded before the base method, so Finalize_Common sees the
            /// stored rows and does not insert duplicates.
            /// </summary>
            public override MyDbResult OpenStep_Existing(params object[] Arg)
            {
                using (MyList<MyGridRowBase> l1 = LoadList_All(MyTblProgSett.p_User))
                {
                    foreach (MyRecAppData_User rec in l1)
                        m_Dict_User.TryAdd(rec.p_Guid, rec);
                }

                using (MyList<MyGridRowBase> l1 = LoadList_All(MyTblProgSett.p_Address))
                {
                    foreach (MyRecAppData_Address rec in l1)
                        m_Dict_Addr.TryAdd(rec.p_Guid, rec);
                }

                return base.OpenStep_Existing(Arg);
            }

            public MyRecAppData_User p_Rec_User_LoggedIn { get => m_Rec_User_LoggedIn; set => m_Rec_User_LoggedIn = value; }

            public string p_User_LoggedIn_Name
            {
                get
                {
                    if (m_Rec_User_LoggedIn == null)
                        return string.Empty;

                    return m_Rec_User_LoggedIn.p_Name;
                }
            }

            /// <summary>
            /// Guid.Empty stands for "no user" here, unlike the static accessors, which use null.
            /// </summary>
            public Guid p_User_LoggedIn_Guid
            {
                get
                {
                    if (m_Rec_User_LoggedIn == null)
                        return Guid.Empty;

                    return m_Rec_User_LoggedIn.p_Guid;
                }
            }

            public bool p_User_LoggedIn_IsAdmin
            {
                get
                {
                    if (m_Rec_User_LoggedIn == null)
                        return false;

                    return m_Rec_User_LoggedIn.p_IsAdministrator;
                }
            }
        }
    }
}
