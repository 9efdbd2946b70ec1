/*
 * Shows the primary text of message box data in one label that fills the control, using the text
 * alignment stored in that data. OnInitCtrls fills the label through OnRefreshCtrls.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using KeyMagic.Sources;
using KeyMagic.Sources.Dialogs;

namespace KeyMagic.UserControls
{
    public class MyCtrl_MsgBoxTiny_Text : MyUserControl
    {
        #region Controls

        private Label m_Label_Text;

        #endregion

        private MyDlgData_MsgBox p_DlgData
        {
            get { return p_FormDataAs<MyDlgData_MsgBox>(); }
        }

        public MyCtrl_MsgBoxTiny_Text(MyUserCtrlInitData InitData)
        : base(InitData)
        {
            p_UseTabStop = false;
        }

        public override void OnInitDesignerCode()
        {
            m_Label_Text = new Label();

            SuspendLayout();

            m_Label_Text.Dock       = DockStyle.Fill;
            m_Label_Text.AutoSize   = false;
            m_Label_Text.Padding    = new Padding(0, 12, 12, 8);
            m_Label_Text.Font       = MyAppearance.Font_SansSerif_9_5;
            m_Label_Text.ForeColor  = MyAppearance.Color_TextForeColor;
            m_Label_Text.BackColor  = Color.Transparent;
            m_Label_Text.Name       = "m_Label_Text";

            Controls.Add(m_Label_Text);
            Name = "MyCtrl_MsgBoxTiny_Text";
            Size = new Size(300, 120);

            ResumeLayout(false);
        }

        public override void OnInitCtrls()
        {
            OnRefreshCtrls();
        }

        public override void OnRefreshCtrls()
        {
            MyDlgData_MsgBox Data = p_DlgData;
            // Without dialog data the refresh does nothing, and the label keeps whatever text it
            // had.
            if (Data == null) return;

            m_Label_Text.TextAlign = Data.p_TextAlign;
            m_Label_Text.Text = Data.p_Primary;
        }
    }
}
