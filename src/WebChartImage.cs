using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.IO;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using ChartDirector.Internal;

namespace ChartDirector {
    /// <summary>
    /// WebChartImage serves as an abstract base class for displaying a chart as an image on a web page using
    /// ASP.NET.
    /// </summary>
    public abstract class WebChartImage: System.Web.UI.WebControls.Image, IPostBackDataHandler {
        private const string ChartRequestHandlerName = "ChartDirectorChartImage";
        private const string ImageMapRequestHandlerName = "cdImageMap";
        private const string ChartUpdateStreamName = "cdDirectStream";
        private const string PartialUpdateChartName = "cdPartialUpdate";
        private const string AttachmentRequestName = "cdAttachment";

        private const string CacheIdParam = "cacheId";
        private const string SimulateLoopBackParam = "cdLoopBack";
        private const string FileNameParam = "cdFilename";

        // The image map for this chart.
        private string imageMapStorage = null;

        // The ChartDirector chart model object.
        private string chartModelJsonCode = null;

        // The actual chart image.
        private WebImage chartImage;
        private string chartImageMetrics = null;

        /// <summary>
        /// The chart size mode. Controls how the chart image is to be fitted inside the chart viewer.
        /// </summary>
        private WebChartSizeMode chartSizeMode;

        /// <summary>
        /// The file name to use when the browser saves the chart image as a file.
        /// </summary>
        private string contentDisposition;

        private string imageSessionId;

        private string extraQueryParam;

        // Keys of the entries in the viewer state.
        internal const int StateKeySlot0 = 0;
        internal const int StateKeySlot1 = 1;
        internal const int StateKeySlot2 = 2;
        internal const int StateKeySlot3 = 3;
        internal const int StateKeySlot4 = 4;
        internal const int StateKeySlot5 = 5;
        internal const int StateKeySlot6 = 6;
        internal const int StateKeySlot7 = 7;
        internal const int StateKeySlot8 = 8;
        internal const int StateKeySlot9 = 9;
        internal const int StateKeySlot10 = 10;
        internal const int StateKeySlot11 = 11;
        internal const int StateKeySlot12 = 12;
        internal const int StateKeySlot13 = 13;
        internal const int StateKeySlot14 = 14;
        internal const int StateKeySlot15 = 15;
        internal const int StateKeySlot16 = 16;
        internal const int StateKeySlot17 = 17;
        internal const int StateKeySlot18 = 18;
        internal const int StateKeySlot19 = 19;
        internal const int StateKeySlot20 = 20;
        internal const int StateKeySlot21 = 21;
        internal const int StateKeySlot22 = 22;
        internal const int StateKeySlot23 = 23;
        internal const int StateKeySlot24 = 24;
        internal const int StateKeySlot25 = 25;
        internal const int StateKeySlot26 = 26;
        internal const int StateKeyWidth = 31;
        internal const int StateKeyHeight = 32;

        private Hashtable stateAttrsStorage;
        private Hashtable customAttrsStorage;
        private bool enableJsViewer = true;

        /// <summary>
        /// Constructs a web chart.
        /// </summary>
        public WebChartImage()
        {
            // The default size is 300x200 until a chart or page markup sets another size.
            Width = 300;

            Height = 200;
        }

        /// <summary>
        /// The image map generated for the most recent chart displayed on this WebChartImage.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string ImageMap
        {
            get { return imageMapStorage; }
            set { imageMapStorage = value; }
        }		
        


        /// <summary>
        /// The ChartDirector chart model object in Javascript format.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string ChartModel
        {
            get { return chartModelJsonCode; }
            set { chartModelJsonCode = value; }
        }


        /// <summary>
        /// The URL of the chart image.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override string ImageUrl
        {
            get { return base.ImageUrl; }
            set { base.ImageUrl = value; }
        }

        /// <summary>
        /// The ChartDirector chart used in the WebChartImage.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public WebImage Image
        {
            get { return chartImage; }
            set { chartImage = value; }
        }

        /// <summary>
        /// The metrics of the chart used in the WebChartImage.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string ChartMetrics
        {
            get { return chartImageMetrics; }
            set {
                chartImageMetrics = value;
                // An image assigned before keeps its bytes, id and timestamp and only takes the
                // metrics. Otherwise a new one gets a fresh cache key without dashes.
                if (chartImage == null) {
                    chartImage = new WebImage();
                    chartImage.id = Guid.NewGuid().ToString().Replace("-", "");
                    // The timestamp is in whole seconds, since ticks are 100 ns and 10,000,000 ticks
                    // make a second, plus 60; for example, ticks of 5,000,000,000 give 500 + 60 = 560.
                    chartImage.timeStamp = DateTime.Now.Ticks/10000000 + 60; //expires after 1 minute
                }
                chartImage.decodeImageMap(chartImageMetrics);
            }
        }

        /// <summary>
        /// Controls how the chart image is to be fitted inside the chart viewer.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(WebChartSizeMode.AutoSize)]
        [Description("Controls how the chart image is to be fitted inside the chart viewer")]
        public WebChartSizeMode ChartSizeMode
        {
            get { return chartSizeMode; }
            set { chartSizeMode = value; }
        }

        /// <summary>
        /// The file name to use when the browser saves the chart image as a file.
        /// </summary>
        [DefaultValue(null)]
        [Description("The file name to use when the browser saves the chart image as a file (eg. when " +
            "the user right clicks on the chart and selects 'Save Picture As'). ")]
        [Category("Behavior")]
        public string ContentDisposition
        {
            get { return contentDisposition; }
            set { contentDisposition = value; }
        }

        /// <summary>
        /// The name of the session variable for storing the chart image.
        /// </summary>
        [DefaultValue(null)]
        [Description("The name of the session variable for storing the chart image.")]
        public string ImageSessionId
        {
            get { return imageSessionId; }
            set { imageSessionId = value; }
        }

