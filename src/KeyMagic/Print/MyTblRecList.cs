/*
 * A printable list of table records with a read position. NewList copies only the rows that are
 * database records, and on cancellation it stops early and returns what it has. InitCurrent
 * rewinds this list and all nested sub-tables. Sort orders records by the module's active sort
 * when there is one, otherwise by the table's default comparer.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.Threading;
using System.Collections.Generic;

namespace KeyMagic.Print
{
    public class MyTblRecList
    {
        public MyTblMain_Module p_Tbl { get; private set; }
        public MyList<MyTblRec> p_List { get; private set; }
        public int p_CurrPos { get; set; }

        public MyTblRecList(MyTblMain_Module Tbl, MyList<MyTblRec> List)
        {
            p_Tbl = Tbl;
            p_List = List ?? new MyList<MyTblRec>();
            p_CurrPos = 0;
        }

        public static MyTblRecList NewList(MyTblMain_Module Tbl, IEnumerable<MyGridRowBase> Recs, MyForm_Worker Worker)
        {
            MyTblRecList List = new MyTblRecList(Tbl, new MyList<MyTblRec>());
            if (Recs != null)
            {
                foreach (MyGridRowBase Row in Recs)
                {
                    if (MyForm_Worker.IsCancellationPending(Worker))
                        break;
                    if (Row is MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec)
                        List.p_List.Add(new MyTblRec(Rec));
                }
            }
            return List;
        }

        public void InitCurrent()
        {
            p_CurrPos = 0;
            foreach (MyTblRec Rec in p_List)
                Rec.InitCurrent();
        }

        public void Sort()
        {
            IComparer<MyGridRowBase> Comparer;
            // Both the module and its active sort must be set for the configured sort to apply.
            if (p_Tbl.p_Module != null && p_Tbl.p_Module.p_Sort_Active != null)
                Comparer = DbM_Cluster.M.NewComparer(p_Tbl.p_TblID, p_Tbl.p_Module.p_Sort_Active.p_List);
            else
                Comparer = DbM_Cluster.M.NewComparer(p_Tbl.p_TblID);
            p_List.Sort((A, B) => Comparer.Compare(A.p_Rec, B.p_Rec));
        }
    }
}
