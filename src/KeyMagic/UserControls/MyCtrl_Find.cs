/*
 * Builds the find dialog's page from its dialog data: a caption and an input control for each find
 * item in a scrolling panel, a legend of search operators, case-sensitive and search-everywhere
 * checkboxes, and a found-count label. OnInitCtrls creates the item controls and stores them on
 * each item object (Label, ComboBox or TextBox, and Ctrl), so the item list also gives access to
 * what the user typed. OnWriteCtrlData and OnReadCtrlData exchange only the two option flags and
 * the found count with the dialog data; the item inputs are not read here.
 */
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Dialogs;

namespace KeyMagic.UserControls
{
    public class MyCtrl_Find : MyUserControl
    {
        private Panel       m_Panel_Items;
        private MyLabel     m_Label_Operator;
        private CheckBox    m_CheckBox_CaseSensitive;
        private CheckBox    m_CheckBox_Everywhere;
        private MyLabel     m_Label_Result;

        /// <summary>
        /// Dialog data of the hosting form, fetched anew on each access; supplies the items, the
        /// table, the operator table, the option flags and the found count.
        /// </summary>
        private MyDlgData_Find p_DlgData
        {
            get { return p_FormDataAs<MyDlgData_Find>(); }
        }

        public MyCtrl_Find(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            m_Panel_Items               = new Panel();
            m_Label_Operator            = new MyLabel();
            m_CheckBox_CaseSensitive    = new CheckBox();
            m_CheckBox_Everywhere       = new CheckBox();
            m_Label_Result              = new MyLabel();

            SuspendLayout();

            // Anchored on all sides so the item panel grows with the page; AutoScroll handles item
            // lists taller than the panel.
            m_Panel_Items.Anchor        = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_Panel_Items.Location      = new Point(10, 10);
            m_Panel_Items.Size          = new Size(360, 300);
            m_Panel_Items.AutoScroll    = true;
            m_Panel_Items.Name          = "m_Panel_Items";

            // Anchored right, top and bottom, so the legend stays beside the item panel at full
            // height.
            m_Label_Operator.Anchor     = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            m_Label_Operator.Location   = new Point(380, 10);
            m_Label_Operator.Size       = new Size(200, 300);
            m_Label_Operator.p_TextPosition = TextPosition.Left_Top;
            m_Label_Operator.Name       = "m_Label_Operator";
            m_Label_Operator.TabStop    = false;

            m_CheckBox_CaseSensitive.Anchor     = AnchorStyles.Bottom | AnchorStyles.Left;
            m_CheckBox_CaseSensitive.Location   = new Point(10, 318);
            m_CheckBox_CaseSensitive.Size       = new Size(280, 22);
            m_CheckBox_CaseSensitive.Name       = "m_CheckBox_CaseSensitive";

            m_CheckBox_Everywhere.Anchor        = AnchorStyles.Bottom | AnchorStyles.Left;
            m_CheckBox_Everywhere.Location      = new Point(10, 342);
            m_CheckBox_Everywhere.Size          = new Size(280, 22);
            m_CheckBox_Everywhere.Name          = "m_CheckBox_Everywhere";

            m_Label_Result.Anchor       = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_Label_Result.Location     = new Point(300, 330);
            m_Label_Result.Size         = new Size(280, 22);
            m_Label_Result.p_TextPosition = TextPosition.Left_Center;
            m_Label_Result.Name         = "m_Label_Result";
            m_Label_Result.TabStop      = false;

            BackColor   = Color.White;
            Controls.Add(m_Panel_Items);
            Controls.Add(m_Label_Operator);
            Controls.Add(m_CheckBox_CaseSensitive);
            Controls.Add(m_CheckBox_Everywhere);
            Controls.Add(m_Label_Result);
            Name        = "MyCtrl_Find";
            Size        = new Size(590, 370);

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnInitCtrls()
        {
            m_CheckBox_CaseSensitive.Text = MyCult.GetStr(StrID.SearchCaseSensitive);
            m_CheckBox_Everywhere.Text = MyCult.GetStr(StrID.SearchEverywhere);

            // Legend text: a heading line, then one line per operator entry, with the symbol from
            // Item1 and the localized text from Item2.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(MyCult.GetStr(StrID.Operator));
            foreach (var kv in p_DlgData.DictOperator)
            {
                // {0,-4} left-aligns the symbol in four columns so the descriptions line up, e.g.
                // "<" is followed by three spaces. A longer symbol is not cut; it pushes its
                // description to the right.
                sb.AppendLine(string.Format("{0,-4} {1}", kv.Value.Item1, MyCult.GetStr(kv.Value.Item2)));
            }
            m_Label_Operator.Text = sb.ToString();

            // Layout is suspended while the rows are rebuilt; Clear removes the controls of an
            // earlier run before the new ones are added.
            m_Panel_Items.SuspendLayout();
            m_Panel_Items.Controls.Clear();
            // Top of the current row. Each row is 22 pixels high and the next starts 26 lower, so
            // the third item sits at y = 4 + 2 * 26 = 56.
            int y = 4;
            foreach (MyFindItem item in p_DlgData.Items)
            {
                item.Label = new MyLabel
                {
                    Location        = new Point(4, y),
                    Size            = new Size(140, 22),
                    p_TextPosition  = TextPosition.Left_Center,
                    Text            = item.Col.p_Fld.p_Text,
                    TabStop         = false
                };
                // The field's find control type chooses the input: status fields get a drop-down
                // list, every other type a text box.
                switch (item.Col.p_Fld.p_FindCtrlType)
                {
                    case FindCtrlType.ComboBox_Status:
                        item.ComboBox = new MyComboBox
                        {
                            Location        = new Point(150, y),
                            Size            = new Size(190, 22),
                            DropDownStyle   = ComboBoxStyle.DropDownList
                        };
                        // The list starts with a blank entry whose value is null, ahead of any
                        // status entries.
                        MyList<MyComboBoxItem> list = new MyList<MyComboBoxItem> { new MyComboBoxItem(null, new[] { string.Empty }) };
                        // Only key, cylinder and order tables add status entries; any other table
                        // leaves just the blank one.
                        switch (p_DlgData.Tbl.p_TblID)
                        {
                            case TblID_Main.Key:    list.AddRange(MyComboBoxHelper.NewKeyStat_Chg()); break;
                            case TblID_Main.Cyl:    list.AddRange(MyComboBoxHelper.NewCylStat_Chg()); break;
                            case TblID_Main.Order:  list.AddRange(MyComboBoxHelper.NewOrdStat_Chg()); break;
                        }
                        item.ComboBox.AddList(list, null);
                        // Ctrl holds whichever input was created, so focus and panel code need not
                        // know its type.
                        item.Ctrl = item.ComboBox;
                        break;
                    default:
                        item.TextBox = new MyTextBox
                        {
                            Location    = new Point(150, y),
                            Size        = new Size(190, 22)
                        };
                        item.Ctrl = item.TextBox;
                        break;
                }
                m_Panel_Items.Controls.Add(item.Label);
                m_Panel_Items.Controls.Add(item.Ctrl);
                y += 26;
            }
            m_Panel_Items.ResumeLayout(true);
        }

        public override void OnSetInitialFocus()
        {
            // Focuses the first item's input, if there is an item and its control exists.
            if (p_DlgData.Items.Count > 0 && p_DlgData.Items[0].Ctrl != null)
            {
                p_DlgData.Items[0].Ctrl.Focus();
            }
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            p_DlgData.IsCaseSensitive = m_CheckBox_CaseSensitive.Checked;
            p_DlgData.FindEverywhere = m_CheckBox_Everywhere.Checked;
            return true;
        }

        public override void OnWriteCtrlData()
        {
            m_CheckBox_CaseSensitive.Checked = p_DlgData.IsCaseSensitive;
            m_CheckBox_Everywhere.Checked = p_DlgData.FindEverywhere;
            // The found count is refreshed each time the dialog data is written to the page.
            m_Label_Result.Text = MyCult.GetStr_Format("{0}: {1}", StrID.SearchResult, p_DlgData.CntFound);
        }
    }
}
