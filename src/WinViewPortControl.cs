using System;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using System.IO;
using System.Drawing.Imaging;


namespace ChartDirector
{
/// <summary>
/// The WinViewPortControl is a viewport control using standard Windows Forms.
/// </summary>
[Description("ChartDirector for .NET WinViewPortControl")]
[ToolboxBitmap(typeof(WinViewPortControl), "winviewportcontrolicon.png")]
public class WinViewPortControl : PictureBox
{
    // the AbstractWinViewPortControl object
    private readonly AbstractWinViewPortControl m_avpv = new AbstractWinViewPortControl();
    // the winchartviewer that this control binds
    private WinChartViewer m_cv;
    // flag to indicate if the current image is owned by this control and needs to be disposed
    private bool m_PaintNeedToDisposeBitmap;
    // position where user has started the mouse dragging
    private int m_DragStartX;
    private int m_DragStartY;

    /// <summary>
    /// The chart displayed in this control.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public BaseChart Chart
    {
        get {return m_avpv.Chart;}
        // The chart is stored first, and then the image is re-rendered from the stored value; a
        // null chart clears the image.
        set {WinViewPortRenderingChanged(m_avpv.Chart = value);}
    }

    /// <summary>
    /// The image displayed in this control.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public new Image Image
    {
        get {return base.Image;}
        // SizeMode is brought in line with ChartSizeMode before the image is assigned. Clearing
        // the flag means this control will not dispose an image supplied by the caller.
        set {UpdateSizeMode(); base.Image = value; m_PaintNeedToDisposeBitmap = false;}
    }

    /// <summary>
    /// The <code>WinChartViewer</code> that this control binds
    /// </summary>
    [Category("Behavior")]
    [Description("The WinChartViewer that this control binds")]
    [DefaultValue(null)]
    public WinChartViewer Viewer
    {
        get {return m_cv;}
        set
        {
            // The viewer holds a single back reference, so the previously bound viewer is unlinked
            // before the new one is linked.
            if (m_cv != null)
                m_cv.viewPortControl = null;

            m_cv = value;

            if (m_cv != null)
                m_cv.viewPortControl = this;
            
            // The abstract control is given null when unbound, so it never keeps the old viewer.
            m_avpv.setChartViewer((m_cv != null) ? m_cv.viewerCore : null);
        }
    }

    /// <summary>
    /// Controls how the chart image is to be fitted inside the chart viewer
    /// </summary>
	[Category ("Behavior")]
    [Description("Controls how the chart image is to be fitted inside the chart viewer")]
	[DefaultValue (WinChartSizeMode.AutoSize)]
    public WinChartSizeMode ChartSizeMode
    {
        get {return m_chartSizeMode;} 
        set {m_chartSizeMode = value;}
    }

    //
    // Check if ChartSizeMode is set to AutoSize
    //
    private bool CSM_AutoSize()
    {
        return ChartSizeMode == WinChartSizeMode.AutoSize;
    }

    //
    // Set the underlying PictureBoxSizeMode accordingly
    //
    private void UpdateSizeMode()
    {
        // Modes other than AutoSize and StretchImage leave the PictureBox SizeMode as it is.
        if (CSM_AutoSize())
        {
            // At AutoSize mode, we need to use PictureBoxSizeMode.AutoSize
            if (this.SizeMode != PictureBoxSizeMode.AutoSize)
                this.SizeMode = PictureBoxSizeMode.AutoSize;
        }
        else if (ChartSizeMode == WinChartSizeMode.StretchImage)
        {
            // At StretchImage mode, the underling PictureBoxSizeMode needs to 
            // be set to StretchImage as well
            if (this.SizeMode != PictureBoxSizeMode.StretchImage)
                this.SizeMode = PictureBoxSizeMode.StretchImage;
        }
    }

    /// <summary>
    /// The SizeMode of the underlying PictureBox.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public new PictureBoxSizeMode SizeMode
    {
        get {return base.SizeMode;} 
        set {base.SizeMode = value;}
    }

    /// <summary>
    /// Sets the DPI used to render the chart.
    /// </summary>
    public void setDPI(double dpi)
    {
        m_dpi = dpi;
    }

