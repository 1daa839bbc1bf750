using System;
using System.ComponentModel;
using System.Drawing;
using ChartDirector.Internal;

namespace ChartDirector
{
    /// <summary>
    /// Direction of scrolling in WPFChartViewer
    /// </summary>
    public enum WinChartDirection
    {
        /// <summary>
        /// Horizontal scrolling
        /// </summary>
        Horizontal,

        /// <summary>
        /// Vertical scrolling
        /// </summary>
        Vertical,

        /// <summary>
        /// Free scrolling in both horizontal and vertical directions
        /// </summary>
        HorizontalVertical,

        /// <summary>
        /// Keep the x/y ratio fixed during zooming and scrolling.
        /// </summary>
        KeepAspectRatio
    };

    /// <summary>
    /// Action performed when the mouse button down event occurs
    /// </summary>
    public enum WinChartMouseUsage
    {
        /// <summary>
        /// Default action.
        /// </summary>
        Default,

        /// <summary>
        /// Perform scrolling.
        /// </summary>
        ScrollOnDrag,

        /// <summary>
        /// Drag to a region and update the chart only when the mouse button is released.
        /// </summary>
        ScrollOnDrop,

        /// <summary>
        /// Perform zooming in.
        /// </summary>
        ZoomIn,

        /// <summary>
        /// Perform zooming out.
        /// </summary>
        ZoomOut,

        /// <summary>
        /// Perform scrolling in the reverse direction while dragging.
        /// </summary>
        ReverseScrollOnDrag,

        /// <summary>
        /// Perform scrolling in the reverse direction on drop.
        /// </summary>
        ReverseScrollOnDrop
    };

    /// <summary>
    /// Resize behavior when the chart is larger or smaller than the control.
    /// </summary>
    public enum WinChartSizeMode
    {
        /// <summary>
        /// Stretch the chart image bitmap to fit the control.
        /// </summary>
        StretchImage = 1,

        /// <summary>
        /// Resize the control to match the chart.
        /// </summary>
        AutoSize = 2
    }

    /// <summary>
    /// A WPF control that displays a chart with a viewport that can be moved and resized
    /// to control a WPFChartViewer.
    /// </summary>
    [ToolboxBitmap(typeof(WPFViewPortControl), "winviewportcontrolicon.png")]
    [Description("ChartDirector for .NET WPFViewPortControl")]
    [System.Windows.Markup.ContentProperty]
    public class WPFViewPortControl : System.Windows.Controls.Canvas
    {
        static WPFViewPortControl()
        {
            System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(WPFViewPortControl), new System.Windows.FrameworkPropertyMetadata(typeof(WPFViewPortControl)));
            
            System.Windows.FrameworkElement.CursorProperty.OverrideMetadata(
                typeof(WPFViewPortControl), new System.Windows.FrameworkPropertyMetadata(new System.Windows.PropertyChangedCallback(CursorChanged)));
        }

        private readonly AbstractWinViewPortControl abstractViewPortControl = new AbstractWinViewPortControl();
        private WinChartSizeMode chartSizeMode = WinChartSizeMode.AutoSize;
        private WPFChartViewer viewer = null;
        private System.Windows.Controls.Image image;
        private System.Windows.FrameworkElement selectedAreaBox;
        private System.Windows.Media.ScaleTransform scale;
        private System.Windows.Input.Cursor baseCursor = null;
        private System.Windows.Input.Cursor[] cursors = new System.Windows.Input.Cursor[9];
        private double mouseDownX;
        private double mouseDownY;
        private bool ignoreChange = false;
        private double dpi = 0;

        /// <summary>
        /// Create a WPFViewportControl.
        /// </summary>
        public WPFViewPortControl()
        {
            construct();
        }

