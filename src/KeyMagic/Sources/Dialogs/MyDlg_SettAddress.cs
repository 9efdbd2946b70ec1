using System;
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlg_SettAddress : MyForm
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

        private TreeNode                        m_Node_Other;

        #region static ShowDlg

        public static void ShowDlg(IWin32Window Owner, bool InProgSett)
        {
            using (MyDlgData_ProgSettAddress Data = new MyDlgData_ProgSettAddress(InProgSett))
            {
                Data.Load();
                using (MyDlg_SettAddress Dlg = new MyDlg_SettAddress(Data))
                {
                    Dlg.ShowDialog(Owner);
                }
            }
        }

        private MyDlgData_ProgSettAddress p_Data
        {
            get { return DataAs<MyDlgData_ProgSettAddress>(); }
        }

        #endregion

        public MyDlg_SettAddress(MyDlgData_ProgSettAddress Data)
        : base(Data)
        {
            InitDialog(FormID.ProgSett_Addresses, Properties.Resources.Address_16x16, MyCult.GetStr(StrID.AddressAndLogos), null, null,
                       m_Btn_OK, m_Btn_Cancel, null, null, null,
                       new MyLayoutHandler(this, new UserCtrlID[] { UserCtrlID.Row1_Col1, UserCtrlID.Row1_Col2 }, new Panel[] { m_Panel_Tree, m_Panel_Ctrl }, null),
                       LayoutID.Sett_Prog_Address_Fix_Parent);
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
            Name            = "MyDlg_SettAddress";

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

            TreeNode Node_Fix = MyUserControl.CreateAndAddTreeNodes(Tree, Tree.Nodes, LayoutID.Sett_Prog_Address_Fix_Parent, p_Data);
            m_Node_Other = MyUserControl.CreateAndAddTreeNodes(Tree, Tree.Nodes, LayoutID.Sett_Prog_Address_Other_Parent, p_Data);

            foreach (MyCtrlSetAddrData Item in p_Data.p_List_Fix)
                MyUserControl.CreateAndAddTreeNodes(Tree, Node_Fix.Nodes, LayoutID.Sett_Prog_Address_Fix, p_Data, Item);
            foreach (MyCtrlSetAddrData Item in p_Data.p_List_Other)
                MyUserControl.CreateAndAddTreeNodes(Tree, m_Node_Other.Nodes, LayoutID.Sett_Prog_Address_Other, p_Data, Item);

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
            return A.FindParam<MyCtrlSetAddrData>() == B.FindParam<MyCtrlSetAddrData>();
        }

        private void _OnAddClick(object sender, EventArgs e)
        {
            if (!p_LayoutHandler.OnReadData()) return;

            MyList<string> Names = new MyList<string>();
            foreach (MyCtrlSetAddrData Item in p_Data.p_List_Other) Names.Add(Item.p_Desc);

            MyCtrlSetAddrData NewItem = p_Data.AddNew(GetNewUniqueName(MyCult.GetStr(StrID.Address), Names));
            p_TreeCtrl.p_TreeView.SelectedNode = MyUserControl.CreateAndAddTreeNodes(p_TreeCtrl.p_TreeView, m_Node_Other.Nodes, LayoutID.Sett_Prog_Address_Other, p_Data, NewItem);
        }

        private void _OnRemoveClick(object sender, EventArgs e)
        {
            TreeNode Node = p_TreeCtrl.p_TreeView.SelectedNode;
            MyLayout Lay = Node == null ? null : Node.Tag as MyLayout;
            MyCtrlSetAddrData Item = Lay == null ? null : Lay.FindParam<MyCtrlSetAddrData>();
            if (!p_Data.Remove(Item)) return;

            p_TreeCtrl.p_TreeView.SelectedNode = Node.Parent;
            Node.Remove();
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
