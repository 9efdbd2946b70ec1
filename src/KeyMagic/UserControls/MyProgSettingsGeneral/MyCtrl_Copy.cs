/*
 * Lets the user set the copy count, the placement behind the source, the ContNo start value and
 * extra copy options for the selected rows, all held in the dialog data. Every control change
 * reads the whole control state into the dialog data, and OnWriteCtrlData does the reverse. A lock
 * flag stays raised while OnInitCtrls and OnWriteCtrlData set control values, so the change events
 * they fire don't write a half-filled state back. The option check boxes are built at run time,
 * one per copy option, each holding its option in Tag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Dialogs;

namespace KeyMagic.UserControls.MyProgSettingsGeneral
{
    public class MyCtrl_Copy : MyUserControl
    {
        private MyLabel         m_Label_Title;
        private Label           m_Label_Copies;
        private NumericUpDown   m_Num_Copies;
        private CheckBox        m_Check_InsertBehind;
        private CheckBox        m_Check_CalcContNo;
        private NumericUpDown   m_Num_ContNo;
        private FlowLayoutPanel m_Flow_Opt;

        /// <summary>
        /// True while controls are being filled from code. Both _OnChanged and OnReadCtrlData
        /// return early while it is set.
        /// </summary>
        private bool p_ReadCtrlDataLocked { get; set; }

        private MyDlgData_Copy p_DlgData
        {
            get { return p_FormDataAs<MyDlgData_Copy>(); }
        }

        public MyCtrl_Copy(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            m_Label_Title           = new MyLabel();
            m_Label_Copies          = new Label();
            m_Num_Copies            = new NumericUpDown();
            m_Check_InsertBehind    = new CheckBox();
            m_Check_CalcContNo      = new CheckBox();
            m_Num_ContNo            = new NumericUpDown();
            m_Flow_Opt              = new FlowLayoutPanel();

            SuspendLayout();

            m_Label_Title.Anchor        = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            m_Label_Title.Location      = new Point(10, 10);
            m_Label_Title.Size          = new Size(440, 23);
            m_Label_Title.p_Appearance  = LabelAppearance.Title;
            m_Label_Title.p_TextPosition = TextPosition.Left_Center;
            m_Label_Title.TabStop       = false;
            m_Label_Title.Name          = "m_Label_Title";

            m_Label_Copies.Location     = new Point(10, 46);
            m_Label_Copies.Size         = new Size(200, 20);
            m_Label_Copies.Name         = "m_Label_Copies";

            m_Num_Copies.Location       = new Point(220, 44);
            m_Num_Copies.Size           = new Size(100, 22);
            // Both numeric ranges use the dialog data's limits, and OnWriteCtrlData keeps stored
            // values inside them before assigning.
            m_Num_Copies.Minimum        = MyDlgData_Copy.MinCopies;
            m_Num_Copies.Maximum        = MyDlgData_Copy.MaxCopies;
            m_Num_Copies.Name           = "m_Num_Copies";

            m_Check_InsertBehind.Location   = new Point(10, 76);
            m_Check_InsertBehind.Size       = new Size(440, 22);
            m_Check_InsertBehind.Name       = "m_Check_InsertBehind";

            m_Check_CalcContNo.Location     = new Point(10, 104);
            m_Check_CalcContNo.Size         = new Size(200, 22);
            m_Check_CalcContNo.Name         = "m_Check_CalcContNo";

            m_Num_ContNo.Location       = new Point(220, 104);
            m_Num_ContNo.Size           = new Size(100, 22);
            m_Num_ContNo.Minimum        = MyDlgData_Copy.MinContNo;
            m_Num_ContNo.Maximum        = MyDlgData_Copy.MaxContNo;
            m_Num_ContNo.Name           = "m_Num_ContNo";

            m_Flow_Opt.Anchor           = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_Flow_Opt.Location         = new Point(10, 136);
            m_Flow_Opt.Size             = new Size(440, 160);
            m_Flow_Opt.FlowDirection    = FlowDirection.TopDown;
            m_Flow_Opt.Name             = "m_Flow_Opt";

            m_Num_Copies.ValueChanged           += _OnChanged;
            m_Check_InsertBehind.CheckedChanged += _OnChanged;
            m_Check_CalcContNo.CheckedChanged   += _OnChanged;
            m_Num_ContNo.ValueChanged           += _OnChanged;

            BackColor   = Color.White;
            Controls.Add(m_Label_Title);
            Controls.Add(m_Label_Copies);
            Controls.Add(m_Num_Copies);
            Controls.Add(m_Check_InsertBehind);
            Controls.Add(m_Check_CalcContNo);
            Controls.Add(m_Num_ContNo);
            Controls.Add(m_Flow_Opt);
            Name        = "MyCtrl_Copy";
            Size        = new Size(460, 300);

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnInitCtrls()
        {
            p_ReadCtrlDataLocked = true;

            // With 3 rows selected the title shows the Copy text, a colon, 3 and the table's
            // plural name.
            m_Label_Title.Text          = MyCult.GetStr_Format("{0}: {1} {2}", StrID.Copy, p_DlgData.p_RowsSelected.Count, p_DlgData.p_Tbl.GetText_Plural());
            m_Label_Copies.Text         = MyCult.GetStr(StrID.Copies);
            m_Check_InsertBehind.Text   = MyCult.GetStr(StrID.Cpy_BehindSource);
            m_Check_CalcContNo.Text     = MyCult.GetStr(StrID.ContNo_StartValue);

            // Insert-behind only appears for tables that can have a user-defined sort, and the
            // ContNo controls only where p_IsKeyOrCyl holds. OnReadCtrlData reads hidden check
            // boxes as unchecked.
            bool CanSort = p_DlgData.p_Tbl.p_CanHaveUserDefSort;
            m_Check_InsertBehind.Visible = CanSort;
            m_Check_CalcContNo.Visible = m_Num_ContNo.Visible = p_DlgData.p_Tbl.p_IsKeyOrCyl;

            // Clearing first keeps a repeated initialization from adding a second set of option
            // boxes.
            m_Flow_Opt.Controls.Clear();
            foreach (MyCopyOpt Opt in p_DlgData.p_CopyOptDict.Values)
            {
                CheckBox c  = new CheckBox();
                c.Text      = Opt.GetText();
                c.Tag       = Opt;
                c.AutoSize  = true;
                // Option boxes share the change handler, so ticking one updates its option
                // immediately.
                c.CheckedChanged += _OnChanged;
                m_Flow_Opt.Controls.Add(c);
            }

            p_ReadCtrlDataLocked = false;
        }

        private void _OnChanged(object sender, EventArgs e)
        {
            if (p_ReadCtrlDataLocked) return;
            OnReadCtrlData(ReadReason.Unknown);
            // The ContNo box is enabled only when its check box is ticked and insert-behind is
            // not. This is the same rule OnReadCtrlData applies to p_CalcContNo.
            m_Num_ContNo.Enabled = m_Check_CalcContNo.Checked && !m_Check_InsertBehind.Checked;
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            if (p_ReadCtrlDataLocked) return true;

            p_DlgData.p_Copies          = (int)m_Num_Copies.Value;
            // Visible is part of the test, so a box hidden by OnInitCtrls counts as off whatever
            // its Checked state. Inserting behind the source also forces p_CalcContNo to false:
            // with both ticked, p_InsertBehindSrc is true and p_CalcContNo is false.
            p_DlgData.p_InsertBehindSrc = m_Check_InsertBehind.Visible && m_Check_InsertBehind.Checked;
            p_DlgData.p_CalcContNo      = m_Check_CalcContNo.Visible && m_Check_CalcContNo.Checked && !p_DlgData.p_InsertBehindSrc;
            // The start value is stored even when calculation is off, so it survives toggling the
            // check box.
            p_DlgData.p_ContNo          = (int)m_Num_ContNo.Value;
            foreach (Control c in m_Flow_Opt.Controls)
            {
                CheckBox cb = c as CheckBox;
                // Only check boxes whose Tag holds a copy option are matched back, and anything
                // else in the panel is skipped.
                MyCopyOpt Opt = (cb == null) ? null : cb.Tag as MyCopyOpt;
                if (Opt != null) Opt.p_Checked = cb.Checked;
            }
            return true;
        }

        public override void OnWriteCtrlData()
        {
            p_ReadCtrlDataLocked = true;

            // Clamped because NumericUpDown throws when Value falls outside Minimum..Maximum. A
            // stored count above MaxCopies is shown as MaxCopies.
            m_Num_Copies.Value          = MyTools.Limit(p_DlgData.p_Copies, MyDlgData_Copy.MinCopies, MyDlgData_Copy.MaxCopies);
            m_Check_InsertBehind.Checked = p_DlgData.p_InsertBehindSrc;
            m_Check_CalcContNo.Checked  = p_DlgData.p_CalcContNo;
            // A stored ContNo below MinContNo is shown as MinContNo.
            m_Num_ContNo.Value          = Math.Max(p_DlgData.p_ContNo, MyDlgData_Copy.MinContNo);
            // The enabled state follows the stored data by the same rule _OnChanged uses.
            m_Num_ContNo.Enabled        = p_DlgData.p_CalcContNo && !p_DlgData.p_InsertBehindSrc;
            foreach (Control c in m_Flow_Opt.Controls)
            {
                CheckBox cb = c as CheckBox;
                MyCopyOpt Opt = (cb == null) ? null : cb.Tag as MyCopyOpt;
                if (Opt != null) cb.Checked = Opt.p_Checked;
            }

            p_ReadCtrlDataLocked = false;
        }
    }
}
