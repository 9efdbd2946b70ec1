/*
 * Parses and rebuilds the compact layout string in which each element letter is followed by its
 * 1-based position number, such as "H1H2B1B2B3E1". New reads the string into one position list per
 * element, kept in a sorted dictionary, and rejects anything malformed. It then returns one
 * (element, length) pair per mapped element. ToStringDB writes such a list back out, and New uses
 * it on internal workstations to check that the round trip gives back the input.
 */
using CommonClasses;
using KeyMagic.Sources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace KeyMagic.Sources {
    public partial class MyStu_YN {
        public static class OrderAndLenOld {
            /// <summary>
            /// Letter to element map with the same five pairs as the outer class; the YNK index
            /// uses the outer 'X' constant.
            /// </summary>
            private static MyDictionary_BiDirectional<char, StuElemType> m_Mapper = new MyDictionary_BiDirectional<char, StuElemType>(
                new KeyValuePair<char, StuElemType>('H', StuElemType.Elem_HG),
                new KeyValuePair<char, StuElemType>('B', StuElemType.Elem_YNC_or_Pos),
                new KeyValuePair<char, StuElemType>('G', StuElemType.Elem_G),
                new KeyValuePair<char, StuElemType>('E', StuElemType.Elem_YNK_or_ES),
                new KeyValuePair<char, StuElemType>(Char_YNK_NumberExtension, StuElemType.Elem_YNK_Index));
            /// <summary>
            /// Elements with length 0 are skipped. HG length 2 followed by B length 1 gives
            /// "H1H2B1".
            /// </summary>
            public static void ToStringDB (StringBuilder sb, MyList<Tuple<StuElemType, long>> List) {
                // Scheme
                foreach (var t in List.Where(x => x.Item2 > 0))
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
            public static MyList<Tuple<StuElemType, long>> New (string s) {
                if (string.IsNullOrWhiteSpace(s))
                {
                    return null;
                }
                MySortedDictionary<StuElemType, Tuple<StuElemType, MyList<long>>> Dict = new MySortedDictionary<StuElemType, Tuple<StuElemType, MyList<long>>>();
                Tuple<StuElemType, MyList<long>> curr = null;
                int idx = -1;
                for (int i = 0; i < s.Length; i++)
                {
                    char c = s[i];
                    if (m_Mapper.TryGetValueB(c, out StuElemType et))
                    {
                        // A letter seen before is only allowed while its own group is current, so
                        // groups must be contiguous and "H1B1H2" is rejected.
                        if (Dict.TryGetValue(et, out Tuple<StuElemType, MyList<long>> val))
                        {
                            if (curr.Item1 != val.Item1)
                            {
                                return null;
                            }
                        } else
                        {
                            val = new Tuple<StuElemType, MyList<long>>(et, new MyList<long>());
                            Dict.Add(et, val);
                        }
                        // Opens a new position slot at 0. The digits after it accumulate, so "B12"
                        // stores 12.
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
                            curr.Item2[idx] = curr.Item2[idx] * 10 + (long)char.GetNumericValue(c);
                        } else
                        {
                            return null;
                        }
                    }
                }
                // Absent elements get an empty list, so every mapped element appears in the
                // result, with length 0.
                foreach (var tup in m_Mapper.GetKeyValuePairsBA())
                {
                    if (!Dict.ContainesKey(tup.Key))
                    {
                        Dict.Add(tup.Key, new Tuple<StuElemType, MyList<long>>(tup.Key, new MyList<long>()));
                    }
                }
                MyList<Tuple<StuElemType, long>> List = new MyList<Tuple<StuElemType, long>>();
                foreach (var tu in Dict.p_List)
                {
                    for (int i = 0; i < tu.Item2.Count; i++)
                    {
                        // Positions must run 1, 2, 3. "H1H3" fails at the second entry, and a
                        // letter with no digits keeps 0 and fails.
                        if (tu.Item2[i] != i + 1)
                        {
                            return null;
                        }
                    }
                    List.Add(new Tuple<StuElemType, long>(tu.Item1, tu.Item2.Count));
                }
                if (MyEnvironment.p_IsWorkstation_Intern)
                {
                    StringBuilder sb = new StringBuilder();
                    ToStringDB(sb, List);
                    // The rebuilt string follows dictionary order and drops zero lengths, so input
                    // in another order raises the debug box.
                    if (s.CompareTo(sb.ToString()) != 0)
                    {
                        MyEnvironment.ShowDebugMsgBox();
                    }
                }
                return List;
            }
        }
    }
}
