/*
 * Builds the input page of a replace dialog: a row of mode radio buttons at the top and a 12-row
 * table below. OnInitDesignerCode creates all input controls but places only the selection label.
 * OnInitCtrls fills the lists, hands the controls to every replace mode through BindDynCtrls, and
 * wires each input to FireEvent. FireEvent passes the event to the mode stored in
 * MyDlgData_ReplaceNew.m_ReplaceModeSel. Checking a mode radio stores that mode, resets the
 * process status and fires RadioButton_Mode. OnInitCtrls checks the first radio only after all
 * handlers are attached, so the first mode receives that event.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Dialogs;

namespace KeyMagic.UserControls
{
    public class MyCtrl_ReplaceAll : MyUserControl
    {
        private FlowLayoutPanel     m_Panel_Mode;
        private MyTableLayoutPanel  m_TblLayPanel;
        private MyLabel             m_Label_Sel;
        private MyLabel             m_Label_FldA;
        private MyComboBox          m_ComboBox_FldA;
        private MyLabel             m_Label_DataTypeA;
        private MyTextBox           m_TextBox_DataTypeA;
        private MyLabel             m_Label_Val;
        private MyTextBox           m_TextBox_Val;
        private MyComboBox          m_ComboBox_SuitingType;
        private MyComboBox          m_ComboBox_KeyType;
        private MyComboBox          m_ComboBox_CylType;
        private MyComboBox          m_ComboBox_Epos;
        private CheckBox            m_CheckBox_CaseSens;
        private MyLabel             m_Label_SearchFor;
        private MyTextBox           m_TextBox_SearchFor;
        private MyLabel             m_Label_RepBy;
        private MyTextBox           m_TextBox_RepBy;
        private MyLabel             m_Label_Prefix;
        private MyTextBox           m_TextBox_Prefix;
        private MyLabel             m_Label_Suffix;
        private MyTextBox           m_TextBox_Suffix;
        private MyLabel             m_Label_Start;
        private MyTextBox           m_TextBox_Start;
        private MyLabel             m_Label_Step;
        private MyTextBox           m_TextBox_Step;
        private MyLabel             m_Label_FldB;
        private MyComboBox          m_ComboBox_FldB;
        private MyLabel             m_Label_DataTypeB;
        private MyTextBox           m_TextBox_DataTypeB;
        private MyLabel             m_Label_Status;
        private MyRichTextBox       m_RichTextBox_Status;
        private MyButton            m_Button_Start;

        private MyDlgData_ReplaceNew p_DlgData
        {
            get { return p_FormDataAs<MyDlgData_ReplaceNew>(); }
        }

        public MyCtrl_ReplaceAll(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        private static MyLabel NewLabel(StrID Text)
        {
            // TabStop is off so tabbing skips labels.
            return new MyLabel { Text = MyCult.GetStr(Text), Dock = DockStyle.Fill, p_TextPosition = TextPosition.Left_Center, TabStop = false };
        }

        private static MyTextBox NewTextBox(bool ReadOnly)
        {
            MyTextBox tb = new MyTextBox { Dock = DockStyle.Fill };
            tb.p_TextBox.ReadOnly = ReadOnly;
            return tb;
        }

        private static MyComboBox NewComboBox()
        {
            return new MyComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList };
        }

        public override void OnInitDesignerCode()
        {
            m_Panel_Mode            = new FlowLayoutPanel();
            m_TblLayPanel           = new MyTableLayoutPanel();
            // Has no fixed text; OnInitCtrls fills it with the selection description.
            m_Label_Sel             = new MyLabel { Dock = DockStyle.Fill, p_TextPosition = TextPosition.Left_Center, TabStop = false };
            m_Label_FldA            = NewLabel(StrID.Field);
            m_ComboBox_FldA         = NewComboBox();
            m_Label_DataTypeA       = NewLabel(StrID.DataType);
            m_TextBox_DataTypeA     = NewTextBox(true);
            m_Label_Val             = NewLabel(StrID.Value);
            m_TextBox_Val           = NewTextBox(false);
            m_ComboBox_SuitingType  = NewComboBox();
            m_ComboBox_KeyType      = NewComboBox();
            m_ComboBox_CylType      = NewComboBox();
            m_ComboBox_Epos         = NewComboBox();
            m_CheckBox_CaseSens     = new CheckBox { Text = MyCult.GetStr(StrID.CaseSensitive), Dock = DockStyle.Fill };
            m_Label_SearchFor       = NewLabel(StrID.Search_For);
            m_TextBox_SearchFor     = NewTextBox(false);
            m_Label_RepBy           = NewLabel(StrID.Replace_By);
            m_TextBox_RepBy         = NewTextBox(false);
            m_Label_Prefix          = NewLabel(StrID.Prefix);
            m_TextBox_Prefix        = NewTextBox(false);
            m_Label_Suffix          = NewLabel(StrID.Suffix);
            m_TextBox_Suffix        = NewTextBox(false);
            m_Label_Start           = NewLabel(StrID.Start_Number);
            m_TextBox_Start         = NewTextBox(false);
            m_Label_Step            = NewLabel(StrID.Step_Number);
            m_TextBox_Step          = NewTextBox(false);
            m_Label_FldB            = NewLabel(StrID.Field);
            m_ComboBox_FldB         = NewComboBox();
            m_Label_DataTypeB       = NewLabel(StrID.DataType);
            m_TextBox_DataTypeB     = NewTextBox(true);
            m_Label_Status          = NewLabel(StrID.Status);
            m_RichTextBox_Status    = new MyRichTextBox { Dock = DockStyle.Fill };
            m_Button_Start          = new MyButton { Text = MyCult.GetStr(StrID.Start), Dock = DockStyle.Fill };

            SuspendLayout();

            m_Panel_Mode.Dock           = DockStyle.Top;
            // An 84 px strip for the mode radio buttons, which flow from left to right.
            m_Panel_Mode.Height         = 84;
            m_Panel_Mode.FlowDirection  = FlowDirection.LeftToRight;
            m_Panel_Mode.Name           = "m_Panel_Mode";

            m_TblLayPanel.Dock          = DockStyle.Fill;
            m_TblLayPanel.ColumnCount   = 2;
            // Twelve fixed rows of 27 px. Only the first row is filled here, with the selection
            // label spanning both columns; the other controls go to the modes in OnInitCtrls.
            m_TblLayPanel.RowCount      = 12;
            m_TblLayPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 120));
            m_TblLayPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            for (int i = 0; i < m_TblLayPanel.RowCount; i++)
            {
                m_TblLayPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 27));
            }
            m_TblLayPanel.Controls.Add(m_Label_Sel, 0, 0);
            m_TblLayPanel.SetColumnSpan(m_Label_Sel, 2);
            m_TblLayPanel.Name          = "m_TblLayPanel";

            BackColor   = Color.White;
            // The fill table is added before the top-docked panel, so WinForms docks the panel
            // first and the table takes the remaining space.
            Controls.Add(m_TblLayPanel);
            Controls.Add(m_Panel_Mode);
            Name        = "MyCtrl_ReplaceAll";
            Size        = new Size(380, 420);

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.Data;
        }

        public override void OnInitCtrls()
        {
            MyDlgData_ReplaceNew data = p_DlgData;
            // The cast requires the owning form to be a MyDlg_ReplaceNew; any other form throws
            // here.
            MyDlg_ReplaceNew dlg = (MyDlg_ReplaceNew)data.m_Form;

            m_Label_Sel.Text = data.m_Tbl.GetSelectionText(data.m_Cnt);

            // Field lists A and B are built as separate item lists, each paired with the data's
            // current field for that side.
            MyList<MyComboBoxItem> flds = new MyList<MyComboBoxItem>(data.m_Dict_Info.p_List.Select(x => new MyComboBoxItem(x, new[] { data.GetComboBoxText_Fld(x) })));
            m_ComboBox_FldA.AddList(flds, data.m_FldInfoA);
            m_ComboBox_FldB.AddList(new MyList<MyComboBoxItem>(data.m_Dict_Info.p_List.Select(x => new MyComboBoxItem(x, new[] { data.GetComboBoxText_Fld(x) }))), data.m_FldInfoB);

            MyList<MyComboBoxItem> suitingTypes = new MyList<MyComboBoxItem> { new MyComboBoxItem(SuitingType.PleaseSelect, new[] { data.GetComboBoxText_SuitingType(SuitingType.PleaseSelect) }) };
            // The suiting types depend on the table: CylSuiting gets the cylinder list and every
            // other table the key list. Both start with a PleaseSelect entry.
            suitingTypes.AddRange(data.m_Tbl.p_TblID == TblID_Main.CylSuiting ? MyComboBoxHelper.NewCylSuiting_Type() : MyComboBoxHelper.NewKeySuiting_Type());
            m_ComboBox_SuitingType.AddList(suitingTypes, SuitingType.PleaseSelect);
            // Key and cylinder types list every enum value and start on PleaseSelect.
            m_ComboBox_KeyType.AddList(new MyList<MyComboBoxItem>(Enum.GetValues(typeof(KeyType)).Cast<KeyType>().Select(x => new MyComboBoxItem(x, new[] { data.GetComboBoxText_KeyType(x) }))), KeyType.PleaseSelect);
            m_ComboBox_CylType.AddList(new MyList<MyComboBoxItem>(Enum.GetValues(typeof(CylType)).Cast<CylType>().Select(x => new MyComboBoxItem(x, new[] { data.GetComboBoxText_CylType(x) }))), CylType.PleaseSelect);
            MyList<MyComboBoxItem> epos = new MyList<MyComboBoxItem> { new MyComboBoxItem(MyRecMain_Epos.m_recPleaseSelect, new[] { MyCult.GetStr_Dots(StrID.PleaseSelect) }) };
            // Positions are added only when an equal lock system is set and found in the cache.
            // Otherwise only the placeholder is offered. The nested dictionaries are flattened
            // into one list.
            if (data.m_EqualLockSys != null && MyLockSys_Cache.TryGet(data.m_EqualLockSys, out MyLockSys_CacheItem cache))
            {
                foreach (var dict in cache.GetEposComboBoxDict().Values)
                {
                    epos.AddRange(dict.Values);
                }
            }
            m_ComboBox_Epos.AddList(epos, MyRecMain_Epos.m_recPleaseSelect);

            m_Panel_Mode.Controls.Clear();
            foreach (MyReplaceModeBase mode in data.m_Dict_ReplaceMode.Values)
            {
                // Every mode first gets the shared controls. The switch then adds the controls its
                // type needs; the first matching case wins, and a mode matching no case gets only
                // the shared ones.
                mode.BindDynCtrls(dlg, m_TblLayPanel, m_Label_Sel, m_ComboBox_FldA, m_TextBox_DataTypeA, m_Label_Status, m_RichTextBox_Status, m_Button_Start);
                switch (mode)
                {
                    case MyReplaceMode_SearchAndReplace sr:
                        sr.BindDynCtrls(m_Label_FldA, m_ComboBox_FldA, m_Label_DataTypeA, m_TextBox_DataTypeA, m_CheckBox_CaseSens, m_Label_SearchFor, m_TextBox_SearchFor, m_Label_RepBy, m_TextBox_RepBy);
                        break;
                    case MyReplaceMode_Complete co:
                        co.BindDynCtrls(m_Label_FldA, m_ComboBox_FldA, m_Label_DataTypeA, m_TextBox_DataTypeA, m_Label_Val, m_TextBox_Val, m_ComboBox_SuitingType, m_ComboBox_KeyType, m_ComboBox_CylType, m_ComboBox_Epos);
                        break;
                    case MyReplaceMode_Number nu:
                        nu.BindDynCtrls(m_Label_FldA, m_ComboBox_FldA, m_Label_DataTypeA, m_TextBox_DataTypeA, m_Label_Prefix, m_TextBox_Prefix, m_Label_Suffix, m_TextBox_Suffix, m_Label_Start, m_TextBox_Start, m_Label_Step, m_TextBox_Step);
                        break;
                    case MyReplaceMode_Fld fl:
                        fl.BindDynCtrls(m_Label_FldA, m_ComboBox_FldA, m_Label_DataTypeA, m_TextBox_DataTypeA, m_Label_FldB, m_ComboBox_FldB, m_Label_DataTypeB, m_TextBox_DataTypeB);
                        break;
                }
                // The mode is kept in Tag so OnRadioButton_Mode can read it back.
                RadioButton rb = new RadioButton { Text = mode.m_Text, Tag = mode, AutoSize = true };
                rb.CheckedChanged += OnRadioButton_Mode;
                m_Panel_Mode.Controls.Add(rb);
            }

            // An empty selection stores m_Info_PleaseSelect rather than null. The data is updated
            // before the event fires, so the mode sees the new field.
            m_ComboBox_FldA.SelectedIndexChanged += (s, e) => { data.m_FldInfoA = m_ComboBox_FldA.SelectedItemValueAs<MyFldInfo_RepNew>() ?? data.m_Info_PleaseSelect; FireEvent(ReplaceEvent.ComboBox_FldA); };
            m_ComboBox_FldB.SelectedIndexChanged += (s, e) => { data.m_FldInfoB = m_ComboBox_FldB.SelectedItemValueAs<MyFldInfo_RepNew>() ?? data.m_Info_PleaseSelect; FireEvent(ReplaceEvent.ComboBox_FldB); };
            m_TextBox_Val.p_TextBox.TextChanged += (s, e) => FireEvent(ReplaceEvent.TextBox_Complete);
            m_ComboBox_SuitingType.SelectedIndexChanged += (s, e) => FireEvent(ReplaceEvent.ComboBox_Complete_SuitingType);
            m_ComboBox_KeyType.SelectedIndexChanged += (s, e) => FireEvent(ReplaceEvent.ComboBox_Complete_KeyType);
            m_ComboBox_CylType.SelectedIndexChanged += (s, e) => FireEvent(ReplaceEvent.ComboBox_Complete_CylType);
            m_ComboBox_Epos.SelectedIndexChanged += (s, e) => FireEvent(ReplaceEvent.ComboBox_Complete_Epos);
            m_TextBox_Prefix.p_TextBox.TextChanged += (s, e) => FireEvent(ReplaceEvent.TextBox_Prefix);
            m_TextBox_Suffix.p_TextBox.TextChanged += (s, e) => FireEvent(ReplaceEvent.TextBox_Suffix);
            m_TextBox_Start.p_TextBox.TextChanged += (s, e) => FireEvent(ReplaceEvent.TextBox_Start);
            m_TextBox_Step.p_TextBox.TextChanged += (s, e) => FireEvent(ReplaceEvent.TextBox_Step);
            m_Button_Start.ClickFnct = (btn, param) => dlg.OnStartBtn();

            // Checking the first button raises CheckedChanged, which selects and initialises that
            // mode. With no modes, no mode is selected.
            if (m_Panel_Mode.Controls.Count > 0)
            {
                ((RadioButton)m_Panel_Mode.Controls[0]).Checked = true;
            }
        }

        private void FireEvent(ReplaceEvent e)
        {
            // Until a mode has been selected, events are dropped.
            p_DlgData.m_ReplaceModeSel?.OnEvent(e);
        }

        private void OnRadioButton_Mode(object sender, EventArgs e)
        {
            RadioButton rb = (RadioButton)sender;

            // CheckedChanged fires for the button losing its check as well as the one gaining it.
            // Only the newly checked one continues, so each switch is handled once.
            if (!rb.Checked)
            {
                return;
            }
            p_DlgData.m_ReplaceModeSel = (MyReplaceModeBase)rb.Tag;
            // The status is reset before the event is fired, so the new mode starts from its
            // initial input state.
            p_DlgData.SetProcessStatus(ReplaceProcessStatus.QueryInput_Init, false);
            FireEvent(ReplaceEvent.RadioButton_Mode);
        }
    }
}
