/*
 * Holds fixed variable keys, country codes, description texts, delimiters and version thresholds
 * for article data. It also holds the set of ArtFlag values that count as an electronics type and
 * a table from country codes to LocationID. The three Has methods combine bit tests on ArtFlag
 * with membership in HashElecType.
 */
namespace CommonClasses
{
    public static class MyDefines_Article_Symelor
    {
        public const string VarNo_KH_CountryKey = "KH_COUNTRY_KEY";
        public const string VarNo_KT_FormFactor = "KT_90170";
        public const string VarNo_KO_VBAK_VKORG = "KO_VBAK_VKORG";

        /// <summary>
        /// Two-letter country codes. Each one is a key of dictLocations below, where XX maps to
        /// OtherLocations as the catch-all.
        /// </summary>
        public const string CountryKeyOpt_CH = "CH";
        public const string CountryKeyOpt_DE = "DE";
        public const string CountryKeyOpt_GB = "GB";
        public const string CountryKeyOpt_NL = "NL";
        public const string CountryKeyOpt_AT = "AT";
        public const string CountryKeyOpt_FR = "FR";
        public const string CountryKeyOpt_XX = "XX";

        /// <summary>
        /// Short device descriptions without a card technology. The EPOS texts below reuse the same
        /// device names.
        /// </summary>
        public const string ELEC_DESC_MASA = "MASTER-A";
        public const string ELEC_DESC_MASB = "MASTER-B";
        public const string ELEC_DESC_MAST = "MASTER-T";

        public const string ELEC_DESC_SC_C1 = "SC-C1";
        public const string ELEC_DESC_SC_C2 = "SC-C2";
        public const string ELEC_DESC_SC_C = "SC-C";

        public const string ELEC_DESC_IAM = "IAM";
        public const string ELEC_DESC_SAM54 = "SAM54";
        public const string ELEC_DESC_SAM59 = "SAM59";
        public const string ELEC_DESC_SAM63 = "SAM63";
        public const string ELEC_DESC_SAM64 = "SAM64";

        /// <summary>
        /// Older description texts, in which one MASTER entry names both card technologies
        /// together. The newer set below names one technology per entry.
        /// </summary>
        public const string EPOS_OLD_DESC_MASA_LEGIC = "MASTER-A (advant + prime)";
        public const string EPOS_OLD_DESC_MASB_LEGIC = "MASTER-B (advant + prime)";
        public const string EPOS_OLD_DESC_SCC1 = "SC-C1";
        public const string EPOS_OLD_DESC_SCC2 = "SC-C2";
        public const string EPOS_OLD_DESC_SCC = "SC-C";

        /// <summary>
        /// Current descriptions, one per device and card technology pairing.
        /// </summary>
        public const string EPOS_DESC_MASA_LEGIC_ADVANT = "MASTER-A (Legic Advant)";
        public const string EPOS_DESC_MASA_LEGIC_PRIME = "MASTER-A (Legic Prime)";
        public const string EPOS_DESC_MASB_LEGIC_ADVANT = "MASTER-B (Legic Advant)";
        public const string EPOS_DESC_MASB_LEGIC_PRIME = "MASTER-B (Legic Prime)";
        public const string EPOS_DESC_MAST_LEGIC_ADVANT = "MASTER-T (Legic Advant)";
        public const string EPOS_DESC_MASA_MIFARE = "MASTER-A (Mifare)";
        public const string EPOS_DESC_MASB_MIFARE = "MASTER-B (Mifare)";
        public const string EPOS_DESC_MAST_MIFARE = "MASTER-T (Mifare)";

        public const string EPOS_DESC_SCC1_LEGIC_ADVANT = "SC-C1 (Legic Advant)";
        public const string EPOS_DESC_SCC2_LEGIC_ADVANT = "SC-C2 (Legic Advant)";
        public const string EPOS_DESC_SCC_MIFARE = "SC-C (Mifare)";

        public const string EPOS_DESC_SCC1_LEGIC_PRIME = "IAM (Legic Prime)";
        public const string EPOS_DESC_SAM54_LEGIC_PRIME = "SAM54 (Legic Prime)";
        public const string EPOS_DESC_SAM59_LEGIC_PRIME = "SAM59 (Legic Prime)";

