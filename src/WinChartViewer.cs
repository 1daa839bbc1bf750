using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Configuration;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
namespace ChartDirector
{
    /// <summary>
    /// A Windows Forms control that can display ChartDirector charts and provide interactive features like
    /// tool tips, hot spots, zooming and scrolling.
    /// </summary>
    ///
    [ToolboxBitmap(typeof(WinChartViewer), "winchartviewericon.png"), Description("ChartDirector for .NET WinChartViewer Control")]
    public class WinChartViewer : PictureBox
    {
        /// <summary>
        /// The wrapped AbstractWinChartViewer object
        /// </summary>
        internal readonly AbstractWinChartViewer viewerCore = new AbstractWinChartViewer();
        private const WinChartMouseUsage MousePan_MouseUsage = WinChartMouseUsage.Default;
        private const WinChartDirection MousePan_ScrollDirection = WinChartDirection.Horizontal;
        private const WinChartDirection MousePan_ZoomDirection = WinChartDirection.Horizontal;
        private const double MousePan_ZoomInRatio = 2.0;
        private const double MousePan_ZoomOutRatio = 0.5;
        private const double MousePan_ZoomInWidthLimit = 0.01;
        private const double MousePan_ZoomOutWidthLimit = 1.0;
        private const int MousePan_MinimumDrag = 5;
        private const int HANDLE_SIZE = 2;
        private WinChartMouseUsage currentMouseUsage;
        private WinChartSizeMode chartSizeMode = WinChartSizeMode.AutoSize;
        private double horizontalExpansion = 1.0;
        private double verticalExpansion = 1.0;
        private Dictionary<Cursor, int[]> cursorAdjustments = new Dictionary<Cursor, int[]>();
        private Cursor stdCursor = Cursors.Default;
        private Cursor tempCursor = Cursors.Default;
        private Cursor zoomInCursor;
        private Cursor zoomOutCursor;
        private Cursor noZoomCursor;
        private Cursor scrollCursor;
        private int dpiAwareness;
        private System.Windows.Forms.Label dynamicToolTip;
        private IContainer components;
        private System.Windows.Forms.ToolTip toolTip;
        private bool updatedImage;
        private bool imageChangedSincePaint;
        private string defaultToolTip;
        private int chartRequestCounter;
        private int imageMapHandler = -16777216;
        private Action<BaseChart> outImageCtrl;
        private MouseEventArgs mouseMoveEvent;
        private bool needCountViewportChange;
        private bool isPtInPlotArea;
        private WinHotSpotEventArgs lastHotSpotEventArgs;
        private WinHotSpotEventArgs clickHotSpotEventArgs;
        private bool showToolTip;
        private bool showHotSpot;
        private bool isMouseDown;
        private bool isMouseDragScrolling;
        private Timer viewPortTimer;
        private System.Windows.Forms.Label status;
        private bool inViewPortChangedEvent;
        internal WinViewPortControl viewPortControl;
        private int handleSize = HANDLE_SIZE;
        private Color borderColor = Color.Black;
        private bool clipSelectionRect = true;
        private Label topBorder;
        private Label bottomBorder;
        private Label leftBorder;
        private Label rightBorder;
        private double mouseWheelZoomRatio = 1.0;
        private bool mouseWheelAutoFocus = true;
        private int minDragAmount = MousePan_MinimumDrag;
        private int mouseDownX = -1;
        private int mouseDownY = -1;
        private double mouseDownViewPortX;
        private double mouseDownViewPortY;
        private bool needUpdateChartWhenViewportReady;
        private bool needUpdateImageMapWhenViewportReady;
        private int updateInterval = 20;
        private bool viewportUpdatePending;
        private long lastUpdateTime;
        //
        // The dpi of the control. A value of 0 or less means unknown.
        //
        private double dpi;
        //
        // Sets the dpi of the WinChartViewer.
        //
        public void setDPI(double dpi)
        {
            // Zero or a negative value makes the next getDPI call measure the dpi from the screen
            // again.
            this.dpi = dpi;
        }

        //
        // Gets the dpi of the WinChartViewer. If it is currently unknown, the graphics context is used to find
        // the dpi of the WinChartViewer.
        //
        public double getDPI()
        {
            // The dpi is measured once and then cached. A later monitor change is picked up only
            // after setDPI with 0 or less.
            if (dpi <= 0)
            using (Graphics g = CreateGraphics()) { dpi = g.DpiX; }
            // The result is always within 24 to 384. For example, a measured 480 is used as 384.
            return Internal.ChartMath.clamp(24, dpi, 384);
        }

        private void createChart(BaseChart c)
        {
            // Only an image this method created earlier is disposed. An image assigned through the
            // Image property clears updatedImage, so it belongs to the caller and is never
            // disposed here.
            Image oldImage = updatedImage ? Image : null;
            if (c == null)
                Image = null;
            else if (getDPI() != 96)
            {
                // The dpi option is set only for the makeImage call; the second setOutputOptions
                // call follows right after, so later renders of the same chart are not affected.
                c.setOutputOptions("+dpi=" + getDPI().ToString());
                Image = c.makeImage();
                c.setOutputOptions("-dpi");
            }
            else
                Image = c.makeImage();
            updatedImage = true;
            // The old image is disposed only after the new one has been assigned, so the
            // PictureBox never holds a disposed image.
            if (oldImage != null)
                oldImage.Dispose();
            horizontalExpansion = 1.0;
            verticalExpansion = 1.0;
            if (Image != null && c != null && Image.Width > 0 && Image.Height > 0)
            {
                DrawArea d = c.getDrawArea();
                // These ratios convert from image pixels to chart coordinates. Example: a draw
                // area of 600 x 400 rendered at a higher dpi into a 900 x 600 image gives 600/900
                // = 0.667 on each axis. They stay 1.0 when there is no image or the image has zero
                // size.
                horizontalExpansion = (double)d.getWidth() /
                    Image.Width;
                verticalExpansion = (double)d.getHeight() / Image.Height;
            }
        }

        /// <summary>
        /// Gets the horizontal canvas expansion ratio between the original chart image and the displayed image for
        /// fixed size image modes.
        /// </summary>
        private double getHorizontalExpansion()
        {
            // In stretch modes the image is scaled to the client area inside the padding, so that
            // scale is folded in. Example: a 900 px wide image in a 450 px area gives a sizeRatio
            // of 2, and with horizontalExpansion 0.667 the result is 1.333 chart pixels per
            // display pixel.
            double sizeRatio = isAutoSize() || (Image == null) ? 1.0 :
                (double)Image.Width / (Width - Padding.Left - Padding.Right);
            return horizontalExpansion * sizeRatio;
        }

        /// <summary>
        /// Gets the vertical canvas expansion ratio between the original chart image and the displayed image for
        /// fixed size image modes.
        /// </summary>
        private double getVerticalExpansion()
        {
            double sizeRatio = isAutoSize() || (Image == null) ? 1.0 :
                (double)Image.Height / (Height - Padding.Top - Padding.Bottom);
            return verticalExpansion * sizeRatio;
        }

        /// <summary>
        /// The horizontal coordinate of the mouse position in pixels relative to the original chart image.
        /// </summary>
        private double getCoordX(int x) { return (x - Padding.Left) * getHorizontalExpansion(); }

        /// <summary>
        /// The vertical coordinate of the mouse position in pixels relative to the original chart image.
        /// </summary>
        private double getCoordY(int y) { return (y - Padding.Top) * getVerticalExpansion(); }

        /// <summary>
        /// Adjust a horizontal distance from control relative to the original chart image.
        /// </summary>
        private double adjustX(int x) { return getCoordX(x); }

        /// <summary>
        /// Adjust a vertical distance from control relative to the original chart image.
        /// </summary>
        private double adjustY(int y) { return getCoordY(y); }

        /// <summary>
        /// The horizontal image pixel coordinate relative to the displayed image.
        /// </summary>
        /// <param name="x">The horizontal coordinate relative to the original chart image.</param>
        /// <returns>The horizontal coordinate relative to the displayed image.</returns>
        private int getDisplayX(double x) { return (int) Math.Round(x / getHorizontalExpansion()); }

        /// <summary>
        /// The vertical image pixel coordinate relative to the displayed image.
        /// </summary>
        /// <param name="y">The vertical coordinate relative to the original chart image.</param>
        /// <returns>The vertical coordinate relative to the displayed image.</returns>
        private int getDisplayY(double y) { return (int) Math.Round(y / getVerticalExpansion()); }

        /// <summary>
        /// Adjust a horizontal distance from the original chart image to the displayed image.
        /// </summary>
        /// <param name="x">The width relative to the original chart image.</param>
        /// <returns>The width relative to the displayed image.</returns>
        private int adjustDisplayX(double x) { return getDisplayX(x); }

        /// <summary>
        /// Adjust a vertical distance from the original chart image to the displayed image.
        /// </summary>
        /// <param name="y">The height relative to the original chart image.</param>
        /// <returns>The height relative to the displayed image.</returns>
        private int adjustDisplayY(double y) { return getDisplayY(y); }

        /// <summary>
        /// Occurs when the mouse enters a hot sport.
        /// </summary>
        [Category("Mouse"), Description("Occurs when the mouse enters a hot spot.")]
        public event WinHotSpotEventHandler MouseEnterHotSpot;
        protected virtual void OnMouseEnterHotSpot(WinHotSpotEventArgs e)
        {
            string title = e["title"];
            // Records that a hot spot title replaced the default tool tip, so that leaving the hot
            // spot restores it.
            showToolTip = (title != null) && (title != "");
            if (showToolTip)
                ShowToolTip(title);
            string path = e["path"];
            // A path starting with '~' still raises the events, but it does not switch the cursor
            // to HotSpotCursor.
            showHotSpot = (path != null) && (path != "") && (path[0] != '~');
            if (MouseEnterHotSpot != null)
                MouseEnterHotSpot(this, e);
        }

        /// <summary>
        /// Occurs when the mouse moves on a hot spot.
        /// </summary>
        [Category("Mouse"), Description("Occurs when the mouse moves on a hot spot.")]
        public event WinHotSpotEventHandler MouseMoveHotSpot;
        protected virtual void OnMouseMoveHotSpot(WinHotSpotEventArgs e)
        {
            if (MouseMoveHotSpot != null)
                MouseMoveHotSpot(this, e);
            updateDynamicToolTipPosition();
        }

        /// <summary>
        /// Occurs when the mouse remains stationary inside a hot sport for an amount of time.
        /// </summary>
        [Category("Mouse"), Description("Occurs when the mouse remains stationary inside a hot sport for an amount of time.")]
        public event WinHotSpotEventHandler MouseHoverHotSpot;
        protected virtual void OnMouseHoverHotSpot(WinHotSpotEventArgs e)
        {
            if (MouseHoverHotSpot != null)
                MouseHoverHotSpot(this, e);
        }

        /// <summary>
        /// Occurs when the mouse leaves a hot sport.
        /// </summary>
        [Category("Mouse"), Description("Occurs when the mouse leaves a hot spot.")]
        public event WinHotSpotEventHandler MouseLeaveHotSpot;
        protected virtual void OnMouseLeaveHotSpot(WinHotSpotEventArgs e)
        {
            // The default tool tip is restored only if this hot spot showed its own title.
            if (showToolTip)
            {
                ShowToolTip(getDefaultToolTip());
                showToolTip = false;
            }
            showHotSpot = false;
            if (MouseLeaveHotSpot != null)
                MouseLeaveHotSpot(this, e);
        }

        /// <summary>
        /// Occurs when a mouse button is released on a hot spot.
        /// </summary>
        [Category("Mouse"), Description("Occurs when a mouse button is released on a hot spot.")]
        public event WinHotSpotEventHandler MouseUpHotSpot;
        /// <summary>
        /// A virtual function that can be overwritten to receive notifications when the mouse button is released
        /// on a hot spot.
        /// </summary>
        /// <param name="e">The event object that contains event parameters.</param>
        protected virtual void OnMouseUpHotSpot(WinHotSpotEventArgs e)
        {
            if (MouseUpHotSpot != null)
                MouseUpHotSpot(this, e);
        }

