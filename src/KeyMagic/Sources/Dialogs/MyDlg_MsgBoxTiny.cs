/*
 * Shows short messages in the compact form; all ShowDlg_ helpers fill in title, icon and button
 * flags and call the general ShowDlg. That method turns the MessageBoxTinyOpt flags into a text
 * alignment, a large icon and an optional beep. It then converts the title and text objects to
 * strings and shows the form. The constructor builds the buttons from the same flags and hides the
 * icon panel when there is no icon.
 */
using System.Drawing;
using System.Media;
using System.Windows.Forms;
using CommonClasses;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlg_MsgBoxTiny : MyDlg_MsgBoxBase
    {
        #region static ShowDlg

        public static DialogResult ShowDlg_Info(IWin32Window Owner, object TextObj)
        {
            // Default info box: Info as title, the information icon, one OK button.
            return ShowDlg(Owner, null, StrID.Info, TextObj, MessageBoxTinyOpt.Info | MessageBoxTinyOpt.BtnInfo_OK);
        }

        public static DialogResult ShowDlg_Info(IWin32Window Owner, object TextObj, MessageBoxTinyOpt Opt)
        {
            // Info is combined with the caller's flags. The icon is therefore the information icon
            // unless Opt also contains Warning, which ShowDlg checks first.
            return ShowDlg(Owner, null, StrID.Info, TextObj, MessageBoxTinyOpt.Info | Opt);
        }

        public static DialogResult ShowDlg_Info(IWin32Window Owner, object TitleObj, object TextObj)
        {
            return ShowDlg(Owner, null, TitleObj, TextObj, MessageBoxTinyOpt.Info | MessageBoxTinyOpt.BtnInfo_OK);
        }

        public static DialogResult ShowDlg_Warning(IWin32Window Owner, object TextObj)
        {
            // Warnings are titled with the program name instead of a string ID.
            return ShowDlg(Owner, null, MyDefines.ProgName, TextObj, MessageBoxTinyOpt.Warning | MessageBoxTinyOpt.BtnInfo_OK);
        }

        public static DialogResult ShowDlg_WarningBeep(IWin32Window Owner, object TextObj)
        {
            // Same as ShowDlg_Warning, plus a beep before the form appears.
            return ShowDlg(Owner, null, MyDefines.ProgName, TextObj, MessageBoxTinyOpt.Warning | MessageBoxTinyOpt.Beep | MessageBoxTinyOpt.BtnInfo_OK);
        }

        public static DialogResult ShowDlg(IWin32Window Owner, Image TitleImage, object TitleObj, object TextObj, MessageBoxTinyOpt Opt)
        {
            ContentAlignment TextAlign = ContentAlignment.TopLeft;
            // Top-center is checked before middle-center; with neither flag, the text stays
            // top-left.
            if      ((Opt & MessageBoxTinyOpt.TextAligne_TopCenter)    == MessageBoxTinyOpt.TextAligne_TopCenter)    TextAlign = ContentAlignment.TopCenter;
            else if ((Opt & MessageBoxTinyOpt.TextAligne_MiddleCenter) == MessageBoxTinyOpt.TextAligne_MiddleCenter) TextAlign = ContentAlignment.MiddleCenter;

            Image LargeImage = null;
            // Warning wins over Info. With neither flag, LargeImage stays null and the constructor
            // hides the image panel.
            if      ((Opt & MessageBoxTinyOpt.Warning) == MessageBoxTinyOpt.Warning) LargeImage = SystemIcons.Warning.ToBitmap();
            else if ((Opt & MessageBoxTinyOpt.Info)    == MessageBoxTinyOpt.Info)    LargeImage = SystemIcons.Information.ToBitmap();

            if ((Opt & MessageBoxTinyOpt.Beep) == MessageBoxTinyOpt.Beep) SystemSounds.Beep.Play();

            // Only the primary text is set; the compact form gets no secondary text.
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
            // Buttons are created before InitDialog, which receives the accept and cancel buttons.
            _CreateButtons(Opt, out AcceptBtn, out CancelBtn);

            // Hiding the left panel lets the fill panel use the whole width when there is no icon.
            m_Panel_Img.Visible = LargeImage != null;
            InitDialog(FormID.MessageBoxTiny, TitleImage, Title, m_PictureBox, LargeImage,
                       AcceptBtn, CancelBtn, null, null,
                       new MyLayoutHandler(this, new UserCtrlID[] { UserCtrlID.Row1_Col2 }, new Panel[] { m_Panel_Ctrl }, null),
                       LayoutID.MsgBoxTiny_Text);
            // Initial focus goes to the accept button.
            ActiveControl = AcceptBtn;
        }

        /// <summary>
        /// True selects the compact sizes in MyDlg_MsgBoxBase.
        /// </summary>
        protected override bool p_IsTiny { get { return true; } }

        private void _CreateButtons(MessageBoxTinyOpt Opt, out Button AcceptBtn, out Button CancelBtn)
        {
            // The first flag set whose bits are all present wins, so the check order matters if
            // values share bits. Buttons flow right to left, so this branch shows OK, then Cancel.
            if      ((Opt & MessageBoxTinyOpt.BtnInfo_OK_cancel) == MessageBoxTinyOpt.BtnInfo_OK_cancel)
            {
                Button Cancel = AddButton(StrID.Cancel, DialogResult.Cancel);
                Button OK     = AddButton(StrID.OK,     DialogResult.OK);
                AcceptBtn = OK;     CancelBtn = Cancel;
            }
            else if ((Opt & MessageBoxTinyOpt.BtnInfo_ok_CANCEL) == MessageBoxTinyOpt.BtnInfo_ok_CANCEL)
            {
                Button Cancel = AddButton(StrID.Cancel, DialogResult.Cancel);
                AddButton(StrID.OK, DialogResult.OK);
                // Cancel is the accept button here, but clicking OK still closes with OK.
                AcceptBtn = Cancel; CancelBtn = Cancel;
            }
            else if ((Opt & MessageBoxTinyOpt.BtnInfo_YES_no_cancel) == MessageBoxTinyOpt.BtnInfo_YES_no_cancel)
            {
                Button Cancel = AddButton(StrID.Cancel, DialogResult.Cancel);
                AddButton(StrID.No, DialogResult.No);
                Button Yes    = AddButton(StrID.Yes,    DialogResult.Yes);
                // Shown as Yes, No, Cancel; Yes is the accept button and Cancel the cancel button.
                AcceptBtn = Yes;    CancelBtn = Cancel;
            }
            else if ((Opt & MessageBoxTinyOpt.BtnYes_NO_Cancel) == MessageBoxTinyOpt.BtnYes_NO_Cancel)
            {
                Button Cancel = AddButton(StrID.Cancel, DialogResult.Cancel);
                Button No     = AddButton(StrID.No,     DialogResult.No);
                AddButton(StrID.Yes, DialogResult.Yes);
                // The same three buttons, but No becomes the accept button.
                AcceptBtn = No;     CancelBtn = Cancel;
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
