/*
 * Imports cylinder records from a keyword-format file. Init analyses the foreign-key style fields
 * up front: both lock-system links, suiting A, order and build. Versions after 13 also get suiting
 * B, the last-status date and time, and an optional order-connection patch. AnalyseOrUpdate skips
 * those fields, SetValue adjusts incoming status values and notes whether an article was given,
 * and New_Rec creates a cylinder record when the base conditions hold. Connect links the record in
 * m_Rec to the lock system, suitings, order and build, and may prefix its article. In lock
 * download imports, IgnoreRec drops records whose quantity is zero or negative.
 */
using CommonClasses;
using KeyMagic.Sources.Article;
using KeyMagic.Sources.DataBase;
using System;

namespace KeyMagic.Sources
{
  #region MyKwdRecImp_Cyl

  /// <summary>
  /// Cyl
  /// </summary>
  public class MyKwdRecImp_Cyl : MyKwdRecImp
  {
    private MyKwdImpFld_FK m_FK_LockSys_Mech;
    private MyKwdImpFld_FK m_FK_LockSys_Elec;
    private MyKwdImpFld_FK m_FK_SuitingA;
    private MyKwdImpFld_FK m_FK_SuitingB;
    private MyKwdImpFld_FK m_FK_Order;
    private MyKwdImpFld_FK m_FK_Build;
    private MyKwdImpFld_DateAndTime m_Status_DateTime;
    private MyKwdImpFld_ConnectOrderPatch m_ConnectOrder;

    private bool articleSet;

    private bool ignoreQuantityZero;

    public MyKwdRecImp_Cyl(MyKwdModImp Mod, MyList<string> List_Fld) : base(Mod, List_Fld)
    { }

    public override void Init()
    {
      articleSet = false;
      // Computed once in Init and reused by IgnoreRec.
      ignoreQuantityZero = IgnoreQuantityZero();
      m_FK_LockSys_Mech = new MyKwdImpFld_FK(this, KwdFid.D_FK_LockSys_Mech, KwdRid.LockSys);
      m_FK_LockSys_Mech.Analyse(true);
      m_FK_LockSys_Elec = new MyKwdImpFld_FK(this, KwdFid.D_FK_LockSys_Elec, KwdRid.LockSys);
      m_FK_LockSys_Elec.Analyse(true);
      m_FK_SuitingA = new MyKwdImpFld_FK(this, KwdFid.D_FK_SuitingA, KwdRid.Suiting);
      m_FK_SuitingA.Analyse(true);
      
      // Version 13 leaves these three null. BaseCondOK, New_Rec and Connect check Vers first, and
      // m_ConnectOrder is null-checked before use.
      if (Vers == ImpExpVers.Kwd_13)
      {
        m_FK_SuitingB = null;
        m_Status_DateTime = null;
        m_ConnectOrder = null;
      } 
      else
      {
        m_FK_SuitingB = new MyKwdImpFld_FK(this, KwdFid.D_FK_SuitingB, KwdRid.Suiting);
        m_FK_SuitingB.Analyse(true);
        m_Status_DateTime = new MyKwdImpFld_DateAndTime(this, KwdFid.D_LastStatUpd_Date, KwdFid.D_LastStatUpd_Time);
        m_Status_DateTime.Analyse(true);
        if (m_Mod.Type_Item.ConnectOrderPatch)
        {
          m_ConnectOrder = new MyKwdImpFld_ConnectOrderPatch(this, KwdFid.D_OldType);
          m_ConnectOrder.Analyse();
        } 
        else { m_ConnectOrder = null; }
      }

      m_FK_Order = new MyKwdImpFld_FK(this, KwdFid.D_FK_Order, KwdRid.Order);
      m_FK_Order.Analyse(true);
      m_FK_Build = new MyKwdImpFld_FK(this, KwdFid.D_FK_Build, KwdRid.Build);
      m_FK_Build.Analyse(true);

      base.Init();
    }

    /// <summary>
    /// True only when all of these hold: the version is not 13, the type is lock download,
    /// zero-item generation is not enabled, and the quantity parses as an integer ≤ 0. Quantity "0"
    /// or "-2" gives true; an empty, missing or non-numeric quantity gives false.
    /// </summary>
    private bool IgnoreQuantityZero()
    {
      if (m_Mod.Vers == ImpExpVers.Kwd_13)
      { return false; }
      if (m_Mod.Type_Item.m_Type != ImpExpType.KWD_Lock_Download)
      { return false; }
      // Zero items are kept only when both the type item and the system record allow them; if
      // either flag is off, the quantity check follows.
      if (m_Mod.Type_Item.GenerateZeroItems && DbM_Cluster.M.p_Rec_System.p_GenZeroItems)
      { return false; }
      string quantityString;
      if (m_Mod.m_Dict_Fld[m_Mod.Vers]
        .TryGetValue(KwdFid.D_Quantity, out MyKwdInfoFid qFid))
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
      if (ignoreQuantityZero)
      {
        // Skipped zero-quantity cylinders are counted as ignored.
        incrementIgnoredCount = true;
        return true;
      }
      return false;
    }

    public override bool BaseCondOK()
    {
      if ((m_FK_LockSys_Mech.BaseErr)
          || (m_FK_LockSys_Elec.BaseErr)
          || (m_FK_SuitingA.BaseErr)
          || (m_FK_Order.BaseErr)
          || (m_FK_Build.BaseErr))
      { return false; }
      // Suiting B and the date/time are only checked for later versions, because for version 13
      // they are null.
      if (Vers != ImpExpVers.Kwd_13)
      {
        if (m_FK_SuitingB.BaseErr)
        { return false; }
        if (m_Status_DateTime.BaseErr)
        { return false; }
      }
      return true;
    }

