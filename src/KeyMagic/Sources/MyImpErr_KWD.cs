/*
 * Wraps one KWD import error or hint code, with an optional field id and a count, and formats it
 * as localized text in the same way as the Excel variant. The field is stored as the integer value
 * of a KwdFid, and KwdFid.Unknown marks "no field". Many header codes share one message, so
 * different causes can produce identical texts. The caller's Distinct step later merges these.
 */
namespace KeyMagic.Sources
{
	public class MyImpErr_KWD : IMyImpExpErrItem
	{
		public ImpErrKwd m_Err;
		/// <summary>
		/// Holds the integer value of a KwdFid; the two constructors without a field store
		/// KwdFid.Unknown.
		/// </summary>
		public int m_Fld;
		public int m_Cnt;

		public MyImpErr_KWD(ImpErrKwd Err, KwdFid Fld)
		{
			m_Err = Err;
			m_Fld = (int)Fld;
		}
		public MyImpErr_KWD(ImpErrKwd Err) : this(Err, KwdFid.Unknown) { }
		public MyImpErr_KWD(ImpErrKwd Err, int Cnt) : this(Err, KwdFid.Unknown)
		{
			m_Cnt = Cnt;
		}

		public bool IsError()
		{
			// A code is an error only when all ImpErrKwd.Err bits are set; this split drives
			// Format_Error and Format_Hint.
			return (m_Err & ImpErrKwd.Err) == ImpErrKwd.Err;
		}
		public string Format()
		{
			string Text;
			switch (m_Err)
			{
				case ImpErrKwd.Err_Header:
				case ImpErrKwd.Err_Header_Delimiter:
				case ImpErrKwd.Err_Header_FileNumber:
				case ImpErrKwd.Err_Header_FileCount:		Text = MyCult.GetStr(StrID.Err_Hdr); break;
				case ImpErrKwd.Err_Header_Vers:				Text = MyCult.GetStr(StrID.Err_FileVers_Wrong); break;
				case ImpErrKwd.Err_Header_Vers_NotSupported:Text = MyCult.GetStr(StrID.Err_FileVers_NotSupported); break;
				case ImpErrKwd.Err_Header_Mode:
				case ImpErrKwd.Err_Header_Mode_NotSupported:Text = MyCult.GetStr(StrID.ImportType); break;
				case ImpErrKwd.Err_Header_CharSet:
				case ImpErrKwd.Err_Header_CharSet_NotSupported:Text = MyCult.GetStr(StrID.CharSet); break;
				case ImpErrKwd.Err_Header_IdFld:
				case ImpErrKwd.Err_IdFld:					Text = MyCult.GetStr(StrID.Err_IdFld); break;
				case ImpErrKwd.Err_Header_IdFld_NotSupported:Text = MyCult.GetStr(StrID.Err_IdFld); break;
				case ImpErrKwd.Err_Header_IdFld_Missing:
				case ImpErrKwd.Hint_Header_IdFld_Missing:	Text = MyCult.GetStr(StrID.Err_IdFld_Missing); break;
				case ImpErrKwd.Err_IdFld_Dupplicate:		Text = MyCult.GetStr(StrID.Err_IdFld_Multiple); break;
				// The record-limit text gets the count in parentheses; without the count
				// constructor this is 0.
				case ImpErrKwd.Err_LimitReached:			Text = string.Format("{0} ({1})", MyCult.GetStr(StrID.RecLimit), m_Cnt); break;
				case ImpErrKwd.Err_Fld:
				case ImpErrKwd.Hint_Fld:					Text = MyCult.GetStr(StrID.Err_Value); break;
				case ImpErrKwd.Err_Master_Order_Missing:
				case ImpErrKwd.Err_Master_LockSys_Missing:	Text = MyCult.GetStr(StrID.Err_LockSys); break;
				case ImpErrKwd.Hint_Ignored:
				case ImpErrKwd.Hint_IgnoreQuantityZero:		Text = MyCult.GetStr(StrID.Ignored); break;
				case ImpErrKwd.Hint_Unknown:				Text = MyCult.GetStr(StrID.Unknown); break;
				case ImpErrKwd.Hint:						Text = MyCult.GetStr(StrID.Hint); break;
				// Any code not listed gets the generic Error or Hint text, depending on IsError.
				default:									Text = MyCult.GetStr(IsError() ? StrID.Error : StrID.Hint); break;
			}
			// The prefix is the numeric field id, not a field name: a field with value 7 gives "7:
			// <text>".
			if (m_Fld != (int)KwdFid.Unknown)
				return string.Format("{0}: {1}", m_Fld, Text);
			return Text;
		}
	}
}
