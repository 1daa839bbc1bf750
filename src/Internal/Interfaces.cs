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
        double[] getRange();

        /// <summary>
        /// The colour of a value.
        /// </summary>
        int getColor(double value);

        /// <summary>
        /// True when the colours run linearly between those values.
        /// </summary>
        bool isLinear();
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
