/*
 * Base record for an in-place editor control shown over one grid cell: it keeps the control, its
 * kind, the cell, the cell's pixel rectangle and its grid index.
 */
using System.Drawing;
using System.Windows.Forms;

namespace CommonControls
{
    public abstract class MyDynCtrl
    {
        public GridCellCtrlType m_Type;
        public Control m_Ctrl;
        public MyGridCell m_Cell;
        public Rectangle m_CellRect;
        public Point m_CellIndex;

        protected MyDynCtrl(GridCellCtrlType Type, Control Ctrl, MyGridCell Cell, Rectangle CellRect, Point CellIndex)
        {
            m_Type = Type;
            m_Ctrl = Ctrl;
            m_Cell = Cell;
            m_CellRect = CellRect;
            m_CellIndex = CellIndex;
        }
    }
}