    private double getDPI()
    {
        // A DPI of zero or less means "not set", so the screen DPI is read once from this control
        // and cached. Calling setDPI(0) brings back this automatic lookup.
        if (m_dpi <= 0)
        {
            Graphics g = CreateGraphics();
            m_dpi = g.DpiX;
            g.Dispose();
        }

        // The clamped result, not the raw m_dpi, is what rendering compares against
        // 96 and passes to the chart.
        return ChartDirector.Internal.ChartMath.clamp(24, m_dpi, 4 * 96);
    }

    /// <summary>
    /// Drag outside the viewport to select a new region to move the viewport to. Default is <code>true</code>.
    /// </summary>
    [Description("Drag outside the viewport to select a region to move the viewport to")]
    [Category("Behavior")]
    [DefaultValue(true)]
    public bool DragOutsideToSelect
    {
        get {return m_avpv.DragOutsideToSelect;} 
        set {m_avpv.DragOutsideToSelect = value;}
    }

    /// <summary>
    /// Drag inside the viewport to drag the viewport. Default is <code>true</code>.
    /// </summary>
    [Description("Drag inside the viewport to move the viewport")]
    [Category("Behavior")]
    [DefaultValue(true)]
    public bool DragInsideToMove
    {
        get {return m_avpv.DragInsideToMove;} 
        set {m_avpv.DragInsideToMove = value;}
    }

    /// <summary>
    /// Drag the viewport border to resize the viewport. Default is <code>true</code>.
    /// </summary>
    [Description("Drag the viewport border to resize the viewport")]
    [Category("Behavior")]
    [DefaultValue(true)]
    public bool DragBorderToResize
    {
        get {return m_avpv.DragBorderToResize;} 
        set {m_avpv.DragBorderToResize = value;}
    }

    /// <summary>
    /// Click to center the viewport. Default is <code>true</code>.
    /// </summary>
    [Description("Click to center the viewport")]
    [Category("Behavior")]
    [DefaultValue(true)]
    public bool ClickToCenter
    {
        get {return m_avpv.ClickToCenter;}
        set {m_avpv.ClickToCenter = value;}
    }

    /// <summary>
    /// The fill color of the viewport. Default is transparent.
    /// </summary>
    [Description("The fill color of the viewport.")]
    [Category("Appearance")]
    [DefaultValue(typeof(Color), "Transparent")]
    public Color ViewPortFillColor
    {
        get {return m_avpv.ViewPortFillColor;}
        set {m_avpv.ViewPortFillColor = value;}
    }
    
    /// <summary>
    /// The border color of the viewport. Default is semi-transparent black (0x7F000000).
    /// </summary>
    [Description("The border color of the viewport.")]
    [Category("Appearance")]
    [DefaultValue(typeof(Color), "0x7F000000")]
    public Color ViewPortBorderColor
    {
        get {return m_avpv.ViewPortBorderColor;}
        set {m_avpv.ViewPortBorderColor = value;}
    }

    /// <summary>
    /// The border width of the viewport. Default is 1.
    /// </summary>
    [Description("The border width of the viewport.")]
    [Category("Appearance")]
    [DefaultValue(1)]
    public int ViewPortBorderWidth
    {
        get {return m_avpv.ViewPortBorderWidth;}
        set {m_avpv.ViewPortBorderWidth = value;}
    }

    /// <summary>
    /// The color outside of the viewport. Default is semi-transparent white (0x7fffffff).
    /// </summary>
    [Description("The color outside of the viewport.")]
    [Category("Appearance")]
    [DefaultValue(typeof(Color), "0x7FFFFFFF")]
    public Color ViewPortExternalColor
    {
        get {return m_avpv.ViewPortExternalColor;}
        set {m_avpv.ViewPortExternalColor = value;}
    }

    /// <summary>
    /// The border color of the selection box. Default is semi-transparent black (0x7F000000).
    /// </summary>
    [Description("The border color of the selection box.")]
    [Category("Appearance")]
    [DefaultValue(typeof(Color), "0x7F000000")]
    public Color SelectionBorderColor
    {
        get {return m_avpv.SelectionBorderColor;}
        set {m_avpv.SelectionBorderColor = value;}
    }

    /// <summary>
    /// The border width of the selection box. Default is 1.
    /// </summary>
    [Description("The border width of the selection box.")]
    [Category("Appearance")]
    [DefaultValue(1)]
    public int SelectionBorderWidth
    {
        get {return m_avpv.SelectionBorderWidth;} 
        set {m_avpv.SelectionBorderWidth = value;}
    }

