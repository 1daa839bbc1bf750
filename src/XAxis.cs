using System;

namespace ChartDirector
{
    /// <summary>
    /// The Axis class represents the X-Axis on a chart.
    /// </summary>
    public class XAxis : Axis
    {
        /// <summary>
        /// Created only internally, wrapping a native axis pointer and its parent.
        /// </summary>
        internal XAxis(IntPtr ptr, Object parent) : base(ptr, parent)
        {
        }
    }
}
