using System;
using System.Globalization;

namespace ChartDirector
{
    /// <summary>
    /// A chart image for the web controls: the encoded image, its size and the plot area metrics,
    /// with the id and expiry time under which the image is stored for the browser to fetch.
    /// </summary>
    public class WebImage
    {
        /// <summary>
        /// The cache id of the stored image.
        /// </summary>
        public string id;

        /// <summary>
        /// The expiry time of the stored image, in seconds (DateTime ticks / 10000000).
        /// </summary>
        public long timeStamp;

        /// <summary>
        /// The encoded image (PNG, GIF, JPEG or BMP).
        /// </summary>
        public byte[] image;

        /// <summary>
        /// The image size in pixels.
        /// </summary>
        public int width;
        public int height;

        /// <summary>
        /// The plot area margins in pixels: left, top, right and bottom. The viewer state carries
        /// them in its slots 0 to 3.
        /// </summary>
        public double naturalWidth;
        public double naturalHeight;
        public double actualScaleSizeFactor;
        public double actualChartSizeFactor;

        /// <summary>
        /// Reads the text of BaseChart.getChartMetrics: "name=value" pairs separated by ';' for
        /// the image width (w), height (h) and plot area margins (l, t, r, b).
        /// </summary>
        public void decodeImageMap(string metrics)
        {
            if (metrics == null)
                return;
            foreach (string item in metrics.Split(';'))
            {
                string[] pair = item.Split(new char[] { '=' }, 2);
                double v = (pair.Length > 1) ? Internal.ChartMath.parseNumber(pair[1]) : 0;
                switch (pair[0].Trim())
                {
                    case "w": width = (int)v; break;
                    case "h": height = (int)v; break;
                    case "l": naturalWidth = v; break;
                    case "t": naturalHeight = v; break;
                    case "r": actualScaleSizeFactor = v; break;
                    case "b": actualChartSizeFactor = v; break;
                }
            }
        }
    }
}
