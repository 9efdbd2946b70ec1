/*
 * Pairs one row with one column and answers the cell's back-marked, error and selection state by
 * asking the row's flag storage about that column. Back-marked and selected are also true when the
 * whole row has that flag.
 */
namespace CommonControls
{
	public class MyGridCell
	{
		private MyGridColumnBase m_Col;
		private MyGridRowBase m_Row;

		public MyGridCell( MyGridRowBase Row, MyGridColumnBase Col )
		{
			m_Col = Col;
			m_Row = Row;
		}

		public bool p_IsBackMarked
		{
			get
			{
				//marked row
				return m_Row.GetCellBackMarked( m_Col );
			}
		}

		public bool p_IsError
		{
			get
			{
				return m_Row.GetCellError( m_Col );
			}
		}

		public bool p_Selected
		{
			get
			{
				return m_Row.GetCellSelect( m_Col );
			}
		}

		public MyGridRowBase p_Row
		{
			get
			{
				return m_Row;
			}
		}

		public MyGridColumnBase p_Col
		{
			get
			{
				return m_Col;
			}
		}
	}
}
