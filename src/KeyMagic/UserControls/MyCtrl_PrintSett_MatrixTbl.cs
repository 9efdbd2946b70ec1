/*
 * Lets the user pick and order the fields shown in one axis table of the matrix print object, and
 * set its lines per row and print range. The layout ID decides which table is edited: the
 * cylinder-table layout edits Cyl, and any other layout edits Key. OnWriteCtrlData splits the
 * table's fields into a left grid that stays sorted and a right grid that keeps user order. Add
 * and remove move the selected rows between the grids, and up and down reorder the right grid.
 * Each change copies the right grid, the line count and the range back into the matrix and
 * re-renders the preview.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Print;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.UserControls
{
    public class MyCtrl_PrintSett_MatrixTbl : MyUserControl
    {
        #region Controls

        private SplitContainer  m_Split;
        private MyGrid          m_Grid1;
        private MyGrid          m_Grid2;
        private Panel           m_Panel_Btn;
        private Button          m_Btn_Add;
        private Button          m_Btn_Remove;
        private Button          m_Btn_Up;
        private Button          m_Btn_Down;
        private Panel           m_Panel_Opt;
        private Label           m_Label_Lines;
        private NumericUpDown   m_Num_Lines;
        private Label           m_Label_Range;
        private ComboBox        m_Combo_Range;

        #endregion

        /// <summary>
        /// Built in OnWriteCtrlData and null until then; OnReadCtrlData skips writing while m_Data2
        /// is null, so a control that was never loaded cannot wipe the field list.
        /// </summary>
        private MyGridData  m_Data1;
        private MyGridData  m_Data2;
        /// <summary>
        /// Set while OnWriteCtrlData fills the options, so their change events do not trigger a
        /// preview refresh.
        /// </summary>
        private bool        m_Writing;

        private MyPrintDoc p_PrintDoc
        {
            get { return FindParam<MyPrintDoc>(); }
        }

        private DocuObjTblType p_TblType
        {
            get { return p_Lay.p_ID == LayoutID.Docu_Matrix_CylTbl ? DocuObjTblType.Cyl : DocuObjTblType.Key; }
        }

        private MyCont_DocuObjMatrix p_DocuObjMatrix
        {
            get
            {
                MyPrintDoc Doc = p_PrintDoc;
                return Doc == null || Doc.p_Docu.p_Dict_Obj[DocuObjPos.Matrix].Count == 0 ? null : Doc.p_Docu.p_DocuObj_Matrix;
            }
        }

        public MyCtrl_PrintSett_MatrixTbl(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            m_Split         = new SplitContainer();
            m_Grid1         = new MyGrid();
            m_Grid2         = new MyGrid();
            m_Panel_Btn     = new Panel();
            m_Btn_Add       = new Button();
            m_Btn_Remove    = new Button();
            m_Btn_Up        = new Button();
            m_Btn_Down      = new Button();
            m_Panel_Opt     = new Panel();
            m_Label_Lines   = new Label();
            m_Num_Lines     = new NumericUpDown();
            m_Label_Range   = new Label();
            m_Combo_Range   = new ComboBox();

            SuspendLayout();

            m_Grid1.Dock    = DockStyle.Fill;
            m_Grid2.Dock    = DockStyle.Fill;
            m_Split.Dock    = DockStyle.Fill;
            m_Split.Panel1.Controls.Add(m_Grid1);
            m_Split.Panel2.Controls.Add(m_Grid2);

            int x = 6;
            foreach (Button b in new[] { m_Btn_Add, m_Btn_Remove, m_Btn_Up, m_Btn_Down })
            {
                b.Location  = new Point(x, 4);
                b.Size      = new Size(50, 26);
                b.UseVisualStyleBackColor = true;
                x += 56;
            }
            m_Btn_Add.Text      = "\u2192";
            m_Btn_Remove.Text   = "\u2190";
            m_Btn_Up.Text       = "\u2191";
            m_Btn_Down.Text     = "\u2193";
            m_Btn_Add.Click    += new EventHandler(_OnAddClick);
            m_Btn_Remove.Click += new EventHandler(_OnRemoveClick);
            m_Btn_Up.Click     += new EventHandler(_OnUpClick);
            m_Btn_Down.Click   += new EventHandler(_OnDownClick);
            m_Panel_Btn.Dock    = DockStyle.Bottom;
            m_Panel_Btn.Height  = 34;
            m_Panel_Btn.Controls.AddRange(new Control[] { m_Btn_Add, m_Btn_Remove, m_Btn_Up, m_Btn_Down });

            m_Label_Lines.Location  = new Point(6, 10);
            m_Label_Lines.Size      = new Size(100, 20);
            m_Num_Lines.Location    = new Point(110, 6);
            m_Num_Lines.Size        = new Size(60, 22);
            m_Num_Lines.Minimum     = 0;
            m_Num_Lines.Maximum     = 3;
            m_Num_Lines.ValueChanged += new EventHandler(_OnOptChanged);
            m_Label_Range.Location  = new Point(6, 40);
            m_Label_Range.Size      = new Size(100, 20);
            m_Combo_Range.Location  = new Point(110, 36);
            m_Combo_Range.Size      = new Size(200, 22);
            m_Combo_Range.DropDownStyle = ComboBoxStyle.DropDownList;
            m_Combo_Range.SelectedIndexChanged += new EventHandler(_OnOptChanged);
            m_Panel_Opt.Dock        = DockStyle.Bottom;
            m_Panel_Opt.Height      = 68;
            m_Panel_Opt.Controls.AddRange(new Control[] { m_Label_Lines, m_Num_Lines, m_Label_Range, m_Combo_Range });

            BackColor   = Color.White;
            Dock        = DockStyle.Fill;
            Controls.Add(m_Split);
            Controls.Add(m_Panel_Btn);
            Controls.Add(m_Panel_Opt);
            Name        = "MyCtrl_PrintSett_MatrixTbl";

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnInitCtrls()
        {
            m_Label_Lines.Text  = MyCult.GetStr(StrID.Line);
            m_Label_Range.Text  = MyCult.GetStr(StrID.PrintRange);
            m_Combo_Range.Items.Clear();
            // The items are the enum values themselves, so SelectedItem can later be set from a
            // DocuObjMatrixRange and pattern-matched back to one.
            foreach (DocuObjMatrixRange r in MyTools.GetEnumValues<DocuObjMatrixRange>(DocuObjMatrixRange.Unknown))
                m_Combo_Range.Items.Add(r);
        }

        public override void OnWriteCtrlData()
        {
            MyPrintDoc Doc = p_PrintDoc;
            MyCont_DocuObjMatrix Mx = p_DocuObjMatrix;
            if (Doc == null || Mx == null)
                return;
            // Initialization runs before the rows are built, because Doc.p_TempCult is read right
            // after.
            Doc.Ensure_Initialization();
            MyTblMain_Module Tbl = MyCont_Docu.TblType2Tbl(p_TblType);
            MyList<MyGridRowBase> Rows1, Rows2;
            // Splits the table's field set into two row lists returned through the out parameters:
            // Rows1 fills the left grid, and Rows2 fills the right grid, which OnReadCtrlData
            // reads back as the field list.
            MyGridRow_Fld.NewGridRow_List(Mx.Get_List_Fld(p_TblType), MyListType.Print, Tbl, Doc.p_TempCult, out Rows1, out Rows2);
            FldID_Main[] Cols = new FldID_Main[] { FldID_Main.NoTbl_Fld, FldID_Main.NoTbl_Tbl };
            // Only the left data gets a comparer, so _Move re-sorts rows returned to it, while
            // rows added to the right data keep their append order.
            m_Data1 = new MyGridData(Rows1, MyGridCol_Main.NewGridCol_List(Cols), MyGridRow_Fld.NewComparer(Tbl), GridDataInitFlag.BitArray);
            m_Data2 = new MyGridData(Rows2, MyGridCol_Main.NewGridCol_List(Cols), null, GridDataInitFlag.BitArray);
            m_Writing = true;
            try
            {
                m_Grid1.BindGridData(new GridActionHandler(_GridActionHandler), m_Data1);
                m_Grid2.BindGridData(new GridActionHandler(_GridActionHandler), m_Data2);
                m_Grid1.QuickLoad(m_Data1);
                m_Grid2.QuickLoad(m_Data2);
                // NumericUpDown rejects values outside Minimum and Maximum, so the stored count is
                // clamped to 0..3 first: a stored 7 shows as 3, and a stored -1 shows as 0.
                m_Num_Lines.Value = Math.Min(Math.Max(Mx.Get_LinesPerRow(p_TblType), 0), 3);
                m_Combo_Range.SelectedItem = Mx.Get_Range(p_TblType);
            }
            finally
            {
                m_Writing = false;
            }
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            MyCont_DocuObjMatrix Mx = p_DocuObjMatrix;
            if (Mx == null || m_Data2 == null)
                return true;
            MyList<MyFldMain> List = Mx.Get_List_Fld(p_TblType);
            // The matrix list is cleared and refilled in right-grid order, so the order set with
            // up and down is what gets saved.
            List.Clear();
            foreach (MyGridRowBase Row in m_Data2.p_Rows)
                List.Add(((MyGridRow_Fld)Row).p_Fld);
            Mx.Set_LinesPerRow(p_TblType, (int)m_Num_Lines.Value);
            // With no range selected, the stored range is left unchanged.
            if (m_Combo_Range.SelectedItem is DocuObjMatrixRange Range)
                Mx.Set_Range(p_TblType, Range);
            return true;
        }

        private void _RefreshPreview()
        {
            // Saves the control values into the matrix before rendering, so the preview shows the
            // current choice.
            OnReadCtrlData(ReadReason.Unknown);
            MyCtrl_Print_Preview Preview = p_LayHandler.GetUserCtrl_First<MyCtrl_Print_Preview>();
            if (Preview != null)
                Preview.RenderPreview(true);
        }

        private object _GridActionHandler(MyGrid Grid, GridAction Action, MyGridActionArg Arg)
        {
            switch (Action)
            {
                case GridAction.GetFlags:
                    // The left grid is sortable and hides line numbers. The right grid has no Sort
                    // flag, so the order set by the up and down buttons stays visible, and it
                    // shows line numbers. Both grids are read-only with multi-select.
                    return Grid == m_Grid1 ? GridFlag.Sort | GridFlag.MultiSelect | GridFlag.NoLineNumber | GridFlag.IsRO : GridFlag.MultiSelect | GridFlag.IsRO;
            }
            return null;
        }

        private void _Move(MyGrid From, MyGridData DataFrom, MyGrid To, MyGridData DataTo)
        {
            // Every selected row is removed from the source and appended to the target, and the
            // target is re-sorted only if it has a comparer; afterwards the moved rows stay
            // selected in the target.
            MyList<MyGridRowBase> Rows = From.GetSelected();
            if (Rows.Count == 0 || DataFrom == null)
                return;
            foreach (MyGridRowBase Row in Rows)
            {
                DataFrom.p_Rows.Remove(Row);
                DataTo.p_Rows.Add(Row);
            }
            if (DataTo.p_Comparer != null)
                DataTo.p_Rows.Sort(DataTo.p_Comparer);
            From.QuickLoad(DataFrom);
            To.QuickLoad(DataTo);
            To.SelectByRows(Rows);
            _RefreshPreview();
        }

        private void _MoveInList(int Step)
        {
            MyList<MyGridRowBase> Rows = m_Grid2.GetSelected();
            // Only a single selected row moves; with none or several selected, nothing happens.
            if (m_Data2 == null || Rows.Count != 1)
                return;
            int i = m_Data2.p_Rows.IndexOf(Rows[0]);
            int j = i + Step;
            // Rejects moves past either end: with 4 rows, moving row 0 up gives j = -1 and moving
            // row 3 down gives j = 4, and both are ignored; i < 0 means the row is not in the
            // data.
            if (i < 0 || j < 0 || j >= m_Data2.p_Rows.Count)
                return;
            m_Data2.p_Rows.RemoveAt(i);
            m_Data2.p_Rows.Insert(j, Rows[0]);
            m_Grid2.QuickLoad(m_Data2);
            m_Grid2.SelectByRows(Rows);
            _RefreshPreview();
        }

        private void _OnAddClick(object sender, EventArgs e)
        {
            _Move(m_Grid1, m_Data1, m_Grid2, m_Data2);
        }

        private void _OnRemoveClick(object sender, EventArgs e)
        {
            _Move(m_Grid2, m_Data2, m_Grid1, m_Data1);
        }

        private void _OnUpClick(object sender, EventArgs e)
        {
            _MoveInList(-1);
        }

        private void _OnDownClick(object sender, EventArgs e)
        {
            _MoveInList(1);
        }

        private void _OnOptChanged(object sender, EventArgs e)
        {
            // Ignored while OnWriteCtrlData sets the numeric and combo values.
            if (!m_Writing)
                _RefreshPreview();
        }
    }
}
