/*
 * A column of the import grid whose ID, width and flags come from a title-row MyGridInfo_Imp built
 * for it; its header text is that info's cell text.
 */
using CommonControls;
namespace KeyMagic.Sources
{
	public class MyGridCol_Imp: MyGridColumnBase
	{
		public MyGridInfo_Imp m_Info;
		public GridColID_Imp ColID
		{ get { return this.m_Info.m_ColID; } }
		/// <summary>
		/// Private; callers use New, which builds the title-row info from the column ID and import.
		/// </summary>
		MyGridCol_Imp( MyGridInfo_Imp Info )
			: base( Info.m_ColID, Info.m_Col_Width, Info.m_Col_Flag )
		{
			this.m_Info = Info;
		}
		public static MyGridCol_Imp New( GridColID_Imp ID, MyKwdImp Imp )
		{ return new MyGridCol_Imp( MyGridInfo_Imp.New( ID, Imp ) ); }
		public override string p_Text
		{
			get
			{ return this.m_Info.m_Cell_Text; }
		}
	}
}
