namespace ChartDirector
{
	using System.Collections.Generic;
	using System.Text;
	using System;
	using ChartDirector.Internal;

	/// <summary>
	/// A SurfaceChart represents three-dimension data using coloured surface.
	/// 
	/// Data points with the (x, y, z) co-ordinates are specified using the method setData.
	/// Optionally, a w co-ordinate can be specified for the colour of the data points (by default,
	/// the z co-ordinate is also used for colouring the data points). To interpolate the data points
	/// for display, use the method setInterpolation. Use one or more of the addSurfaceLine methods
	/// to add lines to the chart, and the addSurfaceZone methods to add zones to the chart.
	/// </summary>
	public partial class SurfaceChart : ThreeDChart
	{
		//
		// Internal Constants
		//
		private const int Transparent = -16777216;
		private const int AutoColor = -1;
		private const int ColorFromAxis = -65529;
		private const double NoValue = 1.7e308;
		private const long EmptyCell = -9223372036854775807L;
		private const int PixelsPerSample = 8;
		private const int MaxAutoSamples = 100;

		//
		// Member Variables
		//
		private double m_ambientIntensity;
		private double m_diffuseIntensity;
		private double m_specularIntensity;
		private double m_shininess;
		private int m_shadingMode;
		private int m_wireFrame;
		private double m_backSideAmbientLight;
		private double m_backSideDiffuseLight;
		private double m_backSideSpecularLight;
		private double m_backSideShininess;
		private double[] m_xData;
		private double[] m_yData;
		private double[] m_zData;
		private double[] m_wData;
		private double[] m_cachedContentSurface;
		private double[] m_cachedSurfaceCoor;
		private Vector3[][] m_cachedYImgCoor;
		private double m_eyeX;
		private double m_eyeZ;
		private long[] m_valuesAtPixel;
		private int m_xInterpolation;
		private int m_yInterpolation;
		private bool m_smoothGeometry;
		private bool m_smoothColor;
		private int m_majorXGridColor;
		private int m_majorYGridColor;
		private int m_contourColor;
		private int m_wContourColor;
		private int m_minorXGridColor;
		private int m_minorYGridColor;
		private int m_minorContourColor;
		private int m_minorWContourColor;
		private int m_xDataGridColor;
		private int m_yDataGridColor;
		private int m_colorGradient;
		private int m_surfaceTexture;
		private int m_textureBrush;
		private int m_combinedBrush;
		private int m_zoneBrush;
		private int m_zPos;
		private bool m_isPainting;

		private List<SurfaceLine> m_pendingSurfaceLines = new List<SurfaceLine>();
		private List<SurfaceZone> m_surfaceZones = new List<SurfaceZone>();
		private int m_dynamicMapId = -0x7fffffff;

		/// <summary>
		/// Constructor to create a surface chart.
		/// </summary>
		/// <param name="width">The width of the chart in pixels.</param>
		/// <param name="height">The height of the chart in pixels.</param>
		/// <param name="bgColor">The background color of the chart.</param>
		/// <param name="edgeColor">The border color of the chart. Set to Chart.Transparent for no border.</param>
		/// <param name="raisedEffect">The raised effect setting for the chart border.</param>
		public SurfaceChart(int width, int height, int bgColor, int edgeColor, int raisedEffect) :
			base(width, height, bgColor, edgeColor, raisedEffect)
		{
			m_ambientIntensity = 0.5;
			m_diffuseIntensity = 0.5;
			m_specularIntensity = 1;
			m_shininess = 8;
			m_shadingMode = 0;
			m_wireFrame = 1;
			m_backSideAmbientLight = 0.5;
			m_backSideDiffuseLight = NoValue;
			m_backSideSpecularLight = 0;
			m_backSideShininess = 8;
			m_xData = m_yData = m_zData = m_wData = null;
			m_cachedContentSurface = null;
			m_cachedSurfaceCoor = null;
			m_cachedYImgCoor = null;
			m_eyeX = m_eyeZ = 0;
			m_valuesAtPixel = null;
			m_xInterpolation = m_yInterpolation = 0;
			m_smoothGeometry = m_smoothColor = true;

			m_colorGradient = 0;
			m_surfaceTexture = m_textureBrush = m_combinedBrush = m_zoneBrush = Transparent;
			m_zPos = 1073741823;
			m_majorXGridColor = m_minorXGridColor = m_majorYGridColor = m_minorYGridColor = Transparent;
			m_contourColor = m_minorContourColor = m_wContourColor = m_minorWContourColor = Transparent;
			m_xDataGridColor = m_yDataGridColor = Transparent;
			m_isPainting = false;
		}

		/// <summary>
		/// Constructor to create a surface chart.
		/// </summary>
		/// <param name="width">The width of the chart in pixels.</param>
		/// <param name="height">The height of the chart in pixels.</param>
		/// <param name="bgColor">The background color of the chart.</param>
		/// <param name="edgeColor">The border color of the chart. Set to Chart.Transparent for no border.</param>
		public SurfaceChart(int width, int height, int bgColor, int edgeColor) :
			this(width, height, bgColor, edgeColor, 0)
		{
		}

		/// <summary>
		/// Constructor to create a surface chart without border.
		/// </summary>
		/// <param name="width">The width of the chart in pixels.</param>
		/// <param name="height">The height of the chart in pixels.</param>
		/// <param name="bgColor">The background color of the chart.</param>
		public SurfaceChart(int width, int height, int bgColor) :
			this(width, height, bgColor, Transparent, 0)
		{
		}

		/// <summary>
		/// Constructor to create a surface chart with the default background colour and without border.
		/// </summary>
		/// <param name="width">The width of the chart in pixels.</param>
		/// <param name="height">The height of the chart in pixels.</param>
		public SurfaceChart(int width, int height) :
			this(width, height, -65536, Transparent, 0)
		{
		}

		/// <summary>
		/// Set the lighting intensity of the 3D surface.
		/// </summary>
		/// <param name="ambientIntensity">The ambient intensity of the lighting.</param>
		/// <param name="diffuseIntensity">The diffuse intensity of the lighting.</param>
		/// <param name="specularIntensity">The specular intensity of the lighting.</param>
		/// <param name="shininess">The specular shininess.</param>
		public virtual void setLighting(double ambientIntensity, double diffuseIntensity,
			double specularIntensity, double shininess)
		{
			if (ambientIntensity >= 0)
				m_ambientIntensity = ambientIntensity;
			if (diffuseIntensity >= 0)
				m_diffuseIntensity = diffuseIntensity;
			if (specularIntensity >= 0)
				m_specularIntensity = specularIntensity;
			if (shininess >= 0)
				m_shininess = shininess;
		}

		/// <summary>
		/// Specifies the shading mode for the surface chart.
		/// </summary>
		/// <param name="shadingMode">The shading mode.</param>
		/// <param name="wireWidth">The wireframe width for wireframe shading.</param>
		public virtual void setShadingMode(int shadingMode, int wireWidth)
		{
			m_shadingMode = shadingMode;
			m_wireFrame = wireWidth;
		}

		/// <summary>
		/// Specifies the shading mode for the surface chart.
		/// </summary>
		/// <param name="shadingMode">The shading mode.</param>
		public virtual void setShadingMode(int shadingMode)
		{
			setShadingMode(shadingMode, 1);
		}

		/// <summary>
		/// Draw a line above or below a section of the surface.
		/// </summary>
		/// <param name="x0">The x coordinate of the start point of the line.</param>
		/// <param name="y0">The y coordinate of the start point of the line.</param>
		/// <param name="x1">The x coordinate of the end point of the line.</param>
		/// <param name="y1">The y coordinate of the end point of the line.</param>
		/// <param name="color">The color of the line.</param>
		/// <param name="lineWidth">The width of the line in pixels.</param>
		/// <param name="side">1 if the line is above the surface, -1 if below, 0 if both.</param>
		public virtual void addSurfaceLine(double x0, double y0, double x1, double y1, int color,
			int lineWidth, int side)
		{
			addSurfaceLine(new double[] { x0, x1 }, new double[] { y0, y1 }, color, lineWidth, side);
		}

		/// <summary>
		/// Draw a line above or below a section of the surface.
		/// </summary>
		/// <param name="x0">The x coordinate of the start point of the line.</param>
		/// <param name="y0">The y coordinate of the start point of the line.</param>
		/// <param name="x1">The x coordinate of the end point of the line.</param>
		/// <param name="y1">The y coordinate of the end point of the line.</param>
		/// <param name="color">The color of the line.</param>
		/// <param name="lineWidth">The width of the line in pixels.</param>
		public virtual void addSurfaceLine(double x0, double y0, double x1, double y1, int color,
			int lineWidth)
		{
			addSurfaceLine(x0, y0, x1, y1, color, lineWidth, 0);
		}

		/// <summary>
		/// Draw a line above or below a section of the surface.
		/// </summary>
		/// <param name="x0">The x coordinate of the start point of the line.</param>
		/// <param name="y0">The y coordinate of the start point of the line.</param>
		/// <param name="x1">The x coordinate of the end point of the line.</param>
		/// <param name="y1">The y coordinate of the end point of the line.</param>
		/// <param name="color">The color of the line.</param>
		public virtual void addSurfaceLine(double x0, double y0, double x1, double y1, int color)
		{
			addSurfaceLine(x0, y0, x1, y1, color, 1, 0);
		}

		/// <summary>
		/// Draw a line above or below a section of the surface.
		/// </summary>
		/// <param name="x">The x-coordinates of the points along the line.</param>
		/// <param name="y">The y-coordinates of the points along the line.</param>
		/// <param name="color">The color of the line.</param>
		/// <param name="lineWidth">The width of the line in pixels.</param>
		/// <param name="side">1 if the line is above the surface, -1 if below, 0 if both.</param>
		public virtual void addSurfaceLine(double[] x, double[] y, int color, int lineWidth, int side)
		{
			if ((sizeof_array(x) < 2) || (sizeof_array(y) < 2) || (color == Transparent) || (lineWidth <= 0))
				return;
			int n = Math.Min(x.Length, y.Length);
			double[] lineCoor = new double[n * 2];
			for (int i = 0; i < n; ++i)
			{
				lineCoor[i * 2] = x[i];
				lineCoor[i * 2 + 1] = y[i];
			}

			SurfaceLine s = new SurfaceLine();
			s.points = lineCoor;
			s.color = color;
			s.lineWidth = lineWidth;
			s.side = side;
			m_pendingSurfaceLines.Add(s);
		}

		/// <summary>
		/// Draw a line above or below a section of the surface.
		/// </summary>
		/// <param name="x">The x-coordinates of the points along the line.</param>
		/// <param name="y">The y-coordinates of the points along the line.</param>
		/// <param name="color">The color of the line.</param>
		/// <param name="lineWidth">The width of the line in pixels.</param>
		public virtual void addSurfaceLine(double[] x, double[] y, int color, int lineWidth)
		{
			addSurfaceLine(x, y, color, lineWidth, 0);
		}

		/// <summary>
		/// Draw a line above or below a section of the surface.
		/// </summary>
		/// <param name="x">The x-coordinates of the points along the line.</param>
		/// <param name="y">The y-coordinates of the points along the line.</param>
		/// <param name="color">The color of the line.</param>
		public virtual void addSurfaceLine(double[] x, double[] y, int color)
		{
			addSurfaceLine(x, y, color, 1, 0);
		}

		/// <summary>
		/// Draw a line above or below a section of the surface.
		/// </summary>
		/// <param name="x">The x-coordinates of the points along the line.</param>
		/// <param name="y">The y-coordinates of the points along the line.</param>
		/// <param name="color">The color of the line.</param>
		/// <param name="lineWidth">The width of the line in pixels.</param>
		/// <param name="side">1 if the line is above the surface, -1 if below, 0 if both.</param>
		public virtual void addSurfaceLine2(double[] x, double[] y, int color, int lineWidth, int side)
		{
			addSurfaceLine(x, y, color, lineWidth, side);
		}

		/// <summary>
		/// Draw a line above or below a section of the surface.
		/// </summary>
		/// <param name="x">The x-coordinates of the points along the line.</param>
		/// <param name="y">The y-coordinates of the points along the line.</param>
		/// <param name="color">The color of the line.</param>
		/// <param name="lineWidth">The width of the line in pixels.</param>
		public virtual void addSurfaceLine2(double[] x, double[] y, int color, int lineWidth)
		{
			addSurfaceLine(x, y, color, lineWidth);
		}

		/// <summary>
		/// Draw a line above or below a section of the surface.
		/// </summary>
		/// <param name="x">The x-coordinates of the points along the line.</param>
		/// <param name="y">The y-coordinates of the points along the line.</param>
		/// <param name="color">The color of the line.</param>
		public virtual void addSurfaceLine2(double[] x, double[] y, int color)
		{
			addSurfaceLine(x, y, color);
		}

		/// <summary>
		/// Used to mark a rectanglular zone with the given fill colour and edge colour.
		/// </summary>
		/// <param name="x1">The left of the zone.</param>
		/// <param name="y1">The bottom of the zone.</param>
		/// <param name="x2">The right of the zone.</param>
		/// <param name="y2">The top of the zone.</param>
		/// <param name="fillColor">The zone's fill colour, or Transparent for no fill.</param>
		/// <param name="edgeColor">The zone's edge colour, or Transparent for no edge.</param>
		/// <param name="edgeWidth">The width of the edge in pixels.</param>
		public virtual void addSurfaceZone(double x1, double y1, double x2, double y2, int fillColor,
			int edgeColor, int edgeWidth)
		{
			SurfaceZone z = new SurfaceZone();
			z.x1 = x1;
			z.y1 = y1;
			z.x2 = x2;
			z.y2 = y2;
			z.fillColor = fillColor;
			z.edgeColor = edgeColor;
			z.edgeWidth = edgeWidth;
			m_surfaceZones.Add(z);
		}

		/// <summary>
		/// Used to mark a rectanglular zone with the given fill colour and edge colour.
		/// </summary>
		/// <param name="x1">The left of the zone.</param>
		/// <param name="y1">The bottom of the zone.</param>
		/// <param name="x2">The right of the zone.</param>
		/// <param name="y2">The top of the zone.</param>
		/// <param name="fillColor">The zone's fill colour, or Transparent for no fill.</param>
		/// <param name="edgeColor">The zone's edge colour, or Transparent for no edge.</param>
		public virtual void addSurfaceZone(double x1, double y1, double x2, double y2, int fillColor,
			int edgeColor)
		{
			addSurfaceZone(x1, y1, x2, y2, fillColor, edgeColor, 1);
		}

		/// <summary>
		/// Used to mark a rectanglular zone with the given fill colour.
		/// </summary>
		/// <param name="x1">The left of the zone.</param>
		/// <param name="y1">The bottom of the zone.</param>
		/// <param name="x2">The right of the zone.</param>
		/// <param name="y2">The top of the zone.</param>
		/// <param name="fillColor">The zone's fill colour, or Transparent for no fill.</param>
		public virtual void addSurfaceZone(double x1, double y1, double x2, double y2, int fillColor)
		{
			addSurfaceZone(x1, y1, x2, y2, fillColor, Transparent, 1);
		}

