using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using System;
using System.Collections.Generic;
using System.Linq;

namespace KeyMagic.Sources
{
	/// <summary>
	/// Groups the given rows by equal values in the non-sum fields and totals the sum fields per
	/// group, plus one overall total row.
	/// </summary>
	public class MyConsolidate : IDisposable
	{
		public MyTblMain m_Tbl;

		public MyList<MyFldMain> p_List
		{
			get;
			set;
		}

		public MyList<MyFldMain> p_List_Sum
		{
			get;
			set;
		}

		public MyList<MyFldMain> p_List_EqualFld
		{
			get;
			set;
		}

		public MyConsolidate(MyTblMain Tbl,
			MyCont_Cons Cons)
		{
			m_Tbl = Tbl;
			p_List = Cons.p_List;

			p_List_Sum = new MyList<MyFldMain>();
			p_List_EqualFld = new MyList<MyFldMain>();
			// This set is static, so every new consolidation clears the dual-value marks left by
			// the previous one.
			MyRecMain_Consolidate.p_Hash_HasDual = new MyHashSet<MyFldMain>();
			// Each field goes into exactly one list: sum fields are totalled, all others form the
			// grouping key.
			foreach (MyFldMain Fld in p_List)
			{
				if (Fld.p_IsConsolidateSumFld)
				{
					p_List_Sum.Add(Fld);
				}
				else
				{
					p_List_EqualFld.Add(Fld);
				}
			}
		}

		/// <summary>
		/// Text that does not parse as a double adds nothing, and the error is not reported. The
		/// second value counts only when the cell is dual and its text also parses.
		/// </summary>
		public void AddToSumDict(MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec,
			MyDictionary<MyFldMain, MyConsolidate_Values> Dict_Sum)
		{
			foreach (KeyValuePair<MyFldMain, MyConsolidate_Values> Pair in Dict_Sum)
			{
				MyFldMain Fld = Pair.Key;
				MyConsolidate_Values ConsolidateValues = Pair.Value;
				MyCellInfo CellInfo = Rec.GetCellInfo(Fld);
				if (double.TryParse(
					CellInfo.m_Text1, out var d))
				{
					ConsolidateValues.m_d1 += d;
				}

				if (CellInfo.p_Dual &&
					double.TryParse(
						CellInfo.m_Text2, out var d2))
				{
					ConsolidateValues.m_IsDual = true;
					ConsolidateValues.m_d2 += d2;
					_ = MyRecMain_Consolidate.p_Hash_HasDual.TryAdd(Fld);
				}
			}
		}

		public MyGridData Create(
			MyList<MyGridRowBase> List)
		{
			// The row list is ordered by the grouping fields only, so the binary search below
			// finds any row with the same key.
			MyGridData gridData =
				new MyGridData(
					new MyList<MyGridRowBase>(
						new MyComparer_Consolidate(m_Tbl, p_List_EqualFld)),
					MyGridCol_Main.NewGridCol_List(
						p_List,
						GridColumnFlag.CopyCutPaste),
					null,
					GridDataInitFlag.BitArray);
			// With no rows or no fields, the caller still gets a grid with its columns set up.
			if (List.Count <= 0 ||
				(p_List_EqualFld.Count == 0 && p_List_Sum.Count == 0))
			{
				return gridData;
			}

			// This row has no source record and collects the totals over every input row.
			MyRecMain_Consolidate Rec_Sum =
				DbM_Cluster.M.NewRec_Consolidate(null, p_List_Sum);
			foreach (MyDbMaster<TblID_Main, FldID_Main>.MyRecB RecMain in List)
			{
				MyRecMain_Consolidate RecMain_Consolidate =
					DbM_Cluster.M.NewRec_Consolidate(
						RecMain, p_List_Sum);
				// When a row with equal key fields already exists, it receives this record's sums
				// instead of a new row being added.
				if (gridData.p_Rows.BinarySearchExt(
					RecMain_Consolidate,
					out int WriteTo))
				{
					RecMain_Consolidate = (MyRecMain_Consolidate)gridData.p_Rows[WriteTo];
				}
				else
				{
					_ = gridData.p_Rows.Add(RecMain_Consolidate);
				}

				AddToSumDict(
					RecMain, RecMain_Consolidate.p_Dict_Sum);
				AddToSumDict(
					RecMain, Rec_Sum.p_Dict_Sum);
			}

			// The comparer is cleared first because the total row has a null record and must not
			// be compared by key.
			gridData.p_Rows.p_Comparer = null;
			if (p_List_Sum.Count > 0)
			{
				_ = gridData.p_Rows.Add(Rec_Sum);
			}

			gridData.CalculateColumnWidth();

			// The cap of 400 is applied after the natural widths are computed, so only wider
			// columns shrink.
			foreach (MyGridColumnBase GridColumn in gridData.p_Columns)
			{
				GridColumn.p_LimitedWidth =
					Math.Min(GridColumn.p_LimitedWidth, 400);
			}

			return gridData;
		}

		/// <summary>
		/// p_List belongs to the caller's Cons object and is not disposed here.
		/// </summary>
		public void Dispose()
		{
			_ = MyList<MyFldMain>.SaveDispose(p_List_EqualFld);
			_ = MyList<MyFldMain>.SaveDispose(p_List_Sum);
		}
	}

	/// <summary>
	/// Compares only the grouping fields, and both rows must be MyRecMain_Consolidate.
	/// </summary>
	public class MyComparer_Consolidate : MyComparer<MyGridRowBase>
	{
		private IComparer<MyGridRowBase> m_Comparer;

		public MyComparer_Consolidate(MyTblMain Tbl, MyList<MyFldMain> List_EqualFld)
		{
			m_Comparer =
				DbM_Cluster.M.NewComparer(
					ComparerFlag.None,
					Tbl.p_TblID_Write,
					MyFldMain.NewList<MyDbMaster<TblID_Main, FldID_Main>.MySortFldB>(List_EqualFld));
		}

		public override int Compare(MyGridRowBase A, MyGridRowBase B)
		{
			MyDbMaster<TblID_Main, FldID_Main>.MyRecB RecA =
				((MyRecMain_Consolidate)A).p_Rec;
			MyDbMaster<TblID_Main, FldID_Main>.MyRecB RecB =
				((MyRecMain_Consolidate)B).p_Rec;
			return m_Comparer.Compare(RecA, RecB);
		}
	}

	public class MyConsolidate_Values
	{
		public bool m_IsDual;
		public double m_d1;
		public double m_d2;

		public MyConsolidate_Values()
		{
			m_IsDual = false;
			m_d1 = 0;
			m_d2 = 0;
		}
	}
}
