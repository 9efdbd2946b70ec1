/*
 * Grid column for import/export error lists: Error and Hint columns get a localized header and
 * icon, while other columns are bound to a caller-supplied column ID.
 */
using System.Drawing;
using CommonControls;

namespace KeyMagic.Sources
{
	public class MyGridCol_ImpExpErr<T> : MyGridColumnBase
	{
		public GridColImpExpType m_Type;
		public T m_ColID;

		/// <summary>
		/// This constructor leaves m_ColID at its default value, and the Other type is handled only
		/// by the second constructor.
		/// </summary>
		public MyGridCol_ImpExpErr(GridColImpExpType Type)
			: base(null, GridColumnFlag.CalculateWidth | GridColumnFlag.RightAligned)
		{
			m_Type = Type;
			switch (Type)
			{
				case GridColImpExpType.Error:	p_Text = MyCult.GetStr(StrID.Error); p_Image = Properties.Resources.Stop_16x16; break;
				case GridColImpExpType.Hint:	p_Text = MyCult.GetStr(StrID.Hint); p_Image = Properties.Resources.Warning2_16x16; break;
			}
		}
		/// <summary>
		/// CalculateWidth is always added to the caller's flags.
		/// </summary>
		public MyGridCol_ImpExpErr(string Text, Image Img, T ColID, GridColumnFlag Flags)
			: base(ColID, Text, Img, Flags | GridColumnFlag.CalculateWidth)
		{
			m_Type = GridColImpExpType.Other;
			m_ColID = ColID;
		}
	}
}