    /// <summary>
    /// The default cursor of the control. Default is Cursors.Default.
    /// </summary>
    [Category("Appearance")]
    [Description("The default cursor that appears when the mouse moves over the control.")]
    [DefaultValue(typeof(Cursor), "Default")]
    public override Cursor Cursor
    {
        get {return base.Cursor;}
        set {base.Cursor = m_oriCursor = value;}
    }

    //
    // Convert from Mouse Cursor ID to cursor array ID
    //
    private static int toCursorArrayID(int cursorId)
    {
        // Cursor ids 1 to 9 each map to a distinct slot from 0 to 8 of m_cursor. Any other id
        // gives -1.
        switch (cursorId) {
        case 5:
            return 0;
        case 4:
            return 1;
        case 6:
            return 2;
        case 8:
            return 3;
        case 2:
            return 4;
        case 7:
            return 5;
        case 9:
            return 6;
        case 1:
            return 7;
        case 3:
            return 8;
        default:
            return -1;
        }
    }

    //
    // Get the cursor for a given mouse cursor ID
    //
    private Cursor fromCursorID(int cursorId)
    {
        int cid = toCursorArrayID(cursorId);
        // An unknown id, or a slot left null, falls back to m_oriCursor. This is how InitMembers'
        // setCursor(5, null) shows the default cursor.
        if ((cid == -1) || (m_cursor[cid] == null))
            return m_oriCursor;
        else
            return m_cursor[cid];
    }

    /// <summary>
    /// Sets the cursor to use for a part of the viewport
    /// </summary>
    ///
    /// <param name="p">
    /// 0 to set the default cursor, AbstractWinViewPortControl.MouseMoveViewPort to set the cursor when the
    /// mouse is inside the viewport, AbstractWinViewPortControl.MouseLeftBorder to set the cursor when the mouse
    /// is on the left border, AbstractWinViewPortControl.MouseRightBorder to set the cursor when the mouse is
    /// on the right border, AbstractWinViewPortControl.MouseTopBorder to set the cursor when the mouse is on the
    /// top border, AbstractWinViewPortControl.MouseBottomBorder to set the cursor when the mouse is on the bottom 
    /// border, AbstractWinViewPortControl.MouseTopLeftBorder to set the cursor when the mouse is on the top left
    /// corner, AbstractWinViewPortControl.MouseTopRightBorder to set the cursor when the mouse is on the top right
    /// corner, AbstractWinViewPortControl.MouseBottomLeftBorder to set the cursor when the mouse is on the 
    /// left bottom corner, AbstractWinViewPortControl.MouseBottomRightBorder to set the cursor when the mouse 
    /// is on the right bottom corner
    /// </param>
    ///
    /// <param name="cursor">
    /// The cursor to use.
    /// </param>
    public void setCursor(int p, Cursor cursor)
    {
        // A value of 0 sets only the fallback cursor; it takes effect on the next mouse move. Ids
        // outside 1 to 9 are ignored without error.
        if (p == 0)
            m_oriCursor = cursor;
        else {
            int cid = toCursorArrayID(p);
            if ((cid >= 0) && (cid < m_cursor.Length))
                m_cursor[cid] = cursor;
        }
    }

    // Convert from Windows coordinate to plot area coordinates
    private double toXAxisPos(int x)
    {
        // Padding is removed first, then the result is scaled into chart coordinates. For example,
        // with Padding.Left 10 and a ratio of 2, x = 110 gives 200.
        return (x - Padding.Left) * finalXRatio;
    }

    private double toYAxisPos(int y)
    {
        return (y - Padding.Top) * finalYRatio;
    }

    /// <summary>
    /// The scaling ratio in the x axis.
    /// </summary>
    private double finalXRatio
    {
        get 
        {
            // Outside AutoSize the image is stretched over the client area minus padding, so this
            // ratio converts control pixels to image pixels. For example, a 600 pixel image in a
            // 310 pixel wide control with 5+5 padding gives 2. It is then combined with the
            // draw-area-to-image ratio.
            double tmp = !CSM_AutoSize() && (Image != null) ? (double)Image.Width / (Width - Padding.Left - Padding.Right) : 1; 
            return m_currentXRatio * tmp;
        }
    }

