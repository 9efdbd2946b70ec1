/*
 * Shows one check box for the Build copy option and a read-only preview of the door numbers of the
 * selected cylinder rows. The check box writes into that option in the dialog data on every
 * change. OnWriteCtrlData sets the box from the option under a lock flag, so its own change event
 * doesn't write back. Without a Build option the box is disabled, and reads have nothing to
 * update.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Dialogs;

namespace KeyMagic.UserControls.MyProgSettingsGeneral
{
    public class MyCtrl_Transfer_Door : MyUserControl
    {
        private MyLabel     m_Label_Title;
        private CheckBox    m_Check_Build;
        private MyTextBox   m_TextBox_Preview;

        /// <summary>
        /// Set during OnWriteCtrlData, so the CheckedChanged event fired by setting Checked skips
        /// the read.
        /// </summary>
        private bool p_ReadCtrlDataLocked { get; set; }

        private MyDlgData_Copy p_DlgData
        {
            get { return p_FormDataAs<MyDlgData_Copy>(); }
        }

        public MyCtrl_Transfer_Door(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            m_Label_Title       = new MyLabel();
            m_Check_Build       = new CheckBox();
            m_TextBox_Preview   = new MyTextBox();

            SuspendLayout();

            m_Label_Title.Anchor        = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            m_Label_Title.Location      = new Point(10, 10);
            m_Label_Title.Size          = new Size(440, 23);
            m_Label_Title.p_Appearance  = LabelAppearance.Title;
            m_Label_Title.p_TextPosition = TextPosition.Left_Center;
            m_Label_Title.TabStop       = false;
            m_Label_Title.Name          = "m_Label_Title";

            m_Check_Build.Location      = new Point(10, 42);
            m_Check_Build.Size          = new Size(440, 22);
            m_Check_Build.Name          = "m_Check_Build";
            m_Check_Build.CheckedChanged += _OnChanged;

            m_TextBox_Preview.Anchor    = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_TextBox_Preview.Location  = new Point(10, 74);
            m_TextBox_Preview.Size      = new Size(440, 216);
            m_TextBox_Preview.p_TextBox.Multiline   = true;
            m_TextBox_Preview.p_TextBox.ReadOnly    = true;
            m_TextBox_Preview.p_TextBox.ScrollBars  = ScrollBars.Vertical;
            m_TextBox_Preview.Name      = "m_TextBox_Preview";

            BackColor   = Color.White;
            Controls.Add(m_Label_Title);
            Controls.Add(m_Check_Build);
            Controls.Add(m_TextBox_Preview);
            Name        = "MyCtrl_Transfer_Door";
            Size        = new Size(460, 300);

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnInitCtrls()
        {
            m_Label_Title.Text  = p_Lay.p_Text;
            m_Check_Build.Text  = MyCult.GetStr(StrID.Transfer_Build);
            // Disabled when the dialog data has no Build option, and OnWriteCtrlData then shows it
            // unchecked.
            m_Check_Build.Enabled = p_DlgData.p_CopyOptDict.ContainsKey(CopyOpt.Build);

            StringBuilder SB = new StringBuilder();
            int Cnt = 0;
            // Rows whose record is not a MyRecMain_Cyl are skipped and not counted, so numbering
            // runs 1, 2, 3 over cylinder rows only.
            foreach (MyCpyItemSrc e in p_DlgData.p_RowsSelected)
            {
                MyRecMain_Cyl Rec = e.Rec as MyRecMain_Cyl;
                if (Rec == null) continue;
                if (++Cnt > 100) { SB.AppendLine("..."); break; }
                // Each line holds the count, a period, two spaces, the door number label, a colon
                // and the door number.
                SB.AppendFormat("{0}.  {1}: {2}", Cnt, MyCult.GetStr(StrID.DoorNumber), Rec.p_DoorNumber);
                SB.AppendLine();
            }
            m_TextBox_Preview.p_TextBox.Text = SB.ToString();
        }

        private void _OnChanged(object sender, EventArgs e)
        {
            if (p_ReadCtrlDataLocked) return;
            OnReadCtrlData(ReadReason.Unknown);
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            if (p_ReadCtrlDataLocked) return true;
            MyCopyOpt Opt;
            // Without a Build option there is nothing to store, and the read still succeeds.
            if (p_DlgData.p_CopyOptDict.TryGetValue(CopyOpt.Build, out Opt)) Opt.p_Checked = m_Check_Build.Checked;
            return true;
        }

        public override void OnWriteCtrlData()
        {
            p_ReadCtrlDataLocked = true;
            MyCopyOpt Opt;
            // The box is ticked only when the option exists and is checked.
            m_Check_Build.Checked = p_DlgData.p_CopyOptDict.TryGetValue(CopyOpt.Build, out Opt) && Opt.p_Checked;
            p_ReadCtrlDataLocked = false;
        }
    }
}
