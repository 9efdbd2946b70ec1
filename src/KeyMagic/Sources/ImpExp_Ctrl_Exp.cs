/*
 * Numbers the column types and the rows of the export error, option and selection grids; each enum
 * counts up from 0 in declaration order.
 */
namespace KeyMagic.Sources
{
    public enum GridColImpExpType
    {
        Unknown = 0,

        Error,
        Hint,
        Other,
    }

    public enum GridRowID_ExpErr_KWD
    {
        None = 0,

        Title,
        Rec,
    }

    // Grid: Export options
    public enum GridRowID_ExpOpt
    {
        Title = 0,
        Module,
        Gap,
        Delimiter,
        Export_Affected_KeyCyl,
    }

    // Grid: Export selection
    public enum GridRowID_ExpSel
    {
        Title = 0,
        Selection,
        ExportType,
        FileFormat_Version,
        CharSet,
    }
}
