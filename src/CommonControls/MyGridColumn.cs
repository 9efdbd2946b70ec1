/*
 * Implements per-column searching in a grid. Each MyGridColFindItem fixes one column, one operator
 * and the search text, and prepares that text once at construction: wildcards become an anchored
 * regex and numeric bounds are parsed. Its DoesMatch then tests one row's cell text. MyGridFind
 * applies every item to every row, sets the back-marked flag on each matching cell, and returns
 * the rows where at least one item matched. A dual cell matches if either of its two texts does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CommonClasses;

namespace CommonControls
{
	public class MyGridColFindItem
	{
		public MyGridColumnBase col;
		public bool removeWhiteSpace;
		private string textA;
		private string textB;
		private double dA;
		private double dB;
		private bool isCaseSensitive;
		private bool findEverywhere;
		/// <summary>
		/// Set only for comparison operators whose bounds parse as doubles. When it is set, cell
		/// texts are compared numerically instead of by culture string order.
		/// </summary>
		private bool tryDouble;
		private bool containesWhiteSpaceTextA;
		private bool containesWhiteSpaceTextB;

		public FindOperator findOperator;
		/// <summary>
		/// Defaults to always false. Only the Duplicate and EqualValue factories replace it, and
		/// only those two operators call it.
		/// </summary>
		private Func<MyGridRowBase, bool> FuncDoesMatch;

		/// <summary>
		/// textA and textB must be non-null, because Regex.IsMatch throws on null input; the
		/// factories pass string.Empty where there is no text.
		/// </summary>
		private MyGridColFindItem( MyGridColumnBase col, FindOperator findOperator, bool isCaseSensitive, bool findEverywhere,
	string textA, string textB )
		{
			this.col = col;
			this.findOperator = findOperator;
			this.isCaseSensitive = isCaseSensitive;
			this.findEverywhere = findEverywhere;
			this.textA = textA;
			this.textB = textB;
			// Only textA's flag is read later. It decides whether whitespace may be stripped from
			// cell text before matching.
			this.containesWhiteSpaceTextA = Regex.IsMatch( textA, @"\s" );
			this.containesWhiteSpaceTextB = Regex.IsMatch( textB, @"\s" );
			this.dA = 0;
			this.dB = 0;
			this.removeWhiteSpace = col.GetFlag( GridColumnFlag.FindRemWhiteSpace );
			this.FuncDoesMatch = ( r ) => false;
			tryDouble = false;
			switch( findOperator )
			{
				case FindOperator.GreaterThan:
				case FindOperator.GreaterThanOrEqual:
				case FindOperator.Less:
				case FindOperator.LessOrEqual:
					{
						// Single-bound operators parse only textA, so dB stays 0.
						if( double.TryParse( textA, out dA ) )
						{
							tryDouble = true;
						}
						break;
					}
				case FindOperator.Range:
					{
						// Range needs both bounds to parse. If either fails, tryDouble stays false
						// and both bounds are compared as strings.
						if( double.TryParse( textA, out dA ) && double.TryParse( textB, out dB ) )
						{
							tryDouble = true;
						}
						break;
					}
			}
		}

		public static MyGridColFindItem NewNone( MyGridColumnBase col, bool isCaseSensitive, bool findEverywhere )
		{
			return new MyGridColFindItem( col, FindOperator.None, isCaseSensitive, findEverywhere, string.Empty, string.Empty );
		}
		public static MyGridColFindItem NewEmpty( MyGridColumnBase col, bool isCaseSensitive, bool findEverywhere )
		{
			return new MyGridColFindItem( col, FindOperator.Empty, isCaseSensitive, findEverywhere, string.Empty, string.Empty );
		}
		public static MyGridColFindItem NewGreaterThanOrEqual( MyGridColumnBase col, bool isCaseSensitive, bool findEverywhere, string text )
		{
			return new MyGridColFindItem( col, FindOperator.GreaterThanOrEqual, isCaseSensitive, findEverywhere, text, string.Empty );
		}
		public static MyGridColFindItem NewLessOrEqual( MyGridColumnBase col, bool isCaseSensitive, bool findEverywhere, string text )
		{
			return new MyGridColFindItem( col, FindOperator.LessOrEqual, isCaseSensitive, findEverywhere, text, string.Empty );
		}
		public static MyGridColFindItem NewGreaterThan( MyGridColumnBase col, bool isCaseSensitive, bool findEverywhere, string text )
		{
			return new MyGridColFindItem( col, FindOperator.GreaterThan, isCaseSensitive, findEverywhere, text, string.Empty );
		}
		public static MyGridColFindItem NewLess( MyGridColumnBase col, bool isCaseSensitive, bool findEverywhere, string text )
		{
			return new MyGridColFindItem( col, FindOperator.Less, isCaseSensitive, findEverywhere, text, string.Empty );
		}
		public static MyGridColFindItem NewWildCard( MyGridColumnBase col, bool isCaseSensitive, bool findEverywhere, string text )
		{
			// Regex.Escape turns the text into literals, and then only ? and * are turned back
			// into wildcards. Example: "a?c*" becomes "^a.c.*$", which matches "abc" and "abcdef"
			// but not "xabc". A dot in the text still matches only a literal dot.
			string s = Regex.Escape( text ).Replace( @"\?", "." ).Replace( @"\*", ".*" );
			text = "^" + s + "$";
			return new MyGridColFindItem( col, FindOperator.WildCard, isCaseSensitive, findEverywhere, text, string.Empty );
		}
		public static MyGridColFindItem NewEqualExact( MyGridColumnBase col, bool isCaseSensitive, bool findEverywhere, string text )
		{
			return new MyGridColFindItem( col, FindOperator.EqualExact, isCaseSensitive, findEverywhere, text, string.Empty );
		}
		public static MyGridColFindItem NewEqualPartial( MyGridColumnBase col, bool isCaseSensitive, bool findEverywhere, string text )
		{
			return new MyGridColFindItem( col, FindOperator.EqualPartial, isCaseSensitive, findEverywhere, text, string.Empty );
		}
		public static MyGridColFindItem NewRange( MyGridColumnBase col, bool isCaseSensitive, bool findEverywhere, string textA, string textB )
		{
			return new MyGridColFindItem( col, FindOperator.Range, isCaseSensitive, findEverywhere, textA, textB );
		}
		public static MyGridColFindItem NewDuplicate( MyGridColumnBase col, bool isCaseSensitive, bool findEverywhere, Func<MyGridRowBase, bool> funcDoesMatch )
		{
			return new MyGridColFindItem( col, FindOperator.Duplicate, isCaseSensitive, findEverywhere, string.Empty, string.Empty ) { FuncDoesMatch = funcDoesMatch };
		}
		public static MyGridColFindItem NewExactValue( MyGridColumnBase col, Func<MyGridRowBase, bool> funcDoesMatch )
		{
			// The case and find-everywhere flags are fixed to false because matching is left
			// entirely to the delegate.
			return new MyGridColFindItem( col, FindOperator.EqualValue, false, false, string.Empty, string.Empty ) { FuncDoesMatch = funcDoesMatch };
		}

		public bool DoesMatch( MyGridRowBase row )
		{
			switch( this.findOperator )
			{
				case FindOperator.Duplicate:
				case FindOperator.EqualValue:
					return FuncDoesMatch( row );

				case FindOperator.None: //all == no filter -> row will always be marked
					return true;

				case FindOperator.Empty:
				case FindOperator.EqualPartial:
				case FindOperator.EqualExact:
				case FindOperator.GreaterThan:
				case FindOperator.GreaterThanOrEqual:
				case FindOperator.Less:
				case FindOperator.LessOrEqual:
				case FindOperator.Range:
				case FindOperator.WildCard:
					{
						MyCellInfo cellInfo = row.GetCellInfo( this.col );
						// A dual cell passes both of its texts, and the match succeeds if either
						// one matches.
						if( cellInfo.p_Dual )
						{
							// Whitespace is stripped from the cell text only when the column asks
							// for it and the search text has none. Example: searching "1234"
							// matches a cell "12 34", while searching "12 34" compares the cell
							// text unchanged.
							if( !this.containesWhiteSpaceTextA && this.removeWhiteSpace )
							{
								return this.DoesMatch( this.findOperator, Regex.Replace( cellInfo.m_Text1, @"\s", "" ), Regex.Replace( cellInfo.m_Text2, @"\s", "" ) );
							}
							else
							{
								return this.DoesMatch( this.findOperator, cellInfo.m_Text1, cellInfo.m_Text2 );
							}
						}
						else
						{
							if( !this.containesWhiteSpaceTextA && this.removeWhiteSpace )
							{
								return this.DoesMatch( this.findOperator, Regex.Replace( cellInfo.m_Text1, @"\s", "" ) );
							}
							else
							{
								return this.DoesMatch( this.findOperator, cellInfo.m_Text1 );
							}
						}
					}
			}

			//default: marked if no filter applies
			return true;
		}

		/// <summary>
		/// Receives one or two cell texts and returns true as soon as any of them satisfies the
		/// operator.
		/// </summary>
		private bool DoesMatch( FindOperator op, params string[] textArray )
		{
			switch( op )
			{
				case FindOperator.Empty:
					// Matches texts that are null, empty or whitespace only.
					return textArray.Any( x => string.IsNullOrWhiteSpace( x ) );

				case FindOperator.EqualPartial:
					if( this.isCaseSensitive )
					{
						// findEverywhere chooses between a match anywhere in the text and a match
						// only at its start.
						return textArray.Any( x => ( this.findEverywhere ) ? x.Contains( this.textA ) : x.StartsWith( this.textA ) );
					}
					else
					{
						return textArray.Any( x => ( this.findEverywhere ) ? x.ContainsIgnoreCase( this.textA ) : x.StartsWith( this.textA, StringComparison.CurrentCultureIgnoreCase ) );
					}

				case FindOperator.EqualExact:
					// string.Compare with an ignore-case flag performs a culture-aware comparison;
					// a result of 0 means equal.
					return textArray.Any( x => string.Compare( x, this.textA, !this.isCaseSensitive ) == 0 );

				case FindOperator.WildCard:
					// textA already holds the anchored pattern built by NewWildCard, so the whole
					// cell text must fit the pattern.
					return textArray.Any( x => Regex.IsMatch( x, this.textA, ( this.isCaseSensitive ) ? RegexOptions.None : RegexOptions.IgnoreCase ) );

				case FindOperator.GreaterThan:
				case FindOperator.GreaterThanOrEqual:
				case FindOperator.Less:
				case FindOperator.LessOrEqual:
				case FindOperator.Range:
					if( tryDouble )
					{
						bool convertErr = false;
						// Every text must parse, or all of them fall back to string comparison.
						// ToList forces the Select to run now, so convertErr is set before it is
						// checked; a lazy sequence would still leave it false. Example: a dual
						// cell "5" and "n/a" sets convertErr.
						IEnumerable<double> dArray = textArray.Select( x => { if( double.TryParse( x, out double d ) ) { return d; } else { convertErr = true; return double.NaN; } } ).ToList();
						if( !convertErr )
						{
							// Both Range bounds are inclusive: 10..20 matches 10, 15 and 20. If dA
							// is greater than dB, nothing matches.
							return dArray.Any( d =>
							{
								switch( op )
								{
									case FindOperator.GreaterThanOrEqual: return d >= this.dA;
									case FindOperator.GreaterThan: return d > this.dA;
									case FindOperator.LessOrEqual: return d <= this.dA;
									case FindOperator.Less: return d < this.dA;
									case FindOperator.Range:
										return ( d >= this.dA ) && ( d <= this.dB );
									default: MyEnvironment.ShowDebugMsgBox(); return false;
								}
							} );
						}
					}

					//compareString
					return textArray.Any( x =>
					{
						// The fallback uses culture string order against textA. Example: Range
						// "b".."d" matches "b" and "c" but not "da", because "da" sorts after "d".
						int cmp = System.Globalization.CultureInfo.CurrentCulture.CompareInfo.Compare( x, this.textA, this.isCaseSensitive ? System.Globalization.CompareOptions.None : System.Globalization.CompareOptions.IgnoreCase );
						switch( op )
						{
							case FindOperator.GreaterThanOrEqual: return cmp >= 0;
							case FindOperator.GreaterThan: return cmp > 0;
							case FindOperator.LessOrEqual: return cmp <= 0;
							case FindOperator.Less: return cmp < 0;
							case FindOperator.Range:
								int cmpMax = System.Globalization.CultureInfo.CurrentCulture.CompareInfo.Compare( x, this.textB, this.isCaseSensitive ? System.Globalization.CompareOptions.None : System.Globalization.CompareOptions.IgnoreCase );
								return ( cmp >= 0 ) && ( cmpMax <= 0 );
							default: MyEnvironment.ShowDebugMsgBox(); return false;
						}
					} );
			}
			// Reached for None, Duplicate and EqualValue, which the public DoesMatch handles
			// before calling here.
			return false;
		}
	}

	public class MyGridFind
	{
		private MyList<MyGridColFindItem> listColFindItem;

		public MyGridFind( MyList<MyGridColFindItem> listColFindItem )
		{
			this.listColFindItem = listColFindItem;
		}

		/// <summary>
		/// Every item is evaluated for each row without stopping early, so every matching column
		/// gets marked. A None item marks every cell of its column. Marks left from earlier
		/// searches are not cleared here; ClearBackMarked on the row does that.
		/// </summary>
		public MyList<MyGridRowBase> Find( MyList<MyGridRowBase> listRow )
		{
			//single cells
			MyList<MyGridRowBase> listRowMarked = new MyList<MyGridRowBase>();
			foreach( MyGridRowBase row in listRow )
			{
				bool marked = false;
				foreach( MyGridColFindItem item in this.listColFindItem )
				{
					if( item.DoesMatch( row ) )
					{
						marked = true;
						row.SetCellBackMarked( item.col );
					}
				}
				if( marked )
				{
					listRowMarked.Add( row );
				}
			}
			return listRowMarked;
		}
	}
}
