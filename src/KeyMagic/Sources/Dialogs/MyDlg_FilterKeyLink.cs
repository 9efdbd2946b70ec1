using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlg_FilterKeyLink : MyForm
    {
        #region Controls

        private SplitContainer  m_VerSplit;
        private Panel           m_Panel_Btn;
        private Button          m_Btn_OK;
        private Button          m_Btn_Cancel;
        private MyStatusStrip   m_StatusStrip;

        #endregion

        private MyDictionary<StuObjType, bool>  m_Saved_Elem;
        private MyDictionary<int, bool>         m_Saved_HG;

        #region static ShowDlg

        public static DialogResult ShowDlg(IWin32Window Owner, MyCtrlData_Struct Struct)
        {
            using (MyDlg_FilterKeyLink Dlg = new MyDlg_FilterKeyLink(Struct))
            {
                return Dlg.ShowDialog(Owner);
            }
        }

        #endregion

        public MyCtrlData_Struct p_Data { get { return DataAs<MyCtrlData_Struct>(); } }

        public MyDlg_FilterKeyLink(MyCtrlData_Struct Struct)
        : base(Struct)
        {
            // Snapshots the element and HG selection states before the dialog changes them in
            // place, so Cancel can restore them.
            MyCont_LockSysState state = Struct.m_cache.m_locksysState;
            m_Saved_Elem = new MyDictionary<StuObjType, bool>();
            foreach (var kv in state.p_Dict_FilterElem)
            {
                m_Saved_Elem.Add(kv.Key, kv.Value.Selected);
            }
            m_Saved_HG = new MyDictionary<int, bool>();
            // HG states are saved only when a structure with HG exists. Otherwise m_Saved_HG stays
            // empty, and Cancel uses that to skip the HG restore.
            if (Struct.m_stu_yn != null && Struct.m_stu_yn.Has_HG)
            {
                foreach (MyOverviewHG item in state.GetListOrderOverviewHG(Struct.m_stu_yn))
                {
                    m_Saved_HG.Add(item.HG, item.Selected);
                }
            }

            BindDialogCtrls(m_VerSplit);
            InitDialog(FormID.Filter, MyImageResource.GetImage(ImgID.Filter_16x16), MyCult.GetStr(StrID.Filter), null, null,
                       m_Btn_OK, m_Btn_Cancel, m_StatusStrip, null, null,
                       new MyLayoutHandler(this, new UserCtrlID[] { UserCtrlID.Row1_Col1, UserCtrlID.Row1_Col2 }, new Panel[] { m_VerSplit.Panel1, m_VerSplit.Panel2 }, null),
                       new MyLayout(LayoutID.Filter_KeyLinkElem, Struct), null, FormFlag.None);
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
            m_VerSplit.Size             = new Size(680, 398);
            m_VerSplit.SplitterDistance = 180;
            m_VerSplit.Name             = "m_VerSplit";

            InitBtnPanel(m_Panel_Btn, m_Btn_OK, StrID.OK, m_Btn_Cancel, 680);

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
            Name            = "MyDlg_FilterKeyLink";

            p_AcceptBtn     = m_Btn_OK;
            p_CancelBtn     = m_Btn_Cancel;

            ResumeLayout(false);
        }

        /// <summary>
        /// Nodes match by layout ID alone. A null layout never matches, not even another null.
        /// </summary>
        public override bool IsTreeNodeEqual(MyLayout A, MyLayout B)
        {
            return A != null && B != null && A.p_ID == B.p_ID;
        }

        public override void OnCreateTree()
        {
            TreeView Tree = p_TreeCtrl.p_TreeView;
            // BeginUpdate and EndUpdate suppress redraws while the tree is cleared and rebuilt.
            Tree.BeginUpdate();
            Tree.Nodes.Clear();
            MyUserControl.CreateAndAddTreeNodes(Tree, Tree.Nodes, LayoutID.Filter_KeyLinkElem, p_Data);
            // Same condition as the HG snapshot in the constructor, so the HG nodes appear exactly
            // when HG states were saved.
            if (p_Data.m_stu_yn != null && p_Data.m_stu_yn.Has_HG)
            {
                MyUserControl.CreateAndAddTreeNodes(Tree, Tree.Nodes, LayoutID.Filter_KeyLinkHG, p_Data);
            }
            Tree.EndUpdate();
        }

        public override void OnCancelBtnClick()
        {
            MyCont_LockSysState state = p_Data.m_cache.m_locksysState;
            foreach (var kv in state.p_Dict_FilterElem)
            {
                // An element missing from the snapshot becomes selected, and a saved one gets its
                // old state back. Saved false gives false, and a missing key gives true.
                kv.Value.Selected = !m_Saved_Elem.TryGetValue(kv.Key, out bool selected) || selected;
            }
            // An empty snapshot means HG was never shown, and m_stu_yn may be null, so the list is
            // not requested.
            if (m_Saved_HG.Count > 0)
            {
                // Only HGs present in the snapshot are restored. Any others keep their current
                // selection.
                foreach (MyOverviewHG item in state.GetListOrderOverviewHG(p_Data.m_stu_yn).Where(x => m_Saved_HG.ContainsKey(x.HG)))
                {
                    item.Selected = m_Saved_HG[item.HG];
                }
            }
        }
    }
}
