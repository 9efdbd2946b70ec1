/*
 * Imports one record kind of a keyword file and matches its rows against the database. AddRec
 * turns each parsed row into a typed import record in m_List_Rec. Init prepares the ID, record,
 * field and connection matchers from the header. Analyse loads the existing database rows into
 * m_Dict_Unique alongside the import rows, runs each row's analysis and tallies new, matched and
 * ignored counts into a status. Import then writes, links or skips each row, either directly or
 * through the parent's batch writer. Modules find each other through the parent import's kind and
 * table dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonControls;
using CommonClasses;
using KeyMagic.Threading;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources {
    /// <summary>
    /// One import module per record kind (KwdRid) inside a parent MyKwdImp, holding that kind's
    /// rows, matchers, uniqueness indexes and analyse/import counters.
    /// </summary>
    public class MyKwdModImp: MyKwdMod {
        public MyKwdImp m_Imp;
        /// <summary>
        /// Import rows of this module in file order, appended by AddRec; Analyse and Import both
        /// walk this list in that order.
        /// </summary>
        public MyList<MyKwdRecImp> m_List_Rec;
        public MyKwdImp_IdInfo m_IdInfo;
        public MyKwdModImp_MatchRec m_MatchRec;
        public MyKwdModImp_MatchFld m_MatchFld;
        /// <summary>
        /// One connection matcher per module that handles one of this kind's foreign tables, built
        /// in the constructor and sorted in Init.
        /// </summary>
        public MyList<MyKwdModImp_MatchCon> m_List_MatchCon;
        /// <summary>
        /// The *_Import counters are raised only by Import and the *_Analyse counters only by
        /// _Analyse; the constructor sets all six to zero.
        /// </summary>
        public int m_Cnt_Match_Import;
        public int m_Cnt_New_Import;
        public int m_Cnt_Ignore_Import;
        public int m_Cnt_Match_Analyse;
        public int m_Cnt_New_Analyse;
        public int m_Cnt_Ignore_Analyse;
        public KwdModImpStatus m_Status;
        /// <summary>
        /// Three-level uniqueness index: record kind, then key type (ID column, C_Unique column or
        /// GUID), then key value, mapping to a pair of import rows (Item1) and database rows
        /// (Item2) that share the key. Only kinds created by InitDict have slots. A key whose pair
        /// holds one import row and one database row is a one-to-one match.
        /// </summary>
        public MyDictionary<KwdRid, MyDictionary<DictType, MyDictionary<object, Tuple<MyList<MyKwdRecImp>, MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>>>>> m_Dict_Unique;
        public MyDictionary<Tuple<DateTime, String>, MyRecMain_Order> m_Dict_ConnectOrderPatch;
        /// <summary>
        /// Maps a suiting GUID from the file that has no database row to the single database
        /// suiting with the same unique text, lock system and suiting type; filled near the end of
        /// _Analyse.
        /// </summary>
        public MyDictionary<Guid, MyRecMain_Suiting> m_Dict_GuidPatchMapper;
        /// <summary>
        /// Hdr and Vers both read m_Imp.m_Rec_Header, which AddRec on the Header module sets from
        /// the first header row.
        /// </summary>
        public MyKwdRecImp_Header Hdr { get { return m_Imp.m_Rec_Header; } }
        public ImpExpVers Vers { get { return m_Imp.m_Rec_Header.m_Vers; } }

        public MyImpExpTypeItem Type_Item { get { return m_Imp.Type_Item; } }
        public MyDlgData_Import m_DlgData;

        /// <summary>
        /// Sum of the three analyse counters, e.g. 5 new + 3 matched + 2 ignored = 10. Rows in
        /// Rec_Import_NoneNoIncrementCnt mode raise no counter, so this can be smaller than
        /// m_List_Rec.Count.
        /// </summary>
        public int CntAnalyse { get { return (m_Cnt_New_Analyse + m_Cnt_Match_Analyse + m_Cnt_Ignore_Analyse); } }
        public int CntImport { get { return (m_Cnt_New_Import + m_Cnt_Match_Import + m_Cnt_Ignore_Import); } }

        #region Init

        /// <summary>
        /// m_Imp must be assigned before GetModule_Foreign runs, because that lookup goes through
        /// m_Imp.m_Dict_Tbl2ModImp. Only modules already registered there at this point get a
        /// connection matcher.
        /// </summary>
        public MyKwdModImp(MyKwdImp Imp, KwdRid Rid, MyDlgData_Import dlgData): base(Imp, Rid) {
            m_DlgData = dlgData;
            m_Imp = Imp;
            m_List_Rec = new MyList<MyKwdRecImp>();
            // m_Info is set by the base constructor, so its ID field is already known here.
            m_IdInfo = new MyKwdImp_IdInfo(this, m_Info.m_HdrID);
            m_MatchRec = new MyKwdModImp_MatchRec(this);
            m_MatchFld = new MyKwdModImp_MatchFld(this);
            m_List_MatchCon = new MyList<MyKwdModImp_MatchCon>();
            foreach(MyKwdModImp Mod in GetModule_Foreign()) {
                m_List_MatchCon.Add(new MyKwdModImp_MatchCon(this, Mod));
            }
            m_Dict_Unique = new MyDictionary<KwdRid, MyDictionary<DictType, MyDictionary<object, Tuple<MyList<MyKwdRecImp>, MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>>>>>();
            m_Dict_ConnectOrderPatch = null;
            m_Dict_GuidPatchMapper = null;
            // Journal rows are indexed under their sub-kind (RidNew), and database rows from the
            // three journal tables resolve to those sub-kinds in _GetKwdRid. The journal module
            // therefore gets slots for JourKey, JourCyl and JourOrd, and none for Journal itself.
            if(Rid == KwdRid.Journal) {
                InitDict(KwdRid.JourKey, KwdRid.JourCyl, KwdRid.JourOrd);
            } else {
                InitDict(Rid);
            }
            m_Cnt_Match_Analyse = m_Cnt_Ignore_Analyse = m_Cnt_New_Analyse
                  = m_Cnt_Match_Import = m_Cnt_Ignore_Import = m_Cnt_New_Import = 0;
            m_Status = KwdModImpStatus.None;
        }

        /// <summary>
        /// Creates an empty key dictionary for every DictType value under each given kind. Existing
        /// entries are kept, so a kind passed twice is not reset.
        /// </summary>
        private void InitDict(params KwdRid[] ra) {
            foreach (KwdRid R in ra) {
                MyDictionary<DictType, MyDictionary<object, Tuple<MyList<MyKwdRecImp>, MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>>>> uniqueRid;
                if (!m_Dict_Unique.TryGetValue(R, out uniqueRid)) {
                    uniqueRid = new MyDictionary<DictType, MyDictionary<object, Tuple<MyList<MyKwdRecImp>, MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>>>>();
                    m_Dict_Unique.Add(R, uniqueRid);
                }
                foreach (DictType t in MyTools.GetEnumValues<DictType>()) {
                    MyDictionary<object, Tuple<MyList<MyKwdRecImp>, MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>>> dict;
                    if (!uniqueRid.TryGetValue(t, out dict)) {
                        dict = new MyDictionary<object, Tuple<MyList<MyKwdRecImp>, MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>>>();
                        uniqueRid.Add(t, dict);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false with dict null when the kind has no slot, e.g. JourCyl asked on a
        /// non-journal module.
        /// </summary>
        private bool _TryGetDict(KwdRid rid, DictType type, out MyDictionary<object, Tuple<MyList<MyKwdRecImp>, MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>>> dict) {
            MyDictionary<DictType, MyDictionary<object, Tuple<MyList<MyKwdRecImp>, MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>>>> dictUnique;
            if (m_Dict_Unique.TryGetValue(rid, out dictUnique) && dictUnique.TryGetValue(type, out dict)) {
                return true;
            }
            dict = null;
            return false;
        }

        private KwdRid _GetKwdRid(MyKwdModImp Mod) {
            return Mod.KwdRid;
        }

        /// <summary>
        /// Import rows are indexed by RidNew, so a journal row lands in the index of its sub-kind.
        /// </summary>
        private KwdRid _GetKwdRid(MyKwdRecImp Rec) {
            return Rec.RidNew;
        }

        /// <summary>
        /// Database rows from the three journal tables map to their sub-kinds. A row from any other
        /// table maps to this module's own kind.
        /// </summary>
        private KwdRid _GetKwdRid(MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec) {
            switch (Rec.p_TblID) {
            case TblID_Main.JourKey: return KwdRid.JourKey;
            case TblID_Main.JourCyl: return KwdRid.JourCyl;
            case TblID_Main.JourOrd: return KwdRid.JourOrd;
            default: return KwdRid;
            }
        }

        /// <summary>
        /// These overloads differ only in how the kind is taken: from a module, from an import
        /// row's RidNew, given directly, or from a database row's table.
        /// </summary>
        public bool TryGetDict(MyKwdModImp Mod, DictType type, out MyDictionary<object, Tuple<MyList<MyKwdRecImp>, MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>>> dict) {
            return _TryGetDict(_GetKwdRid(Mod), type, out dict);
        }

        public bool TryGetDict(MyKwdRecImp Rec, DictType type, out MyDictionary<object, Tuple<MyList<MyKwdRecImp>, MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>>> dict) {
            return _TryGetDict(_GetKwdRid(Rec), type, out dict);
        }

        public bool TryGetDict(KwdRid rid, DictType type, out MyDictionary<object, Tuple<MyList<MyKwdRecImp>, MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>>> dict) {
            return _TryGetDict(rid, type, out dict);
        }

        public bool TryGetDict(MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec, DictType type, out MyDictionary<object, Tuple<MyList<MyKwdRecImp>, MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>>> dict) {
            return _TryGetDict(_GetKwdRid(Rec), type, out dict);
        }


        /// <summary>
        /// Get-or-create for one key. If the kind/type index exists but the key is absent, an empty
        /// pair of lists is stored and returned. The result is false, with tu null, only when the
        /// index itself is missing.
        /// </summary>
        private bool _TryEnsureTuple(KwdRid rid, DictType type, object key, out Tuple<MyList<MyKwdRecImp>, MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>> tu) {
            tu = null;
            MyDictionary<object, Tuple<MyList<MyKwdRecImp>, MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>>> dict;
            if (!_TryGetDict(rid, type, out dict)) {
                return false;
            }
            if (!dict.TryGetValue(key, out tu)) {
                tu = new Tuple<MyList<MyKwdRecImp>, MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>>(
                                  new MyList<MyKwdRecImp>(),
                                  new MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>()
                               );
                dict.Add(key, tu);
            }
            return true;
        }

        public bool TryEnsureTuple(MyKwdModImp Mod, DictType type, object key, out Tuple<MyList<MyKwdRecImp>, MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>> tu) {
            return _TryEnsureTuple(_GetKwdRid(Mod), type, key, out tu);
        }

        public bool TryEnsureTuple(MyKwdRecImp Rec, DictType type, object key, out Tuple<MyList<MyKwdRecImp>, MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>> tu) {
            return _TryEnsureTuple(_GetKwdRid(Rec), type, key, out tu);
        }

        public bool TryEnsureTuple(MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec, DictType type, object key, out Tuple<MyList<MyKwdRecImp>, MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>> tu) {
            return _TryEnsureTuple(_GetKwdRid(Rec), type, key, out tu);
        }

        /// <summary>
        /// Picks the culture string ID shown in a match-mode combo box. The four "none" modes share
        /// StrID.No. A mode not listed leaves strID null and passes null to MyCult.GetStr_Obj.
        /// </summary>
        public string GetModeText_ComboBox(MatchMode Mode) {
            object strID = null;
            switch (Mode) {
            case MatchMode.Rec_Import_NoneIncrementCnt:
            case MatchMode.Rec_Import_NoneNoIncrementCnt:
            case MatchMode.Fld_OverWrite_None:
            case MatchMode.Con_Match_None:
                strID = StrID.No;
                break;
            case MatchMode.Rec_Import_New:
                strID = StrID.Yes_NoSynch;
                break;
            case MatchMode.Rec_Import_New_KeyCyl_IgnoreZero:
                strID = StrID.Yes_NoSynch_IgnoreZero;
                break;
            case MatchMode.Rec_Import_Match:
                strID = StrID.Yes_Synch;
                break;
            case MatchMode.Rec_Import_Match_KeyCyl_IgnoreZero:
                strID = StrID.Yes_Synch_IgnoreZero;
                break;
            case MatchMode.Fld_OverWrite_All:
                strID = StrID.Yes_All;
                break;
            case MatchMode.Fld_OverWrite_All_KeyCyl_ArticleNever:
                strID = StrID.Yes_All_ArticleNever;
                break;
            case MatchMode.Fld_OverWrite_OnlyEmpty:
                strID = StrID.Yes_OnlyEmpty;
                break;
            case MatchMode.Fld_OverWrite_OnlyEmpty_KeyCyl_ArticleNever:
                strID = StrID.Yes_OnlyEmpty_ArticleNever;
                break;
            case MatchMode.Fld_OverWrite_OnlyEmpty_KeyCyl_ArticleAlways:
                strID = StrID.Yes_OnlyEmpty_ArticleAlways;
                break;
            case MatchMode.Con_Match_All:
                strID = StrID.Yes_Always;
                break;
            case MatchMode.Con_Match_AllExisting:
                strID = StrID.Yes;
                break;
            }
            return MyCult.GetStr_Obj(strID);
        }

        /// <summary>
        /// Reads Hdr, so it needs the header row to have been added first. The ID column is taken
        /// from the header only when this kind has a known ID header field.
        /// </summary>
        public void Init() {
            if (m_IdInfo.m_HdrID != KwdFid.Unknown) {
                m_IdInfo.Init(Hdr.AccessFld(m_IdInfo.m_HdrID));
            }
            m_MatchRec.Init();
            m_MatchFld.Init();
            foreach (MyKwdModImp_MatchCon MC in m_List_MatchCon) {
                MC.Init();
            }
            // Connection matchers are sorted by their target module's order, and only when the
            // header carries a type.
            if (Hdr.m_Type != null) {
                m_List_MatchCon.SortExt(new MyComparer_WithDelegate<MyKwdModImp_MatchCon>((A, B) => A.m_Mod.CompareTo(B.m_Mod)));
            }
        }

        /// <summary>
        /// True only if every listed kind has a module in the parent and that module has an ID
        /// column. An empty argument list yields true.
        /// </summary>
        public bool HasID(params KwdRid[] Rid) {
            foreach (KwdRid R in Rid) {
                MyKwdModImp Mod;
                if (!m_Imp.m_Dict_Rid2ModImp.TryGetValue(R, out Mod) || !Mod.m_IdInfo.HasID) {
                    return false;
                }
            }
            return true;
        }

        public bool HasRec_Src { get { return m_List_Rec.Count > 0; } }

        /// <summary>
        /// Tells whether this kind's existing database rows must be loaded during analysis. The
        /// listed kinds never load. Any other kind loads when it has import rows, or when another
        /// module with import rows has a connection matcher aimed at this kind. For example, an
        /// empty Order module still loads if Pers rows connect to Order.
        /// </summary>
        public bool LoadDestRequired {
            get {
                switch (KwdRid) {
                    case KwdRid.Header:
                    case KwdRid.KeySuiting:
                    case KwdRid.CylSuiting:
                    case KwdRid.MechFunc:
                    case KwdRid.Conn_Pers_Ord:
                    case KwdRid.Ignored:
                        return false;
                    default:
                        if (HasRec_Src) {
                            return true;
                        }
                        foreach (MyKwdModImp Mod in m_Imp.m_Dict_Rid2ModImp.p_List.Where(x => x.HasRec_Src)) {
                            if (Mod.m_List_MatchCon.Any(x => x.m_Mod.KwdRid == KwdRid)) {
                                return true;
                            }
                        }
                        return false;
                }
            }
        }

        /// <summary>
        /// Builds the index key for one cell text of an import row, or returns null when no key can
        /// be made. Unique1 keys on the ID column. Unique2 exists only for suitings. Guid keys are
        /// the parsed GUID itself. Any other type throws.
        /// </summary>
        public object GetUniqueKey(DictType type, MyKwdRecImp Rec, String unique) {
            object ret;
            switch(type) {
                case DictType.Unique1:
                    object uniqueObj;
                    // The conversion only checks that the text is valid for the ID field. The key
                    // below is built from the original text, not from uniqueObj.
                    if(!Rec.TryConvert(unique, m_IdInfo.m_FldInfo, out uniqueObj)) {
                        return null;
                    }
                    switch(this.KwdRid) {
                        // A suiting's ID is unique only together with its lock system and suiting
                        // type, so all three go into the key. Rows failing BaseCondOK get no key.
                        case KwdRid.Suiting:
                            MyKwdRecImp_Suiting RecSui = (MyKwdRecImp_Suiting)Rec;
                            if(!RecSui.BaseCondOK()) {
                                return null;
                            }
                            return MyUniqueKey.New(this.KwdRid, unique, RecSui.m_FK_LockSys.m_Str, RecSui.m_SuitingType.m_Value);
                        case KwdRid.Epos:
                            MyKwdRecImp_Epos RecEpos = (MyKwdRecImp_Epos)Rec;
                            if(!RecEpos.BaseCondOK()) {
                                return null;
                            }
                            // For Epos the lock system text joins the ID, and the suiting type is
                            // fixed to Undefined.
                            return MyUniqueKey.New(this.KwdRid, unique, RecEpos.m_FK_LockSys.m_Str, SuitingType.Undefined);
                        default:
                            // Other kinds use the ID text alone, with an empty lock system, so
                            // equal IDs in one kind always collide.
                            return MyUniqueKey.New(KwdRid, unique, "", SuitingType.Undefined);
                    }
                case DictType.Unique2:
                    if(this.KwdRid != KwdRid.Suiting) {
                        return null;
                    }
                    MyKwdRecImp_Suiting RecSui2 = (MyKwdRecImp_Suiting)Rec;
                    if(!RecSui2.BaseCondOK()) {
                        return null;
                    }
                    return MyUniqueKey.New(this.KwdRid, unique, RecSui2.m_FK_LockSys.m_Str, RecSui2.m_SuitingType.m_Value);
                case DictType.Guid:
                    if(!Rec._TryParse_Guid(unique, out ret)) {
                        return null;
                    }
                    return ret;
                default:
                    throw new Exception();
            }
        }

        /// <summary>
        /// Indexes one import row under up to three keys: its ID column (only if this module has
        /// one), its C_Unique column and this kind's GUID column. A key is skipped when its field
        /// is Unknown, its text is blank or GetUniqueKey returns null.
        /// </summary>
        public void Init_Unique(MyKwdRecImp Rec) {
            foreach(Tuple<DictType, KwdFid> t in new Tuple<DictType, KwdFid>[] {
                Tuple.Create(DictType.Unique1, m_IdInfo.HasID ? m_IdInfo.m_FldInfo.KwdFid : KwdFid.Unknown),
                Tuple.Create(DictType.Unique2, KwdFid.C_Unique),
                Tuple.Create(DictType.Guid, m_Info.m_Guid),
            }) {
                if(t.Item2 != KwdFid.Unknown) {
                    string text = Rec.AccessFld(t.Item2);
                    if(!String.IsNullOrWhiteSpace(text)) {
                        object unique = GetUniqueKey(t.Item1, Rec, text);
                        if(unique != null) {
                            Tuple<MyList<MyKwdRecImp>, MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>> tu;
                            if(TryEnsureTuple(Rec, t.Item1, unique, out tu)) {
                                tu.Item1.Add(Rec);
                                // On each collision, every row already under the key gets a
                                // duplicate error, including rows marked before. With three rows
                                // sharing an ID, the second row marks rows 1 and 2, and the third
                                // marks rows 1, 2 and 3. Row 1 thus ends with two errors.
                                if(tu.Item1.Count > 1) {
                                    if(t.Item1 != DictType.Unique1 || this.KwdRid != KwdRid.Epos) { //First column is allowed to be Dupicated in Epos
                                        foreach(MyKwdRecImp R in tu.Item1) {
                                            R.Add_Error(new MyImpErr_KWD(ImpErrKwd.Err_IdFld_Dupplicate, t.Item2));
                                        }
                                    }
                                }
                            }
                            // The row keeps its ID key even if the index slot was missing, so
                            // later matching can use it without looking it up again.
                            if (t.Item1 == DictType.Unique1) {
                                Rec.m_UniqueKey1 = (MyUniqueKey)unique;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Database-side counterpart of the Unique1 key, built from displayed field text so it can
        /// compare with the key of an import row. It returns the NotValid sentinel when this kind
        /// has no ID column, the field is missing or the text is blank. For Suiting and Epos it
        /// also returns NotValid when the lock system module, its ID field or its text is missing.
        /// </summary>
        public MyUniqueKey GetUniqueKey1(MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec) {
            if(!m_IdInfo.HasID) {
                return MyUniqueKey.m_UniqueKey_NotValid;
            }
            KwdRid Rid;
            // A journal module looks up the ID field defined for JourKey, whatever journal table
            // the row comes from.
            if(this.KwdRid == KwdRid.Journal) {
                Rid = KwdRid.JourKey;
            } else {
                Rid = this.KwdRid;
            }
            MyFldMain Fld = m_IdInfo.m_FldInfo.GetFld(Rid);
            if(Fld == null) {
                return MyUniqueKey.m_UniqueKey_NotValid;
            }
            String val = Rec.GetText_Disp(Fld);
            if(String.IsNullOrWhiteSpace(val)) {
                return MyUniqueKey.m_UniqueKey_NotValid;
            }
            // The key parts mirror GetUniqueKey: kind, ID text, lock system text and suiting type
            // for suitings. Kind, ID text, lock system text and Undefined for Epos. Kind, ID text
            // and an empty lock system otherwise.
            switch(KwdRid) {
            case KwdRid.Suiting:
                MyRecMain_Suiting RecSui = (MyRecMain_Suiting)Rec;
                MyKwdModImp KeySysMod = GetModule_Other(KwdRid.LockSys);
                if(KeySysMod == null || !KeySysMod.m_IdInfo.HasID) {
                    return MyUniqueKey.m_UniqueKey_NotValid;
                }
                MyFldMain KeySysFld = KeySysMod.m_IdInfo.m_FldInfo.GetFld(KwdRid.LockSys);
                if(KeySysFld == null) {
                    return MyUniqueKey.m_UniqueKey_NotValid;
                }
                String KeySys = Rec.GetText_Disp(KeySysFld);
                if(String.IsNullOrWhiteSpace(KeySys)) {
                    return MyUniqueKey.m_UniqueKey_NotValid;
                }
                return MyUniqueKey.New(KwdRid, val, KeySys, RecSui.p_SuitingType);
            case KwdRid.Epos:
                MyRecMain_Epos RecEpos = (MyRecMain_Epos)Rec;
                MyKwdModImp KeySysModEpos = GetModule_Other(KwdRid.LockSys);
                if(KeySysModEpos == null || !KeySysModEpos.m_IdInfo.HasID) {
                    return MyUniqueKey.m_UniqueKey_NotValid;
                }
                MyFldMain KeySysFldEpos = KeySysModEpos.m_IdInfo.m_FldInfo.GetFld(KwdRid.LockSys);
                if(KeySysFldEpos == null) {
                    return MyUniqueKey.m_UniqueKey_NotValid;
                }
                String KeySysEpos = Rec.GetText_Disp(KeySysFldEpos);
                if(String.IsNullOrWhiteSpace(KeySysEpos)) {
                    return MyUniqueKey.m_UniqueKey_NotValid;
                }
                return MyUniqueKey.New(KwdRid, val, KeySysEpos, SuitingType.Undefined);
            default:
                return MyUniqueKey.New(KwdRid, val, "", SuitingType.Undefined);
            }
        }

        /// <summary>
        /// Database-side counterpart of the Unique2 key. Only suitings with a valid virtual
        /// description get one, built from p_Unique_Disp, the lock system text and the suiting
        /// type. Everything else yields the NotValid sentinel.
        /// </summary>
        public MyUniqueKey GetUniqueKey2(MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec) {
            switch(KwdRid) {
            case KwdRid.Suiting:
                MyRecMain_Suiting RecSui = (MyRecMain_Suiting)Rec;
                MyKwdModImp KeySysMod = GetModule_Other(KwdRid.LockSys);
                if(KeySysMod == null || !KeySysMod.m_IdInfo.HasID || !RecSui.IsValid_VirtDesc) {
                    return MyUniqueKey.m_UniqueKey_NotValid;
                }
                MyFldMain KeySysFld = KeySysMod.m_IdInfo.m_FldInfo.GetFld(KwdRid.LockSys);
                if(KeySysFld == null) {
                    return MyUniqueKey.m_UniqueKey_NotValid;
                }
                String KeySys = Rec.GetText_Disp(KeySysFld);
                if(String.IsNullOrWhiteSpace(KeySys)) {
                    return MyUniqueKey.m_UniqueKey_NotValid;
                }
                return MyUniqueKey.New(KwdRid, RecSui.p_Unique_Disp, KeySys, RecSui.p_SuitingType);
            default:
                return MyUniqueKey.m_UniqueKey_NotValid;
            }
        }

        /// <summary>
        /// Indexes one database row under its Unique1, Unique2 and GUID keys, in each case in the
        /// database list (Item2) of the shared pair. The kind slot comes from the row's table, so
        /// journal rows land under their sub-kind.
        /// </summary>
        public void Init_Unique(MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec) {
            MyUniqueKey unique1 = GetUniqueKey1(Rec);
            if(unique1 != MyUniqueKey.m_UniqueKey_NotValid) {
                Tuple<MyList<MyKwdRecImp>, MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>> tu;
                if(TryEnsureTuple(Rec, DictType.Unique1, unique1, out tu)) {
                    // The same database row seen twice under a key only raises the debug message
                    // box and is not added again.
                    if(tu.Item2.Contains(Rec)) {
                        MyEnvironment.ShowDebugMsgBox();
                    } else {
                        tu.Item2.Add(Rec);
                    }
                }
            }
            MyUniqueKey unique2 = GetUniqueKey2(Rec);
            if(unique2 != MyUniqueKey.m_UniqueKey_NotValid) {
                Tuple<MyList<MyKwdRecImp>, MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>> tu;
                if(TryEnsureTuple(Rec, DictType.Unique2, unique2, out tu)) {
                    if(tu.Item2.Contains(Rec)) {
                        MyEnvironment.ShowDebugMsgBox();
                    } else {
                        tu.Item2.Add(Rec);
                    }
                }
            }
            MyDictionary<object, Tuple<MyList<MyKwdRecImp>, MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>>> dictGuid;
            // The GUID index is only filled when this kind defines a GUID field. Suiting rows read
            // the fixed Suiting_GUID field, while other tables use their table's GUID field.
            if(m_Info.m_Guid != KwdFid.Unknown && TryGetDict(Rec, DictType.Guid, out dictGuid)) {
                Guid guid;
                if(Rec.m_Tbl.p_TblID == TblID_Main.Suiting) {
                    guid = Rec.GetValue<Guid>(FldID_Main.Suiting_GUID);
                } else {
                    guid = Rec.GetValue<Guid>(((MyTblMain)Rec.m_Tbl).p_Fld_Guid);
                }
                Tuple<MyList<MyKwdRecImp>, MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>> tu;
                if(dictGuid.TryGetValue(guid, out tu)) {
                    // A GUID that already has a database row raises the debug box, except for
                    // Epos. In both cases the row is still appended.
                    if(tu.Item2.Count > 0 && m_Info.m_Rid != KwdRid.Epos) { //Every record added to Dictionary should have only one conterpart in Database (except Epos, which is free to add dupplicate ItemIDs)
                        MyEnvironment.ShowDebugMsgBox();
                    }
                    tu.Item2.Add(Rec);
                } else {
                    // A GUID with no import row gets a pair with an empty import list and this
                    // database row, so it counts as existing only in the database.
                    dictGuid.Add(guid, new Tuple<MyList<MyKwdRecImp>, MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>>(new MyList<MyKwdRecImp>(), new MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>() { Rec }));
                }
            }
        }

        #endregion Init

        #region Analyse

        /// <summary>
        /// Runs in phases. First each import row is initialised. If LoadDestRequired, the database
        /// rows are then loaded and indexed. Next comes the optional suiting GUID patch, then each
        /// row's field analysis, and finally counting with the limit check. Cancellation is checked
        /// per row and returns Analyse_Abort, leaving counters and indexes partly filled.
        /// </summary>
        private KwdModImpStatus _Analyse(MyForm_Worker Worker) {
            bool JourKey = false, JourCyl = false, JourOrd = false;
            foreach (MyKwdRecImp Rec in m_List_Rec) {
                if(Worker.p_IsCancellationPending) {
                    return KwdModImpStatus.Analyse_Abort;
                }
                Rec.Init();
                // Notes which journal sub-kinds occur so that only those journal tables are loaded
                // below. A file with only key-journal rows loads the JourKey table alone.
                if(KwdRid == KwdRid.Journal) {
                    switch(((MyKwdRecImp_Journal)Rec).RidNew) {
                    case KwdRid.JourKey:
                        if(!JourKey) {
                            JourKey = true;
                        }
                        break;
                    case KwdRid.JourCyl:
                        if(!JourCyl) {
                            JourCyl = true;
                        }
                        break;
                    case KwdRid.JourOrd:
                        if(!JourOrd) {
                            JourOrd = true;
                        }
                        break;
                    }
                }
            }
            if(LoadDestRequired) {
                if(KwdRid == KwdRid.Journal) {
                    if(JourKey) {
                        // The loaded list is disposed by the using block once each row is indexed;
                        // only the index keeps references to the rows.
                        using(MyList<MyGridRowBase> List = DbM_Cluster.M.LoadList_All(MyTblMain.p_JourKey, Worker)) {
                            foreach (MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec in List) {
                                if(Worker.p_IsCancellationPending) {
                                    return KwdModImpStatus.Analyse_Abort;
                                }
                                Init_Unique(Rec);
                            }
                        }
                    }
                    if(JourCyl) {
                        using(MyList<MyGridRowBase> List = DbM_Cluster.M.LoadList_All(MyTblMain.p_JourCyl, Worker)) {
                            foreach (MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec in List) {
                                if(Worker.p_IsCancellationPending) {
                                    return KwdModImpStatus.Analyse_Abort;
                                }
                                Init_Unique(Rec);
                            }
                        }
                    }
                    if(JourOrd) {
                        using(MyList<MyGridRowBase> List = DbM_Cluster.M.LoadList_All(MyTblMain.p_JourOrd, Worker)) {
                            foreach(MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec in List) {
                                if(Worker.p_IsCancellationPending) {
                                    return KwdModImpStatus.Analyse_Abort;
                                }
                                Init_Unique(Rec);
                            }
                        }
                    }
                } else {
                    // For other kinds the whole table of this kind is loaded, with no filtering by
                    // the rows in the file.
                    using(MyList<MyGridRowBase> List = DbM_Cluster.M.LoadList_All(m_Info.m_Tbl, Worker)) {
                        foreach(MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec in List) {
                            if(Worker.p_IsCancellationPending) {
                                return KwdModImpStatus.Analyse_Abort;
                            }
                            Init_Unique(Rec);
                        }
                    }
                }
            }
            MyDictionary<object, Tuple<MyList<MyKwdRecImp>, MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>>> L;
            MyDictionary<object, Tuple<MyList<MyKwdRecImp>, MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>>> L2;
            // Only runs when the import type asks for the suiting GUID patch and this is the
            // suiting module with both GUID and Unique2 slots.
            if(
                Type_Item.GuidPatchSuiting
                    &&
                KwdRid == KwdRid.Suiting
                    &&
                _TryGetDict(KwdRid.Suiting, DictType.Guid, out L)
                    &&
                _TryGetDict(KwdRid.Suiting, DictType.Unique2, out L2)
            ) {
                foreach(var LK in L) {
                    // A file GUID seen on exactly one import row and no database row is retried by
                    // its Unique2-style key. The key is built from the raw C_Unique and
                    // C_FK_LockSys cells plus the suiting type.
                    if(LK.Value.Item1.Count == 1 && LK.Value.Item2.Count == 0) {
                        MyKwdRecImp_Suiting RecSui = (MyKwdRecImp_Suiting)LK.Value.Item1[0];
                        MyUniqueKey Unique = MyUniqueKey.New(
                            KwdRid,
                            RecSui.AccessFld(KwdFid.C_Unique),
                            RecSui.AccessFld(KwdFid.C_FK_LockSys),
                            RecSui.m_SuitingType.m_Value
                        );
                        Tuple<MyList<MyKwdRecImp>, MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>> RecDest;
                        if (L2.TryGetValue(Unique, out RecDest)) {
                            // The mapping is recorded only for an unambiguous one-to-one pair:
                            // exactly one import row and exactly one database row under that key.
                            if(RecDest.Item1.Count == 1 && RecDest.Item2.Count == 1) {
                                MyRecMain_Suiting RecSuiDest = (MyRecMain_Suiting)RecDest.Item2[0];
                                m_Dict_GuidPatchMapper.TryAdd((Guid)LK.Key, RecSuiDest);
                            }
                        }
                    }
                }
            }
            MySortedDictionary<KwdFid, MyKwdInfoFid> Dict_Fld;
            // Field definitions are chosen by the header's format version. An unknown version
            // shows the debug box and fails the analysis.
            if(!m_Dict_Fld.TryGetValue(Hdr.m_Vers, out Dict_Fld)) {
                MyEnvironment.ShowDebugMsgBox();
                return KwdModImpStatus.Analyse_Err;
            }
            foreach (MyKwdRecImp Rec in m_List_Rec) {
                if(Worker.p_IsCancellationPending) {
                    return KwdModImpStatus.Analyse_Abort;
                }
                Rec.Analyse(Dict_Fld.p_List);
            }
            bool Err = false, Hint = false;
            bool LimitTbl = MyLimit.IsLimitTbl(m_Tbl);
            foreach (MyKwdRecImp Rec in m_List_Rec) {
                // Each row's match mode, as left by Rec.Analyse, feeds one analyse counter. An
                // unexpected mode only shows the debug box.
                switch(Rec.MatchMode) {
                case MatchMode.Rec_Import_NoneIncrementCnt:
                    m_Cnt_Ignore_Analyse++;
                    break;
                case MatchMode.Rec_Import_New:
                    m_Cnt_New_Analyse++;
                    break;
                case MatchMode.Rec_Import_Match:
                    m_Cnt_Match_Analyse++;
                    break;
                case MatchMode.Rec_Import_NoneNoIncrementCnt:
                    break;
                default:
                    MyEnvironment.ShowDebugMsgBox();
                    break;
                }
                // The new-row counter already includes this row, so CanAddRec is asked whether
                // that many new rows would still fit. Every new row from the first refusal onward
                // gets Err_LimitReached.
                if(
                    LimitTbl
                        &&
                    m_Cnt_New_Analyse > 0
                        &&
                    Rec.MatchMode == MatchMode.Rec_Import_New
                        &&
                    !MyLimit.CanAddRec(m_Tbl, m_Cnt_New_Analyse, false)
                ) {
                    Rec.Add_Error(new MyImpErr_KWD(ImpErrKwd.Err_LimitReached, m_Cnt_New_Analyse));
                }
                // Err and Hint stay true once any row sets them. Any error outranks hints in the
                // returned status.
                if(!Err) {
                    Err = Rec.HasErr();
                }
                if(!Hint) {
                    Hint = Rec.HasHint();
                }
            }
            if(Err) {
                return KwdModImpStatus.Analyse_Err;
            }
            if(Hint) {
                // Hints are reported when the dialog has no hint checkbox or when it is checked.
                // Otherwise hints alone still give Analyse_OK.
                if(m_DlgData.CheckboxShowHint is null || m_DlgData.CheckboxShowHint.Checked) {
                    return KwdModImpStatus.Analyse_Hint;
                }
            }
            return KwdModImpStatus.Analyse_OK;
        }

        /// <summary>
        /// m_Status reads Analyse_Running while the pass runs, then holds its result: OK, Hint, Err
        /// or Abort.
        /// </summary>
        public void Analyse(MyForm_Worker Worker) {
            m_Status = KwdModImpStatus.Analyse_Running;
            m_Status = _Analyse(Worker);
        }

        /// <summary>
        /// Applies the analysed match modes. Each row is added (its fields imported), linked (its
        /// connections resolved) or skipped. Changes are either saved row by row or, with
        /// MyKwd.speedUp, queued in the parent's m_Dda block and executed once at the end.
        /// Cancellation or an unexpected match mode returns early. In that case the queued block is
        /// not executed and m_Status stays Import_Running.
        /// </summary>
        public void Import(MyForm_Worker Worker) {
            m_Status = KwdModImpStatus.Import_Running;
            MySortedDictionary<KwdFid, MyKwdInfoFid> Dict_Fld;
            if(!m_Dict_Fld.TryGetValue(Hdr.m_Vers, out Dict_Fld)) {
                MyEnvironment.ShowDebugMsgBox();
                return;
            }
            // Keeps only fields with none of the Read_Skip, Write_Skip or Sync_Md5_Skip flags.
            // Rec.Import receives this list.
            MyList<MyKwdInfoFid> List_SkipSync = new MyList<MyKwdInfoFid>(Dict_Fld.p_List.Where(x => !x.IsAnyFlagSet(FldFlag.Read_Skip | FldFlag.Write_Skip | FldFlag.Sync_Md5_Skip)));
            foreach (MyKwdRecImp Rec in m_List_Rec) {
                if(Worker.p_IsCancellationPending) {
                    return;
                }
                bool Add;
                bool Link;
                switch(KwdRid) {
                // Rows of the JourKey and JourCyl modules are always counted as matched and only
                // linked, whatever their match mode. Ignored rows are counted as ignored but are
                // still linked.
                case KwdRid.JourKey:
                case KwdRid.JourCyl:
                    m_Cnt_Match_Import++;
                    Add = false;
                    Link = true;
                    break;
                case KwdRid.Ignored:
                    m_Cnt_Ignore_Import++;
                    Add = false;
                    Link = true;
                    break;
                default:
                    switch(Rec.MatchMode) {
                    case MatchMode.Rec_Import_New:
                        m_Cnt_New_Import++;
                        Add = true;
                        Link = true;
                        break;
                    case MatchMode.Rec_Import_Match:
                        m_Cnt_Match_Import++;
                        Add = true;
                        Link = true;
                        break;
                    case MatchMode.Rec_Import_NoneIncrementCnt:
                        m_Cnt_Ignore_Import++;
                        Add = false;
                        Link = false;
                        break;
                    case MatchMode.Rec_Import_NoneNoIncrementCnt:
                        Add = false;
                        Link = false;
                        break;
                    default:
                        MyEnvironment.ShowDebugMsgBox();
                        return;
                    }
                    break;
                }
                bool bAddedSomething = false;
                if(Link || Add) {
                    if(Add) {
                        Rec.Import(List_SkipSync);
                        bAddedSomething = true;
                        // Without speedUp, a row that is both added and linked changes is saved
                        // twice: once after import and once after connecting.
                        if(!MyKwd.speedUp) {
                            Rec.m_Rec.InsertOrUpdateRec();
                        }
                    }
                    if(Link) {
                        // Connect's result decides whether linking changed anything worth saving
                        // or queueing.
                        if(Rec.Connect()) {
                            bAddedSomething = true;
                            if(!MyKwd.speedUp) {
                                Rec.m_Rec.InsertOrUpdateRec();
                            }
                        }
                    }
                }
                if(Link || Add) {
                    if(bAddedSomething) {
                        if(MyKwd.speedUp) {
                            // With speedUp, a row is queued once, however many steps changed it.
                            // An ID of 0 means the row is not in the database yet, so it is queued
                            // as an insert. Suiting-table inserts carry Suiting_Local. Rows with
                            // an ID are queued as updates.
                            if(Rec.m_Rec.p_ID == 0) {
                                InsFlag flag = (Rec.m_Rec.p_Tbl.p_TblID_Write == TblID_Main.Suiting) ? InsFlag.Suiting_Local : InsFlag.None;
                                m_Imp.m_Dda.AddBlockItem(Rec.m_Rec, flag);
                            } else {
                                m_Imp.m_Dda.AddBlockItem(Rec.m_Rec, UpdFlag.None);
                            }
                        }
                    }
                }
            }
            if(MyKwd.speedUp) {
                m_Imp.m_Dda.ExecuteBlock();
            }
            m_Status = KwdModImpStatus.Import_OK;
        }

        #endregion Analyse

        #region Import

        /// <summary>
        /// Wraps one parsed file row in the import record class of this module's kind and appends
        /// it. Only the first header row is kept, and it also becomes the parent's header record.
        /// Later header rows and rows of the Ignored kind are dropped. An unknown kind shows the
        /// debug box and is dropped.
        /// </summary>
        public void AddRec(MyList<String> List_Fld) {
            MyKwdRecImp Rec;
            switch(KwdRid) {
            case KwdRid.Header:
                if(m_Imp.m_Rec_Header == null) {
                    Rec = m_Imp.m_Rec_Header = new MyKwdRecImp_Header(this, List_Fld);
                } else {
                    Rec = null;
                }
                break;
            case KwdRid.LockSys:
                Rec = new MyKwdRecImp_LockSys(this, List_Fld);
                break;
            case KwdRid.Key:
                Rec = new MyKwdRecImp_Key(this, List_Fld);
                break;
            case KwdRid.Cyl:
                Rec = new MyKwdRecImp_Cyl(this, List_Fld);
                break;
            case KwdRid.Suiting:
                Rec = new MyKwdRecImp_Suiting(this, List_Fld);
                break;
            case KwdRid.Pers:
                Rec = new MyKwdRecImp_Pers(this, List_Fld);
                break;
            case KwdRid.Build:
                Rec = new MyKwdRecImp_Build(this, List_Fld);
                break;
            case KwdRid.Order:
                Rec = new MyKwdRecImp_Order(this, List_Fld);
                break;
            case KwdRid.Journal:
                Rec = new MyKwdRecImp_Journal(this, List_Fld);
                break;
            case KwdRid.JourKey:
                Rec = new MyKwdRecImp_JourKey(this, List_Fld);
                break;
            case KwdRid.JourCyl:
                Rec = new MyKwdRecImp_JourCyl(this, List_Fld);
                break;
            case KwdRid.JourOrd:
                Rec = new MyKwdRecImp_JourOrd(this, List_Fld);
                break;
            case KwdRid.MechFunc:
                Rec = new MyKwdRecImp_MechFunc(this, List_Fld);
                break;
            case KwdRid.Conn_Pers_Ord:
                Rec = new MyKwdRecImp_PersOrd(this, List_Fld);
                break;
            case KwdRid.Epos:
                Rec = new MyKwdRecImp_Epos(this, List_Fld);
                break;
            case KwdRid.Ignored:
                Rec = null;
                break;
            default:
                MyEnvironment.ShowDebugMsgBox();
                Rec = null;
                break;
            }
            if(Rec != null) {
                m_List_Rec.Add(Rec);
            }
        }

        /// <summary>
        /// Finds the parent's module for another kind, or null when the file has none.
        /// GetUniqueKey1 and GetUniqueKey2 use it for the lock system.
        /// </summary>
        public MyKwdModImp GetModule_Other(KwdRid Rid) {
            if(m_Imp.m_Dict_Rid2ModImp.TryGetValue(Rid, out MyKwdModImp Ret)) {
                return Ret;
            }
            return null;
        }

        /// <summary>
        /// Collects, in the order of GetForeignTbl, the parent's modules for the tables this kind
        /// refers to. Tables without a module in this import are skipped.
        /// </summary>
        public MyList<MyKwdModImp> GetModule_Foreign() {
            MyList<MyKwdModImp> List = new MyList<MyKwdModImp>();
            foreach(MyTblMain Tbl in m_Info.GetForeignTbl()) {
                MyKwdModImp Mod;
                if(m_Imp.m_Dict_Tbl2ModImp.TryGetValue(Tbl, out Mod)) {
                    List.Add(Mod);
                }
            }
            return List;
        }

        #endregion Import

    }
}
