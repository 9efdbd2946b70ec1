/*
 * Lists the three reminder layouts Reminder_Pers, Reminder_Keys and Reminder_Cyls, each with its
 * number of reminder IDs taken from MyCtrl_ReminderRec.GetTbl and GetIDs. Activating a row opens
 * that layout, by selecting its node in the tree control if one exists, or else by changing the
 * layout directly.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.UserControls
{
    public class MyCtrl_ReminderGeneral : MyUserControl
    {
        private ListView m_List;

        public MyCtrl_ReminderGeneral(MyUserCtrlInitData InitData)
            : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            SuspendLayout();
            m_List = new ListView();
            m_List.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_List.Location = new Point(10, 10);
            m_List.Size = new Size(560, 380);
            m_List.View = View.Details;
            m_List.FullRowSelect = true;
            m_List.MultiSelect = false;
            // The item image keys built in OnRefreshCtrls from p_ImgID must exist in this shared
            // image list.
            m_List.SmallImageList = MyImageResource.m_ImgList;
            // Headers start empty; OnInitCtrls fills in the localized texts.
            m_List.Columns.Add(string.Empty, 260);
            m_List.Columns.Add(string.Empty, 160);
            m_List.Name = "m_List";
            m_List.ItemActivate += _OnItemActivate;
            Controls.Add(m_List);
            Name = "MyCtrl_ReminderGeneral";
            Size = new Size(580, 400);
            ResumeLayout(false);
        }

        public override void OnInitCtrls()
        {
            RefreshToolStripItems(p_Strip, CreateToolStripLabel(null, p_InitData));
            m_List.Font = MyAppearance.Font_Label;
            m_List.Columns[0].Text = MyCult.GetStr(StrID.Reminders);
            m_List.Columns[1].Text = MyCult.GetStr(StrID.Reminder_Expired);
            // Fills the list immediately, so it is populated as soon as it is shown.
            OnRefreshCtrls();
        }

        public override void OnRefreshCtrls()
        {
            m_List.BeginUpdate();
            m_List.Items.Clear();
            foreach (LayoutID ID in new LayoutID[] { LayoutID.Reminder_Pers, LayoutID.Reminder_Keys, LayoutID.Reminder_Cyls })
            {
                MyTblMain Tbl = MyCtrl_ReminderRec.GetTbl(ID);
                MyLayout Lay = new MyLayout(ID);
                ListViewItem Item = new ListViewItem(Lay.p_Text, Lay.p_ImgID.ToString());
                // The count is the number of stored IDs for that table. A table without an entry
                // counts 0.
                Item.SubItems.Add(MyCtrl_ReminderRec.GetIDs(Tbl).Count.ToString());
                // The layout object is kept on the row so _OnItemActivate knows which one to open.
                Item.Tag = Lay;
                m_List.Items.Add(Item);
            }
            m_List.EndUpdate();
        }

        private void _OnItemActivate(object sender, System.EventArgs e)
        {
            if (m_List.SelectedItems.Count == 0) return;
            MyLayout Lay = m_List.SelectedItems[0].Tag as MyLayout;
            if (Lay == null) return;
            // BeginInvoke runs the navigation after the current event handler has returned.
            BeginInvoke(new MethodInvoker(() =>
            {
                MyCtrl_Tree Tree = p_LayHandler.GetUserCtrl_First<MyCtrl_Tree>();
                // The tree is tried first. OnChangeLayout is used only when there is no tree or no
                // node matches the layout ID.
                if (Tree == null || !Tree.SelectTreeNode(x => x is MyLayout l && l.p_ID == Lay.p_ID))
                    p_LayHandler.OnChangeLayout(Lay, true, true, true);
            }));
        }
    }
}
