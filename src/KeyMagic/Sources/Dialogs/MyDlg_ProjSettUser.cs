using System;
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlg_ProjSettUser : MyForm
    {
        #region Controls

        private SplitContainer  m_Split;
        private SplitContainer  m_Split2;
        private Panel           m_Panel_Tree;
        private Panel           m_Panel_Ctrl;
        private Panel           m_Panel_Preview;
        private Panel           m_Panel_Btn;
        private Button          m_Btn_OK;
        private Button          m_Btn_Cancel;

        #endregion

        #region static ShowDlg

        public static void ShowDlg(MainAction Action, MyRecMain_User User, MyTblMain_Module Module, MyCult Cult, DocuClassType DocuClass)
        {
            if (User == null) return;

            LayoutID LayID;
            switch (Action)
            {
                case MainAction.Sett_Proj_User_Privileges:          LayID = LayoutID.SettProj_Privileges; break;
                case MainAction.Sett_Proj_User_AssignementOfKeys:   LayID = LayoutID.SettProj_AssignementOfKeys; break;
                case MainAction.Sett_Proj_User_ModuleParent:
                case MainAction.Sett_Proj_User_MainParent:
                case MainAction.Sett_Proj_User_GridParent:
                case MainAction.Sett_Proj_User_MatrixParent:        LayID = LayoutID.Sett_Mod_Parent; break;
                case MainAction.Sett_Proj_User_Module:              LayID = LayoutID.Sett_Mod; break;
                case MainAction.Sett_Proj_User_Sort_Active:         LayID = LayoutID.Sett_SortActive; break;
                case MainAction.Sett_Proj_User_Consolidate_Active:  LayID = LayoutID.Sett_ConsolidateActive; break;
                case MainAction.Sett_Proj_User_Main:                LayID = LayoutID.Sett_Main; break;
                case MainAction.Sett_Proj_User_Grid:                LayID = LayoutID.Sett_Grid; break;
                case MainAction.Sett_Proj_User_KeyLink:             LayID = LayoutID.Sett_KeyLink; break;
                case MainAction.Sett_Proj_User_MatrixSubMenu:
                case MainAction.Sett_Proj_User_Matrix:              LayID = LayoutID.Sett_Matrix; break;
                default:                                            LayID = LayoutID.Sett_User; break;
            }

            MyProjSettUserData Data = new MyProjSettUserData(User);
            using (MyDlg_ProjSettUser Dlg = new MyDlg_ProjSettUser(Data, LayID, Module))
            {
                if (Dlg.ShowDialog(Program.MainForm) == DialogResult.OK)
                    MyEvent.FireProgEventCtrl(null, CtrlFlag.Refresh | CtrlFlag.Columns | CtrlFlag.Sort | CtrlFlag.Privileges | CtrlFlag.KeyLinkMask);
            }
        }

        private MyProjSettUserData p_Data
        {
            get { return DataAs<MyProjSettUserData>(); }
        }

        #endregion

        private LayoutID            m_StartLayID;
        private MyTblMain_Module    m_StartTbl;

        public MyDlg_ProjSettUser(MyProjSettUserData Data, LayoutID StartLayID, MyTblMain_Module StartTbl)
        : base(Data)
        {
            m_StartLayID    = StartLayID;
            m_StartTbl      = StartTbl;

            InitDialog(FormID.ProjSett, Properties.Resources.Settings_16x16, MyCult.GetStr(StrID.ProjSett_User), null, null,
                       m_Btn_OK, m_Btn_Cancel, null, null, null,
                       new MyLayoutHandler(this, new UserCtrlID[] { UserCtrlID.Row1_Col1, UserCtrlID.Row1_Col2, UserCtrlID.Row1_Col3 }, new Panel[] { m_Panel_Tree, m_Panel_Ctrl, m_Panel_Preview }, null),
                       new MyLayout(LayoutID.Sett_User, Data), null, FormFlag.None);

            TreeNode Node = _FindNode(p_TreeCtrl.p_TreeView.Nodes);
            if (Node != null) p_TreeCtrl.p_TreeView.SelectedNode = Node;
        }

        public override void OnMyInitComponents()
        {
            m_Split         = new SplitContainer();
            m_Panel_Tree    = new Panel();
            m_Panel_Ctrl    = new Panel();
            m_Split2        = new SplitContainer();
            m_Panel_Preview = new Panel();
            m_Panel_Btn     = new Panel();
            m_Btn_OK        = new Button();
            m_Btn_Cancel    = new Button();

            SuspendLayout();

            m_Panel_Tree.Dock   = DockStyle.Fill;
            m_Panel_Ctrl.Dock   = DockStyle.Fill;
            m_Split.Dock        = DockStyle.Fill;
            m_Split.Panel1.Controls.Add(m_Panel_Tree);
            m_Panel_Preview.Dock = DockStyle.Fill;
            m_Split2.Dock       = DockStyle.Fill;
            m_Split2.Panel1.Controls.Add(m_Panel_Ctrl);
            m_Split2.Panel2.Controls.Add(m_Panel_Preview);
            m_Split.Panel2.Controls.Add(m_Split2);

            m_Btn_OK.Anchor         = AnchorStyles.Top | AnchorStyles.Right;
            m_Btn_OK.Location       = new Point(560, 8);
            m_Btn_OK.Size           = new Size(100, 26);
            m_Btn_OK.Text           = MyCult.GetStr(StrID.OK);
            m_Btn_OK.UseVisualStyleBackColor = true;

            m_Btn_Cancel.Anchor     = AnchorStyles.Top | AnchorStyles.Right;
            m_Btn_Cancel.Location   = new Point(670, 8);
            m_Btn_Cancel.Size       = new Size(100, 26);
            m_Btn_Cancel.Text       = MyCult.GetStr(StrID.Cancel);
            m_Btn_Cancel.DialogResult = DialogResult.Cancel;
            m_Btn_Cancel.UseVisualStyleBackColor = true;

            m_Panel_Btn.Dock        = DockStyle.Bottom;
            m_Panel_Btn.Size        = new Size(780, 42);
            m_Panel_Btn.Controls.AddRange(new Control[] { m_Btn_OK, m_Btn_Cancel });

            ClientSize      = new Size(780, 480);
            MinimumSize     = new Size(500, 300);
            StartPosition   = FormStartPosition.CenterParent;
            ShowInTaskbar   = false;
            MinimizeBox     = false;
            Controls.Add(m_Split);
            Controls.Add(m_Panel_Btn);
            Name            = "MyDlg_ProjSettUser";

            BindDialogCtrls(m_Split, m_Split2);
            p_AcceptBtn     = m_Btn_OK;
            p_CancelBtn     = m_Btn_Cancel;

            ResumeLayout(false);
        }

        #region Tree

        public override void OnCreateTree()
        {
            TreeView Tree = p_TreeCtrl.p_TreeView;
            Tree.BeforeSelect -= _OnTreeBeforeSelect;
            Tree.BeforeSelect += _OnTreeBeforeSelect;
            Tree.BeginUpdate();
            Tree.Nodes.Clear();
            TreeNode Root = MyUserControl.CreateAndAddTreeNodes(Tree, Tree.Nodes, LayoutID.Sett_User, p_Data);
            MyUserControl.CreateAndAddTreeNodes(Tree, Root.Nodes, LayoutID.SettProj_Privileges, p_Data);
            p_Data.p_TemplateData.Tree_AddNodes(Tree, Root.Nodes, p_Data.p_RecUser);
            Root.Expand();
            Tree.EndUpdate();
        }

        private TreeNode _FindNode(TreeNodeCollection Nodes)
        {
            foreach (TreeNode Node in Nodes)
            {
                MyLayout Lay = Node.Tag as MyLayout;
                if (Lay != null && Lay.p_ID == m_StartLayID && (m_StartTbl == null || Lay.FindParam<MyTblMain_Module>() == null || Lay.FindParam<MyTblMain_Module>() == m_StartTbl)) return Node;
                TreeNode Found = _FindNode(Node.Nodes);
                if (Found != null) return Found;
            }
            return null;
        }

        private void _OnTreeBeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            if (!p_LayoutHandler.OnReadData()) e.Cancel = true;
        }

        public override bool IsTreeNodeEqual(MyLayout A, MyLayout B)
        {
            if (A == null || B == null || A.p_ID != B.p_ID) return false;
            if (A.p_Param == null || B.p_Param == null) return A.p_Param == B.p_Param;
            if (A.p_Param.Length != B.p_Param.Length) return false;
            for (int i = 0; i < A.p_Param.Length; i++)
                if (!Equals(A.p_Param[i], B.p_Param[i])) return false;
            return true;
        }

        #endregion

        public override void OnAcceptBtnClick()
        {
            base.OnAcceptBtnClick();
            if (DialogResult == DialogResult.OK)
                p_Data.Save();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            p_LayoutHandler.OnClose();
            base.OnFormClosed(e);
        }
    }
}
