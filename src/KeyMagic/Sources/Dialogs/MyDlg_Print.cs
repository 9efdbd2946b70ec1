/*
 * Lets the user pick one of several prepared print documents and print it. ShowDlg turns away
 * empty input, the tree lists the documents grouped by type, and three panes show the tree, the
 * settings and a preview side by side. Accepting reads the settings back and takes the document
 * attached to the current layout. That document is initialized and loaded, its pre-hook may veto
 * the job, and it is then printed behind a progress dialog before the form closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Print;
using KeyMagic.Sources.Printing;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlg_Print : MyForm
    {
        #region Controls

        private SplitContainer  m_Split;
        private SplitContainer  m_Split2;
        private Panel           m_Panel_Tree;
        private Panel           m_Panel_Ctrl;
        private Panel           m_Panel_Preview;
        private Panel           m_Panel_Btn;
        private Button          m_Btn_Print;
        private Button          m_Btn_Cancel;

        #endregion

        #region static ShowDlg

        public static DialogResult ShowDlg(MyDlgData_Print Data)
        {
            // A null or empty document list, or a missing start layout, shows a nothing-to-print
            // message instead of an empty dialog, and the caller gets Cancel.
            if (Data.p_PrintDocList == null || Data.p_PrintDocList.Count == 0 || Data.p_Lay == null)
            {
                MyDlg_MsgBox.ShowDlg_Info(Program.MainForm, MyCult.GetStr(StrID.NothingToPrint), null, MessageBoxOpt.BtnInfo_OK);
                return DialogResult.Cancel;
            }
            using (MyDlg_Print Dlg = new MyDlg_Print(Data))
            {
                return Dlg.ShowDialog(Program.MainForm);
            }
        }

        private MyDlgData_Print p_Data
        {
            get { return DataAs<MyDlgData_Print>(); }
        }

        #endregion

        public MyDlg_Print(MyDlgData_Print Data)
        : base(Data)
        {
            InitDialog(FormID.Print, Properties.Resources.Printer_16x16, MyCult.GetStr(StrID.Print), null, null,
                       m_Btn_Print, m_Btn_Cancel, null, null, null,
                       new MyLayoutHandler(this, new UserCtrlID[] { UserCtrlID.Row1_Col1, UserCtrlID.Row1_Col2, UserCtrlID.Row1_Col3 }, new Panel[] { m_Panel_Tree, m_Panel_Ctrl, m_Panel_Preview }, null),
                       Data.p_Lay, null, FormFlag.None);
        }

        public override void OnMyInitComponents()
        {
            m_Split         = new SplitContainer();
            m_Split2        = new SplitContainer();
            m_Panel_Tree    = new Panel();
            m_Panel_Ctrl    = new Panel();
            m_Panel_Preview = new Panel();
            m_Panel_Btn     = new Panel();
            m_Btn_Print     = new Button();
            m_Btn_Cancel    = new Button();

            SuspendLayout();

            m_Panel_Tree.Dock       = DockStyle.Fill;
            m_Panel_Ctrl.Dock       = DockStyle.Fill;
            m_Panel_Preview.Dock    = DockStyle.Fill;
            m_Split.Dock            = DockStyle.Fill;
            // The outer split gives the tree 220 pixels. The inner split then gives the settings
            // pane 340 pixels and the preview the rest.
            m_Split.SplitterDistance = 220;
            m_Split.Panel1.Controls.Add(m_Panel_Tree);
            m_Split2.Dock           = DockStyle.Fill;
            m_Split2.SplitterDistance = 340;
            m_Split2.Panel1.Controls.Add(m_Panel_Ctrl);
            m_Split2.Panel2.Controls.Add(m_Panel_Preview);
            m_Split.Panel2.Controls.Add(m_Split2);

            m_Btn_Print.Anchor      = AnchorStyles.Top | AnchorStyles.Right;
            // In the 1100-wide panel, Print spans 880 to 980 and Cancel 990 to 1090, leaving a
            // 10-pixel right margin that the right anchor keeps on resize.
            m_Btn_Print.Location    = new Point(880, 8);
            m_Btn_Print.Size        = new Size(100, 26);
            m_Btn_Print.Text        = MyCult.GetStr(StrID.Print);
            m_Btn_Print.Name        = "m_Btn_Print";
            m_Btn_Print.UseVisualStyleBackColor = true;

            m_Btn_Cancel.Anchor     = AnchorStyles.Top | AnchorStyles.Right;
            m_Btn_Cancel.Location   = new Point(990, 8);
            m_Btn_Cancel.Size       = new Size(100, 26);
            m_Btn_Cancel.Text       = MyCult.GetStr(StrID.Cancel);
            m_Btn_Cancel.Name       = "m_Btn_Cancel";
            m_Btn_Cancel.DialogResult = DialogResult.Cancel;
            m_Btn_Cancel.UseVisualStyleBackColor = true;

            m_Panel_Btn.Dock        = DockStyle.Bottom;
            m_Panel_Btn.Size        = new Size(1100, 42);
            m_Panel_Btn.Controls.AddRange(new Control[] { m_Btn_Print, m_Btn_Cancel });

            ClientSize      = new Size(1100, 680);
            MinimumSize     = new Size(700, 400);
            StartPosition   = FormStartPosition.CenterParent;
            ShowInTaskbar   = false;
            MinimizeBox     = false;
            Controls.Add(m_Split);
            Controls.Add(m_Panel_Btn);
            Name            = "MyDlg_Print";

            BindDialogCtrls(m_Split, m_Split2);
            p_AcceptBtn     = m_Btn_Print;
            p_CancelBtn     = m_Btn_Cancel;

            ResumeLayout(false);
        }

        #region Tree

        public override void OnCreateTree()
        {
            TreeView Tree = p_TreeCtrl.p_TreeView;
            Tree.BeginUpdate();
            Tree.Nodes.Clear();
            TreeNode Parent = null;
            DocuType ParentType = DocuType.Unknown;
            // A new parent node starts whenever a document's type differs from the previous one,
            // so only consecutive documents share a parent. For example, types A, A, B, A give
            // three parents, and the last A sits under a parent of its own. Keeping same-type
            // documents adjacent in the list gives one parent per type.
            foreach (MyPrintDoc Doc in p_Data.p_PrintDocList)
            {
                if (Parent == null || ParentType != Doc.p_Docu.p_Type)
                {
                    ParentType = Doc.p_Docu.p_Type;
                    Parent = MyUserControl.CreateAndAddTreeNodes(Tree, Tree.Nodes, MyCont_Docu.Type2ParentPrintLayoutID(ParentType), Doc);
                }
                MyUserControl.CreateAndAddTreeNodes(Tree, Parent.Nodes, MyCont_Docu.Type2PrintLayoutID(Doc.p_Docu.p_Type), Doc);
            }
            Tree.ExpandAll();
            Tree.EndUpdate();
        }

        public override bool IsTreeNodeEqual(MyLayout A, MyLayout B)
        {
            if (A == null || B == null || A.p_ID != B.p_ID)
                return false;
            // Two nodes match only when they have the same layout ID and carry the same print
            // document, as compared with ==, so a parent node and a child node of one document are
            // kept apart.
            return A.FindParam<MyPrintDoc>() == B.FindParam<MyPrintDoc>();
        }

        #endregion

        #region Print

        private MyPrintDoc _GetCurrentDoc()
        {
            MyLayout Lay = p_LayoutHandler.GetCurrentLay();
            return Lay == null ? null : Lay.FindParam<MyPrintDoc>();
        }

        public override void OnAcceptBtnClick()
        {
            // If the settings cannot be read back, the dialog stays open and nothing is printed.
            if (!p_LayoutHandler.OnReadData())
            {
                DialogResult = DialogResult.None;
                return;
            }
            MyPrintDoc Doc = _GetCurrentDoc();
            if (Doc == null)
            {
                DialogResult = DialogResult.None;
                return;
            }
            // Initialization and data loading happen only for the document actually printed.
            // Loading is skipped when the document reports it is not required.
            Doc.Ensure_Initialization();
            if (Doc.IsDocDataLoadRequired())
                Doc.LoadDocData(null);
            // When the pre-hook cancels, the dialog stays open so another document or other
            // settings can be chosen.
            Doc.Print_PreHook(out bool Cancelled);
            if (Cancelled)
            {
                DialogResult = DialogResult.None;
                return;
            }
            // StandardPrintController prints without the status window that System.Drawing
            // printing shows by default, leaving progress display to ShowProgressDlgAndPrint.
            Doc.PrintController = new System.Drawing.Printing.StandardPrintController();
            Doc.ShowProgressDlgAndPrint(this);
            // OK is set and Close is called explicitly so the dialog ends right after the print
            // job is handed off.
            DialogResult = DialogResult.OK;
            Close();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            p_LayoutHandler.OnClose();
            base.OnFormClosed(e);
        }

        #endregion
    }
}
