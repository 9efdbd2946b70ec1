/*
 * Hosts a tree view whose nodes carry layouts in their Tag, keeps the owning form's p_TreeCtrl
 * pointing at itself, and turns user selections into layout changes. The form builds the nodes and
 * the tree strip. This control only remembers which TreeID it last built, so a refresh rebuilds
 * only when the layout asks for a different tree. The m_Selecting flag marks selections made by
 * code, so _OnAfterSelect ignores them instead of changing the layout. A static instance list lets
 * a database event refresh node texts on every live tree through BeginInvoke.
 */
using System;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.UserControls
{
    public partial class MyCtrl_Tree : MyUserControl
    {
        #region Fields
        /// <summary>
        /// Holds every constructed tree until OnDispose removes it. OnDbEvent walks this list.
        /// </summary>
        private static MyList<MyCtrl_Tree> m_Instances = new MyList<MyCtrl_Tree>();
        private TreeID m_TreeID = TreeID.Unknown;
        private bool m_Selecting;
        #endregion

        #region Construction
        public MyCtrl_Tree(MyUserCtrlInitData InitData)
            : base(InitData)
        {
            m_Instances.Add(this);
        }

        public override void OnInitDesignerCode()
        {
            InitializeComponent();
            p_TreeView.ImageList = MyImageResource.m_ImgList;
            p_TreeView.AfterSelect += _OnAfterSelect;
            p_TreeView.BeforeExpand += _OnBeforeExpand;
        }

        public override void OnDispose()
        {
            m_Instances.Remove(this);
            if (p_Form != null && p_Form.p_TreeCtrl == this) p_Form.p_TreeCtrl = null;
        }
        #endregion

        #region Properties
        public TreeView p_TreeView { get { return m_TreeView; } }
        #endregion

        #region Layout
        public override void OnInitCtrls()
        {
            p_Form.p_TreeCtrl = this;
            _CreateTree();
        }

        public override void OnRefreshCtrls()
        {
            p_Form.p_TreeCtrl = this;
            // Rebuilds only when the layout names a specific TreeID different from the last one
            // built. For example, if A was built, B rebuilds, while A or UseFormID only re-enables
            // the strip.
            if (p_Lay.p_TreeID != TreeID.UseFormID && p_Lay.p_TreeID != m_TreeID) _CreateTree();
            else p_Form.OnEnableTreeStrip();
        }

        private void _CreateTree()
        {
            m_TreeID = p_Lay.p_TreeID;
            // Set before the form fills the tree, so selections made while populating do not
            // change the layout. The finally block clears it even if creation throws.
            m_Selecting = true;
            try
            {
                p_Form.OnCreateTree();
                p_Form.OnCreateTreeStrip();
                p_Form.OnEnableTreeStrip();
            }
            finally
            {
                m_Selecting = false;
            }
        }

        public override void OnProgEventCtrl(object Sender, CtrlFlag Flags)
        {
            base.OnProgEventCtrl(Sender, Flags);
            if ((Flags & CtrlFlag.Lang) != 0) RefreshNodeTexts(p_TreeView.Nodes);
            if ((Flags & CtrlFlag.SelectTree) != 0) SelectNode(p_Lay);
        }

        public void SelectNode(MyLayout Lay)
        {
            TreeNode Node = p_Form.FindTreeNode(Lay);
            // Returns early when the layout has no node or its node is already selected, which
            // avoids a redundant AfterSelect.
            if (Node == null || Node == p_TreeView.SelectedNode) return;
            m_Selecting = true;
            try
            {
                p_TreeView.SelectedNode = Node;
                Node.EnsureVisible();
            }
            finally
            {
                m_Selecting = false;
            }
        }

        /// <summary>
        /// Unlike SelectNode, this does not set m_Selecting. A match whose Tag is a MyLayout
        /// therefore changes the layout through _OnAfterSelect.
        /// </summary>
        public bool SelectTreeNode(Predicate<object> Pred)
        {
            TreeNode Node = _FindNode(p_TreeView.Nodes, Pred);
            if (Node == null) return false;
            p_TreeView.SelectedNode = Node;
            Node.EnsureVisible();
            return true;
        }

        /// <summary>
        /// Depth-first pre-order search: each node is tested before its children, and the first
        /// match in that order is returned. Returns null when nothing matches.
        /// </summary>
        private TreeNode _FindNode(TreeNodeCollection Nodes, Predicate<object> Pred)
        {
            foreach (TreeNode Node in Nodes)
            {
                if (Pred(Node.Tag)) return Node;
                TreeNode Found = _FindNode(Node.Nodes, Pred);
                if (Found != null) return Found;
            }
            return null;
        }

        public bool TreeMoveUp()
        {
            TreeNode Node = p_TreeView.SelectedNode;
            // A root node has no parent, so the method returns false there. A successful move goes
            // through _OnAfterSelect like a user click.
            if (Node == null || Node.Parent == null) return false;
            p_TreeView.SelectedNode = Node.Parent;
            return true;
        }

        public bool DeleteCurrentNode()
        {
            TreeNode Node = p_TreeView.SelectedNode;
            if (Node == null) return false;
            // The neighbour is captured before Remove detaches the node: previous sibling first,
            // then next sibling, then parent. For a lone root there is none, and the TreeView
            // decides the selection.
            TreeNode Next = Node.PrevNode ?? Node.NextNode ?? Node.Parent;
            Node.Remove();
            if (Next != null) p_TreeView.SelectedNode = Next;
            return true;
        }

        /// <summary>
        /// Recurses into every node, including nodes whose Tag is not a MyLayout. Text is written
        /// only when it differs from the layout's p_Text.
        /// </summary>
        private static void RefreshNodeTexts(TreeNodeCollection Nodes)
        {
            foreach (TreeNode Node in Nodes)
            {
                MyLayout Lay = Node.Tag as MyLayout;
                if (Lay != null && Node.Text != Lay.p_Text) Node.Text = Lay.p_Text;
                RefreshNodeTexts(Node.Nodes);
            }
        }

        public static void OnDbEvent(DbEventID ID, MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec)
        {
            // ToArray iterates a copy, so a tree that disposes during the loop cannot disturb it.
            // Trees without a window handle are skipped because BeginInvoke needs one.
            foreach (MyCtrl_Tree Tree in m_Instances.ToArray())
            {
                if (Tree.IsDisposed || !Tree.IsHandleCreated) continue;
                // The disposed check is repeated inside the delegate because the tree can be
                // disposed between queuing the call and running it on the UI thread.
                Tree.BeginInvoke(new MethodInvoker(() => { if (!Tree.IsDisposed) RefreshNodeTexts(Tree.p_TreeView.Nodes); }));
            }
        }
        #endregion

        #region Events
        private void _OnAfterSelect(object sender, TreeViewEventArgs e)
        {
            // Selections made by code, and nodes whose Tag is not a MyLayout, do not change the
            // layout.
            if (m_Selecting || e.Node == null) return;
            MyLayout Lay = e.Node.Tag as MyLayout;
            if (Lay == null) return;
            p_LayHandler.OnChangeLayout(Lay, false, true, true);
        }

        private void _OnBeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            if (e.Node != null) p_Form.OnTreeNode_BeforeExpand(e.Node);
        }
        #endregion
    }
}
