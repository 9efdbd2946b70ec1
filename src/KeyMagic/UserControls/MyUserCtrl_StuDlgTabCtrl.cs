/*
 * Delegate that takes structure data, a table ID and record items, and returns a RecFlag.
 */
namespace KeyMagic.UserControls {

  public delegate KeyMagic.Sources.DataBase.RecFlag MyFunc(KeyMagic.Sources.MyCtrlData_Struct data, KeyMagic.Sources.DataBase.TblID_Main tbl_id, KeyMagic.Sources.DataBase.MyRecItem[] items);
}