        private static System.Windows.Media.Color wpfClr(System.Drawing.Color color)
        {
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }
        private static System.Drawing.Color wpfClr(System.Windows.Media.Color color)
        {
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        // Is this control in design mode?
        private bool inDesignMode()
        {
            return System.ComponentModel.DesignerProperties.GetIsInDesignMode(this);
        }


        /// <summary>
        /// Provide custom measurement during layout.
        /// </summary>
        /// <param name="availableSize">
        /// The available size that the parent can give to the child.
        /// </param>
        /// <returns>
        /// The desired size. In design mode, a default size of at most 300 x 200 is requested.
        /// </returns>
        protected override System.Windows.Size MeasureOverride(System.Windows.Size availableSize)
        {
            System.Windows.Size ret = base.MeasureOverride(availableSize);
            if (inDesignMode())
            {
                // In design mode, requests a default size on startup.
                ret = new System.Windows.Size(Math.Min(300, availableSize.Width), Math.Min(availableSize.Height, 200));
            }
            return ret;
        }

        // Load a stream into the background image box.
        private void setBackgroundImage(System.IO.Stream stream)
        {
            System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage();
            bitmap.BeginInit();
            bitmap.StreamSource = stream;
            bitmap.EndInit();
            image.Source = bitmap;
        }

        /// <summary>
        /// Sets the DPI used to render the chart image.
        /// </summary>
        /// <param name="dpi">The DPI. A value of 0 or less means to use the display DPI.</param>
        public void setDPI(double dpi)
        {
            this.dpi = dpi; 
        }

        /// <summary>
        /// Gets the DPI used to render the chart image.
        /// </summary>
        /// <returns>The DPI used to render the chart image.</returns>
        public double getDPI()
        {
            // A value of 0 or less means "use the display DPI"; once resolved, the display DPI is
            // written back into the field, so later calls reuse it and do not track a move to
            // another monitor.
            if (dpi <= 0)
            {
                System.Windows.PresentationSource p = System.Windows.PresentationSource.FromVisual(this);
                // PresentationSource is null until the control is connected to a visual tree, for
                // example before the window is shown.
                if (p == null)
                {
                    // Use the window that contains this control
                    System.Windows.Window w = System.Windows.Window.GetWindow(this);
                    if (w != null)
                        p = System.Windows.Interop.HwndSource.FromHwnd(new System.Windows.Interop.WindowInteropHelper(w).EnsureHandle());
                }

                if (p != null)
                {
                    // M11 is the device-pixel-per-DIP scale along x; at 96 DIP per inch, a scale
                    // of 1.25 gives 120 DPI.
                    dpi = p.CompositionTarget.TransformToDevice.M11 * 96;
                }
                else
                {
                    // Guess the dpi by creating a transient window and grab the dpi from it.
                    using (System.Windows.Interop.HwndSource s = new System.Windows.Interop.HwndSource((new System.Windows.Interop.HwndSourceParameters())))
                        dpi = s.CompositionTarget.TransformToDevice.M11 * 96;
                }
            }
            // ChartMath.clamp keeps the cached DPI within the bounds 28 and 384, so callers should
            // not assume the raw display DPI comes back unchanged.
            return ChartMath.clamp(28, dpi, 384);
        }

        // Set a new BaseChart into the ChartViewer
        private void displayChart(BaseChart c)
        {
            if (c != null)
            {
                // The current bitmap is passed in so that outWriteableBitmap can reuse it;
                // image.Source is reassigned only when a different object comes back.
                System.Windows.Media.ImageSource newImage = c.makeChart3().outWriteableBitmap(image.Source as System.Windows.Media.Imaging.WriteableBitmap, getDPI());

                if (newImage != image.Source)
                    image.Source = newImage;

                // AutoSize makes the control take the image's DIP size, so the mouse coordinate
                // conversion works with a ratio of about 1.
                if (hasAutoSize())
                {
                    // Set size to the image size
                    Width = image.Width = image.Source.Width;
                    Height = image.Height = image.Source.Height;
                }
            }
            else
                image.Source = null;
        }

        // Construction - called by constructors
        private void construct()
        {
            // Layout rounding keeps the image on whole device pixels, so the bitmap is not blurred
            // by sub-pixel offsets.
            UseLayoutRounding = true;

            // Create the image layer.
            Children.Add(image = new System.Windows.Controls.Image());
            image.StretchDirection = System.Windows.Controls.StretchDirection.Both;

            // The designer has no chart, so a placeholder is built instead: a label, a background
            // image and a shaded ring around a central box.
            if (inDesignMode())
            {
                // At design mode, use a text block as the content.
                image.Stretch = System.Windows.Media.Stretch.Fill;

                // selectedAreaBox and scale are created only here, and OnRenderSizeChanged uses
                // them being non-null to detect design mode.
                Children.Add(selectedAreaBox = new System.Windows.Controls.Grid());
                System.Windows.Controls.TextBlock text = new System.Windows.Controls.TextBlock();

                (selectedAreaBox as System.Windows.Controls.Grid).Children.Add(text);
                text.Text = "Viewport Control";
                text.FontSize = 15;
                text.FontWeight = System.Windows.FontWeights.Bold;
                text.TextAlignment = System.Windows.TextAlignment.Center;
                text.TextWrapping = System.Windows.TextWrapping.Wrap;
                text.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                text.VerticalAlignment = System.Windows.VerticalAlignment.Center;

                // Load the design mode background image.
                System.IO.Stream imageStream =
                    System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(
                        "ChartDirector.viewportcontrolbg.gif");
                if (imageStream != null) setBackgroundImage(imageStream);

                // Create a scaling transformation to fill the layout size
                scale = new System.Windows.Media.ScaleTransform(300, 200);

                // This is the background
                System.Windows.Media.RectangleGeometry backGround =
                    new System.Windows.Media.RectangleGeometry(new System.Windows.Rect(0, 0, 1, 1));

                // This is the center area
                System.Windows.Media.RectangleGeometry blackArea =
                    new System.Windows.Media.RectangleGeometry(new System.Windows.Rect(0.15, 0.15, 0.7, 0.7));

                // Build a semi-transparent solid area at the outer area
                System.Windows.Shapes.Path path1 = new System.Windows.Shapes.Path();
                path1.Fill = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromArgb(128, 255, 255, 255));
                // Exclude subtracts the center rectangle from the full rectangle, leaving a frame
                // 0.15 wide that gets the semi-transparent fill.
                path1.Data = new System.Windows.Media.CombinedGeometry(
                    System.Windows.Media.GeometryCombineMode.Exclude, backGround, blackArea, scale);
                Children.Add(path1);
                
                // Build a semi-transparent black border around the inner area.
                System.Windows.Shapes.Path path2 = new System.Windows.Shapes.Path();
                path2.StrokeThickness = 1;

                // Excluding an empty geometry leaves the center rectangle unchanged, but routes it
                // through the shared scale transform so it resizes with the control.
                path2.Data = new System.Windows.Media.CombinedGeometry(
                    System.Windows.Media.GeometryCombineMode.Exclude, blackArea, System.Windows.Media.Geometry.Empty, scale);
                path2.Stroke = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromArgb(128, 0, 0, 0));
                Children.Add(path2);
            }
            else
            {
                image.Stretch = System.Windows.Media.Stretch.None;
                image.StretchDirection = System.Windows.Controls.StretchDirection.Both;
            }

