/*
 * Resolves one foreign-key column of an imported record to a record in the linked table, and
 * creates that record when the match mode allows it. The constructor reads the raw key text and
 * the match mode. For key or cylinder rows that point at a suiting, it also reads a composite
 * suiting key. Analyse then converts the text, sets m_Status and builds the lookup key.
 * Get_ForeignRec, Get_ForeignImpRec and Connect depend on that status, so Analyse must run first.
 * New foreign records are registered in the foreign module's dictionaries before insert, so a
 * later row with the same key finds and reuses them.
 */
using System;
using System.Drawing.Printing;
using System.Linq;

using CommonClasses;

using KeyMagic.Sources.DataBase;

using MyRecB = KeyMagic.Sources.DataBase.MyDbMaster<KeyMagic.Sources.DataBase.TblID_Main, KeyMagic.Sources.DataBase.FldID_Main>.MyRecB;

namespace KeyMagic.Sources
{
    public class MyKwdImpFld_FK
    {
        public MyKwdInfoFid m_Fid_FK = null;   // Kwd Pointer, er zielt auf das Fremdschlüsselfeld in der aktuellen Tabelle. Aus diesem Feld leiten wir den Eintrag in der Foreign-Tabelle ab
        public MyKwdModImp m_Mod_Foreign;      // Kwd Modul der verknüpften Tabelle
        public MyKwdInfoFid m_Fid_Foreign_Unique = null;  // Das unique feld (Key-Unique - Feld) in der Foreign-Tabelle
        public string m_Str;                   // Fremdschlüssel als Zeichenkette
        public string m_Str_Suiting_Unique = null; // Zusammengesetzter Fremdschlüssel in der Suiting-Tabelle. Der FS ist eine Zeichenkette: Suiting-LockSys/Suiting-Nr. Beispiel "KA3/3". Wird anstelle von m_Str verwendet, falls m_Str leer ist und es sich um einen Schlüssel/Zylinder handelt
        /// <summary>
        /// Starts as FormatError and is overwritten by Analyse. Valid1 means the plain key text
        /// converted and m_UniqueKey1 is used. Valid2 means only the composite suiting key is
        /// present and m_UniqueKey2 is used.
        /// </summary>
        public ImpFldStatus m_Status;
        public object m_Value_FK1 = null;      // Value des Fremdschlüssels. Aus diesem Feld wird der Eintrag für die Foreign-Tabelle abgeleitet.

        public MyKwdRecImp m_Rec;              // der aktuelle Datensatz der aktuellen Tabelle wird importiert
        public MyKwdModImp m_Mod;              // das aktuelle Modul. Immer gleich dem Modul der Mutter

        public MyUniqueKey m_UniqueKey1 = null; // zur Suche des Foreign Datensatzes
        /// <summary>
        /// Lookup key built from m_Str_Suiting_Unique for Valid2. Connect rebuilds it with the
        /// display form of the suiting.
        /// </summary>
        public MyUniqueKey m_UniqueKey2 = null;
        /// <summary>
        /// Side of the key or cylinder record whose structure Connect sets. It becomes SideB only
        /// for D_FK_SuitingB and stays None unless HasSuitingUnique holds and the FK field exists.
        /// </summary>
        public RecFlag m_SideX = RecFlag.None;

        // unique in der suiting-Tabelle nur für den Fall, dass m_Fid_FK einen Suiting zielt
        public bool HasSuitingUnique
        {
            get
            {
                // True only for key or cylinder rows whose foreign table is Suiting. Only those
                // rows can carry the composite suiting key next to m_Str.
                return (m_Mod.KwdRid == KwdRid.Key || m_Mod.KwdRid == KwdRid.Cyl) &&
                        (m_Mod_Foreign.KwdRid == KwdRid.Suiting);
            }
        }

        public bool SuitingUniqueValid
        {
            get
            {
                // Tests only for null, so an empty string read from the record passes here.
                // Analyse and BaseErr test for blank text separately.
                return m_Str_Suiting_Unique != null;
            }
        }