        public const string EPOS_DESC_SCC2_LEGIC_PRIME = "SAM63 (Legic Prime)";
        public const string EPOS_DESC_SAM64_LEGIC_PRIME = "SAM64 (Legic Prime)";

        /// <summary>
        /// Five distinct separator characters. DELIMITER_1 and DELIMITER_4 use the same characters
        /// as MyDefines.Char_Bullet and Char_TriangularBullet, so text holding those symbols would
        /// collide with these separators.
        /// </summary>
        public const char DELIMITER_1 = '•';
        public const char DELIMITER_2 = '¦';
        public const char DELIMITER_3 = '^';
        public const char DELIMITER_4 = '‣';
        public const char DELIMITER_5 = ';';

        public const int Opt_No_Len = 5;

        /// <summary>
        /// True when the flag does not carry all bits of _NoRFID and the whole value is listed in
        /// HashElecType. Membership is tested by exact value, so any combination of flags that is
        /// not listed returns false.
        /// </summary>
        public static bool HasEpos(ArtFlag flag) { return (flag & ArtFlag._NoRFID) != ArtFlag._NoRFID && HashElecType.Contains(flag); }
        /// <summary>
        /// Adds the rule that not all _User bits may be set, so user-defined entries are excluded
        /// even when HasEpos accepts them.
        /// </summary>
        public static bool HasEposFixDesc(ArtFlag flag) { return (flag & ArtFlag._User) != ArtFlag._User && HasEpos(flag); }
        /// <summary>
        /// Depends only on the _User bits and not on HashElecType, so it can be true for flags that
        /// HasEpos rejects.
        /// </summary>
        public static bool HasElecFixDesc(ArtFlag flag) { return (flag & ArtFlag._User) != ArtFlag._User; }

        public static System.Version VersWithOldData = new System.Version(1, 0, 0, 9);
        public static System.Version VersWithSpecFeature1 = new System.Version(0, 0, 0, 38);
        public static System.Version VersWithSpecFeature2 = new System.Version(1, 0, 0, 17);

        /// <summary>
        /// Whitelist read by HasEpos: a flag missing from it never counts as having EPOS, whatever
        /// its bits. NoRFID entries are listed here and then dropped by HasEpos only when their
        /// value holds all _NoRFID bits.
        /// </summary>
        public static MyHashSet<ArtFlag> HashElecType = new MyHashSet<ArtFlag> {
            ArtFlag.MasterA_NoRFID,
            ArtFlag.MasterA_LegicAdvant, ArtFlag.MasterA_LegicPrime,
            ArtFlag.MasterB_NoRFID,
            ArtFlag.MasterB_LegicAdvant, ArtFlag.MasterB_LegicPrime,
            ArtFlag.MasterT_LegicAdvant,
            ArtFlag.MasterA_MifareDesfire, ArtFlag.MasterB_MifareDesfire, ArtFlag.MasterT_MifareDesfire,
            ArtFlag.C1_LegicAdvant, ArtFlag.C2_LegicAdvant,
            ArtFlag.C2_LegicPrime,
            ArtFlag.C_MifareDesfire,
            ArtFlag.User_NoRFID,
            ArtFlag.User_LegicAdvant, ArtFlag.User_LegicPrime, ArtFlag.User_LegicCTC,
            ArtFlag.User_MifareDesfire, ArtFlag.User_MifareClassic,
            ArtFlag.User_ADT,
            ArtFlag.C1_LegicPrime,
            ArtFlag.SAM54_LegicPrime, ArtFlag.SAM59_LegicPrime, ArtFlag.SAM64_LegicPrime
        };

        /// <summary>
        /// Maps the country codes above to LocationID. A code outside this set has no entry, so
        /// lookups must handle a missing key.
        /// </summary>
        public static MyDictionary<string, LocationID> dictLocations = new MyDictionary<string, LocationID>
        {
            { CountryKeyOpt_CH, LocationID.Switzerland },
            { CountryKeyOpt_DE, LocationID.Germany },
            { CountryKeyOpt_GB, LocationID.United_Kingdom },
            { CountryKeyOpt_NL, LocationID.Netherlands },
            { CountryKeyOpt_AT, LocationID.Austria },
            { CountryKeyOpt_FR, LocationID.France },
            { CountryKeyOpt_XX, LocationID.OtherLocations },
        };
    }
}