        /// <summary>
        /// The extra query parameters appended to the chart update URL. Mainly used in streaming charts to
        /// store custom information. 
        /// </summary>
        [DefaultValue(null)]
        [Description("The extra query parameters appended to the chart update URL. Mainly used in streaming charts to store custom information.")]
        public string ExtraQueryParam
        {
            get { return extraQueryParam; }
            set { extraQueryParam = value; }
        }

        private string locationUrl(WebImage image, string varName)
        {
            return ImageStore.getURLOfChartImage(image, ImageStore.getHttpSession(Context.Session), varName);
        }

        private static byte[] getChartImage(HttpRequestBase request, HttpSessionStateBase session, string cacheId) {
            return ImageStore.getChartImage(request, session, cacheId);
        }

        private enum ImageFormatKind
        {
            Png, Gif, Jpeg, Bmp, Wbmp, Svg, SvgGzip, Unknown, Pdf
        };

        //
        // Detects image format from the given content
        //
        private static ImageFormatKind detectImageFormat(byte[] content)
        {
            if (content.Length >= 4)
            {
                // Only the first 3 or 4 bytes are compared, and the checks run in order, so the
                // earlier formats win when signatures overlap. Content shorter than 4 bytes is
                // always Unknown.
                if ((content[0] == 0x89) && (content[1] == 0x50) && (content[2] == 0x4E))
                    return ImageFormatKind.Png;
                else if ((content[0] == 0x47) && (content[1] == 0x49) && (content[2] == 0x46))
                    return ImageFormatKind.Gif;
                else if ((content[0] == 0x42) && (content[1] == 0x4D))
                    return ImageFormatKind.Bmp;
                else if ((content[0] == 0xFF) && (content[1] == 0xD8) && (content[2] == 0xFF))
                    return ImageFormatKind.Jpeg;
                else if ((content[0] == 0x00) && (content[1] == 0x00) && (content[2] != 0x00) && (content[3] != 0x00))
                    return ImageFormatKind.Wbmp;
                else if ((content[0] == 0x25) && (content[1] == 0x50) && (content[2] == 0x44) && (content[3] == 0x46))
                    return ImageFormatKind.Pdf;
                else if ((content[0] == '<') && (content[1] == '?') && (content[2] == 'x') && (content[3] == 'm'))
                    return ImageFormatKind.Svg;
                else if ((content.Length >= 2) && (content[0] == 0x1F) && (content[1] == 0x8B))
                    return ImageFormatKind.SvgGzip;
            }
            return ImageFormatKind.Unknown;
        }

        private static void outputChartImage(HttpRequestBase request, HttpResponseBase response
            , HttpSessionStateBase session, string cacheId)
        {
            byte[] image = getChartImage(request, session, cacheId);
            // A missing or expired cache entry still gets a valid PNG reply: a 50x50 image with
            // two crossed lines, so the browser shows a placeholder instead of a broken image.
            if ((image == null) || (image.Length == 0))
            {
                //image not found or expired
                DrawArea da = new DrawArea();
                da.setSize(50, 50);
                da.line(0, 0, 49, 49, 0xff, 3);
                da.line(0, 49, 49, 0, 0xff, 3);
                image = da.outPNG2();
            }
            // The image is sent inline with no explicit file name; a name can still come from the
            // cdFilename request parameter.
            outputChartImage(request, response, session, image, null, false);
        }

        internal static void outputChartImage(HttpRequestBase request, HttpResponseBase response
            , HttpSessionStateBase session, byte[] image, string filename, bool asAttachment) 
        {
            response.Clear();
            string imageExt = null;
            switch (detectImageFormat(image))
            {
                case ImageFormatKind.Png:
                    imageExt = "png";
                    response.ContentType = "image/png";
                    break;
                case ImageFormatKind.Gif:
                    imageExt = "gif";
                    response.ContentType = "image/gif";
                    break;
                case ImageFormatKind.Jpeg:
                    imageExt = "jpg";
                    response.ContentType = "image/jpeg";
                    break;
                case ImageFormatKind.Bmp:
                    imageExt = "bmp";
                    response.ContentType = "image/bmp";
                    break;
                // No file extension is set for this format, so "[auto]" naming gives no file name
                // for it.
                case ImageFormatKind.Wbmp:
                    response.ContentType = "image/vnd.wap.wbmp";
                    break;
                case ImageFormatKind.Pdf:
                    imageExt = "pdf";
                    response.ContentType = "application/pdf";
                    break;
                case ImageFormatKind.Svg:
                    imageExt = "svg";
                    response.ContentType = "image/svg+xml";
                    break;
                case ImageFormatKind.SvgGzip:
                    imageExt = "svg";
                    response.ContentType = "image/svg+xml";
                    // The bytes are sent still compressed and the browser inflates them because of
                    // this header.
                    response.AppendHeader("Content-Encoding", "gzip");
                    break;
                default :
                    response.ContentType = "image/unknown";
                    break;
            }

            //If Content-Disposition is not specified, use the Filename parameter, so that the filename for
            //browser "Save picture as" will be sensible.
            String contentDisposition = filename;
            // An explicit filename argument takes precedence over the cdFilename request
            // parameter.
            if (ChartMath.isNullOrEmpty(contentDisposition))
                contentDisposition = request[FileNameParam];

            //Automatic file name
            if (contentDisposition == "[auto]") {
                contentDisposition = null;

                if (! ChartMath.isNullOrEmpty(imageExt)) {
                    //
                    // If the Content-Disposition header is not specified, we will automatically generate a
                    // file name for the simplicity of the file saving/retrieval process.
                    //

                    // Get the web page name as the basis of the file name.
                    string pageName = request.FilePath;
                    if (! ChartMath.isNullOrEmpty(pageName)) {
                        // Strip off the path
                        int slashPos = pageName.LastIndexOf('/');
                        if (slashPos != -1)
                            pageName = pageName.Substring(slashPos + 1);
                    }

                    // If the path ends in '/', the page name becomes empty here and the name stays
                    // empty, so no file name is sent.
                    if (! ChartMath.isNullOrEmpty(pageName)) {
                        // Strip off the existing file extension
                        int dotPos = pageName.LastIndexOf('.');
                        if (dotPos != -1)
                            pageName = pageName.Substring(0, dotPos);

                        // Append with the correct extension based on the actual image format. For example,
                        // suppose the web page is chartdir/demo/line.aspx, and the chart is a PNG image, then
                        // the Content-Disposition will be line.png.
                        pageName = pageName + "." + imageExt;
                    }

                    // Use the web page name as the auto-generated file name
                    contentDisposition = pageName;
                }
            }
            
            //
            // Specify the Content-Disposition header
            //
            if (!ChartMath.isNullOrEmpty(contentDisposition))
                response.AppendHeader("Content-Disposition", (asAttachment ? "attachment" : "inline") +
                    ";filename=" + quoteFileName(contentDisposition));
            else if (asAttachment)
                response.AppendHeader("Content-Disposition", "attachment");

            response.BinaryWrite(image);
        }

