using System;
using ChartDirector.Internal;

namespace ChartDirector
{
    /// <summary>
    /// The base of 3D charts: a plot box r pixels wide (x axis), s high (z axis) and t deep
    /// (y axis), seen from a fixed view that fits the box in the chart.
    /// </summary>
    public abstract class ThreeDChart : BaseChart
    {
        private const double Elevation = 30;
        private const double Azimuth = 45;

        // The plot box size in pixels: width, height and depth.
        internal int r;
        internal int s;
        internal int t;

        // The 3D view of the plot box.
        internal ThreeDView ad;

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
            r = t = Math.Max(2, (int)(1000 * scale));
            s = Math.Max(2, (int)(600 * scale));
            ad = new ThreeDView(r, s, t, Elevation, Azimuth);
            double[] b = ad.bounds();
            ad.place(width / 2.0 - (b[0] + b[1]) / 2, height / 2.0 + (b[2] + b[3]) / 2);
            m_plotLeft = (int)Math.Floor(ad.a(b[0]));
            m_plotRight = (int)Math.Ceiling(ad.a(b[1]));
            m_plotTop = (int)Math.Floor(ad.c(b[3]));
            m_plotBottom = (int)Math.Ceiling(ad.c(b[2]));

            m_xAxis.ah(r);
            m_yAxis.ah(t);
            m_zAxis.ah(s);
            m_colorAxis.ah(s);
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
    /// centre, rotated, and put in perspective from an eye on the view axis; qe and qf of the
    /// result are the screen offsets (qf up) and qg the depth toward the eye.
    /// </summary>
    internal class ThreeDView
    {
        // Toward the light, in view coordinates: from the upper left, in front.
        private static readonly Vector3 s_light = new Vector3(-0.6, 0.8, 1).d();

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
        internal Vector3 qd(double x, double y, double z)
        {
            Vector3 v = m_rotation.a(new Vector3(x - m_halfX, y - m_halfY, z - m_halfZ));
            if (m_eye > 0)
            {
                double f = m_eye / (m_eye - v.qg);
                v.qe *= f;
                v.qf *= f;
            }
            return v;
        }

        internal Vector3 qd(Vector3 p)
        {
            return qd(p.qe, p.qf, p.qg);
        }

        /// <summary>
        /// The rotation of the view.
        /// </summary>
        internal Transform3 qd()
        {
            return m_rotation;
        }

        /// <summary>
        /// The distance of the eye from the box centre.
        /// </summary>
        internal double c()
        {
            return m_eye;
        }

        /// <summary>
        /// The image x of a view point.
        /// </summary>
        internal double a(double qe)
        {
            return m_cx + qe;
        }

        /// <summary>
        /// The image y of a view point.
        /// </summary>
        internal double c(double qf)
        {
            return m_cy - qf;
        }

        /// <summary>
        /// The brightness of a surface with the normal n (1 = its own colour): half of the ambient
        /// light and of the diffuse light as the surface faces the light, plus a quarter of the
        /// specular highlight. A negative diffuse intensity lights the other side of the surface.
        /// </summary>
        internal double a(Vector3 n, double ambient, double diffuse, double specular, double shininess)
        {
            double sign = (diffuse < 0) ? -1 : 1;
            double cos = sign * (n.qe * s_light.qe + n.qf * s_light.qf + n.qg * s_light.qg);
            double reflect = 2 * cos * sign * n.qg - s_light.qg;
            double highlight = (cos > 0 && reflect > 0) ? Math.Pow(reflect, shininess) : 0;
            return 0.5 * (ambient + Math.Abs(diffuse) * Math.Max(0, cos)) + 0.25 * specular * highlight;
        }

        /// <summary>
        /// Draws a line between two view points.
        /// </summary>
        internal void a(DrawArea d, Vector3 p0, Vector3 p1, int color, int width)
        {
            d.line(a(p0.qe), c(p0.qf), a(p1.qe), c(p1.qf), color, width);
        }

        /// <summary>
        /// The extent of the projected box: min qe, max qe, min qf, max qf.
        /// </summary>
        internal double[] bounds()
        {
            double[] ret = { double.MaxValue, double.MinValue, double.MaxValue, double.MinValue };
            for (int i = 0; i < 8; ++i)
            {
                Vector3 v = qd((i & 1) * 2 * m_halfX, ((i >> 1) & 1) * 2 * m_halfY, ((i >> 2) & 1) * 2 * m_halfZ);
                ret[0] = Math.Min(ret[0], v.qe);
                ret[1] = Math.Max(ret[1], v.qe);
                ret[2] = Math.Min(ret[2], v.qf);
                ret[3] = Math.Max(ret[3], v.qf);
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
        internal void a()
        {
            m_segments.Clear();
        }

        internal void a(double x0, double y0, double x1, double y1)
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
        internal void a(DrawArea d, int offsetX, int offsetY, int color, int lineWidth, int style, bool joined, bool closed)
        {
            for (int i = 0; i + 3 < m_segments.Count; i += 4)
                d.line(m_segments[i] + offsetX, m_segments[i + 1] + offsetY, m_segments[i + 2] + offsetX, m_segments[i + 3] + offsetY, color, lineWidth);
        }
    }
}
