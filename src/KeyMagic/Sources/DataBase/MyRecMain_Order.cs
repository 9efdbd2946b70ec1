/*
 * Represents one order row. Columns are read and written by field ID through the base record, and
 * a few field descriptors are cached in static fields when the type loads. The container column
 * becomes a MyCont_Ord, whose addresses feed the virtual display columns. Status changes go
 * through SetStatus, which stamps the time and the user. NewJour then builds a journal record from
 * the current p_Status, so it must follow the status change. The static loaders gather the orders
 * that keys or cylinders refer to, and the keys, cylinders and suitings an order affects.
 */
using CommonClasses;
using CommonControls;
using System;
using System.Collections.Generic;
using System.Linq;
using static KeyMagic.Sources.DataBase.MyDbMaster<KeyMagic.Sources.DataBase.TblID_Main, KeyMagic.Sources.DataBase.FldID_Main>;

namespace KeyMagic.Sources.DataBase
{
    public class MyRecMain_Order : MyRecB, IMyRecMain_Status
    {
        #region Construction

        public override TblID_Main p_TblID { get { return TblID_Main.Order; } }

        public static MyFldMain Fld_ID;
        public static MyFldMain Fld_LockSys_ID;
        public static MyFldMain Fld_Guid;
        public static MyFldMain Fld_Number;
        public static MyFldMain Fld_Status;

        /// <summary>
        /// Looks up the field descriptors once per type. p_LockSysID, p_Guid, p_Number, p_Status
        /// and GetForeignRec_LockSys use these cached objects, while the other columns pass field
        /// IDs directly.
        /// </summary>
        static MyRecMain_Order()
        {
            Fld_ID = MyFldMain.Get(FldID_Main.Order_ID);
            Fld_LockSys_ID = MyFldMain.Get(FldID_Main.Order_FK_LockSys_ID);
            Fld_Guid = MyFldMain.Get(FldID_Main.Order_GUID);
            Fld_Number = MyFldMain.Get(FldID_Main.Order_Number);
            Fld_Status = MyFldMain.Get(FldID_Main.Order_Status);
        }

        public MyRecMain_Order(MyDbB Db, object[] SqlValues) : base(Db, SqlValues) { }

        /// <summary>
        /// A new record gets a MyCont_Ord built from null, and a loaded record wraps the raw
        /// database value. Either way p_Container has an object that GetCellInfo can read addresses
        /// from.
        /// </summary>
        public override object Value_Init(MyFldB Fld)
        {
            if (Fld.p_FldID == FldID_Main.Order_Container)
                return new MyCont_Ord(null);
            return base.Value_Init(Fld);
        }
        public override object Value_ConvertFromDb(MyFldB Fld, object Value)
        {
            if (Fld.p_FldID == FldID_Main.Order_Container)
                return new MyCont_Ord(Value);
            return base.Value_ConvertFromDb(Fld, Value);
        }
        /// <summary>
        /// The virtual display columns have no stored value. Their text is built on demand from the
        /// linked lock system record or from one of the four container addresses. Every other
        /// column falls through to the base.
        /// </summary>
        public override MyCellInfo GetCellInfo(object o, params object[] p)
        {
            MyFldMain Fld = MyCellInfo.Extract<MyFldMain>(o);

            if (Fld != null)
            {
                switch (Fld.p_FldID)
                {
                    case FldID_Main.Order_LockSys_VirtDisp: return new MyCellInfo(MyRecMain_LockSys.FormatDispText(GetForeignRec_LockSys()));
                    case FldID_Main.Order_Billing_VirtDisp: return new MyCellInfo(p_Container.p_Addr_Billing.GetDispText());
                    case FldID_Main.Order_Recipient_VirtDisp: return new MyCellInfo(p_Container.p_Addr_Recipient.GetDispText());
                    case FldID_Main.Order_Sender_VirtDisp: return new MyCellInfo(p_Container.p_Addr_Sender.GetDispText());
                    case FldID_Main.Order_Shipping_VirtDisp: return new MyCellInfo(p_Container.p_Addr_Shipping.GetDispText());
                }
            }
            return base.GetCellInfo(o, p);
        }

