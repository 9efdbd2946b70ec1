/*
 * Represents one address row of the app-data table and handles the two built-in addresses, which
 * are identified by fixed Guids. IsSystem checks both dictionaries. Compare uses it to put
 * built-in addresses before custom ones, ordering built-ins by GetSortOrder and custom ones by
 * AddrDesc. The container column starts empty on init; when read from the database it is
 * decompressed from bytes into the string that MyContP_Address parses. Placeholders are mapped to
 * fields through MyPlaceHolderInfo, and CpyFrom relies on that mapping to copy every placeholder,
 * then copies the description and logo.
 */
using System;
using System.Drawing;
using CommonClasses;
using KeyMagic.Properties;

namespace KeyMagic.Sources.DataBase {
	public class MyRecAppData_Address : MyDbMaster<TblID_AppData, FldID_AppData>.MyRecB, IMyRecAppData, IMyAddress {
		#region const
		public static readonly Guid YourOrg = new Guid("DBE89F11-3406-46C5-AF0F-B904CBBFAAE6");// auto generated
		public static readonly Guid Renrara = new Guid("19699698-AA05-4318-9D9C-29F923F27724");// auto generated

		/// <summary>
		/// Built-in Guids listed here count as system, but they are not read-only, because
		/// IsReadOnly consults only the other dictionary.
		/// </summary>
		public static MyDictionary<Guid, AddressID> p_Dict_System_Cus_Guid = new MyDictionary<Guid, AddressID>() {
			{ YourOrg, AddressID.YourOrg },
		};
		/// <summary>
		/// Built-in Guids whose records IsReadOnly reports as read-only.
		/// </summary>
		public static MyDictionary<Guid, AddressID> p_Dict_System_Sys_Guid = new MyDictionary<Guid, AddressID>() {
			{ Renrara, AddressID.Renrara },
		};
		#endregion const
		#region MyDb
		public override TblID_AppData p_TblID {
			get {
				return TblID_AppData.Address;
			}
		}
		public MyRecAppData_Address (MyDbMaster<TblID_AppData, FldID_AppData>.MyDbB Db, object[] SqlValues)
			: base(Db, SqlValues) {
		}
		#endregion MyDb
		#region public static

		public static bool IsSystem (Guid g) {
			return p_Dict_System_Cus_Guid.ContainsKey(g) || p_Dict_System_Sys_Guid.ContainsKey(g);
		}

		/// <summary>
		/// Gives YourOrg 0 and Renrara 1, so YourOrg sorts first among the built-ins; any other
		/// Guid gets 2.
		/// </summary>
		public static int GetSortOrder (Guid g) {
			if (g == YourOrg) {
				return 0;
			}

			if (g == Renrara) {
				return 1;
			}

			// should never be reached, but who knows
			return 2;
		}

		/// <summary>
		/// Sort comparison in which a negative result puts a before b. For example, a = Renrara and
		/// b = a custom address gives -1. With a = Renrara and b = YourOrg, the result is
		/// 1.CompareTo(0) = 1, so YourOrg comes first.
		/// </summary>
		public static int Compare (IMyAddress a, IMyAddress b) {
			bool aSys = IsSystem(a.AddrGuid);
			bool bSys = IsSystem(b.AddrGuid);

			// remember smaller values go to the top
			if (aSys && !bSys) {
				return -1;
			}

			if (!aSys && bSys) {
				return 1;
			}

			// both system
			if (aSys) {
				return GetSortOrder(a.AddrGuid).CompareTo(GetSortOrder(b.AddrGuid));
			}

			// both custom -> sort by name
			return a.AddrDesc.CompareTo(b.AddrDesc);
		}

		/// <summary>
		/// YourOrg is always editable. Other Guids are read-only only when they appear in
		/// p_Dict_System_Sys_Guid, so custom addresses return false.
		/// </summary>
		public static bool IsReadOnly (Guid g) {
			if (g == YourOrg) {
				return false;
			}

			return p_Dict_System_Sys_Guid.ContainsKey(g);
		}

		/// <summary>
		/// Resets a built-in record: both built-ins get their logo cleared, and Renrara also gets
		/// fixed placeholder texts through SetPlaceHolderText, which writes only string-typed
		/// fields. Any other Guid just shows a debug message box and changes nothing.
		/// </summary>
		public static void FillSystemRec (IMyAddress rec) {
			if (rec.AddrGuid == YourOrg) {
				rec.AddrLogo = null;
				return;
			}
			if (rec.AddrGuid == Renrara) {
				rec.AddrLogo = null;

				rec.SetPlaceHolderText(PlaceHolder.A_Company, "renrara");
				rec.SetPlaceHolderText(PlaceHolder.A_Addr1, "Musterstrasse 1");
				rec.SetPlaceHolderText(PlaceHolder.A_ZIP, "1000");
				rec.SetPlaceHolderText(PlaceHolder.A_Place, "Musterstadt");
				rec.SetPlaceHolderText(PlaceHolder.A_Country, "Schweiz");
				rec.SetPlaceHolderText(PlaceHolder.A_Phone, "0000 000 000");
				rec.SetPlaceHolderText(PlaceHolder.A_Web, "www.renrara.example");
				return;
			}
			MyEnvironment.ShowDebugMsgBox("check this");
		}

		#endregion public static

		#region Columns custom

