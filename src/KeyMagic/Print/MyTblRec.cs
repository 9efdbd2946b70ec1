/*
 * Wraps one database record for printing, with optional sub-tables keyed by table type.
 * InitCurrent rewinds the cursor of each sub-table, recursing through nested ones, and does
 * nothing when there are none.
 */
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using System.Collections.Generic;

namespace KeyMagic.Print
{
    public class MyTblRec
    {
        public MyDbMaster<TblID_Main, FldID_Main>.MyRecB p_Rec { get; private set; }
        public Dictionary<DocuObjTblType, MyTblRecList> p_SubTblDict { get; set; }

        public MyTblRec(MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec)
        {
            p_Rec = Rec;
            p_SubTblDict = null;
        }

        public void InitCurrent()
        {
            if (p_SubTblDict == null)
                return;
            foreach (MyTblRecList SubList in p_SubTblDict.Values)
                SubList.InitCurrent();
        }
    }
}
