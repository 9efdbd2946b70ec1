/*
 * Builds the row list for a third grid from the active struct item and the selected object, and
 * also supplies strip titles, strip images, object arrays and a side summary for the same class.
 * Qry_Grid3 works in two phases: it first reduces the item ID and the object's element values to a
 * list of (list type, flag mask, Int64, Int64) tuples, then turns each tuple into grid rows
 * through NewGridRow_StuNew and NewGridRow_StuNew_Range. The tuple list is kept in m_lastGrid3 so
 * that an unchanged query returns null. The rows for each tuple are kept in m_cache so that a
 * repeated tuple is not rebuilt. The remaining members are small lookups that read IsOverview,
 * IsKey, MyLockSys_Cache or a record array.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;

using CommonClasses;
using CommonControls;

using KeyMagic.Sources.DataBase;
using KeyMagic.UserControls;

namespace KeyMagic.Sources
{
    public partial class MyCtrlData_Struct
    {
        #region Init

        /// <summary>
        /// True only when every bit of mask is present in flag, so a combined mask needs all of its
        /// parts. For example, flag A|B tested with mask B is true, but tested with mask A|C it is
        /// false when C's bits are missing from flag. A mask of None is always reported as set.
        /// </summary>
        private bool IsFlagSet(Grid3ListFlag flag, Grid3ListFlag mask)
        {
            return (flag & mask) == mask;
        }

        /// <summary>
        /// Returns null when the computed tuple list equals the one from the previous call;
        /// otherwise it returns the rows of all tuples joined in list order. A null obj skips
        /// selection and ends with the Empty tuple, which gives an empty list rather than null the
        /// first time it is seen.
        /// </summary>
        public MyList<MyGridRowBase> Qry_Grid3(MyStuObj obj)
        {
            // Each entry is (list type, flag mask, HG value, G value). Item3 is read as tu_64_1
            // and Item4 as tu_64_2 when rows are built, and 0 is stored wherever the entry has no
            // fixed value.
            MyList<Tuple<Grid3ListType, Grid3ListFlag, Int64, Int64>> tu_arr = new MyList<Tuple<Grid3ListType, Grid3ListFlag, Int64, Int64>>();
            if (obj != null)
            {
                // Cylinder item IDs select Key_YN rows and key item IDs select Cyl_ES_* rows. The
                // error and elec IDs, plus the key IDs listed first, add nothing and end as the
                // Empty tuple.
                switch (ItemIDActive)
                {
                    // An item ID not listed below shows the debug message box, adds no tuple and
                    // therefore also ends as Empty.
                    default: MyEnvironment.ShowDebugMsgBox(); break;
                    case StructItemID.Key_Error:
                    case StructItemID.Key_Elec:
                    case StructItemID.Key_GHS:
                    case StructItemID.Key_YN:
                    case StructItemID.Key_YN_HG:
                    case StructItemID.Cyl_Error:
                    case StructItemID.Cyl_Elec:
                        break;
                    case StructItemID.Cyl:
                    case StructItemID.Cyl_YN:
                    case StructItemID.Cyl_YN_HG:
                    case StructItemID.Cyl_Overview:
                    case StructItemID.Cyl_HG:
                    case StructItemID.Cyl_ES_GHS:
                    case StructItemID.Cyl_ES_HG:
                    case StructItemID.Cyl_ES_G:
                        {
                            if (m_stu_yn.Has_YNK)
                            {
                                // The object's HG element picks one YN HG block, and only a value
                                // in 1..Cnt_HG with Has_YNK_HG set adds the HG part. For example,
                                // ynkrow 3 with Cnt_HG 5 gives (Key_YN, Key_YN|Key_YN_HG, 3, 0),
                                // while 0, -1 or 7 give (Key_YN, Key_YN, 0, 0).
                                Int64 ynkrow = obj.GetValue_Long(StuElemType.Elem_HG);
                                if (m_stu_yn.Has_YNK_HG && ynkrow >= 1 && ynkrow <= m_stu_yn.Cnt_HG)
                                {
                                    tu_arr.Add(Tuple.Create(Grid3ListType.Key_YN, Grid3ListFlag.Key_YN | Grid3ListFlag.Key_YN_HG, ynkrow, (Int64)0));
                                }
                                else
                                {
                                    tu_arr.Add(Tuple.Create(Grid3ListType.Key_YN, Grid3ListFlag.Key_YN, (Int64)0, (Int64)0));
                                }
                            }
                        }
                        break;
                    case StructItemID.Key:
                    case StructItemID.Key_Overview:
                    case StructItemID.Key_HG:
                    case StructItemID.Key_Free_GHS:
                    case StructItemID.Key_Free_HG:
                    case StructItemID.Key_Free_G:
                        // Only a Key_Stu_Free object with some ES data produces cylinder rows; any
                        // other key object leaves the list empty. Both esrow and hgrow are split
                        // into the cases -1, 0 and any other value, and each case adds the tuples
                        // whose flags say which rows to build.
                        if (m_stu_yn.HasAny_ES && obj.m_Fix.m_Type == StuObjType.Key_Stu_Free)
                        {
                            Int64 esrow = obj.GetValue_Long(StuElemType.Elem_YNC_or_Pos);
                            // The branches below nest by Has_HG, then Has_G, then hgrow, then
                            // esrow. Each branch adds a list type only when the matching Has_ES_*
                            // check allows it.
                            if (m_stu_yn.Has_HG)
                            {
                                Int64 hgrow = obj.GetValue_Long(StuElemType.Elem_HG);
                                if (m_stu_yn.Has_G)
                                {
                                    // With both HG and G present and hgrow at -1, ES_GHS rows are
                                    // preferred, and an esrow of -1 drops the Gn_ESn row. Without
                                    // ES_GHS, a single HGn_Gn_ESn row is added, and only when
                                    // esrow is not -1.
                                    if (hgrow == -1)
                                    {
                                        if (m_stu_yn.Has_ES_GHS)
                                        {
                                            if (esrow == -1)
                                            {
                                                tu_arr.Add(Tuple.Create(Grid3ListType.Cyl_ES_GHS, Grid3ListFlag.Cyl_ES_Gn_ESr, (Int64)0, (Int64)0));
                                            }
                                            else
                                            {
                                                tu_arr.Add(Tuple.Create(Grid3ListType.Cyl_ES_GHS, Grid3ListFlag.Cyl_ES_Gn_ESn | Grid3ListFlag.Cyl_ES_Gn_ESr, (Int64)0, (Int64)0));
                                            }
                                        }
                                        else if (m_stu_yn.Has_ES_G && esrow != -1)
                                        {
                                            tu_arr.Add(Tuple.Create(Grid3ListType.Cyl_ES_G, Grid3ListFlag.Cyl_ES_HGn_Gn_ESn, (Int64)0, (Int64)0));
                                        }
                                    }
                                    else if (hgrow == 0)
                                    {
                                        // An hgrow of 0 adds rows only for an esrow of 0 or -1.
                                        // Any other esrow adds nothing here and can leave the list
                                        // to fall back to Empty.
                                        if (esrow == 0 || esrow == -1)
                                        {
                                            if (esrow == 0)
                                            {
                                                tu_arr.Add(Tuple.Create(Grid3ListType.Cyl_ES_G, Grid3ListFlag.Cyl_ES_Gn_ESn, (Int64)0, (Int64)0));
                                            }
                                            else
                                            {
                                                // With esrow at -1, the optional HG tuple is added
                                                // before the G tuple, so its rows come first in the
                                                // result.
                                                if (m_stu_yn.Has_ES_HG)
                                                {
                                                    tu_arr.Add(Tuple.Create(Grid3ListType.Cyl_ES_HG, Grid3ListFlag.Cyl_ES_HGa_Gn_ESa, (Int64)0, (Int64)0));
                                                }
                                                tu_arr.Add(Tuple.Create(Grid3ListType.Cyl_ES_G, Grid3ListFlag.Cyl_ES_Ga_ESa, (Int64)0, (Int64)0));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Any other hgrow is accepted only if IsValid_Elem reports
                                        // OK against the ES_G object info. Otherwise nothing is
                                        // added and the result falls back to Empty.
                                        MyStuObjFix fix = m_stu_yn.m_Dict_Info[TblID_Main.CylSuiting][StuObjType.Cyl_Stu_ES_G];
                                        if (m_stu_yn.Has_ES_G && m_stu_yn.IsValid_Elem(fix, StuElemType.Elem_HG, hgrow) == StuValidCode.OK)
                                        {
                                            // When m_is_level_g is set, rows are limited to the
                                            // current m_g, stored in Item4 next to hgrow in Item3.
                                            // Otherwise the Gr flags list every G value.
                                            if (m_is_level_g)
                                            {
                                                tu_arr.Add(Tuple.Create(Grid3ListType.Cyl_ES_G, Grid3ListFlag.Cyl_ES_HGx_Gx_ESa | Grid3ListFlag.Cyl_ES_HGx_Gx_ESr, hgrow, (Int64)m_g));
                                            }
                                            else
                                            {
                                                if (m_stu_yn.Has_ES_HG)
                                                {
                                                    tu_arr.Add(Tuple.Create(Grid3ListType.Cyl_ES_HG, Grid3ListFlag.Cyl_ES_HGx_Gn_ESr, hgrow, (Int64)0));
                                                }
                                                // Gn_ESn joins the mask only when esrow is not -1,
                                                // in line with the -1 and 0 branches above.
                                                if (esrow == -1)
                                                {
                                                    tu_arr.Add(Tuple.Create(Grid3ListType.Cyl_ES_G, Grid3ListFlag.Cyl_ES_HGx_Gr_ESa | Grid3ListFlag.Cyl_ES_HGx_Gr_ESr | Grid3ListFlag.Cyl_ES_HGx_Ga_ESa, hgrow, (Int64)0));
                                                }
                                                else
                                                {
                                                    tu_arr.Add(Tuple.Create(Grid3ListType.Cyl_ES_G, Grid3ListFlag.Cyl_ES_HGx_Gr_ESa | Grid3ListFlag.Cyl_ES_HGx_Gr_ESr | Grid3ListFlag.Cyl_ES_HGx_Ga_ESa | Grid3ListFlag.Cyl_ES_HGx_Gn_ESn, hgrow, (Int64)0));
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (hgrow == -1)
                                {
                                    // Without G, the hgrow -1 case mirrors the G case: ES_GHS
                                    // comes first, and the fallback HGn_ESn row needs Has_ES_HG
                                    // and an esrow other than -1.
                                    if (m_stu_yn.Has_ES_GHS)
                                    {
                                        if (esrow == -1)
                                        {
                                            tu_arr.Add(Tuple.Create(Grid3ListType.Cyl_ES_GHS, Grid3ListFlag.Cyl_ES_ESr, (Int64)0, (Int64)0));
                                        }
                                        else
                                        {
                                            tu_arr.Add(Tuple.Create(Grid3ListType.Cyl_ES_GHS, Grid3ListFlag.Cyl_ES_ESn | Grid3ListFlag.Cyl_ES_ESa, (Int64)0, (Int64)0));
                                        }
                                    }
                                    else if (m_stu_yn.Has_ES_HG && esrow != -1)
                                    {
                                        tu_arr.Add(Tuple.Create(Grid3ListType.Cyl_ES_HG, Grid3ListFlag.Cyl_ES_HGn_ESn, (Int64)0, (Int64)0));
                                    }
                                }
                                else if (hgrow == 0)
                                {
                                    // An hgrow of 0 chooses between the HGa flags of ES_HG and the
                                    // plain ES flags of ES_GHS. An esrow of 0 picks the ESn
                                    // variant and -1 picks the ESa variant.
                                    if (esrow == 0 || esrow == -1)
                                    {
                                        if (m_stu_yn.Has_ES_HG)
                                        {
                                            if (esrow == 0)
                                            {
                                                tu_arr.Add(Tuple.Create(Grid3ListType.Cyl_ES_HG, Grid3ListFlag.Cyl_ES_HGa_ESn, (Int64)0, (Int64)0));
                                            }
                                            else
                                            {
                                                tu_arr.Add(Tuple.Create(Grid3ListType.Cyl_ES_HG, Grid3ListFlag.Cyl_ES_HGa_ESa, (Int64)0, (Int64)0));
                                            }
                                        }
                                        else if (m_stu_yn.Has_ES_GHS)
                                        {
                                            if (esrow == 0)
                                            {
                                                tu_arr.Add(Tuple.Create(Grid3ListType.Cyl_ES_GHS, Grid3ListFlag.Cyl_ES_ESn, (Int64)0, (Int64)0));
                                            }
                                            else
                                            {
                                                tu_arr.Add(Tuple.Create(Grid3ListType.Cyl_ES_GHS, Grid3ListFlag.Cyl_ES_ESa, (Int64)0, (Int64)0));
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // A specific hgrow is checked against the ES_HG object info,
                                    // and an invalid value adds nothing. ES_GHS is used only when
                                    // ES_HG is missing entirely.
                                    if (m_stu_yn.Has_ES_HG)
                                    {
                                        MyStuObjFix fix = m_stu_yn.m_Dict_Info[TblID_Main.CylSuiting][StuObjType.Cyl_Stu_ES_HG];
                                        if (m_stu_yn.IsValid_Elem(fix, StuElemType.Elem_HG, hgrow) == StuValidCode.OK)
                                        {
                                            if (esrow == -1)
                                            {
                                                // An esrow of -1 leaves out the HGx_ESn row; any
                                                // other esrow includes it alongside the ESa and ESr
                                                // rows.
                                                tu_arr.Add(Tuple.Create(Grid3ListType.Cyl_ES_HG, Grid3ListFlag.Cyl_ES_HGx_ESr | Grid3ListFlag.Cyl_ES_HGx_ESa, hgrow, (Int64)0));
                                            }
                                            else
                                            {
                                                tu_arr.Add(Tuple.Create(Grid3ListType.Cyl_ES_HG, Grid3ListFlag.Cyl_ES_HGx_ESn | Grid3ListFlag.Cyl_ES_HGx_ESa | Grid3ListFlag.Cyl_ES_HGx_ESr, hgrow, (Int64)0));
                                            }
                                        }
                                    }
                                    else if (m_stu_yn.Has_ES_GHS)
                                    {
                                        if (esrow == -1)
                                        {
                                            tu_arr.Add(Tuple.Create(Grid3ListType.Cyl_ES_GHS, Grid3ListFlag.Cyl_ES_ESa | Grid3ListFlag.Cyl_ES_ESr, (Int64)0, (Int64)0));
                                        }
                                        else
                                        {
                                            tu_arr.Add(Tuple.Create(Grid3ListType.Cyl_ES_GHS, Grid3ListFlag.Cyl_ES_ESn | Grid3ListFlag.Cyl_ES_ESa | Grid3ListFlag.Cyl_ES_ESr, (Int64)0, (Int64)0));
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Without HG, Has_G decides between the G list and the plain
                                // ES_GHS list, and hgrow is not read in this branch.
                                if (m_stu_yn.Has_G)
                                {
                                    if (m_is_level_g)
                                    {
                                        // In the level-G case only m_g is listed, in Item4, with
                                        // Item3 left at 0.
                                        tu_arr.Add(Tuple.Create(Grid3ListType.Cyl_ES_G, Grid3ListFlag.Cyl_ES_Gx_ESa | Grid3ListFlag.Cyl_ES_Gx_ESr, (Int64)0, (Int64)m_g));
                                    }
                                    else
                                    {
                                        if (m_stu_yn.Has_ES_GHS)
                                        {
                                            // The ES_GHS Gn_ESr rows come first and the G rows
                                            // follow. An esrow of 0 omits Gr_ESr, any other value
                                            // except -1 includes it, and -1 drops Gn_ESn instead.
                                            tu_arr.Add(Tuple.Create(Grid3ListType.Cyl_ES_GHS, Grid3ListFlag.Cyl_ES_Gn_ESr, (Int64)0, (Int64)0));
                                        }
                                        if (esrow != -1)
                                        {
                                            if (esrow == 0)
                                            {
                                                tu_arr.Add(Tuple.Create(Grid3ListType.Cyl_ES_G, Grid3ListFlag.Cyl_ES_Gn_ESn | Grid3ListFlag.Cyl_ES_Ga_ESa | Grid3ListFlag.Cyl_ES_Gr_ESa, (Int64)0, (Int64)0));
                                            }
                                            else
                                            {
                                                tu_arr.Add(Tuple.Create(Grid3ListType.Cyl_ES_G, Grid3ListFlag.Cyl_ES_Gn_ESn | Grid3ListFlag.Cyl_ES_Ga_ESa | Grid3ListFlag.Cyl_ES_Gr_ESa | Grid3ListFlag.Cyl_ES_Gr_ESr, (Int64)0, (Int64)0));
                                            }
                                        }
                                        else
                                        {
                                            tu_arr.Add(Tuple.Create(Grid3ListType.Cyl_ES_G, Grid3ListFlag.Cyl_ES_Gr_ESr | Grid3ListFlag.Cyl_ES_Gr_ESa | Grid3ListFlag.Cyl_ES_Ga_ESa, (Int64)0, (Int64)0));
                                        }
                                    }
                                }
                                else
                                {
                                    // Without HG and G, an esrow of 0 gives ESn|ESa, -1 gives
                                    // ESa|ESr, and any other value gives all three.
                                    if (esrow == 0)
                                    {
                                        tu_arr.Add(Tuple.Create(Grid3ListType.Cyl_ES_GHS, Grid3ListFlag.Cyl_ES_ESn | Grid3ListFlag.Cyl_ES_ESa, (Int64)0, (Int64)0));
                                    }
                                    else if (esrow == -1)
                                    {
                                        tu_arr.Add(Tuple.Create(Grid3ListType.Cyl_ES_GHS, Grid3ListFlag.Cyl_ES_ESa | Grid3ListFlag.Cyl_ES_ESr, (Int64)0, (Int64)0));
                                    }
                                    else
                                    {
                                        tu_arr.Add(Tuple.Create(Grid3ListType.Cyl_ES_GHS, Grid3ListFlag.Cyl_ES_ESn | Grid3ListFlag.Cyl_ES_ESa | Grid3ListFlag.Cyl_ES_ESr, (Int64)0, (Int64)0));
                                    }
                                }
                            }
                        }
                        break;
                }
            }
            // The Empty placeholder keeps the list non-empty. This means an empty result is also
            // remembered in m_lastGrid3 and cached, and a repeat of it returns null like any other
            // unchanged query.
            if (tu_arr.Count == 0)
            {
                tu_arr.Add(Tuple.Create(Grid3ListType.Empty, Grid3ListFlag.None, (Int64)0, (Int64)0));
            }
            // SequenceEqual uses the tuples' value equality, so the same types, flags and numbers
            // in the same order count as unchanged.
            if (m_lastGrid3 != null && tu_arr.SequenceEqual(m_lastGrid3))
            {
                return null;
            }
            else
            {
                // m_lastGrid3 is replaced before any row is built, so the next call compares
                // against this list.
                m_lastGrid3 = tu_arr;
            }
            MyList<MyGridRowBase> grid = new MyList<MyGridRowBase>();
            foreach (var tuple in tu_arr)
            {
                // Rows are cached per tuple, so a tuple's row list is built once and later calls
                // reuse it instead of calling the row builders again.
                MyList<MyGridRowBase> grid_cached = m_cache.TryGetGrid3List(tuple);
                if (grid_cached == null)
                {
                    Int64 tu_64_1 = tuple.Item3;
                    Int64 tu_64_2 = tuple.Item4;
                    // On an internal workstation, every flag whose name contains _HGx requires
                    // Item3 in 1..Cnt_HG, and every _Gx flag requires Item4 in 1..Cnt_G. A value
                    // outside these ranges only shows the debug message box, and building
                    // continues. For example, Cyl_ES_HGx_Gx_ESa with Item3 at 0 trips the first
                    // check.
                    if (MyEnvironment.p_IsWorkstation_Intern)
                    {
                        foreach (Grid3ListFlag flag_tmp in MyTools.GetEnumValues<Grid3ListFlag>(delegate (Grid3ListFlag x) { return x.ToString().Contains("_HGx"); }))
                        {
                            if (IsFlagSet(tuple.Item2, flag_tmp))
                            {
                                if (tu_64_1 < 1 || tu_64_1 > m_stu_yn.Cnt_HG)
                                {
                                    MyEnvironment.ShowDebugMsgBox();
                                }
                            }
                        }
                        foreach (Grid3ListFlag flag_tmp in MyTools.GetEnumValues<Grid3ListFlag>(delegate (Grid3ListFlag x) { return x.ToString().Contains("_Gx"); }))
                        {
                            if (IsFlagSet(tuple.Item2, flag_tmp))
                            {
                                if (tu_64_2 < 1 || tu_64_2 > m_stu_yn.Cnt_G)
                                {
                                    MyEnvironment.ShowDebugMsgBox();
                                }
                            }
                        }
                    }
                    // A fresh list is filled for a cache miss and handed to the cache below,
                    // whatever the list type.
                    grid_cached = new MyList<MyGridRowBase>();
                    // Within each list type, the flag checks run in a fixed order, so row order
                    // follows these if blocks and not the flag order in the mask. In the calls
                    // below, an n flag passes -1, an a flag passes 0, an x flag passes Item3 for
                    // HG or Item4 for G, and an r flag passes 1 and the matching count as a range.
                    switch (tuple.Item1)
                    {
                        default:
                            MyEnvironment.ShowDebugMsgBox();
                            break;

                        case Grid3ListType.Key_YN:
                            MyStuObjFix fix = m_stu_yn.m_Dict_Info[TblID_Main.KeySuiting][StuObjType.Key_Stu_YN];
                            // Every YNK value from 1 to Cnt_YNK is listed. With Key_YN_HG set, the
                            // same range is added a second time against the YN_HG object info with
                            // HG fixed to Item3.
                            NewGridRow_StuNew_Range(grid_cached, fix, 1, m_stu_yn.Cnt_YNK, StuElemType.Elem_YNK_or_ES, StuCellInfoParamFlag.Suiting_Possible);
                            if (IsFlagSet(tuple.Item2, Grid3ListFlag.Key_YN_HG))
                            {
                                MyStuObjFix fix2 = m_stu_yn.m_Dict_Info[TblID_Main.KeySuiting][StuObjType.Key_Stu_YN_HG];
                                NewGridRow_StuNew_Range(grid_cached, fix2, 1, m_stu_yn.Cnt_YNK, StuElemType.Elem_YNK_or_ES, StuElemType.Elem_HG, tu_64_1, StuCellInfoParamFlag.Suiting_Possible);
                            }
                            break;

                        //[G|ES_GHS]
                        case Grid3ListType.Cyl_ES_GHS:
                            // Single-row calls here pass ColorFree and range calls pass
                            // EmptyColor; Gn_ESr is the one range call that passes both.
                            MyStuObjFix fix_cyl_es_aghs = m_stu_yn.m_Dict_Info[TblID_Main.CylSuiting][StuObjType.Cyl_Stu_ES_GHS];
                            if (IsFlagSet(tuple.Item2, Grid3ListFlag.Cyl_ES_Gn_ESn))
                            {
                                NewGridRow_StuNew(grid_cached, fix_cyl_es_aghs, StuElemType.Elem_YNK_or_ES, -1, StuElemType.Elem_G, -1, StuCellInfoParamFlag.Suiting_Possible | StuCellInfoParamFlag.Suiting_ColorFree);
                            }
                            if (IsFlagSet(tuple.Item2, Grid3ListFlag.Cyl_ES_Gn_ESr))
                            {
                                NewGridRow_StuNew_Range(grid_cached, fix_cyl_es_aghs, 1, m_stu_yn.Cnt_ES_GHS, StuElemType.Elem_YNK_or_ES, StuElemType.Elem_G, -1, StuCellInfoParamFlag.Suiting_Possible | StuCellInfoParamFlag.Suiting_EmptyColor | StuCellInfoParamFlag.Suiting_ColorFree);
                            }
                            if (IsFlagSet(tuple.Item2, Grid3ListFlag.Cyl_ES_ESn))
                            {
                                NewGridRow_StuNew(grid_cached, fix_cyl_es_aghs, StuElemType.Elem_YNK_or_ES, -1, StuCellInfoParamFlag.Suiting_Possible | StuCellInfoParamFlag.Suiting_ColorFree);
                            }
                            if (IsFlagSet(tuple.Item2, Grid3ListFlag.Cyl_ES_ESa))
                            {
                                NewGridRow_StuNew(grid_cached, fix_cyl_es_aghs, StuElemType.Elem_YNK_or_ES, 0, StuCellInfoParamFlag.Suiting_Possible | StuCellInfoParamFlag.Suiting_ColorFree);
                            }
                            if (IsFlagSet(tuple.Item2, Grid3ListFlag.Cyl_ES_ESr))
                            {
                                // The ESr range uses Cnt_ES_GHS and fixes no other element, unlike
                                // the Gn_ESr range above, which also fixes G at -1.
                                NewGridRow_StuNew_Range(grid_cached, fix_cyl_es_aghs, 1, m_stu_yn.Cnt_ES_GHS, StuElemType.Elem_YNK_or_ES, StuCellInfoParamFlag.Suiting_Possible | StuCellInfoParamFlag.Suiting_EmptyColor);
                            }
                            break;

                        //[HG|ES_HG]
                        case Grid3ListType.Cyl_ES_HG:
                            // These rows fix HG at -1, 0 or Item3, and pair it with ES at -1, 0 or
                            // the range 1..Cnt_ES_HG.
                            MyStuObjFix fix_cyl_es_hc = m_stu_yn.m_Dict_Info[TblID_Main.CylSuiting][StuObjType.Cyl_Stu_ES_HG];
                            if (IsFlagSet(tuple.Item2, Grid3ListFlag.Cyl_ES_HGn_ESn))
                            {
                                NewGridRow_StuNew(grid_cached, fix_cyl_es_hc, StuElemType.Elem_HG, -1, StuElemType.Elem_YNK_or_ES, -1, StuCellInfoParamFlag.Suiting_Possible | StuCellInfoParamFlag.Suiting_ColorFree);
                            }
                            if (IsFlagSet(tuple.Item2, Grid3ListFlag.Cyl_ES_HGx_ESn))
                            {
                                NewGridRow_StuNew(grid_cached, fix_cyl_es_hc, StuElemType.Elem_HG, tu_64_1, StuElemType.Elem_YNK_or_ES, -1, StuCellInfoParamFlag.Suiting_Possible | StuCellInfoParamFlag.Suiting_ColorFree);
                            }
                            if (IsFlagSet(tuple.Item2, Grid3ListFlag.Cyl_ES_HGa_ESn))
                            {
                                NewGridRow_StuNew(grid_cached, fix_cyl_es_hc, StuElemType.Elem_HG, 0, StuElemType.Elem_YNK_or_ES, -1, StuCellInfoParamFlag.Suiting_Possible | StuCellInfoParamFlag.Suiting_ColorFree);
                            }
                            // HGx_ESa repeats the Item3 range check on every workstation, not only
                            // internal ones. An out-of-range value still shows only the message
                            // box and the row is still built.
                            if (IsFlagSet(tuple.Item2, Grid3ListFlag.Cyl_ES_HGx_ESa))
                            {
                                if (tu_64_1 < 1 || tu_64_1 > m_stu_yn.Cnt_HG)
                                {
                                    MyEnvironment.ShowDebugMsgBox();
                                }
                                NewGridRow_StuNew(grid_cached, fix_cyl_es_hc, StuElemType.Elem_HG, tu_64_1, StuElemType.Elem_YNK_or_ES, 0, StuCellInfoParamFlag.Suiting_Possible | StuCellInfoParamFlag.Suiting_ColorFree);
                            }
                            if (IsFlagSet(tuple.Item2, Grid3ListFlag.Cyl_ES_HGx_ESr))
                            {
                                NewGridRow_StuNew_Range(grid_cached, fix_cyl_es_hc, 1, m_stu_yn.Cnt_ES_HG, StuElemType.Elem_YNK_or_ES, StuElemType.Elem_HG, tu_64_1, StuCellInfoParamFlag.Suiting_Possible | StuCellInfoParamFlag.Suiting_EmptyColor);
                            }
                            if (IsFlagSet(tuple.Item2, Grid3ListFlag.Cyl_ES_HGa_ESa))
                            {
                                NewGridRow_StuNew(grid_cached, fix_cyl_es_hc, StuElemType.Elem_HG, 0, StuElemType.Elem_YNK_or_ES, 0, StuCellInfoParamFlag.Suiting_Possible | StuCellInfoParamFlag.Suiting_ColorFree);
                            }
                            // HGa_Gn_ESa and HGx_Gn_ESr also fix G at -1 while using the ES_HG
                            // object info.
                            if (IsFlagSet(tuple.Item2, Grid3ListFlag.Cyl_ES_HGa_Gn_ESa))
                            {
                                NewGridRow_StuNew(grid_cached, fix_cyl_es_hc, StuElemType.Elem_HG, 0, StuElemType.Elem_G, -1, StuElemType.Elem_YNK_or_ES, 0, StuCellInfoParamFlag.Suiting_Possible | StuCellInfoParamFlag.Suiting_ColorFree);
                            }
                            if (IsFlagSet(tuple.Item2, Grid3ListFlag.Cyl_ES_HGx_Gn_ESr))
                            {
                                NewGridRow_StuNew_Range(grid_cached, fix_cyl_es_hc, 1, m_stu_yn.Cnt_ES_HG, StuElemType.Elem_YNK_or_ES, StuElemType.Elem_HG, tu_64_1, StuElemType.Elem_G, -1, StuCellInfoParamFlag.Suiting_Possible | StuCellInfoParamFlag.Suiting_EmptyColor);
                            }
                            break;

                        //[G|ES_G]
                        case Grid3ListType.Cyl_ES_G:
                            MyStuObjFix fix_cyl_es_g = m_stu_yn.m_Dict_Info[TblID_Main.CylSuiting][StuObjType.Cyl_Stu_ES_G];
                            if (IsFlagSet(tuple.Item2, Grid3ListFlag.Cyl_ES_HGx_Gn_ESn))
                            {
                                // The first two blocks fix HG, G and ES together: HG from Item3 or
                                // -1, with G and ES both at -1.
                                NewGridRow_StuNew(grid_cached, fix_cyl_es_g, StuElemType.Elem_HG, tu_64_1, StuElemType.Elem_G, -1, StuElemType.Elem_YNK_or_ES, -1, StuCellInfoParamFlag.Suiting_Possible | StuCellInfoParamFlag.Suiting_ColorFree);
                            }
                            if (IsFlagSet(tuple.Item2, Grid3ListFlag.Cyl_ES_HGn_Gn_ESn))
                            {
                                NewGridRow_StuNew(grid_cached, fix_cyl_es_g, StuElemType.Elem_HG, -1, StuElemType.Elem_G, -1, StuElemType.Elem_YNK_or_ES, -1, StuCellInfoParamFlag.Suiting_Possible | StuCellInfoParamFlag.Suiting_ColorFree);
                            }
                            if (IsFlagSet(tuple.Item2, Grid3ListFlag.Cyl_ES_Gn_ESn))
                            {
                                NewGridRow_StuNew(grid_cached, fix_cyl_es_g, StuElemType.Elem_G, -1, StuElemType.Elem_YNK_or_ES, -1, StuCellInfoParamFlag.Suiting_Possible | StuCellInfoParamFlag.Suiting_ColorFree);
                            }
                            if (IsFlagSet(tuple.Item2, Grid3ListFlag.Cyl_ES_Ga_ESa))
                            {
                                NewGridRow_StuNew(grid_cached, fix_cyl_es_g, StuElemType.Elem_G, 0, StuElemType.Elem_YNK_or_ES, 0, StuCellInfoParamFlag.Suiting_Possible | StuCellInfoParamFlag.Suiting_ColorFree);
                            }
                            if (IsFlagSet(tuple.Item2, Grid3ListFlag.Cyl_ES_HGx_Ga_ESa))
                            {
                                NewGridRow_StuNew(grid_cached, fix_cyl_es_g, StuElemType.Elem_HG, tu_64_1, StuElemType.Elem_G, 0, StuElemType.Elem_YNK_or_ES, 0, StuCellInfoParamFlag.Suiting_Possible | StuCellInfoParamFlag.Suiting_ColorFree);
                            }
                            if (IsFlagSet(tuple.Item2, Grid3ListFlag.Cyl_ES_HGx_Gx_ESa))
                            {
                                NewGridRow_StuNew(grid_cached, fix_cyl_es_g, StuElemType.Elem_HG, tu_64_1, StuElemType.Elem_G, tu_64_2, StuElemType.Elem_YNK_or_ES, 0, StuCellInfoParamFlag.Suiting_Possible | StuCellInfoParamFlag.Suiting_ColorFree);
                            }

                            if (IsFlagSet(tuple.Item2, Grid3ListFlag.Cyl_ES_HGx_Gx_ESr))
                            {
                                // The HGx_Gx_ESr range lists ES values 1..Cnt_ES_G with both HG
                                // and G fixed from the tuple.
                                NewGridRow_StuNew_Range(grid_cached, fix_cyl_es_g, 1, m_stu_yn.Cnt_ES_G, StuElemType.Elem_YNK_or_ES, StuElemType.Elem_HG, tu_64_1, StuElemType.Elem_G, tu_64_2, StuCellInfoParamFlag.Suiting_Possible | StuCellInfoParamFlag.Suiting_EmptyColor);
                            }
                            // For the HGx_Gr flags, G values 1..Cnt_G are walked once, and for
                            // each G the single ESa row comes before its ES range, so rows are
                            // grouped by G rather than by flag. For example, with Cnt_G 2 and both
                            // flags the order is G1 ESa, G1 range, G2 ESa, G2 range.
                            if (IsFlagSet(tuple.Item2, Grid3ListFlag.Cyl_ES_HGx_Gr_ESa) ||
                                IsFlagSet(tuple.Item2, Grid3ListFlag.Cyl_ES_HGx_Gr_ESr))
                            {
                                for (Int64 itG = 1; itG <= m_stu_yn.Cnt_G; ++itG)
                                {
                                    if (IsFlagSet(tuple.Item2, Grid3ListFlag.Cyl_ES_HGx_Gr_ESa))
                                    {
                                        NewGridRow_StuNew(grid_cached, fix_cyl_es_g, StuElemType.Elem_HG, tu_64_1, StuElemType.Elem_G, itG, StuElemType.Elem_YNK_or_ES, 0, StuCellInfoParamFlag.Suiting_Possible | StuCellInfoParamFlag.Suiting_ColorFree);
                                    }
                                    if (IsFlagSet(tuple.Item2, Grid3ListFlag.Cyl_ES_HGx_Gr_ESr))
                                    {
                                        NewGridRow_StuNew_Range(grid_cached, fix_cyl_es_g, 1, m_stu_yn.Cnt_ES_G, StuElemType.Elem_YNK_or_ES, StuElemType.Elem_HG, tu_64_1, StuElemType.Elem_G, itG, StuCellInfoParamFlag.Suiting_Possible | StuCellInfoParamFlag.Suiting_EmptyColor);
                                    }
                                }
                            }
                            // This block uses the same grouping by G without a fixed HG. A Cnt_G
                            // of 0 adds no rows for these flags.
                            if (IsFlagSet(tuple.Item2, Grid3ListFlag.Cyl_ES_Gr_ESa) ||
                                IsFlagSet(tuple.Item2, Grid3ListFlag.Cyl_ES_Gr_ESr))
                            {
                                for (Int64 itG = 1; itG <= m_stu_yn.Cnt_G; ++itG)
                                {
                                    if (IsFlagSet(tuple.Item2, Grid3ListFlag.Cyl_ES_Gr_ESa))
                                    {
                                        NewGridRow_StuNew(grid_cached, fix_cyl_es_g, StuElemType.Elem_G, itG, StuElemType.Elem_YNK_or_ES, 0, StuCellInfoParamFlag.Suiting_Possible | StuCellInfoParamFlag.Suiting_ColorFree);
                                    }
                                    if (IsFlagSet(tuple.Item2, Grid3ListFlag.Cyl_ES_Gr_ESr))
                                    {
                                        NewGridRow_StuNew_Range(grid_cached, fix_cyl_es_g, 1, m_stu_yn.Cnt_ES_G, StuElemType.Elem_YNK_or_ES, StuElemType.Elem_G, itG, StuCellInfoParamFlag.Suiting_Possible | StuCellInfoParamFlag.Suiting_EmptyColor);
                                    }
                                }
                            }
                            // The Gx flags use Item4, which the selection fills from m_g only in
                            // the level-G cases.
                            if (IsFlagSet(tuple.Item2, Grid3ListFlag.Cyl_ES_Gx_ESa))
                            {
                                NewGridRow_StuNew(grid_cached, fix_cyl_es_g, StuElemType.Elem_G, tu_64_2, StuElemType.Elem_YNK_or_ES, 0, StuCellInfoParamFlag.Suiting_Possible | StuCellInfoParamFlag.Suiting_ColorFree);
                            }
                            if (IsFlagSet(tuple.Item2, Grid3ListFlag.Cyl_ES_Gx_ESr))
                            {
                                NewGridRow_StuNew_Range(grid_cached, fix_cyl_es_g, 1, m_stu_yn.Cnt_ES_G, StuElemType.Elem_YNK_or_ES, StuElemType.Elem_G, tu_64_2, StuCellInfoParamFlag.Suiting_Possible | StuCellInfoParamFlag.Suiting_EmptyColor);
                            }
                            break;

                        // Empty adds no rows, so the list cached for it is empty.
                        case Grid3ListType.Empty:
                            break;
                    }
                    if (MyEnvironment.p_IsWorkstation_Intern)
                    {
                        // The sort check runs on the rows of this one tuple, before they are
                        // cached.
                        DebugTestSortOrder(grid_cached);
                    }
                    // The list is cached even when it is empty or when a range check above showed
                    // the message box.
                    m_cache.AddGrid3List(tuple, grid_cached);
                }
                // Rows are appended in tuple order, so the HG tuple added before a G tuple during
                // selection keeps its rows first.
                grid.AddRange(grid_cached);
            }
            return grid;
        }

        #endregion Init

        public string StripTitle
        {
            get
            {
                // The overview check takes precedence, so an overview item gets the overview
                // string whatever IsKey says.
                if (IsOverview)
                {
                    return MyCult.GetStr(StrID.Overview);
                }
                else
                {
                    return MyCult.GetStr(IsKey ? StrID.Key : StrID.Cylinder);
                }
            }
        }

        /// <summary>
        /// Chooses the 16x16 image with the same precedence as StripTitle, so the title and image
        /// always match.
        /// </summary>
        public Image StripImage
        {
            get
            {
                if (IsOverview)
                {
                    return Properties.Resources.StructOverview_16x16;
                }
                else
                {
                    if (!IsKey) //is cylinder
                    {
                        return Properties.Resources.Cyl_16x16;
                    }
                    else
                    {
                        return Properties.Resources.Key_16x16;
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the cache item for the lock system and registers the struct item with HG from
        /// Item1 and G from Item2 of tu_HG_G. tu_HG_G is read only after a successful lookup. A
        /// missing entry shows the debug message box and returns an empty array rather than null.
        /// </summary>
        public static object[] NewObjArray(MyRecMain_LockSys rec_locksys, LayoutID layoutid_structitem, LayoutID layoutid_structitem_matrix, StructItemID item_id, Tuple<int, int> tu_HG_G)
        {
            if (MyLockSys_Cache.TryGet(rec_locksys, out MyLockSys_CacheItem l))
            {
                return l.AddItem(layoutid_structitem, layoutid_structitem_matrix, item_id, tu_HG_G.Item1, tu_HG_G.Item2);
            }
            else { MyEnvironment.ShowDebugMsgBox(); return new object[] { }; }
        }
        /// <summary>
        /// Same as the overload above, with HG and G both passed as 0.
        /// </summary>
        public static object[] NewObjArray(MyRecMain_LockSys rec_locksys, LayoutID layoutid_structitem, LayoutID layoutid_structitem_matrix, StructItemID item_id)
        {
            if (MyLockSys_Cache.TryGet(rec_locksys, out MyLockSys_CacheItem l))
            {
                return l.AddItem(layoutid_structitem, layoutid_structitem_matrix, item_id, 0, 0);
            }
            else { MyEnvironment.ShowDebugMsgBox(); return new object[] { }; }
        }
        /// <summary>
        /// Summarises the sides of the records chosen by predicate. Each matching item contributes
        /// SideB if its flag has the SideB bit, and SideA otherwise.
        /// </summary>
        static RecFlag qry(MyRecItem[] items, Func<MyRecItem, bool> predicate)
        {
            // Starting from None means no match gives None. Matches that all carry SideB give
            // SideB, and a mix gives SideA|SideB.
            RecFlag res = RecFlag.None;
            foreach (MyRecItem item in items.Where(predicate))
            {
                // Only the SideB bit is tested; other bits of m_flag are not copied into the
                // result.
                if ((item.m_flag & RecFlag.SideB) != 0)
                {
                    res |= RecFlag.SideB;
                }
                else
                {
                    res |= RecFlag.SideA;
                }
            }
            return res;
        }
    }
}
