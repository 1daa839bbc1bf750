using System;
using ChartDirector;

/// <summary>
/// The surface the example pages show: z = f(x, y) on a 41 x 41 grid for x and y from -10 to 10.
/// </summary>
public static class SampleSurface
{
    private static readonly double[] axis = new double[41];
    private static readonly double[] z = new double[41 * 41];

    static SampleSurface()
    {
        for (int i = 0; i < 41; ++i)
            axis[i] = i / 2.0 - 10;
        for (int j = 0; j < 41; ++j)
            for (int i = 0; i < 41; ++i)
                z[j * 41 + i] = Math.Sin(axis[i] / 2) * Math.Cos(axis[j] / 3) * 10 + axis[j] / 2;
    }

    public static SurfaceChart Create(int width, int height)
    {
        SurfaceChart c = new SurfaceChart(width, height);
        c.setData(axis, axis, z);
        return c;
    }
}
