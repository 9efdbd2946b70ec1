/*
 * Works out which suiting assignments, deletions and new entries the current selections in the
 * active grid, grid2 and grid3 allow, and carries the assignments out. The caller fills the public
 * input fields and then calls Init. Init sets the record side in m_flag and builds m_list_assign,
 * m_list_delete2 and m_list_new2 through the GetList_* methods chosen by m_type. Those lists drive
 * the toolstrip button states, the tooltips, the image from CreateImage, and Assign, which writes
 * each assign text into the active mask or straight into the records. Load_Grid2/Load_Grid3 and
 * Sel_Grid2/Sel_Grid3 fill grid2 and grid3 and place their selection, using the object in m_tuTemp
 * to find a matching row when synchronised suiting is on.
 */
using CommonClasses;
using CommonControls;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace KeyMagic.Sources
{
    /// <summary>
    /// Holds one snapshot of the selection state. The input fields must all be assigned before
    /// Init, because Init and every GetList_* method read them without null checks.
    /// </summary>
    public class MyStatusInfo
    {
        //=== 以下は、呼び出し側で代入. ===

        public StatusType m_type;

        /// <summary>
        /// Read only by ToolStripBtn_Assign_Enabled, and only when m_type is New_ByBtn.
        /// </summary>
        public UserControls.StructItemID m_TreeView_ItemID;

        /// <summary>
        /// Supplies the row2 candidates: the sources for assignment, the rows for deletion and the
        /// neighbours for a new entry. Sel_Grid2 and Load_Grid2 position and reload it.
        /// </summary>
        public MyGrid m_grid2;

        /// <summary>
        /// Supplies row3 candidates by row, and for key suiting also the selected YNK-index column
        /// that GetYnIndex reads.
        /// </summary>
        public MyGrid m_grid3;

        /// <summary>
        /// Shared context: the active grid, table and mask, the m_stu_yn definition and the cached
        /// columns and row comparer. Every member below reads it.
        /// </summary>
        public MyCtrlData_Struct Data;

        /// <summary>
        /// Init uses Item1 as the record side when exactly one active row is selected.
        /// TryHasAnyElec uses Item2 for a single target. Sel_Grid2 and Sel_Grid3 use Item3 as the
        /// reference object for the row they select.
        /// </summary>
        public Tuple<DataBase.RecFlag, MyKeyOrCylTypeInfo, MyStuObj> m_tuTemp; // (m_flag, m_key_or_cyl_type_info, m_stu_temp_obj)

        //=== 以下は、メソッド GetList_Assign(Delete2|New2|New3) で代入 ===

        public MyList<MyAssignElem> m_list_assign;

        /// <summary>
        /// Set only for Grid2. It is null unless every selected grid2 row passes the checks in
        /// GetList_Delete2.
        /// </summary>
        public MyList<MyGridRowBase> m_list_delete2;

        /// <summary>
        /// Each tuple is (insert position in grid2, candidate row). GetList_New2 builds at most one
        /// entry.
        /// </summary>
        public MyList<Tuple<int, MyGridRow_Stu>> m_list_new2;

        /// <summary>
        /// Shortcut to Data.m_stu_yn, so Data must be set before any member that reads it.
        /// </summary>
        public MyStu_YN m_stu_yn { get { return Data.m_stu_yn; } }

        /// <summary>
        /// Both null and empty count as nothing to assign.
        /// </summary>
        public bool ListValid_Assign
        {
            get
            {
                return m_list_assign != null && m_list_assign.Count > 0;
            }
        }

        public bool ListValid_Delete2
        {
            get
            {
                return m_list_delete2 != null && m_list_delete2.Count > 0;
            }
        }

        /// <summary>
        /// Requires exactly one entry, which is the only non-null shape GetList_New2 produces.
        /// </summary>
        public bool ListValid_New2
        {
            get
            {
                return m_list_new2 != null && m_list_new2.Count == 1;
            }
        }

        /// <summary>
        /// For New_ByBtn the tree item can override the list: error items always disable the button
        /// and electronic items always enable it, even when no list was built. Every other item,
        /// and every other m_type, depends on the assignment list alone.
        /// </summary>
        public bool ToolStripBtn_Assign_Enabled
        {
            get
            {
                StatusType type = m_type;
                if (type == StatusType.New_ByBtn)
                {
                    switch (m_TreeView_ItemID)
                    {
                        case UserControls.StructItemID.Key_Error:
                        case UserControls.StructItemID.Cyl_Error:
                            return false;
                        case UserControls.StructItemID.Key_Elec:
                        case UserControls.StructItemID.Cyl_Elec:
                            return true;
                        default:
                            return ListValid_Assign;
                    }
                }
                return ListValid_Assign;
            }
        }

        public bool ToolStripBtn_Delete2_Enabled
        {
            get
            {
                return ListValid_Delete2;
            }
        }

        public bool ToolStripBtn_New2_Enabled
        {
            get
            {
                return ListValid_New2;
            }
        }

        /// <summary>
        /// Leaves every field at its default; nothing is usable until the inputs are assigned and
        /// Init has run.
        /// </summary>
        public MyStatusInfo()
        {
        }

        // フラグをセット.
        DataBase.RecFlag m_flag;

        /// <summary>
        /// Must run after the inputs are set and before the button properties, tooltips,
        /// CreateImage or Assign are used. The side is set first because FixRow2, FixRow3,
        /// TryHasAnyElec and the GetList_Assign* methods read each record's suiting cell through
        /// m_flag. A double-click new always uses SideA. Otherwise Item1 of m_tuTemp is used when
        /// exactly one active row is selected, and SideA is used for multiple or no selections.
        /// </summary>
        public void Init()
        {
            if (m_type == StatusType.New_ByDblClick) m_flag = DataBase.RecFlag.SideA;
            else if (Data.GridActive.p_SelectedCount == 1) m_flag = m_tuTemp.Item1;
            else m_flag = DataBase.RecFlag.SideA;

            // Lists not produced for a mode are set to null so that lists left over from an
            // earlier Init no longer enable buttons.
            switch (m_type)
            {
                case StatusType.Grid2:
                    m_list_assign = GetList_Assign2();
                    m_list_delete2 = GetList_Delete2();
                    m_list_new2 = GetList_New2();
                    break;
                case StatusType.Grid3:
                    m_list_assign = GetList_Assign3();
                    m_list_delete2 = null;
                    m_list_new2 = null;
                    break;
                case StatusType.Grid4:
                    m_list_assign = GetList_Assign4();
                    m_list_delete2 = null;
                    m_list_new2 = null;
                    break;
                case StatusType.New_ByBtn:
                case StatusType.New_ByDblClick:
                    m_list_assign = GetList_New1();
                    m_list_delete2 = null;
                    m_list_new2 = null;
                    break;
                // For an unknown mode a debug message box is shown and all three lists are
                // cleared.
                default:
                    MyEnvironment.ShowDebugMsgBox();
                    m_list_assign = null;
                    m_list_delete2 = null;
                    m_list_new2 = null;
                    break;
            }
        }

        // ---- (1) Grid2 に設定する列データ ----

        public MyList<MyGridColumnBase> GetGrid2_Col()
        {
            // Electronic and error items get no grid2 columns. For any other item the cached
            // suiting column set of the active table is used: a key table gets the key suiting
            // columns and a cylinder table gets the cylinder suiting columns.
            bool flag;
            switch (Data.ItemIDActive)
            {
                case UserControls.StructItemID.Key_Elec:
                case UserControls.StructItemID.Cyl_Elec:
                case UserControls.StructItemID.Key_Error:
                case UserControls.StructItemID.Cyl_Error:
                    flag = false;
                    break;
                default:
                    flag = true;
                    break;
            }
            if (flag)
            {
                switch (Data.TblActive.p_TblID)
                {
                    case DataBase.TblID_Main.Key:
                        return Data.m_cache.m_list_keysuiting_col2;
                    case DataBase.TblID_Main.Cyl:
                        return Data.m_cache.m_list_cylsuiting_col2;
                    default:
                        MyEnvironment.ShowDebugMsgBox();
                        break;
                }
            }
            // Also reached after the debug message for an unknown table, so the grid always
            // receives a list.
            return new MyList<MyGridColumnBase>();
        }

        /// <summary>
        /// Chooses the grid2 row to select. With synchronised suiting, a temporary row is built
        /// from m_tuTemp.Item3 and looked up with the cache row comparer, so grid2 rows must be
        /// sorted by that comparer for the binary search to work. Without synchronisation, a single
        /// existing selection is kept (index -1 is not a row index, so the grid only scrolls) and
        /// anything else selects row 0.
        /// </summary>
        public void Sel_Grid2()
        {
            int index;
            if (Data.m_cache.m_locksysState.p_SynchSuiting)
            {
                // Without a reference object the first row is taken.
                if (m_tuTemp.Item3 == null) index = 0;
                else
                {
                    MyGridRow_Stu r = new MyGridRow_Stu(Data, Data.m_stu_yn.New_CellInfo(m_tuTemp.Item3, StuCellInfoParamFlag.None)); // 一時的な作成.
                    // If the one selected row already equals the reference, the selection stays
                    // and the grid only scrolls to it.
                    if (m_grid2.p_SelectedCount == 1)
                    {
                        MyGridRow_Stu curr = m_grid2.p_FirstSelected as MyGridRow_Stu;
                        if (curr != null && 0 == Data.m_cache.m_row_comparer.Compare(r, curr))
                        {
                            m_grid2.MoveFirstSelIntoView();
                            return;
                        }
                    }
                    index = m_grid2.p_Data.p_Rows.BinarySearch(r, Data.m_cache.m_row_comparer);
                    // A not-found or out-of-range search result falls back to row 0.
                    if (!m_grid2.IsRowIndex(index)) index = 0;
                }
            }
            else if (m_grid2.p_SelectedCount == 1) index = -1;
            else index = 0;

            // When row 0 is chosen but grid2 has no rows, IsRowIndex fails and only the existing
            // selection is scrolled into view.
            if (m_grid2.IsRowIndex(index)) m_grid2.SelectByRowIndex(index);
            else m_grid2.MoveFirstSelIntoView();
        }

        public void Load_Grid2()
        {
            // A null result means grid2 keeps its rows, so only the selection is re-synchronised.
            // A list, even an empty one, reloads the grid with freshly chosen columns and no line
            // numbers.
            MyList<MyGridRowBase> rows = Data.Qry_Grid2();
            if (rows != null)
            {
                MyGridData grid_data = new MyGridData(rows, GetGrid2_Col());
                m_grid2.QuickLoad(grid_data, GridFlag.NoLineNumber);
            }
            else Sel_Grid2();
        }

        // ---- (2) Grid3 に設定する列データ ----

        public MyList<MyGridColumnBase> GetGrid3_Col()
        {
            // Decides whether grid3 gets columns from the other side's suiting set: a key table
            // shows cylinder suiting columns and a cylinder table shows key suiting columns. For a
            // key table, electronic items get none. Other items get columns only when ES
            // information exists and the active fixed-object list contains a free-key type. For a
            // cylinder table, error items get none and other items get columns whenever any YNK
            // information exists.
            bool flag = false;
            switch (Data.TblActive.p_TblID)
            {
                case DataBase.TblID_Main.Key:
                    {
                        UserControls.StructItemID id = Data.ItemIDActive;
                        switch (id)
                        {
                            case UserControls.StructItemID.Key_Elec:
                            case UserControls.StructItemID.Cyl_Elec:
                                flag = false;
                                break;
                            default:
                                // With ES information present but no free-key object type, flag
                                // keeps its initial false.
                                if (!m_stu_yn.HasAny_ES) { flag = false; }
                                else if (Data.ListObjFixActive.Any(x => x.m_Type == StuObjType.Key_Stu_Free)) flag = true;
                                break;
                        }
                        break;
                    }
                case DataBase.TblID_Main.Cyl:
                    {
                        UserControls.StructItemID id = Data.ItemIDActive;
                        switch (id)
                        {
                            case UserControls.StructItemID.Key_Error:
                            case UserControls.StructItemID.Cyl_Error:
                                flag = false;
                                break;
                            default:
                                flag = m_stu_yn.HasAny_YNK;
                                break;
                        }
                        break;
                    }
                default:
                    MyEnvironment.ShowDebugMsgBox();
                    break;
            }
            if (flag)
            {
                switch (Data.TblActive.p_TblID)
                {
                    case DataBase.TblID_Main.Key:
                        return Data.m_cache.m_list_cylsuiting_col3;
                    case DataBase.TblID_Main.Cyl:
                        return Data.m_cache.m_list_keysuiting_col3;
                    default:
                        MyEnvironment.ShowDebugMsgBox();
                        break;
                }
            }
            return new MyList<MyGridColumnBase>();
        }

        /// <summary>
        /// Placement depends on the other suiting table. For key suiting, grid3 selection is by
        /// column: the YNK-index column matching the reference index is flagged Selected. For
        /// cylinder suiting it is by row, in the same way as Sel_Grid2.
        /// </summary>
        public void Sel_Grid3()
        {
            switch (Data.TblSuitingActiveOther.p_TblID)
            {
                case DataBase.TblID_Main.KeySuiting:
                    {
                        // Nothing is changed when grid3 is empty or no YNK information exists.
                        if (m_grid3.p_Data.p_Rows.Count == 0 || !m_stu_yn.HasAny_YNK) return;

                        // YN, ESYN and ESYN_GHD reference objects keep index 0. Any other type
                        // reads its YNK index element. With no reference object the index stays 0.
                        long ynk_index = 0; // Free の場合 YnIndex なしで Key_Stu_YN を扱う時用.
                        if (m_tuTemp.Item3 != null)
                        {
                            switch (m_tuTemp.Item3.m_Fix.m_Type)
                            {
                                case StuObjType.Key_Stu_YN:
                                case StuObjType.Key_Stu_ESYN:
                                case StuObjType.Key_Stu_ESYN_GHD:
                                    break;
                                default:
                                    ynk_index = m_tuTemp.Item3.GetValue_Long(StuElemType.Elem_YNK_Index);
                                    break;
                            }
                        }

                        // Column flags are changed only under synchronised suiting; otherwise the
                        // current column selection stays as it is.
                        if (Data.m_cache.m_locksysState.p_SynchSuiting)
                        {
                            // The typed foreach casts every grid3 column to MyGridCol_StuNew, so
                            // grid3 may hold only that column type here.
                            foreach (MyGridCol_StuNew c in m_grid3.p_Columns)
                            {
                                if (c.m_Fld.p_FldID == DataBase.FldID_Main.NoTbl_Stu_YNK_Index)
                                {
                                    // The index must lie in [0, Cnt_YNK_Index). With a count of 4
                                    // and an index of 5, every YNK column loses Selected, and
                                    // GetYnIndex later falls back to 0.
                                    if (0 <= ynk_index && ynk_index < Data.m_stu_yn.Cnt_YNK_Index && c.m_YNK_Index == ynk_index)
                                    {
                                        c.p_Flags |= GridColumnFlag.Selected;
                                    }
                                    else c.p_Flags &= ~GridColumnFlag.Selected;
                                }
                            }
                        }
                        break;
                    }
                case DataBase.TblID_Main.CylSuiting:
                    {
                        // Nothing is selected when grid3 is empty or no ES information exists.
                        if (m_grid3.p_Data.p_Rows.Count == 0 || !m_stu_yn.HasAny_ES) return;

                        MyGridRow_Stu SelRow1 = (m_grid2.p_FirstSelected as MyGridRow_Stu); // 選択セルの位置.
                        // The first grid3 row stands for the object type of all grid3 rows.
                        MyGridRow_Stu ActiveRow = m_grid3.p_Data.p_Rows[0] as MyGridRow_Stu;

                        // アクティブCyl と選択セルのオブジェクトタイプが異なっていたら return.
                        if (SelRow1 == null || ActiveRow == null || !Data.m_stu_yn.m_Dict_Info[DataBase.TblID_Main.CylSuiting].TryGetValue(ActiveRow.m_obj.m_Fix.m_Type, out MyStuObjFix temp_objfix)) return;

                        // Default reference values: HG comes from the selected grid2 row when HG
                        // is in use and is otherwise 0; G is -1 when G is in use and otherwise 0;
                        // ES is -1. G and ES are replaced by m_tuTemp's values only when its
                        // cylinder suiting equals the selected grid2 row's suiting.
                        long ht = Data.m_stu_yn.Has_HG ? (SelRow1.m_obj.GetValue_Long(StuElemType.Elem_HG)) : 0;
                        long g = Data.m_stu_yn.Has_G ? -1 : 0;
                        long ynes = -1;

                        if (m_tuTemp.Item3 != null)
                        {
                            MyCont_Struct.FromStuObj(m_tuTemp.Item3, out MyCont_Struct sel1_suiting, out MyCont_Struct sel2_suiting);
                            if (sel1_suiting.Equals(SelRow1.m_struct_suiting))
                            { // アクティブCyl(Grid3)と選択セル(Grid2)のシリンダー・スーティングが一致していたら.
                                g = m_tuTemp.Item3.GetValue_Long(StuElemType.Elem_G);
                                ynes = m_tuTemp.Item3.GetValue_Long(StuElemType.Elem_YNK_or_ES); // Free の場合 YnesIndexなしで Cyl_Stu_ES_GHS を扱う時用.
                            }
                        }

                        MyStuObj temp_obj = null;
                        // Each type receives only the elements it has: ES_G takes HG, G and ES;
                        // ES_HG takes HG and ES; ES_GHS takes ES only. An unknown type leaves
                        // temp_obj null.
                        switch (temp_objfix.m_Type)
                        {
                            case StuObjType.Cyl_Stu_ES_G:
                                temp_obj = temp_objfix.NewObj(StuElemType.Elem_HG, ht, StuElemType.Elem_G, g, StuElemType.Elem_YNK_or_ES, ynes);
                                break;
                            case StuObjType.Cyl_Stu_ES_HG:
                                temp_obj = temp_objfix.NewObj(StuElemType.Elem_HG, ht, StuElemType.Elem_YNK_or_ES, ynes);
                                break;
                            case StuObjType.Cyl_Stu_ES_GHS:
                                temp_obj = temp_objfix.NewObj(StuElemType.Elem_YNK_or_ES, ynes);
                                break;
                            default:
                                MyEnvironment.ShowDebugMsgBox();
                                break;
                        }
                        // Stays -1 unless the synchronised search finds a row.
                        int r_find = -1;

                        if (Data.m_cache.m_locksysState.p_SynchSuiting)
                        {
                            if (temp_obj != null)
                            {
                                MyGridRow_Stu temp_row = new MyGridRow_Stu(Data, Data.m_stu_yn.New_CellInfo(temp_obj, StuCellInfoParamFlag.None)); // 一時的な作成.
                                // If the one selected grid3 row already equals the reference, the
                                // grid only scrolls to it.
                                if (m_grid3.p_SelectedCount == 1)
                                {
                                    MyGridRow_Stu curr = m_grid3.p_FirstSelected as MyGridRow_Stu;
                                    if (curr != null && 0 == Data.m_cache.m_row_comparer.Compare(temp_row, curr))
                                    {
                                        m_grid3.MoveFirstSelIntoView();
                                        return;
                                    }
                                }
                                r_find = m_grid3.p_Data.p_Rows.BinarySearch(temp_row, Data.m_cache.m_row_comparer);
                            }
                        }
                        else if (!m_grid3.IsRowIndex(r_find) && m_grid3.p_SelectedCount == 1) return;

                        // A failed search, a null temp_obj or an unsynchronised grid with no
                        // single selection all select row 0.
                        m_grid3.SelectByRowIndex(m_grid3.IsRowIndex(r_find) ? r_find : 0);
                        break;
                    }
                default:
                    MyEnvironment.ShowDebugMsgBox();
                    break;
            }
        }

        public void Load_Grid3()
        {
            // Grid3 contents depend on the first selected grid2 object, which is null when grid2
            // has no selection.
            MyStuObj stu_selected2 = m_grid2.GetFirstSelectedAs<MyGridRow_Stu>()?.m_obj;

            MyList<MyGridRowBase> rows = Data.Qry_Grid3(stu_selected2);
            if (rows != null)
            {
                // An empty result is loaded with no columns instead of the suiting columns.
                MyList<MyGridColumnBase> cols = (rows.Count == 0) ? new MyList<MyGridColumnBase>() : GetGrid3_Col();
                MyGridData grid_data = new MyGridData(rows, cols);
                GridFlag flags = GridFlag.NoLineNumber;
                // A cylinder active table also gets a gray first column and double cell borders.
                if (Data.TblActive.p_TblID == DataBase.TblID_Main.Cyl) flags |= GridFlag.Col1_GrayBackColor | GridFlag.CellDoubleBorder;
                m_grid3.QuickLoad(grid_data, flags);
            }
            else Sel_Grid3();
        }

        /// <summary>
        /// Returns the YNK index of the first YNK-index column flagged Selected, which Sel_Grid3
        /// sets. It returns 0 when there are no columns or none is flagged. Like Sel_Grid3, it
        /// needs every column to be a MyGridCol_StuNew.
        /// </summary>
        private long GetYnIndex()
        {
            if (m_grid3.p_Columns != null)
            {
                foreach (MyGridCol_StuNew c in m_grid3.p_Columns)
                {
                    if (c.m_Fld.p_FldID == DataBase.FldID_Main.NoTbl_Stu_YNK_Index && c.GetFlag(GridColumnFlag.Selected))
                    {
                        return c.m_YNK_Index;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Resolves the grid2 row for one assignment. A given MyGridRow_Stu is used as it is. In
        /// Grid3 mode, a row is built from the target record's own suiting cell on side m_flag when
        /// that cell is valid. Otherwise the first selected grid2 row is used, which can be null.
        /// </summary>
        private MyGridRow_Stu FixRow2(MyGridRowBase row1, MyGridRowBase row2_base)
        {
            MyGridRow_Stu row2 = row2_base as MyGridRow_Stu; // grid2 に選択行が無い時に nullになる.
            if (row2 == null)
            {
                if (m_type == StatusType.Grid3)
                {
                    if (row1 == null) return null;
                    // Active grid rows must implement IMyRecMain_KeyOrCyl, or this cast throws.
                    DataBase.IMyRecMain_KeyOrCyl rec = (DataBase.IMyRecMain_KeyOrCyl)row1;
                    MyStuCellInfoParam temp_param = rec.GetCellInfo_Stu(m_flag).ParamAs<MyStuCellInfoParam>();
                    if (temp_param.m_ValidCode == StuValidCode.Valid && temp_param.m_Obj != null)
                    {
                        return new MyGridRow_Stu(Data, m_stu_yn.New_CellInfo(temp_param.m_Obj, temp_param.m_Flag));
                    }
                }
                // Also reached in Grid3 mode when the record's own cell is invalid or empty.
                row2 = m_grid2.p_FirstSelected as MyGridRow_Stu;
            }
            return row2;
        }

        /// <summary>
        /// Resolves the grid3 counterpart for one assignment. A null row2 ends the match. An
        /// explicit grid3 row wins. In Grid2 mode a row is built from the target record's own valid
        /// suiting cell. Otherwise a row may be made for the other suiting table.
        /// </summary>
        private MyGridRow_Stu FixRow3(MyGridRowBase row1, MyGridRowBase row2_base, MyGridRowBase row3_base)
        {
            MyGridRow_Stu row2 = row2_base as MyGridRow_Stu;
            if (row2 == null)
            {   // grid2 に行が無い時は、以降マッチング不能.
                return null;
            }

            MyGridRow_Stu row3 = row3_base as MyGridRow_Stu; // grid3 に選択行が無い時に nullになる.
            if (row3 != null)
            {
                return row3;
            }

            if (m_type == StatusType.Grid2)
            { // EntryType から作成を試みる.
                if (row1 == null) return null;
                DataBase.IMyRecMain_KeyOrCyl rec = (DataBase.IMyRecMain_KeyOrCyl)row1;
                MyStuCellInfoParam temp_param = rec.GetCellInfo_Stu(m_flag).ParamAs<MyStuCellInfoParam>();
                if (temp_param.m_ValidCode == StuValidCode.Valid && temp_param.m_Obj != null)
                {
                    return new MyGridRow_Stu(Data, m_stu_yn.New_CellInfo(temp_param.m_Obj, temp_param.m_Flag));
                }
            }

            // ---- 必要なら grid3 オブジェクトを作成する. ----

            switch (Data.TblSuitingActiveOther.p_TblID)
            {
                // For key suiting, a new Key_Stu_YN object is made. Its YNK index is 0 for a
                // double-click new and otherwise comes from the selected grid3 column. It is null
                // when YNK information or the YN definition is missing.
                case DataBase.TblID_Main.KeySuiting:
                    if (m_stu_yn.HasAny_YNK)
                    {
                        long t;
                        if (m_type == StatusType.New_ByDblClick) t = 0; // YnKeyインデックスなしで Key_Stu_YN 扱う時用.
                        else t = GetYnIndex();

                        if (!Data.m_stu_yn.m_Dict_Info[DataBase.TblID_Main.KeySuiting].TryGetValue(StuObjType.Key_Stu_YN, out MyStuObjFix objfix)) return null;
                        return new MyGridRow_Stu(Data, m_stu_yn.New_CellInfo(objfix.NewObj(StuElemType.Elem_YNK_Index, t), StuCellInfoParamFlag.None));
                    }
                    break;
                case DataBase.TblID_Main.CylSuiting:
                    if (m_stu_yn.HasAny_ES && row3 != null)
                    {
                        if (m_type == StatusType.New_ByDblClick)
                        {
                            // grid3 の取りえるオブジェクトの候補作成.
                            if (!Data.m_stu_yn.m_Dict_Info[DataBase.TblID_Main.CylSuiting].TryGetValue(row3.m_obj.m_Fix.m_Type, out MyStuObjFix objfix)) return null;
                            long ht = Data.m_stu_yn.Has_HG ? (row2.m_obj.GetValue_Long(StuElemType.Elem_HG)) : 0;
                            long g = Data.m_stu_yn.Has_G ? -1 : 0;
                            long ynes = -1;
                            MyStuObj obj;
                            switch (objfix.m_Type)
                            {
                                case StuObjType.Cyl_Stu_ES_G:
                                    obj = objfix.NewObj(StuElemType.Elem_HG, ht, StuElemType.Elem_G, g, StuElemType.Elem_YNK_or_ES, ynes);
                                    break;
                                case StuObjType.Cyl_Stu_ES_HG:
                                    obj = objfix.NewObj(StuElemType.Elem_HG, ht, StuElemType.Elem_YNK_or_ES, ynes);
                                    break;
                                case StuObjType.Cyl_Stu_ES_GHS:
                                    obj = objfix.NewObj(StuElemType.Elem_YNK_or_ES, ynes);
                                    break;
                                default:
                                    MyEnvironment.ShowDebugMsgBox();
                                    return null;
                            }
                            return new MyGridRow_Stu(Data, m_stu_yn.New_CellInfo(obj, StuCellInfoParamFlag.None));
                        }
                        else return row3;
                    }
                    break;
                default:
                    break;
            }

            // Null here does not fail the assignment by itself; GetAssignElem rejects it only when
            // an element needs grid3 data.
            return null;
        }

        /// <summary>
        /// Builds one assignment: a text piece for each displayed element of row2's object type, as
        /// defined for the active table. Suiting elements show row2's values and fixed-pattern
        /// elements show their pattern. Other elements show row3's values, in virtual form when
        /// row3's display is faked, except for the YNK index.
        /// </summary>
        public MyAssignElem GetAssignElem(MyGridRowBase row1, MyGridRowBase row2_base, MyGridRowBase row3_base)
        {
            MyGridRow_Stu row2, row3;
            row2 = FixRow2(row1, row2_base);
            // FixRow3 receives the already resolved row2, so a row2 taken from the grid2 selection
            // still lets row3 resolve.
            row3 = FixRow3(row1, row2, row3_base);
            if (row2 == null) return null;
            // Grid modes need a target record. New modes allow none, and their elements then carry
            // a null record.
            switch (m_type)
            {
                case StatusType.Grid2:
                case StatusType.Grid3:
                case StatusType.Grid4:
                    if (row1 == null) return null;
                    break;
                case StatusType.New_ByBtn:
                case StatusType.New_ByDblClick:
                default:
                    break;
            }
            MyStuObj Obj2 = row2.m_obj;
            if (Obj2 == null) return null;

            // objfix fetch.
            if (!m_stu_yn.m_Dict_Info.TryGetValue(Data.TblActive.p_TblID, out MySortedDictionary<StuObjType, MyStuObjFix> stu_info_dict) || !stu_info_dict.TryGetValue(Obj2.m_Fix.m_Type, out MyStuObjFix objfix)) return null;

            MyList<MyAssignTxtElem> list_txt = new MyList<MyAssignTxtElem>();
            foreach (MyStuElem el in m_stu_yn.GetList_ElemDisp_Active(objfix))
            {
                string pattern = m_stu_yn.ToString_Elem_Disp_Pattern(el);
                bool is_suiting_elem = objfix.IsElemType_Suiting(el.m_Type);
                string disp;
                if (is_suiting_elem) disp = m_stu_yn.ToString_Elem_Disp(Obj2, el);
                else if (el.p_Pattern_Fix) disp = pattern;
                else
                {
                    // A missing row3 voids the whole element, not just this piece.
                    if (row3 == null) return null;
                    MyStuObj Obj3 = row3.m_obj;
                    if (Obj3 == null) return null;
                    if (row3.m_param.p_FakedDisp && el.m_Type != StuElemType.Elem_YNK_Index) disp = m_stu_yn.ToString_Elem_Disp_Virtual(Obj3, el);
                    else disp = m_stu_yn.ToString_Elem_Disp(Obj3, el);
                }
                MyAssignTxtElem elem = new MyAssignTxtElem()
                {
                    m_is_suiting_elem = is_suiting_elem,
                    m_elem = el,
                    m_disp = disp,
                    m_pattern = pattern
                };
                list_txt.Add(elem);
            }

            // The target record stays null when row1 is null or not a key/cylinder record.
            return new MyAssignElem()
            {
                m_rec_key_or_cyl = row1 as DataBase.IMyRecMain_KeyOrCyl,
                m_objfix = objfix,
                m_list_txt_elem = list_txt,
                m_row2 = row2
            };
        }

        /// <summary>
        /// The same row2 and row3 are paired with each target. A single failed element makes the
        /// whole result null, and empty input gives an empty list.
        /// </summary>
        private MyList<MyAssignElem> GetElem_rows1_list(MyList<MyGridRowBase> rows1, MyGridRowBase row2, MyGridRowBase row3)
        {
            MyList<MyAssignElem> list = new MyList<MyAssignElem>();
            foreach (MyGridRowBase row1 in rows1)
            {
                MyAssignElem elem = GetAssignElem(row1, row2, row3);
                if (elem == null) return null;
                list.Add(elem);
            }

            return list;
        }

        /// <summary>
        /// Makes one element per grid2 row, all sharing row1 and row3, with the same all-or-nothing
        /// rule.
        /// </summary>
        private MyList<MyAssignElem> GetElem_rows2_list(MyGridRowBase row1, MyList<MyGridRowBase> rows2, MyGridRowBase row3)
        {
            MyList<MyAssignElem> list = new MyList<MyAssignElem>();
            foreach (MyGridRowBase row2 in rows2)
            {
                MyAssignElem elem = GetAssignElem(row1, row2, row3);
                if (elem == null) return null;
                list.Add(elem);
            }

            return list;
        }

        /// <summary>
        /// Makes one element per grid3 row, all sharing row1 and row2, with the same all-or-nothing
        /// rule.
        /// </summary>
        private MyList<MyAssignElem> GetElem_rows3_list(MyGridRowBase row1, MyGridRowBase row2, MyList<MyGridRowBase> rows3)
        {
            MyList<MyAssignElem> list = new MyList<MyAssignElem>();
            foreach (MyGridRowBase row3 in rows3)
            {
                MyAssignElem elem = GetAssignElem(row1, row2, row3);
                if (elem == null) return null;
                list.Add(elem);
            }

            return list;
        }

        /// <summary>
        /// Pairs rows1[i] with rows2[i] and passes no grid3 row. Lists of different lengths give
        /// null.
        /// </summary>
        private MyList<MyAssignElem> GetElem_rows1_and_rows2_list(MyList<MyGridRowBase> rows1, MyList<MyGridRowBase> rows2, MyGridRowBase row3)
        {
            if (rows1.Count != rows2.Count) return null;

            MyList<MyAssignElem> list = new MyList<MyAssignElem>();
            for (int i = 0; i < rows1.Count; ++i)
            {
                MyGridRowBase row1 = rows1[i];
                MyGridRowBase row2 = rows2[i];
                MyAssignElem elem = GetAssignElem(row1, row2, null);
                if (elem == null) return null;
                list.Add(elem);
            }

            return list;
        }

        /// <summary>
        /// Pairs rows1[i] with rows3[i], all sharing row2. Lists of different lengths give null.
        /// </summary>
        private MyList<MyAssignElem> GetElem_rows1_and_rows3_list(MyList<MyGridRowBase> rows1, MyGridRowBase row2, MyList<MyGridRowBase> rows3)
        {
            if (rows1.Count != rows3.Count) return null;

            MyList<MyAssignElem> list = new MyList<MyAssignElem>();
            for (int i = 0; i < rows1.Count; ++i)
            {
                MyGridRowBase row1 = rows1[i];
                MyGridRowBase row3 = rows3[i];
                MyAssignElem elem = GetAssignElem(row1, row2, row3);
                if (elem == null) return null;
                list.Add(elem);
            }

            return list;
        }

        /// <summary>
        /// Returns false only for a single target when m_tuTemp.Item2 is null. A single target
        /// counts as electronic when it has electronic parts but no mechanical ones, so mixed types
        /// do not count. For several targets, any record whose suiting cell on side m_flag is Elec
        /// counts. Callers reject both a false result and an electronic result.
        /// </summary>
        private bool TryHasAnyElec(MyList<MyGridRowBase> rows1, out bool has_any_elec)
        {
            has_any_elec = false;
            if(rows1.Count == 1)
            {
                MyKeyOrCylTypeInfo type_info = m_tuTemp.Item2;
                if (type_info == null) return false;
                has_any_elec = type_info.m_HasElec && !type_info.m_HasMech;
            }
            else
            {
                has_any_elec = rows1.Any(r => {
                    DataBase.IMyRecMain_KeyOrCyl rec = (DataBase.IMyRecMain_KeyOrCyl)r;
                    MyStuCellInfoParam temp_param = rec.GetCellInfo_Stu(m_flag).ParamAs<MyStuCellInfoParam>();
                    return temp_param.m_ObjType == StuObjType.Elec;
                });
            }
            return true;
        }

        /// <summary>
        /// Every selected grid2 row must be a free key whose YNC/position value is neither -1 nor
        /// 0; one failing row makes the whole list null. The typed foreach requires every selected
        /// row to be a MyGridRow_Stu.
        /// </summary>
        private MyList<MyGridRowBase> GetList_Delete2()
        {
            MyList<MyGridRowBase> rows_selected2 = m_grid2.GetSelected();
            if (rows_selected2.Count == 0) return null;
            MyList<MyGridRowBase> list = new MyList<MyGridRowBase>();
            foreach (MyGridRow_Stu row in rows_selected2)
            {
                if (row.m_param.m_ObjType != StuObjType.Key_Stu_Free) return null;
                long ynindex = row.m_obj.GetValue_Long(StuElemType.Elem_YNC_or_Pos);
                switch (ynindex)
                {
                    case -1:
                    case 0:
                        return null;
                    default:
                        list.Add(row);
                        break;
                }
            }
            return list;
        }

        /// <summary>
        /// Finds where a new free key can go and which number it gets. Example: the last selected
        /// free key is at row 5 with HG 2 and position 3, rows 6 and 7 are free keys with HG 2 and
        /// positions 4 and 5, and row 8 has position 7. The run ends at row 7, positions 6 up to
        /// Cnt_Free are tried, and the first valid one is inserted at row 8.
        /// </summary>
        private MyList<Tuple<int, MyGridRow_Stu>> GetList_New2() // grid2 右クリックメニュー、新規.
        {
            MyList<MyGridRowBase> rows_all2 = m_grid2.GetAll();
            if (rows_all2.Count == 0) return null;

            // ---- 適切な挿入位置を求める ----

            // 反転表示の free キーの最後の位置.
            int sel_last_pos = rows_all2.FindLastIndex(x =>
            {
                MyGridRow_Stu r = (MyGridRow_Stu)x;
                return r.p_IsRowSelected && r.m_param.m_ObjType == StuObjType.Key_Stu_Free;
            });
            // Null when no selected row is a free key.
            if (sel_last_pos == -1) return null;

            // キー番号が最大の位置.
            MyGridRow_Stu sel_row = (MyGridRow_Stu)rows_all2[sel_last_pos];
            long sel_row_ht = sel_row.m_obj.GetValue_Long(StuElemType.Elem_HG);
            long sel_row_ynindex = sel_row.m_obj.GetValue_Long(StuElemType.Elem_YNC_or_Pos);
            int r = sel_last_pos;
            long ynindex = sel_row_ynindex;
            // The run stops at the first row that is not a free key, has another HG, or breaks the
            // consecutive numbering.
            for (int cnt = sel_last_pos + 1; cnt < rows_all2.Count; ++cnt)
            {
                ++ynindex;
                MyGridRow_Stu row = (MyGridRow_Stu)rows_all2[cnt];
                if (row.m_param.m_ObjType != StuObjType.Key_Stu_Free || row.m_obj.GetValue_Long(StuElemType.Elem_HG) != sel_row_ht || row.m_obj.GetValue_Long(StuElemType.Elem_YNC_or_Pos) != ynindex) break;
                r = cnt;
            }
            ynindex = (rows_all2[r] as MyGridRow_Stu).m_obj.GetValue_Long(StuElemType.Elem_YNC_or_Pos);
            // A position of -1 means no usable number exists to continue from.
            if (ynindex == -1) return null; // 行が無かったら return.

            // 挿入できる新規キーがあるか検索.
            long cnt_free = m_stu_yn.GetVal_Long(StuElemType.Cnt_Free);
            MyStuObj newobj;
            // The new object keeps the selected row's HG when HG is in use.
            if (m_stu_yn.Has_HG) newobj = sel_row.m_obj.m_Fix.NewObj(StuElemType.Elem_HG, sel_row_ht);
            else newobj = sel_row.m_obj.m_Fix.NewObj();
            for (long index = ynindex + 1; index <= cnt_free; ++index)
            {
                // One object is reused and its position changed on each pass; the first index that
                // validates is wrapped in a frozen, non-electronic row.
                newobj.SetValue(StuElemType.Elem_YNC_or_Pos, index);
                if (m_stu_yn.IsValid_Obj(newobj) == StuValidCode.Valid)
                {
                    MyGridRow_Stu row = new MyGridRow_Stu(Data, m_stu_yn.New_CellInfo(newobj, StuCellInfoParamFlag.IsNoElec | StuCellInfoParamFlag.IsFrozen));
                    return new MyList<Tuple<int, MyGridRow_Stu>>(new Tuple<int, MyGridRow_Stu>(r + 1, row));
                }
            }

            // Null when the last position already reaches Cnt_Free or no later index validates.
            return null;
        }

        /// <summary>
        /// Sources are grid2 selections and targets are active-grid selections. One source may go
        /// to many targets, or equal counts are paired by index; for example, three targets with
        /// two sources give null. Electronic targets, or an unknown single target type, also give
        /// null.
        /// </summary>
        private MyList<MyAssignElem> GetList_Assign2() // ダブルクリック代入.
        {
            MyList<MyGridRowBase> rows_selected2 = m_grid2.GetSelected();
            if (rows_selected2.Count == 0) return null;
            MyList<MyGridRowBase> rows_selected1 = Data.GridActive.GetSelected();
            if (rows_selected1.Count == 0) return null;
            if (rows_selected2.Count != 1 && rows_selected1.Count != rows_selected2.Count) return null;
            if (TryHasAnyElec(rows_selected1, out bool has_any_elec) == false || has_any_elec) return null;

            if (rows_selected2.Count == 1)
            { // 1:n
                // A single free-key source may only go to targets that already hold free keys.
                if ((rows_selected2[0] as MyGridRow_Stu).m_param.m_ObjType == StuObjType.Key_Stu_Free
                    && rows_selected1.Any(r =>
                    {
                        DataBase.IMyRecMain_KeyOrCyl rec = (DataBase.IMyRecMain_KeyOrCyl)r;
                        MyStuCellInfoParam temp_param = rec.GetCellInfo_Stu(m_flag).ParamAs<MyStuCellInfoParam>();
                        return temp_param.m_ObjType != StuObjType.Key_Stu_Free;
                    }))
                {
                    return null;
                }
                return GetElem_rows1_list(rows_selected1, rows_selected2[0], null);
            }

            if (rows_selected1.Count == rows_selected2.Count)
            { // 1:1
                // In a key table, a free source passes only when every source and every target is
                // a free key. Example: three pairs with one free source need exactly one free
                // target, but one is neither 0 nor 3, so the result is null.
                if (Data.TblActive.p_TblID == DataBase.TblID_Main.Key)
                { // Key_Stu_Free系は 1:1の関係を維持する. (双方向代入を不可にする).
                    int cnt_free2 = rows_selected2.Count(r => (r as MyGridRow_Stu).m_param.m_ObjType == StuObjType.Key_Stu_Free);
                    if (cnt_free2 > 0)
                    {
                        int cnt_free1 = rows_selected1.Count(r =>
                        {
                            DataBase.IMyRecMain_KeyOrCyl rec = (DataBase.IMyRecMain_KeyOrCyl)r;
                            MyStuCellInfoParam temp_param = rec.GetCellInfo_Stu(m_flag).ParamAs<MyStuCellInfoParam>();
                            return temp_param.m_ObjType == StuObjType.Key_Stu_Free;
                        });
                        if (cnt_free1 != cnt_free2) return null;
                        if (cnt_free1 != 0 && cnt_free1 != rows_selected1.Count) return null;
                    }
                }
                return GetElem_rows1_and_rows2_list(rows_selected1, rows_selected2, null);
            }

            return null;
        }

        /// <summary>
        /// Driven by grid3 with no explicit grid2 row. For key suiting, FixRow2 takes each target's
        /// own suiting cell and FixRow3 builds a YN object from the selected grid3 column.
        /// </summary>
        private MyList<MyAssignElem> GetList_Assign3() // ダブルクリック代入.
        {
            MyList<MyGridRowBase> rows_selected1 = Data.GridActive.GetSelected();
            if (rows_selected1.Count == 0) return null;
            if (TryHasAnyElec(rows_selected1, out bool has_any_elec) == false || has_any_elec) return null;
            switch(Data.TblSuitingActiveOther.p_TblID)
            {
                case DataBase.TblID_Main.KeySuiting:
                    if (m_stu_yn.HasAny_YNK)
                    {
                        return GetElem_rows1_list(rows_selected1, null, null);
                    }
                    break;
                case DataBase.TblID_Main.CylSuiting:
                    if (m_stu_yn.HasAny_ES)
                    {
                        // For cylinder suiting, grid3 must have a selection and every target must
                        // already hold a free key.
                        MyList<MyGridRowBase> rows_selected3 = m_grid3.GetSelected();
                        if (rows_selected3.Count == 0) return null;
                        foreach (MyGridRowBase row1 in rows_selected1)
                        {
                            DataBase.IMyRecMain_KeyOrCyl rec = (DataBase.IMyRecMain_KeyOrCyl)row1;
                            MyStuCellInfoParam temp_param = rec.GetCellInfo_Stu(m_flag).ParamAs<MyStuCellInfoParam>();
                            if (temp_param.m_ObjType != StuObjType.Key_Stu_Free) return null;
                        }
                        // One grid3 row applies to every target. Several grid3 rows must pair with
                        // the targets one to one.
                        switch (rows_selected3.Count)
                        {
                            case 0: return null; // フリーの鍵は、Key_Stu_ES の情報がないので、代入不可.
                            case 1: return GetElem_rows1_list(rows_selected1, null, rows_selected3[0]);
                            default: return GetElem_rows1_and_rows3_list(rows_selected1, null, rows_selected3);
                        }
                    }
                    break;
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// Applies the same count rules as GetList_Assign2 (one source to many targets, or equal
        /// counts) and rejects electronic targets. Pairing then depends on the other suiting table.
        /// </summary>
        private MyList<MyAssignElem> GetList_Assign4() // ドラッグ＆ドロップ代入.
        {
            MyList<MyGridRowBase> rows_selected2 = m_grid2.GetSelected();
            if (rows_selected2.Count == 0) return null;
            MyList<MyGridRowBase> rows_selected1 = Data.GridActive.GetSelected();
            if (rows_selected1.Count == 0) return null;

            if (rows_selected2.Count != 1 && rows_selected1.Count != rows_selected2.Count) return null; // (1:1, 1:n) は可、 n:n も可.
            if (TryHasAnyElec(rows_selected1, out bool has_any_elec) == false || has_any_elec) return null;

            switch (Data.TblSuitingActiveOther.p_TblID)
            {
                case DataBase.TblID_Main.KeySuiting:
                    if (rows_selected2.Count == 1)
                    { // 1:n
                        return GetElem_rows1_list(rows_selected1, rows_selected2[0], null);
                    }
                    else
                    { // n:n
                        return GetElem_rows1_and_rows2_list(rows_selected1, rows_selected2, null);
                    }
                case DataBase.TblID_Main.CylSuiting:
                    if (rows_selected2.Count == 1)
                    { // 1:n
                        // A single free-key source needs the ES values of exactly one selected
                        // grid3 row when ES information exists.
                        if ((rows_selected2[0] as MyGridRow_Stu).m_param.m_ObjType == StuObjType.Key_Stu_Free)
                        { // Key_Stu_Free の場合.
                            if (m_stu_yn.HasAny_ES)
                            { // ES情報が必要になるので、grid3 選択一個の条件.
                                MyList<MyGridRowBase> rows_selected3 = m_grid3.GetSelected();
                                if (rows_selected3.Count != 1) return null;
                                return GetElem_rows1_list(rows_selected1, rows_selected2[0], rows_selected3[0]);
                            }
                            else return GetElem_rows1_list(rows_selected1, rows_selected2[0], null);
                        }
                        return GetElem_rows1_list(rows_selected1, rows_selected2[0], null);
                    }
                    else
                    { // n:n
                        if (rows_selected2.Any((r) => (r as MyGridRow_Stu).m_param.m_ObjType == StuObjType.Key_Stu_Free))
                        { // Key_Stu_Free の一対一代入は不可能.
                            return null;
                        }
                        return GetElem_rows1_and_rows2_list(rows_selected1, rows_selected2, null);
                    }
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// Builds entries with no target record, for a new suiting. A button click needs at least
        /// one grid2 selection and a double-click exactly one. Any other mode gives null.
        /// </summary>
        private MyList<MyAssignElem> GetList_New1() // ボタン新規、ダブルクリック新規代入.
        {
            MyList<MyGridRowBase> rows_selected2 = m_grid2.GetSelected();
            switch (m_type)
            {
                case StatusType.New_ByBtn:
                    if (rows_selected2.Count == 0) return null;
                    break;
                case StatusType.New_ByDblClick:
                    if (rows_selected2.Count != 1) return null;
                    break;
                default:
                    return null;
            }
            switch (Data.TblSuitingActiveOther.p_TblID)
            {
                case DataBase.TblID_Main.KeySuiting:
                    {
                        // Each grid2 row gets its grid3 counterpart from FixRow3: YNK index 0 for
                        // a double-click, or the selected grid3 column otherwise.
                        return GetElem_rows2_list(null, rows_selected2, null);
                    }
                case DataBase.TblID_Main.CylSuiting:
                    {
                        // With ES information, several grid2 rows may not include a free key.
                        if (m_stu_yn.HasAny_ES && rows_selected2.Count > 1)
                        {
                            if (rows_selected2.Any((r) => (r as MyGridRow_Stu).m_param.m_ObjType == StuObjType.Key_Stu_Free))
                            { // Key_Stu_Free は、一対多対応してない.
                                return null;
                            }
                        }
                        var rows_selected3 = m_grid3.GetSelected();
                        // With no grid3 selection, FixRow3 decides; one grid3 row is shared by all
                        // grid2 rows; several grid3 rows need a single grid2 row and give one
                        // entry per grid3 row.
                        switch (rows_selected3.Count)
                        {
                            case 0:
                                return GetElem_rows2_list(null, rows_selected2, null);
                            case 1:
                                return GetElem_rows2_list(null, rows_selected2, rows_selected3[0]);
                            default:
                                if (rows_selected2.Count != 1) return null;
                                return GetElem_rows3_list(null, rows_selected2[0], rows_selected3);
                        }
                    }
                default:
                    break;
            }
            return null;
        }

        // ---- 実際に代入する. ----

        public bool Assign()
        {
            // With one target, exactly one element is needed, its record must not be protected and
            // its text must not be blank. The text then goes through the active mask's
            // AssignSuiting, which decides the result.
            if (Data.GridActive.p_SelectedCount == 1)
            { // 代入先が一つ.

                if (!ListValid_Assign || m_list_assign.Count != 1) return false;
                MyAssignElem assign_elem = m_list_assign[0];
                if (assign_elem == null) return false;

                if (assign_elem.m_rec_key_or_cyl == null || assign_elem.m_rec_key_or_cyl.p_ProtectType != ProtectType.NotProtected) return false;
                string assign_text = assign_elem.GetAssignText();

                if (string.IsNullOrWhiteSpace(assign_text)) return false;
                return Data.MaskActive.AssignSuiting(assign_text);
            }
            else
            { // 代入先が複数.

                // With several targets, elements are written in order and each is checked just
                // before its write, so a failing element returns false while earlier records stay
                // updated.
                if (!ListValid_Assign) return false;

                for (int i = 0; i < m_list_assign.Count; ++i)
                {
                    MyAssignElem elem = m_list_assign[i];
                    string assign_text = elem.GetAssignText();
                    if (string.IsNullOrWhiteSpace(assign_text) || elem.m_rec_key_or_cyl == null || elem.m_rec_key_or_cyl.p_ProtectType != ProtectType.NotProtected) return false;

                    // Each element is connected on SideA and its record updated before the active
                    // grid row is refreshed.
                    DataBase.MyRecMain_Suiting.Connect_Suiting(DataBase.RecFlag.SideA, elem.m_rec_key_or_cyl, false, assign_text);
                    ((DataBase.IMyRecB)elem.m_rec_key_or_cyl).UpdateRec();

                    // Active の grid を更新する.
                    if (Data.GridActive.TryFindIndex(elem.m_rec_key_or_cyl.p_ID, out int index1))
                    {
                        // Only the first updated row is scrolled to the middle of the view.
                        MyGrid.SelFlag flag = (i == 0) ? MyGrid.SelFlag.MoveIntoViewMiddle : MyGrid.SelFlag.None;
                        Data.GridActive.UpdRow(index1, (MyGridRowBase)elem.m_rec_key_or_cyl, flag);
                    }
                }
            }
            // Also true when some updated records were not found in the active grid.
            return true;
        }

        // ---- ツールストリップに指定する画像 ----

        const int img_height = 20;

        /// <summary>
        /// Blank text is skipped. Text is drawn 4 pixels right of and 2 pixels below the cell
        /// origin.
        /// </summary>
        void DrawText(Graphics g, Rectangle rc, string s, Brush br)
        {
            if (string.IsNullOrWhiteSpace(s)) return;
            g.DrawString(s, MyAppearance.Font_GridFixPitch, br, rc.X + 4, rc.Y + 2, StringFormat.GenericTypographic);
        }

        /// <summary>
        /// Draws the preview strip for the toolstrip label: one cell per text element, sized to the
        /// measured display text. A Grid4 strip has an extra leading icon cell 20 pixels wide. With
        /// nothing to assign, a single blank cell is drawn, as wide as the measured display pattern
        /// of the free-key or ES_GHS object.
        /// </summary>
        Image CreateImage()
        {
            Size size_i = TextRenderer.MeasureText(Data.m_stu_yn.Obj_ToString_Disp_Pattern(Data.TblActive.p_TblID, (Data.TblActive.p_TblID == DataBase.TblID_Main.Key) ? StuObjType.Key_Stu_Free : StuObjType.Cyl_Stu_ES_GHS), MyAppearance.Font_GridFixPitch);
            bool type4 = m_type == StatusType.Grid4;

            Image img_elec;
            MyList<Tuple<int, MyAssignTxtElem>> list_w = new MyList<Tuple<int, MyAssignTxtElem>>();
            // b_assign_valid is true exactly when the assignment list holds a first element.
            MyAssignElem elem = ListValid_Assign ? m_list_assign[0] : null;
            bool b_assign_valid = (elem != null);
            if (type4) list_w.Add(new Tuple<int, MyAssignTxtElem>(img_height, null));
            if (elem == null)
            {
                list_w.Add(new Tuple<int, MyAssignTxtElem>(size_i.Width, null));
                ImgID img_id_tlbtn = ImgID.Transparent_16x16;
                if (b_assign_valid)
                {
                    switch (Data.ItemIDActive)
                    {
                        case UserControls.StructItemID.Key_Elec:
                            img_id_tlbtn = MyStu.m_ImgID_KeyElec;
                            break;
                        case UserControls.StructItemID.Cyl_Elec:
                            img_id_tlbtn = MyStu.m_ImgID_CylElec;
                            break;
                        default: // Key_Error.
                            if (m_type == StatusType.Grid4) MyEnvironment.ShowDebugMsgBox();
                            break;
                    }
                }
                img_elec = MyImageResource.GetImage(img_id_tlbtn);
            }
            else
            {
                // Widths are measured from the display text even where the pattern is drawn
                // instead.
                foreach (MyAssignTxtElem e in elem.m_list_txt_elem)
                {
                    Size size_w = TextRenderer.MeasureText(e.m_disp, MyAppearance.Font_GridFixPitch);
                    list_w.Add(new Tuple<int, MyAssignTxtElem>(size_w.Width, e));
                }
                img_elec = elem.m_objfix.m_img;
            }

            // The total width is the sum of the cell widths. Example: Grid4 with elements measured
            // at 30 and 45 gives 20 + 30 + 45 = 95 by 20 pixels.
            Rectangle rc = new Rectangle(0, 0, list_w.Sum(x => x.Item1), img_height);

            // Violet marks a valid assignment and blue marks none; this color both fills
            // highlighted cells and draws the border.
            Color dt = MyAppearance.GetColor(b_assign_valid ? ColorID.VIOLET_08 : ColorID.BLUE_08);
            Color db = Color.White;

            // ---- キャンバス初期化. ----

            Bitmap img = new Bitmap(rc.Width, rc.Height);
            using (SolidBrush br_td = new SolidBrush(dt))
            using (SolidBrush br_tb = new SolidBrush(db))
            using (Graphics g = Graphics.FromImage(img))
            {
                g.Clear(Color.Transparent);

                int x = 0;
                for (int i = 0; i < list_w.Count; ++i)
                {
                    Tuple<int, MyAssignTxtElem> tuple = list_w[i];
                    Rectangle rc_w = new Rectangle(x, 0, tuple.Item1, img_height);
                    x += tuple.Item1;

                    // The Grid4 icon cell is white, with the object icon at (3, 2) when an
                    // assignment exists.
                    if (i == 0 && type4)
                    {
                        g.FillRectangle(br_tb, rc_w);
                        if (b_assign_valid) g.DrawImage(img_elec, rc_w.X + 3, rc_w.Y + 2);
                        continue;
                    }

                    if (b_assign_valid)
                    {
                        Brush br1, br2;
                        string s;
                        // Grid2 highlights the suiting pieces, showing their values, and shows the
                        // other pieces' patterns inverted. Grid3 is the reverse. Grid4 highlights
                        // every piece with its value. Any other mode yields no image.
                        switch (m_type)
                        {
                            case StatusType.Grid2:
                                if (tuple.Item2.m_is_suiting_elem) { br1 = br_td; br2 = br_tb; s = tuple.Item2.m_disp; }
                                else { br1 = br_tb; br2 = br_td; s = tuple.Item2.m_pattern; }
                                break;
                            case StatusType.Grid3:
                                if (tuple.Item2.m_is_suiting_elem) { br1 = br_tb; br2 = br_td; s = tuple.Item2.m_pattern; }
                                else { br1 = br_td; br2 = br_tb; s = tuple.Item2.m_disp; }
                                break;
                            case StatusType.Grid4:
                                br1 = br_td; br2 = br_tb; s = tuple.Item2.m_disp;
                                break;
                            default: return null;
                        }
                        g.FillRectangle(br1, rc_w);
                        DrawText(g, rc_w, s, br2);
                    }
                    else
                    {
                        g.FillRectangle(br_tb, rc_w);
                    }
                }

                // The border is inset by one pixel so its right and bottom edges fall inside the
                // bitmap.
                g.DrawRectangleBorder(new Rectangle(rc.Left, rc.Top, rc.Width - 1, rc.Height - 1), br_td);
            }

            return img;
        }

        /// <summary>
        /// Returns null when no image could be drawn for the current mode.
        /// </summary>
        public ToolStripLabel CreateLabel()
        {
            Image img = CreateImage();
            if (img == null) return null;
            return new ToolStripLabel()
            {
                Text = string.Empty,
                DisplayStyle = ToolStripItemDisplayStyle.Image,
                ImageScaling = ToolStripItemImageScaling.None,
                ImageAlign = ContentAlignment.MiddleLeft,
                Image = img,
                Margin = new Padding(0, 0, 15, 0),
            };
        }

        /// <summary>
        /// Returns (first text, last text or empty, count). Example: three elements give the texts
        /// of elements 0 and 2 and a count of 3; an empty or null list gives two empty strings and
        /// 0.
        /// </summary>
        Tuple<string, string, int> GetDisp(MyList<MyAssignElem> list)
        {
            string assign1 = string.Empty;
            string assign2 = string.Empty;
            int cnt;
            if (list == null || list.Count <= 0) cnt = 0;
            else
            {
                cnt = list.Count;
                MyAssignElem elem1 = list[0];
                if (list.Count > 1)
                {
                    MyAssignElem elem2 = list.Last();
                    assign1 = elem1.GetAssignText();
                    assign2 = elem2.GetAssignText();
                }
                else
                {
                    assign1 = elem1.GetAssignText();
                    assign2 = string.Empty;
                }
            }
            return new Tuple<string, string, int>(assign1, assign2, cnt);
        }

        /// <summary>
        /// Grid modes use a plural heading with the count when two or more targets exist. A single
        /// target whose type has a side B gets the shown side letter appended. The assign text
        /// follows, as a single quote when the second text is blank, equal to the first, or the
        /// count is 1, and as a "first until last" range otherwise.
        /// </summary>
        public string GetToolTipText_Assign(DataBase.MyTblMain_Module tbl)
        {
            Tuple<string, string, int> tu2 = GetDisp(m_list_assign);
            switch (m_type)
            {
                case StatusType.Grid2:
                case StatusType.Grid3:
                case StatusType.Grid4:
                    {
                        MyKeyOrCylTypeInfo type_info = Data.MaskActive.GetTypeInfo();
                        string s1;
                        if (2 <= tu2.Item3)
                        {
                            s1 = MyCult.GetStr_Format(Data.IsKey ? StrID.DoubleClickAssign_Key_p : StrID.DoubleClickAssign_Cyl_p, tu2.Item3);
                        }
                        else if (tu2.Item3 == 1 && type_info != null && type_info.m_HasSideB)
                        {
                            s1 = MyCult.GetStr_Format("{0} ({1})", Data.IsKey ? StrID.DoubleClickAssign_Key : StrID.DoubleClickAssign_Cyl, Data.ShowSideA ? StrID._A : StrID._B);
                        }
                        else s1 = MyCult.GetStr((Data.IsKey ? StrID.DoubleClickAssign_Key : StrID.DoubleClickAssign_Cyl));
                        if (string.IsNullOrWhiteSpace(tu2.Item1)) return s1;
                        else if (string.IsNullOrWhiteSpace(tu2.Item2) || tu2.Item1 == tu2.Item2 || tu2.Item3 == 1) return $"{s1}:\n\n\"{tu2.Item1}\"";
                        else return MyCult.GetStr_Format("{0}:\n\n\"{1}\"  {2}  \"{3}\"", s1, tu2.Item1, StrID.Until, tu2.Item2);
                    }
                case StatusType.New_ByBtn:
                    {
                        string s0;
                        switch (tbl.p_TblID)
                        {
                            case DataBase.TblID_Main.Key:
                                // The plural form is used only when tbl is the active table
                                // instance, compared by reference.
                                s0 = (object)tbl == (object)Data.TblActive && 2 <= tu2.Item3 ? MyCult.GetStr_Format(StrID.CreateNewKey_p, tu2.Item3) : MyCult.GetStr(StrID.CreateNewKey);
                                break;
                            case DataBase.TblID_Main.Cyl:
                                s0 = (object)tbl == (object)Data.TblActive && 2 <= tu2.Item3 ? MyCult.GetStr_Format(StrID.CreateNewCyl_p, tu2.Item3) : MyCult.GetStr(StrID.CreateNewCyl);
                                break;
                            default:
                                MyEnvironment.ShowDebugMsgBox();
                                return "?";
                        }
                        if (string.IsNullOrWhiteSpace(tu2.Item1)) return s0;
                        else if (string.IsNullOrWhiteSpace(tu2.Item2) || tu2.Item1 == tu2.Item2) return $"{s0}:\n\n\"{tu2.Item1}\"";
                        else return MyCult.GetStr_Format("{0}:\n\n\"{1}\"  {2}  \"{3}\"", s0, tu2.Item1, StrID.Until, tu2.Item2);
                    }
                default:
                    return "?";
            }
        }

        /// <summary>
        /// Shows the first and last rows' texts as a range when several rows are marked for
        /// deletion, the single row's text for one, and the bare heading otherwise.
        /// </summary>
        public string GetToolTipText_Delete2()
        {
            switch (m_type)
            {
                case StatusType.Grid2:
                    if (ListValid_Delete2)
                    {
                        MyGridRow_Stu first = (MyGridRow_Stu)m_list_delete2.First();
                        if (1 < m_list_delete2.Count)
                        {
                            MyGridRow_Stu last = (MyGridRow_Stu)m_list_delete2.Last();
                            return MyCult.GetStr_Format("{0}:\n\n\"{1}\"  {2}  \"{3}\"", MyCult.GetStr_Format(StrID.DeleteSuiting_p, m_list_delete2.Count), first.m_cell_info.m_Text1, StrID.Until, last.m_cell_info.m_Text1);
                        }
                        else
                        {
                            return MyCult.GetStr_Format("{0}:\n\n\"{1}\"", StrID.DeleteSuiting, first.m_cell_info.m_Text1);
                        }
                    }
                    return MyCult.GetStr(StrID.DeleteSuiting);
                default:
                    return "?";
            }
        }

        /// <summary>
        /// Shows the candidate row's text when exactly one new entry exists, and the bare heading
        /// otherwise.
        /// </summary>
        public string GetToolTipText_New2()
        {
            switch (m_type)
            {
                case StatusType.Grid2:
                    if (ListValid_New2)
                    {
                        Tuple<int, MyGridRow_Stu> tuple = m_list_new2.First();
                        return MyCult.GetStr_Format("{0}:\n\n\"{1}\"", StrID.NewSuiting, tuple.Item2.m_cell_info.m_Text1);
                    }
                    return MyCult.GetStr(StrID.NewSuiting);
                default:
                    return "?";
            }
        }
    } // class
} // namespace