        //
        // Formats a file name as a quoted string for the Content-Disposition header
        //
        private static string quoteFileName(string name)
        {
            // Control characters are dropped and '"' and '\\' are replaced with '_', so the name
            // cannot end the quoted string early or inject header text.
            System.Text.StringBuilder sb = new System.Text.StringBuilder(name.Length + 2);
            sb.Append('"');
            foreach (char ch in name)
            {
                if ((ch < 0x20) || (ch == 0x7F))
                    continue;
                sb.Append(((ch == '"') || (ch == '\\')) ? '_' : ch);
            }
            sb.Append('"');
            return sb.ToString();
        }

        private static void outputImageMap(HttpRequestBase request, HttpResponseBase response
            , HttpSessionStateBase session, string cacheId) 
        {
            response.Clear();

            byte[] imageMap = getChartImage(request, session, cacheId);
            // When the map is missing, only an HTML comment is written, with no content type or
            // charset set.
            if ((imageMap == null) || (imageMap.Length == 0))
            {
                response.Write("<!-- No Image Map Found -->");
                return;
            }

            response.Charset = "utf-8";
            response.ContentType = "text/html";
            // A map stored gzip-compressed, recognized by its 1F 8B header, is sent as-is with a
            // gzip Content-Encoding.
            if ((imageMap.Length >= 2) && (imageMap[0] == 0x1F) && (imageMap[1] == 0x8B))
                response.AppendHeader("Content-Encoding", "gzip");
            response.BinaryWrite(imageMap);
        }

        /// <summary>
        /// Checks for chart update request and handles it if applicable.
        /// </summary>
        /// <param name="p">The page object that encapsulates the ASP.NET page.</param>
        public static void OnPageInit(Page p)
        {
            HttpRequest request;
            HttpResponse response;
            HttpSessionState session;

            try {
                // In the designer, or when the page has no usable request, nothing is intercepted.
                if ((p.Site != null) && p.Site.DesignMode)
                    return;
                request = p.Request;
                response = p.Response;
                // Session access is guarded because pages without session state have a null
                // HttpContext session.
                session = (HttpContext.Current.Session != null) ? p.Session : null;
            } catch {
                return;
            }

            // When the request was served as an image or map, the rest of the page lifecycle is
            // stopped.
            if (TryHandleRequest(ImageStore.getHttpRequest(request), ImageStore.getHttpResponse(response), ImageStore.getHttpSession(session)))
                p.Response.End();
        }

