/*
 * Numbers the rows and columns of the import load, option and import grids. Each enum counts up
 * from 0 in declaration order, with Title or the first column at 0.
 */
namespace KeyMagic.Sources
{
    // Grid: Load
    public enum GridRowID_ImpLoad
    {
        // Titleline
        Title = 0,

        // Detaillines
        File,
        FileNumber,
        FileCnt,

        ArticleData,
        Vers,
        Creator,
        Content,
        Date,
        ImpType,
        Delimiter,
        CharSet,

        Gap,
        IdFld_Title,
        IdFld_Module,
    }

    /// <summary>
    /// Three columns: Desc is 0, Value is 1 and Comment is 2.
    /// </summary>
    public enum GridColID_ImpLoad
    {
        Desc = 0,
        Value,
        Comment,
    }

    public enum GridRowID_ImpOpt
    {
        Title = 0,
        Module,
        Module_Foreign,
        Con,
    }
    public enum GridColID_ImpOpt
    {
        Module = 0,
        Import,
        Fld,
        Module_Con,
        Con,
    }

    // Grid: Import
    public enum GridRowID_Imp
    {
        // Titleline
        Title = 0,

        // Datalines
        Module,
        Gap,
        Info,
    }
    /// <summary>
    /// Columns 0 to 7, ending with the three count columns Cnt_New, Cnt_Upd and Cnt_Ignored at 5 to
    /// 7.
    /// </summary>
    public enum GridColID_Imp
    {
        Status = 0,
        Module,
        Fld,
        Analyse,
        Import,
        Cnt_New,
        Cnt_Upd,
        Cnt_Ignored,
    }
}
