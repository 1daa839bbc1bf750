using System;
using System.Collections.Generic;
using ChartDirector.Internal;

namespace ChartDirector
{
    /// <summary>
    /// An axis of a chart. It maps values to pixels along its length, with a scale worked out
    /// from the data or set by the user.
    /// </summary>
    public class Axis
    {
        private const double NoValue = 1.7e308;
        private const int LinearScale = 0;
        private const int LogScale = 1;
        private const int DateScale = 2;

        private bool m_isVertical;
        private double m_length = 1;
        private int m_scaleType = LinearScale;
        private bool m_userScale;
        private bool m_roundMin = true;
        private bool m_roundMax = true;
        private double m_min = NoValue;
        private double m_max = -NoValue;
        private double m_majorStep;
        private Axis m_syncAxis;
        private List<Mark> m_marks = new List<Mark>();

        internal Axis(bool isVertical)
        {
            m_isVertical = isVertical;
        }

        /// <summary>
        /// Sets a linear scale from lowerLimit to upperLimit.
        /// </summary>
        public void setLinearScale(double lowerLimit, double upperLimit)
        {
            setUserScale(LinearScale, lowerLimit, upperLimit);
        }

        /// <summary>
        /// Sets a logarithmic scale from lowerLimit to upperLimit (both positive).
        /// </summary>
        public void setLogScale(double lowerLimit, double upperLimit)
        {
            setUserScale(LogScale, lowerLimit, upperLimit);
        }

        /// <summary>
        /// Sets a date scale from lowerLimit to upperLimit, given as Chart.CTime values. It maps
        /// like a linear scale.
        /// </summary>
        public void setDateScale(double lowerLimit, double upperLimit)
        {
            setUserScale(DateScale, lowerLimit, upperLimit);
        }

        /// <summary>
        /// Sets whether an automatic scale extends its lower and upper ends to the next tick.
        /// </summary>
        public void setRounding(bool roundMin, bool roundMax)
        {
            m_roundMin = roundMin;
            m_roundMax = roundMax;
        }

        /// <summary>
        /// Takes the scale of another axis. Null makes this axis scale on its own data again.
        /// </summary>
        public void syncAxis(Axis axis)
        {
            m_syncAxis = (axis == this) ? null : axis;
        }

        /// <summary>
        /// Adds a mark line at the value.
        /// </summary>
        public Mark addMark(double value, int lineColor)
        {
            Mark m = new Mark(this, value, lineColor);
            m_marks.Add(m);
            return m;
        }

        /// <summary>
        /// The lower end of the scale; +1.7E+308 if the axis has no data.
        /// </summary>
        public double getMinValue()
        {
            return (m_syncAxis != null) ? m_syncAxis.getMinValue() : m_min;
        }

        /// <summary>
        /// The upper end of the scale; -1.7E+308 if the axis has no data.
        /// </summary>
        public double getMaxValue()
        {
            return (m_syncAxis != null) ? m_syncAxis.getMaxValue() : m_max;
        }

        /// <summary>
        /// Scales the axis for data from min to max (+1.7E+308 and -1.7E+308 when there is
        /// none). A scale set by the user wins.
        /// </summary>
        internal void setDataRange(double min, double max)
        {
            if (m_userScale)
                return;
            if (min > max)
            {
                m_min = NoValue;
                m_max = -NoValue;
                return;
            }
            if (m_scaleType == LogScale)
            {
                double lo = Math.Log10((min > 0) ? min : 1);
                double hi = Math.Log10((max > 0) ? max : 1);
                if (lo == hi)
                    hi = lo + 1;
                m_min = Math.Pow(10, m_roundMin ? Math.Floor(lo) : lo);
                m_max = Math.Pow(10, m_roundMax ? Math.Ceiling(hi) : hi);
                return;
            }
            if (min == max)
            {
                double pad = (min == 0) ? 1 : Math.Abs(min) * 0.1;
                min -= pad;
                max += pad;
            }
            m_majorStep = tickStep(max - min);
            m_min = m_roundMin ? Math.Floor(min / m_majorStep + 1e-9) * m_majorStep : min;
            m_max = m_roundMax ? Math.Ceiling(max / m_majorStep - 1e-9) * m_majorStep : max;
        }

        /// <summary>
        /// Finishes the scale; the tick step follows the final range.
        /// </summary>
        internal void finishScale()
        {
            if ((m_syncAxis == null) && (m_scaleType != LogScale) && (m_min < m_max))
                m_majorStep = tickStep(m_max - m_min);
        }

        /// <summary>
        /// The pixel position of a value along the axis, 0 at the lower end of the scale.
        /// </summary>
        internal double toPixel(double v)
        {
            double min = getMinValue();
            double max = getMaxValue();
            if (isLog())
            {
                min = Math.Log10(min);
                max = Math.Log10(max);
                v = Math.Log10(v);
            }
            return (max == min) ? 0 : (v - min) / (max - min) * m_length;
        }

        /// <summary>
        /// The value at a pixel position along the axis.
        /// </summary>
        internal double toValue(double px)
        {
            double min = getMinValue();
            double max = getMaxValue();
            if (!isLog())
                return min + px / m_length * (max - min);
            double lmin = Math.Log10(min);
            return Math.Pow(10, lmin + px / m_length * (Math.Log10(max) - lmin));
        }

