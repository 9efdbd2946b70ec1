/*
 * Lists key types: Undefined is 0, Mech through MechElec_Suiting_No are 1 to 4, Nonspecific is set
 * to 5 and PleaseSelect to 100.
 */
namespace KeyMagic.Sources
{
    public enum KeyType
    {
        Undefined = 0,

        Mech,
        Elec,
        MechElec_Suiting_Yes,
        MechElec_Suiting_No,

        PleaseSelect = 100,
        Nonspecific = 5,
    }
}
