/*
 * Defines the table and column types for the program-settings database, whose tables and fields
 * are identified by TblID_AppData and FldID_AppData. The static properties fetch tables by ID. New
 * builds one column definition per field ID, choosing its flags, storage class, fixed width, CLR
 * type and default value. Some fields are flagged IsInDb, while others are flagged IsCont_Member
 * instead. Any field ID without a case in New throws.
 */
using CommonClasses;
using System;

namespace KeyMagic.Sources.DataBase
{
    public class MyTblProgSett : MyDbMaster<TblID_AppData, FldID_AppData>.MyTblB
    {
        /// <summary>
        /// Each accessor looks its table up by ID through MyDbB.GetTbl on every call instead of
        /// caching it.
        /// </summary>
        public static MyTblProgSett p_Privilege { get { return MyDbMaster<TblID_AppData, FldID_AppData>.MyDbB.GetTbl<MyTblProgSett>(TblID_AppData.Privilege); } }
        public static MyTblProgSett p_User { get { return MyDbMaster<TblID_AppData, FldID_AppData>.MyDbB.GetTbl<MyTblProgSett>(TblID_AppData.ProgUser); } }
        public static MyTblProgSett p_Address { get { return MyDbMaster<TblID_AppData, FldID_AppData>.MyDbB.GetTbl<MyTblProgSett>(TblID_AppData.Address); } }
        public static MyTblProgSett p_System { get { return MyDbMaster<TblID_AppData, FldID_AppData>.MyDbB.GetTbl<MyTblProgSett>(TblID_AppData.System); } }
        public static MyTblProgSett p_Template { get { return MyDbMaster<TblID_AppData, FldID_AppData>.MyDbB.GetTbl<MyTblProgSett>(TblID_AppData.Template); } }

        /// <summary>
        /// The table ID is passed twice to the base constructor, and every program-settings table
        /// is created with the IsInDb flag.
        /// </summary>
        public MyTblProgSett(TblID_AppData TblID, Type RecType, MyList<MyDbMaster<TblID_AppData, FldID_AppData>.MyFldB> Columns)
            : base(TblID, TblID, RecType, TblFlag.IsInDb, Columns) { }
    }
    public class MyFldProgSett : MyDbMaster<TblID_AppData, FldID_AppData>.MyFldB
    {
        public MyFldProgSett(FldID_AppData FldID, FldFlag Flags, FldTypeClass FldType, int ColDimension, Type Type, object DefaultValue) :
            base(FldID, Flags, FldType, ColDimension, Type, DefaultValue) { }
        /// <summary>
        /// Shorter form for types that need no width; it forwards a column dimension of 0.
        /// </summary>
        public MyFldProgSett(FldID_AppData FldID, FldFlag Flags, FldTypeClass FldType, Type Type, object DefaultValue) :
            this(FldID, Flags, FldType, 0, Type, DefaultValue) { }

        /// <summary>
        /// Get and GetList look up field definitions through MyDbB, unlike New, which constructs a
        /// fresh definition on each call.
        /// </summary>
        public static MyFldProgSett Get(FldID_AppData fldID) { return MyDbMaster<TblID_AppData, FldID_AppData>.MyDbB.GetFld<MyFldProgSett>(fldID); }
        public static MyList<MyFldProgSett> GetList(params FldID_AppData[] FldIDs) { return MyDbMaster<TblID_AppData, FldID_AppData>.MyDbB.GetFldList<MyFldProgSett>(FldIDs); }

