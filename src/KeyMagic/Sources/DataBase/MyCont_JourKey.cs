/*
 * Stores the two sub-structures of a key journal entry, one for the key suiting and one for the
 * key, inside a container kept as a flat tree. RecFlag values pick between them: GetFlag turns a
 * field ID into a flag, and GetStruct/SetStruct turn the flag back into the field. That way
 * loading, saving and callers all reach the same struct object. Item_Load sends flat-tree items
 * under either struct field into that struct, and Item_Save writes each struct back under its
 * field ID.
 */
using System.Text;
using CommonClasses;

namespace KeyMagic.Sources.DataBase
{
    /// <summary>
    /// Type of database container of joural of keys and cylinders.
    /// 1. MyCont_Struct is used instead of MyArtClass. These structs extend this record.
    /// 2. Implements RecFlag
    /// </summary>
    public class MyCont_JourKey : MyDbMaster<TblID_Main, FldID_Main>.MyContB
    {
        public static MyFldMain m_Fld_KeySuiting_Struct = MyFldMain.Get(FldID_Main.JourKey_KeySuiting_SubCont_Struct);
        public static MyFldMain m_Fld_Key_Struct = MyFldMain.Get(FldID_Main.JourKey_Key_SubCont_Struct);

        public override MyDbMaster<TblID_Main, FldID_Main>.MyTblB p_Tbl
        {
            get
            {
                return MyTblMain.p_JourKey;
            }
        }
        public MyCont_JourKey(object FlatTree) : base(FlatTree)
        {
        }
        /// <summary>
        /// Each struct field starts as its own empty MyCont_Struct. The last-user field starts with
        /// the current user record's last login name.
        /// </summary>
        public override object InitValue(MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld)
        {
            switch (Fld.p_FldID)
            {
                case FldID_Main.JourKey_KeySuiting_SubCont_Struct:
                case FldID_Main.JourKey_Key_SubCont_Struct:
                    return new MyCont_Struct();

                case FldID_Main.JourKey_LastUser:
                    return DbM_Cluster.M.p_Rec_User.p_LastLoginName;
            }
            return base.InitValue(Fld);
        }
        /// <summary>
        /// Inverse of the field choice in GetStruct, so GetStruct(GetFlag(id)) returns the struct
        /// stored under id. Any other field gives None.
        /// </summary>
        private RecFlag GetFlag(FldID_Main FldID)
        {
            switch(FldID)
            {
                case FldID_Main.JourKey_KeySuiting_SubCont_Struct:
                    return RecFlag.KeySuiting;
                case FldID_Main.JourKey_Key_SubCont_Struct:
                    return RecFlag.SideA;
            }
            return RecFlag.None;
        }
        public MyCont_Struct GetStruct(RecFlag Flag)
        {
            // KeySuiting is tested first, so a flag with both KeySuiting and SideA set selects the
            // suiting struct.
            if (DbM_Common.IsFlagSet(Flag, RecFlag.KeySuiting))
                return (MyCont_Struct)GetValue(m_Fld_KeySuiting_Struct);
            if (DbM_Common.IsFlagSet(Flag, RecFlag.SideA))
                return (MyCont_Struct)GetValue(m_Fld_Key_Struct);
            // With neither bit set, a debug message is shown and a new detached struct is
            // returned, so edits made to it are not stored.
            MyEnvironment.ShowDebugMsgBox("RecQryFlag: Flag not set");
            return new MyCont_Struct();
        }
        public void SetStruct(RecFlag Flag, MyCont_Struct Struct)
        {
            if (DbM_Common.IsFlagSet(Flag, RecFlag.KeySuiting))
            {
                SetValue(m_Fld_KeySuiting_Struct, Struct);
                return;
            }
            if (DbM_Common.IsFlagSet(Flag, RecFlag.SideA))
            {
                SetValue(m_Fld_Key_Struct, Struct);
                return;
            }
            // With neither bit set, nothing is stored.
            MyEnvironment.ShowDebugMsgBox("RecQryFlag: Flag not set");
        }
        public override void Item_Load(int ParentID, int ID, string s)
        {
            switch ((FldID_Main)ParentID)
            {
                case FldID_Main.JourKey_KeySuiting_SubCont_Struct:
                case FldID_Main.JourKey_Key_SubCont_Struct:
                    GetStruct(GetFlag((FldID_Main)ParentID)).Item_Load(ID, s);
                    return;
            }
            base.Item_Load(ParentID, ID, s);
        }
        public override void Item_Save(StringBuilder FlatTree, FldID_Main FldID, MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld, object Value)
        {
            switch (Fld.p_FldID)
            {
                case FldID_Main.JourKey_KeySuiting_SubCont_Struct:
                case FldID_Main.JourKey_Key_SubCont_Struct:
                    // The parent ID written is the field ID, which Item_Load switches on when
                    // reading back. The Value argument is not used for these two fields.
                    GetStruct(GetFlag(Fld.p_FldID)).ToFlatTree(FlatTree, (int)Fld.p_FldID);
                    return;
            }
            base.Item_Save(FlatTree, FldID, Fld, Value);
        }
        public MyCont_Struct p_KeySuiting_Struct
        {
            get
            {
                return (MyCont_Struct)GetValue(m_Fld_KeySuiting_Struct);
            }
            set
            {
                SetValue(m_Fld_KeySuiting_Struct, value);
            }
        }
        public MyCont_Struct p_Key_Struct
        {
            get
            {
                return (MyCont_Struct)GetValue(m_Fld_Key_Struct);
            }
            set
            {
                SetValue(m_Fld_Key_Struct, value);
            }
        }
    }
}
