/*
 * Abstract base for grid columns. It holds a data object, flags, width, text and images. The flag
 * bitmask drives the minimum width, the title font and the marked states. The width is bounded
 * through p_LimitedWidth by p_MinWidth, which depends on the flags, and p_MaxWidth.
 * p_BitArrayIndex ties the column to its block of per-cell flags in each row's BitArray and starts
 * at -1.
 */
using System.Drawing;
using CommonClasses;

namespace CommonControls
{
	public abstract class MyGridColumnBase
	{
		public GridColumnFlag p_Flags { get; set; }
		/// <summary>
		/// Both default to 50. MyCellInfo.CalcDrawRect reads them to size the two parts of a split
		/// cell.
		/// </summary>
		public int p_LimitedWidth_Dual1 { get; set; } = 50;
		public int p_LimitedWidth_Dual2 { get; set; } = 50;

		public MyGridColumnBase( object Data, int Width, GridColumnFlag Flags )
		{
			m_Data = Data;
			p_Flags = Flags;
			m_BitArrayIndex = -1;
			p_Width = Width;
			p_Image = null;
			p_Text = string.Empty;
		}

		public MyGridColumnBase() : this( null, 50, GridColumnFlag.CalculateWidth ) { }
		public MyGridColumnBase( object Data, GridColumnFlag Flags ) : this( Data, 50, Flags ) { }
		public MyGridColumnBase( object Data, string Text, Image Img, GridColumnFlag Flags ) : this( Data, 50, Flags )
		{
			p_Text = Text;
			p_Image = Img;
		}

		public virtual string p_Text { get; set; }
		public virtual int p_Width { get; set; }
		public virtual Image p_Image { get; set; }
		public virtual Image p_SortImage { get; set; }

		public int p_LimitedWidth
		{
			get { return MyTools.Limit( p_Width, p_MinWidth, p_MaxWidth ); }
			// The setter stores the bounded value, so p_Width itself stays within the same bounds
			// the getter applies.
			set { p_Width = MyTools.Limit( value, p_MinWidth, p_MaxWidth ); }
		}

		public void SetFlag( GridColumnFlag Flag, bool b )
		{
			if( b )
			{
				p_Flags |= Flag;
			}
			else
			{
				// Clears only the bits in Flag and leaves the other bits as they are.
				p_Flags = p_Flags & ~Flag;
			}
		}
		public bool GetFlag( GridColumnFlag Flag )
		{
			// Every bit of Flag must be set.
			return ( p_Flags & Flag ) == Flag;
		}

		private int m_BitArrayIndex;
		public int p_BitArrayIndex
		{
			get
			{
				return m_BitArrayIndex;
			}
			set
			{
				m_BitArrayIndex = value;
			}
		}

		public int p_MinWidth
		{
			get
			{
				// Combo-box flags take precedence and give 40, check boxes give 20, and anything
				// else gives 10.
				if( GetFlag(GridColumnFlag.HasTitleComboBox) || GetFlag(GridColumnFlag.ComboBox_Possible) )
				{
					return 40;
				}
				else if( GetFlag( GridColumnFlag.CheckBox_Possible ) )
				{
					return 20;
				}
				else
				{
					return 10;
				}
			}
		}
		public int p_MaxWidth
		{
			get
			{
				return 1200;
			}
		}
		private object m_Data;
		public object p_Data { get { return m_Data; } }
		public bool p_Marked_A
		{
			get
			{
				return GetFlag( GridColumnFlag.Marked_A );
			}
			set
			{
				SetFlag( GridColumnFlag.Marked_A, value );
			}
		}
		public bool p_Marked_B
		{
			get
			{
				return GetFlag( GridColumnFlag.Marked_B );
			}
			set
			{
				SetFlag( GridColumnFlag.Marked_B, value );
			}
		}
		public bool p_Marked_C
		{
			get
			{
				return GetFlag( GridColumnFlag.Marked_C );
			}
			set
			{
				SetFlag( GridColumnFlag.Marked_C, value );
			}
		}

		public Font p_Title_Font
		{
			get
			{
				// Bold wins over FixedPitch here, which is the opposite of the order in
				// MyCellInfo.p_Font.
				if( GetFlag( GridColumnFlag.Title_Font_Bold ) )
				{
					return MyAppearance.Font_GridBold;
				}
				else if( GetFlag( GridColumnFlag.Title_Font_FixedPitch ) )
				{
					return MyAppearance.Font_GridFixPitch;
				}
				else
				{
					return MyAppearance.Font_Grid;
				}
			}
		}

		public bool p_Tiny
		{
			get
			{
				return GetFlag( GridColumnFlag.Tiny );
			}
		}

		private bool m_Marked_ResizeOrDrag;
		public bool p_Marked_ResizeOrDrag
		{
			get { return m_Marked_ResizeOrDrag; }
			set { m_Marked_ResizeOrDrag = value; }
		}
	}
}
