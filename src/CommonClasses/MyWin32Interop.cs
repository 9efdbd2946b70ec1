/*
 * Shows the printer dialog for Sett, owned by the control behind WndHandle, and maps OK to 1 and
 * any other result to 0.
 */
using System;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace CommonClasses
{
    public static class MyWin32Interop
    {
        public static int ShowDialogPrinterSettings(PrinterSettings Sett, IntPtr WndHandle)
        {
            using (var dlg = new PrintDialog { PrinterSettings = Sett, UseEXDialog = true })
            {
                return dlg.ShowDialog(Control.FromHandle(WndHandle)) == DialogResult.OK ? 1 : 0;
            }
        }
    }
}
