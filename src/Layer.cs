/*
 * Base legend-entry renderer that ties a data set to the legend box reached through it. The size
 * queries and the default Draw all go through GetLegend, so subclasses only override Draw.
 */
namespace ChartDirector
{
    public abstract partial class Layer {
        //
        // internal class for drawing legend
        internal partial class DataSetLayer : Internal.RenderableLayer {
            internal DataSetLayer(DataSet dataSet) {
                abv = dataSet;
            }
            internal LegendBox GetLegend() {
                return abv.a.q.getLegend();
            }
            internal override int GetPreferredWidth() {
                return GetLegend().b();
            }
            internal override int GetPreferredHeight() {
                return GetLegend().c();
            }
            internal override void Draw(DrawArea drawArea, int x, int y) {
                GetLegend().a(drawArea, x, y, abv.e, 0, null, null, -16777216);
            }
        }
    }
}
