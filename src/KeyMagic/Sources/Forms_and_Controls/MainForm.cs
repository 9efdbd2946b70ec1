/*
 * This is the program's main window, with two stacked panes on the left and one on the right, each
 * with its own tool strip. On load it asks for a login, then initialises main actions and may open
 * a project file given on the command line. Closing is first routed through MyMainAction, which
 * can cancel it. The navigation tree is rebuilt only when switching between a project tree and the
 * start tree. In project mode it lists the module views and the sub-views found by name in the
 * LayoutID enum.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Threading;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Forms_and_Controls
{
    public class MainForm : MyForm
    {
        #region Fields
        private MenuStrip       m_MenuStrip;
        private MyStatusStrip   m_StatusStrip;
        private SplitContainer  m_VerSplit1;
        private SplitContainer  m_HorSplitA;
        private Panel           m_Pan_Row1_Col1;
        private Panel           m_Pan_Row2_Col1;
        private Panel           m_Pan_Row1_Col2;
        private MyToolStrip     m_Ts_Row1_Col1;
        private MyToolStrip     m_Ts_Row2_Col1;
        private MyToolStrip     m_Ts_Row1_Col2;
        /// <summary>
        /// Records which kind of tree was built last, project or start, so OnCreateTree can skip a
        /// rebuild when the kind has not changed.
        /// </summary>
        private bool            m_TreeIsProj;
        #endregion

        #region Construction
        public MainForm()
        {
        }

        public override void OnMyInitComponents()
        {
            SuspendLayout();

            m_MenuStrip = new MenuStrip { Dock = DockStyle.Top, Name = "MainMenu" };
            m_StatusStrip = new MyStatusStrip { Dock = DockStyle.Bottom };

            // FixedPanel.Panel1 keeps the left column's width when the window is resized, so only
            // the right side grows or shrinks.
            m_VerSplit1 = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Vertical, FixedPanel = FixedPanel.Panel1 };
            m_HorSplitA = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };

            m_Ts_Row1_Col1 = new MyToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };
            m_Ts_Row2_Col1 = new MyToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };
            m_Ts_Row1_Col2 = new MyToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };

            m_Pan_Row1_Col1 = new Panel { Bounds = new Rectangle(0, 28, 280, 400) };
            m_Pan_Row2_Col1 = new Panel { Bounds = new Rectangle(0, 28, 280, 200) };
            m_Pan_Row1_Col2 = new Panel { Bounds = new Rectangle(0, 28, 900, 600) };

            m_HorSplitA.Panel1.Controls.Add(m_Pan_Row1_Col1);
            m_HorSplitA.Panel1.Controls.Add(m_Ts_Row1_Col1);
            m_HorSplitA.Panel2.Controls.Add(m_Pan_Row2_Col1);
            m_HorSplitA.Panel2.Controls.Add(m_Ts_Row2_Col1);
            m_VerSplit1.Panel1.Controls.Add(m_HorSplitA);
            m_VerSplit1.Panel2.Controls.Add(m_Pan_Row1_Col2);
            m_VerSplit1.Panel2.Controls.Add(m_Ts_Row1_Col2);

            // The Fill container is added first. WinForms lays out docked controls starting from
            // the last added one, so the menu and status strip claim their edges and the split
            // container fills what remains.
            Controls.Add(m_VerSplit1);
            Controls.Add(m_StatusStrip);
            Controls.Add(m_MenuStrip);
            MainMenuStrip = m_MenuStrip;

            ClientSize = new Size(1200, 800);
            StartPosition = FormStartPosition.CenterScreen;
            Text = MyDefines.Name_Prog(MyDefines.m_ProgVariant);

            BindDialogCtrls(m_VerSplit1, null, m_HorSplitA, null);

            // ResumeLayout(false) followed by PerformLayout applies layout once, after every
            // control is in place.
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion

        #region Load, Close
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The layout handler pairs each UserCtrlID with the panel and tool strip at the same
            // array index, so the three arrays must stay in the same order.
            InitDialog(FormID.Main, MyImageResource.GetImage(ImgID.Virtual_ProgLogo_16x16), MyCult.GetStr(StrID.MainTitle), null, null,
                       null, null, m_StatusStrip, null, null,
                       new MyLayoutHandler(this,
                                           new UserCtrlID[] { UserCtrlID.Row1_Col1, UserCtrlID.Row2_Col1, UserCtrlID.Row1_Col2 },
                                           new Panel[] { m_Pan_Row1_Col1, m_Pan_Row2_Col1, m_Pan_Row1_Col2 },
                                           new ToolStrip[] { m_Ts_Row1_Col1, m_Ts_Row2_Col1, m_Ts_Row1_Col2 },
                                           MyLayoutHandler.ShouldChange_Always),
                       null, null, FormFlag.None);

            // After a failed or cancelled login, Close is queued with BeginInvoke so the form is
            // not closed while OnLoad is still running. On_Init and file opening are skipped.
            if (!Login(this))
            {
                BeginInvoke(new MethodInvoker(Close));
                return;
            }

            MyMainAction.On_Init();

            // The first non-blank startup argument is treated as a project file. For example, with
            // the arguments " " and "proj", "proj" is used, but only if File.Exists confirms it;
            // otherwise nothing is opened and no message is shown.
            string FileName = Program.StartupArgs == null ? null : Program.StartupArgs.FirstOrDefault(x => !string.IsNullOrWhiteSpace(x));
            if (FileName != null && File.Exists(FileName))
            {
                // Opening is queued so it runs after loading has finished, and the path is made
                // absolute beforehand.
                BeginInvoke(new MethodInvoker(() => MyMainAction.OnAction(MainAction.ProjectOpen_ByFile, Path.GetFullPath(FileName))));
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The ProgramClosing action receives the event args and may set Cancel. The base
            // handler runs only if closing goes ahead.
            MyMainAction.OnAction(MainAction.ProgramClosing, e);
            if (e.Cancel) return;
            base.OnFormClosing(e);
        }

        /// <summary>
        /// With login turned off, the administrator becomes the logged-in user if nobody is, and
        /// the method returns true. Otherwise it builds a login dialog on the fly and succeeds only
        /// if the dialog returns OK and DbP_Cluster.User_LoggedIn is non-null afterwards, so OK
        /// alone is not enough.
        /// </summary>
        public static bool Login(IWin32Window Owner)
        {
            if (!DbP_Cluster.Cus_UseLogin)
            {
                if (DbP_Cluster.User_LoggedIn == null) DbP_Cluster.User_LoggedIn = DbP_Cluster.User_Administrator;
                return true;
            }

            using (MyForm Dlg = new MyForm())
            {
                Panel Pan = new Panel { Dock = DockStyle.Fill };
                Dlg.Controls.Add(Pan);
                Dlg.ClientSize = new Size(400, 250);
                Dlg.FormBorderStyle = FormBorderStyle.FixedDialog;
                Dlg.MaximizeBox = Dlg.MinimizeBox = false;
                Dlg.ShowInTaskbar = false;
                Dlg.StartPosition = FormStartPosition.CenterScreen;
                Dlg.InitDialog(FormID.Login, null, MyCult.GetStr(StrID.Registration), null, null, null, null, null, null, null,
                               new MyLayoutHandler(Dlg, new UserCtrlID[] { UserCtrlID.Row1_Col2 }, new Panel[] { Pan }, null),
                               new MyLayout(LayoutID.Login), null, FormFlag.None);
                return Dlg.ShowDialog(Owner) == DialogResult.OK && DbP_Cluster.User_LoggedIn != null;
            }
        }
        #endregion

        #region Wait
        /// <summary>
        /// Starts a wait indicator on the main status strip. The minimum wait time and the text are
        /// passed on unchanged.
        /// </summary>
        public MyForm_Wait NewWait(int MinWaitInMilliseconds, string Text)
        {
            return OnWaitStatusStrip_Start(m_StatusStrip, MinWaitInMilliseconds, Text);
        }
        #endregion

        #region Tree
        /// <summary>
        /// Two nodes count as equal only when both layouts exist and share an ID, so null on either
        /// side, or on both, is never equal.
        /// </summary>
        public override bool IsTreeNodeEqual(MyLayout A, MyLayout B)
        {
            return A != null && B != null && A.p_ID == B.p_ID;
        }

        public override void OnCreateTree()
        {
            TreeView Tree = p_TreeCtrl.p_TreeView;
            TreeID ID = p_TreeCtrl.p_Lay.p_TreeID;
            // Every tree ID other than Start, Unknown, NoTree and UseFormID selects the project
            // tree.
            bool IsProj = ID != TreeID.Start && ID != TreeID.Unknown && ID != TreeID.NoTree && ID != TreeID.UseFormID;
            // Rebuilds only when the tree is empty or its kind changed. Staying in the same kind
            // keeps the existing nodes and their expanded state.
            if (Tree.Nodes.Count > 0 && IsProj == m_TreeIsProj) return;
            m_TreeIsProj = IsProj;

            // BeginUpdate and EndUpdate suppress redrawing while nodes are cleared and added.
            Tree.BeginUpdate();
            Tree.Nodes.Clear();
            if (IsProj)
            {
                // In the project tree, one module root holds a node for each module view, and each
                // of those gets its sub-views. Project and program info nodes follow at the top
                // level.
                TreeNode Root = MyUserControl.CreateAndAddTreeNodes(Tree, Tree.Nodes, LayoutID.Proj_Modules);
                MyUserControl.CreateAndAddTreeNodes(Tree, Root.Nodes, LayoutID.LockSys, LayoutID.Key, LayoutID.Cyl, LayoutID.Person, LayoutID.Build, LayoutID.Order,
                                                    LayoutID.JourKey, LayoutID.JourCyl, LayoutID.JourOrd);
                foreach (TreeNode Node in Root.Nodes) _AddSubViewNodes(Tree, Node);
                MyUserControl.CreateAndAddTreeNodes(Tree, Tree.Nodes, LayoutID.Infos_Project);
                MyUserControl.CreateAndAddTreeNodes(Tree, Tree.Nodes, LayoutID.Infos_Prog, LayoutID.Infos_License, LayoutID.Infos_Article);
                Root.Expand();
            }
            else
            {
                MyUserControl.CreateAndAddTreeNodes(Tree, Tree.Nodes, LayoutID.Start_Lru, LayoutID.Infos_Prog, LayoutID.Infos_License, LayoutID.Infos_Article);
            }
            Tree.EndUpdate();
        }

        // the views of a module with another one, named after both (LockSys_Key, LockSys_Key_Person, Key_Cyl_SideA ...)
        private static void _AddSubViewNodes(TreeView Tree, TreeNode Node)
        {
            // The prefix is the parent's layout ID plus an underscore, for example "LockSys_".
            string Prefix = ((MyLayout)Node.Tag).p_ID + "_";
            foreach (LayoutID ID in Enum.GetValues(typeof(LayoutID)))
            {
                // Rest is the enum name after the prefix, with _SideA and _SideB removed. For
                // example, under "Key", "Key_Cyl_SideA" gives "Cyl". Under "LockSys",
                // "LockSys_Key_Person" gives "Key_Person".
                string Rest = ID.ToString().StartsWith(Prefix) ? ID.ToString().Substring(Prefix.Length).Replace("_SideA", "").Replace("_SideB", "") : null;
                // The && binds tighter than the ||s. Skipped are names without the prefix, names
                // still containing "_", which belong one level deeper and are reached when
                // recursing from that node, and names containing "Struct" unless they are exactly
                // "StructInfo".
                if (Rest == null || Rest.Contains("_") || Rest.Contains("Struct") && Rest != "StructInfo") continue;
                MyLayout Lay = MyLayout.New(ID);
                // Layouts whose tree ID is UseFormID get no node.
                if (Lay.p_TreeID == TreeID.UseFormID) continue;
                // Each new node is searched again with its own ID as the prefix. So
                // "LockSys_Key_Person" ends up under the "LockSys_Key" node.
                _AddSubViewNodes(Tree, MyUserControl.CreateAndAddTreeNodes(Tree, Node.Nodes, Lay));
            }
        }

        public override void OnCreateTreeStrip()
        {
            // The tree strip shows the open project's file name without its extension, or the
            // Start text when no database is open.
            string Title = DbM_Cluster.M != null && DbM_Cluster.M.m_IsOpen ? Path.GetFileNameWithoutExtension(DbM_Cluster.M.m_FileName) : MyCult.GetStr(StrID.Start);
            MyUserControl.RefreshToolStripItems(p_TreeCtrl.p_Strip, MyUserControl.CreateToolStripLabel(Title));
        }
        #endregion
    }
}
