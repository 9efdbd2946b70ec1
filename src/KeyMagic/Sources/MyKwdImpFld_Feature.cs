/*
 * Holds and checks the feature-spec field of one imported record. For version 13 there is no such
 * field, so the field is valid right away. Other versions read the raw text when the module's
 * field dictionary lists the field, and start as FormatError until Analyse runs. Analyse gives
 * BaseError when the field is absent. Otherwise it parses the text against the system type of the
 * record's structure and sets Valid1 only when parsing succeeds.
 */
using CommonClasses;
using KeyMagic.Sources.Article;
using KeyMagic.Sources.DataBase;
using System;

namespace KeyMagic.Sources
{
  /// <summary>
  /// Feature
  /// </summary>
  public class MyKwdImpFld_Feature
  {
    public MyKwdInfoFid m_Fid;
    public string m_Str;

    public ImpFldStatus m_Status;
    public MyFeatureInfo m_FeatureInfo;
    public MyKwdModImp m_Mod;

    public MyKwdRecImp_LockSys m_Rec;

    public bool m_Has_Feature;
    public MyKwdImpFld_Feature(MyKwdRecImp_LockSys Rec)
    {
      m_Rec = Rec;
      m_Mod = Rec.m_Mod;
      if (Rec.Vers == ImpExpVers.Kwd_13)
      {
        m_Has_Feature = false;
        m_Str = string.Empty;
        m_Fid = null;
        m_Status = ImpFldStatus.Valid1;
      }
      else
      {
        m_Has_Feature = true;
        if (m_Mod.m_Dict_Fld[m_Mod.Vers].TryGetValue(KwdFid.L_FeatureSpecFunc, out m_Fid))
        { m_Str = Rec.AccessFld(m_Fid); }
        else { m_Str = string.Empty; m_Fid = null; }
        // Starting as FormatError keeps Valid false until Analyse has parsed the text.
        m_Status = ImpFldStatus.FormatError;
      }
    }

    public bool BaseErr
    {
      // True only when the version expects the field but the file's field list lacks it.
      get { return ((m_Has_Feature) && (m_Fid == null)); }
    }
    public bool Valid { get { return m_Status == ImpFldStatus.Valid1; } }

    public ImpFldStatus Analyse()
    {
      if (m_Has_Feature)
      {
        if (BaseErr)
        { m_Status = ImpFldStatus.BaseError; }
        else
        {
          bool bl;
          // When the record's structure has a base error, an empty system type and empty text are
          // parsed instead of the raw value. The result is still stored in m_FeatureInfo.
          if (m_Rec.m_Stu.BaseErr)
          {
            m_FeatureInfo = MyFeatureInfo.New_ByStr_KWD(
              SystemType.Empty,
              string.Empty,
              out bl);
          }
          else
          {
            m_FeatureInfo = MyFeatureInfo.New_ByStr_KWD(
              m_Rec.m_Stu.m_Stu.Type_Sys,
              m_Str,
              out bl);
          }
          // The out flag from parsing alone decides between Valid1 and FormatError.
          if (bl)
          { m_Status = ImpFldStatus.Valid1; }
          else { m_Status = ImpFldStatus.FormatError; }
        }
      }
      else { m_Status = ImpFldStatus.Valid1; }
      return m_Status;
    }
  }
}
