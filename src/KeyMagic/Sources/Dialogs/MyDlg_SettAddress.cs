/*
 * Edits address-and-logo settings in a two-column list dialog: a tree of fixed and other address
 * entries, and a content panel for the chosen entry. The tree has one parent node per list of the
 * loaded MyDlgData_ProgSettAddress, with one child per MyCtrlSetAddrData. Nodes match when both
 * the layout ID and the item instance agree. Add and Remove change the data and the tree together,
 * and new entries go only under the "other" parent. The data object is loaded before the dialog,
 * disposed after it, and saved on OK.
 */
using System;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlg_SettAddress : MyDlg_ProgSettList
    {
        /// <summary>
        /// Parent node for added entries; it is set in OnCreateTree and read by OnAddClick, so the
        /// tree must be built before Add is used.
        /// </summary>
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

        #region Tree

        public override void OnCreateTree()
        {
            TreeView Tree = p_TreeCtrl.p_TreeView;
            // Unsubscribing before subscribing keeps one BeforeSelect handler across rebuilds.
            Tree.BeforeSelect -= OnTreeBeforeSelect;
            Tree.BeforeSelect += OnTreeBeforeSelect;
            Tree.BeginUpdate();
            Tree.Nodes.Clear();

            TreeNode Node_Fix = MyUserControl.CreateAndAddTreeNodes(Tree, Tree.Nodes, LayoutID.Sett_Prog_Address_Fix_Parent, p_Data);
            m_Node_Other = MyUserControl.CreateAndAddTreeNodes(Tree, Tree.Nodes, LayoutID.Sett_Prog_Address_Other_Parent, p_Data);

            foreach (MyCtrlSetAddrData Item in p_Data.p_List_Fix)
                MyUserControl.CreateAndAddTreeNodes(Tree, Node_Fix.Nodes, LayoutID.Sett_Prog_Address_Fix, p_Data, Item);
            foreach (MyCtrlSetAddrData Item in p_Data.p_List_Other)
                MyUserControl.CreateAndAddTreeNodes(Tree, m_Node_Other.Nodes, LayoutID.Sett_Prog_Address_Other, p_Data, Item);

            // All levels are expanded, so every entry is visible at once.
            Tree.ExpandAll();
            Tree.EndUpdate();
        }

        public override bool IsTreeNodeEqual(MyLayout A, MyLayout B)
        {
            if (A == null || B == null || A.p_ID != B.p_ID) return false;
            // Items are compared by reference; parent nodes hold no item, so two layouts with the
            // same parent ID compare equal through null == null.
            return A.FindParam<MyCtrlSetAddrData>() == B.FindParam<MyCtrlSetAddrData>();
        }

        protected override void OnAddClick(object sender, EventArgs e)
        {
            // The current page's edits are read first; if OnReadData returns false, nothing is
            // added.
            if (!p_LayoutHandler.OnReadData()) return;

            MyList<string> Names = new MyList<string>();
            // Only the descriptions of "other" entries are collected for the unique-name check;
            // fixed entries are left out.
            foreach (MyCtrlSetAddrData Item in p_Data.p_List_Other) Names.Add(Item.p_Desc);

            MyCtrlSetAddrData NewItem = p_Data.AddNew(GetNewUniqueName(MyCult.GetStr(StrID.Address), Names));
            // The new node is added under the "other" parent and selected right away.
            p_TreeCtrl.p_TreeView.SelectedNode = MyUserControl.CreateAndAddTreeNodes(p_TreeCtrl.p_TreeView, m_Node_Other.Nodes, LayoutID.Sett_Prog_Address_Other, p_Data, NewItem);
        }

        protected override void OnRemoveClick(object sender, EventArgs e)
        {
            TreeNode Node = p_TreeCtrl.p_TreeView.SelectedNode;
            MyLayout Lay = Node == null ? null : Node.Tag as MyLayout;
            MyCtrlSetAddrData Item = Lay == null ? null : Lay.FindParam<MyCtrlSetAddrData>();
            // A null item is passed on when no node or a parent node is selected; Remove decides,
            // and a false result leaves the tree unchanged.
            if (!p_Data.Remove(Item)) return;

            // The selection moves to the parent before the node is removed.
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
    }
}
