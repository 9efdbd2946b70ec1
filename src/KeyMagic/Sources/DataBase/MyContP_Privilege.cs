/*
 * Settings record holding one sub-container of user privileges. It forwards that field's default
 * creation, item loading and saving to the sub-container and leaves every other field to the base
 * class. Loading from a flat-tree string runs around the parse: prepare the sub-container, parse,
 * then finish and check it.
 */
using System;
using System.Text;

namespace KeyMagic.Sources.DataBase
{
    public class MyContP_Privilege : MyDbMaster<TblID_AppData, FldID_AppData>.MyContB
    {
        /// <summary>
        /// Descriptor of the sub-container field, resolved once and used by p_Privilege.
        /// </summary>
        public static MyFldProgSett m_Fld_Privilege = MyFldProgSett.Get(FldID_AppData.Privilege_SubCont_Privilege);

        public override MyDbMaster<TblID_AppData, FldID_AppData>.MyTblB p_Tbl { get { return MyTblProgSett.p_Privilege; } }

        /// <summary>
        /// A null argument leaves the record at its defaults; a non-null one has to be a string, or
        /// the cast throws.
        /// </summary>
        public MyContP_Privilege(object FlatTree)
        {
            if (FlatTree != null)
            {
                // Step1 runs before parsing and Step2 after it, so the items Item_Load routes to
                // the sub-container land in a prepared object and are then checked together.
                p_Privilege.Load_Step1();
                FromFlatTree((string)FlatTree);
                p_Privilege.Load_Step2AndCheckAndFix();
            }
        }

        /// <summary>
        /// Swaps in a new sub-container initialised from the Guid instead of changing the current
        /// one in place.
        /// </summary>
        public void Init(Guid g)
        {
            MyCont_User_Privilege Privilege = new MyCont_User_Privilege();
            Privilege.Init(g);
            p_Privilege = Privilege;
        }

        /// <summary>
        /// The default value of the sub-container field is a new, empty privilege container.
        /// </summary>
        public override object InitValue(MyDbMaster<TblID_AppData, FldID_AppData>.MyFldB Fld)
        {
            if (Fld.p_FldID == FldID_AppData.Privilege_SubCont_Privilege)
                return new MyCont_User_Privilege();
            return base.InitValue(Fld);
        }

        /// <summary>
        /// Items whose parent is the sub-container field go to the sub-container with only their
        /// own ID; all other items are parsed by the base class.
        /// </summary>
        public override void Item_Load(int ParentID, int ID, string s)
        {
            if (ParentID == (int)FldID_AppData.Privilege_SubCont_Privilege)
                p_Privilege.Item_Load(ID, s);
            else
                base.Item_Load(ParentID, ID, s);
        }

        public override void Item_Save(StringBuilder FlatTree, FldID_AppData FldID, MyDbMaster<TblID_AppData, FldID_AppData>.MyFldB Fld, object Value)
        {
            // Writes the sub-container's own flat tree under the field's ID in place of the field
            // value.
            if (Fld.p_FldID == FldID_AppData.Privilege_SubCont_Privilege)
                p_Privilege.ToFlatTree(FlatTree, (int)Fld.p_FldID);
            else
                base.Item_Save(FlatTree, FldID, Fld, Value);
        }

        public MyCont_User_Privilege p_Privilege { get { return (MyCont_User_Privilege)GetValue(m_Fld_Privilege); } set { SetValue(m_Fld_Privilege, value); } }
    }
}
