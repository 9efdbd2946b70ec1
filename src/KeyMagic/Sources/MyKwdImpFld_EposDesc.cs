/*
 * Validates one description text field of an import record by length alone. After the base check
 * for the field's presence in the current version, the untrimmed value must be 1 to 128
 * characters; otherwise an error is added to the record and the status is FormatError.
 */
using CommonClasses;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources;

namespace KeyMagic.Sources
{
  public class MyKwdImpFld_EposDesc
  {
    public MyKwdInfoFid m_Fid;
    public string m_Str;
    public ImpFldStatus m_Status;
    public MyKwdModImp m_Mod;
    public MyKwdRecImp m_Rec;

    public MyKwdImpFld_EposDesc(MyKwdRecImp Rec, KwdFid KwdFid)
    {
      m_Rec = Rec;
      m_Mod = Rec.m_Mod;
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
      // Whitespace counts toward the length, so a value of two spaces passes while an empty string
      // fails with an error.
      if (BaseErr)
        m_Status = ImpFldStatus.BaseError;
      else if (m_Str.Length<1 || m_Str.Length>128)
      {
        m_Status = ImpFldStatus.FormatError;
        m_Rec.Add_Error(new MyImpErr_KWD(ImpErrKwd.Err_Fld, m_Fid.KwdFid));
      }
      else
        m_Status = ImpFldStatus.Valid1;
      return m_Status;
    }
  }
}
