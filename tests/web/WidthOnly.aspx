<%@ Page Language="C#" %>
<%@ Import Namespace="ChartDirector" %>
<%@ Register TagPrefix="chart" Namespace="ChartDirector" Assembly="netchartdir" %>
<script runat="server">
// A viewer stretched to a given width with no height, answering partial updates.
protected void Page_Load(object sender, EventArgs e)
{
    Viewer.Image = SampleSurface.Create(300, 250).makeWebImage(Chart.PNG);
    Viewer.Height = Unit.Empty;
    if (WebChartViewer.IsPartialUpdateRequest(Page))
        Viewer.PartialUpdateChart();
}
</script>
<html><body><form runat="server"><chart:WebChartViewer id="Viewer" runat="server" ChartSizeMode="StretchImage" Width="500" /></form></body></html>
