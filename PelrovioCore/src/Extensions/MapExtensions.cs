/*
 * Extension methods for the MapWinGIS map control that read and change per-layer styling, look up
 * layers, zoom, convert between pixels, projected units and degrees, and hit-test shapes under a
 * click. The Save methods walk the layers and return dictionaries keyed by layer handle, which
 * AppyLayerFill, RestoreLabelColors and RestoreLineColors take back later, so the handles must
 * still belong to the same layers between the two calls. Styling changes such as SetBlackOutline,
 * ToggleFill and ToogleLabelsColor fit between a save and its restore. Hit testing runs from
 * SelectShapeAcrossLayers through LayerVisible into SelectShapes, which uses VerticalIconOffset,
 * PixelToProj and PointTolerance to turn symbol sizes in pixels into map distances.
 */
using MapWinGIS;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Pelrovio.Core.Extensions
{
    public static class MapExtensions
    {
        /// <summary>
        /// Writes back fill visibility captured by SaveLayerFill. Only layers whose handle is a key
        /// in dict are touched, and layers without a shapefile are skipped, so layers added after
        /// the save keep their current fill.
        /// </summary>
        public static void AppyLayerFill(this AxMapWinGIS.AxMap map, Dictionary<int, bool> dict)
        {
            for (int i = 0; i < map.NumLayers; i++)
            {
                var handle = map.get_LayerHandle(i);
                if (dict.ContainsKey(handle))
                {
                    var sf = map.get_Shapefile(handle);
                    if (sf != null)
                    {
                        sf.DefaultDrawingOptions.FillVisible = dict[handle];
                    }
                }
            }
        }

        /// <summary>
        /// Returns 0 for a null shape. Otherwise the shape is loaded into the map's shared
        /// EditShape as a polygon, its Area is divided by 10000 (an Area of 25000 gives 2.5), and
        /// the EditShape is cleared, so anything being edited there is lost.
        /// </summary>
        public static double CalculateGeoArea(this AxMapWinGIS.AxMap map, Shape shp)
        {
            if (shp == null)
            {
                return 0;
            }

            var editShape = map.EditShape;
            editShape.ShapeType = ShpfileType.SHP_POLYGON;
            editShape.SetShape(shp);
            editShape.FirstPolygonPointIndex = 0;
            var area = editShape.Area / 10000.0;
            map.EditShape.Clear();
            return area;
        }

        /// <summary>
        /// Builds an in-memory polygon layer (CreateNew with an empty file name) holding one
        /// rectangle made from ext. The style is set on the shapefile after AddLayer and then the
        /// map is redrawn so the new style shows; the returned handle is what callers need to
        /// remove the layer later.
        /// </summary>
        public static int CreateTempShapefile(this AxMapWinGIS.AxMap map, Extents ext)
        {
            Shapefile sf = new Shapefile();
            sf.CreateNew("", ShpfileType.SHP_POLYGON);
            var shp = Helpers.ShapefileHelper.BoundsToShape(ext);
            sf.EditAddShape(shp);
            var utils = Globals.Utils;
            var handle = map.AddLayer(sf, true);
            sf.DefaultDrawingOptions.FillColor = utils.ColorByName(tkMapColor.LightBlue);
            sf.DefaultDrawingOptions.FillTransparency = 100;
            sf.DefaultDrawingOptions.LineWidth = 2;
            sf.DefaultDrawingOptions.LineColor = utils.ColorByName(tkMapColor.Blue);
            map.Redraw();
            return handle;
        }

        /// <summary>
        /// Looks for any polygon layer (ShapefileType2D folds Z and M variants into SHP_POLYGON)
        /// with a visible fill that is not a hatch. Non-polygon layers and hatch fills never count,
        /// and the first match ends the loop.
        /// </summary>
        public static bool HasPolygonFill(this AxMapWinGIS.AxMap map)
        {
            for (int i = 0; i < map.NumLayers; i++)
            {
                var sf = map.get_Shapefile(map.get_LayerHandle(i));
                if (sf == null)
                {
                    continue;
                }

                if (Helpers.ShapefileHelper.ShapefileType2D(sf.ShapefileType) != ShpfileType.SHP_POLYGON)
                {
                    continue;
                }

                if (sf.DefaultDrawingOptions.FillVisible && sf.DefaultDrawingOptions.FillType != tkFillType.ftHatch)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the handle of the first layer whose shapefile compares equal with == to the
        /// given one, or -1 when no layer matches.
        /// </summary>
        public static int LayerHandleByShapefile(this AxMapWinGIS.AxMap map, Shapefile shapefile)
        {
            for (int i = 0; i < map.NumLayers; i++)
            {
                int handle = map.get_LayerHandle(i);
                if (map.get_Shapefile(handle) == shapefile)
                {
                    return handle;
                }
            }

            return -1;
        }

        /// <summary>
        /// Puts saved label colours back, but only where the current colour is pure black (R, G and
        /// B all 0), which is the colour SetBlackOutline writes. A label whose saved colour differs
        /// but is not black now keeps its current colour. The same dictionary instance is returned.
        /// </summary>
        public static Dictionary<int, uint> RestoreLabelColors(this AxMapWinGIS.AxMap map, Dictionary<int, uint> dict)
        {
            for (int i = 0; i < map.NumLayers; i++)
            {
                var handle = map.get_LayerHandle(i);
                if (dict.ContainsKey(handle))
                {
                    var sf = map.get_Shapefile(handle);
                    if (sf != null)
                    {
                        var aColor = Globals.UintToColor(sf.Labels.FontColor);
                        if (aColor.B == 0 && aColor.G == 0 && aColor.R == 0)
                        {
                            sf.Labels.FontColor = dict[handle];
                        }
                    }
                }
            }

            return dict;
        }

        /// <summary>
        /// Same rule as RestoreLabelColors applied to outline colours: a saved value is written
        /// only where the line colour is now exactly black.
        /// </summary>
        public static void RestoreLineColors(this AxMapWinGIS.AxMap map, Dictionary<int, uint> dict)
        {
            for (int i = 0; i < map.NumLayers; i++)
            {
                var handle = map.get_LayerHandle(i);
                if (dict.ContainsKey(handle))
                {
                    var sf = map.get_Shapefile(handle);
                    if (sf != null)
                    {
                        var aColor = Globals.UintToColor(sf.DefaultDrawingOptions.LineColor);
                        if (aColor.B == 0 && aColor.G == 0 && aColor.R == 0)
                        {
                            sf.DefaultDrawingOptions.LineColor = dict[handle];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Captures each shapefile layer's label font colour under its layer handle. Dictionary.Add
        /// throws if a handle appears twice.
        /// </summary>
        public static Dictionary<int, uint> SaveLabelColors(this AxMapWinGIS.AxMap map)
        {
            var dict = new Dictionary<int, uint>();
            for (int i = 0; i < map.NumLayers; i++)
            {
                var handle = map.get_LayerHandle(i);
                Shapefile sf = map.get_Shapefile(handle);
                if (sf != null)
                {
                    dict.Add(handle, sf.Labels.FontColor);
                }
            }

            return dict;
        }

        /// <summary>
        /// Captures FillVisible per shapefile layer for a later AppyLayerFill.
        /// </summary>
        public static Dictionary<int, bool> SaveLayerFill(this AxMapWinGIS.AxMap map)
        {
            var dict = new Dictionary<int, bool>();
            for (int i = 0; i < map.NumLayers; i++)
            {
                var handle = map.get_LayerHandle(i);
                var sf = map.get_Shapefile(handle);
                if (sf != null)
                {
                    dict.Add(handle, sf.DefaultDrawingOptions.FillVisible);
                }
            }

            return dict;
        }

        /// <summary>
        /// Captures outline colours per shapefile layer for a later RestoreLineColors.
        /// </summary>
        public static Dictionary<int, uint> SaveLineColors(this AxMapWinGIS.AxMap map)
        {
            var dict = new Dictionary<int, uint>();
            for (int i = 0; i < map.NumLayers; i++)
            {
                var handle = map.get_LayerHandle(i);
                var sf = map.get_Shapefile(handle);
                if (sf != null)
                {
                    dict.Add(handle, sf.DefaultDrawingOptions.LineColor);
                }
            }

            return dict;
        }

        /// <summary>
        /// Turns near-white outlines and label colours black. A colour counts as near-white only
        /// when every channel is above 200: (230, 230, 230) becomes black, while (255, 255, 100) is
        /// left as it is.
        /// </summary>
        public static void SetBlackOutline(this AxMapWinGIS.AxMap map)
        {
            for (int i = 0; i < map.NumLayers; i++)
            {
                int handle = map.get_LayerHandle(i);
                Shapefile sf = map.get_Shapefile(handle);
                if (sf != null)
                {
                    var aColor = Globals.UintToColor(sf.DefaultDrawingOptions.LineColor);
                    if (aColor.B > 200 && aColor.G > 200 && aColor.R > 200)
                    {
                        sf.DefaultDrawingOptions.LineColor = Globals.Utils.ColorByName(tkMapColor.Black);
                    }

                    aColor = Globals.UintToColor(sf.Labels.FontColor);
                    if (aColor.B > 200 && aColor.G > 200 && aColor.R > 200)
                    {
                        sf.Labels.FontColor = Globals.Utils.ColorByName(tkMapColor.Black);
                    }
                }
            }
        }

        /// <summary>
        /// Case-insensitive lookup by layer name that returns the first match, or null. A null
        /// layerName throws on ToLower.
        /// </summary>
        public static Shapefile ShapefileByLayerName(this AxMapWinGIS.AxMap map, string layerName)
        {
            layerName = layerName.ToLower();
            for (int i = 0; i < map.NumLayers; i++)
            {
                int handle = map.get_LayerHandle(i);
                if (map.get_LayerName(handle).ToLower() == layerName)
                {
                    return map.get_Shapefile(handle);
                }
            }

            return null;
        }

        /// <summary>
        /// Shows or hides fill on every non-point layer. The check uses the exact type, so point
        /// variants with Z or M are not skipped. Hatch fills can be switched on but never off: with
        /// state false and FillType ftHatch the condition fails and the fill stays visible.
        /// </summary>
        public static void ToggleFill(this AxMapWinGIS.AxMap map, bool state)
        {
            for (int i = 0; i < map.NumLayers; i++)
            {
                var sf = map.get_Shapefile(map.get_LayerHandle(i));
                if (sf != null && sf.ShapefileType != ShpfileType.SHP_POINT)
                {
                    if (sf.DefaultDrawingOptions.FillType != tkFillType.ftHatch || state)
                    {
                        sf.DefaultDrawingOptions.FillVisible = state;
                    }
                }
            }
        }

        /// <summary>
        /// Sets every shapefile layer's label colour to white or black, with no record of the old
        /// colours; call SaveLabelColors first if they must come back.
        /// </summary>
        public static void ToogleLabelsColor(this AxMapWinGIS.AxMap map, bool white)
        {
            var utils = new UtilsClass();
            for (int i = 0; i < map.NumLayers; i++)
            {
                var sf = map.get_Shapefile(map.get_LayerHandle(i));
                if (sf != null)
                {
                    sf.Labels.FontColor = white ? utils.ColorByName(tkMapColor.White) : utils.ColorByName(tkMapColor.Black);
                }
            }
        }

        /// <summary>
        /// Copies the angle format and area and distance rounding from the settings singleton to
        /// the EditShape and to each active shape. Active shapes also get hectare area display and
        /// the labels-only flag; the EditShape's area mode is set separately in SetDefaults.
        /// </summary>
        public static void UpdateMapFromProjectSettings(this AxMapWinGIS.AxMap map, bool labelsOnly)
        {
            map.EditShape.AngleFormat = Pelrovio.Core.Model.PelrovioSettings.Instance.GetAngleFormat();
            map.EditShape.AreaRounding = Pelrovio.Core.Model.PelrovioSettings.Instance.AreaRounding;
            map.EditShape.LengthRounding = Pelrovio.Core.Model.PelrovioSettings.Instance.DistanceRounding;

            for (int i = 0; i < map.ActiveShapes.Count; i++)
            {
                var shp = map.ActiveShapes[i];
                shp.AngleFormat = Pelrovio.Core.Model.PelrovioSettings.Instance.GetAngleFormat();
                shp.AreaRounding = Pelrovio.Core.Model.PelrovioSettings.Instance.AreaRounding;
                shp.LengthRounding = Pelrovio.Core.Model.PelrovioSettings.Instance.DistanceRounding;
                shp.AreaDisplayMode = tkAreaDisplayMode.admHectars;
                shp.DrawLabelsOnly = labelsOnly;
            }
        }

        /// <summary>
        /// Lazy iterator: layers are read when the caller enumerates, not when this is called.
        /// Hidden layers, the layer whose name matches LAYER_FOREST_UNITS ignoring case, and layers
        /// without a shapefile are skipped.
        /// </summary>
        public static IEnumerable<Shapefile> GetShapefiles(this AxMapWinGIS.AxMap map)
        {
            for (int i = 0; i < map.NumLayers; i++)
            {
                var handle = map.get_LayerHandle(i);
                if (!map.get_LayerVisible(handle))
                {
                    continue;
                }

                if (map.get_LayerName(handle).ToLower() == Constants.LAYER_FOREST_UNITS.ToLower())
                {
                    continue;
                }

                Shapefile sf = map.get_Shapefile(handle);
                if (sf == null)
                {
                    continue;
                }

                yield return sf;
            }
        }

        /// <summary>
        /// Not an extension method, so it has to be called as
        /// MapExtensions.GetShapefileByLayerName(map, name). The name is matched ignoring case and
        /// the first match is returned, or null.
        /// </summary>
        public static Shapefile GetShapefileByLayerName(AxMapWinGIS.AxMap map, string layerName)
        {
            for (int i = 0; i < map.NumLayers; i++)
            {
                int handle = map.get_LayerHandle(i);
                if (map.get_LayerName(handle).ToLower() == layerName.ToLower())
                {
                    return map.get_Shapefile(handle);
                }
            }

            return null;
        }

        /// <summary>
        /// Closes the point picture of the default drawing options and of each category on every
        /// shapefile layer. Any exception is caught and ignored, which ends the loop at that point,
        /// so later layers keep their pictures open.
        /// </summary>
        public static void CloseAllIcons(this MapWinGIS.Map map)
        {
            try
            {
                for(int i = 0; i < map.NumLayers; i++)
                {
                    var sf = map.get_Shapefile(map.get_LayerHandle(i));
                    if (sf != null)
                    {
                        if (sf.DefaultDrawingOptions.Picture != null)
                        {
                            sf.DefaultDrawingOptions.Picture.Close();
                        }

                        for (int c = 0; c < sf.Categories.Count; c++)
                        {
                            var opt = sf.Categories[c].DrawingOptions;
                            if (opt != null && opt.Picture != null)
                            {
                                opt.Picture.Close();
                            }
                        }

                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Converts a point symbol's size into a map-unit search tolerance. The picture size is
        /// used when there is one, otherwise PointSize. Two screen points are projected and the x
        /// and y spans are averaged: if 32 pixels spans 160 units each way, the result is (160 +
        /// 160) / 2 = 160. Non-point types get 0.
        /// </summary>
        private static double PointTolerance(this AxMapWinGIS.AxMap map, ShapeDrawingOptions opt, ShpfileType shpType)
        {
            if (shpType == ShpfileType.SHP_POINT)
            {
                double xLeft = 0;
                double yBottom = 0;
                double xRight = 0;
                double yTop = 0;
                MapWinGIS.Image pic = opt.Picture;
                map.PixelToProj(0, 0, ref xLeft, ref yBottom);
                map.PixelToProj(pic != null ? pic.Width : opt.PointSize, pic != null ? pic.Height : opt.PointSize, ref xRight, ref yTop);
                return (Math.Abs(xRight - xLeft) + Math.Abs(yTop - yBottom)) / 2;
            }
            return 0;
        }

        /// <summary>
        /// Half the scaled picture height in pixels, rounded by adding 0.5 before truncating. A
        /// height of 32 at scale 1.5 gives 48 / 2 + 0.5 = 24.5, so 24, and a height of 25 at scale
        /// 1 gives 13. It is 0 unless the layer draws pictures for points.
        /// </summary>
        private static int VerticalIconOffset(this AxMapWinGIS.AxMap map, ShapeDrawingOptions opt, ShpfileType shpType)
        {
            if (shpType == ShpfileType.SHP_POINT && opt.Picture != null && opt.PointType == tkPointSymbolType.ptSymbolPicture)
            {
                return (int)(opt.Picture.Height * opt.PictureScaleY / 2 + 0.5);
            }
            return 0;
        }

        /// <summary>
        /// Converts a pixel count into a vertical distance in map units by projecting screen points
        /// (0, 0) and (0, -pixel) and taking the difference in y. Because only y is measured, the
        /// result follows the vertical scale of the current view.
        /// </summary>
        public static double PixelToProj(this AxMapWinGIS.AxMap map, int pixel)
        {
            double top0 = 0;
            double left0 = 0;
            double topN = 0;
            double leftN = 0;
            map.PixelToProj(0, 0, ref left0, ref top0);
            map.PixelToProj(0, -pixel, ref leftN, ref topN);
            return Math.Abs(top0 - topN);
        }

        public static void SetBelarusExtents(this AxMapWinGIS.AxMap map)
        {
            map.KnownExtents = tkKnownExtents.keBelarus;
        }

        /// <summary>
        /// TurnOnEvents makes the control raise mouse and selection-box events, and
        /// UpdateMapFromProjectSettings(false) applies the rounding settings with labels-only
        /// turned off. Data projection is ignored and the map uses Google Mercator.
        /// </summary>
        public static void SetDefaults(this AxMapWinGIS.AxMap map)
        {
            map.AnimationOnZooming = tkCustomState.csAuto;
            map.MapResizeBehavior = tkResizeBehavior.rbModern;
            map.ScalebarUnits = tkScalebarUnits.suGoogleStyle;
            map.Projection = tkMapProjection.PROJECTION_GOOGLE_MERCATOR;
            map.GrabProjectionFromData = false;
            map.ZoomBehavior = tkZoomBehavior.zbUseTileLevels;
            map.ShowCoordinates = tkCoordinatesDisplay.cdmNone;
            map.ScalebarVisible = true;
            map.TurnOnEvents();
            map.InertiaOnPanning = tkCustomState.csFalse;
            map.ZoomBarVerbosity = tkZoomBarVerbosity.zbvNone;
            map.TrapRMouseDown = false;
            map.EditShape.AreaDisplayMode = tkAreaDisplayMode.admHectars;
            map.UpdateMapFromProjectSettings(false);
            map.Tiles.AutodetectProxy();
        }

        public static void TurnOnEvents(this AxMapWinGIS.AxMap map)
        {
            map.SendMouseDown = true;
            map.SendMouseMove = true;
            map.SendMouseUp = true;
            map.SendSelectBoxFinal = true;
        }

        /// <summary>
        /// Zooms to the bounding box of the EditShape's points grown by dx and dy. The minimums
        /// start at MaxValue and the maximums at MinValue so the first point sets all four.
        /// </summary>
        public static void ZoomToActiveShape(this AxMapWinGIS.AxMap map, double dx, double dy)
        {
            var shape = map.EditShape;
            if (shape == null)
            {
                return;
            }

            double x, xMin = double.MaxValue;
            double xMax = double.MinValue;
            double y, yMin = double.MaxValue;
            double yMax = double.MinValue;
            for (var i = 0; i < shape.NumPoints; i++)
            {
                shape.get_PointXY(i, out x, out y);
                if (x < xMin)
                {
                    xMin = x;
                }

                if (y < yMin)
                {
                    yMin = y;
                }

                if (x > xMax)
                {
                    xMax = x;
                }

                if (y > yMax)
                {
                    yMax = y;
                }
            }

            Extents ext = new ExtentsClass();
            ext.SetBounds(xMin, yMin, 0.0, xMax, yMax, 0.0);
            ext.Expand(dx, dy);

            map.Extents = ext;
        }

        /// <summary>
        /// Zooms to the union of the listed layers' extents. Handles with no shapefile are skipped.
        /// If none have one, xMin is still MaxValue and the view is left unchanged; an empty list
        /// also does nothing.
        /// </summary>
        public static void ZoomToCombinedExtents(this AxMapWinGIS.AxMap map, List<int> handles)
        {
            if (handles.Count > 0)
            {
                double xMin = double.MaxValue;
                double xMax = double.MinValue;
                double yMin = double.MaxValue;
                double yMax = double.MinValue;

                foreach (var handle in handles)
                {
                    var sf = map.get_Shapefile(handle);
                    if (sf == null)
                    {
                        continue;
                    }

                    double tmp_xMin, tmp_xMax, tmp_yMin, tmp_yMax, tmp_zMin, tmp_zMax;
                    sf.Extents.GetBounds(out tmp_xMin, out tmp_yMin, out tmp_zMin, out tmp_xMax, out tmp_yMax, out tmp_zMax);

                    if (tmp_xMin < xMin)
                    {
                        xMin = tmp_xMin;
                    }

                    if (tmp_yMin < yMin)
                    {
                        yMin = tmp_yMin;
                    }

                    if (tmp_xMax > xMax)
                    {
                        xMax = tmp_xMax;
                    }

                    if (tmp_yMax > yMax)
                    {
                        yMax = tmp_yMax;
                    }
                }

                if (xMin != double.MaxValue)
                {
                    Extents ext = new ExtentsClass();
                    ext.SetBounds(xMin, yMin, 0, xMax, yMax, 0);
                    map.Extents = ext;
                }
            }
        }

        /// <summary>
        /// Zooms to one shape's extents grown by 500 map units on each axis.
        /// </summary>
        public static void ZoomToShape(this AxMapWinGIS.AxMap map, int layerHandle, int shapeIndex)
        {
            Shapefile sf = map.get_Shapefile(layerHandle);
            if (sf != null)
            {
                Extents myExtents = sf.get_Shape(shapeIndex).Extents;
                myExtents.Expand(500.0, 500.0);
                map.Extents = myExtents;
            }
        }

        /// <summary>
        /// Shortcut with a 45 degree direction (PI / 4) and a length of 1000 projected units.
        /// </summary>
        public static double GetMercatorCorrection(this AxMapWinGIS.AxMap map, double xStart, double yStart)
        {
            return GetMercatorCorrection(map, xStart, yStart, Math.PI / 4, 1000.0);
        }

        /// <summary>
        /// Ratio of projected length to geodesic length for a segment from the start point. The
        /// angle is measured from the y axis, since x uses Sin and y uses Cos. Both ends are
        /// converted to degrees and GeodesicDistance is given latitude (y) before longitude (x).
        /// The numerator is sqrt((L sin a)^2 + (L cos a)^2), which equals length, so with length
        /// 1000 and a geodesic result of 600 the ratio is about 1.667.
        /// </summary>
        public static double GetMercatorCorrection(this AxMapWinGIS.AxMap map, double xStart, double yStart, double angle, double length = 1000.0)
        {
            double xGeodeticStart = 0, yGeodeticStart = 0, xGeodeticEnd = 0, yGeodeticEnd = 0;
            map.ProjToDegrees(xStart, yStart, ref xGeodeticStart, ref yGeodeticStart);
            map.ProjToDegrees(xStart + length * Math.Sin(angle), yStart + length * Math.Cos(angle), ref xGeodeticEnd, ref yGeodeticEnd);

            double lenKm = Globals.Utils.GeodesicDistance(yGeodeticStart, xGeodeticStart, yGeodeticEnd, xGeodeticEnd);
            double kMercator = Math.Sqrt(Math.Pow(length * Math.Sin(angle), 2) + Math.Pow(length * Math.Cos(angle), 2)) / lenKm;
            return kMercator;
        }

        /// <summary>
        /// True when any shapefile layer has hot tracking turned on.
        /// </summary>
        public static bool HasHighlighting(this AxMapWinGIS.AxMap map)
        {
            for (int i = 0; i < map.NumLayers; i++)
            {
                var sf = map.get_Shapefile(map.get_LayerHandle(i));
                if (sf == null)
                {
                    continue;
                }

                if (sf.HotTracking)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A layer counts as visible only when its own flag is set and, if dynamic visibility is
        /// on, both the current scale and the tile zoom fall inside the layer's inclusive ranges.
        /// With zoom limits 10 to 15, zoom 16 hides it even if the scale fits.
        /// </summary>
        public static bool LayerVisible(this AxMapWinGIS.AxMap map, int layerHandle)
        {
            var extVis = true;
            if (map.get_LayerDynamicVisibility(layerHandle))
            {
                extVis = map.CurrentScale >= map.get_LayerMinVisibleScale(layerHandle)
                    && map.CurrentScale <= map.get_LayerMaxVisibleScale(layerHandle)
                    && map.Tiles.CurrentZoom >= map.get_LayerMinVisibleZoom(layerHandle)
                    && map.Tiles.CurrentZoom <= map.get_LayerMaxVisibleZoom(layerHandle);
            }

            return extVis && map.get_LayerVisible(layerHandle);
        }

        /// <summary>
        /// Hit-tests the click from the highest layer position down to 0. x and y arrive in screen
        /// pixels and are overwritten with map coordinates. With checkAttributes set, layers with
        /// one field or fewer are skipped. The first layer that reports any hit ends the search, so
        /// lower layers are never checked once a higher one matches.
        /// </summary>
        public static bool SelectShapeAcrossLayers(this AxMapWinGIS.AxMap map, double x, double y, bool checkAttributes, out int layerHandle, out int shapeIndex)
        {
            layerHandle = -1;
            shapeIndex = -1;

            double screenX = x;
            double screenY = y;
            map.PixelToProj(screenX, screenY, ref x, ref y);

            for (int shapefileIndex = map.NumLayers - 1; shapefileIndex >= 0; shapefileIndex--)
            {
                int currentLayerHandle = map.get_LayerHandle(shapefileIndex);
                var extVisible = LayerVisible(map, currentLayerHandle);
                if (extVisible)
                {
                    var sf = map.get_Shapefile(currentLayerHandle);
                    if (sf != null && (!checkAttributes || sf.NumFields > 1))
                    {
                        // acrossLayers is passed as true so SelectShapes tests point symbols
                        // directly and does not pick labels.
                        var selectResult = map.SelectShapes(sf, x, y, true);
                        if (selectResult != null && selectResult.Length > 0)
                        {
                            // Now we need to get the shape which is smallest across layers for the final result
                            double minArea = double.MaxValue;
                            int minId = -1;
                            // The smallest bounding-box area is chosen among this layer's hits
                            // only, and on a tie the strict < keeps the earlier hit.
                            for (int i = 0; i < selectResult.Length; i++)
                            {
                                var area = Helpers.ShapefileHelper.ExtentsArea(sf.get_Shape(selectResult[i]).Extents);
                                if (area < minArea)
                                {
                                    minArea = area;
                                    minId = selectResult[i];
                                }
                            }

                            if (minId != -1)
                            {
                                layerHandle = currentLayerHandle;
                                shapeIndex = minId;
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the indices of the shapes under a map-coordinate point, or null when there are
        /// none. Point layers are tested either against the label of the nearest shape or against
        /// the symbol area. Lines and polygons are tested against a small box and may be narrowed
        /// to one nested shape.
        /// </summary>
        public static int[] SelectShapes(this AxMapWinGIS.AxMap map, Shapefile sf, double x, double y, bool acrossLayers = false)
        {
            object result = null;
            int[] selectResult;
            if (Helpers.ShapefileHelper.ShpfileType2D(sf) == ShpfileType.SHP_POINT)
            {
                int dy = map.VerticalIconOffset(sf.DefaultDrawingOptions, Helpers.ShapefileHelper.ShpfileType2D(sf));
                Extents bounds = new ExtentsClass();
                double dyProj = map.PixelToProj(dy);

                // try labels first
                sf.GetClosestVertex(x, y, 500.0, out int shpIndex, out int vertexIndex, out double dist);
                // The label used is the first label of the shape nearest the click within 500 map
                // units. When that label exists and acrossLayers is false, only the label box is
                // tested, so a click outside it returns null without trying the symbol.
                var label = sf.Labels.get_Label(shpIndex, 0);

                if (label != null && !acrossLayers) // if across layers - labels are not picked
                {
                    double xLeft = 0, yBottom = 0, xRight = 0, yTop = 0;
                    map.PixelToProj(label.ScreenExtents.xMin, label.ScreenExtents.yMin, ref xLeft, ref yBottom);
                    map.PixelToProj(label.ScreenExtents.xMax, label.ScreenExtents.yMax, ref xRight, ref yTop);

                    bounds.SetBounds(xLeft, yBottom, 0.0, xRight, yTop, 0.0);
                    if (bounds.PointIsWithin(x, y))
                    {
                        sf.SelectShapes(bounds, 0.0, SelectMode.INCLUSION, ref result);
                    }
                }
                else // point
                {
                    // The click is moved down by half the icon height in map units, and a
                    // zero-size box is intersected using PointTolerance as the search distance.
                    bounds.SetBounds(x, y - dyProj, 0.0, x, y - dyProj, 0.0);
                    sf.SelectShapes(bounds, map.PointTolerance(sf.DefaultDrawingOptions, Helpers.ShapefileHelper.ShpfileType2D(sf)), SelectMode.INTERSECTION, ref result);
                }
            }
            else // line/polygon
            {
                // The search box reaches 5 pixels each way. For polygons the selection distance is
                // also 5 pixels in map units, but for lines it is a fixed 10 map units whatever
                // the zoom.
                Extents extents = new ExtentsClass();
                double d = map.PixelToProj(5);
                extents.SetBounds(x - d, y - d, 0.0, x + d, y + d, 0.0);
                double selDistance = Helpers.ShapefileHelper.ShpfileType2D(sf) == ShpfileType.SHP_POLYGON ? map.PixelToProj(5) : 10;
                sf.SelectShapes(extents, selDistance, SelectMode.INTERSECTION, ref result);
                selectResult = result as int[];
                if (selectResult != null && selectResult.Length > 1)
                {
                    // Keeps the latest hit that lies within the current pick, so the innermost of
                    // nested shapes wins. With hits [4, 9] and shape 9 inside shape 4 the result
                    // is [9]; if no hit lies inside another, the full array [4, 9] is returned.
                    int smallestId = selectResult[0];
                    for (int i = 1; i < selectResult.Length; i++)
                    {
                        if (sf.get_Shape(selectResult[i]).Within(sf.get_Shape(smallestId)))
                        {
                            smallestId = selectResult[i];
                        }
                    }

                    if (smallestId != selectResult[0])
                    {
                        return new int[1] { smallestId };
                    }
                }
            }

            // The library fills result through a ref object; the as cast yields null if it holds
            // no int array.
            selectResult = result as int[];
            return selectResult;
        }
    }
}
