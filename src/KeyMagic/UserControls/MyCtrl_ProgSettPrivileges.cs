/*
 * Edits one privilege record: its name, its description and the set of user rights shown as a
 * checked list. The record comes from FindParam<MyProgSett_PrivilegeItem>, looked up each time
 * p_Item is read. OnWriteCtrlData copies the record into the controls with m_Locked set, so its
 * SetItemChecked calls are not written back. A user tick changes the record's privilege container
 * at once in _OnItemCheck, while name and description are stored only in OnReadCtrlData. System
 * records are shown read-only, and both write paths skip them.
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
    public class MyCtrl_ProgSettPrivileges : MyUserControl
    {
        #region Controls

        private TableLayoutPanel    m_Table;
        private MyLabel             m_Label_Name;
        private TextBox             m_TextBox_Name;
        private MyLabel             m_Label_Desc;
        private TextBox             m_TextBox_Desc;
        private CheckedListBox      m_List_Rights;

        #endregion

        /// <summary>
        /// Set while OnWriteCtrlData fills the list, so _OnItemCheck ignores the ItemCheck events
        /// raised by SetItemChecked.
        /// </summary>
        private bool m_Locked;

        /// <summary>
        /// Not cached: every read looks the item up again through FindParam.
        /// </summary>
        private MyProgSett_PrivilegeItem p_Item
        {
            get { return FindParam<MyProgSett_PrivilegeItem>(); }
        }

        public MyCtrl_ProgSettPrivileges(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            m_Table         = new TableLayoutPanel();
            m_Label_Name    = new MyLabel();
            m_TextBox_Name  = new TextBox();
            m_Label_Desc    = new MyLabel();
            m_TextBox_Desc  = new TextBox();
            m_List_Rights   = new CheckedListBox();

            SuspendLayout();

            m_Table.Dock            = DockStyle.Fill;
            m_Table.Padding         = new Padding(10);
            m_Table.ColumnCount     = 2;
            // A 160-pixel label column and a stretching edit column; the two 30-pixel rows hold
            // name and description, and the last row, spanning both columns, gives the rights list
            // the rest of the height.
            m_Table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 160F));
            m_Table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            m_Table.RowCount        = 3;
            m_Table.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            m_Table.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            m_Table.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));

            m_Label_Name.Dock = m_Label_Desc.Dock = DockStyle.Fill;
            m_Label_Name.p_TextPosition = m_Label_Desc.p_TextPosition = TextPosition.Left_Center;
            m_TextBox_Name.Dock = m_TextBox_Desc.Dock = DockStyle.Fill;

            m_List_Rights.Dock          = DockStyle.Fill;
            m_List_Rights.CheckOnClick  = true;
            m_List_Rights.ItemCheck    += new ItemCheckEventHandler(_OnItemCheck);

            m_Table.Controls.Add(m_Label_Name, 0, 0);
            m_Table.Controls.Add(m_TextBox_Name, 1, 0);
            m_Table.Controls.Add(m_Label_Desc, 0, 1);
            m_Table.Controls.Add(m_TextBox_Desc, 1, 1);
            m_Table.Controls.Add(m_List_Rights, 0, 2);
            m_Table.SetColumnSpan(m_List_Rights, 2);

            BackColor   = Color.White;
            Dock        = DockStyle.Fill;
            Controls.Add(m_Table);
            Name        = "MyCtrl_ProgSettPrivileges";

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnInitCtrls()
        {
            m_Label_Name.Text = MyCult.GetStr(StrID.Name);
            m_Label_Desc.Text = MyCult.GetStr(StrID.Desc);

            m_List_Rights.Items.Clear();
            // Each item keeps the right's ID as p_Value, which OnWriteCtrlData and _OnItemCheck
            // cast back to UserRightID by item index.
            foreach (UserRightID ID in MyTools.GetEnumValues<UserRightID>(UserRightID.Unknown))
                m_List_Rights.Items.Add(new MyComboBoxItem(ID, GetText(ID)));
            // Without this Format handler the list would show the items' default text; it shows
            // Item.GetText(0) instead.
            m_List_Rights.Format += (s, e) => { MyComboBoxItem Item = e.ListItem as MyComboBoxItem; if (Item != null) e.Value = Item.GetText(0); };
            m_List_Rights.FormattingEnabled = true;
        }

        /// <summary>
        /// Builds the display label for a right from localized strings; any right without a case
        /// here falls back to its enum name.
        /// </summary>
        public static string GetText(UserRightID ID)
        {
            switch (ID)
            {
                case UserRightID.Proj_AllUser_FldDesc:      return MyCult.GetStr_Format("{0} - {1}", StrID.Desc_p, StrID.Field_p);
                case UserRightID.Proj_AllUser_StatusDesc:   return MyCult.GetStr_Format("{0} - {1}", StrID.Desc_p, StrID.Status);
                case UserRightID.Proj_AllUser_Docu:         return MyCult.GetStr(StrID.Document_p);
                case UserRightID.Proj_AllUser_Address:      return MyCult.GetStr(StrID.Address_p);
                case UserRightID.CreateKeyJour:             return MyCult.GetStr_Format("{0}: {1}", StrID.New, StrID.JourKey);
                case UserRightID.CreateCylJour:             return MyCult.GetStr_Format("{0}: {1}", StrID.New, StrID.JourCyl);
                case UserRightID.CreateOrdJour:             return MyCult.GetStr_Format("{0}: {1}", StrID.New, StrID.JourOrd);
                case UserRightID.Export:                    return MyCult.GetStr(StrID.Export);
                case UserRightID.Import:                    return MyCult.GetStr(StrID.Import);
                case UserRightID.Print:                     return MyCult.GetStr(StrID.Print);
                case UserRightID.Administration:            return MyCult.GetStr(StrID.Administrator);
                case UserRightID.DeleteJour:                return MyCult.GetStr_Format("{0}: {1}", StrID.Delete, StrID.Jour_p);
                default:                                    return ID.ToString();
            }
        }

        public override void OnWriteCtrlData()
        {
            MyProgSett_PrivilegeItem Item = p_Item;
            if (Item == null) return;

            m_Locked = true;
            MyRecAppData_Privilege Rec = Item.p_Rec;
            m_TextBox_Name.Text     = Rec.p_Name;
            m_TextBox_Desc.Text     = Rec.p_Desc;
            // System records can be viewed but not edited: both text boxes become read-only and
            // the rights list is disabled.
            m_TextBox_Name.ReadOnly = m_TextBox_Desc.ReadOnly = Rec.p_IsSystem;
            m_List_Rights.Enabled   = !Rec.p_IsSystem;

            MyCont_User_Privilege Priv = Rec.p_Container.p_Privilege;
            // Item order matches the list, so each index i gets its check from the container's
            // HasUserRight for that item's ID.
            for (int i = 0; i < m_List_Rights.Items.Count; i++)
                m_List_Rights.SetItemChecked(i, Priv.HasUserRight((UserRightID)((MyComboBoxItem)m_List_Rights.Items[i]).p_Value));
            m_Locked = false;
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            MyProgSett_PrivilegeItem Item = p_Item;
            // A missing item or a system record has nothing to store and counts as a successful
            // read.
            if (Item == null || Item.p_Rec.p_IsSystem) return true;

            // An empty or whitespace-only name stops the read: focus moves to the name box and
            // false is returned.
            if (string.IsNullOrWhiteSpace(m_TextBox_Name.Text))
            {
                m_TextBox_Name.Focus();
                return false;
            }
            // The name is stored trimmed, the description exactly as typed.
            Item.p_Rec.p_Name = m_TextBox_Name.Text.Trim();
            Item.p_Rec.p_Desc = m_TextBox_Desc.Text;

            // The matching tree node is renamed, so the navigation tree shows the new name.
            if (p_Form != null && p_Form.p_TreeCtrl != null)
            {
                TreeNode Node = p_Form.FindTreeNode(p_Lay);
                if (Node != null) Node.Text = Item.p_Rec.p_Name;
            }
            return true;
        }

        private void _OnItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (m_Locked) return;
            MyProgSett_PrivilegeItem Item = p_Item;
            if (Item == null || Item.p_Rec.p_IsSystem) return;

            // ItemCheck fires before the check state changes, so e.NewValue is the state about to
            // be set.
            UserRightID ID = (UserRightID)((MyComboBoxItem)m_List_Rights.Items[e.Index]).p_Value;
            MyCont_User_Privilege Priv = Item.p_Rec.p_Container.p_Privilege;
            // Toggling only on a mismatch keeps the container in step: if the right already
            // matches the new state, nothing changes.
            if ((e.NewValue == CheckState.Checked) != Priv.HasUserRight(ID))
                Priv.ToggleUserRight(ID);
        }
    }
}
