/*
 * Dialog panel for choosing an EPOS entry for a key. It lists the entries cached for the key and
 * lets the user create a new one by typing a description. The chosen entry's ID lives in the
 * dialog's p_EposID: OnReadCtrlData copies the selection into it, and OnWriteCtrlData selects the
 * matching list item. Creating an entry inserts a record, makes it the current choice, refills the
 * list and selects it again. Double-clicking the list accepts the dialog.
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
    public class MyCtrl_Epos : MyUserControl
    {
        private MyLabel     m_Label_Title;
        private ListBox     m_List_Epos;
        private MyTextBox   m_TextBox_NewDesc;
        private Button      m_Btn_New;

        private MyDlg_Epos p_Dlg
        {
            get { return p_FormAs<MyDlg_Epos>(); }
        }

        public MyCtrl_Epos(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            m_Label_Title       = new MyLabel();
            m_List_Epos         = new ListBox();
            m_TextBox_NewDesc   = new MyTextBox();
            m_Btn_New           = new Button();

            SuspendLayout();

            m_Label_Title.Anchor        = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            m_Label_Title.Location      = new Point(10, 10);
            m_Label_Title.Size          = new Size(440, 23);
            m_Label_Title.p_Appearance  = LabelAppearance.Title;
            m_Label_Title.p_TextPosition = TextPosition.Left_Center;
            m_Label_Title.TabStop       = false;
            m_Label_Title.Name          = "m_Label_Title";

            m_List_Epos.Anchor          = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_List_Epos.Location        = new Point(10, 42);
            m_List_Epos.Size            = new Size(440, 200);
            m_List_Epos.IntegralHeight  = false;
            m_List_Epos.FormattingEnabled = true;
            m_List_Epos.Format         += (s, e) => { MyComboBoxItem Item = e.ListItem as MyComboBoxItem; if (Item != null) e.Value = Item.GetText(0); };
            m_List_Epos.DoubleClick    += (s, e) => { p_Form.OnAcceptBtnClick(); };
            m_List_Epos.Name            = "m_List_Epos";

            m_TextBox_NewDesc.Anchor    = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_TextBox_NewDesc.Location  = new Point(10, 252);
            m_TextBox_NewDesc.Size      = new Size(320, 24);
            m_TextBox_NewDesc.Name      = "m_TextBox_NewDesc";

            m_Btn_New.Anchor            = AnchorStyles.Bottom | AnchorStyles.Right;
            m_Btn_New.Location          = new Point(340, 251);
            m_Btn_New.Size              = new Size(110, 26);
            m_Btn_New.Name              = "m_Btn_New";
            m_Btn_New.UseVisualStyleBackColor = true;
            m_Btn_New.Click            += _OnNewClick;

            BackColor   = Color.White;
            Controls.Add(m_Label_Title);
            Controls.Add(m_List_Epos);
            Controls.Add(m_TextBox_NewDesc);
            Controls.Add(m_Btn_New);
            Name        = "MyCtrl_Epos";
            Size        = new Size(460, 286);

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnInitCtrls()
        {
            m_Label_Title.Text  = MyCult.GetStr_Format("{0}: {1}", StrID.Epos_p, p_Dlg.p_Key.GetText_Disp(MyRecMain_Key.Fld_Epos_VirtDisp));
            m_Btn_New.Text      = MyCult.GetStr(StrID.New);
            // Creating is allowed only with the change privilege, a lock system on the key and a
            // defined article media type; the text box and the button are enabled or disabled
            // together.
            m_Btn_New.Enabled   = m_TextBox_NewDesc.Enabled = MyPrivilege.p_CanChg_Epos && p_Dlg.p_Key.GetForeignRec_LockSys() != null && p_Dlg.p_Key.EposMediaType_Article != EposMediaType.Undefined;
            _FillList();
        }

        private void _FillList()
        {
            m_List_Epos.Items.Clear();
            // Entries come from the lock-system cache for this key, in the order of its values.
            foreach (MyComboBoxItem Item in MyLockSys_Cache.GetEposList_ComboBox(p_Dlg.p_Key).Values)
                m_List_Epos.Items.Add(Item);
        }

        private void _OnNewClick(object sender, EventArgs e)
        {
            string Desc = m_TextBox_NewDesc.p_TextBox.Text.Trim();
            MyRecMain_LockSys LockSys = p_Dlg.p_Key.GetForeignRec_LockSys();
            // Without a lock system no record can be created, so the click is ignored.
            if (LockSys == null) return;
            // An empty or reserved description marks the box as an error and creates nothing.
            if (string.IsNullOrEmpty(Desc) || MyRecMain_Epos.IsReservedDesc(Desc))
            {
                m_TextBox_NewDesc.p_DisplayStyle = TextBoxDisplayStyle.Error;
                return;
            }
            MyRecMain_Epos Epos = DbM_Cluster.M.NewRec_Epos(LockSys.p_ID, p_Dlg.p_Key.EposMediaType_Article);
            Epos.p_Desc = Desc;
            Epos.InsertRec();
            m_TextBox_NewDesc.p_TextBox.Text = string.Empty;
            // On success the box is cleared and any earlier error style removed.
            m_TextBox_NewDesc.p_DisplayStyle = TextBoxDisplayStyle.Normal;
            // The new ID is stored before refilling so that OnWriteCtrlData can select the new
            // entry once it is listed.
            p_Dlg.p_EposID = Epos.p_ID;
            _FillList();
            OnWriteCtrlData();
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            MyComboBoxItem Item = m_List_Epos.SelectedItem as MyComboBoxItem;
            MyRecMain_Epos Epos = (Item == null) ? null : Item.p_Value as MyRecMain_Epos;
            // Both the placeholder entry and uncoded entries store 0, and with nothing selected
            // p_EposID keeps its value. For example, picking the placeholder after the entry with
            // ID 12 changes p_EposID from 12 to 0.
            if (Epos != null) p_Dlg.p_EposID = (Epos == MyRecMain_Epos.m_recPleaseSelect || Epos.p_Uncoded) ? 0 : Epos.p_ID;
            return true;
        }

        public override void OnWriteCtrlData()
        {
            // Cleared first. The placeholder and uncoded entries are never selected here, so a
            // stored 0 leaves the list without a selection unless some other entry has that ID.
            m_List_Epos.SelectedIndex = -1;
            for (int i = 0; i < m_List_Epos.Items.Count; i++)
            {
                MyRecMain_Epos Epos = ((MyComboBoxItem)m_List_Epos.Items[i]).p_Value as MyRecMain_Epos;
                if (Epos != null && Epos.p_ID == p_Dlg.p_EposID && !Epos.p_Uncoded && Epos != MyRecMain_Epos.m_recPleaseSelect)
                {
                    m_List_Epos.SelectedIndex = i;
                    break;
                }
            }
        }
    }
}
