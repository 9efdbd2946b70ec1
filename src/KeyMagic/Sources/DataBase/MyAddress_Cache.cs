/*
 * Caches main-database address records in two Guid-keyed dictionaries. dictM_Fix holds records
 * whose Guid also appears in the project address list from DbP_Cluster, and dictM holds the rest.
 * Load splits the main table between the two, then Synch copies project data onto matching records
 * and inserts main records for project addresses not yet cached. The list getters re-run Synch
 * before reading. The insert, delete and update handlers keep the cache current. GetAddr and
 * GetLogo read either from the cache or straight from the project list.
 */
using CommonClasses;
using CommonControls;
using System.Collections.Generic;
using static KeyMagic.Sources.DataBase.MyDbMaster<KeyMagic.Sources.DataBase.TblID_Main, KeyMagic.Sources.DataBase.FldID_Main>;

namespace KeyMagic.Sources.DataBase
{
    public class MyAddress_Cache
    {
        /// <summary>
        /// Main records with no project counterpart; insert and delete events change only this
        /// dictionary.
        /// </summary>
        private MyDictionary<System.Guid, MyRecMain_Address> dictM;
        /// <summary>
        /// Main records mirroring project addresses; Synch overwrites their data and adds new ones
        /// here.
        /// </summary>
        private MyDictionary<System.Guid, MyRecMain_Address> dictM_Fix;
        private MyDbB db;
        /// <summary>
        /// Only GetLogo takes this lock, so its lookups and image clones run one at a time.
        /// </summary>
        private object lockLogo = new object();

        public MyAddress_Cache(MyDbB dbM)
        {
            db = dbM;
            dictM = new MyDictionary<System.Guid, MyRecMain_Address>();
            dictM_Fix = new MyDictionary<System.Guid, MyRecMain_Address>();
        }

