/*
 * Represents one imported keyword-file row, held as a list of field strings, and turns it into a
 * database record. Match_Rec decides whether the row creates a new record, updates an existing one
 * or is skipped. It uses the module's record match mode, the base-condition and ignore hooks, a
 * Suiting GUID patch map and the first unique key. Analyse walks the field descriptions and
 * collects hints and errors into m_List_Err. Import then writes the import date, optional
 * protection and each field value through AnalyseOrUpdate, Update_Fld and SetValue, while
 * GetCellInfo reports per-column errors for display.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CommonClasses;
using KeyMagic.Sources.DataBase;
using MyRecB = KeyMagic.Sources.DataBase.MyDbMaster<KeyMagic.Sources.DataBase.TblID_Main, KeyMagic.Sources.DataBase.FldID_Main>.MyRecB;

namespace KeyMagic.Sources
{
    /// <summary>
    /// One row of an import; the module m_Mod supplies match modes, lookup dictionaries, the header
    /// and the importer, and subclasses override the virtual hooks to add record creation and row
    /// filters.
    /// </summary>
    public class MyKwdRecImp : IMyImpExpRowObject<int>
    {
        /// <summary>
        /// Only Analyse and Update have branches in AnalyseOrUpdate; the other values take no
        /// action in its inner mode switches.
        /// </summary>
        public enum AnalyseMode
        {
            Analyse = 0,
            Update = 1,
            Import = 2,
            BaseCond = 3,
        }

        public MyKwdModImp m_Mod;
        /// <summary>
        /// Raw field strings indexed by column offset; AccessFld returns an empty string for
        /// offsets outside the list, so short rows read as blank fields.
        /// </summary>
        public MyList<string> m_List_Fld;
        /// <summary>
        /// Stays null until the first Add_Error, and every reader checks for null, so rows without
        /// findings allocate no list.
        /// </summary>
        public MyList<IMyImpExpErrItem> m_List_Err;
        /// <summary>
        /// Starts as the shared NotValid sentinel; Match_Rec compares by reference against it, so a
        /// row whose key was never replaced is never matched by key.
        /// </summary>
        public MyUniqueKey m_UniqueKey1;
        /// <summary>
        /// Filled by Import with the matched record, or with the one New_Rec creates.
        /// </summary>
        public MyRecB m_Rec;

        public MyKwdRecImp(MyKwdModImp Mod, MyList<string> List_Fld)
        {
            this.m_Mod = Mod;
            this.m_List_Fld = List_Fld;
            this.m_List_Err = null;
            this.m_UniqueKey1 = MyUniqueKey.m_UniqueKey_NotValid;
            this.m_Rec = null;
        }

        public KwdRid Rid
        {
            get { return this.m_Mod.KwdRid; }
        }

        /// <summary>
        /// Record id used for field lookups in GetDestValue_ForEmptyTest, SetValue and
        /// AnalyseOrUpdate.
        /// </summary>
        public KwdRid RidNew
        {
            get
            {
                if (this.m_Mod.KwdRid != KwdRid.Journal)
                {
                    return this.m_Mod.KwdRid;
                }

                // For a Journal module the id comes from the row's journal type; the cast assumes
                // every row of such a module is a MyKwdRecImp_Journal, otherwise it throws
                // InvalidCastException.
                return ((MyKwdRecImp_Journal)(object)this).m_JournalType.m_JourRid;
            }
        }

        public ImpExpVers Vers
        {
            get { return this.m_Mod.m_Imp.m_Rec_Header.m_Vers; }
        }

        /// <summary>
        /// Counts errors and hints alike; HasErr and HasHint split the same list by IsError.
        /// </summary>
        public bool HasErrOrHint
        {
            get { return this.m_List_Err != null && this.m_List_Err.Count > 0; }
        }

        public bool HasErr()
        {
            if (this.m_List_Err != null && this.m_List_Err.Count > 0)
                return this.m_List_Err.Any(x => x.IsError());

            return false;
        }

        public bool HasHint()
        {
            if (this.m_List_Err != null && this.m_List_Err.Count > 0)
                return this.m_List_Err.Any(x => x.IsError() == false);

            return false;
        }

        /// <summary>
        /// Returns what to do with the row and, for a match, the target record. Example: in
        /// Rec_Import_Match mode, with the base condition met and nothing ignored, a unique key
        /// found on exactly one import row and one database record yields Rec_Import_Match with
        /// that record. If the key is shared by two import rows, the row falls through to
        /// Rec_Import_New.
        /// </summary>
        public MatchMode Match_Rec(out MyRecB Rec)
        {
            Rec = null;

            switch (this.m_Mod.m_MatchRec.m_Mode)
            {
                // The module-wide no-import modes pass straight through with Rec left null.
                case MatchMode.Rec_Import_NoneIncrementCnt:
                case MatchMode.Rec_Import_NoneNoIncrementCnt:
                    return m_Mod.m_MatchRec.m_Mode;

                case MatchMode.Rec_Import_New:
                    // A row that fails the base condition is skipped and counted as ignored.
                    if (this.BaseCondOK() == true)
                    {
                        bool incrementIgnoredCount;

                        // IgnoreRec lets a subclass skip a row and choose whether the skip is
                        // counted.
                        if (this.IgnoreRec(out incrementIgnoredCount) == true)
                        {
                            if (incrementIgnoredCount == true)
                                return MatchMode.Rec_Import_NoneIncrementCnt;
                            else
                                return MatchMode.Rec_Import_NoneNoIncrementCnt;
                        }

                        return MatchMode.Rec_Import_New;
                    }

                    return MatchMode.Rec_Import_NoneIncrementCnt;

                case MatchMode.Rec_Import_Match:
                    if (this.BaseCondOK() == true)
                    {
                        bool incrementIgnoredCount;

                        if (this.IgnoreRec(out incrementIgnoredCount) == true)
                        {
                            if (incrementIgnoredCount == true)
                                return MatchMode.Rec_Import_NoneIncrementCnt;
                            else
                                return MatchMode.Rec_Import_NoneNoIncrementCnt;
                        }

                        object Value;

                        // Suiting GUID patch: a Suiting row whose C_GUID parses and is found in
                        // the patch mapper takes that record directly, before any unique-key
                        // lookup.
                        if (m_Mod.Type_Item.GuidPatchSuiting == true && this.Rid == KwdRid.Suiting &&
                            this._TryParse_Guid(this.AccessFld(KwdFid.C_GUID), out Value) == true &&
                            m_Mod.m_Dict_GuidPatchMapper.TryGetValue((Guid)Value, out MyRecMain_Suiting RecTmp) == true)
                        {
                            Rec = RecTmp;
                            return MatchMode.Rec_Import_Match;
                        }

                        // A key match is accepted only when it is unambiguous on both sides:
                        // exactly one import row and exactly one existing record.
                        if ((object)this.m_UniqueKey1 != (object)MyUniqueKey.m_UniqueKey_NotValid &&
                            m_Mod.TryEnsureTuple(this, DictType.Unique1, this.m_UniqueKey1,
                                out Tuple<MyList<MyKwdRecImp>, MyList<MyRecB>> TupleId1) == true &&
                            TupleId1.Item1.Count == 1 && TupleId1.Item2.Count == 1)
                        {
                            Rec = TupleId1.Item2[0];
                            return MatchMode.Rec_Import_Match;
                        }

                        return MatchMode.Rec_Import_New;
                    }

                    return MatchMode.Rec_Import_NoneIncrementCnt;

                default:
                    // An unexpected module mode shows the debug box and treats the row as an
                    // ignored, counted row.
                    MyEnvironment.ShowDebugMsgBox();
                    return MatchMode.Rec_Import_NoneIncrementCnt;
            }
        }

        /// <summary>
        /// Runs the full match again on every read, including the virtual hooks, and discards the
        /// matched record.
        /// </summary>
        public MatchMode MatchMode
        {
            get { return this.Match_Rec(out MyRecB Rec); }
        }

        /// <summary>
        /// Base hook: every row meets the base condition.
        /// </summary>
        public virtual bool BaseCondOK()
        {
            return true;
        }

        /// <summary>
        /// Base hook: no row is ignored, and the ignored count is not raised.
        /// </summary>
        public virtual bool IgnoreRec(out bool incrementIgnoredCount)
        {
            incrementIgnoredCount = false;
            return false;
        }

        /// <summary>
        /// Registers this row with the module's unique-key handling through Init_Unique.
        /// </summary>
        public virtual void Init()
        {
            this.m_Mod.Init_Unique(this);
        }

        /// <summary>
        /// Translates the field id to a column offset; a negative or too large offset yields an
        /// empty string, e.g. offset 7 on a five-field row gives "".
        /// </summary>
        public static string AccessFld(KwdFid Fid, MyList<string> List_Fld)
        {
            int Off = MyImpExp_KWD.GetKwdFidOff(Fid);

            if (Off >= 0 && Off < List_Fld.Count)
                return List_Fld[Off];

            return string.Empty;
        }
        public static string AccessFld(int Off, MyList<string> List_Fld)
        {
            if (Off >= 0 && Off < List_Fld.Count)
                return List_Fld[Off];

            return string.Empty;
        }

        public string AccessFld(KwdFid Fid)
        {
            return AccessFld(Fid, this.m_List_Fld);
        }
        public string AccessFld(MyKwdInfoFid FidInfo)
        {
            return AccessFld(FidInfo.KwdFid, this.m_List_Fld);
        }
        public string AccessFld(int Off)
        {
            return AccessFld(Off, this.m_List_Fld);
        }

        /// <summary>
        /// May return null when no error or hint was ever added.
        /// </summary>
        public IEnumerable<IMyImpExpErrItem> GetErrors()
        {
            return this.m_List_Err;
        }

        /// <summary>
        /// The first item creates the list; after that an item is added only if no entry with the
        /// same error code and field exists, so repeated analysis does not duplicate findings.
        /// </summary>
        public void Add_Error(MyImpErr_KWD Err)
        {
            if (this.m_List_Err == null)
            {
                this.m_List_Err = new MyList<IMyImpExpErrItem>(Err);
                return;
            }

            if (this.m_List_Err.Exists(x => ((MyImpErr_KWD)x).m_Err == Err.m_Err && ((MyImpErr_KWD)x).m_Fld == Err.m_Fld) == false)
                this.m_List_Err.Add(Err);
        }

        public bool HasErr(Func<IMyImpExpErrItem, bool> predicate)
        {
            if (this.m_List_Err == null)
                return false;

            return this.m_List_Err.Any(predicate);
        }
        /// <summary>
        /// True when any stored item's code is one of the given codes; the casts require every
        /// stored item to be a MyImpErr_KWD.
        /// </summary>
        public bool HasErr(params ImpErrKwd[] Err)
        {
            return this.HasErr(x => Err.Any(y => ((MyImpErr_KWD)x).m_Err == y));
        }
        public bool HasErr(KwdFid Fld)
        {
            return this.HasErr(x => ((MyImpErr_KWD)x).m_Fld == (int)Fld);
        }

        /// <summary>
        /// Null when the row has no list; otherwise the items with a matching code are passed to
        /// MyImpExpErr.Format in slash style.
        /// </summary>
        public string TryGetErrText(params ImpErrKwd[] Err)
        {
            if (this.m_List_Err == null)
                return null;

            return MyImpExpErr.Format(ImpExpErrStrFormat.Slash,
                this.m_List_Err.Where(x => Err.Contains(((MyImpErr_KWD)x).m_Err)).Cast<MyImpErr_KWD>());
        }
        /// <summary>
        /// Same as the code overload, but it selects the items of one field.
        /// </summary>
        public string TryGetErrText(KwdFid Fld)
        {
            if (this.m_List_Err == null)
                return null;

            return MyImpExpErr.Format(ImpExpErrStrFormat.Slash,
                this.m_List_Err.Where(x => ((MyImpErr_KWD)x).m_Fld == (int)Fld).Cast<MyImpErr_KWD>());
        }
        /// <summary>
        /// Limits the field's items to errors.
        /// </summary>
        public string TryGetErrText_OnlyErr(KwdFid Fld)
        {
            if (this.m_List_Err == null)
                return null;

            return MyImpExpErr.Format(ImpExpErrStrFormat.Slash,
                this.m_List_Err.Where(x => ((MyImpErr_KWD)x).m_Fld == (int)Fld && ((MyImpErr_KWD)x).IsError()).Cast<MyImpErr_KWD>());
        }
        /// <summary>
        /// Limits the field's items to hints, i.e. items whose IsError is false.
        /// </summary>
        public string TryGetErrText_OnlyHint(KwdFid Fld)
        {
            if (this.m_List_Err == null)
                return null;

            return MyImpExpErr.Format(ImpExpErrStrFormat.Slash,
                this.m_List_Err.Where(x => ((MyImpErr_KWD)x).m_Fld == (int)Fld && ((MyImpErr_KWD)x).IsError() == false).Cast<MyImpErr_KWD>());
        }

        /// <summary>
        /// The base class cannot create records; Import's null check then stops the row, so a
        /// subclass must override this to allow new records.
        /// </summary>
        public virtual MyRecB New_Rec()
        {
            MyEnvironment.ShowDebugMsgBox();
            return null;
        }

        /// <summary>
        /// An empty value, when allowed, becomes DateTime.MaxValue, which IsDestFldEmpty treats as
        /// the empty marker. Other input must match yyyyMMdd exactly under the invariant culture.
        /// </summary>
        public bool _TryParse_Date(string s, bool EmptyAllowed, out object Value)
        {
            Value = null;

            if (EmptyAllowed && string.IsNullOrWhiteSpace(s))
            {
                Value = System.DateTime.MaxValue;
                return true;
            }

            if (System.DateTime.TryParseExact(s, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime DateTime) == false)
                return false;

            Value = DateTime;
            return true;
        }
        /// <summary>
        /// Same scheme as dates with the exact HHmmss pattern; the date part of the result is not
        /// taken from the input.
        /// </summary>
        public bool _TryParse_Time(string s, bool EmptyAllowed, out object Value)
        {
            Value = null;

            if (EmptyAllowed && string.IsNullOrWhiteSpace(s))
            {
                Value = System.DateTime.MaxValue;
                return true;
            }

            if (System.DateTime.TryParseExact(s, "HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime DateTime) == false)
                return false;

            Value = DateTime;
            return true;
        }
        /// <summary>
        /// No empty allowance: an empty or non-numeric string fails.
        /// </summary>
        public bool _TryParse_Int(string s, out object Value)
        {
            if (int.TryParse(s, out int I) == true)
            {
                Value = I;
                return true;
            }

            Value = null;
            return false;
        }
        /// <summary>
        /// Empty input gives 0 when allowed. Otherwise the number must lie between 0 and 9999999
        /// and is divided by 100, e.g. "1250" becomes 12.5, while "-5" and "10000000" fail.
        /// float.TryParse uses the current culture here.
        /// </summary>
        public bool _TryParse_Float(string s, bool EmptyAllowed, out object Value)
        {
            if (EmptyAllowed && string.IsNullOrWhiteSpace(s))
            {
                Value = 0f;
                return true;
            }

            if (float.TryParse(s, out float F) == true)
            {
                if (F >= 0f && F <= 9999999f)
                {
                    Value = F / 100f;
                    return true;
                }
            }

            Value = null;
            return false;
        }
        public bool _TryParse_Guid(string s, out object Value)
        {
            if (System.Guid.TryParse(s, out Guid Guid) == false)
            {
                Value = null;
                return false;
            }

            Value = Guid;
            return true;
        }
        public bool _TryParse_Bool(string s, bool EmptyAllowed, out object Value)
        {
            Value = null;

            // && binds tighter than ||, so "0" gives false whether or not empty input is allowed;
            // empty input gives false only when allowed.
            if (EmptyAllowed && string.IsNullOrWhiteSpace(s) || s == "0")
            {
                Value = false;
                return true;
            }
            // Only the exact string "1" means true; any other text fails.
            if (s == "1")
            {
                Value = true;
                return true;
            }

            return false;
        }
        /// <summary>
        /// Always reports success; the conversion itself decides what unknown text becomes.
        /// </summary>
        public bool _TryParse_Article(string s, out object Value)
        {
            Value = MyArtItem.Convert_FromKWD(s);
            return true;
        }
        /// <summary>
        /// Delegates to the importer's value map for this field and the file version from the
        /// header.
        /// </summary>
        public bool _TryParse_Map(string s, KwdFid Fid, out object Value)
        {
            if (this.m_Mod.m_Imp.TryMap_Str2Value(Fid, this.Vers, s, out Value) == false)
            {
                Value = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the current stored value for the only-empty overwrite tests. Map, Date, Time and
        /// Guid return null, which IsDestFldEmpty reports as not empty, so only-empty modes never
        /// overwrite those fields.
        /// </summary>
        public virtual object GetDestValue_ForEmptyTest(MyKwdInfoFid Fid, MyRecB Rec)
        {
            MyFldMain FldMain = Fid.GetFld(this.RidNew);

            if (FldMain == null)
            {
                MyEnvironment.ShowDebugMsgBox();
                return null;
            }

            switch (Fid.FldType)
            {
                case FldFlag.T_Str:
                case FldFlag.T_Article:
                case FldFlag.T_Str_Cont:
                    return Rec.GetText_Disp(FldMain);

                case FldFlag.T_Int:
                    return Rec.GetValue<int>(FldMain);

                case FldFlag.T_Map:
                    return null;

                case FldFlag.T_Float:
                    return Rec.GetValue<float>(FldMain);

                case FldFlag.T_Date:
                    return null;

                case FldFlag.T_DateEmpty:
                    return Rec.GetValue<DateTime>(FldMain);

                case FldFlag.T_Time:
                    return null;

                case FldFlag.T_TimeEmpty:
                    return Rec.GetValue<DateTime>(FldMain);

                case FldFlag.T_Guid:
                    return null;
            }

            MyEnvironment.ShowDebugMsgBox();
            return false;
        }
        /// <summary>
        /// A field is empty when the string has length 0, the int or float is 0, or the empty-date
        /// or empty-time field holds DateTime.MaxValue. Any import mode other than the three
        /// standard ones shows the debug box and reports not empty.
        /// </summary>
        private bool IsDestFldEmpty(MyKwdInfoFid Fid, MyRecB Rec)
        {
            object Value = this.GetDestValue_ForEmptyTest(Fid, Rec);
            if (Value == null)
                return false;

            switch (Fid.ImpMode)
            {
                case FldFlag.I_Std:
                case FldFlag.I_Std_Mech:
                case FldFlag.I_Std_Elec:
                    switch (Fid.FldType)
                    {
                        case FldFlag.T_Str:
                        case FldFlag.T_Article:
                        case FldFlag.T_Str_Cont:
                            if (!(Value is string S))
                            {
                                MyEnvironment.ShowDebugMsgBox();
                                return false;
                            }

                            return S.Length == 0;

                        case FldFlag.T_Int:
                            if (Value.GetType() != typeof(int)) { MyEnvironment.ShowDebugMsgBox(); return false; }
                            return (int)Value == 0;

                        case FldFlag.T_Map:
                            return false;

                        case FldFlag.T_Float:
                            if (Value.GetType() != typeof(float)) { MyEnvironment.ShowDebugMsgBox(); return false; }
                            return (float)Value == 0f;

                        case FldFlag.T_Date:
                            return false;

                        case FldFlag.T_DateEmpty:
                            if (Value.GetType() != typeof(DateTime)) { MyEnvironment.ShowDebugMsgBox(); return false; }
                            return (DateTime)Value == DateTime.MaxValue;

                        case FldFlag.T_Time:
                            return false;

                        case FldFlag.T_TimeEmpty:
                            if (Value.GetType() != typeof(DateTime)) { MyEnvironment.ShowDebugMsgBox(); return false; }
                            return (DateTime)Value == DateTime.MaxValue;

                        case FldFlag.T_Guid:
                            return false;
                    }

                    break;

                default:
                    MyEnvironment.ShowDebugMsgBox();
                    return false;
            }

            MyEnvironment.ShowDebugMsgBox();
            return false;
        }

        /// <summary>
        /// Applies the row to the database after matching: skipped rows return at once, new rows
        /// get a record from New_Rec, and matched rows reuse the record Match_Rec returned.
        /// </summary>
        public void Import(MyList<MyKwdInfoFid> listFldInfo)
        {
            // Writes straight into m_Rec, so a skipped row leaves it null.
            MatchMode Match = this.Match_Rec(out this.m_Rec);

            switch (Match)
            {
                case MatchMode.Rec_Import_New:
                    this.m_Rec = this.New_Rec();
                    // A new record shares the match branch; the inner switch below tells the two
                    // apart by Match.
                    goto case MatchMode.Rec_Import_Match;

                case MatchMode.Rec_Import_NoneIncrementCnt:
                case MatchMode.Rec_Import_NoneNoIncrementCnt:
                    return;

                case MatchMode.Rec_Import_Match:
                    if (this.m_Rec == null)
                    {
                        MyEnvironment.ShowDebugMsgBox();
                        return;
                    }

                    MatchMode Mode;

                    switch (Match)
                    {
                        case MatchMode.Rec_Import_Match:
                            Mode = this.m_Mod.m_MatchFld.m_Mode;
                            break;

                        case MatchMode.Rec_Import_New:
                            // A freshly created record takes every convertible field regardless of
                            // the module's field mode.
                            Mode = MatchMode.Fld_OverWrite_All;
                            break;

                        default:
                            MyEnvironment.ShowDebugMsgBox();
                            return;
                    }

                    // In this mode a matched record is left untouched, including its import date.
                    if (Mode == MatchMode.Fld_OverWrite_None)
                        return;

                    DataBase.TblID_Main TblId = this.m_Rec.m_Tbl.p_TblID;

                    // The Suiting table has its own import-date field; other tables expose theirs
                    // through MyTblMain.
                    if (TblId == DataBase.TblID_Main.Suiting)
                        this.m_Rec.SetValue(DataBase.FldID_Main.Suiting_ImportDate, this.m_Mod.m_Imp.m_Date);
                    else
                        this.m_Rec.SetValue(((DataBase.MyTblMain)(object)this.m_Rec.m_Tbl).p_Fld_ImportDate, this.m_Mod.m_Imp.m_Date);

                    // With the SetProtected header flag, LockSys, Cyl and Key records are always
                    // protected, and Suiting records only when their object type is neither
                    // MkSuiting nor MkSuitingClon.
                    if (this.m_Mod.Hdr.m_Type.IsFlagSet(ImpExpFlag.SetProtected))
                    {
                        if (this.m_Rec is DataBase.IMyRecMain_Protect Rec)
                        {
                            bool Set = false;
                            switch (TblId)
                            {
                                case DataBase.TblID_Main.LockSys:
                                case DataBase.TblID_Main.Cyl:
                                case DataBase.TblID_Main.Key:
                                    Set = true;
                                    break;

                                case DataBase.TblID_Main.Suiting:
                                    if (this.m_Rec is DataBase.MyRecMain_Suiting Suiting)
                                    {
                                        StuObjType ObjType = Suiting.p_ObjType;
                                        if (ObjType != StuObjType.MkSuiting && ObjType != StuObjType.MkSuitingClon)
                                            Set = true;
                                    }
                                    break;
                            }

                            if (Set == true)
                                Rec.SetProtectType(ProtectType.Protected);
                        }
                    }

                    // Every given field is processed here; unlike Analyse, this loop does not
                    // filter out I_Never fields.
                    foreach (MyKwdInfoFid i in listFldInfo)
                        this.AnalyseOrUpdate(AnalyseMode.Update, i, Match, Mode, this.m_Rec);

                    // A newly created record is handed to the module's unique-key registration
                    // once its fields are set.
                    if (Match == MatchMode.Rec_Import_New)
                        this.m_Mod.Init_Unique(this.m_Rec);
                    break;

                default:
                    MyEnvironment.ShowDebugMsgBox();
                    return;
            }
        }

        /// <summary>
        /// Base hook: reports no connection made.
        /// </summary>
        public virtual bool Connect()
        {
            return false;
        }

        /// <summary>
        /// Writes one converted value according to the field match mode; a null value is rejected
        /// with the debug box.
        /// </summary>
        public void Update_Fld(MyKwdInfoFid Fid, MatchMode Rec_Match, MatchMode Fld_Match, MyRecB Rec, object Value)
        {
            if (Value == null)
            {
                MyEnvironment.ShowDebugMsgBox();
                return;
            }

            // X_Never_Upd only protects existing matched records; new records still receive the
            // value.
            if (Rec_Match == MatchMode.Rec_Import_Match && Fid.IsFlagSet(FldFlag.X_Never_Upd) == true)
            {
                return;
            }

            // Fields in the force-overwrite set are always written, whatever the module mode.
            if (this.m_Mod.Type_Item.m_Hash_ImpForceOverwriteFld != null && this.m_Mod.Type_Item.m_Hash_ImpForceOverwriteFld.Contains(Fid.KwdFid) == true)
            {
                Fld_Match = MatchMode.Fld_OverWrite_All;
            }

            switch (Fld_Match)
            {
                // Writes every field except article fields.
                case MatchMode.Fld_OverWrite_All_KeyCyl_ArticleNever:
                    if (Fid.FldType != FldFlag.T_Article)
                        goto case MatchMode.Fld_OverWrite_All;
                    break;

                case MatchMode.Fld_OverWrite_OnlyEmpty:
                    if (this.IsDestFldEmpty(Fid, Rec) == true)
                        goto case MatchMode.Fld_OverWrite_All;
                    break;

                // Non-article fields are written only when empty; article fields never are.
                case MatchMode.Fld_OverWrite_OnlyEmpty_KeyCyl_ArticleNever:
                    if (Fid.FldType != FldFlag.T_Article)
                    {
                        if (this.IsDestFldEmpty(Fid, Rec) == true)
                            goto case MatchMode.Fld_OverWrite_All;
                    }
                    break;

                // Article fields are always written; others only when empty. Example: an int field
                // holding 0 is overwritten, one holding 5 is kept.
                case MatchMode.Fld_OverWrite_OnlyEmpty_KeyCyl_ArticleAlways:
                    if (Fid.FldType == FldFlag.T_Article || this.IsDestFldEmpty(Fid, Rec) == true)
                        goto case MatchMode.Fld_OverWrite_All;
                    break;

                case MatchMode.Fld_OverWrite_None:
                    break;

                case MatchMode.Fld_OverWrite_All:
                    this.SetValue(Fid, Rec_Match, Rec, Value);
                    break;

                default:
                    MyEnvironment.ShowDebugMsgBox();
                    break;
            }
        }

        /// <summary>
        /// Resolves the destination field through RidNew and stores the value; a missing field
        /// mapping shows the debug box and writes nothing.
        /// </summary>
        public virtual void SetValue(MyKwdInfoFid Fid, MatchMode Rec_Match, MyRecB Rec, object Value)
        {
            MyFldMain FldMain = Fid.GetFld(this.RidNew);

            if (FldMain == null)
            {
                MyEnvironment.ShowDebugMsgBox();
                return;
            }

            Rec.SetValue(FldMain, Value);
        }

        /// <summary>
        /// Converts raw text by field type. Strings pass through unchanged, and floats always
        /// accept empty input as 0.
        /// </summary>
        public bool TryConvert(string s, MyKwdInfoFid Fid, out object Value)
        {
            Value = null;

            switch (Fid.FldType)
            {
                case FldFlag.T_Str:
                case FldFlag.T_Str_Cont:
                    Value = s;
                    return true;

                case FldFlag.T_Article:
                    return this._TryParse_Article(s, out Value);

                case FldFlag.T_Map:
                    return this._TryParse_Map(s, Fid.KwdFid, out Value);

                case FldFlag.T_Date:
                case FldFlag.T_DateEmpty:
                    return this._TryParse_Date(s, Fid.FldType == FldFlag.T_DateEmpty, out Value);

                case FldFlag.T_Time:
                case FldFlag.T_TimeEmpty:
                    return this._TryParse_Time(s, Fid.FldType == FldFlag.T_TimeEmpty, out Value);

                case FldFlag.T_Int:
                    return this._TryParse_Int(s, out Value);

                case FldFlag.T_Float:
                    return this._TryParse_Float(s, true, out Value);

                case FldFlag.T_Guid:
                    return this._TryParse_Guid(s, out Value);

                case FldFlag.T_Bool_Empty:
                    return this._TryParse_Bool(s, true, out Value);
            }

            MyEnvironment.ShowDebugMsgBox();
            return false;
        }

        /// <summary>
        /// For convertible types, Analyse mode records a Hint_Fld when conversion fails, and Update
        /// mode writes only values that converted. A bad field therefore leaves the destination
        /// unchanged.
        /// </summary>
        public virtual void AnalyseOrUpdate(AnalyseMode Mode, MyKwdInfoFid Fid, MatchMode Rec_Match, MatchMode Fld_Match, MyRecB Rec)
        {
            string s = this.AccessFld(Fid);
            MyFldMain FldMain = Fid.GetFld(this.RidNew);

            switch (Fid.FldType)
            {
                case FldFlag.T_Str:
                case FldFlag.T_Str_Cont:
                case FldFlag.T_Article:
                case FldFlag.T_Int:
                case FldFlag.T_Map:
                case FldFlag.T_Float:
                case FldFlag.T_Date:
                case FldFlag.T_DateEmpty:
                case FldFlag.T_Time:
                case FldFlag.T_TimeEmpty:
                    bool Ok = this.TryConvert(s, Fid, out object Value);
                    switch (Mode)
                    {
                        case AnalyseMode.Analyse:
                            if (Ok == false)
                                this.Add_Error(new MyImpErr_KWD(ImpErrKwd.Hint_Fld, Fid.KwdFid));
                            break;

                        case AnalyseMode.Update:
                            if (Ok == true)
                                this.Update_Fld(Fid, Rec_Match, Fld_Match, Rec, Value);
                            break;
                    }

                    break;

                // GUID fields are processed only when flagged X_BaseGuid. Blank or unparseable
                // text gives a hint in Analyse mode, and a parsed value is looked up in the
                // module's GUID dictionary.
                case FldFlag.T_Guid:
                    if (Fid.IsFlagSet(FldFlag.X_BaseGuid) == true)
                    {
                        if (string.IsNullOrWhiteSpace(s))
                        {
                            if (Mode == AnalyseMode.Analyse)
                                this.Add_Error(new MyImpErr_KWD(ImpErrKwd.Hint_Fld, Fid.KwdFid));
                        }
                        else
                        {
                            if (this._TryParse_Guid(s, out Value) == true)
                            {
                                if (this.m_Mod.TryGetDict(this, DictType.Guid,
                                    out MyDictionary<object, Tuple<MyList<MyKwdRecImp>, MyList<MyRecB>>> Dict) == true)
                                {
                                    if (Dict.TryGetValue((Guid)Value, out Tuple<MyList<MyKwdRecImp>, MyList<MyRecB>> Tuple) == true)
                                    {
                                        // A GUID unique among import rows is written only when a
                                        // new record is created and either no existing record
                                        // carries it or the module is Epos.
                                        if (Tuple.Item1.Count == 1)
                                        {
                                            if (Mode == AnalyseMode.Update && Rec_Match == MatchMode.Rec_Import_New &&
                                                (Tuple.Item2.Count == 0 || this.m_Mod.m_Info.m_Rid == KwdRid.Epos))
                                            {
                                                Rec.SetValue(FldMain, (Guid)Value);
                                            }
                                        }
                                        else
                                        {
                                            // A GUID shared by several import rows is an error
                                            // outside Epos; for Epos, Update writes it anyway.
                                            switch (Mode)
                                            {
                                                case AnalyseMode.Analyse:
                                                    if (this.m_Mod.m_Info.m_Rid != KwdRid.Epos)
                                                        this.Add_Error(new MyImpErr_KWD(ImpErrKwd.Err_IdFld_Dupplicate, Fid.KwdFid));
                                                    break;

                                                case AnalyseMode.Update:
                                                    if (this.m_Mod.m_Info.m_Rid == KwdRid.Epos)
                                                        Rec.SetValue(FldMain, (Guid)Value);
                                                    break;
                                            }
                                        }
                                    }
                                }
                                else
                                    MyEnvironment.ShowDebugMsgBox();
                            }
                            else
                            {
                                if (Mode == AnalyseMode.Analyse)
                                    this.Add_Error(new MyImpErr_KWD(ImpErrKwd.Hint_Fld, Fid.KwdFid));
                            }
                        }
                    }
                    else
                        MyEnvironment.ShowDebugMsgBox();
                    break;

                // Reference fields take no action in this method.
                case FldFlag.T_Ref_Base1:
                case FldFlag.T_Ref_Base2:
                case FldFlag.T_Ref_FK:
                    break;

                default:
                    MyEnvironment.ShowDebugMsgBox();
                    break;
            }
        }
        /// <summary>
        /// Skips fields flagged I_Never and passes Unknown match modes with a null record, which
        /// the Analyse branches never read.
        /// </summary>
        public void Analyse(MyList<MyKwdInfoFid> List_Fld)
        {
            foreach (MyKwdInfoFid i in List_Fld.Where(x => x.IsFlagSet(FldFlag.I_Never) == false))
                this.AnalyseOrUpdate(AnalyseMode.Analyse, i, MatchMode.Unknown, MatchMode.Unknown, null);
        }

        /// <summary>
        /// Shows the raw text of the column; the first stored item whose field offset equals the
        /// column marks the cell as Error with Err_MuteIfNormal, whatever its error code.
        /// </summary>
        public CommonControls.MyCellInfo GetCellInfo(int ColID)
        {
            IEnumerable<IMyImpExpErrItem> ErrItem = this.GetErrors();

            string Text = this.AccessFld(ColID);

            if (ErrItem != null)
            {
                foreach (MyImpErr_KWD ErrTmp in ErrItem)
                {
                    if (MyImpExp_KWD.GetOff(ErrTmp.m_Fld) == ColID)
                    {
                        switch (ErrTmp.m_Err)
                        {
                            default:
                                return new CommonControls.MyCellInfo(Text, CommonControls.CellInfoFlag.Error | CommonControls.CellInfoFlag.Err_MuteIfNormal);
                        }
                    }
                }
            }

            return new CommonControls.MyCellInfo(Text);
        }
    }
}
