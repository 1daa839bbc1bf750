<%@ Page Language="C#" %>
<%@ Import Namespace="ChartDirector" %>
<script runat="server">
// The same viewer as Default.aspx, made with the Razor helpers; ChartImageStream serves its images.
RazorChartViewer viewer;
RazorViewPortControl overview;

protected void Page_Load(object sender, EventArgs e)
{
    HttpContextWrapper context = new HttpContextWrapper(HttpContext.Current);
    viewer = new RazorChartViewer(context, "chart1");
    if (viewer.GetCustomAttr("x_min") == null)
    {
        // no viewer state came with the request: the first view
        viewer.setFullRange("x", -10, 10);
        viewer.setFullRange("y", -10, 10);
        viewer.MouseUsage = WebChartMouseUsage.ZoomIn;
        viewer.ZoomDirection = WebChartDirection.HorizontalVertical;
    }
    SurfaceChart c = SampleSurface.Create(600, 500);
    viewer.syncLinearAxisWithViewPort("x", c.xAxis());
    viewer.syncLinearAxisWithViewPort("y", c.yAxis());
    viewer.Image = c.makeWebImage(Chart.PNG);
    viewer.ImageMap = c.getHTMLImageMap("", "", "title='x = {x|2}, y = {y|2}, z = {z|2}'");
    if (RazorChartViewer.IsPartialUpdateRequest(context.Request))
    {
        Response.Write(viewer.PartialUpdateChart());
        Response.End();
    }
    if (RazorChartViewer.IsStreamRequest(context.Request))
    {
        viewer.StreamChart();
        Response.End();
    }
    overview = new RazorViewPortControl(context, "viewport1");
    overview.Image = SampleSurface.Create(200, 170).makeWebImage(Chart.PNG);
}
</script>
<html>
<body>
<form method="post">
<%= viewer.RenderHTML() %>
<%= overview.RenderHTML() %>
</form>
<p>Viewport <%= viewer.ViewPortLeft %>, <%= viewer.ViewPortTop %>, <%= viewer.ViewPortWidth %> x <%= viewer.ViewPortHeight %></p>
</body>
</html>
