/*
 * Describes one kind of versioned file and converts between its file name and its version numbers.
 * New picks, per FileType, a name pattern, a prefix, a zip and a standard extension and a local
 * folder. The Mode passed to New decides which extension DotExt reports. TryParseFileName splits a
 * name into Vers, VersMinProg and DotSuffixUser on the instance. The public FormatFileName
 * overloads build a name from versions, and each accepts only the patterns whose parts it
 * supplies. An instance from New is therefore both the naming template and the holder of the last
 * parse result.
 */
using System;

namespace CommonClasses
{
    public class MyFileInfo
    {
        /// <summary>
        /// Members
        /// </summary>

        public FileType Type;
        /// <summary>
        /// Decides which underscore-separated parts TryParseFileName expects and FormatFileName
        /// writes, and in what order.
        /// </summary>
        public FileNamePattern Pattern;
        public string Prefix;
        public string DotSuffixUser;
        /// <summary>
        /// Private, and chosen through Mode by DotExt, so callers see only one extension per
        /// instance.
        /// </summary>
        private string DotExtZip;
        private string DotExtStd;
        public Version VersMinProg;
        public Version Vers;
        public string PathLocal;
        public FileTypeMode Mode;

        /// <summary>
        /// Empty strings instead of null let string checks work on an instance made with plain new.
        /// The object initializers in New run after this constructor and overwrite the fields they
        /// name.
        /// </summary>
        public MyFileInfo() {
            VersMinProg = new Version(0, 0, 0, 0);
            Vers = new Version(0, 0, 0, 0);
            DotSuffixUser = String.Empty;
            PathLocal = String.Empty;
            DotExtZip = String.Empty;
            DotExtStd = String.Empty;
        }

