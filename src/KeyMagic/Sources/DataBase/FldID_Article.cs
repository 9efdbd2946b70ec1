/*
 * Numbers the fields of the article store consecutively from Undefined at 0, so Sys_ID is 1,
 * Art_ID 7 and OldVarOpt_Values 16; inserting a member shifts every later value.
 */
namespace KeyMagic.Sources.DataBase
{
    // ------------------------------------------------------------------

    public enum FldID_Article
    {
        Undefined,

        Sys_ID,
        Sys_Stamp,
        Sys_Vers_Article,
        Sys_Date_Data,
        Sys_Date_Article,
        Sys_UserName,

        Art_ID,
        Art_Data,

        VarOpt_ID,
        VarOpt_Values,

        SpecFeat_ID,
        SpecFeat_Values,

        OldArt_ID,
        OldArt_Values,

        OldVarOpt_ID,
        OldVarOpt_Values,
    }

    // ------------------------------------------------------------------
}
