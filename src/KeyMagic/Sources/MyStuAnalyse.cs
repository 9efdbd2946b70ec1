/*
 * Checks one entry against the per-mode limits of a MyStuCriteria: it turns element counts into
 * criteria values and records any over-limit case as an error message keyed by StuAnalyseErr.
 * Callers pass counts to the SetCriteria_* methods. Each method resets its own field to 0, looks
 * the count up in the MyStuCriteria tables, and either stores the value or records an error. The
 * recorded errors then drive HasAnyError, OnError and BuildMsg. BuildMsg picks a recommendation or
 * an authorization header and lists the recorded messages beneath it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CommonClasses;
using KeyMagic.Sources.Article;


namespace KeyMagic.Sources
{
    /// <summary>
    /// Authorization code analyse
    /// </summary>
    public class MyStuAnalyse
    {
        /// <summary>
        /// Holds error messages keyed by error kind. A non-empty collection is what HasAnyError and
        /// BuildMsg treat as a failed analysis.
        /// </summary>
        MySortedDictionary<StuAnalyseErr, string> Dict = new MySortedDictionary<StuAnalyseErr, string>();

        /// <summary>
        /// These are the criteria values produced by the SetCriteria_* methods. Each is 0 until its
        /// setter runs, and stays 0 when that setter records an overflow.
        /// </summary>
        public long m_Criteria_HG;
        public long m_Criteria_G;
        public long m_Criteria_YNC;
        public long m_Criteria_YNK;
        public long m_Criteria_ES;
        /// <summary>
        /// Criteria_OK compares this against m_Max_Criteria. The constructor starts it at 0.
        /// </summary>
        public long m_Criteria_Used;

        /// <summary>
        /// Holds the limit tables and caps for one mode. Every lookup below goes through
        /// m_Criteria.m_Mode.
        /// </summary>
        public MyStuCriteria m_Criteria;
        public bool m_Criteria_Check;

        /// <summary>
        /// m_Spec_Perm and m_Type_Sys only affect BuildMsg, which adds the extra-charge line and
        /// the system's article list when m_Spec_Perm is set.
        /// </summary>
        bool m_Spec_Perm;
        SystemType m_Type_Sys;
        
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="Type_Sys"></param>
        /// <param name="Spec_Perm"></param>
        /// <param name="Criteria"></param>
        public MyStuAnalyse(SystemType Type_Sys, bool Spec_Perm, MyStuCriteria Criteria)
        {
            m_Type_Sys = Type_Sys;
            m_Spec_Perm = Spec_Perm;
            m_Criteria = Criteria;
            m_Criteria_HG = m_Criteria_G = m_Criteria_YNC = m_Criteria_YNK = m_Criteria_ES = m_Criteria_Used = 0;
            m_Criteria_Check = false;
        }
        public bool Criteria_OK
        {
            // True while the used amount does not exceed the maximum. For example, with a maximum
            // of 11, a used amount of 11 still passes and 12 fails.
            get { return (m_Criteria.m_Max_Criteria - m_Criteria_Used) >= 0; }
        }
        public bool HasAnyError
        {
            get { return Dict.p_Count > 0; }
        }
        /// <summary>
        /// Returns true as soon as any of the listed kinds has a recorded message. An empty
        /// argument list gives false.
        /// </summary>
        public bool OnError(params StuAnalyseErr[] ea)
        {
            foreach (StuAnalyseErr Err in ea)
            {
                if (Dict.ContainesKey(Err))
                {
                    return true;
                }
            }
            return false;
        }
        public void AddErrMsg(StuAnalyseErr Err, string s)
        {
            Dict.Add(Err, s);
        }
        /// <summary>
        /// The YNC value is the count raised to the mode's minimum, or the minimum alone when
        /// Has_YNC is false. The YNC_HG count is added when it is present and in range.
        /// Symelor_Penta example: counts 3 and 2 give Math.Max(3, 6) + 2 = 8. An over-limit YNC
        /// count leaves the base at 0, but a valid YNC_HG count is still added to it.
        /// </summary>
        public void SetCriteria_YNC(bool Has_YNC, long Cnt_YNC, bool Has_YNC_HG, long Cnt_YNC_HG)
        {
            m_Criteria_YNC = 0;
            if (Has_YNC)
            {
                if (Cnt_YNC > m_Criteria.m_Max_Cnt_YNC)
                {
                    AddErrMsg(StuAnalyseErr.Overflow_YNC, MyCult.GetStr_Format("{0}: {1} {2}", StrID.Stu_YN_Cyl_GHS, StrID.Maximal, m_Criteria.m_Max_Cnt_YNC));
                }
                else
                {
                    m_Criteria_YNC = Math.Max(Cnt_YNC, m_Criteria.m_Min_Criteria_YNC);
                }
            }
            else
            {
                m_Criteria_YNC = m_Criteria.m_Min_Criteria_YNC;
            }
            if (Has_YNC_HG)
            {
                if (Cnt_YNC_HG > m_Criteria.m_Max_Cnt_YNC_HG)
                {
                    AddErrMsg(StuAnalyseErr.Overflow_YNC_HG, MyCult.GetStr_Format("{0} {1}: {2} {3}", StrID.Stu_YN_Cyl, StrID.Stu_Under_HG, StrID.Maximal, m_Criteria.m_Max_Cnt_YNC_HG));
                }
                else
                {
                    m_Criteria_YNC += Cnt_YNC_HG;
                }
            }
        }
        /// <summary>
        /// HG/YNKのPrivilege認証値の計算
        /// NULL: HG=0 YNK=0
        /// HG=0 YNK=0
        /// HG>0 YNK=0
        /// HG>0 YNK>0
        /// </summary>
        /// <param name="Has_ES_GHS"></param>
        /// <param name="Cnt_HG"></param>
        /// <returns></returns>
        long Find_HG_Criteria(bool Has_ES_GHS, long Cnt_HG)
        {
            var HG_AND_YNK_Criteria_Last = MyStuCriteria.GetArray_HG_AND_YNK(m_Criteria.m_Mode).LastOrDefault
                        (
                            x => Cnt_HG <= ((Has_ES_GHS) ? x.Item1 - 1 : x.Item1)
                        );
            if (HG_AND_YNK_Criteria_Last == null)
            {
                return -1;
            }
            return HG_AND_YNK_Criteria_Last.Item2;
        }
        /// <summary>
        /// Takes the first row whose YNK column equals Cnt_YNK, which is the row with the largest
        /// HG limit for that YNK. It returns -1 if Cnt_HG exceeds that limit. Symelor_Star_V1 with
        /// Cnt_YNK 2 finds the 20 row, so Cnt_HG 15 passes and Cnt_HG 25 fails. Symelor_Penta with
        /// Cnt_YNK 2 returns 2 * 4 = 8 via GetCriteria_YNK.
        /// </summary>
        long Find_YNK_Criteria(bool Has_ES_GHS, long Cnt_HG, long Cnt_YNK)
        {
            var HG_AND_YNK_Criteria_First = MyStuCriteria.GetArray_HG_AND_YNK(m_Criteria.m_Mode).FirstOrDefault(x => x.Item3 == Cnt_YNK);
            if (HG_AND_YNK_Criteria_First == null)
            {
                return -1;
            }
            if ((Has_ES_GHS ? HG_AND_YNK_Criteria_First.Item1 - 1 : HG_AND_YNK_Criteria_First.Item1) < Cnt_HG)
            {
                return -1;
            }
            return MyStuCriteria.GetCriteria_YNK(m_Criteria.m_Mode, Cnt_YNK);
        }
        public void SetCriteria_HG(bool Has_ES_GHS, long Cnt_HG)
        {
            m_Criteria_HG = 0;
            // -1 is the not-found result from Find_HG_Criteria. The error message quotes the
            // largest HG the mode accepts for the same Has_ES_GHS setting.
            long HG_Criteria = Find_HG_Criteria(Has_ES_GHS, Cnt_HG);
            if (HG_Criteria == -1)
            {
                AddErrMsg(StuAnalyseErr.Overflow_HG, MyCult.GetStr_Format("{0}: {1} {2}", StrID.Stu_HG_p, StrID.Maximal, MyStuCriteria.GetMaxHG(m_Criteria.m_Mode, Has_ES_GHS)));
            }
            else
            {
                m_Criteria_HG = HG_Criteria;
            }
        }
        public void SetCriteria_G(long Cnt_G)
        {
            m_Criteria_G = 0;
            // m_Max_Cnt_G equals the mode's m_Max_Criteria, so any G count up to that cap is
            // stored unchanged.
            if (Cnt_G > m_Criteria.m_Max_Cnt_G)
            {
                AddErrMsg(StuAnalyseErr.Overflow_G, MyCult.GetStr_Format("{0}: {1} {2}", StrID.Stu_G_p, StrID.Maximal, m_Criteria.m_Max_Cnt_G));
            }
            else
            {
                m_Criteria_G = Cnt_G;
            }
        }
        public void SetCriteria_YNK(bool Has_ES_GHS, long Cnt_HG, long Cnt_YNK)
        {
            m_Criteria_YNK = 0;
            long YNK_Criteria = Find_YNK_Criteria(Has_ES_GHS, Cnt_HG, Cnt_YNK);
            if (YNK_Criteria == -1)
            {
                // The quoted maximum is the largest YNK still allowed for this Cnt_HG, taken from
                // GetMaxYNK.
                AddErrMsg(StuAnalyseErr.Overflow_YNK, MyCult.GetStr_Format("{0}: {1} {2}", StrID.Stu_YN_Key, StrID.Maximal, MyStuCriteria.GetMaxYNK(m_Criteria.m_Mode, Has_ES_GHS, Cnt_HG)));
            }
            else
            {
                m_Criteria_YNK = YNK_Criteria;
            }
        }
        /// <summary>
        /// 拡張の認証値を求める
        /// GHS>0はその最低値になる
        /// </summary>
        /// <param name="Has_HG"></param>
        /// <param name="Has_G"></param>
        /// <param name="Has_ES_GHS"></param>
        /// <param name="Cnt_ES_GHS"></param>
        /// <param name="Has_ES_HG"></param>
        /// <param name="Cnt_ES_HG"></param>
        /// <param name="Has_ES_G"></param>
        /// <param name="Cnt_ES_G"></param>
        public void SetCriteria_ES(bool Has_HG, bool Has_G, bool Has_ES_GHS, long Cnt_ES_GHS, bool Has_ES_HG, long Cnt_ES_HG, bool Has_ES_G, long Cnt_ES_G)
        {
            // The ES value is the largest of up to three table lookups, not their sum. Each lookup
            // takes the first row whose threshold is at least the count, since the tables ascend.
            // Symelor_Star_V1 with neither HG nor G: Cnt_ES_GHS 300 passes 120 and 240, stops at
            // 450, and gives 4. When Has_HG or Has_G is set, the GHS/G table has a single 120 row,
            // so 121 already overflows.
            m_Criteria_ES = 0;
            if (Has_ES_GHS)
            {
                var ES_GHS_G_Criteria = MyStuCriteria.GetArray_ES_GHS_G(m_Criteria.m_Mode, Has_HG, Has_G).FirstOrDefault(x => Cnt_ES_GHS <= x.Item1);
                if (ES_GHS_G_Criteria == null)
                {
                    AddErrMsg(StuAnalyseErr.Overflow_ES_GHS, MyCult.GetStr_Format("{0} {1}: {2} {3}", StrID.Stu_ES_Short, StrID.Stu_Under_GHS, StrID.Maximal, m_Criteria.GetMaxES_GHS_G(Has_HG, Has_G)));
                }
                else
                {
                    m_Criteria_ES = Math.Max(m_Criteria_ES, ES_GHS_G_Criteria.Item2);
                }
            }
            // The HG-only table depends on Has_G alone, whereas the GHS/G table also looks at
            // Has_HG.
            if (Has_ES_HG)
            {
                var ES_HG_Criteria = MyStuCriteria.GetArray_ES_HG(m_Criteria.m_Mode, Has_G).FirstOrDefault<Tuple<long, long>>(x => Cnt_ES_HG <= x.Item1);
                if (ES_HG_Criteria == null)
                {
                    AddErrMsg(StuAnalyseErr.Overflow_ES_HG, MyCult.GetStr_Format("{0} {1}: {2} {3}", StrID.Stu_ES_Short, StrID.Stu_Under_HG, StrID.Maximal, m_Criteria.GetMaxES_HG(Has_G)));
                }
                else
                {
                    m_Criteria_ES = Math.Max(m_Criteria_ES, ES_HG_Criteria.Item2);
                }
            }
            if (Has_ES_G)
            {
                // Cnt_ES_G is looked up in the same table as Cnt_ES_GHS but reported under its own
                // error kind.
                var ES_GHS_G_Criteria = MyStuCriteria.GetArray_ES_GHS_G(m_Criteria.m_Mode, Has_HG, Has_G).FirstOrDefault(x => Cnt_ES_G <= x.Item1);
                if (ES_GHS_G_Criteria == null)
                {
                    AddErrMsg(StuAnalyseErr.Overflow_ES_G, MyCult.GetStr_Format("{0} {1}: {2} {3}", StrID.Stu_ES_Short, StrID.Stu_Under_G, StrID.Maximal, m_Criteria.GetMaxES_GHS_G(Has_HG, Has_G)));
                }
                else
                {
                    m_Criteria_ES = Math.Max(m_Criteria_ES, ES_GHS_G_Criteria.Item2);
                }
            }
        }
        private string _FormatMsg(string s)
        {
            // Prefixes a bullet and a space, which gives every BuildMsg line the same shape.
            return string.Format("{0} {1}", '•', s);
        }
        public string BuildMsg()
        {
            StringBuilder sb = new StringBuilder();

            // The header depends only on whether any error was recorded: a recommendation when
            // there is one, otherwise an authorization.
            sb.AppendLine(_FormatMsg(MyCult.GetStr((HasAnyError) ? StrID.Recommendation : StrID.Authorization)));
            if (m_Spec_Perm)
            {
                sb.AppendLine(_FormatMsg(MyCult.GetStr(StrID.AdditionalCharge)));
                MyList<string> List = MyArtData.GetSpecPermNotAllowedArtList(m_Type_Sys);
                // When the article list is present, its items are joined with ", " after a label,
                // so three items give the single line "label: a, b, c".
                if (List != null)
                {
                    string s = MyCult.GetStr_Format("{0}: ", StrID.SpecPerm_WithoutArticle);
                    for (int i = 0; i < List.Count; i++)
                    {
                        if (i > 0)
                        {
                            s += ", ";
                        }
                        s += List[i];
                    }
                    sb.AppendLine(_FormatMsg(s));
                }
            }
            // The recorded messages follow, one bullet line each, in the order Dict.p_List yields
            // them.
            if (HasAnyError)
            {
                foreach (string s in Dict.p_List)
                {
                    sb.AppendLine(_FormatMsg(s));
                }
            }

            return sb.ToString();
        }
    }
}
