/*
 * A row of the import grid: either a module row carrying its MyKwdModImp or a title or info row
 * without one. Cells are computed on demand, and each request builds a new MyGridInfo_Imp from the
 * column and this row, so shown values follow the current statuses and counters.
 */
using CommonControls;
using CommonClasses;
namespace KeyMagic.Sources
{
	public class MyGridRow_Imp: MyGridRowBase
	{
		public GridRowID_Imp m_RowID;
		public MyKwdModImp m_Mod;
		MyGridRow_Imp( GridRowID_Imp RowID, MyKwdModImp Mod )
		{
			this.m_RowID = RowID;
			this.m_Mod = Mod;
		}
		public static MyGridRow_Imp New( MyKwdModImp Mod )
		{ return new MyGridRow_Imp( GridRowID_Imp.Module, Mod ); }
		public static MyGridRow_Imp New( GridRowID_Imp RowID )
		{ return new MyGridRow_Imp( RowID, null ); }
		public override MyCellInfo GetCellInfo( object o, params object[] p )
		{ 
			MyGridCol_Imp Col = o as MyGridCol_Imp;
			// Columns of any other type get a "?" placeholder cell.
			if ( Col == null )
				return new MyCellInfo( "?" );
			MyGridInfo_Imp Info = MyGridInfo_Imp.New( Col.m_Info.m_ColID, Col.m_Info.m_Imp, this );
			// Pushes the background and error marking to the base row before returning text, flags
			// and image.
			this.SetCellBackMarked( Col, Info.m_Cell_BackMarked );
			this.SetCellError( Col, Info.m_Cell_OnError );
			return new MyCellInfo( Info.m_Cell_Text, Info.m_CellInfo_Flag, Info.m_Cell_Img, null ); 
		}
		public override GridCellFlag GetCellFlag( MyGridColumnBase c )
		{
			MyGridCol_Imp Col = c as MyGridCol_Imp;
			if ( Col != null )
				return MyGridInfo_Imp.New( Col.m_Info.m_ColID, Col.m_Info.m_Imp, this ).m_Cell_Flag;
			// Columns of other types fall back to the base row's flag.
			return base.GetCellFlag(c);
		}
	}
}
