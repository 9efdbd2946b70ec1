/*
 * Carries the context a grid passes to an action handler: row, column, cell, editor control,
 * command, enabled state and hit position. Every constructor chains to the default one, so p_Cmd
 * starts as Unknown and p_HitPos as Empty, and then fills in only what it can derive from its
 * arguments.
 */
using System.Drawing;

namespace CommonControls
{
    /// <summary>
    /// The handler gets the grid, the action and its argument, and returns an object to the grid.
    /// </summary>
    public delegate object GridActionHandler(MyGrid Grid, GridAction Action, MyGridActionArg Arg);

    public class MyGridActionArg
    {
        public MyGridRowBase p_Row { get; set; }
        public MyGridColumnBase p_Col { get; set; }
        public MyGridCell p_Cell { get; set; }
        public MyDynCtrl p_DynCtrl { get; set; }
        public GridCmd p_Cmd { get; set; }
        public bool p_IsEnabled { get; set; }
        public Point p_HitPos { get; set; }

        public MyGridActionArg()
        {
            p_Cmd = GridCmd.Unknown;
            p_HitPos = Point.Empty;
        }

        public MyGridActionArg(MyGridRowBase Row)
            : this()
        {
            p_Row = Row;
        }

        public MyGridActionArg(MyGridColumnBase Col)
            : this()
        {
            p_Col = Col;
        }

        public MyGridActionArg(MyGridRowBase Row, MyGridColumnBase Col)
            : this()
        {
            p_Row = Row;
            p_Col = Col;
            // A fresh cell object is built from the row and column.
            p_Cell = new MyGridCell(Row, Col);
        }

        public MyGridActionArg(MyGridRowBase Row, MyGridCell Cell)
            : this()
        {
            p_Row = Row;
            p_Cell = Cell;
            // The column comes from the cell, so a null cell leaves the column null.
            p_Col = Cell?.p_Col;
        }

        public MyGridActionArg(MyDynCtrl DynCtrl)
            : this()
        {
            p_DynCtrl = DynCtrl;
            // Cell, row and column are all derived through the control; a null control leaves all
            // three null.
            p_Cell = DynCtrl?.m_Cell;
            p_Row = p_Cell?.p_Row;
            p_Col = p_Cell?.p_Col;
        }

        public MyGridActionArg(GridCmd Cmd)
            : this()
        {
            p_Cmd = Cmd;
        }

        public MyGridActionArg(GridCmd Cmd, bool IsEnabled)
            : this(Cmd)
        {
            p_IsEnabled = IsEnabled;
        }
    }
}
