/*
 * Drives the Windows Forms viewer example in-process. Each test shows a new SurfaceViewer form and
 * feeds its controls synthetic mouse events, calling their protected On-handlers through
 * reflection. It then checks the viewport, the axes of the redrawn chart, hot-spot events, the
 * tool-tip image, and the overview control. Points on the surface are found by scanning with
 * getValuesAtPixel. A few tests call the viewer's core or a new viewer directly. The assembly
 * attribute below makes every test in the assembly run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SurfaceViewerExample;
using Xunit;

// Windows Forms controls and the ASP.NET host share process-wide state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ChartDirector.Tests
{
    // The README's Windows Forms example, driven by mouse events sent to its controls.
    public class WinFormsTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own form, and Dispose disposes it.
        /// </summary>
        readonly SurfaceViewer form = new SurfaceViewer();
        readonly WinChartViewer viewer;

        public WinFormsTests()
        {
            // Set before the form is shown.
            viewer = form.Viewer;
            viewer.UpdateInterval = 0;
            form.Show();
            // lets the update the form made at start (20 ms apart by default) finish
            System.Threading.Thread.Sleep(40);
            Application.DoEvents();
        }

        public void Dispose()
        {
            form.Dispose();
        }

        static void Send(Control c, string handler, EventArgs e)
        {
            // The handler is looked up by its exact parameter type, because OnClick takes
            // EventArgs while the mouse handlers take MouseEventArgs. HandledMouseEventArgs counts
            // as a MouseEventArgs here.
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance, null,
                new[] { e is MouseEventArgs ? typeof(MouseEventArgs) : typeof(EventArgs) }, null).Invoke(c, new object[] { e });
        }

        static MouseEventArgs Mouse(int x, int y, MouseButtons b = MouseButtons.None, int delta = 0)
        {
            // Gives one click when a button is named and none otherwise. delta is the wheel
            // movement, where 120 is one notch forward.
            return new HandledMouseEventArgs(b, b == MouseButtons.None ? 0 : 1, x, y, delta);
        }

        /// <summary>
        /// The drag goes down, then a move to the midpoint, then a move to the end, then up, all
        /// with the left button held.
        /// </summary>
        static void Drag(Control c, Point from, Point to)
        {
            Send(c, "OnMouseDown", Mouse(from.X, from.Y, MouseButtons.Left));
            Send(c, "OnMouseMove", Mouse((from.X + to.X) / 2, (from.Y + to.Y) / 2, MouseButtons.Left));
            Send(c, "OnMouseMove", Mouse(to.X, to.Y, MouseButtons.Left));
            Send(c, "OnMouseUp", Mouse(to.X, to.Y, MouseButtons.Left));
        }

        /// <summary>
        /// The viewer's current chart, read again on each use so tests see it after it has been
        /// redrawn.
        /// </summary>
        SurfaceChart Chart { get { return (SurfaceChart)viewer.Chart; } }

        Rectangle Plot
        {
            get
            {
                AbstractWinChartViewer core = viewer.viewerCore;
                // The plot area comes from the viewer core rather than the chart. The drag and
                // wheel positions are placed inside it.
                return new Rectangle(core.PlotAreaLeft, core.PlotAreaTop, core.PlotAreaWidth, core.PlotAreaHeight);
            }
        }

        // A point on the surface near the middle of the viewer.
        Point OnSurface()
        {
            // Walks down column 300 from row 250 and returns the first pixel that maps to the
            // surface.
            for (int y = 250; ; y++)
                if (Chart.getValuesAtPixel(300, y) != null)
                    return new Point(300, y);
        }

        Label ToolTip()
        {
            // The tool tip is taken to be the visible Label child that carries an image.
            return viewer.Controls.OfType<Label>().FirstOrDefault(l => l.Visible && l.Image != null);
        }

        [Fact]
        public void ChartAppears()
        {
            // (5,5) lies outside the surface and shows the white background.
            Assert.Equal(new Size(600, 500), viewer.Image.Size);
            Bitmap img = (Bitmap)viewer.Image;
            Assert.Equal(Color.White.ToArgb(), img.GetPixel(5, 5).ToArgb());
            Point p = OnSurface();
            // Two rows below the first surface pixel found is inside the surface, so it is not
            // white.
            Assert.NotEqual(Color.White.ToArgb(), img.GetPixel(p.X, p.Y + 2).ToArgb());
            Assert.NotNull(form.Overview.Image);
        }

        [Fact]
        public void MovingOverTheSurfaceRaisesMouseEnterHotSpotAndShowsTheValuesInARoundedBox()
        {
            WinHotSpotEventArgs entered = null;
            viewer.MouseEnterHotSpot += (s, e) => entered = e;
            Point p = OnSurface();
            Send(viewer, "OnMouseMove", Mouse(p.X, p.Y));
            double[] v = Chart.getValuesAtPixel(p.X, p.Y);
            // Values with two decimals, matching the template the form sets.
            string values = string.Format("x = {0:F2}, y = {1:F2}, z = {2:F2}", v[0], v[1], v[2]);
            Assert.Equal("<*cdml*>" + values, entered["title"]);
            Assert.Equal(v[2].ToString("F2"), entered["z"]);
            Bitmap tip = (Bitmap)ToolTip().Image;
            Assert.Equal(0, tip.GetPixel(0, 0).A);                              // rounded corner
            // Half-way along the top row is the grey border. Two rows down is the light fill.
            Assert.Equal(Color.FromArgb(0x80, 0x80, 0x80).ToArgb(), tip.GetPixel(tip.Width / 2, 0).ToArgb());
            Assert.Equal(Color.FromArgb(0xF0, 0xF0, 0xF0).ToArgb(), tip.GetPixel(tip.Width / 2, 2).ToArgb());
            int textPixels = 0;
            for (int y = 0; y < tip.Height; y++)
                for (int x = 0; x < tip.Width; x++)
                    if (tip.GetPixel(x, y).R < 0x60)
                        textPixels++;
            // Counts dark pixels, red below 0x60, to prove text was drawn in the box.
            Assert.True(textPixels > 50);
            // One line of text makes the box wide and short.
            Assert.True(tip.Width > 120 && tip.Height < 40, tip.Size.ToString());
        }

        [Fact]
        public void ClickRaisesClickHotSpotWithThePointsValues()
        {
            // Clicks give ClickHotSpot only in this mouse usage.
            viewer.MouseUsage = WinChartMouseUsage.Default;
            WinHotSpotEventArgs clicked = null;
            viewer.ClickHotSpot += (s, e) => clicked = e;
            Point p = OnSurface();
            double[] v = Chart.getValuesAtPixel(p.X, p.Y);
            // The move comes first so the viewer knows which hot spot is under the mouse when the
            // click arrives.
            Send(viewer, "OnMouseMove", Mouse(p.X, p.Y));
            Send(viewer, "OnMouseDown", Mouse(p.X, p.Y, MouseButtons.Left));
            Send(viewer, "OnMouseUp", Mouse(p.X, p.Y, MouseButtons.Left));
            Send(viewer, "OnClick", EventArgs.Empty);
            Assert.Equal("clickable", clicked["path"]);
            Assert.Equal(v[0].ToString("F2"), clicked["x"]);
            Assert.Equal(v[1].ToString("F2"), clicked["y"]);
            Assert.Equal("Clicked at x = " + clicked["x"] + ", y = " + clicked["y"] + ", z = " + clicked["z"], form.Status.Text);
        }

        [Fact]
        public void DragZoomsAndTheRedrawnAxesShowTheVisibleRange()
        {
            List<WinViewPortEventArgs> changes = new List<WinViewPortEventArgs>();
            viewer.ViewPortChanged += (s, e) => changes.Add(e);
            Rectangle p = Plot;
            // Drags from the quarter point of the plot to the three-quarter point in both
            // directions.
            Drag(viewer, new Point(p.Left + p.Width / 4, p.Top + p.Height / 4), new Point(p.Left + p.Width * 3 / 4, p.Top + p.Height * 3 / 4));
            Assert.True(changes.Count > 0 && changes.Last().NeedUpdateChart);
            // That selects the middle half, so left is 0.25 and width is 0.5. For example, x goes
            // to -10 + 0.25 × 20 = -5.
            Assert.Equal(0.25, viewer.ViewPortLeft, 2);
            Assert.Equal(0.5, viewer.ViewPortWidth, 2);
            Assert.Equal(0.5, viewer.ViewPortHeight, 2);
            // the x axis shows the middle half of -10 .. 10, and y (growing upward) the same
            Assert.Equal(-5, Chart.xAxis().getMinValue(), 1);
            Assert.Equal(5, Chart.xAxis().getMaxValue(), 1);
            Assert.Equal(-5, Chart.yAxis().getMinValue(), 1);
            Assert.Equal(5, Chart.yAxis().getMaxValue(), 1);
        }

        [Fact]
        public void WheelZoomsAtTheMouse()
        {
            Point p = new Point(Plot.Left + 100, Plot.Top + 100);
            // The screen cursor is put over the same point as the wheel event.
            Cursor.Position = viewer.PointToScreen(p);
            Send(viewer, "OnMouseWheel", Mouse(p.X, p.Y, MouseButtons.None, 120));
            // One notch forward scales the width and height by 1 / 1.25 = 0.8.
            Assert.Equal(1 / 1.25, viewer.ViewPortWidth, 6);
            Assert.Equal(1 / 1.25, viewer.ViewPortHeight, 6);
            // The x full range is 20 wide starting at -10, so the axis start follows the new left
            // edge.
            Assert.Equal(-10 + 20 * viewer.ViewPortLeft, Chart.xAxis().getMinValue(), 6);
        }

        [Fact]
        public void SelectionRectangleRaisesSelectionChanged()
        {
            List<WinSelectionEventArgs> events = new List<WinSelectionEventArgs>();
            viewer.SelectionChanged += (s, e) => events.Add(e);
            Rectangle p = Plot;
            Point end = new Point(p.Left + p.Width * 3 / 4, p.Top + p.Height * 3 / 4);
            // Pressing at the plot centre and moving to the three-quarter point, without release,
            // shows a selection 0.5..0.75 across.
            Send(viewer, "OnMouseDown", Mouse(p.Left + p.Width / 2, p.Top + p.Height / 2, MouseButtons.Left));
            Send(viewer, "OnMouseMove", Mouse(end.X, end.Y, MouseButtons.Left));
            WinSelectionEventArgs shown = events.Last();
            Assert.True(shown.Visible);
            Assert.Equal(0.5, shown.ViewPortLeft, 2);
            Assert.Equal(0.25, shown.ViewPortWidth, 2);
            Send(viewer, "OnMouseUp", Mouse(end.X, end.Y, MouseButtons.Left));
            // Releasing the button hides the selection again.
            Assert.False(events.Last().Visible);
        }

        [Fact]
        public void DraggingTheOverviewViewportMovesTheViewers()
        {
            // A half-size viewport in the top-left corner, redrawn at once.
            viewer.ViewPortWidth = viewer.ViewPortHeight = 0.5;
            viewer.updateViewPort(true, true);
            WinViewPortControl overview = form.Overview;
            BaseChart oc = overview.Chart;
            // The overview plot bounds in pixels, taken from the overview chart's properties under
            // the names the code gives them.
            int left = (int)oc.getProperty(516), width = (int)oc.getProperty(518) - left;
            int top = (int)oc.getProperty(520), height = (int)oc.getProperty(514) - top;
            // The quarter point of the overview plot lies inside the viewport, so pressing there
            // grabs it.
            Point centre = new Point(left + width / 4, top + height / 4);
            // Moving by a quarter of the plot in each direction moves the viewport by 0.25, from 0
            // to 0.25. For example, x starts at -10 + 0.25 × 20 = -5.
            Drag(overview, centre, new Point(centre.X + width / 4, centre.Y + height / 4));
            Assert.Equal(0.25, viewer.ViewPortLeft, 1);
            Assert.Equal(0.25, viewer.ViewPortTop, 1);
            Assert.Equal(-5, Chart.xAxis().getMinValue(), 0);
            // the overview shows the viewport on its chart: lighter outside it, the same inside
            int[] shown = SurfaceChartTests.Pixels(overview.Image);
            // Removing the dynamic layer and drawing the overview chart again gives the image
            // without the viewport shading, for comparison.
            oc.removeDynamicLayer();
            int[] plain = SurfaceChartTests.Pixels(oc.makeImage());
            // The overview image is 200 pixels wide, so this index is the plot's centre pixel,
            // which lies inside the moved viewport at 0.25..0.75.
            int inside = (top + height / 2) * 200 + left + width / 2;
            Assert.Equal(plain[inside], shown[inside]);
            Assert.True(Enumerable.Range(0, plain.Length).Count(i => plain[i] != shown[i]) > 2000);
        }

        [Fact]
        public void HotSpotsContinuePastADynamicAreaThatHasNothingAtThePoint()
        {
            // The area from the chart covers only surface points. The rectangle after it covers
            // the whole image.
            viewer.ImageMap = Chart.getHTMLImageMap("clickable", "", "title='{z}'") +
                "<area shape=\"rect\" coords=\"0,0,599,499\" href=\"background\" title=\"chart\">";
            Point p = OnSurface();
            // Substring(8) strips the eight-character "<*cdml*>" prefix, leaving z formatted with
            // G10.
            Assert.Equal(Chart.getValuesAtPixel(p.X, p.Y)[2].ToString("G10"), ((string)viewer.GetHotSpot(p.X, p.Y)["title"]).Substring(8));
            // At (5,5) the surface area has nothing, so the lookup goes on to the background
            // rectangle.
            Assert.Equal("background", viewer.GetHotSpot(5, 5)["path"]);
            Assert.Equal("chart", viewer.GetHotSpot(5, 5)["title"]);
        }

        [Fact]
        public void ZoomStopsAtTheViewportLimits()
        {
            viewer.ZoomInWidthLimit = 0.3;
            viewer.ZoomInHeightLimit = 0.3;
            Point p = new Point(Plot.Left + 100, Plot.Top + 100);
            Cursor.Position = viewer.PointToScreen(p);
            // Ten notches in would give 0.8^10 ≈ 0.11, but the width stops at the 0.3 limit. Under
            // 0.8 steps it would reach 0.8^5 ≈ 0.33 and then drop below 0.3.
            for (int i = 0; i < 10; i++)
                Send(viewer, "OnMouseWheel", Mouse(p.X, p.Y, MouseButtons.None, 120));
            Assert.Equal(0.3, viewer.ViewPortWidth, 6);
            // Twenty notches out cap the width at the full 1, with the left edge back at 0.
            for (int i = 0; i < 20; i++)
                Send(viewer, "OnMouseWheel", Mouse(p.X, p.Y, MouseButtons.None, -120));
            Assert.Equal(1, viewer.ViewPortWidth, 6);
            Assert.Equal(0, viewer.ViewPortLeft, 6);
        }

        [Fact]
        public void AnAxisWithoutAFullRangeTakesItFromTheFirstChart()
        {
            // A new viewer on no form, given no full range for x.
            WinChartViewer v = new WinChartViewer();
            v.ViewPortLeft = 0.25;
            v.ViewPortWidth = 0.5;
            SurfaceChart c = SurfaceChartTests.Plane(300, 250);      // x from 0 to 10
            v.syncLinearAxisWithViewPort("x", c.xAxis());
            // Assigning the chart is what fixes the full range here. The chart's 0..10 is the
            // visible 0.25..0.75, so the full range is -5..15.
            v.Chart = c;
            Assert.Equal(-5, v.getValueAtViewPort("x", 0), 9);
            Assert.Equal(15, v.getValueAtViewPort("x", 1), 9);
        }

        [Fact]
        public void ResizingTheOverviewViewportWithAZoomRatioUpdatesTheImageMap()
        {
            viewer.ZoomDirection = WinChartDirection.KeepAspectRatio;
            viewer.ViewPortLeft = viewer.ViewPortTop = 0.25;
            viewer.ViewPortWidth = viewer.ViewPortHeight = 0.5;
            // The core viewport control is built by hand, sharing the form's overview chart and
            // linked to the viewer core, so its mouse handlers can be called with fractional
            // coordinates.
            AbstractWinViewPortControl overview = new AbstractWinViewPortControl();
            overview.Chart = form.Overview.Chart;
            overview.setChartViewer(viewer.viewerCore);
            BaseChart oc = overview.Chart;
            double left = oc.getProperty(516), width = oc.getProperty(518) - left;
            double top = oc.getProperty(520), height = oc.getProperty(514) - top;
            // The viewport's right edge lies at 0.25 + 0.5 = 0.75 of the overview plot width, so
            // pressing there at mid-height grabs that edge.
            double edge = left + width * 0.75, middle = top + height / 2;
            overview.handleMouseDown(edge, middle);
            // Pulling the edge right by a tenth of the plot should take the width toward 0.6. The
            // check asks only for more than 0.55.
            overview.handleMouseMove(edge + width / 10, middle, true);
            Assert.True(viewer.ViewPortWidth > 0.55);
            overview.handleMouseUp(edge + width / 10, middle);
            Assert.True(overview.NeedUpdateImageMap);
        }

        [Fact]
        public void ToolTipBoxGrowsWithItsLines()
        {
            AbstractWinChartViewer core = viewer.viewerCore;
            // Renders tool-tip images directly through the viewer core: one line, two lines, and
            // two lines split with <*br*>.
            DrawArea one = core.renderEnhancedToolTip("<*cdml*>x = 1");
            DrawArea two = core.renderEnhancedToolTip("<*cdml*>x = 1\ny = 2");
            DrawArea broken = core.renderEnhancedToolTip("<*cdml*>x = 1<*br*>y = 2");
            // The second line adds more than 8 pixels, and a newline and <*br*> break the text the
            // same way.
            Assert.True(two.getHeight() > one.getHeight() + 8);
            Assert.Equal(two.getHeight(), broken.getHeight());
            // An empty text gives no image at all.
            Assert.Null(core.renderEnhancedToolTip(""));
        }

        [Fact]
        public void AnEmptyToolTipShowsNothing()
        {
            // Every area gets an empty tool-tip template.
            viewer.ImageMap = Chart.getHTMLImageMap("clickable", "", "");
            bool entered = false;
            viewer.MouseEnterHotSpot += (s, e) => entered = true;
            Point p = OnSurface();
            Send(viewer, "OnMouseMove", Mouse(p.X, p.Y));
            Assert.True(entered);
            // The hot spot is still entered, but no tool-tip label is shown.
            Assert.Null(ToolTip());
        }
    }
}
