/*
 * Holds no state; its constructor and Dispose do nothing.
 */
namespace KeyMagic.Sources.Dialogs
{
    public class MyDlgData_ProgSettCommon : System.IDisposable
    {
        public MyDlgData_ProgSettCommon()
        {
        }

        public void Dispose()
        {
        }
    }
}
