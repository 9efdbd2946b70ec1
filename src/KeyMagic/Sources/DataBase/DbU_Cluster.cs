/*
 * Keeps per-user window settings in a database with one System record that several processes can
 * share. Init must run first: it creates the DbU instance U, resolves the System table and its
 * fields, and builds the shared SQL parameters and read query. Reads go through
 * GetMultiProcessRec, which reloads the System record only when the stored timestamp differs from
 * the cached one. Writes go through MultiProcess_SetValue, which changes the cached record and
 * then updates the row only if its timestamp still matches, retrying on conflict. Every setting
 * except the version lives in the master container, so each such write stores the whole container
 * column.
 */
using CommonClasses;
using KeyMagic.Sources.Article;
using KeyMagic.Sources.DataBase;
using System;
using System.Collections.Generic;
using System.Linq;

namespace KeyMagic.Sources.DataBase
{
    using MyDbB = MyDbMaster<TblID_WndUser, FldID_WndUser>.MyDbB;
    using MyTblB = MyDbMaster<TblID_WndUser, FldID_WndUser>.MyTblB;
    using MyFldB = MyDbMaster<TblID_WndUser, FldID_WndUser>.MyFldB;
    using MyRecB = MyDbMaster<TblID_WndUser, FldID_WndUser>.MyRecB;

    public class DbU_Cluster
    {

        // ################################################

        public static DbU_Cluster.DbU U;

        /// <summary>
        /// These are filled by Init and stay null until it runs.
        /// </summary>
        public static MyTblB tblSystem = null;
        public static MyFldB fldVersion = null;
        public static MyFldB fldStamp = null;
        public static MyFldB fldOpenCnt = null;
        public static MyFldB fldMasterContainer = null;
        public static MyFldB fldSubContainer_WndUser = null;

        /// <summary>
        /// Written into the stamp field of a new database and returned by DbU.Stamp.
        /// </summary>
        public static string Stamp = "KeyMagic User Settings DataBase";

        // ################################################

        static MyVistaParam cmdParamTimestamp = null, cmdParamPrimaryKey = null, cmdParamValue = null;

        static string cmdText_Read = null;

        // ################################################

        public static void Init()
        {
            U = new DbU_Cluster.DbU();

            tblSystem = MyDbB.GetTbl<MyTblB>(TblID_WndUser.System);
            fldVersion = MyDbB.GetFld(FldID_WndUser.System_Version);
            fldStamp = MyDbB.GetFld(FldID_WndUser.System_Stamp);
            fldOpenCnt = MyDbB.GetFld(FldID_WndUser.System_OpenCnt);
            fldMasterContainer = MyDbB.GetFld(FldID_WndUser.System_Container);
            fldSubContainer_WndUser = MyDbB.GetFld(FldID_WndUser.System_SubCont_WndUser);

            // These parameter objects are shared by every read and write, and each call overwrites
            // their values before use.
            cmdParamTimestamp = new MyVistaParam("@0", null);
            cmdParamPrimaryKey = new MyVistaParam("@1", null);
            cmdParamValue = new MyVistaParam("@3", null);

            cmdText_Read = MyDbB.SqlFormat("SELECT TOP 1 {0}.* FROM {0} WHERE {1} <> {2}",
                tblSystem, tblSystem.p_TimeStamp, cmdParamTimestamp.m_Name);
        }

        public static void Close()
        {
            // Does nothing when Init has not run.
            if (U != null)
                U.Close();
        }

        /// <summary>
        /// Delegates to DbU's multi-process read-write open mode.
        /// </summary>
        public static MyDbResult CreateOrOpen(string File) { return U.CreateOrOpen_MultiProcessReadWrite(File); }

        /// <summary>
        /// Passes the cached record's timestamp to the read query. When the stored row has a
        /// different timestamp, that row replaces U.Rec_System; otherwise the cached record is
        /// kept. Either way, the record returned reflects other processes' writes.
        /// </summary>
        static MyRecUserSett_System GetMultiProcessRec()
        {
            cmdParamTimestamp.m_Value = U.Rec_System.GetSqlValue(tblSystem.p_TimeStamp);
            MyRecB Rec = U.ExecuteReader_Rec(tblSystem, cmdText_Read, null, cmdParamTimestamp);
            if (Rec != null)
                U.Rec_System = (MyRecUserSett_System)Rec;
            return U.Rec_System;
        }

