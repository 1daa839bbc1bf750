using System;

namespace ChartDirector
{
    /// <summary>
    /// The YAxis class represents the Primary and Secondary Y-Axes on a chart.
    /// </summary>
    public class YAxis : Axis
    {
        /// <summary>
        /// Created only internally, wrapping a native axis pointer and its parent.
        /// </summary>
        internal YAxis(IntPtr ptr, Object parent) : base(ptr, parent)
        {
        }
    }
}
