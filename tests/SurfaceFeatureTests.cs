/*
 * Checks surface-chart drawing options by rendering a 300×250 plane and inspecting the pixels.
 * Each test builds a chart through Flat, which turns off shading and then applies one option. It
 * then counts magenta or dark pixels, or maps coloured pixels back to data values with
 * getValuesAtPixel. Two tests call the chart directly instead: one checks the colour axis range,
 * and one fills hot-spot templates through getDynaMap.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace ChartDirector.Tests
{
    public class SurfaceFeatureTests
    {
        /// <summary>
        /// Magenta in the 0xRRGGBB form the chart methods take. MagentaArgb is the same colour as
        /// System.Drawing reports it, with full alpha, so it can be compared with pixels read back
        /// from the image.
        /// </summary>
        const int Magenta = 0xFF00FF;
        static readonly int MagentaArgb = Color.FromArgb(255, 0, 255).ToArgb();

        // The plane z = x with flat lighting, so that its colours come from the colour axis alone,
        // none of which is magenta or black.
        static SurfaceChart Flat(Action<SurfaceChart> set)
        {
            // Every test image is 300 pixels wide and 250 high. The loops below and the row
            // offsets in lowRows depend on those sizes.
            SurfaceChart c = SurfaceChartTests.Plane(300, 250);
            // The lighting is set before the caller's option is applied, so that option paints
            // onto a plane whose colours come only from the colour axis.
            c.setLighting(1, 0, 0, 0);
            set(c);
            return c;
        }

        static int Count(SurfaceChart c, int argb)
        {
            // Counts only exact matches, so an antialiased edge that blends with the surface is
            // not counted.
            return SurfaceChartTests.Pixels(c.makeImage()).Count(p => p == argb);
        }

        // Lines are antialiased, so a black line shows as dark pixels.
        static int Dark(SurfaceChart c)
        {
            // The packed ARGB value holds blue in the low byte, then green, then red. A pixel
            // counts as dark only when all three channels are below 80, whatever its alpha.
            return SurfaceChartTests.Pixels(c.makeImage()).Count(p => (p & 0xff) < 80 && ((p >> 8) & 0xff) < 80 && ((p >> 16) & 0xff) < 80);
        }

        [Fact]
        public void ZoneColoursTheSurfaceInsideItsRangeOnly()
        {
            // Judging from the assertion below, the zone spans x 2..6 and y 3..8.
            SurfaceChart c = Flat(s => s.addSurfaceZone(2, 3, 6, 8, Magenta));
            Bitmap img = (Bitmap)c.makeImage();
            int inside = 0;
            for (int y = 0; y < 250; y++)
                for (int x = 0; x < 300; x++)
                {
                    if (img.GetPixel(x, y).ToArgb() != MagentaArgb)
                        continue;
                    double[] v = c.getValuesAtPixel(x, y);
                    // A magenta pixel that maps to no data point (v is null) is allowed. The
                    // bounds leave 0.1 of slack on each side for pixels on the zone's border.
                    Assert.True(v == null || (v[0] > 1.9 && v[0] < 6.1 && v[1] > 2.9 && v[1] < 8.1), "outside the zone: " + x + "," + y);
                    inside++;
                }
            // Requires the zone to cover a real area, not just a few stray pixels.
            Assert.True(inside > 1000);
        }

        [Fact]
        public void ContourAxisGridDataGridAndMarkLinesAppear()
        {
            // The baseline is that the plain plane has no dark pixels at all, so each of the
            // following lines shows that its option added the dark ones.
            Assert.Equal(0, Dark(Flat(s => { })));
            Assert.True(Dark(Flat(s => s.setContourColor(0x000000))) > 100);
            Assert.True(Dark(Flat(s => s.setSurfaceAxisGrid(0x000000))) > 100);
            Assert.True(Dark(Flat(s => s.setSurfaceDataGrid(0x000000))) > 100);
            // The z-axis mark is tested by colour rather than darkness.
            SurfaceChart marked = Flat(s => s.zAxis().addMark(5, Magenta));
            Bitmap img = (Bitmap)marked.makeImage();
            int found = 0;
            // Antialiasing softens the mark's pixels, so the scan accepts anything strongly red
            // and blue with little green instead of exact magenta.
            for (int y = 0; y < 250; y++)
                for (int x = 0; x < 300; x++)
                    if (img.GetPixel(x, y).R > 150 && img.GetPixel(x, y).G < 100 && img.GetPixel(x, y).B > 150)
                    {
                        double[] v = marked.getValuesAtPixel(x, y);
                        if (v != null)
                            Assert.InRange(v[2], 4.5, 5.5);
                        found++;
                    }
            Assert.True(found > 20);
        }

        [Fact]
        public void WContoursFollowTheColourValues()
        {
            SurfaceChart c = Flat(s =>
            {
                // v runs from 0 to 10 in 20 even steps of 10/19, about 0.526 each.
                double[] v = Enumerable.Range(0, 20).Select(i => i * 10 / 19.0).ToArray();
                // z changes with the inner index and w with the outer one. For example, i = 39
                // gives z = v[19] = 10 and w = v[1] ≈ 0.526. The contours of w therefore cross the
                // contours of z.
                double[] z = Enumerable.Range(0, 400).Select(i => v[i % 20]).ToArray();
                double[] w = Enumerable.Range(0, 400).Select(i => v[i / 20]).ToArray();
                s.setData(v, v, z, w);
                s.setWContourColor(0x000000);
            });
            Assert.True(Dark(c) > 100);
            // Both z and w span 0..10, and the colour axis is expected to end at exactly 10.
            Assert.Equal(10, c.colorAxis().getMaxValue());
        }

        [Fact]
        public void SurfaceLineShowsOnTheSideItIsDrawnOn()
        {
            // the plane is seen from above, so a line below it is covered
            Assert.True(Count(Flat(s => s.addSurfaceLine(1, 1, 9, 9, Magenta, 2, 1)), MagentaArgb) > 50);
            Assert.True(Count(Flat(s => s.addSurfaceLine2(new double[] { 1, 5, 9 }, new double[] { 1, 8, 9 }, Magenta, 2)), MagentaArgb) > 50);
            // The last argument of addSurfaceLine is 1 in the first call and -1 here. Only this
            // difference decides whether the line is visible.
            Assert.Equal(0, Count(Flat(s => s.addSurfaceLine(1, 1, 9, 9, Magenta, 2, -1)), MagentaArgb));
        }

        [Fact]
        public void ProjectionAndTextureColourTheirPixels()
        {
            // Counts pixels in the 20 rows just above the row the chart reports as bottom. A row
            // is 300 pixels, so row r starts at index r * 300. Only the two background colours are
            // excluded.
            Func<SurfaceChart, int> lowRows = c =>
            {
                int[] px = SurfaceChartTests.Pixels(c.makeImage());
                int bottom = (int)c.getProperty(514);
                return px.Skip((bottom - 20) * 300).Take(300 * 20).Count(p => p != Color.FromArgb(0xEE, 0xEE, 0xEE).ToArgb() && p != Color.Blue.ToArgb());
            };
            // With z scaled from -10 to 10, the plane's values of 0..10 fill only the upper half
            // of the z range.
            Action<SurfaceChart> high = s => s.zAxis().setLinearScale(-10, 10);
            // Without a projection, those rows hold nothing but background.
            Assert.Equal(0, lowRows(Flat(high)));
            Assert.True(lowRows(Flat(s => { high(s); s.addXYProjection(); })) > 500);
            Assert.True(Count(Flat(s => s.setSurfaceTexture(Magenta)), MagentaArgb) > 10000);
        }

        [Fact]
        public void HotSpotTextIsFilledWithTheValuesAtTheMouse()
        {
            SurfaceChart c = SurfaceChartTests.Plane(300, 250);
            // The third argument is taken as extra attributes. Its placeholders are written into
            // the map unchanged, ready for getDynaMap to fill.
            string map = c.getHTMLImageMap("detail.aspx", "x={x|1}", "title='z = {z|2} at {x|0},{y|0} {n}'");
            // The single area must cover the whole 300×250 image and carry a numeric dynamic id,
            // which is captured here.
            Match m = Regex.Match(map, "coords=\"0,0,299,249\" href=\"detail.aspx\\?x={x\\|1}\" dynamic='(-?\\d+)' title='z = {z\\|2} at {x\\|0},{y\\|0} {n}'>");
            Assert.True(m.Success, map);
            int id = int.Parse(m.Groups[1].Value);
            // The chart is drawn before the pixel queries that follow.
            c.makeImage();
            int px = 0, py = 0;
            double[] v = null;
            // Walks down column 150 from row 121 until a pixel maps to the surface. px and py keep
            // that point, and v keeps its values.
            for (py = 120; v == null; )
                v = c.getValuesAtPixel(px = 150, ++py);
            Hashtable attrs = new Hashtable();
            attrs["title"] = "z = {z|2} at {x|0},{y|0} {n}";
            attrs["path"] = "detail.aspx";
            // A result of 1 means the area matched the point. The title placeholders are filled
            // from v: {z|2} becomes z with two decimals, and {x|0} and {y|0} get none. {n} is left
            // as it is, and the path attribute, which has no placeholder, stays unchanged.
            Assert.Equal(1, c.getDynaMap(id, attrs, px, py));
            Assert.Equal(string.Format("z = {0:F2} at {1:F0},{2:F0} {{n}}", v[2], v[0], v[1]), attrs["title"]);
            Assert.Equal("detail.aspx", attrs["path"]);
            // An id that belongs to no dynamic area gives -1.
            Assert.Equal(-1, c.getDynaMap(id + 1, attrs, px, py));
            // The known id at pixel (1,1), off the surface, gives 0.
            Assert.Equal(0, c.getDynaMap(id, attrs, 1, 1));
        }
    }
}
