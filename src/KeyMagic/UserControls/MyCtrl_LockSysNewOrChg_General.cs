/*
 * Edits the general fields of a lock system in a new-or-change dialog: number, description, system
 * type, planning type, location, object category, brand and a read-only protection message. Number
 * and description live on the dialog form, and all other values live on its
 * MyDlgData_LockSysNewOrChg. The page copies values between these and its controls in both
 * directions. Any combo selection or brand edit runs _OnChanged, which reads the controls into the
 * data and then writes the data back, so effects of OnChanged_BaseFld appear at once.
 * p_ReadCtrlDataLocked suppresses this loop while the code itself is setting control values.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Dialogs;

namespace KeyMagic.UserControls
{
    public class MyCtrl_LockSysNewOrChg_General : MyUserControl
    {
        private TableLayoutPanel    m_Table;
        private MyLabel             m_Label_Title;
        private MyTextBox           m_TextBox_Number;
        private MyTextBox           m_TextBox_SystemDesc;
        private ComboBox            m_ComboBox_Sys;
        private ComboBox            m_ComboBox_Planning;
        private ComboBox            m_ComboBox_Location;
        private ComboBox            m_ComboBox_ObjCat;
        private MyTextBox           m_TextBox_Brand;
        private MyTextBox           m_TextBox_Protected;

        /// <summary>
        /// True while control values are being set by code; change events and OnReadCtrlData then
        /// do nothing, which keeps a write from re-entering a read.
        /// </summary>
        private bool p_ReadCtrlDataLocked { get; set; }

        private MyDlgData_LockSysNewOrChg p_DlgData
        {
            get { return p_FormDataAs<MyDlgData_LockSysNewOrChg>(); }
        }

        private MyDlg_LockSysNewOrChg p_Dlg
        {
            get { return p_FormAs<MyDlg_LockSysNewOrChg>(); }
        }

        public MyCtrl_LockSysNewOrChg_General(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            m_Table                 = new TableLayoutPanel();
            m_Label_Title           = new MyLabel();
            m_TextBox_Number        = new MyTextBox();
            m_TextBox_SystemDesc    = new MyTextBox();
            m_ComboBox_Sys          = new ComboBox();
            m_ComboBox_Planning     = new ComboBox();
            m_ComboBox_Location     = new ComboBox();
            m_ComboBox_ObjCat       = new ComboBox();
            m_TextBox_Brand         = new MyTextBox();
            m_TextBox_Protected     = new MyTextBox();

            SuspendLayout();

            m_Table.Dock            = DockStyle.Fill;
            m_Table.Padding         = new Padding(10);
            m_Table.ColumnCount     = 2;
            // The label column has a fixed 180 px width, and the input controls take the rest.
            m_Table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 180F));
            m_Table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            m_Table.Name            = "m_Table";

            m_Label_Title.Dock          = DockStyle.Fill;
            m_Label_Title.p_Appearance  = LabelAppearance.Title;
            m_Label_Title.p_TextPosition = TextPosition.Left_Center;
            m_Label_Title.TabStop       = false;
            m_Table.Controls.Add(m_Label_Title, 0, 0);
            m_Table.SetColumnSpan(m_Label_Title, 2);
            // Row 0 holds the title across both columns; _AddRow fills rows 1 to 8.
            m_Table.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));

            _AddRow(1, StrID.LockSys_Number, m_TextBox_Number);
            _AddRow(2, StrID.LockSys_SystemDesc, m_TextBox_SystemDesc);
            _AddRow(3, StrID.System, m_ComboBox_Sys);
            _AddRow(4, StrID.PlanningType, m_ComboBox_Planning);
            _AddRow(5, StrID.Location, m_ComboBox_Location);
            _AddRow(6, StrID.ObjectCategorie, m_ComboBox_ObjCat);
            _AddRow(7, StrID.LockSys_Brand, m_TextBox_Brand);
            _AddRow(8, StrID.Protection, m_TextBox_Protected);
            // Row 9 is last and takes the remaining height, so the fixed 30 px rows stay at the
            // top.
            m_Table.RowCount = 10;
            m_Table.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));

            foreach (ComboBox c in new ComboBox[] { m_ComboBox_Sys, m_ComboBox_Planning, m_ComboBox_Location, m_ComboBox_ObjCat })
            {
                c.DropDownStyle = ComboBoxStyle.DropDownList;
                // DropDownList allows only listed items, so SelectedItem is either one of the
                // values added in OnInitCtrls or null.
                c.SelectedIndexChanged += _OnChanged;
            }
            m_TextBox_Brand.p_TextBox.TextChanged += _OnChanged;
            // Only the brand box raises change events; number and description are picked up
            // whenever OnReadCtrlData runs for another reason.
            m_TextBox_Protected.p_TextBox.ReadOnly = true;

            BackColor   = Color.White;
            Controls.Add(m_Table);
            Name        = "MyCtrl_LockSysNewOrChg_General";
            Size        = new Size(560, 360);

            ResumeLayout(false);
        }

        /// <summary>
        /// Puts a label and a control into row Row, sets RowCount to Row + 1 and appends a 30 px
        /// style; styles are appended in call order, so rows must be added in ascending order.
        /// </summary>
        private void _AddRow(int Row, StrID Text, Control Ctrl)
        {
            Label l     = new Label();
            l.Text      = MyCult.GetStr(Text);
            l.Dock      = DockStyle.Fill;
            l.TextAlign = ContentAlignment.MiddleLeft;
            Ctrl.Dock   = DockStyle.Fill;
            Ctrl.Height = 24;
            m_Table.RowCount = Row + 1;
            m_Table.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            m_Table.Controls.Add(l, 0, Row);
            m_Table.Controls.Add(Ctrl, 1, Row);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnInitCtrls()
        {
            // Locked during setup, so filling and configuring the combos cannot trigger reads.
            p_ReadCtrlDataLocked = true;

            m_Label_Title.Text = p_DlgData.BuildMsg_Title();

            // Each distinct system type is listed once, and Empty is skipped.
            foreach (MySysInfo Info in MySysInfo.GetList_All())
                if (Info.m_SysType != SystemType.Empty && m_ComboBox_Sys.Items.IndexOf(Info.m_SysType) < 0)
                    m_ComboBox_Sys.Items.Add(Info.m_SysType);
            m_ComboBox_Sys.Format += (s, e) => { e.Value = MyStu.Text_System((SystemType)e.ListItem, null); };
            m_ComboBox_Sys.FormattingEnabled = true;

            m_ComboBox_Planning.Items.Add(StuPlanningType.Conventional);
            m_ComboBox_Planning.Items.Add(StuPlanningType.Conventional_E);
            m_ComboBox_Planning.Items.Add(StuPlanningType.KeyLink);
            // The current planning type is appended when it is none of the three standard ones, so
            // OnWriteCtrlData can still select it.
            if (!m_ComboBox_Planning.Items.Contains(p_DlgData.PlanningType)) m_ComboBox_Planning.Items.Add(p_DlgData.PlanningType);
            m_ComboBox_Planning.Format += (s, e) => { e.Value = _GetText((StuPlanningType)e.ListItem); };
            m_ComboBox_Planning.FormattingEnabled = true;

            foreach (MyLocation L in MyLocation.List) m_ComboBox_Location.Items.Add(L);
            m_ComboBox_Location.Format += (s, e) => { e.Value = ((MyLocation)e.ListItem).Text; };
            m_ComboBox_Location.FormattingEnabled = true;

            // Lists every value of the enum, ObjCat_PleaseSelect included.
            foreach (LockSys_ObjCat c in Enum.GetValues(typeof(LockSys_ObjCat))) m_ComboBox_ObjCat.Items.Add(c);
            m_ComboBox_ObjCat.Format += (s, e) => { e.Value = _GetText((LockSys_ObjCat)e.ListItem); };
            m_ComboBox_ObjCat.FormattingEnabled = true;

            m_TextBox_Number.p_TextBox.Text         = p_Dlg.p_Number;
            m_TextBox_SystemDesc.p_TextBox.Text     = p_Dlg.p_SystemDesc;

            // Number, description and object category depend on the object-category right; system,
            // planning, location and brand depend on the base-field right.
            m_TextBox_Number.p_TextBox.ReadOnly     = !p_DlgData.CanEdit_LockSys_Object_Category;
            m_TextBox_SystemDesc.p_TextBox.ReadOnly = !p_DlgData.CanEdit_LockSys_Object_Category;
            m_ComboBox_Sys.Enabled                  = p_DlgData.CanEdit_LockSys_BaseFld;
            m_ComboBox_Planning.Enabled             = p_DlgData.CanEdit_LockSys_BaseFld;
            m_ComboBox_Location.Enabled             = p_DlgData.CanEdit_LockSys_BaseFld;
            m_ComboBox_ObjCat.Enabled               = p_DlgData.CanEdit_LockSys_Object_Category;
            m_TextBox_Brand.p_TextBox.ReadOnly      = !p_DlgData.CanEdit_LockSys_BaseFld;

            p_ReadCtrlDataLocked = false;
        }

        private static string _GetText(StuPlanningType t)
        {
            switch (t)
            {
                case StuPlanningType.Conventional:      return MyCult.GetStr(StrID.Stu_Conventional);
                case StuPlanningType.Conventional_E:    return MyCult.GetStr(StrID.Stu_Conventional_E);
                case StuPlanningType.KeyLink:           return MyCult.GetStr(StrID.Stu_KeyLink);
                default:                                return t.ToString();
            }
        }

        /// <summary>
        /// Looks up a StrID with the same name as the category; when no such ID exists, the enum
        /// name itself is shown.
        /// </summary>
        private static string _GetText(LockSys_ObjCat c)
        {
            StrID id;
            if (c == LockSys_ObjCat.ObjCat_PleaseSelect) return MyCult.GetStr(StrID.PleaseSelect);
            if (Enum.TryParse(c.ToString(), out id)) return MyCult.GetStr(id);
            return c.ToString();
        }

        private void _OnChanged(object sender, EventArgs e)
        {
            if (p_ReadCtrlDataLocked) return;
            OnReadCtrlData(ReadReason.Unknown);
            // Writing back right after reading shows any values the data object changed in
            // response, for example after OnChanged_BaseFld.
            OnWriteCtrlData();
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            // Reports success while locked, so reads during setup or during a write never show an
            // error.
            if (p_ReadCtrlDataLocked) return true;

            p_Dlg.p_Number      = m_TextBox_Number.p_TextBox.Text.Trim();
            p_Dlg.p_SystemDesc  = m_TextBox_SystemDesc.p_TextBox.Text.Trim();

            bool BaseChanged = false;
            // A base field is copied only when a selection exists and differs from the data; e.g.
            // choosing another planning type sets BaseChanged, while reselecting the same one does
            // not.
            if (m_ComboBox_Sys.SelectedItem != null && (SystemType)m_ComboBox_Sys.SelectedItem != p_DlgData.Type_Sys)
            {
                p_DlgData.Type_Sys = (SystemType)m_ComboBox_Sys.SelectedItem;
                BaseChanged = true;
            }
            if (m_ComboBox_Planning.SelectedItem != null && (StuPlanningType)m_ComboBox_Planning.SelectedItem != p_DlgData.PlanningType)
            {
                p_DlgData.PlanningType = (StuPlanningType)m_ComboBox_Planning.SelectedItem;
                BaseChanged = true;
            }
            // Location is compared by reference, because the combo holds the MyLocation objects
            // taken from MyLocation.List.
            if (m_ComboBox_Location.SelectedItem != null && m_ComboBox_Location.SelectedItem != p_DlgData.Location)
            {
                p_DlgData.Location = (MyLocation)m_ComboBox_Location.SelectedItem;
                BaseChanged = true;
            }
            // Object category and brand update the data without triggering OnChanged_BaseFld;
            // brand is taken only when base fields are editable.
            if (m_ComboBox_ObjCat.SelectedItem != null) p_DlgData.ObjCat = (LockSys_ObjCat)m_ComboBox_ObjCat.SelectedItem;
            if (p_DlgData.CanEdit_LockSys_BaseFld) p_DlgData.Brand = m_TextBox_Brand.p_TextBox.Text;

            // OnChanged_BaseFld runs at most once per read, however many base fields changed.
            if (BaseChanged) p_DlgData.OnChanged_BaseFld();
            p_DlgData.ShowHideErrMsg(p_Dlg);

            // The result mirrors the data object's error state after its messages have been
            // refreshed.
            return !p_DlgData.OnError;
        }

        public override void OnWriteCtrlData()
        {
            // Locked so that setting SelectedItem and text does not raise _OnChanged and re-read
            // half-written controls.
            p_ReadCtrlDataLocked = true;

            m_ComboBox_Sys.SelectedItem         = p_DlgData.Type_Sys;
            m_ComboBox_Planning.SelectedItem    = p_DlgData.PlanningType;
            m_ComboBox_Location.SelectedItem    = p_DlgData.Location;
            m_ComboBox_ObjCat.SelectedItem      = p_DlgData.ObjCat;
            // Setting Text only when it differs avoids resetting the caret and selection while the
            // user is typing in the box.
            if (m_TextBox_Brand.p_TextBox.Text != p_DlgData.Brand) m_TextBox_Brand.p_TextBox.Text = p_DlgData.Brand;
            m_TextBox_Protected.p_TextBox.Text  = p_DlgData.Msg_Protected;
            // A marked protection message is drawn in the error style, any other in the normal
            // style.
            m_TextBox_Protected.p_DisplayStyle  = p_DlgData.Msg_Protected_Marked ? TextBoxDisplayStyle.Error : TextBoxDisplayStyle.Normal;

            p_DlgData.ShowHideErrMsg(p_Dlg);

            p_ReadCtrlDataLocked = false;
        }
    }
}
