/*
 * Parses and checks the header record of an import file, all inside the constructor. It works out
 * the format version, checks the file numbering for the older version, cleans the creator text,
 * looks up the import/export type allowed for this version, and fills display strings for date,
 * type, delimiter, charset and article data. Each problem is added as an error on the record, and
 * m_BaseError captures at the end whether any was raised. Later steps read m_Vers and m_Type,
 * which stay None and null when their checks fail.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CommonClasses;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
  /***
   * Info: for design guidelines and terminology see MyKwdRecImp.cs 
   */
  public class MyKwdRecImp_Header : MyKwdRecImp
  {
    /// <summary>
    /// Only the two supported versions are ever stored; any other number leaves None and adds an
    /// error.
    /// </summary>
    public ImpExpVers m_Vers;
    public MyImpExpTypeItem m_Type;
    public string m_Creator;
    public string m_DateDisp;
    public string m_ImpTypeDisp;
    public string m_DelimiterDisp;
    public string m_CharSetDisp;
    public string m_ArticleDataDisp;
    public bool m_BaseError;    // we need this flag, because the disp-values are assigned in any case

    public MyKwdRecImp_Header(MyKwdModImp Mod, MyList<string> List_Fld)
      : base(Mod, List_Fld)
    {
      m_Vers = ImpExpVers.None;
      m_Type = null;
      m_Creator = String.Empty;
      m_DateDisp = String.Empty;
      m_ImpTypeDisp = String.Empty;
      m_DelimiterDisp = String.Empty;
      m_CharSetDisp = string.Empty;
      m_ArticleDataDisp = string.Empty;
      ImpExpFlag Flag;
      int IntValue;
      DateTime DateTimeValue;
      KwdDelimiter DelimiterValue;


      // --- version
      if (Int32.TryParse(AccessFld(KwdFid.H_VERSION), out IntValue))
      {
        ImpExpVers VersValue;
        if (MyTools.TryConvert2Enum<ImpExpVers>(IntValue, out VersValue))
        {
          if (VersValue == ImpExpVers.Kwd_13 || VersValue == ImpExpVers.Kwd_20)
            m_Vers = VersValue;
          else
            Add_Error(new MyImpErr_KWD(ImpErrKwd.Err_Header_Vers_NotSupported, KwdFid.H_VERSION));
        }
        else
          Add_Error(new MyImpErr_KWD(ImpErrKwd.Err_Header_Vers_NotSupported, KwdFid.H_VERSION));
      }
      else
        Add_Error(new MyImpErr_KWD(ImpErrKwd.Err_Header_Vers, KwdFid.H_VERSION));

      // For the older version the file must be number 1 of a set of 1; a value that is not a
      // number is skipped without an error.
      if (m_Vers == ImpExpVers.Kwd_13)
      {
        if (Int32.TryParse(AccessFld(KwdFid.H_FILE_NUMBER), out IntValue))
        {
          if (IntValue != 1)
            Add_Error(new MyImpErr_KWD(ImpErrKwd.Err_Header_FileNumber, KwdFid.H_FILE_NUMBER));
        }
        if (Int32.TryParse(AccessFld(KwdFid.H_FILE_COUNT), out IntValue))
        {
          if (IntValue != 1)
            Add_Error(new MyImpErr_KWD(ImpErrKwd.Err_Header_FileCount, KwdFid.H_FILE_COUNT));
        }
      }

      // -- special case: Creator with crc
      string Crc = "[CRC]";
      m_Creator = AccessFld(KwdFid.H_CREATOR);
      // A trailing crc marker is cut off and the rest trimmed, so the creator text is compared and
      // shown without it.
      if (m_Creator.EndsWith(Crc))
        m_Creator = m_Creator.Truncate(m_Creator.Length - Crc.Length).Trim();

      // -- special case: CUPS
      bool IsFromCups = m_Creator.Contains("CUPII compatible: CupS V3.4.5");

      // -- constrain options 
      Flag = ImpExpFlag.NoReadOnly | ImpExpFlag.NoWaste;
      // Adding the version flag narrows the type lookup below to types that pass the filter for
      // this version as well as the read-only and waste options; with no version, no version flag
      // is added.
      switch (m_Vers)
      {
        case ImpExpVers.Kwd_13: Flag |= ImpExpFlag.V_13; break;
        case ImpExpVers.Kwd_20: Flag |= ImpExpFlag.V_20; break;
      }


      // -- info: date, import/export type, delimiter, charset
      m_DateDisp = AccessFld(KwdFid.H_DATE);
      // A bad date only adds a hint, not an error, and m_DateDisp keeps the raw text.
      if (DateTime.TryParseExact(m_DateDisp, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTimeValue))
        m_DateDisp = DateTimeValue.ToLongDateString();
      else
        Add_Error(new MyImpErr_KWD(ImpErrKwd.Hint, KwdFid.H_DATE));

      m_ImpTypeDisp = AccessFld(KwdFid.H_IMPEXP_TYPE);
      if (Int32.TryParse(m_ImpTypeDisp, out IntValue))
      {
        // Takes the first type whose keyword text equals the raw field text and that passes the
        // flag filter; a non-numeric field never reaches this lookup.
        m_Type = m_Mod.m_Imp.m_DlgData.m_ImpExpType.PopulateList(x => x.IsFlagSet(Flag) && x.m_KwdStr == m_ImpTypeDisp).FirstOrDefault();
        if (m_Type == null)
          Add_Error(new MyImpErr_KWD(ImpErrKwd.Err_Header_Mode_NotSupported, KwdFid.H_IMPEXP_TYPE));
        else
        {
          // List types are shown as their text plus the table's plural name. For a lock download
          // type whose creator contains the specific marker checked above, SetProtected is removed
          // from the found type item.
          if (m_Type.IsFlagSet(ImpExpFlag.List))
            m_ImpTypeDisp = MyCult.GetStr_Format("{0} - {1}", m_Type.m_Text, m_Type.m_Tbl.p_TextPlural);
          else
            m_ImpTypeDisp = m_Type.m_Text;

          // speciality
          if (IsFromCups && m_Type.m_Type == ImpExpType.KWD_Lock_Download)
            m_Type.RemFlag(ImpExpFlag.SetProtected);
        }
      }
      else
        Add_Error(new MyImpErr_KWD(ImpErrKwd.Err_Header_Mode, KwdFid.H_IMPEXP_TYPE));

      // The delimiter comes from the importer's settings, not from a header field; an unknown
      // value is shown by its raw name and raises an error with no field id.
      if (MyTools.TryConvert2Enum<KwdDelimiter>((Int32)m_Mod.m_Imp.m_Delimiter, out DelimiterValue) && DelimiterValue != KwdDelimiter.Unknown)
        m_DelimiterDisp = MyFldValues.GetDispText(DelimiterValue);
      else
      {
        Add_Error(new MyImpErr_KWD(ImpErrKwd.Err_Header_Delimiter));
        m_DelimiterDisp = m_Mod.m_Imp.m_Delimiter.ToString();
      }

      // -- CharSet
      m_CharSetDisp = AccessFld(KwdFid.H_CHAR_SET);
      // Only "2" is accepted without a message; "1" still gets a display text but is reported as
      // not supported, and any other value is an error.
      switch (m_CharSetDisp)
      {
        case "2": m_CharSetDisp = "ASCII Windows"; break;
        case "1": m_CharSetDisp = "ASCII DOS"; Add_Error(new MyImpErr_KWD(ImpErrKwd.Err_Header_CharSet_NotSupported, KwdFid.H_CHAR_SET)); break;
        default: Add_Error(new MyImpErr_KWD(ImpErrKwd.Err_Header_CharSet, KwdFid.H_CHAR_SET)); break;
      }


      // Older version files carry no article data, so the display is cleared. For newer ones a
      // two-part value that parses with the module's date and time formats is shown as a DateTime
      // string; otherwise the raw text stays.
      m_ArticleDataDisp = AccessFld(KwdFid.H_ARTICLE_DATA);
      if (m_Vers == ImpExpVers.Kwd_13)
      {
        m_ArticleDataDisp = String.Empty;
      }
      else
      {
        string[] Fld = m_ArticleDataDisp.Split(MyKwd.m_Delimiter_ArticleData);
        if (Fld.Length==2)
        {
          if( DateTime.TryParseExact( string.Format("{0} {1}", Fld[0],Fld[1]), string.Format("{0} {1}", MyKwd.m_Date_Format,MyKwd.m_Time_Format),
                                      CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTimeValue) )
            m_ArticleDataDisp = DateTimeValue.ToString();
        }
      }


      // Taken last, so every error added above counts, including those that only concern display
      // values.
      m_BaseError = HasErr();
    }
  }
}
