/*
 * Tags that tell the first grid from the second.
 */
namespace KeyMagic.UserControls.MyProjSettList {

  #region Tools

  internal enum ItemTag { Grid1, Grid2 }

  #endregion
}
