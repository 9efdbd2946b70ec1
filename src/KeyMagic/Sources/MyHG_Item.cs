/*
 * Lays out and collects drawing data for one group in a grid, with key-suiting rows in area A and
 * a matrix of key-suiting rows against cylinder-suiting columns in area B. Assigning rectItem
 * recomputes every sub-rectangle from the shared state in m_data. The same assignment rebuilds the
 * lists of images, texts, lines, brush fills and per-row and per-column cell tuples, which the
 * read-only properties at the end expose. It also appends hit-test entries to m_dictHitInfo.
 * m_firstInView, m_lastInView, m_inView, the suiting lists and the scroll bar are read by the
 * setter, so they must be set before rectItem is assigned.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using static KeyMagic.Sources.DataBase.DbM;


namespace KeyMagic.Sources {
	public class MyHG_Item {
		/// <summary>
		/// Stores the group index, starts out of view with empty row, column and hit lists, and
		/// creates the vertical scroll bar; a group index of -1 is treated specially by
		/// IsOpensNoneHG.
		/// </summary>
		public MyHG_Item( MyHG_Data data, int hg ) {
			m_data = data;
			m_hg = hg;
			m_inView = false;
			m_list_KeySuiting = new MyList<MyGridRowBase>();
			m_list_CylSuiting = new MyList<MyGridRowBase>();
			m_dictHitInfo = new MyDictionary<HitPos, MyList<MyHitInfo>>();
			
			InitScrollBar();
		}

		public int m_hg;
		/// <summary>
		/// The group with index -1 gets extra matrix protection on its HG-type cylinder columns and
		/// on its count-HG cell.
		/// </summary>
		public bool IsOpensNoneHG => m_hg == -1;

		/// <summary>
		/// True only if every bit of mask is set in flag; with flag IsAlternate|IsFirstVisible,
		/// mask IsAlternate gives true, but mask IsAlternate|IsSetSF gives false.
		/// </summary>
		public static bool IsFlagSet( HG_ItemFlag flag, HG_ItemFlag mask ) { 
			return ( flag & mask ) == mask;
		}

		/// <summary>
		/// True if flag and mask share at least one bit, unlike IsFlagSet which needs all of them.
		/// </summary>
		public static bool IsAnyFlagSet( HG_ItemFlag flag, HG_ItemFlag mask ) { 
			return ( flag & mask ) != 0;
		}
		
		public int m_minHeight;
		public int m_maxHeight;
		public bool m_inView;
		/// <summary>
		/// m_firstInView gives the group a three-row title area with column headers; m_lastInView
		/// only changes the scroll bar height.
		/// </summary>
		public bool m_firstInView;
		public bool m_lastInView;
		public MyVScroll m_scrollBar;
		
		/// <summary>
		/// Derived by the rectItem setter; they stay Empty until rectItem is first assigned.
		/// </summary>
		private Rectangle m_rectItem = Rectangle.Empty;
		private Rectangle m_rectItemA = Rectangle.Empty;
		private Rectangle m_rectItemB = Rectangle.Empty;
		private Rectangle m_rectHorSplitter = Rectangle.Empty;
		private Rectangle m_rectScrollBar = Rectangle.Empty;
		private Rectangle m_rectTitleA = Rectangle.Empty;
		private Rectangle m_rectTitleB = Rectangle.Empty;

		public MyHG_Data m_data;
		public MyList<MyGridRowBase> m_list_KeySuiting;
		public MyList<MyGridRowBase> m_list_CylSuiting;
		public MyDictionary<HitPos, MyList<MyHitInfo>> m_dictHitInfo;

		public Rectangle m_rectVerSplitterCol1;
		public Rectangle m_rectVerSplitterCol1_FirstInView;
		public Rectangle m_rectVerSplitter;

		/// <summary>
		/// These draw lists are replaced with new instances on every rectItem assignment and stay
		/// null before the first one.
		/// </summary>
		private MyList<Tuple<Image, Rectangle>> m_listImage;
		private MyDictionary<HG_ItemTextType, MyList<Tuple<Font, string, TextFormatFlags, Rectangle>>> m_dictText;
		private MyDictionary<Color, MyList<Tuple<Point, Point>>> m_dictLine;
		/// <summary>
		/// Keyed by matrix column index; each list holds the title and cross-cell rectangles of
		/// that column across all built rows.
		/// </summary>
		private MyDictionary<int, MyList<Tuple<HG_ItemFlag, Rectangle>>> m_dictCylSuiting;
		/// <summary>
		/// Keyed by row index; each entry holds four tuples, one for area A and three for the B, C
		/// and D count cells.
		/// </summary>
		private MyDictionary<int, MyList<Tuple<HG_ItemFlag, Rectangle>>> m_dictKeySuiting;
		private MyDictionary<Color, MyList<Rectangle>> m_dictBrushTitle;
		private MyDictionary<Color, MyList<Rectangle>> m_dictBrushSplitter;
		
		
		/// <summary>
		/// Replaces m_scrollBar with a new instance, so any range set earlier by the rectItem
		/// setter is lost.
		/// </summary>
		public void InitScrollBar() {
			m_scrollBar = new MyVScroll() {
				p_Appearance = ScrollAppearance.NewLook
			};
		}
		
		/// <summary>
		/// The height is not kept here; it is read from and written to the shared state, keyed by
		/// the group index.
		/// </summary>
		public int Height {
			get => m_data.m_ctrlData.m_cache.m_locksysState.GetHeightOverviewHG( m_hg );
			set => m_data.m_ctrlData.m_cache.m_locksysState.SetHeightOverviewHG( m_hg, value );
		}

		/// <summary>
		/// Clamps an offset into the list range, or returns -1 for an empty list; with 5 rows, 7
		/// becomes 4 and -3 becomes 0.
		/// </summary>
		public int LimitKeySuitingOff( int keySuitingOff ) => m_list_KeySuiting.Count > 0 ? Math.Max( 0, Math.Min( keySuitingOff, m_list_KeySuiting.Count - 1 ) ) : -1;
		public int LimitCylSuitingOff( int cylSuitingOff ) => m_list_CylSuiting.Count > 0 ? Math.Max( 0, Math.Min( cylSuitingOff, m_list_CylSuiting.Count - 1 ) ) : -1;
		
		public string Desc => m_data.m_ctrlData.m_stu_yn.GetDescHG( m_hg );
		
		public bool Show => m_data.m_ctrlData.m_cache.m_locksysState.IsSelectedOverviewHG( m_data.m_ctrlData.m_stu_yn, m_hg );
		
		/// <summary>
		/// The setter does the whole layout; every assignment rebuilds all draw lists and adds new
		/// hit entries, even if the rectangle is unchanged.
		/// </summary>
		public Rectangle rectItem {
			get => m_rectItem;
			set {
				m_rectItem = value;

				// Title height: three rows for the first group (two header rows plus the group
				// row), otherwise one; with rowHeight 20 that is 60 or 20.
				int nY = m_firstInView ? 3 * MyHG_Data.rowHeight : MyHG_Data.rowHeight;
				// The scroll bar starts below the title; it gets one extra pixel of height unless
				// this is the last group in view.
				if( m_firstInView ) {
					m_rectScrollBar = new Rectangle( m_rectItem.Right - MyHG_Data.scrollBarWidth, m_rectItem.Top + nY, MyHG_Data.scrollBarWidth, m_rectItem.Height + ( m_lastInView ? 0 : 1 ) - nY );
				} else if( m_lastInView ) {
					m_rectScrollBar = new Rectangle( m_rectItem.Right - MyHG_Data.scrollBarWidth, m_rectItem.Top + nY, MyHG_Data.scrollBarWidth, m_rectItem.Height - nY );
				} else {
					m_rectScrollBar = new Rectangle( m_rectItem.Right - MyHG_Data.scrollBarWidth, m_rectItem.Top + nY, MyHG_Data.scrollBarWidth, m_rectItem.Height + 1 - nY );
				}

				// The horizontal scroll offset shifts area A and the first-column splitter left,
				// but not the main vertical splitter.
				int nScrollH = m_data.m_horScroll1.p_Current;
				int nCol1 = m_data.m_ctrlData.m_cache.m_locksysState.p_OverviewHG_Col1 - nScrollH;
				m_rectVerSplitterCol1_FirstInView = m_firstInView ? new Rectangle( nCol1, m_rectItem.Top + 1, MyHG_Data.splitterWidthSmall, 2 * MyHG_Data.rowHeight - 1 ) : Rectangle.Empty;
				m_rectVerSplitterCol1 = new Rectangle( nCol1, m_rectScrollBar.Top + 1, MyHG_Data.splitterWidthSmall, m_rectScrollBar.Height - 1 );
				m_rectVerSplitter = new Rectangle( m_data.m_ctrlData.m_cache.m_locksysState.p_OverviewHG_VerSplit, m_rectItem.Top + 1, MyHG_Data.splitterWidth, m_rectItem.Height );

				// The width grows by the scroll offset, so the right edge stays at the splitter;
				// with Left 0, offset 30 and splitter at 200, X is -28, width 228 and the right
				// edge is 200.
				m_rectItemA = new Rectangle( m_rectItem.Left + 2 - nScrollH, m_rectItem.Top + 1, m_rectVerSplitter.Left - m_rectItem.Left - 2 + nScrollH, m_rectItem.Height - 1 );
				m_rectItemB = new Rectangle( m_rectVerSplitter.Right, m_rectItemA.Top, m_rectItem.Width - m_rectVerSplitter.Right, m_rectItemA.Height );

				m_rectTitleA = new Rectangle( m_rectItemA.Left, m_rectItemA.Top, m_rectItemA.Width, nY );
				m_rectTitleB = new Rectangle( m_rectItemB.Left, m_rectItemB.Top, m_rectItemB.Width, nY );

				// Range is 0 to row count minus 1 with a page of at least one row; an A height of
				// 199 with a 20 px title and rowHeight 20 gives a page of 8.
				m_scrollBar.SetMinMax( 0, m_list_KeySuiting.Count - 1, 1, Math.Max( 1, ( m_rectItemA.Height - m_rectTitleA.Height ) / MyHG_Data.rowHeight ) );
				m_rectHorSplitter = new Rectangle( m_rectItem.Left, m_rectItem.Bottom, m_rectItem.Width, MyHG_Data.splitterWidth );
				
				//
				//	Splitters as HitInfo
				//
				Rectangle rect;
				rect = m_rectHorSplitter;
				// Hit areas are inflated by 4 px across the splitter so a thin splitter is easier
				// to grab; the setter only appends to m_dictHitInfo and never clears it.
				rect.Inflate( 0, 4 );
				m_dictHitInfo[HitPos.OnHorSplitter].Add( new MyHitInfo( HitPos.OnHorSplitter, rect, this ) );
				
				if( m_firstInView ) {
					rect = m_rectVerSplitterCol1_FirstInView;
					rect.Inflate( 4, 0 );
					m_dictHitInfo[HitPos.OnVerSplitterCol1].Add( new MyHitInfo( HitPos.OnVerSplitterCol1, rect, this ) );
				}
				
				rect = m_rectVerSplitterCol1;
				rect.Inflate( 4, 0 );
				m_dictHitInfo[HitPos.OnVerSplitterCol1].Add( new MyHitInfo( HitPos.OnVerSplitterCol1, rect, this ) );

				rect = m_rectVerSplitter;
				rect.Inflate( 4, 0 );
				m_dictHitInfo[HitPos.OnVerSplitter].Add( new MyHitInfo( HitPos.OnVerSplitter, rect, this ) );
				
				//
				//	Titles
				m_listImage = new MyList<Tuple<Image, Rectangle>>();
				// Only the Normal list is filled by this setter; the Dynamic list is created
				// empty.
				m_dictText = new MyDictionary<HG_ItemTextType, MyList<Tuple<Font, string, TextFormatFlags, Rectangle>>> {
					{ HG_ItemTextType.Normal, new MyList<Tuple<Font, string, TextFormatFlags, Rectangle>>() },
					{ HG_ItemTextType.Dynamic, new MyList<Tuple<Font, string, TextFormatFlags, Rectangle>>() }
				};
				
				//	First in view
				if( m_firstInView ) {
					// The second header row holds an icon and a field caption in each of the two
					// sub-columns of area A.
					int nY_Line1 = m_rectTitleA.Top + MyHG_Data.rowHeight;

					//	KeySuiting_Desc
					Rectangle rectImageA1 = new Rectangle( m_rectTitleA.Left + 4, nY_Line1, 16, 16 );
					m_listImage.Add( Tuple.Create( m_data.m_drawInfo.GetImage( ImgID.KeySuiting_16x16 ), rectImageA1 ));
					int nTextY = m_rectTitleA.Top + MyHG_Data.rowHeight - 2;
					m_dictText[ HG_ItemTextType.Normal ].Add( Tuple.Create( MyAppearance.Font_Segoe_10_Var_Small, MyRecMain_Suiting.Fld_KeySuiting_Desc.p_Text, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine, new Rectangle( rectImageA1.Right + 1, nTextY, m_rectVerSplitterCol1.Left - rectImageA1.Right, MyHG_Data.rowHeight - 1 ) ) );

					//	KeySuiting_Unique
					Rectangle rectImageB1 = new Rectangle( m_rectVerSplitterCol1.Right + 4, nY_Line1, 16, 16 );
					m_listImage.Add( Tuple.Create( m_data.m_drawInfo.GetImage( ImgID.KeySuiting_16x16 ), rectImageB1 ) );
					// rectTitleA is the property returning m_rectTitleA, so this width runs to the
					// right edge of title A.
					m_dictText[ HG_ItemTextType.Normal ].Add(Tuple.Create( MyAppearance.Font_Segoe_10_Var_Small, MyRecMain_Suiting.Fld_KeySuiting_Unique_VirtDisp.p_Text, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine, new Rectangle( rectImageB1.Right + 1, nTextY, rectTitleA.Right - ( rectImageB1.Right + 1 ), MyHG_Data.rowHeight - 1 ) ) );
				}

				//	Description of the group
				m_dictText[ HG_ItemTextType.Normal ].Add(Tuple.Create( MyAppearance.Font_Segoe_10_Var_Small, Desc, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine, new Rectangle( m_rectTitleA.Left, m_rectTitleA.Bottom - MyHG_Data.rowHeight - 1, m_rectTitleA.Width, MyHG_Data.rowHeight - 1 ) ) );

				// The first group fills only its third title row (the group row) with the title
				// colour; other groups fill their whole one-row titles.
				m_dictBrushTitle = new MyDictionary<Color, MyList<Rectangle>> { { m_data.m_drawInfo.cBackTitle, new MyList<Rectangle>() } };
				if( m_firstInView ) {
					Rectangle rectTitleAS = new Rectangle( m_rectTitleA.X, m_rectTitleA.Y + 2 * MyHG_Data.rowHeight, m_rectTitleA.Width, MyHG_Data.rowHeight );
					Rectangle rectTitleBS = new Rectangle( m_rectTitleB.X, m_rectTitleB.Y + 2 * MyHG_Data.rowHeight, m_rectTitleB.Width, MyHG_Data.rowHeight );
					m_dictBrushTitle[m_data.m_drawInfo.cBackTitle].AddRange( new [] { rectTitleAS, rectTitleBS } );
				} else {
					m_dictBrushTitle[m_data.m_drawInfo.cBackTitle].AddRange( new [] { m_rectTitleA, m_rectTitleB } );
				}
				m_dictBrushSplitter = new MyDictionary<Color, MyList<Rectangle>> { { m_data.m_drawInfo.cBackSplitter, new MyList<Rectangle>( new [] { m_rectHorSplitter, m_rectVerSplitterCol1, m_rectVerSplitter } )
					}
				};
				if(m_firstInView )
					m_dictBrushSplitter[ m_data.m_drawInfo.cBackSplitter ].Add( m_rectVerSplitterCol1_FirstInView );

				// Total column count that bounds the vertical border loop further down.
				int nBoarderAllYNC = (int) m_data.CntAllYNC;
				
				m_dictLine = new MyDictionary<Color, MyList<Tuple<Point, Point>>> {
						{ m_data.m_drawInfo.cBorderDark, new MyList<Tuple<Point, Point>>() },
						{ m_data.m_drawInfo.cBorderLight, new MyList<Tuple<Point, Point>>() }
				};

				m_dictCylSuiting = new MyDictionary<int, MyList<Tuple<HG_ItemFlag, Rectangle>>>();
				m_dictKeySuiting = new MyDictionary<int, MyList<Tuple<HG_ItemFlag, Rectangle>>>();

				//
				//	Add horizontal border lines
				//
				m_dictLine[m_data.m_drawInfo.cBorderDark].Add(Tuple.Create( new Point(m_rectItem.Left, 0), new Point( m_rectItem.Right, 0 ) ) );
				m_dictLine[m_data.m_drawInfo.cBorderDark].Add(Tuple.Create( new Point(m_rectTitleA.Left, m_rectTitleA.Bottom - 1), new Point( m_rectTitleA.Right, m_rectTitleA.Bottom - 1 ) ) );
				m_dictLine[m_data.m_drawInfo.cBorderDark].Add(Tuple.Create( new Point(m_rectTitleB.Left, m_rectTitleB.Bottom - 1), new Point( m_rectTitleB.Right, m_rectTitleB.Bottom - 1 ) ) );

				// Index of the first matrix column built; both the cross loop and the border loop
				// start from it.
				int nScrollV = m_data.m_horScroll2.p_Current;
				// Rows and cells are only built for groups that are in view.
				if( m_inView ) {
					//	Loop thru rows in display (Keying systems)
					int y = m_rectTitleA.Bottom + 1;
					
					// The row loop runs until y passes the item bottom, so rows past the end of
					// the list are still built with a null record and only produce out-of-range
					// hits.
					int iRow = m_scrollBar.p_Current;
					// Only the first cylinder suiting is used to test whether each row has cross
					// info set.
					MyRecMain_Suiting recCylSuiting = m_list_CylSuiting.Count > 0 ? (MyRecMain_Suiting) m_list_CylSuiting[ 0 ] : null;
					while( y < m_rectItem.Bottom ) {
						MyRecMain_Suiting recKeySuiting = iRow >= 0 && iRow < m_list_KeySuiting.Count ? (MyRecMain_Suiting) m_list_KeySuiting[iRow] : null;
						bool bFirstVisible = iRow == m_scrollBar.p_Current;
						bool bIsAlternate = iRow % 2 != 0;
						// A row is protected if the matrix is globally protected, the user may not
						// change it, or the record itself is protected.
						bool bIsProtected = recKeySuiting != null && ( m_data.m_ctrlData.m_cache.m_locksysState.p_Matrix_Protected || !MyPrivilege.p_CanChg_Matrix || DbM.IsProtected_Rec( recKeySuiting ) );
						bool bIsSetSF = recKeySuiting != null && recCylSuiting != null && MyStu.GetCrossInfo( RecFlag.None, null, null, recCylSuiting, recKeySuiting ) != null;
						// Clips the last partial row; with bottom 300, y 290 and rowHeight 20 the
						// height is 11.
						int nHeightMax = Math.Min( m_rectItem.Bottom - y + 1, MyHG_Data.rowHeight );
						
						HG_ItemFlag flag = HG_ItemFlag.None;
						if( bIsAlternate )    flag |= HG_ItemFlag.IsAlternate;
						if( bFirstVisible )   flag |= HG_ItemFlag.IsFirstVisible;
						HG_ItemFlag flagSF = bIsSetSF ? flag | HG_ItemFlag.IsSetSF : flag;

						Tuple<HG_ItemFlag, Rectangle> tuple;
						tuple = Tuple.Create( flag, new Rectangle( m_rectItemA.Left, y - 1, m_rectItemA.Width, nHeightMax ) );
						
						// B and C are 20 px per count; C is also protected for the -1 group when
						// the row has a record, and D fills the rest up to the scroll bar.
						HG_ItemFlag flagB = flagSF | ( bIsProtected ? HG_ItemFlag.IsProtectedMatrix : HG_ItemFlag.None );
						Tuple<HG_ItemFlag, Rectangle> tupleB_CntYNC = Tuple.Create( flagB, new Rectangle( m_rectItemB.Left, y - 1, (int) m_data.CntYNC_GHS * 20, nHeightMax ) );

						HG_ItemFlag flagC = flagSF | ( ( bIsProtected || IsOpensNoneHG && recKeySuiting != null ) ? HG_ItemFlag.IsProtectedMatrix : HG_ItemFlag.None );
						Tuple<HG_ItemFlag, Rectangle> tupleC_CntHG = Tuple.Create( flagC, new Rectangle( tupleB_CntYNC.Item2.Right, y - 1, (int) m_data.CntYNC_HG * 20, nHeightMax ) );

						Tuple<HG_ItemFlag, Rectangle> tupleD_CntOOU = Tuple.Create( flag, new Rectangle( tupleC_CntHG.Item2.Right, y - 1, m_rectScrollBar.Left - tupleC_CntHG.Item2.Right, nHeightMax ) );
						
						// TryAdd keeps the first tuples if the same row index comes up again.
						m_dictKeySuiting.TryAdd( iRow, new MyList<Tuple<HG_ItemFlag, Rectangle>> { tuple, tupleB_CntYNC, tupleC_CntHG, tupleD_CntOOU } );
						m_dictHitInfo[HitPos.OnKeySuiting].Add( new MyHitInfo( HitPos.OnKeySuiting, new Rectangle( m_rectItemA.Left, y - 1, m_rectItemA.Width, nHeightMax ), this, iRow, -1 ) );

						//	Cell 0: Disc string + unique serial # (Keying system)
						if( recKeySuiting != null ) {
							// Description text runs from area A left up to the first-column
							// splitter; the serial text follows the key image.
							m_dictText[HG_ItemTextType.Normal].Add( Tuple.Create( MyAppearance.Font_Segoe_10_Var_Small, recKeySuiting.GetCellInfo( MyRecMain_Suiting.Fld_KeySuiting_Desc ).m_Text1, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine, new Rectangle( m_rectItemA.Left, y - 2, m_rectVerSplitterCol1.Left, nHeightMax ) ) );
							Image image = m_data.m_drawInfo.GetImage( MyStu_YN.m_ImgID_Key_Free );
							Rectangle rectImage = new Rectangle( m_rectVerSplitterCol1.Right + 2, y, image.Width, nHeightMax - 2 );

							m_listImage.Add( Tuple.Create( m_data.m_drawInfo.GetImage( MyStu_YN.m_ImgID_Key_Free ), rectImage ) );
							m_dictText[HG_ItemTextType.Normal].Add( Tuple.Create( MyAppearance.Font_Cons_10, recKeySuiting.GetCellInfo( MyRecMain_Suiting.Fld_KeySuiting_Unique_VirtDisp ).m_Text1, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine, new Rectangle( rectImage.Right + 2, y, rectTitleA.Right - ( rectImage.Right + 2 ), nHeightMax ) ) );
						}

						//	Draw matrix data (cells with crosses)
						int x = m_rectItemB.Left;
						// Columns step by rowHeight plus 1 px from area B left until the scroll
						// bar; each cross cell is 19 px wide and clipped to the item bottom.
						int iCol = nScrollV;
						while( x < m_rectScrollBar.Left ) {
							MyRecMain_Suiting recCyl = iCol >= 0 && iCol < m_list_CylSuiting.Count ? (MyRecMain_Suiting) m_list_CylSuiting[iCol] : null;
							// In the -1 group, HG-type cylinder columns are flagged and their
							// crosses protected.
							bool bIsHG = recCyl != null && IsOpensNoneHG && recCyl.p_ObjType == StuObjType.Cyl_Stu_YN_HG;

							HG_ItemFlag flag1 = bIsProtected || bIsHG ? HG_ItemFlag.IsProtectedMatrix : HG_ItemFlag.None;
							HG_ItemFlag flag2 = bIsHG ? HG_ItemFlag.IsHG_Col : HG_ItemFlag.None;

							int vFrom = y - 1;
							int vTo = vFrom + Math.Min( m_rectItem.Bottom - vFrom, 19 );
							Rectangle rectCross = new Rectangle( x, vFrom, 19, vTo - vFrom );

							// Column lists are created on first use and then collect the cells of
							// every row built.
							if( !m_dictCylSuiting.TryGetValue(iCol, out MyList<Tuple<HG_ItemFlag, Rectangle>> list ) ) {
								list = new MyList<Tuple<HG_ItemFlag, Rectangle>>();
								m_dictCylSuiting.Add( iCol, list );
							}
							
							// Column titles and their hit areas are added once, on the first
							// visible row; the extra two-row header only for the first group.
							if( bFirstVisible ) {
								if( m_firstInView ) {
									Rectangle rectTitle_NC = new Rectangle( x, m_rectTitleB.Top, MyHG_Data.rowHeight, 2 * MyHG_Data.rowHeight );
									list.Add( Tuple.Create( HG_ItemFlag.IsTitleAreaFirst | flag2, rectTitle_NC ) );
									m_dictHitInfo[HitPos.OnCylSuiting].Add( new MyHitInfo( HitPos.OnCylSuiting, rectTitle_NC, this, -1, iCol ) );
								}
								
								Rectangle rectTitle = new Rectangle( x, m_rectTitleB.Bottom - MyHG_Data.rowHeight, MyHG_Data.rowHeight, MyHG_Data.rowHeight );
								list.Add( Tuple.Create( HG_ItemFlag.IsTitleArea | flag2, rectTitle ) );
								m_dictHitInfo[HitPos.OnCylSuiting].Add( new MyHitInfo( HitPos.OnCylSuiting, rectTitle, this, -1, iCol ) );
							}
							
							Tuple<HG_ItemFlag, Rectangle> tupleCross = Tuple.Create( flag | HG_ItemFlag.IsCrossArea | flag1 | flag2, rectCross );
							
							list.Add( tupleCross );
							if( recKeySuiting != null && recCyl != null ) {
								m_dictHitInfo[HitPos.OnCross].Add( new MyHitInfo( HitPos.OnCross, rectCross, this, iRow, iCol ) );
								MxCrossInfo crossInfo = MyStu.GetCrossInfo( RecFlag.None, null, null, recCyl, recKeySuiting );
								// Pending cross info wins when present (set only if valid and
								// set); otherwise the matrix decides.
								bool bIsSet = crossInfo == null ? m_data.m_matrix.Cross_IsSet( recCyl, recKeySuiting ) : crossInfo.p_IsValid && crossInfo.p_IsSet;
								bool bIsChg = m_data.m_hashCrossesChg.Contains( Tuple.Create( recCyl, recKeySuiting ) );
								
								// A cross image is drawn when the cross is set, changed or both,
								// chosen from both flags and moved 1 px left and 1 px up in
								// height.
								if( bIsSet || bIsChg ) {
									Rectangle rectCrossImage = rectCross;
									rectCrossImage.Height -= 1;
									rectCrossImage.X -= 1;
									m_listImage.Add( Tuple.Create( m_data.m_drawInfo.GetImage( bIsSet, bIsChg ), rectCrossImage ) );
								}
							} else {
								// Cells with no key or no cylinder record still get a hit entry so
								// clicks there can be told apart.
								m_dictHitInfo[HitPos.OnCrossOutOfRange].Add( new MyHitInfo( HitPos.OnCrossOutOfRange, rectCross, this, iRow, iCol ) );
							}

							x += MyHG_Data.rowHeight + 1;
							iCol++;
						}
						
						y += MyHG_Data.rowHeight;
						iRow++;
					}
				}

				//	First in view: separator line below title bar
				if( m_firstInView ) {
					// Dark line at the bottom of the two-row header, spanning both title areas.
					int nYLineA = m_rectTitleA.Top + 2 * MyHG_Data.rowHeight - 1;
					m_dictLine[m_data.m_drawInfo.cBorderDark].Add(Tuple.Create( new Point( m_rectTitleA.Left, nYLineA ), new Point( m_rectTitleB.Right, nYLineA ) ) );
				}
				
				//
				//	Add vertical border lines
				//
				int nCol = 0;
				// Draws a line at each column's right edge for every column from the first visible
				// one to the total count, regardless of the visible width.
				for( int iCol = nScrollV; iCol < nBoarderAllYNC; iCol++ ) {
					// The first Cnt_YNC columns are YN columns and the rest HG columns, with
					// numbering restarting; with Cnt_YNC 5, index 4 shows "05" and index 6 shows
					// "02".
					bool bIsYN = iCol < (int) m_data.m_ctrlData.m_stu_yn.Cnt_YNC;
					bool bIsLast = iCol == m_data.CntAllYNC - 1;

					// Right edge of the column; with title B left at 300 and rowHeight 20, column
					// 0 gives 320 and column 1 gives 341.
					int x = m_rectTitleB.Left + ( nCol + 1 ) * ( MyHG_Data.rowHeight + 1 ) - 1;
					// Only the last column gets the dark border; the others are light.
					Color cBorder = bIsLast ? m_data.m_drawInfo.cBorderDark : m_data.m_drawInfo.cBorderLight;
					m_dictLine[cBorder].Add( Tuple.Create( new Point(x, m_rectTitleB.Bottom), new Point( x, m_rectItem.Bottom - 1 ) ) );
					
					// The first group also gets a header line, a two-digit number and an icon per
					// column, placed left of that column's border.
					if( m_firstInView ) {
						m_dictLine[cBorder].Add( Tuple.Create( new Point(x, m_rectTitleB.Top), new Point( x, m_rectTitleB.Bottom - MyHG_Data.rowHeight - 1 ) ) );

						Image image = m_data.m_drawInfo.GetImage( bIsYN ? MyStu_YN.m_ImgID_Cyl_YN : MyStu_YN.m_ImgID_Cyl_YN_HG );
						int nNum = bIsYN ? iCol + 1 : iCol - (int) m_data.m_ctrlData.m_stu_yn.Cnt_YNC + 1;
						int xText = x - MyHG_Data.rowHeight - 1;
						m_dictText[HG_ItemTextType.Normal].Add( Tuple.Create( MyAppearance.Font_Cons_9, nNum.ToString( "D2" ), TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine, new Rectangle( xText, m_rectTitleA.Top + 2, MyHG_Data.rowHeight + 1, MyHG_Data.rowHeight + 1 ) ) );
						
						int xImage = xText + 3;
						m_listImage.Add( Tuple.Create( image, new Rectangle( xImage, m_rectTitleA.Top + MyHG_Data.rowHeight - 1, MyHG_Data.rowHeight + 1, MyHG_Data.rowHeight + 1 ) ) );
					}

					nCol++;
				}
			}
		}
		
		/// <summary>
		/// Return the collections built by the last rectItem assignment, or null before it.
		/// </summary>
		public MyList<Tuple<Image, Rectangle>> listImage       => m_listImage;
		public MyDictionary<HG_ItemTextType, MyList<Tuple<Font, string, TextFormatFlags, Rectangle>>> dictText => m_dictText;
		public MyDictionary<Color, MyList<Tuple<Point, Point>>> dictLine => m_dictLine;
		public MyDictionary<int, MyList<Tuple<HG_ItemFlag, Rectangle>>> dictCylSuiting => m_dictCylSuiting;
		public MyDictionary<int, MyList<Tuple<HG_ItemFlag, Rectangle>>> dictKeySuiting => m_dictKeySuiting;
		public MyDictionary<Color, MyList<Rectangle>> dictBrushTitle          => m_dictBrushTitle;
		public MyDictionary<Color, MyList<Rectangle>> dictBrushSplitter       => m_dictBrushSplitter;

		public Rectangle rectItemA	 => m_rectItemA;
		public Rectangle rectItemB	 => m_rectItemB;
		public Rectangle rectHorSplitter => m_rectHorSplitter;
		public Rectangle rectScrollBar => m_rectScrollBar;
		public Rectangle rectTitleA	 => m_rectTitleA;
		public Rectangle rectTitleB	 => m_rectTitleB;
	}
}
