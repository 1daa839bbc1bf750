using System;
using System.ComponentModel;
using System.IO;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Shapes;
using System.Collections.Generic;
using System.Windows.Interop;
using System.Reflection;
using System.Windows.Markup;
using ChartDirector.Internal;
namespace ChartDirector
{
    /// <summary>
    /// The WPFChartViewer is a visual control that displays charts and supports hot spots, tooltips and
    /// mouse zooming and scrolling.
    /// </summary>
    [Description("ChartDirector for .NET WPFChartViewer Control")]
    [System.Drawing.ToolboxBitmap(typeof(WPFChartViewer), "winchartviewericon.png")]
    [ContentProperty]
    public class WPFChartViewer : Canvas
    {
        //
        // Internal to WPF Canvas
        //
        private Image imageCtl = null;
        private ToolTipHost toolTipManager = null;
        private int chartUpdateRequired = 0;
        private bool chartIsUpdating = false;
        private bool wheelZoomPending = false;
        private WPFHotSpotEventArgs mouseOverHotSpot = null;
        private WPFHotSpotEventArgs mouseDownHotSpot = null;
        private bool mouseOverHasTooltip = false;
        private bool mouseOnHotSpot = false;
        private bool mouseInPlotArea = false;
        private bool mouseIsDragging = false;
        private bool mouseDragScrolling = false;
        private DispatcherTimer updateTimer = null;
        private FrameworkElement designerElement = null;
        internal WPFViewPortControl viewPortControl = null;
        private double dpi = -1;

        //
        // Various events
        //

        /// <summary>
        /// Occurs when the mouse enters a hot spot
        /// </summary>
        [Category("Mouse")]
        [Description("Occurs when the mouse enters a hot spot.")]
        public event WPFHotSpotEventHandler MouseEnterHotSpot;

        /// <summary>
        /// Called to raise the MouseEnterHotSpot event.
        /// </summary>
        protected virtual void OnMouseEnterHotSpot(WPFHotSpotEventArgs e)
        {
            // If the hot spot has a tooltip, show it.
            string toolTip = e["title"];
            mouseOverHasTooltip = (toolTip != null) && (toolTip != "");
            if (mouseOverHasTooltip)
            {
                ShowToolTip(toolTip);
            }

            // The hot spot is clickable if it has a path that does not start with "~"
            string href = e["path"];
            // Hot spots whose path starts with "~" are reported through the events but do not
            // count as clickable, so they do not switch to the hot spot cursor.
            mouseOnHotSpot = (href != null) && (href != "") && (href[0] != '~');

            // Fire the MouseEnterHotSpot event
            if (MouseEnterHotSpot != null)
            {
                MouseEnterHotSpot(this, e);
            }
        }

        /// <summary>
        /// Occurs when the mouse moves on a hot spot
        /// </summary>
        [Category("Mouse")]
        [Description("Occurs when the mouse moves on a hot spot.")]
        public event WPFHotSpotEventHandler MouseMoveHotSpot;

        /// <summary>
        /// Called to raise the MouseMoveHotSpot event.
        /// </summary>
        protected virtual void OnMouseMoveHotSpot(WPFHotSpotEventArgs e)
        {
            // Invoker the MouseMoveHotSpot event
            if (MouseMoveHotSpot != null)
            {
                MouseMoveHotSpot(this, e);
            }

            // Update the tooltip position, if it is being displayed
            UpdateToolTipPosition();
        }

        /// <summary>
        /// Occurs when the mouse leaves a hot spot
        /// </summary>
        [Category("Mouse")]
        [Description("Occurs when the mouse leaves a hot spot.")]
        public event WPFHotSpotEventHandler MouseLeaveHotSpot;

        /// <summary>
        /// Called to raise the MouseLeaveHotSpot event.
        /// </summary>
        protected virtual void OnMouseLeaveHotSpot(WPFHotSpotEventArgs e)
        {
            // clear the tooltip
            if (mouseOverHasTooltip)
            {
                // Leaving a hot spot with a tooltip restores the element's own tooltip through the
                // default-tooltip sentinel, rather than hiding tooltips entirely.
                ShowToolTip(getTooltipText());
                mouseOverHasTooltip = false;
            }

            // no longer on hot spot
            mouseOnHotSpot = false;

            // Invoker the MouseLeaveHotSpot event
            if (MouseLeaveHotSpot != null)
            {
                MouseLeaveHotSpot(this, e);
            }
        }

        /// <summary>
        /// Occurs when a mouse button is released on a hot spot
        /// </summary>
        [Category("Mouse")]
        [Description("Occurs when the mouse button is released on a hot spot.")]
        public event WPFHotSpotEventHandler MouseUpHotSpot;

        /// <summary>
        /// Called to raise the MouseUpHotSpot event.
        /// </summary>
        protected virtual void OnMouseUpHotSpot(WPFHotSpotEventArgs e)
        {
            // Invoke the MouseUpHotSpot event
            if (MouseUpHotSpot != null)
            {
                MouseUpHotSpot(this, e);
            }
        }

        /// <summary>
        /// Occurs when a mouse button is pressed on a hot spot
        /// </summary>
        [Category("Mouse")]
        [Description("Occurs when a mouse button is pressed on a hot spot.")]
        public event WPFHotSpotEventHandler MouseDownHotSpot;

        /// <summary>
        /// Called to raise the MouseDownHotSpot event.
        /// </summary>
        protected virtual void OnMouseDownHotSpot(WPFHotSpotEventArgs e)
        {
            // Invoke the MouseDownHotSpot event
            if (MouseDownHotSpot != null)
            {
                MouseDownHotSpot(this, e);
            }
        }

        /// <summary>
        /// Occurs when a hot spot is clicked
        /// </summary>
        [Category("Action")]
        [Description("Occurs when a hot spot is clicked.")]
        public event WPFHotSpotEventHandler ClickHotSpot;

        /// <summary>
        /// Called to raise the ClickHotSpot event.
        /// </summary>
        protected virtual void OnClickHotSpot(WPFHotSpotEventArgs e)
        {
            // Invoke the ClickHotSpot event
            if (ClickHotSpot != null)
            {
                ClickHotSpot(this, e);
            }
        }

