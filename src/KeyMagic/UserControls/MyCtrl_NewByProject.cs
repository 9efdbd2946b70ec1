/*
 * A dialog page for creating a new project from an existing one. Two file boxes with browse
 * buttons pick the source project and the new file name. Two radio buttons choose between using
 * the source as a template and copying its records. OnWriteCtrlData moves the
 * MyDlgData_NewByProject values into the controls, and OnReadCtrlData moves them back, trimming
 * both paths.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.Dialogs;

namespace KeyMagic.UserControls
{
    public partial class MyCtrl_NewByProject : MyUserControl
    {
        private MyDlgData_NewByProject p_DlgData
        {
            get { return p_FormDataAs<MyDlgData_NewByProject>(); }
        }

        public MyCtrl_NewByProject(MyUserCtrlInitData InitData)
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
            myLabel_Title.Text = MyCult.GetStr(StrID.NewProj);
            myLabel_Source.Text = MyCult.GetStr(StrID.ExistingProject);
            myLabel_FileName.Text = MyCult.GetStr(StrID.NewProject);

            // Each browse button passes the box's current text to its file dialog as the starting
            // path.
            myTextBox_Source.SetBtnInfo_Custom(Properties.Resources.OpenDlg_16x16, MyCult.GetStr(StrID.Select_File), OnSourceBtnClick, null);
            myTextBox_FileName.SetBtnInfo_Custom(Properties.Resources.OpenDlg_16x16, MyCult.GetStr(StrID.Select_File), OnFileNameBtnClick, null);

            radioButton_Template.ForeColor = radioButton_CopyRecords.ForeColor = MyAppearance.Color_TextForeColor;
            radioButton_Template.Font = radioButton_CopyRecords.Font = MyAppearance.Font_Label;
            radioButton_Template.Text = MyCult.GetStr(StrID.ProjAsTemplate);
            radioButton_CopyRecords.Text = MyCult.GetStr(StrID.CopyRecords);
        }

        private void OnSourceBtnClick(MyTextBox mtb, object Param)
        {
            string FileName = MyMainAction.OpenFileDlg(PathIndex.Lru_NewOrOpenOrSave, StrID.ExistingProject, StrID.DlgFilter_Open_Proj, mtb.p_TextBox.Text);
            // A cancelled or blank dialog result leaves the existing path as it was.
            if (!string.IsNullOrWhiteSpace(FileName))
            {
                mtb.p_TextBox.Text = FileName;
            }
        }

        private void OnFileNameBtnClick(MyTextBox mtb, object Param)
        {
            string FileName = MyMainAction.SaveFileDlg(PathIndex.Lru_NewOrOpenOrSave, StrID.ProjectNew, StrID.DlgFilter_New, mtb.p_TextBox.Text);
            if (!string.IsNullOrWhiteSpace(FileName))
            {
                mtb.p_TextBox.Text = FileName;
            }
        }

        public override void OnWriteCtrlData()
        {
            MyDlgData_NewByProject Data = p_DlgData;
            myTextBox_Source.p_TextBox.Text = Data.p_SourceFileName;
            myTextBox_FileName.p_TextBox.Text = Data.p_FileName;
            radioButton_CopyRecords.Checked = Data.p_CopyRecords;
            // Both radios are set from one flag, so exactly one of them is checked.
            radioButton_Template.Checked = !Data.p_CopyRecords;
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            MyDlgData_NewByProject Data = p_DlgData;
            // Surrounding whitespace is trimmed, and an empty box is stored as an empty string.
            Data.p_SourceFileName = myTextBox_Source.p_TextBox.Text.Trim();
            Data.p_FileName = myTextBox_FileName.p_TextBox.Text.Trim();
            Data.p_CopyRecords = radioButton_CopyRecords.Checked;
            // Accepts the input in every case, with no check on the paths.
            return true;
        }
    }
}
