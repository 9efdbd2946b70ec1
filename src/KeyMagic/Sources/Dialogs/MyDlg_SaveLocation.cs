/*
 * Shows a modal dialog for choosing a save location: one content panel filled from the
 * SaveLocation layout above OK/Cancel buttons. ShowDlg loads a MyDlgData_SaveLocation before the
 * dialog is built and disposes it after the dialog. On OK, the data's Save is called with the
 * dialog as argument; if it returns false, DialogResult is reset to None, which keeps the modal
 * dialog open. Closing notifies the layout handler before the base close handling.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlg_SaveLocation : MyForm
    {
        #region Controls

        private Panel           m_Panel_Ctrl;
        private Panel           m_Panel_Btn;
        private Button          m_Btn_OK;
        private Button          m_Btn_Cancel;

        #endregion

        #region static ShowDlg

        public static void ShowDlg(IWin32Window Owner)
        {
            using (MyDlgData_SaveLocation Data = new MyDlgData_SaveLocation())
            {
                Data.Load();
                using (MyDlg_SaveLocation Dlg = new MyDlg_SaveLocation(Data))
                {
                    Dlg.ShowDialog(Owner);
                }
            }
        }

        #endregion

        public MyDlg_SaveLocation(MyDlgData_SaveLocation Data)
        : base(Data)
        {
            InitDialog(FormID.SaveLocation, Properties.Resources.Settings_16x16, MyCult.GetStr(StrID.SaveLocation), null, null,
                       m_Btn_OK, m_Btn_Cancel, null, null, null,
                       new MyLayoutHandler(this, new UserCtrlID[] { UserCtrlID.Row1_Col2 }, new Panel[] { m_Panel_Ctrl }, null),
                       LayoutID.SaveLocation);
        }

        public override void OnMyInitComponents()
        {
            m_Panel_Ctrl    = new Panel();
            m_Panel_Btn     = new Panel();
            m_Btn_OK        = new Button();
            m_Btn_Cancel    = new Button();

            SuspendLayout();

            // There is no split container here; the control panel docks straight into the form.
            m_Panel_Ctrl.Dock       = DockStyle.Fill;
            m_Panel_Ctrl.Name       = "m_Panel_Ctrl";

            InitBtnPanel(m_Panel_Btn, m_Btn_OK, StrID.OK, m_Btn_Cancel, 640);

            ClientSize      = new Size(640, 560);
            MinimumSize     = new Size(400, 300);
            StartPosition   = FormStartPosition.CenterParent;
            ShowInTaskbar   = false;
            MinimizeBox     = false;
            Controls.Add(m_Panel_Ctrl);
            Controls.Add(m_Panel_Btn);
            Name            = "MyDlg_SaveLocation";

            // The two buttons are set as p_AcceptBtn and p_CancelBtn.
            p_AcceptBtn     = m_Btn_OK;
            p_CancelBtn     = m_Btn_Cancel;

            ResumeLayout(false);
        }

        public override void OnAcceptBtnClick()
        {
            base.OnAcceptBtnClick();
            // The && short-circuits, so Save is called only when the base accept left OK; a false
            // return cancels the close.
            if (DialogResult == DialogResult.OK && !DataAs<MyDlgData_SaveLocation>().Save(this))
                DialogResult = DialogResult.None;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            p_LayoutHandler.OnClose();
            base.OnFormClosed(e);
        }
    }
}
