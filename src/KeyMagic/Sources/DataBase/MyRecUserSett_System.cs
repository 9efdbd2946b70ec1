/*
 * Record type for the System table that turns its master container field into a MyContU_System and
 * gives typed access to the WndUser sub-container entries used by DbU_Cluster.
 */
using CommonClasses;

namespace KeyMagic.Sources.DataBase
{
    public class MyRecUserSett_System : MyDbMaster<TblID_WndUser, FldID_WndUser>.MyRecB
    {
        public override TblID_WndUser p_TblID { get { return TblID_WndUser.System; } }

        public MyRecUserSett_System(MyDbMaster<TblID_WndUser, FldID_WndUser>.MyDbB Db, object[] SqlValues) : base(Db, SqlValues) { }

        /// <summary>
        /// A new record gets a freshly built container with Init already run.
        /// </summary>
        public override object Value_Init(MyDbMaster<TblID_WndUser, FldID_WndUser>.MyFldB Fld)
        {
            if (Fld.p_FldID == FldID_WndUser.System_Container)
            {
                MyContU_System cont = new MyContU_System(null);
                cont.Init();
                return cont;
            }

            return base.Value_Init(Fld);
        }

        /// <summary>
        /// Only the container field's loaded value is wrapped in MyContU_System.
        /// </summary>
        public override object Value_ConvertFromDb(MyDbMaster<TblID_WndUser, FldID_WndUser>.MyFldB Fld, object Value)
        {
            if (Fld.p_FldID == FldID_WndUser.System_Container)
                return new MyContU_System(Value);
            return base.Value_ConvertFromDb(Fld, Value);
        }

        /// <summary>
        /// Reads through DbU_Cluster.fldMasterContainer, so Init must have set that field; the
        /// entry is cast to T.
        /// </summary>
        public T GetSubContValue<T>(ContID id)
        {
            return (T)GetValue<MyContU_System>(DbU_Cluster.fldMasterContainer).WndUser.GetValue(id);
        }
        
        public void SetSubContValue<T>(ContID id, T value)
        {
            GetValue<MyContU_System>(DbU_Cluster.fldMasterContainer).WndUser.SetValue(id, value);
        }
    }
}
