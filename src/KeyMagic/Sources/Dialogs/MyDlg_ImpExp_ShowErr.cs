/*
 * Shows the errors and hints of an import or export run in a two-pane dialog. The left pane holds
 * a tree with a general page plus one page per grid info; the right pane shows the selected page.
 * ShowDlg asks the IMyImpExp for the info object, shows the form and returns the record chosen
 * through the Goto button. Goto closes with OK only when a record is selected. The Close button
 * and the accept action both end with Cancel.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.Types;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlg_ImpExp_ShowErr : MyForm
    {
        #region Controls

        private SplitContainer  m_VerSplit;
        private Panel           m_Panel_Btn;
        private Button          m_Btn_Goto;
        private Button          m_Btn_Close;
        private MyStatusStrip   m_StatusStrip;

        #endregion

        #region static ShowDlg

        public static DialogResult ShowDlg(IWin32Window Owner, IMyImpExp ImpExp, object Param)
        {
            MyDbMaster<TblID_Main, FldID_Main>.MyRecB GotoRec;
            // Convenience overload; the chosen record is discarded.
            return ShowDlg(Owner, ImpExp, Param, out GotoRec);
        }

        public static DialogResult ShowDlg(IWin32Window Owner, IMyImpExp ImpExp, object Param, out MyDbMaster<TblID_Main, FldID_Main>.MyRecB GotoRec)
        {
            // Cleared first so the out value is null on the early return.
            GotoRec = null;
            MyImpExpErr_Info Info = ImpExp.ErrDlg_LoadInfo(Param);
            // Without an info object there is nothing to show, so Cancel is returned and no form
            // opens.
            if (Info == null) return DialogResult.Cancel;
            using (MyDlg_ImpExp_ShowErr Dlg = new MyDlg_ImpExp_ShowErr(Info))
            {
                DialogResult Res = Dlg.ShowDialog(Owner);
                // Read before the using disposes the dialog.
                GotoRec = Dlg.p_GotoRec;
                return Res;
            }
        }

        #endregion

        public MyImpExpErr_Info p_Data { get { return DataAs<MyImpExpErr_Info>(); } }

        public MyDbMaster<TblID_Main, FldID_Main>.MyRecB p_GotoRec { get; set; }

        public MyDlg_ImpExp_ShowErr(MyImpExpErr_Info Info)
        : base(Info)
        {
            MyLayout Start;
            // A valid index opens on that grid's page, anything else on the general page. For
            // example, index 2 with 3 grid infos starts at the third grid, while -1 or an empty
            // list starts at the general page.
            if (Info.m_GridData_Select >= 0 && Info.m_GridData_Select < Info.m_List_GridInfo.Count)
                Start = new MyLayout(LayoutID.ImpExp_ShowErr_Rec, Info, Info.m_List_GridInfo[Info.m_GridData_Select]);
            else
                Start = new MyLayout(LayoutID.ImpExp_ShowErr_General, Info);

            // Set before InitDialog, so the Goto button is hidden whenever m_HasGotoBtn is false.
            m_Btn_Goto.Visible = Info.m_HasGotoBtn;

            BindDialogCtrls(m_VerSplit);
            // Close is passed as both the accept and the cancel button. The two UserCtrlID slots
            // map to the split panels in order: Row1_Col1 to Panel1, Row1_Col2 to Panel2.
            InitDialog(FormID.ImpExp_ShowErr, Info.m_Img, MyCult.GetStr_Format("{0} / {1}", StrID.Error, StrID.Hint), null, Info.m_Img_Large,
                       m_Btn_Close, m_Btn_Close, m_StatusStrip, null, null,
                       new MyLayoutHandler(this, new UserCtrlID[] { UserCtrlID.Row1_Col1, UserCtrlID.Row1_Col2 }, new Panel[] { m_VerSplit.Panel1, m_VerSplit.Panel2 }, null),
                       Start, null, FormFlag.None);
        }

        public override void OnMyInitComponents()
        {
            m_VerSplit      = new SplitContainer();
            m_Panel_Btn     = new Panel();
            m_Btn_Goto      = new Button();
            m_Btn_Close     = new Button();
            m_StatusStrip   = new MyStatusStrip();

            SuspendLayout();

            m_VerSplit.Dock             = DockStyle.Fill;
            m_VerSplit.Orientation      = Orientation.Vertical;
            m_VerSplit.SplitterDistance = 200;
            m_VerSplit.Name             = "m_VerSplit";

            m_Btn_Goto.Anchor       = AnchorStyles.Top | AnchorStyles.Right;
            // Both buttons are anchored right. Goto spans 560 to 660 and Close 670 to 770 in the
            // 780-wide panel, keeping a 10-pixel gap as the form resizes.
            m_Btn_Goto.Location     = new Point(560, 8);
            m_Btn_Goto.Size         = new Size(100, 26);
            m_Btn_Goto.Text         = MyCult.GetStr(StrID.Goto);
            m_Btn_Goto.Name         = "m_Btn_Goto";
            m_Btn_Goto.UseVisualStyleBackColor = true;
            // Goto has no DialogResult of its own; only OnGoto can close the dialog from this
            // button.
            m_Btn_Goto.Click       += (s, e) => OnGoto();

            m_Btn_Close.Anchor      = AnchorStyles.Top | AnchorStyles.Right;
            m_Btn_Close.Location    = new Point(670, 8);
            m_Btn_Close.Size        = new Size(100, 26);
            m_Btn_Close.Text        = MyCult.GetStr(StrID.Exit);
            m_Btn_Close.Name        = "m_Btn_Close";
            // Clicking Close ends the dialog with Cancel without any handler.
            m_Btn_Close.DialogResult = DialogResult.Cancel;
            m_Btn_Close.UseVisualStyleBackColor = true;

            m_Panel_Btn.Dock        = DockStyle.Bottom;
            m_Panel_Btn.Size        = new Size(780, 42);
            m_Panel_Btn.Name        = "m_Panel_Btn";
            m_Panel_Btn.Controls.Add(m_Btn_Goto);
            m_Panel_Btn.Controls.Add(m_Btn_Close);

            m_StatusStrip.Dock      = DockStyle.Bottom;
            m_StatusStrip.Name      = "m_StatusStrip";

            ClientSize      = new Size(780, 500);
            MinimumSize     = new Size(560, 360);
            StartPosition   = FormStartPosition.CenterParent;
            ShowInTaskbar   = false;
            MinimizeBox     = false;
            Controls.Add(m_VerSplit);
            Controls.Add(m_Panel_Btn);
            Controls.Add(m_StatusStrip);
            Name            = "MyDlg_ImpExp_ShowErr";

            p_AcceptBtn     = m_Btn_Close;
            p_CancelBtn     = m_Btn_Close;

            ResumeLayout(false);
        }

        public override bool IsTreeNodeEqual(MyLayout A, MyLayout B)
        {
            // Nodes match on layout ID and parameter, so the several ImpExp_ShowErr_Rec nodes are
            // told apart by their grid info. A null layout on either side never matches.
            return A != null && B != null && A.p_ID == B.p_ID && MyTypes.Comparer(A.p_Param, B.p_Param) == 0;
        }

        public override void OnCreateTree()
        {
            TreeView Tree = p_TreeCtrl.p_TreeView;
            // BeginUpdate and EndUpdate hold back repainting while the nodes are rebuilt. Clearing
            // first keeps a rebuild from duplicating nodes.
            Tree.BeginUpdate();
            Tree.Nodes.Clear();
            MyUserControl.CreateAndAddTreeNodes(Tree, Tree.Nodes, LayoutID.ImpExp_ShowErr_General, p_Data);
            // One node group per grid info, in list order, after the general node.
            foreach (MyImpExpErr_GridInfo GridInfo in p_Data.m_List_GridInfo)
                MyUserControl.CreateAndAddTreeNodes(Tree, Tree.Nodes, LayoutID.ImpExp_ShowErr_Rec, p_Data, GridInfo);
            Tree.EndUpdate();
        }

        public override void OnAcceptBtnClick()
        {
            // The accept action never yields OK; only a successful Goto does.
            DialogResult = DialogResult.Cancel;
        }

        public void OnGoto()
        {
            // Only the first record page control is asked; if none exists, nothing happens.
            MyCtrl_ImpExp_ShowErr_Rec Ctrl = p_LayoutHandler.GetUserCtrl_First<MyCtrl_ImpExp_ShowErr_Rec>();
            if (Ctrl == null) return;
            // p_GotoRec is overwritten even when nothing is selected. In that case it ends up null
            // and the dialog stays open.
            p_GotoRec = Ctrl.p_SelRec;
            if (p_GotoRec != null) DialogResult = DialogResult.OK;
        }
    }
}
