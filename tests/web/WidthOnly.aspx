<%@ Page Language="C#" %>
<%@ Import Namespace="ChartDirector" %>
<%@ Register TagPrefix="chart" Namespace="ChartDirector" Assembly="netchartdir" %>
<script runat="server">
// A viewer stretched to a given width with no height, answering partial updates; its x axis is
// synced with no full range set, and its metrics are set after the image.
protected void Page_Load(object sender, EventArgs e)
{
    SurfaceChart c = SampleSurface.Create(300, 250);
    Viewer.syncLinearAxisWithViewPort("x", c.xAxis());
    Viewer.Image = c.makeWebImage(Chart.PNG);
    Viewer.ChartMetrics = c.getChartMetrics();
    Viewer.Height = Unit.Empty;
    if (WebChartViewer.IsPartialUpdateRequest(Page))
        Viewer.PartialUpdateChart();
}
</script>
<html><body><form runat="server"><chart:WebChartViewer id="Viewer" runat="server" ChartSizeMode="StretchImage" Width="500" /></form></body></html>