        /// <summary>
        /// Occurs when a mouse button is pressed on a hot spot.
        /// </summary>
        [Category("Mouse"), Description("Occurs when a mouse button is pressed on a hot spot.")]
        public event WinHotSpotEventHandler MouseDownHotSpot;
        /// <summary>
        /// A virtual function that can be overwritten to receive notifications when the mouse button is pressed
        /// on a hot spot.
        /// </summary>
        /// <param name="e">The event object that contains event parameters.</param>
        protected virtual void OnMouseDownHotSpot(WinHotSpotEventArgs e)
        {
            if (MouseDownHotSpot != null)
                MouseDownHotSpot(this, e);
        }

        /// <summary>
        /// Occurs when a hot spot is clicked.
        /// </summary>
        [Category("Action"), Description("Occurs when a hot spot is clicked.")]
        public event WinHotSpotEventHandler ClickHotSpot;
        /// <summary>
        /// A virtual function that can be overwritten to receive notifications when a hot spot is clicked.
        /// </summary>
        /// <param name="e">The event object that contains event parameters including which button is clicked
        /// and the mouse click position.</param>
        protected virtual void OnClickHotSpot(WinHotSpotEventArgs e)
        {
            if (ClickHotSpot != null)
                ClickHotSpot(this, e);
        }

        /// <summary>
        /// Occurs when a hot spot is double-clicked.
        /// </summary>
        [Category("Action"), Description("Occurs when a hot spot is double-clicked.")]
        public event WinHotSpotEventHandler DoubleClickHotSpot;
        /// <summary>
        /// A virtual function that can be overwritten to receive notifications when a hot spot is
        /// double-clicked.
        /// </summary>
        /// <param name="e">The event object that contains event parameters.</param>
        protected virtual void OnDoubleClickHotSpot(WinHotSpotEventArgs e)
        {
            if (DoubleClickHotSpot != null)
                DoubleClickHotSpot(this, e);
        }

        /// <summary>
        /// The size mode of the base PictureBox.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        new public PictureBoxSizeMode SizeMode {
            get { return base.SizeMode; }
            set { base.SizeMode = value; } }

