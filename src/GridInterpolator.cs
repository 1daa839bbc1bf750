/*
 * Fills a row-major output raster from values given on a rectangular grid of integer x and y
 * coordinates, using either piecewise linear or piecewise cubic interpolation. Output cell (r, c)
 * stands for coordinate (c * step, r * step), and the raster height is output.Length /
 * outputWidth. Both paths first reorder the caller's arrays in place so that x ascends and y
 * descends. Each input row is then interpolated across x into a per-column buffer, and consecutive
 * buffers are interpolated down each output column. The row buffers are rotated rather than
 * reallocated, so each input row is interpolated across x only once.
 */
namespace ChartDirector
{
    using System;

    public class GridInterpolator
    {
        public GridInterpolator() {}

        /// <summary>
        /// Fills the output by SplineInterpolate when smooth, else by LinearInterpolate; returns
        /// the output.
        /// </summary>
        internal double[] Interpolate(int[] xCoords, int[] yCoords, double[] values, double[] output, int outputWidth, int step, bool smooth)
        {
            // Either path reorders xCoords, yCoords and values in place before interpolating.
            if (smooth)
                SplineInterpolate(xCoords, yCoords, values, output, outputWidth, step);
            else
                LinearInterpolate(xCoords, yCoords, values, output, outputWidth, step);
            return output;
        }

        /// <summary>
        /// values is row-major: row r holds xCoords.Length values for yCoords[r]. Only the first
        /// and last coordinates are compared, so each axis is expected to be monotonic. Afterwards
        /// x ascends and y descends.
        /// </summary>
        private void NormalizeOrientation(int[] xCoords, int[] yCoords, double[] values)
        {
            bool xDescending = xCoords[xCoords.Length - 1] < xCoords[0];
            bool yAscending = yCoords[yCoords.Length - 1] > yCoords[0];
            if (xDescending)
            {
                if (yAscending)
                {
                    // When both axes are flipped, reversing the flat array reverses row order and
                    // each row's order at once; for example, a 2x2 grid [a,b,c,d] becomes
                    // [d,c,b,a].
                    Array.Reverse(xCoords);
                    Array.Reverse(yCoords);
                    Array.Reverse(values);
                    return;
                }
            }
            if (xDescending)
            {
                Array.Reverse(xCoords);
                // Reverses each row's values by swapping from both ends inward; the middle element
                // of an odd-length row stays in place.
                int half = xCoords.Length / 2;
                for (int row = 0; row < yCoords.Length; row++)
                {
                    int left = row * xCoords.Length;
                    int right = left + xCoords.Length - 1;
                    for (int k = 0; k < half; k++)
                    {
                        double temp = values[left];
                        values[left] = values[right];
                        values[right] = temp;
                        left++;
                        right--;
                    }
                }
                return;
            }
            if (yAscending)
            {
                Array.Reverse(yCoords);
                // Swaps whole rows from the outside in, keeping each row's x order.
                for (int half = yCoords.Length / 2, row = 0; row < half; row++)
                {
                    int top = row * xCoords.Length;
                    int bottom = (yCoords.Length - 1 - row) * xCoords.Length;
                    for (int col = 0; col < xCoords.Length; col++)
                    {
                        double temp = values[top];
                        values[top] = values[bottom];
                        values[bottom] = temp;
                        top++;
                        bottom++;
                    }
                }
            }
        }

