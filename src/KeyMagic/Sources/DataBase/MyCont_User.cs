/*
 * Represents a user record with three nested sub-containers (template, state and privilege), each
 * under its own field. GetSubCont maps a field ID to the matching sub-container, or to null for
 * any other field. Item_Load and Item_Save both use it to decide whether an entry goes to a
 * sub-container or to the base class. The constructor runs the first load step of all three before
 * parsing the flat tree and their second step afterwards.
 */
using System.Text;

namespace KeyMagic.Sources.DataBase
{
    public class MyCont_User : MyDbMaster<TblID_Main, FldID_Main>.MyContB
    {
        public static MyFldMain m_Fld_Template = MyFldMain.Get(FldID_Main.User_SubCont_Template);
        public static MyFldMain m_Fld_State = MyFldMain.Get(FldID_Main.User_SubCont_State);
        public static MyFldMain m_Fld_Privilege = MyFldMain.Get(FldID_Main.User_SubCont_Privilege);

        public override MyDbMaster<TblID_Main, FldID_Main>.MyTblB p_Tbl { get { return MyTblMain.p_User; } }

        /// <summary>
        /// The three Step1 calls all come before FromFlatTree and the three Step2 calls after it,
        /// in the same order. A null FlatTree skips loading entirely.
        /// </summary>
        public MyCont_User(object FlatTree)
        {
            if (FlatTree != null)
            {
                p_Template.Load_Step1();
                p_State.Load_Step1();
                p_Privilege.Load_Step1();
                FromFlatTree((string)FlatTree);
                p_Template.Load_Step2AndCheckAndFix();
                p_State.Load_Step2AndCheckAndFix();
                p_Privilege.Load_Step2AndCheckAndFix();
            }
        }

        public override object InitValue(MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld)
        {
            switch (Fld.p_FldID)
            {
                case FldID_Main.User_SubCont_Template: return new MyCont_User_Template();
                case FldID_Main.User_SubCont_State: return new MyCont_User_State();
                case FldID_Main.User_SubCont_Privilege: return new MyCont_User_Privilege();
                default: return base.InitValue(Fld);
            }
        }

        /// <summary>
        /// Returning the interface lets Item_Load and Item_Save treat the three differently typed
        /// sub-containers alike; null signals a plain field.
        /// </summary>
        private IMyContainer GetSubCont(int FldID)
        {
            switch ((FldID_Main)FldID)
            {
                case FldID_Main.User_SubCont_Template: return p_Template;
                case FldID_Main.User_SubCont_State: return p_State;
                case FldID_Main.User_SubCont_Privilege: return p_Privilege;
                default: return null;
            }
        }

        public override void Item_Load(int ParentID, int ID, string s)
        {
            IMyContainer SubCont = GetSubCont(ParentID);
            if (SubCont != null)
                SubCont.Item_Load(ID, s);
            else
                base.Item_Load(ParentID, ID, s);
        }

        public override void Item_Save(StringBuilder FlatTree, FldID_Main FldID, MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld, object Value)
        {
            // Sub-containers are written as nested flat trees with their field ID as parent, which
            // is the ID Item_Load later matches to route them back.
            IMyContainer SubCont = GetSubCont((int)Fld.p_FldID);
            if (SubCont != null)
                SubCont.ToFlatTree(FlatTree, (int)Fld.p_FldID);
            else
                base.Item_Save(FlatTree, FldID, Fld, Value);
        }

        public MyCont_User_Template p_Template { get { return (MyCont_User_Template)GetValue(m_Fld_Template); } set { SetValue(m_Fld_Template, value); } }
        public MyCont_User_State p_State { get { return (MyCont_User_State)GetValue(m_Fld_State); } set { SetValue(m_Fld_State, value); } }
        public MyCont_User_Privilege p_Privilege { get { return (MyCont_User_Privilege)GetValue(m_Fld_Privilege); } set { SetValue(m_Fld_Privilege, value); } }
    }
}
