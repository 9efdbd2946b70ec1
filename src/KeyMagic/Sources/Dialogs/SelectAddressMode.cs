/*
 * Chooses whether an address selection picks an address or a logo.
 */
namespace KeyMagic.Sources.Dialogs {

  public enum SelectAddressMode {
    Undefined,

    Address,

    Logo,

  }
}