		/// <summary>
		/// Define a texture to fill the surface.
		/// </summary>
		/// <param name="texture">The texture to fill the surface, or Transparent for no texture.</param>
		public virtual void setSurfaceTexture(int texture)
		{
			m_surfaceTexture = texture;
			m_textureBrush = Transparent;
		}

		/// <summary>
		/// Adds a XY Projected Plane that displays a projection of data of the surface on the
		/// XY-plane.
		/// </summary>
		/// <param name="offset">The position of the projection plane.</param>
		public virtual void addXYProjection(int offset)
		{
			m_zPos = offset;
		}

		/// <summary>
		/// Adds a XY Projected Plane that displays a projection of data of the surface on the
		/// XY-plane.
		/// </summary>
		public virtual void addXYProjection()
		{
			addXYProjection(0);
		}

		/// <summary>
		/// Sets the axis grid line color for the surface.
		/// </summary>
		/// <param name="majorXGridColor">
		/// The color for the x-axis major grid. Set to Transparent for no x-axis major grid.
		/// </param>
		/// <param name="majorYGridColor">
		/// The color for the y-axis major grid. Set to Transparent for no y-axis major grid.
		/// </param>
		/// <param name="minorXGridColor">
		/// The color for the x-axis minor grid. Set to Transparent for no x-axis minor grid.
		/// </param>
		/// <param name="minorYGridColor">
		/// The color for the y-axis minor grid. Set to Transparent for no y-axis minor grid.
		/// </param>
		public virtual void setSurfaceAxisGrid(int majorXGridColor, int majorYGridColor, int minorXGridColor, int minorYGridColor)
		{
			if (majorYGridColor == AutoColor)
				majorYGridColor = majorXGridColor;
			if (minorXGridColor == AutoColor)
				minorXGridColor = majorXGridColor;
			if (minorYGridColor == AutoColor)
				minorYGridColor = majorYGridColor;
			if (majorXGridColor != AutoColor)
				m_majorXGridColor = majorXGridColor;
			if (majorYGridColor != AutoColor)
				m_majorYGridColor = majorYGridColor;
			if (minorXGridColor != AutoColor)
				m_minorXGridColor = minorXGridColor;
			if (minorYGridColor != AutoColor)
				m_minorYGridColor = minorYGridColor;
		}

		/// <summary>
		/// Sets the axis grid line color for the surface. The y-axis minor grid uses the y-axis major
		/// grid color.
		/// </summary>
		/// <param name="majorXGridColor">
		/// The color for the x-axis major grid. Set to Transparent for no x-axis major grid.
		/// </param>
		/// <param name="majorYGridColor">
		/// The color for the y-axis major and minor grid. Set to Transparent for no y-axis grid.
		/// </param>
		/// <param name="minorXGridColor">
		/// The color for the x-axis minor grid. Set to Transparent for no x-axis minor grid.
		/// </param>
		public virtual void setSurfaceAxisGrid(int majorXGridColor, int majorYGridColor, int minorXGridColor)
		{
			setSurfaceAxisGrid(majorXGridColor, majorYGridColor, minorXGridColor, AutoColor);
		}

		/// <summary>
		/// Sets the axis grid line color for the surface.
		/// </summary>
		/// <param name="majorXGridColor">
		/// The color for the x-axis major and minor grid. Set to Transparent for no x-axis grid.
		/// </param>
		/// <param name="majorYGridColor">
		/// The color for the y-axis major and minor grid. Set to Transparent for no y-axis grid.
		/// </param>
		public virtual void setSurfaceAxisGrid(int majorXGridColor, int majorYGridColor) {
			setSurfaceAxisGrid(majorXGridColor, majorYGridColor, AutoColor, AutoColor);
		}

		/// <summary>
		/// Sets the axis grid line color for the surface.
		/// </summary>
		/// <param name="majorXGridColor">
		/// The color for the grids. Set to Transparent for no grids.
		/// </param>
		public virtual void setSurfaceAxisGrid(int majorXGridColor) {
			setSurfaceAxisGrid(majorXGridColor, AutoColor, AutoColor, AutoColor);
		}

		/// <summary>
		/// Sets the grid line color for the surface.
		/// </summary>
		/// <param name="xGridColor">
		/// The color for the grid lines in the x-direction. Set to Transparent for no x-direction grid.
		/// </param>
		/// <param name="yGridColor">
		/// The color for the grid lines in the y-direction. Set to Transparent for no y-direction grid.
		/// </param>
		public virtual void setSurfaceDataGrid(int xGridColor, int yGridColor)
		{
			if (yGridColor == AutoColor)
				yGridColor = xGridColor;
			if (xGridColor != AutoColor)
				m_xDataGridColor = xGridColor;
			if (yGridColor != AutoColor)
				m_yDataGridColor = yGridColor;
		}

		/// <summary>
		/// Sets the grid line color for the surface.
		/// </summary>
		/// <param name="xGridColor">
		/// The color for the grid lines in both directions. Set to Transparent for no grid.
		/// </param>
		public virtual void setSurfaceDataGrid(int xGridColor) {
			setSurfaceDataGrid(xGridColor, AutoColor);
		}

		/// <summary>
		/// Set major and minor contour colors.
		/// </summary>
		/// <param name="contourColor">
		/// The major contour color. Set to Transparent for no major contour lines.
		/// </param>
		/// <param name="minorContourColor">
		/// The minor contour color. Set to Transparent for no minor contour lines.
		/// </param>
		public virtual void setContourColor(int contourColor, int minorContourColor)
		{
			if (minorContourColor == AutoColor)
				minorContourColor = contourColor;
			if (contourColor != AutoColor)
				m_contourColor = contourColor;
			if (minorContourColor != AutoColor)
				m_minorContourColor = minorContourColor;
		}

		/// <summary>
		/// Set major and minor contour colors.
		/// </summary>
		/// <param name="contourColor">
		/// The major and minor contour color. Set to Transparent for no contour lines.
		/// </param>
		public virtual void setContourColor(int contourColor) {
			setContourColor(contourColor, AutoColor);
		}

		/// <summary>
		/// Set major and minor w-contour colors.
		/// </summary>
		/// <param name="contourColor">
		/// The major w-contour color. Set to Transparent for no major w-contour lines.
		/// </param>
		/// <param name="minorContourColor">
		/// The minor w-contour color. Set to Transparent for no minor contour lines.
		/// </param>
		public virtual void setWContourColor(int contourColor, int minorContourColor)
		{
			if (minorContourColor == AutoColor)
				minorContourColor = contourColor;
			if (contourColor != AutoColor)
				m_wContourColor = contourColor;
			if (minorContourColor != AutoColor)
				m_minorWContourColor = minorContourColor;
		}

		/// <summary>
		/// Set major and minor w-contour colors.
		/// </summary>
		/// <param name="contourColor">
		/// The major and minor w-contour color. Set to Transparent for no w-contour lines.
		/// </param>
		public virtual void setWContourColor(int contourColor) {
			setWContourColor(contourColor, AutoColor);
		}

		/// <summary>
		/// Sets brightness for the back side of the surface.
		/// </summary>
		/// <param name="brightness">The brightness of the back side. Set to 1 for standard brightness.</param>
		public virtual void setBackSideBrightness(double brightness)
		{
			m_backSideAmbientLight = brightness;
			m_backSideDiffuseLight = NoValue;
		}

		/// <summary>
		/// Sets colour for the back side of the surface.
		/// </summary>
		/// <param name="color">The colour of the back side.</param>
		public virtual void setBackSideColor(int color)
		{
			m_backSideAmbientLight = NoValue;
			m_backSideDiffuseLight = (color & 0xFFFFFFFFL);
		}

		/// <summary>
		/// Set the lighting intensity of the back side of the 3D surface.
		/// </summary>
		/// <param name="ambientLight">The ambient intensity of the lighting.</param>
		/// <param name="diffuseLight">The diffuse intensity of the lighting.</param>
		/// <param name="specularLight">The specular intensity of the lighting.</param>
		/// <param name="shininess">The specular shininess.</param>
		public virtual void setBackSideLighting(double ambientLight, double diffuseLight,
			double specularLight, double shininess)
		{
			if (ambientLight >= 0)
				m_backSideAmbientLight = ambientLight;
			if (diffuseLight >= 0)
				m_backSideDiffuseLight = diffuseLight;
			if (specularLight >= 0)
				m_backSideSpecularLight = specularLight;
			if (shininess >= 0)
				m_backSideShininess = shininess;
		}

		/// <summary>
		/// Sets the x, y, and z coordinates of the data points.
		/// </summary>
		/// <remarks>
		/// <para>Usually, the data represents an x*y surface object. Thus x.Length * y.Length == z.Length
		/// usually holds.</para>
		/// <para>If x.Length * y.Length exceeds z.Length, the data are treated as scattered points.</para>
		/// </remarks>
		/// <param name="xData">The x coordinates of the data points.</param>
		/// <param name="yData">The y coordinates of the data points.</param>
		/// <param name="zData">The z coordinates of the data points.</param>
		public virtual void setData(double[] xData, double[] yData, double[] zData)
		{
			setData(xData, yData, zData, null);
		}

		/// <summary>
		/// Sets the x, y, z, and colour coordinates of the data points.
		/// </summary>
		/// <remarks>
		/// <para>The x and y coordinates can be left empty, in which case they are generated
		/// automatically as the indexes of the data points.</para>
		/// <para>In the case where the x and y coordinates are specified explicitly, the surface
		/// would usually represent an x*y surface object. Thus x.Length * y.Length == z.Length usually
		/// holds.</para>
		/// <para>If x.Length * y.Length exceeds z.Length, the data are treated as scattered points.</para>
		/// </remarks>
		/// <param name="xData">The x coordinates of the data points.</param>
		/// <param name="yData">The y coordinates of the data points.</param>
		/// <param name="zData">The z coordinates of the data points.</param>
		/// <param name="wData">The colour coordinates of the data points.</param>
		public virtual void setData(double[] xData, double[] yData, double[] zData, double[] wData)
		{
			m_xData = ChartMath.replaceInvalid(ChartMath.copy<double>(xData), NoValue);
			m_yData = ChartMath.replaceInvalid(ChartMath.copy<double>(yData), NoValue);
			m_zData = ChartMath.replaceInvalid(ChartMath.copy<double>(zData), NoValue);
			m_wData = null;
			if (sizeof_array(wData) > 0){
				m_wData = ChartMath.resize<double>(wData, sizeof_array(zData), true);
				m_wData = ChartMath.replaceInvalid(m_wData, NoValue);
				for (int i = 0; i < m_wData.Length; i++)
				{
					if ((m_wData[i] == NoValue) && (m_zData[i] != NoValue))
						m_wData[i] = 0;
				}

				colorAxis().syncAxis(null);
			}
			ImageMapHelper.a(ref m_xData, ref m_yData, ref m_zData, ref m_wData);
		}

		/// <summary>
		/// Specifies the interpolation resolution for the surface.
		/// </summary>
		/// <remarks>
		/// <para>Interpolation involves constructing a new regular grid, with sizes defined by
		/// the xSamples and ySamples arguments.</para>
		/// </remarks>
		/// <param name="xSamples">The number of x sample points.</param>
		/// <param name="ySamples">The number of y sample points. If 1 or less, xSamples is used.</param>
		/// <param name="isSmooth">Whether the surface geometry should be smoothened.</param>
		/// <param name="isColorSmooth">Whether the surface colouring should be smoothened.</param>
		public virtual void setInterpolation(int xSamples, int ySamples, bool isSmooth, bool isColorSmooth)
		{
			m_xInterpolation = xSamples;
			m_yInterpolation = (ySamples <= 1) ? xSamples : ySamples;
			m_smoothGeometry = isSmooth;
			m_smoothColor = isColorSmooth;
		}

		/// <summary>
		/// Specifies the interpolation resolution for the surface.
		/// </summary>
		/// <remarks>
		/// <para>Interpolation involves constructing a new regular grid, with sizes defined by
		/// the xSamples and ySamples arguments.</para>
		/// </remarks>
		/// <param name="xSamples">The number of x sample points.</param>
		/// <param name="ySamples">The number of y sample points. If 1 or less, xSamples is used.</param>
		/// <param name="isSmooth">Whether the surface geometry and colouring should be smoothened.</param>
		public virtual void setInterpolation(int xSamples, int ySamples, bool isSmooth) {
			setInterpolation(xSamples, ySamples, isSmooth, isSmooth);
		}

		/// <summary>
		/// Specifies the interpolation resolution for the surface.
		/// </summary>
		/// <remarks>
		/// <para>Interpolation involves constructing a new regular grid, with sizes defined by
		/// the xSamples and ySamples arguments.</para>
		/// </remarks>
		/// <param name="xSamples">The number of x sample points.</param>
		/// <param name="ySamples">The number of y sample points. If 1 or less, xSamples is used.</param>
		public virtual void setInterpolation(int xSamples, int ySamples) {
			setInterpolation(xSamples, ySamples, true, true);
		}

		/// <summary>
		/// Specifies the interpolation resolution for the surface.
		/// </summary>
		/// <remarks>
		/// <para>Interpolation involves constructing a new regular grid with xSamples points in both
		/// directions.</para>
		/// </remarks>
		/// <param name="xSamples">The number of sample points.</param>
		public virtual void setInterpolation(int xSamples)
		{
			setInterpolation(xSamples, -1, true, true);
		}

