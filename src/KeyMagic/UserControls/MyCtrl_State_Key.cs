/*
 * Changes the state of a selection. It shows the current status and quantity, offers combo boxes
 * for new values, journal and print check boxes, and a scrolling panel of extra field rows.
 * MyDlgData_ChgState supplies the choices and the field controls; OnInitCtrls builds the layout
 * from it, and OnWriteCtrlData shows the old values and check states. OnReadCtrlData stores the
 * choices back and returns false while the status is Status.Select. Journal toggles and field
 * edits call the data's Synch_Jour and Synch_Img so that dependent state follows.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Journal;

namespace KeyMagic.UserControls
{
    public class MyCtrl_State_Key : MyUserControl
    {
        private MyLabel     m_Label_Selection;
        private MyLabel     m_Label_StatusOld;
        private MyLabel     m_Label_StatusOldVal;
        private MyLabel     m_Label_StatusNew;
        private MyComboBox  m_ComboBox_Status;
        private MyLabel     m_Label_QuantityOld;
        private MyLabel     m_Label_QuantityOldVal;
        private MyLabel     m_Label_QuantityNew;
        private MyComboBox  m_ComboBox_Quantity;
        private CheckBox    m_CheckBox_Jour;
        private CheckBox    m_CheckBox_Print;
        private Panel       m_Panel_Fld;

        /// <summary>
        /// Protected so derived controls such as MyCtrl_State_Cyl can reach the same data.
        /// </summary>
        protected MyDlgData_ChgState p_DlgData
        {
            get { return p_FormDataAs<MyDlgData_ChgState>(); }
        }

        public MyCtrl_State_Key(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            m_Label_Selection       = new MyLabel();
            m_Label_StatusOld       = new MyLabel();
            m_Label_StatusOldVal    = new MyLabel();
            m_Label_StatusNew       = new MyLabel();
            m_ComboBox_Status       = new MyComboBox();
            m_Label_QuantityOld     = new MyLabel();
            m_Label_QuantityOldVal  = new MyLabel();
            m_Label_QuantityNew     = new MyLabel();
            m_ComboBox_Quantity     = new MyComboBox();
            m_CheckBox_Jour         = new CheckBox();
            m_CheckBox_Print        = new CheckBox();
            m_Panel_Fld             = new Panel();

            SuspendLayout();

            m_Label_Selection.Anchor        = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            m_Label_Selection.Location      = new Point(10, 10);
            m_Label_Selection.Size          = new Size(560, 23);
            m_Label_Selection.p_Appearance  = LabelAppearance.Title;
            m_Label_Selection.p_TextPosition = TextPosition.Left_Center;
            m_Label_Selection.TabStop       = false;

            // Indices 1 and 4 are the value labels at x 180, so they get width 390; the others are
            // 160-wide captions at x 10. The rows fall at y 44, 72, 100 and 128, 28 pixels apart.
            MyLabel[] labels = { m_Label_StatusOld, m_Label_StatusOldVal, m_Label_StatusNew, m_Label_QuantityOld, m_Label_QuantityOldVal, m_Label_QuantityNew };
            Point[] locs = { new Point(10, 44), new Point(180, 44), new Point(10, 72), new Point(10, 100), new Point(180, 100), new Point(10, 128) };
            for (int i = 0; i < labels.Length; i++)
            {
                labels[i].Location          = locs[i];
                labels[i].Size              = new Size(i == 1 || i == 4 ? 390 : 160, 23);
                labels[i].p_TextPosition    = TextPosition.Left_Center;
                labels[i].TabStop           = false;
            }

            m_ComboBox_Status.Location      = new Point(180, 72);
            m_ComboBox_Status.Size          = new Size(260, 23);
            // DropDownList allows only listed values, so a read returns one of the supplied items.
            m_ComboBox_Status.DropDownStyle = ComboBoxStyle.DropDownList;
            m_ComboBox_Status.Name          = "m_ComboBox_Status";

            m_ComboBox_Quantity.Location    = new Point(180, 128);
            m_ComboBox_Quantity.Size        = new Size(260, 23);
            m_ComboBox_Quantity.DropDownStyle = ComboBoxStyle.DropDownList;
            m_ComboBox_Quantity.Name        = "m_ComboBox_Quantity";

            m_CheckBox_Jour.Location        = new Point(10, 160);
            m_CheckBox_Jour.Size            = new Size(260, 23);
            m_CheckBox_Jour.Name            = "m_CheckBox_Jour";
            // Wired here so that a toggle updates the data immediately, not only at the next read.
            m_CheckBox_Jour.CheckedChanged  += OnCheckBox_Jour_CheckedChanged;

            m_CheckBox_Print.Location       = new Point(280, 160);
            m_CheckBox_Print.Size           = new Size(260, 23);
            m_CheckBox_Print.Name           = "m_CheckBox_Print";

            // Anchored on all sides, so the panel grows with the control while the fixed controls
            // above keep their place.
            m_Panel_Fld.Anchor              = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_Panel_Fld.Location            = new Point(10, 190);
            m_Panel_Fld.Size                = new Size(560, 200);
            m_Panel_Fld.AutoScroll          = true;
            m_Panel_Fld.Name                = "m_Panel_Fld";

            BackColor   = Color.White;
            Controls.Add(m_Label_Selection);
            foreach (MyLabel label in labels)
            {
                Controls.Add(label);
            }
            Controls.Add(m_ComboBox_Status);
            Controls.Add(m_ComboBox_Quantity);
            Controls.Add(m_CheckBox_Jour);
            Controls.Add(m_CheckBox_Print);
            Controls.Add(m_Panel_Fld);
            // The name follows the runtime type, so a derived control gets its own name.
            Name        = GetType().Name;
            Size        = new Size(580, 400);

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnInitCtrls()
        {
            MyDlgData_ChgState data = p_DlgData;

            m_Label_Selection.Text      = data.p_Selection;
            m_Label_StatusOld.Text      = MyCult.GetStr(StrID.Status_Current);
            m_Label_StatusNew.Text      = MyCult.GetStr(StrID.Status_New);
            m_Label_QuantityOld.Text    = MyCult.GetStr(StrID.Qty_Current);
            m_Label_QuantityNew.Text    = MyCult.GetStr(StrID.Qty_New);
            m_CheckBox_Jour.Text        = MyCult.GetStr(StrID.Jour_p);
            m_CheckBox_Print.Text       = MyCult.GetStr(StrID.Print);

            // Fills the list and preselects the data's current status.
            m_ComboBox_Status.AddList(data.p_ComboBoxList_Status, data.p_Status);

            // The quantity rows appear only when p_HasOutBack is set and a quantity list exists.
            // Otherwise all four quantity controls are hidden, and OnReadCtrlData leaves
            // p_Quantity alone.
            bool hasQuantity = data.p_HasOutBack && data.p_ComboBoxList_Quantity != null;
            m_Label_QuantityOld.Visible = m_Label_QuantityOldVal.Visible = m_Label_QuantityNew.Visible = m_ComboBox_Quantity.Visible = hasQuantity;
            if (hasQuantity)
            {
                m_ComboBox_Quantity.AddList(data.p_ComboBoxList_Quantity, data.p_Quantity);
            }
            m_CheckBox_Print.Visible = data.p_IsPrintPossible;
            // When journaling is off in the data, the box is disabled, so it cannot be switched on
            // here.
            m_CheckBox_Jour.Enabled = data.p_DoJournal;

            m_Panel_Fld.SuspendLayout();
            // The field controls belong to the data object; clearing first means a rerun lays them
            // out again instead of adding them twice.
            m_Panel_Fld.Controls.Clear();
            int y = 2;
            foreach (MyChgStateData_Rec fld in data.p_FldDict.Values)
            {
                // Status and quantity already have their own combo boxes, so their field rows are
                // skipped.
                if (fld.p_Fld == data.p_Fld_Status || fld.p_Fld == data.p_Fld_Quantity)
                {
                    continue;
                }
                // Each row is 26 pixels below the last, starting at y 2, so the third row sits at
                // 54. The label goes at x 0, the box at 170, and the icon at 514, moved 3 down to
                // centre the 16-pixel image in the 23-high row.
                fld.p_Label.Location        = new Point(0, y);
                fld.p_Label.Size            = new Size(170, 23);
                fld.p_Label.p_TextPosition  = TextPosition.Left_Center;
                fld.p_MyTextBox.Location    = new Point(170, y);
                fld.p_MyTextBox.Size        = new Size(340, 23);
                // Any text change recalculates the field images through the data.
                fld.p_MyTextBox.p_TextBox.TextChanged += (s, e) => p_DlgData.Synch_Img();
                fld.p_PictureBox.Location   = new Point(514, y + 3);
                fld.p_PictureBox.Size       = new Size(16, 16);
                m_Panel_Fld.Controls.Add(fld.p_Label);
                m_Panel_Fld.Controls.Add(fld.p_MyTextBox);
                m_Panel_Fld.Controls.Add(fld.p_PictureBox);
                y += 26;
            }
            m_Panel_Fld.ResumeLayout(true);
        }

        public override void OnWriteCtrlData()
        {
            MyDlgData_ChgState data = p_DlgData;

            m_Label_StatusOldVal.Text   = data.p_StatusOld;
            m_Label_QuantityOldVal.Text = data.p_QuantityOld;
            m_CheckBox_Jour.Checked     = data.p_DoJournal;
            m_CheckBox_Print.Checked    = data.p_CanPrintLetter;
            // Syncs after setting the check boxes, so the journal state and images match the
            // values just shown.
            data.Synch_Jour();
            data.Synch_Img();
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            MyDlgData_ChgState data = p_DlgData;
            object status = m_ComboBox_Status.SelectedItemValueAs<object>();

            // The pattern match skips values that are not a Status, keeping the previous status.
            if (status is Status s)
            {
                data.p_Status = s;
            }
            // Quantity is taken only from a visible box that holds an int.
            if (m_ComboBox_Quantity.Visible && m_ComboBox_Quantity.SelectedItemValueAs<object>() is int q)
            {
                data.p_Quantity = q;
            }
            data.p_DoJournal = m_CheckBox_Jour.Checked;
            // Printing is recorded only when it is possible at all, even if the box is checked.
            data.p_CanPrintLetter = data.p_IsPrintPossible && m_CheckBox_Print.Checked;
            // Returns false while the status equals Status.Select; the other values have still
            // been stored above.
            return data.p_Status != Status.Select;
        }

        private void OnCheckBox_Jour_CheckedChanged(object sender, System.EventArgs e)
        {
            MyDlgData_ChgState data = p_DlgData;

            // Also returns when the value already matches, as when OnWriteCtrlData sets Checked
            // from p_DoJournal, so the sync calls there do not run twice.
            if (data == null || data.p_DoJournal == m_CheckBox_Jour.Checked)
            {
                return;
            }
            data.p_DoJournal = m_CheckBox_Jour.Checked;
            data.Synch_Jour();
            data.Synch_Img();
        }
    }
}