        /// <summary>
        /// The base Image of the WinChartViewer.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        new public Image Image {
            // If the WinChartViewer is in AutoSize mode, we need to resize itself when the base
            // image changes or when the Chart property changes to match the image size.
            set {
                // The size mode is synchronized before the image is assigned, so in AutoSize mode
                // the control resizes to the new image rather than the old one.
                synchronizeChartSizeMode();
                imageChangedSincePaint = true;
                base.Image = value;
                // A false value marks the image as not created by createChart, so createChart will
                // not dispose it when replacing it.
                updatedImage = false;
            }
            get { return base.Image; }
        }

        private void synchronizeChartSizeMode()
        {
            if (isAutoSize())
            {
                if (base.SizeMode != PictureBoxSizeMode.AutoSize)
                    base.SizeMode = PictureBoxSizeMode.AutoSize;
            }
            else if (ChartSizeMode == WinChartSizeMode.StretchImage)
            {
                if (base.SizeMode != PictureBoxSizeMode.StretchImage)
                    base.SizeMode = PictureBoxSizeMode.StretchImage;
            }
        }

        /// <summary>
        /// The chart to be displayed by the WinChartViewer.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BaseChart Chart {
            // Whenever the Chart property changes, we need to update the image to be displayed in
            // base Image property as well as the chart metrics and the image map.
            set {
                // The dynamic tool tip belongs to the old chart, so it is hidden before the new
                // chart is shown.
                hideDynamicToolTip();
                // The output filter sees each assigned chart before the viewer stores or renders
                // it.
                if (outImageCtrl != null)
                    outImageCtrl(value);
                viewerCore.Chart = value;
                // Inside mouse-move processing the chart is prepared now, but it is displayed only
                // when OnMouseMove finishes. Raising the counter to 2 requests that, and a pending
                // 3 is kept.
                if ((Chart != null) && (chartRequestCounter != 0))
                    Chart.makeChart3();

                if (chartRequestCounter == 0)
                    updatePresentation();
                else if (chartRequestCounter < 2)
                    chartRequestCounter = 2;
            }
            get { return viewerCore.Chart; }
        }

        // Update the presentation to match the chart
        private void updatePresentation()
        {
            // A null chart leaves the current image and metrics in place; createChart is never
            // reached with null from here.
            if (Chart != null)
            {
                createChart(Chart);
                viewerCore.setChartMetrics(Chart);
            }
        }

        /// <summary>
        /// Controls how the chart image is to be fitted inside the Chart Viewer.
        /// </summary>
        [Category("Behavior"), Description("Controls how the chart image is to be fitted inside the chart viewer"),
        DefaultValue(WinChartSizeMode.AutoSize)]
        public WinChartSizeMode ChartSizeMode
        {
            set { chartSizeMode = value; }
            get { return chartSizeMode; }
        }

        private bool isAutoSize() { return ChartSizeMode == WinChartSizeMode.AutoSize; }

        /// <summary>
        /// Get the image map for the chart image currently in the WinChartViewer.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ImageMap
        {
            // Whenever the ImageMap property changes, we need to update the hot spot info, and also generate
            // mouse leave event if the mouse happens to be on a hot spot.
            set {
                hideDynamicToolTip();

                viewerCore.ImageMap = value;
                // When the image map changes under a stationary pointer, hot spot enter, leave and
                // move events are raised again at the current position, as if the mouse had moved.
                // An empty map or a pointer off the chart skips this.
                if ((!Internal.ChartMath.isNullOrEmpty(value)) && IsMouseOnChart)
                {
                    Hashtable newHotSpot = GetHotSpot(DisplayMouseX, DisplayMouseY);
                    if (newHotSpot != null)
                    {
                        WinHotSpotEventArgs newEventArgs = new WinHotSpotEventArgs(
                            new MouseEventArgs(MouseButtons.None, 0, DisplayMouseX, DisplayMouseY, 0), newHotSpot);
                        // The same enter, leave and move order as in OnMouseMove is used.
                        // Hashtable != compares references, so any new table counts as a new hot
                        // spot.
                        if (lastHotSpotEventArgs == null)
                            OnMouseEnterHotSpot(newEventArgs);
                        else if (lastHotSpotEventArgs.AttrValues != newHotSpot)
                        {
                            OnMouseLeaveHotSpot(lastHotSpotEventArgs);
                            OnMouseEnterHotSpot(newEventArgs);
                        }
                        OnMouseMoveHotSpot(newEventArgs);
                        lastHotSpotEventArgs = newEventArgs;
                    } else if (lastHotSpotEventArgs != null)
                    {
                        OnMouseLeaveHotSpot(lastHotSpotEventArgs);
                        lastHotSpotEventArgs = null;
                    }
                }
            }
            get { return viewerCore.ImageMap; }
        }

        /// <summary>
        /// The default tool tip that is associated with the WinChartViewer.
        /// </summary>
        [Category("Tool Tip"), DefaultValue(null),
        Description("The default tool tip for the chart.")]
        public string DefaultToolTip
        {
            get { return defaultToolTip; }
            set { defaultToolTip = value; }
        }

        /// <summary>
        /// The CDML tool tip prefix is related to the format of the dynamic CDML tool tip.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string CDMLToolTipPrefix { get { return viewerCore.CDMLToolTipPrefix; }
            set { viewerCore.CDMLToolTipPrefix = value; } }

        /// <summary>
        /// Sets the values of AutoPopDelay, InitialDelay and ReshowDelay to the appropriate values.
        /// </summary>
        [Category("Tool Tip"), DefaultValue(500), RefreshProperties(RefreshProperties.Repaint),
        Description("Sets the values of AutoPopDelay, InitialDelay and ReshowDelay to the appropriate values.")]
        public int AutomaticDelay {
            set { toolTip.AutomaticDelay = value;
                // Assigning AutomaticDelay changes the three delays inside the ToolTip. Reading
                // them back through these properties keeps the designer in step with them.
                AutoPopDelay = toolTip.AutoPopDelay;
                InitialDelay = toolTip.InitialDelay;
                ReshowDelay = toolTip.ReshowDelay; }
            get { return this.toolTip.AutomaticDelay; } }

        /// <summary>
        /// Determines the length of time the ToolTip window remains visible if the pointer is stationary
        /// inside a ToolTip region.
        /// </summary>
        [Category("Tool Tip"), Description(
        "Determines the length of time the tool tip window remains visible if the pointer is stationary"
            + " inside a tool tip region."),
        RefreshProperties(RefreshProperties.Repaint)]
        public int AutoPopDelay {
            set { toolTip.AutoPopDelay = value; }
            get { return this.toolTip.AutoPopDelay; } }

        /// <summary>
        /// This method is a System.ComponentModel requirement.
        /// </summary>
        public bool ShouldSerializeAutoPopDelay()
        {
            // Returns false when the three delays equal what AutomaticDelay derives from itself:
            // AutoPopDelay ×10, InitialDelay ×1, ReshowDelay ÷5. For example, 500 gives 5000, 500
            // and 100. Such values are not serialized because AutomaticDelay reproduces them.
            return !((this.toolTip.AutoPopDelay == (this.toolTip.AutomaticDelay * 10)) &&
                     (this.toolTip.InitialDelay == this.toolTip.AutomaticDelay) &&
                     (this.toolTip.ReshowDelay == (this.toolTip.AutomaticDelay / 5)));
        }

        /// <summary>
        /// Determines the length of time the pointer must remain stationary within a ToolTip region before
        /// the ToolTip window appears.
        /// </summary>
        [Category("Tool Tip"), Description(
        "Determines the length of time the pointer must remain stationary with a tool tip region before"
            + " the tool tip window appears."),
        RefreshProperties(RefreshProperties.Repaint)]
        public int InitialDelay {
            set { toolTip.InitialDelay = value; }
            get { return this.toolTip.InitialDelay; } }

        /// <summary>
        /// This method is a System.ComponentModel requirement.
        /// </summary>
        public bool ShouldSerializeInitialDelay()
        {
            return ShouldSerializeAutoPopDelay();
        }

        /// <summary>
        /// Determines the length of time it takes for subsequent ToolTip windows to appear as the pointer
        /// moves from one ToolTip region to another.
        /// </summary>
        [Category("Tool Tip"), Description(
        "Determines the length of time it takes for subsequent tool tip windows to appear as the pointer"
            + " moves from one tool tip region to another."),
        RefreshProperties(RefreshProperties.Repaint)]
        public int ReshowDelay {
            set { toolTip.ReshowDelay = value; }
            get { return this.toolTip.ReshowDelay; } }

        /// <summary>
        /// This method is a System.ComponentModel requirement.
        /// </summary>
        public bool ShouldSerializeReshowDelay()
        {
            return ShouldSerializeAutoPopDelay();
        }

        /// <summary>
        /// Gets the hot spot information at a given pixel position on the WinChartViewer.
        /// </summary>
        /// <param name="x">The horizontal pixel position.</param>
        /// <param name="y">The vertical pixel position.</param>
        public Hashtable GetHotSpot(int x, int y)
        {
            return viewerCore.getHotSpot(getCoordX(x), getCoordY(y));
        }

        /// <summary>
        /// Show a tool tip.
        /// </summary>
        /// <param name="text">The tool tip text. If it starts with "<*", the tool tip text is treated as
        /// advanced formatted text. If it is empty or null, the tool tip is suppressed.</param>
        public void ShowToolTip(string text)
        {
            // The standard tool tip is cleared first, so at most one of the two tool tip kinds is
            // showing at a time.
            toolTip.SetToolTip(this, null);
            // Null and empty text also take the dynamic path, so in that case the standard tool
            // tip stays cleared.
            if (Internal.ChartMath.isNullOrEmpty(text) || text.StartsWith("<*"))
                // Need to render enhanced tool tip
                showDynamicToolTip(text);
            else
            {
                // Plain text hides any dynamic tool tip before the standard one is set.
                showDynamicToolTip((DrawArea) null);
                toolTip.SetToolTip(this, text);
            }
        }
        /// <summary>
        /// Show a tool tip using advanced formatted text.
        /// </summary>
        /// <param name="d">The advanced formatted text to be used in the tool tip. If it is null, the tool
        /// tip is suppressed.</param>
        public void ShowToolTip(DrawArea d)
        {
            toolTip.SetToolTip(this, null);
            // Allow advanced formatted text
            showDynamicToolTip(d);
        }
        /// <summary>
        /// Get the dynamic tool tip, creating the dynamic tool tip if it does not exist.
        /// </summary>
        private System.Windows.Forms.Label getDynamicToolTip()
        {
            // The label is created lazily and added as a child of this control, so its Location is
            // in this control's client coordinates.
            if (dynamicToolTip == null)
            {
                dynamicToolTip = new System.Windows.Forms.Label();
                dynamicToolTip.Visible = false;
                dynamicToolTip.Size = new Size(5, 5);
                dynamicToolTip.Padding = new Padding(2);
                dynamicToolTip.BackColor = Color.Transparent;
                Controls.Add(dynamicToolTip);
            }
            return dynamicToolTip;
        }

        //
        // Gets the hot spot's offsets
        //
        private int[] getHotSpotOffset(Cursor c)
        {
            // {0, 18} is the fallback offset pair for a null or empty cursor. Index 0 is used when
            // the tool tip goes above the pointer, index 1 when it goes below.
            int[] result = new int[] { 0, 18 };
            if ((null == c) || c.Size.IsEmpty) return result;
            // Each cursor is rendered into a bitmap at the screen's dpi only once, and the offsets
            // are cached per cursor instance. Cursors from createCursor are placed in the cache
            // beforehand, so they are never rendered.
            if (!cursorAdjustments.ContainsKey(c))
            {
                Bitmap b = new Bitmap(c.Size.Width, c.Size.Height);
                try
                {
                    using (Graphics g = CreateGraphics()) { b.SetResolution(g.DpiX, g.DpiY); }
                    using (Graphics g = Graphics.FromImage(b)) { c.DrawStretched(g, new Rectangle(0, 0, c.Size.Width, c.Size.Height)); }
                    cursorAdjustments[c] = viewerCore.getToolTipOffsets(b, result);
                }
                finally
                {
                    // The bitmap is only needed to measure the offsets, so it is disposed even if
                    // measuring throws.
                    if (b != null) b.Dispose();
                }
            }
            return cursorAdjustments[c];
        }

        private void updateDynamicToolTipPosition()
        {
            System.Windows.Forms.Label dynamicToolTip = this.dynamicToolTip;
            // Only a visible label that has an image is moved. Moves with the tool tip hidden cost
            // nothing.
            if ((null != dynamicToolTip) && dynamicToolTip.Visible && (null != dynamicToolTip.Image))
            {
                Point loc = PointToClient(Cursor.Position);
                // Keeps the tool tip's right edge inside the control. Example: a control 300 px
                // wide and an 80 px image give X within 0 to 220.
                loc.X = Internal.ChartMath.clamp(0, loc.X, Width - dynamicToolTip.Image.Width);
                int[] offset = getHotSpotOffset(this.Cursor);
                Point hotSpot = this.Cursor.HotSpot;
                // The tool tip goes below the cursor unless it would overflow the bottom edge, in
                // which case it goes above it. Both positions are clamped so the tool tip stays
                // inside the control vertically.
                if (loc.Y + offset[1] - hotSpot.Y + dynamicToolTip.Image.Height > this.Height)
                    loc.Y = Math.Max(0, loc.Y - dynamicToolTip.Image.Height + offset[0] -
                        hotSpot.Y - 2);
                else
                    loc.Y = Math.Min(this.Height - dynamicToolTip.Image.Height, loc.Y + offset[1] -
                        hotSpot.Y + 2);
                // The label's padding is subtracted, so the image itself, not the label's border,
                // lands at the computed point.
                loc.X = loc.X - dynamicToolTip.Padding.Left;
                loc.Y = loc.Y - dynamicToolTip.Padding.Top;
                // Location is assigned only when it differs, which avoids moving the label on
                // every hot spot move.
                if (!dynamicToolTip.Location.Equals(loc))
                    dynamicToolTip.Location = loc;
            }
        }

        /// <summary>
        /// Show a pop-up enhanced tool tip window (dynamic tool tip) at the current mouse cursor.
        /// </summary>
        /// <param name="text">The enhanced tool tip text. If it is empty or null, the tool tip is
        /// suppressed.</param>
        private void showDynamicToolTip(string text)
        {
            showDynamicToolTip(viewerCore.renderEnhancedToolTip(text));
        }
        /// <summary>
        /// Show a pop-up enhanced tool tip window (dynamic tool tip) at the current mouse cursor using advanced
        /// formatted text.
        /// </summary>
        /// <param name="d">The advanced formatted text to be used in the tool tip. If it is null, the tool
        /// tip is suppressed.</param>
        private void showDynamicToolTip(DrawArea d)
        {
            if (d == null)
            {
                hideDynamicToolTip();
                return;
            }
            if (getDPI() != 96) d.setOutputOptions("dpi=" + getDPI().ToString());
            Image img = d.outImage();
            System.Windows.Forms.Label dynamicToolTip = this.getDynamicToolTip();
            dynamicToolTip.BackColor = Color.Transparent;
            // The label is sized to the rendered image plus its 2 px padding on each side.
            dynamicToolTip.Width = dynamicToolTip.Padding.Left + dynamicToolTip.Padding.Right + img.Width;
            dynamicToolTip.Height = dynamicToolTip.Padding.Top + dynamicToolTip.Padding.Bottom + img.Height;
            // The new image is assigned before the old one is disposed, so the label never shows a
            // disposed image.
            Image oldImg = dynamicToolTip.Image;
            dynamicToolTip.Image = img;
            if (oldImg != null)
                oldImg.Dispose();
            dynamicToolTip.Visible = true;
            updateDynamicToolTipPosition();
        }

        /// <summary>
        /// Hide the dynamic tool tip.
        /// </summary>
        private void hideDynamicToolTip()
        {
            if ((dynamicToolTip != null) && dynamicToolTip.Visible)
                dynamicToolTip.Visible = false;
        }

        /// <summary>
        /// Show the image map on the display. This is mainly useful for debugging.
        /// </summary>
        /// <param name="color">The color used to draw the image map.</param>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public void ShowImageMap(int color) { imageMapHandler = color; }

        /// <summary>
        /// Redraw the chart image and update the display.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public void redrawDisplay()
        {
            if (Chart != null)
                Chart.getDrawArea().invalidate();
            updateDisplay();
        }

        /// <summary>
        /// Sets a handler that receives each chart assigned to the Chart property before it is displayed.
        /// </summary>
        /// <param name="outputCtrl">The handler to receive the chart.</param>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public void setOutputFilter(Action<BaseChart> outputCtrl)
        {
            outImageCtrl = outputCtrl;
        }


        /// <summary>
        /// Put components.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.toolTip = new ToolTip(this.components);
            this.viewPortTimer = new Timer(this.components);
            this.status = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // viewPortTimer
            // 
            this.viewPortTimer.Tick += new System.EventHandler(this.viewPortTimer_Tick);
            // 
            // label
            // 
            status.BackColor = System.Drawing.Color.Transparent;
            status.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold,
                System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            status.Location = new System.Drawing.Point(445, 16);
            status.Name = "label";
            status.Size = new System.Drawing.Size(100, 23);
            status.TabIndex = 0;
            status.Text = "ChartDirector Chart Viewer";
            status.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Create a ChartViewer default instance.
        /// </summary>
        public WinChartViewer() : base()
        {
            // The tool tip and the timer are owned by the components container, which Dispose
            // releases. The status label is a child control and goes with the control.
            InitializeComponent();
            // By default, the WinChartViewer is a PictureBox with StretchImage SizeMode
            SizeMode = PictureBoxSizeMode.StretchImage;
            this.Width = 300;
            this.Height = 200;
            Controls.Add(status);
            synchronizeSize();
            // Forces handle creation now, so CreateGraphics and PointToClient can be used before
            // the viewer is first shown.
            this.CreateControl();
        }

        ///<summary>
        ///Release resources used by WinChartViewer.
        ///</summary>
        ///<param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The components container is released only for an explicit dispose; during
            // finalization it is left alone.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// This event handler is necessary update the tooltips (which may contain dynamic layer content) and the
        /// mouse cursor shapes during mouse move on the control.
        /// </summary>
        /// <param name="e">Mouse event for the control.</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            MouseEventArgs oldEvent = mouseMoveEvent;
            // A repeat of the previous event (same position, button, clicks and delta) is ignored.
            // mouseMoveEvent is cleared in OnMouseLeave, so the first move after re-entry is
            // always processed.
            if ((oldEvent != null) && (oldEvent.X == e.X) && (oldEvent.Y == e.Y) && (oldEvent.Button == e.Button) &&
                (oldEvent.Clicks == e.Clicks) && (oldEvent.Delta == e.Delta))
                //
                // Duplicated MouseMove events are ignored for performance reasons.
                //
                return;
            mouseMoveEvent = e;

            // A nonzero counter marks mouse-move processing. Chart assignments and updateDisplay
            // calls made by handlers in this pass raise the counter instead of redrawing: 2
            // requests updatePresentation, 3 also requests an immediate Update(). This way several
            // requests in one move cost one redraw.
            chartRequestCounter = 1;
            bool wasInChartPlotArea = isPtInPlotArea;
            // While a button is held, the pointer counts as in the plot area even outside it, so a
            // drag keeps being tracked when it leaves the plot.
            isPtInPlotArea = isMouseDown || isMonitoredArea(e.X, e.Y);
            if (isPtInPlotArea)
            {
                updateForMouseMove(e);
                if (isMouseDown)
                    draggingTo(e);
            }
            else if (wasInChartPlotArea)
                updateForMouseLeave(e);
            OnMouseMoveChart(e);
            // The coalesced redraw happens here, after all move handlers have run, so the hot spot
            // lookup below uses the new image map.
            if (chartRequestCounter > 1)
                updatePresentation();
            if (chartRequestCounter > 2)
                Update();
            // Reset to 0 so that Chart and updateDisplay calls outside mouse moves take effect at
            // once again.
            chartRequestCounter = 0;

            // Notify the view port change deferred by mouse wheel zooming
            if (needCountViewportChange)
            {
                // Wheel zooming updates only the chart and defers the image map to the next mouse
                // move. During a drag the deferred request is dropped, because the drag ends with
                // its own update.
                needCountViewportChange = false;
                if (!isMouseDown)
                    updateViewPort(false, true);
            }

            // A move between two hot spots raises leave on the old one before enter on the new
            // one. Hashtable != compares references, so a new table from a rebuilt image map
            // counts as a different hot spot even if its content is the same.
            Hashtable hotSpot = GetHotSpot(e.X, e.Y);
            if (hotSpot == null)
            {
                if (lastHotSpotEventArgs != null)
                {
                    OnMouseLeaveHotSpot(lastHotSpotEventArgs);
                    lastHotSpotEventArgs = null;
                }
            }
            else
            {
                WinHotSpotEventArgs newEventArgs = new WinHotSpotEventArgs(e, hotSpot);
                if (lastHotSpotEventArgs == null)
                    OnMouseEnterHotSpot(newEventArgs);
                else if (lastHotSpotEventArgs.AttrValues != hotSpot)
                {
                    OnMouseLeaveHotSpot(lastHotSpotEventArgs);
                    OnMouseEnterHotSpot(newEventArgs);
                }
                OnMouseMoveHotSpot(newEventArgs);
                lastHotSpotEventArgs = newEventArgs;
            }

            //
            // Update Cursor
            //
            base.Cursor = getMouseCursor(e);
        }

        /// <summary>
        /// Returns true if the control is currently processing a MouseMove event.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsInMouseMoveEvent { get { return chartRequestCounter != 0; } }

        /// <summary>
        /// Returns true if the mouse is currently being dragged for zooming or panning operations.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsMouseDragging { get { return isMouseDown; } }

        private string getDefaultToolTip()
        {
            return DefaultToolTip;
        }

        private bool isMouseWheelZoomEnabled()
        {
            // A ratio of 1.0 (the default) or a value of 0 or less turns wheel zooming off. This
            // also turns off the automatic focus for wheel events.
            return (mouseWheelZoomRatio != 1.0) && (mouseWheelZoomRatio > 0);
        }

        /// <summary>
        /// Shows the default tool tip and, if needed, sets the focus so that mouse wheel events can be received.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            ShowToolTip(getDefaultToolTip());
            base.OnMouseEnter(e);
            FocusForWheel(this);
        }

        /// <summary>
        /// This event handler is necessary to update the tool tips as they may contain dynamic layer contents.
        /// </summary>
        /// <param name="e">Data for the event.</param>
        protected override void OnMouseLeave(EventArgs e)
        {
            mouseLeaveAction("mouseleave");
            mouseMoveEvent = null;
            if (lastHotSpotEventArgs != null)
            {
                OnMouseLeaveHotSpot(lastHotSpotEventArgs);
                lastHotSpotEventArgs = null;
            }
            if (isPtInPlotArea)
            {
                isPtInPlotArea = false;
                updateForMouseLeave(e);
            }
            OnMouseLeaveChart(e);
            base.OnMouseLeave(e);
            RestoreActiveControl();
        }
        private Control prevActiveControl;
        private bool setActiveControl;
        internal void FocusForWheel(Control ctl)
        {
            // The focus is taken only when the wheel would zoom. The active control is saved
            // first, so RestoreActiveControl can give the focus back when the mouse leaves.
            if (mouseWheelAutoFocus && isMouseWheelZoomEnabled())
            {
                Form f = this.FindForm();
                if (f != null)
                {
                    prevActiveControl = f.ActiveControl;
                    setActiveControl = true;
                }
                ctl.Focus();
            }
        }
        internal void RestoreActiveControl()
        {
            // The focus is restored only if FocusForWheel found a form and saved its active
            // control. The flag is cleared first, so the focus is restored once per entry.
            if (setActiveControl)
            {
                setActiveControl = false;
                Form f = this.FindForm();
                if (f != null)
                {
                    f.ActiveControl = prevActiveControl;
                }
            }
        }
        /// <summary>
        /// This event handler is required to raise the MouseHoverHotSpot event.
        /// </summary>
        /// <param name="e">Data for the event.</param>
        protected override void OnMouseHover(EventArgs e)
        {
            base.OnMouseHover(e);
            // Hover is raised for the hot spot recorded at the last mouse move, if there is one.
            if (lastHotSpotEventArgs != null)
                OnMouseHoverHotSpot(lastHotSpotEventArgs);
        }


        /// <summary>
        /// Raises the MouseUpHotSpot event if the mouse is released on a hot spot, and completes mouse dragging.
        /// </summary>
        /// <param name="e">Data for the event.</param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // MouseUpHotSpot is raised before the drag ends, so its handlers see the view port as
            // it was before any zoom or scroll on release.
            Hashtable hotSpot = GetHotSpot(e.X, e.Y);
            if (hotSpot != null)
                OnMouseUpHotSpot(new WinHotSpotEventArgs(e, hotSpot));
            if (isMouseDown)
            {
                isMouseDown = false;
                draggedTo(e);
            }
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Starts mouse dragging if the mouse is pressed in the plot area, and check if a mouse down on a hot spot
        /// occurs.
        /// </summary>
        /// <param name="e">Data for the event.</param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Dragging starts only inside the monitored plot area, but MouseDownHotSpot is raised
            // for any hot spot.
            if (isMonitoredArea(e.X, e.Y))
            {
                isMouseDown = true;
                draggingStartsAt(e);
            }
            Hashtable hotSpot = GetHotSpot(e.X, e.Y);
            if (hotSpot != null)
            {
                clickHotSpotEventArgs = new WinHotSpotEventArgs(e, hotSpot);
                OnMouseDownHotSpot(clickHotSpotEventArgs);
            }
            else
                clickHotSpotEventArgs = null;
        }

        /// <summary>
        /// For mouse operations on a hot spot, this event handler will check if a mouse click on a hot spot
        /// occurs, and dispatch the event to event handler.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if ((clickHotSpotEventArgs != null) && !isMouseDragScrolling)
                OnClickHotSpot(clickHotSpotEventArgs);
        }

        /// <summary>
        /// For mouse operations on a hot spot, this event handler will check if a mouse double-click on a hot
        /// spot occurs, and dispatch the event to the interested object.
        /// </summary>
        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            if (clickHotSpotEventArgs != null)
                OnDoubleClickHotSpot(clickHotSpotEventArgs);
        }

        /// <summary>
        /// This event handler is necessary for the mouse wheel operation.
        /// </summary>
        /// <param name="e">Data for the event.</param>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (IsMouseOnPlotArea)
                zoomAt(e, ChartMouseX, ChartMouseY);
        }

        /// <summary>
        /// Perform zoom at a user specified center point.
        /// </summary>
        /// <param name="e">The mouse event.</param>
        /// <param name="x">The x coordinate of the center of the zoom.</param>
        /// <param name="y">The y coordinate of the center of the zoom.</param>
        private void zoomAt(MouseEventArgs e, double x, double y)
        {
            if (isMouseWheelZoomEnabled())
            {
                // Marking a HandledMouseEventArgs as handled keeps the wheel event from also
                // reaching the parent, for example to scroll a container.
                HandledMouseEventArgs h = e as HandledMouseEventArgs;
                if (h != null) h.Handled = true;
                // A forward wheel (positive Delta) uses the inverse ratio. With a ratio of 0.8,
                // forward passes 1.25 and backward passes 0.8.
                if (viewerCore.zoomAround(x, y, e.Delta > 0 ? 1 / mouseWheelZoomRatio : mouseWheelZoomRatio))
                {
                    updateViewPort(true, false);
                    // Only the chart is updated now. The image map update is deferred to the next
                    // mouse move, so repeated wheel steps do not rebuild it each time.
                    needCountViewportChange = true;
                }
            }
        }

        /// <summary>
        /// Perform zoom at the center of the plot area.
        /// </summary>
        /// <param name="e">The mouse event.</param>
        internal void ZoomAtPlotCenter(MouseEventArgs e)
        {
            zoomAt(e, plotAreaLeft + plotAreaWidth / 2.0, plotAreaTop + plotAreaHeight / 2.0);
        }

        /// <summary>
        /// Handles when the control is resized or the layout changed so that we can synchronize the WinChartViewer
        /// to behave the way it is suppose to.
        /// </summary>
        /// <param name="e">Data for the event.</param>
        protected override void OnLayout(LayoutEventArgs e)
        {
            synchronizeSize();
            base.OnLayout(e);
        }

        /// <summary>
        /// Synchronizes the rendering before calling the base OnPaint method.
        /// </summary>
        /// <param name="e">Data for the Paint event.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Cleared on every paint, so updateViewPort and the timer know whether a changed image
            // is still waiting to be painted.
            imageChangedSincePaint = false;
            if ((Site != null) && (Site.DesignMode))
            {
                // In design mode, we ensure it is in StretchImage mode.
                synchronizeSize();
                SizeMode = PictureBoxSizeMode.StretchImage;
                // The placeholder image is loaded only in the designer and only when no image is
                // set.
                if (base.Image == null)
                {
                    Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream(
                        "ChartDirector.chartviewerbg.gif");
                    if (s != null)
                    {
                        base.Image = Image.FromStream(s);
                        s.Close();
                    }
                }
            }
            else
                synchronizeChartSizeMode();
            base.OnPaint(e);
        }

        private void synchronizeSize()
        {
            // Show the "ChartDirector..." label only in design mode
            status.Visible = ((Site != null) && Site.DesignMode);
            // The label covers the whole viewer in design mode and is hidden at run time.
            if (status.Visible)
            {
                // Ensure the label displayed in the chart viewer fills up the whole chart viewer.
                status.Width = this.Width;
                status.Height = this.Height;
                status.Left = 0;
                status.Top = 0;
            }
        }
        /// <summary>
        /// The default cursor to be used when the mouse is on the viewer. By default, it is equal to
        /// Cursors.Default.
        /// </summary>
        [Category("Appearance"), DefaultValue(typeof(Cursor), "Default"),
        Description("The default cursor that appears when the mouse moves over the control.")]
        public override Cursor Cursor
        {
            // Also saved in stdCursor because base.Cursor is overwritten on every mouse move by
            // getMouseCursor, which falls back to this value.
            set { base.Cursor = stdCursor = value; }
            get { return base.Cursor; }
        }

        /// <summary>
        /// The cursor to be displayed when the mouse is on a click-able hot spot. By default, it is equal
        /// to Cursors.Default.
        /// </summary>
        [Category("Appearance"), DefaultValue(typeof(Cursor), "Default"),
        Description("The cursor that appears when the mouse moves over a clickable hot spot.")]
        public Cursor HotSpotCursor
        {
            set { this.tempCursor = value; }
            get { return this.tempCursor; }
        }

        /// <summary>
        /// The cursor that appears when the mouse is in ZoomIn mode.
        /// </summary>
        [Category("Zoom and Scroll"), DefaultValue(null), Description(
        "The cursor that appears when the mouse can click to zoom in.")]
        public Cursor ZoomInCursor
        {
            set { zoomInCursor = value; }
            get { return zoomInCursor; }
        }

        /// <summary>
        /// The cursor that appears when the mouse is in ZoomOut mode.
        /// </summary>
        [Category("Zoom and Scroll"), DefaultValue(null), Description(
        "The cursor that appears when the mouse can click to zoom out.")]
        public Cursor ZoomOutCursor
        {
            set { zoomOutCursor = value; }
            get { return zoomOutCursor; }
        }

        /// <summary>
        /// The cursor that appears when the mouse is in zoom mode, but the zoom limit has been reached.
        /// </summary>
        [Category("Zoom and Scroll"), DefaultValue(null), Description(
        "The cursor that appears when the mouse is in zoom in/out mode, but the zoom in/out limit has been reached.")]
        public Cursor NoZoomCursor
        {
            set { noZoomCursor = value; }
            get { return noZoomCursor; }
        }

        /// <summary>
        /// The cursor that appears when the mouse is in scrollng mode.
        /// </summary>
        [Category("Zoom and Scroll"), DefaultValue(null), Description(
        "The cursor that appears when the mouse can drag to scroll.")]
        public Cursor ScrollCursor
        {
            set { scrollCursor = value; }
            get { return scrollCursor; }
        }

        private Cursor createCursor(string cursor_path, int hot_x, int hot_y)
        {
            // A missing resource yields null, and createDefaultCursor then keeps a null cursor.
            using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("ChartDirector." + cursor_path))
            {
                if (s == null)
                    return null;
                Cursor result = new Cursor(s);
                s.Close();
                // The cursor's hot spot offsets are stored in the cache here, so getHotSpotOffset
                // never renders these cursors.
                if (null != result) cursorAdjustments[result] = new int[] { hot_x, hot_y };
                return result;
            }
        }

        private Cursor createDefaultCursor(ref Cursor cursor, string name)
        {
            // A default cursor is created only when none is set, or when Cursors.Default is set.
            // The result is written back through ref, so the resource is loaded once per cursor
            // slot.
            if ((null == cursor) || (Cursors.Default == cursor))
            {
                //DPI-unaware applications and PerMonitor applications are scaled.
                //We can detect DPI awareness and react accordingly:
                double dpi = getDPI();
                // dpiAwareness is 0 while unknown, 1 for PerMonitorV2 and -1 for any other
                // setting. It is looked up only when the dpi is not 96, and it stays 0 when the
                // configuration section is missing, so then the lookup is repeated on later calls.
                if ((dpi != 96.0) && (dpiAwareness == 0))
                {
                    System.Configuration.Configuration currentAssemblyConfig = ConfigurationManager.OpenExeConfiguration(
                        System.Configuration.ConfigurationUserLevel.None);
                    if (currentAssemblyConfig != null)
                    {
                        System.Configuration.AppSettingsSection winFormsConfigSection =
                            currentAssemblyConfig.GetSection("System.Windows.Forms.ApplicationConfigurationSection")
                            as System.Configuration.AppSettingsSection;
                        if (winFormsConfigSection != null)
                            dpiAwareness = "PerMonitorV2" == winFormsConfigSection.Settings["DpiAwareness"]?.Value ? 1 : -1;
                    }
                }
                // A PerMonitorV2 app gets the base cursor with its hot spot scaled by dpi/96, with
                // y rounded up. At 144 dpi this gives x = (int)12 = 12 and y = (int)(40.5 +
                // 0.9999999) = 41. Other apps get a pre-scaled cursor chosen by the thresholds 192
                // and 144.
                if (dpiAwareness == 1)
                {
                    //PerMonitor
                    cursor = createCursor(name + ".cur", (int)(8 * dpi / 96), (int)(27 * dpi / 96 + 0.9999999));
                }
                else if (dpi >= 192)
                {
                    cursor = createCursor(name + "_200.cur", 0, 31);
                }
                else if (dpi >= 144)
                {
                    cursor = createCursor(name + "_150.cur", 6, 31);
                }
                else
                {
                    cursor = createCursor(name + ".cur", 8, 27);
                }
            }
            return cursor;
        }

        private Cursor getMouseCursor(MouseEventArgs e)
        {
            // On Windows, we use various cursors to reflect status
            if (isMouseDragScrolling)
            {
                // Mouse drag-scrolling
                if ((scrollCursor != null) && (scrollCursor != Cursors.Default))
                    return scrollCursor;
                // A ScrollCursor that is unset or equal to Cursors.Default falls back to the
                // system move cursor for the scroll direction.
                switch (ScrollDirection)
                {
                    case WinChartDirection.Horizontal: return Cursors.NoMoveHoriz;
                    case WinChartDirection.Vertical: return Cursors.NoMoveVert;
                    default: return Cursors.NoMove2D;
                }
            }
            // Cursor priority: drag scrolling first, then the zoom cursors inside the plot area,
            // then the hot spot cursor, then the standard cursor.
            if (isPtInPlotArea)
                switch (currentMouseUsage)
                {
                    case WinChartMouseUsage.ZoomIn:
                        if (canZoomOrScrollIn())
                            return createDefaultCursor(ref zoomInCursor, "zoomin");
                        else
                            return createDefaultCursor(ref noZoomCursor, "nozoom");
                    case WinChartMouseUsage.ZoomOut:
                        if (canZoomOrScrollOut())
                            return createDefaultCursor(ref zoomOutCursor, "zoomout");
                        else
                            return createDefaultCursor(ref noZoomCursor, "nozoom");
                    default:
                        break;
                }
            if (showHotSpot)
                return tempCursor;
            return stdCursor;
        }

        /// <summary>
        /// Gets the left edge of the plot area in pixels relative to the original chart.
        /// </summary>
        private int plotAreaLeft { get { return viewerCore.PlotAreaLeft; } }


        /// <summary>
        /// Gets the top edge of the plot area in pixels relative to the original chart.
        /// </summary>
        private int plotAreaTop { get { return viewerCore.PlotAreaTop; } }


        /// <summary>
        /// Gets the width of the plot area in pixels relative to the original chart.
        /// </summary>
        private int plotAreaWidth { get { return viewerCore.PlotAreaWidth; } }

        /// <summary>
        /// Gets the height of the plot area in pixels relative to the original chart.
        /// </summary>
        private int plotAreaHeight { get { return viewerCore.PlotAreaHeight; } }


        /// <summary>
        /// Checks if a point (p, q) is inside the plot area.
        /// </summary>
        /// <param name="p">The x coordinate of the point.</param>
        /// <param name="q">The y coordinate of the point.</param>
        /// <returns>True if the point (p, q) is inside the plot area.</returns>
        private bool isMonitoredArea(int p, int q) { return viewerCore.inPlotArea(getCoordX(p), getCoordY(q)); }

        /// <summary>
        /// Set the plot area mouse detection margins.
        /// </summary>
        /// <param name="margin">The pixels margin to expand the plot area when checking if the mouse pointer is
        /// in the plot area. A positive value indicates expansion outside the plot area, while a negative
        /// margin indicates contraction inside the plot area.</param>
        public void setPlotAreaMouseMargin(int margin) {
            setPlotAreaMouseMargin2(margin, margin, margin, margin);
        }

        /// <summary>
        /// Set the plot area mouse detection margins for each edge of the plot area.
        /// </summary>
        /// <param name="leftMargin">The pixels margin to expand the left edge of the plot area.</param>
        /// <param name="rightMargin">The pixels margin to expand the right edge of the plot area.</param>
        /// <param name="topMargin">The pixels margin to expand the top edge of the plot area.</param>
        /// <param name="bottomMargin">The pixels margin to expand the bottom edge of the plot area.</param>
        public void setPlotAreaMouseMargin2(int leftMargin, int rightMargin, int topMargin, int bottomMargin) {
            viewerCore.setPlotAreaMouseMargin(leftMargin, rightMargin, topMargin, bottomMargin);
        }

        /// <summary>
        /// Set the plot area mouse detection margins.
        ///
        /// When set to a positive value, the plot area will be sensitive if the mouse is within the plot area,
        /// or within a certain margin outside the plot area. When set to a negative value, the plot area will
        /// be sensitive only if the mouse is within a certain margin inside the plot area.
        /// </summary>
        /// <param name="leftMargin">The pixels margin to expand the left edge of the plot area when checking
        /// if the mouse pointer is in the plot area. A positive value indicates expansion outside the plot
        /// area, while a negative margin indicates contraction inside the plot area.</param>
        /// <param name="rightMargin">The pixels margin to expand the right edge of the plot area when
        /// checking if the mouse pointer is in the plot area. A positive value indicates expansion outside the
        /// plot area, while a negative margin indicates contraction inside the plot area.</param>
        /// <param name="topMargin">The pixels margin to expand the top edge of the plot area when checking
        /// if the mouse pointer is in the plot area. A positive value indicates expansion outside the plot
        /// area, while a negative margin indicates contraction inside the plot area.</param>
        /// <param name="bottomMargin">The pixels margin to expand the bottom edge of the plot area when
        /// checking if the mouse pointer is in the plot area. A positive value indicates expansion outside the
        /// plot area, while a negative margin indicates contraction inside the plot area.</param>
        public void setPlotAreaMouseMargin(int leftMargin, int rightMargin, int topMargin, int bottomMargin) {
            setPlotAreaMouseMargin2(leftMargin, rightMargin, topMargin, bottomMargin);
        }


        /// <summary>
        /// The border width of the zoom / scroll selection box.
        /// </summary>
        [Category("Zoom and Scroll"), DefaultValue(HANDLE_SIZE), Description(
        "The border width of the zoom/scroll region selection box.")]
        public int SelectionBorderWidth
        {
            set { handleSize = value;
                if (topBorder != null)
                {
                    // The bars keep their positions while their thickness changes. The bottom and
                    // right bars are placed again with the same formula as in
                    // setSelectionBorderPos.
                    topBorder.Height = bottomBorder.Height = handleSize;
                    leftBorder.Width = rightBorder.Width = handleSize;
                    bottomBorder.Top = topBorder.Top + leftBorder.Height - bottomBorder.Height + 1;
                    rightBorder.Left = leftBorder.Left + topBorder.Width - rightBorder.Width + 1; } }
            get { return handleSize; }
        }

        /// <summary>
        /// The border color of the zoom / scroll selection box.
        /// </summary>
        [Category("Zoom and Scroll"), Description("The border color of the zoom/scroll region selection box."),
        DefaultValue(typeof(Color), "Black")]
        public Color SelectionBorderColor
        {
            set { borderColor = value;
                if (topBorder != null)
                    topBorder.BackColor = bottomBorder.BackColor = leftBorder.BackColor = rightBorder.BackColor = borderColor; }
            get
            {
                return borderColor;
            }
        }

        /// <summary>
        /// Determines whether to clip the selection box to the control or not.
        /// </summary>
        [Category("Zoom and Scroll"), Description("Determines whether to clip the selection box to the control or not."),
        DefaultValue(true)]
        public bool ClipSelectionRect
        { set { clipSelectionRect = value; }
            get { return clipSelectionRect; }
        }

        /// <summary>
        /// Occurs when the selection rectangle is changed.
        /// </summary>
        [Category("Zoom and Scroll"), Description("Occurs when the selection rectangle is changed.")]
        public event WinSelectionEventHandler SelectionChanged;
        protected virtual void OnSelectionChanged(WinSelectionEventArgs e)
        {
            if (SelectionChanged != null)
                SelectionChanged(this, e);
        }

        //
        // Initialize the zoom/scroll pane components when we need them. We do not want to create the
        // components at object creation time as they consume Windows resources (e.g. controls and window
        // handles).
        //
        private void initSelectionRect()
        {
            topBorder = createSelectionBorderPanel(true);
            bottomBorder = createSelectionBorderPanel(true);
            leftBorder = createSelectionBorderPanel(false);
            rightBorder = createSelectionBorderPanel(false);
        }

        private Label createSelectionBorderPanel(bool isHorizontal)
        {
            Label result = new Label();
            result.BackColor = borderColor;
            result.Visible = false;
            // Horizontal bars start 1 px wide and vertical bars 1 px high. Only the thickness
            // comes from handleSize here; setSelectionBorderPos sets the length.
            result.Size = new Size(isHorizontal ? 1 : handleSize, isHorizontal ? handleSize : 1);
            // ClipSelectionRect is read only when the borders are created, so changing it later
            // has no effect on existing borders.
            if (clipSelectionRect)
                Controls.Add(result);
            else
            {
                // Unclipped borders are placed on the top-level control, so they can extend past
                // this viewer. BringToFront keeps them above sibling controls.
                TopLevelControl.Controls.Add(result);
                result.BringToFront();
            }
            return result;
        }

        //
        // Update the zoom/scroll pane to the rectangle at (p1, q1) with width p2 and height q2.
        // It will automatically create the components as needed.
        //
        private void setSelectionBorderPos(MouseEventArgs me, int p1, int q1, int p2, int q2)
        {
            //
            // Initialize the zoom/scroll pane components, as needed.
            //
            if (topBorder == null)
                initSelectionRect();

            //
            // Raise the SelectionChanged event
            //
            if (SelectionChanged != null)
            {
                // Converts display pixels to view port units. Example: ViewPortWidth 0.5 over a
                // plot 400 px wide gives 0.00125 per pixel. A selection starting 100 px right of
                // the plot's left edge then begins 0.125 right of ViewPortLeft.
                double xScale = ViewPortWidth / adjustDisplayX(plotAreaWidth);
                double yScale = ViewPortHeight / adjustDisplayY(plotAreaHeight);
                double newViewPortLeft = ViewPortLeft + (p1 - getDisplayX(plotAreaLeft)) * xScale;
                double newViewPortTop = ViewPortTop + (q1 - getDisplayY(plotAreaTop)) * yScale;
                double newViewPortWidth = p2 * xScale;
                double newViewPortHeight = q2 * yScale;
                OnSelectionChanged(new WinSelectionEventArgs(me, true, newViewPortLeft, newViewPortTop,
                    newViewPortWidth, newViewPortHeight));
            }

            //
            // We need to determine the absolute pixel coordinates for the upper left corner of the pane.
            //
            Control c;
            // Sums the offsets up to the borders' parent. For clipped borders the parent is this
            // control, so the loop does not run and the coordinates stay client-relative.
            for (c = this; (c != null) && (c != topBorder.Parent); c = c.Parent)
            {
                p1 += c.Left;
                q1 += c.Top;
            }

            //
            // Resize the components to form the zoom/scroll rectangle.
            //
            topBorder.Left = bottomBorder.Left = leftBorder.Left = p1;
            topBorder.Top = leftBorder.Top = rightBorder.Top = q1;
            topBorder.Width = bottomBorder.Width = p2;
            leftBorder.Height = rightBorder.Height = q2;
            // The bottom and right bars are laid inside the rectangle. Example: top 50, height 100
            // and thickness 2 give bottomBorder.Top = 50 + 100 - 2 + 1 = 149.
            bottomBorder.Top = topBorder.Top + leftBorder.Height - bottomBorder.Height + 1;
            rightBorder.Left = leftBorder.Left + topBorder.Width - rightBorder.Width + 1;
        }

        //
        // Show or hide the zoom/scroll pane.
        //
        private void showSelectionBorder(MouseEventArgs me, bool visibility)
        {
            //
            // Initialize the zoom/scroll pane components, as needed.
            //
            if (visibility && (topBorder == null))
                initSelectionRect();

            //
            // Raise the SelectionChanged event, if any.
            //
            if ((SelectionChanged != null) && !visibility && (topBorder != null) && topBorder.Visible)
                OnSelectionChanged(new WinSelectionEventArgs(me, false, 0, 0, 1, 1));

            //
            // Show or hide the components.
            //
            if (topBorder != null)
                topBorder.Visible = bottomBorder.Visible = leftBorder.Visible = rightBorder.Visible = visibility;
        }

        /// <summary>
        /// The current mouse x-coordinate in pixels relative to the WinChartViewer.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        private int DisplayMouseX { get { return PointToClient(Control.MousePosition).X; } }

        /// <summary>
        /// The current mouse y-coordinate in pixels relative to the WinChartViewer.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        private int DisplayMouseY { get { return PointToClient(Control.MousePosition).Y; } }

        /// <summary>
        /// The current mouse x-coordinate in pixels relative to the chart. If the mouse is not inside, it will be
        /// negative or larger than the chart width.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int ChartMouseX { get { return (int) Math.Round(getCoordX(DisplayMouseX)); } }

        /// <summary>
        /// The current mouse y-coordinate in pixels relative to the chart. If the mouse is not inside, it will be
        /// negative or larger than the chart height.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int ChartMouseY { get { return (int) Math.Round(getCoordY(DisplayMouseY)); } }

        /// <summary>
        /// Returns true if the mouse cursor is inside the chart image.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsMouseOnChart
        {
            get
            {
                BaseChart c = Chart;
                // A null chart or a chart with zero size counts as the mouse being off the chart.
                // Both ranges are inclusive, from 0 to size minus 1.
                if ((c == null) || (c.getWidth() <= 0) || (c.getHeight() <= 0))
                    return false;
                else
                    return Internal.ChartMath.inRange(0, ChartMouseX, c.getWidth() - 1) &&
                        Internal.ChartMath.inRange(0, ChartMouseY, c.getHeight() - 1);
            }
        }

        /// <summary>
        /// Returns true if the mouse cursor is inside the plot area. Return false if the mouse is outside
        /// the chart image, or is inside the chart image, but outside the plot area.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsMouseOnPlotArea { get { return IsMouseOnChart && viewerCore.inExtendedPlotArea(ChartMouseX, ChartMouseY); } }


        /// <summary>
        /// The x-coordinate of the last mouse position that is inside the plot area.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int PlotAreaMouseX {
            // -1 means the mouse has never been in the plot area. The right edge (for Y, the
            // bottom edge) is then returned instead.
            get { int ret = mouseLastInPlotAreaX; return (ret < 0) ? plotAreaLeft + plotAreaWidth : ret; } }

        /// <summary>
        /// The y-coordinate of the last mouse position that is inside the plot area.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int PlotAreaMouseY {
            get { int ret = mouseLastInPlotAreaY; return (ret < 0) ? plotAreaTop + plotAreaHeight : ret; } }


        /// <summary>
        /// Occurs when the mouse moves on the chart.
        /// </summary>
        [Category("Mouse"), Description("Occurs when the mouse moves on the chart.")]
        public event MouseEventHandler MouseMoveChart;
        protected virtual void OnMouseMoveChart(MouseEventArgs e)
        {
            if (MouseMoveChart != null)
                MouseMoveChart(this, e);
            if (IsMouseOnPlotArea)
                handleMouseMovePlotArea(e);
            else
                handleMouseLeavePlotArea(e);
        }

        /// <summary>
        /// Occurs when the mouse leaves the chart.
        /// </summary>
        [Category("Mouse"), Description("Occurs when the mouse leaves the chart.")]
        public event EventHandler MouseLeaveChart;
        /// <summary>
        /// A virtual function that can be overwritten to receive mouse leave chart events.
        /// </summary>
        /// <param name="e">The event object that contains event parameters.</param>
        protected virtual void OnMouseLeaveChart(EventArgs e)
        {
            mouseLeaveAction("mouseleavechart");
            handleMouseLeavePlotArea(e);
            if (MouseLeaveChart != null)
                MouseLeaveChart(this, e);
        }

        private bool isMouseOnPlotArea;
        private int mouseLastInPlotAreaX = -1;
        private int mouseLastInPlotAreaY = -1;

        private void handleMouseMovePlotArea(MouseEventArgs e)
        {
            isMouseOnPlotArea = true;
            // The position is clamped to the plot area, right and bottom edges included. For a
            // plot at 50 with width 400, X stays within 50 to 450.
            mouseLastInPlotAreaX = Internal.ChartMath.clamp(plotAreaLeft, ChartMouseX, plotAreaLeft + plotAreaWidth);
            mouseLastInPlotAreaY = Internal.ChartMath.clamp(plotAreaTop, ChartMouseY, plotAreaTop + plotAreaHeight);
            OnMouseMovePlotArea(e);
        }

        private void handleMouseLeavePlotArea(EventArgs e)
        {
            // The flag makes the leave processing run once per exit, although this method is
            // called on every move outside the plot area.
            if (isMouseOnPlotArea) {
                isMouseOnPlotArea = false;
                mouseLeaveAction("mouseleaveplotarea");
                OnMouseLeavePlotArea(e); } }

        /// <summary>
        /// Occurs when the mouse moves on the plot area.
        /// </summary>
        [Category("Mouse"), Description("Occurs when the mouse moves on the plot area.")]
        public event MouseEventHandler MouseMovePlotArea;
        protected virtual void OnMouseMovePlotArea(MouseEventArgs e)
        {
            if (MouseMovePlotArea != null) MouseMovePlotArea(this, e); }

        /// <summary>
        /// Occurs when the mouse leaves the plot area.
        /// </summary>
        [Category("Mouse"), Description("Occurs when the mouse leaves the plot area.")]
        public event EventHandler MouseLeavePlotArea;
        protected virtual void OnMouseLeavePlotArea(EventArgs e)
        {
            if (MouseLeavePlotArea != null) MouseLeavePlotArea(this, e); }

        private string dynamicLayerEventId;

        /// <summary>
        /// <para>Request the removal of the dynamic layer of the chart.</para>
        /// <para>The eventId specifies the event at which the dynamic layer is removed ("mouseleave",
        /// "mouseleavechart" or "mouseleaveplotarea"). If it is "now", the dynamic layer is removed
        /// immediately.</para>
        /// </summary>
        /// <param name="eventId">The event at which the dynamic layer should be removed.</param>
        public void removeDynamicLayer(string eventId)
        {
            // Only one removal request is kept, and a new call replaces any earlier one. The id is
            // lowercased, so the later match with the event name ignores case.
            dynamicLayerEventId = (eventId == null) ? eventId : eventId.ToLower();
            if (dynamicLayerEventId == "now")
                removeDynamicLayerFor(dynamicLayerEventId);
        }

        private void removeDynamicLayerFor(string eventId)
        {
            eventId = (eventId == null) ? eventId : eventId.ToLower();
            // A null id never matches, so a null request cancels any pending removal.
            if ((eventId != null) && (eventId == dynamicLayerEventId))
            {
                if (Chart != null)
                    Chart.removeDynamicLayer();
                // The request is cleared after it has been served, so the layer is removed at most
                // once per request.
                dynamicLayerEventId = null;
                updateDisplay();
            }
        }

        /// <summary>
        /// Redraw the chart and update the display.
        /// </summary>
        public void updateDisplay()
        {
            updateDisplay(true);
        }

        /// <summary>
        /// Redraw the chart and update the display. If called during mouse move processing, the update is
        /// deferred until the processing ends.
        /// </summary>
        /// <param name="repaintNow">True to repaint the display immediately, false to request for a repaint.</param>
        public void updateDisplay(bool repaintNow)
        {
            // During mouse-move processing the redraw is only requested. Math.Max keeps a request
            // for an immediate repaint (3) from being lowered to 2 by a later call without one.
            if (chartRequestCounter > 0)
            {
                chartRequestCounter = Math.Max(chartRequestCounter,  repaintNow ? 3 : 2);
                return;
            }
            updatePresentation();
            if (repaintNow) Update();
        }

        private void mouseLeaveAction(string eventId)
        {
            removeDynamicLayerFor(eventId);
        }

        /// <summary>
        /// The view port left boundary is the ratio distance of the left side of the view port to the left side
        /// of the overall chart, assuming the width of the overall chart is 1.0.
        ///
        /// When ChartViewer is used to perform zoom or scroll operations, ViewPortLeft indicates the x
        /// coordinate of the left side of the view port that has been zoomed to over the entire chart.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double ViewPortLeft {
            set { viewerCore.ViewPortLeft = value; }
            get { return viewerCore.ViewPortLeft; } }

        /// <summary>
        /// The view port right boundary is the ratio distance of the right side of the view port to the left
        /// side of the overall chart, assuming the width of the overall chart is 1.0.
        ///
        /// When ChartViewer is used to perform zoom or scroll operations, ViewPortRight indicates the x
        /// coordinate of the right side of the view port that has been zoomed to over the entire chart.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double ViewPortRight { get { return ViewPortLeft + ViewPortWidth; } }

        /// <summary>
        /// The view port top boundary is the ratio distance of the top side of the view port to the top side
        /// of the overall chart, assuming the height of the overall chart is 1.0.
        ///
        /// When ChartViewer is used to perform zoom or scroll operations, ViewPortTop indicates the y
        /// coordinate of the top side of the view port that has been zoomed to over the entire chart.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double ViewPortTop {
            set { viewerCore.ViewPortTop = value; }
            get { return viewerCore.ViewPortTop; } }

        /// <summary>
        /// The view port bottom boundary is the ratio distance of the bottom side of the view port to the top
        /// side of the overall chart, assuming the height of the overall chart is 1.0.
        ///
        /// When ChartViewer is used to perform zoom or scroll operations, ViewPortBottom indicates the y
        /// coordinate of the bottom side of the view port that has been zoomed to over the entire chart.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double ViewPortBottom { get { return ViewPortTop + ViewPortHeight; } }

        /// <summary>
        /// The view port width expressed as the ratio of the visible view port width to the overall chart
        /// width. Assuming that the width of the overall chart is 1.0, the valid range is from 0 to 1.
        ///
        /// When ChartViewer is used to perform zoom or scroll operations, ViewPortWidth indicates the width of
        /// the currently visible view port. It is the ratio of the width of the currently visible view port to
        /// the width of the entire chart. For example, when the chart is fully zoomed out, the view port width
        /// is 1.0. When the chart is zoomed in to 50% the view port width is 0.5.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double ViewPortWidth {
            set { viewerCore.ViewPortWidth = value; }
            get { return viewerCore.ViewPortWidth; } }

        /// <summary>
        /// The view port height expressed as the ratio of the visible view port height to the overall chart
        /// height. Assuming that the height of the overall chart is 1.0, the valid range is from 0 to 1.
        ///
        /// When ChartViewer is used to perform zoom or scroll operations, ViewPortHeight indicates the height
        /// of the currently visible view port. It is the ratio of the height of the currently visible view
        /// port to the height of the entire chart. For example, when the chart is fully zoomed out, the view
        /// port height is 1.0. When the chart is zoomed in to 50% the view port height is 0.5.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double ViewPortHeight {
            set { viewerCore.ViewPortHeight = value; }
            get { return viewerCore.ViewPortHeight; } }

        /// <summary>
        /// Define whether mouse drag in the plot area is used for zooming, scrolling, or default behaviour.
        /// </summary>
        [Category("Zoom and Scroll"), Description(
        "Determines if the mouse is used for scolling or zooming."),
        DefaultValue(MousePan_MouseUsage)]
        public WinChartMouseUsage MouseUsage
        {
            get { return currentMouseUsage; }
            set { currentMouseUsage = value; }
        }

        /// <summary>
        /// The zoom ratio for each occurance of the mouse wheel event.
        /// </summary>
        [Category("Zoom and Scroll"), Description(
        "The zoom ratio for each occurance of the mouse wheel event."), DefaultValue(1.0)]
        public double MouseWheelZoomRatio
        {
            set { mouseWheelZoomRatio = value; }
            get { return mouseWheelZoomRatio; }
        }

        /// <summary>
        /// Determines whether to temporarily set the WinChartViewer as the active control when the mouse is
        /// over it so that it can receive mouse wheel events for zooming.
        /// </summary>
        [Category("Zoom and Scroll"), Description(
        "Determines whether to temporarily set the WinChartViewer as the active control when the"
            + " mouse is over it so that it can receive mouse wheel events for zooming."),
        DefaultValue(true)]
        public bool MouseWheelAutoFocus
        {
            get { return mouseWheelAutoFocus; }
            set { mouseWheelAutoFocus = value; }
        }

        /// <summary>
        /// Determines whether to scroll horizontally or vertically or both for mouse drag scrolling.
        /// </summary>
        [Category("Zoom and Scroll"), Description(
        "Determines whether to scroll horizontally or vertically or both for mouse drag scrolling."),
        DefaultValue(MousePan_ScrollDirection)]
        public WinChartDirection ScrollDirection
        {
            set { viewerCore.ScrollDirection = value; }
            get { return viewerCore.ScrollDirection; }
        }

        /// <summary>
        /// Determines whether to zoom horizontally or vertically or both.
        /// </summary>
        [Category("Zoom and Scroll"), Description("Determines whether to zoom horizontally or vertically or both."),
        DefaultValue(MousePan_ZoomDirection)]
        public WinChartDirection ZoomDirection
        {
            set { viewerCore.ZoomDirection = value; }
            get { return viewerCore.ZoomDirection; }
        }

        /// <summary>
        /// The zoom in ratio for each zoom in mouse click. Should be greater than 1.
        /// </summary>
        [Category("Zoom and Scroll"), Description(
        "The zoom in ratio for each zoom in mouse click. Should be greater than 1."),
        DefaultValue(MousePan_ZoomInRatio)]
        public double ZoomInRatio
        {
            set { viewerCore.ZoomInRatio = value; }
            get { return viewerCore.ZoomInRatio; }
        }

        /// <summary>
        /// The zoom out ratio for each zoom out mouse click. Should be less than 1.
        /// </summary>
        [Category("Zoom and Scroll"), Description(
        "The zoom out ratio for each zoom out mouse click. Should be less than 1."),
        DefaultValue(MousePan_ZoomOutRatio)]
        public double ZoomOutRatio
        {
            set { viewerCore.ZoomOutRatio = value; }
            get { return viewerCore.ZoomOutRatio; }
        }
        internal double ZoomXYRatio
        {
            get
            {
                return viewerCore.ZoomXYRatio;
            }
        }

        /// <summary>
        /// The maximum width of the viewport that can be zoomed out to, expressed as a ratio of the total viewable region.
        /// </summary>
        [Category("Zoom and Scroll"), Description(
        "The maximum width of the viewport that can be zoomed out to, expressed as a ratio of the total viewable region."),
        DefaultValue(MousePan_ZoomOutWidthLimit)]
        public double ZoomOutWidthLimit
        {
            set { viewerCore.ZoomOutWidthLimit = value; }
            get { return viewerCore.ZoomOutWidthLimit; }
        }

        /// <summary>
        /// The minimum width of the viewport that can be zoomed in to, expressed as a ratio of the total viewable region.
        /// </summary>
        [Category("Zoom and Scroll"), Description(
        "The minimum width of the viewport that can be zoomed in to, expressed as a ratio of the total viewable region."),
        DefaultValue(MousePan_ZoomInWidthLimit)]
        public double ZoomInWidthLimit
        {
            set { viewerCore.ZoomInWidthLimit = value; }
            get { return viewerCore.ZoomInWidthLimit; }
        }

        /// <summary>
        /// The maximum height of the viewport that can be zoomed out to, expressed as a ratio of the total viewable region.
        /// </summary>
        [Category("Zoom and Scroll"), Description(
        "The maximum height of the viewport that can be zoomed out to, expressed as a ratio of the total viewable region."),
        DefaultValue(MousePan_ZoomOutWidthLimit)]
        public double ZoomOutHeightLimit
        {
            set { viewerCore.ZoomOutHeightLimit = value; }
            get { return viewerCore.ZoomOutHeightLimit; }
        }

        /// <summary>
        /// The minimum height of the viewport that can be zoomed in to, expressed as a ratio of the total viewable region.
        /// </summary>
        [Category("Zoom and Scroll"), Description(
        "The minimum width of the viewport that can be zoomed in to, expressed as a ratio of the total viewable region."),
        DefaultValue(MousePan_ZoomInWidthLimit)]
        public double ZoomInHeightLimit
        {
            set { viewerCore.ZoomInHeightLimit = value; }
            get { return viewerCore.ZoomInHeightLimit; }
        }

        private bool canZoomOrScrollIn()
        {
            return viewerCore.canZoomIn();
        }

        private bool canZoomOrScrollOut()
        {
            return viewerCore.canZoomOut();
        }

        /// <summary>
        /// Force view port size to comply to zoom/scroll range limits, as well as viewable region limits.
        /// </summary>
        public void validateViewPort()
        {
            viewerCore.validateViewPort();
        }


        /// <summary>
        /// The minimum mouse drag distance before it will be treated as a real drag.
        /// </summary>
        [Category("Zoom and Scroll"), Description(
        "The minimum mouse drag distance before it will be treated as a real drag. This avoids small mouse "
            + "vibrations from triggering zoom/scroll operations."),
        DefaultValue(MousePan_MinimumDrag)]
        public int MinimumDrag
        {
            set { minDragAmount = value; }
            get { return minDragAmount; }
        }

        private bool isMouseMoveValidForZooming(MouseEventArgs e, WinChartDirection direction)
        {
            // The drag counts only along the zoom or scroll direction. With MinimumDrag 5, a move
            // of dx 3 and dy 6 is valid for Vertical and for both directions, but not for
            // Horizontal.
            int deltaXabs = Math.Abs(e.X - mouseDownX);
            int deltaYabs = Math.Abs(e.Y - mouseDownY);
            switch (direction)
            {
                case WinChartDirection.Horizontal: return deltaXabs >= minDragAmount;
                case WinChartDirection.Vertical: return deltaYabs >= minDragAmount;
                default: return deltaXabs >= minDragAmount || deltaYabs >= minDragAmount;
            }
        }
        //
        // OnMouseDown event handler
        //
        private void draggingStartsAt(MouseEventArgs e)
        {
            // Only left mouse button triggers chart dragging
            if (e.Button == MouseButtons.Left)
            {
                // The start point and view port are stored only for the left button. For other
                // buttons the values from an earlier drag are kept.
                mouseDownX = e.X;
                mouseDownY = e.Y;
                mouseDownViewPortX= ViewPortLeft;
                mouseDownViewPortY = ViewPortTop;
            }
        }

        //
        // OnMouseMove event handler
        //
        private void updateForMouseMove(MouseEventArgs e)
        {
        }

        //
        // Mouse leaving the plot area handler
        //
        private void updateForMouseLeave(EventArgs e)
        {
        }

        //
        // OnMouseMoveChart event handler
        //
        private void draggingTo(MouseEventArgs e)
        {
            // Only left mouse button triggers chart dragging
            if (e.Button == MouseButtons.Left)
            {
                switch (currentMouseUsage)
                {
                    case WinChartMouseUsage.ZoomIn:
                        // Show zooming region
                        bool isCanZoomIn = canZoomOrScrollIn() &&
                            isMouseMoveValidForZooming(e, ZoomDirection);
                        if (isCanZoomIn)
                        {
                            // Calculate new view port
                            int newX; int newY; int newW; int newH;
                            getValidZoomInRectangle(e, out newX, out newY, out newW, out newH);

                            switch (ZoomDirection)
                            {
                                // Use the original area is fine for simple zooming
                                case WinChartDirection.Horizontal:
                                    // For one-direction zooming, the selection spans the whole
                                    // plot along the other axis.
                                    setSelectionBorderPos(e, newX, getDisplayY(plotAreaTop), newW, adjustDisplayY(plotAreaHeight));
                                    break;
                                case WinChartDirection.Vertical:
                                    setSelectionBorderPos(e, getDisplayX(plotAreaLeft), newY, adjustDisplayX(plotAreaWidth), newH);
                                    break;
                                default:
                                    setSelectionBorderPos(e, newX, newY, newW, newH);
                                    break;
                            }
                        }
                        showSelectionBorder(e, isCanZoomIn);
                        break;
                    case WinChartMouseUsage.ScrollOnDrag:
                    case WinChartMouseUsage.ScrollOnDrop:
                    case WinChartMouseUsage.ReverseScrollOnDrag:
                    case WinChartMouseUsage.ReverseScrollOnDrop:
                        // Show mouse drag-scrolling
                        if (isMouseDragScrolling || isMouseMoveValidForZooming(e, ScrollDirection))
                        {
                            isMouseDragScrolling = true;
                            // Once scrolling has started, the minimum drag is not checked again,
                            // so moving back near the start point keeps scrolling.
                            if (currentMouseUsage == WinChartMouseUsage.ScrollOnDrag ||
                                currentMouseUsage == WinChartMouseUsage.ReverseScrollOnDrag)
                                // Perform the drag scrolling
                                dragScroll(e, false);
                            else
                            {
                                // Calculate the requested horizontal/vertical scroll distance from mouse movement
                                double horizontalDist = ScrollDirection == WinChartDirection.Vertical ? 0 :
                                    viewerCore.getDragX(getCoordX(e.X - mouseDownX));
                                // The drop modes only preview where the plot area would move. The
                                // view port changes on release in draggedTo.
                                double verticalDist = ScrollDirection == WinChartDirection.Horizontal ? 0 :
                                    viewerCore.getDragY(getCoordY(e.Y - mouseDownY));

                                // Show the scroll rectangle after scrolling
                                setSelectionBorderPos(e, getDisplayX(plotAreaLeft) + adjustDisplayX(horizontalDist),
                                    getDisplayY(plotAreaTop) + adjustDisplayY(verticalDist), adjustDisplayX(plotAreaWidth),
                                    adjustDisplayY(plotAreaHeight));
                                showSelectionBorder(e, true);
                            }
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        //
        // OnMouseUp event handler
        //
        private void draggedTo(MouseEventArgs e)
        {
            // Only left mouse button triggers chart dragging
            if (e.Button == MouseButtons.Left)
            {
                showSelectionBorder(e, /*visibility*/false);
                switch (currentMouseUsage)
                {
                    case WinChartMouseUsage.ZoomIn:
                        if (canZoomOrScrollIn())
                        {
                            // A ZoomIn drag shorter than MinimumDrag counts as a click and zooms
                            // by ZoomInRatio at the release point.
                            if (isMouseMoveValidForZooming(e, ZoomDirection))
                                zoomTo(e);
                            else
                                zoomAt(e, ZoomInRatio);
                        }
                        break;
                    case WinChartMouseUsage.ZoomOut:
                        if (canZoomOrScrollOut())
                            zoomAt(e, ZoomOutRatio);
                        break;
                    default:
                        if (isMouseDragScrolling)
                        {
                            // In the drag modes the chart already scrolled while dragging, so the
                            // release only refreshes the image map.
                            if (currentMouseUsage == WinChartMouseUsage.ScrollOnDrop ||
                                currentMouseUsage == WinChartMouseUsage.ReverseScrollOnDrop)
                                // Perform the scroll
                                dragScroll(e, /*isViewportUpdateCompulsory*/true);
                            else
                                // Just update the image map, but not the chart
                                updateViewPort(/*needUpdateChart*/false, /*needUpdateImageMap*/true);
                        }
                        break;
                }
                isMouseDragScrolling = false;
            }
        }

        //
        // Perform dragging using mouse movement.
        //
        private void dragScroll(MouseEventArgs e, bool isViewportUpdateCompulsory)
        {
            // Calculate the view port left and top from mouse movement
            int newX = mouseDownX - e.X;
            // The offset is measured from the mouse-down point against the view port saved at that
            // time, not added up per move. Dragging 50 px to the right gives newX = -50, and the
            // reverse modes flip the sign.
            int newY = mouseDownY - e.Y;
            if ((currentMouseUsage == WinChartMouseUsage.ReverseScrollOnDrag) ||
                (currentMouseUsage == WinChartMouseUsage.ReverseScrollOnDrop)) {
                newX = -newX; newY = -newY; }
            // The chart is redrawn only if the core reports that the view port actually changed.
            if (viewerCore.dragScroll(mouseDownViewPortX, mouseDownViewPortY, adjustX(newX), adjustY(newY)))
                updateViewPort(/*chart*/true, isViewportUpdateCompulsory);
        }

        //
        // Perform zoom to the zoom rectangle defined by the mouse down position and the current mouse position
        //
        private void zoomTo(MouseEventArgs e)
        {
            // Calculate the zoom rectangle
            int newX; int newY; int newW; int newH;
            getValidZoomInRectangle(e, out newX, out newY, out newW, out newH);
            if (viewerCore.zoomTo(getCoordX(newX), getCoordY(newY), adjustX(newW), adjustY(newH)))
                updateViewPort(/*chart*/true, true);
        }

        // Zoom by the given ratio at the mouse position.
        private void zoomAt(MouseEventArgs e, double zoomRatio)
        {
            if (viewerCore.zoomAt(getCoordX(e.X), getCoordY(e.Y), zoomRatio))
                updateViewPort(/*chart*/true, /*imageMap*/true);
        }

        // Gets valid zoom in rectangle. Force the rectangle to the same aspect ratio as the plot area.
        private void getValidZoomInRectangle(MouseEventArgs e, out int newX, out int newY, out int newW, out int newH)
        {
            // The rectangle is normalized, so dragging in any direction gives a non-negative width
            // and height.
            newX = Math.Min(e.X, mouseDownX);
            newY = Math.Min(e.Y, mouseDownY);
            newW = Math.Abs(e.X - mouseDownX);
            newH = Math.Abs(e.Y - mouseDownY);

            // Force the ratio of the rectangle to be the same as the plot area ratio if ZoomXYRatio has been set to a
            // positive value.
            if (ZoomXYRatio > 0)
            {
                // The rectangle is made to match the plot's aspect ratio by growing its shorter
                // side. Example: a 400 x 200 plot gives r = 2, and a 100 x 100 drag becomes 200 x
                // 100.
                double r = (double)plotAreaWidth / plotAreaHeight;
                switch (Math.Sign(adjustX(newW) - adjustY(newH) * r))
                {
                    case -1: newW = adjustDisplayX(adjustY(newH) * r); break;
                    case 1: newH = adjustDisplayY(adjustX(newW) / r); break;
                    default: break;
                }
                // When the drag went left or up, the grown rectangle stays anchored at the
                // mouse-down point instead of at the pointer.
                if (newX == e.X)
                    newX = mouseDownX - newW;
                if (newY == e.Y)
                    newY = mouseDownY - newH;
            }
        }

        //
        // Gets the minimum gap interval between two ViewPortChanged events in milliseconds.
        //
        [Category("Zoom and Scroll"), DefaultValue(20), Description(
        "The minimum gap interval between two ViewPortChanged events in milliseconds.")]
        public int UpdateInterval {
            set { updateInterval = value; }
            get { return updateInterval; } }

        /// <summary>
        /// This method is called whenever the view port is updated. It validates the view port and raises
        /// the ViewPortChanged event.
        /// </summary>
        /// <param name="needUpdateChart">Whether the chart needs to be updated or not. If chart is not updated,
        /// previous image still stays.</param>
        /// <param name="needUpdateImageMap">Whether the image map needs to be updated or not. Usually, if
        /// the chart needs to be updated, the image map need to be updated too.</param>
        public virtual void updateViewPort(bool needUpdateChart, bool needUpdateImageMap)
        {
            // Runs the ViewPortChanged cycle. Calls made while that event is being raised are
            // dropped entirely: the pending flags below are only merged outside the event, so a
            // handler that calls this method does not start a second cycle.
            if (!inViewPortChangedEvent)
            {
                // Keep track of pending updates.
                needUpdateChartWhenViewportReady = needUpdateChartWhenViewportReady || needUpdateChart;
                needUpdateImageMapWhenViewportReady = needUpdateImageMapWhenViewportReady || needUpdateImageMap;

                // Delay update if it happens too soon after last update
                if (viewportUpdatePending)
                {
                    // DateTime ticks are 100 ns, so Interval in milliseconds times 10000 gives
                    // ticks; with the default 20 ms interval, calls within 200000 ticks of the
                    // last update return early and leave their flags pending.
                    if (DateTime.Now.Ticks - lastUpdateTime < viewPortTimer.Interval * 10000)
                        return;
                    viewPortTimer.Enabled = false;
                    viewportUpdatePending = false;
                }
                // Inside mouse-move processing, a counter of 3 makes OnMouseMove call Update() at
                // its end, so an image that changed and has not been painted yet is painted in the
                // same pass.
                if ((imageChangedSincePaint) && (chartRequestCounter != 0))
                    chartRequestCounter = 3;
                inViewPortChangedEvent = true;
                //
                // Validate view port position (may not be necessary)
                //
                validateViewPort();

                //
                // Update the chart
                //
                OnViewPortChanged(new WinViewPortEventArgs(needUpdateChartWhenViewportReady,
                    needUpdateImageMapWhenViewportReady));
                // The flags are cleared only after the handlers return, so everything requested up
                // to this point is counted as delivered by this single event.
                inViewPortChangedEvent = false;
                needUpdateChartWhenViewportReady = false;
                needUpdateImageMapWhenViewportReady = false;

                // Force a delay between updates
                if (updateInterval > 0)
                {
                    // The timer starts a quiet period of updateInterval ms. Calls during this
                    // period only accumulate flags, and viewPortTimer_Tick delivers them. With an
                    // interval of 0 or less, no throttling takes place.
                    viewPortTimer.Interval = updateInterval;
                    viewPortTimer.Enabled = true;
                    viewportUpdatePending = true;
                    lastUpdateTime = DateTime.Now.Ticks;
                }
            }
        }

        /// <summary>
        /// This is an internal method. It handles the periodical checking if viewport need to be updated. </summary>
        private void viewPortTimer_Tick(Object state, EventArgs e)
        {
            // The timer is one-shot: it stops itself and clears the pending state before
            // replaying, so updateViewPort is not throttled against its own replay.
            viewPortTimer.Enabled = false;
            viewportUpdatePending = false;

            // The event is raised again only if a call was skipped during the quiet period.
            // Otherwise an image changed in the meantime is just painted now.
            if (needUpdateChartWhenViewportReady || needUpdateImageMapWhenViewportReady)
                updateViewPort(needUpdateChartWhenViewportReady, needUpdateImageMapWhenViewportReady);
            else if (imageChangedSincePaint) Update();
        }


        /// <summary>
        /// Returns true if the current thread is inside an ViewportChanged event handler.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool IsInViewPortChangedEvent { get { return inViewPortChangedEvent; } }


        /// <summary>
        /// Occurs when the view port has changed.
        /// </summary>
        [Category("Zoom and Scroll"), Description(
        "Occurs when the viewport is changed by mouse actions or when updateViewPort is called.")]
        public event WinViewPortEventHandler ViewPortChanged;
        protected virtual void OnViewPortChanged(WinViewPortEventArgs e)
        {
            if (ViewPortChanged != null)
                ViewPortChanged(this, e);
            // The view port control is refreshed only when the chart itself changes, not for
            // image-map-only updates.
            if ((e.NeedUpdateChart) && (viewPortControl != null))
                viewPortControl.updateDisplay();
        }

        /// <summary>
        /// Sets the full range of the axis identified by the given id.
        /// </summary>
        /// <param name="id">The id identifying the axis range.</param>
        /// <param name="minValue">The minimum value of the full range.</param>
        /// <param name="maxValue">The maximum value of the full range.</param>
        public void setFullRange(string id, double minValue, double maxValue)
        { viewerCore.setFullRange(id, minValue, maxValue); }
        /// <summary>
        /// Sets the full range of the axis identified by the given id using date/time values.
        /// </summary>
        /// <param name="id">The id identifying the axis range.</param>
        /// <param name="minValue">The minimum value of the full range.</param>
        /// <param name="maxValue">The maximum value of the full range.</param>
        public void setFullRange(string id, DateTime minValue, DateTime maxValue)
        { setFullRange(id, ChartDirector.Chart.CTime(minValue), ChartDirector.Chart.CTime(maxValue)); }
        /// <summary>
        /// Updates the full range of the horizontal axis identified by the given id.
        /// </summary>
        /// <param name="id">The id identifying the axis range.</param>
        /// <param name="minValue">The new minimum value.</param>
        /// <param name="maxValue">The new maximum value.</param>
        /// <param name="updateType">The update type.</param>
        public bool updateFullRangeH(string id, double minValue, double maxValue, int updateType)
        { return viewerCore.updateFullRangeH(id, minValue, maxValue, updateType); }
        /// <summary>
        /// Updates the full range of the horizontal axis identified by the given id using date/time values.
        /// </summary>
        /// <param name="id">The id identifying the axis range.</param>
        /// <param name="minValue">The new minimum value.</param>
        /// <param name="maxValue">The new maximum value.</param>
        /// <param name="updateType">The update type.</param>
        public bool updateFullRangeH(string id, DateTime minValue, DateTime maxValue, int updateType)
        { return updateFullRangeH(id, ChartDirector.Chart.CTime(minValue), ChartDirector.Chart.CTime(maxValue), updateType); }
        /// <summary>
        /// Updates the full range of the vertical axis identified by the given id.
        /// </summary>
        /// <param name="id">The id identifying the axis range.</param>
        /// <param name="minValue">The new minimum value.</param>
        /// <param name="maxValue">The new maximum value.</param>
        /// <param name="updateType">The update type.</param>
        public bool updateFullRangeV(string id, double minValue, double maxValue, int updateType)
        { return viewerCore.updateFullRangeV(id, minValue, maxValue, updateType); }
        /// <summary>
        /// Updates the full range of the vertical axis identified by the given id using date/time values.
        /// </summary>
        /// <param name="id">The id identifying the axis range.</param>
        /// <param name="minValue">The new minimum value.</param>
        /// <param name="maxValue">The new maximum value.</param>
        /// <param name="updateType">The update type.</param>
        public bool updateFullRangeV(string id, DateTime minValue, DateTime maxValue, int updateType)
        { return updateFullRangeV(id, ChartDirector.Chart.CTime(minValue), ChartDirector.Chart.CTime(maxValue), updateType); }
        /// <summary>
        /// Clear all axis ranges.
        /// </summary>
        public void clearAllRanges() { viewerCore.clearAllRanges(); }
        /// <summary>
        /// Get the axis value at a given view port position.
        /// </summary>
        /// <param name="id">The id identifying the axis range.</param>
        /// <param name="ratio">The view port position.</param>
        /// <param name="isLogScale">True for log scale interpolation, false for linear scale
        /// interpolation.</param>
        public double getValueAtViewPort(string id, double ratio, bool isLogScale)
        { return viewerCore.getValueAtViewPort(id, ratio, isLogScale); }
        /// <summary>
        /// Get the axis value at a given view port position using linear scale interpolation.
        /// </summary>
        /// <param name="id">The id identifying the axis range.</param>
        /// <param name="ratio">The view port position.</param>
        public double getValueAtViewPort(string id, double ratio)
        { return getValueAtViewPort(id, ratio, false); }
        /// <summary>
        /// Get the view port position at a given axis value.
        /// </summary>
        /// <param name="id">The id identifying the axis range.</param>
        /// <param name="value">The axis value.</param>
        /// <param name="isLogScale">True for log scale interpolation, false for linear scale
        /// interpolation.</param>
        public double getViewPortAtValue(string id, double value, bool isLogScale)
        { return viewerCore.getViewPortAtValue(id, value, isLogScale); }
        /// <summary>
        /// Get the view port position at a given axis value using linear scale interpolation.
        /// </summary>
        /// <param name="id">The id identifying the axis range.</param>
        /// <param name="ratio">The axis value.</param>
        public double getViewPortAtValue(string id, double ratio)
        { return getViewPortAtValue(id, ratio, false); }
        /// <summary>
        /// Synchronize a linear axis with the view port.
        /// </summary>
        /// <param name="id">The id identifying the axis range.</param>
        /// <param name="axis">The axis to be synchronized</param>
        public void syncLinearAxisWithViewPort(string id, Axis axis) { viewerCore.syncLinearAxisWithViewPort(id, axis); }
        /// <summary>
        /// Synchronize a logarithmic axis with the view port.
        /// </summary>
        /// <param name="id">The id identifying the axis range.</param>
        /// <param name="axis">The axis to be synchronized</param>
        public void syncLogAxisWithViewPort(string id, Axis axis) { viewerCore.syncLogAxisWithViewPort(id, axis); }
        /// <summary>
        /// Synchronize a date/time axis with the view port.
        /// </summary>
        /// <param name="id">The id identifying the axis range.</param>
        /// <param name="axis">The axis to be synchronized</param>
        public void syncDateAxisWithViewPort(string id, Axis axis) { viewerCore.syncDateAxisWithViewPort(id, axis); }
    } // End of WinChartViewer
} // End of namespace ChartDirector
