/*
 * Builds an editable view of one user template, keyed per module table, and writes it back. The
 * constructor calls Load. For each module in p_ModuleDict, Load adds an entry to all six
 * dictionaries and then fills sort, consolidation and field-list grids for the list types that
 * table allows. Tree_AddNodes builds a settings tree whose nodes carry references to these
 * objects. The static Tree_New and Tree_Del handlers keep the favorites lists in step with the
 * tree. Save copies the sort, consolidation and second-grid contents back into p_Template_User.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.UserControls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;


namespace KeyMagic.Sources
{
	public class MyDlgData_User_Template
	{
		public MyCont_User_Template p_Template_User { get; set; }
		/// <summary>
		/// Maps table to list type to the first grid (comparer, combo list). p_ListDict2 holds the
		/// matching second grids, and Save writes those back.
		/// </summary>
		public Dictionary<MyTblMain_Module, Dictionary<MyListType, MyGridData>> p_ListDict1 { get; set; }
		public Dictionary<MyTblMain_Module, Dictionary<MyListType, MyGridData>> p_ListDict2 { get; set; }
		public Dictionary<MyTblMain_Module, MyDlgData_SettSort> p_SortActiveDict { get; set; }
		public Dictionary<MyTblMain_Module, MyList<MyDlgData_SettSort>> p_SortFavoriteDict { get; set; }
		public Dictionary<MyTblMain_Module, MyDlgData_Cons> p_ConsolidateActiveDict { get; set; }
		public Dictionary<MyTblMain_Module, MyList<MyDlgData_Cons>> p_ConsolidateFavoriteDict { get; set; }
		/// <summary>
		/// One culture object is shared by every Init call in Load and by favorites created later
		/// from the tree.
		/// </summary>
		public MyTempCulture p_TempCult = new MyTempCulture(MyCultureInfos.Current);
		/// <summary>
		/// Sets the order of a table's child nodes in Tree_AddNodes. Every entry needs a case in
		/// that switch, or its default throws. Favorites, Con and ConFld nodes are nested under
		/// these and are not listed here.
		/// </summary>
		private MyListType[] m_ListTypes = { MyListType.SortActive, MyListType.Grid, MyListType.Main, MyListType.KeyLink, MyListType.Matrix, MyListType.ConsolidateActive };

		public MyDlgData_User_Template( MyCont_User_Template Template )
		{
			p_Template_User = Template;
			p_ListDict1 = new Dictionary<MyTblMain_Module, Dictionary<MyListType, MyGridData>>();
			p_ListDict2 = new Dictionary<MyTblMain_Module, Dictionary<MyListType, MyGridData>>();
			p_SortActiveDict = new Dictionary<MyTblMain_Module, MyDlgData_SettSort>();
			p_SortFavoriteDict = new Dictionary<MyTblMain_Module, MyList<MyDlgData_SettSort>>();
			p_ConsolidateActiveDict = new Dictionary<MyTblMain_Module, MyDlgData_Cons>();
			p_ConsolidateFavoriteDict = new Dictionary<MyTblMain_Module, MyList<MyDlgData_Cons>>();

			Load();
		}

		public void Load()
		{
			// Column sets. Set 1 is the first grid of every field list, and set 2 is the default
			// second grid. Sets 3, 4 and 5 add the fixed-field column for Main, ConFld and KeyLink
			// when the relevant mask says so. Sets 6 and 7 serve the Con list.
			FldID_Main[] rgTblOnly1 = new[] { FldID_Main.NoTbl_Fld_NotActive, FldID_Main.NoTbl_Tbl };
			FldID_Main[] rgTblOnly2 = new[] { FldID_Main.NoTbl_Fld_Active, FldID_Main.NoTbl_Tbl };
			FldID_Main[] rgTblOnly3 = new[] { FldID_Main.NoTbl_Fld_Active, FldID_Main.NoTbl_Fld_FixMain, FldID_Main.NoTbl_Tbl };
			FldID_Main[] rgTblOnly4 = new[] { FldID_Main.NoTbl_Fld_Active, FldID_Main.NoTbl_Fld_FixCon, FldID_Main.NoTbl_Tbl };
			FldID_Main[] rgTblOnly5 = new[] { FldID_Main.NoTbl_Fld_Active, FldID_Main.NoTbl_Fld_FixKeyLink, FldID_Main.NoTbl_Tbl };
			FldID_Main[] rgTblOnly6 = new[] { FldID_Main.NoTbl_Tbl_NotActive };
			FldID_Main[] rgTblOnly7 = new[] { FldID_Main.NoTbl_Tbl_Active };

			foreach (KeyValuePair<TblID_Main, MyCont_Module> Module in p_Template_User.p_ModuleDict)
			{
				MyTblMain_Module Tbl = MyTblMain_Module.Get(Module.Key);
				MyCont_Module ModuleVal = Module.Value;
				IComparer<MyGridRowBase> Comparer = MyGridRow_Fld.NewComparer( Tbl );
				Dictionary<MyListType, MyGridData> Dict1 = new Dictionary<MyListType, MyGridData>();
				Dictionary<MyListType, MyGridData> Dict2 = new Dictionary<MyListType, MyGridData>();
				MyDlgData_SettSort SortActive = new MyDlgData_SettSort();
				MyList<MyDlgData_SettSort> SortFavorite = new MyList<MyDlgData_SettSort>();
				MyDlgData_Cons ConsolidateActive = new MyDlgData_Cons();
				MyList<MyDlgData_Cons> ConsolidateFavorite = new MyList<MyDlgData_Cons>();

				// Every table gets an entry in all six dictionaries, even for list types it does
				// not allow, so Save and Tree_AddNodes can index by table. Objects for disallowed
				// types keep their null grids.
				p_ListDict1.Add( Tbl, Dict1 );
				p_ListDict2.Add( Tbl, Dict2 );
				p_SortActiveDict.Add( Tbl, SortActive );
				p_SortFavoriteDict.Add( Tbl, SortFavorite );
				p_ConsolidateActiveDict.Add( Tbl, ConsolidateActive );
				p_ConsolidateFavoriteDict.Add( Tbl, ConsolidateFavorite );

				// This guard matters for Save: an un-Init'd SortActive has null p_GridData2, which
				// is why Save repeats the same IsListTypePossible check before converting it.
				if ( Tbl.IsListTypePossible( MyListType.SortActive ) )
				{
					SortActive.Init( MyListType.SortActive, Tbl, p_TempCult, ModuleVal.p_Sort_Active);
				}

				if ( Tbl.IsListTypePossible( MyListType.SortFavorite ) )
				{
					foreach ( MyCont_Sort Sort in ModuleVal.p_List_Sort_Favorite )
					{
						MyDlgData_SettSort DlgData_SettSort = new MyDlgData_SettSort();
						DlgData_SettSort.Init( MyListType.SortFavorite, Tbl, p_TempCult, Sort );
						SortFavorite.Add( DlgData_SettSort );
					}
				}

				if ( Tbl.IsListTypePossible( MyListType.ConsolidateActive ) )
				{
					ConsolidateActive.Init( MyListType.ConsolidateActive, Tbl, p_TempCult, ModuleVal.p_Cons_Active );
				}

				if ( Tbl.IsListTypePossible( MyListType.ConsolidateFavorite ) )
				{
					foreach ( MyCont_Cons Cons in ModuleVal.p_List_Cons_Favorite )
					{
						MyDlgData_Cons DlgData_Cons = new MyDlgData_Cons();
						DlgData_Cons.Init( MyListType.ConsolidateFavorite, Tbl, p_TempCult, Cons );
						ConsolidateFavorite.Add( DlgData_Cons );
					}
				}

				// SortActive, SortFavorite, ConsolidateActive and ConsolidateFavorite are handled
				// above. Only these eight field-list types get grid pairs in Dict1 and Dict2.
				foreach ( MyListType ListType in new[] { MyListType.Main, MyListType.KeyLink, MyListType.ConFld1, MyListType.ConFld2, MyListType.ConFld3, MyListType.Con, MyListType.Grid, MyListType.Matrix } )
				{
					if ( Tbl.IsListTypePossible( ListType ) )
					{
						MyList<MyGridRowBase> Rows2;
						MyList<MyGridRowBase> Rows1;
						MyGridRow_Fld.NewGridRow_List( ModuleVal.GetList( ListType ), ListType, Tbl, p_TempCult, out Rows1, out Rows2 );

						FldID_Main[] rgCol1, rgCol2;
						// Example: for Main on a table with p_HasFixFldInMainMask, the second grid
						// shows Active, FixMain and Tbl columns; without the flag it shows only
						// Active and Tbl. The ConFld cases test the mask of the linked table from
						// ListType2ConTbl, not this table's mask.
						switch ( ListType )
						{
							case MyListType.Con:
								rgCol1 = rgTblOnly6;
								rgCol2 = rgTblOnly7;
								break;
							case MyListType.Main:
								rgCol1 = rgTblOnly1;
								if ( Tbl.p_HasFixFldInMainMask )
								{
									rgCol2 = rgTblOnly3;
								}
								else
								{
									rgCol2 = rgTblOnly2;
								}
								break;
							case MyListType.KeyLink:
								rgCol1 = rgTblOnly1;
								if ( Tbl.p_HasFixFldInKeyLinkMask )
								{
									rgCol2 = rgTblOnly5;
								}
								else
								{
									rgCol2 = rgTblOnly2;
								}
								break;
							case MyListType.ConFld1:
							case MyListType.ConFld2:
							case MyListType.ConFld3:
								MyTblMain ConTbl = Tbl.ListType2ConTbl( ListType );
								rgCol1 = rgTblOnly1;
								if ( ConTbl.p_HasFixFldInConMask )
								{
									rgCol2 = rgTblOnly4;
								}
								else
								{
									rgCol2 = rgTblOnly2;
								}
								break;
							case MyListType.Grid:
								rgCol1 = rgTblOnly1;
								rgCol2 = rgTblOnly2;
								break;
							default:
								rgCol1 = rgTblOnly1;
								rgCol2 = rgTblOnly2;
								break;
						}

						// One comparer is created per table and shared by all of that table's
						// first grids.
						Dict1.Add( ListType, new MyGridData( Rows1, MyGridCol_Main.NewGridCol_List( rgCol1 ), Comparer 
							, GridDataInitFlag.ComboBoxList | GridDataInitFlag.BitArray ) );
						Dict2.Add( ListType, new MyGridData( Rows2, MyGridCol_Main.NewGridCol_List( rgCol2 ), null 
							, GridDataInitFlag.BitArray ) );
					}
				}
			}
		}

		/// <summary>
		/// Runs in this order: active sorts, sort favorites, active consolidations, consolidation
		/// favorites, then field lists. Each favorites list and each field list in the template is
		/// cleared and refilled, so entries removed in the dialog disappear. A favorites list whose
		/// type the table does not allow is left empty after this.
		/// </summary>
		public void Save()
		{
			foreach ( KeyValuePair<MyTblMain_Module, MyDlgData_SettSort> Item in p_SortActiveDict )
			{
				if ( Item.Key.IsListTypePossible( MyListType.SortActive ) )
				{
					p_Template_User.p_ModuleDict[ Item.Key.p_TblID ].p_Sort_Active = Item.Value.ConvertToSortData();
				}
			}
			foreach ( KeyValuePair<MyTblMain_Module, MyList<MyDlgData_SettSort>> Item in p_SortFavoriteDict )
			{
				p_Template_User.p_ModuleDict[ Item.Key.p_TblID ].p_List_Sort_Favorite.Clear();
				foreach ( MyDlgData_SettSort DlgData_SettSort in Item.Value )
				{
					p_Template_User.p_ModuleDict[ Item.Key.p_TblID ].p_List_Sort_Favorite.Add( DlgData_SettSort.ConvertToSortData() );
				}
			}
			foreach ( KeyValuePair<MyTblMain_Module, MyDlgData_Cons> Item in p_ConsolidateActiveDict )
			{
				if ( Item.Key.IsListTypePossible( MyListType.ConsolidateActive ) )
				{
					p_Template_User.p_ModuleDict[ Item.Key.p_TblID ].p_Cons_Active = Item.Value.ConvertToConsolidateData();
				}
			}
			foreach ( KeyValuePair<MyTblMain_Module, MyList<MyDlgData_Cons>> Item in p_ConsolidateFavoriteDict )
			{
				p_Template_User.p_ModuleDict[ Item.Key.p_TblID ].p_List_Cons_Favorite.Clear();
				foreach ( MyDlgData_Cons DlgData_Cons in Item.Value )
				{
					p_Template_User.p_ModuleDict[ Item.Key.p_TblID ].p_List_Cons_Favorite.Add( DlgData_Cons.ConvertToConsolidateData() );
				}
			}
			foreach ( KeyValuePair<MyTblMain_Module, Dictionary<MyListType, MyGridData>> KeyValue in p_ListDict2 )
			{
				foreach ( KeyValuePair<MyListType, MyGridData> KeyValue2 in KeyValue.Value )
				{
					// GetList returns a non-generic IList. The rows' p_Data objects are added in
					// p_Rows order.
					IList ListTarget = p_Template_User.p_ModuleDict[ KeyValue.Key.p_TblID ].GetList( KeyValue2.Key );
					ListTarget.Clear();
					foreach (MyGridRowBase RowBase in KeyValue2.Value.p_Rows)
					{
						ListTarget.Add( RowBase.p_Data );
					}
				}
			}
		}

		/// <summary>
		/// Adds a parent node, then one node per main table in MyTblMain.Sort order, each with
		/// children in m_ListTypes order. Last comes a key-assignment node, placed beside the
		/// parent under ParentNodes. Tables come from MyTblMain.p_TblList_Main, not from the
		/// dictionaries. A table that Load did not add makes p_SortActiveDict[Tbl] or
		/// p_ConsolidateFavoriteDict[Tbl] throw KeyNotFoundException.
		/// </summary>
		public void Tree_AddNodes( TreeView TreeView, TreeNodeCollection ParentNodes, MyRecMain_User User )
		{
			TreeNode NodeParent = MyUserControl.CreateAndAddTreeNodes( TreeView, ParentNodes, LayoutID.Sett_Mod_Parent, User );

			foreach ( MyTblMain_Module Tbl in MyTblMain.Sort( MyTblMain.p_TblList_Main ) )
			{
				TreeNode NodeTbl = MyUserControl.CreateAndAddTreeNodes( TreeView, NodeParent.Nodes, LayoutID.Sett_Mod, Tbl, User );

				foreach ( MyListType ListType in m_ListTypes )
				{
					if ( Tbl.IsListTypePossible( ListType ) )
					{
						switch ( ListType )
						{
							case MyListType.SortActive:
								// Each favorite becomes a child of the active-sort node, and
								// Tree_NewSortFavorite relies on this when it finds the parent.
								TreeNode Node = MyUserControl.CreateAndAddTreeNodes( TreeView, NodeTbl.Nodes, LayoutID.Sett_SortActive, this, p_SortActiveDict[ Tbl ], Tbl, MyListType.SortActive, User );
								foreach ( MyDlgData_SettSort SingleSortFavorite in p_SortFavoriteDict[ Tbl ] )
								{
									MyUserControl.CreateAndAddTreeNodes( TreeView, Node.Nodes, LayoutID.Sett_SortFavorite, this, SingleSortFavorite, Tbl, MyListType.SortFavorite, User );
								}
								break;
							case MyListType.ConsolidateActive:
								TreeNode Node3 = MyUserControl.CreateAndAddTreeNodes( TreeView, NodeTbl.Nodes, LayoutID.Sett_ConsolidateActive, this, p_ConsolidateActiveDict[ Tbl ], Tbl, MyListType.ConsolidateActive, User );
								foreach ( MyDlgData_Cons SingleConsData in p_ConsolidateFavoriteDict[ Tbl ] )
								{
									MyUserControl.CreateAndAddTreeNodes( TreeView, Node3.Nodes, LayoutID.Sett_ConsolidateFavorite, this, SingleConsData, Tbl, MyListType.ConsolidateFavorite, User );
								}
								break;
							case MyListType.Grid:
								MyUserControl.CreateAndAddTreeNodes( TreeView, NodeTbl.Nodes, LayoutID.Sett_Grid, this, Tbl, MyListType.Grid, User );
								break;
							case MyListType.KeyLink:
								MyUserControl.CreateAndAddTreeNodes( TreeView, NodeTbl.Nodes, LayoutID.Sett_KeyLink, this, Tbl, MyListType.KeyLink, User );
								break;
							case MyListType.Main:
								TreeNode Node4 = MyUserControl.CreateAndAddTreeNodes( TreeView, NodeTbl.Nodes, LayoutID.Sett_Main, this, Tbl, MyListType.Main, User );
								// The Con node goes under the Main node. Each Con field whose
								// p_ConFldListType is not Default adds a sibling node whose layout
								// comes from ConFldListType2LayID. The using block disposes the
								// field list returned by GetListAll.
								if ( Tbl.IsListTypePossible( MyListType.Con ) )
								{
									MyUserControl.CreateAndAddTreeNodes( TreeView, Node4.Nodes, LayoutID.Sett_Main_Con, this, Tbl, MyListType.Con, User );
									using (MyList<MyFldMain> Flds = Tbl.GetListAll<MyFldMain>(MyListType.Con))
									{
										foreach (MyFldMain Fld in Flds)
										{
											MyListType ConListType = Fld.p_ConFldListType;
											if ( ConListType != MyListType.Default )
											{
												MyUserControl.CreateAndAddTreeNodes( TreeView, Node4.Nodes, MyTblMain_Module.ConFldListType2LayID( ConListType ), this, Tbl, ConListType, User );
											}
										}
									}
								}
								break;
							case MyListType.Matrix:
								MyUserControl.CreateAndAddTreeNodes( TreeView, NodeTbl.Nodes, LayoutID.Sett_Matrix, this, Tbl, MyListType.Matrix, User );
								break;
							default:
								throw new Exception();
						}
					}
				}
			}

			MyUserControl.CreateAndAddTreeNodes( TreeView, ParentNodes, LayoutID.SettProj_AssignementOfKeys, User, this );
		}

		/// <summary>
		/// Seeds a new favorite from the MyDlgData_SettSort found in the layout: the active sort
		/// when called from its node, or the selected favorite when called from a favorite node. It
		/// does this by converting that object to MyCont_Sort and running Init on the result. It
		/// assumes the selected tree node belongs to that layout.
		/// </summary>
		public static void Tree_NewSortFavorite( MyCtrl_Tree TreeCtrl, MyLayout Lay )
		{
			MyTblMain_Module Tbl = Lay.FindParam<MyTblMain_Module>();
			MyDlgData_SettSort SortActive = Lay.FindParam<MyDlgData_SettSort>();
			MyDlgData_User_Template DlgData = Lay.FindParam<MyDlgData_User_Template>();
			MyRecMain_User User = Lay.FindParam<MyRecMain_User>();

			MyDlgData_SettSort NewSortFavorite = new MyDlgData_SettSort();
			NewSortFavorite.Init( MyListType.SortFavorite, Tbl, DlgData.p_TempCult, SortActive.ConvertToSortData() );
			TreeNode Parent;
			switch ( Lay.p_ID )
			{
				case LayoutID.Sett_SortActive:
					Parent = TreeCtrl.p_TreeView.SelectedNode;
					break;
				// A favorite's parent is the active-sort node, so favorites stay one level deep
				// under it.
				case LayoutID.Sett_SortFavorite:
					Parent = TreeCtrl.p_TreeView.SelectedNode.Parent;
					break;
				default:
					throw new Exception();
			}
			// The new favorite is added to the dictionary list and then to the tree. BeginUpdate
			// and EndUpdate suppress repainting while the new node is inserted and selected.
			DlgData.p_SortFavoriteDict[ Tbl ].Add( NewSortFavorite );
			TreeCtrl.p_TreeView.BeginUpdate();
			TreeCtrl.p_TreeView.SelectedNode = MyUserControl.CreateAndAddTreeNodes( TreeCtrl.p_TreeView, Parent.Nodes, LayoutID.Sett_SortFavorite, DlgData, NewSortFavorite, Tbl, MyListType.SortFavorite, User );
			TreeCtrl.p_TreeView.EndUpdate();
			TreeCtrl.p_TreeView.Update();
		}

		/// <summary>
		/// Mirrors Tree_NewSortFavorite for consolidation: it copies the consolidation data from
		/// the layout and attaches the new node under the active-consolidation node.
		/// </summary>
		public static void Tree_NewConsolidateFavorite( MyCtrl_Tree TreeCtrl, MyLayout Lay )
		{
			MyTblMain_Module Tbl = Lay.FindParam<MyTblMain_Module>();
			MyDlgData_Cons ConsolidateActive = Lay.FindParam<MyDlgData_Cons>();
			MyDlgData_User_Template DlgData = Lay.FindParam<MyDlgData_User_Template>();
			MyRecMain_User User = Lay.FindParam<MyRecMain_User>();

			MyDlgData_Cons NewConsolidateFavorite = new MyDlgData_Cons();
			NewConsolidateFavorite.Init( MyListType.ConsolidateFavorite, Tbl, DlgData.p_TempCult, ConsolidateActive.ConvertToConsolidateData() );
			TreeNode Parent;
			switch ( Lay.p_ID )
			{
				case LayoutID.Sett_ConsolidateActive:
					Parent = TreeCtrl.p_TreeView.SelectedNode;
					break;
				case LayoutID.Sett_ConsolidateFavorite:
					Parent = TreeCtrl.p_TreeView.SelectedNode.Parent;
					break;
				default:
					throw new Exception();
			}
			DlgData.p_ConsolidateFavoriteDict[ Tbl ].Add( NewConsolidateFavorite );
			TreeCtrl.p_TreeView.BeginUpdate();
			TreeCtrl.p_TreeView.SelectedNode = MyUserControl.CreateAndAddTreeNodes( TreeCtrl.p_TreeView, Parent.Nodes, LayoutID.Sett_ConsolidateFavorite, DlgData, NewConsolidateFavorite, Tbl, MyListType.ConsolidateFavorite, User );
			TreeCtrl.p_TreeView.EndUpdate();
			TreeCtrl.p_TreeView.Update();
		}

		/// <summary>
		/// Does nothing if any layout parameter is missing. The favorite is removed from the
		/// dictionary only when DeleteCurrentNode returns true, so the tree and the list stay in
		/// step.
		/// </summary>
		public static void Tree_DelSortFavorite( MyCtrl_Tree TreeCtrl, MyLayout Lay )
		{
			MyDlgData_User_Template DlgData = Lay.FindParam<MyDlgData_User_Template>();
			MyTblMain_Module Tbl = Lay.FindParam<MyTblMain_Module>();
			MyDlgData_SettSort SortFavorite = Lay.FindParam<MyDlgData_SettSort>();
			if ( DlgData != null && Tbl != null && SortFavorite != null )
			{
				if ( TreeCtrl.DeleteCurrentNode() )
				{
					DlgData.p_SortFavoriteDict[ Tbl ].Remove( SortFavorite );
				}
			}
		}

		/// <summary>
		/// Same rule as Tree_DelSortFavorite, but for consolidation favorites: the list changes
		/// only if the tree node was actually deleted.
		/// </summary>
		public static void Tree_DelConsolidateFavorite( MyCtrl_Tree TreeCtrl, MyLayout Lay )
		{
			MyDlgData_User_Template DlgData = Lay.FindParam<MyDlgData_User_Template>();
			MyTblMain_Module Tbl = Lay.FindParam<MyTblMain_Module>();
			MyDlgData_Cons ConsolidateFavorite = Lay.FindParam<MyDlgData_Cons>();
			if ( DlgData != null && Tbl != null && ConsolidateFavorite != null )
			{
				if ( TreeCtrl.DeleteCurrentNode() )
				{
					DlgData.p_ConsolidateFavoriteDict[ Tbl ].Remove( ConsolidateFavorite );
				}
			}
		}
	}
}
