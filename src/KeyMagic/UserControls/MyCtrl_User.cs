/*
 * Edits one user record taken from a MyProgSett_UserItem found among the control's parameters. The
 * name, privilege, template and password are shown in a two-column table. OnInitCtrls fills both
 * combo boxes. OnWriteCtrlData copies the record into the controls and selects combo entries by
 * Guid. OnReadCtrlData validates the input, writes it back and renames the layout's tree node.
 * Combo items hold light privilege or template records, whose Guid links them to the record's
 * fields. When there is no user item, both data methods do nothing, and reading reports success.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.UserControls
{
    public class MyCtrl_User : MyUserControl
    {
        #region Controls

        private TableLayoutPanel    m_Table;
        private MyLabel             m_Label_Name;
        private TextBox             m_TextBox_Name;
        private MyLabel             m_Label_Privilege;
        private ComboBox            m_ComboBox_Privilege;
        private MyLabel             m_Label_Template;
        private ComboBox            m_ComboBox_Template;
        private MyLabel             m_Label_Password;
        private TextBox             m_TextBox_Password;

        #endregion

        /// <summary>
        /// Looked up on every access, so each data method reads it once into a local.
        /// </summary>
        private MyProgSett_UserItem p_Item
        {
            get { return FindParam<MyProgSett_UserItem>(); }
        }

        public MyCtrl_User(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            m_Table                 = new TableLayoutPanel();
            m_Label_Name            = new MyLabel();
            m_TextBox_Name          = new TextBox();
            m_Label_Privilege       = new MyLabel();
            m_ComboBox_Privilege    = new ComboBox();
            m_Label_Template        = new MyLabel();
            m_ComboBox_Template     = new ComboBox();
            m_Label_Password        = new MyLabel();
            m_TextBox_Password      = new TextBox();

            SuspendLayout();

            m_Table.Location        = new Point(10, 10);
            m_Table.Size            = new Size(500, 120);
            m_Table.Anchor          = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            m_Table.ColumnCount     = 2;
            // A fixed 160-pixel label column, with the rest of the width for the editors, and four
            // 30-pixel rows, one per field.
            m_Table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 160F));
            m_Table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            m_Table.RowCount        = 4;
            m_Table.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            m_Table.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            m_Table.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            m_Table.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));

            foreach (MyLabel Label in new[] { m_Label_Name, m_Label_Privilege, m_Label_Template, m_Label_Password })
            {
                Label.Dock = DockStyle.Fill;
                Label.p_TextPosition = TextPosition.Left_Center;
            }
            foreach (Control c in new Control[] { m_TextBox_Name, m_ComboBox_Privilege, m_ComboBox_Template, m_TextBox_Password })
                c.Dock = DockStyle.Fill;
            // Only the display is masked; Text still holds the full password.
            m_TextBox_Password.UseSystemPasswordChar = true;

            // DropDownList prevents free text, so the selection is always one of the listed items
            // or nothing.
            m_ComboBox_Privilege.DropDownStyle  = ComboBoxStyle.DropDownList;
            m_ComboBox_Template.DropDownStyle   = ComboBoxStyle.DropDownList;
            // Format is raised only when FormattingEnabled is true, so _OnComboBoxFormat depends
            // on this setting.
            m_ComboBox_Privilege.FormattingEnabled = m_ComboBox_Template.FormattingEnabled = true;
            m_ComboBox_Privilege.Format        += new ListControlConvertEventHandler(_OnComboBoxFormat);
            m_ComboBox_Template.Format         += new ListControlConvertEventHandler(_OnComboBoxFormat);

            m_Table.Controls.Add(m_Label_Name, 0, 0);
            m_Table.Controls.Add(m_TextBox_Name, 1, 0);
            m_Table.Controls.Add(m_Label_Privilege, 0, 1);
            m_Table.Controls.Add(m_ComboBox_Privilege, 1, 1);
            m_Table.Controls.Add(m_Label_Template, 0, 2);
            m_Table.Controls.Add(m_ComboBox_Template, 1, 2);
            m_Table.Controls.Add(m_Label_Password, 0, 3);
            m_Table.Controls.Add(m_TextBox_Password, 1, 3);

            BackColor   = Color.White;
            Dock        = DockStyle.Fill;
            Controls.Add(m_Table);
            Name        = "MyCtrl_User";

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnInitCtrls()
        {
            m_Label_Name.Text       = MyCult.GetStr(StrID.Name);
            m_Label_Privilege.Text  = MyCult.GetStr(StrID.Privilege);
            m_Label_Template.Text   = MyCult.GetStr(StrID.Template);
            m_Label_Password.Text   = MyCult.GetStr(StrID.Password);

            // Items are cleared first, so running initialisation again does not duplicate entries.
            m_ComboBox_Privilege.Items.Clear();
            foreach (MyComboBoxItem Item in DbP_Cluster.New_ComboBoxList_Privilege())
                m_ComboBox_Privilege.Items.Add(Item);

            m_ComboBox_Template.Items.Clear();
            foreach (MyComboBoxItem Item in DbP_Cluster.New_ComboBoxList_Template())
                m_ComboBox_Template.Items.Add(Item);
        }

        public override void OnWriteCtrlData()
        {
            MyProgSett_UserItem Item = p_Item;
            if (Item == null) return;

            MyRecAppData_User Rec = Item.p_Rec;
            m_TextBox_Name.Text = Rec.p_Name;
            // A system user keeps their name: the box is read-only and OnReadCtrlData skips it. An
            // administrator keeps their privilege in the same way.
            m_TextBox_Name.ReadOnly = Rec.p_IsSystem;
            m_ComboBox_Privilege.Enabled = !Rec.p_IsAdministrator;

            // A Guid that matches no item leaves the box unselected.
            _Select(m_ComboBox_Privilege, Rec.p_Privilege_Guid);
            _Select(m_ComboBox_Template, Rec.p_Template_Guid);
            m_TextBox_Password.Text = Rec.p_Container.p_Password;
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            MyProgSett_UserItem Item = p_Item;
            if (Item == null) return true;

            MyRecAppData_User Rec = Item.p_Rec;
            if (!Rec.p_IsSystem)
            {
                // A blank or whitespace-only name fails the read and moves focus to the box. The
                // name is stored trimmed, so "  abc " becomes "abc".
                if (string.IsNullOrWhiteSpace(m_TextBox_Name.Text))
                {
                    m_TextBox_Name.Focus();
                    return false;
                }
                Rec.p_Name = m_TextBox_Name.Text.Trim();
            }

            Guid g;
            // The privilege is written only for non-administrators, and the template always;
            // either is written only when the selected item yields a non-empty Guid. Otherwise the
            // record keeps its old value.
            if (!Rec.p_IsAdministrator && _GetGuid(m_ComboBox_Privilege, out g)) Rec.p_Privilege_Guid = g;
            if (_GetGuid(m_ComboBox_Template, out g)) Rec.p_Template_Guid = g;
            Rec.p_Container.p_Password = m_TextBox_Password.Text;

            // Keeps the tree node text in step with the edited name. For a system user it rewrites
            // the unchanged name.
            if (p_Form != null && p_Form.p_TreeCtrl != null)
            {
                TreeNode Node = p_Form.FindTreeNode(p_Lay);
                if (Node != null) Node.Text = Rec.p_Name;
            }
            return true;
        }

        /// <summary>
        /// Only the two light record types carry a Guid; any other value gives Guid.Empty.
        /// </summary>
        private static Guid _GetItemGuid(MyComboBoxItem Item)
        {
            if (Item.p_Value is MyRecProgSett_Privilege_Light Priv) return Priv.p_Guid;
            if (Item.p_Value is MyRecProgSett_Template_Light Tmpl) return Tmpl.p_Guid;
            return Guid.Empty;
        }

        private static void _Select(ComboBox Box, Guid g)
        {
            // Cleared first, so an earlier selection does not remain when nothing matches. The
            // first matching item wins.
            Box.SelectedIndex = -1;
            for (int i = 0; i < Box.Items.Count; i++)
            {
                if (_GetItemGuid((MyComboBoxItem)Box.Items[i]) == g)
                {
                    Box.SelectedIndex = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Returns true only for a selected item with a non-empty Guid; g is Guid.Empty whenever it
        /// returns false.
        /// </summary>
        private static bool _GetGuid(ComboBox Box, out Guid g)
        {
            g = Guid.Empty;
            MyComboBoxItem Item = Box.SelectedItem as MyComboBoxItem;
            if (Item == null) return false;
            g = _GetItemGuid(Item);
            return g != Guid.Empty;
        }

        private void _OnComboBoxFormat(object sender, ListControlConvertEventArgs e)
        {
            MyComboBoxItem Item = e.ListItem as MyComboBoxItem;
            // Shows Item.GetText(0) instead of the default text. Entries that are not a
            // MyComboBoxItem keep the default.
            if (Item != null) e.Value = Item.GetText(0);
        }
    }
}
