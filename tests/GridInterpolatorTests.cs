/*
 * Tests GridInterpolator, which fills a 16-cell output array from values known at the given x and
 * y points, in linear and spline form. Run samples the plane v = x + 2y at the corners of 0..8, so
 * both forms must reproduce it exactly between the points. Cells beyond the data must keep their
 * prefill. The other tests check that reversed input orders give the same grid, and that the
 * spline follows a curve where the linear form does not.
 */
using System;
using System.Linq;
using Xunit;

namespace ChartDirector.Tests
{
    public class GridInterpolatorTests
    {
        /// <summary>
        /// This marker can't be a plane value, since on 0..8 the plane runs from 0 to 24.
        /// </summary>
        const double Untouched = -1;

        // The plane v = x + 2y sampled at x and y in {0, 8}, laid out row-major in the given order.
        static double[] Run(bool spline, int[] xs, int[] ys)
        {
            double[] values = new double[xs.Length * ys.Length];
            // Row r holds ys[r] and column c holds xs[c]. With ys = {8, 0}, the first row
            // therefore holds the y = 8 samples.
            for (int r = 0; r < ys.Length; r++)
                for (int c = 0; c < xs.Length; c++)
                    values[r * xs.Length + c] = xs[c] + 2 * ys[r];
            double[] output = Enumerable.Repeat(Untouched, 16).ToArray();
            GridInterpolator g = new GridInterpolator();
            if (spline)
                g.SplineInterpolate(xs, ys, values, output, 4, 4);
            else
                g.LinearInterpolate(xs, ys, values, output, 4, 4);
            return output;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void FillsCellsOnAndBetweenPointsAndLeavesTheRest(bool spline)
        {
            double[] o = Run(spline, new[] { 0, 8 }, new[] { 0, 8 });
            // cell (c, r) is at (4c, 4r)
            Assert.Equal(0, o[0]);
            Assert.Equal(8, o[2]);
            Assert.Equal(16, o[8]);
            Assert.Equal(24, o[10]);
            // o[1] is at (4,0): 4 + 0 = 4. o[5] is at (4,4): 4 + 8 = 12. o[9] is at (4,8): 4 + 16
            // = 20.
            Assert.Equal(4, o[1], 9);
            Assert.Equal(12, o[5], 9);
            Assert.Equal(20, o[9], 9);
            // x = 12 and y = 12 lie outside the data
            Assert.Equal(new[] { Untouched, Untouched, Untouched, Untouched }, new[] { o[3], o[7], o[11], o[15] });
            Assert.Equal(new[] { Untouched, Untouched, Untouched }, new[] { o[12], o[13], o[14] });
        }

        [Fact]
        public void EveryInputOrientationGivesTheSameGrid()
        {
            // The reversed-y grid is the reference, and the other three orders must match it
            // element for element.
            double[] expected = Run(false, new[] { 0, 8 }, new[] { 8, 0 });
            Assert.Equal(expected, Run(false, new[] { 0, 8 }, new[] { 0, 8 }));
            Assert.Equal(expected, Run(false, new[] { 8, 0 }, new[] { 0, 8 }));
            Assert.Equal(expected, Run(false, new[] { 8, 0 }, new[] { 8, 0 }));
        }

        [Fact]
        public void SplineFollowsCurvatureWhereLinearDoesNot()
        {
            // v = x * x at x = 0, 4, 8, 12 on two identical rows; cells every 2 units
            int[] xs = { 0, 4, 8, 12 };
            double[] values = new double[8];
            for (int i = 0; i < 8; i++)
                values[i] = xs[i % 4] * xs[i % 4];
            // 14 cells, 7 to a row at x = 0, 2, ..., 12, in two rows.
            double[] linear = new double[14], spline = new double[14];
            new GridInterpolator().LinearInterpolate((int[])xs.Clone(), new[] { 0, 2 }, (double[])values.Clone(), linear, 7, 2);
            new GridInterpolator().SplineInterpolate((int[])xs.Clone(), new[] { 0, 2 }, (double[])values.Clone(), spline, 7, 2);
            // linear[3] is at x = 6, halfway between 4 and 8, so it is (16 + 64) / 2 = 40. The
            // spline gives 6² = 36. spline[4] is the data point at x = 8, and spline[10] is x = 6
            // on the second, identical row.
            Assert.Equal(40, linear[3], 9);
            Assert.Equal(36, spline[3], 9);
            Assert.Equal(64, spline[4], 9);
            Assert.Equal(36, spline[10], 9);
        }
    }
}
