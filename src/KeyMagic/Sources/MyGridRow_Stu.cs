/*
 * Represents one row of the structure grid, built from a structure object, and computes its cells
 * on demand. The constructor takes the object from the cell parameters, derives its suiting
 * structure and YNK value, and picks the grid table from the object's fixed table ID. GetCellInfo
 * shows a cross in a connector column when matching suitings have connections or a cached key
 * opens this cylinder, and a "new" icon when only the active suiting table could add one. It also
 * flags duplicate suitings. GetCellFlag offers text boxes only with the key-link licence right.
 */
using System;
using System.Linq;
using CommonClasses;
using CommonControls;
using KeyMagic.Properties;
using KeyMagic.Sources.DataBase;
using KeyMagic.UserControls;


namespace KeyMagic.Sources
{
    public class MyGridRow_Stu: MyGridRowBase
    {
        MyCtrlData_Struct Data;
        public MyCellInfo m_cell_info;
        public MyStuObj m_obj;
        public MyCont_Struct m_struct_suiting;
        /// <summary>
        /// YNK-or-ES value of the object, read once in the constructor and compared with each YNK
        /// index column.
        /// </summary>
        long m_ynk;
        public MyStuCellInfoParam m_param;
        MyTblMain m_tbl_grid;
        MyRecMain_LockSys m_rec_locksys;
        /// <summary>
        /// Null by default. When it is not null or whitespace, the Suiting_Desc cell shows this
        /// text instead of the suiting's own description.
        /// </summary>
        public string m_dynCtrlErrTxt;
        

        public MyGridRow_Stu(MyCtrlData_Struct data, MyCellInfo cell_info)
        {
            Data = data;
            m_param = (MyStuCellInfoParam)cell_info.m_Param;
            m_obj = m_param.m_Obj;
            MyCont_Struct gen;
            // Only the suiting part is kept; the second output is discarded.
            MyCont_Struct.FromStuObj(m_obj, out m_struct_suiting, out gen);
            m_ynk = m_obj.GetValue_Long(StuElemType.Elem_YNK_or_ES);
            // A new cell info holding the incoming text, flags and image, which the unique column
            // returns as it is or re-marks as an error.
            m_cell_info = new MyCellInfo(cell_info.m_Text1, cell_info.m_Flags1, cell_info.m_Image1);
            m_tbl_grid = MyTblMain.Get(m_obj.m_Fix.m_TblID);
            m_rec_locksys = Data.m_recLocksys;
            m_dynCtrlErrTxt = null;
        }

        /// <summary>
        /// Editing needs the licence's key-link right; without it GetCellFlag returns None for
        /// every column.
        /// </summary>
        bool CanEdit => MyLicLoader.Stat.HasRight_KeyLink;