        internal static bool TryHandleRequest(HttpRequestBase request, HttpResponseBase response, HttpSessionStateBase session)
        {
            try {
                // Loopback (partial update) and stream requests are left for the page code to
                // handle, unless they ask for an image map.
                if ((request[ImageMapRequestHandlerName] == null) && ((isLoopBackRequest(request) ||
                    isStreamRequest(request))))
                    return false;
            } catch {
                return false;
            }

            string cacheId = request[ChartRequestHandlerName];
            if (cacheId != null)
            {
                // The same cache id parameter serves both the image and, when the map parameter is
                // also present, the image map.
                if (request[ImageMapRequestHandlerName] == null)
                    outputChartImage(request, response, session, cacheId);
                else
                    outputImageMap(request, response, session, cacheId);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Overrides the Control.OnInit method so that chart update requests are handled by the
        /// WebChartImage class even if the user does not call the WebChartImage.OnPageInit method in the
        /// Page_Init method.
        /// </summary>
        /// <param name="e">The event paramter.</param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Registering for postback makes ASP.NET call LoadPostData, so the viewer state is
            // restored on every postback.
            Page.RegisterRequiresPostBack(this);
            // Image and map requests are handled here even if the page never calls OnPageInit
            // itself.
            OnPageInit(Page);
        }

        // Create image URL.
        private string getChartUrl(string arguments)
        {
            return getChartUrl(ImageStore.getHttpRequest(Page.Request), ImageStore.getHttpResponse(Page.Response), arguments, ExtraQueryParam);
        }

        internal static string getChartUrl(HttpRequestBase request, HttpResponseBase response, string arguments, string extraQueryParam)
        {
            //
            // The chart URL is path + query. First obtain the query part.
            //
            string query = request.Url.Query;
            if (ChartMath.isNullOrEmpty(query))
                query = "?";  //Always has a '?' so we can "&" to it

            //
            // The existing request handled may use the query for other purposes, such as storing the
            // chart ID or simulating a loopback request. We need to remove them from the query as only the
            // arguments we add are correct for the chart URL.
            //
            int pos = query.IndexOf(ChartRequestHandlerName);
            int pos2 = query.IndexOf(SimulateLoopBackParam);
            // The query is cut at whichever of the two markers appears first, so stale chart or
            // loopback arguments from the current URL are not carried over.
            if ((pos == -1) || ((pos2 != -1) && (pos2 < pos)))
                pos = pos2;
            if (pos != -1) {
                //
                // Truncate the query from the point where our own handler name first appears
                //
                query = query.Substring(0, pos);
            } else if (query.Length > 1) {
                //
                // There is already some other request arguments in the query. So first, we strip off
                // anything after 256 characters (with consideration of %nn codes) to avoid generating
                // ridiculously long query strings when the query is already large.
                //
                if (query.Length > (256 + 2)) 
                    query = query.Substring(0, (query.LastIndexOf('%', 255, 2) >= 0) ? query.LastIndexOf('%', 255, 2) : 256);
                // Only a query with real arguments gets a separator; a query that is just "?"
                // takes the arguments directly.
                query += "&";
            }
            
            //
            // Add our own information to the query arguments
            //
            query += arguments;

            //
            // Add in extra query parameters
            //
            if (! ChartMath.isNullOrEmpty(extraQueryParam))
                query = query + "&" + extraQueryParam;

            //
            // The chart URL is the path + query.
            //
            return response.ApplyAppPathModifier(request.Path + encodeHTMLAttr(query, "'", "%27"));
        }

        //
        // Checks if the image map is a URL (a delayed image map) rather than HTML area tags
        //
        private static bool isImageMapUrl(string imageMap)
        {
            // Leading spaces and tabs are skipped; the first other character decides: '<' means
            // area tags, anything else a URL. An empty or all-blank map counts as not a URL.
            for (int i = 0; i < imageMap.Length; ++i) {
                char ch = imageMap[i];
                if ((ch != ' ') && (ch != '\t'))
                    return ch != '<';
            }
            return false;
        }

        /// <summary>
        /// Outputs the chart, based on the parameters given in the query string. Should not call this
        /// directly.
        /// </summary>
        /// <param name="output">The HTML stream.</param>
        protected override void Render(HtmlTextWriter output) {
            if ((Site != null) && Site.DesignMode) {
                //IDE Design Support
                designTimePreOutputImage(output);
                base.Render(output);
                designTimePostOutputImage(output);
            } else {
                preOutputImage(output);
                base.Render(output);
                postOutputImage(output);
            }
        }


        internal virtual void designTimePreOutputImage(HtmlTextWriter output) {
            //IDE Design Support
            string dummyFile = Path.Combine(Path.GetTempPath(), getDesignTimeImage());
            // The design-time image is extracted to the temp folder once and reused while the file
            // exists; FileMode.CreateNew throws if another process creates it in between.
            if (! File.Exists(dummyFile))
            {
                Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream(getDesignTimeImage());
                if (s != null)
                {
                    //Write the dummy image to temp directory so it will not be cluttering the user's directory
                    Stream ostream = new FileStream(dummyFile, FileMode.CreateNew);
                    byte[] buffer = new byte[8192];
                    int count;
                    while ((count = s.Read(buffer, 0, buffer.Length)) != 0)
                        ostream.Write(buffer, 0, count);
                    ostream.Close();
                    s.Close();
                }
            }
            //set a dummy image
            ImageUrl = dummyFile;
        }

        internal virtual string getDesignTimeImage() {
            return "ChartDirector.chartviewerbg.gif";
        }

        internal virtual void designTimePostOutputImage(HtmlTextWriter output) {
        }

        /// <summary>
        /// Outputs the chart image tag and the client side clickable hot-spot area map (the image map).
        /// </summary>
        /// <param name="output">The HTML stream.</param>
        internal virtual void preOutputImage(HtmlTextWriter output)
        {
            //
            // Output JavaScript viewer code
            //
            if (EnableJsViewer)
                RenderChartViewer(output);

            //
            // Output the client side image map.
            //
            if (! ChartMath.isNullOrEmpty(imageMapStorage))
                outputImageMap(output, ClientID, imageMapStorage);

            //
            // Set the chart image URL 
            //
            setupImageUrl();

            //
            // Use a blank image if there is no chart image
            //
            if (ChartMath.isNullOrEmpty(ImageUrl))
                ImageUrl = "data:image/gif;base64,R0lGODlhAQABAID/AMDAwAAAACH5BAEAAAAALAAAAAABAAEAAAICRAEAOw==";

            //
            // Auto size the chart image
            //
            if ((ChartSizeMode == WebChartSizeMode.AutoSizeNoHint) ||
                ((ChartSizeMode == WebChartSizeMode.AutoSize) && (chartImage == null)))
            {
                Width = Unit.Empty;
                Height = Unit.Empty;
            } else if (ChartSizeMode == WebChartSizeMode.AutoSize) {
                //do not automatically add the chart size to the CSS style - this caused trouble if the
                //CSS style includes the !important attribute to override existing styles.
                Width = Unit.Empty;
                Height = Unit.Empty;
                // The size is written as plain HTML attributes rather than CSS, and AddAttribute
                // applies them to the next tag rendered, which is the img.
                output.AddAttribute("Width", chartImage.width + "");
                output.AddAttribute("Height", chartImage.height + "");
            }

            // Without an explicit border width, the img is given a zero border.
            if (BorderWidth == Unit.Empty)
                BorderWidth = Unit.Pixel(0); //default is no border
        }

        /// <summary>
        /// Outputs additional content after the chart image.
        /// </summary>
        /// <param name="output">The HTML stream.</param>
        internal virtual void postOutputImage(HtmlTextWriter output)
        {
        }

        //
        // Get the MIME content type given the image content
        //
        private string getImageMimeType(byte[] content)
        {
            switch (detectImageFormat(content))
            {
                case ImageFormatKind.Png :
                    return "image/png";
                case ImageFormatKind.Gif :
                    return "image/gif";
                case ImageFormatKind.Jpeg :
                    return "image/jpeg";
                case ImageFormatKind.Bmp :
                    return "image/bmp";
                case ImageFormatKind.Pdf:
                    return "application/pdf";
                case ImageFormatKind.Svg :
                case ImageFormatKind.SvgGzip :
                    return "image/svg+xml";
                default :
                    return "image/unknown";
            }
        }

        private void setupImageUrl()
        {
            const string imgKey = "chart_";
            if (chartImage != null && chartImage.image != null) {
                // The session key defaults to "chart_" plus the ClientID, so several viewers on
                // one page do not overwrite each other's images.
                string url = locationUrl(chartImage, (ChartMath.isNullOrEmpty(imageSessionId) ? imgKey + ClientID :
                    imageSessionId));
                // An empty, non-null ContentDisposition still adds an empty cdFilename parameter;
                // null adds nothing.
                if (contentDisposition != null)
                    url = url + "&" + FileNameParam + "=" + HttpUtility.UrlEncode(contentDisposition);
                ImageUrl = getChartUrl(url);
            }
        }

        /// <summary>
        /// Make a delayed image map for this chart.
        /// </summary>
        /// <param name="imageMap">The image map to make delayed.</param>
        /// <param name="compress">Whether the image map should be compressed or not.</param>
        /// <returns>The delayed image map.</returns>
        virtual public string MakeDelayedMap(string imageMap, bool compress) {
            return imageMap;
        }

        /// <summary>
        /// Make a delayed image map for this chart.
        /// </summary>
        /// <param name="imageMap">The image map to make delayed.</param>
        /// <returns>The delayed image map.</returns>
        virtual public string MakeDelayedMap(string imageMap) {
            return MakeDelayedMap(imageMap, false);
        }

        internal static void outputImageMap(HtmlTextWriter output, string clientId, string imageMap)
        {
            // A delayed map, given as a URL, is loaded by client script, so no map element or
            // usemap attribute is written.
            if (isImageMapUrl(imageMap))
                return; //no image map

            //
            // The reference name of <map> and <img>'s usemap= attribute
            //
            string mapId = "map_" + clientId;

            // This attribute is added to the next tag rendered, which is the img written by
            // base.Render after this method returns.
            output.AddAttribute("usemap", "#" + mapId);
            output.Write("<map id='" + mapId + "' name='" + mapId + "'>");
            output.Write(imageMap);
            output.Write("</map>");
        }

        internal virtual void RenderChartViewer(HtmlTextWriter output) {
            // An id is written only when the control has no ID of its own; otherwise Image renders
            // its own id.
            if (ChartMath.isNullOrEmpty(ID))
                output.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);

            //State
            string viewPortHolderName = ClientID + "_JsChartViewerState";
            // The state is escaped for '&' first and then for the single quote, because the value
            // is placed in a single-quoted attribute; the reverse order would turn the new "&#39;"
            // into "&amp;#39;".
            output.Write("<input type='hidden' id='" + viewPortHolderName + "' name='" + viewPortHolderName +
                "' value='" + encodeHTMLAttr(encodeHTMLAttr(encodeState(), "&", "&amp;"),
                "'", "&#39;") + "' />");

            //Update URL
            string callBackURLField = ClientID + "_callBackURL";
            output.Write("<input type='hidden' id='" + callBackURLField + "' name='" + callBackURLField +
                "' value='" + getChartUrl(SimulateLoopBackParam + "=1") + "' />");

            if (! ChartMath.isNullOrEmpty(chartModelJsonCode))
            {
                //JSON model
                string jsonModelField = ClientID + "_chartModel";
                output.Write("<script type='text/javascript'>window." + jsonModelField + "=" +
                    chartModelJsonCode + ";</script>");
            }

            // The onload handler is queued as an attribute of the img, and it runs only if the
            // client script has defined window._jcv with initChart.
            output.AddAttribute("onload", "(function(j,i){if(j&&j.initChart)j.initChart(i);})(window._jcv,this.id)");
        }

