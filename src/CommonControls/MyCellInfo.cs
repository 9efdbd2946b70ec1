/*
 * Holds what one grid cell shows: up to two texts with their images, flag sets and tooltips, plus
 * one opaque parameter. The two-cell constructor merges two single cells into a dual cell. Drawing
 * code reads the derived properties for font, fore colour and truncated text. CalcDrawRect decides
 * whether the cell rectangle is split into two side-by-side parts. Apart from IsFlagSet2 and
 * p_ColorFore2, every derived property reads only the first flag set.
 */
using System;
using System.Drawing;
using CommonClasses;

namespace CommonControls
{
	public class MyCellInfo
	{
		/// <summary>
		/// These shared static instances have public, writable fields, so changing a field through
		/// one of them changes it for every place that uses that instance.
		/// </summary>
		public static MyCellInfo Empty = new MyCellInfo();
		public static MyCellInfo Error = new MyCellInfo( "?" );
		public static MyCellInfo Zero = new MyCellInfo( "0" );

		public Image m_Image1;
		public Image m_Image2;
		public CellInfoFlag m_Flags1;
		public CellInfoFlag m_Flags2;
		public object m_Param;
		public string m_Text1 = string.Empty;
		public string m_Text2 = string.Empty;
		public string m_toolTipText1;
		public string m_toolTipText2;
		public MyCellInfo() { }
		public MyCellInfo( string Text ) { this.m_Text1 = Text; }
		public MyCellInfo( string Text, Image Img ) { this.m_Text1 = Text; this.m_Image1 = Img; }
		public MyCellInfo( string Text, Image Img, object Param ) { this.m_Text1 = Text; this.m_Image1 = Img; this.m_Param = Param; }
		public MyCellInfo( string Text, object Param ) { this.m_Text1 = Text; this.m_Param = Param; }
		public MyCellInfo( string Text, CellInfoFlag Flags ) { this.m_Text1 = Text; this.m_Flags1 = Flags; }
		public MyCellInfo( string Text, CellInfoFlag Flags, Image Img ) { this.m_Text1 = Text; this.m_Flags1 = Flags; this.m_Image1 = Img; }
		public MyCellInfo( string Text, CellInfoFlag Flags, Image Img, object Param ) { this.m_Text1 = Text; this.m_Flags1 = Flags; this.m_Image1 = Img; this.m_Param = Param; }

		/// <summary>
		/// Only the first slot of each source is used: A's first slot becomes slot 1 and B's first
		/// slot becomes slot 2. The second slots of A and B are dropped, and m_Param comes from A
		/// alone. Dual is ORed into both flag sets, so p_Dual is true on the result.
		/// </summary>
		public MyCellInfo( MyCellInfo A, MyCellInfo B )
		{
			this.m_Text1 = A.m_Text1;
			this.m_Image1 = A.m_Image1;
			this.m_Flags1 = A.m_Flags1 | CellInfoFlag.Dual;
			this.m_toolTipText1 = A.m_toolTipText1;

			this.m_Text2 = B.m_Text1;
			this.m_Image2 = B.m_Image1;
			this.m_Flags2 = B.m_Flags1 | CellInfoFlag.Dual;
			this.m_toolTipText2 = B.m_toolTipText1;
			this.m_Param = A.m_Param;
		}

		public bool IsFlagSet1( CellInfoFlag Mask )
		{
			// Every bit of Mask must be set; one matching bit of a multi-bit mask is not enough.
			return ( this.m_Flags1 & Mask ) == Mask;
		}
		public bool IsFlagSet2( CellInfoFlag Mask )
		{
			return ( this.m_Flags2 & Mask ) == Mask;
		}
		public T ParamAs<T>()
		{
			// This is a direct cast, so a parameter of another type throws InvalidCastException,
			// and a null parameter with a value-type T throws.
			return ( T ) this.m_Param;
		}

		public string p_Text1_Cutted
		{
			get
			{
				// Caps the text at 500 characters: an 800-character text yields its first 500, and
				// a 20-character text is returned whole.
				return this.m_Text1.Substring( 0, Math.Min( this.m_Text1.Length, 500 ) );
			}
		}
		public string p_Text2_Cutted
		{
			get
			{
				return this.m_Text2.Substring( 0, Math.Min( this.m_Text2.Length, 500 ) );
			}
		}

