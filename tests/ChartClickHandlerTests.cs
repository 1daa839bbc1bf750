/*
 * Checks the hit testing and attribute parsing of ChartClickHandler, built from an image map
 * string. getHotSpot returns the attribute table of the area under a point, or null where no area
 * is hit.
 */
using System.Collections;
using Xunit;

namespace ChartDirector.Tests
{
    public class ChartClickHandlerTests
    {
        /// <summary>
        /// Three areas: a circle centred at (50,50) with radius 10, a rectangle given right-to-left
        /// and bottom-to-top, and a triangle. The hrefs and titles are quoted or escaped in
        /// different ways.
        /// </summary>
        const string Map =
            "<area shape=\"circle\" coords=\"50,50,10\" href=\"circle.aspx?a=1&b=x%20y\" title=\"R&#38;D &#60;1&#62;\">" +
            "<area shape=\"rect\" coords=\"120,40,100,20\" href=\"rect.aspx\">" +
            "<area shape=\"poly\" coords=\"200,0,240,0,220,40\" href='poly.aspx?k=v&k=w' title=plain>";

        [Fact]
        public void HitTestFindsCircleRectangleAndPolygon()
        {
            ChartClickHandler h = new ChartClickHandler(Map);
            // (58,56) is exactly 10 from the centre, since 8² + 6² = 100, so a point on the circle
            // counts as a hit.
            Assert.Equal("circle.aspx", h.getHotSpot(58, 56)["path"]);
            // 8² + 8² = 128, which is more than 10² = 100.
            Assert.Null(h.getHotSpot(58, 58));                 // just outside the radius
            Assert.Equal("rect.aspx", h.getHotSpot(110, 30)["path"]);   // corners given right-to-left
            Assert.Equal("rect.aspx", h.getHotSpot(100, 40)["path"]);   // edge counts as inside
            Assert.Equal("poly.aspx", h.getHotSpot(220, 10)["path"]);
            // At y = 30 the triangle's left edge is at x = 200 + 20 * 30 / 40 = 215, so x = 205
            // misses it.
            Assert.Null(h.getHotSpot(205, 30));                // inside the bounding box, outside the triangle
            Assert.Null(h.getHotSpot(500, 500));
        }

        [Fact]
        public void AttributeCollectionHoldsPathQueryAndUnescapedTitle()
        {
            ChartClickHandler h = new ChartClickHandler(Map);
            Hashtable a = h.getHotSpot(50, 50);
            Assert.Equal("1", a["a"]);
            Assert.Equal("x y", a["b"]);
            Assert.Equal("R&D <1>", a["title"]);
            Assert.Equal("50,50,10", a["coords"]);
            Hashtable p = h.getHotSpot(220, 10);
            Assert.Equal("v\u001Fw", p["k"]);
            Assert.Equal("plain", p["title"]);
            // Any point in the same circle gives back the same table object, not a new copy.
            Assert.Same(a, h.getHotSpot(49, 49));
        }
    }
}
