/*
 * Models an option with a numeric ID, a number string, and a description plus short description
 * per article language. Real options are parsed from delimited text by New. Special marker options
 * use fixed negative IDs and get localized descriptions: please-select, unknown, delete and three
 * default variants. The Is… properties classify an option only by comparing m_OptID with those
 * marker IDs. Desc and ShortDesc look up the entry for the current culture.
 */
using CommonClasses;
using System;
using System.Linq;
using System.Windows.Forms;

namespace KeyMagic.Sources.Article
{
    // ▼ Opt（基幹アプリケーションに対する別のオプション）
    //   (例 日本語版基幹アプリケーションの 消費税率8%/10%の指定)
    //   Opt.No では、日本語以外の基幹アプリケーションで指定することもある。
    //   （例えば英語版基幹アプリケーションでの 消費税率8%/10%の指定）
    public class MyOpt
    {
        // ▼コンストラクタ
        public MyOpt()
        {
            m_Dict_Desc = new MyDictionary<ArtLang, (string Desc, string ShortDesc)>();
        }

        // ▼オプションID
        public int m_OptID;

        // ▼めんどうな仕様決めやその他の理由により、Opt.IDが架空の項目を定義することがある。
        //   また、Unknown（オプション未知）は、Opt未知の報告ある場合に発生する。
        //   （基本はノーメンテの方が良いが、Opt.Noは現場で記録するものなので、
        //   出来る限り記録を残しておくようにしたい。
        private static int OptID_PleaseSelect = -1;
        /// <summary>
        /// Every marker ID is negative and distinct, and the Is… properties below compare against
        /// them.
        /// </summary>
        private static int OptID_Unknown = -2;
        private static int OptID_Delete = -3;
        private static int OptID_Default = -4;
        private static int OptID_Default_Keep = -5;
        private static int OptID_Default_Reset = -6;

        /// <summary>
        /// Shared instances created once in the static constructor, whereas New_Unknown and
        /// New_Delete build a fresh object per call.
        /// </summary>
        public static MyOpt Feature_Default;
        public static MyOpt Feature_Default_Keep;
        public static MyOpt Feature_Default_Reset;
        public static MyOpt PleaseSelect;

        static MyOpt()
        {
            // The three default markers differ only in ID and text resource.
            Feature_Default = New_FeatureDefault(OptID_Default, StrID.WithoutFeature);
            Feature_Default_Keep = New_FeatureDefault(OptID_Default_Keep, StrID.WithoutFeatureKeep);
            Feature_Default_Reset = New_FeatureDefault(OptID_Default_Reset, StrID.WithoutFeatureReset);

            PleaseSelect = New_PleaseSelect();
        }

        private static MyOpt New_FeatureDefault(int opt_id, StrID str_id)
        {
            MyOpt x = new MyOpt();
            x.m_OptID = opt_id;
            x.m_OptNo = string.Empty;

            // One description entry is added for each language returned here.
            ArtLang[] Langs = MyTools.GetEnumValues<ArtLang>(ArtLang.Unknown);

            foreach (ArtLang Lang in Langs)
            {
                // The culture is the first program culture whose article language matches, or null
                // if none matches; the short description of a marker is always "?".
                x.m_Dict_Desc.Add(
                    Lang,
                    (
                    MyCult.GetStr(
                        str_id,
                        MyCultureInfos.List_ProgCult.FirstOrDefault(c => c.p_ArticleLang == Lang)),
                    "?"));
            }
            return x;
        }

        private static MyOpt New_PleaseSelect()
        {
            MyOpt x = new MyOpt();
            x.m_OptID = OptID_PleaseSelect;
            x.m_OptNo = string.Empty;

            ArtLang[] Langs = MyTools.GetEnumValues<ArtLang>(ArtLang.Unknown);

            foreach (ArtLang Lang in Langs)
            {
                x.m_Dict_Desc.Add(
                    Lang,
                    (
                    MyCult.GetStr(
                        StrID.PleaseSelect,
                        MyCultureInfos.List_ProgCult.FirstOrDefault(c => c.p_ArticleLang == Lang)),
                    "?"));
            }
            return x;
        }

        /// <summary>
        /// Keeps the reported OptNo, so the unrecognized number survives and appears in the text
        /// built with "{0}: {1}" after the localized Unknown word.
        /// </summary>
        public static MyOpt New_Unknown(string OptNo)
        {
            MyOpt x = new MyOpt();
            x.m_OptID = OptID_Unknown;
            x.m_OptNo = OptNo;

            ArtLang[] Langs = MyTools.GetEnumValues<ArtLang>(ArtLang.Unknown);

            foreach (ArtLang Lang in Langs)
            {
                x.m_Dict_Desc.Add(
                    Lang,
                    (
                    MyCult.GetStr_Format(
                        "{0}: {1}",
                        MyCultureInfos.List_ProgCult.FirstOrDefault(c => c.p_ArticleLang == Lang),
                        StrID.Unknown,
                        OptNo
                        ),
                    "?"));
            }
            return x;
        }