        /// <summary>
        /// An unknown FileType shows the debug box and returns null, so callers must check the
        /// result. The Prefix_Vers_Vers_DotExt kinds carry a minimum program version as well as
        /// their own version. VersInfo names hold only a version, and SetupUser adds a user suffix
        /// after the extension.
        /// </summary>
        public static MyFileInfo New(FileTypeMode mode, FileType type)
        {
            switch (type)
            {
                case FileType.AppData:
                    return new MyFileInfo { Mode = mode, Type = type, Pattern = FileNamePattern.Prefix_Vers_Vers_DotExt, Prefix = MyPath.Prefix_AppData, DotExtZip = MyPath.DotExtZip, DotExtStd = MyPath.DotExtAppDataDb, PathLocal = MyPath.Path_CommonAppData };
                case FileType.VersInfo:
                    return new MyFileInfo { Mode = mode, Type = type, Pattern = FileNamePattern.Vers_DotExt, Prefix = String.Empty, DotExtZip = MyPath.DotExtZip, DotExtStd = MyPath.DotExtTxt, PathLocal = String.Empty };
                case FileType.Setup:
                    return new MyFileInfo { Mode = mode, Type = type, Pattern = FileNamePattern.Prefix_Vers_DotExt, Prefix = MyPath.Prefix_Setup, DotExtZip = MyPath.DotExtZip, DotExtStd = MyPath.DotExtExe, PathLocal = String.Empty };
                case FileType.SetupUser:
                    return new MyFileInfo { Mode = mode, Type = type, Pattern = FileNamePattern.Prefix_Vers_DotExt_DotSuffix, Prefix = MyPath.Prefix_Setup, DotExtZip = MyPath.DotExtZip, DotExtStd = MyPath.DotExtExe, PathLocal = String.Empty };

                case FileType.HelpDE:
                    return new MyFileInfo { Mode = mode, Type = type, Pattern = FileNamePattern.Prefix_Vers_Vers_DotExt, Prefix = MyPath.Prefix_HelpDE, DotExtZip = MyPath.DotExtZip, DotExtStd = MyPath.DotExtPdf, PathLocal = MyPath.Path_Help };
                case FileType.HelpFR:
                    return new MyFileInfo { Mode = mode, Type = type, Pattern = FileNamePattern.Prefix_Vers_Vers_DotExt, Prefix = MyPath.Prefix_HelpFR, DotExtZip = MyPath.DotExtZip, DotExtStd = MyPath.DotExtPdf, PathLocal = MyPath.Path_Help };
                case FileType.HelpIT:
                    return new MyFileInfo { Mode = mode, Type = type, Pattern = FileNamePattern.Prefix_Vers_Vers_DotExt, Prefix = MyPath.Prefix_HelpIT, DotExtZip = MyPath.DotExtZip, DotExtStd = MyPath.DotExtPdf, PathLocal = MyPath.Path_Help };
                case FileType.HelpEN:
                    return new MyFileInfo { Mode = mode, Type = type, Pattern = FileNamePattern.Prefix_Vers_Vers_DotExt, Prefix = MyPath.Prefix_HelpEN, DotExtZip = MyPath.DotExtZip, DotExtStd = MyPath.DotExtPdf, PathLocal = MyPath.Path_Help };

                case FileType.ReleaseNotesDE:
                    return new MyFileInfo { Mode = mode, Type = type, Pattern = FileNamePattern.Prefix_Vers_Vers_DotExt, Prefix = MyPath.Prefix_ReleaseNotesDE, DotExtZip = MyPath.DotExtZip, DotExtStd = MyPath.DotExtPdf, PathLocal = MyPath.Path_ReleaseNotes };
                case FileType.ReleaseNotesFR:
                    return new MyFileInfo { Mode = mode, Type = type, Pattern = FileNamePattern.Prefix_Vers_Vers_DotExt, Prefix = MyPath.Prefix_ReleaseNotesFR, DotExtZip = MyPath.DotExtZip, DotExtStd = MyPath.DotExtPdf, PathLocal = MyPath.Path_ReleaseNotes };
                case FileType.ReleaseNotesIT:
                    return new MyFileInfo { Mode = mode, Type = type, Pattern = FileNamePattern.Prefix_Vers_Vers_DotExt, Prefix = MyPath.Prefix_ReleaseNotesIT, DotExtZip = MyPath.DotExtZip, DotExtStd = MyPath.DotExtPdf, PathLocal = MyPath.Path_ReleaseNotes };
                case FileType.ReleaseNotesEN:
                    return new MyFileInfo { Mode = mode, Type = type, Pattern = FileNamePattern.Prefix_Vers_Vers_DotExt, Prefix = MyPath.Prefix_ReleaseNotesEN, DotExtZip = MyPath.DotExtZip, DotExtStd = MyPath.DotExtPdf, PathLocal = MyPath.Path_ReleaseNotes };

                    case FileType.Helpkwd:
                    return new MyFileInfo { Mode = mode, Type = type, Pattern = FileNamePattern.Prefix_Vers_Vers_DotExt, Prefix = MyPath.Prefix_Helpkwd, DotExtZip = MyPath.DotExtZip, DotExtStd = MyPath.DotExtPdf, PathLocal = MyPath.Path_Help };

                case FileType.Article:
                    return new MyFileInfo { Mode = mode, Type = type, Pattern = FileNamePattern.Prefix_Vers_Vers_DotExt, Prefix = MyPath.Prefix_Article, DotExtZip = MyPath.DotExtZip, DotExtStd = MyPath.DotExtArticleDb, PathLocal = MyPath.Path_Article };

                case FileType.License:
                    return new MyFileInfo { Mode = mode, Type = type, Pattern = FileNamePattern.Prefix_Vers_Vers_DotExt, Prefix = MyPath.Prefix_License, DotExtZip = MyPath.DotExtZip, DotExtStd = MyPath.DotExtTxt, PathLocal = String.Empty };

                default:
                    MyEnvironment.ShowDebugMsgBox(); break;
            }
            return null;
        }

        /// <summary>
        /// Methoden
        /// </summary>

