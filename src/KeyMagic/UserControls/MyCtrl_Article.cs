/*
 * Panel for choosing an article from a combo box. It shows a hint or editable free text, and a
 * two-column list of variant descriptions with their selected options, all backed by the dialog's
 * article data. OnInitCtrls fills the title, the column headers and the combo items.
 * OnWriteCtrlData pushes the current article into the controls, and OnReadCtrlData pulls a changed
 * selection or free text back. A combo change runs a read and then a write, so the hint and list
 * follow the new article. The p_ReadCtrlDataLocked flag stays raised while controls are filled
 * from code, so programmatic selection changes do not loop back into a read.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.Article;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Dialogs;

namespace KeyMagic.UserControls
{
    public class MyCtrl_Article : MyUserControl
    {
        private MyLabel     m_Label_Title;
        private ComboBox    m_ComboBox_Art;
        private MyTextBox   m_TextBox_Hint;
        private ListView    m_List_VarOpt;

        /// <summary>
        /// True while controls are being set from code. While it is true, _OnArtChanged does
        /// nothing and OnReadCtrlData returns true without reading.
        /// </summary>
        private bool p_ReadCtrlDataLocked { get; set; }

        private MyDlgData_Article p_DlgData
        {
            get { return p_FormDataAs<MyDlgData_Article>(); }
        }

        public MyCtrl_Article(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            m_Label_Title   = new MyLabel();
            m_ComboBox_Art  = new ComboBox();
            m_TextBox_Hint  = new MyTextBox();
            m_List_VarOpt   = new ListView();

            SuspendLayout();

            m_Label_Title.Anchor        = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            m_Label_Title.Location      = new Point(10, 10);
            m_Label_Title.Size          = new Size(540, 23);
            m_Label_Title.p_Appearance  = LabelAppearance.Title;
            m_Label_Title.p_TextPosition = TextPosition.Left_Center;
            m_Label_Title.TabStop       = false;
            m_Label_Title.Name          = "m_Label_Title";

            m_ComboBox_Art.Anchor       = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            m_ComboBox_Art.Location     = new Point(10, 42);
            m_ComboBox_Art.Size         = new Size(540, 24);
            m_ComboBox_Art.DropDownStyle = ComboBoxStyle.DropDownList;
            m_ComboBox_Art.FormattingEnabled = true;
            // Items show the first text of their MyComboBoxItem; items of any other type keep
            // their default display.
            m_ComboBox_Art.Format      += (s, e) => { MyComboBoxItem Item = e.ListItem as MyComboBoxItem; if (Item != null) e.Value = Item.GetText(0); };
            m_ComboBox_Art.SelectedIndexChanged += _OnArtChanged;
            m_ComboBox_Art.Name         = "m_ComboBox_Art";

            m_TextBox_Hint.Anchor       = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            m_TextBox_Hint.Location     = new Point(10, 74);
            m_TextBox_Hint.Size         = new Size(540, 24);
            m_TextBox_Hint.p_TextBox.ReadOnly = true;
            m_TextBox_Hint.Name         = "m_TextBox_Hint";

            m_List_VarOpt.Anchor        = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_List_VarOpt.Location      = new Point(10, 106);
            m_List_VarOpt.Size          = new Size(540, 230);
            m_List_VarOpt.View          = View.Details;
            m_List_VarOpt.FullRowSelect = true;
            m_List_VarOpt.Columns.Add(string.Empty, 250);
            m_List_VarOpt.Columns.Add(string.Empty, 270);
            m_List_VarOpt.Name          = "m_List_VarOpt";

            BackColor   = Color.White;
            Controls.Add(m_Label_Title);
            Controls.Add(m_ComboBox_Art);
            Controls.Add(m_TextBox_Hint);
            Controls.Add(m_List_VarOpt);
            Name        = "MyCtrl_Article";
            Size        = new Size(560, 346);

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnInitCtrls()
        {
            p_ReadCtrlDataLocked = true;

            // The title combines the article label, the row count and the table's plural text. For
            // three rows it reads as the label, a colon, 3 and the plural.
            m_Label_Title.Text = MyCult.GetStr_Format("{0}: {1} {2}", StrID.Article, p_DlgData.m_Rows.Count, p_DlgData.m_Tbl.GetText_Plural());
            m_List_VarOpt.Columns[0].Text = MyCult.GetStr(StrID.Desc);
            m_List_VarOpt.Columns[1].Text = MyCult.GetStr(StrID.Selection);

            m_ComboBox_Art.Items.Clear();
            foreach (MyComboBoxItem Item in p_DlgData.m_ArtComboBoxData.m_List) m_ComboBox_Art.Items.Add(Item);
            // The article can only be changed when the dialog's lock-system check passed.
            m_ComboBox_Art.Enabled = p_DlgData.m_LockSysOK;

            p_ReadCtrlDataLocked = false;
        }

        private void _OnArtChanged(object sender, EventArgs e)
        {
            // Stops the read-write cascade when the change comes from OnInitCtrls or
            // OnWriteCtrlData setting the selection.
            if (p_ReadCtrlDataLocked) return;
            OnReadCtrlData(ReadReason.Unknown);
            OnWriteCtrlData();
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            if (p_ReadCtrlDataLocked) return true;
            MyComboBoxItem Item = m_ComboBox_Art.SelectedItem as MyComboBoxItem;
            MyArt Art = (Item == null) ? null : Item.p_Value as MyArt;
            // Free text is taken from the hint box before any article change, while m_ArtItem
            // still holds the free-text article.
            if (p_DlgData.m_ArtItem.ArtType == ArtType.FreeText) p_DlgData.m_ArtItem.Text = m_TextBox_Hint.p_TextBox.Text;
            // OnArt_Chg runs only when a different article is picked; picking the current one
            // again changes nothing.
            if (Art != null && Art != p_DlgData.m_ArtItem.Art) p_DlgData.OnArt_Chg(Art);
            // Returns the lock-system flag, so the read fails whenever that check failed, whatever
            // the selection.
            return p_DlgData.m_LockSysOK;
        }

        public override void OnWriteCtrlData()
        {
            p_ReadCtrlDataLocked = true;

            // Cleared first so that nothing stays selected when no item holds the current article.
            m_ComboBox_Art.SelectedIndex = -1;
            for (int i = 0; i < m_ComboBox_Art.Items.Count; i++)
            {
                MyComboBoxItem Item = (MyComboBoxItem)m_ComboBox_Art.Items[i];
                if (Item.p_Value == p_DlgData.m_ArtItem.Art) { m_ComboBox_Art.SelectedIndex = i; break; }
            }

            MyArtDispInfo Info = MyArtDataOld.GetDispInfo(p_DlgData.m_ArtItem, p_DlgData.m_FeatureInfo);
            // How the hint box is chosen. If the lock-system check failed, it shows the
            // multi-article error in the error style and stays read-only. If the check passed and
            // the article is free text, it shows the stored text and becomes editable. Otherwise
            // it shows the article hint. When the data differ and there is no hint, it shows the
            // "different" message instead. When both are empty, it falls back to the article
            // description.
            string Hint = p_DlgData.m_LockSysOK ? Info.ArtHint : MyCult.GetStr(StrID.MultiArticleErr);
            if (p_DlgData.m_Different && string.IsNullOrEmpty(Hint)) Hint = MyCult.GetStr(StrID.ArticleDifferent);
            bool FreeText = p_DlgData.m_LockSysOK && p_DlgData.m_ArtItem.ArtType == ArtType.FreeText;
            m_TextBox_Hint.p_TextBox.Text = FreeText ? p_DlgData.m_ArtItem.Text : string.IsNullOrEmpty(Hint) ? Info.ArtDesc : Hint;
            m_TextBox_Hint.p_TextBox.ReadOnly = !FreeText;
            m_TextBox_Hint.p_DisplayStyle = p_DlgData.m_LockSysOK ? TextBoxDisplayStyle.Normal : TextBoxDisplayStyle.Error;

            m_List_VarOpt.BeginUpdate();
            m_List_VarOpt.Items.Clear();
            foreach (MyArtDispItem Item in Info.listDispItem)
                m_List_VarOpt.Items.Add(new ListViewItem(new string[] { Item.VarDesc, string.IsNullOrEmpty(Item.OptDesc) ? Item.DispFreeText : Item.OptDesc }));
            m_List_VarOpt.EndUpdate();

            p_ReadCtrlDataLocked = false;
        }
    }
}