        internal void LinearInterpolate(int[] xCoords, int[] yCoords, double[] values, double[] output, int outputWidth, int step)
        {
            this.NormalizeOrientation(xCoords, yCoords, values);
            // maxY and maxX are the coordinates of the last output row and column.
            int maxY = (output.Length / outputWidth - 1) * step;
            int maxX = (outputWidth - 1) * step;
            // firstCol rounds x0 / step up and lastCol rounds the last x down, so only cells
            // inside the x range are written; for example, x from 3 to 17 with step 4 gives
            // columns 1 to 4.
            int firstCol = Math.Max(0, (xCoords[0] + step - 1) / step);
            int lastCol = Math.Min(outputWidth - 1, xCoords[xCoords.Length - 1] / step);
            if (xCoords.Length < 2)
            {
                // A single x column is rounded to its nearest cell: x0 = 6 with step 4 gives (6 +
                // 2) / 4 = 2.
                firstCol = lastCol = (xCoords[0] + step / 2) / step;
            }
            // After normalizing, yCoords[0] is the largest y and the last entry the smallest, so
            // these tests find a grid lying wholly outside the raster.
            if (yCoords[0] < 0 || yCoords[yCoords.Length - 1] > maxY || xCoords[0] > maxX || xCoords[xCoords.Length - 1] < 0)
            {
                return;
            }
            double[] currentRow = new double[outputWidth];
            double[] nextRow = new double[outputWidth];
            int row = 0;
            // The loop ends because the check above keeps the smallest y at or below maxY.
            // Stepping back one row keeps the segment that crosses maxY; for example, y = 30, 20,
            // 10 with maxY 25 stops at index 1 and then returns to 0.
            for (; yCoords[row] > maxY; row++) {}
            if (row > 0 && yCoords[row] != maxY)
            {
                row--;
            }
            this.InterpolateRowLinear(xCoords, values, row * xCoords.Length, currentRow, step);
            // Each pass fills the rows between yCoords[next] and yCoords[row]. The loop stops once
            // the upper row falls below 0, since no later segment can reach the raster.
            for (int next = row + 1; yCoords[row] >= 0 && next < yCoords.Length; next++)
            {
                this.InterpolateRowLinear(xCoords, values, next * xCoords.Length, nextRow, step);
                this.InterpolateColumnsLinear(yCoords[next], yCoords[row], nextRow, currentRow, output, firstCol, lastCol, outputWidth, step);
                row = next;
                double[] temp = currentRow;
                currentRow = nextRow;
                nextRow = temp;
            }
            // Writes the last row reached exactly when it lies on a cell, and places a single
            // input row on its nearest output row.
            if (yCoords.Length < 2 || yCoords[row] >= 0 && yCoords[row] % step == 0)
            {
                Array.Copy(currentRow, firstCol, output, (yCoords[row] + step / 2) / step * outputWidth + firstCol, lastCol - firstCol + 1);
            }
        }

        /// <summary>
        /// Buffer index c receives the value at x = c * step. Each segment covers [x_i, x_{i+1}),
        /// and the loop stops once a segment starts past the last column.
        /// </summary>
        private void InterpolateRowLinear(int[] xCoords, double[] values, int offset, double[] row, int step)
        {
            int maxX = (row.Length - 1) * step;
            int i = 0;
            for (; xCoords[i] <= maxX && i < xCoords.Length - 1; i++)
            {
                this.InterpolateSegmentLinear(xCoords[i], xCoords[i + 1], values[offset + i], values[offset + i + 1], row, 0, 1, row.Length, step);
            }
            // Segments exclude their end point, so the final x is written here when it falls on a
            // cell.
            if (xCoords.Length < 2 || xCoords[i] <= maxX && xCoords[i] % step == 0)
            {
                row[(xCoords[i] + step / 2) / step] = values[offset + i];
            }
        }

        /// <summary>
        /// Writes cells k with start &lt;= k * step &lt; end to output[index + k * stride]. A
        /// stride of 1 serves a row buffer and a stride of width serves a raster column.
        /// </summary>
        private void InterpolateSegmentLinear(int start, int end, double startValue, double endValue, double[] output, int index, int stride, int count, int step)
        {
            if (start == end || end <= 0)
            {
                return;
            }
            // The line is rewritten as value = intercept + slope * k. For example, start 3, end 9,
            // values 0 to 6 and step 2 give intercept -3 and per-cell slope 2, so k = 2, 3, 4
            // yield 1, 3, 5.
            double slope = (endValue - startValue) / (end - start);
            int first = Math.Max(0, (start + step - 1) / step);
            int last = Math.Min(count, (end + step - 1) / step);
            index += first * stride;
            startValue -= start * slope;
            slope *= step;
            for (int k = first; k < last; k++)
            {
                output[index] = startValue + slope * k;
                index += stride;
            }
        }

        /// <summary>
        /// start is the lower y and end the upper y of the segment; startRow and endRow hold the
        /// matching row buffers.
        /// </summary>
        private void InterpolateColumnsLinear(int start, int end, double[] startRow, double[] endRow, double[] output, int firstCol, int lastCol, int width, int step)
        {
            int height = output.Length / width;
            for (int col = firstCol; col <= lastCol; col++)
            {
                this.InterpolateSegmentLinear(start, end, startRow[col], endRow[col], output, col, width, height, step);
                // The segment excludes end, so the end row is copied exactly when it lies on a
                // cell inside the raster.
                if (end % step == 0 && end / step < height)
                {
                    output[end / step * width + col] = endRow[col];
                }
            }
        }

