namespace ChartDirector
{
    /*
     * A LineLayer used for scatter points.
     */
    public class ScatterLayer : LineLayer
    {

        /*
         * Create a ScatterLayer object.
         */
        public ScatterLayer()
        {
        }
    }
}
