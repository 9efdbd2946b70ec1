/*
 * Holds a module's sort rule (name, mode and list of sort fields) as registered container members,
 * so the three properties read and write through GetValue/SetValue rather than through fields. The
 * two New factories either deep-copy an existing rule or derive a starting rule from a module
 * table and template.
 */
using CommonClasses;
using KeyMagic.Sources.DataBase;
namespace KeyMagic.Sources
{
    /// <summary> Sort rules of a module: name, mode and sort fields </summary>
    public class MyCont_Sort : MyContainer<MyCont_Sort>
    {
        #region Fields
        /// <summary>
        /// Registers the three member IDs with their content types, giving Sort_Name an
        /// empty-string default and Sort_Mode a SortByFld default; p_Member_Dict returns this one
        /// shared dictionary for every instance.
        /// </summary>
        public static MyDictionary<int, MyContItem> m_Member_Dict = MyContainer<MyCont_Sort>.RegisterMember(new[] {
            new MyContItem(ContID.Sort_Name         , ContTypeClass.String  , string.Empty),
            new MyContItem(ContID.Sort_Mode         , ContTypeClass.Int_Enum, typeof(SortMode), SortMode.SortByFld),
            new MyContItem(ContID.Sort_List_Fld     , ContTypeClass.List_SortFld),
        });
        public override MyDictionary<int, MyContItem> p_Member_Dict { get { return m_Member_Dict; } }
        #endregion

        #region Constructor
        /// <summary>
        /// Sets all three members at once, so p_List is never null on a freshly built rule.
        /// </summary>
        public MyCont_Sort() : base()
        {
            p_Name  = string.Empty;
            p_Mode  = SortMode.SortByFld;
            p_List  = new MyList<MyDbMaster<TblID_Main, FldID_Main>.MySortFldB>();
        }
        /// <summary>
        /// Copy factory: name and mode are assigned directly, but each sort field is cloned into
        /// the new object's own list, so changing a field in the copy does not touch Src's field
        /// objects.
        /// </summary>
        public static MyCont_Sort New(MyCont_Sort Src)
        {
            MyCont_Sort Obj = new MyCont_Sort();
            Obj.p_Name = Src.p_Name;
            Obj.p_Mode = Src.p_Mode;
            foreach (MyDbMaster<TblID_Main, FldID_Main>.MySortFldB SortFld in Src.p_List)
                Obj.p_List.Add(SortFld.Clone());
            return Obj;
        }
        /// <summary>
        /// Builds a default rule for a table: tables that allow a user-defined sort start in input
        /// order with no sort fields; all others sort by the first field of the table's main
        /// default list.
        /// </summary>
        public static MyCont_Sort New(MyTblMain_Module Tbl, TemplateID ID)
        {
            MyCont_Sort Obj = new MyCont_Sort();
            if (Tbl.p_CanHaveUserDefSort)
            {
                Obj.p_Mode = SortMode.SortByInputOrder;
            }
            else
            {
                Obj.p_Mode = SortMode.SortByFld;
                // The break after the first Add keeps at most one sort field; if the default list
                // is empty the rule stays SortByFld with an empty list.
                foreach (MyFldMain Fld in (MyList<MyFldMain>)Tbl.GetDefaultList(MyListType.Main, ID))
                {
                    Obj.p_List.Add(Fld.NewSortFld());
                    break;
                }
            }
            return Obj;
        }
        #endregion

        #region Properties
        public string p_Name
        {
            get { return (string)GetValue(ContID.Sort_Name); }
            set { SetValue(ContID.Sort_Name, value); }
        }
        public SortMode p_Mode
        {
            get { return (SortMode)GetValue(ContID.Sort_Mode); }
            set { SetValue(ContID.Sort_Mode, value); }
        }
        /// <summary>
        /// The stored value is cast back to the concrete list type, so whatever is set here must be
        /// this exact list type or the getter's cast fails.
        /// </summary>
        public MyList<MyDbMaster<TblID_Main, FldID_Main>.MySortFldB> p_List
        {
            get { return (MyList<MyDbMaster<TblID_Main, FldID_Main>.MySortFldB>)GetValue(ContID.Sort_List_Fld); }
            set { SetValue(ContID.Sort_List_Fld, value); }
        }
        #endregion
    }
}
