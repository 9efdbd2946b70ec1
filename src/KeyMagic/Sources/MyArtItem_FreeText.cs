/*
 * Holds one free-text entry of an article: a description followed by up to 50 Var/Opt number
 * pairs. The pairs are parsed from a delimited string and matched against article data. The
 * constructor fixes the system and the key flag and preallocates the pair slots. Refresh then
 * overwrites every field from new text and looks up the matching article. IsEmpty_Article and
 * IsValid_Article read the state Refresh leaves, and StatusImg combines them into a 16x16 status
 * icon.
 */
using CommonClasses;
using KeyMagic.Properties;
using KeyMagic.Sources.Article;
using System;
using System.Drawing;

namespace KeyMagic.Sources
{
    /// <summary>
    /// 記事項目自由文
    /// </summary>
    public class MyArtItem_FreeText
    {
        #region m_SysInfo

        /// <summary>
        /// システム情報
        /// </summary>
        public MySysInfo m_SysInfo = null;

        #endregion m_SysInfo

        #region m_IsKey

        /// <summary>
        /// KEYデータかどうか
        /// </summary>
        public bool m_IsKey;

        #endregion m_IsKey

        #region m_Text

        /// <summary>
        /// テキスト
        /// </summary>
        public string m_Text = string.Empty;

        #endregion m_Text

        #region m_Desc

        /// <summary>
        /// 記述部
        /// </summary>
        public string m_Desc = string.Empty;

        #endregion m_Desc

        #region m_Art

        /// <summary>
        /// 記事
        /// </summary>
        public MyArt m_Art = null;

        #endregion m_Art

        #region m_List_FreeTextItem

        /// <summary>
        /// 自由文項目
        /// </summary>
        public MyList<MyFreeTextItem> m_List_FreeTextItem = null;

        #endregion m_List_FreeTextItem

        #region MyArtItem_FreeText(SystemType,bool)

        /// <summary>
        /// Exactly 50 slots are created up front; Refresh fills them by position and never adds
        /// more, so any pieces past the fiftieth are dropped. The system info is kept only when the
        /// lookup succeeds and the system is an article system; in every other case it is null,
        /// which IsValid reports.
        /// </summary>
        public MyArtItem_FreeText(SystemType Sys, bool IsKey)
        {
            this.m_IsKey = IsKey;
            this.m_SysInfo = null;

            this.m_Text = string.Empty;
            this.m_Desc = string.Empty;
            this.m_Art = null;

            this.m_List_FreeTextItem = new MyList<MyFreeTextItem>();

            for (int i = 0; i < 50; i++)
            {
                m_List_FreeTextItem.Add(new MyFreeTextItem());
            }

            if (MySysInfo.TryGet_Info_BySysType(Sys, out this.m_SysInfo) == false)
            {
                this.m_SysInfo = null;
            }
            // 記事システムに絞り込む
            else if (this.m_SysInfo.IsArticleSys == false)
            {
                this.m_SysInfo = null;
            }
        }

        #endregion MyArtItem_FreeText(SystemType,bool)

        #region IsValid

        /// <summary>
        /// True only when the constructor kept article-system info; without it, Refresh skips the
        /// article lookup and leaves m_Art null.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return (this.m_SysInfo != null);
            }
        }

        #endregion IsValid

        #region IsValid_Article

        public bool IsValid_Article
        {
            get
            {
                return this.m_Art != null;
            }
        }

        #endregion IsValid_Article

        #region IsEmpty_Article

        /// <summary>
        /// A null, empty or whitespace-only description counts as empty, which is also the state
        /// before Refresh has run.
        /// </summary>
        public bool IsEmpty_Article
        {
            get
            {
                return string.IsNullOrWhiteSpace(this.m_Desc);
            }
        }

        #endregion IsEmpty_Article

        #region StatusImg

        /// <summary>
        /// An empty description gives the transparent icon. Otherwise OK is shown when there is no
        /// system info (no lookup was possible) or an article was found, and the warning icon only
        /// when a lookup ran and failed.
        /// </summary>
        public Image StatusImg
        {
            get
            {
                if (this.IsEmpty_Article == true)
                {
                    return Resources.Transparent_16x16;
                }

                return ((this.m_SysInfo == null) || (this.IsValid_Article == true)) ? Resources.OK_16x16 : Resources.Warning2_16x16;
            }
        }

        #endregion StatusImg

        #region Refresh(string)

        /// <summary>
        /// 項目刷新
        /// </summary>
        public void Refresh(string Text)
        {
            // Text must not be null, because Split is called on it. Every slot is reset before
            // parsing, so pairs from earlier text do not survive when the new text has fewer
            // pieces.
            this.m_Text = Text;
            // 記述部
            this.m_Desc = string.Empty;
            // 自由文項目初期化
            this.m_List_FreeTextItem.ForEach(x => x.Refresh(null));

            // 解析用データに分割
            string[] sa = Text.Split(MyArtItem.caDelimiter2, StringSplitOptions.RemoveEmptyEntries);

            // Empty pieces are dropped by the split, so a doubled delimiter leaves no blank slot
            // and the later pieces move up instead. With three pieces, for example, the first
            // becomes m_Desc and the second and third go to slots 0 and 1.
            switch (sa.Length)
            {
                case 0:
                    break;

                case 1:
                    // 記述部
                    this.m_Desc = sa[0];
                    break;

                default:
                    // 記述部
                    this.m_Desc = sa[0];

                    // 品目仕様部
                    for (int i = 1; i < sa.Length; i++)
                    {
                        // Piece i feeds slot i - 1 because piece 0 is the description; at i = 51
                        // the index reaches 50 and the loop stops.
                        int iFreeTextNo = i - 1;

                        if (iFreeTextNo >= this.m_List_FreeTextItem.Count)
                        {
                            break;
                        }

                        // 品目部と仕様部に分解
                        string[] saVarOpt = sa[i].Split(MyArtItem.caDelimiter3, StringSplitOptions.RemoveEmptyEntries);

                        // 自由文項目更新
                        m_List_FreeTextItem[iFreeTextNo].Refresh(saVarOpt);
                    }
                    break;
            }

            // 対応する記事があれば抽出
            if ((m_SysInfo == null) || (MyArtData.TryGetArt(this.m_SysInfo, this.m_IsKey, this.m_Desc, out this.m_Art) == false))
            {
                // Reached when there is no system info or TryGetArt finds no article for this
                // system, key flag and description; m_Art is forced to null so that
                // IsValid_Article reports false.
                this.m_Art = null;
            }
        }

        #endregion Refresh(string)
    }
}
