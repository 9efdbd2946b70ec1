/*
 * Builds the column definitions for the window-user settings System table, one per FldID_WndUser
 * value. DbU.Init_Class calls New for each field of that table, and any ID without a case throws.
 */
using CommonClasses;
using System;

namespace KeyMagic.Sources.DataBase
{
    public class MyFldUserSett : MyDbMaster<TblID_WndUser, FldID_WndUser>.MyFldB
    {
        public MyFldUserSett(FldID_WndUser FldID, FldFlag Flags, FldTypeClass FldType, int ColDimension, Type Type, object DefaultValue) :
            base(FldID, Flags, FldType, ColDimension, Type, DefaultValue) { }

        public MyFldUserSett(FldID_WndUser FldID, FldFlag Flags, FldTypeClass FldType, Type Type, object DefaultValue)
            : this(FldID, Flags, FldType, 0, Type, DefaultValue)
        {
        }

        public static MyFldUserSett New(FldID_WndUser FldID)
        {
            switch (FldID)
            {
                case FldID_WndUser.System_ID:
                    return new MyFldUserSett(FldID, FldFlag.IsInDb | FldFlag.IsPrimaryKey, FldTypeClass.Int_PrimaryKey, typeof(int), 0);
                case FldID_WndUser.System_Timestamp:
                    return new MyFldUserSett(FldID, FldFlag.IsInDb | FldFlag.IsTimestamp, FldTypeClass.Timestamp, typeof(Int64), (Int64)0);
                case FldID_WndUser.System_Container:
                    // Unlike the program-settings containers, this container uses the uncompressed
                    // Container storage class.
                    return new MyFldUserSett(FldID, FldFlag.IsInDb | FldFlag.IsContainer, FldTypeClass.Container, typeof(MyDbMaster<TblID_WndUser, FldID_WndUser>.MyContB), null);
                case FldID_WndUser.System_Stamp:
                    // Defaults to DbU_Cluster.Stamp, the same value DbU reports as its stamp.
                    return new MyFldUserSett(FldID, FldFlag.IsInDb, FldTypeClass.String_FixLen, 41, typeof(string), DbU_Cluster.Stamp);
                case FldID_WndUser.System_Version:
                    return new MyFldUserSett(FldID, FldFlag.IsInDb, FldTypeClass.Version, typeof(string), MyVers.Vers_WndUserSettDB.ToString());
                case FldID_WndUser.System_SubCont_WndUser:
                    // The sub-container is flagged as a container member, not IsInDb.
                    return new MyFldUserSett(FldID, FldFlag.IsCont_Member, FldTypeClass.SubContainer, typeof(Object), null);
                case FldID_WndUser.System_OpenCnt:
                    // The open count starts at 1.
                    return new MyFldUserSett(FldID, FldFlag.IsInDb, FldTypeClass.Int, typeof(int), 1);
                default:
                    throw new Exception();
            }
        }
    }
}
