/*
 * Opens one user's project settings at the page for a main-menu action, optionally narrowed to a
 * module table. ShowDlg returns when no user is given, maps the action to a LayoutID and passes it
 * with the module to the dialog. The dialog keeps both so that IsStartNode can find the matching
 * node. The tree has a Sett_User root with a privileges child and template nodes for the user. On
 * OK the data is saved through OnSave, and a program event asks controls to refresh columns,
 * sorting, privileges, key links and context menus.
 */
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlg_ProjSettUser : MyDlg_ProjSett
    {
        #region static ShowDlg

        public static void ShowDlg(MainAction Action, MyRecMain_User User, MyTblMain_Module Module, MyCult Cult, DocuClassType DocuClass)
        {
            // A null user gives nothing to edit, so no dialog opens and no event fires.
            if (User == null) return;

            LayoutID LayID;
            switch (Action)
            {
                case MainAction.Sett_Proj_User_Privileges:          LayID = LayoutID.SettProj_Privileges; break;
                case MainAction.Sett_Proj_User_AssignementOfKeys:   LayID = LayoutID.SettProj_AssignementOfKeys; break;
                // The four parent actions all open the same Sett_Mod_Parent page; both submenu and
                // matrix actions open Sett_Matrix, and unlisted actions fall back to the Sett_User
                // root page.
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
                    MyEvent.FireProgEventCtrl(null, CtrlFlag.Refresh | CtrlFlag.Columns | CtrlFlag.Sort | CtrlFlag.Privileges | CtrlFlag.KeyLinkMask | CtrlFlag.OnSomethingChanged_PlzRefreshMeIfYouHaveAContextMenu);
            }
        }

        private MyProjSettUserData p_Data
        {
            get { return DataAs<MyProjSettUserData>(); }
        }

        #endregion

        /// <summary>
        /// Target page and optional module for the first selection; they are assigned before
        /// InitDialog and SelectStartNode, so IsStartNode sees them set.
        /// </summary>
        private LayoutID            m_StartLayID;
        private MyTblMain_Module    m_StartTbl;

        public MyDlg_ProjSettUser(MyProjSettUserData Data, LayoutID StartLayID, MyTblMain_Module StartTbl)
        : base(Data)
        {
            m_StartLayID    = StartLayID;
            m_StartTbl      = StartTbl;

            // The initial layout is the Sett_User root with the data as its parameter;
            // SelectStartNode then moves to the requested page.
            InitDialog(FormID.ProjSett, Properties.Resources.Settings_16x16, MyCult.GetStr(StrID.ProjSett_User), null, null,
                       m_Btn_OK, m_Btn_Cancel, null, null, null,
                       NewLayoutHandler(),
                       new MyLayout(LayoutID.Sett_User, Data), null, FormFlag.None);

            SelectStartNode();
        }

        #region Tree

        public override void OnCreateTree()
        {
            TreeView Tree = BeginTree();
            // Root is the Sett_User node; the privileges and template nodes go below it, and only
            // the root is expanded, so deeper levels stay collapsed.
            TreeNode Root = MyUserControl.CreateAndAddTreeNodes(Tree, Tree.Nodes, LayoutID.Sett_User, p_Data);
            MyUserControl.CreateAndAddTreeNodes(Tree, Root.Nodes, LayoutID.SettProj_Privileges, p_Data);
            p_Data.p_TemplateData.Tree_AddNodes(Tree, Root.Nodes, p_Data.p_RecUser);
            Root.Expand();
            Tree.EndUpdate();
        }

        protected override bool IsStartNode(TreeNode Node)
        {
            MyLayout Lay = Node.Tag as MyLayout;
            // A node matches when its layout has the start ID and no module was requested, the
            // node carries no module, or it carries the very same module instance. Example: for
            // Sett_Mod with module M, the first Sett_Mod node in pre-order that holds M or holds
            // no module is chosen.
            return Lay != null && Lay.p_ID == m_StartLayID && (m_StartTbl == null || Lay.FindParam<MyTblMain_Module>() == null || Lay.FindParam<MyTblMain_Module>() == m_StartTbl);
        }

        #endregion

        protected override void OnSave()
        {
            p_Data.Save();
        }
    }
}
