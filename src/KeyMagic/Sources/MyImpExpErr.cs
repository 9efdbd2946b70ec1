/*
 * Joins the formatted texts of import or export error items into one string, in one of three
 * layouts. Format_Error and Format_Hint first filter the items by IsError and then call Format.
 */
using System.Collections.Generic;
using System.Linq;

namespace KeyMagic.Sources
{
	public static class MyImpExpErr
	{
		public static string Format(ImpExpErrStrFormat StrFormat, IEnumerable<IMyImpExpErrItem> Items)
		{
			if (Items == null)
				return string.Empty;

			// Null or empty texts are dropped and repeated texts appear only once, kept in their
			// first-seen order.
			string[] Texts = Items.Select(x => x.Format()).Where(x => string.IsNullOrEmpty(x) == false).Distinct().ToArray();
			switch (StrFormat)
			{
				case ImpExpErrStrFormat.Slash:
					return string.Join(" / ", Texts);
				case ImpExpErrStrFormat.DashAndReturn:
					// Each text goes on its own line with a "- " in front; lines are separated by
					// CR LF.
					return string.Join("\r\n", Texts.Select(x => "- " + x));
				default:
					return string.Join(" ", Texts);
			}
		}
		public static string Format_Error(ImpExpErrStrFormat StrFormat, IEnumerable<IMyImpExpErrItem> Items)
		{
			return Format(StrFormat, Items == null ? null : Items.Where(x => x.IsError()));
		}
		public static string Format_Hint(ImpExpErrStrFormat StrFormat, IEnumerable<IMyImpExpErrItem> Items)
		{
			return Format(StrFormat, Items == null ? null : Items.Where(x => x.IsError() == false));
		}
	}
}
