/*
 * Declares the record contracts for the main and app-data tables. IMyRecB gives main records
 * insert, update, insert-or-update and delete operations, with overloads that take InsFlag or
 * UpdFlag options. The other interfaces build on it for journal rows, protection, status,
 * structure data and key or cylinder records. Key and cylinder records reach their suiting records
 * either through a field or through a RecFlag side, and they can copy themselves according to a
 * CpyMode.
 */
using KeyMagic.Sources.Dialogs;
using System;

namespace KeyMagic.Sources.DataBase {
  /// <summary>
  /// Base persistence contract; InsertRec and UpdateRec each come in a plain form and a form that
  /// takes InsFlag or UpdFlag options.
  /// </summary>
  public interface IMyRecB {

    void InsertRec(InsFlag flag);
    void InsertRec();

    void UpdateRec(UpdFlag f);
    void UpdateRec();

    void InsertOrUpdateRec();

    void DeleteRec();
  }

  #region AppData (Sys user program)

  /// <summary>
  /// Read-only identity of an app-data record: a numeric ID, a timestamp and a GUID.
  /// </summary>
  internal interface IMyRecAppData {

    int p_ID { get; }
    long p_Timestamp { get; }
    Guid p_Guid { get; }

  };

  #endregion

  #region Master

  #region Journal

  /// <summary>
  /// Journal row holding an old and a new status, a date, a user name, and the IDs of a main record
  /// and a connected record.
  /// </summary>
  public interface IMyRecMain_Jour : IMyRecB {

    Status p_StatusOld { get; set; }
    Status p_StatusNew { get; set; }

    DateTime p_Date { get; set; }
    string p_StatUser { get; set; }

    int p_MainID { get; set; }
    int p_ConID { get; set; }

    /// <summary>
    /// CpyFld copies one field from RecCpyFrom; CpyFld_NoNull takes separate source and target
    /// fields, so a value can move between two different fields.
    /// </summary>
    void CpyFld(MyDbMaster<TblID_Main, FldID_Main>.MyRecB RecCpyFrom, MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld);
    void CpyFld_NoNull(MyDbMaster<TblID_Main, FldID_Main>.MyRecB RecCpyFrom, MyDbMaster<TblID_Main, FldID_Main>.MyFldB FldFrom, MyDbMaster<TblID_Main, FldID_Main>.MyFldB FldTo);

  }

  #endregion

  #region Protect

  public interface IMyRecMain_Protect : IMyRecB {
  #region Object property
    ProtectType p_ProtectType { get; set; }
  #endregion

    bool SetProtectType(ProtectType pt);
  }

  #endregion

  #region KeyOrCyl

  /// <summary>
  /// Shared by key or cylinder records and their journal rows; both can fetch their lock system
  /// record and their type information.
  /// </summary>
  public interface IMyRecMain_KeyOrCylOrJourKeyOrCyl : IMyRecMain_KeyOrCylOrJourKeyOrCylOrSuiting {

    MyRecMain_LockSys GetForeignRec_LockSys();
    MyKeyOrCylTypeInfo GetTypeInfo();
  }

  public interface IMyRecMain_KeyOrCylOrJourKeyOrCylOrSuiting {
  #region Misc interface methods
    CommonControls.MyCellInfo GetCellInfo_Stu(RecFlag Flag);
  #endregion
  }

  /// <summary>
  /// Shared by key, cylinder and suiting records, each of which is tied to a lock system through
  /// p_LockSysID.
  /// </summary>
  public interface IMyRecMain_KeyOrCylOrSuiting : IMyRecB, IMyRecMain_KeyOrCylOrJourKeyOrCylOrSuiting {

    MyRecMain_LockSys GetForeignRec_LockSys();

    #region Object property
      int p_LockSysID { get; set; }
    #endregion
  }

  /// <summary>
  /// Full key or cylinder record; p_IsKey tells which of the two a given record is.
  /// </summary>
  public interface IMyRecMain_KeyOrCyl : IMyRecMain_Protect, IMyRecB, IMyRecMain_Stu, IMyRecMain_KeyOrCylOrJourKeyOrCyl, IMyRecMain_KeyOrCylOrJourKeyOrCylOrSuiting {

  #region Primary property properties

    MyDbMaster<TblID_Main, FldID_Main>.MyTblB p_Tbl { get; }
    int p_ID { get; }
    bool p_IsKey { get; }
  #endregion
  #region Object property methods

    int p_LockSysID { get; set; }

    int p_SuitingA_ID { get; set; }
    int p_SuitingB_ID { get; set; }