        /// <summary>
        /// Each read first refreshes the record; the second overload reads an entry of the master
        /// container by content ID.
        /// </summary>
        static T MultiProcess_GetValue<T>(MyFldB fld) { return GetMultiProcessRec().GetValue<T>(fld); }
        static T MultiProcess_GetValue<T>(ContID id) { return GetMultiProcessRec().GetSubContValue<T>(id); }

        /// <summary>
        /// Optimistic write of one column: the WHERE clause matches both the primary key and the
        /// timestamp the cached record holds, so the update only hits the row if no other process
        /// has written it since that record was read.
        /// </summary>
        static void MultiProcess_SetValue(MyFldB fld, Action setValue)
        {
            string cmdText = MyDbB.SqlFormat("UPDATE {0} SET {1} = {2} WHERE {3} = {4} AND {5} = {6}",
                            tblSystem, fld, cmdParamValue.m_Name,
                            tblSystem.p_PrimaryKey, cmdParamPrimaryKey.m_Name,
                            tblSystem.p_TimeStamp, cmdParamTimestamp.m_Name);
            // Up to five attempts are made. setValue runs again on each attempt against whatever
            // record U.Rec_System holds at that moment, so it must reapply the change to that
            // record rather than to an earlier copy.
            for (int i = 0, n = 5; i < n; i++)
            {
                setValue();
                cmdParamTimestamp.m_Value = U.Rec_System.GetSqlValue(tblSystem.p_TimeStamp);
                cmdParamPrimaryKey.m_Value = U.Rec_System.GetSqlValue(tblSystem.p_PrimaryKey);
                cmdParamValue.m_Value = U.Rec_System.GetSqlValue(fld);
                // One affected row means the write succeeded. Zero means the timestamp no longer
                // matched, so the row is re-read and the change reapplied. Example: another
                // process writes between our read and our update, the first attempt affects 0
                // rows, GetMultiProcessRec loads the newer row, and the second attempt succeeds.
                if (U.ExecuteNonQuery(cmdText, cmdParamTimestamp, cmdParamPrimaryKey, cmdParamValue) == 1)
                    return;
                // retry
                GetMultiProcessRec();
            }
            // After five failed attempts, only a debug message is shown and the method returns
            // normally.
            MyEnvironment.ShowDebugMsgBox("oh no!!!");
        }

        // Vers ----------------------------------------------------------

        public static string p_Version
        {
            // The stored version string is passed through MyTools.Format_Version before it is
            // returned.
            get { return MyTools.Format_Version(MultiProcess_GetValue<string>(fldVersion)); }
            set { MultiProcess_SetValue(fldVersion, () => U.Rec_System.SetValue(fldVersion, value)); }
        }

        // Common ------ Culture ----------------------------------------

        public static CultID p_CultID
        {
            get { return MultiProcess_GetValue<CultID>(ContID.WndUser_Culture); }
            // Like the settings below, this writes the whole master container column even though
            // only one entry changes.
            set { MultiProcess_SetValue(fldMasterContainer, () => U.Rec_System.SetSubContValue(ContID.WndUser_Culture, value)); }
        }

        // Common ------ LocationID -------------------------------------

        public static LocationID p_LocationID
        {
            get { return MultiProcess_GetValue<LocationID>(ContID.WndUser_Location); }
            set { MultiProcess_SetValue(fldMasterContainer, () => U.Rec_System.SetSubContValue(ContID.WndUser_Location, value)); }
        }

        // Common ------ LastLoginName ---------------------------------

        public static string p_LastLoginName
        {
            get { return MultiProcess_GetValue<string>(ContID.WndUser_LoginName); }
            set { MultiProcess_SetValue(fldMasterContainer, () => U.Rec_System.SetSubContValue(ContID.WndUser_LoginName, value)); }
        }

        // Common ------ Article Mode ---------------------------------

