/*
 * Shows a dialog that copies the selected records of a table. The tree of layout pages depends on
 * the table: every table gets the general page, keys also get a split page, and cylinders get
 * split and transfer pages. Accepting validates the input, checks the record limit for rows times
 * copies, disables OK and runs the copy on the form worker. When the worker completes, OK is
 * re-enabled and the dialog closes with OK unless the run was cancelled.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.Threading;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlg_Copy : MyForm
    {
        #region Controls

        private SplitContainer  m_VerSplit;
        private Panel           m_Panel_Btn;
        private Button          m_Btn_OK;
        private Button          m_Btn_Cancel;
        private MyStatusStrip   m_StatusStrip;

        #endregion

        #region static ShowDlg

        public static DialogResult ShowDlg(IWin32Window Owner, MyTblMain_Module Module, MyGrid Grid)
        {
            using (MyDlgData_Copy Data = new MyDlgData_Copy(Module, Grid))
            {
                // Load runs before the dialog is built, so the layouts see loaded data.
                Data.Load();
                using (MyDlg_Copy Dlg = new MyDlg_Copy(Data))
                {
                    return Dlg.ShowDialog(Owner);
                }
            }
        }

        #endregion

        public MyDlgData_Copy p_Data { get { return DataAs<MyDlgData_Copy>(); } }

        public MyDlg_Copy(MyDlgData_Copy Data)
        : base(Data)
        {
            BindDialogCtrls(m_VerSplit);
            InitDialog(FormID.Copy, MyImageResource.GetImage(ImgID.Cpy_16x16), MyCult.GetStr_Format("{0} - {1}", StrID.Copy, Data.p_Tbl.GetText_Plural()), null, null,
                       m_Btn_OK, m_Btn_Cancel, m_StatusStrip, null, null,
                       new MyLayoutHandler(this, new UserCtrlID[] { UserCtrlID.Row1_Col1, UserCtrlID.Row1_Col2 }, new Panel[] { m_VerSplit.Panel1, m_VerSplit.Panel2 }, null),
                       new MyLayout(LayoutID.Copy_General, Data), null, FormFlag.FormWorker | FormFlag.FormWorker_NoCloseWhenBusy);
        }

        public override void OnMyInitComponents()
        {
            m_VerSplit      = new SplitContainer();
            m_Panel_Btn     = new Panel();
            m_Btn_OK        = new Button();
            m_Btn_Cancel    = new Button();
            m_StatusStrip   = new MyStatusStrip();

            SuspendLayout();

            m_VerSplit.Dock             = DockStyle.Fill;
            m_VerSplit.Orientation      = Orientation.Vertical;
            m_VerSplit.SplitterDistance = 180;
            m_VerSplit.Name             = "m_VerSplit";

            InitBtnPanel(m_Panel_Btn, m_Btn_OK, StrID.Copy, m_Btn_Cancel, 680);

            m_StatusStrip.Dock      = DockStyle.Bottom;
            m_StatusStrip.Name      = "m_StatusStrip";

            ClientSize      = new Size(680, 440);
            MinimumSize     = new Size(520, 340);
            StartPosition   = FormStartPosition.CenterParent;
            ShowInTaskbar   = false;
            MinimizeBox     = false;
            Controls.Add(m_VerSplit);
            Controls.Add(m_Panel_Btn);
            Controls.Add(m_StatusStrip);
            Name            = "MyDlg_Copy";

            p_AcceptBtn     = m_Btn_OK;
            p_CancelBtn     = m_Btn_Cancel;

            ResumeLayout(false);
        }

        /// <summary>
        /// Two tree nodes are equal only when both layouts exist and share an id. Two null layouts
        /// are not equal.
        /// </summary>
        public override bool IsTreeNodeEqual(MyLayout A, MyLayout B)
        {
            return A != null && B != null && A.p_ID == B.p_ID;
        }

        public override void OnCreateTree()
        {
            TreeView Tree = p_TreeCtrl.p_TreeView;
            Tree.BeginUpdate();
            Tree.Nodes.Clear();
            MyUserControl.CreateAndAddTreeNodes(Tree, Tree.Nodes, LayoutID.Copy_General, p_Data);
            // Tables other than keys and cylinders get only the general page.
            switch (p_Data.p_Tbl.p_TblID)
            {
                case TblID_Main.Key:
                    MyUserControl.CreateAndAddTreeNodes(Tree, Tree.Nodes, LayoutID.Copy_Split_Key, p_Data);
                    break;
                case TblID_Main.Cyl:
                    MyUserControl.CreateAndAddTreeNodes(Tree, Tree.Nodes, LayoutID.Copy_Split_Cyl, p_Data);
                    MyUserControl.CreateAndAddTreeNodes(Tree, Tree.Nodes, LayoutID.Copy_Transfer_Key, p_Data);
                    MyUserControl.CreateAndAddTreeNodes(Tree, Tree.Nodes, LayoutID.Copy_Transfer_Build, p_Data);
                    break;
            }
            Tree.EndUpdate();
        }

        public override void OnAcceptBtnClick()
        {
            // The dialog never closes from here. Only a completed, uncancelled worker run sets OK.
            DialogResult = DialogResult.None;

            // Clicks are ignored while a copy is running.
            if (Worker_IsBusy()) return;
            if (!p_LayoutHandler.OnReadData()) return;
            if (p_Data.p_RowsSelected.Count == 0) return;
            // For example, 4 selected rows with 3 copies checks for room for 12 new records.
            if (!MyLimit.CanAddRec(p_Data.p_Tbl, p_Data.p_RowsSelected.Count * p_Data.p_Copies, true)) return;

            // OK stays disabled until OnWorker_Completed, so a second copy cannot start.
            m_Btn_OK.Enabled = false;
            Worker_Start(_Job_Copy, 250, true, null);
        }

        /// <summary>
        /// Runs on the worker. It hands the form and the worker to MyCpyData and returns no result.
        /// </summary>
        private object _Job_Copy(MyForm_Worker Worker)
        {
            MyCpyData CpyData = new MyCpyData(this, Worker);
            CpyData.DoCopy();
            return null;
        }

        public override void OnWorker_Completed()
        {
            m_Btn_OK.Enabled = true;
            // A cancelled run leaves the dialog open with OK enabled again.
            if (!Worker_IsCancelled()) DialogResult = DialogResult.OK;
        }
    }
}
