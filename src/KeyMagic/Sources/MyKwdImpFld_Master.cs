/*
 * Reads a yes/no import field that marks a record as master. Analyse tells three outcomes apart:
 * field absent from the version (BaseError), blank text (Empty, no error added), and text that the
 * record's TryConvert turns into a Boolean. Only the last sets m_IsMaster, so it stays false
 * unless the field is present and converts to true. A failed conversion adds an error against the
 * field.
 */
using System;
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
  public class MyKwdImpFld_Master
  {
    public MyKwdInfoFid m_Fid;
    public string m_Str;
    public ImpFldStatus m_Status;
    public MyKwdModImp m_Mod;
    public MyKwdRecImp m_Rec;

    public bool m_IsMaster;

    // ---------------------------------------------------------------------------------------------------------------------------------- construction
    public MyKwdImpFld_Master(MyKwdRecImp Rec, KwdFid KwdFid)
    {
      m_Rec = Rec;
      m_Mod = Rec.m_Mod;

      m_IsMaster = false;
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
      else if (string.IsNullOrWhiteSpace(m_Str))
        m_Status = ImpFldStatus.Empty;
      else
      {
        object Value;
        if (m_Rec.TryConvert(m_Str, m_Fid, out Value))
        {
          // The cast expects the converter to return a boxed Boolean for this field.
          m_IsMaster = (Boolean)Value;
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
