/*
 * Draws and edits a cross matrix. Records of one list run down the left as rows, records of
 * another run across the top as columns, and each cell shows the cross state that p_MxData reports
 * for that pair. When p_State.p_Matrix_RotateZM is on, a second area with its own row and column
 * types is laid out below the first, after a gap, and both share one pair of scroll bars. Layout
 * helpers turn cell indices into pixels and back, offset by the scroll position. Left clicks mark
 * header records and either toggle a cross directly in standard mode or pass down, move and up
 * events to m_Select. Assigning p_Data resets the lists, selection and scroll range.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;

namespace CommonControls
{
    public class MyMatrix : Control
    {
        #region Fields

        /// <summary>
        /// Layout in pixels: each cross cell is 20 square, the row header column is 180 wide, the
        /// column header row is 120 high, and 12 separates the two areas.
        /// </summary>
        private const int m_CellSize = 20;
        private const int m_HdrWidth = 180;
        private const int m_HdrHeight = 120;
        private const int m_AreaGap = 12;

        private MyMatrixScreenData m_Data;
        private MyMxSelect m_Select;
        /// <summary>
        /// m_Select tracks the cross selection per area; m_Marked tracks header records the user
        /// has marked, queried by data type and record.
        /// </summary>
        private MyMxMarked m_Marked;
        /// <summary>
        /// Pixel offset of the view; AreaOrigin subtracts it, so every layout and hit test follows
        /// it.
        /// </summary>
        private Point m_ScrollPos;
        private HScrollBar m_HScroll;
        private VScrollBar m_VScroll;

        #endregion

        #region Create

        public MyMatrix()
        {
            // Double buffering with user paint avoids flicker, ResizeRedraw repaints on size
            // changes, and Selectable lets the Focus call in OnMouseDown take focus so wheel input
            // arrives here.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            BackColor = Color.White;
            m_Select = new MyMxSelect(this);
            m_Marked = new MyMxMarked();
            m_HScroll = new HScrollBar { Dock = DockStyle.Bottom };
            m_VScroll = new VScrollBar { Dock = DockStyle.Right };
            m_HScroll.ValueChanged += OnScrollBar;
            m_VScroll.ValueChanged += OnScrollBar;
            // The docked scroll bars lie over the client area; UpdateScrollBars subtracts their
            // thickness from the visible size.
            Controls.Add(m_HScroll);
            Controls.Add(m_VScroll);
        }

        #endregion

        #region Properties

        public MyMatrixScreenData p_Data
        {
            get { return m_Data; }
            set
            {
                m_Data = value;
                // Assigning data, null included, refreshes lists, selection and scroll bars at
                // once.
                RefreshMatrix();
            }
        }

        public MxSelectMode p_SelectMode
        {
            get { return m_Select.Mode; }
            set
            {
                m_Select.ChangeMode(value);
                Invalidate();
            }
        }

        #endregion

        #region Layout

        /// <summary>
        /// Counts are read from the data's A or B fields, with the B set used for the lower,
        /// rotated area; horizontal counts are rows and vertical counts are columns.
        /// </summary>
        private int HorCount(bool RotZM)
        {
            return RotZM ? m_Data.p_HorCountB : m_Data.p_HorCountA;
        }

        private int VerCount(bool RotZM)
        {
            return RotZM ? m_Data.p_VerCountB : m_Data.p_VerCountA;
        }

        private Point AreaOrigin(bool RotZM)
        {
            // Area A starts at the top, and area B starts below area A's header, rows and the gap;
            // e.g. with 10 rows in A, B starts at 120 + 200 + 12 = 332, minus the vertical scroll.
            int y = RotZM ? m_HdrHeight + HorCount(false) * m_CellSize + m_AreaGap : 0;
            return new Point(-m_ScrollPos.X, y - m_ScrollPos.Y);
        }

        private Size TotalSize()
        {
            if (m_Data == null)
            {
                return Size.Empty;
            }
            // The total width is that of the wider area while the heights add up. The extra pixel
            // covers the last grid line, which DrawRectangle paints on the right and bottom edges.
            // E.g. 5 columns and 10 rows without area B give 281 by 321.
            int w = m_HdrWidth + VerCount(false) * m_CellSize;
            int h = m_HdrHeight + HorCount(false) * m_CellSize;
            if (m_Data.p_State.p_Matrix_RotateZM)
            {
                w = Math.Max(w, m_HdrWidth + VerCount(true) * m_CellSize);
                h += m_AreaGap + m_HdrHeight + HorCount(true) * m_CellSize;
            }
            return new Size(w + 1, h + 1);
        }

        public Rectangle CalcCrossDrawRect(Rectangle Cells, bool RotZM)
        {
            // Cells is in cell units, with X the column and Y the row. Rectangle.IsEmpty is true
            // only when position and size are all zero, so a zero-size range elsewhere still
            // yields a 1 pixel rectangle.
            if (Cells.IsEmpty)
            {
                return Rectangle.Empty;
            }
            Point org = AreaOrigin(RotZM);
            return new Rectangle(org.X + m_HdrWidth + Cells.X * m_CellSize, org.Y + m_HdrHeight + Cells.Y * m_CellSize,
                                 Cells.Width * m_CellSize + 1, Cells.Height * m_CellSize + 1);
        }

        public Rectangle CalcCrossDrawRect_Full(bool RotZM)
        {
            if (m_Data == null)
            {
                return Rectangle.Empty;
            }
            // The width spans all columns (the vertical count) and the height all rows (the
            // horizontal count) of the area.
            return CalcCrossDrawRect(new Rectangle(0, 0, VerCount(RotZM), HorCount(RotZM)), RotZM);
        }

        private void UpdateScrollBars()
        {
            Size total = TotalSize();
            // The visible size excludes the docked bars and never drops below 1.
            int visW = Math.Max(1, ClientSize.Width - m_VScroll.Width);
            int visH = Math.Max(1, ClientSize.Height - m_HScroll.Height);

            // With Maximum at the content size and LargeChange at the visible size, the reachable
            // Value runs from 0 to Maximum - LargeChange + 1; a bar is enabled only when its
            // content does not fit.
            m_HScroll.Maximum = Math.Max(0, total.Width);
            m_HScroll.LargeChange = visW;
            m_HScroll.SmallChange = m_CellSize;
            m_HScroll.Enabled = total.Width > visW;
            m_VScroll.Maximum = Math.Max(0, total.Height);
            m_VScroll.LargeChange = visH;
            m_VScroll.SmallChange = m_CellSize;
            m_VScroll.Enabled = total.Height > visH;

            // The kept scroll position is clamped to what still fits, and reset to 0 on a disabled
            // bar; e.g. a total width of 281 with 200 visible allows at most 81.
            Point pos = new Point(m_HScroll.Enabled ? Math.Max(0, Math.Min(m_ScrollPos.X, total.Width - visW)) : 0,
                                  m_VScroll.Enabled ? Math.Max(0, Math.Min(m_ScrollPos.Y, total.Height - visH)) : 0);
            // Setting Value raises ValueChanged, and OnScrollBar then sees one bar updated before
            // the other; the final assignment leaves m_ScrollPos matching both bars.
            m_HScroll.Value = pos.X;
            m_VScroll.Value = pos.Y;
            m_ScrollPos = pos;
        }

        private void OnScrollBar(object sender, EventArgs e)
        {
            // Both bars are read on every change, so the position always matches the bars after
            // any scroll.
            m_ScrollPos = new Point(m_HScroll.Value, m_VScroll.Value);
            Invalidate();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateScrollBars();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (!m_VScroll.Enabled)
            {
                return;
            }
            // This is the same upper bound the scroll bar itself allows. Each wheel event moves
            // three cells in the direction of Delta's sign, with positive scrolling toward the
            // top; the size of Delta is ignored.
            int max = Math.Max(0, m_VScroll.Maximum - m_VScroll.LargeChange + 1);
            m_VScroll.Value = Math.Max(0, Math.Min(max, m_VScroll.Value - Math.Sign(e.Delta) * 3 * m_CellSize));
        }

        public void RefreshMatrix()
        {
            if (m_Data != null)
            {
                // Lists are reset before the scroll range is computed because TotalSize reads the
                // counts; the index-based selection is cleared along with them.
                m_Data.ResetLists();
            }
            m_Select.Clear();
            UpdateScrollBars();
            Invalidate();
        }

        #endregion

        #region Cross

        private static IMyMatrixRec_Suiting GetSuiting(IMyMatrixRec Rec)
        {
            // A suiting record is used as it is, a key or cylinder record supplies its foreign
            // suiting, and any other record gives null.
            IMyMatrixRec_Suiting suiting = Rec as IMyMatrixRec_Suiting;
            if (suiting != null)
            {
                return suiting;
            }
            IMyMatrixRec_KeyOrCyl keyOrCyl = Rec as IMyMatrixRec_KeyOrCyl;
            return keyOrCyl?.Matrix_GetForeignRec_Suiting();
        }

        private MxCrossInfo GetCrossInfo(int Row, int Col, bool RotZM)
        {
            // The indices are turned into records of the area's row and column types before the
            // cross is looked up.
            return m_Data.p_MxData.GetCrossInfo(m_Data.p_State.GetHorDataType(RotZM), m_Data.GetHorRow(Row, RotZM),
                                                m_Data.p_State.GetVerDataType(RotZM), m_Data.GetVerRow(Col, RotZM));
        }

        public void ChgCrossByIndex(bool Set, int Row, int Col, bool RotZM)
        {
            // No-op without data, on protected matrix data, on a cross that cannot change or
            // already has the wanted state, or when either record has no suiting; it does not
            // repaint, so callers invalidate.
            if (m_Data == null || m_Data.p_MxData.Protected)
            {
                return;
            }
            MxCrossInfo info = GetCrossInfo(Row, Col, RotZM);
            if (!info.p_IsChangeable || info.p_IsSet == Set)
            {
                return;
            }
            IMyMatrixRec_Suiting first = GetSuiting(m_Data.GetHorRow(Row, RotZM));
            IMyMatrixRec_Suiting second = GetSuiting(m_Data.GetVerRow(Col, RotZM));
            if (first == null || second == null)
            {
                return;
            }
            // If the row's suiting reports p_IsCylSuiting it is passed first; otherwise the
            // column's suiting goes first.
            if (first.p_IsCylSuiting)
            {
                m_Data.p_MxData.Cross_Set(first, second, Set);
            }
            else
            {
                m_Data.p_MxData.Cross_Set(second, first, Set);
            }
        }

        #endregion

        #region Mouse

        private MxMouseHit HitTest(Point Pt)
        {
            MxMouseHit hit = new MxMouseHit();
            if (m_Data == null)
            {
                return hit;
            }
            // Areas are tested from the top down: A, then B when rotation is on.
            bool[] areas = m_Data.p_State.p_Matrix_RotateZM ? new[] { false, true } : new[] { false };
            foreach (bool rot in areas)
            {
                Point org = AreaOrigin(rot);
                int x = Pt.X - org.X - m_HdrWidth;
                int y = Pt.Y - org.Y - m_HdrHeight;
                int cols = VerCount(rot);
                int rows = HorCount(rot);
                // Negative offsets are set to -1 explicitly because integer division truncates
                // toward zero, which would turn -1 to -19 into column or row 0.
                int col = x >= 0 ? x / m_CellSize : -1;
                int row = y >= 0 ? y / m_CellSize : -1;

                // Points above this area's origin, or past its last row or column, are left for
                // the next area; the gap between the areas matches neither, so a hit there stays
                // NoWhere.
                if (Pt.Y < org.Y || row >= rows || col >= cols)
                {
                    continue;
                }
                // Both indices valid means a cross, only the row a row header, only the column a
                // column header, and the top-left corner counts as no hit. E.g. without scrolling,
                // (225, 150) gives x 45 and y 30, so column 2, row 1 in area A.
                if (col >= 0 && row >= 0)
                {
                    hit.p_Hit = rot ? HitLocation.OnCrossAreaB : HitLocation.OnCrossAreaA;
                }
                else if (row >= 0)
                {
                    hit.p_Hit = rot ? HitLocation.OnRowAreaB : HitLocation.OnRowAreaA;
                }
                else if (col >= 0)
                {
                    hit.p_Hit = rot ? HitLocation.OnColAreaB : HitLocation.OnColAreaA;
                }
                else
                {
                    continue;
                }
                // A header hit carries -1 on its other axis, which is clamped to 0 here.
                hit.p_RowIndex = Math.Max(row, 0);
                hit.p_ColIndex = Math.Max(col, 0);
                return hit;
            }
            return hit;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Focus is taken for any button so wheel scrolling works after a click; only the left
            // button acts further.
            Focus();
            if (m_Data == null || e.Button != MouseButtons.Left)
            {
                return;
            }
            MxMouseHit hit = HitTest(e.Location);
            if (hit.p_Hit == HitLocation.NoWhere)
            {
                return;
            }
            bool rot = hit.p_InRotZM;
            bool ctrl = (ModifierKeys & Keys.Control) == Keys.Control;
            bool shift = (ModifierKeys & Keys.Shift) == Keys.Shift;

            switch (hit.p_Hit)
            {
                case HitLocation.OnRowAreaA:
                case HitLocation.OnRowAreaB:
                    {
                        MxDataType type = m_Data.p_State.GetHorDataType(rot);
                        // A header click marks the record at the clicked index of that type's
                        // list, passing the Ctrl and Shift state along; execution then continues
                        // to the mode check below.
                        m_Marked.OnMarked(type, hit.p_RowIndex, m_Data.GetList(type), ctrl, shift);
                        break;
                    }
                case HitLocation.OnColAreaA:
                case HitLocation.OnColAreaB:
                    {
                        MxDataType type = m_Data.p_State.GetVerDataType(rot);
                        m_Marked.OnMarked(type, hit.p_ColIndex, m_Data.GetList(type), ctrl, shift);
                        break;
                    }
            }

            if (m_Select.Mode == MxSelectMode.Standard)
            {
                // Standard mode toggles the clicked cross at once: the current state is read and
                // its opposite set, subject to the checks in ChgCrossByIndex.
                if (hit.p_Hit == HitLocation.OnCrossAreaA || hit.p_Hit == HitLocation.OnCrossAreaB)
                {
                    MxCrossInfo info = GetCrossInfo(hit.p_RowIndex, hit.p_ColIndex, rot);
                    ChgCrossByIndex(!info.p_IsSet, hit.p_RowIndex, hit.p_ColIndex, rot);
                }
                Invalidate();
                return;
            }
            // Other modes pass the press to m_Select, header hits included.
            m_Select.OnMouseHit(SelectMouseEvent.Click_Down, hit);
            Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Moves count only while a selection has its first point but not yet its second; hits
            // outside every area are dropped, which keeps the last position.
            if (m_Data == null || m_Select.Mode == MxSelectMode.Standard || !m_Select.First_Valid || m_Select.Second_Valid)
            {
                return;
            }
            MxMouseHit hit = HitTest(e.Location);
            if (hit.p_Hit != HitLocation.NoWhere)
            {
                m_Select.OnMouseHit(SelectMouseEvent.Move, hit);
                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // The release reaches m_Select only for the left button and only inside an area.
            if (m_Data == null || m_Select.Mode == MxSelectMode.Standard || e.Button != MouseButtons.Left)
            {
                return;
            }
            MxMouseHit hit = HitTest(e.Location);
            if (hit.p_Hit != HitLocation.NoWhere)
            {
                m_Select.OnMouseHit(SelectMouseEvent.Click_Up, hit);
                Invalidate();
            }
        }

        #endregion

        #region Paint

        private static string GetRecText(IMyMatrixRec Rec)
        {
            // The text depends on the record kind: a key's description, a cylinder's side A or B
            // description, or a suiting's key or cylinder display field; other records show their
            // ID, and null shows nothing.
            MyRecMain_Key key = Rec as MyRecMain_Key;
            if (key != null)
            {
                return key.p_Desc_VirtDisp;
            }
            MyRecMain_Cyl cyl = Rec as MyRecMain_Cyl;
            if (cyl != null)
            {
                return cyl.IsMxCylSideB ? cyl.p_Desc_VirtDispB : cyl.p_Desc_VirtDispA;
            }
            MyRecMain_Suiting suiting = Rec as MyRecMain_Suiting;
            if (suiting != null)
            {
                return suiting.GetText_Disp(suiting.p_IsCylSuiting ? MyRecMain_Suiting.Fld_CylSuiting_Unique_VirtDisp : MyRecMain_Suiting.Fld_KeySuiting_Unique_VirtDisp);
            }
            return Rec == null ? string.Empty : Rec.p_ID.ToString();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (m_Data == null)
            {
                return;
            }
            Graphics g = e.Graphics;
            // Area A is painted first, then area B when rotation is on; PaintArea skips headers
            // and cells outside the client area.
            PaintArea(g, false);
            if (m_Data.p_State.p_Matrix_RotateZM)
            {
                PaintArea(g, true);
            }
        }

        private void PaintArea(Graphics g, bool RotZM)
        {
            Point org = AreaOrigin(RotZM);
            MxDataType horType = m_Data.p_State.GetHorDataType(RotZM);
            MxDataType verType = m_Data.p_State.GetVerDataType(RotZM);
            MyList<IMyMatrixRec> horList = m_Data.GetList(horType);
            MyList<IMyMatrixRec> verList = m_Data.GetList(verType);
            int rows = horList.Count;
            int cols = verList.Count;
            bool horNumbers = m_Data.p_State.p_Matrix_ShowHorNumbers;
            bool verNumbers = m_Data.p_State.p_Matrix_ShowVerNumbers;

            // Formats, brushes and the bold font are created on each paint and disposed at its
            // end; sfLeft trims with an ellipsis on a single line for the row headers.
            using (StringFormat sfLeft = new StringFormat { LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter, FormatFlags = StringFormatFlags.NoWrap })
            using (StringFormat sfCenter = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            using (Brush brMarked = new SolidBrush(Color.FromArgb(200, 220, 255)))
            using (Brush brSelected = new SolidBrush(Color.FromArgb(170, 200, 250)))
            using (Brush brFixed = new SolidBrush(Color.FromArgb(235, 235, 235)))
            using (Brush brHeader = new SolidBrush(SystemColors.Control))
            using (Font fontBold = new Font(Font, FontStyle.Bold))
            {
                Rectangle corner = new Rectangle(org.X, org.Y, m_HdrWidth, m_HdrHeight);
                g.FillRectangle(brHeader, corner);
                g.DrawRectangle(SystemPens.ControlDark, corner);
                // The corner shows the row type, a backslash, then the column type.
                string cornerText = string.Format("{0} \\ {1}", GetTypeText(horType), GetTypeText(verType));
                g.DrawString(cornerText, Font, SystemBrushes.ControlText, corner, sfCenter);

                for (int c = 0; c < cols; c++)
                {
                    Rectangle rc = new Rectangle(org.X + m_HdrWidth + c * m_CellSize, org.Y, m_CellSize, m_HdrHeight);
                    // Column headers lying wholly left or right of the client area are skipped;
                    // they are not culled vertically.
                    if (rc.Right < 0 || rc.Left > ClientSize.Width)
                    {
                        continue;
                    }
                    g.FillRectangle(m_Marked.IsMarked(verType, verList[c]) ? brMarked : brHeader, rc);
                    g.DrawRectangle(SystemPens.ControlDark, rc);
                    string text = GetRecText(verList[c]);
                    // Optional 1-based numbering: e.g. the third column reads 3, two spaces, then
                    // its text.
                    if (verNumbers)
                    {
                        text = string.Format("{0}  {1}", c + 1, text);
                    }
                    g.DrawBrushText(rc, Color.Empty, null, null, 0, Font, SystemColors.ControlText, true, text, true, TextFormatFlags.Left);
                }

                for (int r = 0; r < rows; r++)
                {
                    Rectangle rr = new Rectangle(org.X, org.Y + m_HdrHeight + r * m_CellSize, m_HdrWidth, m_CellSize);
                    // Rows outside the client height are skipped together with all their cells.
                    if (rr.Bottom < 0 || rr.Top > ClientSize.Height)
                    {
                        continue;
                    }
                    g.FillRectangle(m_Marked.IsMarked(horType, horList[r]) ? brMarked : brHeader, rr);
                    g.DrawRectangle(SystemPens.ControlDark, rr);
                    string text = GetRecText(horList[r]);
                    if (horNumbers)
                    {
                        text = string.Format("{0}  {1}", r + 1, text);
                    }
                    g.DrawString(text, Font, SystemBrushes.ControlText, rr, sfLeft);

                    for (int c = 0; c < cols; c++)
                    {
                        Rectangle cell = new Rectangle(org.X + m_HdrWidth + c * m_CellSize, rr.Y, m_CellSize, m_CellSize);
                        if (cell.Right < 0 || cell.Left > ClientSize.Width)
                        {
                            continue;
                        }
                        MxCrossInfo info = m_Data.p_MxData.GetCrossInfo(horType, horList[r], verType, verList[c]);
                        // The selection fill takes precedence over the grey fill of crosses that
                        // cannot change.
                        if (m_Select.IsSelected(c, r, RotZM))
                        {
                            g.FillRectangle(brSelected, cell);
                        }
                        else if (!info.p_IsChangeable)
                        {
                            g.FillRectangle(brFixed, cell);
                        }
                        g.DrawRectangle(SystemPens.ControlLight, cell);
                        // An invalid cross shows its sign in red bold, a set one in black bold,
                        // and an unset valid one stays blank.
                        if (!info.p_IsValid)
                        {
                            g.DrawString(info.m_SignStr, fontBold, Brushes.Red, cell, sfCenter);
                        }
                        else if (info.p_IsSet)
                        {
                            g.DrawString(info.m_SignStr, fontBold, Brushes.Black, cell, sfCenter);
                        }
                    }
                }
            }
        }

        private string GetTypeText(MxDataType Type)
        {
            // Each key, cylinder and suiting variant maps to its caption from p_MxData; any other
            // type gives an empty string.
            switch (Type)
            {
                case MxDataType.Key:
                case MxDataType.KeyWithoutTrueE:
                case MxDataType.KeyPacked:
                case MxDataType.KeyPackedWithoutTrueE:
                    return m_Data.p_MxData.p_Text_Key;
                case MxDataType.Cyl:
                case MxDataType.CylPacked:
                    return m_Data.p_MxData.p_Text_Cyl;
                case MxDataType.KeySuiting:
                case MxDataType.KeySuitingWithoutTrueE:
                case MxDataType.KeySuitingRot:
                    return m_Data.p_MxData.p_Text_KeySuiting;
                case MxDataType.CylSuiting:
                case MxDataType.CylSuitingRot:
                    return m_Data.p_MxData.p_Text_CylSuiting;
                default:
                    return string.Empty;
            }
        }

        #endregion
    }
}
