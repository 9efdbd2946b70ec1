/*
 * Tracks a cell selection on a MyMatrix grid, made of an anchor point and a second point, and
 * turns mouse events into selection changes, cross toggles and repaints. OnMouseHit is the entry
 * point. Click_Down sets the anchor, Move previews the second point, and a second click or a drag
 * release fixes it. A later click inside the fixed selection sets every selected cross to the
 * opposite of the clicked one, when that cross is changeable. GetPoints expands the two points
 * into cells according to Mode and caches the result, and IsSelected and the toggling read from
 * it. MxWire and MxMouseHit carry the hit-test result that drives these calls.
 */
using CommonClasses;
using System.Drawing;
using System;
using System.Linq;
using System.Windows.Forms;

namespace CommonControls
{
    internal class MyMxSelect
    {
        /// <summary>
        /// Supplies the grid counts and cross data, and is the control that gets invalidated after
        /// each hit.
        /// </summary>
        private MyMatrix m_mx;

        /// <summary>
        /// Cell coordinates stored as (column, row), where (-1,-1) means unset. m_second can hold a
        /// Move preview while Second_Valid is still false.
        /// </summary>
        private Point m_first;
        private Point m_second;
        /// <summary>
        /// Cache key for GetPoints: the InRotZM flag, the column and row counts, and both points.
        /// When a call builds an equal tuple, the stored hashCash is returned without rebuilding
        /// it.
        /// </summary>
        private Tuple<bool, int, int, Point, Point> tuCash;
        /// <summary>
        /// Result of the last GetPoints build. It stays null when the inputs gave no selection, so
        /// a null result is cached as well.
        /// </summary>
        private MyHashSet<Point> hashCash;

        public MyMxSelect(MyMatrix mx)
        {
            this.m_mx = mx;
            // Starts with both points at (-1,-1) and in Standard mode, in which GetPoints yields
            // nothing.
            this.Clear();
            this.Mode = MxSelectMode.Standard;
        }

        public MxSelectMode Mode { get; set; }

        /// <summary>
        /// Bounding box of the selection in cell units, measured against the counts of the current
        /// InRotZM side. MakeRect handles the empty and single-cell cases.
        /// </summary>
        public Rectangle Rect
        {
            get
            {
                int cnt_x = Cnt_x(this.InRotZM);
                int cnt_y = Cnt_y(this.InRotZM);

                return MakeRect(cnt_x, cnt_y);
            }
        }

        /// <summary>
        /// Which side of the matrix the stored points belong to. OnMouseHit changes it only when a
        /// click arrives from the other side, and clears the points first.
        /// </summary>
        public bool InRotZM { get; private set; }
        public bool First_Valid { get; private set; }
        public bool Second_Valid { get; private set; }

        /// <summary>
        /// A cell on the other side never counts as selected, because the stored points are in this
        /// side's coordinates.
        /// </summary>
        public bool IsSelected(int col, int row, bool in_rot_zm)
        {
            if (this.InRotZM != in_rot_zm)
            {
                return false;
            }
            MyHashSet<Point> hash = GetPoints();
            if (hash == null)
            {
                return false;
            }
            return hash.Contains(new Point(col, row));
        }

