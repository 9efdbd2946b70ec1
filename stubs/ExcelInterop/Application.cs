// Stands in for Excel's interop (Microsoft.Office.Interop.Excel): the application object, without Office.
namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        public Workbooks Workbooks { get; }

        public bool DisplayAlerts { get; set; } = true;

        public Application()
        {
            Workbooks = new Workbooks(this);
        }

        /// <summary>
        /// This stub only forgets the open workbooks; Excel's Quit ends the application.
        /// </summary>
        public void Quit()
        {
            Workbooks.Clear();
        }
    }
}
