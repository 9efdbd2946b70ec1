/*
 * Holds the colors a grid paints with: text, cell borders, title and column title backgrounds,
 * rows, line numbers, unused areas, and error or marked cells. Each color is looked up from
 * MyAppearance by color ID when an instance is created. It also draws dotted cell borders in the
 * border color.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using CommonClasses;

namespace CommonControls
{
    public class MyGridDrawInfo
    {
        /// <summary>
        /// Field initializers run per instance and Color is a value type, so a later change to the
        /// appearance colors reaches only draw-info objects created afterwards; existing ones keep
        /// the colors they read.
        /// </summary>
        public Color cFore = MyAppearance.GetColor(ColorID.Grid_Fore);
        public Color cForeMarked = MyAppearance.GetColor(ColorID.Grid_Fore_Marked);
        public Color cForeError = MyAppearance.GetColor(ColorID.Grid_Fore_Error);

        public Color cCellBorder = MyAppearance.GetColor(ColorID.GridCell_Border);
        public Color cCellBorderMarked = MyAppearance.GetColor(ColorID.GridCell_Border_Marked);

        public Color cBackTitle = MyAppearance.GetColor(ColorID.Grid_Back_Title);
        public Color cBackColTitle = MyAppearance.GetColor(ColorID.Grid_Back_ColTitel);
        public Color cBack_ColTitle_Marked_A = MyAppearance.GetColor(ColorID.Grid_Back_ColTitle_A);
        public Color cBack_ColTitle_Marked_B = MyAppearance.GetColor(ColorID.Grid_Back_ColTitle_B);
        public Color cBack_ColTitle_Marked_C = MyAppearance.GetColor(ColorID.Grid_Back_ColTitle_C);

        public Color cBack_Row = MyAppearance.GetColor(ColorID.Grid_Back_Row);
        public Color cBack_Row_Alternate = MyAppearance.GetColor(ColorID.Grid_Back_Row_Alternate);
        public Color cBack_Row_Selected = MyAppearance.GetColor(ColorID.Grid_Back_Row_Selected);
        public Color cBack_Row_Selected_Alternate = MyAppearance.GetColor(ColorID.Grid_Back_Row_Selected_Alternate);
        public Color cBack_Row_LineNumber = MyAppearance.GetColor(ColorID.Grid_Back_Area_LineNumber);
        public Color cBack_Row_LineNumber_Alternate = MyAppearance.GetColor(ColorID.Grid_Back_Area_LineNumber);

        public Color cBack_Area_Row_Unused = MyAppearance.GetColor(ColorID.Grid_Back_Row_Unused);
        public Color cBack_Area_Row_Unused_Alternate = MyAppearance.GetColor(ColorID.Grid_Back_Row_Unused_Alternate);
        public Color cBack_Area_Sel = MyAppearance.GetColor(ColorID.Grid_Back_Area_TotAndSel);
        public Color cBack_Area_Tot = MyAppearance.GetColor(ColorID.Grid_Back_Area_TotAndSel);
        public Color cBack_Area_Unused = MyAppearance.GetColor(ColorID.Grid_Back_Area_Unused);

        public Color cBack_Cell_Error = MyAppearance.GetColor(ColorID.Grid_Back_Error);
        public Color cBack_Cell_Error_Alternate = MyAppearance.GetColor(ColorID.Grid_Back_Error_Alternate);
        public Color cBack_Cell_Marked = MyAppearance.GetColor(ColorID.Grid_Back_Cell_Marked);
        public Color cBack_Cell_Marked_Alternate = MyAppearance.GetColor(ColorID.Grid_Back_Cell_Marked_Alternate);
        public Color cBack_Cell_Marked_Selected = MyAppearance.GetColor(ColorID.Grid_Back_Cell_Marked_Selected);
        public Color cBack_Cell_Marked_Selected_Alternate = MyAppearance.GetColor(ColorID.Grid_Back_Cell_Marked_Selected_Alternate);

        /// <summary>
        /// Each line is first drawn solid in the background color and then dotted in the border
        /// color, so the gaps between dots show cBack instead of whatever was painted there before.
        /// Both pens are disposed after the two lines.
        /// </summary>
        public void DrawBorder_Dotted(Graphics g, Color cBack, int X1, int Y1, int X2, int Y2)
        {
            using (Pen back = new Pen(cBack))
            using (Pen dotted = new Pen(cCellBorder) { DashStyle = DashStyle.Dot })
            {
                g.DrawLine(back, X1, Y1, X2, Y2);
                g.DrawLine(dotted, X1, Y1, X2, Y2);
            }
        }
    }
}
