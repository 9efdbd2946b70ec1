/*
 * Lets the user pick whether p_KeySplitAll is set and previews the split for side A and side B.
 * Each radio change reads the choice into the dialog data and then rewrites the controls, which
 * rebuilds the preview from the new value. A lock flag raised inside OnWriteCtrlData stops the
 * CheckedChanged events it fires from starting another read and write.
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
    public class MyCtrl_Transfer_Key : MyUserControl
    {
        private MyLabel         m_Label_Title;
        private RadioButton     m_Radio_All;
        private RadioButton     m_Radio_Partial;
        private MyTextBox       m_TextBox_Preview;

        /// <summary>
        /// True only while OnWriteCtrlData runs. Both the handler and OnReadCtrlData return early
        /// while it is set.
        /// </summary>
        private bool p_ReadCtrlDataLocked { get; set; }

        private MyDlgData_Copy p_DlgData
        {
            get { return p_FormDataAs<MyDlgData_Copy>(); }
        }

        public MyCtrl_Transfer_Key(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            m_Label_Title       = new MyLabel();
            m_Radio_All         = new RadioButton();
            m_Radio_Partial     = new RadioButton();
            m_TextBox_Preview   = new MyTextBox();

            SuspendLayout();

            m_Label_Title.Anchor        = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            m_Label_Title.Location      = new Point(10, 10);
            m_Label_Title.Size          = new Size(440, 23);
            m_Label_Title.p_Appearance  = LabelAppearance.Title;
            m_Label_Title.p_TextPosition = TextPosition.Left_Center;
            m_Label_Title.TabStop       = false;
            m_Label_Title.Name          = "m_Label_Title";

            m_Radio_All.Location        = new Point(10, 42);
            m_Radio_All.Size            = new Size(300, 22);
            m_Radio_All.Name            = "m_Radio_All";

            // Both radio buttons sit directly on this control and no other radio button does. They
            // form one group, so checking one unchecks the other.
            m_Radio_Partial.Location    = new Point(10, 68);
            m_Radio_Partial.Size        = new Size(200, 22);
            m_Radio_Partial.Name        = "m_Radio_Partial";


            m_TextBox_Preview.Anchor    = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_TextBox_Preview.Location  = new Point(10, 100);
            m_TextBox_Preview.Size      = new Size(440, 190);
            m_TextBox_Preview.p_TextBox.Multiline   = true;
            m_TextBox_Preview.p_TextBox.ReadOnly    = true;
            m_TextBox_Preview.p_TextBox.ScrollBars  = ScrollBars.Vertical;
            m_TextBox_Preview.Name      = "m_TextBox_Preview";

            m_Radio_All.CheckedChanged      += _OnChanged;
            m_Radio_Partial.CheckedChanged  += _OnChanged;

            BackColor   = Color.White;
            Controls.Add(m_Label_Title);
            Controls.Add(m_Radio_All);
            Controls.Add(m_Radio_Partial);
            Controls.Add(m_TextBox_Preview);
            Name        = "MyCtrl_Transfer_Key";
            Size        = new Size(460, 300);

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnInitCtrls()
        {
            m_Label_Title.Text      = p_Lay.p_Text;
            m_Radio_All.Text        = MyCult.GetStr(StrID.Transfer_Keys);
            // The second choice is captioned with the Unchanged text, and reading stores false
            // when it is picked.
            m_Radio_Partial.Text    = MyCult.GetStr(StrID.Unchanged);
        }

        private void _OnChanged(object sender, EventArgs e)
        {
            // A click fires CheckedChanged on both buttons. Each pass reads m_Radio_All, so the
            // second pass gives the same result as the first.
            if (p_ReadCtrlDataLocked) return;
            OnReadCtrlData(ReadReason.Unknown);
            OnWriteCtrlData();
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            if (p_ReadCtrlDataLocked) return true;
            // Only m_Radio_All is read; m_Radio_Partial counts only as its opposite.
            p_DlgData.p_KeySplitAll     = m_Radio_All.Checked;
            return true;
        }

        public override void OnWriteCtrlData()
        {
            p_ReadCtrlDataLocked = true;

            m_Radio_All.Checked         = p_DlgData.p_KeySplitAll;
            // Both buttons are set explicitly from the one flag, so the pair matches the data
            // without relying on grouping.
            m_Radio_Partial.Checked     = !p_DlgData.p_KeySplitAll;
            // The preview is built here rather than in OnInitCtrls, so it appears once data is
            // written and is rebuilt after each change. Side A's text comes first, then a newline
            // and side B's text.
            m_TextBox_Preview.p_TextBox.Text = p_DlgData.GetPreview_KeySplit(RecFlag.SideA) + Environment.NewLine + p_DlgData.GetPreview_KeySplit(RecFlag.SideB);

            p_ReadCtrlDataLocked = false;
        }
    }
}
