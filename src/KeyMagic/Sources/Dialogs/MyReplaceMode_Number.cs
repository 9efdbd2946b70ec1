/*
 * Numbering replace modes: each row's field A gets a number made from a start value plus the row
 * offset times a step, zero-padded and wrapped in a prefix and a suffix. The number either
 * replaces the field or is put before or after its current text. The four text boxes are read
 * again for every preview, checked against field A's format, and marked as errors when start or
 * step do not parse. Their contents are saved and restored as recently used values per field A
 * format. BindDynCtrls must run before the other members that use the text boxes.
 */
using System;
using KeyMagic.Sources.DataBase;
using System.Linq;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;

namespace KeyMagic.Sources.Dialogs
{
    public class MyReplaceMode_Number : MyReplaceModeBase
    {
		#region メンバー変数

		/// <summary>
		/// Label/control pairs this mode adds to the dialog, set by BindDynCtrls.
		/// </summary>
		private MyList<(MyLabel, Control)> m_List_DynCtrls;

        protected MyTextBox m_TextBox_Prefix;
        protected MyTextBox m_TextBox_Suffix;

        protected MyTextBox m_TextBox_Start;
        protected MyTextBox m_TextBox_Step;

		#endregion

		#region 初期化

		public MyReplaceMode_Number(ReplaceModeNew mode)
            : base(
            mode,
            ReplaceModeClass.Number,
            Mode2StrObj(mode)
            )
        {
        }

        private static object Mode2StrObj(ReplaceModeNew mode)
        {
            switch (mode)
            {
                case ReplaceModeNew.Number_Replace:
                    return StrID.NumberReplace;

                case ReplaceModeNew.Number_Before:
                    return StrID.NumberInsertBefore;

                case ReplaceModeNew.Number_After:
                    return StrID.NumberInsertAfter;

                default:
                    return null;
            }
        }

		#endregion

		#region 置換モード

		public override ReplaceLayoutMode RepLayoutMode
        {
            get
            {
                return ReplaceLayoutMode.Number;
            }
        }

		#endregion

		#region プレビュー生成
        
		/// <summary>
		/// Computes the new text for field A. Start or step that do not parse as long give null. A
		/// null row gives the empty string, since there is no row offset to number with.
		/// </summary>
		protected override object GetValPrevA(MyGridRow_RepNew row)
        {
            var prefix = m_TextBox_Prefix.p_TextBox.Text;
            var suffix = m_TextBox_Suffix.p_TextBox.Text;
            
            var txtStart = m_TextBox_Start.p_TextBox.Text.Trim();
            // Start and step are trimmed before parsing, while prefix and suffix are used exactly
            // as typed, spaces included.
            if (!long.TryParse(txtStart, out var start))
                return null;
            
            var txtStep = m_TextBox_Step.p_TextBox.Text.Trim();
            if (!long.TryParse(txtStep, out var step))
                return null;

            if (row == null)
                return String.Empty;

            // The padding width is the length of the trimmed start text. Example: start "007",
            // step "5", row offset 2 gives 7 + 2*5 = 17, formatted "D3" as "017". With prefix "K-"
            // the result is "K-017".
            var strLength = txtStart.Length;
            // checked makes a long overflow throw OverflowException instead of wrapping around; it
            // is not caught here.
            var currentNum = checked(start + row.m_RowOff * step);
            var str = prefix + currentNum.ToString($"D{strLength}") + suffix;

            switch (m_Mode)
            {
                case ReplaceModeNew.Number_Replace:
                    return str;

                // Insert-before puts the number in front of the current text of A; insert-after
                // appends it.
                case ReplaceModeNew.Number_Before:
                    return str + GetRecFldTxt(m_Data.m_FldInfoA, row);

                case ReplaceModeNew.Number_After:
                    return GetRecFldTxt(m_Data.m_FldInfoA, row) + str;

                default:
                    return null;
            }
        }

		#endregion

		#region 置換できるか

		/// <summary>
		/// After the base checks, the generated text must convert into field A. Any other result
		/// than OK is an input error, which disables the start button, because start, step or the
		/// prefix and suffix are shared by all rows. A row that passes then gets its target field
		/// check.
		/// </summary>
		public override MyRepRowInfo GetRowInfo(MyGridRow_RepNew row)
        {
            var info = base.GetRowInfo(row);
            if (!info.IsOK)
                return info;

            // 書式が間違ってるといけないので
            var ret = m_Data.m_FldInfoA.m_Fld.TryConvert(GetValPrevA(row), out info.ValPreviewA);
            if (ret != ValidateResult.OK)
            {
                info.Status = ReplaceStatusNew.Error_Input_Value;
                return info;
            }
            info.DispPreviewA = GetDispStr(m_Data.m_FldInfoA, info.ValPreviewA, row);

            // Only field A is written in these modes, so only A is checked as a target.
            info = GetRowInfo_TargetFld(info, row, m_Data.m_FldInfoA);
            return info;
        }

