/*
 * A row of the import options grid holding a row ID, a module and a match condition. Like the
 * import grid, it computes each cell on request by building a MyGridInfo_ImpOpt from the column ID
 * and this row, then applies its background and error marking.
 */
using CommonControls;
using CommonClasses;
namespace KeyMagic.Sources
{
	public class MyGridRow_ImpOpt: MyGridRowBase
	{
		public GridRowID_ImpOpt m_RowID;
		public MyKwdModImp m_Mod;
		public MyKwdModImp_MatchCon m_MatchCon;
		/// <summary>
		/// Module and match condition are stored as given; New passes them through unchecked.
		/// </summary>
		MyGridRow_ImpOpt( GridRowID_ImpOpt RowID, MyKwdModImp Mod, MyKwdModImp_MatchCon MatchCon )
		{
			this.m_RowID = RowID;
			this.m_Mod = Mod;
			this.m_MatchCon = MatchCon;
		}
		public static MyGridRow_ImpOpt New( GridRowID_ImpOpt RowID, MyKwdModImp Mod, MyKwdModImp_MatchCon MatchCon )
		{ return new MyGridRow_ImpOpt( RowID, Mod, MatchCon ); }
		public override MyCellInfo GetCellInfo( object o, params object[] p )
		{
			MyGridCol_ImpOpt Col = o as MyGridCol_ImpOpt;
			// Columns that are not import-option columns get a "?" placeholder cell.
			if ( Col == null )
				return new MyCellInfo( "?" );
			// Built fresh per call, so the cell reflects this row's current module and match
			// condition.
			MyGridInfo_ImpOpt Info = MyGridInfo_ImpOpt.New( Col.m_Info.m_ColID, this );
			this.SetCellBackMarked( Col, Info.m_Cell_BackMarked );
			this.SetCellError( Col, Info.m_Cell_OnError );
			return new MyCellInfo( Info.m_Cell_Text, Info.m_CellInfo_Flag, Info.m_Cell_Img, null ); 
		}
		public override GridCellFlag GetCellFlag( MyGridColumnBase c )
		{
			MyGridCol_ImpOpt Col = c as MyGridCol_ImpOpt;
			if ( Col != null )
				return MyGridInfo_ImpOpt.New( Col.m_Info.m_ColID, this ).m_Cell_Flag;
			// Columns of other types fall back to the base row's flag.
			return base.GetCellFlag(c);
		}
	}
}
