/*
 * Parts of a record that a copy can include.
 */
namespace KeyMagic.Sources.Dialogs {

  public enum CopyOpt {
    Undefined,
    Picture,
    Note,
    Article,
    Order,
    Suiting,
    Crosses,
    Build,
  }
}
