using System;
using System.Collections;
using System.Drawing;
using ChartDirector.Internal;

namespace ChartDirector
{
    /// <summary>
    /// The base of all charts: the chart's size, background and border, its drawing surface, and
    /// the steps that turn it into an image (layout once, then paint).
    /// </summary>
    public abstract class BaseChart
    {
        // The chart surface and the chart size.
        internal DrawArea m_drawArea;
        internal int m_width;
        internal int m_height;

        // Formats the numbers in hot spot templates.
        internal NumberFormatter m_formatter = new NumberFormatter();

        // The plot area edges in chart pixels, set by the chart type.
        internal int m_plotLeft;
        internal int m_plotTop;
        internal int m_plotRight;
        internal int m_plotBottom;

        private int m_bgColor;
        private int m_edgeColor;
        private int m_raisedEffect;
        private bool m_laidOut;

        internal BaseChart(int width, int height, int bgColor, int edgeColor, int raisedEffect)
        {
            m_width = width;
            m_height = height;
            m_bgColor = bgColor;
            m_edgeColor = edgeColor;
            m_raisedEffect = raisedEffect;
            m_drawArea = new DrawArea();
            m_drawArea.setSize(width, height);
            m_plotRight = width;
            m_plotBottom = height;
        }

        /// <summary>
        /// Lays out the chart, so that the axes know their scales. Runs once; later calls do
        /// nothing.
        /// </summary>
        public void layout()
        {
            if (m_laidOut)
                return;
            m_laidOut = true;
            onLayoutContents();
        }

        /// <summary>
        /// Sets output options, with the syntax of DrawArea.setOutputOptions; "+dpi=N" sets the
        /// resolution of makeImage and "-dpi" removes it.
        /// </summary>
        public void setOutputOptions(string options)
        {
            m_drawArea.setOutputOptions(options);
        }

        /// <summary>
        /// Draws the chart if needed and returns a new image of it, with the dynamic layer.
        /// </summary>
        public Image makeImage()
        {
            return makeChart3().outImage();
        }

        /// <summary>
        /// Draws the chart if needed and returns its drawing surface, with the dynamic layer.
        /// </summary>
        public DrawArea makeChart3()
        {
            layout();
            if (!m_drawArea.m_painted)
            {
                m_drawArea.clear();
                m_drawArea.rect(0, 0, m_width - 1, m_height - 1, m_edgeColor, m_bgColor, m_raisedEffect);
                onPaintContents(0);
                m_drawArea.m_painted = true;
            }
            return m_drawArea;
        }

        public DrawArea getDrawArea()
        {
            return m_drawArea;
        }

        public int getWidth()
        {
            return m_width;
        }

        public int getHeight()
        {
            return m_height;
        }

        /// <summary>
        /// A chart property: the plot area bottom (514), left (516), right (518) or top (520) in
        /// pixels. The chart is laid out first.
        /// </summary>
        internal double getProperty(int id)
        {
            layout();
            switch (id)
            {
                case 514:
                    return m_plotBottom;
                case 516:
                    return m_plotLeft;
                case 518:
                    return m_plotRight;
                case 520:
                    return m_plotTop;
            }
            return 0;
        }

        /// <summary>
        /// Clears the dynamic layer, creating it if needed, and returns it. The layer lies over
        /// the chart in every image made afterwards.
        /// </summary>
        public DrawArea initDynamicLayer()
        {
            DrawArea layer = m_drawArea.m_overlay;
            if (layer == null)
            {
                layer = new DrawArea();
                layer.setSize(m_width, m_height);
                m_drawArea.m_overlay = layer;
            }
            else
                layer.clear();
            return layer;
        }

        public void removeDynamicLayer()
        {
            m_drawArea.m_overlay = null;
        }

        /// <summary>
        /// The HTML image map of the chart's hot spots.
        /// </summary>
        /// <param name="url">The URL of the hot spots.</param>
        /// <param name="queryFormat">The query added to the URL, with {field} parts.</param>
        /// <param name="extraAttr">Extra attributes of each area tag, such as a title.</param>
        public string getHTMLImageMap(string url, string queryFormat, string extraAttr)
        {
            layout();
            return onGetHTMLImageMap(url, queryFormat, extraAttr, 0, 0);
        }

        /// <summary>
        /// The chart as a WebImage for the web controls, encoded as Chart.PNG, GIF, JPG or BMP.
        /// </summary>
        public WebImage makeWebImage(int format)
        {
            System.Drawing.Imaging.ImageFormat[] formats = { System.Drawing.Imaging.ImageFormat.Png,
                System.Drawing.Imaging.ImageFormat.Gif, System.Drawing.Imaging.ImageFormat.Jpeg,
                System.Drawing.Imaging.ImageFormat.Bmp };
            WebImage ret = new WebImage();
            using (Image img = makeImage())
            using (System.IO.MemoryStream s = new System.IO.MemoryStream())
            {
                img.Save(s, formats[((format >= 0) && (format < formats.Length)) ? format : 0]);
                ret.image = s.ToArray();
                ret.width = img.Width;
                ret.height = img.Height;
            }
            ret.decodeImageMap(getChartMetrics());
            return ret;
        }

        /// <summary>
        /// The chart size and plot area margins, as text that WebImage.decodeImageMap reads.
        /// </summary>
        public string getChartMetrics()
        {
            layout();
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "w={0};h={1};l={2};t={3};r={4};b={5}",
                m_width, m_height, m_plotLeft, m_plotTop, m_width - m_plotRight, m_height - m_plotBottom);
        }

        internal virtual void onLayoutContents()
        {
        }

        internal virtual void onPaintContents(int origin)
        {
        }

        internal virtual string onGetHTMLImageMap(string url, string queryFormat, string extraAttr, int offsetX, int offsetY)
        {
            return "";
        }

        /// <summary>
        /// Fills the attributes of a dynamic hot spot for the mouse position. Returns a value
        /// above 0 when it filled them; the base has no dynamic hot spots.
        /// </summary>
        internal virtual int getDynaMap(int id, Hashtable attributes, double x, double y)
        {
            return -1;
        }
    }
}
