using CommonClasses;
using CommonControls;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using VistaDB;
using VistaDB.DDA;
using VistaDB.Provider;



namespace KeyMagic.Sources.DataBase
{
    public class MyDbMaster<TTblID, TFldID> where TTblID : struct where TFldID : struct
    {
        static private MyDbClass m_Class = null;

        /// <summary>
        /// Each MyRecB and each Sorting AccessFld has its own field to save last access parameter.
        /// This mechanism is not thread save: To use it correctly it must be ensured that the used lists are not used simultanously by to worker threads;
        /// </summary>
        static private int _SortID = 1;

        public class MyDbJob
        {
            public AutoResetEvent m_eventJobDone;
            public Object m_result;
            public JobFunction m_jobFunction;
            public String m_ErrMsg;

            public MyDbJob(JobFunction fnc)
            {
                m_result = null;
                m_eventJobDone = new AutoResetEvent(false);
                m_jobFunction = fnc;
                m_ErrMsg = null;
            }

            public bool IsSuccess
            {
                get { return String.IsNullOrEmpty(m_ErrMsg); }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public class MyDbClass
        {
            /// <summary>
            /// Register Tables: Tables only have to be registered once when first database is instanciated. Further instances then use them again
            /// </summary>
            /// <param name="Tbl"></param>
            public void Register_Tbl(MyTblB Tbl)
            {
                // add to dictionaries
                m_Dict_TblID2Tbl.Add(Tbl.p_TblID, Tbl);

                if (Tbl.p_RecType != null && Tbl.p_RecType.IsSubclassOf(typeof(MyRecB)))
                {
                    m_Dict_RecType2Tbl.TryAdd(Tbl.p_RecType, Tbl);
                    Tbl.CreateInstance = (Func<MyDbB, Object[], MyRecB>)Expression.Lambda(m_FuncType, Expression.New(Tbl.p_RecType.GetConstructor(m_ParamType), m_ParamExp), m_ParamExp).Compile();
                }

                // add to dictionaries
                foreach (MyFldB Fld in Tbl.p_FldList)
                {
                    m_Dict_Fld.Add(Fld.p_FldID, Fld);
                }
            }

            /// <summary>
            /// Tables dictionary
            /// </summary>
            public MyDictionary<TTblID, MyTblB> m_Dict_TblID2Tbl = new MyDictionary<TTblID, MyTblB>();

            /// <summary>
            /// Dictionary for fast finding corresponding table of a RecType. 
            /// </summary>
            public MyDictionary<Type, MyTblB> m_Dict_RecType2Tbl = new MyDictionary<Type, MyTblB>();

            /// <summary>
            /// Fields dictionary
            /// </summary>
            public MyDictionary<TFldID, MyFldB> m_Dict_Fld = new MyDictionary<TFldID, MyFldB>();

            /// <summary>
            /// used to delegate MyRecB constructor calls
            /// </summary>
            private ParameterExpression[] m_ParamExp = new ParameterExpression[]{ Expression.Parameter(typeof(MyDbB), "Db"), Expression.Parameter(typeof(Object[]), "SqlValue")};

            /// <summary>
            /// used to delegate MyRecB constructor calls
            /// </summary>
            private Type[] m_ParamType = new Type[]{ typeof(MyDbB), typeof(Object[])};

            /// <summary>
            /// Delegate  from MyRecB constructor
            /// </summary>
            private Type m_FuncType = typeof(Func<,,>).MakeGenericType(typeof(MyDbB), typeof(Object[]), typeof(MyRecB));
        }

        /// <summary>
        /// The DDA is used to store data of different rows permanently in one block-operation, which makes updating and inserting of massive data much faster.
        /// To add items schedule MyRecB and block-operation type in AddBlockItem(). 
        /// To finally execute the block action for all stored rows asynchronously the ExecuteBlock() function must be called
        /// </summary>
        public class MyDDA
        {
            public MyDbB Db;
            
            public MyDDA(MyDbB db)
            {
                Db = db;
            }

            /// <summary>
            /// Collection structure groups MyRecB by MyTblB. For each table it cumulates MyRecB which have to inserted and MyRecB which have to updated 
            /// </summary>
            protected MyDictionary<MyTblB, (MyList<(MyRecB, InsFlag)>, MyList<(MyRecB, UpdFlag)>)> dict = new MyDictionary<MyTblB, (MyList<(MyRecB, InsFlag)> Insert_List, MyList<(MyRecB, UpdFlag)>  Update_List)>();

            /// <summary>
            /// schedule new record to be inserted at next call of ExecuteBlock()
            /// </summary>
            /// <param name="rec"></param>
            /// <param name="flag"></param>
            public void AddBlockItem(MyRecB rec, InsFlag flag)
            {
                if (!dict.TryGetValue(rec.p_Tbl.p_Tbl_Write, out var tup))
                {
                    tup = (new MyList<(MyRecB, InsFlag)>(), new MyList<(MyRecB, UpdFlag)>());
                    dict.Add(rec.p_Tbl.p_Tbl_Write, tup);
                };

                tup.Item1.Add((rec, flag));
            }

            /// <summary>
            /// schedule new record to be updated at next call of ExecuteBlock()
            /// </summary>
            /// <param name="rec"></param>
            /// <param name="flag"></param>
            public void AddBlockItem(MyRecB rec, UpdFlag flag)
            {
                if (!dict.TryGetValue(rec.p_Tbl.p_Tbl_Write, out var tup))
                {
                    tup = (new MyList<(MyRecB, InsFlag)>(), new MyList<(MyRecB, UpdFlag)>());
                    dict.Add(rec.p_Tbl.p_Tbl_Write, tup);
                };

                tup.Item2.Add((rec, flag));
            }

            /// <summary>
            /// finally execute block action for all scheduled rows in one asynchronous block-operation.
            /// Secendarily it assignes the (auto-incremented) Identity and the Timestamp value to MyRecB 
            /// </summary>
            public void ExecuteBlock()
            {
                Db.ExecuteBlock(dict);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public abstract class MyDbB
        {
            #region constuction, open and close

            /// <summary>
            /// Constuctor: initializes the class variables to a timestable state
            /// </summary>
            public MyDbB()
            {
                if (m_Class == null)
                {
                    m_Class = new MyDbClass();
                    Init_Class();
                }

                m_jobQueue = new MyDbJobQueue();

                m_FileName = string.Empty;
                p_ConnectionStr = string.Empty;
            }

            /// <summary>
            /// Because the structure of tables or databse can be changed, register all FldID/TblID here
            /// </summary>
            public abstract void Init_Class();

            /// <summary>
            /// Is set to true when the database is successfully opened
            /// </summary>
            public bool m_IsOpen = false;

            /// <summary>
            /// Is set to true when the database is opened in temporary mode
            /// </summary>
            public bool m_IsTemp = false;

            /// <summary>
            /// Queue of database jobs that are worked off one by one
            /// </summary>
            private MyDbJobQueue m_jobQueue;

            /// <summary>
            /// implement code that is necesarry to open an non existend/new database in derived class
            /// </summary>
            /// <param name="Arg"></param>
            /// <returns></returns>
            public abstract MyDbResult OpenStep_New(params object[] Arg);

            // Version Conversion
            public abstract TTblID TblID_System { get; }

            public abstract TFldID FldID_Stamp { get; }

            public abstract TFldID FldID_Version { get; }

            public abstract Boolean ConversionRequired(Version vers);

            public abstract String Stamp { get; }
            public abstract Version Vers { get; }

            public const string IdListToken = "@ID_LIST"; // place holder in Sql Command

            #endregion

            #region my static SQL functions

            static public bool IsCancellationPending(IMyWorker Worker)
            {
                if (Worker != null && Worker.p_IsCancellationPending)
                    return true;
                else
                    return false;
            }

            /// <summary>
            /// Helper function to simplify sql command building
            /// </summary>
            /// <param name="format"></param>
            /// <param name="args"></param>
            /// <returns></returns>
            static public string SqlFormat(string format, params Object[] args)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    Type t = args[i].GetType();
                    if (t == typeof(TTblID))
                        args[i] = m_Class.m_Dict_TblID2Tbl[(TTblID)args[i]].p_DbName_Read;
                    else if (t == typeof(TFldID))
                        args[i] = m_Class.m_Dict_Fld[(TFldID)args[i]].p_QryFld.p_ColName;
                    else if (args[i] is MyTblB) 
                        args[i] = (args[i] as MyTblB).p_DbName_Read;
                    else if (args[i] is MyFldB)
                        args[i] = (args[i] as MyFldB).p_QryFld.p_ColName;
                }

                return string.Format(format, args);
            }

            /// <summary>
            /// DROP TABLE tableName
            /// </summary>
            /// <param name="tbl"></param>
            public void DropTable(MyTblB tbl)
            {
                ExecuteNonQuery(SqlFormat("DROP TABLE {0}", tbl), Array.Empty<MyVistaParam>());
            }

            /// <summary>
            /// Execute command to create table with all fields in Db
            /// </summary>
            /// <param name="tbl"></param>
            public void CreateTable(MyTblB tbl, IEnumerable<MyFldB> flds)
            {
                ExecuteNonQuery(tbl.GetCommand_CreateTable(flds), Array.Empty<MyVistaParam>());
            }

            /// <summary>
            /// Execute command to create references for all Foreign Keys
            /// </summary>
            /// <param name="tbl"></param>
            public void CreateReferences(MyTblB tbl, params MyFldB[] flds)
            {
                ExecuteNonQuery(tbl.GetCommand_CreateReferences(flds), Array.Empty<MyVistaParam>());
            }

            /// <summary>
            /// Execute command to add columns to the table
            /// </summary>
            /// <param name="tbl"></param>
            /// <param name="flds"></param>
            public void AddColumn(MyTblB tbl, params MyFldB[] flds)
            {
                ExecuteNonQuery(tbl.GetCommand_AddColumn(flds), Array.Empty<MyVistaParam>());
            }

            /// <summary>
            /// Execute command to insert values in to the table
            /// </summary>
            /// <param name="tbl"></param>
            /// <param name="pairs"></param>
            public void InsertValues(MyTblB tbl, MyList<Tuple<MyFldB, Object>> pairs)
            {
                using (MyList<MyVistaParam> Param = new MyList<MyVistaParam>())
                {
                    StringBuilder SbSqlSel1 = new System.Text.StringBuilder();
                    StringBuilder SbSqlSel2 = new System.Text.StringBuilder();
                    foreach (var pair in pairs)
                    {
                        if (pair.Item1.p_IsPrimaryKey == false && pair.Item1.p_IsTimeStamp == false) // no identity or timestamp field
                        {
                            String ParamName = "@" + Param.Count.ToString();
                            if (SbSqlSel1.Length > 0)
                            {
                                SbSqlSel1.Append(", ");
                                SbSqlSel2.Append(", ");
                            }

                            // Update Data

                            SbSqlSel1.Append(pair.Item1.p_QryFld.p_ColName);
                            SbSqlSel2.Append(ParamName);

                            Object value;
                            if (pair.Item1.p_TypeClass == FldTypeClass.DateTime_Auto)
                                value = DateTime.Now;
                            else
                                value = pair.Item2;

                            Param.Add(new MyVistaParam(ParamName, value));
                        }
                    }

                    ExecuteNonQuery(SqlFormat("INSERT INTO {0} ({1}) VALUES ({2})", tbl, SbSqlSel1.ToString(), SbSqlSel2.ToString()), Param.ToArray());
                }
            }

            /// <summary>
            /// Register a new table and it's fields
            /// </summary>
            /// <param name="Tbl"></param>
            public void Register_Tbl(MyTblB Tbl)
            {
                m_Class.Register_Tbl(Tbl);
            }

            /// <summary>
            /// Get registered field by its id
            /// </summary>
            /// <param name="FldID"></param>
            static public MyFldB GetFld(TFldID FldID)
            {
                return m_Class.m_Dict_Fld[FldID];
            }

            #endregion

            #region Important class fields

            public string p_ConnectionStr { get; set; }
            public MyCashB m_Cash = new MyCashB();
            public string m_FileName = string.Empty;

            // used for quick generation of empty records
            private MyDictionary<MyTblB, MyRecB> dictRecTemplate = new MyDictionary<MyTblB, MyRecB>();

            #endregion

            /// <summary>
            /// Creates a new database row container. It may be initialized with correct typed arguments in SqlValue. if not provided default values are used
            /// </summary>
            /// <param name="Tbl"></param>
            /// <param name="SqlValue"></param>
            /// <returns></returns>
            public MyRecB NewRec(MyTblB Tbl, Object[] SqlValue)
            {
                if (SqlValue == null)
                {
                    if (dictRecTemplate.TryGetValue(Tbl, out var template))
                    {
                        return template.Cpy(CpyMode.New_UniqueValues);
                    }
                    else
                    {
                        template = Tbl.CreateInstance(this, null);
                        // add new template to dictionary
                        dictRecTemplate.TryAdd(Tbl, template.Cpy(CpyMode.New_UniqueValues));

                        // return
                        return template;
                    }
                }
                else
                    return Tbl.CreateInstance(this, SqlValue);
            }

            /// <summary>
            /// Creates a new database row container. Default values are used
            /// </summary>
            /// <param name="Tbl"></param>
            /// <returns></returns>
            public MyRecB NewRec(MyTblB Tbl)
            {
                return NewRec(Tbl, null);
            }

            /// <summary>
            /// Creates a new database row container. Default values are used
            /// </summary>
            /// <typeparam name="TRec"></typeparam>
            /// <returns></returns>
            public TRec NewRec<TRec>() where TRec : MyRecB
            {
                return (TRec)NewRec(m_Class.m_Dict_RecType2Tbl[typeof(TRec)], null);
            }

            /// <summary>
            /// Creates a new database row container. It may be initialized with array FldID/Value
            /// </summary>
            /// <typeparam name="TRec"></typeparam>
            /// <param name="initFld"></param>
            /// <returns></returns>

            public TRec NewRec<TRec>(Tuple<MyFldB, Object>[] initFld) where TRec : MyRecB
            {
                var rec = (TRec)NewRec(m_Class.m_Dict_RecType2Tbl[typeof(TRec)], null);
                foreach (var tup in initFld)
                {
                    rec.SetValue(tup.Item1, tup.Item2);
                }

                return rec;
            }

            /// <summary>
            /// Creates a new database row container. It may be initialized with array FldID/Value
            /// </summary>
            /// <typeparam name="TRec"></typeparam>
            /// <param name="initFld"></param>
            /// <returns></returns>
            public TRec NewRec<TRec>(Tuple<TFldID, Object>[] initFld) where TRec : MyRecB
            {
                var rec = (TRec)NewRec(m_Class.m_Dict_RecType2Tbl[typeof(TRec)], null);
                foreach (var tup in initFld)
                {
                    rec.SetValue(tup.Item1, tup.Item2);
                }

                return rec;
            }

            /// <summary>
            /// Create and Open database file (recreate existing). Afterwards 0 rows are stored in all tables
            /// </summary>
            /// <param name="FileName"></param>
            /// <param name="VistaOpenMode"></param>
            /// <param name="Arg"></param>
            /// <returns></returns>
            MyDbResult CreateAndOpen(string FileName, VistaDBDatabaseOpenMode VistaOpenMode, params object[] Arg)
            {
                try
                {
                    _Create(FileName);
                    return _Open(FileName, VistaOpenMode, DbOpenMode.New, DbOpenFlag.None, null, Arg);
                }
                catch (Exception ex)
                {
                    return new MyDbResult(DbResult.Err, ex);
                }
            }

            /// <summary>
            /// Create and Open database file in exclusif mode (recreate existing). Afterwards 0 rows are stored in all tables
            /// </summary>
            /// <param name="FileName"></param>
            /// <param name="Arg"></param>
            /// <returns></returns>
            public MyDbResult CreateAndOpen_ExclusiveReadWrite(String FileName, params object[] Arg)
            {
                return CreateAndOpen(FileName, VistaDBDatabaseOpenMode.ExclusiveReadWrite, Arg);
            }

            /// <summary>
            /// Open database file exclusively (create if not exists).
            /// </summary>
            /// <param name="FileName"></param>
            /// <returns></returns>
            public MyDbResult CreateOrOpen_ExclusiveReadWrite(string FileName)
            {
                return CreateOrOpen(FileName, VistaDBDatabaseOpenMode.ExclusiveReadWrite, DbOpenFlag.None, null);
            }

            /// <summary>
            /// Open database file (create if not exists).
            /// </summary>
            /// <param name="FileName"></param>
            /// <param name="VistaOpenMode"></param>
            /// <param name="flag"></param>
            /// <param name="Progress"></param>
            private MyDbResult CreateOrOpen(string FileName, VistaDBDatabaseOpenMode VistaOpenMode, DbOpenFlag flag, ProgressCallback Progress)
            {
                try
                {
                    DbOpenMode mode;
                    if (File.Exists(FileName))
                        mode = DbOpenMode.Existing;
                    else
                    {
                        _Create(FileName);
                        mode = DbOpenMode.New;
                    }

                    return _Open(FileName, VistaOpenMode, mode, flag, Progress);
                }
                catch (Exception ex)
                {
                    Close();
                    return new MyDbResult(DbResult.Err, ex);
                }
            }

            /// <summary>
            /// Open database file with mutiple process read/write access (create if not exists). 
            /// </summary>
            /// <param name="FileName"></param>
            /// <returns></returns>
            public MyDbResult CreateOrOpen_MultiProcessReadWrite(string FileName)
            {
                return CreateOrOpen(FileName, VistaDBDatabaseOpenMode.MultiProcessReadWrite, DbOpenFlag.None, null);
            }

            /// <summary>
            /// Open existing database file with mutiple process read access. 
            /// </summary>
            /// <param name="FileName"></param>
            ///<param name="Arg"></param>
            public MyDbResult Open_MultiProcessReadOnly(string FileName, params object[] Arg)
            {
                return Open(FileName, VistaDBDatabaseOpenMode.MultiProcessReadOnly, null, Arg);
            }

            /// <summary>
            /// Open database file with single process read/write access (create if not exists).
            /// </summary>
            /// <param name="FileName"></param>
            /// <returns></returns>
            public MyDbResult CreateOrOpen_SingleProcessReadWrite(string FileName, DbOpenFlag flag)
            {
                return CreateOrOpen(FileName, VistaDBDatabaseOpenMode.SingleProcessReadWrite, flag, null);
            }

            /// <summary>
            /// Open existing database file in whatever mode.
            /// the reason for the parameter VistaOpenMode is that the database file is deleted and recreated if stamp or version is invalid: 
            /// Shared database files cannot be deleted so it must be opened exclusively
            /// </summary>
            /// <param name="FileName"></param>
            /// <param name="VistaOpenMode"></param>
            /// <param name="Arg"></param>
            /// <returns></returns>
            private MyDbResult Open(string FileName, VistaDBDatabaseOpenMode VistaOpenMode, ProgressCallback Progress, params object[] Arg)
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(FileName) || File.Exists(FileName) == false)
                        return MyDbResult.NotExist;

                    Close();
                    // open the existing database file
                    return _Open(FileName, VistaOpenMode, DbOpenMode.Existing, DbOpenFlag.None, Progress, Arg);
                }
                catch (Exception ex)
                {
                    return new MyDbResult(DbResult.Err, ex);
                }
            }

            /// <summary>
            /// Open in shared readonly mode
            /// </summary>
            /// <param name="FileName"></param>
            /// <returns></returns>
            public MyDbResult Open_SharedReadOnly(String FileName)
            {
                return Open(FileName, VistaDBDatabaseOpenMode.SharedReadOnly, null);
            }

            /// <summary>
            /// 
            /// </summary>
            /// <param name="FileName"></param>
            /// <param name="Arg"></param>
            /// <returns></returns>
            public MyDbResult Open_SharedReadOnly(String FileName, params object[] Arg)
            {
                return Open(FileName, VistaDBDatabaseOpenMode.SharedReadOnly, null, Arg);
            }

            /// <summary>
            /// 
            /// </summary>
            /// <param name="FileName"></param>
            /// <param name="Arg"></param>
            /// <returns></returns>
            public MyDbResult Open_ExclusiveReadWrite(String FileName, params object[] Arg)
            {
                return Open(FileName, VistaDBDatabaseOpenMode.ExclusiveReadWrite, null, Arg);
            }

            /// <summary>
            /// 
            /// </summary>
            /// <param name="FileName"></param>
            /// <param name="Progress"></param>
            /// <param name="Arg"></param>
            /// <returns></returns>
            public MyDbResult Open_ExclusiveReadWrite(String FileName, ProgressCallback Progress, params object[] Arg)
            {
                return Open(FileName, VistaDBDatabaseOpenMode.ExclusiveReadWrite, Progress, Arg);
            }

            /// <summary>
            /// true if the connection is opened in a read only mode
            /// </summary>
            public bool VistaOpenMode_ReadOnly
            {
                get
                {
                    MyDbJob job = new MyDbJob(
                        delegate {

                            using (var Conn = new VistaDBConnection(p_ConnectionStr))
                            {
                                switch (Conn.OpenMode)
                                {
                                    case VistaDBDatabaseOpenMode.ExclusiveReadOnly:
                                    case VistaDBDatabaseOpenMode.SharedReadOnly:
                                    case VistaDBDatabaseOpenMode.SingleProcessReadOnly:
                                    case VistaDBDatabaseOpenMode.MultiProcessReadOnly:
                                        return true;

                                    case VistaDBDatabaseOpenMode.ExclusiveReadWrite:
                                    case VistaDBDatabaseOpenMode.SingleProcessReadWrite:
                                    case VistaDBDatabaseOpenMode.MultiProcessReadWrite:
                                        return false;

                                    default:
                                        MyEnvironment.ShowDebugMsgBox();
                                        return false;
                                }
                            }
                        }
                    );

                    ExecuteJob(job);
                    if (!job.IsSuccess)
                        throw new Exception(job.m_ErrMsg);

                    return (bool)job.m_result;
                }
            }

            /// <summary>
            /// Provide a job that will be executed asynchronously. Put this job in MyDbJobQueue where it is going to be worked off
            /// </summary>
            /// <param name="job"></param>
            public void ExecuteJob(MyDbJob job)
            {
                m_jobQueue.ExecuteJob(job);
            }
            /// <summary>
            /// execute SQL-command array asynchronously. Put this job in MyDbJobQueue where it is going to be worked off
            /// </summary>
            /// <param name="sqlCmdArray"></param>
            /// <returns></returns>
            public int ExecuteNonQuery(string[] sqlCmdArray, params MyVistaParam[] vistaParam)
            {
                MyDbJob job = new MyDbJob(
                    delegate
                    {
                        if (String.IsNullOrWhiteSpace(p_ConnectionStr))
                        {
                            if (vistaParam.Length == 0)
                            {
                                using (var conn = new VistaDBConnection())
                                {
                                    using (var cmd = new VistaDBCommand())
                                    {
                                        cmd.Connection = conn;

                                        foreach (string sqlCmd in sqlCmdArray)
                                        {
                                            cmd.CommandText = sqlCmd;
                                            cmd.ExecuteNonQuery();
                                        }

                                        return 0;
                                    }
                                }
                            }
                            else
                            {
                                throw new Exception();
                            }
                        }
                        else if (sqlCmdArray.Length == 1)
                        {
                            using (var conn = new VistaDBConnection(p_ConnectionStr))
                            {
                                using (var cmd = new VistaDBCommand(sqlCmdArray[0], conn))
                                {
                                    MyVistaParam.AddToCommand(cmd, vistaParam);
                                    conn.Open();
                                    return cmd.ExecuteNonQuery();
                                }
                            }
                        }
                        else
                        {
                            throw new Exception();
                        }
                    });

                ExecuteJob(job);
                if (!job.IsSuccess)
                    throw new Exception(job.m_ErrMsg);

                return (int)job.m_result;
            }
            public int ExecuteNonQuery(string sqlCmdArray, params MyVistaParam[] vistaParam)
            {
                return ExecuteNonQuery(new string[] { sqlCmdArray }, vistaParam);
            }