        /// <summary>
        /// Use this method to stream the given image. This method must be called before the HTML
        /// body is sent out (typically, during Page_Load). Once this method is called, the current page call
        /// will end immediately after the method is called.
        /// </summary>
        /// <param name="image">The image to stream.</param>
        /// <param name="filename">
        /// The "save as" file name to be used (see the <see cref="ContentDisposition">ContentDisposition</see>
        /// property).
        /// </param>
        /// <param name="asAttachment">
        /// True for asking the web browser to save the image as a separate file (ie. to display the
        /// 'Save As' dialog for the image). False if the image is part of a HTML response.
        /// </param>
        public void StreamImage(byte[] image, string filename, bool asAttachment)
        {
            // With a null image nothing is written, but the response still ends.
            if (image != null)
                outputChartImage(ImageStore.getHttpRequest(Page.Request), ImageStore.getHttpResponse(Page.Response), ImageStore.getHttpSession(Page.Session), image, filename, asAttachment);
            // Response.End throws ThreadAbortException, so code after a call to this method does
            // not run.
            Page.Response.End();
        }

        /// <summary>
        /// Use this method to stream the last generated chart. This method must be called before the HTML
        /// body is sent out (typically, during Page_Load). Once this method is called, the current page call
        /// will end immediately after the method is called.
        /// </summary>
        /// <param name="filename">
        /// The "save as" file name to be used (see the <see cref="ContentDisposition">ContentDisposition</see>
        /// property).
        /// </param>
        /// <param name="asAttachment">
        /// True for asking the web browser to save the image as a separate file (ie. to display the
        /// 'Save As' dialog for the image). False if the image is part of a HTML response.
        /// </param>
        public void StreamChart(string filename, bool asAttachment)
        {
            if (chartImage != null)
                outputChartImage(ImageStore.getHttpRequest(Page.Request), ImageStore.getHttpResponse(Page.Response), ImageStore.getHttpSession(Page.Session), chartImage.image, filename,
                    asAttachment);
            Page.Response.End();
        }

