/*
 * Turns the raw system-type, structure and location fields of one imported record into a MyStu and
 * a status, then builds the matching main-database record from them. The constructor finds the
 * field descriptors for the module's current version and reads the raw strings. Analyse must run
 * next: it converts the strings, sets m_Stu and m_Status, and adds hints or errors to the record.
 * New_Rec reads those results afterwards. Built MyStu values are cached in two dictionaries on the
 * import object, so calls with equal inputs reuse one cached result.
 */
using KeyMagic.Sources.DataBase;
using CommonClasses;
using System;
using System.IO;
using System.Windows.Forms;

namespace KeyMagic.Sources
{
  /// <summary>
  /// Stehtdatensatz Rohdaten Imp+Exp
  /// </summary>
  public class MyKwdImpFld_Stu
  {
    public MyKwdInfoFid m_Fid_SystemType;
    public MyKwdInfoFid m_Fid_Struct;
    public MyKwdInfoFid m_Fid_Location;

    public string m_Str_SystemType;
    public string m_Str_Struct;
    public string m_Str_Location;

    public bool Has_Struct;
    public bool Has_Location;

    public ImpFldStatus m_Status;
    public MyStu m_Stu;
    public MyKwdModImp m_Mod;
    public MyKwdRecImp m_Rec;
    public bool m_IsJour;

    public string m_SystemDesc;

    public MyKwdImpFld_Stu(MyKwdRecImp Rec,
      KwdFid Fid_SystemType, KwdFid Fid_Struct, KwdFid Fid_Location)
    {
      m_Rec = Rec;
      m_Mod = Rec.m_Mod;
      // Every record id other than LockSys counts as journal, and journal records tolerate a blank
      // system type or location.
      m_IsJour = (Rec.Rid != KwdRid.LockSys);

      m_Stu = m_stu_default;
      m_SystemDesc = string.Empty;
      // If a field has no descriptor in the current version's dictionary, its string is empty and
      // its descriptor is null, which BaseErr detects later. Structure and location are looked up
      // only when their id is not Unknown.
      if (m_Mod.m_Dict_Fld[m_Mod.Vers].TryGetValue(Fid_SystemType, out m_Fid_SystemType))
      { m_Str_SystemType = Rec.AccessFld(m_Fid_SystemType); }
      else { m_Str_SystemType = string.Empty; m_Fid_SystemType = null; }
      Has_Struct = Fid_Struct != KwdFid.Unknown;
      if (Has_Struct
        && m_Mod.m_Dict_Fld[m_Mod.Vers].TryGetValue(Fid_Struct, out m_Fid_Struct))
      { m_Str_Struct = Rec.AccessFld(m_Fid_Struct); }
      else { m_Str_Struct = string.Empty; m_Fid_Struct = null; }
      Has_Location = Fid_Location != KwdFid.Unknown;
      if (Has_Location
        && m_Mod.m_Dict_Fld[m_Mod.Vers].TryGetValue(Fid_Location, out m_Fid_Location))
      { m_Str_Location = Rec.AccessFld(m_Fid_Location); }
      else { m_Str_Location = string.Empty; m_Fid_Location = null; }
      // Stays BaseError until Analyse runs.
      m_Status = ImpFldStatus.BaseError;
    }

    public bool BaseErr
    {
      get
      {
        // Fields passed as Unknown never cause a base error; only the system type, or an expected
        // structure or location descriptor, can be missing.
        return ((m_Fid_SystemType == null)
          || (Has_Struct && m_Fid_Struct == null)
          || (Has_Location && m_Fid_Location == null));
      }
    }
    public bool Valid { get { return m_Status == ImpFldStatus.Valid1; } }

    public MyStu GetStu(SystemType st, MyLocation loc, StuPlanningType pt)
    {
      // The first request for a given triple creates a base MyStu and stores it; later requests
      // return the stored value.
      Tuple<SystemType, MyLocation, StuPlanningType> tup = new Tuple<SystemType, MyLocation, StuPlanningType>(st, loc, pt);
      MyStu ret;
      if (m_Rec.m_Mod.m_Imp.m_Dict_Cash_Stu1.TryGetValue(tup, out ret))
      { return ret; }
      ret = MyStu.NewBase(st, pt, loc);
      m_Rec.m_Mod.m_Imp.m_Dict_Cash_Stu1.Add(tup, ret);
      return ret;
    }
    /// <summary>
    /// The parse reads m_Str_Struct rather than s, and Analyse passes that same value as s, so the
    /// cache key and the parsed text agree.
    /// </summary>
    public Tuple<bool, MyStu> GetStu(SystemType st, MyLocation loc, string s)
    {
      Tuple<SystemType, MyLocation, string> tup = new Tuple<SystemType, MyLocation, string>(st, loc, s);
      Tuple<bool, MyStu> ret;
      if (m_Rec.m_Mod.m_Imp.m_Dict_Cash_Stu2.TryGetValue(tup, out ret))
      { return ret; }
      // On a failed parse the result is false with a conventional base MyStu; that result is
      // cached too, so the same input is not parsed again.
      if (MyStu.TryNew_FromKWD(st, loc, Has_Struct ? m_Str_Struct : string.Empty, out MyStu stu))
      { ret = System.Tuple.Create(true, stu); }
      else { ret = System.Tuple.Create(false, MyStu.NewBase(st, StuPlanningType.Conventional, loc)); }
      m_Rec.m_Mod.m_Imp.m_Dict_Cash_Stu2.Add(tup, ret);
      return ret;
    }