        public string DotExt => GetDotExt(Mode);
        /// <summary>
        /// A Mode other than Zip or Standard shows the debug box and yields "?". TryParseFileName
        /// would then try to strip "?" as the extension.
        /// </summary>
        private string GetDotExt(FileTypeMode mode)
        {
            switch (mode)
            {
                case FileTypeMode.Zip:
                    return DotExtZip;
                case FileTypeMode.Standard:
                    return DotExtStd;
            }
            MyEnvironment.ShowDebugMsgBox(); return "?";
        }
        public bool TryParseFileName(string fileNameWithExtension)
        {
            // Results are reset first, so a failed call never leaves values from an earlier name
            // behind.
            Vers = null;
            VersMinProg = null;
            DotSuffixUser = String.Empty;

            // Matching uses the lowercased name, which is why Prefix is lowercased before it is
            // compared below.
            string fn = fileNameWithExtension.ToLower();

            // For user setups the suffix after the extension is required. The first suffix from
            // MyEnvUserInfo that ends the name is stored and cut off; if none matches, the parse
            // fails.
            if (Pattern == FileNamePattern.Prefix_Vers_DotExt_DotSuffix)
            {
                foreach (var dot in MyEnvUserInfo.GetPossibleUserDotSuffix())
                {
                    if (fn.EndsWith(dot))
                    {
                        DotSuffixUser = dot;
                        fn = fn.TrimEnd(dot, StringComparison.InvariantCultureIgnoreCase);
                        break;
                    }
                }
                if (String.IsNullOrWhiteSpace(DotSuffixUser)) return false;
            }
            // The extension is stripped only when present, so a name without it still parses as
            // long as the remaining parts fit the pattern.
            if (fn.EndsWith(DotExt))
            {
                fn = fn.TrimEnd(DotExt, StringComparison.InvariantCultureIgnoreCase);
            }
            string[] part = fn.Split('_');
            switch (Pattern)
            {
                case FileNamePattern.Vers_DotExt:
                    // Version.TryParse accepts two to four dot-separated numbers, so a name that
                    // is only a version passes here.
                    if (part.Length != 1 || !Version.TryParse(part[0], out Vers)) return false;
                    break;
                case FileNamePattern.Prefix_Vers_DotExt:
                case FileNamePattern.Prefix_Vers_DotExt_DotSuffix:
                    if (part.Length != 2 || part[0] != Prefix.ToLower() || !Version.TryParse(part[1], out Vers)) return false;
                    break;
                case FileNamePattern.Prefix_Vers_Vers_DotExt:
                    if (part.Length != 3 || part[0] != Prefix.ToLower() || !Version.TryParse(part[1], out VersMinProg) || !Version.TryParse(part[2], out Vers)) return false;
                    break;
                default:
                    MyEnvironment.ShowDebugMsgBox(); return false;
            }
            return true;
        }
        /// <summary>
        /// Shared worker for the public overloads. vers.ToString(4) throws unless all four
        /// components of vers are set. The two-version layout is built by MyPath rather than here.
        /// </summary>
        private string FormatFileName(Version versMinProg, Version vers, string dotSuffixUser)
        {
            switch (Pattern)
            {
                case FileNamePattern.Vers_DotExt:
                    return ($"{vers.ToString(4)}{DotExt}");
                case FileNamePattern.Prefix_Vers_DotExt:
                    return ($"{Prefix}_{vers.ToString(4)}{DotExt}");
                case FileNamePattern.Prefix_Vers_DotExt_DotSuffix:
                    return ($"{Prefix}_{vers.ToString(4)}{DotExt}{dotSuffixUser}");
                case FileNamePattern.Prefix_Vers_Vers_DotExt:
                    return MyPath.FormatFileName_Prefix_Vers_Vers_DotExt(Prefix, versMinProg, vers, DotExt);
                default:
                    MyEnvironment.ShowDebugMsgBox(); return "?";
            }
        }
        /// <summary>
        /// Each public overload checks the pattern so a caller cannot leave out a part the pattern
        /// needs. A mismatch throws instead of returning a half-filled name.
        /// </summary>
        public string FormatFileName(Version vers)
        {
            switch (Pattern)
            {
                case FileNamePattern.Vers_DotExt:
                case FileNamePattern.Prefix_Vers_DotExt:
                    return FormatFileName(null, vers, null);
                default:
                    throw (new Exception("check parameter"));
            }
        }
        public string FormatFileName(Version vers, string dotSuffixUser)
        {
            switch (Pattern)
            {
                case FileNamePattern.Prefix_Vers_DotExt_DotSuffix:
                    return FormatFileName(null, vers, dotSuffixUser);
                default:
                    throw (new Exception("check parameter"));
            }
        }
        public string FormatFileName(Version versMinProg, Version vers)
        {
            switch (Pattern)
            {
                case FileNamePattern.Prefix_Vers_Vers_DotExt:
                    return FormatFileName(versMinProg, vers, null);
                default:
                    throw (new Exception("check parameter"));
            }
        }
    }
}
