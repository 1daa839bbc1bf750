namespace ChartDirector {
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.SessionState;
using ChartDirector.Internal;

public class RazorChartViewer
{
    private const String LOADING = "cacheId";

    private const String IMGID = "cdLoopBack";

    private HttpContextBase m_context;
    private String m_ID;
    private String m_ChartMap;

    private String m_ChartModel;

    private String m_ImageURL;
    private WebImage m_imageBean;

    // ChartMetrics
    private string m_chartMetrics;

    // the content-disposition response header value
    private string contentDisposition;

    // the id to use when saving a temporary chart on server side
    private string m_imageSessionId;

    // extra HTTP Query parameters
    private string extraQueryParam;

    // Keys of the variables in the JavaScript viewer state
    internal const int MarginLeftKey = 0;
    internal const int MarginTopKey = 1;
    internal const int MarginRightKey = 2;
    internal const int MarginBottomKey = 3;
    internal const int ViewPortLeftKey = 4;
    internal const int ViewPortTopKey = 5;
    internal const int ViewPortWidthKey = 6;
    internal const int ViewPortHeightKey = 7;
    internal const int Reserved8Key = 8;
    internal const int Reserved9Key = 9;
    internal const int MouseUsageKey = 10;
    internal const int ScrollDirectionKey = 11;
    internal const int ZoomDirectionKey = 12;
    internal const int ZoomInRatioKey = 13;
    internal const int ZoomOutRatioKey = 14;
    internal const int ZoomInWidthLimitKey = 15;
    internal const int ZoomOutWidthLimitKey = 16;
    internal const int ZoomInHeightLimitKey = 17;
    internal const int ZoomOutHeightLimitKey = 18;
    internal const int MinimumDragKey = 19;
    internal const int Reserved16Key = 20;
    internal const int Reserved17Key = 21;
    internal const int Reserved18Key = 22;
    internal const int SkipKey = 23;
    internal const int CustomAttrsKey = 24;
    internal const int ResetKey = 25;
    internal const int Reserved26Key = 26;
    internal const int Reserved27Key = 27;
    internal const int Reserved28Key = 28;
    internal const int Reserved29Key = 29;
    internal const int Reserved30Key = 30;
    internal const int ImageWidthKey = 31;
    internal const int ImageHeightKey = 32;
    internal const int Reserved33Key = 33;
    internal const int Reserved34Key = 34;
    internal const int Reserved35Key = 35;

    private Dictionary<int, object> jsTable;
    private Dictionary<string, string> customJsAttrs;

    // Default values of the viewer state
    private const WebChartMouseUsage DefaultMouseUsage = WebChartMouseUsage.Default;
    private const WebChartDirection DefaultScrollDirection = WebChartDirection.Horizontal;
    private const WebChartDirection DefaultZoomDirection = WebChartDirection.Horizontal;
    private const double DefaultZoomInRatio = 2;
    private const double DefaultZoomOutRatio = 0.5;
    private const double DefaultZoomInLimit = 0.01;
    private const int DefaultMinimumDrag = 5;

    // Axis types for syncAxisWithViewPort
    private const int _linearAxis = 3;
    private const int _logAxis = 4;
    private const int _dateAxis = 5;

    public RazorChartViewer(HttpContextBase context, String id)
    {
        m_context = context;
        m_ID = (id == null) ? "" : id;
        // Viewer state from the posted hidden field is loaded at once, so properties reflect the
        // client state from construction on.
        LoadState();
    }

    /*
     * Gets or sets the id of this WebChartViewer. It must be unique within the page.
     */
    public String ID
    {
        get
        {
            return m_ID;
        }
        set
        {
            m_ID = value;
        }
    }

    /*
     * Gets or sets the client side image map of the chart.
     */
    public String ImageMap
    {
        get
        {
            return m_ChartMap;
        }

        set
        {
            m_ChartMap = value;
        }
    }

    /*
     * Gets or sets the JavaScript RazorChartViewerModel object used to configure the JavaScript
     * {@link JsChartViewer} that is associated with this WebChartViewer.
     */
    public String ChartModel
    {
        get
        {
            return m_ChartModel;
        }
        set
        {
            m_ChartModel = value;
        }
    }

    /*
     * Gets or sets the URL of the image to display. The WebChartViewer control automatically
     * generates this URL internally. Normally you do not need to set it yourself.
     */
    public String ImageUrl
    {
        get
        {
            return m_ImageURL;
        }

        set
        {
            m_ImageURL = value;
        }
    }

    /*
     * Gets or sets the WebImage object that represents the image and the image map. The
     * WebChartViewer control automatically binds to a WebImage internally. After the control has
     * been generated, you may get the individual pieces of information (such as the image, image
     * map, image URL, chart metrics, etc.) from this WebImage object. Normally you do not need to
     * do so (you may access the various information through the corresponding properties of this
     * WebChartView object).
     */
    public WebImage Image
    {
        get
        {
            return m_imageBean;
        }
        set
        {
            m_imageBean = value;
        }
    }

    /*
     * Gets or sets the chart metrics data of the image. The WebChartViewer control automatically
     * obtains this data from the viewer's Image. Normally you do not need to set it yourself.
     */
    public String ChartMetrics
    {
        get
        {
            return m_chartMetrics;
        }

        set {
            m_chartMetrics = value;
            // An image assigned before keeps its bytes, id and timestamp and only takes the metrics.
            if (m_imageBean == null) {
                m_imageBean = new WebImage();
                m_imageBean.id = System.Guid.NewGuid().ToString().Replace("-", "");
                // The timestamp is in seconds, 60 seconds ahead of now.
                m_imageBean.timeStamp = System.DateTime.Now.Ticks / 10000000 + 60;
            }
            m_imageBean.decodeImageMap(value);
        }
    }

    /*
     * Gets or sets the filename for downloading the image. If the image is to be handled by a
     * browser (or a browser plug-in such as the Adobe Acrobat Reader), this property needs not be
     * set. However, for normal download of the image by a Web browser (which usually does not have
     * the appropriate plug-in), this property should be set to the downloading file name you want,
     * or set to an empty string.
     * 
     * This property will set the "Content-Dispoisition" HTTP response header for the HTML that you
     * generate for downloading the chart image. Refer to the "Content-Disposition" header section
     * in the HTTP specification for details.
     */
    public string ContentDisposition
    {
        get
        {
            return contentDisposition;
        }
        set
        {
            contentDisposition = value;
        }
    }

    /*
     * Gets or sets the id to use when saving a temporary chart on server side. If it is not set,
     * an id derived from the viewer id is used.
     */
    public string ImageSessionId
    {
        get { return m_imageSessionId; }
        set { m_imageSessionId = value; }
    }

    /*
     * Gets or sets the extra HTTP query parameter to add to the image URL.
     */
    internal string ExtraQueryParam {
        get { return extraQueryParam; }
        set { extraQueryParam = value; }
    }

    private string GetImageSessionIdInternal() {
        // An explicit id wins. Otherwise "chart_" plus the viewer id is used, so viewers on one
        // page need distinct ids.
        if (!ChartMath.isNullOrEmpty(m_imageSessionId))
            return m_imageSessionId;
        return "chart_" + GetViewerId();
    }

    internal string GetViewerId() {
        return m_ID;
    }

    /// <summary>
    /// True when the first non-blank character is not '&lt;'. Blank or empty input gives false.
    /// </summary>
    private bool CBIsNormalURL(String url) {
        for (int i = 0; i < url.Length; ++i) {
            char ch = url[i];
            if ((ch != ' ') && (ch != '\t'))
                return '<' != ch;
        }
        return false;
    }

    /*
     * Renders the WebChartViewer control as HTML.
     */
    public string RenderHTML() {
        StringWriter stream = new StringWriter();
        HtmlTextWriter output = new HtmlTextWriter(stream);
        preOutputImage(output);

        // output the img tag
        output.AddStyleAttribute(HtmlTextWriterStyle.BorderWidth, "0px");
        output.AddAttribute(HtmlTextWriterAttribute.Id, GetViewerId());
        output.AddAttribute(HtmlTextWriterAttribute.Src, ImageUrl);
        if (m_imageBean != null) {
            output.AddAttribute(HtmlTextWriterAttribute.Width, m_imageBean.width.ToString());
            output.AddAttribute(HtmlTextWriterAttribute.Height, m_imageBean.height.ToString());
        }
        
        // The script calls initChart only if the client viewer script is loaded. Otherwise nothing
        // happens.
        output.AddAttribute("onload", "(function(j,i){if(j&&j.initChart)j.initChart(i);})(window._jcv,this.id)");

        output.RenderBeginTag(HtmlTextWriterTag.Img);
        output.RenderEndTag();

        postOutputImage(output);
        return stream.ToString();
    }

    internal virtual void preOutputImage(HtmlTextWriter output) {

        // output the stub js used by JsChartViewer
        if (m_enableJsViewer) {
            RenderChartViewer (output);
        }

        // output image map
        if (! ChartMath.isNullOrEmpty(m_ChartMap)) {
            ImageStore.outputImageMap(output, GetViewerId(), m_ChartMap);
        }

        // Allocate a cache ID for the image
        AllocateCacheId();

        // if no image, use a transparent pixel to trigger the img's onload
        if (ChartMath.isNullOrEmpty(m_ImageURL))
            m_ImageURL = "data:image/gif;base64,R0lGODlhAQABAID/AMDAwAAAACH5BAEAAAAALAAAAAABAAEAAAICRAEAOw==";
    }

    private String CBEncodeForJS(String str, String oldStr, String newStr)
    {
        if (null == str)
            return "";
        if (-1 != str.IndexOf(oldStr))
            return str.Replace(oldStr, newStr);
        return str;
    }

    internal virtual void postOutputImage(HtmlTextWriter output) {
    }

    private void AllocateCacheId() {
        // A null result keeps the current ImageUrl.
        string url = ImageStore.getChartImageUrl(m_imageBean, m_context.Request, m_context.Response,
            m_context.Session, GetImageSessionIdInternal(), contentDisposition, extraQueryParam);
        if (url != null)
            ImageUrl = url;
    }

    internal virtual void RenderChartViewer(HtmlTextWriter output) {

        // Runs before the state is encoded, so ranges of pending axes are included in it.
        syncAxis();

        String JsStateId = GetViewerId() + "_JsChartViewerState";
        // The state is HTML-escaped for a single-quoted attribute. '&' is replaced first so the
        // "&#39;" added next is not escaped again.
        output.Write("<input type='hidden' id='" + JsStateId + "' " +
            "name='" + JsStateId + "' value='" + CBEncodeForJS(CBEncodeForJS(encodeJsAttributes(),
            "&", "&amp;"), "'", "&#39;") + "' />");

        String JsCallBackURLId = GetViewerId() + "_callBackURL";
        output.Write("<input type='hidden' id='" + JsCallBackURLId + "' " +
            "name='" + JsCallBackURLId + "' value='" + GetURLWithParam("cdLoopBack=1") + "' />");

        if (!ChartMath.isNullOrEmpty(m_ChartModel))
        {
            String jsModelName = GetViewerId() + "_chartModel";
            output.Write("<script type='text/javascript'>window." + jsModelName + "=" +
        	m_ChartModel + ";</script>");
        }
    }

    /*
     * Get the callback URL with the given query parameter.
     */
    private string GetURLWithParam(string str) {
        return ImageStore.getChartUrl(m_context.Request, m_context.Response, str, extraQueryParam);
    }

    /*
     * Stream the current image to the client through a HttpResponse.
     */
    public byte[] StreamChart() {
        if (m_imageBean == null)
            return null;
        if (m_context != null)
            ImageStore.outputChartImage(m_context.Request, m_context.Response, m_imageBean.image, false, null);
        return m_imageBean.image;
    }

    /*
     * Get the HTML document corresponds to a partial chart update; only the image, image map and
     * JavaScript model will change.
     */
    internal virtual string RenderPartialUpdate(string msg, int timeout) {
        // As in RenderChartViewer, ranges of pending axes are resolved before the state is encoded.
        syncAxis();

        // Always update the cacheId if possible.
        if ((m_imageBean != null) && !ChartMath.isNullOrEmpty(m_context.Request[LOADING]))
            m_imageBean.id = m_context.Request[LOADING];

        // allocate a new cache id if necessary
        AllocateCacheId();

        StringBuilder stream = new StringBuilder(1024);

        // Take charge of updating the image and thus use head3 instead of body1.
        stream.Append("<body><!--CD_SCRIPT this.decodeState(\"")
            .Append(CBEncodeForJS(CBEncodeForJS(CBEncodeForJS(encodeJsAttributes(), "\\", "\\\\"),
            "\"", "\\\""), ">", "\\x3E")).Append("\");");

        if (!ChartMath.isNullOrEmpty(msg)) {
            stream.Append("imgObj.onUpdateCompleted=function() {this._jcv.msgBox(\"");
            int len = msg.Length;
            // Escapes msg for a double-quoted JavaScript string literal.
            for (int i = 0; i < len; ++i) {
                char ch = msg[i];
                switch (ch) {
                case '"':
                    stream.Append("\\\"");
                    break;
                case '\\':
                    stream.Append("\\\\");
                    break;
                case '\n':
                    stream.Append("\\n");
                    break;
                case '\r':
                    stream.Append("\\r");
                    break;
                default:
                    stream.Append(ch);
                    break;
                }
            }
            stream.Append("\",").Append(timeout).Append(");};");
        }

        // A map that starts with '<' (after leading blanks) is markup rather than a URL. It is
        // sent raw in a CD_MAP comment further down instead of being loaded by URL.
        bool hasMap = (!ChartMath.isNullOrEmpty(m_ChartMap)) && CBIsNormalURL(m_ChartMap);
        if (hasMap)
            stream.Append("imgObj.loadImageMap=function(){JsChartViewer.loadMap(this, '")
                .Append(CBEncodeForJS(m_ChartMap, "'", "%27")).Append("');};");

        if (!ChartMath.isNullOrEmpty(m_ImageURL)) {
            if (m_imageBean != null)
                stream.Append("imgBuffer.width='").Append(m_imageBean.width).Append("';imgBuffer.height='")
                    .Append(m_imageBean.height).Append("';");
            stream.Append("imgBuffer.src=\"").Append(CBEncodeForJS(m_ImageURL, "\"", "%22"))
                .Append("\";");
        } else {
            // Need to at least update the state even without a new image
            stream.Append("this.onPartialLoad(false);");
        }

        String jsModelName = GetViewerId() + "_pending_chartModel";
        // An empty model is still written as "{}", so the pending model always replaces the
        // previous one.
        stream.Append("window.").Append(jsModelName).Append("=").Append(
            ChartMath.isNullOrEmpty(m_ChartModel) ? "{}" : m_ChartModel).Append(";");

        stream.Append(" CD_SCRIPT-->");

        if (!hasMap && !ChartMath.isNullOrEmpty(m_ChartMap))
            stream.Append("<!--CD_MAP ").Append(m_ChartMap).Append(" CD_MAP-->");

        stream.Append("</body>");
        return stream.ToString();
    }

    /*
     * Get the HTML document corresponds to a partial chart update by JavaScript; only the image,
     * image map and JavaScript model will change.
     */
    public string PartialUpdateChart(string msg, int timeout) {
        return RenderPartialUpdate(msg, timeout);
    }

    /*
     * Get the HTML document corresponds to a partial chart update by JavaScript; only the image,
     * image map and JavaScript model will change.
     */
    public string PartialUpdateChart(string msg) {
        return PartialUpdateChart(msg, 0);
    }

    /*
     * Get the HTML document corresponds to a partial chart update by JavaScript; only the image,
     * image map and JavaScript model will change.
     */
    public string PartialUpdateChart() {
        return PartialUpdateChart(null, 0);
    }

    /*
     * Returns true if an HTTP request in an image streaming request.
     * 
     * An image streaming request is for retrieving an image without any associated user events. It
     * can either be a WebChartViewer image streaming request, or a RazorChartViewer image streaming
     * request, as well as an image request not associated with any viewer component.
     * 
     * For image streaming requests, there is no need to perform any data processing (such as image
     * coordinate translation, updating data model, etc.), and one can skip such processing to save
     * CPU resources.
     * 
     * @param request A HTTP request.
     * @return True if the request is an image streaming request.
     */
    public static bool IsStreamRequest(HttpRequestBase request) {
        return ImageStore.isStreamRequest(request);
    }

    /*
     * Returns true if an HTTP request is a WebChartViewer or RazorChartViewer request.
     */
    public static bool IsPartialUpdateRequest(HttpRequestBase request) {
        return ImageStore.isLoopBackRequest(request);
    }

    /*
     * Returns the sender clientId of a ChartViewer request.
     */
    public static string GetSenderClientId(HttpRequestBase request) {
        return ImageStore.getSenderClientId(request);
    }

    /*
     * True if the previous HTTP request is for the attachment.
     */
    public bool IsAttachmentRequest() {
        return ImageStore.isAttachmentRequest(m_context.Request);
    }

    private bool LoadState() {
        if (m_context == null)
            return false;
        HttpRequestBase request = m_context.Request;
        if (request == null)
            return false;
        // The field name must match the one written by RenderChartViewer.
        string state = request[GetViewerId() + "_JsChartViewerState"];
        if (state == null)
            return false;
        decodeJsAttributes(state);
        return true;
    }


    //
    // JavaScript Chart Model
    //

    private bool m_enableJsViewer = true;

    private List<AxisSyncEntry> pendingAxis = new List<AxisSyncEntry>();

    /*
     * Gets or sets if the chart viewer control renders JavaScript support to enable chart updates
     * without full page redraw for better performance.
     * 
     * @remarks When enableJsViewer is true (which is the default value), the chart viewer control
     * will output the hidden viewer state, the callback URL and the JavaScript chart model
     * together with the chart image.
     */
    public bool EnableJsViewer
    {
        get { return m_enableJsViewer; }
        set { m_enableJsViewer = value; }
    }

    /*
     * Get the table containing variables in the JavaScript viewer state known to the C# viewer.
     */
    private Dictionary<int, object> GetJsTable() {
        if (jsTable == null)
            jsTable = new Dictionary<int, object>(40);
        return jsTable;
    }

    /*
     * Get the table containing custom attributes in the JavaScript viewer state known to the C#
     * viewer.
     */
    private Dictionary<string, string> CustomJsAttrs {
        get {
            if (customJsAttrs == null)
                customJsAttrs = new Dictionary<string, string>();
            return customJsAttrs;
        }
    }

    /*
     * Set a custom attribute in the JavaScript viewer state.
     * 
     * @param attr the attribute name
     * @param value the attribute value.
     */
    public void SetCustomAttr(string a, string v) {
        CustomJsAttrs[a] = v;
    }

    /*
     * Set a custom attribute in the JavaScript viewer state.
     * 
     * @param attr the attribute name
     * @param value the attribute value.
     */
    public void SetCustomAttr(string a, double v) {
        // Whole numbers within the long range are stored without a fractional part, so 3.0 becomes
        // "3". Others use the invariant culture's formatting, as the client and GetCustomAttr readers
        // expect.
        if (v == Math.Floor(v) && v <= 9223372036854775807.0 && v >= -9223372036854775807.0)
            CustomJsAttrs[a] = ((long)v).ToString();
        else
            CustomJsAttrs[a] = v.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    /*
     * Get a custom attribute in the JavaScript viewer state.
     * 
     * @param attr the attribute name
     * @return the attribute value.
     */
    public string GetCustomAttr(string a) {
        string v;
        CustomJsAttrs.TryGetValue(a, out v);
        return (v == null) ? null : v.ToString();
    }

    private string EncodeJsAttr(object k, object v) {
        if (v is float)
            v = (double)(Single)v;
        if (v is double) {
            // The format is key, one '*', then the number. A double '*' marks a string value.
            return k.ToString() + '*' + ChartMath.formatNumber((double)v);
        } else {
            // Integer types get a single '*' and are read back as numbers. Everything else gets
            // "**" and comes back as a string.
            return k.ToString() + ((v is int || v is short || v is byte) ? "*" : "**") + v;
        }
    }

    private string EncodeJsAttrs<TKey, TValue>(Dictionary<TKey, TValue> dict, string sep) {
        if ((dict == null) || (0 == dict.Count))
            return "";

        string[] ele = new string[dict.Count];
        int count = 0;
        foreach (KeyValuePair<TKey, TValue> pair in dict) {
            if (pair.Value != null)
                ele[count++] = EncodeJsAttr(pair.Key, pair.Value);
        }
        // Null values are skipped, so only the filled part of the array is joined.
        return String.Join(sep, ele, 0, count);
    }

    /// <summary>
    /// Splits "key*number" or "key**text" at the first '*'. It returns the key and gives the value
    /// through v. With no '*', or nothing after it, both come back null.
    /// </summary>
    private string DecodeJsAttr(string s, out object v) {
        int p = s.IndexOf('*');
        // The key itself must not contain '*', since the first '*' ends it.
        if ((-1 == p) || (p == s.Length - 1)) {
            v = null;
            return null;
        }

        if ('*' == s[p + 1])
            v = (s.Length > (p - 2)) ? s.Substring(p + 2) : "";
        else
            v = ChartMath.parseNumber(s.Substring(p + 1));
        return s.Substring(0, p);
    }

    //
    // Apply the various state variables to the viewer
    //
    internal virtual void decodeJsAttributes(string s) {
        // Just to re-initialize. The code below can override the defaults.
        jsTable = new Dictionary<int, object>();
        if (customJsAttrs != null)
            customJsAttrs.Clear();

        if (ChartMath.isNullOrEmpty(s))
            return;
        // Entries are separated by U+001E. Custom attributes inside CustomAttrsKey are separated
        // by U+001F, so neither character may appear in names or values.
        string[] k = s.Split('\u001E');

        for (int i = 0; i < k.Length; ++i) {
            // A bad entry makes int.Parse or the cast throw. Only that entry is dropped, and the
            // rest still load.
            try {
                object v;
                int key = int.Parse(DecodeJsAttr(k[i], out v));
                if (key != SkipKey) {
                    if (key == CustomAttrsKey) {
                        string[] attrs = ((string)v).Split('\u001F');
                        for (int j = 0; j < attrs.Length; ++j) {
                            object w;
                            string attr = DecodeJsAttr(attrs[j], out w);
                            CustomJsAttrs[attr] = w.ToString();
                        }
                    } else
                        jsTable[key] = v;
                }
            } catch (Exception) {
                // Just ignore invalid values.
            }
        }
    }

    private string encodeJsAttributes() {
        // ResetKey is stored as null, and EncodeJsAttrs drops null values, so any incoming reset
        // flag is not sent back.
        SetString(ResetKey, null);

        // Store chart metrics into the viewer state
        if (m_imageBean != null) {
            // Store image width height
            SetDouble(MarginLeftKey, m_imageBean.naturalWidth);
            SetDouble(MarginTopKey, m_imageBean.naturalHeight);
            SetDouble(MarginRightKey, m_imageBean.actualScaleSizeFactor);
            SetDouble(MarginBottomKey, m_imageBean.actualChartSizeFactor);
            SetDouble(ImageWidthKey, m_imageBean.width);
            SetDouble(ImageHeightKey, m_imageBean.height);
        }

        string ret = EncodeJsAttrs(jsTable, "\u001E");
        string custom = EncodeJsAttrs(customJsAttrs, "\u001F");
        // Custom attributes are appended as one "**" string entry under CustomAttrsKey, after the
        // other entries. The U+001E separator is added only when there are other entries.
        return ChartMath.isNullOrEmpty(custom) ? ret :
		(ChartMath.isNullOrEmpty(ret) ? "" : ret + '\u001E') + CustomAttrsKey.ToString() + "**" + custom;
    }

    internal object GetAttr(int id) {
        object v = null;
        if (jsTable != null)
            jsTable.TryGetValue(id, out v);
        return v;
    }

    internal double GetDouble(int id, double def) {
        object v = GetAttr(id);
        if (v == null)
            return def;
        try {
            // Values from the request arrive as strings and are parsed. Values set in this request
            // are already doubles.
            return (v is string) ? ChartMath.parseNumber((string)v) : (double)v;
        } catch {
            return def;
        }
    }

    internal string GetString(int id, string def) {
        object v = GetAttr(id);
        return (v == null) ? def : v.ToString();
    }

    internal void SetDouble(int id, double v) {
        GetJsTable()[id] = v;
    }

    internal void SetString(int id, string v) {
        GetJsTable()[id] = v;
    }
    //
    // The viewer state follows. For viewer follower state, reference the respective APIs for
    // documentation.
    //

    /*
     * The x coordinate of the left boundary of the viewport. This is usually a number between
     * 0 and 1 that represents the relative position of viewport left boundary within the chart
     * image, where 0 represents the left boundary of the chart image and 1 represents the right
     * boundary of the chart image. For example, 0.5 means that the viewport left hand boundary is
     * at 50% position within the chart image.
     * 
     * If zooming or panning is disabled, this x coordinate is always 0.
     */
    public double ViewPortLeft {
        get { return GetDouble(ViewPortLeftKey, 0); }
        set { SetDouble(ViewPortLeftKey, value); }
    }

    /*
     * The x coordinate of the right boundary of the viewport. This is equals to x coordinate of
     * the left boundary of the viewport ({@link #ViewPortLeft }) plus the width of the viewport
     * ({@link #ViewPortWidth}).
     * 
     * If zooming or panning is disabled, this x coordinate is always 1.
     */
    public double ViewPortRight {
        get { return ViewPortLeft + ViewPortWidth; }
    }

    /*
     * The y coordinate of the top boundary of the viewport. This is usually a number between
     * 0 and 1 that represents the relative position of viewport top boundary within the chart
     * image, where 0 represents the top boundary of the chart image and 1 represents the bottom
     * boundary of the chart image. For example, 0.5 means that the viewport top boundary is at 50%
     * position within the chart image.
     * 
     * If zooming or panning is disabled, this y coordinate is always 0.
     */
    public double ViewPortTop {
        get { return GetDouble(ViewPortTopKey, 0); }
        set { SetDouble(ViewPortTopKey, value); }
    }

    /*
     * The y coordinate of the bottom boundary of the viewport. This is equals to y coordinate of
     * the top boundary of the viewport ({@link #ViewPortTop }) plus the height of the viewport
     * ({@link #ViewPortHeight}).
     * 
     * If zooming or panning is disabled, this y coordinate is always 1.
     */
    public double ViewPortBottom {
        get { return ViewPortTop + ViewPortHeight; }
    }

    /*
     * The width of the viewport. This is usually a number between 0 and 1 that represents the
     * relative width of the view port within the chart image, where 1 represents the full width of
     * the chart image. For example, 0.5 means that the viewport width is 50% of the chart image
     * width.
     * 
     * If zooming or panning is disabled, the viewport width is always 1 (i.e. the full width of the
     * chart image).
     */
    public double ViewPortWidth {
        get { return GetDouble(ViewPortWidthKey, 1); }
        set { SetDouble(ViewPortWidthKey, value); }
    }
    /*
     * The height of the viewport. This is usually a number between 0 and 1 that represents the
     * relative height of the view port within the chart image, where 1 represents the full height
     * of the chart image. For example, 0.5 means that the viewport height is 50% of the chart image
     * height.
     * 
     * If zooming or panning is disabled, the viewport height is always 1 (i.e. the full height of
     * the chart image).
     */
    public double ViewPortHeight {
        get { return GetDouble(ViewPortHeightKey, 1); }
        set { SetDouble(ViewPortHeightKey, value); }
    }

    /*
     * Gets or sets the mouse usage for the chart, such as the default usage, scrolling on drag or
     * zooming on drag.
     */
    public WebChartMouseUsage MouseUsage {
        get {
            try {
                // The stored number is truncated to int before the enum cast.
                return (WebChartMouseUsage)(int)GetDouble(MouseUsageKey, 0);
            } catch { return WebChartMouseUsage.Default; }
        }
        set { SetDouble(MouseUsageKey, (int)value); }
    }

    /*
     * Get/Sets the scroll direction.
     */
    public WebChartDirection ScrollDirection {
        get {
            try {
                return (WebChartDirection)(int)GetDouble(ScrollDirectionKey, 0);
            } catch { return WebChartDirection.Horizontal; }
        }
        set { SetDouble(ScrollDirectionKey, (int)value); }
    }

    /*
     * Get/Sets the zoom direction.
     */
    public WebChartDirection ZoomDirection {
        get {
            try {
                return (WebChartDirection)(int)GetDouble(ZoomDirectionKey, 0);
            } catch { return WebChartDirection.Horizontal; }
        }
        set { SetDouble(ZoomDirectionKey, (int)value); }
    }

    /*
     * Gets or sets the zoom-in ratio. If the zoom ratio is smaller than one, zooming in results in
     * a lesser distance between the data points on the X-axis or Y-axis scale. If the zoom ratio is
     * larger than one, zooming in results in a larger distance between the data points.
     */
    public double ZoomInRatio {
        get { return GetDouble(ZoomInRatioKey, 2); }
        // Zero or negative ratios are ignored and the earlier value is kept.
        set { if (value > 0) SetDouble(ZoomInRatioKey, value); }
    }

    /*
     * Gets or sets the zoom-out ratio.
     * <p>
     * By default the zoom-out ratio is 0.5, which is the reciprocal of the zoom-in ratio of 2.
     */
    public double ZoomOutRatio {
        get { return GetDouble(ZoomOutRatioKey, 0.5); }
        set { if (value > 0) SetDouble(ZoomOutRatioKey, value); }
    }

    /*
     * The <code>zoomOutWidthLimit</code> and <code>zoomOutHeightLimit</code> puts a limit on the
     * maximum width and height this viewport can be zoomed out to.
     * 
     * The values are relative to chart image, where 1 indicates the viewport is the same size as
     * the chart image, 0.5 indicates the viewport is half the size of the chart image, and so on.
     * 
     * The default values are 1, which allows zooming out to only 100% of the chart image size.
     */
    public double ZoomOutWidthLimit {
        get { return GetDouble(ZoomOutWidthLimitKey, 1); }
        set { SetDouble(ZoomOutWidthLimitKey, value); }
    }

    /*
     * By default you can keep enlarging the image by zooming till infinity. The
     * <code>zoomInWidthLimit</code> and <code>zoomInHeightLimit</code> puts a limit on the minimum
     * width and height this viewport can be zoomed in to.
     * 
     * The values are relative to chart image, where 1 indicates the viewport is the same size as
     * the chart image, 0.5 indicates the viewport is half the size of the chart image, and so on.
     * 
     * The default values are 0.01, which allows zooming in to 1% of the chart image size.
     * 
     * @param value the limit of the viewport size relative to the chart before it can be zoomed in.
     */
    public double ZoomInWidthLimit {
        get { return GetDouble(ZoomInWidthLimitKey, 0.01); }
        set { SetDouble(ZoomInWidthLimitKey, value); }
    }

    /*
     * The <code>zoomOutWidthLimit</code> and <code>zoomOutHeightLimit</code> puts a limit on the
     * maximum width and height this viewport can be zoomed out to.
     * 
     * The values are relative to chart image, where 1 indicates the viewport is the same size as
     * the chart image, and 0.5 indicates the viewport is half the size of the chart image, and so
     * on.
     * 
     * By default the values are both 1, which allows zooming out to only 100% of the chart image
     * size.
     */
    public double ZoomOutHeightLimit {
        get { return GetDouble(ZoomOutHeightLimitKey, 1); }
        set { SetDouble(ZoomOutHeightLimitKey, value); }
    }

    /*
     * The <code>zoomInWidthLimit</code> and <code>zoomInHeightLimit</code> puts a limit on the
     * minimum width and height this viewport can be zoomed in to.
     */
    public double ZoomInHeightLimit {
        get { return GetDouble(ZoomInHeightLimitKey, 0.01); }
        set { SetDouble(ZoomInHeightLimitKey, value); }
    }

    /*
     * Gets or sets the size in pixels that the mouse drag has to exceed before triggering
     * panning/zooming.
     */
    public int MinimumDrag {
        get { return (int)GetDouble(MinimumDragKey, 5); }
        set { SetDouble(MinimumDragKey, value); }
    }

    //
    // Utility functions
    //

    /*
     * Store the full range of an X or Y axis in the ChartViewer's viewer state. This is an utility
     * method for use in implementing the <code>zoomChart</code> and <code>panChart</code> callback.
     * The full range is necessary to determine the new axis scale when doing zooming and scrolling.
     * 
     * @param id the ID of the X or Y axis. It is typically "x" for the primary X axis, "y" for the
     * primary Y axis, "x2" for the secondary X axis, and "y2" for the secondary Y axis.
     * @param minValue the minimum value of the X or Y axis.
     * @param maxValue the maximum value of the X or Y axis.
     */
    public void setFullRange(string id, double minValue, double maxValue) {
        SetCustomAttr(id + "_min", ChartMath.formatNumber(minValue));
        SetCustomAttr(id + "_max", ChartMath.formatNumber(maxValue));
    }

    /*
     * Similar to setFullRange except the axis is a date/time axis.
     * 
     * @param id the ID of the X or Y axis. It is typically "x" for the primary X axis, "y" for the
     * primary Y axis, "x2" for the secondary X axis, and "y2" for the secondary Y axis.
     * @param minValue the minimum date/time value of the X or Y axis.
     * @param maxValue the maximum date/time value of the X or Y axis.
     */
    public void setFullRange(string id, DateTime minValue, DateTime maxValue) {
        setFullRange(id, Chart.CTime(minValue), Chart.CTime(maxValue));
    }

    /*
     * Gets the value corresponding to the specified viewport position for a given axis.
     * 
     * @param id the ID of the Axis for which the value is required. It is typically "x" for the
     * primary X axis, "y" for the primary Y axis, "x2" for the secondary X axis, or "y2" for the
     * secondary Y axis.
     * @param ratio a number between 0 and 1 represents that relative position between the left
     * boundary (0) and the right bounary (1).
     * @param isLogScale whether the axis is a logarithmic axis or not.
     * @returns the corresponding value on the axis.
     */
    public double getValueAtViewPort(string id, double ratio, bool isLogScale) {
        // Pending axes are resolved first so their full range is present when it is read below.
        syncAxis();

        double Min = ChartMath.parseNumber(GetCustomAttr(id + "_min"));
        double Max = ChartMath.parseNumber(GetCustomAttr(id + "_max"));
        // A zero-width or missing range returns Min for every ratio, which also avoids dividing by
        // zero.
        if (Min == Max)
            return Min;
        else if (!isLogScale)
            return Min + (Max - Min) * ratio;
        else
            return Min * Math.Pow(Math.Abs(Max / Min), ratio);
    }

    /*
     * Gets the value corresponding to the specified viewport position for a given axis. It is a
     * convenience method that just call getValueAtViewPort with isLog=false.
     */
    public double getValueAtViewPort(String id, double ratio) {
        return getValueAtViewPort(id, ratio, false);
    }

    /*
     * Gets the viewport position corresponding to the specified value for a given axis.
     * 
     * @param id the ID of the Axis for which the value is required. It is typically "x" for the
     * primary X axis, "y" for the primary Y axis, "x2" for the secondary X axis, or "y2" for the
     * secondary Y axis.
     * @param value the value on the axis.
     * @param isLogScale whether the axis is a logarithmic axis or not.
     * @returns the relative position between the left boundary (0) and the right bounary (1). Can
     * be negative or larger than 1, for example when zooming is disabled, or when zoom width limits
     * have been defined so the viewport cannot fully cover the axis.
     */
    public double getViewPortAtValue(string id, double value, bool isLogScale) {
        syncAxis();

        double Min = ChartMath.parseNumber(GetCustomAttr(id + "_min"));
        double Max = ChartMath.parseNumber(GetCustomAttr(id + "_max"));
        // Example: Min 0, Max 200, value 50 gives 0.25. Results can fall outside 0..1.
        return isLogScale ? Math.Log(value / Min) / Math.Log(Max / Min) : (value - Min) / (Max - Min);
    }

    /*
     * Gets the viewport position corresponding to the specified value for a given axis. This
     * method is a convenience method that just calls getViewPortAtValue with isLog=false.
     */
    public double getViewPortAtValue(string id, double ratio) {
        return getViewPortAtValue(id, ratio, false);
    }

    /*
     * Synchronizes a linear (non-logarithmic or date/time) axis with the viewport. This will
     * update the scale of the axis to match the range of data visible on the viewport. As a
     * result, the image displayed will exactly match the visible range of viewport.
     * 
     * @param id the ID of the X or Y axis. It is typically "x" for the primary X axis, "y" for the
     * primary Y axis, "x2" for the secondary X axis, and "y2" for the secondary Y axis.
     * @param axis a ChartDirector Axis object. It should be a linear (non-logarithmic or
     * date/time) axis.
     */
    public void syncLinearAxisWithViewPort(string id, Axis axis) {
        syncAxisWithViewPort(axis, id, _linearAxis);
    }

    /*
     * Synchronizes a logarithmic axis with the viewport. This will update the scale of the axis to
     * match the range of data visible on the viewport. As a result, the image displayed will
     * exactly match the visible range of viewport.
     * 
     * @param id the ID of the X or Y axis. It is typically "x" for the primary X axis, "y" for the
     * primary Y axis, "x2" for the secondary X axis, and "y2" for the secondary Y axis.
     * @param axis a ChartDirector Axis object. It should be a logarithmic axis.
     */
    public void syncLogAxisWithViewPort(string id, Axis axis) {
        syncAxisWithViewPort(axis, id, _logAxis);
    }

    /*
     * Synchronizes a date/time axis with the viewport. This will update the scale of the axis to
     * match the range of data visible on the viewport. As a result, the image displayed will
     * exactly match the visible range of viewport.
     * 
     * @param id the ID of the X or Y axis. It is typically "x" for the primary X axis, "y" for the
     * primary Y axis, "x2" for the secondary X axis, and "y2" for the secondary Y axis.
     * @param axis a ChartDirector Axis object. It should be a date/time axis.
     */
    public void syncDateAxisWithViewPort(string id, Axis axis) {
        syncAxisWithViewPort(axis, id, _dateAxis);
    }

    /// <summary>
    /// Sets the axis scale to the part of the stored full range that the viewport covers.
    /// </summary>
    private void syncAxisWithViewPort(Axis axis, string id, int type) {
        double Min = ChartMath.parseNumber(GetCustomAttr(id + "_min"));
        double Max = ChartMath.parseNumber(GetCustomAttr(id + "_max"));
        // With no stored full range, or one of zero width, the axis keeps its own scale and is
        // queued for syncAxis to record its range.
        if (Min != Max) {
            bool isX = !axis.isVertical();
            // Y positions are flipped because viewport top 0 is the image top while a Y axis grows
            // upward. Example: top 0.2 and height 0.3 map to 0.5..0.8 of the axis.
            double p1 = isX ? ViewPortLeft : 1 - ViewPortTop - ViewPortHeight;
            double p2 = isX ? ViewPortLeft + ViewPortWidth : 1 - ViewPortTop;
            switch (type) {
                case _logAxis:
                    axis.setLogScale(getValueAtViewPort(id, p1, true),
                        getValueAtViewPort(id, p2, true));
                    break;
                case _dateAxis:
                    axis.setDateScale(getValueAtViewPort(id, p1, false),
                        getValueAtViewPort(id, p2, false));
                    break;
                default:
                    axis.setLinearScale(getValueAtViewPort(id, p1, false),
                        getValueAtViewPort(id, p2, false));
                    break;
            }

            //no rounding
            axis.setRounding(false, false);
        } else
            pendingAxis.Add(new AxisSyncEntry(axis, id));
    }

    private class AxisSyncEntry {
        internal Axis axis;
        internal string id;
        internal AxisSyncEntry(Axis axisValue, string axisId) {
            axis = axisValue;
            id = axisId;
        }
    }

    // Handles pending ranges in syncAxisWithViewPort
    private void syncAxis() {
        for (int i = 0; i < pendingAxis.Count; ++i) {
            AxisSyncEntry p = pendingAxis[i];
            double Min = ChartMath.parseNumber(GetCustomAttr(p.id + "_min"));
            double Max = ChartMath.parseNumber(GetCustomAttr(p.id + "_max"));
            if (Min == Max) {
                bool isX = !p.axis.isVertical();
                double p1 = isX ? ViewPortLeft : 1 - ViewPortTop - ViewPortHeight;
                // Unlike syncAxisWithViewPort, p2 is the viewport size here, not its far edge.
                double p2 = isX ? ViewPortWidth : ViewPortHeight;
                Min = p.axis.getMinValue();
                Max = p.axis.getMaxValue();
                // The pending axis carries only the visible range, so the full range is projected
                // back from it. The visible span [Min, Max] sits at positions p1 to p1+p2, and Min
                // is solved first. Example: visible 10..20 with p1 = 0.5 and p2 = 0.25 gives Min =
                // (10*0.75 - 20*0.5)/0.25 = -10.
                Min = (Min * (p1 + p2) - Max * p1) / p2;
                // This uses the Min already rewritten on the line above, so the two lines cannot
                // swap. Continuing the example: Max = (20 - 0.25*(-10))/0.75 = 30, so the full
                // range is -10..30 and 0.5..0.75 of it is 10..20.
                Max = (Max - (1 - p1 - p2) * Min) / (p1 + p2);
                setFullRange(p.id, Min, Max);
            }
        }
        pendingAxis.Clear();
    }
}
}
