using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CommonClasses;
using KeyMagic.Sources;

namespace KeyMagic.Tests
{
    // the licence step of a first start, as the program runs it (MyStartupItem_License with the server stand-in, whose licence
    // list never holds this installation): a fresh installation's auto licence file, so its grace period is in force
    internal static class TestLicense
    {
        private static readonly int s_Port = (int)typeof(StartupTests).GetField("s_Port", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        private static readonly string[] s_PathDicts = { "dict", "dictKeyMag", "dictKeyNav" };

        private static Dictionary<PathItemID, string> _PathDict(string Name) => (Dictionary<PathItemID, string>)typeof(MyPath).GetField(Name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        public static void Start_FirstInstallation()
        {
            string folder = Path.Combine(Path.GetTempPath(), "km_lic_" + Path.GetRandomFileName());
            // LoadConfig overwrites MyPath's path tables, so the entries are saved first and
            // written back after the licence step.
            var before = s_PathDicts.Select(x => _PathDict(x).ToArray()).ToList();
            bool hasConfig = MyEnvironment.p_HasConfig;
            File.WriteAllLines(MyPath.PathAndFile_Config, new[] { "COMMONAPPDATA=" + folder, "HOSTHTTPS=http://127.0.0.1:" + s_Port });
            MyPath.LoadConfig();
            // Deleted at once, as the folder beside the test host is shared with other runs.
            File.Delete(MyPath.PathAndFile_Config);
            new MyStartupItem_License().Worker_Other();
            for (int i = 0; i < s_PathDicts.Length; i++)
                foreach (var kv in before[i]) _PathDict(s_PathDicts[i])[kv.Key] = kv.Value;
            MyEnvironment.p_HasConfig = hasConfig;
            // The licence step's files live only in this temporary folder.
            Directory.Delete(folder, true);
        }
    }
}
