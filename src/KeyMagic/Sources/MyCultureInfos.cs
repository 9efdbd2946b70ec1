/*
 * Holds the fixed registry of cultures and the current program culture. Init must run first: it
 * fills the CultID dictionary, sorts all entries, builds the two public lists from the Program
 * flag and picks the startup culture, which it assigns through Current. The Current setter also
 * sets Application.CurrentCulture, so number and date formatting follow the chosen language. The
 * lists feed the combo box and drop-down builders, and TryGet finds a culture by id or by its enum
 * name.
 */
using KeyMagic.Properties;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;

namespace KeyMagic.Sources
{
    public static class MyCultureInfos
    {
        /// <summary>
        /// Filled only by Init; members that read it fail with a null reference before Init has
        /// run.
        /// </summary>
        private static MyDictionary<CultID, MyCult> m_Dict;

        /// <summary>
        /// Both lists are sorted by Init with UseProgCult first, then Swiss German, then by display
        /// name; List_ProgCult holds only cultures flagged Program.
        /// </summary>
        public static MyList<MyCult> List_ProgCult_And_UseProgCult;
        public static MyList<MyCult> List_ProgCult;

        private static MyCult m_Current;
        public static void Init(CultureInfo Startup)
        {
            {
                m_Dict = new MyDictionary<CultID, MyCult>();

                // UseProgCult is a pseudo-entry with empty names that stands for following the
                // program language; it has no Program flag.
                m_Dict.Add(CultID.UseProgCult, new MyCult(CultureFlag.None,
                    CultID.UseProgCult, string.Empty, string.Empty, string.Empty, string.Empty,
                    ImgID.OK_16x16, ArtLang.Unknown, StartupItemType.HelpDE,
                    StartupItemType.ReleaseNotesDE, StartupItemType.ReleaseNotesLatestDE,
                    MyPath.File_LicAgree_en_pdf));

                m_Dict.Add(CultID.German_Switzerland, new MyCult(CultureFlag.Program,
                    CultID.German_Switzerland, "Deutsch", "de-CH", "de", "DES",
                    ImgID.Germany_16x16, ArtLang.DE, StartupItemType.HelpDE,
                    StartupItemType.ReleaseNotesDE, StartupItemType.ReleaseNotesLatestDE,
                    MyPath.File_LicAgree_de_pdf));

                // de-DE, nl-NL and ja-JP lack CultureFlag.Program, so they stay reachable through
                // TryGet but are left out of both lists and the startup match.
                m_Dict.Add(CultID.German, new MyCult(CultureFlag.None,
                    CultID.German, "Deutsch", "de-DE", "de", "DEU",
                    ImgID.Germany_16x16, ArtLang.DE, StartupItemType.HelpDE,
                    StartupItemType.ReleaseNotesDE, StartupItemType.ReleaseNotesLatestDE,
                    MyPath.File_LicAgree_de_pdf));

                m_Dict.Add(CultID.English_UnitedKingdom, new MyCult(CultureFlag.Program,
                    CultID.English_UnitedKingdom, "English", "en-GB", "en", "ENG",
                    ImgID.UnitedKingdom_16x16, ArtLang.EN, StartupItemType.HelpEN,
                    StartupItemType.ReleaseNotesEN, StartupItemType.ReleaseNotesLatestEN,
                    MyPath.File_LicAgree_en_pdf));

                m_Dict.Add(CultID.French_Switzerland, new MyCult(CultureFlag.Program,
                    CultID.French_Switzerland, "Français", "fr-CH", "fr", "FRA",
                    ImgID.France_16x16, ArtLang.FR, StartupItemType.HelpFR,
                    StartupItemType.ReleaseNotesFR, StartupItemType.ReleaseNotesLatestFR,
                    MyPath.File_LicAgree_fr_pdf));

                m_Dict.Add(CultID.Italian_Switzerland, new MyCult(CultureFlag.Program,
                    CultID.Italian_Switzerland, "Italiano", "it-CH", "it", "ITA",
                    ImgID.Italy_16x16, ArtLang.IT, StartupItemType.HelpIT,
                    StartupItemType.ReleaseNotesIT, StartupItemType.ReleaseNotesLatestIT,
                    MyPath.File_LicAgree_it_pdf));

                m_Dict.Add(CultID.Dutch, new MyCult(CultureFlag.None,
                    CultID.Dutch, "Dutch", "nl-NL", "nl", "NLD",
                    ImgID.Netherland_16x16, ArtLang.EN, StartupItemType.HelpEN,
                    StartupItemType.ReleaseNotesEN, StartupItemType.ReleaseNotesLatestEN,
                    MyPath.File_LicAgree_en_pdf));

                m_Dict.Add(CultID.Japanese, new MyCult(CultureFlag.None,
                    CultID.Japanese, "日本", "ja-JP", "ja", "JPN",
                    ImgID.Japanese_16x16, ArtLang.EN, StartupItemType.HelpEN,
                    StartupItemType.ReleaseNotesEN, StartupItemType.ReleaseNotesLatestEN,
                    MyPath.File_LicAgree_en_pdf));

                using (MyList<MyCult> items = new MyList<MyCult>(m_Dict.Values))
                {
                    // The comparer puts UseProgCult ahead of all others and German_Switzerland
                    // next, ahead of the other "Deutsch" entry. The rest sort by display name,
                    // giving English, Français, Italiano.
                    items.SortExt(new MyComparer_WithDelegate<MyCult>(
                        delegate (MyCult A, MyCult B)
                        {
                            if (A.p_ID == CultID.UseProgCult)
                            {
                                if (B.p_ID != CultID.UseProgCult) return -1;
                            }
                            else
                            {
                                if (B.p_ID == CultID.UseProgCult) return 1;
                            }
                            if (A.p_ID == CultID.German_Switzerland)
                            {
                                if (B.p_ID != CultID.German_Switzerland) return -1;
                            }
                            else
                            {
                                if (B.p_ID == CultID.German_Switzerland) return 1;
                            }
                            return A.p_DisplayName.CompareTo(B.p_DisplayName);
                        }));
                    List_ProgCult_And_UseProgCult = new MyList<MyCult>();
                    List_ProgCult = new MyList<MyCult>();
                    foreach (MyCult cult in items)
                    {
                        if (cult.IsFlagSet(CultureFlag.Program))
                        {
                            List_ProgCult.Add(cult);
                        }
                        if (cult.IsFlagSet(CultureFlag.Program) || (cult.p_ID == CultID.UseProgCult))
                        {
                            List_ProgCult_And_UseProgCult.Add(cult);
                        }
                    }
                    // The startup culture is matched by full name first, then by two-letter
                    // language, then falls back to Swiss German. For example, fr-CH matches
                    // exactly, fr-FR matches French_Switzerland through "fr", de-AT matches Swiss
                    // German through "de", and ja-JP falls back because Japanese is not a Program
                    // culture.
                    MyCult FoundCultureName = List_ProgCult.FirstOrDefault(c => c.p_CultureName == Startup.Name);
                    MyCult FoundCultureTwoLetter;
                    MyCult FoundCult;
                    if (FoundCultureName == null)
                    {
                        FoundCultureTwoLetter = List_ProgCult.FirstOrDefault(c => c.p_TwoLetterLangName == Startup.TwoLetterISOLanguageName);
                        if (FoundCultureTwoLetter == null)
                        {
                            FoundCult = m_Dict[CultID.German_Switzerland];
                        }
                        else
                        {
                            FoundCult = FoundCultureTwoLetter;
                        }
                    }
                    else
                    {
                        FoundCult = FoundCultureName;
                    }

                    Current = FoundCult;
                }
            }
        }