            /// <summary>
            /// Delete rows by value list of a field
            /// </summary>
            /// <param name="tblID"></param>
            /// <param name="fldID"></param>
            /// <param name="values"></param>
            public void BlockDelete(TTblID tblID, TFldID fldID, IEnumerable<Object> values)
            {
                using (MyList<MyVistaParam> vistaPar = new MyList<MyVistaParam>())
                {
                    int i = 0;
                    StringBuilder sbParamLst = new System.Text.StringBuilder();
                    foreach (object obj in values)
                    {
                        String ParamName = "@" + i++.ToString(); ;
                        if (sbParamLst.Length > 0)
                        {
                            sbParamLst.Append(", ");
                        }
                        sbParamLst.Append(ParamName);
                        vistaPar.Add(new MyVistaParam(ParamName, obj));
                    }

                    if (vistaPar.Count > 0)
                    {
                        ExecuteNonQuery(SqlFormat("DELETE FROM {0} WHERE {1} IN({2})", tblID, fldID, sbParamLst.ToString()), vistaPar.ToArray());
                    }
                }
            }

            /// <summary>
            /// Delete rows by Id-List (primary id must be int)
            /// </summary>
            /// <param name="Rows"></param>
            /// <param name="Dict_DeleteState">Dictionary that can collect combinational error states</param>
            public void BlockDelete_ById(DelFlag flag, MyList<MyGridRowBase> Rows, MyDictionary<DeleteState, int> Dict_DeleteState, MyList<MyGridRowBase> RowsDeleted)
            {
                if (Rows.Count > 0)
                {
                    if (RowsDeleted == null)
                        RowsDeleted = new MyList<MyGridRowBase>();

                    MyRecB Master = (MyRecB)Rows[0];
                    StringBuilder sbDelLst = new System.Text.StringBuilder();
                    foreach (MyRecB rec in Rows)
                    {
                        // check for errors
                        DeleteState State;
                        if (IsDelFlagSet(flag, DelFlag.ForceDelete))
                            State = DeleteState.OK;
                        else
                            State = rec.CanDelete();

                        if (State == DeleteState.OK)
                        {
                            RowsDeleted.Add(rec);

                            if (sbDelLst.Length > 0)
                            {
                                sbDelLst.Append(", ");
                            }
                            sbDelLst.Append(rec.p_ID);

                            rec.DeleteStep_Pre();

                            if (IsDelFlagSet(flag, DelFlag.No_Event) == false)
                                OnDel(rec, flag);
                        }
                        else if (Dict_DeleteState != null)
                        {
                            if (Dict_DeleteState.ContainsKey(State))
                            {
                                Dict_DeleteState[State]++;
                            }
                            else
                            {
                                Dict_DeleteState.Add(State, 1);
                            }
                        }
                    }
                    if (sbDelLst.Length > 0)
                    {
                        ExecuteNonQuery(SqlFormat("DELETE FROM {0} WHERE {1} IN({2})", Master.p_Tbl.p_DbName_Write, Master.p_Tbl.p_PrimaryKey, sbDelLst.ToString()));

                        foreach (MyRecB rec in RowsDeleted)
                        {
                            rec.DeleteStep_Post();
                        }
                    }
                }
            }
            public void BlockDelete_ById(DelFlag flag, MyList<MyGridRowBase> rows)
            {
                BlockDelete_ById(flag, rows, null, null);
            }

            /// <summary>
            /// Block update by Id-List of many rows with same command
            /// </summary>
            /// <param name="Rows"></param>
            /// <param name="UpdFlds"></param>
            public void BlockUpdate_ById(MyList<MyGridRowBase> Rows, params MyFldB[] UpdFlds)
            {
                if (Rows.Count > 0)
                {
                    MyTblB Tbl = ((MyRecB)Rows[0]).m_Tbl;
                    String SbSql= String.Empty;
                    String PrimaryIdLst = String.Empty;
                    using (var Param = new MyList<MyVistaParam>())
                    {
                        int iParam = 0;
                        using (var Lst_Upd = new MyList<String>())
                        {
                            foreach (MyFldB fld in UpdFlds)
                            {
                                String SbCase = String.Empty;
                                foreach (MyRecB rec in Rows)
                                {
                                    String ParamName = "@" + iParam++.ToString();
                                    Param.Add(new MyVistaParam(ParamName, rec.GetSqlValue(fld)));
                                    SbCase += "WHEN " + rec.p_ID.ToString() + " THEN " + ParamName + " ";
                                }
                                Lst_Upd.Add(SqlFormat("{0} = (CASE {1} {2} END)", fld, Tbl.p_PrimaryKey, SbCase)); ;
                            }

                            foreach (MyRecB rec in Rows)
                            {
                                if (PrimaryIdLst.Length > 0) {
                                    PrimaryIdLst += ", ";
                                }
                                PrimaryIdLst += rec.p_ID;
                            }
                            for (int i = 0; i < Lst_Upd.Count; i++)
                            {
                                if (i == 0)
                                {
                                    SbSql += "SET ";
                                }
                                else
                                {
                                    SbSql += ", ";
                                }
                                SbSql += Lst_Upd[i];
                            }
                        }
                        ExecuteNonQuery(SqlFormat("UPDATE {0} " + SbSql + " WHERE {1} IN (" + PrimaryIdLst + ")", Tbl, Tbl.p_PrimaryKey), Param.ToArray());
                    }

                    Rows.ForEach(
                        (r) =>
                        {
                            MyRecB rec = (MyRecB)r;
                            rec.m_Values_Sort = null;
                            OnUpd(rec, UpdFlag.None);
                        }
                    );
                }
            }

            /// <summary>
            /// Try to find MyRecB in internal Hash that maps temporary stored rows
            /// </summary>
            /// <param name="Tbl"></param>
            /// <param name="ID"></param>
            /// <param name="Worker"></param>
            /// <returns></returns>
            public MyRecB TryGetFromCache(MyTblB Tbl, int ID, IMyWorker Worker)
            {
                MyRecB rec;
                if (Tbl.m_IsCashed)
                {
                    rec = m_Cash.Get(Tbl.p_Tbl_Write, ID);

                    if (rec == null)
                    {
                        rec = LoadRec_ByPrimaryId(Tbl.p_Tbl_Write, ID);
                        if (rec != null)
                            m_Cash.Set(rec);
                    }
                }
                else
                {
                    rec = LoadRec_ByPrimaryId(Tbl.p_Tbl_Write, ID);
                }

                return rec;
            }

            /// <summary>
            /// Try to find MyRecB in internal Hash that maps temporary stored rows
            /// </summary>
            /// <param name="Tbl"></param>
            /// <param name="ID"></param>
            /// <returns></returns>
            public MyRecB TryGetFromCache(MyTblB Tbl, int ID)
            {
                return TryGetFromCache(Tbl, ID, null);
            }

            /// <summary>
            /// This function is used to create sort functions (= comparers) used by calls to MyList.Sort()
            /// </summary>
            /// <param name="TblID"></param>
            /// <param name="SortFldList"></param>
            /// <returns></returns>
            public virtual IComparer<MyGridRowBase> NewComparer(ComparerFlag Flag, TTblID TblID, MyList<MySortFldB> SortFldList)
            {
                return new MyComparer_GridRowBase(Flag, SortFldList);
            }

            /// <summary>
            /// This function is used to create sort functions (= comparers) used by calls to MyList.Sort()
            /// </summary>
            /// <param name="TblID"></param>
            /// <param name="SortFldList"></param>
            /// <returns></returns>
            public IComparer<MyGridRowBase> NewComparer(TTblID TblID, MyList<MySortFldB> SortFldList)
            {
                return NewComparer(ComparerFlag.AddPrimaryKey, TblID, SortFldList);
            }

            /// <summary>
            /// This function is used to create sort functions (= comparers) used by calls to MyList.Sort()
            /// </summary>
            /// <param name="TblID"></param>
            /// <param name="SortFld"></param>
            /// <returns></returns>
            public IComparer<MyGridRowBase> NewComparer(TTblID TblID, MySortFldB SortFld)
            {
                return NewComparer(ComparerFlag.AddPrimaryKey, TblID, new MyList<MySortFldB>(SortFld));
            }

            /// <summary>
            /// This function is used to create sort functions (= comparers) used by calls to MyList.Sort()
            /// </summary>
            /// <param name="TblID"></param>
            /// <returns></returns>
            public IComparer<MyGridRowBase> NewComparer(TTblID TblID)
            {
                return NewComparer(ComparerFlag.AddPrimaryKey, TblID, null);
            }

            #region SQL section

            /// <summary>
            /// Execute sql scalar command
            /// </summary>
            /// <param name="sqlCmd"></param>
            /// <returns></returns>
            public Object ExecuteScalar(string sqlCmd, params MyVistaParam[] vistaParam)
            {
                MyDbJob job = new MyDbJob(
                    delegate {
                        using (var conn = new VistaDBConnection(p_ConnectionStr))
                        {
                            using (var cmd = new VistaDBCommand(sqlCmd, conn))
                            {
                                MyVistaParam.AddToCommand(cmd, vistaParam);
                                conn.Open();
                                return cmd.ExecuteScalar();
                            }
                        }
                    }
                );

                ExecuteJob(job);
                if (!job.IsSuccess)
                    throw new Exception(job.m_ErrMsg);

                return job.m_result;
            }