		/// <summary>
		/// A new record gets an empty container (null flat tree) instead of the base default value.
		/// </summary>
		public override object Value_Init (MyDbMaster<TblID_AppData, FldID_AppData>.MyFldB Fld) {

			if (Fld.p_FldID == FldID_AppData.Address_Container) {
				return new MyContP_Address(null);
			}

			return base.Value_Init(Fld);
		}

		/// <summary>
		/// The container column is stored as compressed bytes, which are decompressed to the
		/// flat-tree string that MyContP_Address parses.
		/// </summary>
		public override object Value_ConvertFromDb (MyDbMaster<TblID_AppData, FldID_AppData>.MyFldB Fld, object Value) {

			if (Fld.p_FldID == FldID_AppData.Address_Container) {
				return new MyContP_Address(MyTools.DeCompress_ToString((byte[])Value));
			}

			return base.Value_ConvertFromDb(Fld, Value);
		}
		#endregion Columns custom
		#region public properties

		/// <summary>
		/// Returns the localized name of a built-in address, or an empty string for custom Guids;
		/// AddrDesc treats the empty string as a cue to use the stored name.
		/// </summary>
		public static string GetName (Guid g) {
			if (IsSystem(g)) {
				if (g == YourOrg) {
					return MyCult.GetStr(StrID.YourOrg);
				}
				if (g == Renrara) {
					return MyCult.GetStr(StrID.Renrara);
				}
				MyEnvironment.ShowDebugMsgBox("add name");

			}
			return string.Empty;
		}

		public bool p_IsSystem {
			get {
				return IsSystem(p_Guid);
			}
		}
		public bool p_IsCustom {
			get {
				return !p_IsSystem;
			}
		}
		public long p_Timestamp {
			get {
				return GetValue<long>(FldID_AppData.Address_Timestamp);
			}
			set {
				SetValue(FldID_AppData.Address_Timestamp, value);
			}
		}

		public Guid p_Guid {
			get {
				return GetValue<Guid>(FldID_AppData.Address_Guid);
			}
			set {
				SetValue(FldID_AppData.Address_Guid, value);
			}
		}
		public Guid AddrGuid {
			get {
				return p_Guid;
			}
		}

		/// <summary>
		/// A built-in name takes precedence over the stored name, and a blank stored name falls
		/// back to the localized unnamed text. The setter ignores writes on system records.
		/// </summary>
		public string AddrDesc {
			get {
				string Temp = GetName(p_Guid);
				if (string.IsNullOrWhiteSpace(Temp)) {
					Temp = GetValue<string>(FldID_AppData.Address_Name);
					if (string.IsNullOrWhiteSpace(Temp)) {
						Temp = MyCult.GetStr(StrID.UnNamed);
					}
				}
				return Temp;
			}
			set {
				if (!p_IsSystem) {
					SetValue(FldID_AppData.Address_Name, value);
				}
			}
		}

		/// <summary>
		/// Renrara always shows a resource logo, whatever the stored field holds, and any record
		/// without a logo gets the default address image. The setter stores the value for every
		/// record, including Renrara, where the getter will not show it.
		/// </summary>
		public Image AddrLogo {
			get {
				Image Temp;
				if (p_Guid == Renrara) {
					Temp = Resources.Logo_DK_long;
				} else {
					Temp = GetValue<Image>(FldID_AppData.Address_Logo);
				}
				if (Temp == null) {
					Temp = MyImageResource.GetImage(ImgID.Virtual_AddressDefaultLogo);
				}
				return Temp;
			}
			set {
				SetValue(FldID_AppData.Address_Logo, value);
			}
		}

		/// <summary>
		/// A placeholder with no mapped field gives an empty string.
		/// </summary>
		public string GetPlaceHolderText (PlaceHolder ph) {
			FldID_AppData FldID;
			if (MyPlaceHolderInfo.TryGetID<MyRecAppData_Address, FldID_AppData>(ph, out FldID)) {
				return GetText_Disp(MyDbMaster<TblID_AppData, FldID_AppData>.MyDbB.GetFld(FldID));
			}
			return string.Empty;
		}

		public void SetPlaceHolderText (PlaceHolder ph, string s) {
			FldID_AppData FldID;
			if (MyPlaceHolderInfo.TryGetID<MyRecAppData_Address, FldID_AppData>(ph, out FldID)) {
				MyDbMaster<TblID_AppData, FldID_AppData>.MyFldB Fld = MyDbMaster<TblID_AppData, FldID_AppData>.MyDbB.GetFld(FldID);
				// Fields that are not strings are skipped, so text is never written into them.
				if (Fld.p_Type == typeof(string)) {
					SetValue(Fld, s);
				}
			}
		}

		/// <summary>
		/// Copies the text of every placeholder this record type knows, then the description and
		/// the logo. The description is dropped if this record is a system one. The logo read from
		/// the source may be a default image, and that image then gets stored here.
		/// </summary>
		public void CpyFrom (IMyAddress addrFrom) {
			foreach (PlaceHolder Ph in MyPlaceHolderInfo.GetPlaceHolder<MyRecAppData_Address>()) {
				SetPlaceHolderText(Ph, addrFrom.GetPlaceHolderText(Ph));
			}

			AddrDesc = addrFrom.AddrDesc;
			AddrLogo = addrFrom.AddrLogo;
		}

		public MyContP_Address p_Container {
			get {
				return GetValue<MyContP_Address>(FldID_AppData.Address_Container);
			}
		}

		#endregion public properties
	}
}
