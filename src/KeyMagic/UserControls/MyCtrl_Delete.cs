/*
 * Confirmation panel for deleting records. It shows the table's plural name with the number of
 * queued records, plus a read-only, scrollable message from the delete dialog data. Reading
 * succeeds only while at least one record is queued. Writing refreshes the message and switches to
 * the error style when the delete status is Done_Error.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Dialogs;

namespace KeyMagic.UserControls
{
    public class MyCtrl_Delete : MyUserControl
    {
        private MyLabel     m_Label_Title;
        private MyTextBox   m_TextBox_Msg;

        private MyDlgData_Delete p_DlgData
        {
            get { return p_FormDataAs<MyDlgData_Delete>(); }
        }

        public MyCtrl_Delete(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            m_Label_Title = new MyLabel();
            m_TextBox_Msg = new MyTextBox();

            SuspendLayout();

            m_Label_Title.Anchor            = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            m_Label_Title.Location          = new Point(10, 10);
            m_Label_Title.Size              = new Size(440, 23);
            m_Label_Title.p_Appearance      = LabelAppearance.Title;
            m_Label_Title.p_TextPosition    = TextPosition.Left_Center;
            m_Label_Title.Name              = "m_Label_Title";
            m_Label_Title.TabStop           = false;

            m_TextBox_Msg.Anchor            = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_TextBox_Msg.Location          = new Point(10, 40);
            m_TextBox_Msg.Size              = new Size(440, 180);
            m_TextBox_Msg.Name              = "m_TextBox_Msg";
            m_TextBox_Msg.p_TextBox.Multiline   = true;
            m_TextBox_Msg.p_TextBox.ReadOnly    = true;
            m_TextBox_Msg.p_TextBox.ScrollBars  = ScrollBars.Vertical;

            BackColor   = Color.White;
            Controls.Add(m_Label_Title);
            Controls.Add(m_TextBox_Msg);
            Name        = "MyCtrl_Delete";
            Size        = new Size(460, 230);

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnInitCtrls()
        {
            // With 4 queued records, the title reads as the table's plural text, a colon and 4.
            m_Label_Title.Text = MyCult.GetStr_Format("{0}: {1}", p_DlgData.p_Tbl.GetText_Plural(), p_DlgData.m_List_Delete.Count);
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            return p_DlgData.m_List_Delete.Count > 0;
        }

        public override void OnWriteCtrlData()
        {
            m_TextBox_Msg.p_TextBox.Text = p_DlgData.GetMsg();
            // Any status other than Done_Error shows the message in the normal style.
            m_TextBox_Msg.p_DisplayStyle = (p_DlgData.p_Stat == DelStat.Done_Error) ? TextBoxDisplayStyle.Error : TextBoxDisplayStyle.Normal;
        }
    }
}
