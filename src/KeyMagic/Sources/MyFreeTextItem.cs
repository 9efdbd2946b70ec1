/*
 * Holds one Var/Opt number pair from a free-text entry and resolves it against MyArtData's item
 * dictionary. Refresh clears the pair and takes the numbers from pre-split parts. It then looks up
 * the MyVar and, under it, the MyOpt, trying the option number as given, zero-padded to five
 * characters, and with leading zeros removed. The Desc and IsValid properties read what the lookup
 * found and fall back to empty or false when nothing matched.
 */
using KeyMagic.Sources.Article;
using System;

namespace KeyMagic.Sources
{
    public class MyFreeTextItem
    {
        #region m_VarNo

        /// <summary>
        /// 当前品目番号
        /// </summary>
        public string m_VarNo;

        #endregion m_VarNo

        #region m_OptNo

        /// <summary>
        /// 当前仕様番号
        /// </summary>
        public string m_OptNo;

        #endregion m_OptNo

        #region m_Var

        /// <summary>
        /// 当前品目
        /// </summary>
        MyVar m_Var;

        #endregion m_Var

        #region m_Opt

        /// <summary>
        /// 当前仕様
        /// </summary>
        MyOpt m_Opt;

        #endregion m_Opt

        #region MyFreeTextItem()

        public MyFreeTextItem()
        {
            this.m_VarNo = m_OptNo = string.Empty;
            this.m_Var = null;
            this.m_Opt = null;
        }

        #endregion MyFreeTextItem()

        #region Refresh(string[])

        /// <summary>
        /// 自由文本项目刷新
        /// </summary>
        public void Refresh(string[] sa)
        {
            // All four fields are cleared first, so a null or empty array leaves the item empty;
            // MyArtItem_FreeText passes null here to reset its slots.
            this.m_VarNo = string.Empty;
            this.m_OptNo = string.Empty;
            this.m_Var = null;
            this.m_Opt = null;

            if (sa == null)
            {
                return;
            }
            switch (sa.Length)
            {
                case 0:
                    return;

                case 1:
                    this.m_VarNo = sa[0];
                    break;

                case 2:
                    this.m_VarNo = sa[0];
                    this.m_OptNo = sa[1];
                    break;

                // The parts were split on the same delimiter, so with more than two parts only the
                // last is the option number and the rest are rejoined: parts A, B, C give the Var
                // number A + delimiter + B and the Opt number C.
                default:
                    // 品目番号中のデリミタ文字を元に戻す
                    this.m_VarNo = string.Join(MyArtItem.sDelimiter3, sa, 0, sa.Length - 1);
                    // 仕様番号
                    this.m_OptNo = sa[sa.Length - 1];
                    break;
            }

            // 品目辞書から対応する品目を探す
            if (MyArtData.m_Dict_VarOpt.TryGetValue(m_VarNo, out MyArtData.MyVarOptDict pVarOpts))
            {
                // m_Var stays set even when none of the option forms below matches.
                this.m_Var = pVarOpts.m_Var;

                // 仕様辞書から対応する仕様を探す 番号入力
                if (pVarOpts.m_Dict_Opt.TryGetValue(this.m_OptNo, out this.m_Opt) == true)
                {
                    return;
                }

                // 仕様辞書から対応する仕様を探す 5桁刻み
                string sOptNo2 = this.m_OptNo.PadLeft(5, '0');

                if (pVarOpts.m_Dict_Opt.TryGetValue(sOptNo2, out this.m_Opt) == true)
                {
                    this.m_OptNo = sOptNo2;
                    return;
                }

                // 仕様辞書から対応する仕様を探す 左側の0をデリート
                sOptNo2 = this.m_OptNo.TrimStart('0');

                if (pVarOpts.m_Dict_Opt.TryGetValue(sOptNo2, out this.m_Opt) == true)
                {
                    this.m_OptNo = sOptNo2;
                    return;
                }
            }
        }

        #endregion Refresh(string[])

        #region Desc_Var

        /// <summary>
        /// Empty string when no item was matched, and likewise for Desc_Opt with the option.
        /// </summary>
        public string Desc_Var
        {
            get
            {
                return m_Var?.Desc ?? string.Empty;
            }
        }

        #endregion Desc_Var

        #region Desc_Opt

        public string Desc_Opt
        {
            get
            {
                return m_Opt?.Desc ?? string.Empty;
            }
        }

        #endregion Desc_Opt

        #region IsEmpty

        /// <summary>
        /// True only when both numbers are blank; a failed lookup with non-blank numbers is not
        /// empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return (string.IsNullOrWhiteSpace(m_VarNo) == true) && (string.IsNullOrWhiteSpace(m_OptNo) == true);
            }
        }

        #endregion IsEmpty

        #region IsValid_Var

        public bool IsValid_Var
        {
            get
            {
                return m_Var != null;
            }
        }

        #endregion IsValid_Var

        #region IsValid_Opt

        public bool IsValid_Opt
        {
            get
            {
                return m_Opt != null;
            }
        }

        #endregion IsValid_Opt
    }
}
