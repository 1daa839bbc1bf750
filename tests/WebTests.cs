/*
 * Runs the example web site in-process and drives it over HTTP. WebSite copies the site and the
 * test pages to a temporary folder and starts the example host on a free loopback port. xUnit
 * shares one WebSite for each test class. Each test gets a new Browser, and so a new session,
 * which loads the page in the class constructor. Tests then read URLs out of the HTML, fetch
 * images, post forms and partial-update requests, and check the markup, headers and image sizes. A
 * few tests call the viewer classes directly to check how axes follow the viewport.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace ChartDirector.Tests
{
    // The example site, with the pages of tests/web, served by the example host on 127.0.0.1.
    public class WebSite : IDisposable
    {
        internal readonly string Root;
        /// <summary>
        /// Listener returned by the host. Dispose stops it.
        /// </summary>
        readonly HttpListener listener;
        /// <summary>
        /// Temporary copy of the site. Dispose deletes it.
        /// </summary>
        readonly string dir;

        public WebSite()
        {
            // Four levels above the test binaries' folder is taken as the repository root, so this
            // depends on how deep the build output sits.
            string repo = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
            // The GUID makes each fixture's folder distinct, so concurrent or leftover runs do not
            // collide.
            dir = Path.Combine(Path.GetTempPath(), "netchartdir-site-" + Guid.NewGuid().ToString("N"));
            copy(Path.Combine(repo, "example/web/site"), dir);
            // The test pages land next to the site pages. File.Copy without overwrite throws if a
            // test page shares a name with a site file.
            foreach (string page in Directory.GetFiles(Path.Combine(repo, "tests/web")))
                File.Copy(page, Path.Combine(dir, Path.GetFileName(page)));
            // Binding to port 0 lets the OS pick a free port. The listener is stopped at once so
            // the host can bind that port.
            TcpListenerPort(out int port);
            listener = WebHostExample.WebHost.Start(dir, port);
            Root = "http://127.0.0.1:" + port;
        }

        static void TcpListenerPort(out int port)
        {
            System.Net.Sockets.TcpListener l = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            l.Start();
            port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
        }

        static void copy(string from, string to)
        {
            // Copies recursively: first the files of this folder, then each subfolder through the
            // same method.
            Directory.CreateDirectory(to);
            foreach (string f in Directory.GetFiles(from))
                File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            foreach (string d in Directory.GetDirectories(from))
                copy(d, Path.Combine(to, Path.GetFileName(d)));
        }

        public void Dispose()
        {
            // Stopping the listener comes before deleting the folder it serves.
            listener.Stop();
            Directory.Delete(dir, true);
        }
    }

    // A browser session: it keeps the session cookie between requests.
    class Browser
    {
        readonly string root;
        /// <summary>
        /// One container for all requests, so the session cookie from the first reply goes out with
        /// every later one.
        /// </summary>
        readonly CookieContainer cookies = new CookieContainer();
        /// <summary>
        /// Headers of the most recent reply. Tests read them right after the Bytes call they
        /// concern.
        /// </summary>
        internal WebHeaderCollection Headers;

        internal Browser(WebSite site)
        {
            root = site.Root;
        }

        /// <summary>
        /// A non-null form turns the request into a URL-encoded POST; otherwise it is a GET. The
        /// reply body is returned as raw bytes.
        /// </summary>
        internal byte[] Bytes(string url, string form = null)
        {
            // URLs cut straight out of page text may still hold entities such as &amp;, so they
            // are decoded before the request is made.
            HttpWebRequest r = (HttpWebRequest)WebRequest.Create(root + HttpUtility.HtmlDecode(url));
            r.CookieContainer = cookies;
            // Two minutes, since the first request can wait for the host to start up.
            r.Timeout = 120000;
            if (form != null)
            {
                r.Method = "POST";
                r.ContentType = "application/x-www-form-urlencoded";
                byte[] body = Encoding.UTF8.GetBytes(form);
                using (Stream s = r.GetRequestStream())
                    s.Write(body, 0, body.Length);
            }
            using (HttpWebResponse reply = (HttpWebResponse)r.GetResponse())
            using (MemoryStream m = new MemoryStream())
            {
                Headers = reply.Headers;
                reply.GetResponseStream().CopyTo(m);
                return m.ToArray();
            }
        }

        internal string Text(string url, string form = null)
        {
            return Encoding.UTF8.GetString(Bytes(url, form));
        }

        internal static Size ImageSize(byte[] png)
        {
            using (Image img = Image.FromStream(new MemoryStream(png)))
                return img.Size;
        }

        // The value of an attribute of the first tag that has it, HTML-decoded.
        internal static string Attr(string html, string name, string containing)
        {
            // Matches name="..." or name='...' with no quote inside the value. The first value
            // containing the given text wins, and null means none did.
            foreach (Match m in Regex.Matches(html, name + "=[\"']([^\"']*)[\"']"))
                if (m.Groups[1].Value.Contains(containing))
                    return HttpUtility.HtmlDecode(m.Groups[1].Value);
            return null;
        }

        /// <summary>
        /// Takes names and values in alternating order. An odd count makes pairs[i + 1] run past
        /// the end and throw.
        /// </summary>
        internal static string Form(params string[] pairs)
        {
            StringBuilder s = new StringBuilder();
            // Each name and value is URL-encoded, and pairs are joined with & but not preceded by
            // one.
            for (int i = 0; i < pairs.Length; i += 2)
                s.Append(i == 0 ? "" : "&").Append(HttpUtility.UrlEncode(pairs[i])).Append('=').Append(HttpUtility.UrlEncode(pairs[i + 1]));
            return s.ToString();
        }
    }

    public class WebTests : IClassFixture<WebSite>
    {
        /// <summary>
        /// Kept so a test can open a second session on the same site.
        /// </summary>
        readonly WebSite site;
        readonly Browser browser;
        readonly string page;

        public WebTests(WebSite site)
        {
            this.site = site;
            browser = new Browser(site);
            // Each test starts from a freshly loaded page in its own session.
            page = browser.Text("/Default.aspx");
        }

        /// <summary>
        /// Read from the page each time it is used, so it always reflects the page this session
        /// loaded.
        /// </summary>
        string ImageUrl { get { return Browser.Attr(page, "src", "chart_WebChartViewer1"); } }

        [Fact]
        public void PageRendersTheChartImageAndItsImageMap()
        {
            // The image is addressed through the page itself, with the control's image name and a
            // 32-hex-digit cache id.
            Assert.Matches("^/Default.aspx\\?ChartDirectorChartImage=chart_WebChartViewer1&cacheId=[0-9a-f]{32}$", ImageUrl);
            Assert.Contains("usemap=\"#map_WebChartViewer1\"", page);
            // One area covers the whole 600×500 image. Its title keeps the {x|2}-style
            // placeholders that the client fills in.
            Match area = Regex.Match(page, "<map id='map_WebChartViewer1' name='map_WebChartViewer1'><area shape=\"rect\" coords=\"0,0,599,499\" href=\"([^\"]*)\" dynamic='\\d+' title='x = {x\\|2}, y = {y\\|2}, z = {z\\|2}'>");
            Assert.True(area.Success, page);
            Assert.Equal("javascript:__doPostBack('WebChartViewer1','x={x|2}\\u001Ey={y|2}\\u001Ez={z|2}')", area.Groups[1].Value);
        }

        [Fact]
        public void ImageUrlReturnsThePngThroughThePageAndThroughTheModule()
        {
            // Requested in the same session that rendered the page.
            byte[] png = browser.Bytes(ImageUrl);
            Assert.Equal("image/png", browser.Headers["Content-Type"]);
            Assert.Equal(new Size(600, 500), Browser.ImageSize(png));
            // the module serves it on any page with a session, here one without a viewer control
            Assert.Equal(png, browser.Bytes(ImageUrl.Replace("/Default.aspx", "/Razor.aspx")));
        }

        [Fact]
        public void AWrongCacheIdReturnsTheSmallNotFoundImage()
        {
            // Any unknown cache id in the same session gets the 50×50 placeholder image.
            byte[] png = browser.Bytes(Regex.Replace(ImageUrl, "cacheId=\\w+", "cacheId=0123"));
            Assert.Equal(new Size(50, 50), Browser.ImageSize(png));
            // A valid id from this session is still unknown to a session that never rendered the
            // chart.
            Assert.Equal(new Size(50, 50), Browser.ImageSize(new Browser(site).Bytes(ImageUrl)));   // another session
        }

        [Fact]
        public void ClickPostBackRaisesClickHotSpotWithTheAreasValues()
        {
            string reply = browser.Text("/Default.aspx", Browser.Form("__EVENTTARGET", "WebChartViewer1",
                "__EVENTARGUMENT", "x=1.50\u001Ey=-2.25\u001Ez=3.75", "__VIEWSTATE", Browser.Attr(page, "value", "/wE")));
            Assert.Contains("Clicked at x = 1.50, y = -2.25, z = 3.75", reply);
        }

        [Fact]
        public void ViewPortChangedPostBackRaisesTheEventWithThatViewport()
        {
            string state = "4*0.25\u001E5*0.5\u001E6*0.5\u001E7*0.25\u001E24**x_min**-10\u001Fx_max**10\u001Fy_min**-10\u001Fy_max**10";
            string reply = browser.Text("/Default.aspx", Browser.Form("__EVENTTARGET", "WebChartViewer1",
                "__EVENTARGUMENT", "ViewPortChanged", "WebChartViewer1_JsChartViewerState", state,
                "__VIEWSTATE", Browser.Attr(page, "value", "/wE")));
            Assert.Contains("Viewport 0.25, 0.5, 0.5 x 0.25", reply);
            // the state goes back to the browser with the same viewport and full ranges
            string sent = Browser.Attr(reply, "value", "x_max");
            // Each of the first four entries, which carry the viewport, must come back unchanged.
            foreach (string entry in state.Split('\u001E').Take(4))
                Assert.Contains(entry, sent.Split('\u001E'));
            Assert.Contains("x_min**-10", sent);
        }

        [Fact]
        public void PartialUpdateReturnsTheUpdateDocumentWithTheNewImageUrl()
        {
            // The loop-back URL sits in a value attribute on the page.
            string callBack = Browser.Attr(page, "value", "cdLoopBack");
            Assert.Equal("/Default.aspx?cdLoopBack=1", callBack);
            // The state string is URL-encoded because its separator characters cannot appear raw
            // in a query.
            string reply = browser.Text(callBack + "&cdPartialUpdate=WebChartViewer1&WebChartViewer1_JsChartViewerState=" +
                HttpUtility.UrlEncode("4*0.25\u001E6*0.5\u001E24**x_min**-10\u001Fx_max**10\u001Fy_min**-10\u001Fy_max**10"));
            // Singleline lets the .* cross line breaks. The reply must be exactly the body with
            // the CD_SCRIPT part followed by the CD_MAP part, nothing before or after.
            Match m = Regex.Match(reply, "^<body><!--CD_SCRIPT this.decodeState\\(\".*\"\\);imgBuffer.width='600';imgBuffer.height='500';imgBuffer.src=\"([^\"]*)\";window.WebChartViewer1_pending_chartModel={}; CD_SCRIPT--><!--CD_MAP <area .* CD_MAP--></body>$", RegexOptions.Singleline);
            Assert.True(m.Success, reply);
            string url = m.Groups[1].Value;
            // The new image goes through the same image URL form that the page uses.
            Assert.Contains("ChartDirectorChartImage=chart_WebChartViewer1&cacheId=", url);
            Assert.Equal(new Size(600, 500), Browser.ImageSize(browser.Bytes(url)));
        }

        [Fact]
        public void DirectStreamAndAttachmentRequestsReturnTheImageWithItsHeaders()
        {
            // A direct stream returns the image bytes as the reply and is shown inline, since no
            // Content-Disposition is sent.
            byte[] png = browser.Bytes("/Default.aspx?cdDirectStream=WebChartViewer1");
            Assert.Equal("image/png", browser.Headers["Content-Type"]);
            Assert.Null(browser.Headers["Content-Disposition"]);
            Assert.Equal(new Size(600, 500), Browser.ImageSize(png));
            // Adding cdAttachment to a partial update makes the reply a download whose file name
            // is built from the page name.
            png = browser.Bytes("/Default.aspx?cdLoopBack=1&cdPartialUpdate=WebChartViewer1&cdAttachment=1");
            Assert.Equal("attachment;filename=\"Default.png\"", browser.Headers["Content-Disposition"]);
            Assert.Equal(new Size(600, 500), Browser.ImageSize(png));
        }

        [Fact]
        public void ViewPortControlRendersItsWrappedImage()
        {
            // The viewport control wraps its image in a relatively positioned div named after the
            // control.
            Match m = Regex.Match(page, "<div id='WebViewPortControl1_root' style='position:relative;display:inline-block;'><img [^>]*src=\"([^\"]*)\"[^>]*/></div>");
            Assert.True(m.Success, page);
            Assert.Equal(new Size(200, 170), Browser.ImageSize(browser.Bytes(m.Groups[1].Value)));
        }

        [Fact]
        public void LongQueriesAreCutBeforeAnEscapeCode()
        {
            // The part before the first escape is "?q=" plus 252 letters, 255 characters in all.
            // The expected loop-back URL keeps just that, dropping both %20 codes and the b's
            // rather than cutting through an escape.
            string q = "?q=" + new string('a', 252) + "%20%20" + new string('b', 40);
            string reply = browser.Text("/Default.aspx" + q);
            Assert.Equal("/Default.aspx?q=" + new string('a', 252) + "&cdLoopBack=1", Browser.Attr(reply, "value", "cdLoopBack"));
            // An existing cdLoopBack and everything after it are dropped before a single
            // cdLoopBack=1 is added.
            reply = browser.Text("/Default.aspx?q=1&cdLoopBack=1&x=2");
            // The search text includes = here so it does not stop at an earlier value that merely
            // mentions cdLoopBack.
            Assert.Equal("/Default.aspx?q=1&cdLoopBack=1", Browser.Attr(reply, "value", "cdLoopBack="));
        }

        [Fact]
        public void PartialUpdateWithOnlyAWidthGivesValidScript()
        {
            // The page sets only a width on its viewer.
            string reply = browser.Text("/WidthOnly.aspx?cdPartialUpdate=Viewer");
            Assert.Contains("this.decodeState(", reply);
            Assert.Contains("x_min**-10", reply);      // the synced axis gives the full range
            Assert.Contains("x_max**10", reply);
            // The script goes straight from the width to the image source with no height
            // assignment between them.
            Assert.Contains("\");imgBuffer.width='500';imgBuffer.src=\"/WidthOnly.aspx?", reply);
        }

        [Fact]
        public void SyncedAxesShowTheVisibleRangeOfTheFullRange()
        {
            // Exercises the viewer directly, with no page or request.
            WebChartViewer v = new WebChartViewer();
            v.setFullRange("x", 0, 100);
            v.setFullRange("y", 0, 100);
            v.ViewPortLeft = 0.2;
            v.ViewPortWidth = 0.5;
            v.ViewPortTop = 0.1;
            v.ViewPortHeight = 0.3;
            SurfaceChart c = SurfaceChartTests.Plane(300, 250);
            v.syncLinearAxisWithViewPort("x", c.xAxis());
            v.syncLinearAxisWithViewPort("y", c.yAxis());
            c.layout();
            // x shows 0.2..0.7 of the full range 0..100, that is 20..70.
            Assert.Equal(20, c.xAxis().getMinValue(), 9);
            Assert.Equal(70, c.xAxis().getMaxValue(), 9);
            Assert.Equal(60, c.yAxis().getMinValue(), 9);     // y grows upward: 1 - 0.1 - 0.3
            Assert.Equal(90, c.yAxis().getMaxValue(), 9);
            // without a full range, the first drawn chart gives it
            WebChartViewer w = new WebChartViewer();
            w.ViewPortLeft = 0.25;
            w.ViewPortWidth = 0.5;
            // The plane's x runs from 0 to 10.
            SurfaceChart d = SurfaceChartTests.Plane(300, 250);
            w.syncLinearAxisWithViewPort("x", d.xAxis());
            d.layout();
            // The chart's 0..10 is taken as the visible half, starting a quarter into the full
            // range. The full range is therefore 10 / 0.5 = 20 wide and starts at 0 - 0.25 × 20 =
            // -5, ending at 15.
            Assert.Equal(-5, w.getValueAtViewPort("x", 0), 9);
            Assert.Equal(15, w.getValueAtViewPort("x", 1), 9);
        }
    }
}