		internal override void onLayoutContents()
		{
			m_cachedYImgCoor = null;
			int yCount = sizeof_array(m_yData);
			int zCount = sizeof_array(m_zData);
			int xCount = sizeof_array(m_xData);
			if (((yCount < 2) && (xCount < 2)) || (zCount < 3))
				return;
			if (xCount == 0){
				xCount = zCount / yCount;
				if (xCount < 2)
					return;
				m_xData = new double[xCount];
				for (int j = 0; j < xCount; ++j)
					m_xData[j] = j;
			}
			if (yCount == 0){
				yCount = zCount / xCount;
				if (yCount < 2)
					return;
				m_yData = new double[yCount];
				for (int j = 0; j < yCount; ++j)
					m_yData[j] = j;
			}
			double minXData = ArrayMath.min(m_xData);
			double maxXData = ArrayMath.max(m_xData);
			double minYData = ArrayMath.min(m_yData);
			double maxYData = ArrayMath.max(m_yData);
			xAxis().setDataRange(minXData, maxXData);
			yAxis().setDataRange(minYData, maxYData);
			double minXCor = xAxis().getMinValue();
			double maxXCor = xAxis().getMaxValue();
			double minYCor = yAxis().getMinValue();
			double maxYCor = yAxis().getMaxValue();
			if (!ChartMath.inRange(minXCor, minXData, maxXCor, 0.0001) || !ChartMath.inRange(minXCor, maxXData, maxXCor, 0.0001)){
				for (int i = 0; i < m_xData.Length; ++i)
				{
					if ((m_xData[i] != NoValue) && !ChartMath.inRange(minXCor, m_xData[i], maxXCor, 0.0001))
						m_xData[i] = NoValue;
				}

			}
			if (!ChartMath.inRange(minYCor, minYData, maxYCor, 0.0001) || !ChartMath.inRange(minYCor, maxYData, maxYCor, 0.0001)){
				for (int i = 0; i < m_yData.Length; ++i)
				{
					if ((m_yData[i] != NoValue) && !ChartMath.inRange(minYCor, m_yData[i], maxYCor, 0.0001))
						m_yData[i] = NoValue;
				}

			}
			bool isScattered = ((long)xCount * yCount) > zCount;
			bool needsInterpolation = isScattered;
			if (!needsInterpolation){
				for (int j = 0; j < m_xData.Length; j++){
					if (!ChartMath.inRange(minXCor, m_xData[j], maxXCor, 0.0001))
						m_xData[j] = NoValue;
				}

				for (int j = 0; j < m_yData.Length; j++){
					if (!ChartMath.inRange(minYCor, m_yData[j], maxYCor, 0.0001))
						m_yData[j] = NoValue;
				}

				normalizeGrid();
				yCount = sizeof_array(m_yData);
				zCount = sizeof_array(m_zData);
				xCount = sizeof_array(m_xData);
				if ((xCount < 2) || (yCount < 2) || (zCount < 3))
					return;
				needsInterpolation = (Array.IndexOf(m_zData, NoValue) != -1);
			}
			if (((m_xInterpolation > 1) && (m_yInterpolation > 1)) || needsInterpolation){
				if (m_xInterpolation > 1)
					xCount = m_xInterpolation;
				else if (isScattered)
					xCount = ChartMath.clamp(2, base.m_boxWidth / PixelsPerSample, MaxAutoSamples);
				if (m_yInterpolation > 1)
					yCount = m_yInterpolation;
				else if (isScattered)
					yCount = ChartMath.clamp(2, base.m_boxDepth / PixelsPerSample, MaxAutoSamples);
				double[] grid = new double[xCount * yCount];
				if (!interpolate(grid, xCount, 256))
					return;
				m_zData = grid;
			}
			else{
				m_cachedContentSurface = new double[xCount];
				m_cachedSurfaceCoor = new double[yCount];
				for (int j = 0; j < xCount; ++j)
					m_cachedContentSurface[j] = xAxis().toPixel(m_xData[j]);
				for (int j = 0; j < yCount; ++j)
					m_cachedSurfaceCoor[j] = yAxis().toPixel(m_yData[j]);
			}
			m_cachedYImgCoor = new Vector3[xCount][];
			for (int j = 0; j < m_cachedYImgCoor.Length; j++)
				m_cachedYImgCoor[j] = new Vector3[yCount];
			double minZData = ArrayMath.min(m_zData);
			double maxZData = ArrayMath.max(m_zData);
			zAxis().setDataRange(minZData, maxZData);
			bool hasWData = (sizeof_array(m_wData) > 0);
			if (hasWData){
				double minWData = ArrayMath.min(m_wData);
				double maxWData = ArrayMath.max(m_wData);
				colorAxis().setDataRange(minWData, maxWData);
			} else {
				colorAxis().setDataRange(minZData, maxZData);
			}

			xAxis().finishScale();
			yAxis().finishScale();
			zAxis().finishScale();
			if (hasWData)
				colorAxis().finishScale();

			double minZCor = zAxis().getMinValue();
			double maxZCor = zAxis().getMaxValue();
			if (!ChartMath.inRange(minZCor, minZData, maxZCor, 0.0001) || !ChartMath.inRange(minZCor, maxZData, maxZCor, 0.0001)){
				for (int j = 0; j < m_zData.Length; j++){
					double curZ = m_zData[j];
					if (curZ != NoValue)
						m_zData[j] = ChartMath.clamp(minZCor, curZ, maxZCor);
				}

			}
			for (int j = 0; j < yCount; ++j)
				m_cachedSurfaceCoor[j] = base.m_boxDepth - m_cachedSurfaceCoor[j];
			if ((m_cachedSurfaceCoor[0] > m_cachedSurfaceCoor[yCount - 1]) ^ (m_cachedContentSurface[0] > m_cachedContentSurface[xCount - 1])){
				Array.Reverse(m_cachedSurfaceCoor);
				Array.Reverse(m_yData);
				for (int i = 0; i < yCount / 2; ++i){
					int top = i * xCount;
					int bottom = (yCount - i - 1) * xCount;
					for (int j = 0; j < xCount; j++){
						if (hasWData)
							ChartMath.swap<double>(ref m_wData[top], ref m_wData[bottom]);
						ChartMath.swap<double>(ref m_zData[top++], ref m_zData[bottom++]);
					}

				}

			}
			for (int i = 0; i < yCount; ++i){
				int rowStart = i * xCount;
				for (int j = 0; j < xCount; j++){
					double z = m_zData[rowStart + j];
					if (z != NoValue)
						m_cachedYImgCoor[j][i] = base.m_view.project(m_cachedContentSurface[j], zAxis().toPixel(z), m_cachedSurfaceCoor[i]);
				}

			}

		}

		internal override void onPaintContents(int origin)
		{
			if (m_cachedYImgCoor == null)
				return;

			int cellsX = m_cachedYImgCoor.Length - 1;
			int cellsY = m_cachedYImgCoor[0].Length - 1;
			Transform3 transform = base.m_view.getRotation();
			Vector3 up = transform.transform(new Vector3(0, 1, 0));
			double distance = base.m_view.getEyeDistance();
			if (0 == distance)
				distance = base.m_boxDepth * 100;
			double depth = distance * up.z;
			Vector3 eye = new Vector3(-depth * up.x, -depth * up.y, distance - depth * up.z);
			new Transform3(transform).invert().transform(eye);
			m_eyeX = eye.x + base.m_boxWidth / 2.0;
			m_eyeZ = eye.z + base.m_boxDepth / 2.0;
			double eyeX = ChartMath.clamp(0.0, m_eyeX, base.m_boxWidth);
			double eyeZ = ChartMath.clamp(0.0, m_eyeZ, base.m_boxDepth);
			int xOffset = nearestOffset(m_cachedContentSurface, eyeX);
			int yOffset = nearestOffset(m_cachedSurfaceCoor, eyeZ);
			m_valuesAtPixel = new long[cellsX * cellsY];
			for (int i = 0; i < cellsX; ++i){
				for (int j = 0; j < cellsY; j++){
					Vector3 p00 = m_cachedYImgCoor[i][j];
					Vector3 p01 = m_cachedYImgCoor[i][j + 1];
					Vector3 p10 = m_cachedYImgCoor[i + 1][j];
					Vector3 p11 = m_cachedYImgCoor[i + 1][j + 1];
					if ((p00 != null) && (p01 != null) && (p10 != null) && (p11 != null)){
						double dx = eyeX - m_cachedContentSurface[i + xOffset];
						double dy = eyeZ - m_cachedSurfaceCoor[j + yOffset];
						long dist = (long) ChartMath.round(dx * dx + dy * dy);
						m_valuesAtPixel[j * cellsX + i] = (dist << 32) | (uint) (i << 16) | (uint) j;
					} else
						m_valuesAtPixel[j * cellsX + i] = EmptyCell;
				}

			}
			Array.Sort(m_valuesAtPixel);
			Array.Reverse(m_valuesAtPixel);

			m_drawArea.beginPaint();
			m_isPainting = true;
			if (Math.Abs(m_zPos) <= 268435455)
				drawProjection(m_valuesAtPixel, m_zData, (m_wData == null) ? m_zData : m_wData, (origin & 0x1) == 0 ? m_zPos : base.m_boxHeight - m_zPos, 1);
			int bufferWidth = m_drawArea.getWidth();
			int bufferHeight = m_drawArea.getHeight();
			int[] frontBuffer = null;
			int[] backBuffer = null;
			int[] cellIds = null;
			bool hasZoneEdges = false;
			for (int i = 0; !hasZoneEdges && (i < m_surfaceZones.Count); ++i){
				SurfaceZone zone = m_surfaceZones[i];
				hasZoneEdges = isVisibleLine(zone.edgeColor, zone.edgeWidth);
			}

			bool needsBuffers = (hasZoneEdges || isVisibleLine(m_majorXGridColor, 1) || isVisibleLine(m_minorXGridColor, 1) || isVisibleLine(m_majorYGridColor, 1) || isVisibleLine(m_minorYGridColor, 1) || isVisibleLine(m_contourColor, 1) || isVisibleLine(m_minorContourColor, 1) || isVisibleLine(m_wContourColor, 1) || isVisibleLine(m_minorWContourColor, 1) || hasActiveMarks(xAxis()) || hasActiveMarks(yAxis()) || hasActiveMarks(zAxis()) || hasActiveMarks(colorAxis()) || (m_pendingSurfaceLines.Count > 0));
			if (needsBuffers){
				frontBuffer = new int[bufferWidth * bufferHeight];
				backBuffer = new int[bufferWidth * bufferHeight];
				cellIds = new int[cellsX * cellsY];
				ChartMath.fill<int>(cellIds, 2);
			}
			int xGridColor = m_drawArea.getARGBColor(m_xDataGridColor);
			int yGridColor = m_drawArea.getARGBColor(m_yDataGridColor);
			bool[] yGridEdges = null;
			if (yGridColor != Transparent){
				yGridEdges = new bool[cellsX * (cellsY + 1)];
				for (int i = 0; i < cellsX; i++)
				{
					int j = 0;
					for (; j < cellsY; ++j){
						if ((m_cachedYImgCoor[i][j] != null) && (m_cachedYImgCoor[i + 1][j] != null)){
							yGridEdges[i + j * cellsX] = true;
							break;
						}

					}

					if (j != cellsY){
						j = cellsY;
						for (; j > 0; --j){
							if ((m_cachedYImgCoor[i][j] != null) && (m_cachedYImgCoor[i + 1][j] != null)){
								yGridEdges[i + j * cellsX] = true;
								break;
							}

						}

					}

				}

			}
			bool[] xGridEdges = null;
			if (xGridColor != Transparent){
				xGridEdges = new bool[(cellsX + 1) * cellsY];
				for (int i = 0; i < cellsY; i++)
				{
					int j = 0;
					for (; j < cellsX; ++j){
						if ((m_cachedYImgCoor[j][i] != null) && (m_cachedYImgCoor[j][i + 1] != null)){
							xGridEdges[j + i * (cellsX + 1)] = true;
							break;
						}

					}

					if (j != cellsX){
						j = cellsX;
						for (; j > 0; --j){
							if ((m_cachedYImgCoor[j][i] != null) && (m_cachedYImgCoor[j][i + 1] != null)){
								xGridEdges[j + i * (cellsX + 1)] = true;
								break;
							}

						}

					}

				}

			}
			double[] colorValues = (sizeof_array(m_wData) > 0) ? m_wData : m_zData;
			for (int idx = 0; idx < m_valuesAtPixel.Length; ++idx){
				long recVal = m_valuesAtPixel[idx];
				if (recVal != EmptyCell){
					int i = (int) ((recVal >> 16) & 65535);
					int j = (int) (recVal & 65535);
					Vector3 p00 = m_cachedYImgCoor[i][j];
					Vector3 p01 = m_cachedYImgCoor[i][j + 1];
					Vector3 p10 = m_cachedYImgCoor[i + 1][j];
					Vector3 p11 = m_cachedYImgCoor[i + 1][j + 1];
					double x00 = base.m_view.toImageX(p00.x);
					double y00 = base.m_view.toImageY(p00.y);
					double x01 = base.m_view.toImageX(p01.x);
					double y01 = base.m_view.toImageY(p01.y);
					double x10 = base.m_view.toImageX(p10.x);
					double y10 = base.m_view.toImageY(p10.y);
					double x11 = base.m_view.toImageX(p11.x);
					double y11 = base.m_view.toImageY(p11.y);
					double v00 = colorValues[j * (cellsX + 1) + i];
					double v10 = colorValues[j * (cellsX + 1) + i + 1];
					double v01 = colorValues[(j + 1) * (cellsX + 1) + i];
					double v11 = colorValues[(j + 1) * (cellsX + 1) + i + 1];
					double cx0 = m_cachedContentSurface[i];
					double cx1 = m_cachedContentSurface[i + 1];
					double cy0 = m_cachedSurfaceCoor[j];
					double cy1 = m_cachedSurfaceCoor[j + 1];
					if ((m_shadingMode == 3) || (m_shadingMode == 4)){
						double brightness = shade((m_shadingMode == 3) ? triangleNormal(p00, p01, p11) : quadNormal(p00, p01, p11, p10), false);
						drawWireLine(x00, y00, cx0, cy0, v00, x01, y01, cx0, cy1, v01, brightness, m_wireFrame);
						if (m_shadingMode == 3){
							drawWireLine(x00, y00, cx0, cy0, v00, x11, y11, cx1, cy1, v11, brightness, m_wireFrame);
							brightness = shade(triangleNormal(p00, p11, p10), false);
						}
						drawWireLine(x00, y00, cx0, cy0, v00, x10, y10, cx1, cy0, v10, brightness, m_wireFrame);
						if ((j == (m_cachedYImgCoor[i].Length - 2)) || ((j < m_cachedYImgCoor[i].Length - 2) && ((m_cachedYImgCoor[i][j + 2] == null) || (m_cachedYImgCoor[i + 1][j + 2] == null))))
							drawWireLine(x01, y01, cx0, cy0, v01, x11, y11, cx1, cy1, v11, brightness, m_wireFrame);
						if ((i == (m_cachedYImgCoor.Length - 2)) || ((i < m_cachedYImgCoor.Length - 2) && ((m_cachedYImgCoor[i + 2][j] == null) || (m_cachedYImgCoor[i + 2][j + 1] == null))))
							drawWireLine(x10, y10, cx1, cy0, v10, x11, y11, cx1, cy1, v11, brightness, m_wireFrame);

						continue;
					}
					Vector3 normal1 = triangleNormal(p00, p01, p11);
					Vector3 normal2 = triangleNormal(p00, p11, p10);
					bool isBack1 = normal1.z < 0;
					bool isBack2 = normal2.z < 0;
					double b1p00;
					double b2p00;
					double b1p01;
					double b2p10;
					double b1p11;
					double b2p11;
					if ((m_shadingMode == 1) || ((m_shadingMode == 2) && (isBack1 != isBack2))){
						double shade1 = shade(normal1, isBack1);
						b1p11 = shade1;
						b1p01 = shade1;
						b1p00 = shade1;
						double shade2 = shade(normal2, isBack2);
						b2p11 = shade2;
						b2p10 = shade2;
						b2p00 = shade2;
					} else if (m_shadingMode == 2){
						double quadShade = shade(quadNormal(p00, p01, p11, p10), isBack1);
						b2p11 = quadShade;
						b1p11 = quadShade;
						b2p10 = quadShade;
						b1p01 = quadShade;
						b2p00 = quadShade;
						b1p00 = quadShade;
					} else{
						Vector3 n00 = vertexNormal(i, j);
						Vector3 n11 = vertexNormal(i + 1, j + 1);
						b1p00 = shade(n00, isBack1);
						b1p11 = shade(n11, isBack1);
						b1p01 = shade(vertexNormal(i, j + 1), isBack1);
						b2p00 = (isBack2 == isBack1) ? b1p00 : shade(n00, isBack2);
						b2p11 = (isBack2 == isBack1) ? b1p11 : shade(n11, isBack2);
						b2p10 = shade(vertexNormal(i + 1, j), isBack2);
					}
					if (squareSum(m_eyeX - cx0, m_eyeZ - cy1) >= squareSum(m_eyeX - cx1, m_eyeZ - cy0)){
						fillTriangle(x00, y00, cx0, cy0, v00, b1p00, x01, y01, cx0, cy1, v01, b1p01, x11, y11, cx1, cy1, v11, b1p11);
						if (xGridEdges != null)
							drawEdgeOnce(xGridEdges, i + (j * (cellsX + 1)), x00, y00, x01, y01, xGridColor);
						if (yGridEdges != null)
							drawEdgeOnce(yGridEdges, i + ((j + 1) * cellsX), x01, y01, x11, y11, yGridColor);
						fillTriangle(x00, y00, cx0, cy0, v00, b2p00, x11, y11, cx1, cy1, v11, b2p11, x10, y10, cx1, cy0, v10, b2p10);
						if (xGridEdges != null)
							drawEdgeOnce(xGridEdges, i + 1 + (j * (cellsX + 1)), x11, y11, x10, y10, xGridColor);
						if (yGridEdges != null)
							drawEdgeOnce(yGridEdges, i + (j * cellsX), x10, y10, x00, y00, yGridColor);
						if (needsBuffers){
							cellIds[i + (j * cellsX)] = idx * 2 + 1;
							fillTriangleIds(x00, y00, x01, y01, x11, y11, isBack1 ? frontBuffer : backBuffer, bufferWidth, (idx * 2) + 1);
							fillTriangleIds(x00, y00, x11, y11, x10, y10, isBack2 ? frontBuffer : backBuffer, bufferWidth, (idx * 2) + 2);
						}

					} else {
						fillTriangle(x00, y00, cx0, cy0, v00, b2p00, x11, y11, cx1, cy1, v11, b2p11, x10, y10, cx1, cy0, v10, b2p10);
						if (xGridEdges != null)
							drawEdgeOnce(xGridEdges, i + 1 + (j * (cellsX + 1)), x11, y11, x10, y10, xGridColor);
						if (yGridEdges != null)
							drawEdgeOnce(yGridEdges, i + (j * cellsX), x10, y10, x00, y00, yGridColor);
						fillTriangle(x00, y00, cx0, cy0, v00, b1p00, x01, y01, cx0, cy1, v01, b1p01, x11, y11, cx1, cy1, v11, b1p11);
						if (xGridEdges != null)
							drawEdgeOnce(xGridEdges, i + (j * (cellsX + 1)), x00, y00, x01, y01, xGridColor);
						if (yGridEdges != null)
							drawEdgeOnce(yGridEdges, i + ((j + 1) * cellsX), x01, y01, x11, y11, yGridColor);
						if (needsBuffers){
							cellIds[i + (j * cellsX)] = idx * 2 + 2;
							fillTriangleIds(x00, y00, x11, y11, x10, y10, isBack2 ? frontBuffer : backBuffer, bufferWidth, (idx * 2) + 1);
							fillTriangleIds(x00, y00, x01, y01, x11, y11, isBack1 ? frontBuffer : backBuffer, bufferWidth, (idx * 2) + 2);
						}

					}

				}

			}
			double[] xCoor = m_cachedContentSurface;
			double[] yCoor = m_cachedSurfaceCoor;
			if (needsBuffers && (sizeof_array(xCoor) > 0) && (sizeof_array(yCoor) > 0)){
				if (xCoor[0] > xCoor[m_cachedContentSurface.Length - 1])
				{
					xCoor = (double[]) xCoor.Clone();
					Array.Reverse(xCoor);
				}
				if (yCoor[0] > yCoor[m_cachedSurfaceCoor.Length - 1])
				{
					yCoor = (double[]) yCoor.Clone();
					Array.Reverse(yCoor);
				}
			}
			if (hasZoneEdges && (sizeof_array(xCoor) > 0) && (sizeof_array(yCoor) > 0)){
				List<SurfaceLine> surfaceZoneList = new List<SurfaceLine>();
				for (int idx = 0; idx < m_surfaceZones.Count; idx++){
					SurfaceZone zone = m_surfaceZones[idx];
					if (isVisibleLine(zone.edgeColor, zone.edgeWidth)){
						double[] outline = new double[10];
						outline[0] = outline[6] = outline[8] = zone.x1;
						outline[1] = outline[3] = outline[9] = zone.y1;
						outline[2] = outline[4] = zone.x2;
						outline[5] = outline[7] = zone.y2;
						SurfaceLine edge = new SurfaceLine();
						edge.points = outline;
						edge.color = zone.edgeColor;
						edge.lineWidth = zone.edgeWidth;
						edge.side = 0;
						surfaceZoneList.Add(edge);
					}

				}

				drawSurfaceLines(xCoor, yCoor, m_cachedYImgCoor, cellIds, frontBuffer, backBuffer, bufferWidth, surfaceZoneList);
			}
			drawContours(m_cachedYImgCoor, zAxis(), m_zData, m_contourColor, m_minorContourColor, 1, 1, cellIds, frontBuffer, backBuffer, bufferWidth);
			drawContours(m_cachedYImgCoor, colorAxis(), (m_wData != null) ? m_wData : m_zData, m_wContourColor, m_minorWContourColor, 1, 1, cellIds, frontBuffer, backBuffer, bufferWidth);
			if (needsBuffers && (sizeof_array(xCoor) > 0) && (sizeof_array(yCoor) > 0)){
				drawAxisGridLines(false, xAxis(), xCoor, yCoor, cellIds, m_majorXGridColor, 1, m_minorXGridColor, 1, frontBuffer, backBuffer, bufferWidth);
				drawAxisGridLines(true, yAxis(), yCoor, xCoor, cellIds, m_majorYGridColor, 1, m_minorYGridColor, 1, frontBuffer, backBuffer, bufferWidth);
				drawAxisMarks(false, xAxis(), xCoor, yCoor, cellIds, frontBuffer, backBuffer, bufferWidth);
				drawAxisMarks(true, yAxis(), yCoor, xCoor, cellIds, frontBuffer, backBuffer, bufferWidth);
				drawSurfaceLines(xCoor, yCoor, m_cachedYImgCoor, cellIds, frontBuffer, backBuffer, bufferWidth, m_pendingSurfaceLines);
			}
			if (m_isPainting){
				m_drawArea.endPaint();
				m_isPainting = false;
			}

		}