        /// <summary>
        /// The tick values on the scale, as { double[] values, bool[] isMinor }.
        /// </summary>
        internal object[] getTicks()
        {
            if (m_syncAxis != null)
                return m_syncAxis.getTicks();
            List<double> values = new List<double>();
            List<bool> isMinor = new List<bool>();
            double lo = Math.Min(m_min, m_max);
            double hi = Math.Max(m_min, m_max);
            if (lo < hi)
            {
                if (isLog())
                {
                    for (double p = Math.Floor(Math.Log10(lo)); p <= Math.Ceiling(Math.Log10(hi)); ++p)
                        for (int k = 1; k < 10; ++k)
                            addTick(values, isMinor, k * Math.Pow(10, p), k != 1, lo, hi);
                }
                else
                {
                    double minor = m_majorStep / ((Math.Round(m_majorStep / Math.Pow(10, Math.Floor(Math.Log10(m_majorStep)))) == 2) ? 4 : 5);
                    for (long i = (long)Math.Ceiling(lo / minor - 1e-9); i * minor <= hi + minor * 1e-9; ++i)
                    {
                        double v = i * minor;
                        bool minorTick = Math.Abs(v / m_majorStep - Math.Round(v / m_majorStep)) > 1e-6;
                        addTick(values, isMinor, minorTick ? v : Math.Round(v / m_majorStep) * m_majorStep, minorTick, lo, hi);
                    }
                }
            }
            return new object[] { values.ToArray(), isMinor.ToArray() };
        }

        /// <summary>
        /// The length of the axis in pixels.
        /// </summary>
        internal double getLength()
        {
            return m_length;
        }

        internal void setLength(double length)
        {
            m_length = length;
        }

        /// <summary>
        /// The i-th mark, or null.
        /// </summary>
        internal Mark getMark(int i)
        {
            return (i < m_marks.Count) ? m_marks[i] : null;
        }

        /// <summary>
        /// True for a vertical axis.
        /// </summary>
        internal bool isVertical()
        {
            return m_isVertical;
        }

        internal bool isLog()
        {
            return ((m_syncAxis != null) ? m_syncAxis.m_scaleType : m_scaleType) == LogScale;
        }

        private void setUserScale(int scaleType, double lowerLimit, double upperLimit)
        {
            m_scaleType = scaleType;
            m_userScale = true;
            m_min = lowerLimit;
            m_max = upperLimit;
            m_majorStep = tickStep(upperLimit - lowerLimit);
        }

        // A round step (1, 2 or 5 times a power of ten) giving a major tick about every 50 pixels.
        private double tickStep(double range)
        {
            range = Math.Abs(range);
            if ((range == 0) || double.IsInfinity(range) || double.IsNaN(range))
                return 1;
            double rough = range / Math.Max(2, Math.Floor(m_length / 50));
            double power = Math.Pow(10, Math.Floor(Math.Log10(rough)));
            double f = rough / power;
            return ((f <= 1) ? 1 : (f <= 2) ? 2 : (f <= 5) ? 5 : 10) * power;
        }

        private static void addTick(List<double> values, List<bool> isMinor, double v, bool minor, double lo, double hi)
        {
            double tol = (hi - lo) * 1e-9;
            if ((v >= lo - tol) && (v <= hi + tol))
            {
                values.Add(v);
                isMinor.Add(minor);
            }
        }
    }

    /// <summary>
    /// The colour axis: it gives the colour of each value on a scale running from blue at the
    /// low end through cyan, green and yellow to red at the high end.
    /// </summary>
    public class ColorAxis : Axis
    {
        private static readonly int[] s_colors = { 0x0000FF, 0x00FFFF, 0x00FF00, 0xFFFF00, 0xFF0000 };

        internal ColorAxis() : base(true)
        {
        }

        /// <summary>
        /// The colour of a value; values outside the scale take the colour of the nearer end.
        /// </summary>
        public int getColor(double value)
        {
            double min = getMinValue();
            double max = getMaxValue();
            double pos = (max > min) ? (toPixel(value) / getLength()) : 0.5;
            if (double.IsNaN(pos))
                pos = 0.5;
            pos = ChartMath.clamp(0.0, pos, 1.0) * (s_colors.Length - 1);
            int i = Math.Min((int)pos, s_colors.Length - 2);
            double f = pos - i;
            int c0 = s_colors[i];
            int c1 = s_colors[i + 1];
            int ret = 0;
            for (int shift = 0; shift < 24; shift += 8)
            {
                int a = (c0 >> shift) & 0xff;
                int b = (c1 >> shift) & 0xff;
                ret |= (int)Math.Round(a + (b - a) * f) << shift;
            }
            return ret;
        }

        /// <summary>
        /// The lower and upper ends of the colour scale.
        /// </summary>
        internal double[] getRange()
        {
            return new double[] { getMinValue(), getMaxValue() };
        }

        /// <summary>
        /// True when colours run linearly between the ends, so that they can be looked up by value.
        /// </summary>
        internal bool isLinear()
        {
            return !isLog();
        }
    }

    /// <summary>
    /// A mark line at a value of an axis.
    /// </summary>
    public class Mark
    {
        private Axis m_axis;
        internal double value;
        internal int color;
        internal int width = 1;
        // Marks are drawn on the surface.
        internal bool onSurface = true;

        internal Mark(Axis axis, double value, int lineColor)
        {
            m_axis = axis;
            this.value = value;
            color = lineColor;
        }

        /// <summary>
        /// True when the value is within the axis scale.
        /// </summary>
        internal bool isInRange()
        {
            return ChartMath.inRange(m_axis.getMinValue(), value, m_axis.getMaxValue());
        }

        /// <summary>
        /// True when the line is visible: a colour that is not transparent and a width.
        /// </summary>
        internal bool isVisible()
        {
            return (color != Chart.Transparent) && (width > 0);
        }
    }
}
