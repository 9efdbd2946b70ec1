/*
 * Builds a static lookup from a structure item and a predicate mode to a function that selects
 * records from a list. Each function is a lambda that hands its input list and a per-record test
 * to qry. The tests compare a record's m_objtype, m_hg, m_g, m_pos and m_flag against the
 * reference object a, and one also looks at the table id. A table of tuples then names, for every
 * StructItemID, the function for each of seven PredicateMode values, and the closing loop flattens
 * it into m_dict_predicate. Slots that name func_zr get null, because func_zr is null.
 */
using System;
using CommonClasses;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources {
    public partial class MyCtrlData_Struct {


        /// <summary>
        /// Replaces m_dict_predicate with a new dictionary on each call. The functions are only
        /// built here and run later, when a caller looks one up and invokes it with a reference
        /// object, a table id and a list.
        /// </summary>
        private static void BuildPredicateDict() {
            // Key_Stu_YN_HG records need the same m_hg as a, and Key_Stu_Free records also pass
            // with m_hg 0. With a.m_hg 3, a free record with m_hg 0 or 3 passes and one with m_hg
            // 2 fails. Every other type fails.
            UserControls.MyFunc func_hg
                = (a, a_tblid, a_lst) => qry(
                    a_lst, y => {
                        switch (y.m_objtype) {
                            case StuObjType.Key_Stu_YN_HG:
                                return y.m_hg == a.m_hg;
                            case StuObjType.Key_Stu_Free:
                                return y.m_hg == a.m_hg || y.m_hg == 0;
                            default:
                                return false;
                        }
                    });

            // Cyl_Stu_YN always passes, and the three HG or G cylinder types pass only with a's
            // m_hg. Every other type fails, including all key types.
            UserControls.MyFunc func_g_th
                = (a, a_tblid, a_lst) => qry(
                    a_lst, y => {
                        switch (y.m_objtype) {
                            case StuObjType.Cyl_Stu_YN:
                                return true;
                            case StuObjType.Cyl_Stu_YN_HG:
                            case StuObjType.Cyl_Stu_ES_HG:
                            case StuObjType.Cyl_Stu_ES_G:
                                return y.m_hg == a.m_hg;
                            default:
                                return false;
                        }
                    });

            // Each of these single-type tests accepts exactly one object type and ignores a.
            UserControls.MyFunc func_g_sk
                = (a, a_tblid, a_lst) => qry(
                    a_lst, y => y.m_objtype == StuObjType.Key_Stu_GHS);

            UserControls.MyFunc func_h
                = (a, a_tblid, a_lst) => qry(
                    a_lst, y => y.m_objtype == StuObjType.Key_Stu_YN);

            UserControls.MyFunc func_t
                = (a, a_tblid, a_lst) => qry(
                    a_lst, y => y.m_objtype == StuObjType.Key_Stu_Free);

            // This is the same free-key rule as the Key_Stu_Free branch of func_hg, without the
            // Key_Stu_YN_HG branch.
            UserControls.MyFunc func_n
                = (a, a_tblid, a_lst) => qry(
                    a_lst, y => y.m_objtype == StuObjType.Key_Stu_Free &&
                                (y.m_hg == a.m_hg || y.m_hg == 0));

            // Fills the OverviewHG_Key slot of every row. It requires the Valid flag and the free
            // key type. m_hg must equal a's only when a.m_stu_yn.Has_HG is true, and m_hg 0 gets
            // no wildcard treatment here, unlike func_n.
            UserControls.MyFunc func_v
                = (a, a_tblid, a_lst) => qry(
                    a_lst, y => DbM_Common.IsFlagSet(y.m_flag, RecFlag.Valid) &&
                                y.m_objtype == StuObjType.Key_Stu_Free &&
                                (a.m_stu_yn.Has_HG ?
                                    y.m_hg == a.m_hg : true));

            // Accepts only the YN_HG key records that share a's m_hg. Free keys are excluded,
            // unlike func_hg.
            UserControls.MyFunc func_hg_k
                = (a, a_tblid, a_lst) => qry(
                    a_lst, y => 
                        y.m_objtype == StuObjType.Key_Stu_YN_HG &&
                        y.m_hg == a.m_hg);

            // The only test that reads a_tblid, so its result for the same list depends on the
            // table id passed in.
            UserControls.MyFunc func_hg_th
                = (a, a_tblid, a_lst) =>
                    qry(a_lst, y => {

                        switch (y.m_objtype) {
                            case StuObjType.Key_Stu_Free:
                                // For KeySuiting only m_hg is checked, with 0 matching any group.
                                // For Key the same rule is also applied to m_g. Example: with a at
                                // m_hg 2 and m_g 5, a free record (0, 5) passes under Key but (2,
                                // 4) fails. Any other table id rejects every record.
                                switch (a_tblid) {
                                    case TblID_Main.KeySuiting:
                                        return y.m_hg == a.m_hg || y.m_hg == 0;

                                    case TblID_Main.Key:
                                        return (y.m_hg == a.m_hg || y.m_hg == 0) &&
                                               (y.m_g == a.m_g || y.m_g == 0);

                                    default:
                                        return false;
                                }

                            default:
                                return false;
                        }
                    });

            // Electronic records; this test serves both the Key_Elec and Cyl_Elec rows.
            UserControls.MyFunc func_j
                = (a, a_tblid, a_lst) =>
                    qry(a_lst, y => y.m_objtype == StuObjType.Elec);

            // The inverse of the Valid check in func_v and func_zc: a record passes when the Valid
            // bit is clear, tested here with a direct mask.
            UserControls.MyFunc func_e
                = (a, a_tblid, a_lst) =>
                    qry(a_lst, y => (y.m_flag & RecFlag.Valid) == 0);

            UserControls.MyFunc func_za
                = (a, a_tblid, a_lst) =>
                    qry(a_lst, y => y.m_objtype == StuObjType.Cyl_Stu_YN);

            UserControls.MyFunc func_zb
                = (a, a_tblid, a_lst) =>
                    qry(a_lst, y => y.m_objtype == StuObjType.Cyl_Stu_YN_HG &&
                                    y.m_hg == a.m_hg);

            // Fills the OverviewHG_Cyl slot of every row. Because && binds tighter than ||, this
            // reads: Valid and (Cyl_Stu_YN or (Cyl_Stu_YN_HG and group test)). When a.m_hg is -1
            // the group test looks for m_hg 1, otherwise it needs an exact match. So a.m_hg -1
            // accepts a YN_HG record with m_hg 1 and rejects one with m_hg -1.
            UserControls.MyFunc func_zc
                = (a, a_tblid, a_lst) =>
                    qry(a_lst, y => DbM_Common.IsFlagSet(y.m_flag, RecFlag.Valid) &&
                                    (y.m_objtype == StuObjType.Cyl_Stu_YN ||
                                     y.m_objtype == StuObjType.Cyl_Stu_YN_HG &&
                                       (a.m_hg == -1 ? y.m_hg == 1 : y.m_hg == a.m_hg)));


            UserControls.MyFunc func_zd
                = (a, a_tblid, a_lst) =>
                    qry(a_lst, y => y.m_objtype == StuObjType.Cyl_Stu_ES_GHS);

            UserControls.MyFunc func_ze
                = (a, a_tblid, a_lst) =>
                    qry(a_lst, y => y.m_objtype == StuObjType.Cyl_Stu_ES_HG &&
                                    y.m_hg == a.m_hg);

            // Accepts both ES cylinder kinds with no group check. It serves the MatrixCyl slot of
            // Key_Free_GHS.
            UserControls.MyFunc func_zf
                = (a, a_tblid, a_lst) =>
                    qry(a_lst, y => y.m_objtype == StuObjType.Cyl_Stu_ES_GHS ||
                                    y.m_objtype == StuObjType.Cyl_Stu_ES_HG);

            // An ES_G cylinder must match a's m_g exactly, and also its m_hg when
            // a.m_stu_yn.Has_HG is set. Neither value has a 0 wildcard.
            UserControls.MyFunc func_zg
                = (a, a_tblid, a_lst) =>
                    qry(a_lst, y => y.m_objtype == StuObjType.Cyl_Stu_ES_G &&
                                    (a.m_stu_yn.Has_HG ?
                                        y.m_hg == a.m_hg : true) &&
                                    y.m_g == a.m_g);

            // Precedence groups this as Cyl_Stu_YN or (Cyl_Stu_YN_HG and same m_hg), so the ES
            // types never pass.
            UserControls.MyFunc func_zh
                = (a, a_tblid, a_lst) =>
                    qry(a_lst, y => y.m_objtype == StuObjType.Cyl_Stu_YN ||
                                    y.m_objtype == StuObjType.Cyl_Stu_YN_HG &&
                                    y.m_hg == a.m_hg);

            // Uses the same switch as func_g_th. It is wired to the MatrixCyl slot of Key_YN_HG,
            // while func_g_th serves Key_HG.
            UserControls.MyFunc func_hg_t
                = (a, a_tblid, a_lst) => qry(
                    a_lst, y => {
                        switch (y.m_objtype) {
                            case StuObjType.Cyl_Stu_YN:
                                return true;
                            case StuObjType.Cyl_Stu_YN_HG:
                            case StuObjType.Cyl_Stu_ES_HG:
                            case StuObjType.Cyl_Stu_ES_G:
                                return y.m_hg == a.m_hg;
                            default:
                                return false;
                        }
                    });

            // The union of the cylinder cases: YN always, ES_HG and YN_HG by group, and ES_G by
            // the same rule as func_zg. Each && chain binds before the ||, so the Has_HG choice
            // only affects the ES_G branch.
            UserControls.MyFunc func_zi
                = (a, a_tblid, a_lst) =>
                    qry(a_lst, y => y.m_objtype == StuObjType.Cyl_Stu_YN ||
                                    y.m_objtype == StuObjType.Cyl_Stu_ES_HG &&
                                    y.m_hg == a.m_hg ||
                                    y.m_objtype == StuObjType.Cyl_Stu_ES_G &&
                                    (a.m_stu_yn.Has_HG ?
                                        y.m_hg == a.m_hg : true) &&
                                    y.m_g == a.m_g ||
                                    y.m_objtype == StuObjType.Cyl_Stu_YN_HG &&
                                    y.m_hg == a.m_hg);

            // Free keys whose m_pos is not -1. func_zk below adds the group test, with 0 as
            // wildcard.
            UserControls.MyFunc func_zj
                = (a, a_tblid, a_lst) =>
                    qry(a_lst, y => y.m_objtype == StuObjType.Key_Stu_Free &&
                                    y.m_pos != -1);

            UserControls.MyFunc func_zk
                = (a, a_tblid, a_lst) =>
                    qry(a_lst, y => y.m_objtype == StuObjType.Key_Stu_Free &&
                                    y.m_pos != -1 &&
                                    (y.m_hg == a.m_hg || y.m_hg == 0));

            // With Has_HG set, only free keys whose m_hg is -1 pass. Without it, every free key
            // passes.
            UserControls.MyFunc func_zl
                = (a, a_tblid, a_lst) =>
                    qry(a_lst, y => y.m_objtype == StuObjType.Key_Stu_Free &&
                        (a.m_stu_yn.Has_HG ? y.m_hg == -1 : true));

            // Keeps GHS and YN keys always, YN_HG keys only of a's group, and free keys of a's
            // group or group 0.
            UserControls.MyFunc func_zm
                = (a, a_tblid, a_lst) =>
                    qry(a_lst, y => y.m_objtype == StuObjType.Key_Stu_GHS ||
                                    y.m_objtype == StuObjType.Key_Stu_YN ||
                                    y.m_objtype == StuObjType.Key_Stu_YN_HG &&
                                    y.m_hg == a.m_hg ||
                                    y.m_objtype == StuObjType.Key_Stu_Free &&
                                    (y.m_hg == a.m_hg || y.m_hg == 0));


            // Works like func_zm, except when a.m_stu_yn.Has_HG is false: then YN_HG keys drop out
            // entirely and every free key passes regardless of m_hg.
            UserControls.MyFunc func_zn
                = (a, a_tblid, a_lst) =>
                    qry(a_lst, y => y.m_objtype == StuObjType.Key_Stu_GHS ||
                                    y.m_objtype == StuObjType.Key_Stu_YN ||
                                    y.m_objtype == StuObjType.Key_Stu_YN_HG &&
                                    a.m_stu_yn.Has_HG && y.m_hg == a.m_hg ||
                                    y.m_objtype == StuObjType.Key_Stu_Free &&
                                    (a.m_stu_yn.Has_HG ?
                                        y.m_hg == a.m_hg || y.m_hg == 0 : true));


            // Free keys, with the group test applied only under Has_HG. The m_g test, with 0 as
            // wildcard, always applies. Example: with a at m_g 4, free keys with m_g 0 or 4 pass
            // and one with m_g 3 fails.
            UserControls.MyFunc func_zo
                = (a, a_tblid, a_lst) =>
                    qry(a_lst, y => y.m_objtype == StuObjType.Key_Stu_Free &&
                                    (a.m_stu_yn.Has_HG ?
                                        (y.m_hg == a.m_hg || y.m_hg == 0) : true) &&
                                    (y.m_g == a.m_g || y.m_g == 0));

            // Accepts cylinders bound to a's group. Cyl_Stu_YN is left out here, unlike func_hg_t.
            UserControls.MyFunc func_zp
                = (a, a_tblid, a_lst) =>
                    qry(a_lst, y => y.m_hg == a.m_hg &&
                                   (y.m_objtype == StuObjType.Cyl_Stu_YN_HG ||
                                    y.m_objtype == StuObjType.Cyl_Stu_ES_HG ||
                                    y.m_objtype == StuObjType.Cyl_Stu_ES_G));

            // The test is true for every record and serves as the no-filter choice in many slots.
            UserControls.MyFunc func_zq
                = (a, a_tblid, a_lst) =>
                    qry(a_lst, y => true);

            // Rows that name func_zr store null in the dictionary for that mode, so a lookup of
            // that pair returns null rather than a function.
            UserControls.MyFunc func_zr = null;
            // This test is delegated to the lock-system state held in a.m_cache. It calls
            // DispFiltered with the Grid1 filter and the record's type, with its group and g
            // values cast to int. It serves the List1a and List1b slots of both overview rows.
            UserControls.MyFunc func_zr2
                = (a, a_tblid, a_lst) => {
                    var dt = a.m_cache.m_locksysState;

                    // The ! operator only suppresses the nullable warning, so m_locksysState must
                    // be set before this function is invoked, or dereferencing it throws.
                    return qry(
                        a_lst,
                        y => a.m_cache.m_locksysState!.DispFiltered(
                                a.m_stu_yn, DispFilter.Grid1,
                                 y.m_objtype, (int)y.m_hg, (int)y.m_g));

                };

            // Each row is one StructItemID followed by seven functions, read by the loop below in
            // the order List1a, List1b, List2, MatrixKey, MatrixCyl, OverviewHG_Key,
            // OverviewHG_Cyl. All seven columns share one type, so swapping two columns compiles
            // and silently moves a test to another mode.
            var p_lst
                = new MyList<(UserControls.StructItemID, UserControls.MyFunc, UserControls.MyFunc, UserControls.MyFunc, UserControls.MyFunc, UserControls.MyFunc, UserControls.MyFunc, UserControls.MyFunc)> {

                    (UserControls.StructItemID.Key,
                        func_zq, func_zr, func_zq,
                        func_zq, func_zq, func_v, func_zc),

                    (UserControls.StructItemID.Key_GHS,
                        func_g_sk, func_zr, func_zr,
                        func_g_sk, func_zq, func_v, func_zc),

                    (UserControls.StructItemID.Key_YN,
                        func_h, func_zr, func_zr,
                        func_h, func_zq, func_v, func_zc),


                    (UserControls.StructItemID.Key_Free_GHS,
                        func_t, func_zr, func_t,
                        func_t, func_zf, func_v, func_zc),

                    (UserControls.StructItemID.Key_Elec,
                        func_j, func_zr, func_zr,
                        func_j, func_zq, func_v, func_zc),

                    (UserControls.StructItemID.Key_Error,
                        func_e, func_zr, func_zr,
                        func_e, func_zq, func_v, func_zc),

                    (UserControls.StructItemID.Key_Overview,
                        func_zr2, func_zr2, func_zq,
                        func_zr, func_zr, func_v, func_zc),

                    (UserControls.StructItemID.Key_HG,
                        func_hg, func_zr, func_hg,
                        func_hg, func_g_th, func_v, func_zc),

                    (UserControls.StructItemID.Key_Free_HG,
                        func_n, func_zr, func_n,
                        func_n, func_zh, func_v, func_zc),

                    (UserControls.StructItemID.Key_YN_HG,
                        func_hg_k, func_zr, func_zr,
                        func_hg_k, func_hg_t, func_v, func_zc),

                    (UserControls.StructItemID.Key_Free_G,
                        func_hg_th, func_zr, func_hg_th,
                        func_hg_th, func_zi, func_v, func_zc),

                    // -------------------------------

                    (UserControls.StructItemID.Cyl,
                        func_zq, func_zr, func_zr,
                        func_zq, func_zq, func_v, func_zc),

                    (UserControls.StructItemID.Cyl_YN,
                        func_za, func_zr, func_zr,
                        func_zj, func_za, func_v, func_zc),

                    (UserControls.StructItemID.Cyl_ES_GHS,
                        func_zd, func_zr, func_zr,
                        func_zl, func_zd, func_v, func_zc),

                    (UserControls.StructItemID.Cyl_Elec,
                        func_j, func_zr, func_zr,
                        func_j, func_zq, func_v, func_zc),

                    (UserControls.StructItemID.Cyl_Error,
                        func_e, func_zr, func_zr,
                        func_e, func_zq, func_v, func_zc),

                    (UserControls.StructItemID.Cyl_HG,
                        func_zp, func_zr, func_zr,
                        func_zm, func_zp, func_v, func_zc),

                    (UserControls.StructItemID.Cyl_Overview,
                        func_zr2, func_zr2, func_zq,
                        func_zr, func_zr, func_v, func_zc),

                    (UserControls.StructItemID.Cyl_YN_HG,
                        func_zb, func_zr, func_zr,
                        func_zk, func_zb, func_v, func_zc),

                    (UserControls.StructItemID.Cyl_ES_HG,
                        func_ze, func_zr, func_zr,
                        func_zn, func_ze, func_v, func_zc),

                    (UserControls.StructItemID.Cyl_ES_G,
                        func_zg, func_zr, func_zr,
                        func_zo, func_zg, func_v, func_zc)
                };

            // Every row contributes seven keys, one per mode, and each StructItemID appears in
            // only one row, so no key is added twice.
            m_dict_predicate = new MyDictionary<Tuple<UserControls.StructItemID, PredicateMode>, UserControls.MyFunc>();

            foreach (var a in p_lst)
            {
                m_dict_predicate.Add(Tuple.Create(a.Item1, PredicateMode.List1a), a.Item2);
                m_dict_predicate.Add(Tuple.Create(a.Item1, PredicateMode.List1b), a.Item3);
                m_dict_predicate.Add(Tuple.Create(a.Item1, PredicateMode.List2), a.Item4);
                m_dict_predicate.Add(Tuple.Create(a.Item1, PredicateMode.MatrixKey), a.Item5);
                m_dict_predicate.Add(Tuple.Create(a.Item1, PredicateMode.MatrixCyl), a.Item6);
                m_dict_predicate.Add(Tuple.Create(a.Item1, PredicateMode.OverviewHG_Key), a.Item7);
                // In a value tuple with eight elements, the eighth sits in the nested Rest tuple,
                // read here as Rest.Item1.
                m_dict_predicate.Add(Tuple.Create(a.Item1, PredicateMode.OverviewHG_Cyl), a.Rest.Item1);
            }
        }
    }
}
