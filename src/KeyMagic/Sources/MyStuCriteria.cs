/*
 * Holds per-mode limits and lookup tables for criteria values, and supplies the value lists for
 * the edit screen's dropdowns. Get builds one instance per StuCriteriaMode on first request and
 * keeps it in a static dictionary, so later calls share it. Instance fields hold minimum counts
 * and caps. The static GetArray_* methods return freshly built tables that MyStuAnalyse scans to
 * turn counts into criteria values, and the GetMax* methods derive the limits quoted in its error
 * messages. Open mode gets caps from the constructor and fixed maxima from the GetMax* methods,
 * but the table methods do not list it and reach their throw.
 */
using System;
using System.Linq;
using CommonClasses;


namespace KeyMagic.Sources
{
    public class MyStuCriteria
    {
        /// <summary>
        /// Cache of one instance per mode, filled lazily by Get.
        /// </summary>
        public static MyDictionary<StuCriteriaMode, MyStuCriteria> m_Cash = new MyDictionary<StuCriteriaMode, MyStuCriteria>();

        public StuCriteriaMode m_Mode;
        /// <summary>
        /// Overall cap for the mode. The constructor also copies it into m_Max_Cnt_YNC,
        /// m_Max_Cnt_YNC_HG and m_Max_Cnt_G.
        /// </summary>
        public long m_Max_Criteria;
        public long m_Max_Cnt_YNC;
        public long m_Max_Cnt_YNC_HG;
        public long m_Max_Cnt_G;

        public long m_Min_Cnt_YNC;
        public long m_Min_Cnt_YNC_HG;
        public long m_Min_Cnt_YNK;
        public long m_Min_Cnt_G;
        public long m_Min_Cnt_HG;
        /// <summary>
        /// Floor for the YNC criteria value in MyStuAnalyse.SetCriteria_YNC: 1 by default and 6 for
        /// Symelor_Penta.
        /// </summary>
        public long m_Min_Criteria_YNC;

        /// <summary>
        /// The constructor is private, so instances come only from Get. Minimum YNK, G and HG
        /// counts start at 0, and minimum YNC and YNC_HG counts start at 1. Each mode then sets its
        /// overall cap, and a mode without a case throws.
        /// </summary>
        private MyStuCriteria(StuCriteriaMode Mode)
        {
            m_Mode = Mode;
            m_Min_Cnt_YNK = m_Min_Cnt_G = m_Min_Cnt_HG = 0;
            m_Min_Cnt_YNC = m_Min_Cnt_YNC_HG = 1;
            m_Min_Criteria_YNC = m_Min_Cnt_YNC;

            switch(Mode)
            {
                case StuCriteriaMode.Open:
                    m_Max_Criteria = 50;
                    break;

                case StuCriteriaMode.Symelor_20_V1:
                    m_Max_Criteria = 11;
                    break;

                case StuCriteriaMode.Symelor_20_V2:
                case StuCriteriaMode.Symelor_20_V3:
                    m_Max_Criteria = 16;
                    break;

                case StuCriteriaMode.Symelor_Star_V1:
                    m_Max_Criteria = 39;
                    break;

                case StuCriteriaMode.Symelor_Star_V2:
                    m_Max_Criteria = 38;
                    break;

                case StuCriteriaMode.Symelor_Star_Cross:
                    m_Max_Criteria = 37;
                    break;

                case StuCriteriaMode.Symelor_Penta:
                    m_Max_Criteria = 30;
                    m_Min_Criteria_YNC = 6;
                    break;
                
                default:
                    throw new Exception();
            }
            // The per-element maxima all follow the mode cap, for example 11 for Symelor_20_V1.
            // This cap also bounds the YNC, YNC_HG and G dropdown ranges.
            m_Max_Cnt_YNC_HG = m_Max_Cnt_YNC = m_Max_Cnt_G = m_Max_Criteria;
        }

