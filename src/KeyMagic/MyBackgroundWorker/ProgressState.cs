/*
 * Three ordered values name the phases of a progress update: Start is 0, Step is 1 and End is 2.
 */
namespace KeyMagic.MyBackgroundWorker
{
	using System.Drawing.Printing;
	using System.Windows.Forms;

	public enum ProgressState
	{
		Start = 0x00000000,
		Step = 0x00000001,
		End = 0x00000002
	}
}
