using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using ChartDirector.Internal;

namespace ChartDirector
{
    /// <summary>
    /// Internal Use Only
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class AbstractWinChartViewer
    {

        /// <summary>
        /// Represents a pair of Axis and full range id. This is used for calculations relating to
        /// axes that does not have a range. The axis discovers the range after the chart is drawn,
        /// so the calculation is deferred until the chart is drawn.
        /// </summary>
        class PendingAxis
        {
            internal Axis axis;
            internal string rangeId;

            internal PendingAxis(Axis axis, string rangeId)
            {
                this.axis = axis;
                this.rangeId = rangeId;
            }
        }

        //
        // Plot area metrics, updated from BaseChart.
        //
        private int m_plotAreaLeft = -1;
        private int m_plotAreaTop = -1;
        private int m_plotAreaWidth = -1;
        private int m_plotAreaHeight = -1;

        /// <summary>
        /// Gets the left of the plot area.
        /// </summary>
        public int PlotAreaLeft
        {
            get { return m_plotAreaLeft; }
        }

        /// <summary>
        /// Gets the top of the plot area.
        /// </summary>
        public int PlotAreaTop
        {
            get { return m_plotAreaTop; }
        }

        /// <summary>
        /// Gets the width of the plot area.
        /// </summary>
        public int PlotAreaWidth
        {
            get { return m_plotAreaWidth; }
        }

        /// <summary>
        /// Gets the height of the plot area.
        /// </summary>
        public int PlotAreaHeight
        {
            get { return m_plotAreaHeight; }
        }

        /// <summary>
        /// Sets the plot area metrics.
        /// </summary>
        public void setChartMetrics(BaseChart c)
        {
            // This is more efficient as it does not need to create temporary objects or scale
            // method calls.
            m_plotAreaLeft = (int)c.getProperty(516);
            // Property 518 is read as the right edge and 514 as the bottom edge, so the width and
            // height are their differences from left and top.
            m_plotAreaTop = (int)c.getProperty(520);
            m_plotAreaWidth = (int)c.getProperty(518) - m_plotAreaLeft;
            m_plotAreaHeight = (int)c.getProperty(514) - m_plotAreaTop;
        }

        /// <summary>
        /// Tests if a point is in the plot area.
        /// </summary>
        public bool inPlotArea(double x, double y)
        {
            // The edges of the plot area count as inside.
            return ChartMath.inRange(m_plotAreaLeft, x, m_plotAreaLeft + m_plotAreaWidth) &&
                ChartMath.inRange(m_plotAreaTop, y, m_plotAreaTop + m_plotAreaHeight);
        }

        //
        // Extended mouse area margins
        //

        int m_leftMouseMargin = 5;
        int m_rightMouseMargin = 5;
        int m_topMouseMargin = 5;
        int m_bottomMouseMargin = 5;

        /// <summary>
        /// Tests if a point is in the extended plot area. The extended plot area is the plot area
        /// and the mouse extended margins. This avoids flickering of track cursors when track
        /// lines are very close to the edge of the plot area.
        /// </summary>
        public bool inExtendedPlotArea(double x, double y)
        {
            int top = m_plotAreaTop - m_topMouseMargin;
            int bottom = m_plotAreaTop + m_plotAreaHeight + m_bottomMouseMargin;
            int left = m_plotAreaLeft - m_leftMouseMargin;
            int right = m_plotAreaLeft + m_plotAreaWidth + m_rightMouseMargin;
            return x >= left && x <= right && y >= top && y <= bottom;
        }

        /// <summary>
        /// Sets the extended mouse area margins.
        /// </summary>
        public void setPlotAreaMouseMargin(int leftMargin, int rightMargin, int topMargin, int bottomMargin)
        {
            m_leftMouseMargin = leftMargin;
            m_rightMouseMargin = rightMargin;
            m_topMouseMargin = topMargin;
            m_bottomMouseMargin = bottomMargin;
        }

        //
        // ViewPort update and validation
        //

        WinChartDirection m_scrollDirection = WinChartDirection.Horizontal;
        WinChartDirection m_zoomDirection = WinChartDirection.Horizontal;

        double m_zoomInRatio = 2;
        double m_zoomOutRatio = 0.5;
        double m_zoomXYRatio;
        double m_zoomInWidthLimit = 0.01;
        double m_zoomOutWidthLimit = 1;
        double m_zoomInHeightLimit = 0.01;
        double m_zoomOutHeightLimit = 1;
        double m_vpLeft;
        double m_vpTop;
        double m_vpWidth = 1;
        double m_vpHeight = 1;
        
        /// <summary>
        /// Gets or sets the direction scrolling is allowed.
        /// </summary>
        public WinChartDirection ScrollDirection
        {
            get { return m_scrollDirection; }
            set { m_scrollDirection = value; }
        }

        /// <summary>
        /// Gets or sets the direction zooming is allowed.
        /// </summary>
        public WinChartDirection ZoomDirection
        {
            get { return m_zoomDirection; }
            set { m_zoomDirection = value; }
        }

        /// <summary>
        /// Gets or sets the zoom in ratio.
        /// </summary>
        public double ZoomInRatio
        {
            get { return m_zoomInRatio; }
            set { if (value > 0) m_zoomInRatio = value; }
        }

        /// <summary>
        /// Gets or sets the zoom out ratio.
        /// </summary>
        public double ZoomOutRatio
        {
            get { return m_zoomOutRatio; }
            set { if (value > 0) m_zoomOutRatio = value; }
        }

        /// <summary>
        /// Gets or sets zoom XY ratio.
        /// </summary>
        public double ZoomXYRatio {
            // The ratio is fixed from the view port on first use in KeepAspectRatio mode, and it
            // is reset whenever another mode is read.
            get {
                if (ZoomDirection != WinChartDirection.KeepAspectRatio) {
                    m_zoomXYRatio = 0;
                } else if (m_zoomXYRatio == 0) {
                    // Upon first request, we determine the zoom XY ratio based on the view port.
                    m_zoomXYRatio = ViewPortWidth / ViewPortHeight;
                }
                return m_zoomXYRatio;
            }
        }

        /// <summary>
        /// Get or sets zoom out width limit.
        /// </summary>
        public double ZoomOutWidthLimit
        {
            get { return m_zoomOutWidthLimit; }
            // The limit is kept within 1e-30 to 1, so it is never zero and never larger than the
            // full range.
            set { m_zoomOutWidthLimit = ChartMath.clamp(1e-30, value, 1.0); }
        }

        internal double maxViewPortWidth()
        {
            if (ZoomXYRatio > 0)
            {
                // With a fixed aspect ratio, each width limit must also satisfy the height limit
                // converted to a width. The tighter of the two wins.
                return Math.Min(m_zoomOutWidthLimit, m_zoomOutHeightLimit * ZoomXYRatio);
            }
            else
            {
                return m_zoomOutWidthLimit;
            }
        }

        /// <summary>
        /// Gets or sets zoom in width limit.
        /// </summary>
        public double ZoomInWidthLimit
        {
            get { return m_zoomInWidthLimit; }
            set { m_zoomInWidthLimit = ChartMath.clamp(1e-30, value, 1.0); }
        }

        internal double minViewPortWidth()
        {
            if (ZoomXYRatio > 0)
            {
                return Math.Max(m_zoomInWidthLimit, m_zoomInHeightLimit * ZoomXYRatio);
            }
            else
            {
                return m_zoomInWidthLimit;
            }
        }

        /// <summary>
        /// Gets or sets zoom out height limit.
        /// </summary>
        public double ZoomOutHeightLimit
        {
            get { return m_zoomOutHeightLimit; }
            set { m_zoomOutHeightLimit = ChartMath.clamp(1e-30, value, 1.0); }
        }

        internal double maxViewPortHeight()
        {
            if (ZoomXYRatio > 0)
            {
                return Math.Min(m_zoomOutWidthLimit / ZoomXYRatio, m_zoomOutHeightLimit);
            }
            else
            {
                return m_zoomOutHeightLimit;
            }
        }

        /// <summary>
        /// Gets or sets zoom in height limit.
        /// </summary>
        public double ZoomInHeightLimit
        {
            get { return m_zoomInHeightLimit; }
            set { m_zoomInHeightLimit = ChartMath.clamp(1e-30, value, 1.0); }
        }

        internal double minViewPortHeight()
        {
            if (ZoomXYRatio > 0)
            {
                return Math.Max(m_zoomInWidthLimit / ZoomXYRatio, m_zoomInHeightLimit);
            }
            else
            {
                return m_zoomInHeightLimit;
            }
        }

        /// <summary>
        /// Tests if the current view port can zoom in (view port width is greater than zoom in
        /// width limit).
        /// </summary>
        public bool canZoomIn()
        {
            return (m_zoomDirection != WinChartDirection.Vertical) && (m_vpWidth > minViewPortWidth()) ||
                ((m_zoomDirection != WinChartDirection.Horizontal) && (m_vpHeight > minViewPortHeight()));
        }

        /// <summary>
        /// Tests if the current view port can zoom out (view port width is smaller than zoom out
        /// width limit).
        /// </summary>
        public bool canZoomOut()
        {
            return (m_zoomDirection != WinChartDirection.Vertical) && (m_vpWidth < maxViewPortWidth()) ||
                ((m_zoomDirection != WinChartDirection.Horizontal) && (m_vpHeight < maxViewPortHeight()));
        }

        /// <summary>
        /// Validates the view port to ensure it does not exceed the required bounds.
        /// </summary>
        public void validateViewPort()
        {
            // Width and height are clamped before left and top, because the upper bound for left
            // and top depends on them.
            m_vpWidth = ChartMath.clamp(0, m_vpWidth, 1);
            m_vpHeight = ChartMath.clamp(0, m_vpHeight, 1);
            m_vpLeft = ChartMath.clamp(0, m_vpLeft, 1 - m_vpWidth);
            m_vpTop = ChartMath.clamp(0, m_vpTop, 1 - m_vpHeight);
        }

        private bool moveViewPort(WinChartDirection direction1, double vpLeft1, double vpWidth1, double vpTop1, double vpHeight1)
        {
            double vpLeft0 = m_vpLeft;
            double vpTop0 = m_vpTop;
            double vpWidth0 = m_vpWidth;
            double vpHeight0 = m_vpHeight;

            //except vertically scrollable view port, we do not allow zoom in beyond the width or
            //height limits.
            if (((vpWidth1 < m_vpWidth) && (m_vpWidth < minViewPortWidth())) || (direction1 == WinChartDirection.Vertical))
            {
                if (((vpHeight1 < m_vpHeight) && (m_vpHeight < minViewPortHeight())) || (direction1 == WinChartDirection.Horizontal))
                {
                    return false;
                }
            }

            // With a fixed aspect ratio the height is always taken from the width. For example,
            // with ratio 2 a width of 0.4 gives a height of 0.2, and both are centred again after
            // clamping.
            if (ZoomXYRatio > 0)
            {
                //different lengths - must recalculate both
                if (vpWidth1 != m_vpWidth)
                {
                    vpHeight1 = vpWidth1 / ZoomXYRatio;
                    vpWidth0 = ChartMath.clamp(minViewPortWidth(), vpWidth1, maxViewPortWidth());
                    // Clamping the width moves the centre, so the left edge is shifted by half the
                    // change to keep the same centre.
                    vpLeft1 = vpLeft1 - (vpWidth0 - vpWidth1) / 2;
                    vpHeight0 = vpWidth0 / ZoomXYRatio;
                    vpTop1 = vpTop1 - (vpHeight0 - vpHeight1) / 2;
                }

                // The left edge is clamped so the view port stays inside 0 to 1 for its final
                // width.
                vpLeft0 = ChartMath.clamp(0, vpLeft1, 1 - vpWidth0);
                vpTop0 = ChartMath.clamp(0, vpTop1, 1 - vpHeight0);
            }
            else
            {
                //length changed - must ensure it is within valid zoom range
                if (direction1 != WinChartDirection.Vertical)
                {
                    if (vpWidth1 != m_vpWidth)
                    {
                        vpWidth0 = ChartMath.clamp(minViewPortWidth(), vpWidth1, maxViewPortWidth());
                        vpLeft1 = vpLeft1 - (vpWidth0 - vpWidth1) / 2;
                    }
                    // Each axis is changed only when the direction allows it; otherwise the old
                    // left or top value stays.
                    vpLeft0 = ChartMath.clamp(0, vpLeft1, 1 - vpWidth0);
                }

                if (direction1 != WinChartDirection.Horizontal)
                {
                    if (vpHeight1 != m_vpHeight)
                    {
                        vpHeight0 = ChartMath.clamp(minViewPortHeight(), vpHeight1, maxViewPortHeight());
                        vpTop1 = vpTop1 - (vpHeight0 - vpHeight1) / 2;
                    }
                    vpTop0 = ChartMath.clamp(0, vpTop1, 1 - vpHeight0);
                }
            }

            //update view port only if not completely identical to the old one.
            return updateViewPortIfNecessary(vpLeft0, vpTop0, vpWidth0, vpHeight0);
        }

        /// <summary>
        /// Updates the view port to the new position and size if the new view port is different
        /// from the old one.
        /// </summary>
        public bool updateViewPortIfNecessary(double newVpLeft, double newVpTop, double newVpWidth,
            double newVpHeight)
        {
            double oldVpLeft = m_vpLeft;
            double oldVpTop = m_vpTop;
            double oldVpWidth = m_vpWidth;
            double oldVpHeight = m_vpHeight;

            m_vpLeft = newVpLeft;
            m_vpTop = newVpTop;
            m_vpWidth = newVpWidth;
            m_vpHeight = newVpHeight;

            validateViewPort();

            // The result is true only if validation left at least one field different from its old
            // value.
            return oldVpLeft != m_vpLeft || oldVpTop != m_vpTop || oldVpWidth != m_vpWidth || oldVpHeight != m_vpHeight;
        }

        /// <summary>
        /// Scrolls the view port by a delta (dx, dy) from the original view port position.
        /// </summary>
        public bool dragScroll(double vpLeftAtStart, double vpTopAtStart, double dx, double dy)
        {
            // A pixel delta is turned into a view port delta by scaling with the visible fraction
            // per plot pixel. For example, width 0.5, plot width 500 and dx 100 give 0.1.
            return moveViewPort(m_scrollDirection, vpLeftAtStart + (m_vpWidth * dx / m_plotAreaWidth), m_vpWidth, vpTopAtStart +
                (m_vpHeight * dy / m_plotAreaHeight), m_vpHeight);
        }

        /// <summary>
        /// Given a desired scroll dx value, calculates the possible delta dx value given the
        /// current view port position (which may limit the amount of scrolling that is allowed).
        /// </summary>
        public double getDragX(double offsetX)
        {
            // Dragging left moves the view port right. The drag is limited to the pixels still
            // left before the right edge. The result is a whole number, and it is 0 or less.
            if ((offsetX < 0) && (m_vpLeft + m_vpWidth - m_vpWidth * offsetX / m_plotAreaWidth > 1))
            {
                return Math.Min(0, (int)Math.Floor((m_vpLeft + m_vpWidth - 1) * m_plotAreaWidth / m_vpWidth));
            }
            else if ((offsetX > 0) && (m_vpWidth * offsetX / m_plotAreaWidth > m_vpLeft))
            {
                return Math.Max(0, (int)Math.Ceiling(m_vpLeft * m_plotAreaWidth / m_vpWidth));
            }
            else
                return offsetX;
        }

        /// <summary>
        /// Given a desired scroll dy value, calculates the possible delta dx value given the
        /// current view port position (which may limit the amount of scrolling that is allowed).
        /// </summary>
        public double getDragY(double offsetY)
        {
            if ((offsetY < 0) && (m_vpTop + m_vpHeight - m_vpHeight * offsetY / m_plotAreaHeight > 1))
            {
                return Math.Min(0, (int)Math.Floor((m_vpTop + m_vpHeight - 1) * m_plotAreaHeight / m_vpHeight));
            }
            else if ((offsetY > 0) && (m_vpHeight * offsetY / m_plotAreaHeight > m_vpTop))
            {
                return Math.Max(0, (int)Math.Ceiling(m_vpTop * m_plotAreaHeight / m_vpHeight));
            }
            else
                return offsetY;
        }

        /// <summary>
        /// Zoom to a rectangular region of the chart.
        /// </summary>
        public bool zoomTo(double x, double y, double w, double h)
        {
            double newVpWidth = m_vpWidth * w / m_plotAreaWidth;
            double newVpHeight = m_vpHeight * h / m_plotAreaHeight;
            double newVpLeft = m_vpLeft + m_vpWidth * (x - m_plotAreaLeft) / m_plotAreaWidth;
            double newVpTop = m_vpTop + m_vpHeight * (y - m_plotAreaTop) / m_plotAreaHeight;

            return moveViewPort(m_zoomDirection, newVpLeft, newVpWidth, newVpTop, newVpHeight);
        }

        /// <summary>
        /// Zoom at a given point. The zoom ratio is applied to the view port to produce the new
        /// view port.
        /// </summary>
        public bool zoomAt(double x, double y, double zoomRatio)
        {
            // A ratio above 1 zooms in. The new view port is centred on the clicked point.
            double newVpWidth = m_vpWidth / zoomRatio;
            double newVpHeight = m_vpHeight / zoomRatio;
            double newVpLeft = m_vpLeft + (x - m_plotAreaLeft) * m_vpWidth / m_plotAreaWidth - newVpWidth / 2;
            double newVpTop = m_vpTop + (y - m_plotAreaTop) * m_vpHeight / m_plotAreaHeight - newVpHeight / 2;

            return moveViewPort(m_zoomDirection, newVpLeft, newVpWidth, newVpTop, newVpHeight);
        }

        /// <summary>
        /// Zoom around a given point by a factor of r.
        /// </summary>
        public bool zoomAround(double x, double y, double r)
        {
            // Here r is applied as a factor on the view port size, so r below 1 zooms in. The new
            // view port keeps the value under the point at the same pixel.
            if ((r <= 0) || (r == 1))
            {
                return false;
            }

            // Width and height are clamped first, so a zoom that is already at its limit returns
            // false without moving anything.
            double newVpWidth = ChartMath.clamp(minViewPortWidth(), m_vpWidth * r, maxViewPortWidth());
            double newVpHeight = ChartMath.clamp(minViewPortHeight(), m_vpHeight * r, maxViewPortHeight());
            if ((newVpWidth == m_vpWidth) && (newVpHeight == m_vpHeight))
            {
                return false;
            }

            double newVpLeft = m_vpLeft + (x - m_plotAreaLeft) * (m_vpWidth - newVpWidth) / m_plotAreaWidth;
            double newVpTop = m_vpTop + (y - m_plotAreaTop) * (m_vpHeight - newVpHeight) / m_plotAreaHeight;

            return moveViewPort(m_zoomDirection, newVpLeft, newVpWidth, newVpTop, newVpHeight);
        }

        /// <summary>
        /// Gets or sets current view port left boundary.
        /// </summary>
        public double ViewPortLeft
        {
            get { return m_vpLeft; }
            set { m_vpLeft = value; }
        }

        /// <summary>
        /// Gets or sets current view port top boundary.
        /// </summary>
        public double ViewPortTop
        {
            get { return m_vpTop; }
            set { m_vpTop = value; }
        }

        /// <summary>
        /// Gets or sets current view port width.
        /// </summary>
        public double ViewPortWidth
        {
            get { return m_vpWidth; }
            set { m_vpWidth = value; }
        }

        /// <summary>
        /// Gets or sets current view port height.
        /// </summary>
        public double ViewPortHeight
        {
            get { return m_vpHeight; }
            set { m_vpHeight = value; }
        }

        //
        // Full ranges
        //

        Dictionary<string, double> m_fullRanges = new Dictionary<string, double>();

        double getRange(string key) {
            return ChartMath.getOrDefault<string, double>(m_fullRanges, key, 0);
        }
        
        void setRange(string key, double value) {
            m_fullRanges[key] = value;
        }

        List<PendingAxis> m_pendingAxes = new List<PendingAxis>();

        /// <summary>
        /// Sets the full range of the axis.
        /// </summary>
        public void setFullRange(string id, double minValue, double maxValue)
        {
            setRange(id + "_min", minValue);
            setRange(id + "_max", maxValue);
        }

        /// <summary>
        /// Updates the full horizontal range while maintaining the view port so that the
        /// appearance of the chart does not change.
        /// </summary>
        public bool updateFullRangeH(string id, double minValue, double maxValue, int updateType)
        {
            return updateFullRange(id, minValue, maxValue, updateType, true);
        }

        /// <summary>
        /// Updates the full vertical range while maintaining the view port so that the appearance
        /// of the chart does not change.
        /// </summary>
        public bool updateFullRangeV(string id, double minValue, double maxValue, int updateType)
        {
            return updateFullRange(id, minValue, maxValue, updateType, false);
        }

        private bool updateFullRange(string id, double minValue, double maxValue, int updateType, bool isHorizontal) {
            double oldMin = getRange(id + "_min");
            double oldMax = getRange(id + "_max");
            if ((oldMin == minValue) && (oldMax == maxValue)) {
                return false;
            }

            //get the view port location
            double startValue = getValueAtViewPort(id, isHorizontal ? ViewPortLeft : (1 - ViewPortTop -
                ViewPortHeight));
            double endValue = getValueAtViewPort(id, isHorizontal ? (ViewPortLeft + ViewPortWidth) : (1 -
                ViewPortTop));

            setFullRange(id, minValue, maxValue);

            // If either the old or the new range is empty, there is no mapping between values and
            // view port, so the view port is left as it is but the range is still reported as
            // changed.
            if (oldMin == oldMax || minValue == maxValue)
            {
                return true;
            }

            //need to update the view port
            bool changed = (updateType == 0);
            if (!changed)
            {
                double shift = 0;
                if (updateType == 2) {
                    shift = maxValue - oldMax; // update max
                } else if (updateType == 3) {
                    shift = minValue - oldMin; // update min
                }

                changed = shift != 0;
                if (changed) {
                    startValue += shift; // new viewport = old viewport + (new max - old max)
                    endValue += shift;
                }

                // The old visible values, possibly shifted, are mapped into the new range. If the
                // range is reversed, min greater than max, the ratios come out in reverse order,
                // hence the swap.
                double startRatio = getViewPortAtValue(id, startValue);
                double endRatio = getViewPortAtValue(id, endValue);
                if (startRatio > endRatio) {
                    ChartMath.swap(ref startRatio, ref endRatio);
                }
                
                //view port must be within the range
                if (startRatio <= 0 && endRatio >= 1) {
                    startRatio = 0;
                    endRatio = 1;
                    changed = true;
                } else if (startRatio < 0) {
                    endRatio = Math.Min(1, endRatio - startRatio);
                    startRatio = 0;
                    changed = true;
                } else if (endRatio > 1) {
                    startRatio = Math.Max(0, startRatio + 1 - endRatio);
                    endRatio = 1;
                    changed = true;
                }

                if (isHorizontal) {
                    ViewPortLeft = startRatio;
                    ViewPortWidth = endRatio - startRatio;
                }
                else {
                    ViewPortTop = 1 - endRatio;
                    ViewPortHeight = endRatio - startRatio;
                }
            }

            //if range has changed, need to adjust zoom in limits
            if (updateType != 0) {
                // The zoom in limit is a fraction of the full range, so it is scaled by old span
                // over new span to keep the same smallest visible value span. For example, a range
                // that doubles halves the limit.
                double scale = Math.Abs((oldMax - oldMin) / (maxValue - minValue));
                if (isHorizontal) {
                    ZoomInWidthLimit = Math.Min(1, ZoomInWidthLimit * scale);
                } else {
                    ZoomInHeightLimit = Math.Min(1, ZoomInHeightLimit * scale);
                }
            }

            return changed;
        }

        /// <summary>
        /// Clears all the full ranges.
        /// </summary>
        public void clearAllRanges()
        {
            m_fullRanges.Clear();
            m_pendingAxes.Clear();
        }

        /// <summary>
        /// Get value in full range corresponding to a given view port position.
        /// </summary>
        public double getValueAtViewPort(string id, double ratio, bool isLogScale = false) {
            double minValue = getRange(id + "_min");
            double maxValue = getRange(id + "_max");
            // An empty or unknown range, which defaults to 0 to 0, gives its minimum for every
            // ratio.
            if (minValue == maxValue) {
                return minValue;
            }

            //linear or log scale
            return isLogScale ? (minValue * Math.Pow(Math.Abs(maxValue / minValue), ratio)) : (minValue
                + (maxValue - minValue) * ratio);
        }

        /// <summary>
        /// Infer view port position from axis and value. Inverse of getValueAtViewPort.
        /// </summary>
        public double getViewPortAtValue(string id, double value, bool isLogScale = false) {
            double minValue = getRange(id + "_min");
            double maxValue = getRange(id + "_max");

            //linear or log scale
            return isLogScale ? (Math.Log(value / minValue) / Math.Log(maxValue / minValue)) : ((value
                - minValue) / (maxValue - minValue));
        }

        //
        // Update the axis scale to synchronize with the view port
        //

        /// <summary>
        /// Synchronize linear axis scale with the view port position.
        /// </summary>
        public void syncLinearAxisWithViewPort(string id, Axis axis)
        {
            syncAxisWithViewPort(axis, id, 3);
        }

        /// <summary>
        /// Synchronize log axis scale with the view port position.
        /// </summary>
        public void syncLogAxisWithViewPort(string id, Axis axis)
        {
            syncAxisWithViewPort(axis, id, 4);
        }
        
        /// <summary>
        /// Synchronize date axis scale with the view port position.
        /// </summary>
        public void syncDateAxisWithViewPort(string id, Axis axis)
        {
            syncAxisWithViewPort(axis, id, 5);
        }

        /// <summary>
        /// When the full range is known, the axis scale is set from the view port. Otherwise the
        /// axis is queued and its range is worked out from the drawn axis when the next chart is
        /// assigned.
        /// </summary>
        private void syncAxisWithViewPort(Axis axis, string id, int scaleType) {
            double minValue = getRange(id + "_min");
            double maxValue = getRange(id + "_max");
            if (minValue != maxValue) {
                //max and min values are known
                bool isHorizontal = !axis.isVertical();
                // Vertical view port ratios grow downward while axis values grow upward, so the
                // span is flipped. For example, top 0.2 and height 0.3 give ratios 0.5 to 0.8.
                double startRatio = isHorizontal ? ViewPortLeft : 1 - ViewPortTop - ViewPortHeight;
                double endRatio = isHorizontal ? (ViewPortLeft + ViewPortWidth) : (1 - ViewPortTop);

                switch (scaleType) {
                    case 4:
                        axis.setLogScale(getValueAtViewPort(id, startRatio, true), getValueAtViewPort(id, endRatio, true));
                        break;

                    case 5:
                        axis.setDateScale(getValueAtViewPort(id, startRatio), getValueAtViewPort(id, endRatio));
                        break;

                    default:
                        axis.setLinearScale(getValueAtViewPort(id, startRatio), getValueAtViewPort(id, endRatio));
                        break;
                }


                // Rounding is turned off so the axis ends exactly at the view port values rather
                // than at rounded tick values.
                axis.setRounding(false, false);
            } else {
                //not known yet - defer until chart is drawn.
                m_pendingAxes.Add(new PendingAxis(axis, id));
            }
        }

        private void updatePendingFullRanges(BaseChart chart) {
            //if an axis is needed to convert from mouse coordinate to value, we need to perform a
            //"layout" since the axis scale is currently not known (yet).
            if (m_pendingAxes.Count > 0) {
                // Layout is what lets a deferred axis learn its own scale from the data, so it
                // must run before the axis minimum and maximum are read below.
                chart.layout();
            }

            //use the previously drawn chart to update the view port.
            int index = 0;
            while (index < m_pendingAxes.Count) {
                PendingAxis pending = m_pendingAxes[index];
                double minValue = getRange(pending.rangeId + "_min");
                double maxValue = getRange(pending.rangeId + "_max");

                if (minValue == maxValue) {
                    bool isHorizontal = !pending.axis.isVertical();
                    double vpStart = isHorizontal ? ViewPortLeft : 1 - ViewPortTop - ViewPortHeight;
                    double vpLength = isHorizontal ? ViewPortWidth : ViewPortHeight;
                    minValue = pending.axis.getMinValue();
                    maxValue = pending.axis.getMaxValue();

                    // The axis reports +/-1E+308 when it found no data; the full range is then
                    // left unknown and stays so until a later sync.
                    if (minValue < 1E+308 || maxValue > -1E+308) {
                        // Solves for the full range that puts the axis's shown span exactly at the
                        // view port span.
                        minValue = (minValue * (vpStart + vpLength) - maxValue * vpStart) / vpLength;
                        maxValue = (maxValue - (1 - vpStart - vpLength) * minValue) / (vpStart + vpLength);
                        setFullRange(pending.rangeId, minValue, maxValue);
                    }
                }
                index = index + 1;
            }

            // Every pending axis is dropped after one pass, whether or not its range could be
            // found; an axis that still has no range must be synced again to be retried.
            m_pendingAxes.Clear();
        }

        //
        // Image Map
        //

        string m_imageMap;
        ChartClickHandler m_imageMapHandler;

        /// <summary>
        /// Get or sets the image map string of the previously drawn chart.
        /// </summary>
        public string ImageMap
        {
            get { return m_imageMap; }
            set {
                m_imageMap = value;
                if (m_imageMap == null)
                {
                    m_imageMapHandler = null;
                    return;
                }

                m_imageMapHandler = new ChartClickHandler(m_imageMap);
            }
        }

        string m_cdmlToolTipPrefix = "<*block,bgColor=F0F0F0,edgeColor=808080,margin=5,roundedCorners=3*>" +
            "<*font,color=222222*>";

        /// <summary>
        /// Get or sets the &lt;*cdml*&gt; prefix in front of the tooltips to format the tooltips as
        /// CDML.
        /// </summary>
        public string CDMLToolTipPrefix
        {
            get { return m_cdmlToolTipPrefix; }
            set { m_cdmlToolTipPrefix = value; }
        }

        /// <summary>
        /// Formats tooltips as CDML tooltips.
        /// </summary>
        public DrawArea renderEnhancedToolTip(string text)
        {
            // The "<*cdml*>" marker is replaced by CDMLToolTipPrefix, so a tip without the marker
            // is rendered unstyled.
            return ChartMath.isNullOrEmpty(text) ? null : DrawArea.fromMarkup(text.Replace("<*cdml*>",
                CDMLToolTipPrefix));
        }

        /// <summary>
        /// For enhanced tooltips, determines the XY offsets for best positionning the rounded
        /// rectangular text box.
        /// </summary>
        public int[] getToolTipOffsets(Bitmap b, int[] defaultValue)
        {
            int[] ret = new int[] {defaultValue[0], defaultValue[1]};
            if (b != null)
            {
                ChartDirector.Internal.PixelReader surface = new ChartDirector.Internal.PixelReader();
                if (surface.load(DrawArea.fromBitmap(b), true))
                {
                    int[] pixels = surface.getPixels();
                    int topMargin = 0;
                    // Counts the leading fully opaque pixels in row-major order, then divides by
                    // the width to get the first row that has any transparency.
                    for (; (topMargin < pixels.Length) && (((pixels[topMargin] >> 24) & 0xff) ==
                        0xff); ++topMargin) ;
                    // If every pixel is opaque, the default offsets are kept.
                    if (topMargin < pixels.Length)
                    {
                        int bottomMargin = pixels.Length - 1;
                        while ((bottomMargin >= 0) && (((pixels[bottomMargin] >> 24) & 0xff) == 0xff))
                            --bottomMargin;
                        int w = surface.getWidth();
                        ret[0] = topMargin / w;
                        ret[1] = bottomMargin / w;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Tests whether a point is within a hotspot, and obtain the hotspot information.
        /// </summary>
        public Hashtable getHotSpot(double x, double y)
        {
            if (m_imageMapHandler == null)
            {
                return null;
            }

            int xx = (int)Math.Round(x);
            int yy = (int)Math.Round(y);
            Hashtable ret = m_imageMapHandler.getHotSpot(xx, yy, true);
            // A dynamic hotspot is resolved by the chart. If the chart gives nothing for this
            // point, the next hotspot under the point is tried.
            while ((ret != null) && ret.Contains("dynamic"))
            {
                // Tooltip strings that are not CDML will be prepended with "<*cdml*>"
                string tip = (string)ret["title"];
                // Plain tooltip text is marked so that renderEnhancedToolTip applies the CDML
                // prefix to it.
                if (!ChartMath.isNullOrEmpty(tip) && (!tip.StartsWith("<*")))
                    ret["title"] = "<*cdml*>" + tip;

                if (Chart != null)
                {
                    // The entry is cloned before getDynaMap fills it, so the cached image map
                    // entry stays unchanged.
                    ret = (Hashtable)ret.Clone();
                    if (Chart.getDynaMap(ChartMath.parseInt((string)ret["dynamic"]),
                        ret, x, y) > 0)
                    {
                        break;
                    }
                }
                ret = m_imageMapHandler.getHotSpot(xx, yy, false);
            }
            return ret;
        }

        /// <summary>
        /// Gets or sets the chart to be viewed.
        /// </summary>
        public BaseChart Chart
        {
            get { return m_currentChart; }
            set
            {
                // The image map is cleared because it belongs to the previous chart. Pending axes
                // are resolved from the new chart.
                if ((m_currentChart = value) != null)
                {
                    //clear the image map of the previous chart
                    ImageMap = null;
                    updatePendingFullRanges(m_currentChart);
                }
            }
        }

        BaseChart m_currentChart;
    }
}
