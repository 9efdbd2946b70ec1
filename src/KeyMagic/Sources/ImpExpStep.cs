/*
 * Names the enter, running and leave points of the load, analyse, import and export phases,
 * numbered 1 to 12 in that order, for passing to handlers such as IMyImpExp_StepCtrl.OnStep.
 */
namespace KeyMagic.Sources
{
    public enum ImpExpStep
    {
        Unknown = 0,

        Load_Enter,
        Load_Running,
        Load_Leave,

        Analyse_Enter, 
        Analyse_Running, 
        Analyse_Leave, 

        Import_Enter, 
        Import_Running, 
        Import_Leave, 

        Export_Enter,
        Export_Running,
        Export_Leave, 
    }
}
