/*
 * Represents one selectable UI language and serves as the program's front end for string lookup.
 * Each MyCult holds its culture name, flags and per-language startup items, and it creates a
 * ResourceManager for its own culture resources on first use. The static GetStr, GetStr_Obj and
 * GetStr_Format overloads use MyCultureInfos.Current when no culture is given. They then go
 * through _GetStrSave and _GetStrOrNull, which send StrID values carrying the _Spec bit to
 * TryGetStr_Spec and all others to the resource file. StrID flag bits steer the handling: _Spec
 * marks computed strings, _Placeholder marks format templates and _LongShort marks "long@short"
 * pairs. MyCultureInfos.Init must have run before the static helpers are used, because they read
 * its Current culture and its lists.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Properties;
using KeyMagic.Sources.DataBase;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace KeyMagic.Sources
{
    /// <summary>
    /// MyCult does not override equality, so == between two instances compares references, which
    /// GetToolStripDropDown relies on when it marks the selected entry.
    /// </summary>
    public class MyCult
    {
        private CultID m_ID;
        private string m_CultureName;
        private string m_DispName;
        private ImgID m_ImgID;
        /// <summary>
        /// Bitmask read by IsFlagSet; MyCultureInfos.Init uses CultureFlag.Program to decide which
        /// cultures appear in the program language lists.
        /// </summary>
        private CultureFlag m_Flag;
        /// <summary>
        /// Created on first use by p_ResourceManager and kept for the life of this object.
        /// </summary>
        private ResourceManager _ResourceManager;

        public ArtLang p_ArticleLang { get; set; }
        /// <summary>
        /// Compared with CultureInfo.TwoLetterISOLanguageName in MyCultureInfos.Init when the full
        /// startup culture name has no match.
        /// </summary>
        public string p_TwoLetterLangName { get; set; }
        public string p_ThreeLetterLangName { get; set; }

        /// <summary>
        /// True only when every bit of Flag is set in m_Flag, not when just some of them are.
        /// </summary>
        public bool IsFlagSet(CultureFlag Flag) => (m_Flag & Flag) == Flag;

        /// <summary>
        /// Per-language startup items and the license file name are fixed at construction; cultures
        /// without documents of their own reuse another language's items, as set in
        /// MyCultureInfos.Init.
        /// </summary>
        public StartupItemType HelpStartupItemType { get; }
        public StartupItemType ReleaseNotesStartupItemType { get; }
        public StartupItemType ReleaseNotesLatestStartupItemType { get; }
        public string FileNameLicenseAgreement { get; }

        public MyCult(CultureFlag Flag, CultID ID, string dispName,
            string CultureName, string TwoLetterLangName, string ThreeLetterLangName,
            ImgID ImgID, ArtLang ArticleLang, StartupItemType helpStartupItemType,
            StartupItemType releaseNotesStartupItemType, StartupItemType releaseNotesLatestStartupItemType,
            string fileNameLicenseAgreement)
        {
            m_Flag = Flag;
            m_ID = ID;
            m_DispName = dispName;
            m_CultureName = CultureName;
            m_ImgID = ImgID;
            p_ArticleLang = ArticleLang;
            p_TwoLetterLangName = TwoLetterLangName;
            p_ThreeLetterLangName = ThreeLetterLangName;
            HelpStartupItemType = helpStartupItemType;
            ReleaseNotesStartupItemType = releaseNotesStartupItemType;
            ReleaseNotesLatestStartupItemType = releaseNotesLatestStartupItemType;
            FileNameLicenseAgreement = fileNameLicenseAgreement;
        }

        /// <summary>
        /// Builds combo box items in the sort order set by MyCultureInfos.Init, passing each MyCult
        /// itself as the first constructor argument. With AddUseProgCult the UseProgCult
        /// pseudo-entry comes first.
        /// </summary>
        public static MyList<MyComboBoxItem> NewComboBoxList_Program(bool AddUseProgCult)
        {
            MyList<MyComboBoxItem> list = new MyList<MyComboBoxItem>();
            foreach (MyCult cult in AddUseProgCult ? MyCultureInfos.List_ProgCult_And_UseProgCult : MyCultureInfos.List_ProgCult)
            {
                list.Add(new MyComboBoxItem(cult, cult.p_DisplayName, cult.p_Img));
            }
            return list;
        }

        /// <summary>
        /// Returns the CultID enum name, not the display name.
        /// </summary>
        public override string ToString() => p_ID.ToString();

        public CultID p_ID => m_ID;

        public string p_CultureName => m_CultureName;

        public ImgID p_ImgID => m_ImgID;
        /// <summary>
        /// Fetched from the image resources on every access.
        /// </summary>
        public Image p_Img => MyImageResource.GetImage(m_ImgID);
        /// <summary>
        /// Creates a new CultureInfo on every read; for UseProgCult the culture name is empty,
        /// which yields the invariant culture.
        /// </summary>
        public CultureInfo p_CultureInfo => new CultureInfo(p_CultureName);

        public ResourceManager p_ResourceManager
        {
            get
            {
                // The base name is built from the culture name, so de-CH looks for
                // KeyMagic.Properties.Culture_de-CH in this assembly; the ResourceManager
                // constructor does not load or check these resources.
                if (_ResourceManager == null)
                {
                    _ResourceManager = new ResourceManager(
                        $"KeyMagic.Properties.Culture_{p_CultureName}",
                        Assembly.GetExecutingAssembly());
                }
                return _ResourceManager;
            }
        }

        private const string _COPY_RIGHT = "Copyright";
        private const string _COPY_RIGHT_RENRARA = "© 2026 Example Security AG. All rights reserved.";

        private const string _URL = "www.product-support.example";
        private const string URL_Type_Help = "help";

        /// <summary>
        /// Computes the strings whose StrID carries the _Spec bit instead of reading them from
        /// resources. For any id without that bit, or without a case below, it returns false with s
        /// set to "?". Params is searched for a LocationID, which only the support contact cases
        /// use. Several cases call back into GetStr_Format and _GetStrSave, which reach this method
        /// again for nested _Spec ids such as FileName_Display.
        /// </summary>
        public bool TryGetStr_Spec(StrID id, out string s, params object[] Params)
        {
            s = null;

            if ((id & StrID._Spec) == StrID._Spec)
            {
                switch (id)
                {
                    case StrID.CopyRight:
                        s = _COPY_RIGHT;
                        break;

                    case StrID.CopyRightRenrara:
                        s = _COPY_RIGHT_RENRARA;
                        break;

                    case StrID.Support_Address1:
                    case StrID.Support_Address2:
                    case StrID.Support_EMail:
                    case StrID.Support_URL:
                        // The location comes from a LocationID in Params when one is present,
                        // otherwise from MyLocation.CurrentID; GetStr_Spec is the public way to
                        // pass one.
                        LocationID loc_id = LocationID.Unknown;
                        if (Params != null)
                        {
                            loc_id = Params.FindParam<LocationID>();
                        }

                        if (loc_id == LocationID.Unknown)
                        {
                            loc_id = MyLocation.CurrentID;
                        }

                        // Switzerland and every location not listed below share the first branch.
                        // The inner default labels give the Support_Address1 text, though only the
                        // four support ids can reach them.
                        switch (loc_id)
                        {
                            case LocationID.Switzerland:
                            default:
                                switch (id)
                                {
                                    default:
                                    case StrID.Support_Address1: s = "Example Consulting GmbH"; break;
                                    // The Web line is filled by a nested lookup of Support_URL,
                                    // and \r separates the lines of the address block.
                                    case StrID.Support_Address2: s = $"Example Security Consulting\rMusterstrasse 1\rCH-8000 Musterstadt\rTel:\t+41 00 000 00 00\rWeb:\t{_GetStrSave(StrID.Support_URL, GetStrFlag.NoDbgInfo)}"; break;
                                    // The e-mail address depends on the program variant only in
                                    // this branch.
                                    case StrID.Support_EMail: s = MyDefines.m_ProgVariant == ProgVariant.KeyMag ? "keymagic@support-ch.example" : "keynavigator@support-ch.example"; break;
                                    case StrID.Support_URL: s = "www.support-ch.example"; break;
                                }
                                break;
                                
                            case LocationID.Germany:
                            case LocationID.Netherlands:
                            case LocationID.Austria:
                                switch (id)
                                {
                                    default:
                                    case StrID.Support_Address1: s = "Max Mustermann"; break;
                                    case StrID.Support_Address2: s = $"Musterstrasse 1\rD-00000 Musterstadt\rTel:\t+49 00 000 00 000\rMobile:\t+49 000 000 00 00\rFax:\t+49 00 000 000 0000\rWeb:\t{_GetStrSave(StrID.Support_URL, GetStrFlag.NoDbgInfo)}"; break;
                                    case StrID.Support_EMail: s = "support@product-support.example"; break;
                                    case StrID.Support_URL: s = _URL; break;
                                }
                                break;

                            case LocationID.United_Kingdom:
                                switch (id)
                                {
                                    default:
                                    case StrID.Support_Address1: s = "Example (UK) Ltd"; break;
                                    case StrID.Support_Address2: s = $"Sample Road\rSampletown\rGB-Sampleshire AB1 2CD\rJohn Smith\rTel:\t+44 0000 000 000\rFax:\t+44 0000 000 000\rWeb:\t{_GetStrSave(StrID.Support_URL, GetStrFlag.NoDbgInfo)}"; break;
                                    case StrID.Support_EMail: s = "support@support-uk.example"; break;
                                    case StrID.Support_URL: s = "www.support-uk.example"; break;
                                }
                                break;
                        }
                        break;
                    case StrID.Vers_For_URL_Help:
                        AssemblyName name = Assembly.GetExecutingAssembly().GetName();
                        switch (id)
                        {
                            case StrID.Vers_For_URL_Help:
                                // The version comes from the executing assembly's version,
                                // formatted by Format_Version.
                                s = name.Version.Format_Version();
                                break;
                        }
                        break;

                    case StrID.Help_URL:
                        // StrID.Vers_For_URL_Help is passed as an argument and resolved by
                        // _GetStr_FormatSave. The result has the form
                        // <_URL>/type=help&vers=<version>&lang=de-CH&snr=<customer number>, where
                        // lang always comes from MyCultureInfos.Current.
                        s = GetStr_Format("{0}/type={1}&vers={2}&lang={3}&snr={4}", GetStrFlag.NoDbgInfo,
                            _URL, URL_Type_Help, StrID.Vers_For_URL_Help,
                            MyCultureInfos.Current.p_CultureName, MyLicLoader.Stat.CustNumber);
                        break;

                    case StrID.MainTitle:
                        string self = MyDefines.Name_Prog(MyDefines.m_ProgVariant);
                        // With a database open, the title shows the file name from
                        // FileName_Display; otherwise it shows the localized Vers label and the
                        // executable version.
                        if (DbM_Cluster.M.m_IsOpen)
                        {
                            s = GetStr_Format("{0} -  [{1}]", self, StrID.FileName_Display);
                        }
                        else
                        {
                            s = GetStr_Format("{0} -  [{1}: {2}]", self, StrID.Vers, MyVers.Vers_Exe);
                        }

                        break;

                    case StrID.FileName_Display:
                        if (DbM_Cluster.M.m_IsOpen)
                        {
                            // A temporary database has no file name of its own, so the localized
                            // UnNamed text is shown.
                            if (DbM_Cluster.M.m_IsTemp)
                            {
                                s = GetStr(StrID.UnNamed);
                            }
                            else
                            {
                                s = System.IO.Path.GetFileName(DbM_Cluster.M.m_FileName);
                                if (!string.IsNullOrEmpty(s))
                                {
                                    // Only the first letter is upper-cased, so alpha.db becomes
                                    // Alpha.db and the rest keeps its case.
                                    s = char.ToUpper(s[0]) + s.Substring(1);
                                }
                            }
                        }
                        else
                        {
                            s = string.Empty;
                        }
                        break;

                    case StrID.DlgFilter_New:
                    case StrID.DlgFilter_SaveAs:
                        // File dialog filters use Windows Forms "description|pattern" pairs; with
                        // an extension .x this gives "Name (*.x)|*.x".
                        s = GetStr_Format("{0} (*{1})|*{1}", MyDefines.Name_Prog(MyDefines.m_ProgVariant), MyPath.DotExtDb);
                        break;

                    case StrID.DlgFilter_Open_Proj:
                        // Lists project files for this program and for the other program variant,
                        // both with DotExtDb, followed by an all-files entry whose text comes from
                        // StrID.All_Files.
                        s = GetStr_Format(
                            "{0} (*{1})|*{1}|" +
                            "{2} (*{3})|*{3}|" +
                            "{4} (*.*)|*.*",
                            MyDefines.Name_Prog(MyDefines.m_ProgVariant), MyPath.DotExtDb,
                            MyDefines.Name_ProgOther(MyDefines.m_ProgVariant), MyPath.DotExtDb,
                            StrID.All_Files);
                        break;

                    case StrID.DlgFilter_Open_Proj_And_Import:
                        // Each entry is a complete description|pattern pair, so joining them with
                        // | gives a valid filter string; the first entry is the dialog's initial
                        // selection.
                        List<string> lstImport = new List<string>
                            {
                                GetStr_Format("{0} (*{1})|*{1}",
                                    MyDefines.Name_Prog(MyDefines.m_ProgVariant), MyPath.DotExtDb),
                                GetStr_Format("{0} (*{1})|*{1}",
                                    MyDefines.Name_ProgOther(MyDefines.m_ProgVariant), MyPath.DotExtDb),
                                GetStr_Format("{0} KWD (*{1})|*{1}",
                                    StrID.Import, MyPath.DotExtKwd),
                                GetStr_Format("{0} Excel (*{1})|*{1}",
                                    StrID.Import, MyPath.DotExtExcel),
                                GetStr_Format("{0} (*.*)|*.*",
                                    StrID.All_Files)
                            };
                        s = string.Join("|", lstImport);
                        break;

                    case StrID.DlgFilter_Open_Import_KWD:
                        List<string> lstImportKWD = new List<string>
                            {
                                GetStr_Format("{0} KWD (*{1})|*{1}",
                                    StrID.Import, MyPath.DotExtKwd),
                                GetStr_Format("{0} Excel (*{1})|*{1}",
                                    StrID.Import, MyPath.DotExtExcel),
                                GetStr_Format("{0} (*.*)|*.*",
                                    StrID.All_Files)
                            };
                        s = string.Join("|", lstImportKWD);
                        break;

                    case StrID.DlgFilter_Open_Import_Excel:
                        // Only the order differs from the KWD filter above: Excel comes first and
                        // so becomes the initial choice.
                        List<string> lstImportXlsx = new List<string>
                            {
                                GetStr_Format("{0} Excel (*{1})|*{1}",
                                    StrID.Import, MyPath.DotExtExcel),
                                GetStr_Format("{0} KWD (*{1})|*{1}",
                                    StrID.Import, MyPath.DotExtKwd),
                                GetStr_Format("{0} (*.*)|*.*",
                                    StrID.All_Files)
                            };
                        s = string.Join("|", lstImportXlsx);
                        break;

                    case StrID.DlgFilter_Save_Excel:
                        s = GetStr_Format("{0} Excel (*{1})|*{1}", StrID.Export, MyPath.DotExtExcel);
                        break;

                    case StrID.DlgFilter_Save_KWD:
                        s = GetStr_Format("{0} KWD (*{1})|*{1}", StrID.Export, MyPath.DotExtKwd);
                        break;
                }
            }

            // Any id without the _Spec bit, or a _Spec id with no case here, ends up here.
            if (s == null)
            {
                s = "?";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Turns a lookup into displayable text: a missing string becomes "?", AppendDots adds
        /// "...", and a _LongShort id stored as "long@short" yields the part chosen by ShortForm.
        /// The dots are added before the split, so "Open@Op" with AppendDots and ShortForm gives
        /// "Op...", while the long form gets no dots.
        /// </summary>
        private string _GetStrSave(StrID id, GetStrFlag f)
        {
            string ret = _GetStrOrNull(id, f);
            if (ret == null)
            {
                ret = "?";
            }
            if (f.HasFlag(GetStrFlag.AppendDots))
            {
                ret += "...";
            }
            if ((id & StrID._LongShort) == StrID._LongShort)
            {
                string[] a = ret.Split('@');
                // Text that does not split into exactly two parts, including the "?" placeholder,
                // is returned whole.
                if (a.Length == 2)
                {
                    if ((f & GetStrFlag.ShortForm) == GetStrFlag.ShortForm)
                    {
                        return a[1];
                    }
                    return a[0];
                }
            }
            return ret;
        }

        /// <summary>
        /// Looks for an enum member named after id with "_p" appended, so a member X finds X_p.
        /// When no such member exists, the id itself is kept and the singular text is shown.
        /// </summary>
        public static StrID Convert2Plural(StrID id)
        {
            if (!MyTools.TryConvert2Enum($"{id}_p", out StrID ret))
            {
                ret = id;
            }
            return ret;
        }

        /// <summary>
        /// Returns null when the string is missing so callers can tell it apart from real text.
        /// _Spec ids go to TryGetStr_Spec without f, so Plural has no effect on them.
        /// </summary>
        private string _GetStrOrNull(StrID id, GetStrFlag f)
        {
            if ((id & StrID._Spec) == StrID._Spec)
            {
                if (TryGetStr_Spec(id, out string sp))
                {
                    return sp;
                }
                return null;
            }

            if ((f & GetStrFlag.Plural) == GetStrFlag.Plural)
            {
                id = Convert2Plural(id);
            }

            // The resource key is the enum member name; ResourceManager.GetString returns null
            // when the key is absent.
            return p_ResourceManager.GetString(id.ToString());
        }

        /// <summary>
        /// Every GetStr overload ends in _GetStrSave, so none returns null; without a culture they
        /// use MyCultureInfos.Current.
        /// </summary>
        public static string GetStr(StrID id)
        {
            return MyCultureInfos.Current._GetStrSave(id, GetStrFlag.None);
        }

        public static string GetStr(StrID id, GetStrFlag f)
        {
            return MyCultureInfos.Current._GetStrSave(id, f);
        }


        public static string GetStr(StrID id, MyCult Cult)
        {
            if (Cult == null)
            {
                Cult = MyCultureInfos.Current;
            }
            return Cult._GetStrSave(id, GetStrFlag.None);
        }

        /// <summary>
        /// A null Cult falls back to MyCultureInfos.Current, so callers can pass an optional
        /// culture straight through.
        /// </summary>
        public static string GetStr(StrID id, MyCult Cult, GetStrFlag f)
        {
            if (Cult == null)
            {
                Cult = MyCultureInfos.Current;
            }
            return Cult._GetStrSave(id, f);
        }

        /// <summary>
        /// Known database results map to localized texts; any other result returns the message
        /// stored in DbRes unchanged.
        /// </summary>
        public static string GetStr_DbResult(MyDbResult DbRes)
        {
            switch (DbRes.m_Result)
            {
                case DbResult.OK: return GetStr(StrID.OK);
                case DbResult.Cancled: return GetStr(StrID.Cancel);
                case DbResult.NotExist: return GetStr(StrID.Err_FileMissing);
                case DbResult.AccessViolation: return GetStr(StrID.Err_AccessViolation);
                case DbResult.ReadOnly: return GetStr(StrID.Err_FileReadOnly);
                case DbResult.Stamp: return GetStr(StrID.Err_FileStamp);
                case DbResult.Version: return GetStr(StrID.Err_FileVers_Wrong);
                case DbResult.InvalidDBFormat: return GetStr(StrID.Err_FileType_NotSupported);
                default: return DbRes.m_Msg;
            }
        }

        public static string GetStr_Dots(object StrObj)
        {
            return GetStr_Obj(StrObj, null, GetStrFlag.AppendDots);
        }

        public static string GetStr_Dots(object StrObj, MyCult Cult, GetStrFlag f)
        {
            return GetStr_Obj(StrObj, Cult, (f | GetStrFlag.AppendDots));
        }

        public static string GetStr_Obj(object StrObj, MyCult Cult)
        {
            return GetStr_Obj(StrObj, Cult, GetStrFlag.None);
        }

        public static string GetStr_Obj(object StrObj)
        {
            return GetStr_Obj(StrObj, null, GetStrFlag.None);
        }

        /// <summary>
        /// Accepts either a StrID, which is localized in Cult, or any other object, which is shown
        /// through ToString; null gives "?". The exact type test means only a boxed StrID is
        /// localized.
        /// </summary>
        public static string GetStr_Obj(object StrObj, MyCult Cult, GetStrFlag f)
        {
            if (StrObj == null)
            {
                return "?";
            }

            if (Cult == null)
            {
                Cult = MyCultureInfos.Current;
            }

            if (StrObj.GetType() == typeof(StrID))
            {
                return GetStr((StrID)StrObj, Cult, f);
            }

            return StrObj.ToString();
        }

        public static string GetStr_Obj_Dots(object StrObj)
        {
            return GetStr_Obj(StrObj, null, GetStrFlag.AppendDots);
        }

        /// <summary>
        /// Replaces each non-string entry of args in place, so the caller's array ends up holding
        /// strings. StrID values become their text in this culture, looked up with NoDbgInfo, and
        /// other objects become their ToString result. string.Format then fills the template.
        /// </summary>
        private string _GetStr_FormatSave(string format, GetStrFlag f, params object[] args)
        {
            string ret;
            for (int i = 0; i < args.Length; i++)
            {
                Type t = args[i].GetType();
                if (t != typeof(string))
                {
                    if (t == typeof(StrID))
                    {
                        args[i] = _GetStrSave((StrID)args[i], GetStrFlag.NoDbgInfo);
                    }
                    else
                    {
                        args[i] = args[i].ToString();
                    }
                }
            }
            ret = string.Format(format, args);
            if (ret == null)
            {
                ret = "?";
            }
            return ret;
        }

        /// <summary>
        /// All string-template overloads end here; the template is used as given and only its
        /// arguments are localized.
        /// </summary>
        public static string GetStr_Format(string format, MyCult Cult, GetStrFlag f, params object[] args)
        {
            if (Cult == null)
            {
                Cult = MyCultureInfos.Current;
            }
            return Cult._GetStr_FormatSave(format, f, args);
        }

        public static string GetStr_Format(string format, MyCult Cult, params object[] args)
        {
            return GetStr_Format(format, Cult, GetStrFlag.None, args);
        }

        public static string GetStr_Format(string format, GetStrFlag f, params object[] args)
        {
            return GetStr_Format(format, null, f, args);
        }

        public static string GetStr_Format(string format, params object[] args)
        {
            return GetStr_Format(format, null, GetStrFlag.None, args);
        }

        /// <summary>
        /// The template is itself a localized string and is accepted only if idFormat carries the
        /// _Placeholder bit; any other id returns "?" without formatting. For example, a template
        /// "{0}: {1}" with StrID.Language and a name gives the localized word, a colon and the
        /// name.
        /// </summary>
        public static string GetStr_Format(StrID idFormat, MyCult Cult, GetStrFlag f, params object[] args)
        {
            if ((idFormat & StrID._Placeholder) == StrID._Placeholder)
            {
                if (Cult == null)
                {
                    Cult = MyCultureInfos.Current;
                }
                string format = Cult._GetStrSave(idFormat, GetStrFlag.NoDbgInfo);
                return Cult._GetStr_FormatSave(format, f, args);
            }
            return "?";
        }

        public static string GetStr_Format(StrID idFormat, MyCult Cult, params object[] args)
        {
            return GetStr_Format(idFormat, Cult, GetStrFlag.None, args);
        }

        public static string GetStr_Format(StrID idFormat, GetStrFlag f, params object[] args)
        {
            return GetStr_Format(idFormat, null, f, args);
        }

        public static string GetStr_Format(StrID idFormat, params object[] args)
        {
            return GetStr_Format(idFormat, null, GetStrFlag.None, args);
        }

        /// <summary>
        /// Passes LocID as a parameter so the support contact strings follow that location instead
        /// of MyLocation.CurrentID; on failure ret is "?".
        /// </summary>
        public static string GetStr_Spec(StrID id, LocationID LocID)
        {
            MyCultureInfos.Current.TryGetStr_Spec(id, out string ret, LocID);
            return ret;
        }

        public string p_DisplayName
        {
            get
            {
                // The UseProgCult entry has no fixed name and shows the Current_ProgLang text of
                // the current culture; every other entry shows its native name from
                // MyCultureInfos.Init.
                if (p_ID == CultID.UseProgCult)
                {
                    return GetStr(StrID.Current_ProgLang);
                }
                return m_DispName;
            }
        }

        /// <summary>
        /// Localized in the current culture, for example "&lt;Language&gt;: &lt;Current&gt; -
        /// Deutsch" for the Swiss German entry.
        /// </summary>
        public string p_ToolTipDropDownText => GetStr_Format("{0}: {1} - {2}",
            StrID.Language, StrID.Current, p_DisplayName);

        public static void TestStringResources()
        {
            if (MyEnvironment.p_IsDebuggerAttached)
            {
                MyCult Culture;
                List<string> copyRights = new List<string>
                {
                    _COPY_RIGHT_RENRARA,
                    FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).LegalCopyright
                };

                foreach (string str in copyRights)
                {
                    // All digits in the text are joined into one number, which must equal the
                    // current year.
                    if (int.TryParse(new string(str.Where(x => char.IsDigit(x)).ToArray()), out int i))
                    {
                        if (i != DateTime.Now.Year)
                        {
                            MyEnvironment.ShowDebugMsgBox($"adjust year: {str}");
                        }
                    }
                    else
                    {
                        MyEnvironment.ShowDebugMsgBox("could not find the year number");
                    }
                }

                {
                    // Every string key in the master culture's resources must parse as a StrID
                    // member; the resource set is created if needed and includes parent cultures.
                    Culture = MyCultureInfos.Master;
                    using (MyHashSet<string> hs = new MyHashSet<string>())
                    {
                        foreach (DictionaryEntry o in Culture.p_ResourceManager.GetResourceSet(
                            Culture.p_CultureInfo, true, true))
                        {
                            if (o.Value.GetType() == typeof(string))
                            {
                                string key = (string)o.Key;
                                if (!key.TryConvert2Enum(out StrID id))
                                {
                                    _ = MessageBox.Show("StrID not in Enum: " + key);
                                }
                            }
                        }
                    }
                }

                // Skips Undefined and the bare flag values, which are markers and have no text of
                // their own.
                foreach (StrID id in MyTools.GetEnumValues<StrID>(x =>
                    !((x == StrID.Undefined) || (x == StrID._Placeholder) ||
                    (x == StrID._Spec) || (x == StrID._LongShort) ||
                    (x == StrID._RTF_File))
                    ))
                {
                    // -1 means no culture has been checked yet for this id; the first culture's
                    // count becomes the reference for the others.
                    int PlaceholderCount = -1;
                    foreach (MyCult Cult in MyCultureInfos.List_ProgCult)
                    {
                        string str = Cult._GetStrOrNull(id, GetStrFlag.NoDbgInfo);
                        if (str == null)
                        {
                            if ((id & StrID._Spec) == StrID._Spec)
                            {
                                _ = MessageBox.Show($"string {id} in Culture {Cult.p_DisplayName} not handled as _Spec: ");
                            }
                            else
                            {
                                _ = MessageBox.Show($"string {id} not in {Cult.p_DisplayName} resources: ");
                            }
                            continue;
                        }

                        if ((id & StrID._Placeholder) == StrID._Placeholder)
                        {
                            // Counts brace characters, not placeholders: "{0} and {1}" counts 4,
                            // so every culture must use the same number of braces.
                            int count = str.Count(f => (f == '{') || (f == '}'));
                            if (PlaceholderCount == -1)
                            {
                                PlaceholderCount = count;
                            }
                            else
                            {
                                if (PlaceholderCount != count)
                                {
                                    _ = MessageBox.Show($"string {id} containes different placeholder count in Culture: {Cult.p_DisplayName}");
                                }
                            }
                        }
                        else if ((id & StrID._LongShort) == StrID._LongShort)
                        {
                            // Each culture's text must split on '@' into exactly a long and a
                            // short part.
                            string[] a = str.Split('@');
                            if (a.Length != 2)
                            {
                                _ = MessageBox.Show($"string {id} containes wrong format for long/short in Culture: {Cult.p_DisplayName}");
                            }
                        }
                        else
                        {
                            // Plain strings may contain braces or '@' only as RTF file content.
                            // Support_EMail is exempt from the '@' check because an e-mail address
                            // contains one.
                            if (str.Any(f => (f == '{') || (f == '}')) && ((id & StrID._RTF_File) != StrID._RTF_File))
                            {
                                _ = MessageBox.Show($"string {id} containes placeholder but is not marked as StrID._Placeholder in Culture: {Cult.p_DisplayName}");
                            }
                            else if (str.Any(f => f == '@') && ((id & StrID._RTF_File) != StrID._RTF_File) && (id != StrID.Support_EMail))
                            {
                                _ = MessageBox.Show($"string {id} containes long/short delimiter but is not marked as StrID._LongShort in Culture: {Cult.p_DisplayName}");
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Holds one MyCult in a settable property.
    /// </summary>
    public class MyTempCulture
    {
        public MyCult p_Cult { get; set; }

        public MyTempCulture(MyCult Cult)
        {
            p_Cult = Cult;
        }
    }
}
