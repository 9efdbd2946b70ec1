/*
 * Declares a single internal call, Ensure_Initialization, that implementing print controls
 * provide.
 */
namespace KeyMagic.Print
{
	using System.Drawing.Design;
	using System.Windows.Forms;

	internal interface IMyPrint_Ctrl
	{
		void Ensure_Initialization();
	}
}
