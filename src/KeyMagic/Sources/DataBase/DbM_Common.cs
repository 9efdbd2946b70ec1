/*
 * Maps each TblID_Main value to its record type, its flags and the FldID_Main fields named after
 * it, and upgrades older project files one version step at a time. It also opens new or existing
 * project databases. Both OpenStep_New and OpenStep_Existing end in _OpenStep_Common. That method
 * checks the system and user records, then scans the file through VistaDB's direct-data-access API
 * to fill row counts, calculated fields and reminder sets, and then refreshes the user rows and
 * the address cache. Lock-system matrices are read into m_DictCash when first requested and
 * written back only when marked changed. CleaningUp frees them together with the held system and
 * user records.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.Article;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using VistaDB;
using VistaDB.DDA;
using VistaDB.Provider;
using static CommonControls.MyStatusStrip;
using static KeyMagic.Sources.DataBase.MyDbMaster<KeyMagic.Sources.DataBase.TblID_Main, KeyMagic.Sources.DataBase.FldID_Main>;

namespace KeyMagic.Sources.DataBase
{
   /// <summary>
   /// Abstract base for the main project database; the table registry it builds in Init_Class must
   /// exist before any open step, because the scans and conversions look up tables and field
   /// ordinals through it.
   /// </summary>
   public abstract class DbM_Common : MyDbMaster<TblID_Main, FldID_Main>.MyDbB
   {
      /// <summary>
      /// Address cache bound to this database; it is filled at the end of _OpenStep_Common and
      /// emptied in CleaningUp.
      /// </summary>
      public MyAddress_Cache m_Address_Cache;
      /// <summary>
      /// Lock-system matrices keyed by lock-system ID, filled lazily by Matrix_Load; ID 0 is never
      /// stored here.
      /// </summary>
      public MyDictionary<int, MyLockSysMatrix> m_DictCash = new MyDictionary<int, MyLockSysMatrix>();
      //--------------------------------------------------------------------------------------------
      public DbM_Common() : base()
      {
        // The cache receives this instance, so it must be created in the constructor before any
        // open step calls m_Address_Cache.Load.
        m_Address_Cache = new MyAddress_Cache(this);
      }
      //--------------------------------------------------------------------------------------------
      public override DbFlag Flags { get { return DbFlag.HasFld_OpenCnt; } }
      /// <summary>
      /// The stamp is shared with DbM_Cluster, so the value the base class checks comes from there.
      /// </summary>
      public override string Stamp { get { return DbM_Cluster.Stamp; } }
      /// <summary>
      /// Current schema version; ConversionRequired compares the stored file version against it.
      /// </summary>
      public override Version Vers { get { return MyVers.Vers_DB; } }
      /// <summary>
      /// The System table and its Stamp, Version and OpenCnt fields tell the base class where the
      /// stamp, version and open counter are stored.
      /// </summary>
      public override TblID_Main TblID_System { get { return TblID_Main.System; } }
      public override FldID_Main FldID_Stamp { get { return FldID_Main.System_Stamp; } }
      public override FldID_Main FldID_Version { get { return FldID_Main.System_Version; } }
      public override FldID_Main FldID_OpenCnt { get { return FldID_Main.System_OpenCnt; } }
      //--------------------------------------------------------------------------------------------
      public override bool ConversionRequired(Version vers)
      {
         return vers < Vers;
      }

      //--------------------------------------------------------------------------------------------
      public override void StepupConversion(Version versOld, out Version versNew)
      {
         // Upgrade steps in ascending order, each with its source version, its target version and
         // the action to run. The last step runs an empty action, so it only moves the version to
         // 1.0.0.0.
         Tuple<string, string, Action>[] arr = {
            new Tuple<string, string, Action>("0.0.0.10", "0.0.0.11", _Conv_0_10_to_0_11),
            new Tuple<string, string, Action>("0.0.0.11", "0.0.0.12", _Conv_0_11_to_0_12),
            new Tuple<string, string, Action>("0.0.0.12", "0.0.0.13", _Conv_0_12_to_0_13),
            new Tuple<string, string, Action>("0.0.0.13", "0.0.0.14", _Conv_0_13_to_0_14),
            new Tuple<string, string, Action>("0.0.0.14", "0.0.0.15", _Conv_0_14_to_0_15),
            new Tuple<string, string, Action>("0.0.0.15", "1.0.0.0", _Conv_0_15_to_1_0)
         };
         versNew = versOld;
         foreach (Tuple<string, string, Action> t in arr)
         {
            // Version overloads ==, so this compares the component values, not the references.
            if (versNew == new Version(t.Item1))
            {
               // The conversion runs before versNew advances, so if the action throws, versNew
               // still holds the version of the last step that finished.
               t.Item3();
               versNew = new Version(t.Item2);
            }
         }
      }
      //--------------------------------------------------------------------------------------------
      public MyRecMain_System p_Rec_System
      {
         // The base property is cast through object, so the compiler does not check the
         // conversion; a RecB_System of any other type throws InvalidCastException at run time.
         get { return (MyRecMain_System)(object)RecB_System; }
         set { RecB_System = value; }
      }
      //--------------------------------------------------------------------------------------------
      public MyRecMain_User p_Rec_User { get; set; }
      //--------------------------------------------------------------------------------------------
      public override void Init_Class()
      {
         // The static lists are cleared first, so calling Init_Class again rebuilds them instead
         // of adding duplicate entries.
         MyTblMain.p_TblList_Main.Clear();
         MyTblMain.p_TblList_MainMenu.Clear();
         // Each enum value must have a case below; any value without one reaches the default
         // branch, which throws and stops initialisation.
         foreach (TblID_Main tblID in MyTools.GetEnumValues<TblID_Main>())
         {
            Type recType;
            TblFlag tblFlag = TblFlag.None;
            // The chosen flags decide where each table ends up. IsMain selects a MyTblMain_Module
            // and a place in p_TblList_Main, and IsInDb marks tables stored in the file. Test
            // tables keep TblFlag.None.
            switch (tblID)
            {
               case TblID_Main.Test:
               {
                  recType = typeof(MyRecMain_Test);
                  break;
               }
               case TblID_Main.Test_MatrixKey:
               {
                  recType = typeof(MyRecMain_Test_MatrixKey);
                  break;
               }
               case TblID_Main.Test_MatrixCyl:
               {
                  recType = typeof(MyRecMain_Test_MatrixCyl);
                  break;
               }
               case TblID_Main.Test_MatrixSuiting:
               {
                  recType = typeof(MyRecMain_Test_MatrixSuiting);
                  break;
               }
               case TblID_Main.Consolidate:
               {
                  recType = typeof(MyRecMain_Consolidate);
                  break;
               }


               case TblID_Main.System:
               {
                  recType = typeof(MyRecMain_System);
                  tblFlag = TblFlag.IsInDb;
                  break;
               }
               case TblID_Main.User:
               {
                  recType = typeof(MyRecMain_User);
                  tblFlag = TblFlag.IsInDb;
                  break;
               }
               case TblID_Main.LockSys:
               {
                  recType = typeof(MyRecMain_LockSys);
                  tblFlag = TblFlag.IsInDb | TblFlag.IsMain | TblFlag.IsInMainMenu | TblFlag.HasOpenCnt;
                  break;
               }
               case TblID_Main.Build:
               {
                  recType = typeof(MyRecMain_Build);
                  tblFlag = TblFlag.IsInDb | TblFlag.IsMain | TblFlag.IsInMainMenu | TblFlag.HasOpenCnt;
                  break;
               }
               case TblID_Main.Person:
               {
                  recType = typeof(MyRecMain_Person);
                  tblFlag = TblFlag.IsInDb | TblFlag.IsMain | TblFlag.IsInMainMenu | TblFlag.HasOpenCnt;
                  break;
               }
               case TblID_Main.Order:
               {
                  recType = typeof(MyRecMain_Order);
                  tblFlag = TblFlag.IsInDb | TblFlag.IsMain | TblFlag.IsInMainMenu | TblFlag.HasOpenCnt;
                  break;
               }
               case TblID_Main.Key:
               {
                  recType = typeof(MyRecMain_Key);
                  tblFlag = TblFlag.IsInDb | TblFlag.IsMain | TblFlag.IsInMainMenu | TblFlag.HasOpenCnt | TblFlag.HasInsDel;
                  break;
               }
               case TblID_Main.Cyl:
               {
                  recType = typeof(MyRecMain_Cyl);
                  tblFlag = TblFlag.IsInDb | TblFlag.IsMain | TblFlag.IsInMainMenu | TblFlag.HasOpenCnt | TblFlag.HasInsDel;
                  break;
               }
               case TblID_Main.Suiting:
               {
                  recType = typeof(MyRecMain_Suiting);
                  tblFlag = TblFlag.IsInDb | TblFlag.IsMain | TblFlag.HasInsDel;
                  break;
               }
               case TblID_Main.Matrix:
               {
                  recType = typeof(MyRecMain_Matrix);
                  tblFlag = TblFlag.IsInDb | TblFlag.IsMain | TblFlag.IsHidden;
                  break;
               }
               case TblID_Main.Image:
               {
                  recType = typeof(MyRecMain_Image);
                  tblFlag = TblFlag.IsInDb;
                  break;
               }
               case TblID_Main.Address:
               {
                   recType = typeof(MyRecMain_Address);
                   tblFlag = TblFlag.IsInDb;
                   break;
               }
               case TblID_Main.SortKey:
               {
                  recType = typeof(MyRecMain_SortKey);
                  tblFlag = TblFlag.IsInDb;
                  break;
               }
               case TblID_Main.CylSuiting:
               case TblID_Main.KeySuiting:
               {
                  recType = typeof(MyRecMain_Suiting);
                  tblFlag = TblFlag.IsMain;
                  break;
               }
               case TblID_Main.JourKey:
               {
                  recType = typeof(MyRecMain_JourKey);
                  tblFlag = TblFlag.IsInDb | TblFlag.IsMain | TblFlag.IsInMainMenu | TblFlag.HasOpenCnt | TblFlag.HasInsDel;
                  break;
               }
               case TblID_Main.JourCyl:
               {
                  recType = typeof(MyRecMain_JourCyl);
                  tblFlag = TblFlag.IsInDb | TblFlag.IsMain | TblFlag.IsInMainMenu | TblFlag.HasOpenCnt | TblFlag.HasInsDel;
                  break;
               }
               case TblID_Main.JourOrd:
               {
                  recType = typeof(MyRecMain_JourOrd);
                  tblFlag = TblFlag.IsInDb | TblFlag.IsMain | TblFlag.IsInMainMenu | TblFlag.HasOpenCnt | TblFlag.HasInsDel;
                  break;
               }
               case TblID_Main.JourCommon:
               {
                  // JourCommon has no record type of its own; it is still built as a module below,
                  // and ddaOpenDB expands it into the three journal tables.
                  recType = null;
                  break;
               }
               case TblID_Main.Epos:
               {
                  recType = typeof(MyRecMain_Epos);
                  tblFlag = TblFlag.IsInDb | TblFlag.IsMain | TblFlag.HasInsDel;
                  break;
               }

               // Undefined and NoTbl are registered with no record type; Undefined still becomes a
               // module because of the explicit check further down.
               case TblID_Main.Undefined:
               case TblID_Main.NoTbl:
               {
                  recType = null;
                  break;
               }

               default:
               {
                  throw new Exception();
               }
            }
            // Fields are assigned to a table by their enum name: the text before the first
            // underscore must equal the table name, so Cyl_FK_Build_ID gives "Cyl" and joins the
            // Cyl table.
            string tblStr = tblID.ToString();
            MyList<MyDbMaster<TblID_Main, FldID_Main>.MyFldB> fldList = new MyList<MyDbMaster<TblID_Main, FldID_Main>.MyFldB>();
            foreach (FldID_Main fldID in MyTools.GetEnumValues<FldID_Main>())
            {
               string fldStr = fldID.ToString();
               string p;
               // A name with no underscore (m == -1) or one that starts with an underscore (m ==
               // 0) gets an empty prefix, which never equals an enum name, so that field joins no
               // table.
               int m = fldStr.IndexOf("_");
               if (m > 0)
               {
                  p = fldStr.Substring(0, m);
               }
               else
               {
                  p = String.Empty;
               }
               if (p == tblStr)
               {
                  fldList.Add(MyFldMain.New(fldID));
               }
            }
            TblID_Main table;
            // CylSuiting and KeySuiting read the physical Suiting table, while keeping their own
            // ID and field list.
            if (tblID == TblID_Main.CylSuiting || tblID == TblID_Main.KeySuiting)
            {
               table = TblID_Main.Suiting;
            }
            else
            {
               table = tblID;
            }
            MyTblMain tbl;
            // Modules are created for every main table and for the JourCommon and Undefined IDs,
            // even though those two IDs carry no IsMain flag.
            if (((tblFlag & TblFlag.IsMain) == TblFlag.IsMain) || tblID == TblID_Main.JourCommon || tblID == TblID_Main.Undefined)
            {
               MyTblMain_Module tblMod = new MyTblMain_Module(tblID, table, recType, tblFlag, fldList);
               // Only IsMain modules enter the main list; JourCommon and Undefined become modules
               // without being added there.
               if ((tblFlag & TblFlag.IsMain) == TblFlag.IsMain)
               {
                  MyTblMain.p_TblList_Main.Add(tblMod);
               }
               // Whether a module enters the main-menu list is decided by the module's own
               // p_IsMainMenu property, not by the tblFlag checked just above.
               if (tblMod.p_IsMainMenu)
               {
                  MyTblMain.p_TblList_MainMenu.Add(tblMod);
               }
               tbl = tblMod;
            }
            else
            {
               tbl = new MyTblMain(tblID, table, recType, tblFlag, fldList);
            }
            // Every table ID that does not throw is registered, including the ones that have no
            // record type.
            Register_Tbl(tbl);
         }

         // PostInit runs once, after every table has been registered.
         MyTblMain.PostInit();
      }
      //--------------------------------------------------------------------------------------------
      public static bool IsFlagSet(LoadRecFlag Flag, LoadRecFlag Mask)
      {
         // All bits of Mask are needed: with Flag = A|B and Mask = A|C the result is false, and
         // with Mask = 0 it is always true.
         return ((Flag & Mask) == Mask);
      }
      //--------------------------------------------------------------------------------------------
      public static bool IsAnyFlagSet(LoadRecFlag Flag, LoadRecFlag Mask)
      {
         // One shared bit is enough: with Flag = A|B and Mask = A|C the result is true, and with
         // Mask = 0 it is always false.
         return ((Flag & Mask) != 0);
      }
      //--------------------------------------------------------------------------------------------
      protected MyRecMain_User NewRec_User_LoggedIn(MyCont_User_Template User_Template)
      {
         // The privilege settings come from the cluster's record for the logged-in user, not from
         // the template passed in.
         MyRecAppData_Privilege recPrivSett = DbP_Cluster.LoadRec_Privilege_User_LoggedIn();
         MyRecMain_User User = NewRec<MyRecMain_User>();
         // The project user row takes the GUID of the logged-in account; _OpenStep_Common and
         // OpenStep_Existing match on that GUID.
         User.p_Guid = DbP_Cluster.User_LoggedIn.p_Guid;
         // The record receives clones of the template and of the privileges, not the objects that
         // were passed in.
         User.p_Container.p_Template = User_Template.Clone();
         User.p_Container.p_Privilege = recPrivSett.p_Container.p_Privilege.Clone();
         return User;
      }


      //--------------------------------------------------------------------------------------------
      private void _DDA_ScanCyl(IVistaDBTable VistaTbl)
      {
         // Column ordinals are resolved once before the loop, so each row is read by position.
         int FK_ID = MyFldMain.Get(FldID_Main.Cyl_ID).p_OrdinalNumber;
         int FK_Status = MyFldMain.Get(FldID_Main.Cyl_Status).p_OrdinalNumber;
         int FK_QTY = MyFldMain.Get(FldID_Main.Cyl_Quantity).p_OrdinalNumber;
         int FK_QTY_KEYA = MyFldMain.Get(FldID_Main.Cyl_KeyQuantityA).p_OrdinalNumber;
         int FK_QTY_KEYB = MyFldMain.Get(FldID_Main.Cyl_KeyQuantityB).p_OrdinalNumber;
         int FK_Build_ID = MyFldMain.Get(FldID_Main.Cyl_FK_Build_ID).p_OrdinalNumber;
         int FK_Order_ID = MyFldMain.Get(FldID_Main.Cyl_FK_Order_ID).p_OrdinalNumber;
         int FK_SuitingA_ID = MyFldMain.Get(FldID_Main.Cyl_FK_SuitingA_ID).p_OrdinalNumber;
         int FK_SuitingB_ID = MyFldMain.Get(FldID_Main.Cyl_FK_SuitingB_ID).p_OrdinalNumber;
         int FK_ReminderDate = MyFldMain.Get(FldID_Main.Cyl_ReminderDate).p_OrdinalNumber;
         // now is taken once, so every row is compared against the same moment.
         DateTime now = DateTime.Now;
         MyHashSet<int> hashSet = new MyHashSet<int>();
         // The scan walks the table from the first row until EndOfTable; Next must run on every
         // pass, or the loop never ends.
         VistaTbl.First();
         while (!VistaTbl.EndOfTable)
         {
            // The ID, quantity, key quantity, status and reminder date columns are cast without a
            // null check, so every row must hold a value in them.
            int ID = (int)VistaTbl.CurrentRow[FK_ID].Value;
            // A null foreign key is passed as 0; for example, a cylinder with no order reaches
            // Insert_Cyl with an order ID of 0.
            MyCalcFld.Insert_Cyl(ID,
               VistaTbl.CurrentRow[FK_Build_ID].Value == null ? 0 : (int)VistaTbl.CurrentRow[FK_Build_ID].Value,
               VistaTbl.CurrentRow[FK_Order_ID].Value == null ? 0 : (int)VistaTbl.CurrentRow[FK_Order_ID].Value,
               VistaTbl.CurrentRow[FK_SuitingA_ID].Value == null ? 0 : (int)VistaTbl.CurrentRow[FK_SuitingA_ID].Value,
               VistaTbl.CurrentRow[FK_SuitingB_ID].Value == null ? 0 : (int)VistaTbl.CurrentRow[FK_SuitingB_ID].Value,
               (int)VistaTbl.CurrentRow[FK_QTY].Value,
               (int)VistaTbl.CurrentRow[FK_QTY_KEYA].Value,
               (int)VistaTbl.CurrentRow[FK_QTY_KEYB].Value,
               (Status)VistaTbl.CurrentRow[FK_Status].Value);
            // A reminder date that equals or precedes the scan time marks the row as due.
            if ((DateTime)VistaTbl.CurrentRow[FK_ReminderDate].Value <= now)
            {
               hashSet.Add(ID);
            }

            VistaTbl.Next();
         }

         // Each scan hands MyReminder one set of due IDs per table.
         MyReminder.AddHash(TblID_Main.Cyl, hashSet);
      }

      //--------------------------------------------------------------------------------------------
      private void _DDA_ScanKey(IVistaDBTable VistaTbl)
      {
         // Same pattern as _DDA_ScanCyl. The deposit column is unboxed as float, so its stored
         // value must be a single-precision float, not a double.
         int FK_ID = MyFldMain.Get(FldID_Main.Key_ID).p_OrdinalNumber;
         int FK_Status = MyFldMain.Get(FldID_Main.Key_Status).p_OrdinalNumber;
         int FK_QTY = MyFldMain.Get(FldID_Main.Key_Quantity).p_OrdinalNumber;
         int FK_Deposit = MyFldMain.Get(FldID_Main.Key_Deposit).p_OrdinalNumber;
         int FK_Person_ID = MyFldMain.Get(FldID_Main.Key_FK_Person_ID).p_OrdinalNumber;
         int FK_Order_ID = MyFldMain.Get(FldID_Main.Key_FK_Order_ID).p_OrdinalNumber;
         int FK_Suiting_ID = MyFldMain.Get(FldID_Main.Key_FK_Suiting_ID).p_OrdinalNumber;
         int FK_Epos_ID = MyFldMain.Get(FldID_Main.Key_FK_Epos_ID).p_OrdinalNumber;
         int FK_ReminderDate = MyFldMain.Get(FldID_Main.Key_ReminderDate).p_OrdinalNumber;
         DateTime now = DateTime.Now;
         MyHashSet<int> hashSet = new MyHashSet<int>();
         VistaTbl.First();
         while (!VistaTbl.EndOfTable)
         {
            // The person, order, suiting and Epos foreign keys fall back to 0 when null; quantity,
            // deposit and status must be present.
            int ID = (int)VistaTbl.CurrentRow[FK_ID].Value;
            MyCalcFld.Insert_Key(ID,
               VistaTbl.CurrentRow[FK_Person_ID].Value == null ? 0 : (int)VistaTbl.CurrentRow[FK_Person_ID].Value,
               VistaTbl.CurrentRow[FK_Order_ID].Value == null ? 0 : (int)VistaTbl.CurrentRow[FK_Order_ID].Value,
               VistaTbl.CurrentRow[FK_Suiting_ID].Value == null ? 0 : (int)VistaTbl.CurrentRow[FK_Suiting_ID].Value,
               VistaTbl.CurrentRow[FK_Epos_ID].Value == null ? 0 : (int)VistaTbl.CurrentRow[FK_Epos_ID].Value,
               (int)VistaTbl.CurrentRow[FK_QTY].Value,
               (float)VistaTbl.CurrentRow[FK_Deposit].Value,
               (Status)VistaTbl.CurrentRow[FK_Status].Value);
            if ((DateTime)VistaTbl.CurrentRow[FK_ReminderDate].Value <= now)
            {
               hashSet.Add(ID);
            }

            VistaTbl.Next();
         }
         MyReminder.AddHash(TblID_Main.Key, hashSet);
      }

      //--------------------------------------------------------------------------------------------
      private void _DDA_ScanPers(IVistaDBTable VistaTbl)
      {
         // Persons have no calculated fields, so only the ID and the reminder date are read.
         int FK_ID = MyFldMain.Get(FldID_Main.Person_ID).p_OrdinalNumber;
         int FK_ReminderDate = MyFldMain.Get(FldID_Main.Person_ReminderDate).p_OrdinalNumber;
         DateTime now = DateTime.Now;
         MyHashSet<int> hashSet = new MyHashSet<int>();
         VistaTbl.First();
         while (!VistaTbl.EndOfTable)
         {
            int ID = (int)VistaTbl.CurrentRow[FK_ID].Value;
            // Due persons are collected exactly like keys and cylinders, using the same
            // at-or-before test.
            if ((DateTime)VistaTbl.CurrentRow[FK_ReminderDate].Value <= now)
            {
               hashSet.Add(ID);
            }

            VistaTbl.Next();
         }

         MyReminder.AddHash(TblID_Main.Person, hashSet);
      }

      //--------------------------------------------------------------------------------------------
      private void ddaOpenDB()
      {
         // The direct-data-access work runs inside a MyDbJob; a failure comes back through
         // job.IsSuccess and is rethrown after ExecuteJob.
         MyDbJob job = new MyDbJob(() => {

            // Pooled connections are cleared first, so that no pooled connection keeps the file
            // open when it is opened in exclusive mode below.
            VistaDBConnection.ClearAllPools();
            using (IVistaDBDDA VistaDDA = VistaDBEngine.Connections.OpenDDA())
            {
               using (IVistaDBDatabase VistaDB = VistaDDA.OpenDatabase(m_FileName, VistaDBDatabaseOpenMode.ExclusiveReadWrite, null))
               {
                  // Only tables in the main-menu list are counted and scanned.
                  foreach (MyTblMain_Module tbl in MyTblMain.p_TblList_MainMenu)
                  {
                     MyTblMain_Module[] trTbl;
                     // JourCommon has no physical table, so it is replaced by the key, cylinder
                     // and order journal tables.
                     if (tbl.p_TblID == TblID_Main.JourCommon)
                     {
                        trTbl = new MyTblMain_Module[] { MyTblMain.p_JourKey, MyTblMain.p_JourCyl, MyTblMain.p_JourOrd };
                     }
                     else
                     {
                        trTbl = new MyTblMain_Module[] { tbl };
                     }
                     foreach(MyTblMain_Module vTbl in trTbl)
                     {
                        // The true, true arguments open the table exclusively and read-only;
                        // ddaBlockInsert passes false as the last argument because it writes rows.
                        using (IVistaDBTable VistaTbl = VistaDB.OpenTable(vTbl.p_DbName_Write,true, true))
                        {

                           // The row count is recorded against the menu entry tbl; for JourCommon
                           // this happens once for each of the three journal tables.
                           MyCount.Add(tbl, (int)VistaTbl.RowCount);
                           // Only the Person, Key and Cyl tables are scanned row by row; every
                           // other table contributes only its count.
                           switch (tbl.p_TblID)
                           {
                              case TblID_Main.Person:
                                 _DDA_ScanPers(VistaTbl);
                                 break;
                              case TblID_Main.Key:
                                 _DDA_ScanKey(VistaTbl);
                                 break;
                              case TblID_Main.Cyl:
                                 _DDA_ScanCyl(VistaTbl);
                                 break;
                           }
                        }
                     }
                  }
               }
            }

            return null;
         });
         ExecuteJob(job);
         // The job's message is rethrown as a plain Exception, which makes _OpenStep_Common fail
         // as well.
         if (!job.IsSuccess)
         {
            throw new Exception(job.m_ErrMsg);
         }
      }

      //--------------------------------------------------------------------------------------------
      public void ddaBlockInsert(MyTblB tbl, MyList<MyRecB> recs)
      {
         // A null or empty list returns before any connection is opened.
         if (recs == null || recs.Count == 0)
         { return; }
         MyDbJob job = new MyDbJob(() => {

            // Pools are cleared for the same reason as in ddaOpenDB: the database is opened in
            // exclusive read-write mode.
            VistaDBConnection.ClearAllPools();
            using (IVistaDBDDA VistaDDA = VistaDBEngine.Connections.OpenDDA())
            {
               using (IVistaDBDatabase VistaDatabase = VistaDDA.OpenDatabase(m_FileName, VistaDBDatabaseOpenMode.ExclusiveReadWrite, null))
               {
                  using (IVistaDBTable VistaTbl = VistaDatabase.OpenTable(tbl.p_DbName_Write, true, false))
                  {
                     // The primary key and the timestamp are left to the database to fill. Where
                     // is evaluated lazily, so the filter runs again for each record.
                     IEnumerable<MyFldB> insFlds = tbl.p_FldList_InDb.Where(x => !x.p_IsPrimaryKey && !x.p_IsTimeStamp);
                     foreach (MyRecB rec in recs)
                     {
                        // Insert starts a new row; the values are written into CurrentRow, and
                        // Post commits them.
                        VistaTbl.Insert();
                        IVistaDBRow VistaRow = VistaTbl.CurrentRow;
                        foreach (MyFldB fld in insFlds)
                        {
                           // Auto-date fields are set on the record itself, so after the call the
                           // record holds the same time that was written to the file.
                           if (fld.p_TypeClass == FldTypeClass.DateTime_Auto)
                           {
                              rec.SetValue(fld, DateTime.Now);
                           }
                           object value = rec.GetSqlValue(fld);
                           // DBNull from GetSqlValue becomes a plain null before it is assigned to
                           // the DDA row value.
                           if (value == DBNull.Value)
                           {
                              value = null;
                           }
                           VistaRow[fld.p_OrdinalNumber].Value = value;
                        }

                        VistaTbl.CurrentRow = VistaRow;
                        // Post must come before the read-back below, because only then does the
                        // row hold the key and timestamp the database generated.
                        VistaTbl.Post();
                        // The generated primary key and timestamp are copied into each record, so
                        // the caller's records match the inserted rows.
                        if (tbl.p_PrimaryKey != null)
                        {
                           rec.SetValue(tbl.p_PrimaryKey, VistaTbl.CurrentRow[tbl.p_PrimaryKey.p_OrdinalNumber].Value);
                        }
                        if (tbl.p_TimeStamp != null)
                        {
                           rec.SetValue(tbl.p_TimeStamp, VistaTbl.CurrentRow[tbl.p_TimeStamp.p_OrdinalNumber].Value);
                        }
                     }
                  }
               }
            }
            return null;
         });
         ExecuteJob(job);
         if (!job.IsSuccess)
         {
            throw new Exception(job.m_ErrMsg);
         }
      }

      //--------------------------------------------------------------------------------------------
      private MyDbResult _OpenStep_Common()
      {
         // A missing system record or user record gives Err before the file is touched.
         if (p_Rec_System == null)
         { return MyDbResult.Err; }
         // The user record must also belong to an account the cluster reports as logged in.
         if (p_Rec_User == null || !DbP_Cluster.IsUserLoggedIn(p_Rec_User.p_Guid))
         { return MyDbResult.Err; }
         // Opening fails unless HasRec_IsNull reports a SortKey row for the lock-system field;
         // OpenStep_New inserts a sort key with lock-system ID 0 before it gets here.
         if (!HasRec_IsNull(MyTblMain.p_SortKey, FldID_Main.SortKey_FK_LockSys_ID))
         { return MyDbResult.Err; }
         // Counts, calculated fields and reminders are gathered before the limit is checked below,
         // and user rows are refreshed only after that check.
         ddaOpenDB();
         // When the limit is reached, a LimitReached result with its message is returned, and
         // neither the user rows nor the address cache are loaded.
         if (MyLimit.Limit_Reached)
         {
            return new MyDbResult(DbResult.LimitReached,MyLimit.Str_OpenProject_LimitReached);
         }

         // Each project user row is matched to a cluster account by GUID; rows with no matching
         // account are left unchanged.
         foreach (MyRecMain_User rec in LoadList_All(MyTblMain.p_User))
         {
            MyRecAppData_User recUser = DbP_Cluster.GetRec_User(rec.p_Guid);
            if (recUser != null)
            {
               bool Change = false;
               bool IsMe = (rec.p_Guid == p_Rec_User.p_Guid);
               // A renamed account updates the stored last-login name for any user, not only for
               // the current one.
               if (recUser.p_Name != rec.p_LastLoginName)
               {
                  rec.p_LastLoginName = recUser.p_Name;
                  Change = true;
               }

               // The current user's row always gets a new access time, so Change is always true
               // for that row.
               if (IsMe)
               {
                  rec.p_LastAccess = DateTime.Now;
                  Change = true;
               }


               // A row is written only when the name or the access time changed.
               if (Change)
               {
                  rec.UpdateRec();
                  if (IsMe)
                  {
                     // The current user's held record is replaced by the row that was just
                     // updated, so later code works with the loaded instance.
                     p_Rec_User = rec;
                  }
               }

            }
         }
         // The address cache is loaded last, only after every check has passed.
         m_Address_Cache.Load();
         return MyDbResult.OK;
      }
      //--------------------------------------------------------------------------------------------
      public override MyDbResult OpenStep_New(params object[] Arg)
      {
         // Parameters are found by type, not by position, so the caller can pass them in any
         // order.
         MyCont_AllUser_Template AllUser_Template = MyTools.FindParam<MyCont_AllUser_Template>(Arg);
         MyCont_User_Template User_Template = MyTools.FindParam<MyCont_User_Template>(Arg);
         
         // Both templates are required; if either one is missing, Err is returned before anything
         // is written.
         if (AllUser_Template == null || User_Template == null)
         { return MyDbResult.Err; }

         // The system record is inserted first and keeps a clone of the all-user template.
         MyRecMain_System recSystem = NewRec<MyRecMain_System>();
         recSystem.p_Container.p_Template = AllUser_Template.Clone();
         recSystem.InsertRec();
         // p_Rec_System and p_Rec_User are set before _OpenStep_Common, which rejects the open
         // when either is null.
         p_Rec_System = recSystem;
         p_Rec_User = NewRec_User_LoggedIn(User_Template);
         p_Rec_User.InsertRec();
         // A sort key with lock-system ID 0 is inserted; this is the row _OpenStep_Common checks
         // for through HasRec_IsNull.
         NewRec_SortKey(0).InsertRec();

         // A new project has no lock systems, so the cache is only cleared here; OpenStep_Existing
         // refills it from the LockSys table.
         MyLockSys_Cache.Clear();
         //Im Memory Cache erstellen
         MyDbResult result = _OpenStep_Common();
         // Any result other than OK from the common step is passed back unchanged.
         if (result.m_Result != DbResult.OK)
         { return result; }

         return MyDbResult.OK;
      }








      //--------------------------------------------------------------------------------------------
      private void _Conv_0_10_to_0_11()
      {
         // Adds the OpenCnt integer column to the System table, using the table name built by
         // MakeTblName.
         DDA_AddColumn_int(MyTblB.MakeTblName(TblID_Main.System), FldID_Main.System_OpenCnt.ToString(), 1);
      }
      //--------------------------------------------------------------------------------------------
      private void _Conv_0_11_to_0_12()
      {
         // The Epos table is created with exactly these columns; its lock-system reference is
         // added separately afterwards.
         MyList<MyFldMain> flds = MyFldMain.GetList(new FldID_Main[] {
            FldID_Main.Epos_ID,
            FldID_Main.Epos_Timestamp,
            FldID_Main.Epos_GUID,
            FldID_Main.Epos_FK_LockSys_ID,
            FldID_Main.Epos_Status,
            FldID_Main.Epos_MediaType,
            FldID_Main.Epos_ImportDate,
            FldID_Main.Epos_Container
         });
         // The table, its lock-system reference, the new Key column and the Key-to-Epos reference
         // are created in that order. Each reference is added only after its column exists.
         CreateTable(MyTblMain.p_Epos, flds);
         CreateReferences(MyTblMain.p_Epos, new MyFldB[] { MyRecMain_Epos.Fld_LockSys_ID });
         AddColumn(MyTblMain.p_Key, new MyFldB[] { MyRecMain_Key.Fld_Epos_ID });
         CreateReferences(MyTblMain.p_Key, new MyFldB[] { MyRecMain_Key.Fld_Epos_ID });

         // Epos IDs are grouped by lock-system ID and then by media type, so each lock system gets
         // one Epos record per media type.
         MyDictionary<int, MyDictionary<EposMediaType, int>> KeyIdEposes = new MyDictionary<int, MyDictionary<EposMediaType, int>>();
         // Keys with lock-system ID 0 are skipped, so no Epos record is created for them.
         foreach(MyRecMain_Key rec in DbM_Cluster.M.LoadList_NotEqual(MyTblMain.p_Key, MyRecMain_Key.Fld_LockSys_ID, 0))
         {
            MyArt art = rec.ArtItem.Art;
            // Only keys whose article has a fixed Epos description are linked; the other keys keep
            // their new column empty.
            if (art.HasFixEposDesc)
            {
               MyDictionary<EposMediaType, int> EposIdesHosp;
               // For example, three keys in lock system 5, two of media type X and one of type Y,
               // lead to two Epos records, and the two X keys share one ID.
               if (!KeyIdEposes.TryGetValue(rec.p_LockSysID, out EposIdesHosp))
               {
                  EposIdesHosp = new MyDictionary<EposMediaType, int>();
                  KeyIdEposes.Add(rec.p_LockSysID, EposIdesHosp);
               }

               int EposId;
               // An Epos record is inserted only when this lock-system and media-type pair is
               // first met, and its new ID is remembered for later keys.
               if (!EposIdesHosp.TryGetValue(art.EposMediaType, out EposId))
               {
                  MyRecMain_Epos recEpos = DbM_Cluster.M.NewRec_Epos(rec.p_LockSysID, art.EposMediaType);
                  recEpos.InsertRec(InsFlag.No_Event);
                  EposId = recEpos.p_ID;
                  EposIdesHosp.Add(art.EposMediaType, EposId);
               }

               // Inserts and updates run with the No_Event flag during conversion.
               rec.p_EposID = EposId;
               rec.UpdateRec(UpdFlag.No_Event);
            }

         }
      }
      //--------------------------------------------------------------------------------------------
      private void _Conv_0_12_to_0_13()
      {
         MyList<MyFldMain> flds = MyFldMain.GetList(new FldID_Main[] {
            FldID_Main.Address_ID,
            FldID_Main.Address_GUID,
            FldID_Main.Address_Container,
            FldID_Main.Address_Timestamp,
            FldID_Main.Address_Logo
         });
         CreateTable(MyTblMain.p_Address, flds);
      }
      //--------------------------------------------------------------------------------------------
      private void _Conv_0_13_to_0_14()
      {
         // Maps each new media type to the old type it replaces; several new types, such as
         // LegicAdvant and LegicPrime, can share one old type.
         MyDictionary<EposMediaType, EposMediaType> ev = new MyDictionary<EposMediaType, EposMediaType>()
         {
                  { EposMediaType.MasterA_LegicAdvant, EposMediaType.Old_MasterA_Legic },
                  { EposMediaType.MasterA_LegicPrime, EposMediaType.Old_MasterA_Legic },
                  { EposMediaType.MasterA_MifareDesfire, EposMediaType.Old_MasterA_Mifare },
                  { EposMediaType.MasterB_LegicAdvant, EposMediaType.Old_MasterB_Legic },
                  { EposMediaType.MasterB_LegicPrime, EposMediaType.Old_MasterB_Legic },
                  { EposMediaType.MasterB_MifareDesfire, EposMediaType.Old_MasterB_Mifare },
                  { EposMediaType.MasterT_LegicAdvant, EposMediaType.Old_MasterT_Legic },
                  { EposMediaType.MasterT_MifareDesfire, EposMediaType.Old_MasterT_Mifare },
                  { EposMediaType.SCC1_LegicAdvant, EposMediaType.Old_SecCard_C1_Legic },
                  { EposMediaType.SCC1_LegicPrime, EposMediaType.Old_SecCard_C1_Legic },
                  { EposMediaType.SCC2_LegicAdvant, EposMediaType.Old_SecCard_C2_Legic },
                  { EposMediaType.SCC2_LegicPrime, EposMediaType.Old_SecCard_C2_Legic },
                  { EposMediaType.SCC_MifareDesfire, EposMediaType.Old_SecCard_C_Mifare },
                  { EposMediaType.User_AllTechnologies, EposMediaType.Old_User }
         };

         // Each Epos record is split by the media types of the keys that point to it.
         foreach (MyRecMain_Epos recEpos in DbM_Cluster.M.LoadList_All(MyTblMain.p_Epos))
         {
            // Epos records with lock-system ID 0 are deleted outright; keys that still point to
            // one are not touched here.
            if (recEpos.p_LockSysID == 0)
            {
               recEpos.DeleteRec(DelFlag.No_Event);
            }
            else
            {
               // IsFirst turns true once this Epos record has been reused for one of its new
               // types. After that, every further new type gets a freshly inserted record.
               bool IsFirst = false;
               MyDictionary<EposMediaType, Tuple<int, MyList<MyRecMain_Key>>> NewEposTyes = new MyDictionary<EposMediaType, Tuple<int, MyList<MyRecMain_Key>>>();
               // The keys pointing at this Epos record are grouped by the media type they should
               // now have.
               foreach (MyRecMain_Key recKey in DbM_Cluster.M.LoadList_Equal(MyTblMain.p_Key, FldID_Main.Key_FK_Epos_ID, recEpos.p_ID))
               {
                  EposMediaType newEposType = EposMediaType.Undefined;
                  MyArtItem artItem = recKey.ArtItem;
                  // A key keeps a real type only if it belongs to the same lock system as the
                  // record and its article has no error; otherwise it falls into the Undefined
                  // group.
                  if ((recKey.p_LockSysID == recEpos.p_LockSysID) && !artItem.OnError)
                  {
                     newEposType = recKey.EposMediaType_Article;
                  }

                  Tuple<int, MyList<MyRecMain_Key>> eposKeys;
                  // Each new type gets its Epos ID once, and every later key of that type joins
                  // the same group.
                  if (!NewEposTyes.TryGetValue(newEposType, out eposKeys))
                  {
                     int EposId;
                     // Keys in the Undefined group are given Epos ID 0 and no record.
                     if (newEposType == EposMediaType.Undefined)
                     {
                        EposId = 0;
                     }
                     else
                     {
                        EposMediaType OldEposType;
                        // The existing record is reused only for the first new type whose old type
                        // equals the record's current media type. For example, an
                        // Old_MasterA_Legic record holding LegicAdvant and LegicPrime keys keeps
                        // the type met first, and the other type gets a new record.
                        if (IsFirst ||
                            !ev.TryGetValue(newEposType, out OldEposType) ||
                            OldEposType != recEpos.p_MediaType)

                        {
                           MyRecMain_Epos recNewEpos = DbM_Cluster.M.NewRec_Epos(recEpos.p_LockSysID, newEposType);
                           recNewEpos.InsertRec(InsFlag.No_Event);
                           EposId = recNewEpos.p_ID;
                        }
                        else
                        {
                           // Reusing the record rewrites its media type in place and keeps its ID.
                           recEpos.p_MediaType = newEposType;
                           recEpos.UpdateRec(UpdFlag.No_Event);
                           EposId = recEpos.p_ID;
                           IsFirst = true;
                        }
                     }
                     eposKeys = Tuple.Create(EposId, new MyList<MyRecMain_Key>());
                     NewEposTyes.Add(newEposType, eposKeys);
                  }
                  eposKeys.Item2.Add(recKey);
               }
               // Keys are updated only after all groups are formed, so the ID chosen for each
               // group is final before any key is written.
               foreach (Tuple<int, MyList<MyRecMain_Key>> tuplEposKey in NewEposTyes.Values)
               {
                  foreach (MyRecMain_Key recKey in tuplEposKey.Item2)
                  {
                     recKey.p_EposID = tuplEposKey.Item1;
                     recKey.UpdateRec( UpdFlag.No_Event);
                  }
               }
            }
         }
      }
      //--------------------------------------------------------------------------------------------
      private void _Conv_0_14_to_0_15()
      {
         // Every old media type, so that any Epos record still holding one after the previous step
         // is removed.
         MyHashSet<EposMediaType> delEposTypes = new MyHashSet<EposMediaType>()
         {
            EposMediaType.Old_MasterA_Legic,
            EposMediaType.Old_MasterA_Legic,
            EposMediaType.Old_MasterA_Mifare,
            EposMediaType.Old_MasterB_Legic,
            EposMediaType.Old_MasterB_Legic,
            EposMediaType.Old_MasterB_Mifare,
            EposMediaType.Old_MasterT_Legic,
            EposMediaType.Old_MasterT_Mifare,
            EposMediaType.Old_SecCard_C1_Legic,
            EposMediaType.Old_SecCard_C1_Legic,
            EposMediaType.Old_SecCard_C2_Legic,
            EposMediaType.Old_SecCard_C2_Legic,
            EposMediaType.Old_SecCard_C_Mifare,
            EposMediaType.Old_User
         };

         // Only the Epos rows themselves are deleted; the keys are not changed in this step.
         foreach (MyRecMain_Epos recEpos in DbM_Cluster.M.LoadList_All(MyTblMain.p_Epos))
         {
            if (delEposTypes.Contains(recEpos.p_MediaType))
            {
               recEpos.DeleteRec(DelFlag.No_Event);
            }
         }
      }
      //--------------------------------------------------------------------------------------------
      private void _Conv_0_15_to_1_0()
      {
         
      }

      //--------------------------------------------------------------------------------------------
      public override MyDbResult OpenStep_Existing(params object[] Arg)
      {
         // The current user is looked up by the GUID of the logged-in account.
         p_Rec_User = LoadRec_Equal_First<MyRecMain_User>(FldID_Main.User_GUID, DbP_Cluster.User_LoggedIn.p_Guid);
         // An account not yet in this project must be added from a template the user picks in a
         // dialog.
         if (p_Rec_User == null)
         {
            //Akktuellen Benutzer ist im DB nicht registriert, er muß aus der RefDB hinzugefügt werden

            MyDlgData_OpenProj dlgData = new MyDlgData_OpenProj(m_FileName);
            // The waiting status strip is suspended while the dialog is shown.
            Program.MainForm.OnWaitStatusStrip_Suspend();
            // If the dialog closes with anything other than OK, the open is cancelled and nothing
            // is written.
            if (MyDlg_OpenProj.ShowDlg(dlgData) != DialogResult.OK)
            { return MyDbResult.Cancled; }
            Program.MainForm.OnWaitStatusStrip_Resume();

            // The template comes either from a user record inside the project or from a light
            // template record that is resolved through DbP_Cluster.
            MyCont_User_Template templ = null;
            if (dlgData.p_TemplateRef != null)
            {
               MyRecMain_User recUser = dlgData.p_TemplateRef as MyRecMain_User;
               if (recUser != null)
               {
                  templ = recUser.p_Container.p_Template;
               }
               else
               {
                  MyRecProgSett_Template_Light recTempl = dlgData.p_TemplateRef as MyRecProgSett_Template_Light;
                  if (recTempl != null)
                  {
                     MyRecAppData_Template recAppData = DbP_Cluster.LoadRec_Template(recTempl.p_Guid);
                     if (recAppData != null)
                     {
                        templ = recAppData.p_Container.p_User_Template;
                     }
                  }
               }
            }
            // If neither source produced a template, the open fails with Err.
            if (templ == null)
            { return MyDbResult.Err; }

            // The new user row is inserted before _OpenStep_Common, which needs it to pass its
            // logged-in check.
            p_Rec_User = NewRec_User_LoggedIn(templ);
            p_Rec_User.InsertRec();
         }

         //ab hier ist Benutzer registriert
         MyDbResult result = _OpenStep_Common();
         // On failure, the lock-system cache and the suitings are not rebuilt.
         if (!result.IsSuccess)
         { return result; }

         // The lock-system cache is refilled by replaying an insert event for each LockSys row.
         MyLockSys_Cache.Clear();
         foreach (MyGridRowBase rec in LoadList_All(MyTblMain.p_LockSys))
         {
             MyLockSys_Cache.OnEvent_Ins((MyRecB)rec, InsFlag.None);
         }

         // Suitings are populated last, after the lock-system cache has been refilled.
         MyUniqueSuiting.Populate();

         return MyDbResult.OK;
      }

      //--------------------------------------------------------------------------------------------
      public override void CleaningUp()
      {
         // The held system and user records are released first; any later open step sets them
         // again.
         p_Rec_System = null;
         p_Rec_User = null;
         // Cached matrices are freed without saving, so changes not yet written by Matrix_Save or
         // Matrix_Save_All are dropped.
         Matrix_CleanUp();
         m_Address_Cache.Clear();
         // The base class cleanup runs last, after the local caches are emptied.
         base.CleaningUp();
      }
      //--------------------------------------------------------------------------------------------
      public static bool IsFlagSet(RecFlag Flag, RecFlag Mask)
      {
         // Same rule as the LoadRecFlag overload: true only when every bit of Mask is set in Flag.
         return ((Flag & Mask) == Mask);
      }
      //--------------------------------------------------------------------------------------------
      public MyRecMain_SortKey NewRec_SortKey(int LockSysID)
      {
         MyRecMain_SortKey recSortKey = NewRec<MyRecMain_SortKey>();
         recSortKey.p_LockSysID = LockSysID;
         // Both sort keys start from the same first value that MyUserSort returns.
         recSortKey.p_SortKey_K = recSortKey.p_SortKey_C = MyUserSort.First();
         return recSortKey;
      }
      //--------------------------------------------------------------------------------------------
      public MyLockSysMatrix Matrix_Load(int LockSysID, IMyWorker Worker)
      {
         MyLockSysMatrix Matrix;
         // Lock-system ID 0 returns null and is neither queried nor cached.
         if (LockSysID == 0)
         {
            Matrix = null;
         }
         else
         if (!m_DictCash.TryGetValue(LockSysID, out Matrix))
         {

            // On a cache miss, the matrix blob of this lock system is read once. A value that is
            // not a byte array reaches the constructor as null.
            Matrix = new MyLockSysMatrix(ExecuteScalar(
                  SqlFormat("SELECT {0} FROM {1} WHERE {2} = @0",
                     FldID_Main.Matrix_Data, TblID_Main.Matrix, FldID_Main.Matrix_FK_LockSys_ID),
                  new MyVistaParam("@0", LockSysID)) as byte[]);
            // Later calls return the same instance, so changes made through it accumulate until it
            // is saved.
            m_DictCash.Add(LockSysID, Matrix);
         }
         return Matrix;
      }
      //--------------------------------------------------------------------------------------------
      public MyLockSysMatrix Matrix_Load(int LockSysID)
      {
         return Matrix_Load(LockSysID, null);
      }
      //--------------------------------------------------------------------------------------------
      public void Matrix_Save_All()
      {
         // Every cached matrix is passed to Matrix_Save, which writes only those marked changed.
         foreach (KeyValuePair<int, MyLockSysMatrix> kvp in m_DictCash)
         {
            Matrix_Save(kvp.Value, kvp.Key);
         }
      }
      //--------------------------------------------------------------------------------------------
      public void Matrix_Save(MyLockSysMatrix Matrix, int LockSysID)
      {
         // Nothing is written for ID 0 or for a matrix whose MatrixChanged flag is false.
         if (LockSysID != 0 && Matrix.MatrixChanged)
         {
            // The serialized matrix replaces the stored blob of this lock system's row.
            ExecuteNonQuery(
               SqlFormat("UPDATE {0} SET {1} = @1 WHERE {2} = @0",
                  TblID_Main.Matrix, FldID_Main.Matrix_Data, FldID_Main.Matrix_FK_LockSys_ID),
                  new MyVistaParam("@0", LockSysID),
                  new MyVistaParam("@1", Matrix.ConvertToByteArray()));
            // Clearing the flag after the write means a second save with no new change does not
            // touch the database.
            Matrix.MatrixChanged = false;
         }
      }
      //--------------------------------------------------------------------------------------------
      public void Matrix_ClearCrossesAndSave(int LockSysID)
      {
         // Loading may read the matrix from the database and add it to the cache, so the cleared
         // state stays cached afterwards.
         MyLockSysMatrix Matrix = Matrix_Load(LockSysID);
         if (Matrix != null)
         {
            // The matrix is written only if MatrixChanged is set after ClearCrosses.
            Matrix.ClearCrosses();
            Matrix_Save(Matrix, LockSysID);
         }
      }
      //--------------------------------------------------------------------------------------------
      public void Matrix_CleanUp()
      {
         // Each matrix frees its memory before the dictionary drops it.
         foreach (KeyValuePair<int, MyLockSysMatrix> kvp in m_DictCash)
         {
            kvp.Value.FreeMemory();
         }
         // Once the cache is empty, the next Matrix_Load reads the matrix from the database again.
         m_DictCash.Clear();
      }
      //--------------------------------------------------------------------------------------------
   }
}