        /// <summary>
        /// The checks run in order: a protected order is refused first, then an order that still
        /// has any key or cylinder loaded for it, and only then do the base rules decide.
        /// </summary>
        public override DeleteState CanDelete()
        {
            if (this.p_ProtectType == ProtectType.Protected)
                return DeleteState.Protect;
            if (DbM_Cluster.M.LoadList_Key_ByOrder(this, true, null).Count > 0 || DbM_Cluster.M.LoadList_Cyl_ByOrder(this, true, null).Count > 0)
                return DeleteState.Order_With_KeyCyl;
            return base.CanDelete();
        }

        #endregion

        #region IMyRecMain_Status Members

        /// <summary>
        /// For status purposes an order counts as one unit with no connected record. Quantity is
        /// always 1 and the connection ID always 0, both setters discard the value, and GetConRec
        /// returns null.
        /// </summary>
        public int p_Quantity { get { return 1; } set { } }

        public int p_StatConID { get { return 0; } set { } }

        public MyRecB GetConRec()
        {
            return null;
        }

        /// <summary>
        /// Writes only on a real change, then stamps the current time and the current user's last
        /// login name. Returns true only if the status changed. Example: if the status is already
        /// Ord_Ordered, SetStatus_Ordered returns false and LastStatUpd is left untouched.
        /// </summary>
        public bool SetStatus(Status s)
        {
            if (p_Status != s)
            {
                p_Status = s;
                p_LastStatUpd = DateTime.Now;
                p_LastStatUser = DbM_Cluster.M.p_Rec_User.p_LastLoginName;
                return true;
            }
            return false;
        }

        public bool SetStatus_Ordered()
        {
            return SetStatus(Status.Ord_Ordered);
        }

        /// <summary>
        /// The new status is read from p_Status, so call SetStatus first and pass the previous
        /// value as StatOld. A null Rec gives connection ID 0. The built journal record is returned
        /// to the caller.
        /// </summary>
        public IMyRecMain_Jour NewJour(Status StatOld, MyRecB Rec)
        {
            MyRecMain_JourOrd Jour = DbM_Cluster.M.NewRec<MyRecMain_JourOrd>();
            Jour.p_MainID = p_ID;
            Jour.p_ConID = Rec == null ? 0 : Rec.p_ID;
            Jour.p_StatusOld = StatOld;
            Jour.p_StatusNew = p_Status;
            Jour.p_StatUser = DbP_Cluster.User_LoggedIn_Name;
            Jour.p_Date = DateTime.Now;
            // Copies, with CpyFld_NoNull, each non-virtual field that the journal map ties to
            // exactly one order field (FldA set, FldB null). Any other mapping is not copied; a
            // debug message box names that field instead.
            foreach (var p in MyJourInfo.m_Dict_Orig2Jour[Jour.p_TblID].Where(p => !p.Key.p_IsVirtual))
            {
                if (p.Value.m_FldA != null && p.Value.m_FldB == null)
                    Jour.CpyFld_NoNull(this, p.Key, p.Value.m_FldA);
                else
                    MyEnvironment.ShowDebugMsgBox(string.Format("Check Fld: {0}", p.Key));
            }
            return Jour;
        }

        #endregion

        #region Foreign Rec

        public MyRecMain_LockSys GetForeignRec_LockSys()
        {
            return GetForeignRec(Fld_LockSys_ID) as MyRecMain_LockSys;
        }

        /// <summary>
        /// Loads each referenced order once: ID 0 means no order and is skipped, and the hash set
        /// rejects repeats. Example: order IDs 5, 0, 5, 7 load orders 5 and 7. Orders that fail to
        /// load are left out. A cancellation ends the loop and returns what was gathered so far.
        /// </summary>
        public static MyList<MyGridRowBase> LoadRec_AllByKeyAndCylList(IEnumerable<IMyRecMain_KeyOrCyl> ListKeyCyl, IMyWorker Worker)
        {
            MyList<MyGridRowBase> List = new MyList<MyGridRowBase>();
            MyHashSet<int> Hash = new MyHashSet<int>();
            foreach (IMyRecMain_KeyOrCyl KeyOrCyl in ListKeyCyl)
            {
                if (Worker != null && Worker.p_IsCancellationPending)
                    break;
                if (KeyOrCyl.p_OrderID == 0 || !Hash.Add(KeyOrCyl.p_OrderID))
                    continue;
                MyRecMain_Order Order = DbM_Cluster.M.LoadRec_ByPrimaryId<MyRecMain_Order>(KeyOrCyl.p_OrderID, Worker);
                if (Order != null)
                    List.Add(Order);
            }
            return List;
        }

