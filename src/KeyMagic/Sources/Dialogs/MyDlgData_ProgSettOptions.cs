/*
 * Defines a disposable type whose constructor and Dispose do no work.
 */
namespace KeyMagic.Sources.Dialogs
{
    public class MyDlgData_ProgSettOptions : System.IDisposable
    {
        public MyDlgData_ProgSettOptions()
        {
        }

        public void Dispose()
        {
        }
    }
}
