using System;
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Printing;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Dialogs
{
    /// <summary>
    /// Manages templates. System templates are listed but cannot be removed. Custom templates can
    /// be added, removed and edited, and all changes are written only when OK is accepted.
    /// </summary>
    public class MyDlg_ProgSettTemplate : MyForm
    {
        #region Controls

        private SplitContainer  m_Split;
        private Panel           m_Panel_Tree;
        private Panel           m_Panel_Ctrl;
        private SplitContainer  m_Split2;
        private Panel           m_Panel_Preview;
        private Panel           m_Panel_Btn;
        private Button          m_Btn_Add;
        private Button          m_Btn_Remove;
        private Button          m_Btn_OK;
        private Button          m_Btn_Cancel;

        #endregion

        /// <summary>
        /// The templates currently shown, including ones added during this session.
        /// </summary>
        private MyList<MyRecAppData_Template>       m_List      = new MyList<MyRecAppData_Template>();
        /// <summary>
        /// Removed templates that came from the initial load. They are handed to Synch_Template for
        /// deletion.
        /// </summary>
        private MyList<MyRecAppData_Template>       m_List_Del  = new MyList<MyRecAppData_Template>();
        /// <summary>
        /// Templates added during this session. Removing one of them just drops it, with nothing
        /// queued for deletion.
        /// </summary>
        private MyHashSet<MyRecAppData_Template>    m_Hash_New  = new MyHashSet<MyRecAppData_Template>();
        private TreeNode                        m_Node_Custom;
        /// <summary>
        /// Edit data for each custom template, keyed by record and saved on OK. System templates
        /// never get entries.
        /// </summary>
        private MyDictionary<MyRecAppData_Template, MyDlgData_Template_AllUser> m_Dict_AllUser = new MyDictionary<MyRecAppData_Template, MyDlgData_Template_AllUser>();
        private MyDictionary<MyRecAppData_Template, MyDlgData_User_Template>    m_Dict_User    = new MyDictionary<MyRecAppData_Template, MyDlgData_User_Template>();

        #region static ShowDlg

        public static void ShowDlg(IWin32Window Owner)
        {
            using (MyDlg_ProgSettTemplate Dlg = new MyDlg_ProgSettTemplate())
            {
                Dlg.ShowDialog(Owner);
            }
        }

        #endregion

        public MyDlg_ProgSettTemplate()
        : base()
        {
            foreach (MyGridRowBase Row in DbP_Cluster.LoadList_Template())
                m_List.Add((MyRecAppData_Template)Row);
            // Sorted by name, case-insensitive, under the current culture. Templates added later
            // are appended and are not re-sorted.
            m_List.Sort(new MyComparer_WithDelegate<MyRecAppData_Template>((A, B) => string.Compare(A.p_Name, B.p_Name, StringComparison.CurrentCultureIgnoreCase)));

            InitDialog(FormID.ProgSett_Templates, null, MyCult.GetStr(StrID.Template), null, null,
                       m_Btn_OK, m_Btn_Cancel, null, null, null,
                       new MyLayoutHandler(this, new UserCtrlID[] { UserCtrlID.Row1_Col1, UserCtrlID.Row1_Col2, UserCtrlID.Row1_Col3 }, new Panel[] { m_Panel_Tree, m_Panel_Ctrl, m_Panel_Preview }, null),
                       LayoutID.SettProg_Template_System_Parent);
        }

        public override void OnMyInitComponents()
        {
            m_Split         = new SplitContainer();
            m_Panel_Tree    = new Panel();
            m_Panel_Ctrl    = new Panel();
            m_Split2        = new SplitContainer();
            m_Panel_Preview = new Panel();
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
            m_Panel_Preview.Dock = DockStyle.Fill;
            m_Split2.Dock       = DockStyle.Fill;
            m_Split2.Panel1.Controls.Add(m_Panel_Ctrl);
            m_Split2.Panel2.Controls.Add(m_Panel_Preview);
            m_Split.Panel2.Controls.Add(m_Split2);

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
            m_Panel_Btn.Size        = new Size(780, 42);
            m_Panel_Btn.Controls.AddRange(new Control[] { m_Btn_Add, m_Btn_Remove, m_Btn_OK, m_Btn_Cancel });

            ClientSize      = new Size(780, 480);
            MinimumSize     = new Size(500, 300);
            StartPosition   = FormStartPosition.CenterParent;
            ShowInTaskbar   = false;
            MinimizeBox     = false;
            Controls.Add(m_Split);
            Controls.Add(m_Panel_Btn);
            Name            = "MyDlg_ProgSettTemplate";

            BindDialogCtrls(m_Split, m_Split2);
            p_AcceptBtn     = m_Btn_OK;
            p_CancelBtn     = m_Btn_Cancel;

            ResumeLayout(false);
        }

        #region Tree

        public override void OnCreateTree()
        {
            TreeView Tree = p_TreeCtrl.p_TreeView;
            // Detaching first keeps a rebuilt tree from subscribing the handler twice.
            Tree.BeforeSelect -= OnTreeBeforeSelect;
            Tree.BeforeSelect += OnTreeBeforeSelect;
            Tree.BeginUpdate();
            Tree.Nodes.Clear();

            TreeNode Node_System = MyUserControl.CreateAndAddTreeNodes(Tree, Tree.Nodes, LayoutID.SettProg_Template_System_Parent);
            m_Node_Custom = MyUserControl.CreateAndAddTreeNodes(Tree, Tree.Nodes, LayoutID.SettProg_Template_Custom_Parent);

            foreach (MyRecAppData_Template Rec in m_List)
            {
                // A system template gets a single node with no all-user or user subtree.
                if (Rec.p_IsSystem)
                    MyUserControl.CreateAndAddTreeNodes(Tree, Node_System.Nodes, LayoutID.SettProg_Template_System, new MyProgSett_TemplateItem(Rec));
                else
                    _AddTemplateNodes(Tree, Rec);
            }

            Tree.ExpandAll();
            Tree.EndUpdate();
        }

        private TreeNode _AddTemplateNodes(TreeView Tree, MyRecAppData_Template Rec)
        {
            TreeNode Node = MyUserControl.CreateAndAddTreeNodes(Tree, m_Node_Custom.Nodes, LayoutID.SettProg_Template_Custom, new MyProgSett_TemplateItem(Rec));

            MyDlgData_Template_AllUser AllUserData = new MyDlgData_Template_AllUser(Rec.p_Container.p_AllUser_Template, true);
            // Indexer assignment replaces any entry from an earlier tree build for the same
            // record.
            m_Dict_AllUser[Rec] = AllUserData;
            TreeNode Node_AllUser = MyUserControl.CreateAndAddTreeNodes(Tree, Node.Nodes, LayoutID.SettProg_Template_AllUser, new MyProgSett_TemplateItem(Rec));
            AllUserData.Tree_AddNodes(Tree, Node_AllUser.Nodes);

            MyDlgData_User_Template UserData = new MyDlgData_User_Template(Rec.p_Container.p_User_Template);
            m_Dict_User[Rec] = UserData;
            TreeNode Node_User = MyUserControl.CreateAndAddTreeNodes(Tree, Node.Nodes, LayoutID.SettProg_Template_User, new MyProgSett_TemplateItem(Rec));
            UserData.Tree_AddNodes(Tree, Node_User.Nodes, null);

            return Node;
        }

        public override bool IsTreeNodeEqual(MyLayout A, MyLayout B)
        {
            return IsTreeNodeEqual_IdAndParams(A, B);
        }

        private void _OnAddClick(object sender, EventArgs e)
        {
            // Pending input in the visible control is committed first. If that fails, nothing is
            // added.
            if (!p_LayoutHandler.OnReadData()) return;

            // Names are collected before the copy joins the list, so the new name is made unique
            // against the existing templates only.
            MyList<string> Names = new MyList<string>();
            foreach (MyRecAppData_Template Rec in m_List) Names.Add(Rec.p_Name);

            TreeNode Node = p_TreeCtrl.p_TreeView.SelectedNode;
            MyLayout Lay = Node == null ? null : Node.Tag as MyLayout;
            MyProgSett_TemplateItem Item = Lay == null ? null : Lay.FindParam<MyProgSett_TemplateItem>();
            // With no template node selected, the template whose Guid equals
            // MyRecAppData_Template.Switzerland is copied. If that is also absent, nothing
            // happens.
            MyRecAppData_Template SrcRec = Item != null ? Item.p_Rec : m_List.Find(x => x.p_Guid == MyRecAppData_Template.Switzerland);
            if (SrcRec == null) return;

            MyRecAppData_Template NewRec = DbP_Cluster.CpyRec(SrcRec);
            // A zero ID and a fresh Guid keep the copy from sharing identity with its source.
            NewRec.p_ID = 0;
            NewRec.p_Guid = Guid.NewGuid();
            NewRec.p_Name = GetNewUniqueName(SrcRec.p_Name, Names);
            m_List.Add(NewRec);
            m_Hash_New.Add(NewRec);

            p_TreeCtrl.p_TreeView.SelectedNode = _AddTemplateNodes(p_TreeCtrl.p_TreeView, NewRec);
        }

        private void _OnRemoveClick(object sender, EventArgs e)
        {
            TreeNode Node = p_TreeCtrl.p_TreeView.SelectedNode;
            MyLayout Lay = Node == null ? null : Node.Tag as MyLayout;
            MyProgSett_TemplateItem Item = Lay == null ? null : Lay.FindParam<MyProgSett_TemplateItem>();
            // Only nodes carrying a template item can be removed, and never a system template.
            if (Item == null || Item.p_Rec.p_IsSystem) return;

            m_List.Remove(Item.p_Rec);
            if (!m_Hash_New.Remove(Item.p_Rec)) m_List_Del.Add(Item.p_Rec);
            m_Dict_AllUser.Remove(Item.p_Rec);
            m_Dict_User.Remove(Item.p_Rec);

            while (Node.Parent != null && Node.Parent != m_Node_Custom) Node = Node.Parent;
            // Selection moves to the parent before the node is removed.
            p_TreeCtrl.p_TreeView.SelectedNode = Node.Parent;
            Node.Remove();
        }

        #endregion

        public override void OnAcceptBtnClick()
        {
            // The base decides the result. Edits are saved only when it ends in OK.
            base.OnAcceptBtnClick();
            if (DialogResult == DialogResult.OK)
            {
                // The all-user save returns a value that is stored back on the container. The user
                // data saves in place.
                foreach (var Pair in m_Dict_AllUser) Pair.Key.p_Container.p_AllUser_Template = Pair.Value.Save();
                foreach (var Pair in m_Dict_User) Pair.Value.Save();
                // Only custom templates are synchronised, together with the deletion list.
                DbP_Cluster.Synch_Template(new MyList<MyRecAppData_Template>((System.Collections.Generic.IEnumerable<MyRecAppData_Template>)m_List.FindAll(x => x.p_IsCustom)), m_List_Del);
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The layout handler is closed before the base handling runs.
            p_LayoutHandler.OnClose();
            base.OnFormClosed(e);
        }
    }
}
