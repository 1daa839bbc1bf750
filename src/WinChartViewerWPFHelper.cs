using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;


namespace ChartDirector
{
/// <summary>
/// WPFHotSpotEventArgs is a superset of MouseEventArgs (and hence, MouseButtonEventArgs)
/// with additional information about the chart hot spot on top of mouse information.
/// </summary>
public class WPFHotSpotEventArgs : MouseEventArgs
{
    private Hashtable m_imageMapAttrValues;

    /// <summary>
    /// Only the mouse device, timestamp and stylus are taken from e. RoutedEvent is not copied, so
    /// it has to be assigned before these args are raised. The hashtable is kept by reference, not
    /// copied, and must be non-null for the indexer.
    /// </summary>
    internal WPFHotSpotEventArgs(MouseEventArgs e, Hashtable imageMapAttrValues) : base(e.MouseDevice, e.Timestamp, e.StylusDevice)
    {
        m_imageMapAttrValues = imageMapAttrValues;
    }

    /// <summary>
    /// Gets or sets the ImageMap attribute associated with the hot spot.
    /// </summary>
    /// <param name="index">Attribute id, such as "title", "alt" and "href"</param>
    public string this[string index]
    {
        // A missing attribute reads as null. Setting a key adds or replaces it in the shared
        // table.
        get {return (string) m_imageMapAttrValues[index];}
        set {m_imageMapAttrValues[index] = value;}
    }

    /// <summary>
    /// Gets the hashtable for all ImageMap attributes associated with the hotspot.
    /// </summary>
    public Hashtable AttrValues
    {
        get {return m_imageMapAttrValues;}
    }
}

/// <summary>
/// WPFViewPortEventArgs contains information about the chart view port update.
/// </summary>
public class WPFViewPortEventArgs : WinViewPortEventArgs 
{
    /// <summary>
    /// This adds nothing to WinViewPortEventArgs; it exists so WPF handlers get a WPF-named type.
    /// </summary>
    internal WPFViewPortEventArgs(bool needUpdateChart, bool needUpdateImageMap) : base(needUpdateChart, needUpdateImageMap) {}
}

/// <summary>
/// A WPFSelectionEventArgs is a MouseEventArgs with info about the selection region.
/// </summary>
public class WPFSelectionEventArgs : MouseEventArgs
{
    private double m_viewPortLeft;
    private double m_viewPortTop;
    private double m_viewPortWidth;
    private double m_viewPortHeight;
    private bool m_visible;

    /// <summary>
    /// Like the hot-spot args, this copies only the device, timestamp and stylus from e.
    /// </summary>
    internal WPFSelectionEventArgs(MouseEventArgs e, bool visible, double viewPortLeft, double viewPortTop,
        double viewPortWidth, double viewPortHeight) : base(e.MouseDevice, e.Timestamp, e.StylusDevice)
    {
        m_visible = visible;
        m_viewPortLeft = viewPortLeft;
        m_viewPortTop = viewPortTop;
        m_viewPortWidth = viewPortWidth;
        m_viewPortHeight = viewPortHeight;
    }

    public bool Visible
    {
        set {m_visible = value;}
        get {return m_visible;}
    }

    public double ViewPortLeft
    {
        set {m_viewPortLeft = value;}
        get {return m_viewPortLeft;}
    }

    public double ViewPortTop
    {
        set {m_viewPortTop = value;}
        get {return m_viewPortTop;}
    }

    public double ViewPortWidth
    {
        set {m_viewPortWidth = value;}
        get {return m_viewPortWidth;}
    }

    public double ViewPortHeight
    {
        set {m_viewPortHeight = value;}
        get {return m_viewPortHeight;}
    }
};

} // namespace
