/*
 * Shows a modal reminders window with a tree column of fixed width and a content column, each
 * topped by its own tool strip, plus a single Close button. The layout handler maps the two
 * columns to these panels and tool strips and starts at the Reminder layout. The tree has a
 * Reminder root with person, key and cylinder children. Nodes count as equal when their layout IDs
 * match, with parameters ignored. No data object is given to the base form, and no accept button
 * is set.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlg_Reminder : MyForm
    {
        #region Controls

        private SplitContainer  m_VerSplit1;
        private Panel           m_Panel_Tree;
        private Panel           m_Panel_Ctrl;
        private MyToolStrip     m_Ts_Tree;
        private MyToolStrip     m_Ts_Ctrl;
        private Panel           m_Panel_Btn;
        private Button          m_Btn_Close;

        #endregion

        #region static ShowDlg

        public static void ShowDlg(IWin32Window Owner)
        {
            using (MyDlg_Reminder Dlg = new MyDlg_Reminder())
            {
                Dlg.ShowDialog(Owner);
            }
        }

        #endregion

        public MyDlg_Reminder()
        {
            // The accept slot is null; the Close button is passed in the cancel position.
            InitDialog(FormID.Reminder, MyImageResource.GetImage(ImgID.Reminder_16x16), MyCult.GetStr(StrID.Reminders), null, null,
                       null, m_Btn_Close, null, null, null,
                       new MyLayoutHandler(this, new UserCtrlID[] { UserCtrlID.Row1_Col1, UserCtrlID.Row1_Col2 },
                                           new Panel[] { m_Panel_Tree, m_Panel_Ctrl }, new ToolStrip[] { m_Ts_Tree, m_Ts_Ctrl }),
                       LayoutID.Reminder);
        }

        public override void OnMyInitComponents()
        {
            m_VerSplit1     = new SplitContainer();
            m_Panel_Tree    = new Panel();
            m_Panel_Ctrl    = new Panel();
            m_Ts_Tree       = new MyToolStrip();
            m_Ts_Ctrl       = new MyToolStrip();
            m_Panel_Btn     = new Panel();
            m_Btn_Close     = new Button();

            SuspendLayout();

            m_VerSplit1.Dock            = DockStyle.Fill;
            // FixedPanel.Panel1 keeps the tree column's width when the form is resized, so any
            // extra width goes to the content column.
            m_VerSplit1.FixedPanel      = FixedPanel.Panel1;
            m_VerSplit1.Name            = "m_VerSplit1";
            m_Ts_Tree.Dock              = DockStyle.Top;
            m_Ts_Tree.GripStyle         = ToolStripGripStyle.Hidden;
            m_Ts_Ctrl.Dock              = DockStyle.Top;
            m_Ts_Ctrl.GripStyle         = ToolStripGripStyle.Hidden;
            // The panels are not docked; their bounds start 28 pixels down, leaving room for the
            // tool strips docked at the top.
            m_Panel_Tree.Bounds         = new Rectangle(0, 28, 200, 400);
            m_Panel_Ctrl.Bounds         = new Rectangle(0, 28, 600, 400);
            m_VerSplit1.Panel1.Controls.Add(m_Panel_Tree);
            m_VerSplit1.Panel1.Controls.Add(m_Ts_Tree);
            m_VerSplit1.Panel2.Controls.Add(m_Panel_Ctrl);
            m_VerSplit1.Panel2.Controls.Add(m_Ts_Ctrl);

            // The top-right anchor keeps the button at the right edge; 690 + 100 = 790 leaves a
            // 10-pixel margin in the 800-wide button panel.
            m_Btn_Close.Anchor          = AnchorStyles.Top | AnchorStyles.Right;
            m_Btn_Close.Location        = new Point(690, 8);
            m_Btn_Close.Size            = new Size(100, 26);
            m_Btn_Close.Text            = MyCult.GetStr(StrID.Close);
            m_Btn_Close.Name            = "m_Btn_Close";
            // Because DialogResult is Cancel, a click closes the modal dialog with Cancel.
            m_Btn_Close.DialogResult    = DialogResult.Cancel;
            m_Btn_Close.UseVisualStyleBackColor = true;

            m_Panel_Btn.Dock            = DockStyle.Bottom;
            m_Panel_Btn.Size            = new Size(800, 42);
            m_Panel_Btn.Name            = "m_Panel_Btn";
            m_Panel_Btn.Controls.Add(m_Btn_Close);

            ClientSize      = new Size(800, 560);
            StartPosition   = FormStartPosition.CenterParent;
            ShowInTaskbar   = false;
            MinimizeBox     = false;
            Controls.Add(m_VerSplit1);
            Controls.Add(m_Panel_Btn);
            Name            = "MyDlg_Reminder";

            // Only the one split container is bound, and no p_AcceptBtn or p_CancelBtn is assigned
            // here.
            BindDialogCtrls(m_VerSplit1);

            ResumeLayout(false);
        }

        public override bool IsTreeNodeEqual(MyLayout A, MyLayout B)
        {
            // Only IDs are compared, so parameters never decide a match; each ID occurs once in
            // the tree built below.
            return A != null && B != null && A.p_ID == B.p_ID;
        }

        public override void OnCreateTree()
        {
            TreeView Tree = p_TreeCtrl.p_TreeView;
            // The tree is rebuilt from scratch on each call; BeginUpdate stops repainting until
            // EndUpdate.
            Tree.BeginUpdate();
            Tree.Nodes.Clear();
            TreeNode Root = MyUserControl.CreateAndAddTreeNodes(Tree, Tree.Nodes, LayoutID.Reminder);
            MyUserControl.CreateAndAddTreeNodes(Tree, Root.Nodes, LayoutID.Reminder_Pers, LayoutID.Reminder_Keys, LayoutID.Reminder_Cyls);
            Root.Expand();
            Tree.EndUpdate();
        }
    }
}
