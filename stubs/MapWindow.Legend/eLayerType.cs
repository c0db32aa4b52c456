// Stand-in for the MapWindow legend control's layer type enumeration, with the members the code names.
namespace MapWindow.Legend
{
    public enum eLayerType
    {
        LineShapefile,
        PointShapefile,
        PolygonShapefile,
    }
}
