using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace ChartDirector.Internal
{
    /// <summary>
    /// Small numeric, array and text helpers shared by the charts and the viewers.
    /// </summary>
    internal static class ChartMath
    {
        private const double NoValue = 1.7e308;
        private static long s_lastId;

        /// <summary>
        /// A copy of the array, or null for null.
        /// </summary>
        internal static T[] copy<T>(T[] src)
        {
            return (src == null) ? null : (T[])src.Clone();
        }

        /// <summary>
        /// A new array of the given length with the start of the source copied into it. Without
        /// truncate, a longer source keeps its length.
        /// </summary>
        internal static T[] resize<T>(T[] src, int len, bool truncate)
        {
            int n = (src == null) ? 0 : src.Length;
            T[] ret = new T[truncate ? len : Math.Max(len, n)];
            if (n > 0)
                Array.Copy(src, ret, Math.Min(n, ret.Length));
            return ret;
        }

        /// <summary>
        /// Replaces NaN and infinite entries by noValue, in place; returns the array.
        /// </summary>
        internal static double[] replaceInvalid(double[] v, double noValue)
        {
            if (v != null)
            {
                for (int i = 0; i < v.Length; ++i)
                    if (double.IsNaN(v[i]) || double.IsInfinity(v[i]))
                        v[i] = noValue;
            }
            return v;
        }

        /// <summary>
        /// Tests if v is within [lo, hi] (either order), allowing tol as a fraction of the range.
        /// NoValue is never within.
        /// </summary>
        internal static bool inRange(double lo, double v, double hi, double tol)
        {
            if (v == NoValue)
                return false;
            double margin = Math.Abs(hi - lo) * tol;
            return (v >= Math.Min(lo, hi) - margin) && (v <= Math.Max(lo, hi) + margin);
        }

        /// <summary>
        /// Tests if v is within [lo, hi], edges included; the bounds may come in either order.
        /// </summary>
        internal static bool inRange(double lo, double v, double hi)
        {
            return (lo <= hi) ? ((v >= lo) && (v <= hi)) : ((v >= hi) && (v <= lo));
        }

        internal static int clamp(int lo, int v, int hi)
        {
            return (v < lo) ? lo : ((v > hi) ? hi : v);
        }

        internal static double clamp(double lo, double v, double hi)
        {
            return (v < lo) ? lo : ((v > hi) ? hi : v);
        }

        /// <summary>
        /// Swaps two values.
        /// </summary>
        internal static void swap<T>(ref T x, ref T y)
        {
            T t = x;
            x = y;
            y = t;
        }

        /// <summary>
        /// Fills the array with a value.
        /// </summary>
        internal static void fill<T>(T[] arr, T v)
        {
            for (int i = 0; i < arr.Length; ++i)
                arr[i] = v;
        }

        /// <summary>
        /// Rounds to the nearest integer (halves go up).
        /// </summary>
        internal static double round(double v)
        {
            return Math.Floor(v + 0.5);
        }

        internal static int roundToInt(double v)
        {
            return (int)round(v);
        }

        /// <summary>
        /// Snaps v to a multiple of 1 / scale, so that nearly equal values compare equal.
        /// </summary>
        internal static double snap(double v, double scale)
        {
            return Math.Round(v * scale) / scale;
        }

        internal static int sign(double v)
        {
            return (v > 0) ? 1 : ((v < 0) ? -1 : 0);
        }

        internal static int length(Array arr)
        {
            return (arr == null) ? 0 : arr.Length;
        }

        internal static bool isEmpty(Array arr)
        {
            return (arr == null) || (arr.Length == 0);
        }

        internal static bool isNullOrEmpty(string s)
        {
            return string.IsNullOrEmpty(s);
        }

        /// <summary>
        /// The first index of an ascending array whose value is at least v, or its length.
        /// </summary>
        internal static int lowerBound(double[] asc, double v)
        {
            int lo = 0;
            int hi = asc.Length;
            while (lo < hi)
            {
                int mid = (lo + hi) / 2;
                if (asc[mid] < v)
                    lo = mid + 1;
                else
                    hi = mid;
            }
            return lo;
        }

        /// <summary>
        /// A new id, different from all earlier ones in this process.
        /// </summary>
        internal static long newId()
        {
            return Interlocked.Increment(ref s_lastId) & 0x7fffffff;
        }

        /// <summary>
        /// Parses an integer written in invariant culture; bad text gives 0.
        /// </summary>
        internal static int parseInt(string s)
        {
            int ret;
            return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out ret) ? ret : 0;
        }

        /// <summary>
        /// The number as culture-invariant text that parses back to the same value.
        /// </summary>
        internal static string formatNumber(double v)
        {
            return v.ToString("R", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Parses a culture-invariant number; null, bad text and NaN give 0.
        /// </summary>
        internal static double parseNumber(string s)
        {
            double ret;
            if (!double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out ret) || double.IsNaN(ret))
                return 0;
            return ret;
        }

        /// <summary>
        /// The value of the key, or dflt if the key is absent.
        /// </summary>
        internal static V getOrDefault<K, V>(IDictionary<K, V> map, K key, V dflt)
        {
            V ret;
            return map.TryGetValue(key, out ret) ? ret : dflt;
        }
    }
}