		/// <summary>
		/// Finds the x-value, y-value, surface z-value and colour value at the given pixel position.
		/// </summary>
		/// <param name="pixelX">The x-coordinate of the pixel position.</param>
		/// <param name="pixelY">The y-coordinate of the pixel position.</param>
		/// <returns>The array (x, y, z, colour) representing the x-value, y-value, surface
		/// z-value and colour value at the given position, or null if there is no surface at the position.</returns>
		public virtual double[] getValuesAtPixel(double pixelX, double pixelY)
		{
			if (sizeof_array(m_valuesAtPixel) <= 0)
				return null;
			for (int k = m_valuesAtPixel.Length - 1; k >= 0; --k){
				long cell = m_valuesAtPixel[k];
				if (cell != EmptyCell){
					int i = (int) ((cell >> 16) & 65535);
					int j = (int) (cell & 65535);
					Vector3 p00 = m_cachedYImgCoor[i][j];
					Vector3 p01 = m_cachedYImgCoor[i][j + 1];
					Vector3 p10 = m_cachedYImgCoor[i + 1][j];
					Vector3 p11 = m_cachedYImgCoor[i + 1][j + 1];
					double[] x1 = new double[] { base.m_view.toImageX(p00.x), base.m_view.toImageX(p01.x), base.m_view.toImageX(p10.x), base.m_view.toImageX(p11.x) };
					double[] y1 = new double[] { base.m_view.toImageY(p00.y), base.m_view.toImageY(p01.y), base.m_view.toImageY(p10.y), base.m_view.toImageY(p11.y) };
					bool allLeft = true;
					bool allRight = true;
					bool allAbove = true;
					bool allBelow = true;
					for (int n = 0; n < x1.Length; ++n)
					{
						allLeft = allLeft && (pixelX > x1[n]);
						allRight = allRight && (pixelX < x1[n]);
						allAbove = allAbove && (pixelY > y1[n]);
						allBelow = allBelow && (pixelY < y1[n]);
					}

					if (!(allLeft || allRight || allAbove || allBelow)){
						double cx0 = m_cachedContentSurface[i];
						double cx1 = m_cachedContentSurface[i + 1];
						double cy0 = m_cachedSurfaceCoor[j];
						double cy1 = m_cachedSurfaceCoor[j + 1];
						int[] triangleA = new int[] { 0, 1, 3 };
						int[] triangleB = new int[] { 0, 3, 2 };
						int[] triangle = squareSum(m_eyeX - cx0, m_eyeZ - cy1) >= squareSum(m_eyeX - cx1, m_eyeZ - cy0) ? triangleB : triangleA;
						for (int t = 0; t < 2; ++t){
							double xa = x1[triangle[0]];
							double xb = x1[triangle[1]];
							double xc = x1[triangle[2]];
							double ya = y1[triangle[0]];
							double yb = y1[triangle[1]];
							double yc = y1[triangle[2]];
							double det = (yb - yc) * (xa - xc) + (xc - xb) * (ya - yc);
							if (0 != det){
								double wa = ((yb - yc) * (pixelX - xc) + (xc - xb) * (pixelY - yc)) / det;
								double wb = ((yc - ya) * (pixelX - xc) + (xa - xc) * (pixelY - yc)) / det;
								double wc = 1 - wa - wb;
								if ((wa >= 0) && (wb >= 0) && (wc >= 0)){
									double[] cornerX = new double[] { cx0, cx0, cx1, cx1 };
									double[] cornerY = new double[] { cy0, cy1, cy0, cy1 };
									int index = (j * m_cachedYImgCoor.Length) + i;
									int[] cornerIndex = new int[] { index, index + m_cachedYImgCoor.Length, index + 1, index + 1 + m_cachedYImgCoor.Length };
									int ia = cornerIndex[triangle[0]];
									int ib = cornerIndex[triangle[1]];
									int ic = cornerIndex[triangle[2]];
									double xValue = xAxis().toValue(wa * cornerX[triangle[0]] + wb * cornerX[triangle[1]] + wc * cornerX[triangle[2]]);
									double yValue = yAxis().toValue(base.m_boxDepth - (wa * cornerY[triangle[0]] + wb * cornerY[triangle[1]] + wc * cornerY[triangle[2]]));
									double zValue = wa * m_zData[ia] + wb * m_zData[ib] + wc * m_zData[ic];
									double wValue = (sizeof_array(m_wData) <= 0) ? zValue : wa * m_wData[ia] + wb * m_wData[ib] + wc * m_wData[ic];
									return new double[] { xValue, yValue, zValue, wValue };
								}

							}

							triangle = (triangle == triangleB) ? triangleA : triangleB;
						}

					}

				}

			}

			return null;
		}

		private static int sizeof_array(Array array)
		{
			return ChartMath.length(array);
		}

