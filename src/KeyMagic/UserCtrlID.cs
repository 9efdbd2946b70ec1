namespace KeyMagic
{
	using System.Windows.Forms;

	/// <summary>
	/// Numbered column by column: value = (col - 1) * 2 + row. Example: Row2_Col2 = 2 + 2 = 4.
	/// </summary>
	public enum UserCtrlID
	{
		Unknown = 0,
		Row1_Col1 = 0x00000001,
		Row2_Col1 = 0x00000002,

		Row1_Col2 = 0x00000003,
		Row2_Col2 = 0x00000004,

		Row1_Col3 = 0x00000005
	}
}
