/*
 * Enforces a record-count limit on the Key, Cyl and Pers tables, taking the limit from the loaded
 * license type. When no valid license is loaded, the limit for the Unknown type applies. CanAddRec
 * checks a planned insert against the limit and can show a warning, while Limit_Reached and the
 * message properties report counts that already exceed it. The limit is read again from the
 * license state on every access.
 */
using CommonClasses;
using KeyMagic.Sources.Dialogs;
using System.Windows.Forms;

namespace KeyMagic.Sources.DataBase
{
    public static class MyLimit
    {
        public static int p_Limit
        {
            get
            {
                // Any missing piece of license state counts as no license, so the limit of
                // LicType.Unknown applies.
                if (!MyLicLoader.Stat.IsValid || MyLicLoader.Stat.License == null || MyLicLoader.Stat.License.Lic == null)
                    return new MyLicTypeBaseInfo(LicType.Unknown).Limit;
                return new MyLicTypeBaseInfo(MyLicLoader.Stat.License.Lic.LicType).Limit;
            }
        }

        public static bool IsLimitTbl(MyTblMain Tbl)
        {
            return Tbl == MyTblMain.p_Key || Tbl == MyTblMain.p_Cyl || Tbl == MyTblMain.p_Pers;
        }

        static int GetCount(MyTblMain Tbl)
        {
            if (Tbl == MyTblMain.p_Key)
                return MyCount.GetLimitCount_Key();
            if (Tbl == MyTblMain.p_Cyl)
                return MyCount.GetLimitCount_Cyl();
            if (Tbl == MyTblMain.p_Pers)
                return MyCount.GetLimitCount_Pers();
            return 0;
        }

        public static bool Limit_Reached
        {
            get
            {
                int Limit = p_Limit;
                // True only when a count is strictly above the limit, so a count equal to the
                // limit is not reached. Each count is queried afresh.
                return MyCount.GetLimitCount_Key() > Limit || MyCount.GetLimitCount_Cyl() > Limit || MyCount.GetLimitCount_Pers() > Limit;
            }
        }

        static string Str_Limit
        {
            get { return MyCult.GetStr_Format(StrID.RecLimit_Msg1, p_Limit, p_Limit); }
        }

        public static string Str_OpenProject_LimitReached
        {
            get
            {
                // Joins the limit message, the current Key and Cyl counts, and a closing message
                // on separate lines.
                return string.Format("{0}\n{1}\n{2}", Str_Limit,
                    MyCult.GetStr_Format(StrID.RecLimit_Msg2, MyCount.GetLimitCount_Key(), MyCount.GetLimitCount_Cyl()),
                    MyCult.GetStr(StrID.RecLimit_Msg3));
            }
        }

        /// <summary>
        /// Tables outside the three limited ones always accept. Otherwise the current count plus
        /// Count must stay within the limit: with a limit of 50 and 48 Key records, adding 2 passes
        /// (50) and adding 3 fails (51). With ShowMsg false, a refusal returns false without a
        /// dialog.
        /// </summary>
        public static bool CanAddRec(MyTblMain Tbl, int Count, bool ShowMsg)
        {
            if (!IsLimitTbl(Tbl))
                return true;
            if (GetCount(Tbl) + Count <= p_Limit)
                return true;
            if (ShowMsg)
                MyDlg_MsgBox.ShowDlg_Warning(Program.MainForm, MyCult.GetStr(StrID.RecLimit), string.Format("{0}\n{1}", Str_Limit, MyCult.GetStr(StrID.RecLimit_Msg3)), MessageBoxOpt.BtnInfo_OK);
            return false;
        }
    }
}
