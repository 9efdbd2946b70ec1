/*
 * Holds the dialog state for one consolidation setting. Init copies the name and splits the
 * setting's field list into two row sets with MyGridRow_Fld.NewGridRow_List, then wraps each set
 * in its own grid. ConvertToConsolidateData builds a new MyCont_Cons from the second grid's rows.
 * Init must run first, because p_GridData2 stays null until it does.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
	public class MyDlgData_Cons
	{
		public MyGridData p_GridData1 { get; set; }
		public MyGridData p_GridData2 { get; set; }
		private string m_Name = string.Empty;

		public MyDlgData_Cons()
		{
		}

		public string p_Name
		{
			get
			{
				// A null, empty or whitespace-only name reads back as the localized UnNamed text,
				// so ConvertToConsolidateData stores that text instead of a blank name.
				if ( string.IsNullOrWhiteSpace( m_Name ) )
				{
					return MyCult.GetStr( StrID.UnNamed );
				}
				else
				{
					return m_Name;
				}
			}
			set
			{
				m_Name = value;
			}
		}

		public void Init( MyListType Type, MyTblMain_Module Tbl, MyTempCulture TempCult, MyCont_Cons Cons )
		{
			FldID_Main[] rgTblOnly1 = new[] { FldID_Main.NoTbl_Fld_NotActive, FldID_Main.NoTbl_Tbl, FldID_Main.NoTbl_Consolidate };
			FldID_Main[] rgTblOnly2 = new[] { FldID_Main.NoTbl_Fld_Active, FldID_Main.NoTbl_Tbl, FldID_Main.NoTbl_Consolidate };

			p_Name = Cons.p_Name;
			MyList<MyGridRowBase> Rows2;
			MyList<MyGridRowBase> Rows1;
			MyGridRow_Fld.NewGridRow_List( Cons.p_List, Type, Tbl, TempCult, out Rows1, out Rows2 );

			// Only the first grid gets the table's comparer and the ComboBoxList flag. The second
			// grid is built without a comparer, and its rows are the ones written back.
			p_GridData1 = new MyGridData( Rows1, MyGridCol_Main.NewGridCol_List( rgTblOnly1 ), MyGridRow_Fld.NewComparer( Tbl )
				, GridDataInitFlag.ComboBoxList | GridDataInitFlag.BitArray );
			p_GridData2 = new MyGridData( Rows2, MyGridCol_Main.NewGridCol_List( rgTblOnly2 ), null
				, GridDataInitFlag.BitArray );
		}

		public MyCont_Cons ConvertToConsolidateData()
		{
			MyCont_Cons Res = new MyCont_Cons();
			Res.p_Name = p_Name;
			Res.p_List.Clear();
			foreach ( MyGridRowBase RowBase in p_GridData2.p_Rows )
			{
				// Each row's p_Data is cast to MyFldMain, so a row holding any other type throws
				// InvalidCastException here.
				Res.p_List.Add( (MyFldMain)RowBase.p_Data );
			}
			return Res;
		}
	}
}
