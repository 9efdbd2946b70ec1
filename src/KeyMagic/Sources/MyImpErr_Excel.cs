/*
 * Wraps one Excel import error or hint code, with an optional field and a count, and turns it into
 * a localized message through MyCult.GetStr. IsError tests the code's Err bits so that lists of
 * items can be split into errors and hints. Format picks a text for each code and puts the field's
 * text in front of it when a field was given.
 */
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
	public class MyImpErr_Excel : IMyImpExpErrItem
	{
		public ImpErrExcel m_Err;
		public MyFldMain m_Fld;
		public int m_Cnt;

		public MyImpErr_Excel(ImpErrExcel Err, MyFldMain Fld)
		{
			m_Err = Err;
			m_Fld = Fld;
		}
		public MyImpErr_Excel(ImpErrExcel Err) : this(Err, (MyFldMain)null) { }
		public MyImpErr_Excel(ImpErrExcel Err, int Cnt) : this(Err, (MyFldMain)null)
		{
			m_Cnt = Cnt;
		}

		public bool IsError()
		{
			// A code counts as an error only when every bit of ImpErrExcel.Err is set in it; any
			// other code is treated as a hint.
			return (m_Err & ImpErrExcel.Err) == ImpErrExcel.Err;
		}
		public string Format()
		{
			string Text;
			switch (m_Err)
			{
				case ImpErrExcel.Err_NotInstalled:			Text = MyCult.GetStr(StrID.ExcelNotInstalled); break;
				case ImpErrExcel.Err_FileEmpty:				Text = MyCult.GetStr(StrID.Err_FileEmpty); break;
				case ImpErrExcel.Err_FileType:				Text = MyCult.GetStr(StrID.Err_FileType_NotSupported); break;
				// m_Cnt is set only by the count constructor; with the other constructors the
				// parentheses show 0.
				case ImpErrExcel.Err_LimitReached:			Text = string.Format("{0} ({1})", MyCult.GetStr(StrID.RecLimit), m_Cnt); break;
				case ImpErrExcel.Hint_Src_Fld:				Text = MyCult.GetStr(StrID.Err_Value); break;
				case ImpErrExcel.Hint_Src_Fld_Unique:		Text = MyCult.GetStr(StrID.Err_IdFld_Missing); break;
				case ImpErrExcel.Hint_Src_Fld_Duplicate:
				case ImpErrExcel.Hint_Dest_Fld_Duplicate:	Text = MyCult.GetStr(StrID.Err_IdFld_Multiple); break;
				case ImpErrExcel.Hint_Dest_SuitingType:		Text = MyCult.GetStr(StrID.Suiting_Type); break;
				case ImpErrExcel.Hint_Dest_LockSys:			Text = MyCult.GetStr(StrID.Err_LockSys); break;
				// Codes without their own text fall back to the generic Error or Hint text, chosen
				// by IsError.
				default:									Text = MyCult.GetStr(IsError() ? StrID.Error : StrID.Hint); break;
			}
			if (m_Fld != null)
				return string.Format("{0}: {1}", m_Fld.p_Text, Text);
			return Text;
		}
	}
}
