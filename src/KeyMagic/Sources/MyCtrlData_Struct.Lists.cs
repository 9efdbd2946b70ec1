/*
 * Builds the row lists for the structure grids by running a stored predicate over every cached
 * record of a table. GetPredicate looks the predicate up by the active item ID together with a
 * PredicateMode. GetList keeps each record whose returned RecFlag is not None. For the Cyl table
 * it also resets and sets side A/B markers from that flag, and lists a matrix cylinder that
 * matches both sides twice. The public GetList wrappers only pair a table with a mode.
 */
using System;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Properties;
using KeyMagic.Sources.DataBase;
using KeyMagic.UserControls;

namespace KeyMagic.Sources
{
    public partial class MyCtrlData_Struct
    {
        private delegate EventResult Job(params object[] p);

        public enum PredicateMode
        {
            Unknown,
            MatrixKey,
            MatrixCyl,
            List1a,
            List1b,
            List2,
            OverviewHG_Key,
            OverviewHG_Cyl,
        }

        /// <summary>
        /// Predicates are stored per pair of active item and mode. A missing pair shows the debug
        /// message box and returns null, which GetList turns into an empty list.
        /// </summary>
        public MyFunc GetPredicate(PredicateMode pred_mode)
        {
            var tuple = Tuple.Create(ItemIDActive, pred_mode);
            MyFunc pred;
            if (m_dict_predicate.TryGetValue(tuple, out pred))
            {
                return pred;
            }
            MyEnvironment.ShowDebugMsgBox();
            return null;
        }

        MyList<MyGridRowBase> GetList(MyTblMain tbl, PredicateMode pred_mode)
        {
            var ret = new MyList<MyGridRowBase>();
            var pred = GetPredicate(pred_mode);
            if (pred != null)
            {
                // Only records of the Cyl table are cast to MyRecMain_Cyl and get side markers;
                // every other table, CylSuiting included, adds its records as they are.
                var set_mxcyl = tbl.p_TblID == TblID_Main.Cyl;
                foreach (var rec in m_cache.m_Dict[tbl.p_TblID].Values)
                {
                    var flag = pred(this, tbl.p_TblID, MyLockSys_CacheItem.Get_RecItemArray(tbl.p_TblID, rec));
                    if (flag != RecFlag.None)
                    {
                        if (set_mxcyl)
                        {
                            var rec_cyl = (MyRecMain_Cyl)rec;
                            ret.Add(rec_cyl);
                            var has_a = flag.HasFlag(RecFlag.SideA);
                            var has_b = flag.HasFlag(RecFlag.SideB);
                            // Both markers are cleared first because the record comes from the
                            // cache and is reused by later calls, so it would otherwise keep sides
                            // set by an earlier mode.
                            rec_cyl.IsMxCylSideA = false;
                            rec_cyl.IsMxCylSideB = false;
                            // Modes other than MatrixCyl, List1a and List1b leave both markers
                            // false.
                            switch (pred_mode)
                            {
                                case PredicateMode.MatrixCyl:
                                    if (has_a && has_b)
                                    {
                                        // A record matching both sides becomes two rows: the
                                        // original marked side A and a copy marked side B, so the
                                        // cylinder matrix gets one row per side.
                                        var cpy = (MyRecMain_Cyl)rec_cyl.Cpy(CpyMode.Keep_UniqueValues);
                                        ret.Add(cpy);
                                        rec_cyl.IsMxCylSideA = true;
                                        cpy.IsMxCylSideB = true;
                                        break;
                                    }
                                    // When only one side matched, MatrixCyl falls through to the
                                    // list handling, which sets just that side's marker.
                                    goto case PredicateMode.List1a;
                                case PredicateMode.List1a:
                                case PredicateMode.List1b:
                                    if (has_a)
                                    {
                                        rec_cyl.IsMxCylSideA = true;
                                    }
                                    if (has_b)
                                    {
                                        rec_cyl.IsMxCylSideB = true;
                                    }
                                    break;

                            }
                        }
                        else
                        {
                            ret.Add(rec);
                        }
                    }
                }
            }
            return ret;
        }

        public MyList<MyGridRowBase> GetList1(MyTblMain_Module tbl)
        {
            // Any table other than Tbl1a is served from Tbl1b with the List1b predicate.
            return tbl != this.Tbl1a ? GetList(this.Tbl1b, PredicateMode.List1b) : GetList(this.Tbl1a, PredicateMode.List1a);
        }

        public MyList<MyGridRowBase> GetList2() =>
            GetList(this.TblSuitingActive, PredicateMode.List2);

        public MyList<MyGridRowBase> GetList_Matrix_Key() =>
            GetList(MyTblMain.p_Key, PredicateMode.MatrixKey);

        public MyList<MyGridRowBase> GetList_Matrix_KeySuiting() =>
            GetList(MyTblMain.p_KeySuiting, PredicateMode.MatrixKey);

        public MyList<MyGridRowBase> GetList_Matrix_Cyl() =>
            GetList(MyTblMain.p_Cyl, PredicateMode.MatrixCyl);

        public MyList<MyGridRowBase> GetList_Matrix_CylSuiting() =>
            GetList(MyTblMain.p_CylSuiting, PredicateMode.MatrixCyl);

        public MyList<MyGridRowBase> GetList_OverviewHG_KeySuiting() =>
            GetList(MyTblMain.p_KeySuiting, PredicateMode.OverviewHG_Key);

        public MyList<MyGridRowBase> GetList_OverviewHG_CylSuiting() =>
            GetList(MyTblMain.p_CylSuiting, PredicateMode.OverviewHG_Cyl);

    }
}
