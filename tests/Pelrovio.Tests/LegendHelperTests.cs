/*
 * Checks that the three shapefile layer types count as shapefiles and an unknown type value does
 * not.
 */
using MapWindow.Legend;
using Pelrovio.Core.Extensions;
using Xunit;

namespace Pelrovio.Tests
{
    public class LegendHelperTests
    {
        [Fact]
        public void OnlyShapefileLayerTypesCountAsShapefiles()
        {
            Assert.True(LegendHelper.LayerIsShapefile(eLayerType.PolygonShapefile));
            Assert.True(LegendHelper.LayerIsShapefile(eLayerType.LineShapefile));
            Assert.True(LegendHelper.LayerIsShapefile(eLayerType.PointShapefile));
            // An enum value with no named type is not a shapefile.
            Assert.False(LegendHelper.LayerIsShapefile((eLayerType)99));
        }
    }
}
