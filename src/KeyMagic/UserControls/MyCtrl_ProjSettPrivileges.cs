/*
 * Shows one user's name and assigned privilege name as read-only text, above a checklist of all
 * user rights. Ticking an item changes the right at once on the privilege object held by the
 * MyProjSettUserData parameter. OnInitCtrls fills the checklist. OnWriteCtrlData sets the texts
 * and check marks from the data while m_Locked is set, so _OnItemCheck ignores those programmatic
 * changes. OnReadCtrlData has nothing to copy, because every edit has already been applied by
 * _OnItemCheck.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Dialogs;

namespace KeyMagic.UserControls
{
    public class MyCtrl_ProjSettPrivileges : MyUserControl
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
        /// While true, _OnItemCheck ignores check changes, so loading check marks cannot toggle
        /// rights.
        /// </summary>
        private bool m_Locked;

        /// <summary>
        /// May be null. Both OnWriteCtrlData and _OnItemCheck then do nothing.
        /// </summary>
        private MyProjSettUserData p_Data
        {
            get { return FindParam<MyProjSettUserData>(); }
        }

        public MyCtrl_ProjSettPrivileges(MyUserCtrlInitData InitData)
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
            // Two columns, 160 px for labels and the rest for values; two 30 px rows for the texts
            // and the remaining height for the rights list.
            m_Table.ColumnCount     = 2;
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
            // The rights list spans both columns of the last row.
            m_Table.SetColumnSpan(m_List_Rights, 2);

            BackColor   = Color.White;
            Dock        = DockStyle.Fill;
            Controls.Add(m_Table);
            Name        = "MyCtrl_ProjSettPrivileges";

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnInitCtrls()
        {
            m_Label_Name.Text = MyCult.GetStr(StrID.Name);
            m_Label_Desc.Text = MyCult.GetStr(StrID.Privilege);

            // Clearing first keeps a repeated initialisation from adding the rights twice.
            m_List_Rights.Items.Clear();
            // Each item carries its UserRightID in p_Value. OnWriteCtrlData and _OnItemCheck cast
            // it back from there.
            foreach (UserRightID ID in MyTools.GetEnumValues<UserRightID>(UserRightID.Unknown))
                m_List_Rights.Items.Add(new MyComboBoxItem(ID, MyCtrl_ProgSettPrivileges.GetText(ID)));
            m_List_Rights.Format += (s, e) => { MyComboBoxItem Item = e.ListItem as MyComboBoxItem; if (Item != null) e.Value = Item.GetText(0); };
            m_List_Rights.FormattingEnabled = true;
        }

        public override void OnWriteCtrlData()
        {
            MyProjSettUserData Data = p_Data;
            if (Data == null) return;

            m_Locked = true;
            m_TextBox_Name.Text     = Data.p_RecUser.GetName(true);
            MyRecProgSett_Privilege_Light Light = null;
            // The privilege name comes from the user record looked up by guid. If either the user
            // or the privilege is not found, the text stays empty.
            MyRecAppData_User AppUser = DbP_Cluster.GetRec_User(Data.p_RecUser.p_Guid);
            if (AppUser != null) Light = DbP_Cluster.GetRec_Privilege_Light(AppUser.p_Privilege_Guid);
            m_TextBox_Desc.Text     = Light == null ? string.Empty : Light.p_Name;
            m_TextBox_Name.ReadOnly = m_TextBox_Desc.ReadOnly = true;

            // Checks each item whose right the privilege already has. Item order follows the list
            // built in OnInitCtrls.
            for (int i = 0; i < m_List_Rights.Items.Count; i++)
                m_List_Rights.SetItemChecked(i, Data.p_Privilege.HasUserRight((UserRightID)((MyComboBoxItem)m_List_Rights.Items[i]).p_Value));
            m_Locked = false;
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            // Returns true without reading, since rights are applied as they are ticked.
            return true;
        }

        private void _OnItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (m_Locked) return;
            MyProjSettUserData Data = p_Data;
            if (Data == null) return;

            UserRightID ID = (UserRightID)((MyComboBoxItem)m_List_Rights.Items[e.Index]).p_Value;
            // ItemCheck fires before the item's state changes, so the target state is taken from
            // e.NewValue. A toggle happens only when it differs from the privilege: ticking a
            // right it already has changes nothing.
            if ((e.NewValue == CheckState.Checked) != Data.p_Privilege.HasUserRight(ID))
                Data.p_Privilege.ToggleUserRight(ID);
        }
    }
}
