/*
 * Shows the records of one main table in a grid beside a mask of fields built by MyMaskInfo, and
 * keeps the two in step. Selecting a single record writes its values into the mask through
 * OnWriteCtrlData. Edits in the mask only mark the grid as changed; OnReadCtrlData checks them and
 * sets them on the record before the selection changes, before a context action, mask action or
 * menu, and before settings are applied. m_WriteLocked keeps the mask's own filling from counting
 * as an edit. While the grid shows a consolidated list no record is current, the mask stays empty
 * and most actions are refused.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.Article;
using KeyMagic.Sources.DataBase;
using MyRecB = KeyMagic.Sources.DataBase.MyDbMaster<KeyMagic.Sources.DataBase.TblID_Main, KeyMagic.Sources.DataBase.FldID_Main>.MyRecB;

namespace KeyMagic.UserControls
{
    public partial class MyCtrl_ModuleMask : MyUserControl
    {
        /// <summary>
        /// Built in OnInitCtrls; until then OnWriteCtrlData and OnReadCtrlData return at once.
        /// </summary>
        private MyMaskInfo m_MaskInfo;
        /// <summary>
        /// Set while code fills the mask, so OnMaskCtrlChanged ignores the change events that
        /// filling raises.
        /// </summary>
        private bool m_WriteLocked;
        /// <summary>
        /// Result of the read done when the context menu opens, used when its items are enabled.
        /// </summary>
        private bool m_MenuRefused;

        public MyCtrl_ModuleMask(MyUserCtrlInitData InitData)
            : base(InitData)
        {
        }

        public MyTblMain_Module p_Tbl
        {
            get { return p_Lay.p_Tbl; }
        }

        public MyGrid p_Grid
        {
            get { return myGrid1; }
        }

        private MyRecB p_Rec
        {
            // The mask edits a record only when exactly one row is selected and the list is not
            // consolidated; with none or several selected this is null and the mask shows empty,
            // read-only boxes.
            get { return myGrid1.p_SelectedCount == 1 && !p_IsConsolidated ? myGrid1.p_CurrentRow as MyRecB : null; }
        }

        // the grid shows a consolidated list: its rows are no records
        private bool p_IsConsolidated
        {
            get { return myGrid1.GetSwapMode() == GridSwapMode.Consolidate || myGrid1.GetSwapMode() == GridSwapMode.Consolidate_Find; }
        }

        #region Layout

        public override void OnInitDesignerCode()
        {
            InitializeComponent();
        }

        public override void OnRegisterDataHandlingType()
        {
            // Marks this control as one that both shows and edits data.
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnInitCtrls()
        {
            // Locked during setup so change events raised while the mask and grid are built mark
            // no pending edit.
            m_WriteLocked = true;
            m_MaskInfo = new MyMaskInfo(p_Tbl, mySplitContainer1, flowLayoutPanel1, OnMaskAction, OnMaskCtrlChanged);
            m_MaskInfo.Refresh_Controls();
            // GridActionHandler answers the grid's requests for flags, columns, sorting, selection
            // and commands.
            myGrid1.BindGridData(GridActionHandler);
            ToolStripItem[] Btns = new ToolStripItem[]
            {
                CreateToolStripButtonDisabled(GridCmd.New, ImgID.New_16x16, StrID.New),
                CreateToolStripButtonDisabled(GridCmd.Copy_ShowDlg, ImgID.Cpy_16x16, StrID.Copy),
                CreateToolStripButtonDisabled(GridCmd.Delete, ImgID.Del_16x16, StrID.Delete),
                CreateToolStripButtonDisabled(GridCmd.Save, ImgID.Save_16x16, StrID.Save),
                CreateToolStripButtonDisabled(GridCmd.Find_ShowDlg, ImgID.FindDlg_16x16, StrID.Find),
                CreateToolStripButtonDisabled(GridCmd.Print, ImgID.Printer_16x16, StrID.Print),
                MyTextBox_ToolStripFind.NewControlHost()
            };
            // The buttons are appended only when a strip exists, but they are bound to the grid
            // either way.
            RefreshToolStripItems(p_Strip, CreateToolStripLabel(null, p_InitData));
            if (p_Strip != null)
            {
                p_Strip.Items.AddRange(Btns);
            }
            // Each button starts disabled; its GridCmd is one that _Cmd2MainAction maps, through
            // which the IsCmdEnable case answers for it.
            myGrid1.BindCtrls(Btns);
            // The context menu is built here with mode Init; later calls with other modes only
            // open or enable it.
            OnContextMenu(null, ContextMenuMode.Init, null);
            m_WriteLocked = false;
        }

        public override void OnContextMenu(ContextMenuStrip Strip, ContextMenuMode Mode, ToolStripItem Item)
        {
            if (Mode != ContextMenuMode.Init)
            {
                // the mask is read once as the menu opens: a refused value warns once and leaves the items disabled
                if (Mode == ContextMenuMode.Opening) m_MenuRefused = !OnReadCtrlData(ReadReason.Unknown);
                if (Mode == ContextMenuMode.Item_Enable && m_MenuRefused) Item.Enabled = false;
                else base.OnContextMenu(Strip, Mode, Item);
                return;
            }
            // Base items for every table; Key and Cyl add a status change, Order adds a status
            // change and an undo, and sort, favorite sort and consolidation entries come only
            // where the table supports them.
            MyList<object> Items = new MyList<object>
            {
                MainAction.RecNew, MainAction.RecCpy, MainAction.RecDel, MainAction.RecSave, MainAction.Separator,
                MainAction.FindShowDlg, MainAction.Replace, MainAction.Print, MainAction.Export, MainAction.Separator
            };
            switch (p_Tbl.p_TblID)
            {
                case TblID_Main.Key: case TblID_Main.Cyl: Items.Add(MainAction.StatusChg); break;
                case TblID_Main.Order: Items.AddRange(new object[] { MainAction.StatusChg, MainAction.OrderUndo }); break;
            }
            if (p_Tbl.p_CanHaveUserDefSort)
            {
                Items.Add(MainAction.UserDefSort);
            }
            if (p_Tbl.p_Module.p_List_Sort_Favorite.Count > 0)
            {
                Items.Add(new MyToolStripItemParam(MainAction.Sett_Proj_User_Sort_FavoriteSubMenu, p_Tbl, myGrid1));
            }
            if (p_Tbl.p_CanConsolidate)
            {
                Items.AddRange(new object[] { new MyToolStripItemParam(MainAction.Sett_Proj_User_Consolidate_SubMenu, p_Tbl, myGrid1), MainAction.Sett_Proj_User_Consolidate_Restore });
            }
            Items.AddRange(new object[] { MainAction.Separator, MainAction.Grid_ClipBoard_Copy, MainAction.SelectAll });
            // The previous menu is disposed before a new one replaces it, so building the menu
            // again does not leave the old strip alive.
            myGrid1.ContextMenuStrip?.Dispose();
            myGrid1.ContextMenuStrip = OnCreateContextMenuStrip(Items);
        }

        public override void OnHeavyLoadData(bool SetFocus)
        {
            // LoadRows picks the query by layout; the grid takes the focus only when the caller
            // asks for it.
            myGrid1.HeavyLoad(LoadRows());
            if (SetFocus)
            {
                myGrid1.Focus();
            }
        }

        public override void OnProgEventCtrl(object Sender, CtrlFlag Flags)
        {
            base.OnProgEventCtrl(Sender, Flags);
            // saved settings may change the mask's fields: an edit pending in the mask is set on its record first
            if ((Flags & (CtrlFlag.Language | CtrlFlag.Columns)) != 0 && m_MaskInfo != null && OnReadCtrlData(ReadReason.Unknown))
            {
                // Reached only when the pending edit was accepted; a refused value leaves the mask
                // as it is, neither rebuilt nor refilled.
                m_MaskInfo.Refresh_Controls();
                OnWriteCtrlData();
            }
        }

        public override bool OnContextParam(MainAction Action, Control SourceControl, object[] ParamIn, out object[] ParamOut)
        {
            ParamOut = null;
            // A refused mask value cancels the action: the method returns false with ParamOut
            // null.
            if (!OnReadCtrlData(ReadReason.Unknown)) return false;
            // Parameters start with table and grid; a lock-system order layout adds the current
            // lock-system record, and ParamIn comes last. Printing a consolidated order list gives
            // table, grid, lock-system record, consolidation, then ParamIn.
            MyList<object> Param = new MyList<object> { p_Tbl, myGrid1 };
            if (p_Lay.p_ID == LayoutID.LockSys_Order)
            {
                Param.Add(MyTblMain.p_LockSys.LoadRec_Current());
            }
            if (p_IsConsolidated)
            {
                // a consolidated list holds no records: it is printed with its consolidation, copied, selected or restored, nothing else
                MyCont_Cons Cons = myGrid1.GetSwapParam<MyCont_Cons>();
                switch (Action)
                {
                    case MainAction.Print:
                        // Print without a consolidation parameter on the grid is refused.
                        if (Cons == null) return false;
                        Param.Add(Cons);
                        break;
                    case MainAction.Sett_Proj_User_Consolidate_Restore: case MainAction.Grid_ClipBoard_Copy: case MainAction.SelectAll: break;
                    default: return false;
                }
            }
            if (ParamIn != null)
            {
                Param.AddRange(ParamIn);
            }
            ParamOut = Param.ToArray();
            return true;
        }

        private MyList<MyGridRowBase> LoadRows()
        {
            // Lock-system layouts load only the rows of the current lock system, suiting layouts
            // use their own query, and any other layout loads the whole table.
            switch (p_Lay.p_ID)
            {
                case LayoutID.LockSys_Key:
                case LayoutID.LockSys_Cyl:
                case LayoutID.LockSys_Order:
                    return DbM_Cluster.M.LoadList_KeyOrCylOrOrder_ByLockSys(p_Tbl, MyTblMain.p_LockSys.p_CurrRecID, true, null);
                case LayoutID.LockSys_KeySuiting:
                case LayoutID.LockSys_CylSuiting:
                    return DbM_Cluster.M.LoadList_Suiting_ByLockSys(p_Tbl, MyTblMain.p_LockSys.p_CurrRecID);
                default:
                    return DbM_Cluster.M.LoadList_All(p_Tbl);
            }
        }

        #endregion

        #region Grid

        private object GridActionHandler(MyGrid Grid, GridAction Action, MyGridActionArg Arg)
        {
            switch (Action)
            {
                case GridAction.GetFlags:
                    // A consolidated list adds DoNotProcessCtrlEvent to the fixed set of flags.
                    return GridFlag.ColChangeable | GridFlag.ColSortable | GridFlag.ColUserChangeable | GridFlag.MultiSelect | GridFlag.Sort | GridFlag.NotMuteReadOnly
                        | (p_IsConsolidated ? GridFlag.DoNotProcessCtrlEvent : GridFlag.None);

                case GridAction.GetColumns:
                    return p_Tbl.NewGridCol_List();

                case GridAction.GetComparer:
                    return p_Tbl.NewComparer_GridRow();

                case GridAction.Select_AfterLoad:
                    // After a load the row with the table's current record ID is selected, or the
                    // first row if none matches; an empty grid is skipped.
                    if (Grid.p_Count > 0)
                    {
                        Grid.SelectMatch_OrFirst(r => ((MyRecB)r).p_ID == p_Tbl.p_CurrRecID);
                    }
                    return true;

                case GridAction.SelectionChanging:
                    // The answer is whether the pending edit was accepted; it is set here on the
                    // old record, while p_Rec still returns it.
                    return OnReadCtrlData(ReadReason.Unknown);

                case GridAction.SelectionChanged:
                    {
                        // The current record ID follows only a single record; with several rows or
                        // a consolidated list the last ID is kept, so Select_AfterLoad returns to
                        // that row after a reload.
                        MyRecB Rec = p_Rec;
                        if (Rec != null)
                        {
                            p_Tbl.p_CurrRecID = Rec.p_ID;
                        }
                        OnWriteCtrlData();
                        // The mask is refilled for the new selection before other controls are
                        // told, with the Overview flag, that it changed.
                        MyEvent.FireProgEventCtrl(this, CtrlFlag.Overview);
                        break;
                    }

                case GridAction.ColDblClick:
                    p_Tbl.UpdGridColSort(Grid, (MyGridCol_Main)Arg.p_Col);
                    break;

                case GridAction.ColChg:
                    p_Tbl.UpdGridColChg(Grid);
                    break;


                case GridAction.IsCmdEnable:
                    {
                        MainAction MainAct = _Cmd2MainAction(Arg.p_Cmd);
                        if (MainAct != MainAction.Unknown)
                        {
                            // Commands without a mapping keep the enabled state the grid gave
                            // them.
                            Arg.p_IsEnabled = MyMainAction.IsEnabled(MainAct, new object[] { p_Tbl, Grid });
                        }
                        break;
                    }

                case GridAction.New:
                case GridAction.CpyShowDlg:
                case GridAction.Del:
                case GridAction.Save:
                case GridAction.FindShowDlg:
                case GridAction.Print:
                case GridAction.Replace:
                case GridAction.StatusChg:
                case GridAction.KeyArticle:
                case GridAction.CylArticle:
                case GridAction.Export:
                case GridAction.OrderUndo:
                case GridAction.Goto:
                case GridAction.RowDblClick:
                    // Each of these grid actions is converted to its main action and passed to
                    // OnContextAction with the grid as source.
                    OnContextAction(MyMainAction.ConvertToMainAction(Action), Grid);
                    break;
            }
            return null;
        }

        /// <summary>
        /// Only the six tool strip commands map; any other GridCmd gives Unknown, which IsCmdEnable
        /// leaves alone.
        /// </summary>
        private static MainAction _Cmd2MainAction(GridCmd Cmd)
        {
            switch (Cmd)
            {
                case GridCmd.New: return MainAction.RecNew;
                case GridCmd.Copy_ShowDlg: return MainAction.RecCpy;
                case GridCmd.Delete: return MainAction.RecDel;
                case GridCmd.Save: return MainAction.RecSave;
                case GridCmd.Print: return MainAction.Print;
                case GridCmd.Find_ShowDlg: return MainAction.FindShowDlg;
                default: return MainAction.Unknown;
            }
        }

        #endregion

        #region Mask

        /// <summary>
        /// A field can be typed in only if it is an input of the main group, has no edit or combo
        /// button, is neither read-only in the main mask nor protected for the current record, and
        /// the table is not a journal while the user may edit it. Fields behind a button change
        /// through OnMaskAction.
        /// </summary>
        private bool _IsEditable(MyMaskFldInfo FldInfo)
        {
            if (!FldInfo.p_IsInput || FldInfo.m_PanelInfo.m_GroupInfo.m_Group != MaskGroup.Main) return false;
            if (FldInfo.IsAnyFlagSet(MaskFlag.TextBox_Btn_Edit | MaskFlag.ComboBox_Btn)) return false;
            if (FldInfo.m_Fld_Write.IsReadOnly_MainMask() || FldInfo.m_Fld_Write.IsReadOnly_Protect(p_Rec)) return false;
            return !p_Tbl.p_IsJour && MyPrivilege.CanEditRec(p_Tbl);
        }

        public override void OnWriteCtrlData()
        {
            if (m_MaskInfo == null) return;
            // The lock is released in finally, so a failure while filling cannot leave later edits
            // ignored.
            m_WriteLocked = true;
            try
            {
                MyRecB Rec = p_Rec;
                foreach (MyMaskFldInfo FldInfo in m_MaskInfo.GetList_FldInfo())
                {
                    // With no record nothing is editable, so every box is read-only.
                    bool Editable = Rec != null && _IsEditable(FldInfo);
                    switch (FldInfo.m_CtrlType)
                    {
                        case MaskCtrlType.Label:
                            {
                                MyLabel Lbl = (MyLabel)FldInfo.m_Ctrl;
                                if (Lbl.p_BtnInfo != null)
                                {
                                    // Label buttons depend only on a record and the edit
                                    // privilege, not on _IsEditable, so they stay usable on
                                    // journal tables and read-only fields.
                                    Lbl.Enabled = Rec != null && MyPrivilege.CanEditRec(p_Tbl);
                                    foreach (MyCommonCtrlBtnInfo BtnInfo in Lbl.p_BtnInfo)
                                    {
                                        BtnInfo.p_IsEnabled = Rec != null && MyPrivilege.CanEditRec(p_Tbl);
                                    }
                                }
                                break;
                            }
                        case MaskCtrlType.TextBox:
                            {
                                MyTextBox Tb = (MyTextBox)FldInfo.m_Ctrl;
                                // Side B fields of the Con_Suiting_Other group show the cell's
                                // second text; every other box shows the display field's export
                                // text, the same text OnReadCtrlData compares with to detect an
                                // edit.
                                Tb.p_TextBox.Text = Rec == null ? string.Empty : FldInfo.m_PanelInfo.m_GroupInfo.m_Group == MaskGroup.Con_Suiting_Other && FldInfo.IsFlagSet(MaskFlag.IsSideB) ? Rec.GetCellInfo(FldInfo.m_Fld_Disp).m_Text2 : Rec.GetText_Export(FldInfo.m_Fld_Disp);
                                Tb.p_TextBox.Enabled = Rec != null;
                                Tb.p_TextBox.ReadOnly = !Editable;
                                break;
                            }
                        case MaskCtrlType.ComboBox:
                            {
                                MyComboBox Cb = (MyComboBox)FldInfo.m_Ctrl;
                                // The type list is refilled for each record from its key or
                                // cylinder article; a record that is not a key is passed as a
                                // cylinder, or as null if it is neither.
                                if (FldInfo == m_MaskInfo.m_FldInfo_Type) Cb.AddList(Rec is MyRecMain_Key Key ? MyArt.GetComboBoxKeyTypeList(Key) : MyArt.GetComboBoxCylTypeList(Rec as MyRecMain_Cyl));
                                // Without a record nothing is selected; otherwise the item whose
                                // value matches the write field is selected.
                                if (Rec == null) Cb.SelectedIndex = -1;
                                else Cb.SelectItemByValue(Rec.GetValue<object>(FldInfo.m_Fld_Write));
                                Cb.p_Enabled = Editable;
                                break;
                            }
                        case MaskCtrlType.ComboBoxWithButton:
                            {
                                MyComboBoxWithButton Cbb = (MyComboBoxWithButton)FldInfo.m_Ctrl;
                                // The list holds only the record's own value and display text; the
                                // button, not the list, changes the value.
                                Cbb.ComboBox.Items.Clear();
                                if (Rec != null)
                                {
                                    Cbb.ComboBox.Items.Add(new MyComboBoxItem(Rec.GetValue<object>(FldInfo.m_Fld_Write), Rec.GetText_Disp(FldInfo.m_Fld_Disp), null));
                                    Cbb.ComboBox.SelectedIndex = 0;
                                }
                                Cbb.Btn_Enabled = Rec != null && MyPrivilege.CanEditRec(p_Tbl);
                                break;
                            }
                        case MaskCtrlType.PictureBox:
                            {
                                MyPictureBox Pb = (MyPictureBox)FldInfo.m_Ctrl;
                                // Only person records have a picture; any other record gives a
                                // null image.
                                Pb.p_Image = (Rec as MyRecMain_Person)?.Picture_Load();
                                Pb.p_DisplayStyle = Rec != null && MyPrivilege.CanEditRec(p_Tbl) ? PictureBoxDisplayStyle.Normal_Transparent_Border : PictureBoxDisplayStyle.Disabled_Border;
                                break;
                            }
                    }
                }
                // Filling the mask clears the changed flag, so a newly shown record has no pending
                // edit.
                myGrid1.p_CtrlContentsChanged = false;
            }
            finally
            {
                m_WriteLocked = false;
            }
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            // Before setup, with nothing changed or with no single record selected, there is
            // nothing to read and the read counts as accepted.
            if (m_MaskInfo == null || !myGrid1.p_CtrlContentsChanged) return true;
            MyRecB Rec = p_Rec;
            if (Rec == null) return true;

            MyList<MyDbMaster<TblID_Main, FldID_Main>.MyFldB> UpdFlds = new MyList<MyDbMaster<TblID_Main, FldID_Main>.MyFldB>();
            MyList<KeyValuePair<MyMaskFldInfo, object>> Values = new MyList<KeyValuePair<MyMaskFldInfo, object>>();
            foreach (MyMaskFldInfo FldInfo in m_MaskInfo.GetList_FldInfo())
            {
                if (!_IsEditable(FldInfo)) continue;
                object Value;
                switch (FldInfo.m_CtrlType)
                {
                    case MaskCtrlType.TextBox:
                        {
                            MyTextBox Tb = (MyTextBox)FldInfo.m_Ctrl;
                            // Only boxes whose text differs from what OnWriteCtrlData put in are
                            // converted; unchanged boxes are skipped.
                            if (Tb.p_TextBox.Text == Rec.GetText_Export(FldInfo.m_Fld_Disp)) continue;
                            // A text the field cannot convert shows a warning naming the field and
                            // the text, focuses the box and refuses the whole read.
                            if (!FldInfo.m_Fld_Write.TryConvertFromString(Tb.p_TextBox.Text, out Value))
                            {
                                MessageBox.Show(this, string.Format("{0}: {1}", FldInfo.m_Fld_Reference.p_Text, Tb.p_TextBox.Text), MyCult.GetStr(StrID.Error), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                Tb.p_TextBox.Focus();
                                return false;
                            }
                            break;
                        }
                    case MaskCtrlType.ComboBox:
                        {
                            MyComboBoxItem Item = ((MyComboBox)FldInfo.m_Ctrl).SelectedItem as MyComboBoxItem;
                            // A combo with no selected item keeps the record's value.
                            if (Item == null) continue;
                            Value = Item.p_Value;
                            break;
                        }
                    default:
                        // Other control types are not read here; their values change through
                        // buttons.
                        continue;
                }
                Values.Add(new KeyValuePair<MyMaskFldInfo, object>(FldInfo, Value));
            }
            // set on the record once no box is refused: a refused box leaves the record as it was, the other boxes' edits included
            foreach (KeyValuePair<MyMaskFldInfo, object> Item in Values)
            {
                Rec.SetValue<object>(Item.Key.m_Fld_Write, Item.Value);
                // Each query field is listed once even when several boxes write to it.
                if (!UpdFlds.Contains(Item.Key.m_Fld_Write.p_QryFld)) UpdFlds.Add(Item.Key.m_Fld_Write.p_QryFld);
            }
            if (UpdFlds.Count > 0)
            {
                // If any changed field is virtual, UpdateRec gets null in place of the field list.
                Rec.UpdateRec(UpdFlds.Exists(f => f.p_IsVirtual) ? null : UpdFlds);
                myGrid1.Invalidate();
            }
            // The flag is cleared only on success; a refused read leaves it set, so the next read
            // checks again.
            myGrid1.p_CtrlContentsChanged = false;
            return true;
        }

        private void OnMaskCtrlChanged(MyMaskFldInfo FldInfo)
        {
            // Changes during m_WriteLocked or on fields that cannot be typed in mark no pending
            // edit.
            if (!m_WriteLocked && _IsEditable(FldInfo))
            {
                myGrid1.p_CtrlContentsChanged = true;
            }
        }

        private void OnMaskAction(MaskTag Tag, Control c, MyMaskFldInfo FldInfo, object Param)
        {
            MyRecB Rec = p_Rec;
            // Every mask action needs a single record and an accepted pending edit; otherwise
            // nothing happens.
            if (Rec == null || !OnReadCtrlData(ReadReason.Unknown)) return;
            switch (Tag)
            {
                case MaskTag.Label_Btn_Goto:
                    {
                        MyTblMain_Module Tbl = Param as MyTblMain_Module;
                        if (Tbl != null)
                        {
                            // Goto jumps to the record in the target table that the current record
                            // refers to; without such a record nothing happens.
                            MyRecB RecForeign = Rec.GetForeignRec(Tbl.p_Tbl_Write);
                            if (RecForeign != null)
                            {
                                MyMainAction.OnAction(MainAction.Goto, Tbl, RecForeign);
                            }
                        }
                        break;
                    }
                case MaskTag.TextBox_Btn:
                case MaskTag.ComboBox_Btn:
                    {
                        // Suiting-other fields open the suiting selection with the box's text;
                        // other fields map the write field to an action, falling back to the
                        // reference field.
                        if (FldInfo.IsFlagSet(MaskFlag.IsSuitingOther))
                        {
                            MyMainAction.OnAction(MainAction.Sel_Rec_Suiting, p_Tbl, myGrid1, FldInfo.m_Fld_Write, ((MyTextBox)FldInfo.m_Ctrl).p_TextBox.Text);
                        }
                        else
                        {
                            MainAction Action = MyMainAction.ConvertToMainAction(FldInfo.m_Fld_Write);
                            if (Action == MainAction.Unknown)
                            {
                                Action = MyMainAction.ConvertToMainAction(FldInfo.m_Fld_Reference);
                            }
                            MyMainAction.OnAction(Action, p_Tbl, myGrid1, FldInfo.m_Fld_Write);
                        }
                        // After the action the grid is repainted and the mask refilled, showing
                        // any values the action set.
                        myGrid1.Invalidate();
                        OnWriteCtrlData();
                        break;
                    }
                case MaskTag.Picture_Select:
                    {
                        // Selecting or removing a picture needs the edit privilege on the table;
                        // without it nothing happens.
                        if (!MyPrivilege.CanEditRec(p_Tbl)) return;
                        using (OpenFileDialog Dlg = new OpenFileDialog())
                        {
                            Dlg.Filter = "Image|*.bmp;*.jpg;*.jpeg;*.png;*.gif";
                            if (Dlg.ShowDialog(this) == DialogResult.OK)
                            {
                                ((MyRecMain_Person)Rec).Picture_Save(Image.FromFile(Dlg.FileName));
                                OnWriteCtrlData();
                            }
                        }
                        break;
                    }
                case MaskTag.Picture_Remove:
                    {
                        if (!MyPrivilege.CanEditRec(p_Tbl)) return;
                        ((MyRecMain_Person)Rec).Picture_Save(null);
                        OnWriteCtrlData();
                        break;
                    }
            }
        }

        #endregion
    }
}