        public static ArtDispMode p_ArtDispMode
        {
            get { return MultiProcess_GetValue<ArtDispMode>(ContID.WndUser_ArtDispMode); }
            set { MultiProcess_SetValue(fldMasterContainer, () => U.Rec_System.SetSubContValue(ContID.WndUser_ArtDispMode, value)); }
        }

        // User settings ------------------------------------------------------------

        public static string GetPath_Default(PathIndex n)
        {
            switch (n)
            {
                case PathIndex.CommonUserData:
                    return MyPath.Get(PathItemID.PathLocal_CommonUserData).LocalPathAndFile;
                case PathIndex.Backup:
                    return MyPath.Get(PathItemID.PathLocal_UserBackup).LocalPathAndFile;
                case PathIndex.Lru_ImpOrExp:
                    return MyPath.Get(PathItemID.PathLocal_Documents).LocalPathAndFile;
                case PathIndex.Lru_NewOrOpenOrSave:
                    return MyPath.Get(PathItemID.PathLocal_Documents).LocalPathAndFile;
                default:
                    MyEnvironment.ShowDebugMsgBox();
                    return String.Empty;
            }
        }

        public static string GetPath(PathIndex n)
        {
            // For the common-user-data and backup paths, a present config (p_HasConfig) skips the
            // stored list and the default is used. Otherwise the enum's integer value indexes the
            // stored list, and an index out of range or a blank entry also falls back to the
            // default.
            if (!((n == PathIndex.CommonUserData || n == PathIndex.Backup) && MyEnvironment.p_HasConfig))
            {
                MyList<string> vec = MultiProcess_GetValue<MyList<string>>(ContID.WndUser_Path_List);
                int i = (int)n;
                if (0 <= i && i < vec.Count)
                {
                    if (!string.IsNullOrWhiteSpace(vec[i]))
                        return vec[i];
                }
            }
            return GetPath_Default(n);
        }

        public static string GetPathAndFileName_CustData()
        {
            // Joins the common user data folder with the customer data file name from DbP_Cluster.
            return System.IO.Path.Combine(GetPath(PathIndex.CommonUserData), DbP_Cluster.Cus_GetFileName());
        }

        public static void SetPath(PathIndex n, string path)
        {
            // An index outside the stored list shows a debug message and leaves the list
            // unchanged, but the container is still written back.
            Action action = () =>
                {
                    MyList<String> vec = U.Rec_System.GetSubContValue<MyList<string>>(ContID.WndUser_Path_List);
                    int i = (int)n;
                    if (0 <= i && i < vec.Count)
                    {
                        vec[i] = path;
                        return;
                    }
                    MyEnvironment.ShowDebugMsgBox();
                };
            MultiProcess_SetValue(fldMasterContainer, action);
        }

        public static string FormatFileName_Backup(string file_without_ext, string date_time)
        {
            // Example: "Shop" and stamp S give "Shop [S].backup" followed by MyPath.DotExtDb.
            return string.Format("{0} [{1}].backup{2}", file_without_ext, date_time, MyPath.DotExtDb);
        }

        public static string FormatFileName_Backup(string path_and_filename)
        {
            // Only the file name without folder or extension is kept. The local time uses hyphens
            // rather than colons, which Windows file names cannot contain.
            var file_without_ext = System.IO.Path.GetFileNameWithoutExtension(path_and_filename);
            var date_time = DateTime.Now.ToString("yyyy-MM-dd HH-mm");
            return FormatFileName_Backup(file_without_ext, date_time);
        }

        /// <summary>
        /// Per-extension caps applied by OnLruFileChanged.
        /// </summary>
        public const int MaxLruFilesDb = 50;
        public const int MaxLruFilesKwd = 20;
        public const int MaxLruFilesExcel = 20;

        public static MyList<string> GetLruFiles()
        {
            return MultiProcess_GetValue<MyList<string>>(ContID.WndUser_LruFile_List);
        }

