/*
 * Lays out, paints and handles mouse input for a vertical stack of panels inside a parent control,
 * one MyHG_Item per entry of the ordered overview list. RefreshHG rebuilds the item list, and
 * Refresh fills each shown item's key and cylinder suiting lists; both lead into RefreshMetrics,
 * which sizes the items, marks which are in view and places each item's vertical scroll bar plus
 * the two shared horizontal bars. The mouse handlers hit-test against each item's m_dictHitInfo,
 * track drags through the static MyHitInfo.captureMode, and call RefreshMetrics again after
 * splitter or height changes. OnPaint runs six painters in a fixed order over the shown, in-view
 * items. Column widths live in m_ctrlData.m_cache.m_locksysState, so they outlast this object.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
namespace KeyMagic.Sources
{
    public class MyHG_Data
    {
        public MyHG_DrawInfo m_drawInfo;
        public MyList<MyHG_Item> m_list;
        /// <summary>
        /// Hit from the last mouse down. Drag steps measure from it, and OnMouseUp resets it to
        /// MyHitInfo.NoWhere.
        /// </summary>
        public MyHitInfo m_lastHitInfo;
        public MyCtrlData_Struct m_ctrlData;
        public MyLockSysMatrix m_matrix;
        public MyHashSet<Tuple<MyRecMain_Suiting, MyRecMain_Suiting>> m_hashCrossesChg;
        /// <summary>
        /// Hover state set by OnMouseMove; the wire painter asks it which key and cylinder suitings
        /// to overlay.
        /// </summary>
        public MyWireInfo m_wire;
        /// <summary>
        /// Bar under the left part of the first in-view item; its range comes from
        /// p_OverviewHG_Col1 plus widthCol2 minus that item's rectItemA width.
        /// </summary>
        public MyHScroll m_horScroll1;
        /// <summary>
        /// Bar under the right part of the first in-view item; it scrolls the YNC columns, which
        /// are rowHeight + 1 pixels apart.
        /// </summary>
        public MyHScroll m_horScroll2;
        /// <summary>
        /// Static metrics shared by every instance. RefreshMetrics and GetOptimiseInfo build on
        /// them: rowHeight 19 plus splitterWidth 1 gives a 20-pixel pitch per row.
        /// </summary>
        public static int scrollBarWidth = 14;
        public static int splitterWidthSmall = 1;
        public static int splitterWidth = 1;
        public static int rowHeight = 19;
        /// <summary>
        /// Set by RefreshHG; the next RefreshMetrics clears every child control of parent once and
        /// then resets it.
        /// </summary>
        private bool m_RemoveAllScrollBar;
        private MyList<Action<Graphics>> paintActions;
        /// <summary>
        /// minCol bounds p_OverviewHG_Col1 on both sides, minVerSplitt bounds the vertical splitter
        /// on both sides, and widthCol2 is added to Col1 when sizing the left horizontal scroll
        /// range.
        /// </summary>
        static int minCol = 35;
        static int minVerSplitt = 80;
        static int widthCol2 = 200;
        /// <summary>
        /// m_list is created before RefreshHG, which iterates it to keep old items. RefreshHG runs
        /// before m_drawInfo and m_wire are assigned.
        /// </summary>
        public MyHG_Data(MyCtrlData_Struct ctrlData)
        {
            m_ctrlData = ctrlData;
            m_matrix = DbM_Cluster.M.Matrix_Load(m_ctrlData.m_recLocksys.p_ID);
            m_hashCrossesChg = new MyHashSet<Tuple<MyRecMain_Suiting, MyRecMain_Suiting>>();
            m_list = new MyList<MyHG_Item>();
            RefreshHG(true);
            m_lastHitInfo = MyHitInfo.NoWhere;
            m_drawInfo = new MyHG_DrawInfo();
            m_wire = new MyWireInfo();
        }

        /// <summary>
        /// Example: Cnt_YNC 30 and Cnt_YNC_HG 5 give 35 when Has_HG is true, and 30 when it is
        /// false.
        /// </summary>
        public long CntAllYNC
        {
            get
            {
                if (!m_ctrlData.m_stu_yn.Has_HG)
                    return m_ctrlData.m_stu_yn.Cnt_YNC;
                return m_ctrlData.m_stu_yn.Cnt_YNC + m_ctrlData.m_stu_yn.Cnt_YNC_HG;
            }
        }
        public long CntYNC_GHS
        {
            get
            {
                return m_ctrlData.m_stu_yn.Cnt_YNC;
            }
        }

        /// <summary>
        /// Returns 0 when Has_HG is false, whatever Cnt_YNC_HG holds.
        /// </summary>
        public long CntYNC_HG
        {
            get
            {
                if (!m_ctrlData.m_stu_yn.Has_HG)
                    return 0;

                return m_ctrlData.m_stu_yn.Cnt_YNC_HG;
            }
        }

        /// <summary>
        /// Rebuilds m_list in the order GetListOrderOverviewHG returns and reuses existing items by
        /// their m_hg, so a reused item keeps everything it held. Items whose HG no longer appears
        /// are dropped. The forceRefresh flag is stored on the locksys state before that list is
        /// requested.
        /// </summary>
        public void RefreshHG(bool forceRefresh)
        {
            m_ctrlData.m_cache.m_locksysState.ForceRefreshOverviewHG = forceRefresh;
            var dictKeepOld = new MyDictionary<int, MyHG_Item>();
            foreach (var item in m_list)
            {
                // Every old item gets InitScrollBar, including items that are then dropped.
                item.InitScrollBar();
                // The key is m_hg, so two old items with the same m_hg cannot both be stored here.
                dictKeepOld.Add(item.m_hg, item);
            }
            m_list.Clear();
            foreach (var overHG in m_ctrlData.m_cache.m_locksysState.GetListOrderOverviewHG(m_ctrlData.m_stu_yn))
            {
                MyHG_Item item;
                if (!dictKeepOld.TryGetValue(overHG.HG, out item))
                    item = new MyHG_Item(this, overHG.HG);

                this.m_list.Add(item);
            }
            // Fresh horizontal bars replace the old ones on every call. Old bars still in
            // parent.Controls are removed by the one-time clear that m_RemoveAllScrollBar
            // triggers.
            this.m_horScroll1 = new MyHScroll() { p_Appearance = ScrollAppearance.NewLook };
            this.m_horScroll2 = new MyHScroll() { p_Appearance = ScrollAppearance.NewLook };
            this.m_RemoveAllScrollBar = true;
        }

        /// <summary>
        /// Reloads and sorts both suiting lists of each shown item, then lays everything out again.
        /// Hidden items keep their previous lists.
        /// </summary>
        public void Refresh(Control parent, bool optimiseHeight)
        {
            foreach (var hg_item in this.m_list.Where((MyHG_Item x) => x.Show))
            {
                // m_ctrlData.m_hg is set to the item's value before the two getters run. After the
                // loop it is left at the last shown item's value.
                this.m_ctrlData.m_hg = hg_item.m_hg;
                hg_item.m_list_KeySuiting.Clear();
                hg_item.m_list_KeySuiting.AddRange(this.m_ctrlData.GetList_OverviewHG_KeySuiting());
                hg_item.m_list_KeySuiting.SortExt(this.m_ctrlData.m_stu_yn.GetComparer_GridRow(
                    MyTblMain.p_KeySuiting, CompareFlag.Struct_List));
                hg_item.m_list_CylSuiting.Clear();
                hg_item.m_list_CylSuiting.AddRange(this.m_ctrlData.GetList_OverviewHG_CylSuiting());
                hg_item.m_list_CylSuiting.SortExt(this.m_ctrlData.m_stu_yn.GetComparer_GridRow(
                    MyTblMain.p_CylSuiting, CompareFlag.Struct_List));
            }
            // optimiseHeight is passed through; only here can it be true, because the drag paths
            // pass false.
            this.RefreshMetrics(parent, optimiseHeight);
        }
        /// <summary>
        /// Removes both horizontal bars from parent, sets their bounds and ranges from the first
        /// in-view item, then adds them back. With a null firstItem the ranges are zeroed, the
        /// bounds are emptied and the bars stay detached.
        /// </summary>
        public void RefreshHorScrollBar(Control parent, MyHG_Item firstItem)
        {
            MyHScroll[] array = new MyHScroll[]
            {
                this.m_horScroll1,
                this.m_horScroll2
            };
            foreach (MyHScroll item in array)
            {
                if (parent.Controls.Contains(item))
                {
                    parent.Controls.Remove(item);
                }
            }
            if (firstItem == null)
            {
                this.m_horScroll1.SetMinMax(0, 0, 0, 0);
                this.m_horScroll1.Bounds = Rectangle.Empty;
                this.m_horScroll2.SetMinMax(0, 0, 0, 0);
                this.m_horScroll2.Bounds = Rectangle.Empty;
                return;
            }
            // Example: Col1 120 plus widthCol2 200 against rectItemA width 250 gives 70, so the
            // bar gets range 0..70 with steps 1 and 20. A width of 400 gives -80, and the range is
            // zeroed.
            int num = this.m_ctrlData.m_cache.m_locksysState.p_OverviewHG_Col1 + MyHG_Data.widthCol2 - firstItem.rectItemA.Width;
            bool flag = num <= 0;
            this.m_horScroll1.Bounds = new Rectangle(parent.ClientRectangle.Left + 1, parent.ClientRectangle.Bottom - MyHG_Data.scrollBarWidth,
                firstItem.m_rectVerSplitter.Left, MyHG_Data.scrollBarWidth);
            if (flag)
            {
                this.m_horScroll1.SetMinMax(0, 0, 0, 0);
            }
            else
            {
                this.m_horScroll1.SetMinMax(0, num, 1, 20);
            }
            // One YNC column takes rowHeight plus one pixel, so 20 pixels.
            int num2 = MyHG_Data.rowHeight + 1;
            int num3;
            // num3 is 0 only when there are columns and they overflow. Example: rectItemB width
            // 414 and 50 columns give 414 - 1000 - 14 < 0, so scrolling is enabled. With no
            // columns num3 is 1 and the bar is zeroed.
            if (CntAllYNC != 0L && firstItem.rectItemB.Width - CntAllYNC * num2 - MyHG_Data.scrollBarWidth <= 0L)
            {
                num3 = 0;
            }
            else
            {
                num3 = 1;
            }
            // Starts one pixel left of the vertical splitter's right edge and stops a scroll-bar
            // width short of the item's right side.
            this.m_horScroll2.Bounds = new Rectangle(firstItem.m_rectVerSplitter.Right - 1, parent.ClientRectangle.Bottom - MyHG_Data.scrollBarWidth,
                firstItem.rectItemB.Width + 2 - MyHG_Data.scrollBarWidth, MyHG_Data.scrollBarWidth);
            if (num3 != 0)
            {
                this.m_horScroll2.SetMinMax(0, 0, 0, 0);
            }
            else
            {
                // Example: rectItemB width 414 leaves 400 pixels, so 20 columns are visible. With
                // 50 columns num5 is 30 and SetMinMax receives 0, 30, 1 and 19; the Math.Max calls
                // keep both at least 1.
                int num4 = (firstItem.rectItemB.Width - MyHG_Data.scrollBarWidth) / num2;
                int num5 = (int)this.CntAllYNC - num4;
                this.m_horScroll2.SetMinMax(0, Math.Max(num5, 1), 1, Math.Max(num4 - 1, 1));
            }
            Control.ControlCollection controls = parent.Controls;
            Control[] value = array;
            controls.AddRange(value);
        }
        /// <summary>
        /// How item heights are derived: None keeps each item's own Height, Fit shows every key
        /// suiting row, CutPartial removes the same number of rows from each item down to at least
        /// 2, and CutMax leaves 2 rows each.
        /// </summary>
        private enum OptimiseMode
        {
            None,
            Fit,
            CutPartial,
            CutMax
        }
        /// <summary>
        /// Finds the smallest cut count at which the key suiting rows of all shown items fit the
        /// parent. Example: parent height 250 and items with 10 and 4 rows give 157 pixels; the
        /// totals are 14, 12, 10, 9, then 8 rows, and 8 × 19 = 152 fits, so the result is
        /// CutPartial with 4.
        /// </summary>
        private Tuple<OptimiseMode, int> GetOptimiseInfo(bool optimiseHeight, Control parent, MyList<MyHG_Item> listShow)
        {
            if (!optimiseHeight ||
                listShow.Count == 0)
                return Tuple.Create(OptimiseMode.None, 0);

            // Height left for key suiting rows: parent height less the bottom scroll bar, two
            // title rows, one splitter, and one row plus splitter per shown item.
            var tt1 = parent.Height - scrollBarWidth - (2 * rowHeight + splitterWidth + (listShow.Count * (rowHeight + splitterWidth)));
            var cutCnt = 0;
            var tt = 0;
            var ttOld = -1;
            // ttOld starts at -1 so the first pass runs. Once every item is at its 2-row floor the
            // sum stops changing, the loop exits, and CutMax is returned.
            while (ttOld != tt)
            {
                ttOld = tt;
                tt = listShow.Sum(x => Math.Max(2, x.m_list_KeySuiting.Count - cutCnt));
                if (tt * rowHeight <= tt1)
                    return Tuple.Create(cutCnt == 0 ? OptimiseMode.Fit : OptimiseMode.CutPartial, cutCnt);

                cutCnt++;
            }
            return Tuple.Create(OptimiseMode.CutMax, 0);
        }

        public void RefreshMetrics(Control parent, bool optimiseHeight)
        {
            // The splitter is clamped to [80, parent.Right - 80], then Col1 to [35, splitter -
            // 35]; Math.Min is applied last and wins when the bounds cross. Example: split 50 on a
            // parent ending at 600 becomes 80, and Col1 then caps at 45.
            m_ctrlData.m_cache.m_locksysState.p_OverviewHG_VerSplit = Math.Min(Math.Max(minVerSplitt, m_ctrlData.m_cache.m_locksysState.p_OverviewHG_VerSplit), parent.Right - minVerSplitt);
            m_ctrlData.m_cache.m_locksysState.p_OverviewHG_Col1 = Math.Min(Math.Max(minCol, m_ctrlData.m_cache.m_locksysState.p_OverviewHG_Col1), m_ctrlData.m_cache.m_locksysState.p_OverviewHG_VerSplit - minCol);

            int y = 0;
            var listShow = new MyList<MyHG_Item>(this.m_list.Where(x => x.Show));
            // The first item needs 96 pixels and each later item 58.
            int minHeightFirst = 5 * rowHeight + splitterWidth;
            int minHeightOther = 3 * rowHeight + splitterWidth;
            var optimiseInfo = this.GetOptimiseInfo(optimiseHeight, parent, listShow);
            foreach (var x in listShow.WithIndex())
            {
                var item = x.Item;
                var isFirst = x.Index == 0;
                var isLast = x.Index == listShow.Count - 1;
                item.m_lastInView = false;
                // Hit areas are cleared on every layout, and an empty list is added for each
                // HitPos value, so later lookups by key find a list.
                item.m_dictHitInfo.Clear();
                foreach (HitPos hp in MyTools.GetEnumValues(HitPos.Nowhere))
                    item.m_dictHitInfo.Add(hp, new MyList<MyHitInfo>());
                item.m_firstInView = isFirst;
                item.m_minHeight = isFirst ? minHeightFirst : minHeightOther;
                int contentHeight;
                // Fixed part above the key suiting rows: three rows for the first item and one for
                // the others, plus a splitter.
                int hx = (isFirst ? 3 : 1) * rowHeight + splitterWidth;
                switch (optimiseInfo.Item1)
                {
                    case OptimiseMode.Fit:
                        contentHeight = hx + item.m_list_KeySuiting.Count * rowHeight;
                        break;

                    case OptimiseMode.CutPartial:
                        contentHeight = hx + Math.Max(2, item.m_list_KeySuiting.Count - optimiseInfo.Item2) * rowHeight;
                        break;

                    case OptimiseMode.CutMax:
                        contentHeight = hx + 2 * rowHeight;
                        break;

                    case OptimiseMode.None:
                    default:
                        // Keeps the Height set by SetHeight or by the last layout.
                        contentHeight = item.Height;
                        break;
                }

                item.Height = Math.Max(item.m_minHeight, contentHeight);

                // A non-last item is capped so that the next item keeps at least minHeightOther.
                // Example: parent height 300 and first item 200 give limit 286; since 258 < 286
                // the height stays 200 with max 228, and the last item then gets 300 - 200 - 14 =
                // 86.
                var limitHeight = parent.Height - y - scrollBarWidth;
                if (!isLast)
                {
                    if (item.Height + minHeightOther < limitHeight)
                        item.m_maxHeight = limitHeight - minHeightOther;
                    else if (limitHeight >= item.m_minHeight + minHeightOther)
                    {
                        item.m_maxHeight = limitHeight - minHeightOther;
                        item.Height = item.m_maxHeight;
                    }
                    else
                    {
                        // Too little room for the next item: this item takes all that is left.
                        item.m_maxHeight = limitHeight;
                        item.Height = item.m_maxHeight;
                    }
                }
                else
                {
                    // The last item always fills the remaining height, whatever its content needs.
                    item.m_maxHeight = limitHeight;
                    item.Height = item.m_maxHeight;
                }
                // An item that would cross the parent's bottom gets an empty rectangle, so y does
                // not grow for it.
                if (y + item.Height <= parent.Height)
                {
                    item.m_inView = true;
                    item.rectItem = new Rectangle(0, y, parent.Width, item.Height);
                }
                else
                {
                    item.m_inView = false;
                    item.rectItem = Rectangle.Empty;
                }
                y += item.rectItem.Height;
            }
            MyHG_Item firstItem = null;
            if (listShow.Count > 0)
            {
                // The first and last in-view items carry the shared horizontal bars and the
                // m_lastInView flag.
                firstItem = listShow.First(x => x.m_inView);
                var lastItem = listShow.Last(x => x.m_inView);
                if (lastItem != null)
                    lastItem.m_lastInView = true;
            }
            // Layout is suspended while controls are added, removed and resized, and resumed
            // before the single Refresh.
            parent.SuspendLayout();
            if (this.m_RemoveAllScrollBar)
            {
                parent.Controls.Clear();
                this.m_RemoveAllScrollBar = false;
            }
            // Each shown item's vertical scroll bar is attached to parent and placed at
            // rectScrollBar. Hidden items' bars are detached.
            this.m_list.ForEach(delegate (MyHG_Item x)
            {
                if (x.Show)
                {
                    if (!parent.Controls.Contains(x.m_scrollBar))
                    {
                        parent.Controls.Add(x.m_scrollBar);
                    }
                    x.m_scrollBar.Bounds = x.rectScrollBar;
                    x.m_scrollBar.Invalidate();
                    return;
                }
                if (parent.Controls.Contains(x.m_scrollBar))
                {
                    parent.Controls.Remove(x.m_scrollBar);
                }
            });
            this.RefreshHorScrollBar(parent, firstItem);
            parent.ResumeLayout(true);
            parent.Refresh();
        }
        /// <summary>
        /// Left-clicking a cross toggles it at once. A press on a splitter starts a drag mode that
        /// OnMouseMove and OnMouseUp follow.
        /// </summary>
        public void OnMouseDown(Control parent, MouseEventArgs e)
        {
            m_lastHitInfo = GetMousePosition(e.Location);
            m_lastHitInfo.SetCursor();
            switch (m_lastHitInfo.m_hitPos)
            {
                case HitPos.OnCross:
                    if (e.Button == MouseButtons.Left)
                        m_lastHitInfo.ChangeCross(parent, !m_lastHitInfo.IsCrossSet);
                    break;
                case HitPos.OnVerSplitterCol1:
                    MyHitInfo.captureMode = CaptureMode.DragVerSplitterCol1;
                    break;
                case HitPos.OnVerSplitter:
                    MyHitInfo.captureMode = CaptureMode.DragVerSplitter;
                    break;
                case HitPos.OnHorSplitter:
                    MyHitInfo.captureMode = CaptureMode.DragHorSplitter;
                    break;
            }
        }
        public void OnMouseMove(Control parent, MouseEventArgs e)
        {
            // The default branch covers Undefined and any mode not listed below. It updates the
            // wire highlight and can start a cross drag.
            var hitInfo = GetMousePosition(e.Location);
            switch (MyHitInfo.captureMode)
            {
                default:
                    switch (hitInfo.m_hitPos)
                    {
                        case HitPos.OnKeySuiting:
                            // Hovering a key suiting pairs it with the item's first cylinder
                            // suiting hit area, and the next case does the reverse.
                            m_wire.SetHit(parent, hitInfo, hitInfo.m_item.m_dictHitInfo[HitPos.OnCylSuiting].FirstOrDefault());
                            break;
                        case HitPos.OnCylSuiting:
                            m_wire.SetHit(parent, hitInfo.m_item.m_dictHitInfo[HitPos.OnKeySuiting].FirstOrDefault(), hitInfo);
                            break;
                        case HitPos.OnCross:
                            m_wire.SetHit(parent, hitInfo, hitInfo);
                            if (e.Button == MouseButtons.Left)
                            {
                                if (MyHitInfo.captureMode == CaptureMode.Undefined)
                                {
                                    // The drag starts once the pointer has moved at least 4 pixels
                                    // from the press point, summed over X and Y. Example: a press
                                    // at (10,10) with a move to (13,11) gives 4. The mode comes
                                    // from m_lastHitInfo.IsCrossSet: set gives DragCross_Rem, not
                                    // set gives DragCross_Set.
                                    if (Math.Abs(m_lastHitInfo.m_mousePos.X - e.X) + Math.Abs(m_lastHitInfo.m_mousePos.Y - e.Y) >= 4)
                                        MyHitInfo.captureMode = m_lastHitInfo.IsCrossSet ? CaptureMode.DragCross_Rem : CaptureMode.DragCross_Set;
                                }
                                switch (MyHitInfo.captureMode)
                                {
                                    case CaptureMode.DragCross_Set:
                                    case CaptureMode.DragCross_Rem:
                                        hitInfo.ChangeCross(parent, MyHitInfo.captureMode == CaptureMode.DragCross_Set);
                                        break;
                                }
                            }
                            break;
                        case HitPos.OnCrossOutOfRange:
                            m_wire.SetHit(parent, hitInfo, hitInfo);
                            break;
                    }
                    break;
                // During a cross drag, every cross passed over is given the same value.
                case CaptureMode.DragCross_Set:
                    hitInfo.ChangeCross(parent, true);
                    break;
                case CaptureMode.DragCross_Rem:
                    hitInfo.ChangeCross(parent, false);
                    break;
                case CaptureMode.DragVerSplitterCol1:
                case CaptureMode.DragVerSplitter:
                    SetVerSplitter(parent, m_lastHitInfo, e.Location);
                    break;
                case CaptureMode.DragHorSplitter:
                    SetHeight(parent, e.Location);
                    break;
            }
            hitInfo.SetCursor();
        }
        /// <summary>
        /// Ignored during any drag. Example: Delta 120 with 3 lines per notch lowers p_Current by
        /// 3, and Delta -240 raises it by 6. The cast truncates, so Delta 30 gives 0.75 and no
        /// scroll.
        /// </summary>
        public void OnMouseWheel(Control parent, MouseEventArgs e)
        {
            if (MyHitInfo.captureMode != CaptureMode.Undefined)
                return;
            double num = (double)e.Delta * SystemInformation.MouseWheelScrollLines / 120.0;
            var hitInfo = GetMousePosition(e.Location);
            switch (hitInfo.m_hitPos)
            {
                case HitPos.OnKeySuiting:
                case HitPos.OnCylSuiting:
                case HitPos.OnCross:
                    hitInfo.m_item.m_scrollBar.p_Current -= (int)num;
                    break;
            }
        }

        /// <summary>
        /// Applies the drag's final position, then clears the static capture mode and the stored
        /// hit, so the next press starts fresh.
        /// </summary>
        public void OnMouseUp(Control parent, MouseEventArgs e)
        {
            switch (MyHitInfo.captureMode)
            {
                case CaptureMode.DragCross_Set:
                case CaptureMode.DragCross_Rem:
                    m_lastHitInfo.ChangeCross(parent, MyHitInfo.captureMode == CaptureMode.DragCross_Set);
                    break;
                case CaptureMode.DragVerSplitterCol1:
                case CaptureMode.DragVerSplitter:
                    SetVerSplitter(parent, m_lastHitInfo, e.Location);
                    break;
                case CaptureMode.DragHorSplitter:
                    SetHeight(parent, e.Location);
                    break;
            }
            MyHitInfo.captureMode = CaptureMode.Undefined;
            m_lastHitInfo = MyHitInfo.NoWhere;
            m_lastHitInfo.SetCursor();
        }
        /// <summary>
        /// Moves the stored column or splitter position by the pointer's X distance from the
        /// dragged splitter's left edge. Example: left edge 300 and pointer 310 add 10.
        /// RefreshMetrics then clamps the value. Any other hit position throws.
        /// </summary>
        private void SetVerSplitter(Control parent, MyHitInfo hitInfo, Point pt)
        {
            int diff;
            switch (hitInfo.m_hitPos)
            {
                case HitPos.OnVerSplitterCol1:
                    diff = pt.X - hitInfo.m_item.m_rectVerSplitterCol1.Left;
                    break;
                case HitPos.OnVerSplitter:
                    diff = pt.X - hitInfo.m_item.m_rectVerSplitter.Left;
                    break;
                default:
                    throw new Exception();
            }
            if (diff == 0)
                return;

            switch (hitInfo.m_hitPos)
            {
                case HitPos.OnVerSplitterCol1:
                    m_ctrlData.m_cache.m_locksysState.p_OverviewHG_Col1 += diff;
                    break;
                case HitPos.OnVerSplitter:
                    m_ctrlData.m_cache.m_locksysState.p_OverviewHG_VerSplit += diff;
                    break;
                default:
                    throw new Exception();
            }
            RefreshMetrics(parent, false);
        }

        /// <summary>
        /// Resizes the dragged item by the pointer's Y distance from its splitter's bottom, clamped
        /// to [m_minHeight, m_maxHeight]. Example: height 150, splitter bottom 150 and pointer 170
        /// give 170 if the max allows. The layout then runs with optimiseHeight false, so that
        /// Height is kept.
        /// </summary>
        private void SetHeight(Control parent, Point pt)
        {
            if (m_lastHitInfo.m_item != null)
            {
                int diff = pt.Y - m_lastHitInfo.m_item.rectHorSplitter.Bottom;
                if (diff == 0)
                    return;

                m_lastHitInfo.m_item.Height = Math.Min(
                    Math.Max(m_lastHitInfo.m_item.m_minHeight, m_lastHitInfo.m_item.rectItem.Height + diff),
                    m_lastHitInfo.m_item.m_maxHeight);
                RefreshMetrics(parent, false);
            }
        }
        /// <summary>
        /// Two passes: crosses of all items are checked first, so a cross wins over any overlapping
        /// area. Hit areas are read from the dictionaries that RefreshMetrics rebuilt.
        /// </summary>
        private MyHitInfo GetMousePosition(Point pt)
        {
            var listShow = this.m_list.Where(x => x.Show && x.m_inView);
            foreach (var item in listShow)
            {
                MyList<MyHitInfo> list;
                if (item.m_dictHitInfo.TryGetValue(HitPos.OnCross, out list))
                {
                    var hitInfo = list.FirstOrDefault(x => x.Containes(pt));
                    if (hitInfo != null)
                    {
                        // The pointer is written into the stored hit object, which the drag
                        // threshold in OnMouseMove reads later.
                        hitInfo.m_mousePos = pt;
                        return hitInfo;
                    }
                }
            }
            foreach (var item in listShow)
            {
                foreach (var kv in item.m_dictHitInfo.Where(x => x.Key != HitPos.OnCross))
                {
                    var hitInfo = kv.Value.FirstOrDefault(x => x.Containes(pt));
                    if (hitInfo != null)
                    {
                        hitInfo.m_mousePos = pt;
                        return hitInfo;
                    }
                }
            }
            return MyHitInfo.NoWhere;
        }

        /// <summary>
        /// Order matters. The brush pass rebuilds the Dynamic text entries that OnPaint_Text draws,
        /// and the wire pass runs last so its overlay covers the cells.
        /// </summary>
        public void OnPaint(PaintEventArgs e)
        {
            if (paintActions == null)
            {
                paintActions = new MyList<Action<Graphics>> {
                    OnPaint_Brushes,
                    OnPaint_Text,
                    OnPaint_Image,
                    OnPaint_Lines,
                    OnPaint_Splitter,
                    OnPaint_Wire,
                };
            }
            paintActions.ForEach(x => x(e.Graphics));
        }

        /// <summary>
        /// One pen per colour draws all of that colour's segments.
        /// </summary>
        private void OnPaint_Lines(Graphics g)
        {
            foreach (var item in m_list.Where(x => x.Show && x.m_inView))
            {
                foreach (var kv in item.dictLine)
                {
                    using (var pen = new Pen(kv.Key))
                    {
                        foreach (var ss in kv.Value)
                            g.DrawLine(pen, ss.Item1, ss.Item2);
                    }
                }
            }
        }
        /// <summary>
        /// Groups rectangles by colour so each colour needs one brush; the line helper below does
        /// the same for segments.
        /// </summary>
        private void PopulateDictRect(MyDictionary<Color, MyList<Rectangle>> dict, Color c, params Rectangle[] rect)
        {
            if (!dict.TryGetValue(c, out var list))
            {
                list = new MyList<Rectangle>();
                dict.Add(c, list);
            }
            list.AddRange(rect);
        }
        private void PopulateDictLine(MyDictionary<Color, MyList<(Point, Point)>> dict, Color c, params (Point, Point)[] lines)
        {
            if (!dict.TryGetValue(c, out var list))
            {
                list = new MyList<(Point, Point)>();
                dict.Add(c, list);
            }
            list.AddRange(lines);
        }
        /// <summary>
        /// Two modes. With paintBrushes, title and cell backgrounds are filled, with cell colours
        /// taken from flags, and cylinder suiting labels are queued as Dynamic text. Without it,
        /// only cells of suitings in the wire get the wire background and borders: top and bottom
        /// for key suitings, left and right for cylinder suitings.
        /// </summary>
        private void OnPaint_Brushes(Graphics g, bool paintBrushes)
        {
            var dictBrushes1 = new MyDictionary<Color, MyList<Rectangle>>();
            var dictBrushes2 = new MyDictionary<Color, MyList<Rectangle>>();
            var wireBrushes = new MyDictionary<Color, MyList<Rectangle>>();
            var wireBack = new MyDictionary<Color, MyList<Rectangle>>();
            var wireLines = new MyDictionary<Color, MyList<(Point, Point)>>();
            foreach (var item in m_list.Where(x => x.Show && x.m_inView))
            {
                if (paintBrushes)
                {
                    // Dynamic labels are cleared here on every brush pass, before new ones are
                    // queued below.
                    item.dictText[HG_ItemTextType.Dynamic].Clear();
                    foreach (var kv in item.dictBrushTitle)
                        PopulateDictRect(dictBrushes1, kv.Key, kv.Value.ToArray());
                }
                foreach (var ksList in item.dictKeySuiting)
                {
                    bool isKeySuitingSelected = m_wire.IsKeySuitingOffInWire(item, ksList.Key);
                    foreach (var cRect in ksList.Value)
                    {
                        if (paintBrushes)
                        {
                            bool isAlternate = MyHG_Item.IsFlagSet(cRect.Item1, HG_ItemFlag.IsAlternate);
                            bool isProtected = MyHG_Item.IsFlagSet(cRect.Item1, HG_ItemFlag.IsProtected);
                            bool isVirtual = MyHG_Item.IsFlagSet(cRect.Item1, HG_ItemFlag.IsVirtual);
                            bool isTitleAreaFirst = MyHG_Item.IsFlagSet(cRect.Item1, HG_ItemFlag.IsTitleAreaFirst);
                            bool isTitleArea = MyHG_Item.IsFlagSet(cRect.Item1, HG_ItemFlag.IsTitleArea);
                            PopulateDictRect(dictBrushes2, m_drawInfo.GetColor(isAlternate, isProtected || isVirtual, isTitleArea, isTitleAreaFirst), cRect.Item2);
                        }
                        else if (isKeySuitingSelected)
                        {
                            // The top border of a cell flagged IsFirstVisible is drawn one pixel
                            // higher.
                            int top = MyHG_Item.IsFlagSet(cRect.Item1, HG_ItemFlag.IsFirstVisible) ?
                                cRect.Item2.Top - 1 : cRect.Item2.Top;
                            PopulateDictRect(wireBack, m_drawInfo.cBackWire, cRect.Item2);
                            PopulateDictLine(wireLines, m_drawInfo.cBorderWire,
                                (new Point(cRect.Item2.Left, top), new Point(cRect.Item2.Right, top)),
                                (new Point(cRect.Item2.Left, cRect.Item2.Bottom), new Point(cRect.Item2.Right, cRect.Item2.Bottom)));
                        }
                    }
                }

                foreach (var idList in item.dictCylSuiting)
                {
                    int cs = idList.Key;
                    bool isCylSuitingSelected = m_wire.IsCylSuitingOffInWire(cs);
                    foreach (var cRect in idList.Value)
                    {
                        // In both modes, cross-area cells are skipped unless their cylinder
                        // suiting is in the wire.
                        if ((MyHG_Item.IsFlagSet(cRect.Item1, HG_ItemFlag.IsCrossArea) && !isCylSuitingSelected))
                            continue;

                        bool isTitleAreaFirst = MyHG_Item.IsFlagSet(cRect.Item1, HG_ItemFlag.IsTitleAreaFirst);
                        bool isTitleArea = MyHG_Item.IsFlagSet(cRect.Item1, HG_ItemFlag.IsTitleArea);
                        bool isFakedCylSuiting = MyHG_Item.IsFlagSet(cRect.Item1, HG_ItemFlag.IsFakedCylSuiting);

                        if (paintBrushes)
                        {
                            // The index check keeps cs within m_list_CylSuiting, so faked or
                            // out-of-range keys get no label.
                            if ((isCylSuitingSelected && (isTitleArea || isTitleAreaFirst)) &&
                                !isFakedCylSuiting &&
                                cs >= 0 && cs < item.m_list_CylSuiting.Count)
                            {
                                var cylSuiting = (MyRecMain_Suiting)item.m_list_CylSuiting[cs];
                                string name = cylSuiting.GetCellInfo(MyRecMain_Suiting.Fld_CylSuiting_Unique_VirtDisp).m_Text1;
                                string desc = cylSuiting.GetCellInfo(MyRecMain_Suiting.Fld_KeySuiting_Desc).m_Text1;
                                var text = string.IsNullOrWhiteSpace(desc) ? name : $"{name}: {desc}";
                                var textFont = MyAppearance.Font_Cons_10;
                                var sz = TextRenderer.MeasureText(text, textFont);
                                int addToLeft1 = item.rectScrollBar.Left - cRect.Item2.Right;
                                int addToLeft2 = cRect.Item2.Left - item.rectItemB.Left;
                                // The label sits right of the cell when the space up to the scroll
                                // bar exceeds the text width or the space back to rectItemB.Left
                                // is smaller; otherwise it sits to the left. Example: width 120,
                                // right space 80 and left space 300 place it at Left - 120.
                                int ptX = addToLeft1 > sz.Width || addToLeft2 < sz.Width ? cRect.Item2.Right : cRect.Item2.Left - sz.Width;
                                // In the first title area the label drops two rows plus 2 pixels;
                                // otherwise it sits 1 pixel below the top.
                                int ptY = isTitleAreaFirst ? cRect.Item2.Top + (2 * rowHeight) + 2 : cRect.Item2.Top + 1;
                                var rect = new Rectangle(ptX, ptY, sz.Width, cRect.Item2.Height);
                                item.dictText[HG_ItemTextType.Dynamic].Add(Tuple.Create(textFont, text,
                                    TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine, rect));
                            }
                        }
                        else if (isCylSuitingSelected)
                        {
                            PopulateDictRect(wireBack, m_drawInfo.cBackWire, cRect.Item2);
                            PopulateDictLine(wireLines, m_drawInfo.cBorderWire,
                                (new Point(cRect.Item2.Left - 1, cRect.Item2.Top), new Point(cRect.Item2.Left - 1, cRect.Item2.Bottom)),
                                (new Point(cRect.Item2.Right, cRect.Item2.Top), new Point(cRect.Item2.Right, cRect.Item2.Bottom)));
                        }
                    }
                }
            }
            // Brush mode fills titles before cells, so cells cover titles. Wire mode fills only
            // wireBack, and its border lines are drawn after the fills.
            foreach (var dd in (paintBrushes ?
                new MyDictionary<Color, MyList<Rectangle>>[] { dictBrushes1, dictBrushes2, wireBrushes } :
                new[] { wireBack }))
            {
                foreach (var kv in dd)
                {
                    using (var brush = new SolidBrush(kv.Key))
                    {
                        foreach (var recc in kv.Value)
                            g.FillRectangle(brush, recc);
                    }
                }
            }
            if (!paintBrushes)
            {
                foreach (var item in wireLines)
                {
                    using (var pen = new Pen(item.Key))
                    {
                        foreach (var ss in item.Value)
                            g.DrawLine(pen, ss.Item1, ss.Item2);
                    }
                }
            }
        }

        private void OnPaint_Brushes(Graphics g)
        {
            OnPaint_Brushes(g, true);
        }

        private void OnPaint_Wire(Graphics g)
        {
            OnPaint_Brushes(g, false);
        }

        private void OnPaint_Splitter(Graphics g)
        {
            foreach (var item in m_list.Where(x => x.Show && x.m_inView))
            {
                foreach (var kv in item.dictBrushSplitter)
                {
                    using (var brush = new SolidBrush(kv.Key))
                    {
                        foreach (var rec in kv.Value)
                            g.FillRectangle(brush, rec);
                    }
                }
            }
        }

        /// <summary>
        /// Runs work with the clip narrowed to rc widened by one pixel, so the right and bottom
        /// edges are kept. An empty clip is replaced, and any other clip is intersected. Exceptions
        /// are swallowed and the earlier clip is restored, so painting goes on with the next entry.
        /// </summary>
        private void DoClipWork(Graphics g, Rectangle rc, Action work)
        {
            Region oldClip = null;

            try
            {
                oldClip = g.Clip;
                Rectangle r = rc;
                r.Width += 1; r.Height += 1;
                g.SetClip(r, g.IsClipEmpty ?
                    System.Drawing.Drawing2D.CombineMode.Replace :
                    System.Drawing.Drawing2D.CombineMode.Intersect);
                work();
            }
            catch { }
            finally
            {
                if (oldClip != null)
                    g.Clip = oldClip;
            }
        }

        /// <summary>
        /// Each entry is a tuple of font, text, flags and rectangle, as built in OnPaint_Brushes.
        /// It is drawn in cForeText and clipped to its rectangle.
        /// </summary>
        private void OnPaint_Text(Graphics g)
        {
            foreach (var item in m_list.Where(x => x.Show && x.m_inView))
            {
                using (var dds = item.dictText.GetEnumerator())
                {
                    while (dds.MoveNext())
                    {
                        using (var t = dds.Current.Value.GetEnumerator())
                        {
                            while (t.MoveNext())
                            {
                                var tt = t.Current;
                                DoClipWork(g, tt.Item4, () =>
                                {
                                    TextRenderer.DrawText(g,
                                        tt.Item2,
                                        tt.Item1,
                                        tt.Item4,
                                        m_drawInfo.cForeText,
                                        tt.Item3);
                                });
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Each image is drawn at its rectangle's top-left corner and clipped to that rectangle.
        /// </summary>
        private void OnPaint_Image(Graphics g)
        {
            foreach (var item in m_list.Where(x => x.Show && x.m_inView))
            {
                using (var dds = item.listImage.GetEnumerator())
                {
                    while (dds.MoveNext())
                    {
                        var tt = dds.Current;
                        DoClipWork(g, tt.Item2, () => g.DrawImage(tt.Item1, tt.Item2.Location));
                    }
                }
            }
        }
    }
}
