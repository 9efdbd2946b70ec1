/*
 * Classifies import/export jobs three ways: by class (keyword or Excel, import or export), by
 * concrete type, and by file version.
 */
namespace KeyMagic.Sources
{
    public enum ImpExpTypeClass
    {
        Unknown = 0,

        ImpKwd,
        ImpExcel,
        ExpKwd,
        ExpExcel,
    }

    /// <summary>
    /// Declared without explicit values, so each member's number is its position, with Unknown at 0
    /// and KWD_All at 1.
    /// </summary>
    public enum ImpExpType
    {
        Unknown = 0,

        KWD_All,        // Alle Datensätze legen drin und Ordert setzen

        KWD_Ord_Stu_New,
        KWD_Ord_Stu_Reorder,

        KWD_Ord_Con_New,
        KWD_Ord_Con_Reorder,
        KWD_Ord_Con_Reorder_K,
        KWD_Ord_Con_Reorder_D,
        KWD_Ord_Con_Reorder_KD,

        // export
        KWD_Ord_Total, 
        KWD_Ord_Total_Symelor,
        KWD_Lock_Total,
        KWD_Lock_Matrix, 
        KWD_Lock_Total_Exos, 
        KWD_Lock_Download,

        List_LockSys,
        List_Key,
        List_Cyl, 
        List_Suiting,
        List_Build, 

        List_Jour,
        List_JourKey,
        List_JourCyl,
        List_JourOrd,

        List_Pers,
        List_Order,
        Exos_Doc_V2,
        Exos_Doc_V3,
        Exos_SecondKey,
        Exos_SecondKey_CompLin,
    }

    /// <summary>
    /// The keyword versions carry their own numbers, 13 and 20, while Excel is 100, clear of both.
    /// </summary>
    public enum ImpExpVers
    {
        None = 0,
        Kwd_13 = 13,
        Kwd_20 = 20,
        Excel = 100,
    }
}
