/*
 * Panel for binding a function key to each of seven actions on the user template found among the
 * form's parameters. OnInitDesignerCode builds one label and one drop-down per action in a
 * two-column table and indexes the drop-downs by action. OnInitCtrls fills the labels and key
 * lists, and OnWriteCtrlData selects each action's current key. OnReadCtrlData checks the
 * selections and writes them back through _Set, while _Get supplies the values for writing. When
 * no template is found, writing does nothing, and reading does nothing but reports success.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;

namespace KeyMagic.UserControls
{
    public class MyCtrl_AssignementOfKeys : MyUserControl
    {
        #region Controls

        private TableLayoutPanel    m_Table;

        #endregion

        /// <summary>
        /// One drop-down per action, added in m_Actions order; this dictionary is the only link
        /// from an action to its drop-down.
        /// </summary>
        private MyDictionary<StrID, ComboBox> m_Dict_ComboBox = new MyDictionary<StrID, ComboBox>();

        /// <summary>
        /// Sets the row order and the table height: 7 actions at 30 pixels each give 210.
        /// </summary>
        private static readonly StrID[] m_Actions = { StrID.New, StrID.Copy, StrID.Delete, StrID.Save, StrID.Next, StrID.Previous, StrID.Print };

        private MyCont_User_Template p_Template
        {
            get
            {
                MyDlgData_User_Template Data = FindParam<MyDlgData_User_Template>();
                return Data == null ? null : Data.p_Template_User;
            }
        }

        public MyCtrl_AssignementOfKeys(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            m_Table = new TableLayoutPanel();

            SuspendLayout();

            m_Table.Location    = new Point(10, 10);
            m_Table.Size        = new Size(400, 30 * m_Actions.Length);
            m_Table.ColumnCount = 2;
            m_Table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 200F));
            m_Table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            m_Table.RowCount    = m_Actions.Length;

            for (int i = 0; i < m_Actions.Length; i++)
            {
                m_Table.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
                MyLabel Label = new MyLabel { Dock = DockStyle.Fill, p_TextPosition = TextPosition.Left_Center };
                ComboBox Box = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList };
                // The action is stored in the label's Tag so that OnInitCtrls can look up its
                // localized text.
                Label.Tag = m_Actions[i];
                m_Dict_ComboBox.Add(m_Actions[i], Box);
                m_Table.Controls.Add(Label, 0, i);
                m_Table.Controls.Add(Box, 1, i);
            }

            BackColor   = Color.White;
            Dock        = DockStyle.Fill;
            Controls.Add(m_Table);
            Name        = "MyCtrl_AssignementOfKeys";

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnInitCtrls()
        {
            foreach (Control c in m_Table.Controls)
            {
                if (c is MyLabel Label) Label.Text = MyCult.GetStr((StrID)Label.Tag);
            }
            foreach (ComboBox Box in m_Dict_ComboBox.Values)
            {
                Box.Items.Clear();
                // Offers every function key value except Unknown. None gets a localized caption,
                // and every other key shows its enum name.
                foreach (FnctKey Key in MyTools.GetEnumValues<FnctKey>(FnctKey.Unknown))
                    Box.Items.Add(Key == FnctKey.None ? (object)new MyComboBoxItem(Key, MyCult.GetStr(StrID.FnctKey_None)) : new MyComboBoxItem(Key, Key.ToString()));
                Box.Format += (s, e) => { MyComboBoxItem Item = e.ListItem as MyComboBoxItem; if (Item != null) e.Value = Item.GetText(0); };
                Box.FormattingEnabled = true;
            }
        }

        private static FnctKey _Get(MyCont_User_Template Template, StrID Action)
        {
            switch (Action)
            {
                case StrID.New:         return Template.p_New;
                case StrID.Copy:        return Template.p_Cpy;
                case StrID.Delete:      return Template.p_Del;
                case StrID.Save:        return Template.p_Save;
                case StrID.Next:        return Template.p_Next;
                case StrID.Previous:    return Template.p_Prev;
                // Any action not matched above maps to print, the last entry of m_Actions.
                default:                return Template.p_Print;
            }
        }

        private static void _Set(MyCont_User_Template Template, StrID Action, FnctKey Key)
        {
            switch (Action)
            {
                case StrID.New:         Template.p_New = Key; break;
                case StrID.Copy:        Template.p_Cpy = Key; break;
                case StrID.Delete:      Template.p_Del = Key; break;
                case StrID.Save:        Template.p_Save = Key; break;
                case StrID.Next:        Template.p_Next = Key; break;
                case StrID.Previous:    Template.p_Prev = Key; break;
                // As in _Get, any unmatched action writes the print key.
                default:                Template.p_Print = Key; break;
            }
        }

        public override void OnWriteCtrlData()
        {
            MyCont_User_Template Template = p_Template;
            if (Template == null) return;

            foreach (var Pair in m_Dict_ComboBox)
            {
                FnctKey Key = _Get(Template, Pair.Key);
                // Reset first so that a key missing from the list leaves the drop-down empty.
                Pair.Value.SelectedIndex = -1;
                for (int i = 0; i < Pair.Value.Items.Count; i++)
                    if ((FnctKey)((MyComboBoxItem)Pair.Value.Items[i]).p_Value == Key) Pair.Value.SelectedIndex = i;
            }
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            MyCont_User_Template Template = p_Template;
            if (Template == null) return true;

            // Duplicates are checked across all drop-downs before anything is written, so a failed
            // read leaves the template unchanged.
            MyHashSet<FnctKey> Used = new MyHashSet<FnctKey>();
            foreach (var Pair in m_Dict_ComboBox)
            {
                MyComboBoxItem Item = Pair.Value.SelectedItem as MyComboBoxItem;
                FnctKey Key = Item == null ? FnctKey.None : (FnctKey)Item.p_Value;
                // None may appear any number of times. Any other key used twice fails the read and
                // focuses the drop-down where the repeat was found during enumeration.
                if (Key != FnctKey.None && !Used.TryAdd(Key))
                {
                    Pair.Value.Focus();
                    return false;
                }
            }
            foreach (var Pair in m_Dict_ComboBox)
            {
                MyComboBoxItem Item = Pair.Value.SelectedItem as MyComboBoxItem;
                // An empty selection is stored as None.
                _Set(Template, Pair.Key, Item == null ? FnctKey.None : (FnctKey)Item.p_Value);
            }
            return true;
        }
    }
}
