/*
 * Groups records by integer ID into lists and keeps a running total of records across all lists,
 * with every public member going through one private lock object. Records enter through Add, or
 * through AddOrUpd, which flags the existing records for a foreign record's ID instead of adding
 * another. Reads return new lists of records filtered by a predicate.
 */
using System;
using CommonClasses;
using KeyMagic.Sources.DataBase;
using System.Linq;

namespace KeyMagic.Sources
{
    public class MyKwdExpRecDict
    {
        /// <summary>
        /// m_Count counts records, not IDs: two records under one ID give 2.
        /// </summary>
        MyDictionary<int, MyList<MyKwdExp_Rec>> m_Dict;
        int m_Count;

        object lockObj = new();

        public MyKwdExpRecDict()
        {
            lock (this.lockObj)
            {
                this.m_Dict = new MyDictionary<int, MyList<MyKwdExp_Rec>>();
                this.m_Count = 0;
            }
        }

        public int Count
        {
            get
            {
                lock (this.lockObj)
                {
                    return this.m_Count;
                }
            }
        }

        /// <summary>
        /// Expects the caller to hold lockObj; creates the ID's list on first use.
        /// </summary>
        void add(int ID, MyKwdExp_Rec Rec)
        {
            MyList<MyKwdExp_Rec> List;
            if (!this.m_Dict.TryGetValue(ID, out List))
            {
                List = new MyList<MyKwdExp_Rec>();
                this.m_Dict.Add(ID, List);
            }
            List.Add(Rec);

            this.m_Count++;
        }
        public void Add(int ID, MyKwdExp_Rec Rec)
        {
            lock (this.lockObj)
            {
                this.add(ID, Rec);
            }
        }
        public void AddOrUpd(KwdRid rid, MyDbMaster<TblID_Main, FldID_Main>.MyRecB foreignRec)
        {
            lock (this.lockObj)
            {
                MyList<MyKwdExp_Rec> List;
                // If the ID already has records, each gets Unique_Test set and nothing is added,
                // so Count is unchanged.
                if (this.m_Dict.TryGetValue(foreignRec.p_ID, out List))
                {
                    List.ForEach(x => x.SetFlag(KwdExpRecFlag.Unique_Test, true));
                    return;
                }
                this.add(foreignRec.p_ID, new MyKwdExp_Rec(rid, KwdExpRecFlag.Unique_Test, foreignRec));
            }
        }

        public MyList<MyKwdExp_Rec> GetList(Func<MyKwdExp_Rec, bool> predicate)
        {
            MyList<MyKwdExp_Rec> Result = new();
            lock (this.lockObj)
            {
                foreach (var List in this.m_Dict.Values)
                    Result.AddRange(List.Where(predicate));
            }
            // The list is filled under the lock but returned after release; its records are shared
            // with the dictionary.
            return Result;
        }
        public MyList<MyKwdExp_Rec> GetList()
        {
            // Accepting every record yields all of them, copied once more into a further list.
            return new MyList<MyKwdExp_Rec>(this.GetList(x => true));
        }

        public bool HasAnyExport()
        {
            return this.GetList().Any(x => x.IsFlagSet(KwdExpRecFlag.Export));
        }
    }
}
