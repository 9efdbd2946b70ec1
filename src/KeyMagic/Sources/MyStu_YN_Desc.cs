/*
 * Keeps text descriptions keyed by an (HG, G) integer pair, and converts them to and from a flat
 * form that uses '\0' characters as separators for storage. ToString_DB writes each non-blank
 * entry as three fields, and From_String_DB reads them back in triples.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CommonClasses;

namespace KeyMagic.Sources
{
    public class MyStu_YN_Desc
    {
        MyDictionary<Tuple<int, int>, string> m_Dict = new MyDictionary<Tuple<int, int>, string>();

        public MyStu_YN_Desc()
        {
        }
        public void UpdateOrAdd(Tuple<int, int> tu, string s)
        {
            m_Dict.TryUpdateOrAdd(tu, s);
        }
        public void UpdateOrAdd(int HG, int G, string s)
        {
            UpdateOrAdd(new Tuple<int, int>(HG, G), s);
        }
        /// <summary>
        /// Returns the stored text with trailing whitespace removed, or an empty string when the
        /// pair has no entry.
        /// </summary>
        public string Get(Tuple<int, int> tu)
        {
            string s;

            if (m_Dict.TryGetValue(tu, out s))
            {
                return s.TrimEnd();
            }
            return string.Empty;
        }
        public string Get(int HG, int G)
        {
            return Get(new Tuple<int, int>(HG, G));
        }

        /// <summary>
        /// Appends to the caller's builder and returns its full contents. A separator goes before
        /// an entry whenever the builder is already non-empty, including text the caller put there.
        /// Entry (3, 2, "abc") becomes 3, \0, 2, \0, abc.
        /// </summary>
        public string ToString_DB(StringBuilder sb)
        {
            foreach (KeyValuePair<Tuple<int, int>, string> kvp in m_Dict)
            {
                if (!string.IsNullOrWhiteSpace(kvp.Value))
                {
                    if (sb.Length > 0)
                    {
                        sb.Append('\0');
                    }
                    sb.Append(kvp.Key.Item1).Append('\0').Append(kvp.Key.Item2).Append('\0').Append(kvp.Value);
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// From Start on, each group of three items is HG, G, then text, and i points at the text.
        /// A group whose numbers fail to parse is skipped, and an incomplete trailing group is
        /// ignored. With Start 1 and items x, 1, 2, abc, the pair (1, 2) gets abc.
        /// </summary>
        public void From_String_DB(string[] sa, int Start)
        {
            for (int i = Start + 2; i < sa.Length; i += 3)
            {
                int n1;
                int n2;

                if (int.TryParse(sa[i - 2], out n1) && int.TryParse(sa[i - 1], out n2))
                {
                    UpdateOrAdd(n1, n2, sa[i]);
                }
            }
        }
    }
}
