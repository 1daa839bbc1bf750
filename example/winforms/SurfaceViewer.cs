/*
 * Shows a window with a surface chart that can be zoomed and scrolled, an overview of the whole
 * surface, mode buttons and a status label. The constructor builds the 41 × 41 data once and sets
 * the viewer's full x and y ranges to match the data. It connects ViewPortChanged to drawChart,
 * which builds a new chart each time for the visible ranges. The overview gets a fixed chart of
 * all the data and is linked to the viewer. updateViewPort is called last, once all controls are
 * in place.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ChartDirector;

namespace SurfaceViewerExample
{
    /// <summary>
    /// Shows a surface chart that can be zoomed and scrolled with the mouse, with tooltips that
    /// give the values under the mouse and an overview of the whole surface.
    /// </summary>
    public class SurfaceViewer : Form
    {
        public readonly WinChartViewer Viewer = new WinChartViewer();
        public readonly WinViewPortControl Overview = new WinViewPortControl();
        public readonly Label Status = new Label();
        /// <summary>
        /// dataZ is stored row by row, with the value for dataX[i] and dataY[j] at index j * 41 +
        /// i. The grid step is 0.5, so index 0 is -10, index 20 is 0 and index 40 is 10.
        /// </summary>
        private double[] dataX = new double[41];
        private double[] dataY = new double[41];
        private double[] dataZ = new double[41 * 41];

        public SurfaceViewer()
        {
            // z = f(x, y) on a 41 x 41 grid for x and y from -10 to 10
            for (int i = 0; i < 41; ++i)
                dataX[i] = dataY[i] = i / 2.0 - 10;
            // For example, i = 10 (x = -5) and j = 20 (y = 0) give sin(-2.5) · cos(0) · 10 + 0 ≈
            // -5.98.
            for (int j = 0; j < 41; ++j)
                for (int i = 0; i < 41; ++i)
                    dataZ[j * 41 + i] = Math.Sin(dataX[i] / 2) * Math.Cos(dataY[j] / 3) * 10 + dataY[j] / 2;

            Text = "Surface viewer";
            ClientSize = new Size(830, 530);
            Viewer.SetBounds(10, 10, 600, 500);
            Viewer.MouseUsage = WinChartMouseUsage.ZoomIn;
            Viewer.ZoomDirection = WinChartDirection.HorizontalVertical;
            Viewer.ScrollDirection = WinChartDirection.HorizontalVertical;
            Viewer.MouseWheelZoomRatio = 1.25;
            // The full ranges equal the data's -10 to 10, so the viewport maps onto data values.
            Viewer.setFullRange("x", -10, 10);
            Viewer.setFullRange("y", -10, 10);
            Viewer.ViewPortChanged += delegate(object sender, WinViewPortEventArgs e)
            {
                // The chart is redrawn only when the event says a redraw is needed.
                if (e.NeedUpdateChart)
                    drawChart();
            };
            Viewer.ClickHotSpot += delegate(object sender, WinHotSpotEventArgs e)
            {
                // The x, y and z fields come from the query of the image map built in drawChart.
                Status.Text = "Clicked at x = " + e["x"] + ", y = " + e["y"] + ", z = " + e["z"];
            };

            Overview.SetBounds(620, 10, 200, 170);
            // Built once from all the data and never redrawn, so the overview always shows the
            // whole surface.
            SurfaceChart overviewChart = new SurfaceChart(200, 170);
            overviewChart.setData(dataX, dataY, dataZ);
            Overview.Chart = overviewChart;
            Overview.Viewer = Viewer;

            FlowLayoutPanel modes = new FlowLayoutPanel();
            modes.SetBounds(620, 190, 200, 100);
            modes.FlowDirection = FlowDirection.TopDown;
            addMode(modes, "Zoom in", WinChartMouseUsage.ZoomIn);
            addMode(modes, "Zoom out", WinChartMouseUsage.ZoomOut);
            addMode(modes, "Scroll", WinChartMouseUsage.ScrollOnDrag);
            Status.SetBounds(620, 300, 200, 200);

            Controls.AddRange(new Control[] { Viewer, Overview, modes, Status });
            Viewer.updateViewPort(true, true);
        }

        private void addMode(FlowLayoutPanel panel, string text, WinChartMouseUsage usage)
        {
            RadioButton b = new RadioButton();
            b.Text = text;
            // Only the button matching the constructor's ZoomIn mode starts checked.
            b.Checked = Viewer.MouseUsage == usage;
            // Radio buttons in the same panel exclude each other, and CheckedChanged fires on the
            // button losing its check too, so only the newly checked button sets the mode.
            b.CheckedChanged += delegate { if (b.Checked) Viewer.MouseUsage = usage; };
            panel.Controls.Add(b);
        }

        // Draws the part of the surface in the viewport, with hot spots for its tooltips.
        private void drawChart()
        {
            SurfaceChart c = new SurfaceChart(600, 500);
            c.setData(dataX, dataY, dataZ);
            c.setInterpolation(60, 60);
            // With the alpha byte inverted as Chart describes, 0x40000000 is black that is partly
            // transparent.
            c.setSurfaceAxisGrid(0x40000000);
            Viewer.syncLinearAxisWithViewPort("x", c.xAxis());
            Viewer.syncLinearAxisWithViewPort("y", c.yAxis());
            Viewer.Chart = c;
            // The query holds x, y and z, which ClickHotSpot reads, and the title attribute
            // supplies the tooltip.
            Viewer.ImageMap = c.getHTMLImageMap("clickable", "x={x|2}&y={y|2}&z={z|2}",
                "title='x = {x|2}, y = {y|2}, z = {z|2}'");
        }

        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Application.Run(new SurfaceViewer());
        }
    }
}
