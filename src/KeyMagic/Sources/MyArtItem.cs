/*
 * Parses and formats the article text of a key or cylinder. The text is split at spaces. The first
 * word is looked up as an article for the item's system type and key-or-cylinder kind. The
 * remaining words are split at "/" and handed to that article to parse as variant and option
 * numbers. An item ends up Empty for blank text, FreeText when the text starts with "*" or no
 * system info or article is found, and Article otherwise, with one variant-option item per variant
 * of the article at the item's location. Factories build items from text, from an article with
 * default options, or from a journal or key/cylinder record.
 */
using CommonClasses;
using KeyMagic.Properties;
using KeyMagic.Sources.Article;
using KeyMagic.Sources.DataBase;
using System;
using System.Drawing;
using System.Linq;

namespace KeyMagic.Sources
{
    public class MyArtItem
    {
        #region Delimiter

        /// <summary>
        /// Text starting with this is kept as free text even when its first word names a known
        /// article.
        /// </summary>
        public const string Asterisk = "*";
        public const string sDelimiter2 = " ";
        public const string sDelimiter3 = "/";
        public static readonly char[] caDelimiter2 = new char[] { ' ' };
        public static readonly char[] caDelimiter3 = new char[] { '/' };

        #endregion

        #region Members

        public SystemType SysType { get; private set; }
        public MyLocation Loc { get; private set; }
        public bool IsKey { get; private set; }
        public string Text { get; set; }
        public MyArt Art { get; private set; }

        /// <summary>
        /// Holds one entry per article variant, in GetDict_VarOpt order. It is left empty for Empty
        /// and FreeText items.
        /// </summary>
        private MyList<MyVarOptItem> m_List_VarOptItem = new MyList<MyVarOptItem>();

        #endregion

        #region New

        private MyArtItem(SystemType Sys, MyLocation Location, bool Key)
        {
            SysType = Sys;
            // A null location falls back to MyLocation.Current.
            Loc = Location ?? MyLocation.Current;
            IsKey = Key;
            Text = string.Empty;
            Art = MyArt.m_Art_Empty;
        }

        public static MyArtItem New_ByParse(SystemType Sys, MyLocation Location, ArtFlag Flag, string Text)
        {
            // The key flag is tested bitwise, so other bits in Flag do not matter.
            MyArtItem Item = new MyArtItem(Sys, Location, (Flag & ArtFlag.Key) == ArtFlag.Key);
            Item.Parse(Text);
            return Item;
        }

        public static MyArtItem New_ByArt(MyArt Art, MyLocation Location)
        {
            MyArtItem Item = new MyArtItem(Art.m_Sys, Location, Art.p_IsKey);
            Item.Art = Art;
            // Only real articles get variant items. Each starts at the variant's default option,
            // or PleaseSelect when there is none.
            if (Art.ArtType == ArtType.Article)
            {
                foreach (MyVarOpt VarOpt in Art.GetDict_VarOpt(Item.Loc.m_ID).Values)
                    Item.m_List_VarOptItem.Add(new MyVarOptItem(VarOpt, VarOpt.m_DefOpt ?? MyOpt.PleaseSelect));
            }
            // Text is rebuilt from the article and options, so it equals what Format_ForDB stores.
            Item.Text = Item.Format_ForDB();
            return Item;
        }

        public static MyArtItem New_ByRec(MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec)
        {
            switch (Rec)
            {
                // A journal entry uses its own stored system type, location and article. Key or
                // cylinder is chosen by the journal's key-or-cylinder table.
                case IMyRecMain_JourKeyOrCyl Jour:
                    return New_ByParse(Jour.p_LockSys_SysType, Jour.p_Stu.Location, Jour.p_TblID_KeyOrCyl == TblID_Main.Key ? ArtFlag.Key : ArtFlag.Cyl, Jour.p_Article);

                // The journal case is tested first, so a record implementing both interfaces would
                // be read as a journal entry.
                case IMyRecMain_KeyOrCyl KeyOrCyl:
                    {
                        // Without a lock system, the empty system type and the current location
                        // are used.
                        MyRecMain_LockSys LockSys = KeyOrCyl.GetForeignRec_LockSys();
                        SystemType Sys = LockSys == null ? SystemType.Empty : LockSys.p_SysType;
                        MyLocation Location = LockSys == null ? MyLocation.Current : LockSys.p_Stu.Location;
                        return New_ByParse(Sys, Location, KeyOrCyl.p_IsKey ? ArtFlag.Key : ArtFlag.Cyl, KeyOrCyl.p_Article);
                    }

                // Unsupported records produce an empty key item after a debug message box instead
                // of throwing.
                default:
                    MyEnvironment.ShowDebugMsgBox(string.Format("Rec not supported: {0}", Rec));
                    return new MyArtItem(SystemType.Empty, MyLocation.Current, true);
            }
        }

