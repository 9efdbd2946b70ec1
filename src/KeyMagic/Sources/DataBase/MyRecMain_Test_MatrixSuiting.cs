/*
 * Test record for suiting matrices that reads nothing from the database. Its constructor passes
 * null values to the base and starts with ID 0 and an undefined suiting type. The cylinder-side
 * flags always read false, and their setters ignore the value.
 */
using CommonClasses;
using CommonControls;

namespace KeyMagic.Sources.DataBase {
	public class MyRecMain_Test_MatrixSuiting : MyDbMaster<TblID_Main, FldID_Main>.MyRecB, IMyMatrixRec_Suiting, IMyMatrixRec {
		public override TblID_Main p_TblID => TblID_Main.Test_MatrixSuiting;

		public MxRecType p_MxRecType => MxRecType.Suiting;

		public bool IsMxCylSideA { get => false; set { } }
		public bool IsMxCylSideB { get => false; set { } }


		public int p_ID { get; set; }
		public SuitingType p_SuitingType { get; set; }

		public MyRecMain_Test_MatrixSuiting(MyDbMaster<TblID_Main, FldID_Main>.MyDbB Db, object[] SqlValues) : base(Db, null) {
			p_ID = 0;
			p_SuitingType = SuitingType.Undefined;
		}

		public bool p_IsKeySuiting => MyFldValues.IsKeySuitingType(p_SuitingType);
		public bool p_IsCylSuiting => MyFldValues.IsCylSuitingType(p_SuitingType);
		public bool p_IsE => MyFldValues.IsSuitingTypeE(p_SuitingType);
		/// <summary>
		/// Rotating only if it is a cylinder suiting that has at least one of the RotA or RotB bits
		/// set.
		/// </summary>
		public bool p_IsCylSuiting_Rot => p_IsCylSuiting && (p_SuitingType & (SuitingType.RotA | SuitingType.RotB)) != 0;

		public override MyCellInfo GetCellInfo(object o, params object[] p) {
			MyFldMain fld = MyCellInfo.Extract<MyFldMain>(o);
			object PartnerTblNameID = StrID.Test;
			if (fld != null) {
				// For the unique display field, the cell reads the Test text plus the ID padded to
				// two digits, so ID 7 gives 07. Every other field shows the Test text alone.
				if (fld.p_QryFld.p_FldID == FldID_Main.Suiting_Unique_VirtDisp) {
					PartnerTblNameID = MyCult.GetStr_Format("{0} {1}", StrID.Test, p_ID.ToString("D2"));
				}
			}
			return new MyCellInfo(MyCult.GetStr_Obj(PartnerTblNameID));
		}
	}
}