            // Set the cursors at the sides and corners of the viewport
            setCursor(4, System.Windows.Input.Cursors.SizeWE);
            setCursor(6, System.Windows.Input.Cursors.SizeWE);
            setCursor(8, System.Windows.Input.Cursors.SizeNS);
            setCursor(2, System.Windows.Input.Cursors.SizeNS);
            setCursor(7, System.Windows.Input.Cursors.SizeNWSE);
            setCursor(9, System.Windows.Input.Cursors.SizeNESW);
            setCursor(1, System.Windows.Input.Cursors.SizeNESW);
            setCursor(3, System.Windows.Input.Cursors.SizeNWSE);
            // A null cursor for the center makes getCursor fall back to baseCursor.
            setCursor(5, null);
        }

        /// <summary>
        /// Gets or sets the BaseChart object that is to be displayed in this control.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BaseChart Chart
        {
            // The chart is stored first and then drawn, so the getter already returns the new
            // chart while displayChart runs.
            set { displayChart(abstractViewPortControl.Chart = value); }
            get { return abstractViewPortControl.Chart; }
        }

        /// <summary>
        /// Gets or sets the WPFChartViewer that this control binds to.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(null)]
        [TypeConverter(typeof(System.Windows.Markup.NameReferenceConverter))]
        [Description("The WPFChartViewer that this control binds to")]
        public WPFChartViewer Viewer
        {
            get { return viewer; }
            set
            {
                // Remove the association with the previous WPFChartViewer.
                if (viewer != null)
                    viewer.viewPortControl = null;

                viewer = value;

                if (viewer != null)
                    viewer.viewPortControl = this;
                
                // The abstract control is given the viewer's core, or null, so it always points to
                // the same viewer as this control.
                abstractViewPortControl.setChartViewer((viewer != null) ? viewer.chartViewerCore : null);
            }
        }

        /// <summary>
        /// The "auto-size" policy of how the chart image is to fit the control.
        /// </summary>
        [DefaultValue(WinChartSizeMode.AutoSize)]
        [Description("Controls how the chart image is to be fitted inside the chart viewer")]
        [Category("Layout")]
        public WinChartSizeMode ChartSizeMode
        { 
            set
            {
                chartSizeMode = value;
                // In design mode the stretch is left at Fill, as set by construct for the
                // placeholder.
                if (inDesignMode())
                    return;

                if (hasAutoSize())
                    image.Stretch = System.Windows.Media.Stretch.None;
                else
                    // Without autosize, stretch layout is implied
                    image.Stretch = System.Windows.Media.Stretch.Uniform;
            }
            get { return chartSizeMode; }
        }

        private bool hasAutoSize()
        {
            return ChartSizeMode == WinChartSizeMode.AutoSize;   
        }

        /// <summary>
        /// Whether users can drag outside the viewport to create a region to move to.
        /// </summary>
        [DefaultValue(true)]
        [Description("Drag outside the viewport to select a region to move the viewport to")]
        [Category("Behavior")]
        public bool DragOutsideToSelect
        {
            set { abstractViewPortControl.DragOutsideToSelect = value; }
            get { return abstractViewPortControl.DragOutsideToSelect; }
        }

        /// <summary>
        /// Whether users can drag inside the viewport to move it.
        /// </summary>
        [DefaultValue(true)]
        [Description("Drag inside the viewport to move the viewport")]
        [Category("Behavior")]
        public bool DragInsideToMove
        {
            set { abstractViewPortControl.DragInsideToMove = value; }
            get { return abstractViewPortControl.DragInsideToMove; }
        }

        /// <summary>
        /// Whether users can drag the viewport border to resize the viewport.
        /// </summary>
        [DefaultValue(true)]
        [Description("Drag the viewport border to resize the viewport")]
        [Category("Behavior")]
        public bool DragBorderToResize
        {
            set { abstractViewPortControl.DragBorderToResize = value; }
            get { return abstractViewPortControl.DragBorderToResize; }
        }

        /// <summary>
        /// Whether clicking centers the viewport.
        /// </summary>
        [DefaultValue(true)]
        [Description("Click to center the viewport")]
        [Category("Behavior")]
        public bool ClickToCenter
        {
            set { abstractViewPortControl.ClickToCenter = value; }
            get { return abstractViewPortControl.ClickToCenter; }
        }

        /// <summary>
        /// Gets or sets the fill color of the viewport.
        /// </summary>
        [DefaultValue(typeof(System.Windows.Media.Color), "Transparent")]
        [Description("The fill color of the viewport.")]
        [Category("Appearance")]
        public System.Windows.Media.Color ViewPortFillColor
        {
            set { abstractViewPortControl.ViewPortFillColor = wpfClr(value); }
            get { return wpfClr(abstractViewPortControl.ViewPortFillColor); }
        }

        /// <summary>
        /// Gets or sets the border color of the viewport.
        /// </summary>
        [DefaultValue(typeof(System.Windows.Media.Color), "0x7F000000")]
        [Description("The border color of the viewport.")]
        [Category("Appearance")]
        public System.Windows.Media.Color ViewPortBorderColor
        {
            set { abstractViewPortControl.ViewPortBorderColor = wpfClr(value); }
            get { return wpfClr(abstractViewPortControl.ViewPortBorderColor); }
        }

        /// <summary>
        /// Gets or sets the border width of the viewport.
        /// </summary>
        [DefaultValue(1)]
        [Description("The border width of the viewport.")]
        [Category("Appearance")]
        public int ViewPortBorderWidth
        {
            set { abstractViewPortControl.ViewPortBorderWidth = value; }
            get { return abstractViewPortControl.ViewPortBorderWidth; }
        }

        /// <summary>
        /// Gets or sets the color of the area outside the viewport.
        /// </summary>
        [DefaultValue(typeof(System.Windows.Media.Color), "0x7FFFFFFF")]
        [Description("The color outside of the viewport.")]
        [Category("Appearance")]
        public System.Windows.Media.Color ViewPortExternalColor
        {
            set { abstractViewPortControl.ViewPortExternalColor = wpfClr(value); }
            get { return wpfClr(abstractViewPortControl.ViewPortExternalColor); }
        }

        /// <summary>
        /// Gets or sets the border color of the selection box.
        /// </summary>
        [DefaultValue(typeof(System.Windows.Media.Color), "0x7F000000")]
        [Description("The border color of the selection box.")]
        [Category("Appearance")]
        public System.Windows.Media.Color SelectionBorderColor
        {
            set { abstractViewPortControl.SelectionBorderColor = wpfClr(value); }
            get { return wpfClr(abstractViewPortControl.SelectionBorderColor); }
        }

        /// <summary>
        /// Gets or sets the border width of the selection box.
        /// </summary>
        [DefaultValue(1)]
        [Description("The border width of the selection box.")]
        [Category("Appearance")]
        public int SelectionBorderWidth
        {
            set { abstractViewPortControl.SelectionBorderWidth = value; }
            get { return abstractViewPortControl.SelectionBorderWidth; }
        }

        /// <summary>
        /// Registered as the Cursor property's change callback for every instance. It records
        /// cursors set from outside as the base cursor, but ignores changes made by lockSetCursor.
        /// </summary>
        private static void CursorChanged(System.Windows.DependencyObject dependencyObject, 
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            WPFViewPortControl wpfViewPort = dependencyObject as WPFViewPortControl;
            if (!wpfViewPort.ignoreChange)
                wpfViewPort.baseCursor = e.NewValue as System.Windows.Input.Cursor;
        }

        /// <summary>
        /// ignoreChange suppresses CursorChanged, so this temporary cursor does not replace
        /// baseCursor.
        /// </summary>
        private void lockSetCursor(System.Windows.Input.Cursor cursor)
        {
            ignoreChange = true;
            Cursor = cursor;
            ignoreChange = false;
        }

        /// <summary>
        /// Maps keypad-style ids 1 to 9 to slots 0 to 8 of the cursors array; any other id gives
        /// -1.
        /// </summary>
        private int mapCursorIndex(int cursorId)
        {
            switch (cursorId)
            {
                case 5: return 0;
                case 4: return 1;
                case 6: return 2;
                case 8: return 3;
                case 2: return 4;
                case 7: return 5;
                case 9: return 6;
                case 1: return 7;
                case 3: return 8;
                default: return -1;
            }
        }

        /// <summary>
        /// Unknown ids and empty slots fall back to baseCursor.
        /// </summary>
        private System.Windows.Input.Cursor getCursor(int cursorId)
        {
            int index = mapCursorIndex(cursorId);
            if ((index == -1) || (cursors[index] == null))
                return baseCursor;
            else
                return cursors[index];
        }

        private void setCursor(int cursorId, System.Windows.Input.Cursor cursor)
        {
            // Id 0 sets the base cursor. It has no slot, because mapCursorIndex returns -1 for it.
            if (cursorId == 0)
                baseCursor = cursor;
            int index = mapCursorIndex(cursorId);
            if ((index >= 0) && (index < cursors.Length))
                cursors[index] = cursor;
        }
 
        /// <summary>
        /// This ratio converts control units into image-source units. With Uniform stretch both
        /// axes share one ratio, so a 600-wide source shown 300 wide gives 2.
        /// </summary>
        private double getScaleX()
        {
            if (image.Source == null)
                return 1;
            if (image.Stretch == System.Windows.Media.Stretch.Uniform)
                // In uniform stretch mode, take the maximum ratio
                return Math.Max(image.Source.Width / image.ActualWidth, image.Source.Height / image.ActualHeight);
            else
                return image.Source.Width / image.ActualWidth;
        }

        private double getScaleY()
        {
            if (image.Source == null)
                return 1;
            if (image.Stretch == System.Windows.Media.Stretch.Uniform)
                // In uniform stretch mode, take the maximum ratio
                return Math.Max(image.Source.Width / image.ActualWidth, image.Source.Height / image.ActualHeight);
            else
                return image.Source.Height / image.ActualHeight;
        }

        private double convX(double x)
        {
            if (image.Source != null)
            {
                double ratio = getScaleX();
                switch (image.HorizontalAlignment)
                {
                    case System.Windows.HorizontalAlignment.Left:
                        return x * ratio;
                    case System.Windows.HorizontalAlignment.Right:
                        // Right alignment moves the origin so the image's right edge lines up with
                        // the control's right edge; the default branch centers it by taking half
                        // of that offset.
                        return x * ratio - ((ActualWidth * ratio) - (image.Source.Width));
                    default:
                        return x * ratio - ((ActualWidth * ratio) - (image.Source.Width)) / 2;
                }
            }
            return x;
        }

        private double convY(double y)
        {
            if (image.Source != null)
            {
                double ratio = getScaleY();
                switch (image.VerticalAlignment)
                {
                    case System.Windows.VerticalAlignment.Top:
                        return y * ratio;
                    case System.Windows.VerticalAlignment.Bottom:
                        return y * ratio - ((ActualHeight * ratio) - (image.Source.Height));
                    default:
                        return y * ratio - ((ActualHeight * ratio) - (image.Source.Height)) / 2;
                }
            }
            return y;
        }

        /// <summary>
        /// Movement counts as a drag only once either axis reaches the viewer's MinimumDrag; before
        /// that, the press is handled as a click.
        /// </summary>
        private bool moveFarEnough(System.Windows.Point pt)
        {
            if (viewer == null)
                return false;
            int minMove = viewer.MinimumDrag;
            double diffX = Math.Abs(mouseDownX - pt.X);
            double diffY = Math.Abs(mouseDownY - pt.Y);
            return ((diffX >= minMove) || (diffY >= minMove));
        }

        protected override void OnMouseDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            // Capture mouse when the left button is pressed, so that it is possible to
            // drag mouse out of control boundary.
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
                CaptureMouse();

            if (viewer == null)
                return;

            if (e.ChangedButton != System.Windows.Input.MouseButton.Left)
                return;

            System.Windows.Point pt = e.GetPosition(this);
            mouseDownX = pt.X;
            mouseDownY = pt.Y;
            abstractViewPortControl.handleMouseDown(convX(pt.X), convY(pt.Y));
        }

        protected override void OnMouseUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            // Capture is released before base.OnMouseUp and before the viewer check, so it is
            // never left held.
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
                ReleaseMouseCapture();

            base.OnMouseUp(e);

            if (viewer == null)
                return;

            if (e.ChangedButton != System.Windows.Input.MouseButton.Left)
                return;

            System.Windows.Point pt = e.GetPosition(this);
            abstractViewPortControl.handleMouseUp(convX(pt.X), convY(pt.Y));
            // updateContent uses the Need* flags set by handleMouseUp to decide whether to redraw
            // here and whether to notify the viewer.
            updateContent();
        }

        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (viewer == null)
                return;

            System.Windows.Point pt = e.GetPosition(this);
            abstractViewPortControl.handleMouseMove( convX(pt.X), convY(pt.Y), 
                moveFarEnough(pt));
        
            // The Cursor setter fires CursorChanged, which would replace baseCursor with the
            // resize cursor; saving and restoring it keeps the real base cursor.
            System.Windows.Input.Cursor q = baseCursor;
            Cursor = getCursor(abstractViewPortControl.MouseCursor);
            baseCursor = q;
            updateContent();
        }
        
        // Check if need to redraw the chart or image map
        private void updateContent()
        {
            if (abstractViewPortControl.NeedUpdateDisplay)
            {
                displayChart(Chart);
            }
            if (abstractViewPortControl.NeedUpdateChart || abstractViewPortControl.NeedUpdateImageMap)
                viewer.updateViewPort(abstractViewPortControl.NeedUpdateChart, abstractViewPortControl.NeedUpdateImageMap);
        }

        /// <summary>
        /// Redraw the chart to reflect changes to the viewport.
        /// </summary>
        public void updateDisplay()
        {
            // paintViewPort comes before displayChart, so the redrawn image already shows the
            // current viewport.
            abstractViewPortControl.paintViewPort();
            displayChart(Chart);
        }

        protected override void OnRenderSizeChanged(System.Windows.SizeChangedInfo info)
        {
            double newWidth;
            double newHeight;

            // The image is given the full render size; in non-AutoSize mode the Uniform stretch
            // then fits the chart inside it.
            image.Width = newWidth = info.NewSize.Width;
            image.Height = newHeight = info.NewSize.Height;

            if (selectedAreaBox != null)
            {
                // In design mode, the content area has no chart, so we must set its
                // size manually.
                selectedAreaBox.Width = newWidth;
                selectedAreaBox.Height = newHeight;
            }
            if (scale != null)
            {
                // In design mode, we need to adjust the scaling factor.
                scale.ScaleX = newWidth;
                scale.ScaleY = newHeight;
            }
            
            base.OnRenderSizeChanged(info);
        }

        protected override void OnMouseWheel(System.Windows.Input.MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            System.Windows.Point pt = e.GetPosition(this);
            // Wheel zoom is passed to the viewer only when the pointer, converted to chart
            // coordinates, is inside the plot area.
            if ((viewer != null) && abstractViewPortControl.inPlotArea(
                convX(pt.X), convY(pt.Y)))
                viewer.OnWheelZoom(e);
        }
    }
    
    /// <summary>
    /// Resize behavior when the chart is larger or smaller than the chart viewer.
    /// </summary>
    public enum WebChartSizeMode 
    { 
        /// <summary>
        /// Resize the chart viewer to match the chart.
        /// </summary>
        AutoSize = 0, 

        /// <summary>
        /// Resize the chart viewer to match the chart without size hints.
        /// </summary>
        AutoSizeNoHint = 1,

        /// <summary>
        /// Stretch to fit the chart viewer.
        /// </summary>
        StretchImage = 2
    } ;

    /// <summary>
    /// Direction of scrolling in the chart viewer
    /// </summary>
    public enum WebChartDirection 
    {
        /// <summary>
        /// Horizontal scrolling.
        /// </summary>
        Horizontal,

        /// <summary>
        /// Vertical scrolling.
        /// </summary>
        Vertical,

        /// <summary>
        /// Free scrolling in both vertical and horizontal directions
        /// </summary>
        HorizontalVertical
    };

    /// <summary>
    /// Action performed when the mouse button down event occurs
    /// </summary>
    public enum WebChartMouseUsage  
    {
        /// <summary>
        /// Default action
        /// </summary>
        Default = 0,

        /// <summary>
        /// Perform scrolling
        /// </summary>
        Scroll = 2,

        /// <summary>
        /// Perform zooming in
        /// </summary>
        ZoomIn = 3,

        /// <summary>
        /// Perform zooming out
        /// </summary>
        ZoomOut = 4,

        /// <summary>
        /// Perform scrolling in the reverse direction
        /// </summary>
        ReverseScroll = 5
    };

    /// <summary>
    /// Delegate for web hot spot event handler
    /// </summary>
    public delegate void WebHotSpotEventHandler(object sender, WebHotSpotEventArgs e);

    /// <summary>
    /// Delegate for hot spot mouse event handler
    /// </summary>
    public delegate void WPFHotSpotEventHandler(object sender, WPFHotSpotEventArgs e);

    /// <summary>
    /// Delegate for selection change mouse event handler
    /// </summary>
    public delegate void WPFSelectionEventHandler(object sender, WPFSelectionEventArgs e);

    /// <summary>
    /// Delegate for viewport event handler
    /// </summary>
    public delegate void WPFViewPortEventHandler(object sender, WPFViewPortEventArgs e);

    /// <summary>
    /// Delegate for hot spot mouse event handler
    /// </summary>
    public delegate void WinHotSpotEventHandler(object sender, WinHotSpotEventArgs e);

    /// <summary>
    /// Delegate for selection change mouse event handler
    /// </summary>
    public delegate void WinSelectionEventHandler(object sender, WinSelectionEventArgs e);

    /// <summary>
    /// Delegate for viewport event handler
    /// </summary>
    public delegate void WinViewPortEventHandler(object sender, WinViewPortEventArgs e);

}

