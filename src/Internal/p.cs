/*
 * Per-pixel color lookups for gradient fills. GradientLookup and its subclasses precompute a
 * 256-entry ARGB table from color stops, then map each pixel to a table index through 12-bit
 * fixed-point steps, either along a line or, in the radial classes, by distance from a center.
 * ImageGradient and its subclasses instead precompute 256 multiplier and offset pairs and apply
 * them to the color the draw area reports for each pixel. Non-periodic lookups clamp indexes to
 * 0..255, while periodic ones wrap them with & 0xff. The scaled variants rescale their steps to
 * the draw area size on the first GetColor call.
 */
using System;

namespace ChartDirector.Internal
{
    //
    // The color lookup used for generating a linear gradient
    //
    internal partial class GradientLookup : ShadeBase {
        //
        // Constructors
        //
        internal GradientLookup(int[] colorStops, double angle, double scale, int originX, int originY, bool periodic) {
            // f is the 256-entry ARGB table that GetColor indexes, so it must exist before
            // BuildColorTable fills it.
            f = new int[256];
            BuildColorTable(colorStops);
            mf = originX;
            d = originY;

            // A negative scale falls back to 1. me and b become the x and y steps in table levels
            // per pixel, multiplied by 4096 so that GetColor can shift right by 12.
            if (scale < 0) scale = 1;
            angle = MathHelper.h(angle);
            me = (int)MathHelper.f(4096 * Math.Sin(-angle) / scale);
            b = (int)MathHelper.f(4096 * Math.Cos(-angle) / scale);
            e = periodic;
        }

        internal GradientLookup(int startX, int startY, int endX, int endY, int[] colorStops, bool periodic) {
            f = new int[256];
            BuildColorTable(colorStops);
            SetVector(startX, startY, endX, endY, periodic);
        }

        internal GradientLookup(int startX, int startY, int endX, int endY, int startColor, int endColor, bool periodic) {
            f = new int[256];
            BuildTwoColorTable(startColor, endColor);
            SetVector(startX, startY, endX, endY, periodic);
        }


        private void SetVector(int startX, int startY, int endX, int endY, bool periodic) {
            mf = startX;
            d = startY;
            // The steps make the full start-to-end distance advance 255 levels: for start (0,0)
            // and end (255,0), lengthSquared is 65025 and me is 4096 before MathHelper.f, so pos
            // equals x.
            int lengthSquared = (endX - startX) * (endX - startX) + (endY - startY) * (endY - startY);
            me = (int)MathHelper.f((endX - startX) * 4096.0 * 255 / lengthSquared);
            b = (int)MathHelper.f((endY - startY) * 4096.0 * 255 / lengthSquared);
            e = periodic;
        }

        internal override int GetColor(int x, int y) {
            // Projects the offset from the origin onto the step vector and drops the 12 fraction
            // bits.
            int pos = ((x - mf) * me + (y - d) * b) >> 12;
            if (e) {
                // Wraps the index, so pos 300 reads entry 44 and pos -1 reads entry 255.
                return f[pos & 0xff];
            } else {
                // Clamps the index, so pixels before the start or past the end take the first or
                // last table color.
                return f[(pos < 0) ? 0 : ((pos > 255) ? 255 : pos)];
            }
        }


        // 
        // The color interpolation algorithm.
        //
        private void BuildColorTable(int[] colorStops) {
            // colorStops holds alternating position and color values, and each segment spans two
            // neighbouring pairs. The next segment is loaded once level passes the current
            // segment's end position.
            int stopIndex = 0;
            int startPos = 0;
            int endPos = -1;
            int range = 1;
            int startAlpha = 0;
            int startRed = 0;
            int startGreen = 0;
            int startBlue = 0;
            int endAlpha = 0;
            int endRed = 0;
            int endGreen = 0;
            int endBlue = 0;
            int level = 0;

            for (level = 0; level < 256; ++level) {
                // A new segment needs four entries from stopIndex. With fewer than four entries in
                // total, no segment loads and every table entry stays 0. Past the last stop, the
                // last segment stays in use with an offset beyond its range.
                if (level > endPos && (stopIndex + 4 <= colorStops.Length)) {
                    stopIndex += 2;
                    startPos = colorStops[stopIndex - 2];
                    endPos = colorStops[stopIndex];
                    range = Math.Max(1, endPos - startPos);

                    int startColor = colorStops[stopIndex - 1];
                    int endColor = colorStops[stopIndex + 1];
                    // A color exactly equal to 0xff000000 borrows the other stop's low 24 bits
                    // while keeping its top byte 0xff, so only the top byte changes across the
                    // segment.
                    if (startColor == unchecked((int)0xff000000))
                        startColor = unchecked((int)0xff000000) | (endColor & 0xffffff);
                    if (endColor == unchecked((int)0xff000000))
                        endColor = unchecked((int)0xff000000) | (startColor & 0xffffff);

                    startAlpha = (startColor >> 24) & 0xff;
                    startRed = (startColor >> 16) & 0xff;
                    startGreen = (startColor >> 8) & 0xff;
                    startBlue = startColor & 0xff;
                    endAlpha = (endColor >> 24) & 0xff;
                    endRed = (endColor >> 16) & 0xff;
                    endGreen = (endColor >> 8) & 0xff;
                    endBlue = endColor & 0xff;
                }

                int offset = level - startPos;
                int alpha = Interpolate(startAlpha, endAlpha, range, offset);
                int red = Interpolate(startRed, endRed, range, offset);
                int green = Interpolate(startGreen, endGreen, range, offset);
                int blue = Interpolate(startBlue, endBlue, range, offset);

                // For channels in 0..255, the additions act like a bitwise OR.
                f[level] = (alpha << 24) + (red << 16) + (green << 8) + blue;
            }
        }