		public bool p_Bold
		{
			get
			{
				return ( this.m_Flags1 & CellInfoFlag.Bold ) == CellInfoFlag.Bold;
			}
		}
		public bool p_FixedPitch
		{
			get
			{
				return ( this.m_Flags1 & CellInfoFlag.FixedPitch ) == CellInfoFlag.FixedPitch;
			}
		}
		public bool p_Dual
		{
			get
			{
				return ( this.m_Flags1 & CellInfoFlag.Dual ) == CellInfoFlag.Dual;
			}
		}
		public bool p_Dual_Calc
		{
			get
			{
				return ( this.m_Flags1 & CellInfoFlag.Dual_Calc ) == CellInfoFlag.Dual_Calc;
			}
		}
		public bool p_Dual_Possible
		{
			get
			{
				return ( this.m_Flags1 & CellInfoFlag.Dual_Possible ) == CellInfoFlag.Dual_Possible;
			}
		}

		public Font p_Font
		{
			get
			{
				// FixedPitch takes precedence over Bold when both flags are set.
				if( this.p_FixedPitch )
				{
					return MyAppearance.Font_GridFixPitch;
				}
				else if( this.p_Bold )
				{
					return MyAppearance.Font_GridBold;
				}
				else
				{
					return MyAppearance.Font_Grid;
				}
			}
		}
		public Color p_ColorFore1
		{
			get
			{
				if( this.IsFlagSet1( CellInfoFlag.ForeMarked ) )
				{
					return MyGrid.m_DrawInfo.cForeMarked;
				}
				else
				{
					return MyGrid.m_DrawInfo.cFore;
				}
			}
		}
		public Color p_ColorFore2
		{
			get
			{
				if( this.IsFlagSet2( CellInfoFlag.ForeMarked ) )
				{
					return MyGrid.m_DrawInfo.cForeMarked;
				}
				else
				{
					return MyGrid.m_DrawInfo.cFore;
				}
			}
		}

		/// <summary>
		/// Returns the split flag and the two rectangles. Example with a 200-wide cell and
		/// Dual_Calc set: if both column limits are 50, both are below 100, so A and B are each 100
		/// wide. If Dual2 is 150, A gets 200-150=50 and B gets 150. Without Dual_Calc, a width of
		/// 201 gives A 100 and B 101, because B takes the odd pixel.
		/// </summary>
		public Tuple<bool, Rectangle, Rectangle> CalcDrawRect( MyGridCell cell, Rectangle cellRect )
		{
			// A cell is split when it is dual, or when it could be dual and its column is
			// right-aligned.
			if( this.p_Dual || ( this.p_Dual_Possible && cell.p_Col.GetFlag( GridColumnFlag.RightAligned ) ) )
			{
				Rectangle dualRectA = cellRect;
				int minSize = ( cellRect.Width / 2 );
				if( this.p_Dual_Calc )
				{
					if( ( cell.p_Col.p_LimitedWidth_Dual1 < minSize ) && ( cell.p_Col.p_LimitedWidth_Dual2 < minSize ) )
					{
						dualRectA.Width = minSize;
					}
					else
					{
						dualRectA.Width = cellRect.Width - cell.p_Col.p_LimitedWidth_Dual2;
					}
				}
				else
				{
					dualRectA.Width = cellRect.Width / 2;
				}

				Rectangle dualRectB = dualRectA;
				dualRectB.X = dualRectA.Right;
				// Math.Max keeps B's width from going negative; B always starts where A ends.
				dualRectB.Width = Math.Max( 0, cellRect.Width - dualRectA.Width );
				return Tuple.Create( true, dualRectA, dualRectB );
			}

			// When the cell is not split, the whole rectangle is used and the second rectangle is
			// empty.
			return Tuple.Create( false, cellRect, Rectangle.Empty );
		}

		/// <summary>
		/// If o is a column, its data object is returned cast to T, or null when that data is not a
		/// T. Any other object is itself cast to T, so a null o yields null.
		/// </summary>
		public static T Extract<T>( object o ) where T : class
		{
			//test column
			MyGridColumnBase gridCol = o as MyGridColumnBase;
			if( gridCol != null )
			{
				return gridCol.p_Data as T;
			}

			return o as T;
		}
	}
}
