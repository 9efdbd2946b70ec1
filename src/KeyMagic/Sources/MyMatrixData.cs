/*
 * Builds and keeps the matrix view of one lock system: which cylinder suitings cross which key
 * suitings, plus the sorted suiting, key and cylinder collections shown beside the grid. Load
 * clears every collection and calls _LoadFromDb. That method reads the matrix, keeps a clone as
 * the baseline for change flags, loads the rows described by the load info, and runs the prepare
 * steps in a fixed order, because later steps read collections filled by earlier ones. After
 * loading, Cross_GetInfo and Cross_Set read and change the cross state, and RecChanged_Synch and
 * the Add methods keep the derived collections in step with edits. Most loops stop early when the
 * worker reports cancellation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.Threading;
namespace KeyMagic.Sources {

    /// <summary>
    /// Hält die 'Matrix'-Informationen zu einer Schließung.
    /// - Erstellung solcher Informationen kann aufwendig sein...
    /// - Es werden auch einige bereits gelesene Informationen wie Suitings, Zylinder, Schlüssel noch einmal
    ///   gelesen...
    /// - ...um übersichtliche Zuordnungstabellenblätter (Suitings/Schlüssel/Zylinder) wunschgemäß mit Informationen
    ///   versehenen zu können
    /// </summary>
    public class MyMatrixData : MyMxData {
        /// <summary>
        /// Current cross state; Cross_GetInfo reports Set from this matrix, and Cross_Set writes
        /// into it.
        /// </summary>
        public MyLockSysMatrix m_Matrix;
        /// <summary>
        /// Baseline for change detection: a cross whose state here differs from m_Matrix is flagged
        /// Changed. It is replaced by a clone on each load and by ReloadInitialMatrix.
        /// </summary>
        public MyLockSysMatrix m_InitialMatrix;
        /// <summary>
        /// Set in _LoadFromDb: true for every load type except LockSys. When true, the shown
        /// suitings come from the load info instead of all cached suitings, and the Add methods
        /// throw.
        /// </summary>
        bool PartialMatrix = false;
        /// <summary>
        /// Becomes true once _QueryKeySuitingInfo meets a suiting with p_IsE; nothing in this class
        /// sets it back to false.
        /// </summary>
        bool m_HasE = false;

        /// <summary>
        /// Set to false at the start of Load and to true only after _LoadFromDb returns without
        /// throwing.
        /// </summary>
        public bool p_Loaded { get; private set; } = false;

        /// <summary>
        /// Describes what to load: the load type, the rows per table in m_dict and, for order
        /// loads, the order record. Most methods here dereference it, so they need Load to have run
        /// first.
        /// </summary>
        private MyMxLoadInfo m_loadInfo = null;
        /// <summary>
        /// Liefert alle im Zuordnungstabellenblatt anzuzeigenden Suitings, die den Schlüsseln zugeordnet werden.
        /// </summary>
        MySortedDictionary<int, IMyMatrixRec> m_KeySuitingsAllDict = new MySortedDictionary<int, IMyMatrixRec>();

        /// <summary>
        /// Liefert alle im Zuordnungstabellenblatt anzuzeigende Suitings, die den Zylindern zugeordnet werden.
        /// </summary>
        MySortedDictionary<int, IMyMatrixRec> m_CylSuitingsAllDict = new MySortedDictionary<int, IMyMatrixRec>();

        /// <summary>
        /// Key suitings shown in the grid. After a full load this is the same instance as
        /// m_KeySuitingsAllDict; after a partial load it is a separate dictionary holding only the
        /// loaded suitings.
        /// </summary>
        MySortedDictionary<int, IMyMatrixRec> m_KeySuitingsDict = new MySortedDictionary<int, IMyMatrixRec>();
        /// <summary>
        /// Key suitings classified by _QueryKeySuitingInfo as WithoutTrueE, and the subset of those
        /// classified as ShowWhenRot; both are kept current by RecChanged_Synch.
        /// </summary>
        MySortedDictionary<int, IMyMatrixRec> m_KeySuitingsWithoutTrueEDict = new MySortedDictionary<int, IMyMatrixRec>();
        MySortedDictionary<int, IMyMatrixRec> m_KeySuitingsRotDict = new MySortedDictionary<int, IMyMatrixRec>();

        /// <summary>
        /// Cylinder suitings shown in the grid; aliased to m_CylSuitingsAllDict after a full load,
        /// just like the key side. The Rot dictionary holds those with p_IsCylSuiting_Rot.
        /// </summary>
        MySortedDictionary<int, IMyMatrixRec> m_CylSuitingsDict = new MySortedDictionary<int, IMyMatrixRec>();
        MySortedDictionary<int, IMyMatrixRec> m_CylSuitingsRotDict = new MySortedDictionary<int, IMyMatrixRec>();

        /// <summary>
        /// Keys by ID: every prepared key, and one representative per group of keys that share a
        /// display description. The WithoutTrueE pair covers the same two views restricted to keys
        /// without a suiting or with a WithoutTrueE suiting.
        /// </summary>
        MySortedDictionary<int, IMyMatrixRec> m_KeysDict = new MySortedDictionary<int, IMyMatrixRec>();
        MySortedDictionary<int, IMyMatrixRec> m_KeysPackedDict = new MySortedDictionary<int, IMyMatrixRec>();
        MySortedDictionary<int, IMyMatrixRec> m_KeysWithoutTrueEDict = new MySortedDictionary<int, IMyMatrixRec>();
        MySortedDictionary<int, IMyMatrixRec> m_KeysPackedWithoutTrueEDict = new MySortedDictionary<int, IMyMatrixRec>();

        /// <summary>
        /// Cylinder rows, with side B added as a separate copy, and the packed view holding one
        /// representative per shared description.
        /// </summary>
        MyList<IMyMatrixRec> m_List_Cyl = new MyList<IMyMatrixRec>();
        MyList<IMyMatrixRec> m_List_CylPacked = new MyList<IMyMatrixRec>();

        /// <summary>
        /// Cleared on every Load.
        /// </summary>
        MyDictionary<int, IMyMatrixRec> m_Dict_Suiting_Changed = new MyDictionary<int, IMyMatrixRec>();
        MyDictionary<int, IMyMatrixRec> m_Dict_Key_Changed = new MyDictionary<int, IMyMatrixRec>();
        MyDictionary<int, IMyMatrixRec> m_Dict_Cyl_Changed = new MyDictionary<int, IMyMatrixRec>();

        /// <summary>
        /// Reports Unknown until Load has stored a load info.
        /// </summary>
        public override MxLoadDataType p_LoadDataType {
            get {
                if (m_loadInfo != null)
                    return m_loadInfo.m_type;
                return MxLoadDataType.Unknown;
            }
        }
        /// <summary>
        /// Welches LockSys gehalten wird
        /// </summary>
        public MyRecMain_LockSys p_LockSys { get; set; }

        /// <summary>
        /// The matrices stay null until Load reads them, so cross queries before loading report no
        /// cross set.
        /// </summary>
        public MyMatrixData(MyRecMain_LockSys LockSys) {
            p_LockSys = LockSys;
            m_Matrix = null;
            m_InitialMatrix = null;
        }
        /// <summary>
        /// Liefert, ob eine Suiting "E" existiert. Dieser Wert wird in der Besonderheit von DrateFen
        /// als separater Wert geführt und über HasE veröffentlicht.
        /// </summary>
        public override bool HasE { get { return m_HasE; } }

        /// <summary>
        /// When true, Cross_GetInfo never gives the Changeable flag.
        /// </summary>
        public override bool Protected { get; set; } = false;
        /// <summary>
        /// Resets the change baseline to the current matrix, which clears every Changed flag. With
        /// no matrix loaded, the baseline becomes an empty matrix.
        /// </summary>
        public override void ReloadInitialMatrix() {
            if (m_Matrix != null) {
                m_InitialMatrix = m_Matrix.Clone();
            } else {
                m_InitialMatrix = new MyLockSysMatrix();
            }
        }

        /// <summary>
        /// Suitings zu zugeordneten Schlüsseln einlesen
        /// </summary>
        void _PrepareKeySuitings(MyForm_Worker Worker) {
            // Every key suiting of the lock system goes into the all-dictionary, sorted by the
            // grid-row comparer, so the complete set is known even for a partial load.
            using (MyList<MyGridRowBase> list = MyLockSys_Cache.GetList(p_LockSys, TblID_Main.KeySuiting)) {
                IComparer<MyGridRowBase> comparer = GetComparer_GridRow(MyTblMain.p_KeySuiting);
                list.SortExt(comparer);
                foreach (MyRecMain_Suiting CurRow in list) {
                    if (MyForm_Worker.IsCancellationPending(Worker))
                        return;

                    m_KeySuitingsAllDict.Add(CurRow.p_ID, CurRow);
                } // foreach

                // For a partial load, only the key suitings listed in the load info are shown. If
                // an earlier full load left the two dictionaries aliased, a fresh one is created;
                // otherwise the partial rows would be added into the all-dictionary too.
                if (PartialMatrix) {
                    if (m_KeySuitingsDict == m_KeySuitingsAllDict)
                        m_KeySuitingsDict = new MySortedDictionary<int, IMyMatrixRec>();
                    var list2 = m_loadInfo.m_dict[TblID_Main.KeySuiting];
                    list2.SortExt(comparer);
                    foreach (MyRecMain_Suiting CurRow in list2) {
                        if (MyForm_Worker.IsCancellationPending(Worker))
                            return;

                        m_KeySuitingsDict.Add(CurRow.p_ID, CurRow);
                    } // foreach
                } else {
                    // For a full load, the shown set is the complete set, shared by reference.
                    m_KeySuitingsDict = m_KeySuitingsAllDict;
                } // if
            }
        }
        /// <summary>
        /// Classifies a key suiting. A suiting that is not E is both WithoutTrueE and ShowWhenRot.
        /// An E suiting is WithoutTrueE only if some cylinder suiting with a different ID crosses
        /// it, as checked through Cross_GetInfo, and it is never ShowWhenRot. This depends on
        /// m_CylSuitingsAllDict and m_Matrix being filled.
        /// </summary>
        void _QueryKeySuitingInfo(MyRecMain_Suiting Suiting, out bool WithoutTrueE, out bool ShowWhenRot) {
            bool blnWithoutTrueE = false;
            bool blnShowWhenRot = false;
            if (Suiting.p_IsE == true) {
                m_HasE = true;
                // The call passes no key or cylinder, so for key-structure planning types
                // MyStu.GetCrossInfo receives RecFlag.None.
                blnWithoutTrueE = m_CylSuitingsAllDict.p_List.Any(x => {
                    return x.p_ID != Suiting.p_ID &&
                    Cross_GetInfo(MxCrossSign.X, null, null, (IMyMatrixRec_Suiting)x, Suiting).p_IsSet;
                });
            } else {
                blnShowWhenRot = true;
                blnWithoutTrueE = true;
            } // if
            WithoutTrueE = blnWithoutTrueE;
            ShowWhenRot = blnShowWhenRot;
        }
        /// <summary>
        /// Needs _PrepareCylSuitings to have run first, because the classification scans
        /// m_CylSuitingsAllDict.
        /// </summary>
        void _PrepareOtherKeySuitings(MyForm_Worker worker) {
            foreach (MyRecMain_Suiting KeySuiting in m_KeySuitingsDict.p_List) {
                if (MyForm_Worker.IsCancellationPending(worker))
                    return;

                _QueryKeySuitingInfo(KeySuiting, out bool WithoutTrueE, out bool ShowWhenRot);

                if (WithoutTrueE) {
                    m_KeySuitingsWithoutTrueEDict.Add(KeySuiting.p_ID, KeySuiting);
                }
                if (ShowWhenRot) {
                    m_KeySuitingsRotDict.Add(KeySuiting.p_ID, KeySuiting);
                }
            }
        }
        /// <summary>
        /// Copies the shown cylinder suitings marked p_IsCylSuiting_Rot into the Rot dictionary,
        /// keeping their sort order.
        /// </summary>
        void _PrepareOtherCylSuitings(MyForm_Worker worker) {
            foreach (IMyMatrixRec_Suiting CylSuiting in m_CylSuitingsDict.p_List.Where(x => ((MyRecMain_Suiting)x).p_IsCylSuiting_Rot)) {
                if (MyForm_Worker.IsCancellationPending(worker))
                    return;

                m_CylSuitingsRotDict.Add(CylSuiting.p_ID, CylSuiting);
            } // foreach
        }

        /// <summary>
        /// Suitings zu zugeordneten Zylindern einlesen
        /// </summary>
        void _PrepareCylSuitings(MyForm_Worker Worker) {
            // Mirrors _PrepareKeySuitings for cylinder suitings, including the alias handling for
            // full and partial loads.
            using (MyList<MyGridRowBase> list = MyLockSys_Cache.GetList(p_LockSys, TblID_Main.CylSuiting)) {
                IComparer<MyGridRowBase> comparer = GetComparer_GridRow(MyTblMain.p_CylSuiting);
                list.SortExt(comparer);
                foreach (MyRecMain_Suiting CurRow in list) {
                    if (MyForm_Worker.IsCancellationPending(Worker))
                        return;

                    m_CylSuitingsAllDict.Add(CurRow.p_ID, CurRow);
                }

                if (PartialMatrix) {
                    if (m_CylSuitingsDict == m_CylSuitingsAllDict)
                        m_CylSuitingsDict = new MySortedDictionary<int, IMyMatrixRec>();
                    var list2 = m_loadInfo.m_dict[TblID_Main.CylSuiting];
                    list2.SortExt(comparer);
                    foreach (MyRecMain_Suiting CurRow in list2) {
                        if (MyForm_Worker.IsCancellationPending(Worker))
                            return;

                        m_CylSuitingsDict.Add(CurRow.p_ID, CurRow);
                    } // foreach
                } else {
                    m_CylSuitingsDict = m_CylSuitingsAllDict;
                } //if
            }
        }

        /// <summary>
        /// Adds rec when add is true and removes it otherwise, in each case only if needed.
        /// Repeated calls with the same arguments leave the dictionary unchanged.
        /// </summary>
        void _Dict_Synch(MySortedDictionary<int, IMyMatrixRec> dict,
                       IMyMatrixRec rec, bool add) {
            bool exist = dict.ContainesKey(rec.p_ID);
            if (add == true) {
                if (exist == false) {
                    dict.Add(rec.p_ID, rec);
                }
            } else {
                if (exist == true)
                    dict.TryRemove(rec.p_ID);
            }
        }
        /// <summary>
        /// Synch interne Information
        /// </summary>
        public override void RecChanged_Synch(MxChangeType type, IMyMatrixRec rec) {
            // Only Cross_Changed is handled; any other change type shows a debug message and
            // changes nothing.
            switch (type) {
                case MxChangeType.Cross_Changed:
                    if (rec.p_MxRecType == MxRecType.Suiting) {
                        MyRecMain_Suiting suiting = rec as MyRecMain_Suiting;
                        if (suiting != null) {
                            if (suiting.p_IsKeySuiting == true) {
                                bool WithoutTrueE; bool ShowWhenRot;
                                // A changed cross can change a key suiting's classification, so it
                                // is computed again and both suiting dictionaries are adjusted.
                                _QueryKeySuitingInfo(suiting, out WithoutTrueE, out ShowWhenRot);

                                _Dict_Synch(m_KeySuitingsWithoutTrueEDict, suiting, WithoutTrueE);
                                _Dict_Synch(m_KeySuitingsRotDict, suiting, ShowWhenRot);
                                // Keys whose side-A suiting is this one follow its WithoutTrueE
                                // state into m_KeysWithoutTrueEDict.
                                foreach (IMyMatrixRec key in m_KeysDict.p_List.Where(x => ((MyRecMain_Key)x).GetSuitingID(RecFlag.SideA) == suiting.p_ID)) {
                                    _Dict_Synch(m_KeysWithoutTrueEDict, key, WithoutTrueE);
                                }

                            } //if
                            // Cylinder-suiting membership in the Rot dictionary follows
                            // p_IsCylSuiting_Rot as the record currently reports it.
                            if (suiting.p_IsCylSuiting) {
                                _Dict_Synch(m_CylSuitingsRotDict, suiting, suiting.p_IsCylSuiting_Rot);
                            }
                        }
                    }
                    break;
                default:
                    MyEnvironment.ShowDebugMsgBox();
                    break;
            }
        }
        public override void AddCylSuiting(object Rec, MyForm_Worker Worker) {
            MyRecMain_Suiting CylSuiting = Rec as MyRecMain_Suiting;
            // Adding is allowed only after a full load. A null record, a record that is not a
            // suiting, or a suiting of another lock system is ignored silently.
            if (PartialMatrix)
                throw new Exception();
            if (CylSuiting == null || CylSuiting.p_LockSysID != p_LockSys.p_ID)
                return;

            // Only the all-dictionary is updated; after a full load, m_CylSuitingsDict is the same
            // instance, so the suiting shows up there as well.
            m_CylSuitingsAllDict.Add(CylSuiting.p_ID, CylSuiting);
        }

        public override void AddKeySuiting(object Rec, MyForm_Worker Worker) {
            MyRecMain_Suiting KeySuiting = Rec as MyRecMain_Suiting;
            if (PartialMatrix)
                throw new Exception();
            if (KeySuiting == null || KeySuiting.p_LockSysID != p_LockSys.p_ID)
                return;

            // Cancellation between steps can leave the suiting added to the all-dictionary without
            // its WithoutTrueE and Rot entries.
            if (MyForm_Worker.IsCancellationPending(Worker)) return;
            m_KeySuitingsAllDict.Add(KeySuiting.p_ID, KeySuiting);

            if (MyForm_Worker.IsCancellationPending(Worker)) return;
            bool WithoutTrueE; bool ShowWhenRot;
            _QueryKeySuitingInfo(KeySuiting, out WithoutTrueE, out ShowWhenRot);

            if (MyForm_Worker.IsCancellationPending(Worker)) return;
            if (WithoutTrueE) {
                m_KeySuitingsWithoutTrueEDict.Add(KeySuiting.p_ID, KeySuiting);
            }
            if (MyForm_Worker.IsCancellationPending(Worker)) return;
            if (ShowWhenRot) {
                m_KeySuitingsRotDict.Add(KeySuiting.p_ID, KeySuiting);
            }
        }
        /// <summary>
        /// Comparer for sorting matrix records after preparation; Sort and _PrepareCyls use it.
        /// </summary>
        IComparer<IMyMatrixRec> GetComparer_Matrix(MyTblMain tbl) {
            return tbl.NewComparer_MatrixRec();
        }

        /// <summary>
        /// For Struct_Filtered loads on a YN structure, the structure's own matrix ordering is
        /// used. Any other structure in that mode shows a debug message and falls back to the
        /// table's default grid-row comparer.
        /// </summary>
        IComparer<MyGridRowBase> GetComparer_GridRow(MyTblMain tbl) {
            var Info = m_loadInfo;
            if (Info.m_type == MxLoadDataType.Struct_Filtered) {
                if (p_LockSys.p_Stu is MyStu_YN stu_YN) {
                    return stu_YN.GetComparer_GridRow(tbl, CompareFlag.Struct_Matrix);
                } else {
                    MyEnvironment.ShowDebugMsgBox();
                }
            }
            return tbl.NewComparer_GridRow();
        }

        /// <summary>
        /// Schlüssel einlesen und aufbereiten
        /// </summary>
        void _PrepareKeys(MyForm_Worker Worker) {
            string strKeyDesc;
            int MxQuantity;
            // Key rows come from the load info, so a partial load prepares only its own keys; they
            // are sorted before packing, so the first key met per description is the group's
            // representative.
            var List = m_loadInfo.m_dict[TblID_Main.Key];

            List.SortExt(GetComparer_GridRow(MyTblMain.p_Key));
            MyDictionary<string, MyRecMain_Key> dict = new MyDictionary<string, MyRecMain_Key>();
            MyDictionary<string, MyRecMain_Key> dictWithoutTrueE = new MyDictionary<string, MyRecMain_Key>();
            foreach (MyRecMain_Key CurRow in List) {
                if (MyForm_Worker.IsCancellationPending(Worker))
                    return;
                if (CurRow == null || CurRow.p_LockSysID != p_LockSys.p_ID)
                    return;

                // The matrix quantities on each key are reset before being derived again, so
                // repeated loads do not add up.
                CurRow.p_MxQuantity = 0;
                CurRow.p_MxPackedQuantity = 0;
                CurRow.p_MxPackedQuantityWithoutTrueE = 0;

                // In an order load, keys belonging to another order count as 0, and so do
                // destroyed keys. Otherwise the key's own quantity is used.
                if (m_loadInfo.m_type == MxLoadDataType.Order
                    && m_loadInfo.m_recOrder != null && CurRow.p_OrderID != m_loadInfo.m_recOrder.p_ID) {
                    MxQuantity = 0;
                } else {
                    switch (CurRow.p_Status) {
                        case Status.Key_Destroied:
                            MxQuantity = 0;
                            break;
                        default:
                            MxQuantity = CurRow.p_Quantity;
                            break;
                    }
                }
                CurRow.p_MxQuantity = MxQuantity;
                m_KeysDict.Add(CurRow.p_ID, CurRow);

                strKeyDesc = CurRow.p_Desc_VirtDisp;
                // Keys with a non-blank display description are packed. For keys P (desc "D", qty
                // 2) and Q (desc "D", qty 3), P enters the packed dictionary with
                // p_MxPackedQuantity 5, and Q keeps 0 and is left out. Keys with a blank
                // description are each packed alone.
                bool pack = string.IsNullOrWhiteSpace(strKeyDesc) == false;
                if (pack) { // Check for Ausführungen
                    MyRecMain_Key PackedKey;
                    if (dict.TryGetValue(strKeyDesc, out PackedKey)) {
                        PackedKey.p_MxPackedQuantity = PackedKey.p_MxPackedQuantity + MxQuantity;
                    } else {
                        CurRow.p_MxPackedQuantity = MxQuantity;
                        dict.Add(strKeyDesc, CurRow);
                        m_KeysPackedDict.Add(CurRow.p_ID, CurRow);
                    } // if
                } else {
                    m_KeysPackedDict.Add(CurRow.p_ID, CurRow);
                } // if
                bool bIsWithoutTrueE;
                // A key with no suiting counts as WithoutTrueE. This needs
                // _PrepareOtherKeySuitings to have filled m_KeySuitingsWithoutTrueEDict first.
                MyRecMain_Suiting keySuiting = CurRow.GetForeignRec_Suiting(RecFlag.None);
                if (keySuiting == null) {
                    bIsWithoutTrueE = true;
                } else {
                    bIsWithoutTrueE = m_KeySuitingsWithoutTrueEDict.ContainesKey(keySuiting.p_ID);
                }
                if (bIsWithoutTrueE == true) {
                    m_KeysWithoutTrueEDict.Add(CurRow.p_ID, CurRow);
                    // The WithoutTrueE view is packed with its own description dictionary and its
                    // own quantity field, so its groups and sums cover only WithoutTrueE keys.
                    if (pack) { // Check for Ausführungen
                        MyRecMain_Key PackedKey;
                        if (dictWithoutTrueE.TryGetValue(strKeyDesc, out PackedKey)) {
                            PackedKey.p_MxPackedQuantityWithoutTrueE = PackedKey.p_MxPackedQuantityWithoutTrueE + MxQuantity;
                        } else {
                            CurRow.p_MxPackedQuantityWithoutTrueE = MxQuantity;
                            dictWithoutTrueE.Add(strKeyDesc, CurRow);
                            m_KeysPackedWithoutTrueEDict.Add(CurRow.p_ID, CurRow);
                        } // if
                    } else {
                        m_KeysPackedWithoutTrueEDict.Add(CurRow.p_ID, CurRow);
                    } // if
                } // if
            } // foreach
        }
        /// <summary>
        /// Zylinder einlesen und aufbereiten
        /// </summary>
        void _PrepareCyls(MyForm_Worker Worker) {

            // Maps each display description to its packed representative; side-A and side-B
            // descriptions share this map, so equal texts on either side fall into one group.
            MyDictionary<string, MyRecMain_Cyl> dict = new MyDictionary<string, MyRecMain_Cyl>();
            foreach (MyRecMain_Cyl CurRow in m_loadInfo.m_dict[TblID_Main.Cyl]) {
                if (MyForm_Worker.IsCancellationPending(Worker))
                    return;
                if (CurRow == null || CurRow.p_LockSysID != p_LockSys.p_ID)
                    return;

                CurRow.p_MxQuantity = 0;
                CurRow.p_MxKeyQuantity = 0;
                CurRow.p_MxPackedQuantity = 0;
                CurRow.p_MxPackedKeyQuantity = 0;

                int MxQuantity; int MxQuantityA; int MxQuantityB;
                // Quantities are zeroed by the same rules as for keys: another order in an order
                // load, or a destroyed cylinder. The side-A and side-B key quantities are zeroed
                // with them.
                if (m_loadInfo.m_type == MxLoadDataType.Order
                    && m_loadInfo.m_recOrder != null && CurRow.p_OrderID != m_loadInfo.m_recOrder.p_ID) {
                    MxQuantity = 0; MxQuantityA = 0; MxQuantityB = 0;
                } else {
                    switch (CurRow.p_Status) {
                        case Status.Cyl_Destroied:
                            MxQuantity = 0; MxQuantityA = 0; MxQuantityB = 0;
                            break;
                        default:
                            MxQuantity = CurRow.p_Quantity;
                            MxQuantityA = CurRow.p_KeyQuantityA;
                            MxQuantityB = CurRow.p_KeyQuantityB;
                            break;
                    }
                }

                // The side-A row holds the cylinder quantity and the side-A key quantity; side B
                // gets its own row below.
                CurRow.p_MxQuantity = MxQuantity;
                CurRow.p_MxKeyQuantity = MxQuantityA;
                m_List_Cyl.Add(CurRow);

                string strKeyDesccA = CurRow.p_Desc_VirtDispA;
                //  wir ordnen nur das Objekt Seite A, aber bei der Abrechnung auch B
                //  bei pack müssen wir aber die normale Ordnung verlassen, und die
                //  Mengen addieren in A, und in der Mengenauswertung muss A neben B
                //  auftauchen.
                if (string.IsNullOrWhiteSpace(strKeyDesccA) == false) {
                    MyRecMain_Cyl PackedKey;
                    // Joining an existing group adds both the cylinder quantity and this side's
                    // key quantity to the representative.
                    if (dict.TryGetValue(strKeyDesccA, out PackedKey)) {
                        PackedKey.p_MxPackedQuantity = PackedKey.p_MxPackedQuantity + MxQuantity;
                        PackedKey.p_MxPackedKeyQuantity = PackedKey.p_MxPackedKeyQuantity + MxQuantityA;
                    } else {
                        CurRow.p_MxPackedQuantity = MxQuantity;
                        CurRow.p_MxPackedKeyQuantity = MxQuantityA;
                        dict.Add(strKeyDesccA, CurRow);
                        m_List_CylPacked.Add(CurRow);
                    } // if
                } else {
                    m_List_CylPacked.Add(CurRow);
                } // if

                // Struct_Filtered rows arrive with their side flags already set, and none is added
                // here. A row with neither side set triggers a debug message.
                if (m_loadInfo.m_type == MxLoadDataType.Struct_Filtered) {
                    // Immer gesetzt...
                    if (!CurRow.IsMxCylSideA && !CurRow.IsMxCylSideB) {
                        MyEnvironment.ShowDebugMsgBox();
                    }
                } else {
                    // A immer gesetzt...
                    CurRow.IsMxCylSideA = true;
                    // For other load types, the row itself stands for side A.
                    CurRow.IsMxCylSideB = false;
                    // Hat Zylinder B?
                    if (CurRow.GetTypeInfo().m_HasSideB == true) {
                        // For a cylinder type that has side B, a copy marked as side B is added
                        // with the same cylinder quantity and the side-B key quantity, and it is
                        // packed by its side-B description.
                        var CurRowB = (MyRecMain_Cyl)(CurRow.Cpy(CpyMode.Keep_UniqueValues));
                        CurRowB.IsMxCylSideA = false;
                        CurRowB.IsMxCylSideB = true;

                        CurRowB.p_MxQuantity = MxQuantity;
                        CurRowB.p_MxKeyQuantity = MxQuantityB;
                        m_List_Cyl.Add(CurRowB);
                        string strKeyDesccB = CurRowB.p_Desc_VirtDispB;

                        if (string.IsNullOrWhiteSpace(strKeyDesccB) == false) {
                            // 2) Check for Ausführungen
                            MyRecMain_Cyl PackedKey;
                            if (dict.TryGetValue(strKeyDesccB, out PackedKey)) {
                                PackedKey.p_MxPackedQuantity = PackedKey.p_MxPackedQuantity + MxQuantity;
                                PackedKey.p_MxPackedKeyQuantity = PackedKey.p_MxPackedKeyQuantity + MxQuantityB;
                            } else {
                                CurRowB.p_MxPackedQuantity = MxQuantity;
                                CurRowB.p_MxPackedKeyQuantity = MxQuantityB;
                                dict.Add(strKeyDesccB, CurRowB);
                                m_List_CylPacked.Add(CurRowB);
                            } // if
                        } else {
                            m_List_CylPacked.Add(CurRowB);
                        } // if
                    } // if
                } // if
            } // foreach
            // Both lists are sorted with the matrix comparer once all sides are added, so side-B
            // copies take their place in the order.
            m_List_Cyl.SortExt(GetComparer_Matrix(MyTblMain.p_Cyl));
            m_List_CylPacked.SortExt(GetComparer_Matrix(MyTblMain.p_Cyl));
        }

        /// <summary>
        /// Sorts every shown collection again with the matrix comparers. Cancellation between steps
        /// leaves the later collections in their previous order.
        /// </summary>
        public override void Sort(MyForm_Worker Worker) {
            if (MyForm_Worker.IsCancellationPending(Worker))
                return;
            IComparer<IMyMatrixRec> comparerKeySuiting = GetComparer_Matrix(MyTblMain.p_KeySuiting);
            IComparer<IMyMatrixRec> comparerCylSuiting = GetComparer_Matrix(MyTblMain.p_CylSuiting);
            IComparer<IMyMatrixRec> comparerKey = GetComparer_Matrix(MyTblMain.p_Key);
            IComparer<IMyMatrixRec> comparerCyl = GetComparer_Matrix(MyTblMain.p_Cyl);
            if (MyForm_Worker.IsCancellationPending(Worker))
                return;
            m_KeySuitingsDict.SortExt(comparerKeySuiting);
            if (MyForm_Worker.IsCancellationPending(Worker))
                return;
            m_KeySuitingsWithoutTrueEDict.SortExt(comparerKeySuiting);
            if (MyForm_Worker.IsCancellationPending(Worker))
                return;
            m_KeySuitingsRotDict.SortExt(comparerKeySuiting);
            if (MyForm_Worker.IsCancellationPending(Worker))
                return;
            m_CylSuitingsDict.SortExt(comparerCylSuiting);

            if (MyForm_Worker.IsCancellationPending(Worker))
                return;
            m_CylSuitingsRotDict.SortExt(comparerCylSuiting);

            if (MyForm_Worker.IsCancellationPending(Worker))
                return;
            m_KeysDict.SortExt(comparerKey);

            if (MyForm_Worker.IsCancellationPending(Worker))
                return;
            m_KeysPackedDict.SortExt(comparerKey);

            if (MyForm_Worker.IsCancellationPending(Worker))
                return;
            m_KeysWithoutTrueEDict.SortExt(comparerKey);
            if (MyForm_Worker.IsCancellationPending(Worker))
                return;
            m_KeysPackedWithoutTrueEDict.SortExt(comparerKey);

            if (MyForm_Worker.IsCancellationPending(Worker))
                return;
            m_List_Cyl.SortExt(comparerCyl);

            if (MyForm_Worker.IsCancellationPending(Worker))
                return;
            // Packed-Cylinder
            m_List_CylPacked.SortExt(comparerCyl);
        }

        public override MxCrossInfo Cross_GetInfo(MxCrossSign Sign,
                                    IMyMatrixRec_KeyOrCyl Cyl, IMyMatrixRec_KeyOrCyl Key,
                                    IMyMatrixRec_Suiting CylSuiting, IMyMatrixRec_Suiting KeySuiting) {
            MyRecMain_Suiting rec_CylSuiting = CylSuiting as MyRecMain_Suiting;
            MyRecMain_Suiting rec_KeySuiting = KeySuiting as MyRecMain_Suiting;
            // For key-structure planning types, the structure decides first, with the cylinder
            // side passed as a flag. Only when it returns null does the generic suiting-based
            // evaluation below run.
            if (p_LockSys.p_PlanningType == StuPlanningType.Key_Stu
                || p_LockSys.p_PlanningType == StuPlanningType.KeyLink_CUPS) {
                RecFlag flag = RecFlag.None;
                if (Cyl != null) {
                    flag |= Cyl.IsMxCylSideA ? RecFlag.SideA : RecFlag.SideB;
                }
                var cinfo = MyStu.GetCrossInfo(flag, Cyl as MyRecMain_Cyl, Key as MyRecMain_Key, rec_CylSuiting, rec_KeySuiting);
                if (cinfo != null)
                    return cinfo;
            }
            // Without both suitings, no cross can be looked up: key-structure planning types
            // report Error, and all others report NoSuiting.
            if (rec_CylSuiting == null || rec_KeySuiting == null) {
                // error
                if (p_LockSys.p_PlanningType == StuPlanningType.Key_Stu
                    || p_LockSys.p_PlanningType == StuPlanningType.KeyLink_CUPS) {
                    // hier normalerweise bereits abgearbeitet, mit cinfo kommt Ergebnis zustande...
                    return MxCrossInfo.Get(MxCrossSign.Error);
                } else {
                    return MxCrossInfo.Get(MxCrossSign.NoSuiting);
                }
            }
            MxCrossFlag flags;
            // A cross is Changeable unless the matrix is protected, the user lacks the
            // matrix-change privilege, or the planning-type rule below blocks it.
            if (Protected || MyPrivilege.p_CanChg_Matrix == false) {
                flags = MxCrossFlag.None;
            } else {
                switch (p_LockSys.p_PlanningType) {
                    case StuPlanningType.Key_Stu:
                    case StuPlanningType.KeyLink_CUPS:
                        // For key-structure types, only a protected free key suiting blocks the
                        // change.
                        if (rec_KeySuiting.p_ObjType == StuObjType.Key_Stu_Free
                            && DbM.IsProtected_Rec(rec_KeySuiting) == true) {
                            flags = MxCrossFlag.None;
                        } else {
                            flags = MxCrossFlag.Changeable;
                        }
                        break;
                    default:
                        // For other planning types, the change is blocked only when both suitings
                        // are protected.
                        if (DbM.IsProtected_Rec(rec_KeySuiting) == true && DbM.IsProtected_Rec(rec_CylSuiting) == true) {
                            flags = MxCrossFlag.None;
                        } else {
                            flags = MxCrossFlag.Changeable;
                        }
                        break;
                }
            }
            // Set comes from the current matrix and Changed from comparing it with the baseline. A
            // cross set now but not at load time yields Set|Changed; with no matrix loaded, both
            // read false.
            bool bIsSet = m_Matrix == null ? false : m_Matrix.Cross_IsSet(rec_CylSuiting, rec_KeySuiting);

            if (bIsSet == true)
                flags = flags | MxCrossFlag.Set;
            bool bInitial = m_InitialMatrix == null ? false : m_InitialMatrix.Cross_IsSet(rec_CylSuiting, rec_KeySuiting);
            if (bIsSet != bInitial)
                flags = flags | MxCrossFlag.Changed;

            return MxCrossInfo.Get(Sign, flags);
        }

        public override void Cross_Set(IMyMatrixRec_Suiting CylSuiting, IMyMatrixRec_Suiting KeySuiting,
                                       bool Set) {
            // The matrix is updated only when both arguments are MyRecMain_Suiting records, but
            // the base implementation is called in every case.
            if (m_Matrix != null) {
                MyRecMain_Suiting rec_CylSuiting = CylSuiting as MyRecMain_Suiting;
                MyRecMain_Suiting rec_KeySuiting = KeySuiting as MyRecMain_Suiting;
                if (rec_CylSuiting != null && rec_KeySuiting != null) {
                    m_Matrix.Cross_Set(rec_CylSuiting, rec_KeySuiting, Set);
                }
            }
            base.Cross_Set(CylSuiting, KeySuiting, Set);
        }



        /// <summary>
        /// Lädt die Matrix-Daten gemäß der Ladeinformation
        /// </summary>
        public void Load(MyMxLoadInfo loadInfo, MyForm_Worker worker) {
            // Every collection is cleared before reading, so a second Load replaces the previous
            // contents instead of merging with them.
            try {
                p_Loaded = false;
                m_loadInfo = loadInfo;
                m_KeySuitingsAllDict.Clear();
                m_KeySuitingsDict.Clear();
                m_KeySuitingsWithoutTrueEDict.Clear();
                m_KeySuitingsRotDict.Clear();

                m_CylSuitingsAllDict.Clear();
                m_CylSuitingsDict.Clear();
                m_CylSuitingsRotDict.Clear();

                m_KeysDict.Clear();
                m_KeysPackedDict.Clear();
                m_KeysWithoutTrueEDict.Clear();
                m_KeysPackedWithoutTrueEDict.Clear();

                m_List_Cyl.Clear();
                m_List_CylPacked.Clear();

                m_Dict_Suiting_Changed.Clear();
                m_Dict_Key_Changed.Clear();
                m_Dict_Cyl_Changed.Clear();

                _LoadFromDb(worker);
                p_Loaded = true;

            } catch {
            }
        }
        /// <summary>
        /// Liest die Matrix aus der Datenbank und bereitet die Datensätze auf
        /// </summary>
        void _LoadFromDb(MyForm_Worker worker) {
            try {
                if (p_LockSys == null)
                    return;
                if (MyForm_Worker.IsCancellationPending(worker))
                    return;

                // A null matrix ends the load before any preparation, leaving all collections
                // empty.
                m_Matrix = DbM_Cluster.M.Matrix_Load(p_LockSys.p_ID, worker);
                if (m_Matrix == null)
                    return;

                // The baseline is cloned straight after reading, so every Changed flag starts out
                // clear.
                m_InitialMatrix = m_Matrix.Clone();

                PartialMatrix = m_loadInfo.m_type != MxLoadDataType.LockSys;
                // m_loadInfo.Load runs before the prepare steps because they read
                // m_loadInfo.m_dict.
                m_loadInfo.Load(worker);

                // Order matters: cylinder suitings must exist before key suitings are classified,
                // and the classification must exist before keys are prepared. Cancellation is
                // checked before each step.
                Action<MyForm_Worker>[] prep = {
                    _PrepareKeySuitings,
                    _PrepareCylSuitings,
                    _PrepareOtherKeySuitings,
                    _PrepareOtherCylSuitings,
                    _PrepareKeys,
                    _PrepareCyls,
                };
                foreach (Action<MyForm_Worker> prepItem in prep) {
                    if (MyForm_Worker.IsCancellationPending(worker))
                        return;
                    prepItem(worker);
                }
            } catch {
                throw;
            }
        }


        /// <summary>
        /// These return the live internal dictionaries; after a full load, the key-suiting and
        /// cylinder-suiting ones are the same instances as the all-dictionaries.
        /// </summary>
        public override MySortedDictionary<int, IMyMatrixRec> p_Dict_KeySuiting { get { return m_KeySuitingsDict; } }
        public override MySortedDictionary<int, IMyMatrixRec> p_Dict_KeySuitingWithoutTrueE { get { return m_KeySuitingsWithoutTrueEDict; } }
        public override MySortedDictionary<int, IMyMatrixRec> p_Dict_KeySuitingRot { get { return m_KeySuitingsRotDict; } }
        public override MySortedDictionary<int, IMyMatrixRec> p_Dict_CylSuiting { get { return m_CylSuitingsDict; } }
        public override MySortedDictionary<int, IMyMatrixRec> p_Dict_CylSuitingRot { get { return m_CylSuitingsRotDict; } }
        public override MySortedDictionary<int, IMyMatrixRec> p_Dict_Key { get { return m_KeysDict; } }
        public override MySortedDictionary<int, IMyMatrixRec> p_Dict_KeyPacked { get { return m_KeysPackedDict; } }
        public override MySortedDictionary<int, IMyMatrixRec> p_Dict_KeyWithoutTrueE { get { return m_KeysWithoutTrueEDict; } }
        public override MySortedDictionary<int, IMyMatrixRec> p_Dict_KeyPackedWithoutTrueE { get { return m_KeysPackedWithoutTrueEDict; } }

        /// <summary>
        /// The cylinder lists are returned live and hold the side-B copies as separate entries.
        /// </summary>
        public override MyList<IMyMatrixRec> p_List_Cyl { get { return m_List_Cyl; } }
        public override MyList<IMyMatrixRec> p_List_CylPacked { get { return m_List_CylPacked; } }
        /// <summary>
        /// Column captions are read from the culture strings on each access.
        /// </summary>
        public override string p_Text_KeySuiting { get { return MyCult.GetStr(StrID.KeySuiting); } }
        public override string p_Text_CylSuiting { get { return MyCult.GetStr(StrID.CylSuiting); } }
        public override string p_Text_Key { get { return MyCult.GetStr(StrID.Key); } }
        public override string p_Text_Cyl { get { return MyCult.GetStr(StrID.Cyl); } }
    }
}
