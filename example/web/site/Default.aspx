<%@ Page Language="C#" %>
<%@ Import Namespace="ChartDirector" %>
<%@ Register TagPrefix="chart" Namespace="ChartDirector" Assembly="netchartdir" %>
<script runat="server">
// Draws the part of the surface in the viewport, with hot spots that post back the values.
void drawChart(WebChartViewer viewer)
{
    SurfaceChart c = SampleSurface.Create(600, 500);
    viewer.syncLinearAxisWithViewPort("x", c.xAxis());
    viewer.syncLinearAxisWithViewPort("y", c.yAxis());
    viewer.Image = c.makeWebImage(Chart.PNG);
    viewer.ImageMap = c.getHTMLImageMap(viewer.GetPostBackURL(), "x={x|2}&y={y|2}&z={z|2}",
        "title='x = {x|2}, y = {y|2}, z = {z|2}'");
}

protected void Page_Load(object sender, EventArgs e)
{
    if (!IsPostBack && !WebChartViewer.IsPartialUpdateRequest(Page))
    {
        WebChartViewer1.setFullRange("x", -10, 10);
        WebChartViewer1.setFullRange("y", -10, 10);
        WebChartViewer1.MouseUsage = WebChartMouseUsage.ZoomIn;
        WebChartViewer1.ZoomDirection = WebChartDirection.HorizontalVertical;
    }
    if (WebChartViewer.IsPartialUpdateRequest(Page))
    {
        // an update of the chart alone, sent by the browser-side viewer script
        WebChartViewer1.LoadViewerState();
        drawChart(WebChartViewer1);
        WebChartViewer1.PartialUpdateChart();
        return;
    }
    drawChart(WebChartViewer1);
    if (WebChartViewer.IsStreamRequest(Page))
    {
        WebChartViewer1.StreamChart();
        return;
    }

    WebViewPortControl1.Image = SampleSurface.Create(200, 170).makeWebImage(Chart.PNG);
}

void WebChartViewer1_ClickHotSpot(object sender, WebHotSpotEventArgs e)
{
    Message.Text = "Clicked at x = " + e["x"] + ", y = " + e["y"] + ", z = " + e["z"];
}

void WebChartViewer1_ViewPortChanged(object sender, EventArgs e)
{
    Message.Text = "Viewport " + WebChartViewer1.ViewPortLeft + ", " + WebChartViewer1.ViewPortTop + ", " +
        WebChartViewer1.ViewPortWidth + " x " + WebChartViewer1.ViewPortHeight;
}
</script>
<html>
<body>
<form id="form1" runat="server">
<chart:WebChartViewer id="WebChartViewer1" runat="server" OnClickHotSpot="WebChartViewer1_ClickHotSpot"
    OnViewPortChanged="WebChartViewer1_ViewPortChanged" />
<chart:WebViewPortControl id="WebViewPortControl1" runat="server" />
<p><asp:Label id="Message" runat="server" /></p>
</form>
</body>
</html>
