/*
 * Imports key records from a keyword-format file. Init analyses both lock-system links, suiting,
 * order, person and the last-status date and time for every version. Epos and the optional
 * order-connection patch are added only after version 13. AnalyseOrUpdate skips those fields,
 * SetValue adjusts incoming status values and notes whether an article was given, and New_Rec
 * creates a key record when the base conditions hold. Connect links the record in m_Rec to lock
 * system, suiting, order, person and epos, and may prefix its article. A matched key set to
 * Destroyed in a lock download is handled directly, with a journal entry when a person holds it.
 */
using CommonClasses;
using KeyMagic.Sources.Article;
using KeyMagic.Sources.DataBase;
using System;

namespace KeyMagic.Sources
{
  #region MyKwdRecImp_Key

  /// <summary>
  /// Key
  /// </summary>
  public class MyKwdRecImp_Key : MyKwdRecImp
  {
    private MyKwdImpFld_FK m_FK_LockSys_Mech;
    private MyKwdImpFld_FK m_FK_LockSys_Elec;
    private MyKwdImpFld_FK m_FK_Suiting;
    private MyKwdImpFld_FK m_FK_Order;
    private MyKwdImpFld_FK m_FK_Person;
    private MyKwdImpFld_FK m_FK_Epos;
    private MyKwdImpFld_DateAndTime m_Status_DateTime;
    private MyKwdImpFld_ConnectOrderPatch m_ConnectOrder;

    private bool articleSet;

    private bool ignoreQuantityZero;

    public MyKwdRecImp_Key(MyKwdModImp Mod, MyList<string> List_Fld) : base (Mod, List_Fld)
    { }

    public override void Init()
    {
      articleSet = false;
      ignoreQuantityZero = IgnoreQuantityZero();
      m_FK_LockSys_Mech = new MyKwdImpFld_FK(this, KwdFid.K_FK_LockSys_Mech, KwdRid.LockSys);
      m_FK_LockSys_Mech.Analyse(true);
      m_FK_LockSys_Elec = new MyKwdImpFld_FK(this, KwdFid.K_FK_LockSys_Elec, KwdRid.LockSys);
      m_FK_LockSys_Elec.Analyse(true);
      m_FK_Suiting = new MyKwdImpFld_FK(this, KwdFid.K_FK_Suiting, KwdRid.Suiting);
      m_FK_Suiting.Analyse(true);
      m_FK_Order = new MyKwdImpFld_FK(this, KwdFid.K_FK_Order, KwdRid.Order);
      m_FK_Order.Analyse(true);
      m_FK_Person = new MyKwdImpFld_FK(this, KwdFid.K_FK_Person, KwdRid.Pers);
      m_FK_Person.Analyse(true);
      // Version 13 leaves Epos and the patch null. BaseCondOK and Connect check Vers first, and
      // m_ConnectOrder is null-checked.
      if (Vers == ImpExpVers.Kwd_13)
      {
        m_FK_Epos = null;
        m_ConnectOrder = null;
      }
      else
      {
        m_FK_Epos = new MyKwdImpFld_FK(this, KwdFid.K_FK_Epos, KwdRid.Epos);
        m_FK_Epos.Analyse(true);
        if (m_Mod.Type_Item.ConnectOrderPatch)
        {
          m_ConnectOrder = new MyKwdImpFld_ConnectOrderPatch(this, KwdFid.K_OldType);
          m_ConnectOrder.Analyse();
        }
        else { m_ConnectOrder = null; }
      }
      // The date/time is analysed for every version, so BaseCondOK checks it without a version
      // test.
      m_Status_DateTime = new MyKwdImpFld_DateAndTime(this, KwdFid.K_LastStatUpd_Date, KwdFid.K_LastStatUpd_Time);
      m_Status_DateTime.Analyse(true);
      base.Init();
    }

    public override bool BaseCondOK()
    {
      if ((m_FK_LockSys_Mech.BaseErr)
         || (m_FK_LockSys_Elec.BaseErr)
         || (m_FK_Suiting.BaseErr)
         || (m_FK_Order.BaseErr)
         || (m_FK_Person.BaseErr)
         || (m_Status_DateTime.BaseErr))
      { return false; }
      if ((Vers != ImpExpVers.Kwd_13) && (m_FK_Epos.BaseErr))
      { return false; }
      return true;
    }

