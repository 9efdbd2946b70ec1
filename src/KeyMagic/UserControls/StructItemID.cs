/*
 * IDs of structure items numbered one after another: the mixed overview is 1, key items run from 2
 * to 12 and cylinder items from 13 to 22.
 */
using System;

namespace KeyMagic.UserControls {

  [Flags]
  public enum StructItemID : int {

    Unknown = 0,

    Mixed_Overview = 1,

    Key = 2,
    Key_Error = 3,
    Key_Elec = 4,
    Key_GHS = 5,
    Key_YN = 6,
    Key_YN_HG = 7,
    Key_Overview = 8,
    Key_HG = 9,
    Key_Free_GHS = 10,
    Key_Free_HG = 11,
    Key_Free_G = 12,

    Cyl = 13,
    Cyl_Error = 14,
    Cyl_Elec = 15,
    Cyl_YN = 16,
    Cyl_YN_HG = 17,
    Cyl_Overview = 18,
    Cyl_HG = 19,

    Cyl_ES_GHS = 20,
    Cyl_ES_HG = 21,
    Cyl_ES_G = 22
  }
}