        /// <summary>
        /// Drops entries whose lowercase form ends with the keyword or Excel extension; everything
        /// else is kept, including entries with other extensions.
        /// </summary>
        public static MyList<string> GetLruFiles_DB()
        {
            MyList<string> vec = new MyList<string>();
            foreach (var item in GetLruFiles())
            {
                string low = item.ToLowerInvariant();
                if (low.EndsWith(MyPath.DotExtKwd) || low.ToLowerInvariant().EndsWith(MyPath.DotExtExcel))
                    continue;
                vec.Add(item);
            }
            return vec;
        }

        public static void OnLruFileChanged(string fileChanged)
        {
            Action action = () =>
                {
                    // The list is fetched inside the action so that each retry edits the freshly
                    // loaded record.
                    var vec = U.Rec_System.GetSubContValue<MyList<String>>(ContID.WndUser_LruFile_List);
                    // Removing and then inserting moves an existing entry to the front instead of
                    // duplicating it.
                    vec.RemoveAll(s => { return s == fileChanged; });
                    vec.Insert(0, fileChanged);
                    using (var vecNew = new MyList<string>())
                    {
                        Tuple<string, int>[] aExt = new Tuple<string, int>[]
                        {
                            Tuple.Create(MyPath.DotExtDb, MaxLruFilesDb),
                            Tuple.Create(MyPath.DotExtKwd, MaxLruFilesKwd),
                            Tuple.Create(MyPath.DotExtExcel, MaxLruFilesExcel)
                        };
                        // The list is rebuilt grouped by extension in the order database, keyword,
                        // Excel, each group keeping its first MaxLruFiles entries in recent-first
                        // order. Blank entries and entries matching none of the three extensions
                        // are dropped. Example: a changed keyword file goes first among the
                        // keyword files but after all database files, and a new database file
                        // added when 50 are listed pushes the oldest one out.
                        foreach (var tu in aExt)
                            vecNew.AddRange(vec.Where(x => !String.IsNullOrWhiteSpace(x) && x.EndsWith(tu.Item1)).Take(tu.Item2));
                        vec.Clear();
                        vec.AddRange(vecNew);
                    }
                };
            MultiProcess_SetValue(fldMasterContainer, action);
        }

        public static void OnLruFileRemove(string fileRemove)
        {
            Action action = () =>
            {
                // Removes every matching entry and does no other trimming.
                U.Rec_System.GetSubContValue<MyList<String>>(ContID.WndUser_LruFile_List).RemoveAll(s => s == fileRemove);
            };
            MultiProcess_SetValue(fldMasterContainer, action);
        }

        // MyCont_FormState

        public static MyCont_FormState GetFormState(FormID ID)
        {
            // Reads the form-state dictionary from the freshly checked container and indexes it by
            // form ID.
            return MultiProcess_GetValue<MyDictionary<FormID, MyCont_FormState>>(ContID.WndUser_FormState_Dict)[ID];
        }

        public static void SetFormState(MyCont_FormState FormState)
        {
            Action action = () =>
                {
                    // The state is stored under its own p_FormID, replacing any earlier entry for
                    // that form.
                    U.Rec_System.GetSubContValue<MyDictionary<FormID, MyCont_FormState>>(ContID.WndUser_FormState_Dict)[FormState.p_FormID] = FormState;
                };
            MultiProcess_SetValue(fldMasterContainer, action);
        }




        // ################################################

        public class DbU : MyDbB
        {
            /// <summary>
            /// These overrides give the base class this database's stamp and version, plus the IDs
            /// of its System table fields.
            /// </summary>
            public override string Stamp { get { return DbU_Cluster.Stamp; } }
            public override Version Vers { get { return MyVers.Vers_WndUserSettDB; } }

            public override TblID_WndUser TblID_System { get { return TblID_WndUser.System; } }
            public override FldID_WndUser FldID_Stamp { get { return FldID_WndUser.System_Stamp; } }
            public override FldID_WndUser FldID_Version { get { return FldID_WndUser.System_Version; } }
            public override FldID_WndUser FldID_OpenCnt { get { return FldID_WndUser.System_OpenCnt; } }

            /// <summary>
            /// Declares that this database keeps an open-count field.
            /// </summary>
            public override DbFlag Flags { get { return DbFlag.HasFld_OpenCnt; } }

