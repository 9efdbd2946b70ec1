/*
 * Column and row IDs of the save-location grid.
 */
namespace KeyMagic.Sources.Dialogs {
  public enum SaveLoc_ColID {
    Unknown,

    Desc,
    File,
    Path
  }

  public enum SaveLoc_RowID {

    Unknown,

    ProgSett_Custom,

    Backup
  }
}
