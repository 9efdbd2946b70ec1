/*
 * Holds the per-module settings of the main form: the table ID, the current record, two suiting
 * types, the form state, the active sort and consolidation, their favorites, and several column
 * lists. Each property reads and writes its value through GetValue and SetValue, keyed by a ContID
 * that the static member dictionary registers together with its type class. The constructor gives
 * every member an empty default, and New then calls _Init to fill in the table's defaults for the
 * chosen TblID. CheckAndFix later reconciles the stored lists and suiting types with what p_Tbl
 * currently allows. GetList and GetFldMain let that reconciliation treat lists of different
 * element types in the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
namespace KeyMagic.Sources
{
    /// <summary> Contains data present in main form </summary>
    public class MyCont_Module : MyContainer<MyCont_Module>
    {
        #region Fields
        //------------------------------------------------------
        /// <summary> List of definition of members. It must be initialized somewhere </summary>
        public static MyDictionary<int, MyContItem> m_Member_Dict = MyContainer<MyCont_Module>.RegisterMember(new[] {
            new MyContItem(ContID.User_Module_TblID                     , ContTypeClass.Int_Enum   , typeof(TblID_Main), TblID_Main.Undefined),
            new MyContItem(ContID.User_Module_CurrRecID                 , ContTypeClass.Int32, (int)0),
            new MyContItem(ContID.User_Module_CurrSuitingTypeA          , ContTypeClass.Int_Enum, typeof(SuitingType), SuitingType.Undefined),
            new MyContItem(ContID.User_Module_CurrSuitingTypeB          , ContTypeClass.Int_Enum, typeof(SuitingType), SuitingType.Undefined),
            new MyContItem(ContID.User_Module_FormState                 , ContTypeClass.Container   ),
            new MyContItem(ContID.User_Module_Sort_Active               , ContTypeClass.Sort_Active ),
            new MyContItem(ContID.User_Module_Cons_Active               , ContTypeClass.Cons_Active ),
            new MyContItem(ContID.User_Module_List_Sort_Favorite        , ContTypeClass.List_Sort_Favorite   ),
            new MyContItem(ContID.User_Module_List_Cons_Favorite        , ContTypeClass.List_Cons_Favorite   ),
            new MyContItem(ContID.User_Module_List_Main                 , ContTypeClass.List_Fld   ),
            new MyContItem(ContID.User_Module_List_MainCon1             , ContTypeClass.List_Fld   ),
            new MyContItem(ContID.User_Module_List_MainCon2             , ContTypeClass.List_Fld   ),
            new MyContItem(ContID.User_Module_List_MainCon3             , ContTypeClass.List_Fld   ),
            new MyContItem(ContID.User_Module_List_Con                  , ContTypeClass.List_Fld   ),
            new MyContItem(ContID.User_Module_List_Grid                 , ContTypeClass.List_GridCol_Main   ),
            new MyContItem(ContID.User_Module_List_Matrix               , ContTypeClass.List_MxSreenCol),
            new MyContItem(ContID.User_Module_List_KeyLink              , ContTypeClass.List_Fld   ),
        });
        //---------------------------------------------------------------
        /// <summary> Dictionary of the member definitions of this container </summary>
        public override MyDictionary<int, MyContItem> p_Member_Dict { get { return m_Member_Dict; } }
        #endregion

        #region Constructor
        //---------------------------------------------------------------
        /// <summary>Constructor </summary>
        public MyCont_Module() : base()
        {
            // Gives every registered member a value of its declared kind, so members that _Init
            // skips because the table does not allow their list type still hold empty lists or
            // Undefined values. CheckAndFix and GetList then use those values directly, calling
            // Count, RemoveAt and Clear on them.
            p_TblID                     = TblID_Main.Undefined;
            p_CurrRecID                 = 0;
            // The chained assignment sets both B and then A to Undefined, and _Init only overrides
            // them for the two suiting tables.
            p_CurrSuitingTypeA          = p_CurrSuitingTypeB = SuitingType.Undefined;
            p_FormState                 = new MyCont_FormState();
            p_Sort_Active               = new MyCont_Sort();
            p_Cons_Active               = new MyCont_Cons();
            // Favorites lists get a comparer that orders entries by p_Name using string CompareTo,
            // and the sort favorites and consolidation favorites share the same rule.
            p_List_Sort_Favorite        = new MyList<MyCont_Sort>(new MyComparer_WithDelegate<MyCont_Sort>((A, B) => A.p_Name.CompareTo(B.p_Name)));
            p_List_Cons_Favorite        = new MyList<MyCont_Cons>(new MyComparer_WithDelegate<MyCont_Cons>((A, B) => A.p_Name.CompareTo(B.p_Name)));
            // The field and column lists are created without a comparer and start empty until
            // _Init replaces them with table defaults.
            p_List_Main                 = new MyList<MyFldMain>();
            p_List_MainCon1             = new MyList<MyFldMain>();
            p_List_MainCon2             = new MyList<MyFldMain>();
            p_List_MainCon3             = new MyList<MyFldMain>();
            p_List_Con                  = new MyList<MyFldMain>();
            p_List_KeyLink              = new MyList<MyFldMain>();
            p_List_Grid                 = new MyList<MyGridColumnBase>();
            p_List_Matrix               = new MyList<IMyMxScreenCol>();
        }
        //---------------------------------------------------------------
        /// <summary> Create new instance of MyCont_Module </summary>
        public static MyCont_Module New(TblID_Main TblID, TemplateID ID)
        {
            // An object from the bare constructor keeps TblID Undefined and holds only empty
            // lists, so New is the path that yields a module tied to a table.
            MyCont_Module Obj = new MyCont_Module();
            Obj._Init(TblID, ID);
            return Obj;
        }
        //---------------------------------------------------------------
        /// <summary> Initialize instance </summary>
        private void _Init(TblID_Main TblID, TemplateID ID)
        {
            // p_TblID must be set first, because p_Tbl is looked up from it and every later step
            // in _Init goes through p_Tbl.
            p_TblID = TblID;
            // Only CylSuiting and KeySuiting get a normal suiting type for both A and B, and every
            // other table keeps the Undefined values from the constructor.
            switch (TblID)
            {
                case TblID_Main.CylSuiting:
                    p_CurrSuitingTypeA = p_CurrSuitingTypeB = SuitingType.CylNormal;
                    break;
                case TblID_Main.KeySuiting:
                    p_CurrSuitingTypeA = p_CurrSuitingTypeB = SuitingType.KeyNormal;
                    break;
            }
            // Replaces the constructor's empty form state with one created for FormID.MainMask.
            p_FormState = MyCont_FormState.New(FormID.MainMask);
            // If the table does not allow SortActive, the empty MyCont_Sort from the constructor
            // stays in place.
            if (p_Tbl.IsListTypePossible(MyListType.SortActive    )) { p_Sort_Active = MyCont_Sort.New(p_Tbl, ID); }
            // The favorites lists are not part of this loop, so a new module starts with no
            // favorites. SortActive is also absent because it is handled on the line above.
            foreach (MyListType ListType in new[] {
                MyListType.ConsolidateActive,
                MyListType.Main,
                MyListType.ConFld1,
                MyListType.ConFld2,
                MyListType.ConFld3,
                MyListType.Con,
                MyListType.Grid,
                MyListType.Matrix,
                MyListType.KeyLink,
                })
            {
                if (p_Tbl.IsListTypePossible(ListType))
                {
                    // GetDefaultList returns a list whose element type depends on ListType, and
                    // each case below casts it to that type, so a mismatch throws
                    // InvalidCastException at the cast.
                    var List = p_Tbl.GetDefaultList(ListType, ID);
                    switch (ListType)
                    {
                        // The consolidation default is wrapped in a MyCont_Cons rather than stored
                        // as a bare list, unlike the other list types.
                        case MyListType.ConsolidateActive   : p_Cons_Active = MyCont_Cons.New((MyList<MyFldMain>)List); break;
                        case MyListType.Main                : p_List_Main       = (MyList<MyFldMain>)List; break;
                        case MyListType.KeyLink             : p_List_KeyLink    = (MyList<MyFldMain>)List; break;
                        case MyListType.ConFld1             : p_List_MainCon1   = (MyList<MyFldMain>)List; break;
                        case MyListType.ConFld2             : p_List_MainCon2   = (MyList<MyFldMain>)List; break;
                        case MyListType.ConFld3             : p_List_MainCon3   = (MyList<MyFldMain>)List; break;
                        case MyListType.Con                 : p_List_Con        = (MyList<MyFldMain>)List; break;
                        case MyListType.Grid                : p_List_Grid       = (MyList<MyGridColumnBase>)List; break;
                        case MyListType.Matrix              : p_List_Matrix     = (MyList<IMyMxScreenCol>)List; break;
                        // Reached only if a list type is added to the array above without a
                        // matching case here.
                        default: throw new Exception();
                    }
                }
            }
        }
        //---------------------------------------------------------------
        /// <summary> Fix any inconsistency concerning cylinder types and columns/fields withing a list </summary>
        public void CheckAndFix() 
        {
            // Resets any suiting type that does not fit the table kind. For example, in a
            // CylSuiting module, any A or B value that IsCylSuitingType rejects becomes CylNormal,
            // while for tables other than the two suiting tables both are forced to Undefined.
            switch (p_TblID)
            {
                case TblID_Main.CylSuiting:
                    if (!MyFldValues.IsCylSuitingType(p_CurrSuitingTypeA)) { p_CurrSuitingTypeA = SuitingType.CylNormal; }
                    if (!MyFldValues.IsCylSuitingType(p_CurrSuitingTypeB)) { p_CurrSuitingTypeB = SuitingType.CylNormal; }
                    break;
                case TblID_Main.KeySuiting:
                    if (!MyFldValues.IsKeySuitingType(p_CurrSuitingTypeA)) { p_CurrSuitingTypeA = SuitingType.KeyNormal; }
                    if (!MyFldValues.IsKeySuitingType(p_CurrSuitingTypeB)) { p_CurrSuitingTypeB = SuitingType.KeyNormal; }
                    break;
                default:
                    p_CurrSuitingTypeA = p_CurrSuitingTypeB = SuitingType.Undefined;
                    break;
            }
            // ConsolidateActive and the sort and consolidation favorites are left out because they
            // are containers with their own p_List, and they are reconciled separately below.
            foreach (MyListType ListType in new[] {
                MyListType.Main,
                MyListType.ConFld1,
                MyListType.ConFld2,
                MyListType.ConFld3,
                MyListType.Con,
                MyListType.Grid,
                MyListType.Matrix,
                MyListType.KeyLink,
                })
            {
                // The list is fetched before the possibility check because the else branch must
                // clear it. GetList maps all eight types in this array, so it does not throw here.
                var List = GetList(ListType);
                if (p_Tbl.IsListTypePossible(ListType))
                {
                    // Hash holds every field allowed for this list type and is disposed at the end
                    // of each iteration. Both the insertion of fixed fields and the removal loop
                    // test against it.
                    using (var Hash = p_Tbl.GetHashAll<MyFldMain>(ListType))
                    {
                        switch (ListType)
                        {
                            case MyListType.Main:
                                // Fixed fields that are missing from the list are inserted
                                // together at index 0, in Hash enumeration order, while fields
                                // already present keep their position. For example, list [C, B]
                                // with fixed fields A and B becomes [A, C, B].
                                if (p_Tbl.p_HasFixFldInMainMask) 
                                {
                                    var listAsGeneric = (MyList<MyFldMain>)List;
                                    var NewFlds = new MyList<MyFldMain>(Hash.Where(x => x.p_IsFixInMainMask && !listAsGeneric.Contains(x)));
                                    if (NewFlds.Count > 0) { listAsGeneric.InsertRange(0, NewFlds); }
                                }
                                break;
                            case MyListType.KeyLink:
                                if (p_Tbl.p_HasFixFldInKeyLinkMask) 
                                {
                                    var listAsGeneric = (MyList<MyFldMain>)List;
                                    // Same prepending rule as the main list, but it selects fields
                                    // flagged as fixed in the KeyLink mask.
                                    var NewFlds = new MyList<MyFldMain>(Hash.Where(x => x.p_IsFixInKeyLinkMask && !listAsGeneric.Contains(x)));
                                    if (NewFlds.Count > 0) { listAsGeneric.InsertRange(0, NewFlds); }
                                }
                                break;
                            case MyListType.ConFld1:
                            case MyListType.ConFld2:
                            case MyListType.ConFld3:
                                // Consolidation groups take their fixed fields from the linked
                                // consolidation table's p_FldList rather than from Hash. The
                                // removal loop below still filters against Hash, so only inserted
                                // fields that Hash also contains remain.
                                var Tbl = p_Tbl.ListType2ConTbl(ListType);
                                if (Tbl.p_HasFixFldInConMask) 
                                {
                                    var listAsGeneric = (MyList<MyFldMain>)List;
                                    var NewFlds = new MyList<MyFldMain>(Tbl.p_FldList.Cast<MyFldMain>().Where(x => x.p_IsFixInConMask && !listAsGeneric.Contains(x)));
                                    if (NewFlds.Count > 0) { listAsGeneric.InsertRange(0, NewFlds); }
                                }
                                break;
                        }
                        // Walks backwards so that RemoveAt never shifts an index that has not been
                        // visited yet. For example, in [A, X, B] with X not allowed, i=2 keeps B,
                        // i=1 removes X, and i=0 keeps A.
                        for (int i = List.Count - 1; i >= 0; i--)
                        {
                            // Grid and matrix entries are unwrapped to their field by GetFldMain,
                            // so this one test serves every list type. An element of a type
                            // GetFldMain does not handle throws here.
                            if (!Hash.Contains(GetFldMain(List[i])))
                            {
                                List.RemoveAt(i);
                            }
                        }
                    }
                }
                else
                {
                    // List types the table does not allow are emptied rather than filtered.
                    List.Clear();
                }
            }
            // Sort entries are compared by their m_Fld field and are removed in reverse order,
            // just like the column lists.
            if (p_Tbl.IsListTypePossible(MyListType.SortActive    )) 
            { 
                using (var Hash = p_Tbl.GetHashAll<MyFldMain>(MyListType.SortActive)) 
                {
                    for (int i = p_Sort_Active.p_List.Count - 1; i >= 0; i--)
                    {
                        var SortFldMain = p_Sort_Active.p_List[i];
                        if (!Hash.Contains(SortFldMain.m_Fld)) { p_Sort_Active.p_List.RemoveAt(i); }
                    }
                }
            }
            else { p_Sort_Active.p_List.Clear(); }
            // When the table allows sort favorites, each favorite is filtered on its own, and a
            // favorite left with no entries stays in the list. When the table does not allow them,
            // all favorites are dropped.
            if (p_Tbl.IsListTypePossible(MyListType.SortFavorite)) 
            { 
                using (var Hash = p_Tbl.GetHashAll<MyFldMain>(MyListType.SortFavorite)) 
                {
                    foreach (var ContSort in p_List_Sort_Favorite)
                    {
                        for (int i = ContSort.p_List.Count - 1; i >= 0; i--)
                        {
                            var SortFldMain = ContSort.p_List[i];
                            if (!Hash.Contains(SortFldMain.m_Fld)) { ContSort.p_List.RemoveAt(i); }
                        }
                    }
                }
            }
            else { p_List_Sort_Favorite.Clear(); } 
            // Consolidation entries are MyFldMain objects themselves, so they are looked up in
            // Hash without unwrapping.
            if (p_Tbl.IsListTypePossible(MyListType.ConsolidateActive )) 
            { 
                using (var Hash = p_Tbl.GetHashAll<MyFldMain>(MyListType.ConsolidateActive)) 
                {
                    for (int i = p_Cons_Active.p_List.Count - 1; i >= 0; i--)
                    {
                        MyFldMain ConsFldMain = p_Cons_Active.p_List[i];
                        if (!Hash.Contains(ConsFldMain)) { p_Cons_Active.p_List.RemoveAt(i); }
                    }
                }
            }
            else { p_Cons_Active.p_List.Clear(); } 
            // Mirrors the sort favorites: each consolidation favorite is filtered, or the whole
            // favorites list is cleared when the table does not allow the type.
            if (p_Tbl.IsListTypePossible(MyListType.ConsolidateFavorite )) 
            {
                using (var Hash = p_Tbl.GetHashAll<MyFldMain>(MyListType.ConsolidateFavorite)) 
                {
                    foreach (var ContCons in p_List_Cons_Favorite)
                    {
                        for (int i = ContCons.p_List.Count - 1; i >= 0; i--)
                        {
                            MyFldMain ConsFldMain = ContCons.p_List[i];
                            if (!Hash.Contains(ConsFldMain)) { ContCons.p_List.RemoveAt(i); }
                        }
                    }
                }
            }
            else { p_List_Cons_Favorite.Clear(); } 
        }
        //-----------------------------------------------
        /// <summary> returm a list depending on ListType </summary>
        public System.Collections.IList GetList(MyListType Type) 
        {
            // Returns the live list held by the module, so changes made through the returned IList
            // change the stored state, unlike the copying GetList_ methods below.
            switch (Type)
            {
                case MyListType.Main    : return p_List_Main;
                case MyListType.ConFld1 : return p_List_MainCon1;
                case MyListType.ConFld2 : return p_List_MainCon2;
                case MyListType.ConFld3 : return p_List_MainCon3;
                case MyListType.Con     : return p_List_Con;
                case MyListType.Grid    : return p_List_Grid;
                case MyListType.Matrix  : return p_List_Matrix;
                case MyListType.KeyLink : return p_List_KeyLink;
                // SortActive, ConsolidateActive and the favorites types have no plain list here
                // and end in this exception.
                default                 : throw new Exception();
            }
        }
        //-----------------------------------------------------
        /// <summary> return list of main column that are not exluded from overview screen </summary>
        public MyList<MyFldMain> GetList_Overview()
        {
            // Builds a new list from the main columns, keeping their order and leaving out fields
            // flagged p_ExcludeFromOverview.
            return new MyList<MyFldMain>(p_List_Main.Where(f => !f.p_ExcludeFromOverview));
        }
        //-----------------------------------------------------
        /// <summary> return list of main column as a new list </summary>
        public MyList<MyFldMain> GetList_Main()
        {
            // Returns a separate list object built from p_List_Main, in contrast to the live list
            // returned by GetList.
            return new MyList<MyFldMain>(p_List_Main);
        }
        //-----------------------------------------------------
        /// <summary> return list of consolidate column as a new list depending on ListType </summary>
        public MyList<MyFldMain> GetList_Con(MyListType Type)
        {
            // For Grid or Matrix the cast to MyList<MyFldMain> throws InvalidCastException, and
            // types that GetList does not map throw from GetList.
            return new MyList<MyFldMain>((MyList<MyFldMain>)GetList(Type));
        }
        //---------------------------------------------------------------
        public static MyFldMain GetFldMain(object o)
        {
            // Matches only the exact runtime type with ==, so a subclass of one of the four
            // handled types falls through to the exception, and a null argument fails at GetType.
            var Type = o.GetType();
            if (Type == typeof(MyFldMain        )) { return ((MyFldMain)o);                                                 }
            if (Type == typeof(MyGridCol_Main   )) { return ((MyGridCol_Main)o).p_Fld;                                      }
            if (Type == typeof(MyFldMxCol       )) { return ((MyFldMxCol)o).p_Fld;                                          }
            // Sort entries carry their field in m_Fld, which is cast down to MyFldMain so it can
            // be compared with the other lists' fields.
            if (Type == typeof(MyDbMaster<TblID_Main, FldID_Main>.MySortFldB )) { return (MyFldMain)((MyDbMaster<TblID_Main, FldID_Main>.MySortFldB)o).m_Fld;   }
            throw new Exception();
        }
        #endregion

        #region Properties
        //------------------------------------------------------
        /// <summary> for cylinder type  New (0) /For Key type  New (10)  </summary>
        public TblID_Main p_TblID
        {
            // Stored as an Int_Enum member and cast back to TblID_Main, and changing it also
            // changes the table that p_Tbl returns.
            get { return (TblID_Main)GetValue(ContID.User_Module_TblID); }
            set { SetValue(ContID.User_Module_TblID, value); }
        }
        //-------------------------------------------------------
        /// <summary> return tbl where p_TblID tbl is stored </summary>
        public MyTblMain_Module p_Tbl { get { return MyTblMain_Module.Get(p_TblID); } }
        //------------------------------------------------------
        /// <summary> for cylinder New : 0   </summary>
        public int p_CurrRecID
        {
            // Defaults to 0 from the constructor, and neither _Init nor CheckAndFix changes it.
            get { return (int)GetValue(ContID.User_Module_CurrRecID); }
            set { SetValue(ContID.User_Module_CurrRecID, value); }
        }
        //------------------------------------------------------
        /// <summary> Current A suiting type  for cylinder  New : 22   </summary>
        public SuitingType p_CurrSuitingTypeA
        {
            // Read and reset by CheckAndFix together with p_CurrSuitingTypeB, so both follow the
            // same rules per table kind.
            get { return (SuitingType)GetValue(ContID.User_Module_CurrSuitingTypeA); }
            set { SetValue(ContID.User_Module_CurrSuitingTypeA, value); }
        }
        //------------------------------------------------------
        /// <summary> Current B suiting type for cylinder for cylinder  New : 22   </summary>
        public SuitingType p_CurrSuitingTypeB
        {
            get { return (SuitingType)GetValue(ContID.User_Module_CurrSuitingTypeB); }
            set { SetValue(ContID.User_Module_CurrSuitingTypeB, value); }
        }
        //------------------------------------------------------
        /// <summary> Container of members to save and restore state of forms </summary>
        public MyCont_FormState p_FormState
        {
            get { return (MyCont_FormState)GetValue(ContID.User_Module_FormState); }
            set { SetValue(ContID.User_Module_FormState, value); }
        }
        //--------------------------------------------------------------
        /// <summary> current sort rules represening the sort shown on the form on module KeysExisting </summary>
        public MyCont_Sort p_Sort_Active
        {
            // Holds the constructor's empty sort unless the table allows SortActive. CheckAndFix
            // filters its p_List but never replaces the container.
            get { return (MyCont_Sort)GetValue(ContID.User_Module_Sort_Active); }
            set { SetValue(ContID.User_Module_Sort_Active, value); }
        }
        //-------------------------------------------------------------
        /// <summary> instance of  Consolidate class on module KeysExisting </summary>
        public MyCont_Cons p_Cons_Active
        {
            // _Init wraps the table's default consolidation list in this container, and
            // CheckAndFix filters its p_List directly against Hash.
            get { return (MyCont_Cons)GetValue(ContID.User_Module_Cons_Active); }
            set { SetValue(ContID.User_Module_Cons_Active, value); }
        }
        //-----------------------------------------------------------
        /// <summary> List of sorting rules saved as favorite </summary>
        public MyList<MyCont_Sort> p_List_Sort_Favorite
        {
            // Starts empty and is not filled by _Init, and CheckAndFix filters each favorite or
            // clears the whole list.
            get { return (MyList<MyCont_Sort>)GetValue(ContID.User_Module_List_Sort_Favorite); }
            set { SetValue(ContID.User_Module_List_Sort_Favorite, value); }
        }
        //-----------------------------------------------------------
        /// <summary> List of consolidater rules saved as favorites </summary>
        public MyList<MyCont_Cons> p_List_Cons_Favorite
        {
            get { return (MyList<MyCont_Cons>)GetValue(ContID.User_Module_List_Cons_Favorite); }
            set { SetValue(ContID.User_Module_List_Cons_Favorite, value); }
        }
        //-----------------------------------------------------------
        /// <summary> List of columns for the screen DetailsMain </summary>
        public MyList<MyFldMain> p_List_Main
        {
            // Source for GetList_Main and GetList_Overview, and the list into which CheckAndFix
            // prepends fields fixed in the main mask.
            get { return (MyList<MyFldMain>)GetValue(ContID.User_Module_List_Main); }
            set { SetValue(ContID.User_Module_List_Main, value); }
        }
        //-----------------------------------------------------------
        /// <summary> List of columns for the module 'Consolidate' Group 1 </summary>
        public MyList<MyFldMain> p_List_MainCon1
        {
            get { return (MyList<MyFldMain>)GetValue(ContID.User_Module_List_MainCon1); }
            set { SetValue(ContID.User_Module_List_MainCon1, value); }
        }
        //-----------------------------------------------------------
        /// <summary> List of columns for the module 'Consolidate' Group 2 </summary>
        public MyList<MyFldMain> p_List_MainCon2
        {
            get { return (MyList<MyFldMain>)GetValue(ContID.User_Module_List_MainCon2); }
            set { SetValue(ContID.User_Module_List_MainCon2, value); }
        }
        //-----------------------------------------------------------
        /// <summary> List of columns for the module 'Consolidate' Group 3 </summary>
        public MyList<MyFldMain> p_List_MainCon3
        {
            get { return (MyList<MyFldMain>)GetValue(ContID.User_Module_List_MainCon3); }
            set { SetValue(ContID.User_Module_List_MainCon3, value); }
        }
        //-----------------------------------------------------------
        /// <summary> List of columns for the module 'Consolidate' Group 4 </summary>
        public MyList<MyFldMain> p_List_Con
        {
            get { return (MyList<MyFldMain>)GetValue(ContID.User_Module_List_Con); }
            set { SetValue(ContID.User_Module_List_Con, value); }
        }
        //-----------------------------------------------------------
        /// <summary> List of columns for grid form </summary>
        public MyList<MyGridColumnBase> p_List_Grid
        {
            // CheckAndFix unwraps these entries with GetFldMain, which handles only elements whose
            // exact type is MyGridCol_Main.
            get { return (MyList<MyGridColumnBase>)GetValue(ContID.User_Module_List_Grid); }
            set { SetValue(ContID.User_Module_List_Grid, value); }
        }
        //-----------------------------------------------------------
        /// <summary> List of columns for the master KeyLink integration  </summary>
        public MyList<MyFldMain> p_List_KeyLink
        {
            get { return (MyList<MyFldMain>)GetValue(ContID.User_Module_List_KeyLink); }
            set { SetValue(ContID.User_Module_List_KeyLink, value); }
        }
        //-----------------------------------------------------------
        /// <summary> List of columns for master matrix </summary>
        public MyList<IMyMxScreenCol> p_List_Matrix
        {
            // CheckAndFix unwraps these entries with GetFldMain, which handles only elements whose
            // exact type is MyFldMxCol.
            get { return (MyList<IMyMxScreenCol>)GetValue(ContID.User_Module_List_Matrix); }
            set { SetValue(ContID.User_Module_List_Matrix, value); }
        }
        #endregion
    }
}
