/*
 * Holds the data of one key record, with a nested struct sub-container stored under the
 * Key_SubCont_Struct field. GetStruct and SetStruct give access to that sub-container, and they
 * act only when the SideA flag is set. Item_Load and Item_Save route flat-tree entries for the
 * struct field to the sub-container and hand every other field to the base class.
 */
using CommonClasses;
using System.Text;

namespace KeyMagic.Sources.DataBase
{
    public class MyCont_Key : MyDbMaster<TblID_Main, FldID_Main>.MyContB
    {
        public override MyDbMaster<TblID_Main, FldID_Main>.MyTblB p_Tbl => MyTblMain.p_Key;

        public static MyFldMain m_Fld_Struct = MyFldMain.Get(FldID_Main.Key_SubCont_Struct);

        public MyCont_Key(object FlatTree) : base(FlatTree)
        {
        }

        /// <summary>
        /// Supplies a field's starting value. The last-user field takes the last login name of the
        /// current user record, the struct field gets an empty sub-container, and any other field
        /// falls back to the base class.
        /// </summary>
        public override object InitValue(MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld)
        {
            switch (Fld.p_FldID)
            {
                case FldID_Main.Key_LastUser: return DbM_Cluster.M.p_Rec_User.p_LastLoginName;
                case FldID_Main.Key_SubCont_Struct: return new MyCont_Struct();
                default: return base.InitValue(Fld);
            }
        }

        public MyCont_Struct GetStruct(RecFlag Flag)
        {
            if (DbM_Common.IsFlagSet(Flag, RecFlag.SideA))
                return (MyCont_Struct)GetValue(m_Fld_Struct);

            // Without SideA, a debug message is shown and a fresh struct is returned that is not
            // stored in the field.
            MyEnvironment.ShowDebugMsgBox("RecQryFlag: Flag not set");
            return new MyCont_Struct();
        }

        public void SetStruct(RecFlag Flag, MyCont_Struct Struct)
        {
            if (DbM_Common.IsFlagSet(Flag, RecFlag.SideA))
            {
                SetValue(m_Fld_Struct, Struct);
                return;
            }
            MyEnvironment.ShowDebugMsgBox("RecQryFlag: Flag not set");
        }

        public override void Item_Load(int ParentID, int ID, string s)
        {
            // An entry whose parent ID equals the struct field ID belongs to the sub-container
            // rather than to this record.
            if (ParentID == (int)FldID_Main.Key_SubCont_Struct)
                GetStruct(RecFlag.SideA).Item_Load(ID, s);
            else
                base.Item_Load(ParentID, ID, s);
        }

        public override void Item_Save(StringBuilder FlatTree, FldID_Main FldID, MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld, object Value)
        {
            if (Fld.p_FldID == FldID_Main.Key_SubCont_Struct)
                GetStruct(RecFlag.SideA).ToFlatTree(FlatTree, (int)Fld.p_FldID);
            else
                base.Item_Save(FlatTree, FldID, Fld, Value);
        }
    }
}
