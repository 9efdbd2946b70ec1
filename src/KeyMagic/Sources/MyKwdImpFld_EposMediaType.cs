/*
 * Turns a pair of import fields, a media type and a description, into one EposMediaType value. The
 * constructor reads both raw strings. Analyse passes them together to
 * MyKwdExp.ConvertStr2EposMediaType and treats an NA result as a format error. It reports the
 * error against both fields, because the conversion does not say which one caused it.
 */
using CommonClasses;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources;

namespace KeyMagic.Sources
{
  public class MyKwdImpFld_EposMediaType
  {
    public MyKwdInfoFid m_FidMediaType;
    public MyKwdInfoFid m_FidDesc;
    public string m_StrMediaType;
    public string m_StrDesc;
    public ImpFldStatus m_Status;
    public MyKwdModImp m_Mod;
    public MyKwdRecImp m_Rec;

    /// <summary>
    /// Holds the enum's default until Analyse runs; afterwards it is the converted type, NA when
    /// the pair was rejected.
    /// </summary>
    public EposMediaType m_Type;

    // ---------------------------------------------------------------------------------------------------------------------------------- construction
    public MyKwdImpFld_EposMediaType(MyKwdRecImp Rec, KwdFid kwdFidMediaType, KwdFid kwdFidDesc)
    {
      m_Rec = Rec;
      m_Mod = Rec.m_Mod;

      if (m_Mod.m_Dict_Fld[m_Mod.Vers].TryGetValue(kwdFidMediaType, out m_FidMediaType))
        m_StrMediaType = Rec.AccessFld(m_FidMediaType);
      else
      {
        m_StrMediaType = string.Empty;
        m_FidMediaType = null;
      }

      if (m_Mod.m_Dict_Fld[m_Mod.Vers].TryGetValue(kwdFidDesc, out m_FidDesc))
        m_StrDesc = Rec.AccessFld(m_FidDesc);
      else
      {
        m_StrDesc = string.Empty;
        m_FidDesc = null;
      }

      // init state
      m_Status = ImpFldStatus.FormatError;
    }

    // ---------------------------------------------------------------------------------------------------------------------------------- public functionality
    public bool BaseErr { get { return m_FidMediaType == null || m_FidDesc == null; } }
    public bool Valid { get { return m_Status == ImpFldStatus.Valid1; } }

    // ---------------------------------------------------------------------------------------------------------------------------------- analyse
    public ImpFldStatus Analyse()
    {
      // If either field is missing from the version dictionary the status is BaseError and no
      // conversion or message happens.
      if (BaseErr)
        m_Status = ImpFldStatus.BaseError;
      else
      {
        m_Type = MyKwdExp.ConvertStr2EposMediaType(m_StrMediaType, m_StrDesc);
        if (m_Type == EposMediaType.NA)
        {
          m_Status = ImpFldStatus.FormatError;
          // Both fields are flagged, since the converter takes them together and only returns NA
          // on failure.
          m_Rec.Add_Error(new MyImpErr_KWD(ImpErrKwd.Err_Fld, m_FidMediaType.KwdFid));
          m_Rec.Add_Error(new MyImpErr_KWD(ImpErrKwd.Err_Fld, m_FidDesc.KwdFid));
        }
        else
          m_Status = ImpFldStatus.Valid1;
      }
      return m_Status;
    }



  }
}
