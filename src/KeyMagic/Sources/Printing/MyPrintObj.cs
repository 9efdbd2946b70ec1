/*
 * A parameterless change notification and the data modes of a print.
 */
namespace KeyMagic.Sources.Printing {

  public delegate void OnChanged();

  public enum PrintDataMode {

    Unknown,

    Standard,

    Consolidate,

    KeyStateChg

  }
}
