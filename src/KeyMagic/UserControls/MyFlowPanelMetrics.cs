/*
 * Derives fixed pixel sizes for a flow panel that holds table-layout panels of two or three
 * columns. The constructor fixes the total width and each column's width from the available width
 * and the column count. NewTableLayoutPanel then builds a TableLayoutPanel with those absolute
 * column widths, and the static fields supply shared row and item heights.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace KeyMagic.UserControls
{
  public class MyFlowPanelMetrics
  {
    #region Construction

    public static int ItemHeight = 23;
    public static int ItemSpace = 1;

    /// <summary>
    /// Static initializers run once, in textual order, so changing ItemHeight or ItemSpace later
    /// does not update RowHeight (24), MultiLineHeight or PictureBoxHeight (both 4*23+3*1 = 95).
    /// </summary>
    public static int RowHeight = ItemHeight + ItemSpace;
    static int MultiLineRowCnt = 4;
    public static int MultiLineHeight = MultiLineRowCnt * ItemHeight + (MultiLineRowCnt - 1) * ItemSpace;

    static int PictureRowCnt = 4;
    public static int PictureBoxHeight = PictureRowCnt * ItemHeight + (PictureRowCnt - 1) * ItemSpace;

    public static Padding ItemMargin = new Padding(1, 1, 0, 0);

    public static float ColWidth0_Min_Perc = 0.3f;
    public static float ColWidth0_Max_Perc = 0.5f;

    public int m_Width, m_Height;
    public int m_ColCnt, m_ColWidth_Tot, m_ColWidth0, m_ColWidth1, m_ColWidth2, m_Marging_Right;

    public MyFlowPanelMetrics(int Width, int Height, int ColCnt)
    {
      m_Width = Width;
      m_Height = Height;
      m_ColCnt = ColCnt;

      m_Marging_Right = 5;

      switch (m_ColCnt)
      {
        // Any column count other than 3 falls through to the two-column layout.
        default:
        case 2:
          // The total is a third of the width, clamped to 300..420, minus the right margin; e.g.
          // Width 1200 gives 400-5 = 395, column 0 gets (int)(395*0.3) = 118 and column 1 gets
          // 277.
          m_ColWidth_Tot = Math.Max(300, Math.Min(420, Width / 3)) - m_Marging_Right;

          m_ColWidth0 = (int)(m_ColWidth_Tot * ColWidth0_Min_Perc);
          m_ColWidth1 = m_ColWidth_Tot - m_ColWidth0;
          m_ColWidth2 = 0;
          break;
        case 3:
          m_ColWidth_Tot = Math.Max(500, Math.Min(600, Width / 3)) - m_Marging_Right;

          // Column 0 absorbs the truncation remainder so the three widths sum to the total; e.g.
          // 495 gives 173, 173 and 149.
          m_ColWidth1 = m_ColWidth2 = (int)(m_ColWidth_Tot * (1 - ColWidth0_Min_Perc) / 2);
          m_ColWidth0 = m_ColWidth_Tot - m_ColWidth1 - m_ColWidth2;
          break;
      }
    }
    #endregion

    public Point GetFlowPanel_Location()
    {
      return new Point(6, 6);
    }

    public Size GetFlowPanel_Size()
    {
      return new Size(m_Width - Math.Min(0, Math.Max(3, m_Width - (3 * (m_ColWidth_Tot + m_Marging_Right)))), m_Height);
    }

    public TableLayoutPanel NewTableLayoutPanel()
    {
      TableLayoutPanel tlp = new TableLayoutPanel();

      tlp.Padding = new Padding(0);
      tlp.Margin = new Padding(0, 0, m_Marging_Right, 0);
      tlp.BackColor = Color.Transparent;

      switch (m_ColCnt)
      {
        default:
        case 2:
          tlp.ColumnCount = 2;
          tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, m_ColWidth0));
          tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, m_ColWidth1));
          break;
        case 3:
          tlp.ColumnCount = 3;
          tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, m_ColWidth0));
          tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, m_ColWidth1));
          tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, m_ColWidth2));
          break;
      }

      tlp.Width = m_ColWidth_Tot;
      tlp.Height = 0;
      tlp.RowCount = 1;

      return tlp;
    }
  }
}