        //
        // The default style key for the WPFChartViewer
        //
        static WPFChartViewer()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
            typeof(WPFChartViewer),
            new FrameworkPropertyMetadata(typeof(WPFChartViewer)));
            // A cursor change callback is hooked in so externally set cursors are recorded as the
            // base cursor.
            CursorProperty.OverrideMetadata(typeof(WPFChartViewer),
                new FrameworkPropertyMetadata(new PropertyChangedCallback(OnCursorChanged)));
        }
        private static void OnCursorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WPFChartViewer w = d as WPFChartViewer;
            if (w != null)
            {
                // Internally cache the current cursor
                w.baseCursor = e.NewValue as System.Windows.Input.Cursor;
            }
        }
        //
        // Refresh the display
        //
        private void ApplyChartUpdate()
        {
        }

        //
        // Display an image loaded from a stream
        //
        private void RenderChart(Stream chartStream)
        {
            // Use the chartStream to construct a BitmapImage.
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.StreamSource = chartStream;
            bitmap.EndInit();
            //
            // Assign the BitmapImage as the source for the imageCtl.
            //
            imageCtl.Source = bitmap;
        }

        //
        // Set the DPI used to render the chart. A value of 0 or less means to use the screen DPI.
        //
        public void setDPI(double dpi)
        {
            this.dpi = dpi;
        }

        //
        // Get the DPI used to render the chart
        //
        private double GetDPI()
        {
            if (dpi <= 0)
            {
                PresentationSource source = PresentationSource.FromVisual(this);
                if (source == null)
                {
                    Window window = Window.GetWindow(this);
                    if (window != null)
                        source = HwndSource.FromHwnd(new WindowInteropHelper(window).EnsureHandle());
                }

                if (source != null)
                    dpi = source.CompositionTarget.TransformToDevice.M11 * 96;
                else
                {
                    // Not yet attached to a window - use a temporary source to get the screen DPI
                    using (HwndSource tempSource = new HwndSource(default(HwndSourceParameters)))
                        dpi = tempSource.CompositionTarget.TransformToDevice.M11 * 96;
                }
            }
            return ChartMath.clamp(28, dpi, 384);
        }

        //
        // Render the chart into the image control
        //
        private void DisplayChart(BaseChart c)
        {
            if (c != null)
            {
                // The current bitmap is offered for reuse. The Source is reassigned only when a
                // different object comes back, which avoids needless image invalidation.
                ImageSource source = c.makeChart3().outWriteableBitmap(imageCtl.Source as WriteableBitmap, GetDPI());
                if (source != imageCtl.Source)
                    imageCtl.Source = source;

                // In AutoSize mode the viewer takes the chart's pixel size. Other modes keep the
                // viewer size and let the image stretch.
                if (IsAutoSize())
                {
                    // Resize the viewer to fit the chart
                    Width = imageCtl.Width = imageCtl.Source.Width;
                    Height = imageCtl.Height = imageCtl.Source.Height;
                }
            }
            else
                imageCtl.Source = null;
        }

        //
        // The horizontal and vertical ratios of the chart image size to the displayed size
        //
        private double GetScaleX()
        {
            // Without an image there is nothing to scale, so viewer and chart coordinates
            // coincide.
            if (imageCtl.Source == null)
                return 1;
            // Uniform keeps the aspect ratio, so both axes share the larger ratio. Example:
            // 800x400 shown in a 400x400 area gives max(2, 1) = 2.
            if (imageCtl.Stretch == Stretch.Uniform)
                return Math.Max(imageCtl.Source.Width / imageCtl.ActualWidth, imageCtl.Source.Height / imageCtl.ActualHeight);
            return imageCtl.Source.Width / imageCtl.ActualWidth;
        }

        private double GetScaleY()
        {
            if (imageCtl.Source == null)
                return 1;
            if (imageCtl.Stretch == Stretch.Uniform)
                return Math.Max(imageCtl.Source.Width / imageCtl.ActualWidth, imageCtl.Source.Height / imageCtl.ActualHeight);
            return imageCtl.Source.Height / imageCtl.ActualHeight;
        }

        //
        // Convert a viewer coordinate to a chart coordinate
        //
        private double ToChartX(double x)
        {
            if (imageCtl.Source != null)
            {
                double scale = GetScaleX();
                // The image can be narrower or wider than the viewer. The alignment decides where
                // the leftover space sits, so it sets the offset subtracted from the scaled
                // position.
                switch (imageCtl.HorizontalAlignment)
                {
                    case HorizontalAlignment.Left:
                        return x * scale;
                    case HorizontalAlignment.Right:
                        // With right alignment all of the leftover space (ActualWidth * scale -
                        // Source.Width, in chart pixels) lies to the left of the image.
                        return x * scale - (ActualWidth * scale - imageCtl.Source.Width);
                    default:
                        // With centred alignment the leftover space is split evenly. Example:
                        // Uniform, 800x400 source in a 400x400 viewer gives scale 2. Vertically
                        // the leftover is 400*2-400 = 400, offset 200, so viewer y 100 maps to
                        // chart y 0.
                        return x * scale - (ActualWidth * scale - imageCtl.Source.Width) / 2;
                }
            }
            return x;
        }

        private double ToChartY(double y)
        {
            if (imageCtl.Source != null)
            {
                double scale = GetScaleY();
                switch (imageCtl.VerticalAlignment)
                {
                    case VerticalAlignment.Top:
                        return y * scale;
                    case VerticalAlignment.Bottom:
                        return y * scale - (ActualHeight * scale - imageCtl.Source.Height);
                    default:
                        return y * scale - (ActualHeight * scale - imageCtl.Source.Height) / 2;
                }
            }
            return y;
        }

        //
        // Convert a viewer length to a chart length
        //
        private double ToChartWidth(double w)
        {
            return ToChartX(w) - ToChartX(0);
        }

        private double ToChartHeight(double h)
        {
            return ToChartY(h) - ToChartY(0);
        }

        //
        // Convert a chart coordinate to a viewer coordinate
        //
        private double ToViewerX(double x)
        {
            // This inverts ToChartX by subtracting the offset ToChartX(0) and dividing by the
            // per-pixel scale ToChartWidth(1). It is exact only because ToChartX is linear in x.
            if (imageCtl.Source != null)
                return (x - ToChartX(0)) / ToChartWidth(1);
            return x;
        }

        private double ToViewerY(double y)
        {
            if (imageCtl.Source != null)
                return (y - ToChartY(0)) / ToChartHeight(1);
            return y;
        }

        //
        // Convert a chart length to a viewer length
        //
        private double ToViewerWidth(double w)
        {
            return w / ToChartWidth(1);
        }

        private double ToViewerHeight(double h)
        {
            return h / ToChartHeight(1);
        }

        //
        // The BaseChart representing the chart currently displayed in the WPFChartViewer.
        //
        internal readonly AbstractWinChartViewer chartViewerCore = new AbstractWinChartViewer();
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BaseChart Chart
        {
            get
            {
                return chartViewerCore.Chart;
            }
            set
            {
                chartViewerCore.Chart = value;
                if (chartViewerCore.Chart != null)
                {
                    // During a mouse move the chart is rendered now, so metrics such as the plot
                    // area are ready for the remaining handlers. Pushing it to the screen waits
                    // for the deferred DrawChart in OnMouseMove.
                    if (chartUpdateRequired != 0)
                        chartViewerCore.Chart.makeChart3();
                }
                else
                    imageCtl.Source = null;

                // Outside a mouse move the chart is drawn immediately. Inside one, the level is
                // raised to at least 2 so OnMouseMove draws it once at the end. A pending level 3
                // is kept, never lowered.
                if (chartUpdateRequired == 0)
                    DrawChart();
                else if (chartUpdateRequired < 2)
                    chartUpdateRequired = 2;
            }
        }

        private void DrawChart()
        {
            if (Chart != null)
            {
                DisplayChart(Chart);
                chartViewerCore.setChartMetrics(Chart);
            }
        }

        //
        // Specifies how the chart is to be fitted inside the chart viewer 
        //
        private WinChartSizeMode chartSizeMode = WinChartSizeMode.AutoSize;
        [Category("Layout"), DefaultValue(WinChartSizeMode.AutoSize), Description("Controls how the chart image is to be fitted inside the chart viewer")]
        public WinChartSizeMode ChartSizeMode
        {
            get
            {
                return chartSizeMode;
            }
            set
            {
                chartSizeMode = value;
                // In the designer the image stretch set by Init is kept, so this property changes
                // only the stored value there.
                if (IsInDesignMode())
                {
                    return;
                }
                else if (IsAutoSize())
                {
                    // ChartSizeMode is AutoSize
                    imageCtl.Stretch = Stretch.None;
                }
                else
                {
                    // ChartSizeMode is not AutoSize
                    imageCtl.Stretch = Stretch.Uniform;
                }
            }
        }

        private bool IsAutoSize()
        {
            return (ChartSizeMode == WinChartSizeMode.AutoSize);
        }

        //
        // The current image map. 
        //
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ImageMap
        {
            get
            {
                return chartViewerCore.ImageMap;
            }
            set
            {
                chartViewerCore.ImageMap = value;
            }
        }

        //
        // Get hotspot info from current mouse position
        //
        public Hashtable GetHotSpot(double x, double y)
        {
            return chartViewerCore.getHotSpot(ToChartX(x), ToChartY(y));
        }


        //
        // Show a tooltip. Set text to null to hide the tooltip.
        //
        public void ShowToolTip(string text)
        {
            // Text starting with "<*" is treated as CDML and rendered as an image. Null or empty
            // text is also routed there, which hides the rich tooltip, and then the text tooltip
            // is hidden as well.
            if (ChartMath.isNullOrEmpty(text) || text.StartsWith("<*"))
            {
                // CDML tool tip or no tool tip
                ShowCDMLToolTip(text);
                toolTipManager.DisplayText(null);
            }
            else
            {
                // Text tool tip - hide the rich tooltip first.
                ShowRichToolTip(null);

                // Show the text tooltip
                toolTipManager.DisplayText(text);
            }
        }

        //
        // The tooltip prefix for CDML tooltips.
        //
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string CDMLToolTipPrefix
        {
            get
            {
                return chartViewerCore.CDMLToolTipPrefix;
            }
            set
            {
                chartViewerCore.CDMLToolTipPrefix = value;
            }
        }

        //
        // Get the Image control for the rich tooltip
        //
        private Image GetToolTipImage()
        {
            if (toolTipCtl == null)
            {
                // Create the tooltip image control
                toolTipCtl = new Image();
                toolTipCtl.Visibility = Visibility.Hidden;
                this.Children.Add(toolTipCtl);
            }
            return toolTipCtl;
        }

        //
        // A internal method to show the rich tooltip.
        //
        private void ShowCDMLToolTip(string cdmlToolTip)
        {
            ShowRichToolTip(chartViewerCore.renderEnhancedToolTip(cdmlToolTip));
        }

        //
        // Show the rendered rich tooltip. Set it to null to hide the rich tooltip.
        //
        private void ShowRichToolTip(DrawArea toolTip)
        {
            if (toolTip == null)
            {
                if (toolTipCtl != null)
                    toolTipCtl.Visibility = Visibility.Hidden;
            }
            else
            {
                // The tooltip's own bitmap is passed in as a reusable target. The actual size of
                // the result then sets the tooltip image control size.
                ImageSource source = toolTip.outWriteableBitmap(GetToolTipImage().Source as WriteableBitmap, GetDPI());
                Image tip = GetToolTipImage();
                tip.Width = source.Width;
                tip.Height = source.Height;
                tip.Source = source;
                tip.Visibility = Visibility.Visible;
                UpdateToolTipPosition();
            }
        }

        //
        // Get the height of the current mouse cursor.
        //
        private int getMouseCursorHeight()
        {
            //
            // Cursors loaded from the resources have their sizes cached. Standard cursors use typical sizes.
            //
            Cursor cursor = Cursor;
            // Cursor heights are in pixels and are used only to offset the tooltip below the
            // pointer. Unknown cursors get the arrow height of 20.
            if ((cursor == null) || (cursor == Cursors.Arrow))
                return 20;
            else if (cursorMap.ContainsKey(cursor))
                return cursorMap[cursor];
            else if ((cursor == Cursors.Hand) || (cursor == Cursors.Help))
                return 24;
            else if ((cursor == Cursors.Cross) || (cursor == Cursors.IBeam) || (cursor == Cursors.No) ||
                (cursor == Cursors.Wait))
                return 14;
            else if ((cursor == Cursors.ArrowCD) || (cursor == Cursors.Pen))
                return 22;
            else if ((cursor == Cursors.ScrollAll) || (cursor == Cursors.ScrollE) || (cursor == Cursors.ScrollN)
                || (cursor == Cursors.ScrollNE) || (cursor == Cursors.ScrollNS) || (cursor == Cursors.ScrollNW)
                || (cursor == Cursors.ScrollS) || (cursor == Cursors.ScrollSE) || (cursor == Cursors.ScrollSW)
                || (cursor == Cursors.ScrollW) || (cursor == Cursors.SizeAll) || (cursor == Cursors.SizeNESW)
                || (cursor == Cursors.SizeNS) || (cursor == Cursors.SizeNWSE) || (cursor == Cursors.SizeWE))
                return 16;
            else if (cursor == Cursors.None)
                return 0;
            else
                return 20;
        }

        //
        // A internal method to update the position of the tooltip.
        //
        private void UpdateToolTipPosition()
        {
            Image tip = toolTipCtl;
            if ((tip != null) && (tip.Visibility == Visibility.Visible) && (tip.Source != null))
            {
                Point mousePos = Mouse.GetPosition(this);
                // Keeps the tooltip inside the viewer's width. It relies on Width being set, as it
                // is in AutoSize mode.
                mousePos.X = ChartMath.clamp(0, mousePos.X, Width - tip.Source.Width);

                // Make the tooltip appear just below the mouse cursor
                double cursorSize = getMouseCursorHeight();
                // If the tooltip fits below the cursor it goes there. Otherwise it goes above with
                // an 8-pixel gap. Example: with Height 300, mouse y 250, cursor 20 and tip 50, 320
                // > 300, so the top becomes max(0, 250-50-8) = 192.
                if (mousePos.Y + cursorSize + tip.Source.Height > Height)
                    // Appear above the mouse cursor if the tooltip does not fit in
                    mousePos.Y = Math.Max(0, mousePos.Y - tip.Source.Height - 8);
                else
                    // Appear bottom of cursor
                    mousePos.Y = Math.Min(Height - tip.Source.Height, mousePos.Y + cursorSize);

                // Position the tooltip
                Canvas.SetLeft(tip, mousePos.X);
                Canvas.SetTop(tip, mousePos.Y);
            }
        }

        //
        // Test if this WPFChartViewer is currently in design mode in Microsoft Visual Studio.
        //
        private bool IsInDesignMode()
        {
            return DesignerProperties.GetIsInDesignMode(this);
        }

        //
        // Measure the desired size of the viewer
        //
        protected override Size MeasureOverride(Size availableSize)
        {
            Size viewerSize = base.MeasureOverride(availableSize);
            if (IsInDesignMode())
            {
                // In design mode, try to emulate the actual rendering size in the designer.
                viewerSize = new Size(Math.Min(300.00, availableSize.Width), Math.Min(availableSize.Height, 200.00));
            }
            return viewerSize;
        }

        //
        // Initialize the WPFChartViewer control.
        //
        private void Init()
        {
            // Layout rounding keeps the image on whole device pixels, so chart pixels map one to
            // one without blurring.
            UseLayoutRounding = true;

            // Create the update timer and attaches the updateChart method to it.
            updateTimer = new DispatcherTimer(DispatcherPriority.Render);
            updateTimer.Tick += new EventHandler(updateChart);

            //
            // Creates the tooltip manager for managing the tooltip.
            //
            toolTipManager = new ToolTipHost(this);

            // Add the chart image control
            this.Children.Add(imageCtl = new Image());
            imageCtl.StretchDirection = StretchDirection.Both;
            imageCtl.UseLayoutRounding = true;

            // In design mode, display a bitmap as the background
            if (IsInDesignMode())
            {
                //
                // Show a title and a background image in design mode
                //
                imageCtl.Stretch = Stretch.Fill;
                Children.Add(designerElement = new Grid());
                TextBlock title = new TextBlock();
                (designerElement as Grid).Children.Add(title);
                title.Text = "ChartDirector Chart Viewer";
                title.FontSize = 15;
                title.FontWeight = FontWeights.Bold;
                title.TextAlignment = TextAlignment.Center;
                title.TextWrapping = TextWrapping.Wrap;
                title.HorizontalAlignment = HorizontalAlignment.Center;
                title.VerticalAlignment = VerticalAlignment.Center;
                System.IO.Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("ChartDirector.chartviewerbg.gif");
                if (stream != null) RenderChart(stream);
            }
            else 
            {
                // In runtime mode, do not stretch
                imageCtl.Stretch = Stretch.None;
                imageCtl.StretchDirection = StretchDirection.Both;
            }
        }

        //
        // Sizes of the cursors loaded from the resources
        //
        private Dictionary<Cursor, int> cursorMap = new Dictionary<Cursor, int>();

        private Image toolTipCtl = null;
        private Cursor baseCursor = null;
        private Cursor zoomInCursor = null;
        private Cursor zoomOutCursor = null;
        private Cursor noZoomCursor = null;
        private Cursor scrollCursor = null;
        private Rectangle selectBoxCtl = null;
        private Cursor hotSpotCursor = Cursors.Hand;
        private int selectionBorderWidth = 2;
        private Color selectionBorderColor = Colors.Black;
        private int mouseCursorX = -1;
        private int mouseCursorY = -1;
        private double curMouseWheelZoomRatio = 1;
        private int minDragAmount = 5;
        private double dragStartH = -1;
        private double dragStartV = -1;
        private WinChartMouseUsage currentMode = WinChartMouseUsage.Default;
        private double dragStartViewPortX;
        private double dragStartViewPortY;
        private bool mouseOnPlotArea = false;
        private int minUpdateInterval = 20;
        private String dynamicLayerEventId = null;
        private bool needUpdateChartWhenViewportReady = false;
        private bool needUpdateImageMapWhenViewportReady = false;
        private bool viewportUpdatePending = false;
        private long lastUpdateTime = 0;
        private bool inViewPortChangedEvent = false;

        //
        // External interface to Canvas
        //
        public WPFChartViewer()
        {
            Init();
        }

        //
        // Handles mouse move events and pass the event on to some internal methods.
        //
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            Point mouse = e.GetPosition(this);
            // Level 1 marks that a mouse move is being processed. While it is non-zero, the Chart
            // setter and updateDisplay raise it to 2 (draw) or 3 (draw and apply) instead of
            // redrawing at once. Handlers can then replace the chart several times while only one
            // draw happens, after OnMouseMoveChart returns.
            chartUpdateRequired = 1;
            bool wasInPlotArea = mouseInPlotArea;
            
            // While dragging, the mouse counts as in the plot area even outside it, so zoom boxes
            // and scrolls keep following the mouse.
            mouseInPlotArea = mouseIsDragging || inPlotArea(mouse.X, mouse.Y);
            if (mouseInPlotArea)
            {
                handleMouseMove(e);
                if (mouseIsDragging)
                    handleMouseDrag(e);
            }
            else if (wasInPlotArea)
                handleMouseLeave(e);


            //
            // Invoke the OnMouseMoveChart virtual method
            //
            OnMouseMoveChart(e);

            // Deferred work requested during the handlers above runs here. Level 2 or more means
            // the chart must be drawn, and level 3 also means the update must be applied.
            if (chartUpdateRequired > 1)
                DrawChart();
            if (chartUpdateRequired > 2)
                ApplyChartUpdate();

            // This must be reset after the deferred draw. Otherwise IsInMouseMoveEvent stays true
            // and later Chart assignments outside a mouse move would never draw.
            chartUpdateRequired = 0;


            // A wheel zoom left the image map stale. It is refreshed on the first move after the
            // wheel, unless a drag is in progress, in which case mouse up takes care of it.
            if (wheelZoomPending)
            {
                wheelZoomPending = false;
                if (!mouseIsDragging)
                    updateViewPort(false, true);
            }

            //
            // Raise the hot spot events
            //
            Hashtable hotSpot = GetHotSpot(mouse.X, mouse.Y);
            if (hotSpot == null)
            {
                if (mouseOverHotSpot != null)
                {
                    OnMouseLeaveHotSpot(mouseOverHotSpot);
                    mouseOverHotSpot = null;
                }
            }
            else
            {
                WPFHotSpotEventArgs args = new WPFHotSpotEventArgs(e, hotSpot);
                if (mouseOverHotSpot == null)
                    OnMouseEnterHotSpot(args);
                else if (mouseOverHotSpot.AttrValues != hotSpot)
                {
                    OnMouseLeaveHotSpot(mouseOverHotSpot);
                    OnMouseEnterHotSpot(args);
                }
                OnMouseMoveHotSpot(args);

                mouseOverHotSpot = args;
            }

            //
            // Update the mouse cursor without changing the cached base cursor
            //
            Cursor savedCursor = baseCursor;
            Cursor = GetCursor(e);
            baseCursor = savedCursor;
        }

        //
        // Test if a mouse move event is being processed.
        //
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsInMouseMoveEvent
        {
            get
            {
                return (chartUpdateRequired != 0);
            }
        }

        //
        // Test if the user is dragging the mouse on the chart area
        //
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsMouseDragging
        {
            get
            {
                return mouseIsDragging;
            }
        }
        //
        // Get the tooltip text that restores the default tooltip
        //
        private string getTooltipText()
        {
            return ToolTipHost.defaultToolTipText;
        }

        //
        // Check if the zoom ratio is valid (not 1 and not zero)
        //
        private bool isZoomRatioValid()
        {
            // A ratio of 1 would not change the view port, and a ratio of 0 or below is
            // meaningless, so both turn wheel zooming off. 1 is the default.
            return (curMouseWheelZoomRatio != 1) && (curMouseWheelZoomRatio > 0);

        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            // Restore the default tooltip
            ShowToolTip(getTooltipText());

            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            //
            // Remove chart tooltip image and hotspot tooltip
            //
            ShowToolTip(null);
            // Leaving the control also counts as leaving the chart for dynamic layers registered
            // on "mouseleave".
            Viewer_OnMouseUsageChanged("mouseleave");
            if (mouseOverHotSpot != null)
            {
                OnMouseLeaveHotSpot(mouseOverHotSpot);
                mouseOverHotSpot = null;
            }

            if (mouseInPlotArea)
            {
                mouseInPlotArea = false;
                handleMouseLeave(e);
            }
            OnMouseLeaveChart(e);
            base.OnMouseLeave(e);
        }

        //
        // Handles mouse up events and pass the event on to some internal methods.
        //
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            Point mouseUpPoint = e.GetPosition(this);
            // A click needs both the press and the release on this control. Capture is taken on
            // left-button down, and the hit test confirms the release point is still over the
            // viewer.
            if ((e.ChangedButton == MouseButton.Left) && IsMouseCaptured)
            {
                ReleaseMouseCapture();
                if (InputHitTest(mouseUpPoint) != null)
                    OnClick(e);
            }

            //
            // Raise the hot spot event
            //
            Hashtable hotSpot = GetHotSpot(mouseUpPoint.X, mouseUpPoint.Y);
            if (hotSpot != null)
                OnMouseUpHotSpot(new WPFHotSpotEventArgs(e, hotSpot));

            //
            // Handle zooming and drag scrolling
            //
            if (mouseIsDragging)
            {
                mouseIsDragging = false;
                handleMouseUp(e);
            }

            base.OnMouseUp(e);
        }

        //
        // Handles mouse down events and pass the event on to some internal methods.
        //
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            // Hide the tooltip unless a rich tooltip is being displayed
            if ((toolTipCtl == null) || (toolTipCtl.Visibility != Visibility.Visible))
                ShowToolTip(null);

            // Capture keeps mouse move and up events coming while dragging outside the control, so
            // drags and OnClick complete correctly.
            if (e.ChangedButton == MouseButton.Left)
                CaptureMouse();

            Point mouseDownPoint = e.GetPosition(this);
            // Drag tracking starts only for presses inside the plot area, including any mouse
            // margin set by setPlotAreaMouseMargin.
            if (inPlotArea(mouseDownPoint.X, mouseDownPoint.Y))
            {
                mouseIsDragging = true;
                handleMouseDown(e);
            }

            //
            // Raise the hot spot event
            //
            Hashtable hotSpot = GetHotSpot(mouseDownPoint.X, mouseDownPoint.Y);
            if (hotSpot != null)
            {
                mouseDownHotSpot = new WPFHotSpotEventArgs(e, hotSpot);
                OnMouseDownHotSpot(mouseDownHotSpot);
            }
            else
                mouseDownHotSpot = null;
        }

        //
        // Called when the chart is clicked.
        //
        protected virtual void OnClick(MouseButtonEventArgs e)
        {
            // A press that turned into a drag scroll does not count as a hot spot click.
            if ((mouseDownHotSpot != null) && !mouseDragScrolling)
                OnClickHotSpot(mouseDownHotSpot);
        }

        //
        // Handles mouse wheel events to zoom around the mouse position.
        //
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (IsMouseOnPlotArea)
                WheelZoomAt(e, ChartMouseX, ChartMouseY);
        }

        //
        // Zoom in or out around the given chart position in response to a mouse wheel event.
        //
        private void WheelZoomAt(MouseWheelEventArgs e, double x, double y)
        {
            if (isZoomRatioValid())
            {
                // A positive Delta (wheel forward) zooms by the inverse ratio. Example: with
                // MouseWheelZoomRatio 0.9, forward uses 1/0.9 ≈ 1.11 and backward uses 0.9.
                if (chartViewerCore.zoomAround(x, y, (e.Delta > 0) ? 1 / curMouseWheelZoomRatio : curMouseWheelZoomRatio))
                {
                    // Only the chart is updated on each wheel step. The image map update is
                    // postponed through wheelZoomPending until the next mouse move, so rapid wheel
                    // steps do not each rebuild it.
                    updateViewPort(true, false);
                    wheelZoomPending = true;
                }
            }
        }

        //
        // Zoom in or out around the center of the plot area in response to a mouse wheel event.
        //
        internal void OnWheelZoom(MouseWheelEventArgs e)
        {
            // This variant zooms about the plot area centre rather than the mouse position.
            // Example: a plot area at left 50 with width 400 centres at x 250.
            WheelZoomAt(e, PlotAreaLeft + PlotAreaWidth / 2.0, PlotAreaTop + PlotAreaHeight / 2.0);
        }

        //
        // Resize the chart image and the designer element with the viewer.
        //
        protected override void OnRenderSizeChanged(SizeChangedInfo info)
        {
            // The image control always fills the viewer, and the alignment and scale computations
            // above rely on that.
            imageCtl.Width = info.NewSize.Width;
            imageCtl.Height = info.NewSize.Height;
            if (designerElement != null)
            {
                designerElement.Width = info.NewSize.Width;
                designerElement.Height = info.NewSize.Height;
            }
            base.OnRenderSizeChanged(info);
        }

        //
        // The cursor that appears when the mouse moves over a clickable hot spot.
        //
        [DefaultValue(typeof(Cursor), "Hand"), Description("The cursor that appears when the mouse moves over a clickable hot spot.")]
        public Cursor HotSpotCursor
        {
            get
            {
                return hotSpotCursor;
            }
            set
            {
                hotSpotCursor = value;
            }
        }

        //
        // The cursor that appears when the mouse can click to zoom in.
        //
        [Category("Zoom and Scroll"), DefaultValue(null), Description("The cursor that appears when the mouse can click to zoom in.")]
        public Cursor ZoomInCursor
        {
            get
            {
                return zoomInCursor;
            }
            set
            {
                zoomInCursor = value;
            }
        }

        //
        // The cursor that appears when the mouse can click to zoom out.
        //
        [Category("Zoom and Scroll"), DefaultValue(null), Description("The cursor that appears when the mouse can click to zoom out.")]
        public Cursor ZoomOutCursor
        {
            get
            {
                return zoomOutCursor;
            }
            set
            {
                zoomOutCursor = value;
            }
        }

        //
        // The cursor that appears when the zoom in/out limit has been reached.
        //
        [Category("Zoom and Scroll"), DefaultValue(null), Description("The cursor that appears when the mouse is in zoom in/out mode, but the zoom in/out limit has been reached.")]
        public Cursor NoZoomCursor
        {
            get
            {
                return noZoomCursor;
            }
            set
            {
                noZoomCursor = value;
            }
        }

        //
        // The cursor that appears when the mouse can drag to scroll.
        //
        [Category("Zoom and Scroll"), DefaultValue(null), Description("The cursor that appears when the mouse can drag to scroll.")]
        public Cursor ScrollCursor
        {
            get
            {
                return scrollCursor;
            }
            set
            {
                scrollCursor = value;
            }
        }

        //
        // Load a cursor from the resources and cache its size.
        //
        private Cursor LoadCursor(string name, int size)
        {
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("ChartDirector." + name))
            {
                if (stream == null)
                    return null;
                Cursor cursor = new Cursor(stream);
                // The height is recorded so getMouseCursorHeight can place tooltips just below
                // this custom cursor.
                cursorMap[cursor] = size;
                return cursor;
            }
        }

        //
        // Get a zoom cursor, loading the version that matches the DPI if it is not yet set.
        //
        private Cursor GetZoomCursor(ref Cursor cursor, string name)
        {
            if (cursor == null)
            {
                // The cursor file that best matches the DPI is tried first, falling back to
                // lower-DPI versions: _200 at 192 DPI and above, _150 at 144 and above, then the
                // plain file. The cursor is loaded once and kept in the field passed by ref.
                double currentDPI = GetDPI();
                if (currentDPI >= 192)
                    cursor = LoadCursor(name + "_200.cur", 11);
                if ((cursor == null) && (currentDPI >= 144))
                    cursor = LoadCursor(name + "_150.cur", 13);
                if (cursor == null)
                    cursor = LoadCursor(name + ".cur", 14);
            }
            return cursor;
        }

        //
        // Get the cursor to use based on the current mouse state.
        //
        private Cursor GetCursor(MouseEventArgs e)
        {
            if (mouseDragScrolling)
            {
                if (scrollCursor != null)
                    return scrollCursor;
                switch (ScrollDirection)
                {
                    case WinChartDirection.Horizontal: return Cursors.ScrollWE;
                    case WinChartDirection.Vertical: return Cursors.ScrollNS;
                    default: return Cursors.ScrollAll;
                }
            }

            if (mouseInPlotArea)
            {
                switch (currentMode)
                {
                    case WinChartMouseUsage.ZoomIn:
                        if (canZoomIn())
                            return GetZoomCursor(ref zoomInCursor, "zoomin");
                        return GetZoomCursor(ref noZoomCursor, "nozoom");
                    case WinChartMouseUsage.ZoomOut:
                        if (canZoomOut())
                            return GetZoomCursor(ref zoomOutCursor, "zoomout");
                        return GetZoomCursor(ref noZoomCursor, "nozoom");
                }
            }

            return mouseOnHotSpot ? hotSpotCursor : baseCursor;
        }

        //
        // The plot area position and size on the chart
        //
        private int PlotAreaLeft
        {
            get
            {
                return chartViewerCore.PlotAreaLeft;
            }
        }

        private int PlotAreaTop
        {
            get
            {
                return chartViewerCore.PlotAreaTop;
            }
        }

        private int PlotAreaWidth
        {
            get
            {
                return chartViewerCore.PlotAreaWidth;
            }
        }

        private int PlotAreaHeight
        {
            get
            {
                return chartViewerCore.PlotAreaHeight;
            }
        }


        //
        // Test if a mouse event occurs inside the plot area
        //
        private bool inPlotArea(double x, double y)
        {
            return chartViewerCore.inPlotArea(ToChartX(x), ToChartY(y));
        }

        //
        // Same as the setPlotAreaMouseMargin2 method.
        //
        public void setPlotAreaMouseMargin(int margin)
        {
            setPlotAreaMouseMargin2(margin, margin, margin, margin);
        }

        //
        // Set the margins around the plot area for mouse tracking and mouse operations. This method only
        // affects mouse tracking and operations. It does not affect chart rendering. Such margin is used to
        // allow the track line and the plot area zooming/scrolling operations to remain active even if the
        // mouse is outside the plot area.
        //
        // Such margin is also used to set the part of the plot area considered as inside the plot area for
        // hot-spot detection.
        //
        // In some cases, the plot area may have zero or very small margins (for example, in bar charts).
        // However, the user may still want to be able to click very close to the plot area to perform
        // zooming/scrolling or to trigger the hot spots. Under such situations, calling this method to
        // increase the margins around the plot area for mouse handling can greatly improve the user
        // experience.
        //
        public void setPlotAreaMouseMargin2(int leftMargin, int rightMargin, int topMargin, int bottomMargin)
        {
            chartViewerCore.setPlotAreaMouseMargin(leftMargin, rightMargin, topMargin, bottomMargin);
        }
        /// <summary>
        /// Same as the setPlotAreaMouseMargin2 method.
        /// </summary>
        public void setPlotAreaMouseMargin(int leftMargin, int rightMargin, int topMargin, int bottomMargin)
        {
            setPlotAreaMouseMargin2(leftMargin, rightMargin, topMargin, bottomMargin);
        }

        //
        // Get or sets the border width of the zoom/scroll region selection box.
        //
        [Category("Zoom and Scroll"), DefaultValue(2), Description("The border width of the zoom/scroll region selection box.")]
        public int SelectionBorderWidth
        {
            get
            {
                return selectionBorderWidth;
            }
            set
            {
                selectionBorderWidth = value;
                if (selectBoxCtl != null)
                    selectBoxCtl.StrokeThickness = selectionBorderWidth;
            }
        }

        //
        // Get or sets the border color of the zoom/scroll region selection box.
        //
        [Category("Zoom and Scroll"), DefaultValue(typeof(Color), "Black"), Description("The border color of the zoom/scroll region selection box.")]
        public Color SelectionBorderColor
        {
            get
            {
                return selectionBorderColor;
            }
            set
            {
                selectionBorderColor = value;
                if (selectBoxCtl != null)
                    selectBoxCtl.Stroke = new SolidColorBrush(selectionBorderColor);
            }
        }

        //
        // Occurs when the selection rectangle is changed.
        //
        [Category("Zoom and Scroll"), Description("Occurs when the selection rectangle is changed.")]
        public event WPFSelectionEventHandler SelectionChanged;

        //
        // Called to raise the SelectionChanged event.
        //
        protected virtual void OnSelectionChanged(WPFSelectionEventArgs e)
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this, e);
            }
        }

        //
        // Create or update the selection rectangle at the given position and size.
        //
        private void updateSelectionRect(MouseEventArgs e, double x, double y, double w, double h)
        {
            // The rectangle is created lazily on first use and reused afterwards.
            if (selectBoxCtl == null)
                Children.Add(selectBoxCtl = new Rectangle());

            if (SelectionChanged != null)
            {
                //
                // Compute the selection rectangle in view port coordinates for the SelectionChanged event.
                //
                double scaleX = ViewPortWidth / ToViewerWidth(PlotAreaWidth);
                double scaleY = ViewPortHeight / ToViewerHeight(PlotAreaHeight);

                double viewPortX = ViewPortLeft + (x - ToViewerX(PlotAreaLeft)) * scaleX;
                double viewPortY = ViewPortTop + (y - ToViewerY(PlotAreaTop)) * scaleY;
                double viewPortWidth = w * scaleX;
                double viewPortHeight = h * scaleY;
                OnSelectionChanged(new WPFSelectionEventArgs(e, true, viewPortX, viewPortY, viewPortWidth,
                    viewPortHeight));
            }

            //
            // Draw the selection rectangle
            //
            selectBoxCtl.StrokeThickness = selectionBorderWidth;
            selectBoxCtl.Stroke = new SolidColorBrush(selectionBorderColor);
            selectBoxCtl.Width = w;
            selectBoxCtl.Height = h;
            Canvas.SetLeft(selectBoxCtl, x);
            Canvas.SetTop(selectBoxCtl, y);
            selectBoxCtl.Visibility = Visibility.Visible;
        }

        //
        // Show or hide the selection rectangle.
        //
        private void updateSelectionRect(MouseEventArgs e, bool visible)
        {
            // A hidden event (visible false, 0, 0, 1, 1) is raised only when a visible box is
            // actually being hidden, so handlers do not see repeated hide notifications.
            if ((SelectionChanged != null) && (!visible) && (selectBoxCtl != null) &&
                (selectBoxCtl.Visibility == Visibility.Visible))
                OnSelectionChanged(new WPFSelectionEventArgs(e, false, 0, 0, 1, 1));

            if (selectBoxCtl != null)
                selectBoxCtl.Visibility = visible ? Visibility.Visible : Visibility.Hidden;
        }

        //
        // Get mouse coordinates on the internal image.
        //
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int ChartMouseX
        {
            get
            {
                return (int)Math.Round(ToChartX(Mouse.GetPosition(this).X));
            }
        }

        //
        // Get mouse coordinates on the internal image.
        //
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int ChartMouseY
        {
            get
            {
                return (int)Math.Round(ToChartY(Mouse.GetPosition(this).Y));
            }
        }

        //
        // Returns true if the mouse cursor is on the chart.
        //
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsMouseOnChart
        {
            get
            {
                BaseChart c = Chart;
                // A chart with zero size is never hit.
                if ((c == null) || (c.getWidth() <= 0) || (c.getHeight() <= 0))
                    return false;
                else
                    return ChartMath.inRange(0, ChartMouseX, c.getWidth() - 1) &&
                        ChartMath.inRange(0, ChartMouseY, c.getHeight() - 1);
            }
        }

        /// <summary>
        ///  Returns true if the mouse cursor is on the chart's plot area.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsMouseOnPlotArea
        {
            get
            {
                return IsMouseOnChart && chartViewerCore.inExtendedPlotArea(ChartMouseX, ChartMouseY);
            }
        }
        //
        // Get mouse coordinates to be used in plot area related operations. They are the last mouse
        // coordinates on the plot area, bounded to the plot area. If the mouse has not yet been on the plot
        // area, the right edge of the plot area is used.
        //
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int PlotAreaMouseX
        {
            get
            {
                int ret = mouseCursorX;
                // Before the mouse has been on the plot area, the coordinates are -1, so the right
                // or bottom edge is used instead.
                return (ret < 0) ? PlotAreaLeft + PlotAreaWidth : ret;
            }
        }

        //
        // Get mouse coordinate in the internal image to be used in plot area related operations.
        //
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int PlotAreaMouseY
        {
            get
            {
                int ret = mouseCursorY;
                return (ret < 0) ? PlotAreaTop + PlotAreaHeight : ret;
            }
        }

        //
        // Occurs when the mouse moves on the chart.
        //
        [Category("Mouse"), Description("Occurs when the mouse moves on the chart.")]
        public event MouseEventHandler MouseMoveChart;

        //
        // Called to raise the MouseMoveChart event.
        //
        protected virtual void OnMouseMoveChart(MouseEventArgs e)
        {
            if (MouseMoveChart != null)
            {
                MouseMoveChart(this, e);
            }

            if (IsMouseOnPlotArea)
                Viewer_OnMouseMoveInPlotArea(e);
            else
                Viewer_OnMouseLeavePlotArea(e);
        }

        //
        // Occurs when the mouse leaves the chart.
        //
        [Category("Mouse"), Description("Occurs when the mouse leaves the chart.")]
        public event EventHandler MouseLeaveChart;

        //
        // Called to raise the MouseLeaveChart event.
        //
        protected virtual void OnMouseLeaveChart(EventArgs e)
        {
            // The order matters: the dynamic layer is removed before the plot area leave and the
            // user event, so handlers see the chart without the layer.
            Viewer_OnMouseUsageChanged("mouseleavechart");
            Viewer_OnMouseLeavePlotArea(e);
            if (MouseLeaveChart != null)
            {
                MouseLeaveChart(this, e);
            }
        }

        //
        // Internal to process MouseMove on plot area
        //
        private void Viewer_OnMouseMoveInPlotArea(MouseEventArgs e)
        {
            mouseOnPlotArea = true;
            // The last mouse position is kept inside the plot area, so track lines stay on the
            // plot edge when the mouse is in the margin.
            mouseCursorX = ChartMath.clamp(PlotAreaLeft, ChartMouseX, PlotAreaLeft + PlotAreaWidth);
            mouseCursorY = ChartMath.clamp(PlotAreaTop, ChartMouseY, PlotAreaTop + PlotAreaHeight);
            OnMouseMovePlotArea(e);
        }


        //
        // Internal to process MouseLeavePlotArea
        //
        private void Viewer_OnMouseLeavePlotArea(EventArgs e)
        {
            if (mouseOnPlotArea)
            {
                mouseOnPlotArea = false;
                Viewer_OnMouseUsageChanged("mouseleaveplotarea");
                OnMouseLeavePlotArea(e);
            }
        }

        //
        // Occurs when the mouse moves on the plot area.
        //
        [Category("Mouse"), Description("Occurs when the mouse moves on the plot area.")]
        public event MouseEventHandler MouseMovePlotArea;

        //
        // Called to raise the MouseMovePlotArea event.
        //
        protected virtual void OnMouseMovePlotArea(MouseEventArgs e)
        {
            if (MouseMovePlotArea != null)
            {
                MouseMovePlotArea(this, e);
            }
        }

        //
        // Occurs when the mouse leaves the plot area.
        //
        [Category("Mouse"), Description("Occurs when the mouse leaves the plot area.")]
        public event EventHandler MouseLeavePlotArea;

        //
        // Called to raise the MouseLeavePlotArea event.
        //
        protected virtual void OnMouseLeavePlotArea(EventArgs e)
        {
            if (MouseLeavePlotArea != null)
            {
                MouseLeavePlotArea(this, e);
            }
        }

        //
        // Removes the dynamic layer when the given event occurs. If the event ID is "now", the dynamic layer
        // is removed immediately. This allows the viewer to only remove those dynamic layers it created, but
        // leaves any additional dynamic layers defined by the user as is.
        //
        public void removeDynamicLayer(String eventId)
        {
            // Event IDs are compared case-insensitively. "now" removes the layer immediately, and
            // any other ID waits until OnDynamicLayer receives that event.
            dynamicLayerEventId = (eventId == null) ? eventId : eventId.ToLower();
            if (dynamicLayerEventId == "now")
                OnDynamicLayer(dynamicLayerEventId);
        }

        private void OnDynamicLayer(String eventId)
        {
            eventId = (eventId == null) ? eventId : eventId.ToLower();
            // Only the event that was registered removes the layer, and the registration is then
            // cleared so it fires only once.
            if ((eventId != null) && (eventId.Equals(dynamicLayerEventId)))
            {
                if (Chart != null)
                    Chart.removeDynamicLayer();
                dynamicLayerEventId = null;
                updateDisplay();
            }
        }

        //
        // Redraw the chart
        //
        public void updateDisplay()
        {
            updateDisplay(true);
        }

        //
        // Redraw the chart
        //
        public void updateDisplay(Boolean repaintNow)
        {
            // Inside a mouse move the redraw is only recorded, using the larger of the pending
            // level and the requested one. So a repaintNow request (3) is never downgraded by a
            // later request without it (2).
            if (chartUpdateRequired > 0)
                chartUpdateRequired = Math.Max(chartUpdateRequired, repaintNow ? 3 : 2);
            else
            {
                DrawChart();
                if (repaintNow)
                    ApplyChartUpdate();
            }
        }

        private void Viewer_OnMouseUsageChanged(String eventId)
        {
            OnDynamicLayer(eventId);
        }

        //
        // ViewPortLeft, ViewPortTop, ViewPortWidth and ViewPortHeight defines the visible region of the
        // scrollable/zoomable chart. They are set to 0, 0, 1, 1 by default, and can scroll/zoom after they
        // have been changed.
        //
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double ViewPortLeft
        {
            get
            {
                return chartViewerCore.ViewPortLeft;
            }
            set
            {
                chartViewerCore.ViewPortLeft = value;
            }
        }

        //
        // ViewPortLeft, ViewPortTop, ViewPortWidth and ViewPortHeight defines the visible region of the
        // scrollable/zoomable chart. They are set to 0, 0, 1, 1 by default, and can scroll/zoom after they
        // have been changed.
        //
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double ViewPortRight
        {
            get
            {
                return ViewPortLeft + ViewPortWidth;
            }
        }

        //
        // ViewPortLeft, ViewPortTop, ViewPortWidth and ViewPortHeight defines the visible region of the
        // scrollable/zoomable chart. They are set to 0, 0, 1, 1 by default, and can scroll/zoom after they
        // have been changed.
        //
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double ViewPortTop
        {
            get
            {
                return chartViewerCore.ViewPortTop;
            }
            set
            {
                chartViewerCore.ViewPortTop = value;
            }
        }

        //
        // ViewPortLeft, ViewPortTop, ViewPortWidth and ViewPortHeight defines the visible region of the
        // scrollable/zoomable chart. They are set to 0, 0, 1, 1 by default, and can scroll/zoom after they
        // have been changed.
        //
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double ViewPortBottom
        {
            get
            {
                return ViewPortTop + ViewPortHeight;
            }
        }

        //
        // ViewPortLeft, ViewPortTop, ViewPortWidth and ViewPortHeight defines the visible region of the
        // scrollable/zoomable chart. They are set to 0, 0, 1, 1 by default, and can scroll/zoom after they
        // have been changed.
        //
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double ViewPortWidth
        {
            get
            {
                return chartViewerCore.ViewPortWidth;
            }
            set
            {
                chartViewerCore.ViewPortWidth = value;
            }
        }

        //
        // ViewPortLeft, ViewPortTop, ViewPortWidth and ViewPortHeight defines the visible region of the
        // scrollable/zoomable chart. They are set to 0, 0, 1, 1 by default, and can scroll/zoom after they
        // have been changed.
        //
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double ViewPortHeight
        {
            get
            {
                return chartViewerCore.ViewPortHeight;
            }
            set
            {
                chartViewerCore.ViewPortHeight = value;
            }
        }

        //
        // Determines if the mouse is used for scolling or zooming.
        //
        [Category("Zoom and Scroll"), DefaultValue(WinChartMouseUsage.Default), Description("Determines if the mouse is used for scolling or zooming.")]
        public WinChartMouseUsage MouseUsage
        {
            get
            {
                return currentMode;
            }
            set
            {
                currentMode = value;
            }
        }

        //
        // Specifies the zoom ratio for each of occurance of the mouse wheel event. It is a real number
        // greater than 0. The default value is 1 (no zooming on the mouse wheel). It can be set to
        // other values if the user wants to zoom in/out in response to the mouse wheel.
        //
        [Category("Zoom and Scroll"), DefaultValue(1d), Description("The zoom ratio for each occurance of the mouse wheel event.")]
        public double MouseWheelZoomRatio
        {
            get
            {
                return curMouseWheelZoomRatio;
            }
            set
            {
                curMouseWheelZoomRatio = value;
            }
        }

        //
        // Determines whether to scroll horizontally or vertically or both for mouse drag scrolling.
        //
        [Category("Zoom and Scroll"), DefaultValue(WinChartDirection.Horizontal), Description("Determines whether to scroll horizontally or vertically or both for mouse drag scrolling.")]
        public WinChartDirection ScrollDirection
        {
            get
            {
                return chartViewerCore.ScrollDirection;
            }
            set
            {
                chartViewerCore.ScrollDirection = value;
            }
        }

        //
        // Determines whether to zoom horizontally or vertically or both.
        //
        [Category("Zoom and Scroll"), DefaultValue(WinChartDirection.Horizontal), Description("Determines whether to zoom horizontally or vertically or both.")]
        public WinChartDirection ZoomDirection
        {
            get
            {
                return chartViewerCore.ZoomDirection;
            }
            set
            {
                chartViewerCore.ZoomDirection = value;
            }
        }

        //
        // This property specifies the zoom ratio for each zoom in mouse click. It is a real number greater
        // than 1. The default value is 2 (zoom in by 2 times).
        //
        [Category("Zoom and Scroll"), DefaultValue(2d), Description("The zoom in ratio for each zoom in mouse click. Should be greater than 1.")]
        public double ZoomInRatio
        {
            get
            {
                return chartViewerCore.ZoomInRatio;
            }
            set
            {
                chartViewerCore.ZoomInRatio = value;
            }
        }

        //
        // Specifies the zoom out ratio for each zoom out mouse click. It is a real number less than 1. The
        // default value is 0.5 (zoom out by 2 times).
        //
        [Category("Zoom and Scroll"), DefaultValue(0.5), Description("The zoom out ratio for each zoom out mouse click. Should be less than 1.")]
        public double ZoomOutRatio
        {
            get
            {
                return chartViewerCore.ZoomOutRatio;
            }
            set
            {
                chartViewerCore.ZoomOutRatio = value;
            }
        }

        //
        // Specifies the fixed horizontal to vertical zooming ratio when zooming is performed. 1 means square
        // zooming, 0.5 means the vertical zooming range is twice as large as the horizontal zoom range.
        // Negative value means that there is no fixed horizontal to vertical zooming ratio.
        //
        internal double ZoomXYRatio
        {
            get
            {
                return chartViewerCore.ZoomXYRatio;
            }
        }

        //
        // Specifies the maximum width of the view port that can be zoomed out to, expressed as a ratio of
        // the total viewable range. The default value is 1 (the viewer can only zoomed to less than the
        // entire viewable range).
        //
        [Category("Zoom and Scroll"), DefaultValue(1d), Description("The maximum width of the view port that can be zoomed out to, expressed as a ratio of the total viewable region.")]
        public double ZoomOutWidthLimit
        {
            get
            {
                return chartViewerCore.ZoomOutWidthLimit;
            }
            set
            {
                chartViewerCore.ZoomOutWidthLimit = value;
            }
        }

        //
        // Specifies the minimum width of the view port that can be zoomed in to, expressed as a ratio of
        // the total viewable range. The default value is 0.01 (the viewer can zoom in to 1/100 of the entire
        // viewable range).
        //
        [Category("Zoom and Scroll"), DefaultValue(0.01), Description("The minimum width of the view port that can be zoomed in to, expressed as a ratio of the total viewable region.")]
        public double ZoomInWidthLimit
        {
            get
            {
                return chartViewerCore.ZoomInWidthLimit;
            }
            set
            {
                chartViewerCore.ZoomInWidthLimit = value;
            }
        }

        //
        // Specifies the maximum height of the view port that can be zoomed out to, expressed as a ratio of
        // the total viewable range. The default value is 1 (the viewer can only zoomed to less than the
        // entire viewable range).
        //
        [Category("Zoom and Scroll"), DefaultValue(1d), Description("The maximum height of the view port that can be zoomed out to, expressed as a ratio of the total viewable region.")]
        public double ZoomOutHeightLimit
        {
            get
            {
                return chartViewerCore.ZoomOutHeightLimit;
            }
            set
            {
                chartViewerCore.ZoomOutHeightLimit = value;
            }
        }

        //
        // Specifies the minimum height of the view port that can be zoomed in to, expressed as a ratio of
        // the total viewable range. The default value is 0.01 (the viewer can zoom in to 1/100 of the entire
        // viewable range).
        //
        [Category("Zoom and Scroll"), DefaultValue(0.01), Description("The minimum width of the view port that can be zoomed in to, expressed as a ratio of the total viewable region.")]
        public double ZoomInHeightLimit
        {
            get
            {
                return chartViewerCore.ZoomInHeightLimit;
            }
            set
            {
                chartViewerCore.ZoomInHeightLimit = value;
            }
        }

        //
        // Test if can zoom into the viewer by using a mouse click.
        //
        private bool canZoomIn()
        {
            return chartViewerCore.canZoomIn();
        }

        //
        // Test if can zoom out of the viewer by using a mouse click.
        //
        private bool canZoomOut()
        {
            return chartViewerCore.canZoomOut();
        }

        //
        // Force the view port into valid range.
        //
        public void validateViewPort()
        {
            chartViewerCore.validateViewPort();
        }

        //
        // The minimum mouse drag distance before it will be treated as a real drag. This avoids small mouse
        // vibrations from triggering zoom/scroll operations.
        //
        [Category("Zoom and Scroll"), DefaultValue(5), Description("The minimum mouse drag distance before it will be treated as a real drag. This avoids small mouse vibrations from triggering zoom/scroll operations.")]
        public int MinimumDrag
        {
            get
            {
                return minDragAmount;
            }
            set
            {
                minDragAmount = value;
            }
        }

        //
        // Test if a point has moved at least the minimum mouse drag distance from the mouse down point in
        // the given directions.
        //
        private bool isBeyondMinimumDrag(Point testPoint, WinChartDirection directions)
        {
            // Distances are measured in viewer pixels from the mouse-down point, so MinimumDrag is
            // in viewer pixels, not chart pixels.
            double xDelta = Math.Abs(testPoint.X - dragStartH);
            double yDelta = Math.Abs(testPoint.Y - dragStartV);
            switch (directions)
            {
                case WinChartDirection.Horizontal: return (xDelta >= minDragAmount);
                case WinChartDirection.Vertical: return (yDelta >= minDragAmount);
                // For two-way directions, movement past the threshold on either axis counts as a
                // drag.
                default: return ((xDelta >= minDragAmount) || (yDelta >= minDragAmount));
            }
        }

        //
        // Handles mouse down event
        //
        private void handleMouseDown(MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                Point mouseDownPos = e.GetPosition(this);
                dragStartH = mouseDownPos.X;
                dragStartV = mouseDownPos.Y;
                // The view port origin is captured here because scrollAt applies each drag
                // relative to this snapshot.
                dragStartViewPortX = ViewPortLeft;
                dragStartViewPortY = ViewPortTop;
            }
        }

        //
        // Handles mouse move event in the plot area
        //
        private void handleMouseMove(MouseEventArgs e)
        {
        }

        //
        // Handles mouse leave event from the plot area
        //
        private void handleMouseLeave(EventArgs e)
        {
        }

        //
        // Compute the selection rectangle (for zooming) based on the given (x, y) position.
        //
        private void getSelectionRect(Point point, out double x, out double y, out double w, out double h)
        {
            // Taking the min and absolute difference normalises a drag in any direction into a
            // rectangle with non-negative width and height.
            x = Math.Min(point.X, dragStartH);
            y = Math.Min(point.Y, dragStartV);
            w = Math.Abs(point.X - dragStartH);
            h = Math.Abs(point.Y - dragStartV);
            if (ZoomXYRatio > 0) {
                // Fixed aspect ratio. Round the selection rectangle size such that it has correct aspect
                // ratio and is a little big larger than the actual selection area.   
                double ratio = (double)PlotAreaWidth / PlotAreaHeight;
                // The sign says whether the dragged box is too narrow (-1) or too flat (1) for the
                // plot area's aspect ratio. Only the short side is enlarged, so the box always
                // grows to contain the drag. Example: a 400x200 plot area (ratio 2) and a 100x30
                // drag in chart pixels gives 100-60 > 0, so the height becomes 50.
                switch(Math.Sign(ToChartWidth(w) - ToChartHeight(h) * ratio)) {
                case -1:
                    w = ToViewerWidth(ToChartHeight(h) * ratio);
                    break;
                case 1:
                    h = ToViewerHeight(ToChartWidth(w) / ratio);
                    break;
                }

                // If the mouse is left of the start point, the box grows leftward from the fixed
                // start point, not rightward from the mouse.
                if (x == point.X)
                    x = dragStartH - w;

                // Likewise, when dragging upward the enlarged box keeps its bottom edge at the
                // start point.
                if (y == point.Y)
                    y = dragStartV - h;
            }
        }

        //
        // Handles mouse move event if the mouse is dragging
        //
        private void handleMouseDrag(MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Point mousePos = e.GetPosition(this);
                WinChartMouseUsage cMode = currentMode;
                switch(cMode)
                {
                    case WinChartMouseUsage.ZoomIn: 
                        // The selection box appears only after the mouse moves MinimumDrag along
                        // the zoom direction, and only while further zoom-in is allowed. Otherwise
                        // it is hidden by the call after the switch.
                        bool zoomable = canZoomIn() && isBeyondMinimumDrag(mousePos, ZoomDirection);

                        // Update the selection rectangle if there is zooming
                        if (zoomable)
                        {
                            // Compute the selection rectangle
                            double x, y, w, h;
                            getSelectionRect(mousePos, out x, out y, out w, out h);

                            // Update the selection rectangle
                            switch (ZoomDirection)
                            {
                                // Horizonal zoom - use the existing vertical extent
                                case WinChartDirection.Horizontal:
                                    // For horizontal zoom the box always spans the full plot area
                                    // height, and only the x extent follows the mouse.
                                    updateSelectionRect(e, x, ToViewerY(PlotAreaTop), w, ToViewerHeight(PlotAreaHeight));
                                    break;
                                // Vertical zoom - use the existing horizontal extent
                                case WinChartDirection.Vertical:
                                    updateSelectionRect(e, ToViewerX(PlotAreaLeft), y, ToViewerWidth(PlotAreaWidth), h);
                                    break;
                                // General 2D zoom
                                default:
                                    updateSelectionRect(e, x, y, w, h);
                                    break;
                            }
                        }
                        updateSelectionRect(e, zoomable);
                        break;
                    case WinChartMouseUsage.ScrollOnDrag:
                    case WinChartMouseUsage.ScrollOnDrop:
                    case WinChartMouseUsage.ReverseScrollOnDrag:
                    case WinChartMouseUsage.ReverseScrollOnDrop:

                        //
                        // Scroll is possible if already dragging. If not dragging, we have to wait until
                        // the mouse has been dragged by the minimum drag amount.
                        //
                        Boolean scrollable = mouseDragScrolling || isBeyondMinimumDrag(mousePos, ScrollDirection);
                        if (scrollable)
                        {
                            mouseDragScrolling = true;

                            // In drag modes the chart scrolls live. In drop modes only the
                            // rectangle showing the plot area's destination moves, and the real
                            // scroll happens in handleMouseUp.
                            if (cMode == WinChartMouseUsage.ScrollOnDrag ||
                                cMode == WinChartMouseUsage.ReverseScrollOnDrag)
                            {
                                // ScrollOnDrag - scroll the chart immediately
                                scrollAt(mousePos, false);
                            }
                            else
                            {
                                //
                                // Get mouse scroll distance
                                //
                                double dragX = (ScrollDirection != WinChartDirection.Vertical) ? 
                                    chartViewerCore.getDragX(ToChartWidth(mousePos.X - dragStartH)) : 0;
                                double dragY = (ScrollDirection != WinChartDirection.Horizontal) ?
                                    chartViewerCore.getDragY(ToChartHeight(mousePos.Y - dragStartV)) : 0;

                                // ScrollOnDrop - show where the plot area will be moved to
                                updateSelectionRect(e, ToViewerX(PlotAreaLeft) + ToViewerWidth(dragX),
                                    ToViewerY(PlotAreaTop) + ToViewerHeight(dragY),
                                    ToViewerWidth(PlotAreaWidth), ToViewerHeight(PlotAreaHeight));
                                updateSelectionRect(e, true);
                            }

                        }
                        break;
                }
            }
        }

        //
        // Handles mouse up event
        //
        private void handleMouseUp(MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // Remove selection rectangle before raising the viewport changed event, as the event may
                // take some time to process.
                Point mouseUpPos = e.GetPosition(this);
                // The selection rectangle is hidden before any zoom or scroll, because the
                // ViewPortChanged handlers may take a while and the stale rectangle would stay on
                // screen meanwhile.
                updateSelectionRect(e, false);

                switch (currentMode)
                {
                    case WinChartMouseUsage.ZoomIn:
                        if (canZoomIn())
                        {
                            // A drag beyond MinimumDrag zooms to the selected rectangle. A shorter
                            // one counts as a click and zooms by ZoomInRatio around the release
                            // point.
                            if (isBeyondMinimumDrag(mouseUpPos, ZoomDirection))
                                zoomTo(mouseUpPos);
                            else
                                zoomAt(mouseUpPos, ZoomInRatio);
                        }
                        break;
                    case WinChartMouseUsage.ZoomOut:
                        if (canZoomOut())
                            zoomAt(mouseUpPos, ZoomOutRatio);
                        break;
                    default:
                        // In drop modes the scroll is applied only now. In drag modes the chart
                        // was already scrolling, but throttled updates may have skipped the last
                        // position, so one final update with the image map runs.
                        if (mouseDragScrolling)
                        {
                            if ((currentMode == WinChartMouseUsage.ScrollOnDrop) ||
                                (currentMode == WinChartMouseUsage.ReverseScrollOnDrop))
                                scrollAt(mouseUpPos, true);

                            //
                            // With ViewPortChanged, the chart is only updated periodically during
                            // continuous scrolling, and may not match the scroll bar precisely. So we
                            // need to update the chart properly once scrolling has finished.
                            //
                            else
                                updateViewPort(false, true);
                        }
                        break;
                }

                // Cleared after the mode handling, because the drop branch above still needs to
                // know a scroll was in progress.
                mouseDragScrolling = false;
            }
        }

        //
        // Handles a zoom in/out event.
        //
        private void zoomAt(Point mousePos, double ratio)
        {
            if (chartViewerCore.zoomAt(ToChartX(mousePos.X), ToChartY(mousePos.Y), ratio))
                updateViewPort(true, true);
        }

        //
        // Handles a scroll event.
        //
        private void scrollAt(Point mousePos, Boolean needUpdateImageMap)
        {
            // Start minus current, so dragging right gives a negative distance and moves the view
            // port left, as when grabbing the chart. The Reverse modes flip the sign.
            double xDistance = dragStartH - mousePos.X;
            double yDistance = dragStartV - mousePos.Y;
            if ((currentMode == WinChartMouseUsage.ReverseScrollOnDrag) ||
                (currentMode == WinChartMouseUsage.ReverseScrollOnDrop))
            {
                xDistance = -xDistance;
                yDistance = -yDistance;
            }
            
            // The scroll is always computed from the view port captured at mouse down plus the
            // total distance dragged. Repeated moves therefore do not accumulate rounding error.
            // Distances are converted from viewer pixels to chart pixels first.
            if (chartViewerCore.dragScroll(dragStartViewPortX, dragStartViewPortY,
                ToChartWidth(xDistance), ToChartHeight(yDistance)))
                updateViewPort(true, needUpdateImageMap);
        }

        //
        // Handles a zoom to rectangle event
        //
        private void zoomTo(Point mouseUpPos)
        {
            double x, y, w, h;
            getSelectionRect(mouseUpPos, out x, out y, out w, out h);

            if (chartViewerCore.zoomTo(ToChartX(x), ToChartY(y), ToChartWidth(w), ToChartHeight(h)))
                updateViewPort(true, true);
        }

        //
        // Set the view port and update the view port if it has changed.
        //
        internal void UpdateViewPortIfNeeded(double left, double top, double width, double height, bool needUpdateImageMap)
        {
            if (chartViewerCore.updateViewPortIfNecessary(left, top, width, height))
                updateViewPort(true, needUpdateImageMap);
        }

        //
        // Updates the chart at the minimum possible update interval.
        //
        private void updateChart(object sender, EventArgs args)
        {
            // The timer is one-shot per interval. Clearing viewportUpdatePending lets the pending
            // request below run immediately instead of being throttled again.
            updateTimer.IsEnabled = false;
            // This marks that no throttle interval is running, so the updateViewPort call below
            // raises its event at once.
            viewportUpdatePending = false;
            // A request deferred by the throttle is raised now with the flags accumulated since
            // the last event.
            if (needUpdateChartWhenViewportReady || needUpdateImageMapWhenViewportReady)
                updateViewPort(needUpdateChartWhenViewportReady, needUpdateImageMapWhenViewportReady);
            else if (chartIsUpdating)
                ApplyChartUpdate();
        }

        //
        // The minimum time interval between two ViewPortChanged events in milliseconds. The default value is
        // 20. Normally you should not need to change this value unless you wish to reduce the frequency of
        // viewport update events.
        //
        [Category("Zoom and Scroll"), DefaultValue(20), Description("The minimum gap interval between two ViewPortChanged events in milliseconds.")]
        public int UpdateInterval
        {
            get
            {
                return minUpdateInterval;
            }
            set
            {
                minUpdateInterval = value;
            }
        }

        /// <summary>
        /// Raises the ViewPortChanged event. If the event was raised less than UpdateInterval milliseconds
        /// ago, the event is deferred until the interval has passed.
        /// </summary>
        /// <param name="needUpdateChart"></param>
        /// <param name="needUpdateImageMap"></param>
        public virtual void updateViewPort(bool needUpdateChart, bool needUpdateImageMap)
        {
            // A request made from inside a ViewPortChanged handler is dropped rather than
            // recursing into another event.
            if (!inViewPortChangedEvent)
            {
                // The flags are OR-ed, so a deferred "chart needed" or "image map needed" request
                // survives later requests that do not need it.
                needUpdateChartWhenViewportReady |= needUpdateChart;
                needUpdateImageMapWhenViewportReady |= needUpdateImageMap;

                //
                // If the update interval has not yet passed, the timer will raise the event later.
                //
                if (viewportUpdatePending)
                {
                    // Throttling: within one UpdateInterval of the last raised event, the request
                    // is only accumulated in the flags above and the pending timer raises it
                    // later. Example: with 20 ms, a request 5 ms after the last event returns here
                    // and updateChart raises it about 15 ms later.
                    if ((DateTime.Now.Ticks - lastUpdateTime) < updateTimer.Interval.Ticks)
                        return;
                    updateTimer.IsEnabled = false;
                    viewportUpdatePending = false;
                }

                // When this runs during a mouse move while a chart update is in progress, a full
                // draw and apply is scheduled for the end of the mouse move.
                if (chartIsUpdating && (chartUpdateRequired != 0))
                    chartUpdateRequired = 3;

                //
                // Execute the viewport changing event.
                //
                inViewPortChangedEvent = true;
                // The view port is clamped into its valid range before handlers read it, so
                // ViewPortChanged never sees out-of-range values.
                validateViewPort();
                OnViewPortChanged(new WPFViewPortEventArgs(needUpdateChartWhenViewportReady, needUpdateImageMapWhenViewportReady));
                inViewPortChangedEvent = false;

                //
                // The event have been handled, so reset the trigger flags.
                //
                needUpdateChartWhenViewportReady = false;
                needUpdateImageMapWhenViewportReady = false;

                //
                // Initialize the update timer.
                //
                if (minUpdateInterval > 0)
                {
                    //
                    // Set the timer to the specified interval, and enable it
                    //
                    updateTimer.Interval = new TimeSpan(minUpdateInterval * 10000);
                    updateTimer.IsEnabled = true;
                    viewportUpdatePending = true;
                    lastUpdateTime = DateTime.Now.Ticks;
                }
            }
        }


        /// <summary>
        /// Test if this object is currently invoking a ViewPortChanged event.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool IsInViewPortChangedEvent
        {
            get
            {
                return inViewPortChangedEvent;
            }
        }

        /// <summary>
        /// Occurs when the view port (the visible part of the chart) is changed by mouse actions or when
        /// updateViewPort is called.
        /// </summary>
        [Category("Zoom and Scroll"), Description("Occurs when the view port is changed by mouse actions or when updateViewPort is called.")]
        public event WPFViewPortEventHandler ViewPortChanged;

        /// <summary>
        /// Called to raise the ViewPortChanged event.
        /// </summary>
        protected virtual void OnViewPortChanged(WPFViewPortEventArgs e)
        {
            if (ViewPortChanged != null)
            {
                ViewPortChanged(this, e);
            }
            // A linked viewport control is redrawn only when the chart itself changed, not for
            // image-map-only updates.
            if (e.NeedUpdateChart && viewPortControl != null)
            {
                viewPortControl.updateDisplay();
            }
        }

        public void setFullRange(String id, double minValue, double maxValue)
        {
            chartViewerCore.setFullRange(id, minValue, maxValue);
        }

        public void setFullRange(String id, DateTime minValue, DateTime maxValue)
        {
            setFullRange(id, ChartDirector.Chart.CTime(minValue), ChartDirector.Chart.CTime(maxValue));
        }

        public bool updateFullRangeH(String id, double minValue, double maxValue, int updateType)
        {
            return chartViewerCore.updateFullRangeH(id, minValue, maxValue, updateType);
        }

        public bool updateFullRangeH(String id, DateTime minValue, DateTime maxValue, int updateType)
        {
            return updateFullRangeH(id, ChartDirector.Chart.CTime(minValue), ChartDirector.Chart.CTime(maxValue), updateType);
        }


        public bool updateFullRangeV(String id, double minValue, double maxValue, int updateType)
        {
            return chartViewerCore.updateFullRangeV(id, minValue, maxValue, updateType);
        }

        public bool updateFullRangeV(String id, DateTime minValue, DateTime maxValue, int updateType)
        {
            return updateFullRangeV(id, ChartDirector.Chart.CTime(minValue), ChartDirector.Chart.CTime(maxValue), updateType);
        }

        public void clearAllRanges()
        {
            chartViewerCore.clearAllRanges();
        }

        public double getValueAtViewPort(String id, double ratio, bool isLogScale)
        {
            return chartViewerCore.getValueAtViewPort(id, ratio, isLogScale);
        }

        public double getValueAtViewPort(String id, double ratio)
        {
            return getValueAtViewPort(id, ratio, false);
        }

        public double getViewPortAtValue(String id, double value, bool isLogScale)
        {
            return chartViewerCore.getViewPortAtValue(id, value, isLogScale);
        }

        public double getViewPortAtValue(String id, double ratio)
        {
            return getViewPortAtValue(id, ratio, false);
        }

        public void syncLinearAxisWithViewPort(string id, Axis axis)
        {
            chartViewerCore.syncLinearAxisWithViewPort(id, axis);
        }

        public void syncLogAxisWithViewPort(string id, Axis axis)
        {
            chartViewerCore.syncLogAxisWithViewPort(id, axis);
        }

        public void syncDateAxisWithViewPort(string id, Axis axis)
        {
            chartViewerCore.syncDateAxisWithViewPort(id, axis);
        }

        // Nested Types
        private class ToolTipHost
        {

            internal static readonly string defaultToolTipText = "**default_tooltip**";

            private FrameworkElement element;
            private object oldContent;
            private ToolTip toolTip = new ToolTip();
            private DispatcherTimer timer = new DispatcherTimer(DispatcherPriority.Render);
            /// <summary>
            /// Starting 100 hours in the past guarantees the first tooltip always waits for the
            /// initial show delay.
            /// </summary>
            private DateTime lastVisibleTime = DateTime.Now.Subtract(new TimeSpan(100, 0, 0));

            /// <summary>
            /// Initializes a new instance of the ToolTipHost
            /// </summary>
            /// <param name="element">The user interface element to display the tooltip for.</param>
            internal ToolTipHost(FrameworkElement element)
            {
                this.element = element;
                this.timer.Tick += OnTimerTick;
            }

            //
            // Gets the current tooltip object, and attaches one if it doesn't exist.
            //
            private ToolTip GetToolTipObject()
            {
                //
                // Get the current tooltip object
                //
                ToolTip tt = (element.ToolTip as ToolTip);
                if (tt == null)
                {
                    // No tooltip object - we will create and attach a tooltip object
                    this.oldContent = element.ToolTip;
                    element.ToolTip = tt = toolTip;
                }
                return tt;
            }

            //
            // Set the tooltip text. If the text is null or empty, hide the tooltip. If the text is the
            // default tooltip text, the original tooltip content of the element is used.
            //
            public void DisplayText(string content)
            {
                // WPF's automatic tooltip handling is turned off so it cannot open or close the
                // shared ToolTip behind this timer-based logic.
                ToolTipService.SetIsEnabled(element, false);
                this.timer.Stop();
                ToolTip tt = GetToolTipObject();
                // The sentinel text restores whatever tooltip the element had before this host
                // attached its own ToolTip object.
                object actualContent = (defaultToolTipText == content) ? oldContent : content;
                if ((actualContent == null) || (string.Empty == (actualContent as string)))
                {
                    if (tt.IsOpen)
                        this.ToggleToolTip();
                    return;
                }
                tt.Content = actualContent;
                int num = ToolTipService.GetInitialShowDelay(element);
                // If another tooltip was visible within ten times the between-show delay, or one
                // is open now, the new text shows at once instead of after the initial delay.
                int num2 = ToolTipService.GetBetweenShowDelay(element) * 10;
                if (num2 > 0)
                {
                    if (tt.IsOpen || ((DateTime.Now - this.lastVisibleTime).TotalMilliseconds <= num2))
                    {
                        num = 0;
                    }
                }
                // The tooltip is closed so the timer tick below reopens it. ToggleToolTip opens
                // only a closed tip.
                tt.IsOpen = false;
                // Milliseconds are converted to 100 ns ticks. A delay of 0 still goes through the
                // timer, so the tip opens on the next tick.
                this.timer.Interval = new TimeSpan(num * 10000L);
                this.timer.Start();
            }

            //
            // Show or hide the tooltip in response to a timer event.
            //
            private void OnTimerTick(object sender, EventArgs e)
            {
                this.timer.Stop();
                this.ToggleToolTip();
            }

            //
            // Show the tooltip if it is hidden, or hide it if it is shown
            //
            private void ToggleToolTip()
            {
                ToolTip currentTip = GetToolTipObject();
                if (!currentTip.IsOpen)
                {
                    // Placement settings are copied from ToolTipService properties on the element,
                    // so this manual tooltip behaves like the automatic one the element would
                    // show.
                    object target = this.element.ReadLocalValue(ToolTipService.PlacementTargetProperty);
                    if (target == DependencyProperty.UnsetValue)
                    {
                        target = this.element;
                    }
                    currentTip.PlacementTarget = target as UIElement;
                    currentTip.Placement = ToolTipService.GetPlacement(this.element);
                    currentTip.PlacementRectangle = ToolTipService.GetPlacementRectangle(this.element);
                    currentTip.Style = (target as FrameworkElement)?.TryFindResource(typeof(ToolTip)) as Style;
                    currentTip.HasDropShadow = ToolTipService.GetHasDropShadow(this.element);
                    currentTip.HorizontalOffset = ToolTipService.GetHorizontalOffset(this.element);
                    currentTip.VerticalOffset = ToolTipService.GetVerticalOffset(this.element);
                    // After opening, the same timer closes the tip once the service's show
                    // duration has elapsed.
                    this.timer.Interval = new TimeSpan(ToolTipService.GetShowDuration(this.element) * 10000L);
                    this.timer.Start();
                    currentTip.IsOpen = true;
                }
                else
                {
                    currentTip.IsOpen = false;
                    // The close time is recorded so a quickly following tooltip can skip the
                    // initial delay.
                    this.lastVisibleTime = DateTime.Now;
                }
            }
        }
    }
}
