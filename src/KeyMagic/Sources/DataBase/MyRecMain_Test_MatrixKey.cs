/*
 * Acts as a key in the matrix interfaces, keeping its ID and suiting in memory rather than in
 * database fields. Both cylinder-side flags stay false, and their setters ignore values.
 */
using CommonClasses;
using CommonControls;

namespace KeyMagic.Sources.DataBase {
	public class MyRecMain_Test_MatrixKey : MyDbMaster<TblID_Main, FldID_Main>.MyRecB, IMyMatrixRec_KeyOrCyl, IMyMatrixRec {
		public override TblID_Main p_TblID => TblID_Main.Test_MatrixKey;

		public MxRecType p_MxRecType => MxRecType.Key;

		public bool IsMxCylSideA { get => false; set { } }
		public bool IsMxCylSideB { get => false; set { } }

		public int p_ID { get; set; }
		public IMyMatrixRec_Suiting m_Suiting;

		public MyRecMain_Test_MatrixKey(MyDbMaster<TblID_Main, FldID_Main>.MyDbB Db, object[] SqlValues) : base(Db, null) {
			p_ID = 0;
			m_Suiting = null;
		}

		public IMyMatrixRec_Suiting Matrix_GetForeignRec_Suiting() {
			return m_Suiting;
		}

		/// <summary>
		/// Every column shows the test label followed by the ID padded to two digits; ID 7 gives
		/// 07.
		/// </summary>
		public override MyCellInfo GetCellInfo(object o, params object[] p) {
			return new MyCellInfo(MyCult.GetStr_Format("{0} {1}", StrID.Test, p_ID.ToString("D2")));
		}
	}
}
