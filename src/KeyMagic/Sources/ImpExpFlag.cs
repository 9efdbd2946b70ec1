/*
 * A bit-flag set describing an import or export: format, direction, file version, list and
 * combination mode, matrix update and patch options.
 */
using System;
using System.Collections.Generic;

namespace KeyMagic.Sources
{
    [Flags]
    public enum ImpExpFlag
    {
        None        = 0, 

        Kwd         = 0x00000001,
        Excel       = 0x00000002,
        /// <summary>
        /// Composite masks such as Format (Kwd|Excel = 3), ImpExp (Imp|Exp = 12) and V_XX (0x60)
        /// match either member through a nonzero AND.
        /// </summary>
        Format      = Kwd | Excel,

        Imp         = 0x00000004, 
        Exp         = 0x00000008,
        ImpExp      = Imp | Exp,

        V_13        = 0x00000020,
        V_20        = 0x00000040,
        V_XX        = V_13 | V_20, 

        List        = 0x00000080, 

        Comb_All    = 0x00000100,
        Comb_Ord    = 0x00000200,
        Comb_Ord_Stu  = 0x00000400,
        Comb_Ord_Con = 0x00000800,
        Comb_Lock   = 0x00001000,

        /// <summary>
        /// Mode is the mask of List and the five Comb_ bits: 0x80+0x100+0x200+0x400+0x800+0x1000 =
        /// 0x1F80.
        /// </summary>
        Mode        = 0x00001F80,
        // | kopiert dann die alten Daten in die Jourtabellen
        X_UpdMx     = 0x00002000, 
        /// <summary>
        /// 0x6000 is X_UpdMx (0x2000) plus 0x4000, and the following 0xA000 is X_UpdMx plus 0x8000,
        /// so HasFlag(X_UpdMx) is true for all three members.
        /// </summary>
        X_UpdMxOnlyLockSysMaster = 0x00006000,
        // | In den Symelor-Mechelec(Jour)Key kann beim UpdMx: Mech falls Auto "Auto-UpdMx" erzeugt werden
        X_UpdMxKeyLinkPartial = 0x0000A000, 
        SetProtected = 0x00010000,

        // ------------------------------------

        ConnectOrderPatch = 0x00020000,     // = 131072
        GuidPatchSuiting = 0x00040000,
        GuidPatchEpos   = 0x00080000,

        // ------------------------------------

        GenerateZeroItems  = 0x00100000,
        SetZeroItemsNotProtected = 0x00200000,
        /// <summary>
        /// NoReadOnly and NoWaste reuse the values of Kwd and Imp, so a bit test cannot tell either
        /// pair apart.
        /// </summary>
        NoReadOnly = Kwd,
        NoWaste = Imp,
    }
}
