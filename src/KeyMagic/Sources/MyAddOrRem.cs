/*
 * Adds or removes links between a base record and the rows selected in a two-grid layout, writes
 * each change to the database, and moves the rows from one grid to the other. Start checks the
 * privilege and configures an instance. Person/key layouts go to a state-change dialog; every
 * other layout goes straight to StartTwoGrid. For key/cylinder cross layouts, StartTwoGrid first
 * narrows the selection with FilterForCrossChange, which uses ExpandKeyCyl for key or cylinder
 * tables, and reports rejected rows through ShowInfoDlg. _StartTwoGrid then passes each row to the
 * callback, batches the queued record updates and the grid moves, and saves the lock system
 * matrices after cross changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Dialogs;
using KeyMagic.Sources.Journal;
using KeyMagic.Sources.Threading;
using KeyMagic.Threading;
using static KeyMagic.Sources.DataBase.DbM;
using static KeyMagic.Sources.DataBase.MyDbMaster<KeyMagic.Sources.DataBase.TblID_Main, KeyMagic.Sources.DataBase.FldID_Main>;

namespace KeyMagic.Sources {
    /// <summary>
    /// One instance holds the settings of a single run. The properties must be set before
    /// StartTwoGrid, because the callback and the batch loop read them rather than taking them as
    /// parameters.
    /// </summary>
    public class MyAddOrRem {
        /// <summary>
        /// Called once per processed row, with the base table's current record and the grid row. It
        /// may append the row to UpdList for a later block update and set UpdFlds to the fields to
        /// write. AddToGrid, RecAdd and RemoveFromGrid decide whether the row leaves p_GridRem and
        /// which record enters p_GridAdd.
        /// </summary>
        public delegate void AddOrRemCallback(MyRecB BaseRec, MyRecB Rec, MyList<MyGridRowBase> UpdList, out MyFldB[] UpdFlds, out bool AddToGrid, out MyRecB RecAdd, out bool RemoveFromGrid);

        [Flags]
        private enum InfoDlgFlag {
            None,
            Has_E = 1,
            Has_ProtectedRec = 2,
            Has_Virtual = 4,
            Has_Expanded = 8,
            Has_ProtectedMatrix = 16
        };

        /// <summary>
        /// Table of the rows listed in both grids. OnAddOrRem uses it as the foreign table in the
        /// order and build layouts, and FilterForCrossChange checks p_IsKeyOrCyl on it to choose
        /// how suitings are found.
        /// </summary>
        public MyTblMain_Module p_GridTbl { get; set; }

        /// <summary>
        /// Table of the base record; the default branch of OnAddOrRem looks up the grid table's
        /// foreign field that points to this table.
        /// </summary>
        public MyTblMain_Module p_BaseTbl { get; set; }

        /// <summary>
        /// Source grid: its selected rows are the input, and rows flagged RemoveFromGrid are
        /// deleted from it in batches.
        /// </summary>
        public MyGrid p_GridRem { get; set; }

        /// <summary>
        /// Target grid that receives each RecAdd record in batches.
        /// </summary>
        public MyGrid p_GridAdd { get; set; }

        public LayoutID p_LayID { get; set; }

        /// <summary>
        /// True only when the mode is TwoGrid_Add; every branch of OnAddOrRem writes the link when
        /// it is true and clears it to 0 when it is false.
        /// </summary>
        public bool p_Add { get; set; }

        public bool p_SingleGridSelection { get; set; }

        /// <summary>
        /// For person layouts Start rewrites this from TwoGrid_Add/TwoGrid_Rem to
        /// AddKeyToPers/RemoveKeyFromPers before handing the instance to the dialog.
        /// </summary>
        public AddOrRemMode p_Mode { get; set; }

        public MyAddOrRem() {
        }

        /// <summary>
        /// Entry point for both directions. Without the add-or-remove privilege only the privilege
        /// message is shown. Any exception, including the one for an unsupported mode, ends as a
        /// message box with its text.
        /// </summary>
        public static void Start(AddOrRemMode Mode, LayoutID LayID, MyTblMain_Module BaseTbl, MyTblMain_Module GridTbl, MyGrid GridAdd, MyGrid GridRem) {
            try {
                if (MyPrivilege.CanAddOrRem(LayID)) {
                    MyAddOrRem retMyAddOrRem = new MyAddOrRem();
                    retMyAddOrRem.p_Mode = Mode;
                    retMyAddOrRem.p_BaseTbl = BaseTbl;
                    retMyAddOrRem.p_GridTbl = GridTbl;
                    retMyAddOrRem.p_LayID = LayID;
                    retMyAddOrRem.p_GridAdd = GridAdd;
                    retMyAddOrRem.p_GridRem = GridRem;
                    retMyAddOrRem.p_SingleGridSelection = MyLayout.HasSingleSelectionGrid(LayID);
                    retMyAddOrRem.p_Add = Mode == AddOrRemMode.TwoGrid_Add;
                    switch (Mode) {
                    case AddOrRemMode.TwoGrid_Add:
                    case AddOrRemMode.TwoGrid_Rem:
                        // Person layouts go through the state-change dialog with the key table.
                        // All other layouts run at once on the main form, with no worker,
                        // OnAddOrRem as the callback and the base table's current record as the
                        // base.
                        switch (LayID) {
                        case LayoutID.LockSys_Key_Person:
                        case LayoutID.Key_Person:
                        case LayoutID.Person_Key:
                            retMyAddOrRem.p_Mode = retMyAddOrRem.p_Add ? AddOrRemMode.AddKeyToPers : AddOrRemMode.RemoveKeyFromPers;
                            MyDlg_ChgState.ShowDlg_OutBack(retMyAddOrRem, MyTblMain.p_Key);
                            break;
                        default:
                            retMyAddOrRem.StartTwoGrid(Program.MainForm, null, BaseTbl.LoadRec_Current(), new AddOrRemCallback(retMyAddOrRem.OnAddOrRem));
                            break;
                        }
                        break;
                    default:
                        // Only the two two-grid modes are valid here; this empty exception is
                        // caught below and shown with its default message.
                        throw new Exception();
                    }
                } else {
                    MyPrivilege.ShowMsg();
                }
            } catch (Exception e) {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Default callback. The outputs are preset so that each row moves from one grid to the
        /// other and RecAdd is the row itself. Branches that return early (matrix crosses, suiting
        /// set on the base record, order/build links) write their change themselves and never queue
        /// the row. Branches that break only change fields in memory and queue the row for the
        /// block update.
        /// </summary>
        private void OnAddOrRem(MyRecB BaseRec, MyRecB Rec, MyList<MyGridRowBase> UpdList, out MyFldB[] UpdFlds, out bool AddToGrid, out MyRecB RecAdd, out bool RemoveFromGrid) {
            RecAdd = Rec;
            AddToGrid = true;
            RemoveFromGrid = true;
            UpdFlds = null;
            switch (p_LayID) {
            case LayoutID.LockSys_Key_Cyl_SideA:
            case LayoutID.LockSys_Key_Cyl_SideB:
            case LayoutID.LockSys_Cyl_Key_SideA:
            case LayoutID.LockSys_Cyl_Key_SideB:
            case LayoutID.LockSys_KeySuiting_CylSuiting:
            case LayoutID.LockSys_CylSuiting_KeySuiting:
            case LayoutID.Key_Cyl_SideA:
            case LayoutID.Key_Cyl_SideB:
            case LayoutID.Cyl_Key_SideA:
            case LayoutID.Cyl_Key_SideB: {
                // Cross layouts: find the key suiting and the cylinder suiting from whichever
                // record is the base and whichever is the row, then set or clear their crossing in
                // the lock system matrix.
                MyRecMain_Suiting KeyS = null;
                MyRecMain_Suiting CylS = null;
                switch (p_LayID) {
                case LayoutID.LockSys_CylSuiting_KeySuiting:
                    KeyS = Rec as MyRecMain_Suiting;
                    CylS = BaseRec as MyRecMain_Suiting;
                    break;
                case LayoutID.LockSys_KeySuiting_CylSuiting:
                    KeyS = BaseRec as MyRecMain_Suiting;
                    CylS = Rec as MyRecMain_Suiting;
                    break;
                case LayoutID.LockSys_Key_Cyl_SideA:
                case LayoutID.LockSys_Key_Cyl_SideB:
                case LayoutID.LockSys_Cyl_Key_SideA:
                case LayoutID.LockSys_Cyl_Key_SideB:
                case LayoutID.Key_Cyl_SideA:
                case LayoutID.Key_Cyl_SideB:
                case LayoutID.Cyl_Key_SideA:
                case LayoutID.Cyl_Key_SideB: {
                    // In the key/cylinder layouts the key and cylinder records are resolved first,
                    // and their suitings are read from them afterwards.
                    MyRecMain_Key k = null;
                    MyRecMain_Cyl r = null;
                    switch (p_LayID) {
                    case LayoutID.LockSys_Key_Cyl_SideA:
                    case LayoutID.LockSys_Key_Cyl_SideB:
                    case LayoutID.Key_Cyl_SideA:
                    case LayoutID.Key_Cyl_SideB:
                        k = BaseRec as MyRecMain_Key;
                        r = Rec as MyRecMain_Cyl;
                        break;
                    case LayoutID.LockSys_Cyl_Key_SideA:
                    case LayoutID.LockSys_Cyl_Key_SideB:
                    case LayoutID.Cyl_Key_SideA:
                    case LayoutID.Cyl_Key_SideB:
                        k = Rec as MyRecMain_Key;
                        r = BaseRec as MyRecMain_Cyl;
                        break;
                    default:
                        MyEnvironment.ShowDebugMsgBox();
                        return;
                    }
                    if (k != null && r != null) {
                        // The key suiting is always read from side A; only the cylinder side
                        // follows the layout. Example: for Cyl_Key_SideB the base is the cylinder
                        // and the row is the key, so the key's side A suiting is crossed with the
                        // cylinder's side B suiting.
                        KeyS = k.GetForeignRec_Suiting(RecFlag.SideA);
                        RecFlag reff;
                        switch (p_LayID) {
                        case LayoutID.LockSys_Key_Cyl_SideA:
                        case LayoutID.LockSys_Cyl_Key_SideA:
                        case LayoutID.Key_Cyl_SideA:
                        case LayoutID.Cyl_Key_SideA:
                            reff = RecFlag.SideA;
                            break;
                        case LayoutID.LockSys_Key_Cyl_SideB:
                        case LayoutID.LockSys_Cyl_Key_SideB:
                        case LayoutID.Key_Cyl_SideB:
                        case LayoutID.Cyl_Key_SideB:
                            reff = RecFlag.SideB;
                            break;
                        default:
                            MyEnvironment.ShowDebugMsgBox();
                            return;
                        }
                        CylS = r.GetForeignRec_Suiting(reff);
                    }
                } break;
                default:
                    MyEnvironment.ShowDebugMsgBox();
                    return;
                }
                // A cross is set only when both suitings exist and belong to the same lock system;
                // otherwise nothing is written. Cross_Set changes only the loaded matrix, which
                // StartTwoGrid saves later with Matrix_Save_All.
                if (KeyS != null && CylS != null && KeyS.p_LockSysID == CylS.p_LockSysID) {
                    MyLockSysMatrix Matrix = DbM_Cluster.M.Matrix_Load(KeyS.p_LockSysID);
                    if (Matrix != null) {
                        Matrix.Cross_Set(CylS, KeyS, p_Add);
                    } else {
                        MyEnvironment.ShowDebugMsgBox();
                    }
                }
            } return;
            // Moves the key into the current lock system or out of it (ID 0). The side A suiting
            // is cleared in both directions, so both fields are listed for the block update.
            case LayoutID.LockSys_Key_Assignment: {
                MyRecMain_Key Key = (MyRecMain_Key)Rec;
                if (p_Add) {
                    Key.p_LockSysID = MyTblMain.p_LockSys.p_CurrRecID;
                } else {
                    Key.p_LockSysID = 0;
                }
                Key.SetSuitingID(RecFlag.SideA, 0);
                UpdFlds = new MyFldB[] {
                    MyRecMain_Key.Fld_LockSys_ID,
                    MyRecMain_Key.Fld_Suiting_ID
                };
            } break;
            // Cylinders have two suiting sides, and both are cleared whenever the lock system
            // assignment changes.
            case LayoutID.LockSys_Cyl_Assignment: {
                MyRecMain_Cyl Cyl = (MyRecMain_Cyl)Rec;
                if (p_Add) {
                    Cyl.p_LockSysID = MyTblMain.p_LockSys.p_CurrRecID;
                } else {
                    Cyl.p_LockSysID = 0;
                }
                Cyl.SetSuitingID(RecFlag.SideA, 0);
                Cyl.SetSuitingID(RecFlag.SideB, 0);
                UpdFlds = new MyFldB[] {
                    MyRecMain_Cyl.Fld_LockSys_ID,
                    MyRecMain_Cyl.Fld_SuitingA_ID,
                    MyRecMain_Cyl.Fld_SuitingB_ID
                };
            } break;
            // Orders carry only the lock system ID, so only that field is updated.
            case LayoutID.LockSys_Order_Assignment: {
                MyRecMain_Order Ord = (MyRecMain_Order)Rec;
                if (p_Add) {
                    Ord.p_LockSysID = MyTblMain.p_LockSys.p_CurrRecID;
                } else {
                    Ord.p_LockSysID = 0;
                }
                UpdFlds = new MyFldB[] {
                    MyRecMain_Order.Fld_LockSys_ID
                };
            } break;
            // Adding a key to the base suiting also puts it into the current lock system. Removing
            // clears only the suiting and leaves the lock system ID unchanged.
            case LayoutID.LockSys_KeySuiting_Key: {
                MyRecMain_Key Key = (MyRecMain_Key)Rec;
                if (p_Add) {
                    Key.p_LockSysID = MyTblMain.p_LockSys.p_CurrRecID;
                    Key.SetSuitingID(RecFlag.SideA, BaseRec.p_ID);
                    UpdFlds = new MyFldB[] {
                        MyRecMain_Key.Fld_LockSys_ID,
                        MyRecMain_Key.Fld_Suiting_ID
                    };
                } else {
                    Key.SetSuitingID(RecFlag.SideA, 0);
                    UpdFlds = new MyFldB[] {
                        MyRecMain_Key.Fld_Suiting_ID
                    };
                }
            } break;
            // Adding is allowed only while side A is still empty, and removing only while side A
            // points at this base suiting. In either other case a debug message is shown and the
            // method returns before the record is changed or queued.
            case LayoutID.LockSys_CylSuiting_Cyl_SideA: {
                MyRecMain_Cyl Cyl = (MyRecMain_Cyl)Rec;
                if (p_Add) {
                    if (Cyl.GetSuitingID(RecFlag.SideA) == 0) {
                        Cyl.p_LockSysID = MyTblMain.p_LockSys.p_CurrRecID;
                        Cyl.SetSuitingID(RecFlag.SideA, BaseRec.p_ID);
                        UpdFlds = new MyFldB[] {
                            MyRecMain_Cyl.Fld_LockSys_ID,
                            MyRecMain_Cyl.Fld_SuitingA_ID
                        };
                    } else {
                        MyEnvironment.ShowDebugMsgBox("Should not be possible");
                        return;
                    }
                } else {
                    if (Cyl.GetSuitingID(RecFlag.SideA) == BaseRec.p_ID) {
                        Cyl.SetSuitingID(RecFlag.SideA, 0);
                        UpdFlds = new MyFldB[] {
                            MyRecMain_Cyl.Fld_SuitingA_ID
                        };
                    } else {
                        MyEnvironment.ShowDebugMsgBox("Should not be possible");
                        return;
                    }
                }
            } break;
            // Same rules as the side A branch, applied to side B and Fld_SuitingB_ID.
            case LayoutID.LockSys_CylSuiting_Cyl_SideB: {
                MyRecMain_Cyl Cyl = (MyRecMain_Cyl)Rec;
                if (p_Add) {
                    if (Cyl.GetSuitingID(RecFlag.SideB) == 0) {
                        Cyl.p_LockSysID = MyTblMain.p_LockSys.p_CurrRecID;
                        Cyl.SetSuitingID(RecFlag.SideB, BaseRec.p_ID);
                        UpdFlds = new MyFldB[] {
                            MyRecMain_Cyl.Fld_LockSys_ID,
                            MyRecMain_Cyl.Fld_SuitingB_ID
                        };
    } else {
                        MyEnvironment.ShowDebugMsgBox("Should not be possible");
                        return;
                    }
                } else {
                    if (Cyl.GetSuitingID(RecFlag.SideB) == BaseRec.p_ID) {
                        Cyl.SetSuitingID(RecFlag.SideB, 0);
                        UpdFlds = new MyFldB[] {
                            MyRecMain_Cyl.Fld_SuitingB_ID
                        };
                    } else {
                        MyEnvironment.ShowDebugMsgBox("Should not be possible");
                        return;
                    }
                }
            } break;
            // Here the base record is the key and the rows are suitings, so the base is written
            // directly with No_CleanUpSuiting and nothing is queued. With several rows selected,
            // each row overwrites the same side A field, so when adding, the last row's ID is what
            // remains.
            case LayoutID.LockSys_Key_KeySuiting:
            case LayoutID.Key_KeySuiting: {
                MyRecMain_Key Key = (MyRecMain_Key)BaseRec;
                Key.SetSuitingID(RecFlag.SideA, p_Add ? Rec.p_ID : 0);
                Key.UpdateRec(UpdFlag.No_CleanUpSuiting);
            } return;
            // Same pattern for a cylinder base: side A is set to the row's ID or cleared, and the
            // cylinder is saved at once.
            case LayoutID.LockSys_Cyl_CylSuiting_SideA:
            case LayoutID.Cyl_CylSuiting_SideA: {
                MyRecMain_Cyl Cyl = (MyRecMain_Cyl)BaseRec;
                Cyl.SetSuitingID(RecFlag.SideA, p_Add ? Rec.p_ID : 0);
                Cyl.UpdateRec(UpdFlag.No_CleanUpSuiting);
            } return;
            // Same pattern for side B of a cylinder base.
            case LayoutID.LockSys_Cyl_CylSuiting_SideB:
            case LayoutID.Cyl_CylSuiting_SideB: {
                MyRecMain_Cyl Cyl = (MyRecMain_Cyl)BaseRec;
                Cyl.SetSuitingID(RecFlag.SideB, p_Add ? Rec.p_ID : 0);
                Cyl.UpdateRec(UpdFlag.No_CleanUpSuiting);
            } return;
            // The link is stored on the base record as its foreign ID into the grid table. It is
            // saved immediately for each row, so as with the suiting layouts the last row
            // processed wins when adding.
            case LayoutID.LockSys_Key_Order:
            case LayoutID.LockSys_Cyl_Order:
            case LayoutID.LockSys_Cyl_Build:
            case LayoutID.Key_Order:
            case LayoutID.Cyl_Build:
            case LayoutID.Cyl_Order:
                BaseRec.SetForeignRecID(p_GridTbl, p_Add ? Rec.p_ID : 0);
                BaseRec.UpdateRec();
                return;
            // Generic case: the row's table must have a foreign field to the base table. If it has
            // none, nothing is written or queued, but the preset flags still move the row.
            default: {
                    MyTblB GridTbl = Rec.p_Tbl;
                    MyFldB GridFld = GridTbl.GetForeignFld(p_BaseTbl);
                    if (GridFld == null) {
                        return;
                    }
                    Rec.SetValue<int>(GridFld, p_Add ? BaseRec.p_ID : 0);
                    UpdFlds = new MyFldB[] {
                        GridFld
                    };
                } break;
            }
            // Only rows queued here reach BlockUpdate_ById in _StartTwoGrid; the cast requires the
            // record to be a grid row.
            UpdList.Add((MyGridRowBase)Rec);
        }

        /// <summary>
        /// Processes the rows in batches of step = clamp(count, 1, 150). For example, 400 rows
        /// flush at rows 150, 300 and 400, while 40 rows flush once, at the end. An empty list
        /// skips the loop, leaving only the final refresh.
        /// </summary>
        private void _StartTwoGrid(MyForm Form, MyForm_Worker Worker, MyRecB BaseRec, AddOrRemCallback Callback, MyList<MyGridRowBase> SelRows) {
            // Only the first added batch places and shows the cursor; after the first flush the
            // flags drop to selection only.
            MyGrid.SelFlag FlagsFirstRow = MyGrid.SelFlag.SetSel | MyGrid.SelFlag.SetCursor | MyGrid.SelFlag.ShowCursor;
            MyGrid.SelFlag Flags = MyGrid.SelFlag.SetSel;
            int idx = 0;
            int step = Math.Min(Math.Max(1, SelRows.Count), 150);
            using (MyList<MyGridRowBase> RemList = new MyList<MyGridRowBase>()) { // processed rows to remove
                using (MyList<MyGridRowBase> AddList = new MyList<MyGridRowBase>()) { // processed rows to Add
                    using (MyList<MyGridRowBase> UpdList = new MyList<MyGridRowBase>()) { // changed record
                        foreach (MyGridRowBase row in SelRows) {
                            idx++;
                            // done becomes true on the last row or when the worker is cancelled.
                            // Cancellation still flushes the current batch before the loop breaks,
                            // and the rows after it are left untouched.
                            bool done = idx == SelRows.Count || MyForm_Worker.IsCancellationPending(Worker);
                            bool bulk = idx % step == 0 || done;
                            if (Worker != null) {
                                Worker.p_ProgressText = MyCult.GetStr_Format(StrID.X_Of_Y, idx, SelRows.Count);
                                // With a worker, the progress text changes on every row, and a
                                // short pause is taken on the first row and on every 50th row.
                                if (idx == 1 || (idx % 50) == 0) {
                                    System.Threading.Thread.Sleep(5); // Some time, so the thread part can sync UI
                                }
                            }
                            bool AddToGrid = false;
                            bool RemoveFromGrid = false;
                            MyRecB RecAdd = null;
                            MyFldB[] UpdFlds = null;
                            // The out values are assigned inside the lambda passed to ThreadSave
                            // and read right after it returns, to decide the grid moves for this
                            // row.
                            Form.ThreadSave(() => Callback(BaseRec, (MyRecB)row, UpdList, out UpdFlds, out AddToGrid, out RecAdd, out RemoveFromGrid));
                            if (RemoveFromGrid) {
                                RemList.Add(row);
                            }
                            if (bulk) {
                                if (UpdList.Count > 0) {
                                    Form.ThreadSave(delegate {
                                        // One field list serves the whole batch, namely that of
                                        // the last row. In the explicit layout branches that list
                                        // depends only on the layout and p_Add, which stay fixed
                                        // for the run.
                                        DbM_Cluster.M.BlockUpdate_ById(UpdList, UpdFlds);
                                    });
                                    UpdList.Clear();
                                }
                                // Removed rows are deleted from the source grid before the same
                                // batch is added to the target grid.
                                Form.ThreadSave(delegate {
                                    p_GridRem.DeleteByRow(RemList);
                                    p_GridRem.Refresh();
                                });
                                RemList.Clear();
                            }
                            if (AddToGrid) {
                                AddList.Add((MyGridRowBase)RecAdd);
                            }
                            if (bulk) {
                                Form.ThreadSave(delegate {
                                    p_GridAdd.AddRow(AddList, FlagsFirstRow, Flags);
                                    p_GridAdd.Refresh();
                                });
                                AddList.Clear();
                                FlagsFirstRow = MyGrid.SelFlag.SetSel;
                            }
                            if (done) {
                                break;
                            }
                        }
                        Form.ThreadSave(delegate {
                            // In case there are no selected rows to remove or add:
                            p_GridRem.Refresh();
                            p_GridAdd.Refresh();
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Builds the secondary text from the flags. A "not changeable" heading is followed by one
        /// bullet for each blocking reason (E, virtual, protected record, protected matrix), then a
        /// separate note if the selection was expanded. The wait indicator is suspended while the
        /// modal dialog is open and resumed afterwards.
        /// </summary>
        private DialogResult ShowInfoDlg(MyForm_Wait wait, InfoDlgFlag flag, MessageBoxOpt opt) {
            String prim = MyCult.GetStr(StrID.Msg_Selection_Changed);
            String secn = String.Empty;
            if ((flag & (InfoDlgFlag.Has_E | InfoDlgFlag.Has_Virtual | InfoDlgFlag.Has_ProtectedRec | InfoDlgFlag.Has_ProtectedMatrix)) != 0) {
                secn += MyCult.GetStr_Format("{0}:\n", StrID.Msg_Not_Changeable);
                if ((flag & InfoDlgFlag.Has_E) == InfoDlgFlag.Has_E) {
                    secn += MyCult.GetStr_Format("  {0}  {1}\n", '•', StrID.Suiting_E_p);
                }
                if ((flag & InfoDlgFlag.Has_Virtual) == InfoDlgFlag.Has_Virtual) {
                    secn += MyCult.GetStr_Format("  {0}  {1}\n", '•', StrID.Virtual_Msg);
                }
                if ((flag & InfoDlgFlag.Has_ProtectedRec) == InfoDlgFlag.Has_ProtectedRec) {
                    secn += MyCult.GetStr_Format("  {0}  {1}\n", '•', StrID.Rec_Protected_p);
                }
                if ((flag & InfoDlgFlag.Has_ProtectedMatrix) == InfoDlgFlag.Has_ProtectedMatrix) {
                    secn += MyCult.GetStr_Format("  {0}  {1}\n", '•', StrID.MatrixProtected);
                }
                secn += "\n";
            }
            if ((flag & InfoDlgFlag.Has_Expanded) == InfoDlgFlag.Has_Expanded) {
                secn += MyCult.GetStr_Format("{0}:\n", StrID.Msg_Expanded);
                secn += MyCult.GetStr_Format("  {0}  {1}\n", '•', StrID.Msg_Expand_KeyOrCyl);
            }
            wait.Save_Suspend();
            DialogResult Result = MyDlg_MsgBox.ShowDlg_Info(Program.MainForm, prim, secn, opt);
            wait.Save_Resume();
            return Result;
        }

        /// <summary>
        /// Chooses which suiting side to read on the base record (rec_flag_base) and on the grid
        /// rows (rec_flag). Example: Cyl_Key_SideB reads side B of the base cylinder and side A of
        /// the keys, while Key_Cyl_SideB reads side A of the base key and side B of the cylinders.
        /// Any other layout throws.
        /// </summary>
        private MyList<MyGridRowBase> ExpandKeyCyl(MyRecMain_LockSys locksys, MyRecB base_rec, ref InfoDlgFlag flag, out RecFlag rec_flag_base, out RecFlag rec_flag) {
            rec_flag_base = RecFlag.None;
            rec_flag = RecFlag.None;
            switch (p_LayID) {
            case LayoutID.LockSys_Key_Cyl_SideA:
            case LayoutID.LockSys_Cyl_Key_SideA:
            case LayoutID.Key_Cyl_SideA:
            case LayoutID.Cyl_Key_SideA:
                rec_flag_base = RecFlag.SideA;
                rec_flag = RecFlag.SideA;
                break;
            case LayoutID.LockSys_Cyl_Key_SideB:
            case LayoutID.Cyl_Key_SideB:
                rec_flag_base = RecFlag.SideB;
                rec_flag = RecFlag.SideA;
                break;
            case LayoutID.LockSys_Key_Cyl_SideB:
            case LayoutID.Key_Cyl_SideB:
                rec_flag_base = RecFlag.SideA;
                rec_flag = RecFlag.SideB;
                break;
            default:
                throw new Exception(String.Format("case not handled: {0}", p_LayID));
            }

            // Fld is the suiting field on the grid rows' side, taken from the key or cylinder
            // record type that the grid lists.
            MyFldB Fld;
            switch (p_LayID) {
            case LayoutID.LockSys_Cyl_Key_SideA:
            case LayoutID.LockSys_Cyl_Key_SideB:
            case LayoutID.Cyl_Key_SideA:
            case LayoutID.Cyl_Key_SideB:
                Fld = MyRecMain_Key.GetSuitingFld(rec_flag);
                break;
            case LayoutID.LockSys_Key_Cyl_SideA:
            case LayoutID.LockSys_Key_Cyl_SideB:
            case LayoutID.Key_Cyl_SideA:
            case LayoutID.Key_Cyl_SideB:
                Fld = MyRecMain_Cyl.GetSuitingFld(rec_flag);
                break;
            default:
                throw new Exception(String.Format("case not handled: {0}", p_LayID));
            }
            IMyRecMain_KeyOrCyl KeyCyl_Base = (IMyRecMain_KeyOrCyl)base_rec;

            MyList<MyGridRowBase> retList = new MyList<MyGridRowBase>();
            // The suiting IDs of the selected rows are collected (duplicates collapse in the hash
            // set), and the IDs returned for them are loaded. Unselected rows whose ID is in that
            // set become selected and raise Has_Expanded. The result is every row that is selected
            // after this step.
            using (MyList<MyGridRowBase> All = p_GridRem.GetAll()) {
                using (MyHashSet<int> Selected = new MyHashSet<int>()) {
                    foreach (IMyRecMain_KeyOrCyl row in All.Where(x => x.p_IsRowSelected)) {
                        Selected.TryAdd(row.GetSuitingID(rec_flag));
                    }
                    using (MyHashSet<int> hashOfKeyOrCyl = DbM_Cluster.M.LoadHash_Expanded_KeyOrCylID_BySuitingID(p_GridTbl, Selected, Fld, null)) {
                        foreach (MyGridRowBase row in All) {
                            if (!row.p_IsRowSelected && hashOfKeyOrCyl.Contains(((IMyRecMain_KeyOrCyl)row).p_ID)) {
                                row.SetRowSelect(p_GridRem);
                                flag |= InfoDlgFlag.Has_Expanded;
                            }
                            if (row.p_IsRowSelected) {
                                retList.Add(row);
                            }
                        }
                    }
                }
            }
            return retList;
        }

        /// <summary>
        /// Returns the rows whose cross may change, and deselects every rejected row in p_GridRem
        /// so that the grid shows what will be processed. flag collects the reasons for rejection.
        /// A base record without a lock system throws, and StartTwoGrid shows that as a warning.
        /// </summary>
        private MyList<MyGridRowBase> FilterForCrossChange(MyRecB rec_base, out InfoDlgFlag flag) {
            flag = InfoDlgFlag.None;
            MyList<MyGridRowBase> retList = new MyList<MyGridRowBase>();
            MyRecMain_LockSys locksys = rec_base.GetForeignRec(MyTblMain.p_LockSys) as MyRecMain_LockSys;
            if (locksys == null) {
                throw new Exception("locksys not defined");
            }
            // The matrix counts as protected unless the cache holds an item for this lock system.
            // Without a cache entry, every row is rejected with Has_ProtectedMatrix.
            bool Matrix_Protected = true;
            if (MyLockSys_Cache.TryGet(locksys, out MyLockSys_CacheItem locksys_item)) {
                Matrix_Protected = locksys_item.m_locksysState.p_Matrix_Protected;
            }
            RecFlag rec_flag_base = RecFlag.None;
            RecFlag rec_flag = RecFlag.None;
            // Key or cylinder grids use the expanded selection; suiting grids use the plain
            // selection, with the records themselves as the suitings.
            using (MyList<MyGridRowBase> All = p_GridTbl.p_IsKeyOrCyl ? ExpandKeyCyl(locksys, rec_base, ref flag, out rec_flag_base, out rec_flag) : p_GridRem.GetSelected()) {
                foreach (MyGridRowBase MyGridRowBase_Rec in All) {
                    MyRecMain_Suiting base_suit, rec_suit;
                    if (p_GridTbl.p_IsKeyOrCyl) {
                        base_suit = ((IMyRecMain_KeyOrCyl)rec_base).GetForeignRec_Suiting(rec_flag_base);
                        rec_suit = ((IMyRecMain_KeyOrCyl)MyGridRowBase_Rec).GetForeignRec_Suiting(rec_flag);
                    } else {
                        base_suit = (MyRecMain_Suiting)rec_base;
                        rec_suit = (MyRecMain_Suiting)MyGridRowBase_Rec;
                    }
                    // A row for which either suiting is missing is deselected and skipped without
                    // setting any flag.
                    if (base_suit == null || rec_suit == null) {
                        MyGridRowBase_Rec.RemRowSelect(p_GridRem);
                        continue;
                    }
                    // Each check below can only reject; a row is kept only if none of them fires.
                    bool add = true;
                    // A row whose suiting is the same E suiting as the base's is rejected.
                    if (base_suit.p_IsE && base_suit.p_ID == rec_suit.p_ID) {
                        flag |= InfoDlgFlag.Has_E;
                        add = false;
                    }
                    // For Undefined and Stu planning, MyStu decides virtual and protected crosses.
                    // For master key and GeoMK planning, a cross is rejected only when both
                    // suitings are protected records. Any other planning type shows a debug
                    // message but does not reject.
                    switch (locksys.p_PlanningType) {
                    case StuPlanningType.Undefined:
                    case StuPlanningType.Stu:
                        MyStu.VirtualAndProtectedCrossInfo(base_suit, rec_suit, out bool Virtual, out bool Protected);
                        if (Virtual) {
                            flag |= InfoDlgFlag.Has_Virtual;
                            add = false;
                        }
                        if (Protected) {
                            flag |= InfoDlgFlag.Has_ProtectedRec;
                            add = false;
                        }
                        break;
                    case StuPlanningType.MasterKeySystem:
                    case StuPlanningType.GeoMK:
                        if (IsProtected_Rec(base_suit) && IsProtected_Rec(rec_suit)) {
                            flag |= InfoDlgFlag.Has_ProtectedRec;
                            add = false;
                        }
                        break;
                    default:
                        MyEnvironment.ShowDebugMsgBox();
                        break;
                    }
                    if (Matrix_Protected) {
                        flag |= InfoDlgFlag.Has_ProtectedMatrix;
                        add = false;
                    }
                    if (add) {
                        retList.Add(MyGridRowBase_Rec);
                    } else {
                        MyGridRowBase_Rec.RemRowSelect(p_GridRem);
                    }
                }
            }
            return retList;
        }

        /// <summary>
        /// Off the UI thread (InvokeRequired), only person layouts are accepted, and they use the
        /// plain selection; anything else throws. On the UI thread, cross layouts are filtered
        /// first, and other layouts process the selection as it is.
        /// </summary>
        public void StartTwoGrid(MyForm Form, MyForm_Worker Worker, MyRecB rec_base, AddOrRemCallback Callback) {
            try {
                if (Form.InvokeRequired) {
                    switch (p_LayID) {
                    case LayoutID.LockSys_Key_Person:
                    case LayoutID.Key_Person:
                    case LayoutID.Person_Key:
                        using (MyList<MyGridRowBase> SelRows = p_GridRem.GetSelected()) {
                            _StartTwoGrid(Form, Worker, rec_base, Callback, SelRows);
                        }
                        break;
                    default:
                        throw new Exception("Background Process not possible");
                    }
                } else {
                    switch (p_LayID) {
                    case LayoutID.LockSys_Key_Cyl_SideA:
                    case LayoutID.LockSys_Key_Cyl_SideB:
                    case LayoutID.LockSys_Cyl_Key_SideA:
                    case LayoutID.LockSys_Cyl_Key_SideB:
                    case LayoutID.LockSys_KeySuiting_CylSuiting:
                    case LayoutID.LockSys_CylSuiting_KeySuiting:
                    case LayoutID.Key_Cyl_SideA:
                    case LayoutID.Key_Cyl_SideB:
                    case LayoutID.Cyl_Key_SideA:
                    case LayoutID.Cyl_Key_SideB:
                        using (MyForm_Wait wait = Program.MainForm.NewWait(250, MyCult.GetStr_Dots(StrID.Processing))) {
                            InfoDlgFlag flag;
                            using (MyList<MyGridRowBase> SelRows = FilterForCrossChange(rec_base, out flag)) {
                                // The dialog appears only when some reason was flagged. When no
                                // row survived it offers only Ok, otherwise Ok/Cancel; any result
                                // other than OK stops before any change is made.
                                if (flag != InfoDlgFlag.None) {
                                    DialogResult result = ShowInfoDlg(wait, flag, SelRows.Count == 0 ? MessageBoxOpt.Ok : MessageBoxOpt.OkCancel);
                                    if (result != DialogResult.OK) {
                                        return;
                                    }
                                }
                                _StartTwoGrid(Form, Worker, rec_base, Callback, SelRows);
                                // Crosses set by OnAddOrRem exist only in the loaded matrices and
                                // bypass UpdList, so they are saved here once the loop has
                                // finished.
                                DbM_Cluster.M.Matrix_Save_All();
                            }
                        }
                        break;
                    default:
                        using (Program.MainForm.NewWait(250, MyCult.GetStr_Dots(StrID.Processing))) {
                            using (MyList<MyGridRowBase> SelRows = p_GridRem.GetSelected()) {
                                _StartTwoGrid(Form, Worker, rec_base, Callback, SelRows);
                            }
                        }
                        break;
                    }
                }
            } catch (Exception e) {
                // Any exception from filtering, processing or the person-layout check is shown as
                // a warning on the main form rather than passed to the caller.
                MyDlg_MsgBox.ShowDlg_Warning(Program.MainForm, e.Message);
            }
        }
    }
}