            public override bool ConversionRequired(Version vers)
            {
                // Any stored version older than the current one needs conversion.
                return vers < this.Vers;
            }

            public override void StepupConversion(Version versOld, out Version versNew)
            {
                var aConv = new List<Tuple<string, string, Action>>()
                {
                    Tuple.Create<string, string, Action>("0.0.0.2", "0.0.0.3", _Conv_0_2_to_0_3),
                    Tuple.Create<string, string, Action>("0.0.0.3", "0.0.0.4", _Conv_0_3_to_0_4),
                    Tuple.Create<string, string, Action>("0.0.0.4", "1.0.0.0", _Conv_0_4_to_1_0)
                }; // versFrom -> versTo

                versNew = versOld;

                foreach (var tu in aConv)
                {
                    if (versNew == new Version(tu.Item1))
                    {
                        tu.Item3();
                        versNew = new Version(tu.Item2);
                    }
                }
            }

            public override void Init_Class()
            {
                // Only the System table has a branch; any other ID returned here throws, so a new
                // table ID needs its own record type and field list.
                foreach (TblID_WndUser tblID in MyTools.GetEnumValues<TblID_WndUser>(TblID_WndUser.Undefined))
                {
                    Type recType; FldID_WndUser[] aFldID;
                    if (tblID == TblID_WndUser.System)
                    {
                        recType = typeof(MyRecUserSett_System);
                        aFldID = new FldID_WndUser[] {
                                FldID_WndUser.System_ID,
                                FldID_WndUser.System_Stamp,
                                FldID_WndUser.System_Version,
                                FldID_WndUser.System_Container,
                                FldID_WndUser.System_SubCont_WndUser,
                                FldID_WndUser.System_OpenCnt,
                                FldID_WndUser.System_Timestamp
                        };
                    }
                    else
                        throw new Exception();

                    MyList<MyFldB> aFld = new MyList<MyFldB>();
                    foreach (var FldID in aFldID)
                        aFld.Add(MyFldUserSett.New(FldID));

                    MyTblUserSett Tbl = new MyTblUserSett(tblID, recType, aFld);
                    Register_Tbl(Tbl);
                }
            }

            void _Conv_0_2_to_0_3()
            {
                // Adds the open-count column as an int, passing 1, the same value
                // MyFldUserSett.New uses as that field's default.
                DDA_AddColumn_int(MyTblB.MakeTblName(TblID_WndUser.System), FldID_WndUser.System_OpenCnt.ToString(), 1);
            }

            void _Conv_0_3_to_0_4()
            {
                // System_SubCont_WndUser is left out of this list; MyFldUserSett.New flags it
                // IsCont_Member rather than IsInDb.
                AddTimestampColumn(TblID_WndUser.System, new FldID_WndUser[] {
                        FldID_WndUser.System_ID,
                        FldID_WndUser.System_Stamp,
                        FldID_WndUser.System_Version,
                        FldID_WndUser.System_Container,
                        FldID_WndUser.System_OpenCnt,
                        FldID_WndUser.System_Timestamp
                });
            }

            void _Conv_0_4_to_1_0()
            {
            }

            /// <summary>
            /// Typed view of the base class's System record; setting it replaces the cached record
            /// that every read and write uses.
            /// </summary>
            public MyRecUserSett_System Rec_System
            {
                get { return (MyRecUserSett_System)this.RecB_System; }
                set { this.RecB_System = value; }
            }

            public override MyDbResult OpenStep_New(params object[] Arg)
            {
                // A new database starts with the stamp, the current version and an open count of
                // 1.
                var aVPair = new Tuple<MyFldB, object>[] {
                    Tuple.Create<MyFldB, object>(fldStamp, Stamp),
                    Tuple.Create<MyFldB, object>(fldVersion, MyVers.Vers_WndUserSettDB.ToString()),
                    Tuple.Create<MyFldB, object>(fldOpenCnt, 1)
                };
                Rec_System = NewRec<MyRecUserSett_System>(aVPair);
                // The inserted record is kept as the cached Rec_System, so later timestamp checks
                // start from it.
                Rec_System.InsertRec();
                return MyDbResult.OK;
            }
        }
    }
}
