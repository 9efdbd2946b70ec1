/*
 * Maps the System row of the app-data database to typed properties: stamp, version, open count and
 * a compressed settings container. The container is created empty for new records and decompressed
 * from a byte array when loaded. Fld_System_Container looks up the descriptor for that column on
 * each access.
 */
using CommonClasses;

namespace KeyMagic.Sources.DataBase
{
    public class MyRecAppData_System : MyDbMaster<TblID_AppData, FldID_AppData>.MyRecB
    {
        public static MyFldProgSett Fld_System_Container { get { return MyFldProgSett.Get(FldID_AppData.System_Container); } }

        public override TblID_AppData p_TblID { get { return TblID_AppData.System; } }

        public MyRecAppData_System(MyDbMaster<TblID_AppData, FldID_AppData>.MyDbB Db, object[] SqlValues)
            : base(Db, SqlValues)
        {
        }

        public override object Value_Init(MyDbMaster<TblID_AppData, FldID_AppData>.MyFldB Fld)
        {
            if (Fld.p_FldID == FldID_AppData.System_Container)
                return new MyContP_System(null);
            return base.Value_Init(Fld);
        }

        /// <summary>
        /// The container value must be a byte array; other fields fall through to the base
        /// conversion.
        /// </summary>
        public override object Value_ConvertFromDb(MyDbMaster<TblID_AppData, FldID_AppData>.MyFldB Fld, object Value)
        {
            if (Fld.p_FldID == FldID_AppData.System_Container)
                return new MyContP_System(MyTools.DeCompress_ToString((byte[])Value));
            return base.Value_ConvertFromDb(Fld, Value);
        }

        public MyContP_System p_Container { get { return GetValue<MyContP_System>(FldID_AppData.System_Container); } }

        public string p_Stamp { get { return GetValue<string>(FldID_AppData.System_Stamp); } set { SetValue(FldID_AppData.System_Stamp, value); } }
        public string p_Version { get { return GetValue<string>(FldID_AppData.System_Version); } set { SetValue(FldID_AppData.System_Version, value); } }
        /// <summary>
        /// Only stores the value; nothing here increments it.
        /// </summary>
        public int p_OpenCnt { get { return GetValue<int>(FldID_AppData.System_OpenCnt); } set { SetValue(FldID_AppData.System_OpenCnt, value); } }
    }
}
