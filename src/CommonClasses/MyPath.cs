/*
 * Resolves the program's file names, extensions, host names, cloud folders and local directories
 * from symbolic PathItemID keys, and builds versioned or dated file names. The static constructor
 * fills one shared table and one table per program variant (KeyMag, KeyNav and an old KeyMag setup
 * location). Get joins a mix of ids and plain strings into one path: each id is looked up in the
 * shared table or, if the caller's PathFlag allows it, in a variant table. LoadConfig can then
 * overwrite host entries and user folders from Config.txt. Every shortcut property reads the
 * tables on each access, so it reflects those overrides. MyVers holds the fixed version numbers
 * used for folders and file names.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace CommonClasses
{
    //##########################################################################################

    public static class MyPath
    {
        #region Behind concats ########################################################################

        /// <summary>
        /// Shared table for ids that carry the _classBase bit. Get reads it whatever flag is
        /// passed, and LoadConfig overwrites its two host entries.
        /// </summary>
        static MyDictionary<PathItemID, string> dict;
        /// <summary>
        /// Per-variant table, used by Get only when the flag has PathFlag.KeyMag set and the id has
        /// the _classKeyMag bit. LoadConfig writes its path overrides here.
        /// </summary>
        static MyDictionary<PathItemID, string> dictKeyMag;
        /// <summary>
        /// Counterpart of dictKeyMag for the KeyNav variant. It has the same keys with KeyNav
        /// values, and LoadConfig writes the same overrides into it.
        /// </summary>
        static MyDictionary<PathItemID, string> dictKeyNav;
        /// <summary>
        /// Table for the older KeyMag setup location. It holds a single key, so only
        /// PathCloud_Setup resolves under PathFlag.KeyMagOld.
        /// </summary>
        static MyDictionary<PathItemID, string> dictKeyMagOld;

        /// <summary>
        /// Used as the backup directory name, as a path segment of PathLocal_UserBackup, lowercased
        /// inside backup file names, and as the value TryParse_WndUserData checks against. Changing
        /// it means backup files already named with the old value no longer parse.
        /// </summary>
        static string Backup = "Backup";
        static string KeyMagic = "KeyMagic";
        /// <summary>
        /// Static field initializers run in textual order before the static constructor body.
        /// Solutions must therefore stay above SolutionMainParent and SolutionBuilder, which both
        /// read it. The result has the form Documents\Velridor\Solutions.
        /// </summary>
        static string Solutions = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Velridor", "Solutions");
        static string SolutionMainParent = Path.Combine(Solutions, "V300");
        static string SolutionBuilder = Path.Combine(Solutions, "BuilderNew");

        /// <summary>
        /// Runs once, before the first use of any MyPath member, and fills all four tables. Any
        /// Environment or Application value used here is captured at that moment and is not read
        /// again.
        /// </summary>
        static MyPath()
        {

            // These folder names form the last segment of each variant's program-data, user-data,
            // documents and default license folders.
            string KeyMag_CompanyDir = "KeyMagic pro";
            string KeyNav_CompanyDir = "Key Navigator";

            // Holds shared extensions, prefixes, file names, cloud folders and local folders.
            // Several ids hold the same value: all four database extensions are ".dksdb" and most
            // local paths are Application.StartupPath. File_StartupExeConfig becomes the running
            // executable's file name plus ".config", for example "KeyMagPro.exe.config". The
            // current-version solution path reads MyVers.Vers_Exe, so MyVers is initialized here.
            dict = new MyDictionary<PathItemID, string> {
                    { PathItemID.Host_Ftp,                                        @"ftp://downloads.example" },
                    { PathItemID.Host_Smtp,                                       @"host216.checkdomain.de"},
                    { PathItemID.Host_Https,                                      @"https://downloads.example" },

                    { PathItemID.DotExt_Exe,                                      ".exe" },
                    { PathItemID.DotExt_Zip,                                      ".zip" },
                    { PathItemID.DotExt_Pdf,                                      ".pdf" },
                    { PathItemID.DotExt_Txt,                                      ".txt" },
                    { PathItemID.DotExt_Txtdone,                                  ".txtdone" },
                    { PathItemID.DotExt_Excel,                                    ".xlsx" },
                    { PathItemID.DotExt_CustDataDb,                               ".dksdb" },
                    { PathItemID.DotExt_WndUserDataDb,                            ".dksdb" },
                    { PathItemID.DotExt_ArticleDb,                                ".dksdb" },
                    { PathItemID.DotExt_AppDataDb,                                ".dksdb" },
                    { PathItemID.DotExt_LicenseDb,                                ".maglic" },
                    { PathItemID.DotExt_Db,                                       ".dkdb" },
                    { PathItemID.DotExt_Kwd,                                      ".kwd" },

                    { PathItemID.Prefix_Setup,                                    "setup" },
                    { PathItemID.Prefix_Article,                                  "art" },
                    { PathItemID.Prefix_AppData,                                  "appdata" },
                    { PathItemID.Prefix_CustData,                                 "custdata" },
                    { PathItemID.Prefix_Help,                                     "help" },
                    { PathItemID.Prefix_HelpDE,                                   "helpDE" },
                    { PathItemID.Prefix_HelpFR,                                   "helpFR" },
                    { PathItemID.Prefix_HelpIT,                                   "helpIT" },
                    { PathItemID.Prefix_HelpEN,                                   "helpEN" },
                    { PathItemID.Prefix_HelpKWD,                                  "helpkwd" },
                    { PathItemID.Prefix_License,                                  "lic" },
                    { PathItemID.Prefix_ReleaseNotesDE,                           "releaseNotesDE" },
                    { PathItemID.Prefix_ReleaseNotesFR,                           "releaseNotesFR" },
                    { PathItemID.Prefix_ReleaseNotesIT,                           "releaseNotesIT" },
                    { PathItemID.Prefix_ReleaseNotesEN,                           "releaseNotesEN" },

                    { PathItemID.File_SetupZip,                                   "Setup.zip" },
                    { PathItemID.File_SetupExe,                                   "Setup.exe" },

                    { PathItemID.File_DataBaseDll,                                "VistaDB.6.dll" },
                    { PathItemID.File_CodeGenDll,                                 "CodeGen.dll" },
                    { PathItemID.File_LicenseAutoTxt,                             "_k7s15.txt" },
                    { PathItemID.File_LicenseManualTxt,                           "License.txt" },
                    { PathItemID.File_LicenseNewArchiveEntryTxt,                  "lic.txt" },
                    { PathItemID.File_WndUserData,                                "WndUserData" },
                    { PathItemID.File_StartupExeConfig,                           Path.GetFileName(Application.ExecutablePath) + ".config"},

                    { PathItemID.File_Config,                                     "Config.txt" },

                    { PathItemID.File_LicAgree_de_pdf,                            "LicenseAgreement_DE.pdf" },
                    { PathItemID.File_LicAgree_fr_pdf,                            "LicenseAgreement_FR.pdf" },
                    { PathItemID.File_LicAgree_it_pdf,                            "LicenseAgreement_IT.pdf" },
                    { PathItemID.File_LicAgree_en_pdf,                            "LicenseAgreement_EN.pdf" },
                    { PathItemID.File_LicAgree_de_rtf,                            "LicenseAgreement_DE.rtf" },
                    { PathItemID.File_LicAgree_fr_rtf,                            "LicenseAgreement_FR.rtf" },
                    { PathItemID.File_LicAgree_it_rtf,                            "LicenseAgreement_IT.rtf" },
                    { PathItemID.File_LicAgree_en_rtf,                            "LicenseAgreement_EN.rtf" },
                    { PathItemID.File_LicenseOrder,                               "LicenseOrder.txt" },

                    { PathItemID.File_BouncyCastle_CryptographyDll,               "BouncyCastle.Cryptography.dll" },
                    { PathItemID.File_FluentFTPDll,                               "FluentFTP.dll" },
                    { PathItemID.File_Microsoft_Bcl_AsyncInterfacesDll,           "Microsoft.Bcl.AsyncInterfaces.dll" },
                    { PathItemID.File_Microsoft_Extensions_DependencyInjection_AbstractionsDll, "Microsoft.Extensions.DependencyInjection.Abstractions.dll" },
                    { PathItemID.File_Microsoft_Extensions_Logging_AbstractionsDll, "Microsoft.Extensions.Logging.Abstractions.dll" },
                    { PathItemID.File_System_Diagnostics_DiagnosticSourceDLL, "System.Diagnostics.DiagnosticSource.dll" },
                    { PathItemID.File_Renci_SshNetDll,                            "Renci.SshNet.dll" },
                    { PathItemID.File_System_BuffersDll,                          "System.Buffers.dll" },
                    { PathItemID.File_System_Formats_Asn1Dll,                     "System.Formats.Asn1.dll" },
                    { PathItemID.File_System_MemoryDll,                           "System.Memory.dll" },
                    { PathItemID.File_System_Numerics_VectorsDll,                 "System.Numerics.Vectors.dll" },
                    { PathItemID.File_System_Runtime_CompilerServices_UnsafeDll,  "System.Runtime.CompilerServices.Unsafe.dll" },
                    { PathItemID.File_System_Threading_Tasks_ExtensionsDll,       "System.Threading.Tasks.Extensions.dll" },
                    { PathItemID.File_System_ValueTupleDll,                       "System.ValueTuple.dll" },

                    { PathItemID.Directory_Backup,                                 Backup },

                    // Cloud -----------------------------------------
                    { PathItemID.PathCloud_Customer2,                             "/htdocs/customer/2" },
                    { PathItemID.PathCloud_Article2,                              "/htdocs/customer/2/article/" },
                    { PathItemID.PathCloud_License2,                              "/htdocs/customer/2/license/" },
                    { PathItemID.PathCloud_RenraraArticleOld,                    "/htdocs/customer/2/renrara/article_old/" },
                    { PathItemID.PathCloud_RenraraArticleNew,                    "/htdocs/customer/2/renrara/article_new/" },

                    { PathItemID.PathCloud_LicenseDataNew2,                       "/htdocs/customer/2/license/data/new/" },
                    { PathItemID.PathCloud_LicenseDataOld2,                       "/htdocs/customer/2/license/data/old/" },
                    { PathItemID.PathCloud_LicenseArchive2,                       "/htdocs/customer/2/license/archive/" },
                    { PathItemID.PathCloud_LicenseOrder2,                         "/htdocs/customer/2/license/order/" },

                    // Local -----------------------------------------

                    { PathItemID.PathLocal_DataBase,                              Application.StartupPath },
                    { PathItemID.PathLocal_LicenseManual,                         Application.StartupPath },
                    { PathItemID.PathLocal_GodeGen,                               Application.StartupPath },
                    { PathItemID.PathLocal_Prog,                                  Application.StartupPath },

                    { PathItemID.PathLocal_Config,                                Application.StartupPath },

                    { PathItemID.PathLocal_SolutionBuilder_Data_Article,          Path.Combine(SolutionBuilder, @"Data\Article") },

                    { PathItemID.PathLocal_SolutionMain_CurrentVers_KeyMagic,     Path.Combine(SolutionMainParent, MyVers.Vers_Exe.ToString(), KeyMagic) },

                    { PathItemID.PathLocal_Tools,                                 Application.StartupPath },
                };

            // The KeyMag and KeyNav tables add the same 18 keys with variant-specific values. An
            // id therefore resolves for both variants or for neither, and a key added to one table
            // has to be added to the other.
            var local = new MyDictionary<PathItemID, string>();
            local.Add(PathItemID.FileCloud_Index,                               "index_keymag.txt");
            local.Add(PathItemID.File_ProgExe,                                  "KeyMagPro.exe");
            local.Add(PathItemID.File_IconDbIco,                                "KeyMagPro_db.ico");
            local.Add(PathItemID.File_IconKwdIco,                               "KeyMagPro_kwd.ico");
            local.Add(PathItemID.PathCloud_Help2,                               "/htdocs/customer/2/help/keymag/");
            local.Add(PathItemID.PathCloud_AppData2,                            "/htdocs/customer/2/appdata/keymag/");
            local.Add(PathItemID.PathCloud_Setup,                               "/htdocs/customer/setup/keymag/");
            // Per-variant scratch folder under the system temp directory, such as
            // %TEMP%\keymagpro.
            local.Add(PathItemID.PathLocal_Tmp,                                 Path.Combine(Path.GetTempPath(),                    "keymagpro"));
            local.Add(PathItemID.PathLocal_SolutionBuilder_AppData,             Path.Combine(SolutionBuilder, @"New_Data\AppData\KeyMag"));
            local.Add(PathItemID.PathLocal_SolutionBuilder_Help,                Path.Combine(SolutionBuilder, @"New_Data\Help\KeyMag"));
            // Relative subfolders with a trailing backslash. FormatPath_SolutionMain_Binaries_X86
            // and _AnyCPU append them to a versioned solution root, so they must stay relative or
            // Path.Combine would drop that root.
            local.Add(PathItemID.PathLocal_SolutionMain_SubDir_Binaries_X86,    @"KeyMagic\bin\x86\Release_KM\");
            local.Add(PathItemID.PathLocal_SolutionMain_SubDir_Binaries_AnyCPU, @"KeyMagic\bin\AnyCPU\Release_KM\");

            // Falls back to the 32-bit Program Files folder plus the variant's folder name.
            // PathAndFile_DefaultLicenseManualTxtX86 looks there for License.txt.
            local.Add(PathItemID.PathLocal_DefaultLicenseManualX86,             Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),  KeyMag_CompanyDir));
            local.Add(PathItemID.PathLocal_CommonAppData,                       Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), KeyMag_CompanyDir));
            local.Add(PathItemID.PathLocal_CommonUserData,                      Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),         KeyMag_CompanyDir));
            // Nests Backup under the variant's documents folder, e.g. Documents\KeyMagic
            // pro\Backup.
            local.Add(PathItemID.PathLocal_UserBackup,                          Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),         KeyMag_CompanyDir, Backup));
            local.Add(PathItemID.PathLocal_UserData,                            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),  KeyMag_CompanyDir));
            // Path.Combine with one argument returns it unchanged, so this is the bare documents
            // folder and is the same for both variants.
            local.Add(PathItemID.PathLocal_Documents,                           Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal)));

            // From here `local` is reused for the next table, so the finished KeyMag table must be
            // stored first.
            dictKeyMag = local;

            //-----------------------------------------------------------------------

            local = new MyDictionary<PathItemID, string>();
            local.Add(PathItemID.FileCloud_Index,                               "index_keynav.txt");
            local.Add(PathItemID.File_ProgExe,                                  "KeyNav.exe");
            local.Add(PathItemID.File_IconDbIco,                                "KeyNav_db.ico");
            local.Add(PathItemID.File_IconKwdIco,                               "KeyNav_kwd.ico");
            local.Add(PathItemID.PathCloud_Help2,                               "/htdocs/customer/2/help/keynav/");
            local.Add(PathItemID.PathCloud_AppData2,                            "/htdocs/customer/2/appdata/keynav/");
            local.Add(PathItemID.PathCloud_Setup,                               "/htdocs/customer/setup/keynav/");
            local.Add(PathItemID.PathLocal_Tmp,                                 Path.Combine(Path.GetTempPath(),                    "keynav"));
            local.Add(PathItemID.PathLocal_SolutionBuilder_AppData,             Path.Combine(SolutionBuilder, @"New_Data\AppData\KeyNav"));
            local.Add(PathItemID.PathLocal_SolutionBuilder_Help,                Path.Combine(SolutionBuilder, @"New_Data\Help\KeyNav"));
            // The KeyNav binaries also live under the KeyMagic project folder. Only the build
            // configuration folder differs: Release_DK instead of Release_KM.
            local.Add(PathItemID.PathLocal_SolutionMain_SubDir_Binaries_X86,    @"KeyMagic\bin\x86\Release_DK\");
            local.Add(PathItemID.PathLocal_SolutionMain_SubDir_Binaries_AnyCPU, @"KeyMagic\bin\AnyCPU\Release_DK\");

            local.Add(PathItemID.PathLocal_DefaultLicenseManualX86,             Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),  KeyNav_CompanyDir));
            local.Add(PathItemID.PathLocal_CommonAppData,                       Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), KeyNav_CompanyDir));
            local.Add(PathItemID.PathLocal_CommonUserData,                      Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),         KeyNav_CompanyDir));
            local.Add(PathItemID.PathLocal_UserBackup,                          Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),         KeyNav_CompanyDir, Backup));
            local.Add(PathItemID.PathLocal_UserData,                            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),  KeyNav_CompanyDir));
            local.Add(PathItemID.PathLocal_Documents,                           Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal)));

            dictKeyNav = local;

            //-----------------------------------------------------------------------

            local = new MyDictionary<PathItemID, string>();
            local.Add(PathItemID.PathCloud_Setup,                               "/htdocs/customer/setup/keymagic/");

            // Only the cloud setup folder differs for the old variant. Other ids asked for with
            // PathFlag.KeyMagOld do not resolve.
            dictKeyMagOld = local;
        }

        #endregion

        #region public string LoadConfig() ################################

        /// <summary>
        /// Reads Config.txt from the program folder. HOSTHTTPS and HOSTSMTP lines replace the
        /// shared host entries. The four path keys in the local map replace that folder in both
        /// variant tables and create the folder. It returns null when the file is missing or was
        /// read without error, and the exception message otherwise. Call it before any code that
        /// uses these folders; values read earlier are not updated.
        /// </summary>
        public static string LoadConfig()
        {
            try
            {
                // Datei vorhanden?
                if (!File.Exists(PathAndFile_Config))
                {
                    // A missing file is not an error. p_HasConfig stays unset and every default
                    // from the static constructor stays in place.
                    return null;
                }

                // ok, wurde geladen
                MyEnvironment.p_HasConfig = true;

                // alle zu ersetzenden Pfade
                var dict = new MyDictionary<string, PathItemID>
                {
                    { "COMMONAPPDATA",   PathItemID.PathLocal_CommonAppData },
                    { "COMMONUSERDATA",  PathItemID.PathLocal_CommonUserData },
                    { "USERDATA",        PathItemID.PathLocal_UserData },
                    { "USERBACKUP",      PathItemID.PathLocal_UserBackup },
                };

                // Datei 'Config.txt' einlesen
                var file = File.ReadAllLines(PathAndFile_Config);

                // durch alle Dateizeilen gehen
                foreach (var line in new MyList<string>(file))
                {
                    // trimmen
                    var trim = line.Trim();
                    // Blank or whitespace-only lines are ignored.
                    if (trim.Length == 0) continue;

                    // Pfad-Werte setzen
                    var split = trim.Split(new char[] { '=' });
                    // Only "KEY=VALUE" lines with exactly one '=' are used. A value that itself
                    // contains '=' splits into three or more parts, and that line is silently
                    // skipped, as is a line without '='.
                    if (split.Length == 2)
                    {
                        // Schlüssel trimmen und in Großbuchstaben
                        var key = split[0].Trim().ToUpper();
                        // The key was trimmed and uppercased, so "hostHttps = x" matches as well.
                        // The value is only trimmed, so its case is kept.
                        if (key == "HOSTHTTPS")
                        {
                            // Qualified with MyPath because the local map named dict hides the
                            // static field inside this method.
                            MyPath.dict[PathItemID.Host_Https] = split[1].Trim();
                        }
                        else if (key == "HOSTSMTP")
                        {
                            MyPath.dict[PathItemID.Host_Smtp] = split[1].Trim();
                        }
                        else if (dict.TryGetValue(key, out var pathItem))
                        {
                            // Werte des Pfades setzen
                            var val = split[1].Trim();
                            // Written to both variant tables so the override holds whichever
                            // variant Get later selects.
                            dictKeyMag[pathItem] = val;
                            dictKeyNav[pathItem] = val;
                            // wenns den Ordner noch nicht gibt, dann anlegen ...
                            Directory.CreateDirectory(val);
                        }
                    }
                }

                // Reached after all lines were processed, including when no line matched any key.
                return null;
            }
            catch (Exception e)
            {
                // Lines processed before the failing one, including folders already created, stay
                // in effect. Only the message is returned to the caller.
                return e.Message;
            }
        }

        #endregion

        #region Shortcuts #############################################################################

        /// <summary>
        /// Each shortcut looks up its table on every access, so a host or folder changed by
        /// LoadConfig shows up at the next read.
        /// </summary>
        public static string HostHTTPS => dict[PathItemID.Host_Https];
        public static string HostFTP => dict[PathItemID.Host_Ftp];
        public static string HostSMTP => dict[PathItemID.Host_Smtp];
        public static string FileSetupZip => dict[PathItemID.File_SetupZip];
        /// <summary>
        /// Joins the name and the extension, giving "WndUserData.dksdb".
        /// </summary>
        public static string FileWndUserDataDksdb => dict[PathItemID.File_WndUserData] + dict[PathItemID.DotExt_WndUserDataDb];
        public static string FileLicenseArchiveEntryTxt => dict[PathItemID.File_LicenseNewArchiveEntryTxt];

        public static string File_LicAgree_de_pdf => dict[PathItemID.File_LicAgree_de_pdf];
        public static string File_LicAgree_fr_pdf => dict[PathItemID.File_LicAgree_fr_pdf];
        public static string File_LicAgree_it_pdf => dict[PathItemID.File_LicAgree_it_pdf];
        public static string File_LicAgree_en_pdf => dict[PathItemID.File_LicAgree_en_pdf];

        public static string File_LicAgree_de_rtf => dict[PathItemID.File_LicAgree_de_rtf];
        public static string File_LicAgree_fr_rtf => dict[PathItemID.File_LicAgree_fr_rtf];
        public static string File_LicAgree_it_rtf => dict[PathItemID.File_LicAgree_it_rtf];
        public static string File_LicAgree_en_rtf => dict[PathItemID.File_LicAgree_en_rtf];

        public static string File_Config => dict[PathItemID.File_Config];

        public static string FileDataBaseDll => dict[PathItemID.File_DataBaseDll];
        /// <summary>
        /// The one-argument Get uses the current program variant. PathLocal_DataBase is an entry of
        /// the shared table, which yields the program folder.
        /// </summary>
        public static string Path_DataBase => Get(PathItemID.PathLocal_DataBase).LocalPathAndFile;

        /// <summary>
        /// These five properties all resolve the same id, so they return the same variant
        /// program-data folder, e.g. the common application data folder plus "KeyMagic pro".
        /// </summary>
        public static string Path_LicenseAgreement => Get(PathItemID.PathLocal_CommonAppData).LocalPathAndFile;

        public static string Path_CommonAppData => Get(PathItemID.PathLocal_CommonAppData).LocalPathAndFile;
        public static string Path_Article => Get(PathItemID.PathLocal_CommonAppData).LocalPathAndFile;
        public static string Path_Help => Get(PathItemID.PathLocal_CommonAppData).LocalPathAndFile;
        public static string Path_ReleaseNotes => Get(PathItemID.PathLocal_CommonAppData).LocalPathAndFile;
        /// <summary>
        /// With PathFlag.None no variant table can match, so only ids with the base class bit
        /// resolve here.
        /// </summary>
        public static string Path_Prog => Get(PathFlag.None, PathItemID.PathLocal_Prog).LocalPathAndFile;
        /// <summary>
        /// Reads the shared table directly instead of going through Get. It returns the same
        /// program folder value as Path_Prog.
        /// </summary>
        public static string Path_Config => dict[PathItemID.PathLocal_Prog];

        public static string Path_SolutionMain_CurrentVers_KeyMagic => Get(PathFlag.None, PathItemID.PathLocal_SolutionMain_CurrentVers_KeyMagic).LocalPathAndFile;

        /// <summary>
        /// Gives the program folder plus "VistaDB.6.dll".
        /// </summary>
        public static string PathAndFile_DataBaseDll => Get(PathFlag.None, PathItemID.PathLocal_DataBase, PathItemID.File_DataBaseDll).LocalPathAndFile;
        public static string PathAndFile_LicenseAutoTxt => Get(PathItemID.PathLocal_CommonAppData, PathItemID.File_LicenseAutoTxt).LocalPathAndFile;
        public static string PathAndFile_LicenseManualTxt => Get(PathFlag.None, PathItemID.PathLocal_LicenseManual, PathItemID.File_LicenseManualTxt).LocalPathAndFile;
        public static string PathAndFile_DefaultLicenseManualTxtX86 => Get(PathItemID.PathLocal_DefaultLicenseManualX86, PathItemID.File_LicenseManualTxt).LocalPathAndFile;
        /// <summary>
        /// The config file always sits in the program folder, because both ids come from the shared
        /// table and LoadConfig changes neither of them.
        /// </summary>
        public static string PathAndFile_Config => Get(PathFlag.None, PathItemID.PathLocal_Prog, PathItemID.File_Config).LocalPathAndFile;
        public static MyPathRes PathAndFile_License2 => Get(new object[] { PathItemID.PathCloud_License2, FormatFileName_LicZip(Prefix_License, new Version(1, 0, 4, 0), new Version(0, 0, 0, 1)) });

        public static string DotExtExe => dict[PathItemID.DotExt_Exe];
        public static string DotExtZip => dict[PathItemID.DotExt_Zip];
        public static string DotExtPdf => dict[PathItemID.DotExt_Pdf];
        public static string DotExtExcel => dict[PathItemID.DotExt_Excel];
        public static string DotExtTxt => dict[PathItemID.DotExt_Txt];
        public static string DotExtTxtdone => dict[PathItemID.DotExt_Txtdone];
        public static string DotExtCustDataDb => dict[PathItemID.DotExt_CustDataDb];
        public static string DotExtArticleDb => dict[PathItemID.DotExt_ArticleDb];
        public static string DotExtAppDataDb => dict[PathItemID.DotExt_AppDataDb];

        public static string DotExtDb => dict[PathItemID.DotExt_Db];
        /// <summary>
        /// Strips the leading dot: ".dkdb" becomes "dkdb". ExtKwd below does the same for ".kwd".
        /// </summary>
        public static string ExtDb => DotExtDb.TrimStart(new char[] { '.' });

        public static string DotExtKwd => dict[PathItemID.DotExt_Kwd];
        public static string ExtKwd => DotExtKwd.TrimStart(new char[] { '.' });

        public static string Prefix_Setup => dict[PathItemID.Prefix_Setup];
        public static string Prefix_Article => dict[PathItemID.Prefix_Article];
        public static string Prefix_AppData => dict[PathItemID.Prefix_AppData];
        public static string Prefix_CustData => dict[PathItemID.Prefix_CustData];
        public static string Prefix_Help => dict[PathItemID.Prefix_Help];
        public static string Prefix_HelpDE => dict[PathItemID.Prefix_HelpDE];
        public static string Prefix_HelpFR => dict[PathItemID.Prefix_HelpFR];
        public static string Prefix_HelpIT => dict[PathItemID.Prefix_HelpIT];
        public static string Prefix_HelpEN => dict[PathItemID.Prefix_HelpEN];
        public static string Prefix_Helpkwd => dict[PathItemID.Prefix_HelpKWD];

        public static string Prefix_License => dict[PathItemID.Prefix_License];
        public static string Prefix_ReleaseNotesDE => dict[PathItemID.Prefix_ReleaseNotesDE];
        public static string Prefix_ReleaseNotesFR => dict[PathItemID.Prefix_ReleaseNotesFR];
        public static string Prefix_ReleaseNotesIT => dict[PathItemID.Prefix_ReleaseNotesIT];
        public static string Prefix_ReleaseNotesEN => dict[PathItemID.Prefix_ReleaseNotesEN];

        #endregion

        #region Behind Helpers ########################################################################

        /// <summary>
        /// An id belongs to a class only when every bit of that class mask is set in it.
        /// </summary>
        static bool IsClass_Base(PathItemID id)     => (id & PathItemID._classBase)     == PathItemID._classBase;
        static bool IsClass_KeyMag(PathItemID id)   => (id & PathItemID._classKeyMag)   == PathItemID._classKeyMag;
        static bool IsClass_KeyNav(PathItemID id)   => (id & PathItemID._classKeyNav)   == PathItemID._classKeyNav;
        static bool IsClass_KeyMagOld(PathItemID id) => (id & PathItemID._classKeyMagOld) == PathItemID._classKeyMagOld;

        static bool IsFlagSet_KeyMag(PathFlag flag) => (flag & PathFlag.KeyMag) == PathFlag.KeyMag;
        static bool IsFlagSet_KeyNav(PathFlag flag) => (flag & PathFlag.KeyNav) == PathFlag.KeyNav;
        static bool IsFlagSet_KeyMagOld(PathFlag flag) => (flag & PathFlag.KeyMagOld) == PathFlag.KeyMagOld;

        static bool IsBase(PathItemID id) => IsClass_Base(id);
        /// <summary>
        /// Both sides must agree: the caller's flag must enable the variant and the id must carry
        /// that variant's class bit.
        /// </summary>
        static bool IsKeyMag(PathFlag flag, PathItemID id) => IsFlagSet_KeyMag(flag) && IsClass_KeyMag(id);
        static bool IsKeyNav(PathFlag flag, PathItemID id) => IsFlagSet_KeyNav(flag) && IsClass_KeyNav(id);
        static bool IsKeyMagOld(PathFlag flag, PathItemID id) => IsFlagSet_KeyMagOld(flag) && IsClass_KeyMagOld(id);

        #endregion

        public static string FormatPath_SolutionMain(Version vers)
        {
            return Get(PathFlag.None, SolutionMainParent, vers.ToString()).LocalPathAndFile;
        }

        public static string FormatPath_SolutionMain_Binaries_X86(ProgVariant progVariant, Version vers)
        {
            return Get(progVariant, FormatPath_SolutionMain(vers), PathItemID.PathLocal_SolutionMain_SubDir_Binaries_X86).LocalPathAndFile;
        }

        public static string FormatPath_SolutionMain_Binaries_AnyCPU(ProgVariant progVariant, Version vers)
        {
            return Get(progVariant, FormatPath_SolutionMain(vers), PathItemID.PathLocal_SolutionMain_SubDir_Binaries_AnyCPU).LocalPathAndFile;
        }

        // Erzeugt "X_X.X.X.X_Y.Y.Y.Y.Z", zB "Setup_1.0.0.1_1.0.3.5.zip" oder "Lic_0.5.0.5_0.5.0.0" ohne dotExt.
        public static string FormatFileName_Prefix_Vers_Vers_DotExt(string prefix, Version versMinProg, Version vers, string dotExt)
        {
            // ToString(4) throws ArgumentException for a Version built with fewer than four
            // components, so both versions must define all four.
            return $"{prefix}_{versMinProg.ToString(4)}_{vers.ToString(4)}{dotExt}";
        }

        public static string FormatFileName_LicData(DateTime dt, string dotExt)
        {
            // Gives machine name, "_lic_", then a timestamp with a dot between date parts and
            // dashes between time parts down to milliseconds, then dotExt. For a machine "PC1"
            // this has the form "PC1_lic_yyyy.MM.dd HH-mm-ss.fff.txt".
            return $"{Environment.MachineName}_{Prefix_License}_{dt.ToString("yyyy.MM.dd HH-mm-ss.fff")}{dotExt}";
        }

        public static string FormatFileName_LicZip(string prefix, Version minProgVers, Version vers)
        {
            // Same shape as FormatFileName_Prefix_Vers_Vers_DotExt with the shared ".zip"
            // extension fixed. It has the same need for four-component versions.
            return $"{prefix}_{minProgVers.ToString(4)}_{vers.ToString(4)}{dict[PathItemID.DotExt_Zip]}";
        }


        public static string FormatFileName_LicenseOrder(DateTime dt)
        {
            // A timestamp down to the second, followed by a new GUID. Two orders created in the
            // same second still get distinct names, and each call returns a different name even
            // for the same dt.
            return $"{dt.Year}.{dt.Month:00}.{dt.Day:00}-{dt.Hour:00}.{dt.Minute:00}.{dt.Second:00}_{Guid.NewGuid()}.txt";
        }

        public static string FormatFileName_CustomerDataBackup(string fileNameWithoutExt, DateTime dt)
        {
            // For fileNameWithoutExt "Shop" this gives "Shop [yyyy-MM-dd HH-mm].backup.dksdb". The
            // time has minute resolution, so two backups in the same minute get the same name.
            return $"{fileNameWithoutExt} [{dt.ToString("yyyy-MM-dd HH-mm")}].{Backup.ToLower()}{dict[PathItemID.DotExt_CustDataDb]}";
        }

        public static string FormatFileName_WndUserData(DateTime dt)
        {
            // Builds "WndUserData [yyyy-MM-dd HH-mm].backup.dksdb". TryParse_WndUserData takes
            // this exact layout apart, so the two methods must change together.
            return $"{dict[PathItemID.File_WndUserData]} [{dt.ToString("yyyy-MM-dd HH-mm")}].{Backup.ToLower()}{dict[PathItemID.DotExt_WndUserDataDb]}";
        }

        /// <summary>
        /// Only the file-name part is checked; the folder is ignored. The split on " [", "]" and
        /// "." drops the empty piece between "]" and ".". A name with any extra dot or bracket
        /// gives a different part count and is rejected. The name and the extension are compared
        /// case-sensitively, the backup part is not. If the date step fails, TryParseExact has
        /// already overwritten dt; if a later step fails, dt holds the parsed date. Callers should
        /// rely on the returned bool only.
        /// </summary>
        public static bool TryParse_WndUserData(string pathAndFileName, out DateTime dt)
        {
            // wenn nicht parsebar
            dt = DateTime.MaxValue;

            // WndUserData [2021-08-10 11-39].backup.dksdb
            var name = Path.GetFileName(pathAndFileName);

            // WndUserData | 2021-08-10 11-39 | backup | dksdb
            var split = name.Split(new string[] { " [", "]", "." }, StringSplitOptions.RemoveEmptyEntries);

            // genau 4 Parts
            if (split.Length != 4) return false;

            // 1. Part
            if (split[0] != dict[PathItemID.File_WndUserData]) return false;

            // 2. Part soll DateTime sein
            if (!DateTime.TryParseExact(split[1], "yyyy-MM-dd HH-mm", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dt)) return false;

            // 3. Part
            if (!string.Equals(split[2], Backup, StringComparison.OrdinalIgnoreCase)) return false;

            // Extension
            if (split[3] != dict[PathItemID.DotExt_WndUserDataDb].TrimStart(new char[] { '.' })) return false;

            // All four parts matched, and dt holds the minute-resolution timestamp from the name.
            return true;
        }

        /// <summary>
        /// Returns a new list of the 14 library DLL ids each time, so a caller may change it
        /// without affecting other callers.
        /// </summary>
        public static MyList<PathItemID> GetTools()
        {
            return new MyList<PathItemID>(new PathItemID[] {
                PathItemID.File_BouncyCastle_CryptographyDll,
                PathItemID.File_FluentFTPDll,
                PathItemID.File_Microsoft_Bcl_AsyncInterfacesDll,
                PathItemID.File_Microsoft_Extensions_DependencyInjection_AbstractionsDll,
                PathItemID.File_Microsoft_Extensions_Logging_AbstractionsDll,
                PathItemID.File_System_Diagnostics_DiagnosticSourceDLL,
                PathItemID.File_Renci_SshNetDll,
                PathItemID.File_System_BuffersDll,
                PathItemID.File_System_Formats_Asn1Dll,
                PathItemID.File_System_MemoryDll,
                PathItemID.File_System_Numerics_VectorsDll,
                PathItemID.File_System_Runtime_CompilerServices_UnsafeDll,
                PathItemID.File_System_Threading_Tasks_ExtensionsDll,
                PathItemID.File_System_ValueTupleDll,
            });
        }


        /// <summary>
        /// Maps the program variant to the matching lookup flag. Any other value is reported
        /// through the debug message box and treated as KeyNav.
        /// </summary>
        private static PathFlag ProgVariant2Flag(ProgVariant progVariant)
        {
            switch (progVariant)
            {
                case ProgVariant.KeyNav:    return PathFlag.KeyNav;
                case ProgVariant.KeyMag:    return PathFlag.KeyMag;
                default:                    MyEnvironment.ShowDebugMsgBox(); return PathFlag.KeyNav;
            }
        }

        /// <summary>
        /// Uses the process-wide variant from MyDefines.m_ProgVariant. A single PathItemID argument
        /// ends up here because it converts neither to PathFlag nor to ProgVariant.
        /// </summary>
        public static MyPathRes Get(params object[] objs)
        {
            return Get(ProgVariant2Flag(MyDefines.m_ProgVariant), objs);
        }

        /// <summary>
        /// Lets a caller build a path for a variant other than the running one, as the solution
        /// binary paths do.
        /// </summary>
        public static MyPathRes Get(ProgVariant progVariant, params object[] objs)
        {
            return Get(ProgVariant2Flag(progVariant), objs);
        }

        /// <summary>
        /// Each argument adds one segment: a PathItemID is looked up, a string is used as is.
        /// Segments that are null, empty or whitespace are left out, then all segments go to
        /// Path.Combine. Because Path.Combine restarts at any rooted segment, an absolute path
        /// placed after others replaces everything before it.
        /// </summary>
        public static MyPathRes Get(PathFlag flag, params object[] objs)
        {
            var list = new MyList<string>();

            string item = null;

            // für alle objs
            foreach (var obj in objs)
            {
                // wenn invalid
                if (obj == null)
                {
                    // A null argument is reported through the debug message box.
                    MyEnvironment.ShowDebugMsgBox();
                }
                else
                {
                    // Typ sichern
                    var type = obj.GetType();

                    // The shared table is checked first, so an id with the base bit is never
                    // looked up in a variant table. After that, the first variant whose flag and
                    // class bit both match wins.
                    if (type == typeof(PathItemID))
                    {
                        // PathItemID konvertieren
                        var id = (PathItemID)obj;

                        // wenn base ...
                        if (IsBase(id))         item = dict[id];
                        // wenn für KeyMag und KeyMag Flag ...
                        else if (IsKeyMag(flag, id))        item = dictKeyMag[id];
                        // wenn für KeyNav und KeyNav Flag ...
                        else if (IsKeyNav(flag, id))        item = dictKeyNav[id];
                        // wenn KeyMagOld und KeyMagOld Flag ...
                        else if (IsKeyMagOld(flag, id)) item = dictKeyMagOld[id];
                        // sonst ist bisher kein Wert erkannt worden
                        else                                MyEnvironment.ShowDebugMsgBox(); // Hier fehlt vllt der passende Key in den entsprechenden Dictionaries
                    }
                    else if (type == typeof(string))
                    {
                        // String konvertieren
                        item = (string)obj;
                    }
                    else
                    {
                        // Only PathItemID and string arguments are supported. Numbers, Version
                        // objects and other types are reported here instead of being converted.
                        MyEnvironment.ShowDebugMsgBox();
                    }
                }

                // wenn Item erkannt wurde -> an list anhängen
                if (!string.IsNullOrWhiteSpace(item)) list.Add(item);
            }

            // With no usable segments Path.Combine returns an empty string, so the result then
            // wraps "".
            return new MyPathRes(Path.Combine(list.ToArray()));
        }

    }

    //##########################################################################################

    public static class MyVers
    {
        /// <summary>
        /// Taken from the assembly that contains MyVers. It also names the current-version solution
        /// folder in MyPath.
        /// </summary>
        public static Version Vers_Exe { get; } = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
        public static Version Vers_VistaDB { get; } = new Version("6.6.2.0");

        public static Version Vers_DB { get; } = new Version("1.0.0.0");

        public static Version Vers_ProgSettDB { get; } = new Version("1.0.1.0");

        public static Version Vers_WndUserSettDB { get; } = new Version("1.0.0.0");
        /// <summary>
        /// The only settable version in this class. All the others are fixed when the type
        /// initializes.
        /// </summary>
        public static Version Vers_ArticleDB { get; set; } = new Version("0.0.0.0");

        /// <summary>
        /// Fixed minimum article database version, written as 0.0.0.51.
        /// </summary>
        public static Version Vers_MinArticleDB { get; } = new Version("0.0.0.51");

        #region public static Version IncrementRevision(Version vers) ##############################################################

        public static Version IncrementRevision(Version vers)
        {
            return new Version(vers.Major, vers.Minor, vers.Build, vers.Revision + 1);
        }

        #endregion
    }
}
