using System;

namespace ChartDirector
{
    /// <summary>
    /// Constants and conversions for colours, dates and borders.
    /// </summary>
    public static class Chart
    {
        /// <summary>
        /// The transparent colour. Colours are ARGB with the alpha byte inverted: 0x00 is
        /// opaque and 0xFF is transparent.
        /// </summary>
        public const int Transparent = unchecked((int)0xFF000000);

        /// <summary>
        /// Image formats of BaseChart.makeWebImage.
        /// </summary>
        public const int PNG = 0;
        public const int GIF = 1;
        public const int JPG = 2;
        public const int BMP = 3;

        /// <summary>
        /// Border effects from flatBorder start here; smaller positive effects are raised and
        /// negative ones sunken.
        /// </summary>
        internal const int FlatBorderBase = 0x10000;

        /// <summary>
        /// Converts a date to the number used by date scales: seconds since 0001-01-01.
        /// </summary>
        public static double CTime(DateTime t)
        {
            return t.Ticks / 10000000.0;
        }

        /// <summary>
        /// Converts a .NET colour to a colour of this library.
        /// </summary>
        public static int CColor(System.Drawing.Color c)
        {
            return c.ToArgb() ^ Transparent;
        }

        /// <summary>
        /// The border effect for a flat border of the given width.
        /// </summary>
        public static int flatBorder(int width)
        {
            return FlatBorderBase + Math.Max(0, width);
        }

        /// <summary>
        /// The fractional index of a value in an ascending array, clamped to the array.
        /// </summary>
        public static double bSearch(double[] asc, double v)
        {
            int n = (asc == null) ? 0 : asc.Length;
            if ((n < 2) || (v <= asc[0]))
                return 0;
            if (v >= asc[n - 1])
                return n - 1;
            int i = Internal.ChartMath.lowerBound(asc, v);
            double gap = asc[i] - asc[i - 1];
            return (gap == 0) ? i : (i - 1 + (v - asc[i - 1]) / gap);
        }
    }

    /// <summary>
    /// Minimum and maximum of data arrays, skipping NoValue (1.7E+308).
    /// </summary>
    internal static class ArrayMath
    {
        private const double NoValue = 1.7e308;

        /// <summary>
        /// The smallest value; +1.7E+308 when there is none.
        /// </summary>
        internal static double min(double[] v)
        {
            double ret = NoValue;
            if (v != null)
                foreach (double d in v)
                    if ((d != NoValue) && (d < ret))
                        ret = d;
            return ret;
        }

        /// <summary>
        /// The largest value; -1.7E+308 when there is none.
        /// </summary>
        internal static double max(double[] v)
        {
            double ret = -NoValue;
            if (v != null)
                foreach (double d in v)
                    if ((d != NoValue) && (d > ret))
                        ret = d;
            return ret;
        }
    }
}
