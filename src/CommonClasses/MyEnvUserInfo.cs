/*
 * Fixed table mapping each environment user to a file suffix; instances are created only in the
 * static list, so Get returns shared entries.
 */
using System.Linq;

namespace CommonClasses
{
    public class MyEnvUserInfo
    {
        public EnvUser m_User;
        public string p_Suffix { get; }

        private static MyList<MyEnvUserInfo> m_List = new MyList<MyEnvUserInfo>(
            new MyEnvUserInfo(EnvUser.Customers, string.Empty),
            new MyEnvUserInfo(EnvUser.Beat, "beat"),
            new MyEnvUserInfo(EnvUser.Helen, "helen"));

        private MyEnvUserInfo(EnvUser User, string Suffix)
        {
            m_User = User;
            p_Suffix = Suffix;
        }

        public static MyEnvUserInfo Get(EnvUser User)
        {
            // First throws InvalidOperationException if User has no entry in the list.
            return m_List.First(x => x.m_User == User);
        }

        public static MyList<string> GetPossibleUserDotSuffix()
        {
            // The Customers entry has an empty suffix and is left out, giving one ".suffix" string
            // for each other entry.
            return new MyList<string>(m_List.Where(x => x.p_Suffix.Length > 0).Select(x => "." + x.p_Suffix));
        }
    }
}