        /// <summary>
        /// Builds a test for cached records. It is true only for a key record whose side A
        /// structure is valid and of type Key_Stu_Free, and whose HG, G and YNK-or-ES values fit
        /// this row's cylinder type.
        /// </summary>
        Func<MyDbMaster<TblID_Main, FldID_Main>.MyRecB,bool> GetPredicate_AnyKeyOpensCyl()
        {
            return x =>
            {
                var rec = x as MyRecMain_Key;
                if (rec == null)
                {
                    return false;
                }
                var info = rec.GetCellInfo_Stu(RecFlag.SideA).ParamAs<MyStuCellInfoParam>();
                if (info.m_ValidCode != StuValidCode.OK)
                {
                    return false;
                }
                if (info.m_ObjType != StuObjType.Key_Stu_Free)
                {
                    return false;
                }
                var obj_key = info.m_Obj;
                var obj_cyl = this.m_obj;
                var hg_k = obj_key.GetValue_Long(StuElemType.Elem_HG);
                var hg_c = obj_cyl.GetValue_Long(StuElemType.Elem_HG);
                var g_k = obj_key.GetValue_Long(StuElemType.Elem_G);
                var g_c = obj_cyl.GetValue_Long(StuElemType.Elem_G);
                var ynk_es_k = obj_key.GetValue_Long(StuElemType.Elem_YNK_or_ES);
                var ynk_es_c = obj_cyl.GetValue_Long(StuElemType.Elem_YNK_or_ES);
                switch (obj_cyl.m_Fix.m_Type)
                {
                    // For ES_GHS the key needs the same ES value and, where HG or G are in use,
                    // none of its own (-1). With suiting possible, ES must lie in 1..Cnt_ES_GHS,
                    // so ES 3 with Cnt_ES_GHS 2 fails.
                    case StuObjType.Cyl_Stu_ES_GHS:
                        if (!Data.m_stu_yn.Has_ES_GHS) return false;
                        if (ynk_es_k!=ynk_es_c) return false;
                        if (Data.m_stu_yn.Has_HG && hg_k != -1L) return false;
                        if (Data.m_stu_yn.Has_G && g_k != -1L) return false;
                        if (m_param.p_Suiting_Possible)
                        {
                            if (ynk_es_k < 1) return false;
                            if (ynk_es_k > Data.m_stu_yn.Cnt_ES_GHS) return false;
                        }
                        return true;

                    // For ES_HG, HG and ES must equal the cylinder's, and G too when G is used.
                    // With suiting possible, HG, ES and (if used) G must each lie between 1 and
                    // their counts.
                    case StuObjType.Cyl_Stu_ES_HG:
                        if (!Data.m_stu_yn.Has_ES_HG) return false;
                        if (hg_k != hg_c) return false;
                        if (ynk_es_k != ynk_es_c) return false;
                        if (Data.m_stu_yn.Has_G && g_k != g_c) return false;
                        if (m_param.p_Suiting_Possible)
                        {
                            if (hg_k < 1 || hg_k > Data.m_stu_yn.Cnt_HG) return false;
                            if (ynk_es_k < 1 || ynk_es_k > Data.m_stu_yn.Cnt_ES_HG) return false;
                            if (Data.m_stu_yn.Has_G)
                            {
                                if (g_k < 1) return false;
                                if (g_k > Data.m_stu_yn.Cnt_G) return false;
                            }
                        }
                        return true;

                    // For ES_G, ES and G must match, and HG only when HG is used. With suiting
                    // possible, ES is checked against 1..Cnt_ES_G and G against 1..Cnt_G.
                    case StuObjType.Cyl_Stu_ES_G:
                        if (!Data.m_stu_yn.Has_ES_G) return false;
                        if (ynk_es_k != ynk_es_c) return false;
                        if (g_k != g_c) return false;
                        if (Data.m_stu_yn.Has_HG && hg_k != hg_c) return false;
                        if (m_param.p_Suiting_Possible)
                        {
                            if (ynk_es_k < 1 || ynk_es_k > Data.m_stu_yn.Cnt_ES_G) return false;
                            if (g_k < 1) return false;
                            if (g_k > Data.m_stu_yn.Cnt_G) return false;
                        }
                        return true;
                }
                // Any other cylinder type never matches.
                return false;
            };
        }

        /// <summary>
        /// Finds the suiting records in the grid table that match this row's suiting structure;
        /// more than one means a duplicate.
        /// </summary>
        public MyList<MyRecMain_Suiting> Get_Suitings() =>
            MyUniqueSuiting.TryGetSuiting_List(this.m_tbl_grid, this.m_rec_locksys, this.m_struct_suiting);

        /// <summary>
        /// Sums the connection counts of all matching suitings, using cylinder or key counts by
        /// grid table. An empty list gives false, and another table shows the debug message box and
        /// gives false.
        /// </summary>
        bool HasAnyKeyOrCyl()
        {
            var list = Get_Suitings();
            var cnt = 0;
            if (list.Count > 0)
            {
                switch (this.m_tbl_grid.p_TblID)
                {
                    case TblID_Main.CylSuiting: cnt = list.Sum(x => MyCalcFld.GetConCnt_Suiting_Cyl(x.p_ID)); break;
                    case TblID_Main.KeySuiting: cnt = list.Sum(x => MyCalcFld.GetConCnt_Suiting_Key(x.p_ID)); break;
                    default: MyEnvironment.ShowDebugMsgBox();break;
                }
            }
            return cnt > 0;
        }

        

