/*
 * Holds print enums that say where a document object sits and how a draw call should behave.
 */
namespace KeyMagic.Print
{
	using System.Drawing.Printing;
	using System.Windows.Forms;

	/// <summary>
	/// Values run from 1 to 9 without gaps, and Header_Matrix (4) sits between EndText and the
	/// header and footer block.
	/// </summary>
	public enum DocuObjPos
	{
		Unknown = 0x00000000,
		Matrix                     = 0x00000001,
		Table                      = 0x00000002,
		EndText                    = 0x00000003,
		Header_Matrix              = 0x00000004,

		Header_First               = 0x00000005,
		Header_Other               = 0x00000006,
		Footer_First               = 0x00000007,
		Footer_Other               = 0x00000008,
		Struct                     = 0x00000009
	}
	/// <summary>
	/// Only the values 0 to 3 exist. DrawOnPage and Draw are aliases of DrawOnPaperOrPreview (2),
	/// and CalcMetrics is an alias of CalculateOnly (1), so a test for Mode == Draw also matches
	/// DrawOnPage.
	/// </summary>
	public enum DocuObjDrawMode
	{
		Unknown = 0x00000000,

		CalculateOnly = 0x00000001,

		DrawOnPaperOrPreview = 0x00000002,

		DrawOnLayout = 0x00000003,

		DrawOnPage = DrawOnPaperOrPreview,
		Draw = DrawOnPaperOrPreview,
		CalcMetrics = CalculateOnly
	}
}
