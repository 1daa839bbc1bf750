/*
 * Tests SurfaceChart rendering by reading back its bitmap pixels. Plane builds a 20 x 20 grid of z
 * = x over 0..10, and Pixels copies an image into one ARGB int per pixel, row by row. The tests
 * check several things: the colours at the low and high ends of z and a raised border, that
 * repeated layout and makeImage calls give identical pixels, that each shading mode and lighting
 * setting changes the picture, and that a dpi option scales the image. They also check that pixels
 * other than background and edge stay within the plot area bounds read from getProperty.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using Xunit;

namespace ChartDirector.Tests
{
    public class SurfaceChartTests
    {
        // A 20 x 20 grid of z = x over x, y in 0..10 (so the axes end exactly at 0 and 10).
        internal static SurfaceChart Plane(int width = 600, int height = 500)
        {
            // Spreads 20 values so the first is 0 and the last exactly 10, since 19 * 10 / 19.0 =
            // 10.
            double[] v = Enumerable.Range(0, 20).Select(i => i * 10 / 19.0).ToArray();
            double[] z = new double[400];
            for (int i = 0; i < 400; i++)
                z[i] = v[i % 20];
            // The background 0xEEEEEE and the blue edge are the colours the tests below look for.
            SurfaceChart c = new SurfaceChart(width, height, 0xEEEEEE, 0x0000FF);
            c.setData(v, v, z);
            return c;
        }

        internal static int[] Pixels(Image img)
        {
            using (Bitmap b = new Bitmap(img))
            {
                // Locking as Format32bppArgb converts any source format to one int per pixel. At
                // 32 bits a row is exactly width * 4 bytes, so one copy reads all rows in order.
                BitmapData d = b.LockBits(new Rectangle(0, 0, b.Width, b.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                int[] px = new int[b.Width * b.Height];
                System.Runtime.InteropServices.Marshal.Copy(d.Scan0, px, 0, px.Length);
                b.UnlockBits(d);
                return px;
            }
        }

        [Fact]
        public void SurfaceRendersWithColoursFromLowToHighOnItsBackground()
        {
            SurfaceChart c = Plane();
            c.setLighting(1, 0, 0, 0);      // brightness 1: the colours of the colour axis
            Bitmap img = (Bitmap)c.makeImage();
            // Pixel (0,0) lies on the blue edge, and (5,5) lies inside it on the background.
            Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), img.GetPixel(0, 0).ToArgb());     // edge
            Assert.Equal(Color.FromArgb(0xEE, 0xEE, 0xEE).ToArgb(), img.GetPixel(5, 5).ToArgb());
            double lowZ = double.MaxValue, highZ = double.MinValue;
            Color low = Color.Empty, high = Color.Empty;
            for (int y = 0; y < 500; y += 3)
                for (int x = 0; x < 600; x += 3)
                {
                    double[] v = c.getValuesAtPixel(x, y);
                    // Skips pixels off the surface or showing background. Among the rest it keeps
                    // the colours at the lowest and highest z found.
                    if (v == null || img.GetPixel(x, y).ToArgb() == Color.FromArgb(0xEE, 0xEE, 0xEE).ToArgb())
                        continue;
                    if (v[2] < lowZ) { lowZ = v[2]; low = img.GetPixel(x, y); }
                    if (v[2] > highZ) { highZ = v[2]; high = img.GetPixel(x, y); }
                }
            // a raised border is lighter at the top left and darker at the bottom right
            Bitmap raised = (Bitmap)new SurfaceChart(100, 80, 0x808080, Chart.Transparent, 3).makeImage();
            Assert.Equal(0x80, raised.GetPixel(50, 40).R);
            Assert.True(raised.GetPixel(1, 1).R > 0x90 && raised.GetPixel(98, 78).R < 0x70);
            // Sampling every third pixel must reach within 0.3 of both ends of 0..10.
            Assert.InRange(lowZ, 0, 0.3);
            Assert.InRange(highZ, 9.7, 10);
            Assert.True(low.B > 200 && low.R < 40 && low.G < 60, "low end is blue: " + low);
            Assert.True(high.R > 200 && high.B < 40 && high.G < 60, "high end is red: " + high);
        }

        [Fact]
        public void LayoutRunsOnceSoRepeatedOutputIsTheSame()
        {
            SurfaceChart a = Plane(300, 250);
            a.setInterpolation(30, 30);
            // After two explicit layouts, getProperty(516) is positive and the pixels match chart
            // b, which never calls layout itself.
            a.layout();
            a.layout();
            Assert.True(a.getProperty(516) > 0);
            int[] first = Pixels(a.makeImage());
            Assert.Equal(first, Pixels(a.makeImage()));
            SurfaceChart b = Plane(300, 250);
            b.setInterpolation(30, 30);
            Assert.Equal(first, Pixels(b.makeImage()));
            // The pixels are equal, but each makeImage call returns a new Image object.
            Assert.NotSame(a.makeImage(), a.makeImage());
        }

        [Fact]
        public void ShadingModesLightingAndBackSideEachChangeThePicture()
        {
            Func<Action<SurfaceChart>, int[]> render = set =>
            {
                double[] v = Enumerable.Range(0, 15).Select(i => (double)i).ToArray();
                double[] z = new double[225];
                for (int i = 0; i < 225; i++)
                    z[i] = Math.Sin(i % 15 / 2.0) * Math.Cos(i / 15 / 3.0);
                SurfaceChart c = new SurfaceChart(300, 250);
                c.setData(v, v, z);
                set(c);
                return Pixels(c.makeImage());
            };
            // Five pictures, for modes 0 to 4, and all 10 pairs must differ.
            int[][] modes = Enumerable.Range(0, 5).Select(m => render(c => c.setShadingMode(m))).ToArray();
            for (int i = 0; i < 5; i++)
                for (int j = i + 1; j < 5; j++)
                    Assert.NotEqual(modes[i], modes[j]);
            int white = Color.White.ToArgb();
            // wire frames leave the background showing between their lines
            Assert.True(modes[3].Count(p => p == white) > modes[1].Count(p => p == white) + 5000);
            Assert.NotEqual(modes[0], render(c => c.setLighting(1, 0, 0, 0)));
            Assert.NotEqual(modes[0], render(c => c.setBackSideColor(0x00FF00)));
            Assert.NotEqual(modes[0], render(c => c.setBackSideBrightness(1)));
        }

        [Fact]
        public void DpiOptionScalesTheImageUntilRemoved()
        {
            SurfaceChart c = Plane(300, 250);
            // With dpi 192 the image comes out twice as large, at 600 x 500. Removing the option
            // with "-dpi" returns it to 300 x 250, and the draw area stays 300 wide throughout.
            c.setOutputOptions("+dpi=192");
            Image big = c.makeImage();
            c.setOutputOptions("-dpi");
            Image normal = c.makeImage();
            Assert.Equal(new Size(600, 500), big.Size);
            Assert.Equal(new Size(300, 250), normal.Size);
            Assert.Equal(300, c.getDrawArea().getWidth());
        }

        [Fact]
        public void PlotAreaPropertiesHoldTheDrawnSurface()
        {
            SurfaceChart c = Plane(300, 250);
            // Properties 516, 518, 520 and 514 are read as left, right, top and bottom, and must
            // be ordered within the 300 x 250 image.
            int left = (int)c.getProperty(516), right = (int)c.getProperty(518);
            int top = (int)c.getProperty(520), bottom = (int)c.getProperty(514);
            Assert.True(0 <= left && left < right && right <= 300 && 0 <= top && top < bottom && bottom <= 250);
            int[] px = Pixels(c.makeImage());
            int background = Color.FromArgb(0xEE, 0xEE, 0xEE).ToArgb(), edge = Color.Blue.ToArgb();
            for (int i = 0; i < px.Length; i++)
                if (px[i] != background && px[i] != edge)
                    Assert.True(i % 300 >= left && i % 300 <= right && i / 300 >= top && i / 300 <= bottom, "pixel " + i);
        }
    }
}
