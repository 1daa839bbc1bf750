using System;
using System.Collections.Generic;

namespace ChartDirector
{
    /// <summary>
    /// Interpolates values given at scattered points onto a grid. The points are joined into a
    /// Delaunay triangulation once; each grid cell inside a triangle then takes a value from the
    /// triangle's corners, either linearly or on a smooth cubic patch that passes through the
    /// corners with slopes estimated from their neighbours. Cells outside the points' hull are
    /// left as they are.
    /// </summary>
    internal class InterpolationGrid
    {
        private double[] m_x;
        private double[] m_y;
        // The corners of each triangle, three indexes per triangle.
        private List<int> m_triangles = new List<int>();
        // The points joined to each point by a triangle edge.
        private List<int>[] m_neighbours;
        // For each input point, the index of the point at the same position kept in the
        // triangulation.
        private int[] m_kept;

        internal InterpolationGrid(int[] xs, int[] ys, int count)
        {
            m_x = new double[count];
            m_y = new double[count];
            m_kept = new int[count];
            Dictionary<long, int> seen = new Dictionary<long, int>();
            List<int> unique = new List<int>();
            for (int i = 0; i < count; ++i)
            {
                m_x[i] = xs[i];
                m_y[i] = ys[i];
                long key = ((long)xs[i] << 32) ^ (uint)ys[i];
                int first;
                if (seen.TryGetValue(key, out first))
                    m_kept[i] = first;
                else
                {
                    seen[key] = m_kept[i] = i;
                    unique.Add(i);
                }
            }
            triangulate(unique);
            m_neighbours = new List<int>[count];
            for (int i = 0; i < count; ++i)
                m_neighbours[i] = new List<int>();
            for (int k = 0; k < m_triangles.Count; k += 3)
            {
                for (int e = 0; e < 3; ++e)
                {
                    int p = m_triangles[k + e];
                    int q = m_triangles[k + (e + 1) % 3];
                    if (!m_neighbours[p].Contains(q))
                        m_neighbours[p].Add(q);
                    if (!m_neighbours[q].Contains(p))
                        m_neighbours[q].Add(p);
                }
            }
        }

        /// <summary>
        /// Fills each output cell (c, r), at (c * step, r * step), that lies inside a triangle;
        /// the output is cols cells wide. Returns the output.
        /// </summary>
        internal double[] interpolate(double[] values, double[] output, int cols, int step, bool smooth)
        {
            int rows = output.Length / cols;
            double[] gx = null;
            double[] gy = null;
            if (smooth)
                slopes(values, out gx, out gy);
            for (int k = 0; k < m_triangles.Count; k += 3)
            {
                int i0 = m_triangles[k], i1 = m_triangles[k + 1], i2 = m_triangles[k + 2];
                double x0 = m_x[i0], y0 = m_y[i0], x1 = m_x[i1], y1 = m_y[i1], x2 = m_x[i2], y2 = m_y[i2];
                double det = (x1 - x0) * (y2 - y0) - (x2 - x0) * (y1 - y0);
                int c0 = Math.Max(0, (int)Math.Ceiling(Math.Min(x0, Math.Min(x1, x2)) / step));
                int c1 = Math.Min(cols - 1, (int)Math.Floor(Math.Max(x0, Math.Max(x1, x2)) / step));
                int r0 = Math.Max(0, (int)Math.Ceiling(Math.Min(y0, Math.Min(y1, y2)) / step));
                int r1 = Math.Min(rows - 1, (int)Math.Floor(Math.Max(y0, Math.Max(y1, y2)) / step));
                for (int r = r0; r <= r1; ++r)
                {
                    for (int c = c0; c <= c1; ++c)
                    {
                        double px = c * step, py = r * step;
                        double l1 = ((px - x0) * (y2 - y0) - (x2 - x0) * (py - y0)) / det;
                        double l2 = ((x1 - x0) * (py - y0) - (px - x0) * (y1 - y0)) / det;
                        double l0 = 1 - l1 - l2;
                        if ((l0 < -1e-9) || (l1 < -1e-9) || (l2 < -1e-9))
                            continue;
                        output[r * cols + c] = smooth ? patch(values, gx, gy, i0, i1, i2, l0, l1, l2)
                            : (l0 * values[i0] + l1 * values[i1] + l2 * values[i2]);
                    }
                }
            }
            return output;
        }

        // The cubic Bezier triangle through the corner values whose edge control points follow
        // the corner slopes; its centre point makes it exact for quadratic surfaces.
        private double patch(double[] v, double[] gx, double[] gy, int i0, int i1, int i2, double l0, double l1, double l2)
        {
            int[] p = { i0, i1, i2 };
            double[] l = { l0, l1, l2 };
            double ret = 0;
            double edges = 0;
            double corners = 0;
            for (int i = 0; i < 3; ++i)
            {
                int a = p[i];
                ret += l[i] * l[i] * l[i] * v[a];
                corners += v[a];
                for (int j = 0; j < 3; ++j)
                {
                    if (j == i)
                        continue;
                    int b = p[j];
                    double control = v[a] + (gx[a] * (m_x[b] - m_x[a]) + gy[a] * (m_y[b] - m_y[a])) / 3;
                    ret += 3 * l[i] * l[i] * l[j] * control;
                    edges += control;
                }
            }
            double centre = edges / 4 - corners / 6;
            return ret + 6 * l0 * l1 * l2 * centre;
        }

