/*
 * Writes a config file and checks that MyPath.LoadConfig accepts "key = value" lines with or
 * without spaces, sets the common and user data folders from it, creates the common folder, and
 * ignores an unknown key.
 */
using System.IO;
using CommonClasses;
using Xunit;

namespace KeyMagic.Tests
{
    public class MyPathTests
    {
        [Fact]
        public void LoadConfig_PointsTheDataFoldersAtConfigTxt()
        {
            // A random folder under the temp path keeps runs from colliding.
            string root = Path.Combine(Path.GetTempPath(), "km_cfg_" + Path.GetRandomFileName());
            File.WriteAllLines(MyPath.PathAndFile_Config, new[] {
                "COMMONAPPDATA = " + Path.Combine(root, "common"),
                "USERDATA=" + Path.Combine(root, "user"),
                "unknown=" + Path.Combine(root, "x"),
            });
            try
            {
                Assert.Null(MyPath.LoadConfig());
                Assert.True(MyEnvironment.p_HasConfig);
                Assert.Equal(Path.Combine(root, "common"), MyPath.Path_CommonAppData);
                Assert.Equal(Path.Combine(root, "user"), MyPath.Get(PathItemID.PathLocal_UserData).LocalPathAndFile);
                Assert.True(Directory.Exists(Path.Combine(root, "common")));
                // The unknown key must not create a folder.
                Assert.False(Directory.Exists(Path.Combine(root, "x")));
            }
            finally
            {
                // The config file sits at a fixed path, so it is deleted even when an assertion
                // fails.
                File.Delete(MyPath.PathAndFile_Config);
            }
        }
    }
}
