/*
 * Shows a tooltip below a grid cell as the mouse moves over it. It uses the cell's own tooltip
 * text or, when that is empty, the cell text if it does not fit its drawing rectangle. It
 * remembers the last row, column and side so repeated moves on the same spot do nothing, and Hide
 * clears that memory. After Dispose, ShowOrHide returns without showing anything.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CommonControls
{
    public class MyGridToolTip : IDisposable
    {
        private readonly MyGrid m_Grid;
        private ToolTip m_ToolTip;
        private MyGridRowBase m_LastRow;
        private MyGridColumnBase m_LastCol;
        private bool m_LastSideB;

        public MyGridToolTip(MyGrid Grid)
        {
            m_Grid = Grid;
            // Animation and fading are off so the tip appears and hides at once as the mouse
            // crosses cells; ShowAlways lets it appear even when the form is not active.
            m_ToolTip = new ToolTip
            {
                ShowAlways = true,
                UseAnimation = false,
                UseFading = false
            };
        }

        public void ShowOrHide_ByMouseMove(MouseHit Hit, Point HitPoint, MyGridCell Cell, Rectangle CellRect)
        {
            if (m_ToolTip == null)
            {
                return;
            }

            // Anything other than a cell hit with both a row and a column hides the tip.
            if (Hit != MouseHit.OnRec_Cell || Cell == null || Cell.p_Row == null || Cell.p_Col == null)
            {
                Hide();
                return;
            }

            MyCellInfo CellInfo;
            try
            {
                CellInfo = Cell.p_Row.GetCellInfo(Cell.p_Col);
            }
            catch
            {
                Hide();
                return;
            }

            // The mouse is on side B only when Item1 is true and the point lies inside Item3;
            // otherwise side A's rectangle, Item2, applies.
            Tuple<bool, Rectangle, Rectangle> rects = CellInfo.CalcDrawRect(Cell, CellRect);
            bool sideB = rects.Item1 && rects.Item3.Contains(HitPoint);
            // Same row, column and side as last time: the tip already shown, or not shown, stays
            // as it is, which avoids re-showing it on every mouse move.
            if (Cell.p_Row == m_LastRow && Cell.p_Col == m_LastCol && sideB == m_LastSideB)
            {
                return;
            }

            string tip = sideB ? CellInfo.m_toolTipText2 : CellInfo.m_toolTipText1;
            if (string.IsNullOrEmpty(tip))
            {
                string text = sideB ? CellInfo.m_Text2 : CellInfo.m_Text1;
                Rectangle rc = sideB ? rects.Item3 : rects.Item2;
                // The fallback tip is the text itself, used only when it overflows; side A also
                // reserves the image width plus 8. E.g. 120 px of text with a 16 px image needs
                // 144, which exceeds a 140 px rectangle minus 4, so the full text becomes the tip.
                int width = string.IsNullOrEmpty(text) ? 0 : TextRenderer.MeasureText(text, CellInfo.p_Font, Size.Empty, TextFormatFlags.NoPrefix).Width;
                if (CellInfo.m_Image1 != null && !sideB)
                {
                    width += CellInfo.m_Image1.Width + 8;
                }
                if (width > rc.Width - 4)
                {
                    tip = text;
                }
            }

            // The old tip is hidden and the new spot recorded even when there is no tip, so the
            // cell is not re-evaluated until the mouse leaves it or changes side.
            m_ToolTip.Hide(m_Grid);
            m_LastRow = Cell.p_Row;
            m_LastCol = Cell.p_Col;
            m_LastSideB = sideB;
            if (!string.IsNullOrEmpty(tip))
            {
                // Placed at the cell's left edge, 2 pixels below its bottom, in grid client
                // coordinates.
                m_ToolTip.Show(tip, m_Grid, CellRect.Left, CellRect.Bottom + 2);
            }
        }

        public void Hide()
        {
            // Clearing the last spot makes the next mouse move re-evaluate even the same cell.
            m_LastRow = null;
            m_LastCol = null;
            m_LastSideB = false;
            // Hiding is skipped once this object or the grid has been disposed.
            if (m_ToolTip != null && !m_Grid.IsDisposed)
            {
                m_ToolTip.Hide(m_Grid);
            }
        }

        public void Dispose()
        {
            if (m_ToolTip != null)
            {
                m_ToolTip.Dispose();
                // Nulling the tooltip turns later ShowOrHide calls into no-ops and makes a second
                // Dispose do nothing.
                m_ToolTip = null;
            }
        }
    }
}