    /// <summary>
    /// True only for a non-13 version in a lock download with zero-item generation not enabled and
    /// a quantity parsing to ≤ 0. Quantity "0" gives true; an empty or missing quantity gives
    /// false.
    /// </summary>
    private bool IgnoreQuantityZero()
    {
      if (m_Mod.Vers == ImpExpVers.Kwd_13)
      { return false; }
      if (m_Mod.Type_Item.m_Type != ImpExpType.KWD_Lock_Download)
      { return false; }
      if (m_Mod.Type_Item.GenerateZeroItems && DbM_Cluster.M.p_Rec_System.p_GenZeroItems)
      { return false; }
      string quantityString;
      if (m_Mod.m_Dict_Fld[m_Mod.Vers]
        .TryGetValue(KwdFid.K_Quantity, out MyKwdInfoFid qFid))
      { quantityString = AccessFld(qFid); }
      else { quantityString = string.Empty; }
      if (int.TryParse(quantityString, out int q)
        && q <= 0)
      { return true; }
      return false;
    }

    public override bool IgnoreRec(out bool incrementIgnoredCount)
    {
      incrementIgnoredCount = false;
      // Skips the record but leaves incrementIgnoredCount false, so zero-quantity keys are not
      // counted as ignored.
      if (ignoreQuantityZero)
        return true;
      return false;
    }

    /// <summary> die Fremdschlüssel Analysiren wir bereits im init </summary>
    public override void AnalyseOrUpdate(AnalyseMode Mode, MyKwdInfoFid Fid, MatchMode Rec_Match, MatchMode Fld_Match, MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec)
    {
      KwdFid f = Fid.KwdFid;
      switch (f)
      {
        case KwdFid.K_FK_LockSys_Mech:
        case KwdFid.K_FK_LockSys_Elec:
        case KwdFid.K_FK_Suiting:
        case KwdFid.K_FK_Order:
        case KwdFid.K_FK_Person:
        case KwdFid.K_LastStatUpd_Date:
        case KwdFid.K_LastStatUpd_Time:
        case KwdFid.K_FK_Epos:
          { return; }
        default:
          { break; }
      }
      base.AnalyseOrUpdate(Mode, Fid, Rec_Match, Fld_Match, Rec);
    }

    public override void SetValue(MyKwdInfoFid Fid, MatchMode Rec_Match, MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec, object Value)
    {
      switch (Fid.KwdFid)
      {
        case KwdFid.K_Status:
          {
            // In lock download, a matched key keeps its status unless the incoming value is
            // Projected or Destroyed. A new key takes Projected or Destroyed as given, and any
            // other value becomes Key_Produced. In other import types, status is never written to
            // matched records.
            if (m_Mod.Type_Item.m_Type == ImpExpType.KWD_Lock_Download)
            {
              Status s = (Status)Value;
              switch (Rec_Match)
              {
                case MatchMode.Rec_Import_Match:
                  {
                    switch (s)
                    {
                      case Status.Key_Projected:
                        { break; }
                      // Destroyed on a matched key is applied here and returns, so base.SetValue
                      // never sees it. The old status is captured before the overwrite so the
                      // journal records it.
                      case Status.Key_Destroied:
                        {
                          MyRecMain_Key rec = (MyRecMain_Key)Rec;
                          Status s_jour = rec.p_Status;
                          rec.p_Status = s;
                          if (rec.p_PersonID != 0)
                          {
                            // The journal entry is written while the person id is still set, and
                            // the key is unassigned only afterwards.
                            rec.NewJour(s_jour, rec.GetConRec()).InsertRec();
                            rec.p_PersonID = 0;
                          }
                          return;
                        }
                      default:
                        { return; }
                    }
                    break;
                  }
                case MatchMode.Rec_Import_New:
                  {
                    switch (s)
                    {
                      case Status.Key_Projected:
                      case Status.Key_Destroied:
                        { break; }
                      default:
                        { Value = Status.Key_Produced; break; }
                    }
                    break;
                  }
                default:
                  { break; }
              }
            }
            else if (Rec_Match == MatchMode.Rec_Import_Match)
            { return; }
            break;
          }
        case KwdFid.K_Article:
          {
            // A non-string or blank value leaves articleSet false.
            articleSet = !string.IsNullOrWhiteSpace(Value as string);
            break;
          }
        default:
          { break; }
      }
      base.SetValue(Fid, Rec_Match, Rec, Value);
    }

