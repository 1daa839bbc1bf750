using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using ChartDirector.Internal;

namespace ChartDirector
{
    /// <summary>
    /// The raster surface that charts draw on.
    /// </summary>
    /// <remarks>
    /// Colours are ARGB ints with the alpha byte inverted: 0x00 is opaque and 0xFF transparent.
    /// Values with an alpha byte of 0xFF are free for special colours: 0xFFFF0000 is the default
    /// background colour, and brushes (colours that vary by position) get ids from 0xFF100000.
    /// The pixels are kept in one premultiplied ARGB buffer that a System.Drawing bitmap shares,
    /// so lines, shapes and text go through System.Drawing, while brush fills write pixels
    /// directly.
    /// </remarks>
    public class DrawArea
    {
        private const int Transparent = unchecked((int)0xFF000000);
        private const int DefaultBackground = unchecked((int)0xFFFF0000);
        private const int FirstBrush = unchecked((int)0xFF100000);
        private const int PolygonBreak = unchecked((int)0xB0000001);

        private int m_width;
        private int m_height;
        private int[] m_pixels;
        private GCHandle m_pin;
        private Bitmap m_bitmap;
        private Graphics m_graphics;
        private Dictionary<string, string> m_options = new Dictionary<string, string>();
        private Dictionary<int, PixelBrush> m_brushes = new Dictionary<int, PixelBrush>();
        private Stack<int> m_freeBrushes = new Stack<int>();
        private int m_nextBrush = FirstBrush;
        private int m_adjustedBrush;

        // The dynamic layer of a chart, drawn over this surface in each output.
        internal DrawArea m_overlay;

        // Set by the chart once it has painted this surface; invalidate() clears it to have it
        // painted again.
        internal bool m_painted;

        public DrawArea()
        {
            setSize(1, 1);
        }

        ~DrawArea()
        {
            release();
        }

