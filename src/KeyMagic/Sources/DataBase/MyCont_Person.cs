/*
 * Represents a person record whose fields use the base container's defaults, except that the
 * last-user field starts with the current user's last login name.
 */
namespace KeyMagic.Sources.DataBase
{
    public class MyCont_Person : MyDbMaster<TblID_Main, FldID_Main>.MyContB
    {
        public override MyDbMaster<TblID_Main, FldID_Main>.MyTblB p_Tbl => MyTblMain.p_Pers;

        public MyCont_Person(object FlatTree) : base(FlatTree)
        {
        }

        public override object InitValue(MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld)
        {
            if (Fld.p_FldID == FldID_Main.Person_LastUser)
                return DbM_Cluster.M.p_Rec_User.p_LastLoginName;
            return base.InitValue(Fld);
        }
    }
}