        public static MyStuCriteria Get(StuCriteriaMode Mode)
        {
            MyStuCriteria StuCriteria;

            // The first request for a mode constructs and stores an instance. Later requests
            // return that same instance.
            if (!m_Cash.TryGetValue(Mode, out StuCriteria))
            {
                StuCriteria = new MyStuCriteria(Mode);
                m_Cash.Add(Mode, StuCriteria);
            }
            return StuCriteria;
        }
        /// <summary>
        /// Returns the largest HG limit in the mode's table, one less when Has_ES_GHS is set.
        /// Symelor_Star_V1 gives 70 or 69, and Symelor_Penta gives 46 or 45. Open skips the table
        /// and returns 100.
        /// </summary>
        public static long GetMaxHG(StuCriteriaMode Mode, bool Has_ES_GHS)
        {
            if (Mode == StuCriteriaMode.Open)
            {
                return 100;
            }
            else
            {
                return GetArray_HG_AND_YNK(Mode).Max(x => ((Has_ES_GHS) ? x.Item1 - 1 : x.Item1));
            }
        }
        /// <summary>
        /// 編集画面のドロップダウン専用
        /// </summary>
        /// <param name="Mode"></param>
        /// <returns></returns>
        public static long GetMaxHG_For_ComboBox(StuCriteriaMode Mode)
        {
            return GetMaxHG(Mode, false);
        }
        /// <summary>
        /// For each row, the YNK column counts only if Cnt_HG fits under that row's HG limit,
        /// otherwise it counts as 0, and the maximum is returned. Symelor_Star_V1 with Cnt_HG 15:
        /// only the 70, 35 and 20 rows fit, giving 2. Cnt_HG 0 gives 4, and a Cnt_HG above every
        /// limit gives 0.
        /// </summary>
        public static long GetMaxYNK(StuCriteriaMode Mode, bool Has_ES_GHS, long Cnt_HG)
        {
            if (Mode == StuCriteriaMode.Open)
            {
                return 4;
            }
            else
            {
                return GetArray_HG_AND_YNK(Mode).Max(x => (Cnt_HG <= ((Has_ES_GHS) ? x.Item1 - 1 : x.Item1)) ? x.Item3 : 0);
            }
        }
        /// <summary>
        /// 編集画面のドロップダウン専用
        /// </summary>
        /// <param name="Mode"></param>
        /// <returns></returns>
        public static long GetMaxYNK_For_ComboBox(StuCriteriaMode Mode)
        {
            // With Cnt_HG 0 every row fits, so this is the largest YNK in the table: 4 for the
            // Symelor_20 and Star modes, 2 for Symelor_Penta.
            return GetMaxYNK(Mode, false, 0);
        }
        public static long GetCriteria_YNK(StuCriteriaMode Mode, long Cnt_YNK)
        {
            // Symelor_20 and Star modes use the YNK count itself. Symelor_Penta multiplies it by
            // 4, so 2 becomes 8. Open and any other mode throw.
            switch (Mode)
            {
                case StuCriteriaMode.Symelor_20_V1:
                case StuCriteriaMode.Symelor_20_V2:
                case StuCriteriaMode.Symelor_20_V3:
                case StuCriteriaMode.Symelor_Star_V1:
                case StuCriteriaMode.Symelor_Star_V2:
                case StuCriteriaMode.Symelor_Star_Cross:
                    return Cnt_YNK;

                case StuCriteriaMode.Symelor_Penta:
                    return Cnt_YNK * 4;

                default: 
                    throw new Exception();
            }
        }
        /// <summary>
        /// 拡張・YNKの認証値計算
        /// 最低の認証値は、この数式データの最初の値
        /// </summary>
        /// <param name="Mode"></param>
        /// <returns></returns>
        public static Tuple<long, long, long>[] GetArray_HG_AND_YNK(StuCriteriaMode Mode)
        {
            switch(Mode)
            {
                case StuCriteriaMode.Symelor_Star_V1:
                case StuCriteriaMode.Symelor_Star_V2:
                case StuCriteriaMode.Symelor_20_V1:
                case StuCriteriaMode.Symelor_20_V2:
                    return new Tuple<long, long, long>[] 
                    { 
                    //　HG     模     YNK
                        new Tuple<long, long, long>( 70, 6, 0),
                        new Tuple<long, long, long>( 35, 5, 1),
                        new Tuple<long, long, long>( 20, 4, 2),
                        new Tuple<long, long, long>( 10, 3, 3),
                        new Tuple<long, long, long>(  6, 2, 4),
                        new Tuple<long, long, long>(  3, 1, 4),
                        new Tuple<long, long, long>(  0, 0, 4),
                    };

                // These two modes start at 35, so an HG count above 35 has no row and overflows.
                case StuCriteriaMode.Symelor_Star_Cross:
                case StuCriteriaMode.Symelor_20_V3:
                    return new Tuple<long, long, long>[] 
                    {
                    //　HG     模     YNK
                        new Tuple<long, long, long>( 35, 5, 0),
                        new Tuple<long, long, long>( 20, 4, 1),
                        new Tuple<long, long, long>( 10, 3, 2),
                        new Tuple<long, long, long>(  6, 2, 3),
                        new Tuple<long, long, long>(  3, 1, 4),
                        new Tuple<long, long, long>(  0, 0, 4),
                    };

                // Symelor_Penta caps YNK at 2 for every HG limit from 16 down to 0.
                case StuCriteriaMode.Symelor_Penta:
                    return new Tuple<long, long, long>[] 
                    { 
                    //　HG     模     YNK
                        new Tuple<long, long, long>( 46, 10, 0),
                        new Tuple<long, long, long>( 25,  8, 1),
                        new Tuple<long, long, long>( 16,  6, 2),
                        new Tuple<long, long, long>(  9,  4, 2),
                        new Tuple<long, long, long>(  6,  3, 2),
                        new Tuple<long, long, long>(  4,  2, 2),
                        new Tuple<long, long, long>(  2,  1, 2),
                        new Tuple<long, long, long>(  0,  0, 2),
                    };
                
                default:
                    throw new Exception();
            }
        }
        /// <summary>
        /// 拡張・HG限定の数値の表
        /// 最低の認証値は、この数式データの最初の値
        /// </summary>
        /// <param name="Mode"></param>
        /// <param name="Has_G"></param>
        /// <returns></returns>
        public static Tuple<long, long>[] GetArray_ES_HG(StuCriteriaMode Mode, bool Has_G)
        {
            switch (Mode)
            {
                case StuCriteriaMode.Symelor_Star_V1:
                case StuCriteriaMode.Symelor_20_V1:
                    if (Has_G)
                    {
                        return new Tuple<long, long>[] 
                        { 
                        //　HG下   
                            new Tuple<long, long>(120, 1),
                        };
                    }
                    else
                    {
                        return new Tuple<long, long>[] 
                        { 
                        //　HG下   
                            new Tuple<long, long>(120, 1),
                            new Tuple<long, long>(240, 3),
                            new Tuple<long, long>(450, 4),
                            new Tuple<long, long>(900, 5),
                            new Tuple<long, long>(1500, 6),
                            new Tuple<long, long>(3000, 7),
                            new Tuple<long, long>(6000, 8),
                        };
                    }

                case StuCriteriaMode.Symelor_Star_V2:
                case StuCriteriaMode.Symelor_20_V2:
                case StuCriteriaMode.Symelor_20_V3:

                    if (Has_G)
                    {
                        return new Tuple<long, long>[] 
                        { 
                        //　HG下   
                            new Tuple<long, long>( 60, 1),
                        };
                    }
                    else
                    {
                        return new Tuple<long, long>[] 
                        { 
                        //　HG下   
                            new Tuple<long, long>( 60, 1),
                            new Tuple<long, long>(120, 3),
                            new Tuple<long, long>(240, 4),
                            new Tuple<long, long>(450, 5),
                            new Tuple<long, long>(900, 6),
                            new Tuple<long, long>(1500, 7),
                        };
                    }

                case StuCriteriaMode.Symelor_Star_Cross:
                    if (Has_G)
                    {
                        return new Tuple<long, long>[] 
                        { 
                        //　HG下   
                            new Tuple<long, long>(20, 1),
                        };
                    }
                    else
                    {
                        return new Tuple<long, long>[] 
                        { 
                        //　HG下   
                            new Tuple<long, long>(20, 1),
                            new Tuple<long, long>(40, 3),
                            new Tuple<long, long>(60, 4),
                            new Tuple<long, long>(120, 7),
                        };
                    }

                case StuCriteriaMode.Symelor_Penta:
                    return new Tuple<long, long>[] 
                    {
                    //  HG       模
                        new Tuple<long, long>( 50, 1),
                        new Tuple<long, long>(100, 2),
                        new Tuple<long, long>(150, 3),
                        new Tuple<long, long>(200, 4),
                    };
        
                default:
                    throw new Exception();
            }
        }
        /// <summary>
        /// 拡張・HG限定と、拡張・Gの両方の数値の表
        /// 最低の認証値は、この数式データの最初の値
        /// </summary>
        /// <param name="Mode"></param>
        /// <param name="Has_HG"></param>
        /// <param name="Has_G"></param>
        /// <returns></returns>
        public static Tuple<long, long>[] GetArray_ES_GHS_G(StuCriteriaMode Mode, bool Has_HG, bool Has_G)
        {
            switch (Mode)
            {
                case StuCriteriaMode.Symelor_Star_V1:
                case StuCriteriaMode.Symelor_20_V1:
                    if (Has_HG || Has_G)
                    {
                        return new Tuple<long, long>[]
                        {
                        //　HG下   
                            new Tuple<long, long>(120, 1),
                        };
                    }
                    else
                    {
                        return new Tuple<long, long>[] 
                        { 
                        //　HG下   
                            new Tuple<long, long>(120, 1),
                            new Tuple<long, long>(240, 3),
                            new Tuple<long, long>(450, 4),
                            new Tuple<long, long>(900, 5),
                            new Tuple<long, long>(1500, 6),
                            new Tuple<long, long>(3000, 7),
                            new Tuple<long, long>(6000, 8),
                        };
                    }

                case StuCriteriaMode.Symelor_Star_V2:
                case StuCriteriaMode.Symelor_20_V2:
                case StuCriteriaMode.Symelor_20_V3:

                    if (Has_HG || Has_G)
                    {
                        return new Tuple<long, long>[]
                        {
                        //　HG下   
                            new Tuple<long, long>( 60, 1),
                        };
                    }
                    else
                    {
                        return new Tuple<long, long>[]
                        { 
                        //　HG下   
                            new Tuple<long, long>( 60, 1),
                            new Tuple<long, long>(120, 3),
                            new Tuple<long, long>(240, 4),
                            new Tuple<long, long>(450, 5),
                            new Tuple<long, long>(900, 6),
                            new Tuple<long, long>(1500, 7),
                        };
                    }

                case StuCriteriaMode.Symelor_Star_Cross:
                    if (Has_HG || Has_G)
                    {
                        return new Tuple<long, long>[] 
                        { 
                        //　HG下   
                            new Tuple<long, long>(20, 1),
                        };
                    }
                    else
                    {
                        return new Tuple<long, long>[] 
                        { 
                        //　HG下   
                            new Tuple<long, long>(20, 1),
                            new Tuple<long, long>(40, 3),
                            new Tuple<long, long>(60, 4),
                            new Tuple<long, long>(120, 7),
                        };
                    }

                case StuCriteriaMode.Symelor_Penta:
                    return new Tuple<long, long>[]
                    {
                    //  HG       模
                        new Tuple<long, long>( 50, 1),
                        new Tuple<long, long>(100, 2),
                        new Tuple<long, long>(150, 3),
                        new Tuple<long, long>(200, 4),
                    };

                default:
                    throw new Exception();
            }
        }
        /// <summary>
        /// Open returns a fixed 200. Other modes return the threshold of the table's last row, for
        /// example 6000 for Symelor_Star_V1 without flags, or 120 with either flag.
        /// </summary>
        public long GetMaxES_GHS_G(bool Has_HG, bool Has_G)
        {
            switch(m_Mode)
            {
                case StuCriteriaMode.Open:
                    return 200;

                default:
                    return GetArray_ES_GHS_G(m_Mode, Has_HG, Has_G)[GetArray_ES_GHS_G(m_Mode, Has_HG, Has_G).Length - 1].Item1;
            }
        }
        /// <summary>
        /// Open returns 24000. Other modes return the last threshold of the HG-only table, for
        /// example 1500 for Symelor_20_V2 without G.
        /// </summary>
        public long GetMaxES_HG(bool Has_G)
        {
            switch (m_Mode)
            {
                case StuCriteriaMode.Open:
                    return 24000;

                default:
                    return GetArray_ES_HG(m_Mode, Has_G)[GetArray_ES_HG(m_Mode, Has_G).Length - 1].Item1;
            }
        }
        /// <summary>
        /// 編集画面のドロップダウン専用
        /// </summary>
        /// <param name="ElemType"></param>
        /// <returns></returns>
        public MyList<long> GetComboBoxList_Long(StuElemType ElemType)
        {
            long Min;
            long Max;

            switch (ElemType)
            {
                case StuElemType.Cnt_HG:
                case StuElemType.Cnt_G:
                    switch (ElemType)
                    {
                        case StuElemType.Cnt_HG:
                            Min = m_Min_Cnt_HG;
                            Max = GetMaxHG_For_ComboBox(m_Mode);
                            break;

                        case StuElemType.Cnt_G:
                            Min = m_Min_Cnt_G;
                            Max = m_Max_Cnt_G;
                            break;

                        default:
                            throw new Exception();
                    }
                    MyList<long> List0 = new MyList<long>();
                    for (long i = Min; i <= Max; i++)
                    {
                        // Value 1 is skipped, so a range of 0 to 3 yields 0, 2, 3.
                        if (i != 1)
                        {
                            List0.Add(i);
                        }
                    }
                    return List0;

                case StuElemType.Cnt_YNC:
                    Min = m_Min_Cnt_YNC;
                    Max = m_Max_Cnt_YNC;
                    break;

                case StuElemType.Cnt_YNC_HG:
                    Min = m_Min_Cnt_YNC_HG;
                    Max = m_Max_Cnt_YNC_HG;
                    break;

                case StuElemType.Cnt_YNK:
                    Min = m_Min_Cnt_YNK;
                    // The upper bound is the largest YNK with HG 0: 4 for the Symelor_20, Star and
                    // Open modes, and 2 for Symelor_Penta.
                    Max = GetMaxYNK_For_ComboBox(m_Mode);
                    break;

                case StuElemType.Cnt_ES_GHS:
                    switch (m_Mode)
                    {
                        case StuCriteriaMode.Symelor_Star_V1:
                        case StuCriteriaMode.Symelor_20_V1:
                            return new MyList<long>(0, 1, 2, 3, 6, 10, 20, 30, 50, 60, 99, 120, 240, 450, 900, 1500, 3000, 6000);

                        case StuCriteriaMode.Symelor_Star_V2:
                        case StuCriteriaMode.Symelor_20_V2:
                        case StuCriteriaMode.Symelor_20_V3:
                            return new MyList<long>(0, 1, 2, 3, 6, 10, 20, 30, 60, 99, 120, 240, 450, 900, 1500);

                        case StuCriteriaMode.Symelor_Star_Cross:
                            return new MyList<long>(0, 1, 2, 3, 6, 10, 20, 40, 60, 120);

                        case StuCriteriaMode.Symelor_Penta:
                            return new MyList<long>(0, 1, 2, 3, 6, 10, 20, 30, 50, 99, 100, 150, 200);

                        default:
                            return new MyList<long>(0, 1, 2, 3, 6, 10, 20, 30, 50, 60, 99, 100, 120, 150, 200, 240, 450, 900, 1500, 3000, 6000, 12000, 24000);
                    }

                case StuElemType.Cnt_ES_G:
                    // Unlike the GHS and HG lists, the G lists start at 1, except for
                    // Symelor_Star_Cross, which includes 0.
                    switch (m_Mode)
                    {
                        case StuCriteriaMode.Symelor_Star_V1:
                        case StuCriteriaMode.Symelor_20_V1:
                            return new MyList<long>(1, 2, 3, 6, 10, 20, 30, 50, 60, 99, 120);

                        case StuCriteriaMode.Symelor_Star_V2:
                        case StuCriteriaMode.Symelor_20_V2:
                        case StuCriteriaMode.Symelor_20_V3:
                            return new MyList<long>(1, 2, 3, 6, 10, 20, 30, 60);

                        case StuCriteriaMode.Symelor_Star_Cross:
                            return new MyList<long>(0, 1, 2, 3, 6, 10, 20);

                        case StuCriteriaMode.Symelor_Penta:
                            return new MyList<long>(1, 2, 3, 6, 10, 20, 30, 50, 99, 100, 150, 200);

                        default:
                            return new MyList<long>(1, 2, 3, 6, 10, 20, 30, 50, 60, 99, 100, 120, 150, 200);
                    }

                case StuElemType.Cnt_ES_HG:
                    switch (m_Mode)
                    {
                        case StuCriteriaMode.Symelor_Star_V1:
                        case StuCriteriaMode.Symelor_20_V1:
                            return new MyList<long>(0, 1, 2, 3, 6, 10, 20, 30, 50, 60, 99, 120, 240, 450, 900, 1500, 3000, 6000);

                        case StuCriteriaMode.Symelor_Star_V2:
                        case StuCriteriaMode.Symelor_20_V2:
                        case StuCriteriaMode.Symelor_20_V3:
                            return new MyList<long>(0, 1, 2, 3, 6, 10, 20, 30, 60, 99, 120, 240, 450, 900, 1500);

                        case StuCriteriaMode.Symelor_Star_Cross:
                            return new MyList<long>(0, 1, 2, 3, 6, 10, 20, 40, 60, 120);

                        case StuCriteriaMode.Symelor_Penta:
                            return new MyList<long>(0, 1, 2, 3, 6, 10, 20, 30, 50, 99, 100, 150, 200);

                        default:
                            return new MyList<long>(0, 1, 2, 3, 6, 10, 20, 30, 50, 60, 99, 100, 120, 150, 200, 240, 450, 900, 1500, 3000, 6000, 12000, 24000);
                    }

                default:
                    throw new Exception();
            }
            // Only the YNC, YNC_HG and YNK cases reach this loop; they set Min and Max and break
            // out of the switch instead of returning.
            MyList<long> List2 = new MyList<long>();
            for (long i = Min; i <= Max; i++)
            {
                List2.Add(i);
            }
            return List2;
        }
        /// <summary>
        /// Static, so every instance and every call share this one list.
        /// </summary>
        static MyList<StuPatternType> m_ComboBoxList_Pattern = new MyList<StuPatternType>
        { 
            StuPatternType.Numeric,
            StuPatternType.Alpha_Numeric,
            StuPatternType.Alpha,
        };
        /// <summary>
        /// 編集画面のドロップダウン専用
        /// </summary>
        /// <returns></returns>
        public MyList<StuPatternType> GetComboBoxList_Pattern()
        {
            // Returns the shared static list itself, not a copy.
            return m_ComboBoxList_Pattern;
        }
    }
}