    /// <summary>
    /// The scaling ratio in the y axis.
    /// </summary>
    private double finalYRatio
    {
        get
        {
            double tmp = !CSM_AutoSize() && (Image != null) ? (double)Image.Height / (Height - Padding.Top - Padding.Bottom) : 1; 
            return m_currentYRatio * tmp;
        }
    }

    /// <summary>
    /// The movement counts as a drag once either axis reaches the viewer's MinimumDrag, measured
    /// from the last left-button press.
    /// </summary>
    private bool testXYDrag(MouseEventArgs e)
    {
        if (m_cv == null)
            return false;

        int minDrag = m_cv.MinimumDrag;
        int xDrag = Math.Abs(m_DragStartX - e.X);
        int yDrag = Math.Abs(m_DragStartY - e.Y);
        return (xDrag >= minDrag) || (yDrag >= minDrag);
    }

    /// <summary>
    /// Receive mouse down events from the viewport region.
    /// </summary>
    ///
    /// <param name="e">
    /// Contain the mouse position.
    /// </param>
    protected override void OnMouseDown(MouseEventArgs e)
    {
        // Only the left button starts an interaction, and only while a viewer is bound.
        base.OnMouseDown(e);

        // Only binded controls respond
        if ((m_cv == null) || (e.Button != MouseButtons.Left))
            return;

        // Records the information needed to detect XY Drag
        m_DragStartX = e.X;
        m_DragStartY = e.Y;

        // Delegate handling to common mouseDown event handling
        m_avpv.handleMouseDown(toXAxisPos(e.X), toYAxisPos(e.Y));
    }

    /// <summary>
    /// Receive mouse up events from the viewport region.
    /// </summary>
    ///
    /// <param name="e">
    /// Contain the mouse position.
    /// </param>
    protected override void OnMouseUp(MouseEventArgs e)
    {
        base.OnMouseUp(e);

        // Only binded controlers respond
        if ((m_cv == null) || (e.Button != MouseButtons.Left))
            return;

        // Delegate handling to common mouseUp event handling
        m_avpv.handleMouseUp(toXAxisPos(e.X), toYAxisPos(e.Y));
        // Releasing the button can change the viewport, so the display and the viewer are
        // synchronised here.
        updateChartViewer();
     }

    /// <summary>
    /// Receive mouse move events from the viewport region.
    /// </summary>
    ///
    /// <param name="e">
    /// Contain the mouse position.
    /// </param>
    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);

        // Only binded controlers respond
        if (m_cv == null)
            return;

