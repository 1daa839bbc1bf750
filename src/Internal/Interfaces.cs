namespace ChartDirector.Internal
{
    /// <summary>
    /// A source of colours for values, such as a colour axis.
    /// </summary>
    internal interface IColorSource
    {
        /// <summary>
        /// The lowest and highest values of the colour scale.
        /// </summary>
        double[] a();

        /// <summary>
        /// The colour of a value.
        /// </summary>
        int a(double value);

        /// <summary>
        /// True when colours change smoothly between those values.
        /// </summary>
        bool b();
    }

    /// <summary>
    /// Layout parameter of IChartLayer.
    /// </summary>
    internal class LayoutBox
    {
    }

    /// <summary>
    /// Rendering parameter of IChartLayer.
    /// </summary>
    internal class RenderContext
    {
    }
}
