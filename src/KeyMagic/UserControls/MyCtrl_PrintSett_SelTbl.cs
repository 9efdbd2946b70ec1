/*
 * Edits which fields each table of a print document shows, their order, title, line count and
 * font, and which tables are active and in what order. For list, letter and order documents, a top
 * grid lists the tables. Choosing a table saves the one being shown, then loads the chosen one
 * into two field grids, whose data comes from per-document dictionaries keyed by table type.
 * m_CurTbl is the table the controls currently show, and _SaveTbl writes the controls into it, so
 * a save must come before m_CurTbl changes. Reading also copies the table grid's order back into
 * the document.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Print;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.UserControls
{
    public class MyCtrl_PrintSett_SelTbl : MyUserControl
    {
        #region Controls

        private Panel           m_Panel_Tbl;
        private MyGrid          m_Grid_Tbl;
        private Button          m_Btn_Active;
        private Button          m_Btn_TblUp;
        private Button          m_Btn_TblDown;
        private SplitContainer  m_Split;
        private MyGrid          m_Grid1;
        private MyGrid          m_Grid2;
        private Panel           m_Panel_Btn;
        private Button          m_Btn_Add;
        private Button          m_Btn_Remove;
        private Button          m_Btn_Up;
        private Button          m_Btn_Down;
        private Panel           m_Panel_Opt;
        private Label           m_Label_Title;
        private TextBox         m_Text_Title;
        private Label           m_Label_Lines;
        private NumericUpDown   m_Num_Lines;
        private Label           m_Label_Font;
        private Button          m_Btn_Font;

        #endregion

        /// <summary>
        /// The table whose fields, title and line count the lower controls show; _SaveTbl writes
        /// into it, so switching tables saves first and then lets _LoadTbl replace it.
        /// </summary>
        private IMyDocuTbl  m_CurTbl;
        /// <summary>
        /// True while _LoadTbl fills the grids and option controls, so selection events from the
        /// table grid are ignored during that time.
        /// </summary>
        private bool        m_Writing;

        protected MyPrintDoc p_PrintDoc
        {
            get { return FindParam<MyPrintDoc>(); }
        }

        public MyCtrl_PrintSett_SelTbl(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        #region Data sources

        /// <summary>
        /// Virtual so a subclass can supply its own table list. List documents use their sub-table
        /// data, letter and order documents their sortable table data, and any other document gets
        /// null, which hides the table panel.
        /// </summary>
        protected virtual MyGridData GetTblGridData(MyPrintDoc Doc)
        {
            if (Doc is MyPrintDocList DocList) return DocList.p_SubTblGridData;
            if (Doc is MyPrintDocLetter DocLetter) return DocLetter.p_SortableTblGridData;
            if (Doc is MyPrintDocOrder DocOrder) return DocOrder.p_SortableTblGridData;
            return null;
        }

        /// <summary>
        /// The first row of the table grid is the table loaded at the start; an empty or missing
        /// table list gives null, which disables the field controls.
        /// </summary>
        protected virtual IMyDocuTbl GetFirstTbl(MyPrintDoc Doc)
        {
            MyGridData Data = GetTblGridData(Doc);
            if (Data == null || Data.p_Rows.Count == 0)
                return null;
            return ((MyGridRow_DocuTbl)Data.p_Rows[0]).p_DocuTbl;
        }

        /// <summary>
        /// A true First selects the data for grid 1, otherwise grid 2; document types other than
        /// list, letter and order get null.
        /// </summary>
        private static Dictionary<DocuObjTblType, MyGridData> _GetDict(MyPrintDoc Doc, bool First)
        {
            if (Doc is MyPrintDocList DocList) return First ? DocList.p_GridDataDict1 : DocList.p_GridDataDict2;
            if (Doc is MyPrintDocLetter DocLetter) return First ? DocLetter.p_GridDataDict1 : DocLetter.p_GridDataDict2;
            if (Doc is MyPrintDocOrder DocOrder) return First ? DocOrder.p_GridDataDict1 : DocOrder.p_GridDataDict2;
            return null;
        }

        private static MyGridData _GetFldGridData(MyPrintDoc Doc, IMyDocuTbl Tbl, bool First)
        {
            if (Tbl == null)
                return null;
            // A list document's main table has its own pair of grid data instead of a dictionary
            // entry.
            if (Doc is MyPrintDocList DocList && Tbl == (IMyDocuTbl)DocList.p_Docu.p_DocuTbl_Main)
                return First ? DocList.p_MainGridData1 : DocList.p_MainGridData2;
            Dictionary<DocuObjTblType, MyGridData> Dict = _GetDict(Doc, First);
            MyGridData Data;
            // Other tables are looked up by p_Type, so tables sharing a type share field grid
            // data; a missing entry gives null.
            if (Dict != null && Dict.TryGetValue(Tbl.p_Type, out Data))
                return Data;
            return null;
        }

        #endregion

        public override void OnInitDesignerCode()
        {
            m_Panel_Tbl     = new Panel();
            m_Grid_Tbl      = new MyGrid();
            m_Btn_Active    = new Button();
            m_Btn_TblUp     = new Button();
            m_Btn_TblDown   = new Button();
            m_Split         = new SplitContainer();
            m_Grid1         = new MyGrid();
            m_Grid2         = new MyGrid();
            m_Panel_Btn     = new Panel();
            m_Btn_Add       = new Button();
            m_Btn_Remove    = new Button();
            m_Btn_Up        = new Button();
            m_Btn_Down      = new Button();
            m_Panel_Opt     = new Panel();
            m_Label_Title   = new Label();
            m_Text_Title    = new TextBox();
            m_Label_Lines   = new Label();
            m_Num_Lines     = new NumericUpDown();
            m_Label_Font    = new Label();
            m_Btn_Font      = new Button();

            SuspendLayout();

            m_Grid_Tbl.Dock         = DockStyle.Fill;
            m_Grid_Tbl.Name         = "m_Grid_Tbl";
            int x = 6;
            foreach (Button b in new[] { m_Btn_Active, m_Btn_TblUp, m_Btn_TblDown })
            {
                b.Location  = new Point(x, 4);
                // The Active button is 100 wide and the arrows 40, each followed by a 6-pixel gap:
                // Active sits at x = 6, up at 112 and down at 158.
                b.Size      = new Size(b == m_Btn_Active ? 100 : 40, 26);
                b.UseVisualStyleBackColor = true;
                x += b.Width + 6;
            }
            m_Btn_TblUp.Text        = "\u2191";
            m_Btn_TblDown.Text      = "\u2193";
            m_Btn_Active.Click     += new EventHandler(_OnActiveClick);
            m_Btn_TblUp.Click      += new EventHandler(_OnTblUpClick);
            m_Btn_TblDown.Click    += new EventHandler(_OnTblDownClick);
            Panel Panel_TblBtn      = new Panel();
            Panel_TblBtn.Dock       = DockStyle.Bottom;
            Panel_TblBtn.Height     = 34;
            Panel_TblBtn.Controls.AddRange(new Control[] { m_Btn_Active, m_Btn_TblUp, m_Btn_TblDown });
            m_Panel_Tbl.Dock        = DockStyle.Top;
            m_Panel_Tbl.Height      = 150;
            m_Panel_Tbl.Controls.Add(m_Grid_Tbl);
            m_Panel_Tbl.Controls.Add(Panel_TblBtn);

            m_Grid1.Dock    = DockStyle.Fill;
            m_Grid1.Tag     = 1;
            m_Grid2.Dock    = DockStyle.Fill;
            m_Grid2.Tag     = 2;
            m_Split.Dock    = DockStyle.Fill;
            m_Split.Panel1.Controls.Add(m_Grid1);
            m_Split.Panel2.Controls.Add(m_Grid2);

            x = 6;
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

            m_Label_Title.Location  = new Point(6, 10);
            m_Label_Title.Size      = new Size(80, 20);
            m_Text_Title.Location   = new Point(90, 6);
            m_Text_Title.Size       = new Size(250, 22);
            m_Label_Lines.Location  = new Point(6, 40);
            m_Label_Lines.Size      = new Size(80, 20);
            m_Num_Lines.Location    = new Point(90, 36);
            m_Num_Lines.Size        = new Size(60, 22);
            m_Num_Lines.Minimum     = 0;
            // Lines per row range from 0 to 5; _LoadTbl clamps the stored value to this range
            // before assigning it.
            m_Num_Lines.Maximum     = 5;
            m_Label_Font.Location   = new Point(6, 70);
            m_Label_Font.Size       = new Size(250, 20);
            m_Btn_Font.Location     = new Point(260, 66);
            m_Btn_Font.Size         = new Size(80, 26);
            m_Btn_Font.UseVisualStyleBackColor = true;
            m_Btn_Font.Click       += new EventHandler(_OnFontClick);
            m_Panel_Opt.Dock        = DockStyle.Bottom;
            m_Panel_Opt.Height      = 100;
            m_Panel_Opt.Controls.AddRange(new Control[] { m_Label_Title, m_Text_Title, m_Label_Lines, m_Num_Lines, m_Label_Font, m_Btn_Font });

            BackColor   = Color.White;
            Dock        = DockStyle.Fill;
            // The fill split is added first because WinForms docks the later-added controls first.
            // The table panel takes the top, the option panel the bottom, the button panel sits
            // above it, and the split gets the space left.
            Controls.Add(m_Split);
            Controls.Add(m_Panel_Btn);
            Controls.Add(m_Panel_Opt);
            Controls.Add(m_Panel_Tbl);
            Name        = "MyCtrl_PrintSett_SelTbl";

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnInitCtrls()
        {
            m_Btn_Active.Text   = MyCult.GetStr(StrID.Use);
            m_Label_Title.Text  = MyCult.GetStr(StrID.Title);
            m_Label_Lines.Text  = MyCult.GetStr(StrID.Line);
            m_Btn_Font.Text     = MyCult.GetStr(StrID.Font);
        }

        public override void OnWriteCtrlData()
        {
            MyPrintDoc Doc = p_PrintDoc;
            if (Doc == null)
                return;
            // The document is initialized before its table list and field grid data are fetched.
            Doc.Ensure_Initialization();
            MyGridData TblData = GetTblGridData(Doc);
            // Without a table list, the table panel is hidden and only the table from GetFirstTbl
            // is edited.
            m_Panel_Tbl.Visible = TblData != null;
            if (TblData != null)
            {
                m_Grid_Tbl.BindGridData(new GridActionHandler(_GridActionHandler), TblData);
                m_Grid_Tbl.QuickLoad(TblData);
            }
            _LoadTbl(GetFirstTbl(Doc));
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            MyPrintDoc Doc = p_PrintDoc;
            if (Doc == null)
                return true;
            // Writes the shown table's edits first, so they are in place before the table order is
            // copied back.
            _SaveTbl();
            MyGridData TblData = GetTblGridData(Doc);
            if (TblData != null)
            {
                MyList<IMyDocuTbl> Order = new MyList<IMyDocuTbl>(TblData.p_Rows.Select(r => ((MyGridRow_DocuTbl)r).p_DocuTbl));
                // List documents replace the main table's sub-table list with the tables of type
                // MyCont_TblSub, in grid order.
                if (Doc is MyPrintDocList)
                    Doc.p_Docu.p_DocuTbl_Main.p_List_TblSub = new MyList<MyCont_TblSub>(Order.OfType<MyCont_TblSub>());
                else
                {
                    MyList<MyCont_Tbl> List = Doc.p_Docu.p_List_DocuTbl_Main;
                    MyList<MyCont_Tbl> Sorted = new MyList<MyCont_Tbl>(Order.OfType<MyCont_Tbl>());
                    // The main list is replaced only if the counts match: with 3 tables in the
                    // document and 3 MyCont_Tbl rows in the grid, the grid order is taken over;
                    // with 2 rows, the list is left as it was.
                    if (Sorted.Count == List.Count)
                    {
                        List.Clear();
                        List.AddRange(Sorted);
                    }
                }
            }
            return true;
        }

        #region Table

        private void _LoadTbl(IMyDocuTbl Tbl)
        {
            MyPrintDoc Doc = p_PrintDoc;
            // m_CurTbl is set even when Tbl is null, so a later _SaveTbl finds no table and does
            // nothing.
            m_CurTbl = Tbl;
            m_Writing = true;
            try
            {
                MyGridData Data1 = _GetFldGridData(Doc, Tbl, true);
                MyGridData Data2 = _GetFldGridData(Doc, Tbl, false);
                // The split, buttons and options are disabled when there is no table or no grid
                // data; the early return below still runs the finally block, which clears
                // m_Writing.
                m_Split.Enabled = m_Panel_Btn.Enabled = m_Panel_Opt.Enabled = Tbl != null && Data1 != null && Data2 != null;
                if (Data1 == null || Data2 == null)
                    return;
                m_Grid1.BindGridData(new GridActionHandler(_GridActionHandler), Data1);
                m_Grid2.BindGridData(new GridActionHandler(_GridActionHandler), Data2);
                m_Grid1.QuickLoad(Data1);
                m_Grid2.QuickLoad(Data2);
                string Title;
                // Titles are kept per culture: the document's temporary culture picks the title,
                // and a missing entry shows as empty.
                m_Text_Title.Text = Tbl.p_Dict_Title.TryGetValue(Doc.p_TempCult.p_Cult, out Title) ? Title : string.Empty;
                m_Num_Lines.Value = Math.Min(Math.Max(Tbl.p_LinesPerRow, 0), 5);
                _RefreshFont();
                _RefreshActive();
            }
            finally
            {
                m_Writing = false;
            }
        }

        private void _SaveTbl()
        {
            MyPrintDoc Doc = p_PrintDoc;
            IMyDocuTbl Tbl = m_CurTbl;
            // Saves into m_CurTbl, not the current grid selection, so the previously shown table
            // gets its edits even after the user has selected another one.
            MyGridData Data2 = _GetFldGridData(Doc, Tbl, false);
            if (Tbl == null || Data2 == null)
                return;
            // The table's field list is rebuilt in grid 2 order, so the order set with up and down
            // is what gets saved.
            Tbl.p_List_Fld.Clear();
            foreach (MyGridRowBase Row in Data2.p_Rows)
                Tbl.p_List_Fld.Add(((MyGridRow_Fld)Row).p_Fld);
            // Adds or overwrites only the title for the current culture; titles for other cultures
            // stay.
            Tbl.p_Dict_Title[Doc.p_TempCult.p_Cult] = m_Text_Title.Text;
            Tbl.p_LinesPerRow = (int)m_Num_Lines.Value;
        }

        private void _RefreshFont()
        {
            if (m_CurTbl == null || string.IsNullOrWhiteSpace(m_CurTbl.p_Font))
            {
                m_Label_Font.Text = string.Empty;
                return;
            }
            using (Font f = m_CurTbl.p_Font.ConvertToFont())
                m_Label_Font.Text = MyFldValues.GetDispText(f);
        }

        private void _RefreshActive()
        {
            m_Btn_Active.Enabled = m_CurTbl != null;
            // A check mark after the text shows that the shown table is active.
            m_Btn_Active.Text = MyCult.GetStr(StrID.Use) + (m_CurTbl != null && m_CurTbl.p_Active ? " \u2713" : string.Empty);
        }

        private void _RefreshPreview()
        {
            // Reading first saves the current table and the table order, so the preview shows the
            // latest edits.
            OnReadCtrlData(ReadReason.Unknown);
            MyCtrl_Print_Preview Preview = p_LayHandler.GetUserCtrl_First<MyCtrl_Print_Preview>();
            if (Preview != null)
                Preview.RenderPreview(true);
        }

        #endregion

        #region Events

        private object _GridActionHandler(MyGrid Grid, GridAction Action, MyGridActionArg Arg)
        {
            switch (Action)
            {
                case GridAction.GetFlags:
                    // Field grid 1 is sortable without line numbers, and grid 2 keeps user order
                    // with line numbers. The table grid keeps the order set by its arrow buttons.
                    // All grids are read-only.
                    if (Grid == m_Grid1) return GridFlag.Sort | GridFlag.MultiSelect | GridFlag.NoLineNumber | GridFlag.IsRO;
                    if (Grid == m_Grid2) return GridFlag.MultiSelect | GridFlag.IsRO;
                    return GridFlag.NoLineNumber | GridFlag.IsRO;
                case GridAction.SelectionChanged:
                    // Table switches are ignored while _LoadTbl is writing, when no row or several
                    // rows are selected, and when the chosen table is already shown.
                    if (Grid == m_Grid_Tbl && !m_Writing)
                    {
                        MyList<MyGridRowBase> Rows = m_Grid_Tbl.GetSelected();
                        if (Rows.Count == 1 && ((MyGridRow_DocuTbl)Rows[0]).p_DocuTbl != m_CurTbl)
                        {
                            // Save must come before load: _LoadTbl replaces m_CurTbl and the
                            // control values, so the edits of the table being left would otherwise
                            // be lost.
                            _SaveTbl();
                            _LoadTbl(((MyGridRow_DocuTbl)Rows[0]).p_DocuTbl);
                        }
                    }
                    break;
            }
            return null;
        }

        private void _MoveFld(MyGrid From, MyGrid To)
        {
            MyList<MyGridRowBase> Rows = From.GetSelected();
            if (Rows.Count == 0)
                return;
            // Uses the data bound to each grid, so it works on whichever table's grid data
            // _LoadTbl bound last.
            MyGridData DataFrom = From.p_Data;
            MyGridData DataTo = To.p_Data;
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

        private static bool _MoveInList(MyGrid Grid, int Step)
        {
            MyList<MyGridRowBase> Rows = Grid.GetSelected();
            MyGridData Data = Grid.p_Data;
            // Returns true only after a real move, so callers refresh the preview only then. No
            // selected row, several selected rows, or a step past either end return false; for
            // example, moving the last of 4 rows down gives j = 4.
            if (Rows.Count != 1)
                return false;
            int i = Data.p_Rows.IndexOf(Rows[0]);
            int j = i + Step;
            if (i < 0 || j < 0 || j >= Data.p_Rows.Count)
                return false;
            Data.p_Rows.RemoveAt(i);
            Data.p_Rows.Insert(j, Rows[0]);
            Grid.QuickLoad(Data);
            Grid.SelectByRows(Rows);
            return true;
        }

        private void _OnAddClick(object sender, EventArgs e)
        {
            _MoveFld(m_Grid1, m_Grid2);
        }

        private void _OnRemoveClick(object sender, EventArgs e)
        {
            _MoveFld(m_Grid2, m_Grid1);
        }

        private void _OnUpClick(object sender, EventArgs e)
        {
            if (_MoveInList(m_Grid2, -1))
                _RefreshPreview();
        }

        private void _OnDownClick(object sender, EventArgs e)
        {
            if (_MoveInList(m_Grid2, 1))
                _RefreshPreview();
        }

        private void _OnTblUpClick(object sender, EventArgs e)
        {
            if (_MoveInList(m_Grid_Tbl, -1))
                _RefreshPreview();
        }

        private void _OnTblDownClick(object sender, EventArgs e)
        {
            if (_MoveInList(m_Grid_Tbl, 1))
                _RefreshPreview();
        }

        private void _OnActiveClick(object sender, EventArgs e)
        {
            if (m_CurTbl == null)
                return;
            m_CurTbl.p_Active = !m_CurTbl.p_Active;
            // Redraws the table grid so its rows reflect the toggled state.
            m_Grid_Tbl.Refresh();
            _RefreshActive();
            _RefreshPreview();
        }

        private void _OnFontClick(object sender, EventArgs e)
        {
            // The label and preview are refreshed only when MyCont_Docu.OnShowFontDialog returns
            // true.
            if (m_CurTbl == null || !MyCont_Docu.OnShowFontDialog(m_CurTbl))
                return;
            _RefreshFont();
            _RefreshPreview();
        }

        #endregion
    }
}
