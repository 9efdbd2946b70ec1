/*
 * Holds two print enums: PrintMode, whose many names fold onto three values, and MouseHitPos,
 * which names where a pointer lies relative to an item, its selection or the margins.
 */
namespace KeyMagic.Print
{
	using System.Drawing.Printing;
	using System.Windows.Forms;

	/// <summary>
	/// Only the values 1, 2 and 3 are used. Every name other than Unknown and Print is an alias of
	/// Project_Settings (1) or Program_Settings (2), so Test and Default compare equal, and a
	/// switch can list only one name for each value.
	/// </summary>
	public enum PrintMode
	{
		Unknown = 0x00000000,

		Project_Settings = 0x00000001,
		Program_Settings = 0x00000002,
		Default          = Project_Settings,
		AdminTemplate    = Program_Settings,
		Print            = 0x00000003,
		Test             = Project_Settings,
		Test_New         = Project_Settings,
		Test_Changed     = Program_Settings,
		Setting_Frame    = Project_Settings,
		Setting_Layout   = Program_Settings,
		PrepareKeys      = Project_Settings,
		ReportDoc        = Program_Settings
	}
	/// <summary>
	/// Implicit values run from 0 to 15. The OnItemSel_ names cover the eight edge and corner
	/// positions around a selection, and the OnMargin_ names cover five margin positions.
	/// </summary>
	public enum MouseHitPos
	{
		NoWhere = 0x00000000,
		OnItem,
		OnItemSel,
		OnItemSel_TopLeft,
		OnItemSel_TopMiddle,
		OnItemSel_TopRight,
		OnItemSel_MiddleLeft,
		OnItemSel_MiddleRight,
		OnItemSel_BottomLeft,
		OnItemSel_BottomMiddle,
		OnItemSel_BottomRight,
		OnMargin_Right,
		OnMargin_Bottom,
		OnMargin_BottomRight,
		OnMargin_Left,
		OnMargin_BottomLeft
	}
}
