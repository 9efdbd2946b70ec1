/*
 * Wraps one stored path string and derives local, cloud, HTTPS and FTP forms from it. The web
 * forms pass the path through TrimStart with the matching root, turn backslashes into forward
 * slashes and put the MyPath host in front. The name parts return "?" when the path is blank.
 */
using System;
using System.IO;

namespace CommonClasses
{
    public class MyPathRes
    {
        static string rootHTTPS = "/htdocs";
        static string rootFTP = "/htdocs/customer/2";
        string _path;

        public MyPathRes(string path) { _path = path; }
        public static MyPathRes NewEmpty() { return new MyPathRes(string.Empty); }

        public bool IsEmpty => String.IsNullOrWhiteSpace(_path);
        public string HTTPS_Path => MyPath.HostHTTPS + _path.TrimStart(rootHTTPS).Replace('\\', '/');
        public string CloudPathAndFile => _path.Replace('\\', '/');
        public string LocalPathAndFile => _path;
        public string LocalDirectories => !String.IsNullOrWhiteSpace(LocalPathAndFile) ? Path.GetDirectoryName(LocalPathAndFile) : "?";
        public string DotExt => !String.IsNullOrWhiteSpace(_path) ? Path.GetExtension(_path) : "?";
        public string FileAndExt => !String.IsNullOrWhiteSpace(_path) ? Path.GetFileName(_path) : "?";
        public string FileWithoutExt => !String.IsNullOrWhiteSpace(_path) ? Path.GetFileNameWithoutExtension(_path) : "?";
        public string FTP_Path => MyPath.HostFTP + _path.TrimStart(rootFTP).Replace('\\', '/');
        public MyPathRes CloneIt() { return new MyPathRes(_path); }

        /// <summary>
        /// Creates the directory chain above the file if it is missing. CreateDirectory also builds
        /// any missing intermediate folders.
        /// </summary>
        public void LocalEnsureDirectories()
        {
            string tempDir = LocalDirectories;
            if (!Directory.Exists(tempDir)) Directory.CreateDirectory(tempDir);
        }
        /// <summary>
        /// Each path gets its own try, so an exception on one path does not stop the others. Such
        /// exceptions are discarded without any report.
        /// </summary>
        public static void TryLocalEnsureDirectories(params MyPathRes[] paths)
        {
            foreach (var i in paths)
            {
                try
                {
                    i.LocalEnsureDirectories();
                }
                catch
                {
                }
            }
        }
        public bool LocalFileExists() { return File.Exists(LocalPathAndFile); }
    }
}
