/*
 * Shows a login form with a user box filled from the user list and a masked password box, and
 * checks the entry when OK is pressed. OnInitDesignerCode builds the controls and wires the
 * buttons, and OnInitCtrls then sets their texts, fills the user list and presets the last name
 * that logged in, so it has to run after the first. The static Login does the check on its own
 * and, on success, records the user as logged in and as the last login name, which the next
 * OnInitCtrls reads back. The buttons close the hosting form with OK or Cancel.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.UserControls
{
    public class MyCtrl_Login : MyUserControl
    {
        #region Fields
        private Label m_Lbl_User;
        private Label m_Lbl_Password;
        private Label m_Lbl_Err;
        private ComboBox m_Combo_User;
        private TextBox m_Txt_Password;
        private Button m_Btn_OK;
        private Button m_Btn_Cancel;
        #endregion

        #region Construction
        public MyCtrl_Login(MyUserCtrlInitData InitData)
            : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            SuspendLayout();
            m_Lbl_User = new Label { Location = new Point(20, 24), Size = new Size(110, 22), TextAlign = ContentAlignment.MiddleLeft, BackColor = Color.Transparent };
            // DropDown style lets a name be typed that is not in the list; Login then reports it
            // as an unknown user.
            m_Combo_User = new ComboBox { Location = new Point(140, 24), Size = new Size(220, 22), DropDownStyle = ComboBoxStyle.DropDown, TabIndex = 0, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
            m_Lbl_Password = new Label { Location = new Point(20, 60), Size = new Size(110, 22), TextAlign = ContentAlignment.MiddleLeft, BackColor = Color.Transparent };
            m_Txt_Password = new TextBox { Location = new Point(140, 60), Size = new Size(220, 22), UseSystemPasswordChar = true, TabIndex = 1, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
            m_Lbl_Err = new Label { Location = new Point(20, 96), Size = new Size(340, 36), ForeColor = Color.Firebrick, BackColor = Color.Transparent, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
            m_Btn_OK = new Button { Location = new Point(140, 140), Size = new Size(105, 28), TabIndex = 2, UseVisualStyleBackColor = true, Anchor = AnchorStyles.Top | AnchorStyles.Right };
            m_Btn_Cancel = new Button { Location = new Point(255, 140), Size = new Size(105, 28), TabIndex = 3, UseVisualStyleBackColor = true, Anchor = AnchorStyles.Top | AnchorStyles.Right };
            m_Btn_OK.Click += _OnOK;
            m_Btn_Cancel.Click += _OnCancel;
            // Tab order comes from the TabIndex values set above, from the user box at 0 to Cancel
            // at 3, not from the order of this array.
            Controls.AddRange(new Control[] { m_Lbl_User, m_Combo_User, m_Lbl_Password, m_Txt_Password, m_Lbl_Err, m_Btn_OK, m_Btn_Cancel });
            Name = "MyCtrl_Login";
            Size = new Size(380, 190);
            ResumeLayout(false);
        }
        #endregion

        #region Layout
        public override void OnInitCtrls()
        {
            // The title label is placed only when the host provides a tool strip.
            if (p_Strip != null) RefreshToolStripItems(p_Strip, CreateToolStripLabel(null, p_InitData));

            m_Lbl_User.Text = MyCult.GetStr(StrID.User);
            m_Lbl_Password.Text = MyCult.GetStr(StrID.Password);
            m_Btn_OK.Text = MyCult.GetStr(StrID.OK);
            m_Btn_Cancel.Text = MyCult.GetStr(StrID.Cancel);
            foreach (Label l in new Label[] { m_Lbl_User, m_Lbl_Password })
            {
                l.Font = MyAppearance.Font_Label;
                l.ForeColor = MyAppearance.Color_TextForeColor;
            }

            m_Combo_User.Items.Clear();
            // Names are listed sorted by p_Name; OfType drops any entry of the list that is not a
            // MyRecAppData_User.
            foreach (MyRecAppData_User User in DbP_Cluster.GetList_User(AppDataLoadMode.Refresh_Full).OfType<MyRecAppData_User>().OrderBy(x => x.p_Name))
            {
                m_Combo_User.Items.Add(User.p_Name);
            }
            // Presetting the last login name lets OnSetInitialFocus go straight to the password
            // box; with no stored name the box starts empty and gets the focus instead.
            m_Combo_User.Text = DbU_Cluster.p_LastLoginName ?? string.Empty;

            // Binding Enter and Esc to the buttons needs a hosting form; without one the buttons
            // react only to clicks.
            if (p_Form != null)
            {
                p_Form.AcceptButton = m_Btn_OK;
                p_Form.CancelButton = m_Btn_Cancel;
            }
        }

        public override void OnSetInitialFocus()
        {
            if (string.IsNullOrEmpty(m_Combo_User.Text)) m_Combo_User.Focus();
            else m_Txt_Password.Focus();
        }
        #endregion

        #region Login
        public static bool Login(string UserName, string Password, out string ErrMsg)
        {
            // The typed name is trimmed and matched ignoring case in the current culture, so "
            // admin " finds a user named Admin; a null name counts as empty, and if names repeat
            // the first match wins.
            MyRecAppData_User User = DbP_Cluster.GetList_User(AppDataLoadMode.Refresh_Full).OfType<MyRecAppData_User>()
                                        .FirstOrDefault(x => string.Equals(x.p_Name, (UserName ?? string.Empty).Trim(), StringComparison.CurrentCultureIgnoreCase));
            if (User == null)
            {
                ErrMsg = MyCult.GetStr_Format("{0}: {1}", StrID.User, StrID.Unknown);
                return false;
            }

            // A missing container or password counts as empty, and an empty stored password is not
            // compared, so such a user passes with any entry; otherwise the entry must match
            // exactly, case included, with a null entry taken as empty.
            string Stored = User.p_Container == null ? string.Empty : User.p_Container.p_Password ?? string.Empty;
            if (Stored.Length > 0 && Stored != (Password ?? string.Empty))
            {
                ErrMsg = MyCult.GetStr(StrID.WrongPassword);
                return false;
            }

            // Both stores are written only on success; the last name written here is what
            // OnInitCtrls presets next time.
            DbP_Cluster.User_LoggedIn = User;
            DbU_Cluster.p_LastLoginName = User.p_Name;
            ErrMsg = string.Empty;
            return true;
        }

        private void _OnOK(object sender, EventArgs e)
        {
            // On failure the form stays open: the message is shown and the password is selected,
            // so typing again replaces it.
            if (!Login(m_Combo_User.Text, m_Txt_Password.Text, out string ErrMsg))
            {
                m_Lbl_Err.Text = ErrMsg;
                m_Txt_Password.SelectAll();
                m_Txt_Password.Focus();
                return;
            }
            if (p_Form != null)
            {
                p_Form.DialogResult = DialogResult.OK;
                p_Form.Close();
            }
        }

        private void _OnCancel(object sender, EventArgs e)
        {
            if (p_Form != null)
            {
                p_Form.DialogResult = DialogResult.Cancel;
                p_Form.Close();
            }
        }
        #endregion
    }
}