        private void Parse(string s)
        {
            // Null text becomes empty, and the old variant items are removed so that parsing
            // starts over.
            Text = s ?? string.Empty;
            m_List_VarOptItem.Clear();

            if (string.IsNullOrWhiteSpace(Text))
            {
                Art = MyArt.m_Art_Empty;
                return;
            }

            // RemoveEmptyEntries ignores repeated spaces. Because Text is not blank, sa[0] exists.
            string[] sa = Text.Split(caDelimiter2, StringSplitOptions.RemoveEmptyEntries);
            // The checks are short-circuited in order: an asterisk prefix, then the system info
            // lookup, then the article lookup by the first word. Failing any one makes the item
            // free text.
            if (Text.StartsWith(Asterisk)
                || !MySysInfo.TryGet_Info_BySysType(SysType, out MySysInfo SysInfo)
                || !MyArtData.TryGetArt(SysInfo, IsKey, sa[0], out MyArt FoundArt))
            {
                Art = MyArt.m_Art_FreeText;
                return;
            }

            Art = FoundArt;

            MyDictionary<string, string> Dict_VarNo2OptNo = new MyDictionary<string, string>();
            // Words that the article cannot parse, or that yield a null result, are skipped.
            for (int i = 1; i < sa.Length; i++)
            {
                if (Art.TryParse_VarOpt(Loc.m_ID, sa[i].Split(caDelimiter3, StringSplitOptions.RemoveEmptyEntries), out MyVO_NO vo, out bool saveToDb) && vo != null)
                    Dict_VarNo2OptNo.TryAdd(vo.VarNo, vo.OptNo);
            }

            // Every variant gets an item. An option number found in the text but missing from the
            // variant's options becomes an unknown option carrying that number; for example, a
            // parsed "9" gives MyOpt.New_Unknown("9"). A variant absent from the text gets its
            // default or PleaseSelect.
            foreach (MyVarOpt VarOpt in Art.GetDict_VarOpt(Loc.m_ID).Values)
            {
                MyOpt Opt;
                if (Dict_VarNo2OptNo.TryGetValue(VarOpt.VarNo, out string OptNo))
                    Opt = VarOpt.m_List_Opt.FirstOrDefault(o => o.m_OptNo == OptNo) ?? MyOpt.New_Unknown(OptNo);
                else
                    Opt = VarOpt.m_DefOpt ?? MyOpt.PleaseSelect;
                m_List_VarOptItem.Add(new MyVarOptItem(VarOpt, Opt));
            }
        }

        #endregion

        #region Properties

        public ArtType ArtType { get { return Art.ArtType; } }

        /// <summary>
        /// Only an article can be in error, and it is when any of its variant items reports an
        /// error.
        /// </summary>
        public bool OnError
        {
            get { return ArtType == ArtType.Article && m_List_VarOptItem.Any(x => x.OnError); }
        }

        /// <summary>
        /// Empty and free-text items can always be exported, an article only while none of its
        /// variant items is in error.
        /// </summary>
        public bool CanExport
        {
            get { return ArtType != ArtType.Article || !OnError; }
        }

        public Image StatusImg
        {
            get
            {
                switch (ArtType)
                {
                    case ArtType.Empty:
                        return Resources.Transparent_16x16;
                    case ArtType.FreeText:
                        // Free text gets a warning only on systems marked IsArticleSys. Elsewhere
                        // it is shown as OK.
                        return MySysInfo.TryGet_Info_BySysType(SysType, out MySysInfo SysInfo) && SysInfo.IsArticleSys ? Resources.Warning2_16x16 : Resources.OK_16x16;
                    default:
                        return OnError ? Resources.Warning2_16x16 : Resources.OK_16x16;
                }
            }
        }

