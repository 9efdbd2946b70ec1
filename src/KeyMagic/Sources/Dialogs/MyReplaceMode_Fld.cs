/*
 * Field-to-field replace modes (copy, move, swap) between a source field A and a target field B
 * chosen in a combo box. For each row, the row info from the base class is checked further. B must
 * be selected, differ from A and have a compatible format, and then the preview values are built
 * by converting display texts into the destination fields. The compatibility table depends on the
 * mode and is built once. It also decides which entries the B combo box shows. The dialog must
 * call BindDynCtrls before InitCtrls or ProcessEventJobs, since those use the bound controls. The
 * chosen B is stored as a recently used value and restored on init.
 */
using System;
using System.Windows.Forms;

using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources.Dialogs
{
    public class MyReplaceMode_Fld : MyReplaceModeBase
    {
        #region メンバー変数
        
        /// <summary>
        /// Label/control pairs this mode adds to the dialog, in display order, set by BindDynCtrls.
        /// </summary>
        private MyList<(MyLabel, Control)> m_List_DynCtrls;

        private MyComboBox m_ComboBox_FldB;
        private MyTextBox m_TextBox_DataTypeB;

        /// <summary>
        /// Maps field A's format to the set of field B formats allowed with it. It is null until
        /// IsFldBCompatibleWithFldA first runs and is then reused, so it reflects m_Mode at that
        /// first call.
        /// </summary>
        private MyDictionary<FldInfo_RepFlagNew, MyHashSet<FldInfo_RepFlagNew>> dictCompatible;

        #endregion

        #region 初期化

        public MyReplaceMode_Fld(ReplaceModeNew mode)
            : base(
            mode,
            ReplaceModeClass.Fld,
            Mode2StrObj(mode)
            )
        {
        }

        /// <summary>
        /// Resource string naming the mode for the base class. Modes that are not field modes give
        /// null.
        /// </summary>
        private static object Mode2StrObj(ReplaceModeNew mode)
        {
            switch (mode)
            {
                case ReplaceModeNew.Fld_Copy:
                    return StrID.RepOp_Cpy;

                case ReplaceModeNew.Fld_Move:
                    return StrID.RepOp_Move;

                case ReplaceModeNew.Fld_Swap:
                    return StrID.RepOp_Swap;

                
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
                return ReplaceLayoutMode.Fld;
            }
        }

        #endregion
        
        #region プレビュー生成

        /// <summary>
        /// The checks run in a fixed order and the first failure wins. After the base checks come:
        /// B selected, B differs from A, B's current value is read, formats are compatible, then
        /// the previews are built and finally the target fields are checked. A null row stands for
        /// the dialog-wide check and stops after compatibility.
        /// </summary>
        public override MyRepRowInfo GetRowInfo(MyGridRow_RepNew row)
        {
            var info = base.GetRowInfo(row);
            // Failures from the base class, such as a problem with field A, are returned
            // unchanged.
            if (!info.IsOK)
                return info;

            // フィールドがちゃんと埋まってるかどうか
            if (m_Data.m_FldInfoB.IsPleaseSelect)
            {
                info.Status = ReplaceStatusNew.Error_Input_Fld_PleaseSel;
                return info;
            }

            // Copying, moving or swapping a field onto itself is rejected before the compatibility
            // lookup.
            if (m_Data.m_FldInfoA == m_Data.m_FldInfoB)
            {
                info.Status = ReplaceStatusNew.Error_Input_Fld_Equal;
                return info;
            }

            // 置換後の値を取得
            if (row != null)
            {
                // B's current value is read before the compatibility check, so the grid can show
                // it even when the row then fails as incompatible.
                info.DispB = GetRecFldTxt(m_Data.m_FldInfoB, row);
                info.ValB = GetRecFldVal(m_Data.m_FldInfoB, row);
            }

            // フィールドの互換性をチェック
            if (!IsFldBCompatibleWithFldA(m_Data.m_FldInfoB))
            {
                // An input error: it disables the start button through StatusClass and is shown in
                // the text box for every row.
                info.Status = ReplaceStatusNew.Error_Input_Fld_NotCompatibleWithFld;
                return info;
            }

            // 境界条件のときはチェックくらいまで
            if (row == null)
            {
                // For the dialog-wide check there is no record, so no preview can be built.
                // Passing the field checks is enough.
                info.Status = ReplaceStatusNew.OK;
                return info;
            }
            
            // プレビュー値を取得
            switch (m_Mode)
            {
                // Copy leaves A as it is and writes A's display text into B. Example: A shows "12"
                // and B is an integer field, so ValPreviewB becomes B's conversion of "12".
                case ReplaceModeNew.Fld_Copy:
                    info.DispPreviewA = info.DispA;
                    info.ValPreviewA = info.ValA;

                    // The conversion uses A's display text, so the text must parse in B's format.
                    // A failure is a record error, which leaves the start button enabled.
                    if (!m_Data.m_FldInfoB.m_Fld.TryConvertFromString(info.DispA, out info.ValPreviewB))
                    {
                        info.Status = ReplaceStatusNew.Error_Record_Value;
                        return info;
                    }
                    info.DispPreviewB = GetDispStr(m_Data.m_FldInfoB, info.ValPreviewB, row);
                    break;

                case ReplaceModeNew.Fld_Move:
                    // Move empties A by converting the empty string. If A's field cannot hold an
                    // empty value, the row fails as a record error.
                    if (!m_Data.m_FldInfoA.m_Fld.TryConvertFromString(string.Empty, out info.ValPreviewA))
                    {
                        info.Status = ReplaceStatusNew.Error_Record_Value;
                        return info;
                    }
                    info.DispPreviewA = GetDispStr(m_Data.m_FldInfoA, info.ValPreviewA, row);

                    if (!m_Data.m_FldInfoB.m_Fld.TryConvertFromString(info.DispA, out info.ValPreviewB))
                    {
                        info.Status = ReplaceStatusNew.Error_Record_Value;
                        return info;
                    }
                    info.DispPreviewB = GetDispStr(m_Data.m_FldInfoB, info.ValPreviewB, row);
                    break;

                case ReplaceModeNew.Fld_Swap:
                    // Swap converts each side's display text into the other field. DispB was
                    // filled above, so B's current text is available here.
                    if (!m_Data.m_FldInfoA.m_Fld.TryConvertFromString(info.DispB, out info.ValPreviewA))
                    {
                        info.Status = ReplaceStatusNew.Error_Record_Value;
                        return info;
                    }
                    info.DispPreviewA = GetDispStr(m_Data.m_FldInfoA, info.ValPreviewA, row);

                    if (!m_Data.m_FldInfoB.m_Fld.TryConvertFromString(info.DispA, out info.ValPreviewB))
                    {
                        info.Status = ReplaceStatusNew.Error_Record_Value;
                        return info;
                    }
                    info.DispPreviewB = GetDispStr(m_Data.m_FldInfoB, info.ValPreviewB, row);
                    break;
                default:
                    return info;
            }

            switch (m_Mode)
            {
                case ReplaceModeNew.Fld_Copy:
                    // Copy writes only into B, so only B is checked as a target.
                    info = GetRowInfo_TargetFld(info, row, m_Data.m_FldInfoB);
                    break;

                // This empty case falls through to Fld_Swap: move changes both fields, so both are
                // checked as targets, A first.
                case ReplaceModeNew.Fld_Move:

                case ReplaceModeNew.Fld_Swap:
                    info = GetRowInfo_TargetFld(info, row, m_Data.m_FldInfoA);
                    if (!info.IsOK)
                        return info;

                    info = GetRowInfo_TargetFld(info, row, m_Data.m_FldInfoB);
                    break;

                default:
                    MyEnvironment.ShowDebugMsgBox();
                    break;
            }
            return info;
        }

        /// <summary>
        /// Returns false when either side is unselected or both are the same field. Otherwise it
        /// looks up A's format in the table for the mode and checks for B's format in the allowed
        /// set. A format of A missing from the table allows no B at all.
        /// </summary>
        private bool IsFldBCompatibleWithFldA(MyFldInfo_RepNew fldInfoB)
        {
            var fldInfoA = m_Data.m_FldInfoA;
            if (fldInfoA == fldInfoB || fldInfoA.IsPleaseSelect || fldInfoB.IsPleaseSelect)
                return false;

            // Built on first use only. The contents are fixed per mode, and later calls just look
            // them up.
            if (dictCompatible == null)
            {
                switch (m_Mode)
                {
                    case ReplaceModeNew.Fld_Copy:
                        // Copy is one-way. Example: A as F_Int may go to F_Str, F_Int, F_Float or
                        // F_Suiting. A as F_Date_EmptyAllowed may go only to F_Str.
                        dictCompatible = new MyDictionary<FldInfo_RepFlagNew, MyHashSet<FldInfo_RepFlagNew>>
                        {
                            { FldInfo_RepFlagNew.F_Str, new MyHashSet<FldInfo_RepFlagNew> { FldInfo_RepFlagNew.F_Str, FldInfo_RepFlagNew.F_Int, FldInfo_RepFlagNew.F_Float, FldInfo_RepFlagNew.F_Date_EmptyAllowed, FldInfo_RepFlagNew.F_Suiting } },
                            { FldInfo_RepFlagNew.F_Int, new MyHashSet<FldInfo_RepFlagNew> { FldInfo_RepFlagNew.F_Str, FldInfo_RepFlagNew.F_Int, FldInfo_RepFlagNew.F_Float, FldInfo_RepFlagNew.F_Suiting } },
                            { FldInfo_RepFlagNew.F_Float, new MyHashSet<FldInfo_RepFlagNew> { FldInfo_RepFlagNew.F_Str, FldInfo_RepFlagNew.F_Int, FldInfo_RepFlagNew.F_Float, FldInfo_RepFlagNew.F_Suiting } },
                            { FldInfo_RepFlagNew.F_Date_EmptyAllowed, new MyHashSet<FldInfo_RepFlagNew> { FldInfo_RepFlagNew.F_Str } },
                            { FldInfo_RepFlagNew.F_Suiting, new MyHashSet<FldInfo_RepFlagNew> { FldInfo_RepFlagNew.F_Str, FldInfo_RepFlagNew.F_Suiting } },
                            { FldInfo_RepFlagNew.F_SuitingType, new MyHashSet<FldInfo_RepFlagNew> { FldInfo_RepFlagNew.F_SuitingType } },
                            { FldInfo_RepFlagNew.F_KeyType, new MyHashSet<FldInfo_RepFlagNew> { FldInfo_RepFlagNew.F_KeyType } },
                            { FldInfo_RepFlagNew.F_CylType, new MyHashSet<FldInfo_RepFlagNew> { FldInfo_RepFlagNew.F_CylType } },
                        };
                        break;

                    case ReplaceModeNew.Fld_Move:
                        // Move allows only F_Str or F_Suiting as A, since A must be emptied and
                        // these formats are the only keys listed.
                        dictCompatible = new MyDictionary<FldInfo_RepFlagNew, MyHashSet<FldInfo_RepFlagNew>>
                        {
                            { FldInfo_RepFlagNew.F_Str, new MyHashSet<FldInfo_RepFlagNew> { FldInfo_RepFlagNew.F_Str, FldInfo_RepFlagNew.F_Int, FldInfo_RepFlagNew.F_Float, FldInfo_RepFlagNew.F_Date_EmptyAllowed, FldInfo_RepFlagNew.F_Suiting } },
                            { FldInfo_RepFlagNew.F_Suiting, new MyHashSet<FldInfo_RepFlagNew> { FldInfo_RepFlagNew.F_Str, FldInfo_RepFlagNew.F_Suiting } },
                        };
                        break;

                    case ReplaceModeNew.Fld_Swap:
                        // Swap writes both ways, so numeric, date and the type formats pair only
                        // with themselves. F_Str and F_Suiting may be exchanged with each other.
                        dictCompatible = new MyDictionary<FldInfo_RepFlagNew, MyHashSet<FldInfo_RepFlagNew>>
                        {
                            { FldInfo_RepFlagNew.F_Str, new MyHashSet<FldInfo_RepFlagNew> { FldInfo_RepFlagNew.F_Str, FldInfo_RepFlagNew.F_Suiting } },
                            { FldInfo_RepFlagNew.F_Int, new MyHashSet<FldInfo_RepFlagNew> { FldInfo_RepFlagNew.F_Int } },
                            { FldInfo_RepFlagNew.F_Float, new MyHashSet<FldInfo_RepFlagNew> { FldInfo_RepFlagNew.F_Float } },
                            { FldInfo_RepFlagNew.F_Date_EmptyAllowed, new MyHashSet<FldInfo_RepFlagNew> { FldInfo_RepFlagNew.F_Date_EmptyAllowed } },
                            { FldInfo_RepFlagNew.F_Suiting, new MyHashSet<FldInfo_RepFlagNew> { FldInfo_RepFlagNew.F_Str, FldInfo_RepFlagNew.F_Suiting } },
                            { FldInfo_RepFlagNew.F_SuitingType, new MyHashSet<FldInfo_RepFlagNew> { FldInfo_RepFlagNew.F_SuitingType } },
                            { FldInfo_RepFlagNew.F_KeyType, new MyHashSet<FldInfo_RepFlagNew> { FldInfo_RepFlagNew.F_KeyType } },
                            { FldInfo_RepFlagNew.F_CylType, new MyHashSet<FldInfo_RepFlagNew> { FldInfo_RepFlagNew.F_CylType } },
                        };
                        break;

                    default:
                        MyEnvironment.ShowDebugMsgBox();
                        // An unexpected mode gets an empty table, so every B is then incompatible.
                        dictCompatible = new MyDictionary<FldInfo_RepFlagNew, MyHashSet<FldInfo_RepFlagNew>>();
                        break;
                }
            }

            // The table is keyed by A's format; the set found holds the allowed formats of B.
            if (!dictCompatible.TryGetValue(fldInfoA.Format, out var hashB))
                return false;

            return hashB.Contains(fldInfoB.Format);
        }
        
        #endregion

        #region フィールド情報変更イベント(×InfoCtrl_RepFldUpdateインターフェース, ○プロセッサ)

        /// <summary>
        /// イベントを処理する
        /// </summary>
        public override void ProcessEventJobs(MyHashSet<ReplaceEventJob> hash)
        {
            // 親メソッド群を処理
            base.ProcessEventJobs(hash);

            // このクラスの処理

            if (hash.Contains(ReplaceEventJob.ComboBox_FldB))
            {
                // While the mode is enabled, the current B choice is saved as the recently used
                // field, and InitCtrls restores it later.
                if (IsEnabled)
                {
                    m_Data.m_RecentlyUsedVal.SetVal_Fld(m_ComboBox_FldB.SelectedItemValueAs<MyFldInfo_RepNew>());
                    m_ComboBox_FldB.p_Enabled = true;
                }
                else
                {
                    m_ComboBox_FldB.p_Enabled = false;
                }

                // Each entry of the combo box is re-flagged on every change. Compatible fields
                // stay visible, and the others get Hide_SimpleMode.
                foreach (MyComboBoxItem item in m_ComboBox_FldB.Items)
                {
                    var fld = (MyFldInfo_RepNew)item.p_Value;

                    // When the mode is disabled, nothing is hidden, so the list is not filtered by
                    // a stale field A.
                    var flag = ((!IsEnabled || IsFldBCompatibleWithFldA(fld)) ? ComboBoxItemFlag.Normal : ComboBoxItemFlag.Hide_SimpleMode);

                    item.RepFlag(flag);
                }
                m_ComboBox_FldB.Refresh();
            }

            if (hash.Contains(ReplaceEventJob.DataTypeB))
            {
                // Shows the data type name of the selected B field next to the combo box.
                m_TextBox_DataTypeB.p_TextBox.Text = MyCult.GetStr_Obj(GetDataTypeStrObj(m_Data.m_FldInfoB));
            }
        }
        #endregion

        #region 表示

        /// <summary>
        /// Keeps the B combo box and B data type box for later use, and records all eight
        /// label/control pairs in display order: field A, type A, field B, type B.
        /// </summary>
        public void BindDynCtrls(MyLabel lFldA, MyComboBox cbFldA, MyLabel lDataTypeA, MyTextBox tbDataTypeA, MyLabel lFldB, MyComboBox cbFldB, MyLabel lDataTypeB, MyTextBox tbDataTypeB)
        {
            m_ComboBox_FldB = cbFldB;
            m_TextBox_DataTypeB = tbDataTypeB;

            m_List_DynCtrls = new MyList<(MyLabel, Control)>
            {
                (lFldA, cbFldA),
                (lDataTypeA, tbDataTypeA),
                (lFldB, cbFldB),
                (lDataTypeB, tbDataTypeB),
            };
        }

        public override MyList<(MyLabel, Control)> List_DynCtrls
        {
            get
            {
                // A new list is built on every get from this mode's pairs and the base class's
                // pairs, so callers do not share m_List_DynCtrls itself.
                return new MyList<(MyLabel, Control)>(m_List_DynCtrls, base.List_DynCtrls);
            }
        }

        #endregion

        #region 初期化イベント

        public override void InitCtrls()
        {
            // Restores the recently used B field by comparing each combo value with == and focuses
            // the combo box. The base InitCtrls runs only after that.
            var rec = m_Data.m_RecentlyUsedVal.GetVal_Fld();
            m_ComboBox_FldB.SelectItemByValue<MyFldInfo_RepNew>((x) => x == rec);
            m_ComboBox_FldB.Focus();
            base.InitCtrls();
        }
        #endregion
    }
}
