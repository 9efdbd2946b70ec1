/*
 * How a user control handles its data, plus the grid tags of the two-grid control.
 */
namespace KeyMagic.UserControls {

  public enum DataHandlingType {

    Unknown,

    No,

    KeepData,

    Data,

    ReadWrite

  }
}

namespace KeyMagic.UserControls.MyTwoGridCtrl {

  internal enum ItemTag { Grid1, Grid2 }
}
