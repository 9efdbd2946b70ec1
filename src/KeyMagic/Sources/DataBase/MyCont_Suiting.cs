/*
 * Container for the suiting table's flat-tree data, with a nested MyCont_Struct held in the
 * Suiting_SubCont_Struct field. The constructor parses a flat-tree string, Item_Load routes one
 * parent's entries into the nested structure, and Item_Save writes that structure back under the
 * field's ID.
 */
using CommonClasses;
using CommonControls;
using System.Text;
using System.Windows.Forms;

namespace KeyMagic.Sources.DataBase
{
    public class MyCont_Suiting : MyDbMaster<TblID_Main, FldID_Main>.MyContB
    {
        public override MyDbMaster<TblID_Main, FldID_Main>.MyTblB p_Tbl { get { return MyTblMain.p_Suiting; } }

        public MyCont_Suiting(object FlatTree)
        {
            if (FlatTree != null) FromFlatTree((string)FlatTree);
        }

        public override object InitValue(MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld) {
            switch (Fld.p_FldID) {
                // A new suiting records the current user's last login name.
                case FldID_Main.Suiting_LastUser: return DbM_Cluster.M.p_Rec_User.p_LastLoginName;
                case FldID_Main.Suiting_SubCont_Struct: return new MyCont_Struct();
                default: return base.InitValue(Fld);
            }
        }

        public override void Item_Load(int ParentID, int ID, string s) {
            // Entries under this parent ID belong to the nested structure and are passed to
            // p_Struct.
            if (ParentID == 2137) p_Struct.Item_Load(ID, s);
            else base.Item_Load(ParentID, ID, s);
        }

        public override void Item_Save(StringBuilder FlatTree, FldID_Main FldID, MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld, object Value)
        {
            if (Fld.p_FldID == FldID_Main.Suiting_SubCont_Struct)
                p_Struct.ToFlatTree(FlatTree, (int)Fld.p_FldID);
            else base.Item_Save(FlatTree, FldID, Fld, Value);
        }

        public static MyFldMain m_Fld_Struct = MyFldMain.Get(FldID_Main.Suiting_SubCont_Struct);
        public MyCont_Struct p_Struct { get { return (MyCont_Struct)GetValue(m_Fld_Struct); } set { SetValue(m_Fld_Struct, value); } }
    }
} //end of namespace KeyMagic.Sources.DataBase
