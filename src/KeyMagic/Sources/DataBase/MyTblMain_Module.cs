/*
 * Holds the per-table settings and field-list rules for one main database table. The constructor
 * fixes the table's layout, icons and menu/import flags from its table id. The list builders
 * choose which fields a table offers for each list type: explicit fixed lists for connections,
 * imports and defaults, and a filtered walk over the whole field catalogue for everything else.
 * Sort keys for user-ordered rows come from MyUserSort and DbM_Cluster.M.New_SortKey_Next. The
 * current record id, the active sort and the saved grid columns are all read and written through
 * p_Module, the container found in the current user's template. DbM_Cluster.M must therefore have
 * a user record loaded before any of those members run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using CommonClasses;
using CommonControls;
using KeyMagic.Properties;
using System.Windows.Forms;
using System.Drawing;
using static KeyMagic.Sources.DataBase.MyDbMaster<KeyMagic.Sources.DataBase.TblID_Main, KeyMagic.Sources.DataBase.FldID_Main>;
using DbMain = KeyMagic.Sources.DataBase.MyDbMaster<KeyMagic.Sources.DataBase.TblID_Main, KeyMagic.Sources.DataBase.FldID_Main>;

namespace KeyMagic.Sources.DataBase
{
  /// <summary>
  /// Adds presentation settings to MyTblMain that are fixed at construction. Mutable UI state
  /// (current record, sort and grid columns) is not kept on this object; it is reached through
  /// p_Module on every access.
  /// </summary>
  public class MyTblMain_Module : MyTblMain
  {
    /// <summary>
    /// Layout of this table's main view. It stays LayoutID.Unknown for Suiting and JourCommon and
    /// for any id without a constructor case; JourCommon resolves its layout at read time in
    /// p_MainLayID instead.
    /// </summary>
    LayoutID m_MainLayID;

    /// <summary>
    /// Set true only for LockSys, Person, Build, Order, Key, Cyl and JourCommon; read through the
    /// static IsMainMenu.
    /// </summary>
    public bool p_IsMainMenu { get; set; }
    /// <summary>
    /// Set true only for Person, Build, Key, Cyl, KeySuiting and CylSuiting.
    /// </summary>
    public bool p_IsImportExcel { get; set; }

    /// <summary>
    /// Each size starts as the warning icon and is replaced only when a table case supplies that
    /// size. For example, Person sets 50x50 and 64x64, so its p_Img_87x87 stays Warning1_16x16.
    /// </summary>
    public Image p_Img_50x50 { get; set; }
    public Image p_Img_64x64 { get; set; }
    public Image p_Img_87x87 { get; set; }

    /// <summary>
    /// Configures the table from its TblID alone; the other arguments go unchanged to the base
    /// constructor.
    /// </summary>
    public MyTblMain_Module(TblID_Main TblID, TblID_Main TblID_Write, Type RecType, TblFlag Flags, MyList<MyFldB> Columns) :
      base(TblID, TblID_Write, RecType, Flags, Columns)
    {
      // These defaults are what a table keeps when the switch below has no case for it, or when
      // its case leaves a value alone.
      m_MainLayID = LayoutID.Unknown;
      p_IsMainMenu = false;

      p_IsImportExcel = false;

      p_Img_50x50 = Resources.Warning1_16x16;
      p_Img_64x64 = Resources.Warning1_16x16;
      p_Img_87x87 = Resources.Warning1_16x16;
      
      // There is no default case, so any id not listed keeps the Unknown layout, both flags false
      // and all three warning icons.
      switch (TblID)
      {
        case TblID_Main.LockSys:
          m_MainLayID = LayoutID.LockSys;

          p_Img_50x50 = Resources.LockSys_50x50;
          p_Img_64x64 = Resources.LockSys_64x64;
          p_Img_87x87 = Resources.LockSys_87x87;

          p_IsMainMenu = true;
          p_IsImportExcel = false;
          break;

        case TblID_Main.Person:
          m_MainLayID = LayoutID.Person;

          p_Img_50x50 = Resources.Person;
          p_Img_64x64 = Resources.Person_64x64;

          p_IsMainMenu = true;
          p_IsImportExcel = true;
          break;

        case TblID_Main.Build:
          m_MainLayID = LayoutID.Build;

          p_Img_50x50 = Resources.Build_50x50;
          p_Img_64x64 = Resources.Build_64x64;

          p_IsMainMenu = true;
          p_IsImportExcel = true;
          break;

        case TblID_Main.Order:
          m_MainLayID = LayoutID.Order;

          // Order fills the 50x50 slot from a 48x48 resource.
          p_Img_50x50 = Resources.Order_48x48;
          p_Img_64x64 = Resources.Order_64x64;

          p_IsMainMenu = true;
          p_IsImportExcel = false;
          break;

        case TblID_Main.Key:
          m_MainLayID = LayoutID.Key;

          p_Img_50x50 = Resources.Key_50x50;
          p_Img_64x64 = Resources.Key_64x64;
          p_Img_87x87 = Resources.Key_87x87;

          p_IsMainMenu = true;
          p_IsImportExcel = true;
          break;

        case TblID_Main.Cyl:
          m_MainLayID = LayoutID.Cyl;

          p_Img_50x50 = Resources.Cyl_50x50;
          p_Img_87x87 = Resources.Cyl_87x87;

          p_IsMainMenu = true;
          p_IsImportExcel = true;
          break;

        case TblID_Main.Suiting:
          // Suiting sets only the flags, to the same values as the defaults, so its layout stays
          // Unknown.
          p_IsMainMenu = false;
          p_IsImportExcel = false;
          break;

        case TblID_Main.KeySuiting:
          // The two suiting tables open lock-system sub-layouts and allow Excel import, but they
          // get no main-menu entry.
          m_MainLayID = LayoutID.LockSys_KeySuiting;

          // Only the 64x64 icon is given here; the 50x50 and 87x87 slots keep the warning icon.
          p_Img_64x64 = Resources.KeySuiting_64x64;

          p_IsMainMenu = false;
          p_IsImportExcel = true;
          break;

        case TblID_Main.CylSuiting:
          m_MainLayID = LayoutID.LockSys_CylSuiting;

          p_Img_64x64 = Resources.CylSuiting_64x64;

          p_IsMainMenu = false;
          p_IsImportExcel = true;
          break;

        case TblID_Main.JourKey:
          // Journal tables get a layout but no icons and no menu or import flag.
          m_MainLayID = LayoutID.JourKey;

          p_IsMainMenu = false;
          p_IsImportExcel = false;
          break;

        case TblID_Main.JourCyl:
          m_MainLayID = LayoutID.JourCyl;

          p_IsMainMenu = false;
          p_IsImportExcel = false;
          break;

        case TblID_Main.JourOrd:
          m_MainLayID = LayoutID.JourOrd;

          p_IsMainMenu = false;
          p_IsImportExcel = false;
          break;

        case TblID_Main.JourCommon:
          // No layout is assigned here; p_MainLayID works out the layout for JourCommon at read
          // time.
          p_Img_50x50 = Resources.JournalCommon_50x50;
          p_Img_64x64 = Resources.JournalCommon_64x64;

          p_IsMainMenu = true;
          p_IsImportExcel = false;
          break;
      }
    }

    /// <summary>
    /// For every table except JourCommon this returns the value fixed in the constructor.
    /// JourCommon borrows the layout of the journal table named by the current user's template, so
    /// its view follows the template's journal choice. For example, a template whose p_JourID is
    /// JourCyl yields LayoutID.JourCyl. When the cluster is not open it returns JourKey.
    /// </summary>
    public LayoutID p_MainLayID
    {
      get
      {
        if (p_TblID == TblID_Main.JourCommon)
        {
          if (DbM_Cluster.M.m_IsOpen)
            return Get(DbM_Cluster.M.p_Rec_User.p_Container.p_Template.p_JourID).m_MainLayID;

          return LayoutID.JourKey;
        }
        return m_MainLayID;
      }
    }

    /// <summary>
    /// Looks the table up in the base registry and hands it back as a module only when it is a main
    /// table, or when it is JourCommon, which is let through explicitly. It returns null when the
    /// id is unknown or the table is neither. The cast assumes the registered object was built as
    /// this type.
    /// </summary>
    public static MyTblMain_Module Get(TblID_Main TblID)
    {
      MyTblMain Tbl = MyTblMain.Get(TblID);
      if (Tbl != null)
      {
        // Dont use IsMainMenu here as Order doesnt have main menu, but is accessed from lock systems

        if (Tbl.p_IsMain || TblID == TblID_Main.JourCommon)
          return (MyTblMain_Module)Tbl;
      }
      return null;
    }
    /// <summary>
    /// Uses an as-cast, so a null table or a table of another type gives false rather than an
    /// exception.
    /// </summary>
    public static bool IsMainMenu(MyTblMain Tbl)
    {
      MyTblMain_Module Module = Tbl as MyTblMain_Module;
      return Module != null && Module.p_IsMainMenu;
    }
    /// <summary>
    /// Checks the base p_IsMain flag and returns false for an unknown id instead of throwing.
    /// </summary>
    public static bool IsMain(TblID_Main TblID)
    {
      MyTblMain Tbl = MyTblMain.Get(TblID);
      return Tbl != null && Tbl.p_IsMain;
    }

    /// <summary>
    /// Indexes the current user's template module dictionary by this table's id. Every read or
    /// write of per-user state in this class goes through here, so it needs the cluster to have a
    /// user record with a container and a template.
    /// </summary>
    public MyCont_Module p_Module
    {
      get
      {
        return DbM_Cluster.M.p_Rec_User.p_Container.p_Template.p_ModuleDict[p_TblID];
      }
    }

    /// <summary>
    /// The grid's neighbours are used only in SortByInputOrder mode, and only when there is both a
    /// current row and a row after it. In every other case the new key goes after all existing
    /// keys. Example: with five rows and current index 3, NextRow 4 exists and a key between rows 3
    /// and 4 is made; with current index 4, NextRow 5 is not a row index, so EnsureSortKey_Last is
    /// used.
    /// </summary>
    public string EnsureSortKey(MyGrid Grid, int LockSysID)
    {
      // Return a valid SortKey for the row below the current row of the grid

      MyRecB RowRec = (MyRecB)Grid.p_CurrentRow;
      // When there is no current row, RowRec is null and the null check below makes the index test
      // irrelevant.
      int NextRow = Grid.p_Data.p_CurrentRowIndex + 1;
      if (p_Module.p_Sort_Active.p_Mode == SortMode.SortByInputOrder && RowRec != null && Grid.IsRowIndex(NextRow))
      {
        // The next row is read from p_Data.p_Rows by index, so it is the row displayed directly
        // below the current one.
        return EnsureSortKey_Between(RowRec, (MyRecB)Grid.p_Data.p_Rows[NextRow], LockSysID);
      }

      return EnsureSortKey_Last(LockSysID);
    }
    /// <summary>
    /// Produces a key that sorts strictly between RecA and RecB. Whenever that cannot be done, it
    /// falls back to New_SortKey_Next for this table and lock system, which appends at the end.
    /// </summary>
    public string EnsureSortKey_Between(MyRecB RecA, MyRecB RecB, int LockSysID)
    {
      // A missing neighbour means there is nothing to insert between, so the key is appended
      // instead.
      if (RecA == null || RecB == null)
      {
        return DbM_Cluster.M.New_SortKey_Next(this, LockSysID);
      }

      // Allow any possible key (goes below row A element). Doesnt have to end with "bz"
      string KeyA = RecA.GetValue<string>(p_Fld_SortKey);
      // Both keys come from this table's own sort-key field, so both records must belong to this
      // table.
      string KeyB = RecB.GetValue<string>(p_Fld_SortKey);

      if (MyUserSort.IsValid(KeyA) && MyUserSort.IsValid(KeyB))
      {
        // Ordinal comparison matches the TextOrdinal sort that GetUserDefSortFldList applies, so
        // key order equals display order. Equal keys take the else branch and are appended rather
        // than reported as invalid.
        if (string.CompareOrdinal(KeyA, KeyB) < 0)
        {
          // Usually the normal case, row A is before row B
          string NewKey = MyUserSort.Between(KeyA, KeyB);

          // Assert for debugging
          if (MyUserSort.IsValid(NewKey) && string.CompareOrdinal(KeyA, NewKey) < 0 && string.CompareOrdinal(NewKey, KeyB) < 0)
          {
            // The Between result is returned only if it is itself valid and strictly inside the
            // range under ordinal comparison. A result that fails this check falls through to the
            // debug message and an appended key.
            return NewKey;
          }
        }
        else
        {
          // Row A is becomes smaller than row B after insert
          return DbM_Cluster.M.New_SortKey_Next(this, LockSysID);
        }
      }

      // Invalid key in db. Should never happen if user doesnt manually edit it.
      // Note that if A is valid, but B is invalid, it may coincidentally produce key after B.

      MyEnvironment.ShowDebugMsgBox("invalide sort key detected");
      // Reached when either stored key fails IsValid, or when the key returned by Between fails
      // the range check; the caller still gets an appended key.
      return DbM_Cluster.M.New_SortKey_Next(this, LockSysID);
    }
    /// <summary>
    /// Same fall-back that EnsureSortKey_Between uses, exposed for callers that always add at the
    /// end.
    /// </summary>
    public string EnsureSortKey_Last(int LockSysID)
    {
      return DbM_Cluster.M.New_SortKey_Next(this, LockSysID);
    }

    /// <summary>
    /// Zero stands for "no current record". The getter yields 0 and the setter does nothing when
    /// the template has a null module entry for this table.
    /// </summary>
    public int p_CurrRecID
    {
      get { return p_Module?.p_CurrRecID ?? 0; }
      set { if (p_Module != null) { p_Module.p_CurrRecID = value; } }
    }
    public MyRecB LoadRec_Current()
    {
      // Id 0 short-circuits to null without a cache lookup. Any other id is looked up only in the
      // cache, and the result is whatever TryGetFromCache gives for a missing record. Unlike
      // p_CurrRecID, this reads p_Module without a null check.
      return p_Module.p_CurrRecID == 0 ? null : DbM_Cluster.M.TryGetFromCache(this, p_Module.p_CurrRecID);
    }

    /// <summary>
    /// Follows the ConsolidateActive rule below, so it is true only for Key, Cyl, Person and Build.
    /// </summary>
    public bool p_CanConsolidate { get { return IsListTypePossible(MyListType.ConsolidateActive); } }

    /// <summary>
    /// Answers whether a list type applies to this table. Any list type without a case here (for
    /// example Print, Import_Unique or Import_Other) shows a debug message and then throws, so
    /// callers must only ask about the listed types.
    /// </summary>
    public bool IsListTypePossible(MyListType Type)
    {
      switch (Type)
      {
        case MyListType.SortActive:
        case MyListType.SortFavorite:
        case MyListType.Grid:
        case MyListType.Main:
        case MyListType.Desc:
          // These list types depend only on whether the table is a main table.
          return p_IsMain;

        case MyListType.ConsolidateActive:
        case MyListType.ConsolidateFavorite:
          return p_TblID == TblID_Main.Key || p_TblID == TblID_Main.Cyl || p_TblID == TblID_Main.Person || p_TblID == TblID_Main.Build;

        case MyListType.Matrix:
          // Matrix columns exist only for keys, cylinders and their two suiting tables.
          return p_TblID == TblID_Main.Key || p_TblID == TblID_Main.KeySuiting || p_TblID == TblID_Main.Cyl || p_TblID == TblID_Main.CylSuiting;

        case MyListType.Con:
          // These are exactly the tables for which _GetList has a full Con field list.
          return p_TblID == TblID_Main.Key || p_TblID == TblID_Main.Cyl || p_TblID == TblID_Main.JourKey || p_TblID == TblID_Main.JourCyl || p_TblID == TblID_Main.JourOrd;

        case MyListType.ConFld1:
        case MyListType.ConFld2:
        case MyListType.ConFld3:
          // A ConFld slot is possible only when some connection field of this table is bound to
          // that slot. ListType2ConTbl asks about Con first, which is answered directly above, so
          // the mutual call cannot loop.
          return ListType2ConTbl(Type) != null;

        case MyListType.KeyLink:
          return p_TblID == TblID_Main.Key || p_TblID == TblID_Main.Cyl;
      }
      MyEnvironment.ShowDebugMsgBox();
      throw new Exception();
    }
    /// <summary>
    /// Walks this table's full Con list and returns the table of the first connection field whose
    /// p_ConFldListType equals Type. It returns null when the table has no Con list or no field is
    /// bound to that slot. The list is disposed as soon as the walk ends.
    /// </summary>
    public MyTblMain ListType2ConTbl(MyListType Type)
    {
      if (IsListTypePossible(MyListType.Con))
      {
        using (var List = GetListAll<MyFldMain>(MyListType.Con))
        {
          foreach (MyFldMain FldMain in List)
            if (Type == FldMain.p_ConFldListType)
            {
              return FldMain.p_Tbl;
            }
        }
      }

      return null;
    }

    /// <summary>
    /// Maps the three connection-field slots to their settings layouts and throws for any other
    /// list type; ConFldLayID2ListType is its exact inverse.
    /// </summary>
    public static LayoutID ConFldListType2LayID(MyListType Type)
    {
      switch (Type)
      {
        case MyListType.ConFld1: return LayoutID.Sett_Main_ConFld1;
        case MyListType.ConFld2: return LayoutID.Sett_Main_ConFld2;
        case MyListType.ConFld3: return LayoutID.Sett_Main_ConFld3;
      }
      throw new Exception();
    }
    /// <summary>
    /// Throws for any layout other than the three ConFld settings layouts.
    /// </summary>
    public static MyListType ConFldLayID2ListType(LayoutID LayID)
    {
      switch (LayID)
      {
        case LayoutID.Sett_Main_ConFld1: return MyListType.ConFld1;
        case LayoutID.Sett_Main_ConFld2: return MyListType.ConFld2;
        case LayoutID.Sett_Main_ConFld3: return MyListType.ConFld3;
      }
      throw new Exception();
    }

    #region GetList

    /// <summary>
    /// Builds one item per field id, in argument order, by asking each field for a new item of type
    /// T2 and casting it to T1. A null array, which is what _NewList&lt;T1, T2&gt;(null) passes,
    /// gives an empty list.
    /// </summary>
    static MyList<T1> _NewList<T1, T2>(params FldID_Main[] Enumerable)
    {
      MyList<T1> List = new MyList<T1>();
      if (Enumerable != null)
      {
        foreach (FldID_Main FldID in Enumerable)
          List.Add((T1)MyFldMain.Get(FldID).NewFldItem<T2>());
      }
      return List;
    }

    // Sorted so Consolidate, Order etc are always consistent
    static MyList<T1> _NewList_Sort<T1, T2>(params FldID_Main[] flds)
    {
      // Works like _NewList except that the ids are first passed through Sort, so the order in
      // which callers write the arguments does not decide the list order.
      MyList<T1> List = new MyList<T1>();

      if (flds != null)
      {
        foreach (FldID_Main FldID in Sort(flds))
        {
          List.Add((T1)MyFldMain.Get(FldID).NewFldItem<T2>());
        }
      }
      return List;
    }

    /// <summary>
    /// Gives the full list of fields that may appear for a list type. Con, Import_Unique and
    /// Import_Other use fixed per-table sets; every other type filters the whole field catalogue. A
    /// Con or import request for a table without a case breaks out and reaches the exception at the
    /// end.
    /// </summary>
    MyList<T1> _GetList<T1, T2>(MyListType Type)
    {
      switch (Type)
      {
        // Do not change order. Should match Excel import template
        case MyListType.Con:
          // Each table's connection fields pass through _NewList_Sort, so their order comes from
          // Sort, not from the order written here.
          switch (p_TblID)
          {
            case TblID_Main.Key:
              return _NewList_Sort<T1, T2>(FldID_Main.KeySuiting_Con, FldID_Main.Person_Con, FldID_Main.Order_Con);

            case TblID_Main.Cyl:
              return _NewList_Sort<T1, T2>(FldID_Main.CylSuiting_Con, FldID_Main.Order_Con, FldID_Main.Build_Con);

            case TblID_Main.JourKey:
              return _NewList_Sort<T1, T2>(FldID_Main.Key_Con, FldID_Main.KeySuiting_Con, FldID_Main.Person_Con);

            case TblID_Main.JourCyl:
              return _NewList_Sort<T1, T2>(FldID_Main.Cyl_Con, FldID_Main.CylSuiting_Con, FldID_Main.Build_Con);

            case TblID_Main.JourOrd:
              return _NewList_Sort<T1, T2>(FldID_Main.Order_Con);
          }
          break;

        // Do not change order. Should match Excel import template
        case MyListType.Import_Unique:
          // Holds the fields that identify an existing record on import. Key and Cyl rely on the
          // GUID alone; the other tables add one natural key.
          switch (p_TblID)
          {
            case TblID_Main.Person:
              return _NewList<T1, T2>(
                           FldID_Main.Person_GUID, FldID_Main.Person_StaffNumber);

            case TblID_Main.Build:
              return _NewList<T1, T2>(
                           FldID_Main.Build_GUID, FldID_Main.Build_DoorNumber);

            case TblID_Main.KeySuiting:
              return _NewList<T1, T2>(
                           FldID_Main.KeySuiting_GUID, FldID_Main.KeySuiting_Unique_VirtDisp);

            case TblID_Main.CylSuiting:
              return _NewList<T1, T2>(
                           FldID_Main.CylSuiting_GUID, FldID_Main.CylSuiting_Unique_VirtDisp);

            case TblID_Main.Key:
              return _NewList<T1, T2>(
                           FldID_Main.Key_GUID);

            case TblID_Main.Cyl:
              return _NewList<T1, T2>(
                           FldID_Main.Cyl_GUID);
          }
          break;

        // Do not change order. Should match Excel import template
        case MyListType.Import_Other:
          // Each list here begins with the same identifying fields as that table's Import_Unique
          // list. For example, Person starts with GUID and StaffNumber, so both import lists agree
          // on their leading columns.
          switch (p_TblID)
          {
            case TblID_Main.Person:
              return _NewList<T1, T2>(
                           FldID_Main.Person_GUID, FldID_Main.Person_StaffNumber,
                           FldID_Main.Person_UserDef1, FldID_Main.Person_UserDef2, FldID_Main.Person_UserDef3, FldID_Main.Person_UserDef4, FldID_Main.Person_UserDef5,
                           FldID_Main.Person_ReminderDate, FldID_Main.Person_Deposit, FldID_Main.Person_BalanceRest,
                           FldID_Main.Person_FirstName, FldID_Main.Person_Name1,
                           FldID_Main.Person_Name2, FldID_Main.Person_Address1, FldID_Main.Person_Address2, FldID_Main.Person_PostCode,
                           FldID_Main.Person_Place, FldID_Main.Person_Country, FldID_Main.Person_PhoneHome, FldID_Main.Person_PhoneOffice, FldID_Main.Person_Fax,
                           FldID_Main.Person_Company, FldID_Main.Person_Department, FldID_Main.Person_Function,
                           FldID_Main.Person_Email, FldID_Main.Person_Abreviation, FldID_Main.Person_Note);

            case TblID_Main.Build:
              return _NewList<T1, T2>(
                           FldID_Main.Build_GUID, FldID_Main.Build_DoorNumber, FldID_Main.Build_Desc,
                           FldID_Main.Build_RoomDescA, FldID_Main.Build_RoomDescB, FldID_Main.Build_RoomNumber, FldID_Main.Build_Level,
                           FldID_Main.Build_ObjName1, FldID_Main.Build_ObjName2, FldID_Main.Build_Addr1, FldID_Main.Build_Addr2, FldID_Main.Build_PostCode, FldID_Main.Build_Place, FldID_Main.Build_Country,
                           FldID_Main.Build_Renter1, FldID_Main.Build_Renter2,  FldID_Main.Build_Note, FldID_Main.Build_UserDef1,
                           FldID_Main.Build_UserDef2, FldID_Main.Build_UserDef3, FldID_Main.Build_UserDef4, FldID_Main.Build_UserDef5);

            case TblID_Main.KeySuiting:
              return _NewList<T1, T2>(
                           FldID_Main.KeySuiting_GUID, FldID_Main.KeySuiting_Unique_VirtDisp, FldID_Main.KeySuiting_Desc,
                           FldID_Main.KeySuiting_Number, FldID_Main.KeySuiting_SpecDesc, FldID_Main.KeySuiting_Style, FldID_Main.KeySuiting_Code1,
                           FldID_Main.KeySuiting_Code2, FldID_Main.KeySuiting_Code3, FldID_Main.KeySuiting_Code4, FldID_Main.KeySuiting_Code5,
                           FldID_Main.KeySuiting_Code_Note, FldID_Main.KeySuiting_Note, FldID_Main.KeySuiting_UserDef1, FldID_Main.KeySuiting_UserDef2,
                           FldID_Main.KeySuiting_UserDef3, FldID_Main.KeySuiting_UserDef4, FldID_Main.KeySuiting_UserDef5);

            case TblID_Main.CylSuiting:
              return _NewList<T1, T2>(
                           FldID_Main.CylSuiting_GUID, FldID_Main.CylSuiting_Unique_VirtDisp, FldID_Main.CylSuiting_Desc,
                           FldID_Main.CylSuiting_Number, FldID_Main.CylSuiting_SpecDesc, FldID_Main.CylSuiting_Style, FldID_Main.CylSuiting_Code1,
                           FldID_Main.CylSuiting_Code2, FldID_Main.CylSuiting_Code3, FldID_Main.CylSuiting_Code4, FldID_Main.CylSuiting_Code5,
                           FldID_Main.CylSuiting_Code_Note, FldID_Main.CylSuiting_Note, FldID_Main.CylSuiting_UserDef1, FldID_Main.CylSuiting_UserDef2,
                           FldID_Main.CylSuiting_UserDef3, FldID_Main.CylSuiting_UserDef4, FldID_Main.CylSuiting_UserDef5);

            case TblID_Main.Key:
              return _NewList<T1, T2>(
                           FldID_Main.Key_GUID,
                           FldID_Main.Key_UserDef1, FldID_Main.Key_UserDef2, FldID_Main.Key_UserDef3, FldID_Main.Key_UserDef4, FldID_Main.Key_UserDef5,
                           FldID_Main.Key_Quantity, FldID_Main.Key_User, FldID_Main.Key_ContNo, FldID_Main.Key_Repository,
                           FldID_Main.Key_Deposit, FldID_Main.Key_Article_VirtDisp,
                           FldID_Main.Key_ReminderDate, FldID_Main.Key_Note
                           , FldID_Main.Key_ElecDesc, FldID_Main.Key_ElecNo,
                           FldID_Main.Key_Suiting_VirtDisp);

            case TblID_Main.Cyl:
              return _NewList<T1, T2>(
                           FldID_Main.Cyl_GUID,
                           FldID_Main.Cyl_UserDef1, FldID_Main.Cyl_UserDef2, FldID_Main.Cyl_UserDef3, FldID_Main.Cyl_UserDef4, FldID_Main.Cyl_UserDef5,
                           FldID_Main.Cyl_Quantity, FldID_Main.Cyl_KeyQuantityA, FldID_Main.Cyl_KeyQuantityB, FldID_Main.Cyl_Article_VirtDisp,
                           FldID_Main.Cyl_ReminderDate, FldID_Main.Cyl_Note,
                           FldID_Main.Cyl_ElecDescA, FldID_Main.Cyl_ElecDescB, FldID_Main.Cyl_ElecNo,
                           FldID_Main.Cyl_RoomDescA, FldID_Main.Cyl_RoomDescB, FldID_Main.Cyl_DoorNumber, FldID_Main.Cyl_Suiting_VirtDispA, FldID_Main.Cyl_Suiting_VirtDispB);
          }
          break;

        // Catalogue walk for every other list type. A field is taken only if it is stored,
        // virtual, a container member, or the person picture. Connections, foreign keys, container
        // masters, sort keys, time stamps, sub-containers and anything in m_Hash_NotInList are
        // always excluded.
        default:
          {
            MyList<T1> List = new MyList<T1>();
            // The result keeps the catalogue's own field order, because fields are appended as
            // they pass the filters.
            foreach (MyFldMain FldMain in DbMain.MyDbB.GetFldList_All<MyFldMain>())
            {
              // From cache all fields may be read even though db may be closed.
              // Only use those fields that are stored in db and were successfully updated by db update engine.
              // Virtual fields can be used as it uses rec.p_Cash for their value. They may not be read from db itself.
              // Sort Key fields are not accessed from db either.
              if ((FldMain.p_IsInDb || FldMain.p_IsVirtual || FldMain.p_IsCont_Member || FldMain.p_FldID == FldID_Main.Person_Picture) &&
                    !FldMain.p_IsCon && !FldMain.p_IsForeignKey &&  !FldMain.p_IsCont_Master && !FldMain.p_IsSortKey && !FldMain.p_IsTimeStamp && FldMain.p_TypeClass != FldTypeClass.SubContainer
                  && !m_Hash_NotInList.Contains(FldMain.p_FldID)
                 )
              {
                // Allow fields for journal tables only if defined in journal type.
                switch (p_TblID)
                {
                  // Journal tables keep journal-table fields unless they are frozen copies. They
                  // keep fields from other tables only if MyJourInfo maps that field for this
                  // journal table.
                  case TblID_Main.JourKey:
                  case TblID_Main.JourCyl:
                  case TblID_Main.JourOrd:
                    // This test accepts fields from any journal table, not just this one; the
                    // list-type cases below narrow the choice by table where they check p_TblID.
                    if (FldMain.p_Tbl.p_IsJour)
                    {
                      // Skip frozen copies of journal fields
                      if (FldMain.p_Fld_Frozen != null)
                      {
                        continue;
                      }
                    }
                    else if (!MyJourInfo.m_Dict_Orig2Jour[p_TblID].ContainsKey(FldMain))
                    {
                      // Skip fields that are not from journal type
                      continue;
                    }
                    break;

                  // Non-journal tables skip this stage and are filtered only by list type.
                  default:
                      break;
                }

                // Assigned separately inside each case that needs it, because the cases share one
                // switch scope.
                FldID_Main FldID;
                switch (Type)
                {
                  // Desc keeps only this table's user-defined fields.
                  case MyListType.Desc:

                    if (FldMain.p_TblID != p_TblID || !FldMain.p_IsUserDef)
                    {
                      continue;
                    }
                    break;

                  // Main keeps this table's own fields, minus the lock-system feature and the
                  // suiting id and lock-system foreign-key fields.
                  case MyListType.Main:
                    if (FldMain.p_TblID != p_TblID)
                    {
                      continue;
                    }

                    FldID = FldMain.p_FldID;
                    if (FldID == FldID_Main.LockSys_Feature
                        || FldID == FldID_Main.KeySuiting_FK_LockSys_ID || FldID == FldID_Main.KeySuiting_ID
                        || FldID == FldID_Main.CylSuiting_FK_LockSys_ID || FldID == FldID_Main.CylSuiting_ID
                       )
                    {
                      continue;
                    }
                    break;

                    // KeyLink first restricts to this table's fields, so a Key table can only ever
                    // match the Key_ entries of the whitelist below and a Cyl table only the Cyl_
                    // entries.
                    case MyListType.KeyLink:
                    {
                      if (FldMain.p_TblID != p_TblID)
                      {
                        continue;
                      }

                      FldID = FldMain.p_FldID;

                      // Only fields that may be shown for linked keys and cylinders
                      switch (FldID)
                      {
                        case FldID_Main.Key_ID:
                        case FldID_Main.Key_GUID:
                        case FldID_Main.Key_Quantity:
                        case FldID_Main.Key_Status:
                        case FldID_Main.Key_Desc:
                        case FldID_Main.Key_User:
                        case FldID_Main.Key_ContNo:
                        case FldID_Main.Key_Repository:
                        case FldID_Main.Key_Deposit:
                        case FldID_Main.Key_ElecNo:
                        case FldID_Main.Key_ElecDesc:
                        case FldID_Main.Key_ReminderDate:
                        case FldID_Main.Key_LastStatUpd:
                        case FldID_Main.Key_LastStatUser:
                        case FldID_Main.Key_ImportDate:
                        case FldID_Main.Key_Type:
                        case FldID_Main.Key_ProtectType:
                        case FldID_Main.Key_LastUser:
                        case FldID_Main.Key_LastUpdate:
                        case FldID_Main.Key_Note:
                        case FldID_Main.Key_UserDef1:
                        case FldID_Main.Key_UserDef2:
                        case FldID_Main.Key_UserDef3:
                        case FldID_Main.Key_UserDef4:
                        case FldID_Main.Key_UserDef5:
                        case FldID_Main.Key_Desc_VirtDisp:
                        case FldID_Main.Key_Article_VirtDisp:
                        case FldID_Main.Key_Suiting_VirtDisp:
                        case FldID_Main.Key_LockSys_VirtDisp:
                        case FldID_Main.Key_Epos_VirtDisp:

                        case FldID_Main.Cyl_ID:
                        case FldID_Main.Cyl_GUID:
                        case FldID_Main.Cyl_Quantity:
                        case FldID_Main.Cyl_Status:
                        case FldID_Main.Cyl_Desc:
                        case FldID_Main.Cyl_ElecNo:
                        case FldID_Main.Cyl_DoorNumber:
                        case FldID_Main.Cyl_ReminderDate:
                        case FldID_Main.Cyl_LastStatUpd:
                        case FldID_Main.Cyl_LastStatUser:
                        case FldID_Main.Cyl_ImportDate:
                        case FldID_Main.Cyl_Type:
                        case FldID_Main.Cyl_ProtectType:
                        case FldID_Main.Cyl_LastUser:
                        case FldID_Main.Cyl_LastUpdate:
                        case FldID_Main.Cyl_Note:
                        case FldID_Main.Cyl_UserDef1:
                        case FldID_Main.Cyl_UserDef2:
                        case FldID_Main.Cyl_UserDef3:
                        case FldID_Main.Cyl_UserDef4:
                        case FldID_Main.Cyl_UserDef5:
                        case FldID_Main.Cyl_Desc_VirtDisp:
                        case FldID_Main.Cyl_Article_VirtDisp:
                        case FldID_Main.Cyl_RoomDesc_VirtDisp:
                        case FldID_Main.Cyl_LockSys_VirtDisp:
                        case FldID_Main.Cyl_Suiting_VirtDisp:
                        case FldID_Main.Cyl_KeyQuantity_VirtDisp:
                        case FldID_Main.Cyl_ElecDesc_VirtDisp:
                        case FldID_Main.Cyl_ContNo:
                          break;

                        default:
                          continue;
                      }
                    }
                    break;

                  // Each ConFld slot keeps only fields whose table is the connected table that the
                  // slot resolves to, after the fixed exclusions. ListType2ConTbl is evaluated
                  // again for every field that reaches this check.
                  case MyListType.ConFld1:
                  case MyListType.ConFld2:
                  case MyListType.ConFld3:

                    // Exclude irrelevant fields. Required for ImportSql.
                    FldID = FldMain.p_FldID;
                    if (FldID == FldID_Main.LockSys_Feature ||

                        // Important. Otherwise ConFld2's picture differs from ConFld1's on key grid.
                        FldID == FldID_Main.Person_Picture ||

                        FldID == FldID_Main.KeySuiting_MxID_K ||
                        FldID == FldID_Main.KeySuiting_MxID_C ||
                        FldID == FldID_Main.CylSuiting_MxID_K ||
                        FldID == FldID_Main.CylSuiting_MxID_C
                       )
                    {
                      continue;
                    }

                    if (ListType2ConTbl(Type) != FldMain.p_Tbl)
                    {
                      continue;
                    }

                    break;

                  // Every other list type drops the exclusions below and then admits fields of
                  // other tables only for the parent-child pairs listed further on.
                  default:

                    // Exclude irrelevant fields. Required for ImportSql.
                    FldID = FldMain.p_FldID;
                    // Lock-system feature, picture, suiting and lock-system display fields and the
                    // matrix id fields are never offered in these lists.
                    switch (FldID)
                    {
                      case FldID_Main.LockSys_Feature:
                      case FldID_Main.Person_Picture:

                      case FldID_Main.Order_LockSys_VirtDisp:
                      case FldID_Main.Key_Suiting_VirtDisp:
                      case FldID_Main.Key_LockSys_VirtDisp:
                      case FldID_Main.Cyl_LockSys_VirtDisp:
                      case FldID_Main.Cyl_Suiting_VirtDisp:

                      case FldID_Main.KeySuiting_MxID_K:
                      case FldID_Main.KeySuiting_MxID_C:
                      case FldID_Main.CylSuiting_MxID_K:
                      case FldID_Main.CylSuiting_MxID_C:
                        continue;
                    }

                    // Do not allow fields from higher level tables, eg Order.Date not available form Key

                    if (FldMain.p_TblID != p_TblID)
                    {
                      // Allow virtual fields from dedicated tables
                      if (FldMain.p_TblID == TblID_Main.Key && p_TblID == TblID_Main.JourKey)
                      {

                      }
                      else if (FldMain.p_TblID == TblID_Main.Cyl && p_TblID == TblID_Main.JourCyl)
                      {

                      }
                      else if (FldMain.p_TblID == TblID_Main.Person && (p_TblID == TblID_Main.Key || p_TblID == TblID_Main.JourKey))
                      {

                      }
                      else if (FldMain.p_TblID == TblID_Main.Build && (p_TblID == TblID_Main.Cyl || p_TblID == TblID_Main.JourCyl))
                      {

                      }
                      else if (FldMain.p_TblID == TblID_Main.Order && (p_TblID == TblID_Main.Key || p_TblID == TblID_Main.Cyl || p_TblID == TblID_Main.JourOrd))
                      {

                      }
                      else if (FldMain.p_TblID == TblID_Main.KeySuiting && (p_TblID == TblID_Main.Key || p_TblID == TblID_Main.JourKey))
                      {

                      }
                      else if (FldMain.p_TblID == TblID_Main.CylSuiting && (p_TblID == TblID_Main.Cyl || p_TblID == TblID_Main.JourCyl))
                      {

                      }
                      else if (FldMain.p_TblID == TblID_Main.LockSys && (p_TblID == TblID_Main.Key || p_TblID == TblID_Main.Cyl || p_TblID == TblID_Main.Order ||
                                                                         p_TblID == TblID_Main.KeySuiting || p_TblID == TblID_Main.CylSuiting ||
                                                                         p_TblID == TblID_Main.JourKey || p_TblID == TblID_Main.JourCyl))
                      {
                      }
                      else
                      {
                        // A field from another table survives only under one of the pairs above.
                        // For example, a Person field is kept for Key and JourKey but dropped for
                        // Cyl, and a LockSys field is dropped for Build and Person.
                        continue;
                      }
                    }
                    break;
                }

                // The item is made only after every filter has passed.
                List.Add((T1)FldMain.NewFldItem<T2>());
              }
            }
            return List;
          }
      }
      // Reached only by Con, Import_Unique or Import_Other on a table that has no case for them.
      throw new Exception();
    }
    /// <summary>
    /// With Default false, or for Desc, this returns the full list above. Otherwise it returns the
    /// hand-picked starting list for a fresh template.
    /// </summary>
    MyList<T1> _GetList<T1, T2>(MyListType Type, bool Default, TemplateID ID)
    {
      if (!Default || Type == MyListType.Desc)
        return _GetList<T1, T2>(Type);

      MyTblMain Tbl;
      switch (Type)
      {
        case MyListType.SortActive:
        case MyListType.SortFavorite:
          // Sort lists are not built here; the caller receives an empty list after the debug
          // message.
          MyEnvironment.ShowDebugMsgBox("Use MyCont_Sort.New()");
          return new MyList<T1>();

        case MyListType.ConsolidateActive:
        case MyListType.ConsolidateFavorite:
        case MyListType.Grid: // Sorted per priority
        case MyListType.Main:
        case MyListType.ConFld1:
        case MyListType.ConFld2:
        case MyListType.ConFld3:
        case MyListType.Matrix:
        case MyListType.Print:
          // ConFld types take their fields from the connected table, so a Key table whose ConFld1
          // slot resolves to Person receives Person_Name1. All other types use this table.
          Tbl = (Type == MyListType.Con || Type == MyListType.ConFld3 || Type == MyListType.ConFld2 || Type == MyListType.ConFld1) ? ListType2ConTbl(Type) : this;

          // Any list type without its own entry in a table's inner switch uses that table's
          // default entry. For example, Matrix for Key yields Key_Desc_VirtDisp, Key_Quantity,
          // Key_Status and the rest of Key's default list.
          switch (Tbl.p_TblID)
          {
            case TblID_Main.LockSys:

              switch (Type)
              {
                case MyListType.Main:
                  return _NewList<T1, T2>(FldID_Main.LockSys_Info_SysType_Virt, FldID_Main.LockSys_Info_PlanningType_Virt, FldID_Main.LockSys_Number, FldID_Main.LockSys_SystemCode, FldID_Main.LockSys_ObjNumber, FldID_Main.LockSys_ObjName1, FldID_Main.LockSys_ObjAddr1, FldID_Main.LockSys_ObjPostCode, FldID_Main.LockSys_ObjPlace, FldID_Main.LockSys_Note);

                case MyListType.Print:
                  return _NewList<T1, T2>(FldID_Main.LockSys_Info_SysType_Virt, FldID_Main.LockSys_Number, FldID_Main.LockSys_SystemCode, FldID_Main.LockSys_ObjNumber, FldID_Main.LockSys_ObjName1, FldID_Main.LockSys_ObjName2, FldID_Main.LockSys_ObjAddr1, FldID_Main.LockSys_ObjPostCode, FldID_Main.LockSys_ObjPlace);

                case MyListType.Grid:
                  return _NewList<T1, T2>(FldID_Main.LockSys_Info_SysType_Virt, FldID_Main.LockSys_Info_PlanningType_Virt, FldID_Main.LockSys_Number, FldID_Main.LockSys_SystemCode, FldID_Main.LockSys_ObjNumber, FldID_Main.LockSys_ObjName1, FldID_Main.LockSys_ObjAddr1, FldID_Main.LockSys_ObjPostCode, FldID_Main.LockSys_ObjPlace);

                default:
                  return _NewList<T1, T2>(FldID_Main.LockSys_Info_SysType_Virt, FldID_Main.LockSys_Number, FldID_Main.LockSys_SystemDesc);
              }

            case TblID_Main.Person:

              switch (Type)
              {
                case MyListType.ConsolidateActive:
                case MyListType.ConsolidateFavorite:
                  // Consolidation for persons groups by staff number together with the deposit,
                  // balance and key-quantity figures.
                  return _NewList<T1, T2>(FldID_Main.Person_StaffNumber, FldID_Main.Person_Deposit, FldID_Main.Person_BalanceRest, FldID_Main.Person_Balance, FldID_Main.Person_KeyQuantity);

                case MyListType.Main:
                  return _NewList<T1, T2>(FldID_Main.Person_Picture,
                        FldID_Main.Person_Name1, FldID_Main.Person_FirstName, FldID_Main.Person_Company, FldID_Main.Person_StaffNumber,
                        FldID_Main.Person_Address1, FldID_Main.Person_PostCode, FldID_Main.Person_Place,
                        FldID_Main.Person_PhoneOffice, FldID_Main.Person_Email,
                        FldID_Main.Person_ReminderDate, FldID_Main.Person_Note);

                case MyListType.Grid:
                  return _NewList<T1, T2>(FldID_Main.Person_Name1, FldID_Main.Person_FirstName, FldID_Main.Person_Company, FldID_Main.Person_StaffNumber,
                        FldID_Main.Person_Address1, FldID_Main.Person_PostCode, FldID_Main.Person_Place,
                        FldID_Main.Person_PhoneOffice, FldID_Main.Person_Email,
                        FldID_Main.Person_ReminderDate, FldID_Main.Person_Note);

                case MyListType.ConFld1:
                case MyListType.ConFld2:
                case MyListType.ConFld3:
                  return _NewList<T1, T2>(FldID_Main.Person_Name1
                        );
                case MyListType.Print:
                  return _NewList<T1, T2>(FldID_Main.Person_Company, FldID_Main.Person_Name1, FldID_Main.Person_FirstName, FldID_Main.Person_StaffNumber,
                        FldID_Main.Person_Department, FldID_Main.Person_Email, FldID_Main.Person_PhoneOffice);

                default:
                  return _NewList<T1, T2>(FldID_Main.Person_Name1, FldID_Main.Person_FirstName, FldID_Main.Person_Company);
              }

            case TblID_Main.Key:
              switch (Type)
              {
                case MyListType.ConsolidateActive:
                case MyListType.ConsolidateFavorite:
                  return _NewList<T1, T2>(FldID_Main.Key_Article_VirtDisp, FldID_Main.Key_Quantity);

                // Main used by MyGui_JourKey
                case MyListType.Main:
                  return _NewList<T1, T2>(FldID_Main.Key_User, FldID_Main.Key_Article_VirtDisp, FldID_Main.Key_Quantity, FldID_Main.Key_ContNo, FldID_Main.Key_ElecDesc, FldID_Main.Key_Status, FldID_Main.Key_Note);

                case MyListType.Grid:
                  // The key grid mixes key fields with fields of its lock system, order and
                  // person.
                  return _NewList<T1, T2>(
                              FldID_Main.LockSys_Number, FldID_Main.LockSys_ObjName1, 
                              FldID_Main.Key_User, FldID_Main.Key_Desc_VirtDisp, FldID_Main.Key_ContNo, FldID_Main.Key_Quantity, FldID_Main.Key_Article_VirtDisp, FldID_Main.Key_Status, FldID_Main.Key_Note,
                              FldID_Main.Order_Date, FldID_Main.Order_Number, FldID_Main.Person_Name1, FldID_Main.Person_FirstName, FldID_Main.Person_Company);

                case MyListType.ConFld1:
                case MyListType.ConFld2:
                case MyListType.ConFld3:
                  return _NewList<T1, T2>(FldID_Main.Key_Desc_VirtDisp);

                case MyListType.Print:
                  // Must only include member flds of databases_system
                  return _NewList<T1, T2>(FldID_Main.LockSys_Number, FldID_Main.Key_User, FldID_Main.KeySuiting_Unique_VirtDisp, FldID_Main.Key_ContNo, FldID_Main.Key_Article_VirtDisp, FldID_Main.Key_Quantity, FldID_Main.Key_Status);

                default:
                  return _NewList<T1, T2>(FldID_Main.Key_Desc_VirtDisp, FldID_Main.Key_Quantity, FldID_Main.Key_Status, FldID_Main.Key_Article_VirtDisp, FldID_Main.Key_User, FldID_Main.KeySuiting_Desc, FldID_Main.Person_Name1);
              }

            case TblID_Main.Cyl:
              switch (Type)
              {
                case MyListType.ConsolidateActive:
                case MyListType.ConsolidateFavorite:
                  return _NewList<T1, T2>(FldID_Main.Cyl_Article_VirtDisp, FldID_Main.Cyl_Quantity);

                case MyListType.Main:
                  return _NewList<T1, T2>(FldID_Main.Cyl_RoomDesc_VirtDisp, FldID_Main.Cyl_DoorNumber, FldID_Main.Cyl_Article_VirtDisp, FldID_Main.Cyl_Quantity, FldID_Main.Cyl_ElecDesc_VirtDisp, FldID_Main.Cyl_Status, FldID_Main.Cyl_Note);
                
                case MyListType.Grid:
                  return _NewList<T1, T2>(FldID_Main.LockSys_Number, FldID_Main.LockSys_ObjName1, FldID_Main.Cyl_RoomDesc_VirtDisp, FldID_Main.Cyl_DoorNumber, FldID_Main.Cyl_Desc_VirtDisp, FldID_Main.Cyl_Quantity, FldID_Main.Cyl_Article_VirtDisp, FldID_Main.Cyl_Status, FldID_Main.Cyl_Note,
                              FldID_Main.Order_Date, FldID_Main.Order_Number);

                case MyListType.ConFld1:
                case MyListType.ConFld2:
                case MyListType.ConFld3:
                  return _NewList<T1, T2>(FldID_Main.Cyl_Desc_VirtDisp);

                case MyListType.Print:
                  return _NewList<T1, T2>(FldID_Main.LockSys_Number, FldID_Main.Build_RoomDesc_VirtDisp, FldID_Main.Build_DoorNumber, FldID_Main.CylSuiting_Unique_VirtDisp, FldID_Main.Cyl_Article_VirtDisp, FldID_Main.Cyl_Quantity, FldID_Main.Cyl_Status);

                default:
                  return _NewList<T1, T2>(FldID_Main.Cyl_Desc_VirtDisp, FldID_Main.Cyl_Quantity, FldID_Main.Cyl_Status, FldID_Main.Cyl_Article_VirtDisp, FldID_Main.CylSuiting_Desc, FldID_Main.Build_DoorNumber, FldID_Main.Build_Desc, FldID_Main.Build_RoomDesc_VirtDisp);
              }

            case TblID_Main.KeySuiting:
              switch (Type)
              {
                case MyListType.Main:
                  return _NewList<T1, T2>(FldID_Main.KeySuiting_Desc);

                case MyListType.Grid:
                  return _NewList<T1, T2>(FldID_Main.KeySuiting_Unique_VirtDisp, FldID_Main.KeySuiting_Desc, FldID_Main.KeySuiting_Sum1, FldID_Main.KeySuiting_Sum3, FldID_Main.KeySuiting_Sum2, FldID_Main.KeySuiting_Sum4, FldID_Main.KeySuiting_Sum5, FldID_Main.KeySuiting_Sum6);

                case MyListType.ConFld1:
                case MyListType.ConFld2:
                case MyListType.ConFld3:
                  return _NewList<T1, T2>(FldID_Main.KeySuiting_Desc, FldID_Main.KeySuiting_Sum1, FldID_Main.KeySuiting_Sum3);

                case MyListType.Print:
                  return _NewList<T1, T2>(FldID_Main.LockSys_Number, FldID_Main.KeySuiting_Unique_VirtDisp, FldID_Main.KeySuiting_Desc);

                default:
                  return _NewList<T1, T2>(FldID_Main.KeySuiting_Unique_VirtDisp, FldID_Main.KeySuiting_Desc, FldID_Main.KeySuiting_Type);
              }

            case TblID_Main.CylSuiting:
              switch (Type)
              {
                case MyListType.Main:
                  return _NewList<T1, T2>(FldID_Main.CylSuiting_Desc);

                case MyListType.Grid:
                  return _NewList<T1, T2>(FldID_Main.CylSuiting_Unique_VirtDisp, FldID_Main.CylSuiting_Desc, FldID_Main.CylSuiting_Sum1, FldID_Main.CylSuiting_Sum3, FldID_Main.CylSuiting_Sum2, FldID_Main.CylSuiting_Sum4, FldID_Main.CylSuiting_Sum5, FldID_Main.CylSuiting_Sum6);

                case MyListType.ConFld1:
                case MyListType.ConFld2:
                case MyListType.ConFld3:
                  return _NewList<T1, T2>(FldID_Main.CylSuiting_Desc, FldID_Main.CylSuiting_Sum1, FldID_Main.CylSuiting_Sum3);

                case MyListType.Print:
                  return _NewList<T1, T2>(FldID_Main.LockSys_Number, FldID_Main.CylSuiting_Unique_VirtDisp, FldID_Main.CylSuiting_Desc);

                default:
                  return _NewList<T1, T2>(FldID_Main.CylSuiting_Unique_VirtDisp, FldID_Main.CylSuiting_Desc, FldID_Main.CylSuiting_Type);
              }

            case TblID_Main.Build:
              switch (Type)
              {
                case MyListType.ConsolidateActive:
                case MyListType.ConsolidateFavorite:
                  return _NewList<T1, T2>(FldID_Main.Build_DoorNumber, FldID_Main.Build_CylQuantity);

                default:
                  // Build's default entry sits before the other cases; C# matches on labels, so
                  // Grid, ConFld and Print still reach their own entries.
                  return _NewList<T1, T2>(FldID_Main.Build_DoorNumber, FldID_Main.Build_RoomDesc_VirtDisp, FldID_Main.Build_Renter1, FldID_Main.Build_Level, FldID_Main.Build_ObjName1);

                case MyListType.Grid:
                  return _NewList<T1, T2>(FldID_Main.Build_DoorNumber, FldID_Main.Build_RoomDesc_VirtDisp, FldID_Main.Build_Renter1, FldID_Main.Build_Level, FldID_Main.Build_ObjName1, FldID_Main.Build_CylQuantity);

                case MyListType.ConFld1:
                case MyListType.ConFld2:
                case MyListType.ConFld3:
                  return _NewList<T1, T2>(FldID_Main.Build_DoorNumber);

                case MyListType.Print:
                  return _NewList<T1, T2>(FldID_Main.Build_DoorNumber, FldID_Main.Build_Desc, FldID_Main.Build_RoomDesc_VirtDisp, FldID_Main.Build_ObjName1, FldID_Main.Build_Addr1, FldID_Main.Build_Level);
              }

            case TblID_Main.Order:
              switch (Type)
              {
                case MyListType.Main:
                  return _NewList<T1, T2>(FldID_Main.Order_Date, FldID_Main.Order_Commission, FldID_Main.Order_Number, FldID_Main.Order_Responsible, FldID_Main.Order_ShipmentType, FldID_Main.Order_Status, FldID_Main.Order_Sender_VirtDisp, FldID_Main.Order_Shipping_VirtDisp,
                                 FldID_Main.Order_Recipient_VirtDisp, FldID_Main.Order_Billing_VirtDisp);

                case MyListType.Grid:
                  return _NewList<T1, T2>(FldID_Main.Order_Date, FldID_Main.Order_Type, FldID_Main.Order_Commission, FldID_Main.Order_Number, FldID_Main.Order_Responsible, FldID_Main.Order_ShipmentType, FldID_Main.Order_Status, FldID_Main.Order_Sender_VirtDisp, FldID_Main.Order_Shipping_VirtDisp,
                                FldID_Main.Order_Recipient_VirtDisp, FldID_Main.Order_Billing_VirtDisp);

                case MyListType.ConFld1:
                case MyListType.ConFld2:
                case MyListType.ConFld3:
                  return _NewList<T1, T2>(FldID_Main.Order_Date);

                case MyListType.Print:
                  return _NewList<T1, T2>(FldID_Main.Order_Type, FldID_Main.Order_Commission, FldID_Main.Order_Number, FldID_Main.Order_Status, FldID_Main.Order_Date, FldID_Main.Order_Date_Target, FldID_Main.Order_ShipmentType, FldID_Main.Order_Responsible, FldID_Main.Order_CustID, FldID_Main.Order_Manufacturer, FldID_Main.Order_Status);

                default:
                  return _NewList<T1, T2>(FldID_Main.Order_Type, FldID_Main.Order_Commission, FldID_Main.Order_Number, FldID_Main.Order_Status, FldID_Main.Order_Date, FldID_Main.Order_Date_Target, FldID_Main.Order_Responsible, FldID_Main.Order_ShipmentType, FldID_Main.Order_CustID, FldID_Main.Order_Manufacturer,
                                 FldID_Main.Order_Billing_VirtDisp, FldID_Main.Order_Recipient_VirtDisp, FldID_Main.Order_Sender_VirtDisp, FldID_Main.Order_Shipping_VirtDisp);
              }

            case TblID_Main.JourKey:
              switch (Type)
              {
                case MyListType.Main:
                  return _NewList<T1, T2>(FldID_Main.JourKey_Comment);

                case MyListType.Grid:
                  return _NewList<T1, T2>(FldID_Main.JourKey_Date, FldID_Main.JourKey_StatusOld, FldID_Main.JourKey_StatusNew, FldID_Main.JourKey_Activity, FldID_Main.JourKey_Comment, FldID_Main.JourKey_StatUser,
                              FldID_Main.LockSys_Number, FldID_Main.Key_User, FldID_Main.Key_Desc_VirtDisp, FldID_Main.Key_ContNo, FldID_Main.Person_Name1, FldID_Main.Person_FirstName, FldID_Main.Person_Company);

                case MyListType.Print:
                  return _NewList<T1, T2>(FldID_Main.JourKey_Date, FldID_Main.JourKey_StatusOld, FldID_Main.JourKey_StatusNew, 
                              FldID_Main.LockSys_Number, FldID_Main.KeySuiting_Unique_VirtDisp, FldID_Main.Key_ContNo, FldID_Main.Person_Name1, FldID_Main.Person_FirstName, FldID_Main.Person_StaffNumber);

                default:
                  return _NewList<T1, T2>(FldID_Main.JourKey_Date, FldID_Main.JourKey_StatusOld, FldID_Main.JourKey_StatusNew, FldID_Main.JourKey_Activity, FldID_Main.JourKey_Comment);
              }

            case TblID_Main.JourCyl:
              switch (Type)
              {
                case MyListType.Main:
                  return _NewList<T1, T2>(FldID_Main.JourCyl_Comment);

                case MyListType.Grid:
                  return _NewList<T1, T2>(FldID_Main.JourCyl_Date, FldID_Main.JourCyl_StatusOld, FldID_Main.JourCyl_StatusNew, FldID_Main.JourCyl_Activity, FldID_Main.JourCyl_Comment, FldID_Main.JourCyl_StatUser,
                              FldID_Main.LockSys_Number, FldID_Main.Cyl_RoomDescA, FldID_Main.Cyl_DoorNumber, FldID_Main.Cyl_Desc_VirtDisp, FldID_Main.Cyl_Article_VirtDisp, FldID_Main.Build_DoorNumber, FldID_Main.Build_RoomDesc_VirtDisp);

                case MyListType.Print:
                  return _NewList<T1, T2>(FldID_Main.JourCyl_Date, FldID_Main.JourCyl_StatusOld, FldID_Main.JourCyl_StatusNew, 
                              FldID_Main.LockSys_Number, FldID_Main.CylSuiting_Unique_VirtDisp, FldID_Main.Build_DoorNumber, FldID_Main.Build_RoomDesc_VirtDisp, FldID_Main.Build_Desc);

                default:
                  return _NewList<T1, T2>(FldID_Main.JourCyl_Date, FldID_Main.JourCyl_StatusOld, FldID_Main.JourCyl_StatusNew, FldID_Main.JourCyl_Activity, FldID_Main.JourCyl_Comment);
              }

            case TblID_Main.JourOrd:
              switch (Type)
              {
                case MyListType.Main:
                  return _NewList<T1, T2>(FldID_Main.JourOrd_Comment);

                case MyListType.Grid:
                  return _NewList<T1, T2>(FldID_Main.JourOrd_Date, FldID_Main.JourOrd_StatusOld, FldID_Main.JourOrd_StatusNew, FldID_Main.JourOrd_Activity, FldID_Main.JourOrd_Comment, FldID_Main.JourOrd_StatUser,
                              FldID_Main.Order_Date, FldID_Main.Order_Kind, FldID_Main.Order_Number, FldID_Main.Order_Commission, FldID_Main.Order_Responsible);

                case MyListType.Print:
                  return _NewList<T1, T2>(FldID_Main.JourOrd_Date, FldID_Main.JourOrd_StatusOld, FldID_Main.JourOrd_StatusNew);

                default:
                  return _NewList<T1, T2>(FldID_Main.JourOrd_Date, FldID_Main.JourOrd_StatusOld, FldID_Main.JourOrd_StatusNew, FldID_Main.JourOrd_Activity, FldID_Main.JourOrd_Comment);
              }

            default:
              // Tables without a case here, such as Suiting and JourCommon, get an empty list.
              return _NewList<T1, T2>(null);
          }

        // Default connection lists are shorter than the full Con lists. Build gets an empty list,
        // and tables not listed break out to the exception below.
        case MyListType.Con:
          switch (p_TblID)
          {
            case TblID_Main.Key:
              return _NewList<T1, T2>(FldID_Main.KeySuiting_Con);

            case TblID_Main.Cyl:
              return _NewList<T1, T2>(FldID_Main.CylSuiting_Con);

            case TblID_Main.Build:
              return _NewList<T1, T2>(null);

            case TblID_Main.JourKey:
              return _NewList<T1, T2>(FldID_Main.Key_Con, FldID_Main.Person_Con);

            case TblID_Main.JourCyl:
              return _NewList<T1, T2>(FldID_Main.Cyl_Con, FldID_Main.Build_Con);

            case TblID_Main.JourOrd:
              return _NewList<T1, T2>(FldID_Main.Order_Con);
          }
          break;

        // Every id in these defaults is also on the KeyLink whitelist of the full list for the
        // same table.
        case MyListType.KeyLink:
          switch (p_TblID)
          {
            case TblID_Main.Cyl:
              return _NewList<T1, T2>(FldID_Main.Cyl_Type, FldID_Main.Cyl_Article_VirtDisp, FldID_Main.Cyl_DoorNumber, FldID_Main.Cyl_Quantity, FldID_Main.Cyl_RoomDesc_VirtDisp, FldID_Main.Cyl_ElecDesc_VirtDisp, FldID_Main.Cyl_Suiting_VirtDisp);

            case TblID_Main.Key:
              return _NewList<T1, T2>(FldID_Main.Key_Type, FldID_Main.Key_Article_VirtDisp, FldID_Main.Key_User, FldID_Main.Key_Quantity, FldID_Main.Key_ContNo, FldID_Main.Key_ElecDesc, FldID_Main.Key_Suiting_VirtDisp, FldID_Main.Key_Epos_VirtDisp);
          }
          break;

      }
      // Reached by Con or KeyLink on a table without a default entry for that type.
      throw new Exception();
    }

    // --------------------------- Public function: GetListAll ---------------------------

    public MyList<T1> GetListAll<T1, T2>(MyListType Type)
    {
      // Always takes the full-list path; the template id is not used on that path.
      return _GetList<T1, T2>(Type, false, TemplateID.Unknown);
    }
    public MyList<T> GetListAll<T>(MyListType Type)
    {
      return _GetList<T, T>(Type, false, TemplateID.Unknown);
    }
    public MyHashSet<T> GetHashAll<T>(MyListType Type)
    {
      // The intermediate list is disposed once the hash set has been filled from it.
      using (MyList<T> List = GetListAll<T>(Type))
      {
        return new MyHashSet<T>(List);
      }
    }
    /// <summary>
    /// Removes from List every entry whose field is not allowed for ListType on this table. The
    /// allowed set is built once per table and stored in the caller's dictionary. That cache is
    /// keyed by table only, so one dictionary should be used with a single list type.
    /// </summary>
    public void FixFld(MyDictionary<MyTblMain, MyHashSet<MyFldMain>> Dict_HashCash, MyListType ListType, IList List)
    {
      MyHashSet < MyFldMain> Hash;
      if (!Dict_HashCash.TryGetValue(this, out Hash))
      {
        Hash = GetHashAll<MyFldMain>(ListType);
        Dict_HashCash.Add(this, Hash);
      }

      // Walking backwards keeps indices valid after RemoveAt. Example: for [a, b, c] with b not
      // allowed, row 2 keeps c, row 1 removes b, and row 0 keeps a.
      for (int Row = List.Count - 1; Row >= 0; Row--)
        if (!Hash.Contains(MyCont_Module.GetFldMain(List[Row])))
          List.RemoveAt(Row);
    }

    /// <summary>
    /// Chooses the element types for each kind of default list: grid columns for Grid, matrix
    /// screen columns for Matrix, and plain fields for the rest. Sort types get an empty list, and
    /// any other type, for example Desc, throws.
    /// </summary>
    public IList GetDefaultList(MyListType Type, TemplateID ID)
    {
      switch (Type)
      {
        case MyListType.Grid:
          return _GetList<MyGridColumnBase, MyGridCol_Main>(Type, true, ID);

        case MyListType.ConsolidateActive:
        case MyListType.ConsolidateFavorite:
        case MyListType.Main:
        case MyListType.Con:
        case MyListType.ConFld1:
        case MyListType.ConFld2:
        case MyListType.ConFld3:
        case MyListType.Print:
        case MyListType.KeyLink:
          return _GetList<MyFldMain, MyFldMain>(Type, true, ID);

        case MyListType.Matrix:
          return _GetList<IMyMxScreenCol, MyFldMxCol>(Type, true, ID);

        case MyListType.SortActive:
        case MyListType.SortFavorite:
          MyEnvironment.ShowDebugMsgBox("Use MyCont_Sort.New()");
          return new MyList<MySortFldB>();
      }
      throw new Exception();
    }

    /// <summary>
    /// Applies only to the catalogue walk in _GetList. Fixed lists can still name these fields; for
    /// example, Cyl_RoomDescA appears in the Cyl Import_Other list and in the JourCyl grid default.
    /// </summary>
    static MyHashSet<FldID_Main> m_Hash_NotInList = new MyHashSet<FldID_Main>()
      {
        FldID_Main.Key_Article, FldID_Main.Cyl_Article, FldID_Main.Cyl_RoomDescA, FldID_Main.Cyl_RoomDescB, FldID_Main.Cyl_KeyQuantityA, FldID_Main.Cyl_KeyQuantityB,
        FldID_Main.Cyl_Desc_VirtDispA, FldID_Main.Cyl_Desc_VirtDispB, FldID_Main.Cyl_Suiting_VirtDispA, FldID_Main.Cyl_Suiting_VirtDispB, FldID_Main.Cyl_ElecDescA, FldID_Main.Cyl_ElecDescB,
        FldID_Main.JourKey_Key_Article, FldID_Main.JourCyl_Cyl_Article,
        // Sys+Plan vs Info
        FldID_Main.LockSys_Info,
        FldID_Main.JourKey_LockSys_Info,
        FldID_Main.JourCyl_LockSys_Info,
        FldID_Main.Build_RoomDescA,
        FldID_Main.Build_RoomDescB
      };

    #endregion

    /// <summary>
    /// Handles a click on a grid column header. If the column's field is already part of the active
    /// field sort, its direction is flipped in place. Otherwise the active sort is replaced by this
    /// field alone and all sort images are cleared. Either way the mode becomes SortByFld and a
    /// sort event is fired. The work runs inside a wait indicator with a 250 delay.
    /// </summary>
    public void UpdGridColSort(MyGrid Grid, MyGridCol_Main HitCol)
    {
      using (Program.MainForm.NewWait(250, MyCult.GetStr_Dots(StrID.Sorting)))
      {
        // The dictionary is empty unless the mode is already SortByFld. After an input-order sort,
        // the first click therefore always starts a new single-field sort.
        using (var Dict = _PopulateSortDict())
        {
          // Toggle sort direction
          MySortFldB SortFld;
          // The dictionary holds the same sort-field objects as the active list, so changing
          // m_Direction here changes the active sort itself.
          if (Dict.TryGetValue(HitCol.p_Fld, out SortFld))
          {
            if (SortFld.m_Direction == SortDirection.Ascending)
            {
              SortFld.m_Direction = SortDirection.Descending;
            }
            else
            {
              SortFld.m_Direction = SortDirection.Ascending;
            }
          }
          else
          {
            SortFld = HitCol.p_Fld.NewSortFld();

            // Clear other sort cols, remove sort image
            p_Module.p_Sort_Active.p_List.Clear();
            p_Module.p_Sort_Active.p_List.Add(SortFld);

            // The cast assumes every column in the grid is a MyGridCol_Main.
            Grid.p_Columns.ForEach(x => ((MyGridCol_Main)x).p_SortImage = null);
          }

          // When a direction is toggled, only this column's image is refreshed; other columns of a
          // multi-field sort keep theirs.
          HitCol.p_SortImage = _GetSortImage(SortFld);

          // Set indicator for "sort by field"
          p_Module.p_Sort_Active.p_Mode = SortMode.SortByFld;

          // Fired only after the list, the direction and the mode are all set, so listeners see
          // the finished sort state.
          MyEvent.FireProgEventCtrl(null, CtrlFlag.Sort);
        }
      }
    }
    /// <summary>
    /// Replaces the saved grid column list with copies of the grid's current columns, so later
    /// changes to the grid do not alter the saved state. A null grid leaves the saved list
    /// untouched.
    /// </summary>
    public void UpdGridColChg(MyGrid Grid)
    {
      if (Grid != null)
      {
        p_Module.p_List_Grid.Clear();

        foreach (MyGridCol_Main Col in Grid.p_Columns)
        {
          p_Module.p_List_Grid.Add(Col.Cpy());
        }
      }
    }

    /// <summary>
    /// Maps each field of the active field sort to its sort entry. In any other mode it returns an
    /// empty map, so no column shows a sort image.
    /// </summary>
    MyDictionary<MyFldB, MySortFldB> _PopulateSortDict()
    {
      MyDictionary<MyFldB, MySortFldB> Dict = new MyDictionary<MyFldB, MySortFldB>();
      if (p_Module.p_Sort_Active.p_Mode == SortMode.SortByFld)
      {
        foreach (var SortFld in p_Module.p_Sort_Active.p_List)
        {
          Dict.Add(SortFld.m_Fld, SortFld);
        }
      }
      return Dict;
    }
    Image _GetSortImage(MySortFldB SortFld)
    {
      // Ascending shows the up arrow; every other direction shows the down arrow.
      return SortFld.m_Direction == SortDirection.Ascending ? Resources.Sort_up : Resources.Sort_down;
    }

    // --------------------------- Construct output collections ---------------------------

    public MyList<MyGridColumnBase> NewGridCol_List()
    {
      // Returns copies of the saved grid columns. Columns whose field is in the active field sort
      // get the matching arrow image, and the rest keep whatever image the copy carries.
      MyList<MyGridColumnBase> List = new MyList<MyGridColumnBase>();

      using (var Dict = _PopulateSortDict())
      {
        foreach (var Col1 in p_Module.p_List_Grid)
        {
          MyGridCol_Main Col = ((MyGridCol_Main)Col1).Cpy();

          MySortFldB SortFld;
          if (Dict.TryGetValue(Col.p_Fld, out SortFld))
          {
            Col.p_SortImage = _GetSortImage(SortFld);
          }

          List.Add(Col);
        }
      }
      return List;
    }
    /// <summary>
    /// Puts the given fields first, in the given order, followed by the remaining saved columns in
    /// saved order. Example: with saved columns [A, B, C] and FirstColFld [C, D], the result is [C
    /// copied and flagged Marked_A, new D, A, B].
    /// </summary>
    public MyList<MyGridColumnBase> NewGridCol_List_FirstColSel(bool HasTitleImage, params MyFldMain[] FirstColFld)
    {
      MyList<MyGridColumnBase> List = new MyList<MyGridColumnBase>();

      if (FirstColFld != null)
        foreach (MyFldMain Fld in FirstColFld)
        {
          MyGridCol_Main Col = p_Module.p_List_Grid.Find(c => ((MyGridCol_Main)c).p_Fld == Fld) as MyGridCol_Main;
          if (Col == null)
          {
            // A field with no saved column gets a new visible, movable, marked column 150 wide.
            Col = MyGridCol_Main.New(Fld, 150, GridColumnFlag.Visible | GridColumnFlag.Move | GridColumnFlag.Marked);
          }
          else
          {
            Col = Col.Cpy();
            Col.p_Flags |= GridColumnFlag.Marked_A;
          }
          List.Add(Col);
        }

      foreach (var Col1 in p_Module.p_List_Grid)
      {
        MyGridCol_Main Col = (MyGridCol_Main)Col1;

        // Fields already placed at the front are skipped here, so no field appears twice.
        if (FirstColFld == null || !FirstColFld.Contains(Col.p_Fld))
        {
          // Clone
          Col = Col.Cpy();

          List.Add(Col);
        }
      }

      // Clears the title-image flag on every column, including the leading ones, when the list is
      // used without title images.
      if (!HasTitleImage)
      {
        // If used as tooltip
        List.ForEach(c => c.p_Flags &= ~GridColumnFlag.TitleImage);
      }
      return List;
    }

    /// <summary>
    /// Gives a single ascending ordinal sort on the table's sort-key field, which is the order
    /// EnsureSortKey_Between keeps. Only Key, Cyl, KeySuiting and CylSuiting have such a field; any
    /// other table shows a debug message and gets an empty list.
    /// </summary>
    public MyList<MySortFldB> GetUserDefSortFldList()
    {
      FldID_Main FldID = FldID_Main.Undefined_Undefined;
      switch (p_TblID)
      {
        case TblID_Main.Key:
          FldID = FldID_Main.Key_SortKey;
          break;

        case TblID_Main.Cyl:
          FldID = FldID_Main.Cyl_SortKey;
          break;

        case TblID_Main.KeySuiting:
          FldID = FldID_Main.KeySuiting_SortKey_K;
          break;

        case TblID_Main.CylSuiting:
          FldID = FldID_Main.CylSuiting_SortKey_C;
          break;

        default:
          MyEnvironment.ShowDebugMsgBox("Tbl not supported for SortByInputOrder");
          break;
      }

      if (FldID == FldID_Main.Undefined_Undefined)
      {
        return new MyList<MySortFldB>();
      }

      return new MyList<MySortFldB>(new MySortFldB(FldID, SortFunction.TextOrdinal, SortDirection.Ascending));
    }
    /// <summary>
    /// In input-order mode the sort list is built fresh on each call from the sort-key field.
    /// Otherwise the module's active list is returned as p_Sort_Active.p_List gives it.
    /// </summary>
    public MyList<MySortFldB> GetActiveSortFldList()
    {
      // Special case allow user defined sort order
      if (p_Module.p_Sort_Active.p_Mode == SortMode.SortByInputOrder)
      {
        // A table that is not marked for user-defined sort only triggers a debug message; it still
        // proceeds to the sort-key list, which is empty for unsupported tables.
        if (!p_CanHaveUserDefSort)
        {
          MyEnvironment.ShowDebugMsgBox("p_HasSortByInputOrder not set");
        }
        return GetUserDefSortFldList();
      }

      return p_Module.p_Sort_Active.p_List;
    }
  }
}