        // The slope at each point: the plane through the point that best fits its neighbours,
        // the nearer ones weighing more.
        private void slopes(double[] v, out double[] gx, out double[] gy)
        {
            int n = m_x.Length;
            gx = new double[n];
            gy = new double[n];
            for (int i = 0; i < n; ++i)
            {
                int k = m_kept[i];
                double sxx = 0, sxy = 0, syy = 0, sxv = 0, syv = 0;
                foreach (int j in m_neighbours[k])
                {
                    double dx = m_x[j] - m_x[k];
                    double dy = m_y[j] - m_y[k];
                    double dv = v[j] - v[k];
                    double w = 1 / (dx * dx + dy * dy);
                    sxx += w * dx * dx;
                    sxy += w * dx * dy;
                    syy += w * dy * dy;
                    sxv += w * dx * dv;
                    syv += w * dy * dv;
                }
                double det = sxx * syy - sxy * sxy;
                if (Math.Abs(det) > 1e-12 * (sxx * syy + 1e-300))
                {
                    gx[i] = (sxv * syy - syv * sxy) / det;
                    gy[i] = (syv * sxx - sxv * sxy) / det;
                }
            }
        }

        // Bowyer-Watson: each point in turn replaces the triangles whose circumcircle holds it
        // by triangles joining it to the edges of the hole they leave.
        private void triangulate(List<int> points)
        {
            if (points.Count < 3)
                return;
            double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
            foreach (int i in points)
            {
                minX = Math.Min(minX, m_x[i]);
                maxX = Math.Max(maxX, m_x[i]);
                minY = Math.Min(minY, m_y[i]);
                maxY = Math.Max(maxY, m_y[i]);
            }
            double size = Math.Max(maxX - minX, maxY - minY) + 1;
            double midX = (minX + maxX) / 2, midY = (minY + maxY) / 2;
            // The corners of a triangle holding all points are kept after the points.
            int n = m_x.Length;
            double[] x = new double[n + 3];
            double[] y = new double[n + 3];
            Array.Copy(m_x, x, n);
            Array.Copy(m_y, y, n);
            x[n] = midX - 20 * size;
            y[n] = midY - 10 * size;
            x[n + 1] = midX + 20 * size;
            y[n + 1] = midY - 10 * size;
            x[n + 2] = midX;
            y[n + 2] = midY + 20 * size;

            List<int[]> tris = new List<int[]>();
            tris.Add(new int[] { n, n + 1, n + 2 });
            List<double[]> circles = new List<double[]>();
            circles.Add(circle(x, y, n, n + 1, n + 2));
            foreach (int p in points)
            {
                Dictionary<long, int> edges = new Dictionary<long, int>();
                for (int k = tris.Count - 1; k >= 0; --k)
                {
                    double[] cc = circles[k];
                    double dx = x[p] - cc[0], dy = y[p] - cc[1];
                    if (dx * dx + dy * dy >= cc[2])
                        continue;
                    int[] tri = tris[k];
                    for (int e = 0; e < 3; ++e)
                    {
                        int a = tri[e], b = tri[(e + 1) % 3];
                        long key = ((long)Math.Min(a, b) << 32) | (uint)Math.Max(a, b);
                        if (edges.ContainsKey(key))
                            edges.Remove(key);
                        else
                            edges[key] = a;
                    }
                    tris[k] = tris[tris.Count - 1];
                    circles[k] = circles[circles.Count - 1];
                    tris.RemoveAt(tris.Count - 1);
                    circles.RemoveAt(circles.Count - 1);
                }
                foreach (KeyValuePair<long, int> edge in edges)
                {
                    int a = (int)(edge.Key >> 32), b = (int)(edge.Key & 0xffffffff);
                    double[] cc = circle(x, y, a, b, p);
                    if (cc != null)
                    {
                        tris.Add(new int[] { a, b, p });
                        circles.Add(cc);
                    }
                }
            }
            foreach (int[] tri in tris)
                if ((tri[0] < n) && (tri[1] < n) && (tri[2] < n))
                    m_triangles.AddRange(tri);
        }

        // The circumcircle (centre x, centre y, radius squared), or null for collinear points.
        private static double[] circle(double[] x, double[] y, int a, int b, int c)
        {
            double bx = x[b] - x[a], by = y[b] - y[a], cx = x[c] - x[a], cy = y[c] - y[a];
            double d = 2 * (bx * cy - by * cx);
            if (d == 0)
                return null;
            double b2 = bx * bx + by * by, c2 = cx * cx + cy * cy;
            double ux = (cy * b2 - by * c2) / d, uy = (bx * c2 - cx * b2) / d;
            return new double[] { x[a] + ux, y[a] + uy, ux * ux + uy * uy };
        }
    }
}
