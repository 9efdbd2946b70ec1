/*
 * Grid row for an import/export error list: it keeps the row's error and hint counts and the row
 * object, answers Error and Hint cells from the counts, and asks the row object for every other
 * column by that column's ID.
 */
using System.Collections.Generic;
using CommonControls;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
	public class MyGridRow_ImpExpErr<T> : MyGridRowBase, IMyImpExpErrRow, IMyImpExpRow_Properties
	{
		public int m_Cnt_Error;
		public int m_Cnt_Hint;
		public IMyImpExpRowObject<T> m_RowObject;

		public MyGridRow_ImpExpErr(int Cnt_Error, int Cnt_Hint, IMyImpExpRowObject<T> RowObject)
			: base(RowObject)
		{
			m_Cnt_Error = Cnt_Error;
			m_Cnt_Hint = Cnt_Hint;
			m_RowObject = RowObject;
		}

		/// <summary>
		/// Returns a record only when the row object also implements IMyImpExpRowObject_Rec;
		/// otherwise null.
		/// </summary>
		public MyDbMaster<TblID_Main, FldID_Main>.MyRecB p_Rec
		{
			get
			{
				IMyImpExpRowObject_Rec RecObj = m_RowObject as IMyImpExpRowObject_Rec;
				return RecObj == null ? null : RecObj.p_Rec;
			}
		}

		public IEnumerable<IMyImpExpErrItem> p_Errors
		{
			get { return m_RowObject == null ? null : m_RowObject.GetErrors(); }
		}

		/// <summary>
		/// The error list may be null here when there is no row object; it is passed to
		/// MyImpExpErr.Format in the DashAndReturn format.
		/// </summary>
		public string GetErrText()
		{
			IEnumerable<IMyImpExpErrItem> Errors = m_RowObject == null ? null : m_RowObject.GetErrors();
			return MyImpExpErr.Format(ImpExpErrStrFormat.DashAndReturn, Errors);
		}

		/// <summary>
		/// Columns of another type, or a row without a row object, give an empty cell.
		/// </summary>
		public override MyCellInfo GetCellInfo(object o, params object[] p)
		{
			MyGridCol_ImpExpErr<T> Col = o as MyGridCol_ImpExpErr<T>;
			if (Col == null || m_RowObject == null)
				return new MyCellInfo(string.Empty);

			switch (Col.m_Type)
			{
				case GridColImpExpType.Error:
					// A count of 0 shows a blank cell, not "0", and the cell is flagged as an
					// error only when the count is above 0.
					SetCellError(Col, m_Cnt_Error > 0);
					return new MyCellInfo(m_Cnt_Error > 0 ? m_Cnt_Error.ToString() : string.Empty);
				case GridColImpExpType.Hint:
					return new MyCellInfo(m_Cnt_Hint > 0 ? m_Cnt_Hint.ToString() : string.Empty);
				default:
					return m_RowObject.GetCellInfo(Col.m_ColID);
			}
		}
	}
}
