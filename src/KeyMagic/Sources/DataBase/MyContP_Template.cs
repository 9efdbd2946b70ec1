/*
 * Settings record owning two template sub-containers, AllUser and User. Their default creation,
 * item loading and saving are forwarded to them by field ID, and other fields fall to the base
 * class. Parsing a flat tree prepares both sub-containers, parses, then finishes both, so the
 * parse can feed items to either one. Init instead builds both from a template ID.
 */
using System.Text;

namespace KeyMagic.Sources.DataBase
{
    public class MyContP_Template : MyDbMaster<TblID_AppData, FldID_AppData>.MyContB
    {
        /// <summary>
        /// Descriptors of the two sub-container fields, resolved once and used by the properties at
        /// the end.
        /// </summary>
        public static MyFldProgSett m_Fld_AllUser_Template = MyFldProgSett.Get(FldID_AppData.Template_SubCont_AllUser_Template);
        public static MyFldProgSett m_Fld_User_Template = MyFldProgSett.Get(FldID_AppData.Template_SubCont_User_Template);

        public override MyDbMaster<TblID_AppData, FldID_AppData>.MyTblB p_Tbl { get { return MyTblProgSett.p_Template; } }

        /// <summary>
        /// Null leaves the record at its defaults; otherwise the argument has to be a string.
        /// </summary>
        public MyContP_Template(object FlatTree)
        {
            if (FlatTree != null)
            {
                // Both Step1 calls come before the parse and both Step2 calls after it, because
                // Item_Load may deliver items to either sub-container during the parse.
                p_AllUser_Template.Load_Step1();
                p_User_Template.Load_Step1();
                FromFlatTree((string)FlatTree);
                p_AllUser_Template.Load_Step2AndCheckAndFix();
                p_User_Template.Load_Step2AndCheckAndFix();
            }
        }

        /// <summary>
        /// Sets up the two sub-containers in different ways: AllUser through Init and User through
        /// Load_CheckAndFix. Each is a new object that replaces the current value.
        /// </summary>
        public void Init(TemplateID ID)
        {
            MyCont_AllUser_Template AllUser_Template = new MyCont_AllUser_Template();
            AllUser_Template.Init(ID);
            p_AllUser_Template = AllUser_Template;

            MyCont_User_Template User_Template = new MyCont_User_Template();
            User_Template.Load_CheckAndFix(ID);
            p_User_Template = User_Template;
        }

        /// <summary>
        /// Default values for the two sub-container fields are new, empty containers; other fields
        /// use the base default.
        /// </summary>
        public override object InitValue(MyDbMaster<TblID_AppData, FldID_AppData>.MyFldB Fld)
        {
            switch (Fld.p_FldID)
            {
                case FldID_AppData.Template_SubCont_AllUser_Template: return new MyCont_AllUser_Template();
                case FldID_AppData.Template_SubCont_User_Template: return new MyCont_User_Template();
                default: return base.InitValue(Fld);
            }
        }

        /// <summary>
        /// The parent ID picks which sub-container parses the item; any other parent goes to the
        /// base class.
        /// </summary>
        public override void Item_Load(int ParentID, int ID, string s)
        {
            switch (ParentID)
            {
                case (int)FldID_AppData.Template_SubCont_AllUser_Template: p_AllUser_Template.Item_Load(ID, s); return;
                case (int)FldID_AppData.Template_SubCont_User_Template: p_User_Template.Item_Load(ID, s); return;
                default: base.Item_Load(ParentID, ID, s); return;
            }
        }

        /// <summary>
        /// Each sub-container writes its own flat tree under its field ID in place of the field
        /// value.
        /// </summary>
        public override void Item_Save(StringBuilder FlatTree, FldID_AppData FldID, MyDbMaster<TblID_AppData, FldID_AppData>.MyFldB Fld, object Value)
        {
            switch (Fld.p_FldID)
            {
                case FldID_AppData.Template_SubCont_AllUser_Template: p_AllUser_Template.ToFlatTree(FlatTree, (int)Fld.p_FldID); return;
                case FldID_AppData.Template_SubCont_User_Template: p_User_Template.ToFlatTree(FlatTree, (int)Fld.p_FldID); return;
                default: base.Item_Save(FlatTree, FldID, Fld, Value); return;
            }
        }

        public MyCont_AllUser_Template p_AllUser_Template { get { return (MyCont_AllUser_Template)GetValue(m_Fld_AllUser_Template); } set { SetValue(m_Fld_AllUser_Template, value); } }
        public MyCont_User_Template p_User_Template { get { return (MyCont_User_Template)GetValue(m_Fld_User_Template); } set { SetValue(m_Fld_User_Template, value); } }
    }
}