        /// <summary>
        /// Fills the caller's collections. DictKey and DictCyl get the order's own keys and
        /// cylinders by record ID, the Other dictionaries get further affected ones, and the
        /// suiting sets get related suitings. With FullMatrix, everything in each lock system the
        /// order's items use is taken. With KeyCyl_Affected, the suitings of the order's items are
        /// followed to their other keys and cylinders. Otherwise only the suitings are gathered. A
        /// null order or a cancellation returns early and can leave the collections partly filled.
        /// </summary>
        public static void LoadList_Affected(MyRecMain_Order Order, bool KeyCyl_Affected, bool FullMatrix,
                                             MyDictionary<int, MyGridRowBase> DictKey, MyDictionary<int, MyGridRowBase> DictKeyOther,
                                             MyDictionary<int, MyGridRowBase> DictCyl, MyDictionary<int, MyGridRowBase> DictCylOther,
                                             MyHashSet<MyGridRowBase> HashKeySuiting, MyHashSet<MyGridRowBase> HashCylSuiting,
                                             IMyWorker Worker)
        {
            if (Order == null)
                return;

            using (MyList<MyGridRowBase> ListKey = DbM_Cluster.M.LoadList_Key_ByOrder(Order, true, Worker))
            using (MyList<MyGridRowBase> ListCyl = DbM_Cluster.M.LoadList_Cyl_ByOrder(Order, true, Worker))
            {
                if (MyDbB.IsCancellationPending(Worker))
                    return;
                foreach (MyGridRowBase Key in ListKey)
                    DictKey.TryAdd(((MyRecB)Key).p_ID, Key);
                foreach (MyGridRowBase Cyl in ListCyl)
                    DictCyl.TryAdd(((MyRecB)Cyl).p_ID, Cyl);

                if (FullMatrix)
                {
                    // Gathers the lock system IDs of all the order's keys and cylinders, without 0
                    // and without repeats, so each lock system is loaded only once.
                    MyHashSet<int> Hash_LockSysID = new MyHashSet<int>(ListKey.Concat(ListCyl).Select(x => ((IMyRecMain_KeyOrCyl)x).p_LockSysID).Where(id => id != 0));
                    foreach (int LockSysID in Hash_LockSysID)
                    {
                        if (MyDbB.IsCancellationPending(Worker))
                            return;
                        // Skipping IDs already in DictKey keeps a record out of the Other
                        // dictionary when it is already listed as the order's own; the cylinder
                        // loop does the same.
                        foreach (MyGridRowBase Key in DbM_Cluster.M.LoadList_Key_ByLockSys(LockSysID, true, Worker))
                            if (!DictKey.ContainsKey(((MyRecB)Key).p_ID))
                                DictKeyOther.TryAdd(((MyRecB)Key).p_ID, Key);
                        foreach (MyGridRowBase Cyl in DbM_Cluster.M.LoadList_Cyl_ByLockSys(LockSysID, true, Worker))
                            if (!DictCyl.ContainsKey(((MyRecB)Cyl).p_ID))
                                DictCylOther.TryAdd(((MyRecB)Cyl).p_ID, Cyl);
                        HashKeySuiting.AddRange(MyLockSys_Cache.GetList(LockSysID, TblID_Main.KeySuiting));
                        HashCylSuiting.AddRange(MyLockSys_Cache.GetList(LockSysID, TblID_Main.CylSuiting));
                    }
                }
                else if (KeyCyl_Affected)
                {
                    using (MyHashSet<MyGridRowBase> KeySuitings_All = new MyHashSet<MyGridRowBase>())
                    using (MyHashSet<MyGridRowBase> CylSuitings_All = new MyHashSet<MyGridRowBase>())
                    {
                        // The helper fills HashKeySuiting and HashCylSuiting, which the two loops
                        // below use to find other keys and cylinders. The two All sets are not
                        // used after this call and are disposed.
                        MyRecMain_Suiting.LoadList_Affected_ByKeyCyl(ListKey, ListCyl, KeySuitings_All, CylSuitings_All, HashKeySuiting, HashCylSuiting, Worker);
                        if (MyDbB.IsCancellationPending(Worker))
                            return;
                    }
                    foreach (MyGridRowBase Key in DbM_Cluster.M.LoadList_Key_BySuiting(HashKeySuiting, Worker))
                        if (!DictKey.ContainsKey(((MyRecB)Key).p_ID))
                            DictKeyOther.TryAdd(((MyRecB)Key).p_ID, Key);
                    foreach (MyGridRowBase Cyl in DbM_Cluster.M.LoadList_Cyl_BySuiting(HashCylSuiting, Worker))
                        if (!DictCyl.ContainsKey(((MyRecB)Cyl).p_ID))
                            DictCylOther.TryAdd(((MyRecB)Cyl).p_ID, Cyl);
                }
                else
                {
                    // Key suitings are loaded with the side A flag only, cylinder suitings with
                    // both side A and side B flags.
                    HashKeySuiting.AddRange(DbM_Cluster.M.LoadList_Suiting_ByKeyOrCyl(MyTblMain.p_Key, ListKey, LoadRecFlag.Load_SideA, Worker));
                    HashCylSuiting.AddRange(DbM_Cluster.M.LoadList_Suiting_ByKeyOrCyl(MyTblMain.p_Cyl, ListCyl, LoadRecFlag.Load_SideA | LoadRecFlag.Load_SideB, Worker));
                }
            }
        }

