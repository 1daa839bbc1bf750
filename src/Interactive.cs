namespace ChartDirector
{
    /// <summary>
    /// The scroll mode of the WinChartViewer control.
    /// </summary>
    public enum WinChartScrollMode
    {
        /// <summary>
        /// Explicit values start at zero, so Disabled is the default for an unset field of either
        /// enum.
        /// </summary>
        Disabled = 0, ///< viewport will not scroll
        ScrollOnDrag = 1, ///< mouse drag to scroll viewport immediately
        ScrollOnDrop = 2, ///< mouse drag to scroll viewport when mouse released
    }

    /// <summary>
    /// The zoom mode of the WinChartViewer control.
    /// </summary>
    public enum WinChartZoomMode
    {
        Disabled = 0,
        /// <summary>
        /// Zoom modes are mutually exclusive; no value allows both directions.
        /// </summary>
        ZoomIn = 1, ///< zoom in only
        ZoomOut = 2, ///< zoom out only
    }
}
