/*
 * Supplies each cell of a row by looking up the info for its column ID and row ID pair.
 */
using CommonControls;

namespace KeyMagic.UserControls
{
	public class MyGridRow_StuGeneral : MyGridRowBase
	{
		public const int Max_Feature_Key = 5;
		public const int Max_Feature_Cyl = 5;

		public GridRowID_StuGeneral m_ID;

		public MyGridRow_StuGeneral(GridRowID_StuGeneral ID)
		{
			m_ID = ID;
		}

		/// <summary>
		/// A column of another type shows "?". Otherwise the row's error and marked-background
		/// states are set before the text, flags and image are returned.
		/// </summary>
		public override MyCellInfo GetCellInfo(object o, params object[] p)
		{
			var Col = o as MyGridCol_StuGeneral;

			if (Col == null)
				return new MyCellInfo("?");

			var x = MyGridInfo_StuGeneral.New(Col.m_ID, m_ID);
			SetCellError(Col, x.m_Cell_OnError);
			SetCellBackMarked(Col, x.m_Cell_BackMarked);

			return new MyCellInfo(x.m_Cell_Text, x.m_CellInfo_Flag, x.m_Cell_Img);
		}

		public override GridCellFlag GetCellFlag(MyGridColumnBase c)
		{
			var Col = c as MyGridCol_StuGeneral;

			if (Col != null)
			{
				var x = MyGridInfo_StuGeneral.New(Col.m_ID, m_ID);
				return x.m_Cell_Flag;
			}

			return base.GetCellFlag(c);
		}
	}
}
