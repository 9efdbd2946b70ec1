/*
 * Carries the cloud folder and file name chosen by MyWeb and performs downloads and uploads
 * against HTTPS addresses built through MyPathRes. It can download text, zipped text and zipped
 * files, and it uploads raw bytes with PUT.
 */
using System;
using System.IO;
using System.Net;

using CommonClasses;

namespace KeyMagic.Sources
{
    public class MyWebAccess
    {
        #region [public] [Constructor]
        public MyWebAccess(string Path, string FileName)
        {
            this.Path = Path;
            this.FileName = FileName;
        }
        #endregion
        #region [public] Path, FileName
        public string Path { get; }
        public string FileName { get; }
        #endregion
        #region [public] Download
        public string DownloadToStr(WebServerEncoding Encoding, string PathAndFile)
        {
            System.Text.Encoding encoding;
            switch (Encoding)
            {
                case WebServerEncoding.UTF8:
                    encoding = System.Text.Encoding.UTF8;
                    break;
                case WebServerEncoding.Unicode:
                    encoding = System.Text.Encoding.Unicode;
                    break;
                // Any other value uses Encoding.Default.
                default:
                    encoding = System.Text.Encoding.Default;
                    break;
            }
            using (WebClient wc = new WebClient())
            {
                // The reader is told to detect byte order marks, so a UTF-8 or UTF-16 mark in the
                // response overrides the encoding chosen above.
                using (StreamReader sr = new StreamReader(new MemoryStream(wc.DownloadData(new MyPathRes(PathAndFile).HTTPS_Path)), encoding, true))
                {
                    return sr.ReadToEnd();
                }
            }
        }

        public string DownloadZipToStr(string PathAndFile)
        {
            return MyHTTPS.DownloadZip_ExtractToStr(new MyPathRes(PathAndFile), true);
        }

        public void DownloadZipToFile(string PathAndFile, string LocalPathAndFile)
        {
            MyPathRes dest = new MyPathRes(LocalPathAndFile);
            // Extraction goes to a side file with a .download suffix, so an existing destination
            // is replaced only after the zip has been fully extracted.
            MyPathRes destTmp = new MyPathRes(LocalPathAndFile + ".download");
            destTmp.LocalEnsureDirectories();
            MyHTTPS.DownloadZip_ExtractToFile(new MyPathRes(PathAndFile), destTmp, true);
            // An archive that yields no file leaves no temp file, and this is reported as an empty
            // zip.
            if (!destTmp.LocalFileExists())
            {
                throw new Exception(MyStartup.FormatExceptionMsg("Download: zip empty", PathAndFile));
            }
            // File.Move fails when the target already exists, so the old file is deleted first.
            if (dest.LocalFileExists())
            {
                File.Delete(dest.LocalPathAndFile);
            }
            File.Move(destTmp.LocalPathAndFile, dest.LocalPathAndFile);
        }
        #endregion
        #region [public] Upload
        /// <summary>
        /// These parameters shadow the Path and FileName properties. The HTTPS address is built by
        /// concatenating the two arguments.
        /// </summary>
        public void UploadByteArray(string Path, string FileName, byte[] Data)
        {
            using (WebClient wc = new WebClient())
            {
                wc.UploadData(new MyPathRes(Path + FileName).HTTPS_Path, "PUT", Data);
            }
        }
        #endregion
    }
}
