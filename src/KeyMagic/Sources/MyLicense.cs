/*
 * Parses and writes license data and handles license order files. MyLicFileOnline reads a
 * newline-separated text whose first line is a header giving per-customer and per-license field
 * counts. Each later line holds the customer fields followed by one or more license blocks, all
 * separated by ';'. Find returns the first line that has a license matching a code and product,
 * and ToString writes the same layout back. MyLicCode builds and checks 44-character codes that
 * end in a CRC16; the inverted CRC marks server codes. MyLicOrder keeps order fields by type with
 * separate display and file order, and stores them as an encrypted, ';'-joined string in UTF-16
 * bytes for files, mail or upload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonClasses;
using MyPath = CommonClasses.MyPath;

namespace KeyMagic.Sources
{
    #region Lic File Online

    /// <summary>
    /// Header and parser/writer for the cloud license text; Hdr carries the field counts that every
    /// data line is split by.
    /// </summary>
    public class MyLicFileOnline
    {
        public MyPathRes fileLic;
        public MyPathRes fileLice;
        public MyLicFileHdr Hdr;

        #region COnstructor

        public MyLicFileOnline()
        {
            Hdr = MyLicFileHdr.New_HdrOnline();
        }

        #endregion

        #region Public

        /// <summary>
        /// Wraps the values in a result tagged with the Cloud origin; the two unused string fields
        /// are empty and the date is DateTime.MinValue.
        /// </summary>
        public MyLicResult NewResult(LicResult error, string errorMsg, MyCust cust, MyLic lic, MyList<MyLic> list) => new MyLicResult(LicOrigin.Cloud, error, errorMsg, string.Empty, string.Empty, DateTime.MinValue, cust, lic, list);           
        /// <summary>
        /// Empty or whitespace input means no online data, so the result carries NotOnline and a
        /// placeholder license. A header without positive field counts, or a line whose field count
        /// does not fit, throws MyLicException with Format.
        /// </summary>
        public MyLicResult Find(string s, MyLic licFind)
        {
            if (string.IsNullOrWhiteSpace(s))
                return NewResult(LicResult.NotOnline, string.Empty, new MyCust(), new MyLic(licFind.Code, licFind.Product), new MyList<MyLic>());

            var lineArr = s.Split('\n');
            if (lineArr.Length < 1)
                throw new MyLicException(LicResult.Format);
            Hdr.Populate(lineArr[0]);
            if ((Hdr.FldCntCust <= 0) || (Hdr.FldCntLic <= 0))
                throw new MyLicException(LicResult.Format);
            var list = new MyList<MyLic>();
            var listOther = new MyList<MyLic>();
            for (var lix = 1; lix < lineArr.Length; lix++)
            {
                var fldArr = lineArr[lix].Split(';');
                // Example: FldCntCust=3, FldCntLic=5 and 13 fields give licLen=10 and licCnt=2,
                // with blocks starting at 3 and 8. With 12 fields, licLen=9 leaves a remainder, so
                // Format is thrown.
                var licLen = fldArr.Length - Hdr.FldCntCust;
                var licCnt = licLen / Hdr.FldCntLic;
                if ((licCnt <= 0) || (licLen % Hdr.FldCntLic != 0))
                    throw new MyLicException(LicResult.Format);
                for (var licIx = 0; licIx < licCnt; licIx++)
                {
                    var fldStart = Hdr.FldCntCust + licIx * Hdr.FldCntLic;
                    var lic = new MyLic();
                    lic.Populate(fldArr.Skip(fldStart).Take(Hdr.FldCntLic).ToArray());
                    // Both code and product must match; any other license on the same line is kept
                    // apart in listOther.
                    if (licFind.Code.IsEqual(lic.Code) && (licFind.Product == lic.Product))
                        list.Add(lic);
                    else
                        listOther.Add(lic);
                }
                // The first line with a match ends the search. Its customer fields are rejoined
                // with ';' before they are parsed, and the matches are sorted so list[0] becomes
                // the main license. The rest of the matches and the line's other licenses go to
                // the MyList constructor for the result's list.
                if (list.Count > 0)
                {
                    var cust = new MyCust();
                    cust.Populate(string.Join(";", fldArr.Take(Hdr.FldCntCust).ToArray()));
                    list.SortExt(MyLic.LicComparer);
                    return NewResult(LicResult.OK, string.Empty, cust, list[0], new MyList<MyLic>(list.Skip(1), listOther));
                }
                // Both lists are reset so that only the licenses of the matching line reach the
                // result.
                list.Clear();
                listOther.Clear();
            }
            // No line matched: NoLicense with a placeholder license for the requested code and
            // product.
            return NewResult(LicResult.NoLicense, string.Empty, new MyCust(), new MyLic(licFind.Code, licFind.Product), new MyList<MyLic>());
        }
        /// <summary>
        /// Writes one line per customer: its fields are padded to FldCntCust, followed by each
        /// license padded to FldCntLic, all joined with ';'. The lines are joined with '\n' under
        /// the header line, which is the layout Find reads.
        /// </summary>
        public string ToString(MyList<(MyCust cust, MyList<MyLic> listLic)> list)
        {
            using var lineList = new MyList<string>();
            using var fldList = new MyList<string>();
            lineList.Add(Hdr.ToString(4));
            foreach (var item in list)
            {
                fldList.Add(item.cust.ToString(Hdr.FldCntCust));
                fldList.AddRange(item.listLic.Select(x => x.ToString(Hdr.FldCntLic)));
                lineList.Add(string.Join(";", fldList.ToArray()));
                fldList.Clear();
            }
            return string.Join("\n", lineList);
        }
        #endregion
    }
    #endregion

    #region LicCode lic File

    /// <summary>
    /// License code text: 40 characters of eight groups of four hex digits, each group followed by
    /// '-', then 4 hex CRC digits, giving len=44.
    /// </summary>
    public class MyLicCode
    {
        const int len = 44;
        const int len1 = 40;
        const int lenGrp = 4;
        string Code;                           // 8 groups of 4 upper case hex digits, each followed by '-', + 4 crc digits
        #region Constructor
        public MyLicCode() => Code = string.Empty;
        public void Populate(string code) => Code = code;
        public static MyLicCode New_FromStr(string code) { var v = new MyLicCode(); v.Populate(code); return v; }
        #endregion
        #region CreateCode            
        /// <summary>
        /// Four zero-padded uppercase hex digits, matching what CheckStatus compares against.
        /// </summary>
        static string FormatCrc(UInt16 us) => us.ToString("X4").ToUpper();
        /// <summary>
        /// Plain ordinal string equality, so the letter case must match.
        /// </summary>
        public bool IsEqual(MyLicCode code) => Code == code.Code;
        /// <summary>
        /// Checks the length, then whether the 32 hex digits without hyphens parse as a Guid. It
        /// then computes a CRC16 over the first 40 characters, trailing hyphen included, which is
        /// the same input NewCode hashes. A CRC equal to the stored digits means standard, and a
        /// CRC whose complement equals them means server. A lowercase checksum never matches,
        /// because the comparison is against uppercase text.
        /// </summary>
        public LicCodeStatus CheckStatus()
        {
            if (Code.Length != len)
                return LicCodeStatus.Invalid;
            var strGuid = Code.Substring(0, len1);
            if (!Guid.TryParse(strGuid.Replace("-", string.Empty), out var guid))
                return LicCodeStatus.Invalid;
            var crc = new MyCrc16(Crc16Mode.Standard);
            var us = crc.ComputeChecksum(strGuid);
            var checksum = Code.Substring(len1, 4);
            if (checksum == FormatCrc(us))
                return LicCodeStatus.ValidStandard;
            if (checksum == FormatCrc((UInt16)~us))
                return LicCodeStatus.ValidServer;
            return LicCodeStatus.Invalid;
        }
        /// <summary>
        /// Groups the 32 "N"-format digits at i=0,4,…,28 into eight blocks with a '-' after each,
        /// 40 characters in all. The CRC of those 40 characters is then appended. Example: a CRC of
        /// 0x1234 gives "1234" for a standard code and "EDCB" (~0x1234) for a server code.
        /// </summary>
        static MyLicCode NewCode(bool server)
        {
            var strGuid = Guid.NewGuid().ToString("N"); // N format, with no hyphens
            var sb = new System.Text.StringBuilder();
            for (var i = 0; i < strGuid.Length; i += lenGrp)
            {
                sb.Append(new string(strGuid.Skip(i).Take(lenGrp).ToArray()).ToUpper());
                sb.Append('-');
            }
            var crc = new MyCrc16(Crc16Mode.Standard);
            var us = crc.ComputeChecksum(sb.ToString());
            sb.Append(FormatCrc(server ? (UInt16)~us : us));
            return New_FromStr(sb.ToString());
        }
        public static MyLicCode New_Standard() => NewCode(false);
        public static MyLicCode New_Server() => NewCode(true);
        public override string ToString() => Code;
        #endregion
    }
    #endregion

    #region LicException

    public class MyLicException : Exception
    {
        public LicResult Error;
        /// <summary>
        /// The exception message is the enum member's name.
        /// </summary>
        public MyLicException(LicResult error) : base(error.ToString()) => Error = error;
    }
    #endregion

    #region LicOrderFile

    #region LicOrdFldItem

    public class MyLicOrdFldItem
    {
        public LicOrdFldType Type;
        public int OrderDisp;   // Reihenfolge in DispString
        public int OrderDelStr; // Reihenfolge in DelString (dh, in der Datei)
        public string Value;
        /// <summary>
        /// The file position is the enum's numeric value, while the display position comes from the
        /// caller.
        /// </summary>
        public MyLicOrdFldItem(LicOrdFldType type, int orderDisp) { Type = type; OrderDisp = orderDisp; OrderDelStr = (int)type; Value = string.Empty; }
        /// <summary>
        /// NotUsed0 is the only type left out of the display text.
        /// </summary>
        public bool UsedInDispStr => Type != LicOrdFldType.NotUsed0;
        /// <summary>
        /// Types with negative enum values stay out of the file string.
        /// </summary>
        public bool UsedInDelStr => Type >= 0;
        /// <summary>
        /// The two title types get no trailing colon in the display text.
        /// </summary>
        public bool HasColon => !(Type == LicOrdFldType.WorksTitle || Type == LicOrdFldType.CompanyTitle);
    }
    #endregion

    public class MyLicOrder
    {
        // File Info
        public MyPathRes PathAndFile;
        public LicOrdStatus Status;
        public DateTime Date;
        public Guid UniqueID;
        MyDictionary<LicOrdFldType, MyLicOrdFldItem> dictFldItem; // Type + Order + Value
        #region Construction
        /// <summary>
        /// The list order sets each field's OrderDisp: its index, 0 for WorksTitle up to the last
        /// index for NotUsed0. A file name that does not parse into date and id leaves both at
        /// their empty values and sets Status to Err_FileName. FileName depends on PathAndFile, so
        /// that field is assigned first.
        /// </summary>
        public MyLicOrder(MyPathRes pathAndFile)
        {
            PathAndFile = pathAndFile;
            var fldTypeList = new MyList<LicOrdFldType>()
            {
                LicOrdFldType.WorksTitle,           LicOrdFldType.WorksProduct,       LicOrdFldType.WorksNumber,
                LicOrdFldType.WorksCode,            LicOrdFldType.WorksLicType,       LicOrdFldType.WorksModuleKeyLink,     LicOrdFldType.WorksFamilyName,     LicOrdFldType.WorksFirstName,
                LicOrdFldType.WorksPhone,           LicOrdFldType.WorksEMail,         LicOrdFldType.WorksAddr1,             LicOrdFldType.WorksAddr2,          LicOrdFldType.WorksPostalCode,    LicOrdFldType.WorksPlace,
                LicOrdFldType.CompanyTitle,         LicOrdFldType.CompanyNumber,      LicOrdFldType.Company,                LicOrdFldType.CompanyRetailerNumber,
                LicOrdFldType.CompanyFamilyName,    LicOrdFldType.CompanyFirstName,   LicOrdFldType.CompanyPhone,           LicOrdFldType.CompanyEMail,        LicOrdFldType.CompanyAddr1,
                LicOrdFldType.CompanyAddr2,         LicOrdFldType.CompanyPostalCode,  LicOrdFldType.CompanyPlace,           LicOrdFldType.CompanyCountry,
                LicOrdFldType.Comment,              LicOrdFldType.NotUsed0
            };
            dictFldItem = new MyDictionary<LicOrdFldType, MyLicOrdFldItem>();
            for (var i = 0; i < fldTypeList.Count; i++)
                dictFldItem.Add(fldTypeList[i], new MyLicOrdFldItem(fldTypeList[i], i));
            Status = LicOrdStatus.NotLoaded;
            if (!MyDefines.TryParseLicenseOrderFileName(FileName, out Date, out UniqueID))
            {
                Date = DateTime.MinValue;
                UniqueID = Guid.Empty;
                Status = LicOrdStatus.Err_FileName;
            }
        }
        #endregion

        /// <summary>  Aktueller Filename </summary>
        public string FileName => PathAndFile.FileAndExt;
        /// <summary> Hat aktuelle Datei die "_done"-Endung </summary>
        public bool Done => System.IO.Path.GetExtension(FileName) == MyPath.DotExtTxtdone;

        /// <summary>  Befüllt alle Felder - nimmt an, daß das gesamte Dictionary übertragen wird </summary>
        public void Populate(MyDictionary<LicOrdFldType, string> dict)
        {
            // Clearing first means every key missing from dict ends up empty.
            foreach (var item in dictFldItem.Values)
                item.Value = string.Empty;
            foreach (var item in dict)
            {
                // Unknown keys are ignored. Semicolons become spaces because ';' separates fields
                // in the file string.
                if (dictFldItem.TryGetValue(item.Key, out var obj))
                    obj.Value = item.Value
                        .Replace(';', ' ')
                        .Trim();
            }
        }

        /// <summary>
        /// Befüllt alle Felder per Entschlüsselung des übergebenen Strings
        /// </summary>
        public void PopulateFromStr(string s)
        {
            // A null input leaves every field empty; this is how LoadFromFile resets after a
            // failure.
            foreach (var item in dictFldItem.Values)
                item.Value = string.Empty;
            if (s is null)
                return;
            string[] arr = MyCrypt.DecryptString(s).Split(';');
            for (int ix = 0; ix < arr.Length; ix++)
            {
                // Field ix is assigned to the type whose numeric value is ix. This reverses
                // ToString(File), which writes fields in ascending enum value, as long as the
                // written values run 0, 1, 2… without gaps.
                var enumFld = MyTools.Convert2Enum<LicOrdFldType>(ix);
                dictFldItem[enumFld].Value = arr[ix];
            }
        }

        /// <summary> Gibt die Daten einer Bestellung im Datei-Format zurück </summary>
        public string ToString(LicOrdStrType type)
        {
            var sb = new System.Text.StringBuilder();
            if (type == LicOrdStrType.File)
            {
                // Only file fields, in enum-value order, joined by ';', and the joined string is
                // then encrypted; every other string type returns empty.
                var list = new MyList<MyLicOrdFldItem>(dictFldItem.Values.Where(x => x.UsedInDelStr));
                list.SortExt(new MyComparer_WithDelegate<MyLicOrdFldItem>((A, B) => A.OrderDelStr.CompareTo(B.OrderDelStr)));
                foreach (var item in list)
                {
                    var s = item.Value.Replace(';', ' ');
                    if (sb.Length > 0)
                        sb.Append(';');
                    sb.Append(s);
                }
                return MyCrypt.EncryptString(sb.ToString());
            }
            return string.Empty;
        }
        /// <summary> Function to convert Type and Value to display Strings, linefeed is "\r\n" (CrLf) </summary>
        public string ToString(LicOrdStrType type, Func<LicOrdFldType, string, Tuple<string, string>> fncDispInfo)
        {
            var sb = new System.Text.StringBuilder();
            if (type == LicOrdStrType.TextBox)
            {
                // maximale Länge der Bezeichnungen für das Auffüllen
                var maxLen = 0;
                foreach (var item in dictFldItem.Values.Where(x => x.UsedInDispStr))
                    maxLen = Math.Max(maxLen, fncDispInfo(item.Type, item.Value).Item1.Length);
                var list = new MyList<MyLicOrdFldItem>(dictFldItem.Values.Where(x => x.UsedInDispStr));
                list.SortExt(new MyComparer_WithDelegate<MyLicOrdFldItem>((A, B) => A.OrderDisp.CompareTo(B.OrderDisp)));
                foreach (var item in list)
                {
                    var tpl = fncDispInfo(item.Type, item.Value);
                    var s = tpl.Item1 + (item.HasColon ? ":" : string.Empty);
                    // Padding to maxLen+2 leaves room for the colon and at least one space.
                    // Example: with a 10-character longest label, "Phone:" is padded to 12 before
                    // the value.
                    sb.AppendFormat("{0}{1}\r\n", s.PadRight(maxLen + 2), tpl.Item2);
                }
                return sb.ToString();
            }
            else
                return string.Empty;
        }

        /// <summary> Gibt Feldwert zurück, "?", wenn Typ nicht vorhanden ist </summary>
        public string ToString(LicOrdFldType fldType)
        {
            // "?" marks a type not held in the dictionary; a known but unset field returns an
            // empty string.
            if (!(dictFldItem.TryGetValue(fldType, out var obj)))
                return "?";
            return obj.Value;
        }

        /// <summary> Save Data to File, OverWrites</summary>
        public void SaveToFile()
        {
            try
            {
                var i = ToString(LicOrdStrType.File);
                // Encoding.Unicode writes the encrypted text as UTF-16 little-endian bytes without
                // a BOM, and LoadFromFile reads it back the same way. Any exception is swallowed,
                // so the caller gets no failure signal.
                var by2 = System.Text.Encoding.Unicode.GetBytes(i);
                System.IO.File.WriteAllBytes(PathAndFile.LocalPathAndFile, by2);
            }
            catch { } // ignored
        }
        /// <summary> Load Data from File </summary>
        public void LoadFromFile()
        {
            try
            {
                var by = System.IO.File.ReadAllBytes(PathAndFile.LocalPathAndFile);
                string s = System.Text.Encoding.Unicode.GetString(by);
                PopulateFromStr(s);
            }
            catch
            {
                // On any read or decrypt failure, all fields are reset to empty.
                PopulateFromStr(null);
            }
        }
        /// <summary> Send Data to Recipients </summary>
        public void SendMail(string subject, params MailAddr[] mailAddr)
        {
            // Attaches the same encrypted UTF-16 bytes that SaveToFile writes, named after the
            // current file name.
            MyMail.SendMail(MailAddr.DrateFen_Info, subject, false, string.Empty, System.Text.Encoding.Unicode.GetBytes(ToString(LicOrdStrType.File)), FileName, mailAddr);
        }
        /// <summary> Upload Data to Web </summary>
        public void UploadFile()
        {
            MyWeb.Access(WebServerItem.LicenseOrder, x =>
            {
                // Uploads the same encrypted bytes under the file name to the path supplied by the
                // LicenseOrder web server entry.
                x.UploadByteArray(x.Path, PathAndFile.FileAndExt, System.Text.Encoding.Unicode.GetBytes(ToString(LicOrdStrType.File)));
            }, WebServer.None, WebServerProduct.None);
        }
        #endregion
    }
}
