/*
 * Maps the article system row: the article version string, the data and article dates, and a user
 * name, with display strings for both dates.
 */
using System;

namespace KeyMagic.Sources.DataBase
{
    public class MyRecArt_System : MyDbMaster<TblID_Article, FldID_Article>.MyRecB
    {
        public override TblID_Article p_TblID { get { return TblID_Article.Sys; } }

        public MyRecArt_System(MyDbMaster<TblID_Article, FldID_Article>.MyDbB Db, object[] SqlValues)
            : base(Db, SqlValues)
        {
        }

        public string p_ArticleVers_Str { get { return GetValue<string>(FldID_Article.Sys_Vers_Article); } set { SetValue(FldID_Article.Sys_Vers_Article, value); } }
        public Version p_ArticleVers
        {
            get
            {
                Version Vers;
                return Version.TryParse(p_ArticleVers_Str, out Vers) ? Vers : new Version(0, 0, 0, 0);
            }
        }

        public DateTime p_Date_Data { get { return GetValue<DateTime>(FldID_Article.Sys_Date_Data); } set { SetValue(FldID_Article.Sys_Date_Data, value); } }
        /// <summary>
        /// Display text of the Sys_Date_Data column, formatted by the base record's display logic.
        /// </summary>
        public string p_Date_Date_Str { get { return GetText_Disp(MyFldArt.Get(FldID_Article.Sys_Date_Data)); } }

        public DateTime p_Date_Prod { get { return GetValue<DateTime>(FldID_Article.Sys_Date_Article); } set { SetValue(FldID_Article.Sys_Date_Article, value); } }
        /// <summary>
        /// Display text of the Sys_Date_Article column, the same column p_Date_Prod reads.
        /// </summary>
        public string p_Date_Prod_Str { get { return GetText_Disp(MyFldArt.Get(FldID_Article.Sys_Date_Article)); } }

        public string p_UserName { get { return GetValue<string>(FldID_Article.Sys_UserName); } set { SetValue(FldID_Article.Sys_UserName, value); } }
    }
}
