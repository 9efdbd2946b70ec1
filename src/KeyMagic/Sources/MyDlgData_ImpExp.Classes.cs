/*
 * Drives a multi-step import/export wizard. It holds the dialog state, moves through a state
 * machine, runs the long jobs on the form's worker, and draws progress, cancel and error grids.
 * MyDlgData_ImpExp keeps p_State. DoNextSteps handles the interactive states (option pages,
 * file-name query, web-page query) and then starts the job that matches the resulting ReadyToStart
 * state. Job wraps one stage: it changes the layout through p_Form.ThreadSave, runs DoJob, stores
 * the next state and stage, and tells step controls, which render through DisplayGridData or
 * DisplayGridData_Base. The static m_Data and m_ImpExp are shared by every instance.
 * MyImpExpResult carries each job's outcome, and MyImpExpErr_Info builds one error/hint grid per
 * module.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
    /// <summary>
    /// Collects the errors and hints of an import or export run as one grid per module, together
    /// with running totals and a pair of icons chosen by direction.
    /// </summary>
    public class MyImpExpErr_Info
    {
        /// <summary>
        /// Totals start at the constructor value and grow with every PopulateGridData call, so the
        /// constructor argument acts as an offset rather than a reset.
        /// </summary>
        public int m_Count_Error;
        public int m_Count_Hint;
        /// <summary>
        /// Created by the caller, not here; PopulateGridData appends to it, so a non-null list must
        /// be passed in first.
        /// </summary>
        public MyList<MyImpExpErr_GridInfo> m_List_GridInfo;
        /// <summary>
        /// Index into m_List_GridInfo of the grid to preselect. PopulateGridData overwrites it when
        /// a module's table matches its Tbl_Sel argument.
        /// </summary>
        public int m_GridData_Select;
        public Image m_Img;
        /// <summary>
        /// Identifier counterpart of m_Img, set in the same branch so the two always describe the
        /// same icon.
        /// </summary>
        public ImgID m_ImgID;
        /// <summary>
        /// Large variant of the same icon, chosen by the same import/export flag.
        /// </summary>
        public Image m_Img_Large;
        /// <summary>
        /// Only stored here; nothing in this class reads it.
        /// </summary>
        public bool m_HasGotoBtn;

        /// <summary>
        /// IsImport selects the import icon set or the export icon set. Each set is a 16 px image,
        /// its ImgID and a 64 px image. The remaining arguments are stored unchanged.
        /// </summary>
        public MyImpExpErr_Info(
            bool IsImport,
            bool HasGotoBtn,
            int Count_Error,
            int Count_Hint,
            MyList<MyImpExpErr_GridInfo> List_GridInfo,
            int GridData_Select
        )
        {
            this.m_HasGotoBtn = HasGotoBtn;
            this.m_Count_Error = Count_Error;
            this.m_Count_Hint = Count_Hint;

            this.m_List_GridInfo = List_GridInfo;
            this.m_GridData_Select = GridData_Select;

            if (IsImport)
            {
                this.m_Img = Properties.Resources.Import_16x16;
                this.m_ImgID = ImgID.Import_16x16;
                this.m_Img_Large = Properties.Resources.Import_64x64;
            }
            else
            {
                this.m_Img = Properties.Resources.Export_16x16;
                this.m_ImgID = ImgID.Export_16x16;
                this.m_Img_Large = Properties.Resources.Export_64x64;
            }

        } // MyImpExpErr_Info

        /// <summary>
        /// Builds one grid per module and appends it to m_List_GridInfo. Columns come in this
        /// order: an error-count column if the module has errors, a hint-count column if it has
        /// hints, one column per distinct field named by any record's errors, and then each of the
        /// module's own grid columns whose field was not already added. Rows are only the records
        /// flagged with an error or hint, and their counts are added to the totals. For example,
        /// with modules A, B and C where Tbl_Sel is C's table and the list started empty,
        /// m_GridData_Select ends as 2.
        /// </summary>
        public void PopulateGridData(
            IEnumerable<MyKwdModExp> Modules,
            MyTblMain_Module Tbl_Sel
        )
        {
            foreach (MyKwdModExp Module_Data in Modules)
            {
                // Fresh column and row lists for each module, so grids never share columns.
                MyList<MyGridColumnBase> Cols = new MyList<MyGridColumnBase>();
                MyList<MyGridRowBase> Rows = new MyList<MyGridRowBase>();

                if (Module_Data.Has_Error)
                {
                    Cols.Add(MyGridCol_ExpErr_KWD.New(GridColID_ExpErr_KWD.Cnt_Error));
                }

                if (Module_Data.Has_Hint)
                {
                    Cols.Add(MyGridCol_ExpErr_KWD.New(GridColID_ExpErr_KWD.Cnt_Hint));
                }

                // The set removes duplicates, so a field that fails in many records still gets a
                // single error column. The using block disposes the set once the columns are
                // built.
                using (MyHashSet<MyFldMain> Hash_Fld_Error = new MyHashSet<MyFldMain>())
                {
                    // Only records that carry an error or a hint become rows; clean records are
                    // left out of the grid entirely.
                    foreach (MyKwdExp_Rec Rec_Data in Module_Data.m_Dict_Rec.GetList(x => x.Has_ErrorOrHint))
                    {
                        // A record without an error set skips field collection but still gets a
                        // row, and its counts are still added below.
                        if (Rec_Data.m_Hash_Error != null)
                        {
                            // Error entries with no field attached are dropped, since there is no
                            // column to show them in.
                            Hash_Fld_Error.TryAddRange(
                                Rec_Data.m_Hash_Error.Where(x => x.m_Fld != null).Select(y => y.m_Fld)
                            );
                        }

                        Rows.Add(new MyGridRow_ExpErr_KWD(GridRowID_ExpErr_KWD.Rec, Rec_Data));

                        // The totals are never reset here, so calling this twice for the same
                        // modules doubles them.
                        m_Count_Error += Rec_Data.m_Cnt_Error;
                        m_Count_Hint += Rec_Data.m_Cnt_Hint;
                    }

                    // Error-field columns are placed before the normal columns, in the order the
                    // set enumerates them.
                    foreach (MyFldMain Fld_Data in Hash_Fld_Error)
                    {
                        Cols.Add(MyGridCol_ExpErr_KWD.New(GridColID_ExpErr_KWD.Fld_Error, Fld_Data));
                    }

                    // The remaining table columns are added only when their field is not already
                    // an error column, so no field appears twice in a grid.
                    foreach (MyGridCol_Main grid_col in Module_Data.m_Tbl.p_Module.p_List_Grid)
                    {
                        if (!Hash_Fld_Error.Contains(grid_col.p_Fld))
                        {
                            Cols.Add(MyGridCol_ExpErr_KWD.New(GridColID_ExpErr_KWD.Fld, grid_col.p_Fld));
                        }
                    }
                }

                // When several modules share the selected table, the last one appended wins.
                if (Tbl_Sel == Module_Data.m_Tbl)
                {
                    // Count is read before the Add below, so it equals the index the new entry
                    // will get.
                    this.m_GridData_Select = this.m_List_GridInfo.Count;
                }

                this.m_List_GridInfo.Add(
                    new MyImpExpErr_GridInfo(
                        Module_Data.m_Tbl,
                        Module_Data.m_Info.m_ModDisp,
                        Module_Data.m_Tbl.p_ImgID,
                        new MyGridData(Rows, Cols)
                    )
                );
            }

        } // PopulateGridData

    } // MyImpExpErr_Info

    /// <summary>
    /// Base data of the import/export dialog and driver of its state machine. Construction
    /// registers the instance in the static m_Data and clears the static m_ImpExp, so the most
    /// recently created dialog owns the shared handler slot.
    /// </summary>
    public class MyDlgData_ImpExp : IDisposable
    {
        /// <summary>
        /// Defaults to Kwd_20 in the constructor. For exports it decides TypeClass, and
        /// GetText_FileFormat_Version reads it.
        /// </summary>
        public ImpExpVers p_Version
        {
            get;
            set;
        }

        /// <summary>
        /// Holder of the selectable import/export types, created in the constructor. Its p_Sel is
        /// the current choice.
        /// </summary>
        public MyImpExpType m_ImpExpType;

        /// <summary>
        /// Null when no type holder exists; otherwise the holder's selection. p_Type treats a null
        /// result as Unknown.
        /// </summary>
        public MyImpExpTypeItem p_TypeItem
        {
            get
            {
                if (this.m_ImpExpType == null)
                {
                    return null;
                }

                return this.m_ImpExpType.p_Sel;
            }
        }

        /// <summary>
        /// Falls back to Unknown so callers can switch on it without checking for null first.
        /// </summary>
        public ImpExpType p_Type
        {
            get
            {
                if (this.p_TypeItem == null)
                {
                    return ImpExpType.Unknown;
                }

                return this.p_TypeItem.m_Type;
            }
        }

        /// <summary>
        /// Derived from the runtime subtype. Imports are classified by file type, exports by
        /// version, and both KWD versions map to ExpKwd. Any other combination, including a plain
        /// base instance, gives Unknown, which several switches in DoNextSteps answer by throwing.
        /// </summary>
        public ImpExpTypeClass TypeClass
        {
            get
            {
                if (this is MyDlgData_Import Import)
                {
                    switch (Import.m_FileType)
                    {
                        case MyMainAction.FileType.KWD   : return ImpExpTypeClass.ImpKwd;
                        case MyMainAction.FileType.Excel : return ImpExpTypeClass.ImpExcel;
                    }
                }

                if (this is MyDlgData_Export Export)
                {
                    switch (Export.p_Version)
                    {
                        case ImpExpVers.Kwd_13  :
                        case ImpExpVers.Kwd_20  : return ImpExpTypeClass.ExpKwd;
                        case ImpExpVers.Excel   : return ImpExpTypeClass.ExpExcel;
                    }
                }

                return ImpExpTypeClass.Unknown;
            }
        }

        /// <summary>
        /// Current wizard state. DoNextSteps and Job advance it, and OnBtnStateChanged reads it
        /// after a run.
        /// </summary>
        public ImpExpState p_State
        {
            get;
            set;
        }

        /// <summary>
        /// Null after construction. It must be assigned before DoNextSteps, Job, _OnStep or
        /// OnBtnStateChanged runs, because all of them dereference it.
        /// </summary>
        public MyForm p_Form
        {
            get;
            set;
        }

        /// <summary>
        /// Set by the file-name query step. It becomes empty when the user dismisses that query
        /// with a blank name.
        /// </summary>
        public string p_FileName
        {
            get;
            set;
        }

        /// <summary>
        /// Registering in m_Data and nulling m_ImpExp here means any handler held from an earlier
        /// dialog is dropped as soon as a new dialog data object is made.
        /// </summary>
        public MyDlgData_ImpExp()
        {
            m_Data = this;
            this.p_State     = ImpExpState.Unknown;
            this.m_Stage     = ImpExpStage.Unknown;
            this.p_Form      = null;
            this.m_StopWatch = new System.Diagnostics.Stopwatch();
            this.m_Next      = 0;
            m_ImpExp      = null;
            this.p_Version   = ImpExpVers.Kwd_20;

            this.m_ImpExpType = new MyImpExpType();

        } // MyDlgData_ImpExp

        /// <summary>
        /// Animation frame index. The modulo in IsGridRefreshRequired keeps it in
        /// 0..imgProgress.Length-1, which is 0, 1 or 2 for the three frames.
        /// </summary>
        public int m_Next;
        /// <summary>
        /// Throttles progress redraws. Dispose sets it to null, so IsGridRefreshRequired is only
        /// usable before disposal.
        /// </summary>
        public System.Diagnostics.Stopwatch m_StopWatch;

        /// <summary>
        /// One-based names for zero-based column offsets: Col_1 is 0 and Col_8 is 7.
        /// </summary>
        public const int Col_1 = 0;
        public const int Col_2 = 1;
        public const int Col_3 = 2;
        public const int Col_4 = 3;
        public const int Col_5 = 4;
        public const int Col_6 = 5;
        public const int Col_7 = 6;
        public const int Col_8 = 7;

        /// <summary>
        /// The three wait frames. The array length is the modulus that m_Next cycles through.
        /// </summary>
        private System.Drawing.Image[] imgProgress =
            new System.Drawing.Image[]
            {
                Properties.Resources.Wait1_15x15,
                Properties.Resources.Wait2_15x15,
                Properties.Resources.Wait3_15x15,
            };

        /// <summary>
        /// Static handler shared by every instance. DoNextSteps casts it to IMyImp or IMyExp and
        /// may create an exporter here lazily.
        /// </summary>
        public static IMyImpExp m_ImpExp;

        /// <summary>
        /// Returns true on the first call, when the stopwatch is not yet running, and then at most
        /// once per 350 ms. Each true restarts the timer and advances m_Next cyclically (0→1→2→0).
        /// For example, calls at 0, 100 and 400 ms return true, false, true.
        /// </summary>
        public bool IsGridRefreshRequired()
        {
            if ((!this.m_StopWatch.IsRunning) ||
                (this.m_StopWatch.ElapsedMilliseconds >= 350)
            )
            {
                this.m_StopWatch.Restart();
                this.m_Next = (this.m_Next + 1) % this.imgProgress.Length;
                return true;
            }

            return false;

        } // IsGridRefreshRequired

        /// <summary>
        /// Returns m_Next heavy-line marks: an empty string at 0, one mark at 1, two at 2. As
        /// m_Next cycles, the trailing dots grow and then reset.
        /// </summary>
        public string GetProgressDots()
        {
            if (0 == this.m_Next)
            {
                return string.Empty;
            }

            return new string('╸', this.m_Next);
        }

        /// <summary>
        /// Returns the frame for m_Next. The warning icon appears only if m_Next has been set
        /// outside 0..Length-1, since the field is public and not only changed by the modulo.
        /// </summary>
        public System.Drawing.Image GetProgressDotsImage()
        {
            if ((0 <= this.m_Next) &&
                (this.m_Next < this.imgProgress.Length)
            )
            {
                return this.imgProgress[this.m_Next];
            }

            return Properties.Resources.Warning1_16x16;

        } // GetProgressDotsImage

        /// <summary>
        /// Stage recorded by Job after a job returns, set together with the next state.
        /// </summary>
        public ImpExpStage m_Stage;

        /// <summary>
        /// Both KWD versions map to the Kwd format. An unrecognised version gives None, which
        /// GetText_Version treats as unexpected.
        /// </summary>
        public ImpExpFlag GetFileFormat_ByVersion(
            ImpExpVers Vers
        )
        {
            switch (Vers)
            {
                case ImpExpVers.Kwd_13 : return ImpExpFlag.Kwd;
                case ImpExpVers.Kwd_20 : return ImpExpFlag.Kwd;
                case ImpExpVers.Excel  : return ImpExpFlag.Excel;
            }

            return ImpExpFlag.None;

        } // GetFileFormat_ByVersion

        /// <summary>
        /// Most recently constructed instance, assigned in the constructor and never cleared here.
        /// </summary>
        public static MyDlgData_ImpExp m_Data;

        /// <summary>
        /// Type.GetType with only a name returns null instead of throwing when the type cannot be
        /// resolved. The answer therefore reflects whether that interop assembly and type can be
        /// loaded by this process.
        /// </summary>
        public bool IsExcelInstalled()
        {
            Type ExcelType = Type.GetType("Microsoft.Office.Interop.Excel.Application, Microsoft.Office.Interop.Excel");
            if (null == ExcelType)
            {
                return false;
            }

            return true;

        } // IsExcelInstalled

        /// <summary>
        /// KWD versions are formatted as the localized KWD text, a dash and the version's integer
        /// enum value. Excel gives the localized Excel text. Any other format shows the debug
        /// message box and returns "?".
        /// </summary>
        public string GetText_Version(
            ImpExpVers Vers
        )
        {
            switch (this.GetFileFormat_ByVersion(Vers))
            {
                case ImpExpFlag.Kwd   : return MyCult.GetStr_Format("{0} - {1}", StrID.KWD, (int)Vers);
                case ImpExpFlag.Excel : return MyCult.GetStr(StrID.Excel);
            }

            MyEnvironment.ShowDebugMsgBox();
            return "?";

        } // GetText_Version

        /// <summary>
        /// Label for the currently chosen version.
        /// </summary>
        public string GetText_FileFormat_Version()
        {
            return this.GetText_Version(this.p_Version);

        } // GetText_FileFormat_Version

        /// <summary>
        /// Performs one step of the wizard. The first switch handles the interactive states and may
        /// change p_State. The second part then starts the worker job for whatever ReadyToStart
        /// state results, so a state set in the first part launches in the same call. For example,
        /// Options_ReadyToDisplay with no option pages moves straight to Analyse_ReadyToStart and
        /// starts analysis at once. An exporter only launches Analyse and Export; an importer
        /// launches Load, Analyse and Import.
        /// </summary>
        public void DoNextSteps()
        {
            // Either cast may give null. A handler implementing both interfaces takes the exporter
            // branch at the bottom.
            IMyImp Imp = m_ImpExp as IMyImp;
            IMyExp Exp = m_ImpExp as IMyExp;

            switch (this.p_State)
            {
                // Only an importer acts here; for an exporter this state stays unchanged.
                case ImpExpState.Options_ReadyToDisplay:
                    {
                        if (Imp != null)
                        {
                            // Requires an importer to be paired with a MyDlgData_Import, or the
                            // cast throws.
                            MyDlgData_Import Dlg_Data = (MyDlgData_Import)this;
                            if (Dlg_Data.TypeClass == ImpExpTypeClass.ImpKwd)
                            {
                                // For KWD imports, the user's show-options and show-hints choices
                                // are saved per import type in the user state. An existing entry
                                // is updated, otherwise a new one is added.
                                MyDictionary<ImpExpType, MyImpOptState> ImpOptState = DbM_Cluster.M.p_Rec_User.p_Container.p_State.p_ImpOptState;
                                if (ImpOptState != null)
                                {
                                    if (Dlg_Data.m_ImpExpType != null)
                                    {
                                        MyImpOptState State_Data;
                                        // Assumes a type is selected, since p_Sel is dereferenced
                                        // without a check.
                                        if (ImpOptState.TryGetValue(Dlg_Data.m_ImpExpType.p_Sel.m_Type, out State_Data))
                                        {
                                            State_Data.ShowOpt = Dlg_Data.ShowOpt;
                                            State_Data.ShowHint = Dlg_Data.ShowHint;
                                        }
                                        else
                                        {
                                            State_Data = new MyImpOptState() {ShowOpt = Dlg_Data.ShowOpt, ShowHint = Dlg_Data.ShowHint};
                                            ImpOptState.Add(Dlg_Data.m_ImpExpType.p_Sel.m_Type, State_Data);
                                        }
                                    }
                                }
                            }

                            LayoutID FirstLayID;
                            // Unticked options, or an importer that reports no first option page,
                            // both give Unknown and skip the option pages.
                            if (Dlg_Data.ShowOpt)
                            {
                                FirstLayID = Imp.GetLayID_FirstOption();
                            }
                            else
                            {
                                FirstLayID = LayoutID.Unknown;
                            }

                            // Runs only after ShowOpt has been read for the saved state and for
                            // the first layout above.
                            Dlg_Data.ShowOpt_Hide();
                            Dlg_Data.ShowHint_Hide();

                            // With no option page, go straight to analysis. Otherwise show the
                            // first page and wait in Options_ReadyToRead.
                            if (LayoutID.Unknown == FirstLayID)
                            {
                                this.p_State = ImpExpState.Analyse_ReadyToStart;
                            }
                            else
                            {
                                this.p_Form.p_LayoutHandler.OnChangeLayout(FirstLayID);
                                this.p_Form.Refresh();

                                this.p_State = ImpExpState.Options_ReadyToRead;
                            }
                        }
                    }
                    break;

                // The loop body always ends in a break, so only the first control of the layout is
                // examined. If that control is not an option control, or refuses to read, the
                // state stays the same and the dialog remains on the page.
                case ImpExpState.Options_ReadyToRead:
                    {
                        foreach (UserControls.MyUserControl Ctrl in this.p_Form.p_LayoutHandler.GetUserControl())
                        {
                            IMyImpExp_OptionCtrl Opt_Ctrl = Ctrl as IMyImpExp_OptionCtrl;
                            if (Opt_Ctrl == null)
                            {
                                break;
                            }

                            LayoutID NextLayID = LayoutID.Unknown;
                            // False keeps the user on the page. True gives the next option page,
                            // or Unknown when this was the last one.
                            if (!Opt_Ctrl.OnReadOption(out NextLayID))
                            {
                                break;
                            }

                            // The exporter is created lazily after the options are read. This path
                            // casts this to MyDlgData_Export, so it requires an export dialog, and
                            // an unknown format throws. Exp is updated so the launch section below
                            // sees the new handler in the same call.
                            if (m_ImpExp == null)
                            {
                                switch (this.m_ImpExpType.p_Sel.Format)
                                {
                                    case ImpExpFlag.Kwd   :
                                        {
                                            MyKwdExp Kwd_Exp = new MyKwdExp((MyDlgData_Export)this);
                                            Exp = Kwd_Exp;
                                            m_ImpExp = Kwd_Exp;
                                        }
                                        break;

                                    case ImpExpFlag.Excel :
                                        {
                                            MyExport_Excel Excel_Exp = new MyExport_Excel((MyDlgData_Export)this);
                                            Exp = Excel_Exp;
                                            m_ImpExp = Excel_Exp;
                                        }
                                        break;

                                    default:
                                        throw new Exception();

                                } // switch
                            }

                            // After the last option page, Excel goes to analysis. For KWD with
                            // speedUp, an importer analyses and an exporter asks for the file name
                            // first; without speedUp, both analyse. Any other class throws.
                            if (LayoutID.Unknown == NextLayID)
                            {
                                switch (this.TypeClass)
                                {
                                    case ImpExpTypeClass.ImpExcel:
                                    case ImpExpTypeClass.ExpExcel:
                                        this.p_State = ImpExpState.Analyse_ReadyToStart;
                                        break;

                                    case ImpExpTypeClass.ImpKwd:
                                    case ImpExpTypeClass.ExpKwd:
                                        if (MyKwd.speedUp)
                                        {
                                            if (Imp != null)
                                            {
                                                this.p_State = ImpExpState.Analyse_ReadyToStart;
                                            }
                                            else
                                            {
                                                this.p_State = ImpExpState.QueryFileName_ReadyToStart;
                                            }
                                        }
                                        else
                                        {
                                            this.p_State = ImpExpState.Analyse_ReadyToStart;
                                        }

                                        break;

                                    default:
                                        throw new Exception();

                                } // switch
                            }
                            else
                            {
                                // Focus is parked on the accept button before the layout swap,
                                // then moved to the first control of the new page.
                                this.p_Form.p_AcceptBtn.Focus();
                                this.p_Form.p_LayoutHandler.OnChangeLayout(NextLayID);
                                this.p_Form.p_LayoutHandler.GetUserCtrl_First<UserControls.MyUserControl>().Focus();
                                this.p_Form.Refresh();
                            }

                            // Leaves the loop after the first control in every case that reaches
                            // here.
                            break;
                        }
                    }
                    break;

                // Exporter only. A blank or whitespace name clears p_FileName and keeps the state,
                // so the next call asks again. Otherwise Excel goes to export, and KWD goes to
                // analysis with speedUp (where the name was asked before analysis) or to export
                // without it.
                case ImpExpState.QueryFileName_ReadyToStart:
                    {
                        if (Exp != null)
                        {
                            // save dialog
                            string FileName = Exp.QueryFileName();
                            if (string.IsNullOrWhiteSpace(FileName))
                            {
                                // dlg fileName canceled
                                this.p_FileName = string.Empty;
                                this.p_State = ImpExpState.QueryFileName_ReadyToStart;
                            }
                            else
                            {
                                this.p_FileName = FileName;
                                switch (this.TypeClass)
                                {
                                    case ImpExpTypeClass.ImpExcel:
                                    case ImpExpTypeClass.ExpExcel:
                                        this.p_State = ImpExpState.Export_ReadyToStart;
                                        break;

                                    case ImpExpTypeClass.ImpKwd:
                                    case ImpExpTypeClass.ExpKwd:
                                        if (MyKwd.speedUp)
                                        {
                                            this.p_State = ImpExpState.Analyse_ReadyToStart;
                                        }
                                        else
                                        {
                                            this.p_State = ImpExpState.Export_ReadyToStart;
                                        }

                                        break;

                                    default:
                                        throw new Exception();

                                } // switch
                            }
                        }
                    }
                    break;

                // Calls the exporter's web-portal query and then ends the wizard, whatever that
                // query did.
                case ImpExpState.QueryWebPage_ReadyToStart:
                    {
                        if (Exp != null)
                        {
                            // if show website
                            Exp.QueryShowWebPortal();
                            this.p_State = ImpExpState.Terminate;
                        }
                    }
                    break;

            } // switch

            // Runs after the switch above so a state set there starts its job immediately.
            if (Exp != null)
            {
                switch (this.p_State)
                {
                    case ImpExpState.Analyse_ReadyToStart:
                        this.p_Form.Worker_Start(Exp.Job_Analyse, 0, false, null);
                        break;

                    case ImpExpState.Export_ReadyToStart:
                        this.p_Form.Worker_Start(Exp.Job_Export, 0, false, null);
                        break;
                }
            }
            else if (Imp != null)
            {
                switch (this.p_State)
                {
                    case ImpExpState.Load_ReadyToStart:
                        this.p_Form.Worker_Start(Imp.Job_Load, 0, false, null);
                        break;

                    case ImpExpState.Analyse_ReadyToStart:
                        this.p_Form.Worker_Start(Imp.Job_Analyse, 0, false, null);
                        break;

                    case ImpExpState.Import_ReadyToStart:
                        // The main form switches to the project modules layout before the import
                        // job starts.
                        Program.MainForm.p_LayoutHandler.OnChangeLayout(LayoutID.Proj_Modules);
                        this.p_Form.Worker_Start(Imp.Job_Import, 0, false, null);
                        break;
                }
            }

        } // DoNextSteps

        /// <summary>
        /// Sends the step and result to every control of the current layout that implements
        /// IMyImpExp_StepCtrl, skipping the others. It touches controls, so Job only calls it
        /// inside ThreadSave.
        /// </summary>
        private void _OnStep(
            ImpExpStep Step,
            MyImpExpResult Result
        )
        {
            foreach (UserControls.MyUserControl Ctrl in this.p_Form.p_LayoutHandler.GetUserControl())
            {
                IMyImpExp_StepCtrl Step_Ctrl = Ctrl as IMyImpExp_StepCtrl;
                if (Step_Ctrl != null)
                {
                    Step_Ctrl.OnStep(Step, Result);
                }
            }

        } // _OnStep

        /// <summary>
        /// Enter steps carry the shared m_Res_Unknown result.
        /// </summary>
        private void _OnStep(
            ImpExpStep Step
        )
        {
            this._OnStep(Step, MyImpExpResult.m_Res_Unknown);

        } // _OnStep

        /// <summary>
        /// Runs a job with cancellation checks before it, after it and after padding, and makes the
        /// step last at least MinWait ms unless speedUp is set. An exception becomes m_Res_Error,
        /// whose next state is Terminate. For example, a job finishing in 120 ms with MinWait 500
        /// sleeps in 10 ms slices until about 500 ms. A cancel at any checkpoint returns
        /// m_Res_Cancelled, even after a successful job.
        /// </summary>
        public MyImpExpResult DoJob(
            ImpExpJob Job,
            KeyMagic.Threading.MyForm_Worker Worker,
            long MinWait
        )
        {
            // A local stopwatch, so the redraw throttle in m_StopWatch is not disturbed.
            System.Diagnostics.Stopwatch Stopwatch = new System.Diagnostics.Stopwatch();

            Stopwatch.Start();

            if (Worker.p_IsCancellationPending)
            {
                return MyImpExpResult.m_Res_Cancelled;
            }

            MyImpExpResult Result;
            try
            {
                Result = Job(Worker);
            }
            catch
            {
                Result = MyImpExpResult.m_Res_Error;
            }

            if (Worker.p_IsCancellationPending)
            {
                return MyImpExpResult.m_Res_Cancelled;
            }

            // speedUp skips the padding entirely.
            if (!MyKwd.speedUp)
            {
                while (
                    (Stopwatch.ElapsedMilliseconds < MinWait) &&
                    (!Worker.p_IsCancellationPending)
                )
                {
                    System.Threading.Thread.Sleep(10);
                }
            }

            // A cancel requested during the padding still overrides the job's result.
            if (Worker.p_IsCancellationPending)
            {
                return MyImpExpResult.m_Res_Cancelled;
            }

            return Result;

        } // DoJob

        /// <summary>
        /// Runs one full stage: show LayID, set State, announce Enter, run the job through DoJob,
        /// then store the result's next state and the given Stage, announce Leave, and switch
        /// layout if the result names one. UI work goes through ThreadSave, but the p_State and
        /// m_Stage assignments do not. Always returns null.
        /// </summary>
        public object Job(
            LayoutID LayID,
            ImpExpState State,
            ImpExpStep Enter,
            ImpExpStep Leave,
            ImpExpStage Stage,
            ImpExpJob Job,
            long MinWait,
            KeyMagic.Threading.MyForm_Worker Worker
        )
        {
            this.p_Form.ThreadSave(() =>
            {
                this.p_Form.p_LayoutHandler.OnChangeLayout(LayID);
                this.p_Form.p_AcceptBtn.Focus();
                this.p_Form.Refresh();
            });

            // The state is set before the Enter notification, so step controls already see the
            // running state.
            this.p_State = State;

            this.p_Form.ThreadSave(() =>
            {
                this._OnStep(Enter);
            });

            MyImpExpResult Result = this.DoJob(Job, Worker, MinWait);
            // Results built with the one-argument constructor, such as m_Res_OK and m_Res_Running,
            // have an Unknown next state and make this throw. Jobs must return a result with an
            // explicit next state.
            if (ImpExpState.Unknown == Result.p_NextState)
            {
                throw new Exception();
            }

            // Updated before the Leave callback, so Leave handlers see the state the wizard moves
            // to.
            this.p_State = Result.p_NextState;
            this.m_Stage = Stage;

            this.p_Form.ThreadSave(() =>
            {
                this._OnStep(Leave, Result);
                if (LayoutID.Unknown != Result.p_NextLayID)
                {
                    this.p_Form.p_LayoutHandler.OnChangeLayout(Result.p_NextLayID);
                    this.p_Form.Refresh();
                    this.p_Form.p_AcceptBtn.Focus();
                }

                this.p_Form.Refresh();
            });

            return null;

        } // Job

        /// <summary>
        /// Sets the accept button for a mode. Next enables it as Continue, Next_Error enables it as
        /// Exit, and Running_Enter disables it. Running_Leave re-enables it and then acts on
        /// p_State: it may auto-advance after a successful KWD run with speedUp, or show Exit and
        /// hide Cancel at Terminate.
        /// </summary>
        public void OnBtnStateChanged(
            AcceptBtnMode Mode
        )
        {
            switch (Mode)
            {
                case AcceptBtnMode.Next :
                    {
                        this.p_Form.p_AcceptBtn.Enabled = true;
                        this.p_Form.p_AcceptBtn.Text = MyCult.GetStr(StrID.Continue);
                    }
                    break;

                case AcceptBtnMode.Next_Error :
                    {
                        this.p_Form.p_AcceptBtn.Enabled = true;
                        this.p_Form.p_AcceptBtn.Text = MyCult.GetStr(StrID.Exit);
                    }
                    break;

                case AcceptBtnMode.Running_Enter :
                    {
                        this.p_Form.p_AcceptBtn.Enabled = false;
                    }
                    break;

                case AcceptBtnMode.Running_Leave :
                    {
                        this.p_Form.p_AcceptBtn.Enabled = true;

                        switch (this.p_State)
                        {
                            case ImpExpState.Import_ReadyToStart:
                                {
                                    // Reads the static importer from MyDlgData_Import. Only a KWD
                                    // importer with an OK result under speedUp triggers the
                                    // automatic click.
                                    MyKwdImp Imp = MyDlgData_Import.p_Import as MyKwdImp;
                                    if ((Imp != null) &&
                                        (ImpExpResult.OK == Imp.m_Result.p_Result) &&
                                        (MyKwd.speedUp)
                                    )
                                    {
                                        // BeginInvoke queues the click to run after the current
                                        // handler returns, instead of clicking from inside it.
                                        this.p_Form.BeginInvoke
                                        (
                                            (MethodInvoker)delegate ()
                                            {
                                                this.p_Form.p_AcceptBtn.PerformClick();
                                            }
                                        );
                                    }
                                }

                                break;

                            case ImpExpState.Export_ReadyToStart:
                                {
                                    // Same rule for exports, using the static exporter from
                                    // MyDlgData_Export.
                                    MyKwdExp Exp = MyDlgData_Export.p_Export as MyKwdExp;
                                    if ((Exp != null) &&
                                        (ImpExpResult.OK == Exp.m_Result.p_Result) &&
                                        (MyKwd.speedUp)
                                    )
                                    {
                                        // https://stackoverflow.com/questions/2665725/c-sharp-winforms-weirdness-calling-the-click-event-on-a-button-from-the-constru
                                        this.p_Form.BeginInvoke
                                        (
                                            (MethodInvoker)delegate ()
                                            {
                                                this.p_Form.p_AcceptBtn.PerformClick();
                                            }
                                        );
                                    }
                                }

                                break;

                            // Final state: the accept button becomes Exit and Cancel disappears.
                            case ImpExpState.Terminate:
                                {
                                    this.p_Form.p_AcceptBtn.Text = MyCult.GetStr(StrID.Exit);
                                    this.p_Form.p_CancelBtn.Hide();
                                }

                                break;
                        } // switch
                    }
                    break;

            } // switch

        } // OnBtnStateChanged

        /// <summary>
        /// Takes columns then rows, but MyGridData receives rows first. The BitArray init flag is
        /// always used.
        /// </summary>
        public MyGridData NewGridData(
            IEnumerable<MyGridCol_ImpExpInfo> Cols,
            IEnumerable<MyGridRow_ImpExpInfo> Rows
        )
        {
            return new MyGridData(
                new MyList<MyGridRowBase>(Rows),
                new MyList<MyGridColumnBase>(Cols),
                null,
                GridDataInitFlag.BitArray
            );

        } // NewGridData

        /// <summary>
        /// No-op when no handler is set; otherwise the handler decides how to render the step.
        /// </summary>
        public void DisplayGridData(
            MyGrid Grid,
            ImpExpStep Step,
            MyImpExpResult Result
        )
        {
            if (m_ImpExp != null)
            {
                m_ImpExp.DisplayGridData(Grid, Step, Result);
            }

        } // DisplayGridData

        /// <summary>
        /// Enter and Leave of the same phase share one label, and an unknown step uses a literal
        /// "?". OK results show the bare label for KWD classes and "label: success" for others.
        /// Error, Hint and Cancelled append their suffix, Running shows the bare label, and any
        /// other result gives "?". TypeClass only matters for OK.
        /// </summary>
        public string GetText_Step(
            ImpExpResult Res,
            ImpExpStep Step
        )
        {
            // Typed as object because it holds either a StrID or the fallback string.
            object StrID_Step;

            switch (Step)
            {
                case ImpExpStep.Load_Enter    : StrID_Step = StrID.Load; break;
                case ImpExpStep.Load_Leave    : StrID_Step = StrID.Load; break;

                case ImpExpStep.Analyse_Enter : StrID_Step = StrID.Analize; break;
                case ImpExpStep.Analyse_Leave : StrID_Step = StrID.Analize; break;

                case ImpExpStep.Import_Enter  : StrID_Step = StrID.Importing; break;
                case ImpExpStep.Import_Leave  : StrID_Step = StrID.Importing; break;

                case ImpExpStep.Export_Enter  : StrID_Step = StrID.Exporting; break;
                case ImpExpStep.Export_Leave  : StrID_Step = StrID.Exporting; break;

                default                       : StrID_Step = "?"; break;
            }

            switch (Res)
            {
                case ImpExpResult.OK:
                    {
                        switch (this.TypeClass)
                        {
                            case ImpExpTypeClass.ImpKwd:
                            case ImpExpTypeClass.ExpKwd:
                                {
                                    return MyCult.GetStr_Obj(StrID_Step);
                                }

                            default:
                                {
                                    return MyCult.GetStr_Format("{0}: {1}", StrID_Step, StrID.Successfull);
                                }
                        }
                    }

                case ImpExpResult.Error     : return MyCult.GetStr_Format("{0}: {1}", StrID_Step, StrID.Error);
                case ImpExpResult.Hint      : return MyCult.GetStr_Format("{0}: {1}", StrID_Step, StrID.Hint_p);
                case ImpExpResult.Cancelled : return MyCult.GetStr_Format("{0}: {1}", StrID_Step, StrID.Abort);
                case ImpExpResult.Running   : return MyCult.GetStr_Obj(StrID_Step);
                default                     : return "?";
            }

        } // GetText_Step

        /// <summary>
        /// With m_Next at 0 the label is returned alone; at 2 it becomes the label, a space and two
        /// marks.
        /// </summary>
        public string GetProgressText(
            ImpExpStep Step,
            MyImpExpResult Result
        )
        {
            string Dots = this.GetProgressDots();
            if (0 == Dots.Length)
            {
                return this.GetText_Step(Result.p_Result, Step);
            }

            return string.Format("{0} {1}", this.GetText_Step(Result.p_Result, Step), Dots);
        }

        /// <summary>
        /// A single progress column of width 300 marked with Marked_A, titled with the current
        /// progress text.
        /// </summary>
        public MyGridCol_ImpExpInfo GetProgressStepGridCol(
          ImpExpStep Step,
          MyImpExpResult Result
        )
        {
            return MyGridCol_ImpExpInfo.New_ProgressStep(this.GetProgressText(Step, Result));
        }

        /// <summary>
        /// Default rendering of a step. Enter steps redraw only when the 350 ms throttle allows,
        /// with one progress column and one empty row. A cancelled Leave shows one aborted row with
        /// a stop icon. An errored Leave lists the handler's items for the step, using a stop icon
        /// for errors and a warning icon otherwise. Any other Leave result leaves GridData null, so
        /// the grid stays as it was.
        /// </summary>
        public void DisplayGridData_Base(
            MyGrid Grid,
            ImpExpStep Step,
            MyImpExpResult Result
        )
        {
            MyGridData GridData = null;

            switch (Step)
            {
                case ImpExpStep.Load_Enter    :
                case ImpExpStep.Analyse_Enter :
                case ImpExpStep.Import_Enter  :
                case ImpExpStep.Export_Enter  :
                    {
                        // Skipped ticks keep the previous frame on screen.
                        if (this.IsGridRefreshRequired())
                        {
                            GridData = this.NewGridData
                            (
                                new MyGridCol_ImpExpInfo[]
                                {
                                    this.GetProgressStepGridCol(Step, Result),
                                },
                                new MyGridRow_ImpExpInfo[]
                                {
                                    new MyGridRow_ImpExpInfo(),
                                }
                            );
                        }
                    }
                    break;

                case ImpExpStep.Load_Leave    :
                case ImpExpStep.Analyse_Leave :
                case ImpExpStep.Import_Leave  :
                case ImpExpStep.Export_Leave  :
                    switch (Result.p_Result)
                    {
                        case ImpExpResult.Cancelled:
                            {
                                GridData = this.NewGridData
                                (
                                    new MyGridCol_ImpExpInfo[]
                                    {
                                        MyGridCol_ImpExpInfo.New_Result(0, this.GetText_Step(Result.p_Result, Step), GridColumnFlag.Marked_B),
                                    },
                                    new MyGridRow_ImpExpInfo[]
                                    {
                                        new MyGridRow_ImpExpInfo
                                        (
                                            new string[]
                                            {
                                                MyCult.GetStr(StrID.ProcessAborted),
                                            },
                                            new Image[]
                                            {
                                                Properties.Resources.Stop_16x16,
                                            }
                                        )
                                    }
                                );
                            }
                            break;

                        case ImpExpResult.Error:
                            {
                                MyList<MyGridRow_ImpExpInfo> Rows = new MyList<MyGridRow_ImpExpInfo>();

                                // Without a handler, no items are listed and the fallback row
                                // below is used.
                                if (m_ImpExp != null)
                                {
                                    foreach (IMyImpExpErrItem Err in m_ImpExp.GetError(Step))
                                    {
                                        Rows.Add(
                                            new MyGridRow_ImpExpInfo
                                            (
                                                new string[]
                                                {
                                                    Err.Format(),
                                                },
                                                new Image[]
                                                {
                                                    Err.IsError() ? Properties.Resources.Stop_16x16 : Properties.Resources.Warning2_16x16
                                                }
                                            )
                                        );
                                    }
                                }

                                // Guarantees the error grid is never empty by adding a generic
                                // error row.
                                if (Rows.Count == 0)
                                {
                                    Rows.Add(
                                        new MyGridRow_ImpExpInfo
                                        (
                                            new string[]
                                            {
                                                MyCult.GetStr(StrID.Error),
                                            },
                                            new Image[]
                                            {
                                                Properties.Resources.Stop_16x16,
                                            }
                                        )
                                    );
                                }

                                GridData = this.NewGridData
                                (
                                    new MyGridCol_ImpExpInfo[]
                                    {
                                        MyGridCol_ImpExpInfo.New_Result(0, this.GetText_Step(Result.p_Result, Step), GridColumnFlag.Marked_B),
                                    },
                                    Rows
                                );
                            }
                            break;

                    } // switch

                    break;

            } // switch

            // Null means there is nothing new to show. Empty columns and rows are skipped when
            // loading.
            if (GridData != null)
            {
                Grid.QuickLoad(GridData, GridFlag.Default | GridFlag.SkipEmptyCols | GridFlag.SkipEmptyRows);
            }

        } // DisplayGridData_Base

        /// <summary>
        /// Stops and drops the throttle stopwatch. The static m_Data and m_ImpExp are left in
        /// place.
        /// </summary>
        public virtual void Dispose()
        {
            if (this.m_StopWatch != null)
            {
                this.m_StopWatch.Stop();
                this.m_StopWatch = null;
            }

        } // Dispose

    } // MyDlgData_ImpExp

    /// <summary>
    /// Outcome of a job: the result kind, the state to move to and an optional layout to show. The
    /// shared static instances have settable properties, so changing one changes it for every user.
    /// </summary>
    public class MyImpExpResult
    {
        public ImpExpResult p_Result
        {
            get;
            set;
        }

        public LayoutID p_NextLayID
        {
            get;
            set;
        }

        public ImpExpState p_NextState
        {
            get;
            set;
        }

        /// <summary>
        /// Unknown, Error and Cancelled lead to Terminate. OK and Running keep an Unknown next
        /// state, which Job rejects, so jobs cannot return those two as they are.
        /// </summary>
        public static MyImpExpResult m_Res_Unknown  = new MyImpExpResult(ImpExpResult.Unknown,   ImpExpState.Terminate);
        public static MyImpExpResult m_Res_Error    = new MyImpExpResult(ImpExpResult.Error,     ImpExpState.Terminate);
        public static MyImpExpResult m_Res_OK       = new MyImpExpResult(ImpExpResult.OK);
        public static MyImpExpResult m_Res_Cancelled= new MyImpExpResult(ImpExpResult.Cancelled, ImpExpState.Terminate);
        public static MyImpExpResult m_Res_Running  = new MyImpExpResult(ImpExpResult.Running);

        /// <summary>
        /// Without an explicit state the next state is Unknown and no layout change is requested.
        /// </summary>
        public MyImpExpResult(
            ImpExpResult Result
        )
        {
            this.p_Result = Result;
            this.p_NextLayID = LayoutID.Unknown;
            this.p_NextState = ImpExpState.Unknown;

        } // MyImpExpResult

        public MyImpExpResult(
            ImpExpResult Result,
            ImpExpState NextState
        )
        {
            this.p_Result = Result;
            this.p_NextLayID = LayoutID.Unknown;
            this.p_NextState = NextState;

        } // MyImpExpResult

        /// <summary>
        /// Only this constructor can request a layout change after the step.
        /// </summary>
        public MyImpExpResult(
            ImpExpResult Result,
            ImpExpState NextState,
            LayoutID NextLayID
        )
        {
            this.p_Result = Result;
            this.p_NextLayID = NextLayID;
            this.p_NextState = NextState;

        } // MyImpExpResult

    } // MyImpExpResult
    
    /// <summary>
    /// Grid row whose cells come from parallel arrays indexed by the column's offset. Any array may
    /// be null or shorter than the column count.
    /// </summary>
    public class MyGridRow_ImpExpInfo : MyGridRowBase
    {
        public string[] p_Text
        {
            get;
            set;
        }

        public Image[] p_Img
        {
            get;
            set;
        }

        public bool[] p_Bold
        {
            get;
            set;
        }

        public bool[] p_Marked
        {
            get;
            set;
        }

        /// <summary>
        /// Payload kept for callers; GetCellInfo ignores it.
        /// </summary>
        public object m_Param;

        /// <summary>
        /// The base row gets a null data object, since cell content comes from the arrays instead.
        /// </summary>
        public MyGridRow_ImpExpInfo(
            string[] Text,
            Image[] Img,
            bool[] Bold,
            bool[] Marked,
            object Param
        ) : base((object)null)
        {
            this.p_Text = Text;
            this.p_Img = Img;
            this.p_Bold = Bold;
            this.p_Marked = Marked;
            this.m_Param = Param;

        } // MyGridRow_ImpExpInfo

        public MyGridRow_ImpExpInfo(
            string[] Text,
            Image[] Img
        ) : this(Text, Img, (bool[])null, (bool[])null, (object)null)
        {

        } // MyGridRow_ImpExpInfo

        public MyGridRow_ImpExpInfo(
            string[] Text
        ) : this(Text, (Image[])null, (bool[])null, (bool[])null, (object)null)
        {

        } // MyGridRow_ImpExpInfo

        public MyGridRow_ImpExpInfo(
        ) : this((string[])null, (Image[])null, (bool[])null, (bool[])null, (object)null)
        {

        } // MyGridRow_ImpExpInfo

        /// <summary>
        /// Reads the column's p_Data as an int offset, and a non-column argument yields "?". Each
        /// array is checked for null and length separately, and missing entries leave the default
        /// cell. For example, with Text ["a"] and no images, offset 0 gives text "a" without an
        /// image, and offset 1 gives an empty cell. Image entries are passed through even when
        /// null.
        /// </summary>
        public override MyCellInfo GetCellInfo(
            object o,
            params object[] p
        )
        {
            MyCellInfo CellInfo = new MyCellInfo();

            MyGridColumnBase Col = o as MyGridColumnBase;
            if (Col == null)
            {
                CellInfo.m_Text1 = "?";
            }
            else
            {
                int Offset = (int)Col.p_Data;

                if ((this.p_Text != null) &&
                    (Offset < this.p_Text.Length) &&
                    (this.p_Text[Offset] != null)
                )
                {
                    CellInfo.m_Text1 = this.p_Text[Offset];
                }

                if ((this.p_Img != null) &&
                    (Offset < this.p_Img.Length)
                )
                {
                    CellInfo.m_Image1 = this.p_Img[Offset];
                }

                if ((this.p_Bold != null) &&
                    (Offset < this.p_Bold.Length) &&
                    (this.p_Bold[Offset])
                )
                {
                    CellInfo.m_Flags1 |= CellInfoFlag.Bold;
                }

                if ((this.p_Marked != null) &&
                    (Offset < this.p_Marked.Length) &&
                    (this.p_Marked[Offset])
                )
                {
                    CellInfo.m_Flags1 |= CellInfoFlag.ForeMarked;
                }
            }

            return CellInfo;

        } // GetCellInfo

    } // MyGridRow_ImpExpInfo
    
    /// <summary>
    /// Column for the info grids. Every constructor ends in the first one, so Visible, AutoSize and
    /// UserIndex are always set, plus RightAligned and Marked_B when requested.
    /// </summary>
    public class MyGridCol_ImpExpInfo : MyGridColumnBase
    {
        public MyGridCol_ImpExpInfo(
            int Offset,
            string Text,
            Image Img,
            bool RightAligned,
            bool Marked
        ) : base
        (
            Offset,
            Text,
            Img,
            GridColumnFlag.Visible | GridColumnFlag.AutoSize | GridColumnFlag.UserIndex | (RightAligned ? GridColumnFlag.RightAligned : 0) | (Marked ? GridColumnFlag.Marked_B : 0)
        )
        {

        } // MyGridCol_ImpExpInfo

        public MyGridCol_ImpExpInfo(
            int Offset,
            string Text,
            bool RightAligned
        ) : this(Offset, Text, (Image)null, RightAligned, false)
        {

        } // MyGridCol_ImpExpInfo

        public MyGridCol_ImpExpInfo(
            int Offset,
            string Text
        ) : this(Offset, Text, (Image)null, false, false)
        {

        } // MyGridCol_ImpExpInfo

        public MyGridCol_ImpExpInfo(
            int Offset
        ) : this(Offset, string.Empty, (Image)null, false, false)
        {

        } // MyGridCol_ImpExpInfo

        /// <summary>
        /// Width is applied after the base constructor, with AutoSize still set.
        /// </summary>
        public MyGridCol_ImpExpInfo(
            int Offset,
            int Width
        ) : this(Offset, string.Empty, (Image)null, false, false)
        {
            this.p_Width = Width;

        } // MyGridCol_ImpExpInfo

        public MyGridCol_ImpExpInfo(
            int Offset,
            int Width,
            string Text,
            bool RightAligned
        ) : this(Offset, Text, (Image)null, RightAligned, false)
        {
            this.p_Width = Width;

        } // MyGridCol_ImpExpInfo

        public MyGridCol_ImpExpInfo(
            int Offset,
            int Width,
            string Text,
            bool RightAligned,
            bool Marked
        ) : this(Offset, Text, (Image)null, RightAligned, Marked)
        {
            this.p_Width = Width;

        } // MyGridCol_ImpExpInfo

        public MyGridCol_ImpExpInfo(
            int Offset,
            int Width,
            string Text
        ) : this(Offset, Text, (Image)null, false, false)
        {
            this.p_Width = Width;

        } // MyGridCol_ImpExpInfo

        /// <summary>
        /// The extra flags are OR-ed onto the defaults, never replacing them.
        /// </summary>
        public MyGridCol_ImpExpInfo(
            int Offset,
            int Width,
            string Text,
            GridColumnFlag flags
        ) : this(Offset, Text, (Image)null, false, false)
        {
            this.p_Width = Width;
            this.p_Flags |= flags;

        } // MyGridCol_ImpExpInfo

        /// <summary>
        /// Offset 0, width 300 and Marked_A are fixed; only the text varies.
        /// </summary>
        public static MyGridCol_ImpExpInfo New_ProgressStep(string Text)
        {
            return new MyGridCol_ImpExpInfo(0, 300, Text, GridColumnFlag.Marked_A);

        } // New_ProgressStep

        /// <summary>
        /// Adds HasImage to the caller's flags. DisplayGridData_Base passes Marked_B for its result
        /// columns.
        /// </summary>
        public static MyGridCol_ImpExpInfo New_Result(int Offset, string Text, GridColumnFlag Flags)
        {
            return new MyGridCol_ImpExpInfo(Offset, 300, Text, GridColumnFlag.HasImage | Flags);

        } // New_Result

    } // MyGridCol_ImpExpInfo

} // KeyMagic.Sources