        /// <summary>
        /// Use this method to stream the last generated chart. This method must be called before the HTML
        /// body is sent out (typically, during Page_Load). Once this method is called, the current page call
        /// will end immediately after the method is called.
        /// </summary>
        /// <param name="filename">
        /// The "save as" file name to be used (see the <see cref="ContentDisposition">ContentDisposition</see>
        /// property).
        /// </param>
        public void StreamChart(string filename)
        {
            StreamChart(filename, false);
        }

        /// <summary>
        /// Use this method to stream the last generated chart. This method must be called before the HTML
        /// body is sent out (typically, during Page_Load). Once this method is called, the current page call
        /// will end immediately after the method is called.
        /// </summary>
        public void StreamChart()
        {
            StreamChart(null, false);
        }

        /// <summary>
        /// HTML encode a string
        /// </summary>
        private static string encodeHTMLAttr(string s, string originalCode, string newCode)
        {
            if (s == null)
                return "";
            return (s.IndexOf(originalCode) != -1) ? s.Replace(originalCode, newCode) : s;
        }

        internal virtual string RenderPartialUpdate(string msg, int timeout)
        {
            //Override cache id with one from html request (which may have been regenerated)
            if (chartImage != null && ! ChartMath.isNullOrEmpty(Page.Request[CacheIdParam]))
                chartImage.id = Page.Request[CacheIdParam];

            setupImageUrl();

            //
            // Partial update returns a small document which contains <script> blocks for updating
            // WebChartImage states, and <!--CD_MAP--> blocks for the chart's image map
            //

            System.Text.StringBuilder sb = new System.Text.StringBuilder(1024);

            //First do an encodeState to notify WebChartImage that what follow is HTML for its own chart
            sb.Append("<body><!--CD_SCRIPT this.decodeState(\"").Append(
                encodeHTMLAttr(encodeHTMLAttr(encodeHTMLAttr(encodeState(),
                    "\\", "\\\\"), "\"", "\\\""), ">", "\\x3E")).Append("\");");

            //Show any message
            if (! ChartMath.isNullOrEmpty(msg)) {
                sb.Append("imgObj.onUpdateCompleted=function() {this._jcv.msgBox(\"");
                // Only quote, backslash, CR and LF are escaped; other characters are copied into
                // the script string unchanged.
                for(int i = 0; i < msg.Length; ++i) {
                    char ch = msg[i];
                    switch (ch) {
                        case '\"' :
                            sb.Append("\\\""); break;
                        case '\\' :
                            sb.Append("\\\\"); break;
                        case '\n' :
                            sb.Append("\\n"); break;
                        case '\r' :
                            sb.Append("\\r"); break;
                        default :
                            sb.Append(ch); break;
                    }
                }
                sb.Append("\",").Append(timeout).Append(");};");
            }

            //note: image map may be a delayed image map in the form of a url
            bool isUrlMap = !ChartMath.isNullOrEmpty(imageMapStorage) && isImageMapUrl(imageMapStorage);
            if (isUrlMap) {
                sb.Append("imgObj.loadImageMap=function(){JsChartViewer.loadMap(this, '")
                    .Append(encodeHTMLAttr(imageMapStorage, "'", "%27")).Append("');};");
            }
            
            //Handle chart image url (must do onload and onerror before automatically sizing image)
            if (ChartMath.isNullOrEmpty(ImageUrl)) {
                //This is a special case for handling non-image responses. This can happen if the headers
                //has been flushed already, such as if the response has already been streamed in the form
                //of an attachment. In this case, the original response body is being streamed back.
                sb.Append("this.onPartialLoad(false);");
            } else {
                //Auto size
                if (ChartSizeMode != WebChartSizeMode.AutoSizeNoHint)
                {
                    // Under AutoSize the chart's own pixel size replaces the control's Width and
                    // Height; under the other non-NoHint modes the control's set size is sent.
                    if ((ChartSizeMode == WebChartSizeMode.AutoSize) && (chartImage != null))
                    {
                        Width = Unit.Pixel(chartImage.width);
                        Height = Unit.Pixel(chartImage.height);
                    }
                    //only set the width or height if it is non-zero
                    if (!Width.IsEmpty)
                        sb.Append("imgBuffer.width='").Append(Width.Value).Append("';");
                    if (!Height.IsEmpty)
                        sb.Append("imgBuffer.height='").Append(Height.Value).Append("';");
                }

                //Assign the image URL to update the chart
                sb.Append("imgBuffer.src=\"").Append(encodeHTMLAttr(ImageUrl, "\"", "%22")).Append("\";");
            }

            //Pending chart model
            string pendingChartModel = ClientID + "_pending_chartModel";
            // The chart model is always assigned, as {} when there is none, so a model from an
            // earlier update is replaced.
            sb.Append("window.").Append(pendingChartModel).Append("=").Append(
                ChartMath.isNullOrEmpty(chartModelJsonCode) ? "{}" : chartModelJsonCode).Append(";");

            //Generate unsolicited response
            sb.Append(" CD_SCRIPT-->");
            // An inline map travels in its own comment block outside the script, and a URL map was
            // already handled in the script.
            if (! isUrlMap && !ChartMath.isNullOrEmpty(imageMapStorage))
                sb.Append("<!--CD_MAP ").Append(imageMapStorage).Append(" CD_MAP-->");

            sb.Append("</body>");
            return sb.ToString();
        }