namespace ChartDirector.Tests
{
    // RazorChartViewer and RazorViewPortControl in Razor.aspx of the example site.
    public class RazorTests : IClassFixture<WebSite>
    {
        /// <summary>
        /// A new browser and therefore a new session for each test. This class keeps no reference
        /// to the site.
        /// </summary>
        readonly Browser browser;
        readonly string page;

        public RazorTests(WebSite site)
        {
            browser = new Browser(site);
            page = browser.Text("/Razor.aspx");
        }

        [Fact]
        public void RenderHtmlGivesTheImageTheImageMapAndTheViewerState()
        {
            // The viewer state travels in a hidden field named after the chart id.
            Assert.Contains("<input type='hidden' id='chart1_JsChartViewerState' name='chart1_JsChartViewerState' value='", page);
            // Unlike the WebForms page, the area has no href.
            Assert.Matches("<map id='map_chart1' name='map_chart1'><area shape=\"rect\" coords=\"0,0,599,499\" dynamic='\\d+' title='x = {x\\|2}, y = {y\\|2}, z = {z\\|2}'>", page);
            string src = Browser.Attr(page, "src", "chart_chart1");
            Assert.Matches("^/Razor.aspx\\?ChartDirectorChartImage=chart_chart1&cacheId=[0-9a-f]{32}$", src);
            Assert.Contains("<img usemap=\"#map_chart1\" id=\"chart1\"", page);
            // only the module serves it: the page has no viewer control of its own
            Assert.Equal(new Size(600, 500), Browser.ImageSize(browser.Bytes(src)));
            Assert.Equal("image/png", browser.Headers["Content-Type"]);
        }