        /// <summary>
        /// Kinds of field that behave alike share a case; for example, the ID fields of all five
        /// tables become int primary keys defaulting to 0.
        /// </summary>
        public static MyFldProgSett New(FldID_AppData FldID)
        {
            switch (FldID)
            {
                case FldID_AppData.System_ID:
                case FldID_AppData.User_ID:
                case FldID_AppData.Address_ID:
                case FldID_AppData.Template_ID:
                case FldID_AppData.Privilege_ID:
                    return new MyFldProgSett(FldID, FldFlag.IsInDb | FldFlag.IsPrimaryKey, FldTypeClass.Int_PrimaryKey, typeof(int), 0);

                case FldID_AppData.System_Timestamp:
                case FldID_AppData.User_Timestamp:
                case FldID_AppData.Address_Timestamp:
                case FldID_AppData.Template_Timestamp:
                case FldID_AppData.Privilege_Timestamp:
                    // The default is cast to Int64 so the boxed value matches typeof(Int64); a
                    // boxed int literal cannot be unboxed as a long.
                    return new MyFldProgSett(FldID, FldFlag.IsInDb | FldFlag.IsTimestamp, FldTypeClass.Timestamp, typeof(Int64), (Int64)0);

                case FldID_AppData.System_OpenCnt:
                    // The open count starts at 1, not 0.
                    return new MyFldProgSett(FldID, FldFlag.IsInDb, FldTypeClass.Int, typeof(int), 1);

                case FldID_AppData.System_Container:
                case FldID_AppData.User_Container:
                case FldID_AppData.Address_Container:
                case FldID_AppData.Template_Container:
                case FldID_AppData.Privilege_Container:
                    // Each table's container is one compressed column whose default is null.
                    return new MyFldProgSett(FldID, FldFlag.IsInDb | FldFlag.IsContainer, FldTypeClass.Container_Compressed, typeof(MyDbMaster<TblID_AppData, FldID_AppData>.MyContB), null);

                case FldID_AppData.System_LoginMode:
                    // These System settings are container members, each with a typed default such
                    // as LoginMode.WithoutLogin, or true for updates.
                    return new MyFldProgSett(FldID, FldFlag.IsCont_Member, FldTypeClass.Int_Enum, typeof(LoginMode), LoginMode.WithoutLogin);
                case FldID_AppData.System_Updates:
                    return new MyFldProgSett(FldID, FldFlag.IsCont_Member, FldTypeClass.Bool, typeof(bool), true);
                case FldID_AppData.System_Feature:
                    return new MyFldProgSett(FldID, FldFlag.IsCont_Member, FldTypeClass.String_VarLen, typeof(string), string.Empty);

                case FldID_AppData.System_GenZeroItemsMode:
                    return new MyFldProgSett(FldID, FldFlag.IsCont_Member, FldTypeClass.Int_Enum, typeof(GenerateZeroItemsMode), GenerateZeroItemsMode.Yes);

                case FldID_AppData.Address_Name:
                case FldID_AppData.Address_Company:
                case FldID_AppData.Address_FirstName:
                case FldID_AppData.Address_Name1:
                case FldID_AppData.Address_Name2:
                case FldID_AppData.Address_Address1:
                case FldID_AppData.Address_Address2:
                case FldID_AppData.Address_PostCode:
                case FldID_AppData.Address_Place:
                case FldID_AppData.Address_PhoneOffice:
                case FldID_AppData.Address_Fax:
                case FldID_AppData.Address_Email:
                case FldID_AppData.Address_Title:
                case FldID_AppData.Address_Salutation:
                case FldID_AppData.Address_WebAddress:
                case FldID_AppData.Address_Country:
                case FldID_AppData.Address_Abreviation:
                    // All address text fields share one fixed width of 71 and default to an empty
                    // string.
                    return new MyFldProgSett(FldID, FldFlag.IsCont_Member, FldTypeClass.String_FixLen, 71, typeof(string), string.Empty);

                case FldID_AppData.Template_Name:
                case FldID_AppData.User_Name:
                case FldID_AppData.Privilege_Name:
                    // The inner switch gives each name field its own width; all three are 51, and
                    // the debug message fires only if a width is set to 50 or below. Its default
                    // case is reached only if an ID is added to the outer case labels without a
                    // width here.
                    int s;
                    switch (FldID)
                    {
                        case FldID_AppData.User_Name:
                            s = 51;
                            if (s <= 50)
                                MyEnvironment.ShowDebugMsgBox("DbProgSett: check column dimension " + FldID.ToString());
                            break;
                        case FldID_AppData.Template_Name:
                            s = 51;
                            if (s <= 50)
                                MyEnvironment.ShowDebugMsgBox("DbProgSett: check column dimension " + FldID.ToString());
                            break;
                        case FldID_AppData.Privilege_Name:
                            s = 51;
                            if (s <= 50)
                                MyEnvironment.ShowDebugMsgBox("DbProgSett: check column dimension " + FldID.ToString());
                            break;
                        default:
                            throw new Exception();
                    }
                    return new MyFldProgSett(FldID, FldFlag.IsInDb, FldTypeClass.String_FixLen, s, typeof(string), string.Empty);

                case FldID_AppData.Template_Desc:
                case FldID_AppData.Privilege_Desc:
                    // Descriptions use width 201, with the same kind of debug check at 200 or
                    // below.
                    int d = 201;
                    if (d <= 200)
                        MyEnvironment.ShowDebugMsgBox("DbProgSett: check column dimension " + FldID.ToString());
                    return new MyFldProgSett(FldID, FldFlag.IsInDb, FldTypeClass.String_FixLen, d, typeof(string), string.Empty);

                case FldID_AppData.User_Password:
                    // The password is a container member with width 71, like the address fields,
                    // but it uses the encrypted fixed-length storage class.
                    return new MyFldProgSett(FldID, FldFlag.IsCont_Member, FldTypeClass.String_FixLen_Crypted, 71, typeof(string), string.Empty);

                case FldID_AppData.Template_SubCont_AllUser_Template:
                case FldID_AppData.Template_SubCont_User_Template:
                case FldID_AppData.Privilege_SubCont_Privilege:
                    // Sub-container fields are typed as Object and default to null.
                    return new MyFldProgSett(FldID, FldFlag.IsCont_Member, FldTypeClass.SubContainer, typeof(Object), null);

                case FldID_AppData.Address_Logo:
                    // The logo is its own image column with a null default.
                    return new MyFldProgSett(FldID, FldFlag.IsInDb, FldTypeClass.Image, typeof(System.Drawing.Image), null);

                case FldID_AppData.User_Guid:
                case FldID_AppData.Address_Guid:
                case FldID_AppData.Template_Guid:
                case FldID_AppData.Privilege_Guid:
                    // These GUID fields carry the IsGuid flag and default to Guid.Empty.
                    return new MyFldProgSett(FldID, FldFlag.IsInDb | FldFlag.IsGuid, FldTypeClass.Guid, typeof(Guid), Guid.Empty);

                case FldID_AppData.User_Template_Guid:
                case FldID_AppData.User_Privilege_Guid:
                    // These two GUID fields lack the IsGuid flag and default to null instead of
                    // Guid.Empty.
                    return new MyFldProgSett(FldID, FldFlag.IsInDb, FldTypeClass.Guid, typeof(Guid), null);

                case FldID_AppData.System_Stamp:
                    // The stamp column is 41 wide and defaults to a fixed descriptive text.
                    return new MyFldProgSett(FldID, FldFlag.IsInDb, FldTypeClass.String_FixLen, 41, typeof(string), "application or customer data");
                case FldID_AppData.System_Version:
                    // The version defaults to the current program-settings database version,
                    // stored as a string.
                    return new MyFldProgSett(FldID, FldFlag.IsInDb, FldTypeClass.Version, typeof(string), MyVers.Vers_ProgSettDB.ToString());

                default:
                    // Unlisted IDs throw a plain Exception, so every FldID_AppData value passed to
                    // New needs a case here.
                    throw new Exception();
            }
        }
    }
}