        internal void SplineInterpolate(int[] xCoords, int[] yCoords, double[] values, double[] output, int outputWidth, int step)
        {
            this.NormalizeOrientation(xCoords, yCoords, values);
            int maxY = (output.Length / outputWidth - 1) * step;
            int maxX = (outputWidth - 1) * step;
            int firstCol = Math.Max(0, (xCoords[0] + step - 1) / step);
            int lastCol = Math.Min(outputWidth - 1, xCoords[xCoords.Length - 1] / step);
            // A single x column is snapped to its nearest cell, as in LinearInterpolate.
            if (xCoords.Length < 2)
                firstCol = lastCol = (xCoords[0] + step / 2) / step;
            if (yCoords[0] < 0 || yCoords[yCoords.Length - 1] > maxY || xCoords[0] > maxX || xCoords[xCoords.Length - 1] < 0)
            {
                return;
            }
            // spareRow, currentRow, nextRow and afterRow hold the rows at prev, current, next and
            // after. A prev of -1 means there is no row above current.
            double[] spareRow = new double[outputWidth];
            double[] currentRow = new double[outputWidth];
            double[] nextRow = new double[outputWidth];
            double[] afterRow = new double[outputWidth];
            int prev = -1;
            int current = 0;
            for (; yCoords[current] > maxY; current++) {}
            if (current > 0 && yCoords[current] != maxY)
            {
                current--;
            }
            this.InterpolateRowSpline(xCoords, values, current * xCoords.Length, currentRow, step);
            int next = current + 1;
            if (next < yCoords.Length)
            {
                this.InterpolateRowSpline(xCoords, values, next * xCoords.Length, nextRow, step);
            }
            // The loop runs one extra pass with after equal to yCoords.Length, so the last segment
            // is filled without a lower neighbour.
            for (int after = next + 1; yCoords[current] >= 0 && after <= yCoords.Length; after++)
            {
                if (after < yCoords.Length)
                {
                    this.InterpolateRowSpline(xCoords, values, after * xCoords.Length, afterRow, step);
                }
                // Because y descends, the segment runs from yCoords[next] up to yCoords[current].
                // The after row is passed as the lower neighbour and the prev row as the upper
                // one, and the marker coordinate tells the segment that a neighbour is missing.
                this.InterpolateColumnsSpline(after < yCoords.Length ? yCoords[after] : -2147483647, yCoords[next], yCoords[current], prev >= 0 ? yCoords[prev] : -2147483647, afterRow, nextRow, currentRow, spareRow, output, firstCol, lastCol, outputWidth, step);
                prev = current;
                current = next;
                next = after;
                // The four buffers cycle, so spareRow now holds the row just left behind, which
                // becomes the upper neighbour in the next pass.
                double[] temp = spareRow;
                spareRow = currentRow;
                currentRow = nextRow;
                nextRow = afterRow;
                afterRow = temp;
            }
            if (yCoords.Length < 2 || yCoords[current] >= 0 && yCoords[current] % step == 0)
            {
                Array.Copy(currentRow, firstCol, output, (yCoords[current] + step / 2) / step * outputWidth + firstCol, lastCol - firstCol + 1);
            }
        }

        private void InterpolateRowSpline(int[] xCoords, double[] values, int offset, double[] row, int step)
        {
            int maxX = (row.Length - 1) * step;
            int i = 0;
            for (; xCoords[i] <= maxX && i < xCoords.Length - 1; i++)
            {
                // At either end of the row, the missing neighbour receives the marker coordinate
                // together with the marker value that InterpolateSegmentSpline tests for.
                int prevX = (i > 0) ? xCoords[i - 1] : -2147483647;
                int startX = xCoords[i];
                int endX = xCoords[i + 1];
                int nextX = (i + 2 < xCoords.Length) ? xCoords[i + 2] : -2147483647;
                double prevValue = prevX == -2147483647 ? 1.7E+308 : values[offset + i - 1];
                double startValue = values[offset + i];
                double endValue = values[offset + i + 1];
                double nextValue = nextX == -2147483647 ? 1.7E+308 : values[offset + i + 2];
                this.InterpolateSegmentSpline(prevX, startX, endX, nextX, prevValue, startValue, endValue, nextValue, row, 0, 1, row.Length, step);
            }
            if (xCoords.Length < 2 || xCoords[i] <= maxX && xCoords[i] % step == 0)
            {
                row[(xCoords[i] + step / 2) / step] = values[offset + i];
            }
        }

