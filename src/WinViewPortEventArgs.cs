namespace ChartDirector
{

using System;

/// <summary>
/// WinViewPortEventArgs provides the parameters object for WinChartViewer's
/// ViewPortChanged event.
/// </summary>
public class WinViewPortEventArgs : EventArgs
{
    /// <summary>
    /// Both flags are set when the viewer creates the arguments. The public setters let a handler
    /// change them afterwards.
    /// </summary>
    private bool needUpdateChart;
    private bool needUpdateImageMap;

    //
    // Internal Constructor
    //
    internal WinViewPortEventArgs(bool needUpdateChart, bool needUpdateImageMap) 
    {
        this.needUpdateChart = needUpdateChart;
        this.needUpdateImageMap = needUpdateImageMap;
    }

    //
    // Public methods and attributes
    //

    /// <summary>
    /// Determines if the chart or image map need to be redrawn.
    ///
    /// 'true' if need to redraw chart.
    /// 'false' if not need to redraw chart.
    /// </summary>
    public bool NeedUpdateChart
    {
        set { needUpdateChart = value; }
        get { return needUpdateChart; }
    }

    /// <summary>
    /// Determines if the something has happened that requires the image map 
    /// to be redrawn.
    ///
    /// 'true' if need to redraw image map.
    /// 'false' if not need to redraw image map.
    /// </summary>
    public bool NeedUpdateImageMap
    {
        set { needUpdateImageMap = value; }
        get { return needUpdateImageMap; }
    }
}

}
