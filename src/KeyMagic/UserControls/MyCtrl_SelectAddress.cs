/*
 * Edits an address, with a list of stored addresses on the left and one labelled text box per
 * placeholder on the right. Double-clicking a stored address copies it into the dialog's address
 * and writes it into the text boxes. Typing in any box reads all boxes back into that address at
 * once. The placeholder list and text box list are filled in step, so index i of one matches index
 * i of the other. p_ReadCtrlDataLocked stops the write pass from triggering reads halfway through.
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
    public class MyCtrl_SelectAddress : MyUserControl
    {
        private SplitContainer      m_Split;
        private ListBox             m_List_Addr;
        private TableLayoutPanel    m_Table;
        /// <summary>
        /// Filled once in OnInitDesignerCode; the table rows, the text boxes and both the read and
        /// write loops rely on its order and count.
        /// </summary>
        private MyList<PlaceHolder> m_List_PlaceHolder;
        private MyList<MyTextBox>   m_List_TextBox;

        /// <summary>
        /// True only while OnWriteCtrlData fills the text boxes.
        /// </summary>
        private bool p_ReadCtrlDataLocked { get; set; }

        private MyDlg_OrderAddress p_Dlg
        {
            get { return p_FormAs<MyDlg_OrderAddress>(); }
        }

        public MyCtrl_SelectAddress(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            m_Split             = new SplitContainer();
            m_List_Addr         = new ListBox();
            m_Table             = new TableLayoutPanel();
            m_List_PlaceHolder  = MyPlaceHolderInfo.GetPlaceHolder<MyCont_AddressOrd>();
            m_List_TextBox      = new MyList<MyTextBox>();

            SuspendLayout();

            m_Split.Dock                = DockStyle.Fill;
            m_Split.Orientation         = Orientation.Vertical;
            m_Split.Size                = new Size(640, 400);
            m_Split.SplitterDistance    = 220;
            m_Split.Name                = "m_Split";

            m_List_Addr.Dock            = DockStyle.Fill;
            m_List_Addr.IntegralHeight  = false;
            m_List_Addr.Name            = "m_List_Addr";
            m_List_Addr.DoubleClick    += _OnAddrDoubleClick;
            m_Split.Panel1.Controls.Add(m_List_Addr);

            m_Table.Dock                = DockStyle.Fill;
            m_Table.AutoScroll          = true;
            m_Table.ColumnCount         = 2;
            m_Table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 140F));
            m_Table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            m_Table.Name                = "m_Table";
            // Adds one table row per placeholder: the label goes in column 0 (140 wide) and the
            // text box in column 1, which takes the rest; each row is 28 high. For three
            // placeholders, RowCount ends at 3, covering rows 0 to 2.
            for (int i = 0; i < m_List_PlaceHolder.Count; i++)
            {
                Label l         = new Label();
                l.Text          = MyPlaceHolderInfo.GetText(m_List_PlaceHolder[i], null, false);
                l.Dock          = DockStyle.Fill;
                l.TextAlign     = ContentAlignment.MiddleLeft;
                MyTextBox t     = new MyTextBox();
                t.Dock          = DockStyle.Fill;
                // Every keystroke goes through _OnChanged into the dialog's address, so the
                // address stays current without an explicit read.
                t.p_TextBox.TextChanged += _OnChanged;
                m_List_TextBox.Add(t);
                m_Table.RowCount = i + 1;
                m_Table.RowStyles.Add(new RowStyle(SizeType.Absolute, 28F));
                m_Table.Controls.Add(l, 0, i);
                m_Table.Controls.Add(t, 1, i);
            }
            m_Split.Panel2.Controls.Add(m_Table);

            BackColor   = Color.White;
            Dock        = DockStyle.Fill;
            Controls.Add(m_Split);
            Name        = "MyCtrl_SelectAddress";

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnInitCtrls()
        {
            m_List_Addr.Items.Clear();
            // The list items are the cached grid rows themselves; only rows of type
            // MyGridRow_Address respond to a double-click.
            foreach (MyGridRowBase Row in DbM_Cluster.M.m_Address_Cache.GetListAll())
                m_List_Addr.Items.Add(Row);
        }

        private void _OnAddrDoubleClick(object sender, EventArgs e)
        {
            MyGridRow_Address Row = m_List_Addr.SelectedItem as MyGridRow_Address;
            if (Row == null) return;
            // Copies into the existing address object rather than replacing it, then pushes the
            // new values to the text boxes.
            p_Dlg.p_Addr.CpyFrom(Row.m_Address);
            OnWriteCtrlData();
        }

        private void _OnChanged(object sender, EventArgs e)
        {
            // Ignores text changes caused by OnWriteCtrlData itself.
            if (p_ReadCtrlDataLocked) return;
            OnReadCtrlData(ReadReason.Unknown);
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            if (p_ReadCtrlDataLocked) return true;
            // Writes every text box, not just the changed one, into the placeholder with the same
            // index.
            for (int i = 0; i < m_List_PlaceHolder.Count; i++)
                p_Dlg.p_Addr.SetPlaceHolderText(m_List_PlaceHolder[i], m_List_TextBox[i].p_TextBox.Text);
            return true;
        }

        public override void OnWriteCtrlData()
        {
            // Without the lock, setting box 0 would fire TextChanged and read all boxes back. That
            // would overwrite the address's later placeholders with the old text of boxes that
            // have not been loaded yet.
            p_ReadCtrlDataLocked = true;
            for (int i = 0; i < m_List_PlaceHolder.Count; i++)
                m_List_TextBox[i].p_TextBox.Text = p_Dlg.p_Addr.GetPlaceHolderText(m_List_PlaceHolder[i]) ?? string.Empty;
            p_ReadCtrlDataLocked = false;
        }
    }
}
