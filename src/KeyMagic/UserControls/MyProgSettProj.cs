/*
 * Edits the name and description of one template record found through FindParam. Writing fills the
 * two text boxes from the record and locks them for system templates. Reading checks the name,
 * stores both values back into the record, and renames the form's tree node for this layout so the
 * tree shows the new name.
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
    public class MyProgSettProj : MyUserControl
    {
        #region Controls

        private TableLayoutPanel    m_Table;
        private MyLabel             m_Label_Name;
        private TextBox             m_TextBox_Name;
        private MyLabel             m_Label_Desc;
        private TextBox             m_TextBox_Desc;

        #endregion

        private MyProgSett_TemplateItem p_Item
        {
            get { return FindParam<MyProgSett_TemplateItem>(); }
        }

        public MyProgSettProj(MyUserCtrlInitData InitData)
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

            SuspendLayout();

            // Two columns: a 160-pixel column for labels and a column for text boxes that takes
            // the rest. Two 30-pixel rows hold the fields, and a third row takes the leftover
            // height so the fields stay at the top.
            m_Table.Dock            = DockStyle.Fill;
            m_Table.Padding         = new Padding(10);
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

            m_Table.Controls.Add(m_Label_Name, 0, 0);
            m_Table.Controls.Add(m_TextBox_Name, 1, 0);
            m_Table.Controls.Add(m_Label_Desc, 0, 1);
            m_Table.Controls.Add(m_TextBox_Desc, 1, 1);

            BackColor   = Color.White;
            Dock        = DockStyle.Fill;
            Controls.Add(m_Table);
            Name        = "MyProgSettProj";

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
        }

        public override void OnWriteCtrlData()
        {
            MyProgSett_TemplateItem Item = p_Item;
            // With no template item there is nothing to show, and the boxes keep whatever text
            // they had.
            if (Item == null) return;

            MyRecAppData_Template Rec = Item.p_Rec;
            m_TextBox_Name.Text     = Rec.p_Name;
            m_TextBox_Desc.Text     = Rec.p_Desc;
            // System templates are shown but read-only, and OnReadCtrlData skips them as well.
            m_TextBox_Name.ReadOnly = m_TextBox_Desc.ReadOnly = Rec.p_IsSystem;
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            MyProgSett_TemplateItem Item = p_Item;
            // With no item or a system template, nothing is saved and the read still succeeds.
            if (Item == null || Item.p_Rec.p_IsSystem) return true;

            // A blank or whitespace-only name is rejected before any field changes. Focus moves to
            // the name box, false reports the failed read, and the record stays as it was.
            if (string.IsNullOrWhiteSpace(m_TextBox_Name.Text))
            {
                m_TextBox_Name.Focus();
                return false;
            }
            // The name is trimmed and the description is kept exactly as typed, so "  Main  " is
            // saved as "Main".
            Item.p_Rec.p_Name = m_TextBox_Name.Text.Trim();
            Item.p_Rec.p_Desc = m_TextBox_Desc.Text;

            // The node text is refreshed only when the form has a tree and a node is found for
            // this control's layout entry.
            if (p_Form != null && p_Form.p_TreeCtrl != null)
            {
                TreeNode Node = p_Form.FindTreeNode(p_Lay);
                if (Node != null) Node.Text = Item.p_Rec.p_Name;
            }
            return true;
        }
    }
}
