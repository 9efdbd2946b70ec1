/*
 * Table type for the window-user settings database; every table it creates is flagged IsInDb, and
 * p_System fetches the System table by ID.
 */
using CommonClasses;
using System;

namespace KeyMagic.Sources.DataBase
{
    public class MyTblUserSett : MyDbMaster<TblID_WndUser, FldID_WndUser>.MyTblB
    {
        // ----

        public static MyTblUserSett p_System { get { return MyDbMaster<TblID_WndUser, FldID_WndUser>.MyDbB.GetTbl<MyTblUserSett>(TblID_WndUser.System); } }

        // ----

        public MyTblUserSett(TblID_WndUser TblID, Type RecType, MyList<MyDbMaster<TblID_WndUser, FldID_WndUser>.MyFldB> Columns)
            : base(TblID, TblID, RecType, TblFlag.IsInDb, Columns) { }
    }
}
