using System;
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlg_UserAccounts : MyForm
    {
        #region Controls

        private SplitContainer  m_Split;
        private Panel           m_Panel_Tree;
        private Panel           m_Panel_Ctrl;
        private Panel           m_Panel_Btn;
        private Button          m_Btn_Add;
        private Button          m_Btn_Remove;
        private Button          m_Btn_OK;
        private Button          m_Btn_Cancel;

        #endregion

        private MyList<MyRecAppData_User>       m_List      = new MyList<MyRecAppData_User>();
        private MyList<MyRecAppData_User>       m_List_Del  = new MyList<MyRecAppData_User>();
        private MyHashSet<MyRecAppData_User>    m_Hash_New  = new MyHashSet<MyRecAppData_User>();
        private TreeNode                        m_Node_Custom;

        #region static ShowDlg

        public static void ShowDlg(IWin32Window Owner)
        {
            using (MyDlg_UserAccounts Dlg = new MyDlg_UserAccounts())
            {
                if (Dlg.ShowDialog(Owner) != DialogResult.OK)
                    DbP_Cluster.GetList_User(AppDataLoadMode.Refresh_Full);
            }
        }

        #endregion

        public MyDlg_UserAccounts()
        : base()
        {
            foreach (MyGridRowBase Row in DbP_Cluster.GetList_User(AppDataLoadMode.Refresh_Partial))
                m_List.Add((MyRecAppData_User)Row);
            m_List.Sort(new MyComparer_WithDelegate<MyRecAppData_User>((A, B) => string.Compare(A.p_Name, B.p_Name, StringComparison.CurrentCultureIgnoreCase)));

            InitDialog(FormID.ProgSett_Users, null, MyCult.GetStr(StrID.User_p), null, null,
                       m_Btn_OK, m_Btn_Cancel, null, null, null,
                       new MyLayoutHandler(this, new UserCtrlID[] { UserCtrlID.Row1_Col1, UserCtrlID.Row1_Col2 }, new Panel[] { m_Panel_Tree, m_Panel_Ctrl }, null),
                       LayoutID.SettProg_User_System_Parent);
        }

        public override void OnMyInitComponents()
        {
            m_Split         = new SplitContainer();
            m_Panel_Tree    = new Panel();
            m_Panel_Ctrl    = new Panel();
            m_Panel_Btn     = new Panel();
            m_Btn_Add       = new Button();
            m_Btn_Remove    = new Button();
            m_Btn_OK        = new Button();
            m_Btn_Cancel    = new Button();

            SuspendLayout();

            m_Panel_Tree.Dock   = DockStyle.Fill;
            m_Panel_Ctrl.Dock   = DockStyle.Fill;
            m_Split.Dock        = DockStyle.Fill;
            m_Split.Panel1.Controls.Add(m_Panel_Tree);
            m_Split.Panel2.Controls.Add(m_Panel_Ctrl);

            m_Btn_Add.Location      = new Point(8, 8);
            m_Btn_Add.Size          = new Size(100, 26);
            m_Btn_Add.Text          = MyCult.GetStr(StrID.Add);
            m_Btn_Add.UseVisualStyleBackColor = true;
            m_Btn_Add.Click        += new EventHandler(_OnAddClick);

            m_Btn_Remove.Location   = new Point(118, 8);
            m_Btn_Remove.Size       = new Size(100, 26);
            m_Btn_Remove.Text       = MyCult.GetStr(StrID.Remove);
            m_Btn_Remove.UseVisualStyleBackColor = true;
            m_Btn_Remove.Click     += new EventHandler(_OnRemoveClick);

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
            m_Panel_Btn.Height      = 42;
            m_Panel_Btn.Controls.AddRange(new Control[] { m_Btn_Add, m_Btn_Remove, m_Btn_OK, m_Btn_Cancel });

            ClientSize      = new Size(780, 480);
            MinimumSize     = new Size(500, 300);
            StartPosition   = FormStartPosition.CenterParent;
            ShowInTaskbar   = false;
            MinimizeBox     = false;
            Controls.Add(m_Split);
            Controls.Add(m_Panel_Btn);
            Name            = "MyDlg_UserAccounts";

            p_VerSplit1     = m_Split;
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

            TreeNode Node_System = MyUserControl.CreateAndAddTreeNodes(Tree, Tree.Nodes, LayoutID.SettProg_User_System_Parent);
            m_Node_Custom = MyUserControl.CreateAndAddTreeNodes(Tree, Tree.Nodes, LayoutID.SettProg_User_Custom_Parent);

            foreach (MyRecAppData_User Rec in m_List)
            {
                if (Rec.p_IsSystem)
                    MyUserControl.CreateAndAddTreeNodes(Tree, Node_System.Nodes, LayoutID.SettProg_User_System, new MyProgSett_UserItem(Rec));
                else
                    MyUserControl.CreateAndAddTreeNodes(Tree, m_Node_Custom.Nodes, LayoutID.SettProg_User_Custom, new MyProgSett_UserItem(Rec));
            }

            Tree.ExpandAll();
            Tree.EndUpdate();
        }

        private void _OnTreeBeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            if (!p_LayoutHandler.OnReadData()) e.Cancel = true;
        }

        public override bool IsTreeNodeEqual(MyLayout A, MyLayout B)
        {
            if (A == null || B == null || A.p_ID != B.p_ID) return false;
            MyProgSett_UserItem ItemA = A.FindParam<MyProgSett_UserItem>();
            MyProgSett_UserItem ItemB = B.FindParam<MyProgSett_UserItem>();
            if (ItemA == null || ItemB == null) return ItemA == ItemB;
            return ItemA.p_Rec == ItemB.p_Rec;
        }

        private void _OnAddClick(object sender, EventArgs e)
        {
            if (!p_LayoutHandler.OnReadData()) return;

            MyList<string> Names = new MyList<string>();
            foreach (MyRecAppData_User Rec in m_List) Names.Add(Rec.p_Name);

            MyRecAppData_User NewRec = DbP_Cluster.Cus_NewRec_User(Guid.NewGuid());
            NewRec.p_Name = GetNewUniqueName(MyCult.GetStr(StrID.User), Names);
            m_List.Add(NewRec);
            m_Hash_New.Add(NewRec);

            p_TreeCtrl.p_TreeView.SelectedNode = MyUserControl.CreateAndAddTreeNodes(p_TreeCtrl.p_TreeView, m_Node_Custom.Nodes, LayoutID.SettProg_User_Custom, new MyProgSett_UserItem(NewRec));
        }

        private void _OnRemoveClick(object sender, EventArgs e)
        {
            TreeNode Node = p_TreeCtrl.p_TreeView.SelectedNode;
            MyLayout Lay = Node == null ? null : Node.Tag as MyLayout;
            MyProgSett_UserItem Item = Lay == null ? null : Lay.FindParam<MyProgSett_UserItem>();
            if (Item == null || Item.p_Rec.p_IsSystem || DbP_Cluster.IsUserLoggedIn(Item.p_Rec.p_Guid)) return;

            m_List.Remove(Item.p_Rec);
            if (!m_Hash_New.Remove(Item.p_Rec)) m_List_Del.Add(Item.p_Rec);

            p_TreeCtrl.p_TreeView.SelectedNode = Node.Parent;
            Node.Remove();
        }

        #endregion

        public override void OnAcceptBtnClick()
        {
            base.OnAcceptBtnClick();
            if (DialogResult == DialogResult.OK)
                DbP_Cluster.Synch_User(m_List, m_List_Del);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            p_LayoutHandler.OnClose();
            base.OnFormClosed(e);
        }
    }
}
