/*
 * Edits address lists either in the application store (InProgSett) or in the open project. Load
 * splits the addresses into a fixed list and an other list. AddNew and Remove change only the
 * other list and track which addresses are new and which are deleted. Save first applies control
 * edits to every item and then writes inserts, updates and deletes to the matching store. The
 * tracking sets are cleared after each save.
 */
using System;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlgData_ProgSettAddress : IDisposable
    {
        public bool InProgSett { get; private set; }
        public MyList<MyCtrlSetAddrData> p_List_Fix { get; private set; }
        public MyList<MyCtrlSetAddrData> p_List_Other { get; private set; }

        /// <summary>
        /// m_List_Del holds addresses that existed before and were removed. m_Hash_New holds
        /// addresses created since the last save.
        /// </summary>
        private MyList<IMyAddress> m_List_Del = new MyList<IMyAddress>();
        private MyHashSet<IMyAddress> m_Hash_New = new MyHashSet<IMyAddress>();

        public MyDlgData_ProgSettAddress(bool InProgSett)
        {
            this.InProgSett = InProgSett;
            p_List_Fix      = new MyList<MyCtrlSetAddrData>();
            p_List_Other    = new MyList<MyCtrlSetAddrData>();
        }

        public void Load()
        {
            p_List_Fix.Clear();
            p_List_Other.Clear();

            if (InProgSett)
            {
                foreach (MyRecAppData_Address Rec in DbP_Cluster.GetList_Addr())
                {
                    // In the application store, system records go into the fixed list, and each
                    // one's read-only flag depends on its guid.
                    if (Rec.p_IsSystem)
                        p_List_Fix.Add(new MyCtrlSetAddrData(Rec, MyRecAppData_Address.IsReadOnly(Rec.p_Guid)));
                    else
                        p_List_Other.Add(new MyCtrlSetAddrData(Rec, false));
                }
            }
            else
            {
                foreach (MyGridRowBase Row in DbM_Cluster.M.m_Address_Cache.GetListAll())
                {
                    IMyAddress Addr = ((MyGridRow_Address)Row).m_Address;
                    // In a project, an address whose guid also exists in the application store is
                    // fixed and read-only. All others are editable.
                    if (DbP_Cluster.GetRec_Addr(Addr.AddrGuid) != null)
                        p_List_Fix.Add(new MyCtrlSetAddrData(Addr, true));
                    else
                        p_List_Other.Add(new MyCtrlSetAddrData(Addr, false));
                }
            }

            // Both lists are sorted with the same address comparison.
            Comparison<MyCtrlSetAddrData> Cmp = (A, B) => MyRecAppData_Address.Compare(A.Address, B.Address);
            p_List_Fix.Sort(Cmp);
            p_List_Other.Sort(Cmp);
        }

        public MyCtrlSetAddrData AddNew(string Desc)
        {
            IMyAddress Addr;
            if (InProgSett)
            {
                MyRecAppData_Address Rec = DbP_Cluster.Cus_NewRec_Address();
                Rec.p_Guid = Guid.NewGuid();
                Addr = Rec;
            }
            else
            {
                MyRecMain_Address Rec = DbM_Cluster.M.NewRec<MyRecMain_Address>();
                Rec.p_Guid = Guid.NewGuid();
                Addr = Rec;
            }
            Addr.AddrDesc = Desc;
            m_Hash_New.Add(Addr);

            MyCtrlSetAddrData Data = new MyCtrlSetAddrData(Addr, false);
            // A new address is marked modified so that Save writes it.
            Data.p_Modified = true;
            p_List_Other.Add(Data);
            return Data;
        }

        public bool Remove(MyCtrlSetAddrData Data)
        {
            // Only editable items in the other list can be removed. Fixed items never can.
            if (Data == null || Data.p_ReadOnly || !p_List_Other.Remove(Data)) return false;
            // An address added and removed before saving is simply dropped, so nothing is deleted
            // for it.
            if (!m_Hash_New.Remove(Data.Address)) m_List_Del.Add(Data.Address);
            return true;
        }

        public void Save()
        {
            // Edits are applied to every item before the p_Modified checks below.
            foreach (MyCtrlSetAddrData Data in p_List_Fix) Data.Apply();
            foreach (MyCtrlSetAddrData Data in p_List_Other) Data.Apply();

            if (InProgSett)
            {
                MyList<MyRecAppData_Address> List_InsOrUpd = new MyList<MyRecAppData_Address>();
                MyList<MyRecAppData_Address> List_Del = new MyList<MyRecAppData_Address>();
                // In the application store, modified editable fixed items and modified other items
                // go to one synch call together with the deletions.
                foreach (MyCtrlSetAddrData Data in p_List_Fix) if (!Data.p_ReadOnly && Data.p_Modified) List_InsOrUpd.Add((MyRecAppData_Address)Data.Address);
                foreach (MyCtrlSetAddrData Data in p_List_Other) if (Data.p_Modified) List_InsOrUpd.Add((MyRecAppData_Address)Data.Address);
                foreach (IMyAddress Addr in m_List_Del) List_Del.Add((MyRecAppData_Address)Addr);
                DbP_Cluster.Synch_Addr(List_InsOrUpd, List_Del);
            }
            else
            {
                // In a project, fixed items are never written. Deletes run first, then new records
                // are inserted and other modified records are updated.
                foreach (IMyAddress Addr in m_List_Del) ((MyRecMain_Address)Addr).DeleteRec();
                foreach (MyCtrlSetAddrData Data in p_List_Other)
                {
                    if (!Data.p_Modified) continue;
                    MyRecMain_Address Rec = (MyRecMain_Address)Data.Address;
                    if (m_Hash_New.Contains(Rec)) Rec.InsertRec();
                    else Rec.UpdateRec();
                }
            }
            m_Hash_New.Clear();
            m_List_Del.Clear();
        }

        public void Dispose()
        {
        }
    }
}
