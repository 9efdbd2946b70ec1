/*
 * Maps one user row with a compressed container, a GUID and the last login name. The GUID links
 * the user to the logged-in state and to the app-data user record that GetName reads.
 */
using CommonClasses;
using System;

namespace KeyMagic.Sources.DataBase
{
    public class MyRecMain_User : MyDbMaster<TblID_Main, FldID_Main>.MyRecB
    {
        public override TblID_Main p_TblID { get { return TblID_Main.User; } }

        public MyRecMain_User(MyDbMaster<TblID_Main, FldID_Main>.MyDbB Db, object[] SqlValues)
            : base(Db, SqlValues)
        {
        }

        public override object Value_Init(MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld)
        {
            if (Fld.p_FldID == FldID_Main.User_Container)
                return new MyCont_User(null);
            return base.Value_Init(Fld);
        }

        /// <summary>
        /// Stored as compressed bytes, which are decompressed to a string before MyCont_User is
        /// built.
        /// </summary>
        public override object Value_ConvertFromDb(MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld, object Value)
        {
            if (Fld.p_FldID == FldID_Main.User_Container)
                return new MyCont_User(MyTools.DeCompress_ToString((byte[])Value));
            return base.Value_ConvertFromDb(Fld, Value);
        }

        public MyCont_User p_Container { get { return GetValue<MyCont_User>(FldID_Main.User_Container); } }

        public Guid p_Guid { get { return GetValue<Guid>(FldID_Main.User_GUID); } set { SetValue(FldID_Main.User_GUID, value); } }
        public string p_LastLoginName { get { return GetValue<string>(FldID_Main.User_LastLoginName); } set { SetValue(FldID_Main.User_LastLoginName, value); } }
        public DateTime p_LastAccess { get { return GetValue<DateTime>(FldID_Main.User_LastAccess); } set { SetValue(FldID_Main.User_LastAccess, value); } }

        public bool p_IsLoggedIn { get { return DbP_Cluster.IsUserLoggedIn(p_Guid); } }


        /// <summary>
        /// Starts from the last login name. With FromAppData and a matching app-data record, that
        /// record's name replaces it even when blank. Any blank result becomes the unnamed text.
        /// Example: an empty app-data name gives the unnamed text, not the login name.
        /// </summary>
        public string GetName(bool FromAppData)
        {
            string Name = p_LastLoginName;
            if (FromAppData)
            {
                MyRecAppData_User RecUser = DbP_Cluster.GetRec_User(p_Guid);
                if (RecUser != null)
                    Name = RecUser.p_Name;
            }
            if (string.IsNullOrWhiteSpace(Name))
                Name = MyCult.GetStr(StrID.UnNamed);
            return Name;
        }
    }
}
