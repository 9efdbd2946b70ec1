/*
 * Combines a date field and a time field of an import record into one DateTime. The constructor
 * only reads both raw strings; Analyse must be called to validate them and set m_DateTime. When
 * the combined text does not parse, each part is checked on its own through the record's parsers,
 * so that the error is reported against the specific field that is wrong.
 */
using System;
using System.Globalization;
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
  public class MyKwdImpFld_DateAndTime
  {
    public MyKwdInfoFid m_Fid_Date;
    public MyKwdInfoFid m_Fid_Time;
    public string m_Str_Date;
    public string m_Str_Time;
    public ImpFldStatus m_Status;
    public MyKwdModImp m_Mod;
    public MyKwdRecImp m_Rec;

    /// <summary>
    /// Holds DateTime.Now from construction and keeps it unless Analyse parses both fields, so
    /// callers should check Valid before relying on it.
    /// </summary>
    public DateTime m_DateTime;

    // ---------------------------------------------------------------------------------------------------------------------------------- construction
    public MyKwdImpFld_DateAndTime(MyKwdRecImp Rec, KwdFid KwdFidDate, KwdFid KwdFidTime)
    {
      m_Rec = Rec;
      m_Mod = Rec.m_Mod;

      m_DateTime = DateTime.Now;

      if (m_Mod.m_Dict_Fld[m_Mod.Vers].TryGetValue(KwdFidDate, out m_Fid_Date))
        m_Str_Date = Rec.AccessFld(m_Fid_Date);
      else
      {
        m_Str_Date = string.Empty;
        m_Fid_Date = null;
      }

      if (m_Mod.m_Dict_Fld[m_Mod.Vers].TryGetValue(KwdFidTime, out m_Fid_Time))
        m_Str_Time = Rec.AccessFld(m_Fid_Time);
      else
      {
        m_Str_Time = string.Empty;
        m_Fid_Time = null;
      }

      // init state
      m_Status = ImpFldStatus.FormatError;
    }

    // ---------------------------------------------------------------------------------------------------------------------------------- public functionality
    public bool BaseErr { get { return m_Fid_Date == null || m_Fid_Time == null; } }
    public bool Valid { get { return m_Status == ImpFldStatus.Valid1; } }

    // ---------------------------------------------------------------------------------------------------------------------------------- analyse
    public ImpFldStatus Analyse(bool EmptyAllowed)
    {
      // Either field missing from the version dictionary gives BaseError, and no message is added.
      if (BaseErr)
        m_Status = ImpFldStatus.BaseError;
      else
      {
        // - empty check
        if (EmptyAllowed && (string.IsNullOrWhiteSpace(m_Str_Date) || string.IsNullOrWhiteSpace(m_Str_Time)))
          m_Status = ImpFldStatus.Empty;
        else
        {
          // - full check
          DateTime DtValue;
          // Both parts are joined with one space and must match the pattern exactly, eight date
          // digits then six time digits, e.g. time "134501" for 13:45:01; a time with colons fails
          // here. When EmptyAllowed is false, blank fields fall through to this check and end as a
          // format error.
          if (DateTime.TryParseExact(string.Format("{0} {1}", m_Str_Date, m_Str_Time), "yyyyMMdd HHmmss",
                                                      CultureInfo.InvariantCulture, DateTimeStyles.None, out DtValue))
          {
            m_DateTime = DtValue;
            m_Status = ImpFldStatus.Valid1;
          }
          else
          {
            // These separate parses only decide which field gets an error; the status is
            // FormatError either way, even if both parts pass on their own.
            object ValueDt;
            if (!m_Rec._TryParse_Date(m_Str_Date, false, out ValueDt))
              m_Rec.Add_Error(new MyImpErr_KWD(ImpErrKwd.Err_Fld, m_Fid_Date.KwdFid));
            object ValueTm;
            if (!m_Rec._TryParse_Time(m_Str_Time, false, out ValueTm))
              m_Rec.Add_Error(new MyImpErr_KWD(ImpErrKwd.Err_Fld, m_Fid_Time.KwdFid));
            m_Status = ImpFldStatus.FormatError;
          }
        }
      }
      return m_Status;
    }


  }
}