        // ein Feld in der foreign-Tabelle, dass unique ist (nur benötigt, falls m_Value_FK1.GetType() == typeof(Guid)
        public MatchMode m_Con_Match;
        /// <summary>
        /// Null when the foreign module has no unique field info. BaseErr reports that case unless
        /// the match mode is Con_Match_None.
        /// </summary>
        public MyFldMain m_Fld_Foreign_Unique;
        public MyKwdImpFld_FK(MyKwdRecImp Rec, KwdFid KwdFid, KwdRid Rid_Foreign)
        {
            m_Rec = Rec; m_Mod = Rec.m_Mod; m_UniqueKey1 = m_UniqueKey2 = null; m_Value_FK1 = null;
            m_Mod_Foreign = m_Mod.GetModule_Other(Rid_Foreign);  // Initialisiert das Foreign-Modul
            // The foreign module's ID field is the field that converted key text is matched
            // against and, for new records, written into.
            m_Fid_Foreign_Unique = m_Mod_Foreign.m_IdInfo.m_FldInfo;
            m_Fld_Foreign_Unique = m_Fid_Foreign_Unique == null ? null : m_Fid_Foreign_Unique.GetFld(m_Mod_Foreign.KwdRid);
            #region m_Con_Match
            // Suiting and Journal rows always use Con_Match_All. Other modules take the mode
            // configured for this foreign module, and a missing entry leaves Unknown, which makes
            // BaseErr true.
            if (m_Mod.KwdRid == KwdRid.Suiting || m_Mod.KwdRid == KwdRid.Journal)
            {
                m_Con_Match = MatchMode.Con_Match_All;
            }
            else
            {
                MyKwdModImp_MatchCon mc = m_Rec.m_Mod.m_List_MatchCon.FirstOrDefault(x => x.m_Mod == m_Mod_Foreign);
                if (mc == null)
                {
                    m_Con_Match = MatchMode.Unknown;
                    MyEnvironment.ShowDebugMsgBox();
                }
                else
                {
                    m_Con_Match = mc.m_Mode;
                }
            }
            #endregion
            #region Int || String
            // The field is looked up in the dictionary of the current import version. If that
            // version does not define it, m_Fid_FK stays null and BaseErr is true for every later
            // call.
            if (m_Mod.m_Dict_Fld[m_Mod.Vers].TryGetValue(KwdFid, out m_Fid_FK))  // Hole den Infos zur Fremdschlüssel-Kwd
            {
                switch (m_Fid_FK.KwdFid)
                {
                    // Electronic lock-system fields are read only for Kwd_13 imports. Other
                    // versions treat them as empty, so Analyse sees blank text.
                    case KwdFid.K_FK_LockSys_Elec:
                    case KwdFid.D_FK_LockSys_Elec:
                        if (Rec.Vers == ImpExpVers.Kwd_13) m_Str = Rec.AccessFld(m_Fid_FK);
                        else m_Str = String.Empty;
                        break;
                    default:
                        m_Str = Rec.AccessFld(m_Fid_FK);
                        break;
                }
            }
            else
            {
                m_Str = String.Empty;  // m_Fid_FK == null signalisiert, dass kein Fremdschlüssel zu diesem Modul gehört
                m_Fid_FK = null;
            }
            #endregion
            m_SideX = RecFlag.None;
            m_Str_Suiting_Unique = null;
            // Each suiting FK field is paired with its composite unique field and side; for
            // example, D_FK_SuitingB reads D_Suiting_UniqueB and sets SideB. An unexpected field
            // leaves fid Unknown and m_Str_Suiting_Unique null, so BaseErr becomes true through
            // SuitingUniqueValid.
            if (HasSuitingUnique && m_Fid_FK != null)
            {
                KwdFid fid = KwdFid.Unknown;
                switch (m_Fid_FK.KwdFid)
                {
                    case KwdFid.D_FK_SuitingA: fid = KwdFid.D_Suiting_UniqueA; m_SideX = RecFlag.SideA; break;
                    case KwdFid.D_FK_SuitingB: fid = KwdFid.D_Suiting_UniqueB; m_SideX = RecFlag.SideB; break;
                    case KwdFid.K_FK_Suiting: fid = KwdFid.K_Suiting_Unique; m_SideX = RecFlag.SideA; break;
                    default: MyEnvironment.ShowDebugMsgBox(); break;
                }
                if (fid != KwdFid.Unknown)
                {
                    if (m_Mod.m_Dict_Fld[m_Mod.Vers].TryGetValue(fid, out MyKwdInfoFid fid_Suiting_Unique))
                    {
                        m_Str_Suiting_Unique = Rec.AccessFld(fid_Suiting_Unique);
                    }
                }
            }
            // While the status is FormatError, before Analyse runs, Get_ForeignRec and
            // Get_ForeignImpRec return null.
            m_Status = ImpFldStatus.FormatError;
        }
        /// <summary>
        /// Recomputed on every read. The status-dependent tests only take effect once Analyse has
        /// set Valid1 or Valid2. During Analyse's own call the status is still FormatError, so
        /// those tests are skipped.
        /// </summary>
        public bool BaseErr
        {
            get
            {
                // falls einer der 4 folgenden Punkte zutrifft, brauchen wir keine weiteren Untersuchungen machen; Vcl_No_Match_None nutzt diese Funktion auch
                // 1. Modul verlangt einen Foreign-Schlüssel, ist aber nicht nachweisbar
                // 2. Foreign-Module sind immer Ordner. Ordner ist nicht importierbar
                // 3. Es gibt gar keine Connection
                // 4. Muss der komplette Foreign-Datensatz importiert werden und es ist kein unqiues Feld in der Tabelle des Foreign-Datensatzes umbenannt Die Suche nach dem zugehörigen Datensatz geht immer schief
                if (m_Fid_FK == null || m_Mod_Foreign.KwdRid == KwdRid.Journal || m_Con_Match == MatchMode.Unknown) return true;
                // Every DictType must exist for the foreign module, because the lookup and
                // creation paths below use the Guid, Unique1 and Unique2 dictionaries.
                foreach (DictType dictType in MyTools.GetEnumValues<DictType>())
                {
                    if (!m_Mod_Foreign.TryGetDict(m_Mod_Foreign, dictType, out _)) return true;
                }
                if (m_Con_Match != MatchMode.Con_Match_None)
                {
                    if (m_Fid_Foreign_Unique == null || m_Fld_Foreign_Unique == null) return true;
                    switch (m_Status) {
                        // A status that claims validity without its matching value is treated as a
                        // base error.
                        case ImpFldStatus.Valid1: if (m_Value_FK1 == null) return true; break;
                        case ImpFldStatus.Valid2: if (String.IsNullOrWhiteSpace(m_Str_Suiting_Unique)) return true; break;
                    }
                    // A Guid unique field is accepted only if it is the module's Guid field, and a
                    // Valid1 value must then be a Guid. The null test above keeps GetType from
                    // being called on null.
                    if (m_Fid_Foreign_Unique.FldType == FldFlag.T_Guid)
                    {
                        if (m_Mod_Foreign.m_Info.m_Guid != m_Fid_Foreign_Unique.KwdFid) return true;
                        if (m_Status == ImpFldStatus.Valid1 && m_Value_FK1.GetType() != typeof(Guid)) return true;
                    }
                }
                // A key or cylinder row that targets a suiting must have found its composite field
                // in the constructor, even when the match mode is Con_Match_None.
                if (HasSuitingUnique && !SuitingUniqueValid) return true;
                return false;
            }
        }
        public bool Valid
        {
            get
            {
                return m_Status == ImpFldStatus.Valid1 || m_Status == ImpFldStatus.Valid2;
            }
        }

