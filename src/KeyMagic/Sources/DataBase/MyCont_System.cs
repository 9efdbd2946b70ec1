/*
 * Represents the system record, whose template is a nested MyCont_AllUser_Template sub-container
 * stored under System_SubCont_Template. The constructor wraps the flat-tree parse in the
 * template's two load steps. Item_Load and Item_Save route the template's entries to it, while
 * other fields go to the base class.
 */
using System.Text;

namespace KeyMagic.Sources.DataBase
{
    public class MyCont_System : MyDbMaster<TblID_Main, FldID_Main>.MyContB
    {
        public static MyFldMain m_Fld_Template = MyFldMain.Get(FldID_Main.System_SubCont_Template);

        public override MyDbMaster<TblID_Main, FldID_Main>.MyTblB p_Tbl { get { return MyTblMain.p_System; } }

        /// <summary>
        /// Load_Step1 precedes FromFlatTree, so the template has taken that step before Item_Load
        /// forwards its entries. Load_Step2AndCheckAndFix follows once all entries are read. A null
        /// FlatTree skips both.
        /// </summary>
        public MyCont_System(object FlatTree)
        {
            if (FlatTree != null)
            {
                p_Template.Load_Step1();
                FromFlatTree((string)FlatTree);
                p_Template.Load_Step2AndCheckAndFix();
            }
        }

        public override object InitValue(MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld)
        {
            if (Fld.p_FldID == FldID_Main.System_SubCont_Template)
                return new MyCont_AllUser_Template();
            return base.InitValue(Fld);
        }

        public override void Item_Load(int ParentID, int ID, string s)
        {
            if (ParentID == (int)FldID_Main.System_SubCont_Template)
                p_Template.Item_Load(ID, s);
            else
                base.Item_Load(ParentID, ID, s);
        }

        public override void Item_Save(StringBuilder FlatTree, FldID_Main FldID, MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld, object Value)
        {
            if (Fld.p_FldID == FldID_Main.System_SubCont_Template)
                p_Template.ToFlatTree(FlatTree, (int)Fld.p_FldID);
            else
                base.Item_Save(FlatTree, FldID, Fld, Value);
        }

        public MyCont_AllUser_Template p_Template { get { return (MyCont_AllUser_Template)GetValue(m_Fld_Template); } set { SetValue(m_Fld_Template, value); } }
    }
}
