/*
 * Edits a print document's general settings: name, description, use flag, language, printer,
 * copies, orientation and four margins. OnWriteCtrlData copies the document into the controls,
 * clamping numbers to the controls' ranges. OnReadCtrlData validates the name, then pushes every
 * value back through the document's setters. A change to language, orientation or a margin also
 * saves the document object, reinitializes the document and re-renders the preview. The other
 * fields take effect only when the settings are read.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Print;
using KeyMagic.Sources;

namespace KeyMagic.UserControls
{
    public class MyCtrl_PrintSett_Parent : MyUserControl
    {
        #region Controls

        private Label           m_Label_Name;
        private TextBox         m_Text_Name;
        private Label           m_Label_Desc;
        private TextBox         m_Text_Desc;
        private CheckBox        m_Check_Used;
        private Label           m_Label_Cult;
        private ComboBox        m_Combo_Cult;
        private Label           m_Label_Printer;
        private ComboBox        m_Combo_Printer;
        private Label           m_Label_Copies;
        private NumericUpDown   m_Num_Copies;
        private CheckBox        m_Check_Landscape;
        private GroupBox        m_Group_Margins;
        private Label[]         m_Label_Margin;
        private NumericUpDown[] m_Num_Margin;

        #endregion

        /// <summary>
        /// Set while OnWriteCtrlData fills the controls, so the layout-change events it raises do
        /// not read values back or rebuild the document.
        /// </summary>
        private bool            m_Writing;
        /// <summary>
        /// Runs parallel to the language combo: combo index i shows the display name of
        /// m_List_Cult[i], which is how a selected index is turned back into a culture ID.
        /// </summary>
        private MyList<MyCult>  m_List_Cult;

        private MyPrintDoc p_PrintDoc
        {
            get { return FindParam<MyPrintDoc>(); }
        }

        public MyCtrl_PrintSett_Parent(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            m_Label_Name        = new Label();
            m_Text_Name         = new TextBox();
            m_Label_Desc        = new Label();
            m_Text_Desc         = new TextBox();
            m_Check_Used        = new CheckBox();
            m_Label_Cult        = new Label();
            m_Combo_Cult        = new ComboBox();
            m_Label_Printer     = new Label();
            m_Combo_Printer     = new ComboBox();
            m_Label_Copies      = new Label();
            m_Num_Copies        = new NumericUpDown();
            m_Check_Landscape   = new CheckBox();
            m_Group_Margins     = new GroupBox();
            m_Label_Margin      = new Label[4];
            m_Num_Margin        = new NumericUpDown[4];

            SuspendLayout();

            Label[] Labels = new Label[] { m_Label_Name, m_Label_Desc, m_Label_Cult, m_Label_Printer, m_Label_Copies };
            for (int i = 0; i < Labels.Length; i++)
            {
                // Labels step 32 pixels from y = 14 (14, 46, 78, 110, 142), each 4 pixels below
                // its row's edit field at 10, 42, 74, 106 and 138.
                Labels[i].Location  = new Point(12, 14 + i * 32);
                Labels[i].Size      = new Size(100, 20);
            }
            m_Text_Name.Location    = new Point(116, 10);
            m_Text_Name.Size        = new Size(230, 22);
            m_Text_Name.MaxLength   = MyCont_Docu.MAX_NAME_LEN;
            m_Text_Desc.Location    = new Point(116, 42);
            m_Text_Desc.Size        = new Size(230, 22);
            m_Text_Desc.MaxLength   = MyCont_Docu.MAX_DESC_LEN;
            m_Combo_Cult.Location   = new Point(116, 74);
            m_Combo_Cult.Size       = new Size(230, 22);
            m_Combo_Cult.DropDownStyle = ComboBoxStyle.DropDownList;
            m_Combo_Cult.SelectedIndexChanged += new EventHandler(_OnLayoutChanged);
            m_Combo_Printer.Location = new Point(116, 106);
            m_Combo_Printer.Size    = new Size(230, 22);
            m_Combo_Printer.DropDownStyle = ComboBoxStyle.DropDownList;
            m_Num_Copies.Location   = new Point(116, 138);
            m_Num_Copies.Size       = new Size(70, 22);
            m_Num_Copies.Minimum    = MyCont_Docu.MIN_COPIES;
            m_Num_Copies.Maximum    = MyCont_Docu.MAX_COPIES;
            m_Check_Used.Location   = new Point(12, 172);
            m_Check_Used.Size       = new Size(160, 22);
            m_Check_Landscape.Location = new Point(180, 172);
            m_Check_Landscape.Size  = new Size(166, 22);
            m_Check_Landscape.CheckedChanged += new EventHandler(_OnLayoutChanged);

            m_Group_Margins.Location = new Point(12, 202);
            m_Group_Margins.Size    = new Size(334, 84);
            for (int i = 0; i < 4; i++)
            {
                m_Label_Margin[i]           = new Label();
                // Two-by-two grid: i % 2 picks the column and i / 2 the row. So 0 (Left) and 1
                // (Right) share the first row, and 2 (Top) and 3 (Bottom) share the second,
                // matching the label texts set in OnInitCtrls.
                m_Label_Margin[i].Location  = new Point(12 + (i % 2) * 160, 24 + (i / 2) * 28);
                m_Label_Margin[i].Size      = new Size(70, 20);
                m_Num_Margin[i]             = new NumericUpDown();
                m_Num_Margin[i].Location    = new Point(84 + (i % 2) * 160, 20 + (i / 2) * 28);
                m_Num_Margin[i].Size        = new Size(60, 22);
                m_Num_Margin[i].Minimum     = MyCont_Docu.MIN_MARGIN;
                m_Num_Margin[i].Maximum     = MyCont_Docu.MAX_MARGIN;
                m_Num_Margin[i].ValueChanged += new EventHandler(_OnLayoutChanged);
                m_Group_Margins.Controls.Add(m_Label_Margin[i]);
                m_Group_Margins.Controls.Add(m_Num_Margin[i]);
            }

            BackColor   = Color.White;
            Dock        = DockStyle.Fill;
            Controls.AddRange(Labels);
            Controls.AddRange(new Control[] { m_Text_Name, m_Text_Desc, m_Combo_Cult, m_Combo_Printer, m_Num_Copies, m_Check_Used, m_Check_Landscape, m_Group_Margins });
            Name        = "MyCtrl_PrintSett_Parent";

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnInitCtrls()
        {
            m_Label_Name.Text       = MyCult.GetStr(StrID.Name);
            m_Label_Desc.Text       = MyCult.GetStr(StrID.Desc);
            m_Label_Cult.Text       = MyCult.GetStr(StrID.Language);
            m_Label_Printer.Text    = MyCult.GetStr(StrID.Printer);
            m_Label_Copies.Text     = MyCult.GetStr(StrID.Copies);
            m_Check_Used.Text       = MyCult.GetStr(StrID.Use);
            m_Check_Landscape.Text  = MyCult.GetStr(StrID.Landscape);
            m_Group_Margins.Text    = MyCult.GetStr(StrID.Margin_p);
            m_Label_Margin[0].Text  = MyCult.GetStr(StrID.Left);
            m_Label_Margin[1].Text  = MyCult.GetStr(StrID.Right);
            m_Label_Margin[2].Text  = MyCult.GetStr(StrID.Top);
            m_Label_Margin[3].Text  = MyCult.GetStr(StrID.Bottom);

            // The language list is rebuilt on each OnInitCtrls call, so the combo and the list
            // stay in step.
            m_List_Cult = new MyList<MyCult>(MyCultureInfos.List_ProgCult_And_UseProgCult);
            m_Combo_Cult.Items.Clear();
            foreach (MyCult Cult in m_List_Cult)
                m_Combo_Cult.Items.Add(Cult.p_DisplayName);

            m_Combo_Printer.Items.Clear();
            // Index 0 is the default-printer entry, and installed printer names start at index 1;
            // OnWriteCtrlData and OnReadCtrlData both rely on this.
            m_Combo_Printer.Items.Add(MyCult.GetStr(StrID.DefaultPrinter));
            foreach (string Printer in PrinterSettings.InstalledPrinters)
                m_Combo_Printer.Items.Add(Printer);
        }

        public override void OnWriteCtrlData()
        {
            MyPrintDoc Doc = p_PrintDoc;
            if (Doc == null)
                return;
            Doc.Ensure_Initialization();
            MyCont_Docu Docu = Doc.p_Docu;
            m_Writing = true;
            try
            {
                m_Text_Name.Text            = Docu.p_Name;
                m_Text_Desc.Text            = Docu.p_Desc;
                m_Check_Used.Checked        = Docu.p_Used;
                m_Check_Landscape.Checked   = Docu.p_Landscape;
                // Clamped because NumericUpDown rejects values outside its Minimum and Maximum.
                m_Num_Copies.Value          = Math.Min(Math.Max(Docu.p_Copies, MyCont_Docu.MIN_COPIES), MyCont_Docu.MAX_COPIES);
                // FindIndex gives -1 when the document's culture is not in the list, and Math.Max
                // turns that into 0, selecting the first language.
                m_Combo_Cult.SelectedIndex  = Math.Max(m_List_Cult.FindIndex(c => c.p_ID == Docu.p_CultID), 0);
                // Starts on the default entry and compares installed printers case-insensitively;
                // if none matches, index 0 stays, and if several match, the last one wins.
                m_Combo_Printer.SelectedIndex = 0;
                for (int i = 1; i < m_Combo_Printer.Items.Count; i++)
                    if (string.Compare((string)m_Combo_Printer.Items[i], Docu.p_Printer, StringComparison.OrdinalIgnoreCase) == 0)
                        m_Combo_Printer.SelectedIndex = i;
                Margins m = Docu.p_Margins;
                // Margins are read in Left, Right, Top, Bottom order to line up with the four
                // boxes, and each is clamped to the margin range.
                int[] Values = new int[] { m.Left, m.Right, m.Top, m.Bottom };
                for (int i = 0; i < 4; i++)
                    m_Num_Margin[i].Value = Math.Min(Math.Max(Values[i], MyCont_Docu.MIN_MARGIN), MyCont_Docu.MAX_MARGIN);
            }
            finally
            {
                m_Writing = false;
            }
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            MyPrintDoc Doc = p_PrintDoc;
            if (Doc == null)
                return true;
            // An invalid name marks the text box with the error color and returns false before
            // anything is written, so the document keeps all its previous values.
            if (!MyCont_Docu.IsNameValid(m_Text_Name.Text))
            {
                m_Text_Name.BackColor = MyAppearance.GetColor(ColorID.Print_Error_Back);
                return false;
            }
            // Restores the normal background once the name passes, clearing any earlier error
            // mark.
            m_Text_Name.BackColor = SystemColors.Window;
            MyCont_Docu Docu = Doc.p_Docu;
            Docu.p_Name = m_Text_Name.Text;
            Docu.p_Desc = m_Text_Desc.Text;
            Docu.p_Used = m_Check_Used.Checked;
            if (m_Combo_Cult.SelectedIndex >= 0)
                Docu.p_CultID = m_List_Cult[m_Combo_Cult.SelectedIndex].p_ID;
            // The default entry at index 0, or no selection at all, is stored as an empty printer
            // name.
            Doc.SetPrinterName(m_Combo_Printer.SelectedIndex > 0 ? (string)m_Combo_Printer.SelectedItem : string.Empty);
            Doc.SetCopies((int)m_Num_Copies.Value);
            Doc.SetOrientation(m_Check_Landscape.Checked);
            // The Margins constructor takes left, right, top and bottom, the same order as the
            // boxes.
            Doc.SetMargins(new Margins((int)m_Num_Margin[0].Value, (int)m_Num_Margin[1].Value, (int)m_Num_Margin[2].Value, (int)m_Num_Margin[3].Value));
            return true;
        }

        private void _OnLayoutChanged(object sender, EventArgs e)
        {
            // Skips while the controls are being filled and when the name is invalid, so no
            // rebuild or preview runs on rejected input.
            if (m_Writing || !OnReadCtrlData(ReadReason.Unknown))
                return;
            MyPrintDoc Doc = p_PrintDoc;
            if (Doc != null)
            {
                // Saves the document object, clears m_Initialized and calls Ensure_Initialization
                // again, so the document is set up anew with the new language, orientation or
                // margins before the preview renders.
                Doc.Save_PrintDocObj();
                Doc.m_Initialized = false;
                Doc.Ensure_Initialization();
            }
            MyCtrl_Print_Preview Preview = p_LayHandler.GetUserCtrl_First<MyCtrl_Print_Preview>();
            if (Preview != null)
                Preview.RenderPreview(true);
        }
    }
}
