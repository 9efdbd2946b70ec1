/*
 * IDs for latest-info items, sort list columns, and article grid rows and columns, plus a
 * selection callback that receives a print object.
 */
namespace KeyMagic.UserControls {

  public enum LatestInfoItemID : int {
    Unknown = 0,

    License = 1,
    Limit = 2,
    Update = 3,

    Reminder = 4
  }

  #region MatrixCtrl Helpers

  public delegate void OnSelectionChanged(KeyMagic.Print.MyPrintObj Item);
  #endregion

  #region List Helpers

  /// <summary>
  /// Column IDs of the sort list, with explicit values from 0 to 4.
  /// </summary>
  public enum SortColID {

    Unknown = 0,

    NotUsed = 1,
    Used = 2,

    SortFunction = 3,

    SortDirection = 4

  }
  #endregion

  #region Dialog_ProgSett_General : Tools

  public enum GridRowID_Art {

    Title,

    Selection,
    System,
    Article,

    DispMode,

    Gap,

    VarOpt_Title,

    VarOpt,

    VarOptFreeText_Article,
    VarOptFreeText_Title,
    VarOptFreeText
  }

  public enum GridColID_Art {
    Var,
    Opt,

    Hint
  }

  #endregion
}
