/*
 * Tests the map extensions on maps built by Maps.NewMap: ground areas under the Mercator
 * projection, saving and restoring colours and fills for printing, and finding layers and deciding
 * their visibility. It also covers default setup from the shared settings, zooming, and picking
 * shapes by map point or screen pixel. Each fact builds its own map and layers, so only the
 * settings singleton is shared, and the test that changes it reloads it at the end.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using AxMapWinGIS;
using MapWinGIS;
using Pelrovio.Core.Extensions;
using Pelrovio.Core.Helpers;
using Pelrovio.Core.Model;
using Xunit;

namespace Pelrovio.Tests
{
    public class MapTests
    {
        /// <summary>
        /// Northing that, with easting 3061286, places a point at 54° N, as the area and correction
        /// checks assume.
        /// </summary>
        private const double Y54 = 7170156.294;

        [Fact]
        public void AreasOnTheGroundAndScale()
        {
            var map = Maps.NewMap();
            var sf = Maps.NewShapefile(ShpfileType.SHP_POLYGON, Maps.Square(3061286, Y54, 1000), Maps.Square(0, 0, 1000));

            // A 1 km Web Mercator square at 54° N covers (1000 cos 54°)² m².
            Assert.Equal(34.55, map.CalculateGeoArea(sf.Shape[0]), 0.05);
            // A null shape gives 0, and computing an area leaves the map's edit shape empty.
            Assert.Equal(0, map.CalculateGeoArea(null));
            Assert.Equal(0, map.EditShape.NumPoints);

            // Writes each shape's area into the Area field: 34.55 for the square at 54° N, and 100
            // for the one at the origin, where 1000 × 1000 m is 100 ha.
            Assert.True(GeoprocessingHelper.CalculateArea(map, sf, "Area"));
            Assert.Equal(34.55, (double)sf.CellValue[0, 0], 0.05);
            Assert.Equal(100, (double)sf.CellValue[0, 1], 0.05);

            // The correction is 1 / cos 54°, about 1.70, checked to two decimals.
            Assert.Equal(1 / Math.Cos(54 * Math.PI / 180), map.GetMercatorCorrection(3061286, Y54), 2);
            // On this test map one pixel spans one map unit.
            Assert.Equal(5, map.PixelToProj(5), 9);
        }

        [Fact]
        public void PrintColoursAreSavedAndRestored()
        {
            var map = Maps.NewMap();
            var light = Maps.NewShapefile(ShpfileType.SHP_POLYGON);
            var dark = Maps.NewShapefile(ShpfileType.SHP_POLYLINE);
            map.AddLayer(light, "Выдела");
            map.AddLayer(dark, "Дороги");
            light.DefaultDrawingOptions.LineColor = Ole(230, 230, 230);
            light.Labels.FontColor = Ole(210, 220, 230);
            dark.DefaultDrawingOptions.LineColor = Ole(10, 20, 30);
            dark.Labels.FontColor = Ole(250, 250, 250);

            var lines = map.SaveLineColors();
            var labels = map.SaveLabelColors();
            // Light outlines turn black while the dark outline (10, 20, 30) stays; every label
            // font turns black, the white one included.
            map.SetBlackOutline();
            Assert.Equal(0u, light.DefaultDrawingOptions.LineColor);
            Assert.Equal(0u, light.Labels.FontColor);
            Assert.Equal(Ole(10, 20, 30), dark.DefaultDrawingOptions.LineColor);
            Assert.Equal(0u, dark.Labels.FontColor);

            // Only pure black is put back: a colour chosen since then stays.
            dark.Labels.FontColor = Ole(255, 0, 0);
            // The light layer gets both saved colours back, and the dark outline never changed;
            // RestoreLabelColors returns the same list it was given.
            map.RestoreLineColors(lines);
            Assert.Same(labels, map.RestoreLabelColors(labels));
            Assert.Equal(Ole(230, 230, 230), light.DefaultDrawingOptions.LineColor);
            Assert.Equal(Ole(210, 220, 230), light.Labels.FontColor);
            Assert.Equal(Ole(10, 20, 30), dark.DefaultDrawingOptions.LineColor);
            Assert.Equal(Ole(255, 0, 0), dark.Labels.FontColor);

            // true sets every label font to white (0xFFFFFF), and false sets it to black.
            map.ToogleLabelsColor(true);
            Assert.Equal(0xFFFFFFu, light.Labels.FontColor);
            map.ToogleLabelsColor(false);
            Assert.Equal(0u, dark.Labels.FontColor);
        }

        [Fact]
        public void FillsAreToggledForPrinting()
        {
            var map = Maps.NewMap();
            var polygons = Maps.NewShapefile(ShpfileType.SHP_POLYGONZ);
            var hatched = Maps.NewShapefile(ShpfileType.SHP_POLYGON);
            var points = Maps.NewShapefile(ShpfileType.SHP_POINT);
            hatched.DefaultDrawingOptions.FillType = tkFillType.ftHatch;
            map.AddLayer(polygons, "Выдела");
            map.AddLayer(hatched, "Штриховка");
            map.AddLayer(points, "Вышки");
            map.AddLayer(new Shape(), true);

            Assert.True(map.HasPolygonFill());
            var fills = map.SaveLayerFill();
            // Turning fills off affects the plain polygon layer only: the hatched and point layers
            // keep their flags, and HasPolygonFill then sees no fill.
            map.ToggleFill(false);
            Assert.False(polygons.DefaultDrawingOptions.FillVisible);
            Assert.True(hatched.DefaultDrawingOptions.FillVisible);
            Assert.True(points.DefaultDrawingOptions.FillVisible);
            Assert.False(map.HasPolygonFill());

            hatched.DefaultDrawingOptions.FillVisible = false;
            // Turning fills back on sets the hatched layer's flag as well.
            map.ToggleFill(true);
            Assert.True(hatched.DefaultDrawingOptions.FillVisible);
            points.DefaultDrawingOptions.FillVisible = false;
            // Applying the saved set restores the point layer's flag that was cleared by hand.
            map.AppyLayerFill(fills);
            Assert.Equal(new[] { true, true, true }, new[] { polygons, hatched, points }.Select(s => s.DefaultDrawingOptions.FillVisible));

            Assert.False(map.HasHighlighting());
            // Highlighting is reported as soon as any layer has hot tracking on.
            points.HotTracking = true;
            Assert.True(map.HasHighlighting());
        }

        [Fact]
        public void LayersAreFoundByNameAndVisibility()
        {
            var map = Maps.NewMap();
            var stands = Maps.NewShapefile(ShpfileType.SHP_POLYGON);
            var roads = Maps.NewShapefile(ShpfileType.SHP_POLYLINE);
            var hidden = Maps.NewShapefile(ShpfileType.SHP_POINT);
            map.AddLayer(stands, "ВЫДЕЛА");
            int roadsHandle = map.AddLayer(roads, "Дороги");
            map.AddLayer(hidden, "Вышки", false);
            map.AddLayer(new Shape(), true);

            // Both name lookups ignore letter case.
            Assert.Same(roads, map.ShapefileByLayerName("дороги"));
            Assert.Null(map.ShapefileByLayerName("Реки"));
            Assert.Same(stands, MapExtensions.GetShapefileByLayerName(map, "Выдела"));
            Assert.Null(MapExtensions.GetShapefileByLayerName(map, "Реки"));
            Assert.Equal(roadsHandle, map.LayerHandleByShapefile(roads));
            // A shapefile that is not on the map has no handle and gives -1.
            Assert.Equal(-1, map.LayerHandleByShapefile(new Shapefile()));
            Assert.Equal(new[] { roads }, map.GetShapefiles());

            Assert.True(map.LayerVisible(roadsHandle));
            // Handle 2 is the layer added hidden.
            Assert.False(map.LayerVisible(2));
            // With dynamic visibility on, the layer shows only while the current scale and tile
            // zoom lie within its limits. A minimum scale above the current one, or a maximum zoom
            // below the current one, hides it.
            map.set_LayerDynamicVisibility(roadsHandle, true);
            map.set_LayerMaxVisibleScale(roadsHandle, 1e9);
            map.set_LayerMaxVisibleZoom(roadsHandle, 25);
            Assert.True(map.LayerVisible(roadsHandle));
            map.set_LayerMinVisibleScale(roadsHandle, map.CurrentScale + 1);
            Assert.False(map.LayerVisible(roadsHandle));
            map.set_LayerMinVisibleScale(roadsHandle, 0);
            map.set_LayerMaxVisibleZoom(roadsHandle, map.Tiles.CurrentZoom - 1);
            Assert.False(map.LayerVisible(roadsHandle));
        }

        [Fact]
        public void IconsAreClosed()
        {
            var map = Maps.NewMap();
            var sf = Maps.NewShapefile(ShpfileType.SHP_POINT);
            map.AddLayer(sf, "Вышки");
            map.AddLayer(new Shape(), true);
            sf.DefaultDrawingOptions.Picture = new MapWinGIS.Image();
            sf.DefaultDrawingOptions.Picture.CreateNew(16, 16);
            var category = sf.Categories.Add("Пожар");
            category.DrawingOptions.Picture = new MapWinGIS.Image();
            category.DrawingOptions.Picture.CreateNew(32, 32);
            sf.Categories.Add("Без значка");

            // Both the default picture and the category picture are closed, leaving 0×0 images;
            // the category without a picture causes no error.
            map.CloseAllIcons();
            Assert.Equal(0, sf.DefaultDrawingOptions.Picture.Width);
            Assert.Equal(0, category.DrawingOptions.Picture.Height);
        }

        [Fact]
        public void MapSetup()
        {
            var map = Maps.NewMap();
            map.ActiveShapes.Add(Maps.Square(0, 0, 10), 0, 0);
            PelrovioSettings.Instance.AngleFormat = 1;
            PelrovioSettings.Instance.AreaRounding = 2;

            // AngleFormat 1 comes out as minutes and AreaRounding as 2, both on the edit shape and
            // on shapes already active.
            map.SetDefaults();
            Assert.Equal(tkMapProjection.PROJECTION_GOOGLE_MERCATOR, map.Projection);
            Assert.False(map.GrabProjectionFromData);
            Assert.Equal(tkZoomBehavior.zbUseTileLevels, map.ZoomBehavior);
            Assert.True(map.ScalebarVisible);
            Assert.True(map.SendMouseDown && map.SendMouseMove && map.SendMouseUp && map.SendSelectBoxFinal);
            Assert.Equal(tkAreaDisplayMode.admHectars, map.EditShape.AreaDisplayMode);
            Assert.Equal(tkAngleFormat.afMinutes, map.EditShape.AngleFormat);
            Assert.Equal(2, map.EditShape.AreaRounding);
            Assert.Equal(tkAngleFormat.afMinutes, map.ActiveShapes[0].AngleFormat);
            Assert.False(map.ActiveShapes[0].DrawLabelsOnly);

            // Applying project settings switches existing active shapes to labels only.
            map.UpdateMapFromProjectSettings(true);
            Assert.True(map.ActiveShapes[0].DrawLabelsOnly);
            Assert.Equal(tkAreaDisplayMode.admHectars, map.ActiveShapes[0].AreaDisplayMode);

            map.SetBelarusExtents();
            Assert.True(((Extents)map.Extents).PointIsWithin(3068711, 7151240));
            Assert.False(((Extents)map.Extents).PointIsWithin(4187000, 7509000));
            // Reload undoes the two settings changed above on the shared instance.
            SettingsTests.Reload();
        }

        [Fact]
        public void Zooming()
        {
            var map = Maps.NewMap();
            var sf = Maps.NewShapefile(ShpfileType.SHP_POLYGON, Maps.Square(100, 100, 50), Maps.Square(1000, 2000, 10));
            int handle = map.AddLayer(sf, "Лесосеки");
            var other = Maps.NewShapefile(ShpfileType.SHP_POLYGON, Maps.Square(-500, 300, 100));
            int otherHandle = map.AddLayer(other, "Выдела");

            map.EditShape.SetShape(Maps.Polygon(10, 20, 30, 60, 50, 20));
            // The polygon spans 10..50 by 20..60. Margins of 5 and 10 are added to each side of x
            // and y, giving 5..55 by 10..70.
            map.ZoomToActiveShape(5, 10);
            AssertView(map, 5, 10, 55, 70);

            // Unknown handle 99 is skipped; the view becomes the union of both layers, -500..1010
            // by 100..2010, with no margin.
            map.ZoomToCombinedExtents(new List<int> { otherHandle, 99, handle });
            AssertView(map, -500, 100, 1010, 2010);
            // A list with no known handle, or an empty list, leaves the view unchanged.
            map.ZoomToCombinedExtents(new List<int> { 99 });
            map.ZoomToCombinedExtents(new List<int>());
            AssertView(map, -500, 100, 1010, 2010);

            // Shape 1 spans 1000..1010 by 2000..2010, and the view adds 500 on every side.
            map.ZoomToShape(handle, 1);
            AssertView(map, 500, 1500, 1510, 2510);

            // The temporary layer gets the next handle, 2, and holds the box from (1, 2) to (3,
            // 4), whose area is 2 × 2 = 4.
            int temp = map.CreateTempShapefile(Maps.Box(1, 2, 3, 4));
            var tempSf = map.get_Shapefile(temp);
            Assert.Equal(2, temp);
            Assert.Equal(4, tempSf.Shape[0].Area, 9);
            Assert.Equal(0xE6D8ADu, tempSf.DefaultDrawingOptions.FillColor);
        }

        [Fact]
        public void ShapesArePickedByClick()
        {
            var map = Maps.NewMap();
            var polygons = Maps.NewShapefile(ShpfileType.SHP_POLYGON, Maps.Square(0, 0, 500), Maps.Square(100, 100, 50));
            var lines = Maps.NewShapefile(ShpfileType.SHP_POLYLINE, Maps.Line(0, 300, 1000, 300));
            var points = Maps.NewShapefile(ShpfileType.SHP_POINT, Maps.Point(700, 700), Maps.Point(900, 900));
            map.AddLayer(polygons, "Выдела");
            map.AddLayer(lines, "Дороги");
            map.AddLayer(points, "Вышки");

            // The small square was added after the large one, and a click inside it returns only
            // the small square, index 1.
            Assert.Equal(new[] { 1 }, map.SelectShapes(polygons, 120, 120));
            Assert.Equal(new[] { 0 }, map.SelectShapes(polygons, 300, 300));
            // Lines and points are hit within a few units: 3 units off the line, or (5, 4) from
            // the point, counts as a hit, while 20 units does not.
            Assert.Equal(new[] { 0 }, map.SelectShapes(lines, 500, 303));
            Assert.Empty(map.SelectShapes(lines, 500, 320));
            Assert.Equal(new[] { 0 }, map.SelectShapes(points, 705, 704));
            Assert.Empty(map.SelectShapes(points, 720, 700));

            // The small square comes first here, so the big one is no hit inside it.
            var nested = Maps.NewShapefile(ShpfileType.SHP_POLYGON, Maps.Square(100, 100, 50), Maps.Square(0, 0, 500));
            Assert.Equal(new[] { 0, 1 }, map.SelectShapes(nested, 120, 120));
        }

        [Fact]
        public void PickingAcrossLayers()
        {
            var map = Maps.NewMap();
            var stands = Maps.NewShapefile(ShpfileType.SHP_POLYGON, Maps.Square(100, 100, 50), Maps.Square(0, 0, 500));
            stands.AddIntegerField("KV");
            stands.AddIntegerField("GIR");
            int standsHandle = map.AddLayer(stands, "Выдела");
            var plain = Maps.NewShapefile(ShpfileType.SHP_POLYGON, Maps.Square(0, 0, 1000));
            int plainHandle = map.AddLayer(plain, "Контур");

            int handle, index;
            // Screen y grows downward: pixel (120, 880) is map point (120, 120).
            Assert.True(map.SelectShapeAcrossLayers(120, 880, true, out handle, out index));
            Assert.Equal(standsHandle, handle);
            Assert.Equal(0, index);

            // The flag picks which layer answers: true gives the stands layer, which carries KV
            // and GIR, and false gives the plain layer added after it.
            Assert.True(map.SelectShapeAcrossLayers(120, 880, false, out handle, out index));
            Assert.Equal(plainHandle, handle);

            // Pixel (700, 100) is map point (700, 900), outside every square, so the call returns
            // false with handle -1.
            Assert.False(map.SelectShapeAcrossLayers(700, 100, true, out handle, out index));
            Assert.Equal(-1, handle);
        }

        private static void AssertView(AxMap map, double xMin, double yMin, double xMax, double yMax)
        {
            // Reads the current view so the corners can be compared exactly, without tolerance.
            var ext = (Extents)map.Extents;
            Assert.Equal(new[] { xMin, yMin, xMax, yMax }, new[] { ext.xMin, ext.yMin, ext.xMax, ext.yMax });
        }

        private static uint Ole(int r, int g, int b)
        {
            // Converts RGB into the OLE colour integer that the map's colour properties hold.
            return (uint)ColorTranslator.ToOle(Color.FromArgb(r, g, b));
        }
    }
}
