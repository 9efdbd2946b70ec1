/*
 * Shows a modal check-for-updates window: one content panel filled from the Update_General layout
 * and a single Close button. The dialog is built for an EnvUser, which it passes to the base form
 * and exposes as p_User. It also keeps a p_Step value, starting at UpdateStep.ReadyFor_Check, that
 * other code can read and change through its public setter. No accept button is given; Close
 * returns DialogResult.Cancel.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlg_Update : MyForm
    {
        #region Controls

        private Panel           m_Panel_Ctrl;
        private Panel           m_Panel_Btn;
        private Button          m_Btn_Close;

        #endregion

        #region static ShowDlg

        public static void ShowDlg(IWin32Window Owner, EnvUser User)
        {
            using (MyDlg_Update Dlg = new MyDlg_Update(User))
            {
                Dlg.ShowDialog(Owner);
            }
        }

        #endregion

        public MyDlg_Update(EnvUser User)
        : base(User)
        {
            // Both properties are set after the base constructor has run, so anything that
            // constructor triggers sees p_User as null and p_Step at its default.
            p_User = User;
            p_Step = UpdateStep.ReadyFor_Check;
            InitDialog(FormID.Update, MyImageResource.GetImage(ImgID.Update_16x16), MyCult.GetStr(StrID.CheckFor_Upd), null, null,
                       null, m_Btn_Close, null, null, null,
                       new MyLayoutHandler(this, new UserCtrlID[] { UserCtrlID.Row1_Col2 }, new Panel[] { m_Panel_Ctrl }, null),
                       LayoutID.Update_General);
        }

        /// <summary>
        /// The setter is private, so only this class can replace the user after construction.
        /// </summary>
        public EnvUser      p_User { get; private set; }
        public UpdateStep   p_Step { get; set; }

        public override void OnMyInitComponents()
        {
            m_Panel_Ctrl    = new Panel();
            m_Panel_Btn     = new Panel();
            m_Btn_Close     = new Button();

            SuspendLayout();

            m_Panel_Ctrl.Dock       = DockStyle.Fill;
            m_Panel_Ctrl.Name       = "m_Panel_Ctrl";

            m_Btn_Close.Anchor      = AnchorStyles.Top | AnchorStyles.Right;
            // 380 + 100 = 480 leaves a 10-pixel margin in the 490-wide button panel; the top-right
            // anchor keeps it at the right edge.
            m_Btn_Close.Location    = new Point(380, 8);
            m_Btn_Close.Size        = new Size(100, 26);
            m_Btn_Close.Text        = MyCult.GetStr(StrID.Close);
            m_Btn_Close.Name        = "m_Btn_Close";
            // DialogResult.Cancel makes a click close the modal dialog.
            m_Btn_Close.DialogResult = DialogResult.Cancel;
            m_Btn_Close.UseVisualStyleBackColor = true;

            m_Panel_Btn.Dock        = DockStyle.Bottom;
            m_Panel_Btn.Size        = new Size(490, 42);
            m_Panel_Btn.Name        = "m_Panel_Btn";
            m_Panel_Btn.Controls.Add(m_Btn_Close);

            ClientSize      = new Size(490, 310);
            StartPosition   = FormStartPosition.CenterParent;
            ShowInTaskbar   = false;
            MinimizeBox     = false;
            Controls.Add(m_Panel_Ctrl);
            Controls.Add(m_Panel_Btn);
            Name            = "MyDlg_Update";

            ResumeLayout(false);
        }
    }
}
