/*
 * Parses an old and a new status value from two import fields of a journal record. Which value map
 * applies depends on the record type passed to Analyse: key, cylinder and order journals each use
 * the map of their own status field. Both strings go through the record's _TryParse_Map;
 * m_Status_Old and m_Status_New are set only when both succeed and stay NotUsed otherwise. Each
 * side that fails is reported separately.
 */
using CommonClasses;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources;

namespace KeyMagic.Sources
{
  /***
   *  -info 
   *  ctor:      no error msgs, no validation
   *  analyse:   full validation + error msg on failure
   */
  public class MyKwdImpFld_Status
  {
    public MyKwdInfoFid m_Fid_Status_Old;
    public MyKwdInfoFid m_Fid_Status_New;

    public string m_Str_Status_Old;
    public string m_Str_Status_New;
    public ImpFldStatus m_Status;
    public MyKwdModImp m_Mod;
    public MyKwdRecImp m_Rec;

    public Status m_Status_Old;
    public Status m_Status_New;

    // ---------------------------------------------------------------------------------------------------------------------------------- construction
    public MyKwdImpFld_Status(MyKwdRecImp Rec, KwdFid Fid_StatusOld, KwdFid Fid_Status_New)
    {
      m_Rec = Rec;
      m_Mod = Rec.m_Mod;

      m_Status_Old = m_Status_New = Status.NotUsed;
      if (m_Mod.m_Dict_Fld[m_Mod.Vers].TryGetValue(Fid_StatusOld, out m_Fid_Status_Old))
        m_Str_Status_Old = Rec.AccessFld(m_Fid_Status_Old);
      else
      {
        m_Str_Status_Old = string.Empty;
        m_Fid_Status_Old = null;
      }
      if (m_Mod.m_Dict_Fld[m_Mod.Vers].TryGetValue(Fid_Status_New, out m_Fid_Status_New))
        m_Str_Status_New = Rec.AccessFld(m_Fid_Status_New);
      else
      {
        m_Str_Status_New = string.Empty;
        m_Fid_Status_New = null;
      }

      // init state
      m_Status = ImpFldStatus.FormatError;
    }

    // ---------------------------------------------------------------------------------------------------------------------------------- public functionality
    public bool BaseErr { get { return m_Fid_Status_Old == null || m_Fid_Status_New == null; } }
    public bool Valid { get { return m_Status == ImpFldStatus.Valid1; } }

    // ---------------------------------------------------------------------------------------------------------------------------------- analyse
    public ImpFldStatus Analyse(KwdRid Rid)
    {
      KwdFid MapKwdFid;
      // The map comes from the entity's status field, not from the journal fields, so both strings
      // are read with the same table. Any other record type returns FormatError here without
      // adding an error.
      switch (Rid)
      {
        case KwdRid.JourKey: MapKwdFid = KwdFid.K_Status; break;
        case KwdRid.JourCyl: MapKwdFid = KwdFid.D_Status; break;
        case KwdRid.JourOrd: MapKwdFid = KwdFid.O_Status; break;
        default:
          m_Status = ImpFldStatus.FormatError;
          return m_Status;
      }

      // The record type is checked first, so an unsupported type reports FormatError even when a
      // field is missing.
      if (BaseErr)
        m_Status = ImpFldStatus.BaseError;
      else
      {
        object Value1;
        object Value2;
        if (m_Rec._TryParse_Map(m_Str_Status_Old, MapKwdFid, out Value1) && m_Rec._TryParse_Map(m_Str_Status_New, MapKwdFid, out Value2))
        {
          m_Status_Old = (Status)Value1;
          m_Status_New = (Status)Value2;
          m_Status = ImpFldStatus.Valid1;
        }
        else
        {
          // Parsing again here only decides which fields receive an error; both may get one.
          if (!m_Rec._TryParse_Map(m_Str_Status_Old, MapKwdFid, out Value1))
            m_Rec.Add_Error(new MyImpErr_KWD(ImpErrKwd.Err_Fld, m_Fid_Status_Old.KwdFid));
          if (!m_Rec._TryParse_Map(m_Str_Status_New, MapKwdFid, out Value2))
            m_Rec.Add_Error(new MyImpErr_KWD(ImpErrKwd.Err_Fld, m_Fid_Status_New.KwdFid));
          m_Status = ImpFldStatus.FormatError;
        }
      }
      return m_Status;
    }

  }
}
