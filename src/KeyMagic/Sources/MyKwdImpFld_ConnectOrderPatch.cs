/*
 * Reads one import field that may carry an order reference in bracketed form, and can later link a
 * key or cylinder record to an order record built from that reference. The constructor only
 * captures the trimmed raw text. Analyse must run first, because it alone sets the order number,
 * date and m_createOrderPatch flag that Connect checks. Connect asks GetRecOrder for an order,
 * which reuses or creates one through a dictionary kept on the order module and shared by every
 * instance of this class. Analyse never reports a format error: text that does not match simply
 * leaves the patch off.
 */
using System;
using System.Globalization;
using CommonClasses;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
  /***
   *  -info 
   *  ctor:      no error msgs, no validation
   *  analyse:   full validation + error msg on failure
   */
  public class MyKwdImpFld_ConnectOrderPatch
  {
    /// <summary>
    /// Descriptor found for the requested field in the module's version dictionary; null means the
    /// field is not part of this version, which BaseErr reports.
    /// </summary>
    public MyKwdInfoFid m_Fid;
    public string m_Str;
    public ImpFldStatus m_Status;
    public MyKwdModImp m_Mod;
    public MyKwdRecImp m_Rec;

    /// <summary>
    /// Set only by Analyse when the text parsed into an order number and a date; Connect does
    /// nothing while it is false.
    /// </summary>
    public bool m_createOrderPatch;
    public string m_OrderNo;
    public DateTime m_Date;

    // ---------------------------------------------------------------------------------------------------------------------------------- construction
    public MyKwdImpFld_ConnectOrderPatch(MyKwdRecImp Rec, KwdFid KwdFid)
    {
      m_Rec = Rec;
      m_Mod = Rec.m_Mod;
      // Trimming here matters for Analyse, which checks the very first and last characters for
      // brackets.
      if (m_Mod.m_Dict_Fld[m_Mod.Vers].TryGetValue(KwdFid, out m_Fid))
        m_Str = Rec.AccessFld(m_Fid).Trim();
      else
      {
        m_Str = string.Empty;
        m_Fid = null;
      }

      m_createOrderPatch = false;
      m_OrderNo = string.Empty;
      m_Date = DateTime.MinValue;


      // init state
      m_Status = ImpFldStatus.FormatError;
    }

    // ---------------------------------------------------------------------------------------------------------------------------------- public functionality
    public bool BaseErr { get { return m_Fid == null; } }
    public bool Valid { get { return m_Status == ImpFldStatus.Valid1; } }

    // ---------------------------------------------------------------------------------------------------------------------------------- analyse
    public ImpFldStatus Analyse()
    {
      if (BaseErr)
        m_Status = ImpFldStatus.BaseError;
      else
      {
        // [302312485,20240315]
        if (m_Str.StartsWith("[") && m_Str.EndsWith("]"))
        {
          // Trim strips every leading and trailing bracket, and the split must give exactly two
          // parts, so a value with an extra comma gives three parts and no patch. Each part is
          // trimmed, and the date part must be exactly eight digits in year, month, day order.
          string[] ValueParts = m_Str.Trim(new char[] { '[', ']' }).Split(new char[] { ',' });
          DateTime DateValue;
          if (ValueParts.Length == 2 && DateTime.TryParseExact(ValueParts[1].Trim(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateValue))
          {
            m_OrderNo = ValueParts[0].Trim();
            m_Date = DateValue;
            m_createOrderPatch = true;
          }
        }

        // always ok: remember the expression "[302312485,20240315] "
        m_Status = ImpFldStatus.Valid1;
      }
      return m_Status;
    }

    // ---------------------------------------------------------------------------------------------------------------------------------- connect


    private MyRecMain_Order GetRecOrder()
    {
      // Null when this import has no order module, and then no link is made.
      MyKwdModImp Mod_Order = m_Mod.GetModule_Other(KwdRid.Order);
      if (Mod_Order == null)
        return null;

      // Lazily created cache keyed by date and order number, so rows naming the same order share
      // one order record instead of inserting it again.
      if (Mod_Order.m_Dict_ConnectOrderPatch == null)
        Mod_Order.m_Dict_ConnectOrderPatch = new MyDictionary<Tuple<DateTime, string>, MyRecMain_Order>();

      MyRecMain_Order RecOrder;
      if (Mod_Order.m_Dict_ConnectOrderPatch.TryGetValue(Tuple.Create(m_Date, m_OrderNo), out RecOrder))
      {
        // A cached order only gets its number filled in when it is blank; a stored non-empty
        // number is kept. With speedUp the update is queued as a block item on the import's data
        // handler instead of being written at once.
        if (String.IsNullOrWhiteSpace(RecOrder.p_Number))
        {
          RecOrder.p_Number = m_OrderNo;
          if (MyKwd.speedUp)
            m_Mod.m_Imp.m_Dda.AddBlockItem(RecOrder, UpdFlag.None);
          else
            RecOrder.UpdateRec();
        }
      }
      else
      {
        // A new order gets both date and number, is inserted at once and is registered in the
        // cache so later calls find it.
        RecOrder = DbM_Cluster.M.NewRec<MyRecMain_Order>();
        RecOrder.p_Date = m_Date;
        RecOrder.p_Number = m_OrderNo;
        RecOrder.InsertRec();
        Mod_Order.m_Dict_ConnectOrderPatch.Add(Tuple.Create(m_Date, m_OrderNo), RecOrder);
      }
      return RecOrder;
    }


    /// <summary>
    /// Links rec only when Analyse found a reference, rec is a key or cylinder record and it has no
    /// order yet (p_OrderID 0). Returns true only when p_OrderID was changed; this method does not
    /// write rec itself.
    /// </summary>
    public bool Connect(MyDbMaster<TblID_Main, FldID_Main>.MyRecB rec)
    {
      if (!m_createOrderPatch)
        return false;

      IMyRecMain_KeyOrCyl RecKeyOrCyl = (IMyRecMain_KeyOrCyl)rec;
      if (RecKeyOrCyl == null)
        return false;

      if (RecKeyOrCyl.p_OrderID!=0)
        return false;

      MyRecMain_Order RecOrder = GetRecOrder();
      if (RecOrder == null || RecKeyOrCyl.p_OrderID == RecOrder.p_ID)
        return false;

      RecKeyOrCyl.p_OrderID = RecOrder.p_ID;
      return true;
    }
  }
}
