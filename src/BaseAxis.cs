using System;

namespace ChartDirector
{
    /// <summary>
    /// The base class for axes - not used directly, but as a return type.
    /// </summary>
    public class BaseAxis : Axis
    {
        // Internal constructor
        internal BaseAxis(IntPtr ptr, Object parent) : base(ptr, parent)
        {
        }
    }
}
