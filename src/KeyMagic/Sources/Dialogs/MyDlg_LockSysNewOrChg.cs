using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Dialogs
{
    /// <summary>
    /// Creates or edits one lock system. The entered number and description reach Data.m_LockSys
    /// only when OK is accepted.
    /// </summary>
    public class MyDlg_LockSysNewOrChg : MyForm
    {
        #region Controls

        private SplitContainer  m_VerSplit;
        private Panel           m_Panel_Btn;
        private Button          m_Btn_OK;
        private Button          m_Btn_Cancel;
        private MyTextBox       m_TextBox_ErrDesc;

        #endregion

        #region static ShowDlg

        /// <summary>
        /// Returns null unless the dialog closes with OK. Otherwise it returns the data object's
        /// m_LockSys, with the entered number and description written into it.
        /// </summary>
        public static MyRecMain_LockSys ShowDlg(IWin32Window Owner, MyRecMain_LockSys LockSys)
        {
            using (MyDlgData_LockSysNewOrChg Data = new MyDlgData_LockSysNewOrChg(LockSys))
            using (MyDlg_LockSysNewOrChg Dlg = new MyDlg_LockSysNewOrChg(Data))
            {
                if (Dlg.ShowDialog(Owner) != DialogResult.OK) return null;
                return Data.m_LockSys;
            }
        }

        #endregion

        public string p_Number      { get; set; }
        public string p_SystemDesc  { get; set; }

        public MyDlgData_LockSysNewOrChg p_Data { get { return DataAs<MyDlgData_LockSysNewOrChg>(); } }

        public MyDlg_LockSysNewOrChg(MyDlgData_LockSysNewOrChg Data)
        : base(Data)
        {
            // In new mode both fields start empty instead of being read from m_LockSys.
            p_Number        = Data.Mode_New ? string.Empty : Data.m_LockSys.p_Number;
            p_SystemDesc    = Data.Mode_New ? string.Empty : Data.m_LockSys.p_SystemDesc;

            BindDialogCtrls(m_VerSplit, m_TextBox_ErrDesc);
            InitDialog(FormID.LockSysNewOrChg, MyImageResource.GetImage(ImgID.LockSysLeft_16x16), Data.BuildMsg_Title(), null, null,
                       m_Btn_OK, m_Btn_Cancel, null, m_TextBox_ErrDesc, null,
                       new MyLayoutHandler(this, new UserCtrlID[] { UserCtrlID.Row1_Col1, UserCtrlID.Row1_Col2 }, new Panel[] { m_VerSplit.Panel1, m_VerSplit.Panel2 }, null),
                       new MyLayout(LayoutID.LockSys_StuChg_General, Data), null, FormFlag.None);
        }

        public override void OnMyInitComponents()
        {
            m_VerSplit          = new SplitContainer();
            m_Panel_Btn         = new Panel();
            m_Btn_OK            = new Button();
            m_Btn_Cancel        = new Button();
            m_TextBox_ErrDesc   = new MyTextBox();

            SuspendLayout();

            m_VerSplit.Dock             = DockStyle.Fill;
            m_VerSplit.Orientation      = Orientation.Vertical;
            m_VerSplit.Size             = new Size(740, 418);
            m_VerSplit.SplitterDistance = 180;
            m_VerSplit.Name             = "m_VerSplit";

            m_TextBox_ErrDesc.Anchor    = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            m_TextBox_ErrDesc.Location  = new Point(8, 4);
            m_TextBox_ErrDesc.Size      = new Size(500, 34);
            m_TextBox_ErrDesc.Name      = "m_TextBox_ErrDesc";
            m_TextBox_ErrDesc.Visible   = false;

            m_Btn_OK.Anchor         = AnchorStyles.Top | AnchorStyles.Right;
            m_Btn_OK.Location       = new Point(520, 8);
            m_Btn_OK.Size           = new Size(100, 26);
            m_Btn_OK.Text           = MyCult.GetStr(StrID.OK);
            m_Btn_OK.Name           = "m_Btn_OK";
            m_Btn_OK.UseVisualStyleBackColor = true;

            m_Btn_Cancel.Anchor     = AnchorStyles.Top | AnchorStyles.Right;
            m_Btn_Cancel.Location   = new Point(630, 8);
            m_Btn_Cancel.Size       = new Size(100, 26);
            m_Btn_Cancel.Text       = MyCult.GetStr(StrID.Cancel);
            m_Btn_Cancel.Name       = "m_Btn_Cancel";
            m_Btn_Cancel.DialogResult = DialogResult.Cancel;
            m_Btn_Cancel.UseVisualStyleBackColor = true;

            m_Panel_Btn.Dock        = DockStyle.Bottom;
            m_Panel_Btn.Size        = new Size(740, 42);
            m_Panel_Btn.Name        = "m_Panel_Btn";
            m_Panel_Btn.Controls.Add(m_TextBox_ErrDesc);
            m_Panel_Btn.Controls.Add(m_Btn_OK);
            m_Panel_Btn.Controls.Add(m_Btn_Cancel);

            ClientSize      = new Size(740, 460);
            MinimumSize     = new Size(560, 360);
            StartPosition   = FormStartPosition.CenterParent;
            ShowInTaskbar   = false;
            MinimizeBox     = false;
            Controls.Add(m_VerSplit);
            Controls.Add(m_Panel_Btn);
            Name            = "MyDlg_LockSysNewOrChg";

            p_AcceptBtn     = m_Btn_OK;
            p_CancelBtn     = m_Btn_Cancel;

            ResumeLayout(false);
        }

        public override bool IsTreeNodeEqual(MyLayout A, MyLayout B)
        {
            // Only the layout ID is compared, so parameters are ignored. A null on either side
            // counts as unequal.
            return A != null && B != null && A.p_ID == B.p_ID;
        }

        public override void OnCreateTree()
        {
            TreeView Tree = p_TreeCtrl.p_TreeView;
            Tree.BeginUpdate();
            Tree.Nodes.Clear();
            MyUserControl.CreateAndAddTreeNodes(Tree, Tree.Nodes, LayoutID.LockSys_StuChg_General, p_Data);
            // The dimension and description nodes are added only for a yes/no structure.
            if (p_Data.Stu is MyStu_YN)
            {
                MyUserControl.CreateAndAddTreeNodes(Tree, Tree.Nodes, LayoutID.LockSys_StuChg_YN_Dimension, p_Data);
                MyUserControl.CreateAndAddTreeNodes(Tree, Tree.Nodes, LayoutID.LockSys_StuChg_YN_Desc, p_Data);
            }
            Tree.EndUpdate();
        }

        public override void OnAcceptBtnClick()
        {
            // This is reset first so every early return keeps the dialog open. Only the last line
            // sets OK.
            DialogResult = DialogResult.None;

            if (!p_LayoutHandler.OnReadData()) return;

            // A number is required, and whitespace alone counts as empty.
            if (string.IsNullOrWhiteSpace(p_Number))
            {
                MyDlg_MsgBox.ShowDlg_Warning(this, MyCult.GetStr_Format("{0}: {1}", StrID.LockSys_Number, StrID.Err_Empty));
                return;
            }
            // Error details go to the error box instead of a message box.
            if (p_Data.OnError)
            {
                p_Data.ShowHideErrMsg(this);
                return;
            }

            // Number and description are written after PrepareForSave, so that call still sees the
            // record's previous values.
            p_Data.PrepareForSave();
            p_Data.m_LockSys.p_Number       = p_Number;
            p_Data.m_LockSys.p_SystemDesc   = p_SystemDesc;

            DialogResult = DialogResult.OK;
        }
    }
}
