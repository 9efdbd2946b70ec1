/*
 * Exception type carrying only a message, plus a handler for unhandled exceptions that shows the
 * exception's message and stack trace, or the thrown object's string form when it is not an
 * Exception, in an error message box titled with the product name.
 */
using System;
using System.Windows.Forms;

namespace KeyMagic.Sources
{
    public class MyException : Exception
    {
        public MyException(string Message) : base(Message)
        {
        }

        public static void OnCLRException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = e.ExceptionObject as Exception;
            MessageBox.Show(ex != null ? ex.Message + Environment.NewLine + Environment.NewLine + ex.StackTrace : Convert.ToString(e.ExceptionObject),
                            Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