        /// <summary>
        /// The first matching check decides m_Status, and the switch below then builds the lookup
        /// key for that status. With EmptyAllowed false, blank key text is recorded as a field
        /// error. With it true, the composite suiting key can still make the field Valid2.
        /// </summary>
        public ImpFldStatus Analyse(bool EmptyAllowed)
        {
            object obj;
            if (BaseErr)
            {
                m_Status = ImpFldStatus.BaseError;
            }
            else if (!m_Mod_Foreign.m_IdInfo.HasID)
            {
                m_Status = ImpFldStatus.NoID;
            }
            else if (String.IsNullOrWhiteSpace(m_Str))
            {
                if (!EmptyAllowed)
                {
                    m_Status = ImpFldStatus.Empty;
                    // m_Fid_FK cannot be null here, because BaseErr would have returned true
                    // earlier.
                    m_Rec.Add_Error(new MyImpErr_KWD(ImpErrKwd.Err_Fld, m_Fid_FK.KwdFid));
                }
                else
                {
                    if (HasSuitingUnique && !String.IsNullOrWhiteSpace(m_Str_Suiting_Unique))
                    {
                        m_Status = ImpFldStatus.Valid2;
                    }
                    else
                    {
                        m_Status = ImpFldStatus.Empty;
                    }
                }
            }
            else if (m_Rec.TryConvert(m_Str, m_Fid_Foreign_Unique, out obj))
            {
                m_Value_FK1 = obj;
                m_Status = ImpFldStatus.Valid1;
            }
            else
            {
                m_Status = ImpFldStatus.FormatError;
                m_Rec.Add_Error(new MyImpErr_KWD(ImpErrKwd.Err_Fld, m_Fid_FK.KwdFid));
            }
            switch (m_Status)
            {
                case ImpFldStatus.Valid1:
                    // For Suiting and Epos the key text alone is not unique, so the key also
                    // carries the text of the matching lock-system FK field and the suiting kind.
                    // For example, a key row with K_FK_Suiting "5" gets (Suiting, "5",
                    // K_FK_LockSys_Mech text, KeyNormal). Other foreign tables use the key text
                    // with an empty lock system.
                    switch (m_Mod_Foreign.KwdRid)
                    {
                        case KwdRid.Suiting:
                            switch (m_Fid_FK.KwdFid)
                            {
                                case KwdFid.K_FK_Suiting: m_UniqueKey1 = MyUniqueKey.New(m_Mod_Foreign.KwdRid, m_Str, m_Rec.AccessFld(KwdFid.K_FK_LockSys_Mech), SuitingType.KeyNormal); break;
                                case KwdFid.D_FK_SuitingA:
                                case KwdFid.D_FK_SuitingB: m_UniqueKey1 = MyUniqueKey.New(m_Mod_Foreign.KwdRid, m_Str, m_Rec.AccessFld(KwdFid.D_FK_LockSys_Mech), SuitingType.CylNormal); break;
                                case KwdFid.F_FK_KeySuiting: m_UniqueKey1 = MyUniqueKey.New(m_Mod_Foreign.KwdRid, m_Str, m_Rec.AccessFld(KwdFid.F_FK_LockSys), SuitingType.KeyNormal); break;
                                case KwdFid.F_FK_CylSuiting: m_UniqueKey1 = MyUniqueKey.New(m_Mod_Foreign.KwdRid, m_Str, m_Rec.AccessFld(KwdFid.F_FK_LockSys), SuitingType.CylNormal); break;
                                default: m_UniqueKey1 = MyUniqueKey.m_UniqueKey_NotValid; MyEnvironment.ShowDebugMsgBox(); break;
                            }
                            break;
                        case KwdRid.Epos:
                            if (m_Fid_FK.KwdFid == KwdFid.K_FK_Epos)
                            {
                                m_UniqueKey1 = MyUniqueKey.New(m_Mod_Foreign.KwdRid, m_Str, m_Rec.AccessFld(KwdFid.K_FK_LockSys_Mech), SuitingType.Undefined);
                            }
                            else
                            {
                                m_UniqueKey1 = MyUniqueKey.m_UniqueKey_NotValid;
                                MyEnvironment.ShowDebugMsgBox();
                            }
                            break;
                        default: m_UniqueKey1 = MyUniqueKey.New(m_Mod_Foreign.KwdRid, m_Str, String.Empty, SuitingType.Undefined); break;
                    }
                    break;
                // Valid2 builds the key from the composite suiting text instead of m_Str, and only
                // suiting targets support it.
                case ImpFldStatus.Valid2:
                    if (m_Mod_Foreign.KwdRid == KwdRid.Suiting)
                    {
                        switch (m_Fid_FK.KwdFid) {
                            case KwdFid.D_FK_SuitingA:
                            case KwdFid.D_FK_SuitingB: m_UniqueKey2 = MyUniqueKey.New(m_Mod_Foreign.KwdRid, m_Str_Suiting_Unique, m_Rec.AccessFld(KwdFid.D_FK_LockSys_Mech), SuitingType.CylNormal); break;
                            case KwdFid.K_FK_Suiting: m_UniqueKey2 = MyUniqueKey.New(m_Mod_Foreign.KwdRid, m_Str_Suiting_Unique, m_Rec.AccessFld(KwdFid.K_FK_LockSys_Mech), SuitingType.KeyNormal); break;
                            default: m_UniqueKey2 = MyUniqueKey.m_UniqueKey_NotValid; MyEnvironment.ShowDebugMsgBox(); break;
                        }
                    }
                    else
                    {
                        m_UniqueKey2 = MyUniqueKey.m_UniqueKey_NotValid;
                        MyEnvironment.ShowDebugMsgBox();
                    }
                    break;
                // Other statuses reset only m_UniqueKey2. m_UniqueKey1 keeps its old value, but
                // every reader checks m_Status first.
                default: m_UniqueKey2 = MyUniqueKey.m_UniqueKey_NotValid; break;
            }
            return m_Status;
        }
        // Suche nach einem Foreign-Record: falls LockSys nicht eingegeben und gefunden wird, null
        // falls suiting_unique != null, wird auf jeden Fall ein Datensatz gesucht
        private MyRecB New_ForeignRec(MyRecB LockSys, MySuitingUnique suiting_unique)
        {
            // Creates an empty record of the foreign table type. Suitings and Epos belong to a
            // lock system, so without LockSys rec stays null and nothing is created.
            MyRecB rec = null;
            switch (m_Mod_Foreign.KwdRid)
            {
                case KwdRid.Pers: rec = DbM_Cluster.M.NewRec<MyRecMain_Person>();  break;
                case KwdRid.Build: rec = DbM_Cluster.M.NewRec<MyRecMain_Build>(); break;
                case KwdRid.Order: rec = DbM_Cluster.M.NewRec<MyRecMain_Order>(); break;
                case KwdRid.LockSys: rec = DbM_Cluster.M.NewRec_LockSys(MySysInfo.GetDefSysType_Mech(SysClass.Symelor), StuPlanningType.Conventional); break;
                case KwdRid.Suiting:
                    // The suiting kind follows the FK field. The new suiting gets the next sort
                    // keys in both the key-suiting and cylinder-suiting tables of that lock
                    // system, and an MxID only for the kinds it is. Those preset MxIDs are why the
                    // insert below passes MxID_AllreadySet.
                    if (LockSys != null)
                    {
                        SuitingType suitingType;
                        switch (m_Fid_FK.KwdFid)
                        {
                            case KwdFid.K_FK_Suiting: 
                            case KwdFid.F_FK_KeySuiting: suitingType = SuitingType.KeyNormal; break;
                            case KwdFid.D_FK_SuitingA:
                            case KwdFid.D_FK_SuitingB:
                            case KwdFid.F_FK_CylSuiting: suitingType = SuitingType.CylNormal; break;
                            default: MyEnvironment.ShowDebugMsgBox(); return null;
                        }
                        MyRecMain_Suiting suiting = DbM_Cluster.M.NewRec_Suiting(LockSys.p_ID, suitingType,
                            m_Mod.m_Imp.m_Dda.GetNextSortKey(MyTblMain.p_KeySuiting, LockSys.p_ID),
                            m_Mod.m_Imp.m_Dda.GetNextSortKey(MyTblMain.p_CylSuiting, LockSys.p_ID));
                        if (suiting.p_IsKeySuiting) suiting.p_MxID_K = m_Mod.m_Imp.m_Dda.GetNextMxID(MyTblMain.p_KeySuiting, LockSys.p_ID);
                        if (suiting.p_IsCylSuiting) suiting.p_MxID_C = m_Mod.m_Imp.m_Dda.GetNextMxID(MyTblMain.p_CylSuiting, LockSys.p_ID);
                        if (suiting_unique != null) suiting.p_Struct = suiting_unique.m_suiting_struct;
                        rec = suiting;
                    }
                    break;

                case KwdRid.Epos:
                    if (LockSys != null)
                    {
                        rec = DbM_Cluster.M.NewRec_Epos(LockSys.p_ID, EposMediaType.Undefined);
                    }
                    break;
                default: MyEnvironment.ShowDebugMsgBox(); break;
            }
            if (rec == null) return null;
            bool cont;
            // With a Guid unique field, the record enters the Guid dictionary only for Valid1 and
            // only while no record holds that Guid. Otherwise cont is false and the unique value
            // is not written, so a Valid2 suiting gets no Guid from this field.
            if (m_Fid_Foreign_Unique.FldType == FldFlag.T_Guid)
            {
                if (m_Status == ImpFldStatus.Valid1 && m_Mod_Foreign.TryEnsureTuple(m_Mod_Foreign, DictType.Guid, m_Value_FK1, out var tupleGuid) && tupleGuid.Item2.Count == 0)
                {
                    tupleGuid.Item2.Add(rec);
                    cont = true;
                }
                else
                {
                    cont = false;
                }
            }
            else
            {
                cont = true;
            }
            // Registering under the lookup key before insert lets later rows with the same key
            // find exactly one entry in Get_ForeignRec and reuse this record. One existing entry
            // means a lookup should already have returned it, and two or more mean the key is
            // ambiguous; in both cases nothing is inserted.
            switch (m_Status)
            {
                case ImpFldStatus.Valid1:
                    if (m_Mod_Foreign.TryEnsureTuple(m_Mod_Foreign, DictType.Unique1, m_UniqueKey1, out var tupleUnique1))
                    {
                        switch (tupleUnique1.Item2.Count)
                        {
                            case 0:
                                tupleUnique1.Item2.Add(rec);
                                break;
                            case 1:
                                MyEnvironment.ShowDebugMsgBox();
                                return null;
                            default:
                                return null;
                        }
                    }
                    break;
                case ImpFldStatus.Valid2:
                    if (m_Mod_Foreign.TryEnsureTuple(m_Mod_Foreign, DictType.Unique2, m_UniqueKey2, out var tupleUnique2))
                    {
                        switch (tupleUnique2.Item2.Count)
                        {
                            case 0:
                                tupleUnique2.Item2.Add(rec);
                                break;
                            case 1:
                                MyEnvironment.ShowDebugMsgBox();
                                return null;
                            default:
                                return null;
                        }
                    }
                    break;
            }
            // cont was set above: true for non-Guid unique fields, and true for a Guid field only
            // after the record entered the Guid dictionary.
            if (cont) rec.SetValue(m_Fld_Foreign_Unique, m_Value_FK1);
            // Inserted only after dictionary registration, so the record is stored exactly when it
            // has been made findable.
            rec.InsertRec(InsFlag.MxID_AllreadySet);
            return rec;
        }
        // Rekursiver Ablauf! falls Foreign-Datensatz angelegt werden muss, wird zuerst der Datensatz der Foreign-Tabelle für jedes Modul endgültig fertiggestellt!
        public MyRecB Get_ForeignRec(MyRecB LockSys, MySuitingUnique suiting_unique = null)
        {
            // falls einer der 4 folgenden Punkte zutrifft, brauchen wir keine weiteren Untersuchungen machen
            // (siehe auch Basefor Vcl_No_Match_None Error
            // 1. Modul verlangt einen Foreign-Schlüssel, er wurde im import wir einem Feld zugeordnet. m_FldInfo ist aber == null (Fehler 0)
            // 2. Foreign-Module sind immer Abulldaten. Abulldaten sind nicht importierbar! (Fehler 2)
            // 3. es gibt gar keine Connection mehr, d.h. m_Match = Match_IDinvalid oder _NoMatch (Fehler 3)
            // 4. Muss der komplette Foreign-Datensatz importiert werden und es ist kein unqiues Feld in der Tabelle des Foreign-Datensatzes umbenannt Die Suche nach dem zugehörigen
            //    Datensatz geht immer schief
            if (BaseErr || m_Con_Match == MatchMode.Con_Match_None) return null;
            // Lookup comes first. Only a dictionary entry with exactly one record counts as a
            // match, and zero or several records fall through to the match-mode switch.
            switch (m_Status)
            {
                case ImpFldStatus.Valid1:
                    // sonderbehandlung für Guid als patched-Wert
                    if (m_Mod.Type_Item.GuidPatchSuiting && m_Mod_Foreign.KwdRid == KwdRid.Suiting && Guid.TryParse(m_Str, out var guid) &&
                        m_Mod_Foreign.m_Dict_GuidPatchMapper.TryGetValue(guid, out var suiting1))
                    {
                        return suiting1;
                    }
                    // ---------------------------------------------------------------------------------------
                    if (m_Mod_Foreign.TryEnsureTuple(m_Mod_Foreign, DictType.Unique1, m_UniqueKey1, out var tuple) && tuple.Item2.Count == 1)
                        return tuple.Item2[0];

                    break;
                case ImpFldStatus.Valid2:
                    if (m_Mod_Foreign.TryEnsureTuple(m_Mod_Foreign, DictType.Unique2, m_UniqueKey2, out var tuple2) && tuple2.Item2.Count == 1)
                        return tuple2.Item2[0];
                    break;
                default:
                    return null;
            }
            // Con_Match_AllExisting only links to existing records, while Con_Match_All creates a
            // missing one through New_ForeignRec. With several records under the key,
            // New_ForeignRec also returns null, so an ambiguous key never yields a record.
            switch (m_Con_Match)
            {
                case MatchMode.Con_Match_AllExisting:
                    return null;
                case MatchMode.Con_Match_All:
                    return New_ForeignRec(LockSys, suiting_unique);
                default:
                    MyEnvironment.ShowDebugMsgBox();
                    break;
            }
            return null;
        }
        /// <summary>
        /// Without a lock-system record, a Suiting or Epos foreign record can be found but not
        /// created.
        /// </summary>
        public MyRecB Get_ForeignRec()
        {
            return Get_ForeignRec(null, null);
        }
        /// <summary>
        /// Returns the imported row (Item1 of the tuple) instead of the database record, again only
        /// when exactly one row matches.
        /// </summary>
        public MyKwdRecImp Get_ForeignImpRec()
        {
            if (BaseErr)
                return null;
            switch (m_Status)
            {
                case ImpFldStatus.Valid1: if (m_Mod_Foreign.TryEnsureTuple(m_Mod_Foreign, DictType.Unique1, m_UniqueKey1, out var tuple) && tuple.Item1.Count == 1) return tuple.Item1[0]; break;
                case ImpFldStatus.Valid2: if (m_Mod_Foreign.TryEnsureTuple(m_Mod_Foreign, DictType.Unique2, m_UniqueKey2, out var tuple2) && tuple2.Item1.Count == 1) return tuple2.Item1[0]; break;
            }
            return null;
        }
        /// <summary>
        /// Writes the ID of the found or created foreign record into this row's FK field of Rec. It
        /// returns false, with Rec_Foreign null, when no foreign record results.
        /// </summary>
        public bool Connect(MyRecB Rec, MyRecB Rec_LockSys, out MyRecB Rec_Foreign)
        {
            Rec_Foreign = null;
            if (BaseErr)
                return false;
            // For key or cylinder rows that target a suiting, the composite text is interpreted
            // against the lock-system record. For Valid2 the lookup key is rebuilt from the
            // resulting display form and keeps the lock system and suiting type chosen in Analyse.
            MySuitingUnique suiting_unique = HasSuitingUnique ? MySuitingUnique.New(Rec_LockSys, m_Mod.m_Tbl, m_Str_Suiting_Unique) : null;
            if (suiting_unique != null && m_Status == ImpFldStatus.Valid2)
            {
                m_UniqueKey2 = MyUniqueKey.New(m_Mod_Foreign.KwdRid, suiting_unique.m_disp_suiting, m_UniqueKey2.m_Unique_LockSys, m_UniqueKey2.m_SuitingType);
            }
            Rec_Foreign = Get_ForeignRec(Rec_LockSys, suiting_unique);
            if (Rec_Foreign == null)
            {
                return false;
            }
            // The FK field is resolved for the record's new table id (RidNew), not through the
            // import module's field dictionary.
            MyFldMain Fld = m_Fid_FK.GetFld(m_Rec.RidNew);
            if (Fld == null)
            {
                MyEnvironment.ShowDebugMsgBox();
                return false;
            }

            // The cast relies on HasSuitingUnique being true only for key and cylinder modules.
            // m_SideX chooses which side of the record receives the structure.
            if (suiting_unique != null)
            {
                ((IMyRecMain_KeyOrCyl)Rec).SetStruct(m_SideX, suiting_unique.m_keyorcyl_struct);
            }

            Rec.SetValue(Fld, Rec_Foreign.p_ID);
            return true;
        }
        public bool Connect(MyRecB Rec, MyRecB Rec_LockSys)
        {
            return Connect(Rec, Rec_LockSys, out var _);
        }
        /// <summary>
        /// Passes no lock-system record, so suiting or Epos targets can only be linked to existing
        /// records, not created.
        /// </summary>
        public bool Connect(MyRecB Rec, out MyRecB Rec_Foreign)
        {
            return Connect(Rec, null, out Rec_Foreign);
        }
        public bool Connect(MyRecB Rec)
        {
            return Connect(Rec, null, out var _);
        }
    }
}