        [Fact]
        public void PartialUpdateRequestIsAnsweredWithTheUpdateDocument()
        {
            // The state string is URL-encoded for the query.
            string reply = browser.Text("/Razor.aspx?cdLoopBack=1&cdPartialUpdate=chart1&chart1_JsChartViewerState=" +
                HttpUtility.UrlEncode("4*0.5\u001E6*0.5"));
            Match m = Regex.Match(reply, "^<body><!--CD_SCRIPT this.decodeState\\(\".*\"\\);imgBuffer.width='600';imgBuffer.height='500';imgBuffer.src=\"([^\"]*)\";window.chart1_pending_chartModel={}; CD_SCRIPT--><!--CD_MAP <area .* CD_MAP--></body>$", RegexOptions.Singleline);
            Assert.True(m.Success, reply);
            Assert.Equal(new Size(600, 500), Browser.ImageSize(browser.Bytes(m.Groups[1].Value)));
        }

        [Fact]
        public void StreamChartReturnsTheImageWithItsContentType()
        {
            byte[] png = browser.Bytes("/Razor.aspx?cdDirectStream=chart1");
            Assert.Equal("image/png", browser.Headers["Content-Type"]);
            Assert.Equal(new Size(600, 500), Browser.ImageSize(png));
        }

        [Fact]
        public void PostedViewerStateIsReadIntoTheViewport()
        {
            // A plain form post with the state field alone. This page takes no __VIEWSTATE.
            string reply = browser.Text("/Razor.aspx", Browser.Form("chart1_JsChartViewerState",
                "4*0.25\u001E5*0.5\u001E6*0.5\u001E7*0.25\u001E24**x_min**-10\u001Fx_max**10\u001Fy_min**-10\u001Fy_max**10"));
            // The page prints the viewport it read from the posted state.
            Assert.Contains("<p>Viewport 0.25, 0.5, 0.5 x 0.25</p>", reply);
            string sent = Browser.Attr(reply, "value", "x_max");
            Assert.Contains("4*0.25", sent.Split('\u001E'));
            Assert.Contains("x_min**-10", sent);
        }

