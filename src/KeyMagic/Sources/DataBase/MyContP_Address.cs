/*
 * Wraps an address container and gives it the address table from MyTblProgSett; it loads a
 * flat-tree string only when a non-null one is passed.
 */
namespace KeyMagic.Sources.DataBase {
	public class MyContP_Address : MyDbMaster<TblID_AppData, FldID_AppData>.MyContB {
		public override MyDbMaster<TblID_AppData, FldID_AppData>.MyTblB p_Tbl {
			get {
				return MyTblProgSett.p_Address;
			}
		}

		public MyContP_Address (object FlatTree) {
			if (FlatTree != null) {
				FromFlatTree((string)FlatTree);
			}
		}
	}
}
