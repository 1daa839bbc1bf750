using System;

namespace ChartDirector
{
    /// <summary>
    /// A point or direction in 3D: x to the right, y up and z toward the viewer.
    /// </summary>
    internal class Vector3
    {
        internal double x;
        internal double y;
        internal double z;

        internal Vector3(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// The right-handed cross product of this vector and (x, y, z).
        /// </summary>
        internal Vector3 cross(double x, double y, double z)
        {
            return new Vector3(this.y * z - this.z * y, this.z * x - this.x * z, this.x * y - this.y * x);
        }

        /// <summary>
        /// Scales this vector to unit length (a zero vector stays zero); returns this.
        /// </summary>
        internal Vector3 normalize()
        {
            double len = Math.Sqrt(x * x + y * y + z * z);
            if (len > 0)
            {
                x /= len;
                y /= len;
                z /= len;
            }
            return this;
        }
    }

    /// <summary>
    /// A 3x3 linear transform (the rotation of the 3D view).
    /// </summary>
    internal class Transform3
    {
        private double[] m = new double[9];

        /// <summary>
        /// The rotation by elevation (about the x axis) after the rotation by azimuth (about the
        /// vertical axis), in degrees.
        /// </summary>
        internal Transform3(double elevation, double azimuth)
        {
            double e = elevation * Math.PI / 180;
            double a = azimuth * Math.PI / 180;
            double ce = Math.Cos(e), se = Math.Sin(e), ca = Math.Cos(a), sa = Math.Sin(a);
            m = new double[] { ca, 0, sa, se * sa, ce, -se * ca, -ce * sa, se, ce * ca };
        }

        internal Transform3(Transform3 t)
        {
            m = (double[])t.m.Clone();
        }

        /// <summary>
        /// Transforms the vector in place and returns it.
        /// </summary>
        internal Vector3 transform(Vector3 v)
        {
            double x = v.x, y = v.y, z = v.z;
            v.x = m[0] * x + m[1] * y + m[2] * z;
            v.y = m[3] * x + m[4] * y + m[5] * z;
            v.z = m[6] * x + m[7] * y + m[8] * z;
            return v;
        }

        /// <summary>
        /// Inverts this transform in place and returns it.
        /// </summary>
        internal Transform3 invert()
        {
            double[] r = new double[9];
            r[0] = m[4] * m[8] - m[5] * m[7];
            r[1] = m[2] * m[7] - m[1] * m[8];
            r[2] = m[1] * m[5] - m[2] * m[4];
            r[3] = m[5] * m[6] - m[3] * m[8];
            r[4] = m[0] * m[8] - m[2] * m[6];
            r[5] = m[2] * m[3] - m[0] * m[5];
            r[6] = m[3] * m[7] - m[4] * m[6];
            r[7] = m[1] * m[6] - m[0] * m[7];
            r[8] = m[0] * m[4] - m[1] * m[3];
            double det = m[0] * r[0] + m[1] * r[3] + m[2] * r[6];
            for (int i = 0; i < 9; ++i)
                m[i] = r[i] / det;
            return this;
        }
    }
}
