/*
 * Wraps an SSH.NET SFTP client behind IMyClient, letting callers create remote directory chains,
 * list, upload, download, rename and delete files, and set permissions. Every member forwards to
 * the one client field, so Connect must come before the transfer calls, and the explicit Dispose
 * ends the connection. Uploads and byte downloads pass through an in-memory stream, while
 * DownloadToFile streams straight into a local file.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Renci.SshNet;
using Renci.SshNet.Sftp;
using CommonClasses;

namespace KeyMagic.Sources
{
    /// <summary>
    /// Declares the remote file operations; IDisposable is part of the contract so a using block
    /// can release the connection.
    /// </summary>
    public interface IMyClient : IDisposable
    {
        void EnsureDirectories (string path);
        void Connect();
        void Disconnect();

        bool IsConnected
        { get; }

        IEnumerable<string> ListFiles (string path);

        void UploadFile (string fullName, byte [] data);
        void SetFilePermission (string fullName);

        byte [] DownloadToByteArray (string fullName);
        void DownloadToFile (string remoteFullName, string localFullName);

        void RenameFile (string oldFullName, string newFullName);
        void DeleteFile (string fullName);
    }

    public partial class MyClient_SFTP : IMyClient,IDisposable
    {
        /// <summary>
        /// Implemented explicitly, so it is reached only through an IDisposable reference or a
        /// using block. Setting client to null makes a second call a no-op, but any other member
        /// called afterwards dereferences null.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (client != null)
            {
                if (client.IsConnected)
                    client.Disconnect();
                client.Dispose();
                client = null;
            }
        }

        /// <summary>
        /// Creates each missing directory of a slash-separated path, parent first. One leading and
        /// one trailing slash are removed, so '/a/b/' becomes 'a/b', which the server then resolves
        /// against the session's working directory.
        /// </summary>
        public void EnsureDirectories(string path)
        {
            if (path.StartsWith("/"))
                path = path.Substring(1);
            if (path.EndsWith("/"))
                path = path.Remove(path.Length-1);

            // When the full path already exists nothing more is checked. Otherwise 'a/b' is split
            // into 'a' and 'b', and the prefixes 'a' and then 'a/b' are tested and created in that
            // order, since a child cannot be created before its parent.
            if (!client.Exists (path))
            {
                string [] lRecs= path.Split('/');
                if (lRecs.Length > 0)
                {
                    string sPath = lRecs [0];
                    // Sicherstellen, dass alle benötigten Verzeichnisse vorhanden.
                    for (int i = 0; i < lRecs.Length; i++)
                    {
                        if (i > 0)
                            sPath = sPath + "/" + lRecs [i];
                        // Skips an empty prefix, which arises when the path itself is empty.
                        if (sPath.Length > 0)
                        {
                            if (!client.Exists(sPath))
                                client.CreateDirectory(sPath);
                        }
                    }
                }
            }
        }

        public void Connect()
        {
            client.Connect();
        }

        public void Disconnect()
        { client.Disconnect(); }
        public bool IsConnected
        { get { return client.IsConnected; } }

        /// <summary>
        /// Collects the full names of regular files only, leaving out directories (including the
        /// '.' and '..' entries) and links. The list is filled completely before it is returned.
        /// </summary>
        public IEnumerable<string> ListFiles(string path)
        {
            List<string> ls = new List<string>();
            foreach (SftpFile file in client.ListDirectory(path))
            {
                if (file.IsRegularFile)
                    ls.Add(file.FullName);
            }
            return ls;
        }
        /// <summary>
        /// Copies the bytes into a memory stream and rewinds it; without the Seek the stream would
        /// sit at its end and an empty file would be uploaded.
        /// </summary>
        public void UploadFile (string fullName, byte [] data)
        {
            MemoryStream mem= new MemoryStream ();
            mem.Write (data, 0, data.Length);
            mem.Seek (0, SeekOrigin.Begin);
            client.UploadFile (mem, fullName);
        }

        /// <summary>
        /// Passes the fixed mode 666 for the given file; the caller chooses only the path.
        /// </summary>
        public void SetFilePermission (string fullName)
        { client.ChangePermissions (fullName, 666); }

        /// <summary>
        /// Downloads the whole remote file into memory before returning; the null callback means no
        /// progress is reported.
        /// </summary>
        public byte [] DownloadToByteArray (string fullName)
        {
            MemoryStream mem= new MemoryStream ();
            client.DownloadFile (fullName, mem, null);
            // Lesezeiger zurücksetzen!
            mem.Seek (0, SeekOrigin.Begin);
            return mem.ToArray ();
        }
        /// <summary>
        /// FileMode.Create overwrites any existing local file. The finally block closes the stream
        /// even when the download throws, which can leave a partial local file behind.
        /// </summary>
        public void DownloadToFile (string remoteFullName, string localFullName)
        {
            FileStream fs= null;
            try
            {
                fs= new FileStream (localFullName, FileMode.Create);
                client.DownloadFile (remoteFullName, fs, null);
            }
            finally {
                if (fs != null)
                {
                    fs.Dispose ();
                    fs= null;
                }
            }
        }

        public void RenameFile (string oldFullName, string newFullName)
        { client.RenameFile (oldFullName, newFullName); }

        public void DeleteFile (string fullName)
        { client.DeleteFile (fullName); }
    }
}