    public override MyDbMaster<TblID_Main, FldID_Main>.MyRecB New_Rec()
    {
      if (BaseCondOK())
      {
        MyRecMain_Key ret;
        // With MyKwd.speedUp set, the sort key comes from the import's m_Dda; otherwise it comes
        // from the table.
        if (MyKwd.speedUp)
        {
          ret = DbM_Cluster.M.NewRec_Key(
            0,
            false,
            m_Mod.m_Imp.m_Dda.GetNextSortKey(m_Mod.m_Tbl, 0));
        }
        else
        {
          ret = DbM_Cluster.M.NewRec_Key(
            0,
            false,
            m_Mod.m_Tbl.EnsureSortKey_Last(0));
        }
        // The last-status stamp is set only when both date and time parsed validly.
        if (m_Status_DateTime.Valid)
        { ret.SetValue(FldID_Main.Key_LastStatUpd, m_Status_DateTime.m_DateTime); }
        return ret;
      }
      // Null signals that the base conditions failed and no record was created.
      return null;
    }

    public override bool Connect()
    {
      // Nun treffen die Eigenschaften Mechanisch und Elektronisch aufeinander.
      bool ret = false;
      if (!BaseCondOK())
      { return false; }
      else
      {
        if (m_Rec == null)
        { MyEnvironment.ShowDebugMsgBox(); return false; }
        MyDbMaster<TblID_Main, FldID_Main>.MyRecB lsrec = null;
        // The mechanical lock system wins over the electronic one; lsrec stays null when neither
        // is valid.
        if (m_FK_LockSys_Mech.Valid)
        { ret = m_FK_LockSys_Mech.Connect(m_Rec, out lsrec); }
        else if (m_FK_LockSys_Elec.Valid)
        { ret = m_FK_LockSys_Elec.Connect(m_Rec, out lsrec); }

        bool bl_Suiting = false;
        // Suiting can only be linked within a found lock system.
        if ((lsrec != null) && m_FK_Suiting.Valid)
        { bl_Suiting = m_FK_Suiting.Connect(m_Rec, lsrec); }
        bool bl_Order = false;
        if (m_FK_Order.Valid)
        { bl_Order = m_FK_Order.Connect(m_Rec); }
        else if (m_ConnectOrder != null)
        { bl_Order = m_ConnectOrder.Connect(m_Rec); }
        bool bl_Person = false;
        if (m_FK_Person.Valid)
        { bl_Person = m_FK_Person.Connect(m_Rec); }
        bool bl_Epos = false;
        // Epos needs a lock system and a later version, since for version 13 the field is null.
        if ((lsrec != null) && (Vers != ImpExpVers.Kwd_13) && m_FK_Epos.Valid)
        {
          bl_Epos = m_FK_Epos.Connect(m_Rec, lsrec);
        }
        bool bl_Article = false;
        // Only for version 13, with an article given, a lock system of that system class and an
        // article not yet starting with MyArtItem.Asterisk, is the article prefixed once.
        if (articleSet && Vers == ImpExpVers.Kwd_13)
        {
          if ((lsrec is MyRecMain_LockSys lsyssmr)
            && (lsyssmr.p_SysClass == SysClass.Symelor)
            && (m_Rec is MyRecMain_Key key)
            && !key.p_Article.StartsWith(MyArtItem.Asterisk))
          {
            key.p_Article = MyArtItem.Asterisk + key.p_Article;
            bl_Article = true;
          }
        }
        // The non-short-circuit OR returns true if any link or the article step reported a change.
        return ret | bl_Suiting | bl_Order | bl_Person | bl_Epos | bl_Article;
      }
    }
  }

  #endregion MyKwdRecImp_Key
}
