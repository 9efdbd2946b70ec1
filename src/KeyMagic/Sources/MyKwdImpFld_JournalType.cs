/*
 * Reads an import field naming the kind of journal record and converts it to a KwdRid through the
 * record's generic TryConvert for that field. m_JourRid stays Unknown until Analyse succeeds, and
 * a failed conversion adds a field error to the record. Unlike the master flag, blank text is not
 * treated as Empty but is passed to the converter.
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
  public class MyKwdImpFld_JournalType
  {
    public MyKwdInfoFid m_Fid;
    public string m_Str;
    public ImpFldStatus m_Status;
    public MyKwdModImp m_Mod;
    public MyKwdRecImp m_Rec;


    public KwdRid m_JourRid;

    // ---------------------------------------------------------------------------------------------------------------------------------- construction
    public MyKwdImpFld_JournalType(MyKwdRecImp Rec, KwdFid KwdFid)
    {
      m_Rec = Rec;
      m_Mod = Rec.m_Mod;
      // Unknown is the value callers see when the field is missing or Analyse failed.
      m_JourRid = KwdRid.Unknown;
      if (m_Mod.m_Dict_Fld[m_Mod.Vers].TryGetValue(KwdFid, out m_Fid))
        m_Str = Rec.AccessFld(m_Fid);
      else
      {
        m_Str = string.Empty;
        m_Fid = null;
      }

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
        object Value;
        if (m_Rec.TryConvert(m_Str, m_Fid, out Value))
        {
          // The cast expects TryConvert to return a boxed KwdRid for this field's descriptor.
          m_JourRid = (KwdRid)Value;
          m_Status = ImpFldStatus.Valid1;
        }
        else
        {
          m_Status = ImpFldStatus.FormatError;
          m_Rec.Add_Error(new MyImpErr_KWD(ImpErrKwd.Err_Fld, m_Fid.KwdFid));
        }
      }
      return m_Status;
    }

  }
}
