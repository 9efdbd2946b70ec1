/*
 * Abstract base for project-settings dialogs with three columns: a navigation tree, a content
 * panel and a preview panel, held in nested split containers above an OK/Cancel strip. A subclass
 * builds its tree by calling BeginTree, adding nodes and then calling EndUpdate, and says through
 * IsStartNode which node SelectStartNode should pick first. Nodes are compared by layout ID and
 * parameters. Accepting runs the base accept logic and calls the subclass OnSave only if the
 * result is OK; closing notifies the layout handler.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Dialogs
{
    public abstract class MyDlg_ProjSett : MyForm
    {
        #region Controls

        protected SplitContainer  m_Split;
        protected SplitContainer  m_Split2;
        protected Panel           m_Panel_Tree;
        protected Panel           m_Panel_Ctrl;
        protected Panel           m_Panel_Preview;
        protected Panel           m_Panel_Btn;
        protected Button          m_Btn_OK;
        protected Button          m_Btn_Cancel;

        #endregion

        protected MyDlg_ProjSett(object Data)
        : base(Data)
        {
        }

        /// <summary>
        /// Maps columns 1 to 3 to the tree, control and preview panels in that order; the panels
        /// are assigned only in OnMyInitComponents, so called before it this array holds nulls.
        /// </summary>
        protected MyLayoutHandler NewLayoutHandler()
        {
            return new MyLayoutHandler(this, new UserCtrlID[] { UserCtrlID.Row1_Col1, UserCtrlID.Row1_Col2, UserCtrlID.Row1_Col3 }, new Panel[] { m_Panel_Tree, m_Panel_Ctrl, m_Panel_Preview }, null);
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
            // m_Split2 sits in the right half of m_Split, giving tree | (control | preview).
            m_Split.Panel2.Controls.Add(m_Split2);

            InitBtnPanel(m_Panel_Btn, m_Btn_OK, StrID.OK, m_Btn_Cancel, 780);

            ClientSize      = new Size(780, 480);
            MinimumSize     = new Size(500, 300);
            StartPosition   = FormStartPosition.CenterParent;
            ShowInTaskbar   = false;
            MinimizeBox     = false;
            Controls.Add(m_Split);
            Controls.Add(m_Panel_Btn);
            // The runtime type name is used, so each derived dialog gets its own class name as
            // Name.
            Name            = GetType().Name;

            BindDialogCtrls(m_Split, m_Split2);
            p_AcceptBtn     = m_Btn_OK;
            p_CancelBtn     = m_Btn_Cancel;

            ResumeLayout(false);
        }

        #region Tree

        /// <summary>
        /// Removing the handler before adding it keeps a single BeforeSelect subscription however
        /// often the tree is rebuilt. The tree is returned empty and still inside BeginUpdate, so
        /// the caller must call EndUpdate after adding nodes.
        /// </summary>
        protected TreeView BeginTree()
        {
            TreeView Tree = p_TreeCtrl.p_TreeView;
            Tree.BeforeSelect -= OnTreeBeforeSelect;
            Tree.BeforeSelect += OnTreeBeforeSelect;
            Tree.BeginUpdate();
            Tree.Nodes.Clear();
            return Tree;
        }

        protected abstract bool IsStartNode(TreeNode Node);

        protected void SelectStartNode()
        {
            // Leaves the current selection unchanged when no node matches.
            TreeNode Node = _FindNode(p_TreeCtrl.p_TreeView.Nodes);
            if (Node != null) p_TreeCtrl.p_TreeView.SelectedNode = Node;
        }

        private TreeNode _FindNode(TreeNodeCollection Nodes)
        {
            // Depth-first search in pre-order: a node is tested before its children, and the first
            // match wins.
            foreach (TreeNode Node in Nodes)
            {
                if (IsStartNode(Node)) return Node;
                TreeNode Found = _FindNode(Node.Nodes);
                if (Found != null) return Found;
            }
            return null;
        }

        public override bool IsTreeNodeEqual(MyLayout A, MyLayout B)
        {
            return IsTreeNodeEqual_IdAndParams(A, B);
        }

        #endregion

        protected abstract void OnSave();

        /// <summary>
        /// OnSave runs only when the base accept logic leaves DialogResult at OK; any other result
        /// skips saving.
        /// </summary>
        public override void OnAcceptBtnClick()
        {
            base.OnAcceptBtnClick();
            if (DialogResult == DialogResult.OK)
                OnSave();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            p_LayoutHandler.OnClose();
            base.OnFormClosed(e);
        }
    }
}
