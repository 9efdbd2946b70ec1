/*
 * Generates string sort keys, ordered by string.CompareOrdinal, so that a new key can be made
 * before, after or between existing keys without changing the others. Keys use characters from
 * U+0001 to U+FFFF and must not end in U+0001. First seeds a list with a single U+FFFF. Before and
 * After extend the list at its ends, Between inserts between two neighbours, and each may lengthen
 * the key when no room is left at the current length. Test drives these methods with random
 * insertions and deletions and throws when a result is invalid or out of order.
 */
using CommonClasses;
using System;
using System.Linq;

namespace KeyMagic.Sources
{
    public class MyUserSort
    {
        /// <summary>
        /// U+0000 is outside the alphabet. A key ending in U+0001 would leave no valid key between
        /// it and the same key without that last character, which is why IsValid rejects such keys.
        /// </summary>
        const char m_MinChar = '\u0001';
        const char m_MaxChar = '\uFFFF';

        #region 基本メソッド

        /// <summary>
        /// Valid means non-null, non-empty, containing no U+0000 and not ending in U+0001.
        /// </summary>
        public static bool IsValid(string Key)
        {
            if (Key == null || Key.Length == 0) return false;
            for (int ii = 0; ii < Key.Length; ii++)
            {
                if (Key[ii] < m_MinChar || Key[ii] > m_MaxChar)
                {
                    return false;
                }
            }
            if (Key[Key.Length - 1] == m_MinChar) return false;

            return true;
        }

        /// <summary>
        /// Returns a key that sorts before Key and throws on an invalid Key.
        /// </summary>
        public static string Before(string Key)
        {
            // 検査
            if (IsValid(Key) == false) throw new Exception();

            int LastCharIndex = Key.Length - 1;
            char ch = Key[LastCharIndex];

            string str = Key;

            // Only a last character from U+0003 up is simply decremented (U+0005 becomes U+0004),
            // because lowering U+0002 would leave an invalid trailing U+0001.
            if (ch > m_MinChar + 1)
            {
                --ch;
                return str.ReplaceAt(LastCharIndex, ch);
            }

            // Borrow step: each visited position becomes U+FFFF and the character to its left is
            // lowered. For example, U+0005 U+0003 U+0002 becomes U+0005 U+0002 U+FFFF.
            while (LastCharIndex > 0)
            {
                str = str.ReplaceAt(LastCharIndex, m_MaxChar);

                --LastCharIndex;
                ch = str[LastCharIndex];
                if (ch > m_MinChar)
                {
                    --ch;
                    // When the borrow reaches position 0 and the lowered character is still above
                    // U+0001, that one character already sorts below Key, so the rest is dropped:
                    // U+0003 U+0002 gives U+0002.
                    if (LastCharIndex == 0 && ch > m_MinChar)
                    {
                        return new string(ch, 1);
                    }
                    return str.ReplaceAt(LastCharIndex, ch);
                }
            }

            // Reached when every character before the last is U+0001 and the last is U+0002, so no
            // position can be lowered. The result is all U+0001 plus three U+FFFF; for example,
            // U+0002 gives U+0001 U+FFFF U+FFFF U+FFFF, which is lower because its first character
            // is smaller.
            return _Expand(new string(m_MinChar, Key.Length), m_MaxChar);
        }

        /// <summary>
        /// Returns a key after Key by incrementing the rightmost character below U+FFFF. Every
        /// U+FFFF to its right is reset, the last position to U+0002 and the others to U+0001, so
        /// the result stays valid: U+0005 U+FFFF U+FFFF becomes U+0006 U+0001 U+0002.
        /// </summary>
        public static string After(string Key)
        {
            // 検査
            if (IsValid(Key) == false) throw new Exception();

            int LastCharIndex = Key.Length - 1;
            char cFirst = (char)(m_MinChar + 1);

            string str = Key;

            for (; LastCharIndex >= 0; LastCharIndex--)
            {
                char ch = Key[LastCharIndex];

                if (ch < m_MaxChar)
                {
                    ch++;
                    return str.ReplaceAt(LastCharIndex, ch);
                }

                str = str.ReplaceAt(LastCharIndex, cFirst);
                cFirst = m_MinChar;
            }

            // Every character is U+FFFF, so nothing can be incremented. U+0001 U+0001 U+0002 is
            // appended instead, and because Key is a prefix of the result, the result sorts after
            // it.
            return _Expand(new string(m_MaxChar, Key.Length), m_MinChar);
        }