        /// <summary>
        /// Prepare the document for partial update, and flush it to the output. This ends the current page
        /// request.
        /// </summary>
        /// <param name="msg">The message box text to display when updated. (null for none)</param>
        /// <param name="timeout">The time the message box remains. (0 means persistent)</param>
        public void PartialUpdateChart(string msg, int timeout)
        {
            // Any positive cdAttachment value turns the update into a download with an automatic
            // file name; zero, a negative number or a missing or invalid value renders the partial
            // update.
            if (getAttachmentType() > 0)
                StreamChart("[auto]", true);
            else {
                Page.Response.Charset = "utf-8";
                Page.Response.Write(RenderPartialUpdate(msg, timeout));
                Page.Response.End();
            }
        }

        /// <summary>
        /// Prepare the document for partial update, and flush it to the output. This ends the current page
        /// request.
        /// </summary>
        /// <param name="msg">The message box text to display when updated. (null for none)</param>
        public void PartialUpdateChart(string msg)
        {
            PartialUpdateChart(msg, 0);
        }

        /// <summary>
        /// Prepare the document for partial update, and flush it to the output. This ends the current page
        /// request.
        /// </summary>
        public void PartialUpdateChart()
        {
            PartialUpdateChart(null, 0);
        }

        /// <summary>
        /// Checks if the request is a direct chart update stream request
        /// </summary>
        /// <param name="p">The current page instance</param>
        public static bool IsStreamRequest(Page p)
        {
            return isStreamRequest(ImageStore.getHttpRequest(p.Request));
        }

        internal static bool isStreamRequest(HttpRequestBase request) {
            return request[ChartUpdateStreamName] != null;
        }

        /// <summary>
        /// Checks if the request is a partial chart update request
        /// </summary>
        /// <param name="p">The current page instance</param>
        public static bool IsPartialUpdateRequest(Page p)
        {
            return isLoopBackRequest(ImageStore.getHttpRequest(p.Request));
        }

        internal static bool isLoopBackRequest(HttpRequestBase request) {
            return request[PartialUpdateChartName] != null;
        }

        /// <summary>
        /// Gets the client side id of the viewer object that sent the stream or partial update request
        /// </summary>
        /// <param name="p">The current page instance</param>
        public static string GetSenderClientId(Page p)
        {
            string ret = p.Request[PartialUpdateChartName];
            // A partial-update sender id takes precedence over a stream id when both are present.
            return (ret != null) ? ret : p.Request[ChartUpdateStreamName];
        }

        /// <summary>
        /// Checks if the request is an attachment request
        /// </summary>
        public bool IsAttachmentRequest()
        {
            return getAttachmentType() != 0;
        }

        private int getAttachmentType()
        {
            int at = 0;
            // TryParse leaves 0 for a missing or non-numeric parameter, which means "no
            // attachment".
            Int32.TryParse(Page.Request[AttachmentRequestName], out at);
            return at;
        }

        /// <summary>
        /// This method should not be used.
        /// </summary>
        public bool LoadPostData(String postDataKey, System.Collections.Specialized.NameValueCollection
            postCollection)
        {
            // The return value is false, so RaisePostDataChangedEvent is never triggered.
            String currentValue = postCollection[ClientID + "_JsChartViewerState"];
            if (currentValue != null)
                decodeState(currentValue);
            return false;
        }

        /// <summary>
        /// This method should not be used.
        /// </summary>
        public void RaisePostDataChangedEvent()
        {
        }

        /// <summary>
        /// Loads the viewer state from the ViewPortState hidden variable.
        /// </summary>
        public bool LoadViewerState()
        {
            // In a partial update the state field is named after the sending viewer's client id,
            // which may differ from this control's ClientID.
            string clientId = Page.Request[PartialUpdateChartName];
            if (ChartMath.isNullOrEmpty(clientId))
                clientId = ClientID;
            string currentValue = Page.Request[clientId + "_JsChartViewerState"];
            // Returns false without touching the current state when the field was not posted; an
            // empty posted value still clears the state.
            if (currentValue == null)
                return false;
            decodeState(currentValue);
            return true;
        }

        /// <summary>
        /// Gets/Sets whether the JavaScript viewer features is enabled
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool EnableJsViewer
        {
            get { return enableJsViewer; }
            set { enableJsViewer = value; }
        }

        private Hashtable getStateAttrs() {
            if (stateAttrsStorage == null)
                stateAttrsStorage = new Hashtable(40);
            return stateAttrsStorage;
        }

        /// <summary>
        /// Used internally for transmitting private options to Javascript code via the viewer state
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        private Hashtable CustomJsAttrs {
            get {
                if (customAttrsStorage == null)
                    customAttrsStorage = new Hashtable();
                return customAttrsStorage;
            }
        }

        /// <summary>
        /// Sets an attribute for this object
        /// </summary>
        /// <param name="a">Key</param>
        /// <param name="v">Attribute value</param>
        public void SetCustomAttr(string a, string v) {
            CustomJsAttrs[a] = v;
        }

