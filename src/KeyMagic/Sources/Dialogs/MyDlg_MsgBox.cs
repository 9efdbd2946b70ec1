using System.Drawing;
using System.Media;
using System.Windows.Forms;
using CommonClasses;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlg_MsgBox : MyForm
    {
        private const int MAX_LINES_TEXT = 12;

        #region Controls

        private PictureBox      m_PictureBox;
        private Panel           m_Panel_Img;
        private Panel           m_Panel_Ctrl;
        private Panel           m_Panel_Btn;
        private FlowLayoutPanel m_Flow_Btn;

        #endregion

        #region static ShowDlg

        public static DialogResult ShowDlg_Info(IWin32Window Owner, string Primary, string Secondary, MessageBoxOpt Opt)
        {
            return ShowDlg(Owner, null, SystemIcons.Information.ToBitmap(), Primary, Secondary, Opt);
        }

        public static DialogResult ShowDlg_Warning(IWin32Window Owner, string Primary, string Secondary, MessageBoxOpt Opt)
        {
            return ShowDlg(Owner, null, SystemIcons.Warning.ToBitmap(), Primary, Secondary, Opt);
        }

        public static DialogResult ShowDlg_Warning(IWin32Window Owner, object TextObj)
        {
            return ShowDlg_Warning(Owner, MyCult.GetStr_Obj(TextObj), null, MessageBoxOpt.BtnInfo_OK);
        }

        public static DialogResult ShowDlg_Question(IWin32Window Owner, string Primary, string Secondary, MessageBoxOpt Opt)
        {
            return ShowDlg(Owner, null, SystemIcons.Question.ToBitmap(), Primary, Secondary, Opt);
        }

        public static DialogResult ShowDlg_Print(IWin32Window Owner, string Primary, string Secondary, MessageBoxOpt Opt)
        {
            return ShowDlg(Owner, MyImageResource.GetImage(ImgID.Printer_16x16), SystemIcons.Question.ToBitmap(), Primary, Secondary, Opt);
        }

        public static DialogResult ShowDlg_Protect(IWin32Window Owner)
        {
            return ShowDlg(Owner, MyImageResource.GetImage(ImgID.Locked_16x16), SystemIcons.Warning.ToBitmap(),
                           MyCult.GetStr(StrID.Protection), MyCult.GetStr(StrID.Protection_Msg), MessageBoxOpt.BtnInfo_OK);
        }

        public static DialogResult ShowDlg(IWin32Window Owner, Image TitleImage, Image LargeImage, string Primary, string Secondary, MessageBoxOpt Opt)
        {
            MyDlgData_MsgBox Data = new MyDlgData_MsgBox(Primary, Secondary, ContentAlignment.TopLeft);
            if ((Opt & MessageBoxOpt.Beep) == MessageBoxOpt.Beep) SystemSounds.Beep.Play();
            using (MyDlg_MsgBox Dlg = new MyDlg_MsgBox(Data, TitleImage, LargeImage, Opt))
            {
                return Dlg.ShowDialog(Owner);
            }
        }

        #endregion

        public MyDlg_MsgBox(MyDlgData_MsgBox Data, Image TitleImage, Image LargeImage, MessageBoxOpt Opt)
        : base(Data)
        {
            Button AcceptBtn, CancelBtn;
            _CreateButtons(Opt, out AcceptBtn, out CancelBtn);

            LayoutID LayID = Data.GetSecondaryLines().Count > MAX_LINES_TEXT ? LayoutID.MsgBox_Grid : LayoutID.MsgBox_Text;
            InitDialog(FormID.MessageBox, TitleImage, MyDefines.ProgName, m_PictureBox, LargeImage,
                       AcceptBtn, CancelBtn, null, null,
                       new MyLayoutHandler(this, new UserCtrlID[] { UserCtrlID.Row1_Col2 }, new Panel[] { m_Panel_Ctrl }, null),
                       LayID);
            ActiveControl = AcceptBtn;
        }

        public MyDlgData_MsgBox p_Data { get { return DataAs<MyDlgData_MsgBox>(); } }

        public override void OnMyInitComponents()
        {
            m_PictureBox    = new PictureBox();
            m_Panel_Img     = new Panel();
            m_Panel_Ctrl    = new Panel();
            m_Panel_Btn     = new Panel();
            m_Flow_Btn      = new FlowLayoutPanel();

            SuspendLayout();

            m_PictureBox.Location   = new Point(16, 16);
            m_PictureBox.Size       = new Size(48, 48);
            m_PictureBox.TabStop    = false;
            m_PictureBox.Name       = "m_PictureBox";

            m_Panel_Img.Dock        = DockStyle.Left;
            m_Panel_Img.Width       = 76;
            m_Panel_Img.Name        = "m_Panel_Img";
            m_Panel_Img.Controls.Add(m_PictureBox);

            m_Panel_Ctrl.Dock       = DockStyle.Fill;
            m_Panel_Ctrl.Name       = "m_Panel_Ctrl";

            m_Flow_Btn.Dock          = DockStyle.Fill;
            m_Flow_Btn.FlowDirection = FlowDirection.RightToLeft;
            m_Flow_Btn.Padding       = new Padding(0, 8, 8, 0);
            m_Flow_Btn.WrapContents  = false;
            m_Flow_Btn.Name          = "m_Flow_Btn";

            m_Panel_Btn.Dock        = DockStyle.Bottom;
            m_Panel_Btn.Height      = 46;
            m_Panel_Btn.Name        = "m_Panel_Btn";
            m_Panel_Btn.Controls.Add(m_Flow_Btn);

            ClientSize      = new Size(500, 400);
            StartPosition   = FormStartPosition.CenterParent;
            ShowInTaskbar   = false;
            MinimizeBox     = false;
            MaximizeBox     = false;
            Controls.Add(m_Panel_Ctrl);
            Controls.Add(m_Panel_Img);
            Controls.Add(m_Panel_Btn);
            Name            = "MyDlg_MsgBox";

            ResumeLayout(false);
        }

        private void _CreateButtons(MessageBoxOpt Opt, out Button AcceptBtn, out Button CancelBtn)
        {
            if      ((Opt & MessageBoxOpt.BtnInfo_OK_cancel) == MessageBoxOpt.BtnInfo_OK_cancel)
            {
                Button Cancel = _AddButton(StrID.Cancel, DialogResult.Cancel);
                Button OK     = _AddButton(StrID.OK,     DialogResult.OK);
                AcceptBtn = OK;     CancelBtn = Cancel;
            }
            else if ((Opt & MessageBoxOpt.BtnInfo_ok_CANCEL) == MessageBoxOpt.BtnInfo_ok_CANCEL)
            {
                Button Cancel = _AddButton(StrID.Cancel, DialogResult.Cancel);
                _AddButton(StrID.OK, DialogResult.OK);
                AcceptBtn = Cancel; CancelBtn = Cancel;
            }
            else if ((Opt & MessageBoxOpt.BtnInfo_YES_no) == MessageBoxOpt.BtnInfo_YES_no)
            {
                Button No  = _AddButton(StrID.No,  DialogResult.No);
                Button Yes = _AddButton(StrID.Yes, DialogResult.Yes);
                AcceptBtn = Yes;    CancelBtn = No;
            }
            else if ((Opt & MessageBoxOpt.BtnInfo_YES_no_cancel) == MessageBoxOpt.BtnInfo_YES_no_cancel)
            {
                Button Cancel = _AddButton(StrID.Cancel, DialogResult.Cancel);
                _AddButton(StrID.No, DialogResult.No);
                Button Yes    = _AddButton(StrID.Yes,    DialogResult.Yes);
                AcceptBtn = Yes;    CancelBtn = Cancel;
            }
            else if ((Opt & MessageBoxOpt.BtnInfo_Cancel) == MessageBoxOpt.BtnInfo_Cancel)
            {
                Button Cancel = _AddButton(StrID.Cancel, DialogResult.Cancel);
                AcceptBtn = Cancel; CancelBtn = Cancel;
            }
            else
            {
                Button OK = _AddButton(StrID.OK, DialogResult.OK);
                AcceptBtn = OK;     CancelBtn = OK;
            }
        }

        private Button _AddButton(StrID TextID, DialogResult Result)
        {
            Button Btn = new Button();
            Btn.Size         = new Size(100, 26);
            Btn.Margin       = new Padding(8, 0, 0, 0);
            Btn.Text         = MyCult.GetStr(TextID);
            Btn.Name         = "m_Btn_" + Result.ToString();
            Btn.DialogResult = Result;
            Btn.UseVisualStyleBackColor = true;
            m_Flow_Btn.Controls.Add(Btn);
            return Btn;
        }
    }
}
