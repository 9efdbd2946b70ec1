/*
 * Represents an order record holding four address sub-containers: billing, recipient, sender and
 * shipping. Each is a MyCont_AddressOrd stored under its own field. The constructor brackets the
 * flat-tree parse with the load steps of all four addresses. Item_Load routes entries to the
 * address whose field ID matches the parent ID, and Item_Save writes each address as a nested flat
 * tree under its field ID. IsAddrFld is the test both routing methods use to tell address fields
 * from plain ones.
 */
using CommonClasses;
using System.Text;

namespace KeyMagic.Sources.DataBase
{
    public class MyCont_Ord : MyDbMaster<TblID_Main, FldID_Main>.MyContB
    {
        public static MyFldMain m_Fld_Billing = MyFldMain.Get(FldID_Main.Order_SubCont_Billing);
        public static MyFldMain m_Fld_Recipient = MyFldMain.Get(FldID_Main.Order_SubCont_Recipient);
        public static MyFldMain m_Fld_Sender = MyFldMain.Get(FldID_Main.Order_SubCont_Sender);
        public static MyFldMain m_Fld_Shipping = MyFldMain.Get(FldID_Main.Order_SubCont_Shipping);

        public override MyDbMaster<TblID_Main, FldID_Main>.MyTblB p_Tbl => MyTblMain.p_Order;

        /// <summary>
        /// Each address takes its first load step before FromFlatTree, so entries forwarded through
        /// Item_Load reach it after that step. Its second step, with check-and-fix, runs after all
        /// entries are read. A null FlatTree skips all of this.
        /// </summary>
        public MyCont_Ord(object FlatTree)
        {
            if (FlatTree != null)
            {
                foreach (MyFldMain Fld in new MyFldMain[] { m_Fld_Billing, m_Fld_Recipient, m_Fld_Sender, m_Fld_Shipping })
                    GetAddr(Fld).Load_Step1();
                FromFlatTree((string)FlatTree);
                foreach (MyFldMain Fld in new MyFldMain[] { m_Fld_Billing, m_Fld_Recipient, m_Fld_Sender, m_Fld_Shipping })
                    GetAddr(Fld).Load_Step2AndCheckAndFix();
            }
        }

        public override object InitValue(MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld)
        {
            switch (Fld.p_FldID)
            {
                case FldID_Main.Order_LastUser: return DbM_Cluster.M.p_Rec_User.p_LastLoginName;
                case FldID_Main.Order_SubCont_Billing:
                case FldID_Main.Order_SubCont_Recipient:
                case FldID_Main.Order_SubCont_Sender:
                case FldID_Main.Order_SubCont_Shipping: return new MyCont_AddressOrd();
                default: return base.InitValue(Fld);
            }
        }

        private static bool IsAddrFld(int FldID)
        {
            switch ((FldID_Main)FldID)
            {
                case FldID_Main.Order_SubCont_Billing:
                case FldID_Main.Order_SubCont_Recipient:
                case FldID_Main.Order_SubCont_Sender:
                case FldID_Main.Order_SubCont_Shipping: return true;
                default: return false;
            }
        }

        /// <summary>
        /// The hard cast throws InvalidCastException when the field holds something other than a
        /// MyCont_AddressOrd, so pass only the four address fields.
        /// </summary>
        public MyCont_AddressOrd GetAddr(MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld)
        {
            return (MyCont_AddressOrd)GetValue(Fld);
        }

        public override void Item_Load(int ParentID, int ID, string s)
        {
            // The int parent ID is turned back into its field descriptor; for example, the
            // Order_SubCont_Sender ID selects the sender address.
            if (IsAddrFld(ParentID))
                GetAddr(MyFldMain.Get((FldID_Main)ParentID)).Item_Load(ID, s);
            else
                base.Item_Load(ParentID, ID, s);
        }

        public override void Item_Save(StringBuilder FlatTree, FldID_Main FldID, MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld, object Value)
        {
            if (IsAddrFld((int)Fld.p_FldID))
                GetAddr(Fld).ToFlatTree(FlatTree, (int)Fld.p_FldID);
            else
                base.Item_Save(FlatTree, FldID, Fld, Value);
        }

        public MyCont_AddressOrd p_Addr_Billing { get { return GetAddr(m_Fld_Billing); } set { SetValue(m_Fld_Billing, value); } }
        public MyCont_AddressOrd p_Addr_Recipient { get { return GetAddr(m_Fld_Recipient); } set { SetValue(m_Fld_Recipient, value); } }
        public MyCont_AddressOrd p_Addr_Sender { get { return GetAddr(m_Fld_Sender); } set { SetValue(m_Fld_Sender, value); } }
        public MyCont_AddressOrd p_Addr_Shipping { get { return GetAddr(m_Fld_Shipping); } set { SetValue(m_Fld_Shipping, value); } }
    }
}
