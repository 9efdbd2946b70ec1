/*
 * Grid column for one dimension column ID. Its flags and header text come from a
 * MyGridInfo_Dimension built with row None, and its limited width starts at 80.
 */
#nullable disable warnings

using CommonControls;

using KeyMagic.Sources;


namespace KeyMagic.UserControls
{
	public class MyGridCol_Dimension : MyGridColumnBase
	{

		public GridColID_Dimension m_ID;

    public MyGridCol_Dimension(GridColID_Dimension ID) : base(ID, MyGridInfo_Dimension.New(ID, GridRowID_Dimension.None).m_Col_Flag)
		{

			m_ID = ID;
      p_LimitedWidth = 80;
		}


		public override string p_Text 
		{
			get 
			{
				return MyGridInfo_Dimension.New(m_ID, GridRowID_Dimension.None).m_Col_Text;
			}
		}

	}
}
