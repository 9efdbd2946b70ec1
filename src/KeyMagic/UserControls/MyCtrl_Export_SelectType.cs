/*
 * Export wizard page with two drop-down lists, one for file format and one for export type, both
 * filled from the dialog's m_ImpExpType. A format change stores the version, tells the type list
 * about it and rebuilds the types. A type change sets p_Sel, the description label and whether the
 * show-options checkbox is visible. p_ReadCtrlDataLocked stops the SelectedIndexChanged handlers
 * from acting while the code fills the lists itself. OnReadOption checks the selection and the
 * base conditions, then picks the next layout.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.Dialogs;

namespace KeyMagic.UserControls
{
    public class MyCtrl_Export_SelectType : MyUserControl, IMyImpExp_OptionCtrl
    {
        private Label       m_Label_Vers;
        private ComboBox    m_Combo_Vers;
        private Label       m_Label_Type;
        private ComboBox    m_Combo_Type;
        private Label       m_Label_TypeExt;
        private CheckBox    m_Check_ShowOpt;

        /// <summary>
        /// Each list holds items in the same order as its combo box entries, so a combo's
        /// SelectedIndex also indexes its list.
        /// </summary>
        private MyList<MyComboBoxItem> m_List_Vers;
        private MyList<MyComboBoxItem> m_List_Type;
        /// <summary>
        /// While true, _OnVersChanged and _OnTypeChanged return at once.
        /// </summary>
        private bool p_ReadCtrlDataLocked { get; set; }

        private MyDlgData_Export p_DlgData
        {
            get { return p_FormDataAs<MyDlgData_Export>(); }
        }

        public MyCtrl_Export_SelectType(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            m_Label_Vers    = new Label();
            m_Combo_Vers    = new ComboBox();
            m_Label_Type    = new Label();
            m_Combo_Type    = new ComboBox();
            m_Label_TypeExt = new Label();
            m_Check_ShowOpt = new CheckBox();

            SuspendLayout();

            m_Label_Vers.AutoSize       = true;
            m_Label_Vers.Location       = new Point(12, 16);
            m_Label_Vers.Name           = "m_Label_Vers";

            m_Combo_Vers.DropDownStyle  = ComboBoxStyle.DropDownList;
            m_Combo_Vers.Location       = new Point(140, 12);
            m_Combo_Vers.Size           = new Size(300, 24);
            m_Combo_Vers.Name           = "m_Combo_Vers";
            // SelectedIndexChanged also fires when code sets SelectedIndex, which is why the lock
            // flag exists.
            m_Combo_Vers.SelectedIndexChanged += (s, e) => _OnVersChanged();

            m_Label_Type.AutoSize       = true;
            m_Label_Type.Location       = new Point(12, 52);
            m_Label_Type.Name           = "m_Label_Type";

            m_Combo_Type.DropDownStyle  = ComboBoxStyle.DropDownList;
            m_Combo_Type.Location       = new Point(140, 48);
            m_Combo_Type.Size           = new Size(300, 24);
            m_Combo_Type.Name           = "m_Combo_Type";
            m_Combo_Type.SelectedIndexChanged += (s, e) => _OnTypeChanged();

            m_Label_TypeExt.Location    = new Point(140, 80);
            m_Label_TypeExt.Size        = new Size(400, 60);
            m_Label_TypeExt.Name        = "m_Label_TypeExt";

            m_Check_ShowOpt.AutoSize    = true;
            m_Check_ShowOpt.Location    = new Point(140, 150);
            m_Check_ShowOpt.Name        = "m_Check_ShowOpt";

            BackColor   = Color.White;
            Dock        = DockStyle.Fill;
            Controls.Add(m_Label_Vers);
            Controls.Add(m_Combo_Vers);
            Controls.Add(m_Label_Type);
            Controls.Add(m_Combo_Type);
            Controls.Add(m_Label_TypeExt);
            Controls.Add(m_Check_ShowOpt);
            Name        = "MyCtrl_Export_SelectType";

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnInitCtrls()
        {
            m_Label_Vers.Text       = MyCult.GetStr(StrID.FileFormat);
            m_Label_Type.Text       = MyCult.GetStr(StrID.ExportType);
            m_Check_ShowOpt.Text    = MyCult.GetStr(StrID.ShowOpt);
            // Hands the checkbox itself to the dialog data, so the data object can reach it later.
            p_DlgData.m_checkbox_show_opt = m_Check_ShowOpt;
        }

        public override void OnWriteCtrlData()
        {
            // Setting SelectedIndex in the loops below would otherwise run the change handlers on
            // half-filled lists.
            p_ReadCtrlDataLocked = true;

            MyDlgData_Export Data = p_DlgData;
            m_List_Vers = Data.m_ImpExpType.GetComboBoxList_FileFormat();
            m_Combo_Vers.Items.Clear();
            foreach (MyComboBoxItem Item in m_List_Vers)
            {
                m_Combo_Vers.Items.Add(Item.GetText(0));
                // The selected entry is the one whose value matches p_Version. If the second of
                // three formats matches, Count is 2 just after it is added, so SelectedIndex
                // becomes 1. If nothing matches, the index stays -1 after Clear.
                if ((ImpExpVers)Item.p_Value == Data.p_Version) m_Combo_Vers.SelectedIndex = m_Combo_Vers.Items.Count - 1;
            }
            _FillTypes();

            p_ReadCtrlDataLocked = false;
        }

        private void _FillTypes()
        {
            MyDlgData_Export Data = p_DlgData;
            m_List_Type = Data.m_ImpExpType.GetComboBoxList();
            m_Combo_Type.Items.Clear();
            foreach (MyComboBoxItem Item in m_List_Type)
            {
                m_Combo_Type.Items.Add(Item.GetText(0));
                // The type whose value equals p_Sel becomes selected; if none matches, none is
                // selected.
                if (Item.p_Value == Data.m_ImpExpType.p_Sel) m_Combo_Type.SelectedIndex = m_Combo_Type.Items.Count - 1;
            }
            m_Label_TypeExt.Text = Data.m_ImpExpType.p_Sel == null ? string.Empty : Data.m_ImpExpType.p_Sel.m_TextExt;
            // The checkbox is shown only for a selected type whose Format is Kwd, and hidden when
            // p_Sel is null.
            m_Check_ShowOpt.Visible = Data.m_ImpExpType.p_Sel != null && Data.m_ImpExpType.p_Sel.Format == ImpExpFlag.Kwd;
        }

        private void _OnVersChanged()
        {
            // A negative index occurs after Items.Clear. The lock is taken because _FillTypes sets
            // SelectedIndex again.
            if (p_ReadCtrlDataLocked || m_Combo_Vers.SelectedIndex < 0) return;
            p_ReadCtrlDataLocked = true;
            MyDlgData_Export Data = p_DlgData;
            Data.p_Version = (ImpExpVers)m_List_Vers[m_Combo_Vers.SelectedIndex].p_Value;
            // The type list must learn the new version before _FillTypes reads p_Sel and the list
            // from it.
            Data.m_ImpExpType.OnVersChange(Data.p_Version);
            _FillTypes();
            p_ReadCtrlDataLocked = false;
        }

        private void _OnTypeChanged()
        {
            if (p_ReadCtrlDataLocked || m_Combo_Type.SelectedIndex < 0) return;
            MyDlgData_Export Data = p_DlgData;
            // If the value is not a MyImpExpTypeItem, the cast gives null; the label is then
            // cleared and the checkbox hidden.
            Data.m_ImpExpType.p_Sel = m_List_Type[m_Combo_Type.SelectedIndex].p_Value as MyImpExpTypeItem;
            m_Label_TypeExt.Text = Data.m_ImpExpType.p_Sel == null ? string.Empty : Data.m_ImpExpType.p_Sel.m_TextExt;
            m_Check_ShowOpt.Visible = Data.m_ImpExpType.p_Sel != null && Data.m_ImpExpType.p_Sel.Format == ImpExpFlag.Kwd;
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            // The page counts as complete only once a type is selected.
            return p_DlgData.m_ImpExpType.p_Sel != null;
        }

        public bool OnReadOption(out LayoutID Next)
        {
            // Next stays Unknown unless the selected type's Format is Kwd and ShowOpt is true. The
            // method returns false with no selection, or after showing a warning when
            // GetBaseConditionErr gives a non-empty message.
            Next = LayoutID.Unknown;
            MyDlgData_Export Data = p_DlgData;
            if (Data.m_ImpExpType.p_Sel == null) return false;

            string Err = Data.GetBaseConditionErr();
            if (!string.IsNullOrEmpty(Err))
            {
                MyDlg_MsgBox.ShowDlg_Warning(p_Form, Err);
                return false;
            }

            if (Data.m_ImpExpType.p_Sel.Format == ImpExpFlag.Kwd && Data.ShowOpt) Next = LayoutID.Export_KwdOption;
            return true;
        }
    }
}
