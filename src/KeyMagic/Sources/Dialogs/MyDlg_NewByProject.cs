/*
 * Shows a modal dialog for starting a new project. ShowDlg builds a fresh data object, and the
 * constructor places one control panel and the OK/Cancel pair into a single-panel layout. On
 * accept, the base form decides first, then the data object is asked to save, and the dialog stays
 * open when saving fails.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlg_NewByProject : MyForm
    {
        #region Controls

        private Panel           m_Panel_Ctrl;
        private Panel           m_Panel_Btn;
        private Button          m_Btn_OK;
        private Button          m_Btn_Cancel;

        #endregion

        #region static ShowDlg

        /// <summary>
        /// The dialog result is discarded, so a caller learns nothing from this call about whether
        /// a project was created.
        /// </summary>
        public static void ShowDlg(IWin32Window Owner)
        {
            MyDlgData_NewByProject Data = new MyDlgData_NewByProject();
            using (MyDlg_NewByProject Dlg = new MyDlg_NewByProject(Data))
            {
                Dlg.ShowDialog(Owner);
            }
        }

        #endregion

        public MyDlg_NewByProject(MyDlgData_NewByProject Data)
        : base(Data)
        {
            InitDialog(FormID.NewByProject, Properties.Resources.New_16x16, MyCult.GetStr(StrID.NewProj), null, null,
                       m_Btn_OK, m_Btn_Cancel, null, null, null,
                       new MyLayoutHandler(this, new UserCtrlID[] { UserCtrlID.Row1_Col2 }, new Panel[] { m_Panel_Ctrl }, null),
                       LayoutID.NewByProject);
        }

        public override void OnMyInitComponents()
        {
            m_Panel_Ctrl    = new Panel();
            m_Panel_Btn     = new Panel();
            m_Btn_OK        = new Button();
            m_Btn_Cancel    = new Button();

            SuspendLayout();

            m_Panel_Ctrl.Dock       = DockStyle.Fill;
            m_Panel_Ctrl.Name       = "m_Panel_Ctrl";

            InitBtnPanel(m_Panel_Btn, m_Btn_OK, StrID.OK, m_Btn_Cancel, 600);

            ClientSize      = new Size(600, 270);
            MinimumSize     = new Size(450, 250);
            StartPosition   = FormStartPosition.CenterParent;
            ShowInTaskbar   = false;
            MinimizeBox     = false;
            MaximizeBox     = false;
            Controls.Add(m_Panel_Ctrl);
            Controls.Add(m_Panel_Btn);
            Name            = "MyDlg_NewByProject";

            p_AcceptBtn     = m_Btn_OK;
            p_CancelBtn     = m_Btn_Cancel;

            ResumeLayout(false);
        }

        public override void OnAcceptBtnClick()
        {
            base.OnAcceptBtnClick();
            // Save runs only after the base handler has produced OK. If Save returns false, the
            // result is reset to None, which keeps the modal dialog open so the user can correct
            // the input instead of losing it.
            if (DialogResult == DialogResult.OK && !DataAs<MyDlgData_NewByProject>().Save(this))
                DialogResult = DialogResult.None;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The layout handler is told about the close before the base close handling runs.
            p_LayoutHandler.OnClose();
            base.OnFormClosed(e);
        }
    }
}
