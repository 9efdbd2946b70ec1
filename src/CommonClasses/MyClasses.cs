/*
 * Wraps three network transports behind static helpers. The HTTPS helpers fetch a path as text, or
 * fetch a zip into memory and take its first entry to a file or a string. The FTP helpers build
 * every request through one shared factory that applies the same TLS, passive, binary and timeout
 * settings, then list, upload, rename, delete and download. Uploads can first zip named byte
 * arrays and write in cancellable chunks. The mail helpers build a message with file and stream
 * attachments and send it over SMTP, and their enum overloads map keys to addresses through a
 * static dictionary.
 */
using System.Linq;

namespace CommonClasses
{
    public static class MyHTTPS
    {
        /// <summary>
        /// Applied only when a caller passes useDefaultCredential true; otherwise the WebClient is
        /// given no explicit credential.
        /// </summary>
        private static System.Net.NetworkCredential Credentials = new System.Net.NetworkCredential("HTTPS_USER", CommonClasses.MyCrypt.DecryptString("clSI1w5cxFcQl72MGzKkiILj0XxdwBfE"));
        public static string Download_ToStr(CommonClasses.MyPathRes path, bool useDefaultCredential)
        {
            using (System.Net.WebClient wc = new System.Net.WebClient())
            {
                if (useDefaultCredential)
                {
                    wc.Credentials = CommonClasses.MyHTTPS.Credentials;
                }
                // The body is decoded using the WebClient's encoding setting, and network or HTTP
                // failures propagate as exceptions.
                return wc.DownloadString(path.HTTPS_Path);
            }
        }
        public static void DownloadZip_ExtractToFile(CommonClasses.MyPathRes src, CommonClasses.MyPathRes dest, bool useDefaultCredential)
        {
            // A null source or destination turns the call into a silent no-op rather than an
            // exception.
            if (src == null || dest == null)
            {
                return;
            }
            using (System.Net.WebClient wc = new System.Net.WebClient())
            {
                if (useDefaultCredential)
                {
                    wc.Credentials = CommonClasses.MyHTTPS.Credentials;
                }
                // The whole archive is held in memory, which gives ZipArchive a seekable stream to
                // read its central directory from.
                using (System.IO.MemoryStream s = new System.IO.MemoryStream(wc.DownloadData(src.HTTPS_Path)))
                {
                    using (System.IO.Compression.ZipArchive archive = new System.IO.Compression.ZipArchive(s, System.IO.Compression.ZipArchiveMode.Read))
                    {
                        // Only the first entry is used, and later entries are ignored. An empty
                        // archive leaves dest untouched.
                        System.IO.Compression.ZipArchiveEntry entry = System.Linq.Enumerable.FirstOrDefault<System.IO.Compression.ZipArchiveEntry>(archive.Entries);
                        if (entry != null)
                        {
                            // overwrite is true, so an existing file at dest is replaced.
                            System.IO.Compression.ZipFileExtensions.ExtractToFile(entry, dest.LocalPathAndFile, true);
                        }
                    }
                }
            }
        }
        public static string DownloadZip_ExtractToStr(CommonClasses.MyPathRes src, bool useDefaultCredential)
        {
            // Stays empty when src is null or the archive has no entries, so callers cannot tell
            // those cases from an empty first entry.
            string str = string.Empty;
            if (src == null)
            {
                return str;
            }
            using (System.Net.WebClient wc = new System.Net.WebClient())
            {
                if (useDefaultCredential)
                {
                    wc.Credentials = CommonClasses.MyHTTPS.Credentials;
                }
                using (System.IO.MemoryStream s = new System.IO.MemoryStream(wc.DownloadData(src.HTTPS_Path)))
                {
                    using (System.IO.Compression.ZipArchive archive = new System.IO.Compression.ZipArchive(s, System.IO.Compression.ZipArchiveMode.Read))
                    {
                        System.IO.Compression.ZipArchiveEntry entry = System.Linq.Enumerable.FirstOrDefault<System.IO.Compression.ZipArchiveEntry>(archive.Entries);
                        if (entry != null)
                        {
                            using (System.IO.Stream stream = entry.Open())
                            {
                                using (System.IO.StreamReader sr = new System.IO.StreamReader(stream))
                                {
                                    // StreamReader decodes as UTF-8 unless a byte-order mark in
                                    // the entry says otherwise.
                                    str = sr.ReadToEnd();
                                }
                            }
                        }
                    }
                }
            }
            return str;
        }
    }
    public static class MyFTP
    {
        /// <summary>
        /// Public and shared by every request CreateRequest builds, so reassigning it changes the
        /// login of all later FTP calls.
        /// </summary>
        public static System.Net.NetworkCredential Credentials = new System.Net.NetworkCredential("FTP_USER", CommonClasses.MyCrypt.DecryptString("ENCRYPTED_FTP_PASSWORD"));
        /// <summary>
        /// Every FTP call here goes through this factory. FTP_Path must be an absolute URI, or the
        /// Uri constructor throws.
        /// </summary>
        private static System.Net.FtpWebRequest CreateRequest(CommonClasses.MyPathRes pathRes, string Methode)
        {
            System.Uri uri = new System.Uri(pathRes.FTP_Path);
            var result = (System.Net.FtpWebRequest)System.Net.WebRequest.Create(uri);
            result.Credentials = CommonClasses.MyFTP.Credentials;
            // Uses explicit TLS, passive data connections and binary mode, so uploaded zip bytes
            // pass through unchanged.
            result.EnableSsl = true;
            result.UsePassive = true;
            result.UseBinary = true;
            // KeepAlive false closes the control connection after each request.
            result.KeepAlive = false;
            result.Method = Methode;
            // Both limits are in milliseconds, so 40000 allows 40 seconds for the connection and
            // for each read or write.
            result.Timeout = 40000;
            result.ReadWriteTimeout = 40000;
            return result;
        }
        /// <summary>
        /// True only when every bit of mask is set in flag; for example, a mask with two bits needs
        /// both.
        /// </summary>
        private static bool IsFlagSet(CommonClasses.FTPFlag flag, CommonClasses.FTPFlag mask)
        {
            return (flag & mask) == mask;
        }
        public static void ListDirectory(CommonClasses.MyPathRes pathRes, CommonClasses.FTPFlag flags, out CommonClasses.MyList<string> Dir_Entries)
        {
            Dir_Entries = new CommonClasses.MyList<string>();
            // LIST returns server-formatted detail lines and NLST returns bare names; in either
            // case the lines are stored unparsed.
            string Methode = IsFlagSet(flags, CommonClasses.FTPFlag.ListDirectoryDetails) ? "LIST" : "NLST";
            System.Net.FtpWebRequest request = CreateRequest(pathRes, Methode);
            using (System.Net.FtpWebResponse response = (System.Net.FtpWebResponse)request.GetResponse())
            {
                using (System.IO.StreamReader reader = new System.IO.StreamReader(response.GetResponseStream()))
                {
                    string line = reader.ReadLine();
                    // Reading stops at the end of the stream or at the first empty line, so
                    // entries after a blank line are not collected.
                    while (!string.IsNullOrEmpty(line))
                    {
                        Dir_Entries.Add(line);
                        line = reader.ReadLine();
                    }
                }
            }
        }
        public static void Upload(CommonClasses.MyPathRes path, byte[] data)
        {
            // The fresh token source is never cancelled, so the whole array is always written.
            CommonClasses.MyFTP.Upload(path, data, new System.Threading.CancellationTokenSource());
        }
        public static byte[] ZipIt(System.Tuple<string, byte[]>[] entries)
        {
            using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
            {
                // leaveOpen true keeps memoryStream usable after the archive is disposed.
                // Disposing the archive writes its central directory, so ToArray must run after
                // this block.
                using (System.IO.Compression.ZipArchive zip = new System.IO.Compression.ZipArchive(memoryStream, System.IO.Compression.ZipArchiveMode.Create, true))
                {
                    foreach (System.Tuple<string, byte[]> item in entries)
                    {
                        // Each tuple becomes one entry named by Item1 and holding Item2,
                        // compressed at the fastest level.
                        using (System.IO.Stream stream = zip.CreateEntry(item.Item1, System.IO.Compression.CompressionLevel.Fastest).Open())
                        {
                            stream.Write(item.Item2, 0, item.Item2.Length);
                        }
                    }
                }
                return memoryStream.ToArray();
            }
        }
        public static void Upload(CommonClasses.MyPathRes path, params System.Tuple<string, byte[]>[] zipEntries)
        {
            byte[] zip = CommonClasses.MyFTP.ZipIt(zipEntries);
            CommonClasses.MyFTP.Upload(path, zip);
        }
        public static void Upload(CommonClasses.MyPathRes path, byte[] data, System.Threading.CancellationTokenSource cancel)
        {
            System.Net.FtpWebRequest request = CreateRequest(path, "STOR");
            using (System.IO.Stream requestStream = request.GetRequestStream())
            {
                int offset = 0;
                // Writes in chunks of at most 2048 bytes so cancellation is checked between them;
                // 5000 bytes go out as 2048, 2048 and 904.
                while (offset < data.Length && !cancel.IsCancellationRequested)
                {
                    int count = System.Math.Min(2048, data.Length - offset);
                    requestStream.Write(data, offset, count);
                    offset += count;
                }
            }
            // On cancellation the partly written remote file is deleted. Any failure of that
            // delete is swallowed, so the method returns normally either way.
            if (cancel.IsCancellationRequested)
            {
                try { DeleteFile(path); } catch { }
            }
        }
        public static void Upload(CommonClasses.MyPathRes path, System.Threading.CancellationTokenSource cancel, params System.Tuple<string, byte[]>[] zipEntries)
        {
            byte[] zip = CommonClasses.MyFTP.ZipIt(zipEntries);
            CommonClasses.MyFTP.Upload(path, zip, cancel);
        }
        public static void RenameFile(CommonClasses.MyPathRes pathResOld, CommonClasses.MyPathRes pathResNew)
        {
            System.Net.FtpWebRequest request = CreateRequest(pathResOld, "RENAME");
            // RenameTo takes a server path rather than a URI, so the new name comes from
            // CloudPathAndFile while the old one comes from FTP_Path.
            request.RenameTo = pathResNew.CloudPathAndFile;
            // The rename is only carried out when the response is fetched; the empty using just
            // closes that response.
            using (request.GetResponse()) { }
        }
        public static void DeleteFile(CommonClasses.MyPathRes path)
        {
            using (CreateRequest(path, "DELE").GetResponse()) { }
        }
        public static void Download(CommonClasses.MyPathRes path, System.IO.MemoryStream memStream)
        {
            System.Net.FtpWebRequest request = CreateRequest(path, "RETR");
            // Data is appended at memStream's current position, then the stream is rewound so the
            // caller reads from the start.
            using (System.IO.Stream responseStream = request.GetResponse().GetResponseStream()) { responseStream.CopyTo(memStream); memStream.Seek(0, System.IO.SeekOrigin.Begin); }
        }
        public static void Download(CommonClasses.MyPathRes pathSrc, CommonClasses.MyPathRes pathDest)
        {
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                Download(pathSrc, ms);
                // Local folders are created before writing, and WriteAllBytes replaces any
                // existing file. ToArray copies the whole buffer regardless of Position.
                pathDest.LocalEnsureDirectories();
                ms.Position = 0;
                System.IO.File.WriteAllBytes(pathDest.LocalPathAndFile, ms.ToArray());
            }
        }
    }
    public class MyMail
    {
        /// <summary>
        /// Lookup from address keys to mail addresses, used by the enum-based SendMail overloads
        /// for both sender and recipients.
        /// </summary>
        public static CommonClasses.MyDictionary<CommonClasses.MailAddr, string> m_Dict_MailAddr = new CommonClasses.MyDictionary<CommonClasses.MailAddr, string>
        {
            { CommonClasses.MailAddr.DrateFen_Beat, "contact.person@vendor.example" },
            { CommonClasses.MailAddr.DrateFen_Info, "info@vendor.example" },
            { CommonClasses.MailAddr.Quarolix_DrateFen, "product@partner.example" },
            { CommonClasses.MailAddr.Quarolix_KeyNavigator, "navigator@partner.example" },
        };
        public string m_root;
        public CommonClasses.MailPort m_port;
        public CommonClasses.MailFlag m_flag;
        private static System.Net.NetworkCredential Credentials = new System.Net.NetworkCredential("SMTP_USER", CommonClasses.MyCrypt.DecryptString("mXvC7ozW8eQ7od3mg0D4Bd/Dzrm/X/Zj"));
        private static CommonClasses.MailPort Port = CommonClasses.MailPort.Port_587;
        private static CommonClasses.MailFlag Flag = CommonClasses.MailFlag.EnableSSL;
        /// <summary>
        /// Host, port, SSL flag and credentials are fixed statics, so every send goes through the
        /// same SMTP server and login.
        /// </summary>
        private static string Host = CommonClasses.MyPath.HostSMTP;
        private static bool IsFlagSet(CommonClasses.MailFlag flag, CommonClasses.MailFlag mask)
        {
            return (flag & mask) == mask;
        }
        static MyMail()
        {
        }
        /// <summary>
        /// File attachments are opened by path. Stream attachments read Item1 and are named by
        /// Item2. To must hold at least one address or the send fails.
        /// </summary>
        public static void SendMail(string From, string Subject, bool IsBodyHtml, string Body, string[] Files, System.Tuple<System.IO.Stream, string>[] Streams, params string[] To)
        {
            System.Net.Mail.MailMessage mailMessage = new System.Net.Mail.MailMessage();
            mailMessage.From = new System.Net.Mail.MailAddress(From);
            mailMessage.Subject = Subject;
            mailMessage.IsBodyHtml = IsBodyHtml;
            mailMessage.Body = Body;
            if (Files != null)
            {
                foreach (string file in Files)
                {
                    mailMessage.Attachments.Add(new System.Net.Mail.Attachment(file));
                }
            }
            if (Streams != null)
            {
                foreach (System.Tuple<System.IO.Stream, string> pair in Streams)
                {
                    mailMessage.Attachments.Add(new System.Net.Mail.Attachment(pair.Item1, pair.Item2));
                }
            }
            foreach (string addr in To)
            {
                mailMessage.To.Add(addr);
            }
            // The MailPort value is cast to its number to give the port, and EnableSsl follows the
            // static Flag.
            System.Net.Mail.SmtpClient client = new System.Net.Mail.SmtpClient(Host)
            {
                Port = (int)Port,
                EnableSsl = IsFlagSet(Flag, CommonClasses.MailFlag.EnableSSL),
                Credentials = Credentials
            };

            // Sends synchronously, so any attachment streams are read before this returns.
            client.Send(mailMessage);
        }
        public static void SendMail(CommonClasses.MailAddr From, string Subject, bool IsBodyHtml, string Body, string[] Files, System.Tuple<System.IO.Stream, string>[] Streams, params CommonClasses.MailAddr[] To)
        {
            // Recipients are found by scanning the dictionary for keys contained in To. Addresses
            // therefore come out in the dictionary's order, a key listed twice yields one address,
            // and a key missing from the dictionary adds no recipient.
            CommonClasses.MyMail.SendMail(m_Dict_MailAddr[From], Subject, IsBodyHtml, Body, Files, Streams, m_Dict_MailAddr.Where(x => To.Contains(x.Key)).Select(y => y.Value).ToArray());
        }
        public static void SendMail(CommonClasses.MailAddr From, string Subject, bool IsBodyHtml, string Body, byte[] bytes, string filename, params CommonClasses.MailAddr[] To)
        {
            // The bytes are copied into a stream and rewound so the attachment reads them from the
            // start. The stream is disposed only after the synchronous send returns.
            using (System.IO.MemoryStream stream = new System.IO.MemoryStream()) { stream.Write(bytes, 0, bytes.Length); stream.Position = 0; CommonClasses.MyMail.SendMail(From, Subject, IsBodyHtml, Body, null, new System.Tuple<System.IO.Stream, string>[] { System.Tuple.Create<System.IO.Stream, string>(stream, filename) }, To); }
        }
    }
}
