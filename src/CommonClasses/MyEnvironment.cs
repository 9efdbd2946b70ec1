/*
 * Process-wide settings: the main form and thread, a config flag, and the current environment
 * user. The internal-workstation and debug-message flags are derived from that user.
 */
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace CommonClasses
{
    public static class MyEnvironment
    {
        public static Form MainForm { get; set; }
        public static Thread MainThread { get; set; }
        public static bool p_HasConfig { get; set; }

        public static MyEnvUserInfo p_Current { get; } = MyEnvUserInfo.Get(EnvUser.Customers);

        /// <summary>
        /// Any user other than Customers counts as internal.
        /// </summary>
        public static bool p_IsWorkstation_Intern => p_Current.m_User != EnvUser.Customers;
        public static bool p_IsDebuggerAttached => Debugger.IsAttached;
        public static bool p_ShowDebugMsgBox => p_IsDebuggerAttached || p_IsWorkstation_Intern;

        public static string p_Desc => p_IsWorkstation_Intern ? p_Current.m_User.ToString() : string.Empty;

        public static void ShowDebugMsgBox(string Msg = null)
        {
            if (p_ShowDebugMsgBox)
            {
                // StackTrace(1, true) skips this method's own frame so the trace starts at the
                // caller, with file and line info where symbols exist.
                MessageBox.Show((Msg ?? "Debug") + "\n\n" + new StackTrace(1, true), "Debug");
            }
        }
    }
}
