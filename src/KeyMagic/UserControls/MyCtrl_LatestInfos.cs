/*
 * Shows a short read-only list of status entries: license state, record limit when one applies,
 * program update, article update and expired reminders. NewRows builds the rows from global status
 * objects on each heavy load. It runs again when a language or overview event arrives. Clicking a
 * row reads the LatestInfoItemID stored in its p_Data and opens the matching license dialog or
 * main action. The article row carries no ID and does nothing when clicked.
 */
using System;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.UserControls
{
    public partial class MyCtrl_LatestInfos : MyUserControl
    {
        public MyCtrl_LatestInfos(MyUserCtrlInitData InitData)
            : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            InitializeComponent();
        }

        public override void OnInitCtrls()
        {
            myGrid1.BindGridData(GridActionHandler);
        }

        public override void OnHeavyLoadData(bool SetFocus)
        {
            RefreshToolStripItems(p_Strip, CreateToolStripLabel(MyCult.GetStr(StrID.LatestNews)));
            myGrid1.HeavyLoad(NewRows());
        }

        public override void OnProgEventCtrl(object Sender, CtrlFlag Flags)
        {
            base.OnProgEventCtrl(Sender, Flags);
            // Reloads only for language or overview flags, and only once init data exists; other
            // flags get just the base handling.
            if ((Flags & (CtrlFlag.Language | CtrlFlag.Overview)) != 0 && p_InitData != null)
            {
                myGrid1.HeavyLoad(NewRows());
            }
        }

        private object GridActionHandler(MyGrid Grid, GridAction Action, MyGridActionArg Arg)
        {
            switch (Action)
            {
                case GridAction.GetFlags:
                    return GridFlag.NoLineNumber | GridFlag.NoSel_Row | GridFlag.NoHotCell | GridFlag.IsRO | GridFlag.NoSelectAfterLoad;

                case GridAction.GetColumns:
                    return new MyList<MyGridColumnBase>
                    {
                        new MyGridCol_ProgInfos(FldID_Main.NoTbl_ProgInfos_Description),
                        new MyGridCol_ProgInfos(FldID_Main.NoTbl_ProgInfos_Value)
                    };

                case GridAction.LeftMouseBtnClick_Anywhere:
                    {
                        // The click position is hit-tested in client coordinates; clicks outside
                        // any row, or on a row without an ID, are ignored.
                        MyGridRowBase Row = Grid.GetMouseHit_FromClientPos(Grid.PointToClient(Arg.p_HitPos)).p_Row;
                        if (Row != null && Row.p_Data is LatestInfoItemID ID) _OnItemClick(ID);
                        break;
                    }
            }
            return null;
        }

        private void _OnItemClick(LatestInfoItemID ID)
        {
            switch (ID)
            {
                case LatestInfoItemID.License:
                // The license row and the limit row open the same license dialog.
                case LatestInfoItemID.Limit: MyCtrl_License.ShowDlg(FindForm()); break;
                case LatestInfoItemID.Update: MyMainAction.OnAction(MainAction.Help_CheckForUpdates_Customers); break;
                case LatestInfoItemID.Reminder: MyMainAction.OnAction(MainAction.ProjectReminder); break;
            }
        }

        private MyList<MyGridRowBase> NewRows()
        {
            MyList<MyGridRowBase> Rows = new MyList<MyGridRowBase>();

            MyLicStat Stat = MyLicLoader.Stat;
            Rows.Add(new MyGridRow_ProgInfos(MyCult.GetStr(StrID.License), MyCtrl_ProgInfos.GetLicStatusText(), Stat.Status != LicStatus.OK, false, !Stat.IsValid, true) { p_Data = LatestInfoItemID.License });
            int Limit = MyLimit.p_Limit;
            // A limit of int.MaxValue gets no row; any smaller value is shown and flagged.
            if (Limit < int.MaxValue)
            {
                Rows.Add(new MyGridRow_ProgInfos(MyCult.GetStr(StrID.RecLimit), Limit.ToString(), true, false, false, true) { p_Data = LatestInfoItemID.Limit });
            }

            MyUpdateInfo Setup = MyStartup.GetUpdInfo(StartupItemType.Setup);
            // Shows the update-available text when an update exists, otherwise the version of the
            // running exe.
            Rows.Add(new MyGridRow_ProgInfos(MyCult.GetStr(StrID.Update), Setup.IsUpdateAvailable ? MyCult.GetStr(StrID.Update_Available) : MyVers.Vers_Exe.ToString(), Setup.IsUpdateAvailable, false, false, true) { p_Data = LatestInfoItemID.Update });

            MyUpdateInfo Article = MyStartup.GetUpdInfo(StartupItemType.Article);
            if (Article.IsUpdateAvailable)
            {
                Rows.Add(new MyGridRow_ProgInfos(MyCult.GetStr(StrID.Article), MyCult.GetStr(StrID.Update_Available), true, false, false, true));
            }

            // Reminders are listed only while the database cluster is open; the count sums the
            // sizes of all sets in m_ReminderDict, e.g. sets of 2 and 3 entries show 5.
            if (DbM_Cluster.M != null && DbM_Cluster.M.m_IsOpen && MyReminder.HasReminder())
            {
                int Count = 0;
                foreach (MyHashSet<int> Hash in MyReminder.m_ReminderDict.Values) Count += Hash.Count;
                Rows.Add(new MyGridRow_ProgInfos(MyCult.GetStr(StrID.Reminders), MyCult.GetStr_Format("{0}: {1}", StrID.Reminder_Expired, Count.ToString()), true, false, false, true) { p_Data = LatestInfoItemID.Reminder });
            }
            return Rows;
        }
    }
}
