namespace ChartDirector
{
using System.Collections;
using System.Windows.Forms;

/// <remarks>
/// <para>WinHotSpotEventArgs provides the parameters object for WinChartViewer's
/// ClickHotSpot event.</para>
///
/// <para>In addition to the mouse event parameters (such as the coordinates of
/// the mouse), it also contains the attributes of the image map being clicked.
/// </para>
/// </remarks>
public class WinHotSpotEventArgs : MouseEventArgs
{
    /// <summary>
    /// Held by reference: the indexer setter writes into the table the constructor received, and
    /// both AttrValues and GetAttrValues return that same table.
    /// </summary>
    private Hashtable hotSpotAttrs;

    //
    // Internal Constructor
    //
    internal WinHotSpotEventArgs(MouseEventArgs e, Hashtable hotSpotAttrs) :
        base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
    {
        // Only button, clicks, position and wheel delta are copied from the original mouse event.
        this.hotSpotAttrs = hotSpotAttrs;
    }

    //
    // Public methods and attributes
    //

    /// <remarks>
    /// <para>
    /// The Indexer for the image map attributes. It allows array-like 
    /// manipulation of the attributes in the image map at the mouse pointer
    /// for this event.
    /// </para>
    ///
    /// <para>
    /// For example, hotSpot["id"] returns the id attribute of the image map at
    /// the mouse pointer for this event.
    /// </para>
    /// </remarks>
    public string this[string index]
    {
        // A missing key gives null. A value that is not a string throws InvalidCastException.
        get { return (string)hotSpotAttrs[index]; }
        set { hotSpotAttrs[index] = value; }
    }


    /// <value>
    /// Gets the attribute of the current image map as a Hashtable object.
    /// </value>
    public Hashtable AttrValues
    {
        get { return hotSpotAttrs; }
    }

    public Hashtable GetAttrValues()
    {
        return hotSpotAttrs;
    }
}

}