		/// <summary>
		/// Draws the projection of the surface on a horizontal plane.
		/// </summary>
		private void drawProjection(long[] cellOrder, double[] zData, double[] colorData, double planeY, double brightness)
		{
			int xCount = m_cachedContentSurface.Length;
			int yCount = m_cachedSurfaceCoor.Length;
			Vector3[][] plane = new Vector3[xCount][];
			for (int i = 0; i < plane.Length; i++)
				plane[i] = new Vector3[yCount];

			for (int j = 0; j < yCount; ++j){
				int rowStart = j * xCount;
				for (int i = 0; i < xCount; i++)
					if (zData[rowStart + i] != NoValue)
						plane[i][j] = base.m_view.project(new Vector3(m_cachedContentSurface[i], planeY, m_cachedSurfaceCoor[j]));
			}

			for (int k = 0; k < cellOrder.Length; ++k){
				long cell = cellOrder[k];
				if (cell != EmptyCell){
					int i = (int) ((cell >> 16) & 65535);
					int j = (int) (cell & 65535);
					Vector3 p00 = plane[i][j];
					Vector3 p01 = plane[i][j + 1];
					Vector3 p10 = plane[i + 1][j];
					Vector3 p11 = plane[i + 1][j + 1];
					double x00 = base.m_view.toImageX(p00.x);
					double y00 = base.m_view.toImageY(p00.y);
					double x01 = base.m_view.toImageX(p01.x);
					double y01 = base.m_view.toImageY(p01.y);
					double x10 = base.m_view.toImageX(p10.x);
					double y10 = base.m_view.toImageY(p10.y);
					double x11 = base.m_view.toImageX(p11.x);
					double y11 = base.m_view.toImageY(p11.y);
					int index = j * xCount + i;
					double v00 = colorData[index];
					double v10 = colorData[index + 1];
					double v01 = colorData[index + xCount];
					double v11 = colorData[index + xCount + 1];
					double cx0 = m_cachedContentSurface[i];
					double cx1 = m_cachedContentSurface[i + 1];
					double cy0 = m_cachedSurfaceCoor[j];
					double cy1 = m_cachedSurfaceCoor[j + 1];
					if (brightness < 0)
						brightness = shade(quadNormal(p00, p01, p11, p10), false);
					if ((m_shadingMode == 3) || (m_shadingMode == 4)){
						drawWireLine(x00, y00, cx0, cy0, v00, x01, y01, cx0, cy1, v01, brightness, m_wireFrame);
						if (m_shadingMode == 3)
							drawWireLine(x00, y00, cx0, cy0, v00, x11, y11, cx1, cy1, v11, brightness, m_wireFrame);
						drawWireLine(x00, y00, cx0, cy0, v00, x10, y10, cx1, cy0, v10, brightness, m_wireFrame);
						if ((j == (m_cachedYImgCoor[i].Length - 2)) || ((j < m_cachedYImgCoor[i].Length - 2) && ((m_cachedYImgCoor[i][j + 2] == null) || (m_cachedYImgCoor[i + 1][j + 2] == null))))
							drawWireLine(x01, y01, cx0, cy0, v01, x11, y11, cx1, cy1, v11, brightness, m_wireFrame);
						if ((i == (m_cachedYImgCoor.Length - 2)) || ((i < m_cachedYImgCoor.Length - 2) && ((m_cachedYImgCoor[i + 2][j] == null) || (m_cachedYImgCoor[i + 2][j + 1] == null))))
							drawWireLine(x10, y10, cx1, cy0, v10, x11, y11, cx1, cy1, v11, brightness, m_wireFrame);

						continue;
					}
					fillTriangle(x00, y00, cx0, cy0, v00, brightness, x01, y01, cx0, cy1, v01, brightness, x11, y11, cx1, cy1, v11, brightness);
					fillTriangle(x00, y00, cx0, cy0, v00, brightness, x11, y11, cx1, cy1, v11, brightness, x10, y10, cx1, cy0, v10, brightness);
				}

			}

			double[] xCoor = m_cachedContentSurface;
			double[] yCoor = m_cachedSurfaceCoor;
			if ((sizeof_array(xCoor) > 0) && (sizeof_array(yCoor) > 0)){
				if (xCoor[0] > xCoor[m_cachedContentSurface.Length - 1])
				{
					xCoor = (double[]) xCoor.Clone();
					Array.Reverse(xCoor);
				}
				if (yCoor[0] > yCoor[m_cachedSurfaceCoor.Length - 1])
				{
					yCoor = (double[]) yCoor.Clone();
					Array.Reverse(yCoor);
				}
			}
			if ((sizeof_array(xCoor) > 0) && (sizeof_array(yCoor) > 0)){
				List<SurfaceLine> zoneEdges = new List<SurfaceLine>();
				for (int i = 0; i < m_surfaceZones.Count; ++i){
					SurfaceZone zone = m_surfaceZones[i];
					if (isVisibleLine(zone.edgeColor, zone.edgeWidth)){
						double[] outline = new double[10];
						outline[0] = outline[6] = outline[8] = zone.x1;
						outline[1] = outline[3] = outline[9] = zone.y1;
						outline[2] = outline[4] = zone.x2;
						outline[5] = outline[7] = zone.y2;
						SurfaceLine edge = new SurfaceLine();
						edge.points = outline;
						edge.color = zone.edgeColor;
						edge.lineWidth = zone.edgeWidth;
						edge.side = 0;
						zoneEdges.Add(edge);
					}

				}

				if (zoneEdges.Count > 0)
					drawSurfaceLines(xCoor, yCoor, plane, null, null, null, 0, zoneEdges);
			}
			if (m_yDataGridColor != Transparent){
				for (int j = 0; j < yCount; ++j){
					int runStart = -1;
					for (int i = 0; i <= m_cachedYImgCoor.Length; i++){
						if ((i == m_cachedYImgCoor.Length) || (m_cachedYImgCoor[i][j] == null)){
							if ((runStart >= 0) && (i > (runStart + 1)))
								base.m_view.drawLine(m_drawArea, plane[runStart][j], plane[i - 1][j], m_yDataGridColor, 1);

							runStart = -1;

							continue;
						}

						if (runStart < 0)
							runStart = i;
					}

				}

			}
			if (m_xDataGridColor != Transparent){
				for (int i = 0; i < xCount; ++i){
					int runStart = -1;
					for (int j = 0; j <= m_cachedYImgCoor[0].Length; j++){
						if ((j == m_cachedYImgCoor[0].Length) || (m_cachedYImgCoor[i][j] == null)){
							if ((runStart >= 0) && (j > (runStart + 1)))
								base.m_view.drawLine(m_drawArea, plane[i][runStart], plane[i][j - 1], m_xDataGridColor, 1);

							runStart = -1;

							continue;
						}

						if (runStart < 0)
							runStart = j;
					}

				}

			}
			drawContours(plane, zAxis(), zData, m_contourColor, m_minorContourColor, 1, 1, null, null, null, 0);
			drawContours(plane, colorAxis(), (m_wData != null) ? m_wData : zData, m_wContourColor, m_minorWContourColor, 1, 1, null, null, null, 0);
			if ((sizeof_array(xCoor) > 0) && (sizeof_array(yCoor) > 0)){
				drawProjectedGridLines(false, xAxis(), xCoor, plane, m_majorXGridColor, 1, m_minorXGridColor, 1);
				drawProjectedGridLines(true, yAxis(), yCoor, plane, m_majorYGridColor, 1, m_minorYGridColor, 1);
				drawProjectedMarks(false, xAxis(), xCoor, plane);
				drawProjectedMarks(true, yAxis(), yCoor, plane);
				drawSurfaceLines(xCoor, yCoor, plane, null, null, null, 0, m_pendingSurfaceLines);
			}

		}

		private bool hasActiveMarks(Axis axis)
		{
			Mark mark;
			for (int i = 0; (mark = axis.getMark(i)) != null; ++i)
				if (mark.isInRange() && mark.isVisible() && mark.onSurface)
					return true;
			return false;
		}

		private bool isVisibleLine(int color, int lineWidth)
		{
			return (color != Transparent) && (lineWidth > 0);
		}

		private void drawEdgeOnce(bool[] edgeFlags, int index, double x0, double y0, double x1, double y1, int color)
		{
			if (edgeFlags[index])
				m_drawArea.line(x0, y0, x1, y1, color, 1);
			else
				edgeFlags[index] = true;
		}

		private int nearestOffset(double[] coor, double value)
		{
			if (sizeof_array(coor) < 2)
				return 0;
			int i;

			for (i = 0; i < coor.Length - 1; ++i){
				if (Math.Abs(value - coor[i]) < Math.Abs(value - coor[i + 1]))
					break;
			}

			return ((value >= coor[i]) ^ (coor[coor.Length - 1] < coor[0])) ? 0 : 1;
		}

		private double squareSum(double dx, double dy)
		{
			return dx * dx + dy * dy;
		}

		private Vector3 vertexNormal(int i, int j)
		{
			Vector3 next = m_cachedYImgCoor[(i < (m_cachedYImgCoor.Length - 1)) ? (i + 1) : i][j];
			Vector3 prev = m_cachedYImgCoor[(i > 0) ? (i - 1) : i][j];
			Vector3 below = m_cachedYImgCoor[i][(j > 0) ? (j - 1) : j];
			Vector3 above = m_cachedYImgCoor[i][(j < (m_cachedYImgCoor[i].Length - 1)) ? (j + 1) : j];
			if (next == null)
				next = m_cachedYImgCoor[i][j];
			if (prev == null)
				prev = m_cachedYImgCoor[i][j];
			if (below == null)
				below = m_cachedYImgCoor[i][j];
			if (above == null)
				above = m_cachedYImgCoor[i][j];
			return new Vector3(prev.x - next.x, prev.y - next.y, prev.z - next.z).cross(above.x - below.x, above.y - below.y, above.z - below.z).normalize();
		}

		private Vector3 triangleNormal(Vector3 p0, Vector3 p1, Vector3 p2)
		{
			return new Vector3(p1.x - p0.x, p1.y - p0.y, p1.z - p0.z).cross(p2.x - p1.x, p2.y - p1.y, p2.z - p1.z).normalize();
		}

