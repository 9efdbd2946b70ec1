/*
 * Shows a read-only, multi-line block of text whose content and display style come from a
 * MyCtrData_Infos parameter found with FindParam. OnInitCtrls sets up the tool strip label and the
 * text box, then calls OnRefreshCtrls. OnRefreshCtrls can run again later to pick up changed data.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;

namespace KeyMagic.UserControls
{
    public class MyCtrl_Infos : MyUserControl
    {
        private MyTextBox m_TextBox;

        public MyCtrl_Infos(MyUserCtrlInitData InitData)
            : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            SuspendLayout();
            m_TextBox = new MyTextBox();
            m_TextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            m_TextBox.Location = new Point(20, 20);
            m_TextBox.Size = new Size(560, 80);
            m_TextBox.Name = "m_TextBox";
            Controls.Add(m_TextBox);
            Name = "MyCtrl_Infos";
            Size = new Size(600, 400);
            ResumeLayout(false);
        }

        public override void OnInitCtrls()
        {
            RefreshToolStripItems(p_Strip, CreateToolStripLabel(null, p_InitData));
            m_TextBox.p_TextBox.ReadOnly = true;
            m_TextBox.p_TextBox.Multiline = true;
            m_TextBox.p_TextBox.Font = MyAppearance.Font_Label;
            OnRefreshCtrls();
        }

        public override void OnRefreshCtrls()
        {
            MyCtrData_Infos Data = FindParam<MyCtrData_Infos>();
            // Without a parameter the box is emptied and drawn in the normal style; an Unknown
            // style also falls back to Normal.
            m_TextBox.p_TextBox.Text = Data == null ? string.Empty : Data.p_Text;
            m_TextBox.p_DisplayStyle = Data == null || Data.p_Style == TextBoxDisplayStyle.Unknown ? TextBoxDisplayStyle.Normal : Data.p_Style;
        }
    }
}
