/*
 * Draws a custom-painted grid of rows and columns held in a MyGridData and passes every data, flag
 * and command decision to a host callback through ActionHandler. Loading methods (BindGridData,
 * HeavyLoad, QuickLoad, LoadRows) set rows and columns, then _RefreshDrawValues works out the
 * layout rectangles that OnPaint uses to draw the title, column titles, line numbers, rows and
 * corner areas. Mouse input goes through _HitTest into the nested MyCapture state machine, whose
 * timers drive drag selection, column resize and drag, and double clicks. Batches of changes are
 * wrapped in LockGraphic/UnlockGraphic, and the outermost UnlockGraphic redraws and fires any
 * pending selection-changed, button-refresh and double-click work. A stack of MyGridData snapshots
 * backs the Find and Consolidate views so they can be restored, and at most one TextBox or
 * ComboBox editor can be placed over a cell.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Media;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using CommonClasses;

namespace CommonControls
{
    /// <summary>
    /// Host code supplies rows, columns, flags and command handling through p_ActionHandler. Every
    /// GridAction goes through ActionHandler, which also supplies defaults when no handler is set
    /// or the handler returns nothing usable.
    /// </summary>
    public class MyGrid : UserControl
    {
        /// <summary>
        /// Sentinel for "no row": p_CurrentRowIndex holds it whenever zero or several rows are
        /// selected, and m_Capture uses it for "no anchor row".
        /// </summary>
        public const int INVALDE_ROW_INDEX = -1;
        public const int INVALDE_COL_INDEX = -1;
        /// <summary>
        /// Pixel offsets used to place glyphs inside a cell: RADIO_BTN_OFF_X shifts the radio
        /// glyph, CHECKBOX_OFF_X shifts the check box glyph and its clickable zone, and
        /// CHECKBOX_OFF_TXT is the indent of the text that follows a check box.
        /// </summary>
        public const int RADIO_BTN_OFF_X = 5;
        public const int RADIO_BTN_OFF_DIM = 14;
        public const int CB_BTN_WIDTH = 17;
        public const int CHECKBOX_OFF_X = 4;
        public const int CHECKBOX_OFF_TXT = 16;
        /// <summary>
        /// Layout rectangles in client coordinates. _RefreshDrawValues recomputes them after every
        /// size or scroll change, and painting and hit testing read them, so they are only valid
        /// once that method has run unlocked.
        /// </summary>
        private Rectangle m_TitleArea;
        private Rectangle m_TitleTextArea;
        private Rectangle m_TitleNumberArea1;
        private Rectangle m_TitleNumberArea2;
        private Rectangle m_LineNumberArea;
        private Rectangle m_RowsArea;
        private Rectangle m_ColumnTitleArea;
        /// <summary>
        /// Small box above the line-number column that shows the selected count when there is no
        /// title bar.
        /// </summary>
        private Rectangle m_SelectedArea;
        private Rectangle m_LineNumberAndRowsArea;
        /// <summary>
        /// Corner where the two scroll bars meet. It is filled by _DrawUnusedArea, and
        /// m_UnusedArea_Focus, one pixel inside it, carries the focus rectangle.
        /// </summary>
        private Rectangle m_UnusedArea;
        private Rectangle m_UnusedArea_Focus;
        private Font m_TitleFont;
        private Font m_TextFont;
        private Font m_TextFontBold;
        /// <summary>
        /// Backing field of p_SelectedCount. Go through the property so that button refresh and the
        /// pending selection-changed flag stay in step.
        /// </summary>
        private int m_Selected;
        private int m_LineNumberWidth;
        private int m_RowsPerPage;
        private int m_RowHeight;
        /// <summary>
        /// While true, OnPaint and _RefreshDrawValues do nothing. LockGraphic returns the previous
        /// value so nested locks unwind correctly and only the outermost unlock repaints.
        /// </summary>
        private bool m_LockGraphic;
        /// <summary>
        /// Set when the rows area height is not a whole multiple of the row height, so the last
        /// visible row is cut off.
        /// </summary>
        private bool m_PartialRowDisplayed;
        /// <summary>
        /// Set when the selection changed under a lock. The next outermost UnlockGraphic turns it
        /// into OnSelChanged, unless a mouse drag or column capture is still running.
        /// </summary>
        private bool m_SelChangedPending;
        /// <summary>
        /// Set while locked when the buttons need a refresh. UnlockGraphic calls RefreshButtons for
        /// it, and RefreshButtons clears it.
        /// </summary>
        private bool m_RefreshButtonPending;
        /// <summary>
        /// Host-set flag saying that edited contents are unsaved. The Save command is enabled only
        /// while it is true and a current row exists.
        /// </summary>
        private bool m_CtrlContentsChanged;
        /// <summary>
        /// While true, OnSelChanged only clears the pending flag and does not call the host. Loads
        /// and swaps set it around their bulk changes.
        /// </summary>
        private bool m_SelChangedLocked;
        private Size m_RadioButtonGlyphSize;
        private Size m_CheckBoxGlyphSize;
        private MyGridData m_Data;
        private MyCapture m_Capture;
        /// <summary>
        /// Stack of data sets that were replaced by a Find or Consolidate view. The last entry is
        /// what _SwappedData_Rem restores.
        /// </summary>
        private MyList<MyGridDataSwapped> m_List_GridDataSwapped;
        /// <summary>
        /// Which kind of data set m_Data currently is. The add, delete and update helpers and the
        /// Find logic branch on it.
        /// </summary>
        private GridSwapMode m_Current_SwapMode;
        private object m_Current_SwapParam;
        /// <summary>
        /// Row recorded by a double click. It is handled, then cleared, by _OnRecordDoubleClick on
        /// the next outermost UnlockGraphic.
        /// </summary>
        private MyGridRowBase m_DoubleClickRow_Pending;
        public MyGridToolTip m_toolTip;
        /// <summary>
        /// Shared by every grid and set only through InitClass. Capture_OnPaint reads the insert
        /// image's width, so InitClass must run before a column drag is painted.
        /// </summary>
        private static Image m_ImgDragColInsert = null;
        private static Cursor m_CursorDragCol = null;
        /// <summary>
        /// Static colour and border settings shared by all grids. _Init replaces the instance each
        /// time a grid is constructed.
        /// </summary>
        public static MyGridDrawInfo m_DrawInfo = new MyGridDrawInfo();
        /// <summary>
        /// Toolbar items and buttons bound by BindCtrls. Commands are looked up in this list by
        /// their GridCmd Tag.
        /// </summary>
        private List<object> m_Ctrls = new List<object>();
        /// <summary>
        /// The single in-place editor over a cell, or null. It is created and torn down only in
        /// _OnDynamicChildCtrl.
        /// </summary>
        private MyDynCtrl m_DynCtrl;
        /// <summary>
        /// Cell and control-zone rectangles last shown as hot. They are kept so _OnHotCellChange
        /// can invalidate the old area when the hover moves.
        /// </summary>
        private Rectangle m_LastHotCellRect = Rectangle.Empty;
        private Rectangle m_LastHotCtrlRect = Rectangle.Empty;
        /// <summary>
        /// Application-wide filter installed while an editor exists, so a click anywhere else
        /// closes the editor.
        /// </summary>
        private MyMessageFilter m_MsgFilter;
        /// <summary>
        /// Column and row under the mouse at the last hit test. _IsHotCell compares cells against
        /// this pair by reference.
        /// </summary>
        private MyGridColumnBase m_LastMouseHitCol;
        private MyGridRowBase m_LastMouseHitRow;
        private IContainer components;
        private MyHScroll myHScroll1;
        private MyVScroll myVScroll1;
        /// <summary>
        /// Set by other code when focus moves by Tab. OnGotFocus uses it only if it is less than 50
        /// ms old, then clears it.
        /// </summary>
        public static MyLastTabInfo LastTabInfo { get; set; }

        /// <summary>
        /// InitializeComponent must come first, because _Init configures the scroll bars it
        /// creates.
        /// </summary>
        public MyGrid()
        {
            InitializeComponent();
            _Init();
        }

        /// <summary>
        /// Sets the column-drag insert marker image and drag cursor shared by all grids.
        /// </summary>
        public static void InitClass(Image DragColInsert, Cursor CursorDragCol)
        {
            m_ImgDragColInsert = DragColInsert;
            m_CursorDragCol = CursorDragCol;
        }

        private void _Init()
        {
            // Creates the tooltip helper, sets the default state and fonts, hooks the scroll bars
            // and the program event, and computes the first layout.
            m_toolTip = new MyGridToolTip(this);

            // Measures the themed radio-button and check-box glyphs once. Their heights centre the
            // glyphs vertically, and the check box width sizes its clickable zone in
            // AnalyzeCtrlHit.
            using (var gfx = this.CreateGraphics())
            {
                m_RadioButtonGlyphSize = RadioButtonRenderer.GetGlyphSize(gfx, RadioButtonState.CheckedNormal);
                m_CheckBoxGlyphSize = CheckBoxRenderer.GetGlyphSize(gfx, CheckBoxState.CheckedNormal);
            }

            m_Data = new MyGridData();
            m_Selected = 0;
            // Selection notifications stay locked until a load method finishes and clears the
            // lock.
            m_SelChangedLocked = true;
            m_CtrlContentsChanged = m_RefreshButtonPending = m_SelChangedPending = m_PartialRowDisplayed = m_LockGraphic = false;
            m_Capture = new MyCapture(this);
            m_Current_SwapMode = GridSwapMode.Standard;
            m_Current_SwapParam = null;
            m_DoubleClickRow_Pending = null;
            m_List_GridDataSwapped = new MyList<MyGridDataSwapped>();
            m_TitleFont = MyAppearance.Font_GridTitle;
            // The new look uses the same Segoe font for normal and bold text. The classic look has
            // a separate bold grid font.
            if (MyDefines.IsNewLook)
            {
                m_TextFont = MyAppearance.Font_Segoe_10;
                m_TextFontBold = MyAppearance.Font_Segoe_10;
            }
            else
            {
                m_TextFont = MyAppearance.Font_Grid;
                m_TextFontBold = MyAppearance.Font_GridBold;
            }
            // Replaces the static draw settings, so every grid created afterwards shares this
            // fresh instance.
            m_DrawInfo = new MyGridDrawInfo();

            // Any scroll bar value change recomputes the layout and invalidates the whole control.
            myHScroll1.SetValueChangedHandler((o) => HScroll_OnCurrentValueChanged(o));
            myHScroll1.p_Appearance = (MyDefines.IsNewLook ? ScrollAppearance.MetroFlat : ScrollAppearance.Default);
            myVScroll1.SetValueChangedHandler((o) => VScroll_OnCurrentValueChanged(o));
            myVScroll1.p_Appearance = (MyDefines.IsNewLook ? ScrollAppearance.MetroFlat : ScrollAppearance.Default);
            // Listens for program-wide control events such as column changes in other grids.
            // Dispose removes this subscription.
            MyEvent.p_ProgramEventHandler += _OnProgEvent;

            _RefreshDrawValues();

            // The control paints everything itself in OnPaint with no background erase (Opaque,
            // AllPaintingInWmPaint), double buffered. Selectable lets it take focus and Tab
            // navigation.
            this.SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.Opaque |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer |
                ControlStyles.Selectable, true);
        }

        /// <summary>
        /// Unhooks the capture mouse handlers and timers, the tooltip, the program event and any
        /// leftover editor message filter. These steps run whether or not disposing is true; only
        /// the designer components depend on it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (m_Capture != null)
                m_Capture.Dispose();
            m_toolTip?.Dispose();

            MyEvent.p_ProgramEventHandler -= _OnProgEvent;

            if (disposing && (components != null))
                components.Dispose();

            _RemHook();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Turns control flags broadcast by other controls into reloads. Columns, Language or Lock
        /// reload the columns. Column order or resize reload them only when this grid has the Synch
        /// flag. Init recalculates widths and re-selects. Sort also reloads the columns, then
        /// fetches a comparer, sorts and scrolls to the first selected row.
        /// </summary>
        private void _OnCtrEvent(CtrlFlag Flags)
        {
            bool bCols = false;
            bool bInit = false;
            bool bSort = false;
            if ((Flags & (CtrlFlag.Columns | CtrlFlag.Language | CtrlFlag.Lock)) != 0)
                bCols = true;
            if ((Flags & (CtrlFlag.GridColumnOrderOrCnt | CtrlFlag.GridColumnResize)) != 0)
            {
                if ((m_Data.p_Flags & GridFlag.Synch) == GridFlag.Synch)
                    bCols = true;
            }
            if ((Flags & CtrlFlag.Init) != 0)
                bInit = true;
            if ((Flags & CtrlFlag.Sort) != 0)
            {
                bCols = true;
                bSort = true;
            }
        
            if (bCols || bInit || bSort)
            {
                bool OldLock;
                LockGraphic(out OldLock);

                try
                {
                    // Keeps the host from getting SelectionChanged while columns or sort order are
                    // half rebuilt. The finally block makes sure the lock is lifted even if a step
                    // throws.
                    m_SelChangedLocked = true;
                    if (bCols)
                        _LoadOrRefreshColumns(true);
                    if (bInit)
                    {
                        m_Data.CalculateColumnWidth();
                        // Unlocks and marks a selection change pending before asking the host to
                        // select a row, so UnlockGraphic reports the result once at the end.
                        m_SelChangedLocked = false;
                        m_SelChangedPending = true;
                        ActionHandler(GridAction.SelectRow);
                    }
                    if (bSort)
                    {
                        m_Data.p_Comparer = (IComparer<MyGridRowBase>)ActionHandler(GridAction.GetComparer);
                        m_Data.Sort();
                        MoveFirstSelIntoView();
                    }
                }
                finally
                {
                    m_SelChangedLocked = false;
                }

                // Restores the lock state taken above. If this is the outermost lock,
                // UnlockGraphic relays out and fires pending notifications, and Update paints at
                // once instead of waiting for the message loop.
                UnlockGraphic(OldLock);
                this.Update();
            }
        }

        /// <summary>
        /// Ignores events once disposed, before data exists, or when the DoNotProcessCtrlEvent flag
        /// is set.
        /// </summary>
        private void _OnProgEvent(object Sender, ProgramEventArgs e)
        {
            if (this.IsDisposed) return;
            if ((m_Data == null) ||
                ((m_Data.p_Flags & GridFlag.DoNotProcessCtrlEvent) == GridFlag.DoNotProcessCtrlEvent))
                return;
        
            // Events this grid fired itself are skipped, so a Synch column change sent from
            // Capture_OnMouseUp_LeftButton does not make the same grid reload its own columns.
            if (Sender != this)
            {
                if (e.EventID == ProgramEvent.Ctrl)
                    _OnCtrEvent(e.ParamAs<CtrlFlag>());
            }
        }

        /// <summary>
        /// Replaces the rows with whatever the host returns for GetRows, sorts with the comparer
        /// already set, recalculates column widths, then asks the host to select a row. Selection
        /// is unlocked and marked pending, so UnlockGraphic sends one SelectionChanged.
        /// </summary>
        public void LoadRows(bool ShowWait)
        {
            bool OldLock;
            LockGraphic(out OldLock);

            try
            {
                MyList<MyGridRowBase> Rows;
                m_SelChangedLocked = true;
                if (ShowWait)
                {
                    Rows = (MyList<MyGridRowBase>)ActionHandler(GridAction.GetRows);
                    m_Data.p_Rows = Rows;
                }
                else
                {
                    Rows = (MyList<MyGridRowBase>)ActionHandler(GridAction.GetRows);
                    m_Data.p_Rows = Rows;
                }
                m_Data.Sort();
                m_Data.CalculateColumnWidth();
                m_SelChangedLocked = false;
                m_SelChangedPending = true;
                ActionHandler(GridAction.SelectRow);
            }
            finally
            {
                m_SelChangedLocked = false;
            }

            UnlockGraphic(OldLock);
            this.Update();
        }

        /// <summary>
        /// Runs a hit test at the real cursor position so the hot cell follows the mouse. Outside
        /// the client area, the point (-1,-1) hits nothing, which clears the hot cell and its
        /// highlight.
        /// </summary>
        private void _OnMouseEnterOrLeave()
        {
            Point p = this.PointToClient(Control.MousePosition);

            if (this.ClientRectangle.Contains(p))
                _HitTest(p);
            else
                _HitTest(new Point(-1, -1));
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            _OnMouseEnterOrLeave();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            _OnMouseEnterOrLeave();
            m_toolTip?.Hide();
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Auto-scroll step for a column drag past the title area edge, by distance in pixels. For
        /// example 30 px gives 5, 80 px gives 10, and 120 px gives 30.
        /// </summary>
        private int _GetColDragMoveStep(int n)
        {
            if (n <= 50)
                return 5;
            else if (n <= 100)
                return 10;
            return 30;
        }

        /// <summary>
        /// Returns the insert slot 0..Count for a column drop at MouseX. Each slot spans from the
        /// middle of the column to its left to the middle of the column to its right. With widths
        /// 100 and 100 starting at x=L, a point below L+50 gives 0, L+50..L+149 gives 1, and
        /// anything further right reaches i == Count and gives 2, an append.
        /// </summary>
        private int _GetColDragInsertIndex(int MouseX)
        {
            int iColHalf;
            // Column positions are taken in client coordinates, so the horizontal scroll offset is
            // subtracted from the title area's left edge.
            int iColLeft = m_ColumnTitleArea.Left - myHScroll1.p_Current;
            for (int i = 0; i < this.p_Columns.Count + 1; i++)
            {
                MyGridColumnBase Col;
                if (i < this.p_Columns.Count)
                    Col = this.p_Columns[i];
                else
                    Col = null;
                MyGridColumnBase LeftCol;
                if (i > 0)
                    LeftCol = this.p_Columns[(i - 1)];
                else
                    LeftCol = null;

                if ((LeftCol == null))
                {
                    iColHalf = Col.p_LimitedWidth / 2;
                    if ((MouseX < iColLeft + iColHalf))
                        return i;
                }
                else if ((Col == null))
                {
                    return i;
                }
                else
                {
                    iColHalf = LeftCol.p_LimitedWidth / 2;
                    int iColHalf2 = Col.p_LimitedWidth / 2;
                    if (((MouseX >= iColLeft - iColHalf) & (MouseX < iColLeft + iColHalf2)))
                        return i;
                }
            
                iColLeft += Col.p_LimitedWidth;
            }
            return 0;
        }

        /// <summary>
        /// Exact runtime type match, so subclasses do not count. A boxed GridFlag or bool from the
        /// host matches its own type.
        /// </summary>
        private bool _CheckType<T>(object Result)
        {
            return Result != null && Result.GetType() == typeof(T);
        }

        /// <summary>
        /// Calls the host handler, if any, then repairs the result for actions whose callers cast
        /// it directly. GetFlags becomes None, GetColumns an empty list, QryDel, SelectionChanging
        /// and CanSwapRows become true, and PreCmdHook and the radio/check queries become false.
        /// Actions not listed pass the host result through unchanged.
        /// </summary>
        public object ActionHandler(GridAction Action, MyGridActionArg Arg)
        {
            object Result = null;
            if ((p_ActionHandler != null))
                Result = p_ActionHandler(this, Action, Arg);

            switch (Action)
            {
                case GridAction.GetFlags:
                    {
                        if (!_CheckType<GridFlag>(Result))
                            Result = GridFlag.None;
                        break;
                    }
                case GridAction.GetColumns:
                    {
                        if (!_CheckType<MyList<MyGridColumnBase>>(Result))
                            Result = new MyList<MyGridColumnBase>();
                        break;
                    }
                // The NoSelectAfterLoad flag forces false whatever the host returned. Otherwise,
                // if the host gave no bool, the grid selects row 0 itself and reports true.
                case GridAction.Select_AfterLoad:
                    {
                        if ((m_Data.p_Flags & GridFlag.NoSelectAfterLoad) == GridFlag.NoSelectAfterLoad)
                        {
                            Result = false;
                        }
                        else if (!_CheckType<bool>(Result))
                        {
                            SelectByRowIndex(0);
                            Result = true;
                        }
                        break;
                    }
                case GridAction.QryDel:
                    {
                        if (!_CheckType<bool>(Result))
                            Result = true;
                        break;
                    }
                case GridAction.IsRadioBtnSet:
                case GridAction.IsCheckBoxSet:
                    {
                        if (!_CheckType<bool>(Result))
                            Result = false;
                        break;
                    }
                case GridAction.SelectionChanging:
                    {
                        if (!_CheckType<bool>(Result))
                            Result = true;
                        break;
                    }
                case GridAction.PreCmdHook:
                    {
                        if (!_CheckType<bool>(Result))
                            Result = false;
                        break;
                    }
                // After a data swap, the Consolidate toolbar button shows as checked while a
                // consolidated view, with or without Find, is active.
                case GridAction.GridDataSwapped:
                    {
                        ToolStripButton cmdConsolidate = _GetBoundCtrl(GridCmd.Consolidate) as ToolStripButton;
                        if (cmdConsolidate != null)
                            cmdConsolidate.Checked = (m_Current_SwapMode == GridSwapMode.Consolidate || m_Current_SwapMode == GridSwapMode.Consolidate_Find);
                        break;
                    }
                case GridAction.CanSwapRows:
                    {
                        if (!_CheckType<bool>(Result))
                            Result = true;
                        break;
                    }
                case GridAction.SetInitText:
                    break;
                case GridAction.SetComparer:
                    break;
                case GridAction.SelectionChanged:
                    break;
                case GridAction.SelectRow:
                    break;
                case GridAction.RadioBtnHit:
                    break;
                case GridAction.CheckBoxHit:
                    break;
            }

            return Result;
        }

        /// <summary>
        /// Convenience overloads that wrap their arguments in a MyGridActionArg and forward to the
        /// main ActionHandler.
        /// </summary>
        public object ActionHandler(GridAction Action)
        {
            return ActionHandler(Action, new MyGridActionArg());
        }

        public object ActionHandler(GridAction Action, MyGridRowBase Row)
        {
            return ActionHandler(Action, new MyGridActionArg(Row));
        }

        public object ActionHandler(GridAction Action, MyGridColumnBase Col)
        {
            return ActionHandler(Action, new MyGridActionArg(Col));
        }

        public object ActionHandler(GridAction Action, MyGridRowBase Row, MyGridColumnBase Col)
        {
            return ActionHandler(Action, new MyGridActionArg(Row, Col));
        }

        public object ActionHandler(GridAction Action, MyGridRowBase Row, MyGridCell Cell)
        {
            return ActionHandler(Action, new MyGridActionArg(Row, Cell));
        }

        /// <summary>
        /// Prepares the grid for a new row or column set. _InitEmptyGrid resets the scroll
        /// positions and zeroes the selected count, the bit-array index is rebuilt,
        /// _RefreshSelectionCount then recounts selections from the rows' own flags, and the scroll
        /// ranges are recomputed.
        /// </summary>
        private void _InitAfterRowColSet()
        {
            if ((m_Data == null))
                throw new Exception();
            _InitEmptyGrid();
            m_Data.InitBitArrayIndex();
            _RefreshSelectionCount();
            _RefreshVScrollBar();
            _RefreshHScrollBar();
        }

        /// <summary>
        /// Full first load of data already in m_Data: init, sort, widths, then host SelectRow. An
        /// exception is shown to the user. The finally block always unlocks and marks the selection
        /// pending, so the host hears about the selection once.
        /// </summary>
        private void _InitialLoad()
        {
            if ((m_Data == null))
                throw new Exception();
            bool OldLock;
            LockGraphic(out OldLock);

            try
            {
                m_SelChangedLocked = true;
                _InitAfterRowColSet();
                m_Data.Sort();
                m_Data.CalculateColumnWidth();
                ActionHandler(GridAction.SelectRow);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            finally
            {
                m_SelChangedLocked = false;
                m_SelChangedPending = true;
                UnlockGraphic(OldLock);
                this.Update();
                RefreshButtons();
            }
        }

        public void InitialSort()
        {
            _InitialLoad();
        }

        /// <summary>
        /// Attaches a host handler and data, or an empty MyGridData when Data is null. The handler
        /// must be set before the flags and columns are asked for, because both come from it.
        /// Columns are fetched only when the data has none, so a data set that already carries
        /// columns keeps them.
        /// </summary>
        public void BindGridData(GridActionHandler Handler, MyGridData Data)
        {
            myHScroll1.p_Current = 0;
            myVScroll1.p_Current = 0;
            p_SelectedCount = 0;

            p_ActionHandler = Handler;
            if (Data == null)
                m_Data = new MyGridData();
            else
                m_Data = Data;
            m_Data.p_Flags = (GridFlag)ActionHandler(GridAction.GetFlags);
            if (m_Data.p_Columns.Count == 0)
                m_Data.p_Columns = (MyList<MyGridColumnBase>)(ActionHandler(GridAction.GetColumns));
            m_Data.InitBitArrayIndex();

            _RefreshHScrollBar();
            this.Refresh();
        }

        public void BindGridData(GridActionHandler Handler)
        {
            BindGridData(Handler, null);
        }

        /// <summary>
        /// Loads rows under a lock. Given rows replace the current ones; with null, existing rows
        /// are kept, or fetched from the host when there are none. Sorting happens only with the
        /// Sort flag, using a comparer fetched fresh. Exceptions are swallowed, and the finally
        /// block always unlocks and refreshes the buttons.
        /// </summary>
        public void HeavyLoad(MyList<MyGridRowBase> Rows)
        {
            bool OldLock;
            LockGraphic(out OldLock);

            try
            {
                m_SelChangedLocked = true;
                if ((Rows != null))
                    m_Data.p_Rows = Rows;
                else if ((m_Data.p_Rows == null))
                    m_Data.p_Rows = (MyList<MyGridRowBase>)(ActionHandler(GridAction.GetRows));
                if ((m_Data.p_Flags & GridFlag.Sort) == GridFlag.Sort)
                {
                    m_Data.p_Comparer = (IComparer<MyGridRowBase>)(ActionHandler(GridAction.GetComparer));
                    m_Data.Sort();
                }
                m_Data.CalculateColumnWidth();
                _RefreshHScrollBar();
                _RefreshSelectionCount();
                _RefreshVScrollBar();
                // Select_AfterLoad yields a bool whenever the repair logic in ActionHandler
                // applies, and then a selection change is recorded as pending.
                if (_CheckType<bool>(ActionHandler(GridAction.Select_AfterLoad)))
                    m_SelChangedPending = true;
            }
            catch
            {
            }
            finally
            {
                m_SelChangedLocked = false;
                UnlockGraphic(OldLock);
                this.Update();
                RefreshButtons();
            }
        }

        public void HeavyLoad()
        {
            HeavyLoad(null);
        }

        /// <summary>
        /// Installs GridData as the current data. With Flags None the flags come from the host,
        /// otherwise Flags is used as given. The LoadCol, LoadComparer and Sort flags decide
        /// whether columns and comparer are fetched and whether rows are sorted, which happens
        /// before the lock is taken.
        /// </summary>
        public void QuickLoad(MyGridData GridData, GridFlag Flags)
        {
            m_Data = GridData;
            if (Flags == GridFlag.None)
            {
                m_Data.p_Flags = (GridFlag)(ActionHandler(GridAction.GetFlags));
            }
            else
            {
                m_Data.p_Flags = Flags;
            }
            if ((m_Data.p_Flags & GridFlag.LoadCol) == GridFlag.LoadCol)
                m_Data.p_Columns = (MyList<MyGridColumnBase>)(ActionHandler(GridAction.GetColumns));
            if ((m_Data.p_Flags & GridFlag.LoadComparer) == GridFlag.LoadComparer)
                m_Data.p_Comparer = (IComparer<MyGridRowBase>)(ActionHandler(GridAction.GetComparer));
            if ((m_Data.p_Flags & GridFlag.Sort) == GridFlag.Sort)
                m_Data.Sort();

            bool OldLock;
            LockGraphic(out OldLock);
            try
            {
                // Init resets scroll and recounts selections, then the host gets Select_AfterLoad
                // followed by SelectRow. Errors are swallowed, and the finally block always
                // unlocks with a pending selection change.
                m_SelChangedLocked = true;
                _InitAfterRowColSet();
                m_Data.CalculateColumnWidth();
                ActionHandler(GridAction.Select_AfterLoad);
                ActionHandler(GridAction.SelectRow);
            }
            catch
            {
            }
            finally
            {
                m_SelChangedLocked = false;
                m_SelChangedPending = true;
                UnlockGraphic(OldLock);
                this.Update();
                RefreshButtons();
            }
        }

        public void QuickLoad(MyGridData GridData)
        {
            QuickLoad(GridData, GridFlag.None);
        }

        public void QuickLoad()
        {
            QuickLoad(m_Data, GridFlag.None);
        }

        public void QuickLoad(MyList<MyGridRowBase> Rows)
        {
            QuickLoad(new MyGridData(Rows), GridFlag.None);
        }

        public GridSwapMode GetSwapMode()
        {
            return m_Current_SwapMode;
        }

        /// <summary>
        /// Returns the parameter stored with the current swap only when its runtime type is exactly
        /// T, otherwise default(T).
        /// </summary>
        public T GetSwapParam<T>()
        {
            if ((m_Current_SwapParam != null) && m_Current_SwapParam.GetType() == typeof(T))
                return (T)m_Current_SwapParam;
            return default(T);
        }

        /// <summary>
        /// Pushes the current data onto the swap stack, with its mode, vertical scroll position and
        /// parameter, only when it is a Standard or Consolidate view. A Find view is not pushed, so
        /// a new Find replaces the old result instead of stacking on it. The new mode, data and
        /// parameter then become current.
        /// </summary>
        private void _SwappedData_Add(GridSwapMode NewSwapMode, MyGridData NewGridData, object NewParam)
        {
            switch (m_Current_SwapMode)
            {
                case GridSwapMode.Standard:
                    this.m_List_GridDataSwapped.Add(MyGridDataSwapped.New(GridSwapMode.Standard, this.m_Data, this.myVScroll1.p_Current, this.m_Current_SwapParam));
                    break;
                case GridSwapMode.Standard_Find:
                    break;
                case GridSwapMode.Consolidate:
                    this.m_List_GridDataSwapped.Add(MyGridDataSwapped.New(GridSwapMode.Consolidate, this.m_Data, this.myVScroll1.p_Current, this.m_Current_SwapParam));
                    break;
                case GridSwapMode.Consolidate_Find:
                    break;
                default:
                    break;
            }

            m_Current_SwapMode = NewSwapMode;
            m_Data = NewGridData;
            this.m_Current_SwapParam = NewParam;
        }

        /// <summary>
        /// After a push, the new data takes the host's current flags, and its comparer is fetched
        /// only with LoadComparer. Its columns are not reloaded.
        /// </summary>
        private void _SwappedData_InitAfterAdd()
        {
            this.m_Data.p_Flags = (GridFlag)ActionHandler(GridAction.GetFlags);
            if ((this.m_Data.p_Flags & GridFlag.LoadComparer) == GridFlag.LoadComparer)
                this.m_Data.p_Comparer = (IComparer<MyGridRowBase>)(ActionHandler(GridAction.GetComparer));

            this._InitAfterRowColSet();
        }

        /// <summary>
        /// Switches to new data, used for consolidation. It needs a bound Find text box and does
        /// nothing without one. The box's text is captured first so the cleanup can put it back.
        /// </summary>
        private void _GridData_Add(GridSwapMode NewSwapMode, MyGridData NewGridData, object NewParam)
        {
            MyTextBox FindCtrl = _GetBoundCtrl(GridCmd.Find) as MyTextBox;
            if (FindCtrl == null)
                return;
            string FindText = FindCtrl.p_TextBox.Text;

            bool OldLock;
            LockGraphic(out OldLock);

            try
            {
                m_SelChangedLocked = true;
                _SwappedData_Add(NewSwapMode, NewGridData, NewParam);
            }
            catch
            {
            }
            finally
            {
                // The cleanup is told to run only the after-add initialisation.
                bool RemSwapMode = false;
                bool AddSwapMode = true;
                _SwappedData_CleanUp(OldLock, RemSwapMode, AddSwapMode, FindCtrl, FindText);
            }
        }

        public void OnConsolidate(MyGridData NewGridData, object NewParam)
        {
            _GridData_Add(GridSwapMode.Consolidate, NewGridData, NewParam);
        }

        /// <summary>
        /// Top of the swap stack, which is the data underneath the current view, or null when
        /// nothing is stacked.
        /// </summary>
        private MyGridData _SwappedData_GetGridData()
        {
            if (m_List_GridDataSwapped.Count > 0)
            {
                MyGridDataSwapped GridDataSwapped = m_List_GridDataSwapped[m_List_GridDataSwapped.Count - 1];
                return GridDataSwapped.m_GridData;
            }

            return null;
        }

        /// <summary>
        /// Pops the top entry and restores its mode, data, parameter and vertical scroll position.
        /// An empty stack leaves everything unchanged.
        /// </summary>
        private void _SwappedData_Rem()
        {
            if (m_List_GridDataSwapped.Count > 0)
            {
                var Data = m_List_GridDataSwapped[m_List_GridDataSwapped.Count - 1];
                m_List_GridDataSwapped.RemoveAt(m_List_GridDataSwapped.Count - 1);
                m_Current_SwapMode = Data.m_Mode;
                m_Data = Data.m_GridData;
                m_Current_SwapParam = Data.m_Param;
            
                myVScroll1.p_Current = Data.m_Current;
            }
        }

        /// <summary>
        /// After a pop, re-initialises scroll and selection count, then scrolls the first selected
        /// row, or row 0 if none is selected, into the middle of the view.
        /// </summary>
        private void _SwappedData_InitAfterRem()
        {
            _InitAfterRowColSet();
            int i = m_Data.p_Rows.FindIndex((r) => r.GetRowSelect());
            if ((i < 0) || i >= m_Data.p_Rows.Count)
                i = 0;
            _ChangeSelection(SelFlag.MoveIntoViewMiddle, i);
        }

        /// <summary>
        /// Returns to the previous data set. Nothing happens with an empty stack or without a bound
        /// Find box. An empty find text is passed, so the box is cleared afterwards.
        /// </summary>
        private void _GridData_Rem()
        {
            if (m_List_GridDataSwapped.Count <= 0)
                return;

            MyTextBox FindCtrl = _GetBoundCtrl(GridCmd.Find) as MyTextBox;
            if (FindCtrl == null)
                return;

            bool OldLock;
            LockGraphic(out OldLock);

            try
            {
                m_SelChangedLocked = true;
                _SwappedData_Rem();
            }
            catch
            {
            }
            finally
            {
                bool InitAfterRem = true;
                bool InitAfterAdd = false;
                _SwappedData_CleanUp(OldLock, InitAfterRem, InitAfterAdd, FindCtrl, string.Empty);
            }
        }

        /// <summary>
        /// Appends a row to the current data and returns its index. In a Find view stacked directly
        /// on a Standard view, the row is also appended to the full list, so it survives restoring.
        /// Any other mode refuses with a debug message and returns -1.
        /// </summary>
        private int _AddRow(MyGridRowBase Row)
        {
            switch (m_Current_SwapMode)
            {
                case GridSwapMode.Standard:
                    return m_Data.p_Rows.Add(Row);
                case GridSwapMode.Standard_Find:
                    if ((m_List_GridDataSwapped.Count == 1) && (m_List_GridDataSwapped[0].m_Mode == GridSwapMode.Standard))
                        m_List_GridDataSwapped[0].m_GridData.p_Rows.Add(Row);
                    return m_Data.p_Rows.Add(Row);
                default:
                    MyEnvironment.ShowDebugMsgBox("Grid: Add not allowed");
                    break;
            }
            return -1;
        }

        /// <summary>
        /// Removes a row, mirroring the removal into the full list when a Find view sits directly
        /// on a Standard view. Other modes refuse with a debug message and return false.
        /// </summary>
        private bool _DelRow(MyGridRowBase Row)
        {
            switch (m_Current_SwapMode)
            {
                case GridSwapMode.Standard:
                    return m_Data.p_Rows.Remove(Row);
                case GridSwapMode.Standard_Find:
                    if ((m_List_GridDataSwapped.Count == 1) && (m_List_GridDataSwapped[0].m_Mode == GridSwapMode.Standard))
                        m_List_GridDataSwapped[0].m_GridData.p_Rows.Remove(Row);
                    return m_Data.p_Rows.Remove(Row);
                default:
                    MyEnvironment.ShowDebugMsgBox("Grid: Del not allowed");
                    break;
            }
            return false;
        }

        /// <summary>
        /// Replaces the row at Index and returns the index reported by Modify. In a Find view the
        /// matching row in the full list is located by p_Compare_ID instead of by index, because
        /// positions differ between the find result and the full list.
        /// </summary>
        private int _UpdRow(int Index, MyGridRowBase NewRow)
        {
            GridSwapMode sm = m_Current_SwapMode;

            switch (sm)
            {
                case GridSwapMode.Standard:
                    return m_Data.p_Rows.Modify(Index, NewRow);
                case GridSwapMode.Standard_Find:
                    MyGridData m_GridData_Prev = ((m_List_GridDataSwapped.Count == 1) && (m_List_GridDataSwapped[0].m_Mode == GridSwapMode.Standard)) ? m_List_GridDataSwapped[0].m_GridData : null;
                    if (m_GridData_Prev != null)
                    {
                        int i = m_GridData_Prev.p_Rows.FindIndex((r) => r.p_Compare_ID.CompareTo(NewRow.p_Compare_ID) == 0);
                        if (i >= 0 && i < m_GridData_Prev.p_Rows.Count)
                            m_GridData_Prev.p_Rows.Modify(i, NewRow);
                    }
                    return m_Data.p_Rows.Modify(Index, NewRow);
                default:
                    MyEnvironment.ShowDebugMsgBox("Grid: Upd not allowed");
                    break;
            }
            return -1;
        }

        /// <summary>
        /// Asks the host for columns again, rebuilds the bit-array index and the horizontal scroll
        /// range. With Force the old column list is cleared before the new one is assigned.
        /// </summary>
        private void _LoadOrRefreshColumns(bool Force)
        {
            if (Force)
                m_Data.p_Columns = null;
            m_Data.p_Columns = (MyList<MyGridColumnBase>)(ActionHandler(GridAction.GetColumns));
            m_Data.InitBitArrayIndex();
            this._RefreshHScrollBar();
        }

        /// <summary>
        /// Recounts the selected rows. The current row index is set only when exactly one row is
        /// selected: rows 2 and 5 selected give a count of 2 and index -1, while row 5 alone gives
        /// a count of 1 and index 5.
        /// </summary>
        private void _RefreshSelectionCount()
        {
            int SelIndex = -1;
        
            p_SelectedCount = 0;
            for (int i = 0; i < m_Data.p_Rows.Count; i++)
            {
                if (m_Data.p_Rows[i].GetRowSelect())
                {
                    p_SelectedCount++;
                    if (1 == p_SelectedCount)
                        SelIndex = i;
                    else
                        SelIndex = INVALDE_ROW_INDEX;
                }
            }
            m_Data.p_CurrentRowIndex = SelIndex;
        }

        /// <summary>
        /// Lets the host veto a selection change. With no handler or a non-bool result the answer
        /// is true.
        /// </summary>
        private bool _OnRecordSelChanging()
        {
            return (bool)(ActionHandler(GridAction.SelectionChanging));
        }

        private void _OnRecSel_CtrlKey(MyMouseHit Hit)
        {
            _ChangeSelection(SelFlag.ToggleSel, Hit.p_RowIndex);
        }

        /// <summary>
        /// Shift-click selects from the capture anchor to the clicked row. An anchor of -1 is
        /// clamped to 0 by _ChangeSelection, so the range then starts at the first row.
        /// </summary>
        private void _OnRecSel_ShiftKey(MyMouseHit Hit)
        {
            _ChangeSelection(SelFlag.SelRange, Hit.p_RowIndex, m_Capture.p_LastRowIndex, 0);
        }

        /// <summary>
        /// Auto-scroll speed in rows for a drag-select past the rows area, by how far the hit row
        /// lies outside the view: 1-3 give 1, 4-5 give 2, 6-8 give 3, 9-10 give 4, and more give 5.
        /// </summary>
        private int _GetLinesToMove(int n)
        {
            if (n <= 3)
                return 1;
            else if (n <= 5)
                return 2;
            else if (n <= 8)
                return 3;
            else if (n <= 10)
                return 4;
            return 5;
        }

        /// <summary>
        /// Extends a drag selection from the anchor row to the row under the mouse, scrolling when
        /// the mouse is above or below the rows area.
        /// </summary>
        private void _OnRecSel(MyMouseHit Hit)
        {
            int n = 0;
            SelFlag Flags = SelFlag.None;
            // Integer division truncates toward zero, so a point less than one row above the area
            // maps onto the top visible row. Stepping the index one further makes the distance 1
            // so scrolling starts; the bottom edge gets the same one-row push.
            if (Hit.p_HitPoint.Y < m_RowsArea.Top) // Top of the grid is reached
            {
                if (myVScroll1.p_Current - Hit.p_RowIndex == 0)
                    Hit.m_CellIndex.Y -= 1;
            }
            else if (Hit.p_HitPoint.Y > m_RowsArea.Bottom) // Bottom of the grid is reached
            {
                if (Hit.p_RowIndex - (myVScroll1.p_Current + m_RowsPerPage) == 0)
                    Hit.m_CellIndex.Y += 1;
            }

            // Example: top row 40 and mouse 50 px above gives (-50)/20 = -2, so row 38. The
            // distance of 2 gives n = -1, which selects 38..37 and scrolls up one row.
            if (Hit.p_HitPoint.Y < m_RowsArea.Top) // Top of the grid is reached
            {
                Flags = SelFlag.MoveUp;
                n = _GetLinesToMove(myVScroll1.p_Current - Hit.p_RowIndex) * -1;
            }
            else if (Hit.p_HitPoint.Y > m_RowsArea.Bottom) // Bottom of the grid is reached
            {
                Flags = SelFlag.MoveDown;
                n = _GetLinesToMove(Hit.p_RowIndex - (myVScroll1.p_Current + m_RowsPerPage));
            }

            if (n != 0)
            {
                Flags |= SelFlag.SelRange;
                _ChangeSelection(Flags, Hit.p_RowIndex, Hit.p_RowIndex + n, Math.Abs(n));
            }
            // Resets the selection to exactly the range between the row reached, including the
            // scroll step, and the anchor.
            _ChangeSelection(SelFlag.SelRange | SelFlag.ClearSel, Hit.p_RowIndex + n, m_Capture.p_LastRowIndex, 0);
        }

        private void _OnRecSel(Point MouseLocation)
        {
            _OnRecSel(_HitTest(MouseLocation));
        }

        /// <summary>
        /// One wheel notch has a Delta of 120. With 3 scroll lines per notch the view moves 3 rows,
        /// and a positive delta scrolls up. Any open editor is closed first, because it would not
        /// follow the scroll.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (m_DynCtrl != null && m_DynCtrl.m_Ctrl is ComboBox cb && cb.DroppedDown) return; // Mono hands the open list's wheel on to the grid
            int n = e.Delta * SystemInformation.MouseWheelScrollLines / 120;
            _OnDynamicChildCtrl(DynamicChildCtrlMode.CtrlDestroy);
            myVScroll1.p_Current = myVScroll1.p_Current - n;
            base.OnMouseWheel(e);
        }

        /// <summary>
        /// Editor bounds one pixel wider than the cell, with a fixed height of 21 for a TextBox and
        /// 19 for a ComboBox. Any other type throws.
        /// </summary>
        private Rectangle GetDynCtrlBounds(GridCellCtrlType type, Rectangle cellRect)
        {
            switch (type)
            {
                case GridCellCtrlType.TextBox:
                    {
                        return new Rectangle(cellRect.Left, cellRect.Top, cellRect.Width + 1, 21);
                    }
                case GridCellCtrlType.ComboBox:
                    {
                        return new Rectangle(cellRect.Left, cellRect.Top, cellRect.Width + 1, 19);
                    }
            }
            throw new Exception();
        }

        /// <summary>
        /// Central editor lifecycle. Create, CreateByMouseHit and Destroy all first tear down the
        /// existing editor. A create then builds a TextBox or ComboBox over a valid editable cell,
        /// and CtrlChanged forwards edits to the host as DynCtrl_Chg.
        /// </summary>
        private void _OnDynamicChildCtrl(DynamicChildCtrlMode Mode, Point cellIndex)
        {
            if ((Mode == DynamicChildCtrlMode.CtrlCreate || Mode == DynamicChildCtrlMode.CtrlCreateByMouseHit || Mode == DynamicChildCtrlMode.CtrlDestroy) && (m_DynCtrl != null))
            {
                if (m_DynCtrl.m_Type == GridCellCtrlType.TextBox)
                {
                    // The typed text is copied out before the control is removed, so the host's
                    // DynCtrl_Destroy handler can read the final value.
                    MyDynCtrl_TextBox DynCtrl = (MyDynCtrl_TextBox)m_DynCtrl;
                    DynCtrl.m_Text = DynCtrl.p_TextBox.p_TextBox.Text;
                }
                ActionHandler(GridAction.DynCtrl_Destroy, new MyGridActionArg(m_DynCtrl));
                this.Controls.Remove(m_DynCtrl.m_Ctrl);
                _RemHook();
                this.Invalidate(m_DynCtrl.m_CellRect);
                // The cell is repainted synchronously while the editor reference still exists,
                // then the corner is invalidated because its focus rectangle depends on an editor
                // being present.
                this.Update();
                m_DynCtrl = null;
                this.Invalidate(m_UnusedArea);
            }

            if ((Mode == DynamicChildCtrlMode.CtrlCreateByMouseHit || Mode == DynamicChildCtrlMode.CtrlCreate))
            {
                if ((this.IsCellIndex(cellIndex) == true))
                {
                    MyGridColumnBase Col = m_Data.p_Columns[(cellIndex.X)];
                    MyGridRowBase Row = m_Data.p_Rows[(cellIndex.Y)];
                    GridCellFlag flag = Row.GetCellFlag(Col);

                    bool bCtrl;
                    // A ComboBox cell is editable unless it carries ComboBox_Disabled. A TextBox
                    // cell is always editable, and any other cell is not.
                    if ((flag & GridCellFlag.HasComboBox) == GridCellFlag.HasComboBox)
                        bCtrl = ((flag & GridCellFlag.ComboBox_Disabled) == 0);
                    else if ((flag & GridCellFlag.HasTextBox) == GridCellFlag.HasTextBox)
                        bCtrl = true;
                    else
                        bCtrl = false;

                    if (bCtrl)
                    {
                        // Scrolls the cell into view if needed and returns its rectangle in client
                        // coordinates after scrolling.
                        Rectangle rc = MoveIntoView(cellIndex);
                        // _GetCtrlType checks TextBox before ComboBox, so a cell flagged with both
                        // gets a TextBox.
                        var ctrlType = _GetCtrlType(Row, Col);

                        switch (ctrlType)
                        {
                            case GridCellCtrlType.TextBox:
                                {
                                    MyTextBox TextBox = new MyTextBox();
                                    TextBox.p_TextBox.Font = MyAppearance.Font_SansSerif_8;
                                    TextBox.Bounds = GetDynCtrlBounds(ctrlType, rc);
                                    TextBox.p_TextBox.TextChanged += this.DynamicTextBox_TextChanged;
                                    m_DynCtrl = new MyDynCtrl_TextBox(TextBox, new MyGridCell(Row, Col), rc, cellIndex);
                                    break;
                                }
                            case GridCellCtrlType.ComboBox:
                                {
                                    MyComboBox ComboBox = new MyComboBox(true);
                                    ComboBox.Bounds = GetDynCtrlBounds(ctrlType, rc);
                                    ComboBox.SelectedIndexChanged += this.DynamicComboBox_SelectedIndexChanged;
                                    ComboBox.DropDownClosed += this.DynamicComboBox_DropDownClosed;
                                    m_DynCtrl = new MyDynCtrl_ComboBox(ComboBox, new MyGridCell(Row, Col), rc, cellIndex);
                                    break;
                                }
                            default:
                                m_DynCtrl = null;
                                break;
                        }
                    
                        if (m_DynCtrl != null)
                        {
                            // The host's DynCtrl_Init fills the editor first. For a TextBox the
                            // initial text is assigned afterwards, and because TextChanged is
                            // already wired this can also send DynCtrl_Chg.
                            ActionHandler(GridAction.DynCtrl_Init, new MyGridActionArg(m_DynCtrl));
                            if (ctrlType == GridCellCtrlType.TextBox)
                            {
                                MyDynCtrl_TextBox DynCtrl = (MyDynCtrl_TextBox)m_DynCtrl;
                                DynCtrl.p_TextBox.p_TextBox.Text = DynCtrl.m_Text_Initial;
                            }
                            this.Controls.Add(m_DynCtrl.m_Ctrl);
                            // Installs the message filter so that a left click on any other
                            // control closes this editor.
                            this._AddHook(m_DynCtrl.m_Ctrl);
                            m_DynCtrl.m_Ctrl.Focus();
                            this.Invalidate(m_UnusedArea);
                            m_DynCtrl.m_Ctrl.Update();
                            // A ComboBox opened by a mouse click drops its list at once. One
                            // reached by Tab or code stays closed.
                            if ((ctrlType == GridCellCtrlType.ComboBox) && Mode == DynamicChildCtrlMode.CtrlCreateByMouseHit)
                            {
                                ((MyComboBox)m_DynCtrl.m_Ctrl).DroppedDown = true;
                            }
                        }
                    }
                }
            }
            else if (Mode == DynamicChildCtrlMode.CtrlChanged && m_DynCtrl != null)
            {
                ActionHandler(GridAction.DynCtrl_Chg, new MyGridActionArg(m_DynCtrl));
            }
        }

        /// <summary>
        /// Keeps the editor's text copy current on every keystroke and forwards it as a change.
        /// </summary>
        private void DynamicTextBox_TextChanged(object sender, EventArgs e)
        {
            MyDynCtrl_TextBox DynCtrl = this.m_DynCtrl as MyDynCtrl_TextBox;
            if (DynCtrl != null)
            {
                DynCtrl.m_Text = DynCtrl.p_TextBox.p_TextBox.Text;
                _OnDynamicChildCtrl(DynamicChildCtrlMode.CtrlChanged);
            }
        }

        /// <summary>
        /// Both closing the drop-down and changing the index report a change, so the host can see
        /// two notifications for one pick.
        /// </summary>
        private void DynamicComboBox_DropDownClosed(object sender, EventArgs e)
        {
            _OnDynamicChildCtrl(DynamicChildCtrlMode.CtrlChanged);
        }

        private void DynamicComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            _OnDynamicChildCtrl(DynamicChildCtrlMode.CtrlChanged);
        }

        /// <summary>
        /// The invalid cell (-1,-1) makes the create branch do nothing, so this overload is used
        /// for Destroy and CtrlChanged.
        /// </summary>
        private void _OnDynamicChildCtrl(DynamicChildCtrlMode Mode)
        {
            _OnDynamicChildCtrl(Mode, new Point(-1, -1));
        }

        /// <summary>
        /// One filter instance is reused; it is pointed at the new editor and registered each time
        /// an editor is created.
        /// </summary>
        private void _AddHook(Control c)
        {
            if (m_MsgFilter == null)
                m_MsgFilter = new MyMessageFilter(this);
            m_MsgFilter.m_Ctrl = c;
            Application.AddMessageFilter(m_MsgFilter);
        }

        /// <summary>
        /// Detaches the filter from its control and unregisters it. It is called on editor teardown
        /// and from Dispose.
        /// </summary>
        private void _RemHook()
        {
            if (m_MsgFilter != null)
            {
                m_MsgFilter.m_Ctrl = null;
                Application.RemoveMessageFilter(m_MsgFilter);
            }
        }

        public bool IsCellIndex(Point pt)
        {
            // True only when both indexes fall inside the current column and row lists.
            return ((pt.X >= 0) && (pt.X < this.m_Data.p_Columns.Count) && (pt.Y >= 0) && (pt.Y < this.m_Data.p_Rows.Count));
        }

        public bool IsRowIndex(int RowIndex)
        {
            return ((RowIndex >= 0) && (RowIndex < this.m_Data.p_Rows.Count));
        }

        public bool IsLastRowIndex(int RowIndex)
        {
            return ((RowIndex >= 0) && (RowIndex < this.m_Data.p_Rows.Count) && (RowIndex == this.m_Data.p_Rows.Count - 1));
        }

        public void HScroll_OnCurrentValueChanged(object Tag)
        {
            this._RefreshDrawValues();
        }

        /// <summary>
        /// Returns the previous lock state so the matching UnlockGraphic can restore it. Nested
        /// lock/unlock pairs therefore only take effect at the outermost level.
        /// </summary>
        public void LockGraphic(out bool OldLock)
        {
            OldLock = m_LockGraphic;
            m_LockGraphic = true;
        }

        /// <summary>
        /// Restores the saved state. When that leaves the grid unlocked, it relays out, then
        /// handles pending selection, button and double-click work in that order.
        /// </summary>
        public void UnlockGraphic(bool OldLock)
        {
            m_LockGraphic = OldLock;
            if (m_LockGraphic == false)
            {
                this._RefreshDrawValues();

                if (this._p_SelChangedPending)
                {
                    // During drag-selection or column capture the SelectionChanged notification is
                    // held back. The pending flag stays set until an unlock happens with capture
                    // idle or in a Ctrl/Shift click.
                    switch (m_Capture.p_Mode)
                    {
                        case CaptureMode.No:
                        case CaptureMode.OnRec_Sel_CtrlKey:
                        case CaptureMode.OnRec_Sel_ShiftKey:
                            OnSelChanged();
                            break;
                    }
                }

                if (this._p_RefreshButtonPending)
                    RefreshButtons();

                if (m_DoubleClickRow_Pending != null)
                    this._OnRecordDoubleClick();
            }
        }

        /// <summary>
        /// Recomputes every layout rectangle and the scroll bars from the control size. It does
        /// nothing while locked or before data exists.
        /// </summary>
        private void _RefreshDrawValues()
        {
            if ((m_Data == null) || (m_LockGraphic == true))
                return;

            using (var gfx = CreateGraphics())
            {
                // Row height is fixed at 20 px. The column title row uses the same height.
                m_RowHeight = 20;

                // The title bar is two text lines tall. On its right, two stacked boxes as wide as
                // "123456" plus 4 px show the selected and total counts.
                if (m_Data.p_HasTitle)
                {
                    SizeF sz = (SizeF)(TextRenderer.MeasureText("123456", m_TextFont));
                    sz.Width += 4;
                    m_TitleArea = new Rectangle(0, 0, this.Width - 1, (m_TextFont.Height + 1) * 2);
                    m_TitleTextArea = m_TitleArea;
                    m_TitleTextArea.Width -= (int)sz.Width;

                    m_TitleNumberArea1 = new Rectangle(m_TitleTextArea.Right, m_TitleArea.Y, (int)sz.Width, m_TitleArea.Height / 2);
                    m_TitleNumberArea2 = m_TitleNumberArea1;
                    m_TitleNumberArea2.Offset(0, m_TitleNumberArea1.Height);
                }
                else
                    m_TitleArea = new Rectangle(0, 0, 0, 0);

                // Height left for rows. Example: Height 520, no title and a 19 px horizontal bar
                // give 520-0-20-19 = 481, so 24 full rows with a partial one (481 % 20 = 1).
                int h = this.Height - m_TitleArea.Bottom - m_RowHeight - myHScroll1.Height;
                m_RowsPerPage = h / m_RowHeight;
                m_PartialRowDisplayed = ((h % m_RowHeight) != 0);

                if (m_Data.p_HasLineNumber == true)
                {
                    // The line-number column is sized to the wider of the row count and 1000 in
                    // bold, plus 10 px, and at least 30. With 50 rows it fits "1000".
                    SizeF szLineNumber = (SizeF)(TextRenderer.MeasureText(Math.Max(p_Count, 1000).ToString(), m_TextFontBold));
                    m_LineNumberWidth = Math.Max((int)(szLineNumber.Width += 10), 30);
                }
                else
                    m_LineNumberWidth = 0;

                // In the new look the column title row is one pixel taller and the line numbers
                // start one pixel lower, leaving room for the lines drawn in _DrawLines.
                if (MyDefines.IsNewLook == true)
                {
                    m_ColumnTitleArea = new Rectangle(m_LineNumberWidth, m_TitleArea.Bottom, this.Width - m_LineNumberWidth - 1, this.m_RowHeight + 1);
                    m_LineNumberArea = new Rectangle(0, m_ColumnTitleArea.Bottom + 1, m_LineNumberWidth, this.Height - m_TitleArea.Height - myHScroll1.Height - m_ColumnTitleArea.Height - 2);
                }
                else
                {
                    m_ColumnTitleArea = new Rectangle(m_LineNumberWidth, m_TitleArea.Bottom, this.Width - m_LineNumberWidth - 1, this.m_RowHeight);
                    m_LineNumberArea = new Rectangle(0, m_ColumnTitleArea.Bottom, m_LineNumberWidth, this.Height - m_TitleArea.Height - myHScroll1.Height - m_ColumnTitleArea.Height - 1);
                }

                m_SelectedArea = new Rectangle(0, m_TitleArea.Bottom, m_LineNumberWidth, m_ColumnTitleArea.Height);
                // The scroll bars are positioned by hand: the vertical bar to the right of the
                // rows below the column titles, the horizontal bar under the rows to the right of
                // the line numbers.
                myVScroll1.Location = new Point(this.Width - myVScroll1.Width, m_ColumnTitleArea.Bottom);
                myVScroll1.Height = this.Height - myVScroll1.Location.Y - myHScroll1.Height + 1;
                myHScroll1.Location = new Point(m_LineNumberWidth, this.Height - myHScroll1.Height);
                myHScroll1.Width = this.Width - myVScroll1.Width - m_LineNumberWidth + 1;
                if (MyDefines.IsNewLook == true)
                    m_RowsArea = new Rectangle(m_LineNumberWidth, m_ColumnTitleArea.Bottom + 1, myHScroll1.Width + 1, myVScroll1.Height + 1);
                else
                    m_RowsArea = new Rectangle(m_LineNumberWidth, m_ColumnTitleArea.Bottom, myHScroll1.Width + 1, myVScroll1.Height + 1);

                m_LineNumberAndRowsArea = new Rectangle(m_LineNumberArea.Left, m_LineNumberArea.Top, (m_LineNumberArea.Width + m_RowsArea.Width), m_RowsArea.Height);
                // Scroll ranges depend on RowsPerPage and the horizontal bar's width, so they are
                // refreshed only after both are set.
                _RefreshVScrollBar();
                _RefreshHScrollBar();
                m_UnusedArea = new Rectangle(this.Width - myVScroll1.Width, this.Height - myHScroll1.Height, myVScroll1.Width - 1, myHScroll1.Height - 1);
                m_UnusedArea_Focus = new Rectangle(m_UnusedArea.X + 1, m_UnusedArea.Y + 1, m_UnusedArea.Width - 1, m_UnusedArea.Height - 1);
                // Every relayout, which includes every scroll, invalidates the whole control.
                this.Invalidate();
            }
        }

        public int RowsPerPage
        {
            get
            {
                return m_RowsPerPage;
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            _RefreshDrawValues();
            base.OnSizeChanged(e);
        }

        public void VScroll_OnCurrentValueChanged(object Tag)
        {
            _RefreshDrawValues();
        }

        /// <summary>
        /// Enter triggers Save when it is enabled and New otherwise, and is reported as handled.
        /// Any other key returns false.
        /// </summary>
        public bool ProcessKey(Keys keyData)
        {
            if (keyData == Keys.Return)
            {
                if (_IsCmdEnabled(GridCmd.Save))
                    OnDoCmd(GridCmd.Save);
                else
                    OnDoCmd(GridCmd.New);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Follows ActiveControl through nested containers down to the innermost focused control.
        /// If the chain ends in null, the last container is returned.
        /// </summary>
        private Control FindFocusedControl(Control control)
        {
            IContainerControl container = control as IContainerControl;
            IContainerControl nextContainer = null;
            while (container != null)
            {
                nextContainer = container;
                control = container.ActiveControl;
                container = control as IContainerControl;
            }
            return (control ?? (Control)nextContainer);
        }

        /// <summary>
        /// Tab first moves the editor to the next or previous editable cell. Only when none is left
        /// is the editor closed and focus passed to the next control outside the grid.
        /// </summary>
        protected override bool ProcessTabKey(bool forward)
        {
            Point cellIndex = this.SearchNextCellIndex(forward);
        
            if (this.IsCellIndex(cellIndex))
            {
                this.CreateDynCtrl(cellIndex);
                return true;
            }
        
            _OnDynamicChildCtrl(DynamicChildCtrlMode.CtrlDestroy);
        
            Control parent = this.Parent;
            Control ctrlStartSel = this;
            Control wantedControl = null;
            // Asks each ancestor in turn to select the next control. It stops as soon as one
            // succeeds or focus has left this grid, and otherwise climbs a level.
            for (; parent != null; parent = parent.Parent)
            {
                bool bSelected = parent.SelectNextControl(ctrlStartSel, forward, true, true, false);
                wantedControl = FindFocusedControl(this.FindForm());
                if (bSelected || (wantedControl != this))
                    break;
                ctrlStartSel = (forward == true) ? this : ((Control)parent);
            }
            // Returning false lets the base Tab handling continue when no target was found.
            if ((parent == null) || (wantedControl == null))
                return false;
            wantedControl.Focus();
            return true;
        }

        /// <summary>
        /// When focus arrives by Tab, as stamped in LastTabInfo less than 50 ms ago, the editor
        /// opens on the first or last editable cell in that direction. If an editor already exists,
        /// focus is passed straight to it.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            if (m_DynCtrl == null || !this.IsCellIndex(m_DynCtrl.m_CellIndex))
            {
                if (LastTabInfo != null)
                {
                    if ((DateTime.Now - LastTabInfo.m_datetime).TotalMilliseconds < 50)
                    {
                        CreateDynCtrl(SearchNextCellIndex(LastTabInfo.m_forward));
                    }
                    LastTabInfo = null;
                }
            }
            else
            {
                m_DynCtrl.m_Ctrl.Focus();
            }

            // The corner focus rectangle depends on focus, so the corner is redrawn on every focus
            // change.
            this.Invalidate(m_UnusedArea);
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            this.Invalidate(m_UnusedArea);
            base.OnLostFocus(e);
        }

        /// <summary>
        /// Replaces an empty clip, otherwise intersects with the existing one. The previous clip is
        /// returned so the caller can restore it after drawing.
        /// </summary>
        private void _SetClip(Graphics g, Rectangle rc, out Region Saved)
        {
            this._SetClip(g, rc, ((g.IsClipEmpty == true) ? CombineMode.Replace : CombineMode.Intersect), out Saved);
        }

        private void _SetClip(Graphics g, Rectangle rc, CombineMode mode, out Region Saved)
        {
            Saved = g.Clip;
            Rectangle r = rc;
            // The rectangle is grown by one pixel because DrawRectangle puts its right and bottom
            // lines at Right and Bottom, which would otherwise be clipped.
            r.Width += 1;
            r.Height += 1;
            g.SetClip(r, mode);
        }

        private void _DrawClippedRectangle(Graphics g, Rectangle rc, Color c)
        {
            using (Pen p = new Pen(c))
            {
                g.DrawRectangle(p, rc);
            }
        }

        /// <summary>
        /// Fills inside a cell. A gradient runs downward from white to c. InflateBorder moves the
        /// fill one pixel right and down so it does not cover the border already drawn.
        /// </summary>
        private void _FillClippedRectangle(Graphics g, Rectangle rc, Color c, bool Gradient, bool InflateBorder)
        {
            Brush b;
            if (Gradient)
                b = new LinearGradientBrush(new Point(rc.X, (rc.Y - 1)), new Point(rc.X, (rc.Y - 1 + rc.Height + 1)), Color.White, c);
            else
                b = new SolidBrush(c);
            Rectangle r = rc;
            if (InflateBorder)
            {
                r.X += 1;
                r.Y += 1;
                r.Height -= 1;
                r.Width -= 1;
            }
            Region Saved;
            _SetClip(g, r, out Saved);
            g.FillRectangle(b, r);
            g.Clip = Saved;
            b.Dispose();
        }

        /// <summary>
        /// Draws nothing for a null or empty string. Tiny cells only move down one pixel and never
        /// get an ellipsis. Normal cells get a 2 px left pad and end with an ellipsis when cut.
        /// </summary>
        private void _DrawClippedString(Graphics g, Rectangle rc, Color c, Font f, string s, bool Tiny, TextFormatFlags Flags)
        {
            if (!string.IsNullOrEmpty(s))
            {
                Rectangle r = rc;
                if (Tiny)
                {
                    r.Y += 1;
                }
                else
                {
                    r.X += 2;
                    r.Y += 1;
                    r.Width -= 2;
                }
                Region Saved;
                _SetClip(g, r, out Saved);
                if (Tiny)
                {
                    // NoPrefix keeps '&' literal, and PreserveGraphicsClipping makes TextRenderer
                    // respect the clip set just above.
                    Flags |= (TextFormatFlags.NoPrefix | TextFormatFlags.PreserveGraphicsClipping);
                }
                else
                {
                    Flags |= (TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.PreserveGraphicsClipping);
                }
                TextRenderer.DrawText(g, s, f, r, c, Flags);
                g.Clip = Saved;
            }
        }

        private void _DrawRadioBtn(Graphics g, Color cBorder, Color cBack, bool Gradient, Rectangle rc, RadioButtonState State)
        {
            if (g == null)
                return;

            this._DrawClippedRectangle(g, rc, cBorder);
            this._FillClippedRectangle(g, rc, cBack, Gradient, true);
            Region Saved;
            _SetClip(g, rc, out Saved);

            Point p = rc.Location;

            p.X += RADIO_BTN_OFF_X;
            // Centres the glyph vertically: a 20 px cell and a 13 px glyph give (20-13)/2+1 = 4.
            p.Y += (int)((rc.Height - m_RadioButtonGlyphSize.Height) / 2) + 1;

            RadioButtonRenderer.DrawRadioButton(g, p, State);
            g.Clip = Saved;
        }

        /// <summary>
        /// Draws a cell background, an optional check box glyph and its text. Text always starts
        /// CHECKBOX_OFF_TXT in, so placeholder cells without a glyph keep the same alignment.
        /// </summary>
        private void _DrawCheckBox(Graphics g, Color cBorder, Color cBack, Color cFore, bool Gradient, bool DrawCheckBox, Font f, string s, Rectangle rc, TextFormatFlags Flags, CheckBoxState State)
        {
            if (g == null)
                return;

            _DrawBrushRect(g, rc, cBorder, cBack);

            {
                Region Saved;

                _SetClip(g, rc, out Saved);

                if (DrawCheckBox)
                {
                    Point p = rc.Location;
                    p.X += CHECKBOX_OFF_X;
                    p.Y += ((rc.Height - m_CheckBoxGlyphSize.Height) / 2) + 1;
                    CheckBoxRenderer.DrawCheckBox(g, p, State);
                }

                Rectangle r = new Rectangle(rc.X + CHECKBOX_OFF_TXT, rc.Y, rc.Width - CHECKBOX_OFF_TXT, rc.Height);

                _DrawClippedString(g, r, cFore, f, s, false, Flags);
                g.Clip = Saved;
            }
        }

        /// <summary>
        /// Draws only a cell box, with no images or text.
        /// </summary>
        private void _DrawBrushRect(Graphics g, Color cBorder, Color cBack, bool Gradient, Rectangle rc)
        {
            _DrawBrushRectString(g, cBorder, cBack, Gradient, false, rc, null, null, null, null, Color.Red, TextFormatFlags.Default);
        }

        /// <summary>
        /// Draws the right image, then the left image, and shrinks rc so that text drawn afterwards
        /// avoids them. If the right image does not fit (10 px or less would remain), the method
        /// returns before the left image too. Example: rc width 100 and a 16 px right image reserve
        /// 19 px, leaving 81.
        /// </summary>
        private void _DrawImages(Graphics g, Font f, Image Left_Aligned, Image Right_Aligned, bool Tiny, ref Rectangle rc)
        {
            if (Right_Aligned != null)
            {
                var ww = (Right_Aligned.Width + 3);

                if ((rc.Width - ww) <= 10)
                    return;

                Rectangle r = new Rectangle((rc.Right - ww), (rc.Top + ((rc.Height - Right_Aligned.Height) / 2) + 1), Right_Aligned.Width, Right_Aligned.Height);

                g.DrawImage(Right_Aligned, r.Location);

                rc.Width -= ww;
            }

            if (Left_Aligned != null)
            {
                if (Tiny)
                {
                    int w = (Left_Aligned.Width + 1);
                    if ((rc.Width - w) < 0)
                        return;

                    Rectangle r;
                    // Images beside the fixed-pitch grid font are placed one pixel higher than
                    // with other fonts.
                    if (f == MyAppearance.Font_GridFixPitch)
                        r = new Rectangle((rc.Left + 1), (rc.Top + (((rc.Height - Left_Aligned.Height) / 2))), Left_Aligned.Width, Left_Aligned.Height);
                    else
                        r = new Rectangle((rc.Left + 1), (rc.Top + (((rc.Height - Left_Aligned.Height) / 2) + 1)), Left_Aligned.Width, Left_Aligned.Height);
                    g.DrawImage(Left_Aligned, r);

                    rc.Width -= w;
                    rc.X += w;
                }
                else
                {
                    int ww = (Left_Aligned.Width + 3);
                    if ((rc.Width - ww) <= 5)
                        return;

                    Rectangle r;
                    if (f == MyAppearance.Font_GridFixPitch)
                        r = new Rectangle((rc.Left + 5), (rc.Top + (((rc.Height - Left_Aligned.Height) / 2))), Left_Aligned.Width, Left_Aligned.Height);
                    else
                        r = new Rectangle((rc.Left + 5), (rc.Top + (((rc.Height - Left_Aligned.Height) / 2) + 1)), Left_Aligned.Width, Left_Aligned.Height);

                    g.DrawImage(Left_Aligned, r);

                    rc.Width -= ww;
                    rc.X += ww;
                }
            }
        }

        /// <summary>
        /// The new look fills without a border, starting one pixel to the right so the vertical
        /// grid line from _DrawLines stays visible. The classic look draws a border and fills
        /// inside it.
        /// </summary>
        private void _DrawBrushRect(Graphics g, Rectangle rc, Color cBorder, Color cBack)
        {
            if (MyDefines.IsNewLook)
            {
                var rcCtrl = new Rectangle(rc.Left + 1, rc.Top, rc.Width - 1, rc.Height);
                MyExtensions.FillRectangle(g, cBack, rcCtrl);
            }
            else
            {
                _DrawClippedRectangle(g, rc, cBorder);
                _FillClippedRectangle(g, rc, cBack, false, true);
            }
        }

        private void _DrawBrushRectString(Graphics g, Color cBorder, Color cBack, bool Gradient, bool Tiny, Rectangle rc, Image img_Left, Image img_Right, string s, Font f, Color cFore, TextFormatFlags Flags)
        {
            _DrawBrushRectString(g, cBorder, cBack, Gradient, Tiny, rc, img_Left, img_Right, s, f, cFore, Flags, 0);
        }

        /// <summary>
        /// Draws the cell box, then the images, which narrow rc, then the text, moved down by
        /// offsetTextY when given.
        /// </summary>
        private void _DrawBrushRectString(Graphics g, Color cBorder, Color cBack, bool Gradient, bool Tiny, Rectangle rc, Image img_Left, Image img_Right, string s, Font f, Color cFore, TextFormatFlags Flags, int offsetTextY)
        {
            if (g == null)
                return;

            _DrawBrushRect(g, rc, cBorder, cBack);

            _DrawImages(g, f, img_Left, img_Right, Tiny, ref rc);

            if (offsetTextY != 0)
                rc.Offset(0, offsetTextY);

            _DrawClippedString(g, rc, cFore, f, s, Tiny, Flags);
        }

        /// <summary>
        /// The title text with its image fills the left part. The stacked number boxes show the
        /// selected count above the total count.
        /// </summary>
        private void _DrawTitleArea(Graphics g)
        {
            if ((g == null) || (m_Data == null))
                return;

            _DrawBrushRectString(g, m_DrawInfo.cCellBorder, m_DrawInfo.cBackTitle, false, false, m_TitleTextArea, m_Data.p_TitleImage, null, m_Data.p_TitleText, m_TitleFont, m_DrawInfo.cFore, TextFormatFlags.Default);
            _DrawBrushRectString(g, m_DrawInfo.cCellBorder, m_DrawInfo.cBackTitle, false, false, m_TitleNumberArea1, null, null, p_SelectedCount.ToString(), m_TextFont, m_DrawInfo.cFore, TextFormatFlags.Right);
            _DrawBrushRectString(g, m_DrawInfo.cCellBorder, m_DrawInfo.cBackTitle, false, false, m_TitleNumberArea2, null, null, p_Count.ToString(), m_TextFont, m_DrawInfo.cFore, TextFormatFlags.Right);
        }

        /// <summary>
        /// Paints the column headers, starting at the horizontal scroll offset. Only headers that
        /// intersect the title area are drawn, and the loop stops after the first one starting past
        /// the right edge.
        /// </summary>
        private void _DrawColumnTitleArea(Graphics g)
        {
            if (g == null)
                return;

            Color cBack;
            Color cFore;

            this._DrawBrushRect(g, m_DrawInfo.cCellBorder, m_DrawInfo.cBackColTitle, false, m_ColumnTitleArea);
            Region Saved;

            {
                // The clip starts one pixel in, so headers scrolled to the left do not paint over
                // the line-number border.
                var withBlock = m_ColumnTitleArea;
                withBlock.X += 1;
                _SetClip(g, withBlock, out Saved);
            }

            Rectangle rc = m_ColumnTitleArea;
            rc.X -= myHScroll1.p_Current;
            foreach (MyGridColumnBase Col in m_Data.p_Columns)
            {
                rc.Width = Col.p_LimitedWidth;
                if (m_ColumnTitleArea.IntersectsWith(rc))
                {
                    // Background priority is marking B or resize/drag first, then A, then C, then
                    // normal. A selected column overrides all of them when column selection is
                    // enabled.
                    cBack = ((Col.p_Marked_B == true) || (Col.p_Marked_ResizeOrDrag == true)) ? m_DrawInfo.cBack_ColTitle_Marked_B : ((Col.p_Marked_A == true) ? m_DrawInfo.cBack_ColTitle_Marked_A : ((Col.p_Marked_C == true) ? m_DrawInfo.cBack_ColTitle_Marked_C : m_DrawInfo.cBackColTitle));
                    cFore = m_DrawInfo.cFore;
                    if ((m_Data.p_Sel_Col == true) && (Col.GetFlag(GridColumnFlag.Selected) == true))
                        cBack = m_DrawInfo.cBack_Row_Selected;

                    if (Col.GetFlag(GridColumnFlag.HasTitleComboBox))
                    {
                        // A header combo box looks hot only while the mouse is over that header,
                        // which is tracked with a null row.
                        ComboBoxState State = (_IsHotCell(Col, null) == false) ? ComboBoxState.Normal : ComboBoxState.Hot;
                        MyComboBox.DrawComboBox(g, Col.p_Image, m_DrawInfo.cCellBorder, cFore, cBack, Col.p_Title_Font, Col.p_Text, rc, State, ComboBoxDrawFlag.Arrow, TextFormatFlags.Default);
                    }
                    else
                    {
                        _DrawBrushRectString(g, m_DrawInfo.cCellBorder, cBack, false, Col.p_Tiny, rc, Col.p_Image, Col.p_SortImage, Col.p_Text, Col.p_Title_Font, cFore, TextFormatFlags.Default, MyDefines.IsNewLook ? 1 : 0);
                    }
                }
                if (rc.Left > m_ColumnTitleArea.Right)
                    break;
                rc.Offset(rc.Width, 0);
            }
            _DrawClippedRectangle(g, m_ColumnTitleArea, m_DrawInfo.cCellBorder);
            g.Clip = Saved;
        }

        /// <summary>
        /// Shows the selected count in the box above the line numbers only when there is no title
        /// bar, which shows it otherwise, and the count is above zero.
        /// </summary>
        private void _DrawSelectedArea(Graphics g)
        {
            if ((g == null || m_LineNumberWidth == 0)) return;
            Region Saved;
            _SetClip(g, m_SelectedArea, out Saved);
            string s = ((m_Data.p_HasTitle == true) || (p_SelectedCount == 0)) ? null : p_SelectedCount.ToString();
            _DrawBrushRectString(g, m_DrawInfo.cCellBorder, m_DrawInfo.cBack_Area_Sel, false, false, m_SelectedArea, null, null, s, m_TextFontBold, m_DrawInfo.cFore, TextFormatFlags.HorizontalCenter);
            g.Clip = Saved;
        }

        /// <summary>
        /// Shows the total row count in the box below the line numbers, beside the horizontal
        /// scroll bar, unless the title bar shows it.
        /// </summary>
        private void _DrawTotalArea(Graphics g)
        {
            if ((g == null || m_LineNumberWidth == 0)) return;
            string s = (m_Data.p_HasTitle == true) ? null : p_Count.ToString();

            Rectangle rc = new Rectangle(0, m_LineNumberArea.Bottom + 1, m_LineNumberWidth, myHScroll1.Height - 1);
            Rectangle rc2 = rc;
            if (MyDefines.IsNewLook)
                rc2.Y -= 1;
            
            MyExtensions.FillRectangle(g, m_DrawInfo.cCellBorder, m_DrawInfo.cBack_Area_Tot, rc);
            _DrawClippedString(g, rc2, m_DrawInfo.cFore, m_TextFontBold, s, false, TextFormatFlags.HorizontalCenter);
        }

        /// <summary>
        /// Draws RowsPerPage+1 number boxes so a partly visible last row still has one. Numbers are
        /// 1-based, and striping follows the absolute row index so it stays put while scrolling.
        /// </summary>
        private void _DrawLineNumberArea(Graphics g)
        {
            if ((g == null || m_LineNumberWidth == 0))
                return;
        
            Region Saved;
            this._SetClip(g, m_LineNumberArea, out Saved);

            Rectangle RecLineNumber = m_LineNumberArea;
            RecLineNumber.Height = m_RowHeight;
            for (int i = 0; i < m_RowsPerPage + 1; i++)
            {
                int RowIndex = myVScroll1.p_Current + i;
            
                string s;
                MyGridRowBase Row = GetRow(RowIndex);
                bool Gradient;
                Color cBack;

                if ((RowIndex % 2) == 0)
                {
                    cBack = m_DrawInfo.cBack_Row_LineNumber;
                    Gradient = false;
                }
                else
                {
                    cBack = m_DrawInfo.cBack_Row_LineNumber_Alternate;
                    Gradient = false;
                }

                // Slots past the last row are drawn as empty striped boxes.
                if ((Row == null))
                {
                    s = null;
                }
                else
                {
                    if (Row.p_IsRowSelected == true)
                    {
                        cBack = ((RowIndex % 2) == 0) ? m_DrawInfo.cBack_Row_Selected : m_DrawInfo.cBack_Row_Selected_Alternate;
                        Gradient = false;
                    }
                    s = (RowIndex + 1).ToString();
                }
                _DrawBrushRectString(g, m_DrawInfo.cCellBorder, cBack, Gradient, false, RecLineNumber, null, null, s, m_TextFont, m_DrawInfo.cFore, TextFormatFlags.HorizontalCenter);
                RecLineNumber.Offset(0, m_RowHeight);
            }
            g.Clip = Saved;
        }

        /// <summary>
        /// The focus rectangle is drawn while the grid has focus, and also whenever an editor
        /// exists.
        /// </summary>
        private void _DrawUnusedArea(Graphics g)
        {
            if ((g == null))
                return;

            MyExtensions.FillRectangle(g, m_DrawInfo.cCellBorder, m_DrawInfo.cBack_Area_Unused, m_UnusedArea);

            if (this.Focused || m_DynCtrl != null)
                ControlPaint.DrawFocusRectangle(g, m_UnusedArea_Focus);
        }
    
        /// <summary>
        /// Paints each visible row, plus the partial one. Each cell is drawn by control type, while
        /// special borders are collected and drawn last, on top of the grid lines, so adjacent
        /// marked cells can share one outline.
        /// </summary>
        private void _DrawRowsArea(Graphics g)
        {
            if (g == null)
                return;

            // Created only once a cell needs a special border. The key is (row index, 1-based
            // column ordinal).
            MyDictionary<(int, int), (Rectangle, Color, int, int, bool)> items = null;

            Region Saved;

            var rc = m_RowsArea;
            if (MyDefines.IsNewLook == false)
                rc.X += 1;

            _SetClip(g, rc, out Saved);

            Rectangle rec = m_RowsArea;
            rec.Height = m_RowHeight;
            for (int i = 0; i < m_RowsPerPage + 1; i++)
            {
                int RowIndex = myVScroll1.p_Current + i;
                Rectangle rc2;
                Color cBack;
                Color cBack_Area_Row_Unused;
                Color cFore = m_DrawInfo.cFore;
                bool Gradient;

                bool bRowEven = (RowIndex % 2) == 0;
                bool bLastRowUnused = false;

                MyGridRowBase Row = GetRow(RowIndex);
                // Rows beyond the data have no row object and are drawn as empty cells with
                // striping only.
                if (RowIndex >= p_Count)
                {
                    if (bRowEven == true)
                    {
                        cBack = m_DrawInfo.cBack_Row;
                        cBack_Area_Row_Unused = m_DrawInfo.cBack_Area_Row_Unused;
                    }
                    else
                    {
                        cBack = m_DrawInfo.cBack_Row_Alternate;
                        cBack_Area_Row_Unused = m_DrawInfo.cBack_Area_Row_Unused_Alternate;
                    }
                    Gradient = bLastRowUnused = false;
                }
                else if (Row.p_IsRowSelected == true)
                {
                    if (bRowEven == true)
                    {
                        cBack = m_DrawInfo.cBack_Row_Selected;
                        cBack_Area_Row_Unused = m_DrawInfo.cBack_Area_Row_Unused;
                    }
                    else
                    {
                        cBack = m_DrawInfo.cBack_Row_Selected_Alternate;
                        cBack_Area_Row_Unused = m_DrawInfo.cBack_Area_Row_Unused_Alternate;
                    }
                    Gradient = bLastRowUnused = false;
                }
                else
                {
                    Gradient = false;
                    if (bRowEven == true)
                    {
                        cBack = m_DrawInfo.cBack_Row;
                        cBack_Area_Row_Unused = m_DrawInfo.cBack_Area_Row_Unused;
                        bLastRowUnused = false;
                    }
                    else
                    {
                        cBack = m_DrawInfo.cBack_Row_Alternate;
                        cBack_Area_Row_Unused = m_DrawInfo.cBack_Area_Row_Unused_Alternate;
                        bLastRowUnused = false;
                    }
                }

                // Cells start at the rows area's left edge moved left by the horizontal scroll
                // offset.
                rc2 = rec;
                rc2.X -= myHScroll1.p_Current;
                int n = 0;
                foreach (MyGridColumnBase Col in m_Data.p_Columns)
                {
                    // n counts every column, including ones scrolled out of view, so border keys
                    // line up between rows.
                    n++;
                    rc2.Width = Col.p_LimitedWidth;
                    if (rec.IntersectsWith(rc2))
                    {
                        TextFormatFlags Flags;
                        Color cCellBorder = m_DrawInfo.cCellBorder;
                        bool bLastRowUnused2 = bLastRowUnused;
                        if (Col.GetFlag(GridColumnFlag.RightAligned))
                            Flags = TextFormatFlags.Right;
                        else
                            Flags = TextFormatFlags.Default;
                        Color cBackImage1, cBackImage2;
                        if ((m_Data.p_Sel_Col == true) && (Col.GetFlag(GridColumnFlag.Selected) == true))
                            cBackImage2 = cBackImage1 = m_DrawInfo.cBack_Row_Selected;
                        else
                            cBackImage2 = cBackImage1 = cBack;
                        Color cForeImage1, cForeImage2;
                        cForeImage2 = cForeImage1 = cFore;
                        if (Row == null)
                        {
                            _DrawBrushRect(g, m_DrawInfo.cCellBorder, cBackImage1, bLastRowUnused2, rc2);
                        }
                        else
                        {
                            MyGridCell Cell = new MyGridCell(Row, Col);
                            MyCellInfo CellInfo;
                            try
                            {
                                // If GetCellInfo throws, the error placeholder is used so the rest
                                // of the row still paints.
                                CellInfo = Row.GetCellInfo(Col);
                            }
                            catch
                            {
                                CellInfo = MyCellInfo.Error;
                            }
                            bool bIsHotCell = _IsHotCell(Cell);
                            bool bIsHotCtrl = _IsHotCtrl(rc2);
                            Image cImg;
                            if (Col.GetFlag(GridColumnFlag.HasImage))
                                cImg = CellInfo.m_Image1;
                            else
                                cImg = (Image)null;
                            // The fore marking covers the whole cell when it is back-marked or the
                            // row marks that column. Otherwise each half of a split cell can be
                            // marked on its own.
                            if ((Cell.p_IsBackMarked == true) || (Row.GetCellForeMarked(Col)))
                            {
                                cForeImage1 = cForeImage2 = m_DrawInfo.cForeMarked;
                            }
                            else
                            {
                                if (CellInfo.IsFlagSet1(CellInfoFlag.ForeMarked))
                                    cForeImage1 = m_DrawInfo.cForeMarked;
                                if (CellInfo.IsFlagSet2(CellInfoFlag.ForeMarked))
                                    cForeImage2 = m_DrawInfo.cForeMarked;
                            }
                            // Background precedence is a whole-cell error, then per-half error,
                            // then marking, with a separate colour when the row is also selected.
                            Color cError = (((RowIndex % 2) == 0)) ? m_DrawInfo.cBack_Cell_Error : m_DrawInfo.cBack_Cell_Error_Alternate;
                            if ((Cell.p_IsError == true))
                            {
                                cBackImage1 = cBackImage2 = cError;
                            }
                            else if (CellInfo.IsFlagSet1(CellInfoFlag.BackError) || CellInfo.IsFlagSet2(CellInfoFlag.BackError))
                            {
                                if (CellInfo.IsFlagSet1(CellInfoFlag.BackError))
                                    cBackImage1 = cError;
                                if (CellInfo.IsFlagSet2(CellInfoFlag.BackError))
                                    cBackImage2 = cError;
                            }
                            else if ((Cell.p_IsBackMarked == true))
                            {
                                if (Row.p_IsRowSelected == true)
                                {
                                    Color c = ((RowIndex % 2) == 0) ? m_DrawInfo.cBack_Cell_Marked_Selected : m_DrawInfo.cBack_Cell_Marked_Selected_Alternate;
                                    cBackImage2 = cBackImage1 = c;
                                }
                                else
                                {
                                    Color c = ((RowIndex % 2) == 0) ? m_DrawInfo.cBack_Cell_Marked : m_DrawInfo.cBack_Cell_Marked_Alternate;
                                    cBackImage2 = cBackImage1 = c;
                                }
                            }
                            var ctrlType = _GetCtrlType(Row, Col);
                            // CalcDrawRect returns whether the cell is split into two halves, the
                            // rectangle of the first (or only) part, and that of the second.
                            Tuple<bool, Rectangle, Rectangle> drawRects = CellInfo.CalcDrawRect(Cell, rc2);
                            (Rectangle, Color, int, int, bool) borderItem;
                            switch (ctrlType)
                            {
                                case GridCellCtrlType.CheckBox:
                                    {
                                        // The check state comes from the host's IsCheckBoxSet,
                                        // which defaults to false.
                                        bool bChecked = (bool)ActionHandler(GridAction.IsCheckBoxSet, Row, Cell);
                                        bool bCheckBox = true;
                                        CheckBoxState State;
                                        // A placeholder shows no glyph and is never hot. A
                                        // disabled box shows its state but is not hot either.
                                        if ((Row.GetCellFlag(Col) & GridCellFlag.CheckBox_Placeholder) == GridCellFlag.CheckBox_Placeholder)
                                        {
                                            State = CheckBoxState.UncheckedDisabled;
                                            bIsHotCell = false;
                                            bCheckBox = false;
                                        }
                                        else if ((Row.GetCellFlag(Col) & GridCellFlag.CheckBox_Disabled) == GridCellFlag.CheckBox_Disabled)
                                        {
                                            State = bChecked ? CheckBoxState.CheckedDisabled : CheckBoxState.UncheckedDisabled;
                                            bIsHotCell = false;
                                        }
                                        else if (bChecked)
                                        {
                                            // The hot look depends on the mouse being inside the
                                            // check box's click zone, not just inside the cell.
                                            State = bIsHotCtrl ? CheckBoxState.CheckedHot : CheckBoxState.CheckedNormal;
                                        }
                                        else
                                        {
                                            State = bIsHotCtrl ? CheckBoxState.UncheckedHot : CheckBoxState.UncheckedNormal;
                                        }
                                        _DrawCheckBox(g, cCellBorder, cBackImage1, cForeImage1, bLastRowUnused2, bCheckBox, CellInfo.p_Font, CellInfo.p_Text1_Cutted, drawRects.Item2, Flags, State);
                                        break;
                                    }
                                case GridCellCtrlType.CheckBoxDisabled:
                                    {
                                        CheckBoxState State = (bool)(ActionHandler(GridAction.IsCheckBoxSet, Row, Cell)) ?
                                            CheckBoxState.CheckedDisabled : CheckBoxState.UncheckedDisabled;
                                        _DrawCheckBox(g, cCellBorder, cBackImage1, cForeImage1, bLastRowUnused2, true, CellInfo.p_Font, CellInfo.p_Text1_Cutted, drawRects.Item2, Flags, State);
                                        break;
                                    }
                                case GridCellCtrlType.ComboBox:
                                    {
                                        ComboBoxDrawFlag DrawFlags = ComboBoxDrawFlag.Arrow;
                                        if ((Row.GetCellFlag(Col) & GridCellFlag.ComboBox_Disabled) == GridCellFlag.ComboBox_Disabled)
                                        {
                                            DrawFlags |= ComboBoxDrawFlag.Disabled;
                                            bIsHotCell = false;
                                        }
                                        Rectangle r = drawRects.Item2;
                                        if (MyDefines.IsNewLook)
                                        {
                                            r.Y -= 1;
                                            r.Height += 1;
                                        }
                                        MyComboBox.DrawComboBox(g, CellInfo.m_Image1, MyDefines.IsNewLook ? Color.Empty : cCellBorder, cForeImage1, 
                                            cBackImage1, CellInfo.p_Font, CellInfo.p_Text1_Cutted, r, ComboBoxState.Normal, DrawFlags, Flags);
                                        break;
                                    }
                                default:
                                    {
                                        // A split cell draws two independent halves and a
                                        // separator line between them, solid in the new look and
                                        // dotted in the classic look.
                                        if (drawRects.Item1)
                                        {
                                            _DrawBrushRectString(g, cCellBorder, cBackImage1, bLastRowUnused2, Col.p_Tiny, drawRects.Item2, CellInfo.m_Image1, null, CellInfo.p_Text1_Cutted, CellInfo.p_Font, cForeImage1, Flags);
                                            _DrawBrushRectString(g, cCellBorder, cBackImage2, bLastRowUnused2, Col.p_Tiny, drawRects.Item3, CellInfo.m_Image2, null, CellInfo.p_Text2_Cutted, CellInfo.p_Font, cForeImage2, Flags);

                                            if (MyDefines.IsNewLook)
                                                MyExtensions.DrawLine(g, m_DrawInfo.cCellBorder, drawRects.Item2.Right, drawRects.Item2.Top, drawRects.Item2.Right, drawRects.Item2.Bottom - 1);
                                            else
                                                m_DrawInfo.DrawBorder_Dotted(g, cBackImage1, drawRects.Item2.Right, (drawRects.Item2.Top + 1), drawRects.Item2.Right, (drawRects.Item2.Bottom - 1));
                                        }
                                        else
                                        {
                                            _DrawBrushRectString(g, cCellBorder, cBackImage1, bLastRowUnused2, Col.p_Tiny, drawRects.Item2, cImg, null, CellInfo.p_Text1_Cutted, CellInfo.p_Font, cForeImage1, Flags);
                                        }
                                        break;
                                    }
                            }

                            // The border rectangle is stored with its row and column ordinal so
                            // neighbouring borders can be found after the loop.
                            if (HasSpecBorder(ctrlType, rc2, Cell, CellInfo, bIsHotCell, out borderItem))
                            {
                                borderItem.Item3 = RowIndex;
                                borderItem.Item4 = n;
                                if (items == null)
                                    items = new MyDictionary<(int, int), (Rectangle, Color, int, int, bool)>();
                                items.Add((RowIndex, n), borderItem);
                            }
                        }
                    }
                    if (rc2.Left > rec.Right)
                        break;
                    rc2.Offset(rc2.Width, 0);
                }
                // The part of the row to the right of the last column is filled with the row's
                // unused-area colour.
                if (rc2.Left < m_RowsArea.Right)
                {
                    rc2.Width = m_RowsArea.Right - rc2.Left + 1;
                    _DrawBrushRect(g, m_DrawInfo.cCellBorder, cBack_Area_Row_Unused, Gradient, rc2);
                }
                rec.Offset(0, m_RowHeight);
            }

            // Grid lines go after the cells and before the special borders, so the borders stay
            // visible on top.
            _DrawLines(g);

            if (items != null)
            {
                foreach (var item in items.Values)
                {
                    // A marked border skips each side that has any collected neighbour. Marked
                    // cells (5,2) and (5,3) therefore get one outline, with the left line only on
                    // (5,2) and the right line only on (5,3).
                    if (item.Item5)
                    {
                        bool bLeft = items.ContainsKey((item.Item3, item.Item4 - 1));
                        bool bRight = items.ContainsKey((item.Item3, item.Item4 + 1));
                        bool bTop = items.ContainsKey((item.Item3 - 1, item.Item4));
                        bool bBottom = items.ContainsKey((item.Item3 + 1, item.Item4));

                        if (!bLeft)
                        {
                            MyExtensions.DrawLine(g, item.Item2, item.Item1.Left + 1, item.Item1.Top + 1, item.Item1.Left + 1, item.Item1.Bottom - 1);
                        }

                        if (!bRight)
                        {
                            MyExtensions.DrawLine(g, item.Item2, item.Item1.Right - 1, item.Item1.Top + 1, item.Item1.Right - 1, item.Item1.Bottom - 1);
                        }

                        if (!bTop)
                        {
                            MyExtensions.DrawLine(g, item.Item2, item.Item1.Left + 1, item.Item1.Top + 1, item.Item1.Right - 1, item.Item1.Top + 1);
                        }

                        if (!bBottom)
                        {
                            MyExtensions.DrawLine(g, item.Item2, item.Item1.Left + 1, item.Item1.Bottom, item.Item1.Right - 1, item.Item1.Bottom);
                        }
                    }
                    else
                    {
                        // Error and hot borders are drawn as full one-pixel rectangles.
                        MyExtensions.DrawRectangleBorder(g, item.Item1, item.Item2, 1);
                    }
                }
            }

            g.Clip = Saved;
        }

        /// <summary>
        /// Decides whether a cell needs an extra border and returns its colour and rectangle. Plain
        /// and disabled-checkbox cells get an error border, or else a mergeable marked border,
        /// unless CellInfo opts out. Other control types get a border only while hot. Item3 and
        /// Item4 are left at -1 for the caller to fill.
        /// </summary>
        public bool HasSpecBorder(GridCellCtrlType ctrlType, Rectangle rcCell, MyGridCell cell, MyCellInfo cellInfo, bool isHotCell, out (Rectangle, Color, int, int, bool) item)
        {
            item = (Rectangle.Empty, Color.Empty, -1, -1, false);

            switch (ctrlType)
            {
                // set marked and normal border
                case GridCellCtrlType.None:
                case GridCellCtrlType.CheckBoxDisabled:
                    if (cell.p_IsError && !cellInfo.IsFlagSet1(CellInfoFlag.NoBorder_Error))
                    {
                        item.Item2 = m_DrawInfo.cForeError;
                    }
                    else if (cell.p_IsBackMarked && !cellInfo.IsFlagSet1(CellInfoFlag.NoBorder_Marked))
                    {
                        item.Item2 = m_DrawInfo.cCellBorderMarked;
                        item.Item5 = true;
                    }
                    else return false;
                    break;

                // set only marked border
                default:
                    if (isHotCell)
                    {
                        item.Item2 = m_DrawInfo.cCellBorderMarked;
                    }
                    else return false;
                    break;
            }

            // The border is shifted one pixel left and up, two wider and one taller, so it lies on
            // the grid lines around the cell.
            item.Item1 = new Rectangle(rcCell.X - 1, rcCell.Top - 1, rcCell.Width + 2, rcCell.Height + 1);
            return true;
        }

        /// <summary>
        /// New look only: draws the outer frame, the line under the column titles, the line right
        /// of the line numbers and a vertical line at each column's right edge. The classic look
        /// draws borders with each cell box instead.
        /// </summary>
        private void _DrawLines(Graphics g)
        {
            if (g == null || MyDefines.IsNewLook == false)
                return;

            Region Saved;
            var rcClient = this.ClientRectangle;
            if (MyDefines.IsNewLook == false) rcClient.X += 1;
            _SetClip(g, rcClient, CombineMode.Replace, out Saved);
            MyExtensions.DrawRectangle(g, m_DrawInfo.cCellBorder, this.ClientRectangle);
            MyExtensions.DrawLine(g, m_DrawInfo.cCellBorder, m_LineNumberArea.Left, m_ColumnTitleArea.Bottom, m_ColumnTitleArea.Right, m_ColumnTitleArea.Bottom);
            MyExtensions.DrawLine(g, m_DrawInfo.cCellBorder, m_LineNumberArea.Right, m_ColumnTitleArea.Top, m_LineNumberArea.Right, m_RowsArea.Bottom);
            Rectangle rc = m_ColumnTitleArea;
            rc.X -= myHScroll1.p_Current;
            // Column edges are placed with the horizontal scroll offset. Lines that fall left of
            // the line-number column are skipped, and the loop ends once past the client edge.
            foreach (MyGridColumnBase Col in m_Data.p_Columns)
            {
                rc.Width = Col.p_LimitedWidth;
                if (rc.Right > m_LineNumberArea.Right)
                {
                    if (rc.Left < this.ClientRectangle.Right)
                        MyExtensions.DrawLine(g, m_DrawInfo.cCellBorder, rc.Right, m_ColumnTitleArea.Top, rc.Right, m_RowsArea.Bottom);
                }
                if (rc.Left >= this.ClientRectangle.Right)
                    break;
                rc.Offset(rc.Width, 0);
            }
            g.Clip = Saved;
        }

        /// <summary>
        /// Nothing is painted while locked. Each section has its own try so a failure in one does
        /// not stop the others. The column-drag marker is painted last so it ends up on top.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (m_LockGraphic == true)
                return;

            if (m_Data.p_HasTitle)
            {
                try
                {
                    _DrawTitleArea(e.Graphics);
                } catch { }
            }

            try
            {
                _DrawSelectedArea(e.Graphics);
            } catch { }

            try
            {
                _DrawColumnTitleArea(e.Graphics);
            } catch { }

            try
            {
                _DrawLineNumberArea(e.Graphics);
            } catch { }

            try
            {
                _DrawTotalArea(e.Graphics);
            } catch { }

            try
            {
                _DrawRowsArea(e.Graphics);
            } catch { }
        
            try
            {
                _DrawUnusedArea(e.Graphics);
            } catch { }

            try
            {
                Capture_OnPaint(e.Graphics);
            } catch { }
        }

        /// <summary>
        /// Every move runs a hit test, which also updates the hot cell, then feeds the capture
        /// logic, may start the capture timer for a column drag, and updates the tooltip.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            var hit = this._HitTest(e);

            Capture_OnMouseMove(hit);

            if ((m_Capture != null))
                m_Capture.OnMouseMove(hit);

            m_toolTip?.ShowOrHide_ByMouseMove(hit.p_MouseHit, hit.p_HitPoint, hit.p_Cell, hit.p_CellRect);
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Control type of a cell. With no row, only a header combo box counts. For a row, TextBox
        /// wins over ComboBox, which wins over CheckBox. Disabled flags are not looked at here.
        /// </summary>
        public static GridCellCtrlType _GetCtrlType(MyGridRowBase Row, MyGridColumnBase Col)
        {
            if (Row == null)
            {
                if (Col != null && Col.GetFlag(GridColumnFlag.HasTitleComboBox))
                    return GridCellCtrlType.ComboBox;
            }
            else
            {
                GridCellFlag cellFlags = Row.GetCellFlag(Col);
                if ((cellFlags & GridCellFlag.HasTextBox) == GridCellFlag.HasTextBox)
                    return GridCellCtrlType.TextBox;
                if ((cellFlags & GridCellFlag.HasComboBox) == GridCellFlag.HasComboBox)
                    return GridCellCtrlType.ComboBox;
                else if ((cellFlags & GridCellFlag.CheckBox) == GridCellFlag.CheckBox)
                    return GridCellCtrlType.CheckBox;
            }

            return GridCellCtrlType.None;
        }

        /// <summary>
        /// Fills in the control hit zone. For a check box it is the glyph width plus 3 px, starting
        /// CHECKBOX_OFF_X in and one pixel in from top and bottom. A TextBox or ComboBox covers the
        /// whole cell. Other types throw. A miss leaves an empty rectangle, which also removes any
        /// hot control highlight.
        /// </summary>
        private void AnalyzeCtrlHit(MyMouseHit Hit)
        {
            Hit.p_IsCtrlHit = false;
            Hit.p_CtrlRect = Rectangle.Empty;
            var type = _GetCtrlType(Hit.p_Cell.p_Row, Hit.p_Cell.p_Col);
            switch (type)
            {
                case GridCellCtrlType.None:
                case GridCellCtrlType.CheckBoxDisabled:
                    Hit.p_IsCtrlHit = false;
                    break;
                case GridCellCtrlType.CheckBox:
                    Hit.p_CtrlRect = new Rectangle(Hit.p_CellRect.Left + CHECKBOX_OFF_X, Hit.p_CellRect.Top + 1, m_CheckBoxGlyphSize.Width + 3, Hit.p_CellRect.Height - 2);
                    Hit.p_IsCtrlHit = Hit.p_CtrlRect.Contains(Hit.p_HitPoint);
                    break;
                case GridCellCtrlType.TextBox:
                case GridCellCtrlType.ComboBox:
                    Hit.p_CtrlRect = Hit.p_CellRect;
                    Hit.p_IsCtrlHit = true;
                    break;
                default:
                    throw new Exception();
            }

            if (!Hit.p_IsCtrlHit)
            {
                Hit.p_CtrlRect = Rectangle.Empty;
            }
        }

        public MyMouseHit GetMouseHit_FromScreenPos(Point MousePos)
        {
            return _HitTest(this.PointToClient(MousePos));
        }

        public MyMouseHit GetMouseHit_FromClientPos(Point MousePos)
        {
            return _HitTest(MousePos);
        }

        /// <summary>
        /// Classifies a client point as line number, cell, row, column, column title or resize
        /// band, and fills in the row, column, cell and rectangles.
        /// </summary>
        private MyMouseHit _HitTest(Point MouseLocation)
        {
            MyMouseHit Hit = new MyMouseHit();
            Hit.p_HitPoint = MouseLocation;
            // The row index is clamped to 0..Count-1. With no rows it becomes 0, which IsRowIndex
            // rejects. Example: rows top 41, scroll 10 and Y=85 give 10 + (85-41)/20 = 12.
            Hit.m_CellIndex = new Point(-1, Math.Max(0, Math.Min(myVScroll1.p_Current + ((MouseLocation.Y - m_RowsArea.Top) / m_RowHeight), m_Data.p_Rows.Count - 1)));
            bool bRowValid = this.IsRowIndex(Hit.p_RowIndex);
            if (bRowValid && m_LineNumberArea.Contains(Hit.p_HitPoint))
            {
                Hit.p_MouseHit = MouseHit.OnRec_LineNumber;
                Hit.p_Col = null;
                Hit.p_Row = m_Data.p_Rows[(Hit.p_RowIndex)];
            }
            else if (m_RowsArea.Contains(Hit.p_HitPoint))
            {
                int colX = m_RowsArea.Left - myHScroll1.p_Current;
                // Top of the hit row, measured from the bottom of the column title area.
                int rowY = ((Hit.p_RowIndex - myVScroll1.p_Current) * m_RowHeight) + m_ColumnTitleArea.Y + m_ColumnTitleArea.Height;
                Rectangle ColRec = new Rectangle(colX, m_RowsArea.Top, 0, m_RowsArea.Height);
                Rectangle CellRec = new Rectangle(colX, rowY, 0, m_RowHeight);
                for (int ColIndex = 0; ColIndex < p_Columns.Count; ColIndex++)
                {
                    var Col = p_Columns[ColIndex];

                    int col_width = Col.p_LimitedWidth;
                    CellRec.Width = col_width;
                    ColRec.Width = col_width;

                    if (ColRec.Contains(Hit.p_HitPoint))
                    {
                        Hit.p_Col = Col;
                        if (bRowValid)
                        {
                            // In the new look the cell rectangle grows by one pixel so it covers
                            // the shared grid line.
                            if (MyDefines.IsNewLook)
                            {
                                CellRec.Height += 1;
                                CellRec.Width += 1;
                            }
                            Hit.p_MouseHit = MouseHit.OnRec_Cell;
                            Hit.m_CellIndex.X = ColIndex;
                            Hit.p_Row = m_Data.p_Rows[(Hit.p_RowIndex)];
                            Hit.p_Cell = new MyGridCell(Hit.p_Row, Hit.p_Col);
                            Hit.p_CellRect = CellRec;

                            AnalyzeCtrlHit(Hit);
                        }
                        else
                        {
                            Hit.p_MouseHit = MouseHit.OnCol;
                        }
                        break;
                    }
                    // A column starting beyond the right edge ends the scan; the hit then counts
                    // as on the row but not on a cell.
                    if (ColRec.Left > m_RowsArea.Right)
                    {
                        if (bRowValid)
                        {
                            Hit.p_MouseHit = MouseHit.OnRec;
                            Hit.p_Row = m_Data.p_Rows[(Hit.p_RowIndex)];
                        }
                        break;
                    }
                    CellRec.Offset(Col.p_LimitedWidth, 0);
                    ColRec.Offset(Col.p_LimitedWidth, 0);
                }
            }
            else if (m_ColumnTitleArea.Contains(Hit.p_HitPoint))
            {
                int ColX = m_ColumnTitleArea.Left - myHScroll1.p_Current;
                for (int i = 0; i < p_Columns.Count; i++)
                {
                    var Col = p_Columns[i];
                    int ColXToRight = ColX + Col.p_LimitedWidth;

                    // A fixed-width column is a title hit over its whole width. A resizable one is
                    // a title hit except within 5 px of its right edge, which is the resize band.
                    if (Col.GetFlag(GridColumnFlag.FixWidth) == true)
                    {
                        if (Hit.p_HitPoint.X >= ColX && Hit.p_HitPoint.X <= ColXToRight)
                        {
                            Hit.p_Col = Col;
                            Hit.m_CellIndex.X = i;
                            Hit.p_Cell = new MyGridCell(null, Col);
                            Hit.p_MouseHit = MouseHit.OnCol_Title;
                            Hit.p_CellRect = new Rectangle(ColX, m_ColumnTitleArea.Top, Col.p_LimitedWidth, m_ColumnTitleArea.Height);

                            AnalyzeCtrlHit(Hit);
                            break;
                        }
                    }
                    else
                    {
                        // Example: a column from 100 to 200 is a title hit for X 105..195 and a
                        // resize hit for 195..205. X 100..104 was already taken by the previous
                        // column's resize band.
                        if (Hit.p_HitPoint.X >= ColX + 5 && Hit.p_HitPoint.X <= ColXToRight - 5)
                        {
                            Hit.p_Col = Col;
                            Hit.m_CellIndex.X = i;
                            Hit.p_Cell = new MyGridCell(null, Col);
                            Hit.p_MouseHit = MouseHit.OnCol_Title;
                            Hit.p_CellRect = new Rectangle(ColX, m_ColumnTitleArea.Top, Col.p_LimitedWidth, m_ColumnTitleArea.Height);

                            AnalyzeCtrlHit(Hit);
                            break;
                        }
                        if (Hit.p_HitPoint.X >= ColXToRight - 5 && Hit.p_HitPoint.X <= ColXToRight + 5)
                        {
                            Hit.p_Col = Col;
                            Hit.m_CellIndex.X = i;
                            Hit.p_Cell = new MyGridCell(null, Col);
                            Hit.p_MouseHit = MouseHit.OnCol_Resize;
                            break;
                        }
                    }

                    ColX = ColXToRight;
                }
            }

            // Every hit test, whether from the mouse, the tooltip or a mouse up, updates the
            // hot-cell tracking.
            _OnHotCellChange(Hit);


            return Hit;
        }

        private MyMouseHit _HitTest(MouseEventArgs e)
        {
            return _HitTest(e.Location);
        }

        private void _RefreshVScrollBar()
        {
            // Range is 0 to Count - RowsPerPage + 3, with a small step of 1 and a page step of
            // RowsPerPage-1 (at least 1). Example: 100 rows and 24 per page give a maximum of 79.
            myVScroll1.SetMinMax(0, m_Data.p_Rows.Count - m_RowsPerPage + 3, 1, Math.Max(m_RowsPerPage - 1, 1));
        }

        /// <summary>
        /// Range is total column width minus a third of the bar width, with step 5 and page 100.
        /// Example: 900 px of columns and a 502 px bar give 900 - 167 = 733.
        /// </summary>
        private void _RefreshHScrollBar()
        {
            int iTotalWidth = 0;
            foreach (MyGridColumnBase Col in m_Data.p_Columns)
                iTotalWidth += Col.p_LimitedWidth;
            myHScroll1.SetMinMax(0, iTotalWidth - (int)(myHScroll1.Width / 3), 5, 100);
        }

        /// <summary>
        /// Counts only fully visible rows, so the partial last row is treated as out of view.
        /// </summary>
        public bool IsInView(int RowIndex)
        {
            int n = this.m_RowsPerPage;
            return (RowIndex >= myVScroll1.p_Current) && (RowIndex < myVScroll1.p_Current + n);
        }

        public int p_View_Top
        {
            get { return myVScroll1.p_Current; }
        }

        /// <summary>
        /// Selects exactly one column and clears all the others, then reports Col_Sel_Changed. It
        /// does nothing unless column selection is on and the column is selectable.
        /// </summary>
        private void _SelCol(MyGridColumnBase Col)
        {
            if (!m_Data.p_Sel_Col || Col == null || !Col.GetFlag(GridColumnFlag.Selectable)) return;
            bool b;
            LockGraphic(out b);
            m_Data.p_Columns.ForEach(x => x.SetFlag(GridColumnFlag.Selected, x == Col));
            this.Invalidate();
            UnlockGraphic(b);
            this.ActionHandler(GridAction.Col_Sel_Changed, Col);
        }

        /// <summary>
        /// Clears every row's selected flag, resets the count and the current row index, and
        /// repaints on the outermost unlock.
        /// </summary>
        public void ClearSelection()
        {
            bool OldLock;
            LockGraphic(out OldLock);

            for (int i = 0; i < m_Data.p_Rows.Count; i++)
                m_Data.p_Rows[i].RemRowSelect(this);
            p_SelectedCount = 0;
            m_Data.p_CurrentRowIndex = INVALDE_ROW_INDEX;

            UnlockGraphic(OldLock);
        }

        /// <summary>
        /// Applies a selection change. Both indexes are clamped into the row list, the selection is
        /// cleared if asked, then with row selection enabled the view scrolls and rows are set,
        /// removed, toggled or range-selected. Finally the current row index is updated.
        /// </summary>
        private void _ChangeSelection(SelFlag Flags, int RowIndex, int RowIndexRange, int LinesToMove)
        {
            bool OldLock;
            LockGraphic(out OldLock);

            RowIndex = Math.Max(0, Math.Min(RowIndex, m_Data.p_Rows.Count - 1));
            RowIndexRange = Math.Max(0, Math.Min(RowIndexRange, m_Data.p_Rows.Count - 1));

            if ((Flags & SelFlag.ClearSel) == SelFlag.ClearSel)
                this.ClearSelection();

            if (m_Data.p_Sel_Row)
            {
                if ((Flags & SelFlag.MoveIntoViewMiddle) == SelFlag.MoveIntoViewMiddle)
                {
                    if (!IsInView(RowIndex))
                    {
                        // Centres the row. Example: 100 rows, 24 per page, row 60 puts row 48 on
                        // top. For a row in the last half page (row 95 or later, since 95 >= 88)
                        // the top is set to Count.
                        int innerIdx = RowIndex >= (m_Data.p_Rows.Count - (m_RowsPerPage / 2)) ? m_Data.p_Rows.Count : (RowIndex - (m_RowsPerPage / 2));
                        myVScroll1.p_Current = innerIdx;
                    }
                }
                else if ((Flags & SelFlag.MoveUp) == SelFlag.MoveUp)
                {
                    myVScroll1.p_Current = myVScroll1.p_Current - LinesToMove;
                }
                else if ((Flags & SelFlag.MoveDown) == SelFlag.MoveDown)
                {
                    myVScroll1.p_Current = myVScroll1.p_Current + LinesToMove;
                }

                // A range covers both ends whichever is smaller. A range end given as -1 has been
                // clamped to 0.
                if ((Flags & SelFlag.SelRange) == SelFlag.SelRange)
                {
                    int n1, n2;
                    if (RowIndex < RowIndexRange)
                    {
                        n1 = RowIndex;
                        n2 = RowIndexRange;
                    }
                    else
                    {
                        n1 = RowIndexRange;
                        n2 = RowIndex;
                    }
                    for (int n = n1; n <= n2; n++)
                    {
                        if ((IsRowIndex(n) == true))
                            m_Data.p_Rows[n].SetRowSelect(this);
                    }
                }
                else if (IsRowIndex(RowIndex))
                {
                    if ((Flags & SelFlag.SetSel) == SelFlag.SetSel)
                        m_Data.p_Rows[RowIndex].SetRowSelect(this);
                    else if ((Flags & SelFlag.RemSel) == SelFlag.RemSel)
                        m_Data.p_Rows[RowIndex].RemRowSelect(this);
                    else if ((Flags & SelFlag.ToggleSel) == SelFlag.ToggleSel)
                        m_Data.p_Rows[RowIndex].ToggleRowSelect(this);
                }
            }

            // The current row is set only for a single selection. If the row that was acted on is
            // not the selected one, for example after toggling it off, the first selected row is
            // searched for.
            if (p_SelectedCount == 1)
            {
                if (IsRowIndex(RowIndex))
                {
                    if (m_Data.p_Rows[RowIndex].GetRowSelect())
                        m_Data.p_CurrentRowIndex = RowIndex;
                    else
                    {
                        int n = m_Data.p_Rows.FindIndex((r) => r.GetRowSelect());
                        if (IsRowIndex(n))
                            m_Data.p_CurrentRowIndex = n;
                        else
                            m_Data.p_CurrentRowIndex = INVALDE_ROW_INDEX;
                    }
                }
            }
            else
                m_Data.p_CurrentRowIndex = INVALDE_ROW_INDEX;

            UnlockGraphic(OldLock);
        }

        private void _ChangeSelection(SelFlag Flags, int RowIndex)
        {
            _ChangeSelection(Flags, RowIndex, INVALDE_ROW_INDEX, 0);
        }

        /// <summary>
        /// Removes by index directly from the current list, without mirroring into a Find view's
        /// full list. Each removal shifts the later rows down, so the indexes are applied one after
        /// another in list order.
        /// </summary>
        private void _DeleteByRowIndex(List<int> RowIndexes, List<MyGridRowBase> Rows)
        {
            bool OldLock = false;

            try
            {
                LockGraphic(out OldLock);
                foreach (int RowIndex in RowIndexes)
                {
                    if (IsRowIndex(RowIndex))
                    {
                        var Row = m_Data.p_Rows[RowIndex];
                        Row.RemRowSelect(this);
                        if ((Rows != null))
                            Rows.Add(Row);
                        m_Data.p_Rows.RemoveAt(RowIndex);
                    }
                }
            }
            finally
            {
                _RefreshVScrollBar();
                UnlockGraphic(OldLock);
            }
        }

        public void DeleteByRow(MyList<MyGridRowBase> Rows)
        {
            _DeleteByRows(Rows);
        }

        /// <summary>
        /// Wraps a single row in a disposable list and deletes it like a batch.
        /// </summary>
        public void DeleteByRow(MyGridRowBase Row)
        {
            if ((Row != null))
            {
                using (MyList<MyGridRowBase> Rows = new MyList<MyGridRowBase>(Row))
                {
                    _DeleteByRows(Rows);
                }
            }
        }

        /// <summary>
        /// Deselects each row first so the selected count stays right, then removes it through
        /// _DelRow, which follows the swap mode.
        /// </summary>
        private void _DeleteByRows(MyList<MyGridRowBase> Rows)
        {
            if (Rows.Count > 0)
            {
                bool bOldLock = false;

                try
                {
                    LockGraphic(out bOldLock);
                    foreach (MyGridRowBase Row in Rows)
                    {
                        Row.RemRowSelect(this);
                        _DelRow(Row);
                    }
                }
                finally
                {
                    _RefreshVScrollBar();
                    UnlockGraphic(bOldLock);
                }
            }
        }

        private void _NewByRow(MyGridRowBase r, SelFlag Flags)
        {
            if (r != null)
            {
                bool OldLock = false;

                try
                {
                    LockGraphic(out OldLock);
                    AddRow(r, Flags);
                }
                finally
                {
                    UnlockGraphic(OldLock);
                }
            }
        }

        /// <summary>
        /// Indexes outside the row list are ignored.
        /// </summary>
        private void _SelectByRowIndex(int RowIndex, SelFlag Flags)
        {
            if ((this.IsRowIndex(RowIndex) == true))
                _ChangeSelection(Flags, RowIndex);
        }

        /// <summary>
        /// Clears the selection, selects the row and centres it.
        /// </summary>
        public void SelectByRowIndex(int RowIndex)
        {
            _SelectByRowIndex(RowIndex, SelFlag.MoveIntoViewMiddle | SelFlag.SetSel | SelFlag.ClearSel);
        }

        /// <summary>
        /// Sets the rows' flags directly, then only scrolls so that FirstIndex is centred.
        /// </summary>
        public void SelectByRows(int FirstIndex, MyList<MyGridRowBase> Rows)
        {
            this.ClearSelection();
            foreach (MyGridRowBase row in Rows)
                row.SetRowSelect(this);
            this._SelectByRowIndex(FirstIndex, SelFlag.MoveIntoViewMiddle);
        }

        /// <summary>
        /// Scrolls to where the first given row sits in the current list. If it is not in the list,
        /// the index is -1 and no scrolling happens.
        /// </summary>
        public void SelectByRows(MyList<MyGridRowBase> Rows)
        {
            this.ClearSelection();
            if (Rows.Count > 0)
            {
                int index;
                foreach (MyGridRowBase row in Rows)
                    row.SetRowSelect(this);
                MyGridRowBase firstRow = Rows[0];
                index = m_Data.p_Rows.FindIndex(0, (x) => x == firstRow);
                _SelectByRowIndex(index, SelFlag.MoveIntoViewMiddle);
            }
        }

        public MyGridRowBase FindByRowID(IComparable RowID, out int Index)
        {
            // Rows are matched by p_Compare_ID. Index is -1 when there is no match.
            Index = this.m_Data.p_Rows.FindIndex((r) => r.p_Compare_ID.CompareTo(RowID) == 0);
            if (this.IsRowIndex(Index))
                return this.m_Data.p_Rows[Index];
            else
                return null;
        }

        public MyGridRowBase FindByRowID(IComparable RowID)
        {
            int unused;
            return FindByRowID(RowID, out unused);
        }

        public bool TryFindIndex(IComparable id, out int index)
        {
            index = this.m_Data.p_Rows.FindIndex((r) => r.p_Compare_ID.CompareTo(id) == 0);
            if (this.IsRowIndex(index))
                return true;
            else
                return false;
        }

        public void SelectByRowID(IComparable RowID)
        {
            int i;
            if (FindByRowID(RowID, out i) != null)
                SelectByRowIndex(i);
        }

        /// <summary>
        /// Falls back to the first row when the ID is unknown. With no rows at all, nothing is
        /// selected.
        /// </summary>
        public void SelectByRowID_OrFirst(IComparable RowID)
        {
            int i;
            if (FindByRowID(RowID, out i) == null)
                SelectByRowIndex(0);
            else
                SelectByRowIndex(i);
        }

        public void SelectMatch_OrFirst(Predicate<MyGridRowBase> match)
        {
            int index = p_Data.p_Rows.FindIndex(match);
            if (IsRowIndex(index))
                SelectByRowIndex(index);
            else
                SelectByRowIndex(0);
        }

        public void Select_First()
        {
            SelectByRowIndex(0);
        }

        /// <summary>
        /// Selects the visible page first and repaints so the user sees a response, then selects
        /// all rows. The end index p_Count is clamped to the last row.
        /// </summary>
        public void Select_All()
        {
            using (var mwc = new MyWaitCursor(50))
            {
                _ChangeSelection(SelFlag.SelRange, p_View_Top, p_View_Top + m_RowsPerPage, 0);
                Refresh();
                _ChangeSelection(SelFlag.SelRange, 0, p_Count, 0);
            }
        }

        private void _UpdateByRowIndex(int RowIndex, object RowData)
        {
            bool OldLock = false;
            try
            {
                LockGraphic(out OldLock);
                m_Data.p_Rows[RowIndex].SetRowData(this, RowData);
            }
            finally
            {
                UnlockGraphic(OldLock);
            }
        }

        /// <summary>
        /// If the row is the only selected one, it is deleted through DeleteBySelection, which asks
        /// the host QryDel and selects a neighbour. Otherwise it is removed by index without asking
        /// the host.
        /// </summary>
        public void DeleteById(IComparable RowID)
        {
            int Index;
            var Row = FindByRowID(RowID, out Index);
            if (Row != null)
            {
                if (p_SelectedCount == 1 && m_Data.p_Rows[Index].GetRowSelect())
                    DeleteBySelection(true, null);
                else
                    _DeleteByIndex(Index);
            }
        }

        private void _DeleteByIndex(int RowIndex)
        {
            List<int> RowIndexes = new List<int>();
            RowIndexes.Add(RowIndex);
            this._DeleteByRowIndex(RowIndexes, null);
            RowIndexes.Clear();
        }

        public void NewRow(MyGridRowBase Row, SelFlag Flag)
        {
            this._NewByRow(Row, Flag);
        }

        /// <summary>
        /// The default for a new row is to clear the selection, select the new row and centre it.
        /// </summary>
        public void NewRow(MyGridRowBase Row)
        {
            this._NewByRow(Row, SelFlag.MoveIntoViewMiddle | SelFlag.SetSel | SelFlag.ClearSel);
        }

        /// <summary>
        /// Updates a row through the swap-aware _UpdRow and applies Flag to the index it returns.
        /// Nothing happens for a null row.
        /// </summary>
        public void UpdRow(int Index, MyGridRowBase Row, SelFlag Flag)
        {
            if (Row != null)
            {
                bool OldLock = false;

                try
                {
                    LockGraphic(out OldLock);
                    int NewIndex = _UpdRow(Index, Row);
                    if (Flag != SelFlag.None)
                        _ChangeSelection(Flag, NewIndex);
                    _RefreshVScrollBar();
                    _p_RefreshButtonPending = true;
                }
                finally
                {
                    UnlockGraphic(OldLock);
                }
            }
        }

        public void UpdRow(int Index, MyGridRowBase Row)
        {
            UpdRow(Index, Row, SelFlag.MoveIntoViewMiddle | SelFlag.SetSel | SelFlag.ClearSel);
        }

        /// <summary>
        /// Moves the selected rows to the end of the partner grid, if one is bound and the host
        /// allows it. There the first moved row replaces the selection and is centred, the others
        /// are added, and both hosts are told RowsSwapped.
        /// </summary>
        private void _OnSwapBottom()
        {
            if ((p_SwapGrid != null) && ((bool)(ActionHandler(GridAction.CanSwapRows)) == true))
            {
                MyList<MyGridRowBase> Rows = new MyList<MyGridRowBase>();
                DeleteBySelection(false, Rows);
                this.p_SwapGrid.AddRow(Rows, SelFlag.MoveIntoViewMiddle | SelFlag.SetSel | SelFlag.ClearSel, SelFlag.MoveIntoViewMiddle | SelFlag.SetSel);
                this.ActionHandler(GridAction.RowsSwapped);
                this.p_SwapGrid.ActionHandler(GridAction.RowsSwapped);
            }
        }

        /// <summary>
        /// Same as _OnSwapBottom, but the rows are inserted at the top of the partner grid.
        /// </summary>
        private void _OnSwapTop()
        {
            if ((p_SwapGrid != null) && ((bool)(ActionHandler(GridAction.CanSwapRows)) == true))
            {
                MyList<MyGridRowBase> Rows = new MyList<MyGridRowBase>();
                DeleteBySelection(false, Rows);
                this.p_SwapGrid.InsertRows(Rows, 0, SelFlag.MoveIntoViewMiddle | SelFlag.SetSel | SelFlag.ClearSel, SelFlag.MoveIntoViewMiddle | SelFlag.SetSel);
                this.ActionHandler(GridAction.RowsSwapped);
                this.p_SwapGrid.ActionHandler(GridAction.RowsSwapped);
            }
        }

        private void _OnMoveUp()
        {
            _MoveSelRows(GridRowMove.Up);
        }

        private void _OnMoveDown()
        {
            _MoveSelRows(GridRowMove.Down);
        }

        private void _OnMoveTop()
        {
            _MoveSelRows(GridRowMove.Top);
        }

        private void _OnMoveBottom()
        {
            _MoveSelRows(GridRowMove.Bottom);
        }

        private void _OnMoveFirst()
        {
            _ChangeSelection(SelFlag.MoveIntoViewMiddle | SelFlag.SetSel | SelFlag.ClearSel, 0);
        }

        /// <summary>
        /// Moves the single selection one row up, unless the host vetoes it. Index -1 from no
        /// current row is clamped to row 0.
        /// </summary>
        public void OnMovePrev()
        {
            if (_OnRecordSelChanging())
                _ChangeSelection(SelFlag.MoveIntoViewMiddle | SelFlag.SetSel | SelFlag.ClearSel, m_Data.p_CurrentRowIndex - 1);
        }

        public void OnMoveNext()
        {
            if (_OnRecordSelChanging())
                _ChangeSelection(SelFlag.MoveIntoViewMiddle | SelFlag.SetSel | SelFlag.ClearSel, m_Data.p_CurrentRowIndex + 1);
        }

        private void _OnMoveLast()
        {
            _ChangeSelection(SelFlag.MoveIntoViewMiddle | SelFlag.SetSel | SelFlag.ClearSel, m_Data.p_Rows.Count - 1);
        }

        /// <summary>
        /// Row to select after deleting the selection: the first unselected row after the first
        /// selected one, otherwise the nearest unselected row before it. With rows 0-9 and 3, 4, 7
        /// selected it returns row 5. With 8 and 9 selected it returns row 7.
        /// </summary>
        public MyGridRowBase FindRowToSelectAfterDelete()
        {
            int SelectionIndex_Start = int.MaxValue;
            for (int i = 0; i < m_Data.p_Rows.Count; i++)
            {
                if ((m_Data.p_Rows[i].GetRowSelect() == true))
                {
                    SelectionIndex_Start = i;
                    break;
                }
            }

            for (int i = SelectionIndex_Start + 1; i < m_Data.p_Rows.Count; i++)
            {
                if (m_Data.p_Rows[i].GetRowSelect() == false)
                    return m_Data.p_Rows[i];
            }

            for (int i = SelectionIndex_Start - 1; i >= 0; i--)
            {
                if (m_Data.p_Rows[i].GetRowSelect() == false)
                    return m_Data.p_Rows[i];
            }

            return null;
        }

        /// <summary>
        /// Deletes every selected row after the host's QryDel, adding them to Rows so callers such
        /// as the swap commands can move them. The replacement row is picked before deleting, since
        /// afterwards the selection flags are gone.
        /// </summary>
        public void DeleteBySelection(bool SelectAfterDelete, MyList<MyGridRowBase> Rows)
        {
            if ((p_SelectedCount > 0))
            {
                if ((bool)(ActionHandler(GridAction.QryDel)) == false)
                    return;
                MyGridRowBase RowToSelectAfterDelete = null;
                if ((SelectAfterDelete == true))
                    RowToSelectAfterDelete = FindRowToSelectAfterDelete();

                bool OldLock = false;

                try
                {
                    LockGraphic(out OldLock);
                    using (MyWaitCursor wc = new MyWaitCursor(100))
                    {
                        if ((Rows == null))
                            Rows = new MyList<MyGridRowBase>();
                        Rows.AddRange(GetSelected());
                        _DeleteByRows(Rows);
                        if ((RowToSelectAfterDelete != null))
                        {
                            RowToSelectAfterDelete.SetRowSelect(this);
                            if (p_SelectedCount == 1)
                            {
                                for (int i = 0; i < m_Data.p_Rows.Count; i++)
                                {
                                    if (m_Data.p_Rows[i].GetRowSelect()) {
                                        this.m_Data.p_CurrentRowIndex = i;
                                        // This return still passes through the finally block, so
                                        // the graphics are unlocked.
                                        return;
                                    }
                                }
                            }
                            else
                                this.m_Data.p_CurrentRowIndex = INVALDE_ROW_INDEX;
                        }
                    }
                }
                finally
                {
                    UnlockGraphic(OldLock);
                }
            }
        }

        /// <summary>
        /// The host builds the new row. A null result means nothing is added.
        /// </summary>
        private void _OnNew()
        {
            MyGridRowBase r = ActionHandler(GridAction.New) as MyGridRowBase;
            if ((r != null))
                _NewByRow(r, SelFlag.MoveIntoViewMiddle | SelFlag.SetSel | SelFlag.ClearSel);
        }

        /// <summary>
        /// Runs a text search over all columns. The search always covers the data under any current
        /// Find view, so repeated searches are not narrowed, and the matches become a new Find view
        /// on top. An empty search text only beeps.
        /// </summary>
        private void _OnFind()
        {
            using (var mwc = new MyWaitCursor(100))
            {
                MyTextBox FindCtrl = _GetBoundCtrl(GridCmd.Find) as MyTextBox;
                if ((FindCtrl == null))
                    return;

                bool InitAfterRem = false;
                bool InitAfterAdd = false;
                string FindText = string.Empty;

                bool OldLock;
                LockGraphic(out OldLock);

                try
                {
                    m_SelChangedLocked = true;

                    FindText = FindCtrl.p_TextBox.Text.Trim();
                    if (string.IsNullOrEmpty(FindText))
                    {
                        SystemSounds.Beep.Play();
                        return;
                    }

                    MyGridData Data;
                    // In a Find mode the data to search is the stacked data underneath, not the
                    // current result.
                    switch (m_Current_SwapMode)
                    {
                        case GridSwapMode.Standard:
                        case GridSwapMode.Consolidate:
                            Data = m_Data;
                            break;
                        case GridSwapMode.Standard_Find:
                        case GridSwapMode.Consolidate_Find:
                            Data = _SwappedData_GetGridData();
                            break;
                        default:
                            throw new Exception();
                    }
                    if ((Data == null))
                    {
                        SystemSounds.Beep.Play();
                        return;
                    }

                    MyList<MyGridColFindItem> gcfis = new MyList<MyGridColFindItem>();

                    // Each column gets an equal-partial matcher for the trimmed text.
                    foreach (var Col in Data.p_Columns)
                        gcfis.Add(MyGridColFindItem.NewEqualPartial(Col, false, true, FindText));

                    // Delete all markes
                    foreach (var r in Data.p_Rows)
                    {
                        r.SpecSetSelectedFlag(false);
                        r.ClearBackMarked();
                    }

                    // Find
                    MyGridFind gf = new MyGridFind(gcfis);
                    var Rows2 = gf.Find(Data.p_Rows);

                    foreach (var r in Rows2)
                        r.SpecSetSelectedFlag(true);

                    // An existing Find view is popped first, so the new result replaces it instead
                    // of stacking.
                    switch (m_Current_SwapMode)
                    {
                        case GridSwapMode.Standard:
                            break;
                        case GridSwapMode.Standard_Find:
                            _SwappedData_Rem();
                            InitAfterRem = true;
                            break;
                        case GridSwapMode.Consolidate:
                            break;
                        case GridSwapMode.Consolidate_Find:
                            _SwappedData_Rem();
                            InitAfterRem = true;
                            break;
                        default:
                            break;
                    }

                    // The result set reuses the current columns and builds its own bit-array
                    // index.
                    MyGridData grid_data = new MyGridData(Rows2, this.m_Data.p_Columns, null, GridDataInitFlag.BitArray);

                    // After the push, only the after-add initialisation is wanted, whatever the
                    // pop requested.
                    InitAfterRem = false;
                    InitAfterAdd = true;
                    switch (m_Current_SwapMode)
                    {
                        case GridSwapMode.Standard:
                        case GridSwapMode.Standard_Find:
                            _SwappedData_Add(GridSwapMode.Standard_Find, grid_data, null);
                            break;
                        case GridSwapMode.Consolidate:
                        case GridSwapMode.Consolidate_Find:
                            _SwappedData_Add(GridSwapMode.Consolidate_Find, grid_data, null);
                            break;
                        default:
                            break;
                    }
                }
                catch
                {
                }
                finally
                {
                    // Runs even after an early return or an exception, so the lock is always
                    // released and the find box is restored.
                    _SwappedData_CleanUp(OldLock, InitAfterRem, InitAfterAdd, FindCtrl, FindText);
                    this.RefreshButtons();
                }
            }
        }

        /// <summary>
        /// Finishes a swap. The after-pop or after-add initialisation runs (pop wins if both are
        /// set), the host is told GridDataSwapped, selection work is unlocked and marked pending,
        /// counts and buttons are refreshed, and the find box is styled for the mode and refilled.
        /// </summary>
        private void _SwappedData_CleanUp(bool OldLock, bool InitAfterRem, bool InitAfterAdd, MyTextBox FindCtrl, string FindText)
        {
            if (InitAfterRem || InitAfterAdd)
            {
                if (InitAfterRem)
                {
                    _SwappedData_InitAfterRem();
                }
                else if (InitAfterAdd)
                {
                    _SwappedData_InitAfterAdd();
                }
                ActionHandler(GridAction.GridDataSwapped);
            }
            this.m_SelChangedLocked = false;
            this.m_SelChangedPending = true;
            this.UnlockGraphic(OldLock);
            this.Update();
            // Recounted after unlocking, so the count setter refreshes buttons and layout at once.
            this._RefreshSelectionCount();
            this.RefreshButtons();

            FindCtrl = _GetBoundCtrl(GridCmd.Find) as MyTextBox;
            if (FindCtrl == null)
                return;

            switch (m_Current_SwapMode)
            {
                case GridSwapMode.Standard_Find:
                case GridSwapMode.Consolidate_Find:
                    FindCtrl.p_DisplayStyle = TextBoxDisplayStyle.MarkedB;
                    break;
                default:
                    FindCtrl.p_DisplayStyle = TextBoxDisplayStyle.Normal;
                    break;
            }
            // The text is written back, selected and focused so the user can type the next search
            // straight away.
            FindCtrl.p_TextBox.Text = FindText;
            FindCtrl.p_TextBox.SelectAll();
            FindCtrl.p_TextBox.Focus();
        }

        /// <summary>
        /// Clears the marks left by the search in the current view, then returns to the data
        /// underneath.
        /// </summary>
        private void _OnFindRestore()
        {
            using (var mwc = new MyWaitCursor(100))
            {
                m_Data.p_Rows.ForEach(r => r.ClearBackMarked());
                _GridData_Rem();
                RefreshButtons();
            }
        }

        private void _OnConsolidateRestore()
        {
            using (var mwc = new MyWaitCursor(100))
            {
                _GridData_Rem();
            }
        }

        /// <summary>
        /// Asks the host to open the single current row. Nothing happens without one.
        /// </summary>
        private void _OnGoto()
        {
            MyGridRowBase r = p_CurrentRow;
            if ((r != null))
                ActionHandler(GridAction.Goto, r);
        }

        /// <summary>
        /// The following command wrappers only forward to the host, and most of them only when at
        /// least one row is selected.
        /// </summary>
        private void _OnAdd()
        {
            if ((p_HasSelection == true))
                ActionHandler(GridAction.Add);
        }

        private void _OnRem()
        {
            if ((p_HasSelection == true))
                ActionHandler(GridAction.Rem);
        }

        private void _OnPrint()
        {
            ActionHandler(GridAction.Print);
        }

        private void _OnReplace()
        {
            if ((p_HasSelection == true))
                ActionHandler(GridAction.Replace);
        }

        private void _OnStatusChg()
        {
            if ((p_HasSelection == true))
                ActionHandler(GridAction.StatusChg);
        }

        private void _OnKeyArticle()
        {
            if ((p_HasSelection == true))
                ActionHandler(GridAction.KeyArticle);
        }

        private void _OnCylArticle()
        {
            if ((p_HasSelection == true))
                ActionHandler(GridAction.CylArticle);
        }

        private void _OnExport()
        {
            if ((p_HasSelection == true))
                ActionHandler(GridAction.Export);
        }

        private void _OnOrderUndo()
        {
            if ((p_CurrentRow != null))
                ActionHandler(GridAction.OrderUndo);
        }

        /// <summary>
        /// Clears the pending row before acting, so a nested unlock does not run it twice. It first
        /// swaps the selection to the partner grid (when bound and allowed), then tells the host
        /// RowDblClick.
        /// </summary>
        private void _OnRecordDoubleClick()
        {
            if (m_DoubleClickRow_Pending != null)
            {
                MyGridRowBase Row = this.m_DoubleClickRow_Pending;
                this.m_DoubleClickRow_Pending = null;
                this._OnSwapBottom();
                this.ActionHandler(GridAction.RowDblClick, Row);
            }
        }

        /// <summary>
        /// The host returns a copy for each selected row, and nulls are skipped. The copies are
        /// appended, with the first replacing the selection and centred and the others added to it.
        /// </summary>
        private void _OnCopy()
        {
            if ((p_SelectedCount > 0))
            {
                MyList<MyGridRowBase> r1 = GetSelected();
                MyList<MyGridRowBase> r2 = new MyList<MyGridRowBase>();
                foreach (var r1_i in r1)
                {
                    MyGridRowBase r3 = ActionHandler(GridAction.Cpy, r1_i) as MyGridRowBase;
                    if ((r3 != null))
                        r2.Add(r3);
                }
                AddRow(r2, SelFlag.MoveIntoViewMiddle | SelFlag.SetSel | SelFlag.ClearSel, SelFlag.SetSel);
            }
        }

        /// <summary>
        /// Exceptions from the host's dialog are shown to the user instead of being passed on.
        /// </summary>
        private void _OnCopyShowDlg()
        {
            try
            {
                if ((p_SelectedCount > 0))
                    ActionHandler(GridAction.CpyShowDlg);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        private void _OnFindShowDlg()
        {
            try { ActionHandler(GridAction.FindShowDlg); }
            catch (Exception e) { MessageBox.Show(e.Message); }
        }

        private void _OnDelete()
        {
            try
            {
                if ((p_SelectedCount > 0))
                    ActionHandler(GridAction.Del);
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Asks the host to save the current row, only when the current row index is valid.
        /// </summary>
        public void OnSaveCurrent()
        {
            MyGridRowBase r = p_CurrentRow;
            if ((this.IsRowIndex(m_Data.p_CurrentRowIndex)))
            {
                using (var wc = new MyWaitCursor(100, false))
                    ActionHandler(GridAction.Save, r);
            }
        }

        /// <summary>
        /// Passes the current row back through _UpdRow, takes the returned index as the new current
        /// row and scrolls it into view.
        /// </summary>
        public void OnCurrentModified()
        {
            if ((p_CurrentRow != null))
            {
                m_Data.p_CurrentRowIndex = _UpdRow(m_Data.p_CurrentRowIndex, m_Data.p_Rows[(m_Data.p_CurrentRowIndex)]);
                bool OldLock;
                LockGraphic(out OldLock);
                _ChangeSelection(SelFlag.MoveIntoViewMiddle, m_Data.p_CurrentRowIndex);
                _RefreshDrawValues();
                UnlockGraphic(OldLock);
            }
        }

        /// <summary>
        /// Centres the first selected row if it is out of view. The selection itself is not
        /// changed.
        /// </summary>
        public void MoveFirstSelIntoView()
        {
            if (p_SelectedCount > 0)
            {
                for (int i = 0; i < m_Data.p_Rows.Count; i++)
                {
                    if (m_Data.p_Rows[i].p_IsRowSelected)
                    {
                        bool OldLock;
                        LockGraphic(out OldLock);
                        _ChangeSelection(SelFlag.MoveIntoViewMiddle, i);
                        UnlockGraphic(OldLock);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Puts the given row at the top of the view, clamped into the row list.
        /// </summary>
        public void MoveToRow(int rowIndex)
        {
            bool OldLock;
            LockGraphic(out OldLock);
            myVScroll1.p_Current = Math.Max(0, Math.Min(rowIndex, m_Data.p_Rows.Count - 1));
            UnlockGraphic(OldLock);
        }

        public void MoveToTop()
        {
            myVScroll1.p_Current = 0;
        }

        private void _InitEmptyGrid()
        {
            _Clear();
        }

        /// <summary>
        /// Resets both scroll positions and the selected count. Going through p_SelectedCount also
        /// marks a selection change as pending.
        /// </summary>
        private void _Clear()
        {
            myHScroll1.p_Current = 0;
            myVScroll1.p_Current = 0;
            p_SelectedCount = 0;
        }

        /// <summary>
        /// Appends rows through the swap-aware _AddRow. The first row gets FlagsFirstRow and the
        /// rest get Flags. Centring is kept back until all rows are added, so it acts on the final
        /// list. Column widths are recalculated for the new rows only.
        /// </summary>
        public void AddRow(MyList<MyGridRowBase> Rows, SelFlag FlagsFirstRow, SelFlag Flags)
        {
            if ((Rows != null))
            {
                bool OldLock = false;

                try
                {
                    bool bFirstRow = true;
                    int SelIndex = -1;
                    LockGraphic(out OldLock);
                    foreach (MyGridRowBase Row in Rows)
                    {
                        int Index = _AddRow(Row);
                        SelFlag s;
                        if (bFirstRow == true)
                        {
                            // MoveIntoViewMiddle is stripped here and applied once after the loop,
                            // using the first row's index.
                            s = FlagsFirstRow & ~SelFlag.MoveIntoViewMiddle;
                            SelIndex = Index;
                        }
                        else
                            s = Flags;
                        bFirstRow = false;
                        if (s != SelFlag.None)
                            _ChangeSelection(s, Index);
                    }
                    _RefreshVScrollBar();
                    _p_RefreshButtonPending = true;

                    if ((FlagsFirstRow & SelFlag.MoveIntoViewMiddle) == SelFlag.MoveIntoViewMiddle)
                        _ChangeSelection(SelFlag.MoveIntoViewMiddle, SelIndex);

                    m_Data.CalculateColumnWidth(Rows);
                }
                finally
                {
                    UnlockGraphic(OldLock);
                }
            }
        }

        public void AddRow(MyList<MyGridRowBase> Rows)
        {
            AddRow(Rows, SelFlag.None, SelFlag.None);
        }

        public void AddRow(MyGridRowBase Row, SelFlag Flags)
        {
            AddRow(new MyList<MyGridRowBase>(Row), Flags, SelFlag.None);
        }

        /// <summary>
        /// Inserts at consecutive positions so the rows keep their order. The first row gets
        /// FlagsFirstRow and the rest get Flags.
        /// </summary>
        public void InsertRows(List<MyGridRowBase> rows, int index, SelFlag FlagsFirstRow, SelFlag Flags)
        {
            var flag = FlagsFirstRow;

            foreach (MyGridRowBase row in rows)
            {
                InsertRow(row, index++, flag);
                flag = Flags;
            }
        }

        /// <summary>
        /// Inserts into the current list. In a Find view stacked on a Standard view, the row also
        /// goes into the full list just after the row that precedes the target position. Example:
        /// find view [A,C], full [A,B,C], inserting X at 1 gives a full list of [A,X,B,C].
        /// </summary>
        public void InsertRow(MyGridRowBase row, int index, SelFlag flag)
        {
            // Insert Rows
            if ((m_Current_SwapMode == GridSwapMode.Standard_Find) && (m_List_GridDataSwapped.Count == 1) && (m_List_GridDataSwapped[0].m_Mode == GridSwapMode.Standard))
            {
                var prevRows = m_List_GridDataSwapped[0].m_GridData.p_Rows;
                int prevIndex = (index > 0 && index <= m_Data.p_Rows.Count) ? prevRows.IndexOf(m_Data.p_Rows[index - 1]) + 1 : 0;
                prevRows.Insert(prevIndex, row);
            }
            m_Data.p_Rows.Insert(index, row);
            if (flag != SelFlag.None)
                _ChangeSelection(flag, index);
        }

        public void AddRow(MyGridRowBase Row)
        {
            AddRow(Row, SelFlag.None);
        }

        /// <summary>
        /// Moves the selected rows. Top and Bottom lift them out as a block and put them at the
        /// start or end. Up and Down swap each selected row with the nearest unselected neighbour.
        /// The view is then centred and the host gets RowsMoved.
        /// </summary>
        private void _MoveSelRows(GridRowMove Mode)
        {
            if ((p_SelectedCount > 0))
            {
                bool OldLock = false;

                try
                {
                    int SelIndexSave = 0;
                    LockGraphic(out OldLock);
                    switch (Mode)
                    {
                        case GridRowMove.Top:
                        case GridRowMove.Bottom:
                            {
                                MyList<MyGridRowBase> r = this.GetSelected();
                                // Removal runs from the end so the indexes still to be checked do
                                // not shift.
                                for (int i = m_Data.p_Rows.Count - 1; i >= 0; i--)
                                {
                                    if ((m_Data.p_Rows[i].GetRowSelect() == true))
                                        m_Data.p_Rows.RemoveAt(i);
                                }
                                if (r.Count > 0)
                                {
                                    switch (Mode)
                                    {
                                        case GridRowMove.Top:
                                            m_Data.p_Rows.InsertRange(0, r);
                                            SelIndexSave = 0;
                                            break;
                                        case GridRowMove.Bottom:
                                            m_Data.p_Rows.AddRange(r);
                                            // The first moved row sits at Count minus the selected
                                            // count.
                                            SelIndexSave = m_Data.p_Rows.Count - this.p_SelectedCount;
                                            break;
                                    }
                                }
                                break;
                            }
                        case GridRowMove.Up:
                            {
                                int PreIndex = INVALDE_ROW_INDEX;
                                SelIndexSave = INVALDE_ROW_INDEX;
                                // PreIndex is the latest unselected slot above. Example: A B C D
                                // with C and D selected gives A C B D, then A C D B. A selected
                                // block at the very top stays put.
                                for (int i = 0; i < m_Data.p_Rows.Count; i++)
                                {
                                    if ((m_Data.p_Rows[i].GetRowSelect() == true))
                                    {
                                        if ((PreIndex >= 0))
                                        {
                                            MyTools.SwapCollElem(m_Data.p_Rows, i, PreIndex);
                                            if (SelIndexSave == INVALDE_ROW_INDEX)
                                                SelIndexSave = PreIndex;
                                            PreIndex = i;
                                        }
                                    }
                                    else
                                        PreIndex = i;
                                }
                                break;
                            }
                        case GridRowMove.Down:
                            {
                                int PreIndex = INVALDE_ROW_INDEX;
                                SelIndexSave = INVALDE_ROW_INDEX;
                                // The mirror of Up, scanning from the bottom. SelIndexSave ends at
                                // the lowest position involved in a swap and is used only for
                                // scrolling.
                                for (int i = m_Data.p_Rows.Count - 1; i >= 0; i--)
                                {
                                    if ((m_Data.p_Rows[i].GetRowSelect() == true))
                                    {
                                        if ((PreIndex >= 0))
                                        {
                                            MyTools.SwapCollElem(m_Data.p_Rows, i, PreIndex);
                                            PreIndex = i;
                                            SelIndexSave = PreIndex;
                                        }
                                    }
                                    else
                                        PreIndex = i;
                                }
                                break;
                            }
                        default:
                            throw new Exception();
                    }

                    _ChangeSelection(SelFlag.MoveIntoViewMiddle, SelIndexSave);
                    ActionHandler(GridAction.RowsMoved);
                }
                finally
                {
                    UnlockGraphic(OldLock);
                }
            }
        }

        public MyGridRowBase GetRow(int RowIndex)
        {
            // Returns null instead of throwing for an index outside the row list.
            return IsRowIndex(RowIndex) ? m_Data.p_Rows[RowIndex] : null;
        }

        /// <summary>
        /// Finds the bound control for a command by its Tag. A ToolStripButton is returned itself,
        /// a ToolStripControlHost returns its hosted control, such as the find box. Types are
        /// matched exactly.
        /// </summary>
        private object _GetBoundCtrl(GridCmd Tag)
        {
            foreach (object Ctrl in m_Ctrls)
            {
                if ((Ctrl != null))
                {
                    var t = Ctrl.GetType();
                    if (t == typeof(ToolStripButton))
                    {
                        var b = (ToolStripButton)Ctrl;
                        if ((GridCmd)(b.Tag) != Tag)
                            continue;
                        return b;
                    }
                    else if (t == typeof(ToolStripControlHost))
                    {
                        var h = (ToolStripControlHost)Ctrl;
                        if ((GridCmd)(h.Tag) == Tag)
                            return h.Control;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Partner grid for the swap commands. It is set by passing a MyGrid to BindCtrls.
        /// </summary>
        private MyGrid p_SwapGrid { get; set; }

        /// <summary>
        /// Unhooks every previously bound control, then hooks the new ones by exact type. Buttons
        /// get Click, MyButton gets ClickFnct, a hosted find box gets its mode and handler, and a
        /// MyGrid becomes the swap partner without being stored. Other types are ignored, and a
        /// null array only unbinds.
        /// </summary>
        public void BindCtrls(params object[] Ctrls)
        {
            p_SwapGrid = null;

            // Unbind old Ctrls
            if (m_Ctrls.Count > 0)
            {
                foreach (object c in m_Ctrls)
                {
                    var type = c.GetType();
                    if (type == typeof(ToolStripButton))
                    {
                        {
                            var withBlock = (ToolStripButton)c;
                            withBlock.Click -= this._OnBtnClick;
                        }
                    }
                    else if (type == typeof(System.Windows.Forms.Button))
                    {
                        {
                            var withBlock = (System.Windows.Forms.Button)c;
                            withBlock.Click -= this._OnBtnClick;
                        }
                    }
                    else if (type == typeof(MyButton))
                    {
                        {
                            var withBlock = (MyButton)c;
                            withBlock.ClickFnct = null;
                        }
                    }
                    else if (type == typeof(ToolStripControlHost))
                    {
                        {
                            var MyTB = ((ToolStripControlHost)c).Control as MyTextBox_ToolStripFind;
                            if (MyTB != null)
                            {
                                MyTB.SetHandler(null);
                            }
                        }
                    }
                }
                m_Ctrls.Clear();
            }

            // Bind new Ctrls
            if (Ctrls != null)
            {
                foreach (Object c in Ctrls)
                {
                    if ((c != null))
                    {
                        var type = c.GetType();
                        if (type == typeof(ToolStripButton))
                        {
                            {
                                var withBlock = (ToolStripButton)c;
                                withBlock.Click += this._OnBtnClick;
                            }
                            m_Ctrls.Add(c);
                        }
                        else if (type == typeof(System.Windows.Forms.Button))
                        {
                            {
                                var withBlock = (System.Windows.Forms.Button)c;
                                withBlock.Click += this._OnBtnClick;
                            }
                            m_Ctrls.Add(c);
                        }
                        else if (type == typeof(MyButton))
                        {
                            {
                                var withBlock = (MyButton)c;
                                withBlock.ClickFnct = this._OnMyBtnClick;
                            }
                            m_Ctrls.Add(c);
                        }
                        else if (type == typeof(ToolStripControlHost))
                        {
                            {
                                var MyTB = ((ToolStripControlHost)c).Control as MyTextBox_ToolStripFind;
                                if (MyTB != null)
                                {
                                    MyTB.OnModeChange((m_Current_SwapMode == GridSwapMode.Consolidate_Find || m_Current_SwapMode == GridSwapMode.Standard_Find) ? FindMode.FindStop : FindMode.FindStart);
                                    MyTB.SetHandler(_FindHandler);
                                }
                            }
                            m_Ctrls.Add(c);
                        }
                        else if (type == typeof(MyGrid))
                        {
                            this.p_SwapGrid = c as MyGrid;
                        }
                        else if (type == typeof(ToolStripDropDownButton))
                        {
                            m_Ctrls.Add(c);
                        }
                    }
                }
            }

            this.RefreshButtons();
        }

        /// <summary>
        /// Find box actions become the matching grid commands, so they pass through the enabled
        /// check and PreCmdHook.
        /// </summary>
        private void _FindHandler(FindCmd Cmd)
        {
            switch (Cmd)
            {
                case FindCmd.Execute:
                    OnDoCmd(GridCmd.Find_Execute);
                    break;
                case FindCmd.Restore:
                    OnDoCmd(GridCmd.Find_Restore);
                    break;
            }
        }

        public void UnbindButtons()
        {
            BindCtrls(null);
        }

        /// <summary>
        /// Enables each bound item by the command in its Tag, puts the find box into stop or start
        /// mode depending on the view, and repaints the owning tool strip once.
        /// </summary>
        public void RefreshButtons()
        {
            ToolStrip m_ToolStrip = null;

            foreach (Object c in m_Ctrls)
            {
                var type = c.GetType();
                if (type == typeof(ToolStripDropDownButton))
                {
                    var b = c as ToolStripDropDownButton;

                    if (m_ToolStrip == null)
                        m_ToolStrip = b.Owner;

                    b.Enabled = _IsCmdEnabled((GridCmd)b.Tag);
                }
                else if (type == typeof(ToolStripButton))
                {
                    var b = c as ToolStripButton;

                    if (m_ToolStrip == null)
                        m_ToolStrip = b.Owner;

                    b.Enabled = _IsCmdEnabled((GridCmd)b.Tag);
                }
                else if (type == typeof(Button))
                {
                    var b = c as Button;
                    b.Enabled = _IsCmdEnabled((GridCmd)b.Tag);
                }
                else if (type == typeof(MyButton))
                {
                    var b = c as MyButton;
                    b.Enabled = _IsCmdEnabled((GridCmd)b.Tag);
                }
                else if (type == typeof(TextBox))
                {
                    var t = c as TextBox;
                    t.ReadOnly = !_IsCmdEnabled((GridCmd)t.Tag);
                }
                else if (type == typeof(ToolStripControlHost))
                {
                    if (c is ToolStripControlHost h)
                    {
                        var MyTB = h.Control as MyTextBox_ToolStripFind;
                        if (MyTB != null)
                        {
                            MyTB.OnModeChange((m_Current_SwapMode == GridSwapMode.Consolidate_Find || m_Current_SwapMode == GridSwapMode.Standard_Find) ? FindMode.FindStop : FindMode.FindStart);
                        }
                    }
                }
            }

            if (m_ToolStrip != null)
                m_ToolStrip.Update();

            this._p_RefreshButtonPending = false;
        }

        /// <summary>
        /// Works out the grid's own rule for a command, then lets the host override it by changing
        /// Arg.p_IsEnabled in IsCmdEnable.
        /// </summary>
        private bool _IsCmdEnabled(GridCmd cmd)
        {
            MyGridActionArg Arg = new MyGridActionArg(cmd, false);
            bool bExistsAtleastOneRow = p_Count > 0;
            bool bValidCurrentRowIndex = bExistsAtleastOneRow && IsRowIndex(m_Data.p_CurrentRowIndex);
            bool bMoreThanOneRecExists = p_Count > 1;
            switch (cmd)
            {
                case GridCmd.New:
                case GridCmd.Find:
                case GridCmd.Find_Execute:
                case GridCmd.Find_Restore:
                case GridCmd.ConsolidateRestore:
                    Arg.p_IsEnabled = true;
                    break;
                // In a Standard view Consolidate needs rows and a selection. In a Consolidate view
                // it stays enabled because it acts as restore.
                case GridCmd.Consolidate:
                    switch (m_Current_SwapMode)
                    {
                        case GridSwapMode.Standard:
                            Arg.p_IsEnabled = (bExistsAtleastOneRow && (p_SelectedCount > 0));
                            break;
                        case GridSwapMode.Consolidate:
                            Arg.p_IsEnabled = true;
                            break;
                        default:
                            Arg.p_IsEnabled = false;
                            break;
                    }
                    break;
                case GridCmd.Find_ShowDlg:
                    Arg.p_IsEnabled = bExistsAtleastOneRow;
                    break;
                case GridCmd.Goto:
                case GridCmd.Add_Single:
                case GridCmd.Order_Undo:
                    Arg.p_IsEnabled = (bExistsAtleastOneRow && p_SelectedCount == 1);
                    break;
                case GridCmd.Delete:
                case GridCmd.Copy:
                case GridCmd.Copy_ShowDlg:
                case GridCmd.Add_Multiple:
                case GridCmd.Rem:
                case GridCmd.Print:
                case GridCmd.Replace:
                case GridCmd.Export:
                case GridCmd.StatusChg:
                case GridCmd.KeyArticle:
                case GridCmd.CylArticle:
                    Arg.p_IsEnabled = (bExistsAtleastOneRow && p_SelectedCount > 0);
                    break;
                case GridCmd.SwapBottom:
                case GridCmd.SwapTop:
                    Arg.p_IsEnabled = (bExistsAtleastOneRow && p_SelectedCount > 0 && p_SwapGrid != null);
                    break;
                case GridCmd.MoveFirst:
                    Arg.p_IsEnabled = (bValidCurrentRowIndex && m_Data.p_CurrentRowIndex != 0);
                    break;
                case GridCmd.MovePrev:
                    Arg.p_IsEnabled = (bValidCurrentRowIndex && m_Data.p_CurrentRowIndex > 0);
                    break;
                case GridCmd.MoveNext:
                    Arg.p_IsEnabled = (bValidCurrentRowIndex && m_Data.p_CurrentRowIndex < p_Count - 1);
                    break;
                case GridCmd.MoveLast:
                    Arg.p_IsEnabled = (bValidCurrentRowIndex && !(m_Data.p_CurrentRowIndex == p_Count - 1));
                    break;
                case GridCmd.Save:
                    Arg.p_IsEnabled = (bValidCurrentRowIndex && m_CtrlContentsChanged);
                    break;
                case GridCmd.MoveUp:
                case GridCmd.MoveDown:
                case GridCmd.MoveBottom:
                case GridCmd.MoveTop:
                    Arg.p_IsEnabled = bMoreThanOneRecExists && p_SelectedCount > 0;
                    break;
                default:
                    Arg.p_IsEnabled = true;
                    break;
            }
            ActionHandler(GridAction.IsCmdEnable, Arg);
            return Arg.p_IsEnabled;
        }

        /// <summary>
        /// Ignores disabled commands. A true PreCmdHook means the host has handled the command
        /// itself.
        /// </summary>
        public void OnDoCmd(GridCmd cmd)
        {
            if (!_IsCmdEnabled(cmd))
                return;
            if ((bool)ActionHandler(GridAction.PreCmdHook, new MyGridActionArg(cmd)))
                return;

            switch (cmd)
            {
                case GridCmd.New:
                    _OnNew();
                    break;
                case GridCmd.Copy:
                    _OnCopy();
                    break;
                case GridCmd.Copy_ShowDlg:
                    _OnCopyShowDlg();
                    break;
                case GridCmd.Find_ShowDlg:
                    _OnFindShowDlg();
                    break;
                case GridCmd.Delete:
                    _OnDelete();
                    break;
                case GridCmd.Save:
                    OnSaveCurrent();
                    break;
                case GridCmd.SwapTop:
                    _OnSwapTop();
                    break;
                case GridCmd.SwapBottom:
                    _OnSwapBottom();
                    break;
                case GridCmd.MoveUp:
                    _OnMoveUp();
                    break;
                case GridCmd.MoveDown:
                    _OnMoveDown();
                    break;
                case GridCmd.MoveTop:
                    _OnMoveTop();
                    break;
                case GridCmd.MoveBottom:
                    _OnMoveBottom();
                    break;
                case GridCmd.MoveFirst:
                    _OnMoveFirst();
                    break;
                case GridCmd.MoveNext:
                    OnMoveNext();
                    break;
                case GridCmd.MovePrev:
                    OnMovePrev();
                    break;
                case GridCmd.MoveLast:
                    _OnMoveLast();
                    break;
                case GridCmd.Find:
                case GridCmd.Find_Execute:
                    _OnFind();
                    break;
                case GridCmd.Find_Restore:
                    _OnFindRestore();
                    break;
                // Both commands only restore here, and only from a Consolidate view. Entering
                // consolidation goes through OnConsolidate.
                case GridCmd.Consolidate:
                case GridCmd.ConsolidateRestore:
                    if (m_Current_SwapMode == GridSwapMode.Consolidate)
                    {
                        _OnConsolidateRestore();
                    }
                    break;
                case GridCmd.Goto:
                    _OnGoto();
                    break;
                case GridCmd.Add_Multiple:
                case GridCmd.Add_Single:
                    _OnAdd();
                    break;
                case GridCmd.Rem:
                    _OnRem();
                    break;
                case GridCmd.Print:
                    _OnPrint();
                    break;
                case GridCmd.Replace:
                    _OnReplace();
                    break;
                case GridCmd.StatusChg:
                    _OnStatusChg();
                    break;
                case GridCmd.KeyArticle:
                    _OnKeyArticle();
                    break;
                case GridCmd.CylArticle:
                    _OnCylArticle();
                    break;
                case GridCmd.Export:
                    _OnExport();
                    break;
                case GridCmd.Order_Undo:
                    _OnOrderUndo();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Senders other than a ToolStripButton or Button map to GridCmd.Unknown, which has no
        /// action.
        /// </summary>
        private void _OnBtnClick(object sender, System.EventArgs e)
        {
            Type t = sender.GetType();
            GridCmd Cmd;
            if (t == typeof(ToolStripButton))
                Cmd = (GridCmd)(((ToolStripButton)sender).Tag);
            else if (t == typeof(Button))
                Cmd = (GridCmd)(((Button)sender).Tag);
            else
                Cmd = GridCmd.Unknown;
            OnDoCmd(Cmd);
        }

        private void _OnMyBtnClick(MyButton sender, object param)
        {
            OnDoCmd((GridCmd)sender.Tag);
        }

        /// <summary>
        /// The pending flag is cleared even while locked, so a suppressed notification is dropped
        /// rather than deferred.
        /// </summary>
        public void OnSelChanged()
        {
            this._p_SelChangedPending = false;
            if ((this.m_SelChangedLocked == false))
                ActionHandler(GridAction.SelectionChanged);
        }

        public MyGridData p_Data
        {
            get
            {
                return m_Data;
            }
            set
            {
                // Setting the data does not relayout or repaint. The load methods do that.
                m_Data = value;
            }
        }

        public GridActionHandler p_ActionHandler { get; set; }

        private bool _p_SelChangedPending
        {
            get { return m_SelChangedPending; }
            set { m_SelChangedPending = value; }
        }

        private bool _p_RefreshButtonPending
        {
            get { return m_RefreshButtonPending; }
            set { m_RefreshButtonPending = value; }
        }

        public int p_Count
        {
            get
            {
                // Zero when there is no data or no row list.
                return (m_Data != null && m_Data.p_Rows != null) ? m_Data.p_Rows.Count : 0;
            }
        }

        public int p_SelectedCount
        {
            get
            {
                return m_Selected;
            }
            // While locked, only the button refresh is marked pending. Otherwise buttons and
            // layout are refreshed at once. Either way a selection change is marked pending for
            // the next outermost unlock.
            set
            {
                m_Selected = value;
                if (m_LockGraphic == true)
                {
                    this._p_RefreshButtonPending = true;
                }
                else
                {
                    this.RefreshButtons();
                    this._RefreshDrawValues();
                }
                this._p_SelChangedPending = true;
            }
        }

        public bool p_HasSelection
        {
            get
            {
                return this.p_SelectedCount > 0;
            }
        }

        /// <summary>
        /// Wraps each row's data as T2 in a new T1. T1 must have a public constructor taking that
        /// value, otherwise Activator throws.
        /// </summary>
        public MyList<T1> GetAll<T1, T2>()
        {
            MyList<T1> Retval = new MyList<T1>();
            for (int i = 0; i < m_Data.p_Rows.Count; i++)
                Retval.Add((T1)(Activator.CreateInstance(typeof(T1), m_Data.p_Rows[i].DataAs<T2>())));
            return Retval;
        }

        /// <summary>
        /// Selected rows in list order. The scan is skipped when the count says nothing is
        /// selected.
        /// </summary>
        public MyList<MyGridRowBase> GetSelected()
        {
            MyList<MyGridRowBase> Retval = new MyList<MyGridRowBase>();
            if (p_SelectedCount > 0)
            {
                for (int i = 0; i < m_Data.p_Rows.Count; i++)
                {
                    if ((m_Data.p_Rows[i].GetRowSelect() == true))
                        Retval.Add(m_Data.p_Rows[i]);
                }
            }
            return Retval;
        }

        public MyList<MyGridRowBase> GetAll()
        {
            // A new list over the current rows, so changing it does not change the grid.
            return new MyList<MyGridRowBase>(m_Data.p_Rows);
        }

        public MyList<T1> GetSelectedAs<T1, T2>()
        {
            MyList<T1> Retval = new MyList<T1>();
            if (p_SelectedCount > 0)
            {
                for (int i = 0; i < m_Data.p_Rows.Count; i++)
                {
                    if ((m_Data.p_Rows[i].GetRowSelect() == true))
                        Retval.Add((T1)(Activator.CreateInstance(typeof(T1), m_Data.p_Rows[i].DataAs<T2>())));
                }
            }
            return Retval;
        }

        public T GetFirstSelectedAs<T>()
            where T : class
        {
            // Returns the first selected row object itself cast to T, or null when there is none
            // or it is not a T.
            return this.m_Data.p_Rows.FirstOrDefault(x => x.GetRowSelect()) as T;
        }

        public MyGridRowBase p_FirstSelected
        {
            get
            {
                if (p_SelectedCount > 0)
                {
                    for (int i = 0; i < m_Data.p_Rows.Count; i++)
                    {
                        if (m_Data.p_Rows[i].GetRowSelect())
                            return m_Data.p_Rows[i];
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Casts each row's p_Data directly, so a different type throws InvalidCastException.
        /// </summary>
        public MyList<T> RowData_AllAs<T>()
        {
            var r = new MyList<T>();

            for (int i = 0; i < m_Data.p_Rows.Count; i++)
                r.Add((T)m_Data.p_Rows[i].p_Data);

            return r;
        }

        public MyList<T> RowData_SelectedAs<T>()
        {
            var r = new MyList<T>();

            if (m_Selected > 0)
            {
                for (int i = 0; i < m_Data.p_Rows.Count; i++)
                {
                    if ((m_Data.p_Rows[i].GetRowSelect() == true))
                        r.Add((T)m_Data.p_Rows[i].p_Data);
                }
            }

            return r;
        }

        /// <summary>
        /// Defined only for a single selection. A stale current index is repaired by searching for
        /// the selected row and storing its index.
        /// </summary>
        public MyGridRowBase p_CurrentRow
        {
            get
            {
                if ((this.p_SelectedCount == 1) && (m_Data != null))
                {
                    if (this.IsRowIndex(m_Data.p_CurrentRowIndex))
                    {
                        return m_Data.p_Rows[m_Data.p_CurrentRowIndex];
                    }
                    int n = m_Data.p_Rows.FindIndex((x) => x.GetRowSelect());
                    if (this.IsRowIndex(n))
                    {
                        m_Data.p_CurrentRowIndex = n;
                        return m_Data.p_Rows[m_Data.p_CurrentRowIndex];
                    }
                }
                return null;
            }
        }

        public T CurrentRowDataAs<T>()
        {
            MyGridRowBase r = this.p_CurrentRow;
            if ((r != null))
                return (T)r.p_Data;
            return default(T);
        }

        public int p_RowHeight
        {
            get { return m_RowHeight; }
        }

        /// <summary>
        /// Height that shows every row. Example: no title, a 20 px column title, 10 rows and a 19
        /// px scroll bar give 20 + 200 + 19 = 239.
        /// </summary>
        public int p_OptimalHeight
        {
            get { return m_TitleArea.Height + m_ColumnTitleArea.Height + m_Data.p_Rows.Count * m_RowHeight + myHScroll1.Height; }
        }

        public MyList<MyGridColumnBase> p_Columns
        {
            get
            {
                return m_Data.p_Columns;
            }
        }

        public bool p_CtrlContentsChanged
        {
            get
            {
                return m_CtrlContentsChanged;
            }
            // Refreshes the buttons straight away so Save follows the flag.
            set
            {
                m_CtrlContentsChanged = value;
                RefreshButtons();
            }
        }

        /// <summary>
        /// Tracks the hovered cell and control zone unless NoHotCell is set. The old and new areas
        /// are invalidated and painted at once, so only changed cells redraw.
        /// </summary>
        private void _OnHotCellChange(MyMouseHit Hit)
        {
            if ((m_Data.p_Flags & GridFlag.NoHotCell) != GridFlag.NoHotCell)
            {
                bool bChanged = false;
                if (!MyMouseHit.IsEqual(m_LastMouseHitCol, m_LastMouseHitRow, Hit.p_Col, Hit.p_Row))
                {
                    m_LastMouseHitCol = Hit.p_Col;
                    m_LastMouseHitRow = Hit.p_Row;
                    Invalidate(m_LastHotCellRect);
                    Invalidate(Hit.p_CellRect);
                    this.m_LastHotCellRect = Hit.p_CellRect;
                    bChanged = true;
                }

                if (!m_LastHotCtrlRect.Equals(Hit.p_CtrlRect))
                {
                    // Invalidates children too, so a hosted editor over the zone also repaints.
                    Invalidate(m_LastHotCtrlRect, true);
                    Invalidate(Hit.p_CtrlRect, true);
                    this.m_LastHotCtrlRect = Hit.p_CtrlRect;
                    bChanged = true;
                }

                if (bChanged)
                {
                    this.Update();
                }
            }
        }

        private bool _IsHotCell(MyGridCell Cell)
        {
            return MyMouseHit.IsEqual(m_LastMouseHitCol, m_LastMouseHitRow, Cell.p_Col, Cell.p_Row);
        }

        private bool _IsHotCell(MyGridColumnBase Col, MyGridRowBase Row)
        {
            return MyMouseHit.IsEqual(m_LastMouseHitCol, m_LastMouseHitRow, Col, Row);
        }

        private bool _IsHotCtrl(Rectangle rcCell)
        {
            return m_LastHotCtrlRect.IntersectsWith(rcCell);
        }

        /// <summary>
        /// Alt-click reorder. The target row is deselected so it is not moved, the other selected
        /// rows are deleted (after QryDel) and put back above or below the target, selected. The
        /// target's own selection state is restored.
        /// </summary>
        private void DoUserDefSort(GridUserDefSort mode, MyGridRowBase row)
        {
            if (row == null)
                return;

            // 1) Merk die up to 2) selektierten Rows für später und lösch diese anschließend
            bool sel = row.p_IsRowSelected;
            row.RemRowSelect(this);
            MyList<MyGridRowBase> rows = new MyList<MyGridRowBase>();
            this.DeleteBySelection(false, rows);
            row.SetRowSelect(this, sel);

            // Zielposition ermitteln
            if (rows.Count > 0)
            {
                int i = m_Data.p_Rows.IndexOf(row);
                if (IsRowIndex(i))
                {
                    switch (mode)
                    {
                        case GridUserDefSort.OnRecTop:
                            this.InsertRows(rows, i, SelFlag.SetSel, SelFlag.SetSel);
                            break;
                        case GridUserDefSort.OnRecBottom:
                            this.InsertRows(rows, i + 1, SelFlag.SetSel, SelFlag.SetSel);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Starts a mouse gesture, only when capture is idle. A resize band starts a column resize.
        /// A header starts a drag (when enabled), a header control click, or a column selection.
        /// Rows start Alt reorder, Ctrl toggle, Shift range or plain drag selection.
        /// </summary>
        private void Capture_OnMouseDown_LeftButton(MyMouseHit hit)
        {
            if (m_Capture.p_Mode == CaptureMode.No)
            {
                switch (hit.p_MouseHit)
                {
                    case MouseHit.OnCol_Resize:
                        if ((hit.p_Col != null))
                        {
                            // Start: ColResize
                            this.Cursor = System.Windows.Forms.Cursors.VSplit;
                            m_Capture.p_Mode = CaptureMode.OnCol_Resize;
                            m_Capture.p_Col = hit.p_Col;
                            m_Capture.p_Col.p_Marked_ResizeOrDrag = true;
                            m_Capture.p_LastMouseLocation = hit.p_HitPoint;
                            this.Refresh();
                        }

                        break;
                    case MouseHit.OnCol_Title:
                        if ((hit.p_Col != null))
                        {
                            // Start: ColDrag
                            if ((m_Data.p_Flags & GridFlag.EnableColDrag) == GridFlag.EnableColDrag)
                            {
                                m_Capture.p_Mode = CaptureMode.OnCol_Title;
                                m_Capture.p_Col = hit.p_Col;
                                m_Capture.p_LastMouseLocation = hit.p_HitPoint;
                            }
                            else if (hit.p_IsCtrlHit)
                            {
                                m_Capture.p_Mode = CaptureMode.OnCol_TitleCtrl;
                                m_Capture.p_Col = hit.p_Col;
                                m_Capture.p_LastMouseLocation = hit.p_HitPoint;
                            }
                            else
                            {
                                _SelCol(hit.p_Col);
                                m_Capture.p_Mode = CaptureMode.OnCol_Sel;
                                m_Capture.p_Col = hit.p_Col;
                                m_Capture.p_LastMouseLocation = hit.p_HitPoint;
                            }
                        }
                        break;
                    case MouseHit.OnCol:
                        _SelCol(hit.p_Col);
                        m_Capture.p_Mode = CaptureMode.OnCol_Sel;
                        m_Capture.p_Col = hit.p_Col;
                        m_Capture.p_LastMouseLocation = hit.p_HitPoint;
                        break;
                    case MouseHit.OnRec:
                    case MouseHit.OnRec_Cell:
                    case MouseHit.OnRec_LineNumber:
                        // Alt-click reorder needs a cell hit, the UserDefSort flag, a selection
                        // and a point in the top or bottom 4 px of the cell. Otherwise the click
                        // falls through to a normal selection.
                        if (((Control.ModifierKeys & Keys.Alt) == Keys.Alt) && hit.p_MouseHit == MouseHit.OnRec_Cell && ((m_Data.p_Flags & GridFlag.UserDefSort) == GridFlag.UserDefSort) && p_SelectedCount > 0)
                        {
                            GridUserDefSort mode = hit.UserDefSort;
                            if (mode != GridUserDefSort.None)
                            {
                                DoUserDefSort(mode, hit.p_Row);
                                break;
                            }
                        }

                        // Any editor is closed before a row click changes the selection.
                        _OnDynamicChildCtrl(DynamicChildCtrlMode.CtrlDestroy);
                        if (hit.p_MouseHit == MouseHit.OnRec_Cell)
                            _SelCol(hit.p_Col);
                        if (((Control.ModifierKeys & Keys.Control) == Keys.Control))
                        {
                            if ((_OnRecordSelChanging() == false))
                                return;
                            m_Capture.p_Mode = CaptureMode.OnRec_Sel_CtrlKey;
                            _OnRecSel_CtrlKey(hit);
                            m_Capture.p_LastRowIndex = hit.p_RowIndex;
                        }
                        else if (((Control.ModifierKeys & Keys.Shift) == Keys.Shift))
                        {
                            if ((_OnRecordSelChanging() == false))
                                return;
                            m_Capture.p_Mode = CaptureMode.OnRec_Sel_ShiftKey;
                            // With no anchor left from an earlier click, Shift anchors at the
                            // current row.
                            if (false == IsRowIndex(m_Capture.p_LastRowIndex) && IsRowIndex(m_Data.p_CurrentRowIndex))
                                m_Capture.p_LastRowIndex = m_Data.p_CurrentRowIndex;
                            _OnRecSel_ShiftKey(hit);
                        }
                        else
                        {
                            if ((_OnRecordSelChanging() == false))
                                return;
                            // A plain click remembers the clicked row as the drag anchor, so moves
                            // extend the range from it.
                            m_Capture.p_Mode = CaptureMode.OnRec_Sel;
                            m_Capture.p_Col = hit.p_Col;
                            m_Capture.p_LastRowIndex = hit.p_RowIndex;
                            _OnRecSel(hit);
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Enter or Escape with a text editor open closes it and is consumed. Escape first sets the
        /// cancel flag so the host's DynCtrl_Destroy handler can discard the text. Combo box
        /// editors are not affected.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            var Msg = (WM_Msg)msg.Msg;
            if ((Msg == WM_Msg.WM_KEYDOWN || Msg == WM_Msg.WM_SYSKEYDOWN))
            {
                if ((keyData == Keys.Return || keyData == Keys.Escape))
                {
                    var textBox = this.m_DynCtrl as MyDynCtrl_TextBox;
                    if ((textBox != null))
                    {
                        if ((keyData == Keys.Escape))
                            textBox.m_Cancled = true;
                        this._OnDynamicChildCtrl(DynamicChildCtrlMode.CtrlDestroy);
                        return true;
                    }
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Same editability rule as the editor creation: enabled combo boxes and all text boxes.
        /// </summary>
        private bool IsDynCtrl(GridCellFlag flag)
        {
            if ((flag & GridCellFlag.HasComboBox) == GridCellFlag.HasComboBox)
            {
                return ((flag & GridCellFlag.ComboBox_Disabled) != GridCellFlag.ComboBox_Disabled);
            }
            else if ((flag & GridCellFlag.HasTextBox) == GridCellFlag.HasTextBox)
            {
                return true;
            }
            return false;
        }

        public Point SearchNextCellIndex(bool forward)
        {
            if (forward)
                return this.SearchNext();
            else
                return this.SearchPrev();
        }

        /// <summary>
        /// Searches column by column, top to bottom within each column. It starts one row below the
        /// open editor, or at (0,0) without one, and returns (-1,-1) when nothing is found.
        /// Example: an editor at column 2, row 5 scans column 2 from row 6, then column 3 from row
        /// 0.
        /// </summary>
        public Point SearchNext()
        {
            int iStartColIndex, iStartRowIndex;
            if (m_DynCtrl == null || !this.IsCellIndex(m_DynCtrl.m_CellIndex))
            {
                iStartColIndex = iStartRowIndex = 0;
            }
            else
            {
                iStartColIndex = m_DynCtrl.m_CellIndex.X;
                iStartRowIndex = m_DynCtrl.m_CellIndex.Y + 1;
            }
            for (int i = iStartColIndex; i < p_Data.p_Columns.Count; i++)
            {
                for (int j = iStartRowIndex; j < p_Data.p_Rows.Count; j++)
                {
                    if (IsDynCtrl(p_Data.p_Rows[j].GetCellFlag(p_Data.p_Columns[i])))
                    {
                        return new Point(i, j);
                    }
                }
                iStartRowIndex = 0;
            }
            return new Point(-1, -1);
        }

        /// <summary>
        /// Mirror of SearchNext: from one row above the editor, or the bottom-right cell, upward
        /// and then leftward.
        /// </summary>
        public Point SearchPrev()
        {
            int iStartColIndex, iStartRowIndex;
            if (m_DynCtrl == null || !this.IsCellIndex(m_DynCtrl.m_CellIndex))
            {
                iStartColIndex = p_Data.p_Columns.Count - 1;
                iStartRowIndex = p_Data.p_Rows.Count - 1;
            }
            else
            {
                iStartColIndex = m_DynCtrl.m_CellIndex.X;
                iStartRowIndex = m_DynCtrl.m_CellIndex.Y - 1;
            }
            for (int i = iStartColIndex; i >= 0; i--)
            {
                for (int j = iStartRowIndex; j >= 0; j--)
                {
                    if (IsDynCtrl(p_Data.p_Rows[j].GetCellFlag(p_Data.p_Columns[i])))
                    {
                        return new Point(i, j);
                    }
                }
                iStartRowIndex = p_Data.p_Rows.Count - 1;
            }
            return new Point(-1, -1);
        }

        /// <summary>
        /// Updates the gesture in progress on every real or timer-made move, and sets the cursor
        /// each time: Default unless the mode asks for another.
        /// </summary>
        private void Capture_OnMouseMove(MyMouseHit hit)
        {
            Cursor userCursor = Cursors.Default;

            switch (m_Capture.p_Mode)
            {
                case CaptureMode.No:
                    switch (hit.p_MouseHit)
                    {
                        case MouseHit.OnCol_Resize:
                            userCursor = Cursors.VSplit;
                            break;
                        case MouseHit.OnRec_Cell:
                            if (((Control.ModifierKeys & Keys.Alt) == Keys.Alt) && ((m_Data.p_Flags & GridFlag.UserDefSort) == GridFlag.UserDefSort) && p_SelectedCount > 0 && hit.UserDefSort != GridUserDefSort.None)
                            {
                                userCursor = Cursors.HSplit;
                            }
                            break;
                    }
                    break;
                case CaptureMode.OnCol_Title:
                case CaptureMode.OnCol_Drag:
                    if (m_Capture.p_Mode == CaptureMode.OnCol_Title)
                    {
                        int dx = m_Capture.p_LastMouseLocation.X - hit.p_HitPoint.X;
                        int dy = m_Capture.p_LastMouseLocation.Y - hit.p_HitPoint.Y;
                        int d = dx * dx + dy * dy;
                        // A header press turns into a column drag only after the mouse moves more
                        // than 5 px; moving 4 and 4 px gives sqrt(32), about 5.7, so the drag
                        // starts.
                        if ((d > 0 && (Math.Sqrt(d) > 5)))
                        {
                            m_Capture.p_Mode = CaptureMode.OnCol_Drag;
                            m_Capture.p_IndexOfCol = this.p_Columns.IndexOf(m_Capture.p_Col);
                            m_Capture.p_Col.p_Marked_ResizeOrDrag = true;
                        }
                    }
                    if (m_Capture.p_Mode == CaptureMode.OnCol_Drag)
                    {
                        userCursor = m_CursorDragCol;
                        // Past the title area's edges the headers scroll and the insert slot is
                        // computed at that edge.
                        if (hit.p_HitPoint.X < m_ColumnTitleArea.Left)
                        {
                            myHScroll1.p_Current = myHScroll1.p_Current - _GetColDragMoveStep(m_ColumnTitleArea.Left - hit.p_HitPoint.X);
                            m_Capture.p_DragInsertColIndex = _GetColDragInsertIndex(m_ColumnTitleArea.Left);
                        }
                        else if (hit.p_HitPoint.X > m_ColumnTitleArea.Right)
                        {
                            myHScroll1.p_Current = myHScroll1.p_Current + _GetColDragMoveStep(hit.p_HitPoint.X - m_ColumnTitleArea.Right);
                            m_Capture.p_DragInsertColIndex = _GetColDragInsertIndex(m_ColumnTitleArea.Right);
                        }
                        else
                        {
                            m_Capture.p_DragInsertColIndex = _GetColDragInsertIndex(hit.p_HitPoint.X);
                        }
                        // Dropping just before or just after the dragged column would not move it,
                        // so -1 hides the marker.
                        if (m_Capture.p_DragInsertColIndex == m_Capture.p_IndexOfCol || m_Capture.p_DragInsertColIndex == m_Capture.p_IndexOfCol + 1)
                            m_Capture.p_DragInsertColIndex = -1;
                        this.Refresh();
                    }
                    break;
                case CaptureMode.OnCol_Resize:
                    userCursor = Cursors.VSplit;
                    if ((m_Capture.p_Col != null))
                    {
                        // The width changes by the mouse movement since the last event, and that
                        // position becomes the new reference.
                        m_Capture.p_Col.p_LimitedWidth += hit.p_HitPoint.X - m_Capture.p_LastMouseLocation.X;
                        m_Capture.p_LastMouseLocation = hit.p_HitPoint;
                        _RefreshDrawValues();
                        this.Refresh();
                    }
                    break;
                case CaptureMode.OnRec_Sel:
                    _OnRecSel(hit.p_HitPoint);
                    break;
                default:
                    break;
            }

            this.Cursor = userCursor;
        }

        /// <summary>
        /// Locates the first matching column and row. A missing match gives -1, so an existing
        /// editor is only closed and no new one opens.
        /// </summary>
        public void CreateDynCtrl(Predicate<MyGridRowBase> matchRow, Predicate<MyGridColumnBase> matchCol)
        {
            if (matchRow == null || matchCol == null)
                return;

            Point cellIndex = new Point(m_Data.p_Columns.FindIndex(matchCol), m_Data.p_Rows.FindIndex(matchRow));
            this.CreateDynCtrl(cellIndex);
        }

        public void CreateDynCtrl(MyGridRowBase row, MyGridColumnBase col)
        {
            if (row == null || col == null)
                return;
        
            this.CreateDynCtrl(r => r == row, c => c == col);
        }

        /// <summary>
        /// Scrolls a cell fully into view when needed and returns its client rectangle. Columns are
        /// measured from the sum of the preceding widths. Example: widths 100, 80, 120 and cell
        /// column 2 give x = 180 before the scroll offset.
        /// </summary>
        private Rectangle MoveIntoView(Point cellIndex)
        {
            int iColLeft = m_Data.p_Columns.Take(Math.Min(cellIndex.X, m_Data.p_Columns.Count - 1)).Sum(x => x.p_LimitedWidth);
            int iRowTop = (cellIndex.Y - myVScroll1.p_Current) * m_RowHeight;
            int iColLeft_normalized = iColLeft - myHScroll1.p_Current;
            bool bNotVinView = !(cellIndex.Y >= myVScroll1.p_Current && cellIndex.Y < myVScroll1.p_Current + m_RowsPerPage);
            // Horizontally, the column's left edge must lie within the rows area minus a 20 px
            // margin. Otherwise the headers scroll so the column starts 5 px from the left.
            bool bNotHinView = !(iColLeft_normalized >= 0 && iColLeft_normalized < m_RowsArea.Width - 20);

            if (bNotVinView || bNotHinView)
            {
                bool OldLock;
                LockGraphic(out OldLock);
                if (bNotVinView)
                {
                    // Vertically the cell is centred, or the top is set to the last row when the
                    // cell lies in the last half page.
                    myVScroll1.p_Current = cellIndex.Y >= m_Data.p_Rows.Count - (m_RowsPerPage / 2) ? m_Data.p_Rows.Count - 1 : cellIndex.Y - m_RowsPerPage / 2;
                }
                if (bNotHinView)
                {
                    myHScroll1.p_Current = iColLeft - 5;
                }
                iRowTop = (cellIndex.Y - myVScroll1.p_Current) * m_RowHeight;
                iColLeft_normalized = iColLeft - myHScroll1.p_Current;
                UnlockGraphic(OldLock);
                // Paints before the editor is placed, so it sits over cells already drawn at their
                // new position.
                Update();
            }

            MyGridColumnBase colTarget = m_Data.p_Columns[cellIndex.X];

            return new Rectangle(m_RowsArea.X + iColLeft_normalized, m_RowsArea.Y + iRowTop, colTarget.p_LimitedWidth, m_RowHeight);
        }

        public void CreateDynCtrl(Point cellIndex)
        {
            _OnDynamicChildCtrl(DynamicChildCtrlMode.CtrlCreate, cellIndex);
        }

        /// <summary>
        /// Fits the open editor to its cell again after a layout change. This may scroll the cell
        /// into view.
        /// </summary>
        public void ResizeDynCtrl()
        {
            if (m_DynCtrl == null)
                return;

            m_DynCtrl.m_Ctrl.Bounds = GetDynCtrlBounds(m_DynCtrl.m_Type, MoveIntoView(m_DynCtrl.m_CellIndex));
            m_DynCtrl.m_Ctrl.Refresh();
        }

        /// <summary>
        /// Ends a gesture. p_LastMode is read because _OnMouseUp has already reset p_Mode to No.
        /// </summary>
        private void Capture_OnMouseUp_LeftButton(Point MouseLocation)
        {
            switch (m_Capture.p_LastMode)
            {
                case CaptureMode.OnCol_Resize:
                    if (m_Capture.p_Col != null)
                    {
                        m_Capture.p_Col.p_LimitedWidth += MouseLocation.X - m_Capture.p_LastMouseLocation.X;
                        m_Capture.p_LastMouseLocation = MouseLocation;
                        _RefreshDrawValues();
                        // With Synch, the host is told ColChg and other grids are notified.
                        // _OnProgEvent makes them reload columns while this grid ignores its own
                        // event.
                        if ((m_Data.p_Flags & GridFlag.Synch) == GridFlag.Synch)
                        {
                            ActionHandler(GridAction.ColChg);
                            MyEvent.FireProgEventCtrl(this, CtrlFlag.GridColumnResize);
                        }
                        this.Refresh();
                    }
                    break;
                case CaptureMode.OnCol_Drag:
                    if ((m_Capture.p_Col != null))
                    {
                        // Moves the column to the insert slot and rebuilds the bit-array index,
                        // because the column positions have changed.
                        if ((m_Capture.p_DragInsertColIndex >= 0 && m_Capture.p_DragInsertColIndex <= p_Columns.Count))
                        {
                            p_Columns.Move(m_Capture.p_Col, m_Capture.p_DragInsertColIndex);
                            m_Data.InitBitArrayIndex();
                            if ((m_Data.p_Flags & GridFlag.Synch) == GridFlag.Synch)
                            {
                                ActionHandler(GridAction.ColChg);
                                MyEvent.FireProgEventCtrl(this, CtrlFlag.GridColumnOrderOrCnt);
                            }
                            this.Refresh();
                        }
                    }
                    break;
                case CaptureMode.OnRec_Sel:
                    {
                        // Applies the final selection, then acts on a control hit. A check box
                        // (unless disabled or a placeholder) asks the host to toggle it, and a
                        // combo box or text box opens its editor.
                        MyMouseHit hit = this._HitTest(MouseLocation);
                        this._OnRecSel(hit);
                        if (hit.p_IsCtrlHit)
                        {
                            var ctrlType = _GetCtrlType(hit.p_Cell.p_Row, hit.p_Cell.p_Col);
                            switch (ctrlType)
                            {
                                case GridCellCtrlType.CheckBox:
                                    if (((hit.p_Row.GetCellFlag(hit.p_Cell.p_Col) & GridCellFlag.CheckBox_Disabled) != GridCellFlag.CheckBox_Disabled) &&
                                        ((hit.p_Row.GetCellFlag(hit.p_Cell.p_Col) & GridCellFlag.CheckBox_Placeholder) != GridCellFlag.CheckBox_Placeholder))
                                        ActionHandler(GridAction.CheckBoxHit, hit.p_Cell.p_Row, hit.p_Cell);
                                    break;
                                case GridCellCtrlType.ComboBox:
                                    if ((hit.p_Row.GetCellFlag(hit.p_Cell.p_Col) & GridCellFlag.ComboBox_Disabled) != GridCellFlag.ComboBox_Disabled)
                                        _OnDynamicChildCtrl(DynamicChildCtrlMode.CtrlCreateByMouseHit, hit.m_CellIndex);
                                    break;
                                case GridCellCtrlType.TextBox:
                                    _OnDynamicChildCtrl(DynamicChildCtrlMode.CtrlCreateByMouseHit, hit.m_CellIndex);
                                    break;
                            }
                        }
                        // The anchor is cleared so a later Shift-click anchors at the current row.
                        this.m_Capture.p_LastRowIndex = INVALDE_ROW_INDEX;
                        break;
                    }
                case CaptureMode.OnCol_TitleCtrl:
                    {
                        MyMouseHit hit = this._HitTest(MouseLocation);
                        if (hit.p_IsCtrlHit)
                            _OnDynamicChildCtrl(DynamicChildCtrlMode.CtrlCreateByMouseHit, hit.m_CellIndex);
                        this.m_Capture.p_LastRowIndex = INVALDE_ROW_INDEX;
                        break;
                    }
            }
        }

        /// <summary>
        /// Runs once the double-click time has passed without a new mouse down, clearing the column
        /// resize or drag mark and the cursor.
        /// </summary>
        private void Capture_OnMouseUp_TimerTick()
        {
            switch (m_Capture.p_LastMode)
            {
                case CaptureMode.OnCol_Resize:
                case CaptureMode.OnCol_Title:
                case CaptureMode.OnCol_Drag:
                    Cursor = Cursors.Default;
                    if ((m_Capture.p_Col != null))
                    {
                        m_Capture.p_Col.p_Marked_ResizeOrDrag = false;
                        this.Refresh();
                    }
                    break;
            }
        }

        /// <summary>
        /// Draws the insert marker centred on the boundary of the insert slot, just below the
        /// headers. It is hidden once that boundary is scrolled more than half the image outside
        /// the title area.
        /// </summary>
        private void Capture_OnPaint(Graphics g)
        {
            if (m_Capture.p_Mode == CaptureMode.OnCol_Drag)
            {
                if ((m_Capture.p_DragInsertColIndex >= 0 && m_Capture.p_DragInsertColIndex <= p_Columns.Count))
                {
                    Rectangle rcIndex = m_ColumnTitleArea;
                    rcIndex.X -= myHScroll1.p_Current;
                    for (int i = 0; i < p_Columns.Count + 1; i++)
                    {
                        if (i < p_Columns.Count)
                        {
                            var Col = p_Columns[i];
                            rcIndex.Width = Col.p_LimitedWidth;
                        }
                        if ((m_Capture.p_DragInsertColIndex == i))
                        {
                            int w2 = m_ImgDragColInsert.Width / 2;
                            int x = rcIndex.Left - w2;
                            if ((x < m_ColumnTitleArea.Left - w2 || x > m_ColumnTitleArea.Right + w2))
                                return;
                            g.DrawImage(m_ImgDragColInsert, x, rcIndex.Bottom + 1);
                            return;
                        }
                        rcIndex.Offset(rcIndex.Width, 0);
                    }
                }
            }
        }

        /// <summary>
        /// A double click on a row only records it. It is handled on a later outermost
        /// UnlockGraphic, such as the one in the selection update of the following mouse up. On a
        /// resize band it fits the column width to its content.
        /// </summary>
        private void Capture_OnMouseDoubleClick_LeftButton(MouseEventArgs e)
        {
            switch (m_Capture.p_Mode)
            {
                case CaptureMode.OnRec_Sel:
                    MyMouseHit hit = _HitTest(e);
                    switch (hit.p_MouseHit)
                    {
                        case MouseHit.OnRec:
                        case MouseHit.OnRec_LineNumber:
                            m_DoubleClickRow_Pending = hit.p_Row;
                            break;
                        case MouseHit.OnRec_Cell:
                            m_DoubleClickRow_Pending = hit.p_Row;
                            if ((m_Data.p_Sel_Col) && (m_Capture.p_Col != null))
                            {
                                this.Refresh();
                                ActionHandler(GridAction.ColDblClick, m_Capture.p_Col);
                            }
                            break;
                    }
                    break;
                case CaptureMode.OnCol_Sel:
                    if ((m_Data.p_Sel_Col) && (m_Capture.p_Col != null))
                    {
                        this.Refresh();
                        ActionHandler(GridAction.ColDblClick, m_Capture.p_Col);
                    }
                    break;
                case CaptureMode.OnCol_Title:
                    if ((m_Capture.p_Col != null))
                    {
                        this.Refresh();
                        ActionHandler(GridAction.ColDblClick, m_Capture.p_Col);
                    }
                    break;
                case CaptureMode.OnCol_Resize:
                    if ((m_Capture.p_Col != null))
                    {
                        using (MyWaitCursor wc = new MyWaitCursor(200))
                        {
                            this.Refresh();
                            m_Data.CalculateColumnWidth(m_Capture.p_Col);
                            _RefreshDrawValues();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Creates the two scroll bars. Their positions and sizes set here are replaced by
        /// _RefreshDrawValues when _Init lays out the grid.
        /// </summary>
        private void InitializeComponent()
        {
            this.myVScroll1 = new MyVScroll();
            this.myHScroll1 = new MyHScroll();
            this.SuspendLayout();
            // 
            // myVScroll1
            // 
            this.myVScroll1.Location = new Point(543, 21);
            this.myVScroll1.Name = "myVScroll1";
            this.myVScroll1.p_Current = 0;
            this.myVScroll1.Size = new Size(19, 481);
            this.myVScroll1.TabIndex = 0;
            this.myVScroll1.TabStop = false;
            // 
            // myHScroll1
            // 
            this.myHScroll1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.myHScroll1.Location = new Point(41, 501);
            this.myHScroll1.Name = "myHScroll1";
            this.myHScroll1.p_Current = 0;
            this.myHScroll1.Size = new Size(502, 19);
            this.myHScroll1.TabIndex = 0;
            this.myHScroll1.TabStop = false;
            // 
            // MyGrid
            // 
            this.BackColor = Color.FromArgb(207, 215, 226);
            this.Controls.Add(this.myVScroll1);
            this.Controls.Add(this.myHScroll1);
            this.Name = "MyGrid";
            this.Size = new Size(561, 520);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Application-wide left-click watcher for the open editor. It returns false so every
        /// message is still delivered normally.
        /// </summary>
        private class MyMessageFilter : System.Windows.Forms.IMessageFilter
        {
            private MyGrid m_Grid;
            public Control m_Ctrl;

            public MyMessageFilter(MyGrid Grid)
            {
                m_Grid = Grid;
            }

            public bool PreFilterMessage(ref Message m)
            {
                WM_Msg Msg = (WM_Msg)m.Msg;
                // Clicks are ignored while the editor's combo list is dropped down, so picking an
                // item does not close the editor.
                if ((Msg == WM_Msg.WM_NCLBUTTONDOWN || Msg == WM_Msg.WM_LBUTTONDOWN) && !(m_Ctrl is ComboBox cb && cb.DroppedDown))
                {
                    Control c = Control.FromChildHandle(m.HWnd);
                    // A click on an inner TextBox is mapped to its parent control, so clicks
                    // inside the editor's own wrapper do not close it.
                    if ((c != null) && (c.GetType() == typeof(System.Windows.Forms.TextBox)))
                        c = c.Parent;
                    if ((c != null))
                    {
                        if ((m_Ctrl != null) && ((c != m_Ctrl)))
                        {
                            // A MyTextBox editor stays open while a MonthCalendar is clicked. Any
                            // other control clicked outside the editor closes it.
                            if (!((m_Ctrl.GetType() == typeof(MyTextBox)) && (c.GetType() == typeof(MonthCalendar))))
                                m_Grid._OnDynamicChildCtrl(DynamicChildCtrlMode.CtrlDestroy);
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Gesture states of MyCapture. No means idle, and the OnRec_Sel_* values mark Ctrl or
        /// Shift clicks, which do not hold back selection notifications.
        /// </summary>
        private enum CaptureMode
        {
            No,
            OnCol_Sel,
            OnCol_Resize,
            OnCol_Title,
            OnCol_TitleCtrl,
            OnCol_Drag,
            OnRec_Sel,
            OnRec_Sel_CtrlKey,
            OnRec_Sel_ShiftKey
        }

        /// <summary>
        /// Combinable bit flags. _ChangeSelection reads MoveIntoViewMiddle, ClearSel, SetSel,
        /// RemSel, ToggleSel, SelRange, MoveUp and MoveDown. EnsureVisible has the same value as
        /// ScrollToRow.
        /// </summary>
        public enum SelFlag
        {
            None = 0,
            MoveIntoViewMiddle = 1,
            ClearSel = 2,
            SetSel = 4,
            RemSel = 8,
            ToggleSel = 16,
            SelRange = 32,
            MoveUp = 64,
            MoveDown = 128,
            SelectAll = 256,
            MakeFirstRow = 512,
            ScrollToRow = 1024,
            SetCursor = 2048,
            ShowCursor = 4096,
            InsertBelow = 8192,
            CallEvent = 16384,
            EnsureVisible = ScrollToRow,
            All = MoveIntoViewMiddle | ClearSel | SetSel | CallEvent
        }

        /// <summary>
        /// Result of a hit test. m_CellIndex is a public field so _OnRecSel can shift the row index
        /// in place.
        /// </summary>
        public class MyMouseHit
        {
            private MouseHit m_MouseHit;
            private MyGridColumnBase m_Col;
            private MyGridRowBase m_Row;
            public Point m_CellIndex;
            private MyGridCell m_Cell;
            
            public Rectangle p_CtrlRect { get; set; }
            public bool p_IsCtrlHit { get; set; }

            public Point p_HitPoint { get; set; }
            private Rectangle m_CellRect = Rectangle.Empty;

            public MyMouseHit()
            {
                p_HitPoint = Point.Empty;
                m_CellIndex = new Point(INVALDE_ROW_INDEX, INVALDE_ROW_INDEX);
                m_MouseHit = MouseHit.NoWhere;
                m_Col = null;
                m_Row = null;
                p_IsCtrlHit = false;
                p_CtrlRect = Rectangle.Empty;
            }

            public MyMouseHit(Point HitPoint) : this()
            {
                this.p_HitPoint = HitPoint;
            }

            /// <summary>
            /// Compares both column and row by reference. Two nulls count as equal.
            /// </summary>
            public static bool IsEqual(MyGridColumnBase Col1, MyGridRowBase Row1, MyGridColumnBase Col2, MyGridRowBase Row2)
            {
                return ((Row1 == Row2) & (Col1 == Col2));
            }

            public Rectangle p_CellRect
            {
                get { return m_CellRect; }
                set { m_CellRect = value; }
            }

            public MyGridCell p_Cell
            {
                get { return m_Cell; }
                set { m_Cell = value; }
            }

            public int p_ColIndex
            {
                get
                {
                    return m_CellIndex.X;
                }
            }

            public int p_RowIndex
            {
                get
                {
                    return m_CellIndex.Y;
                }
            }

            public MouseHit p_MouseHit
            {
                get
                {
                    return m_MouseHit;
                }
                set
                {
                    m_MouseHit = value;
                }
            }

            public MyGridColumnBase p_Col
            {
                get
                {
                    return m_Col;
                }
                set
                {
                    m_Col = value;
                }
            }

            public MyGridRowBase p_Row
            {
                get
                {
                    return m_Row;
                }
                set
                {
                    m_Row = value;
                }
            }

            /// <summary>
            /// Alt-reorder drop position: the top 4 px of a hit cell mean above, the bottom 4 px
            /// below. For a cell from 100 to 120, Y 100..103 is top and 117..120 is bottom.
            /// </summary>
            public GridUserDefSort UserDefSort
            {
                get
                {
                    if (p_MouseHit != MouseHit.OnRec_Cell)
                        return GridUserDefSort.None;

                    if (p_HitPoint.Y < p_CellRect.Top + 4)
                        return GridUserDefSort.OnRecTop;
                    if (p_HitPoint.Y > p_CellRect.Bottom - 4)
                        return GridUserDefSort.OnRecBottom;

                    return GridUserDefSort.None;
                }
            }
        }

        /// <summary>
        /// Tracks one mouse gesture on the grid. A 50 ms timer makes synthetic moves during drag
        /// selection and column drag, so auto-scroll continues while the mouse is still. A second
        /// timer delays the reset after mouse up by the double-click time, at least 100 ms.
        /// </summary>
        private class MyCapture : IDisposable
        {
            private MyGrid m_Grid;
            private Timer m_MouseMoveTimer;
            private Timer m_MouseUpTimer;

            public int p_DragInsertColIndex { get; set; }
            public Point p_LastMouseLocation { get; set; }
            public int p_LastRowIndex { get; set; }
            public MyGridColumnBase p_Col { get; set; }
            public int p_IndexOfCol { get; set; }
            public CaptureMode p_Mode { get; set; }
            public CaptureMode p_LastMode { get; set; }

            public MyCapture(MyGrid Grid)
            {
                m_Grid = Grid;
                m_Grid.MouseDown += _OnMouseDown;
                m_Grid.MouseUp += _OnMouseUp;
                m_Grid.MouseDoubleClick += this._OnMouseDoubleClick;

                m_MouseMoveTimer = new Timer();
                m_MouseMoveTimer.Interval = 50;
                m_MouseMoveTimer.Tick += this._OnMouseMoveTimer_Tick;

                m_MouseUpTimer = new Timer();
                m_MouseUpTimer.Interval = Math.Max(SystemInformation.DoubleClickTime, 100);
                m_MouseUpTimer.Tick += this._OnMouseUpTimer_Tick;

                _Init();
            }

            private void _Init()
            {
                var Mode = CaptureMode.No;
                p_Mode = Mode;
                p_LastMode = Mode; // when running timer to get out of capture mode
                p_Col = null;
                p_DragInsertColIndex = INVALDE_COL_INDEX;
                p_LastMouseLocation = Point.Empty;
            }

            /// <summary>
            /// A new press cancels any pending reset, so the column and mode data survive into a
            /// double click. Left clicks also tell the host LeftMouseBtnClick_Anywhere with the
            /// screen position, and right clicks on column bodies or headers go to their own host
            /// actions.
            /// </summary>
            private void _OnMouseDown(object sender, MouseEventArgs e)
            {
                m_MouseUpTimer.Stop();

                switch (e.Button)
                {
                    case MouseButtons.Left:
                        MyMouseHit hit = m_Grid.GetMouseHit_FromClientPos(e.Location);
                        m_Grid.Capture_OnMouseDown_LeftButton(hit);
                        var ca = new MyGridActionArg(hit.p_Col);
                        ca.p_HitPos = m_Grid.PointToScreen(e.Location);
                        m_Grid.ActionHandler(GridAction.LeftMouseBtnClick_Anywhere, ca);
                        if ((this.p_Mode == CaptureMode.OnRec_Sel))
                        {
                            // Only drag selection starts the move timer here. A column drag starts
                            // it from OnMouseMove.
                            m_MouseMoveTimer.Start();
                        }
                        break;
                    case MouseButtons.Right:
                        {
                            MyMouseHit Hit = m_Grid.GetMouseHit_FromClientPos(e.Location);
                            MyGridActionArg RightBtnHitInfo = new MyGridActionArg(Hit.p_Col);
                            RightBtnHitInfo.p_HitPos = m_Grid.PointToScreen(e.Location);
                            switch (Hit.p_MouseHit)
                            {
                                case MouseHit.OnCol:
                                    m_Grid.ActionHandler(GridAction.RightMouseBtnClick_Col, RightBtnHitInfo);
                                    break;
                                case MouseHit.OnCol_Title:
                                    m_Grid.ActionHandler(GridAction.RightMouseBtnClick_ColTitle, RightBtnHitInfo);
                                    break;
                            }
                        }
                        break;
                }
            }

            private void _OnMouseUp(object sender, MouseEventArgs e)
            {
                if ((e.Button == MouseButtons.Left))
                {
                    m_MouseMoveTimer.Stop();
                    // The ending mode is saved before capture returns to No, so the mouse-up
                    // handler knows which gesture finished.
                    p_LastMode = p_Mode;
                    p_Mode = CaptureMode.No;
                    m_Grid.Capture_OnMouseUp_LeftButton(e.Location);
                    if (m_MouseUpTimer != null)
                        m_MouseUpTimer.Start();
                }
            }

            private void _OnMouseDoubleClick(object sender, MouseEventArgs e)
            {
                if (e.Button == MouseButtons.Left)
                    m_Grid.Capture_OnMouseDoubleClick_LeftButton(e);
            }

            private void _OnMouseMoveTimer_Tick(object sender, EventArgs e)
            {
                Point p = m_Grid.PointToClient(Control.MousePosition);
                // Sends a move without buttons to the grid at the current cursor position, driving
                // auto-scroll through Capture_OnMouseMove.
                m_Grid.OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, p.X, p.Y, 0));
            }

            private void _OnMouseUpTimer_Tick(object sender, EventArgs e)
            {
                m_MouseUpTimer.Stop();
                m_Grid.Capture_OnMouseUp_TimerTick();
                // Resets the mode, column and insert index once the double-click window has
                // closed.
                _Init();
            }

            public void OnMouseMove(MyMouseHit hit)
            {
                // Starts the move timer the first time a column drag is seen. It keeps running
                // until mouse up.
                if (p_Mode == CaptureMode.OnCol_Drag && !m_MouseMoveTimer.Enabled)
                {
                    m_MouseMoveTimer.Start();
                    return;
                }
            }

            /// <summary>
            /// Detaches the mouse down and up handlers and stops and releases both timers.
            /// </summary>
            public void Dispose()
            {
                m_Grid.MouseDown -= _OnMouseDown;
                m_Grid.MouseUp -= _OnMouseUp;

                {
                    var withBlock = m_MouseMoveTimer;
                    withBlock.Stop();
                    withBlock.Dispose();
                    m_MouseMoveTimer = null;
                }

                {
                    var withBlock = m_MouseUpTimer;
                    withBlock.Stop();
                    withBlock.Dispose();
                    m_MouseUpTimer = null;
                }
            }
        }
    }
}