    /// <summary>
    /// The suiting A and B IDs can be read and written either through the field that holds them or
    /// through a RecFlag side.
    /// </summary>
    int GetSuitingID(MyFldMain Fld);
    int GetSuitingID(RecFlag Flag);

    void SetSuitingID(MyFldMain Fld, int ID);
    void SetSuitingID(RecFlag Flag, int ID);
  #endregion
  #region Object property properties

    int p_OrderID { get; set; }

    int p_Quantity { get; set; }

    string p_ContNo { get; set; }

    Status p_Status { get; set; }

    Guid p_Guid { get; set; }

        MyArtItem ArtItem { get; }
        string p_Article { get; set; }
        string p_Article_Disp { get; }
        string GetArticle_ForOrder(out bool changed);

    string p_SortKey { get; set; }

    string p_MechDesc { get; }

    string p_Note { get; set; }
  #endregion

    /// <summary>
    /// Loads a suiting record chosen the same two ways as the ID accessors: by foreign field or by
    /// RecFlag side.
    /// </summary>
    MyRecMain_Suiting GetForeignRec_Suiting(MyFldMain ForeignFld);

    MyRecMain_Suiting GetForeignRec_Suiting(RecFlag Flag);

    MyDbMaster<TblID_Main, FldID_Main>.MyRecB Cpy(CpyMode Mode);
  }
  #endregion

  #region Stu

  /// <summary>
  /// Structure data per record; the electronic description and the structure container are read and
  /// set separately for each RecFlag side.
  /// </summary>
  public interface IMyRecMain_Stu : IMyRecB {

  #region Primary property

        MyStu p_Stu { get; }

  #endregion

    #region Misc methods

    string GetElecDesc(RecFlag Flag);

    void SetElecDesc(RecFlag Flag, string ElecDesc);

    #endregion

        MyCont_Struct GetStruct(RecFlag Flag);

    void SetStruct(RecFlag Flag, MyCont_Struct Struct);
  }

  #endregion

  #region Status

  /// <summary>
  /// Journal row for a key or cylinder. It exposes read-only lock system and article data, plus the
  /// table IDs of the record and of its suiting table.
  /// </summary>
  public interface IMyRecMain_JourKeyOrCyl : IMyRecMain_Stu, IMyRecB, IMyRecMain_KeyOrCylOrJourKeyOrCyl, IMyRecMain_KeyOrCylOrJourKeyOrCylOrSuiting {

  #region Primary property properties

    string p_LockSys_Brand { get; }
    string p_LockSys_Number { get; }
    CommonClasses.SystemType p_LockSys_SysType { get; }
    CommonClasses.SysClass p_LockSys_SysClass { get; }
    bool p_LockSys_SystemType_IsMech { get; }
    bool p_LockSys_SystemType_IsElec { get; }

    MyArtItem ArtItem { get; }
    string p_Article { get; }
    string p_Article_Order { get; }
    string p_Article_Disp { get; }

    TblID_Main p_TblID_KeyOrCyl { get; }
    TblID_Main p_TblID_KeyOrCylSuiting { get; }
  #endregion

    MyDbMaster<TblID_Main, FldID_Main>.MyRecB GetForeignRec(MyDbMaster<TblID_Main, FldID_Main>.MyFldB ForeignFld);
  }

  /// <summary>
  /// Record that carries a status together with a quantity, the time of the last status change and
  /// the user who made it. SetStatus and SetStatus_Ordered return a bool, and NewJour builds a
  /// journal row for a change away from StatOld.
  /// </summary>
  public interface IMyRecMain_Status : IMyRecB {

  #region Primary property
    MyDbMaster<TblID_Main, FldID_Main>.MyTblB p_Tbl { get; }
  #endregion
  #region Object property
    #region Journal Origin

      int p_Quantity { get; set; }

      Status p_Status { get; set; }

      DateTime p_LastStatUpd { get; set; }

      string p_LastStatUser { get; set; }
    #endregion
  #endregion
  #region Object property methods

    bool SetStatus(Status s);
    bool SetStatus_Ordered();

    int p_StatConID { get; set; }
  #endregion

    MyDbMaster<TblID_Main, FldID_Main>.MyRecB GetConRec();

    IMyRecMain_Jour NewJour(Status StatOld, MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec_KeyOrDoor);

    MyDbMaster<TblID_Main, FldID_Main>.MyRecB Cpy(CpyMode Mode);

    int p_ID { get; set; }
    void CpyFld(MyDbMaster<TblID_Main, FldID_Main>.MyRecB RecCpyFrom, MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld);
  }

  #endregion

  #endregion
}
