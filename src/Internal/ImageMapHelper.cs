using System;
using System.Text;

namespace ChartDirector.Internal
{
    /// <summary>
    /// Builds the parts of HTML image maps.
    /// </summary>
    internal static class ImageMapHelper
    {
        /// <summary>
        /// Called by SurfaceChart.setData with the data it keeps; the data is used as given.
        /// </summary>
        internal static void a(ref double[] x, ref double[] y, ref double[] z, ref double[] w)
        {
        }

        /// <summary>
        /// The query format, or dflt if there is none.
        /// </summary>
        internal static string getQueryFormat(string fmt, string dflt)
        {
            return fmt ?? dflt;
        }

        /// <summary>
        /// The hot spot URL with the query added. A post back script from GetPostBackURL gets the
        /// name=value pairs joined by \x1E in place of {queryParam}, and the text between
        /// {escape_js} and {noescape_js} is escaped for a JavaScript string.
        /// </summary>
        internal static string addQuery(string url, string query)
        {
            url = url ?? "";
            if (url.IndexOf("{queryParam}") < 0)
                return (query.Length == 0) ? url : url + ((url.IndexOf('?') < 0) ? "?" : "&") + query;
            url = url.Replace("{queryParam}", query.Replace('&', '\x1E'));
            int start = url.IndexOf("{escape_js}");
            int end = url.IndexOf("{noescape_js}");
            if ((start < 0) || (end < start))
                return url;
            StringBuilder ret = new StringBuilder(url.Substring(0, start));
            foreach (char ch in url.Substring(start + 11, end - start - 11))
            {
                if ((ch < ' ') || (ch == '\\') || (ch == '\'') || (ch == '"'))
                    ret.Append("\\u").Append(((int)ch).ToString("X4"));
                else
                    ret.Append(ch);
            }
            return ret.Append(url.Substring(end + 13)).ToString();
        }

        /// <summary>
        /// Appends a rectangular &lt;area&gt; tag. coords holds two corners; the offsets move it.
        /// </summary>
        internal static void appendArea(StringBuilder html, int[] coords, int offsetX, int offsetY, string url, string extraAttr)
        {
            html.Append("<area shape=\"rect\" coords=\"")
                .Append(coords[0] + offsetX).Append(',').Append(coords[1] + offsetY).Append(',')
                .Append(coords[2] + offsetX).Append(',').Append(coords[3] + offsetY).Append('"');
            if (!string.IsNullOrEmpty(url))
                html.Append(" href=\"").Append(escape(url)).Append('"');
            if (!string.IsNullOrEmpty(extraAttr))
                html.Append(' ').Append(extraAttr.Trim());
            html.Append(">\n");
        }

        // Escapes the characters that would end the attribute or the tag as numeric entities.
        private static string escape(string s)
        {
            return s.Replace("&", "&#38;").Replace("\"", "&#34;").Replace("<", "&#60;").Replace(">", "&#62;");
        }
    }
}
