/*
 * Mask features as bits from 1 to 8, combined with |.
 */
namespace KeyMagic.UserControls {

  public enum MaskStateFlag { None = 0, HasMech = 1, HasElec = 2, HasSideB = 4, HasFixElecDesc = 8 }
}
