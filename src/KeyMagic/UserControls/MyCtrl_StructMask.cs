/*
 * Builds an edit mask for one key or cylinder record. RegisterList picks the key or cylinder field
 * list from Tbl and describes each field as a MyStructMaskFldInfo with flags plus getter and
 * setter delegates. It then stacks each field's layout panel top-down in a scrolling
 * FlowLayoutPanel. Write takes the record from Grid when exactly one row is selected and pushes
 * every field's value into its controls. Read validates the fields, pulls the values back through
 * the setters and calls UpdateRec on the record. lockRead is raised while Write runs, and
 * lockWrite, set by the caller, turns Read into a no-op.
 */
using System;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.UserControls
{
    public class MyCtrl_StructMask : UserControl
    {
        #region Members

        public MyGrid Grid;
        public MyTblMain_Module Tbl;
        public MyCtrlData_Struct Data;
        public MyStructMaskMetrics metrics = new MyStructMaskMetrics { colWidth1 = 130, colWidth2 = 160, colWidth3 = 10, colWidth4 = 160 };
        /// <summary>
        /// The record being edited; it is null unless exactly one grid row was selected at the last
        /// Write and that row's data is a key or cylinder record.
        /// </summary>
        public IMyRecMain_KeyOrCyl TmpRec;
        public bool lockRead;
        public bool lockWrite;
        /// <summary>
        /// Set only in the cylinder branch of RegisterList to the radio-button entry; for keys it
        /// stays null.
        /// </summary>
        public MyStructMaskFldInfo FldInfo_RadioBtn;

        MyList<MyStructMaskFldInfo> m_list = new MyList<MyStructMaskFldInfo>();
        FlowLayoutPanel m_panel;

        #endregion

        public MyCtrl_StructMask()
        {
            // A top-down flow without wrapping stacks one field panel per row, and AutoScroll
            // handles lists taller than the control.
            m_panel = new FlowLayoutPanel
            {
                Dock = DockStyle.Fill,
                FlowDirection = FlowDirection.TopDown,
                WrapContents = false,
                AutoScroll = true,
                Padding = new Padding(4),
                BackColor = System.Drawing.Color.Transparent
            };
            Controls.Add(m_panel);
        }

        #region Attributes

        /// <summary>
        /// False when Tbl is null, which sends RegisterList into the cylinder branch.
        /// </summary>
        public bool IsKey { get { return Tbl != null && Tbl.p_TblID == TblID_Main.Key; } }

        public int ColCnt { get { return 4; } }

        /// <summary>
        /// Keys always show side A; cylinders follow Data.ShowSideA, which must be non-null at that
        /// point. ShowSideB is always the opposite.
        /// </summary>
        public bool ShowSideA { get { return IsKey || Data.ShowSideA; } }

        public bool ShowSideB { get { return !ShowSideA; } }

        public bool HasSideB
        {
            get
            {
                MyKeyOrCylTypeInfo info = GetTypeInfo();
                // False when there is no current record or no type info for it.
                return info != null && info.m_HasSideB;
            }
        }

        public MyKeyOrCylTypeInfo GetTypeInfo()
        {
            return TmpRec == null ? null : TmpRec.GetTypeInfo();
        }

        #endregion

        #region RegisterList

        /// <summary>
        /// Get returns one object per side, with two elements for Dual fields (index 0 for side A,
        /// 1 for side B), and Set receives an array of the same shape. Either delegate may be null:
        /// display-only fields pass no setter, and the radio-button entry has neither.
        /// </summary>
        MyStructMaskFldInfo Add(FldID_Main FldID, StructMaskFlag Flag, Func<IMyRecMain_KeyOrCyl, object[]> Get, Action<IMyRecMain_KeyOrCyl, object[]> Set)
        {
            var info = new MyStructMaskFldInfo
            {
                Fld = MyFldMain.Get(FldID),
                Flag = Flag,
                Ctrl = this,
                getRecValue = Get,
                setRecValue = Set
            };
            m_list.Add(info);
            return info;
        }

        static MyDbMaster<TblID_Main, FldID_Main>.MyRecB AsRec(IMyRecMain_KeyOrCyl Rec)
        {
            // A direct cast, so it throws InvalidCastException if the record is not a MyRecB.
            return (MyDbMaster<TblID_Main, FldID_Main>.MyRecB)Rec;
        }

        static string DateToStr(DateTime Dt)
        {
            // DateTime.MinValue and DateTime.MaxValue both show as an empty string; any other date
            // uses the current culture's short date format.
            return Dt == DateTime.MaxValue || Dt == DateTime.MinValue ? string.Empty : Dt.ToShortDateString();
        }

        public void RegisterList()
        {
            // Clears the panel, the list and the radio-button reference first, so repeated calls
            // rebuild the mask from scratch.
            m_panel.Controls.Clear();
            m_list.Clear();
            FldInfo_RadioBtn = null;

            if (IsKey)
            {
                // The setter ignores any value that is not a KeyType, so an empty or unmatched
                // combo selection leaves the stored type unchanged.
                Add(FldID_Main.Key_Type, StructMaskFlag.ComboBox | StructMaskFlag.IsType | StructMaskFlag.DualPossible,
                    r => new object[] { AsRec(r).GetValue<KeyType>(FldID_Main.Key_Type) },
                    (r, v) => { if (v[0] is KeyType) AsRec(r).SetValue(FldID_Main.Key_Type, (KeyType)v[0]); });
                // Registered without a setter, so Read never writes the mechanical description
                // back through this entry; it changes only through AssignSuiting or the record
                // itself.
                Add(FldID_Main.Key_Suiting_VirtDisp, StructMaskFlag.TextBox | StructMaskFlag.IsMech | StructMaskFlag.InitialFocusPossible | StructMaskFlag.DualPossible,
                    r => new object[] { r.p_MechDesc ?? string.Empty }, null);
                Add(FldID_Main.Key_ElecDesc, StructMaskFlag.TextBox | StructMaskFlag.IsElec | StructMaskFlag.DualPossible,
                    r => new object[] { r.GetElecDesc(RecFlag.SideA) ?? string.Empty },
                    (r, v) => r.SetElecDesc(RecFlag.SideA, (string)v[0]));
                // The getter returns text, but the setter unboxes v[0] as an int, so the value
                // handed to it must already be a boxed int, not the text shown.
                Add(FldID_Main.Key_Quantity, StructMaskFlag.TextBox | StructMaskFlag.IsInt | StructMaskFlag.SmallWidth | StructMaskFlag.DualPossible,
                    r => new object[] { r.p_Quantity.ToString() },
                    (r, v) => r.p_Quantity = (int)v[0]);
                Add(FldID_Main.Key_Article, StructMaskFlag.TextBoxWithBtn | StructMaskFlag.IsArticle | StructMaskFlag.ReadOnly | StructMaskFlag.DualPossible,
                    r => new object[] { r.p_Article_Disp ?? string.Empty }, null);
                Add(FldID_Main.Key_FK_Epos_ID, StructMaskFlag.ComboBoxWithBtn | StructMaskFlag.IsEpos | StructMaskFlag.DualPossible,
                    r => new object[] { ((MyRecMain_Key)r).p_EposID },
                    (r, v) => ((MyRecMain_Key)r).p_EposID = (int)v[0]);
                Add(FldID_Main.Key_Deposit, StructMaskFlag.TextBox | StructMaskFlag.IsFloat | StructMaskFlag.SmallWidth | StructMaskFlag.DualPossible,
                    r => new object[] { ((MyRecMain_Key)r).p_Deposit.ToString() },
                    (r, v) => ((MyRecMain_Key)r).p_Deposit = (float)v[0]);
                Add(FldID_Main.Key_ContNo, StructMaskFlag.TextBox | StructMaskFlag.DualPossible,
                    r => new object[] { r.p_ContNo ?? string.Empty },
                    (r, v) => r.p_ContNo = (string)v[0]);
                Add(FldID_Main.Key_ReminderDate, StructMaskFlag.TextBoxWithBtn | StructMaskFlag.IsDate | StructMaskFlag.SmallWidth | StructMaskFlag.DualPossible,
                    r => new object[] { DateToStr(((MyRecMain_Key)r).p_ReminderDate) },
                    (r, v) => ((MyRecMain_Key)r).p_ReminderDate = (DateTime)v[0]);
                Add(FldID_Main.Key_Note, StructMaskFlag.TextBoxMultiLine | StructMaskFlag.DualPossible,
                    r => new object[] { r.p_Note ?? string.Empty },
                    (r, v) => r.p_Note = (string)v[0]);
            }
            else
            {
                // Cyl_Suiting_VirtDisp is registered twice: first as a Dual radio button with no
                // get or set, kept in FldInfo_RadioBtn, and again below as the mechanical text
                // box.
                FldInfo_RadioBtn = Add(FldID_Main.Cyl_Suiting_VirtDisp, StructMaskFlag.RadioBtn | StructMaskFlag.Dual | StructMaskFlag.DualPossible, null, null);
                Add(FldID_Main.Cyl_Type, StructMaskFlag.ComboBox | StructMaskFlag.IsType | StructMaskFlag.DualPossible,
                    r => new object[] { AsRec(r).GetValue<CylType>(FldID_Main.Cyl_Type) },
                    (r, v) => { if (v[0] is CylType) AsRec(r).SetValue(FldID_Main.Cyl_Type, (CylType)v[0]); });
                Add(FldID_Main.Cyl_Suiting_VirtDisp, StructMaskFlag.TextBox | StructMaskFlag.IsMech | StructMaskFlag.InitialFocusPossible | StructMaskFlag.DualPossible,
                    r => new object[] { r.p_MechDesc ?? string.Empty }, null);
                // Dual field whose two array slots map to side A and side B of the electronic
                // description; both sides are written on every set.
                Add(FldID_Main.Cyl_ElecDesc_VirtDisp, StructMaskFlag.TextBox | StructMaskFlag.IsElec | StructMaskFlag.Dual | StructMaskFlag.DualPossible,
                    r => new object[] { r.GetElecDesc(RecFlag.SideA) ?? string.Empty, r.GetElecDesc(RecFlag.SideB) ?? string.Empty },
                    (r, v) => { r.SetElecDesc(RecFlag.SideA, (string)v[0]); r.SetElecDesc(RecFlag.SideB, (string)v[1]); });
                // Key quantities for side A and side B travel as two strings out and two boxed
                // ints in.
                Add(FldID_Main.Cyl_KeyQuantity_VirtDisp, StructMaskFlag.TextBox | StructMaskFlag.IsInt | StructMaskFlag.Dual | StructMaskFlag.DualPossible | StructMaskFlag.SmallWidth,
                    r => new object[] { ((MyRecMain_Cyl)r).p_KeyQuantityA.ToString(), ((MyRecMain_Cyl)r).p_KeyQuantityB.ToString() },
                    (r, v) => { ((MyRecMain_Cyl)r).p_KeyQuantityA = (int)v[0]; ((MyRecMain_Cyl)r).p_KeyQuantityB = (int)v[1]; });
                Add(FldID_Main.Cyl_Quantity, StructMaskFlag.TextBox | StructMaskFlag.IsInt | StructMaskFlag.SmallWidth | StructMaskFlag.DualPossible,
                    r => new object[] { r.p_Quantity.ToString() },
                    (r, v) => r.p_Quantity = (int)v[0]);
                Add(FldID_Main.Cyl_Article, StructMaskFlag.TextBoxWithBtn | StructMaskFlag.IsArticle | StructMaskFlag.ReadOnly | StructMaskFlag.DualPossible,
                    r => new object[] { r.p_Article_Disp ?? string.Empty }, null);
                Add(FldID_Main.Cyl_ContNo, StructMaskFlag.TextBox | StructMaskFlag.DualPossible,
                    r => new object[] { r.p_ContNo ?? string.Empty },
                    (r, v) => r.p_ContNo = (string)v[0]);
                Add(FldID_Main.Cyl_ReminderDate, StructMaskFlag.TextBoxWithBtn | StructMaskFlag.IsDate | StructMaskFlag.SmallWidth | StructMaskFlag.DualPossible,
                    r => new object[] { DateToStr(((MyRecMain_Cyl)r).p_ReminderDate) },
                    (r, v) => ((MyRecMain_Cyl)r).p_ReminderDate = (DateTime)v[0]);
                Add(FldID_Main.Cyl_Note, StructMaskFlag.TextBoxMultiLine | StructMaskFlag.DualPossible,
                    r => new object[] { r.p_Note ?? string.Empty },
                    (r, v) => r.p_Note = (string)v[0]);
            }

            // Panels are added in registration order, so the order of the Add calls above is the
            // order in which fields are displayed.
            foreach (MyStructMaskFldInfo info in m_list)
            {
                m_panel.Controls.Add(info.CreateOrRefreshLayoutPanel());
            }

            ReadonlyEnableClear();
        }

        #endregion

        #region Write/Read

        public void Write(bool SetFocus)
        {
            // Zero or several selected rows, or a row whose data is not a key or cylinder record,
            // leave TmpRec null; fields then write with no record.
            TmpRec = Grid != null && Grid.p_SelectedCount == 1 && Grid.p_FirstSelected != null
                         ? Grid.p_FirstSelected.p_Data as IMyRecMain_KeyOrCyl
                         : null;

            // The try/finally makes sure lockRead is cleared even if one field's WriteToCtrl
            // throws.
            lockRead = true;
            try
            {
                // One flag is passed by reference through every field in turn, so any change a
                // field makes to it is seen by the fields after it.
                bool setFocus = SetFocus;
                foreach (MyStructMaskFldInfo info in m_list)
                {
                    info.WriteToCtrl(ref setFocus);
                }
            }
            finally
            {
                lockRead = false;
            }

            ReadonlyEnableClear();
        }

        public EventResult Read(bool Force)
        {
            // With no record, or while lockWrite is set, Read reports OK without touching the
            // record or the grid.
            if (TmpRec == null || lockWrite)
            {
                return EventResult.OK;
            }

            // Unless Force is set, a single invalid field cancels the read before any setter runs,
            // so the record is not left half-updated by this method.
            if (!Force)
            {
                foreach (MyStructMaskFldInfo info in m_list)
                {
                    if (!info.IsValid)
                    {
                        return EventResult.Cancel;
                    }
                }
            }

            foreach (MyStructMaskFldInfo info in m_list)
            {
                info.ReadFromCtrl();
            }

            // The record is updated only after every field has been read into it, and then the
            // grid's changed flag is reset.
            AsRec(TmpRec).UpdateRec();
            Grid.p_CtrlContentsChanged = false;
            return EventResult.OK;
        }

        public void ReadonlyEnableClear()
        {
            foreach (MyStructMaskFldInfo info in m_list)
            {
                info.ReadonlyEnableClear();
            }
        }

        public void RefreshCulture()
        {
            foreach (MyStructMaskFldInfo info in m_list)
            {
                info.RefreshCulture();
            }
        }

        #endregion

        #region Suiting

        /// <summary>
        /// Returns the first entry flagged IsMech, which in both branches is the mechanical text
        /// box; the cylinder radio entry lacks that flag.
        /// </summary>
        MyStructMaskFldInfo FldInfo_Mech
        {
            get
            {
                foreach (MyStructMaskFldInfo info in m_list)
                {
                    if (info.IsMech)
                    {
                        return info;
                    }
                }

                return null;
            }
        }

        public bool AssignSuiting(string Text)
        {
            MyStructMaskFldInfo info = FldInfo_Mech;
            // Returns false, assigning nothing, when there is no mechanical field, no current
            // record or the field reports it is not possible.
            if (info == null || TmpRec == null || !info.IsPossible)
            {
                return false;
            }

            info.Suiting_AssigneText(Text);
            return true;
        }

        /// <summary>
        /// Always returns the side and type info. The third item is a new structure object parsed
        /// from the mechanical text, or null when the type has no mechanical part, there is no
        /// mechanical field, or the text is empty or invalid.
        /// </summary>
        public Tuple<RecFlag, MyKeyOrCylTypeInfo, MyStuObj> TryGetStuObjNew()
        {
            MyKeyOrCylTypeInfo typeInfo = GetTypeInfo();
            RecFlag side = ShowSideA ? RecFlag.SideA : RecFlag.SideB;
            MyStructMaskFldInfo info = FldInfo_Mech;
            if (typeInfo == null || info == null || !typeInfo.m_HasMech)
            {
                return Tuple.Create(side, typeInfo, (MyStuObj)null);
            }

            // Uses control B only when showing side B on a Dual field; otherwise it uses control
            // A. A control that is not a MyTextBox gives null text.
            MyTextBox mtb = (ShowSideA || !info.IsDual ? info.GetControlA() : info.GetControlB()) as MyTextBox;
            string txt = mtb == null ? null : mtb.p_TextBox.Text.Trim();
            if (string.IsNullOrEmpty(txt) || !info.IsTextValid(txt))
            {
                return Tuple.Create(side, typeInfo, (MyStuObj)null);
            }

            // The trimmed text is upper-cased before Data.m_stu_yn parses it for this table.
            return Tuple.Create(side, typeInfo, Data.m_stu_yn.NewObj_FromDisp(Tbl.p_TblID, txt.ToUpper()));
        }

        #endregion
    }
}