        /// <summary>
        /// Returns null in Standard mode, when the anchor is outside the grid, or when the two
        /// points do not fit the mode's shape. Otherwise it returns a set of (column, row) cells,
        /// and that set is the cached instance shared between calls.
        /// </summary>
        public MyHashSet<Point> GetPoints()
        {
            if (this.Mode == MxSelectMode.Standard)
            {
                return null;
            }

            int cnt_x = Cnt_x(this.InRotZM);
            int cnt_y = Cnt_y(this.InRotZM);
            Tuple<bool, int, int, Point, Point> tuInput = new Tuple<bool, int, int, Point, Point>(this.InRotZM, cnt_x, cnt_y, m_first, this.m_second);
            if (this.tuCash != null && tuInput.Equals(this.tuCash))
            {
                return this.hashCash;
            }
            // The new key is stored before any early return, so inputs that fail are cached as a
            // null result.
            this.hashCash = null;
            this.tuCash = tuInput;

            if (!ValidPoint(this.m_first, cnt_x, cnt_y))
            {
                return null;
            }

            // When the second point is invalid or equals the anchor, only the anchor cell is
            // selected.
            if (ValidPoint(this.m_second, cnt_x, cnt_y) && !this.m_first.Equals(this.m_second))
            {
                #region Points To Points

                int diff_x = this.m_second.X - this.m_first.X;
                int diff_y = this.m_second.Y - this.m_first.Y;

                // The spans are inclusive: anchor column 1 and second column 3 give 3 columns.
                int cols = Math.Abs(diff_x) + 1;
                int rows = Math.Abs(diff_y) + 1;
                if (cols == 0 || rows == 0)
                {
                    return null;
                }

                switch (this.Mode)
                {
                    case MxSelectMode.Standard: { }; return null;

                    case MxSelectMode.Rectangle:
                    case MxSelectMode.Line:
                        {
                            // Line mode accepts only a single row or a single column. In Line
                            // mode, FixSecond snaps the second point onto such a line.
                            if (this.Mode == MxSelectMode.Line)
                            {
                                if (cols != 1 && rows != 1)
                                {
                                    return null;
                                }
                            }
                            else if (this.Mode == MxSelectMode.Rectangle)
                            {
                            }
                            else
                            {
                                MyEnvironment.ShowDebugMsgBox();
                                return null;
                            }
                            this.hashCash = new MyHashSet<Point>();

                            // Fills from the smaller corner. Anchor (1,3) and second (3,1) give
                            // cols = rows = 3, and the cells x 1..3 by y 1..3, nine in all.
                            int first_col_index = Math.Min(this.m_first.X, this.m_second.X);
                            int last_row_index = Math.Min(this.m_first.Y, this.m_second.Y);

                            for (int col = 0; col < cols; col++)
                            {
                                for (int row = 0; row < rows; row++)
                                {
                                    this.hashCash.Add(new Point(first_col_index + col, last_row_index + row));
                                }
                            }
                            return this.hashCash;
                        }

                    case MxSelectMode.Diagonal:
                        {
                            // Only an equal run in both directions qualifies, which is what
                            // FixSecond builds in Diagonal mode.
                            if (cols != rows)
                            {
                                return null;
                            }

                            // Steps from the anchor toward the second point. Anchor (4,1) and
                            // second (2,3) give signs -1 and +1, and the cells (4,1), (3,2) and
                            // (2,3).
                            int sign_x = Math.Sign(this.m_second.X - this.m_first.X);
                            int sign_y = Math.Sign(this.m_second.Y - this.m_first.Y);

                            this.hashCash = new MyHashSet<Point>();
                            for (int i = 0; i < cols; i++)
                            {
                                this.hashCash.Add(new Point(this.m_first.X + i * sign_x, this.m_first.Y + i * sign_y));
                            }
                            return this.hashCash;
                        }
                    default: return null;
                }
                #endregion
            }
            else
            {
                #region Point (Only)
                this.hashCash = new MyHashSet<Point>(new Point[] { this.m_first });
                return this.hashCash;
                #endregion
            }
        }

        /// <summary>
        /// Resets both points and both validity flags. Mode, InRotZM and the cached result are left
        /// as they are.
        /// </summary>
        public void Clear()
        {
            this.m_first = new Point(-1, -1);
            this.m_second = new Point(-1, -1);
            this.First_Valid = false;
            this.Second_Valid = false;
        }

        /// <summary>
        /// Switching mode drops any selection in progress.
        /// </summary>
        public void ChangeMode(MxSelectMode mode)
        {
            Clear();
            this.Mode = mode;
        }

        /// <summary>
        /// Swaps X and Y of both points. Validity flags and InRotZM are kept, and the swapped
        /// points are not checked against the grid.
        /// </summary>
        public void Rotate()
        {
            this.m_first = new Point(this.m_first.Y, this.m_first.X);
            this.m_second = new Point(this.m_second.Y, this.m_second.X);
        }

        ////////////////////////////////
        private int Cnt_x(bool in_rot_zm)
        {
            // Column count of a side: p_VerCountA normally and p_VerCountB when in_rot_zm is set.
            // Cnt_y does the same with the horizontal counts for rows.
            return (in_rot_zm == false) ? this.m_mx.p_Data.p_VerCountA : this.m_mx.p_Data.p_VerCountB;
        }

        private int Cnt_y(bool in_rot_zm)
        {
            return (in_rot_zm == false) ? this.m_mx.p_Data.p_HorCountA : this.m_mx.p_Data.p_HorCountB;
        }

        /// <summary>
        /// Bounds check against a zero-based cnt_x by cnt_y grid. The point (-1,-1), and any point
        /// on an empty grid, fails.
        /// </summary>
        private bool ValidPoint(Point pt, int cnt_x, int cnt_y)
        {
            return (pt.X >= 0) && (pt.X < cnt_x) && (pt.Y >= 0) && (pt.Y < cnt_y);
        }