        /// <summary>
        /// Evaluates a cubic in t, with t = 0 at start and t = 1 at end, at every cell in [start,
        /// end), writing with stride as in InterpolateSegmentLinear.
        /// </summary>
        private void InterpolateSegmentSpline(int prev, int start, int end, int next, double prevValue, double startValue, double endValue, double nextValue, double[] output, int index, int stride, int count, int step)
        {
            if (start == end || end <= 0)
            {
                return;
            }
            double span = end - start;
            double delta = endValue - startValue;
            double startSlope = 1.7E+308;
            if (prevValue != 1.7E+308 && start != prev)
            {
                // The tangent at start blends the secant from prev with this segment's slope. The
                // neighbour's weight is span / (span + its own length); for example, prev 0, start
                // 4, end 6 and values 0, 4, 4 give weight 1/3 and tangent 1/3.
                double weight = Math.Abs(span) / (Math.Abs(span) + Math.Abs(start - prev));
                startSlope = weight * (startValue - prevValue) / (start - prev) + (1 - weight) * delta / span;
                // Multiplying by span expresses the tangent per unit of t rather than per
                // coordinate unit.
                startSlope *= span;
            }
            double endSlope = 1.7E+308;
            double endWeight;
            if (nextValue != 1.7E+308 && next != end)
            {
                endWeight = Math.Abs(span) / (Math.Abs(next - end) + Math.Abs(span));
                endSlope = (1 - endWeight) * delta / span + endWeight * (nextValue - endValue) / (next - end);
                endSlope *= span;
            }
            double cubic, quadratic, linear;
            // With no tangents the result is a straight line. With one tangent, the second
            // derivative is zero at the free end. With both, value and slope are matched at both
            // ends.
            if (startSlope == 1.7E+308)
            {
                if (endSlope == 1.7E+308)
                {
                    cubic = 0;
                    quadratic = 0;
                    linear = delta;
                }
                else
                {
                    cubic = (endSlope - delta) / 2;
                    quadratic = 0;
                    linear = endSlope - 3 * cubic;
                }
            }
            else
            {
                if (endSlope == 1.7E+308)
                {
                    cubic = (startSlope - delta) / 2;
                    quadratic = -3 * cubic;
                    linear = startSlope;
                }
                else
                {
                    cubic = endSlope + startSlope - 2 * delta;
                    quadratic = 3 * delta - 2 * startSlope - endSlope;
                    linear = startSlope;
                }
            }
            int first = Math.Max(0, (start + step - 1) / step);
            int last = Math.Min(count, (end + step - 1) / step);
            index += first * stride;
            // This gives t = (k * step - start) / span, and the polynomial is evaluated in nested
            // form.
            double origin = -start / span;
            double increment = step / span;
            for (int k = first; k < last; k++)
            {
                double t = origin + k * increment;
                output[index] = startValue + ((cubic * t + quadratic) * t + linear) * t;
                index += stride;
            }
        }

        /// <summary>
        /// This mirrors InterpolateColumnsLinear, passing the neighbouring rows' values, or the
        /// marker value when a neighbour row is missing.
        /// </summary>
        private void InterpolateColumnsSpline(int prev, int start, int end, int next, double[] prevRow, double[] startRow, double[] endRow, double[] nextRow, double[] output, int firstCol, int lastCol, int width, int step)
        {
            int height = output.Length / width;
            for (int col = firstCol; col <= lastCol; col++)
            {
                this.InterpolateSegmentSpline(prev, start, end, next, prev == -2147483647 ? 1.7E+308 : prevRow[col], startRow[col], endRow[col], next == -2147483647 ? 1.7E+308 : nextRow[col], output, col, width, height, step);
                if (end % step == 0 && end / step < height)
                {
                    output[end / step * width + col] = endRow[col];
                }
            }
        }
    }
}
