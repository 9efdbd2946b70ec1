using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlg_Article : MyForm
    {
        #region Controls

        private SplitContainer  m_VerSplit;
        private Panel           m_Panel_Ctrl;
        private Panel           m_Panel_Btn;
        private Button          m_Btn_OK;
        private Button          m_Btn_Cancel;

        #endregion

        #region static ShowDlg

        public static DialogResult ShowDlg(IWin32Window Owner, MyGrid Grid)
        {
            // The data is built from the grid selection before the dialog opens, and both are
            // disposed when this method returns.
            using (MyDlgData_Article Data = new MyDlgData_Article(Grid))
            using (MyDlg_Article Dlg = new MyDlg_Article(Data))
            {
                DialogResult Result = Dlg.ShowDialog(Owner);
                // The grid is refreshed only on OK. Cancel leaves the rows untouched.
                if (Result == DialogResult.OK)
                {
                    Grid.OnSelChanged();
                    Grid.Refresh();
                }
                return Result;
            }
        }

        #endregion

        public MyDlgData_Article p_Data { get { return DataAs<MyDlgData_Article>(); } }

        public MyDlg_Article(MyDlgData_Article Data)
        : base(Data)
        {
            BindDialogCtrls(m_VerSplit);
            // The form ID and icon follow whether the first selected row is a key or a cylinder.
            InitDialog(Data.m_IsKey ? FormID.KeyArticle : FormID.CylArticle, MyImageResource.GetImage(Data.m_IsKey ? ImgID.KeyArticle_16x16 : ImgID.CylArticle_16x16), MyCult.GetStr(StrID.Article_p), null, null,
                       m_Btn_OK, m_Btn_Cancel, null, null, null,
                       new MyLayoutHandler(this, new UserCtrlID[] { UserCtrlID.Row1_Col2 }, new Panel[] { m_Panel_Ctrl }, null),
                       LayoutID.Article_General);
        }

        public override void OnMyInitComponents()
        {
            m_VerSplit      = new SplitContainer();
            m_Panel_Ctrl    = new Panel();
            m_Panel_Btn     = new Panel();
            m_Btn_OK        = new Button();
            m_Btn_Cancel    = new Button();

            // Layout is batched until ResumeLayout. Passing false skips the immediate layout pass.
            SuspendLayout();

            m_Panel_Ctrl.Dock       = DockStyle.Fill;
            m_Panel_Ctrl.Name       = "m_Panel_Ctrl";

            m_VerSplit.Dock             = DockStyle.Fill;
            m_VerSplit.Orientation      = Orientation.Vertical;
            m_VerSplit.Size             = new Size(600, 398);
            m_VerSplit.SplitterDistance = 150;
            m_VerSplit.Name             = "m_VerSplit";
            m_VerSplit.Panel2.Controls.Add(m_Panel_Ctrl);

            InitBtnPanel(m_Panel_Btn, m_Btn_OK, StrID.OK, m_Btn_Cancel, 600);

            ClientSize      = new Size(600, 440);
            MinimumSize     = new Size(400, 300);
            StartPosition   = FormStartPosition.CenterParent;
            ShowInTaskbar   = false;
            MinimizeBox     = false;
            // The Fill split is added before the button panel. WinForms docks later-added controls
            // first, so the split takes only the space the others leave.
            Controls.Add(m_VerSplit);
            Controls.Add(m_Panel_Btn);
            Name            = "MyDlg_Article";

            p_AcceptBtn     = m_Btn_OK;
            p_CancelBtn     = m_Btn_Cancel;

            ResumeLayout(false);
        }

        public override void OnAcceptBtnClick()
        {
            // Reset to None so every early return keeps the dialog open. OK is set only after the
            // rows are saved.
            DialogResult = DialogResult.None;
            if (!p_LayoutHandler.OnReadData()) return;
            // The privilege check applies only to module tables. Other tables skip it.
            if (p_Data.m_Tbl is MyTblMain_Module && !MyPrivilege.CanEditRec((MyTblMain_Module)p_Data.m_Tbl))
            {
                MyPrivilege.ShowMsg();
                return;
            }
            // A single protected row blocks saving for the whole selection.
            if (DbM.IsProtected_AnyRec(p_Data.m_Rows))
            {
                MyDlg_MsgBox.ShowDlg_Protect(this);
                return;
            }
            p_Data.OnSave();
            DialogResult = DialogResult.OK;
        }
    }
}
