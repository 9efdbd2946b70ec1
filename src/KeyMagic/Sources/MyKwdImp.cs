/*
 * Reads a delimited text file and imports it in three jobs: load, analyse and import, each handed
 * to m_DlgData.Job together with a worker. Loading turns each line into a record for one module
 * per record id, and the first header line fixes the delimiter. After loading, all modules are
 * initialised, header id-field problems are added as errors on the header record, and the lock
 * system and order masters are chosen. Analyse and import visit the modules in their comparer
 * order and fold the module statuses into one result. Import also runs pre-work (clearing matrix
 * crosses) and post-work (GUID patching, Epos merging, unprotecting zero-quantity items,
 * generating items, order lock system ids). When speedUp is set, writes are queued in m_Dda and
 * flushed in finally blocks.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Dialogs;
using KeyMagic.Threading;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace KeyMagic.Sources {
    /// <summary>
    /// All state lives on the instance and is shared by the three jobs, so they must run in the
    /// order load, analyse, import: most module queries read m_Rec_Header.m_Vers, and that is only
    /// set by loading a header line.
    /// </summary>
    public class MyKwdImp : MyKwd, IMyImp, IMyImpExp, IDisposable {
        public MyDlgData_Import m_DlgData;
        /// <summary>
        /// Holds one module per record id. It is filled once in the constructor and never extended,
        /// so the indexer lookups elsewhere in this class rely on the ids listed there.
        /// </summary>
        public MySortedDictionary<KwdRid, MyKwdModImp> m_Dict_Rid2ModImp;
        /// <summary>
        /// Holds only the modules whose table id is not Undefined, keyed by that table.
        /// </summary>
        public MyDictionary<MyTblMain, MyKwdModImp> m_Dict_Tbl2ModImp;
        public MyKwdRecImp_Header m_Rec_Header;
        /// <summary>
        /// This placeholder stays in place until AddRec sees the header line and replaces it with
        /// the character that follows the header keyword.
        /// </summary>
        public char m_Delimiter = '?';
        /// <summary>
        /// Set in _Load only when a single lock system master can be found. It stays null
        /// otherwise, and Import_PostWorkKeyCyl then does nothing.
        /// </summary>
        public MyKwdRecImp_LockSys m_LockSys_Master;
        /// <summary>
        /// Set in _Load only when the order module has exactly one record.
        /// </summary>
        public MyKwdRecImp_Order m_Order_Master;
        public DateTime m_Date;
        public ImpExpStep m_Step;
        public MyImpExpResult m_Result;
        public KwdModImpStatus m_Status;
        public MyDictionary<Tuple<SystemType, MyLocation, StuPlanningType>, MyStu> m_Dict_Cash_Stu1;
        public MyDictionary<Tuple<SystemType, MyLocation, string>, Tuple<bool, MyStu>> m_Dict_Cash_Stu2;
        /// <summary>
        /// Created only when speedUp is set, and every use below is guarded by the same flag.
        /// Queued inserts and updates reach the database only when ExecuteBlock runs.
        /// </summary>
        public MyDdaImport m_Dda;

        public MyKwdImp(MyDlgData_Import DlgData) {
            m_DlgData = DlgData;
            m_Dict_Rid2ModImp = new MySortedDictionary<KwdRid, MyKwdModImp>(new MyComparer_WithDelegate<MyKwdModImp>((A, B) => A.CompareTo(B)));
            m_Dict_Tbl2ModImp = new MyDictionary<MyTblMain, MyKwdModImp>();
            m_Rec_Header = null;
            m_Step = ImpExpStep.Unknown;
            m_Result = MyImpExpResult.m_Res_Unknown;
            m_LockSys_Master = null;
            m_Order_Master = null;
            m_Dict_Cash_Stu1 = new MyDictionary<Tuple<SystemType, MyLocation, StuPlanningType>, MyStu>();
            m_Dict_Cash_Stu2 = new MyDictionary<Tuple<SystemType, MyLocation, string>, Tuple<bool, MyStu>>();
            m_Dda = speedUp ? new MyDdaImport(DbM_Cluster.M) : null;

            // Every record id the parser can route to needs an entry here. AddRec sends lines for
            // ids without a module to the Ignored module, and the post-work methods index this
            // dictionary directly for LockSys, Suiting, Epos and Order.
            foreach (KwdRid Rid in new KwdRid[] {
                KwdRid.Header,
                KwdRid.LockSys, KwdRid.Order,
                KwdRid.KeySuiting, KwdRid.CylSuiting, KwdRid.Suiting,
                KwdRid.Epos, KwdRid.Build, KwdRid.Pers, KwdRid.Cyl, KwdRid.Key,
                KwdRid.Journal, KwdRid.JourKey, KwdRid.JourCyl, KwdRid.JourOrd,
                KwdRid.MechFunc,
                KwdRid.Conn_Pers_Ord,
                KwdRid.Ignored
            }) {
                MyKwdModImp Mod = new MyKwdModImp(this, Rid, DlgData);
                m_Dict_Rid2ModImp.Add(Rid, Mod);
                // Modules with no real table, such as header or ignored-line modules, stay out of
                // the table map but still receive records.
                if (Mod.m_Info.m_Tbl.p_TblID != TblID_Main.Undefined) {
                    m_Dict_Tbl2ModImp.Add(Mod.m_Info.m_Tbl, Mod);
                }
            }
        }

        /// <summary>
        /// _Load sets this selection to the type read from the file header, so after loading it
        /// reflects the file rather than the user's earlier choice.
        /// </summary>
        public MyImpExpTypeItem Type_Item { get { return m_DlgData.m_ImpExpType.p_Sel; } }

        /// <summary>
        /// Builds the module list for the load summary grid. It keeps modules that have a header id
        /// field and support the version, drops KeySuiting and CylSuiting, and sorts by the numeric
        /// KwdRid value rather than by the module comparer.
        /// </summary>
        public MyList<MyKwdModImp> GetModule_SortedFor_HdrInfo(ImpExpVers Vers) {
            MyList<MyKwdModImp> List = new MyList<MyKwdModImp>(m_Dict_Rid2ModImp.p_List.Where((Val) => Val.m_Info.HasHdrID && Val.m_Info.IsVersSupported(Vers) && Val.KwdRid != KwdRid.KeySuiting && Val.KwdRid != KwdRid.CylSuiting));
            List.SortExt(new MyComparer_WithDelegate<MyKwdModImp>((A, B) => ((int)A.m_Info.m_Rid).CompareTo((int)B.m_Info.m_Rid)));
            return List;
        }

        /// <summary>
        /// Used for analyse, import and result folding. It needs m_Rec_Header to be non-null, and
        /// it excludes only the header module, so the Ignored module is included if its version is
        /// supported.
        /// </summary>
        public MyList<MyKwdModImp> GetModule_SortedFor_AnalyseOrImport() {
            MyList<MyKwdModImp> List = new MyList<MyKwdModImp>(m_Dict_Rid2ModImp.p_List.Where((Val) => Val.KwdRid != KwdRid.Header && Val.m_Info.IsVersSupported(m_Rec_Header.m_Vers)));
            List.SortExt(new MyComparer_WithDelegate<MyKwdModImp>((A, B) => A.CompareTo(B)));
            return List;
        }

        /// <summary>
        /// Keeps only modules that actually have source records. An empty result makes
        /// GetLayID_FirstOption report Unknown.
        /// </summary>
        public MyList<MyKwdModImp> GetModules_Sorted_ForOpt() {
            MyList<MyKwdModImp> List = new MyList<MyKwdModImp>(m_Dict_Rid2ModImp.p_List.Where((Val) => Val.m_Info.HasHdrID && Val.m_Info.IsVersSupported(m_Rec_Header.m_Vers) && Val.HasRec_Src));
            List.SortExt(new MyComparer_WithDelegate<MyKwdModImp>((A, B) => A.CompareTo(B)));
            return List;
        }

        /// <summary>
        /// Includes every module, header and ignored lines as well, so the error dialog can show
        /// all of them.
        /// </summary>
        public MyList<MyKwdModImp> GetModules_Sorted_ForShowErr() {
            MyList<MyKwdModImp> List = new MyList<MyKwdModImp>(m_Dict_Rid2ModImp.p_List);
            List.SortExt(new MyComparer_WithDelegate<MyKwdModImp>((A, B) => A.CompareTo(B)));
            return List;
        }

        /// <summary>
        /// Fills MyGridInfo_ImpLoad's static data, result and step before any row is built. With no
        /// header there are no rows, only the three columns. With a header there are fixed info
        /// rows, then one IdFld_Module row per module.
        /// </summary>
        public MyGridData _GridData_Load(MyImpExpResult Result, ImpExpStep Step) {
            MyGridInfo_ImpLoad.m_Data = m_DlgData;
            MyGridInfo_ImpLoad.m_Result = Result;
            MyGridInfo_ImpLoad.m_Step = Step;
            MyList<object> Rows_Param = new MyList<object>();
            if (m_Rec_Header != null) {
                Rows_Param.AddRange(new object[] { GridRowID_ImpLoad.ImpType, GridRowID_ImpLoad.File });
                // Only the Kwd_13 version shows file number and file count rows.
                if (m_Rec_Header.m_Vers == ImpExpVers.Kwd_13) {
                    Rows_Param.AddRange(new object[] { GridRowID_ImpLoad.FileNumber, GridRowID_ImpLoad.FileCnt });
                }
                Rows_Param.AddRange(new object[] { GridRowID_ImpLoad.Creator, GridRowID_ImpLoad.Date, GridRowID_ImpLoad.Vers, GridRowID_ImpLoad.Content, GridRowID_ImpLoad.Delimiter, GridRowID_ImpLoad.CharSet, GridRowID_ImpLoad.ArticleData, GridRowID_ImpLoad.Gap, GridRowID_ImpLoad.IdFld_Title });

                foreach (MyKwdModImp Val in GetModule_SortedFor_HdrInfo(m_Rec_Header.m_Vers)) {
                    Rows_Param.Add(Val);
                }
            }

            MyList<MyGridRowBase> Rows = new MyList<MyGridRowBase>();
            // Rows are chosen by exact runtime type. Anything that is neither a row id nor a
            // module raises a debug message box and gets no row.
            foreach (object Obj in Rows_Param) {
                Type type = Obj.GetType();
                if (type == typeof(GridRowID_ImpLoad)) {
                    GridRowID_ImpLoad ID = (GridRowID_ImpLoad)Obj;
                    Rows.Add(MyGridRow_ImpLoad.New(ID, null));
                } else if (type == typeof(MyKwdModImp)) {
                    MyKwdModImp Mod = (MyKwdModImp)Obj;
                    Rows.Add(MyGridRow_ImpLoad.New(GridRowID_ImpLoad.IdFld_Module, Mod));
                } else {
                    MyEnvironment.ShowDebugMsgBox();
                }
            }

            MyList<MyGridColumnBase> Cols = new MyList<MyGridColumnBase>();
            Cols.Add(MyGridCol_ImpLoad.New(GridColID_ImpLoad.Desc));
            Cols.Add(MyGridCol_ImpLoad.New(GridColID_ImpLoad.Value));
            Cols.Add(MyGridCol_ImpLoad.New(GridColID_ImpLoad.Comment));
            return new MyGridData(Rows, Cols);
        }

        /// <summary>
        /// Gives one row per module that has source records. The Gap and Info rows are added only
        /// once analysis has finished or import has started. The seven columns are fixed.
        /// </summary>
        private MyGridData GetGridData_AnalyseOrImport(MyImpExpResult Result, ImpExpStep Step) {
            MyList<MyGridRowBase> Rows = new MyList<MyGridRowBase>();
            foreach (MyKwdModImp Mod in GetModule_SortedFor_AnalyseOrImport().Where((x) => x.HasRec_Src)) {
                Rows.Add(MyGridRow_Imp.New(Mod));
            }
            switch (Step) {
            case ImpExpStep.Analyse_Leave:
            case ImpExpStep.Import_Enter:
            case ImpExpStep.Import_Leave:
                Rows.Add(MyGridRow_Imp.New(GridRowID_Imp.Gap));
                Rows.Add(MyGridRow_Imp.New(GridRowID_Imp.Info));
                break;
            }

            MyList<MyGridColumnBase> Cols = new MyList<MyGridColumnBase>();
            foreach (GridColID_Imp ID in new GridColID_Imp[] { GridColID_Imp.Status, GridColID_Imp.Module, GridColID_Imp.Analyse, GridColID_Imp.Import, GridColID_Imp.Cnt_New, GridColID_Imp.Cnt_Upd, GridColID_Imp.Cnt_Ignored }) {
                Cols.Add(MyGridCol_Imp.New(ID, this));
            }
            return new MyGridData(Rows, Cols);
        }

        /// <summary>
        /// On the Enter steps the grid is rebuilt only when the dialog asks for a refresh, and null
        /// means "keep the current grid". The Leave steps always rebuild.
        /// </summary>
        public MyGridData _GridData_AnalyseOrImport(MyImpExpResult Result, ImpExpStep Step) {
            switch (Step) {
            case ImpExpStep.Analyse_Enter:
            case ImpExpStep.Import_Enter:
                if (m_DlgData.IsGridRefreshRequired()) {
                    return GetGridData_AnalyseOrImport(Result, Step);
                }
                break;
            case ImpExpStep.Analyse_Leave:
            case ImpExpStep.Import_Leave:
                return GetGridData_AnalyseOrImport(Result, Step);
            }
            return null;
        }

        /// <summary>
        /// Records step and result, then picks grid data by result and step. For example, Running
        /// with Analyse_Enter and no refresh needed returns at once without touching the grid. OK
        /// with Load_Enter leaves Data null and falls back to the base display.
        /// </summary>
        public void DisplayGridData(MyGrid Grid, ImpExpStep Step, MyImpExpResult Result) {
            MyGridData Data = null;
            m_Step = Step;
            m_Result = Result;
            switch (Result.p_Result) {
            case ImpExpResult.OK:
                switch (Step) {
                case ImpExpStep.Load_Leave:
                    Data = _GridData_Load(Result, Step);
                    break;
                case ImpExpStep.Analyse_Leave:
                case ImpExpStep.Import_Leave:
                    Data = _GridData_AnalyseOrImport(Result, Step);
                    break;
                }
                break;
            case ImpExpResult.Running:
                switch (Step) {
                case ImpExpStep.Analyse_Enter:
                case ImpExpStep.Import_Enter:
                    Data = _GridData_AnalyseOrImport(Result, Step);
                    if (Data == null) {
                        return;
                    }
                    break;
                }
                break;
            case ImpExpResult.Error:
            case ImpExpResult.Hint:
                switch (Step) {
                case ImpExpStep.Load_Leave:
                    // On a load error or hint, the import grid is shown only when there is no
                    // header or the header itself carries messages. Otherwise the base display
                    // presents the failure.
                    if (m_Rec_Header == null || m_Rec_Header.HasErrOrHint) {
                        Data = _GridData_Load(Result, Step);
                    }
                    break;
                case ImpExpStep.Analyse_Leave:
                case ImpExpStep.Import_Leave:
                    Data = _GridData_AnalyseOrImport(Result, Step);
                    break;
                }
                break;
            }

            if (Data == null) {
                m_DlgData.DisplayGridData_Base(Grid, Step, Result);
            } else {
                Grid.QuickLoad(Data, GridFlag.Load | GridFlag.DoColAutoSizeAfterLoad | GridFlag.ContextMenu);
            }
        }

        /// <summary>
        /// Clears references only. Calling any other member afterwards will meet null dictionaries.
        /// </summary>
        public void Dispose() {
            m_DlgData = null;
            m_Dict_Rid2ModImp = null;
            m_Dict_Tbl2ModImp = null;
            m_Rec_Header = null;
            m_LockSys_Master = null;
            m_Order_Master = null;
            m_Dict_Cash_Stu1 = null;
            m_Dict_Cash_Stu2 = null;
        }

        /// <summary>
        /// Builds one error tab per module that has records. Each record gives one row with its own
        /// error and hint counts, while the totals go into Info. The field of each message is
        /// collected in Base so that matching columns can be marked.
        /// </summary>
        public MyImpExpErr_Info ErrDlg_LoadInfo(object Param) {
            MyKwdModImp Sel = Param as MyKwdModImp;
            MyImpExpErr_Info Info = new MyImpExpErr_Info(true, false, 0, 0, new MyList<MyImpExpErr_GridInfo>(), 0);

            foreach (MyKwdModImp Mod in GetModules_Sorted_ForShowErr()) {
                MyList<MyGridRowBase> Rows = null;
                bool Hint = false, Error = false;
                // Base is recreated for each module, so column marking reflects only that module's
                // messages.
                using (MyHashSet<int> Base = new MyHashSet<int>()) {
                    foreach (MyKwdRecImp Rec in Mod.m_List_Rec) {
                        int CntErr = 0;
                        int CntHint = 0;
                        if (Rec.HasErrOrHint) {
                            foreach (MyImpErr_KWD Err in Rec.m_List_Err) {
                                if (Err.IsError()) {
                                    CntErr++;
                                    Info.m_Count_Error++;
                                    Error = true;
                                } else {
                                    CntHint++;
                                    Info.m_Count_Hint++;
                                    Hint = true;
                                }
                                Base.TryAdd(Err.m_Fld);
                            }
                        }

                        // Rows is created lazily, so a module with no records keeps Rows null and
                        // adds no tab. Records without messages still get a row with zero counts.
                        if (Rows == null) { Rows = new MyList<MyGridRowBase>(); }
                        Rows.Add(new MyGridRow_ImpExpErr<int>(CntErr, CntHint, Rec));
                    }

                    if (Rows != null && Rows.Count > 0) {
                        MyList<MyGridColumnBase> Cols = new MyList<MyGridColumnBase>();
                        var colErr = new MyGridCol_ImpExpErr<int>(GridColImpExpType.Error);
                        var colHint = new MyGridCol_ImpExpErr<int>(GridColImpExpType.Hint);
                        Cols.Add(colErr); Cols.Add(colHint);
                        // The Ignored module's rows hold whole lines, so it gets a single column
                        // instead of per-field columns.
                        if (Mod.KwdRid == KwdRid.Ignored) {
                            int Off = 0;
                            MyGridCol_ImpExpErr<int> col = new MyGridCol_ImpExpErr<int>(MyCult.GetStr(StrID.Ignored), null, Off, GridColumnFlag.Marked_B);
                            Cols.Add(col);
                        } else {
                            // Each column is keyed by the field's base (from its KwdFid) combined
                            // with its offset, the same form as Err.m_Fld. A column is selected
                            // and marked when any message of this module named that combined
                            // value.
                            for (int Off = 0; Off < Mod.m_Dict_Fld[Mod.Vers].p_Count; Off++) {
                                int Prop_Base = MyImpExp_KWD.FormatBaseAndOff(MyImpExp_KWD.GetBase((int)Mod.m_Dict_Fld[m_Rec_Header.m_Vers].p_List[Off].KwdFid), Off);
                                MyGridCol_ImpExpErr<int> col = new MyGridCol_ImpExpErr<int>(Prop_Base.ToString(), null, MyImpExp_KWD.GetOff(Prop_Base), Base.Contains(Prop_Base) ? GridColumnFlag.Sel | GridColumnFlag.Marked_B : 0);
                                Cols.Add(col);
                            }
                        }

                        // Read before the Add below, so the index is the position of the tab about
                        // to be added.
                        if (Mod == Sel) { Info.m_GridData_Select = Info.m_List_GridInfo.Count; }
                        ImgID Img;
                        // An error in any record gives the stop image. Hints alone give the
                        // warning image, and no messages give OK.
                        if (Error) {
                            Img = ImgID.Stop_16x16;
                        } else if (Hint) {
                            Img = ImgID.Warning2_16x16;
                        } else {
                            Img = ImgID.OK_16x16;
                        }
                        Info.m_List_GridInfo.Add(new MyImpExpErr_GridInfo(Mod.KwdRid, MyImpExp_KWD.GetKwdRidText(Mod.KwdRid), Img, new MyGridData(Rows, Cols, null, GridDataInitFlag.BitArray)));
                    }
                }
            }
            return Info;
        }

        /// <summary>
        /// The error dialog opens only after analysis is done. At any other stage the call does
        /// nothing.
        /// </summary>
        public void ErrDlg_Show(IWin32Window owner, object Param) { if (m_DlgData.m_Stage == ImpExpStage.Analyse_Done) { MyDlg_ImpExp_ShowErr.ShowDlg(owner, this, Param); } }

        /// <summary>
        /// Always returns an empty list; messages are reached through ErrDlg_LoadInfo instead.
        /// </summary>
        public IEnumerable<IMyImpExpErrItem> GetError(ImpExpStep Step) { return new MyList<MyImpErr_KWD>(); }

        public LayoutID GetLayID_FirstOption() { return GetModules_Sorted_ForOpt().Count == 0 ? LayoutID.Unknown : LayoutID.Import_KWD_Option; }

        /// <summary>
        /// Before analysis, each IgnoreZero match mode is split into its plain mode plus the
        /// IgnoreQuantityZero flag, and module status and counters are reset. The job then calls
        /// Analyse, passing 750 or 1000 depending on speedUp.
        /// </summary>
        public object Job_Analyse(MyForm_Worker Worker) {
            m_DlgData.m_Cnt_Current = 0;
            m_Status = KwdModImpStatus.Analyse_Running;
            foreach (MyKwdModImp Mod in GetModule_SortedFor_AnalyseOrImport()) {
                switch (Mod.m_MatchRec.m_Mode) {
                case MatchMode.Rec_Import_New_KeyCyl_IgnoreZero: Mod.m_MatchRec.m_Mode = MatchMode.Rec_Import_New; Mod.m_MatchRec.IgnoreQuantityZero = true; break;
                case MatchMode.Rec_Import_Match_KeyCyl_IgnoreZero: Mod.m_MatchRec.m_Mode = MatchMode.Rec_Import_Match; Mod.m_MatchRec.IgnoreQuantityZero = true; break;
                }
                Mod.m_Status = KwdModImpStatus.Analyse_Waiting;
                Mod.m_Cnt_Match_Analyse = Mod.m_Cnt_New_Analyse = Mod.m_Cnt_Ignore_Analyse = 0;
            }
            return m_DlgData.Job(LayoutID.Import_Info, ImpExpState.Analyse_Running, ImpExpStep.Analyse_Enter, ImpExpStep.Analyse_Leave, ImpExpStage.Analyse_Done, Analyse, speedUp ? 750 : 1000, Worker);
        }

        /// <summary>
        /// Resets each module's import status and counters so that the result fold in
        /// _GetResult_Import starts clean. The job then calls Import.
        /// </summary>
        public object Job_Import(MyForm_Worker Worker) {
            m_DlgData.m_Cnt_Current = 0;
            m_Status = KwdModImpStatus.Import_Running;
            foreach (MyKwdModImp Mod in GetModule_SortedFor_AnalyseOrImport()) { Mod.m_Status = KwdModImpStatus.Import_Waiting; Mod.m_Cnt_Ignore_Import = Mod.m_Cnt_Match_Import = Mod.m_Cnt_New_Import = 0; }
            return m_DlgData.Job(LayoutID.Import_Info,
                ImpExpState.Import_Running,
                ImpExpStep.Import_Enter,
                ImpExpStep.Import_Leave,
                ImpExpStage.ImpExp_Done,
                Import,
                speedUp ? 0 : 1000,
                Worker);
        }

        /// <summary>
        /// Loading has no pre-step. The job calls Load with 0 or 750 depending on speedUp.
        /// </summary>
        public object Job_Load(MyForm_Worker Worker) {
            return m_DlgData.Job(LayoutID.Import_Info, ImpExpState.Load_Running, ImpExpStep.Load_Enter, ImpExpStep.Load_Leave, ImpExpStage.Load_Done, Load, speedUp ? 0 : 750, Worker);
        }

        /// <summary>
        /// Folds module statuses into one result. It starts at OK and scans the modules that are
        /// not OK. Err or Abort wins and stops the scan. Hint is taken but the scan goes on, so
        /// [Hint, Err] ends as Err. Other statuses, such as Import_Waiting, leave the fold
        /// unchanged.
        /// </summary>
        private MyImpExpResult _GetResult_Import() {
            m_Status = KwdModImpStatus.Import_OK;
            foreach (MyKwdModImp Mod in GetModule_SortedFor_AnalyseOrImport().Where((x) => x.m_Status != KwdModImpStatus.Import_OK)) {
                if (Mod.m_Status == KwdModImpStatus.Import_Err || Mod.m_Status == KwdModImpStatus.Import_Abort) {
                    m_Status = Mod.m_Status;
                    break;
                }
                if (Mod.m_Status == KwdModImpStatus.Import_Hint) {
                    m_Status = Mod.m_Status;
                }
            }

            switch (m_Status) {
            case KwdModImpStatus.Import_OK:
            // A hint-only import still counts as a successful import.
            case KwdModImpStatus.Import_Hint:
                return new MyImpExpResult(ImpExpResult.OK, ImpExpState.Terminate);
            case KwdModImpStatus.Import_Err:
                return new MyImpExpResult(ImpExpResult.Error, ImpExpState.Terminate);
            case KwdModImpStatus.Import_Abort:
            default:
                return new MyImpExpResult(ImpExpResult.Cancelled, ImpExpState.Terminate);
            }
        }

        /// <summary>
        /// Runs only with the UpdMx flag. For each lock system record that passes BaseCondOK and
        /// matches an existing record, it decides whether to update (every record, or only the
        /// master when UpdMxOnlyLockSysMaster is set) and whether to clear only suiting key rows
        /// instead of the whole matrix.
        /// </summary>
        private void _Import_PreWork(MyForm_Worker Worker) {
            if (!m_DlgData.p_TypeItem.UpdMx) { return; }

            foreach (MyKwdRecImp RecImp in m_Dict_Rid2ModImp[KwdRid.LockSys].m_List_Rec.Where((x) => x.BaseCondOK())) {
                if (Worker.p_IsCancellationPending) { return; }
                if (RecImp.Match_Rec(out MyDbMaster<TblID_Main, FldID_Main>.MyRecB RecB) != MatchMode.Rec_Import_Match) { continue; }
                MyRecMain_LockSys Rec = RecB as MyRecMain_LockSys; if (Rec == null) { continue; }
                bool Update;
                bool Partial;
                // Only the Normal and Unknown planning types may clear partially. Customer and
                // Series always clear the whole matrix when updated, and any other type is skipped
                // with a debug message.
                switch (Rec.p_PlanningType) {
                case StuPlanningType.Unknown:
                case StuPlanningType.Normal:
                    // For example, with UpdMxOnlyLockSysMaster set and a record that is not
                    // m_LockSys_Master, Update is false and the matrix is left unchanged.
                    Update = !m_DlgData.p_TypeItem.UpdMxOnlyLockSysMaster || m_LockSys_Master == RecImp;
                    Partial = m_DlgData.p_TypeItem.UpdMxKeyLinkPartial;
                    break;
                case StuPlanningType.Customer:
                case StuPlanningType.Series:
                    Update = !m_DlgData.p_TypeItem.UpdMxOnlyLockSysMaster || m_LockSys_Master == RecImp;
                    Partial = false;
                    break;
                default:
                    Update = false;
                    Partial = false;
                    MyEnvironment.ShowDebugMsgBox();
                    break;
                }

                if (Update) {
                    if (Partial) {
                        // Partial mode clears only the key rows of matched key suitings that
                        // belong to this lock system. These matrices are changed in memory here
                        // and saved later by Matrix_Save_All in Import_PostWork, whereas the full
                        // clear saves at once.
                        foreach (MyKwdRecImp Rec2Imp in m_Dict_Rid2ModImp[KwdRid.Suiting].m_List_Rec.Where((x) => x.BaseCondOK())) {
                            if (((MyKwdRecImp_Suiting)Rec2Imp).Match_Rec(out MyDbMaster<TblID_Main, FldID_Main>.MyRecB RecB2) != MatchMode.Rec_Import_Match) { continue; }
                            if (!(RecB2 is MyRecMain_Suiting Rec2)) { continue; }
                            if (Rec2.GetForeignRec_LockSys() != Rec) { continue; }
                            if (!Rec2.p_IsKeySuiting) { continue; }
                            MyLockSysMatrix Matrix = DbM_Cluster.M.Matrix_Load(Rec.p_ID);
                            if (Matrix == null) { continue; }
                            Matrix.ClearCrossesBySuiting_KeyRow(Rec2);
                        }
                        continue;
                    } else {
                        DbM_Cluster.M.Matrix_ClearCrossesAndSave(Rec.p_ID);
                    }
                }
            }
        }

        /// <summary>
        /// Sets an order's lock system id when all its keys and cylinders agree on one id. For
        /// example, ids 5, 5, 5 give 5; ids 5 and 7, or no items at all, leave the order unchanged.
        /// </summary>
        private void SetOrderLockSys(MyForm_Worker worker) {
            if (!m_Dict_Rid2ModImp.TryGetValue(KwdRid.Order, out MyKwdModImp Mod)) { return; }
            if (Mod.m_Dict_ConnectOrderPatch == null) { return; }
            try {
                foreach (MyRecMain_Order Order in Mod.m_Dict_ConnectOrderPatch.Values) {
                    MyList<IMyRecMain_KeyOrCyl> Cands = new MyList<IMyRecMain_KeyOrCyl>(DbM_Cluster.M.LoadList_Key_ByOrder(Order, true, worker).Cast<IMyRecMain_KeyOrCyl>(), DbM_Cluster.M.LoadList_Cyl_ByOrder(Order, true, worker).Cast<IMyRecMain_KeyOrCyl>());
                    // Cancellation is checked after each order's items are loaded, and it ends the
                    // whole pass.
                    if (MyForm_Worker.IsCancellationPending(worker)) { return; }
                    if (Cands.Count <= 0) { continue; }
                    int LockSysID = Cands[0].p_LockSysID;
                    if (!Cands.All((x) => x.p_LockSysID == LockSysID)) { continue; }

                    Order.p_LockSysID = LockSysID;
                    if (speedUp) {
                        m_Dda.AddBlockItem(Order, UpdFlag.None);
                    } else {
                        Order.UpdateRec();
                    }
                }
            } catch {
                // do nothing
            } finally {
                if (speedUp) { m_Dda.ExecuteBlock(); }
            }
        }

        /// <summary>
        /// Runs only when both the import type and the system record ask for generated items. Each
        /// KeyNormal suiting with no connected keys gets one new key, and each CylNormal suiting
        /// with no connected cylinders gets one new cylinder. Other suiting types are left alone.
        /// </summary>
        private void Import_PostWorkGenerateZeroItems() {
            if (!Type_Item.GenerateZeroItems || !DbM_Cluster.M.p_Rec_System.p_GenZeroItems) { return; }
            try {
                // m_Rec may be null or of another record type for records that were not imported,
                // so the pattern match skips those.
                foreach (MyDbMaster<TblID_Main, FldID_Main>.MyRecB RecB in m_Dict_Rid2ModImp[KwdRid.Suiting].m_List_Rec.Select((x) => x.m_Rec)) {
                    if (!(RecB is MyRecMain_Suiting Rec)) { continue; }

                    switch (Rec.p_SuitingType) {
                    case SuitingType.KeyNormal:
                        int CntKeyItems = MyCalcFld.GetConCnt_Suiting_Key(Rec.p_ID);
                        if (CntKeyItems != 0) { continue; }
                        if (speedUp) {
                            // In speedUp mode the sort key is taken from m_Dda, so several queued
                            // inserts get distinct keys before the block is written.
                            MyRecMain_Key KRec = DbM_Cluster.M.NewRec_Key(Rec.p_LockSysID, false, m_Dda.GetNextSortKey(MyTblMain.p_Key, 0));
                            KRec.p_SuitingA_ID = Rec.p_ID;
                            m_Dda.AddBlockItem(KRec, InsFlag.None);
                        } else {
                            MyRecMain_Key KRec = DbM_Cluster.M.NewRec_Key(Rec.p_LockSysID);
                            KRec.p_SuitingA_ID = Rec.p_ID;
                            KRec.InsertRec();
                        }
                        break;
                    case SuitingType.CylNormal:
                        int CntCylItems = MyCalcFld.GetConCnt_Suiting_Cyl(Rec.p_ID);
                        if (CntCylItems != 0) { continue; }
                        if (speedUp) {
                            MyRecMain_Cyl CRec = DbM_Cluster.M.NewRec_Cyl(Rec.p_LockSysID, false, m_Dda.GetNextSortKey(MyTblMain.p_Cyl, 0));
                            CRec.p_SuitingA_ID = Rec.p_ID;
                            m_Dda.AddBlockItem(CRec, InsFlag.None);
                        } else {
                            MyRecMain_Cyl CRec = DbM_Cluster.M.NewRec_Cyl(Rec.p_LockSysID);
                            CRec.p_SuitingA_ID = Rec.p_ID;
                            CRec.InsertRec();
                        }
                        break;
                    }
                }
            } catch {
                // do nothing
            } finally {
                if (speedUp) { m_Dda.ExecuteBlock(); }
            }
        }

        /// <summary>
        /// Needs the option and an imported master record. Every key and cylinder of the master's
        /// lock system that has quantity 0 and is Protected becomes NotProtected and loses its
        /// order id.
        /// </summary>
        private void Import_PostWorkKeyCyl() {
            if (!Type_Item.SetZeroItemsNotProtected || m_LockSys_Master == null || m_LockSys_Master.m_Rec == null) { return; }

            try {
                foreach (TblID_Main TblID in new TblID_Main[] { TblID_Main.Key, TblID_Main.Cyl }) {
                    foreach (var Key in MyLockSys_Cache.GetList(m_LockSys_Master.m_Rec.p_ID, TblID).Cast<IMyRecMain_KeyOrCyl>().Where((x) => x.p_Quantity == 0 && x.p_ProtectType == ProtectType.Protected)) {
                        Key.p_ProtectType = ProtectType.NotProtected;
                        Key.p_OrderID = 0;
                        if (speedUp) {
                            m_Dda.AddBlockItem((MyDbMaster<TblID_Main, FldID_Main>.MyRecB)Key, UpdFlag.None);
                        } else {
                            ((MyDbMaster<TblID_Main, FldID_Main>.MyRecB)Key).UpdateRec();
                        }
                    }
                }
            } catch {
                // do nothing
            } finally {
                if (speedUp) { m_Dda.ExecuteBlock(); }
            }
        }

        /// <summary>
        /// Merges Epos records per lock system and media type. Phase one takes the imported master
        /// for each GUID. Phase two adds every stored Epos row of the same media types. Phase three
        /// moves key references to one master and deletes the other rows. Phase four deletes
        /// Deleted rows that no key references.
        /// </summary>
        private void Import_PostWorkEpos() {
            if (!Type_Item.GuidPatchEpos) { return; }
            if (!m_Dict_Rid2ModImp[KwdRid.Epos].TryGetDict(KwdRid.Epos, DictType.Guid, out MyDictionary<object, Tuple<MyList<MyKwdRecImp>, MyList<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>>> Dict_Guid2Rec)) { throw new Exception("epos: dict missing"); }

            MyDictionary<int, MyDictionary<EposMediaType, (MyRecMain_Epos EposMaster, MyDictionary<int, MyRecMain_Epos> Recs)>> ImpEpos = new MyDictionary<int, MyDictionary<EposMediaType, (MyRecMain_Epos EposMaster, MyDictionary<int, MyRecMain_Epos> Recs)>>();
            foreach (var KVP in Dict_Guid2Rec) {
                // Item1 holds the import records for this GUID and Item2 the matched records. No
                // matched record, or more than one import record, aborts with an exception. A GUID
                // with no import record is skipped.
                int Cnt_RecImp = KVP.Value.Item1.Count;
                if (KVP.Value.Item2.Count < 1) { throw new Exception("epos: no rec"); }
                if (Cnt_RecImp <= 0) { continue; }
                if (Cnt_RecImp > 1) { throw new Exception("epos: duplicate guid"); }

                MyRecMain_Epos EposMasterImp = KVP.Value.Item2[0] as MyRecMain_Epos;
                if (EposMasterImp == null) { throw new Exception("epos: recEpos null"); }
                EposMediaType MediaType = EposMasterImp.p_MediaType;
                // Only media types with a fixed description are merged, and all others are ignored
                // in every phase.
                if (!MyRecMain_Epos.HasMediaTypeFixDesc(MediaType)) { continue; }

                if (!ImpEpos.TryGetValue(EposMasterImp.p_LockSysID, out MyDictionary<EposMediaType, (MyRecMain_Epos EposMaster, MyDictionary<int, MyRecMain_Epos> Recs)> Dict_MediaType)) {
                    Dict_MediaType = new MyDictionary<EposMediaType, (MyRecMain_Epos EposMaster, MyDictionary<int, MyRecMain_Epos> Recs)>();
                    ImpEpos.Add(EposMasterImp.p_LockSysID, Dict_MediaType);
                }
                // Two imported GUIDs with the same media type in one lock system abort the merge.
                if (Dict_MediaType.ContainsKey(MediaType)) { throw new Exception("epos: duplicate mediaType"); }
                Dict_MediaType.Add(MediaType, (EposMasterImp, new MyDictionary<int, MyRecMain_Epos>()));
            }

            MyDictionary<MyRecMain_LockSys, MyList<MyGridRowBase>> Dict_LockSys2Epos_Db = new MyDictionary<MyRecMain_LockSys, MyList<MyGridRowBase>>();
            // These lists are captured before any deletion in phase three and are reused in phase
            // four.
            foreach (MyRecMain_LockSys RecLockSys in MyLockSys_Cache.GetList_LockSys()) { Dict_LockSys2Epos_Db.Add(RecLockSys, MyLockSys_Cache.GetList(RecLockSys, TblID_Main.Epos)); }
            foreach (var KVP in Dict_LockSys2Epos_Db) {
                foreach (MyRecMain_Epos RecEposRow in KVP.Value) {
                    EposMediaType MediaType = RecEposRow.p_MediaType;
                    if (!MyRecMain_Epos.HasMediaTypeFixDesc(MediaType)) { continue; }
                    if (!ImpEpos.TryGetValue(RecEposRow.p_LockSysID, out MyDictionary<EposMediaType, (MyRecMain_Epos EposMaster, MyDictionary<int, MyRecMain_Epos> Recs)> Dict_MediaType)) {
                        Dict_MediaType = new MyDictionary<EposMediaType, (MyRecMain_Epos EposMaster, MyDictionary<int, MyRecMain_Epos> Recs)>();
                        ImpEpos.Add(RecEposRow.p_LockSysID, Dict_MediaType);
                    }
                    // Val is a copy of the value tuple, but Recs is a reference to the stored
                    // dictionary, so the Add below fills the entry kept in Dict_MediaType.
                    if (!Dict_MediaType.TryGetValue(MediaType, out (MyRecMain_Epos EposMaster, MyDictionary<int, MyRecMain_Epos> Recs) Val)) { Val = (null, new MyDictionary<int, MyRecMain_Epos>()); Dict_MediaType.Add(MediaType, Val); }
                    Val.Recs.Add(RecEposRow.p_ID, RecEposRow);
                }
            }

            foreach (var KVP in ImpEpos) {
                int LockSysID = KVP.Key;
                foreach (var Val in KVP.Value.Values) {
                    // A group created from the import that found no stored row of its lock system
                    // and media type has no records, and this throws.
                    if (Val.Recs.Count <= 0) { throw new Exception("epos: record missing"); }

                    MyRecMain_Epos EposMaster;
                    // Without an imported master, the first row in the group's dictionary order
                    // becomes master. For example, lock system 3 with rows 10 and 11 of one media
                    // type and imported master 11: keys pointing to 10 move to 11, and row 10 is
                    // deleted.
                    if (Val.EposMaster == null) { EposMaster = Val.Recs.First().Value; } else { EposMaster = Val.EposMaster; }

                    foreach (MyRecMain_Key RecKey in MyLockSys_Cache.GetList(LockSysID, TblID_Main.Key).Cast<MyRecMain_Key>()) {
                        if (!Val.Recs.ContainsKey(RecKey.p_EposID)) { continue; }
                        if (RecKey.p_EposID == EposMaster.p_ID) { continue; }
                        RecKey.p_EposID = EposMaster.p_ID;
                        RecKey.UpdateRec();
                    }
                    foreach (MyRecMain_Epos RecEposRow in Val.Recs.Values) {
                        if (RecEposRow.p_ID == EposMaster.p_ID) { continue; }
                        RecEposRow.DeleteRec();
                    }
                }
            }

            foreach (var KVP in Dict_LockSys2Epos_Db) {
                foreach (MyRecMain_Epos RecEpos in KVP.Value) {
                    // Rows marked Deleted are removed only when no key still points to them
                    // through Key_FK_Epos_ID.
                    if (RecEpos.p_Status != EposStatus.Deleted) { continue; }
                    if (DbM_Cluster.M.HasRec_Equal(MyTblMain.p_Key, FldID_Main.Key_FK_Epos_ID, RecEpos.p_ID)) { continue; }
                    RecEpos.DeleteRec();
                }
            }
        }

        /// <summary>
        /// Each post-work step has its own try block, so a failure shows a debug message and the
        /// next step still runs. The order is suiting GUIDs, Epos, key and cylinder protection,
        /// generated items, matrix save, then order lock systems.
        /// </summary>
        private void Import_PostWork(MyForm_Worker Worker) {
            #region Suiting
            try {
                if (Type_Item.GuidPatchSuiting) {
                    // The mapper is filled during import when _Load enabled GuidPatchSuiting. Each
                    // file GUID is written into its suiting record, and only the GUID field is
                    // updated.
                    foreach (var KVP in m_Dict_Rid2ModImp[KwdRid.Suiting].m_Dict_GuidPatchMapper) {
                        KVP.Value.SetValue(FldID_Main.Suiting_GUID, KVP.Key);
                        KVP.Value.UpdateRec(MyRecMain_Suiting.Fld_Suiting_Guid);
                    }
                }
            } catch {
                MyEnvironment.ShowDebugMsgBox();
            }
            #endregion

            #region Epos
            try {
                Import_PostWorkEpos();
            } catch {
                MyEnvironment.ShowDebugMsgBox();
            }
            #endregion

            #region KeyCyl
            try {
                Import_PostWorkKeyCyl();
            } catch {
                MyEnvironment.ShowDebugMsgBox();
            }
            #endregion

            #region Zeroitems
            try {
                Import_PostWorkGenerateZeroItems();
            } catch {
                MyEnvironment.ShowDebugMsgBox();
            }
            #endregion

            // Saves the matrices changed in memory, including the partial clears from
            // _Import_PreWork. Unlike the steps above, this call is not wrapped, so an exception
            // reaches the job.
            DbM_Cluster.M.Matrix_Save_All();

            #region fix Key&Cyl-SetOrderLockSys
            SetOrderLockSys(Worker);
            #endregion
        }

        /// <summary>
        /// m_Date is set before any module runs. Modules with source records import in comparer
        /// order, and the loop stops at the first Abort.
        /// </summary>
        private void _Import(MyForm_Worker Worker) {
            m_Date = DateTime.Now;

            _Import_PreWork(Worker);

            MyKwdModImp Mod_Current = null;
            try {
                foreach (MyKwdModImp Mod in GetModule_SortedFor_AnalyseOrImport().Where((x) => x.HasRec_Src)) { Mod_Current = Mod; Mod.Import(Worker); if (Mod.m_Status == KwdModImpStatus.Import_Abort) { break; } }
            } catch {
                if (Mod_Current != null) { Mod_Current.m_Status = KwdModImpStatus.Import_Err; }
            } finally {
                if (speedUp) { m_Dda.ExecuteBlock(); m_Dda.ExecuteBlockSortKeyAndMatrix(); }
            }

            Import_PostWork(Worker);
        }

        private MyImpExpResult Import(MyForm_Worker Worker) {
            _Import(Worker);
            return _GetResult_Import();
        }

        /// <summary>
        /// Same fold as _GetResult_Import, except a hint counts only when there is no show-hint
        /// checkbox or it is checked. OK and Hint allow the import to start, while Err and Abort
        /// terminate.
        /// </summary>
        private MyImpExpResult _GetResult_Analyse() {
            m_Status = KwdModImpStatus.Analyse_OK;
            foreach (MyKwdModImp Mod in GetModule_SortedFor_AnalyseOrImport().Where((x) => x.m_Status != KwdModImpStatus.Analyse_OK)) {
                if (Mod.m_Status == KwdModImpStatus.Analyse_Err || Mod.m_Status == KwdModImpStatus.Analyse_Abort) {
                    m_Status = Mod.m_Status;
                    break;
                }
                if (Mod.m_Status == KwdModImpStatus.Analyse_Hint) {
                    if (m_DlgData.CheckboxShowHint == null || m_DlgData.CheckboxShowHint.Checked) { m_Status = Mod.m_Status; }
                }
            }

            switch (m_Status) {
            case KwdModImpStatus.Analyse_OK: return new MyImpExpResult(ImpExpResult.OK, ImpExpState.Import_ReadyToStart);
            case KwdModImpStatus.Analyse_Hint: return new MyImpExpResult(ImpExpResult.Hint, ImpExpState.Import_ReadyToStart);
            case KwdModImpStatus.Analyse_Err: return new MyImpExpResult(ImpExpResult.Error, ImpExpState.Terminate);
            case KwdModImpStatus.Analyse_Abort:
            default:
                return new MyImpExpResult(ImpExpResult.Cancelled, ImpExpState.Terminate);
            }
        }

        /// <summary>
        /// Stops at the first aborted module. There is no catch here, so an exception from a
        /// module's Analyse leaves this method.
        /// </summary>
        private MyImpExpResult Analyse(MyForm_Worker Worker) {
            foreach (MyKwdModImp Mod in GetModule_SortedFor_AnalyseOrImport()) { Mod.Analyse(Worker); if (Mod.m_Status == KwdModImpStatus.Analyse_Abort) { break; } }
            return _GetResult_Analyse();
        }

        /// <summary>
        /// A missing header or a header error ends loading with the shared error result. Otherwise
        /// the stored option state for the file's type is restored into the dialog checkboxes.
        /// </summary>
        private MyImpExpResult Load(MyForm_Worker Worker) {
            _Load(Worker);
            if (m_Rec_Header == null || m_Rec_Header.HasErr()) { return MyImpExpResult.m_Res_Error; }

            MyDictionary<ImpExpType, MyImpOptState> Dict_Opt = DbM_Cluster.M.p_Rec_User.p_Container.p_State.p_ImpOptState;
            if (Dict_Opt != null) {
                // Control.Invoke runs the delegate on the UI thread and waits for it, so the
                // restored ShowHint value is in place before it is read below. A state missing for
                // this type is created with defaults and stored in the user's dictionary.
                if (m_DlgData.CheckboxShowOpt != null && m_DlgData.CheckboxShowOpt.InvokeRequired) {
                    m_DlgData.CheckboxShowOpt.Invoke(new MethodInvoker(() => {
                        if (!Dict_Opt.TryGetValue(m_Rec_Header.m_Type.m_Type, out MyImpOptState OptState)) {
                            OptState = new MyImpOptState(); Dict_Opt.Add(m_Rec_Header.m_Type.m_Type, OptState);
                        }
                        m_DlgData.CheckboxShowOpt.Checked = OptState.ShowOpt;
                    }));
                }
                if (m_DlgData.CheckboxShowHint != null && m_DlgData.CheckboxShowHint.InvokeRequired) {
                    m_DlgData.CheckboxShowHint.Invoke(new MethodInvoker(() => {
                        if (!Dict_Opt.TryGetValue(m_Rec_Header.m_Type.m_Type, out MyImpOptState OptState)) {
                            OptState = new MyImpOptState(); Dict_Opt.Add(m_Rec_Header.m_Type.m_Type, OptState);
                        }
                        m_DlgData.CheckboxShowHint.Checked = OptState.ShowHint;
                    }));
                }
            }

            // A header with hints reports Hint only if hints are to be shown. In every other case
            // loading counts as OK.
            if (m_Rec_Header.HasHint() && (m_DlgData.CheckboxShowHint == null || m_DlgData.CheckboxShowHint.Checked)) {
                return new MyImpExpResult(ImpExpResult.Hint, ImpExpState.Options_ReadyToDisplay);
            } else {
                return new MyImpExpResult(ImpExpResult.OK, ImpExpState.Options_ReadyToDisplay);
            }
        }

        /// <summary>
        /// Reads the whole file into memory with Encoding.Default, then splits only on CRLF. Lines
        /// separated by a bare LF stay joined in one string and are parsed as one record.
        /// </summary>
        private void _Load(MyForm_Worker Worker) {
            StringBuilder Lines = new StringBuilder();
            using (FileStream stream = File.Open(m_DlgData.p_FileName, FileMode.Open, FileAccess.Read, FileShare.Read)) {
                using (BufferedStream bstream = new BufferedStream(stream)) {
                    using (StreamReader sreader = new StreamReader(bstream, Encoding.Default)) {
                        Char[] buffer = new Char[4096];
                        int Count = 0;
                        while ((Count = sreader.ReadBlock(buffer, 0, buffer.Length)) > 0) {
                            Lines.Append(buffer, 0, Count);
                        }
                        sreader.Close();
                    }
                    bstream.Close();
                }
                stream.Close();
            }

            using (MyList<string> _Lines = new MyList<string>()) {
                _Lines.AddRange(Lines.ToString().LowMemSplit("\r\n"));

                foreach (string Line in _Lines) {
                    // Blank lines are skipped before the cancellation check, and AddRec gets the
                    // line trimmed.
                    if (string.IsNullOrWhiteSpace(Line)) { continue; }
                    if (Worker.p_IsCancellationPending) { break; }
                    if (m_Rec_Header != null && m_Rec_Header.m_BaseError) { break; }       // Encoding (wrong) Abbruch
                    AddRec(Line.Trim());
                }
            }

            // Without a header, or after a base error, the modules are neither initialised nor
            // checked, and Load reports the failure.
            if (m_Rec_Header == null || m_Rec_Header.m_BaseError) { return; }

            #region unknown ID -> Err_Header_IdFld
            // Type_Item reads this selection, so the master checks below see the type from the
            // file.
            m_DlgData.m_ImpExpType.p_Sel = m_Rec_Header.m_Type;
            foreach (MyKwdModImp Mod in m_Dict_Rid2ModImp.p_List) { Mod.Init(); }
            // Only modules with a known header id field are checked, and every message is stored
            // on the header record with that field.
            foreach (MyKwdModImp Mod in m_Dict_Rid2ModImp.p_List.Where((x) => x.m_IdInfo.m_HdrID != KwdFid.Unknown)) {
                MyList<ImpErrKwd> Errors = new MyList<ImpErrKwd>();
                switch (Mod.m_IdInfo.m_State) {
                case IdInfoState.Error:
                    Errors.Add(ImpErrKwd.Err_Header_IdFld);
                    break;
                case IdInfoState.Valid_NotSupported:
                    Errors.Add(ImpErrKwd.Err_Header_IdFld_NotSupported);
                    break;
                // An empty id field gives a hint when the module itself has records, plus
                // dependency rules. For example, a LockSys module with no id field but Suiting or
                // MechFunc records gets Err_Header_IdFld_Missing, while Key or Cyl records only
                // give a hint.
                case IdInfoState.Empty:
                    if (Mod.HasRec_Src) { Errors.Add(ImpErrKwd.Hint_Header_IdFld_Missing); }
                    switch (Mod.KwdRid) {
                    case KwdRid.LockSys:
                        if (m_Dict_Rid2ModImp[KwdRid.Key].HasRec_Src || m_Dict_Rid2ModImp[KwdRid.Cyl].HasRec_Src) { Errors.Add(ImpErrKwd.Hint_Header_IdFld_Missing); }
                        if (m_Dict_Rid2ModImp[KwdRid.Suiting].HasRec_Src || m_Dict_Rid2ModImp[KwdRid.MechFunc].HasRec_Src) { Errors.Add(ImpErrKwd.Err_Header_IdFld_Missing); }
                        break;
                    case KwdRid.Suiting:
                        if (m_Dict_Rid2ModImp[KwdRid.MechFunc].HasRec_Src) { Errors.Add(ImpErrKwd.Err_Header_IdFld_Missing); }
                        break;
                    case KwdRid.Pers:
                        if (m_Dict_Rid2ModImp[KwdRid.Conn_Pers_Ord].HasRec_Src) { Errors.Add(ImpErrKwd.Err_Header_IdFld_Missing); }
                        break;
                    case KwdRid.Order:
                        if (m_Dict_Rid2ModImp[KwdRid.Conn_Pers_Ord].HasRec_Src) { Errors.Add(ImpErrKwd.Err_Header_IdFld_Missing); }
                        break;
                    }
                    break;
                }

                switch (Mod.KwdRid) {
                case KwdRid.LockSys:
                    // In Comb_Lock mode the master is the only record, or else the single record
                    // flagged m_IsMaster. Three records with two flagged give no master and
                    // Err_Master_LockSys_Missing.
                    if (Type_Item.Mode == ImpExpFlag.Comb_Lock) {
                        if (Mod.m_List_Rec.Count == 1) { m_LockSys_Master = (MyKwdRecImp_LockSys)Mod.m_List_Rec[0]; } else { var Masters = new MyList<MyKwdRecImp>(Mod.m_List_Rec.Where((x) => ((MyKwdRecImp_LockSys)x).m_Master.m_IsMaster)); if (Masters.Count == 1) { m_LockSys_Master = (MyKwdRecImp_LockSys)Masters[0]; } }
                        if (m_LockSys_Master == null) {
                            Errors.Add(ImpErrKwd.Err_Master_LockSys_Missing);
                        } else if (Type_Item.m_Type == ImpExpType.KWD_Lock_Download && m_LockSys_Master.m_Stu.Valid) {
                            MyKwdModImp Mod_Suiting = m_Dict_Rid2ModImp[KwdRid.Suiting];
                            ImpExpVers Vers = Mod_Suiting.Vers;
                            // The break leaves the record-id switch, so Kwd_13 files never get
                            // GUID patching, but the collected errors are still added below.
                            if (Vers == ImpExpVers.Kwd_13) { break; }
                            // GUID patching is enabled only when the suiting id field is the GUID
                            // field. The new mapper is filled during import and read in
                            // Import_PostWork.
                            if (Mod_Suiting.m_IdInfo.HasID && Mod_Suiting.m_IdInfo.m_FldInfo.KwdFid == Mod_Suiting.m_Info.m_Guid) {
                                Type_Item.SetFlag(ImpExpFlag.GuidPatchSuiting);
                                Mod_Suiting.m_Dict_GuidPatchMapper = new MyDictionary<Guid, MyRecMain_Suiting>();
                            }
                        }
                    }
                    break;
                case KwdRid.Order:
                    switch (Type_Item.Mode) {
                    case ImpExpFlag.Comb_Ord:
                    case ImpExpFlag.Comb_Ord_Stu:
                    case ImpExpFlag.Comb_Ord_Con:
                        // In the order modes an order master exists only when there is exactly one
                        // order record. Two or more give Err_Master_Order_Missing.
                        if (Mod.m_List_Rec.Count == 1) { m_Order_Master = (MyKwdRecImp_Order)Mod.m_List_Rec[0]; }
                        if (m_Order_Master == null) { Errors.Add(ImpErrKwd.Err_Master_Order_Missing); }
                        break;
                    }
                    break;
                }

                foreach (ImpErrKwd Err in Errors) { m_Rec_Header.Add_Error(new MyImpErr_KWD(Err, Mod.m_IdInfo.m_HdrID)); }
            }
            #endregion

            #region CntTotal
            // The progress total counts every record except the header, ignored lines included.
            m_DlgData.m_Cnt_Total = m_Dict_Rid2ModImp.p_List.Where((x) => x.KwdRid != KwdRid.Header).Sum((x) => x.m_List_Rec.Count);
            #endregion
        }

        /// <summary>
        /// Sorts one trimmed line into a module. Lines that cannot be classified go whole to the
        /// Ignored module as a one-element list.
        /// </summary>
        private void AddRec(string Line) {
            #region Test & Vorbereitung
            if (Line.Length == 0) { return; }
            #endregion

            if (!m_Dict_Rid2ModImp.TryGetValue(KwdRid.Ignored, out MyKwdModImp Mod_Ignored)) { MyEnvironment.ShowDebugMsgBox(); return; }

            #region Header-Section
            // Until the header is seen, only a line that starts with the header keyword and is
            // longer than it is parsed. The character right after the keyword becomes the
            // delimiter, so "<keyword>;..." sets ';'. Every other line before it is ignored.
            if (m_Rec_Header == null) {
                #region find Delimiter
                string HeaderKeyword = m_Dict_Rid2ModImp[KwdRid.Header].m_Info.m_KwdRidStr;
                if (Line.StartsWith(HeaderKeyword) && Line.Length > HeaderKeyword.Length) { m_Delimiter = Line[HeaderKeyword.Length]; } else { Mod_Ignored.AddRec(new MyList<string>(Line)); return; }
                #endregion
            }
            #endregion

            #region Ign: Delimiter not found
            // Lines of two characters or fewer, or a delimiter that IsDelimiter rejects, are
            // ignored.
            if (Line.Length <= 2 || !IsDelimiter(m_Delimiter)) { Mod_Ignored.AddRec(new MyList<string>(Line)); return; }
            #endregion

            #region Split
            MyList<string> List = new MyList<string>();
            // Empty fragments are kept so field positions stay aligned. The "\n" replacement runs
            // first, so the CRLF produced from "&#8629" is not expanded again, and "&#59" becomes
            // the delimiter character itself.
            foreach (string Frag in Line.Split(new char[] { m_Delimiter })) {
                string _Frag = Frag.Trim();
                if (_Frag.Length > 0) {
                    string Str = _Frag.Replace("\n", "\r\n").Replace("&#8629", "\r\n").Replace("&#59", m_Delimiter.ToString());
                    List.Add(Str);
                } else {
                    List.Add(_Frag);
                }
            }
            #endregion

            #region Ign: Split size < 1
            if (List.Count < 1) { Mod_Ignored.AddRec(new MyList<string>(Line)); return; }
            #endregion

            #region Rid
            string Rid = List[0];
            #region Ign: Rid empty
            if (Rid.Length < 1) { Mod_Ignored.AddRec(new MyList<string>(Line)); return; }
            #endregion

            // TrimEnd removes every trailing '1' and '2'. "A1" gives "A" with system class 1,
            // while "A12" also gives "A" but is two characters longer and is ignored below.
            string Rid2 = Rid.TrimEnd(new char[] { '1', '2' });

            #region T: Rid = 4 -> ElecFunc, Signature, Checksum
            // Single-character ids of these kinds are dropped silently; they do not even reach the
            // Ignored module.
            if (Rid2.Length == 1 && MyTools.TryConvert2Enum((int)Rid2[0], out KwdRidChar RidChar)) {
                switch (RidChar) {
                case KwdRidChar.ElecFunc:
                case KwdRidChar.Signature:
                case KwdRidChar.Checksum:
                case KwdRidChar.Conn_Pers_Build:
                case KwdRidChar.Note:
                case KwdRidChar.TimeObject:
                    return;
                }
            }
            #endregion

            KwdRid _Rid = Map_Str2KwdRid(Rid2);

            #region Ign: Unknown Rid
            if (_Rid == KwdRid.Unknown) { Mod_Ignored.AddRec(new MyList<string>(Line)); return; }
            #endregion

            KwdRidSystemClass SystemClass;

            #region Class
            // A one-digit system suffix is accepted only when it parses into KwdRidSystemClass and
            // only for the six listed record ids. A suffix on any other id sends the line to
            // Ignored.
            if (Rid.Length == Rid2.Length + 1) {
                if (!int.TryParse(new string(Rid.Last(), 1), out int System) || !MyTools.TryConvert2Enum(System, out SystemClass)) { Mod_Ignored.AddRec(new MyList<string>(Line)); return; }
                switch (_Rid) {
                case KwdRid.LockSys:
                case KwdRid.Key:
                case KwdRid.Cyl:
                case KwdRid.Suiting:
                case KwdRid.KeySuiting:
                case KwdRid.CylSuiting:
                    break;
                default:
                    Mod_Ignored.AddRec(new MyList<string>(Line)); return;
                }
            } else if (Rid.Length == Rid2.Length) {
                SystemClass = KwdRidSystemClass.Unknown;
            } else {
                Mod_Ignored.AddRec(new MyList<string>(Line)); return;
            }
            #endregion
            #endregion

            #region add
            // The module receives the split fields, and the record id stays at index 0.
            if (m_Dict_Rid2ModImp.TryGetValue(_Rid, out MyKwdModImp Mod)) { Mod.AddRec(List); } else { Mod_Ignored.AddRec(new MyList<string>(Line)); }
            #endregion
        }
    }
}
