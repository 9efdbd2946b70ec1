/*
 * Replaces the standard message box with the program's own form. The typed ShowDlg_ helpers pick a
 * large system icon and an optional title image, then call the general ShowDlg. That method wraps
 * the texts in MyDlgData_MsgBox, optionally beeps and shows the form. The constructor builds the
 * button set from the MessageBoxOpt flags and chooses a text or a grid layout by the number of
 * secondary lines.
 */
using System.Drawing;
using System.Media;
using System.Windows.Forms;
using CommonClasses;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlg_MsgBox : MyDlg_MsgBoxBase
    {
        /// <summary>
        /// Secondary texts with more lines than this are shown in a grid layout instead of plain
        /// text.
        /// </summary>
        private const int MAX_LINES_TEXT = 12;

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
            // Converts any text object through MyCult.GetStr_Obj and shows it without secondary
            // text and with a single OK button.
            return ShowDlg_Warning(Owner, MyCult.GetStr_Obj(TextObj), null, MessageBoxOpt.BtnInfo_OK);
        }

        public static DialogResult ShowDlg_Question(IWin32Window Owner, string Primary, string Secondary, MessageBoxOpt Opt)
        {
            return ShowDlg(Owner, null, SystemIcons.Question.ToBitmap(), Primary, Secondary, Opt);
        }

        public static DialogResult ShowDlg_Print(IWin32Window Owner, string Primary, string Secondary, MessageBoxOpt Opt)
        {
            // Print and protection boxes add a small title image; the large icon is still a system
            // icon.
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
            // The beep plays before the form is created, so it sounds before the dialog appears.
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
            // Buttons are created before InitDialog, which receives the accept and cancel buttons.
            _CreateButtons(Opt, out AcceptBtn, out CancelBtn);

            // For example, 13 secondary lines give MsgBox_Grid, while 12 or fewer give
            // MsgBox_Text.
            LayoutID LayID = Data.GetSecondaryLines().Count > MAX_LINES_TEXT ? LayoutID.MsgBox_Grid : LayoutID.MsgBox_Text;
            InitDialog(FormID.MessageBox, TitleImage, MyDefines.ProgName, m_PictureBox, LargeImage,
                       AcceptBtn, CancelBtn, null, null,
                       new MyLayoutHandler(this, new UserCtrlID[] { UserCtrlID.Row1_Col2 }, new Panel[] { m_Panel_Ctrl }, null),
                       LayID);
            // Initial focus goes to the accept button.
            ActiveControl = AcceptBtn;
        }

        /// <summary>
        /// False selects the larger sizes in MyDlg_MsgBoxBase.
        /// </summary>
        protected override bool p_IsTiny { get { return false; } }

        private void _CreateButtons(MessageBoxOpt Opt, out Button AcceptBtn, out Button CancelBtn)
        {
            // The tests run in this order and the first one whose bits are all set wins, so the
            // order matters if flag values share bits. Buttons flow right to left, so the first
            // one added is rightmost; this branch shows OK, then Cancel, from left to right.
            if      ((Opt & MessageBoxOpt.BtnInfo_OK_cancel) == MessageBoxOpt.BtnInfo_OK_cancel)
            {
                Button Cancel = AddButton(StrID.Cancel, DialogResult.Cancel);
                Button OK     = AddButton(StrID.OK,     DialogResult.OK);
                AcceptBtn = OK;     CancelBtn = Cancel;
            }
            else if ((Opt & MessageBoxOpt.BtnInfo_ok_CANCEL) == MessageBoxOpt.BtnInfo_ok_CANCEL)
            {
                // Cancel is the accept button here. The OK button is not kept in a variable, but
                // clicking it still closes with OK.
                Button Cancel = AddButton(StrID.Cancel, DialogResult.Cancel);
                AddButton(StrID.OK, DialogResult.OK);
                AcceptBtn = Cancel; CancelBtn = Cancel;
            }
            else if ((Opt & MessageBoxOpt.BtnInfo_YES_no) == MessageBoxOpt.BtnInfo_YES_no)
            {
                Button No  = AddButton(StrID.No,  DialogResult.No);
                Button Yes = AddButton(StrID.Yes, DialogResult.Yes);
                AcceptBtn = Yes;    CancelBtn = No;
            }
            else if ((Opt & MessageBoxOpt.BtnInfo_YES_no_cancel) == MessageBoxOpt.BtnInfo_YES_no_cancel)
            {
                // Shown as Yes, No, Cancel from left to right; No acts only through its own
                // DialogResult.
                Button Cancel = AddButton(StrID.Cancel, DialogResult.Cancel);
                AddButton(StrID.No, DialogResult.No);
                Button Yes    = AddButton(StrID.Yes,    DialogResult.Yes);
                AcceptBtn = Yes;    CancelBtn = Cancel;
            }
            else if ((Opt & MessageBoxOpt.BtnInfo_Cancel) == MessageBoxOpt.BtnInfo_Cancel)
            {
                // A lone Cancel button serves as both accept and cancel.
                Button Cancel = AddButton(StrID.Cancel, DialogResult.Cancel);
                AcceptBtn = Cancel; CancelBtn = Cancel;
            }
            else
            {
                // When no button flag matches, a single OK button takes both roles.
                Button OK = AddButton(StrID.OK, DialogResult.OK);
                AcceptBtn = OK;     CancelBtn = OK;
            }
        }
    }
}