        public static MyOpt New_Delete()
        {
            MyOpt x = new MyOpt();
            x.m_OptID = OptID_Delete;
            x.m_OptNo = string.Empty;

            ArtLang[] Langs = MyTools.GetEnumValues<ArtLang>(ArtLang.Unknown);

            foreach (ArtLang Lang in Langs)
            {
                // The description combines the localized Delete and Var texts as "{0}: {1}".
                MyCult cult = MyCultureInfos.List_ProgCult.FirstOrDefault(c => c.p_ArticleLang == Lang);
                x.m_Dict_Desc.Add(
                    Lang,
                    (
                    MyCult.GetStr_Format("{0}: {1}", cult, StrID.Delete, StrID.Var),
                    "?"));
            }
            return x;
        }

        // ▼オプション番号
        public string m_OptNo;

        /// <summary>
        /// Filled by the constructors and New; GetDescItem reads it with the indexer and has no
        /// fallback for a missing language.
        /// </summary>
        private MyDictionary<ArtLang, (string Desc, string ShortDesc)> m_Dict_Desc;

        // ▼未選択か
        public bool IsPleaseSel
        {
            get
            {
                return m_OptID == OptID_PleaseSelect;
            }
        }

        // ▼未知か
        public bool IsUnknown
        {
            get
            {
                return m_OptID == OptID_Unknown;
            }
        }

        // ▼削除か
        public bool IsDelete
        {
            get
            {
                return m_OptID == OptID_Delete;
            }
        }

        // ▼標準でか
        public bool IsStandard
        {
            // True for the three default markers as well as parsed options; only please-select,
            // unknown and delete count as non-standard.
            get
            {
                return (m_OptID != OptID_PleaseSelect)
                    && (m_OptID != OptID_Unknown)
                    && (m_OptID != OptID_Delete);
            }
        }

        public (string Desc, string ShortDesc) GetDescItem(MyCult Cult)
        {
            if (Cult is null)
            {
                // A null culture means the current one, which is how Desc and ShortDesc call it.
                Cult = MyCultureInfos.Current;
            }
            return m_Dict_Desc[Cult.p_ArticleLang];
        }

        public string Desc 
        {
            get
            {
                return GetDescItem(null).Desc;
            }
        }

        public string ShortDesc
        {
            get
            {
                return GetDescItem(null).ShortDesc;
            }
        }

        // ▼説明
        public string Format_Desc(bool NoAndDesc, bool IsFloat)
        {
            // Only a standard option with NoAndDesc true and IsFloat false gets the number prefix.
            // Example: OptNo "08" and Desc "X" give "08   X" with three spaces; a default marker,
            // whose OptNo is empty, gives "   X".
            if (IsFloat || IsDelete || IsUnknown || IsPleaseSel || !NoAndDesc)
            {
                return Desc;
            }
            return string.Format("{0}   {1}", m_OptNo, Desc);
        }

        // ▼生成
        //  オプションの数を予め知っているような仕様にしているが、
        //  用語のマスタに桁数等を入れていないので当初は厳密なテストまでしない。
        public static MyOpt New(string s)
        {
            MyOpt a = new MyOpt();

            string[] aryOpt = s.Split('¦');
            if (aryOpt.Length < 3)
            {
                return null;
            }
            for (int iOpt = 0; iOpt < aryOpt.Length; iOpt++)
            {
                switch (iOpt)
                {
                    case 0:
                        a.m_OptNo = aryOpt[iOpt];
                        break;
                    case 1:
                        // On failure the method returns null, so the partly filled object is
                        // discarded.
                        if (!int.TryParse(aryOpt[iOpt], out a.m_OptID))
                        {
                            return null;
                        }
                        break;
                    default:
                        string[] arrOptNo = aryOpt[iOpt].Split('^');
                        if (arrOptNo.Length < 4)
                        {
                            return null;
                        }
                        for (int iOptDesc = 0; iOptDesc < arrOptNo.Length; iOptDesc++)
                        {
                            string[] arrOptDesc = arrOptNo[iOptDesc].Split('‣');
                            if (arrOptDesc.Length != 3)
                            {
                                return null;
                            }
                            if (!MyArtData.TryConvert_ArtLang(arrOptDesc[0], out ArtLang artlang))
                            {
                                return null;
                            }
                            a.m_Dict_Desc.Add(
                                artlang,
                                (arrOptDesc[1], arrOptDesc[2])
                                );
                        }
                        break;
                }
            }
            return a;
        }
    } // public class MyOpt
} // namespace KeyMagic.Sources.Article
