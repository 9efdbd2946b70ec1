/*
 * Wraps an ordered array of options so that it can serve as a dictionary key. Two keys are equal
 * when they have the same length and pairwise equal options in the same order. The hash XORs the
 * hashes of the options' m_OptNo strings.
 */
using CommonClasses;
using System;

namespace KeyMagic.Sources.Article
{
    // 変数⇒Optの対応をスッキリさせるために
    // データ管理が厳しければ MyHashSet<(int LocalOptID, MyValDesc ValDesc)> にしてもいいかもしれない
    public class MyKeyOpt
    {
        // ▼変数配列
        public MyOpt[] Opts;
        public MyKeyOpt(params MyOpt[] opts)
        {
            Opts = opts;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is MyKeyOpt Key))
            {
                return false;
            }

            if (Key.Opts.Length != Opts.Length)
            {
                return false;
            }

            for (int iLoop = 0;  iLoop < Opts.Length; iLoop++)
            {
                if (!(Opts[iLoop].Equals(Key.Opts[iLoop])))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// XOR ignores order, so (a, b) and (b, a) get the same hash, but Equals still tells them
        /// apart; an empty key hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            int iRes = 0;
            foreach (MyOpt opt in Opts)
            {
                iRes ^= opt.m_OptNo.GetHashCode();
            }
            return iRes;
        }
    } // public class MyKeyOpt
} // namespace KeyMagic.Sources.Article
