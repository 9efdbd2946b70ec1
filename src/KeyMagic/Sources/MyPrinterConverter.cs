/*
 * A string converter that offers the names of the installed printers as standard values, for
 * example for a drop-down list in a property grid. The printer list is read again on every
 * GetStandardValues call.
 */
using System.ComponentModel;
using System.Drawing.Printing;
using System.Linq;

namespace KeyMagic.Sources
{
    public class MyPrinterConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(PrinterSettings.InstalledPrinters.Cast<string>().ToArray());
        }
    }
}
