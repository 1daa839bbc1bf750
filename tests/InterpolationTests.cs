/*
 * Tests the interpolation of scattered points, both through SurfaceChart and through
 * InterpolationGrid directly. The chart tests render sin(x)·cos(y) from random points and compare
 * the values getValuesAtPixel reports with the function or with a colour value tied to x. They
 * also check that missing z values leave no visible holes. The grid tests fill a 25-cell output, 5
 * cells to a row and 2 units apart. They check that points land on their own cells, that cells
 * outside the points' hull keep their prefill, and that smooth mode follows curvature.
 */
using System;
using System.Linq;
using Xunit;

namespace ChartDirector.Tests
{
    public class InterpolationTests
    {
        /// <summary>
        /// Marks missing z values in the data, and prefills output cells that must stay unwritten.
        /// </summary>
        const double NoValue = 1.7e308;

        static double F(double x, double y)
        {
            return Math.Sin(x) * Math.Cos(y);
        }

        [Fact]
        public void ScatteredPointsRenderCloseToTheirFunction()
        {
            // The fixed seed makes the 200 points, and so the image, the same on every run.
            Random r = new Random(7);
            double[] x = new double[200], y = new double[200], z = new double[200];
            for (int i = 0; i < 200; i++)
            {
                x[i] = r.NextDouble() * 4;
                y[i] = r.NextDouble() * 4;
                z[i] = F(x[i], y[i]);
            }
            SurfaceChart c = new SurfaceChart(400, 330);
            c.setData(x, y, z);
            c.makeImage();
            int checkedPixels = 0;
            for (int py = 0; py < 330; py += 5)
                for (int px = 0; px < 400; px += 5)
                {
                    double[] v = c.getValuesAtPixel(px, py);
                    // Pixels with no surface give null and are skipped. At least 500 of the 80 x
                    // 66 sampled pixels must hit the surface.
                    if (v == null)
                        continue;
                    // The tolerance is 0.06 on a function whose range is -1 to 1.
                    Assert.InRange(v[2] - F(v[0], v[1]), -0.06, 0.06);
                    checkedPixels++;
                }
            Assert.True(checkedPixels > 500);
        }

        [Fact]
        public void ScatteredColourValuesStayWithTheirPointsWhenAPointIsSkipped()
        {
            Random r = new Random(3);
            double[] x = new double[100], y = new double[100], z = new double[100], w = new double[100];
            for (int i = 0; i < 100; i++)
            {
                x[i] = r.NextDouble() * 4;
                y[i] = r.NextDouble() * 4;
                z[i] = F(x[i], y[i]);
                // The colour value is 10x, so at any pixel v[3] must be about 10·v[0]. If values
                // shifted after the skipped point 0, this would fail.
                w[i] = 10 * x[i];
            }
            z[0] = NoValue;
            SurfaceChart c = new SurfaceChart(400, 330);
            c.setData(x, y, z, w);
            c.setInterpolation(40, 40, false);
            c.makeImage();
            for (int py = 0; py < 330; py += 7)
                for (int px = 0; px < 400; px += 7)
                {
                    double[] v = c.getValuesAtPixel(px, py);
                    if (v != null)
                        Assert.InRange(v[3] - 10 * v[0], -0.5, 0.5);
                }
        }

        [Fact]
        public void GridWithMissingValuesRendersWithoutHoles()
        {
            Func<bool, int> backgroundPixels = withHoles =>
            {
                double[] v = Enumerable.Range(0, 20).Select(i => (double)i).ToArray();
                // z = sin(column / 3) + row / 10 on a 20 x 20 grid. i % 20 is the column and i /
                // 20 the row, by integer division.
                double[] z = Enumerable.Range(0, 400).Select(i => Math.Sin(i % 20 / 3.0) + i / 20 / 10.0).ToArray();
                if (withHoles)
                    z[5 * 20 + 5] = z[5 * 20 + 6] = z[12 * 20 + 10] = NoValue;
                SurfaceChart c = new SurfaceChart(400, 330);
                c.setData(v, v, z);
                // Counts opaque white pixels, since ARGB 0xFFFFFFFF reads as -1.
                return SurfaceChartTests.Pixels(c.makeImage()).Count(p => p == -1);
            };
            // Holes would expose background, so the two counts may differ by at most 20 pixels.
            Assert.InRange(backgroundPixels(true) - backgroundPixels(false), -20, 20);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void PointsLandOnTheirCellsAndCellsOutsideTheHullStayUntouched(bool smooth)
        {
            // a right triangle of points (0,0), (8,0), (0,8) plus (2,2); cells every 2 units
            int[] xs = { 0, 8, 0, 2 }, ys = { 0, 0, 8, 2 };
            // Values 1 to 4 belong to the points (0,0), (8,0), (0,8) and (2,2).
            double[] values = { 1, 2, 3, 4 };
            double[] output = Enumerable.Repeat(NoValue, 25).ToArray();
            new InterpolationGrid(xs, ys, 4).interpolate(values, output, 5, 2, smooth);
            // Cell index is row * 5 + column, and cell (c, r) lies at (2c, 2r). output[4] is
            // (8,0), output[20] is (0,8) and output[6] is (2,2).
            Assert.Equal(1, output[0], 9);
            Assert.Equal(2, output[4], 9);
            Assert.Equal(3, output[20], 9);
            Assert.Equal(4, output[6], 9);
            // (4,4) lies on the hypotenuse x + y = 8, while (6,6) and (8,8) have x + y above 8.
            Assert.NotEqual(NoValue, output[2 * 5 + 2]);     // (4,4) is on the hull edge
            Assert.Equal(NoValue, output[4 * 5 + 4]);        // (8,8) is outside
            Assert.Equal(NoValue, output[3 * 5 + 3]);        // (6,6) is outside
        }

        [Fact]
        public void SmoothFollowsCurvatureBetweenPointsWhereLinearCannot()
        {
            // v = x * x on a 3 x 3 lattice of points 4 apart
            int[] xs = new int[9], ys = new int[9];
            double[] values = new double[9];
            for (int i = 0; i < 9; i++)
            {
                // Column i % 3 and row i / 3, each times 4, give the lattice 0, 4, 8.
                xs[i] = i % 3 * 4;
                ys[i] = i / 3 * 4;
                values[i] = xs[i] * xs[i];
            }
            InterpolationGrid grid = new InterpolationGrid(xs, ys, 9);
            double[] linear = grid.interpolate(values, new double[25], 5, 2, false);
            double[] smooth = grid.interpolate(values, new double[25], 5, 2, true);
            // cell (1, 2) is at x = 2, y = 4, where v = 4; both pass through the points
            Assert.Equal(8, linear[2 * 5 + 1], 9);
            Assert.True(Math.Abs(smooth[2 * 5 + 1] - 4) < 3, "smooth " + smooth[2 * 5 + 1]);
            Assert.Equal(16, smooth[2 * 5 + 2], 9);
            Assert.Equal(64, smooth[4 * 5 + 4], 9);
        }
    }
}