        #endregion

        #region フィールド情報変更イベント(×InfoCtrl_RepFldUpdateインターフェース, ○プロセッサ)

        /// <summary>
        /// イベントを処理する
        /// </summary>
        public override void ProcessEventJobs(MyHashSet<ReplaceEventJob> hash)
        {
            base.ProcessEventJobs(hash);
            // A change in any of the four boxes saves all four raw texts under field A's format,
            // so each format keeps its own numbering settings.
            if (hash.Contains(ReplaceEventJob.TextBox_Prefix) ||
                hash.Contains(ReplaceEventJob.TextBox_Start) ||
                hash.Contains(ReplaceEventJob.TextBox_Step) ||
                hash.Contains(ReplaceEventJob.TextBox_Suffix)
                )
            {
                if (IsEnabled)
                {
                    m_Data.m_RecentlyUsedVal.SetVal_Number(m_Data.m_FldInfoA.Format, (m_TextBox_Prefix.p_TextBox.Text, m_TextBox_Start.p_TextBox.Text, m_TextBox_Step.p_TextBox.Text, m_TextBox_Suffix.p_TextBox.Text));
                    m_TextBox_Prefix.p_TextBox.Enabled = true;
                    m_TextBox_Start.p_TextBox.Enabled = true;
                    m_TextBox_Step.p_TextBox.Enabled = true;
                    m_TextBox_Suffix.p_TextBox.Enabled = true;
                }
                else
                {
                    m_TextBox_Prefix.p_TextBox.Enabled = false;
                    m_TextBox_Start.p_TextBox.Enabled = false;
                    m_TextBox_Step.p_TextBox.Enabled = false;
                    m_TextBox_Suffix.p_TextBox.Enabled = false;
                }
            }
            if (hash.Contains(ReplaceEventJob.TextBox_Start))
            {
                var txtStart = m_TextBox_Start.p_TextBox.Text.Trim();
                var style = TextBoxDisplayStyle.Normal;
                // The error style appears only while the mode is enabled and the trimmed text is
                // not a valid long, so a disabled mode never shows a red box.
                if (IsEnabled && !long.TryParse(txtStart, out var _))
                {
                    style = TextBoxDisplayStyle.Error;
                }
                m_TextBox_Start.p_DisplayStyle = style;
            }
            if (hash.Contains(ReplaceEventJob.TextBox_Step))
            {
                var txtStep = m_TextBox_Step.p_TextBox.Text.Trim();
                var style = TextBoxDisplayStyle.Normal;
                if (IsEnabled && !long.TryParse(txtStep, out var _))
                {
                    style = TextBoxDisplayStyle.Error;
                }
                m_TextBox_Step.p_DisplayStyle = style;
            }
        }
        #endregion
        
        #region 表示

        /// <summary>
        /// The parameter order differs from the display order. The list puts start and step between
        /// prefix and suffix.
        /// </summary>
        public void BindDynCtrls(MyLabel lFldA, MyComboBox cbFldA, MyLabel lDataType, MyTextBox tbDataType, MyLabel lPrefix, MyTextBox tbPrefix, MyLabel lSuffix, MyTextBox tbSuffix, MyLabel lStart, MyTextBox tbStart, MyLabel lStep, MyTextBox tbStep)
		{
            m_TextBox_Prefix = tbPrefix;
            m_TextBox_Suffix = tbSuffix;
            m_TextBox_Start = tbStart;
            m_TextBox_Step = tbStep;

            m_List_DynCtrls = new MyList<(MyLabel, Control)>
            {
                (lFldA, cbFldA),
                (lDataType, tbDataType),
                (lPrefix, tbPrefix),
                (lStart, tbStart),
                (lStep, tbStep),
                (lSuffix, tbSuffix),
            };
		}

        public override MyList<(MyLabel, Control)> List_DynCtrls
        {
            get
            {
                return new MyList<(MyLabel, Control)>(m_List_DynCtrls, base.List_DynCtrls);
            }
        }

		#endregion

		#region 初期化イベント

		public override void InitCtrls()
        {
            (string Prefix, string Start, string Step, string Suffix) rec;
            // Restores the four texts saved for field A's format and focuses the prefix box. The
            // base InitCtrls runs after that.
            rec = m_Data.m_RecentlyUsedVal.GetVal_Number(m_Data.m_FldInfoA.Format);
            m_TextBox_Prefix.p_TextBox.Text = rec.Prefix;
            m_TextBox_Start.p_TextBox.Text = rec.Start;
            m_TextBox_Step.p_TextBox.Text = rec.Step;
            m_TextBox_Suffix.p_TextBox.Text = rec.Suffix;
            m_TextBox_Prefix.p_TextBox.Focus();

            base.InitCtrls();
        }
        #endregion
    }
}
