/*
 * Stores a named list of fields in the container's member dictionary and offers two factories for
 * building one.
 */
using CommonClasses;
using KeyMagic.Sources.DataBase;
namespace KeyMagic.Sources
{
    /// <summary> Consolidation rules of a module: name and fields to group by </summary>
    public class MyCont_Cons : MyContainer<MyCont_Cons>
    {
        #region Fields
        /// <summary>
        /// The name defaults to an empty string; the field list has no registered default, so the
        /// constructor creates it.
        /// </summary>
        public static MyDictionary<int, MyContItem> m_Member_Dict = MyContainer<MyCont_Cons>.RegisterMember(new[] {
            new MyContItem(ContID.Cons_Name         , ContTypeClass.String  , string.Empty),
            new MyContItem(ContID.Cons_List_Fld     , ContTypeClass.List_Fld),
        });
        public override MyDictionary<int, MyContItem> p_Member_Dict { get { return m_Member_Dict; } }
        #endregion

        #region Constructor
        public MyCont_Cons() : base()
        {
            p_Name  = string.Empty;
            p_List  = new MyList<MyFldMain>();
        }
        /// <summary>
        /// Copies the name and adds the source's fields into the new object's own list, so adding
        /// or removing fields later affects only one of the two.
        /// </summary>
        public static MyCont_Cons New(MyCont_Cons Src)
        {
            MyCont_Cons Obj = new MyCont_Cons();
            Obj.p_Name = Src.p_Name;
            Obj.p_List.AddRange(Src.p_List);
            return Obj;
        }
        /// <summary>
        /// Stores the caller's list itself rather than a copy, and leaves the name empty.
        /// </summary>
        public static MyCont_Cons New(MyList<MyFldMain> List)
        {
            MyCont_Cons Obj = new MyCont_Cons();
            Obj.p_List = List;
            return Obj;
        }
        #endregion

        #region Properties
        public string p_Name
        {
            get { return (string)GetValue(ContID.Cons_Name); }
            set { SetValue(ContID.Cons_Name, value); }
        }
        public MyList<MyFldMain> p_List
        {
            get { return (MyList<MyFldMain>)GetValue(ContID.Cons_List_Fld); }
            set { SetValue(ContID.Cons_List_Fld, value); }
        }
        #endregion
    }
}
