/*
 * Holds the dialog state for one sort setting, in the same way as the consolidation counterpart
 * but also carrying a SortMode. Init splits the field list into inactive rows and active rows; the
 * active rows get extra sort function and sort direction columns. ConvertToSortData builds a new
 * MyCont_Sort from the second grid's rows and the current mode. Call Init before
 * ConvertToSortData.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
	public class MyDlgData_SettSort
	{
		public MyGridData p_GridData1 { get; set; }
		public MyGridData p_GridData2 { get; set; }
		private string m_Name = string.Empty;

		public MyDlgData_SettSort()
		{
		}

		public string p_Name
		{
			get
			{
				// Blank or whitespace names read back as the localized UnNamed text, and
				// ConvertToSortData saves that text.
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

		public SortMode p_Mode { get; set; }

		public void Init( MyListType Type, MyTblMain_Module Tbl, MyTempCulture TempCult, MyCont_Sort Sort )
		{
			FldID_Main[] rgTblOnly1 = new[] { FldID_Main.NoTbl_Fld_NotActive };
			FldID_Main[] rgTblOnly2 = new[] { FldID_Main.NoTbl_Fld_Active, FldID_Main.NoTbl_SortFunction, FldID_Main.NoTbl_SortDirection };

			p_Name = Sort.p_Name;
			p_Mode = Sort.p_Mode;
			MyList<MyGridRowBase> Rows2;
			MyList<MyGridRowBase> Rows1;
			MyGridRow_Fld.NewGridRow_List( Sort.p_List, Type, Tbl, TempCult, out Rows1, out Rows2 );

			p_GridData1 = new MyGridData( Rows1, MyGridCol_Main.NewGridCol_List( rgTblOnly1 ), MyGridRow_Fld.NewComparer( Tbl )
				, GridDataInitFlag.ComboBoxList | GridDataInitFlag.BitArray );
			p_GridData2 = new MyGridData( Rows2, MyGridCol_Main.NewGridCol_List( rgTblOnly2 ), null
				, GridDataInitFlag.BitArray );
		}

		public MyCont_Sort ConvertToSortData()
		{
			MyCont_Sort Res = new MyCont_Sort();
			Res.p_Name = p_Name;
			Res.p_Mode = p_Mode;
			Res.p_List.Clear();
			foreach ( MyGridRowBase RowBase in p_GridData2.p_Rows )
			{
				// Each row's data must be a MySortFldB. The result receives Clone() of each one,
				// not the row object itself.
				Res.p_List.Add( ( (MyDbMaster<TblID_Main, FldID_Main>.MySortFldB)RowBase.p_Data).Clone());
			}
			return Res;
		}
	}
}
