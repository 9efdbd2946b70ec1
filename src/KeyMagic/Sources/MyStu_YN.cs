/*
 * Holds one key-and-cylinder structure: element counts (HG, G, YNK, YNC, ES), their number
 * patterns, and a layout table, Dict_OrderAndLen, giving each code slot its length and display
 * order. New builds an instance from defaults or from a '\0'-separated DB record ordered by
 * m_List_DB, and TryParse_FromKWD fills one from a '-'-separated record. Each path ends with
 * criteria selection and _Init_Finalize. The counts drive the Has_/Possible_ flags, the lengths,
 * display and parsing through the m_Dict_Alpha alphabets, validity checks, row sorting and
 * analysis.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using KeyMagic.UserControls;

namespace KeyMagic.Sources {
    public partial class MyStu_YN : MyStu {
        #region Img
        /// <summary>
        /// Tree and cell images per object kind: squares for keys, full circles for cylinders, and
        /// left or right half circles for cylinder side A and side B.
        /// </summary>
        public static ImgID m_ImgID_Key_GHS = ImgID.Square_Red_16x16;
        public static ImgID m_ImgID_Key_YN = ImgID.Square_Green_16x16;
        public static ImgID m_ImgID_Key_YN_HG = ImgID.Square_Yellow_16x16;
        public static ImgID m_ImgID_Key_Free = ImgID.Square_Blue_16x16;
        public static ImgID m_ImgID_Cyl_YN = ImgID.Circle_Green_16x16;
        public static ImgID m_ImgID_Cyl_YN_HG = ImgID.Circle_Yellow_16x16;
        public static ImgID m_ImgID_Cyl_ES_GHS = ImgID.Circle_Petrol_16x16;
        public static ImgID m_ImgID_Cyl_ES_HG = ImgID.Circle_Pink_16x16;
        public static ImgID m_ImgID_Cyl_ES_G = ImgID.Circle_Brown_16x16;
        public static ImgID m_ImgID_Cyl_SideA_YN = ImgID.Halfcircle_left_green_16x16;
        public static ImgID m_ImgID_Cyl_SideA_YN_HG = ImgID.Halfcircle_left_yellow_16x16;
        public static ImgID m_ImgID_Cyl_SideA_ES_GHS = ImgID.Halfcircle_left_petrol_16x16;
        public static ImgID m_ImgID_Cyl_SideA_ES_HG = ImgID.Halfcircle_left_pink_16x16;
        public static ImgID m_ImgID_Cyl_SideA_ES_G = ImgID.Halfcircle_left_brown_16x16;
        public static ImgID m_ImgID_Cyl_SideB_YN = ImgID.Halfcircle_right_green_16x16;
        public static ImgID m_ImgID_Cyl_SideB_YN_HG = ImgID.Halfcircle_right_yellow_16x16;
        public static ImgID m_ImgID_Cyl_SideB_ES_GHS = ImgID.Halfcircle_right_petrol_16x16;
        public static ImgID m_ImgID_Cyl_SideB_ES_HG = ImgID.Halfcircle_right_pink_16x16;
        public static ImgID m_ImgID_Cyl_SideB_ES_G = ImgID.Halfcircle_right_brown_16x16;
        #endregion

        #region Fields
        /// <summary>
        /// One step of a Comp chain. It gets the structure so it can check whether the element
        /// exists, then compares two objects on one element; returning 0 passes the decision to the
        /// next step.
        /// </summary>
        private delegate int MyComp(MyStu_YN stu_yn, MyStuObj objA, MyStuObj objB);
        /// <summary>
        /// Backing value for Cnt_G. The stored count is kept even while Possible_G is false,
        /// because only the getter hides it.
        /// </summary>
        private long _Cnt_G;
        /// <summary>
        /// Backing value for Cnt_ES_G, hidden by the same Possible_G check in its getter.
        /// </summary>
        private long _Cnt_ES_G;
        /// <summary>
        /// Criteria chosen at init through GetCriteria or the fallback in GetCriteria_Find;
        /// Criteria returns it unless Spec_Perm switches to the open criteria.
        /// </summary>
        private MyStuCriteria _Criteria_Init;
        /// <summary>
        /// Each comp_ step compares its element only when the structure has it and yields 0
        /// otherwise, so an absent element never decides an order. The steps that call
        /// CompareLongSpec sort the value -1 after every other value.
        /// </summary>
        private MyComp comp_hg = (MyStu_YN s, MyStuObj a, MyStuObj b) => {
            if (s.Has_HG)
            {
                return CompareLongSpec(a, b, StuElemType.Elem_HG);
            }
            return 0;
        };
        /// <summary>
        /// YNC numbers compare as plain longs, so -1 gets no special place here.
        /// </summary>
        private MyComp comp_ync = (s, a, b) => {
            if (s.Has_YNC)
            {
                return CompareLong(a, b, StuElemType.Elem_YNC_or_Pos);
            }
            return 0;
        };
        private MyComp comp_ynk_index = (s, a, b) => {
            if (s.Has_YNK_Index)
            {
                return CompareLong(a, b, StuElemType.Elem_YNK_Index);
            }
            return 0;
        };
        private MyComp comp_ynk = (s, a, b) => {
            if (s.Has_YNK)
            {
                return CompareLongSpec(a, b, StuElemType.Elem_YNK_or_ES);
            }
            return 0;
        };
        /// <summary>
        /// Free-key positions share the Elem_YNC_or_Pos slot with YNC numbers; Has_Free is always
        /// true, so this step always compares.
        /// </summary>
        private MyComp comp_pos = (s, a, b) => {
            if (s.Has_Free)
            {
                return CompareLongSpec(a, b, StuElemType.Elem_YNC_or_Pos);
            }
            return 0;
        };
        private MyComp comp_g = (s, a, b) => {
            if (s.Has_G)
            {
                return CompareLongSpec(a, b, StuElemType.Elem_G);
            }
            return 0;
        };
        /// <summary>
        /// comp_es needs any ES kind, while comp_es_ghs, comp_es_hg and comp_es_g each need their
        /// own kind; all of them read the shared Elem_YNK_or_ES slot.
        /// </summary>
        private MyComp comp_es = (s, a, b) => {
            if (s.HasAny_ES)
            {
                return CompareLongSpec(a, b, StuElemType.Elem_YNK_or_ES);
            }
            return 0;
        };
        private MyComp comp_es_ghs = (s, a, b) => {
            if (s.Has_ES_GHS)
            {
                return CompareLongSpec(a, b, StuElemType.Elem_YNK_or_ES);
            }
            return 0;
        };
        private MyComp comp_es_hg = (s, a, b) => {
            if (s.Has_ES_HG)
            {
                return CompareLongSpec(a, b, StuElemType.Elem_YNK_or_ES);
            }
            return 0;
        };
        private MyComp comp_es_g = (s, a, b) => {
            if (s.Has_ES_G)
            {
                return CompareLongSpec(a, b, StuElemType.Elem_YNK_or_ES);
            }
            return 0;
        };
        /// <summary>
        /// Position, empty and electronic objects compare by their Elem_Pos text.
        /// </summary>
        private MyComp comp_possstr = (s, a, b) => {
            return CompareStr(a, b, StuElemType.Elem_Pos);
        };
        /// <summary>
        /// Cache for GetOpensNoneValue, where 0 means not computed yet.
        /// </summary>
        private long _InvalidePosValue_OpensNone;
        #endregion

        #region Const
        /// <summary>
        /// Suffix that marks a YNK number on display ("12X"), and the layout letter of the YNK
        /// index slot.
        /// </summary>
        private const char Char_YNK_NumberExtension = 'X';
        /// <summary>
        /// Element value that _MapVal turns into the _All state.
        /// </summary>
        public const long Opens_All = 0;
        /// <summary>
        /// Element value shown as a run of 'X', mapped to _None by _MapVal and sorted last by
        /// CompareLongSpec.
        /// </summary>
        public const long Opens_None = -1;
        public const char Opens_None_Char = 'X';
        public const char Opens_All_Char = '0';
        public const char Char_Dash = '-';
        public const char Char_Pattern = '#';
        #endregion

        #region Static
        /// <summary>
        /// Layout letters for the five slots: H, B, G, E and X. Both the writer and the parser of
        /// the DB layout string use this map.
        /// </summary>
        public static MyDictionary_BiDirectional<char, StuElemType> m_Mapper;
        /// <summary>
        /// Field order of the '\0'-separated DB record. ToString_DB writes and _Init_FromDB reads
        /// by this index, and the two Dummy slots stay empty.
        /// </summary>
        private static MyList<StuElemType> m_List_DB;
        /// <summary>
        /// For each alphabet pattern, a two-way map between a character and its digit value. The
        /// digit value is the array position, and the map size is the number base that _GetBase
        /// returns.
        /// </summary>
        private static MyDictionary<StuPatternType, MyDictionary_BiDirectional<char, int>> m_Dict_Alpha;
        static MyStu_YN () {
            m_Dict_Alpha = new MyDictionary<StuPatternType, MyDictionary_BiDirectional<char, int>>();
            // The bases come out as Alpha 22, Alpha_Numeric 31, Alpha_Numeric_Pos 32,
            // Alpha_YNK_Index 16 and Alpha_CupS 21. Of these, only Alpha_Numeric_Pos contains 'X',
            // which GetOpensNoneValue looks up, and Alpha_YNK_Index has no '0'.
            var list_pattern = new MyList<Tuple<StuPatternType, char[]>>
            {
                new Tuple<StuPatternType, char[]>(
                    StuPatternType.Alpha,
                    new char[] { '0','A','B','C','D','E','F','G','H','J','K','L','M','N','P','R','S','T','U','V','W','Y' }),
                new Tuple<StuPatternType, char[]>(
                    StuPatternType.Alpha_Numeric,
                    new char [] { '0','1','2','3','4','5','6','7','8','9','A','B','C','D','E','F','G','H','J','K','L','M','N','P','R','S','T','U','V','W','Y' }),
                new Tuple<StuPatternType, char[]>(
                    StuPatternType.Alpha_Numeric_Pos,
                    new char [] { '0','1','2','3','4','5','6','7','8','9','A','B','C','D','E','F','G','H','J','K','L','M','N','P','R','S','T','U','V','W','X','Y' }),
                new Tuple<StuPatternType, char[]>(
                    StuPatternType.Alpha_YNK_Index,
                    new char [] { 'A','B','C','D','E','F','G','H','J','K','L','M','N','P','R','S' }),
                new Tuple<StuPatternType, char[]>(
                    StuPatternType.Alpha_CupS,
                    new char [] { '0','A','B','C','D','E','F','G','H','J','K','L','M','N','P','R','S','T','U','V','W' })
            };
            // Each character gets its array index, so in Alpha '0' is 0, 'A' is 1 and 'C' is 3.
            foreach (var tu in list_pattern)
            {
                var dict = new MyDictionary_BiDirectional<char, int>();
                for (int i = 0; i < tu.Item2.Length; i++)
                {
                    dict.Add(tu.Item2[i], i);
                }
                m_Dict_Alpha.Add(tu.Item1, dict);
            }
            m_Mapper = new MyDictionary_BiDirectional<char, StuElemType>(
                new KeyValuePair<char, StuElemType>('H', StuElemType.Elem_HG),
                new KeyValuePair<char, StuElemType>('B', StuElemType.Elem_YNC_or_Pos),
                new KeyValuePair<char, StuElemType>('G', StuElemType.Elem_G),
                new KeyValuePair<char, StuElemType>('E', StuElemType.Elem_YNK_or_ES),
                new KeyValuePair<char, StuElemType>(Char_YNK_NumberExtension, StuElemType.Elem_YNK_Index));
            // Field indexes: 0 system type, 1 planning type, 2 location, 3 and 4 empty, 5 special
            // permission, 6 to 13 the eight counts, 14 the layout string, and 15 to 17 the pattern
            // codes. Descriptions start at field 18.
            m_List_DB = new MyList<StuElemType>()
            {
                StuElemType.SysType,
                StuElemType.PlanningType,
                StuElemType.Location,
                StuElemType.Dummy1,
                StuElemType.Dummy2,
                StuElemType.SpecPerm,
                StuElemType.Cnt_YNK,
                StuElemType.Cnt_YNC,
                StuElemType.Cnt_YNC_HG,
                StuElemType.Cnt_HG,
                StuElemType.Cnt_G,
                StuElemType.Cnt_ES_GHS,
                StuElemType.Cnt_ES_HG,
                StuElemType.Cnt_ES_G,
                StuElemType.DispOrderAndLen,
                StuElemType.Pattern_HG,
                StuElemType.Pattern_G,
                StuElemType.Pattern_ES
            };
        }
        #endregion

        #region Init
        /// <summary>
        /// Sets only the common fields and an empty description. Counts, patterns and layout come
        /// from one of the _Init_ methods, so callers go through New.
        /// </summary>
        private MyStu_YN (CommonClasses.SystemType sysType, StuPlanningType planningType, MyLocation Loc) {
            Desc = new MyStu_YN_Desc();
            Type_Sys = sysType;
            PlanningType = planningType;
            Location = Loc;
        }
        /// <summary>
        /// Uses defaults when sa is null and the split DB record otherwise, then finalizes. A
        /// failed step returns null instead of a half-built object.
        /// </summary>
        public static MyStu_YN New(CommonClasses.SystemType sysType, StuPlanningType planningType, MyLocation Loc, string[] sa) {
            var _stu_yn = new MyStu_YN(sysType, planningType, Loc);
            if (sa == null)
            {
                if (!_stu_yn._Init_Default())
                {
                    return null;
                }
            } else {
                if (!_stu_yn._Init_FromDB(sa))
                {
                    return null;
                }
            }
            if (!_stu_yn._Init_Finalize())
            {
                return null;
            }
            return _stu_yn;
        }
        /// <summary>
        /// Serializes this structure in full, overwrites system, planning type and location in the
        /// first three fields, and parses the record again. Counts, layout and descriptions carry
        /// over and are checked under the new settings. A record shorter than the common part gives
        /// a plain base structure after the debug box.
        /// </summary>
        public MyStu New_ByReplaceCommonElem(CommonClasses.SystemType Sys, StuPlanningType planningType, MyLocation Loc) {
            var sa = ToString_DB(StuSaveMode.Full).Split('\0');
            if (sa.Length >= Common_DB_Elem)
            {
                sa[0] = ((int)Sys).ToString();
                sa[1] = ((int)planningType).ToString();
                sa[2] = ((int)Loc.m_ID).ToString();
                return MyStu_YN.New(Sys, planningType, Loc, sa);
            }
            MyEnvironment.ShowDebugMsgBox();
            return MyStu.NewBase(Sys, planningType, Loc);
        }
        /// <summary>
        /// Rebuilds a copy from the DB text without descriptions, then restores this instance's
        /// criteria, so the copy is judged by the same rules even if the rebuild would choose
        /// others.
        /// </summary>
        public MyStu_YN GetTmp_Copy () {
            var _criteria_init = _Criteria_Init;
            var tmp = (MyStu_YN)MyStu.New(ToString_DB(StuSaveMode.Omit_Desc), false);
            tmp._Criteria_Init = _criteria_init;
            return tmp;
        }
        /// <summary>
        /// Default structure: all counts 0 except YNC and YNC_HG, which start at the criteria
        /// minimum. The layout table must exist before Refresh_Len, because the Len_ setters write
        /// into it. On internal workstations the defaults must also pass analysis.
        /// </summary>
        protected bool _Init_Default () {
            _Criteria_Init = GetCriteria();
            if (_Criteria_Init == null)
            {
                return false;
            }
            Spec_Perm = false;
            Cnt_G = 0;
            Cnt_ES_G = 0;
            Cnt_YNK = 0;
            // Starting YNC at the criteria minimum keeps the default clear of the Min_YNC error in
            // _DoAnalyse.
            Cnt_YNC = _Criteria_Init.m_Min_Cnt_YNC;
            Cnt_YNC_HG = _Criteria_Init.m_Min_Cnt_YNC_HG;
            Cnt_HG = 0;
            Cnt_ES_GHS = 0;
            Cnt_ES_HG = 0;
            Type_Pattern_HG = StuPatternType.Numeric;
            Type_Pattern_G = StuPatternType.Alpha;
            Type_Pattern_ES = StuPatternType.Numeric;
            Dict_OrderAndLen = _Init_Dict_OrderAndLen(PlanningType);
            // A requested total of 7, with the YNC slot absorbing what the other slots leave.
            Refresh_Len(7);
            if (MyEnvironment.p_IsWorkstation_Intern && DoAnalyse().HasAnyError)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// CalcLen_HG and CalcLen_G only forward to _CalcLen; both give 0 for a count of 0.
        /// </summary>
        private static long CalcLen_HG (long Cnt_HG, bool Possible_HG, StuPatternType Pattern_HG) {
            return _CalcLen(Cnt_HG, Pattern_HG, Possible_HG);
        }
        private static long CalcLen_G (long Cnt_G, bool Possible_G, StuPatternType Pattern_G) {
            return _CalcLen(Cnt_G, Pattern_G, Possible_G);
        }
        /// <summary>
        /// Length of the shared YNK/ES slot: the longest of the YNK number and the three ES kinds,
        /// and at least 1. Cnt_YNK 12 with Numeric_YNK needs 3 ("12X") and Cnt_ES_GHS 5 in Numeric
        /// needs 1, so the slot is 3.
        /// </summary>
        private static long CalcLen_YNK_or_ES (long Cnt_YNK, bool PossibleAny_YNK, long Cnt_ES_GHS, bool Possible_ES_GHS, long Cnt_ES_HG, bool Possible_ES_HG, long Cnt_ES_G, bool Possible_ES_G, StuPatternType Pattern_YNK, StuPatternType Pattern_ES) {
            return Math.Max(Math.Max(Math.Max(Math.Max(1, _CalcLen(Cnt_YNK, Pattern_YNK, PossibleAny_YNK)), _CalcLen(Cnt_ES_GHS, Pattern_ES, Possible_ES_GHS)), _CalcLen(Cnt_ES_HG, Pattern_ES, Possible_ES_HG)), _CalcLen(Cnt_ES_G, Pattern_ES, Possible_ES_G));
        }
        /// <summary>
        /// Recomputes every slot length from counts and patterns. The YNC/position slot then takes
        /// what is left of the requested total, but never less than it needs. HG 1, G 0, YNK/ES 1,
        /// index 0 and Cnt_YNC 20 with a request of 7 give max(2, 7 - 2) = 5, for a total of 7.
        /// </summary>
        public void Refresh_Len (long Len_Total_Requested) {
            Len_HG = CalcLen_HG(Cnt_HG, Possible_HG, Type_Pattern_HG);
            Len_G = CalcLen_G(Cnt_G, Possible_G, Type_Pattern_G);
            Len_YNK_or_ES = CalcLen_YNK_or_ES(Cnt_YNK, PossibleAny_YNK, Cnt_ES_GHS, Possible_ES_GHS, Cnt_ES_HG, Possible_ES_HG, Cnt_ES_G, Possible_ES_G, Type_Pattern_YNK, Type_Pattern_ES);
            Len_YNK_Index = _CalcLen(Cnt_YNK, Type_Pattern_YNK_Index, PossibleAny_YNK);
            long ync_len = Math.Max(1, _CalcLen(Cnt_YNC, Type_Pattern_YNC, Possible_YNC));
            ync_len = Math.Max(ync_len, _CalcLen(Cnt_YNC_HG, Type_Pattern_YNC_HG, Possible_YNC_HG));
            // A request below the minimum leaves the total above the request; _DoAnalyse reports
            // that case when given a requested length.
            ync_len = Math.Max(ync_len, Len_Total_Requested - Len_HG - Len_G - Len_YNK_or_ES - Len_YNK_Index);
            Len_YNC_or_Pos = ync_len;
        }
        /// <summary>
        /// Same per-slot lengths as Refresh_Len, but without padding the YNC slot, so the result is
        /// the shortest total these counts and patterns allow.
        /// </summary>
        public long CalcLen_Minimum () {
            long len_HG = CalcLen_HG(Cnt_HG, Possible_HG, Type_Pattern_HG);
            long len_G = CalcLen_G(Cnt_G, Possible_G, Type_Pattern_G);
            long len_ES = CalcLen_YNK_or_ES(Cnt_YNK, PossibleAny_YNK, Cnt_ES_GHS, Possible_ES_GHS, Cnt_ES_HG, Possible_ES_HG, Cnt_ES_G, Possible_ES_G, Type_Pattern_YNK, Type_Pattern_ES);
            long len_YNC = Math.Max(1, _CalcLen(Cnt_YNC, Type_Pattern_YNC, Possible_YNC));
            len_YNC = Math.Max(len_YNC, _CalcLen(Cnt_YNC_HG, Type_Pattern_YNC_HG, Possible_YNC_HG));
            long len_indx = _CalcLen(Cnt_YNK, Type_Pattern_YNK_Index, PossibleAny_YNK);
            return len_HG + len_G + len_ES + len_YNC + len_indx;
        }
        /// <summary>
        /// Every count must be a non-negative integer, special permission 0 or 1, and each pattern
        /// a defined enum value. Slot lengths come from the stored layout string, not from
        /// Refresh_Len.
        /// </summary>
        protected bool _Init_FromDB (string[] sa) {
            if (sa == null || sa.Length < m_List_DB.Count)
            {
                return false;
            }
            int val_i;
            long val_l;
            StuPatternType val_pattern;
            // Starting at Common_DB_Elem skips the fields the base class handles. The Dummy cases
            // consume their empty fields so the indexes stay aligned.
            for (int i = Common_DB_Elem; i < m_List_DB.Count; i++)
            {
                string s = sa[i];
                switch (m_List_DB[i])
                {
                case StuElemType.Dummy1:
                case StuElemType.Dummy2:
                    continue;
                case StuElemType.SpecPerm:
                    if (!long.TryParse(s, out val_l) || (val_l != 0 && val_l != 1))
                    {
                        return false;
                    }
                    Spec_Perm = val_l == 1;
                    break;
                case StuElemType.Cnt_YNK:
                    if (!long.TryParse(s, out val_l) || val_l < 0)
                    {
                        return false;
                    }
                    Cnt_YNK = val_l;
                    break;
                case StuElemType.Cnt_YNC:
                    if (!long.TryParse(s, out val_l) || val_l < 0)
                    {
                        return false;
                    }
                    Cnt_YNC = val_l;
                    break;
                case StuElemType.Cnt_YNC_HG:
                    if (!long.TryParse(s, out val_l) || val_l < 0)
                    {
                        return false;
                    }
                    Cnt_YNC_HG = val_l;
                    break;
                case StuElemType.Cnt_HG:
                    if (!long.TryParse(s, out val_l) || val_l < 0)
                    {
                        return false;
                    }
                    Cnt_HG = val_l;
                    break;
                case StuElemType.Cnt_G:
                    if (!long.TryParse(s, out val_l) || val_l < 0)
                    {
                        return false;
                    }
                    Cnt_G = val_l;
                    break;
                case StuElemType.Cnt_ES_GHS:
                    if (!long.TryParse(s, out val_l) || val_l < 0)
                    {
                        return false;
                    }
                    Cnt_ES_GHS = val_l;
                    break;
                case StuElemType.Cnt_ES_HG:
                    if (!long.TryParse(s, out val_l) || val_l < 0)
                    {
                        return false;
                    }
                    Cnt_ES_HG = val_l;
                    break;
                case StuElemType.Cnt_ES_G:
                    if (!long.TryParse(s, out val_l) || val_l < 0)
                    {
                        return false;
                    }
                    Cnt_ES_G = val_l;
                    break;
                case StuElemType.Pattern_HG:
                    if (!int.TryParse(s, out val_i) || !MyTools.TryConvert2Enum(val_i, out val_pattern))
                    {
                        return false;
                    }
                    Type_Pattern_HG = val_pattern;
                    break;
                case StuElemType.Pattern_G:
                    if (!int.TryParse(s, out val_i) || !MyTools.TryConvert2Enum(val_i, out val_pattern))
                    {
                        return false;
                    }
                    Type_Pattern_G = val_pattern;
                    break;
                case StuElemType.Pattern_ES:
                    if (!int.TryParse(s, out val_i) || !MyTools.TryConvert2Enum(val_i, out val_pattern))
                    {
                        return false;
                    }
                    Type_Pattern_ES = val_pattern;
                    break;
                case StuElemType.DispOrderAndLen:
                    // PlanningType was set in the constructor, so the layout string is parsed
                    // under the right order rules.
                    var val_dict = FromString_OrderAndLen(PlanningType, s);
                    if (val_dict == null)
                    {
                        return false;
                    }
                    Dict_OrderAndLen = val_dict;
                    break;
                default:
                    MyEnvironment.ShowDebugMsgBox();
                    break;
                }
            }
            // Criteria are chosen only after all counts are read, because the fallback test
            // analyses them.
            _Criteria_Init = GetCriteria_Find();
            if (_Criteria_Init == null)
            {
                return false;
            }
            // Fields past the fixed part hold the descriptions.
            if (sa.Length > m_List_DB.Count)
            {
                Desc.From_String_DB(sa, m_List_DB.Count);
            }
            return true;
        }
        /// <summary>
        /// Starts from the default criteria of the system. For the two newer versions, counts that
        /// break them make it fall back to the older version of the same family, which is not
        /// tested again.
        /// </summary>
        private MyStuCriteria GetCriteria_Find () {
            var crit = GetCriteria();
            if (crit == null)
            {
                return null;
            }
            switch (crit.m_Mode)
            {
            case StuCriteriaMode.Symelor_Star_V2:
                if (DoAnalyse(crit).HasAnyError)
                {
                    crit = MyStuCriteria.Get(StuCriteriaMode.Symelor_Star_V1);
                }
                break;
            case StuCriteriaMode.Symelor_20_V3:
                if (DoAnalyse(crit).HasAnyError)
                {
                    crit = MyStuCriteria.Get(StuCriteriaMode.Symelor_20_V2);
                }
                break;
            }
            return crit;
        }
        /// <summary>
        /// Writes the layout in display order. Slots of length 0 are left out, and each position is
        /// written as its letter and its 1-based number. HG length 2 at order 0 and YNC length 3 at
        /// order 1 give "H1H2B1B2B3"; position 12 would be written "B12".
        /// </summary>
        public static void ToString_DB_OrderAndLen (StringBuilder sb, MyDictionary<StuElemType, Tuple<StuElemType, long, int>> Dict) {
            // Scheme
            foreach (var t in new MyList<Tuple<StuElemType, long, int>>(Dict.Values.Where(x => x.Item2 > 0).OrderBy(y => y.Item3)))
            {
                if (m_Mapper.TryGetValueA(t.Item1, out char c))
                {
                    for (int i = 1; i <= t.Item2; i++)
                    {
                        sb.Append(c).Append(i);
                    }
                } else
                {
                    MyEnvironment.ShowDebugMsgBox();
                }
            }
        }
        /// <summary>
        /// Fresh layout with all lengths 0. KeyLink uses orders 0 to 4. KeyLink_CUPS uses values
        /// just below int.MaxValue, so slots that a parsed string numbers 0, 1 and so on sort
        /// before slots left at their default. Any other planning type gets the KeyLink layout.
        /// </summary>
        private static MyDictionary<StuElemType, Tuple<StuElemType, long, int>> _Init_Dict_OrderAndLen (StuPlanningType PlanningType) {
            switch (PlanningType) {
            case StuPlanningType.KeyLink: return new MyDictionary<StuElemType, Tuple<StuElemType, long, int>>
            {
                { StuElemType.Elem_HG, new Tuple<StuElemType, long, int>(StuElemType.Elem_HG, 0, 0) },
                { StuElemType.Elem_YNC_or_Pos, new Tuple<StuElemType, long, int>(StuElemType.Elem_YNC_or_Pos, 0, 1) },
                { StuElemType.Elem_G, new Tuple<StuElemType, long, int>(StuElemType.Elem_G, 0, 2) },
                { StuElemType.Elem_YNK_or_ES, new Tuple<StuElemType, long, int>(StuElemType.Elem_YNK_or_ES, 0, 3) },
                { StuElemType.Elem_YNK_Index, new Tuple<StuElemType, long, int>(StuElemType.Elem_YNK_Index, 0, 4) },
            };
            case StuPlanningType.KeyLink_CUPS: return new MyDictionary<StuElemType, Tuple<StuElemType, long, int>>
            {
                { StuElemType.Elem_HG, new Tuple<StuElemType, long, int>(StuElemType.Elem_HG, 0, int.MaxValue - 4) },
                { StuElemType.Elem_YNC_or_Pos, new Tuple<StuElemType, long, int>(StuElemType.Elem_YNC_or_Pos, 0, int.MaxValue - 3) },
                { StuElemType.Elem_G, new Tuple<StuElemType, long, int>(StuElemType.Elem_G, 0, int.MaxValue - 2) },
                { StuElemType.Elem_YNK_or_ES, new Tuple<StuElemType, long, int>(StuElemType.Elem_YNK_or_ES, 0, int.MaxValue - 1) },
                { StuElemType.Elem_YNK_Index, new Tuple<StuElemType, long, int>(StuElemType.Elem_YNK_Index, 0, int.MaxValue) },
            };
            }
            return _Init_Dict_OrderAndLen(StuPlanningType.KeyLink);
        }
        /// <summary>
        /// Parses a layout string such as "H1B1B2E1". Letters must form contiguous groups, each
        /// group's numbers must run 1, 2, 3, and digits after a letter accumulate, so "B12" is
        /// position 12. Blank strings and planning types other than KeyLink and KeyLink_CUPS give
        /// null.
        /// </summary>
        private static MyDictionary<StuElemType, Tuple<StuElemType, long, int>> FromString_OrderAndLen (StuPlanningType PlanningType, string s) {
            if (string.IsNullOrWhiteSpace(s) || (PlanningType != StuPlanningType.KeyLink_CUPS && PlanningType != StuPlanningType.KeyLink)) {
                return null;
            }
            MyDictionary<StuElemType, Tuple<StuElemType, MyList<long>, int>> Dict = new MyDictionary<StuElemType, Tuple<StuElemType, MyList<long>, int>>();
            Tuple<StuElemType, MyList<long>, int> curr = null;
            int idx = -1;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (m_Mapper.TryGetValueB(c, out StuElemType et))
                {
                    // A letter seen before is only allowed while its own group is current, so
                    // "H1B1H2" is rejected.
                    if (Dict.TryGetValue(et, out Tuple<StuElemType, MyList<long>, int> val))
                    {
                        if (curr.Item1 != val.Item1)
                        {
                            return null;
                        }
                    } else
                    {
                        // Dict.Count at first sight records where the group appears: the first
                        // group gets 0, the next 1, and so on.
                        val = new Tuple<StuElemType, MyList<long>, int>(et, new MyList<long>(), Dict.Count);
                        Dict.Add(et, val);
                    }
                    idx = val.Item2.Count;
                    val.Item2.Add(0);
                    curr = val;
                } else
                {
                    if (c >= '0' && c <= '9')
                    {
                        // A digit before any letter is rejected.
                        if (curr == null || idx < 0 || idx >= curr.Item2.Count)
                        {
                            return null;
                        }
                        curr.Item2[idx] = (curr.Item2[idx] * 10) + (long)char.GetNumericValue(c);
                    } else
                    {
                        return null;
                    }
                }
            }
            var Dict2 = _Init_Dict_OrderAndLen(PlanningType);
            foreach (var tu in Dict.Values)
            {
                for (int i = 0; i < tu.Item2.Count; i++)
                {
                    // Each number must equal its index + 1. "H1H3" fails at the second entry, and
                    // a letter with no digits keeps 0 and fails.
                    if (tu.Item2[i] != i + 1)
                    {
                        return null;
                    }
                }
                if (!Dict2.TryGetValue(tu.Item1, out Tuple<StuElemType, long, int> val2))
                {
                    return null;
                }
                // CUPS takes the order from the string; KeyLink keeps its fixed default order and
                // takes only the length.
                switch (PlanningType)
                {
                case StuPlanningType.KeyLink_CUPS:
                    Dict2[tu.Item1] = new Tuple<StuElemType, long, int>(
                        tu.Item1,
                        tu.Item2.Count,
                        tu.Item3);
                    break;
                case StuPlanningType.KeyLink:
                    Dict2[tu.Item1] = new Tuple<StuElemType, long, int>(
                        tu.Item1,
                        tu.Item2.Count,
                        val2.Item3);
                    break;
                default:
                    break;
                }
            }
            // Internal check that writing the parsed layout back reproduces the input; a KeyLink
            // string in an order other than the fixed one shows the debug box.
            if (MyEnvironment.p_IsWorkstation_Intern)
            {
                StringBuilder sb2 = new StringBuilder();
                ToString_DB_OrderAndLen(sb2, Dict2);
                if (s.CompareTo(sb2.ToString()) != 0)
                {
                    MyEnvironment.ShowDebugMsgBox();
                }
            }
            return Dict2;
        }
        /// <summary>
        /// Installs the display-order comparer before the base finalization. The lambda reads
        /// Dict_OrderAndLen at each comparison, so it picks up a layout replaced later, and slot
        /// types missing from the layout sort last.
        /// </summary>
        protected override bool _Init_Finalize () {
            Comparer_DispOrder = new MyComparer_WithDelegate<StuElemType>((A, B) => {
                int anum, bnum;
                if (Dict_OrderAndLen.TryGetValue(A, out Tuple<StuElemType, long, int> lenA))
                {
                    anum = lenA.Item3;
                } else
                {
                    MyEnvironment.ShowDebugMsgBox();
                    anum = int.MaxValue;
                }
                if (Dict_OrderAndLen.TryGetValue(B, out Tuple<StuElemType, long, int> lenB))
                {
                    bnum = lenB.Item3;
                } else
                {
                    MyEnvironment.ShowDebugMsgBox();
                    bnum = int.MaxValue;
                }
                return anum.CompareTo(bnum);
            });
            return base._Init_Finalize();
        }
        /// <summary>
        /// Digits needed to write Cnt in the pattern's base, or 0 when the element is impossible or
        /// unused; Numeric_YNK adds one for the trailing 'X'. Cnt 12 with Numeric_YNK needs 2 + 1 =
        /// 3, and Cnt 25 with Alpha (base 22) needs 2.
        /// </summary>
        private static long _CalcLen (long Cnt, StuPatternType Pattern, bool Possible) {
            if (!Possible || Cnt == 0)
            {
                return 0;
            }
            long len = _DigitCount(Cnt, _GetBase(Pattern));
            if (Pattern == StuPatternType.Numeric_YNK)
            {
                return len + 1;
            }
            return len;
        }
        #endregion
        #region Properties

        #region Prop_Intern
        public bool Spec_Perm { get;set; }
        public long Cnt_YNK { get; set; }
        public long Cnt_YNC { get; set; }
        public long Cnt_YNC_HG { get; set; }
        public long Cnt_HG { get; set; }
        /// <summary>
        /// Reads as 0 on subclasses where G is not possible, which in turn makes Has_G false and
        /// the G length 0 there.
        /// </summary>
        public long Cnt_G { 
            get {
                if (Possible_G)
                {
                    return _Cnt_G;
                }
                return 0;
            }
            set
            {
                _Cnt_G = value;
            }
        }
        public long Cnt_ES_GHS { get; set; }
        public long Cnt_ES_HG { get; set; }
        /// <summary>
        /// Gated on Possible_G just like Cnt_G, though the setter stores any value.
        /// </summary>
        public long Cnt_ES_G {
            get
            {
                if (Possible_G)
                {
                    return _Cnt_ES_G;
                }
                return 0;
            }
            set
            {
                _Cnt_ES_G = value;
            }
        }
        /// <summary>
        /// Number of YNK index values, 2 raised to Cnt_YNK: 3 YNK numbers give 8, indexes 0 to 7.
        /// It is 0 without YNK numbers.
        /// </summary>
        public long Cnt_YNK_Index {
            get {
                if (Has_YNK || Has_YNK_HG)
                {
                    return (long)Math.Pow(2.0, Cnt_YNK);
                }
                return 0;
            }
        }
        /// <summary>
        /// Largest value that fits the YNC/position slot in the 32-symbol position alphabet: length
        /// 3 gives 32^3 - 1 = 32767.
        /// </summary>
        public long Cnt_Free {
            get {
                return (long)Math.Pow(m_Dict_Alpha[Type_Pattern_Free].Count, Len_YNC_or_Pos) - 1;
            }
        }
        #endregion

        #region Prop_Pattern
        public StuPatternType Type_Pattern_HG { get; set; }
        public StuPatternType Type_Pattern_G { get; set; }
        public StuPatternType Type_Pattern_ES { get; set; }
        /// <summary>
        /// The YNK, index, YNC and free patterns are fixed; only the HG, G and ES patterns are
        /// stored and can be changed.
        /// </summary>
        public StuPatternType Type_Pattern_YNK {
            get { 
                return StuPatternType.Numeric_YNK;
            }
        }
        public StuPatternType Type_Pattern_YNK_Index {
            get {
                return StuPatternType.Alpha_YNK_Index;
            }
        }
        public StuPatternType Type_Pattern_YNC {
            get {
                return StuPatternType.Numeric;
            }
        }
        public StuPatternType Type_Pattern_YNC_HG {
            get {
                return StuPatternType.Numeric;
            }
        }
        public StuPatternType Type_Pattern_Free {
            get {
                return StuPatternType.Alpha_Numeric_Pos;
            }
        }
        #endregion

        #region Prop_Has
        /// <summary>
        /// GHS keys and free keys exist in every structure.
        /// </summary>
        public bool Has_GHS {
            get { 
                return true;
            }
        }
        public bool Has_YNC { 
            get {
                return Cnt_YNC > 0;
            }
        }
        /// <summary>
        /// YNC_HG and YNK_HG need HG groups. Has_YNK_HG shares Cnt_YNK with Has_YNK, so it is true
        /// only when both HG groups and YNK numbers exist.
        /// </summary>
        public bool Has_YNC_HG {
            get {
                return Has_HG && Cnt_YNC_HG > 0;
            }
        }
        public bool Has_YNK {
            get {
                return Cnt_YNK > 0;
            }
        }
        public bool Has_YNK_HG {
            get {
                return Has_HG && Cnt_YNK > 0;
            }
        }
        public bool Has_HG {
            get {
                return Cnt_HG > 0;
            }
        }
        public bool Has_Free {
            get {
                return true;
            }
        }
        public bool Has_G {
            get {
                return Cnt_G > 0;
            }
        }
        /// <summary>
        /// An ES kind counts only when its count is positive and the layout allows that kind.
        /// </summary>
        public bool Has_ES_GHS {
            get {
                return Possible_ES_GHS && Cnt_ES_GHS > 0;
            }
        }
        public bool Has_ES_HG {
            get {
                return Possible_ES_HG && Cnt_ES_HG > 0;
            }
        }
        /// <summary>
        /// ES under G needs G groups; Possible_ES_G is not consulted here.
        /// </summary>
        public bool Has_ES_G {
            get {
                return Has_G && Cnt_ES_G > 0;
            }
        }
        /// <summary>
        /// Has_YNK_Index and HasAny_YNK both reduce to Has_YNK, since Has_YNK_HG implies it.
        /// </summary>
        public bool Has_YNK_Index {
            get {
                return Has_YNK || Has_YNK_HG;
            }
        }
        public bool HasAny_YNK {
            get {
                return Has_YNK_HG || Has_YNK;
            }
        }
        public bool HasAny_YNC {
            get {
                return Has_YNC_HG || Has_YNC;
            }
        }
        public bool HasAny_ES {
            get {
                return Has_ES_GHS || Has_ES_HG || Has_ES_G;
            }
        }
        #endregion

        #region Prop_Possible
        /// <summary>
        /// True only for the Star_Cross and Penta subclasses; the loop body returns on its first
        /// pass.
        /// </summary>
        public bool Possible_SpecPerm {
            get {
                while (true)
                {
                    switch (base.SysSubClass) {
                        case SysSubClass.Symelor_Star_Cross:
                        case SysSubClass.Symelor_Penta:
                            return true;
                    }
                    return false;
                }
            }
        }
        public bool Possible_HG {
            get {
                return true;
            }
        }
        public bool Possible_YNK {
            get {
                return true;
            }
        }
        public bool Possible_YNC { 
            get {
                return true;
            }
        }
        /// <summary>
        /// G groups exist on the Star, Star_Cross and Penta subclasses; elsewhere Cnt_G and
        /// Cnt_ES_G read as 0.
        /// </summary>
        public bool Possible_G {
            get {
                while (true)
                {
                    switch (base.SysSubClass) {
                        case SysSubClass.Symelor_Star:
                        case SysSubClass.Symelor_Star_Cross:
                        case SysSubClass.Symelor_Penta:
                            return true;
                    }
                    return false;
                }
            }
        }
        /// <summary>
        /// For KeyLink, ES for GHS is allowed with HG groups or without G groups. CUPS always
        /// allows it, and other planning types never do.
        /// </summary>
        public bool Possible_ES_GHS {
            get {
                switch (PlanningType)
                {
                    case StuPlanningType.KeyLink:
                        return Has_HG || !Has_G;
                    case StuPlanningType.KeyLink_CUPS:
                        return true;
                }
                return false;
            }
        }
        /// <summary>
        /// For KeyLink, ES per HG needs HG groups and no G groups; for CUPS, HG groups are enough.
        /// </summary>
        public bool Possible_ES_HG {
            get {
                switch (PlanningType)
                {
                    case StuPlanningType.KeyLink:
                        return Has_HG && !Has_G;
                    case StuPlanningType.KeyLink_CUPS:
                        return Has_HG;
                }
                return false;
            }
        }
        public bool Possible_ES_G {
            get {
                return Has_G && Possible_G;
            }
        }
        public bool Possible_YNC_HG {
            get {
                return Has_HG;
            }
        }
        public bool Possible_YNK_HG {
            get {
                return Has_HG;
            }
        }
        public bool PossibleAny_YNK {
            get {
                return Possible_YNK || Possible_YNK_HG;
            }
        }
        public bool PossibleAny_YNC {
            get {
                return Possible_YNC || Possible_YNC_HG;
            }
        }
        /// <summary>
        /// KeyLink is open only with special permission, and CUPS is always open. Open mode skips
        /// the criteria check in _DoAnalyse.
        /// </summary>
        public bool IsMode_Open {
            get {
                switch (PlanningType)
                {
                    case StuPlanningType.KeyLink:
                        return Spec_Perm;
                    case StuPlanningType.KeyLink_CUPS:
                        return true;
                }
                MyEnvironment.ShowDebugMsgBox();
                return false;
            }
        }
        /// <summary>
        /// Special permission switches to the open criteria. It reads Spec_Perm directly, not
        /// GetVal_Bool(SpecPerm), which also requires Possible_SpecPerm.
        /// </summary>
        public MyStuCriteria Criteria {
            get {
                if (Spec_Perm)
                {
                    return MyStuCriteria.Get(StuCriteriaMode.Open);
                }
                return _Criteria_Init;
            }
        }
        #endregion

        #endregion

        #region ToString
        /// <summary>
        /// For each slot: its type, its length in characters and its display order. Parsing
        /// replaces the dictionary as a whole, while the Len_ setters swap single tuples.
        /// </summary>
        public MyDictionary<StuElemType, Tuple<StuElemType, long, int>> Dict_OrderAndLen { get; set; }
        /// <summary>
        /// One line of the layout picture, with each slot as wide as its length: '#' for slot n and
        /// '.' for the others. Lengths 2, 3, 1 with n = 1 give ".. ### .".
        /// </summary>
        private void _Format_Pattern (StringBuilder sb, MyList<Tuple<StuElemType, long, int>> List, int n) {
            for (int i = 0; i < List.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(' ');
                }
                sb.Append(new string(i == n ? '#' : '.', (int)List[i].Item2));
            }
        }
        /// <summary>
        /// Text picture of the layout: a first line with every present slot as a run of '#', then
        /// one line per slot marking its own columns and naming it. The YNC and YNK/ES slots name
        /// both of their uses when both apply.
        /// </summary>
        public string GetText_Scheme () {
            // m_Dict_HasElem maps a slot to its Has flag; slots without an entry, or whose flag is
            // false, are dropped.
            var Orders = new MyList<Tuple<StuElemType, long, int>>(Dict_OrderAndLen.Values.Where(x => MyStu.m_Dict_HasElem.TryGetValue(x.Item1, out StuElemType has) && GetVal_Bool(has)));
            // Sorted by display order.
            Orders.SortExt(new MyComparer_WithDelegate<Tuple<StuElemType, long, int>>((A, B) => A.Item3.CompareTo(B.Item3)));
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < Orders.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(' ');
                }
                // First line: one '#' run per present slot, separated by spaces.
                sb.Append(new string('#', (int)Orders[i].Item2));
            }
            sb.AppendFormat("  {0}\n\n", MyCult.GetStr(StrID.Stu_Scheme));
            for (int i = 0; i < Orders.Count; i++)
            {
                string str;
                switch (Orders[i].Item1)
                {
                    case StuElemType.Elem_HG:
                        str = MyCult.GetStr(StrID.Stu_HG_p);
                        break;
                    case StuElemType.Elem_G:
                        str = MyCult.GetStr(StrID.Stu_G_p);
                        break;
                    case StuElemType.Elem_YNC_or_Pos:
                        if (Has_Free && HasAny_YNC)
                        {
                            str = MyCult.GetStr_Format("{0}, {1}", StrID.Stu_Free_Pos, StrID.Stu_YN_Cyl);
                        } else if (Has_Free)
                        {
                            str = MyCult.GetStr(StrID.Stu_Free_Pos);
                        } else if (HasAny_YNC)
                        {
                            str = MyCult.GetStr(StrID.Stu_YN_Cyl);
                        } else
                        {
                            str = "?";
                        }
                        break;
                    case StuElemType.Elem_YNK_or_ES:
                        if (HasAny_YNK && HasAny_ES)
                        {
                            str = MyCult.GetStr_Format("{0}, {1}", StrID.Stu_YN_Number, StrID.Stu_ES_p);
                        } else if (HasAny_YNK)
                        {
                            str = MyCult.GetStr(StrID.Stu_YN_Number);
                        } else if (HasAny_ES)
                        {
                            str = MyCult.GetStr(StrID.Stu_ES_p);
                        } else
                        {
                            str = MyCult.GetStr(StrID.Placeholder);
                        }
                        break;
                    case StuElemType.Elem_YNK_Index:
                        str = MyCult.GetStr(StrID.Stu_YN_Index);
                        break;
                    default:
                        str = "?";
                        break;
                }
                // Each further line marks one slot and names it.
                sb.Append("\n");
                _Format_Pattern(sb, Orders, i);
                sb.AppendFormat("  {0}", str);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Length of one slot; a type missing from the layout reads as 0 after the debug box.
        /// </summary>
        private long _GetLong (StuElemType et) {
            if (Dict_OrderAndLen.TryGetValue(et, out Tuple<StuElemType, long, int> val))
            {
                return val.Item2;
            } else
            {
                MyEnvironment.ShowDebugMsgBox();
                return 0;
            }
        }
        /// <summary>
        /// Tuples cannot be changed, so the entry is replaced, keeping its type and display order.
        /// </summary>
        private void _SetLong (StuElemType et, long l) {
            if (Dict_OrderAndLen.TryGetValue(et, out Tuple<StuElemType, long, int> val))
            {
                Dict_OrderAndLen[et] = new Tuple<StuElemType, long, int>(val.Item1, l, val.Item3);
            } else
            {
                MyEnvironment.ShowDebugMsgBox();
            }
        }
        /// <summary>
        /// The Len_ properties read and write one slot length in Dict_OrderAndLen.
        /// </summary>
        public long Len_HG {
            get {
                return _GetLong(StuElemType.Elem_HG);
            }
            set {
                _SetLong(StuElemType.Elem_HG, value);
            }
        }
        public long Len_YNC_or_Pos {
            get {
                return _GetLong(StuElemType.Elem_YNC_or_Pos);
            }
            set {
                _SetLong(StuElemType.Elem_YNC_or_Pos, value);
            }
        }
        public long Len_G {
            get {
                return _GetLong(StuElemType.Elem_G);
            }
            set {
                _SetLong(StuElemType.Elem_G, value);
            }
        }
        public long Len_YNK_or_ES {
            get {
                return _GetLong(StuElemType.Elem_YNK_or_ES);
            }
            set {
                _SetLong(StuElemType.Elem_YNK_or_ES, value);
            }
        }
        public long Len_YNK_Index {
            get {
                return _GetLong(StuElemType.Elem_YNK_Index);
            }
            set {
                _SetLong(StuElemType.Elem_YNK_Index, value);
            }
        }
        public long Len_Total {
            get { // Total := KeyMech := KeyLink
                return Len_HG + Len_YNC_or_Pos + Len_G + Len_YNK_or_ES + Len_YNK_Index;
            }
        }
        /// <summary>
        /// Descriptions keyed by (HG, G) pair; ToString_DB includes them only in Full mode.
        /// </summary>
        public MyStu_YN_Desc Desc { get; set; }
        /// <summary>
        /// For HG and G items, the short label plus the formatted number, and the dash that
        /// separates it from a description; null for other items.
        /// </summary>
        private Tuple<string, string> GetTreeNode_ShortSuffix (StructItemID id, int hg, int g) {
            switch (id)
            {
            case StructItemID.Key_HG:
            case StructItemID.Cyl_HG:
                return Tuple.Create(MyCult.GetStr_Format("{0} {1}", StrID.Stu_HG_Short, ToString_Elem_Disp_HG(hg)), "-");
            case StructItemID.Key_Free_G:
            case StructItemID.Cyl_ES_G:
                return Tuple.Create(MyCult.GetStr_Format("{0} {1}", StrID.Stu_G_Short, ToString_Elem_Disp_G(g)), "-");
            }
            return null;
        }
        /// <summary>
        /// Only Node_Short yields a label and image; any other mode returns no text and a warning
        /// image. HG and G group nodes add the stored description after the label and dash when one
        /// exists.
        /// </summary>
        public Tuple<string, ImgID> GetTreeNode_Info (StructTreeNodeInfoMode mode, StructItemID id, int hg, int g) {
            object strObj = null;
            ImgID imgID = ImgID.Warning2_16x16;
            if (mode == StructTreeNodeInfoMode.Node_Short)
            {
                switch (id)
                {
                case StructItemID.Key:
                    strObj = StrID.Key_p;
                    imgID = ImgID.Key_16x16;
                    break;
                case StructItemID.Key_GHS:
                    strObj = StrID.Stu_GHS_Short;
                    imgID = m_ImgID_Key_GHS;
                    break;
                case StructItemID.Key_YN:
                    strObj = StrID.Stu_YN_Short;
                    imgID = m_ImgID_Key_YN;
                    break;
                case StructItemID.Key_YN_HG:
                    strObj = StrID.Stu_YN_Short;
                    imgID = m_ImgID_Key_YN_HG;
                    break;
                case StructItemID.Key_Free_GHS:
                case StructItemID.Key_Free_HG:
                    strObj = StrID.Stu_Key_Free;
                    imgID = m_ImgID_Key_Free;
                    break;
                case StructItemID.Key_Elec:
                    strObj = StrID.Stu_Elec;
                    imgID = m_ImgID_KeyElec;
                    break;
                case StructItemID.Cyl_Elec:
                    strObj = StrID.Stu_Elec;
                    imgID = m_ImgID_CylElec;
                    break;
                case StructItemID.Key_Error:
                case StructItemID.Cyl_Error:
                    strObj = StrID.Stu_Incorrect;
                    imgID = m_ImgID_Error;
                    break;
                case StructItemID.Key_HG:
                case StructItemID.Key_Free_G:
                case StructItemID.Cyl_HG:
                case StructItemID.Cyl_ES_G:
                    var shortSuffix = GetTreeNode_ShortSuffix(id, hg, g);
                    if (shortSuffix != null)
                    {
                        strObj = shortSuffix.Item1;
                        if (mode == StructTreeNodeInfoMode.Node_Short)
                        {
                            var desc = Desc.Get(Tuple.Create(hg, g));
                            if (!string.IsNullOrWhiteSpace(desc))
                            {
                                strObj = MyCult.GetStr_Format("{0} {1} {2}", shortSuffix.Item1, shortSuffix.Item2, desc);
                            }
                        }
                    }
                    switch (id)
                    {
                    case StructItemID.Key_HG:
                    case StructItemID.Cyl_HG:
                        imgID = ImgID.StructGroup_16x16;
                        break;
                    case StructItemID.Key_Free_G:
                        imgID = m_ImgID_Key_Free;
                        break;
                    case StructItemID.Cyl_ES_G:
                        imgID = m_ImgID_Cyl_ES_G;
                        break;
                    default:
                        imgID = ImgID.Warning1_16x16;
                        break;
                    }
                    break;
                case StructItemID.Cyl:
                    strObj = StrID.Cyl_p;
                    imgID = ImgID.Cyl_16x16;
                    break;
                case StructItemID.Cyl_YN:
                    strObj = StrID.Stu_YN_Cyl_GHS;
                    imgID = m_ImgID_Cyl_YN;
                    break;
                case StructItemID.Cyl_YN_HG:
                    strObj = StrID.Stu_YN_Cyl;
                    imgID = m_ImgID_Cyl_YN_HG;
                    break;
                case StructItemID.Cyl_ES_GHS:
                    strObj = StrID.Stu_ES_Short;
                    imgID = m_ImgID_Cyl_ES_GHS;
                    break;
                case StructItemID.Cyl_ES_HG:
                    strObj = StrID.Stu_ES_Short;
                    imgID = m_ImgID_Cyl_ES_HG;
                    break;
                case StructItemID.Key_Overview:
                case StructItemID.Cyl_Overview:
                case StructItemID.Mixed_Overview:
                    strObj = StrID.Overview;
                    imgID = ImgID.StructOverview_16x16;
                    break;
                }
            }
            return Tuple.Create(MyCult.GetStr_Obj(strObj), imgID);
        }
        /// <summary>
        /// Removes the label and dash that GetTreeNode_Info puts before a description, and returns
        /// the text unchanged for items without such a label.
        /// </summary>
        public string TreeNode_StripShortSuffix (string text, StructItemID id, int hg, int g) {
            var tup = GetTreeNode_ShortSuffix(id, hg, g);
            if (tup != null)
            {
                return text.Trim().TrimStart(tup.Item1).Trim().TrimStart(tup.Item2).Trim();
            }
            return text;
        }
        /// <summary>
        /// Default criteria from the system subclass. Symelor 20 Safe styles 2 to 4 use version 1,
        /// and every other Symelor 20 type uses version 3. Unknown subclasses give null, which
        /// makes both init paths fail.
        /// </summary>
        private MyStuCriteria GetCriteria () {
            StuCriteriaMode mode;
            var subclass = MySysInfo.GetSubClass(Type_Sys);
            switch (subclass) {
            case SysSubClass.Symelor_Star:
                mode = StuCriteriaMode.Symelor_Star_V2;
                break;
            case SysSubClass.Symelor_Star_Cross:
                mode = StuCriteriaMode.Symelor_Star_Cross;
                break;
            case SysSubClass.Symelor_Penta:
                mode = StuCriteriaMode.Symelor_Penta;
                break;
            case SysSubClass.Symelor_20:
                switch (Type_Sys)
                {
                case CommonClasses.SystemType.Symelor20_Safe_Style2:
                case CommonClasses.SystemType.Symelor20_Safe_Style3:
                case CommonClasses.SystemType.Symelor20_Safe_Style4:
                    mode = StuCriteriaMode.Symelor_20_V1;
                    break;
                case CommonClasses.SystemType.Symelor20_Ikon_Style1_CYH:
                case CommonClasses.SystemType.Symelor20_Ikon_Style2_CYH:
                    mode = StuCriteriaMode.Symelor_20_V3;
                    break;
                default:
                    mode = StuCriteriaMode.Symelor_20_V3;
                    break;
                }
                break;
            default:
                MyEnvironment.ShowDebugMsgBox();
                return null;
            }
            return MyStuCriteria.Get(mode);
        }
        #endregion ToString

        #region KWD

        #region KWD_Format
        /// <summary>
        /// Marks this structure as the YN group.
        /// </summary>
        public override StuElemType p_TypeGrp {
            get {
                return StuElemType.Grp_YN;
            }
        }
        /// <summary>
        /// KWD fields end with '-'. Special permission goes through GetVal_Bool, so it is written
        /// as 0 where the subclass cannot have it.
        /// </summary>
        private bool _Format_KWD_SpecPerm (StringBuilder sb) {
            sb.Append(GetVal_Bool(StuElemType.SpecPerm) ? "1" : "0");
            sb.Append('-');
            return true;
        }
        /// <summary>
        /// Same letter-and-number layout string as the DB form, but with letters from the KWD map;
        /// it fails when a slot has no KWD letter.
        /// </summary>
        private bool _Format_KWD_Scheme (StringBuilder sb) {
            // Scheme
            foreach (var t in Dict_OrderAndLen.Values.Where(x => x.Item2 > 0).OrderBy(y => y.Item3))
            {
                if (!MyImpExp_KWD.m_Mapper_Scheme.TryGetValueB(t.Item1, out char c)) {
                    return false;
                }
                for (int i = 1; i <= t.Item2; i++)
                {
                    sb.Append(c);
                    sb.Append(i);
                }
            }
            sb.Append('-');
            return true;
        }
        /// <summary>
        /// Writes "count-code-" for one element kind, with codes Numeric 1, Alpha_Numeric 2, Alpha
        /// 3 and Alpha_CupS 4. An absent kind writes "0-0-", and any other pattern fails the whole
        /// export.
        /// </summary>
        private bool _Format_KWD_CntAndPattern (StringBuilder sb, StuElemType Has, StuElemType Pattern, StuElemType Cnt) {
            long _Cnt = 0;
            long _Pattern = 0;
            if (GetVal_Bool(Has))
            {
                _Cnt = GetVal_Long(Cnt);
                switch (GetVal_Pattern(Pattern))
                {
                case StuPatternType.Numeric:
                case StuPatternType.Numeric_YNK:
                    _Pattern = 1;
                    break;
                case StuPatternType.Alpha_Numeric:
                    _Pattern = 2;
                    break;
                case StuPatternType.Alpha:
                    _Pattern = 3;
                    break;
                case StuPatternType.Alpha_CupS:
                    _Pattern = 4;
                    break;
                default:
                    return false;
                }
            }
            sb.AppendFormat("{0}{1}{2}{3}", _Cnt, '-', _Pattern, '-');
            return true;
        }
        /// <summary>
        /// One description entry: HG as 3 digits, G as 3 digits, the text length as 2 digits, then
        /// the text. HG 2, G 0 and "Hall" give "00200004Hall". Empty texts are skipped.
        /// </summary>
        private void _Format_KWD_DescHelper (StringBuilder sb, int HG, int G, string s) {
            if (s.Length > 0)
            {
                sb.AppendFormat("{0}{1}{2}{3}", HG.ToString("D3"), G.ToString("D3"), s.Length.ToString("D2"), s);
            }
        }
        /// <summary>
        /// With HG groups, writes each HG and then its G subgroups. Without them, G descriptions
        /// are read from HG 1 but written with HG 0, and the parser stores HG 0 entries back under
        /// HG 1.
        /// </summary>
        private bool _Format_KWD_Desc (StringBuilder sb) {
            if (GetVal_Bool(StuElemType.Has_HG))
            {
                for (long i = 1; i <= GetVal_Long(StuElemType.Cnt_HG); i++)
                {
                    _Format_KWD_DescHelper(sb, (int)i, 0, Desc.Get((int)i, 0));
                    if (GetVal_Bool(StuElemType.Has_G))
                    {
                        for (long j = 1; j <= GetVal_Long(StuElemType.Cnt_G); j++)
                        {
                            _Format_KWD_DescHelper(sb, (int)i, (int)j, Desc.Get((int)i, (int)j));
                        }
                    }
                }
            } else if (GetVal_Bool(StuElemType.Has_G))
            {
                for (long j = 1; j <= GetVal_Long(StuElemType.Cnt_G); j++)
                {
                    _Format_KWD_DescHelper(sb, 0, (int)j, Desc.Get(1, (int)j));
                }
            }
            return true;
        }
        /// <summary>
        /// After the planning type come special permission, the layout, nine count-and-code pairs
        /// (HG, G, ES_GHS, ES_HG, ES_G, YNC, YNC_HG, YNK, YNK_HG) and the descriptions;
        /// TryParse_FromKWD reads the same positions. The first writer that fails makes the result
        /// null.
        /// </summary>
        public override string ToString_KWD () {
            StringBuilder sb = new StringBuilder();
            if (!_Format_KWD_PlanningType(sb) ||
                !_Format_KWD_SpecPerm(sb) ||
                !_Format_KWD_Scheme(sb) ||
                !_Format_KWD_CntAndPattern(sb, StuElemType.Has_HG, StuElemType.Pattern_HG, StuElemType.Cnt_HG) ||
                !_Format_KWD_CntAndPattern(sb, StuElemType.Has_G, StuElemType.Pattern_G, StuElemType.Cnt_G) ||
                !_Format_KWD_CntAndPattern(sb, StuElemType.Has_ES_GHS, StuElemType.Pattern_ES, StuElemType.Cnt_ES_GHS) ||
                !_Format_KWD_CntAndPattern(sb, StuElemType.Has_ES_HG, StuElemType.Pattern_ES, StuElemType.Cnt_ES_HG) ||
                !_Format_KWD_CntAndPattern(sb, StuElemType.Has_ES_G, StuElemType.Pattern_ES, StuElemType.Cnt_ES_G) ||
                !_Format_KWD_CntAndPattern(sb, StuElemType.Has_YNC, StuElemType.Pattern_YNC, StuElemType.Cnt_YNC) ||
                !_Format_KWD_CntAndPattern(sb, StuElemType.Has_YNC_HG, StuElemType.Pattern_YNC, StuElemType.Cnt_YNC_HG) ||
                !_Format_KWD_CntAndPattern(sb, StuElemType.Has_YNK, StuElemType.Pattern_YNK, StuElemType.Cnt_YNK) ||
                !_Format_KWD_CntAndPattern(sb, StuElemType.Has_YNK_HG, StuElemType.Pattern_YNK, StuElemType.Cnt_YNK) ||
                !_Format_KWD_Desc(sb))
            {
                return null;
            }
            return sb.ToString();
        }
        #endregion KWD_Format

        #region KWD_Analyse
        /// <summary>
        /// Only 0 and 1 are accepted.
        /// </summary>
        private bool _TryParse_FromKWD_SpecPerm (string s) {
            if (!int.TryParse(s, out int val))
            {
                return false;
            }
            switch (val) {
            case 0:
                SetVal_Bool(StuElemType.SpecPerm, false);
                break;
            case 1:
                SetVal_Bool(StuElemType.SpecPerm, true);
                break;
            default:
                return false;
            }
            return true;
        }
        /// <summary>
        /// Every layout position here is one letter plus one digit, so half the string length is
        /// the total length, which must lie in the location's range. "H1B1B2B3B4E1" has 12
        /// characters, so its length is 6.
        /// </summary>
        private bool _TryParse_FromKWD_Pattern (string s) {
            if (s.Length % 2 != 0)
            {
                return false;
            }
            int val = s.Length / 2;
            if (val < Location.Len_KeyLink_Mech_Min || val > Location.Len_KeyLink_Mech_Max)
            {
                return false;
            }
            var dict = FromString_OrderAndLen(PlanningType, s);
            if (dict == null)
            {
                return false;
            }
            Dict_OrderAndLen = dict;
            return true;
        }
        /// <summary>
        /// The count is stored first. The pattern code is read only for a positive count, so an
        /// absent kind keeps its previous pattern.
        /// </summary>
        private bool _TryParse_FromKWD_Cnt_Pattern (string Str_Cnt, StuElemType ElemType_Cnt, string Str_Pattern, StuElemType ElemType_Pattern) {
            if (!int.TryParse(Str_Cnt, out int val))
            {
                return false;
            }
            SetVal_Long(ElemType_Cnt, val);
            if (val > 0)
            {
                if (!int.TryParse(Str_Pattern, out int val2))
                {
                    return false;
                }
                StuPatternType pattern;
                switch (val2) {
                case 1:
                    pattern = StuPatternType.Numeric;
                    break;
                case 2:
                    pattern = StuPatternType.Alpha_Numeric;
                    break;
                case 3:
                    pattern = StuPatternType.Alpha;
                    break;
                case 4:
                    pattern = StuPatternType.Alpha_CupS;
                    break;
                default:
                    return false;
                }
                SetVal_Pattern(ElemType_Pattern, pattern);
            }
            return true;
        }
        private bool _TryParse_FromKWD_Cnt (string Str_Cnt, StuElemType ElemType_Cnt) {
            if (!int.TryParse(Str_Cnt, out int val))
            {
                return false;
            }
            SetVal_Long(ElemType_Cnt, val);
            return true;
        }
        /// <summary>
        /// Reads entries written by _Format_KWD_DescHelper: 8 header digits, then the text. Entries
        /// with G 0 are stored under their HG, and entries with HG 0 are stored under HG 1 when the
        /// structure has no HG groups. Other HG 0 entries are skipped.
        /// </summary>
        private bool _TryParse_FromKWD_Desc (string Str_Desc) {
            if (Str_Desc.Length == 0)
            {
                return true;
            }
            bool fetch_hg = GetVal_Bool(StuElemType.Has_HG);
            // LHG + 3, LG + 3, CNT + 2 --> allways + 8 at least
            int pos = 0;
            while (pos < Str_Desc.Length)
            {
                // Fewer than 8 characters left, or header fields that are not numbers, stop the
                // parse.
                if (Str_Desc.Length - pos < 3 + 3 + 2 || !int.TryParse(Str_Desc.Substring(pos, 3), out int len_hg) || len_hg < 0 || !int.TryParse(Str_Desc.Substring(pos + 3, 3), out int len_g) || len_g < 0 || !int.TryParse(Str_Desc.Substring(pos + 3 + 3, 2), out int len_desc) || len_desc < 0)
                {
                    return false;
                }
                pos = pos + 3 + 3 + 2;
                // A text shorter than its announced length is clipped, and parsing goes on after
                // it.
                var clipped_len = Math.Min(len_desc, Str_Desc.Length - pos);
                if (len_desc > 0)
                {
                    string desc = Str_Desc.Substring(pos, clipped_len);
                    if (len_g == 0)
                    {
                        if (len_hg > 0)
                        {
                            Desc.UpdateOrAdd(len_hg, len_g, desc);
                        }
                    } else if (len_hg == 0)
                    {
                        if (!fetch_hg && len_g > 0)
                        {
                            Desc.UpdateOrAdd(1, len_g, desc);
                        }
                    } else
                    {
                        Desc.UpdateOrAdd(len_hg, len_g, desc);
                    }
                }
                pos += clipped_len;
            }
            return true;
        }
        /// <summary>
        /// Needs the planning-type field plus 21 more, with the descriptions starting at index 21.
        /// Counts are set before the ES checks, because the Possible_ES_ flags depend on the HG and
        /// G counts.
        /// </summary>
        public bool TryParse_FromKWD (string[] sa) {
            if (sa.Length < 1 + 21)
            {
                return false;
            }
            if (!_TryParse_FromKWD_SpecPerm(sa[1]) || !_TryParse_FromKWD_Pattern(sa[2]))
            {
                return false;
            }
            // Fields 17 and 19 carry the counts written for the two YNK kinds. With HG groups the
            // larger becomes Cnt_YNK; without them only field 17 is used.
            if (!int.TryParse(sa[3], out int has_hg) || !int.TryParse(sa[17], out int hg_ynk) || !int.TryParse(sa[19], out int ynk))
            {
                return false;
            }
            if (has_hg > 0)
            {
                SetVal_Long(StuElemType.Cnt_YNK, Math.Max(hg_ynk, ynk));
            } else
            {
                SetVal_Long(StuElemType.Cnt_YNK, hg_ynk);
            }
            // The YNC code fields 14 and 16 are not read, since YNC patterns are fixed; the YNK
            // pair was read above.
            if (!_TryParse_FromKWD_Cnt_Pattern(sa[3], StuElemType.Cnt_HG, sa[4], StuElemType.Pattern_HG) ||
                !_TryParse_FromKWD_Cnt_Pattern(sa[5], StuElemType.Cnt_G, sa[6], StuElemType.Pattern_G) ||
                !_TryParse_FromKWD_Cnt_Pattern(sa[7], StuElemType.Cnt_ES_GHS, sa[8], StuElemType.Pattern_ES) ||
                !_TryParse_FromKWD_Cnt_Pattern(sa[9], StuElemType.Cnt_ES_HG, sa[10], StuElemType.Pattern_ES) ||
                !_TryParse_FromKWD_Cnt_Pattern(sa[11], StuElemType.Cnt_ES_G, sa[12], StuElemType.Pattern_ES) ||
                !_TryParse_FromKWD_Cnt(sa[13], StuElemType.Cnt_YNC) ||
                !_TryParse_FromKWD_Cnt(sa[15], StuElemType.Cnt_YNC_HG))
            {
                return false;
            }
            // Rejects ES counts for kinds that the layout does not allow.
            if (GetVal_Long(StuElemType.Cnt_ES_GHS) > 0 && !Possible_ES_GHS ||
                GetVal_Long(StuElemType.Cnt_ES_HG) > 0 && !Possible_ES_HG ||
                GetVal_Long(StuElemType.Cnt_ES_G) > 0 && !Possible_ES_G)
            {
                return false;
            }
            // Descriptions may contain '-', so the trailing fields are joined back with '-' before
            // they are parsed.
            string[] se = new string[sa.Length - 21];
            Array.Copy(sa, 21, se, 0, se.Length);
            if (!_TryParse_FromKWD_Desc(string.Join(Char_Dash.ToString(), se)))
            {
                return false;
            }
            // Chooses criteria; the whole structure must then pass analysis before it is
            // finalized.
            _Criteria_Init = GetCriteria_Find();
            if (_Criteria_Init == null)
            {
                return false;
            }
            if (DoAnalyse().HasAnyError)
            {
                return false;
            }
            _Init_Finalize();
            return true;
        }

        #endregion KWD_Analyse

        #endregion KWD

        #region Compare

        #region Comp_Valid
        /// <summary>
        /// Which HG, G and ES kinds are present; it selects the set of allowed free-key codes in
        /// _PopulateOff.
        /// </summary>
        private enum ValidHashType {
            Undefined = 0,
            HGnGn = 1,
            HGnGn_CupS = 2,
            HGnGn_ESghs = 3,
            HGnGy_ESg = 4,
            HGnGy_ESghs_ESg = 5,
            HGyGn = 6,
            HGyGn_EShg = 7,
            HGyGn_ESghs = 8,
            HGyGn_ESghs_EShg = 9,
            HGyGy_ESg = 10,
            HGyGy_EShg_ESg = 11,
            HGyGy_ESghs_ESg = 12,
            HGyGy_ESghs_EShg_ESg = 13,
        }
        /// <summary>
        /// Per-element states used as base-3 digits: _All for value 0, _Limit for a specific value,
        /// _None for -1.
        /// </summary>
        private const uint _All  = 0U;
        private const uint _Limit = 1U;
        private const uint _None = 2U;
        /// <summary>
        /// Static cache of allowed codes per (table, combination), filled on first use by
        /// _PopulateOff and shared by all instances.
        /// </summary>
        private static MyDictionary<Tuple<TblID_Main, ValidHashType>, MyHashSet<uint>> m_Dict_KeyFree_Valid = new MyDictionary<Tuple<TblID_Main, ValidHashType>, MyHashSet<uint>>();

        /// <summary>
        /// -1 maps to _None, 0 to _All, and anything else to _Limit.
        /// </summary>
        private uint _MapVal (long Val) {
            if (Val == -1) {
                return 2;
            } else if (Val == 0) {
                return 0;
            } else {
                return 1;
            }
        }
        /// <summary>
        /// Decision tree over Has_HG, Has_G, Has_ES_HG and Has_ES_GHS. With no HG, no G and no ES
        /// for GHS, CUPS planning gets its own combination.
        /// </summary>
        private ValidHashType _GetValidHashType () {
            if (Has_HG) {
                if (Has_G) {
                    if (Has_ES_HG) {
                        if (Has_ES_GHS) {
                            return ValidHashType.HGyGy_ESghs_EShg_ESg;
                        } else {
                            return ValidHashType.HGyGy_EShg_ESg;
                        }
                    } else {
                        if (Has_ES_GHS) {
                            return ValidHashType.HGyGy_ESghs_ESg;
                        } else {
                            return ValidHashType.HGyGy_ESg;
                        }
                    }
                } else {
                    if (Has_ES_HG) {
                        if (Has_ES_GHS) {
                            return ValidHashType.HGyGn_ESghs_EShg;
                        } else {
                            return ValidHashType.HGyGn_EShg;
                        }
                    } else {
                        if (Has_ES_GHS) {
                            return ValidHashType.HGyGn_ESghs;
                        } else {
                            return ValidHashType.HGyGn;
                        }
                    }
                }
            } else {
                if (Has_G) {
                    if (Has_ES_GHS) {
                        return ValidHashType.HGnGy_ESghs_ESg;
                    } else {
                        return ValidHashType.HGnGy_ESg;
                    }
                } else {
                    if (Has_ES_GHS) {
                        return ValidHashType.HGnGn_ESghs;
                    } else {
                        if (PlanningType == StuPlanningType.KeyLink_CUPS) {
                            return ValidHashType.HGnGn_CupS;
                        } else
                        {
                            return ValidHashType.HGnGn;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Packs the states of the elements this structure has into one base-3 number, with the
        /// first element most significant, and looks it up in the allowed set for this table and
        /// combination. With HG but no G or ES, states HG 1 and Pos 0 give 1 * 3 + 0 = 3. Suiting
        /// tables use only HG and position.
        /// </summary>
        private StuValidCode _KeyFree_IsValid (TblID_Main tblID, uint uHG, uint uPos, uint uG, uint uES) {
            uint[] ua;
            switch (tblID) {
            case TblID_Main.Key:
                if (Has_HG) {
                    if (Has_G) {
                        if (HasAny_ES) {
                            ua = new uint[] { uHG, uPos, uG, uES };
                        } else {
                            MyEnvironment.ShowDebugMsgBox();
                            return StuValidCode.Err_Unknown;
                        }
                    } else {
                        if (HasAny_ES) {
                            ua = new uint[] { uHG, uPos, uES };
                        } else {
                            ua = new uint[] { uHG, uPos };
                        }
                    }
                } else {
                    if (Has_G) {
                        if (Has_ES_G) {
                            ua = new uint[] { uPos, uG, uES };
                        } else {
                            MyEnvironment.ShowDebugMsgBox();
                            return StuValidCode.Err_Unknown;
                        }
                    } else {
                        if (Has_ES_GHS) {
                            ua = new uint[] { uPos, uES };
                        } else {
                            ua = new uint[] { uPos };
                        }
                    }
                }
                break;
            case TblID_Main.KeySuiting:
                if (Has_HG) {
                    ua = new uint[] { uHG, uPos };
                } else {
                    ua = new uint[] { uPos };
                }
                break;
            default:
                MyEnvironment.ShowDebugMsgBox();
                return StuValidCode.Err_Unknown;
            }
            // uAlpha is the place exponent: the last state has weight 1, the one before it 3, then
            // 9 and 27.
            uint uIndex = 0;
            for (uint i = 0;i < ua.Length;i++) {
                uint uAlpha = (uint)(ua.Length - i - 1);
                uIndex = uIndex + (ua[i] * (uint)Math.Pow(3.0, (double)uAlpha));
            }
            // The combination comes from the current counts, so the cache key follows any change
            // of counts.
            var tu = Tuple.Create(tblID, _GetValidHashType());
            if (!m_Dict_KeyFree_Valid.TryGetValue(tu, out MyHashSet<uint> hash)) {
                hash = _PopulateOff(tu);
                m_Dict_KeyFree_Valid.Add(tu, hash);
            }
            if (hash.Contains(uIndex)) {
                return StuValidCode.OK;
            }
            return StuValidCode.Err_NotPermutable;
        }
        /// <summary>
        /// Builds the set of allowed base-3 codes for one table and combination. An unlisted
        /// combination leaves the set empty, so every code then reports Err_NotPermutable.
        /// </summary>
        private static MyHashSet<uint> _PopulateOff (Tuple<TblID_Main, ValidHashType> tu) {
            var hash = new MyHashSet<uint>();
            switch (tu.Item1) {
            case TblID_Main.KeySuiting:
                switch (tu.Item2) {
                case ValidHashType.HGnGn:
                    hash.AddRange(new uint[] { 1 });
                    break;
                case ValidHashType.HGnGn_CupS:
                    hash.AddRange(new uint[] { 0, 1 });
                    break;
                case ValidHashType.HGnGn_ESghs:
                case ValidHashType.HGnGy_ESg:
                case ValidHashType.HGnGy_ESghs_ESg:
                    hash.AddRange(new uint[] { 0, 1, 2 });
                    break;
                case ValidHashType.HGyGn_EShg:
                case ValidHashType.HGyGy_ESg:
                    hash.AddRange(new uint[] { 0, 2, 3, 4, 5, 6, 7 });
                    break;
                case ValidHashType.HGyGn:
                    hash.AddRange(new uint[] { 3, 4, 6, 7 });
                    break;
                case ValidHashType.HGyGy_EShg_ESg:
                case ValidHashType.HGyGy_ESghs_ESg:
                case ValidHashType.HGyGn_ESghs:
                case ValidHashType.HGyGn_ESghs_EShg:
                case ValidHashType.HGyGy_ESghs_EShg_ESg:
                    hash.AddRange(new uint[] { 0, 2, 3, 4, 5, 6, 7, 8 });
                    break;
                default:
                    MyEnvironment.ShowDebugMsgBox();
                    break;
                }
                break;
            case TblID_Main.Key:
                switch (tu.Item2) {
                case ValidHashType.HGnGn_ESghs:
                    hash.AddRange(new uint[] { 1, 2, 3, 4, 5, 6, 7 });
                    break;
                case ValidHashType.HGnGn:
                    hash.AddRange(new uint[] { 1 });
                    break;
                case ValidHashType.HGnGn_CupS:
                    hash.AddRange(new uint[] { 0, 1 });
                    break;
                case ValidHashType.HGnGy_ESg:
                    hash.AddRange(new uint[] { 3, 4, 8, 9, 12, 13, 17, 18, 21, 22 });
                    break;
                case ValidHashType.HGnGy_ESghs_ESg:
                    hash.AddRange(new uint[] { 3, 4, 7, 8, 9, 12, 13, 16, 17, 18, 21, 22, 25 });
                    break;
                case ValidHashType.HGyGn_ESghs:
                case ValidHashType.HGyGn_ESghs_EShg:
                    hash.AddRange(new uint[] { 2, 6, 9, 10, 11, 12, 13, 14, 15, 16, 19, 20, 22, 23, 25 });
                    break;
                case ValidHashType.HGyGn_EShg:
                    hash.AddRange(new uint[] { 2, 6, 9, 10, 11, 12, 13, 14, 15, 16, 20, 23 });
                    break;
                case ValidHashType.HGyGn:
                    hash.AddRange(new uint[] { 3, 4, 6, 7 });
                    break;
                case ValidHashType.HGyGy_ESg:
                    hash.AddRange(new uint[] { 8, 18, 27, 30, 31, 35, 36, 39, 40, 44, 45, 48, 49, 62, 71 });
                    break;
                case ValidHashType.HGyGy_ESghs_ESg:
                    hash.AddRange(new uint[] { 8, 18, 27, 30, 31, 35, 36, 39, 40, 44, 45, 48, 49, 61, 62, 70, 71, 79 });
                    break;
                case ValidHashType.HGyGy_EShg_ESg:
                case ValidHashType.HGyGy_ESghs_EShg_ESg:
                    hash.AddRange(new uint[] { 8, 18, 24, 27, 30, 31, 34, 35, 36, 39, 40, 43, 44, 45, 48, 49, 52, 61, 62, 70, 71, 79 });
                    break;
                default:
                    MyEnvironment.ShowDebugMsgBox();
                    break;
                }
                break;
            default:
                MyEnvironment.ShowDebugMsgBox();
                break;
            }
            return hash;
        }
        /// <summary>
        /// Tests bit YNK - 1 of the index. With YNK 2, rect is 2: index 6 gives 6 % 4 = 2, so the
        /// bit is set, and index 5 gives 1, so it is not.
        /// </summary>
        public static bool IsCrossSet_YN_Index (long YNK, long YNK_Index) {
            long rect = (long)Math.Pow(2.0, YNK - 1);
            return YNK_Index % (rect * 2) >= rect;
        }
        /// <summary>
        /// Index as a letter of the 16-letter index alphabet: 0 is 'A' and 3 is 'D'.
        /// </summary>
        public static string YN_Index_Str (long YNK_Index) {
            return m_Dict_Alpha[StuPatternType.Alpha_YNK_Index].GetValueA((int)YNK_Index).ToString();
        }
        #endregion Comp_Valid

        #region Comp_Compare
        /// <summary>
        /// Rank used when two objects differ in kind: undefined first, then keys, cylinders, empty,
        /// electronic and position objects. Unknown kinds throw.
        /// </summary>
        private int _GetOrderNo (StuObjType Type) {
            switch (Type) {
            case StuObjType.Undefined:
                return 0;
            case StuObjType.Key_Stu_GHS:
                return 1;
            case StuObjType.Key_Stu_YN:
                return 2;
            case StuObjType.Key_Stu_YN_HG:
                return 3;
            case StuObjType.Key_Stu_Free:
                return 4;
            case StuObjType.Cyl_Stu_YN:
                return 5;
            case StuObjType.Cyl_Stu_YN_HG:
                return 6;
            case StuObjType.Cyl_Stu_ES_GHS:
                return 7;
            case StuObjType.Cyl_Stu_ES_HG:
                return 8;
            case StuObjType.Cyl_Stu_ES_G:
                return 9;
            case StuObjType.Empty:
                return 10;
            case StuObjType.Elec:
                return 11;
            case StuObjType.Pos:
                return 12;
            }
            throw new Exception();
        }
        /// <summary>
        /// Puts -1 after every other value and keeps numeric order otherwise.
        /// </summary>
        private int _Compare_Long_Helper (long A, long B) {
            if (A == B)
            {
                return 0;
            }
            if (A == -1)
            {
                return 1;
            }
            if (B == -1)
            {
                return -1;
            }
            return A.CompareTo(B);
        }
        /// <summary>
        /// Sorts cells by the structure objects they carry, using Obj_Compare.
        /// </summary>
        public MyComparer_WithDelegate<MyCellInfo> GetComparer_CellInfo () {
            return new MyComparer_WithDelegate<MyCellInfo>((A, B) => {
                return Obj_Compare(A.ParamAs<MyStuCellInfoParam>().m_Obj, B.ParamAs<MyStuCellInfoParam>().m_Obj);
            });
        }
        /// <summary>
        /// Picks the row comparison by table; cylinder rows also get the structure flags. Unknown
        /// tables get a comparer that treats all rows as equal.
        /// </summary>
        public MyComparer_WithDelegate<MyGridRowBase> GetComparer_GridRow (MyTblMain tbl, CompareFlag cmpFlag) {
            switch (tbl.p_TblID) {
            case TblID_Main.Key:
                return new MyComparer_WithDelegate<MyGridRowBase>((A, B) => {
                    return Compare_Key(A, B);
                });
            case TblID_Main.Cyl:
                return new MyComparer_WithDelegate<MyGridRowBase>((A, B) => {
                    return Compare_Cyl(A, B, cmpFlag);
                });
            case TblID_Main.KeySuiting:
            case TblID_Main.CylSuiting:
                return new MyComparer_WithDelegate<MyGridRowBase>((A, B) => {
                    return Compare_Suiting(A, B);
                });
            default:
                MyEnvironment.ShowDebugMsgBox();
                return new MyComparer_WithDelegate<MyGridRowBase>((A, B) => {
                    return 0;
                });
            }
        }
        /// <summary>
        /// Same choice for matrix records.
        /// </summary>
        public MyComparer_WithDelegate<IMyMatrixRec> GetComparer_Matrix (MyTblMain tbl, CompareFlag cmpFlag) {
            switch (tbl.p_TblID) {
            case TblID_Main.Key:
                return new MyComparer_WithDelegate<IMyMatrixRec>((A, B) => {
                    return Compare_Key(A, B);
                });
            case TblID_Main.Cyl:
                return new MyComparer_WithDelegate<IMyMatrixRec>((A, B) => {
                    return Compare_Cyl(A, B, cmpFlag);
                });
            case TblID_Main.KeySuiting:
            case TblID_Main.CylSuiting:
                return new MyComparer_WithDelegate<IMyMatrixRec>((A, B) => {
                    return Compare_Suiting(A, B);
                });
            default:
                MyEnvironment.ShowDebugMsgBox();
                return new MyComparer_WithDelegate<IMyMatrixRec>((A, B) => {
                    return 0;
                });
            }
        }
        /// <summary>
        /// Matrix views compare one side per record, list views combine all sides a record has, and
        /// other views use side A. Rows then sort by kind, by element values, with records without
        /// a side B first, and finally rows that include side A before those that do not.
        /// </summary>
        private int _Compare_Cyl (MyRecMain_Cyl recA, MyRecMain_Cyl recB, CompareFlag flag) {
            RecFlag flagA, flagB;
            if ((flag & CompareFlag.Struct_Matrix) == CompareFlag.Struct_Matrix) {
                flagA = recA.IsMxCylSideB ? RecFlag.SideB : RecFlag.SideA;
                flagB = recB.IsMxCylSideB ? RecFlag.SideB : RecFlag.SideA;
            } else if ((flag & CompareFlag.Struct_List) == CompareFlag.Struct_List) {
                flagA = RecFlag.None;
                if (recA.IsMxCylSideA) {
                    flagA |= RecFlag.SideA;
                }
                if (recA.IsMxCylSideB)
                {
                    flagA |= RecFlag.SideB;
                }
                flagB = RecFlag.None;
                if (recB.IsMxCylSideA)
                {
                    flagB |= RecFlag.SideA;
                }
                if (recB.IsMxCylSideB)
                {
                    flagB |= RecFlag.SideB;
                }
            } else {
                flagA = RecFlag.SideA;
                flagB = RecFlag.SideA;
            }
            var cellA = recA.GetCellInfo_Stu(flagA);
            var cellB = recB.GetCellInfo_Stu(flagB);
            MyStuCellInfoParam paramA = cellA.ParamAs<MyStuCellInfoParam>();
            MyStuCellInfoParam paramB = cellB.ParamAs<MyStuCellInfoParam>();
            if (paramA.m_ObjType != paramB.m_ObjType) {
                return _GetOrderNo(paramA.m_ObjType).CompareTo(_GetOrderNo(paramB.m_ObjType));
            } else {
                // Same kind: empty cells tie, and electronic cells compare by description before
                // any values are compared.
                switch (paramA.m_ObjType) {
                case StuObjType.Empty:
                    return 0;
                case StuObjType.Elec:
                    return recA.GetElecDesc(flagA).CompareTo(recB.GetElecDesc(flagB));
                }
                int comp = Obj_Compare(paramA.m_Obj, paramB.m_Obj);
                if (comp != 0) {
                    return comp;
                }
                MyKeyOrCylTypeInfo infoA = recA.GetTypeInfo();
                MyKeyOrCylTypeInfo infoB = recB.GetTypeInfo();
                // Records without a side B come before those with one, and two such records tie.
                if (!infoA.m_HasSideB && infoB.m_HasSideB) {
                    return -1;
                }
                if (infoA.m_HasSideB && !infoB.m_HasSideB) {
                    return 1;
                }
                if (!infoA.m_HasSideB && !infoB.m_HasSideB) {
                    return 0;
                }
                // sideA and sideB tell whether the flags of record A and of record B include side
                // A.
                bool sideA = DbM_Common.IsFlagSet(flagA, RecFlag.SideA);
                bool sideB = DbM_Common.IsFlagSet(flagB, RecFlag.SideA);
                if (sideA) {
                    if (sideB) {
                        return 0;
                    } else {
                        return -1;
                    }
                } else {
                    if (sideB) {
                        return 1;
                    } else {
                        return 0;
                    }
                }
            }
        }
        /// <summary>
        /// Returns 0 after the debug box when either object is not a cylinder record. Ties fall
        /// back to record IDs, so the order is total.
        /// </summary>
        private int Compare_Cyl (object A, object B, CompareFlag flag) {
            MyRecMain_Cyl recA = A as MyRecMain_Cyl;
            MyRecMain_Cyl recB = B as MyRecMain_Cyl;
            if (recA == null || recB == null)
            {
                MyEnvironment.ShowDebugMsgBox();
                return 0;
            }
            int res = _Compare_Cyl(recA, recB, flag);
            if (res != 0)
            {
                return res;
            }
            // backup option
            return recA.p_ID.CompareTo(recB.p_ID);
        }
        /// <summary>
        /// Key rows always use side A; empty and undefined cells tie, and electronic cells compare
        /// by description.
        /// </summary>
        private int _Compare_Key (MyRecMain_Key recA, MyRecMain_Key recB) {
            var cellA = recA.GetCellInfo_Stu(RecFlag.SideA);
            var cellB = recB.GetCellInfo_Stu(RecFlag.SideA);
            MyStuCellInfoParam paramA = cellA.ParamAs<MyStuCellInfoParam>();
            MyStuCellInfoParam paramB = cellB.ParamAs<MyStuCellInfoParam>();
            if (paramA.m_ObjType != paramB.m_ObjType) {
                return _GetOrderNo(paramA.m_ObjType).CompareTo(_GetOrderNo(paramB.m_ObjType));
            }
            switch (paramA.m_ObjType) {
            case StuObjType.Undefined:
            case StuObjType.Empty:
                return 0;
            case StuObjType.Elec:
                return recA.GetElecDesc(RecFlag.SideA).CompareTo(recB.GetElecDesc(RecFlag.SideA));
            }
            return Obj_Compare(paramA.m_Obj, paramB.m_Obj);
        }
        private int Compare_Key (object A, object B) {
            MyRecMain_Key recA = A as MyRecMain_Key;
            MyRecMain_Key recB = B as MyRecMain_Key;
            if (recA == null || recB == null)
            {
                MyEnvironment.ShowDebugMsgBox();
                return 0;
            }
            int res = _Compare_Key(recA, recB);
            if (res != 0)
            {
                return res;
            }
            return recA.p_ID.CompareTo(recB.p_ID);
        }
        /// <summary>
        /// Suiting rows: empty and electronic cells tie, and all others compare by their values.
        /// </summary>
        private int _Compare_Suiting (MyRecMain_Suiting recA, MyRecMain_Suiting recB) {
            var cellA = recA.GetCellInfo_Stu(RecFlag.Suiting);
            var cellB = recB.GetCellInfo_Stu(RecFlag.Suiting);
            MyStuCellInfoParam paramA = cellA.ParamAs<MyStuCellInfoParam>();
            MyStuCellInfoParam paramB = cellB.ParamAs<MyStuCellInfoParam>();
            if (paramA.m_ObjType != paramB.m_ObjType) {
                return _GetOrderNo(paramA.m_ObjType).CompareTo(_GetOrderNo(paramB.m_ObjType));
            }
            switch (paramA.m_ObjType) {
            case StuObjType.Empty:
            case StuObjType.Elec:
                return 0;
            }
            return Obj_Compare(paramA.m_Obj, paramB.m_Obj);
        }
        /// <summary>
        /// Ties fall back to record IDs, as for keys and cylinders.
        /// </summary>
        private int Compare_Suiting (object A, object B) {
            MyRecMain_Suiting recA = A as MyRecMain_Suiting;
            MyRecMain_Suiting recB = B as MyRecMain_Suiting;
            if (recA == null || recB == null)
            {
                MyEnvironment.ShowDebugMsgBox();
                return 0;
            }
            int res = _Compare_Suiting(recA, recB);
            if (res != 0)
            {
                return res;
            }
            return recA.p_ID.CompareTo(recB.p_ID);
        }
        /// <summary>
        /// Plain numeric order, with no special place for -1.
        /// </summary>
        private static int CompareLong (MyStuObj objA, MyStuObj objB, StuElemType elem_type) {
            long A = objA.GetValue_Long(elem_type);
            long B = objB.GetValue_Long(elem_type);
            return A.CompareTo(B);
        }
        /// <summary>
        /// Like _Compare_Long_Helper: -1 sorts after every other value.
        /// </summary>
        private static int CompareLongSpec (MyStuObj objA, MyStuObj objB, StuElemType elem_type) {
            long A = objA.GetValue_Long(elem_type);
            long B = objB.GetValue_Long(elem_type);
            if (A == B)
            {
                return 0;
            }
            if (A == -1)
            {
                return 1;
            }
            if (B == -1)
            {
                return -1;
            }
            return A.CompareTo(B);
        }
        private static int CompareStr (MyStuObj objA, MyStuObj objB, StuElemType elem_type) {
            string A = objA.GetValue_Str(elem_type);
            string B = objB.GetValue_Str(elem_type);
            return A.CompareTo(B);
        }
        /// <summary>
        /// Runs the steps in order and returns the first non-zero result, or 0 when all tie.
        /// </summary>
        private int Comp (MyStuObj A, MyStuObj B, params MyComp[] comp) {
            foreach (var c in comp)
            {
                int res = c.Invoke(this, A, B);
                if (res != 0)
                {
                    return res;
                }
            }
            return 0;
        }
        /// <summary>
        /// Objects of the same kind compare element by element in an order set by kind and table;
        /// cylinder YN rows, for example, compare by YNC number, then YNK index, and GHS keys
        /// always tie. Objects of different kinds compare by _GetOrderNo. A kind and table pair
        /// without a rule gives 0 after the debug box.
        /// </summary>
        public int Obj_Compare (MyStuObj A, MyStuObj B) {
            if (A == null || B == null)
            {
                MyEnvironment.ShowDebugMsgBox();
                return 0;
            }
            if (A.m_Fix.m_Type == B.m_Fix.m_Type)
            {
                switch (A.m_Fix.m_Type)
                {
                case StuObjType.Key_Stu_GHS:
                    return 0;
                case StuObjType.Key_Stu_YN:
                    return Comp(A, B, comp_ynk);
                case StuObjType.Key_Stu_YN_HG:
                    return Comp(A, B, comp_hg, comp_ynk);
                case StuObjType.Key_Stu_Free:
                    switch (A.m_Fix.m_TblID)
                    {
                    case TblID_Main.Key:
                        return Comp(A, B, comp_hg, comp_pos, comp_g, comp_es);
                    case TblID_Main.KeySuiting:
                        return Comp(A, B, comp_hg, comp_pos);
                    }
                    break;
                case StuObjType.Cyl_Stu_YN:
                    switch (A.m_Fix.m_TblID)
                    {
                    case TblID_Main.Cyl:
                        return Comp(A, B, comp_ync, comp_ynk_index);
                    case TblID_Main.CylSuiting:
                        return Comp(A, B, comp_ync);
                    }
                    break;
                case StuObjType.Cyl_Stu_YN_HG:
                    switch (A.m_Fix.m_TblID)
                    {
                    case TblID_Main.Cyl:
                        return Comp(A, B, comp_hg, comp_ync, comp_ynk_index);
                    case TblID_Main.CylSuiting:
                        return Comp(A, B, comp_hg, comp_ync);
                    }
                    break;
                case StuObjType.Cyl_Stu_ES_GHS:
                    switch (A.m_Fix.m_TblID)
                    {
                    case TblID_Main.Cyl:
                        return Comp(A, B, comp_es_ghs, comp_ynk_index);
                    case TblID_Main.CylSuiting:
                        return Comp(A, B, comp_es_ghs);
                    }
                    break;
                case StuObjType.Cyl_Stu_ES_HG:
                    switch (A.m_Fix.m_TblID)
                    {
                    case TblID_Main.Cyl:
                        return Comp(A, B, comp_hg, comp_es_hg, comp_ynk_index);
                    case TblID_Main.CylSuiting:
                        return Comp(A, B, comp_hg, comp_es_hg);
                    }
                    break;
                case StuObjType.Cyl_Stu_ES_G:
                    switch (A.m_Fix.m_TblID)
                    {
                    case TblID_Main.Cyl:
                        return Comp(A, B, comp_hg, comp_g, comp_es_g, comp_ynk_index);
                    case TblID_Main.CylSuiting:
                        return Comp(A, B, comp_hg, comp_g, comp_es_g);
                    }
                    break;
                case StuObjType.Empty:
                case StuObjType.Elec:
                case StuObjType.Pos:
                    return Comp(A, B, comp_possstr);
                }
                MyEnvironment.ShowDebugMsgBox();
                return 0;
            }
            return _GetOrderNo(A.m_Fix.m_Type).CompareTo(_GetOrderNo(B.m_Fix.m_Type));
        }
        #endregion Comp_Compare

        #endregion Compare

        #region IsValid
        /// <summary>
        /// Checks that the object's kind is enabled and lives in a matching table, then checks each
        /// element's range through IsValid_Elem; free keys also get the combination check.
        /// </summary>
        public override StuValidCode IsValid_Obj (MyStuObj Obj) {
            if (Obj == null) {
                return StuValidCode.Err_Unknown;
            }
            if (!GetVal_Bool(Obj.m_Fix.m_HasObj)) {
                return StuValidCode.Err_OutOfRange_Type;
            }
            switch (Obj.m_Fix.m_Type) {
            // Position objects always fail here with a parse code.
            case StuObjType.Pos:
                return StuValidCode.Err_Parse;
            case StuObjType.Key_Stu_GHS:
            case StuObjType.Key_Stu_YN:
            case StuObjType.Key_Stu_YN_HG:
            case StuObjType.Key_Stu_Free:
                switch (Obj.m_Fix.m_TblID) {
                case TblID_Main.KeySuiting:
                case TblID_Main.Key:
                    break;
                default:
                    return StuValidCode.Err_Unknown;
                }
                break;
            case StuObjType.Cyl_Stu_YN:
            case StuObjType.Cyl_Stu_YN_HG:
            case StuObjType.Cyl_Stu_ES_GHS:
            case StuObjType.Cyl_Stu_ES_HG:
            case StuObjType.Cyl_Stu_ES_G:
                switch (Obj.m_Fix.m_TblID) {
                case TblID_Main.CylSuiting:
                case TblID_Main.Cyl:
                    break;
                default:
                    return StuValidCode.Err_Unknown;
                }
                break;
            default:
                return StuValidCode.Err_Unknown;
            }
            switch (Obj.m_Fix.m_Type) {
            case StuObjType.Key_Stu_GHS:
                return StuValidCode.OK;
            case StuObjType.Key_Stu_YN:
                return IsValid_Elem(Obj, StuElemType.Elem_YNK_or_ES);
            case StuObjType.Key_Stu_YN_HG:
                return IsValid_Elem(Obj, StuElemType.Elem_HG, StuElemType.Elem_YNK_or_ES);
            case StuObjType.Key_Stu_Free:
                // The value stays -1 when the element does not exist, which _MapVal reports as
                // _None.
                long lHG = -1;
                if (Has_HG) {
                    var valid = IsValid_Elem(Obj, StuElemType.Elem_HG, out lHG);
                    if (valid != StuValidCode.OK) {
                        return valid;
                    }
                }
                long lPos = -1;
                // Has_YNC_or_Pos is a fixed true flag, so the position of a free key is always
                // checked.
                if (GetVal_Bool(StuElemType.Has_YNC_or_Pos)) {
                    var valid = IsValid_Elem(Obj, StuElemType.Elem_YNC_or_Pos, out lPos);
                    if (valid != StuValidCode.OK) {
                        return valid;
                    }
                }
                bool fetch_oto_es_ghs = false;
                bool fetch_oto_es_hg = false;
                // Suiting tables check only HG and position.
                if (Obj.m_Fix.m_TblID == TblID_Main.KeySuiting) {
                    return _KeyFree_IsValid(Obj.m_Fix.m_TblID, _MapVal(lHG), _MapVal(lPos), _None, _None);
                }
                long lG = -1;
                if (Has_G) {
                    var valid = IsValid_Elem(Obj, StuElemType.Elem_G, out lG);
                    if (valid != StuValidCode.OK) {
                        return valid;
                    }
                }
                long lES = -1;
                // The ES count that bounds the value depends on HG and G. HG -1, or G -1 without
                // HG groups, picks ES_GHS, as does a structure with neither. A positive HG without
                // G groups picks ES_HG if present, else ES_GHS. A positive HG with G -1 picks
                // ES_HG, and a positive G picks ES_G. A value of 0 picks none.
                if (HasAny_ES) {
                    lES = Obj.GetValue_Long(StuElemType.Elem_YNK_or_ES);
                    bool fetch_otm_g = false;
                    long max_es = -1;
                    if (Has_HG) {
                        if (lHG != -1) {
                            if (lHG != 0) {
                                if (Has_G) {
                                    if (lG != -1) {
                                        if (lG != 0) {
                                            fetch_otm_g = true;
                                        }
                                    } else {
                                        fetch_oto_es_hg = true;
                                    }
                                } else {
                                    if (Has_ES_HG) {
                                        fetch_oto_es_hg = true;
                                    } else {
                                        fetch_oto_es_ghs = true;
                                    }
                                }
                            }
                        } else {
                            fetch_oto_es_ghs = true;
                        }
                    } else {
                        if (Has_G) {
                            if (lG != -1) {
                                if (lG != 0) {
                                    fetch_otm_g = true;
                                }
                            } else {
                                fetch_oto_es_ghs = true;
                            }
                        } else {
                            fetch_oto_es_ghs = true;
                        }
                    }
                    if (fetch_oto_es_ghs &&
                        Has_ES_GHS)
                    {
                        max_es = GetVal_Long(StuElemType.Cnt_ES_GHS);
                    } else if (fetch_oto_es_hg &&
                        Has_ES_HG)
                    {
                        max_es = GetVal_Long(StuElemType.Cnt_ES_HG);
                    } else if (fetch_otm_g &&
                        Has_ES_G)
                    {
                        max_es = GetVal_Long(StuElemType.Cnt_ES_G);
                    }
                    // A bound of -1 means that no ES kind applies, so only the combination check
                    // below judges the value.
                    if (max_es != -1) {
                        var valid = _CheckRange_Include(1, max_es, lES, -1, 0);
                        if (valid != StuValidCode.OK) {
                            return valid;
                        }
                    }
                }
                // The Key table ends with the base-3 combination check over the HG, position, G
                // and ES states.
                if (Obj.m_Fix.m_TblID == TblID_Main.Key) {
                    return _KeyFree_IsValid(Obj.m_Fix.m_TblID, _MapVal(lHG), _MapVal(lPos), _MapVal(lG), _MapVal(lES));
                }
                break;
            case StuObjType.Cyl_Stu_YN:
                // Suiting tables, and structures without YNK numbers, skip the YNK index.
                if (Obj.m_Fix.m_TblID == TblID_Main.CylSuiting || !GetVal_Bool(StuElemType.Has_YNK_Index))
                {
                    return IsValid_Elem(Obj, StuElemType.Elem_YNC_or_Pos);
                } else
                {
                    return IsValid_Elem(Obj, StuElemType.Elem_YNC_or_Pos, StuElemType.Elem_YNK_Index);
                }
            case StuObjType.Cyl_Stu_YN_HG:
                if (Obj.m_Fix.m_TblID == TblID_Main.CylSuiting || !GetVal_Bool(StuElemType.Has_YNK_Index))
                {
                    return IsValid_Elem(Obj, StuElemType.Elem_HG, StuElemType.Elem_YNC_or_Pos);
                } else 
                {
                    return IsValid_Elem(Obj, StuElemType.Elem_HG, StuElemType.Elem_YNC_or_Pos, StuElemType.Elem_YNK_Index);
                }
            case StuObjType.Cyl_Stu_ES_GHS:
                if (Obj.m_Fix.m_TblID == TblID_Main.CylSuiting || !GetVal_Bool(StuElemType.Has_YNK_Index))
                {
                    return IsValid_Elem(Obj, StuElemType.Elem_YNK_or_ES);
                } else
                {
                    return IsValid_Elem(Obj, StuElemType.Elem_YNK_or_ES, StuElemType.Elem_YNK_Index);
                }
            case StuObjType.Cyl_Stu_ES_HG:
                if (Obj.m_Fix.m_TblID == TblID_Main.CylSuiting || !GetVal_Bool(StuElemType.Has_YNK_Index))
                {
                    return IsValid_Elem(Obj, StuElemType.Elem_HG, StuElemType.Elem_YNK_or_ES);
                } else
                {
                    return IsValid_Elem(Obj, StuElemType.Elem_HG, StuElemType.Elem_YNK_or_ES, StuElemType.Elem_YNK_Index);
                }
            // ES under G includes the HG value only when HG groups exist.
            case StuObjType.Cyl_Stu_ES_G:
                if (Obj.m_Fix.m_TblID == TblID_Main.CylSuiting || !GetVal_Bool(StuElemType.Has_YNK_Index))
                {
                    if (GetVal_Bool(StuElemType.Has_HG))
                    {
                        return IsValid_Elem(Obj, StuElemType.Elem_HG, StuElemType.Elem_G, StuElemType.Elem_YNK_or_ES);
                    } else
                    {
                        return IsValid_Elem(Obj, StuElemType.Elem_G, StuElemType.Elem_YNK_or_ES);
                    }
                } else
                {
                    if (GetVal_Bool(StuElemType.Has_HG))
                    {
                        return IsValid_Elem(Obj, StuElemType.Elem_HG, StuElemType.Elem_G, StuElemType.Elem_YNK_or_ES, StuElemType.Elem_YNK_Index);
                    } else
                    {
                        return IsValid_Elem(Obj, StuElemType.Elem_G, StuElemType.Elem_YNK_or_ES, StuElemType.Elem_YNK_Index);
                    }
                }
            default:
                return StuValidCode.Err_Unknown;
            }
            return StuValidCode.Err_Unknown;
        }
        #endregion IsValid

        #region DB
        /// <summary>
        /// Writes the 18 fields of m_List_DB separated by '\0'. The separator is written before a
        /// Dummy slot is skipped, so those slots become empty fields. Counts are written as int.
        /// </summary>
        public override string ToString_DB (StuSaveMode Mode) {
            var sb = new StringBuilder();
            for (int i = 0; i < m_List_DB.Count; i++) {
                if (i > 0)
                {
                    sb.Append('\0');
                }
                switch (m_List_DB[i]) {
                case StuElemType.Dummy1:
                case StuElemType.Dummy2:
                    continue;
                case StuElemType.SysType:
                    sb.Append((int)Type_Sys);
                    break;
                case StuElemType.PlanningType:
                    sb.Append((int)PlanningType);
                    break;
                case StuElemType.Location:
                    sb.Append((int)Location.m_ID);
                    break;
                case StuElemType.SpecPerm:
                    sb.Append(Spec_Perm ? 1 : 0);
                    break;
                case StuElemType.Cnt_YNK:
                    sb.Append((int)Cnt_YNK);
                    break;
                case StuElemType.Cnt_YNC:
                    sb.Append((int)Cnt_YNC);
                    break;
                case StuElemType.Cnt_YNC_HG:
                    sb.Append((int)Cnt_YNC_HG);
                    break;
                case StuElemType.Cnt_HG:
                    sb.Append((int)Cnt_HG);
                    break;
                case StuElemType.Cnt_G:
                    sb.Append((int)Cnt_G);
                    break;
                case StuElemType.Cnt_ES_GHS:
                    sb.Append((int)Cnt_ES_GHS);
                    break;
                case StuElemType.Cnt_ES_HG:
                    sb.Append((int)Cnt_ES_HG);
                    break;
                case StuElemType.Cnt_ES_G:
                    sb.Append((int)Cnt_ES_G);
                    break;
                case StuElemType.Pattern_HG:
                    sb.Append((int)Type_Pattern_HG);
                    break;
                case StuElemType.Pattern_G:
                    sb.Append((int)Type_Pattern_G);
                    break;
                case StuElemType.Pattern_ES:
                    sb.Append((int)Type_Pattern_ES);
                    break;
                case StuElemType.DispOrderAndLen:
                    ToString_DB_OrderAndLen(sb, Dict_OrderAndLen);
                    break;
                default:
                    MyEnvironment.ShowDebugMsgBox();
                    break;
                }
            }
            // Full mode adds the descriptions through Desc; Omit_Desc leaves them out, as
            // GetTmp_Copy does.
            switch (Mode) {
            case StuSaveMode.Full:
                Desc.ToString_DB(sb);
                break;
            case StuSaveMode.Omit_Desc:
                break;
            default:
                MyEnvironment.ShowDebugMsgBox();
                break;
            }
            return sb.ToString();
        }
        #endregion DB

        #region Info
        /// <summary>
        /// Registers each object kind with _AddObjInfo: its images, its Has flag, the pattern for
        /// each slot, and several slot lists. Key kinds go with the key table IDs and cylinder
        /// kinds with the cylinder table IDs.
        /// </summary>
        public override void Populate_Info () {
            // Slots a kind does not use are shown as zeros, and the YNK index as a dash.
            var dict_obj_clipboard = new MyDictionary<StuElemType, StuElemType>
            {
                { StuElemType.Elem_HG, StuElemType.Pattern_Zero },
                { StuElemType.Elem_YNC_or_Pos, StuElemType.Pattern_Zero },
                { StuElemType.Elem_G, StuElemType.Pattern_Zero },
                { StuElemType.Elem_YNK_or_ES, StuElemType.Pattern_Zero },
                { StuElemType.Elem_YNK_Index, StuElemType.Pattern_Dash },
            };
            var list_disp_clipboard = new StuElemType[]
            {
                StuElemType.Elem_HG, StuElemType.Elem_YNC_or_Pos, StuElemType.Elem_G, StuElemType.Elem_YNK_or_ES
            };
            var list_disp_file = new StuElemType[]
            {
                StuElemType.Elem_HG, StuElemType.Elem_YNC_or_Pos, StuElemType.Elem_G, StuElemType.Elem_YNK_or_ES, StuElemType.Elem_YNK_Index
            };
            // Keys
            _AddObjInfo(
                StuObjType.Key_Stu_GHS,
                m_ImgID_Key_GHS,
                m_ImgID_Key_GHS,
                m_ImgID_Key_GHS,
                StuElemType.Has_GHS,
                StuInfoFlag.HasGrpChar,
                dict_obj_clipboard,
                list_disp_clipboard,
                new StuElemType[] { StuElemType.Elem_ObjType },
                list_disp_file,
                new StuElemType[0],
                m_TblID_KS_K
            );
            _AddObjInfo(
                StuObjType.Key_Stu_YN,
                m_ImgID_Key_YN,
                m_ImgID_Key_YN,
                m_ImgID_Key_YN,
                StuElemType.Has_YNK,
                StuInfoFlag.HasGrpChar,
                new MyDictionary<StuElemType, StuElemType>
                {
                    { StuElemType.Elem_HG, StuElemType.Pattern_Zero },
                    { StuElemType.Elem_YNC_or_Pos, StuElemType.Pattern_Zero },
                    { StuElemType.Elem_G, StuElemType.Pattern_Zero },
                    { StuElemType.Elem_YNK_or_ES, StuElemType.Pattern_YNK },
                    { StuElemType.Elem_YNK_Index, StuElemType.Pattern_Dash },
                },
                list_disp_clipboard,
                new StuElemType[] { StuElemType.Elem_ObjType, StuElemType.Elem_YNK_or_ES },
                list_disp_file,
                new StuElemType[0],
                m_TblID_KS_K
            );
            _AddObjInfo(
                StuObjType.Key_Stu_YN_HG,
                m_ImgID_Key_YN_HG,
                m_ImgID_Key_YN_HG,
                m_ImgID_Key_YN_HG,
                StuElemType.Has_YNK_HG,
                StuInfoFlag.HasGrpChar,
                new MyDictionary<StuElemType, StuElemType>
                {
                    { StuElemType.Elem_HG, StuElemType.Pattern_HG },
                    { StuElemType.Elem_YNC_or_Pos, StuElemType.Pattern_Zero },
                    { StuElemType.Elem_G, StuElemType.Pattern_Zero },
                    { StuElemType.Elem_YNK_or_ES, StuElemType.Pattern_YNK },
                    { StuElemType.Elem_YNK_Index, StuElemType.Pattern_Dash },
                },
                list_disp_clipboard,
                new StuElemType[] { StuElemType.Elem_ObjType, StuElemType.Elem_HG, StuElemType.Elem_YNK_or_ES },
                list_disp_file,
                new StuElemType[0],
                m_TblID_KS_K
            );
            // Free keys show ES with its pattern only when some ES kind exists, and as 'X'
            // characters otherwise; the choice follows the counts at the time this runs.
            StuElemType ES;
            if (GetVal_Bool(StuElemType.HasAny_ES))
            {
                ES = StuElemType.Pattern_ES;
            } else
            {
                ES = StuElemType.Pattern_X;
            }
            _AddObjInfo(
                StuObjType.Key_Stu_Free,
                m_ImgID_Key_Free,
                m_ImgID_Key_Free,
                m_ImgID_Key_Free,
                StuElemType.Has_Free,
                StuInfoFlag.HasGrpChar,
                new MyDictionary<StuElemType, StuElemType>
                    {
                        { StuElemType.Elem_HG, StuElemType.Pattern_HG },
                        { StuElemType.Elem_YNC_or_Pos, StuElemType.Pattern_Free },
                        { StuElemType.Elem_G, StuElemType.Pattern_G },
                        { StuElemType.Elem_YNK_or_ES, ES },
                        { StuElemType.Elem_YNK_Index, StuElemType.Pattern_Dash },
                },
                new StuElemType[] { StuElemType.Elem_HG, StuElemType.Elem_YNC_or_Pos },
                new StuElemType[] { StuElemType.Elem_ObjType, StuElemType.Elem_HG, StuElemType.Elem_YNC_or_Pos },
                list_disp_file,
                new StuElemType[] { StuElemType.Elem_ObjType, StuElemType.Elem_G, StuElemType.Elem_YNK_or_ES },
                m_TblID_KS_K
            );
            // Cylinders
            _AddObjInfo(
                StuObjType.Cyl_Stu_YN,
                m_ImgID_Cyl_YN,
                m_ImgID_Cyl_SideA_YN,
                m_ImgID_Cyl_SideB_YN,
                StuElemType.Has_YNC,
                StuInfoFlag.HasGrpChar,
                new MyDictionary<StuElemType, StuElemType>
                {
                        { StuElemType.Elem_HG, StuElemType.Pattern_Zero },
                        { StuElemType.Elem_YNC_or_Pos, StuElemType.Pattern_YNC },
                        { StuElemType.Elem_G, StuElemType.Pattern_Zero },
                        { StuElemType.Elem_YNK_or_ES, StuElemType.Pattern_Zero },
                        { StuElemType.Elem_YNK_Index, StuElemType.Pattern_YNK_Index }
                },
                list_disp_clipboard,
                new StuElemType[] { StuElemType.Elem_ObjType, StuElemType.Elem_YNC_or_Pos },
                list_disp_file,
                new StuElemType[] { StuElemType.Elem_ObjType, StuElemType.Elem_YNK_Index },
                m_TblID_CS_C
            );
            _AddObjInfo(
                StuObjType.Cyl_Stu_YN_HG,
                m_ImgID_Cyl_YN_HG,
                m_ImgID_Cyl_SideA_YN_HG,
                m_ImgID_Cyl_SideB_YN_HG,
                StuElemType.Has_YNC_HG,
                StuInfoFlag.HasGrpChar,
                new MyDictionary<StuElemType, StuElemType>
                {
                    { StuElemType.Elem_HG, StuElemType.Pattern_HG },
                    { StuElemType.Elem_YNC_or_Pos, StuElemType.Pattern_YNC },
                    { StuElemType.Elem_G, StuElemType.Pattern_Zero },
                    { StuElemType.Elem_YNK_or_ES, StuElemType.Pattern_Zero },
                    { StuElemType.Elem_YNK_Index, StuElemType.Pattern_YNK_Index }
                },
                list_disp_clipboard,
                new StuElemType[] { StuElemType.Elem_ObjType, StuElemType.Elem_HG, StuElemType.Elem_YNC_or_Pos },
                list_disp_file,
                new StuElemType[] { StuElemType.Elem_ObjType, StuElemType.Elem_YNK_Index },
                m_TblID_CS_C
            );
            _AddObjInfo(
                StuObjType.Cyl_Stu_ES_GHS,
                m_ImgID_Cyl_ES_GHS,
                m_ImgID_Cyl_SideA_ES_GHS,
                m_ImgID_Cyl_SideB_ES_GHS,
                StuElemType.Has_ES_GHS,
                StuInfoFlag.HasGrpChar,
                new MyDictionary<StuElemType, StuElemType>
                {
                    { StuElemType.Elem_HG, StuElemType.Pattern_Zero },
                    { StuElemType.Elem_YNC_or_Pos, StuElemType.Pattern_Zero },
                    { StuElemType.Elem_G, StuElemType.Pattern_Zero },
                    { StuElemType.Elem_YNK_or_ES, StuElemType.Pattern_ES },
                    { StuElemType.Elem_YNK_Index, StuElemType.Pattern_YNK_Index }
                },
                list_disp_clipboard,
                new StuElemType[] { StuElemType.Elem_ObjType, StuElemType.Elem_YNK_or_ES },
                list_disp_file,
                new StuElemType[] { StuElemType.Elem_ObjType, StuElemType.Elem_YNK_Index },
                m_TblID_CS_C
            );
            _AddObjInfo(
                StuObjType.Cyl_Stu_ES_HG,
                m_ImgID_Cyl_ES_HG,
                m_ImgID_Cyl_SideA_ES_HG,
                m_ImgID_Cyl_SideB_ES_HG,
                StuElemType.Has_ES_HG,
                StuInfoFlag.HasGrpChar,
                new MyDictionary<StuElemType, StuElemType>
                {
                    { StuElemType.Elem_HG, StuElemType.Pattern_HG },
                    { StuElemType.Elem_YNC_or_Pos, StuElemType.Pattern_Zero },
                    { StuElemType.Elem_G, StuElemType.Pattern_Zero },
                    { StuElemType.Elem_YNK_or_ES, StuElemType.Pattern_ES },
                    { StuElemType.Elem_YNK_Index, StuElemType.Pattern_YNK_Index }
                },
                list_disp_clipboard,
                new StuElemType[] { StuElemType.Elem_ObjType, StuElemType.Elem_HG, StuElemType.Elem_YNK_or_ES },
                list_disp_file,
                new StuElemType[] { StuElemType.Elem_ObjType, StuElemType.Elem_YNK_Index },
                m_TblID_CS_C
            );
            _AddObjInfo(
                StuObjType.Cyl_Stu_ES_G,
                m_ImgID_Cyl_ES_G,
                m_ImgID_Cyl_SideA_ES_G,
                m_ImgID_Cyl_SideB_ES_G,
                StuElemType.Has_ES_G,
                StuInfoFlag.HasGrpChar,
                new MyDictionary<StuElemType, StuElemType>
                {
                    { StuElemType.Elem_HG, StuElemType.Pattern_HG },
                    { StuElemType.Elem_YNC_or_Pos, StuElemType.Pattern_Zero },
                    { StuElemType.Elem_G, StuElemType.Pattern_G },
                    { StuElemType.Elem_YNK_or_ES, StuElemType.Pattern_ES },
                    { StuElemType.Elem_YNK_Index, StuElemType.Pattern_YNK_Index }
                },
                list_disp_clipboard,
                new StuElemType[] { StuElemType.Elem_ObjType, StuElemType.Elem_HG, StuElemType.Elem_G, StuElemType.Elem_YNK_or_ES },
                list_disp_file,
                new StuElemType[] { StuElemType.Elem_ObjType, StuElemType.Elem_YNK_Index },
                m_TblID_CS_C
            );
            // Other
            _AddObjInfo(
                StuObjType.Pos,
                MyStu.m_ImgID_KeyMech,
                MyStu.m_ImgID_KeyMech,
                MyStu.m_ImgID_KeyMech,
                StuElemType.Has_Pos,
                0,
                new MyDictionary<StuElemType, StuElemType>
                {
                    { StuElemType.Elem_Pos, StuElemType.Pattern_Pos }
                },
                new StuElemType[] { StuElemType.Elem_Pos },
                new StuElemType[] { StuElemType.Elem_ObjType, StuElemType.Elem_Pos },
                new StuElemType[] { StuElemType.Elem_Pos },
                new StuElemType[0],
                m_TblID_KS_K
            );
            // Position objects are registered twice: once with key images for the key tables and
            // once with cylinder images for the cylinder tables.
            _AddObjInfo(
                StuObjType.Pos,
                MyStu.m_ImgID_CylMech,
                MyStu.m_ImgID_CylMech_sideA,
                MyStu.m_ImgID_CylMech_sideB,
                StuElemType.Has_Pos,
                0,
                new MyDictionary<StuElemType, StuElemType>
                {
                    { StuElemType.Elem_Pos, StuElemType.Pattern_Pos }
                },
                new StuElemType[] { StuElemType.Elem_Pos },
                new StuElemType[] { StuElemType.Elem_ObjType, StuElemType.Elem_Pos },
                new StuElemType[] { StuElemType.Elem_Pos },
                new StuElemType[0],
                m_TblID_CS_C
            );
        }
        #endregion

        #region Analyse
        /// <summary>
        /// Collects errors: YNC below the criteria minimum, G groups without ES under G, and a
        /// total length outside the location range. Given a requested length below the minimum, it
        /// also names the patterns that Alpha_Numeric would shorten. Outside open mode, it adds up
        /// the criteria each element kind uses and checks the sum.
        /// </summary>
        private MyStuAnalyse _DoAnalyse (MyStuCriteria Crit, long Len_Requested) {
            var analyse = new MyStuAnalyse(Type_Sys, Spec_Perm, Crit);
            bool _do_len = Len_Requested > 0;
            if (Cnt_YNC < analyse.m_Criteria.m_Min_Cnt_YNC) {
                analyse.AddErrMsg(StuAnalyseErr.Min_YNC, MyCult.GetStr_Format("{0}: {1} {2}", StrID.Stu_YN_Cyl_GHS, StrID.Minimal, analyse.m_Criteria.m_Min_Cnt_YNC));
            }
            if (Has_G && Cnt_ES_G == 0) {
                analyse.AddErrMsg(StuAnalyseErr.No_ES_G, MyCult.GetStr_Format("{0} {1}: {2} 1", StrID.Stu_ES_Short, StrID.Stu_Under_G, StrID.Minimal));
            }
            if (Len_Total < Location.Len_KeyLink_Mech_Min) {
                analyse.AddErrMsg(StuAnalyseErr.Len, MyCult.GetStr(StrID.Stu_DescToShort));
            } else if (Len_Total > Location.Len_KeyLink_Mech_Max) {
                analyse.AddErrMsg(StuAnalyseErr.Len, MyCult.GetStr(StrID.Stu_DescToLong));
            } else if (_do_len)
            {
                long len_min = CalcLen_Minimum();
                if (Len_Requested < len_min)
                {
                    // len_hg repeats the condition of this branch, so the Len_Increase message is
                    // added whenever the branch runs.
                    bool len_hg = Len_Requested < len_min;
                    // A pattern counts as too long when Alpha_Numeric would need fewer digits: 12
                    // HG groups need 2 digits in Numeric but 1 in base 31.
                    bool len_hg_short = Has_HG && CalcLen_HG(Cnt_HG, Possible_HG, Type_Pattern_HG) > CalcLen_HG(Cnt_HG, Possible_HG, StuPatternType.Alpha_Numeric);
                    bool len_g_short = Has_G && CalcLen_G(Cnt_G, Possible_G, Type_Pattern_G) > CalcLen_G(Cnt_G, Possible_G, StuPatternType.Alpha_Numeric);
                    bool len_es_short;
                    if (HasAny_ES)
                    {
                        var len_es_n1 = CalcLen_YNK_or_ES(Cnt_YNK, PossibleAny_YNK, Cnt_ES_GHS, Possible_ES_GHS, Cnt_ES_HG, Possible_ES_HG, Cnt_ES_G, Possible_ES_G, Type_Pattern_YNK, Type_Pattern_ES);
                        var len_es_n2 = CalcLen_YNK_or_ES(Cnt_YNK, PossibleAny_YNK, Cnt_ES_GHS, Possible_ES_GHS, Cnt_ES_HG, Possible_ES_HG, Cnt_ES_G, Possible_ES_G, Type_Pattern_YNK, StuPatternType.Alpha_Numeric);
                        len_es_short = len_es_n1 > len_es_n2;
                    } else
                    {
                        len_es_short = false;
                    }
                    if (len_hg_short || len_g_short || len_es_short || len_hg) {
                        if (len_hg_short) {
                            analyse.AddErrMsg(StuAnalyseErr.Pattern_HG, MyCult.GetStr_Format("{0}: {1}", StrID.ChgPattern, StrID.Stu_HG_p));
                        }
                        if (len_g_short) {
                            analyse.AddErrMsg(StuAnalyseErr.Pattern_G, MyCult.GetStr_Format("{0}: {1}", StrID.ChgPattern, StrID.Stu_G_p));
                        }
                        if (len_es_short) {
                            analyse.AddErrMsg(StuAnalyseErr.Pattern_ES, MyCult.GetStr_Format("{0}: {1}", StrID.ChgPattern, StrID.Stu_ES_p));
                        }
                        if (len_hg) {
                            analyse.AddErrMsg(StuAnalyseErr.Len_Increase, MyCult.GetStr_Format("{0}: {1}", StrID.Length, StrID.Increase));
                        }
                    } else {
                        analyse.AddErrMsg(StuAnalyseErr.Len, MyCult.GetStr(StrID.Stu_DescToLong));
                    }
                }
            }
            // Criteria are checked only outside open mode.
            analyse.m_Criteria_Check = !IsMode_Open;
            if (analyse.m_Criteria_Check) {
                analyse.SetCriteria_YNC(Has_YNC, Cnt_YNC, Has_YNC_HG, Cnt_YNC_HG);
                if (Has_HG) {
                    analyse.SetCriteria_HG(Has_ES_GHS, Cnt_HG);
                }
                if (Has_G) {
                    analyse.SetCriteria_G(Cnt_G);
                }
                if (HasAny_YNK) {
                    analyse.SetCriteria_YNK(Has_ES_GHS, Cnt_HG, Cnt_YNK);
                }
                if (HasAny_ES) {
                    analyse.SetCriteria_ES(
                        Has_HG, 
                        Has_G, 
                        Has_ES_GHS, Cnt_ES_GHS, 
                        Has_ES_HG, Cnt_ES_HG, 
                        Has_ES_G, Cnt_ES_G);
                }
                // The total used is the sum over YNC, YNK, HG, G and ES; Criteria_OK then decides
                // whether it stays within the maximum named in the message.
                analyse.m_Criteria_Used = analyse.m_Criteria_YNC + analyse.m_Criteria_YNK + analyse.m_Criteria_HG + analyse.m_Criteria_G + analyse.m_Criteria_ES;
                if (!analyse.Criteria_OK) {
                    analyse.AddErrMsg(StuAnalyseErr.Overflow_Criteria, MyCult.GetStr_Format("{0}: {1} {2}", StrID.Stu_Criteria, StrID.Maximal, analyse.m_Criteria.m_Max_Criteria));
                }
            }
            return analyse;
        }
        /// <summary>
        /// Tests the given criteria without changing the stored ones; GetCriteria_Find uses this to
        /// try a candidate.
        /// </summary>
        public MyStuAnalyse DoAnalyse (MyStuCriteria Crit) {
            return _DoAnalyse(Crit, 0);
        }
        public MyStuAnalyse DoAnalyse (long Len_Requested) {
            return _DoAnalyse(Criteria, Len_Requested);
        }
        public MyStuAnalyse DoAnalyse () {
            return _DoAnalyse(Criteria, 0);
        }
        #endregion Analyse

        #region GetVal
        /// <summary>
        /// Slot values are stored as plain decimal numbers.
        /// </summary>
        protected override string ToString_Elem_DB (MyStuObj Obj, StuElemType ElemType) {
            switch (ElemType) {
            case StuElemType.Elem_HG:
            case StuElemType.Elem_YNC_or_Pos:
            case StuElemType.Elem_G:
            case StuElemType.Elem_YNK_or_ES:
            case StuElemType.Elem_YNK_Index:
                return Obj.GetValue_Long(ElemType).ToString();
            }
            return base.ToString_Elem_DB(Obj, ElemType);
        }
        /// <summary>
        /// Placeholder for one slot: '#' for each character of a variable pattern, with a trailing
        /// 'X' for YNK numbers ("##X"), and the fixed character for fixed patterns. It is '?' while
        /// the total length is out of range.
        /// </summary>
        public string ToString_Elem_Disp_Pattern (MyStuElem Elem) {
            var len = GetVal_Long(StuElemType.Len_Total);
            if (len >= Location.Len_KeyLink_Mech_Min && len <= Location.Len_KeyLink_Mech_Max)
            {
                switch (GetVal_Pattern(Elem.m_Pattern))
                {
                case StuPatternType.Fix_Zero:
                    return new string('0', (int)GetVal_Long(Elem.m_Len));
                case StuPatternType.Fix_Dash:
                    return new string('-', (int)GetVal_Long(Elem.m_Len));
                case StuPatternType.Fix_X:
                    return new string('X', (int)GetVal_Long(Elem.m_Len));
                case StuPatternType.Numeric:
                case StuPatternType.Alpha:
                case StuPatternType.Alpha_Numeric:
                case StuPatternType.Alpha_Numeric_Pos:
                case StuPatternType.Alpha_YNK_Index:
                case StuPatternType.Alpha_CupS:
                    return new string('#', (int)GetVal_Long(Elem.m_Len));
                case StuPatternType.Numeric_YNK:
                    string str = new string('#', (int)GetVal_Long(Elem.m_Len));
                    return str.ReplaceAt(str.Length - 1, Char_YNK_NumberExtension);
                default:
                    break;
                }
            }
            return "?";
        }
        /// <summary>
        /// Joins the placeholders of the active slots, with the grouping character between them
        /// when the kind uses one.
        /// </summary>
        public override string Obj_ToString_Disp_Pattern (TblID_Main TblID, StuObjType ObjType) {
            if (m_Dict_Info[TblID].TryGetValue(ObjType, out MyStuObjFix fix))
            {
                StringBuilder sb = new StringBuilder();
                foreach (var elem in GetList_ElemDisp_Active(fix))
                {
                    if (fix.HasGrpChar && sb.Length > 0)
                    {
                        sb.Append(MyStu.Char_Grouping);
                    }
                    sb.Append(ToString_Elem_Disp_Pattern(elem));
                }
                return sb.ToString();
            }
            return "?";
        }
        /// <summary>
        /// Formats a slot with the structure's real pattern, even where the kind registers a zero
        /// or dash pattern. Slots other than the four value slots throw.
        /// </summary>
        public string ToString_Elem_Disp_Virtual (MyStuObj Obj, MyStuElem Elem) {
            StuElemType pattern;
            switch (Elem.m_Type)
            {
            case StuElemType.Elem_HG:
                pattern = StuElemType.Pattern_HG;
                break;
            case StuElemType.Elem_YNC_or_Pos:
                if (Obj.m_Fix.m_Type == StuObjType.Key_Stu_Free) {
                    pattern = StuElemType.Pattern_Free;
                } else
                {
                    pattern = StuElemType.Pattern_YNC;
                }
                break;
            case StuElemType.Elem_G:
                pattern = StuElemType.Pattern_G;
                break;
            case StuElemType.Elem_YNK_or_ES:
                switch (Obj.m_Fix.m_Type)
                {
                case StuObjType.Key_Stu_YN:
                case StuObjType.Key_Stu_YN_HG:
                    pattern = StuElemType.Pattern_YNK;
                    break;
                default:
                    pattern = StuElemType.Pattern_ES;
                    break;
                }
                break;
            default:
                throw new Exception();
            }
            var tmpElem = new MyStuElem(Elem.m_Type, pattern, Elem.m_Len, Elem.m_Has);
            return ToString_Elem_Disp(Obj, tmpElem);
        }
        public string Obj_ToString_Disp_Virtual (MyStuObj Obj) {
            StringBuilder sb = new StringBuilder();
            foreach (var elem in GetList_ElemDisp_Active(Obj.m_Fix))
            {
                if (Obj.m_Fix.HasGrpChar && sb.Length > 0)
                {
                    sb.Append(MyStu.Char_Grouping);
                }
                sb.Append(ToString_Elem_Disp_Virtual(Obj, elem));
            }
            return sb.ToString();
        }
        /// <summary>
        /// Numeric values are zero-padded, with -1 shown as 'X's. YNK numbers get the 'X' suffix
        /// and then padding. Alphabet values are converted to the pattern's base, most significant
        /// digit first.
        /// </summary>
        public override string ToString_Elem_Disp (MyStuObj Obj, MyStuElem Elem) {
            var Pattern = GetVal_Pattern(Elem.m_Pattern);
            switch (Pattern)
            {
            case StuPatternType.Fix_Zero:
                return new string('0', (int)GetVal_Long(Elem.m_Len));
            case StuPatternType.Fix_Dash:
                return new string('-', (int)GetVal_Long(Elem.m_Len));
            case StuPatternType.Fix_X:
                return new string('X', (int)GetVal_Long(Elem.m_Len));
            case StuPatternType.Numeric:
                long _num = Obj.GetValue_Long(Elem.m_Type);
                int _num_len = (int)GetVal_Long(Elem.m_Len);
                if (_num == -1)
                {
                    return new string('X', _num_len);
                }
                return _num.ToString().PadLeft(_num_len, '0');
            case StuPatternType.Numeric_YNK:
                long _num_ynk = Obj.GetValue_Long(Elem.m_Type);
                // 12 with length 3 gives "12X"; a longer result is not cut.
                return (_num_ynk.ToString() + Char_YNK_NumberExtension).PadLeft((int)GetVal_Long(Elem.m_Len), '0');
            case StuPatternType.Alpha:
            case StuPatternType.Alpha_Numeric:
            case StuPatternType.Alpha_Numeric_Pos:
            case StuPatternType.Alpha_YNK_Index:
            case StuPatternType.Alpha_CupS:
                long _alpha = Obj.GetValue_Long(Elem.m_Type);
                int _alpha_len = (int)GetVal_Long(Elem.m_Len);
                if (_alpha == -1) {
                    return new string('X', _alpha_len);
                }
                var dict = m_Dict_Alpha[Pattern];
                long len = _GetBase(Pattern);
                // in
                long _in = _alpha;
                // out
                StringBuilder sb = new StringBuilder();
                // Alpha (base 22), value 25, length 3: 25 % 22 = 3 gives 'C', then (25 - 3) / 22 =
                // 1 gives 'A', so "AC" is padded to "0AC". Value 0 gives "0".
                do {
                    long mod = _in % len;
                    sb.Insert(0, dict.GetValueA((int)mod));
                    // When the remaining value equals the digit just taken, that digit was the
                    // last one.
                    if (_in > mod) {
                        _in = (_in - mod) / len;
                    } else {
                        _in = 0;
                    }
                } while (_in > 0);
                return sb.ToString().PadLeft(_alpha_len, '0');
            default:
                break;
            }
            return base.ToString_Elem_Disp(Obj, Elem);
        }
        /// <summary>
        /// Formats one slot of an object by its type; '?' when the kind does not show that slot.
        /// </summary>
        public string ToString_Elem_Disp (MyStuObj Obj, StuElemType Type) {
            var tmp = GetList_ElemDisp_Active(Obj.m_Fix).FirstOrDefault(x => x.m_Type == Type);
            if (tmp != null) {
                return ToString_Elem_Disp(Obj, tmp);
            }
            return "?";
        }
        /// <summary>
        /// Value that an all-'X' string of the position length would have in the 32-symbol position
        /// alphabet, where 'X' is digit 30. Length 2 gives 30 + 30 * 32 = 990.
        /// </summary>
        public long GetOpensNoneValue () {
            if (_InvalidePosValue_OpensNone == 0)
            {
                // The position length at the first call is what gets cached; a result of 0 is
                // computed again on the next call.
                long Len = GetVal_Long(StuElemType.Len_YNC_or_Pos);
                var pattern = StuPatternType.Alpha_Numeric_Pos;
                var dict = m_Dict_Alpha[pattern];
                long InValue = 0;
                long _base = _GetBase(pattern);
                // must be positive:
                long posibble = 1;
                if (!dict.TryGetValueB('X', out int _val)) {
                    throw new Exception();
                }
                // The loop counter only sets how many digits are added; overflowing a long throws.
                for (long i = Len - 1; i >= 0; i--) {
                    try
                    {
                        InValue = checked(InValue + (_val * posibble));
                        // für nächste 'Stelle'
                        posibble = checked(posibble * _base);
                    }
                    catch
                    {
                        throw new Exception();
                    }
                }
                _InvalidePosValue_OpensNone = InValue;
            }
            return _InvalidePosValue_OpensNone;
        }
        /// <summary>
        /// All slots that the kind lists for its table and whose Has flag is set.
        /// </summary>
        public MyList<MyStuElem> GetList_ElemDisp_All (MyStuObjFix ObjFix) {
            MyList<MyStuElem> list = new MyList<MyStuElem>();
            foreach (StuElemType et in ObjFix.GetList_Disp(ObjFix.m_TblID))
            {
                if (TryGet_Elem(ObjFix, et, out MyStuElem Elem) && GetVal_Bool(Elem.m_Has))
                {
                    list.Add(Elem);
                }
            }
            return list;
        }
        /// <summary>
        /// Formats a single value by building a throwaway object of the given kind.
        /// </summary>
        public string ToString_Elem_Disp (TblID_Main TblID, StuObjType ObjType, StuElemType ElemType, long Value) {
            if (m_Dict_Info[TblID].TryGetValue(ObjType, out MyStuObjFix fix) && TryGet_Elem(fix, ElemType, out MyStuElem elem))
            {
                var obj = fix.NewObj(ElemType, Value);
                return ToString_Elem_Disp(obj, elem);
            }
            return "?";
        }
        /// <summary>
        /// HG and G numbers are formatted through the suiting entries for ES_HG and ES_G cylinders,
        /// which carry the HG and G patterns.
        /// </summary>
        public string ToString_Elem_Disp_HG (long HG) {
            return ToString_Elem_Disp(TblID_Main.CylSuiting, StuObjType.Cyl_Stu_ES_HG, StuElemType.Elem_HG, HG);
        }
        public string ToString_Elem_Disp_G (long G) {
            return ToString_Elem_Disp(TblID_Main.CylSuiting, StuObjType.Cyl_Stu_ES_G, StuElemType.Elem_G, G);
        }
        /// <summary>
        /// Empty without HG groups. -1 and 0 show as 'X's with the virtual label; otherwise the
        /// number is followed by the description stored under (hg, 0).
        /// </summary>
        public string GetDescHG (long hg) {
            if (!Has_HG)
            {
                return string.Empty;
            }
            if (hg == -1 || hg == 0)
            {
                var str_x = new string('X', (int)Len_HG);
                var str_dummy = MyCult.GetStr(StrID.Stu_Virtual);
                return string.Format("{0}: {1}",
                    str_x,
                    str_dummy);
            }
            string hgstr = ToString_Elem_Disp_HG(hg);
            var desc = Desc.Get(Tuple.Create<int, int>((int)hg, 0));
            if (string.IsNullOrEmpty(desc))
            {
                return hgstr;
            } else
            {
                return string.Format("{0}: {1}",
                            hgstr,
                            desc);
            }
        }
        /// <summary>
        /// G descriptions are looked up under HG 1, the same key the KWD parser uses for G entries
        /// without HG.
        /// </summary>
        public string GetDescG (long g) {
            if (!Has_G)
            {
                return string.Empty;
            }
            if (g == -1 || g == 0)
            {
                var str_dummy = MyCult.GetStr(StrID.Stu_Virtual);
                return string.Format("{0}: {1}",
                    ToString_Elem_Disp_G(g),
                    str_dummy);
            }
            string gstr = ToString_Elem_Disp_G(g);
            var desc = Desc.Get(Tuple.Create<int, int>(1, (int)g));
            if (string.IsNullOrEmpty(desc))
            {
                return gstr;
            } else
            {
                return string.Format("{0}: {1}",
                            gstr,
                            desc);
            }
        }
        /// <summary>
        /// The do-while counts at least one digit, so a count of 0 has length 1 here; _CalcLen
        /// returns 0 for it before calling this. 100 in base 10 passes 100, 10 and 1, giving 3.
        /// </summary>
        private static long _DigitCount (long Cnt, long Base) {
            long len = 0;
            do {
                len++;
                Cnt /= Base;
            } while (Cnt > 0);
            return len;
        }
        /// <summary>
        /// Numeric bases are 10, alphabet bases are the alphabet size, and any other pattern
        /// throws.
        /// </summary>
        private static long _GetBase (StuPatternType Pattern) {
            switch (Pattern)
            {
            case StuPatternType.Numeric:
            case StuPatternType.Numeric_YNK:
                return 10;
            case StuPatternType.Alpha:
            case StuPatternType.Alpha_Numeric:
            case StuPatternType.Alpha_Numeric_Pos:
            case StuPatternType.Alpha_YNK_Index:
            case StuPatternType.Alpha_CupS:
                return m_Dict_Alpha[Pattern].Count;
            default:
                throw new Exception();
            }
        }
        /// <summary>
        /// Instance form that reads count and possibility through the GetVal_ methods. The YNK
        /// count gets one extra character for its 'X'.
        /// </summary>
        private long _CalcLen (StuElemType ElemType_Cnt, StuPatternType Pattern, StuElemType ElemType_Possible) {
            if (ElemType_Possible != StuElemType.None && !GetVal_Bool(ElemType_Possible))
            {
                return 0;
            }
            long Cnt = GetVal_Long(ElemType_Cnt);
            if (Cnt == 0)
            {
                return 0;
            }
            var _base = _GetBase(Pattern);
            var _int = _DigitCount(Cnt, _base);
            if (ElemType_Cnt == StuElemType.Cnt_YNK)
            {
                return _int + 1;
            }
            return _int;
        }
        private long _CalcLen (StuElemType ElemType_Cnt, StuElemType ElemType_Pattern, StuElemType ElemType_Possible) {
            return _CalcLen(ElemType_Cnt, GetVal_Pattern(ElemType_Pattern), ElemType_Possible);
        }
        private long _CalcLen (StuElemType ElemType_Cnt, StuElemType ElemType_Pattern) {
            return _CalcLen(ElemType_Cnt, ElemType_Pattern, StuElemType.None);
        }
        /// <summary>
        /// The element type must carry the Type_Long flag or this throws; dispatch is by class
        /// (stored, fixed or calculated). The position length is fixed at 20. Unhandled types give
        /// 0 after the debug box.
        /// </summary>
        public override long GetVal_Long (StuElemType ElemType) {
            if ((ElemType & StuElemType.Type_Long) != StuElemType.Type_Long) {
                throw new Exception();
            }
            switch (ElemType & StuElemType.Class_Mask) {
            case StuElemType.Class_DB:
                switch (ElemType) {
                case StuElemType.Cnt_HG:
                    return Cnt_HG;
                case StuElemType.Cnt_G:
                    return Cnt_G;
                case StuElemType.Cnt_ES_GHS:
                    return Cnt_ES_GHS;
                case StuElemType.Cnt_ES_HG:
                    return Cnt_ES_HG;
                case StuElemType.Cnt_ES_G:
                    return Cnt_ES_G;
                case StuElemType.Cnt_YNK:
                    return Cnt_YNK;
                case StuElemType.Cnt_YNC:
                    return Cnt_YNC;
                case StuElemType.Cnt_YNC_HG:
                    return Cnt_YNC_HG;
                }
                break;
            case StuElemType.Class_Fix:
                switch (ElemType) {
                case StuElemType.Len_Pos:
                    return 20;
                }
                break;
            case StuElemType.Class_Calc:
                switch (ElemType) {
                case StuElemType.Cnt_Free:
                    return Cnt_Free;
                case StuElemType.Cnt_YNK_Index:
                    return Cnt_YNK_Index;
                case StuElemType.Len_HG:
                    return Len_HG;
                case StuElemType.Len_G:
                    return Len_G;
                case StuElemType.Len_YNK_Index:
                    return Len_YNK_Index;
                case StuElemType.Len_YNK_or_ES:
                    return Len_YNK_or_ES;
                case StuElemType.Len_YNC_or_Pos:
                    return Len_YNC_or_Pos;
                case StuElemType.Len_Total:
                    return Len_Total;
                }
                break;
            }
            MyEnvironment.ShowDebugMsgBox();
            return 0;
        }
        /// <summary>
        /// The stored patterns are HG, G and ES, and fixed ones map directly. Unhandled types
        /// return Unknown after the debug box.
        /// </summary>
        public override StuPatternType GetVal_Pattern (StuElemType ElemType) {
            if ((ElemType & StuElemType.Type_Enum_Pattern) != StuElemType.Type_Enum_Pattern) {
                throw new Exception();
            }
            switch (ElemType & StuElemType.Class_Mask) {
            case StuElemType.Class_DB:
                switch (ElemType) {
                case StuElemType.Pattern_HG:
                    return Type_Pattern_HG;
                case StuElemType.Pattern_G:
                    return Type_Pattern_G;
                case StuElemType.Pattern_ES:
                    return Type_Pattern_ES;
                }
                break;
            case StuElemType.Class_Fix:
                switch (ElemType) {
                case StuElemType.Pattern_Zero:
                    return StuPatternType.Fix_Zero;
                case StuElemType.Pattern_Dash:
                    return StuPatternType.Fix_Dash;
                case StuElemType.Pattern_X:
                    return StuPatternType.Fix_X;
                case StuElemType.Pattern_Free:
                    return Type_Pattern_Free;
                case StuElemType.Pattern_Pos:
                    return StuPatternType.Pos;
                case StuElemType.Pattern_YNC:
                    return StuPatternType.Numeric;
                case StuElemType.Pattern_YNK_Index:
                    return StuPatternType.Alpha_YNK_Index;
                case StuElemType.Pattern_YNK:
                    return StuPatternType.Numeric_YNK;
                }
                break;
            }
            MyEnvironment.ShowDebugMsgBox();
            return StuPatternType.Unknown;
        }
        /// <summary>
        /// Special permission reads false where the subclass cannot have it.
        /// </summary>
        public override bool GetVal_Bool (StuElemType ElemType) {
            if ((ElemType & StuElemType.Type_Bool) != StuElemType.Type_Bool) {
                throw new Exception();
            }
            switch (ElemType & StuElemType.Class_Mask) {
            case StuElemType.Class_DB:
                switch (ElemType) {
                case StuElemType.SpecPerm:
                    return Spec_Perm && Possible_SpecPerm;
                }
                break;
            case StuElemType.Class_Fix:
                switch (ElemType) {
                case StuElemType.Has_GHS:
                case StuElemType.Has_YNC_or_Pos:
                case StuElemType.Has_YNK_or_ES:
                case StuElemType.Has_Free:
                case StuElemType.Has_Pos:
                    return true;
                case StuElemType.Possible_SpecPerm:
                    return Possible_SpecPerm;
                case StuElemType.Possible_G:
                    return Possible_G;
                }
                break;
            case StuElemType.Class_Calc:
                switch (ElemType) {
                case StuElemType.Possible_ES_GHS:
                    return Possible_ES_GHS;
                case StuElemType.Possible_ES_HG:
                    return Possible_ES_HG;
                case StuElemType.Possible_ES_G:
                    return Possible_ES_G;
                case StuElemType.Has_ES_GHS:
                    return Has_ES_GHS;
                case StuElemType.Has_ES_HG:
                    return Has_ES_HG;
                case StuElemType.Has_ES_G:
                    return Has_ES_G;
                case StuElemType.Possible_YNC_HG:
                    return Possible_YNC_HG;
                case StuElemType.Possible_YNK_HG:
                    return Possible_YNK_HG;
                case StuElemType.Has_YNC_HG:
                    return Has_YNC_HG;
                case StuElemType.Has_YNK_HG:
                    return Has_YNK_HG;
                case StuElemType.Has_YNC:
                    return Has_YNC;
                case StuElemType.Has_YNK:
                    return Has_YNK;
                case StuElemType.Has_HG:
                    return Has_HG;
                case StuElemType.Has_G:
                    return Has_G;
                case StuElemType.Has_YNK_Index:
                    return Has_YNK_Index;
                case StuElemType.HasAny_YNK:
                    return HasAny_YNK;
                case StuElemType.HasAny_ES:
                    return HasAny_ES;
                }
                break;
            }
            MyEnvironment.ShowDebugMsgBox();
            return false;
        }
        /// <summary>
        /// Only special permission can be set as a bool.
        /// </summary>
        public override bool SetVal_Bool (StuElemType ElemType, bool Val) {
            if ((ElemType & StuElemType.Type_Mask) == StuElemType.Type_Bool) {
                switch (ElemType) {
                case StuElemType.SpecPerm:
                    Spec_Perm = Val;
                    return true;
                }
            }
            MyEnvironment.ShowDebugMsgBox();
            return false;
        }
        /// <summary>
        /// Only the eight stored counts can be set. Slot lengths are not recomputed here.
        /// </summary>
        public override bool SetVal_Long (StuElemType ElemType, long Val) {
            if ((ElemType & StuElemType.Type_Mask) == StuElemType.Type_Long) {
                switch (ElemType) {
                case StuElemType.Cnt_HG:
                    Cnt_HG = Val;
                    return true;
                case StuElemType.Cnt_G:
                    Cnt_G = Val;
                    return true;
                case StuElemType.Cnt_YNC:
                    Cnt_YNC = Val;
                    return true;
                case StuElemType.Cnt_YNC_HG:
                    Cnt_YNC_HG = Val;
                    return true;
                case StuElemType.Cnt_YNK:
                    Cnt_YNK = Val;
                    return true;
                case StuElemType.Cnt_ES_GHS:
                    Cnt_ES_GHS = Val;
                    return true;
                case StuElemType.Cnt_ES_HG:
                    Cnt_ES_HG = Val;
                    return true;
                case StuElemType.Cnt_ES_G:
                    Cnt_ES_G = Val;
                    return true;
                }
            }
            MyEnvironment.ShowDebugMsgBox();
            return false;
        }
        /// <summary>
        /// Only the HG, G and ES patterns can be set.
        /// </summary>
        public override bool SetVal_Pattern (StuElemType ElemType, StuPatternType Val) {
            if ((ElemType & StuElemType.Type_Mask) == StuElemType.Type_Enum_Pattern) {
                switch (ElemType) {
                case StuElemType.Pattern_HG:
                    Type_Pattern_HG = Val;
                    return true;
                case StuElemType.Pattern_G:
                    Type_Pattern_G = Val;
                    return true;
                case StuElemType.Pattern_ES:
                    Type_Pattern_ES = Val;
                    return true;
                }
            }
            MyEnvironment.ShowDebugMsgBox();
            return false;
        }
        /// <summary>
        /// Parses stored slot values back as decimal longs, matching ToString_Elem_DB.
        /// </summary>
        public override bool Try_ParseElem_FromDB (MyStuObj Obj, StuElemType ElemType, string s) {
            switch (ElemType) {
            case StuElemType.Elem_HG:
            case StuElemType.Elem_YNC_or_Pos:
            case StuElemType.Elem_G:
            case StuElemType.Elem_YNK_or_ES:
            case StuElemType.Elem_YNK_Index:
                if (long.TryParse(s, out long val)) {
                    Obj.SetValue(ElemType, val);
                    return true;
                } else {
                    return false;
                }
            }
            return base.Try_ParseElem_FromDB(Obj, ElemType, s);
        }
        /// <summary>
        /// Parses display text into a new object. Without errors, the finished object is then
        /// checked with IsValid_Obj.
        /// </summary>
        public StuValidCode TryNewObj_FromDisp (MyStuObjFix ObjFix, string s, out MyStuObj Obj, MyList<Tuple<MyStuElem, StuValidCode, string>> List_Result) {
            Obj = null;
            var Elems = GetList_ElemDisp_Active(ObjFix);
            MyList<string> Substrs;
            if (ObjFix.HasGrpChar) {
                // Text is split at the grouping character and upper-cased, so lower-case letters
                // and 'x' parse too. Leading zeros are removed: "007" becomes "7", and "000"
                // becomes "0".
                Substrs = new MyList<string>(s.Trim().ToUpper().Split(MyStu.Char_Grouping_AsArray, StringSplitOptions.RemoveEmptyEntries));
                for (int i = 0; i < Substrs.Count; i++) {
                    Substrs[i] = Substrs[i].TrimStart('0');
                    if (Substrs[i].Length == 0) {
                        Substrs[i] = "0";
                    }
                    // "12x" and "12" both become "12X".
                    if (i < Elems.Count && Elems[i].m_Pattern == StuElemType.Pattern_YNK) {
                        Substrs[i] = Substrs[i].TrimEnd(MyStu_YN.Char_YNK_NumberExtension) + MyStu_YN.Char_YNK_NumberExtension;
                    }
                }
                // A missing last part is filled with '-' when that slot is a dash.
                if (Substrs.Count == Elems.Count - 1 && Elems.Last().m_Pattern == StuElemType.Pattern_Dash) {
                    Substrs.Add(MyStu_YN.Char_Dash.ToString());
                }
            } else {
                Substrs = new MyList<string>(s);
            }
            Obj = ObjFix.NewObj();
            bool hasErr = false;
            StuValidCode ret = StuValidCode.Err_Unknown;
            for (int i = 0; i < Elems.Count; i++) {
                var elem = Elems[i];
                // Missing parts parse as "?", which none of the patterns handled here accept.
                // List_Result gets the normalized text for good parts and the placeholder for bad
                // ones.
                string substr = i < Substrs.Count ? Substrs[i] : "?";
                var lerr = Try_ParseElem_FromDisp(Obj, elem, substr);
                if (lerr != StuValidCode.OK && !hasErr) {
                    hasErr = true;
                    ret = lerr;
                }
                if (List_Result != null) {
                    if (lerr == StuValidCode.OK) {
                        substr = ToString_Elem_Disp(Obj, elem);
                    } else {
                        substr = ToString_Elem_Disp_Pattern(elem);
                    }
                    List_Result.Add(new Tuple<MyStuElem, StuValidCode, string>(elem, lerr, substr));
                }
            }
            if (!hasErr) {
                ret = IsValid_Obj(Obj);
            }
            return ret;
        }
        /// <summary>
        /// Fixed patterns only check the first character. Free keys accept all-'X' as -1, and an ES
        /// value on a structure without ES must be -1.
        /// </summary>
        public override StuValidCode Try_ParseElem_FromDisp (MyStuObj Obj, MyStuElem Elem, string s) {
            var Pattern = GetVal_Pattern(Elem.m_Pattern);
            switch (Pattern) {
            case StuPatternType.Fix_Zero:
                if (s.Length > 0 && s[0] == '0') {
                    return StuValidCode.OK;
                } else {
                    return StuValidCode.Err_Parse;
                }
            case StuPatternType.Fix_Dash:
                if (s.Length > 0 && s[0] == '-') {
                    return StuValidCode.OK;
                } else {
                    return StuValidCode.Err_Parse;
                }
            case StuPatternType.Fix_X:
                if (s.Length > 0 && s[0] == 'X') {
                    return StuValidCode.OK;
                } else {
                    return StuValidCode.Err_Parse;
                }
            case StuPatternType.Numeric_YNK:
                // At least one digit must precede the 'X'; "12X" gives 12.
                if (s.Length >= 2 && s.Last() == 'X' && long.TryParse(s.Substring(0, s.Length - 1), out long _num_ynk))
                {
                    Obj.SetValue(Elem.m_Type, _num_ynk);
                    return StuValidCode.OK;
                }
                return StuValidCode.Err_Parse;
            case StuPatternType.Numeric:
                if (s.Length == 0) {
                    return StuValidCode.Err_Parse;
                }
                long _num;
                if (Obj.m_Fix.m_Type == StuObjType.Key_Stu_Free && s.All(c => c == 'X')) {
                    // alle offen
                    _num = -1;
                } else if (!long.TryParse(s.ToString(), out _num)) {
                    return StuValidCode.Err_Parse;
                }
                if (Elem.m_Type == StuElemType.Elem_YNK_or_ES && !GetVal_Bool(StuElemType.HasAny_ES) && _num != -1) {
                    return StuValidCode.Err_Parse;
                }
                Obj.SetValue(Elem.m_Type, _num);
                return StuValidCode.OK;
            case StuPatternType.Alpha:
            case StuPatternType.Alpha_Numeric:
            case StuPatternType.Alpha_Numeric_Pos:
            case StuPatternType.Alpha_YNK_Index:
            case StuPatternType.Alpha_CupS:
                if (s.Length == 0) {
                    return StuValidCode.Err_Parse;
                }
                long _alpha;
                if (Obj.m_Fix.m_Type == StuObjType.Key_Stu_Free && s.All(c => c == 'X')) {
                    // alle offen
                    _alpha = -1;
                } else {
                    _alpha = 0;
                    var dict = m_Dict_Alpha[Pattern];
                    long len = _GetBase(Pattern);
                    long posibble = 1;
                    // Reads right to left, multiplying the place value by the base each step: "AC"
                    // in Alpha gives 3 + 1 * 22 = 25. Unknown characters and long overflow count
                    // as parse errors.
                    for (int i = s.Length - 1; i >= 0; i--) {
                        if (!dict.TryGetValueB(s[i], out int _val)) {
                            return StuValidCode.Err_Parse;
                        }
                        try
                        {
                            _alpha = checked(_alpha + (_val * posibble));
                            posibble = checked(posibble * len);
                        }
                        catch
                        {
                            return StuValidCode.Err_Parse;
                        }
                    }
                }
                Obj.SetValue(Elem.m_Type, _alpha);
                return StuValidCode.OK;
            }
            return base.Try_ParseElem_FromDisp(Obj, Elem, s);
        }
        /// <summary>
        /// Range helpers return Err_OutOfRange_Value or OK.
        /// </summary>
        private StuValidCode _CheckRange (long Min, long Max, long Value) {
            if (Value < Min || Value > Max) {
                return StuValidCode.Err_OutOfRange_Value;
            } else {
                return StuValidCode.OK;
            }
        }
        private StuValidCode _CheckRange_Exclude (long Min, long Max, long Value, long Exclude) {
            if (Value < Min || Value > Max || Value == Exclude) {
                return StuValidCode.Err_OutOfRange_Value;
            } else {
                return StuValidCode.OK;
            }
        }
        /// <summary>
        /// Include1 and Include2 pass even outside the range; free-key ES uses -1 and 0 here.
        /// </summary>
        private StuValidCode _CheckRange_Include (long Min, long Max, long Value, long Include1, long Include2) {
            if (Value != Include1 && Value != Include2) {
                if (Value < Min || Value > Max) {
                    return StuValidCode.Err_OutOfRange_Value;
                }
            }
            return StuValidCode.OK;
        }
        /// <summary>
        /// Stops at the first element that fails.
        /// </summary>
        public StuValidCode IsValid_Elem (MyStuObj Obj, params StuElemType[] eta) {
            foreach (StuElemType et in eta) {
                var ret = IsValid_Elem(Obj.m_Fix, et, Obj.GetValue_Long(et));
                if (ret != StuValidCode.OK) {
                    return ret;
                }
            }
            return StuValidCode.OK;
        }
        public StuValidCode IsValid_Elem (MyStuObj Obj, StuElemType et, out long Value) {
            Value = Obj.GetValue_Long(et);
            return IsValid_Elem(Obj.m_Fix, et, Value);
        }
        /// <summary>
        /// The element must exist for the kind and be enabled. Ranges are 1..count for group and
        /// number values and 0..count - 1 for the YNK index (0..7 for 3 YNK numbers); free keys
        /// allow -1..count. Combinations not listed give Err_Unknown.
        /// </summary>
        public StuValidCode IsValid_Elem (MyStuObjFix ObjFix, StuElemType ElemType, long Value) {
            if (!TryGet_Elem(ObjFix, ElemType, out MyStuElem Elem))
            {
                return StuValidCode.Err_Unknown;
            }
            if (!GetVal_Bool(Elem.m_Has))
            {
                return StuValidCode.Err_Unknown;
            }
            switch (ObjFix.m_Type)
            {
            case StuObjType.Key_Stu_YN:
                switch (Elem.m_Type)
                {
                case StuElemType.Elem_YNK_or_ES:
                    return _CheckRange(1, GetVal_Long(StuElemType.Cnt_YNK), Value);
                }
                break;
            case StuObjType.Key_Stu_YN_HG:
                switch (Elem.m_Type)
                {
                case StuElemType.Elem_HG:
                    return _CheckRange(1, GetVal_Long(StuElemType.Cnt_HG), Value);
                case StuElemType.Elem_YNK_or_ES:
                    return _CheckRange(1, GetVal_Long(StuElemType.Cnt_YNK), Value);
                }
                break;
            case StuObjType.Key_Stu_Free:
                switch (Elem.m_Type)
                {
                case StuElemType.Elem_HG:
                    return _CheckRange(-1, GetVal_Long(StuElemType.Cnt_HG), Value); // Alle offen
                case StuElemType.Elem_YNC_or_Pos:
                    // The numeric value of an all-'X' position is excluded; all-'X' input parses
                    // to -1 instead.
                    return _CheckRange_Exclude(-1, GetVal_Long(StuElemType.Cnt_Free), Value, GetOpensNoneValue()); // Alle offen, Invalider Wert
                case StuElemType.Elem_G:
                    return _CheckRange(-1, GetVal_Long(StuElemType.Cnt_G), Value); // Alle offen
                case StuElemType.Elem_YNK_or_ES:
                    // The free-key ES bound is the largest count among the ES kinds present;
                    // IsValid_Obj applies the finer bound for each kind.
                    if (GetVal_Bool(StuElemType.HasAny_ES))
                    {
                        long max = 0;
                        if (GetVal_Bool(StuElemType.Has_ES_GHS))
                        {
                            max = Math.Max(max, GetVal_Long(StuElemType.Cnt_ES_GHS));
                        }
                        if (GetVal_Bool(StuElemType.Has_ES_HG))
                        {
                            max = Math.Max(max, GetVal_Long(StuElemType.Cnt_ES_HG));
                        }
                        if (GetVal_Bool(StuElemType.Has_ES_G))
                        {
                            max = Math.Max(max, GetVal_Long(StuElemType.Cnt_ES_G));
                        }
                        return _CheckRange_Include(1, max, Value, -1, 0); // Alle offen, als Wert "ungekerbt"
                    }
                    break;
                }
                break;
            case StuObjType.Cyl_Stu_YN:
                switch (Elem.m_Type)
                {
                case StuElemType.Elem_YNC_or_Pos:
                    return _CheckRange(1, GetVal_Long(StuElemType.Cnt_YNC), Value);
                case StuElemType.Elem_YNK_Index:
                    return _CheckRange(0, GetVal_Long(StuElemType.Cnt_YNK_Index) - 1, Value);
                }
                break;
            case StuObjType.Cyl_Stu_YN_HG:
                switch (Elem.m_Type) {
                case StuElemType.Elem_HG:
                    return _CheckRange(1, GetVal_Long(StuElemType.Cnt_HG), Value);
                case StuElemType.Elem_YNC_or_Pos:
                    return _CheckRange(1, GetVal_Long(StuElemType.Cnt_YNC_HG), Value);
                case StuElemType.Elem_YNK_Index:
                    return _CheckRange(0, GetVal_Long(StuElemType.Cnt_YNK_Index) - 1, Value);
                }
                break;
            case StuObjType.Cyl_Stu_ES_GHS:
                switch (Elem.m_Type)
                {
                case StuElemType.Elem_YNK_or_ES:
                    return _CheckRange(1, GetVal_Long(StuElemType.Cnt_ES_GHS), Value);
                case StuElemType.Elem_YNK_Index:
                    return _CheckRange(0, GetVal_Long(StuElemType.Cnt_YNK_Index) - 1, Value);
                }
                break;
            case StuObjType.Cyl_Stu_ES_HG:
                switch (Elem.m_Type)
                {
                case StuElemType.Elem_HG:
                    return _CheckRange(1, GetVal_Long(StuElemType.Cnt_HG), Value);
                case StuElemType.Elem_YNK_or_ES:
                    return _CheckRange(1, GetVal_Long(StuElemType.Cnt_ES_HG), Value);
                case StuElemType.Elem_YNK_Index:
                    return _CheckRange(0, GetVal_Long(StuElemType.Cnt_YNK_Index) - 1, Value);
                }
                break;
            case StuObjType.Cyl_Stu_ES_G:
                switch (Elem.m_Type)
                {
                case StuElemType.Elem_HG:
                    return _CheckRange(1, GetVal_Long(StuElemType.Cnt_HG), Value);
                case StuElemType.Elem_G:
                    return _CheckRange(1, GetVal_Long(StuElemType.Cnt_G), Value);
                case StuElemType.Elem_YNK_or_ES:
                    return _CheckRange(1, GetVal_Long(StuElemType.Cnt_ES_G), Value);
                case StuElemType.Elem_YNK_Index:
                    return _CheckRange(0, GetVal_Long(StuElemType.Cnt_YNK_Index) - 1, Value);
                }
                break;
            }
            return StuValidCode.Err_Unknown;
        }
        #endregion IsValid
    }
}
