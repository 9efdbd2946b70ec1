/*
 * Picks the immediate subfolder whose name parses as the highest Version, comparing numerically so
 * 1.10 beats 1.9. Names that don't parse are ignored, and a missing folder or no match yields
 * null.
 */
using System;
using System.IO;

namespace CommonClasses
{
    public static class MyDirectory
    {
        public static string FindHighestVersionSubFolder(string Path)
        {
            string ret = null;
            Version Highest = null;
            if (Directory.Exists(Path))
            {
                foreach (string Dir in Directory.GetDirectories(Path))
                {
                    if (Version.TryParse(System.IO.Path.GetFileName(Dir), out Version v) && (Highest == null || v > Highest))
                    {
                        Highest = v;
                        ret = Dir;
                    }
                }
            }
            return ret;
        }
    }
}
