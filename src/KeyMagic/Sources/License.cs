/*
 * Reads, writes and selects license data stored as encrypted text files. Each record (header,
 * customer, online-test state, license) is one line of ';'-separated fields. Populate parses a
 * record and needs only a minimum field count, so longer lines still load. ToString(cnt) writes
 * exactly cnt fields, padding with empty ones. MyLicFileAuto keeps a fixed five-line file with one
 * license per product and serves the one matching the running program variant. MyLicFileManual
 * keeps any number of license lines, and Find picks the best one using LicComparer.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;

using CommonClasses;

namespace KeyMagic.Sources
	{
	public class MyLicTypeBaseInfo
		{
		/// <summary>
		/// Each type maps to (has key link, record limit, products offering it). int.MaxValue means
		/// no limit, so New_Free gives Limit 300 and HasRecLimit true, while New_Standard gives
		/// HasRecLimit false.
		/// </summary>
		static MyDictionary<LicType, Tuple<bool, int, MyHashSet<LicProduct>>> dict = new MyDictionary<LicType, Tuple<bool, int, MyHashSet<LicProduct>>> {
			{ LicType.Unknown           , Tuple.Create(false, 0                , new MyHashSet<LicProduct> { LicProduct.New_KeyNav, LicProduct.New_KeyMag }) },
			{ LicType.New_Free          , Tuple.Create(false, 300              , new MyHashSet<LicProduct> { LicProduct.New_KeyMag }) },
			{ LicType.New_Medium        , Tuple.Create(false, 1500             , new MyHashSet<LicProduct> { LicProduct.New_KeyMag }) },
			{ LicType.New_Standard      , Tuple.Create(false, int.MaxValue     , new MyHashSet<LicProduct> { LicProduct.New_KeyNav, LicProduct.New_KeyMag }) },
			{ LicType.New_Professional  , Tuple.Create(true , int.MaxValue     , new MyHashSet<LicProduct> { LicProduct.New_KeyNav, }) },
			};

		public LicType Type;


		public MyLicTypeBaseInfo(LicType type) { Type = type; }
		public bool HasKeyLink { get { return dict[Type].Item1; } }			// Link2Favs

		public bool HasRecLimit { get { return dict[Type].Item2 <  int.MaxValue; } }
		public int Limit        { get { return dict[Type].Item2; } }
		/// <summary>
		/// Ignores this instance's Type and asks whether any real type sold for the product is
		/// limited. For New_KeyMag this is true through New_Free (300). For New_KeyNav it is false,
		/// since Standard and Professional are both int.MaxValue.
		/// </summary>
		public bool HasAnyRecLimit(LicProduct licProduct)
			{
			return dict.Any(x => x.Key != LicType.Unknown && x.Value.Item3.Contains(licProduct) && x.Value.Item2 < int.MaxValue);
			}

		/// <summary>
		/// Unknown is listed for both products, so callers get it in the result too.
		/// </summary>
		public static MyList<LicType> GetList_Type(LicProduct licProduct)
			{
			return new MyList<LicType>(dict.Where(x => x.Value.Item3.Contains(licProduct)).Select(x => x.Key));
			}


		public virtual bool HasRight_Order { get { return false; } }

		public virtual string DispStr { get { return Type.ToString(); } }
		}


	public class MyCust
		{
		public const int MinFldCntCust = 2;						// number of fields in license file

		public string CustNumber;
		public string CustName;


		public MyCust() { Init(); }


		private void Init()
			{
			CustNumber = String.Empty;
			CustName = String.Empty;
			}


		/// <summary>
		/// Fields past the first two are ignored, so a customer line written with a larger header
		/// count still loads.
		/// </summary>
		public void Populate(string[] sa)
			{
			Init();

			// we do check for the lowest count, not for equal. Avoid problems with newer license files
			if (sa.Length < MinFldCntCust) throw new Exception("cnt wrong");

			if (sa.Length >= 1) CustNumber = sa[0];
			if (sa.Length >= 2) CustName = sa[1];
			}


		public void Populate(string s) { Populate(s.Split(MyLic.cDel)); }


		/// <summary>
		/// Writes exactly cnt fields. With cnt 4 the result is number, name and two empty fields,
		/// joined as three separators after the number.
		/// </summary>
		public string ToString(int cnt)
			{
			if (cnt < 2) throw new Exception("cnt wrong");

			string[] sa = new string[cnt];
			for (int i = 0; i < sa.Length; ++i) sa[i] = string.Empty;

			if (cnt >= 1) sa[0] = CustNumber;
			if (cnt >= 2) sa[1] = CustName;

			return string.Join(MyLic.strDel, sa);
			}
		}


	public class MyLic
		{
		public const int DaysExpireMsg = 14;						// show expiration message n days before expiration

		public const string strNewline = "\n";
		public const string strDel = ";";
		public const char   cDel = ';';
		public const char cNewline = '\n';
		public const string datetimeFormat = "yyyy-MM-dd HH-mm";
		public const string dateFormat     = "yyyy-MM-dd";
		public const int MinFldCntLic = 11;						// number of fields in license file

		/// <summary>
		/// Sorts the best license first. A license of the running program's product comes before
		/// one of another product. Otherwise the higher record limit wins, then KeyLink true before
		/// false. Example: Standard (int.MaxValue) against Free (300) gives CompareTo 1, negated to
		/// -1, so Standard sorts first. An unknown product that differs only raises a debug message
		/// and falls through to the limit comparison.
		/// </summary>
		public static MyComparer_WithDelegate<MyLic> LicComparer = new MyComparer_WithDelegate<MyLic>((A, B) =>
			{
			if (A.Product != B.Product)
				{
				switch (A.Product)
					{
					case LicProduct.New_KeyNav:
						if (MyDefines.m_ProgVariant == ProgVariant.KeyNav) return -1;
						else return 1;
					case LicProduct.New_KeyMag:
						if (MyDefines.m_ProgVariant == ProgVariant.KeyMag) return -1;
						else return 1;
					}
				MyEnvironment.ShowDebugMsgBox("unknown " + A.Product.ToString());
				}

			var baseA = new MyLicTypeBaseInfo(A.LicType);
			var baseB = new MyLicTypeBaseInfo(B.LicType);

			int cmp = baseA.Limit.CompareTo(baseB.Limit);
			if (cmp != 0) return -cmp;

			return -A.KeyLink.CompareTo(B.KeyLink);
			});

		public string SerialNumber;				// without "-"
		public MyLicCode Code;
		public LicProduct Product;
		public LicType LicType;
		public LicContractStatus ContractStatus;
		public bool KeyLink;					// formerly Link2Favs
		public DateTime DateCreation;			// private property, may not be 100% correct. It defines the start of limitation.	
		public DateTime DateExpire;				// also defines the end of limitation. DateTime.MaxValue means unlimited.

		public string UserFamilyName;			// backward compatiblity - may be empty
		public string UserFirstName;			// backward compatiblity - may be empty
		public string RetailerNumber;


		public MyLic() { Init(); }
		public MyLic(MyLicCode code, LicProduct product) { Init(code, product); }


		/// <summary>
		/// KeyNav defaults to New_Professional, which has the key link. Any other product,
		/// including Unknown from the parameterless constructor, gets New_Standard without it.
		/// DateExpire MaxValue marks an unlimited license.
		/// </summary>
		private void Init(MyLicCode code, LicProduct product)
			{
			SerialNumber = UserFirstName = UserFamilyName = RetailerNumber = String.Empty;
			Code = code;
			Product = product;
			if (product == LicProduct.New_KeyNav)
				LicType = LicType.New_Professional;
			else
				LicType = LicType.New_Standard;
			KeyLink = new MyLicTypeBaseInfo(LicType).HasKeyLink;
			ContractStatus = LicContractStatus.Unknown;
			DateCreation = DateTime.MinValue;
			DateExpire = DateTime.MaxValue;
			}


		private void Init()
			{
			Init(MyLicCode.New_Standard(), LicProduct.Unknown);
			}


		/// <summary>
		/// Parses fields by position and throws LicResult.Format on the first bad one, so a failed
		/// call can leave earlier fields already set. Enum fields are stored as integers and must
		/// name a defined member. Only "1" turns KeyLink on.
		/// </summary>
		public void Populate(string[] sa)
			{
			Init();

			// we do check for the lowest count, not for equal. Avoid problems with newer license files
			if (sa.Length < MinFldCntLic) throw new MyLicException(LicResult.Format);

			if (sa.Length >= 1) SerialNumber = sa[0];
			if (sa.Length >= 2) Code = MyLicCode.New_FromStr(sa[1]);
			if (sa.Length >= 3)
				{
				int val;
				if (!int.TryParse(sa[2], out val) || !MyTools.TryConvert2Enum(val, out Product)) throw new MyLicException(LicResult.Format);
				}
			if (sa.Length >= 4) { int val; if (!int.TryParse(sa[3], out val) || !MyTools.TryConvert2Enum(val, out LicType)) throw new MyLicException(LicResult.Format); }
			if (sa.Length >= 5) { int val; if (!int.TryParse(sa[4], out val) || !MyTools.TryConvert2Enum(val, out ContractStatus)) throw new MyLicException(LicResult.Format); }
			if (sa.Length >= 6) KeyLink = (sa[5] == "1");
			if (sa.Length >= 7)
				{
				DateTime date;
				// An empty creation date is rejected, so ToString always writes one.
				// DateTime.MinValue is written as "0001-01-01 00-00" and parses back.
				if (sa[6] == String.Empty || !DateTime.TryParseExact(sa[6], datetimeFormat, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out date))
					throw new MyLicException(LicResult.Format);
				DateCreation = date;
				}
			if (sa.Length >= 8)
				{
				DateTime date;
				// Only the date part is stored here, so any time of day on DateExpire is lost on
				// save and load.
				if (sa[7] == String.Empty || !DateTime.TryParseExact(sa[7], dateFormat, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out date))
					throw new MyLicException(LicResult.Format);
				DateExpire = date;
				}
			if (sa.Length >= 9) UserFamilyName = sa[8];
			if (sa.Length >= 10) UserFirstName = sa[9];
			if (sa.Length >= MinFldCntLic) RetailerNumber = sa[10];
			}


		public void Populate(string s) { Populate(s.Split(cDel)); }


		/// <summary>
		/// cnt below 11 throws, so a header with a smaller license field count makes every license
		/// write fail.
		/// </summary>
		public string ToString(int cnt)
			{
			if (cnt < MinFldCntLic) throw new MyLicException(LicResult.Format);						// for license check this is OK

			string[] sa = new string[cnt];
			for (int i = 0; i < sa.Length; ++i) sa[i] = string.Empty;

			if (cnt >= 1) sa[0] = SerialNumber;
			if (cnt >= 2) sa[1] = Code.ToString();
			if (cnt >= 3) sa[2] = ((int)Product).ToString();
			if (cnt >= 4) sa[3] = ((int)LicType).ToString();
			if (cnt >= 5) sa[4] = ((int)ContractStatus).ToString();
			if (cnt >= 6) sa[5] = KeyLink ? "1" : "0";
			if (cnt >= 7) sa[6] = DateCreation.ToString(datetimeFormat);
			if (cnt >= 8) sa[7] = DateExpire.ToString(dateFormat);
			if (cnt >= 9) sa[8] = UserFamilyName;
			if (cnt >= 10) sa[9] = UserFirstName;
			if (cnt >= MinFldCntLic) sa[10] = RetailerNumber;

			return string.Join(strDel, sa);
			}


		/// <summary>
		/// A license counts as a server license when its code checks as ValidServer. Find treats
		/// such licenses apart from code matches.
		/// </summary>
		public bool IsServer { get { return Code.CheckStatus() == LicCodeStatus.ValidServer; } }
		}


	public class MyOnlineTest
		{
		public const int MaxRetry = 3;
		public const int MinFldCnt = 4;					// number of fields in license file

		/// <summary>
		/// Holds up to MaxRetry day values written after the first-test flag.
		/// </summary>
		public MyList<DateTime> RetryList;
		public bool IsFirstOnlineTest;


		public MyOnlineTest() { Init(); }


		private void Init()
			{
			IsFirstOnlineTest = true;
			RetryList = new MyList<DateTime>();
			}


		/// <summary>
		/// Field 0 must be exactly "0" or "1". Later fields are read as dates until the first empty
		/// one, and every date after that is ignored.
		/// </summary>
		public void Populate(string[] sa)
			{
			Init();
			if (sa.Length < MinFldCnt) throw new MyLicException(LicResult.Format);

			string s;

			s = sa[0];
			switch (s)
				{
				case "0": IsFirstOnlineTest = false; break;
				case "1": IsFirstOnlineTest = true; break;
				default: throw new MyLicException(LicResult.Format);
				}

			for (int i = 1; i < sa.Length; ++i)
				{
				s = sa[i];
				if (s.Length == 0) break;

				DateTime dt;
				if (!DateTime.TryParseExact(s, MyLic.dateFormat, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dt))
					throw new MyLicException(LicResult.Format);

				RetryList.Add(dt);
				}
			}


		public void Populate(string s) { Populate(s.Split(MyLic.cDel)); }


		/// <summary>
		/// With cnt equal to MinFldCnt (4), only three retry dates fit after the flag, which
		/// matches MaxRetry. Dates beyond cnt - 1 are dropped.
		/// </summary>
		public string ToString(int cnt)
			{
			if (cnt < MinFldCnt) throw new MyLicException(LicResult.Format);

			string[] sa = new string[cnt];
			for (int i = 0; i < sa.Length; ++i) sa[i] = string.Empty;

			sa[0] = IsFirstOnlineTest ? "1" : "0";
			for (int i = 0; i < RetryList.Count; ++i)
				{
				int idx = i + 1;
				if (idx >= sa.Length) break;
				sa[idx] = RetryList[i].ToString(MyLic.dateFormat);
				}

			return String.Join(MyLic.strDel, sa);
			}
		}


	public class MyLicFileHdr
		{
		//read at last V1
		public static Version Vers1 = new Version("1.0.0.0");

		public const int MinFldCnt = 4;

		public Version Vers;
		public DateTime Date;
		public int FldCntCust;
		public int FldCntLic;


		/// <summary>
		/// Every header built here records the current time and the minimum customer and license
		/// field counts. Loaded headers may carry larger counts, which then decide how many fields
		/// ToString writes.
		/// </summary>
		private MyLicFileHdr(Version vers, DateTime dt, int fldCntCust, int fldCntLic)
			{
			Vers = vers;
			Date = dt;
			FldCntCust = fldCntCust;
			FldCntLic = fldCntLic;
			}


		public static MyLicFileHdr New_HdrOnline()
			{
			return new MyLicFileHdr(Vers1, DateTime.Now, MyCust.MinFldCntCust, MyLic.MinFldCntLic);
			}

		public static MyLicFileHdr New_HdrManual()
			{
			return new MyLicFileHdr(Vers1, DateTime.Now, MyCust.MinFldCntCust, MyLic.MinFldCntLic);
			}


		public static MyLicFileHdr New_HdrAuto()
			{
			return new MyLicFileHdr(Vers1, DateTime.Now, MyCust.MinFldCntCust, MyLic.MinFldCntLic);
			}


		public void Populate(string[] sa)
			{
			if (sa.Length < MinFldCnt) throw new MyLicException(LicResult.Format);

			if (!Version.TryParse(sa[0], out Vers) || Vers != Vers1) throw new MyLicException(LicResult.Format);
			if (!DateTime.TryParseExact(sa[1], MyLic.datetimeFormat, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out Date)) throw new MyLicException(LicResult.Format);
			if (!int.TryParse(sa[2], out FldCntCust)) throw new MyLicException(LicResult.Format);
			if (!int.TryParse(sa[3], out FldCntLic)) throw new MyLicException(LicResult.Format);
			}


		public void Populate(string s) { Populate(s.Split(MyLic.cDel)); }


		public string ToString(int cnt)
			{
			if (cnt < MinFldCnt) throw new MyLicException(LicResult.Format);

			string[] sa = new string[cnt];
			for (int i = 0; i < sa.Length; ++i) sa[i] = string.Empty;

			sa[0] = Vers.ToString();
			sa[1] = Date.ToString(MyLic.datetimeFormat);
			sa[2] = FldCntCust.ToString();
			sa[3] = FldCntLic.ToString();

			return String.Join(MyLic.strDel, sa);
			}
		}


	public class MyLicResult
		{
		public LicOrigin Origin;							// query origin
		public LicResult Result;
		public string ErrorMsg;

		public MyLic Lic;									// license infos
		public MyList<MyLic> ListLicOthers;					// all found other licenses
		public MyCust Cust;

		public string FileName;								// just the file name, online, auto, manual
		public string FilePath;

		public DateTime LastQuery;
		public DateTime DateExpire;


		/// <summary>
		/// DateExpire is installDate plus MaxDays (10). The auto file passes its header date, and
		/// the manual file passes DateTime.MinValue, giving a date ten days into year 1.
		/// </summary>
		public MyLicResult(LicOrigin origin, LicResult error, string errorMsg, string fileName, string filePath, DateTime installDate, MyCust cust, MyLic lic, MyList<MyLic> listOthers)
			{
			Origin = origin;
			Result = error;
			ErrorMsg = errorMsg;
			FileName = fileName;
			FilePath = filePath;
			LastQuery = DateTime.Now;
			DateExpire = installDate.AddDays(MyLicFileAuto.MaxDays);
			Cust = cust;
			Lic = lic;
			ListLicOthers = listOthers;
			}


		public MyLicResult() : this(LicOrigin.Undefined, LicResult.Undefined, String.Empty, String.Empty, String.Empty, DateTime.MinValue, new MyCust(), new MyLic(), new MyList<MyLic>()) { }


		/// <summary>
		/// Builds a result with every text field set to "Debug" and the product of the running
		/// program variant. KeyLink is on only for New_Professional.
		/// </summary>
		public static MyLicResult NewDbg(LicType licType, MyLicCode code, LicResult licRes)
			{
			var s = "Debug";
			var cust = new MyCust { CustName = s, CustNumber = s, };
			var lic = new MyLic
				{
					Code = code,
					ContractStatus = LicContractStatus.Contract_Subscription,
					DateExpire = DateTime.MaxValue,
					KeyLink = (licType == LicType.New_Professional),
					Product = ((MyDefines.m_ProgVariant == ProgVariant.KeyNav) ? LicProduct.New_KeyNav : LicProduct.New_KeyMag),
					DateCreation = DateTime.Now,
					RetailerNumber = s,
					SerialNumber = s,
					LicType = licType,
					UserFamilyName = s,
					UserFirstName = s,
				};
			return new MyLicResult(LicOrigin.Debug, licRes, string.Empty, string.Empty, string.Empty, DateTime.Now, cust, lic, new MyList<MyLic>());
			}


		public bool IsOK { get { return Result == LicResult.OK; } }
		}


	// local licence file
	public class MyLicFileAuto
		{
		/// <summary>
		/// Days added to the header date to form MyLicResult.DateExpire.
		/// </summary>
		public const int MaxDays = 10;

		/// <summary>
		/// Populate requires exactly this many lines, so a trailing newline, which adds a sixth
		/// empty line, fails with Format.
		/// </summary>
		private const int LineCnt = 5;			// number of file lines

		public string FileName;
		public MyLicFileHdr Hdr;				// persist
		private MyOnlineTest onlineTest;		// persist
		private MyCust cust;					// persist
		private MyLic licKeyNav;				// persist
		private MyLic licKeyMag;				// persist
		/// <summary>
		/// Set by the setters and the retry-list changes when state differs from the file. Save and
		/// Create leave it unchanged.
		/// </summary>
		public bool SaveIt;


		/// <summary>
		/// Both products start with the same standard code. KeyNav becomes Professional and KeyMag
		/// Standard, as MyLic's Init sets.
		/// </summary>
		public MyLicFileAuto()
			{
			FileName = MyPath.PathAndFile_LicenseAutoTxt;
			Hdr = MyLicFileHdr.New_HdrAuto();
			onlineTest = new MyOnlineTest();
			cust = new MyCust();
			MyLicCode code = MyLicCode.New_Standard();
			licKeyNav = new MyLic(code, LicProduct.New_KeyNav);
			licKeyMag = new MyLic(code, LicProduct.New_KeyMag);
			SaveIt = false;
			}


		/// <summary>
		/// The result reports the current variant's license and a copy list holding the other
		/// product's license. Its expiry derives from Hdr.Date.
		/// </summary>
		private MyLicResult NewResult(LicResult error, string errorMsg)
			{
			return new MyLicResult
				(
				LicOrigin.LocalAuto,
				error,
				errorMsg,
				Path.GetFileName(FileName),
				Path.GetFullPath(FileName),
				Hdr.Date,
				cust,
				Lic,
				new MyList<MyLic>(LicOther)
				);
			}


		private MyLicResult NewResult(LicResult error) { return NewResult(error, String.Empty); }


		/// <summary>
		/// Encryption and writing are separate steps so that a write failure can be reported as
		/// AccessDenied. Any other error is reported with its message.
		/// </summary>
		private MyLicResult Create()
			{
			string s;
			try
				{
				s = MyCrypt.EncryptString(ToString());
				}
			catch (MyLicException ex) { return NewResult(ex.Error, ex.Message); }
			catch (Exception ex) { return NewResult(LicResult.Other, ex.Message); }

			try
				{
				File.WriteAllText(FileName, s, Encoding.Unicode);
				return NewResult(LicResult.OK);
				}
			catch (MyLicException ex) { return NewResult(ex.Error, ex.Message); }
			catch { return NewResult(LicResult.AccessDenied); }
			}


		/// <summary>
		/// Each stage maps its failure to its own result: read to AccessDenied, decrypt to Format,
		/// parse to the thrown error. A successful load replaces Hdr, so the result's expiry comes
		/// from the stored header date.
		/// </summary>
		private MyLicResult Load()
			{
			string s;

			// get file content, could be blank
			try
				{
				s = File.ReadAllText(FileName);
				}
			catch { return NewResult(LicResult.AccessDenied); }

			// decrypt
			try
				{
				s = MyCrypt.DecryptString(s);
				}
			catch { return NewResult(LicResult.Format); }

			// populate
			try
				{
				Populate(s);
				return NewResult(LicResult.OK);
				}
			catch (MyLicException ex) { return NewResult(ex.Error); }
			catch (Exception ex) { return NewResult(LicResult.Other, ex.Message); }
			}


		public MyLicResult CreateOrLoad()
			{
			if (File.Exists(FileName)) return Load();
			else return Create();
			}


		/// <summary>
		/// Always rewrites the whole file from current state, with a fresh encryption.
		/// </summary>
		public MyLicResult Save() { return Create(); }


		/// <summary>
		/// Line order is fixed: header, online test, customer, KeyNav license, then KeyMag license.
		/// ToString must write them in the same order.
		/// </summary>
		public void Populate(string s)
			{
			string[] saLines = s.Split(MyLic.cNewline);
			if (saLines.Length != LineCnt) throw new MyLicException(LicResult.Format);

			Hdr.Populate(saLines[0]);
			onlineTest.Populate(saLines[1]);
			cust.Populate(saLines[2]);
			licKeyNav.Populate(saLines[3]);
			licKeyMag.Populate(saLines[4]);
			}


		/// <summary>
		/// Customer and license lines use the header's field counts. A loaded header with larger
		/// counts therefore keeps writing the longer lines.
		/// </summary>
		public override string ToString()
			{
			return string.Join(MyLic.strNewline, new string[]
				{
				Hdr.ToString(MyLicFileHdr.MinFldCnt),
				onlineTest.ToString(MyOnlineTest.MinFldCnt),
				cust.ToString(Hdr.FldCntCust),
				licKeyNav.ToString(Hdr.FldCntLic),
				licKeyMag.ToString(Hdr.FldCntLic),
				});
			}


		public bool IsFirstOnlineTest
			{
			get { return onlineTest.IsFirstOnlineTest; }
			set { onlineTest.IsFirstOnlineTest = value; SaveIt = true; }
			}


		public void RetryList_Clear()
			{
			if (onlineTest.RetryList.Count > 0)
				{
				onlineTest.RetryList.Clear();
				SaveIt = true;
				}
			}


		/// <summary>
		/// Stores only the day, so several tries on one day count once. Returns false once three
		/// days are stored, even for a day already listed; adding a day already listed still
		/// returns true.
		/// </summary>
		public bool RetryList_TryAdd(DateTime dt)
			{
			DateTime tmp = dt.Date;
			if (onlineTest.RetryList.Count >= MyOnlineTest.MaxRetry) return false;
			if (!onlineTest.RetryList.Contains(tmp))
				{
				onlineTest.RetryList.Add(tmp);
				SaveIt = true;
				}
			return true;
			}


		/// <summary>
		/// Maps to the slot for the running program variant. The setter rejects a license of the
		/// wrong product or an unknown variant with LicResult.Other.
		/// </summary>
		public MyLic Lic
			{
			get
				{
				return (MyDefines.m_ProgVariant == ProgVariant.KeyNav) ? licKeyNav : licKeyMag;
				}
			set
				{
				switch (MyDefines.m_ProgVariant)
					{
					case ProgVariant.KeyNav:
						if (value.Product != LicProduct.New_KeyNav) throw new MyLicException(LicResult.Other);
						licKeyNav = value;
						break;
					case ProgVariant.KeyMag:
						if (value.Product != LicProduct.New_KeyMag) throw new MyLicException(LicResult.Other);
						licKeyMag = value;
						break;
					default: throw new MyLicException(LicResult.Other);
					}
				SaveIt = true;
				}
			}


		/// <summary>
		/// Mirror of Lic: reads and writes the slot of the product that is not running.
		/// </summary>
		public MyLic LicOther
			{
			get
				{
				return (MyDefines.m_ProgVariant == ProgVariant.KeyNav) ? licKeyMag : licKeyNav;
				}
			set
				{
				switch (MyDefines.m_ProgVariant)
					{
					case ProgVariant.KeyNav:
						if (value.Product != LicProduct.New_KeyMag) throw new MyLicException(LicResult.Other);
						licKeyMag = value;
						break;
					case ProgVariant.KeyMag:
						if (value.Product != LicProduct.New_KeyNav) throw new MyLicException(LicResult.Other);
						licKeyNav = value;
						break;
					default: throw new MyLicException(LicResult.Other);
					}
				SaveIt = true;
				}
			}


		public MyCust Cust
			{
			get
				{
				return cust;
				}
			set
				{
				cust = value;
				SaveIt = true;
				}
			}
		}


	// local licence file
	public class MyLicFileManual				// licenceTxt
		{
		public string FileName;
		public MyLicFileHdr Hdr;
		public MyCust Cust;
		public MyList<MyLic> ListLic;


		public MyLicFileManual(string fileName)
			{
			FileName = fileName;
			Hdr = MyLicFileHdr.New_HdrManual();
			Clear();
			}


		public MyLicFileManual() : this(MyPath.PathAndFile_LicenseManualTxt) { }


		private void Clear()
			{
			Cust = new MyCust();
			ListLic = new MyList<MyLic>();
			}


		/// <summary>
		/// ToString already encrypts, so the text is written as is.
		/// </summary>
		public void Save()
			{
			File.WriteAllText(FileName, ToString(), Encoding.Unicode);
			}


		/// <summary>
		/// A missing file raises FileDoesNotExist. License exceptions pass through unchanged, and
		/// any other failure, including one from decrypting, becomes AccessDenied.
		/// </summary>
		public void Load()
			{
			try
				{
				if (File.Exists(FileName)) Populate(MyCrypt.DecryptString(File.ReadAllText(FileName)));
				else throw new MyLicException(LicResult.FileDoesNotExist);
				}
			catch (MyLicException ex) { throw ex; }
			catch { throw new MyLicException(LicResult.AccessDenied); }
			}


		private MyLicResult NewResult(LicResult status, string errorMsg, MyLic lic, MyList<MyLic> list)
			{
			return new MyLicResult(LicOrigin.LocalManual, status, errorMsg, Path.GetFileName(FileName), Path.GetFullPath(FileName), DateTime.MinValue, Cust, lic, list);
			}


		public bool FileExists
			{
			get
				{
				try { return File.Exists(FileName); }
				catch { return false; }
				}
			}


		/// <summary>
		/// Turns every load or search failure into a result with an empty license and an empty
		/// list.
		/// </summary>
		public MyLicResult LoadAndFind(MyLic licFind)
			{
			try
				{
				Load();
				return Find(licFind);
				}


			catch (MyLicException ex) { return NewResult(ex.Error, ex.Message, new MyLic(), new MyList<MyLic>()); }
			catch (Exception ex) { return NewResult(LicResult.Other, ex.Message, new MyLic(), new MyList<MyLic>()); }
			}


		/// <summary>
		/// Licenses of the current product are split into server licenses, licenses whose code
		/// equals licFind's, and the rest. Licenses of other products always go to the rest. With
		/// licFind null only a server license can be chosen. Otherwise a code match wins over a
		/// server license. Each group is sorted with LicComparer so index 0 is the best, and the
		/// remaining licenses go into the result's other list.
		/// </summary>
		private MyLicResult Find(MyLic licFind)
			{
			LicProduct licProductCurrent = (MyDefines.m_ProgVariant == ProgVariant.KeyNav) ? LicProduct.New_KeyNav : LicProduct.New_KeyMag;

			MyList<MyLic> subFoundLic = new MyList<MyLic>();
			MyList<MyLic> subFoundServer = new MyList<MyLic>();
			MyList<MyLic> subFoundOthers = new MyList<MyLic>();

			foreach (MyLic lic in ListLic)
				{
				if (lic.Product == licProductCurrent)
					{
					if (lic.IsServer) subFoundServer.Add(lic);
					else if (licFind != null && licFind.Code.IsEqual(lic.Code)) subFoundLic.Add(lic);
					else subFoundOthers.Add(lic);
					}
				else subFoundOthers.Add(lic);
				}

			if (subFoundLic.Count > 0) subFoundLic.SortExt(MyLic.LicComparer);
			if (subFoundServer.Count > 0) subFoundServer.SortExt(MyLic.LicComparer);

			if (licFind == null)
				{
				if (subFoundServer.Count > 0) return NewResult(LicResult.OK, string.Empty, subFoundServer[0], new MyList<MyLic>(subFoundServer.Skip(1), subFoundOthers));
				}
			else
				{
				if (subFoundLic.Count > 0) return NewResult(LicResult.OK, string.Empty, subFoundLic[0], new MyList<MyLic>(subFoundLic.Skip(1), subFoundServer, subFoundOthers));
				else if (subFoundServer.Count > 0) return NewResult(LicResult.OK, string.Empty, subFoundServer[0], new MyList<MyLic>(subFoundServer.Skip(1), subFoundOthers));
				}

			// Reached only when both the code-match and server groups are empty, so subFoundOthers
			// holds every license of the file.
			return NewResult(LicResult.NoLicense, string.Empty, new MyLic(), subFoundOthers);
			}


		public void Populate(MyLicFileHdr hdr, MyCust cust, MyList<MyLic> listLic)
			{
			Clear();
			Hdr = hdr;
			Cust = cust;
			ListLic = listLic;
			}


		/// <summary>
		/// Needs the header, the customer and at least one license line. Every line from the third
		/// on is parsed as a license, so an empty trailing line fails with Format because it has
		/// fewer than 11 fields.
		/// </summary>
		public void Populate(string s)
			{
			Clear();
			string[] sa = s.Split(MyLic.cNewline);
			if (sa.Length < 3) throw new MyLicException(LicResult.Format);

			Hdr.Populate(sa[0]);
			Cust.Populate(sa[1]);
			for (int i = 2; i < sa.Length; ++i)
				{
				var lic = new MyLic();
				lic.Populate(sa[i]);
				ListLic.Add(lic);
				}
			}


		/// <summary>
		/// The header is always written with its minimum field count. Customer and license lines
		/// follow its stored counts, and the joined text is encrypted as a whole.
		/// </summary>
		public override string ToString()
			{
			using (var msg = new MyList<string>())
				{
				msg.Add(Hdr.ToString(MyLicFileHdr.MinFldCnt));
				msg.Add(Cust.ToString(Hdr.FldCntCust));
				foreach (var lic in ListLic) msg.Add(lic.ToString(Hdr.FldCntLic));
				return MyCrypt.EncryptString(string.Join(MyLic.strNewline, msg));
				}
			}
		}
	}