        public static MyCult UseProgCult => m_Dict[CultID.UseProgCult];
        /// <summary>
        /// Swiss German is the reference culture whose resource keys TestStringResources checks.
        /// </summary>
        public static MyCult Master => m_Dict[CultID.German_Switzerland];

        public static MyCult Current
        {
            get
            {
                return m_Current;
            }
            set
            {
                // The culture is looked up again by its ID, so the value must be a registered
                // culture. Only Application.CurrentCulture changes here, not the UI culture.
                Application.CurrentCulture = m_Dict[value.p_ID].p_CultureInfo;
                m_Current = value;
            }
        }

        /// <summary>
        /// Builds a language drop-down with one item per Program culture and checks the item that
        /// is the same object as SelCult. SelCult supplies the button text, image and tooltip, so
        /// it must not be null.
        /// </summary>
        public static ToolStripDropDownButton GetToolStripDropDown(System.EventHandler OnItemClick, MyCult SelCult, bool rightAligned)
        {
            ToolStripDropDownButton ret;
            using (var items = new MyList<ToolStripMenuItem>())
            {
                foreach (MyCult cult in List_ProgCult)
                {
                    items.Add(MyCommonControl.NewMenuItem(cult, cult.p_DisplayName,
                        cult.p_Img, (SelCult == cult), null));
                }
                ret = MyCommonControl.NewDropDownBtn(
                    null, SelCult.p_DisplayName, SelCult.p_Img,
                    SelCult.p_ToolTipDropDownText,
                    OnItemClick, items);
                if (rightAligned)
                {
                    ret.Alignment = ToolStripItemAlignment.Right;
                }
            }
            return ret;
        }

        public static bool TryGet(CultID ID, out MyCult Culture)
        {
            return m_Dict.TryGetValue(ID, out Culture);
        }

        /// <summary>
        /// Parses the CultID enum name, so "German" gives the de-DE entry; an unknown name returns
        /// false with Culture set to null.
        /// </summary>
        public static bool TryGet(string s, out MyCult Culture)
        {
            if (s.TryConvert2Enum(out CultID id))
            {
                return TryGet(id, out Culture);
            }
            Culture = null;
            return false;
        }
    }
}
