/*
 * Lists the records that carry a reminder in the table belonging to the current layout. Its static
 * helpers are shared with MyCtrl_ReminderGeneral: GetTbl maps a layout ID to a table, GetIDs reads
 * that table's IDs from MyReminder.m_ReminderDict in ascending order, and LoadRecs loads each one
 * from the open master database. OnRefreshCtrls rebuilds the columns and rows from scratch on
 * every call.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using MyRecB = KeyMagic.Sources.DataBase.MyDbMaster<KeyMagic.Sources.DataBase.TblID_Main, KeyMagic.Sources.DataBase.FldID_Main>.MyRecB;

namespace KeyMagic.UserControls
{
    public class MyCtrl_ReminderRec : MyUserControl
    {
        /// <summary>
        /// Caps the overview fields shown after the reminder field, so a table shows at most 7
        /// columns.
        /// </summary>
        private const int MaxCols = 6;
        private ListView m_List;

        public MyCtrl_ReminderRec(MyUserCtrlInitData InitData)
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
            m_List.HideSelection = false;
            m_List.Name = "m_List";
            Controls.Add(m_List);
            Name = "MyCtrl_ReminderRec";
            Size = new Size(580, 400);
            ResumeLayout(false);
        }

        public static MyTblMain_Module GetTbl(LayoutID ID)
        {
            switch (ID)
            {
                case LayoutID.Reminder_Pers: return MyTblMain.p_Pers;
                case LayoutID.Reminder_Keys: return MyTblMain.p_Key;
                case LayoutID.Reminder_Cyls: return MyTblMain.p_Cyl;
                // Any other layout gives null, and callers then show or count nothing.
                default: return null;
            }
        }

        public static MyList<int> GetIDs(MyTblMain Tbl)
        {
            MyList<int> IDs = new MyList<int>();
            if (Tbl != null && MyReminder.m_ReminderDict.TryGetValue(Tbl.p_TblID, out MyHashSet<int> Hash))
            {
                // The hash set has no order, so the IDs are sorted to give a stable row order, for
                // example {9, 2, 5} becomes 2, 5, 9.
                IDs.AddRange(Hash.OrderBy(x => x));
            }
            return IDs;
        }

        public static MyList<MyRecB> LoadRecs(MyTblMain Tbl)
        {
            MyList<MyRecB> Recs = new MyList<MyRecB>();
            // Returns an empty list when there is no table or the master database is not open.
            if (Tbl == null || DbM_Cluster.M == null || !DbM_Cluster.M.m_IsOpen) return Recs;
            foreach (int ID in GetIDs(Tbl))
            {
                MyRecB Rec = DbM_Cluster.M.LoadRec_ByPrimaryId(Tbl, ID);
                // IDs whose record cannot be loaded are skipped, so this list can be shorter than
                // the count shown in the general view.
                if (Rec != null) Recs.Add(Rec);
            }
            return Recs;
        }

        public override void OnInitCtrls()
        {
            m_List.Font = MyAppearance.Font_Label;
            OnRefreshCtrls();
        }

        public override void OnRefreshCtrls()
        {
            RefreshToolStripItems(p_Strip, CreateToolStripLabel(null, p_InitData));
            MyTblMain_Module Tbl = GetTbl(p_Lay.p_ID);
            m_List.BeginUpdate();
            m_List.Items.Clear();
            // The columns are cleared too, because a different layout may bring a different table
            // and field set.
            m_List.Columns.Clear();
            if (Tbl != null)
            {
                MyList<MyFldMain> Flds = new MyList<MyFldMain>();
                if (Tbl.p_Fld_Reminder != null) Flds.Add(Tbl.p_Fld_Reminder);
                if (Tbl.p_Module != null)
                {
                    // The reminder field is left out here because it is already the first column.
                    // Take is applied after the filter, so up to six other fields follow it.
                    Flds.AddRange(Tbl.p_Module.GetList_Overview().Where(x => x != Tbl.p_Fld_Reminder).Take(MaxCols));
                }
                foreach (MyFldMain Fld in Flds)
                {
                    m_List.Columns.Add(Fld.p_Text, 120);
                }
                foreach (MyRecB Rec in LoadRecs(Tbl))
                {
                    // The first field fills the item text and the rest become sub-items, matching
                    // the column order built above.
                    ListViewItem Item = new ListViewItem(Rec.GetText_Disp(Flds[0]));
                    for (int i = 1; i < Flds.Count; i++)
                    {
                        Item.SubItems.Add(Rec.GetText_Disp(Flds[i]));
                    }
                    Item.Tag = Rec;
                    m_List.Items.Add(Item);
                }
            }
            m_List.EndUpdate();
        }
    }
}
