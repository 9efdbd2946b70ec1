/*
 * Drives a grid for setting up an import from Excel: the user picks whether the sheet has a title
 * row, a destination module and a LockSys, then maps each source column to a destination field and
 * sees the source rows below. Grid rows and columns hold only offsets. Whenever a cell's text,
 * flags or combo box is needed, a fresh MyGridInfo_ImpLoadExcel is built from the shared
 * MyImport_Excel data and the column/row pair, and its Init works out text, image, flags and error
 * marking. Combo box changes write straight back into that shared data and into the column
 * objects, so the next cell computation reflects them. MyImpExcel_Row holds one source row's cells
 * and errors, and MyImpExcel_Item owns source rows and destination records and disposes them
 * together.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using Arg = CommonControls.MyGridActionArg;


namespace KeyMagic.Sources {

    /// <summary>
    /// One source column of the sheet. m_Off is its position in each row's field array,
    /// m_Title_Excel its sheet title, and m_Type with m_Fld the destination it is mapped to; a new
    /// column starts unmapped, with m_Title equal to the sheet title.
    /// </summary>
    public class MyImpExcel_Col
    {
        /* ********************************************************
        * Member=Property
        * ********************************************************/
        public int                      m_Off;
        public string                   m_Title_Excel;
        public string                   m_Title;
        public DestFldType              m_Type;
        public DataBase.MyFldMain       m_Fld;

        /* ********************************************************
        * Constructor
        * ********************************************************/
        public MyImpExcel_Col(int Off, string Title_Excel)
        {
            m_Off = Off;
            m_Title = m_Title_Excel = Title_Excel;
            m_Type = DestFldType.None;
            m_Fld = null;
        }

        /* ********************************************************
        * Method
        * ********************************************************/
        public string Get_Text()
        {
            // Unmapped columns show their title and mapped columns their field text; a mapped
            // column without a field falls through to "?".
            switch (m_Type) {
                case DestFldType.None:      return m_Title;
                default:                    if (m_Fld != null) return m_Fld.p_Text_AorB; break;
            }

            return "?";
        }
    }

    /// <summary>
    /// One source row as an array of raw cell strings, with errors and hints collected lazily and
    /// exposed through the import/export row interface, keyed by column offset.
    /// </summary>
    public class MyImpExcel_Row: IMyImpExpRowObject<int>,IDisposable
    {
        /* ********************************************************
        * Member=Property
        * ********************************************************/
        public string[]                         m_Flds;
        public MyList<MyImpErr_Excel>           m_List_Errors;
        public ImpExcel_RowMode                 m_Mode;
        public DataBase.MyDbMaster<DataBase.TblID_Main, DataBase.FldID_Main>.MyRecB m_Rec;


        /* ********************************************************
        * Constructor
        * ********************************************************/
        public MyImpExcel_Row(string[] Flds)
        {
            m_Flds = Flds;
            m_Mode = ImpExcel_RowMode.Unknown;
            m_Rec = null;
        }


        /* ********************************************************
        * Method
        * ********************************************************/
        public void Add_Error(MyImpErr_Excel Err)
        {
            // The list is only created on the first added entry, so rows without problems carry no
            // list and every reader below must treat null as empty.
            if (m_List_Errors == null) {
                m_List_Errors = new MyList<MyImpErr_Excel>();
            }

            m_List_Errors.Add(Err);
        }

        public bool HasAnyError()
        {
            if (m_List_Errors == null) return false;
            // An entry counts as an error when IsError is true and as a hint otherwise, so a row
            // can have hints without errors and the reverse.
            return m_List_Errors.Any(x => x.IsError());
        }

        public bool HasAnyHint()
        {
            if (m_List_Errors == null) return false;
            return m_List_Errors.Any(x => x.IsError() == false);
        }

        public bool HasAnyErrorOrHint()
        {
            if (m_List_Errors == null) return false;
            // Counts errors and hints alike.
            return m_List_Errors.Count > 0;
        }

        public string AccessFld(int Off)
        {
            // A missing array or an out-of-range offset yields "?" instead of throwing; in-range
            // values come back trimmed, so " 12 " reads as "12".
            if (m_Flds != null && Off >= 0 && Off < m_Flds.Length) {
                return m_Flds[Off].Trim();
            }
            return "?";
        }

        public bool TryConvertFromString(MyImpExcel_Col Col, out string Str, out object Value)
        {
            // Both out values start null so callers see null on failure; the string is only set
            // when the column has a field and its offset lies inside this row, and the conversion
            // itself and its result are left to the field.
            Value = null;
            Str = null;

            if (Col != null && Col.m_Fld != null && m_Flds != null && Col.m_Off >= 0 && Col.m_Off < m_Flds.Length) {
                Str = m_Flds[Col.m_Off].Trim();
                return Col.m_Fld.TryConvertFromString(Str, out Value);
            }

            return false;
        }

        /* ********************************************************
        * Inteface: IDisposable
        * ********************************************************/
        public void Dispose()
        {
            // Drops the error list; AccessFld and the Has methods keep working afterwards and
            // report no errors or hints.
            if (m_List_Errors != null) {
                m_List_Errors.Dispose();
                m_List_Errors = null;
            }
        }

        /* ********************************************************
        * Inteface: IMyImpExpRowObject<int> - Functions
        * ********************************************************/
        public MyCellInfo GetCellInfo(int ColID) { return new MyCellInfo(AccessFld(ColID)); }
        /// <summary>
        /// Yields null, not an empty sequence, when nothing was ever added or after Dispose.
        /// </summary>
        public IEnumerable<IMyImpExpErrItem> GetErrors() { return m_List_Errors; }
    }

    /// <summary>
    /// Pairs the parsed source rows with the destination records; Dispose releases each row's error
    /// list before disposing the lists themselves.
    /// </summary>
    public class MyImpExcel_Item: IDisposable
    {
        /* ********************************************************
        * Member=Property
        * ********************************************************/
        public MyList<MyImpExcel_Row>                       m_List_Src;
        public MyList<DataBase.MyDbMaster<DataBase.TblID_Main, DataBase.FldID_Main>.MyRecB> m_List_Dest;


        /* ********************************************************
        * Constructor
        * ********************************************************/
        public MyImpExcel_Item()
        {
            m_List_Src = new MyList<MyImpExcel_Row>();
            m_List_Dest = new MyList<DataBase.MyDbMaster<DataBase.TblID_Main, DataBase.FldID_Main>.MyRecB>();
        }


        /* ********************************************************
        * Dispose
        * ********************************************************/
        public void Dispose()
        {
            if (m_List_Src != null) {
                m_List_Src.ForEach(x => x.Dispose());
                m_List_Src.Dispose();
                m_List_Src = null;
            }

            if (m_List_Dest != null) {
                m_List_Dest.Dispose();
                m_List_Dest = null;
            }
        }
    }


    /// <summary>
    /// Works out the look of one cell of the setup grid from the shared import data, a column
    /// offset and a row offset. Instances are short-lived and built only through New, which runs
    /// Init, so nothing is cached between cell queries.
    /// </summary>
    public class MyGridInfo_ImpLoadExcel
    {       
        /* ********************************************************
        * Constant
        * ********************************************************/
        public const int RowOff_Unknown = -8;
        /// <summary>
        /// Negative row offsets name the fixed rows above the data: Title is the column header,
        /// rows A to C hold the settings and the legend and counts in columns 3 and 4, E the
        /// per-column field choice and F the sheet column titles; offsets from zero up index source
        /// rows.
        /// </summary>
        public const int RowOff_Title = -7;
        public const int RowOff_A = -6;
        public const int RowOff_B = -5;
        public const int RowOff_C = -4;
        public const int RowOff_D = -3;
        public const int RowOff_E = -2;
        public const int RowOff_F = -1;


        /* ********************************************************
        * Member=Property
        * ********************************************************/
        public MyImport_Excel           m_Data;
        /// <summary>
        /// Index into m_Data.m_List_Cols; the header labels also use offsets 0, 1, 3 and 4, so
        /// those grid columns show settings in rows A to C and source columns in rows E, F and
        /// below.
        /// </summary>
        public int                      m_ColOff;
        public int                      m_RowOff;

        public string                   m_Cell_Text;
        public GridColumnFlag           m_Col_Flag;
        public int                      m_Col_Width;
        public CellInfoFlag             m_CellInfo_Flag;
        public Image                    m_Cell_Img;
        public GridCellFlag             m_Cell_Flag;
        public bool                     m_Cell_BackMarked;
        public bool                     m_Cell_OnError;

        public MyImpExcel_Col           m_ExcelCol;
        public MyImpExcel_Row           m_ExcelRow;

        /// <summary>
        /// Defaults give a 200-wide column, no flags and RowOff_Unknown; Init fills in the real
        /// values.
        /// </summary>
        private MyGridInfo_ImpLoadExcel(MyImport_Excel Data)
        {
            m_Cell_Text = string.Empty;
            m_Col_Flag = 0;
            m_Col_Width = 200;
            m_CellInfo_Flag = 0;
            m_Cell_Img = null;
            m_Cell_Flag = 0;
            m_Cell_BackMarked = false;
            m_Cell_OnError = false;
            m_ColOff = -1;
            m_RowOff = RowOff_Unknown;
            m_Data = Data;
        }

        /// <summary>
        /// Each call recomputes the cell from scratch, including the scans over all source columns
        /// for row E and column 4, so the work per cell grows with the number of source columns.
        /// </summary>
        public static MyGridInfo_ImpLoadExcel New(MyImport_Excel Data, int ColOff, int RowOff)
        {
            MyGridInfo_ImpLoadExcel Info = new MyGridInfo_ImpLoadExcel(Data);
            Info.Init(ColOff, RowOff);
            return Info;
        }

        /* ********************************************************
        * Init
        * ********************************************************/
        private void Init(int ColOff, int RowOff)
        {
            m_ColOff = ColOff;
            m_RowOff = RowOff;
            m_ExcelCol = null;
            // The column is only bound when the offset lies inside the column list; otherwise the
            // body section below is skipped and only header labels can fill the cell.
            if (m_ColOff >= 0 && m_ColOff < m_Data.m_List_Cols.Count) {
                m_ExcelCol = m_Data.m_List_Cols[m_ColOff];
            }

            m_ExcelRow = null; {
                int _RowOff;
                // With a title row, that row sits at index 0 of m_List_Rows, so data offset n
                // reads row n+1: with 3 rows and a title, offsets 0 and 1 map to rows 1 and 2 and
                // offset 2 gets no row. Negative header offsets never bind a row.
                if (m_RowOff >= 0 && m_RowOff < m_Data.m_List_Rows.Count) {
                    _RowOff = m_RowOff;
                    if (m_Data.HasSrcTitle) _RowOff += 1;
                    if (_RowOff >= 0 && _RowOff < m_Data.m_List_Rows.Count) {
                        m_ExcelRow = m_Data.m_List_Rows[_RowOff];
                    }
                }
            }

            /* ********************************************************
            * Col Width & Cell Info & Cell Back mark
            * ********************************************************/
            m_Col_Flag |= GridColumnFlag.FixedWidth | GridColumnFlag.NextToGrow;
            // Every cell starts gray and italic; only the sheet-title row adds bold further down.
            m_CellInfo_Flag |= CellInfoFlag.Gray | CellInfoFlag.Italic;


            /* ********************************************************
            * Fix Col Header & Module Selection
            * ********************************************************/
            object Value = null;
            // This switch fills labels and settings for rows Title to C; for body rows Value stays
            // null here and is set by the body switch below.
            switch (m_ColOff) {
                case 0:
                    switch (m_RowOff) {
                        case RowOff_Title: Value = StrID.Desc; break;
                        case RowOff_A: Value = StrID.Column_Title; break;
                        case RowOff_B: Value = StrID.DestModule; break;
                        // The LockSys row stays blank unless the data asks to show it.
                        case RowOff_C: if (m_Data.ShowLockSys) Value = StrID.LockSys; break;
                        default: break;
                    }
                    break;
                case 1:
                    switch (m_RowOff) {
                        case RowOff_Title: Value = StrID.Value; break;
                        case RowOff_A:
                            m_Cell_Flag |= GridCellFlag.HasComboBox;
                            Value = GetComboBoxText_Title(m_Data.m_SrcTitle);
                            // Each setting cell is marked as an error until a choice is made, so a
                            // missing setting shows up in the grid.
                            m_Cell_OnError = !m_Data.IsTitleSelected;
                            break;
                        case RowOff_B:
                            m_Cell_Flag |= GridCellFlag.HasComboBox;
                            Value = GetComboBoxText_Module(m_Data.m_Tbl);
                            m_Cell_OnError = !m_Data.IsModuleSelected;
                            break;
                        case RowOff_C: if (m_Data.ShowLockSys) {
                            m_Cell_Flag |= GridCellFlag.HasComboBox;
                            Value = GetComboBoxText_LockSys(m_Data.m_LockSys);
                            m_Cell_OnError = !m_Data.IsLockSysSelected;
                        }
                        break;
                    }
                    break;
                case 3:
                    if (m_Data.IsModuleSelected) {
                        switch (m_RowOff) {
                            case RowOff_Title: Value = StrID.SignDesc; break;
                            case RowOff_A: Value = StrID.Not_InUse; m_Cell_Img = GetDestFld_Image(DestFldType.None); break;
                            case RowOff_B: Value = StrID.Import_Fld; m_Cell_Img = GetDestFld_Image(DestFldType.Assigne); break;
                            case RowOff_C: Value = StrID.ID_Fld; m_Cell_Img = GetDestFld_Image(DestFldType.Unique); break;
                        }
                    }
                    break;
                case 4://Sum_Column
                    if (m_Data.IsModuleSelected) {
                        switch (m_RowOff) {
                            case RowOff_Title: Value = StrID.Quantity; break;
                            // Counts the source columns of each mapping type; with three unmapped,
                            // two imported and one ID column, this column reads 3, 2 and 1.
                            case RowOff_A: Value = m_Data.m_List_Cols.Count(x => x.m_Type == DestFldType.None); break;
                            case RowOff_B: Value = m_Data.m_List_Cols.Count(x => x.m_Type == DestFldType.Assigne); break;
                            case RowOff_C: {
                                int idFld_Cnt = (m_Data.m_List_Cols.Count(x => x.m_Type == DestFldType.Unique));
                                Value = idFld_Cnt;
                                // More than one ID column marks the count cell as an error, the
                                // same rule the field-selection row applies per column.
                                m_Cell_OnError = idFld_Cnt > 1;
                            }
                            break;
                        }
                    }
                    break;
                default:
                    break;
            }

            /* ********************************************************
            * Body
            * ********************************************************/
            if (m_ExcelCol != null) {
                // For header rows Title to C this switch reaches the default case, where
                // m_ExcelRow is null, so the header value set above stays.
                switch (m_RowOff) {
                    case RowOff_E:
                        // Field-Selection
                            if (m_Data.IsModuleSelected) {
                                m_Cell_Flag |= GridCellFlag.HasComboBox;
                                m_Cell_Img = GetDestFld_Image(m_ExcelCol.m_Type);
                                Value = GetDestFld_Text(m_ExcelCol.m_Fld);
                                // The sets collect all mapped columns of the sheet so this cell
                                // can judge its own column against the others: ID columns in
                                // Col_Unique, imported ones in Col_Assigne, and each destination
                                // field with every column mapped to it in Col_Dict.
                                MyHashSet<MyImpExcel_Col> Col_Unique = new MyHashSet<MyImpExcel_Col>();
                                MyHashSet<MyImpExcel_Col> Col_Assigne = new MyHashSet<MyImpExcel_Col>();
                                MyDictionary<DataBase.MyFldMain, MyHashSet<MyImpExcel_Col>> Col_Dict = new MyDictionary<DataBase.MyFldMain, MyHashSet<MyImpExcel_Col>>();

                                // The Where already drops unmapped columns, so the None case never
                                // runs.
                                foreach (var item in m_Data.m_List_Cols.Where(x => x.m_Type != DestFldType.None)) {
                                    switch (item.m_Type) {
                                        case DestFldType.None: break;
                                        case DestFldType.Unique: Col_Unique.Add(item); break;
                                        case DestFldType.Assigne: Col_Assigne.Add(item); break;
                                    }

                                    MyHashSet<MyImpExcel_Col> _Set;
                                    if (Col_Dict.TryGetValue(item.m_Fld, out _Set)) {
                                        _Set.Add(item);
                                    }
                                    else {
                                        Col_Dict.Add(item.m_Fld, new MyHashSet<MyImpExcel_Col>(new[] { item  }));
                                    }
                                }

                                // With nothing mapped at all, every field-selection cell is
                                // marked, and break leaves the row switch.
                                if (Col_Dict.Count == 0) {
                                    m_Cell_OnError = true;
                                    break;
                                }

                                // Example: X and Y are both mapped as ID and Z is imported into
                                // X's field; this check marks X and Y, and the duplicate-field
                                // check below marks Z, since X and Z share one field.
                                if (Col_Unique.Count > 1) {
                                    m_Cell_OnError = Col_Unique.Contains(m_ExcelCol);
                                }

                                {
                                    MyHashSet<MyImpExcel_Col> _Set;
                                    // Each break here leaves the row switch and keeps whatever the
                                    // ID check decided; an unmapped column is never marked as a
                                    // duplicate.
                                    if (m_ExcelCol.m_Type == DestFldType.None) break;
                                    if (!Col_Dict.TryGetValue(m_ExcelCol.m_Fld, out _Set)) break;
                                    if (_Set.Count <= 1) break;
                                    m_Cell_OnError = _Set.Contains(m_ExcelCol);
                                }
                            }
                        break;

                    case RowOff_F:
                        // Excel-Row for title
                        {
                            // With a title row, the first source row holds the sheet headers, so
                            // sheet title T and header H show as "T - H"; without one only the
                            // sheet title is shown.
                            MyImpExcel_Row item = m_Data.HasSrcTitle ? m_Data.m_List_Rows.FirstOrDefault() : null;
                            if (item == null) {
                                Value = m_ExcelCol.m_Title_Excel;
                            } else {
                                Value = MyCult.GetStr_Format("{0} - {1}", m_ExcelCol.m_Title_Excel, item.AccessFld(m_ExcelCol.m_Off));
                            }
                            // Mapped columns get a back mark here and in every data row, so they
                            // are marked down their whole height.
                            if (m_ExcelCol.m_Type != DestFldType.None) {
                                m_Cell_BackMarked = true;
                            }
                            m_CellInfo_Flag |= CellInfoFlag.Bold;
                        }
                        break;

                    default:
                        // Excel-Row for each row
                        if (m_ExcelRow != null) {
                            if (m_ExcelCol.m_Type != DestFldType.None) {
                                m_Cell_BackMarked = true;
                            }
                            // Reads the trimmed field at the grid column offset; a row shorter
                            // than the column list shows "?".
                            Value = m_ExcelRow.AccessFld(m_ColOff);
                        }
                        break;
                }
            }

            /* ********************************************************
            * Text
            * ********************************************************/
            if (Value != null) {
                // Value may be a string id, a number or text, and all of them go through
                // MyCult.GetStr_Obj; cells with no value keep the empty default text.
                m_Cell_Text = MyCult.GetStr_Obj(Value);
            }
        }

        /* ********************************************************
        * Get Value for Grid's Cell
        * ********************************************************/
        public static Image GetDestFld_Image(DestFldType Type)
        {
            // Any other type gets no image.
            switch (Type) {
                case DestFldType.None:      return Properties.Resources.Minus_16x16;
                case DestFldType.Assigne:   return Properties.Resources.Plus_16x16;
                case DestFldType.Unique:    return Properties.Resources.Equal_16x16;
            }

            return null;
        }

        public string GetDestFld_Text(DataBase.MyFldMain Fld)
        {
            // A null field is the unmapped choice of the field combo box, so it gets that label.
            if (Fld == null) {
                return MyCult.GetStr(StrID.Not_InUse);
            }
            return Fld.p_Text_AorB;
        }

        /* ********************************************************
        * Grid - Action
        * ********************************************************/
        public static bool Grid_Action(GridAction Action, Arg Arg, out object Result)
        {
            // Result is never set to a value; the return says whether the import data changed, and
            // a fill returns false as well.
            Result = null;

            if (Arg == null || Arg.p_Cell == null) return false;

            // The cell must come from this file's row and column types; the casts throw otherwise.
            var Row = (MyGridRow_ImpLoadExcel)Arg.p_Cell.p_Row;
            var Col = (MyGridCol_ImpLoadExcel)Arg.p_Cell.p_Col;

            MyComboBox ComboBox;
            {
                // When the dynamic control is missing or not a MyComboBox, ComboBox stays null and
                // both actions return false.
                if (Arg.p_DynCtrl != null) {
                    ComboBox = Arg.p_DynCtrl.m_Ctrl as MyComboBox;
                } else {
                    ComboBox = null;
                }
            }

            // A fresh info for this cell decides which combo box applies and supplies m_ExcelCol
            // for field selection.
            var Info = New(Col.m_Info.m_Data, Col.m_Info.m_ColOff, Row.m_RowOff);

            switch (Action) {
                case GridAction.DynCtrl_Init:
                    if (ComboBox == null) return false;
                    Info._ComboBox_Fill(ComboBox);
                    break;

                case GridAction.DynCtrl_Chg:
                    if (ComboBox == null) return false;
                    // True only when the selection changed the shared data, so the caller knows to
                    // redraw from it.
                    return Info._ComboBox_Chg(ComboBox);
            }

            return false;
        }

        /* ********************************************************
        * ComboBox List
        * ********************************************************/
        string GetComboBoxText_Module(MyTblMain_Module Tbl)
        {
            // The p_Undefined table stands for no module chosen and shows the select prompt.
            if (Tbl == MyTblMain.p_Undefined) {
                return MyCult.GetStr(StrID.PleaseSelect);
            }
            return Tbl.p_TextPlural;
        }

        string GetComboBoxText_Title(Excel_SrcTitle Title)
        {
            // Unknown is shown as the select prompt; values outside the three handled here fall
            // back to "?".
            switch (Title) {
                case Excel_SrcTitle.Unknown: return MyCult.GetStr(StrID.PleaseSelect);
                case Excel_SrcTitle.No: return MyCult.GetStr(StrID.Without_Title);
                case Excel_SrcTitle.Yes: return MyCult.GetStr(StrID.With_Title);
            }

            return "?";    
        }

        enum Grid_CellCtrl
        {
            None = 0,
            ComboBox_Module,
            ComboBox_Title,
            ComboBox_Fld_Title,
            ComboBox_LockSys,
        }

        /// <summary>
        /// Rows A to C offer combo boxes only in column 1, while row E offers the field combo in
        /// every column; any other cell gets None, which makes fill and change do nothing.
        /// </summary>
        Grid_CellCtrl CellCtrlType {
            get {
                switch (m_RowOff) {
                    case RowOff_A: if (m_ColOff == 1) return Grid_CellCtrl.ComboBox_Title; break;
                    case RowOff_B: if (m_ColOff == 1) return Grid_CellCtrl.ComboBox_Module; break;
                    case RowOff_C: if (m_ColOff == 1) return Grid_CellCtrl.ComboBox_LockSys; break;
                    case RowOff_E: return Grid_CellCtrl.ComboBox_Fld_Title;
                    default:break;
                }
                return Grid_CellCtrl.None;
            }
        }

        public static string GetComboBoxText_LockSys(DataBase.MyRecMain_LockSys LockSys)
        {
            if (LockSys == null) {
                return MyCult.GetStr(StrID.PleaseSelect);
            }
            // A record with ID 0 is shown as New with its system type, any other as Existing with
            // its display text.
            if (LockSys.p_ID == 0) {
                return MyCult.GetStr_Format("{0}: {1}", StrID.New, MyFldValues.GetDispText(LockSys.p_SysType));
            } else {
                return MyCult.GetStr_Format("{0}: {1}", StrID.Existing, LockSys.p_DisplayText);
            }
        }

        void _ComboBox_Fill(MyComboBox cb)
        {
            Grid_CellCtrl Type = CellCtrlType;
            switch (Type) {
                default: return;

                // The undefined table goes first so the user can return to no module, followed by
                // each table marked for Excel import; the current m_Tbl is selected.
                case Grid_CellCtrl.ComboBox_Module: 
                    var List_Module = new MyList<MyComboBoxItem>();

                    List_Module.Add(new MyComboBoxItem(MyTblMain.p_Undefined, GetComboBoxText_Module(MyTblMain.p_Undefined)));

                    foreach (var item in MyTblMain.p_TblList_Main.FindAll(t => t.p_IsImportExcel)) {
                        List_Module.Add(new MyComboBoxItem(item, GetComboBoxText_Module(item)));
                    }

                    cb.AddList(List_Module, m_Data.m_Tbl);
                    break;

                case Grid_CellCtrl.ComboBox_Title: {
                        var List_Title = new MyList<MyComboBoxItem>();

                        // This array sets the list order; the current m_SrcTitle is selected.
                        foreach (var Value in new[] { Excel_SrcTitle.Unknown, Excel_SrcTitle.Yes, Excel_SrcTitle.No }) {
                            List_Title.Add(new MyComboBoxItem(Value, GetComboBoxText_Title(Value)));
                        }
                        cb.AddList(List_Title, m_Data.m_SrcTitle);
                    }
                    break;

                case Grid_CellCtrl.ComboBox_LockSys:
                    // The LockSys list comes prebuilt from the import data; the entry whose value
                    // == m_LockSys is selected.
                    cb.AddListAndSelect(m_Data.m_List_ComboBox_LockSys, x =>       
                        ((DataBase.MyRecMain_LockSys)x.p_Value) == m_Data.m_LockSys);
                    break;

                case Grid_CellCtrl.ComboBox_Fld_Title:
                    var List_Flds = new MyList<Tuple<DestFldType, DataBase.MyFldMain>>();
                    // The first entry, None with no field, lets a column be unmapped; ID fields
                    // follow, then the other import fields, each group sorted by its text.
                    List_Flds.Add(Tuple.Create<DestFldType, DataBase.MyFldMain>(DestFldType.None, null));

                    var idFld_List = m_Data.m_Tbl.GetListAll<DataBase.MyFldMain>(MyListType.Import_Unique);
                    var Assigne_List = m_Data.m_Tbl.GetListAll<DataBase.MyFldMain>(MyListType.Import_Other);

                    { // Sort all alphabetical
                        var CmpAlpha = new MyComparer_WithDelegate<DataBase.MyFldMain>((A, B) =>
                        {
                            // string.CompareTo compares by the current culture, so the order
                            // follows its rules.
                            return A.p_Text_AorB.CompareTo(B.p_Text_AorB);
                        });

                        idFld_List.SortExt(CmpAlpha);
                        Assigne_List.SortExt(CmpAlpha);
                    }

                    foreach (var fld in idFld_List) {
                        List_Flds.Add(Tuple.Create(DestFldType.Unique, fld));
                    }

                    foreach (var fld in Assigne_List) {
                        List_Flds.Add(Tuple.Create(DestFldType.Assigne, fld));
                    }

                    var cmbBoxList = new MyList<MyComboBoxItem>();
                    foreach (var item in List_Flds) {
                        // Each item's value is the whole tuple, so the change handler reads back
                        // type and field in one step.
                        cmbBoxList.Add(new MyComboBoxItem(item, GetDestFld_Text(item.Item2), GetDestFld_Image(item.Item1)));
                    }

                    // Set selected Item
                    cb.AddListAndSelect(cmbBoxList, x =>
                    {
                        var Tuple = (Tuple<DestFldType, DataBase.MyFldMain>)x.p_Value;
                        // Selects the entry whose type and field both match the column; an
                        // unmapped column matches the first entry.
                        return Tuple.Item1 == m_ExcelCol.m_Type && Tuple.Item2 == m_ExcelCol.m_Fld;
                    });
                    break;
            }
        }

        bool _ComboBox_Chg(MyComboBox cb)
        {
            Grid_CellCtrl Type = CellCtrlType;
            switch (Type) {
                case Grid_CellCtrl.ComboBox_Module: {
                        // A new module first clears every column mapping, since the offered fields
                        // come from the module's own field lists.
                        var Value = cb.SelectedItemValueAs<MyTblMain_Module>();
                        if (m_Data.m_Tbl != Value) {
                            // Clear Any Column-Snap
                            m_Data.m_List_Cols.ForEach(x =>
                            {
                                x.m_Type = DestFldType.None;
                                x.m_Fld = null;
                            });
                            // Set new Module
                            m_Data.m_Tbl = Value;
                            return true;
                        }
                    }
                    break;

                case Grid_CellCtrl.ComboBox_Title: {
                        var Value = cb.SelectedItemValueAs<Excel_SrcTitle>();
                        if (m_Data.m_SrcTitle != Value) {
                            m_Data.m_SrcTitle = Value;
                            return true;
                        }
                    }
                    break;

                case Grid_CellCtrl.ComboBox_LockSys: {
                        var Value = cb.SelectedItemValueAs<DataBase.MyRecMain_LockSys>();
                        if (m_Data.m_LockSys != Value) {
                            m_Data.m_LockSys = Value;
                            return true;
                        }
                    }
                    break;

                case Grid_CellCtrl.ComboBox_Fld_Title: {
                        var Value = cb.SelectedItemValueAs<Tuple<DestFldType, DataBase.MyFldMain>>();
                        // A null selection changes nothing; otherwise type and field are written
                        // together so they never disagree.
                        if (Value != null) {
                            if (Value.Item1 != m_ExcelCol.m_Type || Value.Item2 != m_ExcelCol.m_Fld) {
                                m_ExcelCol.m_Type = Value.Item1;
                                m_ExcelCol.m_Fld = Value.Item2;
                                return true;
                            }
                        }
                    }
                    break;
            }

            // False means nothing changed, including cells that have no combo box.
            return false;
        }
    }

    /*#############################################################################*/

    public class MyGridCol_ImpLoadExcel: MyGridColumnBase
    {
        // Infos
        public MyGridInfo_ImpLoadExcel      m_Info;
        public int                          m_ColOff;

        /// <summary>
        /// Width and column flags come from the title-row info of this column, so every column is
        /// 200 wide with FixedWidth and NextToGrow; m_Info keeps the data and column offset that
        /// rows use for each cell.
        /// </summary>
        private MyGridCol_ImpLoadExcel(MyGridInfo_ImpLoadExcel Info): base(null, Info.m_Col_Width, Info.m_Col_Flag)
        {
            m_Info = Info;
        }

        public static MyGridCol_ImpLoadExcel New(MyImport_Excel Data, int ColOff)
        {
            // The header text is computed once here from the title row and is not recomputed when
            // the data changes later.
            return new MyGridCol_ImpLoadExcel(MyGridInfo_ImpLoadExcel.New(Data, ColOff, MyGridInfo_ImpLoadExcel.RowOff_Title));
        }

        /* ************************************************
        * Abstract Class to implement
        * ************************************************/
        public override string p_Text { get { return m_Info.m_Cell_Text; } }
    }

    /// <summary>
    /// A grid row knows only its row offset; each cell query builds a new info from the column's
    /// data and offset, so results follow the current import data.
    /// </summary>
    public class MyGridRow_ImpLoadExcel: MyGridRowBase
    {
        // Infos
        public int               m_RowOff;

        private MyGridRow_ImpLoadExcel(int RowOff)
        {
            m_RowOff = RowOff;
        }

        public static MyGridRow_ImpLoadExcel New(int RowOff)
        {
            return new MyGridRow_ImpLoadExcel(RowOff);
        }

        /* ************************************************
        * Abstract Class to implement
        * ************************************************/
        public override MyCellInfo GetCellInfo(object o, params object[] p)
        {
            var Col = o as MyGridCol_ImpLoadExcel;
            // Cells from other column types show "?".
            if (Col == null) return new MyCellInfo("?");
            var Info = MyGridInfo_ImpLoadExcel.New(Col.m_Info.m_Data, Col.m_Info.m_ColOff, m_RowOff);

            // Reading a cell also pushes its back mark and error state to the grid.
            SetCellBackMarked(Col, Info.m_Cell_BackMarked);
            SetCellError(Col, Info.m_Cell_OnError);
            return new MyCellInfo(Info.m_Cell_Text, Info.m_CellInfo_Flag, Info.m_Cell_Img);
        }

        public override GridCellFlag GetCellFlag(MyGridColumnBase c)
        {
            var Col = c as MyGridCol_ImpLoadExcel;
            if (Col != null) {
                // Flags such as HasComboBox come from a fresh info for the cell; other column
                // types use the base flags.
                return MyGridInfo_ImpLoadExcel.New(Col.m_Info.m_Data, Col.m_Info.m_ColOff, m_RowOff).m_Cell_Flag;
            }

            return base.GetCellFlag(c);
        }
    }

    /*#############################################################################*/

    public class MyImpExpErr_GridInfo
    {
        public object               m_Tbl;
        public string               m_Text;
        public ImgID                m_ImgID;
        public MyGridData           m_GridData;

        /// <summary>
        /// Plain holder for a table, a text, an image id and grid data; it has no behaviour of its
        /// own.
        /// </summary>
        public MyImpExpErr_GridInfo(object Tbl, string Text, ImgID ImgID, MyGridData GridData)
        {
            m_Tbl = Tbl;
            m_Text = Text;
            m_ImgID = ImgID;
            m_GridData = GridData;
        }
    }
}
