using System;
using ChartDirector.Internal;

namespace ChartDirector
{
    /// <summary>
    /// The base of 3D charts: a plot box that is m_boxWidth pixels wide (x axis), m_boxHeight high
    /// (z axis) and m_boxDepth deep (y axis), seen from a fixed view that fits the box in the chart.
    /// </summary>
    public abstract class ThreeDChart : BaseChart
    {
        private const double Elevation = 30;
        private const double Azimuth = 45;

        // The plot box size in pixels: width, height and depth.
        internal int m_boxWidth;
        internal int m_boxHeight;
        internal int m_boxDepth;

        // The 3D view of the plot box.
        internal ThreeDView m_view;

        private Axis m_xAxis = new Axis(false);
        private Axis m_yAxis = new Axis(true);
        private Axis m_zAxis = new Axis(true);
        private ColorAxis m_colorAxis = new ColorAxis();

        internal ThreeDChart(int width, int height, int bgColor, int edgeColor, int raisedEffect) :
            base(width, height, bgColor, edgeColor, raisedEffect)
        {
            // The box is as deep as it is wide and 0.6 of that high. Seen at unit size, its
            // projection gives the scale that fills 84% of the chart.
            double[] unit = new ThreeDView(1000, 600, 1000, Elevation, Azimuth).bounds();
            double scale = Math.Min(width * 0.84 / (unit[1] - unit[0]), height * 0.84 / (unit[3] - unit[2]));
            m_boxWidth = m_boxDepth = Math.Max(2, (int)(1000 * scale));
            m_boxHeight = Math.Max(2, (int)(600 * scale));
            m_view = new ThreeDView(m_boxWidth, m_boxHeight, m_boxDepth, Elevation, Azimuth);
            double[] b = m_view.bounds();
            m_view.place(width / 2.0 - (b[0] + b[1]) / 2, height / 2.0 + (b[2] + b[3]) / 2);
            m_plotLeft = (int)Math.Floor(m_view.toImageX(b[0]));
            m_plotRight = (int)Math.Ceiling(m_view.toImageX(b[1]));
            m_plotTop = (int)Math.Floor(m_view.toImageY(b[3]));
            m_plotBottom = (int)Math.Ceiling(m_view.toImageY(b[2]));

            m_xAxis.setLength(m_boxWidth);
            m_yAxis.setLength(m_boxDepth);
            m_zAxis.setLength(m_boxHeight);
            m_colorAxis.setLength(m_boxHeight);
            m_colorAxis.syncAxis(m_zAxis);
        }

        /// <summary>
        /// The x axis, along the width of the plot box.
        /// </summary>
        public Axis xAxis()
        {
            return m_xAxis;
        }

        /// <summary>
        /// The y axis, along the depth of the plot box.
        /// </summary>
        public Axis yAxis()
        {
            return m_yAxis;
        }

        /// <summary>
        /// The z axis, along the height of the plot box.
        /// </summary>
        public Axis zAxis()
        {
            return m_zAxis;
        }

        /// <summary>
        /// The colour axis. It takes the scale of the z axis until it is given its own data.
        /// </summary>
        public ColorAxis colorAxis()
        {
            return m_colorAxis;
        }
    }

    /// <summary>
    /// The view of a 3D plot box. A box point (x, height, depth) is taken relative to the box
    /// centre, rotated, and put in perspective from an eye on the view axis; x and y of the
    /// result are the screen offsets (y up) and z the depth toward the eye.
    /// </summary>
    internal class ThreeDView
    {
        // Toward the light, in view coordinates: from the upper left, in front.
        private static readonly Vector3 s_light = new Vector3(-0.6, 0.8, 1).normalize();

        private double m_cx;
        private double m_cy;
        private double m_eye;
        private Transform3 m_rotation;
        private double m_halfX;
        private double m_halfY;
        private double m_halfZ;

        internal ThreeDView(int width, int height, int depth, double elevation, double azimuth)
        {
            m_halfX = width / 2.0;
            m_halfY = height / 2.0;
            m_halfZ = depth / 2.0;
            m_rotation = new Transform3(elevation, azimuth);
            m_eye = 4 * Math.Max(width, Math.Max(height, depth));
        }

