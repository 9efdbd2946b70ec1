/*
 * Resolves a web server item or a file type to a cloud folder and an optional file name, wraps
 * them in a MyWebAccess, and runs the caller's function with it. Every overload ends in the
 * generic WebServerItem version. The Action overloads wrap the action in a function that returns
 * true, and the FileType overloads first map the file type to an item through GetItem. The product
 * argument chooses which program variant's cloud paths are used, defaulting to the variant of the
 * running program.
 */
using System;

using CommonClasses;

namespace KeyMagic.Sources
{
    public static class MyWeb
    {
        #region [public] (static) Access
        /// <summary>
        /// The server argument is only validated here. The two accepted values lead to the same
        /// paths, and any other value throws before any path is built.
        /// </summary>
        public static T Access<T>(WebServerItem Item, Func<MyWebAccess, T> Func, WebServer Server = WebServer.None, WebServerProduct Product = WebServerProduct.None)
        {
            switch (Server)
            {
                case WebServer.None:
                case WebServer.Velridor:
                    break;
                default:
                    throw new Exception(MyStartup.FormatExceptionMsg("Unknown value", Server.ToString()));
            }

            ProgVariant progVariant;
            switch (Product)
            {
                case WebServerProduct.KeyMag:
                    progVariant = ProgVariant.KeyMag;
                    break;
                case WebServerProduct.KeyNav:
                    progVariant = ProgVariant.KeyNav;
                    break;
                default:
                    // None, or any other product value, falls back to the running program's
                    // variant held in MyDefines.m_ProgVariant.
                    progVariant = MyDefines.m_ProgVariant;
                    break;
            }

            string path;
            // Only Index, LicenseNew and LicenseArchive set a file name. All other items pass an
            // empty name, so callers must append the file part themselves, as the update download
            // does with x.Path plus a file name.
            string fileName = string.Empty;
            switch (Item)
            {
                case WebServerItem.Index:
                    // Only the index path gets a trailing slash appended to CloudPathAndFile.
                    path = MyPath.Get(progVariant, PathItemID.PathCloud_Customer2).CloudPathAndFile + "/";
                    fileName = MyPath.Get(progVariant, PathItemID.FileCloud_Index).FileAndExt;
                    break;
                case WebServerItem.Help:
                // Help, keyword help and release notes share one cloud folder.
                case WebServerItem.Helpkwd:
                case WebServerItem.ReleaseNotes:
                    path = MyPath.Get(progVariant, PathItemID.PathCloud_Help2).CloudPathAndFile;
                    break;
                case WebServerItem.Article:
                    path = MyPath.Get(progVariant, PathItemID.PathCloud_Article2).CloudPathAndFile;
                    break;
                case WebServerItem.AppData:
                    path = MyPath.Get(progVariant, PathItemID.PathCloud_AppData2).CloudPathAndFile;
                    break;
                case WebServerItem.Setup:
                    path = MyPath.Get(progVariant, PathItemID.PathCloud_Setup).CloudPathAndFile;
                    break;
                case WebServerItem.LicenseNew:
                    path = MyPath.Get(progVariant, PathItemID.PathCloud_License2).CloudPathAndFile;
                    fileName = MyPath.PathAndFile_License2.FileAndExt;
                    break;
                case WebServerItem.LicenseBackupNew:
                    path = MyPath.Get(progVariant, PathItemID.PathCloud_LicenseDataNew2).CloudPathAndFile;
                    break;
                case WebServerItem.LicenseBackupOld:
                    path = MyPath.Get(progVariant, PathItemID.PathCloud_LicenseDataOld2).CloudPathAndFile;
                    break;
                case WebServerItem.LicenseArchive:
                    path = MyPath.Get(progVariant, PathItemID.PathCloud_LicenseArchive2).CloudPathAndFile;
                    fileName = MyPath.FileLicenseArchiveEntryTxt;
                    break;
                case WebServerItem.LicenseOrder:
                    path = MyPath.Get(progVariant, PathItemID.PathCloud_LicenseOrder2).CloudPathAndFile;
                    break;
                default:
                    // An item without a case here throws instead of returning a half-built access
                    // object.
                    throw new Exception(MyStartup.FormatExceptionMsg("Unknown value", Item.ToString()));
            }

            return Func(new MyWebAccess(path, fileName));
        }

        public static void Access(WebServerItem Item, Action<MyWebAccess> Action, WebServer Server = WebServer.None, WebServerProduct Product = WebServerProduct.None)
        {
            // The returned true is discarded; it only lets the action reuse the function
            // overload's validation and path resolution.
            Access<bool>(Item, x => { Action(x); return true; }, Server, Product);
        }

        public static T Access<T>(FileType FileType, Func<MyWebAccess, T> Func, WebServer Server = WebServer.None, WebServerProduct Product = WebServerProduct.None)
        {
            return Access<T>(GetItem(FileType), Func, Server, Product);
        }

        public static void Access(FileType FileType, Action<MyWebAccess> Action, WebServer Server = WebServer.None, WebServerProduct Product = WebServerProduct.None)
        {
            Access(GetItem(FileType), Action, Server, Product);
        }
        #endregion
        #region [private] (static) Get Item
        /// <summary>
        /// Only help, keyword help, release notes, article, app data and the two setup file types
        /// map to an item. Setup and SetupUser both map to Setup, so they download from the same
        /// cloud folder. Index and the license items can be reached only through the WebServerItem
        /// overloads, and any other file type throws.
        /// </summary>
        private static WebServerItem GetItem(FileType FileType)
        {
            switch (FileType)
            {
                case FileType.HelpDE:
                case FileType.HelpFR:
                case FileType.HelpIT:
                case FileType.HelpEN:
                    return WebServerItem.Help;
                case FileType.Helpkwd:
                    return WebServerItem.Helpkwd;
                case FileType.ReleaseNotesDE:
                case FileType.ReleaseNotesFR:
                case FileType.ReleaseNotesIT:
                case FileType.ReleaseNotesEN:
                    return WebServerItem.ReleaseNotes;
                case FileType.Article:
                    return WebServerItem.Article;
                case FileType.AppData:
                    return WebServerItem.AppData;
                case FileType.Setup:
                case FileType.SetupUser:
                    return WebServerItem.Setup;
                default:
                    throw new Exception(MyStartup.FormatExceptionMsg("Unknown value", FileType.ToString()));
            }
        }
        #endregion
    }
}
