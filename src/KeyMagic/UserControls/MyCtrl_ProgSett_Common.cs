using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Dialogs;

namespace KeyMagic.UserControls
{
    public partial class MyCtrl_ProgSett_Common : MyUserControl
    {
        private MyDlgData_ProgSettCommon p_DlgData
        {
            get { return p_FormDataAs<MyDlgData_ProgSettCommon>(); }
        }

        public MyCtrl_ProgSett_Common(MyUserCtrlInitData InitData)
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
            p_ReadCtrlDataLocked = true;

            myTableLayoutPanel1.Visible = false;

            myLabel_TitleLogin.Text = MyCult.GetStr(StrID.Registration);

            radioButton_WithoutLogin.ForeColor      = MyAppearance.Color_TextForeColor;
            radioButton_WithoutLogin.Font           = MyAppearance.Font_Label;
            radioButton_WithoutLogin.Text           = MyCult.GetStr(StrID.WithoutLogin);

            radioButton_LoginRequired.ForeColor     = MyAppearance.Color_TextForeColor;
            radioButton_LoginRequired.Font          = MyAppearance.Font_Label;
            radioButton_LoginRequired.Text          = MyCult.GetStr(StrID.LoginRequired);

            myTableLayoutPanel1.Visible = true;

            p_ReadCtrlDataLocked = false;
        }

        private bool p_ReadCtrlDataLocked { get; set; }

        public override bool OnReadCtrlData(MyUserControl.ReadReason Reason)
        {
            if (p_ReadCtrlDataLocked) return true;

            DbP_Cluster.Cus_UseLogin = radioButton_LoginRequired.Checked;

            return true;
        }

        public override void OnWriteCtrlData()
        {
            p_ReadCtrlDataLocked = true;

            bool UseLogin = DbP_Cluster.Cus_UseLogin;
            radioButton_WithoutLogin.Checked = UseLogin == false;
            radioButton_LoginRequired.Checked =UseLogin == true;

            p_ReadCtrlDataLocked = false;
        }
    }
}
