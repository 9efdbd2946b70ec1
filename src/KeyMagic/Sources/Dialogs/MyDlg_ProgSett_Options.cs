/*
 * Builds and shows a modal program-settings dialog in which a MyLayoutHandler fills one content
 * panel, starting from LayoutID.SettProg_Options, above a bottom OK/Cancel button strip. ShowDlg
 * creates a MyDlgData_ProgSettCommon, hands it to the dialog, and disposes both when the modal
 * loop ends. The content panel sits in the second half of a split container whose first half is
 * collapsed. When the form closes, the layout handler is notified before the base close handling
 * runs.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlg_ProgSett_Options : MyForm
    {
        #region Controls

        private SplitContainer  m_Split;
        private Panel           m_Panel_Ctrl;
        private Panel           m_Panel_Btn;
        private Button          m_Btn_OK;
        private Button          m_Btn_Cancel;

        #endregion

        #region static ShowDlg

        public static void ShowDlg(IWin32Window Owner)
        {
            // The data block is the outer one, so the dialog is disposed first and the data after
            // it; the dialog result is not checked.
            using (MyDlgData_ProgSettCommon Data = new MyDlgData_ProgSettCommon())
            using (MyDlg_ProgSett_Options Dlg = new MyDlg_ProgSett_Options(Data))
            {
                Dlg.ShowDialog(Owner);
            }
        }

        #endregion

        public MyDlg_ProgSett_Options(MyDlgData_ProgSettCommon Data)
        : base(Data)
        {
            // The buttons and panel passed here are assigned only in OnMyInitComponents; if that
            // has not run yet, null reaches InitDialog. Only the Row1_Col2 slot is mapped, to
            // m_Panel_Ctrl.
            InitDialog(FormID.ProgSett_Options, Properties.Resources.Settings_16x16, MyCult.GetStr(StrID.ProgSett), null, null,
                       m_Btn_OK, m_Btn_Cancel, null, null, null,
                       new MyLayoutHandler(this, new UserCtrlID[] { UserCtrlID.Row1_Col2 }, new Panel[] { m_Panel_Ctrl }, null),
                       LayoutID.SettProg_Options);
        }

        public override void OnMyInitComponents()
        {
            m_Split         = new SplitContainer();
            m_Panel_Ctrl    = new Panel();
            m_Panel_Btn     = new Panel();
            m_Btn_OK        = new Button();
            m_Btn_Cancel    = new Button();

            SuspendLayout();

            m_Panel_Ctrl.Dock       = DockStyle.Fill;
            m_Panel_Ctrl.Name       = "m_Panel_Ctrl";
            m_Split.Dock            = DockStyle.Fill;
            // With Panel1 collapsed, Panel2 and the control panel inside it take the whole split
            // area.
            m_Split.Panel1Collapsed = true;
            m_Split.Panel2.Controls.Add(m_Panel_Ctrl);

            // The width 640 is the same value used for the ClientSize width below.
            InitBtnPanel(m_Panel_Btn, m_Btn_OK, StrID.OK, m_Btn_Cancel, 640);

            ClientSize      = new Size(640, 560);
            MinimumSize     = new Size(400, 300);
            StartPosition   = FormStartPosition.CenterParent;
            ShowInTaskbar   = false;
            MinimizeBox     = false;
            Controls.Add(m_Split);
            Controls.Add(m_Panel_Btn);
            Name            = "MyDlg_ProgSett_Options";

            BindDialogCtrls(m_Split);
            p_AcceptBtn     = m_Btn_OK;
            p_CancelBtn     = m_Btn_Cancel;

            ResumeLayout(false);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The layout handler is notified before base.OnFormClosed raises the FormClosed event.
            p_LayoutHandler.OnClose();
            base.OnFormClosed(e);
        }
    }
}
