/*
 * Maps a row of the Privilege table to typed properties and recognizes four fixed system privilege
 * Guids. The name and description getters pass stored values through FixName and FixDesc. System
 * privileges therefore show localized or enum-based text whatever is stored, while custom
 * privileges show their stored text. The container column is stored compressed and is decompressed
 * into a MyContP_Privilege when read from the database.
 */
using CommonClasses;
using System;

namespace KeyMagic.Sources.DataBase
{
    public class MyRecAppData_Privilege : MyDbMaster<TblID_AppData, FldID_AppData>.MyRecB, IMyRecAppData
    {
        #region const
        public static readonly Guid Administrator = new Guid("2B7E9A10-C4D3-4B58-8F06-91A3E5C7D2B4");// auto generated
        public static readonly Guid Planer = new Guid("7F4C1D85-3A29-4E6B-A0D7-5B8E2F1C9A63");// auto generated
        public static readonly Guid Admin = new Guid("C9062E3B-8F1A-4D75-B3C4-0A6D9E2F7B18");// auto generated
        public static readonly Guid Info = new Guid("4E8A3F6D-1B92-4C07-9E5A-D27B0C6F3A95");// auto generated
        /// <summary>
        /// Default is the same Guid as Info, not a separate entry, so it also counts as a system
        /// Guid.
        /// </summary>
        public static readonly Guid Default = Info;

        /// <summary>
        /// Identifies the system privileges; any Guid not listed here is custom.
        /// </summary>
        public static MyDictionary<Guid, PrivilegeID> p_Dict_System_Guid = new MyDictionary<Guid, PrivilegeID>() {
            { Administrator, PrivilegeID.Administrator },
            { Planer, PrivilegeID.Planer },
            { Admin, PrivilegeID.Admin },
            { Info, PrivilegeID.Info },
        };
        #endregion const

        #region MyDb
        public override TblID_AppData p_TblID { get { return TblID_AppData.Privilege; } }

        public MyRecAppData_Privilege(MyDbMaster<TblID_AppData, FldID_AppData>.MyDbB Db, object[] SqlValues)
            : base(Db, SqlValues)
        {
        }
        #endregion MyDb

        #region public static
        public static bool IsSystemGuid(Guid g)
        {
            return p_Dict_System_Guid.ContainsKey(g);
        }

        /// <summary>
        /// For a system Guid the stored Name is ignored: Administrator and Info get localized
        /// strings, and Planer and Admin get their enum names. A non-system Guid returns Name
        /// unchanged, including null.
        /// </summary>
        public static string FixName(Guid g, string Name)
        {
            PrivilegeID ID;
            if (p_Dict_System_Guid.TryGetValue(g, out ID))
            {
                switch (ID)
                {
                    case PrivilegeID.Administrator: return MyCult.GetStr(StrID.Administrator);
                    case PrivilegeID.Info: return MyCult.GetStr(StrID.Info);
                    default: return ID.ToString();
                }
            }
            return Name;
        }

        /// <summary>
        /// A system privilege with a blank description gets one composed from the Privilege caption
        /// and its fixed name; for example, the Info Guid yields the Privilege caption followed by
        /// the localized Info name. A non-blank description, or any custom Guid, is returned as
        /// given.
        /// </summary>
        public static string FixDesc(Guid g, string Desc)
        {
            if (IsSystemGuid(g) && string.IsNullOrWhiteSpace(Desc))
                return MyCult.GetStr_Format("{0} {1}", StrID.Privilege, FixName(g, string.Empty));
            return Desc;
        }
        #endregion public static

        #region Columns custom
        /// <summary>
        /// A new record gets an empty container built from null.
        /// </summary>
        public override object Value_Init(MyDbMaster<TblID_AppData, FldID_AppData>.MyFldB Fld)
        {
            if (Fld.p_FldID == FldID_AppData.Privilege_Container)
                return new MyContP_Privilege(null);
            return base.Value_Init(Fld);
        }

        /// <summary>
        /// The container column must arrive as a byte array; it is decompressed to a string that
        /// the container parses.
        /// </summary>
        public override object Value_ConvertFromDb(MyDbMaster<TblID_AppData, FldID_AppData>.MyFldB Fld, object Value)
        {
            if (Fld.p_FldID == FldID_AppData.Privilege_Container)
                return new MyContP_Privilege(MyTools.DeCompress_ToString((byte[])Value));
            return base.Value_ConvertFromDb(Fld, Value);
        }
        #endregion Columns custom

        #region public properties
        public bool p_IsSystem { get { return IsSystemGuid(p_Guid); } }
        public bool p_IsCustom { get { return !p_IsSystem; } }

        /// <summary>
        /// Read-only here; nothing in this class sets it.
        /// </summary>
        public long p_Timestamp { get { return GetValue<long>(FldID_AppData.Privilege_Timestamp); } }
        public Guid p_Guid { get { return GetValue<Guid>(FldID_AppData.Privilege_Guid); } set { SetValue(FldID_AppData.Privilege_Guid, value); } }
        /// <summary>
        /// The getters apply FixName and FixDesc but the setters store the raw value, so on a
        /// system record a read after a write can differ from what was written.
        /// </summary>
        public string p_Name { get { return FixName(p_Guid, GetValue<string>(FldID_AppData.Privilege_Name)); } set { SetValue(FldID_AppData.Privilege_Name, value); } }
        public string p_Desc { get { return FixDesc(p_Guid, GetValue<string>(FldID_AppData.Privilege_Desc)); } set { SetValue(FldID_AppData.Privilege_Desc, value); } }

        public MyContP_Privilege p_Container { get { return GetValue<MyContP_Privilege>(FldID_AppData.Privilege_Container); } }
        #endregion public properties
    }
}
