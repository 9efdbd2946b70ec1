/*
 * Manages user accounts in a two-column list dialog: a tree that splits system and custom users,
 * and a content panel for the chosen user. The constructor copies the cluster's users into m_List
 * sorted by name. Add and Remove edit only this local list and record which records are new and
 * which existing ones were deleted. On OK the list and the deletions are passed to
 * DbP_Cluster.Synch_User; on any other result ShowDlg reloads the user list from the cluster with
 * a full refresh.
 */
using System;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlg_UserAccounts : MyDlg_ProgSettList
    {
        /// <summary>
        /// Working list of all users, system users included; its entries are the objects returned
        /// by GetList_User, cast to MyRecAppData_User.
        /// </summary>
        private MyList<MyRecAppData_User>       m_List      = new MyList<MyRecAppData_User>();
        /// <summary>
        /// Existing records removed in this session; a record added and then removed again never
        /// lands here.
        /// </summary>
        private MyList<MyRecAppData_User>       m_List_Del  = new MyList<MyRecAppData_User>();
        /// <summary>
        /// Records created in this session, so that removing one drops it without queuing a
        /// deletion.
        /// </summary>
        private MyHashSet<MyRecAppData_User>    m_Hash_New  = new MyHashSet<MyRecAppData_User>();
        private TreeNode                        m_Node_Custom;

        #region static ShowDlg

        public static void ShowDlg(IWin32Window Owner)
        {
            using (MyDlg_UserAccounts Dlg = new MyDlg_UserAccounts())
            {
                // Any result other than OK, such as Cancel, triggers a full reload of the user
                // list.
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
            // Case-insensitive order in the current culture, so "anna" sorts before "Bert".
            m_List.Sort(new MyComparer_WithDelegate<MyRecAppData_User>((A, B) => string.Compare(A.p_Name, B.p_Name, StringComparison.CurrentCultureIgnoreCase)));

            InitDialog(FormID.ProgSett_Users, null, MyCult.GetStr(StrID.User_p), null, null,
                       m_Btn_OK, m_Btn_Cancel, null, null, null,
                       new MyLayoutHandler(this, new UserCtrlID[] { UserCtrlID.Row1_Col1, UserCtrlID.Row1_Col2 }, new Panel[] { m_Panel_Tree, m_Panel_Ctrl }, null),
                       LayoutID.SettProg_User_System_Parent);
        }

        #region Tree

        public override void OnCreateTree()
        {
            TreeView Tree = p_TreeCtrl.p_TreeView;
            Tree.BeforeSelect -= OnTreeBeforeSelect;
            Tree.BeforeSelect += OnTreeBeforeSelect;
            Tree.BeginUpdate();
            Tree.Nodes.Clear();

            TreeNode Node_System = MyUserControl.CreateAndAddTreeNodes(Tree, Tree.Nodes, LayoutID.SettProg_User_System_Parent);
            m_Node_Custom = MyUserControl.CreateAndAddTreeNodes(Tree, Tree.Nodes, LayoutID.SettProg_User_Custom_Parent);

            // p_IsSystem picks the parent: system users go under the system node and all others
            // under the custom node.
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

        public override bool IsTreeNodeEqual(MyLayout A, MyLayout B)
        {
            if (A == null || B == null || A.p_ID != B.p_ID) return false;
            MyProgSett_UserItem ItemA = A.FindParam<MyProgSett_UserItem>();
            MyProgSett_UserItem ItemB = B.FindParam<MyProgSett_UserItem>();
            // Parent nodes hold no item: two null items are equal, one null is not. Otherwise
            // records are compared by reference, not by name.
            if (ItemA == null || ItemB == null) return ItemA == ItemB;
            return ItemA.p_Rec == ItemB.p_Rec;
        }

        protected override void OnAddClick(object sender, EventArgs e)
        {
            // If OnReadData returns false, the current page's edits could not be read and no user
            // is added.
            if (!p_LayoutHandler.OnReadData()) return;

            MyList<string> Names = new MyList<string>();
            // Names of all users, system ones included, take part in the unique-name check.
            foreach (MyRecAppData_User Rec in m_List) Names.Add(Rec.p_Name);

            // The new record gets a fresh Guid and goes into m_List and m_Hash_New; it reaches the
            // cluster only through Synch_User on OK.
            MyRecAppData_User NewRec = DbP_Cluster.Cus_NewRec_User(Guid.NewGuid());
            NewRec.p_Name = GetNewUniqueName(MyCult.GetStr(StrID.User), Names);
            m_List.Add(NewRec);
            m_Hash_New.Add(NewRec);

            p_TreeCtrl.p_TreeView.SelectedNode = MyUserControl.CreateAndAddTreeNodes(p_TreeCtrl.p_TreeView, m_Node_Custom.Nodes, LayoutID.SettProg_User_Custom, new MyProgSett_UserItem(NewRec));
        }

        protected override void OnRemoveClick(object sender, EventArgs e)
        {
            TreeNode Node = p_TreeCtrl.p_TreeView.SelectedNode;
            MyLayout Lay = Node == null ? null : Node.Tag as MyLayout;
            MyProgSett_UserItem Item = Lay == null ? null : Lay.FindParam<MyProgSett_UserItem>();
            // Nothing is removed when no user node is selected, the user is a system user, or that
            // user is logged in.
            if (Item == null || Item.p_Rec.p_IsSystem || DbP_Cluster.IsUserLoggedIn(Item.p_Rec.p_Guid)) return;

            m_List.Remove(Item.p_Rec);
            // A record created in this session is simply dropped; an existing one is queued in
            // m_List_Del.
            if (!m_Hash_New.Remove(Item.p_Rec)) m_List_Del.Add(Item.p_Rec);

            // The layout switches to the parent node's page before the node is removed.
            p_LayoutHandler.OnChangeLayout((MyLayout)Node.Parent.Tag, true, false, true);
            Node.Remove();
        }

        #endregion

        public override void OnAcceptBtnClick()
        {
            base.OnAcceptBtnClick();
            // The deletions are passed together with the full remaining list, so Synch_User gets
            // both the kept and the removed records.
            if (DialogResult == DialogResult.OK)
                DbP_Cluster.Synch_User(m_List, m_List_Del);
        }
    }
}
