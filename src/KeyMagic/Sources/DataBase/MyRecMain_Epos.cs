/*
 * Maps one row of the Epos table to a record and supplies its display rules. The static
 * constructor caches field descriptors, fills a table of fixed descriptions per media type, and
 * builds two unsaved helper records: one for uncoded media and one for a please-select entry. It
 * calls DbM_Cluster.M, so that database must exist before the class is first used. Records with a
 * fixed description show it in bold and sort ahead of all others, and IsReservedDesc keeps users
 * from reusing those texts.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using static KeyMagic.Sources.DataBase.MyDbMaster<KeyMagic.Sources.DataBase.TblID_Main, KeyMagic.Sources.DataBase.FldID_Main>;

namespace KeyMagic.Sources.DataBase {

	public class MyRecMain_Epos : MyDbMaster<TblID_Main, FldID_Main>.MyRecB {
		public override TblID_Main p_TblID => TblID_Main.Epos;

		public static MyFldMain Fld_LockSys_ID;
		public static MyFldMain Fld_Status;
		public static MyFldMain Fld_MediaType;
		public static MyFldMain Fld_Desc;
		public static MyFldMain Fld_Note;

		public static MyDictionary<EposMediaType, string> m_dictFixDesc;
		static MyRecMain_Epos() {
			Fld_LockSys_ID = MyFldMain.Get(FldID_Main.Epos_FK_LockSys_ID);
			Fld_Status = MyFldMain.Get(FldID_Main.Epos_Status);
			Fld_MediaType= MyFldMain.Get(FldID_Main.Epos_MediaType);
			Fld_Note = MyFldMain.Get(FldID_Main.Epos_Note);
			Fld_Desc = MyFldMain.Get(FldID_Main.Epos_Desc);
			m_dictFixDesc = new MyDictionary<EposMediaType, string>() {
				{EposMediaType.MasterA_LegicAdvant, "MASTER-A (Legic Advant)" },
				{EposMediaType.MasterA_LegicPrime, "MASTER-A (Legic Prime)" },
				{EposMediaType.MasterB_LegicAdvant, "MASTER-B (Legic Advant)" },
				{EposMediaType.MasterB_LegicPrime, "MASTER-B (Legic Prime)" },
				{EposMediaType.MasterT_LegicAdvant, "MASTER-T (Legic Advant)" },
				{EposMediaType.MasterA_MifareDesfire, "MASTER-A (Mifare)" },
				{EposMediaType.MasterB_MifareDesfire, "MASTER-B (Mifare)" },
				{EposMediaType.MasterT_MifareDesfire, "MASTER-T (Mifare)" },
				{EposMediaType.SCC1_LegicAdvant, "SC-C1 (Legic Advant)" },
				{EposMediaType.SCC2_LegicAdvant, "SC-C2 (Legic Advant)" },
				{EposMediaType.SCC1_LegicPrime, "IAM (Legic Prime)" },
				{EposMediaType.SCC2_LegicPrime, "SAM63 (Legic Prime)" },
				{EposMediaType.SCC_MifareDesfire, "SC-C (Mifare)" },
				{EposMediaType.SAM54_LegicPrime, "SAM54 (Legic Prime)" },
				{EposMediaType.SAM59_LegicPrime, "SAM59 (Legic Prime)" },
				{EposMediaType.SAM64_LegicPrime, "SAM64 (Legic Prime)" },
			};

			// Both helper records have ID 0. They are recognised by reference, because p_Uncoded
			// and p_HasFixDesc compare against these instances and not against field values.
			m_recUncoded = DbM_Cluster.M.NewRec_Epos(0, EposMediaType.User_AllTechnologies);
			m_recPleaseSelect = DbM_Cluster.M.NewRec_Epos(0, EposMediaType.Undefined);
		}
		public static bool HasMediaTypeFixDesc(EposMediaType type) {
			return m_dictFixDesc.ContainsKey(type);
		}

		public MyRecMain_Epos(MyDbB Db, object[] SqlValues) : base(Db, SqlValues) {
		}

		public static IComparer<MyGridRowBase> GetComparer(MyFldMain fld, bool ascending) {
			return new MyComparer_WithDelegate<MyGridRowBase>(delegate (MyGridRowBase A, MyGridRowBase B) {
				MyRecMain_Epos recA = (MyRecMain_Epos)A;
				MyRecMain_Epos recB = (MyRecMain_Epos)B;
				// Fixed-description rows come first in both directions. Only the text comparison
				// below is negated, so in descending order a fixed row still returns -1 against a
				// free row.
				if (recA.p_HasFixDesc && !recB.p_HasFixDesc) {
					return -1;
				} else if (!recA.p_HasFixDesc && recB.p_HasFixDesc) {
					return 1;
				} else {
					int test = recA.GetText_Disp(fld).CompareTo(recB.GetText_Disp(fld));
					if (!ascending) {
						return -test;
					} else {
						return test;
					}
				}
			});
		}

		/// <summary>
		/// The container column starts as an empty MyCont_Epos, while Value_ConvertFromDb builds it
		/// from the stored value instead.
		/// </summary>
		public override object Value_Init(MyFldB Fld) {
			if (Fld.p_FldID == FldID_Main.Epos_Container) {
				return new MyCont_Epos(null) as object;
					}
			return base.Value_Init(Fld);
		}
		public MyComboBoxItem NewComboBoxItem() {
			return new MyComboBoxItem(
				Value: this,
				Text: GetText_Disp(Fld_Desc),
				Img: p_Image_ForComboBox
				);
		}

		public override object Value_ConvertFromDb(MyFldB Fld, object Value) {
			if (Fld.p_FldID == FldID_Main.Epos_Container) {
				return new MyCont_Epos(Value) as object;
					}
			return base.Value_ConvertFromDb(Fld, Value);
		}

		public override MyCellInfo GetCellInfo(object o, params object[] p) {
			MyFldMain fld = MyCellInfo.Extract<MyFldMain>(o);
			if (fld != null) {
				switch (fld.p_FldID) {
					case FldID_Main.Epos_Desc:
						// The uncoded helper's media type has no dictionary entry, so it shows the
						// localized uncoded text, and other fixed rows show their dictionary text.
						// Rows without a fixed text fall through to the base cell.
						if (p_HasFixDesc) {
							return new MyCellInfo(
								p_Uncoded ? MyCult.GetStr(StrID.EposMediaUncoded) : GetFixDesc(p_MediaType),
								CellInfoFlag.Bold
								);
						}
						break;
					case FldID_Main.Epos_Status:
						return new MyCellInfo(MyFldValues.GetDispText(p_Status), p_Image_ForGridRow);
					case FldID_Main.Epos_Sum1:
						return new MyCellInfo(MyCalcFld.GetDispText(fld, this));
				}
			}
			return base.GetCellInfo(o, p);
		}

		/// <summary>
		/// True for the uncoded helper by identity, or for any record whose media type has a
		/// dictionary entry.
		/// </summary>
		public bool p_HasFixDesc => this == m_recUncoded || m_dictFixDesc.ContainsKey(p_MediaType);

		/// <summary>
		/// Gibt die nicht modifizierbare Bezeichnung des Transponder-Typs  zurück
		/// </summary>
		public static string GetFixDesc(EposMediaType mt) {
			// Returns null for media types without an entry, such as Undefined or
			// User_AllTechnologies.
			if (m_dictFixDesc.TryGetValue(mt, out string desc)) {
				return desc;
			}
			return null;
		}

		/// <summary>
		/// Prüft den String sample auf Gleichheit mit den nicht modifizierbaren Texten.
		/// Wird benutzt von Unique EposAssign damit der Benutzer nicht einen 
		/// reservierten Namen benutzt.
		/// </summary>
		public static bool IsReservedDesc(string sample) {
			// A null sample throws here. The sample is trimmed and upper-cased, so " master-a
			// (mifare) " matches "MASTER-A (Mifare)". The uncoded text is compared first, then the
			// fixed description of each enum value.
			string sampleUC = sample.Trim().ToUpper();
			string sampleUncodedUC = m_recUncoded.GetText_Disp(Fld_Desc).ToUpper();
			if (sampleUC == sampleUncodedUC) {
				return true;
			}
			EposMediaType[] mediaTypes = MyTools.GetEnumValues<EposMediaType>(EposMediaType.Undefined);
			foreach (EposMediaType mt in mediaTypes) {
				string fixDesc = GetFixDesc(mt);
				if (fixDesc != null) {
					string fixDescUC = fixDesc.ToUpper();
					if (fixDescUC == sampleUC) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Set once by the static constructor. The p_Uncoded and p_HasFixDesc checks depend on
		/// these exact instances.
		/// </summary>
		public static MyRecMain_Epos m_recUncoded;
		public static MyRecMain_Epos m_recPleaseSelect;

		public bool p_Uncoded => this == m_recUncoded;

		public int p_LockSysID {
			get { return GetValue<int>(Fld_LockSys_ID); }
			set { SetValue<int>(Fld_LockSys_ID, value); }
		}
		public Guid p_Guid {
			get { return GetValue<Guid>(FldID_Main.Epos_GUID); }
			set { SetValue<Guid>(FldID_Main.Epos_GUID, value); }
		}
		public string p_Desc {
			get { return GetValue<string>(Fld_Desc); }
			set { SetValue<string>(Fld_Desc, value); }
		}
		public string p_Note {
			get { return GetValue<string>(Fld_Note); }
			set { SetValue<string>(Fld_Note, value); }
		}
		public EposStatus p_Status {
			get { return GetValue<EposStatus>(Fld_Status); }
			set { SetValue<EposStatus>(Fld_Status, value); }
		}
		public System.Drawing.Image p_Image_ForGridRow {
			get {
				// Statuses other than Active, NotActive and Deleted have no image and yield null.
				switch (this.p_Status) {
					case EposStatus.Active:
						return Resources.EposActive_16x16;
					case EposStatus.NotActive:
						return Resources.EposNotActive_16x16;
					case EposStatus.Deleted:
						return Resources.EposDeleted_16x16;
					default:
						return null;
				}
			}
		}
		public System.Drawing.Image p_Image_ForComboBox {
			get {
				// The uncoded helper shows the New icon in combo boxes instead of a status icon.
				if (this.p_Uncoded) {
					return Resources.New_16x16;
				} else {
					return p_Image_ForGridRow;
				}
			}
		}
		public EposMediaType p_MediaType {
			get { return GetValue<EposMediaType>(Fld_MediaType); }
			set { SetValue<EposMediaType>(Fld_MediaType, value); }
		}
	}

	/// <summary>
	/// incapsulates the container column of the EPOS table
	/// </summary>
	public class MyCont_Epos : MyDbMaster<TblID_Main, FldID_Main>.MyContB {

		public override MyDbMaster<TblID_Main, FldID_Main>.MyTblB p_Tbl => MyTblMain.p_Epos;

		public MyCont_Epos(object FlatTree) : base(FlatTree) {
		}
	}
}
