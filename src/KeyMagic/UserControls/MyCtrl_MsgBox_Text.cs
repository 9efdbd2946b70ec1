/*
 * Shows message box data as a bold primary label above a read-only, scrolling text box that holds
 * the secondary text. OnRefreshCtrls copies the data in and then sizes the label to its wrapped
 * text. OnSizeChanged repeats that sizing, so the label height follows the control width, and the
 * text box fills the height the label leaves.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using KeyMagic.Sources;
using KeyMagic.Sources.Dialogs;

namespace KeyMagic.UserControls
{
    public class MyCtrl_MsgBox_Text : MyUserControl
    {
        #region Controls

        private Label   m_Label_Primary;
        private TextBox m_TextBox_Secondary;

        #endregion

        private MyDlgData_MsgBox p_DlgData
        {
            get { return p_FormDataAs<MyDlgData_MsgBox>(); }
        }

        public MyCtrl_MsgBox_Text(MyUserCtrlInitData InitData)
        : base(InitData)
        {
            p_UseTabStop = false;
        }

        public override void OnInitDesignerCode()
        {
            m_Label_Primary     = new Label();
            m_TextBox_Secondary = new TextBox();

            SuspendLayout();

            m_Label_Primary.Dock        = DockStyle.Top;
            m_Label_Primary.AutoSize    = false;
            m_Label_Primary.Padding     = new Padding(0, 16, 12, 8);
            m_Label_Primary.Font        = MyAppearance.Font_SansSerif_11_Bold;
            m_Label_Primary.ForeColor   = MyAppearance.Color_TextForeColor;
            m_Label_Primary.BackColor   = Color.Transparent;
            m_Label_Primary.TextAlign   = ContentAlignment.TopLeft;
            m_Label_Primary.Name        = "m_Label_Primary";

            m_TextBox_Secondary.Dock        = DockStyle.Fill;
            m_TextBox_Secondary.Multiline   = true;
            m_TextBox_Secondary.ReadOnly    = true;
            m_TextBox_Secondary.BorderStyle = BorderStyle.None;
            m_TextBox_Secondary.ScrollBars  = ScrollBars.Vertical;
            m_TextBox_Secondary.TabStop     = false;
            m_TextBox_Secondary.Font        = MyAppearance.Font_SansSerif_9_5;
            m_TextBox_Secondary.ForeColor   = MyAppearance.Color_TextForeColor;
            m_TextBox_Secondary.Name        = "m_TextBox_Secondary";

            Padding = new Padding(0, 2, 12, 8);
            Controls.Add(m_TextBox_Secondary);
            // The text box is added first. WinForms docks the last-added control first, so the
            // label gets the top and the text box fills the rest.
            Controls.Add(m_Label_Primary);
            Name = "MyCtrl_MsgBox_Text";
            Size = new Size(400, 300);

            ResumeLayout(false);
        }

        public override void OnInitCtrls()
        {
            OnRefreshCtrls();
        }

        public override void OnRefreshCtrls()
        {
            MyDlgData_MsgBox Data = p_DlgData;
            if (Data == null) return;

            m_Label_Primary.Text = Data.p_Primary;
            // Turns every line break into CRLF, which a multiline TextBox needs to show separate
            // lines: "a\nb" and "a\r\nb" both become "a\r\nb". Replacing CRLF first stops existing
            // CRLFs from becoming "\r\r\n".
            m_TextBox_Secondary.Text = Data.p_Secondary.Replace("\r\n", "\n").Replace("\n", "\r\n");
            // Matches the control's background so the borderless box blends in.
            m_TextBox_Secondary.BackColor = BackColor;
            // Places the caret at the start with nothing selected.
            m_TextBox_Secondary.Select(0, 0);
            _AdjustPrimaryHeight();
        }

        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);
            // The size can change before OnInitDesignerCode has created the label, hence the null
            // check.
            if (m_Label_Primary != null) _AdjustPrimaryHeight();
        }

        private void _AdjustPrimaryHeight()
        {
            // The wrap width is the client width minus the control's and the label's horizontal
            // padding, never below 20. For a client width of 400, that is 400 - 12 - 12 = 376.
            int Width = System.Math.Max(ClientSize.Width - Padding.Horizontal - m_Label_Primary.Padding.Horizontal, 20);
            Size TextSize = TextRenderer.MeasureText(m_Label_Primary.Text, m_Label_Primary.Font, new Size(Width, 0), TextFormatFlags.WordBreak);
            // An empty label shrinks to its top padding (16). Otherwise its height is the measured
            // text height plus top and bottom padding (16 + 8).
            m_Label_Primary.Height = string.IsNullOrEmpty(m_Label_Primary.Text) ? m_Label_Primary.Padding.Top
                                                                                   : TextSize.Height + m_Label_Primary.Padding.Vertical;
        }
    }
}