        /// <summary>
        /// Returns a key strictly between KeyA and KeyB. It throws unless both keys are valid and
        /// KeyA sorts before KeyB.
        /// </summary>
        public static string Between(string KeyA, string KeyB)
        {
            // 検査
            if (IsValid(KeyA) == false) throw new Exception();
            if (IsValid(KeyB) == false) throw new Exception();

            // 比較
            if (string.CompareOrdinal(KeyA, KeyB) >= 0)
            {
                throw new Exception();
            }

            int iLengthMin = Math.Min(KeyA.Length, KeyB.Length);

            // 共通部の長さを求める
            int iCommonLength;
            for (iCommonLength = 0; iCommonLength < iLengthMin; iCommonLength++)
            {
                if (KeyA[iCommonLength] != KeyB[iCommonLength])
                {
                    break;
                }
            }

            string str;
            char ch;

            if (iCommonLength < iLengthMin)
            {
                // [A < str < B]

                // 中値
                if ((KeyB[iCommonLength] - KeyA[iCommonLength]) >= 2)
                {
                    str = KeyA;
                    ch = (char)((KeyA[iCommonLength] + KeyB[iCommonLength] + 1) / 2);

                    str = str.ReplaceAt(iCommonLength, ch);
                    return str;
                }
            }

            // [A] < [str] < [B]

            // [A]の次の値
            if (KeyA.Length > KeyB.Length)
            {
                str = After(KeyA);
                if (string.CompareOrdinal(str, KeyB) < 0)
                {
                    return str;
                }
            }

            // [B]の最後の1文字を引いた値
            if (KeyB.Length > KeyA.Length)
            {
                str = Before(KeyB);
                if (string.CompareOrdinal(str, KeyA) > 0)
                {
                    return str;
                }
            }

            // Fallback: KeyA, a prefix of the result, is extended toward KeyB's length, so the
            // result sorts above KeyA.
            str = KeyA;

            // 中値
            // 長さを同じにする
            while (str.Length < KeyB.Length)
            {
                ch = KeyB[str.Length];

                // For a KeyB character of U+0003 or more, the appended character (1 + ch + 1) / 2
                // lies strictly between U+0001 and that character, so the result falls below KeyB.
                // For example, U+0009 gives (1 + 10) / 2 = 5.
                if (ch > m_MinChar + 1)
                {
                    ++ch;
                    str += ((char)((m_MinChar/*1*/ + ch/*KeyB*/) / 2)).ToString();
                    return str;
                }

                // KeyB's character here is U+0001 or U+0002. Appending U+0001 keeps the result at
                // or below KeyB so far, and the scan moves one position right.
                str += m_MinChar.ToString();
            }

            // [A]をみて先頭文字を探す
            while (str.Length < KeyA.Length)
            {
                ch = KeyA[str.Length];

                if (ch < m_MaxChar - 1)
                {
                    ++ch;
                    str += ((char)((m_MaxChar + ch/*KeyA*/) / 2)).ToString();
                    return str;
                }

                str += m_MaxChar.ToString();
            }

            // Nothing fits at the current length, so three copies of U+8000, ((U+FFFE) + U+0002) /
            // 2, are appended. For example, KeyA U+0005 and KeyB U+0006 give U+0005 U+8000 U+8000
            // U+8000.
            ch = (char)(((m_MaxChar - 1) + m_MinChar + 1) / 2);
            str = _Expand(str, ch);

            return str;
        }

        #endregion 基本メソッド

        #region 補助メソッド

        /// <summary>
        /// A single U+FFFF, the largest one-character key; Test seeds its list with it and builds
        /// downward with Before.
        /// </summary>
        public static string First()
        {
            return new string(m_MaxChar, 1);
        }

        /// <summary>
        /// Appends three copies of c, except that when c is U+0001 the third copy is U+0002, so the
        /// result passes IsValid.
        /// </summary>
        static string _Expand(string Key, char c)
        {
            string str = Key + new string(c, 2);

            if (c == m_MinChar)
            {
                ++c;
            }

            return str + c.ToString();
        }