        // Delegate handling to common mouseMove event handling
        m_avpv.handleMouseMove(toXAxisPos(e.X), toYAxisPos(e.Y), testXYDrag(e));
        // base.Cursor is set directly, because the overridden Cursor setter would also overwrite
        // m_oriCursor.
        base.Cursor = fromCursorID(m_avpv.MouseCursor);
        updateChartViewer();
    }

    //
    // Check if need to update the chart viewer, and do the necessary updates
    //
    private void updateChartViewer()
    {
        // This control's own image is re-rendered and painted synchronously before the bound
        // viewer is told to update.
        if (m_avpv.NeedUpdateDisplay)
        {
            WinViewPortRenderingChanged(Chart);
            Update();
        }

        if (m_avpv.NeedUpdateChart || m_avpv.NeedUpdateImageMap)
            m_cv.updateViewPort(m_avpv.NeedUpdateChart, m_avpv.NeedUpdateImageMap);
    }

    /// <summary>
    /// Updates the chart image even if not changed. Can be useful when the viewport control is
    /// used in conjunction with synchronization groups.
    /// </summary>
    public void updateDisplay()
    {
        // The viewport is repainted before the image is regenerated from Chart, so the new image
        // reflects the current viewport.
        m_avpv.paintViewPort();

        // Redraw the Chart
        WinViewPortRenderingChanged(Chart); 

        // Refresh the control
        Update();
    }

    /// <summary>
    /// This is an internal method. Do not use.
    /// </summary>
    protected override void OnLayout(LayoutEventArgs e)
    {
        // Set the m_label position
        AdjustLocation();

        // Do base implementation
        base.OnLayout (e);
    }

    //
    // Adjust m_label size and position
    //
    private void AdjustLocation()
    {
        // The "Viewport Control" label is visible only in the designer, where it covers the whole
        // control.
        m_label.Visible = Site != null && Site.DesignMode;
        if (m_label.Visible)
        {
            m_label.Width = Width;
            m_label.Height = Height;
            m_label.Left = 0;
            m_label.Top = 0;
        }
    }

    /// <summary>
    /// This is an internal method. Do not use.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
        //
        // At design time, draw a sample viewport over the image
        //
        if ((Site != null) && Site.DesignMode)
        {
            // Set the underlying PictureBoxSizeMode to StretchImage
            SizeMode = PictureBoxSizeMode.StretchImage; 

            //  Display a default bitmap if there is none
            if (base.Image == null)
            {
                // If the resource is missing the stream is null, and the designer then shows no
                // background image.
                Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(
                    "ChartDirector.viewportcontrolbg.gif");
                if (stream != null)
                {
                    base.Image = Image.FromStream(stream);
                    stream.Close();
                }
            }

            // The image is drawn first so that the sample overlay lands on top of it.
            base.OnPaint(e);			// Show the chart

            Rectangle r = ClientRectangle;
            // The sample viewport spans 15% to 85% of each side. Multiplying before dividing keeps
            // the integer maths exact; for example, a width of 300 gives x1 = 45 and x2 = 255.
            int x1 = r.Left + r.Width * 15 / 100;
            int x2 = r.Left + r.Width * 85 / 100;
            int y1 = r.Top + r.Height * 15 / 100;
            int y2 = r.Top + r.Height * 85 / 100;

            // Cover the area outside the viewport with white of alpha 128
            e.Graphics.FillRectangle(new SolidBrush(Color.FromArgb(128, 255, 255, 255)),
                r.Left, r.Top, x1, r.Height);
            // The four strips cover left, right, top and bottom around the sample viewport without
            // overlapping.
            e.Graphics.FillRectangle(new SolidBrush(Color.FromArgb(128, 255, 255, 255)),
                x2, r.Top, Width - x2, r.Height);
            e.Graphics.FillRectangle(new SolidBrush(Color.FromArgb(128, 255, 255, 255)),
                x1, r.Top, x2 - x1, y1 - r.Top);
            e.Graphics.FillRectangle(new SolidBrush(Color.FromArgb(128, 255, 255, 255)),
                x1, y2, x2 - x1, r.Bottom - y2);

            // Draw the viewport in a gray color
            e.Graphics.DrawRectangle(new Pen(Color.FromArgb(127, 0, 0, 0)), x1, y1, x2 - x1, y2 - y1);
        } else
        {
            //
            // At runtime, we need to update the SizeMode based on ChartSizeMode
            //
            UpdateSizeMode();

            // Not at design mode, propagate the paint event
            base.OnPaint(e);
        }
    }

    /// <summary>
    /// This is an internal method. Do not use.
    /// </summary>
    protected override void OnMouseEnter(EventArgs  e)
    {
        base.OnMouseEnter(e);
        if (m_cv != null)
            m_cv.FocusForWheel(this);
    }

    /// <summary>
    /// This is an internal method. Do not use.
    /// </summary>
    protected override void OnMouseLeave(EventArgs  e)
    {
        base.OnMouseLeave(e);
        if (m_cv != null)
            m_cv.RestoreActiveControl();
    }

    /// <summary>
    /// This is an internal method. Do not use.
    /// </summary>
    protected override void OnMouseWheel(MouseEventArgs  e)
    {
        base.OnMouseWheel(e);
        // Wheel events are forwarded to the viewer only when the pointer is inside the plot area.
        if ((m_cv != null) && m_avpv.inPlotArea(toXAxisPos(e.X), toYAxisPos(e.Y)))
            m_cv.ZoomAtPlotCenter(e); 
    }

    /// <summary>
    /// This is an internal method. Do not use.
    /// </summary>
    protected override void Dispose(bool disposing )
    {
        if( disposing && (components != null) )
            components.Dispose();
        
        base.Dispose( disposing );
    }

	#region Component Designer generated code
	/// <summary>
	/// Required method for Designer support - do not modify 
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
        this.m_label = new System.Windows.Forms.Label();
        ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
        this.SuspendLayout();
        // 
        // label
        // 
        this.m_label.BackColor = System.Drawing.Color.Transparent;
        this.m_label.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.m_label.Location = new System.Drawing.Point(445, 16);
        this.m_label.Name = "label";
        this.m_label.Size = new System.Drawing.Size(100, 23);
        this.m_label.TabIndex = 0;
        this.m_label.Text = "Viewport Control";
        this.m_label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        this.ResumeLayout(false);

    }
    #endregion

    // required designer variable
    private System.ComponentModel.IContainer components = null;

    // the label shown at design time
    private System.Windows.Forms.Label m_label;

    /// <summary>
    /// Creates the WinViewPortControl object.
    /// </summary>
    public WinViewPortControl()
    {
        // Required for Windows.Forms Class Composition Designer support
        InitializeComponent();
        InitMembers();
    }

    /// <summary>
    /// Creates the WinViewPortControl object.
    /// </summary>
    public WinViewPortControl(IContainer container)
    {
        // The control is added to the container before its members are initialised.
        container.Add(this);
        // Required for Windows.Forms Class Composition Designer support
        InitializeComponent();
        InitMembers();
    }

    /// <summary>
    /// This method is called when the viewport control is created.
    /// </summary>
    private void InitMembers()
    {
        SizeMode = PictureBoxSizeMode.StretchImage;
        Width = 300;
        Height = 200;
        // Each border or corner id gets a resize cursor. Id 5 is left null, so it uses the default
        // cursor.
        setCursor(4, Cursors.SizeWE);
        setCursor(6, Cursors.SizeWE);
        setCursor(8, Cursors.SizeNS);
        setCursor(2, Cursors.SizeNS);
        setCursor(7, Cursors.SizeNWSE);
        setCursor(9, Cursors.SizeNESW);
        setCursor(1, Cursors.SizeNESW);
        setCursor(3, Cursors.SizeNWSE);
        setCursor(5, null);
        Controls.Add(m_label);
    }

    internal void WinViewPortRenderingChanged(BaseChart c)
    {
        // The old image is captured only if this control created it, and it is disposed only after
        // the new image is assigned, so the displayed image is never disposed. An image supplied
        // through the Image property is never disposed here.
        Image i = m_PaintNeedToDisposeBitmap ? Image : null; 
        if (c == null)
            Image = null;
        else if (getDPI() != 96)
        {
            // The DPI option is added only for this makeImage call and removed afterwards, so
            // later renders of the same chart go back to the default DPI.
            c.setOutputOptions("+dpi=" + getDPI());
            Image = c.makeImage();
            c.setOutputOptions("-dpi");
        }
        else
            Image = c.makeImage();
        // This must follow the assignment, because the Image setter clears the flag; it marks the
        // freshly made image as owned.
        m_PaintNeedToDisposeBitmap = true;
        if (i != null)
            i.Dispose();

        // The ratios fall back to 1 when there is no chart or image. For example, a 600 pixel wide
        // draw area rendered at 192 DPI into a 1200 pixel image gives an X ratio of 0.5.
        m_currentXRatio = 1;
        m_currentYRatio = 1;

        // Scaling ratio between the drawing area and the image
        if ((Image != null) && (c != null) && (Image.Width > 0) && (Image.Height > 0)) {
            DrawArea da = c.getDrawArea();
            m_currentXRatio = (double)da.getWidth() / Image.Width;
            m_currentYRatio = (double)da.getHeight() / Image.Height;
        }
    }

    /// <summary>
    /// The style of the cursor when it is outside the view port. 
    /// Default is Cursors.Default.
    /// </summary>
    internal Cursor m_oriCursor = Cursors.Default;

    //
    // The mode to use to determine the final size of the chart inside the chart
    // viewer
    //
    private WinChartSizeMode m_chartSizeMode = WinChartSizeMode.AutoSize;
    //
    // Scaling ratio of AbstractWinViewPortControl X coordinates and the containg BaseChart image
    // X coordinates.
    //
    private double m_currentXRatio = 1;
    //
    // Scaling ratio of AbstractWinViewPortControl Y coordinates and the containg BaseChart image
    // Y coordinates.
    //
    private double m_currentYRatio = 1;
    //
    // For each border of the view port, the cursor to use when the mouse is on
    // that border. The first element contains the cursor for using when the mouse
    // is inside the view port.
    //
    private Cursor[] m_cursor = new Cursor[9];
    //
    // The dpi at screen level.
    //
    private double m_dpi;
}
}
