/*
 * Abstract base for grid rows. It holds the row's data object and a BitArray of flags that grows
 * only when needed. The array is split into blocks, one for each index, and each block holds one
 * bit per RowFlag value. Row-level flags use block 0, and each cell uses the block at its column's
 * p_BitArrayIndex. Setting a flag grows the array, while clearing one never allocates. The
 * selection methods change MyGrid.p_SelectedCount only when the row's selected state actually
 * flips.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using CommonClasses;

namespace CommonControls
{
	public abstract class MyGridRowBase
	{
		public MyGridRowBase()
		{
			this.p_Data = null;
		}

		public MyGridRowBase( object RowData )
		{
			this.p_Data = RowData;
		}

		#region Members
		#region RowData
		public object p_Data { get; set; }
		#endregion RowData

		#region FlagHandling
		private BitArray m_Flags;

		#region Row/Column-Flag
		public virtual GridCellFlag GetCellFlag( MyGridColumnBase c )
		{
			return GridCellFlag.None;
		}
		#endregion Row/Column-Flag

		/// <summary>
		/// Example: if RowFlag has 4 values, a flag with value 2 at index 3 sits at bit 3*4+2=14,
		/// and block 3 needs an array of 4*(3+1)=16 bits.
		/// </summary>
		private int _FlagOffset( RowFlag Flag, int Index ) { return ( Index * MyTools.GetEnumCount<RowFlag>() ) + ( int ) Flag; }
		private int _BitArraySize( int Index ) { return ( MyTools.GetEnumCount<RowFlag>() * ( Index + 1 ) ); }
		/// <summary>
		/// Counts how many whole blocks are currently allocated.
		/// </summary>
		private int _BitArrayCount() { return ( m_Flags == null ) ? 0 : ( int ) ( m_Flags.Length / MyTools.GetEnumCount<RowFlag>() ); }

		private bool _IsBitSpaceAllocated( int Size )
		{
			return ( m_Flags != null ) && ( m_Flags.Length >= Size );
		}

		private void _AllocateBitSpace( int Size )
		{
			if( m_Flags == null )
			{
				m_Flags = new BitArray( Size, false );
			}
			else if( m_Flags.Length < Size )
			{
				// Lengthening a BitArray fills the new bits with false, so earlier flags are kept.
				m_Flags.Length = Size;
			}
		}

		private void _SetFlag( RowFlag Flag, int Index, bool b )
		{
			int arraySize = _BitArraySize( Index );
			// Clearing a flag in space that is not allocated does nothing, because unallocated
			// bits already read as false.
			if( _IsBitSpaceAllocated( arraySize ) || b )
			{
				_AllocateBitSpace( arraySize );

				//Set Or Clear Flag
				m_Flags.Set( _FlagOffset( Flag, Index ), b );
			}
		}
		private void _SetRowFlag( RowFlag Flag, bool b )
		{
			_SetFlag( Flag, 0, b );
		}
		private void _SetCellFlag( RowFlag Flag, List<MyGridColumnBase> Columns, bool b )
		{
			foreach( MyGridColumnBase c in Columns )
			{
				_SetFlag( Flag, c.p_BitArrayIndex, b );
			}
		}
		private void _SetCellFlag( RowFlag Flag, MyGridColumnBase Col, bool b )
		{
			_SetFlag( Flag, Col.p_BitArrayIndex, b );
		}
		private void _SetFlagAll( RowFlag Flag, bool b )
		{
			// Only blocks that already exist are visited, so clearing every flag never grows the
			// array.
			for( int index = 0; index < _BitArrayCount(); index++ )
			{
				_SetFlag( Flag, index, b );
			}
		}

		private bool _GetFlag( RowFlag Flag, int Index )
		{
			int arraySize = _BitArraySize( Index );
			// Space that is not allocated reads as false.
			return _IsBitSpaceAllocated( arraySize ) ? m_Flags.Get( _FlagOffset( Flag, Index ) ) : false;
		}
		private bool _GetRowFlag( RowFlag Flag )
		{
			return _GetFlag( Flag, 0 );
		}
		private bool _GetCellFlag( RowFlag Flag, MyGridColumnBase Col )
		{
			return _GetFlag( Flag, Col.p_BitArrayIndex );
		}
		#endregion FlagHandling

		#region SelectedHandling
		/// <summary>
		/// Changes the selected flag without updating the grid's selected count.
		/// </summary>
		public void SpecSetSelectedFlag( bool b )
		{
			this._SetRowFlag( RowFlag.Selected, b );
		}
		#endregion SelectedHandling

		#region Marked
		public bool GetCellForeMarked( MyGridColumnBase Col )
		{
			return this._GetRowFlag( RowFlag.ForeMarked ) || this._GetCellFlag( RowFlag.ForeMarked, Col );
		}
		public void SetRowBackMarked( bool b )
		{
			this._SetRowFlag( RowFlag.BackMarked, b );
		}
		public bool GetRowBackMarked()
		{
			return this._GetRowFlag( RowFlag.BackMarked );
		}
		public void SetCellBackMarked( MyGridColumnBase Col )
		{
			this._SetCellFlag( RowFlag.BackMarked, Col, true );
		}
		public void SetCellBackMarked( MyGridColumnBase Col, bool b )
		{
			this._SetCellFlag( RowFlag.BackMarked, Col, b );
		}
		public bool GetCellBackMarked( MyGridColumnBase Col )
		{
			return this._GetRowFlag( RowFlag.BackMarked ) || this._GetCellFlag( RowFlag.BackMarked, Col );
		}
		public void ClearBackMarked()
		{
			this._SetFlagAll( RowFlag.BackMarked, false );
		}
		public void SetCellForeAndBackMarked( MyGridColumnBase Col )
		{
			this._SetCellFlag( RowFlag.ForeMarked, Col, true );
			this._SetCellFlag( RowFlag.BackMarked, Col, true );
		}
		#endregion Marked

		#region Error
		public void SetRowError( bool b )
		{
			this._SetRowFlag( RowFlag.Error, b );
		}
		public bool GetRowError()
		{
			return this._GetRowFlag( RowFlag.Error );
		}
		public void SetCellError( MyGridColumnBase Col, bool b )
		{
			this._SetCellFlag( RowFlag.Error, Col, b );
		}
		public bool GetCellError( MyGridColumnBase Col )
		{
			// Unlike back-marked and selected, the error state reads only the cell's own flag and
			// ignores the row-level error flag.
			return this._GetCellFlag( RowFlag.Error, Col );
		}
		public void ClearCellError()
		{
			this._SetFlagAll( RowFlag.Error, false );
		}
		#endregion Error

		#region Selection
		public bool GetCellSelect( MyGridColumnBase Col )
		{
			return this._GetRowFlag( RowFlag.Selected ) || this._GetCellFlag( RowFlag.Selected, Col );
		}

		public bool GetRowSelect()
		{
			return this._GetRowFlag( RowFlag.Selected );
		}
		public bool p_IsRowSelected
		{
			get
			{
				return this._GetRowFlag( RowFlag.Selected );
			}
		}

		/// <summary>
		/// The count rises only when the flag goes from false to true, so repeated calls do not
		/// count a row twice.
		/// </summary>
		public void SetRowSelect( MyGrid Grid )
		{
			if( !this.GetRowSelect() )
			{
				this._SetRowFlag( RowFlag.Selected, true );
				Grid.p_SelectedCount += 1;
			}
		}
		public void SetRowSelect( MyGrid Grid, bool Set )
		{
			if( this.GetRowSelect() != Set )
			{
				this._SetRowFlag( RowFlag.Selected, Set );
				if( Set ) { Grid.p_SelectedCount += 1; } else { Grid.p_SelectedCount -= 1; }
			}
		}
		public void RemRowSelect( MyGrid Grid )
		{
			if( this.GetRowSelect() )
			{
				this._SetRowFlag( RowFlag.Selected, false );
				Grid.p_SelectedCount -= 1;
			}
		}
		public void ToggleRowSelect( MyGrid Grid )
		{
			if( this.GetRowSelect() )
			{
				this.RemRowSelect( Grid );
			}
			else
			{
				this.SetRowSelect( Grid );
			}
		}
		#endregion Selection
		#endregion Members

		#region RowInfo
		public void SetRowData( MyGrid Grid, object RowData )
		{
			//replace rowdata
			this.p_Data = RowData;
		}
		public virtual IComparable p_Compare_ID
		{
			// When the data is not IComparable, the row's identity hash code is used instead. Such
			// codes are not guaranteed to be unique.
			get { return ( this.p_Data as IComparable ) ?? RuntimeHelpers.GetHashCode( this ); }
		}
		public T DataAs<T>()
		{
			// Null data yields default(T). Data of any other type than T throws
			// InvalidCastException.
			if( this.p_Data != null )
			{
				return ( T ) this.p_Data;
			}
			else
			{
				return default( T );
			}
		}
		#endregion RowInfo

		#region TextInfo
		#region TextInfo_Default
		public abstract MyCellInfo GetCellInfo( object o, params object[] p );
		#endregion TextInfo_Default
		#endregion TextInfo
	}
}
