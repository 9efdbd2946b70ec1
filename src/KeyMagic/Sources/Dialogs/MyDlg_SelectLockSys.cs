using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Dialogs
{
    /// <summary>
    /// Picks a lock system, starting with the current one preselected.
    /// </summary>
    public class MyDlg_SelectLockSys : MyForm
    {
        #region Controls

        private SplitContainer  m_VerSplit;
        private Panel           m_Panel_Ctrl;
        private Panel           m_Panel_Btn;
        private Button          m_Btn_OK;
        private Button          m_Btn_Cancel;

        #endregion

        #region static ShowDlg

        /// <summary>
        /// Returns null on cancel or when nothing is selected. With NullIfUnchanged it also returns
        /// null when the selected ID equals the current ID, so null means there is nothing to
        /// change.
        /// </summary>
        public static MyRecMain_LockSys ShowDlg(IWin32Window Owner, MyRecMain_LockSys Current, bool NullIfUnchanged)
        {
            using (MyDlg_SelectLockSys Dlg = new MyDlg_SelectLockSys(Current))
            {
                if (Dlg.ShowDialog(Owner) != DialogResult.OK || Dlg.p_Selected == null) return null;
                // Compared by ID, not by reference.
                if (NullIfUnchanged && Current != null && Current.p_ID == Dlg.p_Selected.p_ID) return null;
                return Dlg.p_Selected;
            }
        }

        #endregion

        public MyRecMain_LockSys p_Selected { get; set; }

        public MyDlg_SelectLockSys(MyRecMain_LockSys Current)
        {
            // Current may be null, and then nothing is preselected.
            p_Selected = Current;
            BindDialogCtrls(m_VerSplit);
            InitDialog(FormID.SelectLockSys, MyImageResource.GetImage(ImgID.LockSysLeft_16x16), MyCult.GetStr(StrID.LockSys_p), null, null,
                       m_Btn_OK, m_Btn_Cancel, null, null, null,
                       new MyLayoutHandler(this, new UserCtrlID[] { UserCtrlID.Row1_Col2 }, new Panel[] { m_Panel_Ctrl }, null),
                       LayoutID.Select_LockSys);
        }

        public override void OnMyInitComponents()
        {
            m_VerSplit      = new SplitContainer();
            m_Panel_Ctrl    = new Panel();
            m_Panel_Btn     = new Panel();
            m_Btn_OK        = new Button();
            m_Btn_Cancel    = new Button();

            SuspendLayout();

            m_Panel_Ctrl.Dock       = DockStyle.Fill;
            m_Panel_Ctrl.Name       = "m_Panel_Ctrl";

            m_VerSplit.Dock             = DockStyle.Fill;
            m_VerSplit.Orientation      = Orientation.Vertical;
            m_VerSplit.Size             = new Size(600, 378);
            m_VerSplit.SplitterDistance = 150;
            m_VerSplit.Name             = "m_VerSplit";
            m_VerSplit.Panel2.Controls.Add(m_Panel_Ctrl);

            InitBtnPanel(m_Panel_Btn, m_Btn_OK, StrID.OK, m_Btn_Cancel, 600);

            ClientSize      = new Size(600, 420);
            MinimumSize     = new Size(400, 300);
            StartPosition   = FormStartPosition.CenterParent;
            ShowInTaskbar   = false;
            MinimizeBox     = false;
            Controls.Add(m_VerSplit);
            Controls.Add(m_Panel_Btn);
            Name            = "MyDlg_SelectLockSys";

            p_AcceptBtn     = m_Btn_OK;
            p_CancelBtn     = m_Btn_Cancel;

            ResumeLayout(false);
        }

        public override void OnAcceptBtnClick()
        {
            // The dialog stays open unless the input reads successfully and a lock system is
            // selected.
            DialogResult = (p_LayoutHandler.OnReadData() && p_Selected != null) ? DialogResult.OK : DialogResult.None;
        }
    }
}
