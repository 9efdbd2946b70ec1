/*
 * Collects database rows for one record type of a delimited text export, validates them, and
 * writes one line per record. LoadRecord fills m_Dict_Rec according to the query mode, often by
 * handing rows to sibling modules through the parent m_KwdExp. The Test_* methods and
 * AddForeignRecForUniqueTest then read those dictionaries and attach errors or hints to records or
 * to the module. ExportRecord turns the dictionary into text through WriteList, FormatLine and
 * _Format_Fld, and may update status, protection or journal rows on the way. Sibling modules are
 * found through m_KwdExp.m_Dict_Rid2ModExp, so several query modes need another type to be loaded
 * first and raise a debug message box otherwise. Both phases report through Status and are padded
 * to a minimum duration unless MyKwd.speedUp is set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.Threading;

namespace KeyMagic.Sources
  {
  /// <summary>
  /// One instance exists per KwdRid of an export. It owns the records chosen for that type in
  /// m_Dict_Rec, the module-level errors in m_Hash_Error and the unique-field choice. It reaches
  /// other record types only through m_KwdExp.m_Dict_Rid2ModExp, so it may read or add to a
  /// sibling's records. AddForeignRecForUniqueTest, the Suiting and Journal export paths and
  /// several LoadRecord branches do exactly that.
  /// </summary>
  public class MyKwdModExp : MyKwdMod
    {
    /// <summary>
    /// Shared parent of all modules. It supplies the version, delimiter and export flags, the
    /// master order or lock system, the sibling module map, and the Try_AddRec_List routing that
    /// LoadRecord uses to fill other modules.
    /// </summary>
    public MyKwdExp   m_KwdExp;
    /// <summary>
    /// Selects the branch of LoadRecord that builds this module's record set. None leaves the
    /// module empty but still ends with Analyse_OK.
    /// </summary>
    public KwdExpQueryMode m_QryMode;
    /// <summary>
    /// Bit set read by IsFlagSet and changed by SetFlag. The constructor may add Fix_Empty_LockSys,
    /// and the Loaded and CheckBox_Set properties write their bits here.
    /// </summary>
    KwdExpModuleFlag  m_ModuleFlag;

    /// <summary>
    /// Candidate unique fields kept in display-text order for GetUniqueFld_List_ComboBox. The
    /// chosen field itself is stored through Fld_Unique, not read from this list.
    /// </summary>
    MyList<MyFldMain>   m_List_Fld_Unique;
    /// <summary>
    /// Versions this module offers. When the constructor receives null, it is filled with every
    /// ImpExpVers whose file format maps to ImpExpFlag.Kwd.
    /// </summary>
    public MyHashSet<ImpExpVers>  m_Hash_Vers;
    /// <summary>
    /// Counts written lines. WriteList increments it on this module, or, for Suiting and Journal
    /// writers, on the sibling module that matches each line's m_Rid.
    /// </summary>
    public int        m_Cnt_Exported;
    /// <summary>
    /// Next key for records added in AddDummyID mode. It counts down from int.MaxValue, so the
    /// first paired record gets 2147483647, the second 2147483646, and so on.
    /// </summary>
    int               m_NextDummyID;

    /// <summary>
    /// Record types whose referenced rows AddForeignRecForUniqueTest copies into the matching
    /// sibling modules. When the constructor receives no list, the defaults per KwdRid come from
    /// _Init_RidForeign.
    /// </summary>
    public MyHashSet<KwdRid> m_Hash_RidForeign;
    /// <summary>
    /// Errors and hints that concern the module as a whole rather than one record.
    /// Test_KeyCylSuiting_HasAny adds to it, and Has_Error, Has_Hint and the two Format methods
    /// read it.
    /// </summary>
    public MyHashSet<IMyImpExpErrItem>  m_Hash_Error;
    /// <summary>
    /// Stays null when the table is p_Undefined, because the constructor assigns it only when
    /// HasSort is true.
    /// </summary>
    public  IComparer<MyGridRowBase>    m_Comparer;
    /// <summary>
    /// Records of this module. In Normal mode they are keyed by the first row's p_ID, in AddDummyID
    /// mode by values from m_NextDummyID.
    /// </summary>
    public  MyKwdExpRecDict   m_Dict_Rec;
    /// <summary>
    /// Tests configured for this module. It is created in the constructor, so it is never null
    /// afterwards and is simply empty when no tests are passed.
    /// </summary>
    public  MyHashSet<Exp_Test> m_Hash_Test;
    /// <summary>
    /// status holds the last value assigned. statusAnalyse and statusExport each keep the last
    /// value of their own phase, so the Status setter decides which of the two a new value also
    /// lands in.
    /// </summary>
    KwdModExpStatus           status;
    KwdModExpStatus           statusAnalyse;
    KwdModExpStatus           statusExport;
    /// <summary>
    /// Backing field of Fld_Unique. It is only kept for types other than KeySuiting, CylSuiting and
    /// the three journal types, whose getter derives the field from the Suiting or Journal module
    /// instead.
    /// </summary>
    MyFldMain                 m_Fld_Unique;
    /// <summary>
    /// Times each LoadRecord or ExportRecord run, from Work_Start to Work_Stop, so that Work_Stop
    /// can pad the run to a minimum length.
    /// </summary>
    Stopwatch                 m_sw = new Stopwatch();

    public  KwdModExpStatus Status
      {
      get{ return  status; }
      // Copies the value into the matching phase field as well. Cancelled is treated as an
      // analysis value, so a cancelled export sets Status and StatusAnalyse to Cancelled while
      // StatusExport keeps Export_Running. Values outside both groups change only status.
      set
        {
        status          =  value;
        switch(status)
          {
          case KwdModExpStatus.Pending: 
          case KwdModExpStatus.Analyse_Running: 
          case KwdModExpStatus.Analyse_Err: 
          case KwdModExpStatus.Analyse_OK: 
          case KwdModExpStatus.Cancelled:
            statusAnalyse =  value;
            break;

          case KwdModExpStatus.Export_Running: 
          case KwdModExpStatus.Export_Err: 
          case KwdModExpStatus.Export_OK: 
            statusExport  =  value;
            break;

          default:
            break;
          }
        }
      }

    /// <summary>
    /// Last analysis-phase and last export-phase values, kept apart by the Status setter.
    /// </summary>
    public  KwdModExpStatus StatusAnalyse   { get{ return statusAnalyse; } }
    public  KwdModExpStatus StatusExport    { get{ return statusExport; } }

    /// <summary>
    /// Assignment order matters here. The base constructor supplies m_Tbl and m_Dict_Fld, which
    /// HasSort and _Init_UniqueFld read, and m_KwdExp must be set before _Init_UniqueFld looks up
    /// p_Vers. A null ExpTest, arrayUnique, RidForeign or Vers each falls back to a default chosen
    /// from Rid.
    /// </summary>
    public MyKwdModExp(MyKwdExp KwdExp,
                       KwdRid Rid,
                       KwdExpQueryMode QryMode,
                       KwdExpModuleFlag ModuleFlag,
                       Exp_Test[]     ExpTest,
                       FldID_Main[]  arrayUnique,
                       KwdRid[]      RidForeign,
                       ImpExpVers[]  Vers,
                       IComparer<MyGridRowBase> Comparer)
      : base(KwdExp, Rid)
      {
      m_KwdExp      =  KwdExp;
      m_QryMode     =  QryMode;
      m_ModuleFlag  =  ModuleFlag;

      m_Hash_Test = new MyHashSet<Exp_Test>();
      if(ExpTest != null)
        m_Hash_Test.AddRange(ExpTest);

      m_Cnt_Exported                   =  0;
      m_NextDummyID                   =  int.MaxValue;
      m_Dict_Rec                      =  new MyKwdExpRecDict();
      m_Hash_Error                    =  new MyHashSet<IMyImpExpErrItem>();
      m_Comparer                      =  null;
      // Picks the sort order: an explicit Comparer always wins. Otherwise Key, Cyl, KeySuiting,
      // CylSuiting and Suiting use the user-defined grid sort, and every other type uses the
      // table's default grid-row comparer.
      if(HasSort)
        {
        if(Comparer == null)
          {
          if(Rid == KwdRid.Key
          || Rid == KwdRid.Cyl
          || Rid == KwdRid.KeySuiting
          || Rid == KwdRid.CylSuiting
          || Rid == KwdRid.Suiting)
            {
            m_Comparer    =  m_Tbl.NewComparer_GridRow_UserDefSort();
            }
          else
            {
            m_Comparer    =  m_Tbl.NewComparer_GridRow();
            }
          }
        else
          m_Comparer    =  Comparer;
        }
      // Per-record error and hint summaries start false. Code outside this class sets them, and
      // Has_Error, Has_Hint and the Format methods combine them with m_Hash_Error.
      Recs_HasAnyErr  =  false;
      Recs_HasAnyHint =  false;

      _Init_UniqueFld(arrayUnique);
      _Init_RidForeign(RidForeign);

      // A null Vers means every version whose file format is Kwd; a passed array is copied as is.
      m_Hash_Vers                   =  new MyHashSet<ImpExpVers>();
      if(Vers == null)
        m_Hash_Vers.AddRange(MyTools.GetEnumValues<ImpExpVers>
                             ( x => MyDlgData_ImpExp.m_Data.GetFileFormat_ByVersion(x) == ImpExpFlag.Kwd)
                           );
      else
        m_Hash_Vers.AddRange(Vers);

      // For version Kwd_13, Key, Cyl, JourKey and JourCyl get Fix_Empty_LockSys. _AddRec_List then
      // attaches faked lock systems to records whose lock system is missing or lacks the needed
      // mech or elec system type.
      if(m_KwdExp.p_Vers == ImpExpVers.Kwd_13)
        {
        if(Rid == KwdRid.Key || Rid == KwdRid.Cyl || Rid == KwdRid.JourKey || Rid == KwdRid.JourCyl)
          {
          m_ModuleFlag |= KwdExpModuleFlag.Fix_Empty_LockSys;
          }
        }
      }

    #region Load/Export
    /// <summary>
    /// Restarts rather than resumes, so each load or export run is timed from zero.
    /// </summary>
    public  void  Work_Start()
      {
      m_sw.Restart();
      }

    /// <summary>
    /// Pads the run to MinWaitTime milliseconds by polling every 20 ms, unless MyKwd.speedUp is
    /// set. For example, a run that took 120 ms with MinWaitTime 300 loops about nine times before
    /// the stopwatch stops. A run already past the limit returns at once.
    /// </summary>
    public  void  Work_Stop(int MinWaitTime)
      {
      if(MyKwd.speedUp == false)
        {
        while(m_sw.ElapsedMilliseconds < MinWaitTime)
          Thread.Sleep(20);
        }
      m_sw.Stop();
      }

    /// <summary>
    /// Fills this module, and in many modes its siblings, according to m_QryMode and KwdRid.
    /// Branches that route rows through m_KwdExp.Try_AddRec_List let one module load several types.
    /// The other modules of that mode then only call CheckLoaded, so the loading module must run
    /// before them. Unsupported combinations show a debug message box and still end as Analyse_OK.
    /// </summary>
    public  void  LoadRecord(IMyWorker Worker)
      {
      // Starts as Cancelled, so every early return on cancellation ends as Cancelled through the
      // finally block. Only completing the switch gives Analyse_OK, and any exception gives
      // Analyse_Err.
      KwdModExpStatus NewStatus         =  KwdModExpStatus.Cancelled;
      // Main rows get Export and other rows Export_Other, both with Unique_Test. The MechElec
      // variants also add Unique_Test_MechElec, so those rows take part in Test_MechElec_Unique as
      // well.
      KwdExpRecFlag   FlagExp           =  KwdExpRecFlag.Export | KwdExpRecFlag.Unique_Test;
      KwdExpRecFlag   FlagOther         =  KwdExpRecFlag.Export_Other | KwdExpRecFlag.Unique_Test;
      KwdExpRecFlag   FlagExpMechElec   =  FlagExp   | KwdExpRecFlag.Unique_Test_MechElec;
      KwdExpRecFlag   FlagOtherMechElec =  FlagOther | KwdExpRecFlag.Unique_Test_MechElec;

      try
        {
        Work_Start();
        if(Worker.p_IsCancellationPending)
          return;

        switch(m_QryMode)
          {
          case KwdExpQueryMode.None:
            break;

          // Uses the rows the parent already holds in p_List_Rec instead of querying.
          case KwdExpQueryMode.PassedList:
            AddRec_List(FlagExp, KwdExpAddMode.Normal, m_KwdExp.p_List_Rec, Worker);
            break;

          case KwdExpQueryMode.All:
            switch(KwdRid)
              {
              // Person rows need the Order module loaded first, because with Export_PersFromOrder
              // the loaded orders are handed to PersonFromOrderHelper after all persons are added.
              case KwdRid.Pers:
                {
                if(m_KwdExp.CheckLoaded(new KwdRid[] { KwdRid.Order }) == false)
                  {
                  MyEnvironment.ShowDebugMsgBox();
                  break;
                  }
                using(MyList<MyGridRowBase> ListPers = DbM_Cluster.M.LoadList_All(m_Tbl, Worker))
                  {
                  if(Worker.p_IsCancellationPending)
                    return;
                  AddRec_List(FlagExp, KwdExpAddMode.Normal, ListPers, Worker);
                  }
                if(IsFlagSet(KwdExpModuleFlag.Export_PersFromOrder))
                  m_KwdExp.PersonFromOrderHelper(Worker, m_KwdExp.GetList_Rec1<MyRecMain_Order>(KwdRid.Order).ToArray());
                } break;

              // Loads all suitings once and splits them by p_IsKeySuiting and p_IsCylSuiting into
              // the two sibling modules. A row with both properties lands in both, and a row with
              // neither is dropped.
              case KwdRid.Suiting:
                using(MyList<MyGridRowBase> ListAll = DbM_Cluster.M.LoadList_All(MyTblMain.p_Suiting, Worker))
                  {
                  using(MyList<MyGridRowBase> ListKeySuiting = ListAll.FindAll(r => ((MyRecMain_Suiting)r).p_IsKeySuiting))
                    {
                    using(MyList<MyGridRowBase> ListCylSuiting = ListAll.FindAll(r => ((MyRecMain_Suiting)r).p_IsCylSuiting))
                      {
                      m_KwdExp.Try_AddRec_List(KwdRid.KeySuiting, FlagExp, KwdExpAddMode.Normal, ListKeySuiting, Worker);
                      if(Worker.p_IsCancellationPending)
                        return;
                      m_KwdExp.Try_AddRec_List(KwdRid.CylSuiting, FlagExp, KwdExpAddMode.Normal, ListCylSuiting, Worker);
                      }
                    }
                  }
                break;

              default:
                using(MyList<MyGridRowBase> ListAll = DbM_Cluster.M.LoadList_All(m_Tbl, Worker))
                  {
                  AddRec_List(FlagExp, KwdExpAddMode.Normal, ListAll, Worker);
                  }
                break;
              }
            break;

          // In this mode the Key module loads lock systems, keys, cyls, suitings and Epos rows in
          // one call and routes each list to its module. The LockSys, Cyl, Epos and Suiting
          // modules only verify that their records were already delivered.
          case KwdExpQueryMode.AllFrom_Order_Symelor_New:
            switch(KwdRid)
              {
              case KwdRid.Key:
                {
                if(m_KwdExp.CheckLoaded(new KwdRid[] { KwdRid.Order }) == false)
                  {
                  MyEnvironment.ShowDebugMsgBox();
                  break;
                  }
                MyKwdModExp ModKey;
                // Reads IgnoreNotConnectedEpos from whichever module is registered for Key. If
                // none is registered, the flag is treated as false.
                bool        IgnoreEpos  =  m_KwdExp.m_Dict_Rid2ModExp.TryGetValue(KwdRid.Key, out ModKey)
                                        && ModKey.IsFlagSet(KwdExpModuleFlag.IgnoreNotConnectedEpos);
                MyDictionary<int, MyGridRowBase>  DictLockSys;
                MyList<MyGridRowBase>             ListKey, ListKeyOther, ListCyl, ListCylOther, ListKeySuiting, ListCylSuiting, ListEpos;

                // The two leading booleans passed to the loader differ between the New, Reorder
                // and Struct modes; their effect lies inside LoadList_KwdExport_Symelor_ByOrder.
                DbM_Cluster.M.LoadList_KwdExport_Symelor_ByOrder(true, true, IgnoreEpos, m_KwdExp.m_Master_Order,
                                                              out DictLockSys, out ListKey, out ListKeyOther, out ListCyl, out ListCylOther,
                                                              out ListKeySuiting, out ListCylSuiting, out ListEpos, Worker);
                if(Worker.p_IsCancellationPending)
                  return;
                m_KwdExp.Try_AddRec_List(KwdRid.LockSys, FlagExp, KwdExpAddMode.Normal, DictLockSys.Values, Worker);
                if(Worker.p_IsCancellationPending)
                  return;
                // Key and Cyl rows arrive in two lists each: the main lists are added as export
                // rows and the "Other" lists as Export_Other rows. Both get mech/elec unique
                // testing.
                m_KwdExp.Try_AddRec_List(KwdRid.Key, FlagExpMechElec, KwdExpAddMode.Normal, ListKey, Worker);
                if(Worker.p_IsCancellationPending)
                  return;
                m_KwdExp.Try_AddRec_List(KwdRid.Key, FlagOtherMechElec, KwdExpAddMode.Normal, ListKeyOther, Worker);
                if(Worker.p_IsCancellationPending)
                  return;
                m_KwdExp.Try_AddRec_List(KwdRid.Cyl, FlagExpMechElec, KwdExpAddMode.Normal, ListCyl, Worker);
                if(Worker.p_IsCancellationPending)
                  return;
                m_KwdExp.Try_AddRec_List(KwdRid.Cyl, FlagOtherMechElec, KwdExpAddMode.Normal, ListCylOther, Worker);
                if(Worker.p_IsCancellationPending)
                  return;
                m_KwdExp.Try_AddRec_List(KwdRid.KeySuiting, FlagExp, KwdExpAddMode.Normal, ListKeySuiting, Worker);
                if(Worker.p_IsCancellationPending)
                  return;
                m_KwdExp.Try_AddRec_List(KwdRid.CylSuiting, FlagExp, KwdExpAddMode.Normal, ListCylSuiting, Worker);
                if(Worker.p_IsCancellationPending)
                  return;
                m_KwdExp.Try_AddRec_List(KwdRid.Epos, FlagExp, KwdExpAddMode.Normal, ListEpos, Worker);
                // Order item GUID maps are built only from the main key and cyl lists, after all
                // modules are filled.
                m_KwdExp.Create_OrderItemGuid_ForKey(ListKey, m_KwdExp.m_Dict_KeyGuid2Guid, Worker);
                if(Worker.p_IsCancellationPending)
                  return;
                m_KwdExp.Create_OrderItemGuid_ForCyl(ListCyl, m_KwdExp.m_Dict_CylGuid2Guid, Worker);
                } break;

              case KwdRid.LockSys:
              case KwdRid.Cyl:
              case KwdRid.Epos:
                if(m_KwdExp.CheckLoaded(new KwdRid[] { KwdRid }) == false)
                  MyEnvironment.ShowDebugMsgBox();
                break;

              case KwdRid.Suiting:
                if(m_KwdExp.CheckLoaded(new KwdRid[] { KwdRid.KeySuiting, KwdRid.CylSuiting }) == false)
                  MyEnvironment.ShowDebugMsgBox();
                break;

              default:
                MyEnvironment.ShowDebugMsgBox();
                break;
              }
            break;

          // Unlike the New mode, the "Other" key and cyl lists are added with Unique_Test_MechElec
          // alone. They carry neither Export nor Export_Other and only serve as comparison data in
          // Test_MechElec_Unique. This mode adds no KeySuiting or CylSuiting records.
          case KwdExpQueryMode.AllFrom_Order_Symelor_Reorder:
            switch(KwdRid)
              {
              case KwdRid.Key:
                {
                if(m_KwdExp.CheckLoaded(new KwdRid[] { KwdRid.Order }) == false)
                  {
                  MyEnvironment.ShowDebugMsgBox();
                  break;
                  }
                MyKwdModExp ModKey;
                bool        IgnoreEpos  =  m_KwdExp.m_Dict_Rid2ModExp.TryGetValue(KwdRid.Key, out ModKey)
                                        && ModKey.IsFlagSet(KwdExpModuleFlag.IgnoreNotConnectedEpos);
                MyDictionary<int, MyGridRowBase>  DictLockSys;
                MyList<MyGridRowBase>             ListKey, ListKeyOther, ListCyl, ListCylOther, ListKeySuiting, ListCylSuiting, ListEpos;

                DbM_Cluster.M.LoadList_KwdExport_Symelor_ByOrder(true, false, IgnoreEpos, m_KwdExp.m_Master_Order,
                                                              out DictLockSys, out ListKey, out ListKeyOther, out ListCyl, out ListCylOther,
                                                              out ListKeySuiting, out ListCylSuiting, out ListEpos, Worker);
                if(Worker.p_IsCancellationPending)
                  return;
                m_KwdExp.Try_AddRec_List(KwdRid.LockSys, FlagExp, KwdExpAddMode.Normal, DictLockSys.Values, Worker);
                if(Worker.p_IsCancellationPending)
                  return;
                m_KwdExp.Try_AddRec_List(KwdRid.Key, FlagExpMechElec, KwdExpAddMode.Normal, ListKey, Worker);
                if(Worker.p_IsCancellationPending)
                  return;
                m_KwdExp.Try_AddRec_List(KwdRid.Key, KwdExpRecFlag.Unique_Test_MechElec, KwdExpAddMode.Normal, ListKeyOther, Worker);
                if(Worker.p_IsCancellationPending)
                  return;
                m_KwdExp.Try_AddRec_List(KwdRid.Cyl, FlagExpMechElec, KwdExpAddMode.Normal, ListCyl, Worker);
                if(Worker.p_IsCancellationPending)
                  return;
                m_KwdExp.Try_AddRec_List(KwdRid.Cyl, KwdExpRecFlag.Unique_Test_MechElec, KwdExpAddMode.Normal, ListCylOther, Worker);
                if(Worker.p_IsCancellationPending)
                  return;
                m_KwdExp.Try_AddRec_List(KwdRid.Epos, FlagExp, KwdExpAddMode.Normal, ListEpos, Worker);
                if(Worker.p_IsCancellationPending)
                  return;
                m_KwdExp.Create_OrderItemGuid_ForKey(ListKey, m_KwdExp.m_Dict_KeyGuid2Guid, Worker);
                if(Worker.p_IsCancellationPending)
                  return;
                m_KwdExp.Create_OrderItemGuid_ForCyl(ListCyl, m_KwdExp.m_Dict_CylGuid2Guid, Worker);
                } break;

              case KwdRid.LockSys:
              case KwdRid.Cyl:
              case KwdRid.Epos:
                if(m_KwdExp.CheckLoaded(new KwdRid[] { KwdRid }) == false)
                  MyEnvironment.ShowDebugMsgBox("LockSys not loaded");
                break;

              default:
                MyEnvironment.ShowDebugMsgBox();
                break;
              }
            break;

          // The second loader flag is true only when the selected export type is KWD_Ord_Stu_New.
          // Only the main key and cyl lists are routed, both as export rows.
          case KwdExpQueryMode.AllFrom_Order_Symelor_Struct:
            switch(KwdRid)
              {
              case KwdRid.Key:
                {
                if(m_KwdExp.CheckLoaded(new KwdRid[] { KwdRid.Order }) == false)
                  {
                  MyEnvironment.ShowDebugMsgBox();
                  break;
                  }
                MyKwdModExp ModKey;
                bool        IgnoreEpos  =  m_KwdExp.m_Dict_Rid2ModExp.TryGetValue(KwdRid.Key, out ModKey)
                                        && ModKey.IsFlagSet(KwdExpModuleFlag.IgnoreNotConnectedEpos);
                MyDictionary<int, MyGridRowBase>  DictLockSys;
                MyList<MyGridRowBase>             ListKey, ListKeyOther, ListCyl, ListCylOther, ListKeySuiting, ListCylSuiting, ListEpos;

                DbM_Cluster.M.LoadList_KwdExport_Symelor_ByOrder(false,
                                                              m_KwdExp.m_DlgData.m_ImpExpType.p_Sel.m_Type == ImpExpType.KWD_Ord_Stu_New,
                                                              IgnoreEpos, m_KwdExp.m_Master_Order,
                                                              out DictLockSys, out ListKey, out ListKeyOther, out ListCyl, out ListCylOther,
                                                              out ListKeySuiting, out ListCylSuiting, out ListEpos, Worker);
                if(Worker.p_IsCancellationPending)
                  return;
                m_KwdExp.Try_AddRec_List(KwdRid.LockSys, FlagExp, KwdExpAddMode.Normal, DictLockSys.Values, Worker);
                if(Worker.p_IsCancellationPending)
                  return;
                m_KwdExp.Try_AddRec_List(KwdRid.Key, FlagExpMechElec, KwdExpAddMode.Normal, ListKey, Worker);
                if(Worker.p_IsCancellationPending)
                  return;
                m_KwdExp.Try_AddRec_List(KwdRid.Cyl, FlagExpMechElec, KwdExpAddMode.Normal, ListCyl, Worker);
                if(Worker.p_IsCancellationPending)
                  return;
                m_KwdExp.Try_AddRec_List(KwdRid.KeySuiting, FlagExp, KwdExpAddMode.Normal, ListKeySuiting, Worker);
                if(Worker.p_IsCancellationPending)
                  return;
                m_KwdExp.Try_AddRec_List(KwdRid.CylSuiting, FlagExp, KwdExpAddMode.Normal, ListCylSuiting, Worker);
                if(Worker.p_IsCancellationPending)
                  return;
                m_KwdExp.Try_AddRec_List(KwdRid.Epos, FlagExp, KwdExpAddMode.Normal, ListEpos, Worker);
                m_KwdExp.Create_OrderItemGuid_ForKey(ListKey, m_KwdExp.m_Dict_KeyGuid2Guid, Worker);
                if(Worker.p_IsCancellationPending)
                  return;
                m_KwdExp.Create_OrderItemGuid_ForCyl(ListCyl, m_KwdExp.m_Dict_CylGuid2Guid, Worker);
                } break;

              case KwdRid.LockSys:
              case KwdRid.Cyl:
              case KwdRid.Epos:
                if(m_KwdExp.CheckLoaded(new KwdRid[] { KwdRid }) == false)
                  MyEnvironment.ShowDebugMsgBox();
                break;

              case KwdRid.Suiting:
                if(m_KwdExp.CheckLoaded(new KwdRid[] { KwdRid.KeySuiting, KwdRid.CylSuiting }) == false)
                  MyEnvironment.ShowDebugMsgBox();
                break;

              default:
                MyEnvironment.ShowDebugMsgBox();
                break;
              }
            break;

          // The six collections are created here, filled by MyRecMain_Order.LoadList_Affected,
          // routed to the sibling modules, and disposed at the end of the using blocks.
          case KwdExpQueryMode.AllFrom_Order_Affected:
            switch(KwdRid)
              {
              case KwdRid.Key:
                {
                if(m_KwdExp.CheckLoaded(new KwdRid[] { KwdRid.Order }) == false)
                  {
                  MyEnvironment.ShowDebugMsgBox();
                  break;
                  }
                using(MyDictionary<int, MyGridRowBase> DictKey = new MyDictionary<int, MyGridRowBase>())
                  {
                  using(MyDictionary<int, MyGridRowBase> DictKeyOther = new MyDictionary<int, MyGridRowBase>())
                    {
                    using(MyDictionary<int, MyGridRowBase> DictCyl = new MyDictionary<int, MyGridRowBase>())
                      {
                      using(MyDictionary<int, MyGridRowBase> DictCylOther = new MyDictionary<int, MyGridRowBase>())
                        {
                        using(MyHashSet<MyGridRowBase> HashKeySuiting = new MyHashSet<MyGridRowBase>())
                          {
                          using(MyHashSet<MyGridRowBase> HashCylSuiting = new MyHashSet<MyGridRowBase>())
                            {
                            MyRecMain_Order.LoadList_Affected(m_KwdExp.m_Master_Order,
                                                              m_KwdExp.IsFlagSet(KwdExpFlag.KeyCyl_Affected),
                                                              m_KwdExp.IsFlagSet(KwdExpFlag.FullMatrix),
                                                              DictKey, DictKeyOther, DictCyl, DictCylOther,
                                                              HashKeySuiting, HashCylSuiting, Worker);
                            if(Worker.p_IsCancellationPending)
                              return;

                            KwdExpRecFlag FlagAffected, FlagAffectedOther;
                            // The Key module's test set decides whether affected rows also get
                            // Unique_Test_MechElec. If the Cyl module's test set disagrees, only a
                            // debug message box is shown and the Key choice is still used for
                            // both.
                            if(m_KwdExp.ContainesTest(KwdRid.Key, Exp_Test.Err_KeyCyl_MechElec_Unique))
                              {
                              if(m_KwdExp.ContainesTest(KwdRid.Cyl, Exp_Test.Err_KeyCyl_MechElec_Unique) == false)
                                MyEnvironment.ShowDebugMsgBox();
                              FlagAffected        =  FlagExpMechElec;
                              FlagAffectedOther   =  FlagOtherMechElec;
                              }
                            else
                              {
                              if(m_KwdExp.ContainesTest(KwdRid.Cyl, Exp_Test.Err_KeyCyl_MechElec_Unique))
                                MyEnvironment.ShowDebugMsgBox();
                              FlagAffected        =  FlagExp;
                              FlagAffectedOther   =  FlagOther;
                              }

                            m_KwdExp.Try_AddRec_List(KwdRid.Key, FlagAffected, KwdExpAddMode.Normal, DictKey.Values, Worker);
                            if(Worker.p_IsCancellationPending)
                              return;
                            m_KwdExp.Try_AddRec_List(KwdRid.Key, FlagAffectedOther, KwdExpAddMode.Normal, DictKeyOther.Values, Worker);
                            if(Worker.p_IsCancellationPending)
                              return;
                            m_KwdExp.Try_AddRec_List(KwdRid.Cyl, FlagAffected, KwdExpAddMode.Normal, DictCyl.Values, Worker);
                            if(Worker.p_IsCancellationPending)
                              return;
                            m_KwdExp.Try_AddRec_List(KwdRid.Cyl, FlagAffectedOther, KwdExpAddMode.Normal, DictCylOther.Values, Worker);
                            if(Worker.p_IsCancellationPending)
                              return;
                            m_KwdExp.Try_AddRec_List(KwdRid.KeySuiting, FlagExp, KwdExpAddMode.Normal, HashKeySuiting, Worker);
                            if(Worker.p_IsCancellationPending)
                              return;
                            m_KwdExp.Try_AddRec_List(KwdRid.CylSuiting, FlagExp, KwdExpAddMode.Normal, HashCylSuiting, Worker);
                            }
                          }
                        }
                      }
                    }
                  }
                } break;

              case KwdRid.Cyl:
                if(m_KwdExp.CheckLoaded(new KwdRid[] { KwdRid }) == false)
                  MyEnvironment.ShowDebugMsgBox();
                break;

              case KwdRid.Suiting:
                if(m_KwdExp.CheckLoaded(new KwdRid[] { KwdRid.KeySuiting, KwdRid.CylSuiting }) == false)
                  MyEnvironment.ShowDebugMsgBox();
                break;

              default:
                MyEnvironment.ShowDebugMsgBox();
                break;
              }
            break;

          // Every type in this mode is loaded relative to the orders already held by the Order
          // module, so that module must be loaded before.
          case KwdExpQueryMode.AllFrom_Order:
            if(m_KwdExp.CheckLoaded(new KwdRid[] { KwdRid.Order }) == false)
              {
              MyEnvironment.ShowDebugMsgBox();
              break;
              }
            switch(KwdRid)
              {
              case KwdRid.Cyl:
              case KwdRid.Key:
              case KwdRid.JourOrd:
                using(MyList<MyGridRowBase> ListOrder = m_KwdExp.GetList_Rec1<MyGridRowBase>(KwdRid.Order))
                  {
                  using(MyList<MyGridRowBase> ListRec = DbM_Cluster.M.LoadList_ByForeignId(m_Tbl, MyTblMain.p_Order, ListOrder, Worker))
                    {
                    AddRec_List(FlagExp, KwdExpAddMode.Normal, ListRec, Worker);
                    }
                  }
                break;

              case KwdRid.Pers:
                if(IsFlagSet(KwdExpModuleFlag.Export_PersFromOrder))
                  m_KwdExp.PersonFromOrderHelper(Worker, new MyRecMain_Order[] { m_KwdExp.m_Master_Order });
                break;

              // Lock systems are loaded as the foreign rows referenced by the loaded orders.
              case KwdRid.LockSys:
                using(MyList<MyGridRowBase> ListOrder = m_KwdExp.GetList_Rec1<MyGridRowBase>(KwdRid.Order))
                  {
                  using(MyList<MyGridRowBase> ListRec = DbM_Cluster.M.LoadList_Foreign_ByBaseList(MyTblMain.p_Order, ListOrder, MyTblMain.p_LockSys, Worker))
                    {
                    AddRec_List(FlagExp, KwdExpAddMode.Normal, ListRec, Worker);
                    }
                  }
                break;

              default:
                MyEnvironment.ShowDebugMsgBox();
                break;
              }
            break;

          // The Key, Cyl and Suiting queries use the ID of m_Master_LockSys. Epos instead derives
          // from the rows already held by the LockSys module.
          case KwdExpQueryMode.AllFrom_LockSys:
            switch(KwdRid)
              {
              case KwdRid.Key:
                using(MyList<MyGridRowBase> ListRec = DbM_Cluster.M.LoadList_Key_ByLockSys(m_KwdExp.m_Master_LockSys.p_ID, true, Worker))
                  {
                  AddRec_List(FlagExp, KwdExpAddMode.Normal, ListRec, Worker);
                  }
                break;

              case KwdRid.Cyl:
                using(MyList<MyGridRowBase> ListRec = DbM_Cluster.M.LoadList_Cyl_ByLockSys(m_KwdExp.m_Master_LockSys.p_ID, true, Worker))
                  {
                  AddRec_List(FlagExp, KwdExpAddMode.Normal, ListRec, Worker);
                  }
                break;

              case KwdRid.Suiting:
                using(MyList<MyGridRowBase> ListAll = DbM_Cluster.M.LoadList_Suiting_ByLockSys(m_KwdExp.m_Master_LockSys.p_ID, Worker))
                  {
                  if(Worker.p_IsCancellationPending)
                    return;
                  using(MyList<MyGridRowBase> ListKeySuiting = ListAll.FindAll(r => ((MyRecMain_Suiting)r).p_IsKeySuiting))
                    {
                    using(MyList<MyGridRowBase> ListCylSuiting = ListAll.FindAll(r => ((MyRecMain_Suiting)r).p_IsCylSuiting))
                      {
                      m_KwdExp.Try_AddRec_List(KwdRid.KeySuiting, FlagExp, KwdExpAddMode.Normal, ListKeySuiting, Worker);
                      if(Worker.p_IsCancellationPending)
                        return;
                      m_KwdExp.Try_AddRec_List(KwdRid.CylSuiting, FlagExp, KwdExpAddMode.Normal, ListCylSuiting, Worker);
                      }
                    }
                  }
                break;

              case KwdRid.Epos:
                if(m_KwdExp.CheckLoaded(new KwdRid[] { KwdRid.LockSys }) == false)
                  {
                  MyEnvironment.ShowDebugMsgBox();
                  break;
                  }
                using(MyList<MyGridRowBase> ListLockSys = m_KwdExp.GetList_Rec1<MyGridRowBase>(KwdRid.LockSys))
                  {
                  using(MyList<MyGridRowBase> ListRec = DbM_Cluster.M.LoadList_ByForeignId(MyTblMain.p_Epos, MyTblMain.p_LockSys, ListLockSys, Worker))
                    {
                    AddRec_List(FlagExp, KwdExpAddMode.Normal, ListRec, Worker);
                    }
                  }
                break;

              default:
                MyEnvironment.ShowDebugMsgBox();
                break;
              }
            break;

          // One call fills all five lists for the Key module. The suiting lists already hold
          // MyKwdExp_Rec items, which NewRec_List copies as is when the Exos flag is set.
          case KwdExpQueryMode.AllFrom_LockSys_Symelor_Exos:
            if(m_KwdExp.CheckLoaded(new KwdRid[] { KwdRid.LockSys }) == false)
              {
              MyEnvironment.ShowDebugMsgBox();
              break;
              }
            switch(KwdRid)
              {
              case KwdRid.Key:
                using(MyList<MyGridRowBase> ListKey = new MyList<MyGridRowBase>())
                  {
                  using(MyList<MyGridRowBase> ListCyl = new MyList<MyGridRowBase>())
                    {
                    using(MyList<MyGridRowBase> ListEpos = new MyList<MyGridRowBase>())
                      {
                      using(MyList<MyKwdExp_Rec> ListKeySuiting = new MyList<MyKwdExp_Rec>())
                        {
                        using(MyList<MyKwdExp_Rec> ListCylSuiting = new MyList<MyKwdExp_Rec>())
                          {
                          MyRecMain_LockSys.LoadList_ForSymelorExos(m_KwdExp.m_Master_LockSys, ListKey, ListCyl, FlagExp, ListKeySuiting, ListCylSuiting, ListEpos, Worker);
                          if(Worker.p_IsCancellationPending)
                            return;
                          m_KwdExp.Try_AddRec_List(KwdRid.Key, FlagExp, KwdExpAddMode.Normal, ListKey, Worker);
                          if(Worker.p_IsCancellationPending)
                            return;
                          m_KwdExp.Try_AddRec_List(KwdRid.Cyl, FlagExp, KwdExpAddMode.Normal, ListCyl, Worker);
                          if(Worker.p_IsCancellationPending)
                            return;
                          m_KwdExp.Try_AddRec_List(KwdRid.KeySuiting, FlagExp, KwdExpAddMode.Normal, ListKeySuiting, Worker);
                          if(Worker.p_IsCancellationPending)
                            return;
                          m_KwdExp.Try_AddRec_List(KwdRid.CylSuiting, FlagExp, KwdExpAddMode.Normal, ListCylSuiting, Worker);
                          if(Worker.p_IsCancellationPending)
                            return;
                          m_KwdExp.Try_AddRec_List(KwdRid.Epos, FlagExp, KwdExpAddMode.Normal, ListEpos, Worker);
                          }
                        }
                      }
                    }
                  }
                break;

              case KwdRid.Cyl:
              case KwdRid.Epos:
                if(m_KwdExp.CheckLoaded(new KwdRid[] { KwdRid }) == false)
                  MyEnvironment.ShowDebugMsgBox();
                break;

              case KwdRid.Suiting:
                if(m_KwdExp.CheckLoaded(new KwdRid[] { KwdRid.KeySuiting, KwdRid.CylSuiting }) == false)
                  MyEnvironment.ShowDebugMsgBox();
                break;

              default:
                MyEnvironment.ShowDebugMsgBox();
                break;
              }
            break;

          // All types are derived from the Key module's rows. For LockSys,
          // GetLockSysDictIncludingFaked also contributes faked lock systems.
          case KwdExpQueryMode.AllFrom_Key:
            if(m_KwdExp.CheckLoaded(new KwdRid[] { KwdRid.Key }) == false)
              {
              MyEnvironment.ShowDebugMsgBox();
              break;
              }
            using(MyList<MyGridRowBase> ListKey = m_KwdExp.GetList_Rec1<MyGridRowBase>(KwdRid.Key))
              {
              switch(KwdRid)
                {
                case KwdRid.Pers:
                  using(MyList<MyGridRowBase> ListRec = DbM_Cluster.M.LoadList_Foreign_ByBaseList(MyTblMain.p_Key, ListKey, MyTblMain.p_Pers, Worker))
                    {
                    AddRec_List(FlagExp, KwdExpAddMode.Normal, ListRec, Worker);
                    }
                  break;

                case KwdRid.JourKey:
                  using(MyList<MyGridRowBase> ListRec = DbM_Cluster.M.LoadList_JourKey_ByKeyList(ListKey, Worker))
                    {
                    AddRec_List(FlagExp, KwdExpAddMode.Normal, ListRec, Worker);
                    }
                  break;

                case KwdRid.LockSys:
                  using(MyDictionary<int, MyRecMain_LockSys> DictLockSys = m_KwdExp.GetLockSysDictIncludingFaked(KwdRid.Key, Worker))
                    {
                    if(Worker.p_IsCancellationPending)
                      return;
                    AddRec_List(FlagExp, KwdExpAddMode.Normal, DictLockSys.Values, Worker);
                    }
                  break;

                case KwdRid.Epos:
                  using(MyList<MyGridRowBase> ListRec = DbM_Cluster.M.LoadList_Foreign_ByBaseList(MyTblMain.p_Key, ListKey, MyTblMain.p_Epos, Worker))
                    {
                    AddRec_List(FlagExp, KwdExpAddMode.Normal, ListRec, Worker);
                    }
                  break;

                default:
                  MyEnvironment.ShowDebugMsgBox();
                  break;
                }
              }
            break;

          // Only Pers is valid here. When JourKey rows are loaded, persons referenced by either
          // keys or journal rows are loaded; otherwise only persons referenced by keys.
          case KwdExpQueryMode.AllFrom_KeyJourKey:
            if(KwdRid != KwdRid.Pers)
              {
              MyEnvironment.ShowDebugMsgBox();
              break;
              }
            if(m_KwdExp.CheckLoaded(new KwdRid[] { KwdRid.Key, KwdRid.JourKey }) == false)
              {
              MyEnvironment.ShowDebugMsgBox();
              break;
              }
            using(MyList<MyGridRowBase> ListKey = m_KwdExp.GetList_Rec1<MyGridRowBase>(KwdRid.Key))
              {
              if(m_KwdExp.IsLoaded(KwdRid.JourKey))
                {
                using(MyList<MyGridRowBase> ListJourKey = m_KwdExp.GetList_Rec1<MyGridRowBase>(KwdRid.JourKey))
                  {
                  using(MyList<MyGridRowBase> ListRec = DbM_Cluster.M.LoadList_Foreign_ByBaseList(MyTblMain.p_Key, ListKey, MyTblMain.p_JourKey, ListJourKey, MyTblMain.p_Pers, Worker))
                    {
                    AddRec_List(FlagExp, KwdExpAddMode.Normal, ListRec, Worker);
                    }
                  }
                }
              else
                {
                using(MyList<MyGridRowBase> ListRec = DbM_Cluster.M.LoadList_Foreign_ByBaseList(MyTblMain.p_Key, ListKey, MyTblMain.p_Pers, Worker))
                  {
                  AddRec_List(FlagExp, KwdExpAddMode.Normal, ListRec, Worker);
                  }
                }
              }
            break;

          // Same pattern as the JourKey case above, for Build rows referenced by cyls and, when
          // loaded, JourCyl rows.
          case KwdExpQueryMode.AllFrom_CylJourCyl:
            if(KwdRid != KwdRid.Build)
              {
              MyEnvironment.ShowDebugMsgBox();
              break;
              }
            if(m_KwdExp.CheckLoaded(new KwdRid[] { KwdRid.Cyl, KwdRid.JourCyl }) == false)
              {
              MyEnvironment.ShowDebugMsgBox();
              break;
              }
            using(MyList<MyGridRowBase> ListCyl = m_KwdExp.GetList_Rec1<MyGridRowBase>(KwdRid.Cyl))
              {
              if(m_KwdExp.IsLoaded(KwdRid.JourCyl))
                {
                using(MyList<MyGridRowBase> ListJourCyl = m_KwdExp.GetList_Rec1<MyGridRowBase>(KwdRid.JourCyl))
                  {
                  using(MyList<MyGridRowBase> ListRec = DbM_Cluster.M.LoadList_Foreign_ByBaseList(MyTblMain.p_Cyl, ListCyl, MyTblMain.p_JourCyl, ListJourCyl, MyTblMain.p_Build, Worker))
                    {
                    AddRec_List(FlagExp, KwdExpAddMode.Normal, ListRec, Worker);
                    }
                  }
                }
              else
                {
                using(MyList<MyGridRowBase> ListRec = DbM_Cluster.M.LoadList_Foreign_ByBaseList(MyTblMain.p_Cyl, ListCyl, MyTblMain.p_Build, Worker))
                  {
                  AddRec_List(FlagExp, KwdExpAddMode.Normal, ListRec, Worker);
                  }
                }
              }
            break;

          // Lock systems are taken from the loaded journal rows, including faked ones.
          case KwdExpQueryMode.AllFrom_JourKey:
            if(KwdRid != KwdRid.LockSys)
              {
              MyEnvironment.ShowDebugMsgBox();
              break;
              }
            if(m_KwdExp.CheckLoaded(new KwdRid[] { KwdRid.JourKey }) == false)
              {
              MyEnvironment.ShowDebugMsgBox();
              break;
              }
            using(MyDictionary<int, MyRecMain_LockSys> DictLockSys = m_KwdExp.GetLockSysDictIncludingFaked(KwdRid.JourKey, Worker))
              {
              if(Worker.p_IsCancellationPending)
                return;
              AddRec_List(FlagExp, KwdExpAddMode.Normal, DictLockSys.Values, Worker);
              }
            break;

          case KwdExpQueryMode.AllFrom_JourCyl:
            if(KwdRid != KwdRid.LockSys)
              {
              MyEnvironment.ShowDebugMsgBox();
              break;
              }
            if(m_KwdExp.CheckLoaded(new KwdRid[] { KwdRid.JourCyl }) == false)
              {
              MyEnvironment.ShowDebugMsgBox();
              break;
              }
            using(MyDictionary<int, MyRecMain_LockSys> DictLockSys = m_KwdExp.GetLockSysDictIncludingFaked(KwdRid.JourCyl, Worker))
              {
              if(Worker.p_IsCancellationPending)
                return;
              AddRec_List(FlagExp, KwdExpAddMode.Normal, DictLockSys.Values, Worker);
              }
            break;

          // Key and cyl rows are merged into one list so that LockSys or Order rows can be loaded
          // for both in a single call.
          case KwdExpQueryMode.AllFrom_KeyCyl:
            if(KwdRid != KwdRid.LockSys && KwdRid != KwdRid.Order)
              {
              MyEnvironment.ShowDebugMsgBox();
              break;
              }
            if(m_KwdExp.CheckLoaded(new KwdRid[] { KwdRid.Key, KwdRid.Cyl }) == false)
              {
              MyEnvironment.ShowDebugMsgBox();
              break;
              }
            using(MyList<IMyRecMain_KeyOrCyl> ListKey = m_KwdExp.GetList_Rec1<IMyRecMain_KeyOrCyl>(KwdRid.Key))
              {
              using(MyList<IMyRecMain_KeyOrCyl> ListCyl = m_KwdExp.GetList_Rec1<IMyRecMain_KeyOrCyl>(KwdRid.Cyl))
                {
                using(MyList<IMyRecMain_KeyOrCyl> ListKeyCyl = new MyList<IMyRecMain_KeyOrCyl>(ListKey, ListCyl))
                  {
                  if(Worker.p_IsCancellationPending)
                    return;

                  switch(KwdRid)
                    {
                    case KwdRid.LockSys:
                      using(MyList<MyGridRowBase> ListRec = MyRecMain_LockSys.LoadRec_AllByKeyAndCylList(ListKeyCyl, Worker))
                        {
                        AddRec_List(FlagExp, KwdExpAddMode.Normal, ListRec, Worker);
                        }
                      break;

                    case KwdRid.Order:
                      using(MyList<MyGridRowBase> ListRec = MyRecMain_Order.LoadRec_AllByKeyAndCylList(ListKeyCyl, Worker))
                        {
                        AddRec_List(FlagExp, KwdExpAddMode.Normal, ListRec, Worker);
                        }
                      break;

                    default:
                      MyEnvironment.ShowDebugMsgBox();
                      break;
                    }
                  }
                }
              }
            break;

          case KwdExpQueryMode.AllFrom_Cyl:
            if(m_KwdExp.CheckLoaded(new KwdRid[] { KwdRid.Cyl }) == false)
              {
              MyEnvironment.ShowDebugMsgBox();
              break;
              }
            using(MyList<MyGridRowBase> ListCyl = m_KwdExp.GetList_Rec1<MyGridRowBase>(KwdRid.Cyl))
              {
              switch(KwdRid)
                {
                case KwdRid.Build:
                  using(MyList<MyGridRowBase> ListRec = DbM_Cluster.M.LoadList_Foreign_ByBaseList(MyTblMain.p_Cyl, ListCyl, MyTblMain.p_Build, Worker))
                    {
                    AddRec_List(FlagExp, KwdExpAddMode.Normal, ListRec, Worker);
                    }
                  break;

                case KwdRid.JourCyl:
                  using(MyList<MyGridRowBase> ListRec = DbM_Cluster.M.LoadList_JourCyl_ByCylList(ListCyl, Worker))
                    {
                    AddRec_List(FlagExp, KwdExpAddMode.Normal, ListRec, Worker);
                    }
                  break;

                case KwdRid.LockSys:
                  using(MyDictionary<int, MyRecMain_LockSys> DictLockSys = m_KwdExp.GetLockSysDictIncludingFaked(KwdRid.Cyl, Worker))
                    {
                    if(Worker.p_IsCancellationPending)
                      return;
                    AddRec_List(FlagExp, KwdExpAddMode.Normal, DictLockSys.Values, Worker);
                    }
                  break;

                default:
                  MyEnvironment.ShowDebugMsgBox();
                  break;
                }
              }
            break;

          // The LockSys case tolerates a missing suiting module by using an empty list, while
          // MechFunc needs both suiting modules.
          case KwdExpQueryMode.AllFrom_Suitings:
            switch(KwdRid)
              {
              case KwdRid.LockSys:
                {
                MyKwdModExp ModKeySuiting, ModCylSuiting;
                if(m_KwdExp.CheckLoaded(new KwdRid[] { KwdRid.KeySuiting }) == false
                || m_KwdExp.m_Dict_Rid2ModExp.TryGetValue(KwdRid.KeySuiting, out ModKeySuiting) == false)
                  ModKeySuiting   =  null;
                if(m_KwdExp.CheckLoaded(new KwdRid[] { KwdRid.CylSuiting }) == false
                || m_KwdExp.m_Dict_Rid2ModExp.TryGetValue(KwdRid.CylSuiting, out ModCylSuiting) == false)
                  ModCylSuiting   =  null;

                using(MyList<MyGridRowBase> ListKeySuiting = ModKeySuiting == null ? new MyList<MyGridRowBase>() : ModKeySuiting.GetRec1List())
                  {
                  using(MyList<MyGridRowBase> ListCylSuiting = ModCylSuiting == null ? new MyList<MyGridRowBase>() : ModCylSuiting.GetRec1List())
                    {
                    using(MyList<MyGridRowBase> ListRec = DbM_Cluster.M.LoadList_Foreign_ByBaseList(MyTblMain.p_KeySuiting, ListKeySuiting, MyTblMain.p_CylSuiting, ListCylSuiting, MyTblMain.p_LockSys, Worker))
                      {
                      AddRec_List(FlagExp, KwdExpAddMode.Normal, ListRec, Worker);
                      }
                    }
                  }
                } break;

              case KwdRid.MechFunc:
                {
                MyKwdModExp ModKeySuiting, ModCylSuiting;
                if(m_KwdExp.CheckLoaded(new KwdRid[] { KwdRid.KeySuiting, KwdRid.CylSuiting }) == false
                || m_KwdExp.m_Dict_Rid2ModExp.TryGetValue(KwdRid.KeySuiting, out ModKeySuiting) == false
                || m_KwdExp.m_Dict_Rid2ModExp.TryGetValue(KwdRid.CylSuiting, out ModCylSuiting) == false)
                  {
                  MyEnvironment.ShowDebugMsgBox();
                  break;
                  }

                // With Exos, the sibling MyKwdExp_Rec items are passed on so that their side flags
                // and m_Rec2 reach _New_MatrixExos; otherwise the plain rows go to _New_Matrix.
                // AddDummyID keys the paired records by dummy IDs rather than row IDs.
                if(m_KwdExp.IsFlagSet(KwdExpFlag.Exos))
                  {
                  using(MyList<MyKwdExp_Rec> ListRec = new MyList<MyKwdExp_Rec>(ModKeySuiting.m_Dict_Rec.GetList(), ModCylSuiting.m_Dict_Rec.GetList()))
                    {
                    AddRec_List(KwdExpRecFlag.Export, KwdExpAddMode.AddDummyID, ListRec, Worker);
                    }
                  }
                else
                  {
                  using(MyList<MyGridRowBase> ListRec = new MyList<MyGridRowBase>(ModKeySuiting.GetRec1List(), ModCylSuiting.GetRec1List()))
                    {
                    AddRec_List(KwdExpRecFlag.Export, KwdExpAddMode.AddDummyID, ListRec, Worker);
                    }
                  }
                } break;

              default:
                MyEnvironment.ShowDebugMsgBox();
                break;
              }
            break;

          default:
            MyEnvironment.ShowDebugMsgBox();
            break;
          }
        NewStatus   =  KwdModExpStatus.Analyse_OK;
        }
      catch
        {
        NewStatus   =  KwdModExpStatus.Analyse_Err;
        }
      finally
        {
        Work_Stop(300);
        Status      =  NewStatus;
        }
      }

    /// <summary>
    /// Writes this module's lines. doSuiting and doJournal are shared between calls for sibling
    /// modules, so the merged Suiting or Journal list is written by the first KeySuiting/CylSuiting
    /// or merged-journal module only. Each later sibling writes nothing. Any WriteList result other
    /// than OK, cancellation included, gives Export_Err.
    /// </summary>
    public  void  ExportRecord(StreamWriter writer, ref bool doSuiting, ref bool doJournal, MyForm_Worker Worker)
      {
      KwdModExpStatus NewStatus   =  KwdModExpStatus.Cancelled;
      try
        {
        Status      =  KwdModExpStatus.Export_Running;
        Work_Start();
        if(Worker.p_IsCancellationPending)
          return;

        MyKwdModExp           KwdMod  =  null;
        MyList<MyKwdExp_Rec>  List    =  null;

        switch(KwdRid)
          {
          // The merged list covers both suiting types and is written with the Suiting module's
          // field layout. If no Suiting module exists, nothing is written, yet doSuiting is still
          // cleared.
          case KwdRid.KeySuiting:
          case KwdRid.CylSuiting:
            if(doSuiting)
              {
              if(m_KwdExp.m_Dict_Rid2ModExp.TryGetValue(KwdRid.Suiting, out KwdMod))
                List    =  m_KwdExp.CreateAndSortExportList(KwdMod.KwdRid, Worker, new KwdRid[] { KwdRid.KeySuiting, KwdRid.CylSuiting });
              else
                KwdMod  =  null;
              doSuiting =  false;
              }
            break;

          case KwdRid.JourKey:
          case KwdRid.JourCyl:
          case KwdRid.JourOrd:
            // With Merge_Journal on the Journal module, the three journal types are written once
            // as one list in the Journal layout. Without it, each journal module writes its own
            // rows in its own layout.
            if(m_KwdExp.m_Dict_Rid2ModExp.TryGetValue(KwdRid.Journal, out KwdMod) && KwdMod.IsFlagSet(KwdExpModuleFlag.Merge_Journal))
              {
              if(doJournal)
                {
                if(m_KwdExp.m_Dict_Rid2ModExp.TryGetValue(KwdRid.Journal, out KwdMod))
                  List    =  m_KwdExp.CreateAndSortExportList(KwdMod.KwdRid, Worker, new KwdRid[] { KwdRid.JourKey, KwdRid.JourCyl, KwdRid.JourOrd });
                else
                  KwdMod  =  null;
                doJournal =  false;
                }
              }
            else
              {
              KwdMod      =  this;
              List        =  m_KwdExp.CreateAndSortExportList(KwdMod.KwdRid, Worker, new KwdRid[] { KwdMod.KwdRid });
              }
            break;

          default:
            KwdMod        =  this;
            List          =  m_KwdExp.CreateAndSortExportList(KwdMod.KwdRid, Worker, new KwdRid[] { KwdMod.KwdRid });
            break;
          }

        if(Worker.p_IsCancellationPending)
          return;

        // A module without fields for the current version only raises a debug message box and
        // still ends as Export_OK.
        if(KwdMod != null && List != null)
          {
          if(KwdMod.m_Dict_Fld[m_KwdExp.p_Vers].p_List.Count <= 0)
            {
            MyEnvironment.ShowDebugMsgBox();
            }
          else if(KwdMod.WriteList(writer, List, Worker).p_Result != ImpExpResult.OK)
            {
            NewStatus   =  KwdModExpStatus.Export_Err;
            return;
            }
          }
        NewStatus   =  KwdModExpStatus.Export_OK;
        }
      catch
        {
        MyEnvironment.ShowDebugMsgBox();
        NewStatus   =  KwdModExpStatus.Export_Err;
        }
      finally
        {
        Work_Stop(300);
        Status      =  NewStatus;
        }
      }
    #endregion

    /// <summary>
    /// Settles the candidate unique fields. Types that cannot have one discard any passed array,
    /// and other types fall back to defaults when none is passed. The first array element becomes
    /// Fld_Unique before the list is sorted by display text. For example, {Z_Guid, A_No} selects
    /// Z_Guid even though A_No is listed first in the combo box.
    /// </summary>
    void  _Init_UniqueFld(params FldID_Main[] arrayUnique)
      {
      switch(KwdRid)
        {
        // These types take their unique field from the Suiting or Journal module, or have none, so
        // a passed array is dropped with a debug message box.
        case KwdRid.Header:
        case KwdRid.KeySuiting:
        case KwdRid.CylSuiting:
        case KwdRid.JourKey:
        case KwdRid.JourCyl:
        case KwdRid.JourOrd:
        case KwdRid.MechFunc:
        case KwdRid.Conn_Pers_Ord:
          if(arrayUnique != null)
            {
            MyEnvironment.ShowDebugMsgBox();
            arrayUnique =  null;
            }
          break;

        default:
          if(arrayUnique == null)
            {
            switch(KwdRid)
              {
              case KwdRid.Key:
                arrayUnique         =  new FldID_Main[] { FldID_Main.Key_GUID };
                break;
              case KwdRid.Cyl:
                arrayUnique         =  new FldID_Main[] { FldID_Main.Cyl_GUID };
                break;
              case KwdRid.LockSys:
              case KwdRid.Build:
              case KwdRid.Pers:
              case KwdRid.Suiting:
                {
                MySortedDictionary<KwdFid, MyKwdInfoFid> dictInfoFid;

                // Collects fields flagged X_PossibleID for the current version, placing those
                // flagged X_BaseGuid before the rest. The comparator returns 0 for every other
                // pair.
                if(m_Dict_Fld.TryGetValue(m_KwdExp.p_Vers, out dictInfoFid))
                  {
                  MyList<MyKwdInfoFid> List =  new MyList<MyKwdInfoFid>(from x in dictInfoFid.p_List
                                                                        where x.IsFlagSet(FldFlag.X_PossibleID)
                                                                        select x);
                  List.SortExt(new MyComparer_WithDelegate<MyKwdInfoFid>((A,B) =>
                    {
                    if(A.IsFlagSet(FldFlag.X_BaseGuid) && !B.IsFlagSet(FldFlag.X_BaseGuid))
                      return  -1;
                    if(!A.IsFlagSet(FldFlag.X_BaseGuid) && B.IsFlagSet(FldFlag.X_BaseGuid))
                      return   1;

                    return  0;
                    }));

                  arrayUnique =  (from  x in List
                                        select  x.GetFld(KwdRid).p_FldID).ToArray();
                  }

                // Ensures the X_BaseGuid field is selectable. If the array lacks it, the whole
                // array is replaced by that single field, dropping the other candidates. A version
                // without field info or without such a field only raises a debug message box.
                MyKwdInfoFid InfoFid  =  dictInfoFid == null ? null : dictInfoFid.p_List.FirstOrDefault(x => x.IsFlagSet(FldFlag.X_BaseGuid));
                if(InfoFid == null)
                  {
                  MyEnvironment.ShowDebugMsgBox();
                  }
                else
                  {
                  FldID_Main fldId  =  InfoFid.GetFld(KwdRid).p_FldID;
                  if(arrayUnique == null
                  || arrayUnique.Length == 0
                  || !arrayUnique.Contains(fldId))
                    {
                    arrayUnique       =  new FldID_Main[] { fldId };
                    }
                  }
                } break;

              case KwdRid.Order:
                arrayUnique     =  new FldID_Main[] { FldID_Main.Order_GUID };
                break;
              case KwdRid.Journal:
                arrayUnique     =  new FldID_Main[] { FldID_Main.JourKey_GUID };
                break;
              case KwdRid.Epos:
                arrayUnique     =  new FldID_Main[] { FldID_Main.Epos_GUID };
                break;
              default:
                MyEnvironment.ShowDebugMsgBox();
                break;
              }
            }
          break;
        }
        
      // An empty or null result leaves an empty list and no unique field, which turns off
      // Test_Unique and makes Has_Fld_Unique false.
      if(arrayUnique != null && arrayUnique.Length > 0)
        {
        m_List_Fld_Unique           =  MyFldMain.GetList(arrayUnique);
        Fld_Unique                  =  m_List_Fld_Unique[0];
        m_List_Fld_Unique.SortExt(new MyComparer_WithDelegate<MyFldMain>((A,B) => { return A.p_Text.CompareTo(B.p_Text); } ));
        }
      else
        {
        m_List_Fld_Unique           =  new MyList<MyFldMain>();
        Fld_Unique                  =  null;
        }
      }

    /// <summary>
    /// Fills the types followed by AddForeignRecForUniqueTest. A passed array is used as is.
    /// Otherwise each KwdRid has a fixed default; Header, LockSys, Build, Pers, Journal and
    /// Conn_Pers_Ord follow nothing, and unknown types raise a debug message box.
    /// </summary>
    void  _Init_RidForeign(KwdRid[] RidForeign)
      {
      m_Hash_RidForeign  =  new MyHashSet<KwdRid>();
      if(RidForeign == null)
        {
        switch(KwdRid)
          {
          case KwdRid.Header:
          case KwdRid.LockSys:
          case KwdRid.Build:
          case KwdRid.Pers:
          case KwdRid.Journal:
          case KwdRid.Conn_Pers_Ord:
            break;

          case KwdRid.Key:
            m_Hash_RidForeign.AddRange(new KwdRid[] { KwdRid.LockSys,
                                                      KwdRid.Pers,
                                                      KwdRid.Order,
                                                      KwdRid.KeySuiting,
                                                    });
            break;
          case KwdRid.Cyl:
            m_Hash_RidForeign.AddRange(new KwdRid[] { KwdRid.LockSys,
                                                      KwdRid.Build,
                                                      KwdRid.Order,
                                                      KwdRid.CylSuiting,
                                                    });
            break;
          case KwdRid.JourKey:
            m_Hash_RidForeign.AddRange(new KwdRid[] { KwdRid.LockSys,
                                                      KwdRid.Key,
                                                      KwdRid.Pers,
                                                      KwdRid.KeySuiting,
                                                      KwdRid.Order,
                                                    });
            break;
          case KwdRid.JourCyl:
            m_Hash_RidForeign.AddRange(new KwdRid[] { KwdRid.LockSys,
                                                      KwdRid.Cyl,
                                                      KwdRid.Build,
                                                      KwdRid.CylSuiting,
                                                      KwdRid.Order,
                                                    });
            break;
          case KwdRid.JourOrd:
            m_Hash_RidForeign.AddRange(new KwdRid[] { KwdRid.Order });
            break;
          case KwdRid.KeySuiting:
          case KwdRid.CylSuiting:
          case KwdRid.Suiting:
          case KwdRid.Order:
          case KwdRid.Epos:
            m_Hash_RidForeign.AddRange(new KwdRid[] { KwdRid.LockSys });
            break;

          case KwdRid.MechFunc:
            m_Hash_RidForeign.AddRange(new KwdRid[] { KwdRid.LockSys,
                                                      KwdRid.KeySuiting,
                                                      KwdRid.CylSuiting,
                                                    });
            break;

          default:
            MyEnvironment.ShowDebugMsgBox();
            break;
          }
        }
      else
        m_Hash_RidForeign.AddRange(RidForeign);
      }

    #region Flags
    /// <summary>
    /// True only when every bit of Flag is set, so a combined flag such as A|B is false when only A
    /// is set.
    /// </summary>
    public  bool  IsFlagSet(KwdExpModuleFlag Flag)            { return (m_ModuleFlag & Flag) == Flag; }
    public  void  SetFlag(KwdExpModuleFlag Flag, bool Set)    { if(Set) m_ModuleFlag |= Flag; else m_ModuleFlag &= ~Flag; }

    public  bool  Export              { get { return      IsFlagSet(KwdExpModuleFlag.Export); } }
    /// <summary>
    /// A module counts as tested when it exports, has a unique field, or has configured tests.
    /// </summary>
    public  bool  HasTest             { get { return      Export
                                                      ||  Fld_Unique != null
                                                      ||  m_Hash_Test != null && m_Hash_Test.Count > 0; } }
    /// <summary>
    /// Sorting is possible for every table except p_Undefined; the constructor uses this to decide
    /// whether to set m_Comparer.
    /// </summary>
    public  bool  HasSort             { get { return !(m_Tbl == MyTblMain.p_Undefined); } }
    public  bool  CheckBox_Display    { get { return      IsFlagSet(KwdExpModuleFlag.CheckBox_Disp); } }
    public  bool  CheckBox_Disabled   { get { return      IsFlagSet(KwdExpModuleFlag.CheckBox_Disabled); } }
    public  bool  CheckBox_Set        { get { return      IsFlagSet(KwdExpModuleFlag.CheckBox_Set);       }
                                        set { SetFlag(KwdExpModuleFlag.CheckBox_Set, value); } }
    public  bool  Disp_Grid           { get { return      IsFlagSet(KwdExpModuleFlag.Disp_Grid); } }
    public  bool  Loaded              { get { return      IsFlagSet(KwdExpModuleFlag.Loaded); }
                                        set { SetFlag(KwdExpModuleFlag.Loaded, value); } }
    public  bool  Recs_HasAnyErr      { get; set; }
    /// <summary>
    /// Items of m_Hash_Error whose IsError is true count as errors; all other items count as hints
    /// in Has_Hint.
    /// </summary>
    public  bool  Has_Error           { get { return (m_Hash_Error != null && m_Hash_Error.Any(x => x.IsError())) || Recs_HasAnyErr; } }
    public  bool  Recs_HasAnyHint     { get; set; }
    public  bool  Has_Hint            { get { return (m_Hash_Error != null && m_Hash_Error.Any(x => x.IsError() == false)) || Recs_HasAnyHint; } }
    public  bool  Has_ErrorOrHint     { get { return Has_Error || Has_Hint; } }
    /// <summary>
    /// Grid error data exists only when there is something to show and the table is a real one.
    /// </summary>
    public  bool  Has_GridData_Err    { get { return Has_ErrorOrHint && m_Tbl.p_TblID != TblID_Main.Undefined; } }
    #endregion

    #region Fld_Unique
    /// <summary>
    /// The KeySuiting and CylSuiting types map the Suiting module's unique field onto their own
    /// table, and the journal types always use their table's GUID field. Every other type returns
    /// the stored field.
    /// </summary>
    public  MyFldMain  Fld_Unique
      {
      get
        {
        MyKwdModExp    KwdMod;

        switch(this.KwdRid)
          {
          case KwdRid.KeySuiting:
          case KwdRid.CylSuiting:
            // A field stored on this module itself, a missing Suiting module or a Suiting module
            // without a unique field are all unexpected. They fall back to this table's GUID field
            // after a debug message box.
            if(m_Fld_Unique != null
            || !m_KwdExp.m_Dict_Rid2ModExp.TryGetValue(KwdRid.Suiting, out KwdMod)
            || KwdMod.m_Fld_Unique == null)
              {
              MyEnvironment.ShowDebugMsgBox();
              return  m_Tbl.p_Fld_Guid;
              }

            return  KwdMod.m_Fld_Unique.MapSuitingFld(m_Tbl.p_TblID);

          case KwdRid.JourKey:
          case KwdRid.JourCyl:
          case KwdRid.JourOrd:
            // The journal types return the GUID field in every case; the checks only raise a debug
            // message box when the Journal module is missing or uses a unique field other than
            // JourKey_GUID.
            if(m_Fld_Unique != null
            || !m_KwdExp.m_Dict_Rid2ModExp.TryGetValue(KwdRid.Journal, out KwdMod)
            || KwdMod.m_Fld_Unique == null
            || KwdMod.m_Fld_Unique.p_FldID != FldID_Main.JourKey_GUID)
              {
              MyEnvironment.ShowDebugMsgBox();
              }

            return  m_Tbl.p_Fld_Guid;
          }
        
        return  m_Fld_Unique;
        }

      // For the suiting and journal types the backing field is forced to null, and a non-null
      // value only raises a debug message box.
      set
        {
        switch(KwdRid)
          {
          case KwdRid.KeySuiting:
          case KwdRid.CylSuiting:
          case KwdRid.JourKey:
          case KwdRid.JourCyl:
          case KwdRid.JourOrd:
            m_Fld_Unique                =  null;
            if(value != null)
              MyEnvironment.ShowDebugMsgBox();
            break;

          default:
            m_Fld_Unique                =  value;
            break;
            }
        }
      }
    public bool   Has_Fld_Unique        { get { return Fld_Unique != null; } }

    /// <summary>
    /// Marks records with Unique_Test whose exported text for Fld is empty or repeated. The first
    /// holder of each text stays in Dict, so with three records sharing "A" the first gets the
    /// error twice and the other two once each. Texts are trimmed first, so "A " and "A" collide.
    /// </summary>
    void  _Test_Unique(MyFldMain Fld, MyExpErr_KWD Error)
      {
      using(MyDictionary<string, MyKwdExp_Rec> Dict = new MyDictionary<string, MyKwdExp_Rec>())
        {
        foreach(MyKwdExp_Rec ExpRec in m_Dict_Rec.GetList(x => x.IsFlagSet(KwdExpRecFlag.Unique_Test)))
          {
          MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec =  ExpRec.m_Rec1;
          string  S;

          // With Exos, suiting records are compared by their virtual display text rather than by
          // the field; for cyl suitings the side flag picks the A or B text.
          if(m_KwdExp.IsFlagSet(KwdExpFlag.Exos))
            {
            switch(ExpRec.m_Rid)
              {
              case KwdRid.KeySuiting:
                S   =  ExpRec.Exos_KeySuiting_VirtDisp;
                break;
              case KwdRid.CylSuiting:
                if(ExpRec.IsFlagSet(KwdExpRecFlag.SideA))
                  S =  ExpRec.Exos_CylSuiting_VirtDispA;
                else if(ExpRec.IsFlagSet(KwdExpRecFlag.SideB))
                  S =  ExpRec.Exos_CylSuiting_VirtDispB;
                else
                  {
                  MyEnvironment.ShowDebugMsgBox();
                  S =  null;
                  }
                break;
              default:
                S   =  Rec.GetText_Export(Fld).Trim();
                break;
              }
            }
          else
            S       =  Rec.GetText_Export(Fld).Trim();

          if(string.IsNullOrEmpty(S))
            {
            ExpRec.Add_Error(Error);
            }
          else if(Dict.ContainsKey(S))
            {
            // Repeated Epos_GUID values in Epos records are tolerated; all other duplicates mark
            // both the new and the first record.
            if(ExpRec.m_Rid != KwdRid.Epos || Fld.p_FldID != FldID_Main.Epos_GUID)
              {
              ExpRec.Add_Error(Error);
              Dict[S].Add_Error(Error);
              }
            }
          else
            {
            Dict.Add(S, ExpRec);
            }
          }
        }
      }

    /// <summary>
    /// Checks uniqueness of the suiting display field, but only when it differs from the field
    /// Fld_Unique returns for this module.
    /// </summary>
    public  void  Test_Unique_Suiting()
      {
      MyFldMain   Fld;
      switch(KwdRid)
        {
        case KwdRid.KeySuiting:
          Fld     =  MyRecMain_Suiting.Fld_KeySuiting_Unique_VirtDisp;
          break;
        case KwdRid.CylSuiting:
          Fld     =  MyRecMain_Suiting.Fld_CylSuiting_Unique_VirtDisp;
          break;
        default:
          MyEnvironment.ShowDebugMsgBox();
          return;
        }

      if(Fld_Unique != Fld)
        {
        _Test_Unique(Fld, new MyExpErr_KWD(ExpErrKwd.Err_Suiting_Unique, Fld));
        }
      }

    /// <summary>
    /// Skipped when there is no unique field or when it is this table's GUID field.
    /// </summary>
    public  void  Test_Unique()
      {
      if(Has_Fld_Unique && Fld_Unique != m_Tbl.p_Fld_Guid)
        {
        _Test_Unique(Fld_Unique, new MyExpErr_KWD(ExpErrKwd.Err_Unique, Fld_Unique.p_FldID));
        }
      }

    #endregion

    #region Check miscellaneous stuff
    /// <summary>
    /// Marks every record whose lock system ID is 0, including Export_Other rows. Records that are
    /// not key or cyl rows only raise a debug message box.
    /// </summary>
    public  void  Test_HasLockSys()
      {
      MyExpErr_KWD  Error   =  new MyExpErr_KWD(ExpErrKwd.Err_HasLockSys, FldID_Main.LockSys_VirtDisp);

      foreach(MyKwdExp_Rec Rec in m_Dict_Rec.GetList())
        {
        IMyRecMain_KeyOrCyl RecKeyCyl =  Rec.m_Rec1 as IMyRecMain_KeyOrCyl;
        if(RecKeyCyl == null)
          {
          MyEnvironment.ShowDebugMsgBox();
          }
        else if(RecKeyCyl.p_LockSysID == 0)
          {
          Rec.Add_Error(Error);
          }
        }
      }

    /// <summary>
    /// Marks Export records whose quantity is zero or negative; only Key and Cyl modules are
    /// supported.
    /// </summary>
    public  void  Test_Quantity()
      {
      MyExpErr_KWD      Error;
      switch(KwdRid)
        {
        case KwdRid.Key:
          Error               =  new MyExpErr_KWD(ExpErrKwd.Err_KeyCyl_Quantity, FldID_Main.Key_Quantity);
          break;
        case KwdRid.Cyl:
          Error               =  new MyExpErr_KWD(ExpErrKwd.Err_KeyCyl_Quantity, FldID_Main.Cyl_Quantity);
          break;
        default:
          MyEnvironment.ShowDebugMsgBox();
          return;
        }

      foreach(MyKwdExp_Rec Rec in m_Dict_Rec.GetList(x => x.Export))
        {
        if(((IMyRecMain_KeyOrCyl)Rec.m_Rec1).p_Quantity <= 0)
          {
          Rec.Add_Error(Error);
          }
        }
      }

    /// <summary>
    /// Marks Export keys whose Epos row exists and has status Deleted or Locked. Keys without an
    /// Epos row pass.
    /// </summary>
    public  void  Test_Epos()
      {
      MyExpErr_KWD      Error;
      if(KwdRid == KwdRid.Key)
        {
        Error                 =  new MyExpErr_KWD(ExpErrKwd.Err_Key_Epos, FldID_Main.Key_Epos_VirtDisp);
        }
      else
        {
        MyEnvironment.ShowDebugMsgBox();
        return;
        }

      foreach(MyKwdExp_Rec Rec in m_Dict_Rec.GetList(x => x.Export))
        {
        MyRecMain_Epos  RecEpos =  ((MyRecMain_Key)Rec.m_Rec1).GetForeignRec_Epos();
        if(RecEpos != null)
          {
          switch(RecEpos.p_Status)
            {
            case EposStatus.Deleted:
            case EposStatus.Locked:
              Rec.Add_Error(Error);
              break;
            }
          }
        }
      }

    /// <summary>
    /// Validates the virtual description of each record. For the Exos document and second-key types
    /// only Export rows are checked, for every other type all rows. Cyl rows are checked per side,
    /// so one row can get both the side A and the side B error.
    /// </summary>
    public  void  Test_Desc_Valid()
      {
      MyExpErr_KWD Error, ErrorB;
      switch(KwdRid)
        {
        case KwdRid.KeySuiting:
          Error               =  new MyExpErr_KWD(ExpErrKwd.Err_UniqueDesc, MyRecMain_Suiting.Fld_KeySuiting_Unique_VirtDisp);
          ErrorB              =  null;
          break;
        case KwdRid.CylSuiting:
          Error               =  new MyExpErr_KWD(ExpErrKwd.Err_UniqueDesc, MyRecMain_Suiting.Fld_CylSuiting_Unique_VirtDisp);
          ErrorB              =  null;
          break;
        case KwdRid.Key:
          Error               =  new MyExpErr_KWD(ExpErrKwd.Err_UniqueDesc, MyRecMain_Key.Fld_Desc_VirtDisp);
          ErrorB              =  null;
          break;
        case KwdRid.Cyl:
          Error               =  new MyExpErr_KWD(ExpErrKwd.Err_UniqueDesc, ExpErrFlag_KWD.SideA, MyRecMain_Cyl.Fld_Desc_VirtDisp);
          ErrorB              =  new MyExpErr_KWD(ExpErrKwd.Err_UniqueDesc, ExpErrFlag_KWD.SideB, MyRecMain_Cyl.Fld_Desc_VirtDisp);
          break;
        default:
          MyEnvironment.ShowDebugMsgBox();
          return;
        }

      foreach(MyKwdExp_Rec Rec in m_Dict_Rec.GetList())
        {
        bool DoExport;
        switch(m_KwdExp.p_Type.m_Type)
          {
          case ImpExpType.Exos_Doc_V2:
          case ImpExpType.Exos_Doc_V3:
          case ImpExpType.Exos_SecondKey:
          case ImpExpType.Exos_SecondKey_CompLin:
            DoExport    =  Rec.IsFlagSet(KwdExpRecFlag.Export);
            break;

          default:
            DoExport    =  true;
            break;
          }

        if(DoExport)
          {
          switch(KwdRid)
            {
            case KwdRid.KeySuiting:
            case KwdRid.CylSuiting:
              if(Rec.GetRec1<MyRecMain_Suiting>().IsValid_VirtDesc == false)
                {
                Rec.Add_Error(Error);
                }
              break;

            case KwdRid.Key:
              if(Rec.GetRec1<MyRecMain_Key>().IsValid_VirtDesc == false)
                {
                Rec.Add_Error(Error);
                }
              break;

            case KwdRid.Cyl:
              if(Rec.GetRec1<MyRecMain_Cyl>().IsValid_VirtDescA == false)
                {
                Rec.Add_Error(Error);
                }
              if(Rec.GetRec1<MyRecMain_Cyl>().IsValid_VirtDescB == false)
                {
                Rec.Add_Error(ErrorB);
                }
              break;

            default:
              MyEnvironment.ShowDebugMsgBox();
              break;
            }
          }
        }
      }

    /// <summary>
    /// Compares suiting display texts (List) against electronic description texts (ListFldElec)
    /// across all records flagged Unique_Test_MechElec. Despite its name, HashElec collects the
    /// texts of the List fields and Hash those of the ListFldElec fields. Test picks error or hint
    /// items.
    /// </summary>
    public  void  Test_MechElec_Unique(Exp_Test Test)
      {
      using(MyList<MyFldMain> ListFldElec =  new CommonClasses.MyList<MyFldMain>())
        {
        using(MyList<MyFldMain> List    =  new CommonClasses.MyList<MyFldMain>())
          {
          using(MyHashSet<string> HashElec =  new CommonClasses.MyHashSet<string>())
            {
            using(MyHashSet<string> Hash  =  new CommonClasses.MyHashSet<string>())
              {
              using(MyList<MyKwdExp_Rec> lst = m_Dict_Rec.GetList(x => x.IsFlagSet(KwdExpRecFlag.Unique_Test_MechElec)))
                {
                MyExpErr_KWD  ErrMechinEle, ErrElecinMech;
                MyFldMain     FldDesc;

                switch(KwdRid)
                  {
                  case KwdRid.Key:
                    List.Add(MyRecMain_Key.Fld_Suiting_VirtDisp);
                    ListFldElec.Add(MyRecMain_Key.Fld_ElecDesc);
                    FldDesc             =  MyRecMain_Key.Fld_Desc_VirtDisp;
                    break;
                  case KwdRid.Cyl:
                    List.AddRange( new MyFldMain[]
                      {
                      MyRecMain_Cyl.Fld_SuitingA_VirtDisp,
                      MyRecMain_Cyl.Fld_SuitingB_VirtDisp,
                      });
                    ListFldElec.AddRange( new MyFldMain[]
                      {
                      MyRecMain_Cyl.Fld_ElecDescA,
                      MyRecMain_Cyl.Fld_ElecDescB,
                      });
                    FldDesc             =  MyRecMain_Cyl.Fld_Desc_VirtDisp;
                    break;

                  default:
                    MyEnvironment.ShowDebugMsgBox();
                    return;
                  }

                switch(Test)
                  {
                  case Exp_Test.Err_KeyCyl_MechElec_Unique:
                    ErrMechinEle    =   new MyExpErr_KWD( ExpErrKwd.Err_Mech_ContainedInElec, FldDesc);
                    ErrElecinMech   =   new MyExpErr_KWD( ExpErrKwd.Err_Elec_ContainedInMech, FldDesc);
                    break;
                  case Exp_Test.Hint_KeyCyl_MechElec_Unique:
                    ErrMechinEle    =   new MyExpErr_KWD( ExpErrKwd.Hint_Mech_ContainedInElec, FldDesc);
                    ErrElecinMech   =   new MyExpErr_KWD( ExpErrKwd.Hint_Elec_ContainedInMech, FldDesc);
                    break;

                  default:
                    MyEnvironment.ShowDebugMsgBox();
                    return;
                  }

                // First pass gathers every non-empty text of both field groups from all flagged
                // records, including rows that the CheckOnlyOrder filter later skips.
                foreach(MyKwdExp_Rec Rec in lst)
                  {
                  foreach(MyFldMain fld in List)
                    {
                    string S    =  Rec.m_Rec1.GetText_Export(fld);
                    if(string.IsNullOrEmpty(S) == false)
                      HashElec.TryAdd(S);
                    }

                  foreach(MyFldMain fld in ListFldElec)
                    {
                    string S    =  Rec.m_Rec1.GetText_Export(fld);
                    if(string.IsNullOrEmpty(S) == false)
                      Hash.TryAdd(S);
                    }
                  }

                // Second pass reports only on records passing the CheckOnlyOrder filter. A List
                // text found among electronic texts gives ErrMechinEle when CheckMechAgainstElec
                // is set, and the reverse gives ErrElecinMech when CheckElecAgainstMech is set.
                // One record may collect both.
                foreach(MyKwdExp_Rec Rec in lst)
                  {
                  bool Check;
                  if(IsFlagSet(KwdExpModuleFlag.CheckOnlyOrder))
                    {
                    Check       =  ((IMyRecMain_KeyOrCyl)Rec.m_Rec1).p_OrderID == m_KwdExp.m_Master_Order.p_ID;
                    }
                  else
                    Check       =  true;

                  if(Check)
                    {
                    foreach(MyFldMain fld in List)
                      {
                      string S    =  Rec.m_Rec1.GetText_Export(fld);
                      if(IsFlagSet(KwdExpModuleFlag.CheckMechAgainstElec) && string.IsNullOrEmpty(S) == false && Hash.Contains(S))
                        Rec.Add_Error(ErrMechinEle);
                      }

                    foreach(MyFldMain fld in ListFldElec)
                      {
                      string S    =  Rec.m_Rec1.GetText_Export(fld);
                      if(IsFlagSet(KwdExpModuleFlag.CheckElecAgainstMech) && string.IsNullOrEmpty(S) == false && HashElec.Contains(S))
                        Rec.Add_Error(ErrElecinMech);
                      }
                    }
                  }
                return;
                }
              }
            }
          }
        }
      }

    /// <summary>
    /// Marks Export key or cyl records whose article item reports CanExport false.
    /// </summary>
    public  void  Test_Article()
      {
      MyExpErr_KWD      Error;
      switch(KwdRid)
        {
        case KwdRid.Key:
          Error               =  new MyExpErr_KWD(ExpErrKwd.Err_KeyCyl_Article, MyRecMain_Key.Fld_Article_VirtDisp);
          break;
        case KwdRid.Cyl:
          Error               =  new MyExpErr_KWD(ExpErrKwd.Err_KeyCyl_Article, MyRecMain_Cyl.Fld_Article_VirtDisp);
          break;
        default:
          MyEnvironment.ShowDebugMsgBox();
          return;
        }

      foreach(MyKwdExp_Rec Rec in m_Dict_Rec.GetList(x => x.IsFlagSet(KwdExpRecFlag.Export)))
        {
        if(((IMyRecMain_KeyOrCyl)Rec.m_Rec1).ArtItem.CanExport == false)
          {
          Rec.Add_Error(Error);
          }
        }
      }

    /// <summary>
    /// Evaluates each Export record's cross state through MyLockSysMatrix.CanExport. NoCross gives
    /// an error or hint depending on Test. ErrOrHint gives an error for NoCross and a hint for
    /// NoCross_Changeable, and other states add nothing.
    /// </summary>
    public  void  Test_HasCross(Exp_Test Test)
      {
      MyExpErr_KWD  Error     =  new MyExpErr_KWD(ExpErrKwd.Err_Cross_HasAny);
      MyExpErr_KWD  HintError =  new MyExpErr_KWD(ExpErrKwd.Hint_Cross_HasAny);

      foreach(MyKwdExp_Rec Rec in m_Dict_Rec.GetList(x => x.IsFlagSet(KwdExpRecFlag.Export)))
        {
        MxExpInfo ExpInfo;
        switch(KwdRid)
          {
          case KwdRid.Key:
            ExpInfo =  MyLockSysMatrix.CanExport(Rec.GetRec1<MyRecMain_Key>());
            break;
          case KwdRid.KeySuiting:
          case KwdRid.CylSuiting:
            ExpInfo =  MyLockSysMatrix.CanExport(Rec.GetRec1<MyRecMain_Suiting>());
            break;
          default:
            MyEnvironment.ShowDebugMsgBox();
            return;
          }

        switch(Test)
          {
          case Exp_Test.Err_Cross_HasAny:
            if(ExpInfo == MxExpInfo.NoCross)
              {
              Rec.Add_Error(Error);
              }
            break;
          case Exp_Test.Hint_Cross_HasAny:
            if(ExpInfo == MxExpInfo.NoCross)
              {
              Rec.Add_Error(HintError);
              }
            break;
          case Exp_Test.ErrOrHint_Cross_HasAny:
            switch(ExpInfo)
              {
              case MxExpInfo.NoCross:
                Rec.Add_Error(Error);
                break;
              case MxExpInfo.NoCross_Changeable:
                Rec.Add_Error(HintError);
                break;
              }
            break;

          default:
            MyEnvironment.ShowDebugMsgBox();
            return;
          }
        }
      }
    #endregion

    #region Tests for LockSys
    /// <summary>
    /// Returns false at the first repeated p_Unique_Disp value, so empty or null values also count
    /// as duplicates. Every element is cast to MyRecMain_Suiting by the foreach.
    /// </summary>
    bool  AreSuitingUnique(MyList<MyGridRowBase> list)
      {
      MyHashSet<string>   hash =  new CommonClasses.MyHashSet<string>();
      foreach(MyRecMain_Suiting rec in list)
        {
        if(hash.TryAdd(rec.p_Unique_Disp) == false)
          return  false;
        }
      return  true;
      }

    /// <summary>
    /// Each lock system record receives at most one error, checked in this order: class Symelor,
    /// mechanical system type, single lock system in the module, unique key and cyl suitings.
    /// </summary>
    public  void  Test_LockSys_MultipleSymelorMechSuitingUnique()
      {
      MyExpErr_KWD    ErrSymelor, ErrMech, ErrMultiple, ErrSuitingUnique;
      if(this.KwdRid == KwdRid.LockSys)
        {
        ErrSymelor             =  new MyExpErr_KWD(ExpErrKwd.Err_LockSys_Symelor, FldID_Main.LockSys_VirtDisp);
        ErrMech             =  new MyExpErr_KWD(ExpErrKwd.Err_LockSys_Mech, FldID_Main.LockSys_VirtDisp);
        ErrMultiple         =  new MyExpErr_KWD(ExpErrKwd.Err_LockSys_Multiple, FldID_Main.LockSys_VirtDisp);
        ErrSuitingUnique    =  new MyExpErr_KWD(ExpErrKwd.Err_LockSys_SuitingUnique, FldID_Main.LockSys_VirtDisp);
        }
      else
        {
        MyEnvironment.ShowDebugMsgBox();
        return;
        }
        
      foreach(MyKwdExp_Rec Rec in m_Dict_Rec.GetList())
        {
        MyRecMain_LockSys LockSys   =  Rec.GetRec1<MyRecMain_LockSys>();
        
        if(LockSys.p_SysClass != SysClass.Symelor)
          {
          Rec.Add_Error(ErrSymelor);
          continue;
          }

        if(LockSys.p_SystemType_IsMech == false)
          {
          Rec.Add_Error(ErrMech);
          continue;
          }

        if(m_Dict_Rec.Count > 1)
          {
          Rec.Add_Error(ErrMultiple);
          continue;
          }

        // Suitings come from MyLockSys_Cache for this lock system, checked separately for the key
        // and cyl tables.
        if(   AreSuitingUnique(MyLockSys_Cache.GetList(LockSys, TblID_Main.KeySuiting)) == false
           || AreSuitingUnique(MyLockSys_Cache.GetList(LockSys, TblID_Main.CylSuiting)) == false)
          {
          Rec.Add_Error(ErrSuitingUnique);
          continue;
          }
        }
      }

    /// <summary>
    /// Hints Export suitings that have neither a key nor a cyl connected.
    /// </summary>
    public  void  Test_Suiting_Unused()
      {
      MyFldMain      SuitingUniqueFld;
      MyExpErr_KWD   Error;

      switch(KwdRid)
        {
        case KwdRid.KeySuiting:
          SuitingUniqueFld      =  MyFldMain.Get(FldID_Main.KeySuiting_Unique_VirtDisp);
          break;
        case KwdRid.CylSuiting:
          SuitingUniqueFld      =  MyFldMain.Get(FldID_Main.CylSuiting_Unique_VirtDisp);
          break;
        default:
          MyEnvironment.ShowDebugMsgBox();
          return;
        }
      Error =  new MyExpErr_KWD(ExpErrKwd.Hint_Suiting_Unused, SuitingUniqueFld);

      foreach(MyKwdExp_Rec Rec in m_Dict_Rec.GetList(x => x.IsFlagSet(KwdExpRecFlag.Export)))
        {
        MyRecMain_Suiting RecSuiting    =  Rec.GetRec1<MyRecMain_Suiting>();
        if(RecSuiting.HasAnyKeyConnected() == false && RecSuiting.HasAnyCylConnected() == false)
          {
          Rec.Add_Error(Error);
          }
        }
      }
    #endregion

    #region Has Any Test
    /// <summary>
    /// Adds a module-level error or hint when both the Key and Cyl modules, or both suiting
    /// modules, exist and neither has any Export record. If one of the pair is missing, the
    /// &amp;&amp; chain stops and nothing is added.
    /// </summary>
    public  void  Test_KeyCylSuiting_HasAny(Exp_Test Test)
      {
      ExpErrKwd   ExpErr        =  ExpErrKwd.Unknown;

      switch(Test)
        {
        case Exp_Test.Err_KeyCyl_HasAny:
        case Exp_Test.Hint_KeyCyl_HasAny:
          if(this.KwdRid == KwdRid.Key || this.KwdRid == KwdRid.Cyl)
            {
            MyKwdModExp  ModKey, ModCyl;
            if(   m_KwdExp.m_Dict_Rid2ModExp.TryGetValue(KwdRid.Key, out ModKey)
               && ModKey.m_Dict_Rec.HasAnyExport() == false
               && m_KwdExp.m_Dict_Rid2ModExp.TryGetValue(KwdRid.Cyl, out ModCyl)
               && ModCyl.m_Dict_Rec.HasAnyExport()== false)
              {
              switch(Test)
                {
                case Exp_Test.Err_KeyCyl_HasAny:
                  ExpErr      =  ExpErrKwd.Err_KeyCyl_HasAny;
                  break;
                case Exp_Test.Hint_KeyCyl_HasAny:
                  ExpErr      =  ExpErrKwd.Hint_KeyCyl_HasAny;
                  break;

                default:
                  MyEnvironment.ShowDebugMsgBox();
                  break;
                }
              }
            }
          break;

        case Exp_Test.Err_Suiting_HasAny:
        case Exp_Test.Hint_Suiting_HasAny:
          if(this.KwdRid == KwdRid.KeySuiting || this.KwdRid == KwdRid.CylSuiting)
            {
            MyKwdModExp  ModKeySuiting, ModCylSuiting;
            if(   m_KwdExp.m_Dict_Rid2ModExp.TryGetValue(KwdRid.KeySuiting, out ModKeySuiting)
               && ModKeySuiting.m_Dict_Rec.HasAnyExport() == false
               && m_KwdExp.m_Dict_Rid2ModExp.TryGetValue(KwdRid.CylSuiting, out ModCylSuiting)
               && ModCylSuiting.m_Dict_Rec.HasAnyExport()== false)
              {
              switch(Test)
                {
                case Exp_Test.Err_Suiting_HasAny:
                  ExpErr      =  ExpErrKwd.Err_Suiting_HasAny;
                  break;
                case Exp_Test.Hint_Suiting_HasAny:
                  ExpErr      =  ExpErrKwd.Hint_Suiting_HasAny;
                  break;

                default:
                  MyEnvironment.ShowDebugMsgBox();
                  break;
                }
              }
            }
          break;

        default:
          MyEnvironment.ShowDebugMsgBox();
          return;
        }

      // TryAdd keeps the module from listing the same error twice when the test runs again.
      if(ExpErr != ExpErrKwd.Unknown)
        m_Hash_Error.TryAdd(new MyExpErr_KWD(ExpErr));
      }
    #endregion

    /// <summary>
    /// For LockSys modules the record itself is checked; for Key and Cyl the referenced lock system
    /// is checked. Records without one pass.
    /// </summary>
    public  void  Test_LockSys_Symelor()
      {
      MyExpErr_KWD      Error   =   new MyExpErr_KWD(ExpErrKwd.Err_LockSys_Symelor, FldID_Main.LockSys_VirtDisp);

      foreach(MyKwdExp_Rec Rec in m_Dict_Rec.GetList())
        {
        MyRecMain_LockSys LockSys;

        switch(KwdRid)
          {
          case KwdRid.LockSys:
            LockSys =  Rec.GetRec1<MyRecMain_LockSys>();
            break;

          case KwdRid.Key:
          case KwdRid.Cyl:
            LockSys =  Rec.GetRec1<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>().GetForeignRec(MyTblMain.p_LockSys) as MyRecMain_LockSys;
            break;

          default:
            MyEnvironment.ShowDebugMsgBox();
            return;
          }

        if(LockSys != null && LockSys.p_SysClass != SysClass.Symelor)
          {
          Rec.Add_Error(Error);
          }
        }
      }

    /// <summary>
    /// Runs the analysis of a MyStu_YN structure over its full length and marks the lock system
    /// record on any error; other structure types are not checked.
    /// </summary>
    public  void  Test_LockSys_Symelor_Stu_YN()
      {
      if(KwdRid != KwdRid.LockSys)
        return;

      MyExpErr_KWD      Error   =   new MyExpErr_KWD(ExpErrKwd.Err_LockSys_Symelor_Stu_YN, FldID_Main.LockSys_Info_PlanningType_Virt);

      foreach(MyKwdExp_Rec Rec in m_Dict_Rec.GetList())
        {
        MyRecMain_LockSys LockSys =  Rec.GetRec1<MyRecMain_LockSys>();

        if(LockSys != null)
          {
          MyStu_YN   Stu_YN =  LockSys.p_Stu as MyStu_YN;
          
          if(Stu_YN != null)
            {
            if(Stu_YN.DoAnalyse(Stu_YN.Len_Total).HasAnyError)
              {
              Rec.Add_Error(Error);
              continue;
              }
            }
          }
        }
      }

    /// <summary>
    /// With more than one lock system loaded, every record is marked; with one or none nothing
    /// happens.
    /// </summary>
    public  void  Test_LockSys_Multiple()
      {
      if(this.KwdRid == KwdRid.LockSys)
        {
        if(m_Dict_Rec.Count > 1)
          {
          MyExpErr_KWD    Error =  new MyExpErr_KWD(ExpErrKwd.Err_LockSys_Multiple, FldID_Main.LockSys_VirtDisp);

          foreach(MyKwdExp_Rec Rec in m_Dict_Rec.GetList())
            {
            Rec.Add_Error(Error);
            }
          }
        }
      else
        {
        MyEnvironment.ShowDebugMsgBox();
        return;
        }
      }

    #region MyKwdExp_Rec Handling
    /// <summary>
    /// Returns a new list of the first rows of all records; callers own it and here dispose it in
    /// using blocks.
    /// </summary>
    public  MyList<MyGridRowBase> GetRec1List()
      {
      MyList<MyGridRowBase>   List  =  new MyList<MyGridRowBase>();
      foreach(MyKwdExp_Rec Rec in m_Dict_Rec.GetList())
        {
        List.Add(Rec.m_Rec1);
        }
      return  List;
      }
    #endregion

    #region Miscellaneous Format
    /// <summary>
    /// Formats module-level errors in the Slash style and, when any record has errors, puts the
    /// double-click hint text in front, for example "{hint}; {errors}", or the hint text alone when
    /// there are no module errors.
    /// </summary>
    public  string  Format_Exp_Error()
      {
      string  S         =  MyImpExpErr.Format_Error(ImpExpErrStrFormat.Slash, m_Hash_Error);
      if(Recs_HasAnyErr)
        {
        string DblClk   =  MyCult.GetStr(StrID.DblClk_ForDetails);
        if(string.IsNullOrEmpty(S))
          S             =  DblClk;
        else
          S             =  string.Format("{0}; {1}", DblClk, S);
        }
      return  S;
      }

    /// <summary>
    /// Same scheme as Format_Exp_Error, applied to hints and Recs_HasAnyHint.
    /// </summary>
    public  string  Format_Exp_Hint()
      {
      string  S         =  MyImpExpErr.Format_Hint(ImpExpErrStrFormat.Slash, m_Hash_Error);
      if(Recs_HasAnyHint)
        {
        string DblClk   =  MyCult.GetStr(StrID.DblClk_ForDetails);
        if(string.IsNullOrEmpty(S))
          S             =  DblClk;
        else
          S             =  string.Format("{0}; {1}", DblClk, S);
        }
      return  S;
      }
    #endregion

    #region Miscellaneous
    /// <summary>
    /// Counts records flagged Export, which excludes Export_Other rows and comparison-only rows.
    /// </summary>
    public  int   GetCount_Export()                  { return m_Dict_Rec.GetList(x => x.IsFlagSet(KwdExpRecFlag.Export)).Count; }
    /// <summary>
    /// Suiting and Journal modules present their merged table in options, all other modules their
    /// own table.
    /// </summary>
    public  MyTblMain  GetOptionTbl()                { switch(KwdRid)
                                                        {
                                                        case KwdRid.Suiting:
                                                          return MyTblMain.p_Suiting;

                                                        case KwdRid.Journal:
                                                          return MyTblMain.p_JourCommon;

                                                        default:
                                                          return  m_Info.m_Tbl;
                                                        }
                                                     }
    public  string GetOptionText()                    { return GetOptionTbl().p_TextPlural; }

    /// <summary>
    /// Builds one combo item per candidate unique field, in display-text order.
    /// </summary>
    public  MyList<MyComboBoxItem>  GetUniqueFld_List_ComboBox()
      {
      MyList<MyComboBoxItem>  List  =  new MyList<MyComboBoxItem>();

      foreach(MyFldMain fld in m_List_Fld_Unique)
        List.Add(new MyComboBoxItem(fld, fld.p_Text));

      return  List;
      }
    #endregion

    #region Record Handling
    /// <summary>
    /// Common path for every AddRec overload. It turns rows into MyKwdExp_Rec items via
    /// NewRec_List, adds status and protection flags to Export rows, attaches faked lock systems
    /// when Fix_Empty_LockSys is set, and stores each record under its row ID or a dummy ID.
    /// </summary>
    void  _AddRec_List(KwdExpRecFlag Flag,
                       KwdExpAddMode Mode,
                       IEnumerable<MyGridRowBase> List1,
                       IEnumerable<MyGridRowBase> List2,
                       MyList<MyKwdExp_Rec> List3,
                       IMyWorker Worker)
      {
      // Marks the module as loaded even when every list is empty, so CheckLoaded-style checks by
      // siblings see it as done.
      Loaded        =   true;
      // Status and protection changes during WriteList apply only to Export rows; Export_Other and
      // comparison-only rows never get these flags.
      if((Flag & KwdExpRecFlag.Export) == KwdExpRecFlag.Export)
        {
        if(IsFlagSet(KwdExpModuleFlag.SetStatus_Ordered))
          {
          Flag        |=  KwdExpRecFlag.SetStatus_Ordered;
          if(IsFlagSet(KwdExpModuleFlag.SetStatus_Ordered_CreateJour))
            Flag      |=  KwdExpRecFlag.SetStatus_Ordered_CreateJour;
          }
        if(IsFlagSet(KwdExpModuleFlag.SetProtected))
          {
          Flag        |=  KwdExpRecFlag.SetProtected;
          }
        }

      MyList<MyKwdExp_Rec>  List=  NewRec_List(Flag, List1, List2, List3);
      foreach(MyKwdExp_Rec Rec in List)
        {
        if(IsFlagSet(KwdExpModuleFlag.Fix_Empty_LockSys))
          {
          switch(this.KwdRid)
            {
            case KwdRid.Key:
            case KwdRid.Cyl:
            case KwdRid.JourKey:
            case KwdRid.JourCyl:
              IMyRecMain_KeyOrCylOrJourKeyOrCyl  RecKeyCyl  = (IMyRecMain_KeyOrCylOrJourKeyOrCyl)Rec.m_Rec1;
              MyRecMain_LockSys                 RecLockSys  = RecKeyCyl.GetForeignRec_LockSys();
              MyKeyOrCylTypeInfo                TypeInfo    = RecKeyCyl.GetTypeInfo();

              if(RecLockSys == null)
                {
                Rec.m_Faked_Mech_LockSys  = m_KwdExp.GetFakedLockSys(SystemType.Other, Worker);
                }
              else
                {
                if(TypeInfo.m_HasMech && RecLockSys.p_SystemType_IsMech == false)
                  {
                  Rec.m_Faked_Mech_LockSys  = m_KwdExp.GetFakedLockSys(MySysInfo.GetDefSysType_Mech(RecLockSys.p_SysClass), Worker);
                  }

                if(TypeInfo.m_HasElec && RecLockSys.p_SystemType_IsElec == false)
                  {
                  Rec.m_Faked_Elec_LockSys = m_KwdExp.GetFakedLockSys(MySysInfo.GetDefSysType_Elec(RecLockSys.p_SysClass), Worker);
                  }
                }
              break;
            }
          }

        // Any mode other than Normal or AddDummyID adds nothing.
        switch(Mode)
          {
          case KwdExpAddMode.Normal:
            m_Dict_Rec.Add(Rec.m_Rec1.p_ID, Rec);
            break;
          case KwdExpAddMode.AddDummyID:
            m_Dict_Rec.Add(m_NextDummyID--, Rec);
            break;
          default:
            break;
          }
        }
      }
    /// <summary>
    /// Overloads for one list, two lists (paired in Conn_Pers_Ord), prebuilt MyKwdExp_Rec items, or
    /// a single row; all go through _AddRec_List.
    /// </summary>
    public  void  AddRec_List(KwdExpRecFlag Flag, KwdExpAddMode Mode, IEnumerable<MyGridRowBase> List1, IEnumerable<MyGridRowBase> List2, IMyWorker Worker)
      {
      _AddRec_List(Flag, Mode, List1, List2, null, Worker);
      }
    public  void  AddRec_List(KwdExpRecFlag Flag, KwdExpAddMode Mode, IEnumerable<MyGridRowBase> List1, IMyWorker Worker)
      {
      _AddRec_List(Flag, Mode, List1, null, null, Worker);
      }
    public  void  AddRec_List(KwdExpRecFlag Flag, KwdExpAddMode Mode, MyList<MyKwdExp_Rec> List3, IMyWorker Worker)
      {
      _AddRec_List(Flag, Mode, null, null, List3, Worker);
      }
    public  void  AddRec(KwdExpRecFlag Flag, KwdExpAddMode Mode, MyGridRowBase Rec, IMyWorker Worker)
      {
      _AddRec_List(Flag, Mode, new MyGridRowBase[] { Rec }, null, null, Worker);
      }

    /// <summary>
    /// Builds one record per crossed pair that MyLockSysMatrix.GetCrossList reports. The callback
    /// gives the cyl suiting first, but the record stores the key suiting first.
    /// </summary>
    MyList<MyKwdExp_Rec> _New_Matrix(KwdRid Rid, KwdExpRecFlag Flag, IEnumerable<MyGridRowBase> Suitings)
      {
      MyList<MyKwdExp_Rec>  List            =  new CommonClasses.MyList<MyKwdExp_Rec>();
      MyLockSysMatrix.GetCrossList
        (Suitings
       , (cylSuiting, keySuiting) =>
           {
           List.Add(new MyKwdExp_Rec(Rid, Flag, keySuiting, cylSuiting));
           }
        );

      return  List;
      }

    /// <summary>
    /// Pairs every non-E key suiting with every non-E cyl suiting of the same lock system in the
    /// same list, so n items cost n² comparisons. A record is created only where a cross is set,
    /// and it keeps the side flag and both key and cyl rows.
    /// </summary>
    MyList<MyKwdExp_Rec> _New_MatrixExos(KwdRid Rid, KwdExpRecFlag Flag, MyList<MyKwdExp_Rec> Suitings)
      {
      MyList<MyKwdExp_Rec>              ListFake        =  new CommonClasses.MyList<MyKwdExp_Rec>();
      MyDictionary<int, MyLockSysMatrix>  Dict_LockSysMx  =  new CommonClasses.MyDictionary<int, MyLockSysMatrix>();

      foreach(MyKwdExp_Rec KeySuitingRec in Suitings)
        {
        MyRecMain_Suiting KeySuiting  =  (MyRecMain_Suiting)KeySuitingRec.m_Rec1;
      
        if(KeySuiting.p_IsKeySuiting && KeySuiting.p_IsE == false)
          {
          foreach(MyKwdExp_Rec CylSuitingRec in Suitings)
            {
            MyRecMain_Suiting CylSuiting  =  (MyRecMain_Suiting)CylSuitingRec.m_Rec1;

            if( CylSuiting.p_IsCylSuiting && CylSuiting.p_IsE == false)
              {
              // A pair made of the same row, or a suiting without a lock system, only raises a
              // debug message box and is skipped.
              if(    KeySuiting.p_ID == CylSuiting.p_ID
                  || KeySuiting.p_LockSysID == 0
                  || CylSuiting.p_LockSysID == 0)
                {
                MyEnvironment.ShowDebugMsgBox();
                }
              else
                {
                if(KeySuiting.p_LockSysID == CylSuiting.p_LockSysID)
                  {
                  MyRecMain_Key   Key     =  KeySuitingRec.m_Rec2 as MyRecMain_Key;
                  MyRecMain_Cyl   Cyl     =  CylSuitingRec.m_Rec2 as MyRecMain_Cyl;
                  RecFlag         RecFlag;
                  MyLockSysMatrix LockSysMx;
                  KwdExpRecFlag   KwdFlag =   Flag;

                  // The cyl suiting record's side flag decides both the matrix side and the new
                  // record's flag. A record with neither side, or a pair missing its key or cyl
                  // row, is skipped.
                  if(CylSuitingRec.IsFlagSet(KwdExpRecFlag.SideA))
                    {
                    RecFlag               =   RecFlag.SideA;
                    KwdFlag               |=  KwdExpRecFlag.SideA;
                    }
                  else
                    {
                    if(CylSuitingRec.IsFlagSet(KwdExpRecFlag.SideB))
                      {
                      RecFlag             =   RecFlag.SideB;
                      KwdFlag             |=  KwdExpRecFlag.SideB;
                      }
                    else
                      RecFlag             =   RecFlag.None;
                    }

                  if(RecFlag == RecFlag.None || Key == null || Cyl == null)
                    {
                    MyEnvironment.ShowDebugMsgBox();
                    continue;
                    }

                  bool      HasCross  =   false;
                  // Computed structures use the cross info first and load the matrix only when
                  // none is returned, without caching it. Stored structures load each lock
                  // system's matrix once and reuse it from Dict_LockSysMx.
                  switch(KeySuiting.p_Stu.PlanningType)
                    {
                    case StuPlanningType.Computed:
                    case StuPlanningType.ComputedAndStored:
                      MxCrossInfo     Info  = MyStu.GetCrossInfo(RecFlag, Cyl, Key, CylSuiting, KeySuiting);

                      if(Info == null)
                        {
                        LockSysMx         =  DbM_Cluster.M.Matrix_Load(KeySuiting.p_LockSysID);
                        HasCross          =  LockSysMx.Cross_IsSet(CylSuiting, KeySuiting);
                        }
                      else
                        {
                        HasCross          =  Info.p_IsValid && Info.p_IsSet;
                        }
                      break;

                    case StuPlanningType.Stored:
                      if(Dict_LockSysMx.TryGetValue(KeySuiting.p_LockSysID, out LockSysMx) == false)
                        {
                        LockSysMx         =  DbM_Cluster.M.Matrix_Load(KeySuiting.p_LockSysID);
                        Dict_LockSysMx.Add(KeySuiting.p_LockSysID, LockSysMx);
                        }
                      HasCross            =  LockSysMx.Cross_IsSet(CylSuiting, KeySuiting);
                      break;

                    default:
                      MyEnvironment.ShowDebugMsgBox();
                      break;
                    }
                    
                  if(HasCross)
                    ListFake.Add(new MyKwdExp_Rec(Rid, KwdFlag, KeySuiting, CylSuiting, Key, Cyl));
                  }
                }
              }
            }
          }
        }
      return  ListFake;
      }

    /// <summary>
    /// Turns input rows into MyKwdExp_Rec items according to the type. MechFunc builds matrix
    /// pairs, Conn_Pers_Ord builds order-person pairs, and Exos suiting modules copy List3.
    /// Everything else makes one record per row of List1.
    /// </summary>
    MyList<MyKwdExp_Rec>  NewRec_List(KwdExpRecFlag Flag,
                                      IEnumerable<MyGridRowBase> List1,
                                      IEnumerable<MyGridRowBase> List2,
                                      MyList<MyKwdExp_Rec> List3)
      {
      switch(KwdRid)
        {
        case KwdRid.MechFunc:
          if(m_KwdExp.IsFlagSet(KwdExpFlag.Exos))
            {
            return  _New_MatrixExos(KwdRid, Flag, List3);
            }
          return  _New_Matrix(KwdRid, Flag, List1);
          
        case KwdRid.Conn_Pers_Ord:
          {
          MyList<MyKwdExp_Rec>  List    =  new CommonClasses.MyList<MyKwdExp_Rec>();

          // Forms the full cross product, so 3 orders and 2 persons give 6 records.
          foreach(MyDbMaster<TblID_Main, FldID_Main>.MyRecB RecOrder in List1)
            {
            foreach(MyDbMaster<TblID_Main, FldID_Main>.MyRecB RecPers in List2)
              {
              List.Add(new MyKwdExp_Rec(KwdRid, Flag, RecOrder, RecPers));
              }
            }
          return  List;
          }

        case KwdRid.KeySuiting:
        case KwdRid.CylSuiting:
          if(m_KwdExp.IsFlagSet(KwdExpFlag.Exos))
            {
            if(List3 == null)
              {
              MyEnvironment.ShowDebugMsgBox();
              return  new MyList<MyKwdExp_Rec>();
              }
            return  new MyList<MyKwdExp_Rec>(List3);
            }
          break;
        }

      MyList<MyKwdExp_Rec>  ListRec    =  new CommonClasses.MyList<MyKwdExp_Rec>();
      foreach(MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec in List1)
        {
        ListRec.Add(new MyKwdExp_Rec(KwdRid, Flag, Rec));
        }
      return  ListRec;
      }
    #endregion

    #region Load/Analyse - Chain
    /// <summary>
    /// For each followed type whose module has a unique field, copies the rows referenced by this
    /// module's records into that module's dictionary via AddOrUpd, tagged with this KwdRid, so its
    /// unique test also covers them. Only non-zero foreign IDs whose row can be loaded are added.
    /// </summary>
    public  void  AddForeignRecForUniqueTest()
      {
      foreach(KwdRid kwdRid in m_Hash_RidForeign)
        {
        MyKwdModExp  KwdMod;

        if(m_KwdExp.m_Dict_Rid2ModExp.TryGetValue(kwdRid, out KwdMod))
          {
          if(KwdMod.Fld_Unique != null)
            {
            MyList<MyDbMaster<TblID_Main, FldID_Main>.MyFldB>   FldListForeign  =  m_Tbl.GetForeignFld_List(KwdMod.m_Tbl.p_Tbl_Write);
            foreach(MyKwdExp_Rec modRec in m_Dict_Rec.GetList())
              {
              bool PerformAdd;
              // Export_Other keys skip their Pers and Order references and Export_Other cyls their
              // Build and Order references. Other types follow every reference.
              if(modRec.IsFlagSet(KwdExpRecFlag.Export_Other))
                {
                switch(KwdRid)
                  {
                  case KwdRid.Key:
                    PerformAdd  =   kwdRid != KwdRid.Pers && kwdRid != KwdRid.Order;
                    break;
                  case KwdRid.Cyl:
                    PerformAdd  =   kwdRid != KwdRid.Build && kwdRid != KwdRid.Order;
                    break;

                  default:
                    PerformAdd= true;
                    break;
                  }
                }
              else PerformAdd = true;
              
              // With Clear_FK_Key_Pers, key-to-person references are never followed, matching the
              // emptied person field in _Format_Fld.
              if(m_KwdExp.IsFlagSet(KwdExpFlag.Clear_FK_Key_Pers))
                {
                if(KwdRid == KwdRid.Key && kwdRid == KwdRid.Pers)
                  {
                  PerformAdd  =  false;
                  }
                }

              if(PerformAdd)
                {
                foreach(MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld in FldListForeign)
                  {
                  if(modRec.m_Rec1.GetForeignID(Fld) != 0)
                    {
                    MyDbMaster<TblID_Main, FldID_Main>.MyRecB recForeign =  modRec.m_Rec1.GetForeignRec(Fld);
                    if(recForeign != null)
                      {
                      KwdMod.m_Dict_Rec.AddOrUpd(this.KwdRid, recForeign);
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }

    /// <summary>
    /// Produces one field's text. The field type selects a parent formatter, then export flags may
    /// clear or replace the text, and with Exos several suiting fields are swapped for virtual
    /// display texts. A null result becomes "?" while debug boxes are on and an empty string
    /// otherwise.
    /// </summary>
    string  _Format_Fld(MyKwdInfoFid InfoFid, MyKwdExp_Rec ExpRec)
      {
      string  S;
      switch(InfoFid.ExpMode)
        {
        case FldFlag.E_Std:
          switch(InfoFid.FldType)
            {
            case FldFlag.T_RidAndNo:    S =  m_KwdExp.Format_RecTypeAndNo(this, InfoFid, ExpRec); break;
            case FldFlag.T_Rid:         S =  m_KwdExp.Format_RecType(     this, InfoFid, ExpRec); break;

            case FldFlag.T_Str:
            case FldFlag.T_Guid:
              S =  m_KwdExp.Format_Str(   this, InfoFid, ExpRec);
              break;

            case FldFlag.T_Int:         S =  m_KwdExp.Format_Int(   this, InfoFid, ExpRec); break;
            case FldFlag.T_Float:       S =  m_KwdExp.Format_Float( this, InfoFid, ExpRec); break;
            case FldFlag.T_Date:        S =  m_KwdExp.Format_Date(  this, InfoFid, ExpRec); break;
            case FldFlag.T_DateEmpty:   S =  m_KwdExp.Format_DateOrEmpty(  this, InfoFid, ExpRec); break;
            case FldFlag.T_Time:        S =  m_KwdExp.Format_Time(  this, InfoFid, ExpRec); break;
            case FldFlag.T_TimeEmpty:   S =  m_KwdExp.Format_TimeOrEmpty(  this, InfoFid, ExpRec); break;

            case FldFlag.T_Ref_OrderItem:   S =  m_KwdExp.Format_FK_OrderItem(  this, InfoFid, ExpRec); break;

            case FldFlag.T_Empty:       S =  string.Empty; break;

            case FldFlag.T_Bool_Empty:
            case FldFlag.T_Spec:
            case FldFlag.T_Article:
            case FldFlag.T_Str_Cont:
              S =  m_KwdExp.Format_Spec(this, InfoFid, ExpRec);
              break;

            case FldFlag.T_HdrID:       S =  m_KwdExp.Format_Unique_ForHdr( this, InfoFid, ExpRec); break;

            case FldFlag.T_Ref_FK:
            case FldFlag.T_Ref_Base1:
            case FldFlag.T_Ref_Base2:
              S =  m_KwdExp.Format_FK(  this, InfoFid, ExpRec);
              break;

            case FldFlag.T_Map:         S =  m_KwdExp.Format_ByMapper( this, InfoFid, ExpRec); break;

            default:                    S =  null; MyEnvironment.ShowDebugMsgBox(); break;
            }
          break;

        case FldFlag.E_Spec:          S =  m_KwdExp.Format_Spec(this, InfoFid, ExpRec); break;
        default:                      S =  null; MyEnvironment.ShowDebugMsgBox(); break;
        }

      // Post-processing runs only on a non-null text; a formatter returning null goes straight to
      // the fallback below.
      if(S != null)
        {
        switch(InfoFid.KwdFid)
          {
          // Article fields are emptied for ClearArticle records; otherwise, with
          // Article_AddAsterisk, the asterisk is prefixed only if not already present, so "X"
          // becomes asterisk plus "X".
          case KwdFid.D_Article:
          case KwdFid.K_Article:
            if(ExpRec.IsFlagSet(KwdExpRecFlag.ClearArticle))
              {
              S           =  string.Empty;
              }
            else
              {
              if(m_KwdExp.IsFlagSet(KwdExpFlag.Article_AddAsterisk) && S.StartsWith(MyArtItem.Asterisk) == false)
                S         =  MyArtItem.Asterisk + S;
              }
            break;
          }

        if(m_KwdExp.IsFlagSet(KwdExpFlag.Clear_FK_Key_Pers) && InfoFid.KwdFid == KwdFid.K_FK_Person)
          S  =  string.Empty;

        // Export_Other rows export quantity "0" and no order reference when the matching Clear
        // flags are set; Export rows keep their values.
        if(m_KwdExp.IsFlagSet(KwdExpFlag.Clear_Quantity) && ExpRec != null && ExpRec.IsFlagSet(KwdExpRecFlag.Export_Other))
          {
          switch(InfoFid.KwdFid)
            {
            case KwdFid.D_Quantity:
            case KwdFid.D_KeyQuantityA:
            case KwdFid.D_KeyQuantityB:
            case KwdFid.K_Quantity:
              S       =  "0";
              break;
            }
          }

        if(m_KwdExp.IsFlagSet(KwdExpFlag.Clear_FK_KeyCyl_Order) && ExpRec != null && ExpRec.IsFlagSet(KwdExpRecFlag.Export_Other))
          {
          switch(InfoFid.KwdFid)
            {
            case KwdFid.D_FK_Order:
            case KwdFid.K_FK_Order:
              S       =  string.Empty;
              break;
            }
          }

        // With Exos, structure and C_GUID fields are always empty, and suiting fields take the
        // record's virtual display texts, picking side A or B from the record flag where the field
        // does not fix the side.
        if(m_KwdExp.IsFlagSet(KwdExpFlag.Exos))
          {
          switch(InfoFid.KwdFid)
            {
            case KwdFid.L_Struct:
            case KwdFid.C_GUID:
              S       =  string.Empty;
              break;

            case KwdFid.C_Unique:
              switch(ExpRec.m_Rid)
                {
                case KwdRid.KeySuiting:
                  S   =  ExpRec.Exos_KeySuiting_VirtDisp;
                  break;
                case KwdRid.CylSuiting:
                  if(ExpRec.IsFlagSet(KwdExpRecFlag.SideA))
                    {
                    S =  ExpRec.Exos_CylSuiting_VirtDispA;
                    }
                  else
                    {
                    if(ExpRec.IsFlagSet(KwdExpRecFlag.SideB))
                      {
                      S =  ExpRec.Exos_CylSuiting_VirtDispB;
                      }
                    else
                      {
                      MyEnvironment.ShowDebugMsgBox();
                      S   =  null;
                      }
                    }
                  break;

                default:
                  MyEnvironment.ShowDebugMsgBox();
                  S   =  null;
                  break;
                }
              break;

            case KwdFid.K_FK_Suiting:
            case KwdFid.K_Suiting_Unique:
            case KwdFid.F_FK_KeySuiting:
              S       =  ExpRec.Exos_KeySuiting_VirtDisp;
              break;
            case KwdFid.D_FK_SuitingA:
            case KwdFid.D_Suiting_UniqueA:
              S       =  ExpRec.Exos_CylSuiting_VirtDispA;
              break;
            case KwdFid.D_FK_SuitingB:
            case KwdFid.D_Suiting_UniqueB:
              S       =  ExpRec.Exos_CylSuiting_VirtDispB;
              break;
            case KwdFid.F_FK_CylSuiting:
              if(ExpRec.IsFlagSet(KwdExpRecFlag.SideA))
                {
                S     =  ExpRec.Exos_CylSuiting_VirtDispA;
                }
              else
                {
                if(ExpRec.IsFlagSet(KwdExpRecFlag.SideB))
                  {
                  S   =  ExpRec.Exos_CylSuiting_VirtDispB;
                  }
                else
                  {
                  MyEnvironment.ShowDebugMsgBox();
                  S   =  null;
                  }
                }
              break;
            }
          }
        }

      // When debug boxes are on, "?" marks the failed field in the output; otherwise the field is
      // written empty.
      if(S == null)
        {
        if(MyEnvironment.p_ShowDebugMsgBox)
          {
          MyEnvironment.ShowDebugMsgBox(string.Format("Fld: {0} returned null", InfoFid.KwdFid));
          return  "?";
          }

        S =  string.Empty;
        }

      return  S;
      }

    /// <summary>
    /// Appends one record's fields to sb in version field order, placing the delimiter before every
    /// field but the first even when a field is empty. That keeps the column count fixed: three
    /// fields with an empty middle give "a", delimiter, delimiter, "c".
    /// </summary>
    void  FormatLine(MyKwdExp_Rec Rec, StringBuilder sb)
      {
      StringBuilder                     Builder =  new StringBuilder();
      MyList<MyKwdInfoFid>  ListInfoFid     =  m_Dict_Fld[m_KwdExp.p_Vers].p_List;

      for(int i = 0; i < ListInfoFid.Count; i++)
        {
        if(i > 0)
          sb.Append(m_KwdExp.p_Delimiter_AsStr);

        string  S =  _Format_Fld(ListInfoFid[i], Rec);
        // Delimiter text inside a value becomes the literal "&#59" and CRLF becomes "&#8629". The
        // regex then removes every character other than tab and U+0020 to U+00FF, so a lone \r or
        // \n and characters above U+00FF vanish. For example, "a\r\nb" becomes "a&#8629b".
        if(S.Length > 0)
          {
          Builder.Clear();
          Builder.Append(S);

          Builder.Replace(m_KwdExp.p_Delimiter_AsStr, "&#59");
          Builder.Replace("\r\n", "&#8629");
          sb.Append(Regex.Replace(Builder.ToString(), @"[^\u0009\u0020-\u00FF]", ""));
          }
        }
      }

    /// <summary>
    /// Builds the whole text in memory and writes it once, so a cancelled run writes nothing and
    /// leaves batched database changes unexecuted. Header always writes one line from a null
    /// record. Other types with an empty list return OK without writing. DDA is created and used
    /// only when MyKwd.speedUp is set.
    /// </summary>
    MyImpExpResult  WriteList(StreamWriter writer, MyList<MyKwdExp_Rec> list, IMyWorker worker)
      {
      MyDbMaster<TblID_Main, FldID_Main>.MyDDA       DDA;

      if(KwdRid == KwdRid.Header)
        {
        list.Clear();
        list.Add(null);
        }
      else
        {
        if(list.Count == 0)
          return MyImpExpResult.m_Res_OK;
        }
        
      /*--------------------------------------------------
      / Init
      /--------------------------------------------------*/
      if(MyKwd.speedUp)
        DDA       =  new MyDbMaster<TblID_Main, FldID_Main>.MyDDA(DbM_Cluster.M);
      else DDA =  null;


      StringBuilder       sb      =  new StringBuilder();
      for(int i = 0; i < list.Count; i++)
        {
        if(worker.p_IsCancellationPending)
          {
          return  MyImpExpResult.m_Res_Cancelled;
          }

        MyKwdExp_Rec      Rec     =  list[i];
        // Lines are joined by CRLF, and one more CRLF follows the last line when writing.
        if(i > 0)
          sb.Append("\r\n");

        FormatLine(Rec, sb);

        MyKwdModExp       KwdMod;
        // Suiting and Journal writers count each line on the sibling module named by the record's
        // m_Rid; a missing sibling only raises a debug message box.
        switch(KwdRid)
          {
          case KwdRid.Suiting:
          case KwdRid.Journal:
            if(m_KwdExp.m_Dict_Rid2ModExp.TryGetValue(Rec.m_Rid, out KwdMod) == false)
              KwdMod    = null;
            break;
          default:
            KwdMod      = this;
            break;
          }

        if(KwdMod == null)
          {
          MyEnvironment.ShowDebugMsgBox();
          }
        else
          {
          KwdMod.m_Cnt_Exported++;
          }

        // Database side effects run through the form's ThreadSave; a Header line, whose record is
        // null, has none.
        if(Rec != null && Rec.m_Rec1 != null)
          {
          m_KwdExp.m_DlgData.p_Form.ThreadSave(new MethodInvoker(() =>
            {
            bool  DoUpdate  =  false;

            // The status is captured before SetStatus_Ordered so the optional journal row can
            // record the prior status. A journal row is created when CreateJour is flagged,
            // whether or not the status changed.
            if(Rec.IsFlagSet(KwdExpRecFlag.SetStatus_Ordered))
              {
              IMyRecMain_Status RecStatus  =  Rec.m_Rec1 as IMyRecMain_Status;
              if(RecStatus != null)
                {
                Status                          Status  = RecStatus.p_Status;
                if(RecStatus.SetStatus_Ordered())
                  {
                  DoUpdate  =  true;
                  if(MyKwd.speedUp)
                    DDA.AddBlockItem((MyDbMaster<TblID_Main, FldID_Main>.MyRecB)RecStatus, UpdFlag.None);
                  else
                    RecStatus.UpdateRec();
                  }
                if(Rec.IsFlagSet(KwdExpRecFlag.SetStatus_Ordered_CreateJour))
                  {
                  IMyRecMain_Jour   RecJour =  RecStatus.NewJour(Status, RecStatus.GetConRec());
                  if(RecJour != null)
                    {
                    if(MyKwd.speedUp)
                      DDA.AddBlockItem((MyDbMaster<TblID_Main, FldID_Main>.MyRecB)RecJour, InsFlag.None);
                    else
                      RecJour.InsertRec();
                    }
                  }
                }
              }

            // Protection is set only when SetProtectType reports a change; with speedUp the update
            // is batched, otherwise written immediately.
            if(Rec.IsFlagSet(KwdExpRecFlag.SetProtected))
              {
              IMyRecMain_Protect  RecProtect  =  Rec.m_Rec1 as IMyRecMain_Protect;
              if(RecProtect != null && RecProtect.SetProtectType(ProtectType.Protected))
                {
                DoUpdate  =  true;
                if(MyKwd.speedUp)
                  DDA.AddBlockItem((MyDbMaster<TblID_Main, FldID_Main>.MyRecB)RecProtect, UpdFlag.None);
                else
                  RecProtect.UpdateRec();
                }
              }

            // Without speedUp, a record flagged RecChanged is saved here only if neither status
            // nor protection already saved it.
            if(MyKwd.speedUp == false)
              if(DoUpdate == false)
                if(Rec.IsFlagSet(KwdExpRecFlag.RecChanged))
                  Rec.m_Rec1.UpdateRec ();
            }));
          }
        }

      // All batched updates and inserts run together after every line has been formatted.
      if(MyKwd.speedUp)
        DDA.ExecuteBlock();

      writer.Write(sb.Append("\r\n").ToString());
      return  MyImpExpResult.m_Res_OK;
      }
    #endregion

    /// <summary>
    /// Displays the module by its type string from m_Info.
    /// </summary>
    public  override  string  ToString()    { return m_Info.m_KwdRidStr; }
    }
  }