        /// <summary>
        /// Anchor (5,2) and second (3,4) give left 3, top 2, width 3 and height 3. With only a
        /// valid anchor the result is a 1x1 rectangle, and with no valid anchor it is
        /// Rectangle.Empty.
        /// </summary>
        private Rectangle MakeRect(int cnt_x, int cnt_y)
        {
            if (ValidPoint(this.m_first, cnt_x, cnt_y))
            {
                if (ValidPoint(this.m_second, cnt_x, cnt_y))
                {
                    int left = (this.m_first.X < this.m_second.X) ? this.m_first.X : this.m_second.X;
                    int top = (this.m_first.Y < this.m_second.Y) ? this.m_first.Y : this.m_second.Y;
                    return new Rectangle(left, top, Math.Abs(this.m_first.X - this.m_second.X) + 1, Math.Abs(this.m_first.Y - this.m_second.Y) + 1);
                }
                else
                {
                    return new Rectangle(this.m_first.X, this.m_first.Y, 1, 1);
                }
            }
            else
            {
                return Rectangle.Empty;
            }
        }

        /// <summary>
        /// Turns a raw hit into the second point for the current Mode and reports whether the
        /// result lies inside the grid; on false, pt is (-1,-1). Standard mode builds no point, so
        /// it returns false there.
        /// </summary>
        private bool FixSecond(Point hit, int cnt_x, int cnt_y, out Point pt)
        {
            pt = new Point(-1, -1);

            switch (this.Mode)
            {
                case MxSelectMode.Rectangle:
                    {
                        pt = hit;
                        break;
                    }
                case MxSelectMode.Line:
                    {
                        // Snaps to the longer axis, with ties going horizontal: anchor (2,2) and
                        // hit (6,4) give (6,2).
                        int diff_x = Math.Abs(hit.X - this.m_first.X);
                        int diff_y = Math.Abs(hit.Y - this.m_first.Y);

                        if (diff_x >= diff_y)
                        {
                            pt = new Point(hit.X, this.m_first.Y);
                        }
                        else
                        {
                            pt = new Point(this.m_first.X, hit.Y);
                        }
                        break;
                    }
                case MxSelectMode.Diagonal:
                    {
                        // Uses the column distance as the run length, in the hit's quadrant.
                        // Anchor (2,2) with hit (5,3) gives (5,5), and with hit (0,3) gives (0,4).
                        // A hit in the anchor's own row or column leaves pt at (-1,-1), so it
                        // fails.
                        int diff_x = hit.X - this.m_first.X;
                        int diff_y = hit.Y - this.m_first.Y;

                        if (diff_x != 0 && diff_y != 0)
                        {
                            if (diff_x >= 0)
                            {
                                if (diff_y >= 0)
                                {
                                    pt = new Point(this.m_first.X + diff_x, this.m_first.Y + diff_x);
                                }
                                else
                                {
                                    pt = new Point(this.m_first.X + diff_x, this.m_first.Y - diff_x);
                                }
                            }
                            else
                            {
                                if (diff_y >= 0)
                                {
                                    pt = new Point(this.m_first.X + diff_x, this.m_first.Y - diff_x);
                                }
                                else
                                {
                                    pt = new Point(this.m_first.X + diff_x, this.m_first.Y + diff_x);
                                }
                            }
                        }
                        break;
                    }
            }

            if (!ValidPoint(pt, cnt_x, cnt_y))
            {
                pt = new Point(-1, -1);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Starts a new selection. A row header hit fixes both points across that whole row, using
        /// the hit's raw row index, and a column header hit does the same down a column. Any other
        /// hit sets only the anchor, at the clamped cell.
        /// </summary>
        private void ClickDown_Helper(MxMouseHit mouse_hit, int cnt_x2, int cnt_y2, Point hitPt)
        {
            switch (mouse_hit.p_Hit)
            {
                case HitLocation.OnRowAreaA:
                case HitLocation.OnRowAreaB:
                    {
                        this.m_first = new Point(0, mouse_hit.p_RowIndex);
                        this.m_second = new Point(cnt_x2 - 1, mouse_hit.p_RowIndex);
                        this.First_Valid = this.Second_Valid = true;
                        break;
                    }
                case HitLocation.OnColAreaA:
                case HitLocation.OnColAreaB:
                    {
                        this.m_first = new Point(mouse_hit.p_ColIndex, 0);
                        this.m_second = new Point(mouse_hit.p_ColIndex, cnt_y2 - 1);
                        this.First_Valid = this.Second_Valid = true;
                        break;
                    }

                default:
                    {
                        this.m_first = hitPt;
                        this.First_Valid = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// Returns true only when a Click_Down or Click_Up fixes the second point, or when a
        /// Click_Up arrives while both points are already fixed.
        /// </summary>
        public bool OnMouseHit(SelectMouseEvent mouse_event, MxMouseHit mouse_hit)
        {
            bool oldRotZm = this.InRotZM;
            bool newRotZm = mouse_hit.p_InRotZM;

            bool enableToDraw = false;
            bool mouseHit = false;

            // A hit from the other side of the matrix than the stored points means the old
            // selection no longer applies.
            bool invalidateAll = (oldRotZm != newRotZm);

            int oldCnt_x = Cnt_x(oldRotZm);
            int oldCnt_y = Cnt_y(oldRotZm);
            int newCnt_x = Cnt_x(newRotZm);
            int newCnt_y = Cnt_y(newRotZm);

            // An empty grid on the hit's side leaves nothing to select. The points are cleared and
            // the event is otherwise ignored apart from repainting.
            bool reset = newCnt_x == 0 || newCnt_y == 0;

            // Taken before any change, so the cells of the old selection are repainted too.
            Rectangle oldRect = MakeRect(oldCnt_x, oldCnt_y);

            // Moving across to the other side does nothing, not even a repaint; only a click
            // switches sides.
            if (mouse_event == SelectMouseEvent.Move && invalidateAll)
            {
                return false;
            }

            if (reset || invalidateAll)
            {
                Clear();
            }

            if (!reset)
            {   // mouse_hit clip inside grid
                // Clamps the hit into the grid, so row -1 becomes 0 and a row past the end becomes
                // the last row.
                int row = Math.Max(0, Math.Min(mouse_hit.p_RowIndex, newCnt_y - 1));
                int col = Math.Max(0, Math.Min(mouse_hit.p_ColIndex, newCnt_x - 1));

                Point hitPt = new Point(col, row);

                switch (mouse_event)
                {
                    case SelectMouseEvent.Click_Down:
                        {
                            if (!this.First_Valid)
                            {
                                ClickDown_Helper(mouse_hit, newCnt_x, newCnt_y, hitPt);
                                break;
                            }

                            // A second click fixes the second point. If FixSecond fails, the
                            // selection stays open.
                            if (!this.Second_Valid)
                            {
                                Point secondPt;
                                if (FixSecond(hitPt, newCnt_x, newCnt_y, out secondPt))
                                {
                                    this.m_second = secondPt;
                                    this.Second_Valid = true;
                                    mouseHit = true;
                                }
                                break;
                            }

                            // Both points are fixed. A click on a selected cell toggles the
                            // crosses, and a click elsewhere starts over from this hit.
                            MyHashSet<Point> hash = GetPoints();

                            if (hash != null && hash.Contains(new Point(mouse_hit.p_ColIndex, mouse_hit.p_RowIndex)))
                            {
                                // Only the clicked cell's info decides both whether anything
                                // changes and the new value. Each selected cell is then set to the
                                // opposite of the clicked cell's p_IsSet, with pt.Y as the row and
                                // pt.X as the column, so a mixed selection becomes uniform.
                                MxCrossInfo crossInfo = this.m_mx.p_Data.p_MxData.GetCrossInfo(
                                    this.m_mx.p_Data.p_State.GetHorDataType(newRotZm), this.m_mx.p_Data.GetHorRow(row, newRotZm),
                                    this.m_mx.p_Data.p_State.GetVerDataType(newRotZm), this.m_mx.p_Data.GetVerRow(col, newRotZm));

                                if (crossInfo.p_IsChangeable)
                                {
                                    foreach (Point pt in hash)
                                    {
                                        this.m_mx.ChgCrossByIndex(!crossInfo.p_IsSet, pt.Y, pt.X, newRotZm);
                                    }
                                }
                                // When p_Matrix_ShowCyls or p_Matrix_ShowKeys is set, the whole
                                // cross area is repainted instead of only the selection.
                                enableToDraw = this.m_mx.p_Data.p_State.p_Matrix_ShowCyls || this.m_mx.p_Data.p_State.p_Matrix_ShowKeys;
                            }
                            else
                            {
                                Clear();
                                ClickDown_Helper(mouse_hit, newCnt_x, newCnt_y, hitPt);
                            }
                            break;
                        }
                    case SelectMouseEvent.Move:
                        {
                            // This is only a preview. The second point follows the mouse while
                            // Second_Valid stays false, so a later click or release can still fix
                            // it.
                            if (this.First_Valid && !this.Second_Valid)
                            {
                                Point pt;
                                if (FixSecond(hitPt, newCnt_x, newCnt_y, out pt))
                                {
                                    this.m_second = pt;
                                }
                            }
                            break;
                        }
                    case SelectMouseEvent.Click_Up:
                        {
                            // Releasing on a different cell than the anchor completes a drag
                            // selection. Releasing on the anchor leaves the selection open for a
                            // second click.
                            if (this.First_Valid && !this.Second_Valid && !hitPt.Equals(this.m_first))
                            {
                                Point pt;
                                if (FixSecond(hitPt, newCnt_x, newCnt_y, out pt))
                                {
                                    this.m_second = pt;
                                    this.Second_Valid = true;
                                    mouseHit = true;
                                }
                            }
                            else if (this.First_Valid && this.Second_Valid)
                            {
                                mouseHit = true;
                            }
                            break;
                        }
                }
            }

            // The repaint area is the full cross area after a toggle. Otherwise it is the union of
            // the old and new selection rectangles, each converted by CalcCrossDrawRect for its
            // own side.
            Rectangle newRect = MakeRect(newCnt_x, newCnt_y);

            Rectangle invalidRect;
            if (enableToDraw)
            {
                invalidRect = m_mx.CalcCrossDrawRect_Full(newRotZm);
            }
            else if (newRect.IsEmpty)
            {
                if (oldRect.IsEmpty)
                {
                    invalidRect = Rectangle.Empty;
                }
                else
                {
                    invalidRect = this.m_mx.CalcCrossDrawRect(oldRect, oldRotZm);
                }
            }
            else if (oldRect.IsEmpty)
            {
                invalidRect = this.m_mx.CalcCrossDrawRect(newRect, newRotZm);
            }
            else
            {
                invalidRect = Rectangle.Union(this.m_mx.CalcCrossDrawRect(oldRect, oldRotZm), this.m_mx.CalcCrossDrawRect(newRect, newRotZm));
            }

            // The side switch is recorded only after the repaint area has been worked out from
            // both sides.
            if (invalidateAll)
            {
                this.InRotZM = newRotZm;
            }

            if (!invalidRect.IsEmpty)
            {
                // Grows the area by 5 on every side. Update then makes the control repaint at once
                // rather than when the paint message is next processed.
                invalidRect.Inflate(5, 5);
                this.m_mx.Invalidate(invalidRect);
                this.m_mx.Update();
            }

            return mouseHit;
        }
    }
    /// <summary>
    /// Holds the latest hit-test result. Init swaps in a fresh MxMouseHit, and IsInit and InRotZM
    /// read through to it.
    /// </summary>
    public class MxWire
    {
        public MxMouseHit p_MouseHit { get; set; }

        public MxWire()
        {
            Init();
        }

        public void Init()
        {
            this.p_MouseHit = new MxMouseHit();
        }

        public bool IsInit
        {
            get
            {
                return this.p_MouseHit.IsInit;
            }
        }

        public bool InRotZM
        {
            get
            {
                return this.p_MouseHit.p_InRotZM;
            }
        }
    }

    public class MxMouseHit
    {
        public Rectangle m_HorWire;
        public Rectangle m_VerWire;

        public HitLocation p_Hit { get; set; }
        public int p_RowIndex { get; set; }
        public int p_ColIndex { get; set; }

        public MxMouseHit()
        {
            this.p_Hit = HitLocation.NoWhere;
            this.p_RowIndex = this.p_ColIndex = -1;

            this.m_HorWire = this.m_VerWire = Rectangle.Empty;
        }

        /// <summary>
        /// True as soon as any field differs from the constructor's defaults.
        /// </summary>
        public bool IsInit
        {
            get
            {
                return (this.p_Hit != HitLocation.NoWhere)
                    || (this.p_RowIndex != -1) || (this.p_ColIndex != -1)
                    || (this.m_HorWire != Rectangle.Empty) || (this.m_VerWire != Rectangle.Empty);
            }
        }

        /// <summary>
        /// Hits on any of the B areas belong to the InRotZM side, and OnMouseHit compares this
        /// value with its stored flag.
        /// </summary>
        public bool p_InRotZM
        {
            get
            {
                return this.p_Hit == HitLocation.OnCrossAreaB || this.p_Hit == HitLocation.OnRowAreaB || this.p_Hit == HitLocation.OnColAreaB;
            }
        }
    }
}
