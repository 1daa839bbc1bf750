namespace ChartDirector {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using ChartDirector.Internal;

    /// <summary>
    /// The AbstractWinViewPortControl class implements the drag selection, dragging and resizing
    /// features of the ViewPortControl. It draws the view port on the dynamic layer of the chart
    /// that it is bounded to.
    /// </summary>
    ///
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public class AbstractWinViewPortControl {

        public AbstractWinViewPortControl() {
        }

        //
        // The parts of the view port the mouse can be on, arranged like a numeric keypad
        //
        private const int C_NoSel = 0;
        private const int C_BottomLeftSel = 1;
        private const int C_BottomSel = 2;
        private const int C_BottomRightSel = 3;
        private const int C_LeftSel = 4;
        private const int C_MoveSel = 5;
        private const int C_RightSel = 6;
        private const int C_TopLeftSel = 7;
        private const int C_TopSel = 8;
        private const int C_TopRightSel = 9;

        private bool dragInsideToMove = true;
        private bool dragBorderToResize = true;
        private bool dragOutsideToSelect = true;
        private bool clickToCenter = true;
        private int mouseMargin = 4;
        private int cornerMargin = 8;
        private Color viewPortFillColor = Color.Transparent;
        private Color viewPortBorderColor = Color.FromArgb(127, 0, 0, 0);
        private int viewPortBorderWidth = 1;
        private Color viewPortExternalColor = Color.FromArgb(127, 255, 255, 255);
        private Color selectionBorderColor = Color.FromArgb(127, 0, 0, 0);
        private int selectionBorderWidth = 1;

        //
        // The chart viewer that the view port control is bounded to
        //
        private AbstractWinChartViewer viewer;

        //
        // The chart that the view port control is bounded to. Usually this is the same as the
        // viewer's base chart.
        //
        private BaseChart viewPortChart;

        //
        // The mouse is dragging or not. -1 means the mouse is not dragging. Otherwise it indicates
        // the object the mouse is dragging.
        //
        private int mouseDrag = -1;

        //
        // The current plot area coordinates
        //
        private int plotAreaLeft = -1;
        private int plotAreaTop = -1;
        private int plotAreaWidth = -1;
        private int plotAreaHeight = -1;

        //
        // The mouse down position and the current mouse position
        //
        private double imgCoorX1;
        private double imgCoorY1;
        private double imgCoorX2;
        private double imgCoorY2;

        //
        // The view port at the time of the mouse down
        //
        private double orgVPL;
        private double orgVPT;
        private double orgVPW;
        private double orgVPH;

        //
        // The state of the current mouse operation
        //
        private bool inDrag;
        private bool isMoved;
        private bool isDragged;
        private bool isValidSel;


        /// <summary>
        /// Sets the <c>BaseChart</c> that the ViewPortControl is bounded to.
        /// </summary>
        /// <value>The <c>BaseChart</c> that the ViewPortControl is bounded to</value>
        public BaseChart Chart {
            set {
                viewPortChart = value;
                if (viewPortChart != null)
                {
                    updatePlotAreaInfo(viewPortChart);
                    paintViewPort();
                }
            }
            get {
                return viewPortChart;
            }
        }

        /// <summary>
        /// Refreshes the cached plot area bounds that every image/chart coordinate conversion in
        /// this class depends on. The bounds stay at -1 until a non-null chart is assigned, and a
        /// null assignment keeps the previous ones.
        /// </summary>
        private void updatePlotAreaInfo(BaseChart c) {
            plotAreaLeft = (int)c.getProperty(516);
            plotAreaTop = (int)c.getProperty(520);
            // Width and height are computed as far edge minus near edge, so they are sizes in
            // pixels rather than coordinates.
            plotAreaWidth = (int)c.getProperty(518) - plotAreaLeft;
            plotAreaHeight = (int)c.getProperty(514) - plotAreaTop;
        }

        /// <summary>
        /// Tests if a point is inside the plot area of the chart.
        /// </summary>
        /// <param name="x">The x coordinate of the pixel</param>
        /// <param name="y">The y coordinate of the pixel</param>
        /// <returns>True if the point is inside the plot area. False otherwise.
        /// </returns>
        public bool inPlotArea(double x, double y) {
            return ChartMath.inRange(plotAreaLeft, x, plotAreaLeft + plotAreaWidth)
                && ChartMath.inRange(plotAreaTop, y, plotAreaTop + plotAreaHeight);
        }

        /// <summary>
        /// Sets the <c>AbstractWinChartViewer</c> that the ViewPortControl is bounded to.
        /// </summary>
        /// <param name="wcv">The <c>AbstractWinChartViewer</c> that the
        /// ViewPortControl is bounded to</param>
        public void setChartViewer(AbstractWinChartViewer wcv) {
            viewer = wcv;
        }

        /// <summary>
        /// Whether User can drag outside the view port to draw the new view port.
        /// </summary>
        /// <value>True if User can drag outside the view port to draw the new view port. False
        /// otherwise.</value>
        public bool DragOutsideToSelect {
            set {
                dragOutsideToSelect = value;
            }
            get {
                return dragOutsideToSelect;
            }
        }

        /// <summary>
        /// Whether User can drag inside the view port to move the view port around.
        /// </summary>
        /// <value>True if User can drag inside the view port to move the view port around. False
        /// otherwise.</value>
        public bool DragInsideToMove {
            set {
                dragInsideToMove = value;
            }
            get {
                return dragInsideToMove;
            }
        }

        /// <summary>
        /// Whether User can drag the border of the view port to resize it.
        /// </summary>
        /// <value>True if User can drag the border of the view port to resize it. False
        /// otherwise.</value>
        public bool DragBorderToResize {
            set {
                dragBorderToResize = value;
            }
            get {
                return dragBorderToResize;
            }
        }

        /// <summary>
        /// Whether User can click on the background area to move the view port to the position.
        /// </summary>
        /// <value>True if User can click on the background area to move the view port to the
        /// position. False otherwise.</value>
        public bool ClickToCenter {
            set {
                clickToCenter = value;
            }
            get {
                return clickToCenter;
            }
        }

        /// <summary>
        /// Gets and sets the view port fill color.
        /// </summary>
        /// <value>A <c>System.Drawing.Color</c></value>
        public Color ViewPortFillColor {
            set {
                viewPortFillColor = value;
            }
            get {
                return viewPortFillColor;
            }
        }

        /// <summary>
        /// Gets and sets the view port border color.
        /// </summary>
        /// <value>A <c>System.Drawing.Color</c></value>
        public Color ViewPortBorderColor {
            set {
                viewPortBorderColor = value;
            }
            get {
                return viewPortBorderColor;
            }
        }

        /// <summary>
        /// Gets and sets the view port border line width.
        /// </summary>
        /// <value>A <c>System.Int32</c></value>
        public int ViewPortBorderWidth {
            set {
                viewPortBorderWidth = value;
            }
            get {
                return viewPortBorderWidth;
            }
        }

        /// <summary>
        /// Gets and sets the color of the external area of the view port.
        /// </summary>
        /// <value>A <c>System.Drawing.Color</c></value>
        public Color ViewPortExternalColor {
            set {
                viewPortExternalColor = value;
            }
            get {
                return viewPortExternalColor;
            }
        }

        /// <summary>
        /// Gets and sets the border color of the selection area drawn by the mouse.
        /// </summary>
        /// <value>A <c>System.Drawing.Color</c></value>
        public Color SelectionBorderColor {
            set {
                selectionBorderColor = value;
            }
            get {
                return selectionBorderColor;
            }
        }

        /// <summary>
        /// Gets and sets the border line width of the selection area.
        /// </summary>
        /// <value>A <c>System.Int32</c></value>
        public int SelectionBorderWidth {
            set {
                selectionBorderWidth = value;
            }
            get {
                return selectionBorderWidth;
            }
        }

        /// <summary>
        /// Gets the part of the view port that is under the mouse, so that the mouse cursor can
        /// be set accordingly. 0 means outside the view port, 5 means inside the view port, and
        /// the other values from 1 to 9 denote the borders and corners.
        /// </summary>
        /// <value>The code of the part of the view port under the mouse.</value>
        public int MouseCursor {
            set {
                mouseCursor = value;
            }
            get {
                return mouseCursor;
            }
        }

        private int mouseCursor;

        public bool NeedUpdateDisplay {
            get {
                return needUpdateDisplay;
            }
        }

        private bool needUpdateDisplay = false;

        public bool NeedUpdateChart {
            get {
                return needUpdateChart;
            }
        }

        private bool needUpdateChart = false;

        public bool NeedUpdateImageMap {
            get {
                return needUpdateImageMap;
            }
        }

        private bool needUpdateImageMap = false;

        //
        // Convert chart coordinates to image coordinates
        //
        private int xImgCoor(double chartX) {
            // Maps a 0..1 view port fraction onto the plot area. For example, with a left of 50
            // and a width of 400, a fraction of 0.25 gives 50 plus ChartMath.round(100). Max(0, ...)
            // stops the -1 width held before any chart is bound from flipping the direction.
            return plotAreaLeft + (int)ChartMath.round(chartX
                * System.Math.Max(0, plotAreaWidth));
        }

        private int yImgCoor(double chartY) {
            return plotAreaTop + (int)ChartMath.round(chartY
                * System.Math.Max(0, plotAreaHeight));
        }

        //
        // Convert image coordinates to chart coordinates
        //
        private double xChartCoor(double imgX) {
            // Inverse of xImgCoor. With a left of 50 and a width of 400, pixel 150 gives 0.25.
            // Points outside the plot area give values below 0 or above 1, so callers pass the
            // result through ChartMath.clamp. A width of 1 or less, including the unset -1, returns 0
            // and so never divides by zero.
            if (plotAreaWidth > 1)
                return (imgX - plotAreaLeft) / plotAreaWidth;
            else
                return 0;
        }

        private double yChartCoor(double imgY) {
            if (plotAreaHeight > 1)
                return (imgY - plotAreaTop) / plotAreaHeight;
            else
                return 0;
        }

        //
        // Draw the view port control.
        //
        /// <summary>
        /// Draws the view port control on the dynamic layer of the chart.
        /// </summary>
        ///
        public void paintViewPort()
        {
            // Nothing can be drawn until both the chart and the viewer are bound, because the view
            // port fractions come from the viewer and the pixels come from the chart.
            if ((viewPortChart == null) || (viewer == null))
                return;

            // Ensure dynamic layer available.
            DrawArea d = viewPortChart.initDynamicLayer();

            // Current view port edges in pixels. They are also passed to the selection code below,
            // where they stand in for the edges in a direction that cannot be zoomed.
            int imgX1 = xImgCoor(viewer.ViewPortLeft);
            int imgX2 = xImgCoor(viewer.ViewPortLeft + viewer.ViewPortWidth);
            int imgY1 = yImgCoor(viewer.ViewPortTop);
            int imgY2 = yImgCoor(viewer.ViewPortTop + viewer.ViewPortHeight);

            //
            // Draw the viewport
            //
            draw(d, imgX1, imgX2, imgY1, imgY2);

            //
            // Draw the new viewport that the user is selecting.
            //
            if (inDrag) {
                int selX1 = ChartMath.roundToInt(
                    System.Math.Min(this.imgCoorX1, imgCoorX2));
                int selX2 = ChartMath.roundToInt(
                    System.Math.Max(this.imgCoorX1, imgCoorX2));
                int selY1 = ChartMath.roundToInt(
                    System.Math.Min(this.imgCoorY1, imgCoorY2));
                int selY2 = ChartMath.roundToInt(
                    System.Math.Max(this.imgCoorY1, imgCoorY2));

                //
                // For zooms that maintains zoomXYRatio, compute the position of the new viewport.
                //
                if (viewer.ZoomXYRatio > 0) {
                    double newX, newY, newWidth, newHeight;
                    getSelBoxWithRatio(viewer.ZoomXYRatio, out newX, out newY, out newWidth, out newHeight);
                    selX1 = xImgCoor(newX);
                    selX2 = xImgCoor(newX + newWidth);
                    selY1 = yImgCoor(newY);
                    selY2 = yImgCoor(newY + newHeight);
                }

                //
                // Draw a border of the new box. The selection is only valid if it overlaps the
                // plot area in the zoomable directions. The border is clipped to the plot area.
                //
                bool isHorizontalZoomAllowed = (viewer.ZoomDirection != WinChartDirection.Vertical);
                bool isVerticalZoomAllowed = (viewer.ZoomDirection != WinChartDirection.Horizontal);

                int leftBound = xImgCoor(0);
                int rightBound = xImgCoor(1);
                int topBound = yImgCoor(0);
                int bottomBound = yImgCoor(1);

                // isValidSel is only computed here, so handleMouseUp depends on this method having
                // run during the drag. handleMouseMove calls it whenever inDrag is set. A
                // selection lying entirely outside the plot area in a zoomable direction is
                // rejected and nothing is drawn.
                isValidSel = ((!isHorizontalZoomAllowed || ((selX1 <= rightBound) && (selX2 >= leftBound)))
                    && (!isVerticalZoomAllowed || ((selY1 <= bottomBound) && (selY2 >= topBound))));

                if (isValidSel) {
                    // In a direction that cannot be zoomed, the selection takes the current view
                    // port edges, so the preview spans exactly what will remain unchanged.
                    selX1 = isHorizontalZoomAllowed ? ChartMath.clamp(leftBound, selX1, rightBound) : imgX1;
                    selX2 = isHorizontalZoomAllowed ? ChartMath.clamp(leftBound, selX2, rightBound) : imgX2;
                    selY1 = isVerticalZoomAllowed ? ChartMath.clamp(topBound, selY1, bottomBound) : imgY1;
                    selY2 = isVerticalZoomAllowed ? ChartMath.clamp(topBound, selY2, bottomBound) : imgY2;

                    d.rect(selX1, selY1, selX2, selY2, ChartDirector.Chart.CColor(selectionBorderColor),
                        ChartDirector.Chart.Transparent, ChartDirector.Chart.flatBorder(selectionBorderWidth));
                }
            }

            // Tells the owner to repaint the display. Any handler that calls this method in the
            // same event leaves the flag set.
            needUpdateDisplay = true;
        }

        //
        // Draw the outside area and the viewport
        //
        private void draw(DrawArea d, int imgX1, int imgX2, int imgY1, int imgY2) {
            int externalFillColor = ChartDirector.Chart.CColor(viewPortExternalColor);

            // The first four points are the plot area corners. After the marker value come the
            // four view port corners, so a single polyShape call covers both outlines with the
            // external color.
            int [] points = {
                plotAreaLeft, plotAreaTop,
                plotAreaLeft + plotAreaWidth, plotAreaTop,
                plotAreaLeft + plotAreaWidth, plotAreaTop + plotAreaHeight,
                plotAreaLeft, plotAreaTop + plotAreaHeight,
                unchecked((int)0xb0000001), imgX1, imgY1, imgX2, imgY1, imgX2, imgY2, imgX1, imgY2
            };

            d.polyShape(points, ChartDirector.Chart.Transparent, externalFillColor);
            // The view port rectangle is drawn after the external shape so that its border and
            // fill lie on top.
            d.rect(imgX1, imgY1, imgX2, imgY2, ChartDirector.Chart.CColor(viewPortBorderColor),
                ChartDirector.Chart.CColor(viewPortFillColor), ChartDirector.Chart.flatBorder(viewPortBorderWidth));
        }

        /// <summary>
        /// Each mouse handler starts by clearing these flags, so they always describe only the most
        /// recent event.
        /// </summary>
        private void resetFlags() {
            needUpdateDisplay = false;
            needUpdateChart = false;
            needUpdateImageMap = false;
        }
        ///
        /// <summary>
        /// Handles the mouse down event on the plot area.
        /// </summary>
        /// <param name="x">
        /// The x coordinate of the mouse event.
        /// </param>
        /// <param name="y">
        /// The y coordinate of the mouse event.
        /// </param>
        public void handleMouseDown(double x, double y) {
            resetFlags();
            // Both corners start at the press point. A press without any move therefore gives a
            // zero-size selection, and click-to-center uses this point.
            imgCoorX1 = imgCoorX2 = x;
            imgCoorY1 = imgCoorY2 = y;
            // Fixes the part being dragged for the whole gesture. handleMouseMove then acts on
            // this part even if the pointer leaves it.
            mouseDrag = pointInView(x, y);
            // Every move is computed from the view port as it was at mouse down, plus the total
            // displacement since mouse down. Moves therefore never accumulate rounding or clamping
            // from earlier moves.
            orgVPL = viewer.ViewPortLeft;
            orgVPT = viewer.ViewPortTop;
            orgVPW = viewer.ViewPortWidth;
            orgVPH = viewer.ViewPortHeight;
            inDrag = false;
            isMoved = false;
            isDragged = false;
            isValidSel = false;
        }

        private int pointInView(double imgX, double imgY) {
            int x1 = xImgCoor(viewer.ViewPortLeft);
            int x2 = xImgCoor(viewer.ViewPortLeft + viewer.ViewPortWidth);
            int y1 = yImgCoor(viewer.ViewPortTop);
            int y2 = yImgCoor(viewer.ViewPortTop + viewer.ViewPortHeight);
            int x = ChartMath.roundToInt(imgX);
            int y = ChartMath.roundToInt(imgY);

            // At most 9 entries are needed: the move code plus 8 borders and corners.
            int [] vertexCode = new int[9];
            int vertices = 0;

            // The order of entries matters. Candidates with equal distance keep the earlier one,
            // because the comparison below is strict.
            if (dragInsideToMove)
                vertexCode[vertices++] = 5;

            if (dragBorderToResize)
            {
                // Only the borders that can change in the allowed zoom direction are offered. In a
                // horizontal-only zoom, for example, the top, bottom and corners are never
                // returned.
                switch (viewer.ZoomDirection)
                {
                    case WinChartDirection.Horizontal:
                        vertexCode[vertices++] = 4;
                        vertexCode[vertices++] = 6;
                        break;
                    case WinChartDirection.Vertical:
                        vertexCode[vertices++] = 8;
                        vertexCode[vertices++] = 2;
                        break;
                    default:
                        vertexCode[vertices++] = 4;
                        vertexCode[vertices++] = 6;
                        vertexCode[vertices++] = 8;
                        vertexCode[vertices++] = 2;
                        vertexCode[vertices++] = 7;
                        vertexCode[vertices++] = 9;
                        vertexCode[vertices++] = 1;
                        vertexCode[vertices++] = 3;
                        break;
                }
            }

            //
            // Find the point that matches imgX and imgY the most.
            //
            int match = -1;
            int distance = int.MaxValue;
            for (int i = 0; i < vertices; ++i) {
                int currentDistance = distanceSqr(vertexCode[i], x, y, x1, y1, x2, y2);
                // A negative distance means the point is outside that part's hit box. Among the
                // parts that do contain the point, the smallest measure wins, so a point near both
                // a border and the interior goes to whichever centre or vertex is closer.
                if ((currentDistance >= 0) && (currentDistance < distance)) {
                    distance = currentDistance;
                    match = i;
                }
            }

            //
            // If none is close enough, return 0 (no match)
            //
            if (match < 0)
                return 0;

            return vertexCode[match];
        }

        /// <summary>
        /// Handles the mouse up event.
        /// </summary>
        /// <param name="x">
        /// The x coordinate of the mouse event.
        /// </param>
        /// <param name="y">
        /// The y coordinate of the mouse event.
        /// </param>
        public void handleMouseUp(double x, double y) {
            resetFlags();
            // Ends the gesture, so later moves only update the cursor.
            mouseDrag = -1;

            if (inDrag) {
                if (isValidSel) {
                    // Width is assigned before left and height before top. The Min(1 - size) keeps
                    // the box inside the 0..1 range.
                    if (viewer.ZoomXYRatio > 0) {
                        double newX, newY, newWidth, newHeight;
                        getSelBoxWithRatio(viewer.ZoomXYRatio, out newX, out newY, out newWidth, out newHeight);

                        viewer.ViewPortWidth = System.Math.Max(viewer.minViewPortWidth(), newWidth);
                        viewer.ViewPortLeft = System.Math.Min(1 - viewer.ViewPortWidth, newX);
                        viewer.ViewPortHeight = System.Math.Max(viewer.minViewPortHeight(), newHeight);
                        viewer.ViewPortTop = System.Math.Min(1 - viewer.ViewPortHeight, newY);
                    } else {
                        //
                        // Normal zoom in
                        //
                        if (viewer.ZoomDirection != WinChartDirection.Vertical) {
                            // The mouse-down and mouse-up points may be in either order. Min gives
                            // the left edge and Abs gives the width.
                            double chartX1 = ChartMath.clamp(0, xChartCoor(imgCoorX1), 1);
                            double chartX2 = ChartMath.clamp(0, xChartCoor(imgCoorX2), 1);
                            viewer.ViewPortLeft = System.Math.Min(chartX1, chartX2);
                            viewer.ViewPortWidth = System.Math.Max(viewer.minViewPortWidth(),
                                System.Math.Abs(chartX1 - chartX2));
                        }
                        if (viewer.ZoomDirection != WinChartDirection.Horizontal) {
                            double chartY1 = ChartMath.clamp(0, yChartCoor(imgCoorY1), 1);
                            double chartY2 = ChartMath.clamp(0, yChartCoor(imgCoorY2), 1);
                            viewer.ViewPortTop = System.Math.Min(chartY1, chartY2);
                            viewer.ViewPortHeight = System.Math.Max(viewer.minViewPortHeight(),
                                System.Math.Abs(chartY1 - chartY2));
                        }
                    }

                    //
                    // ViewPort has been updated. Generate needUpdateChart and needUpdateImageMap
                    // flags so chart update and image map update can happen later.
                    //
                    inDrag = false;
                    // The view port fractions were replaced, so both the chart and the image map
                    // must be rebuilt by the owner.
                    needUpdateChart = true;
                    needUpdateImageMap = true;
                    return;
                }
            } else if (isMoved) {
                //
                // ViewPort moved. Generate needUpdateImageMap flag so image map update can happen later.
                //
                needUpdateImageMap = true;
                return;
            } else if (clickToCenter && !isDragged) {
                //
                // Clicking the background of the control will move the center of the view port to
                // the clicked point
                //
                double newLeft = (viewer.ScrollDirection != WinChartDirection.Vertical) ?
                    (xChartCoor(imgCoorX2) - viewer.ViewPortWidth / 2) :
                    (viewer.ViewPortLeft);

                double newTop = (viewer.ScrollDirection != WinChartDirection.Horizontal) ?
                    (yChartCoor(imgCoorY2) - viewer.ViewPortHeight / 2) : 
                    (viewer.ViewPortTop);

                // Both flags follow whether the viewer reports that it actually changed the view
                // port.
                needUpdateChart = needUpdateImageMap =
                    viewer.updateViewPortIfNecessary(newLeft, newTop, viewer.ViewPortWidth,
                    viewer.ViewPortHeight);
            }
        }

        /// <summary>
        /// Handles the mouse move event.
        /// </summary>
        /// <param name="x">
        /// The x coordinate of the mouse event.
        /// </param>
        /// <param name="y">
        /// The y coordinate of the mouse event.
        /// </param>
        /// <param name="isDragging">
        /// Whether the mouse is being dragged.
        /// </param>
        public void handleMouseMove(double x, double y, bool isDragging) {
            resetFlags();

            //
            // Update the mouse cursor
            //
            mouseCursor = (mouseDrag == -1) ? pointInView(x, y) : mouseDrag;
            if (mouseDrag == -1)
                return;

            //
            // Compute the x and y displacement
            //
            imgCoorX2 = x;
            imgCoorY2 = y;
            // Displacement is measured from the mouse-down point in chart fractions. For example,
            // dragging 40 pixels right across a 400-pixel plot area gives a deltaX of 0.1.
            double deltaX = xChartCoor(imgCoorX2) - xChartCoor(imgCoorX1);
            double deltaY = yChartCoor(imgCoorY2) - yChartCoor(imgCoorY1);

            //
            // Maintain the new viewport.
            //
            double vpx = orgVPL;
            double vpr = orgVPW;
            double vpy = orgVPT;
            double vpb = orgVPH;

            //
            // Modify the part of the viewport as required by the mouse drag operation
            //
            int newSel = -1;
            int resizeBorder = -1;
            switch (mouseDrag) {
                case C_NoSel: {
                    // Selection starts only once an actual drag occurs. After that, inDrag stays
                    // set until mouse up, even if a later move reports no drag.
                    inDrag |= dragOutsideToSelect && isDragging;
                    if (inDrag)
                        paintViewPort();

                    // inDrag = true will update the screen
                    break;
                }
                case C_MoveSel: {
                    //
                    // Move the entire viewport
                    //
                    if (viewer.ScrollDirection != WinChartDirection.Vertical)
                        vpx = System.Math.Min(1 - viewer.ViewPortWidth, ChartMath.clamp(0, deltaX + orgVPL, 1));
                    if (viewer.ScrollDirection != WinChartDirection.Horizontal)
                        vpy = System.Math.Min(1 - viewer.ViewPortHeight, ChartMath.clamp(0, deltaY + orgVPT, 1));

                    // isMoved = true will trigger an image map update on mouse up
                    isMoved = true;
                    break;
                }
                default: {
                    if (viewer.ZoomDirection != WinChartDirection.Vertical) {
                        switch (mouseDrag) {
                            case C_LeftSel:
                            case C_TopLeftSel:
                            case C_BottomLeftSel: {
                                //
                                // For left sizing, the new left can be anywhere between the chart left edge and the right
                                // edge, and reject anything that will make it negative width.
                                //
                                if (deltaX <= orgVPW || orgVPL + orgVPW + viewer.minViewPortWidth() > 1) {
                                    newSel = C_RightSel;
                                    vpx = ChartMath.clamp(0, orgVPL + deltaX, orgVPL + orgVPW - viewer.minViewPortWidth());
                                    vpr = orgVPL + orgVPW - vpx;
                                } else {
                                    newSel = C_LeftSel;
                                    vpx = orgVPL + orgVPW;
                                    vpr = ChartMath.clamp(viewer.minViewPortWidth(), deltaX - orgVPW, 1 - vpx);
                                }
                                break;
                            }
                            case C_RightSel:
                            case C_TopRightSel:
                            case C_BottomRightSel: {
                                //
                                // For right sizing, the new right can be anywhere between the chart left edge and the
                                // chart right edge, and reject anything that will make it negative width.
                                //
                                if ((orgVPW + deltaX >= 0) || (orgVPL < viewer.minViewPortWidth())) {
                                    newSel = C_LeftSel;
                                    vpx = orgVPL;
                                    vpr = ChartMath.clamp(viewer.minViewPortWidth(), orgVPW + deltaX, 1 - vpx);
                                } else {
                                    newSel = C_RightSel;
                                    vpx = ChartMath.clamp(0, orgVPL + orgVPW + deltaX, orgVPL - viewer.minViewPortWidth());
                                    vpr = orgVPL - vpx;
                                }
                                break;
                            }
                        }
                    }

                    if (viewer.ZoomDirection != WinChartDirection.Horizontal) {
                        switch (mouseDrag) {
                            case C_TopSel:
                            case C_TopLeftSel:
                            case C_TopRightSel: {
                                //
                                // For top sizing, the new top can be anywhere between the chart top edge and the
                                // chart bottom edge, and reject anything that will make it negative height.
                                //
                                if (deltaY <= orgVPH || orgVPT + orgVPH + viewer.minViewPortHeight() > 1) {
                                    resizeBorder = C_BottomSel;
                                    vpy = ChartMath.clamp(0, orgVPT + deltaY, orgVPT + orgVPH - viewer.minViewPortHeight());
                                    vpb = orgVPT + orgVPH - vpy;
                                } else {
                                    resizeBorder = C_TopSel;
                                    vpy = orgVPT + orgVPH;
                                    vpb = ChartMath.clamp(viewer.minViewPortHeight(), deltaY - orgVPH, 1 - vpy);
                                }
                                break;
                            }
                            case C_BottomSel:
                            case C_BottomLeftSel:
                            case C_BottomRightSel: {
                                //
                                // For bottom sizing, the new bottom can be anywhere between the chart top edge and the
                                // chart bottom edge, and reject anything that will make it negative height.
                                //
                                if ((orgVPH + deltaY >= 0) || (orgVPT < viewer.minViewPortHeight())) {
                                    resizeBorder = C_TopSel;
                                    vpy = orgVPT;
                                    vpb = ChartMath.clamp(viewer.minViewPortHeight(), orgVPH + deltaY, 1 - vpy);
                                } else {
                                    resizeBorder = C_BottomSel;
                                    vpy = ChartMath.clamp(0, orgVPT + orgVPH + deltaY, orgVPT - viewer.minViewPortHeight());
                                    vpb = orgVPT - vpy;
                                }
                                break;
                            }
                        }

                        //
                        // For zoom with maintained zoom amount, adjust the new viewport size to maintain the ratio.
                        //
                        if (viewer.ZoomXYRatio > 0) {
                            double adjOrgVPL;
                            double adjOrgVPW;
                            // When a corner makes the width dominate, or only a left or right edge
                            // is dragged (resizeBorder stays -1), the height is derived from the
                            // width. For example, with a ratio of 2 and a width of 0.4, the height
                            // becomes 0.2. Otherwise the width is derived from the height.
                            if ((((vpr > vpb * viewer.ZoomXYRatio) && (newSel != -1)) || (resizeBorder == -1)))
                            {
                                //
                                // Specified width is taken as specified
                                //
                                adjOrgVPL = vpb;
                                vpb = ChartMath.clamp(viewer.minViewPortHeight(), vpr / viewer.ZoomXYRatio, 1);
                                // Repositions the top so that the anchored edge stays in place
                                // after the height change.
                                vpy = ZoomXYResizeBorder(resizeBorder, vpy, adjOrgVPL, vpb);

                                // The derived height was limited by ChartMath.clamp, so the width is
                                // derived back from the limited height to keep the ratio.
                                if (vpb != vpr / viewer.ZoomXYRatio)
                                {
                                    //
                                    // Size limit is hit
                                    //
                                    adjOrgVPW = vpr;
                                    vpr = vpb * viewer.ZoomXYRatio;
                                    vpx = ZoomXYNewSelBorder(newSel, vpx, adjOrgVPW, vpr);
                                }
                            } else {
                                //
                                // Specified height is taken as specified
                                //
                                adjOrgVPW = vpr;
                                vpr = ChartMath.clamp(viewer.minViewPortWidth(), vpb * viewer.ZoomXYRatio, 1);
                                vpx = ZoomXYNewSelBorder(newSel, vpx, adjOrgVPW, vpr);

                                if (vpr != vpb * viewer.ZoomXYRatio)
                                {
                                    //
                                    // Size limit is hit
                                    //
                                    adjOrgVPL = vpb;
                                    vpb = vpr / viewer.ZoomXYRatio;
                                    vpy = ZoomXYResizeBorder(resizeBorder, vpy, adjOrgVPL, vpb);
                                }
                            }
                        }
                    }

                    //
                    // isMoved = true will trigger an image map update on mouse up
                    //
                    isMoved = true;
                    break;
                }
            }

            //
            // If any of the ViewPortWidth or ViewPortHeight or ViewPortLeft or ViewPortTop changed
            // as a result of the above, needUpdateChart will be set to true so the change will
            // take effect later.
            //
            isDragged = isDragged || isDragging;
            // The viewer decides whether the new values differ. Only then does the owner need to
            // redraw the chart.
            needUpdateChart = viewer.updateViewPortIfNecessary(vpx, vpy, vpr, vpb);
        }

        //
        // Zoom operation with maintained ratio,
        //
        private double ZoomXYResizeBorder(int newSel, double vpy, double adjOrgVPL, double adjVPH)
        {
            switch (newSel)
            {
            case C_BottomSel:
                //
                // Bottom edge stays in place
                //
                vpy = System.Math.Max(0, vpy + adjOrgVPL - adjVPH);
                break;

            case C_TopSel:
                //
                // Top edge stays in place
                //
                vpy = System.Math.Min(vpy, 1 - adjVPH);
                break;

            default:
                //
                // Resize in/out
                //
                vpy = ChartMath.clamp(0, vpy - (adjVPH - adjOrgVPL) / 2, 1 - adjVPH);
                break;
            }

            return vpy;

        }

        //
        // Zoom operation with maintained ratio,
        //
        private double ZoomXYNewSelBorder(int newSel, double vpx, double adjOrgVPW, double adjVPW) {
            switch (newSel) {
            case C_LeftSel:
                //
                // Left edge stays in place
                //
                vpx = System.Math.Min(vpx, 1 - adjVPW);
                break;

            case C_RightSel:
                //
                // Right edge stays in place
                //
                vpx = System.Math.Max(0, vpx + adjOrgVPW - adjVPW);
                break;

            default:
                //
                // Resize in/out
                //
                vpx = ChartMath.clamp(0, vpx - (adjVPW - adjOrgVPW) / 2, 1 - adjVPW);
                break;
            }

            return vpx;
        }

        //
        // Compute the selection box when zoomXYRatio is in use
        //
        private void getSelBoxWithRatio(double ratio, out double x1, out double y1, out double w1, out double h1)
        {
            // Each corner is limited to 0..1 before the ratio is applied, so the parts of a drag
            // outside the plot area count as the plot area edge.
            double chartX1 = ChartMath.clamp(0, xChartCoor(imgCoorX1), 1);
            double chartX2 = ChartMath.clamp(0, xChartCoor(imgCoorX2), 1);
            double chartY1 = ChartMath.clamp(0, yChartCoor(imgCoorY1), 1);
            double chartY2 = ChartMath.clamp(0, yChartCoor(imgCoorY2), 1);

            x1 = System.Math.Min(chartX1, chartX2);
            w1 = System.Math.Abs(chartX2 - chartX1);
            y1 = System.Math.Min(chartY1, chartY2);
            h1 = System.Math.Abs(chartY2 - chartY1);

            // Grows the shorter side to match the ratio and never shrinks the longer one. For
            // example, with a ratio of 2, a width of 0.3 and a height of 0.1, the height becomes
            // 0.15.
            switch (ChartMath.sign(w1 - h1 * ratio))
            {
            case 1: // w > h * ratio
                //
                // Width is longer than height
                //
                h1 = System.Math.Min(1, w1 / ratio);
                // When the drag went upward, the box grows upward from the mouse-down row.
                // Otherwise it grows downward but is pushed up so it stays within 1.
                if (chartY2 < chartY1)
                    y1 = System.Math.Max(0, chartY1 - h1);
                else
                    y1 = System.Math.Min(y1, 1 - h1);

                // The height was capped at 1, so the width is reduced to keep the ratio and
                // repositioned by the same direction rule.
                if (h1 != (w1 / ratio))
                {
                    //
                    // Hit height barrier
                    //
                    w1 = h1 * ratio;
                    if (chartX2 < chartX1)
                        x1 = System.Math.Max(0, chartX1 - w1);
                    else
                        x1 = System.Math.Min(x1, 1 - w1);
                }
                break;
            case -1: // w < h * ratio
                //
                // Width is shorter than height
                //
                w1 = System.Math.Min(1, h1 * ratio);
                if (chartX2 < chartX1)
                    x1 = System.Math.Max(0, chartX1 - w1);
                else
                    x1 = System.Math.Min(x1, 1 - w1);

                if (w1 != (h1 * ratio))
                {
                    //
                    // Hit width barrier
                    //
                    h1 = w1 / ratio;
                    if (chartY2 < chartY1)
                        y1 = System.Math.Max(0, chartY1 - h1);
                    else
                        y1 = System.Math.Min(y1, 1 - h1);
                }
                break;
            default: // zoomXYRatio == actual ratio
                break;
            }
        }

        /// <summary>
        /// Set the radius around the mouse that mouse cursor change takes action.
        /// </summary>
        /// <param name="mouseMargin">The mouse radius in pixels taken for a drag start.</param>
        /// <param name="cornerMargin">
        /// An additional radius in pixels for the corners to make corner drag easier.
        /// </param>
        public void setMouseMargin(int mouseMargin, int cornerMargin)
        {
            this.mouseMargin = mouseMargin;
            this.cornerMargin = cornerMargin;
        }

        //
        // Compute the square of twice the distance between a point and the center of a box
        //
        private int dist2(int x, int y, int boxX1, int boxY1, int boxX2, int boxY2) {
            // Uses twice the offset from the centre so the midpoint needs no division. For
            // example, the point (3,4) against the box (0,0,4,4) gives offsets of 2 and 4 and a
            // result of 20, which is four times the squared distance.
            int deltax = x + x - boxX1 - boxX2;
            int deltay = y + y - boxY1 - boxY2;
            return deltax * deltax + deltay * deltay;
        }

        //
        // If a point is inside a box, return its distance measure to the center of the box.
        // Otherwise return -1.
        //
        private int eval1(int x, int y, int vertexX, int vertexY, int x2, int y2) {
            // Returns -1 outside the box, which pointInView treats as no match.
            if (ChartMath.inRange(vertexX, x, x2)
                && ChartMath.inRange(vertexY, y, y2))
                return dist2(x, y, vertexX, vertexY, x2, y2);

            return -1;
        }

        //
        // Check if a point is within a margin of a line reaching in from a vertex
        //
        private bool eval2(int x, int y, int lineX, int lineY, int lineUp, int margin) {
            // Tests a strip of half-width margin around a line that extends lineUp pixels from the
            // vertex. The margin is added on the side away from the arm, so the hit area extends
            // slightly outside the corner.
            return ChartMath.inRange(lineX - margin, x, lineX + margin)
                && ChartMath.inRange(lineY - margin * ChartMath.sign(lineUp),
                y, lineY + lineUp);
        }

        //
        // Check distance of a point to a vertex with arms reaching in from the vertex both
        // horizontally and vertically as defined by the parms
        //
        private int eval3(int x, int y, int vertexX, int vertexY, int x2, int y2, int curveRadius, int cornerWidth) {
            // When the line margin exceeds the corner arm length, a square around the vertex is
            // used instead of the two arms.
            if (curveRadius > cornerWidth)
                return eval1(x, y, vertexX - curveRadius, vertexY - curveRadius, vertexX + curveRadius, vertexY + curveRadius);
            else {
                // The arms point toward the opposite corner, so they lie along the two borders
                // that meet at this vertex.
                int curveAdjX = cornerWidth * ChartMath.sign(x2 - vertexX);
                int curveAdjY = cornerWidth * ChartMath.sign(y2 - vertexY);
                if (eval2(x, y, vertexX, vertexY, curveAdjY, curveRadius) || eval2(y, x, vertexY, vertexX, curveAdjX, curveRadius))
                    return dist2(x, y, vertexX, vertexY, vertexX, vertexY);
                else
                    return -1;
            }
        }

        //
        // Check distance of a point to a vertex or edge line.
        //
        private int distanceSqr(int vertexType, int imgX, int imgY, int x1, int y1, int x2, int y2) {
            // The hit margin is never smaller than half the border width. For example, a 10-pixel
            // border gives a margin of 5 instead of the default 4.
            int lineMargin = System.Math.Max(viewPortBorderWidth / 2, mouseMargin);

            switch (vertexType) {
                case 4:
                    return eval1(imgX, imgY, x1 - lineMargin, y1, x1 + lineMargin, y2);
                case 6:
                    return eval1(imgX, imgY, x2 - lineMargin, y1, x2 + lineMargin, y2);
                case 8:
                    return eval1(imgX, imgY, x1, y1 - lineMargin, x2, y1 + lineMargin);
                case 2:
                    return eval1(imgX, imgY, x1, y2 - lineMargin, x2, y2 + lineMargin);
                case 7:
                    return eval3(imgX, imgY, x1, y1, x2, y2, lineMargin, cornerMargin);
                case 9:
                    return eval3(imgX, imgY, x2, y1, x1, y2, lineMargin, cornerMargin);
                case 1:
                    return eval3(imgX, imgY, x1, y2, x2, y1, lineMargin, cornerMargin);
                case 3:
                    return eval3(imgX, imgY, x2, y2, x1, y1, lineMargin, cornerMargin);
                case 5:
                    // The move area is the whole view port, measured to its centre, so near a
                    // border the border usually wins.
                    return eval1(imgX, imgY, x1, y1, x2, y2);
                default:
                    return -1;
            }
        }
    }
}