            private MyList<MyGridRowBase> _ExecuteReader_RecList(MyTblB tbl, VistaDBCommand cmd, string[] sqlCmdArray, IMyWorker worker, params MyVistaParam[] vistaParam)
            {
                var list = new MyList<MyGridRowBase>();
                MyVistaParam.AddToCommand(cmd, vistaParam);
                foreach (string sqlCmd in sqlCmdArray)
                {
                    cmd.CommandText = sqlCmd;
                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader != null)
                        {
                            // Read one row and return a new data container with that row
                            while (!IsCancellationPending(worker) && reader.Read())
                            {
                                // push row values to array
                                Object[] values = new Object[reader.FieldCount];
                                reader.GetValues(values);

                                // generate rec
                                list.Add(tbl.CreateInstance(this, values));
                            }
                        }
                    }
                }
                return list;
            }

            /// <summary>
            /// Loads the rows of the foreign tables that are referenced by the passed data-containers into the cash.
            /// The data-containers themselves are added to the cash if their table is cashed
            /// </summary>
            /// <param name="recs"></param>
            private void _AddToCash(MyTblB tbl, VistaDBCommand cmd, IMyWorker worker, params MyGridRowBase[] recs)
            {
                foreach (var foreignTbl in tbl.m_Hash_ForeignTbl_Cash)
                {
                    var hash = new MyHashSet<int>();

                    foreach (MyRecB rec in recs.Where(x => x != null))
                    {
                        foreach (var fldFrn in tbl.m_FldDict_ForeignKey[foreignTbl])
                        {
                            int id = rec.GetValue<int>(fldFrn);
                            if (id != 0)
                            {
                                if (!m_Cash.m_Dict[foreignTbl].ContainsKey(id))
                                {
                                    hash.TryAdd(id);
                                }
                            }
                        }

                        if (tbl.p_Tbl_Write.m_IsCashed)
                        {
                            m_Cash.m_Dict[tbl.p_Tbl_Write].TryUpdateOrAdd(rec.p_ID, rec);
                        }
                    }

                    if (hash.Count > 0)
                    {
                        var parts = PreparePackageCmd(hash, SqlFormat("SELECT {0}.* FROM {0} WHERE {0}.{1} IN({2})", foreignTbl, foreignTbl.p_PrimaryKey, IdListToken));
                        m_Cash.AddList(foreignTbl, _ExecuteReader_RecList(foreignTbl, cmd, parts, worker));
                    }
                }
            }


            /// <summary>
            /// Execute sql reader command and return single Data-Container (MyRecB)
            /// </summary>
            /// <param name="tbl"></param>
            /// <param name="sqlCmd"></param>
            /// <param name="worker"></param>
            /// <param name="vistaParam"></param>
            /// <returns></returns>
            public MyRecB ExecuteReader_Rec(MyTblB tbl, string sqlCmd, IMyWorker worker, params MyVistaParam[] vistaParam)
            {
                MyDbJob job = new MyDbJob(
                    delegate {
                        using (var conn = new VistaDBConnection(p_ConnectionStr))
                        {
                            using (var cmd = new VistaDBCommand(sqlCmd, conn))
                            {
                                MyVistaParam.AddToCommand(cmd, vistaParam);

                                conn.Open();
                                MyRecB rec = null;
                                using (var reader = cmd.ExecuteReader())
                                {
                                    if (reader != null)
                                    {
                                        if (!IsCancellationPending(worker))
                                        {
                                            // Read one row and return a new data container with that row
                                            if (reader.Read())
                                            {
                                                // push row values to array.
                                                Object[] values = new Object[reader.FieldCount];
                                                reader.GetValues(values);

                                                // generate rec
                                                rec = tbl.CreateInstance(this, values);
                                            }
                                        }
                                    }
                                }

                                if (tbl.p_Tbl_Write.p_IsRecCache_Master)
                                {
                                    _AddToCash(tbl, cmd, worker, rec);
                                }

                                return rec;
                            }
                        }
                    }
                );

                ExecuteJob(job);
                if (!job.IsSuccess)
                    throw new Exception(job.m_ErrMsg);

                return (MyRecB)job.m_result;
            }

            /// <summary>
            /// Execute sql reader command and return list of Data-Containers (MyRecB)
            /// </summary>
            /// <param name="tbl"></param>
            /// <param name="sqlCmdArray"></param>
            /// <param name="worker"></param>
            /// <param name="vistaParam"></param>
            /// <returns></returns>
            private MyList<MyGridRowBase> ExecuteReader_RecList(MyTblB tbl, string[] sqlCmdArray, IMyWorker worker, params MyVistaParam[] vistaParam)
            {
                MyDbJob job = new MyDbJob(
                    delegate {
                        using (var conn = new VistaDBConnection(p_ConnectionStr))
                        {
                            using (var cmd = new VistaDBCommand())
                            {
                                cmd.Connection = conn;

                                conn.Open();
                                MyList<MyGridRowBase> list = _ExecuteReader_RecList(tbl, cmd, sqlCmdArray, worker, vistaParam);

                                if (tbl.p_Tbl_Write.p_IsRecCache_Master)
                                {
                                    _AddToCash(tbl, cmd, worker, list.ToArray<MyGridRowBase>());
                                }

                                return list;
                            }
                        }
                    }
                );

                ExecuteJob(job);
                if (!job.IsSuccess)
                    throw new Exception(job.m_ErrMsg);

                return (MyList<MyGridRowBase>)job.m_result;
            }

            /// <summary>
            /// Load top record from table
            /// </summary>
            /// <param name="Tbl"></param>
            /// <param name="Worker"></param>
            /// <returns></returns>
            public MyRecB LoadRec_Top(MyTblB Tbl, IMyWorker Worker)
            {
                return ExecuteReader_Rec(Tbl, SqlFormat("SELECT TOP 1 {0}.* FROM {0}", Tbl), Worker);
            }

            /// <summary>
            /// Load top record from table
            /// </summary>
            /// <param name="Tbl"></param>
            /// <returns></returns>
            public MyRecB LoadRec_Top(MyTblB Tbl)
            {
                return LoadRec_Top(Tbl, null);
            }

            /// <summary>
            /// Load top record from table
            /// </summary>
            /// <typeparam name="TRec"></typeparam>
            /// <returns></returns>
            public TRec LoadRec_Top<TRec>(IMyWorker Worker) where TRec : MyRecB
            {
                return (TRec)LoadRec_Top(m_Class.m_Dict_RecType2Tbl[typeof(TRec)], Worker);
            }

            /// <summary>
            /// Load top record from table
            /// </summary>
            /// <typeparam name="TRec"></typeparam>
            /// <returns></returns>
            public TRec LoadRec_Top<TRec>() where TRec : MyRecB
            {
                return (TRec)LoadRec_Top(m_Class.m_Dict_RecType2Tbl[typeof(TRec)], null);
            }

            /// <summary>
            /// Load Values array of the most upper row
            /// </summary>
            /// <returns></returns>
            public Object[] LoadValue_Top(MyTblB tbl)
            {
                return ExecuteReader_Value(SqlFormat("SELECT TOP 1 {0}.* FROM {0}", tbl));
            }

            /// <summary>
            /// Load Data-Container by Primary_ID
            /// </summary>
            /// <returns></returns>
            public MyRecB LoadRec_ByPrimaryId(MyTblB Tbl, int PrimaryID, IMyWorker Worker)
            {
                if (PrimaryID == 0)
                    return null;
                else
                    return ExecuteReader_Rec(Tbl, SqlFormat("SELECT TOP 1 {0}.* FROM {0} WHERE {0}.{1} = @0", Tbl, Tbl.p_PrimaryKey
                        )
                        , Worker
                        , new MyVistaParam("@0", PrimaryID)
                    );
            }

            /// <summary>
            /// Load Data-Container by Primary_ID
            /// </summary>
            /// <returns></returns>
            public MyRecB LoadRec_ByPrimaryId(MyTblB Tbl, int PrimaryID)
            {
                return LoadRec_ByPrimaryId(Tbl, PrimaryID, null);
            }
      
            /// <summary>
            /// Load Data-Container by Primary_ID
            /// </summary>
            /// <returns></returns>
            public TRec LoadRec_ByPrimaryId<TRec>(int PrimaryID, IMyWorker Worker) where TRec : MyRecB
            {
                return (TRec)LoadRec_ByPrimaryId(m_Class.m_Dict_RecType2Tbl[typeof(TRec)], PrimaryID, Worker);
            }

            /// <summary>
            /// Load Data-Container by Primary_ID
            /// </summary>
            /// <returns></returns>
            public TRec LoadRec_ByPrimaryId<TRec>(int PrimaryID) where TRec : MyRecB
            {
                return LoadRec_ByPrimaryId<TRec>(PrimaryID, null);
            }

            /// <summary>
            /// 
            /// </summary>
            /// <typeparam name="TRec"></typeparam>
            /// <param name="FldID"></param>
            /// <param name="Value"></param>
            /// <returns></returns>
            public TRec LoadRec_Equal_First<TRec>(TFldID FldID, object Value, IMyWorker Worker) where TRec : MyRecB
            {
                MyTblB tbl = m_Class.m_Dict_RecType2Tbl[typeof(TRec)];

                return (TRec)ExecuteReader_Rec(tbl, SqlFormat("SELECT TOP 1 {0}.* FROM {0} WHERE {1} = @0", tbl, FldID
                    )
                    , Worker
                    , new MyVistaParam("@0", Value)
                );
            }

            /// <summary>
            /// 
            /// </summary>
            /// <typeparam name="TRec"></typeparam>
            /// <param name="FldID"></param>
            /// <param name="Value"></param>
            /// <returns></returns>
            public TRec LoadRec_Equal_First<TRec>(TFldID FldID, object Value) where TRec : MyRecB
            {
                return LoadRec_Equal_First<TRec>(FldID, Value, null);
            }

            public bool HasRec_IsNull(MyTblB Tbl, TFldID FldID)
            {
                return (ExecuteReader_Rec(Tbl, SqlFormat("SELECT TOP 1 {0}.* FROM {0} WHERE {1} IS NULL", Tbl, FldID
                ), null
                ) != null);
            }

            public bool HasRec_Equal(MyTblB Tbl, TFldID FldID, object Value, IMyWorker Worker)
            {
                return (ExecuteReader_Rec(Tbl, SqlFormat("SELECT TOP 1 {0}.* FROM {0} WHERE {1} = @0", Tbl, FldID
                    )
                    , Worker
                    , new MyVistaParam("@0", Value)
                )
                != null);
            }

            public bool HasRec_Equal(MyTblB Tbl, TFldID FldID, Object Value)
            {
                return HasRec_Equal(Tbl, FldID, Value, null);
            }

            /// <summary>
            /// Returned identity after insert command was executed
            /// </summary>
            /// <param name="Tbl"></param>
            /// <returns></returns>
            public Object Read_Identity(MyTblB Tbl)
            {
                Object id = ExecuteScalar(SqlFormat("SELECT @@IDENTITY FROM {0}", Tbl));

                if (Tbl.p_PrimaryKey.p_TypeClass == FldTypeClass.Int_PrimaryKey)
                {
                    return (Int32)(decimal)id;
                }
                else
                {
                    MyEnvironment.ShowDebugMsgBox("SELECT @@IDENTITY returned type " + Tbl.p_PrimaryKey.p_TypeClass.ToString());
                    return id;
                }
            }

            /// <summary>
            /// Read timestamp value
            /// </summary>
            /// <param name="tbl"></param>
            /// <param name="primaryKey"></param>
            /// <returns></returns>
            public Object Read_Timestamp(MyTblB tbl, Object primaryKey)
            {
                if (tbl.p_TimeStamp == null || tbl.p_PrimaryKey == null || primaryKey == null)
                {
                    return null;
                }

                return ExecuteScalar(SqlFormat("SELECT {0} FROM {1} WHERE {2} = @0", tbl.p_TimeStamp, tbl, tbl.p_PrimaryKey), new MyVistaParam("@0", primaryKey));
            }

            public MyList<MyGridRowBase> ExecuteReader_RecList(MyTblB tbl, string sqlCmd, IMyWorker worker, params MyVistaParam[] vistaParam)
            {
                return ExecuteReader_RecList(tbl, new String[] { sqlCmd }, worker, vistaParam);
            }

            public MyList<MyGridRowBase> ExecuteReader_RecList(MyTblB tbl, string sqlCmd)
            {
                return ExecuteReader_RecList(tbl, new String[] { sqlCmd }, null);
            }

            /// <summary>
            /// Load list of Data-Containers from sql command
            /// </summary>
            /// <typeparam name="TRec"></typeparam>
            /// <param name="CmdText"></param>
            /// <param name="CmdParam"></param>
            /// <returns></returns>
            public MyList<MyGridRowBase> LoadList<TRec>(string CmdText, IMyWorker Worker, params MyVistaParam[] CmdParam) where TRec : MyRecB
            {
                MyTblB Tbl = m_Class.m_Dict_RecType2Tbl[typeof(TRec)];
                return ExecuteReader_RecList(Tbl, CmdText, Worker, CmdParam);
            }

            /// <summary>
            /// Load list of Data-Containers from sql command
            /// </summary>
            /// <typeparam name="TRec"></typeparam>
            /// <param name="CmdText"></param>
            /// <param name="CmdParam"></param>
            /// <returns></returns>
            public MyList<MyGridRowBase> LoadList<TRec>(string CmdText, params MyVistaParam[] CmdParam) where TRec : MyRecB
            {
                return LoadList<TRec>(CmdText, null, CmdParam);
            }

            /// <summary>
            /// Load list of all Data-Containers of specific table
            /// </summary>
            /// <returns></returns>
            public MyList<MyGridRowBase> LoadList_All(MyTblB Tbl, IMyWorker Worker)
            {
                return ExecuteReader_RecList(Tbl, SqlFormat("SELECT {0}.* FROM {0}", Tbl), Worker);
            }

            /// <summary>
            /// Load list of all Data-Containers of specific table
            /// </summary>
            /// <returns></returns>
            public MyList<MyGridRowBase> LoadList_All(MyTblB Tbl)
            {
                return LoadList_All(Tbl, null);
            }

            /// <summary>
            /// Load list of top two Data-Containers of specific table
            /// </summary>
            /// <returns></returns>
            public MyList<MyGridRowBase> LoadList_Top2(MyTblB Tbl)
            {
                return ExecuteReader_RecList(Tbl, SqlFormat("SELECT TOP 2 {0}.* FROM {0}", Tbl));
            }

            /// <summary>
            /// Load list of specific Data-Containers of specific table
            /// </summary>
            /// <returns></returns>
            public MyList<MyGridRowBase> LoadList_Equal(MyTblB Tbl, MyFldB Fld, Object Value, IMyWorker Worker)
            {
                return ExecuteReader_RecList(Tbl, SqlFormat("SELECT * FROM {0} WHERE {1} = @0", Tbl, Fld)
                    , Worker
                    , new MyVistaParam("@0", Value)
                );
            }

            /// <summary>
            /// Load list of specific Data-Containers of specific table
            /// </summary>
            /// <returns></returns>
            public MyList<MyGridRowBase> LoadList_Equal(MyTblB Tbl, TFldID FldID, Object Value, IMyWorker Worker)
            {
                return LoadList_Equal(Tbl, GetFld(FldID), Value, Worker);
            }

            /// <summary>
            /// Load list of specific Data-Containers of specific table
            /// </summary>
            /// <returns></returns>
            public MyList<MyGridRowBase> LoadList_Equal(MyTblB Tbl, TFldID FldID, Object Value)
            {
                return LoadList_Equal(Tbl, GetFld(FldID), Value, null);
            }

            /// <summary>
            /// Load list of specific Data-Containers of specific table
            /// </summary>
            /// <returns></returns>
            public MyList<MyGridRowBase> LoadList_IsNull(MyTblB Tbl, MyFldB Fld, IMyWorker Worker)
            {
                return ExecuteReader_RecList(Tbl, 
                    SqlFormat("SELECT * FROM {0} WHERE {1} IS NULL", Tbl, Fld),
                    Worker);
            }

            /// <summary>
            /// Load list of specific Data-Containers of specific table
            /// </summary>
            /// <returns></returns>
            public MyList<MyGridRowBase> LoadList_IsNull(MyTblB Tbl, TFldID FldID, IMyWorker Worker)
            {
                return LoadList_IsNull(Tbl, GetFld(FldID), Worker);
            }

            /// <summary>
            /// Load list of specific Data-Containers of specific table
            /// </summary>
            /// <returns></returns>
            public MyList<MyGridRowBase> LoadList_NotEqual(MyTblB Tbl, MyFldB Fld, Object Value, IMyWorker Worker)
            {
                return ExecuteReader_RecList(Tbl, SqlFormat("SELECT * FROM {0} WHERE {1} != @0", Tbl, Fld)
                    , Worker
                    , new MyVistaParam("@0", Value)
                );
            }

            /// <summary>
            /// Load list of specific Data-Containers of specific table
            /// </summary>
            /// <returns></returns>
            public MyList<MyGridRowBase> LoadList_NotEqual(MyTblB Tbl, MyFldB Fld, Object Value)
            {
                return LoadList_NotEqual(Tbl, Fld, Value, null);
            }

            /// <summary>
            /// Load list of specific Data-Containers of specific table
            /// </summary>
            /// <returns></returns>
            public MyList<MyGridRowBase> LoadList_NotEqual(MyTblB Tbl, TFldID FldID, Object Value, IMyWorker Worker)
            {
                return LoadList_NotEqual(Tbl, GetFld(FldID), Value, Worker);
            }

            /// <summary>
            /// Load list of specific Data-Containers of specific table
            /// </summary>
            /// <returns></returns>
            public MyList<MyGridRowBase> LoadList_NotEqual(MyTblB Tbl, TFldID FldID, Object Value)
            {
                return LoadList_NotEqual(Tbl, GetFld(FldID), Value, null);
            }

            /// <summary>
            /// Loads Select table FldIDS
            /// </summary>
            /// <param name="tblID"></param>
            /// <param name="fldIDS"></param>
            /// <returns></returns>
            public MyList<Object[]> LoadList_Values(TTblID tblID, params TFldID[] fldIDS)
            {
                String CmdText;
                if (fldIDS.Length == 0)
                {
                    CmdText = SqlFormat("SELECT {0}.* FROM {0}", tblID);
                }
                else
                {
                    StringBuilder builder = new System.Text.StringBuilder();
                    foreach (var fldID in fldIDS)
                    {
                        if (builder.Length > 0)
                            builder.Append(", ");
                        builder.Append(SqlFormat("{0}", fldID));
                    }

                    CmdText = SqlFormat("SELECT {0} FROM {1}", builder, tblID);
                }

                return ExecuteReader_ValueList(CmdText, null);
            }

            /// <summary>
            /// Load list of specific Data-Containers of specific table
            /// </summary>
            /// <returns></returns>
            public MyList<MyGridRowBase> LoadList_ByForeignId(MyTblB Tbl, MyTblB ForeignTbl, MyHashSet<int> Foreign_Hash, IMyWorker Worker)
            {
                switch (Tbl.m_FldDict_ForeignKey[ForeignTbl.p_Tbl_Write].Count)
                {
                    case 1:
                        return ExecuteReader_List_ById(Tbl, Foreign_Hash, SqlFormat("SELECT {0}.* FROM {0} WHERE ({0}.{2} IN({1}))", Tbl, IdListToken, Tbl.m_FldDict_ForeignKey[ForeignTbl.p_Tbl_Write][0]), Worker);

                    case 2:
                        return ExecuteReader_List_ById(Tbl, Foreign_Hash, SqlFormat("SELECT {0}.* FROM {0} WHERE ({0}.{2} IN({1}) OR {0}.{3} IN({1}))", Tbl, IdListToken, Tbl.m_FldDict_ForeignKey[ForeignTbl.p_Tbl_Write][0], Tbl.m_FldDict_ForeignKey[ForeignTbl.p_Tbl_Write][1]), Worker);

                    default:
                        MyEnvironment.ShowDebugMsgBox("Should not happen");
                        return new MyList<MyGridRowBase>();
                }
            }

            /// <summary>
            /// Load list of specific Data-Containers of specific table
            /// </summary>
            /// <returns></returns>
            public MyList<MyGridRowBase> LoadList_ByForeignId(MyTblB Tbl, MyTblB ForeignTbl, IEnumerable<MyGridRowBase> Foreign, IMyWorker Worker)
            {
                using (MyHashSet<int> Foreign_Hash = new MyHashSet<int>())
                {
                    foreach (MyRecB rec in Foreign)
                    {
                        Foreign_Hash.Add(rec.p_ID);
                    }

                    if (IsCancellationPending(Worker))
                        return new MyList<MyGridRowBase>();

                    return LoadList_ByForeignId(Tbl, ForeignTbl, Foreign_Hash, Worker);
                }
            }

            /// <summary>
            /// 
            /// </summary>
            /// <param name="BaseTbl"></param>
            /// <param name="BaseList"></param>
            /// <param name="list_foreign_fld"></param>
            /// <param name="Hash"></param>
            /// <param name="Worker"></param>
            private void _LoadHash_Foreign_ByBaseList(MyTblB BaseTbl, MyList<MyGridRowBase> BaseList, MyList<MyFldB> list_foreign_fld, MyHashSet<int> Hash, IMyWorker Worker)
            {
                foreach (MyRecB rec in BaseList)
                {
                    foreach (var fld in list_foreign_fld)
                    {
                        int fld_value = rec.GetValue<int>(fld);
                        if (fld_value != 0)
                        {
                            Hash.TryAdd(fld_value);
                        }
                    }

                    if (IsCancellationPending(Worker))
                        return;
                }
            }

            /// <summary>
            /// From a generic BaseTable (used in front of the sql statement) with two foreign keys create a list of records which are getting referenced through the foreign keys.
            /// </summary>
            /// <param name="BaseTbl1"></param>
            /// <param name="BaseList1"></param>
            /// <param name="list_foreign_fld1"></param>
            /// <param name="BaseTbl2"></param>
            /// <param name="BaseList2"></param>
            /// <param name="list_foreign_fld2"></param>
            /// <param name="foreign_tbl"></param>
            /// <param name="Worker"></param>
            /// <returns></returns>
            public MyList<MyGridRowBase> LoadList_Foreign_ByBaseList(MyTblB BaseTbl1, MyList<MyGridRowBase> BaseList1, MyList<MyFldB> list_foreign_fld1
                    , MyTblB BaseTbl2, MyList<MyGridRowBase> BaseList2, MyList<MyFldB> list_foreign_fld2
                    , MyTblB foreign_tbl, IMyWorker Worker)
            {
                // Create Hashtable of Ids for each table that are referenced
                using (MyHashSet<int> Hash = new MyHashSet<int>())
                {
                    if (BaseTbl1 != null && BaseList1 != null)
                    {
                        _LoadHash_Foreign_ByBaseList(BaseTbl1, BaseList1, list_foreign_fld1, Hash, Worker);

                        if (IsCancellationPending(Worker))
                            return new MyList<MyGridRowBase>();
                    }

                    if (BaseTbl2 != null && BaseList2 != null)
                    {
                        _LoadHash_Foreign_ByBaseList(BaseTbl2, BaseList2, list_foreign_fld2, Hash, Worker);

                        if (IsCancellationPending(Worker))
                            return new MyList<MyGridRowBase>();
                    }

                    // generate list from Hash
                    return LoadList_ByPrimaryId(foreign_tbl, Hash, Worker);
                }
            }

            public MyList<MyGridRowBase> LoadList_Foreign_ByBaseList(MyTblB BaseTbl1, MyList<MyGridRowBase> BaseList1
                    , MyTblB BaseTbl2, MyList<MyGridRowBase> BaseList2
                    , MyTblB foreign_tbl, IMyWorker Worker)
            {
                return LoadList_Foreign_ByBaseList(BaseTbl1, BaseList1, BaseTbl1.GetForeignFld_List(foreign_tbl)
                        , BaseTbl2, BaseList2, BaseTbl2.GetForeignFld_List(foreign_tbl)
                        , foreign_tbl, Worker
                );
            }

            public MyList<MyGridRowBase> LoadList_Foreign_ByBaseList(MyTblB BaseTbl, MyList<MyGridRowBase> BaseList
                    , MyTblB foreign_tbl, IMyWorker Worker)
            {
                return LoadList_Foreign_ByBaseList(BaseTbl, BaseList, BaseTbl.GetForeignFld_List(foreign_tbl)
                    , null, null, null
                    , foreign_tbl, Worker
                );
            }

            /// <summary>
            /// From a generic BaseTable (used in front of the sql statement) create a list of records which are getting referenced through the foreign keys.
            /// </summary>
            /// <param name="BaseTbl"></param>
            /// <param name="BaseList"></param>
            /// <param name="list_foreign_fld"></param>
            /// <param name="foreign_tbl"></param>
            /// <param name="Worker"></param>
            /// <returns></returns>
            public MyList<MyGridRowBase> LoadList_Foreign_ByBaseList(MyTblB BaseTbl, MyList<MyGridRowBase> BaseList, MyList<MyFldB> list_foreign_fld
                    , MyTblB foreign_tbl, IMyWorker Worker)
            {
                return LoadList_Foreign_ByBaseList(BaseTbl, BaseList, list_foreign_fld
                    , null, null, null
                    , foreign_tbl, Worker
                );
            }

            /// <summary>
            /// update hash IdList with @ID_List command placeholder (must be of type int ())
            /// </summary>
            /// <param name="hash"></param>
            /// <param name="sqlCmd"></param>
            /// <returns></returns>
            public string[] PreparePackageCmd(MyHashSet<int> hash, string sqlCmd)
            {
                var list = new MyList<string>();
                int count = sqlCmd.Split(new string[] { IdListToken }, StringSplitOptions.None).Length - 1;
                int PortionSize;
                if (count == 0)
                {
                    MyEnvironment.ShowDebugMsgBox("Token: @ID_LIST not in CmdText");
                    PortionSize = 250;
                }
                else
                    PortionSize = 1000 / count;

                StringBuilder idLst = new StringBuilder();
                int index = 0;
                foreach (int foreignId in hash)
                {
                    if (idLst.Length > 0)
                        idLst.Append(",");
                    idLst.Append(foreignId);

                    if (index == (hash.Count - 1) || (index != 0 && index % PortionSize == 0))
                    {
                        list.Add(sqlCmd.Replace(IdListToken, idLst.ToString()));
                        idLst.Clear();
                    }
                    index++;
                }

                return list.ToArray();
            }

            /// <summary>
            /// Query data in package. the sql command statement must be provided with token "@ID_List"
            /// </summary>
            /// <param name="Tbl"></param>
            /// <param name="Hash"></param>
            /// <param name="CmdText"></param>
            /// <param name="CmdParam"></param>
            /// <returns></returns>
            public MyList<MyGridRowBase> ExecuteReader_List_ById(MyTblB Tbl, MyHashSet<int> Hash, string CmdText, IMyWorker Worker, params MyVistaParam[] CmdParam)
            {
                return new MyList<MyGridRowBase>(ExecuteReader_RecList(Tbl, PreparePackageCmd(Hash, CmdText), Worker, CmdParam));
            }

            /// <summary>
            /// Load a List of Data-Container from table with primary-ids
            /// </summary>
            /// <param name="Tbl"></param>
            /// <param name="IdHash"></param>
            /// <param name="Worker"></param>
            /// <returns></returns>
            public MyList<MyGridRowBase> LoadList_ByPrimaryId(MyTblB Tbl, MyHashSet<int> IdHash, IMyWorker Worker = null)
            {
                return ExecuteReader_List_ById(Tbl, IdHash, SqlFormat("SELECT {0}.* FROM {0} WHERE {0}.{1} IN({2})", Tbl, Tbl.p_PrimaryKey, IdListToken), Worker);
            }

            /// <summary>
            /// Load table by primary Id
            /// </summary>
            /// <param name="Tbl"></param>
            /// <param name="PrimaryID"></param>
            /// <param name="Worker"></param>
            /// <returns></returns>
            public MyList<MyGridRowBase> LoadList_ByPrimaryId(MyTblB Tbl, int PrimaryID, IMyWorker Worker)
            {

                MyRecB rec = LoadRec_ByPrimaryId(Tbl, PrimaryID, Worker);
                if (rec == null)
                    return new MyList<MyGridRowBase>();
                else
                    return new MyList<MyGridRowBase>(rec);

            }

            /// <summary>
            /// Execute sql reader command and return single values-array of most top record
            /// </summary>
            /// <param name="sqlCmd"></param>
            /// <param name="vistaParam"></param>
            /// <returns></returns>
            public Object[] ExecuteReader_Value(string sqlCmd, params MyVistaParam[] vistaParam)
            {
                MyDbJob job = new MyDbJob(
                    delegate {
                        Object[] values;
                        using (var conn = new VistaDBConnection(p_ConnectionStr))
                        {
                            using (var cmd = new VistaDBCommand(sqlCmd, conn))
                            {
                                MyVistaParam.AddToCommand(cmd, vistaParam);

                                conn.Open();
                                using (var reader = cmd.ExecuteReader())
                                {
                                    if (reader != null && reader.Read())
                                    {
                                        // push row values to array.
                                        values = new Object[reader.FieldCount];
                                        reader.GetValues(values);
                                        return values;
                                    }
                                }
                                return null;
                            }
                        }
                    }
                );

                ExecuteJob(job);
                if (!job.IsSuccess)
                    throw new Exception(job.m_ErrMsg);

                return (Object[])job.m_result;
            }

            /// <summary>
            /// Execute sql reader command and return list of values-arrays
            /// </summary>
            /// <param name="sqlCmdArray"></param>
            /// <param name="worker"></param>
            /// <param name="vistaParam"></param>
            /// <returns></returns>
            public MyList<Object[]> ExecuteReader_ValueList(string[] sqlCmdArray, IMyWorker worker,  params MyVistaParam[] vistaParam)
            {
            
                MyDbJob job = new MyDbJob(
                    delegate {
                        var list = new MyList<Object[]>();
                        using (var conn = new VistaDBConnection(p_ConnectionStr))
                        {
                            using (var cmd = new VistaDBCommand())
                            {
                                cmd.Connection = conn;
                                MyVistaParam.AddToCommand(cmd, vistaParam);

                                conn.Open();
                                foreach (string sqlCmd in sqlCmdArray)
                                {
                                    cmd.CommandText = sqlCmd;
                                    using (var reader = cmd.ExecuteReader())
                                    {
                                        if (reader != null)
                                        {
                                            while (!IsCancellationPending(worker) && reader.Read())
                                            {
                                                // push row values to array.
                                                Object[] values = new Object[reader.FieldCount];
                                                reader.GetValues(values);

                                                list.Add(values);
                                            }
                                        }
                                    }
                                }
                                return list;
                            }
                        }
                    }
                );

                ExecuteJob(job);
                if (!job.IsSuccess)
                    throw new Exception(job.m_ErrMsg);

                return (MyList<Object[]>)job.m_result;
            }

            public MyList<Object[]> ExecuteReader_ValueList(string sqlCmd, IMyWorker worker, params MyVistaParam[] vistaParam)
            {
                return ExecuteReader_ValueList(new string[] { sqlCmd }, worker, vistaParam);
            }

            /// <summary>
            /// Execute sql reader command and return list of int32
            /// </summary>
            /// <param name="sqlCmdArray"></param>
            /// <param name="worker"></param>
            /// <param name="vistaParam"></param>
            /// <returns></returns>
            public MyHashSet<int> ExecuteReader_IntHash(string[] sqlCmdArray, IMyWorker worker, params MyVistaParam[] vistaParam)
            {
                MyDbJob job = new MyDbJob(
                    delegate {
                        var list = new MyHashSet<int>();
                        using (var conn = new VistaDBConnection(p_ConnectionStr))
                        {
                            using (var cmd = new VistaDBCommand())
                            {
                                cmd.Connection = conn;
                                MyVistaParam.AddToCommand(cmd, vistaParam);

                                conn.Open();
                                foreach (string sqlCmd in sqlCmdArray)
                                {
                                    cmd.CommandText = sqlCmd;
                                    using (var reader = cmd.ExecuteReader())
                                    {
                                        if (reader != null)
                                        {
                                            while (!IsCancellationPending(worker) && reader.Read())
                                            {
                                                // push row values to array.
                                                Object[] values = new Object[reader.FieldCount];
                                                reader.GetValues(values);

                                                // values[0] can contain DBNull if the select instruction created some summation function rows (Num)
                                                if (values != null && values.Length == 1 && values[0] != null && values[0].GetType() == typeof(int))
                                                {
                                                    list.Add((int)values[0]);
                                                }
                                                else
                                                {
                                                    MyEnvironment.ShowDebugMsgBox();
                                                }
                                            }
                                        }
                                    }
                                }
                                return list;
                            }
                        }
                    }
                );

                ExecuteJob(job);
                if (!job.IsSuccess)
                    throw new Exception(job.m_ErrMsg);

                return (MyHashSet<int>)job.m_result;
            }

            private MyList<Object[]> _ExecuteReader_List_ById(MyHashSet<int> Hash, string CmdText, IMyWorker Worker, params MyVistaParam[] CmdParam)
            {
                MyList<Object[]> Lst = new MyList<Object[]>();

                if (Hash.Count > 0)
                {
                    String IdLst = String.Empty;
                    int i = 0;
                    foreach (int foreignId in Hash)
                    {
                        if (IdLst.Length > 0)
                            IdLst += ",";
                        IdLst += foreignId;

                        if ((i % 1000) == 0 || i == Hash.Count - 1)
                        {
                            // if end of partition
                            if (i == 0 && i != (Hash.Count - 1))
                            {
                                if (IsCancellationPending(Worker))
                                    break; // for loop
                            }
                            else
                            {
                                Lst.AddRange(ExecuteReader_ValueList(CmdText.Replace(IdListToken, IdLst), Worker, CmdParam));
                                IdLst = String.Empty;
                            }
                        }
                        i++;
                    }
                }
                return Lst;
            }

            private MyHashSet<int> _ExecuteReader_Hash_ById(MyHashSet<int> Hash, string CmdText, IMyWorker Worker, params MyVistaParam[] CmdParam)
            {
                MyHashSet<int> Lst = new MyHashSet<int>();

                if (Hash.Count > 0)
                {
                    String IdLst = String.Empty;
                    int i = 0;
                    foreach (int foreignId in Hash)
                    {
                        if (IdLst.Length > 0)
                            IdLst += ",";
                        IdLst += foreignId;

                        if ((i % 1000) == 0 || i == Hash.Count - 1)
                        {
                            // if end of partition
                            if (i == 0 && i != (Hash.Count - 1))
                            {
                                if (IsCancellationPending(Worker))
                                    break; // for loop
                            }
                            else
                            {
                                using (var LstDataRows = ExecuteReader_ValueList(CmdText.Replace(IdListToken, IdLst), Worker, CmdParam))
                                {
                                    foreach (Object[] values in LstDataRows)
                                    {
                                        // values[0] can contain DBNull if the select instruction created some summation function rows (Num)
                                        if (values != null && values.Length == 1 && values[0] != null && values[0].GetType() == typeof(int))
                                        {
                                            Lst.Add((int)values[0]);
                                        }
                                    }
                                    IdLst = String.Empty;
                                }
                            }
                        }
                        i++;
                    }
                }
                return Lst;
            }

            /// <summary>
            /// 
            /// </summary>
            /// <param name="Hash"></param>
            /// <param name="CmdText"></param>
            /// <returns></returns>
            public MyList<Object[]> ExecuteReader_List_ById(MyHashSet<int> Hash, string CmdText, IMyWorker Worker)
            {
                return ExecuteReader_ValueList(PreparePackageCmd(Hash, CmdText), Worker);
            }

            /// <summary>
            /// 
            /// </summary>
            /// <param name="Hash"></param>
            /// <param name="CmdText"></param>
            /// <returns></returns>
            public MyHashSet<int> ExecuteReader_Hash_ById(MyHashSet<int> Hash, string CmdText, IMyWorker Worker)
            {
                return ExecuteReader_IntHash(PreparePackageCmd(Hash, CmdText), Worker);
            }

        
            #endregion

            #region my object properties

            static public T GetTbl<T>(TTblID TblID) where T : MyTblB
            {
                return (T)m_Class.m_Dict_TblID2Tbl[TblID];
            }

            static public bool ContainesTblID(TTblID TblID)
            {
                return m_Class.m_Dict_TblID2Tbl.ContainsKey(TblID);
            }
            static public T GetFld<T>(TFldID FldID) where T : MyFldB
            {
                return (T)m_Class.m_Dict_Fld[FldID];
            }

            static public bool ContainesFldID(TFldID FldID)
            {
                return m_Class.m_Dict_Fld.ContainsKey(FldID);
            }


            static public MyList<T> GetFldList<T>(IEnumerable<TFldID> Flds) where T : MyFldB
            {
                MyList<T> List = new MyList<T>();
                foreach (TFldID FldID in Flds)
                {
                    List.Add((T)m_Class.m_Dict_Fld[FldID]);
                }

                return List;
            }

            static public MyList<T> GetFldList<T>(Predicate<T> match) where T : MyFldB
            {
                return m_Class.m_Dict_Fld.GetValues(match);
            }

            static public MyList<MyFldB> GetFldList_All()
            {
                return new MyList<MyFldB>(m_Class.m_Dict_Fld.Values);
            }

            static public MyList<T> GetFldList_All<T>() where T : MyFldB
            {
                return new MyList<T>(m_Class.m_Dict_Fld.Values.Cast<T>());
            }

            static public MyList<MyTblB> GetTblList(Predicate<MyTblB> match)
            {
                return m_Class.m_Dict_TblID2Tbl.GetValues(match);
            }

            static public MyList<T> GetTblList<T>(Predicate<T> match) where T : MyTblB
            {
                return m_Class.m_Dict_TblID2Tbl.GetValues(match);
            }

            static public MyList<MyTblB> GetTblList_All()
            {
                return new MyList<MyTblB>(m_Class.m_Dict_TblID2Tbl.Values);
            }

            static public MyList<T> GetTblList_All<T>() where T : MyTblB
            {
                return new MyList<T>(m_Class.m_Dict_TblID2Tbl.Values.Cast<T>());
            }

            #endregion
            #region my database

            /// <summary>
            /// create database file with all tables, references, views and indexes
            /// </summary>
            /// <param name="FileName"></param>
            public void _Create(string FileName) // Create new database. Call this BEFORE Open().
            {
                try
                {
                    m_FileName = FileName;

                    // delete existing database file when passed
                    if (File.Exists(FileName))
                    {
                        File.Delete(FileName);
                    }

                    // create connection and database file
                    var SqlStr = new MyList<String>();
                    SqlStr.Add(string.Format("CREATE DATABASE '{0}', PAGE SIZE 8, LCID {1}, CASE SENSITIVE FALSE", FileName.Replace("'", "''"), System.Windows.Forms.Application.CurrentCulture.LCID));

                    var tbl_list = GetTblList_All();
                    foreach (MyTblB tbl in tbl_list.Where(x => x.p_IsInDb))
                    {
                        SqlStr.Add(tbl.GetCommand_CreateTable(tbl.p_FldList_InDb));
                    }
                    foreach (MyTblB tbl in tbl_list.Where(x => x.p_IsInDb))
                    {
                        String sql_CreateReferences = tbl.GetCommand_CreateReferences(tbl.p_FldList_InDb.Where(x => x.p_IsForeignKey));
                        if (!String.IsNullOrWhiteSpace(sql_CreateReferences))
                        {
                            SqlStr.Add(sql_CreateReferences);
                        }
                    }

                    foreach (var tbl in tbl_list.Where(x => x.p_HasView))
                    {
                        SqlStr.Add(GetCommand_CreateView(tbl));
                    }

                    foreach (var tbl in tbl_list)
                    {
                        string sql_Index = GetCommand_CreateIndex(tbl);
                        if (!string.IsNullOrEmpty(sql_Index))
                        {
                            SqlStr.Add(sql_Index);
                        }
                    }

                    ExecuteNonQuery(SqlStr.ToArray());
                    try
                    {
                        MyFile.SetFullControlToEveryBody(FileName);
                    }
                    catch 
                    { 
                    }
                }
                catch (Exception ex)
                {
                    Close();
                    throw ex;
                }
            }

            public virtual string GetCommand_CreateView(MyTblB Tbl)
            {
                return string.Empty;
            }

            public virtual string GetCommand_CreateIndex(MyTblB Tbl)
            {
                return null;
            }

            #region my DbFlags

            /// <summary>
            /// Checks if all flags of mask are set
            /// </summary>
            /// <param name="flag"></param>
            /// <param name="mask"></param>
            /// <returns></returns>
            static public bool IsUpdFlagSet(UpdFlag flag, UpdFlag mask)
            {
                return (flag & mask) == mask;
            }

            static public bool IsAnyUpdFlagSet(UpdFlag flag, UpdFlag mask)
            {
                return (flag & mask) != UpdFlag.None;
            }

            /// <summary>
            /// Checks if all flags of mask are set
            /// </summary>
            /// <param name="flag"></param>
            /// <param name="mask"></param>
            /// <returns></returns>
            static public bool IsInsFlagSet(InsFlag flag, InsFlag mask)
            {
                return (flag & mask) == mask;
            }

            /// <summary>
            /// Checks if all flags of mask are set
            /// </summary>
            /// <param name="flag"></param>
            /// <param name="mask"></param>
            /// <returns></returns>
            static public bool IsDelFlagSet(DelFlag flag, DelFlag mask)
            {
                return (flag & mask) == mask;
            }

            #endregion
            #region on events

            /// <summary>
            /// prototype to incept update event
            /// </summary>
            /// <param name="Rec"></param>
            /// <param name="flag"></param>
            public virtual void OnEvent_Upd(MyRecB Rec, UpdFlag flag)
            {
            }

            /// <summary>
            /// prototype to incept delete event
            /// </summary>
            /// <param name="Rec"></param>
            /// <param name="flag"></param>
            public virtual void OnEvent_Del(MyRecB Rec, DelFlag flag)
            {
            }

            /// <summary>
            /// prototype to incept insert event
            /// </summary>
            /// <param name="Rec"></param>
            /// <param name="flag"></param>
            public virtual void OnEvent_Ins(MyRecB Rec, InsFlag flag)
            {
            }

            /// <summary>
            /// Call this on writing Update
            /// </summary>
            /// <param name="rec"></param>
            public void OnUpd(MyRecB rec, UpdFlag flag)
            {
                if (rec != null && rec.m_Tbl.m_IsCashed)
                {
                    m_Cash.OnEvent_Upd(rec);
                }
                OnEvent_Upd(rec, flag);
            }

            /// <summary>
            /// Call this on writing Delete
            /// </summary>
            /// <param name="rec"></param>
            public void OnDel(MyRecB rec, DelFlag flag)
            {
                if (rec != null && rec.m_Tbl.m_IsCashed)
                {
                    m_Cash.OnEvent_Del(rec);
                }
                OnEvent_Del(rec, flag);
            }

            /// <summary>
            /// Call this on writing Insert
            /// </summary>
            /// <param name="rec"></param>
            public void OnIns(MyRecB rec, InsFlag flag)
            {
                if (rec != null && rec.m_Tbl.m_IsCashed)
                {
                    m_Cash.OnEvent_Ins(rec);
                }
                OnEvent_Ins(rec, flag);
            }
            #endregion

            private bool IsUpgradeRequired()
            {
                // job phase 0
                MyDbJob job1 = new MyDbJob(
                    delegate {
                        VistaDBConnection.ClearAllPools();
                        using (var ddaEngine = VistaDBEngine.Connections.OpenDDA())
                        {
                            using (var db = ddaEngine.OpenDatabase(m_FileName, VistaDBDatabaseOpenMode.SharedReadOnly, null))
                            {
                                return (!db.IsDatabaseCurrentFormatVersion);
                            }
                        }
                    }
                );
                ExecuteJob(job1);
                if (!job1.IsSuccess)
                    throw new Exception(job1.m_ErrMsg);

                return (Boolean)job1.m_result;
            }

            /// <summary>
            /// add column for database convertion
            /// </summary>
            /// <param name="db"></param>
            /// <param name="tbl_name"></param>
            /// <param name="col_name"></param>
            /// <param name="type"></param>
            private void _AddColumn(IVistaDBDatabase db, String tbl_name, String col_name, VistaDBType type)
            {
                using (IVistaDBTableSchema schema = db.TableSchema(tbl_name))
                {
                    schema.AddColumn(col_name, type);
                    db.AlterTable(tbl_name, schema);
                }
            }

            /// <summary>
            /// Append column with int value for each rows. Used for database stepup conversion only
            /// </summary>
            /// <param name="tbl"></param>
            /// <param name="col"></param>
            /// <param name="row_value"></param>
            public void DDA_AddColumn_int(string tbl, string col, Int32 row_value)
            {
                MyDbJob job1 = new MyDbJob(
                    delegate {
                        VistaDBConnection.ClearAllPools();
                        using (var ddaEngine = VistaDBEngine.Connections.OpenDDA())
                        {
                            using (var db = ddaEngine.OpenDatabase(m_FileName, VistaDBDatabaseOpenMode.ExclusiveReadWrite, null))
                            {
                                _AddColumn(db, tbl, col, VistaDBType.Int);
                                using (var tableSrc = db.OpenTable(tbl, true, false))
                                {
                                    tableSrc.First();
                                    while (!tableSrc.EndOfTable)
                                    {
                                        tableSrc.PutInt32(col, row_value);
                                        tableSrc.Post();
                                        tableSrc.Next();
                                    }
                                }
                            }
                        }
                        return null;
                    }
                );
                ExecuteJob(job1);
                if (!job1.IsSuccess)
                    throw new Exception(job1.m_ErrMsg);
            }

            public void AddTimestampColumn(TTblID tblID, params TFldID[] fldID)
            {
                MyList<MyFldB> fldList = GetFldList<MyFldB>(fldID);
                MyTblB tbl = GetTbl<MyTblB>(tblID);
                MyList<object[]> rowList = LoadList_Values(tblID);

                if (rowList == null || (rowList.Count > 0 && rowList[0].Length != (fldList.Count - 1)))
                    throw new Exception("AddTimestampColumn 1");

                DropTable(tbl);
                CreateTable(tbl, fldList);

                MyList<Tuple<MyFldB, Object>> pairLst = new MyList<Tuple<MyFldB, Object>>();

                // insert the saved rows into the recreated table
                foreach (object[] row in rowList)
                {
                    if (row.Length != (fldList.Count - 1))
                        throw new Exception("AddTimestampColumn 2");

                    for (int i = 0; i < fldList.Count; i++)
                    {
                        MyFldB fld = fldList[i];
                        if (fld.p_IsPrimaryKey == false
                            && fld.p_IsTimeStamp == false)
                        {
                            Object value = row[i];
                            if (value == null)
                                throw new Exception();

                            pairLst.Add(Tuple.Create<MyFldB, Object>(fld, value));
                        }
                    }

                    InsertValues(tbl, pairLst);
                    pairLst.Clear();
                }


            }

            /// <summary>
            /// compact the database file by physically removing records that have been marked for deletion.
            /// This is required after repeated delete, insert or update routines to free reusable disk space.
            /// </summary>
            private void Pack(out bool packed)
            {
                packed = true;
                MyDbJob job = new MyDbJob(
                    delegate {
                        VistaDBConnection.ClearAllPools();
                        VistaDBConnection.PackDatabase(m_FileName);
                        VistaDBConnection.ClearAllPools();
                        return null;
                    }
                );
                ExecuteJob(job);
                if (!job.IsSuccess)
                    throw new Exception(job.m_ErrMsg);
            }

            /// <summary>
            /// prototype to be implemented in derived class to check stamp and version or other things
            /// </summary>
            /// <param name="Arg"></param>
            /// <returns></returns>
            public virtual MyDbResult OpenStep_Existing(params object[] Arg)
            {
                return MyDbResult.OK;
            }

            /// <summary>
            /// prototype to be implemented in derived class to provide flags
            /// </summary>
            /// <returns></returns>
            public virtual DbFlag Flags { get { return DbFlag.None; } }

            /// <summary>
            /// prototype to be implemented in derived class to make geometric steps if existing version is lower than next or final version
            /// </summary>
            /// <param name="versOld"></param>
            /// <param name="versNew"></param>
            public virtual void StepupConversion(Version versOld, out Version versNew)
            {   // called by Open(): fill it with what is updated to the database to go up from old to new version
                throw (new NotSupportedException());
            }

            /// <summary>
            /// prototype to be implemented in derived class. returns true if vers matches one of the versions acceptable for database format 
            /// </summary>
            /// <param name="vers"></param>
            /// <returns></returns>
            public virtual bool CheckVers(Version vers)
            {
                return vers == Vers;
            }

            /// <summary>
            /// Pack-Counter-Field used to pack database regularly when accessed frequently. Prototype to be implemented in derived class
            /// </summary>
            public virtual TFldID FldID_OpenCnt
            {
                get
                {
                    throw new NotSupportedException();
                }
            }

            /// <summary>
            /// Only set in Opened state
            /// </summary>
            public MyRecB RecB_System { get; set; }

            /// <summary>
            /// set file, connection string, mode and cash before an mdb file is opened
            /// </summary>
            /// <param name="fileName"></param>
            /// <param name="vistaOpenMode"></param>
            private void OpenInit(String fileName, VistaDBDatabaseOpenMode vistaOpenMode)
            {
                CleaningUp();
                m_FileName = fileName;
                p_ConnectionStr = _GetConnectionStr(fileName, vistaOpenMode);
                m_Cash.Init();

                VistaDB.Provider.VistaDBConnection.ClearAllPools();
            }

            /// <summary>
            /// check if connection is possible
            /// </summary>
            /// <returns></returns>
            private bool CanOpen()
            {
                MyDbJob job = new MyDbJob(delegate
                {
                    try
                    {
                        using (var conn = new VistaDBConnection(p_ConnectionStr))
                        {
                            conn.Open();
                            return true;
                        }
                    }
                    catch
                    {
                        return false;
                    }
                });

                ExecuteJob(job);
                return (bool)job.m_result;
            }

            /// <summary>
            /// open database connection
            /// </summary>
            private void Open()
            {
                MyDbJob job = new MyDbJob(
                    delegate {
                        using (var conn = new VistaDBConnection(p_ConnectionStr))
                        {
                            conn.Open();
                        }
                        return null;
                    }
                );

                ExecuteJob(job);
                if (!job.IsSuccess)
                    throw new Exception(job.m_ErrMsg);
            }

            private bool IsFlagSet(DbOpenFlag flag, DbOpenFlag mask)
            {
                return ((flag & mask) == mask);
            }

            /// <summary>
            /// open database file and check stamp, version and create missing rows
            /// </summary>
            /// <param name="FileName"></param>
            /// <param name="Arg"></param>
            /// <param name="vistaOpenMode"></param>
            /// <param name="Progress"></param>
            /// <returns></returns>
            public MyDbResult _Open(string FileName, VistaDBDatabaseOpenMode vistaOpenMode, DbOpenMode mode, DbOpenFlag flag, ProgressCallback Progress, params object[] Arg)
            {
                MyDbResult Res = MyDbResult.Err;

                try
                {
                    if (Progress != null)
                        Progress(ProgressStatus.Opening);

                    switch (mode)
                    {
                        case DbOpenMode.Existing:
                            break;

                        case DbOpenMode.New:
                            OpenInit(FileName, vistaOpenMode);
                            Res = OpenStep_New(Arg);
                            if (Res.IsSuccess)
                            {
                                m_IsOpen = true;
                                Res = MyDbResult.OK;
                            }
                            return Res;

                        default:
                            Res = MyDbResult.Err;
                            return Res;
                    }

                    // job "Can Open?"
                    bool ReopenRequired = false;
                    bool FileUndefined = false;
                    if (vistaOpenMode == VistaDBDatabaseOpenMode.MultiProcessReadWrite)
                    { // to test if shared possible. if already open by another process, the CanOpen is false then
                        OpenInit(FileName, VistaDBDatabaseOpenMode.ExclusiveReadWrite); // some kind of - open exclusively
                        if (CanOpen())
                        {
                            ReopenRequired = true; // to reopen in the requested mode after the exclusive checks
                        }
                        else
                        {
                            FileUndefined = true;
                            OpenInit(FileName, vistaOpenMode);
                        }
                    }
                    else
                    {
                        OpenInit(FileName, vistaOpenMode);
                    }

                    bool packed = false;
                    // job 3
                    if (!FileUndefined && IsUpgradeRequired())
                    {
                        if (Progress != null)
                            Progress(ProgressStatus.Upgrading);

                        Pack(out packed);
                    }

                    // job 4
                    Object[] Value = ExecuteReader_Value(SqlFormat("SELECT TOP 1 {0}, {1} FROM {2}"
                        , FldID_Stamp
                        , FldID_Version
                        , TblID_System
                    )
                    );

                    if (Value == null || Value.Length != 2)
                    {
                        Res = MyDbResult.Err;
                        return Res;
                    }

                    // job 4.1
                    string stampStr = Value[0] as String;
                    if (stampStr == null || stampStr != Stamp)
                    {
                        Res = MyDbResult.Stamp;
                        return Res;
                    }

                    // job 4.2
                    string versStr = Value[1] as String;
                    Version vers1;
                    if (versStr == null || !Version.TryParse(versStr, out vers1))
                    {
                        Res = MyDbResult.Vers;
                        return Res;
                    }

                    // job 5
                    // Perform geometric steps per version
                    using (var LstUpd = new MyList<Tuple<MyFldB, Object>>())
                    {
                        Version vers2;
                        if (ConversionRequired(vers1))
                        {
                            if (VistaOpenMode_ReadOnly || FileUndefined)
                            {
                                Res = MyDbResult.Err;
                                return Res;
                            }

                            // Database version upgrade
                            StepupConversion(vers1, out vers2);
                            LstUpd.Add(Tuple.Create<MyFldB, Object>(GetFld(FldID_Version), vers2.ToString()));
                        }
                        else
                        {
                            vers2 = vers1;
                        }

                        //
                        // check version
                        //
                        if (!CheckVers(vers2))
                        {
                            Res = MyDbResult.Vers;
                            return Res;
                        }

                        // job 6

                        MyTblB Tbl = GetTbl<MyTblB>(TblID_System);
                        RecB_System = LoadRec_Top(Tbl);

                        if (RecB_System == null)
                        {
                            Res = MyDbResult.Err;
                            return Res;
                        }


                        if (!packed && VistaOpenMode_ReadOnly == false && !FileUndefined)
                        {
                            //
                            // Job 7: Check if Database has to be compacted (Pack)
                            //
                            if (IsFlagSet(flag, DbOpenFlag.ForcePack))
                            {
                                if (Progress != null)
                                    Progress(ProgressStatus.Packing);

                                Pack(out packed);
                            }

                            if ((Flags & DbFlag.HasFld_OpenCnt) == DbFlag.HasFld_OpenCnt)
                            {
                                //
                                // Job 8: Increment Compactor-Trigger
                                //
                                MyFldB fld = GetFld(FldID_OpenCnt);
                                int openCnt = RecB_System.GetValue<int>(fld);
                                bool counterTrigger = (openCnt % 300) == 0;
                                if (!packed & counterTrigger)
                                {
                                    if (Progress != null)
                                        Progress(ProgressStatus.Packing);
                                    Pack(out packed);
                                }

                                LstUpd.Add(Tuple.Create<MyFldB, Object>(fld, openCnt + 1));
                            }
                        }

                        // job 9
                        if (LstUpd.Count > 0)
                        {
                            LstUpd.ForEach(
                                (x) =>
                                {
                                    RecB_System.SetValue(x.Item1, x.Item2);
                                }
                            );

                            RecB_System.UpdateRec(LstUpd.Select(x => x.Item1));
                        }
                    }

                    // job Reopen?
                    if (ReopenRequired)
                    {
                        OpenInit(FileName, vistaOpenMode);
                        Open();
                    }

                    // job 11
                    Res = OpenStep_Existing(Arg);
                    if (Res.IsSuccess)
                    {
                        m_IsOpen = true;
                        Res = MyDbResult.OK;
                    }
                    return Res;

                }
                catch (Exception ex)
                {
                    Res = new MyDbResult(DbResult.Err, ex);
                }
                finally
                {
                    if (!Res.IsSuccess)
                    {
                        Close();
                    }
                }

                return Res;
            }

            /// <summary>
            /// clean up for soft exit (when database file remains accessible for derived singleton classes) prototype for derived class
            /// </summary>
            public virtual void CleaningUp()
            {

            }

            /// <summary>
            /// close database connection
            /// </summary>
            public void Close()
            {
                /* Check if it was open before close */
                if (m_IsOpen)
                {
                    CloseStep_Pre();
                    m_IsOpen = false;
                }
                CleaningUp();

                m_FileName = p_ConnectionStr = string.Empty;
                VistaDB.Provider.VistaDBConnection.ClearAllPools();

                // clear object hash
                m_Cash.Clear();
            }

            /// <summary>
            /// close code for derived class bevore database closes prototype
            /// </summary>
            public virtual void CloseStep_Pre()
            {
            }

            /// <summary>
            /// Assembles a valid connection string out of the database parameter
            /// </summary>
            /// <param name="FileName"></param>
            /// <param name="OpenMode"></param>
            /// <returns></returns>
            private string _GetConnectionStr(string FileName, VistaDBDatabaseOpenMode OpenMode)
            {
                var vistaBuilder = new VistaDBConnectionStringBuilder { OpenMode = OpenMode, DataSource = FileName, Pooling = true, MinPoolSize = 5, MaxPoolSize = 100 };

                return vistaBuilder.ConnectionString;
            }

            #endregion


            #region my function to modify

            /// <summary>
            /// Insert or Update list of data-containers to database
            /// </summary>
            /// <param name="dict"></param>
            private void InsertOrUpdateRec(MyDictionary<MyTblB, (MyList<(MyRecB, InsFlag)>, MyList<(MyRecB, UpdFlag)>)> dict)
            {
                // Return if there is nothing to do
                if (dict == null || dict.Count == 0)
                    return;

                MyDbJob job = new MyDbJob(
                    delegate
                    {
                        VistaDBConnection.ClearAllPools();
                        using (var ddaEngine = VistaDBEngine.Connections.OpenDDA())
                        {
                            using (var db = ddaEngine.OpenDatabase(m_FileName, VistaDBDatabaseOpenMode.ExclusiveReadWrite, null))
                            {
                                foreach (var tup1 in dict)
                                {
                                    MyTblB tbl = tup1.Key;
                                    var fldList = tbl.p_FldList_InDb.Where(x => (!x.p_IsPrimaryKey) && (!x.p_IsTimeStamp)); // "AutoID" and "TimeStap" are not written to table, but taken back when done
                                    MyFldB idFld = tbl.p_PrimaryKey;
                                    MyFldB tsFld = tbl.p_TimeStamp;
                                    using (var tableSrc = db.OpenTable(tup1.Key.p_DbName_Write, true, false))
                                    {
                                        // ==  "Upd":
                                        var Update_List = tup1.Value.Item2;
                                        var Insert_List = tup1.Value.Item1;
                                        if (Update_List.Count > 0)
                                        {
                                            // create dictionary for fast primary id finding
                                            var dictTable = new MyDictionary<Object, IVistaDBRow>(); // dictionary of indexes

                                            // go through table and find primary ids
                                            tableSrc.First();
                                            while (!tableSrc.EndOfTable)
                                            {
                                                object primaryId = tableSrc.CurrentRow[idFld.p_OrdinalNumber].Value;
                                                IVistaDBRow currentKey = tableSrc.CurrentKey;

                                                dictTable.TryAdd(primaryId, currentKey);
                                                tableSrc.Next();
                                            }

                                            // go through MyRecB and update the corresponding rows in tables
                                            foreach ((MyRecB, UpdFlag) tup in Update_List)
                                            {
                                                var rec = tup.Item1;
                                                var flag = tup.Item2;

                                                var primaryId = rec.GetValue<object>(idFld);
                                                var noTimeStamp = MyDbB.IsUpdFlagSet(flag, UpdFlag.No_SetAutoDateTime);

                                                if (dictTable.TryGetValue(primaryId, out var currentKey))
                                                {
                                                    tableSrc.CurrentKey = currentKey;
                                                    var row = tableSrc.CurrentRow;

                                                    // foreach field write data into table
                                                    foreach (var fld in fldList)
                                                    {
                                                        if ((!noTimeStamp) && fld.p_TypeClass == FldTypeClass.DateTime_Auto)
                                                        {
                                                            tup.Item1.SetValue<DateTime>(fld, DateTime.Now);
                                                        }

                                                        var value = tup.Item1.GetSqlValue(fld);
                                                        if (value == DBNull.Value)
                                                            value = null;

                                                        row[fld.p_OrdinalNumber].Value = value;
                                                    }
                                                    tableSrc.CurrentRow = row;

                                                    tableSrc.Post();
                                                }

                                                // get TimeStamp
                                                if (tsFld != null)
                                                {
                                                    var timestamp = tableSrc.CurrentRow[tsFld.p_OrdinalNumber].Value;
                                                    tup.Item1.SetValue(tsFld, timestamp);
                                                }

                                                tup.Item1.m_Rec_Sort = null;
                                            }
                                        }

                                        // ==  "Ins":
                                        if (Insert_List.Count > 0)
                                        {
                                            // go through MyRecB and insert data into database
                                            foreach ((MyRecB, InsFlag) tup in Insert_List)
                                            {
                                                var rec = tup.Item1;

                                                tableSrc.Insert();
                                                var row = tableSrc.CurrentRow;

                                                // foreach field write data into table
                                                foreach (var fld in fldList)
                                                {
                                                    if (fld.p_TypeClass == FldTypeClass.DateTime_Auto)
                                                    {
                                                        rec.SetValue<DateTime>(fld, DateTime.Now);
                                                    }

                                                    Object value = rec.GetSqlValue(fld);

                                                    if (value == DBNull.Value)
                                                        value = null;

                                                    row[fld.p_OrdinalNumber].Value = value;
                                                }

                                                tableSrc.CurrentRow = row;
                                                tableSrc.Post();

                                                // get AutoID
                                                if (idFld != null)
                                                {
                                                    rec.SetValue<Object>(rec.m_Tbl.p_PrimaryKey, tableSrc.CurrentRow[idFld.p_OrdinalNumber].Value);
                                                }

                                                // get TimeStamp
                                                if (tsFld != null)
                                                {
                                                    rec.SetValue<Object>(rec.m_Tbl.p_TimeStamp, tableSrc.CurrentRow[tsFld.p_OrdinalNumber].Value);
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                        }

                        return null;
                    }
                );

                ExecuteJob(job);
                if (!job.IsSuccess)
                    throw new Exception(job.m_ErrMsg);
            }

            /// <summary>
            /// Excecute command block: update / insert
            /// </summary>
            /// <param name="dict"></param>
            public void ExecuteBlock(MyDictionary<MyTblB, (MyList<(MyRecB, InsFlag)>, MyList<(MyRecB, UpdFlag)>)> dict )
            {
                if (dict.Count == 0)
                    return;

                // pre-processing of Data-Containers - must be done before because of foreign-key-updating
                foreach ((var inputLst, var updateLst) in dict.Values)
                {
                    foreach (var tup in inputLst)
                    {
                        tup.Item1.InsertRecPre(tup.Item2);
                    }

                    foreach (var tup in updateLst)
                    {
                        tup.Item1.UpdateRecPre(tup.Item2);
                    }
                }

                // insert data into database
                InsertOrUpdateRec(dict);

                foreach (var tup2 in dict.Values)
                {
                    // events and post-processing of Data-Containers - must be done after because of foreign-event-function-calling
                    foreach (var tup in tup2.Item1)
                    {
                        if (!MyDbB.IsInsFlagSet(tup.Item2, InsFlag.No_Event))
                        {
                            OnIns(tup.Item1, tup.Item2);
                        }

                        tup.Item1.InsertRecPost(tup.Item2);
                    }

                    foreach (var tup in tup2.Item2)
                    {
                        if (!MyDbB.IsUpdFlagSet(tup.Item2, UpdFlag.No_Event))
                        {
                            OnUpd(tup.Item1, tup.Item2);
                        }

                        tup.Item1.UpdateRecPost(tup.Item2);
                    }
                }

                dict.Clear();
            }


            #endregion
        }

        public delegate Object JobFunction();

        /// <summary>
        /// 
        /// </summary>
        public class MyDbJobQueue
        {
            public MyDbJobQueue()
            {
                // Start the task running the synchronous lambda that calls blockingCollection.GetConsumingEnumerable().
                m_task = Task.Factory.StartNew(JobWorker, TaskCreationOptions.LongRunning);
            }

            public bool IsEqual()
            {
                return (m_task.Id == Thread.CurrentThread.ManagedThreadId);
            }

            private void JobWorker()
            {
                foreach (var job in queueJobs.GetConsumingEnumerable())
                {
                    try
                    {
                        job.m_result = job.m_jobFunction();
                    }
                    catch (Exception ex)
                    {
                        job.m_ErrMsg = ex.Message;
                        MyEnvironment.ShowDebugMsgBox(ex.Message);
                    }
                    finally
                    {
                        job.m_eventJobDone.Set();
                    }
                }
            }

            /// <summary>
            /// Background Task that works off the database jobs
            /// </summary>
            private Task m_task;

            /// <summary>
            /// The blocking collection is used to collect database-operations that are worked off by the background task.
            /// Jobs that are put in the queue have functions with a result return of type Object.
            /// Functions are evaluated in call by call order and the result is forwarded to caller.
            /// </summary>
            BlockingCollection<MyDbJob> queueJobs = new BlockingCollection<MyDbJob>();

            public void ExecuteJob(MyDbJob job)
            {
                queueJobs.Add(job);
                job.m_eventJobDone.WaitOne();
            }
        }

        public class MyTblB
        {
            /// <summary>
            /// The functions of this delegate are created during Registration of Table. Lambda-Expression is used. 
            /// </summary>
            public Func<MyDbB, Object[], MyRecB> CreateInstance;

            /// <summary>
            /// Function returns row master table. This is important to for products in which the Flag "View" is set('DefaultTbl')
            /// </summary>
            private MyTblB m_Tbl = null;

            /// <summary>
            /// foreign key fields of this table grouped by the referenced table
            /// </summary>
            public MyDictionary<MyTblB, MyList<MyFldB>> m_FldDict_ForeignKey;

            /// <summary>
            /// true if rows of this table are kept in the cash
            /// </summary>
            public bool m_IsCashed;

            /// <summary>
            /// referenced tables whose rows are loaded into the cash
            /// </summary>
            public MyHashSet<MyTblB> m_Hash_ForeignTbl_Cash;

            /// <summary>
            /// Enumerator of Table. Has to be set from derived class 
            /// </summary>
            public TTblID p_TblID { get; set; }

            /// <summary>
            /// Enumerator of master table - necessary with flag HasView. Has to be set from derived class 
            /// </summary>
            public TTblID p_TblID_Write { get; set; }

            /// <summary>
            /// Returns this table object
            /// </summary>
            public MyTblB p_Tbl
            {
                get
                {
                    return m_Tbl;
                }
            }
   
            /// <summary>
            /// Returns a table object of write-access which is not at the same time a read-db-access, when 'HasView' ist set
            /// </summary>
            public MyTblB p_Tbl_Write
            {
                get
                {
                    return m_Class.m_Dict_TblID2Tbl[p_TblID_Write];
                }
            }

            /// <summary>
            /// This is (1) the table of access that is used to insert data or (2) the table/View for reading. It's set during registration and table names are prefixed: 'Tbl' for Table, Prefix_View fro View.
            /// </summary>
            public String p_DbName_Read { get; set; }
            
            /// <summary>
            /// This is (1) the table of access that is used to update data - table or view/table combination (then same as master). It's set during registration and table names are prefixed: 'Tbl' for Table, Prefix_View fro View.
            /// </summary>
            public String p_DbName_Write { get; set; }

            /// <summary>
            /// Proptotype of Derived-Class
            /// </summary>
            public virtual void Init()
            {
            }

            /// <summary>
            /// Type of row container for data of this table, has to be set from derived class
            /// </summary>
            public Type p_RecType { get; set; }

            /// <summary>
            /// Mandatory field of table
            /// </summary>
            public MyFldB p_PrimaryKey { get; set; }

            /// <summary>
            /// Mandatory field of table
            /// </summary>
            public MyFldB p_TimeStamp { get; set; }

            /// <summary>
            /// mandatory for container fields only
            /// </summary>
            public MyFldB p_Fld_Cont_Master { get; set; }

            /// <summary>
            /// Fields dictionary that is used to find fields in a fast manner
            /// </summary>
            public MyDictionary<TFldID, MyFldB> p_FldDict { get; set; }

            /// <summary>
            /// Fields array that is used to iterate over all fields
            /// </summary>
            public MyList<MyFldB> p_FldList { get; set; }

            /// <summary>
            /// Fields array of fields that are required in database 
            /// </summary>
            public MyList<MyFldB> p_FldList_InDb { get; set; }

            /// <summary>
            /// Fields array of fields that are members of transaction container fields
            /// </summary>
            public MyDictionary<int, MyFldB> p_FldDict_ContMemb { get; set; }

            /// <summary>
            /// property of flag
            /// </summary>
            public bool p_IsInDb
            {
                get
                {
                    return _IsFlagSet(TblFlag.IsInDb);
                }
            }

            /// <summary>
            /// property of flag
            /// </summary>
            public bool p_HasView
            {
                get
                {
                    return _IsFlagSet(TblFlag.HasView);
                }
            }

            /// <summary>
            /// property of flag
            /// </summary>
            public bool p_IsRecCache_Master
            {
                get
                {
                    return _IsFlagSet(TblFlag.IsRecCache_Master);
                }
            }

            /// <summary>
            /// property of flag
            /// </summary>
            public bool p_IsMain
            {
                get
                {
                    return _IsFlagSet(TblFlag.IsMain);
                }
            }

            /// <summary>
            /// property of flag
            /// </summary>
            public bool p_NoReload_OnUpdate
            {
                get
                {
                    return _IsFlagSet(TblFlag.NoReload_OnUpdate);
                }
            }
            
            /// <summary>
            /// Table properties. A combination of Flags. Has to be set from derived class
            /// </summary>
            public TblFlag p_TblFlags { get; set; }

            /// <summary>
            /// Query flag of table properties 
            /// </summary>
            /// <param name="Flag"></param>
            /// <returns></returns>
            private bool _IsFlagSet(TblFlag Flag)
            {
                return (p_TblFlags & Flag) == Flag;
            }

            public const string Prefix_Tbl = "Tbl"; // this prefix will be used if table is queried or written: Example: SELECT * FROM TblChangePage
            public const string Prefix_View = "View"; // this prefix will be used for views that are read instead of the table when HasView is set

            static public string MakeTblName(TTblID TblID)
            {
                return Prefix_Tbl + TblID.ToString();
            }

            static public string MakeViewName(TTblID TblID)
            {
                return Prefix_View + TblID.ToString();
            }


            /// <summary>
            /// Constructor with all table properties
            /// </summary>
            /// <param name="TblID"></param>
            /// <param name="TblID_Write"></param>
            /// <param name="RecType"></param>
            /// <param name="Flags"></param>
            /// <param name="FldList"></param>
            public MyTblB(TTblID TblID, TTblID TblID_Write, Type RecType, TblFlag Flags, MyList<MyFldB> FldList)
            {
                p_TblFlags = Flags;
                p_TblID = TblID;
                p_TblID_Write = TblID_Write;

                p_DbName_Write = MakeTblName(TblID_Write);
                p_DbName_Read = p_HasView ? MakeViewName(TblID) : p_DbName_Write;

                m_Tbl = this;
                p_RecType = RecType;
                p_FldList = FldList;
                p_FldDict = new MyDictionary<TFldID, MyFldB>();
                p_FldList_InDb = new MyList<MyFldB>();
                p_FldDict_ContMemb = new MyDictionary<int, MyFldB>();
                m_FldDict_ForeignKey = new MyDictionary<MyTblB, MyList<MyFldB>>();
                m_Hash_ForeignTbl_Cash = new MyHashSet<MyTblB>();

                p_PrimaryKey = null;
                p_TimeStamp = null;
                p_Fld_Cont_Master = null;

                foreach (MyFldB fld in FldList)
                {
                    fld.p_Tbl = this;
                    if (fld.p_IsInDb)
                    {
                        fld.p_OrdinalNumber = p_FldList_InDb.Count;
                        p_FldList_InDb.Add(fld);
                    }

                    if (fld.p_IsCont_Master)
                        p_Fld_Cont_Master = fld;

                    if (fld.p_IsCont_Member)
                    {
                        fld.p_QryFld = p_Fld_Cont_Master;
                        fld.p_OrdinalNumber = this.p_FldDict_ContMemb.Count;
                        this.p_FldDict_ContMemb.Add((int)(Object)fld.p_FldID, fld);
                    }

                    p_FldDict.Add(fld.p_FldID, fld);
                    if (fld.p_IsPrimaryKey)
                        p_PrimaryKey = fld;

                    if (fld.p_IsTimeStamp)
                        p_TimeStamp = fld;
                }

                Init(); // Prototype may be implemented in derived class
            }

            /// <summary>
            /// create "create-table-command""
            /// </summary>
            /// <param name="flds"></param>
            /// <returns></returns>
            public string GetCommand_CreateTable(IEnumerable<MyFldB> flds)
            {
                StringBuilder SbSqlCol = new StringBuilder();
                foreach (MyFldB mf in flds)
                {
                    if (SbSqlCol.Length > 0)
                        SbSqlCol.Append(", ");

                    SbSqlCol.AppendFormat("{0} {1}", mf.p_ColName, mf.p_DbTypeAndDimension);

                    if (mf.p_IsPrimaryKey)
                    {
                        if (mf.p_SqlDbType != SqlDbType.Int)
                            throw (new Exception("primary key data type"));

                        SbSqlCol.Append(" NOT NULL IDENTITY(1,1) PRIMARY KEY");
                    }
                }

                return MyDbB.SqlFormat("CREATE TABLE {0} ({1})", this, SbSqlCol.ToString());
            }

            /// <summary>
            /// create fk references
            /// </summary>
            /// <param name="flds"></param>
            /// <returns></returns>
            public string GetCommand_CreateReferences(IEnumerable<MyFldB> flds)
            {
                StringBuilder SbSqlCol = new StringBuilder();
                foreach (MyFldB fld in flds)
                {
                    if (fld.p_IsForeignKey)
                    {
                        if (SbSqlCol.Length > 0)
                            SbSqlCol.Append("; ");

                        SbSqlCol.Append(MyDbB.SqlFormat("ALTER TABLE {0} ADD FOREIGN KEY ({1}) REFERENCES {2}({3})", this, fld, fld.p_ForeignTbl, fld.p_ForeignTbl.p_PrimaryKey));
                        if (fld.p_OnDeleteCascade)
                        {
                            SbSqlCol.Append(" ON DELETE CASCADE");
                        }
                        else if (fld.p_OnDeleteSetNull)
                        {
                            SbSqlCol.Append(" ON DELETE SET NULL");
                        }
                    }
                    else
                    {
                        MyEnvironment.ShowDebugMsgBox();
                    }
                }

                return SbSqlCol.ToString();
            }

            /// <summary>
            /// add column
            /// </summary>
            /// <param name="flds"></param>
            /// <returns></returns>
            public string GetCommand_AddColumn(IEnumerable<MyFldB> flds)
            {
                StringBuilder SbSql = new StringBuilder();
                foreach (MyFldB fld in flds)
                {
                    if (SbSql.Length > 0)
                        SbSql.Append(", ");

                    SbSql.AppendFormat("{0} {1}", fld.p_ColName, fld.p_DbTypeAndDimension);
                }

                return MyDbB.SqlFormat("ALTER TABLE {0} ADD {1}", this, SbSql);
            }

            /// <summary>
            /// Get mapped field of table
            /// </summary>
            /// <param name="FldID"></param>
            /// <returns></returns>
            public MyFldB GetFld(TFldID FldID)
            {
                return p_FldDict[FldID];
            }

            /// <summary>
            /// Referenced field of the passed table object matching this table
            /// </summary>
            /// <param name="ForeignTbl"></param>
            /// <returns></returns>
            public MyFldB GetForeignFld(MyTblB ForeignTbl)
            {
                if (m_FldDict_ForeignKey.TryGetValue(ForeignTbl, out var list))
                {
                    if (list.Count == 1)
                    {
                        return list[0];
                    }
                }
                MyEnvironment.ShowDebugMsgBox();
                return null;
            }


            /// <summary>
            /// List of referenced fields of the passed table object matching this table
            /// </summary>
            /// <param name="ForeignTbl"></param>
            /// <returns></returns>
            public MyList<MyFldB> GetForeignFld_List(MyTblB ForeignTbl)
            {
                if (m_FldDict_ForeignKey.TryGetValue(ForeignTbl.p_Tbl_Write, out var list))
                {
                    return list;
                }

                return new MyList<MyFldB>();
            }

            static public T InvokeMethode<T>(Type t, MethodBase mb, params object[] Params)
            {
                if (mb != null && ((mb.GetParameters()) is ParameterInfo[] plist))
                {
                    Type[] Types = (plist.Length == 0) ? Type.EmptyTypes : plist.Select(pi => pi.ParameterType).ToArray();
                    MethodInfo Minfo = t.GetMethod(mb.Name, BindingFlags.FlattenHierarchy | BindingFlags.Public | BindingFlags.Static, null, Types, null); // Full parameter list must be specified to get the matching static method
                    if (Minfo != null)
                    {
                        return (T)Minfo.Invoke(null, Params);
                    }
                }

                return default(T);
            }
        }

        public class MyFldB
        {
            public MyTblB p_Tbl { get; set; }

            public MyFldB p_QryFld { get; set; }

            public MyFldB p_MappedFld { get; set; }

            /// <summary>
            /// Fields of sort field type (Left-Joined Sql Table)
            /// </summary>
            public MyFldB p_Fld_SideA { get; set; }

            /// <summary>
            /// Fields of sort field type (Left-Joined Sql Table)
            /// </summary>
            public MyFldB p_Fld_SideB { get; set; }

            /// <summary>
            /// Mapping from virtual fields to real db fields
            /// </summary>
            public virtual void GetSortFldAB(out MyFldB FldA, out MyFldB FldB)
            {
                FldA = this;
                FldB = null;
            }

            public TTblID p_TblID 
            { 
                get { 
                    return p_Tbl.p_TblID; 
                } 
            }

            public TFldID p_FldID { get; set; }

            public String p_ColName { get; set; }

            public MyTblB p_ForeignTbl {get; set; }

            public int p_ColDimension { get; set; }

            public int p_OrdinalNumber { get; set; }

            /// <summary>
            /// property of flag
            /// </summary>
            public bool p_IsPrimaryKey
            {
                get
                {
                    return _IsFlagSet(FldFlag.IsPrimaryKey);
                }
            }

            /// <summary>
            /// property of flag
            /// </summary>
            public bool p_IsTimeStamp
            {
                get
                {
                    return _IsFlagSet(FldFlag.IsTimeStamp);
                }
            }

            /// <summary>
            /// property of flag
            /// </summary>
            public bool p_IsNote
            {
                get
                {
                    return _IsFlagSet(FldFlag.IsNote);
                }
            }

            /// <summary>
            /// property of flag
            /// </summary>
            /// <returns></returns>
            public bool p_IsPrimaryKey_Int
            {
                get
                {
                    return _IsFlagSet(FldFlag.IsPrimaryKey) && p_SqlDbType == SqlDbType.Int;
                }
            }

            /// <summary>
            /// property of flag
            /// </summary>
            /// <returns></returns>
            public bool p_IsForeignKey
            {
                get
                {
                    return _IsFlagSet(FldFlag.IsForeignKey);
                }
            }

            public bool p_IsForeignKey_Int
            {
                get
                {
                    return _IsFlagSet(FldFlag.IsForeignKey) && p_SqlDbType == SqlDbType.Int;
                }
            }

            public bool p_OnDeleteCascade
            {
                get
                {
                    return _IsFlagSet(FldFlag.OnDeleteCascade);
                }
            }

            public bool p_OnDeleteSetNull
            {
                get
                {
                    return _IsFlagSet(FldFlag.OnDeleteSetNull);
                }
            }

            public bool p_IsInDb
            {
                get
                {
                    return _IsFlagSet(FldFlag.IsInDb);
                }
            }

            /// <summary>
            /// property of flag
            /// </summary>
            /// <returns></returns>
            public bool p_IsCont_Master
            {
                get
                {
                    return _IsFlagSet(FldFlag.IsCont_Master);
                }
            }

            /// <summary>
            /// property of flag
            /// </summary>
            /// <returns></returns>
            public bool p_IsCont_Member
            {
                get
                {
                    return _IsFlagSet(FldFlag.IsCont_Member);
                }
            }

            /// <summary>
            /// property of flag
            /// </summary>
            /// <returns></returns>
            public bool p_IsVirtual
            {
                get
                {
                    return _IsFlagSet(FldFlag.IsVirtual);
                }
            }

            /// <summary>
            /// property of flag
            /// </summary>
            /// <returns></returns>
            public bool p_IsUnique
            {
                get
                {
                    return _IsFlagSet(FldFlag.IsUnique);
                }
            }

            /// <summary>
            /// property of flag
            /// </summary>
            /// <returns></returns>
            public bool p_ForceContMemb
            {
                get
                {
                    return _IsFlagSet(FldFlag.ForceContMemb);
                }
            }

            public SqlDbType p_SqlDbType { get; set; }

            public FldTypeClass p_TypeClass { get; set; }

            /// <summary>
            /// Field properties: A combination of Flags
            /// </summary>
            public FldFlag p_FldFlags { get; set; }

            /// <summary>
            /// Type has most to do with read back of retrieved data of table container
            /// </summary>
            public Type p_Type { get; set; }

            public Object p_DefaultValue { get; set; }

            public override string ToString()
            {
                return p_FldID.ToString();
            }

            /// <summary>
            /// 
            /// </summary>
            /// <param name="Flag"></param>
            /// <returns></returns>
            private bool _IsFlagSet(FldFlag Flag)
            {
                return (p_FldFlags & Flag) == Flag;
            }

            public MyFldB(TFldID FldID, FldFlag FldFlags, FldTypeClass FldType, int ColDimension, Type Type, Object DefaultValue)
            {
                p_FldID = FldID;
                p_OrdinalNumber = -1;

                p_FldFlags = FldFlags;
                p_ColDimension = ColDimension;
                p_TypeClass = FldType;
                p_Type = Type;

                p_ColName = p_FldID.ToString();


                p_QryFld = this;
                p_MappedFld = this;
                p_ForeignTbl = null;
                p_DefaultValue = DefaultValue;

                if ((p_TypeClass == FldTypeClass.String_FixLen || p_TypeClass == FldTypeClass.String_FixLen_Crypted) && p_ColDimension < 2)
                    throw (new Exception());

                switch (FldType)
                {
                    case FldTypeClass.Bool:
                        p_SqlDbType = SqlDbType.Bit;
                        break;
                    case FldTypeClass.Int:
                    case FldTypeClass.Int_PrimaryKey:
                    case FldTypeClass.Int_ForeignKey:
                    case FldTypeClass.Int_Enum:
                        p_SqlDbType = SqlDbType.Int;
                        break;
                    case FldTypeClass.Guid:
                        p_SqlDbType = SqlDbType.UniqueIdentifier;
                        break;
                    case FldTypeClass.Version:
                        p_SqlDbType = SqlDbType.NVarChar;
                        p_ColDimension = 10;
                        break;
                    case FldTypeClass.String_FixLen:
                    case FldTypeClass.String_FixLen_Crypted:
                        p_SqlDbType = SqlDbType.NVarChar;
                        p_ColDimension = ColDimension;
                        break;
                    case FldTypeClass.String_VarLen:
                    case FldTypeClass.Container:
                        p_SqlDbType = SqlDbType.NText;
                        break;
                    case FldTypeClass.DateTime:
                    case FldTypeClass.DateTime_EmptyAllowed:
                    case FldTypeClass.DateTime_Auto:
                        p_SqlDbType = SqlDbType.DateTime;
                        break;
                    case FldTypeClass.Container_Compressed:
                    case FldTypeClass.Image:
                    case FldTypeClass.ByteArray:
                        p_SqlDbType = SqlDbType.Image;
                        break;
                    case FldTypeClass.Float:
                        p_SqlDbType = SqlDbType.Real;
                        break;
                    case FldTypeClass.Double:
                        p_SqlDbType = SqlDbType.Float;
                        break;
                    case FldTypeClass.Undefined:
                    case FldTypeClass.SubContainer:
                        p_SqlDbType = SqlDbType.Int;
                        break;
                    case FldTypeClass.Timestamp:
                        p_SqlDbType = SqlDbType.Timestamp;
                        break;
                    default:
                        throw (new Exception());
                }
            }

            public MyFldB(TFldID FldID, FldFlag FldFlags, FldTypeClass FldType, int ColDimension) : this(FldID, FldFlags, FldType, ColDimension, null, null)
            { }

            public MyFldB(TFldID FldID, FldFlag FldFlags, FldTypeClass FldType) : this(FldID, FldFlags, FldType, 0, null, null)
            { }

            /// <summary>
            /// prototype to set members p_ForeignTbl 
            /// </summary>
            public virtual bool SetForeignKeyInfo()
            {
                if (p_IsForeignKey)
                {
                    MessageBox.Show(string.Format("SetForeignKeyInfo(): {0} not implemented", ToString()));
                    return false;
                }
                else
                {
                    return true;
                }
            }

            /// <summary>
            /// Converts a value of another type into the type of this field
            /// </summary>
            /// <param name="In"></param>
            /// <param name="Out"></param>
            /// <returns></returns>
            public virtual ValidateResult TryConvert(Object In, out Object Out)
            {
                // To overridden if valid Value is convertable from other type
                Out = null;
                if (In == null)
                    return ValidateResult.Err_Null;

                Type T1 = In.GetType();

                switch (p_TypeClass)
                {
                    case FldTypeClass.Image:
                        if (T1 != typeof(Image) && T1.IsSubclassOf(typeof(Image)) == false)
                            return ValidateResult.Err_Type;

                        Out = In;
                        break;

                    case FldTypeClass.String_FixLen:
                    case FldTypeClass.String_VarLen:
                        if (T1 != typeof(String) && T1.IsSubclassOf(typeof(String)) == false)
                            return ValidateResult.Err_Type;

                        string str = (string)In;
                        if (p_TypeClass == FldTypeClass.String_FixLen && str.Length >= p_ColDimension)
                            return ValidateResult.Err_StrLen;

                        Out = str;
                        break;

                    case FldTypeClass.DateTime:
                    case FldTypeClass.DateTime_EmptyAllowed:
                    case FldTypeClass.DateTime_Auto:
                        if (T1 == typeof(DateTime))
                        {
                            Out = In;
                        }
                        else if (T1 == typeof(String))
                        {
                            DateTime dt;
                            string SVal = (string)In;
                            if (string.IsNullOrWhiteSpace(SVal))
                            {
                                if (p_TypeClass == FldTypeClass.DateTime_EmptyAllowed)
                                    Out = (Object)DateTime.MaxValue;
                                else
                                    return ValidateResult.Err_Type;
                            }
                            else if (DateTime.TryParse(SVal, out dt))
                                Out = (Object)dt;
                            else
                                return ValidateResult.Err_Type;
                        }
                        else
                            return ValidateResult.Err_Type;
                        
                        break;

                    case FldTypeClass.Int:
                        if (T1 == typeof(Int32))
                        {
                          Out = In;
                        }
                        else if (T1 == typeof(String))
                        {
                            int i;
                            string SVal = (string)In;
                            if (int.TryParse(SVal, out i))
                                Out = (Object)i;
                            else
                                return ValidateResult.Err_Type;
                        }
                        else
                            return ValidateResult.Err_Type;


                        break;

                    case FldTypeClass.Int_Enum:
                        if (T1 == p_Type)
                        {
                            Out = In;
                        }
                        else if (T1 == typeof(String))
                        {
                            string SVal = (string)In;
                            if (p_Type.IsEnum && p_Type.IsEnumDefined(In))
                                Out = Enum.Parse(p_Type, SVal);
                            else
                                return ValidateResult.Err_Type;
                        }
                        else if (T1 == typeof(Int32))
                        {
                            int val = (Int32)In;
                            if (p_Type.IsEnum && p_Type.IsEnumDefined(In))
                                Out = Enum.ToObject(p_Type, val);
                            else
                                return ValidateResult.Err_Type;
                        }
                        else
                            return ValidateResult.Err_Type;

                        break;

                    case FldTypeClass.Guid:
                        if (T1 == typeof(Guid))
                        {
                            Out = In;
                        }
                        else if (T1 == typeof(String))
                        {
                            Guid guid;
                            string SVal = (string)In;
                            if (Guid.TryParse(SVal, out guid))
                                Out = (Object)guid;
                            else
                                return ValidateResult.Err_Type;
                        }
                        else
                            return ValidateResult.Err_Type;
                        break;

                    case FldTypeClass.Float:
                        if (T1 == typeof(Single))
                        {
                            Out = In;
                        }
                        else if (T1 == typeof(String))
                        {
                            Single f;
                            string SVal = (string)In;
                            if (float.TryParse(SVal, out f))
                                Out = (Object)f;
                            else
                                return ValidateResult.Err_Type;
                        }
                        else
                            return ValidateResult.Err_Type;


                        break;

                    case FldTypeClass.Double:
                        if (T1 == typeof(Double))
                        {
                            Out = In;
                        }
                        else if (T1 == typeof(String))
                        {
                            double db;
                            string SVal = (string)In;
                            if (double.TryParse(SVal, out db))
                                Out = (Object)db;
                            else
                                return ValidateResult.Err_Type;
                        }
                        else
                            return ValidateResult.Err_Type;


                        break;

                    default:
                        return ValidateResult.Err;
                }

                return ValidateResult.OK;
            }

            /// <summary>
            /// Converts a string into the type of this field
            /// </summary>
            /// <param name="s"></param>
            /// <param name="Value"></param>
            /// <returns></returns>
            public virtual bool TryConvertFromString(string s, out object Value)
            {
                Value = null;
                if (s == null)
                    return false;

                switch (p_TypeClass)
                {
                    case FldTypeClass.String_FixLen:
                        Value = s;
                        return (s.Length < p_ColDimension);

                    case FldTypeClass.String_VarLen:
                        Value = s;
                        return true;

                    case FldTypeClass.Guid:
                        Guid g;
                        if (Guid.TryParse(s, out g))
                        {
                            Value = g;
                            return true;
                        }
                        else
                            return false;

                    case FldTypeClass.Int:
                        int i;
                        if (int.TryParse(s, out i))
                        {
                            Value = i;
                            return true;
                        }
                        else
                            return false;

                    case FldTypeClass.Float:
                        float f;
                        if (float.TryParse(s, out f))
                        {
                            Value = f;
                            return true;
                        }
                        else
                            return false;

                    case FldTypeClass.Double:
                        double db;
                        if (double.TryParse(s, out db))
                        {
                            Value = db;
                            return true;
                        }
                        else
                            return false;

                    case FldTypeClass.DateTime:
                        DateTime dt;
                        if (DateTime.TryParse(s, out dt))
                        {
                            Value = dt;
                            return true;
                        }
                        else
                            return false;

                    case FldTypeClass.DateTime_EmptyAllowed:
                        if (String.IsNullOrWhiteSpace(s))
                        {
                            Value = DateTime.MaxValue;
                            return true;
                        }
                        else
                        {
                            DateTime d;
                            if (DateTime.TryParse(s, out d))
                            {
                                Value = d;
                                return true;
                            }
                            else
                                return false;
                        }

                    default:
                        return false;
                }
            }

            public string p_DbTypeAndDimension
            {
                get
                {
                    switch (p_SqlDbType)
                    {
                        case SqlDbType.NVarChar:
                            return p_SqlDbType.ToString() + "(" + p_ColDimension.ToString() + ")";
                        case SqlDbType.NText:
                            return p_SqlDbType.ToString();
                        case SqlDbType.VarBinary:
                            if (MyEnvironment.p_IsWorkstation_Intern)
                            {
                                MyEnvironment.ShowDebugMsgBox("Check Column Dimension");
                            }
                            return p_SqlDbType.ToString() + "(" + (20000).ToString() + ")";
                        default:
                            return p_SqlDbType.ToString();
                    }
                }
            }

            public virtual string GetDispText(object Value, params object[] p)
            {
                if (Value == null)
                    return String.Empty;

                switch (p_TypeClass)
                {
                    case FldTypeClass.DateTime:
                    case FldTypeClass.DateTime_EmptyAllowed:
                    case FldTypeClass.DateTime_Auto:
                        if (Value.GetType() == typeof(DateTime))
                        {
                            DateTime val = (DateTime)Value;
                            if (val == DateTime.MaxValue)
                                return String.Empty;
                            else
                            {
                                if (val.TimeOfDay == TimeSpan.Zero)
                                {
                                    return val.ToShortDateString();
                                }
                                else
                                {
                                    return val.ToShortDateString() + "  " + val.ToShortTimeString();
                                }
                            }
                        }
                        else
                            return String.Empty;

                    case FldTypeClass.Float:
                    case FldTypeClass.Double:
                        Type TValue = Value.GetType();
                        if (TValue == typeof(float) || TValue == typeof(double))
                        {
                            return Convert.ToDouble(Value).ToString("F2");
                        }
                        else
                            return String.Empty;

                    default:
                        return Value.ToString();
                }
            }
        }

        public abstract class MyContB
        {
            /// <summary>
            /// private character used delimitting flat tree: !!! this character must not be contained in a string
            /// </summary>
            protected const char DEL_CHAR = '\0';

            /// <summary>
            /// string version of DEL_CHAR
            /// </summary>
            protected const String DEL_STR = "\0";

            /// <summary>
            /// Important value collection of this container instance
            /// </summary>
            public Object[] m_Values;

            /// <summary>
            /// Proptotype of Derived-Class
            /// </summary>
            abstract public MyTblB p_Tbl { get; }

            public MyContB()
            {
                m_Values = new Object[p_Tbl.p_FldDict_ContMemb.Count];
            }

            public MyContB(Object FlatTree)
            {
                m_Values = new Object[p_Tbl.p_FldDict_ContMemb.Count];

                if (FlatTree != null)
                    FromFlatTree((string)FlatTree);
            }


            /// <summary>
            /// from flat tree
            /// </summary>
            /// <param name="FlatTree"></param>
            public void FromFlatTree(string FlatTree)
            {
                if (FlatTree == null || FlatTree.Length < 3)
                    return;

                String[] Lst = FlatTree.Split(new char[] { DEL_CHAR });

                if (Lst.Length == 0)
                    return;

                foreach (String Item in Lst)
                {
                    if (Item.Length < 3)
                        continue;

                    Item_Load(Item[0], Item[1], Item.Substring(2));
                }
            }

            /// <summary>
            /// create flat tree
            /// </summary>
            /// <returns></returns>
            public virtual StringBuilder ToFlatTree()
            {
                StringBuilder FlatTree = new StringBuilder();

                foreach (MyFldB mf in p_Tbl.p_FldDict_ContMemb.Values)
                {
                    if (mf.p_ForceContMemb)
                        Item_Save(FlatTree
                            , p_Tbl.p_Fld_Cont_Master.p_FldID
                            , mf
                            , GetValue(mf)
                        );
                    else
                        Item_Save(FlatTree
                            , p_Tbl.p_Fld_Cont_Master.p_FldID
                            , mf
                            , m_Values[mf.p_OrdinalNumber]
                        );
                }

                return FlatTree;
            }

            /// <summary>
            /// 
            /// </summary>
            /// <param name="ParentID"></param>
            /// <param name="ID"></param>
            /// <param name="s"></param>
            public virtual void Item_Load(int ParentID, int ID, string s)
            {
                if (ParentID == (int)(Object)p_Tbl.p_Fld_Cont_Master.p_FldID)
                {
                    MyFldB Fld;
                    if (p_Tbl.p_FldDict_ContMemb.TryGetValue(ID, out Fld))
                    {
                        m_Values[Fld.p_OrdinalNumber] = Item_ConvertFromStr(Fld, s);
                    }
                }
            }

            /// <summary>
            /// 
            /// </summary>
            /// <param name="FlatTree"></param>
            /// <param name="Parent_FldID"></param>
            /// <param name="Fld"></param>
            /// <param name="Value"></param>
            public virtual void Item_Save(StringBuilder FlatTree, TFldID Parent_FldID, MyFldB Fld, Object Value)
            {
                if (Value == null)
                    return;

                string str = null;

                switch (Fld.p_TypeClass)
                {
                    case FldTypeClass.String_FixLen:
                    case FldTypeClass.String_VarLen:
                        if (Value != Fld.p_DefaultValue)
                            str = (string)Value;
                        break;

                    case FldTypeClass.String_FixLen_Crypted:
                        if (Value != Fld.p_DefaultValue)
                            str = MyCrypt.EncryptString((string)Value);
                        break;

                    case FldTypeClass.Int:
                        if (Value != Fld.p_DefaultValue)
                            str = Value.ToString();
                        break;

                    case FldTypeClass.Float:
                    case FldTypeClass.Double:
                        if (Value != Fld.p_DefaultValue)
                            str = Value.ToString();
                        break;

                    case FldTypeClass.Bool:
                        if (Value != Fld.p_DefaultValue)
                            str = ((bool)Value).ToString();
                        break;

                    case FldTypeClass.Int_Enum:
                        if (Value != Fld.p_DefaultValue)
                            str = ((int)Value).ToString();
                        break;

                    case FldTypeClass.Guid:
                        str = ((Guid)Value).ToString();
                        break;

                    case FldTypeClass.Image:
                        str = ((Image)Value).ConvertToString();
                        break;

                    case FldTypeClass.DateTime:
                    case FldTypeClass.DateTime_EmptyAllowed:
                        DateTime date = (DateTime)Value;
                        if (date == DateTime.MaxValue)
                            str = String.Empty;
                        else
                            str = date.ToString();

                        break;

                    case FldTypeClass.SubContainer:
                        ((IMyContainer)Value).ToFlatTree(FlatTree, (int)(Object)Parent_FldID);
                        break;
                }

                if (str != null)
                {
                    if (FlatTree.Length == 0)
                    {
                        FlatTree.Append((char)(int)(Object)Parent_FldID);
                        FlatTree.Append((char)(int)(Object)Fld.p_FldID);
                    }
                    else
                    {
                        FlatTree.Append(DEL_CHAR);
                        FlatTree.Append((char)(int)(Object)Parent_FldID);
                        FlatTree.Append((char)(int)(Object)Fld.p_FldID);
                    }

                    FlatTree.Append(str);
                }
            }

            /// <summary>
            /// 
            /// </summary>
            /// <param name="Fld"></param>
            /// <param name="s"></param>
            /// <returns></returns>
            static public Object Item_ConvertFromStr(MyFldB Fld, string s)
            {
                switch (Fld.p_TypeClass)
                {
                    case FldTypeClass.String_FixLen:
                    case FldTypeClass.String_VarLen:
                        return s;

                    case FldTypeClass.String_FixLen_Crypted:
                        try
                        {
                            return MyCrypt.DecryptString(s.Trim());
                        }
                        catch
                        {
                            return String.Empty;
                        }

                    case FldTypeClass.Int:
                        int i;
                        if (int.TryParse(s, out i))
                            return i;
                        break;

                    case FldTypeClass.Bool:
                        bool b;
                        if (bool.TryParse(s, out b))
                            return b;
                        break;

                    case FldTypeClass.Float:
                        float f;
                        if (float.TryParse(s, out f))
                            return f;
                        break;

                    case FldTypeClass.Double:
                        double db;
                        if (double.TryParse(s, out db))
                            return db;
                        break;

                    case FldTypeClass.Int_Enum:
                        int IntEnum;
                        object Enum;
                        if (int.TryParse(s, out IntEnum) && MyTools.TryConvert2Enum(Fld.p_Type, IntEnum, out Enum))
                            return Enum;

                        break;

                    case FldTypeClass.DateTime_EmptyAllowed:
                        DateTime dt;
                        if (DateTime.TryParse(s, out dt))
                            return dt;
                        break;

                    case FldTypeClass.Guid:
                        Guid g;
                        if (Guid.TryParse(s, out g))
                            return g;
                        break;

                    case FldTypeClass.Image:
                        return s.ConvertToImage();
                }
                return null;
            }

            public virtual Object InitValue(MyFldB Fld)
            {
                switch (Fld.p_TypeClass)
                {
                    case FldTypeClass.Bool:
                    case FldTypeClass.Int:
                    case FldTypeClass.Int_Enum:
                    case FldTypeClass.String_FixLen:
                    case FldTypeClass.String_FixLen_Crypted:
                    case FldTypeClass.String_VarLen:
                    case FldTypeClass.DateTime_EmptyAllowed:
                    case FldTypeClass.Float:
                    case FldTypeClass.Double:
                    default:
                        return Fld.p_DefaultValue;

                    case FldTypeClass.Image:
                        return null;

                    case FldTypeClass.Guid:
                        return Guid.NewGuid();
                }
            }

            public virtual Object GetValue(MyFldB Fld)
            {
                if (m_Values[Fld.p_OrdinalNumber] == null)
                    m_Values[Fld.p_OrdinalNumber] = InitValue(Fld);

                return m_Values[Fld.p_OrdinalNumber];
            }

            public virtual void SetValue(MyFldB Fld, Object Value)
            {
                if (MyEnvironment.p_IsWorkstation_Intern)
                {
                    if (Fld == null || (Fld.p_TypeClass != FldTypeClass.Image && Value == null || !p_Tbl.p_FldDict_ContMemb.ContainsKey((int)(object)Fld.p_MappedFld.p_FldID) || Fld.p_OrdinalNumber < 0 || Fld.p_OrdinalNumber >= p_Tbl.p_FldDict_ContMemb.Count))
                    {
                        MyEnvironment.ShowDebugMsgBox("SetValue() Parameter wrong");
                    }
                }

                switch (Fld.p_TypeClass)
                {
                    case FldTypeClass.Bool:
                    case FldTypeClass.Int:
                    case FldTypeClass.Int_Enum:
                    case FldTypeClass.Guid:
                    case FldTypeClass.String_FixLen:
                    case FldTypeClass.String_FixLen_Crypted:
                    case FldTypeClass.String_VarLen:
                    case FldTypeClass.DateTime_EmptyAllowed:
                    case FldTypeClass.Image:
                    case FldTypeClass.Float:
                    case FldTypeClass.SubContainer:
                    case FldTypeClass.Double:
                        m_Values[Fld.p_OrdinalNumber] = Value;
                        break;

                    case FldTypeClass.Int_PrimaryKey:
                    case FldTypeClass.Int_ForeignKey:
                    case FldTypeClass.Version:
                    case FldTypeClass.Container:
                    case FldTypeClass.Container_Compressed:
                    case FldTypeClass.DateTime:
                    case FldTypeClass.DateTime_Auto:
                    case FldTypeClass.ByteArray:
                    case FldTypeClass.Timestamp:
                    default:
                        break; // Never to be called
                }
            }

            /// <summary>
            /// Return single string of Fld-specific work instance value
            /// </summary>
            /// <param name="Fld"></param>
            /// <returns></returns>
            public virtual string GetDispText(MyFldB Fld)
            {
                if (Fld == p_Tbl.p_Fld_Cont_Master)
                    return ToString();
                else
                    return Fld.GetDispText(GetValue(Fld));
            }

            public override string ToString()
            {
                string Str = ToFlatTree().ToString();

                return string.Format("Len: {0} Value: {1}", Str.Length, Str);
            }

            /// <summary>
            /// 
            /// </summary>
            /// <param name="FlatTree"></param>
            /// <param name="MasterID"></param>
            /// <param name="ID"></param>
            /// <param name="Value"></param>
            static public void AppendToFlatTree(StringBuilder FlatTree, int MasterID, int ID, String Value)
            {
                if (Value == null)
                    return;

                if (FlatTree.Length == 0)
                {
                    FlatTree.Append((char)MasterID);
                    FlatTree.Append((char)ID);
                }
                else
                {
                    FlatTree.Append(DEL_CHAR);
                    FlatTree.Append((char)MasterID);
                    FlatTree.Append((char)ID);
                }

                FlatTree.Append(Value);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public abstract class MyRecB : MyGridRowBase
        {
            /// <summary>
            /// Reference to the database class category
            /// </summary>
            public MyDbB m_Db;

            /// <summary>
            /// Array of sortable object values
            /// </summary>
            public object[,] m_Values_Sort;

            /// <summary>
            /// Array of sortable MyRecB
            /// </summary>
            public MyRecB[,] m_Rec_Sort;

            /// <summary>
            /// The id must stand in context with the used MyList
            /// At the time of sorting function accesses MyRecB and fills its m_Values_Sort, at this moment the m_SortID is set
            /// Next time this page is fetched with MyRecB.GetValue_Sort
            /// The sort ID has to be checked. If they do not match the cache must be invalidated and new determined
            /// </summary>
            public int m_SortID;
            
            /// <summary>
            /// receives all field values
            /// </summary>
            public Object[] m_Values;

            /// <summary>
            /// Row is grouped in MyTbl containers which connects rows with database
            /// </summary>
            public MyTblB m_Tbl = null;

            /// <summary>
            /// Proptotype of Derived-Class
            /// </summary>
            abstract public TTblID p_TblID { get; }

            /// <summary>
            /// Get mapped field of table
            /// </summary>
            /// <returns></returns>
            public MyTblB p_Tbl
            {
                get
                {
                    if (m_Tbl == null)
                    {
                        m_Tbl = m_Class.m_Dict_TblID2Tbl[p_TblID];
                    }
                    return m_Tbl;
                }
            }
         
            /// <summary>
            /// constructor that accepts a database array of values
            /// </summary>
            /// <param name="Db">references the database</param>
            /// <param name="SqlValue">values array</param>
            protected MyRecB(MyDbB Db, Object[] SqlValue)
            {
                m_Db = Db;
                m_Values = new object[p_Tbl.p_FldList_InDb.Count];

                for (int i = 0; i < p_Tbl.p_FldList_InDb.Count; i++)
                {
                    MyFldB fld = p_Tbl.p_FldList_InDb[i];

                    if (SqlValue == null || i >= SqlValue.Length || SqlValue[i] == null || SqlValue[i].GetType() == typeof(DBNull))
                        m_Values[fld.p_OrdinalNumber] = Value_Init(fld);
                    else
                        m_Values[fld.p_OrdinalNumber] = Value_ConvertFromDb(fld, SqlValue[i]);
                }
            }

            /// <summary>
            /// Retrieve foreign id from field, in case of multiple references the foirst columnis taken.
            /// </summary>
            /// <param name="ForeignTbl">if found foreign table field in value row</param>
            /// <returns></returns>
            public int GetForeignID(MyTblB ForeignTbl)
            {
                if (m_Tbl.m_FldDict_ForeignKey.TryGetValue(ForeignTbl.p_Tbl_Write, out var list))
                {
                    if (list.Count == 1)
                    {
                        return GetValue<int>(list[0]);
                    }
                    else
                    {
                        MyEnvironment.ShowDebugMsgBox(string.Format("Multiple ForeignFld for ForeignTbl: {0}: ", ForeignTbl));
                    }
                }

                return 0;
            }

            /// <summary>
            /// Retrieve foreign id from field
            /// </summary>
            /// <param name="ForeignFld">if found foreign table field in value row</param>
            /// <returns></returns>
            public int GetForeignID(MyFldB ForeignFld)
            {
                if (ForeignFld.p_IsForeignKey_Int)
                {
                    return GetValue<int>(ForeignFld);
                }
                else
                {
                    MyEnvironment.ShowDebugMsgBox(string.Format("ForeignFld unknown {0}: ", ForeignFld));
                    return 0;
                }
            }

            /// <summary>
            /// Retrieve foreign id from field
            /// </summary>
            /// <param name="FldID"></param>
            /// <returns></returns>
            public int GetForeignID(TFldID FldID)
            {
                return GetForeignID(MyDbB.GetFld(FldID));
            }
          
            /// <summary>
            /// Lookup the database hash cache for another row connected to it
            /// </summary>
            /// <param name="ForeignFld"></param>
            /// <param name="Worker"></param>
            /// <returns></returns>
            public virtual MyRecB GetForeignRec(MyFldB ForeignFld, IMyWorker Worker)
            {
                int ForeignID = GetForeignID(ForeignFld);
                if (ForeignID == 0)
                    return null;
                else
                    return m_Db.TryGetFromCache(ForeignFld.p_ForeignTbl, ForeignID, Worker);
            }

            /// <summary>
            /// Lookup the database hash cache for another row connected to it
            /// </summary>
            /// <param name="ForeignFld"></param>
            /// <returns></returns>
            public MyRecB GetForeignRec(MyFldB ForeignFld)
            {
                return GetForeignRec(ForeignFld, null);
            }

            /// <summary>
            /// Lookup the database hash cache for another row connected to it
            /// </summary>
            /// <param name="FldID"></param>
            /// <returns></returns>
            public MyRecB GetForeignRec(TFldID FldID)
            {
                return GetForeignRec(p_Tbl.GetFld(FldID), null);
            }

            /// <summary>
            /// Lookup the database hash cache for another row connected to it
            /// </summary>
            /// <param name="ForeignTbl"></param>
            /// <param name="Worker"></param>
            /// <returns></returns>
            public virtual MyRecB GetForeignRec(MyTblB ForeignTbl, IMyWorker Worker)
            {
                int ForeignID = GetForeignID(ForeignTbl);
                if (ForeignID == 0)
                    return null;
                else
                    return m_Db.TryGetFromCache(ForeignTbl, ForeignID, Worker);
            }

            /// <summary>
            /// Lookup the database hash cache for another row connected to it
            /// </summary>
            /// <param name="ForeignTbl"></param>
            /// <returns></returns>
            public MyRecB GetForeignRec(MyTblB ForeignTbl)
            {
                return GetForeignRec(ForeignTbl, null);
            }

            /// <summary>
            /// Retrieves an sql-compatible value out of internal state of this data-container
            /// </summary>
            /// <param name="fld"></param>
            /// <returns></returns>
            public Object GetSqlValue(MyFldB fld)
            {
                return Value_ConvertToDb(fld, GetValue<Object>(fld));
            }

            /// <summary>
            /// Prototype of derived class 
            /// </summary>
            /// <param name="flag"></param>
            public virtual void InsertRecPre(InsFlag flag)
            {
            }

            /// <summary>
            /// Prototype of derived class 
            /// </summary>
            /// <param name="flag"></param>
            public virtual void InsertRecPost(InsFlag flag)
            {
            }

            /// <summary>
            /// Insert data-container to database.
            /// </summary>
            /// <param name="flag"></param>
            public void InsertRec(InsFlag flag)
            {
                InsertRecPre(flag);
                StringBuilder ColLst = new StringBuilder();
                StringBuilder ParamLst = new StringBuilder();
                bool first = true;

                using (MyList<MyVistaParam> vistaParam = new MyList<MyVistaParam>())
                {
                    foreach (MyFldB fld in p_Tbl.p_FldList_InDb.Where(x => (!x.p_IsPrimaryKey) && (!x.p_IsTimeStamp)))
                    {
                        String ParamName = string.Format("@{0}", vistaParam.Count);
                        if (!first)
                        {
                            ColLst.Append(", ");
                            ParamLst.Append(", ");
                        }
                        first = false;

                        ColLst.Append(fld.p_QryFld.p_ColName);
                        ParamLst.Append(ParamName);

                        if (fld.p_TypeClass == FldTypeClass.DateTime_Auto)
                            SetValue(fld, DateTime.Now);

                        vistaParam.Add(new MyVistaParam(ParamName, GetSqlValue(fld)));
                    }

                    m_Db.ExecuteNonQuery(MyDbB.SqlFormat("INSERT INTO {0} ({1}) VALUES ({2})", p_Tbl, ColLst.ToString(), ParamLst.ToString()), vistaParam.ToArray());

                    if (p_Tbl.p_PrimaryKey != null)
                    {
                        // get AutoID
                        Object PrimaryKey = m_Db.Read_Identity(p_Tbl);
                        SetValue<Object>(p_Tbl.p_PrimaryKey, (Object)PrimaryKey);

                        // get TimeStamp
                        if (p_Tbl.p_TimeStamp != null)
                        {
                            Object TimeStamp = m_Db.Read_Timestamp(p_Tbl, PrimaryKey);
                            SetValue<Object>(p_Tbl.p_TimeStamp, (Object)TimeStamp);
                        }
                    }
                }

                if (MyDbB.IsInsFlagSet(flag, InsFlag.No_Event) == false)
                    m_Db.OnIns(this, flag);

                InsertRecPost(flag);
            }

            /// <summary>
            /// 
            /// </summary>
            public void InsertRec()
            {
                InsertRec(InsFlag.None);
            }

            /// <summary>
            /// Prototype of derived class 
            /// </summary>
            /// <param name="flag"></param>
            public virtual void UpdateRecPre(UpdFlag flag)
            {
            }

            /// <summary>
            /// Prototype of derived class 
            /// </summary>
            /// <param name="flag"></param>
            public virtual void UpdateRecPost(UpdFlag flag)
            {
            }

            /// <summary>
            /// Update data-container to database. Update only subset of array-collection of fields
            /// </summary>
            /// <param name="flag"></param>
            public void UpdateRec(UpdFlag flag, IEnumerable<MyFldB> fld_array)
            {
                UpdateRecPre(flag);

                Boolean noTimeStamp = (flag & UpdFlag.No_SetAutoDateTime) == UpdFlag.No_SetAutoDateTime;

                if (fld_array == null)
                    fld_array = p_Tbl.p_FldList_InDb;

                using (MyList<MyVistaParam> vistaParam = new MyList<MyVistaParam>())
                {
                    StringBuilder SbUpd = new StringBuilder();

                    // Update Data
                    foreach (MyFldB fld in fld_array.Where(x => (!x.p_IsPrimaryKey) && (!x.p_IsTimeStamp)))
                    {
                        string ParamName = string.Format("@{0}", vistaParam.Count);

                        if (SbUpd.Length > 0)
                        {
                            SbUpd.Append(", ");
                        }

                        if (noTimeStamp == false && fld.p_TypeClass == FldTypeClass.DateTime_Auto)
                            SetValue(fld, DateTime.Now);

                        SbUpd.AppendFormat("{0} = {1}", fld.p_MappedFld.p_ColName, ParamName);
                        vistaParam.Add(new MyVistaParam(ParamName, GetSqlValue(fld)));
                    }

                    // set primary key with count
                    String ParamIndex = string.Format("@{0}", vistaParam.Count);
                    Object PrimaryKey = GetSqlValue(p_Tbl.p_PrimaryKey);
                    vistaParam.Add(new MyVistaParam(ParamIndex, PrimaryKey));

                    // Update row identified with ID
                    string SqlCmd = MyDbB.SqlFormat("UPDATE {0} SET {1} WHERE {2} = {3}", p_Tbl, SbUpd.ToString(), p_Tbl.p_PrimaryKey, ParamIndex);
                    m_Db.ExecuteNonQuery(SqlCmd, vistaParam.ToArray());

                    if (p_Tbl.p_TimeStamp != null)
                    {
                        // get TimeStamp
                        Object TimeStamp = m_Db.Read_Timestamp(p_Tbl, PrimaryKey);
                        SetValue<Object>(p_Tbl.p_TimeStamp, (Object)TimeStamp);
                    }

                    // Clear Cache hints
                    m_Rec_Sort = null;
                }

                if (MyDbB.IsUpdFlagSet(flag, UpdFlag.No_Event) == false)
                    m_Db.OnUpd(this, flag);

                UpdateRecPost(flag);
            }

      
            /// <summary>
            /// 
            /// </summary>
            /// <param name="f"></param>
            public void UpdateRec(UpdFlag f)
            {
                UpdateRec(f, null);
            }

            /// <summary>
            /// 
            /// </summary>
            public void UpdateRec()
            {
                UpdateRec(UpdFlag.None, p_Tbl.p_FldList_InDb);
            }

            /// <summary>
            /// write back single field of modification
            /// </summary>
            /// <param name="fld"></param>
            public void UpdateRec(MyFldB fld)
            {
                UpdateRec(UpdFlag.None, new MyFldB[]{ fld });
            }

            /// <summary>
            /// write back multiple fields of modification
            /// </summary>
            /// <param name="fld"></param>
            public void UpdateRec(IEnumerable<MyFldB> fld)
            {
                UpdateRec(UpdFlag.None, fld);
            }
       
            /// <summary>
            /// 
            /// </summary>
            public void InsertOrUpdateRec()
            {
                if (p_ID == 0)
                {
                    InsertRec();
                }
                else
                {
                    UpdateRec();
                }
            }

            /// <summary>
            /// Prototype of derived class 
            /// </summary>
            public virtual DeleteState CanDelete()
            {
                return DeleteState.OK;
            }

            /// <summary>
            /// Prototype of derived class 
            /// </summary>
            public virtual void DeleteStep_Pre()
            {
            }

            /// <summary>
            /// Prototype of derived class 
            /// </summary>
            public virtual void DeleteStep_Post()
            {
            }

            /// <summary>
            /// Deletes data-container from database by ID
            /// </summary>
            public void DeleteRec()
            {
                m_Db.BlockDelete_ById(DelFlag.None, new MyList<MyGridRowBase>(this));
            }

            /// <summary>
            /// Deletes data-container from database by ID with flag for subsequential events
            /// </summary>
            public void DeleteRec(DelFlag flag)
            {
                m_Db.BlockDelete_ById(flag, new MyList<MyGridRowBase>(this));
            }

            /// <summary>
            /// Creates a data-container with the values of this one, unique fields may get new values
            /// </summary>
            /// <returns></returns>
            public virtual MyRecB Cpy(CpyMode mode, MyDbB db)
            {
                Object[] values = new object[p_Tbl.p_FldList_InDb.Count];

                Boolean m_NewValues = (mode & CpyMode.New_UniqueValues) == CpyMode.New_UniqueValues;

                // push values to array
                foreach (MyFldB fld in p_Tbl.p_FldList_InDb)
                {
                    if (m_NewValues && fld.p_IsUnique)
                    {
                        values[fld.p_OrdinalNumber] = Value_ConvertToDb(fld, Value_Init(fld));
                    }
                    else
                    {
                        values[fld.p_OrdinalNumber] = GetSqlValue(fld);
                    }
                }

                // generate rec
                if (db == null)
                    return m_Db.NewRec(p_Tbl, values);
                else
                    return db.NewRec(p_Tbl, values);
            }

            /// <summary>
            /// This function creates data-container of identical content - used for Sorting and evaluation frome editor views
            /// </summary>
            /// <returns></returns>
            public MyRecB Cpy(CpyMode mode)
            {
                return Cpy(mode, null);
            }

            /// <summary>
            /// copy single field
            /// </summary>
            /// <param name="RecCpyFrom"></param>
            /// <param name="Fld"></param>
            public void CpyFld(MyRecB RecCpyFrom, MyFldB Fld)
            {
                SetValue<Object>(Fld, RecCpyFrom.GetValue<Object>(Fld));
            }

            /// <summary>
            /// copy single field, has to support conversion from virtual fields and fields of referenced tables
            /// </summary>
            /// <param name="RecCpyFrom"></param>
            /// <param name="FldFrom"></param>
            /// <param name="FldTo"></param>
            public void CpyFld_NoNull(MyRecB RecCpyFrom, MyFldB FldFrom, MyFldB FldTo)
            {
                if (FldFrom.p_IsVirtual)
                {
                    Object Value;
                    if (FldTo.TryConvert(RecCpyFrom.GetText_Disp(FldFrom), out Value) == ValidateResult.OK)
                    {
                        SetValue<Object>(FldTo, Value);
                    }
                    else
                    {
                        MyEnvironment.ShowDebugMsgBox("Can not convert: " + FldFrom + " to " + FldTo);
                    }
                }
                else if (FldFrom.p_Tbl.p_Tbl_Write == RecCpyFrom.p_Tbl)
                {
                    SetValue<Object>(FldTo, RecCpyFrom.GetValue<Object>(FldFrom));
                }
                else
                {
                    // get page with referenced id
                    MyRecB myPageRef = RecCpyFrom.GetForeignRec(FldFrom.p_Tbl.p_Tbl_Write);
                    if (myPageRef != null)
                    {
                        SetValue<Object>(FldTo, myPageRef.GetValue<Object>(FldFrom));
                    }
                }
            }

            /// <summary>
            /// Set Foreign Id-1 of refering table
            /// </summary>
            /// <param name="ForeignTbl">referenced foreign table</param>
            /// <param name="ForeignID">affected element Id</param>
            public void SetForeignRecID(MyTblB ForeignTbl, int ForeignID)
            {
                MyFldB fld = p_Tbl.GetForeignFld(ForeignTbl.p_Tbl_Write);
                if (fld != null)
                {
                    SetValue<int>(fld, ForeignID);
                }
            }

            [Flags]
            private enum CellInfoFlag
            {
                None = 0
                , ReplaceCRLF = 0x01
            }

            private bool IsFlagSet(CellInfoFlag flag, CellInfoFlag mask)
            {
                return (flag & mask) == mask;
            }

            /// <summary>
            /// display text of a field
            /// </summary>
            /// <param name="o"></param>
            /// <returns></returns>
            public String GetText_Disp(Object o)
            {
                return GetCellInfo(o, CellInfoFlag.ReplaceCRLF).m_Text1; // mapping 
            }

            /// <summary>
            /// export text of a field
            /// </summary>
            /// <param name="o"></param>
            /// <returns></returns>
            public String GetText_Export(Object o)
            {
                return GetCellInfo(o, CellInfoFlag.None).m_Text1; // mapping 
            }

            /// <summary>
            /// Validates that o is either MyFldB or TFldID
            /// </summary>
            /// <param name="o"></param>
            /// <returns></returns>
            public override MyCellInfo GetCellInfo(Object o, params object[] p)
            {
                MyFldB fld = MyCellInfo.Extract<MyFldB>(o);
                if (fld == null)
                {
                    return new MyCellInfo("?");
                }

                if (fld.p_QryFld.p_Tbl == this.p_Tbl.p_Tbl_Write)
                {
                    // extract SubContainer from transaction field and return only member fields
                    if (m_Values[fld.p_QryFld.p_OrdinalNumber] == null)
                        m_Values[fld.p_QryFld.p_OrdinalNumber] = Value_Init(fld);

                    if (fld.p_QryFld.p_IsCont_Master != false)
                    {
                        MyContB TFld = m_Values[fld.p_QryFld.p_OrdinalNumber] as MyContB;
                        if (TFld == null)
                            return new MyCellInfo("?");
                        String Val = TFld.GetDispText(fld.p_MappedFld);
                        if (fld.p_IsNote && IsFlagSet(MyTools.FindParam<CellInfoFlag>(p), CellInfoFlag.ReplaceCRLF))
                            return new MyCellInfo(Val.Replace("\r\n", " "));
                        else
                            return new MyCellInfo(Val);
                    }
                    else
                    {
                        return new MyCellInfo(fld.GetDispText(m_Values[fld.p_QryFld.p_OrdinalNumber], p));
                    }
                }
                else
                {
                    if (m_Db != null)
                    {
                        MyRecB rec = GetForeignRec(fld.p_Tbl.p_Tbl_Write);
                        if (rec != null)
                            return rec.GetCellInfo(o);
                    }
                    else if(MyEnvironment.p_IsWorkstation_Intern)
                    {
                        MyEnvironment.ShowDebugMsgBox("m_Db is null");
                    }

                    return new MyCellInfo();
                }
            }

            /// <summary>
            /// Helper that guarantees that comparer also works when compared with ID. 
            /// </summary>
            public override IComparable p_Compare_ID
            {
                get
                {
                    return p_ID; // refering class MyComparer_GridRowBase
                }
            }

            public virtual bool IsFontBold(MyFldB Fld)
            {
                return false;
            }

            /// <summary>
            /// Retrieves the initial value for a database row field
            /// </summary>
            /// <param name="Fld">field property</param>
            /// <returns></returns>
            public virtual Object Value_Init(MyFldB Fld)
            {
                switch (Fld.p_TypeClass)
                {
                    case FldTypeClass.Bool:
                    case FldTypeClass.Int:
                    case FldTypeClass.Int_Enum:
                    case FldTypeClass.String_FixLen:
                    case FldTypeClass.String_VarLen:
                        return Fld.p_DefaultValue;

                    case FldTypeClass.Guid:
                        return Guid.NewGuid();

                    default:
                        return Fld.p_DefaultValue;
                }
            }

            /// <summary>
            /// Converts from database format to internal row container format
            /// </summary>
            /// <param name="Fld">field property</param>
            /// <param name="Value">value of current database field</param>
            /// <returns></returns>
            public virtual Object Value_ConvertFromDb(MyFldB Fld, Object Value)
            {
                if (Value != null)
                {
                    Type valueType = Value.GetType();
                    switch (Fld.p_TypeClass)
                    {
                        case FldTypeClass.Int_PrimaryKey:
                        case FldTypeClass.Int_ForeignKey:
                            if (valueType == typeof(DBNull))
                                return (Int32)0;
                            else if (valueType == typeof(Int32))
                                return (Int32)Value;
                            break;

                        case FldTypeClass.Image:
                            if (valueType == typeof(Byte[]))
                                return ((Byte[])Value).ConvertToImage();
                            else
                                return null;

                        case FldTypeClass.Bool:
                        case FldTypeClass.Int:
                        case FldTypeClass.Guid:
                        case FldTypeClass.Version:
                        case FldTypeClass.String_FixLen:
                        case FldTypeClass.String_VarLen:
                        case FldTypeClass.DateTime:
                        case FldTypeClass.DateTime_EmptyAllowed:
                        case FldTypeClass.DateTime_Auto:
                        case FldTypeClass.Float:
                        case FldTypeClass.Timestamp:
                        case FldTypeClass.Double:
                            if (valueType == typeof(DBNull))
                                return Value_Init(Fld);
                            else if (valueType == Fld.p_Type)
                                return Value;
                            break;

                        case FldTypeClass.Int_Enum:
                            object Enum;
                            if (valueType == typeof(Int32) && MyTools.TryConvert2Enum(Fld.p_Type, (Int32)Value, out Enum))
                                return Enum;
                            break;
                    }
                }

                return Value_Init(Fld);
            }

            /// <summary>
            /// decides over the fields value is compatible to the internal value type
            /// </summary>
            /// <param name="Fld">refers to a specific database field</param>
            /// <param name="Value">value that shall be checked</param>
            /// <returns></returns>
            public virtual Boolean Value_Validate(MyFldB Fld, Object Value)
            {
                if (Fld == null)
                    return false;

                if (Value == null)
                {
                    return (Fld.p_TypeClass == FldTypeClass.Image);
                }

                Type TValue = Value.GetType();
                switch (Fld.p_TypeClass)
                {
                    case FldTypeClass.Version:
                    case FldTypeClass.String_FixLen:
                        return (TValue == typeof(String) && Fld.p_Type == typeof(String));

                    case FldTypeClass.String_VarLen:
                        if (Fld.p_IsCont_Master)
                            return true;
                        else
                            return (TValue == typeof(String) && Fld.p_Type == typeof(String));

                    case FldTypeClass.Guid:
                        return (TValue == typeof(Guid) && Fld.p_Type == typeof(Guid));

                    case FldTypeClass.Int:
                    case FldTypeClass.Int_PrimaryKey:
                    case FldTypeClass.Int_ForeignKey:
                        return (TValue == typeof(Int32) && Fld.p_Type == typeof(Int32));

                    case FldTypeClass.Bool:
                        return (TValue == typeof(Boolean) && Fld.p_Type == typeof(Boolean));

                    case FldTypeClass.Float:
                        return (TValue == typeof(Single) && Fld.p_Type == typeof(Single));

                    case FldTypeClass.Double:
                        return (TValue == typeof(Double) && Fld.p_Type == typeof(Double));

                    case FldTypeClass.DateTime:
                    case FldTypeClass.DateTime_EmptyAllowed:
                    case FldTypeClass.DateTime_Auto:
                        return (TValue == typeof(DateTime) && Fld.p_Type == typeof(DateTime));

                    case FldTypeClass.Image:
                        return (TValue.IsSubclassOf(typeof(Image)) && Fld.p_Type == typeof(Image));

                    case FldTypeClass.Int_Enum:
                    case FldTypeClass.Container:
                    case FldTypeClass.Container_Compressed:
                    case FldTypeClass.ByteArray:
                    case FldTypeClass.SubContainer:
                    case FldTypeClass.Timestamp:
                        return true; // don't care if type is compatible

                    default:
                        return false;
                }
            }
         
            /// <summary>
            /// returns value of field in internal format
            /// </summary>
            /// <param name="Fld"></param>
            /// <returns></returns>
            public virtual T GetValue<T>(MyFldB Fld)
            {
                Object Value = null;
                if (m_Values[Fld.p_QryFld.p_OrdinalNumber] == null)
                    m_Values[Fld.p_QryFld.p_OrdinalNumber] = Value_Init(Fld);

                // extract SubContainer from transaction field and return only member fields
                if (Fld.p_QryFld.p_IsCont_Master && Fld.p_QryFld != Fld.p_MappedFld)
                {
                    MyContB TFld = m_Values[Fld.p_QryFld.p_OrdinalNumber] as MyContB;
                    if (TFld != null)
                    {
                        Value = (T)TFld.GetValue(Fld.p_MappedFld);
                    }
                }
                else
                {
                    Value = (T)m_Values[Fld.p_QryFld.p_OrdinalNumber];
                }

                return (T)Value;
            }

            /// <summary>
            /// returns value of field in internal format
            /// </summary>
            /// <param name="FldID"></param>
            /// <returns></returns>
            public T GetValue<T>(TFldID FldID)
            {
                return GetValue<T>(m_Class.m_Dict_Fld[FldID]);
            }

            /// <summary>
            /// Converts from internal format value to database format
            /// </summary>
            /// <param name="Fld">field property</param>
            /// <param name="Value">value from current database field</param>
            /// <returns></returns>
            public virtual Object Value_ConvertToDb(MyFldB Fld, Object Value)
            {
                switch (Fld.p_TypeClass)
                {
                    case FldTypeClass.Int_PrimaryKey:
                    case FldTypeClass.Int_ForeignKey:
                        int IntVal = (int)Value;
                        if (IntVal == 0)
                            return DBNull.Value;
                        else
                            return IntVal;

                    case FldTypeClass.Bool:
                    case FldTypeClass.Int:
                    case FldTypeClass.Guid:
                    case FldTypeClass.Version:
                    case FldTypeClass.String_FixLen:
                    case FldTypeClass.String_VarLen:
                    case FldTypeClass.DateTime:
                    case FldTypeClass.DateTime_EmptyAllowed:
                    case FldTypeClass.DateTime_Auto:
                    case FldTypeClass.Float:
                    case FldTypeClass.Timestamp:
                    case FldTypeClass.Double:
                        return Value;

                    case FldTypeClass.Int_Enum:
                        return ((Int32)Value);

                    case FldTypeClass.Container:
                        return ((MyContB)Value).ToFlatTree().ToString();

                    case FldTypeClass.Container_Compressed:
                        return MyTools.Compress(((MyContB)Value).ToFlatTree().ToString());

                    case FldTypeClass.Image:
                        if (Value != null && Value.GetType().IsSubclassOf(typeof(Image)))
                            return ((Image)Value).ConvertToByteArray();
                        else
                            return DBNull.Value;

                    case FldTypeClass.ByteArray:
                        return Value;

                    default:
                        return Value_Init(Fld);
                }
            }

            /// <summary>
            /// stores value in value collection
            /// </summary>
            /// <param name="Fld"></param>
            /// <param name="Value"></param>
            public virtual void SetValue<T>(MyFldB Fld, T Value)
            {
                if (m_Values == null || m_Values.Length < p_Tbl.p_FldList_InDb.Count)
                    m_Values = new object[p_Tbl.p_FldList_InDb.Count];

                if (MyEnvironment.p_IsWorkstation_Intern)
                {
                    if (Fld == null || Fld.p_QryFld.p_OrdinalNumber < 0 || Fld.p_QryFld.p_OrdinalNumber >= p_Tbl.p_FldList_InDb.Count || Fld.p_QryFld.p_OrdinalNumber >= m_Values.Length)
                    {
                        MyEnvironment.ShowDebugMsgBox("SetValue access not valid");
                        return;
                    }

                    if (!Value_Validate(Fld, Value))
                    {
                        MyEnvironment.ShowDebugMsgBox("SetValue() Value not valid: " + Fld);
                        return;
                    }
                }

                if (Fld.p_QryFld == Fld.p_MappedFld) // not container member
                {
                    m_Values[Fld.p_QryFld.p_OrdinalNumber] = Value;
                }
                else if (Fld.p_QryFld.p_IsCont_Master == true) // for transaction container field
                {
                    MyContB trxFld = (MyContB)GetValue<object>(Fld.p_QryFld);
                    trxFld.SetValue(Fld, Value);
                }
            }

            public void SetValue<T>(TFldID FldID, T Value)
            {
                SetValue<T>(m_Class.m_Dict_Fld[FldID], Value);
            }

            /// <summary>
            /// 
            /// </summary>
            public int p_ID
            {
                get
                {
                    return GetValue<int>(p_Tbl.p_PrimaryKey);
                }
                set
                {
                    SetValue<int>(p_Tbl.p_PrimaryKey, value);
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public class MySortAccessB
        {
            /// <summary>
            /// Sql field, that points to sql-value (AutoId, Boolean-Value, Datetime...)
            /// </summary>
            public MyFldB m_Fld;

            /// <summary>
            /// 
            /// </summary>
            public MyFldB m_Fld_ForeignKey;

            /// <summary>
            /// Offset position of referenced table inside MyRecB.Rec_Arr
            /// </summary>
            public int m_Off_AB;

            /// <summary>
            /// Save last AccessParameter
            /// </summary>
            public int m_Off_Rec;

            /// <summary>
            /// Save last AccessParameter
            /// </summary>
            public int m_Off_Value;

            /// <summary>
            /// Maximum number of MyRecB in Rec_Array
            /// </summary>
            public int m_Cnt_Rec;

            /// <summary>
            /// Maximum number of objedt-reference in Value_Arr
            /// </summary>
            public int m_Cnt_Value;

            public MyTblB m_Tbl;

            /// <summary>
            /// Function that accesses value
            /// </summary>
            public SortFunction m_Function;

            /// <summary>
            /// Sort direction flag
            /// </summary>
            public SortDirection m_Direction;

            /// <summary>
            /// Contructor that copies major parameters of the sort field
            /// </summary>
            /// <param name="Fld"></param>
            /// <param name="Fld_ForeignKey"></param>
            /// <param name="SortFld"></param>
            /// <param name="Off_AB"></param>
            /// <param name="Off_Rec"></param>
            /// <param name="Off_Value"></param>
            public MySortAccessB(MyFldB Fld, MyFldB Fld_ForeignKey, MySortFldB SortFld, int Off_AB, int Off_Rec, int Off_Value)
            {
                m_Fld = Fld;
                m_Fld_ForeignKey = Fld_ForeignKey;
                m_Tbl = Fld.p_Tbl.p_Tbl_Write;

                // Offset of referenced table
                m_Off_AB = Off_AB;

                // unique positions taht point to sub-array tableRecB or value
                m_Off_Rec = Off_Rec;
                m_Off_Value = Off_Value;

                m_Function = SortFld.m_Function;
                m_Direction = SortFld.m_Direction;
            }
        }

        public class MySortFldB
        {
            public MyFldB m_Fld;
            public SortFunction m_Function;
            public SortDirection m_Direction;

            public MySortFldB(MyFldB Fld, SortFunction Func, SortDirection Dir)
            {
                m_Fld = Fld;
                m_Function = Func;
                m_Direction = Dir;
            }

            public MySortFldB(TFldID FldID, SortFunction Func, SortDirection Dir) : this(m_Class.m_Dict_Fld[FldID], Func, Dir)
            {
            }

            public MySortFldB Clone()
            {
                return new MySortFldB(m_Fld, m_Function, m_Direction);
            }
        }

        public class MySortOff
        {
            /// <summary>
            /// Position of recent accessed m_Rec_Arr[LastTbl] in m_Rec_Arr - all Tables
            /// </summary>
            public int m_Off_Rec;

            /// <summary>
            /// Dictionary List for specific table: Used to match value with value_array
            /// </summary>
            public MyDictionary<MyFldB, int> m_Dict_Fld2Off;

            public MySortOff(int Off_Rec)
            {
                m_Off_Rec = Off_Rec;
                m_Dict_Fld2Off = new MyDictionary<MyFldB, int>();
            }

            public int GetOff_Fld(MyFldB Fld)
            {
                int Off_Fld;
                if (m_Dict_Fld2Off.TryGetValue(Fld, out Off_Fld))
                {
                    return Off_Fld;
                }
                else
                {
                    m_Dict_Fld2Off.Add(Fld, m_Dict_Fld2Off.Count);
                    return m_Dict_Fld2Off.Count - 1;
                }
            }
        }

        /// <summary>
        /// Comparer that sorts data-containers by a list of sort fields
        /// </summary>
        public class MyComparer_GridRowBase : MyComparer<MyGridRowBase>
        {
            /// <summary>
            /// The id must stand in context with the used MyList
            /// The function is called during sorting and thus fills up the sub-array of RecArr and ValueArr
            /// Next time this function is going to be called, the staleness must be checked. If the m_SortID dont't match the cache must be invalidated.
            /// </summary>
            public int m_SortID = _SortID++;

            /// <summary>
            /// Specifies the table the sorting functions are going to run for
            /// </summary>
            private MyTblB m_Base_Tbl;

            /// <summary>
            /// this will replace a MyPage with N/A-Values instead of Null-Reference
            /// </summary>
            private MyRecB m_NoForeignRec;

            /// <summary>
            /// Every SortField gets corresponding AccessObject
            /// </summary>
            private MyList<MySortAccessB> m_List_SortAccess;

            /// <summary>
            /// Hold list off sort fields passed from caller
            /// </summary>
            private MyList<MySortFldB> m_List_SortFld = new MyList<MySortFldB>();

            private ComparerFlag m_Flag; // append primary key or return -1 when all params are equal

            /// <summary>
            /// 
            /// </summary>
            /// <param name="SortFld"></param>
            public MyComparer_GridRowBase(ComparerFlag Flag, MyList<MySortFldB> SortFld)
            {
                m_Flag = Flag;
                if (SortFld != null)
                {
                    m_List_SortFld.AddRange(SortFld);
                }
            }

            /// <summary>
            /// Finds within the passed-in data-container its corresponding table, which is the basement for the sorting-process 
            /// </summary>
            /// <param name="Rec"></param>
            private void Init(MyRecB Rec)
            {
                m_List_SortAccess = new MyList<MySortAccessB>();

                MyDictionary<MyTblB, MySortOff> myDict = new MyDictionary<MyTblB, MySortOff>();

                m_Base_Tbl = Rec.p_Tbl;
                m_NoForeignRec = Rec.Cpy(CpyMode.New_UniqueValues);
                m_NoForeignRec.m_SortID = m_SortID;

                //
                // Always sort by AutoID (Primary Key) as well
                //
                if ((m_Flag & ComparerFlag.AddPrimaryKey) == ComparerFlag.AddPrimaryKey)
                    m_List_SortFld.Add(new MySortFldB(m_Base_Tbl.p_PrimaryKey, SortFunction.Number, SortDirection.Ascending));

                //
                // Create "SortAccess" using m_List_SortFld
                //
                foreach (MySortFldB sf in m_List_SortFld)
                {
                    // Find field and its foreign key for side A and side B
                    MyFldB fldA;
                    MyFldB fldA_ForeignKey;
                    MyFldB fldB;
                    MyFldB fldB_ForeignKey;

                    GetSortFld(m_Base_Tbl, sf, out fldA, out fldA_ForeignKey, out fldB, out fldB_ForeignKey);
                    if (fldA != null)
                    {
                        m_List_SortAccess.Add(New_SortAccess(myDict, fldA, fldA_ForeignKey, sf, 0));  // Side_A
                    }
                    else
                    {
                        MyEnvironment.ShowDebugMsgBox();
                    }

                    if (fldB != null)
                    {
                        m_List_SortAccess.Add(New_SortAccess(myDict, fldB, fldB_ForeignKey, sf, 1)); // Side_B
                    }
                }

                foreach (MySortAccessB Access in m_List_SortAccess)
                {
                    Access.m_Cnt_Rec = myDict.Count;
                    Access.m_Cnt_Value = myDict[Access.m_Tbl].m_Dict_Fld2Off.Count;
                }
            }

            /// <summary>
            /// 
            /// </summary>
            /// <param name="Base_Tbl"></param>
            /// <param name="SortFld"></param>
            /// <param name="FldA"></param>
            /// <param name="FldA_ForeignKey"></param>
            /// <param name="FldB"></param>
            /// <param name="FldB_ForeignKey"></param>
            public virtual void GetSortFld(MyTblB Base_Tbl, MySortFldB SortFld, out MyFldB FldA, out MyFldB FldA_ForeignKey, out MyFldB FldB, out MyFldB FldB_ForeignKey)
            {
                FldA = null;
                FldB = null;
                FldA_ForeignKey = null;
                FldB_ForeignKey = null;

                FldA = SortFld.m_Fld;
                MyTblB tbl = FldA.p_Tbl.p_Tbl_Write;

                if (Base_Tbl != tbl)
                {
                    MyList<MyFldB> lst_ForeignKey;
                    if (Base_Tbl.m_FldDict_ForeignKey.TryGetValue(tbl, out lst_ForeignKey) && lst_ForeignKey.Count == 1)
                    {
                        FldA_ForeignKey = lst_ForeignKey[0];
                    }
                    else
                    {
                        MyEnvironment.ShowDebugMsgBox();
                    }

                }
            }

            private MySortAccessB New_SortAccess(MyDictionary<MyTblB, MySortOff> Dict, MyFldB Fld, MyFldB Fld_ForeignKey, MySortFldB SortFld, int Off_AB)
            {
                MyTblB tbl = Fld.p_Tbl.p_Tbl_Write;

                MySortOff myOff;
                if (!Dict.TryGetValue(tbl, out myOff))
                {
                  myOff = new MySortOff(Dict.Count);
                    Dict.Add(tbl, myOff);
                }

                // small class to organize sorting matters
                return new MySortAccessB(Fld
                    , Fld_ForeignKey
                    , SortFld
                    , Off_AB
                    , myOff.m_Off_Rec
                    , myOff.GetOff_Fld(Fld)
                );
            }

            /// <summary>
            /// 
            /// </summary>
            /// <param name="Access"></param>
            /// <param name="BaseRec"></param>
            /// <returns></returns>
            public object GetValue(MySortAccessB Access, MyRecB BaseRec)
            {
                //
                // Refresh all cache if not already up to state
                //
                if (BaseRec.m_Rec_Sort == null || BaseRec.m_SortID != m_SortID)
                {
                    BaseRec.m_Rec_Sort = new MyRecB[2, Access.m_Cnt_Rec];
                }

                //
                // Look-Up: Try to find data container of referenced table
                //
                MyRecB rec = BaseRec.m_Rec_Sort[Access.m_Off_AB, Access.m_Off_Rec];

                if (rec == null || rec.m_SortID != m_SortID) // Fetch or update val: rec has null or cach is deprecated
                {
                    if (Access.m_Fld_ForeignKey == null)
                    {
                        // Use master data-container
                        rec = BaseRec;
                    }
                    else
                    {
                        // Use foreign data-container
                        rec = BaseRec.GetForeignRec(Access.m_Fld_ForeignKey);
                        if (rec == null)
                        {
                            rec = m_NoForeignRec; // To make empty sort fields grouped at the end of sorting
                        }
                    }

                    BaseRec.m_Rec_Sort[Access.m_Off_AB, Access.m_Off_Rec] = rec;
                }
                if (rec == m_NoForeignRec)
                {
                    return null; // Helper... to indicate that no Rec is given or is just invalid
                }

                //
                // Refresh all fields if not already up to stae
                //
                if (rec.m_SortID != m_SortID)
                {
                    rec.m_Values_Sort = null;
                    rec.m_SortID = m_SortID;
                }

                if (rec.m_Values_Sort == null)
                {
                    rec.m_Values_Sort = new object[2, Access.m_Cnt_Value];
                }

                //
                // Look-Up: Try to find storted value
                //
                object SortValue = rec.m_Values_Sort[Access.m_Off_AB, Access.m_Off_Value];
                if (SortValue == null) // Fetch or update val
                {
                    String strDisp = rec.GetText_Disp(Access.m_Fld);
                    switch (Access.m_Function)
                    {
                        case SortFunction.Text:
                        case SortFunction.TextOrdinal:
                            SortValue = strDisp;
                            break;

                        case SortFunction.Number:
                            long l1;
                            if (!Int64.TryParse(strDisp, out l1))
                                l1 = Int64.MinValue;

                            SortValue = l1;
                            break;

                        case SortFunction.DecimalNumber:
                            double d;
                            if (!Double.TryParse(strDisp, out d))
                                d = double.MinValue;

                            SortValue = d;
                            break;

                        case SortFunction.Date:
                            DateTime Dt;
                            if (!DateTime.TryParse(strDisp, out Dt))
                                Dt = DateTime.MinValue;

                            SortValue = Dt;
                            break;

                        default:
                            MyEnvironment.ShowDebugMsgBox();
                            SortValue = (Object)null;
                            break;
                    }

                    rec.m_Values_Sort[Access.m_Off_AB, Access.m_Off_Value] = SortValue;
                }

                return SortValue;
            }

            /// <summary>
            /// method calling during sorting procedure. Returns the usual -1, 0 1 comparison values.
            /// </summary>
            /// <param name="A"></param>
            /// <param name="B"></param>
            /// <returns></returns>
            public override int Compare(MyGridRowBase A, MyGridRowBase B)
            {
                MyRecB recA = (MyRecB)A;
                MyRecB recB = (MyRecB)B;
                int iComp;

                if (m_List_SortAccess == null)
                {
                    // Generate MySortAccess-List
                    Init(recA);
                }

                while (true)
                {
                    foreach (MySortAccessB Access in m_List_SortAccess)
                    {
                        object ValA = GetValue(Access, recA);
                        object ValB = GetValue(Access, recB);

                        if (ValA == null)
                        {
                            if (ValB == null)
                                iComp = 0; // Equal
                            else
                                iComp = -1; // A < B
                        }
                        else if (ValB == null)
                        {
                            iComp = 1; // A > B (ValB is N/A)
                        }
                        else
                        {
                            switch (Access.m_Function)
                            {
                                case SortFunction.TextOrdinal:
                                    iComp = String.CompareOrdinal((string)ValA, (string)ValB);
                                    break;

                                case SortFunction.Text:
                                    iComp = String.Compare((string)ValA, (string)ValB, true);
                                    break;

                                case SortFunction.Number:
                                    iComp = ((Int64)ValA).CompareTo(ValB);
                                    break;

                                case SortFunction.DecimalNumber:
                                    iComp = ((Double)ValA).CompareTo(ValB);
                                    break;

                                case SortFunction.Date:
                                    iComp = ((DateTime)ValA).CompareTo(ValB);
                                    break;

                                default:
                                    MyEnvironment.ShowDebugMsgBox();
                                    iComp = 0;
                                    break;
                            }
                        }

                        if (iComp != 0)
                        {
                            switch (Access.m_Direction)
                            {
                                case SortDirection.Ascending:
                                    return iComp;

                                case SortDirection.Descending:
                                    return -iComp;

                                default:
                                    MyEnvironment.ShowDebugMsgBox();
                                    return iComp;
                            }
                        }
                    }

                    break; // break instead of while(false) due to possible "continue" statemnt inside the foreach loop
                }

                return 0;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public class MyCashB
        {
            /// <summary>
            /// Storage dictionary: (Tbl):MyDictionary containing internally buffered data of type KEY = AutoID and VALUE = Data-Contaner
            /// </summary>
            public MyDictionary<MyTblB, MyDictionary<int, MyRecB>> m_Dict = new MyDictionary<MyTblB, MyDictionary<int, MyRecB>>();

            /// <summary>
            /// Initiate the Db-Cash data-table with all necessary tables
            /// </summary>
            public void Init()
            {
                // dictionary of all marked tables with CashFlag
                foreach (MyTblB tbl in MyDbB.GetTblList(t => t.p_IsRecCache_Master))
                {
                    foreach (MyTblB tblForeign in tbl.m_Hash_ForeignTbl_Cash)
                    {
                        if (!m_Dict.ContainsKey(tblForeign))
                        {
                            m_Dict.Add(tblForeign, new MyDictionary<int, MyRecB>());
                        }
                    }
                }
            }

            /// <summary>
            /// Overtake Data-Containers from internal Db model into this hash-model
            /// </summary>
            /// <param name="Rec"></param>
            public void OnEvent_Ins(MyRecB Rec)
            {
                m_Dict[Rec.p_Tbl].TryUpdateOrAdd(Rec.p_ID, Rec);
            }

            /// <summary>
            /// Overtake Data-Containers from internal Db model into this hash-model
            /// </summary>
            /// <param name="Rec"></param>
            public void OnEvent_Upd(MyRecB Rec)
            {
                m_Dict[Rec.p_Tbl].TryUpdateOrAdd(Rec.p_ID, Rec); // Upd
            }
        
            /// <summary>
            /// remove corresponding instance MyRecB from cash
            /// </summary>
            /// <param name="Rec"></param>
            public void OnEvent_Del(MyRecB Rec)
            {
                m_Dict[Rec.p_Tbl].TryRemove(Rec.p_ID);
            }

            /// <summary>
            /// Get Data-Container of internal hash by inquiring p_ID of data-container instance
            /// </summary>
            /// <param name="Tbl"></param>
            /// <param name="ID"></param>
            /// <returns></returns>
            public MyRecB Get(MyTblB Tbl, int ID)
            {
                MyRecB rec;
                if (m_Dict.ContainsKey(Tbl.p_Tbl_Write) && m_Dict[Tbl.p_Tbl_Write].TryGetValue(ID, out rec))
                {
                    return rec;
                }
                else
                {
                    return null;
                }
            }

            /// <summary>
            /// Insert or update element in internal hash
            /// </summary>
            /// <param name="Rec"></param>
            public void Set(MyRecB Rec)
            {
                m_Dict[Rec.p_Tbl.p_Tbl_Write].TryUpdateOrAdd(Rec.p_ID, Rec); // Upd
            }

            /// <summary>
            /// Create internal hash-dictionary containing lists for every foreign-table to validate existent rows
            /// </summary>
            /// <param name="Tbl"></param>
            /// <returns></returns>
            public MyDictionary<MyTblB, MyHashSet<int>> Prepare_Step0(MyTblB Tbl)
            {
                if (Tbl.p_Tbl_Write.p_IsRecCache_Master)
                {
                    MyDictionary<MyTblB, MyHashSet<int>> hashDict = new MyDictionary<MyTblB, MyHashSet<int>>();

                    foreach (MyTblB tbl in Tbl.m_Hash_ForeignTbl_Cash)
                    {
                        hashDict.Add(tbl, new MyHashSet<int>());
                    }

                    return hashDict;
                }

                return null;
            }

            /// <summary>
            /// Append referenced table list into internal hash
            /// </summary>
            /// <param name="Tbl"></param>
            /// <param name="List"></param>
            /// <param name="HashDict"></param>
            public void Prepare_Step1(MyTblB Tbl, MyList<MyGridRowBase> List, MyDictionary<MyTblB, MyHashSet<int>> HashDict)
            {
                foreach (MyRecB rec in List)
                {
                    Prepare_Step1(Tbl, rec, HashDict);
                }
            }

            /// <summary>
            /// Append one referenced row into internal hash
            /// </summary>
            /// <param name="Tbl"></param>
            /// <param name="Rec"></param>
            /// <param name="HashDict"></param>
            public void Prepare_Step1(MyTblB Tbl, MyRecB Rec, MyDictionary<MyTblB, MyHashSet<int>> HashDict)
            {
                //
                // create Hash of all foreign-key tables and theire appendant ids of passed-in data-container instance
                //
                if (HashDict != null)
                {
                    foreach (MyTblB tbl in Tbl.m_Hash_ForeignTbl_Cash)
                    {
                        foreach (MyFldB fld in Tbl.m_FldDict_ForeignKey[tbl])
                        {
                            int ID = Rec.GetValue<int>(fld);
                            if (ID != 0 && !m_Dict[tbl].ContainsKey(ID))
                            {
                                HashDict[tbl].TryAdd(ID);
                            }
                        }
                    }
                }

                //
                // Add primary row to internal hash as well
                //
                if (Tbl.p_Tbl_Write.m_IsCashed)
                {
                    m_Dict[Tbl.p_Tbl_Write].TryAdd(Rec.p_ID, Rec);
                }
            }

            /// <summary>
            /// Runs queries to foreign-tables and adds rows to cach hash-dictionary.
            /// </summary>
            /// <param name="HashDict"></param>
            public void Prepare_Step2(MyDbB Db, MyDictionary<MyTblB, MyHashSet<int>> HashDict, IMyWorker Worker)
            {
                foreach (KeyValuePair<MyTblB, MyHashSet<int>> tup in HashDict)
                {
                    if (tup.Value.Count > 0)
                    {
                        using (MyList<MyGridRowBase> list = Db.LoadList_ByPrimaryId(tup.Key, tup.Value, Worker)) // can be cancelled
                        {
                            this.AddList(tup.Key, list);
                        }
                    }
                }

                if (HashDict != null)
                {
                    foreach (MyHashSet<int> hash in HashDict.Values)
                    {
                        hash.Clear();
                    }
                    HashDict.Clear();
                }
            }

            /// <summary>
            /// add data-container to hash
            /// </summary>
            /// <param name="Tbl"></param>
            /// <param name="List"></param>
            public void AddList(MyTblB Tbl, MyList<MyGridRowBase> List)
            {
                foreach (MyRecB rec in List)
                {
                    m_Dict[Tbl.p_Tbl_Write].TryUpdateOrAdd(rec.p_ID, rec);
                }
            }

            /// <summary>
            /// Clear internal hash 
            /// </summary>
            public void Clear()
            {
                foreach (KeyValuePair<MyTblB, MyDictionary<int, MyRecB>> tup in m_Dict)
                {
                    tup.Value.Clear();

                }

                m_Dict.Clear();
            }
        }
    }
}