		private Vector3 quadNormal(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
		{
			double nx = ((p0.y - p1.y) * (p0.z + p1.z)) + ((p1.y - p2.y) * (p1.z + p2.z)) + ((p2.y - p3.y) * (p2.z + p3.z)) + ((p3.y - p0.y) * (p3.z + p0.z));
			double ny = ((p0.z - p1.z) * (p0.x + p1.x)) + ((p1.z - p2.z) * (p1.x + p2.x)) + ((p2.z - p3.z) * (p2.x + p3.x)) + ((p3.z - p0.z) * (p3.x + p0.x));
			double nz = ((p0.x - p1.x) * (p0.y + p1.y)) + ((p1.x - p2.x) * (p1.y + p2.y)) + ((p2.x - p3.x) * (p2.y + p3.y)) + ((p3.x - p0.x) * (p3.y + p0.y));
			return new Vector3(nx, ny, nz).normalize();
		}

		private bool isFrontFacing(Vector3 p0, Vector3 p1, Vector3 p2)
		{
			return (((p1.x - p0.x) * (p2.y - p1.y)) - ((p1.y - p0.y) * (p2.x - p1.x))) >= 0;
		}

		/// <summary>
		/// Fills a triangle into the id buffer used to find the visible parts of lines.
		/// </summary>
		private void fillTriangleIds(double x0, double y0, double x1, double y1, double x2, double y2, int[] idBuffer, int bufferWidth, int id)
		{
			if (y0 > y1){
				ChartMath.swap<double>(ref x1, ref x0);
				ChartMath.swap<double>(ref y1, ref y0);
			}

			if (y1 > y2){
				ChartMath.swap<double>(ref x2, ref x1);
				ChartMath.swap<double>(ref y2, ref y1);
			}

			if (y0 > y1){
				ChartMath.swap<double>(ref x1, ref x0);
				ChartMath.swap<double>(ref y1, ref y0);
			}

			bool isShortEdgeLeft = ((y1 - y0) * (x2 - x0)) >= ((x1 - x0) * (y2 - y0));
			double leftSlope = (y1 == y0) ? ((x1 - x0) * 1000) : ((x1 - x0) / (y1 - y0));
			double rightSlope = (y2 == y0) ? ((x2 - x0) * 1000) : ((x2 - x0) / (y2 - y0));
			leftSlope = ChartMath.clamp(-10000000.0, leftSlope, 10000000.0);
			rightSlope = ChartMath.clamp(-10000000.0, rightSlope, 10000000.0);
			if (!isShortEdgeLeft)
				ChartMath.swap<double>(ref leftSlope, ref rightSlope);
			int startRow = Math.Max(0, (int) Math.Floor(y0));
			int midRow = Math.Max(0, (int) Math.Ceiling(y1));
			int endRow = Math.Min(idBuffer.Length / bufferWidth, (int) Math.Ceiling(y2));
			double left = x0 + 0.5 + ((startRow - y0) * leftSlope);
			double right = x0 + 0.5 + ((startRow - y0) * rightSlope);
			for (int row = startRow; row < endRow; row++){
				if (row == midRow){
					if (isShortEdgeLeft){
						leftSlope = (y2 == y1) ? ((x2 - x1) * 1000) : ((x2 - x1) / (y2 - y1));
						leftSlope = ChartMath.clamp(-10000000.0, leftSlope, 10000000.0);
						left = x1 + 0.5 + ((row - y1) * leftSlope);
					} else{
						rightSlope = (y2 == y1) ? ((x2 - x1) * 1000) : ((x2 - x1) / (y2 - y1));
						rightSlope = ChartMath.clamp(-10000000.0, rightSlope, 10000000.0);
						right = x1 + 0.5 + ((row - y1) * rightSlope);
					}
				}

				int rowStart = bufferWidth * row;
				int from = rowStart + Math.Max(0, (int) ChartMath.snap(left, 1000000));
				int to = rowStart + Math.Min(bufferWidth, (int) ChartMath.snap(right, 1000000));
				for (int k = from; k < to; k++)
					idBuffer[k] = id;

				left += leftSlope;
				right += rightSlope;
			}

		}

		private bool isOccluded(int[] idBuffer, int bufferWidth, int bufferHeight, double x, double y, int id)
		{
			int px = (int) ChartMath.round(x);
			int py = (int) ChartMath.round(y);
			if ((px < 0) || (py < 0) || (px >= bufferWidth) || (py >= bufferHeight))
				return true;
			int index = py * bufferWidth + px;
			if (idBuffer[index] > id)
				return true;
			if ((py > 0) && (idBuffer[index - bufferWidth] > id))
				return true;
			if ((py < (bufferHeight - 1)) && (idBuffer[index + bufferWidth] > id))
				return true;
			if ((px > 0) && (idBuffer[index - 1] > id))
				return true;
			if ((px < (bufferWidth - 1)) && (idBuffer[index + 1] > id))
				return true;
			return false;
		}

		/// <summary>
		/// Draws the visible parts of a straight line.
		/// </summary>
		private void drawVisibleLine(double x0, double y0, double x1, double y1, int[] idBuffer, int bufferWidth, int id, int color, int lineWidth, TriangleBatch batch)
		{
			x0 = base.m_view.toImageX(x0);
			y0 = base.m_view.toImageY(y0);
			x1 = base.m_view.toImageX(x1);
			y1 = base.m_view.toImageY(y1);
			if (idBuffer == null){
				if (batch == null)
					m_drawArea.lineSegment(x0, y0, x1, y1, color, lineWidth);
				else
					batch.addLine(x0, y0, x1, y1);

				return;
			}

			double dx = x1 - x0;
			double dy = y1 - y0;
			if ((dx == 0) && (dy == 0))
				return;

			if (bufferWidth <= 0)
				return;
			int bufferHeight = sizeof_array(idBuffer) / bufferWidth;
			if (bufferHeight <= 0)
				return;

			bool isSteep = (Math.Abs(dx) < Math.Abs(dy));
			if (isSteep){
				ChartMath.swap<double>(ref x0, ref y0);
				ChartMath.swap<double>(ref x1, ref y1);
				ChartMath.swap<double>(ref dx, ref dy);
			}

			if (dx < 0){
				ChartMath.swap<double>(ref x0, ref x1);
				ChartMath.swap<double>(ref y0, ref y1);
			}

			double slope = dy / dx;
			double intercept = y0 - (slope * x0);
			int start = Math.Max(0, (int) Math.Floor(x0));
			int end = Math.Min((isSteep ? bufferHeight : bufferWidth) - 1, (int) Math.Ceiling(x1));
			while (start <= end){
				for (; start <= end; start++){
					double edge = intercept + slope * start;
					if (!isOccluded(idBuffer, bufferWidth, bufferHeight, isSteep ? edge : start, isSteep ? start : edge, id))
						break;
				}

				int stop = start + 1;
				for (; stop <= end; stop++){
					double edge = intercept + slope * stop;
					if (isOccluded(idBuffer, bufferWidth, bufferHeight, isSteep ? edge : stop, isSteep ? stop : edge, id))
						break;
				}

				stop--;
				double segStart = Math.Max(start, x0);
				double segEnd = Math.Min(stop, x1);
				if (segStart <= segEnd){
					double segY0 = (segStart == x0) ? y0 : (intercept + slope * segStart);
					double segY1 = (segEnd == x1) ? y1 : (intercept + slope * segEnd);
					if (dx < 0){
						ChartMath.swap<double>(ref segStart, ref segEnd);
						ChartMath.swap<double>(ref segY0, ref segY1);
					}

					if (isSteep){
						ChartMath.swap<double>(ref segStart, ref segY0);
						ChartMath.swap<double>(ref segEnd, ref segY1);
					}

					if (batch == null)
						m_drawArea.lineSegment(segStart, segY0, segEnd, segY1, color, lineWidth);
					else
						batch.addLine(segStart, segY0, segEnd, segY1);
				}

				start = stop + 1;
			}
		}

		/// <summary>
		/// Draws the axis grid lines on the surface.
		/// </summary>
		private void drawAxisGridLines(bool isYAxis, Axis axis, double[] coor, double[] otherCoor, int[] cellIds, int majorColor, int majorWidth, int minorColor, int minorWidth, int[] frontBuffer, int[] backBuffer, int bufferWidth)
		{
			if (!isVisibleLine(majorColor, majorWidth) && !isVisibleLine(minorColor, minorWidth))
				return;

			object[] ticks = axis.getTicks();
			double[] tickValues = (double[]) ticks[0];
			bool[] isMinor = (bool[]) ticks[1];

			int backMajorColor = backSideColor(majorColor);
			int backMinorColor = backSideColor(minorColor);
			for (int i = 0; i < tickValues.Length; i++){
				int color = isMinor[i] ? minorColor : majorColor;
				int lineWidth = isMinor[i] ? minorWidth : majorWidth;
				if ((color != Transparent) && (lineWidth > 0)){
					double pos = axis.toPixel(tickValues[i]);
					if (axis == yAxis())
						pos = yAxis().getLength() - pos;
					int backColor = isMinor[i] ? backMinorColor : backMajorColor;
					drawGridLine(isYAxis, pos, coor, otherCoor, cellIds, color, backColor, lineWidth, frontBuffer, backBuffer, bufferWidth);
				}

			}

		}

		/// <summary>
		/// Draws a line on the surface along the given x-axis or y-axis position.
		/// </summary>
		private void drawGridLine(bool isYAxis, double pos, double[] coor, double[] otherCoor, int[] cellIds, int color, int backColor, int lineWidth, int[] frontBuffer, int[] backBuffer, int bufferWidth)
		{
			int index = ChartMath.lowerBound(coor, pos);
			if (index >= coor.Length)
				return;
			if (index == 0){
				if (coor[0] > pos)
					return;
			} else
				index--;
			double gap = coor[index + 1] - coor[index];
			double frac = (gap == 0) ? 0 : ((pos - coor[index]) / gap);
			double rest = 1 - frac;

			for (int k = 0; k < otherCoor.Length - 1; k++){
				int i = isYAxis ? k : index;
				int j = isYAxis ? index : k;
				Vector3 p00 = m_cachedYImgCoor[i][j];
				Vector3 p01 = m_cachedYImgCoor[i][j + 1];
				Vector3 p10 = m_cachedYImgCoor[i + 1][j];
				Vector3 p11 = m_cachedYImgCoor[i + 1][j + 1];
				if ((p00 != null) && (p01 != null) && (p10 != null) && (p11 != null)){
					int[] buffer1 = (isFrontFacing(p00, p01, p11)) ? frontBuffer : backBuffer;
					int[] buffer2 = (isFrontFacing(p00, p11, p10)) ? frontBuffer : backBuffer;
					int id1 = cellIds[i + (j * (m_cachedYImgCoor.Length - 1))];
					int id2 = id1 + (((id1 & 1) == 0) ? -1 : 1);
					if (isYAxis){
						ChartMath.swap<int>(ref id1, ref id2);
						ChartMath.swap<int[]>(ref buffer1, ref buffer2);
						ChartMath.swap<Vector3>(ref p01, ref p10);
					}

					if (buffer2 != null){
						double ax = (rest * p00.x) + (frac * p10.x);
						double ay = (rest * p00.y) + (frac * p10.y);
						double bx = (rest * p00.x) + (frac * p11.x);
						double by = (rest * p00.y) + (frac * p11.y);
						int lineColor = buffer2 == backBuffer ? backColor : color;
						drawVisibleLine(ax, ay, bx, by, buffer2, bufferWidth, id2, lineColor, lineWidth, null);
					}

					if (buffer1 != null){
						double ax = (rest * p00.x) + (frac * p11.x);
						double ay = (rest * p00.y) + (frac * p11.y);
						double bx = (rest * p01.x) + (frac * p11.x);
						double by = (rest * p01.y) + (frac * p11.y);
						int lineColor = buffer1 == backBuffer ? backColor : color;
						drawVisibleLine(ax, ay, bx, by, buffer1, bufferWidth, id1, lineColor, lineWidth, null);
					}

				}

			}

		}

		/// <summary>
		/// Draws the axis grid lines on the projection plane.
		/// </summary>
		private void drawProjectedGridLines(bool isYAxis, Axis axis, double[] coor, Vector3[][] plane, int majorColor, int majorWidth, int minorColor, int minorWidth)
		{
			if (!isVisibleLine(majorColor, majorWidth) && !isVisibleLine(minorColor, minorWidth))
				return;

			object[] ticks = axis.getTicks();
			double[] tickValues = (double[]) ticks[0];
			bool[] isMinor = (bool[]) ticks[1];
			for (int i = 0; i < tickValues.Length; i++){
				int color = isMinor[i] ? minorColor : majorColor;
				int lineWidth = isMinor[i] ? minorWidth : majorWidth;
				if ((color != Transparent) && (lineWidth > 0)){
					double pos = axis.toPixel(tickValues[i]);
					if (axis == yAxis())
						pos = yAxis().getLength() - pos;
					drawProjectedLine(isYAxis, pos, coor, plane, color, lineWidth);
				}

			}

		}

		/// <summary>
		/// Draws the axis marks on the projection plane.
		/// </summary>
		private void drawProjectedMarks(bool isYAxis, Axis axis, double[] coor, Vector3[][] plane)
		{
			Mark mark;
			for (int i = 0; (mark = axis.getMark(i)) != null; i++){
				if (mark.onSurface && mark.isInRange() && mark.isVisible()){
					double pos = axis.toPixel(mark.value);
					if (axis == yAxis())
						pos = yAxis().getLength() - pos;
					drawProjectedLine(isYAxis, pos, coor, plane, mark.color, mark.width);
				}

			}

		}

		/// <summary>
		/// Draws a line on the projection plane along the given x-axis or y-axis position.
		/// </summary>
		private void drawProjectedLine(bool isYAxis, double pos, double[] coor, Vector3[][] plane, int color, int lineWidth)
		{
			int index = ChartMath.lowerBound(coor, pos);
			if (index >= coor.Length)
				return;
			if (index == 0){
				if (coor[0] > pos)
					return;
			} else
				index--;
			double gap = coor[index + 1] - coor[index];
			double frac = (gap == 0) ? 0 : ((pos - coor[index]) / gap);
			double rest = 1 - frac;
			if (isYAxis){
				int runStart = -1;
				for (int i = 0; i <= plane.Length; i++){
					if ((i == plane.Length) || (plane[i][index] == null) || (plane[i][index + 1] == null)){
						if ((runStart >= 0) && (i > (runStart + 1))){
							double x0 = base.m_view.toImageX((rest * plane[runStart][index].x) + (frac * plane[runStart][index + 1].x));
							double y0 = base.m_view.toImageY((rest * plane[runStart][index].y) + (frac * plane[runStart][index + 1].y));
							double x1 = base.m_view.toImageX((rest * plane[i - 1][index].x) + (frac * plane[i - 1][index + 1].x));
							double y1 = base.m_view.toImageY((rest * plane[i - 1][index].y) + (frac * plane[i - 1][index + 1].y));
							m_drawArea.line(x0, y0, x1, y1, color, lineWidth);
						}

						runStart = -1;

						continue;
					}

					if (runStart < 0)
						runStart = i;
				}

				return;
			}

			int start = -1;
			for (int i = 0; i <= (plane[0].Length); i++){
				if ((i == (plane[0].Length)) || (plane[index][i] == null) || (plane[index + 1][i] == null)){
					if ((start >= 0) && (i > (start + 1))){
						double x0 = base.m_view.toImageX((rest * plane[index][start].x) + (frac * plane[index + 1][start].x));
						double y0 = base.m_view.toImageY((rest * plane[index][start].y) + (frac * plane[index + 1][start].y));
						double x1 = base.m_view.toImageX((rest * plane[index][i - 1].x) + (frac * plane[index + 1][i - 1].x));
						double y1 = base.m_view.toImageY((rest * plane[index][i - 1].y) + (frac * plane[index + 1][i - 1].y));
						m_drawArea.line(x0, y0, x1, y1, color, lineWidth);
					}

					start = -1;

					continue;
				}

				if (start < 0)
					start = i;
			}

		}

		/// <summary>
		/// Draws the axis marks on the surface.
		/// </summary>
		private void drawAxisMarks(bool isYAxis, Axis axis, double[] coor, double[] otherCoor, int[] cellIds, int[] frontBuffer, int[] backBuffer, int bufferWidth)
		{
			Mark mark;
			for (int i = 0; (mark = axis.getMark(i)) != null; i++){
				if (mark.onSurface && mark.isInRange() && mark.isVisible()){
					double pos = axis.toPixel(mark.value);
					if (axis == yAxis())
						pos = yAxis().getLength() - pos;
					drawGridLine(isYAxis, pos, coor, otherCoor, cellIds, mark.color, backSideColor(mark.color), mark.width, frontBuffer, backBuffer, bufferWidth);
				}
			}

		}

		/// <summary>
		/// Gets the colour of a line on the back side of the surface.
		/// </summary>
		private int backSideColor(int color)
		{
			if (m_backSideAmbientLight == NoValue){
				if (Math.Abs(m_backSideDiffuseLight) > 4.294967295E+09)
					return 0;
				return (int) ((long) m_backSideDiffuseLight & 0xFFFFFFFF);
			}

			if (m_backSideDiffuseLight == NoValue)
				return m_drawArea.adjustBrightness(color, m_backSideAmbientLight);
			double frontLight = m_ambientIntensity + (m_diffuseIntensity * 0.7);
			double backLight = m_backSideAmbientLight + (m_backSideDiffuseLight * 0.7);
			if (backLight == 0)
				return 0;
			if ((frontLight == 0) || (frontLight == backLight))
				return color;
			return m_drawArea.adjustBrightness(color, backLight / frontLight);
		}

		/// <summary>
		/// Draws the contours of the given axis on the surface.
		/// </summary>
		private void drawContours(Vector3[][] points, Axis axis, double[] values, int majorColor, int minorColor, int majorWidth, int minorWidth, int[] cellIds = null, int[] frontBuffer = null, int[] backBuffer = null, int bufferWidth = 0)
		{
			TriangleBatch frontBatch = new TriangleBatch();
			TriangleBatch backBatch = new TriangleBatch();

			if (isVisibleLine(majorColor, majorWidth) || isVisibleLine(minorColor, minorWidth)){
				object[] ticks = axis.getTicks();
				double[] tickValues = (double[]) ticks[0];
				bool[] isMinor = (bool[]) ticks[1];
				if (ChartMath.isEmpty(tickValues))
					return;

				double maxLevel = Math.Max(tickValues[0], tickValues[tickValues.Length - 1]);
				for (int i = 0; i < tickValues.Length; ++i){
					double level = tickValues[i];
					bool minor = isMinor[i];
					int color = minor ? minorColor : majorColor;
					if (color == ColorFromAxis)
						color = (m_wData == null) || (axis == colorAxis()) ? colorAxis().getColor(level) : 2130706432;
					int lineWidth = minor ? minorWidth : majorWidth;
					if ((color != Transparent) && (lineWidth > 0)){
						traceContour(frontBatch, backBatch, level, maxLevel, values, points, cellIds, frontBuffer, backBuffer, bufferWidth);
						frontBatch.draw(m_drawArea, 0, 0, color, lineWidth, 0, false, false);
						backBatch.draw(m_drawArea, 0, 0, backSideColor(color), lineWidth, 0, false, false);
					}

				}

			}

			if ((axis != colorAxis()) || (m_wData != null)){
				Mark mark;
				for (int i = 0; (mark = axis.getMark(i)) != null; i++){
					if (mark.onSurface && mark.isInRange() && mark.isVisible()){
						traceContour(frontBatch, backBatch, mark.value, NoValue, values, points, cellIds, frontBuffer, backBuffer, bufferWidth);
						frontBatch.draw(m_drawArea, 0, 0, mark.color, mark.width, 0, false, false);
						backBatch.draw(m_drawArea, 0, 0, backSideColor(mark.color), mark.width, 0, false, false);
					}

				}

			}

		}

		/// <summary>
		/// Collects the segments of a contour level on the surface.
		/// </summary>
		private void traceContour(TriangleBatch frontBatch, TriangleBatch backBatch, double level, double maxLevel, double[] values, Vector3[][] points, int[] cellIds, int[] frontBuffer, int[] backBuffer, int bufferWidth)
		{
			frontBatch.clear();
			backBatch.clear();
			int xCount = sizeof_array(points);
			int yCount = (xCount <= 0) ? 0 : sizeof_array(points[0]);
			for (int i = 0; i < (xCount - 1); ++i){
				for (int j = 0; j < (yCount - 1); ++j){
					Vector3 p00 = points[i][j];
					Vector3 p01 = points[i][j + 1];
					Vector3 p10 = points[i + 1][j];
					Vector3 p11 = points[i + 1][j + 1];
					if ((p00 != null) && (p01 != null) && (p10 != null) && (p11 != null)){
						double d00 = values[i + (j * xCount)] - level;
						double d01 = values[i + (j + 1) * xCount] - level;
						double d10 = values[i + 1 + (j * xCount)] - level;
						double d11 = values[i + 1 + (j + 1) * xCount] - level;
						if (level == maxLevel){
							if (d00 == 0)
								d00 = -1e-100;
							if (d01 == 0)
								d01 = -1e-100;
							if (d10 == 0)
								d10 = -1e-100;
							if (d11 == 0)
								d11 = -1e-100;
						}
						int s00 = (d00 >= 0) ? 1 : -1;
						int s01 = (d01 >= 0) ? 1 : -1;
						int s10 = (d10 >= 0) ? 1 : -1;
						int s11 = (d11 >= 0) ? 1 : -1;
						int id1 = (cellIds != null) ? cellIds[i + (j * (xCount - 1))] : 2;
						int id2 = id1 + (((id1 & 1) == 0) ? -1 : 1);
						if (Math.Abs(s00 + s01 + s11) != 3){
							if ((d01 != 0) || (d00 != 0) || ((i != 0) && (points[i - 1][j] != null))){
								if ((d01 != 0) || (d11 != 0) || (((j + 2) < yCount) && (points[i][j + 2] != null))){
									bool isFront = (cellIds == null) || (isFrontFacing(p00, p01, p11));
									traceTriangleContour(isFront ? frontBatch : backBatch, p00.x, p00.y, d00, p01.x, p01.y, d01, p11.x, p11.y, d11, isFront ? frontBuffer : backBuffer, bufferWidth, id1);
								}

							}

						}

						if (Math.Abs(s00 + s11 + s10) != 3){
							if ((d10 != 0) || (d00 != 0) || ((j != 0) && (points[i][j - 1] != null))){
								if ((d10 != 0) || (d11 != 0) || (((i + 2) < xCount) && (points[i + 2][j] != null))){
									bool isFront = (cellIds == null) || (isFrontFacing(p00, p11, p10));
									traceTriangleContour(isFront ? frontBatch : backBatch, p00.x, p00.y, d00, p11.x, p11.y, d11, p10.x, p10.y, d10, isFront ? frontBuffer : backBuffer, bufferWidth, id2);
								}

							}

						}

					}

				}

			}

		}

		/// <summary>
		/// Draws lines on the surface.
		/// </summary>
		private void drawSurfaceLines(double[] xCoor, double[] yCoor, Vector3[][] points, int[] cellIds, int[] frontBuffer, int[] backBuffer, int bufferWidth, List<SurfaceLine> lines)
		{
			TriangleBatch frontBatch = new TriangleBatch();
			TriangleBatch backBatch = new TriangleBatch();
			for (int i = 0; i < lines.Count; i++){
				SurfaceLine line = lines[i];
				double[] coor = line.points;
				TriangleBatch front = line.side >= 0 ? frontBatch : null;
				TriangleBatch back = line.side <= 0 ? backBatch : null;
				for (int j = 3; j < coor.Length; j += 2)
					traceSurfaceSegment(front, back, coor[j - 3], coor[j - 2], coor[j - 1], coor[j], xCoor, yCoor, points, cellIds, frontBuffer, backBuffer, bufferWidth);
				if (front != null){
					front.draw(m_drawArea, 0, 0, line.color, line.lineWidth, 0, false, false);
					front.clear();
				}

				if (back != null){
					back.draw(m_drawArea, 0, 0, backSideColor(line.color), line.lineWidth, 0, false, false);
					back.clear();
				}

			}

		}

		/// <summary>
		/// Collects the parts of a line segment lying on the surface.
		/// </summary>
		private void traceSurfaceSegment(TriangleBatch frontBatch, TriangleBatch backBatch, double x0, double y0, double x1, double y1, double[] xCoor, double[] yCoor, Vector3[][] points, int[] cellIds, int[] frontBuffer, int[] backBuffer, int bufferWidth)
		{
			x0 = xAxis().toPixel(x0);
			y0 = base.m_boxDepth - yAxis().toPixel(y0);
			x1 = xAxis().toPixel(x1);
			y1 = base.m_boxDepth - yAxis().toPixel(y1);
			double minX = Math.Min(x0, x1);
			double maxX = Math.Max(x0, x1);
			double yAtMinX = (minX == x0) ? y0 : y1;
			double yAtMaxX = (maxX == x1) ? y1 : y0;
			double spanX = maxX - minX;
			double spanY = yAtMaxX - yAtMinX;
			int firstCol = (int) Math.Floor(Chart.bSearch(xCoor, minX));
			int lastCol = (int) Math.Ceiling(Chart.bSearch(xCoor, maxX));
			if (firstCol == lastCol){
				if (firstCol > 0)
					firstCol--;
				else
					lastCol++;
			}
			if ((minX > xCoor[lastCol]) || (maxX < xCoor[firstCol]))
				return;
			for (int i = firstCol; i < lastCol; i++){
				double colStart = Math.Max(minX, xCoor[i]);
				double colEnd = Math.Min(maxX, xCoor[i + 1]);
				double yStart = (spanX == 0) ? yAtMinX : (yAtMinX + ((spanY / spanX) * (colStart - minX)));
				double yEnd = (spanX == 0) ? yAtMaxX : (yAtMinX + ((spanY / spanX) * (colEnd - minX)));
				double minY = Math.Min(yStart, yEnd);
				double maxY = Math.Max(yStart, yEnd);
				double xAtMinY = (minY == yStart) ? colStart : colEnd;
				double xAtMaxY = (maxY == yEnd) ? colEnd : colStart;
				int firstRow = (int) Math.Floor(Chart.bSearch(yCoor, minY));
				int lastRow = (int) Math.Ceiling(Chart.bSearch(yCoor, maxY));
				if (firstRow == lastRow){
					if (firstRow > 0)
						firstRow--;
					else
						lastRow++;
				}

				if ((minY <= yCoor[lastRow]) && (maxY >= yCoor[firstRow])){
					for (int j = firstRow; j < lastRow; j++){
						Vector3 p00 = points[i][j];
						Vector3 p01 = points[i][j + 1];
						Vector3 p10 = points[i + 1][j];
						Vector3 p11 = points[i + 1][j + 1];
						if ((p00 != null) && (p01 != null) && (p10 != null) && (p11 != null)){
							double rowStart = Math.Max(minY, yCoor[j]);
							double rowEnd = Math.Min(maxY, yCoor[j + 1]);
							if (rowStart <= rowEnd){
								double xStart = (spanY == 0) ? xAtMinY : (xAtMinY + ((spanX / spanY) * (rowStart - minY)));
								double xEnd = (spanY == 0) ? xAtMaxY : (xAtMinY + ((spanX / spanY) * (rowEnd - minY)));
								double cellWidth = xCoor[i + 1] - xCoor[i];
								double cellHeight = yCoor[j + 1] - yCoor[j];
								double u0 = ChartMath.snap((xStart - xCoor[i]) / cellWidth, 1000000);
								double v0 = ChartMath.snap((rowStart - yCoor[j]) / cellHeight, 1000000);
								double u1 = ChartMath.snap((xEnd - xCoor[i]) / cellWidth, 1000000);
								double v1 = ChartMath.snap((rowEnd - yCoor[j]) / cellHeight, 1000000);
								bool startInUpper = (v0 > u0) || ((v0 == u0) && (v1 > u1));
								bool endInUpper = (v1 > u1) || ((v1 == u1) && startInUpper);
								double uMid = u1;
								double vMid = v1;
								if (startInUpper != endInUpper){
									double denom = (u1 + v0) - u0 - v1;
									if (denom != 0)
										uMid = vMid = ChartMath.snap(((u1 * v0) - (u0 * v1)) / denom, 1000000);
								}

								Vector3 first = startInUpper ? barycentric(p00, p01, p11, 1 - v0, (v0 - u0)) : barycentric(p00, p11, p10, 1 - u0, v0);
								Vector3 middle = startInUpper ? barycentric(p00, p01, p11, 1 - vMid, (vMid - uMid)) : barycentric(p00, p11, p10, 1 - uMid, vMid);
								int id1 = (cellIds != null) ? cellIds[i + (j * (xCoor.Length - 1))] : 2;
								int id2 = id1 + (((id1 & 1) == 0) ? -1 : 1);
								bool isFront = (cellIds == null) || (startInUpper && isFrontFacing(p00, p01, p11)) || ((!startInUpper) && (isFrontFacing(p00, p11, p10)));
								TriangleBatch batch = (isFront) ? frontBatch : backBatch;
								if (batch != null)
									drawVisibleLine(first.x, first.y, middle.x, middle.y, isFront ? frontBuffer : backBuffer, bufferWidth, startInUpper ? id1 : id2, 0, 1, batch);
								if ((uMid != u1) || (vMid != v1)){
									Vector3 last = endInUpper ? barycentric(p00, p01, p11, 1 - v1, (v1 - u1)) : barycentric(p00, p11, p10, 1 - u1, v1);
									bool isEndFront = (cellIds == null) || (endInUpper && isFrontFacing(p00, p01, p11)) || ((!endInUpper) && (isFrontFacing(p00, p11, p10)));
									batch = (isEndFront) ? frontBatch : backBatch;
									if (batch != null)
										drawVisibleLine(middle.x, middle.y, last.x, last.y, isEndFront ? frontBuffer : backBuffer, bufferWidth, endInUpper ? id1 : id2, 0, 1, batch);
								}
							}
						}
					}
				}
			}
		}

		private Vector3 barycentric(Vector3 p0, Vector3 p1, Vector3 p2, double w0, double w1)
		{
			double x = (p0.x * w0) + (p1.x * w1) + (p2.x * (1 - w0 - w1));
			double y = (p0.y * w0) + (p1.y * w1) + (p2.y * (1 - w0 - w1));
			return new Vector3(x, y, 0);
		}

		private bool isMonotonic(double[] values)
		{
			if ((values == null) || (values.Length < 2))
				return true;
			bool isAscending = values[0] <= values[values.Length - 1];
			for (int i = 1; i < values.Length; i++){
				if (isAscending){
					if (values[i - 1] > values[i])
						return false;
				} else if (values[i - 1] < values[i])
					return false;
			}

			return true;
		}

		private int countNoValue(double[] values)
		{
			int count = 0;
			if (values != null){
				for (int i = 0; i < values.Length; i++){
					if (values[i] == NoValue)
						count++;
				}

			}

			return count;
		}

		private int[] sortedValidIndexes(double[] values)
		{
			int validCount = sizeof_array(values) - countNoValue(values);
			if (validCount == 0)
				return null;
			int[] indexes = new int[validCount];
			int n = 0;
			for (int i = 0; i < values.Length; i++){
				if (values[i] != NoValue)
					indexes[n++] = i;
			}

			Array.Sort(indexes, new IndexComparer<double>(values));
			return indexes;
		}

		/// <summary>
		/// Removes missing x and y values and sorts the grid in ascending x and y order.
		/// </summary>
		private void normalizeGrid()
		{
			int zCount = sizeof_array(m_zData);
			if (((countNoValue(m_xData) == 0) && isMonotonic(m_xData) && (countNoValue(m_yData) == 0) && isMonotonic(m_yData)) || (zCount == 0))
				return;
			int[] xIndexes = sortedValidIndexes(m_xData);
			int[] yIndexes = sortedValidIndexes(m_yData);

			if ((sizeof_array(xIndexes) == 0) || (sizeof_array(yIndexes) == 0)){
				m_xData = null;
				m_yData = null;
				m_zData = null;
				m_wData = null;

				return;
			}

			bool hasWData = sizeof_array(m_wData) > 0;
			double[] xData = new double[xIndexes.Length];
			double[] yData = new double[yIndexes.Length];
			double[] zData = new double[xData.Length * yData.Length];
			double[] wData = hasWData ? new double[zData.Length] : null;
			for (int i = 0; i < yIndexes.Length; i++){
				yData[i] = m_yData[yIndexes[i]];
				int sourceRow = yIndexes[i] * (m_xData.Length);
				int targetRow = i * xIndexes.Length;
				for (int j = 0; j < xIndexes.Length; j++){
					zData[targetRow + j] = m_zData[sourceRow + xIndexes[j]];
					if (hasWData)
						wData[targetRow + j] = m_wData[sourceRow + xIndexes[j]];
				}

			}

			for (int i = 0; i < xIndexes.Length; i++)
				xData[i] = m_xData[xIndexes[i]];
			m_xData = xData;
			m_yData = yData;
			m_zData = zData;
			m_wData = wData;
		}

		/// <summary>
		/// An internal method to interpolate the surface for smoothing and to correct missing data.
		/// </summary>
		private bool interpolate(double[] output, int xSamples, int resolution)
		{
			if ((sizeof_array(m_xData) == 0) || (sizeof_array(m_yData) == 0) || (sizeof_array(m_zData) == 0) || (sizeof_array(output) == 0) || (xSamples == 0))
				return false;
			int ySamples = output.Length / xSamples;
			double minX = ArrayMath.min(m_xData);
			double maxX = ArrayMath.max(m_xData);
			if (minX > maxX)
				return false;
			minX = xAxis().toPixel(minX);
			maxX = xAxis().toPixel(maxX);
			double xScale = (minX == maxX) ? 1 : ((xSamples - 1) * resolution / Math.Abs(maxX - minX));
			double xOrigin = Math.Min(minX, maxX);
			double minY = ArrayMath.min(m_yData);
			double maxY = ArrayMath.max(m_yData);
			if (minY > maxY)
				return false;
			minY = yAxis().toPixel(minY);
			maxY = yAxis().toPixel(maxY);
			double yScale = (minY == maxY) ? 1 : ((ySamples - 1) * resolution / Math.Abs(maxY - minY));
			double yOrigin = Math.Min(minY, maxY);
			ChartMath.fill<double>(output, NoValue);
			bool hasWData = sizeof_array(m_wData) > 0;
			if (((long) sizeof_array(m_xData) * m_yData.Length) > m_zData.Length){
				int pointCount = Math.Min(m_xData.Length, Math.Min(m_yData.Length, m_zData.Length));
				int[] xs = new int[pointCount];
				int[] ys = new int[pointCount];
				double[] zs = new double[pointCount];
				int validCount = 0;
				for (int i = 0; i < pointCount; i++){
					if ((m_xData[i] != NoValue) && (m_yData[i] != NoValue) && (m_zData[i] != NoValue)){
						xs[validCount] = (int) ChartMath.round(xScale * (xAxis().toPixel(m_xData[i]) - xOrigin));
						ys[validCount] = (int) ChartMath.round(yScale * (yAxis().toPixel(m_yData[i]) - yOrigin));
						zs[validCount] = m_zData[i];
						if (hasWData)
							m_wData[validCount] = m_wData[i];
						validCount++;
					}

				}

				InterpolationGrid grid = new InterpolationGrid(xs, ys, validCount);
				if (hasWData)
					m_wData = grid.interpolate(m_wData, (double[]) output.Clone(), xSamples, resolution, m_smoothColor);
				grid.interpolate(zs, output, xSamples, resolution, m_smoothGeometry);
			} else{
				int xCount = m_xData.Length;
				int yCount = Math.Min(m_yData.Length, m_zData.Length / xCount);
				if ((xCount == 0) || (yCount == 0))
					return false;
				int[] xPos = new int[xCount];
				int[] yPos = new int[yCount];
				for (int i = 0; i < xCount; ++i)
					xPos[i] = (int) ChartMath.round(xScale * (xAxis().toPixel(m_xData[i]) - xOrigin));
				for (int i = 0; i < yCount; i++)
					yPos[i] = (int) ChartMath.round(yScale * (yAxis().toPixel(m_yData[i]) - yOrigin));
				int missingCount = countNoValue(m_zData);
				if (missingCount > 0){
					int pointCount = (xCount * yCount) - missingCount;
					int[] xs = new int[pointCount];
					int[] ys = new int[pointCount];
					double[] zs = new double[pointCount];
					double[] ws = hasWData ? new double[zs.Length] : null;
					int n = 0;
					for (int i = 0; i < yCount; i++){
						int rowStart = i * xCount;
						for (int j = 0; j < xCount; j++){
							double z = m_zData[rowStart + j];
							if (z != NoValue){
								xs[n] = xPos[j];
								ys[n] = yPos[i];
								zs[n] = z;
								if (hasWData)
									ws[n] = m_wData[rowStart + j];
								n++;
							}

						}

					}

					InterpolationGrid grid = new InterpolationGrid(xs, ys, pointCount);
					if (hasWData)
						m_wData = grid.interpolate(ws, (double[]) output.Clone(), xSamples, resolution, m_smoothColor);
					grid.interpolate(zs, output, xSamples, resolution, m_smoothGeometry);
				} else{
					GridInterpolator rasterizer = new GridInterpolator();
					if (hasWData)
						m_wData = rasterizer.Interpolate((int[]) xPos.Clone(), (int[]) yPos.Clone(), m_wData, (double[]) output.Clone(), xSamples, resolution, m_smoothColor);
					rasterizer.Interpolate(xPos, yPos, m_zData, output, xSamples, resolution, m_smoothGeometry);
				}

			}

			m_cachedContentSurface = new double[xSamples];
			m_cachedSurfaceCoor = new double[ySamples];
			for (int i = 0; i < xSamples; ++i)
				m_cachedContentSurface[i] = xOrigin + ((i / xScale) * resolution);
			for (int i = 0; i < ySamples; ++i)
				m_cachedSurfaceCoor[i] = yOrigin + ((i / yScale) * resolution);
			return true;
		}

		private int colorGradient()
		{
			if (m_colorGradient == 0)
				m_colorGradient = m_drawArea.gradientColor(new ColorAxisSource(colorAxis()));
			return m_colorGradient;
		}

		private int surfaceColor(double x0, double y0, double cx0, double cy0, double v0, double x1, double y1, double cx1, double cy1, double v1, double x2, double y2, double cx2, double cy2, double v2)
		{
			int color = gradientColor(x0, y0, v0, x1, y1, v1, x2, y2, v2);
			if ((m_surfaceTexture != Transparent) || (m_surfaceZones.Count > 0)){
				int texture = m_surfaceTexture;
				List<int> textures = null;
				if (m_surfaceZones.Count > 0){
					double maxCx = Math.Max(cx0, Math.Max(cx1, cx2));
					double minCx = Math.Min(cx0, Math.Min(cx1, cx2));
					double maxCy = Math.Max(cy0, Math.Max(cy1, cy2));
					double minCy = Math.Min(cy0, Math.Min(cy1, cy2));
					for (int i = 0; i < m_surfaceZones.Count; ++i){
						SurfaceZone zone = m_surfaceZones[i];
						if (zone.fillColor != Transparent){
							if (zone.fillBrush == Transparent){
								zone.left = xAxis().toPixel(zone.x1);
								zone.top = base.m_boxDepth - yAxis().toPixel(zone.y1);
								zone.right = xAxis().toPixel(zone.x2);
								zone.bottom = base.m_boxDepth - yAxis().toPixel(zone.y2);
								if (zone.left > zone.right)
									ChartMath.swap<double>(ref zone.left, ref zone.right);
								if (zone.top > zone.bottom)
									ChartMath.swap<double>(ref zone.top, ref zone.bottom);
								zone.fillBrush = m_drawArea.rectColor(zone.left, zone.top, zone.right, zone.bottom, zone.fillColor);
							}

							if ((zone.left <= maxCx) && (zone.right >= minCx) && (zone.top <= maxCy) && (zone.bottom >= minCy)){
								if (texture == Transparent)
									texture = zone.fillBrush;
								else {
									if (textures == null){
										textures = new List<int>();
										textures.Add(texture);
									}

									textures.Add(zone.fillBrush);
								}

							}

						}

					}

				}

				if (textures != null){
					m_drawArea.reuseBrush(m_zoneBrush);
					texture = m_zoneBrush = m_drawArea.layerColor(textures.ToArray());
				}
				if (texture != Transparent){
					int textureFill = textureColor(x0, y0, cx0, cy0, x1, y1, cx1, cy1, x2, y2, cx2, cy2, texture);
					m_drawArea.reuseBrush(m_combinedBrush);
					color = m_combinedBrush = m_drawArea.layerColor(new int[] { color, textureFill });
				}

			}

			return color;
		}

		private int gradientColor(double x0, double y0, double v0, double x1, double y1, double v1, double x2, double y2, double v2)
		{
			if (x2 == NoValue)
				return lineColor(x0, y0, v0, x1, y1, v1, 1);
			double a, b, c;
			planeCoefficients(x0, y0, v0, x1, y1, v1, x2, y2, v2, out a, out b, out c);
			if ((0 == a) && (0 == b))
				return colorAxis().getColor(c);
			m_drawArea.setGradientPlane(colorGradient(), a, b, c, 1);
			return m_colorGradient;
		}

		private int lineColor(double x0, double y0, double v0, double x1, double y1, double v1, double brightness)
		{
			double maxValue = Math.Max(v0, v1);
			double minValue = Math.Min(v0, v1);
			double dx = x1 - x0;
			double dy = y1 - y0;
			double dv = v1 - v0;
			int minColor = colorAxis().getColor(minValue);
			int maxColor = colorAxis().getColor(maxValue);
			bool isSolid = minColor == maxColor;
			double absDx = Math.Abs(dx);
			double absDy = Math.Abs(dy);
			if (!isSolid && (absDx < 0.5) && (absDy < 0.5)){
				isSolid = true;
				minColor = colorAxis().getColor((minValue + maxValue) / 2);
			}

			if (isSolid){
				if (brightness == 1)
					return minColor;
				return DrawArea.scaleBrightness(minColor, (int) ChartMath.round(brightness * 1024));
			}

			if (absDx >= absDy){
				double slope = dv / dx;
				m_drawArea.setGradientPlane(colorGradient(), slope, 0, v0 - (slope * x0), brightness);
				return m_colorGradient;
			}

			double ySlope = dv / dy;
			m_drawArea.setGradientPlane(colorGradient(), 0, ySlope, v0 - (ySlope * y0), brightness);
			return m_colorGradient;
		}

		private int textureColor(double x0, double y0, double cx0, double cy0, double x1, double y1, double cx1, double cy1, double x2, double y2, double cx2, double cy2, int texture)
		{
			texture = m_drawArea.getARGBColor(texture);
			if (!m_drawArea.isBrush(texture))
				return texture;

			double ua, ub, uc, va, vb, vc;
			if (x2 == NoValue){
				lineCoefficients(x0, y0, cx0, x1, y1, cx1, out ua, out ub, out uc);
				lineCoefficients(x0, y0, cy0, x1, y1, cy1, out va, out vb, out vc);
			} else{
				planeCoefficients(x0, y0, cx0, x1, y1, cx1, x2, y2, cx2, out ua, out ub, out uc);
				planeCoefficients(x0, y0, cy0, x1, y1, cy1, x2, y2, cy2, out va, out vb, out vc);
			}

			m_drawArea.reuseBrush(m_textureBrush);
			m_textureBrush = m_drawArea.textureColor(texture, ua * 4096, ub * 4096, uc * 4096, va * 4096, vb * 4096, vc * 4096);
			return m_textureBrush;
		}

		private void planeCoefficients(double x0, double y0, double v0, double x1, double y1, double v1, double x2, double y2, double v2, out double a, out double b, out double c)
		{
			double dx1 = x1 - x0;
			double dy1 = y1 - y0;
			double dx2 = x2 - x0;
			double dy2 = y2 - y0;
			double det = (dx1 * dy2) - (dx2 * dy1);
			if (Math.Abs(det) < 0.000000001){
				if ((Math.Abs(dx1) + Math.Abs(dx2)) > (Math.Abs(dy1) + Math.Abs(dy2))){
					dy1 += ChartMath.sign(dx2) * 0.2;
					dy2 -= ChartMath.sign(dx1) * 0.2;
				} else{
					dx1 += ChartMath.sign(dy2) * 0.2;
					dx2 -= ChartMath.sign(dy1) * 0.2;
				}

				det = (dx1 * dy2) - (dx2 * dy1);
				if (Math.Abs(det) < 0.000000001){
					det = 1;
					double average = (v0 + v1 + v2) / 3;
					v2 = average;
					v1 = average;
					v0 = average;
				}

			}

			v1 -= v0;
			v2 -= v0;
			a = ((v1 * dy2) - (v2 * dy1)) / det;
			b = ((v2 * dx1) - (v1 * dx2)) / det;
			c = v0 - (a * x0) - (b * y0);
		}

		private void lineCoefficients(double x0, double y0, double v0, double x1, double y1, double v1, out double a, out double b, out double c)
		{
			double dx = x1 - x0;
			double dy = y1 - y0;
			double dv = v1 - v0;
			if ((dx == 0) && (dy == 0)){
				a = 0;
				b = 0;
				c = (v0 + v1) / 2;
				return;
			}

			if (Math.Abs(dx) >= Math.Abs(dy)){
				a = dv / dx;
				b = 0;
				c = v0 - (a * x0);
			} else{
				b = dv / dy;
				a = 0;
				c = v0 - (b * y0);
			}

		}

		/// <summary>
		/// Fills a shaded triangle of the surface.
		/// </summary>
		private void fillTriangle(double x0, double y0, double cx0, double cy0, double v0, double b0, double x1, double y1, double cx1, double cy1, double v1, double b1, double x2, double y2, double cx2, double cy2, double v2, double b2)
		{
			int color;
			if (b0 == NoValue){
				if (Math.Abs(m_backSideDiffuseLight) > 4.294967295E+09)
					color = 0;
				else
					color = (int) ((long) m_backSideDiffuseLight & 0xFFFFFFFF);
				double flat = 1;
				b2 = flat;
				b1 = flat;
				b0 = flat;
			} else
				color = surfaceColor(x0, y0, cx0, cy0, v0, x1, y1, cx1, cy1, v1, x2, y2, cx2, cy2, v2);
			m_drawArea.shadedTriangle(x0, y0, b0, x1, y1, b1, x2, y2, b2, color);
		}

		private void drawWireLine(double x0, double y0, double cx0, double cy0, double v0, double x1, double y1, double cx1, double cy1, double v1, double brightness, int lineWidth)
		{
			int color = surfaceColor(x0, y0, cx0, cy0, v0, x1, y1, cx1, cy1, v1, NoValue, NoValue, cx1, cy1, v1);
			if (Math.Abs(brightness - 1) > 0.01)
				color = m_drawArea.adjustBrightness(color, brightness);
			m_drawArea.line(x0, y0, x1, y1, color, lineWidth);
		}

		/// <summary>
		/// Collects the contour segment crossing a triangle.
		/// </summary>
		private void traceTriangleContour(TriangleBatch batch, double x0, double y0, double d0, double x1, double y1, double d1, double x2, double y2, double d2, int[] idBuffer, int bufferWidth, int id)
		{
			int s0 = (d0 >= 0) ? 1 : -1;
			int s1 = (d1 >= 0) ? 1 : -1;
			int s2 = (d2 >= 0) ? 1 : -1;
			int sum = s0 + s1 + s2;
			if ((sum == 3) || (sum == -3))
				return;
			if (s1 != sum){
				ChartMath.swap<double>(ref x0, ref x1);
				ChartMath.swap<double>(ref y0, ref y1);
				ChartMath.swap<double>(ref d0, ref d1);
			} else if (s2 != sum){
				ChartMath.swap<double>(ref x0, ref x2);
				ChartMath.swap<double>(ref y0, ref y2);
				ChartMath.swap<double>(ref d0, ref d2);
			}

			double t1 = d0 / (d0 - d1);
			double t2 = d0 / (d0 - d2);
			drawVisibleLine((x0 * (1 - t1)) + (x1 * t1), (y0 * (1 - t1)) + (y1 * t1), (x0 * (1 - t2)) + (x2 * t2), (y0 * (1 - t2)) + (y2 * t2), idBuffer, bufferWidth, id, 0, 1, batch);
		}

		/// <summary>
		/// Computes the lighting brightness for the given surface normal.
		/// </summary>
		private double shade(Vector3 normal, bool isBackSide)
		{
			if (isBackSide){
				if (m_backSideAmbientLight == NoValue)
					return NoValue;
				if (m_backSideDiffuseLight == NoValue){
					double factor = 2 * m_backSideAmbientLight;
					return base.m_view.getBrightness(normal, m_ambientIntensity * factor, -m_diffuseIntensity * factor, m_specularIntensity * factor, m_shininess);
				}

				return base.m_view.getBrightness(normal, m_backSideAmbientLight * 2, -m_backSideDiffuseLight * 2, m_backSideSpecularLight * 2, m_backSideShininess);
			}

			return base.m_view.getBrightness(normal, m_ambientIntensity * 2, m_diffuseIntensity * 2, m_specularIntensity * 2, m_shininess);
		}

		/// <summary>
		/// Get the HTML for the image map.
		/// </summary>
		/// <param name="url">The hotspot URL.</param>
		/// <param name="queryFormat">The query format used by the URL.</param>
		/// <param name="extraAttr">The extra parameters to insert into the &lt;area&gt; tags in the image map.</param>
		/// <param name="offsetX">The x offset of the image map.</param>
		/// <param name="offsetY">The y offset of the image map.</param>
		/// <returns>The HTML for the image map.</returns>
		internal override string onGetHTMLImageMap(string url, string queryFormat, string extraAttr, int offsetX, int offsetY)
		{
			if ((url != null) && url.Equals("{disable}"))
				return null;

			queryFormat = ImageMapHelper.getQueryFormat(queryFormat, "");
			url = ImageMapHelper.addQuery(url, queryFormat);
			int[] areaCoor = new int[] { 0, 0, m_width - 1, m_height - 1 };
			m_dynamicMapId = (int) (ChartMath.newId());

			StringBuilder htmlTag = new StringBuilder();
			ImageMapHelper.appendArea(htmlTag, areaCoor, offsetX, offsetY, url,
				"dynamic='" + m_dynamicMapId.ToString() + "' " + extraAttr);
			return htmlTag.ToString();
		}

		/// <summary>
		/// Called to handle dynamic mouse moves over the image map area.
		/// </summary>
		/// <param name="id">The internal ID of the area.</param>
		/// <param name="attributes">A hashtable containing the original parameters of the area element.</param>
		/// <param name="x">The x pixel coordinate.</param>
		/// <param name="y">The y pixel coordinate.</param>
		/// <returns>1 if the parameters have been changed, 0 if no change, -1 if the area is obsoleted
		/// and should disappear.</returns>
		internal override int getDynaMap(int id, System.Collections.Hashtable attributes, double x, double y)
		{
			if (id != m_dynamicMapId)
				return -1;
			double[] values = getValuesAtPixel(x, y);
			if (values == null)
				return 0;
			List<object> changes = new List<object>(attributes.Count * 2);
			TemplateFormatter formatter = new TemplateFormatter("", 0);
			foreach (System.Collections.DictionaryEntry entry in attributes){
				string value = (string) entry.Value;
				if (!ChartMath.isNullOrEmpty(value) && (value.IndexOf('{') >= 0)){
					changes.Add(entry.Key);
					formatter.load(value, 0);
					changes.Add(formatTemplate(formatter, values));
				}

			}

			for (int i = 0; i < changes.Count; i += 2)
				attributes[changes[i]] = changes[i + 1];
			return 1;
		}

		private string formatTemplate(TemplateFormatter formatter, double[] values)
		{
			string field;
			while ((field = formatter.nextField()) != null){
				if (field.Length > 0){
					int index = "xyzw".IndexOf(field[0]);
					if (index >= 0)
						formatter.setFieldText(base.m_formatter.format(formatter.getFormat(), values[index]));
				}

			}

			return formatter.getResult(base.m_formatter);
		}

		private class SurfaceLine {
			internal double[] points;
			internal int color;
			internal int lineWidth;
			internal int side;
		}

		private class SurfaceZone {
			internal double x1;
			internal double y1;
			internal double x2;
			internal double y2;
			internal int fillColor;
			internal int edgeColor;
			internal int edgeWidth;
			internal double left;
			internal double top;
			internal double right;
			internal double bottom;
			internal int fillBrush = Transparent;
		}

		private partial class IndexComparer<T> : IComparer<int> where T : IComparable<T>
		{
			private T[] m_values;

			internal IndexComparer(T[] values)
			{
				m_values = values;
			}
		}

		private class ColorAxisSource : IColorSource
		{
			private ColorAxis m_colorAxis;

			internal ColorAxisSource(ColorAxis colorAxis)
			{
				m_colorAxis = colorAxis;
			}

			public double[] getRange()
			{
				return m_colorAxis.getRange();
			}

			public int getColor(double value)
			{
				return m_colorAxis.getColor(value);
			}

			public bool isLinear()
			{
				return m_colorAxis.isLinear();
			}
		}
	}
}
