using CommonClasses;
using CommonControls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using static KeyMagic.Sources.DataBase.MyDbMaster<KeyMagic.Sources.DataBase.TblID_Main, KeyMagic.Sources.DataBase.FldID_Main>;

namespace KeyMagic.Sources.DataBase {

	/// <summary>
	/// Record of the Address table, exposed to the rest of the program through IMyAddress.
	/// </summary>
	public class MyRecMain_Address : MyDbMaster<TblID_Main, FldID_Main>.MyRecB, IMyAddress {

		public override TblID_Main p_TblID => TblID_Main.Address;

		public MyRecMain_Address(MyDbB Db, object[] SqlValues) : base(Db, SqlValues) {
		}

		// wird ein column new hinzugefügt, muß diese Methode um ihn erweitert werden
		public override object Value_Init(MyFldB Fld) {
			// The container column starts as an empty MyCont_Addr instead of the base default.
			if (Fld.p_FldID == FldID_Main.Address_Container) {
				return new MyCont_Addr(null);
			}
			return base.Value_Init(Fld);
		}

		// wird ein column new hinzugefügt, muß diese Methode um ihn erweitert werden
		public override object Value_ConvertFromDb(MyFldB Fld, object Value) {
			// The container column is stored as a flat tree string and is rebuilt into a
			// MyCont_Addr when read.
			if (Fld.p_FldID == FldID_Main.Address_Container) {
				return new MyCont_Addr(Value);
			}
			return base.Value_ConvertFromDb(Fld, Value);
		}

		public static IComparer<MyRecMain_Address> NewComparer() {
			// Orders by display name, then by Guid. Two addresses with the same name then never
			// compare equal, and their order stays fixed.
			return new MyComparer_WithDelegate<MyRecMain_Address>(delegate (MyRecMain_Address A, MyRecMain_Address B) {
				int comp = A.AddrDesc.CompareTo(B.AddrDesc);
				if (comp == 0) {
					return A.p_Guid.CompareTo(B.p_Guid);
				} else {
					return comp;
				}
			});
		}

		/// <summary>
		/// id dieser Instanz der Datenbankzeile
		/// </summary>
		public Guid p_Guid {
			get { return GetValue<Guid>(FldID_Main.Address_GUID); }
			set { SetValue<Guid>(FldID_Main.Address_GUID, value); }
		}

		/// <summary>
		/// Zeitstempel wann diese Adresse erstellt bzw modifiziert wurde
		/// </summary>
		public long p_Timestamp {
			get { return GetValue<long>(FldID_Main.Address_Timestamp); }
			set { SetValue<long>(FldID_Main.Address_Timestamp, value); }
		}

		//====================================================================

		#region IMyAddress

		public Guid AddrGuid {
			get { return this.p_Guid; }
			set { this.p_Guid = value; }
		}

		public string AddrDesc {
			get {
				// Lookup order: the name MyRecAppData_Address gives for this Guid, then the stored
				// Address_Name, then the localized "unnamed" text. Blank values fall through to
				// the next step.
				string str = MyRecAppData_Address.GetName(this.p_Guid);
				if (string.IsNullOrWhiteSpace(str)) {
					str = GetValue<string>(FldID_Main.Address_Name);
					if (string.IsNullOrWhiteSpace(str)) {
						str = MyCult.GetStr(StrID.UnNamed);
					}
				}
				return str;
				
			}
			set {
				// Writes to a system address are silently dropped, so its name always comes from
				// MyRecAppData_Address.
				if (!MyRecAppData_Address.IsSystem(this.p_Guid)) {
					SetValue<string>(FldID_Main.Address_Name, value);
				}
			}
		}

		public Image AddrLogo {
			get {
				Image img;
				// The Renrara address always shows the built-in logo, whatever is stored. The
				// setter still writes the field for it.
				if (this.p_Guid == MyRecAppData_Address.Renrara) {
					img = Properties.Resources.Logo_DK_long;
				} else {
					img = GetValue<Image>(FldID_Main.Address_Logo);
				}
				// A missing logo falls back to the default address image.
				if (img == null) {
					img = MyImageResource.GetImage(ImgID.Virtual_AddressDefaultLogo);
				}
				return img;
			}
			set {
				SetValue<Image>(FldID_Main.Address_Logo, value);
			}
		}

		public string GetPlaceHolderText(PlaceHolder ph) {
			// A placeholder with no mapped field yields an empty string.
			if (MyPlaceHolderInfo.TryGetID<MyRecMain_Address, FldID_Main>(ph, out FldID_Main fld)) {
				return GetText_Disp(MyDbB.GetFld(fld));
			} else {
				return string.Empty;
			}
		}

		public void SetPlaceHolderText(PlaceHolder ph, string s) {
			if (MyPlaceHolderInfo.TryGetID<MyRecMain_Address, FldID_Main>(ph, out FldID_Main fld)) {
				MyDbMaster<TblID_Main, FldID_Main>.MyFldB myFld = MyDbB.GetFld(fld);
				// da die ADDRESS-Tabelle gleich LAYOUT-Tabelle ist, kommen nur string-Felder in Frage
				// da die ID-Felder vom Platzhalter nicht unterstützt werden
				if (myFld.p_Type == typeof(string)) {
					SetValue<string>(myFld, s);
				}
			}
		}

		/// <summary>
		/// Order matters. The Guid is copied before AddrDesc, so the system check in the AddrDesc
		/// setter tests the source's Guid, not the old one.
		/// </summary>
		public void CpyFrom(IMyAddress addrFrom) {
			// Sonderfall: VirtPlaceholder wird weder gestzt noch gelesen,
			// der wird replaced immer abhängig vom Kontext
			foreach (PlaceHolder ph in MyPlaceHolderInfo.GetPlaceHolder<MyRecMain_Address>()) {
				SetPlaceHolderText(ph, addrFrom.GetPlaceHolderText(ph));
			}
			AddrGuid = addrFrom.AddrGuid;
			AddrDesc = addrFrom.AddrDesc;
			AddrLogo = addrFrom.AddrLogo;
		}
		#endregion
	}

	/// <summary>
	/// incapsulates the container column of the ADDRESS table
	/// </summary>
	public class MyCont_Addr : MyDbMaster<TblID_Main, FldID_Main>.MyContB {
		public override MyDbMaster<TblID_Main, FldID_Main>.MyTblB p_Tbl => MyTblMain.p_Address;
		public MyCont_Addr(object FlatTree) {
			// Null gives an empty container. Any other value must be a string, or the cast throws.
			if (FlatTree != null) {
				FromFlatTree((string)FlatTree);
			}
		}
	}
}
