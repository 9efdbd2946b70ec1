/*
 * Plans, checks and writes a KWD text export of records such as lock systems, keys, cylinders,
 * suitings, orders, persons and journal rows. The constructor reads the export type, table and
 * version from the dialog data. Through Init and _Init it registers one MyKwdModExp module per
 * record id in m_Dict_Rid2ModExp, in the order that later drives the dialog, the analysis and the
 * file. Job_Analyse runs Analyse: Analyse_Enter checks the selection, each module loads its
 * records, and Analyse_Leave runs the configured tests and sets module statuses. Job_Export then
 * runs Export, which writes every selected module to m_DlgData.p_FileName. The public Format_*
 * methods each turn one field of one export record into text, using shared state such as the
 * master order or lock system, the faked lock systems and the order-item Guid maps; the remaining
 * methods feed the status grid and the error dialog.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Properties;
using KeyMagic.Sources.Article;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Dialogs;
using KeyMagic.Threading;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using MyRecB = KeyMagic.Sources.DataBase.MyDbMaster<KeyMagic.Sources.DataBase.TblID_Main, KeyMagic.Sources.DataBase.FldID_Main>.MyRecB;

namespace KeyMagic.Sources
{
    /// <summary>
    /// Holds one export run: the module table, the export flags, the chosen delimiter and the
    /// per-run lookup maps. It also supplies the field formatters the modules use. Dispose does
    /// nothing, so disposing an instance releases none of the dictionaries it holds.
    /// </summary>
    public class MyKwdExp : MyKwd, IMyExp, IMyImpExp, IDisposable
    {
        #region Member

        /// <summary>
        /// The constructor overwrites this with each new instance, so it always points at the most
        /// recently built exporter. Format_Spec reads p_Vers through this field for K_OldType and
        /// D_OldType, so those two cases take the version of the newest instance rather than of
        /// this.
        /// </summary>
        static public MyKwdExp m_KwdExp;        // Not nice, but ok for now!
        /// <summary>
        /// Source of the export type, table, record list, version, file name and form. Most p_
        /// properties below read straight through to it.
        /// </summary>
        public MyDlgData_Export m_DlgData;

        /// <summary>
        /// Last result handed to DisplayGridData. It starts as m_Res_Unknown until the first grid
        /// update.
        /// </summary>
        public MyImpExpResult m_Result;
        /// <summary>
        /// Bit set of KwdExpFlag values. _Init sets it from the chosen configuration, adds
        /// Article_AddAsterisk for Kwd_13, and may correct Clear_FK_Key_Pers afterwards; IsFlagSet
        /// and SetFlag read and change it.
        /// </summary>
        private KwdExpFlag m_ExpFlag;

        /// <summary>
        /// Filled only by _Init. Its entries are ordered by the position each module had in the
        /// list passed to _Init, Header first, so walking p_List gives the dialog, load and export
        /// order.
        /// </summary>
        public MySortedDictionary<KwdRid, MyKwdModExp> m_Dict_Rid2ModExp;          // only dlg support
        /// <summary>
        /// Written by Create_OrderItemGuid_ForKey when a caller passes this map, and read by
        /// Format_FK_OrderItem for Key records. Keys that compare equal as MyOrderItemDictKey share
        /// one value.
        /// </summary>
        public MyDictionary<Guid, Guid> m_Dict_KeyGuid2Guid;                    // Origin Key.Guid to OrderItemGuid
        /// <summary>
        /// Cylinder counterpart of m_Dict_KeyGuid2Guid. It is filled through
        /// Create_OrderItemGuid_ForCyl and read by Format_FK_OrderItem for Cyl records.
        /// </summary>
        public MyDictionary<Guid, Guid> m_Dict_CylGuid2Guid;                    // Origin Cyl.Guid to OrderItemGuid

        /// <summary>
        /// Combo box entries built by _Init_Delimiter. The field stays null when Init reaches no
        /// _Init call, for example for an unknown export type.
        /// </summary>
        public MyList<MyComboBoxItem> m_List_Delimiter;

        /// <summary>
        /// Set by Analyse_Enter only in Comb_Lock mode, to the single lock system being exported.
        /// Format_Spec compares against it for L_Master.
        /// </summary>
        public MyRecMain_LockSys m_Master_LockSys;
        /// <summary>
        /// Set by Analyse_Enter in the three order modes to the single selected order. The article
        /// formatter compares a key's or cylinder's p_OrderID with it.
        /// </summary>
        public MyRecMain_Order m_Master_Order;

        /// <summary>
        /// Cache of invented lock system records, one per SystemType, created on first request by
        /// GetFakedLockSys and reused for the rest of the run.
        /// </summary>
        public MyDictionary<SystemType, MyRecMain_LockSys> m_Dict_Faked_LockSys;
        /// <summary>
        /// Static, so one media-type table serves every instance. It stays null until
        /// EnsureMediaTypeDict first builds it.
        /// </summary>
        private static MyDictionary_BiDirectional<EposMediaType, string> dictEposMediaType = null;

        #endregion
        #region Init

        /// <summary>
        /// Builds the empty lookup maps and then calls Init, which picks the modules for the
        /// selected type. DlgData must already carry the selected type, table and version, because
        /// Init reads them through p_Type, p_Tbl and p_Vers.
        /// </summary>
        public MyKwdExp(MyDlgData_Export DlgData)
            : base()
        {
            m_KwdExp = this;            // Not nice, but ok for now!
            m_DlgData = DlgData;

            m_Dict_Rid2ModExp = new MySortedDictionary<KwdRid, MyKwdModExp>();
            m_Dict_KeyGuid2Guid = new MyDictionary<Guid, Guid>();
            m_Dict_CylGuid2Guid = new MyDictionary<Guid, Guid>();

            m_Dict_Faked_LockSys = new MyDictionary<SystemType, MyRecMain_LockSys>();

            m_Result = MyImpExpResult.m_Res_Unknown;

            // Must come after the dictionaries are created, since _Init adds every module to
            // m_Dict_Rid2ModExp.
            Init();
        }
        /// <summary>
        /// Returns one invented lock system per SystemType. The first call for a type creates it
        /// through DbM_Cluster.M.NewRec_LockSys with Conventional planning and caches it; every
        /// later call for that type returns the same record, so all export records share it.
        /// </summary>
        public MyRecMain_LockSys GetFakedLockSys(SystemType st, IMyWorker Worker)
        {
            if( m_Dict_Faked_LockSys.TryGetValue(st, out MyRecMain_LockSys Stat) == false )
            {
                Stat = DbM_Cluster.M.NewRec_LockSys(st, StuPlanningType.Conventional);
                m_Dict_Faked_LockSys.Add(st, Stat);
            }
            return(Stat);
        }

        #endregion

        #region Interface

        /// <summary>
        /// These four read the dialog's current selection on every access. If the version changes
        /// after construction, p_Vers changes too, but the modules built by Init keep the flags
        /// chosen for the old version.
        /// </summary>
        public MyImpExpTypeItem p_Type => m_DlgData.m_ImpExpType.p_Sel;
        public MyList<MyGridRowBase> p_List_Rec => m_DlgData.p_List;
        public MyTblMain p_Tbl => m_DlgData.p_Tbl;
        public ImpExpVers p_Vers => m_DlgData.p_Version;

        /// <summary>
        /// Chosen file delimiter. _Init_Delimiter sets it to Semicolon or to the first entry of the
        /// allowed list; the dialog may change it through this setter.
        /// </summary>
        public KwdDelimiter p_Delimiter { get; set; }
        /// <summary>
        /// Casts the enum to char, so each KwdDelimiter's numeric value is used directly as the
        /// character written between fields.
        /// </summary>
        public string p_Delimiter_AsStr => ((char)p_Delimiter).ToString();
        public string p_Delimiter_AsText => MyFldValues.GetDispText(p_Delimiter);
        public MyList<MyComboBoxItem> ComboBoxList_Delimiter => m_List_Delimiter;

        /// <summary>
        /// True only when every bit of Flag is set. A combined flag needs all its parts, and
        /// passing KwdExpFlag.None (zero) always yields true.
        /// </summary>
        public bool IsFlagSet(KwdExpFlag Flag)
        {
            return((m_ExpFlag & Flag) == Flag);
        }
        /// <summary>
        /// Sets or clears all bits of Flag without touching the other bits of m_ExpFlag.
        /// </summary>
        public void SetFlag(KwdExpFlag Flag, bool Set)
        {
            if( Set == true )
            {
                m_ExpFlag |= Flag;
            }
            else
            {
                m_ExpFlag &= ~Flag; ;
            }
        }
        /// <summary>
        /// Both read m_ExpFlag. Among the configurations in Init, only the two Comb_Ord types set
        /// Has_CheckBox_KeyCyl_Affected, and only KWD_Ord_Total starts with KeyCyl_Affected set.
        /// </summary>
        public bool p_Has_CheckBox_KeyCyl_Affected => IsFlagSet(KwdExpFlag.Has_CheckBox_KeyCyl_Affected);
        public bool p_KeyCyl_Affected => IsFlagSet(KwdExpFlag.KeyCyl_Affected);

        /// <summary>
        /// Relies on Recs_HasAnyErr and Recs_HasAnyHint, which only Test sets. Before analysis this
        /// stays false; ErrDlg_Show uses it to decide whether to open the error dialog.
        /// </summary>
        public bool HasAny_ErrOrHint => m_Dict_Rid2ModExp.p_List.Any(x => x.Recs_HasAnyErr == true || x.Recs_HasAnyHint == true);

        #endregion
        #region Helper

        /// <summary>
        /// Chooses the module set from the export mode, and for some modes from the table or exact
        /// type. Each _NewModExp argument becomes one module, and the argument order is the module
        /// order used everywhere later. Types that reach a default branch register no modules at
        /// all.
        /// </summary>
        public void Init()
        {
            switch( p_Type.Mode )
            {
                case ImpExpFlag.List:
                    {
                        // Plain list exports are configured per source table. The passed records
                        // feed the PassedList module, and related modules query from them.
                        switch( p_Tbl.p_TblID )
                        {
                            case TblID_Main.JourKey:
                                // Kwd_13 journal layout. The Journal module always carries
                                // Dependend and both Merge flags, adds Merge_Journal for Kwd_13
                                // and is built with the version array {Kwd_13}. JourKey gets
                                // Dependend and the Merge flags only for other versions. Lock
                                // systems are gathered from the passed journal rows through
                                // AllFrom_JourKey.
                                _Init( KwdExpFlag.None,
                                    _NewModExp(KwdRid.Journal, KwdExpQueryMode.None, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | (p_Vers == ImpExpVers.Kwd_13 ? KwdExpModuleFlag.Merge_Journal : 0), new Exp_Test[] { Exp_Test.Err_Unique }, new ImpExpVers[] { ImpExpVers.Kwd_13 } ),
                                    _NewModExp(KwdRid.JourKey, KwdExpQueryMode.PassedList, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record | (p_Vers == ImpExpVers.Kwd_13 ? 0 : KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master), new Exp_Test[] { Exp_Test.Err_Unique }),
                                    _NewModExp(KwdRid.LockSys, KwdExpQueryMode.AllFrom_JourKey, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique })
                                    );
                                break;
                            case TblID_Main.JourCyl:
                                // Same pattern as the key journal, with JourCyl as the passed list
                                // and lock systems gathered through AllFrom_JourCyl.
                                _Init( KwdExpFlag.None,
                                    _NewModExp(KwdRid.Journal, KwdExpQueryMode.None, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | (p_Vers == ImpExpVers.Kwd_13 ? KwdExpModuleFlag.Merge_Journal : 0), new Exp_Test[] { Exp_Test.Err_Unique }, new ImpExpVers[] { ImpExpVers.Kwd_13 } ),
                                    _NewModExp(KwdRid.JourCyl, KwdExpQueryMode.PassedList, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record | (p_Vers == ImpExpVers.Kwd_13 ? 0 : KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master), new Exp_Test[] { Exp_Test.Err_Unique }),
                                    _NewModExp(KwdRid.LockSys, KwdExpQueryMode.AllFrom_JourCyl, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique })
                                    );
                                break;
                            case TblID_Main.JourOrd:
                                // Order journal rows have no LockSys module. The record id for the
                                // passed list comes from Tbl2KwdRid for the current table, which
                                // for this table is expected to be JourOrd.
                                _Init( KwdExpFlag.None,
                                    _NewModExp(KwdRid.Journal, KwdExpQueryMode.None, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | (p_Vers == ImpExpVers.Kwd_13 ? KwdExpModuleFlag.Merge_Journal : 0), new Exp_Test[] { Exp_Test.Err_Unique }, new ImpExpVers[] { ImpExpVers.Kwd_13 } ),
                                    _NewModExp(MyImpExp_KWD.Tbl2KwdRid(p_Tbl), KwdExpQueryMode.PassedList, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record | (p_Vers == ImpExpVers.Kwd_13 ? 0 : KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master), new Exp_Test[] { Exp_Test.Err_Unique })
                                    );
                                break;
                            case TblID_Main.CylSuiting:
                            case TblID_Main.KeySuiting:
                                // Both suiting tables share one configuration. The Suiting module
                                // has no Enable flag and gets the unique field list Suiting_GUID
                                // then Suiting_Unique_VirtDisp. The passed KeySuiting or
                                // CylSuiting rows come from Tbl2KwdRid, and lock systems are
                                // gathered from the suitings.
                                _Init(KwdExpFlag.None,
                                    _NewModExp(KwdRid.Suiting, KwdExpQueryMode.None, KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master, new FldID_Main[] { FldID_Main.Suiting_GUID, FldID_Main.Suiting_Unique_VirtDisp }),
                                    _NewModExp(MyImpExp_KWD.Tbl2KwdRid(p_Tbl), KwdExpQueryMode.PassedList, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique }),
                                    _NewModExp(KwdRid.LockSys, KwdExpQueryMode.AllFrom_Suitings, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique })
                                    );
                                break;
                            case TblID_Main.Key:
                                // Keys plus the lock systems and Epos records reached from them.
                                // The Epos module gets the version array {Kwd_20}.
                                _Init( KwdExpFlag.None,
                                    _NewModExp(KwdRid.Key, KwdExpQueryMode.PassedList, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique }),
                                    _NewModExp(KwdRid.LockSys, KwdExpQueryMode.AllFrom_Key, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique }),
                                    _NewModExp(KwdRid.Epos, KwdExpQueryMode.AllFrom_Key, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique }, new ImpExpVers[] { ImpExpVers.Kwd_20 } )
                                    );
                                break;
                            case TblID_Main.Cyl:
                                // Cylinders plus the lock systems reached from them.
                                _Init(KwdExpFlag.None,
                                    _NewModExp(KwdRid.Cyl, KwdExpQueryMode.PassedList, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique }),
                                    _NewModExp(KwdRid.LockSys, KwdExpQueryMode.AllFrom_Cyl, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique })
                                    );
                                break;
                            case TblID_Main.Person:
                                // Persons export as a single module, with no related modules.
                                _Init(KwdExpFlag.None,
                                    _NewModExp(MyImpExp_KWD.Tbl2KwdRid(p_Tbl), KwdExpQueryMode.PassedList, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique })
                                    );
                                break;
                            case TblID_Main.Build:
                                // Single module for the Build table.
                                _Init(KwdExpFlag.None,
                                    _NewModExp(MyImpExp_KWD.Tbl2KwdRid(p_Tbl), KwdExpQueryMode.PassedList, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, new Exp_Test[] {Exp_Test.Err_Unique })
                                    );
                                break;
                            case TblID_Main.Order:
                                // Orders plus their lock systems. The LockSys module gets the
                                // version array {Kwd_20}.
                                _Init(KwdExpFlag.None,
                                    _NewModExp(MyImpExp_KWD.Tbl2KwdRid(p_Tbl), KwdExpQueryMode.PassedList, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, new Exp_Test[] {Exp_Test.Err_Unique }),
                                    _NewModExp(KwdRid.LockSys, KwdExpQueryMode.AllFrom_Order, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, new Exp_Test[] {Exp_Test.Err_Unique}, new ImpExpVers[] { ImpExpVers.Kwd_20 } )
                                    );

                                break;
                            default:
                                // Any other table exports as one module whose id comes from
                                // Tbl2KwdRid.
                                _Init(KwdExpFlag.None,
                                    _NewModExp(MyImpExp_KWD.Tbl2KwdRid(p_Tbl), KwdExpQueryMode.PassedList, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique })
                                    );
                                break;
                        }
                    }
                    break;
                case ImpExpFlag.Comb_All:
                    // Full database export: most modules use query mode All. KeySuiting,
                    // CylSuiting, Journal and Conn_Pers_Ord use None. MechFunc queries from the
                    // suitings, and Epos from the lock systems. Pers adds Dispatch only for
                    // Kwd_13.
                    _Init( KwdExpFlag.None,
                        _NewModExp(KwdRid.LockSys, KwdExpQueryMode.All, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique }),
                        _NewModExp(KwdRid.Key, KwdExpQueryMode.All, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique }),
                        _NewModExp(KwdRid.Cyl, KwdExpQueryMode.All, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique }),
                        _NewModExp(KwdRid.Suiting, KwdExpQueryMode.All, KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master),
                        _NewModExp(KwdRid.KeySuiting, KwdExpQueryMode.None, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique }),
                        _NewModExp(KwdRid.CylSuiting, KwdExpQueryMode.None, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique }),
                        _NewModExp(KwdRid.Build, KwdExpQueryMode.All, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique }),
                        _NewModExp(KwdRid.Order, KwdExpQueryMode.All, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique }),
                        _NewModExp(KwdRid.Pers, KwdExpQueryMode.All, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record | (p_Vers == ImpExpVers.Kwd_13 ? KwdExpModuleFlag.Dispatch : 0), new Exp_Test[] { Exp_Test.Err_Unique }),
                        _NewModExp(KwdRid.Journal, KwdExpQueryMode.None, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | (p_Vers == ImpExpVers.Kwd_13 ? KwdExpModuleFlag.Merge_Journal : 0), new Exp_Test[] { Exp_Test.Err_Unique }, new ImpExpVers[] { ImpExpVers.Kwd_13 }),
                        _NewModExp(KwdRid.JourKey, KwdExpQueryMode.All, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record | (p_Vers == ImpExpVers.Kwd_13 ? 0 : KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master), new Exp_Test[] { Exp_Test.Err_Unique }),
                        _NewModExp(KwdRid.JourCyl, KwdExpQueryMode.All, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record | (p_Vers == ImpExpVers.Kwd_13 ? 0 : KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master), new Exp_Test[] { Exp_Test.Err_Unique }),
                        _NewModExp(KwdRid.JourOrd, KwdExpQueryMode.All, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record | (p_Vers == ImpExpVers.Kwd_13 ? 0 : KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master), new Exp_Test[] { Exp_Test.Err_Unique }),
                        _NewModExp(KwdRid.MechFunc, KwdExpQueryMode.AllFrom_Suitings, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record),
                        _NewModExp(KwdRid.Epos, KwdExpQueryMode.AllFrom_LockSys, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique }, new ImpExpVers[] { ImpExpVers.Kwd_20 } ),
                        _NewModExp(KwdRid.Conn_Pers_Ord, KwdExpQueryMode.None, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record, new ImpExpVers[] { ImpExpVers.Kwd_13 })
                        );
                        break;
                case ImpExpFlag.Comb_Ord_Stu:
                    switch( p_Type.m_Type )
                    {
                        case ImpExpType.KWD_Ord_Stu_New:
                            // New order with structure. Only Semicolon is offered as delimiter,
                            // and the flags clear status and foreign person keys and create
                            // missing keys and cylinders. Key and Cyl are Required, carry Header,
                            // MustBeAbove and MustBeBelow, and run the strict
                            // Err_KeyCyl_MechElec_Unique test. Only Key adds
                            // ErrOrHint_Cross_HasAny.
                            _Init( KwdExpFlag.ClearStatus | KwdExpFlag.CreateMissingKey | KwdExpFlag.CreateMissingCyl | KwdExpFlag.Export | KwdExpFlag.Clear_FK_Key_Pers | KwdExpFlag.ShowSymelorWebPortalMsg ,
                                new KwdDelimiter[] { KwdDelimiter.Semicolon },
                                _NewModExp(KwdRid.Order, KwdExpQueryMode.PassedList, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Header | KwdExpModuleFlag.Required | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record | KwdExpModuleFlag.ClearMasterGuid, new Exp_Test[] { Exp_Test.Err_Unique }),
                                _NewModExp(KwdRid.Key, KwdExpQueryMode.AllFrom_Order_Symelor_Struct, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Header | KwdExpModuleFlag.Required | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record | KwdExpModuleFlag.ClearMasterGuid | KwdExpModuleFlag.MustBeAbove | KwdExpModuleFlag.MustBeBelow | KwdExpModuleFlag.Key_Epos, new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Err_KeyCyl_HasLockSys, Exp_Test.Err_KeyCyl_Quantity, Exp_Test.Err_Key_Epos, Exp_Test.Err_Desc_Valid, Exp_Test.Err_KeyCyl_MechElec_Unique, Exp_Test.Err_KeyCyl_Article, Exp_Test.ErrOrHint_Cross_HasAny} ),
                                _NewModExp(KwdRid.Cyl, KwdExpQueryMode.AllFrom_Order_Symelor_Struct, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Header | KwdExpModuleFlag.Required | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record | KwdExpModuleFlag.ClearMasterGuid | KwdExpModuleFlag.MustBeAbove | KwdExpModuleFlag.MustBeBelow, new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Err_KeyCyl_HasLockSys, Exp_Test.Err_KeyCyl_Quantity, Exp_Test.Err_Desc_Valid, Exp_Test.Err_KeyCyl_MechElec_Unique, Exp_Test.Err_KeyCyl_Article }),
                                _NewModExp(KwdRid.LockSys, KwdExpQueryMode.AllFrom_Order_Symelor_Struct, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record | KwdExpModuleFlag.ClearMasterGuid, new Exp_Test[] {Exp_Test.Err_Unique, Exp_Test.Err_LockSys_MultipleSymelorMechSuitingUnique, Exp_Test.Err_LockSys_Symelor_Stu_YN }),
                                _NewModExp(KwdRid.Suiting, KwdExpQueryMode.AllFrom_Order_Symelor_Struct, KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master),
                                _NewModExp(KwdRid.KeySuiting, KwdExpQueryMode.None, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record | KwdExpModuleFlag.ClearMasterGuid, new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Err_Desc_Valid, Exp_Test.Err_Unique_Suiting, Exp_Test.Hint_Suiting_Unused } ),
                                _NewModExp(KwdRid.CylSuiting, KwdExpQueryMode.None, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record | KwdExpModuleFlag.ClearMasterGuid, new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Err_Desc_Valid, Exp_Test.Err_Unique_Suiting, Exp_Test.Hint_Suiting_Unused } ),
                                _NewModExp(KwdRid.Build, KwdExpQueryMode.AllFrom_Cyl, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique}, new ImpExpVers[] { ImpExpVers.Kwd_13 } ),
                                _NewModExp(KwdRid.Pers, KwdExpQueryMode.AllFrom_Order, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record | (p_Vers == ImpExpVers.Kwd_13 ? KwdExpModuleFlag.Dispatch : 0), new Exp_Test[] { Exp_Test.Err_Unique}, new ImpExpVers[] { ImpExpVers.Kwd_13 } ),
                                _NewModExp(KwdRid.MechFunc, KwdExpQueryMode.AllFrom_Suitings, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record),
                                _NewModExp(KwdRid.Epos, KwdExpQueryMode.AllFrom_Order_Symelor_Struct, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique }, new ImpExpVers[] { ImpExpVers.Kwd_20 }),
                                _NewModExp(KwdRid.Conn_Pers_Ord, KwdExpQueryMode.None, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record, new ImpExpVers[] { ImpExpVers.Kwd_13 })
                                );
                            break;
                        case ImpExpType.KWD_Ord_Stu_Reorder:
                            // Reorder with structure. It differs from the new-order set in that
                            // Key and Cyl carry Reorder_Item instead of MustBeAbove and run
                            // Hint_KeyCyl_MechElec_Unique instead of the error variant. Epos also
                            // lacks Merge_Master here.
                            _Init( KwdExpFlag.ClearStatus | KwdExpFlag.CreateMissingKey | KwdExpFlag.CreateMissingCyl | KwdExpFlag.Export | KwdExpFlag.Clear_FK_Key_Pers | KwdExpFlag.ShowSymelorWebPortalMsg ,
                                new KwdDelimiter[] { KwdDelimiter.Semicolon },
                                _NewModExp(KwdRid.Order, KwdExpQueryMode.PassedList, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Header | KwdExpModuleFlag.Required | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record | KwdExpModuleFlag.ClearMasterGuid, new Exp_Test[] { Exp_Test.Err_Unique }),
                                _NewModExp(KwdRid.Key, KwdExpQueryMode.AllFrom_Order_Symelor_Struct, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Header | KwdExpModuleFlag.Required | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record | KwdExpModuleFlag.ClearMasterGuid | KwdExpModuleFlag.MustBeBelow | KwdExpModuleFlag.Reorder_Item | KwdExpModuleFlag.Key_Epos, new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Err_KeyCyl_HasLockSys, Exp_Test.Err_KeyCyl_Quantity, Exp_Test.Err_Key_Epos, Exp_Test.Err_Desc_Valid, Exp_Test.Hint_KeyCyl_MechElec_Unique, Exp_Test.Err_KeyCyl_Article, Exp_Test.ErrOrHint_Cross_HasAny} ),
                                _NewModExp(KwdRid.Cyl, KwdExpQueryMode.AllFrom_Order_Symelor_Struct, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Header | KwdExpModuleFlag.Required | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record | KwdExpModuleFlag.ClearMasterGuid | KwdExpModuleFlag.MustBeBelow | KwdExpModuleFlag.Reorder_Item, new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Err_KeyCyl_HasLockSys, Exp_Test.Err_KeyCyl_Quantity, Exp_Test.Err_Desc_Valid, Exp_Test.Hint_KeyCyl_MechElec_Unique, Exp_Test.Err_KeyCyl_Article }),
                                _NewModExp(KwdRid.LockSys, KwdExpQueryMode.AllFrom_Order_Symelor_Struct, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record | KwdExpModuleFlag.ClearMasterGuid, new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Err_LockSys_MultipleSymelorMechSuitingUnique, Exp_Test.Err_LockSys_Symelor_Stu_YN }),
                                _NewModExp(KwdRid.Suiting, KwdExpQueryMode.AllFrom_Order_Symelor_Struct, KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master),
                                _NewModExp(KwdRid.KeySuiting, KwdExpQueryMode.None, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record | KwdExpModuleFlag.ClearMasterGuid, new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Err_Desc_Valid, Exp_Test.Err_Unique_Suiting, Exp_Test.Hint_Suiting_Unused } ),
                                _NewModExp(KwdRid.CylSuiting, KwdExpQueryMode.None, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record | KwdExpModuleFlag.ClearMasterGuid, new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Err_Desc_Valid, Exp_Test.Err_Unique_Suiting, Exp_Test.Hint_Suiting_Unused } ),
                                _NewModExp(KwdRid.Build, KwdExpQueryMode.AllFrom_Cyl, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique}, new ImpExpVers[] { ImpExpVers.Kwd_13 } ),
                                _NewModExp(KwdRid.Pers, KwdExpQueryMode.AllFrom_Order, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record | (p_Vers == ImpExpVers.Kwd_13 ? KwdExpModuleFlag.Dispatch : 0), new Exp_Test[] { Exp_Test.Err_Unique}, new ImpExpVers[] { ImpExpVers.Kwd_13 } ),
                                _NewModExp(KwdRid.MechFunc, KwdExpQueryMode.AllFrom_Suitings, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record),
                                _NewModExp(KwdRid.Epos, KwdExpQueryMode.AllFrom_Order_Symelor_Struct, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique }, new ImpExpVers[] { ImpExpVers.Kwd_20 }),
                                _NewModExp(KwdRid.Conn_Pers_Ord, KwdExpQueryMode.None, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record, new ImpExpVers[] { ImpExpVers.Kwd_13 })
                                );
                            break;
                        default:
                            // An unknown structured-order type shows the debug box and registers
                            // no modules, so m_List_Delimiter stays null.
                            MyEnvironment.ShowDebugMsgBox();
                            break;
                    }
                    break;
                case ImpExpFlag.Comb_Ord_Con:
                    switch( p_Type.m_Type )
                    {
                        case ImpExpType.KWD_Ord_Con_New:
                            // New conventional order. Compared with the structured new order,
                            // modules query through AllFrom_Order_Symelor_New, the suitings add
                            // Err_Cross_HasAny, Key has no cross test, and LockSys has no
                            // Err_LockSys_Symelor_Stu_YN test.
                            _Init( KwdExpFlag.ClearStatus | KwdExpFlag.CreateMissingKey | KwdExpFlag.CreateMissingCyl | KwdExpFlag.Export | KwdExpFlag.Clear_FK_Key_Pers | KwdExpFlag.ShowSymelorWebPortalMsg,
                                new KwdDelimiter[] { KwdDelimiter.Semicolon },
                                _NewModExp(KwdRid.Order, KwdExpQueryMode.PassedList, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Header | KwdExpModuleFlag.Required | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record | KwdExpModuleFlag.ClearMasterGuid, new Exp_Test[] { Exp_Test.Err_Unique }),
                                _NewModExp(KwdRid.Key, KwdExpQueryMode.AllFrom_Order_Symelor_New, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Header | KwdExpModuleFlag.Required | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record | KwdExpModuleFlag.ClearMasterGuid | KwdExpModuleFlag.MustBeAbove | KwdExpModuleFlag.MustBeBelow | KwdExpModuleFlag.Key_Epos, new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Err_KeyCyl_HasLockSys, Exp_Test.Err_KeyCyl_Quantity, Exp_Test.Err_Key_Epos, Exp_Test.Err_Desc_Valid, Exp_Test.Err_KeyCyl_MechElec_Unique, Exp_Test.Err_KeyCyl_Article}),
                                _NewModExp(KwdRid.Cyl, KwdExpQueryMode.AllFrom_Order_Symelor_New, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Header | KwdExpModuleFlag.Required | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record | KwdExpModuleFlag.ClearMasterGuid | KwdExpModuleFlag.MustBeAbove | KwdExpModuleFlag.MustBeBelow, new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Err_KeyCyl_HasLockSys, Exp_Test.Err_KeyCyl_Quantity, Exp_Test.Err_Desc_Valid, Exp_Test.Err_KeyCyl_MechElec_Unique, Exp_Test.Err_KeyCyl_Article}),
                                _NewModExp(KwdRid.LockSys, KwdExpQueryMode.AllFrom_Order_Symelor_New, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record | KwdExpModuleFlag.ClearMasterGuid, new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Err_LockSys_MultipleSymelorMechSuitingUnique }),
                                _NewModExp(KwdRid.Suiting, KwdExpQueryMode.AllFrom_Order_Symelor_New, KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master),
                                _NewModExp(KwdRid.KeySuiting, KwdExpQueryMode.None, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record | KwdExpModuleFlag.ClearMasterGuid, new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Err_Desc_Valid, Exp_Test.Err_Unique_Suiting, Exp_Test.Err_Cross_HasAny, Exp_Test.Hint_Suiting_Unused } ),
                                _NewModExp(KwdRid.CylSuiting, KwdExpQueryMode.None, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record | KwdExpModuleFlag.ClearMasterGuid, new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Err_Desc_Valid, Exp_Test.Err_Unique_Suiting, Exp_Test.Err_Cross_HasAny, Exp_Test.Hint_Suiting_Unused } ),
                                _NewModExp(KwdRid.Build, KwdExpQueryMode.AllFrom_Cyl, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique}, new ImpExpVers[] { ImpExpVers.Kwd_13 } ),
                                _NewModExp(KwdRid.Pers, KwdExpQueryMode.AllFrom_Order, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record | (p_Vers == ImpExpVers.Kwd_13 ? KwdExpModuleFlag.Dispatch : 0), new Exp_Test[] { Exp_Test.Err_Unique}, new ImpExpVers[] { ImpExpVers.Kwd_13 } ),
                                _NewModExp(KwdRid.MechFunc, KwdExpQueryMode.AllFrom_Suitings, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record),
                                _NewModExp(KwdRid.Epos, KwdExpQueryMode.AllFrom_Order_Symelor_New, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique}, new ImpExpVers[] { ImpExpVers.Kwd_20 }),
                                _NewModExp(KwdRid.Conn_Pers_Ord, KwdExpQueryMode.None, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record, new ImpExpVers[] { ImpExpVers.Kwd_13 })
                                );
                            break;
                        // All four conventional reorder variants share one configuration.
                        case ImpExpType.KWD_Ord_Con_Reorder:
                        case ImpExpType.KWD_Ord_Con_Reorder_K:
                        case ImpExpType.KWD_Ord_Con_Reorder_D:
                        case ImpExpType.KWD_Ord_Con_Reorder_KD:
                            // Conventional reorder. Suiting queries nothing, and KeySuiting and
                            // CylSuiting have no Enable flag and no cross or unused-suiting tests.
                            // There is no MechFunc module, and Epos lacks Merge_Master.
                            _Init( KwdExpFlag.ClearStatus | KwdExpFlag.CreateMissingKey | KwdExpFlag.CreateMissingCyl | KwdExpFlag.Export | KwdExpFlag.Clear_FK_Key_Pers | KwdExpFlag.ShowSymelorWebPortalMsg,
                                new KwdDelimiter[] { KwdDelimiter.Semicolon },
                                _NewModExp(KwdRid.Order, KwdExpQueryMode.PassedList, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Header | KwdExpModuleFlag.Required | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record | KwdExpModuleFlag.ClearMasterGuid, new Exp_Test[] { Exp_Test.Err_Unique }),
                                _NewModExp(KwdRid.Key, KwdExpQueryMode.AllFrom_Order_Symelor_Reorder, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Header | KwdExpModuleFlag.Required | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record | KwdExpModuleFlag.ClearMasterGuid | KwdExpModuleFlag.MustBeBelow | KwdExpModuleFlag.Reorder_Item | KwdExpModuleFlag.Key_Epos, new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Err_KeyCyl_HasLockSys, Exp_Test.Err_KeyCyl_Quantity, Exp_Test.Err_Key_Epos, Exp_Test.Err_Desc_Valid, Exp_Test.Hint_KeyCyl_MechElec_Unique, Exp_Test.Err_KeyCyl_Article }),
                                _NewModExp(KwdRid.Cyl, KwdExpQueryMode.AllFrom_Order_Symelor_Reorder, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Header | KwdExpModuleFlag.Required | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record | KwdExpModuleFlag.ClearMasterGuid | KwdExpModuleFlag.MustBeBelow | KwdExpModuleFlag.Reorder_Item, new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Err_KeyCyl_HasLockSys, Exp_Test.Err_KeyCyl_Quantity, Exp_Test.Err_Desc_Valid, Exp_Test.Hint_KeyCyl_MechElec_Unique, Exp_Test.Err_KeyCyl_Article }),
                                _NewModExp(KwdRid.LockSys, KwdExpQueryMode.AllFrom_Order_Symelor_Reorder, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record | KwdExpModuleFlag.ClearMasterGuid, new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Err_LockSys_MultipleSymelorMechSuitingUnique}),
                                _NewModExp(KwdRid.Suiting, KwdExpQueryMode.None, KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master),
                                _NewModExp(KwdRid.KeySuiting, KwdExpQueryMode.None, KwdExpModuleFlag.Record | KwdExpModuleFlag.ClearMasterGuid, new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Err_Desc_Valid, Exp_Test.Err_Unique_Suiting } ),
                                _NewModExp(KwdRid.CylSuiting, KwdExpQueryMode.None, KwdExpModuleFlag.Record | KwdExpModuleFlag.ClearMasterGuid, new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Err_Desc_Valid, Exp_Test.Err_Unique_Suiting } ),
                                _NewModExp(KwdRid.Build, KwdExpQueryMode.AllFrom_Cyl, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique}, new ImpExpVers[] { ImpExpVers.Kwd_13 } ),
                                _NewModExp(KwdRid.Pers, KwdExpQueryMode.AllFrom_Order, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record | (p_Vers == ImpExpVers.Kwd_13 ? KwdExpModuleFlag.Dispatch : 0), new Exp_Test[] { Exp_Test.Err_Unique}, new ImpExpVers[] { ImpExpVers.Kwd_13 } ),
                                _NewModExp(KwdRid.Epos, KwdExpQueryMode.AllFrom_Order_Symelor_Reorder, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique}, new ImpExpVers[] { ImpExpVers.Kwd_20 }),
                                _NewModExp(KwdRid.Conn_Pers_Ord, KwdExpQueryMode.None, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record, new ImpExpVers[] { ImpExpVers.Kwd_13 })
                                );
                            break;
                        default:
                            MyEnvironment.ShowDebugMsgBox();
                            break;
                    }
                    break;
                case ImpExpFlag.Comb_Ord:
                    switch(( p_Type.m_Type ))
                    {
                        case ImpExpType.KWD_Ord_Total:
                        case ImpExpType.KWD_Ord_Total_Symelor:
                            // Shared setup for both total-order types; each ternary picks the
                            // variant. KWD_Ord_Total starts with KeyCyl_Affected set, and the
                            // other variant only shows the checkbox. The other variant adds
                            // Symelor and mech/elec tests and lists LockSys_Number and
                            // Suiting_Unique_VirtDisp first among the unique fields. The null and
                            // 0 branches are only reached for other types, which never enter this
                            // case.
                            _Init(
                                p_Type.m_Type == ImpExpType.KWD_Ord_Total ? KwdExpFlag.Has_CheckBox_KeyCyl_Affected | KwdExpFlag.KeyCyl_Affected | KwdExpFlag.Clear_FK_Key_Pers : p_Type.m_Type == ImpExpType.KWD_Ord_Total_Symelor ? KwdExpFlag.Has_CheckBox_KeyCyl_Affected | KwdExpFlag.Clear_FK_Key_Pers : 0,
                                    _NewModExp(KwdRid.Order, KwdExpQueryMode.PassedList, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique }),
                                    _NewModExp(KwdRid.Key, KwdExpQueryMode.AllFrom_Order_Affected, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, p_Type.m_Type == ImpExpType.KWD_Ord_Total ? new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Err_KeyCyl_HasLockSys} : p_Type.m_Type == ImpExpType.KWD_Ord_Total_Symelor ? new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Err_KeyCyl_HasLockSys, Exp_Test.Err_LockSys_Symelor, Exp_Test.Err_KeyCyl_MechElec_Unique } : null ),
                                    _NewModExp(KwdRid.Cyl, KwdExpQueryMode.AllFrom_Order_Affected, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, p_Type.m_Type == ImpExpType.KWD_Ord_Total ? new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Err_KeyCyl_HasLockSys } : p_Type.m_Type == ImpExpType.KWD_Ord_Total_Symelor ? new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Err_KeyCyl_HasLockSys, Exp_Test.Err_LockSys_Symelor, Exp_Test.Err_KeyCyl_MechElec_Unique} : null ),
                                    _NewModExp(KwdRid.LockSys, KwdExpQueryMode.AllFrom_KeyCyl, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, p_Type.m_Type == ImpExpType.KWD_Ord_Total ? new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Err_LockSys_Multiple } : p_Type.m_Type == ImpExpType.KWD_Ord_Total_Symelor ? new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Err_LockSys_Multiple, Exp_Test.Err_LockSys_Symelor} : null, p_Type.m_Type == ImpExpType.KWD_Ord_Total_Symelor ? new FldID_Main[] {FldID_Main.LockSys_Number , FldID_Main.LockSys_GUID } : new FldID_Main[] {FldID_Main.LockSys_GUID, FldID_Main.LockSys_Number} ),
                                    _NewModExp(KwdRid.Suiting, KwdExpQueryMode.AllFrom_Order_Affected, KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master, p_Type.m_Type == ImpExpType.KWD_Ord_Total_Symelor ? new FldID_Main[] {FldID_Main.Suiting_Unique_VirtDisp, FldID_Main.Suiting_GUID} : new FldID_Main[] { FldID_Main.Suiting_GUID, FldID_Main.Suiting_Unique_VirtDisp } ),
                                    _NewModExp(KwdRid.KeySuiting, KwdExpQueryMode.None, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Err_Unique_Suiting } ),
                                    _NewModExp(KwdRid.CylSuiting, KwdExpQueryMode.None, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Err_Unique_Suiting } ),
                                    _NewModExp(KwdRid.Build, KwdExpQueryMode.AllFrom_Cyl, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique }),
                                    _NewModExp(KwdRid.Pers, KwdExpQueryMode.AllFrom_Order, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record | (p_Vers == ImpExpVers.Kwd_13 ? KwdExpModuleFlag.Dispatch : 0), new Exp_Test[] { Exp_Test.Err_Unique}, new ImpExpVers[] { ImpExpVers.Kwd_13 } ),
                                    _NewModExp(KwdRid.MechFunc, KwdExpQueryMode.AllFrom_Suitings, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record),
                                    _NewModExp(KwdRid.Epos, KwdExpQueryMode.AllFrom_LockSys, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique }, new ImpExpVers[] { ImpExpVers.Kwd_20 } ),
                                    _NewModExp(KwdRid.Conn_Pers_Ord, KwdExpQueryMode.None, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record, new ImpExpVers[] { ImpExpVers.Kwd_13 })
                                    );
                            break;
                        // Other Comb_Ord types fall through silently, without the debug box, and
                        // register no modules.
                        default:
                            break;
                    }
                    break;
                case ImpExpFlag.Comb_Lock:
                    switch( p_Type.m_Type )
                    {
                        case ImpExpType.KWD_Lock_Total:
                            // Total lock system export. The passed lock system drives keys,
                            // cylinders, suitings, Epos, orders, journals, persons and buildings.
                            // Journal rows are queried per table, Journal merges only for Kwd_13,
                            // and persons and buildings come from keys or cylinders together with
                            // their journal rows.
                            _Init( KwdExpFlag.None,
                                _NewModExp(KwdRid.LockSys, KwdExpQueryMode.PassedList, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique }),
                                _NewModExp(KwdRid.Key, KwdExpQueryMode.AllFrom_LockSys, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Hint_KeyCyl_HasAny } ),
                                _NewModExp(KwdRid.Cyl, KwdExpQueryMode.AllFrom_LockSys, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Hint_KeyCyl_HasAny }),
                                _NewModExp(KwdRid.Suiting, KwdExpQueryMode.AllFrom_LockSys, KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master),
                                _NewModExp(KwdRid.KeySuiting, KwdExpQueryMode.None, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Err_Unique_Suiting, Exp_Test.Hint_Suiting_HasAny, Exp_Test.Hint_Cross_HasAny } ),
                                _NewModExp(KwdRid.CylSuiting, KwdExpQueryMode.None, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Err_Unique_Suiting, Exp_Test.Hint_Suiting_HasAny, Exp_Test.Hint_Cross_HasAny } ),
                                _NewModExp(KwdRid.MechFunc, KwdExpQueryMode.AllFrom_Suitings, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record),
                                _NewModExp(KwdRid.Epos, KwdExpQueryMode.AllFrom_LockSys, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique }, new ImpExpVers[] { ImpExpVers.Kwd_20 } ),
                                _NewModExp(KwdRid.Order, KwdExpQueryMode.AllFrom_KeyCyl, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique }),
                                _NewModExp(KwdRid.Journal, KwdExpQueryMode.None, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | (p_Vers == ImpExpVers.Kwd_13 ? KwdExpModuleFlag.Merge_Journal : 0), new Exp_Test[] { Exp_Test.Err_Unique }, new ImpExpVers[] { ImpExpVers.Kwd_13 }),
                                _NewModExp(KwdRid.JourKey, KwdExpQueryMode.AllFrom_Key, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record | (p_Vers == ImpExpVers.Kwd_13 ? 0 : KwdExpModuleFlag.Dependend), new Exp_Test[] { Exp_Test.Err_Unique }),
                                _NewModExp(KwdRid.JourCyl, KwdExpQueryMode.AllFrom_Cyl, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record | (p_Vers == ImpExpVers.Kwd_13 ? 0 : KwdExpModuleFlag.Dependend), new Exp_Test[] { Exp_Test.Err_Unique }),
                                _NewModExp(KwdRid.JourOrd, KwdExpQueryMode.AllFrom_Order, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record | (p_Vers == ImpExpVers.Kwd_13 ? 0 : KwdExpModuleFlag.Dependend), new Exp_Test[] { Exp_Test.Err_Unique}),
                                _NewModExp(KwdRid.Pers, KwdExpQueryMode.AllFrom_KeyJourKey, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique}),
                                _NewModExp(KwdRid.Build, KwdExpQueryMode.AllFrom_CylJourCyl, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Record)
                                );
                            break;
                        case ImpExpType.KWD_Lock_Total_Exos:
                            // Orders suiting rows first by p_IsKeySuiting, where false sorts
                            // before true, then by p_Unique_Disp. For example, a key suiting "A"
                            // sorts after a cylinder suiting "B". Both arguments are cast to
                            // MyRecMain_Suiting, so the comparer is only given to the two suiting
                            // modules.
                            IComparer<MyGridRowBase> Comparer = new MyComparer_WithDelegate<MyGridRowBase>( (A, B) =>
                            {
                                MyRecMain_Suiting RecA = (MyRecMain_Suiting)A;
                                MyRecMain_Suiting RecB = (MyRecMain_Suiting)B;
                                int Res;
                                if( (Res = RecA.p_IsKeySuiting.CompareTo(RecB.p_IsKeySuiting)) != 0 )
                                {
                                    return(Res);
                                }
                                return(RecA.p_Unique_Disp.CompareTo(RecB.p_Unique_Disp));
                            } );

                            // Tab-only export with the Exos flag. LockSys identifies records by
                            // LockSys_Number alone, and Suiting by Suiting_Unique_VirtDisp alone.
                            // Key and Cyl declare their foreign record ids explicitly; _Init maps
                            // KeySuiting and CylSuiting to Suiting, so both already have a module.
                            _Init( KwdExpFlag.Exos,
                                new KwdDelimiter[] { KwdDelimiter.Tab },
                                _NewModExp(KwdRid.LockSys, KwdExpQueryMode.PassedList, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Err_LockSys_Symelor}, new FldID_Main[] { FldID_Main.LockSys_Number } ),
                                _NewModExp(KwdRid.Key, KwdExpQueryMode.AllFrom_LockSys_Symelor_Exos, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Err_LockSys_Symelor, Exp_Test.Err_KeyCyl_HasAny }, new KwdRid[] { KwdRid.LockSys, KwdRid.KeySuiting }),
                                _NewModExp(KwdRid.Cyl, KwdExpQueryMode.AllFrom_LockSys_Symelor_Exos, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Err_LockSys_Symelor, Exp_Test.Err_KeyCyl_HasAny }, new KwdRid[] { KwdRid.LockSys, KwdRid.CylSuiting }),
                                _NewModExp(KwdRid.Suiting, KwdExpQueryMode.AllFrom_LockSys_Symelor_Exos, KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master, new FldID_Main[] { FldID_Main.Suiting_Unique_VirtDisp } ),
                                _NewModExp(KwdRid.KeySuiting, KwdExpQueryMode.None, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Err_Unique_Suiting, Exp_Test.Hint_Suiting_HasAny, Exp_Test.Hint_Cross_HasAny}, Comparer ),
                                _NewModExp(KwdRid.CylSuiting, KwdExpQueryMode.None, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Err_Unique_Suiting, Exp_Test.Hint_Suiting_HasAny, Exp_Test.Hint_Cross_HasAny }, Comparer ),
                                _NewModExp(KwdRid.Epos, KwdExpQueryMode.AllFrom_LockSys_Symelor_Exos, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique }, new ImpExpVers[] { ImpExpVers.Kwd_20 } ),
                                _NewModExp(KwdRid.MechFunc, KwdExpQueryMode.AllFrom_Suitings, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record)
                                );
                            break;
                        case ImpExpType.KWD_Lock_Matrix:
                            // Matrix export: lock systems, their suitings, key and cylinder
                            // suiting rows and MechFunc, with no key or cylinder records.
                            _Init( KwdExpFlag.None,
                                _NewModExp(KwdRid.LockSys, KwdExpQueryMode.PassedList, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique }, new FldID_Main[] { FldID_Main.LockSys_GUID, FldID_Main.LockSys_Number } ),
                                _NewModExp(KwdRid.Suiting, KwdExpQueryMode.AllFrom_LockSys, KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Merge_Master, new FldID_Main[] { FldID_Main.Suiting_GUID, FldID_Main.Suiting_Unique_VirtDisp } ),
                                _NewModExp(KwdRid.KeySuiting, KwdExpQueryMode.None, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Err_Unique_Suiting, Exp_Test.Hint_Cross_HasAny} ),
                                _NewModExp(KwdRid.CylSuiting, KwdExpQueryMode.None, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record, new Exp_Test[] { Exp_Test.Err_Unique, Exp_Test.Err_Unique_Suiting, Exp_Test.Hint_Cross_HasAny } ),
                                _NewModExp(KwdRid.MechFunc, KwdExpQueryMode.AllFrom_Suitings, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record)
                                );
                            break;
                        default:
                            MyEnvironment.ShowDebugMsgBox();
                            break;
                    }
                    break;
                default:
                    MyEnvironment.ShowDebugMsgBox();
                    break;
            }
        }


        /// <summary>
        /// Builds the delimiter combo list and the default choice. Null offers every KwdDelimiter
        /// value that MyTools.GetEnumValues returns when given Unknown, with Semicolon as default.
        /// An empty array becomes {Semicolon}. Otherwise the array is offered as given and its
        /// first entry is the default.
        /// </summary>
        private void _Init_Delimiter(KwdDelimiter[] Del)
        {
            KwdDelimiter[] List;
            if( Del == null )
            {
                List = MyTools.GetEnumValues<KwdDelimiter>(KwdDelimiter.Unknown);
                p_Delimiter = KwdDelimiter.Semicolon;
            }
            else
            {
                if( Del.Length == 0)
                {
                    Del = new KwdDelimiter[] { KwdDelimiter.Semicolon };
                }
                List = Del;
                p_Delimiter = Del[0];
            }

            m_List_Delimiter = new MyList<MyComboBoxItem>();
            foreach( KwdDelimiter Item in List )
            {
                m_List_Delimiter.Add(new MyComboBoxItem(Item, MyFldValues.GetDispText(Item)));
            }
            // Sorting reorders only the combo entries; p_Delimiter stays the first entry of the
            // array passed in, whatever position it ends up in the list.
            m_List_Delimiter.SortExt(MyComboBoxItem.NewComparer());
        }
        /// <summary>
        /// Builds the final module table. It sets the export flags and delimiters, puts a Header
        /// module before the given modules, adds helper modules for foreign record ids that have no
        /// module yet, checks a few version rules, and then fills m_Dict_Rid2ModExp.
        /// </summary>
        private void _Init(KwdExpFlag ExpFlag, KwdDelimiter[] Del, params MyKwdModExp[] Modules)
        {
            // Every Kwd_13 export gets Article_AddAsterisk, whatever flags the caller passed.
            if( p_Vers == ImpExpVers.Kwd_13 )
            {
                ExpFlag |= KwdExpFlag.Article_AddAsterisk;
            }
            m_ExpFlag = ExpFlag;
            _Init_Delimiter(Del);

            MyList<MyKwdModExp> TmpList = new MyList<MyKwdModExp>();

            // The Header module always comes first. It only has Enable and Record, so it takes
            // part in every version filter but has no tests.
            TmpList.Add( _NewModExp( KwdRid.Header, KwdExpQueryMode.None, KwdExpModuleFlag.Enable | KwdExpModuleFlag.Record ));
            TmpList.AddRange( Modules );
            // Orders the dictionary's entries by their index in TmpList. IndexOf gives -1 for
            // modules not in TmpList; cast to uint that becomes 4294967295, larger than any real
            // index, so the helper modules added below sort after all listed ones.
            m_Dict_Rid2ModExp.SortExt(new MyComparer_WithDelegate<MyKwdModExp>((A, B) => ((uint)TmpList.IndexOf(A)).CompareTo((uint)TmpList.IndexOf(B))));

            // Keyed by record id, so each KwdRid may be listed only once per configuration. The
            // tables in Init list every id at most once.
            MySortedDictionary<KwdRid, MyKwdModExp> TmpDict = new MySortedDictionary<KwdRid, MyKwdModExp>();
            foreach (MyKwdModExp ME in TmpList)
            {
                TmpDict.Add(ME.KwdRid, ME);
            }

            foreach (MyKwdModExp ME in TmpList)
            {
                // m_Hash_RidForeign holds the ids a module refers to. Key and cylinder suiting
                // references are collapsed to Suiting, because a single Suiting module covers
                // both.
                foreach (KwdRid Rid in ME.m_Hash_RidForeign)
                {
                    KwdRid RidToAdd;
                    switch (Rid)
                    {
                        case KwdRid.KeySuiting:
                        case KwdRid.CylSuiting:
                            RidToAdd = KwdRid.Suiting;
                            break;
                        default:
                            RidToAdd = Rid;
                            break;
                    }

                    // A missing referenced id gets a helper module: query mode None, not Enable,
                    // but Dependend, Merge_Dependend, Record and Disp_Other, with only the
                    // Err_Unique test. For example, a module referring to Build in a configuration
                    // without a Build module receives such a Build helper.
                    if (TmpDict.ContainesKey(RidToAdd) == false)
                    {
                        TmpDict.Add(RidToAdd, _NewModExp(RidToAdd, KwdExpQueryMode.None, KwdExpModuleFlag.Dependend | KwdExpModuleFlag.Merge_Dependend | KwdExpModuleFlag.Record | KwdExpModuleFlag.Disp_Other, new Exp_Test[] { Exp_Test.Err_Unique }));
                    }
                }
            }

            // Walks every module, helpers included, in TmpDict order. Each rule that fails shows
            // the debug box; the Pers and Journal rules also correct the flag.
            foreach (MyKwdModExp ME in TmpDict.p_List)
            {
                switch (ME.KwdRid)
                {
                    case KwdRid.Pers:
                        // Persons queried from the order need Clear_FK_Key_Pers on the whole
                        // export, and every other person query needs it off. A mismatch flips the
                        // export flag to match.
                        if (ME.m_QryMode == KwdExpQueryMode.AllFrom_Order)
                        {
                            if (IsFlagSet(KwdExpFlag.Clear_FK_Key_Pers) == false)
                            {
                                MyEnvironment.ShowDebugMsgBox();
                                SetFlag(KwdExpFlag.Clear_FK_Key_Pers, true);
                            }
                        }
                        else
                        {
                            if (IsFlagSet(KwdExpFlag.Clear_FK_Key_Pers) == true)
                            {
                                MyEnvironment.ShowDebugMsgBox();
                                SetFlag(KwdExpFlag.Clear_FK_Key_Pers, false);
                            }
                        }
                        break;
                    case KwdRid.Journal:
                        // Merge_Journal on the Journal module must match whether the version is
                        // Kwd_13, and a mismatch flips the module flag. The Journal module's
                        // unique field is expected to be the JourKey table's Guid field, which is
                        // only checked, not corrected.
                        if (p_Vers == ImpExpVers.Kwd_13)
                        {
                            if (ME.IsFlagSet(KwdExpModuleFlag.Merge_Journal) == false)
                            {
                                MyEnvironment.ShowDebugMsgBox();
                                ME.SetFlag(KwdExpModuleFlag.Merge_Journal, true);
                            }
                        }
                        else
                        {
                            if (ME.IsFlagSet(KwdExpModuleFlag.Merge_Journal) == true)
                            {
                                MyEnvironment.ShowDebugMsgBox();
                                ME.SetFlag(KwdExpModuleFlag.Merge_Journal, false);
                            }
                        }
                        if (ME.Fld_Unique != MyTblMain.p_JourKey.p_Fld_Guid)
                        {
                            MyEnvironment.ShowDebugMsgBox();
                        }
                        break;
                    case KwdRid.JourKey:
                        // Each journal table module must use that table's Guid field as unique
                        // field. A mismatch only shows the debug box.
                        if (ME.Fld_Unique != MyTblMain.p_JourKey.p_Fld_Guid)
                        {
                            MyEnvironment.ShowDebugMsgBox();
                        }
                        break;
                    case KwdRid.JourCyl:
                        if (ME.Fld_Unique != MyTblMain.p_JourCyl.p_Fld_Guid)
                        {
                            MyEnvironment.ShowDebugMsgBox();
                        }
                        break;
                    case KwdRid.JourOrd:
                        if (ME.Fld_Unique != MyTblMain.p_JourOrd.p_Fld_Guid)
                        {
                            MyEnvironment.ShowDebugMsgBox();
                        }
                        break;

                }
                // Added after the checks above, so the dictionary holds the corrected flags, in
                // the order set up earlier.
                m_Dict_Rid2ModExp.Add(ME.KwdRid, ME);
            }

            if (m_Dict_Rid2ModExp.TryGetValue( KwdRid.Suiting, out MyKwdModExp MyModExpSuiting ) )
            {
                MyModExpSuiting.Fld_Unique = MyModExpSuiting.Fld_Unique;
            }
            if (m_Dict_Rid2ModExp.TryGetValue(KwdRid.Journal, out MyKwdModExp MyModExpJournal))
            {
                MyModExpJournal.Fld_Unique = MyModExpJournal.Fld_Unique;
            }
        }
        /// <summary>
        /// Convenience overload: passing null for the delimiters lets _Init_Delimiter offer every
        /// delimiter with Semicolon as default.
        /// </summary>
        private void _Init(KwdExpFlag ExpFlag, params MyKwdModExp[] Modules)
        {
            _Init(ExpFlag, null, Modules);
        }

        /// <summary>
        /// The _NewModExp overloads each fill one optional MyKwdModExp constructor argument and
        /// pass null for the others. The argument slots are tests, unique field ids, foreign record
        /// ids, versions and comparer. C# picks the overload from the argument's array type, so a
        /// FldID_Main[] lands in the unique-field slot and a KwdRid[] in the foreign-id slot.
        /// </summary>
        private MyKwdModExp _NewModExp(KwdRid Rid, KwdExpQueryMode QryMode, KwdExpModuleFlag ModuleFlag, Exp_Test[] ExpTest, KwdRid[] RidForeign)
        {
            return(new MyKwdModExp(this, Rid, QryMode, ModuleFlag, ExpTest, null, RidForeign, null, null));
        }
        private MyKwdModExp _NewModExp(KwdRid Rid, KwdExpQueryMode QryMode, KwdExpModuleFlag ModuleFlag, Exp_Test[] ExpTest, ImpExpVers[] Vers)
        {
            return(new MyKwdModExp(this, Rid, QryMode, ModuleFlag, ExpTest, null, null, Vers, null ));
        }
        private MyKwdModExp _NewModExp(KwdRid Rid, KwdExpQueryMode QryMode, KwdExpModuleFlag ModuleFlag, Exp_Test[] ExpTest, IComparer<MyGridRowBase> Comparer)
        {
            return (new MyKwdModExp(this, Rid, QryMode, ModuleFlag, ExpTest, null, null, null, Comparer));
        }
        private MyKwdModExp _NewModExp(KwdRid Rid, KwdExpQueryMode QryMode, KwdExpModuleFlag ModuleFlag, Exp_Test[] ExpTest, FldID_Main[] FldID_Unique)
        {
            return(new MyKwdModExp(this, Rid, QryMode, ModuleFlag, ExpTest, FldID_Unique, null, null, null));
        }
        private MyKwdModExp _NewModExp(KwdRid Rid, KwdExpQueryMode QryMode, KwdExpModuleFlag ModuleFlag, Exp_Test[] ExpTest)
        {
            return (new MyKwdModExp(this, Rid, QryMode, ModuleFlag, ExpTest, null, null, null, null));
        }
        private MyKwdModExp _NewModExp(KwdRid Rid, KwdExpQueryMode QryMode, KwdExpModuleFlag ModuleFlag, FldID_Main[] FldID_Unique)
        {
            return (new MyKwdModExp(this, Rid, QryMode, ModuleFlag, null, FldID_Unique, null, null, null));
        }
        private MyKwdModExp _NewModExp(KwdRid Rid, KwdExpQueryMode QryMode, KwdExpModuleFlag ModuleFlag, ImpExpVers[] Vers)
        {
            return (new MyKwdModExp(this, Rid, QryMode, ModuleFlag, null, null, null, Vers, null ));
        }
        private MyKwdModExp _NewModExp(KwdRid Rid, KwdExpQueryMode QryMode, KwdExpModuleFlag ModuleFlag)
        {
            return (new MyKwdModExp(this, Rid, QryMode, ModuleFlag, null, null, null, null, null ));
        }

        /// <summary>
        /// Runs before an export with no instance needed and checks base conditions for the
        /// selected type. It returns null when all pass, or the collected errors formatted with
        /// DashAndReturn. Types with no listed tests, such as KWD_Lock_Total or list exports,
        /// always return null.
        /// </summary>
        public static string GetBaseConditionErr(MyDlgData_Export Data)
        {
            using (MyHashSet<Exp_BaseTest> TestHash = new MyHashSet<Exp_BaseTest>())
            {
                using (MyHashSet<MyExpErr_KWD> ErrHash = new MyHashSet<MyExpErr_KWD>())
                {
                    // New and reorder order types run the same four order checks plus
                    // KeyCyl_HasAny, differing only in the expected order type. The total-order
                    // types check only for keys or cylinders, and the matrix type only for
                    // suitings.
                    switch (Data.m_ImpExpType.p_Sel.m_Type)
                    {
                        case ImpExpType.KWD_Ord_Stu_New:
                        case ImpExpType.KWD_Ord_Con_New:
                            TestHash.AddRange(new Exp_BaseTest[]
                             {
                            Exp_BaseTest.Order_Symelor_License_HasRight,
                            Exp_BaseTest.Order_Symelor_OrderType_New,
                            Exp_BaseTest.Order_Symelor_OrderNumber,
                            Exp_BaseTest.Order_Symelor_Shipping,
                            Exp_BaseTest.KeyCyl_HasAny
                             });
                            break;
                        case ImpExpType.KWD_Ord_Stu_Reorder:
                        case ImpExpType.KWD_Ord_Con_Reorder:
                        case ImpExpType.KWD_Ord_Con_Reorder_K:
                        case ImpExpType.KWD_Ord_Con_Reorder_D:
                        case ImpExpType.KWD_Ord_Con_Reorder_KD:
                            TestHash.AddRange(new Exp_BaseTest[]
                             {
                            Exp_BaseTest.Order_Symelor_License_HasRight,
                            Exp_BaseTest.Order_Symelor_OrderType_Reorder,
                            Exp_BaseTest.Order_Symelor_OrderNumber,
                            Exp_BaseTest.Order_Symelor_Shipping,
                            Exp_BaseTest.KeyCyl_HasAny
                             });
                            break;
                        case ImpExpType.KWD_Ord_Total:
                        case ImpExpType.KWD_Ord_Total_Symelor:
                            TestHash.AddRange(new Exp_BaseTest[]
                             {
                            Exp_BaseTest.KeyCyl_HasAny
                             });
                            break;
                        case ImpExpType.KWD_Lock_Matrix:
                            TestHash.AddRange(new Exp_BaseTest[]
                             {
                            Exp_BaseTest.Suiting_HasAny
                             });
                            break;
                    }


                    foreach (Exp_BaseTest Test in TestHash)
                    {
                        switch (Test)
                        {
                            case Exp_BaseTest.Order_Symelor_OrderType_New:
                            case Exp_BaseTest.Order_Symelor_OrderType_Reorder:
                            case Exp_BaseTest.Order_Symelor_OrderNumber:
                            case Exp_BaseTest.Order_Symelor_Shipping:
                            case Exp_BaseTest.Order_Symelor_License_HasRight:
                                // The order checks apply only to exactly one record from the Order
                                // table. Any other selection shows the debug box and adds no
                                // error, so the checks pass silently.
                                if ((Data.p_Tbl.p_TblID == TblID_Main.Order) && (Data.p_List.Count == 1))
                                {
                                    MyRecMain_Order Rec = (MyRecMain_Order)Data.p_List[0];
                                    switch (Test)
                                    {
                                        case Exp_BaseTest.Order_Symelor_License_HasRight:
                                            if(MyLicLoader.Stat.HasRight_Order == false)
                                            {
                                                ErrHash.Add(new MyExpErr_KWD(ExpErrKwd.Err_Order_Symelor_License_HasRight));
                                            }
                                            break;
                                        case Exp_BaseTest.Order_Symelor_OrderType_New:
                                            if (Rec.p_Type != OrderType.New)
                                            {
                                                ErrHash.Add(new MyExpErr_KWD(ExpErrKwd.Err_Order_Symelor_OrderType_New));
                                            }
                                            break;
                                        case Exp_BaseTest.Order_Symelor_OrderType_Reorder:
                                            if (Rec.p_Type != OrderType.Reorder)
                                            {
                                                ErrHash.Add(new MyExpErr_KWD(ExpErrKwd.Err_Order_Symelor_OrderType_Reorder));
                                            }
                                            break;
                                        case Exp_BaseTest.Order_Symelor_OrderNumber:
                                            // A number that is null, empty or only whitespace
                                            // counts as missing.
                                            if( string.IsNullOrWhiteSpace(Rec.p_Number) == true )
                                            {
                                                ErrHash.Add(new MyExpErr_KWD(ExpErrKwd.Err_Order_Symelor_OrderNumber));
                                            }
                                            break;
                                        case Exp_BaseTest.Order_Symelor_Shipping:
                                            MyCont_AddressOrd Addr = Rec.p_Container.p_Addr_Shipping;
                                            // An empty shipping address passes. A filled one needs
                                            // Address1, Postcode and Place, plus either Company or
                                            // both Name1 and FirstName. For example, Name1 set
                                            // while FirstName and Company are blank adds
                                            // Err_Order_Symelor_Shipping.
                                            if (Addr.IsEmpty() == true ||
                                                ((string.IsNullOrWhiteSpace(Addr.p_Address1) == false) &&
                                                 (string.IsNullOrWhiteSpace(Addr.p_Postcode) == false) &&
                                                 (string.IsNullOrWhiteSpace(Addr.p_Place) == false) &&
                                                 ((string.IsNullOrWhiteSpace(Addr.p_Company) == false) || ((string.IsNullOrWhiteSpace(Addr.p_Name1) == false) && (string.IsNullOrWhiteSpace(Addr.p_FirstName) == false))))
                                                )
                                            {
                                            }
                                            else
                                            {
                                                ErrHash.Add(new MyExpErr_KWD(ExpErrKwd.Err_Order_Symelor_Shipping));
                                            }
                                            break;
                                        default:
                                            MyEnvironment.ShowDebugMsgBox();
                                            break;
                                    }
                                }
                                else
                                {
                                    MyEnvironment.ShowDebugMsgBox();
                                }
                                break;
                            case Exp_BaseTest.KeyCyl_HasAny:
                                // Needs exactly one selected record. For a lock system or an order
                                // it passes when any Key or Cyl row's foreign key equals the
                                // record's p_ID; any other table or count shows the debug box and
                                // adds no error.
                                if (Data.p_List.Count == 1)
                                {
                                    switch (Data.p_Tbl.p_TblID)
                                    {
                                        case TblID_Main.LockSys:
                                            MyRecMain_LockSys LockSys = (MyRecMain_LockSys)Data.p_List[0];
                                            if (DbM_Cluster.M.HasRec_Equal(MyTblMain.p_Key, FldID_Main.Key_FK_LockSys_ID, LockSys.p_ID) || DbM_Cluster.M.HasRec_Equal(MyTblMain.p_Cyl, FldID_Main.Cyl_FK_LockSys_ID, LockSys.p_ID))
                                            {
                                            }
                                            else
                                            {
                                                ErrHash.Add(new MyExpErr_KWD(ExpErrKwd.Err_KeyCyl_HasAny));
                                            }
                                            break;
                                        case TblID_Main.Order:
                                            MyRecMain_Order Order = (MyRecMain_Order)Data.p_List[0];
                                            if (DbM_Cluster.M.HasRec_Equal(MyTblMain.p_Key, FldID_Main.Key_FK_Order_ID, Order.p_ID) || DbM_Cluster.M.HasRec_Equal(MyTblMain.p_Cyl, FldID_Main.Cyl_FK_Order_ID, Order.p_ID))
                                            {
                                            }
                                            else
                                            {
                                                ErrHash.Add(new MyExpErr_KWD(ExpErrKwd.Err_KeyCyl_HasAny));
                                            }
                                            break;
                                        default:
                                            MyEnvironment.ShowDebugMsgBox();
                                            break;

                                    }
                                }
                                else
                                {
                                    MyEnvironment.ShowDebugMsgBox();
                                }
                                break;
                            case Exp_BaseTest.Suiting_HasAny:
                                // Passes when any Suiting row refers to the single selected lock
                                // system. Other selections show the debug box without adding an
                                // error.
                                if (Data.p_List.Count == 1)
                                {
                                    if (Data.p_Tbl.p_TblID == TblID_Main.LockSys)
                                    {
                                        MyRecMain_LockSys LockSys = (MyRecMain_LockSys)Data.p_List[0];
                                        if (DbM_Cluster.M.HasRec_Equal(MyTblMain.p_Suiting, FldID_Main.Suiting_FK_LockSys_ID, LockSys.p_ID) == false)
                                        {
                                            ErrHash.Add(new MyExpErr_KWD(ExpErrKwd.Err_Suiting_HasAny));
                                        }
                                    }
                                    else
                                    {
                                        MyEnvironment.ShowDebugMsgBox();
                                    }
                                }
                                else
                                {
                                    MyEnvironment.ShowDebugMsgBox();
                                }
                                break;
                            default:
                                MyEnvironment.ShowDebugMsgBox();
                                break;
                        }
                    }

                    if (ErrHash.Count > 0)
                    {
                        // Returns from inside both using blocks; the formatted string is built
                        // before the hash sets are disposed.
                        return (MyImpExpErr.Format(ImpExpErrStrFormat.DashAndReturn, ErrHash));
                    }

                }
            }
            return (null);
        }

        /// <summary>
        /// Modules whose checkbox is shown in the dialog and that pass the m_Hash_Vers filter for
        /// the current version, in dictionary order.
        /// </summary>
        public MyList<MyKwdModExp> GetModules_Sorted_ForDlg()
        {
            return (new MyList<MyKwdModExp>(m_Dict_Rid2ModExp.p_List.Where(x => x.CheckBox_Display == true && x.m_Hash_Vers.Contains(p_Vers))));
        }
        /// <summary>
        /// Modules to write: matching version, Export true, and either no checkbox or a ticked one.
        /// Header and the grid builder rely on this same order.
        /// </summary>
        public MyList<MyKwdModExp> GetModules_Sorted_ForExport()
        {
            return (new MyList<MyKwdModExp>(m_Dict_Rid2ModExp.p_List.Where(x => x.m_Hash_Vers.Contains(p_Vers) == true && x.Export == true && ((x.CheckBox_Display == false || x.CheckBox_Set == true)))));
        }
        /// <summary>
        /// Every module whose m_Hash_Vers contains the current version, whether exported or not.
        /// Loading, status resets and Analyse_Leave's status pass use this set.
        /// </summary>
        public MyList<MyKwdModExp> GetModules_ForLoad()
        {
            return (new MyList<MyKwdModExp>(m_Dict_Rid2ModExp.p_List.Where(x => x.m_Hash_Vers.Contains(p_Vers) == true)));
        }

        #endregion

        #region Analyse

        /// <summary>
        /// Checks that the selection fits the mode and records the master record. A list export
        /// needs at least one record. Comb_All always passes, even with nothing selected. Comb_Lock
        /// needs exactly one lock system, and the order modes exactly one order; for example, two
        /// selected orders yield m_Res_Error.
        /// </summary>
        public MyImpExpResult Analyse_Enter()
        {
            switch (p_Type.Mode)
            {
                case ImpExpFlag.List:
                    if(p_List_Rec.Count > 0)
                    {
                        return MyImpExpResult.m_Res_OK;
                    }
                    break;
                case ImpExpFlag.Comb_All:
                    return MyImpExpResult.m_Res_OK;
                case ImpExpFlag.Comb_Lock:
                    if(( p_Tbl.p_TblID == TblID_Main.LockSys ) && ( p_List_Rec.Count == 1))
                    {
                        m_Master_LockSys = (MyRecMain_LockSys)p_List_Rec[0];
                        return MyImpExpResult.m_Res_OK;
                    }
                    break;
                case ImpExpFlag.Comb_Ord:
                case ImpExpFlag.Comb_Ord_Stu:
                case ImpExpFlag.Comb_Ord_Con:
                    if (( p_Tbl.p_TblID == TblID_Main.Order ) && ( p_List_Rec.Count == 1 ))
                    {
                        m_Master_Order = (MyRecMain_Order)p_List_Rec[0];
                        return MyImpExpResult.m_Res_OK;
                    }
                    break;
                default:
                    MyEnvironment.ShowDebugMsgBox();
                    break;
            }
            return (MyImpExpResult.m_Res_Error);
        }

        /// <summary>
        /// Turns each order's filled addresses into temporary person records and links them to the
        /// order. Both the Conn_Pers_Ord and Pers modules must exist; otherwise the method shows
        /// the debug box and does nothing. Null entries in List_Ord show the debug box and are
        /// skipped.
        /// </summary>
        public void PersonFromOrderHelper(IMyWorker Worker, params MyRecMain_Order[] List_Ord )
        {
            if( m_Dict_Rid2ModExp.TryGetValue(KwdRid.Conn_Pers_Ord, out MyKwdModExp MyModEXP_Conn ) == false)
            {
                MyEnvironment.ShowDebugMsgBox();
                return;
            }
            if (m_Dict_Rid2ModExp.TryGetValue(KwdRid.Pers, out MyKwdModExp MyModEXP_Pers ) == false)
            {
                MyEnvironment.ShowDebugMsgBox();
                return;
            }

            foreach (MyRecMain_Order Rec in List_Ord)
            {
                if( Rec != null )
                {
                    // The four addresses in fixed order, each paired with the record flag that
                    // marks its role. Format_Spec later turns these flags into the P_Flag_*
                    // columns.
                    Tuple<MyCont_AddressOrd, KwdExpRecFlag>[] TupleArr = new Tuple<MyCont_AddressOrd, KwdExpRecFlag>[] {
                        Tuple.Create( Rec.p_Container.p_Addr_Recipient, KwdExpRecFlag.Pers_Recipient ),
                        Tuple.Create( Rec.p_Container.p_Addr_Sender, KwdExpRecFlag.Pers_Sender ),
                        Tuple.Create( Rec.p_Container.p_Addr_Shipping, KwdExpRecFlag.Pers_Shipping ),
                        Tuple.Create( Rec.p_Container.p_Addr_Billing, KwdExpRecFlag.Pers_Billing )
                    };

                    using (MyList<MyGridRowBase> List = new MyList<MyGridRowBase>())
                    {

                        // Only non-empty addresses become persons. For example, an order with only
                        // recipient and billing addresses filled yields two persons flagged
                        // Pers_Recipient and Pers_Billing.
                        foreach (Tuple<MyCont_AddressOrd, KwdExpRecFlag> Tup in TupleArr.Where(x => x.Item1.IsEmpty() == false))
                        {
                            MyRecMain_Person TmpPers = DbM_Cluster.M.NewRec<MyRecMain_Person>();
                            TmpPers.CpyFrom(Tup.Item1);

                            // Each person is added with a dummy id and flagged Export,
                            // Pers_FromOrder and its role.
                            MyModEXP_Pers.AddRec(KwdExpRecFlag.Export | KwdExpRecFlag.Pers_FromOrder | Tup.Item2, KwdExpAddMode.AddDummyID, TmpPers, Worker);
                            List.Add(TmpPers);

                            if (Worker.p_IsCancellationPending == true)
                            {
                                // Cancelling inside the address loop leaves the method at once.
                                // Persons already added stay in the Pers module, but no connection
                                // rows are written for this order.
                                return;
                            }
                        }

                        if (List.Count > 0)
                        {
                            // One call links every person created for this order to the order
                            // record.
                            MyModEXP_Conn.AddRec_List(KwdExpRecFlag.Export, KwdExpAddMode.AddDummyID, List, new MyList<MyGridRowBase>(Rec), Worker);

                            if (Worker.p_IsCancellationPending == true)
                            {
                                break;
                            }
                        }
                    }
                }
                else
                {
                    MyEnvironment.ShowDebugMsgBox();
                }
            }
        }

        /// <summary>
        /// True only when every listed id has a module and that module is either not exported or
        /// already loaded. An unknown id gives false; an empty argument list gives true.
        /// </summary>
        public bool CheckLoaded(params KwdRid[] Rid_List)
        {
            foreach (KwdRid Rid in Rid_List)
            {
                if (m_Dict_Rid2ModExp.TryGetValue(Rid, out MyKwdModExp MyModExp) == false || (MyModExp.Export == true && MyModExp.Loaded == false))
                {
                    return (false);
                }
            }
            return (true);
        }
        /// <summary>
        /// False both for an unknown id and for a module that has not loaded yet.
        /// </summary>
        public bool IsLoaded(KwdRid Rid)
        {
            return(m_Dict_Rid2ModExp.TryGetValue(Rid, out MyKwdModExp MyModExp) == true && MyModExp.Loaded == true);
        }

        /// <summary>
        /// Forwards records to the module for Rid. It returns false with the debug box when no such
        /// module exists, which happens when the configuration never registered that id.
        /// </summary>
        public bool Try_AddRec_List(KwdRid Rid, KwdExpRecFlag Flag, KwdExpAddMode Mode, IEnumerable<MyGridRowBase> List, IMyWorker Worker)
        {
            if (m_Dict_Rid2ModExp.TryGetValue(Rid, out MyKwdModExp MyModExp) == false)
            {
                MyEnvironment.ShowDebugMsgBox();
                return(false);
            }
            MyModExp.AddRec_List(Flag, Mode, List, Worker);
            return (true);
        }
        /// <summary>
        /// Same as the overload above, for records already wrapped as MyKwdExp_Rec.
        /// </summary>
        public bool Try_AddRec_List(KwdRid Rid, KwdExpRecFlag Flag, KwdExpAddMode Mode, MyList<MyKwdExp_Rec> List, IMyWorker Worker)
        {
            if (m_Dict_Rid2ModExp.TryGetValue(Rid, out MyKwdModExp MyModExp) == false)
            {
                MyEnvironment.ShowDebugMsgBox();
                return (false);
            }
            MyModExp.AddRec_List(Flag, Mode, List, Worker);
            return (true);
        }

        /// <summary>
        /// Asks whether the module for Rid runs Test. A missing module shows the debug box and
        /// yields false.
        /// </summary>
        public bool ContainesTest(KwdRid Rid, Exp_Test Test)
        {
            if( m_Dict_Rid2ModExp.TryGetValue(Rid, out MyKwdModExp MyModExp) == false )
            {
                MyEnvironment.ShowDebugMsgBox();
                return (false);
            }
            return(MyModExp.m_Hash_Test.Contains(Test));
        }

        /// <summary>
        /// Collects each record's m_Rec1 cast through object to T, so a T that does not match the
        /// stored record type throws InvalidCastException. A missing module yields an empty list
        /// after the debug box.
        /// </summary>
        public MyList<T> GetList_Rec1<T>(KwdRid Rid)
        {
            MyList<T> List = new MyList<T>();

            if (m_Dict_Rid2ModExp.TryGetValue(Rid, out MyKwdModExp MyModExp) == false)
            {
                MyEnvironment.ShowDebugMsgBox();
                return (List);
            }
            foreach (MyKwdExp_Rec Rec in MyModExp.m_Dict_Rec.GetList())
            {
                List.Add((T)(object)Rec.m_Rec1);
            }
            return (List);
        }
        /// <summary>
        /// Returns the module's records as the module's own GetList yields them; a missing module
        /// gives a new empty list.
        /// </summary>
        private MyList<MyKwdExp_Rec> GetList_ExpRec(KwdRid Rid)
        {
            if (m_Dict_Rid2ModExp.TryGetValue(Rid, out MyKwdModExp MyModExp) == false)
            {
                MyEnvironment.ShowDebugMsgBox();
                return (new MyList<MyKwdExp_Rec>());
            }
            return (MyModExp.m_Dict_Rec.GetList());
        }

        /// <summary>
        /// Groups keys that would form the same order line and gives each group one new Guid, then
        /// maps every key's p_Guid to its group's Guid in Dict_Guid2OrderGuid. For example, three
        /// keys of which two share suiting, user, electronic description, description, article and
        /// Epos yield two Guids. The grouping map is local, so keys from separate calls never share
        /// a Guid.
        /// </summary>
        public void Create_OrderItemGuid_ForKey(MyList<MyGridRowBase> List_Key, MyDictionary<Guid, Guid> Dict_Guid2OrderGuid, IMyWorker Worker )
        {
            MyDictionary<MyOrderItemDictKey, Guid> OrderItemGuid4Dict = new MyDictionary<MyOrderItemDictKey, Guid>();

            foreach (MyRecMain_Key Key in List_Key)
            {
                // A cancelled run leaves Dict_Guid2OrderGuid filled only for the keys handled so
                // far. Format_FK_OrderItem then writes an empty string for the rest.
                if (Worker.p_IsCancellationPending == true)
                {
                    return;
                }

                MyOrderItemDictKey DictKey = new MyOrderItemDictKey(Key);

                // Guid.NewGuid makes the values differ from run to run; only the grouping stays
                // stable.
                if (OrderItemGuid4Dict.TryGetValue(DictKey, out Guid GuidOrderItem) == false)
                {
                    GuidOrderItem = Guid.NewGuid();
                    OrderItemGuid4Dict.Add(DictKey, GuidOrderItem);
                }
                Dict_Guid2OrderGuid.Add(Key.p_Guid, GuidOrderItem);
            }
        }
        /// <summary>
        /// Cylinder counterpart of Create_OrderItemGuid_ForKey. It groups by both suitings, door
        /// number, both room and electronic descriptions, description and article.
        /// </summary>
        public void Create_OrderItemGuid_ForCyl(MyList<MyGridRowBase> List_Cyl, MyDictionary<Guid, Guid> Dict_Guid2OrderGuid, IMyWorker Worker)
        {
            MyDictionary<MyOrderItemDictKey, Guid> OrderItemGuid4Dict = new MyDictionary<MyOrderItemDictKey, Guid>();

            foreach (MyRecMain_Cyl Cyl in List_Cyl)
            {
                if (Worker.p_IsCancellationPending == true)
                {
                    return;
                }

                MyOrderItemDictKey DictKey = new MyOrderItemDictKey(Cyl);

                if (OrderItemGuid4Dict.TryGetValue(DictKey, out Guid GuidOrderItem) == false)
                {
                    GuidOrderItem = Guid.NewGuid();
                    OrderItemGuid4Dict.Add(DictKey, GuidOrderItem);
                }
                Dict_Guid2OrderGuid.Add(Cyl.p_Guid, GuidOrderItem);
            }
        }

        /// <summary>
        /// Gathers every lock system the module's records refer to, the real one plus any faked
        /// mechanical or electronic one, keyed by p_ID. TryAdd keeps the first record seen for an
        /// id. The cast requires Rid to hold key, cylinder or journal key/cylinder records.
        /// </summary>
        public MyDictionary<int, MyRecMain_LockSys> GetLockSysDictIncludingFaked(KwdRid Rid, IMyWorker Worker)
        {
            MyDictionary<int, MyRecMain_LockSys> Dict = new MyDictionary<int, MyRecMain_LockSys>();

            foreach (MyKwdExp_Rec ExpRec in GetList_ExpRec(Rid))
            {
                IMyRecMain_KeyOrCylOrJourKeyOrCyl mRec = (IMyRecMain_KeyOrCylOrJourKeyOrCyl)ExpRec.m_Rec1;
                if (Worker.p_IsCancellationPending == true)
                {
                    // On cancellation the partly filled map is returned rather than an empty one.
                    return (Dict);
                }

                MyRecMain_LockSys LockSys = mRec.GetForeignRec_LockSys();
                if (LockSys != null)
                {
                    Dict.TryAdd(LockSys.p_ID, LockSys);
                }
                if (ExpRec.m_Faked_Mech_LockSys != null)
                {
                    Dict.TryAdd(ExpRec.m_Faked_Mech_LockSys.p_ID, ExpRec.m_Faked_Mech_LockSys);
                }
                if (ExpRec.m_Faked_Elec_LockSys != null)
                {
                    Dict.TryAdd(ExpRec.m_Faked_Elec_LockSys.p_ID, ExpRec.m_Faked_Elec_LockSys);
                }
            }
            return (Dict);
        }

        /// <summary>
        /// Runs each module's configured tests and then records whether any of its records has an
        /// error or hint. Modules without tests are skipped and keep their old Recs_HasAny values.
        /// Several test ids share one module method, which receives the id so it can tell the error
        /// variant from the hint variant.
        /// </summary>
        public void Test()
        {
            foreach (MyKwdModExp ME in m_Dict_Rid2ModExp.p_List.Where(x => x.HasTest == true ) )
            {
                foreach (Exp_Test Test in ME.m_Hash_Test)
                {
                    switch (Test)
                    {
                        case Exp_Test.Err_KeyCyl_HasLockSys:
                            ME.Test_HasLockSys();
                            break;
                        case Exp_Test.Err_KeyCyl_Quantity:
                            ME.Test_Quantity();
                            break;
                        case Exp_Test.Err_Key_Epos:
                            ME.Test_Epos();
                            break;
                        case Exp_Test.Err_Unique:
                            ME.Test_Unique();
                            break;
                        case Exp_Test.Err_Unique_Suiting:
                            ME.Test_Unique_Suiting();
                            break;
                        case Exp_Test.Err_Desc_Valid:
                            ME.Test_Desc_Valid();
                            break;
                        case Exp_Test.Err_KeyCyl_MechElec_Unique:
                        case Exp_Test.Hint_KeyCyl_MechElec_Unique:
                            ME.Test_MechElec_Unique(Test);
                            break;
                        case Exp_Test.Err_Cross_HasAny:
                        case Exp_Test.Hint_Cross_HasAny:
                        case Exp_Test.ErrOrHint_Cross_HasAny:
                            ME.Test_HasCross(Test);
                            break;
                        case Exp_Test.Err_KeyCyl_Article:
                            ME.Test_Article();
                            break;
                        case Exp_Test.Err_LockSys_MultipleSymelorMechSuitingUnique:
                            ME.Test_LockSys_MultipleSymelorMechSuitingUnique();
                            break;
                        case Exp_Test.Hint_Suiting_Unused:
                            ME.Test_Suiting_Unused();
                            break;
                        case Exp_Test.Err_KeyCyl_HasAny:
                        case Exp_Test.Err_Suiting_HasAny:
                        case Exp_Test.Hint_KeyCyl_HasAny:
                        case Exp_Test.Hint_Suiting_HasAny:
                            ME.Test_KeyCylSuiting_HasAny(Test);
                            break;
                        case Exp_Test.Err_LockSys_Symelor:
                            ME.Test_LockSys_Symelor();
                            break;
                        case Exp_Test.Err_LockSys_Symelor_Stu_YN:
                            ME.Test_LockSys_Symelor_Stu_YN();
                            break;
                        case Exp_Test.Err_LockSys_Multiple:
                            ME.Test_LockSys_Multiple();
                            break;
                        default:
                            MyEnvironment.ShowDebugMsgBox();
                            break;
                    }
                }
                // Recomputed from all records after every test of the module has run, so a record
                // flagged by any test counts.
                ME.Recs_HasAnyErr = ME.m_Dict_Rec.GetList().Any(r => r.Has_Error);
                ME.Recs_HasAnyHint = ME.m_Dict_Rec.GetList().Any(r => r.Has_Hint);
            }
        }

        /// <summary>
        /// Finishes analysis. Every module, loaded or not, first adds its foreign records through
        /// AddForeignRecForUniqueTest; then all tests run. Then each loadable module gets
        /// Analyse_Err, Analyse_Hint or Analyse_OK, errors taking precedence over hints.
        /// </summary>
        private MyImpExpResult Analyse_Leave()
        {
            foreach (MyKwdModExp ME in m_Dict_Rid2ModExp.p_List)
            {
                ME.AddForeignRecForUniqueTest();
            }
            Test();

            foreach (MyKwdModExp ME in GetModules_ForLoad())
            {
                if( ME.Has_Error == true )
                {
                    ME.Status = KwdModExpStatus.Analyse_Err;
                }
                else if(ME.Has_Hint == true)
                {
                    ME.Status = KwdModExpStatus.Analyse_Hint;
                }
                else
                {
                    ME.Status = KwdModExpStatus.Analyse_OK;
                }
            }

            // Any error blocks the export with m_Res_Error. Hints return ImpExpResult.Error too,
            // but with a ready-to-start state, so the run can go on. With MyKwd.speedUp the
            // file-name query is skipped and the next state is Export_ReadyToStart.
            if (m_Dict_Rid2ModExp.p_List.Any(r => r.Has_Error))
            {
                return(MyImpExpResult.m_Res_Error);
            }
            else if( m_Dict_Rid2ModExp.p_List.Any(r => r.Has_Hint))
            {
                if( MyKwd.speedUp )
                {
                    return (new MyImpExpResult(ImpExpResult.Error, ImpExpState.Export_ReadyToStart));
                }
                return (new MyImpExpResult(ImpExpResult.Error, ImpExpState.QueryFileName_ReadyToStart));
            }
            else
            {
                if (MyKwd.speedUp)
                {
                    return (new MyImpExpResult(ImpExpResult.OK, ImpExpState.Export_ReadyToStart));
                }
                return (new MyImpExpResult(ImpExpResult.OK, ImpExpState.QueryFileName_ReadyToStart));
            }
        }

        #endregion

        #region Export Format
        /// <summary>
        /// Writes a field as the record's own export text. It returns an empty string when the info
        /// has no field for the record id, and null when there is no record or the field is a
        /// timestamp, time, date or float, which have their own formatters.
        /// </summary>
        public string Format_Str(MyKwdModExp ModExp, MyKwdInfoFid InfoFid, MyKwdExp_Rec Rec)
        {
            MyFldMain Fld = InfoFid.GetFld(Rec.m_Rid);
            if (Fld == null)
            {
                return (string.Empty);
            }

            if ( (Rec != null) && (Rec.m_Rec1 != null))
            {
                switch (Fld.p_TypeClass)
                {
                    case FldTypeClass.Timestamp:
                    case FldTypeClass.Time:
                    case FldTypeClass.Date:
                    case FldTypeClass.Float:
                        return(null);
                }
                return (Rec.m_Rec1.GetText_Export(Fld));
            }
            return (null);
        }
        /// <summary>
        /// Finds a raw value for the field and turns it into text through Map_Value2Str with the
        /// current version. Location fields take the structure's location id, and J_JournalType
        /// takes the record id itself. Suiting type fields on journal rows return an empty string
        /// for SuitingType.Empty. Every other field reads the record value. A null raw value gives
        /// null.
        /// </summary>
        public string Format_ByMapper(MyKwdModExp ModExp, MyKwdInfoFid InfoFid, MyKwdExp_Rec Rec)
        {
            if ((Rec != null) && (Rec.m_Rec1 != null))
            {
                object ValID;
                KwdFid NewKwdFid = InfoFid.KwdFid;

                MyFldMain Fld = InfoFid.GetFld(Rec.m_Rid);

                switch (InfoFid.KwdFid)
                {
                    case KwdFid.L_Location:
                        ValID = Rec.GetRec1<MyRecMain_LockSys>().p_Stu.Location.m_ID;
                        break;
                    case KwdFid.JK_LockSys_Location:
                        ValID = Rec.GetRec1<MyRecMain_JourKey>().p_Stu.Location.m_ID;
                        break;
                    case KwdFid.JD_LockSys_Location:
                        ValID = Rec.GetRec1<MyRecMain_JourCyl>().p_Stu.Location.m_ID;
                        break;
                    case KwdFid.J_JournalType:
                        ValID = Rec.m_Rid;
                        break;

                    case KwdFid.J_CylSuiting_SuitingTypeA:
                    case KwdFid.J_KeySuiting_SuitingType:
                        {
                            switch (InfoFid.KwdFid)
                            {
                                case KwdFid.J_CylSuiting_SuitingTypeA:
                                    MyRecMain_JourCyl LocRecJourCyl = Rec.m_Rec1 as MyRecMain_JourCyl;
                                    if( (Fld == null) || (LocRecJourCyl == null))
                                    {
                                        return (string.Empty);
                                    }
                                    ValID = LocRecJourCyl.GetValue<object>(Fld);
                                    break;
                                case KwdFid.J_KeySuiting_SuitingType:
                                    MyRecMain_JourKey LocRecJourKey = Rec.m_Rec1 as MyRecMain_JourKey;
                                    if( (Fld == null) || (LocRecJourKey == null))
                                    {
                                        return (string.Empty);
                                    }
                                    ValID = LocRecJourKey.GetValue<object>(Fld);
                                    break;
                                default:
                                    MyEnvironment.ShowDebugMsgBox();
                                    return (null);
                            }

                            if ((SuitingType)ValID == SuitingType.Empty)
                            {
                                return (string.Empty);
                            }
                        }
                        break;
                    default:
                        {
                            if (Fld == null) { return (string.Empty); }
                            ValID = Rec.m_Rec1.GetValue<object>(Fld);

                            switch (InfoFid.KwdFid)
                            {
                                // For journal rows, the unique-suiting fields keep the value read
                                // from the field but use the status mapping of the journal kind:
                                // JourKey, JourCyl and JourOrd switch to K_Status, D_Status and
                                // O_Status. Any other journal id shows the debug box and yields an
                                // empty string.
                                case KwdFid.JK_Suiting_Unique:
                                case KwdFid.JD_Suiting_Unique:
                                    if (Rec.m_Rec1 is IMyRecMain_Jour)
                                    {
                                        switch (Rec.m_Rid)
                                        {
                                            case KwdRid.JourKey:
                                                NewKwdFid = KwdFid.K_Status;
                                                break;
                                            case KwdRid.JourCyl:
                                                NewKwdFid = KwdFid.D_Status;
                                                break;
                                            case KwdRid.JourOrd:
                                                NewKwdFid = KwdFid.O_Status;
                                                break;
                                            default:
                                                MyEnvironment.ShowDebugMsgBox();
                                                return (string.Empty);
                                        }
                                    }
                                    break;
                            }
                        }
                        break;

                }

                if( ValID != null )
                {
                    return (Map_Value2Str(NewKwdFid, p_Vers, ValID));
                }
            }
            return(null);
        }

        /// <summary>
        /// Round-trips a date: it takes the export text, parses it with DateTime.TryParse under the
        /// current culture and rewrites it with m_Date_Format. Text that does not parse gives an
        /// empty string, unlike Format_Date, which gives null.
        /// </summary>
        public string Format_DateOrEmpty(MyKwdModExp ModExp, MyKwdInfoFid InfoFid, MyKwdExp_Rec Rec)
        {
            MyFldMain Fld = InfoFid.GetFld(Rec);
            if( Fld == null)
            {
                return (string.Empty);
            }
            
            if ((Rec != null) && (Rec.m_Rec1 != null))
            {
                if (DateTime.TryParse(Rec.m_Rec1.GetText_Export(Fld), out DateTime Date) == true)
                {
                    return (Format_Date(Date));
                }
                return (string.Empty);
            }
            return (null);
        }

        /// <summary>
        /// Like Format_TimeOrEmpty, but text that does not parse gives null instead of an empty
        /// string.
        /// </summary>
        public string Format_Time(MyKwdModExp ModExp, MyKwdInfoFid InfoFid, MyKwdExp_Rec Rec)
        {
            MyFldMain Fld = InfoFid.GetFld(Rec);
            if (Fld == null)
            {
                return (string.Empty);
            }

            if ((Rec != null) && (Rec.m_Rec1 != null))
            {
                if( DateTime.TryParse(Rec.m_Rec1.GetText_Export(Fld), out DateTime TimeStamp) == true)
                {
                    return (Format_Time(TimeStamp));
                }
            }

            return(null);
        }
        /// <summary>
        /// Parses the export text as a date and time and writes only the time part through
        /// m_Time_Format; unparsable text yields an empty string.
        /// </summary>
        public string Format_TimeOrEmpty(MyKwdModExp ModExp, MyKwdInfoFid InfoFid, MyKwdExp_Rec Rec)
        {
            MyFldMain Fld = InfoFid.GetFld(Rec);
            if (Fld == null)
            {
                return (string.Empty);
            }

            if ((Rec != null) && (Rec.m_Rec1 != null))
            {
                if( DateTime.TryParse(Rec.m_Rec1.GetText_Export(Fld), out DateTime Date) == true)
                {
                    return (Format_Time(Date));
                }
                return (string.Empty);
            }
            return (null);
        }

        /// <summary>
        /// Parses the export text as a float under the current culture and writes it scaled by 100
        /// with no decimals; for example 12.34 becomes "1234". Text that does not parse gives null.
        /// </summary>
        public string Format_Float(MyKwdModExp ModExp, MyKwdInfoFid InfoFid, MyKwdExp_Rec Rec)
        {
            MyFldMain Fld = InfoFid.GetFld(Rec);
            if (Fld == null)
            {
                return (string.Empty);
            }
            if ((Rec != null) && (Rec.m_Rec1 != null))
            {
                if( float.TryParse(Rec.m_Rec1.GetText_Export(Fld), out float Float ) == true)
                {
                    return (Format_Float(Float));
                }
            }

            return(null);
        }
        /// <summary>
        /// Re-prints the export text as a plain integer. Text such as "3.5" or an empty value does
        /// not parse and yields null.
        /// </summary>
        public string Format_Int(MyKwdModExp ModExp, MyKwdInfoFid InfoFid, MyKwdExp_Rec Rec)
        {
            MyFldMain Fld = InfoFid.GetFld(Rec);
            if (Fld == null)
            {
                return (string.Empty);
            }
            if ((Rec != null) && (Rec.m_Rec1 != null))
            {
                if (int.TryParse(Rec.m_Rec1.GetText_Export(Fld), out int Int) == true)
                {
                    return (Int.ToString());
                }
            }
            return (null);
        }
        /// <summary>
        /// Parses and rewrites the value with m_Date_Format, returning null when the text is not a
        /// date.
        /// </summary>
        public string Format_Date(MyKwdModExp ModExp, MyKwdInfoFid InfoFid, MyKwdExp_Rec Rec)
        {
            MyFldMain Fld = InfoFid.GetFld(Rec);
            if (Fld == null)
            {
                return (string.Empty);
            }

            if ((Rec != null) && (Rec.m_Rec1 != null))
            {
                if( DateTime.TryParse(Rec.m_Rec1.GetText_Export(Fld), out DateTime Date) == true)
                {
                    return (Format_Date(Date));
                }
            }
            return(null);
        }

        /// <summary>
        /// For a header field, names the column that identifies the records of one module. It finds
        /// the module whose m_Info.m_HdrID equals this field id, looks up that module's unique
        /// field among its fields for the current version, and returns that field's KWD name. A
        /// missing module, no unique field or a module outside the current version yields an empty
        /// string.
        /// </summary>
        public string Format_Unique_ForHdr(MyKwdModExp ModExp, MyKwdInfoFid InfoFid, MyKwdExp_Rec Rec)
        {
            MyKwdModExp HdrID_ModExp = m_Dict_Rid2ModExp.p_List.FirstOrDefault(x => x.m_Info.m_HdrID == InfoFid.KwdFid);
            if( (HdrID_ModExp == null) || (HdrID_ModExp.Fld_Unique == null) || (HdrID_ModExp.m_Hash_Vers.Contains(p_Vers) == false))
            {
                return (string.Empty);
            }

            if (HdrID_ModExp.Fld_Unique == null)
            {
                return (string.Empty);
            }

            KwdRid QryRid;

            switch (InfoFid.KwdFid)
            {
                // H_ID_J belongs to the Journal module but looks the field up with the JourKey id,
                // since the journal's unique field is the JourKey Guid field checked in _Init.
                case KwdFid.H_ID_J:
                    QryRid = KwdRid.JourKey;
                    break;
                default:
                    QryRid = HdrID_ModExp.KwdRid;
                    break;
            }

            MyKwdInfoFid InfoUnique = HdrID_ModExp.m_Dict_Fld[p_Vers].p_List.Find(x => x.GetFld(QryRid) == HdrID_ModExp.Fld_Unique);
            if (InfoUnique == null)
            {
                return (string.Empty);
            }

            return (InfoUnique.KwdFid_AsStr);
        }

        /// <summary>
        /// Writes the module's record type string, the same for every record.
        /// </summary>
        public string Format_RecType(MyKwdModExp ModExp, MyKwdInfoFid InfoFid, MyKwdExp_Rec Rec)
        {
            return (ModExp.m_Info.m_KwdRidStr);
        }
        /// <summary>
        /// Appends '2' to the module's type string when the record's system class is Symelor; for
        /// example a type string "X" becomes "X2" for such records.
        /// </summary>
        public string Format_RecTypeAndNo(MyKwdModExp ModExp, MyKwdInfoFid InfoFid, MyKwdExp_Rec Rec)
        {
            StringBuilder TmpDesc = new StringBuilder(ModExp.m_Info.m_KwdRidStr);

            if (Rec.GetSysClass(ModExp.KwdRid) == SysClass.Symelor)
            {
                TmpDesc.Append('2');
            }
            return (TmpDesc.ToString());
        }
        /// <summary>
        /// Writes a reference to another record as that record's unique field value. It first finds
        /// the referenced record, then picks the module for its table and prints the module's
        /// Fld_Unique. A missing record, module or unique field gives an empty string. For example,
        /// when the LockSys module's unique field is the lock system number, a key's lock system
        /// reference is written as that number.
        /// </summary>
        public string Format_FK(MyKwdModExp ModExp, MyKwdInfoFid InfoFid, MyKwdExp_Rec Rec)
        {
            if ((Rec == null) || (Rec.m_Rec1 == null))
            {
                return (null);
            }

            MyRecB Res = null;
            MyFldMain Fld = null;
            KwdRid RidFor;
            MyKwdModExp ModExpRid;
            switch (InfoFid.KwdFid)
            {
                case KwdFid.J_FK_KeySuiting:
                case KwdFid.J_FK_CylSuiting:
                case KwdFid.J_FK_LockSys_Mech:
                case KwdFid.J_FK_LockSys_Elec:
                    {
                        // Journal references are read from the journal row's own foreign keys
                        // through the matching key or cylinder field. Suiting references apply
                        // only to mechanical systems and only for the matching journal kind. Lock
                        // system references prefer the faked lock system for that side, and
                        // otherwise read the key or cylinder lock system field.
                        if (Rec.m_Rec1 is IMyRecMain_JourKeyOrCyl JourKeyOrCyl)
                        {
                            MyFldMain Fld_Original = null;

                            switch (InfoFid.KwdFid)
                            {
                                case KwdFid.J_FK_KeySuiting:
                                    // SideA für Key.FK_Suiting ermitteln:
                                    if ((JourKeyOrCyl.p_LockSys_SystemType_IsMech == true) && (Rec.m_Rid == KwdRid.JourKey))
                                    {
                                        Fld_Original = MyRecMain_Key.Fld_Suiting_ID;
                                    }
                                    break;
                                case KwdFid.J_FK_CylSuiting:
                                    // SideA für Cyl.FK_Suiting ermitteln:
                                    if ((JourKeyOrCyl.p_LockSys_SystemType_IsMech == true) && (Rec.m_Rid == KwdRid.JourCyl))
                                    {
                                        Fld_Original = MyRecMain_Cyl.Fld_SuitingA_ID;
                                    }
                                    break;
                                case KwdFid.J_FK_LockSys_Mech:
                                    // FakeAnlage für LockSys mech prüfen:
                                    if (JourKeyOrCyl.p_LockSys_SystemType_IsMech == true)
                                    {
                                        if (Rec.m_Faked_Mech_LockSys != null)
                                        {
                                            Res = Rec.m_Faked_Mech_LockSys;
                                        }
                                        else
                                        {
                                            switch (Rec.m_Rid)
                                            {
                                                case KwdRid.JourKey:
                                                    Fld_Original = MyRecMain_Key.Fld_LockSys_ID;
                                                    break;
                                                case KwdRid.JourCyl:
                                                    Fld_Original = MyRecMain_Cyl.Fld_LockSys_ID;
                                                    break;
                                            }
                                        }
                                    }
                                    break;
                                case KwdFid.J_FK_LockSys_Elec:
                                    // FakeAnlage für LockSys elec prüfen:
                                    if (JourKeyOrCyl.p_LockSys_SystemType_IsElec == true)
                                    {
                                        if (Rec.m_Faked_Elec_LockSys != null)
                                        {
                                            Res = Rec.m_Faked_Elec_LockSys;
                                        }
                                        else
                                        {
                                            switch (Rec.m_Rid)
                                            {
                                                case KwdRid.JourKey:
                                                    Fld_Original = MyRecMain_Key.Fld_LockSys_ID;
                                                    break;
                                                case KwdRid.JourCyl:
                                                    Fld_Original = MyRecMain_Cyl.Fld_LockSys_ID;
                                                    break;
                                            }
                                        }
                                    }
                                    break;
                            }

                            if (Fld_Original != null)
                            {
                                Res = JourKeyOrCyl.GetForeignRec(Fld_Original);
                            }
                        }
                    }
                    break;
                case KwdFid.D_FK_LockSys_Mech:
                case KwdFid.D_FK_LockSys_Elec:
                case KwdFid.K_FK_LockSys_Mech:
                case KwdFid.K_FK_LockSys_Elec:
                    {
                        // Key and cylinder lock system references. For Kwd_13 each side prefers
                        // the faked lock system and otherwise uses the real one only when its type
                        // matches the side. For other versions the mechanical column always gets
                        // the real lock system and the electronic column is empty.
                        IMyRecMain_KeyOrCyl KeyOrCyl = (IMyRecMain_KeyOrCyl)Rec.m_Rec1;
                        switch (InfoFid.KwdFid)
                        {
                            case KwdFid.D_FK_LockSys_Mech:
                            case KwdFid.K_FK_LockSys_Mech:
                                if (p_Vers == ImpExpVers.Kwd_13)
                                {
                                    if (Rec.m_Faked_Mech_LockSys != null)
                                    {
                                        Res = Rec.m_Faked_Mech_LockSys;
                                    }
                                    else
                                    {
                                        // FakeAnlage für LockSys Mech prüfen:
                                        MyRecMain_LockSys LockSys = KeyOrCyl.GetForeignRec_LockSys();
                                        if ((LockSys != null) && (LockSys.p_SystemType_IsMech == true))
                                        {
                                            Res = LockSys;
                                        }
                                    }
                                }
                                else
                                {
                                    Res = KeyOrCyl.GetForeignRec_LockSys();
                                }
                                break;
                            case KwdFid.D_FK_LockSys_Elec:
                            case KwdFid.K_FK_LockSys_Elec:
                                if (p_Vers == ImpExpVers.Kwd_13)
                                {
                                    if (Rec.m_Faked_Elec_LockSys != null)
                                    {
                                        Res = Rec.m_Faked_Elec_LockSys;
                                    }
                                    else
                                    {
                                        // FakeAnlage für LockSys Elec prüfen:
                                        MyRecMain_LockSys LockSys = KeyOrCyl.GetForeignRec_LockSys();
                                        if ((LockSys != null) && (LockSys.p_SystemType_IsElec == true))
                                        {
                                            Res = LockSys;
                                        }
                                    }
                                }
                                else
                                {
                                    return (string.Empty);
                                }
                                break;
                            default:
                                MyEnvironment.ShowDebugMsgBox();
                                break;
                        }
                    }
                    break;
                default:
                    // Plain references: T_Ref_FK follows the field to its foreign record, while
                    // T_Ref_Base1 and T_Ref_Base2 use the record's first or second base record.
                    // Infos with none of these flags give null.
                    Fld = InfoFid.GetFld(Rec);
                    if (Fld == null)
                    {
                        return (string.Empty);
                    }

                    if (InfoFid.IsFlagSet(FldFlag.T_Ref_FK) == true)
                    {
                        Res = Rec.GetRec1<MyRecB>().GetForeignRec(Fld);
                    }
                    else if (InfoFid.IsFlagSet(FldFlag.T_Ref_Base1) == true)
                    {
                        Res = Rec.m_Rec1;
                    }
                    else if (InfoFid.IsFlagSet(FldFlag.T_Ref_Base2) == true)
                    {
                        Res = Rec.m_Rec2;
                    }
                    else
                    {
                        return (null);
                    }
                    break;
            }

            if (Res == null)
            {
                return (string.Empty);
            }

            // The referenced table decides which module supplies the unique field: the foreign
            // record's table for T_Ref_FK, and the field's table for the base references.
            if (InfoFid.IsFlagSet(FldFlag.T_Ref_FK) == true)
            {
                RidFor = MyImpExp_KWD.Tbl2KwdRid((MyTblMain)Res.p_Tbl);
            }
            else if (InfoFid.IsAnyFlagSet(FldFlag.T_Ref_Base1 | FldFlag.T_Ref_Base2) == true)
            {
                RidFor = MyImpExp_KWD.Tbl2KwdRid(Fld.p_Tbl);
            }
            else
            {
                return (null);
            }

            if (m_Dict_Rid2ModExp.TryGetValue(RidFor, out ModExpRid ) == false)
            {
                return (string.Empty);
            }

            if (ModExpRid.Fld_Unique == null)
            {
                return (string.Empty);
            }

            return (Res.GetText_Export(ModExpRid.Fld_Unique));
        }

        /// <summary>
        /// Writes the order-item Guid of a key or cylinder, looked up by its p_Guid in the maps
        /// filled by Create_OrderItemGuid_ForKey and Create_OrderItemGuid_ForCyl. An unmapped
        /// record gives an empty string, and other record ids give null. Guid.ToString uses the
        /// default 32-digit form with hyphens.
        /// </summary>
        public string Format_FK_OrderItem(MyKwdModExp ModExp, MyKwdInfoFid InfoFid, MyKwdExp_Rec Rec )
        {
            Guid GuidOrderItem;
            switch (Rec.m_Rid)
            {
                case KwdRid.Cyl:
                    if (m_Dict_CylGuid2Guid.TryGetValue(((IMyRecMain_KeyOrCyl)Rec.m_Rec1).p_Guid, out GuidOrderItem) == false)
                    {
                        return (string.Empty);
                    }
                    break;
                case KwdRid.Key:
                    if (m_Dict_KeyGuid2Guid.TryGetValue(((IMyRecMain_KeyOrCyl)Rec.m_Rec1).p_Guid, out GuidOrderItem) == false)
                    {
                        return (string.Empty);
                    }
                    break;
                default:
                    return (null);
            }

            return (GuidOrderItem.ToString());
        }

        /// <summary>
        /// Formats fields that need special rules or constant values. Header fields mostly return
        /// fixed values, the version's numeric value or the current date. The other cases depend on
        /// the system class, the mechanical or electronic side and the export version. Fields
        /// without a case fall to the address mapping at the end, or to null.
        /// </summary>
        public string Format_Spec(MyKwdModExp ModExp, MyKwdInfoFid InfoFid, MyKwdExp_Rec Rec)
        {
            switch (InfoFid.KwdFid)
            {
                case KwdFid.H_FILE_STAMP:
                    return ("KWD");
                case KwdFid.H_VERSION:
                    return (((int)p_Vers).ToString());

                case KwdFid.H_CHAR_SET:
                    return ("2");

                case KwdFid.H_DATE:
                    // Uses DateTime.Now at the moment of formatting, not a time fixed at the start
                    // of the run.
                    return (Format_Date(DateTime.Now));

                case KwdFid.H_CREATOR:
                    return(MyCult.GetStr_Format("{0} {1}", MyDefines.Name_Prog( MyDefines.m_ProgVariant) , MyVers.Vers_Exe.ToString() ));

                case KwdFid.H_IMPEXP_TYPE:
                    return(p_Type.m_KwdStr);

                // The exporter writes a single file, so both the file number and the file count
                // are always "1".
                case KwdFid.H_FILE_NUMBER:
                case KwdFid.H_FILE_COUNT:
                    return ("1");

                // Kwd_13 writes "0". Other versions write the article data's source date and time,
                // joined by MyKwd.m_Delimiter_ArticleData.
                case KwdFid.H_ARTICLE_DATA:
                    if( p_Vers == ImpExpVers.Kwd_13)
                    {
                        return ("0");
                    }
                    return(MyCult.GetStr_Format("{0}{1}{2}", Format_Date(MyArtData.Date_Source), MyKwd.m_Delimiter_ArticleData, Format_Time(MyArtData.Date_Source)));

                // The four person flags come from the role flags set by PersonFromOrderHelper.
                // Persons not created from an order carry none, so all four columns are "0".
                case KwdFid.P_Flag_Recipient:
                    if( Rec.IsFlagSet(KwdExpRecFlag.Pers_Recipient) == true)
                    {
                        return ("1");
                    }
                    return("0");
                case KwdFid.P_Flag_Sender:
                    if (Rec.IsFlagSet(KwdExpRecFlag.Pers_Sender) == true)
                    {
                        return ("1");
                    }
                    return ("0");
                case KwdFid.P_Flag_Shipping:
                    if (Rec.IsFlagSet(KwdExpRecFlag.Pers_Shipping) == true)
                    {
                        return ("1");
                    }
                    return ("0");
                case KwdFid.P_Flag_Billing:
                    if (Rec.IsFlagSet(KwdExpRecFlag.Pers_Billing) == true)
                    {
                        return ("1");
                    }
                    return ("0");
                // Brand columns are empty for Symelor-class systems and for rows of the wrong
                // type. The journal variants read the brand stored on the journal row.
                case KwdFid.L_Brand:
                    if (Rec.m_Rec1 is MyRecMain_LockSys Rec_LockSys)
                    {
                        if (Rec_LockSys.p_SysClass != SysClass.Symelor)
                        {
                            return (Rec_LockSys.p_Brand);
                        }
                    }
                    return (string.Empty);
                case KwdFid.JK_LockSys_Brand:
                    if (Rec.m_Rec1 is MyRecMain_JourKey Rec_JourKey)
                    {
                        if (Rec_JourKey.p_Stu.SysClass != SysClass.Symelor)
                        {
                            return (Rec_JourKey.GetValue<string>(FldID_Main.JourKey_LockSys_Brand));
                        }
                    }
                    return (string.Empty);
                case KwdFid.JD_LockSys_Brand:
                    if (Rec.m_Rec1 is MyRecMain_JourCyl Rec_JourCyl)
                    {
                        if (Rec_JourCyl.p_Stu.SysClass != SysClass.Symelor)
                        {
                            return (Rec_JourCyl.GetValue<string>(FldID_Main.JourCyl_LockSys_Brand));
                        }
                    }
                    return (string.Empty);

                // The mechanical and electronic brand columns of a journal row are filled only
                // when its lock system is of that type and not of the Symelor class.
                case KwdFid.J_LockSys_Mech_Brand:
                    {
                        if (Rec.m_Rec1 is IMyRecMain_JourKeyOrCyl JourRec)
                        {
                            if ((JourRec.p_LockSys_SystemType_IsMech == true) && (JourRec.p_LockSys_SysClass != SysClass.Symelor))
                            {
                                return (JourRec.p_LockSys_Brand);
                            }
                        }
                        return (string.Empty);
                    }
                case KwdFid.J_LockSys_Elec_Brand:
                    {
                        if (Rec.m_Rec1 is IMyRecMain_JourKeyOrCyl JourRec)
                        {
                            if ((JourRec.p_LockSys_SystemType_IsElec == true) && (JourRec.p_LockSys_SysClass != SysClass.Symelor))
                            {
                                return (JourRec.p_LockSys_Brand);
                            }
                        }
                        return (string.Empty);
                    }

                // Symelor-class systems write the mapped system value through Format_ByMapper.
                // Other classes write the free system description only for Kwd_13, and nothing
                // otherwise.
                case KwdFid.L_System:
                    if (Rec.m_Rec1 is MyRecMain_LockSys Rec_LockSys_System)
                    {
                        if (Rec_LockSys_System.p_SysClass == SysClass.Symelor)
                        {
                            return (Format_ByMapper(ModExp, InfoFid, Rec));
                        }
                        else if (p_Vers == ImpExpVers.Kwd_13)
                        {
                            return (Rec_LockSys_System.p_SystemDesc);
                        }
                    }
                    return (string.Empty);

                case KwdFid.L_FeatureSpecFunc:
                    if (Rec.m_Rec1 is MyRecMain_LockSys Rec_LockSys_FeatureInfo)
                    {
                        return (Rec_LockSys_FeatureInfo.p_FeatureInfo.ToString_KWDSpecFunc());
                    }
                    return (string.Empty);

                case KwdFid.JK_LockSys_System:
                    if (Rec.m_Rec1 is MyRecMain_JourKey Rec_JourKey_System)
                    {
                        if (Rec_JourKey_System.p_Stu.SysClass == SysClass.Symelor)
                        {
                            return (Format_ByMapper(ModExp, InfoFid, Rec));
                        }
                        else if (p_Vers == ImpExpVers.Kwd_13)
                        {
                            return (Rec_JourKey_System.GetValue<string>(FldID_Main.JourKey_LockSys_SystemDesc));
                        }
                    }
                    return (string.Empty);
                case KwdFid.JD_LockSys_System:
                    if (Rec.m_Rec1 is MyRecMain_JourCyl Rec_JourCyl_System)
                    {
                        if (Rec_JourCyl_System.p_Stu.SysClass == SysClass.Symelor)
                        {
                            return (Format_ByMapper(ModExp, InfoFid, Rec));
                        }
                        else if (p_Vers == ImpExpVers.Kwd_13)
                        {
                            return (Rec_JourCyl_System.GetValue<string>(FldID_Main.JourCyl_LockSys_SystemDesc));
                        }
                    }
                    return (string.Empty);


                // A journal row whose structure is electronic leaves the mechanical system column
                // empty, and the reverse. Past that check the same Symelor or Kwd_13 rule as for
                // L_System applies.
                case KwdFid.J_LockSys_Mech_System:
                case KwdFid.J_LockSys_Elec_System:
                    {
                        if (Rec.m_Rec1 == null)
                        {
                            return (string.Empty);
                        }

                        switch (Rec.m_Rec1.p_TblID)
                        {
                            case TblID_Main.JourKey:
                                if (Rec.m_Rec1 is MyRecMain_JourKey SysRec)
                                {
                                    if( ( (InfoFid.KwdFid == KwdFid.J_LockSys_Mech_System) && (SysRec.p_Stu.p_IsElec == true) ) ||
                                        ((InfoFid.KwdFid == KwdFid.J_LockSys_Elec_System) && (SysRec.p_Stu.p_IsMech == true)) )
                                    {
                                        return (string.Empty);
                                    }

                                    if (SysRec.p_Stu.SysClass == SysClass.Symelor)
                                    {
                                        return (Format_ByMapper(ModExp, InfoFid, Rec));
                                    }
                                    else if (p_Vers == ImpExpVers.Kwd_13)
                                    {
                                        return (Rec.m_Rec1.GetValue<string>(FldID_Main.JourKey_LockSys_SystemDesc));
                                    }
                                }
                                return (string.Empty);
                            case TblID_Main.JourCyl:
                                if (Rec.m_Rec1 is MyRecMain_JourCyl SysRec2)
                                {
                                    if (((InfoFid.KwdFid == KwdFid.J_LockSys_Mech_System) && (SysRec2.p_Stu.p_IsElec == true)) ||
                                        ((InfoFid.KwdFid == KwdFid.J_LockSys_Elec_System) && (SysRec2.p_Stu.p_IsMech == true)))
                                    {
                                        return (string.Empty);
                                    }

                                    if (SysRec2.p_Stu.SysClass == SysClass.Symelor)
                                    {
                                        return (Format_ByMapper(ModExp, InfoFid, Rec));
                                    }
                                    else if (p_Vers == ImpExpVers.Kwd_13)
                                    {
                                        return (Rec.m_Rec1.GetValue<string>(FldID_Main.JourCyl_LockSys_SystemDesc));
                                    }
                                }
                                return (string.Empty);
                            default:
                                return (string.Empty);
                        }
                    }

                case KwdFid.L_SystemType:
                case KwdFid.J_LockSys_Mech_SystemType:
                case KwdFid.J_LockSys_Elec_SystemType:
                    // Only Kwd_13 fills these columns. Symelor class gives "4" for mechanical and
                    // "5" for electronic, and class Other gives "0" and "1". A journal row whose
                    // lock system is not of the column's type keeps SysClass.Unknown and so gets
                    // an empty string, as does any other class.
                    if (p_Vers == ImpExpVers.Kwd_13)
                    {
                        SysClass SysClass = SysClass.Unknown;
                        bool IsMech = true;

                        switch (InfoFid.KwdFid)
                        {
                            case KwdFid.L_SystemType:
                                if (Rec.m_Rec1 is MyRecMain_LockSys Rec_LockSys_SystemType)
                                {
                                    SysClass = Rec_LockSys_SystemType.p_SysClass;
                                    IsMech = Rec_LockSys_SystemType.p_SystemType_IsMech;
                                }
                                break;
                            case KwdFid.J_LockSys_Mech_SystemType:
                                if (Rec.m_Rec1 is IMyRecMain_JourKeyOrCyl Rec_Mech_SystemType)
                                {
                                    if (Rec_Mech_SystemType.p_LockSys_SystemType_IsMech == true)
                                    {
                                        SysClass = Rec_Mech_SystemType.p_LockSys_SysClass;
                                        IsMech = true;
                                    }
                                }
                                break;
                            case KwdFid.J_LockSys_Elec_SystemType:
                                if (Rec.m_Rec1 is IMyRecMain_JourKeyOrCyl Rec_Elec_SystemType)
                                {
                                    if (Rec_Elec_SystemType.p_LockSys_SystemType_IsElec == true)
                                    {
                                        SysClass = Rec_Elec_SystemType.p_LockSys_SysClass;
                                        IsMech = false;
                                    }
                                }
                                break;
                            default:
                                MyEnvironment.ShowDebugMsgBox();
                                return (string.Empty);
                        }

                        switch (SysClass)
                        {
                            case SysClass.Symelor:
                                if (IsMech == false)
                                {
                                    return ("5");
                                }
                                return ("4");
                            case SysClass.Other:
                                if (IsMech == false)
                                {
                                    return ("1");
                                }
                                return ("0");
                        }
                    }
                    return (string.Empty);

                case KwdFid.J_LockSys_Mech_Number:
                case KwdFid.J_LockSys_Mech_SystemCode:
                case KwdFid.J_LockSys_Mech_Style:
                case KwdFid.J_LockSys_Mech_SystemInfo:
                case KwdFid.J_LockSys_Mech_ObjName1:
                case KwdFid.J_LockSys_Mech_ObjName2:
                case KwdFid.J_LockSys_Mech_ObjAddr1:
                case KwdFid.J_LockSys_Mech_ObjPostCode:
                case KwdFid.J_LockSys_Mech_ObjPlace:
                case KwdFid.J_LockSys_Mech_ObjCountry:
                    // Each journal lock system column is copied through Format_Str only when the
                    // row's lock system matches the column's side; otherwise the column is empty.
                    if ((Rec.m_Rec1 is IMyRecMain_JourKeyOrCyl Rec_Mech) && (Rec_Mech.p_LockSys_SystemType_IsMech == true))
                    {
                        return (Format_Str(ModExp, InfoFid, Rec));
                    }
                    return (string.Empty);
                case KwdFid.J_LockSys_Elec_Number:
                case KwdFid.J_LockSys_Elec_SystemCode:
                case KwdFid.J_LockSys_Elec_Style:
                case KwdFid.J_LockSys_Elec_SystemInfo:
                case KwdFid.J_LockSys_Elec_ObjName1:
                case KwdFid.J_LockSys_Elec_ObjName2:
                case KwdFid.J_LockSys_Elec_ObjAddr1:
                case KwdFid.J_LockSys_Elec_ObjPostCode:
                case KwdFid.J_LockSys_Elec_ObjPlace:
                case KwdFid.J_LockSys_Elec_ObjCountry:
                    if ((Rec.m_Rec1 is IMyRecMain_JourKeyOrCyl Rec_Elec) && (Rec_Elec.p_LockSys_SystemType_IsElec == true))
                    {
                        return (Format_Str(ModExp, InfoFid, Rec));
                    }
                    return (string.Empty);

                // Symelor-class cylinder journal rows with a mechanical part give "6", and class
                // Other gives "1". Everything else, Symelor rows without a mechanical part
                // included, gives "255".
                case KwdFid.J_Cyl_CylType:
                    if (Rec.m_Rec1 is MyRecMain_JourCyl Rec_JourCyl_CylType)
                    {
                        switch (Rec_JourCyl_CylType.p_LockSys_SysClass)
                        {
                            case SysClass.Symelor:
                                if (Rec_JourCyl_CylType.GetTypeInfo().m_HasMech == true)
                                {
                                    return ("6");
                                }
                                break;
                            case SysClass.Other:
                                return ("1");
                        }
                    }
                    return ("255");

                // Same rule as J_Cyl_CylType for key journal rows, with "5" for Symelor rows that
                // have a mechanical part.
                case KwdFid.J_Key_KeyType:
                    if (Rec.m_Rec1 is MyRecMain_JourKey Rec_JourKey_KeyType)
                    {
                        switch (Rec_JourKey_KeyType.p_LockSys_SysClass)
                        {
                            case SysClass.Symelor:
                                if (Rec_JourKey_KeyType.GetTypeInfo().m_HasMech == true)
                                {
                                    return ("5");
                                }
                                break;
                            case SysClass.Other:
                                return ("1");
                        }
                    }
                    return ("255");

                // Marks the lock system chosen by Analyse_Enter with "1"; every other lock system,
                // and every export without a master lock system, gets "0".
                case KwdFid.L_Master:
                    if (Rec.m_Rec1 is MyRecMain_LockSys LockSys)
                    {
                        if ((m_Master_LockSys != null) && (LockSys.p_ID == m_Master_LockSys.p_ID) )
                        {
                            return ("1");
                        }
                    }
                    return ("0");

                case KwdFid.L_Struct:
                case KwdFid.JK_LockSys_Struct:
                case KwdFid.JD_LockSys_Struct:
                    MyStu Stu;
                    // The structure comes from the lock system or journal row. Any other record id
                    // shows the debug box and ends at the final null.
                    switch (Rec.m_Rid)
                    {
                        case KwdRid.LockSys:
                            Stu = Rec.GetRec1<MyRecMain_LockSys>().p_Stu;
                            break;
                        case KwdRid.JourKey:
                            Stu = Rec.GetRec1<MyRecMain_JourKey>().p_Stu;
                            break;
                        case KwdRid.JourCyl:
                            Stu = Rec.GetRec1<MyRecMain_JourCyl>().p_Stu;
                            break;
                        default:
                            Stu = null;
                            MyEnvironment.ShowDebugMsgBox();
                            break;
                    }
                    if( Stu != null)
                    {
                        // Kwd_13 writes the structure only for Conventional and PetTur1 planning
                        // and leaves PetTur3 and PetTur3_Bat empty; other planning types show the
                        // debug box and give null. Later versions always write the structure.
                        if (p_Vers == ImpExpVers.Kwd_13)
                        {
                            switch (Stu.PlanningType)
                            {
                                case StuPlanningType.Conventional:
                                case StuPlanningType.PetTur1:
                                    return (Stu.ToString_KWD());
                                case StuPlanningType.PetTur3:
                                case StuPlanningType.PetTur3_Bat:
                                    return (string.Empty);
                                default:
                                    MyEnvironment.ShowDebugMsgBox();
                                    break;
                            }
                        }
                        else
                        {
                            return (Stu.ToString_KWD());
                        }

                    }
                    break;

                case KwdFid.D_Article:
                case KwdFid.K_Article:
                    if (Rec.m_Rec1 is IMyRecMain_KeyOrCyl KeyOrCyl)
                    {
                        // Unlike most formatters, this one changes the record: with the export's
                        // ClearArticle flag set, a free-text article of an item from another order
                        // marks the record ClearArticle. An article changed within the order marks
                        // it RecChanged.
                        string Art = MyArtItem.GetArticle_Order(KeyOrCyl, out bool ChangeInOrder, out ArtType ActArtType);
                        if ((IsFlagSet(KwdExpFlag.ClearArticle) == true) && (ActArtType == ArtType.FreeText) & (m_Master_Order != null) && (KeyOrCyl.p_OrderID != m_Master_Order.p_ID))
                        {
                            Rec.SetFlag(KwdExpRecFlag.ClearArticle, true);
                        }
                        if (ChangeInOrder == true)
                        {
                            Rec.SetFlag(KwdExpRecFlag.RecChanged, true);
                        }
                        return (Art);
                    }
                    return (null);

                case KwdFid.J_Key_Article:
                case KwdFid.JK_Key_Article:
                    if (Rec.m_Rec1 is MyRecMain_JourKey JourKeyRec)
                    {
                        return (JourKeyRec.p_Article_Order);
                    }
                    return (string.Empty);

                // Kwd_13 only: Symelor-class keys give "5" and all others "1". The direct cast
                // needs m_Rec1 to be a key record.
                case KwdFid.K_OldType:
                    MyRecMain_Key Key = (MyRecMain_Key)Rec.m_Rec1;
                    if (m_KwdExp.p_Vers == ImpExpVers.Kwd_13)
                    {
                        if (Key.p_Stu.SysClass == SysClass.Symelor)
                        {
                            return ("5");
                        }
                        return ("1");
                    }
                    return (string.Empty);
                // Kwd_13 only: Symelor-class cylinders give "6" and all others "1". The direct
                // cast needs m_Rec1 to be a cylinder record.
                case KwdFid.D_OldType:
                    MyRecMain_Cyl Cyl = (MyRecMain_Cyl)Rec.m_Rec1;
                    if (m_KwdExp.p_Vers == ImpExpVers.Kwd_13)
                    {
                        if (Cyl.p_Stu.SysClass == SysClass.Symelor)
                        {
                            return ("6");
                        }
                        return ("1");
                    }
                    return (string.Empty);

                case KwdFid.J_Cyl_Article:
                case KwdFid.JD_Cyl_Article:
                    if (Rec.m_Rec1 is MyRecMain_JourCyl JourCylRec)
                    {
                        return (JourCylRec.p_Article_Order);
                    }
                    return (string.Empty);

                case KwdFid.EP_MediaType:
                    if (Rec.m_Rec1 is MyRecMain_Epos EposRec)
                    {
                        return (ConvertEposMediaType2Str(EposRec.p_MediaType));
                    }
                    return (string.Empty);

                default:
                    // Address text fields of an order. m_Mapper_Addr maps the field id to the
                    // order container field and the address member. A missing mapping, a container
                    // value that is not an address, or a record that is not an order yields null.
                    if (InfoFid.FldType == FldFlag.T_Str_Cont)
                    {
                        if (Rec.m_Rec1 is MyRecMain_Order MyRecOrder)
                        {
                            if (m_Mapper_Addr.TryGetValue(InfoFid.KwdFid, out Tuple<MyFldMain, ContID> MapTuple) == false)
                            {
                                return (null);
                            }

                            MyCont_AddressOrd Cont = MyRecOrder.p_Container.GetValue(MapTuple.Item1) as MyCont_AddressOrd;
                            if (Cont == null)
                            {
                                return (null);
                            }

                            return (Cont.GetValue(MapTuple.Item2) as string);
                        }
                        return (null);
                    }
                    break;
            }

            return (null);
        }

        /// <summary>
        /// Builds the static two-way table on first use, so later calls and other instances reuse
        /// it. Only media types with a code of their own are listed, because each side of a two-way
        /// table must be unique.
        /// </summary>
        private static void EnsureMediaTypeDict()
        {
            if (dictEposMediaType == null)
            {
                Tuple<EposMediaType, string>[] Items = new Tuple<EposMediaType, string>[] {
                    Tuple.Create(EposMediaType.MasterT_LegicAdvant, "2" ),
                    Tuple.Create(EposMediaType.SCC1_LegicAdvant, "3"),
                    Tuple.Create(EposMediaType.SCC2_LegicAdvant, "4"),

                    Tuple.Create(EposMediaType.SCC_MifareDesfire, "5"),
                    Tuple.Create(EposMediaType.MasterA_MifareDesfire, "6"),
                    Tuple.Create(EposMediaType.MasterB_MifareDesfire, "7"),
                    Tuple.Create(EposMediaType.User_AllTechnologies, "8"),
                    Tuple.Create(EposMediaType.MasterT_MifareDesfire, "9"),

                    Tuple.Create(EposMediaType.SCC1_LegicPrime, "10"),
                    Tuple.Create(EposMediaType.SAM54_LegicPrime, "11"),
                    Tuple.Create(EposMediaType.SAM59_LegicPrime, "12"),
                    Tuple.Create(EposMediaType.SCC2_LegicPrime, "13"),
                    Tuple.Create(EposMediaType.SAM64_LegicPrime, "14" ),
                };

                dictEposMediaType = new MyDictionary_BiDirectional<EposMediaType, string>();
                foreach (Tuple<EposMediaType, string> Item in Items)
                {
                    dictEposMediaType.Add(Item.Item1, Item.Item2);
                }
            }
        }

        /// <summary>
        /// The master A and B media of both technologies share the codes "0" and "1", so they are
        /// handled in the switch instead of the table. Types found in neither give the debug box
        /// and an empty string.
        /// </summary>
        public static string ConvertEposMediaType2Str(EposMediaType type)
        {
            EnsureMediaTypeDict();

            switch (type)
            {
                case EposMediaType.MasterA_LegicPrime:
                case EposMediaType.MasterB_LegicPrime:
                    return ("0");
                case EposMediaType.MasterA_LegicAdvant:
                case EposMediaType.MasterB_LegicAdvant:
                    return ("1");
            }

            if( dictEposMediaType.TryGetValueB(type, out string str ) == true)
            {
                return (str);
            }
            MyEnvironment.ShowDebugMsgBox();
            return (string.Empty);
        }

        /// <summary>
        /// Reads a media type back from its code. The code is trimmed and parsed as an integer, so
        /// null or non-numeric text gives Undefined, and " 07 " is read as 7 and looked up as "7".
        /// Codes 0 and 1 need the description to decide the technology: case-insensitively, ADVANT
        /// is tested before PRIME, so "1" with a description containing only PRIME gives
        /// MasterB_LegicPrime.
        /// </summary>
        public static EposMediaType ConvertStr2EposMediaType(string mediaType, string desc )
        {
            EnsureMediaTypeDict();

            if (int.TryParse(mediaType?.Trim(), out int MediaTypeInt) == false)
            {
                return EposMediaType.Undefined;
            }

            // Prime oder Advant unter-scheidung:
            switch (MediaTypeInt)
            {
                case 0:
                case 1:
                    string s = desc.ToUpper();
                    if( s.Contains("ADVANT") == true)
                    {
                        return (MediaTypeInt == 0 ? EposMediaType.MasterA_LegicAdvant : EposMediaType.MasterB_LegicAdvant);
                    }
                    if (s.Contains("PRIME") == true)
                    {
                        return (MediaTypeInt == 0 ? EposMediaType.MasterA_LegicPrime : EposMediaType.MasterB_LegicPrime);
                    }
                    // Code 0 or 1 whose description names neither technology falls through to the
                    // debug box and Undefined.
                    break;
                default:
                    if( dictEposMediaType.TryGetValueA(MediaTypeInt.ToString(), out EposMediaType Type2 ) == true)
                    {
                        return (Type2);
                    }
                    break;
            }

            MyEnvironment.ShowDebugMsgBox();
            return EposMediaType.Undefined;
        }

        /// <summary>
        /// m_Date_Format and m_Time_Format are applied with the current culture.
        /// </summary>
        public string Format_Date(DateTime dt)
        {
            return (dt.ToString(m_Date_Format));
        }
        public string Format_Time(DateTime dt)
        {
            return (dt.ToString(m_Time_Format));
        }
        /// <summary>
        /// Scales by 100 and rounds to a whole number through the "0" custom format; 1.5f becomes
        /// "150".
        /// </summary>
        public string Format_Float(float f)
        {
            return (string.Format("{0:0}", f * 100 ) );
        }

        #endregion

        #region Export

        /// <summary>
        /// Shows the save dialog and returns its result. A default file name is suggested only for
        /// a single selected order of a new or reorder type, built as the order type text followed
        /// by the order number. Every '/' is replaced by '_' so the number cannot split the path;
        /// "A/17" becomes "A_17".
        /// </summary>
        public string QueryFileName()
        {
            string DefFileName = string.Empty;

            MyRecMain_Order FirstOrder;
            if (m_DlgData.p_List.Count == 1 )
            {
                FirstOrder = m_DlgData.p_List[0] as MyRecMain_Order;
            }
            else
            {
                FirstOrder = null;
            }

            if (FirstOrder != null)
            {
                switch (m_DlgData.m_ImpExpType.p_Sel.m_Type)
                {
                    case ImpExpType.KWD_Ord_Stu_New:
                    case ImpExpType.KWD_Ord_Con_New:
                        DefFileName = MyCult.GetStr_Format("{0} {1}", StrID.OrderType_New, FirstOrder.p_Number);
                        break;
                    case ImpExpType.KWD_Ord_Stu_Reorder:
                    case ImpExpType.KWD_Ord_Con_Reorder:
                    case ImpExpType.KWD_Ord_Con_Reorder_K:
                    case ImpExpType.KWD_Ord_Con_Reorder_D:
                    case ImpExpType.KWD_Ord_Con_Reorder_KD:
                        DefFileName = MyCult.GetStr_Format("{0} {1}", StrID.OrderType_ReOrder, FirstOrder.p_Number);
                        break;
                }
                DefFileName = DefFileName.Replace('/', '_');
            }

            return (MyMainAction.SaveFileDlg(PathIndex.Lru_ImpOrExp, StrID.Export, StrID.DlgFilter_Save_KWD, DefFileName));
        }

        /// <summary>
        /// Asks the user a yes/no question and stores whether Yes was chosen in
        /// m_DlgData.m_ShowSymelorWebPage.
        /// </summary>
        public void QueryShowWebPortal()
        {
            m_DlgData.m_ShowSymelorWebPage = KeyMagic.Sources.Dialogs.MyDlg_MsgBox.ShowDlg_Question(Program.MainForm, MyCult.GetStr(StrID.SymelorWebPortal_Title), MyCult.GetStr(StrID.SymelorWebPortal_Text), KeyMagic.Sources.Dialogs.MessageBoxOpt.BtnInfo_YES_no) == DialogResult.Yes;
        }

        #endregion

        #region Job Analyse
        /// <summary>
        /// Runs the whole analysis: entry check, cancellation check, then loading each loadable
        /// module in order. Loading stops at the first module left Cancelled, which gives
        /// m_Res_Cancelled, or in any status other than Analyse_OK or Analyse_Hint, which gives
        /// m_Res_Error. Analyse_Leave then runs the tests and produces the final result.
        /// </summary>
        public MyImpExpResult Analyse( MyForm_Worker Worker )
        {
            MyImpExpResult AnalyseEnt = Analyse_Enter();
            if (AnalyseEnt.p_Result != ImpExpResult.OK)
            {
                return(AnalyseEnt);
            }

            if (Worker.p_IsCancellationPending)
            {
                return MyImpExpResult.m_Res_Cancelled;
            }

            foreach (MyKwdModExp ModExp in GetModules_ForLoad() )
            {
                ModExp.LoadRecord(Worker);

                switch (ModExp.Status)
                {
                    case KwdModExpStatus.Analyse_OK:
                    case KwdModExpStatus.Analyse_Hint:
                        break;
                    case KwdModExpStatus.Cancelled:
                        return MyImpExpResult.m_Res_Cancelled;
                    default:
                        return (MyImpExpResult.m_Res_Error);
                }
            }
            return (Analyse_Leave());
        }
        /// <summary>
        /// Puts every loadable module into Analyse_Waiting, so the grid shows progress dots until
        /// each one is loaded.
        /// </summary>
        private void AnalyseInit()
        {
            foreach (MyKwdModExp ModExp in GetModules_ForLoad())
            {
                ModExp.Status = KwdModExpStatus.Analyse_Waiting;
            }
        }

        /// <summary>
        /// Resets module statuses first, then runs Analyse as a dialog job between the
        /// Analyse_Enter and Analyse_Leave steps, ending in Analyse_Done.
        /// </summary>
        public object Job_Analyse(MyForm_Worker Worker)
        {
            AnalyseInit();
            return (m_DlgData.Job(LayoutID.Export_Info, ImpExpState.Analyse_Running, ImpExpStep.Analyse_Enter, ImpExpStep.Analyse_Leave, ImpExpStage.Analyse_Done, Analyse, 2000, Worker));
        }

        #endregion

        #region Export/Job Export

        /// <summary>
        /// Builds the sort order for one output block. Records of any other system class come
        /// before Symelor-class records. Within the Suiting block, key suitings come before
        /// cylinder suitings, and within the Journal block cylinder, key and order rows follow each
        /// other in that order. After that the comparer of the record's own module decides. For
        /// example, two non-Symelor journal rows, one JourKey and one JourCyl, put the JourCyl row
        /// first.
        /// </summary>
        public IComparer<MyKwdExp_Rec> NewComparer(KwdRid Rid)
        {
            return new MyComparer_WithDelegate<MyKwdExp_Rec>( (A, B) =>
            {
                SysClass ClassA = A.GetSysClass(Rid);
                SysClass ClassB = B.GetSysClass(Rid);
                int Res;
                int TmpA, TmpB;

                if (ClassA == SysClass.Symelor)
                {
                    TmpA = 2;
                }
                else
                {
                    TmpA = 0;
                }
                if (ClassB == SysClass.Symelor)
                {
                    TmpB = 2;
                }
                else
                {
                    TmpB = 0;
                }
                if ((Res = TmpA.CompareTo(TmpB)) != 0)
                {
                    return (Res); // SysClass order
                }

                IComparer<MyGridRowBase> Base = null;

                switch (Rid)
                {
                    case KwdRid.Suiting:
                        switch (A.m_Rid)
                        {
                            case KwdRid.KeySuiting:
                                TmpA = 0;
                                break;
                            case KwdRid.CylSuiting:
                                TmpA = 1;
                                break;
                            default:
                                TmpA = 0;
                                MyEnvironment.ShowDebugMsgBox();
                                break;
                        }
                        switch (B.m_Rid)
                        {
                            case KwdRid.KeySuiting:
                                TmpB = 0;
                                break;
                            case KwdRid.CylSuiting:
                                TmpB = 1;
                                break;
                            default:
                                TmpB = 0;
                                MyEnvironment.ShowDebugMsgBox();
                                break;
                        }
                        if ((Res = TmpA.CompareTo(TmpB)) !=0)
                        {
                            return (Res);
                        }
                        // Reached only when both records have the same suiting kind, so A's module
                        // comparer fits B as well.
                        if (m_Dict_Rid2ModExp.TryGetValue(A.m_Rid, out MyKwdModExp MEA) == true)
                        {
                            Base = MEA.m_Comparer;
                        }
                        break;
                    case KwdRid.Journal:
                        switch (A.m_Rid)
                        {
                            case KwdRid.JourCyl:
                                TmpA = 0;
                                break;
                            case KwdRid.JourKey:
                                TmpA = 1;
                                break;
                            case KwdRid.JourOrd:
                                TmpA = 2;
                                break;
                            default:
                                TmpA = 0;
                                MyEnvironment.ShowDebugMsgBox();
                                break;
                        }
                        switch (B.m_Rid)
                        {
                            case KwdRid.JourCyl:
                                TmpB = 0;
                                break;
                            case KwdRid.JourKey:
                                TmpB = 1;
                                break;
                            case KwdRid.JourOrd:
                                TmpB = 2;
                                break;
                            default:
                                TmpB = 0;
                                MyEnvironment.ShowDebugMsgBox();
                                break;
                        }
                        if ((Res = TmpA.CompareTo(TmpB)) != 0)
                        {
                            return (Res);
                        }
                        if (m_Dict_Rid2ModExp.TryGetValue(A.m_Rid, out MyKwdModExp MEB) == true)
                        {
                            Base = MEB.m_Comparer;
                        }
                        break;
                    // These blocks keep every pair equal and add no ordering of their own.
                    case KwdRid.Header:
                    case KwdRid.MechFunc:
                    case KwdRid.Conn_Pers_Ord:
                    case KwdRid.Epos:
                        return(0);
                    default:

                        if (m_Dict_Rid2ModExp.TryGetValue(Rid, out MyKwdModExp MyModEXP))
                        {
                            Base = MyModEXP.m_Comparer;
                        }
                        break;
                }
                if( Base != null )
                {
                    return (Base.Compare(A.m_Rec1, B.m_Rec1));
                }
                // No module comparer for the id shows the debug box and treats the pair as equal.
                MyEnvironment.ShowDebugMsgBox();
                return (0);
            } );
        }

        /// <summary>
        /// Collects the records of the listed ids whose modules are exported and that carry Export
        /// or Dependend, then sorts them all with NewComparer for the master id. Key suiting
        /// records whose suiting has p_IsE set are left out. Cancellation returns the records
        /// gathered so far, unsorted.
        /// </summary>
        public MyList<MyKwdExp_Rec> CreateAndSortExportList(KwdRid KwdRidMaster, IMyWorker Worker, params KwdRid[] RidList)
        {
            MyList<MyKwdExp_Rec> Res = new MyList<MyKwdExp_Rec>();

            foreach (KwdRid RidToAdd in RidList)
            {
                if (Worker.p_IsCancellationPending == true)
                {
                    return Res;
                }

                if( m_Dict_Rid2ModExp.TryGetValue(RidToAdd, out MyKwdModExp MyModEXP ) )
                {
                    if (MyModEXP.Export == true)
                    {
                        Func<MyKwdExp_Rec, bool> FilterFunc;

                        if (RidToAdd == KwdRid.KeySuiting)
                        {
                            FilterFunc = x => (x.IsAnyFlagSet(KwdExpRecFlag.Export | KwdExpRecFlag.Dependend)) && (!x.GetRec1<MyRecMain_Suiting>().p_IsE);
                        }
                        else
                        {
                            FilterFunc = x => x.IsAnyFlagSet(KwdExpRecFlag.Export | KwdExpRecFlag.Dependend);

                        }
                        Res.AddRange( MyModEXP.m_Dict_Rec.GetList( FilterFunc ) );
                    }
                }
            }

            Res.SortExt(NewComparer(KwdRidMaster));

            return (Res);
        }

        /// <summary>
        /// Writes the file, overwriting any existing one and using Encoding.Default. It proceeds
        /// only for KWD_All or a non-empty selection; otherwise it returns m_Res_Error without
        /// creating a file. Modules write in export order, and any module not ending in Export_OK
        /// stops the run, leaving the part already written in the file.
        /// </summary>
        public MyImpExpResult Export(MyForm_Worker Worker)
        {
            if ((m_DlgData.p_Type == ImpExpType.KWD_All) || (p_List_Rec.Count > 0))
            {
                using (System.IO.StreamWriter Stream = new System.IO.StreamWriter(m_DlgData.p_FileName, false, Encoding.Default))
                {
                    // Both flags are passed by reference through all modules, so each module sees
                    // the values the previous ones left.
                    bool First = true;
                    bool Has_Person = true;

                    foreach (MyKwdModExp ME in GetModules_Sorted_ForExport())
                    {
                        ME.ExportRecord(Stream, ref First, ref Has_Person, Worker );

                        switch(ME.Status)
                        {
                            case KwdModExpStatus.Export_OK:
                                break;
                            case KwdModExpStatus.Cancelled:
                                return MyImpExpResult.m_Res_Cancelled;
                            default:
                                return MyImpExpResult.m_Res_Error;
                        }
                    }

                }

                // After a complete write, exports with ShowSymelorWebPortalMsg go on to the web
                // portal question; all others terminate.
                if (IsFlagSet(KwdExpFlag.ShowSymelorWebPortalMsg))
                {
                    return (new MyImpExpResult(ImpExpResult.OK, ImpExpState.QueryWebPage_ReadyToStart));
                }
                return (new MyImpExpResult(ImpExpResult.OK, ImpExpState.Terminate));
            }
            return (MyImpExpResult.m_Res_Error);
        }

        /// <summary>
        /// Marks every loadable module Export_Waiting, then runs Export as a dialog job between the
        /// Export_Enter and Export_Leave steps, ending in ImpExp_Done.
        /// </summary>
        public object Job_Export(MyForm_Worker Worker)
        {
            foreach (MyKwdModExp ModExp in GetModules_ForLoad())
            {
                ModExp.Status = KwdModExpStatus.Export_Waiting;
            }
            return (m_DlgData.Job(LayoutID.Export_Info, ImpExpState.Export_Running, ImpExpStep.Export_Enter, ImpExpStep.Export_Leave, ImpExpStage.ImpExp_Done, Export, 2000, Worker));
        }
        #endregion
        #region GridData

        /// <summary>
        /// Builds one grid row per exported module that is shown in the grid, with module name,
        /// analysed count, exported count and a status cell with an icon. The status column header
        /// is colored from the overall state. Red means any error, yellow any hint, and Marked_A
        /// only when every row reached Export_OK. Rows are visited in export order, and a later row
        /// may overwrite the column flag an earlier one set.
        /// </summary>
        public MyGridData _GridData_AnalyseAndExport( MyImpExpResult Result, ImpExpStep Step )
        {
            MyList<MyGridRow_ImpExpInfo> Data = new MyList<MyGridRow_ImpExpInfo>();
            IEnumerable<MyKwdModExp> Filtered = GetModules_Sorted_ForExport().Where(x => x.Disp_Grid == true);

            bool One_Export_OK = true;
            bool Has_Error = Filtered.Any(x => x.Has_Error == true);
            bool Has_Hint = Filtered.Any(x => x.Has_Hint == true);
            bool Has_ErrHint = Has_Error || Has_Hint;

            GridColumnFlag GridFlag = Has_Error ? GridColumnFlag.Marked_Red : Has_Hint ? GridColumnFlag.Marked_Yellow : GridColumnFlag.None;


            foreach (MyKwdModExp ModExp in Filtered)
            {
                string Status_Analyse, Status_Export, Status_Info;
                // The Header module always counts as one record.
                int Count = ModExp.KwdRid == KwdRid.Header ? 1 : ModExp.m_Dict_Rec.Count;
                Image Image_Analyse;
                bool Status_Analyse_Red = false;

                // Export counts are computed only when the analysis found no error anywhere, since
                // nothing is exported otherwise.
                if ((ModExp.KwdRid != KwdRid.Header) && (true == ModExp.Export) && (Has_Error == false))
                {
                    ModExp.GetCount_Export();
                }

                switch (ModExp.StatusAnalyse)
                {
                    case KwdModExpStatus.None:
                        Status_Analyse = string.Empty;
                        Status_Info = string.Empty;
                        Image_Analyse = Resources.Transparent_16x16;
                        Status_Analyse_Red = false;
                        break;
                    case KwdModExpStatus.Analyse_Waiting:
                        Status_Analyse = string.Empty;
                        Status_Info = string.Empty;
                        Image_Analyse = m_DlgData.GetProgressDotsImage();
                        Status_Analyse_Red = false;
                        break;
                    case KwdModExpStatus.Analyse_Running:
                        Status_Analyse = Count.ToString();
                        Status_Info = string.Empty;
                        Image_Analyse = m_DlgData.GetProgressDotsImage();
                        Status_Analyse_Red = false;
                        break;
                    case KwdModExpStatus.Analyse_Err:
                        Status_Analyse = Count.ToString();
                        Status_Info = ModExp.Format_Exp_Error();
                        Image_Analyse = Resources.Stop_16x16;
                        Status_Analyse_Red = true;
                        break;
                    case KwdModExpStatus.Analyse_Hint:
                        Status_Analyse = Count.ToString();
                        Status_Info = ModExp.Format_Exp_Hint();
                        Image_Analyse = Resources.Warning2_16x16;
                        Status_Analyse_Red = true;
                        break;
                    default:
                        Status_Analyse = Count.ToString();
                        Status_Info = string.Empty;
                        Image_Analyse = m_DlgData.GetProgressDotsImage();
                        Status_Analyse_Red = false;
                        break;
                }

                // After analysis with any error or hint present, modules without problems lose
                // their icon, so only the problem rows stand out.
                if( (Step == ImpExpStep.Analyse_Leave) & Has_ErrHint && (ModExp.Has_ErrorOrHint == false))
                {
                    Image_Analyse = Resources.Transparent_16x16;
                }

                // Export state overrides the analysis display. Waiting or running rows show dots
                // and clear the column flag, while failed or unknown states show the stop icon and
                // Marked_B. Any state other than Export_OK, None included, keeps Marked_A from
                // being set.
                switch (ModExp.StatusExport)
                {
                    case KwdModExpStatus.None:
                        Status_Export = string.Empty;
                        One_Export_OK = false;
                        break;
                    case KwdModExpStatus.Export_Waiting:
                    case KwdModExpStatus.Export_Running:
                        Status_Export = ModExp.m_Cnt_Exported.ToString();
                        Status_Info = string.Empty;
                        Image_Analyse = m_DlgData.GetProgressDotsImage();
                        Status_Analyse_Red = false;
                        One_Export_OK = false;
                        GridFlag = GridColumnFlag.None;
                        break;
                    case KwdModExpStatus.Export_Err:
                    default:
                        Status_Export = ModExp.m_Cnt_Exported.ToString();
                        GridFlag = GridColumnFlag.Marked_B;
                        Status_Info = string.Empty;
                        Image_Analyse = Resources.Stop_16x16;
                        Status_Analyse_Red = false;
                        One_Export_OK = false;
                        break;
                    case KwdModExpStatus.Export_OK:
                        Status_Export = ModExp.m_Cnt_Exported.ToString();
                        Status_Info = MyCult.GetStr(StrID.OK);
                        Image_Analyse = Resources.OK_16x16;
                        Status_Analyse_Red = false;
                        break;
                }

                Data.Add(new MyGridRow_ImpExpInfo(new string[] { ModExp.m_Info.m_ModDisp, Status_Analyse, Status_Export, Status_Info }, new Image[] { null, null, null, Image_Analyse }, null, new bool[] { false, false, false, Status_Analyse_Red }, ModExp.m_Tbl ));
            }

            if (One_Export_OK)
            {
                GridFlag = GridColumnFlag.Marked_A;
            }

            // The status column, index 3, is listed first, ahead of the module, analyse and export
            // columns.
            MyList<MyGridCol_ImpExpInfo> Cols = new MyList<MyGridCol_ImpExpInfo>(new MyGridCol_ImpExpInfo[] {
                    new MyGridCol_ImpExpInfo( 3, 150, MyCult.GetStr(StrID.Status), GridFlag),
                    new MyGridCol_ImpExpInfo( 0, 150, MyCult.GetStr(StrID.Module)),
                    new MyGridCol_ImpExpInfo( 1, 100, MyCult.GetStr(StrID.Analize), true),
                    new MyGridCol_ImpExpInfo( 2, 100, MyCult.GetStr(StrID.Exporting), true)
                });

            return (m_DlgData.NewGridData(Cols, Data));
        }

        /// <summary>
        /// At the enter steps a grid is built only when the dialog reports that a refresh is
        /// needed; otherwise null is returned.
        /// </summary>
        public MyGridData GridData_AnalyseAndExport( MyImpExpResult Result, ImpExpStep Step )
        {
            if( Step == ImpExpStep.Analyse_Enter || Step == ImpExpStep.Export_Enter ) if( m_DlgData.IsGridRefreshRequired() == false ) return(null);

            return (_GridData_AnalyseAndExport(Result, Step));
        }

        /// <summary>
        /// Stores the result and shows the module grid when one applies, falling back to the
        /// dialog's base display otherwise. While running, a null grid means no refresh was due,
        /// and the method returns without touching the grid. On error the grid is shown only after
        /// analysis and only when some module has an error or hint.
        /// </summary>
        public void DisplayGridData(MyGrid Grid, ImpExpStep Step, MyImpExpResult Result)
        {
            m_Result = Result;

            MyGridData GridData = null;
            switch (Result.p_Result)
            {
                case ImpExpResult.OK:
                    GridData = GridData_AnalyseAndExport(Result, Step);
                    break;
                case ImpExpResult.Running:
                    GridData = GridData_AnalyseAndExport(Result, Step);
                    if (GridData == null) return;
                    break;
                case ImpExpResult.Error:
                    if (Step == ImpExpStep.Analyse_Leave)
                    {
                        if (m_Dict_Rid2ModExp.p_List.Any(r => r.Has_ErrorOrHint == true))
                        {
                            GridData = GridData_AnalyseAndExport(Result, Step);
                        }
                    }
                    break;
                default:
                    break;
            }
            if(GridData == null)
            {
                m_DlgData.DisplayGridData_Base(Grid, Step, Result);
            }
            else
            {
                Grid.QuickLoad(GridData, GridFlag.OddColouring | GridFlag.BackColorScroll );
            }
        }

        #endregion

        #region Dlg_Err

        /// <summary>
        /// Collects the error grid data of every module that has any. Param is passed on as a
        /// MyTblMain_Module, or as null when it is of another type.
        /// </summary>
        public MyImpExpErr_Info ErrDlg_LoadInfo(object Param)
        {
            MyImpExpErr_Info Info = new MyImpExpErr_Info(false, true, 0, 0, new MyList<MyImpExpErr_GridInfo>(), 0);

            Info.PopulateGridData(m_Dict_Rid2ModExp.p_List.Where(x => x.Has_GridData_Err == true), Param as MyTblMain_Module);

            return(Info);
        }

        /// <summary>
        /// Opens the error dialog only after analysis is done and some module has an error or hint.
        /// If the user picks a record to go to, the form's accept button is clicked so the dialog
        /// form closes with that record in m_GotoRec.
        /// </summary>
        public void ErrDlg_Show(IWin32Window owner, object Param)
        {
            m_DlgData.m_GotoRec = null;
            if ((m_DlgData.m_Stage == ImpExpStage.Analyse_Done) )
            {
                if (HasAny_ErrOrHint == true)
                {
                    MyDlg_ImpExp_ShowErr.ShowDlg( owner, this, Param, out m_DlgData.m_GotoRec );
                }
            }

            if (m_DlgData.m_GotoRec != null)
            {
                m_DlgData.p_Form.p_AcceptBtn.PerformClick();
            }
        }

        #endregion
        #region IMyImpExp

        /// <summary>
        /// Always returns a new empty list; the export's problems are reported through the modules
        /// and the error dialog instead.
        /// </summary>
        public IEnumerable<IMyImpExpErrItem> GetError( ImpExpStep Step )
        {
            return(new MyList<MyExpErr_KWD>());
        }

        #endregion

        #region Dispose

        public void Dispose()
        {
        }

        #endregion

        #region Sub

        /// <summary>
        /// Value key for grouping keys or cylinders that would form the same order line. It holds
        /// the relevant text fields in a fixed order. A key list has six entries and a cylinder
        /// list nine, so a key never equals a cylinder.
        /// </summary>
        private class MyOrderItemDictKey
        {
            private MyList<string> m_List;

            public MyOrderItemDictKey(MyRecMain_Key Key)
            {
                // A key without an Epos record contributes an empty string in that position, so
                // all such keys group on their other fields alone.
                MyRecMain_Epos EposRec = Key.GetForeignRec_Epos();
                string GuidEpos;
                if (EposRec != null)
                {
                    Guid EposGuid = EposRec.p_Guid;
                    GuidEpos = EposGuid.ToString();
                }
                else
                {
                    GuidEpos = string.Empty;
                }
                m_List = new MyList<string>()
                {
                    Key.p_Suiting_VirtDisp,
                    Key.p_User,
                    Key.GetElecDesc(RecFlag.SideA),
                    Key.p_Desc,
                    Key.GetArticle_ForOrder(out bool _),
                    GuidEpos,
                };
            }

            public MyOrderItemDictKey(MyRecMain_Cyl Cyl)
            {
                m_List = new MyList<string>() {
                    Cyl.p_SuitingA_VirtDisp,
                    Cyl.p_SuitingB_VirtDisp,
                    Cyl.p_DoorNumber,
                    Cyl.p_RoomDescA,
                    Cyl.p_RoomDescB,
                    Cyl.p_ElecDescA,
                    Cyl.p_ElecDescB,
                    Cyl.p_Desc,
                    Cyl.GetArticle_ForOrder(out bool _) };
            }

            /// <summary>
            /// Equal only when the lists have the same length and every entry compares as zero with
            /// string.CompareTo, which compares with the current culture.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (!(obj is MyOrderItemDictKey key) || (key.m_List.Count != m_List.Count))
                {
                    return false;
                }

                for (int i = 0; i < m_List.Count; i++)
                {
                    if (m_List[i].CompareTo(key.m_List[i]) != 0)
                    {
                        return (false);
                    }
                }
                return (true);
            }

            /// <summary>
            /// XORs the entry hashes. Equal keys always get equal hashes, but the result ignores
            /// entry order and two identical entries cancel each other, so ("a","b") and ("b","a")
            /// share a hash and Equals has to tell them apart.
            /// </summary>
            public override int GetHashCode()
            {
                int MyHash = 0;
                for (int i = 0; i < m_List.Count; i++)
                {
                    MyHash ^= m_List[i].GetHashCode();
                }

                return (MyHash);
            }
        }

        #endregion

    }

}
