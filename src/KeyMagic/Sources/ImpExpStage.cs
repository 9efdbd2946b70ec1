/*
 * Records the last finished phase: nothing yet (0), load, analyse, then import or export.
 */
namespace KeyMagic.Sources
{
    public enum ImpExpStage
    {
        Unknown = 0,

        Load_Done,
        Analyse_Done,
        ImpExp_Done, 
    }
}
