/*
 * Reports whether a legend layer type is one of the line, point or polygon shapefile kinds.
 */
using MapWinGIS;
using MapWindow.Legend;


namespace Pelrovio.Core.Extensions
{
    public static class LegendHelper
    {
        public static bool LayerIsShapefile(eLayerType type)
        {
            // Every other layer type yields false.
            return type == eLayerType.LineShapefile || type == eLayerType.PointShapefile
                || type == eLayerType.PolygonShapefile;
        }
    }
}
