/*
 * Maps a row of the Template table to typed properties and marks two fixed Guids as system
 * templates. Reading the name or description goes through FixName and FixDesc, which replace the
 * text of system templates with localized strings. Custom templates keep their stored text. The
 * container column is stored compressed and becomes a MyContP_Template on load.
 */
using CommonClasses;
using System;

namespace KeyMagic.Sources.DataBase
{
    public class MyRecAppData_Template : MyDbMaster<TblID_AppData, FldID_AppData>.MyRecB, IMyRecAppData
    {
        #region const
        public static readonly Guid Switzerland = new Guid("A3D5F0C2-6B1E-4F7A-9C28-4E0B7D19F6A3");// auto generated
        public static readonly Guid Germany = new Guid("E81B2C47-0F3D-4A96-B5E1-7C2A9D4F0B58");// auto generated

        /// <summary>
        /// Lookup of the system templates; membership alone decides p_IsSystem.
        /// </summary>
        public static MyDictionary<Guid, TemplateID> p_Dict_System_Guid = new MyDictionary<Guid, TemplateID>() {
            { Switzerland, TemplateID.Switzerland },
            { Germany, TemplateID.Germany },
        };
        #endregion const

        #region MyDb
        public override TblID_AppData p_TblID { get { return TblID_AppData.Template; } }

        public MyRecAppData_Template(MyDbMaster<TblID_AppData, FldID_AppData>.MyDbB Db, object[] SqlValues)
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
        /// Both system IDs map to a localized country caption. The switch has no default, so an ID
        /// without a case falls through and returns the stored Name, as does any Guid outside the
        /// dictionary.
        /// </summary>
        public static string FixName(Guid g, string Name)
        {
            TemplateID ID;
            if (p_Dict_System_Guid.TryGetValue(g, out ID))
            {
                switch (ID)
                {
                    case TemplateID.Switzerland: return MyCult.GetStr(StrID.Switzerland);
                    case TemplateID.Germany: return MyCult.GetStr(StrID.Germany);
                }
            }
            return Name;
        }

        /// <summary>
        /// Fills a blank description of a system template with the Template caption followed by its
        /// localized name; custom templates and non-blank descriptions are returned as given,
        /// including null.
        /// </summary>
        public static string FixDesc(Guid g, string Desc)
        {
            if (IsSystemGuid(g) && string.IsNullOrWhiteSpace(Desc))
                return MyCult.GetStr_Format("{0} {1}", StrID.Template, FixName(g, string.Empty));
            return Desc;
        }
        #endregion public static

        #region Columns custom
        /// <summary>
        /// A new record gets an empty container built from null.
        /// </summary>
        public override object Value_Init(MyDbMaster<TblID_AppData, FldID_AppData>.MyFldB Fld)
        {
            if (Fld.p_FldID == FldID_AppData.Template_Container)
                return new MyContP_Template(null);
            return base.Value_Init(Fld);
        }

        /// <summary>
        /// The container column must arrive as a byte array, which is decompressed to the string
        /// the container parses.
        /// </summary>
        public override object Value_ConvertFromDb(MyDbMaster<TblID_AppData, FldID_AppData>.MyFldB Fld, object Value)
        {
            if (Fld.p_FldID == FldID_AppData.Template_Container)
                return new MyContP_Template(MyTools.DeCompress_ToString((byte[])Value));
            return base.Value_ConvertFromDb(Fld, Value);
        }
        #endregion Columns custom

        #region public properties
        public bool p_IsSystem { get { return IsSystemGuid(p_Guid); } }
        public bool p_IsCustom { get { return !p_IsSystem; } }

        /// <summary>
        /// Read-only here; nothing in this class sets it.
        /// </summary>
        public long p_Timestamp { get { return GetValue<long>(FldID_AppData.Template_Timestamp); } }
        public Guid p_Guid { get { return GetValue<Guid>(FldID_AppData.Template_Guid); } set { SetValue(FldID_AppData.Template_Guid, value); } }
        /// <summary>
        /// The getters apply FixName and FixDesc while the setters store raw text, so a system
        /// template reads back its fixed name whatever was written.
        /// </summary>
        public string p_Name { get { return FixName(p_Guid, GetValue<string>(FldID_AppData.Template_Name)); } set { SetValue(FldID_AppData.Template_Name, value); } }
        public string p_Desc { get { return FixDesc(p_Guid, GetValue<string>(FldID_AppData.Template_Desc)); } set { SetValue(FldID_AppData.Template_Desc, value); } }

        public MyContP_Template p_Container { get { return GetValue<MyContP_Template>(FldID_AppData.Template_Container); } }
        #endregion public properties
    }
}
