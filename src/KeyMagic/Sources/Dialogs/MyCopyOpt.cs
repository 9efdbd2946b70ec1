/*
 * Pairs a copy option with a checked flag. GetText returns the localized caption. Crosses uses the
 * lock-system matrix string, and any option not listed falls back to its enum name.
 */
using CommonClasses;

namespace KeyMagic.Sources.Dialogs {
	public class MyCopyOpt {
		public CopyOpt p_Opt { get; private set; }
		public bool p_Checked { get; set; }

		public MyCopyOpt(CopyOpt Opt, bool Checked) {
			p_Opt = Opt;
			p_Checked = Checked;
		}

		public string GetText() {
			switch (p_Opt) {
			case CopyOpt.Picture: return MyCult.GetStr(StrID.Picture);
			case CopyOpt.Note: return MyCult.GetStr(StrID.Note);
			case CopyOpt.Article: return MyCult.GetStr(StrID.Article);
			case CopyOpt.Order: return MyCult.GetStr(StrID.Order);
			case CopyOpt.Suiting: return MyCult.GetStr(StrID.Suiting);
			case CopyOpt.Crosses: return MyCult.GetStr(StrID.KWD_LockSys_Matrix);
			case CopyOpt.Build: return MyCult.GetStr(StrID.Build);
			default: return p_Opt.ToString();
			}
		}
	}
}
