/*
 * Drives two modes of a replace dialog, each turning its own input controls into a preview value
 * for every grid row. MyReplaceMode_Complete either sets a field outright or adds text before or
 * after the row's current text. It picks a text box or one of four combo boxes from the field's
 * format. MyReplaceMode_SearchAndReplace rewrites substrings of the row's text, with an optional
 * case-sensitive match. BindDynCtrls must run first, since InitCtrls, ProcessEventJobs and
 * GetValPrevA all use the controls it stores. After that, InitCtrls restores recently used values,
 * ProcessEventJobs saves them and restyles controls, and GetRowInfo builds each row's preview.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using System;
using System.Linq;
using System.Windows.Forms;

namespace KeyMagic.Sources.Dialogs
{
    //============================================================================================
    public class MyReplaceMode_Complete : MyReplaceModeBase
    {
        //------------------------------------------------------------------------------------
        MyList<(MyLabel lFldA, Control cbFldA)> m_List_DynCtrls_TextBox;
        /// <summary>
        /// Each of these lists holds the label/control pairs for one layout. All of them share the
        /// field-selector and data-type rows and differ only in the control paired with the value
        /// label. BindDynCtrls fills them, and List_DynCtrls hands one out.
        /// </summary>
        MyList<(MyLabel lFldA, Control cbFldA)> m_List_DynCtrls_ComboBox_SuitingType;
        MyList<(MyLabel lFldA, Control cbFldA)> m_List_DynCtrls_ComboBox_KeyType;
        MyList<(MyLabel lFldA, Control cbFldA)> m_List_DynCtrls_ComboBox_CylType;
        MyList<(MyLabel lFldA, Control cbFldA)> m_List_DynCtrls_ComboBox_Epos;

        //------------------------------------------------------------------------------------
        /// <summary>
        /// ［補充］を選択した場合の表示領域
        /// （フィールドに入る値が文字列であることが確定している場合。製番や管理番号）
        /// </summary>
        protected MyTextBox m_TextBox_Val;
        /// <summary>Suitingタイプ のコンボボックス</summary>
        protected MyComboBox m_ComboBox_SuitingType;
        /// <summary>キータイプ のコンボボックス</summary>
        protected MyComboBox m_ComboBox_KeyType;
        /// <summary>刻みタイプ のコンボボックス</summary>
        protected MyComboBox m_ComboBox_CylType;
        /// <summary>EPOSコード のコンボボックス</summary>
        protected MyComboBox m_ComboBox_Epos;

        //------------------------------------------------------------------------------------
        public MyReplaceMode_Complete(ReplaceModeNew mode) : base(mode, ReplaceModeClass.Complete, Mode2StrObj(mode)) { }

        /// <summary>
        /// Maps a Complete mode to the caption string ID given to the base class. Any other mode
        /// yields null.
        /// </summary>
        private static object Mode2StrObj(ReplaceModeNew mode) => mode switch
        {
            ReplaceModeNew.Complete_Full => StrID.Replace,
            ReplaceModeNew.Complete_Before => StrID.InsertBefore,
            ReplaceModeNew.Complete_After => StrID.InsertAfter,
            _ => null,
        };

        //------------------------------------------------------------------------------------
        // ラジオボタン１つごとに配置を識別するコード
        public override ReplaceLayoutMode RepLayoutMode => (FldInfo_RepFlagNew)m_Data.m_FldInfoA.Format switch
        {
            FldInfo_RepFlagNew.F_SuitingType => ReplaceLayoutMode.Complete_ComboBox_SuitingType,
            FldInfo_RepFlagNew.F_KeyType => ReplaceLayoutMode.Complete_ComboBox_KeyType,
            FldInfo_RepFlagNew.F_CylType => ReplaceLayoutMode.Complete_ComboBox_CylType,
            FldInfo_RepFlagNew.F_Epos => ReplaceLayoutMode.Complete_ComboBox_Epos,
            _ => ReplaceLayoutMode.Complete_TextBox,
        };

        //------------------------------------------------------------------------------------
        public override MyRepRowInfo GetRowInfo(MyGridRow_RepNew row)
        {
            // The base checks run first, and any row they reject is returned unchanged. The
            // field-specific checks below therefore only see rows the base accepted.
            MyRepRowInfo rowInfo = base.GetRowInfo(row);
            if (!rowInfo.IsOK)
            {
                return rowInfo;
            }

            // The virtual EPOS display field skips TryConvert. Its preview is the EPOS record
            // itself, taken straight from the combo box. First it needs an equal-lock system to be
            // set, which is checked here.
            if (m_Data.m_FldInfoA.m_Fld.p_FldID == FldID_Main.Key_Epos_VirtDisp)
            {
                if (ReferenceEquals(m_Data.m_EqualLockSys, null))
                {
                    rowInfo.Status = ReplaceStatusNew.Error_Input_NotEqualLockSys;
                    return rowInfo;
                }
                // The pattern test fails when GetValPrevA returns null or anything that is not an
                // EPOS record. For example, Complete_Before and Complete_After return a string, so
                // an EPOS field is rejected in those modes. The "please select" placeholder record
                // is also rejected, even though its type matches.
                if ((!(GetValPrevA(row) is MyRecMain_Epos recEpos)) || ReferenceEquals(recEpos, MyRecMain_Epos.m_recPleaseSelect))
                {
                    rowInfo.Status = ReplaceStatusNew.Error_Input_Value;
                    return rowInfo;
                }
                else
                {
                    rowInfo.ValPreviewA = recEpos;
                }
            }
            else if (m_Data.m_FldInfoA.m_Fld.TryConvert(GetValPrevA(row), out rowInfo.ValPreviewA) != ValidateResult.OK)
            {
                // Any value the field's TryConvert does not accept marks this row as an
                // input-value error, and no preview text is built for it.
                rowInfo.Status = ReplaceStatusNew.Error_Input_Value;
                return rowInfo;
            }

            // The display text comes from the converted value, not the raw input.
            // GetRowInfo_TargetFld then makes the final decision for the target field.
            rowInfo.DispPreviewA = GetDispStr(m_Data.m_FldInfoA, rowInfo.ValPreviewA, row);

            return GetRowInfo_TargetFld(rowInfo, row, m_Data.m_FldInfoA);
        }

        /// <summary>
        /// The value comes from m_Mode together with the layout. Complete_Full returns the selected
        /// combo value, or the raw text for the text-box layout. Complete_Before and Complete_After
        /// join the text box with the row's current field text. For example, with input "X-" and
        /// field text "123", Before gives "X-123" and After gives "123X-". When row is null, only
        /// the input text is returned.
        /// </summary>
        protected override object GetValPrevA(MyGridRow_RepNew row)
        {
            MyFldInfo_RepNew fldInfo = m_Data.m_FldInfoA;
            string val = m_TextBox_Val.p_TextBox.Text;

            switch (m_Mode)
            {
                case ReplaceModeNew.Complete_Full:
                    switch (RepLayoutMode)
                    {
                        case ReplaceLayoutMode.Complete_ComboBox_SuitingType: return m_ComboBox_SuitingType.SelectedItemValueAs<SuitingType>();
                        case ReplaceLayoutMode.Complete_ComboBox_KeyType: return m_ComboBox_KeyType.SelectedItemValueAs<KeyType>();
                        case ReplaceLayoutMode.Complete_ComboBox_CylType: return m_ComboBox_CylType.SelectedItemValueAs<CylType>();
                        case ReplaceLayoutMode.Complete_ComboBox_Epos: return m_ComboBox_Epos.SelectedItemValueAs<MyRecMain_Epos>();
                        case ReplaceLayoutMode.Complete_TextBox: return val;
                    }
                    break;
                case ReplaceModeNew.Complete_Before:
                    return (row == null) ? val : val + GetRecFldTxt(fldInfo, row);
                case ReplaceModeNew.Complete_After:
                    return (row == null) ? val : GetRecFldTxt(fldInfo, row) + val;
            }

            // Reached when no case above matched, such as a mode outside the three Complete modes.
            // Callers then get null, which GetRowInfo treats as an input-value error unless
            // TryConvert accepts null.
            return null;
        }

        //------------------------------------------------------------------------------------
        public override void ProcessEventJobs(MyHashSet<ReplaceEventJob> hash)
        {
            // The base jobs run first, so IsEnabled reflects the base's processing before the
            // controls here are updated.
            base.ProcessEventJobs(hash);

            // Each flag selects one control group to refresh. Several can be set in one call, and
            // each group is handled on its own.
            bool RefreshTextBox = hash.Contains(ReplaceEventJob.TextBox_Complete);
            bool RefreshComboBox_SuitingType = hash.Contains(ReplaceEventJob.ComboBox_Complete_SuitingType);
            bool RefreshComboBox_KeyType = hash.Contains(ReplaceEventJob.ComboBox_Complete_KeyType);
            bool RefreshComboBox_CylType = hash.Contains(ReplaceEventJob.ComboBox_Complete_CylType);
            bool RefreshComboBox_Epos = hash.Contains(ReplaceEventJob.ComboBox_Complete_Epos);

            //
            // テキストボックス
            //
            if (RefreshTextBox)
            {
                // The text is saved as the recently used value for this field format only while
                // the mode is enabled. InitCtrls later restores it from there.
                if (IsEnabled)
                {
                    //--------------------------------------------------------------
                    // テキストボックスの有効/無効
                    m_Data.m_RecentlyUsedVal.SetVal_Complete_TextBox(m_Data.m_FldInfoA.Format, m_TextBox_Val.p_TextBox.Text);
                    m_TextBox_Val.p_TextBox.Enabled = true;
                }
                else
                {
                    m_TextBox_Val.p_TextBox.Enabled = false;
                }

                TextBoxDisplayStyle style;
                // The Error style is used only when the field fits this mode and the text fails
                // string conversion. A field that does not fit the mode always gets the Normal
                // style.
                if (IsFldCompatibelWithMode(m_Data.m_FldInfoA))
                {
                    if (m_Data.m_FldInfoA.m_Fld.TryConvertFromString(m_TextBox_Val.p_TextBox.Text, out _))
                    {
                        style = TextBoxDisplayStyle.Normal;
                    }
                    else
                    {
                        style = TextBoxDisplayStyle.Error;
                    }
                }
                else
                {
                    style = TextBoxDisplayStyle.Normal;
                }

                m_TextBox_Val.p_DisplayStyle = style;
            }

            //
            // コンボボックス
            //
            if (RefreshComboBox_SuitingType)
            {
                // Saves the selected suiting type, then flags each item. An item is Normal when it
                // suits the current table: cylinder suiting types for CylSuiting, key suiting
                // types for KeySuiting. For any other table, every item is flagged OnError2.
                m_Data.m_RecentlyUsedVal.SetVal_Complete_SuitingType(m_ComboBox_SuitingType.SelectedItemValueAs<SuitingType>());

                foreach (MyComboBoxItem cbItem in m_ComboBox_SuitingType.Items)
                {

                    ComboBoxItemFlag flag = m_Data.m_Tbl.p_TblID switch
                    {
                        TblID_Main.CylSuiting => MyFldValues.IsCylSuitingType((SuitingType)cbItem.p_Value) ? ComboBoxItemFlag.Normal : ComboBoxItemFlag.OnError2,
                        TblID_Main.KeySuiting => MyFldValues.IsKeySuitingType((SuitingType)cbItem.p_Value) ? ComboBoxItemFlag.Normal : ComboBoxItemFlag.OnError2,
                        _ => ComboBoxItemFlag.OnError2,
                    };
                    cbItem.RepFlag(flag);
                }

                // Repaints the combo box so the new per-item flags become visible.
                m_ComboBox_SuitingType.Refresh();
            }

            if (RefreshComboBox_KeyType)
            {
                m_Data.m_RecentlyUsedVal.SetVal_Complete_KeyType(m_ComboBox_KeyType.SelectedItemValueAs<KeyType>());

                foreach (MyComboBoxItem cbItem in m_ComboBox_KeyType.Items)
                {
                    // An item is Normal only if MyFldValues accepts it as a key type; all others
                    // are flagged OnError2.
                    ComboBoxItemFlag flag = MyFldValues.IsKeyType((KeyType)cbItem.p_Value) ? ComboBoxItemFlag.Normal : ComboBoxItemFlag.OnError2;
                    cbItem.RepFlag(flag);
                }

                m_ComboBox_KeyType.Refresh();
            }

            if (RefreshComboBox_CylType)
            {
                m_Data.m_RecentlyUsedVal.SetVal_Complete_CylType(m_ComboBox_CylType.SelectedItemValueAs<CylType>());

                foreach (MyComboBoxItem cbItem in m_ComboBox_CylType.Items)
                {
                    // An item is Normal only if MyFldValues accepts it as a cylinder type; all
                    // others are flagged OnError2.
                    ComboBoxItemFlag flag = MyFldValues.IsCylType((CylType)cbItem.p_Value) ? ComboBoxItemFlag.Normal : ComboBoxItemFlag.OnError2;
                    cbItem.RepFlag(flag);
                }

                m_ComboBox_CylType.Refresh();
            }

            if (RefreshComboBox_Epos)
            {
                m_Data.m_RecentlyUsedVal.SetVal_Complete_Epos(m_ComboBox_Epos.SelectedItemValueAs<MyRecMain_Epos>());

                foreach (MyComboBoxItem cbItem in m_ComboBox_Epos.Items)
                {
                    MyRecMain_Epos rec = cbItem.p_Value as MyRecMain_Epos;
                    // Only the "please select" placeholder record is flagged; every real EPOS
                    // record stays Normal.
                    var flag = ReferenceEquals(rec, MyRecMain_Epos.m_recPleaseSelect) ? ComboBoxItemFlag.OnError2 : ComboBoxItemFlag.Normal;
                    cbItem.RepFlag(flag);
                }

                m_ComboBox_Epos.Refresh();
            }
        }

        //------------------------------------------------------------------------------------
        public virtual void BindDynCtrls(MyLabel lFldA, MyComboBox cbFldA,
            MyLabel lDataType, MyTextBox tbDataType,
            MyLabel lVal, MyTextBox tbVal,
            MyComboBox cbSuitingType, MyComboBox cbKeyType, MyComboBox cbCylType, MyComboBox cbEpos
            )
        {
            // Must be called before any other member touches the controls, because the fields stay
            // null until now. All five lists start with the same two rows. Only the third row
            // differs: the value label is paired with the text box or with one combo box, so one
            // label is shared across the layouts.
            m_TextBox_Val = tbVal;

            m_List_DynCtrls_TextBox = new()
            {
                (lFldA, cbFldA),
                (lDataType, tbDataType),
                (lVal, tbVal)
            };

            m_ComboBox_SuitingType = cbSuitingType;
            m_ComboBox_KeyType = cbKeyType;
            m_ComboBox_CylType = cbCylType;
            m_ComboBox_Epos = cbEpos;

            m_List_DynCtrls_ComboBox_SuitingType = new()
            {
                (lFldA, cbFldA),
                (lDataType, tbDataType),
                (lVal, cbSuitingType)
            };

            m_List_DynCtrls_ComboBox_KeyType = new()
            {
                (lFldA, cbFldA),
                (lDataType, tbDataType),
                (lVal, cbKeyType)
            };

            m_List_DynCtrls_ComboBox_CylType = new()
            {
                (lFldA, cbFldA),
                (lDataType, tbDataType),
                (lVal, cbCylType)
            };

            m_List_DynCtrls_ComboBox_Epos = new()
            {
                (lFldA, cbFldA),
                (lDataType, tbDataType),
                (lVal, cbEpos)
            };
        }

        /// <summary>
        /// Picks the pair list by field format, using the same mapping as RepLayoutMode. Every read
        /// builds a new MyList from that list and base.List_DynCtrls.
        /// </summary>
        public override MyList<(MyLabel, Control)> List_DynCtrls
        {
            get
            {
                switch ((FldInfo_RepFlagNew)m_Data.m_FldInfoA.Format)
                {
                    case FldInfo_RepFlagNew.F_SuitingType:
                        return new MyList<(MyLabel lFldA, Control cbFldA)>(m_List_DynCtrls_ComboBox_SuitingType, base.List_DynCtrls);
                    case FldInfo_RepFlagNew.F_KeyType:
                        return new MyList<(MyLabel lFldA, Control cbFldA)>(m_List_DynCtrls_ComboBox_KeyType, base.List_DynCtrls);
                    case FldInfo_RepFlagNew.F_CylType:
                        return new MyList<(MyLabel lFldA, Control cbFldA)>(m_List_DynCtrls_ComboBox_CylType, base.List_DynCtrls);
                    case FldInfo_RepFlagNew.F_Epos:
                        return new MyList<(MyLabel lFldA, Control cbFldA)>(m_List_DynCtrls_ComboBox_Epos, base.List_DynCtrls);
                    default:
                        return new MyList<(MyLabel lFldA, Control cbFldA)>(m_List_DynCtrls_TextBox, base.List_DynCtrls);
                }
            }
        }

        public override void InitCtrls()
        {
            // When no field has been chosen yet, every value control goes back to its placeholder.
            // The EPOS combo is matched by a null value rather than by the placeholder record.
            if (m_Data.m_FldInfoA.IsPleaseSelect)
            {
                m_TextBox_Val.p_TextBox.Clear();
                m_ComboBox_SuitingType.SelectItemByValue((SuitingType x) => x == SuitingType.PleaseSelect);
                m_ComboBox_KeyType.SelectItemByValue((KeyType x) => x == KeyType.PleaseSelect);
                m_ComboBox_CylType.SelectItemByValue((CylType x) => x == CylType.PleaseSelect);
                m_ComboBox_Epos.SelectItemByValue((MyRecMain_Epos x) => ReferenceEquals(x, null));
            }
            else
            {
                // In Complete_Full, each combo format restores its recently used selection and
                // takes focus. Each of these cases returns here, so base.InitCtrls at the end runs
                // only for the text-box and placeholder paths.
                if (m_Mode == ReplaceModeNew.Complete_Full)
                {
                    switch ((FldInfo_RepFlagNew)m_Data.m_FldInfoA.Format)
                    {
                        case FldInfo_RepFlagNew.F_SuitingType:
                            {
                                SuitingType st = m_Data.m_RecentlyUsedVal.GetVal_Complete_SuitingType();
                                m_ComboBox_SuitingType.SelectItemByValue((SuitingType x) => x == st);
                                m_ComboBox_SuitingType.Focus();
                            }
                            return;

                        case FldInfo_RepFlagNew.F_KeyType:
                            {
                                KeyType st = m_Data.m_RecentlyUsedVal.GetVal_Complete_KeyType();
                                m_ComboBox_KeyType.SelectItemByValue((KeyType x) => x == st);
                                m_ComboBox_KeyType.Focus();
                            }
                            return;

                        case FldInfo_RepFlagNew.F_CylType:
                            {
                                CylType st = m_Data.m_RecentlyUsedVal.GetVal_Complete_CylType();
                                m_ComboBox_CylType.SelectItemByValue((CylType x) => x == st);
                                m_ComboBox_CylType.Focus();
                            }
                            return;

                        case FldInfo_RepFlagNew.F_Epos:
                            {
                                MyRecMain_Epos recEpos = m_Data.m_RecentlyUsedVal.GetVal_Complete_Epos();
                                m_ComboBox_Epos.SelectItemByValue((MyRecMain_Epos x) => ReferenceEquals(x, recEpos));
                                m_ComboBox_Epos.Focus();
                            }
                            return;
                    }
                }

                // Reached for Before/After modes and for text-box formats. The text box is
                // restored from the recent value stored for this field format and shown with the
                // Normal style until the next refresh.
                m_TextBox_Val.p_TextBox.Text = m_Data.m_RecentlyUsedVal.GetVal_Complete_TextBox(m_Data.m_FldInfoA.Format);
                m_TextBox_Val.p_DisplayStyle = TextBoxDisplayStyle.Normal;
                m_TextBox_Val.p_TextBox.Focus();
            }

            base.InitCtrls();
        }

        //------------------------------------------------------------------------------------
    }

    //============================================================================================
    public class MyReplaceMode_SearchAndReplace : MyReplaceModeBase
    {
        //--------------------------------------------------------------------------------------
        MyList<(MyLabel lFldA, Control cbFldA)> m_List_DynCtrls;

        /// <summary>
        /// These controls are null until BindDynCtrls runs. The text-changed and check-state
        /// handlers are attached to them there.
        /// </summary>
        CheckBox m_CheckBox_CaseSens;
        MyTextBox m_TextBox_SearchFor;
        MyTextBox m_TexpBox_RepBy;

        //--------------------------------------------------------------------------------------
        public MyReplaceMode_SearchAndReplace() : base(ReplaceModeNew.SearchAndReplace, ReplaceModeClass.SearchAndReplace, StrID.RepOp_Partial) { }

        // ラジオボタン１つごとに配置を識別するコード
        public override ReplaceLayoutMode RepLayoutMode => ReplaceLayoutMode.SearchAnsReplace;

        /// <summary>
        /// With no row, the preview is just the replacement text. With a row, every match of the
        /// search text in the field text is replaced. For example, with "ab-AB", search "ab" and
        /// replacement "x", a case-insensitive match gives "x-x" and a case-sensitive one gives
        /// "x-AB".
        /// </summary>
        protected override object GetValPrevA(MyGridRow_RepNew row)
        {
            string repBy = m_TexpBox_RepBy.p_TextBox.Text;
            if (ReferenceEquals(row, null))
            {
                return repBy;
            }

            string searchFor = m_TextBox_SearchFor.p_TextBox.Text;
            string val = GetRecFldTxt(m_Data.m_FldInfoA, row);
            if (searchFor.Length > 0)
            {
                // Both comparisons are ordinal and ignore culture. The checkbox only chooses
                // whether letter case must match.
                StringComparison cmp = m_CheckBox_CaseSens.Checked ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
                return val.Replace(searchFor, repBy, cmp);
            }
            else
            {
                // An empty search string leaves the text unchanged. String.Replace throws
                // ArgumentException for an empty old value, so that call is avoided here.
                return val;
            }
        }

        public override MyRepRowInfo GetRowInfo(MyGridRow_RepNew row)
        {
            // The base checks run first, and any row they reject is returned unchanged.
            MyRepRowInfo rowInfo = base.GetRowInfo(row);
            if (!rowInfo.IsOK)
            {
                return rowInfo;
            }

            // The replaced text must still convert to the field's type. If it does not, the row
            // becomes an input-value error and gets no preview.
            if (m_Data.m_FldInfoA.m_Fld.TryConvert(GetValPrevA(row), out rowInfo.ValPreviewA) != ValidateResult.OK)
            {
                rowInfo.Status = ReplaceStatusNew.Error_Input_Value;
                return rowInfo;
            }

            rowInfo.DispPreviewA = GetDispStr(m_Data.m_FldInfoA, rowInfo.ValPreviewA, row);

            return GetRowInfo_TargetFld(rowInfo, row, m_Data.m_FldInfoA);
        }

        public void BindDynCtrls(MyLabel lFldA, MyComboBox cbFldA,
            MyLabel lDataType, MyTextBox tbDataType, CheckBox cbCaseSens, MyLabel lSearchFor, MyTextBox tbSearchFor,
            MyLabel lRepBy, MyTextBox tbRepBy)
        {
            // Each bound control gets a handler here, so edits reach OnEvent without the dialog
            // wiring them itself.
            m_CheckBox_CaseSens = cbCaseSens;
            cbCaseSens.CheckStateChanged += OnCheckBox_CheckStateChanged;

            m_TextBox_SearchFor = tbSearchFor;
            m_TextBox_SearchFor.p_TextBox.TextChanged += OnTextChanged_SearchFor;

            m_TexpBox_RepBy = tbRepBy;
            m_TexpBox_RepBy.p_TextBox.TextChanged += OnTextChanged_ReplaceBy;

            // The case-sensitivity checkbox has no label, so its pair holds null in the label
            // slot.
            m_List_DynCtrls = new()
            {
                (lFldA, cbFldA),
                (lDataType, tbDataType),
                (null, cbCaseSens),
                (lSearchFor, tbSearchFor),
                (lRepBy, tbRepBy),
            };
        }

        /// <summary>
        /// Each handler only forwards its control's change to OnEvent as a distinct ReplaceEvent.
        /// </summary>
        private void OnTextChanged_SearchFor(object sender, EventArgs e)
        {
            OnEvent(ReplaceEvent.TextBox_SearchFor);
        }

        private void OnTextChanged_ReplaceBy(object sender, EventArgs e)
        {
            OnEvent(ReplaceEvent.TextBox_ReplaceBy);
        }

        private void OnCheckBox_CheckStateChanged(object sender, EventArgs e)
        {
            OnEvent(ReplaceEvent.CheckBox_CaseSens);
        }

        public override void ProcessEventJobs(MyHashSet<ReplaceEventJob> hash)
        {
            base.ProcessEventJobs(hash);

            // A change to any one of the three inputs refreshes all three together. While enabled,
            // the triple is saved as one recent value keyed by field format, and the controls are
            // enabled. Otherwise they are all disabled.
            if (hash.Contains(ReplaceEventJob.TextBox_SearchFor) || hash.Contains(ReplaceEventJob.TextBox_ReplaceBy) || hash.Contains(ReplaceEventJob.CheckBox_CaseSens))
            {
                if (IsEnabled)
                {
                    this.m_Data.m_RecentlyUsedVal.SetVal_SearchAndReplace(m_Data.m_FldInfoA.Format,
                        (m_CheckBox_CaseSens.Checked, m_TextBox_SearchFor.p_TextBox.Text, m_TexpBox_RepBy.p_TextBox.Text)
                        );

                    m_CheckBox_CaseSens.Enabled = true;
                    m_TextBox_SearchFor.p_TextBox.Enabled = true;
                    m_TexpBox_RepBy.p_TextBox.Enabled = true;
                }
                else
                {
                    m_CheckBox_CaseSens.Enabled = false;
                    m_TextBox_SearchFor.p_TextBox.Enabled = false;
                    m_TexpBox_RepBy.p_TextBox.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Every read builds a new MyList from this mode's pairs and base.List_DynCtrls.
        /// </summary>
        public override MyList<(MyLabel, Control)> List_DynCtrls => new MyList<(MyLabel lFldA, Control cbFldA)>(m_List_DynCtrls, base.List_DynCtrls);

        public override void InitCtrls()
        {
            (bool CaseSens, string SearchFor, string ReplaceBy) v = m_Data.m_RecentlyUsedVal.GetVal_SearchAndReplace(m_Data.m_FldInfoA.Format);
            // Restores the triple saved for this field format. Setting Checked and Text can raise
            // the handlers bound above, which route through OnEvent.
            m_CheckBox_CaseSens.Checked = v.CaseSens;
            m_TextBox_SearchFor.p_TextBox.Text = v.SearchFor;
            m_TexpBox_RepBy.p_TextBox.Text = v.ReplaceBy;

            // Focus goes to the search box, since the search text is the main input for this mode.
            m_TextBox_SearchFor.p_TextBox.Focus();

            base.InitCtrls();
        }
    }
}
