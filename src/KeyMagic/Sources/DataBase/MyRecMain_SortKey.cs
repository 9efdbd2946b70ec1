/*
 * Maps one sort-key row, which belongs to a lock system through its foreign key and holds two
 * strings, SortKey_K and SortKey_C. Each value is read and written by field ID through the base
 * record.
 */
using CommonClasses;

namespace KeyMagic.Sources.DataBase
{
    public class MyRecMain_SortKey : MyDbMaster<TblID_Main, FldID_Main>.MyRecB
    {
        public override TblID_Main p_TblID { get { return TblID_Main.SortKey; } }

        public MyRecMain_SortKey(MyDbMaster<TblID_Main, FldID_Main>.MyDbB Db, object[] SqlValues)
            : base(Db, SqlValues)
        {
        }

        public int p_LockSysID { get { return GetValue<int>(FldID_Main.SortKey_FK_LockSys_ID); } set { SetValue(FldID_Main.SortKey_FK_LockSys_ID, value); } }
        public string p_SortKey_K { get { return GetValue<string>(FldID_Main.SortKey_K); } set { SetValue(FldID_Main.SortKey_K, value); } }
        public string p_SortKey_C { get { return GetValue<string>(FldID_Main.SortKey_C); } set { SetValue(FldID_Main.SortKey_C, value); } }
    }
}
