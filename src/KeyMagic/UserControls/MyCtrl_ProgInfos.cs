/*
 * Fills a read-only two-column grid with descriptive rows about the program, the license, the
 * article update data or the open project, chosen by the layout ID in p_Lay.p_ID. OnInitCtrls
 * binds the grid to GridActionHandler, which supplies its flags and columns. OnHeavyLoadData
 * refreshes the tool strip and loads the rows built by NewRows, and a language change rebuilds the
 * rows so localized texts follow. GetLicStatusText and AddRows_License are public and static, so
 * they build license text and rows without an instance of this control. Dates go through _Date,
 * which turns the DateTime extremes into "-" or an empty string.
 */
using System;
using System.IO;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.UserControls
{
    public partial class MyCtrl_ProgInfos : MyUserControl
    {
        public MyCtrl_ProgInfos(MyUserCtrlInitData InitData)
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
            RefreshToolStripItems(p_Strip, CreateToolStripLabel(null, p_InitData));
            myGrid1.HeavyLoad(NewRows());
        }

        public override void OnProgEventCtrl(object Sender, CtrlFlag Flags)
        {
            base.OnProgEventCtrl(Sender, Flags);
            // Only the language flag triggers a reload, and only once init data exists; other
            // flags are left to the base class.
            if ((Flags & CtrlFlag.Language) != 0 && p_InitData != null)
            {
                myGrid1.HeavyLoad(NewRows());
            }
        }

        /// <summary>
        /// Answers only the flags and columns requests; every other grid action gets null.
        /// </summary>
        private object GridActionHandler(MyGrid Grid, GridAction Action, MyGridActionArg Arg)
        {
            switch (Action)
            {
                case GridAction.GetFlags:
                    // The grid is read-only, has no line numbers, no row selection and no hot
                    // cell, and selects nothing after loading.
                    return GridFlag.NoLineNumber | GridFlag.NoSel_Row | GridFlag.NoHotCell | GridFlag.IsRO | GridFlag.NoSelectAfterLoad;

                case GridAction.GetColumns:
                    return new MyList<MyGridColumnBase>
                    {
                        new MyGridCol_ProgInfos(FldID_Main.NoTbl_ProgInfos_Description),
                        new MyGridCol_ProgInfos(FldID_Main.NoTbl_ProgInfos_Value)
                    };
            }
            return null;
        }

        /// <summary>
        /// DateTime.MaxValue shows as "-", DateTime.MinValue, which the callers here use when no
        /// record exists, shows as an empty string, and any other date shows in the current
        /// culture's short date format.
        /// </summary>
        private static string _Date(DateTime dt)
        {
            if (dt == DateTime.MaxValue) return "-";
            if (dt == DateTime.MinValue) return string.Empty;
            return dt.ToShortDateString();
        }

        public static string GetLicStatusText()
        {
            MyLicStat Stat = MyLicLoader.Stat;
            DateTime Date;
            // For the two not-present statuses the date comes from the install record; for all
            // others it is the license expiry. A missing record gives MinValue and therefore an
            // empty date.
            switch (Stat.Status)
            {
                case LicStatus.Err_NotPresent_Expired:
                case LicStatus.Err_NotPresent_ExpiresSoon:
                    Date = Stat.Install == null ? DateTime.MinValue : Stat.Install.DateExpire;
                    break;
                default:
                    Date = Stat.License == null || Stat.License.Lic == null ? DateTime.MinValue : Stat.License.Lic.DateExpire;
                    break;
            }
            // The status string looked up through StatusStrID is a format string whose {0}
            // receives the formatted date.
            return string.Format(MyCult.GetStr(Stat.StatusStrID), _Date(Date));
        }

        public static void AddRows_License(MyList<MyGridRowBase> Rows)
        {
            MyLicStat Stat = MyLicLoader.Stat;
            Rows.Add(new MyGridRow_ProgInfos(StrID.License));
            Rows.Add(new MyGridRow_ProgInfos(MyCult.GetStr(StrID.Status), GetLicStatusText(), true, true, !Stat.IsValid, false));
            // Full license details need a registered status and both the license and its Lic
            // object; otherwise the install record supplies the expiry. With neither, only the
            // header and status rows are added.
            if (Stat.IsRegistered && Stat.License != null && Stat.License.Lic != null)
            {
                MyLic Lic = Stat.License.Lic;
                Rows.Add(new MyGridRow_ProgInfos(StrID.SerialNumber, Lic.SerialNumber));
                Rows.Add(new MyGridRow_ProgInfos(StrID.Customer, Stat.CustNumber));
                // The company row is left out when the license has no customer object.
                if (Stat.License.Cust != null) Rows.Add(new MyGridRow_ProgInfos(StrID.Company, Stat.License.Cust.CustName));
                Rows.Add(new MyGridRow_ProgInfos(StrID.Vers, Lic.LicType.ToString()));
                Rows.Add(new MyGridRow_ProgInfos(StrID.Expire_Date, _Date(Lic.DateExpire)));
            }
            else if (Stat.Install != null)
            {
                Rows.Add(new MyGridRow_ProgInfos(StrID.Expire_Date, _Date(Stat.Install.DateExpire)));
                // Both sides use .Date, so the time of day is ignored: expiry on the 10th seen on
                // the 7th gives 3, and any past expiry is clamped to 0.
                int Days = Math.Max(0, (int)(Stat.Install.DateExpire.Date - DateTime.Now.Date).TotalDays);
                // The two flags come from the remaining days: one is set within
                // MyLic.DaysExpireMsg days, the other when no day remains.
                Rows.Add(new MyGridRow_ProgInfos(MyCult.GetStr(StrID.Count), Days.ToString(), Days <= MyLic.DaysExpireMsg, false, Days == 0, false));
            }
        }

        private MyList<MyGridRowBase> NewRows()
        {
            MyList<MyGridRowBase> Rows = new MyList<MyGridRowBase>();
            // A layout ID not listed below returns an empty list.
            switch (p_Lay.p_ID)
            {
                case LayoutID.Infos_Prog:
                    Rows.Add(new MyGridRow_ProgInfos(StrID.Prog));
                    Rows.Add(new MyGridRow_ProgInfos(MyCult.GetStr(StrID.Name), MyDefines.Name_Prog(MyDefines.m_ProgVariant), false, true, false, false));
                    Rows.Add(new MyGridRow_ProgInfos(StrID.Vers, MyVers.Vers_Exe.ToString()));
                    Rows.Add(new MyGridRow_ProgInfos(StrID.Path, MyPath.Path_Prog));
                    Rows.Add(new MyGridRow_ProgInfos(StrID.Workstation, Environment.MachineName));
                    Rows.Add(new MyGridRow_ProgInfos(StrID.User, DbP_Cluster.User_LoggedIn_Name));
                    Rows.Add(new MyGridRow_ProgInfos(StrID.Current_ProgLang, MyCultureInfos.Current.p_DisplayName));
                    Rows.Add(new MyGridRow_ProgInfos());
                    Rows.Add(new MyGridRow_ProgInfos(StrID.Path));
                    Rows.Add(new MyGridRow_ProgInfos("CommonAppData", MyPath.Path_CommonAppData));
                    Rows.Add(new MyGridRow_ProgInfos("DataBase", MyPath.Path_DataBase));
                    Rows.Add(new MyGridRow_ProgInfos(StrID.SaveLocation, DbU_Cluster.GetPath(PathIndex.Backup)));
                    break;

                case LayoutID.Infos_License:
                    AddRows_License(Rows);
                    break;

                case LayoutID.Infos_Article:
                    {
                        MyUpdateInfo Info = MyStartup.GetUpdInfo(StartupItemType.Article);
                        Rows.Add(new MyGridRow_ProgInfos(StrID.Article));
                        // With no destination item the version cell stays empty.
                        Rows.Add(new MyGridRow_ProgInfos(StrID.Vers, Info.UpdItemDest == null ? string.Empty : Info.UpdItemDest.Vers.ToString()));
                        Rows.Add(new MyGridRow_ProgInfos(StrID.Path, Info.Disp_PathDest));
                        // Without an available update the cell shows "-".
                        Rows.Add(new MyGridRow_ProgInfos(StrID.Update_Available, Info.IsUpdateAvailable ? Info.Disp_Update : "-", Info.IsUpdateAvailable));
                        break;
                    }

                case LayoutID.Infos_Project:
                    Rows.Add(new MyGridRow_ProgInfos(StrID.Project));
                    // Project details need an open database; otherwise only the header row
                    // appears.
                    if (DbM_Cluster.M != null && DbM_Cluster.M.m_IsOpen)
                    {
                        string FileName = DbM_Cluster.M.m_FileName;
                        Rows.Add(new MyGridRow_ProgInfos(MyCult.GetStr(StrID.Name), Path.GetFileName(FileName), false, true, false, false));
                        Rows.Add(new MyGridRow_ProgInfos(StrID.Path, Path.GetDirectoryName(FileName)));
                        // The date row is omitted when the project file does not exist on disk;
                        // "g" is the general short date and time pattern.
                        if (File.Exists(FileName))
                        {
                            Rows.Add(new MyGridRow_ProgInfos(StrID.Date, File.GetLastWriteTime(FileName).ToString("g")));
                        }
                        Rows.Add(new MyGridRow_ProgInfos());
                        Rows.Add(new MyGridRow_ProgInfos(StrID.Count));
                        // One count row per main table, in this fixed order, each labeled with the
                        // table's plural text.
                        foreach (MyTblMain Tbl in new MyTblMain[] { MyTblMain.p_LockSys, MyTblMain.p_Key, MyTblMain.p_Cyl, MyTblMain.p_Pers, MyTblMain.p_Build, MyTblMain.p_Order })
                        {
                            Rows.Add(new MyGridRow_ProgInfos(Tbl.p_TextPlural, MyCount.GetDispText(Tbl)));
                        }
                    }
                    break;
            }
            return Rows;
        }
    }
}