        #endregion

        #region Columns

        public MyCont_Ord p_Container { get { return GetValue<MyCont_Ord>(FldID_Main.Order_Container); } set { SetValue(FldID_Main.Order_Container, value); } }
        public int p_LockSysID { get { return GetValue<int>(Fld_LockSys_ID); } set { SetValue(Fld_LockSys_ID, value); } }
        public Guid p_Guid { get { return GetValue<Guid>(Fld_Guid); } set { SetValue(Fld_Guid, value); } }
        public string p_Number { get { return GetValue<string>(Fld_Number); } set { SetValue(Fld_Number, value); } }
        public Status p_Status { get { return GetValue<Status>(Fld_Status); } set { SetValue(Fld_Status, value); } }
        public OrderType p_Type { get { return GetValue<OrderType>(FldID_Main.Order_Type); } set { SetValue(FldID_Main.Order_Type, value); } }
        public ShipmentType p_ShipmentType { get { return GetValue<ShipmentType>(FldID_Main.Order_ShipmentType); } set { SetValue(FldID_Main.Order_ShipmentType, value); } }
        public string p_Commission { get { return GetValue<string>(FldID_Main.Order_Commission); } set { SetValue(FldID_Main.Order_Commission, value); } }
        public DateTime p_Date { get { return GetValue<DateTime>(FldID_Main.Order_Date); } set { SetValue(FldID_Main.Order_Date, value); } }
        public DateTime p_Date_Target { get { return GetValue<DateTime>(FldID_Main.Order_Date_Target); } set { SetValue(FldID_Main.Order_Date_Target, value); } }
        public DateTime p_DeliveryDate { get { return GetValue<DateTime>(FldID_Main.Order_DeliveryDate); } set { SetValue(FldID_Main.Order_DeliveryDate, value); } }
        public DateTime p_LastStatUpd { get { return GetValue<DateTime>(FldID_Main.Order_LastStatUpd); } set { SetValue(FldID_Main.Order_LastStatUpd, value); } }
        public string p_LastStatUser { get { return GetValue<string>(FldID_Main.Order_LastStatUser); } set { SetValue(FldID_Main.Order_LastStatUser, value); } }
        public DateTime p_ImportDate { get { return GetValue<DateTime>(FldID_Main.Order_ImportDate); } set { SetValue(FldID_Main.Order_ImportDate, value); } }
        public string p_Note { get { return GetValue<string>(FldID_Main.Order_Note); } set { SetValue(FldID_Main.Order_Note, value); } }
        public ProtectType p_ProtectType { get { return GetValue<ProtectType>(FldID_Main.Order_ProtectType); } set { SetValue(FldID_Main.Order_ProtectType, value); } }

        #endregion
    }
}
