/*
 * A dialog page for choosing what a project opens with: either a template from one combo box or a
 * user record from another, selected by two radio buttons. OnWriteCtrlData fills both combo boxes
 * and checks the radio that matches the current template reference. OnRadioChanged keeps only the
 * checked radio's combo box enabled. OnReadCtrlData stores the choice in its own field and in
 * p_TemplateRef.
 */
using System;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.UserControls
{
    public partial class MyCtrl_OpenProj : MyUserControl
    {
        private MyDlgData_OpenProj p_DlgData
        {
            get { return p_FormDataAs<MyDlgData_OpenProj>(); }
        }

        public MyCtrl_OpenProj(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            InitializeComponent();
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnInitCtrls()
        {
            myLabel_Title.Text = MyCult.GetStr(StrID.OpenProj_Msg1);
            myLabel_Msg.Text = MyCult.GetStr(StrID.OpenProj_Msg2);

            radioButton_Template.ForeColor = radioButton_User.ForeColor = MyAppearance.Color_TextForeColor;
            radioButton_Template.Font = radioButton_User.Font = MyAppearance.Font_Label;
            radioButton_Template.Text = MyCult.GetStr(StrID.NewProj_Priv);
            radioButton_User.Text = MyCult.GetStr(StrID.NewProj_Proj);

            radioButton_Template.CheckedChanged += OnRadioChanged;
            radioButton_User.CheckedChanged += OnRadioChanged;
        }

        private void OnRadioChanged(object sender, EventArgs e)
        {
            myComboBox_Template.p_Enabled = radioButton_Template.Checked;
            myComboBox_User.p_Enabled = radioButton_User.Checked;
        }

        public override void OnWriteCtrlData()
        {
            MyDlgData_OpenProj Data = p_DlgData;
            myLabel_FileName.Text = Data.p_FileName;
            myComboBox_Template.AddList(Data.p_ComboBox_Templates, Data.p_SelTemplate_Light);
            myComboBox_User.AddList(Data.p_ComboBox_Users, Data.p_SelUser);
            // With no user entries the user radio is disabled, leaving only the template choice.
            radioButton_User.Enabled = Data.p_ComboBox_Users.Count > 0;
            // A user record as the current reference checks the user radio; anything else,
            // including null, checks the template radio.
            if (Data.p_TemplateRef is MyRecMain_User)
                radioButton_User.Checked = true;
            else
                radioButton_Template.Checked = true;
            // Called directly because setting Checked raises CheckedChanged only when the value
            // actually changes. Without this call, a radio that was already checked would leave
            // the combo boxes' enabled state out of step.
            OnRadioChanged(this, EventArgs.Empty);
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            MyDlgData_OpenProj Data = p_DlgData;
            if (radioButton_User.Checked)
            {
                Data.p_SelUser = myComboBox_User.SelectedItemValueAs<MyRecMain_User>();
                Data.p_TemplateRef = Data.p_SelUser;
            }
            else
            {
                Data.p_SelTemplate_Light = myComboBox_Template.SelectedItemValueAs<MyRecProgSett_Template_Light>();
                Data.p_TemplateRef = Data.p_SelTemplate_Light;
            }
            // Returns false when the active combo box has no selected item of the expected type.
            return Data.p_TemplateRef != null;
        }
    }
}
