using System.Drawing;
using System.Media;
using System.Windows.Forms;
using CommonClasses;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlg_MsgBoxTiny : MyForm
    {
        #region Controls

        private PictureBox      m_PictureBox;
        private Panel           m_Panel_Img;
        private Panel           m_Panel_Ctrl;
        private Panel           m_Panel_Btn;
        private FlowLayoutPanel m_Flow_Btn;

        #endregion

        #region static ShowDlg

        public static DialogResult ShowDlg_Info(IWin32Window Owner, object TextObj)
        {
            return ShowDlg(Owner, null, StrID.Info, TextObj, MessageBoxTinyOpt.Info | MessageBoxTinyOpt.BtnInfo_OK);
        }

        public static DialogResult ShowDlg_Info(IWin32Window Owner, object TextObj, MessageBoxTinyOpt Opt)
        {
            return ShowDlg(Owner, null, StrID.Info, TextObj, MessageBoxTinyOpt.Info | Opt);
        }

        public static DialogResult ShowDlg_Info(IWin32Window Owner, object TitleObj, object TextObj)
        {
            return ShowDlg(Owner, null, TitleObj, TextObj, MessageBoxTinyOpt.Info | MessageBoxTinyOpt.BtnInfo_OK);
        }

        public static DialogResult ShowDlg_Warning(IWin32Window Owner, object TextObj)
        {
            return ShowDlg(Owner, null, MyDefines.ProgName, TextObj, MessageBoxTinyOpt.Warning | MessageBoxTinyOpt.BtnInfo_OK);
        }

        public static DialogResult ShowDlg_WarningBeep(IWin32Window Owner, object TextObj)
        {
            return ShowDlg(Owner, null, MyDefines.ProgName, TextObj, MessageBoxTinyOpt.Warning | MessageBoxTinyOpt.Beep | MessageBoxTinyOpt.BtnInfo_OK);
        }

        public static DialogResult ShowDlg(IWin32Window Owner, Image TitleImage, object TitleObj, object TextObj, MessageBoxTinyOpt Opt)
        {
            ContentAlignment TextAlign = ContentAlignment.TopLeft;
            if      ((Opt & MessageBoxTinyOpt.TextAligne_TopCenter)    == MessageBoxTinyOpt.TextAligne_TopCenter)    TextAlign = ContentAlignment.TopCenter;
            else if ((Opt & MessageBoxTinyOpt.TextAligne_MiddleCenter) == MessageBoxTinyOpt.TextAligne_MiddleCenter) TextAlign = ContentAlignment.MiddleCenter;

            Image LargeImage = null;
            if      ((Opt & MessageBoxTinyOpt.Warning) == MessageBoxTinyOpt.Warning) LargeImage = SystemIcons.Warning.ToBitmap();
            else if ((Opt & MessageBoxTinyOpt.Info)    == MessageBoxTinyOpt.Info)    LargeImage = SystemIcons.Information.ToBitmap();

            if ((Opt & MessageBoxTinyOpt.Beep) == MessageBoxTinyOpt.Beep) SystemSounds.Beep.Play();

            MyDlgData_MsgBox Data = new MyDlgData_MsgBox(MyCult.GetStr_Obj(TextObj), null, TextAlign);
            using (MyDlg_MsgBoxTiny Dlg = new MyDlg_MsgBoxTiny(Data, TitleImage, MyCult.GetStr_Obj(TitleObj), LargeImage, Opt))
            {
                return Dlg.ShowDialog(Owner);
            }
        }

        #endregion

        public MyDlg_MsgBoxTiny(MyDlgData_MsgBox Data, Image TitleImage, string Title, Image LargeImage, MessageBoxTinyOpt Opt)
        : base(Data)
        {
            Button AcceptBtn, CancelBtn;
            _CreateButtons(Opt, out AcceptBtn, out CancelBtn);

            m_Panel_Img.Visible = LargeImage != null;
            InitDialog(FormID.MessageBoxTiny, TitleImage, Title, m_PictureBox, LargeImage,
                       AcceptBtn, CancelBtn, null, null,
                       new MyLayoutHandler(this, new UserCtrlID[] { UserCtrlID.Row1_Col2 }, new Panel[] { m_Panel_Ctrl }, null),
                       LayoutID.MsgBoxTiny_Text);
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

            m_PictureBox.Location   = new Point(12, 12);
            m_PictureBox.Size       = new Size(32, 32);
            m_PictureBox.TabStop    = false;
            m_PictureBox.Name       = "m_PictureBox";

            m_Panel_Img.Dock        = DockStyle.Left;
            m_Panel_Img.Width       = 56;
            m_Panel_Img.Name        = "m_Panel_Img";
            m_Panel_Img.Controls.Add(m_PictureBox);

            m_Panel_Ctrl.Dock       = DockStyle.Fill;
            m_Panel_Ctrl.Name       = "m_Panel_Ctrl";

            m_Flow_Btn.Dock          = DockStyle.Fill;
            m_Flow_Btn.FlowDirection = FlowDirection.RightToLeft;
            m_Flow_Btn.Padding       = new Padding(0, 6, 8, 0);
            m_Flow_Btn.WrapContents  = false;
            m_Flow_Btn.Name          = "m_Flow_Btn";

            m_Panel_Btn.Dock        = DockStyle.Bottom;
            m_Panel_Btn.Height      = 42;
            m_Panel_Btn.Name        = "m_Panel_Btn";
            m_Panel_Btn.Controls.Add(m_Flow_Btn);

            ClientSize      = new Size(400, 200);
            StartPosition   = FormStartPosition.CenterParent;
            ShowInTaskbar   = false;
            MinimizeBox     = false;
            MaximizeBox     = false;
            Controls.Add(m_Panel_Ctrl);
            Controls.Add(m_Panel_Img);
            Controls.Add(m_Panel_Btn);
            Name            = "MyDlg_MsgBoxTiny";

            ResumeLayout(false);
        }

        private void _CreateButtons(MessageBoxTinyOpt Opt, out Button AcceptBtn, out Button CancelBtn)
        {
            if      ((Opt & MessageBoxTinyOpt.BtnInfo_OK_cancel) == MessageBoxTinyOpt.BtnInfo_OK_cancel)
            {
                Button Cancel = _AddButton(StrID.Cancel, DialogResult.Cancel);
                Button OK     = _AddButton(StrID.OK,     DialogResult.OK);
                AcceptBtn = OK;     CancelBtn = Cancel;
            }
            else if ((Opt & MessageBoxTinyOpt.BtnInfo_ok_CANCEL) == MessageBoxTinyOpt.BtnInfo_ok_CANCEL)
            {
                Button Cancel = _AddButton(StrID.Cancel, DialogResult.Cancel);
                _AddButton(StrID.OK, DialogResult.OK);
                AcceptBtn = Cancel; CancelBtn = Cancel;
            }
            else if ((Opt & MessageBoxTinyOpt.BtnInfo_YES_no_cancel) == MessageBoxTinyOpt.BtnInfo_YES_no_cancel)
            {
                Button Cancel = _AddButton(StrID.Cancel, DialogResult.Cancel);
                _AddButton(StrID.No, DialogResult.No);
                Button Yes    = _AddButton(StrID.Yes,    DialogResult.Yes);
                AcceptBtn = Yes;    CancelBtn = Cancel;
            }
            else if ((Opt & MessageBoxTinyOpt.BtnYes_NO_Cancel) == MessageBoxTinyOpt.BtnYes_NO_Cancel)
            {
                Button Cancel = _AddButton(StrID.Cancel, DialogResult.Cancel);
                Button No     = _AddButton(StrID.No,     DialogResult.No);
                _AddButton(StrID.Yes, DialogResult.Yes);
                AcceptBtn = No;     CancelBtn = Cancel;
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
            Btn.Size         = new Size(90, 26);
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
