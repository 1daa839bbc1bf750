using System;
using System.Web;
using System.Web.Caching;
using System.Web.SessionState;
using System.Web.UI;

namespace ChartDirector.Internal
{
    /// <summary>
    /// Stores chart images for the browser to fetch, and answers the requests of the web
    /// viewers. An image is kept under its variable name in the session, or in the application
    /// cache when there is no session, until its expiry time.
    /// </summary>
    internal static class ImageStore
    {
        private const string ChartRequestHandlerName = "ChartDirectorChartImage";
        private const string CacheIdParam = "cacheId";
        private const string FileNameParam = "cdFilename";

        internal static HttpSessionStateBase getHttpSession(HttpSessionState session)
        {
            return (session == null) ? null : new HttpSessionStateWrapper(session);
        }

        internal static HttpRequestBase getHttpRequest(HttpRequest request)
        {
            return new HttpRequestWrapper(request);
        }

        internal static HttpResponseBase getHttpResponse(HttpResponse response)
        {
            return new HttpResponseWrapper(response);
        }

        /// <summary>
        /// Stores the image under varName, giving it an id and an expiry time of one minute if it
        /// has none, and returns the query that fetches it (without a leading '?' or '&amp;').
        /// </summary>
        internal static string getURLOfChartImage(WebImage img, HttpSessionStateBase session, string varName)
        {
            if (string.IsNullOrEmpty(img.id))
                img.id = Guid.NewGuid().ToString("N");
            if (img.timeStamp == 0)
                img.timeStamp = DateTime.Now.Ticks / 10000000 + 60;
            if (session != null)
                session[varName] = img;
            else
                HttpRuntime.Cache.Insert(cacheKey(varName, img.id), img, null, new DateTime(img.timeStamp * 10000000),
                    Cache.NoSlidingExpiration);
            return ChartRequestHandlerName + "=" + HttpUtility.UrlEncode(varName) + "&" + CacheIdParam + "=" + img.id;
        }

        /// <summary>
        /// The stored image of varName with the request's cacheId, or null when it is missing or
        /// expired. Image maps are never stored (MakeDelayedMap keeps maps in the page), so a map
        /// request gets null.
        /// </summary>
        internal static byte[] getChartImage(HttpRequestBase request, HttpSessionStateBase session, string varName)
        {
            string id = request[CacheIdParam];
            WebImage img = ((session != null) ? session[varName] : null) as WebImage;
            if ((img == null) || (img.id != id))
                img = HttpRuntime.Cache[cacheKey(varName, id)] as WebImage;
            if ((img == null) || (img.id != id) || (img.timeStamp < DateTime.Now.Ticks / 10000000) ||
                (request["cdImageMap"] != null))
                return null;
            return img.image;
        }

        /// <summary>
        /// Serves an image request, as WebChartImage does for its page; true when it was served.
        /// </summary>
        internal static bool TryHandleRequest(HttpRequestBase request, HttpResponseBase response, HttpSessionStateBase session)
        {
            return WebChartImage.TryHandleRequest(request, response, session);
        }

        /// <summary>
        /// Writes the &lt;map&gt; of an image map given as area tags, and the usemap attribute of
        /// the next tag; nothing for a map given as a URL.
        /// </summary>
        internal static void outputImageMap(HtmlTextWriter output, string viewerId, string imageMap)
        {
            WebChartImage.outputImageMap(output, viewerId, imageMap);
        }

        /// <summary>
        /// Stores the image and returns the URL that fetches it, or null when there is no image.
        /// </summary>
        internal static string getChartImageUrl(WebImage img, HttpRequestBase request, HttpResponseBase response, HttpSessionStateBase session,
            string varName, string contentDisposition, string extraQueryParam)
        {
            if ((img == null) || (img.image == null))
                return null;
            string query = getURLOfChartImage(img, session, varName);
            if (contentDisposition != null)
                query = query + "&" + FileNameParam + "=" + HttpUtility.UrlEncode(contentDisposition);
            return WebChartImage.getChartUrl(request, response, query, extraQueryParam);
        }

        /// <summary>
        /// The URL of the current page with the given query parameter.
        /// </summary>
        internal static string getChartUrl(HttpRequestBase request, HttpResponseBase response, string param, string extraQueryParam)
        {
            return WebChartImage.getChartUrl(request, response, param, extraQueryParam);
        }

        /// <summary>
        /// Writes the image as the response, with its content type and disposition.
        /// </summary>
        internal static void outputChartImage(HttpRequestBase request, HttpResponseBase response, byte[] image, bool asAttachment, string filename)
        {
            WebChartImage.outputChartImage(request, response, null, image, filename, asAttachment);
        }

        /// <summary>
        /// True for a direct stream request.
        /// </summary>
        internal static bool isStreamRequest(HttpRequestBase request)
        {
            return WebChartImage.isStreamRequest(request);
        }

        /// <summary>
        /// True for a partial update request.
        /// </summary>
        internal static bool isLoopBackRequest(HttpRequestBase request)
        {
            return WebChartImage.isLoopBackRequest(request);
        }

        /// <summary>
        /// The client id of the viewer that sent a partial update or stream request.
        /// </summary>
        internal static string getSenderClientId(HttpRequestBase request)
        {
            return request["cdPartialUpdate"] ?? request["cdDirectStream"];
        }

        /// <summary>
        /// True for an attachment request (a non-zero cdAttachment).
        /// </summary>
        internal static bool isAttachmentRequest(HttpRequestBase request)
        {
            int type;
            return int.TryParse(request["cdAttachment"], out type) && (type != 0);
        }

        private static string cacheKey(string varName, string id)
        {
            return ChartRequestHandlerName + "\x1f" + varName + "\x1f" + id;
        }
    }
}