        /// <summary>
        /// Returns a new list built from the items in their stored order; nothing is sorted here.
        /// </summary>
        public MyList<MyVarOptItem> GetSortedList_VarOptItem()
        {
            return new MyList<MyVarOptItem>(m_List_VarOptItem);
        }

        /// <summary>
        /// Finds the first item with the given variant number. When none matches, Item is null and
        /// the result is false.
        /// </summary>
        public bool TryGet_VarOptItem(string VarNo, out MyVarOptItem Item)
        {
            Item = m_List_VarOptItem.FirstOrDefault(x => x.VarNo == VarNo);
            return Item != null;
        }

        #endregion

        #region Format

        /// <summary>
        /// Non-articles return Text unchanged. An article joins its description with the SaveToDb
        /// variants' own formats, separated by single spaces.
        /// </summary>
        public string Format_ForDB()
        {
            if (ArtType != ArtType.Article)
                return Text;
            return string.Join(sDelimiter2, new string[] { Art.Desc }.Concat(m_List_VarOptItem.Where(x => x.m_VarOpt.SaveToDb).Select(x => x.Format_ForDB())));
        }

        /// <summary>
        /// Empty and free-text items ignore Format and the culture.
        /// </summary>
        public string Format_Text(ArtInfoStrFormat Format, MyCult Cult = null)
        {
            switch (ArtType)
            {
                case ArtType.Empty:
                    return string.Empty;
                case ArtType.FreeText:
                    return Text;
            }

            switch (Format)
            {
                case ArtInfoStrFormat.Disp_Art_Only:
                    return Art.Desc;
                case ArtInfoStrFormat.Disp_Art_Color:
                    return _Format_Disp(Cult, x => x.m_VarOpt.IsColor);
                case ArtInfoStrFormat.Disp_Art_Length:
                    return _Format_Disp(Cult, x => x.m_VarOpt.IsLength);
                case ArtInfoStrFormat.Order:
                    return string.Join(sDelimiter2, new string[] { Art.Desc }.Concat(m_List_VarOptItem.Where(x => x.m_VarOpt.UseForOrder).Select(x => x.Format_ForDB())));
                default:
                    // Any other format lists every variant's option.
                    return _Format_Disp(Cult, x => true);
            }
        }

        private string _Format_Disp(MyCult Cult, Func<MyVarOptItem, bool> Filter)
        {
            // Joins the description and each filtered option's short description with ", ", using
            // Cult or else the current culture. Blank parts are dropped, so description "X" with
            // options "red" and "" gives "X, red".
            return string.Join(", ", new string[] { Art.Desc }.Concat(m_List_VarOptItem.Where(Filter).Select(x => x.Opt.GetDescItem(Cult ?? MyCultureInfos.Current).ShortDesc)).Where(s => !string.IsNullOrWhiteSpace(s)));
        }

        public override string ToString() { return Format_ForDB(); }

        #endregion

        #region Static

        /// <summary>
        /// Collapses runs of spaces and trims spaces at both ends, so " A  B " becomes "A B" and
        /// null becomes "". Only the space character is treated as a separator.
        /// </summary>
        public static string Convert_FromKWD(string s)
        {
            if (s == null)
                return string.Empty;
            return string.Join(sDelimiter2, s.Split(caDelimiter2, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// Builds the order text from the record's parsed article. changed is true when that text
        /// differs from the stored article, with a null stored article compared as "".
        /// </summary>
        public static string GetArticle_Order(IMyRecMain_KeyOrCyl Rec, out bool changed, out ArtType artType)
        {
            MyArtItem Item = New_ByRec((MyDbMaster<TblID_Main, FldID_Main>.MyRecB)Rec);
            artType = Item.ArtType;
            string Art = Item.Format_Text(ArtInfoStrFormat.Order);
            changed = Art != (Rec.p_Article ?? string.Empty);
            return Art;
        }

        #endregion
    }
}
