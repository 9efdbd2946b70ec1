/*
 * Runs the structure view of key and cylinder data. Each event maps to a list of jobs that OnEvent
 * runs in order. The grid action handlers either answer grid callbacks themselves or turn them
 * into those events. myGrid1a, and myGrid1b when present, list records. myGrid2 and myGrid3 show
 * stu rows whose suiting description or structure value can be edited in place, and a committed
 * change is written with InsertOrUpdateRec before the affected myGrid1a rows are refreshed. Tool
 * strips are rebuilt by jobs from status info and the active table. The shared m_event_in_progress
 * field lets only one event run at a time.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.Dialogs;
using KeyMagic.Sources.DataBase;
using KeyMagic.UserControls;
using KeyMagic.Properties;

namespace KeyMagic.Sources
{
    public partial class MyCtrlData_Struct
    {
        /// <summary>
        /// Returns true at once for events outside the listed editing ones. For the listed events
        /// it checks the key-link license right first and then the key-link edit privilege. When
        /// one is missing it shows an info box for the first missing one and returns false.
        /// Example: Event.Cpy with a license but no privilege shows the privilege message and
        /// returns false.
        /// </summary>
        private bool CanEdit(Event e)
        {
            switch (e)
            {
                case Event.New1_ByBtn:
                case Event.New1_ByDblClick:
                case Event.New2_ByBtn:
                case Event.Del2_ByBtn:
                case Event.Cpy:
                case Event.Del:
                case Event.Replace:
                case Event.KeyArticle:
                case Event.CylArticle:
                case Event.Assign2:
                case Event.Assign3:
                case Event.Assign4:
                    break;
                default:
                    return true;
            }

            {
                // tt and tc hold the title and text for the message box. Every branch that does
                // not return sets both.
                object tt, tc;
                if (!MyLicLoader.Stat.HasRight_KeyLink)
                {
                    tt = StrID.License;
                    tc = StrID.InfoCtrl_NoStuLicense;
                }
                else if (!MyPrivilege.p_CanEdit_KeyLink)
                {
                    tt = StrID.Privilege;
                    tc = StrID.Msg_NoPriv;
                }
                else
                {
                    return true;
                }

                MyDlg_MsgBoxTiny.ShowDlg_Info(Program.MainForm, tt, tc);
                return false;
            }
        }

        /// <summary>
        /// Runs the event's jobs with an empty parameter array.
        /// </summary>
        public EventResult OnEvent(Event e)
        {
            return OnEvent(e, p: new object[0]);
        }

        /// <summary>
        /// Runs each job registered for the event in order and passes p through to it. It stops at
        /// the first job that returns Cancel or Cancel_Error and returns that result. Event.None
        /// and events blocked by CanEdit return OK without running any job.
        /// </summary>
        public EventResult OnEvent(Event e, params object[] p)
        {
            if (e == Event.None)
            {
                return EventResult.OK;
            }

            if (!CanEdit(e))
            {
                return EventResult.OK;
            }

            // While an event is running, any further event, for example one raised from inside a
            // job, is dropped and the caller gets OK. Jobs therefore never nest inside one
            // another.
            if (m_event_in_progress == Event.None)
            {
                m_event_in_progress = e;

                try
                {
                    if (m_dict_event_2_jobs.TryGetValue(e, out var jobs))
                    {
                        foreach (var job in jobs)
                        {
                            var result = job(p);
                            switch (result)
                            {
                                case EventResult.Cancel:
                                case EventResult.Cancel_Error:
                                    return result;
                            }
                        }

                        return EventResult.OK;
                    }

                    // An event with no job list counts as an error. The catch below shows a debug
                    // message and turns it into Cancel_Error.
                    throw new Exception("event not defined");
                }
                catch (Exception x)
                {
                    MyEnvironment.ShowDebugMsgBox(x.Message);
                    return EventResult.Cancel_Error;
                }
                finally
                {
                    // Cleared in finally so the guard is released on every exit, including early
                    // returns from a cancelling job and exceptions. Without this, every later
                    // event would be dropped.
                    m_event_in_progress = Event.None;
                }
            }

            return EventResult.OK;
        }

        /// <summary>
        /// One callback serves both record grids and picks Tbl1a or Tbl1b by which grid called. The
        /// return value depends on the action: flags, a comparer, a column list or a bool, and null
        /// for actions that expect no answer.
        /// </summary>
        private object GridActionHandler1(MyGrid Grid, GridAction Action, MyGridActionArg Arg)
        {
            object ret = null;
            var isGrid1a = Grid == myGrid1a;
            var tblModule = isGrid1a ? Tbl1a : Tbl1b;

            switch (Action)
            {
                case GridAction.GetFlags:
                    ret = (GridFlag)(  GridFlag.ColChangeable
                                     | GridFlag.ColSortable
                                     | GridFlag.ColUserChangeable
                                     | GridFlag.DblClickToEdit
                                     | GridFlag.MultiSelect
                                     | GridFlag.NotMuteReadOnly
                                    );
                    break;

                // After loading, Job_Sel_Grid1 gets this grid and its table, and true reports the
                // action as handled.
                case GridAction.Select_AfterLoad:
                    Job_Sel_Grid1(Grid, tblModule);
                    ret = true;
                    break;

                case GridAction.GetComparer:
                    ret = tblModule.NewComparer_GridRow();
                    break;

                case GridAction.GetColumns:
                    ret = tblModule.NewGridCol_List();
                    break;

                case GridAction.SelectionChanging:
                    // The selection may move only when a SaveOnly event succeeds. Any result other
                    // than OK, including a cancel from a job, gives false.
                    ret = OnEvent(Event.SaveOnly) == EventResult.OK;
                    break;

                // A selection change and a left click anywhere in the grid both call OnGrid1Enter
                // for the grid that raised them.
                case GridAction.SelectionChanged:
                {
                    OnGrid1Enter(isGrid1a, true);
                    break;
                }

                case GridAction.ColDblClick:
                    tblModule.UpdGridColSort(Grid, (MyGridCol_Main)Arg.p_Col);
                    break;

                case GridAction.ColChg:
                    tblModule.UpdGridColChg(Grid);
                    break;

                // These command actions are forwarded as events with the grid as the only
                // parameter. An action missing from m_Mapper_gridaction_to_event only raises a
                // debug message.
                case GridAction.Goto:
                case GridAction.Del:
                case GridAction.New:
                case GridAction.CpyShowDlg:
                case GridAction.FindShowDlg:
                case GridAction.Print:
                case GridAction.Replace:

                case GridAction.StatusChg:
                case GridAction.KeyArticle:
                case GridAction.CylArticle:
                case GridAction.Export:
                case GridAction.Save:
                    if (m_Mapper_gridaction_to_event.TryGetValue(Action, out var eve))
                    {
                        OnEvent(eve, Grid);
                    }
                    else
                    {
                        MyEnvironment.ShowDebugMsgBox();
                    }

                    break;

                // The New command follows the New_ByBtn status. When that status is null, the
                // enabled flag in Arg is left as the grid set it.
                case GridAction.IsCmdEnable:
                    if (Arg.p_Cmd == GridCmd.New)
                    {
                        if (GetStatusInfo(StatusType.New_ByBtn) is {} info)
                        {
                            Arg.p_IsEnabled = info.ToolStripBtn_Assign_Enabled;
                        }
                    }

                    break;

                case GridAction.LeftMouseBtnClick_Anywhere:
                    OnGrid1Enter(isGrid1a, true);
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Builds a key suiting object from user text for a free key row. It returns false when the
        /// row is missing or not of type Key_Stu_Free, when the text has the wrong number of parts,
        /// or when the object is null or fails validation. In that last case obj can still be set.
        /// </summary>
        private bool ParseKeySuitingFree(MyGridRow_Stu row, string s, out MyStuObj obj)
        {
            obj = null;
            if (row == null ||
                row.m_obj == null ||
                row.m_obj.m_Fix.m_Type != StuObjType.Key_Stu_Free)
            {
                return false;
            }

            string t;
            // When the HG element exists, the group always comes from the row's own HG value, and
            // the typed text supplies only the number. Split on the grouping characters, the text
            // must give one part (the number) or two (a group, then the number). Example: two
            // parts whose second is "12" become the row's HG display, a space, then "12". Three or
            // more parts are rejected.
            if (m_stu_yn.Has_HG)
            {
                var hg = row.m_obj.GetValue_Long(StuElemType.Elem_HG);
                var a = s.Split(MyStu.Char_Grouping_AsArray, StringSplitOptions.RemoveEmptyEntries);
                string numberpart;
                switch (a.Length)
                {
                    case 1:
                        numberpart = a[0];
                        break;

                    case 2:
                        numberpart = a[1];
                        break;

                    default: return false;
                }

                t = $"{m_stu_yn.ToString_Elem_Disp_HG(hg)} {numberpart}";
            }
            else
            {
                t = s;
            }

            obj = m_stu_yn.NewObj_FromDisp(TblID_Main.KeySuiting, t);
            return obj != null && m_stu_yn.IsValid_Obj(obj) == StuValidCode.OK;
        }
        /// <summary>
        /// Adds a row to myGrid2 at its sorted position, or selects an equal row that is already
        /// there. BinarySearch needs the grid rows to be kept ordered by m_cache.m_row_comparer.
        /// </summary>
        private void Insert_Key_Free(MyGridRow_Stu row, MyGrid.SelFlag flag)
        {
            if (row == null)
            {
                return;
            }

            var m = m_cache.m_row_comparer;
            var i = myGrid2.p_Data.p_Rows.BinarySearch(row, m);
            // A negative result is the bitwise complement of the insertion point. Example: with
            // rows [A, C] and new row B, BinarySearch returns -2, and ~(-2) inserts B at index 1.
            // A hit means an equal row exists, so nothing is added, and that row is selected only
            // when a selection flag was given.
            if (i < 0)
            {
                myGrid2.InsertRow(row, ~i, flag);
                myGrid2.Invalidate();
            }
            else
            {
                if (flag != MyGrid.SelFlag.None)
                {
                    myGrid2.SelectByRowIndex(i);
                }
            }
        }
        /// <summary>
        /// Creates an unsaved suiting record for the current lock system with the given structure.
        /// CylSuiting gives the cylinder type and KeySuiting the key type, and any other table
        /// throws.
        /// </summary>
        private MyRecMain_Suiting CreateSuiting(MyTblMain tbl, MyCont_Struct cont_struct)
        {
            MyRecMain_Suiting rec;
            switch (tbl.p_TblID)
            {
                case TblID_Main.CylSuiting:
                {
                    // Both tables get a last sort key for this lock system, whichever suiting type
                    // is created, so the new record has a sort position on the key side and on the
                    // cylinder side.
                    var sortKey_Key = MyTblMain.p_KeySuiting.EnsureSortKey_Last (this.m_recLocksys.p_ID);
                    var sortKey_Cyl = MyTblMain.p_CylSuiting.EnsureSortKey_Last (this.m_recLocksys.p_ID);
                    var suit_type   = SuitingType.CylNormal;
                    rec = DbM_Cluster.M.NewRec_Suiting(this.m_recLocksys.p_ID, suit_type, sortKey_Key, sortKey_Cyl);
                }
                    break;

                case TblID_Main.KeySuiting:
                {
                    var sortKey_Key = MyTblMain.p_KeySuiting.EnsureSortKey_Last (this.m_recLocksys.p_ID);
                    var sortKey_Cyl = MyTblMain.p_CylSuiting.EnsureSortKey_Last (this.m_recLocksys.p_ID);
                    var suit_type   = SuitingType.KeyNormal;
                    rec = DbM_Cluster.M.NewRec_Suiting(this.m_recLocksys.p_ID, suit_type, sortKey_Key, sortKey_Cyl);
                }
                    break;

                default:
                    throw new Exception();
            }

            rec.p_Struct = cont_struct;

            return rec;
        }
        /// <summary>
        /// Drives the in-place text editor for stu rows in three steps. Init sets the starting
        /// text, Chg checks the text while typing and marks errors on the row and the textbox, and
        /// Destroy commits the edit. Only Suiting_Desc and Suiting_Unique_VirtDisp are handled.
        /// When the editor, row or column is of the wrong type, or the column has no field, nothing
        /// happens and null is returned.
        /// </summary>
        private object OnDynCtrl_Grid(MyGrid grid, MyTblMain tbl, GridAction Action, MyGridActionArg Arg)
        {
            var ctrl = Arg.p_DynCtrl as MyDynCtrl_TextBox;
            var row = Arg.p_Row as MyGridRow_Stu;
            var col = Arg.p_Col as MyGridCol_StuNew;
            if (ctrl == null ||
                row == null ||
                col == null ||
                col.m_Fld == null)
            {
                return null;
            }

            var fld_id = col.m_Fld.p_MappedFld.p_FldID;
            switch (Action)
            {
                case GridAction.DynCtrl_Init:
                    switch (fld_id)
                    {
                        case FldID_Main.Suiting_Desc:
                            var sutings = row.Get_Suitings();
                            // With two or more suitings no case matches, so the control keeps the
                            // initial text it already has.
                            switch (sutings.Count)
                            {
                                case 0:
                                    ctrl.m_Text_Initial = string.Empty;
                                    break;

                                case 1:
                                    ctrl.m_Text_Initial = sutings[0].p_Desc;
                                    break;
                            }
                            break;

                        case FldID_Main.Suiting_Unique_VirtDisp:
                        {
                            // Starts from the display text of the YNC-or-position element. A null
                            // or blank result becomes an empty string.
                            var ss = m_stu_yn.ToString_Elem_Disp(row.m_obj, StuElemType.Elem_YNC_or_Pos);
                            if (ss == null || string.IsNullOrWhiteSpace(ss))
                            {
                                ctrl.m_Text_Initial = string.Empty;
                            }
                            else
                            {
                                ctrl.m_Text_Initial = ss;
                            }
                        }
                            break;
                    }
                    break;

                case GridAction.DynCtrl_Chg:
                    switch (fld_id)
                    {
                        case FldID_Main.Suiting_Unique_VirtDisp:
                        {
                            MyStuObj obj;
                            // Checks the text while typing. Text that does not parse shows the
                            // generic error. Text whose cell text equals the row's current one is
                            // accepted. Text matching another row's cell text in this grid is
                            // marked as a duplicate. Error text left in m_dynCtrlErrTxt makes
                            // Destroy discard the edit.
                            if (ParseKeySuitingFree(row, ctrl.m_Text.Trim(), out obj))
                            {
                                var info1 = row.m_cell_info; // current
                                var info2 = m_stu_yn.New_CellInfo(obj, StuCellInfoParamFlag.Suiting_Possible); // new

                                // Checked first because the edited row is itself in
                                // grid.p_Data.p_Rows, so the duplicate test below would otherwise
                                // flag an unchanged value.
                                if (info1.m_Text1 == info2.m_Text1)
                                {
                                    ctrl.p_TextBox.p_DisplayStyle = TextBoxDisplayStyle.Normal;
                                    row.m_dynCtrlErrTxt = null;
                                }
                                else if (grid.p_Data.p_Rows.Any(r =>
                            {
                                var r2 = r as MyGridRow_Stu;
                                return r2 != null &&
                                       r2.m_cell_info.m_Text1 == info2.m_Text1;
                            }))
                                {
                                    row.m_dynCtrlErrTxt = MyCult.GetStr(StrID.Err_SuitingDuplicate);
                                    ctrl.p_TextBox.p_DisplayStyle = TextBoxDisplayStyle.Error;
                                }
                                else
                                {
                                    ctrl.p_TextBox.p_DisplayStyle = TextBoxDisplayStyle.Normal;
                                    row.m_dynCtrlErrTxt = null;
                                }
                            }
                            else
                            {
                                row.m_dynCtrlErrTxt = MyCult.GetStr(StrID.Error);
                                ctrl.p_TextBox.p_DisplayStyle = TextBoxDisplayStyle.Error;
                            }

                            // Repaints so the row's error state shows at once.
                            grid.Invalidate();
                        }
                            break;
                    }
                    break;

                case GridAction.DynCtrl_Destroy:
                {
                    // An edit that ended with an error or was cancelled is discarded. The error
                    // text is cleared in both cases so the next edit starts clean.
                    var destroy = row.m_dynCtrlErrTxt != null || ctrl.m_Cancled;
                    row.m_dynCtrlErrTxt = null;
                    if (destroy)
                    {
                        grid.Invalidate();
                        return null;
                    }

                    var t = ctrl.m_Text.Trim();
                    switch (fld_id)
                    {
                        case FldID_Main.Suiting_Desc:
                        {
                            // An unchanged description writes nothing.
                            if (ctrl.m_Text_Initial == t)
                            {
                                return null;
                            }

                            var list = row.Get_Suitings();
                            MyRecMain_Suiting suiting;
                            // With no suiting, one is created for the row's structure. With
                            // exactly one, that one is renamed. With several, nothing is written.
                            switch (list.Count)
                            {
                                case 0:
                                    suiting = CreateSuiting(tbl, row.m_struct_suiting);
                                    break;

                                case 1:
                                    suiting = list[0];
                                    break;

                                default:
                                    return null;
                            }

                            suiting.p_Desc = t;
                            // The record is saved before repainting. myGrid1a repaints as well,
                            // because its records refer to suitings by ID.
                            suiting.InsertOrUpdateRec();

                            grid.Invalidate();
                            myGrid1a.Invalidate();
                        }
                            break;

                        case FldID_Main.Suiting_Unique_VirtDisp:
                        {
                            MyStuObj obj;
                            if (!ParseKeySuitingFree(row, t, out obj))
                            {
                                return null;
                            }

                            // Comparing display strings makes a value that parses to the row's
                            // current object a no-op.
                            if (m_stu_yn.Obj_ToString_Disp(row.m_obj) == m_stu_yn.Obj_ToString_Disp(obj))
                            {
                                return null;
                            }

                            var list = row.Get_Suitings();
                            var info2 = m_stu_yn.New_CellInfo(obj, StuCellInfoParamFlag.Suiting_Possible); // new
                            var row_new = new MyGridRow_Stu(this, info2);
                            var row_new_sutings = row_new.Get_Suitings();
                            // The change is refused when the row has more than one suiting, or
                            // when the new value already has suitings of its own.
                            if (list.Count > 1 || row_new_sutings.Count != 0)
                            {
                                return null;
                            }

                            MyCont_Struct c1, c2;
                            MyCont_Struct.FromStuObj(obj, out c1, out c2);
                            MyRecMain_Suiting s1 = null;
                            // With no suiting there is no record to update, but the grid row is
                            // still replaced by one for the new value below.
                            if (list.Count == 1)
                            {
                                s1 = list[0];
                                s1.p_Struct = c1;
                                s1.InsertOrUpdateRec();
                            }
                            else
                            {
                                s1 = null;
                            }

                            // The old row is removed first so the sorted insert does not find it,
                            // and the new row is inserted with full selection.
                            grid.DeleteByRow(row);
                            Insert_Key_Free(row_new, MyGrid.SelFlag.All);
                            grid.Invalidate();

                            // Key records whose side-A suiting is the changed one are updated in
                            // place in myGrid1a so their cells show the new structure. Records
                            // whose ID is not found in the grid are skipped.
                            if (s1 != null)
                            {
                                var rows = myGrid1a.p_Data.p_Rows.FindAll(r =>
                                {
                                    var r2 = r as MyRecMain_Key;
                                    return r2 != null &&
                                           r2.GetSuitingID(RecFlag.SideA) == s1.p_ID;
                                });
                                foreach (MyRecMain_Key r2 in rows)
                                {
                                    var r_idx = myGrid1a.TryFindIndex(r2.p_ID, out var i);
                                    if (r_idx)
                                    {
                                        myGrid1a.UpdRow(i, r2, MyGrid.SelFlag.None);
                                    }
                                }
                            }

                            myGrid1a.Invalidate();
                        }
                            break;
                    }
                }
                    break;
            }

            return null;
        }

        /// <summary>
        /// A double click on a myGrid2 row raises New1_ByDblClick, so CanEdit still applies.
        /// </summary>
        private void OnRow_DblClick_Grid2()
        {
            OnEvent(Event.New1_ByDblClick);
        }

        /// <summary>
        /// A double click on myGrid3 assigns only while the Grid3 status enables the assign button,
        /// so it follows the tool strip state.
        /// </summary>
        private void OnColOrRow_DblClick_Grid3()
        {
            if (!GetStatusInfo(StatusType.Grid3).ToolStripBtn_Assign_Enabled)
            {
                return;
            }

            OnEvent(Event.Assign3);
        }

        /// <summary>
        /// Callback for myGrid2. Columns come from the Grid2 status, editor actions go to
        /// OnDynCtrl_Grid with TblSuitingActive, and selection changes become SelChanged_Grid2
        /// events.
        /// </summary>
        private object GridActionHandler2(MyGrid Grid, GridAction Action, MyGridActionArg Arg)
        {
            object ret = null;
            switch (Action)
            {
                case GridAction.Select_AfterLoad:
                    Job_Sel_Grid2(p: new object[0]);
                    ret = true;
                    break;

                case GridAction.GetColumns:
                    if (GetStatusInfo(StatusType.Grid2) != null)
                    {
                        ret = GetStatusInfo(StatusType.Grid2).GetGrid2_Col();
                    }
                    break;

                case GridAction.SelectionChanged:
                    OnEvent(Event.SelChanged_Grid2);
                    break;

                case GridAction.DynCtrl_Init:
                case GridAction.DynCtrl_Chg:
                case GridAction.DynCtrl_Destroy:
                    ret = OnDynCtrl_Grid(Grid, TblSuitingActive, Action, Arg);
                    break;

                case GridAction.RowDblClick:
                    OnRow_DblClick_Grid2();
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Callback for myGrid3, which works on TblSuitingActiveOther. Only DynCtrl_Init and
        /// DynCtrl_Destroy are routed, so this grid has no checking while typing and sets no error
        /// text during the edit.
        /// </summary>
        private object GridActionHandler3(MyGrid Grid, GridAction Action, MyGridActionArg Arg)
        {
            object ret = null;
            switch (Action)
            {
                case GridAction.Select_AfterLoad:
                    Job_Sel_Grid3(p: new object[0]);
                    ret = true;
                    break;

                case GridAction.GetColumns:
                    var status = GetStatusInfo(StatusType.Grid3);
                    if (status != null)
                    {
                        ret = status.GetGrid3_Col();
                    }
                    break;

                case GridAction.Col_Sel_Changed:
                case GridAction.SelectionChanged:
                    OnEvent(Event.SelChanged_Grid3);
                    break;

                case GridAction.DynCtrl_Init:
                case GridAction.DynCtrl_Destroy:
                    ret = OnDynCtrl_Grid(Grid, TblSuitingActiveOther, Action, Arg);
                    break;

                case GridAction.RowDblClick:
                case GridAction.ColDblClick:
                    OnColOrRow_DblClick_Grid3();
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Reads the active mask only when the active grid reports changed contents. With no
        /// change, or with no mask, it returns OK without reading. The mask's Read result is
        /// returned as is, so a cancel there stops the remaining jobs of the event.
        /// </summary>
        private EventResult Job_Read(params object[] p)
        {
            if (!GridActive.p_CtrlContentsChanged)
            {
                return EventResult.OK;
            }

            if (MaskActive == null)
            {
                return EventResult.OK;
            }

            return MaskActive.Read(false);
        }

        /// <summary>
        /// Refreshes whichever grid is active, which need not be myGrid1a.
        /// </summary>
        private EventResult Job_Refresh_Grid_1(params object[] p)
        {
            GridActive.Refresh();
            return EventResult.OK;
        }

        private EventResult Job_Invalidate_Grid_2(params object[] p)
        {
            myGrid2.Invalidate();
            return EventResult.OK;
        }

        private EventResult Job_Invalidate_Grid_3(params object[] p)
        {
            myGrid3.Invalidate();
            return EventResult.OK;
        }

        /// <summary>
        /// myGrid1b may be null, hence the null-conditional call.
        /// </summary>
        private EventResult Job_Invalidate_Grid_All(params object[] p)
        {
            myGrid1a.Invalidate();
            myGrid1b?.Invalidate();
            myGrid2.Invalidate();
            myGrid3.Invalidate();

            return EventResult.OK;
        }

        /// <summary>
        /// Stores the ID of the first selected record in m_structitem_state. It goes to the key
        /// slot when the active table is Key, and to the cylinder slot for any other table. An
        /// empty selection leaves both slots unchanged.
        /// </summary>
        private EventResult Job_SelChanged_Grid1(params object[] p)
        {
            var row = this.GridActive.GetFirstSelectedAs<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>();
            if (row != null)
            {
                var tblid = this.TblActive.p_TblID;
                if (tblid == TblID_Main.Key)
                {
                    this.m_structitem_state.m_last_rec_id_key = row.p_ID;
                }
                else
                {
                    this.m_structitem_state.m_last_rec_id_cyl = row.p_ID;
                }
            }

            return EventResult.OK;
        }

        /// <summary>
        /// Switches to the matrix layout. The view buttons show the new state, the find state of
        /// myGrid1a is restored, and the show-matrix flag for keys or cylinders is set in the
        /// lock-system state. Then the main form loads the matrix layout with this control as its
        /// parameter.
        /// </summary>
        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        private void OnBtnClick_Matrix(object sender, EventArgs e)
        {
            this.m_btn_show_struct.Checked = false;
            this.m_btn_show_matrix.Checked = true;

            this.myGrid1a.OnDoCmd(GridCmd.Find_Restore);

            var p = new object[] { this };

            var stateLockSys = this.m_cache.m_locksysState;
            if (IsKey)
            {
                stateLockSys.p_ShowMatrix_Key = true;
            }
            else
            {
                stateLockSys.p_ShowMatrix_Cyl = true;
            }

            Program.MainForm.p_LayoutHandler.OnChangeLayout(
                MyLayout.New(this.m_layoutid_structitem_matrix, p), false, true, true);
        }

        /// <summary>
        /// Rebuilds the tool strip for Grid2, Grid3 or Grid4 from the status info of that type. A
        /// null status changes nothing. A null label sends an empty item list to the strip. Any
        /// other status type only raises a debug message and leaves every strip as it was.
        /// </summary>
        public void RefreshToolStripItems(StatusType type)
        {
            using (var toolstrip_items = new MyList<ToolStripItem>())
            {
                var status = GetStatusInfo(type);

                if (status != null)
                {
                    var label = status.CreateLabel();
                    ToolStrip strip;

                    switch (type)
                    {
                        case StatusType.Grid2:
                            strip = myStrip2;
                            if (label != null)
                            {
                                this.m_btn_assign2.Enabled = status.ToolStripBtn_Assign_Enabled;
                                this.m_btn_assign2.ToolTipText = status.GetToolTipText_Assign(this.TblActive);

                                // The new and delete buttons appear only for keys. For cylinders
                                // the strip holds the label, the sync button and the assign
                                // button.
                                if (IsKey)
                                {
                                    this.m_btn_del2.Enabled = status.ToolStripBtn_Delete2_Enabled;
                                    this.m_btn_del2.ToolTipText = status.GetToolTipText_Delete2();
                                    this.m_btn_new2.Enabled = status.ToolStripBtn_New2_Enabled;
                                    this.m_btn_new2.ToolTipText = status.GetToolTipText_New2();

                                    toolstrip_items.AddRange(new ToolStripItem[] { label
                                                                                 , m_btn_synch_suiting
                                                                                 , this.m_btn_new2
                                                                                 , this.m_btn_del2
                                                                                 , this.m_btn_assign2
                                                                                 });
                                }
                                else
                                {
                                    toolstrip_items.AddRange(new ToolStripItem[] { label
                                                                                 , m_btn_synch_suiting
                                                                                 , this.m_btn_assign2
                                                                                 });
                                }
                            }
                            break;

                        case StatusType.Grid3:
                            strip = myStrip3;
                            if (label != null)
                            {
                                this.m_btn_assign3.Enabled = status.ToolStripBtn_Assign_Enabled;
                                this.m_btn_assign3.ToolTipText = status.GetToolTipText_Assign(this.TblActive);

                                // Grid3 puts the assign button before the label, and Grid4 puts it
                                // after.
                                toolstrip_items.AddRange(new ToolStripItem[] { this.m_btn_assign3, label });
                            }
                            break;

                        case StatusType.Grid4:
                            strip = myStrip4;
                            if (label != null)
                            {
                                this.m_btn_assign4.Enabled = status.ToolStripBtn_Assign_Enabled;
                                this.m_btn_assign4.ToolTipText = status.GetToolTipText_Assign(this.TblActive);

                                toolstrip_items.Add(label);
                                toolstrip_items.Add(this.m_btn_assign4);
                            }
                            break;

                        default:
                            MyEnvironment.ShowDebugMsgBox();
                            return;
                    }

                    MyUserControl.RefreshToolStripItems(strip, toolstrip_items.ToArray ());
                }
            }
        }

        /// <summary>
        /// Adds up each item's left margin, width and right margin. Example: two items 20 wide with
        /// margins of 2 on each side give 24 + 24 = 48. No items give 0.
        /// </summary>
        private int CalcCtrlWidthPlusMargin(params ToolStripItem[] items)
        {
            var width = 0;
            foreach (var item in items)
            {
                width += item.Margin.Left + item.Width + item.Margin.Right;
            }

            return width;
        }
        
        /// <summary>
        /// myStrip1 and myStrip1a both use myGrid1a and Tbl1a. myStrip1b uses myGrid1b and Tbl1b.
        /// </summary>
        private EventResult Job_Refresh_ToolStrip1(params object[] p)
        {
            return Job_Refresh_ToolStrip1(myStrip1, this.myGrid1a, this.Tbl1a);
        }

        private EventResult Job_Refresh_ToolStrip1a(params object[] p)
        {
            return Job_Refresh_ToolStrip1(myStrip1a, this.myGrid1a, this.Tbl1a);
        }

        private EventResult Job_Refresh_ToolStrip1b(params object[] p)
        {
            return Job_Refresh_ToolStrip1(myStrip1b, this.myGrid1b, this.Tbl1b);
        }

        /// <summary>
        /// Rebuilds a record tool strip and binds its command controls to the grid. It does nothing
        /// for a null strip, for a table that is neither key nor cylinder, or while the grid is in
        /// a swap mode other than Normal or Swapped. The command buttons are created disabled and
        /// are then handed to the grid through BindCtrls.
        /// </summary>
        private EventResult Job_Refresh_ToolStrip1(MyToolStrip toolStrip, MyGrid grid, MyTblMain_Module tbl)
        {
            if (toolStrip != null && tbl.p_IsKeyOrCyl)
            {
                var isKey = tbl.p_TblID == TblID_Main.Key;

                var swapMode = grid.GetSwapMode();
                if (swapMode != GridSwapMode.Normal && swapMode != GridSwapMode.Swapped)
                {
                    return EventResult.OK;
                }

                var labelTitle = MyCtrl_Matrix.New_TitelLabel(this.StripTitle, this.StripImage);
                var labelMatrixName = IsOverview
                     ? isKey
                         ? MyCtrl_Matrix.New_TitelLabel(MyCult.GetStr(StrID.Key_p), Resources.Key_16x16)
                         : MyCtrl_Matrix.New_TitelLabel(MyCult.GetStr(StrID.Cyl_p), Resources.Cyl_16x16)
                     : null;
                // The protect button exists only on myStrip1 in the overview. Its checked state
                // mirrors p_Matrix_Protected.
                var btn_protect = (toolStrip == myStrip1) && IsOverview
                    ? MyUserControl.CreateToolStripButton(null, ImgID.MxProtected_16x16,
                                                          this.OnBtnClick_Protected, StrID.Protect_Matrix)
                    : null;

                var btn_new = Ctrl.CreateToolStripButtonDisabled(GridCmd.New, ImgID.New_16x16);
                var btn_cpy = Ctrl.CreateToolStripButtonDisabled(GridCmd.Copy_ShowDlg, ImgID.Cpy_16x16, StrID.Copy);
                var btn_del = Ctrl.CreateToolStripButtonDisabled(GridCmd.Delete, ImgID.Del_16x16, StrID.Delete);
                var btn_save = Ctrl.CreateToolStripButtonDisabled(GridCmd.Save, ImgID.Save_16x16, StrID.Save);
                var btn_find = Ctrl.CreateToolStripButtonDisabled(GridCmd.Find_ShowDlg, Resources.FindDlg_16x16, StrID.FindExt);
                var btn_print = Ctrl.CreateToolStripButtonDisabled(GridCmd.Print, ImgID.Printer_16x16, StrID.Print);
                var btn_goto = Ctrl.CreateToolStripButtonDisabled(GridCmd.Goto, ImgID.Goto_16x16, StrID.Goto);
                var btn_replace = Ctrl.CreateToolStripButtonDisabled(GridCmd.Replace, ImgID.Replace_16x16, StrID.Replace);
                var btn_export = Ctrl.CreateToolStripButtonDisabled(GridCmd.Export, ImgID.Export_16x16, StrID.Export);
                var btn_filter = IsOverview ? MyUserControl.CreateToolStripButtonRightAligned(ImgID.Filter_16x16, this.OnBtnClick_Filter, StrID.Filter) : null;

                // A find host already on the strip is taken out and reused, so the same find box
                // survives a rebuild. A new one is created only when none is found.
                var host_find = toolStrip.TryRemoveItemFirstOrDefault<ToolStripControlHost>(out var host0)
                    ? host0
                    : MyTextBox_ToolStripFind.NewControlHost();

                if (btn_protect != null)
                {
                    btn_protect.Checked = m_cache.m_locksysState.p_Matrix_Protected;
                }

                {
                    // The new button follows the New_ByBtn status, as the grid's IsCmdEnable
                    // answer does.
                    var info = GetStatusInfo(StatusType.New_ByBtn);
                    if (info != null)
                    {
                        btn_new.Enabled = info.ToolStripBtn_Assign_Enabled;
                        btn_new.ToolTipText = info.GetToolTipText_Assign(tbl);
                    }
                }

                // The struct and matrix buttons are created anew on each rebuild and stored in
                // fields that OnBtnClick_Matrix later changes. The struct button has no click
                // handler and starts checked as the current view.
                this.m_btn_show_struct = MyUserControl.CreateToolStripButtonDisabled(
                    Resources.Struct_16x16
                  , null
                  , StrID.Struct);

                this.m_btn_show_matrix =
                    MyUserControl.CreateToolStripButtonDisabled(
                        Resources.   MatrixRight_16x16
                      ,   this.OnBtnClick_Matrix
                      , StrID.KeyPlan);

                this.m_btn_show_struct.Enabled = true;
                this.m_btn_show_struct.Checked = true;
                this.m_btn_show_matrix.Enabled = true;

                var items_first = new MyList<ToolStripItem>();

                // labelMatrixName exists only in the overview, so its left margin is widened by 2
                // only there.
                if (IsOverview)
                {
                    var p = labelMatrixName.Margin;
                    p.Left += 2;

                    labelMatrixName.Margin = p;
                }

                var btn_changeStatus = Ctrl.CreateToolStripButtonDisabled(GridCmd.StatusChg, ImgID.StatusChange_16x16, StrID.StatChg);
                var btn_article = isKey ? Ctrl.CreateToolStripButtonDisabled(GridCmd.KeyArticle, ImgID.KeyArticle_16x16, StrID.Article) : Ctrl.CreateToolStripButtonDisabled(GridCmd.CylArticle, ImgID.CylArticle_16x16, StrID.Article);

                // In the overview, myStrip1 gets the title, filter and protect buttons, and other
                // strips get the key or cylinder name. Outside the overview every strip gets the
                // title and the two view buttons. Only strips other than myStrip1 also get the
                // command buttons and the find box.
                if (IsOverview)
                {
                    if (toolStrip == myStrip1)
                    {
                        items_first.AddRange(new ToolStripItem[] { labelTitle
                                                                 , new ToolStripSeparator()
                                                                 , btn_filter
                                                                 , btn_protect
                                                                 });
                    }
                    else
                    {
                        items_first.AddRange(new ToolStripItem[] { labelMatrixName
                                                                 , new ToolStripSeparator()
                                                                 });
                    }
                }
                else
                {
                    items_first.AddRange(new ToolStripItem[] { labelTitle
                                                             , new ToolStripSeparator()
                                                             , this.m_btn_show_struct
                                                             , this.m_btn_show_matrix
                                                             , new ToolStripSeparator()
                                                             });
                }

                if (toolStrip != myStrip1)
                {
                    items_first.AddRange(new ToolStripItem[] { btn_new
                                                             , btn_cpy
                                                             , btn_del
                                                             , btn_save
                                                             , new ToolStripSeparator()

                                                             , btn_find
                                                             , btn_print
                                                             , btn_goto
                                                             , btn_replace
                                                             , btn_export
                                                             , new ToolStripSeparator()

                                                             , btn_changeStatus
                                                             , btn_article
                                                             , host_find
                                                             });
                }

                // These controls are bound to the grid whichever strip is being built.
                var arr_grid = new MyList<ToolStripItem>()
                {
                    btn_new,
                    btn_cpy,
                    btn_del,
                    btn_save,
                    btn_find,
                    btn_print,
                    btn_goto,
                    btn_replace,
                    btn_export,
                    btn_changeStatus,
                    btn_article,
                    host_find
                };

                // The strip receives only items_first, while the grid receives the full command
                // set.
                MyUserControl.RefreshToolStripItems(toolStrip, items_first.ToArray());
                grid.BindCtrls(arr_grid.ToArray<object>());
            }

            return EventResult.OK;
        }

        /// <summary>
        /// Toggles matrix protection by flipping the lock-system flag and the button's checked
        /// state together. The overview then recomputes its metrics under a wait cursor. Senders
        /// that are not tool strip buttons are ignored.
        /// </summary>
        private void OnBtnClick_Protected(object sender, EventArgs e)
        {
            if (sender is ToolStripButton btn)
            {
                using(new MyWaitCursor(100))
                {
                    if (btn.Checked)
                    {
                        this.m_cache.m_locksysState.p_Matrix_Protected = false;
                        btn.Checked = false;
                    }
                    else
                    {
                        this.m_cache.m_locksysState.p_Matrix_Protected = true;
                        btn.Checked = true;
                    }

                    myCtrlOverviewHG.OnRefreshMetrics();
                }
            }
        }
        /// <summary>
        /// Raises the Filter event with this control as its parameter, only for clicks from a tool
        /// strip button.
        /// </summary>
        private void OnBtnClick_Filter(object sender, EventArgs e)
        {
            if (sender is ToolStripButton)
            {
                OnEvent(Event.Filter, this);
            }
        }
        /// <summary>
        /// Job wrappers that let events rebuild the Grid2 and Grid3 strips. Both always return OK.
        /// </summary>
        private EventResult Job_Refresh_ToolStrip2(params object[] p)
        {
            this.RefreshToolStripItems(StatusType.Grid2);
            return EventResult.OK;
        }

        private EventResult Job_Refresh_ToolStrip3(params object[] p)
        {
            this.RefreshToolStripItems(StatusType.Grid3);
            return EventResult.OK;
        }
    }
}
