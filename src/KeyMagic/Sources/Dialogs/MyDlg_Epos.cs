using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlg_Epos : MyForm
    {
        #region Controls

        private SplitContainer  m_VerSplit;
        private Panel           m_Panel_Ctrl;
        private Panel           m_Panel_Btn;
        private Button          m_Btn_OK;
        private Button          m_Btn_Cancel;

        #endregion

        #region static ShowDlg

        public static DialogResult ShowDlg(MyGrid Grid)
        {
            // Acts only on the current row, and only if it is a key. Anything else returns Cancel
            // without showing the dialog.
            MyRecMain_Key RecKey = Grid.p_CurrentRow as MyRecMain_Key;
            if (RecKey == null) return DialogResult.Cancel;

            // Protection is checked before the dialog opens, so a protected key is never edited.
            if (MyRecMain_Key.Fld_Epos_ID.IsReadOnly_Protect(RecKey))
            {
                MyDlg_MsgBox.ShowDlg_Protect(Grid.FindForm());
                return DialogResult.Cancel;
            }

            using (MyDlg_Epos Dlg = new MyDlg_Epos(RecKey))
            {
                DialogResult Result = Dlg.ShowDialog(Grid.FindForm());
                // The record is written only on OK with a changed ID. OK with the same ID returns
                // OK without an update.
                if (Result == DialogResult.OK && RecKey.p_EposID != Dlg.p_EposID)
                {
                    RecKey.p_EposID = Dlg.p_EposID;
                    RecKey.UpdateRec();
                    Grid.OnSelChanged();
                    Grid.Refresh();
                }
                return Result;
            }
        }

        #endregion

        public MyRecMain_Key    p_Key       { get; private set; }
        public int              p_EposID    { get; set; }

        public MyDlg_Epos(MyRecMain_Key Key)
        {
            p_Key       = Key;
            // The dialog edits its own copy of the ID. ShowDlg writes it to the record afterwards.
            p_EposID    = Key.p_EposID;
            BindDialogCtrls(m_VerSplit);
            InitDialog(FormID.Epos, MyImageResource.GetImage(ImgID.Epos_16x16), MyCult.GetStr(StrID.Epos), null, null,
                       m_Btn_OK, m_Btn_Cancel, null, null, null,
                       new MyLayoutHandler(this, new UserCtrlID[] { UserCtrlID.Row1_Col2 }, new Panel[] { m_Panel_Ctrl }, null),
                       LayoutID.Epos);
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
            m_VerSplit.Size             = new Size(480, 338);
            m_VerSplit.SplitterDistance = 150;
            m_VerSplit.Name             = "m_VerSplit";
            m_VerSplit.Panel2.Controls.Add(m_Panel_Ctrl);

            InitBtnPanel(m_Panel_Btn, m_Btn_OK, StrID.OK, m_Btn_Cancel, 480);

            ClientSize      = new Size(480, 380);
            MinimumSize     = new Size(400, 300);
            StartPosition   = FormStartPosition.CenterParent;
            ShowInTaskbar   = false;
            MinimizeBox     = false;
            Controls.Add(m_VerSplit);
            Controls.Add(m_Panel_Btn);
            Name            = "MyDlg_Epos";

            p_AcceptBtn     = m_Btn_OK;
            p_CancelBtn     = m_Btn_Cancel;

            ResumeLayout(false);
        }

        /// <summary>
        /// Only validates and checks the privilege. The caller writes the record.
        /// </summary>
        public override void OnAcceptBtnClick()
        {
            DialogResult = DialogResult.None;
            if (!p_LayoutHandler.OnReadData()) return;
            // Checked after reading the data, so the entered values are kept while the privilege
            // message shows.
            if (!MyPrivilege.p_CanChg_Epos)
            {
                MyPrivilege.ShowMsg();
                return;
            }
            DialogResult = DialogResult.OK;
        }
    }
}