namespace ChartDirector.Internal
{
    internal interface IChartLayer
    {
        int DrawLayer(LayoutBox box, DrawArea area, RenderContext context);
        void AssignLayer(DrawArea area, int layer);
    }
    internal enum DragRegion : int
    {
        Outside = -1,
        Inside = 0,
        Border = 1,
        Selection = 2,
    }
    
    internal enum CursorZone : int
    {
        Center = 0,
        North = 1,
        NorthEast = 2,
        East = 3,
        SouthEast = 4,
        South = 5,
        SouthWest = 6,
        West = 7,
        NorthWest = 8,
        Outside = 9,
    }

    internal interface IBinaryWriter
    {
        long Position { get; }
        void WriteBytesRange(byte[] buffer, int offset, int count);
        void WriteBytes(byte[] buffer);
        void WriteInt32(int value);
        void Flush();
    }

    internal struct DragState
    {
        internal bool IsActive;
        internal bool IsMoving;
        internal int StartX;
        internal int StartY;
    }

    internal interface IScaleSource
    {
        bool IsEnabled();
        bool IsVisible();
        double Scale(double value);
    }

    internal interface IViewPortLayout
    {
        double ConvertX(double value);
        void ResizeViewPort(double width, double height);
        int GetState();
        double GetLength(int index);
        double GetWidth();
        double GetHeight();
        double ConvertSize(double value);
        double ConvertY(double value);
        void MoveViewPort(double x, double y);
    }
}