        /// <summary>
        /// Randomized self-check: 500000 runs, each seeded with its run number so it is repeatable.
        /// Each run performs operations on an ordered key list and throws as soon as a generated
        /// key is invalid or out of order.
        /// </summary>
        public static void Test()
        {
            const int iLoop = 500000;
            const int iMax = 5000;

            for (int iCounter = 0; iCounter < iLoop; iCounter++)
            {
                Random random = new Random(iCounter);

                // 操作決定
                int[] iaOpeFreq = new[] { random.Next() % iMax, random.Next() % iMax, random.Next() % iMax, random.Next() % iMax, random.Next() % iMax };

                // Each pass moves all five quotas by one (never below 0). The sum is first brought
                // to at most 5000 and then raised to at least 5000, so it ends between 5000 and
                // 5004.
                int[] iaResult = new int[5];

                {
                    while (iaOpeFreq.Sum() > iMax)
                    {
                        for (int x = 0; x < iaOpeFreq.Length; x++)
                        {
                            iaOpeFreq[x] = Math.Max(0, iaOpeFreq[x] - 1);
                        }
                    }

                    while (iaOpeFreq.Sum() < iMax)
                    {
                        for (int x = 0; x < iaOpeFreq.Length; x++)
                        {
                            iaOpeFreq[x] = Math.Min(iMax, iaOpeFreq[x] + 1);
                        }
                    }
                }

                using (MyList<string> ms = new MyList<string>())
                {
                    // Nine ascending keys: First() followed by eight Before results, each inserted
                    // at the front, so op 4 can target index 7 at once.
                    ms.Add(First());

                    ms.Insert(0, Before(ms[0]));
                    ms.Insert(0, Before(ms[0]));
                    ms.Insert(0, Before(ms[0]));
                    ms.Insert(0, Before(ms[0]));
                    ms.Insert(0, Before(ms[0]));

                    ms.Insert(0, Before(ms[0]));
                    ms.Insert(0, Before(ms[0]));
                    ms.Insert(0, Before(ms[0]));

                    // 操作回数
                    for (int iTime = -1; iTime < iMax - 100; )
                    {
                        int iTarget = 0;
                        string strNew = string.Empty;

                        // 操作
                        int iRand;
                        {
                            Func<int> f = () =>
                            {
                                int iRand1 = random.Next() % iaOpeFreq.Length;

                                return iRand1;
                            };

                            iRand = f();
                        }

                        {
                            // When no operation succeeded since the previous pass, every count is
                            // raised by one. The total then grows even while the chosen operations
                            // are skipped for reaching their quota, so the loop still ends.
                            if (iaResult.Sum() > iTime)
                            {
                                iTime = iaResult.Sum();
                            }
                            else
                            {
                                for (int x = 0; x < iaResult.Length; x++)
                                {
                                    iaResult[x]++;
                                }
                            }
                        }

                        // An operation whose count has reached its quota is skipped, so the quotas
                        // set the mix of operations.
                        if (iaResult[iRand] >= iaOpeFreq[iRand])
                        {
                            continue;
                        }

                        // 操作直行
                        switch (iRand)
                        {
                            // Op 0 prepends Before of the first key and op 1 appends After of the
                            // last; both check that the new key lies beyond its neighbour.
                            case 0:
                                // 先頭に追加
                                strNew = Before(ms[0]);

                                // 検査
                                if (string.CompareOrdinal(strNew, ms[0]) >= 0)
                                {
                                    throw new Exception();
                                }

                                ms.Insert(0, strNew);

                                iaResult[iRand]++;
                                break;

                            case 1:
                                // 末尾に追加
                                strNew = After(ms[ms.Count - 1]);

                                // 検査
                                if (string.CompareOrdinal(strNew, ms[ms.Count - 1]) <= 0)
                                {
                                    throw new Exception();
                                }

                                ms.Add(strNew);

                                iaResult[iRand]++;
                                break;

                            // The index random.Next() % (Count - 1) + 1 runs from 1 to Count - 1,
                            // so both neighbours of the insertion point exist.
                            case 2:
                                if (ms.Count < 2) continue;

                                // ターゲット番号(2番以降)
                                iTarget = random.Next() % (ms.Count - 1) + 1;

                                // 間に追加
                                strNew = Between(ms[iTarget - 1], ms[iTarget]);

                                // 検査
                                if (IsValid(strNew) == false || string.CompareOrdinal(ms[iTarget - 1], strNew) >= 0 || string.CompareOrdinal(ms[iTarget], strNew) <= 0)
                                {
                                    throw new Exception();
                                }

                                ms.Insert(iTarget, strNew);

                                iaResult[iRand]++;
                                break;

                            case 3:
                                // Removal needs three keys, so at least two remain.
                                if (ms.Count < 3) continue;

                                // ターゲット番号
                                iTarget = random.Next() % (ms.Count);

                                // 削除
                                ms.RemoveAt(iTarget);

                                iaResult[iRand]++;
                                break;

                            case 4:
                                // This op always splits the gap between indexes 6 and 7. The
                                // repeated insertions narrow the same gap, so the keys inserted
                                // there eventually need more characters, which exercises Between's
                                // lengthening paths.
                                if (ms.Count < 8) continue;

                                // ターゲット番号(2番以降)
                                iTarget = 7;

                                // 間に追加
                                strNew = Between(ms[iTarget - 1], ms[iTarget]);

                                // 検査
                                if (IsValid(strNew) == false || string.CompareOrdinal(ms[iTarget - 1], strNew) >= 0 || string.CompareOrdinal(ms[iTarget], strNew) <= 0)
                                {
                                    throw new Exception();
                                }

                                ms.Insert(iTarget, strNew);

                                iaResult[iRand]++;
                                break;

                            default:
                                throw new Exception();
                        }
                    }
                }
            }
        }

        #endregion 補助メソッド
    }
}
