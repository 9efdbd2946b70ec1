/*
 * Bit flags that say which parts of document data get set up; they combine with |, so TotalPages |
 * IsPreview is 1 | 2 = 3.
 */
namespace KeyMagic.Print
{
	using System.Drawing.Printing;
	using System.Windows.Forms;

	public enum DocDataInitFlag
	{
		None = 0x00000000,

		TotalPages = 0x00000001,
		IsPreview = 0x00000002,
		MxLinePerRow = 0x00000004,
		MxNextPageRecs = 0x00000008,
		/// <summary>
		/// Despite its long name, this member is a single bit, 0x10, and not a combination of the
		/// flags above.
		/// </summary>
		Init_MxAnchor_PrintLastpageRight_PrintFarthestDownToBottom = 0x00000010
	}
}
