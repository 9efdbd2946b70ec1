/*
 * Modes for a control helper: SetErrorState is 1, and Unknown is the zero default.
 */
namespace KeyMagic.Sources
{
	using System.Windows.Forms;

	public enum CtrlHelperMode
	{
		Unknown = 0x00000000,
		SetErrorState = 0x00000001,
	}
}
