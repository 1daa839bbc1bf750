namespace ChartDirector
{

using System;
using System.Web.UI;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using ChartDirector.Internal;

/// <summary>
/// WebChartViewer is used for displaying interactive charts in ASP.NET web
/// applications.
/// </summary>
[ToolboxData("<{0}:WebChartViewer runat=server></{0}:WebChartViewer>")]
[Description("ChartDirector for .NET WebChartViewer Control")]
[ToolboxBitmap(typeof(WebChartViewer), "webchartviewericon.png")]
public class WebChartViewer : WebChartImage, IPostBackEventHandler
{
    //
    // WebChartViewer events
    //

    /// <summary>
    /// This event is triggered when the web page is posted back by clicking
    /// on a hot spot of the chart.
    /// </summary>
    [Category("Action")]
    public event WebHotSpotEventHandler ClickHotSpot;

    /// <summary>
    /// A virtual member that is called when ClickHotSpot is raised.
    /// </summary>
    /// <param name = "e">The arguments of ClickHotSpot event.</param>
    protected virtual void OnClickHotSpot(WebHotSpotEventArgs e)
    {
        if (ClickHotSpot != null)
            ClickHotSpot(this, e);
    }

    /// <summary>
    /// This event is triggered when the web page is posted back because the
    /// view port has changed.
    /// </summary>
    [Category("Action")]
    public event EventHandler ViewPortChanged;

    /// <summary>
    /// A virtual member that is called when ViewPortChanged is raised.
    /// </summary>
    /// <param name = "e">The arguments of ViewPortChanged event.</param>
    protected virtual void OnViewPortChanged(EventArgs e)
    {
        if (ViewPortChanged != null)
            ViewPortChanged(this, e);
    }

    //
    // Event dispatcher
    //

    private const string EventArg_ViewPortChanged = "ViewPortChanged";

    /// <summary>
    /// Handles events triggered by HTML form post back.
    /// </summary>
    /// <param name="eventArgument">The HTML form post back parameters.</param>
    public void RaisePostBackEvent(string eventArgument)
    {
        // Any argument other than the exact ViewPortChanged string, including null or empty, is
        // passed to WebHotSpotEventArgs as a hot spot click.
        if (eventArgument == EventArg_ViewPortChanged)
            OnViewPortChanged(new EventArgs());
        else
            OnClickHotSpot(new WebHotSpotEventArgs(eventArgument));
    }

    //
    // Other public methods and properties
    //

    /// <summary>
    /// Get a JavaScript statements for post this viewer as if clicking on 
    /// the specified image map area.
    /// </summary>
    public string GetPostBackURL()
    {
        return GetPostBackURL(null);
    }

    /// <summary>
    /// Get a JavaScript statements for post this viewer as if clicking on 
    /// the specified image map area with a cookie. The cookie can then
    /// be read when handling the ClickHotSpot or ViewPortChanged event.
    /// </summary>
    /// <param name="cookie">The cookie to post to ReadCookie.</param>
    public string GetPostBackURL(string cookie)
    {
        // The brace placeholders are kept literally in the post back argument. A cookie, when
        // given, follows a \x1e separator. A null cookie adds nothing, so the parameterless
        // overload gives the same post back without a cookie.
        string ret = "{escape_js}{queryParam}{noescape_js}";
        if (cookie != null)
            ret += "\x1e" + "cookie=" + cookie;
        return "javascript:" + Page.ClientScript.GetPostBackEventReference(
            this, ret);
    }


    internal override void RenderChartViewer(HtmlTextWriter output)
    {
        // Queued axis syncs are resolved before anything is rendered, so full ranges derived from
        // the drawn chart are already set when the viewer state goes out.
        filterPendingSyncRequest();

        //
        // Default signature for post backs triggered by change of view port
        // 
        SetStateString(25, null);

        base.RenderChartViewer(output);


        //
        // Register JavaScript for viewer event handling, so that a change of
        // view port posts back the page.
        // 
        string script = "<script type='text/javascript'>" +
            "if (window.JsChartViewer) { var v = JsChartViewer.get('" + ClientID +
            "'); if (!v.onViewPortChanged) v.onViewPortChanged = function() { " + Page.ClientScript.GetPostBackEventReference(
                this, EventArg_ViewPortChanged) + "; }};</script>";
        // The key includes ClientID, so each viewer on a page gets its own script, and registering
        // the same key twice for the same type adds it only once. The script does nothing if
        // JsChartViewer is not loaded, and it leaves an onViewPortChanged handler that is already
        // set on the client untouched.
        Page.ClientScript.RegisterStartupScript(typeof(Page), ClientID +
            "_StartUp", script);
    }

    /// <summary>
    /// Partial updates resolve queued axis syncs and clear the same slot 25 as full rendering.
    /// </summary>
    internal override string RenderPartialUpdate(string msg, int timeout)
    {
        filterPendingSyncRequest();

        //
        // Default signature for post backs triggered by change of view port
        // 
        SetStateString(25, null);

        return base.RenderPartialUpdate(msg, timeout);
    }

    /// <summary>
    /// Determines if the post back is a ViewPortChanged event.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool IsViewPortChangedEvent
    {
        get
        {
            // True only when slot 25 holds a non-zero number. An unset slot reads as 0 and gives
            // false.
            return GetStateDouble(25, 0) != 0;
        }
    }

    /// <summary>
    /// The cursor that appears when the mouse can click to zoom in.
    /// </summary>
    [Category("Zoom and Scroll")]
    [DefaultValue(null)]
    [Description("The cursor that appears when the mouse can click to zoom in.")]
    public string ZoomInCursor
    {
        set { SetStateString(20, value); }
        get { return GetStateString(20, null); }
    }

    /// <summary>
    /// The cursor that appears when the mouse can click to zoom out.
    /// </summary>
    [Category("Zoom and Scroll")]
    [DefaultValue(null)]
    [Description("The cursor that appears when the mouse can click to zoom out.")]
    public string ZoomOutCursor
    {
        set { SetStateString(21, value); }
        get { return GetStateString(21, null); }
    }

    /// <summary>
    /// The cursor that appears when the mouse is in zoom in/out mode, but the
    /// zoom in/out limit has been reached.
    /// </summary>
    [Category("Zoom and Scroll")]
    [DefaultValue(null)]
    [Description("The cursor that appears when the mouse is in zoom in/out mode, but the zoom in/out limit has been reached.")]
    public string NoZoomCursor
    {
        set { SetStateString(26, value); }
        get { return GetStateString(26, null); }
    }

    /// <summary>
    /// The cursor that appears when the mouse can drag to scroll.
    /// </summary>
    [Category("Zoom and Scroll")]
    [DefaultValue(null)]
    [Description("The cursor that appears when the mouse can drag to scroll.")]
    public string ScrollCursor
    {
        set { SetStateString(22, value); }
        get { return GetStateString(22, null); }
    }

    /// <summary>
    /// The border width of the zoom/scroll region selection box.
    /// </summary>
    [Category("Zoom and Scroll")]
    [DefaultValue(2)]
    [Description("The border width of the zoom/scroll region selection box.")]
    public int SelectionBorderWidth
    {
        set { SetStateDouble(8, value); }
        get { return (int)GetStateDouble(8, 2); }
    }

    /// <summary>
    /// The border color of the zoom/scroll region selection box.
    /// </summary>
    [Category("Zoom and Scroll")]
    [DefaultValue(typeof(Color), "Black")]
    [Description("The border color of the zoom/scroll region selection box.")]
    public Color SelectionBorderColor
    {
        // Stored as an HTML color string. A stored value that ColorTranslator cannot parse reads
        // back as Black instead of throwing.
        set { SetStateString(9, ColorTranslator.ToHtml(value)); }
        get {
            try
            {
                return ColorTranslator.FromHtml(GetStateString(9, "Black"));
            }
            catch (Exception) {
                return Color.Black;
            }
        }
    }

    /// <summary>
    /// The left position of the current view port, expressed as a ratio of the
    /// width of the container.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public double ViewPortLeft
    {
        get { return GetStateDouble(4, 0); }
        set { SetStateDouble(4, value); }
    }

    /// <summary>
    /// The right position of the current view port, expressed as a ratio of
    /// the width of the container.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public double ViewPortRight
    {
        // Derived, not stored: left 0.25 with width 0.5 gives right 0.75. Setting ViewPortLeft or
        // ViewPortWidth moves this edge.
        get { return ViewPortLeft + ViewPortWidth; }
    }

    /// <summary>
    /// The top position of the current view port, expressed as a ratio of the
    /// height of the container.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public double ViewPortTop
    {
        get { return GetStateDouble(5, 0); }
        set { SetStateDouble(5, value); }
    }

    /// <summary>
    /// The bottom position of the current view port, expressed as a ratio of
    /// the height of the container.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public double ViewPortBottom
    {
        // Derived like ViewPortRight: top 0.2 with height 0.5 gives bottom 0.7.
        get { return ViewPortTop + ViewPortHeight; }
    }

    /// <summary>
    /// The width of the view port, expressed as a ratio of the width of the
    /// container.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public double ViewPortWidth
    {
        // Defaults to 1, so an unset view port spans the whole container width. ViewPortHeight
        // does the same for height.
        get { return GetStateDouble(6, 1); }
        set { SetStateDouble(6, value); }
    }

    /// <summary>
    /// The height of the view port, expressed as a ratio of the height of the
    /// container.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public double ViewPortHeight
    {
        get { return GetStateDouble(7, 1); }
        set { SetStateDouble(7, value); }
    }

    private const WebChartMouseUsage MouseUsage_Default =
        WebChartMouseUsage.Default;

    /// <summary>
    /// Determines if the mouse is used for scolling or zooming.
    /// </summary>
    [Category("Zoom and Scroll")]
    [DefaultValue(WebChartMouseUsage.Default)]
    [Description("Determines if the mouse is used for scolling or zooming.")]
    public WebChartMouseUsage MouseUsage
    {
        // Enum values are kept as doubles in the state and cast back through int on read.
        set { SetStateDouble(10, (double)value); }
        get {
            try
            {
                return (WebChartMouseUsage)((int)GetStateDouble(10, 0));
            }
            catch
            {
                return MouseUsage_Default;
            }
        }
    }

    private const WebChartDirection ScrollDirection_Default =
        WebChartDirection.Horizontal;

    /// <summary>
    /// Determines whether to scroll horizontally or vertically or both for
    /// mouse drag scrolling.
    /// </summary>
    [Category("Zoom and Scroll")]
    [DefaultValue(WebChartDirection.Horizontal)]
    [Description("Determines whether to scroll horizontally or vertically or both for mouse drag scrolling.")]
    public WebChartDirection ScrollDirection
    {
        set { SetStateDouble(11, (double)value); }
        get {
            try
            {
                return (WebChartDirection)((int)GetStateDouble(11, 0));
            }
            catch
            {
                return ScrollDirection_Default;
            }
        }
    }

    private const WebChartDirection ZoomDirection_Default =
        WebChartDirection.Horizontal;

    /// <summary>
    /// Determines whether to zoom horizontally or vertically or both.
    /// </summary>
    [Category("Zoom and Scroll")]
    [DefaultValue(WebChartDirection.Horizontal)]
    [Description("Determines whether to zoom horizontally or vertically or both.")]
    public WebChartDirection ZoomDirection
    {
        set { SetStateDouble(12, (double)value); }
        get {
            try
            {
                return (WebChartDirection)((int)GetStateDouble(12, 0));
            }
            catch
            {
                return ZoomDirection_Default;
            }
        }
    }

    private const double ZoomInRatio_Default = 2;

    /// <summary>
    /// The zoom in ratio for each zoom in mouse click. Should be greater than
    /// 1.
    /// </summary>
    [Category("Zoom and Scroll")]
    [DefaultValue(ZoomInRatio_Default)]
    [Description("The zoom in ratio for each zoom in mouse click. Should be greater than 1.")]
    public double ZoomInRatio
    {
        // Zero or negative values are ignored and the previous ratio is kept. Values between 0 and
        // 1 are still accepted.
        set { if (value > 0) SetStateDouble(13, value); }
        get { return GetStateDouble(13, ZoomInRatio_Default); }
    }

    private const double ZoomOutRatio_Default = 0.5;

    /// <summary>
    /// The zoom out ratio for each zoom out mouse click. Should be less than
    /// 1.
    /// </summary>
    [Category("Zoom and Scroll")]
    [DefaultValue(ZoomOutRatio_Default)]
    [Description("The zoom out ratio for each zoom out mouse click. Should be less than 1.")]
    public double ZoomOutRatio
    {
        // As with ZoomInRatio, only positive values are stored.
        set { if (value > 0) SetStateDouble(14, value); }
        get { return GetStateDouble(14, ZoomOutRatio_Default); }
    }

    private const double ZoomOutWidthLimit_Default = 1;

    /// <summary>
    /// The maximum width of the view port that can be zoomed out to, expressed
    /// as a ratio of the total viewable region.
    /// </summary>
    [Category("Zoom and Scroll")]
    [DefaultValue(ZoomOutWidthLimit_Default)]
    [Description("The maximum width of the view port that can be zoomed out to, expressed as a ratio of the total viewable region.")]
    public double ZoomOutWidthLimit
    {
        set { SetStateDouble(16, value); }
        get { return GetStateDouble(16, ZoomOutWidthLimit_Default); }
    }

    private const double ZoomInWidthLimit_Default = 0.01;

    /// <summary>
    /// The minimum width of the view port that can be zoomed in to, expressed
    /// as a ratio of the total viewable region.
    /// </summary>
    [Category("Zoom and Scroll")]
    [DefaultValue(ZoomInWidthLimit_Default)]
    [Description("The minimum width of the view port that can be zoomed in to, expressed as a ratio of the total viewable region.")]
    public double ZoomInWidthLimit
    {
        set { SetStateDouble(15, value); }
        get { return GetStateDouble(15, ZoomInWidthLimit_Default); }
    }

    private const double ZoomOutHeightLimit_Default = 1;

    /// <summary>
    /// The maximum height of the view port that can be zoomed out to,
    /// expressed as a ratio of the total viewable region.
    /// </summary>
    [Category("Zoom and Scroll")]
    [DefaultValue(ZoomOutHeightLimit_Default)]
    [Description("The maximum height of the view port that can be zoomed out to, expressed as a ratio of the total viewable region.")]
    public double ZoomOutHeightLimit
    {
        set { SetStateDouble(18, value); }
        get { return GetStateDouble(18, ZoomOutHeightLimit_Default); }
    }

    private const double ZoomInHeightLimit_Default = 0.01;

    /// <summary>
    /// The minimum height of the view port that can be zoomed in to, expressed
    /// as a ratio of the total viewable region.
    /// </summary>
    [Category("Zoom and Scroll")]
    [DefaultValue(ZoomInHeightLimit_Default)]
    [Description("The minimum width of the view port that can be zoomed in to, expressed as a ratio of the total viewable region.")]
    public double ZoomInHeightLimit
    {
        set { SetStateDouble(17, value); }
        get { return GetStateDouble(17, ZoomInHeightLimit_Default); }
    }

    private const int MinimumDrag_Default = 5;

    /// <summary>
    /// The minimum mouse drag distance before it will be treated as a real
    /// drag. This avoids small mouse vibrations from triggering zoom/scroll
    /// operations.
    /// </summary>
    [Category("Zoom and Scroll")]
    [DefaultValue(MinimumDrag_Default)]
    [Description("The minimum mouse drag distance before it will be treated as a real drag. This avoids small mouse vibrations from triggering zoom/scroll operations.")]
    public int MinimumDrag
    {
        set { SetStateDouble(19, value); }
        get { return (int)GetStateDouble(19, MinimumDrag_Default); }
    }


    /// <summary>
    /// Sets the full x/y-axis range so that the viewer can determine the axis
    /// value at any given position. This is the full possible x/y-axis range,
    /// and not the visible x/y-axis range.
    ///
    /// The id parameter distinguishes between the x and y axes. Typically, it
    /// is 'x' and 'y'.
    /// 
    /// The minValue and maxValue parameters are the min and max values for the
    /// axis.
    /// </summary>
    public void setFullRange(string id, double minValue, double maxValue)
    {
        // The range is kept as custom attributes keyed id + "_min" and id + "_max". A later call
        // with the same id replaces both. The lookups and axis syncs below read these same keys.
        SetCustomAttr(id + "_min", ChartMath.formatNumber(minValue));
        SetCustomAttr(id + "_max", ChartMath.formatNumber(maxValue));
    }

    /// <summary>
    /// Sets the full x/y-axis range so that the viewer can determine the axis
    /// value at any given position. This is the full possible x/y-axis range,
    /// and not the visible x/y-axis range.
    ///
    /// The id parameter distinguishes between the x and y axes. Typically, it
    /// is 'x' and 'y'.
    /// 
    /// The minValue and maxValue parameters are the min and max values for the
    /// axis.
    /// </summary>
    public void setFullRange(string id, DateTime minValue, DateTime maxValue)
    {
        // Dates are converted with Chart.CTime, so the stored range uses the same numbers that
        // syncDateAxisWithViewPort passes to setDateScale.
        setFullRange(id, Chart.CTime(minValue), Chart.CTime(maxValue));
    }

    /// <summary>
    /// Gets the axis value at the given position of the view port, expressed
    /// as a ratio of the full range.
    /// </summary>
    public double getValueAtViewPort(string id, double ratio, bool isLogScale)
    {
        // Resolve queued syncs first, so a range that was waiting on the drawn chart is available
        // to this lookup.
        filterPendingSyncRequest();
        double minValue = ChartMath.parseNumber(GetCustomAttr(id + "_min"));
        double maxValue = ChartMath.parseNumber(GetCustomAttr(id + "_max"));

        // Equal bounds mean there is no usable range, so min is returned for any ratio. Linear:
        // min 0, max 200, ratio 0.25 gives 50. Log: min 10, max 1000, ratio 0.5 gives 10 * 100^0.5
        // = 100. Abs keeps Pow defined when the bounds differ in sign.
        if (minValue == maxValue) 
            return minValue; 
        else if (!isLogScale)
            return minValue + (maxValue - minValue) * ratio;
        else
            return minValue * Math.Pow(Math.Abs(maxValue / minValue), ratio);
    }

    /// <summary>
    /// Gets the axis value at the given position of the view port, expressed
    /// as a ratio of the full range.
    /// </summary>
    public double getValueAtViewPort(string id, double ratio)
    {
        return getValueAtViewPort(id, ratio, false);
    }

    /// <summary>
    /// Gets the mapping of a value to a position in the view port.
    /// </summary>
    public double getViewPortAtValue(string id, double value, bool isLogScale)
    {
        filterPendingSyncRequest();
        double minValue = ChartMath.parseNumber(GetCustomAttr(id + "_min"));
        double maxValue = ChartMath.parseNumber(GetCustomAttr(id + "_max"));
        // This is the inverse of getValueAtViewPort. Linear: 50 in 0 to 200 gives 0.25. Log: 100
        // in 10 to 1000 gives ln 10 / ln 100 = 0.5.
        if (!isLogScale) 
            return (value - minValue) / (maxValue - minValue); 
        else
            return Math.Log(value / minValue) / Math.Log(maxValue / minValue);
    }

    /// <summary>
    /// Gets the mapping of a value to a position in the view port.
    /// </summary>
    public double getViewPortAtValue(string id, double ratio)
    {
        return getViewPortAtValue(id, ratio, false);
    }

    /// <summary>
    /// Synchronize a linear scale axis to the view port.
    /// </summary>
    public void syncLinearAxisWithViewPort(string id, Axis axis)
    {
        SyncAxis(axis, id, 3);
    }

    /// <summary>
    /// Synchronize a log scale axis to the view port.
    /// </summary>
    public void syncLogAxisWithViewPort(string id, Axis axis)
    {
        SyncAxis(axis, id, 4);
    }

    /// <summary>
    /// Synchronize a date scale axis to the view port.
    /// </summary>
    public void syncDateAxisWithViewPort(string id, Axis axis)
    {
        SyncAxis(axis, id, 5);
    }

    //
    // Internal methods
    //

    private class AxisSyncEntry
    {
        internal Axis TargetAxis;
        internal string AxisId;

        internal AxisSyncEntry(Axis axis, string id)
        {
            this.TargetAxis = axis;
            this.AxisId = id;
        }
    };

    /// <summary>
    /// Axes whose full range was unknown when they were synced wait here until
    /// filterPendingSyncRequest runs, which empties the list each time.
    /// </summary>
    private ArrayList pendingSyncList = new ArrayList();

    /// <summary>
    /// scaleType codes: 3 linear, 4 log, 5 date. Any other code also gives a linear scale.
    /// </summary>
    private void SyncAxis(Axis axis, string id, int scaleType)
    {
        double minValue = ChartMath.parseNumber(GetCustomAttr(id + "_min"));
        double maxValue = ChartMath.parseNumber(GetCustomAttr(id + "_max"));

        // Equal bounds mean no full range has been set for this id yet.
        if (minValue != maxValue)
        {
            bool isHorizontalAxis = !axis.isVertical();
            // Vertical positions are flipped because the view port top is measured downward, while
            // the value ratio grows from the bottom. Top 0.2 with height 0.5 gives start 0.3 and
            // end 0.8.
            double start = isHorizontalAxis ? ViewPortLeft : 1 - ViewPortTop -
                ViewPortHeight;
            double end = isHorizontalAxis ? ViewPortLeft + ViewPortWidth : 1 -
                ViewPortTop;

            switch (scaleType)
            {
                case 4:
                    axis.setLogScale(getValueAtViewPort(id, start, true),
                        getValueAtViewPort(id, end, true));
                    break;
                case 5:
                    axis.setDateScale(getValueAtViewPort(id, start, false),
                        getValueAtViewPort(id, end, false));
                    break;
                default:
                    axis.setLinearScale(getValueAtViewPort(id, start, false),
                        getValueAtViewPort(id, end, false));
                    break;
            }

            // Rounding is turned off for both ends, so the axis is not stretched past the values
            // computed above and matches the view port.
            axis.setRounding(false, false);
        }
        else
        {
            //
            // If these functions are called before the chart has been drawn, no min/max
            // information is available. We queue the request for processing later.
            //

            pendingSyncList.Add(new AxisSyncEntry(axis, id));
        }
    }

    /// <summary>
    /// We handle the pending operations that cannot be handled previously as
    /// they require chart calculation results.
    /// </summary>
    private void filterPendingSyncRequest()
    {
        // Entries whose range has become known in the meantime are dropped without being applied.
        for (int i = 0; i < pendingSyncList.Count; ++i)
        {
            AxisSyncEntry dummy = (AxisSyncEntry)pendingSyncList[i];
            double minValue = ChartMath.parseNumber(GetCustomAttr(dummy.AxisId + "_min"));
            double maxValue = ChartMath.parseNumber(GetCustomAttr(dummy.AxisId + "_max"));

            if (minValue == maxValue)
            {
                //
                // The min/max is determined by the data, and the view port
                // defines which part of the x/y axes are visible. By
                // reverse-engineering the view port information, we can
                // determine the min/max information the axis. Together, they
                // will re-construct the view port the next time the chart is
                // drawn.
                //

                bool isHorizontalAxis = !dummy.TargetAxis.isVertical();
                double start = isHorizontalAxis ? ViewPortLeft : 1 -
                    ViewPortTop - ViewPortHeight;
                double len = isHorizontalAxis ? ViewPortWidth : ViewPortHeight;
                minValue = dummy.TargetAxis.getMinValue();
                maxValue = dummy.TargetAxis.getMaxValue();
                // Solve for a full range in which the axis's drawn min and max sit at start and
                // start + len. Example: start 0.25, len 0.5 and axis 100 to 200 give a full min of
                // (75 - 50) / 0.5 = 50. The full max is then (200 - 0.25 * 50) / 0.75 = 250.
                // Check: 50 + 200 * 0.25 = 100 and 50 + 200 * 0.75 = 200. The second line uses the
                // new minValue, so the two lines must stay in this order.
                minValue = (minValue * (start + len) - maxValue * start) / len;
                maxValue = (maxValue - (1 - start - len) * minValue) / (start + len);
                setFullRange(dummy.AxisId, minValue, maxValue);
            }
        }

        // The list is cleared after every pass, so each queued request is handled once.
        pendingSyncList.Clear();	
    }
}

}
