/*
 * Column and row IDs of the dimension grid, whose last row is a total.
 */
namespace KeyMagic.UserControls {

  public enum GridColID_Dimension {
    Elem,

    Under_GHS,
    Under_HG,
    Under_G,

    Pattern,
    Lenght,
    Criteria
  }

  public enum GridRowID_Dimension {
    None,

    HG,
    G,
    YNC,
    YNK,
    ES,

    Total
  }


}