        //
        // The color interpolation algorithm between two colors
        //
        private void BuildTwoColorTable(int startColor, int endColor) {
            if (startColor == unchecked((int)0xff000000))
                startColor = unchecked((int)0xff000000) | (endColor & 0xffffff);
            if (endColor == unchecked((int)0xff000000))
                endColor = unchecked((int)0xff000000) | (startColor & 0xffffff);

            int startAlpha = (startColor >> 24) & 0xff;
            int startRed = (startColor >> 16) & 0xff;
            int startGreen = (startColor >> 8) & 0xff;
            int startBlue = startColor & 0xff;
            int endAlpha = (endColor >> 24) & 0xff;
            int endRed = (endColor >> 16) & 0xff;
            int endGreen = (endColor >> 8) & 0xff;
            int endBlue = endColor & 0xff;

            int level;
            for (level = 0; level < 256; ++level) {
                // With range fixed at 255, level 0 gives the start color and level 255 gives the
                // end color.
                int alpha = Interpolate(startAlpha, endAlpha, 255, level);
                int red = Interpolate(startRed, endRed, 255, level);
                int green = Interpolate(startGreen, endGreen, 255, level);
                int blue = Interpolate(startBlue, endBlue, 255, level);
                f[level] = (alpha << 24) + (red << 16) + (green << 8) + blue;
            }
        }

        // Linear interpolation between two values
        private static int Interpolate(int from, int to, int range, int pos) {
            // Adding range / 2 rounds to the nearest value: from 0 to 255 over range 255 at pos
            // 128 gives 32767 / 255 = 128.
            return (from * (range - pos) + to * pos + (range / 2)) / range;
        }
    }

    //
    // The color lookup used for generating a linear gradient scaled to the drawing area
    //
    internal partial class ScaledGradientLookup : GradientLookup{
        //
        // Constructors
        //

        internal ScaledGradientLookup(DrawArea drawArea, int[] colorStops, double angle, double scale, double offset) : 
        base (colorStops, angle + 180, scale, 0, 0, false) {
            // mg supplies the width and height used to rescale the steps later. c is the offset in
            // table levels times 256, so an offset of 0.5 shifts the pattern by 128 of the 256
            // levels.
            mg = drawArea;
            c = (int)MathHelper.f(offset * 256);
        }

        internal override int GetColor(int x, int y) {
            // Inside this class, b is its own one-time flag and base.b is the inherited y step.
            // The steps are divided by the draw area size on the first call only. For example, a
            // raw step of 4096 on a 512-pixel-wide area becomes 2048, so x = 512 reaches level
            // 256, one full cycle. Later size changes are not seen.
            if (!b) {
                b = true;
                me = me * 256 / mg.getWidth();
                base.b = base.b * 256 / mg.getHeight();
            }

            // + binds tighter than &, so the offset is added before wrapping. This lookup always
            // wraps, even though the base was built non-periodic.
            return f[(((x * me) + (y * base.b)) >> 12) + c & 0xff];
        }
    }

    //
    // The color lookup used for generating a radial gradient
    //
    internal class RadialGradientLookup : GradientLookup {
        //
        // Constructors
        //

        internal RadialGradientLookup(int[] colorStops, int centerX, int centerY, int radiusX, int radiusY, bool periodic) : 
        base(colorStops, 0, 1, centerX, centerY, periodic) {
            // SetRadius replaces the steps the base constructor derived from angle 0 and scale 1,
            // keeping only the table and the center.
            SetRadius(radiusX, radiusY);
        }