        public override MyCellInfo GetCellInfo(object o, params object[] p)
        {
            // Only MyGridCol_StuNew columns are handled; anything else becomes an error cell.
            var fld = o as MyGridCol_StuNew;
            if (fld == null) return MyCellInfo.Error;
            switch (fld.m_Fld.p_MappedFld.p_FldID)
            {
                // In a key suiting grid this shows a cross when connections exist; if there are
                // none, it shows a "new" icon only in the active suiting table. In a cylinder
                // suiting grid it shows a cross when any cached key opens this cylinder. A key
                // suiting row without suiting possible ends empty.
                case FldID_Main.NoTbl_Stu_Con_Key:
                    switch (m_tbl_grid.p_TblID)
                    {
                        case TblID_Main.KeySuiting:
                            if (m_param.p_Suiting_Possible)
                            {
                                if (HasAnyKeyOrCyl())
                                {
                                    return new MyCellInfo(string.Empty, Resources.Mx_X_Blue_16x16);
                                }
                                else
                                {
                                    if (this.m_tbl_grid == Data.TblSuitingActive)
                                    {
                                        return new MyCellInfo(string.Empty, Resources.New_16x16);
                                    }
                                    else
                                    {
                                        return MyCellInfo.Empty;
                                    }
                                }
                            }
                            break;

                        case TblID_Main.CylSuiting:
                            if (Data.m_cache.m_Dict[TblID_Main.Key].Values.Any(GetPredicate_AnyKeyOpensCyl()))
                            {
                                return new MyCellInfo(string.Empty, Resources.Mx_X_Blue_16x16);

                            }
                            else
                            {
                                return MyCellInfo.Empty;
                            }
                    }
                    return MyCellInfo.Empty;

                // This mirrors the key column for cylinder suiting grids, while in a key suiting
                // grid it is an error cell. Rows without suiting possible stay empty.
                case FldID_Main.NoTbl_Stu_Con_Cyl:
                    if (m_param.p_Suiting_Possible)
                    {
                        switch (m_tbl_grid.p_TblID)
                        {
                            case TblID_Main.CylSuiting:
                                if (HasAnyKeyOrCyl())
                                {
                                    return new MyCellInfo(string.Empty, Resources.Mx_X_Blue_16x16);
                                }
                                else
                                {
                                    if (this.m_tbl_grid == Data.TblSuitingActive)
                                    {
                                        return new MyCellInfo(string.Empty, Resources.New_16x16);
                                    }
                                    else
                                    {
                                        return MyCellInfo.Empty;
                                    }
                                }

                            case TblID_Main.KeySuiting:
                                return MyCellInfo.Error;
                        }
                    }
                    return MyCellInfo.Empty;

                case FldID_Main.NoTbl_Stu_YNK_Index:
                    // Shows a cross when the row's YNK value is cross-set at this column's index,
                    // and none otherwise.
                    return new MyCellInfo(string.Empty, MyStu_YN.IsCrossSet_YN_Index(m_ynk
                        , fld.m_YNK_Index) ? Resources.Mx_X_Blue_13x16 : null, CellInfoFlag.FixedPitch);

                case FldID_Main.Suiting_Unique_VirtDisp:
                    // Two or more suitings with the same structure mark the cell as a duplicate
                    // with an error tooltip; otherwise the stored cell info is shown unchanged.
                    if (Get_Suitings().Count > 1)
                    {
                        return new MyCellInfo(m_cell_info.m_Text1
                            , m_cell_info.m_Flags1 | CellInfoFlag.ForeMarked | CellInfoFlag.BackError
                            , m_cell_info.m_Image1)
                        {
                            m_toolTipText1 = MyStu.FormatErrMsg(StuValidCode.Err_Duplicate),
                        };
                    }
                    else
                    {
                        return m_cell_info;
                    }

                case FldID_Main.Suiting_Desc:
                    if (m_param.p_Suiting_Possible)
                    {
                        if (string.IsNullOrWhiteSpace(m_dynCtrlErrTxt))
                        {
                            var suitings = Get_Suitings();
                            // Only a single matching suiting supplies its description; none or
                            // several leave the cell empty.
                            switch (suitings.Count)
                            {
                                case 1: return suitings[0].GetCellInfo(fld.m_Fld);
                                default: return MyCellInfo.Empty;
                            }
                        }
                        else
                        {
                            return new MyCellInfo(m_dynCtrlErrTxt);
                        }
                    }
                    else
                    {
                        // Without a possible suiting the description shows the Stu_Virtual string.
                        return new MyCellInfo(MyCult.GetStr(StrID.Stu_Virtual));
                    }
            }
            return MyCellInfo.Error;
        }

        public override GridCellFlag GetCellFlag(MyGridColumnBase c)
        {
            var fld = c as MyGridCol_StuNew;
            if (fld != null)
            {
                switch (fld.m_Fld.p_MappedFld.p_FldID)
                {
                    case FldID_Main.Suiting_Desc:
                        if (CanEdit)
                        {
                            // The description becomes editable only with editing rights, at most
                            // one matching suiting and a valid object.
                            var multi_suitings  = Get_Suitings().Count > 1;
                            if (!multi_suitings && m_param.m_ValidCode == StuValidCode.OK)
                            {
                                return GridCellFlag.HasTextBox;
                            }
                        }
                        break;

                    case FldID_Main.Suiting_Unique_VirtDisp:
                        if (m_param.p_Suiting_Possible && m_obj.m_Fix.m_Type == StuObjType.Key_Stu_Free)
                        {
                            // The unique column is editable only for a free key object with
                            // suiting possible and a YNC-or-Pos value other than -1 or 0; a value
                            // of 2, for example, qualifies.
                            var ync = m_obj.GetValue_Long(StuElemType.Elem_YNC_or_Pos);
                            if ((ync != -1L && ync != 0L) && CanEdit)
                            {
                                return GridCellFlag.HasTextBox;
                            }
                        }
                        break;
                }
            }
            return GridCellFlag.None;
        }
    }
}
