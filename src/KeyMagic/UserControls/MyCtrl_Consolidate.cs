/*
 * Consolidation settings panel that adds a name row and add/delete favorite buttons on top of the
 * project settings list. Its grid data comes from the consolidation dialog data found among the
 * form's parameters. The name can be edited only when the current layout is a consolidation
 * favorite, and reading commits the trimmed name to the data and to the matching tree node. The
 * favorite buttons appear only when user template data is present, and they go through OnFavorite
 * to add or remove a favorite node in the form's tree. Virtual members let derived panels supply
 * other data, names and favorite handling.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using KeyMagic.UserControls.MyProjSettList;

namespace KeyMagic.UserControls
{
    public class MyCtrl_Consolidate : MyCtrl_ProjSettList
    {
        #region Controls

        protected Panel           m_Panel_Top;
        protected MyLabel         m_Label_Name;
        protected TextBox         m_TextBox_Name;
        protected Button          m_Btn_FavNew;
        protected Button          m_Btn_FavDel;

        #endregion

        private MyDlgData_Cons p_Data
        {
            get { return FindParam<MyDlgData_Cons>(); }
        }

        protected virtual bool p_HasData
        {
            get { return p_Data != null; }
        }

        protected virtual string p_DataName
        {
            // Uses the data without a null check; the callers in this class test p_HasData first.
            get { return p_Data.p_Name; }
            set { p_Data.p_Name = value; }
        }

        protected override MyGridData p_GridData1
        {
            get { return p_Data == null ? null : p_Data.p_GridData1; }
        }

        protected override MyGridData p_GridData2
        {
            get { return p_Data == null ? null : p_Data.p_GridData2; }
        }

        protected virtual bool p_IsFavorite
        {
            get { return p_Lay.p_ID == LayoutID.Sett_ConsolidateFavorite; }
        }

        public MyCtrl_Consolidate(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            base.OnInitDesignerCode();

            m_Panel_Top     = new Panel();
            m_Label_Name    = new MyLabel();
            m_TextBox_Name  = new TextBox();
            m_Btn_FavNew    = new Button();
            m_Btn_FavDel    = new Button();

            SuspendLayout();

            // Places the favorite buttons after the inherited list buttons, counting 66 pixels per
            // button. With 3 list buttons, x is 204, so add sits at 224 and delete at 330, leaving
            // a 6-pixel gap between them.
            int x = 6 + 66 * p_ListBtns.Length;
            m_Btn_FavNew.Location   = new Point(x + 20, 6);
            m_Btn_FavNew.Size       = new Size(100, 26);
            m_Btn_FavNew.UseVisualStyleBackColor = true;
            m_Btn_FavNew.Click     += new EventHandler(_OnFavNewClick);
            m_Btn_FavDel.Location   = new Point(x + 126, 6);
            m_Btn_FavDel.Size       = new Size(100, 26);
            m_Btn_FavDel.UseVisualStyleBackColor = true;
            m_Btn_FavDel.Click     += new EventHandler(_OnFavDelClick);
            m_Panel_Btn.Controls.AddRange(new Control[] { m_Btn_FavNew, m_Btn_FavDel });

            m_Label_Name.Location       = new Point(6, 8);
            m_Label_Name.Size           = new Size(120, 22);
            m_Label_Name.p_TextPosition = TextPosition.Left_Center;
            m_TextBox_Name.Location     = new Point(130, 8);
            m_TextBox_Name.Width        = 300;

            m_Panel_Top.Dock    = DockStyle.Top;
            m_Panel_Top.Height  = 38;
            m_Panel_Top.Controls.AddRange(new Control[] { m_Label_Name, m_TextBox_Name });
            Controls.Add(m_Panel_Top);

            ResumeLayout(false);
        }

        public override void OnInitCtrls()
        {
            m_Label_Name.Text   = MyCult.GetStr(StrID.Name);
            m_Btn_FavNew.Text   = MyCult.GetStr(StrID.Add);
            m_Btn_FavDel.Text   = MyCult.GetStr(StrID.Delete);
        }

        public override void OnWriteCtrlData()
        {
            if (!p_HasData) return;
            // Outside a favorite, the name box is cleared and disabled and the delete button is
            // disabled.
            m_TextBox_Name.Text     = p_IsFavorite ? p_DataName : string.Empty;
            m_TextBox_Name.Enabled  = p_IsFavorite;
            m_Btn_FavDel.Enabled    = p_IsFavorite;
            // Both favorite buttons are hidden when no user template data is among the parameters.
            m_Btn_FavNew.Visible    = m_Btn_FavDel.Visible = FindParam<MyDlgData_User_Template>() != null;

            // The base grid data is written after this panel's own controls.
            base.OnWriteCtrlData();
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            if (!p_HasData) return true;
            if (p_IsFavorite)
            {
                // Writes back the trimmed name and shows it as the caption of this layout's node
                // in the form's tree, when that tree exists.
                p_DataName = m_TextBox_Name.Text.Trim();
                if (p_Form != null && p_Form.p_TreeCtrl != null)
                {
                    TreeNode Node = p_Form.FindTreeNode(p_Lay);
                    if (Node != null) Node.Text = p_DataName;
                }
            }
            return true;
        }

        protected virtual void OnFavorite(bool New)
        {
            if (New) MyDlgData_User_Template.Tree_NewConsolidateFavorite(p_Form.p_TreeCtrl, p_Lay);
            else     MyDlgData_User_Template.Tree_DelConsolidateFavorite(p_Form.p_TreeCtrl, p_Lay);
        }

        private void _OnFavNewClick(object sender, EventArgs e)
        {
            // Commits the current name through OnReadCtrlData before the new favorite is created;
            // if any precondition is missing, the click does nothing.
            if (!p_HasData || FindParam<MyDlgData_User_Template>() == null || p_Form == null || p_Form.p_TreeCtrl == null || !OnReadCtrlData(ReadReason.Unknown)) return;
            OnFavorite(true);
        }

        private void _OnFavDelClick(object sender, EventArgs e)
        {
            // Unlike adding, deleting requires the current layout to be a favorite.
            if (!p_IsFavorite || FindParam<MyDlgData_User_Template>() == null || p_Form == null || p_Form.p_TreeCtrl == null) return;
            OnFavorite(false);
        }
    }
}