        internal RadialGradientLookup(int centerX, int centerY, int radiusX, int radiusY, int startColor, int endColor, bool periodic) :
        base(centerX, centerY, centerX + 256, centerY, startColor, endColor, periodic) {
            // The base's vector to centerX + 256 only sets the center and builds the two-color
            // table, and SetRadius then overwrites its steps.
            SetRadius(radiusX, radiusY);
        }

        private void SetRadius(int radiusX, int radiusY) {
            // 1044480 is 255 * 4096, so a pixel one radius away along x maps to 255 levels after
            // the 12-bit shift.
            me = (int)MathHelper.f(1044480.0 / radiusX);
            b = (int)MathHelper.f(1044480.0 / radiusY);
        }

        internal override int GetColor(int x, int y) {
            int dx = ((x - mf) * me) >> 12;
            int dy = ((y - d) * b) >> 12;
            int distanceSquared = (dx * dx) + (dy * dy);
            // Below 64960 the square root is under about 254.87, so the rounded index stays within
            // the table. At or beyond that value, a periodic lookup wraps the distance with & 0xff
            // and a non-periodic one uses the last color.
            if (distanceSquared >= 64960) {
                return f[(e ? (int)Math.Round(Math.Sqrt(distanceSquared)) & 0xff : 255)];
            } else {
                return f[(int)Math.Round(Math.Sqrt(distanceSquared))];
            }
        }
    }

    //
    // Utility functions used for shading of surfaces
    //
    internal partial class ImageGradient : ShadeBase {
        // 
        // Constructors
        //

        // linear gradient shading function by angle
        internal ImageGradient(DrawArea drawArea, int[] shadeStops, int[] colorFactors, int color, double angle, double scale, int originX, int originY) {
            // c holds per-level offsets and d holds per-level multipliers scaled by 1024, and
            // BuildShadeFactors fills both.
            c = new int[256];
            d = new int[256];

            BuildShadeFactors(shadeStops, colorFactors);
            mh = drawArea;
            b = color;
            g = originX;
            h = originY;

            if (scale < 0)
                scale = 1;
            angle = MathHelper.h(angle);
            // Unlike GradientLookup, this constructor does not negate the angle. e and f are
            // per-pixel steps in levels times 4096, and a negative scale falls back to 1.
            e = (int)MathHelper.f(4096 * Math.Sin(angle) / scale);
            f = (int)MathHelper.f(4096 * Math.Cos(angle) / scale);
            i = false;
        }

        // linear gradient shading function between two points
        internal ImageGradient(DrawArea drawArea, int[] shadeStops, int[] colorFactors, int color, int startX, int startY, int endX, int endY, bool periodic) {
            c = new int[256];
            d = new int[256];

            BuildShadeFactors(shadeStops, colorFactors);
            mh = drawArea;
            b = color;
            g = startX;
            h = startY;

            int lengthSquared = (endX - startX) * (endX - startX) + (endY - startY) * (endY - startY);
            // Uses the same step derivation as GradientLookup.SetVector, so the full start-to-end
            // distance spans 255 levels.
            e = (int)MathHelper.f((endX - startX) * 4096.0 * 255 / lengthSquared);
            f = (int)MathHelper.f((endY - startY) * 4096.0 * 255 / lengthSquared);

            i = periodic;
        }

        internal override int GetColor(int x, int y) {
            int pos = ((x - g) * e + (y - h) * f) >> 12;
            if (i) {
                return ShadePixel(x, y, pos & 0xff);
            } else {
                return ShadePixel(x, y, (pos < 0) ? 0 : ((pos > 255) ? 255 : pos));
            }
        }

        // generate the color based on color factors (c1 and c2)
        internal int ShadePixel(int x, int y, int level) {
            // The draw area resolves color b at this pixel. A result whose top byte is 0xff is
            // returned unchanged, with no shading applied.
            int argb = mh.getARGBColor(b, x, y);
            int alpha = argb & unchecked((int)0xff000000);
            if (alpha == unchecked((int)0xff000000))
                return argb;

            int red = (argb >> 16) & 0xff;
            int green = (argb >> 8) & 0xff;
            int blue = argb & 0xff;
            int offset = c[level];
            int factor = d[level];

            // Each channel is multiplied by factor / 1024 and shifted by offset, then passed with
            // 0 and 255 to MathHelper.b. For example, red 200 with factor 512 and offset 0 gives
            // 100.
            red = MathHelper.b(0, ((red * factor) >> 10) + offset, 255);
            green = MathHelper.b(0, ((green * factor) >> 10) + offset, 255);
            blue = MathHelper.b(0, ((blue * factor) >> 10) + offset, 255);

            return alpha | (red << 16) | (green << 8) | blue;
        }

