/*
 * Maps the system row, whose container column is stored compressed and rebuilt as a MyCont_System
 * on load. The stamp and the open count are plain columns.
 */
using CommonClasses;

namespace KeyMagic.Sources.DataBase
{
    public class MyRecMain_System : MyDbMaster<TblID_Main, FldID_Main>.MyRecB
    {
        public override TblID_Main p_TblID { get { return TblID_Main.System; } }

        public MyRecMain_System(MyDbMaster<TblID_Main, FldID_Main>.MyDbB Db, object[] SqlValues)
            : base(Db, SqlValues)
        {
        }

        public override object Value_Init(MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld)
        {
            if (Fld.p_FldID == FldID_Main.System_Container)
                return new MyCont_System(null);
            return base.Value_Init(Fld);
        }

        /// <summary>
        /// The raw value is cast to a byte array and decompressed to a string before it goes to
        /// MyCont_System. A new record gets one built from null instead.
        /// </summary>
        public override object Value_ConvertFromDb(MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld, object Value)
        {
            if (Fld.p_FldID == FldID_Main.System_Container)
                return new MyCont_System(MyTools.DeCompress_ToString((byte[])Value));
            return base.Value_ConvertFromDb(Fld, Value);
        }

        public MyCont_System p_Container { get { return GetValue<MyCont_System>(FldID_Main.System_Container); } }

        public string p_Stamp { get { return GetValue<string>(FldID_Main.System_Stamp); } set { SetValue(FldID_Main.System_Stamp, value); } }
        public int p_OpenCnt { get { return GetValue<int>(FldID_Main.System_OpenCnt); } set { SetValue(FldID_Main.System_OpenCnt, value); } }

        /// <summary>
        /// Read from the container's template options, so it needs both the container and its
        /// template to be present.
        /// </summary>
        public bool p_GenZeroItems { get { return p_Container.p_Template.p_Opt_GenZeroItems; } }
    }
}
