/*
 * Edits the privilege records. System privileges sit under their own parent node and cannot be
 * removed; custom ones are created by copying an existing record and can be deleted. All changes
 * stay in memory until OK. m_List holds the current records, m_Hash_New marks those created in
 * this session, and m_List_Del holds loaded records that were removed. On OK, the custom records
 * and the deletions go together to DbP_Cluster.Synch_Privilege.
 */
using System;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlg_ProgSettPrivileges : MyDlg_ProgSettList
    {
        /// <summary>
        /// Every record currently shown, including new ones. It is sorted by name at load time.
        /// </summary>
        private MyList<MyRecAppData_Privilege>       m_List      = new MyList<MyRecAppData_Privilege>();
        private MyList<MyRecAppData_Privilege>       m_List_Del  = new MyList<MyRecAppData_Privilege>();
        /// <summary>
        /// Records created in this session. Removing one of them simply drops it, because it was
        /// never stored.
        /// </summary>
        private MyHashSet<MyRecAppData_Privilege>    m_Hash_New  = new MyHashSet<MyRecAppData_Privilege>();
        private TreeNode                        m_Node_Custom;

        #region static ShowDlg

        public static void ShowDlg(IWin32Window Owner)
        {
            using (MyDlg_ProgSettPrivileges Dlg = new MyDlg_ProgSettPrivileges())
            {
                Dlg.ShowDialog(Owner);
            }
        }

        #endregion

        public MyDlg_ProgSettPrivileges()
        : base()
        {
            foreach (MyGridRowBase Row in DbP_Cluster.LoadList_Privilege())
                m_List.Add((MyRecAppData_Privilege)Row);
            // The case-insensitive sort by name sets the order of the tree nodes. Records added
            // later are appended at the end and are not re-sorted.
            m_List.Sort(new MyComparer_WithDelegate<MyRecAppData_Privilege>((A, B) => string.Compare(A.p_Name, B.p_Name, StringComparison.CurrentCultureIgnoreCase)));

            InitDialog(FormID.ProgSett_Privileges, null, MyCult.GetStr(StrID.Privilege_p), null, null,
                       m_Btn_OK, m_Btn_Cancel, null, null, null,
                       new MyLayoutHandler(this, new UserCtrlID[] { UserCtrlID.Row1_Col1, UserCtrlID.Row1_Col2 }, new Panel[] { m_Panel_Tree, m_Panel_Ctrl }, null),
                       LayoutID.SettProg_Privilege_System_Parent);
        }

        #region Tree

        public override void OnCreateTree()
        {
            TreeView Tree = p_TreeCtrl.p_TreeView;
            // Removing the handler before adding it keeps a single subscription even when the tree
            // is rebuilt more than once.
            Tree.BeforeSelect -= OnTreeBeforeSelect;
            Tree.BeforeSelect += OnTreeBeforeSelect;
            Tree.BeginUpdate();
            Tree.Nodes.Clear();

            TreeNode Node_System = MyUserControl.CreateAndAddTreeNodes(Tree, Tree.Nodes, LayoutID.SettProg_Privilege_System_Parent);
            m_Node_Custom = MyUserControl.CreateAndAddTreeNodes(Tree, Tree.Nodes, LayoutID.SettProg_Privilege_Custom_Parent);

            foreach (MyRecAppData_Privilege Rec in m_List)
            {
                if (Rec.p_IsSystem)
                    MyUserControl.CreateAndAddTreeNodes(Tree, Node_System.Nodes, LayoutID.SettProg_Privilege_System, new MyProgSett_PrivilegeItem(Rec));
                else
                    MyUserControl.CreateAndAddTreeNodes(Tree, m_Node_Custom.Nodes, LayoutID.SettProg_Privilege_Custom, new MyProgSett_PrivilegeItem(Rec));
            }

            Tree.ExpandAll();
            Tree.EndUpdate();
        }

        public override bool IsTreeNodeEqual(MyLayout A, MyLayout B)
        {
            if (A == null || B == null || A.p_ID != B.p_ID) return false;
            MyProgSett_PrivilegeItem ItemA = A.FindParam<MyProgSett_PrivilegeItem>();
            MyProgSett_PrivilegeItem ItemB = B.FindParam<MyProgSett_PrivilegeItem>();
            if (ItemA == null || ItemB == null) return ItemA == ItemB;
            return ItemA.p_Rec == ItemB.p_Rec;
        }

        protected override void OnAddClick(object sender, EventArgs e)
        {
            // Reading the current pane first stores any pending edits into the selected record, so
            // the copy below includes them. If reading fails, nothing is added.
            if (!p_LayoutHandler.OnReadData()) return;

            MyList<string> Names = new MyList<string>();
            foreach (MyRecAppData_Privilege Rec in m_List) Names.Add(Rec.p_Name);

            TreeNode Node = p_TreeCtrl.p_TreeView.SelectedNode;
            MyLayout Lay = Node == null ? null : Node.Tag as MyLayout;
            MyProgSett_PrivilegeItem Item = Lay == null ? null : Lay.FindParam<MyProgSett_PrivilegeItem>();
            // A selected privilege node is copied. With a parent node or nothing selected, the
            // record whose Guid equals Default is used instead, and if no such record exists
            // nothing happens.
            MyRecAppData_Privilege SrcRec = Item != null ? Item.p_Rec : m_List.Find(x => x.p_Guid == MyRecAppData_Privilege.Default);
            if (SrcRec == null) return;

            MyRecAppData_Privilege NewRec = DbP_Cluster.CpyRec(SrcRec);
            // ID 0 and a fresh Guid make the copy a separate record. It is always placed under the
            // custom branch, even when copied from a system privilege.
            NewRec.p_ID = 0;
            NewRec.p_Guid = Guid.NewGuid();
            NewRec.p_Name = GetNewUniqueName(SrcRec.p_Name, Names);
            m_List.Add(NewRec);
            m_Hash_New.Add(NewRec);

            p_TreeCtrl.p_TreeView.SelectedNode = MyUserControl.CreateAndAddTreeNodes(p_TreeCtrl.p_TreeView, m_Node_Custom.Nodes, LayoutID.SettProg_Privilege_Custom, new MyProgSett_PrivilegeItem(NewRec));
        }

        protected override void OnRemoveClick(object sender, EventArgs e)
        {
            TreeNode Node = p_TreeCtrl.p_TreeView.SelectedNode;
            MyLayout Lay = Node == null ? null : Node.Tag as MyLayout;
            MyProgSett_PrivilegeItem Item = Lay == null ? null : Lay.FindParam<MyProgSett_PrivilegeItem>();
            // Parent nodes carry no item and system privileges are refused, so only custom
            // privilege nodes can be removed.
            if (Item == null || Item.p_Rec.p_IsSystem) return;

            m_List.Remove(Item.p_Rec);
            // For example, a record added and removed in the same session leaves no trace, while a
            // removed loaded record goes into m_List_Del so that Synch_Privilege receives it for
            // deletion.
            if (!m_Hash_New.Remove(Item.p_Rec)) m_List_Del.Add(Item.p_Rec);

            // Selection moves to the parent before the node is removed, so the selection does not
            // stay on the detached node.
            p_TreeCtrl.p_TreeView.SelectedNode = Node.Parent;
            Node.Remove();
        }

        #endregion

        public override void OnAcceptBtnClick()
        {
            base.OnAcceptBtnClick();
            // Only records whose p_IsCustom is true are passed in as the list to synchronize;
            // removed records reach the database only through m_List_Del.
            if (DialogResult == DialogResult.OK)
                DbP_Cluster.Synch_Privilege(new MyList<MyRecAppData_Privilege>((System.Collections.Generic.IEnumerable<MyRecAppData_Privilege>)m_List.FindAll(x => x.p_IsCustom)), m_List_Del);
        }
    }
}
