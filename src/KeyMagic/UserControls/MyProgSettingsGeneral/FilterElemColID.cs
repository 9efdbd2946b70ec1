/*
 * Column IDs of the filter element grid: Desc is 0 and Pattern is 1.
 */
namespace KeyMagic.UserControls.MyProgSettingsGeneral {

  public enum FilterElemColID { Desc, Pattern }
}