        /// <summary>
        /// Sets the size in pixels; the surface becomes transparent.
        /// </summary>
        public void setSize(int width, int height)
        {
            release();
            m_width = Math.Max(1, width);
            m_height = Math.Max(1, height);
            m_pixels = new int[m_width * m_height];
            m_pin = GCHandle.Alloc(m_pixels, GCHandleType.Pinned);
            m_bitmap = new Bitmap(m_width, m_height, m_width * 4, PixelFormat.Format32bppPArgb, m_pin.AddrOfPinnedObject());
            m_graphics = Graphics.FromImage(m_bitmap);
            m_graphics.SmoothingMode = SmoothingMode.AntiAlias;
            m_graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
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
        /// Sets output options: "name=value" pairs separated by ';' replace all options,
        /// "+name=value" adds or replaces one and "-name" removes one. The "dpi" option sets the
        /// resolution of the output images (96 when absent).
        /// </summary>
        public void setOutputOptions(string options)
        {
            if (options == null)
                return;
            if (options.StartsWith("-"))
            {
                m_options.Remove(options.Substring(1).Trim().ToLowerInvariant());
                return;
            }
            if (options.StartsWith("+"))
                options = options.Substring(1);
            else
                m_options.Clear();
            foreach (string item in options.Split(';'))
            {
                string[] pair = item.Split(new char[] { '=' }, 2);
                if (pair[0].Trim().Length > 0)
                    m_options[pair[0].Trim().ToLowerInvariant()] = (pair.Length > 1) ? pair[1].Trim() : "";
            }
        }

        /// <summary>
        /// Marks the painting as out of date, so that the chart paints it again before its next output.
        /// </summary>
        internal void invalidate()
        {
            m_painted = false;
        }

        /// <summary>
        /// Clears the surface to transparent.
        /// </summary>
        internal void clear()
        {
            Array.Clear(m_pixels, 0, m_pixels.Length);
        }

        //
        // Colours and brushes
        //

        /// <summary>
        /// The ARGB value of a colour: the default background colour becomes white, other
        /// colours and brushes stay as they are.
        /// </summary>
        public int getARGBColor(int color)
        {
            return (color == DefaultBackground) ? 0xFFFFFF : color;
        }

        /// <summary>
        /// The colour of a brush at a position; a plain colour is the same everywhere.
        /// </summary>
        public int getARGBColor(int color, double x, double y)
        {
            PixelBrush brush;
            return m_brushes.TryGetValue(color, out brush) ? brush.colorAt(x, y) : getARGBColor(color);
        }

        /// <summary>
        /// True for a colour that varies by position (a brush).
        /// </summary>
        internal bool isBrush(int color)
        {
            return m_brushes.ContainsKey(color);
        }

        /// <summary>
        /// The colour made brighter (factor above 1) or darker. For a brush, the brush with its
        /// colours so changed, valid until the next call for a brush.
        /// </summary>
        public int adjustBrightness(int color, double factor)
        {
            if (!isBrush(color))
                return scaleBrightness(getARGBColor(color), ChartMath.roundToInt(factor * 1024));
            if (m_adjustedBrush == 0)
                m_adjustedBrush = add(null);
            else if (color == m_adjustedBrush)
            {
                BrightnessBrush previous = (BrightnessBrush)m_brushes[color];
                color = previous.inner;
                factor *= previous.factor;
            }
            m_brushes[m_adjustedBrush] = new BrightnessBrush(this, color, factor);
            return m_adjustedBrush;
        }

        /// <summary>
        /// A plain colour with its brightness scaled by brightness / 1024. Above 1024 the colour
        /// goes toward white, reaching it at 2048.
        /// </summary>
        internal static int scaleBrightness(int color, int brightness)
        {
            if (brightness == 1024)
                return color;
            double f = brightness / 1024.0;
            int ret = color & unchecked((int)0xFF000000);
            for (int shift = 0; shift < 24; shift += 8)
            {
                int c = (color >> shift) & 0xff;
                int v = (f <= 1) ? (int)(c * Math.Max(0, f) + 0.5) : (int)(c + (255 - c) * Math.Min(1, f - 1) + 0.5);
                ret |= v << shift;
            }
            return ret;
        }

        /// <summary>
        /// A brush giving each position the colour of the value a * x + b * y + c in the colour
        /// source; the plane is set with setGradientPlane.
        /// </summary>
        internal int gradientColor(IColorSource source)
        {
            return add(new GradientBrush(source));
        }

        /// <summary>
        /// Sets the plane and brightness of a gradient brush.
        /// </summary>
        internal void setGradientPlane(int id, double a, double b, double c, double brightness)
        {
            GradientBrush g = m_brushes[id] as GradientBrush;
            if (g != null)
            {
                g.planeA = a;
                g.planeB = b;
                g.planeC = c;
                g.brightness = brightness;
            }
        }

        /// <summary>
        /// A brush that maps each position (x, y) to u = (ua * x + ub * y + uc) / 4096 and
        /// v = (va * x + vb * y + vc) / 4096 and takes the colour of the texture there.
        /// </summary>
        internal int textureColor(int texture, double ua, double ub, double uc, double va, double vb, double vc)
        {
            return add(new TextureBrush(this, texture, ua / 4096, ub / 4096, uc / 4096, va / 4096, vb / 4096, vc / 4096));
        }

        /// <summary>
        /// A brush with the colour inside the rectangle and transparent outside it.
        /// </summary>
        public int rectColor(double left, double top, double right, double bottom, int color)
        {
            return add(new RectBrush(left, top, right, bottom, getARGBColor(color)));
        }

        /// <summary>
        /// A brush that lays the colours over each other, the first at the bottom.
        /// </summary>
        internal int layerColor(int[] layers)
        {
            return add(new LayerBrush(this, (int[])layers.Clone()));
        }

        /// <summary>
        /// Frees a brush id for reuse; other colours are ignored.
        /// </summary>
        public void reuseBrush(int id)
        {
            if ((id != m_adjustedBrush) && m_brushes.Remove(id))
                m_freeBrushes.Push(id);
        }

        private int add(PixelBrush brush)
        {
            int id = (m_freeBrushes.Count > 0) ? m_freeBrushes.Pop() : m_nextBrush++;
            m_brushes[id] = brush;
            return id;
        }

        //
        // Drawing
        //

        /// <summary>
        /// Begins painting a surface; the fills that follow take each brush as it is at the call.
        /// </summary>
        internal void beginPaint()
        {
            m_graphics.Flush();
        }

        /// <summary>
        /// Ends painting a surface.
        /// </summary>
        internal void endPaint()
        {
            m_graphics.Flush();
        }

        /// <summary>
        /// Draws a line.
        /// </summary>
        public void line(double x1, double y1, double x2, double y2, int color, int width)
        {
            if ((width <= 0) || (color == Transparent))
                return;
            if (isBrush(color))
            {
                double dx = x2 - x1;
                double dy = y2 - y1;
                double len = Math.Sqrt(dx * dx + dy * dy);
                if (len == 0)
                    return;
                double nx = -dy / len * width / 2;
                double ny = dx / len * width / 2;
                fill(new double[] { x1 + nx, y1 + ny, x2 + nx, y2 + ny, x2 - nx, y2 - ny, x1 - nx, y1 - ny }, color, null);
                return;
            }
            using (Pen pen = new Pen(toColor(getARGBColor(color)), width))
                m_graphics.DrawLine(pen, (float)x1, (float)y1, (float)x2, (float)y2);
        }

        /// <summary>
        /// Draws a piece of a longer line.
        /// </summary>
        internal void lineSegment(double x1, double y1, double x2, double y2, int color, int width)
        {
            line(x1, y1, x2, y2, color, width);
        }

        /// <summary>
        /// Fills a triangle. Each corner has a brightness (1 = unchanged) that is interpolated
        /// across the triangle.
        /// </summary>
        internal void shadedTriangle(double x0, double y0, double b0, double x1, double y1, double b1, double x2, double y2, double b2, int color)
        {
            double det = (x1 - x0) * (y2 - y0) - (x2 - x0) * (y1 - y0);
            double[] plane = null;
            if ((det != 0) && ((b0 != b1) || (b1 != b2)))
            {
                double ba = ((b1 - b0) * (y2 - y0) - (b2 - b0) * (y1 - y0)) / det;
                double bb = ((b2 - b0) * (x1 - x0) - (b1 - b0) * (x2 - x0)) / det;
                plane = new double[] { ba, bb, b0 - ba * x0 - bb * y0 };
            }
            else
                plane = new double[] { 0, 0, (b0 + b1 + b2) / 3 };
            fill(new double[] { x0, y0, x1, y1, x2, y2 }, color, plane);
        }

        /// <summary>
        /// Draws a rectangle. effect: 0 for a 1 pixel edge, positive for a raised and negative for
        /// a sunken 3D border of that width, or Chart.flatBorder(width) for a flat edge of that width.
        /// </summary>
        public void rect(int x1, int y1, int x2, int y2, int edgeColor, int fillColor, int effect)
        {
            int left = Math.Min(x1, x2);
            int top = Math.Min(y1, y2);
            int w = Math.Abs(x2 - x1) + 1;
            int h = Math.Abs(y2 - y1) + 1;
            SmoothingMode mode = m_graphics.SmoothingMode;
            m_graphics.SmoothingMode = SmoothingMode.None;
            if (fillColor != Transparent)
                using (SolidBrush b = new SolidBrush(toColor(getARGBColor(fillColor, left, top))))
                    m_graphics.FillRectangle(b, left, top, w, h);
            int border = (effect >= Chart.FlatBorderBase) ? effect - Chart.FlatBorderBase : ((effect == 0) ? 1 : 0);
            if ((border > 0) && (edgeColor != Transparent))
            {
                using (SolidBrush b = new SolidBrush(toColor(getARGBColor(edgeColor))))
                {
                    m_graphics.FillRectangle(b, left, top, w, Math.Min(border, h));
                    m_graphics.FillRectangle(b, left, top + h - Math.Min(border, h), w, Math.Min(border, h));
                    m_graphics.FillRectangle(b, left, top, Math.Min(border, w), h);
                    m_graphics.FillRectangle(b, left + w - Math.Min(border, w), top, Math.Min(border, w), h);
                }
            }
            else if ((effect != 0) && (effect < Chart.FlatBorderBase))
            {
                // A raised border is light on the top and left edges and dark on the others; a
                // sunken one the other way round.
                int baseColor = (fillColor != Transparent) ? getARGBColor(fillColor) : 0xC0C0C0;
                int light = scaleBrightness(baseColor, 1024 + 512);
                int dark = scaleBrightness(baseColor, 512);
                if (effect < 0)
                    ChartMath.swap(ref light, ref dark);
                int n = Math.Min(Math.Abs(effect), Math.Min(w, h) / 2);
                using (Pen pl = new Pen(toColor(light)))
                using (Pen pd = new Pen(toColor(dark)))
                {
                    for (int i = 0; i < n; ++i)
                    {
                        m_graphics.DrawLine(pl, left + i, top + i, left + w - 1 - i, top + i);
                        m_graphics.DrawLine(pl, left + i, top + i, left + i, top + h - 1 - i);
                        m_graphics.DrawLine(pd, left + i, top + h - 1 - i, left + w - 1 - i, top + h - 1 - i);
                        m_graphics.DrawLine(pd, left + w - 1 - i, top + i, left + w - 1 - i, top + h - 1 - i);
                    }
                }
                if (edgeColor != Transparent)
                    using (Pen p = new Pen(toColor(getARGBColor(edgeColor))))
                        m_graphics.DrawRectangle(p, left, top, w - 1, h - 1);
            }
            m_graphics.SmoothingMode = mode;
        }

        /// <summary>
        /// Draws polygons given as x, y pairs; the value 0xB0000001 separates polygons. Areas
        /// covered an odd number of times are filled.
        /// </summary>
        public void polyShape(int[] xy, int edgeColor, int fillColor)
        {
            using (GraphicsPath path = new GraphicsPath(FillMode.Alternate))
            {
                List<PointF> ring = new List<PointF>();
                for (int i = 0; i <= xy.Length; ++i)
                {
                    if ((i == xy.Length) || (xy[i] == PolygonBreak))
                    {
                        if (ring.Count > 2)
                            path.AddPolygon(ring.ToArray());
                        ring.Clear();
                    }
                    else if (i + 1 < xy.Length)
                    {
                        ring.Add(new PointF(xy[i], xy[i + 1]));
                        ++i;
                    }
                }
                if (fillColor != Transparent)
                    using (SolidBrush b = new SolidBrush(toColor(getARGBColor(fillColor))))
                        m_graphics.FillPath(b, path);
                if (edgeColor != Transparent)
                    using (Pen p = new Pen(toColor(getARGBColor(edgeColor))))
                        m_graphics.DrawPath(p, path);
            }
        }

        //
        // Output
        //

        /// <summary>
        /// A new image of the surface, with the dynamic layer over it, at the dpi output option.
        /// </summary>
        public Image outImage()
        {
            double dpi = ChartMath.parseNumber(ChartMath.getOrDefault<string, string>(m_options, "dpi", "96"));
            return render((dpi <= 0) ? 96 : dpi);
        }

        // A new bitmap of the surface, with the dynamic layer, at the dpi.
        private Bitmap render(double dpi)
        {
            m_graphics.Flush();
            int w = Math.Max(1, (int)Math.Round(m_width * dpi / 96));
            int h = Math.Max(1, (int)Math.Round(m_height * dpi / 96));
            Bitmap ret = new Bitmap(w, h, PixelFormat.Format32bppArgb);
            ret.SetResolution((float)dpi, (float)dpi);
            using (Graphics g = Graphics.FromImage(ret))
            {
                g.CompositingMode = CompositingMode.SourceCopy;
                g.InterpolationMode = (w == m_width) ? InterpolationMode.NearestNeighbor : InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = PixelOffsetMode.Half;
                g.DrawImage(m_bitmap, new Rectangle(0, 0, w, h), 0, 0, m_width, m_height, GraphicsUnit.Pixel);
                if (m_overlay != null)
                {
                    m_overlay.m_graphics.Flush();
                    g.CompositingMode = CompositingMode.SourceOver;
                    g.InterpolationMode = InterpolationMode.NearestNeighbor;
                    g.DrawImage(m_overlay.m_bitmap, new Rectangle(0, 0, w, h), 0, 0, m_overlay.m_width, m_overlay.m_height, GraphicsUnit.Pixel);
                }
            }
            return ret;
        }

        /// <summary>
        /// A WPF bitmap of the surface, with the dynamic layer, at the given dpi. The reuse bitmap
        /// is written and returned when its size and dpi fit.
        /// </summary>
        public System.Windows.Media.Imaging.WriteableBitmap outWriteableBitmap(System.Windows.Media.Imaging.WriteableBitmap reuse, double dpi)
        {
            using (Bitmap img = render(dpi))
            {
                BitmapData data = img.LockBits(new Rectangle(0, 0, img.Width, img.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);
                try
                {
                    System.Windows.Media.Imaging.WriteableBitmap ret = reuse;
                    if ((ret == null) || (ret.PixelWidth != img.Width) || (ret.PixelHeight != img.Height) ||
                        (Math.Abs(ret.DpiX - dpi) > 0.01) || (Math.Abs(ret.DpiY - dpi) > 0.01))
                        ret = new System.Windows.Media.Imaging.WriteableBitmap(img.Width, img.Height, dpi, dpi,
                            System.Windows.Media.PixelFormats.Pbgra32, null);
                    ret.WritePixels(new System.Windows.Int32Rect(0, 0, img.Width, img.Height), data.Scan0,
                        data.Stride * img.Height, data.Stride);
                    return ret;
                }
                finally
                {
                    img.UnlockBits(data);
                }
            }
        }

        /// <summary>
        /// The image of outImage() as PNG bytes.
        /// </summary>
        public byte[] outPNG2()
        {
            using (Image img = outImage())
            using (MemoryStream s = new MemoryStream())
            {
                img.Save(s, ImageFormat.Png);
                return s.ToArray();
            }
        }

        /// <summary>
        /// The pixels as ARGB ints, row by row; with invertAlpha, in the colour form of this
        /// library (alpha 0xFF is transparent).
        /// </summary>
        internal int[] colors(bool invertAlpha)
        {
            m_graphics.Flush();
            int[] ret = new int[m_pixels.Length];
            for (int i = 0; i < ret.Length; ++i)
            {
                int p = m_pixels[i];
                int alpha = (p >> 24) & 0xff;
                int c = alpha << 24;
                if (alpha > 0)
                    for (int shift = 0; shift < 24; shift += 8)
                        c |= Math.Min(255, (((p >> shift) & 0xff) * 255 + alpha / 2) / alpha) << shift;
                ret[i] = invertAlpha ? (c ^ Transparent) : c;
            }
            return ret;
        }

        /// <summary>
        /// A surface holding a copy of the bitmap.
        /// </summary>
        internal static DrawArea fromBitmap(Bitmap b)
        {
            DrawArea ret = new DrawArea();
            ret.setSize(b.Width, b.Height);
            ret.m_graphics.CompositingMode = CompositingMode.SourceCopy;
            ret.m_graphics.DrawImage(b, new Rectangle(0, 0, b.Width, b.Height), 0, 0, b.Width, b.Height, GraphicsUnit.Pixel);
            ret.m_graphics.CompositingMode = CompositingMode.SourceOver;
            return ret;
        }

        /// <summary>
        /// Renders tooltip markup into a new surface sized to it and transparent outside it. Plain
        /// text and line breaks (a new line or &lt;*br*&gt;) are shown; &lt;*block,...*&gt; sets the box
        /// (bgColor, edgeColor, margin, roundedCorners) and &lt;*font,...*&gt; the text (color, size).
        /// Colours are hex RRGGBB or AARRGGBB with the alpha of this library (00 opaque).
        /// </summary>
        internal static DrawArea fromMarkup(string markup)
        {
            int bgColor = Transparent, edgeColor = Transparent, textColor = 0x000000, margin = 0, corner = 0;
            float size = 8;
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            int pos = 0;
            while (pos < markup.Length)
            {
                int start = markup.IndexOf("<*", pos);
                int end = (start < 0) ? -1 : markup.IndexOf("*>", start + 2);
                if (end < 0)
                {
                    text.Append(markup.Substring(pos));
                    break;
                }
                text.Append(markup, pos, start - pos);
                string[] parts = markup.Substring(start + 2, end - start - 2).Split(',');
                string tag = parts[0].Trim().ToLowerInvariant();
                if (tag == "br")
                    text.Append('\n');
                for (int i = 1; i < parts.Length; ++i)
                {
                    string[] pair = parts[i].Split(new char[] { '=' }, 2);
                    string name = pair[0].Trim().ToLowerInvariant();
                    string value = (pair.Length > 1) ? pair[1].Trim() : "";
                    int number;
                    bool isHex = int.TryParse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out number);
                    if ((tag == "block") && (name == "bgcolor") && isHex)
                        bgColor = number;
                    else if ((tag == "block") && (name == "edgecolor") && isHex)
                        edgeColor = number;
                    else if ((tag == "block") && (name == "margin"))
                        margin = (int)ChartMath.parseNumber(value);
                    else if ((tag == "block") && (name == "roundedcorners"))
                        corner = (int)ChartMath.parseNumber(value);
                    else if ((tag == "font") && (name == "color") && isHex)
                        textColor = number;
                    else if ((tag == "font") && (name == "size") && (ChartMath.parseNumber(value) > 0))
                        size = (float)ChartMath.parseNumber(value);
                }
                pos = end + 2;
            }
            string content = text.ToString().Replace("\r\n", "\n");
            using (Font font = new Font(FontFamily.GenericSansSerif, size))
            {
                SizeF extent;
                using (Bitmap probe = new Bitmap(1, 1))
                using (Graphics g = Graphics.FromImage(probe))
                    extent = g.MeasureString(content, font);
                int w = (int)Math.Ceiling(extent.Width) + 2 * margin + 1;
                int h = (int)Math.Ceiling(extent.Height) + 2 * margin + 1;
                DrawArea ret = new DrawArea();
                ret.setSize(w, h);
                using (GraphicsPath box = roundedBox(w - 1, h - 1, corner))
                {
                    if (bgColor != Transparent)
                        using (SolidBrush b = new SolidBrush(toColor(bgColor)))
                            ret.m_graphics.FillPath(b, box);
                    if (edgeColor != Transparent)
                        using (Pen p = new Pen(toColor(edgeColor)))
                            ret.m_graphics.DrawPath(p, box);
                }
                using (SolidBrush b = new SolidBrush(toColor(textColor)))
                    ret.m_graphics.DrawString(content, font, b, margin + 0.5f, margin + 0.5f);
                return ret;
            }
        }

        // A rectangle from (0, 0) to (right, bottom) with corners rounded by the radius.
        private static GraphicsPath roundedBox(int right, int bottom, int radius)
        {
            GraphicsPath path = new GraphicsPath();
            int d = Math.Min(2 * radius, Math.Min(right, bottom));
            if (d <= 0)
            {
                path.AddRectangle(new Rectangle(0, 0, right, bottom));
                return path;
            }
            path.AddArc(0, 0, d, d, 180, 90);
            path.AddArc(right - d, 0, d, d, 270, 90);
            path.AddArc(right - d, bottom - d, d, d, 0, 90);
            path.AddArc(0, bottom - d, d, d, 90, 90);
            path.CloseFigure();
            return path;
        }

        //
        // Pixel fills
        //

        // Fills a convex polygon, taking the colour of each pixel at its centre, which lies at
        // integer coordinates as in System.Drawing. A pixel belongs to the polygon when its centre
        // lies inside, or on a left or top edge, so that polygons sharing an edge neither overlap
        // nor leave a gap. brightness is a plane a * x + b * y + c, or null for 1.
        private void fill(double[] xy, int color, double[] brightness)
        {
            if (color == Transparent)
                return;
            PixelBrush brush;
            bool isBrush = m_brushes.TryGetValue(color, out brush);
            int solid = isBrush ? 0 : getARGBColor(color);
            double minY = double.MaxValue;
            double maxY = double.MinValue;
            for (int i = 1; i < xy.Length; i += 2)
            {
                minY = Math.Min(minY, xy[i]);
                maxY = Math.Max(maxY, xy[i]);
            }
            int rowStart = Math.Max(0, (int)Math.Ceiling(minY));
            int rowEnd = Math.Min(m_height, (int)Math.Ceiling(maxY));
            int n = xy.Length / 2;
            for (int row = rowStart; row < rowEnd; ++row)
            {
                double cy = row;
                double left = double.MaxValue;
                double right = double.MinValue;
                for (int i = 0; i < n; ++i)
                {
                    double ax = xy[i * 2], ay = xy[i * 2 + 1];
                    double bx = xy[((i + 1) % n) * 2], by = xy[((i + 1) % n) * 2 + 1];
                    if ((ay <= cy) == (by <= cy))
                        continue;
                    double x = ax + (cy - ay) * (bx - ax) / (by - ay);
                    left = Math.Min(left, x);
                    right = Math.Max(right, x);
                }
                int colStart = Math.Max(0, (int)Math.Ceiling(left));
                int colEnd = Math.Min(m_width, (int)Math.Ceiling(right));
                int offset = row * m_width;
                for (int col = colStart; col < colEnd; ++col)
                {
                    double cx = col;
                    int c = isBrush ? brush.colorAt(cx, cy) : solid;
                    if (brightness != null)
                    {
                        double b = brightness[0] * cx + brightness[1] * cy + brightness[2];
                        if (b != 1)
                            c = scaleBrightness(c, (int)(b * 1024 + 0.5));
                    }
                    blend(offset + col, c);
                }
            }
        }

        // Lays a colour over a pixel.
        private void blend(int index, int color)
        {
            int alpha = 255 - ((color >> 24) & 0xff);
            if (alpha == 0)
                return;
            if (alpha == 255)
            {
                m_pixels[index] = color | unchecked((int)0xFF000000);
                return;
            }
            int dst = m_pixels[index];
            int keep = 255 - alpha;
            int ret = (alpha + (((dst >> 24) & 0xff) * keep + 127) / 255) << 24;
            for (int shift = 0; shift < 24; shift += 8)
                ret |= ((((color >> shift) & 0xff) * alpha + ((dst >> shift) & 0xff) * keep + 127) / 255) << shift;
            m_pixels[index] = ret;
        }

        // Lays a colour over another, both in the inverted alpha form.
        private static int over(int bottom, int top)
        {
            int ta = 255 - ((top >> 24) & 0xff);
            if (ta == 255)
                return top;
            if (ta == 0)
                return bottom;
            int ba = 255 - ((bottom >> 24) & 0xff);
            int oa = ta + ba * (255 - ta) / 255;
            if (oa == 0)
                return Transparent;
            int ret = (255 - oa) << 24;
            for (int shift = 0; shift < 24; shift += 8)
            {
                int t = (top >> shift) & 0xff;
                int b = (bottom >> shift) & 0xff;
                ret |= ((t * ta + b * ba * (255 - ta) / 255) / oa) << shift;
            }
            return ret;
        }

        private static Color toColor(int color)
        {
            return Color.FromArgb(color ^ Transparent);
        }

        private void release()
        {
            if (m_graphics != null)
                m_graphics.Dispose();
            if (m_bitmap != null)
                m_bitmap.Dispose();
            if (m_pin.IsAllocated)
                m_pin.Free();
            m_graphics = null;
            m_bitmap = null;
        }

        //
        // Brushes: colours that vary by position.
        //

        private abstract class PixelBrush
        {
            internal abstract int colorAt(double x, double y);
        }

        private class GradientBrush : PixelBrush
        {
            private IColorSource m_source;
            private int[] m_table;
            private double m_low;
            private double m_scale;
            internal double planeA, planeB, planeC;
            internal double brightness = 1;

            internal GradientBrush(IColorSource source)
            {
                m_source = source;
            }

            internal override int colorAt(double x, double y)
            {
                double v = planeA * x + planeB * y + planeC;
                int c;
                if (m_table == null && m_source.isLinear())
                {
                    // A linear scale is looked up in a table of 1024 steps between its ends.
                    double[] range = m_source.getRange();
                    m_low = Math.Min(range[0], range[range.Length - 1]);
                    double high = Math.Max(range[0], range[range.Length - 1]);
                    m_scale = (high > m_low) ? 1023 / (high - m_low) : 0;
                    m_table = new int[1024];
                    for (int i = 0; i < 1024; ++i)
                        m_table[i] = m_source.getColor(m_low + ((m_scale == 0) ? 0 : i / m_scale));
                }
                if (m_table != null)
                    c = m_table[(int)ChartMath.clamp(0.0, (v - m_low) * m_scale + 0.5, 1023.0)];
                else
                    c = m_source.getColor(v);
                return (brightness == 1) ? c : scaleBrightness(c, (int)(brightness * 1024 + 0.5));
            }
        }

        private class TextureBrush : PixelBrush
        {
            private DrawArea m_owner;
            private int m_texture;
            private double m_ua, m_ub, m_uc, m_va, m_vb, m_vc;

            internal TextureBrush(DrawArea owner, int texture, double ua, double ub, double uc, double va, double vb, double vc)
            {
                m_owner = owner;
                m_texture = texture;
                m_ua = ua;
                m_ub = ub;
                m_uc = uc;
                m_va = va;
                m_vb = vb;
                m_vc = vc;
            }

            internal override int colorAt(double x, double y)
            {
                return m_owner.getARGBColor(m_texture, m_ua * x + m_ub * y + m_uc, m_va * x + m_vb * y + m_vc);
            }
        }

        private class RectBrush : PixelBrush
        {
            private double m_left, m_top, m_right, m_bottom;
            private int m_color;

            internal RectBrush(double left, double top, double right, double bottom, int color)
            {
                m_left = left;
                m_top = top;
                m_right = right;
                m_bottom = bottom;
                m_color = color;
            }

            internal override int colorAt(double x, double y)
            {
                return ((x >= m_left) && (x <= m_right) && (y >= m_top) && (y <= m_bottom)) ? m_color : Transparent;
            }
        }

        private class LayerBrush : PixelBrush
        {
            private DrawArea m_owner;
            private int[] m_layers;

            internal LayerBrush(DrawArea owner, int[] layers)
            {
                m_owner = owner;
                m_layers = layers;
            }

            internal override int colorAt(double x, double y)
            {
                int ret = Transparent;
                foreach (int layer in m_layers)
                    ret = over(ret, m_owner.getARGBColor(layer, x, y));
                return ret;
            }
        }

        private class BrightnessBrush : PixelBrush
        {
            private DrawArea m_owner;
            internal int inner;
            internal double factor;

            internal BrightnessBrush(DrawArea owner, int inner, double factor)
            {
                m_owner = owner;
                this.inner = inner;
                this.factor = factor;
            }

            internal override int colorAt(double x, double y)
            {
                return scaleBrightness(m_owner.getARGBColor(inner, x, y), (int)(factor * 1024 + 0.5));
            }
        }
    }
}