        /// <summary>
        /// Sets an attribute for this object
        /// </summary>
        /// <param name="a">Key</param>
        /// <param name="v">Attribute value</param>
        public void SetCustomAttr(string a, double v) {
            // Whole numbers within the long range are written without a fraction, for example 3.0
            // becomes "3" instead of the double's own formatting; NaN fails the first test and
            // infinities fail the range test, so they take the second branch, which formats with
            // the invariant culture that the client and GetCustomAttr readers expect.
            if (v == Math.Floor(v) && v <= long.MaxValue && v >= long.MinValue)
                CustomJsAttrs[a] = ((long)v).ToString();
            else
                CustomJsAttrs[a] = v.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gets an attribute for this object
        /// </summary>
        /// <param name="a">Key</param>
        public string GetCustomAttr(string a) {
            object attr = CustomJsAttrs[a];
            return attr != null ? attr.ToString() : null;
        }

        // encode the serialized form of a name-value pair. it is string followed by either "**" if the value is a 
        // non-numeric string, or "*" if it is a numeric string.
        private string encodeNV(object n, object v) {
            // A float is widened to double so it takes the numeric "*" path below instead of being
            // written as a string.
            if (v is float) v = (double)(float)v;
            if (v is double) return n.ToString() + "*" + ChartMath.formatNumber((double)v);
            // Only int, short and byte are marked numeric; long, decimal and every other type are
            // sent as strings with "**".
            return n.ToString() + ((v is int || v is short || v is byte) ? "*" : "**") + v.ToString();
        }

        // encode a map of string to string/int/double in the form: k1**v1 join k2*v2 join ...
        private string encodeMap(Hashtable map, string join) {
            if (map == null || map.Count == 0)
                return "";
            // Null values are skipped, so the array may be only partly filled; j counts the
            // entries actually written.
            string[] anv = new string[map.Count];
            int j = 0;
            foreach (DictionaryEntry e in map)
                if (e.Value != null)
                    anv[j++] = encodeNV(e.Key, e.Value);
            // Joining only the first j entries avoids trailing separators for skipped null values.
            return string.Join(join, anv, 0, j);
        }

        // decode the serialized form of a name-value pair. returns the name, and sets v to the value. v is a string that
        // encodes a name-value pair. it is string followed by either "**" if the value is a non-numeric string, or
        // "*" if it is a numeric string.
        private string decodeNV(string v, out object decodedValue) {
            // The name ends at the first '*', so a name that contains '*' cannot be decoded back
            // correctly.
            int i = v.IndexOf('*');
            // No '*', or a '*' as the final character, means there is no value; both the name and
            // the value come back null.
            if (i == -1 || i == v.Length - 1) {
                decodedValue = null; return null;
            } else if (v[i + 1] == '*') {
                // The test compares the length with i - 2, so it is always true for a found '*'; a
                // value of "k**" still gives an empty string because Substring at the end of the
                // string returns "".
                decodedValue = (v.Length > i - 2) ? v.Substring(i + 2) : "";
            } else
                decodedValue = ChartMath.parseNumber(v.Substring(i + 1));
            return v.Substring(0, i);
        }
        
        private void decodeState(string state) {
            //attributes
            stateAttrsStorage = new Hashtable();
            if (customAttrsStorage != null)
                customAttrsStorage.Clear();
            if (ChartMath.isNullOrEmpty(state))
                return;
            // Entries are separated by U+001E and custom attributes inside entry 24 by U+001F, the
            // same separators encodeState writes; a value containing either character would split
            // into extra entries.
            string[] nvList = state.Split('\u001E');
            for (int i = 0; i < nvList.Length; ++i)
                try {
                    object value;
                    int track = int.Parse(decodeNV(nvList[i], out value));
                    // Entry 23 is never stored back from the browser, so a posted value for it has
                    // no effect on the server-side state.
                    if (track == StateKeySlot23)
                        continue;
                    // Entry 24 holds all custom attributes packed as one string value, written by
                    // encodeState with the "**" string marker.
                    if (track == StateKeySlot24) {
                        string[] attrList = ((string)value).Split('\u001F');
                        for (int j = 0; j < attrList.Length; ++j) {
                            object evalue;
                            string name = decodeNV(attrList[j], out evalue);
                            this.CustomJsAttrs[name] = evalue;
                        }
                    } else
                        stateAttrsStorage[track] = value;
                } catch (Exception) { }
        }

        private string encodeState() {
            // The chart's measured sizes are written into the state on each encode, so they
            // overwrite any values posted back for these keys.
            if (chartImage != null) {
                SetStateDouble(StateKeySlot0, chartImage.naturalWidth);
                SetStateDouble(StateKeySlot1, chartImage.naturalHeight);
                SetStateDouble(StateKeySlot2, chartImage.actualScaleSizeFactor);
                SetStateDouble(StateKeySlot3, chartImage.actualChartSizeFactor);
                SetStateDouble(StateKeyWidth, chartImage.width);
                SetStateDouble(StateKeyHeight, chartImage.height);
            }
            string ret = encodeMap(stateAttrsStorage, "\u001E");

            //Custom attributes are packed together in one entry (we do this to avoid using type in the map's
            //value which may be persisted. This also saves a bit of Javascript download overhead.)
            string customJsParams = encodeMap(customAttrsStorage, "\u001F");
            // The custom attributes are appended as entry 24 only when there are any, and a
            // leading separator is added only if other entries exist, so an empty state stays an
            // empty string.
            if (!ChartMath.isNullOrEmpty(customJsParams))
                ret = ret + (ChartMath.isNullOrEmpty(ret) ? "" : "\u001E") + (StateKeySlot24.ToString() + "**" +
                    customJsParams);
            return ret;
        }

        internal object GetStateValue(int key) {
            return (stateAttrsStorage != null) ? stateAttrsStorage[key] : null;
        }

        internal double GetStateDouble(int key, double defaultValue) {
            object a = GetStateValue(key);
            if (a == null)
                return defaultValue;
            try {
                // A posted value is still a string and is parsed here; a value set on the server
                // is a boxed double. Any other boxed type makes the cast fail, and the default is
                // returned.
                return (a is string) ? ChartMath.parseNumber((string)a) : (double)a;
            } catch {
                return defaultValue;
            }
        }

        internal string GetStateString(int key, string defaultValue) {
            object a = GetStateValue(key);
            return (a != null) ? a.ToString(): defaultValue;
        }

        internal void SetStateDouble(int key, double value) {
            getStateAttrs()[key] = value;
        }

        internal void SetStateString(int key, string value) {
            getStateAttrs()[key] = value;
        }
    }
}
