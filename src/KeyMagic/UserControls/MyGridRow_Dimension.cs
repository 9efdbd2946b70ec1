/*
 * Grid row for one dimension row ID. Each cell request builds a fresh MyGridInfo_Dimension for the
 * column and this row, and returns its text, error state or flags.
 */
#nullable disable warnings

using CommonControls;


namespace KeyMagic.UserControls
{
	public class MyGridRow_Dimension : MyGridRowBase
	{

		public GridRowID_Dimension m_ID;


		public MyGridRow_Dimension(GridRowID_Dimension ID)
		{

			m_ID = ID;
		}


		public override MyCellInfo GetCellInfo(object o, params object[] p)
		{
      var Col = o as MyGridCol_Dimension;

      // A column of another type gets the placeholder text "?".
      if (Col == null)
        return new MyCellInfo("?");

      var x = MyGridInfo_Dimension.New(Col.m_ID, m_ID);
      SetCellError(Col, x.m_Cell_OnError);

      return new MyCellInfo(x.m_Cell_Text, x.m_CellInfo_Flag);
    }


		public override GridCellFlag GetCellFlag(MyGridColumnBase c)
		{

			var Col = c as MyGridCol_Dimension;

			if (Col != null)
      {

        var x = MyGridInfo_Dimension.New(Col.m_ID, m_ID);
        return x.m_Cell_Flag;
      }

			// Non-dimension columns fall back to the base flags.
			return base.GetCellFlag(c);
		}
	}
}