        // generate color factors (c1 and c2) for a particular color
        private void BuildShadeFactors(int[] shadeStops, int[] colorFactors) {
            int stopIndex = 0;
            int startPos = 0;
            int endPos = -1;
            int range = 1;
            int startFactor = 0;
            int startOffset = 0;
            int endFactor = 0;
            int endOffset = 0;

            for (int level = 0; level < 256; ++level) {
                if (level > endPos && (stopIndex + 4 <= shadeStops.Length)) {
                    stopIndex += 2;
                    startPos = shadeStops[stopIndex - 2];
                    endPos = shadeStops[stopIndex];
                    range = Math.Max(1, endPos - startPos);

                    // colorFactors is read at the same indexes as shadeStops. If it is null or too
                    // short for this segment, the shade values alone set the factors.
                    if ((colorFactors == null) || (colorFactors.Length < stopIndex + 2)) {
                        // without color factors
                        startFactor = shadeStops[stopIndex - 1];
                        if (startFactor <= 1024) {
                            startOffset = 0;
                        } else {
                            // A shade above 1024 lightens the color. For 2048, the offset is 255 -
                            // 127 = 128 and the factor is 512, so a channel c becomes c / 2 + 128
                            // and 255 stays 255.
                            startOffset = 255 - 261120 / startFactor;
                            startFactor = 1048576 / startFactor;
                        }

                        endFactor = shadeStops[stopIndex + 1];
                        if (endFactor <= 1024) {
                            endOffset = 0;
                        } else {
                            endOffset = 255 - 261120 / endFactor;
                            endFactor = 1048576 / endFactor;
                        }
                    } else {
                        // with color factors
                        startFactor = (shadeStops[stopIndex - 1] * (1024 - colorFactors[stopIndex - 1])) >> 10;
                        startOffset = (255 * colorFactors[stopIndex - 1]) >> 10;
                        endFactor = (shadeStops[stopIndex + 1] * (1024 - colorFactors[stopIndex + 1])) >> 10;
                        endOffset = (255 * colorFactors[stopIndex + 1]) >> 10;
                    }
                }

                c[level] = Interpolate(startOffset, endOffset, range, level - startPos);
                d[level] = Interpolate(startFactor, endFactor, range, level - startPos);
            }
        }

        // linear interpolation between two values
        private static int Interpolate(int from, int to, int range, int pos) {
            return (from * (range - pos) + to * pos + (range / 2)) / range;
        }
    }

    //
    // Utility functions used for shading of surfaces
    //
    internal partial class ScaledImageGradient : ImageGradient {
        //
        // Constructors
        //
        internal ScaledImageGradient(DrawArea drawArea, int[] shadeStops, int[] colorFactors, int color, double angle, double scale, double offset) : 
        base (drawArea, shadeStops, colorFactors, color, angle, scale, 0 , 0) {
            // Here b holds the offset in levels times 256, and GetColor adds it to the level
            // before wrapping.
            b = (int)MathHelper.f(offset * 256.0);
        }

        internal override int GetColor(int x, int y) {
            // As in ScaledGradientLookup, the steps are divided by the draw area size once, on the
            // first call, and levels always wrap.
            if (!a) {
                a = true;
                this.e = this.e * 256 / mh.getWidth();
                this.f = this.f * 256 / mh.getHeight();
            }
            return ShadePixel(x, y, ((((x * this.e) + (y * this.f)) >> 12) + b) & 0xff);
        }
    }

    //
    // Utility functions used for shading of surfaces
    //
    internal class RadialImageGradient : ImageGradient {
        //
        // Constructors
        //
        internal RadialImageGradient(DrawArea drawArea, int[] shadeStops, int[] colorFactors, int color, int centerX, int centerY, int radiusX, int radiusY) :
        base (drawArea, shadeStops, colorFactors, color, 0, 1, centerX, centerY) {
            // The angle-based base constructor only sets the center, the color and the factor
            // tables. SetRadius then replaces its steps with 255 * 4096 divided by each radius.
            SetRadius(radiusX, radiusY);
        }

        private void SetRadius(int radiusX, int radiusY) {
            this.e = (int)MathHelper.f(1044480.0 / radiusX);
            this.f = (int)MathHelper.f(1044480.0 / radiusY);
        }

        internal override int GetColor(int x, int y) {
            int dx = ((x - this.g) * this.e) >> 12;
            int dy = ((y - this.h) * this.f) >> 12;
            int distanceSquared = (dx * dx) + (dy * dy);
            if (distanceSquared >= 64960) {
                // Outside the ellipse the last level applies, and this class has no periodic mode.
                return ShadePixel(x, y, 255);
            } else {
                return ShadePixel(x, y, (int)Math.Round(Math.Sqrt(distanceSquared)));
            }
        }
    }
}
