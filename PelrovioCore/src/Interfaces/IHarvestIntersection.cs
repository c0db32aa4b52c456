/*
 * Declares one operation that takes a harvest shape index and returns a MapWinGIS Shapefile.
 */
namespace Pelrovio.Core.Interfaces
{
    using MapWinGIS;

    public interface IHarvestIntersection
    {
        Shapefile Calculate(int harvestShapeIndex);
    }
}