        [Fact]
        public void ViewPortControlRendersItsWrappedImage()
        {
            Match m = Regex.Match(page, "<div id='viewport1_root' style='position:relative;display:inline-block;'><img align=\"top\" id=\"viewport1\" src=\"([^\"]*)\"[^>]*/></div>");
            Assert.True(m.Success, page);
            Assert.Equal(new Size(200, 170), Browser.ImageSize(browser.Bytes(m.Groups[1].Value)));
        }

        [Fact]
        public void StreamChartGivesTheAssignedImageOrNothing()
        {
            // A viewer with no image assigned gives null.
            Assert.Null(new RazorChartViewer(null, "c").StreamChart());
            SurfaceChart c = SurfaceChartTests.Plane(300, 250);
            RazorChartViewer v = new RazorChartViewer(null, "d");
            // StreamChart returns the bytes given here, so the 300×250 size comes back.
            v.Image = c.makeWebImage(Chart.PNG);
            v.ChartMetrics = c.getChartMetrics();
            Assert.Equal(new Size(300, 250), Browser.ImageSize(v.StreamChart()));
        }

        [Fact]
        public void FractionalCustomAttributesUseADecimalPointInAnyCulture()
        {
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Under this culture, 2.5 is written as 2,5 by default.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                RazorChartViewer r = new RazorChartViewer(null, "c");
                WebChartViewer w = new WebChartViewer();
                r.SetCustomAttr("a", 2.5);
                w.SetCustomAttr("a", 2.5);
                Assert.Equal("2.5", r.GetCustomAttr("a"));
                Assert.Equal("2.5", w.GetCustomAttr("a"));
            }
            finally
            {
                // Put back in finally, because the culture belongs to the thread and later tests
                // run on it.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void SyncedAxesShowTheVisibleRangeOfTheFullRange()
        {
            RazorChartViewer v = new RazorChartViewer(null, "c");
            v.setFullRange("x", 0, 100);
            v.ViewPortLeft = 0.2;
            v.ViewPortWidth = 0.5;
            SurfaceChart c = SurfaceChartTests.Plane(300, 250);
            v.syncLinearAxisWithViewPort("x", c.xAxis());
            c.layout();
            // x shows 0.2..0.7 of 0..100.
            Assert.Equal(20, c.xAxis().getMinValue(), 9);
            Assert.Equal(70, c.xAxis().getMaxValue(), 9);
            // This viewer gets a context built from a bare request and a response writing to a
            // StringWriter, which gives PartialUpdateChart something to work with.
            RazorChartViewer w = new RazorChartViewer(new HttpContextWrapper(new HttpContext(
                new HttpRequest("", "http://localhost/p.aspx", ""), new HttpResponse(new StringWriter()))), "d");
            w.ViewPortTop = 0.25;
            w.ViewPortHeight = 0.5;
            SurfaceChart d = SurfaceChartTests.Plane(300, 250);        // y from 0 to 10
            w.syncLinearAxisWithViewPort("y", d.yAxis());
            d.layout();
            // a partial update sends the full range that the drawn chart gives
            Assert.Contains("y_min**-5\u001Fy_max**15", w.PartialUpdateChart());
            Assert.Equal(-5, w.getValueAtViewPort("y", 0), 9);
            Assert.Equal(15, w.getValueAtViewPort("y", 1), 9);
        }
    }
}
