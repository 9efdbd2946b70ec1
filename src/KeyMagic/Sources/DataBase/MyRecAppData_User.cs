/*
 * Maps a row of the user table to typed properties, with one fixed Guid marking the built-in
 * administrator. Unlike the privilege and template records, the administrator's name is not
 * overridden. It is only filled with a localized caption when the stored name is blank. The
 * container column is compressed in the database and becomes a MyContP_User on load.
 */
using CommonClasses;
using System;

namespace KeyMagic.Sources.DataBase
{
    public class MyRecAppData_User : MyDbMaster<TblID_AppData, FldID_AppData>.MyRecB, IMyRecAppData
    {
        #region const
        public static readonly Guid Guid_Administrator = new Guid("5C0E3B4A-8D61-4E0F-9B7A-2F1C6D3E8A41");// auto generated

        public static MyDictionary<Guid, UserID> p_Dict_System_Guid = new MyDictionary<Guid, UserID>() {
            { Guid_Administrator, UserID.Administrator },
        };
        #endregion const

        #region MyDb
        public override TblID_AppData p_TblID { get { return TblID_AppData.ProgUser; } }

        public MyRecAppData_User(MyDbMaster<TblID_AppData, FldID_AppData>.MyDbB Db, object[] SqlValues)
            : base(Db, SqlValues)
        {
        }
        #endregion MyDb

        #region Columns custom
        public override object Value_Init(MyDbMaster<TblID_AppData, FldID_AppData>.MyFldB Fld)
        {
            if (Fld.p_FldID == FldID_AppData.User_Container)
                return new MyContP_User(null);
            return base.Value_Init(Fld);
        }

        /// <summary>
        /// The container value must be a byte array; it is decompressed to text before the
        /// container parses it.
        /// </summary>
        public override object Value_ConvertFromDb(MyDbMaster<TblID_AppData, FldID_AppData>.MyFldB Fld, object Value)
        {
            if (Fld.p_FldID == FldID_AppData.User_Container)
                return new MyContP_User(MyTools.DeCompress_ToString((byte[])Value));
            return base.Value_ConvertFromDb(Fld, Value);
        }
        #endregion Columns custom

        #region public properties
        /// <summary>
        /// With the dictionary holding only the administrator Guid, p_IsSystem and
        /// p_IsAdministrator return the same result.
        /// </summary>
        public bool p_IsSystem { get { return p_Dict_System_Guid.ContainsKey(p_Guid); } }
        public bool p_IsAdministrator { get { return p_Guid == Guid_Administrator; } }

        public long p_Timestamp { get { return GetValue<long>(FldID_AppData.User_Timestamp); } }
        public Guid p_Guid { get { return GetValue<Guid>(FldID_AppData.User_Guid); } set { SetValue(FldID_AppData.User_Guid, value); } }

        /// <summary>
        /// Example: the administrator with a stored name of only spaces reads back as the localized
        /// Administrator caption, while any other user reads back exactly what is stored, blank or
        /// not.
        /// </summary>
        public string p_Name
        {
            get
            {
                string Name = GetValue<string>(FldID_AppData.User_Name);
                if (string.IsNullOrWhiteSpace(Name) && p_IsAdministrator)
                    Name = MyCult.GetStr(StrID.Administrator);
                return Name;
            }
            set { SetValue(FldID_AppData.User_Name, value); }
        }

        /// <summary>
        /// Stored Guids only; nothing here checks that a matching record exists.
        /// </summary>
        public Guid p_Template_Guid { get { return GetValue<Guid>(FldID_AppData.User_Template_Guid); } set { SetValue(FldID_AppData.User_Template_Guid, value); } }
        public Guid p_Privilege_Guid { get { return GetValue<Guid>(FldID_AppData.User_Privilege_Guid); } set { SetValue(FldID_AppData.User_Privilege_Guid, value); } }

        public MyContP_User p_Container { get { return GetValue<MyContP_User>(FldID_AppData.User_Container); } }
        #endregion public properties
    }
}
