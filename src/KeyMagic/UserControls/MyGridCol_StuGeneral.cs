/*
 * Describes one grid column whose flags, width and header text all come from the cell info of its
 * ID paired with the title row.
 */
using CommonControls;

namespace KeyMagic.UserControls
{
	public class MyGridCol_StuGeneral : MyGridColumnBase
	{
		public GridColID_StuGeneral m_ID;

		public MyGridCol_StuGeneral(GridColID_StuGeneral ID) : base(ID, MyGridInfo_StuGeneral.New(ID, GridRowID_StuGeneral.Title).m_Col_Flag)
		{
			m_ID = ID;
			p_Width = MyGridInfo_StuGeneral.New(ID, GridRowID_StuGeneral.Title).m_Col_Width;
		}

		public override string p_Text
		{
			get
			{
				return MyGridInfo_StuGeneral.New(m_ID, GridRowID_StuGeneral.Title).m_Cell_Text;
			}
		}
	}
}
