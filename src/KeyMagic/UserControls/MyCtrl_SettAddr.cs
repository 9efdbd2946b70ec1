/*
 * Edits one address setting: a description, one text box per placeholder from the parameter data,
 * and an optional logo image. OnInitCtrls rebuilds the table rows from that parameter's
 * placeholders, and OnWriteCtrlData fills the controls and locks them when the data is read-only.
 * OnReadCtrlData copies the text and logo back, flags the data as modified when anything differs
 * and renames the matching tree node to the description. The logo is held in m_Logo between reads,
 * so the select and remove buttons change nothing in the data until the next read.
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
    public class MyCtrl_SettAddr : MyUserControl
    {
        #region Controls

        private TableLayoutPanel    m_Table;
        private MyLabel             m_Label_Desc;
        private TextBox             m_TextBox_Desc;
        private MyLabel             m_Label_Logo;
        private PictureBox          m_PictureBox_Logo;
        private Panel               m_Panel_LogoBtn;
        private Button              m_Btn_LogoSelect;
        private Button              m_Btn_LogoRemove;

        #endregion

        /// <summary>
        /// Maps each placeholder to its text box; rebuilt in OnInitCtrls and used by the write and
        /// read methods to pair boxes with p_Texts entries.
        /// </summary>
        private MyDictionary<PlaceHolder, TextBox> m_Dict_TextBox = new MyDictionary<PlaceHolder, TextBox>();
        /// <summary>
        /// Working copy of the logo; null means no logo.
        /// </summary>
        private Image m_Logo;

        /// <summary>
        /// Each method that uses this property checks it for null first and then skips the
        /// placeholder and data work.
        /// </summary>
        private MyCtrlSetAddrData p_Data
        {
            get { return FindParam<MyCtrlSetAddrData>(); }
        }

        public MyCtrl_SettAddr(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            m_Table             = new TableLayoutPanel();
            m_Label_Desc        = new MyLabel();
            m_TextBox_Desc      = new TextBox();
            m_Label_Logo        = new MyLabel();
            m_PictureBox_Logo   = new PictureBox();
            m_Panel_LogoBtn     = new Panel();
            m_Btn_LogoSelect    = new Button();
            m_Btn_LogoRemove    = new Button();

            SuspendLayout();

            m_Table.Dock            = DockStyle.Fill;
            m_Table.AutoScroll      = true;
            m_Table.Padding         = new Padding(10);
            m_Table.ColumnCount     = 2;
            m_Table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 160F));
            m_Table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));

            m_Label_Desc.Dock = m_Label_Logo.Dock = DockStyle.Fill;
            m_Label_Desc.p_TextPosition = m_Label_Logo.p_TextPosition = TextPosition.Left_Center;
            m_TextBox_Desc.Dock = DockStyle.Fill;

            m_PictureBox_Logo.Size          = new Size(200, 80);
            m_PictureBox_Logo.SizeMode      = PictureBoxSizeMode.Zoom;
            m_PictureBox_Logo.BorderStyle   = BorderStyle.FixedSingle;

            m_Btn_LogoSelect.Location   = new Point(0, 0);
            m_Btn_LogoSelect.Size       = new Size(100, 26);
            m_Btn_LogoSelect.UseVisualStyleBackColor = true;
            m_Btn_LogoSelect.Click     += new EventHandler(_OnLogoSelectClick);
            m_Btn_LogoRemove.Location   = new Point(110, 0);
            m_Btn_LogoRemove.Size       = new Size(100, 26);
            m_Btn_LogoRemove.UseVisualStyleBackColor = true;
            m_Btn_LogoRemove.Click     += new EventHandler(_OnLogoRemoveClick);
            m_Panel_LogoBtn.Height      = 30;
            m_Panel_LogoBtn.Dock        = DockStyle.Fill;
            m_Panel_LogoBtn.Controls.Add(m_Btn_LogoSelect);
            m_Panel_LogoBtn.Controls.Add(m_Btn_LogoRemove);

            BackColor   = Color.White;
            Dock        = DockStyle.Fill;
            Controls.Add(m_Table);
            Name        = "MyCtrl_SettAddr";

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnInitCtrls()
        {
            m_Label_Desc.Text       = MyCult.GetStr(StrID.Desc);
            m_Label_Logo.Text       = MyCult.GetStr(StrID.Logo);
            m_Btn_LogoSelect.Text   = MyCult.GetStr(StrID.Select);
            m_Btn_LogoRemove.Text   = MyCult.GetStr(StrID.Remove);

            // Clearing the controls, row styles and map first lets OnInitCtrls run again without
            // leaving duplicate rows.
            m_Table.SuspendLayout();
            m_Table.Controls.Clear();
            m_Table.RowStyles.Clear();
            m_Dict_TextBox.Clear();

            // Row order is: description first, then one row per placeholder, then the logo image
            // and the logo buttons. With two placeholders, the logo lands in row 3 and the buttons
            // in row 4.
            _AddRow(m_Label_Desc, m_TextBox_Desc, 28F);

            MyCtrlSetAddrData Data = p_Data;
            if (Data != null)
            {
                foreach (PlaceHolder Ph in Data.p_PlaceHolders)
                {
                    // Labels and text boxes for placeholders are created here, unlike the fixed
                    // controls built in OnInitDesignerCode.
                    MyLabel Label = new MyLabel { Dock = DockStyle.Fill, p_TextPosition = TextPosition.Left_Center, Text = MyPlaceHolderInfo.GetText(Ph, null, false) };
                    TextBox Box = new TextBox { Dock = DockStyle.Fill };
                    m_Dict_TextBox.Add(Ph, Box);
                    _AddRow(Label, Box, 28F);
                }
            }

            _AddRow(m_Label_Logo, m_PictureBox_Logo, 86F);
            // An empty label fills column 0, so the buttons sit in column 1 under the picture.
            _AddRow(new Label(), m_Panel_LogoBtn, 34F);
            m_Table.ResumeLayout();
        }

        private void _AddRow(Control Left, Control Right, float Height)
        {
            // The new row index is the current style count, so each call appends one row: with no
            // styles yet, the first row is 0 and RowCount becomes 1.
            int Row = m_Table.RowStyles.Count;
            m_Table.RowStyles.Add(new RowStyle(SizeType.Absolute, Height));
            m_Table.RowCount = Row + 1;
            m_Table.Controls.Add(Left, 0, Row);
            m_Table.Controls.Add(Right, 1, Row);
        }

        public override void OnWriteCtrlData()
        {
            MyCtrlSetAddrData Data = p_Data;
            if (Data == null) return;

            m_TextBox_Desc.Text = Data.p_Desc;
            foreach (var Pair in m_Dict_TextBox)
            {
                string Text;
                // Placeholders missing from p_Texts show as empty boxes.
                Pair.Value.Text = Data.p_Texts.TryGetValue(Pair.Key, out Text) ? Text : string.Empty;
                Pair.Value.ReadOnly = Data.p_ReadOnly;
            }
            m_TextBox_Desc.ReadOnly = Data.p_ReadOnly;
            // Keeps the data's own image reference, so an unchanged logo compares equal in
            // OnReadCtrlData.
            m_Logo = Data.p_Logo;
            m_PictureBox_Logo.Image = m_Logo;
            m_Btn_LogoSelect.Enabled = m_Btn_LogoRemove.Enabled = !Data.p_ReadOnly;
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            MyCtrlSetAddrData Data = p_Data;
            // Read-only data is never written back, but reading still reports success.
            if (Data == null || Data.p_ReadOnly) return true;

            // The logo is compared by reference: any newly selected file produces a new Bitmap and
            // counts as a change, even if the picture is the same.
            bool Modified = Data.p_Desc != m_TextBox_Desc.Text || Data.p_Logo != m_Logo;
            foreach (var Pair in m_Dict_TextBox)
            {
                string Text;
                // A missing key counts as a change even when the box is empty, so a new entry with
                // an empty box still sets Modified.
                if (!Data.p_Texts.TryGetValue(Pair.Key, out Text) || Text != Pair.Value.Text)
                {
                    Data.p_Texts[Pair.Key] = Pair.Value.Text;
                    Modified = true;
                }
            }
            Data.p_Desc = m_TextBox_Desc.Text;
            Data.p_Logo = m_Logo;
            // This line only sets p_Modified and never clears it, so an earlier change keeps it
            // true.
            if (Modified) Data.p_Modified = true;

            // Keeps the tree label in step with the description as soon as it is read.
            if (p_Form != null && p_Form.p_TreeCtrl != null)
            {
                TreeNode Node = p_Form.FindTreeNode(p_Lay);
                if (Node != null) Node.Text = Data.p_Desc;
            }
            return true;
        }

        private void _OnLogoSelectClick(object sender, EventArgs e)
        {
            using (OpenFileDialog Dlg = new OpenFileDialog())
            {
                Dlg.Filter = "Images|*.bmp;*.png;*.jpg;*.jpeg;*.gif";
                if (Dlg.ShowDialog(FindForm()) != DialogResult.OK) return;
                try
                {
                    // Copying into a new Bitmap lets the using block dispose the loaded image, so
                    // the stored logo does not keep the file open.
                    using (Image Img = Image.FromFile(Dlg.FileName))
                        m_Logo = new Bitmap(Img);
                }
                catch (Exception ex)
                {
                    MyDlg_MsgBox.ShowDlg_Warning(FindForm(), ex.Message);
                    return;
                }
            }
            m_PictureBox_Logo.Image = m_Logo;
        }

        private void _OnLogoRemoveClick(object sender, EventArgs e)
        {
            // Clears only the working copy; the data's logo changes at the next read.
            m_Logo = null;
            m_PictureBox_Logo.Image = null;
        }
    }
}
