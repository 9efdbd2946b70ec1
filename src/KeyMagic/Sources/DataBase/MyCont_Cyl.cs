/*
 * Keeps a record of the Cyl table that holds two nested structure containers, one per side, next
 * to its ordinary fields. A side flag picks which field GetStruct and SetStruct use. When the flat
 * tree is loaded or saved, items under either structure field go to the matching nested container,
 * and all other items go to the base class.
 */
using CommonClasses;
using System.Text;

namespace KeyMagic.Sources.DataBase
{
    public class MyCont_Cyl : MyDbMaster<TblID_Main, FldID_Main>.MyContB
    {
        public override MyDbMaster<TblID_Main, FldID_Main>.MyTblB p_Tbl => MyTblMain.p_Cyl;

        /// <summary>
        /// Shared field descriptors through which GetStruct and SetStruct reach the two nested
        /// structures.
        /// </summary>
        public static MyFldMain m_Fld_StructA = MyFldMain.Get(FldID_Main.Cyl_SubCont_StructA);
        public static MyFldMain m_Fld_StructB = MyFldMain.Get(FldID_Main.Cyl_SubCont_StructB);

        public MyCont_Cyl(object FlatTree) : base(FlatTree)
        {
        }

        /// <summary>
        /// Gives each side field a new empty structure by default, so the cast in GetStruct has a
        /// container to return.
        /// </summary>
        public override object InitValue(MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld)
        {
            switch (Fld.p_FldID)
            {
                case FldID_Main.Cyl_LastUser: return DbM_Cluster.M.p_Rec_User.p_LastLoginName;
                case FldID_Main.Cyl_SubCont_StructA:
                case FldID_Main.Cyl_SubCont_StructB: return new MyCont_Struct();
                default: return base.InitValue(Fld);
            }
        }

    /// <summary>
    /// Maps a structure field ID to its side flag so that Item_Load and Item_Save can reuse
    /// GetStruct, and gives None for any other field.
    /// </summary>
    private RecFlag GetFlag(FldID_Main FldID)
        {
            switch (FldID)
            {
                case FldID_Main.Cyl_SubCont_StructA: return RecFlag.SideA;
                case FldID_Main.Cyl_SubCont_StructB: return RecFlag.SideB;
                default: return RecFlag.None;
            }
        }

        /// <summary>
        /// SideA is tested first, so a flag with both bits set returns the A structure. With
        /// neither bit set, the new structure returned is not stored in the record.
        /// </summary>
        public MyCont_Struct GetStruct(RecFlag Flag)
        {
            if (DbM_Common.IsFlagSet(Flag, RecFlag.SideA))
                return (MyCont_Struct)GetValue(m_Fld_StructA);

            if (DbM_Common.IsFlagSet(Flag, RecFlag.SideB))
                return (MyCont_Struct)GetValue(m_Fld_StructB);

            MyEnvironment.ShowDebugMsgBox("RecQryFlag: Flag not set");
            return new MyCont_Struct();
        }

        /// <summary>
        /// Uses the same order as GetStruct, and stores nothing when neither bit is set.
        /// </summary>
        public void SetStruct(RecFlag Flag, MyCont_Struct Struct)
        {
            if (DbM_Common.IsFlagSet(Flag, RecFlag.SideA))
            {
                SetValue(m_Fld_StructA, Struct);
                return;
            }
            if (DbM_Common.IsFlagSet(Flag, RecFlag.SideB))
            {
                SetValue(m_Fld_StructB, Struct);
                return;
            }
            MyEnvironment.ShowDebugMsgBox("RecQryFlag: Flag not set");
        }


        public override void Item_Load(int ParentID, int ID, string s)
        {
            switch (ParentID)
            {
                case (int)FldID_Main.Cyl_SubCont_StructA:
                case (int)FldID_Main.Cyl_SubCont_StructB:
                    GetStruct(GetFlag((FldID_Main)ParentID)).Item_Load(ID, s);
                    return;
                default: base.Item_Load(ParentID, ID, s); return;
            }
        }

        public override void Item_Save(StringBuilder FlatTree, FldID_Main FldID, MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld, object Value)
        {
            switch (Fld.p_FldID)
            {
                case FldID_Main.Cyl_SubCont_StructA:
                case FldID_Main.Cyl_SubCont_StructB:
                    // Writes the stored structure with its field ID as the parent and ignores
                    // Value.
                    GetStruct(GetFlag(Fld.p_FldID)).ToFlatTree(FlatTree, (int)Fld.p_FldID);
                    return;
                default: base.Item_Save(FlatTree, FldID, Fld, Value); return;
            }
        }
    }
}
