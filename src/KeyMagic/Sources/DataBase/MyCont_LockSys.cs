/*
 * Represents a lock-system record whose state lives in a nested MyCont_LockSysState sub-container,
 * beside plain fields such as p_Feature. The constructor loads from a flat-tree string, and
 * Item_Load and Item_Save send entries of the state field to that sub-container while the base
 * class handles the rest.
 */
using System.Text;

namespace KeyMagic.Sources.DataBase
{
    public class MyCont_LockSys : MyDbMaster<TblID_Main, FldID_Main>.MyContB
    {
        public static MyFldMain m_Fld_State = MyFldMain.Get(FldID_Main.LockSys_SubCont_State);
        public static MyFldMain m_Fld_Feature = MyFldMain.Get(FldID_Main.LockSys_Feature);

        public override MyDbMaster<TblID_Main, FldID_Main>.MyTblB p_Tbl => MyTblMain.p_LockSys;

        /// <summary>
        /// The state sub-container's first load step runs before FromFlatTree forwards its entries
        /// through Item_Load. Its second step, with check-and-fix, runs only after all entries are
        /// read. With a null FlatTree nothing is parsed and neither step runs.
        /// </summary>
        public MyCont_LockSys(object FlatTree)
        {
            if (FlatTree != null)
            {
                p_Status.Load_Step1();
                FromFlatTree((string)FlatTree);
                p_Status.Load_Step2AndCheckAndFix();
            }
        }

        public override object InitValue(MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld)
        {
            switch (Fld.p_FldID)
            {
                case FldID_Main.LockSys_LastUser: return DbM_Cluster.M.p_Rec_User.p_LastLoginName;
                case FldID_Main.LockSys_SubCont_State: return new MyCont_LockSysState();
                default: return base.InitValue(Fld);
            }
        }

        public override void Item_Load(int ParentID, int ID, string s)
        {
            if (ParentID == (int)FldID_Main.LockSys_SubCont_State)
                p_Status.Item_Load(ID, s);
            else
                base.Item_Load(ParentID, ID, s);
        }

        public override void Item_Save(StringBuilder FlatTree, FldID_Main FldID, MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld, object Value)
        {
            if (Fld.p_FldID == FldID_Main.LockSys_SubCont_State)
                p_Status.ToFlatTree(FlatTree, (int)Fld.p_FldID);
            else
                base.Item_Save(FlatTree, FldID, Fld, Value);
        }

        public MyCont_LockSysState p_Status { get { return (MyCont_LockSysState)GetValue(m_Fld_State); } set { SetValue(m_Fld_State, value); } }
        public string p_Feature { get { return (string)GetValue(m_Fld_Feature); } set { SetValue(m_Fld_Feature, value); } }
    }
}