    /// <summary>
    /// One shared value is the initial m_Stu of every object until Analyse replaces it.
    /// </summary>
    private static MyStu m_stu_default = MyStu.New();
    public ImpFldStatus Analyse()
    {
      if (BaseErr)
      { m_Status = ImpFldStatus.BaseError; }
      else
      {
        // The current location is used unless the location field converts. If it fails to convert,
        // a hint is added, except for a journal record whose location is blank.
        MyLocation loc = MyLocation.Current;
        if (Has_Location)
        {
          // Location
          //   - Jour:: wo ist er passiert?
          //   - LCKSYS:: wo ist er da, wo er eigentlich hingehört
          if (m_Rec.TryConvert(m_Str_Location, m_Fid_Location, out object ob))
          { loc = MyLocation.Get((LocationID)ob); }
          else if (!m_IsJour || !string.IsNullOrWhiteSpace(m_Str_Location))
          { m_Rec.Add_Error(new MyImpErr_KWD(ImpErrKwd.Hint_Fld, m_Fid_Location.KwdFid)); }
        }
        SystemType system_type;
        if (m_Rec.TryConvert(m_Str_SystemType, m_Fid_SystemType, out object o))
        { system_type = (SystemType)o; }
        else
        {
          // For journal records a blank value or "255" means Empty. Any other unconvertible value
          // becomes Other, and for Kwd_13 the raw text is kept as the system description.
          if (m_IsJour && (string.IsNullOrWhiteSpace(m_Str_SystemType) || m_Str_SystemType == "255"))
          { system_type = SystemType.Empty; }
          else
          {
            // system unbekannt
            if (m_Rec.Vers == ImpExpVers.Kwd_13)
            { m_SystemDesc = m_Str_SystemType; }
            system_type = SystemType.Other;
          }
        }
        if (system_type == SystemType.Empty)
        {
          // An empty system skips structure parsing and gets a conventional base MyStu.
          m_Stu = GetStu(system_type, loc, StuPlanningType.Conventional);
          m_Status = ImpFldStatus.Empty;
        }
        else
        {
          // Only system types whose info class is WithStu or WithoutStu are parsed. Other classes,
          // or no info at all, give BaseError.
          if (MySysInfo.TryGet_Info_BySysType(system_type, out MySysInfo info))
          {
            switch (info.m_Class)
            {
              case SysClass.WithStu:
              case SysClass.WithoutStu:
                {
                  Tuple<bool, MyStu> t = GetStu(system_type, loc, Has_Struct ? m_Str_Struct : string.Empty);
                  m_Stu = t.Item2;
                  if (t.Item1)
                  { m_Status = ImpFldStatus.Valid1; }
                  else
                  {
                    m_Rec.Add_Error(new MyImpErr_KWD(ImpErrKwd.Err_Fld, m_Fid_Struct.KwdFid));
                    m_Status = ImpFldStatus.FormatError;
                  }
                  break;
                }
              default:
                {
                  m_Status = ImpFldStatus.BaseError;
                  break;
                }
            }
          }
          else { m_Status = ImpFldStatus.BaseError; }
        }
      }
      return m_Status;
    }

    /// <summary>
    /// Returns null after a debug message whenever BaseErr is set, m_Stu is null, RidNew is
    /// unexpected, or the status is not accepted. LockSys accepts only Valid1, while JourKey and
    /// JourCyl accept Valid1 or Empty.
    /// </summary>
    public MyDbMaster<TblID_Main, FldID_Main>.MyRecB New_Rec()
    {
      MyDbMaster<TblID_Main, FldID_Main>.MyRecB ret = null;
      if (BaseErr || m_Stu == null)
      { MyEnvironment.ShowDebugMsgBox(); }
      else
      { // Base
        KwdRid rid = m_Rec.RidNew;
        switch (rid)
        {
          case KwdRid.LockSys:
            {
              if (m_Status == ImpFldStatus.Valid1)
              {
                ret = DbM_Cluster.M.NewRec_LockSys(m_Stu);
                // The description is empty unless Analyse met an unknown Kwd_13 system.
                ret.SetValue(FldID_Main.LockSys_SystemDesc, m_SystemDesc);
              }
              else { MyEnvironment.ShowDebugMsgBox(); }
              break;
            }
          case KwdRid.JourKey:
            {
              switch (m_Status)
              {
                case ImpFldStatus.Valid1:
                case ImpFldStatus.Empty:
                  {
                    MyRecMain_JourKey rec = DbM_Cluster.M.NewRec<MyRecMain_JourKey>();
                    rec.SetValue(FldID_Main.JourKey_LockSys_Info, m_Stu);
                    rec.SetValue(FldID_Main.JourKey_LockSys_SystemDesc, m_SystemDesc);
                    ret = rec;
                    break;
                  }
                default:
                  { MyEnvironment.ShowDebugMsgBox(); break; }
              }
              break;
            }
          case KwdRid.JourCyl:
            {
              switch (m_Status)
              {
                case ImpFldStatus.Valid1:
                case ImpFldStatus.Empty:
                  {
                    MyRecMain_JourCyl rec = DbM_Cluster.M.NewRec<MyRecMain_JourCyl>();
                    rec.SetValue(FldID_Main.JourCyl_LockSys_Info, m_Stu);
                    rec.SetValue(FldID_Main.JourCyl_LockSys_SystemDesc, m_SystemDesc);
                    ret = rec;
                    break;
                  }
                default:
                  { MyEnvironment.ShowDebugMsgBox(); break; }
              }
              break;
            }
          default:
            { MyEnvironment.ShowDebugMsgBox(); break; }
        }
      }
      return ret;
    }
  }
}
