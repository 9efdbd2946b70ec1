/*
 * Static helpers for enum conversion, for picking typed values out of parameter arrays, for unit
 * and version formatting, and for raw Deflate compression. The conversion helpers return default
 * instead of throwing when a value is not a declared enum member. The compression pair round-trips
 * UTF-8 text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace CommonClasses
{
    public static class MyTools
    {
        #region Enum

        public static bool TryConvert2Enum<T>(int Value, out T Enum) where T : struct, System.Enum
        {
            // IsDefined accepts only declared values, so an undeclared flag combination fails;
            // e.g. with A=1 and B=2, Value 3 returns false.
            if (System.Enum.IsDefined(typeof(T), Value))
            {
                Enum = (T)System.Enum.ToObject(typeof(T), Value);
                return true;
            }
            Enum = default;
            return false;
        }

        public static bool TryConvert2Enum<T>(this string Value, out T Enum) where T : struct, System.Enum
        {
            // Enum.TryParse also accepts numeric text, so IsDefined is what rejects a string like
            // 99 that names no member; name matching is case-sensitive.
            if (!string.IsNullOrEmpty(Value) && System.Enum.TryParse(Value, out Enum) && System.Enum.IsDefined(typeof(T), Enum))
            {
                return true;
            }
            Enum = default;
            return false;
        }

        public static bool TryConvert2Enum(Type Type, int Value, out object Enum)
        {
            // A null or non-enum Type returns false rather than throwing.
            if (Type != null && Type.IsEnum && System.Enum.IsDefined(Type, Value))
            {
                Enum = System.Enum.ToObject(Type, Value);
                return true;
            }
            Enum = null;
            return false;
        }

        public static T Convert2Enum<T>(int Value) where T : struct, System.Enum
        {
            // On failure ret is default, the zero value, which can't be told apart from a member
            // equal to zero.
            TryConvert2Enum(Value, out T ret);
            return ret;
        }

        public static T Convert2Enum<T>(string Value) where T : struct, System.Enum
        {
            TryConvert2Enum(Value, out T ret);
            return ret;
        }

        public static T[] GetEnumValues<T>() where T : struct, System.Enum
        {
            return (T[])System.Enum.GetValues(typeof(T));
        }

        public static T[] GetEnumValues<T>(params T[] Exclude) where T : struct, System.Enum
        {
            return GetEnumValues<T>().Where(x => !Exclude.Contains(x)).ToArray();
        }

        public static T[] GetEnumValues<T>(Func<T, bool> Include) where T : struct, System.Enum
        {
            return GetEnumValues<T>().Where(Include).ToArray();
        }

        public static int GetEnumCount<T>() where T : struct, System.Enum
        {
            return System.Enum.GetValues(typeof(T)).Length;
        }

        public static bool IsEqualEnumByObj<T>(object A, object B) where T : struct, System.Enum
        {
            if (A == null || B == null) { return A == B; }
            if (!(A is T || A is int) || !(B is T || B is int)) { return false; }
            // Accepts a T or a boxed int on either side and compares numeric values, so a member
            // with value 2 equals the int 2.
            return Convert.ToInt32(A) == Convert.ToInt32(B);
        }

        #endregion

        #region Param

        public static T FindParam<T>(this object[] Params)
        {
            if (Params != null)
            {
                foreach (object p in Params)
                {
                    // Null entries never match the type pattern, so they are skipped.
                    if (p is T t) { return t; }
                }
            }
            return default;
        }

        public static T FindParamLast<T>(this object[] Params)
        {
            if (Params != null)
            {
                for (int i = Params.Length - 1; i >= 0; i--)
                {
                    if (Params[i] is T t) { return t; }
                }
            }
            return default;
        }

        public static Tuple<T1, T2> FindParam2<T1, T2>(this object[] Params)
        {
            // Each search scans the whole array independently, so one element may fill both slots
            // if it is of both types.
            return Tuple.Create(FindParam<T1>(Params), FindParam<T2>(Params));
        }

        #endregion

        #region Numbers and Units

        public static int Limit(int Value, int Min, int Max)
        {
            // Max is applied last, so Min wins if Min exceeds Max; e.g. Limit(15, 0, 10) is 10 and
            // Limit(-3, 0, 10) is 0.
            return Math.Max(Min, Math.Min(Value, Max));
        }

        public static int HundrethsInch2TenthMilliMeter(int Value)
        {
            // One hundredth of an inch is 0.254 mm, i.e. 2.54 tenths, so 100 becomes 254;
            // Math.Round rounds midpoints to even.
            return (int)Math.Round(Value * 2.54);
        }

        public static Rectangle TenthMilliMeter2Twips(Rectangle rc)
        {
            // A twip is 1/1440 inch and an inch is 254 tenth millimetres, so 254 maps to 1440;
            // each field is rounded on its own.
            const double Factor = 1440.0 / 254.0;
            return new Rectangle((int)Math.Round(rc.X * Factor), (int)Math.Round(rc.Y * Factor), (int)Math.Round(rc.Width * Factor), (int)Math.Round(rc.Height * Factor));
        }

        public static string Format_Version(string Vers)
        {
            // Text that isn't a version is returned unchanged, and null is returned as empty.
            if (!Version.TryParse(Vers, out Version v)) { return Vers ?? string.Empty; }
            return v.Format_Version();
        }

        public static string Format_Version(this Version Vers)
        {
            // Missing build or revision parts read as -1 and are clamped to 0, so 1.2 becomes
            // 1.2.0.0.
            return new Version(Vers.Major, Vers.Minor, Math.Max(Vers.Build, 0), Math.Max(Vers.Revision, 0)).ToString();
        }

        #endregion

        #region Collections

        public static void SwapCollElem<T>(IList<T> List, int IndexA, int IndexB)
        {
            T tmp = List[IndexA];
            List[IndexA] = List[IndexB];
            List[IndexB] = tmp;
        }

        #endregion

        #region Compression

        public static byte[] Compress(byte[][] Arrays)
        {
            using (var Dst = new MemoryStream())
            {
                using (var Deflate = new DeflateStream(Dst, CompressionMode.Compress))
                {
                    foreach (byte[] a in Arrays)
                    {
                        // Non-null arrays are concatenated into one raw Deflate stream with no
                        // header; null entries are skipped.
                        if (a != null) { Deflate.Write(a, 0, a.Length); }
                    }
                }
                // The DeflateStream has been disposed by now, which flushes its last block;
                // ToArray still works on the closed MemoryStream.
                return Dst.ToArray();
            }
        }

        public static byte[] Compress(string s)
        {
            return Compress(new[] { Encoding.UTF8.GetBytes(s ?? string.Empty) });
        }

        public static string DeCompress_ToString(byte[] Bytes)
        {
            if (Bytes == null || Bytes.Length == 0) { return string.Empty; }
            using (var Src = new MemoryStream(Bytes))
            using (var Deflate = new DeflateStream(Src, CompressionMode.Decompress))
            using (var Reader = new StreamReader(Deflate, Encoding.UTF8))
            {
                return Reader.ReadToEnd();
            }
        }

        #endregion
    }
}