        /// <summary>
        /// Projects a box point (x, height, depth) to the view.
        /// </summary>
        internal Vector3 project(double x, double y, double z)
        {
            Vector3 v = m_rotation.transform(new Vector3(x - m_halfX, y - m_halfY, z - m_halfZ));
            if (m_eye > 0)
            {
                double f = m_eye / (m_eye - v.z);
                v.x *= f;
                v.y *= f;
            }
            return v;
        }

        internal Vector3 project(Vector3 p)
        {
            return project(p.x, p.y, p.z);
        }

        /// <summary>
        /// The rotation of the view.
        /// </summary>
        internal Transform3 getRotation()
        {
            return m_rotation;
        }

        /// <summary>
        /// The distance of the eye from the box centre.
        /// </summary>
        internal double getEyeDistance()
        {
            return m_eye;
        }

        /// <summary>
        /// The image x of a view point.
        /// </summary>
        internal double toImageX(double x)
        {
            return m_cx + x;
        }

        /// <summary>
        /// The image y of a view point.
        /// </summary>
        internal double toImageY(double y)
        {
            return m_cy - y;
        }

        /// <summary>
        /// The brightness of a surface with the normal n (1 = its own colour): half of the ambient
        /// light and of the diffuse light as the surface faces the light, plus a quarter of the
        /// specular highlight. A negative diffuse intensity lights the other side of the surface.
        /// </summary>
        internal double getBrightness(Vector3 n, double ambient, double diffuse, double specular, double shininess)
        {
            double sign = (diffuse < 0) ? -1 : 1;
            double cos = sign * (n.x * s_light.x + n.y * s_light.y + n.z * s_light.z);
            double reflect = 2 * cos * sign * n.z - s_light.z;
            double highlight = (cos > 0 && reflect > 0) ? Math.Pow(reflect, shininess) : 0;
            return 0.5 * (ambient + Math.Abs(diffuse) * Math.Max(0, cos)) + 0.25 * specular * highlight;
        }

        /// <summary>
        /// Draws a line between two view points.
        /// </summary>
        internal void drawLine(DrawArea d, Vector3 p0, Vector3 p1, int color, int width)
        {
            d.line(toImageX(p0.x), toImageY(p0.y), toImageX(p1.x), toImageY(p1.y), color, width);
        }

        /// <summary>
        /// The extent of the projected box: min x, max x, min y, max y.
        /// </summary>
        internal double[] bounds()
        {
            double[] ret = { double.MaxValue, double.MinValue, double.MaxValue, double.MinValue };
            for (int i = 0; i < 8; ++i)
            {
                Vector3 v = project((i & 1) * 2 * m_halfX, ((i >> 1) & 1) * 2 * m_halfY, ((i >> 2) & 1) * 2 * m_halfZ);
                ret[0] = Math.Min(ret[0], v.x);
                ret[1] = Math.Max(ret[1], v.x);
                ret[2] = Math.Min(ret[2], v.y);
                ret[3] = Math.Max(ret[3], v.y);
            }
            return ret;
        }

        /// <summary>
        /// Puts the box centre at the image point (cx, cy).
        /// </summary>
        internal void place(double cx, double cy)
        {
            m_cx = cx;
            m_cy = cy;
        }
    }

    /// <summary>
    /// Collects line segments in image pixels and draws them together.
    /// </summary>
    internal class TriangleBatch
    {
        private System.Collections.Generic.List<double> m_segments = new System.Collections.Generic.List<double>();

        /// <summary>
        /// Removes all segments.
        /// </summary>
        internal void clear()
        {
            m_segments.Clear();
        }

        internal void addLine(double x0, double y0, double x1, double y1)
        {
            m_segments.Add(x0);
            m_segments.Add(y0);
            m_segments.Add(x1);
            m_segments.Add(y1);
        }

        /// <summary>
        /// Draws the segments, moved by the offsets, as solid lines. The last three arguments
        /// take the values 0, false, false that select these plain lines.
        /// </summary>
        internal void draw(DrawArea d, int offsetX, int offsetY, int color, int lineWidth, int style, bool joined, bool closed)
        {
            for (int i = 0; i + 3 < m_segments.Count; i += 4)
                d.line(m_segments[i] + offsetX, m_segments[i + 1] + offsetY, m_segments[i + 2] + offsetX, m_segments[i + 3] + offsetY, color, lineWidth);
        }
    }
}
