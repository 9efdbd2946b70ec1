/*
 * Names the field identifiers for the application data store and the load and delete options used
 * with it. FldID_AppData puts each record group in its own block of a hundred, so integer division
 * by 100 gives 1 for System up to 5 for Privilege. DelFlag members are consecutive values 0 to 2,
 * not bits, so each value stands for one choice.
 */
#region Using Directives


#endregion

namespace KeyMagic.Sources.DataBase
{
    // ------------------------------------------------------------------

    public enum AppDataLoadMode
    {
        /// <summary>
        /// Undefined is 0, the value an unset field of this type holds.
        /// </summary>
        Undefined,
        Refresh_Partial,
        Refresh_Full,
    }

    // ------------------------------------------------------------------

    public enum FldID_AppData
    {
        Undefined,

        /// <summary>
        /// Members count up from each explicit start, so System_ID 100 runs through System_Updates
        /// 109 and User_ID 200 through User_Timestamp 207.
        /// </summary>
        System_ID = 100,
        System_Stamp,
        System_Version,
        System_OpenCnt,
        System_Timestamp,
        System_Container,
        System_LoginMode,
        System_GenZeroItemsMode,
        System_Feature,
        System_Updates,

        User_ID = 200,
        User_Guid,
        User_Name,
        User_Template_Guid,
        User_Privilege_Guid,
        User_Password,
        User_Container,
        User_Timestamp,

        Address_ID = 300,
        Address_Container,
        Address_Guid,
        // -
        Address_Name = 304,
        /// <summary>
        /// Address_Name is set to 304, which leaves 303 unused after Address_Guid at 302. Counting
        /// resumes from there, so Address_Address1 is 309, Address_Title 316 and Address_Logo 322.
        /// </summary>
        Address_Company,
        Address_FirstName,
        Address_Name1,
        Address_Name2,
        // -
        Address_Address1,
        Address_Address2,
        Address_PostCode,
        Address_Place,
        Address_PhoneOffice,
        Address_Fax,
        Address_Email,
        // -
        Address_Title,
        Address_Salutation,
        Address_WebAddress,
        Address_Country,
        Address_Abreviation,
        // -
        Address_Timestamp,
        Address_Logo,

        /// <summary>
        /// Template runs from 400 to 407 and Privilege from 500 to 506.
        /// </summary>
        Template_ID = 400,
        Template_Guid,
        Template_Name,
        Template_Desc,
        Template_Container,
        Template_SubCont_AllUser_Template,
        Template_SubCont_User_Template,
        Template_Timestamp,

        Privilege_ID = 500,
        Privilege_Guid,
        Privilege_Name,
        Privilege_Desc,
        Privilege_Container,
        Privilege_SubCont_Privilege,
        Privilege_Timestamp,
    }

    //-------------------------------------------------------------------

    /// <summary>
    /// Delete flags
    /// </summary>
    public enum DelFlag
    {
        /// <summary>
        /// Default behaviour
        /// </summary>
        None,
        /// <summary>
        /// Forced delete
        /// </summary>
        ForceDelete,
        /// <summary>
        /// Suppress event
        /// </summary>
        No_Event
    }
}
