/*
 * Lists the states of an import/export run, from loading through options, analysis, the file name
 * query, export or import and the web page query to termination.
 */
namespace KeyMagic.Sources
{
    public enum ImpExpState
    {
        Unknown = 0,

        Load_ReadyToStart, 
        Load_Running,

        Options_ReadyToDisplay,
        Options_ReadyToRead, 

        Analyse_ReadyToStart, 
        Analyse_Running, 

        QueryFileName_ReadyToStart, 

        Export_ReadyToStart, 
        Export_Running, 

        Import_ReadyToStart, 
        Import_Running,

        QueryWebPage_ReadyToStart,  
        Terminate, 
        /// <summary>
        /// Because it is declared last, Analyse_Done has value 14, above Terminate (13), so numeric
        /// order does not follow the phases.
        /// </summary>
        Analyse_Done,
    }
}
