/*
 * Builds and drives one labelled input row of a record mask, with a label and one or two input
 * controls for side A and side B, chosen by a bit set of StructMaskFlag values.
 * CreateOrRefreshLayoutPanel must run first, because every getter and handler finds its controls
 * by position in tableLayoutPanel.Controls: the label at 0, side A at 1 and side B at 2.
 * WriteToCtrl pulls values from the owning control's temporary record through getRecValue. The
 * change handlers and ReadFromCtrl parse control contents and push them back through setRecValue.
 * ReadonlyEnableClear and OnChangeDiplayStyle set each control's read-only, enabled, cleared and
 * valid/invalid look. State such as the record, the lock flags, the shown side and the event sink
 * is read from the owning MyCtrl_StructMask rather than kept here.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonClasses;
using KeyMagic.Properties;
using KeyMagic.Sources;
using KeyMagic.Sources.Article;
using KeyMagic.Sources.DataBase;
using KeyMagic.UserControls;

namespace CommonControls
{
    public class MyStructMaskFldInfo
    {
        /// <summary>
        /// Field descriptor for this row. It supplies the label text, the field ID that picks the
        /// parse rule in the text handlers, the read-only protection check and the parameter passed
        /// to the combo button.
        /// </summary>
        public MyFldMain Fld;
        /// <summary>
        /// Bit set that decides which control kind is built, whether a second side exists and how
        /// values are parsed and validated.
        /// </summary>
        public StructMaskFlag Flag;
        public MyCtrl_StructMask Ctrl;
        /// <summary>
        /// Returns the record's values as an array, with index 0 for side A and index 1 for side B.
        /// When this delegate is null, WriteToCtrl does nothing.
        /// </summary>
        public Func<IMyRecMain_KeyOrCyl, object[]> getRecValue;
        /// <summary>
        /// Receives one value, or two for side A and side B. When it is null, ReadFromCtrl and both
        /// combo handlers return before writing.
        /// </summary>
        public Action<IMyRecMain_KeyOrCyl, object[]> setRecValue;
        /// <summary>
        /// Static, so it is shared by every row. RowHeight is computed once at type initialisation
        /// from the starting values, 23 + 1 = 24, and does not follow later changes to ItemHeight
        /// or ItemSpace.
        /// </summary>
        public static int ItemHeight = 23;
        public static int ItemSpace = 1;
        public static int RowHeight = ItemHeight + ItemSpace;
        /// <summary>
        /// Null until CreateOrRefreshLayoutPanel first runs. GetLabel, GetControlA and GetControlB
        /// dereference it without a null check.
        /// </summary>
        public TableLayoutPanel tableLayoutPanel;

        #region Attributes

        /// <summary>
        /// True only when every bit of mask is set. For example, Dual|IsMech needs both bits, and a
        /// mask of zero is always true.
        /// </summary>
        public bool IsFlagSet(StructMaskFlag mask) { return (Flag & mask) == mask; }

        /// <summary>
        /// True when at least one bit of mask is set. Used where a row may carry any of several
        /// alternative flags.
        /// </summary>
        public bool IsAnyFlagSet(StructMaskFlag mask) { return (Flag & mask) != 0; }

        public bool IsDual
        {
            get { return IsFlagSet(StructMaskFlag.Dual); }
        }

        public bool IsMech
        {
            get { return IsFlagSet(StructMaskFlag.IsMech); }
        }

        public bool IsElec
        {
            get { return IsFlagSet(StructMaskFlag.IsElec); }
        }

        public bool IsInt
        {
            get { return IsFlagSet(StructMaskFlag.IsInt); }
        }

        public bool IsFloat
        {
            get { return IsFlagSet(StructMaskFlag.IsFloat); }
        }

        public bool IsDate
        {
            get { return IsFlagSet(StructMaskFlag.IsDate); }
        }

        public bool IsEpos
        {
            get { return IsFlagSet(StructMaskFlag.IsEpos); }
        }

        public bool IsRadioBtn
        {
            get { return IsFlagSet(StructMaskFlag.RadioBtn); }
        }

        public bool IsTextBox
        {
            get { return IsFlagSet(StructMaskFlag.TextBox); }
        }

        public bool IsTextBoxMultiLine
        {
            get { return IsFlagSet(StructMaskFlag.TextBoxMultiLine); }
        }

        public bool IsTextBoxWithBtn
        {
            get { return IsFlagSet(StructMaskFlag.TextBoxWithBtn); }
        }

        /// <summary>
        /// WriteToCtrl reads this to decide whether this row's text box may take the initial focus.
        /// </summary>
        public bool InitialFocusPossible
        {
            get { return IsFlagSet(StructMaskFlag.InitialFocusPossible); }
        }

        /// <summary>
        /// Chooses between key and cylinder handling: the Key or Cyl event on the article button,
        /// the validator call in IsTextValid and the side choice in GetTextBox.
        /// </summary>
        public bool IsKey { get { return Ctrl.IsKey; } }

        /// <summary>
        /// Width of the whole row. Columns 3 and 4 are added only for DualPossible rows, matching
        /// the columns created in CreateOrRefreshLayoutPanel. For example, widths 100, 200, 100 and
        /// 200 give 600, or 300 without DualPossible.
        /// </summary>
        public int TotWidth
        {
            get
            {
                return Ctrl.metrics.colWidth1 + Ctrl.metrics.colWidth2
                       + (IsFlagSet(StructMaskFlag.DualPossible)
                              ? Ctrl.metrics.colWidth3 + Ctrl.metrics.colWidth4
                              : 0);
            }
        }

        public int ColCnt { get { return Ctrl.ColCnt; } }

        public MyTblMain_Module Tbl { get { return Ctrl.Tbl; } }

        public MyStructMaskMetrics Metrics { get { return Ctrl.metrics; } }

        public MyGrid Grid { get { return Ctrl.Grid; } }

        /// <summary>
        /// The record being shown and edited, taken from the owning control. Several methods return
        /// early when it is null.
        /// </summary>
        IMyRecMain_KeyOrCyl Rec { get { return Ctrl.TmpRec; } }

        /// <summary>
        /// While this is true, the change handlers return before touching the grid or the record.
        /// </summary>
        bool LockRead { get { return Ctrl.lockRead; } }

        bool LockWrite { get { return Ctrl.lockWrite; } }

        #endregion

        #region CreateLayoutPanel

        /// <summary>
        /// The first call builds the panel and adds the label, control A and optionally control B
        /// in that order, so indexes 0, 1 and 2 stay fixed. Later calls only reapply column widths
        /// and margins. The width is reset to TotWidth in both cases.
        /// </summary>
        public TableLayoutPanel CreateOrRefreshLayoutPanel()
        {
            if (tableLayoutPanel == null)
            {
                tableLayoutPanel = new TableLayoutPanel();
                tableLayoutPanel.Padding = new Padding(0);
                tableLayoutPanel.Margin = new Padding(0);
                tableLayoutPanel.BackColor = Color.Transparent;
                tableLayoutPanel.ColumnCount = ColCnt;
                // A single row of 24 pixels. A multi-line text box gets 4 * 24 - 3 = 93 pixels,
                // just over the 4 * 23 = 92 pixel height CreateControl gives that box.
                tableLayoutPanel.Height = RowHeight;
                tableLayoutPanel.RowCount = 1;
                if (IsFlagSet(StructMaskFlag.TextBoxMultiLine))
                {
                    tableLayoutPanel.Height = (4 * RowHeight) - 3;
                }

                // Four columns: label, side A, a third column and side B in the fourth. Control B
                // is placed in column 3 but is still the third child added, which is why
                // GetControlB finds it at index 2.
                if (IsFlagSet(StructMaskFlag.DualPossible))
                {
                    tableLayoutPanel.ColumnStyles.Add(
                        new ColumnStyle(SizeType.Absolute, Metrics.colWidth1));
                    tableLayoutPanel.ColumnStyles.Add(
                        new ColumnStyle(SizeType.Absolute, Metrics.colWidth2));
                    tableLayoutPanel.ColumnStyles.Add(
                        new ColumnStyle(SizeType.Absolute, Metrics.colWidth3));
                    tableLayoutPanel.ColumnStyles.Add(
                        new ColumnStyle(SizeType.Absolute, Metrics.colWidth4));
                    
                    //Label
                    tableLayoutPanel.Controls.Add(CreateLabel(), 0, 0);
                    //first Control
                    var ctrl0 = CreateControl(true);
                    tableLayoutPanel.Controls.Add(ctrl0, 1, 0);
                    // Only Dual rows get a second control. A DualPossible row that is not Dual has
                    // just control A.
                    if (IsFlagSet(StructMaskFlag.Dual))
                    {
                        var ctrl2 = CreateControl(false);
                        tableLayoutPanel.Controls.Add(ctrl2, 3, 0);
                    }
                    else if (!IsFlagSet(StructMaskFlag.SmallWidth))
                    {
                        // A non-dual, full-width row lets control A span columns 1 to 3 so it
                        // fills the space a second side would use. A SmallWidth row keeps it in
                        // column 1.
                        tableLayoutPanel.SetColumnSpan(ctrl0, 3);
                    }
                }
                else
                {
                    tableLayoutPanel.ColumnStyles.Add(
                        new ColumnStyle(SizeType.Absolute, Metrics.colWidth1));
                    tableLayoutPanel.ColumnStyles.Add(
                        new ColumnStyle(SizeType.Absolute, Metrics.colWidth2));

                    //Label
                    tableLayoutPanel.Controls.Add(CreateLabel(), 0, 0);
                    //first Control
                    var ctrl0 = CreateControl(true);
                    tableLayoutPanel.Controls.Add(ctrl0, 1, 0);
                }
            }
            else
            {
                if (IsFlagSet(StructMaskFlag.DualPossible))
                {
                    // Widths are updated in place. The count check makes sure the panel was built
                    // with the same column layout, four columns for DualPossible and two
                    // otherwise.
                    if (tableLayoutPanel.ColumnStyles.Count > 3)
                    {
                        tableLayoutPanel.ColumnStyles[0].Width = Metrics.colWidth1;
                        tableLayoutPanel.ColumnStyles[1].Width = Metrics.colWidth2;
                        tableLayoutPanel.ColumnStyles[2].Width = Metrics.colWidth3;
                        tableLayoutPanel.ColumnStyles[3].Width = Metrics.colWidth4;
                    }
                    else
                    {
                        MyEnvironment.ShowDebugMsgBox();
                    }
                }
                else
                {
                    if (tableLayoutPanel.ColumnStyles.Count > 1)
                    {
                        tableLayoutPanel.ColumnStyles[0].Width = Metrics.colWidth1;
                        tableLayoutPanel.ColumnStyles[1].Width = Metrics.colWidth2;
                    }
                    else
                    {
                        MyEnvironment.ShowDebugMsgBox();
                    }
                }

                // SmallWidth narrows each input to about 100 pixels through its right margin,
                // because the control is anchored left and right. For example, colWidth2 = 250
                // gives a right margin of 150. A column narrower than 100 gives a margin of 0.
                if (tableLayoutPanel.Controls.Count > 1)
                {
                    if (IsFlagSet(StructMaskFlag.SmallWidth))
                    {
                        tableLayoutPanel.Controls[1].Margin =
                            new Padding(0, 0, Math.Max(0, Metrics.colWidth2 - 100), 0);
                        if (tableLayoutPanel.Controls.Count > 2)
                        {
                            tableLayoutPanel.Controls[2].Margin =
                                new Padding(0, 0, Math.Max(0, Metrics.colWidth4 - 100), 0);
                        }
                    }
                    else
                    {
                        tableLayoutPanel.Controls[1].Margin = new Padding(0);
                        if (tableLayoutPanel.Controls.Count > 2)
                        {
                            tableLayoutPanel.Controls[2].Margin = new Padding(0);
                        }
                    }
                }
            }

            tableLayoutPanel.Width = TotWidth;
            return tableLayoutPanel;
        }

        #endregion

        #region CreateControl stuff

        /// <summary>
        /// Decides read-only, enabled and clear for the label and both sides, then applies them
        /// through MyForm.ControlHelper. There are three cases: no record or no write right, a
        /// radio-button row, and any other row.
        /// </summary>
        public void ReadonlyEnableClear()
        {
            // Writing needs both the record-edit privilege on the table and the KeyLink licence
            // right.
            bool canWrite = MyPrivilege.CanEditRec(Tbl) && MyLicLoader.Stat.HasRight_KeyLink;

            bool enaLbl, roA, enaA, clrA, roB, enaB, clrB;
            if (Rec == null || !canWrite)
            {
                enaLbl = false;
                roA = false;
                roB = false;
                enaA = false;
                enaB = false;
                // Contents are cleared only when there is no record. Lacking rights disables the
                // controls but keeps their text.
                clrA = clrB = Rec == null;
                // Even when disabled, the radio buttons keep showing which side is current.
                if (IsRadioBtn)
                {
                    var rbA = GetControlA() as RadioButton;
                    var rbB = GetControlB() as RadioButton;
                    rbA.Checked = Ctrl.ShowSideA;
                    rbB.Checked = Ctrl.ShowSideB;
                }
            }
            else if (IsRadioBtn)
            {
                MyKeyOrCylTypeInfo typeInfo = Rec.GetTypeInfo();
                roA = roB = false;
                // Side switching is offered only for a single grid selection whose type has a side
                // B. With more than one selected row both buttons are disabled.
                enaLbl = Grid.p_SelectedCount == 1;
                enaB = enaA = enaLbl && typeInfo.m_HasSideB;

                var rbA = GetControlA() as RadioButton;
                var rbB = GetControlB() as RadioButton;
                rbA.Checked = Ctrl.ShowSideA;
                rbB.Checked = Ctrl.ShowSideB;
                clrA = clrB = false;
            }
            else
            {
                MyKeyOrCylTypeInfo typeInfo = Rec.GetTypeInfo();

                bool visA, visB;
                // A mechanical or electronic row is visible only if the record type supports that
                // kind. Any other row always shows side A, and shows side B when the type has one.
                if (IsMech)
                {
                    if (typeInfo.m_HasMech)
                    {
                        visA = true;
                        visB = typeInfo.m_HasSideB;
                    }
                    else
                    {
                        visA = false;
                        visB = false;
                    }
                }
                else if (IsElec)
                {
                    if (typeInfo.m_HasElec)
                    {
                        visA = true;
                        visB = typeInfo.m_HasSideB;
                    }
                    else
                    {
                        visA = false;
                        visB = false;
                    }
                }
                else
                {
                    visA = true;
                    visB = typeInfo.m_HasSideB;
                }

                // The row is read-only when it carries the ReadOnly flag, or when the field
                // reports protection for this record.
                bool ro = IsFlagSet(StructMaskFlag.ReadOnly) ||
                          (Fld != null && Fld.IsReadOnly_Protect((MyDbMaster<TblID_Main, FldID_Main>.MyRecB) Rec));

                // In a dual row each side is enabled only when visible and when its radio button,
                // on the row referenced by Ctrl.FldInfo_RadioBtn, is checked. Only the side
                // currently shown can be edited, and a side the type lacks is cleared.
                if (IsFlagSet(StructMaskFlag.Dual))
                {
                    var rbA = Ctrl.FldInfo_RadioBtn.GetControlA() as RadioButton;
                    var rbB = Ctrl.FldInfo_RadioBtn.GetControlB() as RadioButton;

                    roA = ro;
                    enaA = visA && rbA.Checked;
                    clrA = !visA;

                    roB = ro;
                    enaB = visB && rbB.Checked;
                    clrB = !visB;
                }
                else
                {
                    // A single-value row never uses side B, so it is kept read-only, disabled and
                    // cleared.
                    roB = true;
                    enaB = false;
                    clrB = true;
                    if (IsFlagSet(StructMaskFlag.IsEpos))
                    {
                        var r = Rec as MyRecMain_Key;
                        if (r == null)
                        {
                            MyEnvironment.ShowDebugMsgBox();
                            roA = true;
                            enaA = false;
                        }
                        else
                        {
                            bool has_direct, has_conn, has_egate;
                            // The media flags decide side A. Direct media forces read-only, and
                            // connected media is needed for enabling. For example, has_direct and
                            // has_conn both true gives a read-only but enabled control.
                            MyRecMain_Key.EposMediaTypeInfo(r, out has_direct, out has_conn, out has_egate);
                            roA = has_direct || ro;
                            enaA = visA && has_conn;
                        }
                    }
                    else
                    {
                        roA = ro;
                        enaA = visA;
                    }

                    // A disabled single-value control is also cleared, so it shows no stale value.
                    clrA = !enaA;
                }

                // Once a record and write rights exist, the label stays enabled even when its
                // inputs are not.
                enaLbl = true;
            }

            var lbl = GetLabel();
            if (lbl != null)
            {
                // The label is never made read-only or cleared, only enabled or disabled.
                MyForm.ControlHelper(lbl, false, enaLbl, false);
            }
            
            var ctrlA = GetControlA();
            if (ctrlA != null)
            {
                MyForm.ControlHelper(ctrlA, roA, enaA, clrA);
            }

            var ctrlB = GetControlB();
            if (ctrlB != null)
            {
                MyForm.ControlHelper(ctrlB, roB, enaB, clrB);
            }
        }

        /// <summary>
        /// Text comes from the field and is refreshed later by RefreshCulture.
        /// </summary>
        MyLabel CreateLabel()
        {
            MyLabel label = new MyLabel()
            {
                Text = Fld.p_Text,
                p_Appearance = LabelAppearance.Normal,
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                Height = ItemHeight
            };
            return label;
        }

        /// <summary>
        /// The first matching flag wins, tested in this order: RadioBtn, TextBoxWithBtn, ComboBox,
        /// ComboBoxWithBtn, then a plain text box. isSideA affects only the radio-button text and
        /// checked state.
        /// </summary>
        Control CreateControl(bool isSideA)
        {
            var margin = new Padding(0);
            if (IsFlagSet(StructMaskFlag.RadioBtn))
            {
                // Side A starts checked when ShowSideA is set and side B when it is not. AutoCheck
                // is off, so a click changes nothing by itself and OnRadioBtn_Click sets both
                // buttons explicitly.
                bool show = Ctrl.Data.ShowSideA;
                var rb = new RadioButton()
                {
                    Margin = margin,
                    Padding = new Padding(2, 0, 0, 0),
                    Height = ItemHeight,
                    Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                    Text = MyCult.GetStr(isSideA ? StrID.SideA : StrID.SideB),
                    Font = MyAppearance.Font_Segoe_10,
                    ForeColor = Color.FromArgb(36, 36, 36),
                    AutoCheck = false,
                    Checked = isSideA ? show : !show
                };
                rb.Click += OnRadioBtn_Click;
                return rb;
            }
            else if (IsFlagSet(StructMaskFlag.TextBoxWithBtn))
            {
                // The Return key goes to OnTextBox_ReturnWithBtn. Only the date variant subscribes
                // to TextChanged, so typing in article or status boxes writes nothing to the
                // record.
                var c = new MyTextBox()
                {
                    Margin = margin,
                    Height = ItemHeight,
                    Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                    p_OnReturnKeyDelegate = OnTextBox_ReturnWithBtn
                };
                if (IsAnyFlagSet(StructMaskFlag.IsArticle | StructMaskFlag.IsStatus))
                {
                    c.SetBtnInfo_Custom(Resources.OpenDlg_16x16, MyCult.GetStr_Obj(StrID.Edit),
                        OnTextBox_BtnClick, Fld);
                }
                else if (IsFlagSet(StructMaskFlag.IsDate))
                {
                    c.SetBtnInfo_Calendar(Resources.OpenDlg_16x16, MyCult.GetStr(StrID.Calendar));
                    c.p_TextBox.TextChanged += OnTextBox_Changed;
                }
                else
                {
                    MyEnvironment.ShowDebugMsgBox();
                }

                return c;
            }
            else if (IsFlagSet(StructMaskFlag.ComboBox))
            {
                var c = new MyComboBox
                {
                    Margin = margin,
                    Height = ItemHeight,
                    Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
                };
                // Only SelectedIndexChanged is hooked. Selection changes write to the record
                // through OnComboBox_Changed.
                c.SelectedIndexChanged += OnComboBox_Changed;
                return c;
            }
            else if (IsFlagSet(StructMaskFlag.ComboBoxWithBtn))
            {
                // The button passes Fld as its parameter. The change event is taken from the inner
                // ComboBox, not from the wrapper.
                var c = new MyComboBoxWithButton
                {
                    Margin = margin,
                    Height = ItemHeight,
                    Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                    Enabled = true,
                    ComboBox_Enabled = true,
                    Btn_Image = Resources.OpenDlg_16x16,
                    Btn_ToolTip = MyCult.GetStr(StrID.Edit),
                    Btn_ClickFnct = OnComboBox_BtnClick,
                    Btn_ClickParam = Fld
                };
                c.ComboBox.SelectedIndexChanged += OnComboBoxWithBtn_Changed;
                return c;
            }
            else
            {
                // A plain text box writes on every text change through OnTextBox_Changed. A
                // multi-line box is four item heights tall, 4 * 23 = 92 pixels.
                var c = new MyTextBox
                {
                    Margin = margin,
                    Height = IsTextBoxMultiLine ? ItemHeight * 4 : ItemHeight,
                    Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                };
                c.p_TextBox.TextChanged += OnTextBox_Changed;
                // The flag makes the box read-only at creation. ReadonlyEnableClear later passes
                // its own read-only decision to MyForm.ControlHelper.
                if (IsFlagSet(StructMaskFlag.ReadOnly))
                {
                    c.p_TextBox.ReadOnly = true;
                }

                if (IsFlagSet(StructMaskFlag.TextBoxMultiLine))
                {
                    c.p_TextBox.Multiline = true;
                    c.p_TextBox.AcceptsReturn = true;
                }
                else if (!IsFlagSet(StructMaskFlag.TextBox))
                {
                    MyEnvironment.ShowDebugMsgBox();
                }

                return c;
            }
        }

        /// <summary>
        /// Matches the sender by reference against the two buttons in this row, checks it, unchecks
        /// the other, stores the side and raises SideChanged. A click on the button already checked
        /// still raises the event.
        /// </summary>
        void OnRadioBtn_Click(object sender, EventArgs e)
        {
            var btn = sender as RadioButton;

            var rbA = GetControlA() as RadioButton;
            var rbB = GetControlB() as RadioButton;

            if (btn == rbA)
            {
                rbA.Checked = true;
                rbB.Checked = false;
                Ctrl.Data.ShowSideA = true;
                Ctrl.Data.OnEvent(Event.SideChanged);
            }
            else if (btn == rbB)
            {
                rbA.Checked = false;
                rbB.Checked = true;
                Ctrl.Data.ShowSideA = false;
                Ctrl.Data.OnEvent(Event.SideChanged);
            }
        }

        /// <summary>
        /// Return triggers the box's click action only when the inner text box is enabled and
        /// read-only, and then returns true. In every other case it returns false.
        /// </summary>
        bool OnTextBox_ReturnWithBtn(MyTextBox mtb)
        {
            if (mtb.p_TextBox.Enabled && mtb.p_TextBox.ReadOnly)
            {
                mtb.OnClick();
                return true;
            }

            return false;
        }

        /// <summary>
        /// The article button raises Key or Cyl with the grid, and the status button raises Status
        /// with the table and grid. A date row re-applies its calendar button info.
        /// </summary>
        void OnTextBox_BtnClick(MyTextBox mtb, object Param)
        {
            if (IsFlagSet(StructMaskFlag.IsArticle))
            {
                Ctrl.Data.OnEvent(IsKey ? Event.Key : Event.Cyl, Grid);
            }
            else if (IsFlagSet(StructMaskFlag.IsStatus))
            {
                Ctrl.Data.OnEvent(Event.Status, new object[] { Tbl, Grid });
            }
            else if (IsFlagSet(StructMaskFlag.IsDate))
            {
                mtb.SetBtnInfo_Calendar(Resources.OpenDlg_16x16, MyCult.GetStr(StrID.Calendar));
            }
            else
            {
                MyEnvironment.ShowDebugMsgBox();
            }
        }

        /// <summary>
        /// Only Epos rows have a meaning for this button, and they raise the Epos event with the
        /// grid.
        /// </summary>
        void OnComboBox_BtnClick(MyButton btn, object Param)
        {
            if (IsFlagSet(StructMaskFlag.IsEpos))
            {
                Ctrl.Data.OnEvent(Event.Epos, Grid);
            }
            else
            {
                MyEnvironment.ShowDebugMsgBox();
            }
        }

        /// <summary>
        /// Marks the grid as changed before the sanity checks. Only IsType rows write the selected
        /// value. The owning control's ReadonlyEnableClear then runs and ComboBoxChanged is raised.
        /// </summary>
        void OnComboBox_Changed(object sender, EventArgs e)
        {
            if (LockRead || setRecValue == null) { return; }

            Grid.p_CtrlContentsChanged = true;
            var cb = GetControlA() as MyComboBox;
            if (cb == null || IsFlagSet(StructMaskFlag.Dual))
            {
                MyEnvironment.ShowDebugMsgBox();
                return;
            }

            if (IsFlagSet(StructMaskFlag.IsType))
            {
                setRecValue(Rec, new object[] { cb.SelectedItemValueAs<object>() });
            }
            Ctrl.ReadonlyEnableClear();
            Ctrl.Data.OnEvent(Event.ComboBoxChanged);
        }

        /// <summary>
        /// A null selection is written as 0, and any other selection as its record ID.
        /// </summary>
        void OnComboBoxWithBtn_Changed(object sender, EventArgs e)
        {
            if (LockRead || setRecValue == null) { return; }

            Grid.p_CtrlContentsChanged = true;
            var cb = GetControlA() as MyComboBoxWithButton;
            if (cb == null || IsFlagSet(StructMaskFlag.Dual))
            {
                MyEnvironment.ShowDebugMsgBox();
                return;
            }

            if (IsFlagSet(StructMaskFlag.IsEpos))
            {
                MyRecMain_Epos rec = cb.SelectedItemValueAs<MyRecMain_Epos>();
                setRecValue(Rec, new object[] { rec == null ? 0 : rec.p_ID });
            }
            else
            {
                MyEnvironment.ShowDebugMsgBox();
            }
            Ctrl.ReadonlyEnableClear();
            Ctrl.Data.OnEvent(Event.ComboBoxChanged);
        }

        /// <summary>
        /// Parses side A by field ID: integer quantities, a float deposit, reminder dates, and
        /// plain trimmed text otherwise. A failed parse leaves the value null so nothing is
        /// written, though the display style is still updated. For example, "12a" in a quantity
        /// field writes nothing and shows the box as invalid.
        /// </summary>
        void OnTextBox_Changed(object sender, EventArgs e)
        {
            if (LockRead)
            {
                return;
            }

            Grid.p_CtrlContentsChanged = true;
            TextBox tb = sender as TextBox;
            if (tb == null)
            {
                MyEnvironment.ShowDebugMsgBox();
                return;
            }

            // A disabled text box is ignored beyond marking the grid as changed, so the record is
            // not written and the style is not updated.
            if (!tb.Enabled)
            {
                return;
            }
            
            MyTextBox mtb = GetControlA() as MyTextBox;
            if (mtb == null)
            {
                MyEnvironment.ShowDebugMsgBox();
                return;
            }
            string txtA = mtb.p_TextBox.Text.Trim();
            object valA = null;
            switch (Fld.p_FldID)
            {
                case FldID_Main.Key_Quantity:
                case FldID_Main.Cyl_Quantity:
                case FldID_Main.Cyl_KeyQuantity_VirtDisp:
                {
                    int tmpInt;
                    if (int.TryParse(txtA, out tmpInt))
                    {
                        valA = tmpInt;
                    }
                }
                    break;
                case FldID_Main.Key_Deposit:
                {
                    float tmpF;
                    if (float.TryParse(txtA, out tmpF))
                    {
                        valA = tmpF;
                    }
                }
                    break;
                case FldID_Main.Key_ReminderDate:
                case FldID_Main.Cyl_ReminderDate:
                {
                    if (string.IsNullOrWhiteSpace(txtA))
                    {
                        // A blank reminder date is written as DateTime.MaxValue. A date that does
                        // not parse is not written at all.
                        valA = DateTime.MaxValue;
                    }
                    else
                    {
                        DateTime tmpDT;
                        if (DateTime.TryParse(txtA, out tmpDT))
                        {
                            valA = tmpDT;
                        }
                    }
                }
                    break;
                default:
                    valA = txtA;
                    break;
            }

            if (IsFlagSet(StructMaskFlag.Dual))
            {
                MyTextBox mtbB = GetControlB() as MyTextBox;
                if (mtbB == null)
                {
                    MyEnvironment.ShowDebugMsgBox();
                    return;
                }
                string txtB = mtbB.p_TextBox.Text.Trim();
                object valB = null;
                // Side B is parsed as an integer only for this field. Unparsable text becomes 0
                // when the type has no side B, and stays null, blocking the write, when it has
                // one. For example, empty B text on a type without side B writes {valA, 0}.
                if (Fld.p_FldID == FldID_Main.Cyl_KeyQuantity_VirtDisp)
                {
                    int tmpInt;
                    if (int.TryParse(txtB, out tmpInt))
                    {
                        valB = tmpInt;
                    }
                    else
                    {
                        if (!Ctrl.HasSideB)
                        {
                            valB = 0;
                        }
                    }
                }
                else
                {
                    valB = txtB;
                }

                // Mechanical rows are never written here, only restyled. Their values reach the
                // record through ReadFromCtrl.
                if (!IsMech)
                {
                    if (valA != null && valB != null)
                    {
                        setRecValue(Rec, new object[] { valA, valB });
                    }
                }
                // Restyles whichever of the two boxes raised the event. If the sender is neither
                // box, null is passed and OnChangeDiplayStyle returns after its debug call.
                OnChangeDiplayStyle(TextChgMode.User, sender == mtb.p_TextBox ? mtb : (sender == mtbB.p_TextBox ? mtbB : null));
            }
            else
            {
                if (!IsMech)
                {
                    if (valA != null)
                    {
                        setRecValue(Rec, new[] { valA });
                    }
                }
                OnChangeDiplayStyle(TextChgMode.User, sender == mtb.p_TextBox ? mtb : null);
            }
        }

        #endregion

        #region Write/Read input controls

        /// <summary>
        /// Copies the record's values into the controls. setFocus is cleared as soon as one box
        /// takes the focus, so later calls given the same variable do not move it again.
        /// </summary>
        public void WriteToCtrl(ref bool setFocus)
        {
            if (getRecValue == null || Rec == null)
            {
                return;
            }

            object[] values = getRecValue(Rec);
            object valA = null;
            object valB = null;
            // A missing side A value aborts the method. A dual row also requires side B.
            if (values.Length > 0)
            {
                valA = values[0];
            }

            if (values.Length > 1)
            {
                valB = values[1];
            }

            if (valA == null)
            {
                MyEnvironment.ShowDebugMsgBox();
                return;
            }
            else
            {
                if (valB == null && IsFlagSet(StructMaskFlag.Dual))
                {
                    MyEnvironment.ShowDebugMsgBox();
                    return;
                }
            }

            var ctrlA = GetControlA();
            if (ctrlA == null)
            {
                MyEnvironment.ShowDebugMsgBox();
                return;
            }

            Control ctrlB = null;
            if (IsFlagSet(StructMaskFlag.Dual))
            {
                ctrlB = GetControlB();
                if (ctrlB == null)
                {
                    MyEnvironment.ShowDebugMsgBox();
                    return;
                }
            }

            // Text rows expect getRecValue to return strings already. Any other type aborts before
            // the control is touched. Setting Text raises TextChanged, which OnTextBox_Changed
            // handles unless lockRead is set.
            if (IsAnyFlagSet(StructMaskFlag.Number | StructMaskFlag.Date | StructMaskFlag.String))
            {
                var mtbA = ctrlA as MyTextBox;
                string a = valA as string;
                if (mtbA == null || a == null)
                {
                    MyEnvironment.ShowDebugMsgBox();
                    return;
                }

                mtbA.p_TextBox.Text = a;
                OnChangeDiplayStyle(TextChgMode.User, mtbA);
                // Focus goes only to the side currently shown, and only when that box is enabled
                // and editable.
                if (setFocus && InitialFocusPossible && Ctrl.ShowSideA && mtbA.p_TextBox.Enabled && !mtbA.p_TextBox.ReadOnly)
                {
                    mtbA.Focus();
                    setFocus = false;
                }

                if (IsFlagSet(StructMaskFlag.Dual))
                {
                    var mtbB = ctrlB as MyTextBox;
                    string b = valB as string;
                    if (mtbB == null || b == null)
                    {
                        MyEnvironment.ShowDebugMsgBox();
                        return;
                    }

                    mtbB.p_TextBox.Text = b;
                    OnChangeDiplayStyle(TextChgMode.User, mtbB);
                    if (setFocus && InitialFocusPossible && Ctrl.ShowSideB && mtbB.p_TextBox.Enabled && !mtbB.p_TextBox.ReadOnly)
                    {
                        mtbB.Focus();
                        setFocus = false;
                    }
                }
                return;
            }

            if (IsFlagSet(StructMaskFlag.ComboBox))
            {
                var cb = ctrlA as MyComboBox;
                if (cb == null)
                {
                    MyEnvironment.ShowDebugMsgBox();
                    return;
                }

                // Fills the list for key or cylinder types of this record and selects the entry
                // whose enum value equals valA. Other field IDs fill nothing.
                switch (Fld.p_FldID)
                {
                    case FldID_Main.Key_Type:
                        cb.AddListAndSelect(MyArt.GetComboBoxKeyTypeList(Rec as MyRecMain_Key), x => MyTools.IsEqualEnumByObj<KeyType>(x.p_Value, valA));
                        break;
                    case FldID_Main.Cyl_Type:
                        cb.AddListAndSelect(MyArt.GetComboBoxCylTypeList(Rec as MyRecMain_Cyl), x => MyTools.IsEqualEnumByObj<CylType>(x.p_Value, valA));
                        break;
                    default:
                        MyEnvironment.ShowDebugMsgBox();
                        break;
                }

                if (IsFlagSet(StructMaskFlag.Dual))
                {
                    MyEnvironment.ShowDebugMsgBox();
                }
                return;
            }

            if (IsFlagSet(StructMaskFlag.ComboBoxWithBtn))
            {
                var cb = ctrlA as MyComboBoxWithButton;
                if (cb == null || IsDual || !IsEpos)
                {
                    MyEnvironment.ShowDebugMsgBox();
                    return;
                }

                // Epos rows need a key record and an int value. The cast and the unboxing throw
                // otherwise.
                var rec = (MyRecMain_Key) Rec;
                MySortedDictionary<int, MyComboBoxItem> dictItem = MyLockSys_Cache.GetEposList_ComboBox(rec);
                MyComboBoxItem mcbi;
                // When the stored ID is missing from the cached list, the value falls back to 0.
                // The current selection is kept only if the combo already holds the same set of
                // entries: same count, and every item ID present in the dictionary. For example,
                // stored ID 7 missing, three identical items and selected ID 5 gives a selection
                // of 5.
                if (!dictItem.TryGetValue((int) valA, out mcbi))
                {
                    MyRecMain_Epos savedEpos = cb.ComboBox.SelectedItemValueAs<MyRecMain_Epos>();
                    valA = 0;
                    if (cb.ComboBox.Items.Count > 0 && savedEpos != null)
                    {
                        if (dictItem.p_Count == cb.ComboBox.Items.Count)
                        {
                            if (new MyList<MyRecMain_Epos>(cb.ComboBox.Items.OfType<MyComboBoxItem>().Select(x => (MyRecMain_Epos) x.p_Value)).All(x => dictItem.ContainesKey(x.p_ID)))
                            {
                                valA = savedEpos.p_ID;
                            }
                        }
                    }
                }

                // Replaces the items and selects the entry whose ID equals valA. A fallback of 0
                // selects an ID-0 entry if the list has one.
                cb.ComboBox.AddListAndSelect(dictItem.p_List, x => ((MyRecMain_Epos) x.p_Value).p_ID == (int) valA);
                return;
            }
        }

        /// <summary>
        /// The index positions 0, 1 and 2 depend on the add order in CreateOrRefreshLayoutPanel.
        /// </summary>
        MyLabel GetLabel()
        {
            if (tableLayoutPanel.Controls.Count > 0)
            {
                return tableLayoutPanel.Controls[0] as MyLabel;
            }

            return null;
        }

        public Control GetControlA()
        {
            if (tableLayoutPanel.Controls.Count > 1)
            {
                return tableLayoutPanel.Controls[1];
            }

            return null;
        }

        public Control GetControlB()
        {
            if (tableLayoutPanel.Controls.Count > 2)
            {
                return tableLayoutPanel.Controls[2];
            }

            return null;
        }

        /// <summary>
        /// Only the label follows a language change. The control texts, including the radio-button
        /// side names, are left as they are.
        /// </summary>
        public void RefreshCulture()
        {
            MyLabel label = GetLabel();
            if (label == null)
            {
                return;
            }

            label.Text = Fld.p_Text;
        }

        /// <summary>
        /// Writes the current control content back to the record on demand. Unlike
        /// OnTextBox_Changed, it writes mechanical rows, ignores whether a box is enabled and
        /// writes combo values for any combo row, not just IsType rows.
        /// </summary>
        public void ReadFromCtrl()
        {
            if (Rec == null || setRecValue == null
                || IsFlagSet(StructMaskFlag.ReadOnly))
            {
                return;
            }

            if (IsFlagSet(StructMaskFlag.ComboBox))
            {
                var cb = GetControlA() as MyComboBox;
                if (cb == null || IsFlagSet(StructMaskFlag.Dual))
                {
                    MyEnvironment.ShowDebugMsgBox();
                    return;
                }
                setRecValue(Rec, new object[] { cb.SelectedItemValueAs<object>() });
                return;
            }

            if (IsFlagSet(StructMaskFlag.ComboBoxWithBtn))
            {
                var cb = GetControlA() as MyComboBoxWithButton;
                if (cb == null || IsFlagSet(StructMaskFlag.Dual))
                {
                    MyEnvironment.ShowDebugMsgBox();
                    return;
                }

                if (IsFlagSet(StructMaskFlag.IsEpos))
                {
                    var rec = cb.SelectedItemValueAs<MyRecMain_Epos>();
                    setRecValue(Rec, new object[] { rec == null ? 0 : rec.p_ID });
                }
                else
                {
                    MyEnvironment.ShowDebugMsgBox();
                }

                return;
            }

            if (IsAnyFlagSet(StructMaskFlag.Number | StructMaskFlag.Date | StructMaskFlag.String))
            {
                var mtbA = GetControlA() as MyTextBox;
                if (mtbA == null)
                {
                    MyEnvironment.ShowDebugMsgBox();
                    return;
                }

                string txtA = mtbA.p_TextBox.Text.Trim();
                object valA = null;
                switch (Fld.p_FldID)
                {
                    case FldID_Main.Key_Quantity:
                    case FldID_Main.Cyl_Quantity:
                    case FldID_Main.Cyl_KeyQuantity_VirtDisp:
                    {
                        int tmpInt;
                        if (int.TryParse(txtA, out tmpInt))
                        {
                            valA = tmpInt;
                        }
                    }
                        break;
                    case FldID_Main.Key_Deposit:
                    {
                        float tmpF;
                        if (float.TryParse(txtA, out tmpF))
                        {
                            valA = tmpF;
                        }
                    }
                        break;
                    case FldID_Main.Key_ReminderDate:
                    case FldID_Main.Cyl_ReminderDate:
                    {
                        if (string.IsNullOrWhiteSpace(txtA))
                        {
                            valA = DateTime.MaxValue;
                        }
                        else
                        {
                            DateTime tmpDT;
                            if (DateTime.TryParse(txtA, out tmpDT))
                            {
                                valA = tmpDT;
                            }
                        }
                    }
                        break;
                    default:
                        valA = txtA;
                        break;
                }

                // An unparsable side A aborts the whole write, so side B is not stored either.
                if (valA == null)
                {
                    return;
                }

                object valB = null;
                if (IsFlagSet(StructMaskFlag.Dual))
                {
                    var mtbB = GetControlB() as MyTextBox;
                    if (mtbB == null)
                    {
                        MyEnvironment.ShowDebugMsgBox();
                        return;
                    }

                    string txtB = mtbB.p_TextBox.Text.Trim();

                    if (Fld.p_FldID == FldID_Main.Cyl_KeyQuantity_VirtDisp)
                    {
                        int tmpInt;
                        if (int.TryParse(txtB, out tmpInt))
                        {
                            valB = tmpInt;
                        }
                        else
                        {
                            if (!Ctrl.HasSideB)
                            {
                                valB = 0;
                            }
                        }
                    }
                    else
                    {
                        valB = txtB;
                    }

                    if (valB == null)
                    {
                        return;
                    }
                }

                // Always passes two elements. A single-value row sends null as the second one.
                setRecValue(Rec, new[] { valA, valB });
                return;
            }
        }

        #endregion

        #region Text Changed handling stuff

        /// <summary>
        /// Returns side A for key records, for types without side B and whenever side A is shown.
        /// It returns side B otherwise, and null when no type info exists.
        /// </summary>
        MyTextBox GetTextBox()
        {
            MyKeyOrCylTypeInfo info = Ctrl.GetTypeInfo();

            if (info == null)
            {
                return null;
            }

            if (IsKey || !info.m_HasSideB || Ctrl.ShowSideA)
            {
                return GetControlA() as MyTextBox;
            }

            return GetControlB() as MyTextBox;
        }

        /// <summary>
        /// Assigns text from outside with lockWrite held true only across the assignment. The
        /// TextChanged handler, which checks lockRead and not lockWrite, still runs. The grid is
        /// then marked changed and the box restyled in Assign mode.
        /// </summary>
        public void Suiting_AssigneText(string txt)
        {
            MyTextBox mtb = GetTextBox();
            if (mtb == null)
            {
                return;
            }

            Ctrl.lockWrite = true;
            mtb.p_TextBox.Text = txt;
            Ctrl.Grid.p_CtrlContentsChanged = true;
            Ctrl.lockWrite = false;
            OnChangeDiplayStyle(TextChgMode.Assign, mtb);
        }

        /// <summary>
        /// Checks run in the order Elec, Mech, Int, Float, Date, and any other row is valid. Text
        /// is trimmed first, and the Elec and Mech checks also upper-case it. Null text or missing
        /// type info gives false. For example, an Int row accepts " 42 " but rejects "", while a
        /// Date row accepts blank text.
        /// </summary>
        public bool IsTextValid(string txt)
        {
            if (txt == null)
            {
                return false;
            }

            MyKeyOrCylTypeInfo info = Ctrl.GetTypeInfo();
            if (info == null)
            {
                return false;
            }

            string txtA = txt.Trim();
            if (IsElec)
            {
                // Electronic text is checked only when the type supports electronics. Otherwise
                // any text passes.
                return !info.m_HasElec || Ctrl.Data.m_stu_yn.IsValid_Text(StuObjType.Elec, IsKey, txtA.ToUpper()) == StuValidCode.OK;
            }

            if (IsMech)
            {
                if (info.m_HasMech)
                {
                    if (!string.IsNullOrEmpty(txtA))
                    {
                        // Mechanical text is turned into an object for this table from its display
                        // form and that object is validated. Empty text is always valid.
                        var stuObj = Ctrl.Data.m_stu_yn.NewObj_FromDisp(Tbl.p_TblID, txtA.ToUpper());
                        return Ctrl.Data.m_stu_yn.IsValid_Obj(stuObj) == StuValidCode.OK;
                    }
                    else
                    {
                        return true;
                    }
                }

                return true;
            }

            if (IsInt)
            {
                int tmpInt;
                return int.TryParse(txtA, out tmpInt);
            }

            if (IsFloat)
            {
                float tmpF;
                return float.TryParse(txtA, out tmpF);
            }

            if (IsDate)
            {
                if (string.IsNullOrWhiteSpace(txtA))
                {
                    return true;
                }

                DateTime tmpDT;
                return DateTime.TryParse(txtA, out tmpDT);
            }

            return true;
        }

        /// <summary>
        /// With side A shown, only control A needs to exist. Otherwise the row must be dual, the
        /// type must have side B and control B must exist.
        /// </summary>
        public bool IsPossible
        {
            get
            {
                if (Ctrl.ShowSideA)
                {
                    return GetControlA() != null;
                }

                return IsDual && Ctrl.HasSideB
                       && GetControlB() != null;
            }
        }

        /// <summary>
        /// Only text-box rows are checked, using the box of the side shown. A missing box or a
        /// disabled box counts as valid.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (IsTextBox)
                {
                    var mtb = Ctrl.ShowSideA
                                  ? GetControlA() as MyTextBox
                                  : GetControlB() as MyTextBox;
                    if (mtb == null)
                    {
                        MyEnvironment.ShowDebugMsgBox();
                        return true;
                    }

                    if (!mtb.p_TextBox.Enabled)
                    {
                        return true;
                    }

                    return IsTextValid(mtb.p_TextBox.Text);
                }

                return true;
            }
        }

        /// <summary>
        /// A disabled box is always styled as valid. User mode picks Normal or Invalid, and Assign
        /// mode picks AssignOK or AssignInvalid, so assigned text keeps a separate look.
        /// </summary>
        public void OnChangeDiplayStyle(TextChgMode mode, MyTextBox mtb)
        {
            if (mtb == null)
            {
                MyEnvironment.ShowDebugMsgBox();
                return;
            }

            bool isOK = !mtb.p_TextBox.Enabled || IsTextValid(mtb.p_TextBox.Text);
            switch (mode)
            {
                case TextChgMode.User:
                    mtb.p_DisplayStyle = isOK ? TextBoxDisplayStyle.Normal : TextBoxDisplayStyle.Invalid;
                    break;
                case TextChgMode.Assign:
                    mtb.p_DisplayStyle = isOK ? TextBoxDisplayStyle.AssignOK : TextBoxDisplayStyle.AssignInvalid;
                    break;
                default:
                    MyEnvironment.ShowDebugMsgBox();
                    break;
            }
        }

        #endregion Text Changed handling stuff
    }
}
