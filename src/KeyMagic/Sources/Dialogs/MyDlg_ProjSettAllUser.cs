/*
 * Opens the all-user project settings at the page that matches a main-menu action. ShowDlg maps
 * the action to a LayoutID, builds and loads MyDlgData_ProjSettAllUser with that ID and the
 * caller's parameters, and shows the dialog modally over the main form. The tree comes from the
 * data's all-user data, and the data object decides which node is the start node. An OK result
 * saves through OnSave, then fires a program event that asks controls to refresh rows, columns and
 * language.
 */
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Printing;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlg_ProjSettAllUser : MyDlg_ProjSett
    {
        #region static ShowDlg

        public static void ShowDlg(MainAction Action, object[] Param)
        {
            LayoutID LayID;
            switch (Action)
            {
                case MainAction.Sett_Proj_UserAll_DocuParent:       LayID = LayoutID.Docu_ClassParent; break;
                case MainAction.Sett_Proj_UserAll_Docu:             LayID = LayoutID.Docu_Class; break;
                case MainAction.Sett_Proj_UserAll_DescParent:       LayID = LayoutID.Sett_DescParent; break;
                case MainAction.Sett_Proj_UserAll_FldDescParent:    LayID = LayoutID.Sett_FldDesc; break;
                case MainAction.Sett_Proj_UserAll_FldDesc:          LayID = LayoutID.Sett_FldDesc_Cult; break;
                case MainAction.Sett_Proj_UserAll_StatusDescParent: LayID = LayoutID.Sett_StatusDesc; break;
                case MainAction.Sett_Proj_UserAll_StatusDesc:       LayID = LayoutID.Sett_StatusDesc_Cult; break;
                default:                                            LayID = LayoutID.Sett_AllUser_Options; break;
            }

            MyDlgData_ProjSettAllUser Data = new MyDlgData_ProjSettAllUser(LayID, Param);
            Data.Load();
            using (MyDlg_ProjSettAllUser Dlg = new MyDlg_ProjSettAllUser(Data))
            {
                if (Dlg.ShowDialog(Program.MainForm) == DialogResult.OK)
                    MyEvent.FireProgEventCtrl(null, CtrlFlag.Refresh | CtrlFlag.Columns | CtrlFlag.Lang);
            }
        }

        private MyDlgData_ProjSettAllUser p_Data
        {
            get { return DataAs<MyDlgData_ProjSettAllUser>(); }
        }

        #endregion

        public MyDlg_ProjSettAllUser(MyDlgData_ProjSettAllUser Data)
        : base(Data)
        {
            // The initial layout is always Sett_DescParent, whatever LayID is; SelectStartNode
            // moves to the requested node afterwards.
            InitDialog(FormID.ProjSett, Properties.Resources.Settings_16x16, MyCult.GetStr(StrID.ProjSett_AllUser), null, null,
                       m_Btn_OK, m_Btn_Cancel, null, null, null,
                       NewLayoutHandler(),
                       LayoutID.Sett_DescParent);

            SelectStartNode();
        }

        #region Tree

        public override void OnCreateTree()
        {
            TreeView Tree = BeginTree();
            // Nodes are added under the top level of the tree; EndUpdate closes the BeginUpdate
            // opened in BeginTree.
            p_Data.p_AllUserData.Tree_AddNodes(Tree, Tree.Nodes);
            Tree.EndUpdate();
        }

        protected override bool IsStartNode(TreeNode Node)
        {
            // The match is decided by the data object, which was built with the LayoutID chosen in
            // ShowDlg.
            return p_Data.IsTreeTreeNodeEqual(Node);
        }

        #endregion

        protected override void OnSave()
        {
            p_Data.Save();
        }
    }
}
