/*
 * Kinds of state change for keys, cylinders and orders.
 */
namespace KeyMagic.Sources.Journal {

	public enum ChgStateMode {

		Unknown,

		Key_Chg,

		Key_GiveOut,

		Key_GiveBack,

		Cyl_Chg,

		Ord_Chg
	}
}
