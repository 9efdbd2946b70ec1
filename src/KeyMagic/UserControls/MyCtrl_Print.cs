/*
 * Edits the print settings of the MyPrintDoc found among the control's parameters: printer,
 * copies, orientation, page range and four margins. OnWriteCtrlData copies the document's values
 * into the controls while the m_Writing flag is set. OnReadCtrlData validates the page list and
 * then writes the values back. Orientation and margin edits read the settings at once and make the
 * first print preview control re-render, so the preview follows the edits. When no MyPrintDoc is
 * found, writing does nothing and reading reports success.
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
    public class MyCtrl_Print : MyUserControl
    {
        #region Controls

        private Label           m_Label_Printer;
        private ComboBox        m_Combo_Printer;
        private Label           m_Label_Copies;
        private NumericUpDown   m_Num_Copies;
        private GroupBox        m_Group_Orientation;
        private RadioButton     m_Radio_Portrait;
        private RadioButton     m_Radio_Landscape;
        private GroupBox        m_Group_Range;
        private RadioButton     m_Radio_All;
        private RadioButton     m_Radio_Pages;
        private TextBox         m_Text_Pages;
        private GroupBox        m_Group_Margins;
        private Label[]         m_Label_Margin;
        private NumericUpDown[] m_Num_Margin;

        #endregion

        /// <summary>
        /// True while OnWriteCtrlData fills the controls. It stops the change handlers raised by
        /// that filling from reading half-set values back into the document or re-rendering the
        /// preview.
        /// </summary>
        private bool m_Writing;

        /// <summary>
        /// Looked up on each access. A null result makes both reading and writing skip all work.
        /// </summary>
        private MyPrintDoc p_PrintDoc
        {
            get { return FindParam<MyPrintDoc>(); }
        }

        public MyCtrl_Print(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            m_Label_Printer     = new Label();
            m_Combo_Printer     = new ComboBox();
            m_Label_Copies      = new Label();
            m_Num_Copies        = new NumericUpDown();
            m_Group_Orientation = new GroupBox();
            m_Radio_Portrait    = new RadioButton();
            m_Radio_Landscape   = new RadioButton();
            m_Group_Range       = new GroupBox();
            m_Radio_All         = new RadioButton();
            m_Radio_Pages       = new RadioButton();
            m_Text_Pages        = new TextBox();
            m_Group_Margins     = new GroupBox();
            // The margin arrays are indexed left, right, top, bottom, the same order used in
            // OnInitCtrls, OnWriteCtrlData and OnReadCtrlData.
            m_Label_Margin      = new Label[4];
            m_Num_Margin        = new NumericUpDown[4];

            SuspendLayout();

            m_Label_Printer.Location    = new Point(12, 14);
            m_Label_Printer.Size        = new Size(90, 20);
            m_Combo_Printer.Location    = new Point(106, 10);
            m_Combo_Printer.Size        = new Size(220, 22);
            // DropDownList limits the choice to listed entries. Index 0 is the default-printer
            // entry added in OnInitCtrls.
            m_Combo_Printer.DropDownStyle = ComboBoxStyle.DropDownList;
            m_Combo_Printer.Name        = "m_Combo_Printer";

            m_Label_Copies.Location     = new Point(12, 46);
            m_Label_Copies.Size         = new Size(90, 20);
            m_Num_Copies.Location       = new Point(106, 42);
            m_Num_Copies.Size           = new Size(70, 22);
            m_Num_Copies.Minimum        = MyCont_Docu.MIN_COPIES;
            m_Num_Copies.Maximum        = MyCont_Docu.MAX_COPIES;
            m_Num_Copies.Name           = "m_Num_Copies";

            m_Radio_Portrait.Location   = new Point(12, 20);
            m_Radio_Portrait.Size       = new Size(140, 22);
            // Only the portrait button is wired. The two buttons share a group box, so checking
            // either one changes Portrait's Checked state and raises this handler.
            m_Radio_Portrait.CheckedChanged += new EventHandler(_OnLayoutChanged);
            m_Radio_Landscape.Location  = new Point(160, 20);
            m_Radio_Landscape.Size      = new Size(140, 22);
            m_Group_Orientation.Location = new Point(12, 76);
            m_Group_Orientation.Size    = new Size(314, 52);
            m_Group_Orientation.Controls.AddRange(new Control[] { m_Radio_Portrait, m_Radio_Landscape });

            m_Radio_All.Location        = new Point(12, 20);
            m_Radio_All.Size            = new Size(140, 22);
            m_Radio_Pages.Location      = new Point(12, 46);
            m_Radio_Pages.Size          = new Size(110, 22);
            m_Text_Pages.Location       = new Point(126, 46);
            m_Text_Pages.Size           = new Size(174, 22);
            m_Text_Pages.Name           = "m_Text_Pages";
            // Typing a page list also selects the Pages option; see _OnPagesTextChanged.
            m_Text_Pages.TextChanged   += new EventHandler(_OnPagesTextChanged);
            m_Group_Range.Location      = new Point(12, 136);
            m_Group_Range.Size          = new Size(314, 78);
            m_Group_Range.Controls.AddRange(new Control[] { m_Radio_All, m_Radio_Pages, m_Text_Pages });

            m_Group_Margins.Location    = new Point(12, 222);
            m_Group_Margins.Size        = new Size(314, 84);
            // Lays the margins out as a 2x2 grid, where i % 2 picks the column and i / 2 picks the
            // row. For example, i = 3 (bottom) puts its label at (162, 52) and its spin box at
            // (234, 48).
            for (int i = 0; i < 4; i++)
            {
                m_Label_Margin[i]           = new Label();
                m_Label_Margin[i].Location  = new Point(12 + (i % 2) * 150, 24 + (i / 2) * 28);
                m_Label_Margin[i].Size      = new Size(70, 20);
                m_Num_Margin[i]             = new NumericUpDown();
                m_Num_Margin[i].Location    = new Point(84 + (i % 2) * 150, 20 + (i / 2) * 28);
                m_Num_Margin[i].Size        = new Size(60, 22);
                m_Num_Margin[i].Minimum     = MyCont_Docu.MIN_MARGIN;
                m_Num_Margin[i].Maximum     = MyCont_Docu.MAX_MARGIN;
                // Each margin change reads all the settings and refreshes the preview through
                // _OnLayoutChanged.
                m_Num_Margin[i].ValueChanged += new EventHandler(_OnLayoutChanged);
                m_Group_Margins.Controls.Add(m_Label_Margin[i]);
                m_Group_Margins.Controls.Add(m_Num_Margin[i]);
            }

            BackColor   = Color.White;
            Dock        = DockStyle.Fill;
            Controls.AddRange(new Control[] { m_Label_Printer, m_Combo_Printer, m_Label_Copies, m_Num_Copies, m_Group_Orientation, m_Group_Range, m_Group_Margins });
            Name        = "MyCtrl_Print";

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnInitCtrls()
        {
            m_Label_Printer.Text        = MyCult.GetStr(StrID.Printer);
            m_Label_Copies.Text         = MyCult.GetStr(StrID.Copies);
            m_Group_Orientation.Text    = MyCult.GetStr(StrID.Orientation);
            m_Radio_Portrait.Text       = MyCult.GetStr(StrID.Portrait);
            m_Radio_Landscape.Text      = MyCult.GetStr(StrID.Landscape);
            m_Group_Range.Text          = MyCult.GetStr(StrID.PrintRange);
            m_Radio_All.Text            = MyCult.GetStr(StrID.RangeAll);
            m_Radio_Pages.Text          = MyCult.GetStr(StrID.Page_p);
            m_Group_Margins.Text        = MyCult.GetStr(StrID.Margin_p);
            m_Label_Margin[0].Text      = MyCult.GetStr(StrID.Left);
            m_Label_Margin[1].Text      = MyCult.GetStr(StrID.Right);
            m_Label_Margin[2].Text      = MyCult.GetStr(StrID.Top);
            m_Label_Margin[3].Text      = MyCult.GetStr(StrID.Bottom);

            // Entry 0 always stands for the default printer, and installed printers follow from
            // index 1. OnWriteCtrlData and OnReadCtrlData both rely on this layout.
            m_Combo_Printer.Items.Clear();
            m_Combo_Printer.Items.Add(MyCult.GetStr(StrID.DefaultPrinter));
            foreach (string Printer in PrinterSettings.InstalledPrinters)
                m_Combo_Printer.Items.Add(Printer);
        }

        public override void OnWriteCtrlData()
        {
            MyPrintDoc Doc = p_PrintDoc;
            if (Doc == null)
                return;
            // Called before any document value is read, so the controls are filled from an
            // initialised document.
            Doc.Ensure_Initialization();
            // Set before the first assignment, because setting SelectedIndex, Value and Checked
            // raises the change handlers.
            m_Writing = true;
            try
            {
                // Starts on the default-printer entry, then scans installed printers
                // case-insensitively from index 1. If several names match, the last match wins. An
                // empty or unlisted name leaves index 0 selected.
                m_Combo_Printer.SelectedIndex = 0;
                for (int i = 1; i < m_Combo_Printer.Items.Count; i++)
                    if (string.Compare((string)m_Combo_Printer.Items[i], Doc.p_Docu.p_Printer, StringComparison.OrdinalIgnoreCase) == 0)
                        m_Combo_Printer.SelectedIndex = i;
                // Clamped because NumericUpDown.Value throws when set outside Minimum..Maximum.
                // For example, a stored value below MIN_COPIES is shown as MIN_COPIES.
                m_Num_Copies.Value          = Math.Min(Math.Max(Doc.p_Docu.p_Copies, MyCont_Docu.MIN_COPIES), MyCont_Docu.MAX_COPIES);
                m_Radio_Landscape.Checked   = Doc.p_Docu.p_Landscape;
                m_Radio_Portrait.Checked    = !Doc.p_Docu.p_Landscape;
                m_Radio_Pages.Checked       = Doc.p_Range == PrintRange.SomePages;
                m_Radio_All.Checked         = Doc.p_Range != PrintRange.SomePages;
                // Pages are shown joined with ';'. The text stays empty unless the range is
                // SomePages and the page set is non-null.
                m_Text_Pages.Text           = Doc.p_Range == PrintRange.SomePages && Doc.p_PagesToPrint != null ? string.Join(";", Doc.p_PagesToPrint) : string.Empty;
                Margins m = Doc.p_Docu.p_Margins;
                // Uses the same order as m_Num_Margin. Each value is clamped into the margin range
                // for the same reason as the copies value.
                int[] Values = new int[] { m.Left, m.Right, m.Top, m.Bottom };
                for (int i = 0; i < 4; i++)
                    m_Num_Margin[i].Value = Math.Min(Math.Max(Values[i], MyCont_Docu.MIN_MARGIN), MyCont_Docu.MAX_MARGIN);
            }
            finally
            {
                // Cleared in finally, so an exception while filling does not leave every change
                // handler muted.
                m_Writing = false;
            }
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            MyPrintDoc Doc = p_PrintDoc;
            // With no document there is nothing to save, so the read counts as successful.
            if (Doc == null)
                return true;
            MyHashSet<int> Pages = null;
            // The page text is parsed only when Pages is selected. If parsing fails, the box turns
            // the error colour and false is returned before any setting is written, so the
            // document keeps its earlier values.
            if (m_Radio_Pages.Checked && !MyPrintDoc.ParsePagesString(m_Text_Pages.Text, out Pages))
            {
                m_Text_Pages.BackColor = MyAppearance.GetColor(ColorID.Print_Error_Back);
                return false;
            }
            // Index 0 (default printer) and no selection (-1) both store an empty printer name.
            Doc.SetPrinterName(m_Combo_Printer.SelectedIndex > 0 ? (string)m_Combo_Printer.SelectedItem : string.Empty);
            Doc.SetCopies((int)m_Num_Copies.Value);
            Doc.SetOrientation(m_Radio_Landscape.Checked);
            Doc.SetMargins(new Margins((int)m_Num_Margin[0].Value, (int)m_Num_Margin[1].Value, (int)m_Num_Margin[2].Value, (int)m_Num_Margin[3].Value));
            if (m_Radio_Pages.Checked)
            {
                Doc.SetRange(PrintRange.SomePages);
                // The parsed pages are copied into a new HashSet.
                Doc.p_PagesToPrint = new System.Collections.Generic.HashSet<int>(Pages);
            }
            else
            {
                Doc.SetRange(PrintRange.AllPages);
                // With all pages selected, the existing page set is emptied in place.
                Doc.p_PagesToPrint.Clear();
            }
            return true;
        }

        private void _OnPagesTextChanged(object sender, EventArgs e)
        {
            if (m_Writing)
                return;
            // Any edit clears the error colour left by a failed read. Non-empty text switches the
            // range to Pages, while emptying the text leaves the radio choice unchanged.
            m_Text_Pages.BackColor = SystemColors.Window;
            if (!string.IsNullOrEmpty(m_Text_Pages.Text))
                m_Radio_Pages.Checked = true;
        }

        private void _OnLayoutChanged(object sender, EventArgs e)
        {
            // Reads all settings into the document first. While controls are being filled, or when
            // the read fails on a bad page list, the preview is left as it is.
            if (m_Writing || !OnReadCtrlData(ReadReason.Unknown))
                return;
            // Only the first preview control found by the layout handler is re-rendered. If none
            // is found, nothing is refreshed.
            MyCtrl_Print_Preview Preview = p_LayHandler.GetUserCtrl_First<MyCtrl_Print_Preview>();
            if (Preview != null)
                Preview.RenderPreview(true);
        }
    }
}