    /// <summary> die Fremdschlüssel Analysiren wir bereits im init </summary>
    public override void AnalyseOrUpdate(AnalyseMode Mode, MyKwdInfoFid Fid, MatchMode Rec_Match, MatchMode Fld_Match, MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec)
    {
      switch (Fid.KwdFid)
      {
        case KwdFid.D_FK_LockSys_Mech:
        case KwdFid.D_FK_LockSys_Elec:
        case KwdFid.D_FK_SuitingA:
        case KwdFid.D_FK_SuitingB:
        case KwdFid.D_FK_Order:
        case KwdFid.D_LastStatUpd_Date:
        case KwdFid.D_LastStatUpd_Time:
        case KwdFid.D_FK_Build:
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
        case KwdFid.D_Status:
          {
            // In lock download, a matched record keeps its status unless the incoming value is
            // Projected or Destroyed. A new record takes Projected or Destroyed as given, and any
            // other value becomes Cyl_Produced. In other import types, status is never written to
            // matched records.
            if (m_Mod.Type_Item.m_Type == ImpExpType.KWD_Lock_Download)
            {
              // The cast requires Value to be a boxed Status.
              Status s = (Status)Value;
              switch (Rec_Match)
              {
                case MatchMode.Rec_Import_Match:
                  {
                    switch (s)
                    {
                      case Status.Cyl_Projected:
                      case Status.Cyl_Destroied:
                        { break; }
                      default:
                        { return; }
                    }
                    break;
                  }
                case MatchMode.Rec_Import_New:
                  {
                    switch (s)
                    {
                      case Status.Cyl_Projected:
                      case Status.Cyl_Destroied:
                        { break; }
                      default:
                        { Value = Status.Cyl_Produced; break; }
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
        case KwdFid.D_Article:
          {
            // A non-string or blank value leaves articleSet false.
            articleSet = !string.IsNullOrWhiteSpace(Value as string);
            break;
          }
        default:
          { break;}
      }
      base.SetValue(Fid, Rec_Match, Rec, Value);
    }

    public override MyDbMaster<TblID_Main, FldID_Main>.MyRecB New_Rec()
    {
      if (BaseCondOK())
      {
        MyRecMain_Cyl ret;
        // With MyKwd.speedUp set, the sort key comes from the import's m_Dda; otherwise it comes
        // from the table.
        if (MyKwd.speedUp)
        {
          ret = DbM_Cluster.M.NewRec_Cyl(
            0,
            false,
            m_Mod.m_Imp.m_Dda.GetNextSortKey(m_Mod.m_Tbl, 0));
        }
        else
        {
          ret = DbM_Cluster.M.NewRec_Cyl(
            0,
            false,
            m_Mod.m_Tbl.EnsureSortKey_Last(0));
        }
        // The last-status stamp is set only for later versions and only when both date and time
        // parsed validly.
        if ((Vers != ImpExpVers.Kwd_13) && m_Status_DateTime.Valid)
        { ret.SetValue(FldID_Main.Cyl_LastStatUpd, m_Status_DateTime.m_DateTime); }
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
        // The mechanical lock system wins; the electronic one is used only when the mechanical one
        // is not valid. If neither is valid, lsrec stays null and both suiting links are skipped.
        if (m_FK_LockSys_Mech.Valid)
        { ret = m_FK_LockSys_Mech.Connect(m_Rec, out lsrec); }
        else if (m_FK_LockSys_Elec.Valid)
        { ret = m_FK_LockSys_Elec.Connect(m_Rec, out lsrec); }

        bool bl_SuitingA = false;
        bool bl_SuitingB = false;
        if (lsrec != null)
        {
          MyDbMaster<TblID_Main, FldID_Main>.MyRecB sui;
          if (m_FK_SuitingA.Valid)
          { bl_SuitingA = m_FK_SuitingA.Connect(m_Rec, lsrec, out sui); }
          if ((Vers != ImpExpVers.Kwd_13) && m_FK_SuitingB.Valid)
          { bl_SuitingB = m_FK_SuitingB.Connect(m_Rec, lsrec, out sui); }
        }
        bool bl_Order = false;
        // The order key wins; the connect-order patch is the fallback when the key is invalid and
        // the patch exists.
        if (m_FK_Order.Valid)
        { bl_Order = m_FK_Order.Connect(m_Rec); }
        else if (m_ConnectOrder != null)
        { bl_Order = m_ConnectOrder.Connect(m_Rec); }
        bool bl_Build = false;
        if (m_FK_Build.Valid)
        { bl_Build = m_FK_Build.Connect(m_Rec); }

        bool bl_Article = false;
        // Only for version 13, with an article given, a lock system of that system class and an
        // article not yet starting with MyArtItem.Asterisk, is the article prefixed. Because of
        // the StartsWith check, a second Connect leaves the article unchanged.
        if (articleSet && Vers == ImpExpVers.Kwd_13)
        {
          if ((lsrec is MyRecMain_LockSys lsyssmr)
            && (lsyssmr.p_SysClass == SysClass.Symelor)
            && (m_Rec is MyRecMain_Cyl key)
            && !key.p_Article.StartsWith(MyArtItem.Asterisk))
          {
            key.p_Article = MyArtItem.Asterisk + key.p_Article;
            bl_Article = true;
          }
        }
        // The non-short-circuit OR returns true if any link or the article step reported a change.
        return ret | bl_SuitingA | bl_SuitingB | bl_Order | bl_Build | bl_Article;
      }
    }
  }

  #endregion MyKwdRecImp_Cyl
}