        public void Clear()
        {
            dictM.Clear();
            dictM_Fix.Clear();
        }
        /// <summary>
        /// Builds a fresh lookup of project addresses; TryAdd keeps the first record when two share
        /// a Guid.
        /// </summary>
        private static MyDictionary<System.Guid, MyRecAppData_Address> NewDictP()
        {
            MyDictionary<System.Guid, MyRecAppData_Address> dictP = new MyDictionary<System.Guid, MyRecAppData_Address>();
            var lstP = DbP_Cluster.GetList_Addr();
            foreach (MyRecAppData_Address p in lstP)
            {
                dictP.TryAdd(p.p_Guid, p);
            }

            return dictP;
        }
        public void Load()
        {
            // Clearing first keeps a reload from holding stale entries or adding the same Guid to
            // dictM_Fix twice.
            Clear();
            var dictP = NewDictP();
            var lstM = db.LoadList_All(MyTblMain.p_Address);
            foreach (MyRecMain_Address m in lstM)
            {
                // This split decides which dictionary later insert and delete events can touch.
                if (dictP.ContainsKey(m.p_Guid))
                {
                    dictM_Fix.Add(m.p_Guid, m);
                }
                else
                {
                    dictM.TryAdd(m.p_Guid, m);
                }
            }

            Synch(dictP);
        }
        /// <summary>
        /// Builds a system address from its Guid via FillSystemRec instead of copying project data.
        /// </summary>
        private MyRecMain_Address NewRec_Addr(System.Guid g)
        {
            var recM = db.NewRec<MyRecMain_Address>();

            recM.p_Guid = g;
            MyRecAppData_Address.FillSystemRec(recM);
            return recM;
        }
        /// <summary>
        /// Each project address either refreshes its existing dictM_Fix record with CpyFrom, or
        /// gets a new main record inserted and registered here. For example, a project Guid that is
        /// not yet in dictM_Fix produces one inserted record. A later call finds that record and
        /// only copies data onto it.
        /// </summary>
        private void Synch(MyDictionary<System.Guid, MyRecAppData_Address> dictP)
        {
            foreach (var p in dictP.Values)
            {
                if (dictM_Fix.TryGetValue(p.p_Guid, out var m))
                {
                    m.CpyFrom(p);
                }
                else
                {
                    if (MyRecAppData_Address.IsSystem(p.p_Guid))
                    {
                        m = NewRec_Addr(p.p_Guid);
                    }
                    else
                    {
                        m = db.NewRec<MyRecMain_Address>();
                        m.CpyFrom(p);
                    }

                    // The record is inserted with InsFlag.No_Event and then registered in
                    // dictM_Fix directly.
                    m.InsertRec(InsFlag.No_Event);
                    dictM_Fix.Add(m.p_Guid, m);
                }
            }
        }
        public void Synch()
        {
            Synch(NewDictP());
        }
        /// <summary>
        /// Synch runs first so project changes are applied. Only non-project addresses are
        /// returned, in dictionary order.
        /// </summary>
        public MyList<MyGridRowBase> GetListOther()
        {
            Synch();
            MyList<MyGridRowBase> list = new MyList<MyGridRowBase>();
            foreach (var m in dictM.Values)
            {
                list.Add(new MyGridRow_Address(m));
            }
            return list;
        }
        public MyList<MyGridRowBase> GetListAll()
        {
            Synch();
            MyList<MyGridRowBase> list = new MyList<MyGridRowBase>();
            foreach(var m in dictM_Fix.Values)
            {
                list.Add(new MyGridRow_Address(m));
            }
            foreach (var m in dictM.Values)
            {
                list.Add(new MyGridRow_Address(m));
            }

            // The final order depends only on MyRecAppData_Address.Compare over each row's
            // m_Address, not on the order in which the rows were added.
            list.SortExt(new MyComparer_WithDelegate<MyGridRowBase>((A, B)
                        =>
            {
                return MyRecAppData_Address.Compare(((MyGridRow_Address)A).m_Address, ((MyGridRow_Address)B).m_Address);
            }));

            return list;
        }
        /// <summary>
        /// With checkProject, dictM is searched before dictM_Fix. A found record is refreshed from
        /// the project copy if one exists, and the main record is returned. Without checkProject,
        /// only the project record is returned. Either way a missing Guid yields null.
        /// </summary>
        public IMyAddress GetAddr(System.Guid g, bool checkProject)
        {
            if (checkProject)
            {
                MyRecMain_Address recM=null;
                if (dictM.TryGetValue(g, out var m))
                {
                    recM = m;
                }
                else 
                if (dictM_Fix.TryGetValue(g, out m))
                {
                    recM = m;
                }
                if (recM!=null)
                {
                    var recP = DbP_Cluster.GetRec_Addr(g);
                    if (recP != null)
                    {
                        recM.CpyFrom(recP);
                    }
                    return recM;
                }
            }
            else
            {
                var recP = DbP_Cluster.GetRec_Addr(g);
                if (recP != null)
                {
                    return recP;
                }
            }

            return null;
        }

        public System.Drawing.Image GetLogo(System.Guid g, bool checkProject)
        {
            lock (lockLogo)
            {
                var address = GetAddr(g, checkProject);
                System.Drawing.Image img;

                if (address == null)
                {
                    // An unknown Guid falls back to the default logo image rather than null.
                    img = MyImageResource.GetImage(ImgID.Virtual_AddressDefaultLogo);
                }
                else
                {
                    img = address.AddrLogo;
                }
                // The caller receives its own clone, so disposing it leaves the cached image
                // intact.
                return (System.Drawing.Image)img.Clone();
            }
        }
        public void OnEvent_Ins(MyRecB rec, InsFlag flag)
        {
            // Records of any other type are ignored by all three handlers.
            if (!(rec is MyRecMain_Address recM))
            {
                return;
            }

            {
                dictM.TryAdd(recM.p_Guid, recM);
            }
        }
        public void OnEvent_Del(MyRecB rec, DelFlag flag)
        {
            if (!(rec is MyRecMain_Address recM))
            {
                return;
            }

            {
                // Only dictM is affected; entries in dictM_Fix stay until the next Clear or Load.
                dictM.TryRemove(recM.p_Guid);
            }
        }

        public void OnEvent_Upd(MyRecB rec, UpdFlag flag)
        {
            if (!(rec is MyRecMain_Address recM))
            {
                return;
            }

            if (dictM.TryUpdate(recM.p_Guid, recM))
            {
                return;
            }
            // Reached only when dictM's TryUpdate reports false, so a record is looked for in
            // dictM first.
            dictM_Fix.TryUpdate(recM.p_Guid, recM);
        }
    }

}
