/*
 * Per-user settings record that loads from an optional flat-tree string and exposes the stored
 * Password field as a string.
 */
namespace KeyMagic.Sources.DataBase
{
    public class MyContP_User : MyDbMaster<TblID_AppData, FldID_AppData>.MyContB
    {
        public override MyDbMaster<TblID_AppData, FldID_AppData>.MyTblB p_Tbl { get { return MyTblProgSett.p_User; } }

        /// <summary>
        /// Null leaves the record at its defaults; otherwise the argument has to be a string.
        /// </summary>
        public MyContP_User(object FlatTree)
        {
            if (FlatTree != null)
                FromFlatTree((string)FlatTree);
        }

        public string p_Password { get { return (string)GetValue(MyFldProgSett.Get(FldID_AppData.User_Password)); } set { SetValue(MyFldProgSett.Get(FldID_AppData.User_Password), value); } }
    }
}
