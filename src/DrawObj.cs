/*
 * Legend-entry renderers nested inside each layer class. Each derives from Layer.DataSetLayer,
 * which supplies the legend box and the preferred size, and overrides only Draw so that it passes
 * a different set of arguments to the legend box's a method. The trailing -16777216 is the same in
 * all of them and equals 0xff000000 as a signed int.
 */
namespace ChartDirector
{
    public partial class BarLayer : Layer
    {
        //
        // internal class for drawing legend of a particular bar
        internal partial class BarSeriesLayer : Layer.DataSetLayer {
            /// <summary>
            /// Keeps the owning bar layer and the series index as well as the data set, because
            /// Draw needs both to ask the layer for this series' argument.
            /// </summary>
            internal BarSeriesLayer(BarLayer layer, int index) : base(layer.getDataSet(index)) {
                a = layer;
                b = index;
            }
            internal override void Draw(DrawArea drawArea, int x, int y) {
                GetLegend().a(drawArea, x, y, abv.e, 0, a.a(b), null, -16777216);
            }
        }
    }

    public partial class BoxWhiskerLayer : BaseBoxLayer
    {
        //
        // internal class for drawing legend of a particular box
        private partial class BoxWhiskerDataLayer : Layer.DataSetLayer {
            internal BoxWhiskerDataLayer(DataSet dataSet, int index) : base(dataSet) {
                a = index;
            }
            internal override void Draw(DrawArea drawArea, int x, int y) {
                // The data set's a field must hold a BoxWhiskerLayer here, because any other type
                // makes the cast throw InvalidCastException.
                BoxWhiskerLayer layer = (BoxWhiskerLayer)abv.a;
                GetLegend().a(drawArea, x, y, layer.b(a), 0, null, null, -16777216);
            }
        }
    }

    public class LineLayer : Layer
    {
        //
        // internal class for drawing legend with line and symbol
        private class LineSymbolLayer : Layer.DataSetLayer {
            internal LineSymbolLayer(DataSet dataSet) : base(dataSet) {
            }

            internal override void Draw(DrawArea drawArea, int x, int y) {
                DrawArea symbol = abv.getSymbol();
                // A null symbol is passed on as null rather than wrapped in a SymbolRenderer.
                GetLegend().a(drawArea, x, y, abv.e, abv.k, 
                    (symbol == null) ? null : new Internal.SymbolRenderer(symbol), null, -16777216);
            }
        }
    }

    public class TrendLayer : Layer
    {
        //
        // internal class for drawing legend
        private class TrendDataLayer : Layer.DataSetLayer {
            internal TrendDataLayer(DataSet dataSet) : base(dataSet) {
            }

            internal override void Draw(DrawArea drawArea, int x, int y) {
                GetLegend().a(drawArea, x, y, abv.e, abv.k, null, null, -16777216);
            }
        }
    }

    public partial class VectorLayer : Layer
    {
        //
        // internal class for drawing legend
        private class VectorDataLayer : Layer.DataSetLayer {
            internal VectorDataLayer(DataSet dataSet) : base(dataSet) {
            }

            internal override void Draw(DrawArea drawArea, int x, int y) {
                // Casts the data set's owning layer back to VectorLayer so that its g field can
                // build the argument from the data set's k, e, g, f and h values.
                VectorLayer layer = (VectorLayer)abv.a;
                GetLegend().a(drawArea, x, y, abv.e, 0, layer.g.a(abv.k, abv.e, abv.g, abv.f, abv.h), null, -16777216);
            }
        }
    }
}
