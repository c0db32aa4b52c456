/*
 * Extension methods over MapWinGIS shapefiles, shapes and extents: adding typed fields, turning
 * extents and polylines into polygons, merging and comparing extents, choosing label placement and
 * selection colours, controlling shape visibility and selection, and deleting a shapefile's files.
 * ShapefileType2D collapses Z, M and multipoint types into three basic kinds that the label and
 * conversion helpers switch on. SaveCategoriesMapToDbf and RestoreCategoriesFromDbf form a pair
 * that stores each shape's category index in the __ct__ column and reads it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelrovio.Core.Extensions;
using MapWinGIS;
using Pelrovio.Utilities;

namespace Pelrovio.Core.Helpers
{
    public static class ShapefileHelper
    {
        /// <summary>
        /// Name of the integer column that holds category indices; shared by the save and restore
        /// methods.
        /// </summary>
        public const string CATEGORIES_FIELD = "__ct__";

        public static int AddDoubleField(this Shapefile sf, string name)
        {
            // EditAddField takes precision then width, so doubles get 10 decimals in 16
            // characters, integers 10 digits and strings 50 characters.
            return sf.EditAddField(name, FieldType.DOUBLE_FIELD, 10, 16);
        }

        public static int AddIntegerField(this Shapefile sf, string name)
        {
            return sf.EditAddField(name, FieldType.INTEGER_FIELD, 0, 10);
        }

        public static int AddStringField(this Shapefile sf, string name)
        {
            return sf.EditAddField(name, FieldType.STRING_FIELD, 0, 50);
        }

        /// <summary>
        /// Dispatches to the typed helpers above and returns -1 for any other field type, the same
        /// value callers such as CalculateArea check for failure.
        /// </summary>
        public static int AddField(this Shapefile sf, FieldType fieldType, string fieldName)
        {
            switch (fieldType)
            {
                case FieldType.STRING_FIELD:
                    return sf.AddStringField(fieldName);
                case FieldType.INTEGER_FIELD:
                    return sf.AddIntegerField(fieldName);
                case FieldType.DOUBLE_FIELD:
                    return sf.AddDoubleField(fieldName);
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Преобразует расширение в полигон
        /// </summary>
        public static Shape BoundsToShape(this Extents ext)
        {
            // Builds a ring from the lower-left corner up the left edge and across the top,
            // repeating the first point to close it; Z values of the extents are ignored.
            var shp = new Shape();
            shp.Create(ShpfileType.SHP_POLYGON);
            shp.AddPoint(ext.xMin, ext.yMin);
            shp.AddPoint(ext.xMin, ext.yMax);
            shp.AddPoint(ext.xMax, ext.yMax);
            shp.AddPoint(ext.xMax, ext.yMin);
            shp.AddPoint(ext.xMin, ext.yMin);

            return shp;
        }

        /// <summary>
        /// Объединяет границы полученного экстэнта с текующим
        /// </summary>
        public static void Combine(this Extents extents, Extents other)
        {
            double minX, minY, minZ, maxX, maxY, maxZ;
            extents.GetBounds(out minX, out minY, out minZ, out maxX, out maxY, out maxZ);

            double minX2, minY2, minZ2, maxX2, maxY2, maxZ2;
            other.GetBounds(out minX2, out minY2, out minZ2, out maxX2, out maxY2, out maxZ2);

            // Only X and Y are merged; the receiver keeps its own Z bounds, and the result is
            // written back into extents.
            minX = Math.Min(minX2, minX);
            maxX = Math.Max(maxX2, maxX);

            minY = Math.Min(minY2, minY);
            maxY = Math.Max(maxY2, maxY);

            extents.SetBounds(minX, minY, minZ, maxX, maxY, maxZ);
        }

        /// <summary>
        /// Возвращает площадь указанного экстента
        /// </summary>
        public static double ExtentsArea(this Extents box)
        {
            return (box.xMax - box.xMin) * (box.yMax - box.yMin);
        }

        public static bool ExtentsIntersect(this Extents box, Extents box2)
        {
            // Boxes that only touch count as intersecting, since every comparison is strict.
            return !(box.xMax < box2.xMin || box.xMin > box2.xMax || box.yMin > box2.yMax || box.yMax < box2.yMin);
        }

        public static tkLabelPositioning LabelPositioning(this Shapefile sf)
        {
            // Points and multipoints are labelled at the centre, lines along their longest segment
            // and polygons at the centroid; any other type falls back to the centre.
            switch (sf.ShpfileType2D())
            {
                case ShpfileType.SHP_POINT:
                    return tkLabelPositioning.lpCenter;
                case ShpfileType.SHP_POLYLINE:
                    return tkLabelPositioning.lpLongestSegement;
                case ShpfileType.SHP_POLYGON:
                    return tkLabelPositioning.lpCentroid;
                default:
                    return tkLabelPositioning.lpCenter;
            }
        }

        public static Shape LineToPolygon(this Shape shp)
        {
            // Returns null for null input or non-line shapes. Points are copied in order, and the
            // first point is appended when the ends differ by more than Util.FLOAT_TOLERANCE in X
            // or Y, so the ring ends where it starts.
            if (shp == null || ShapefileType2D(shp.ShapeType) != ShpfileType.SHP_POLYLINE)
            {
                return null;
            }

            Shape result = new Shape();
            result.Create(ShpfileType.SHP_POLYGON);
            for (int i = 0; i < shp.NumPoints; i++)
            {
                Point p = shp.get_Point(i);
                result.AddPoint(p.x, p.y);
            }

            if (Math.Abs(result.get_Point(0).x - result.get_Point(result.NumPoints-1).x) > Util.FLOAT_TOLERANCE
                || Math.Abs(result.get_Point(0).y - result.get_Point(result.NumPoints - 1).y) > Util.FLOAT_TOLERANCE)
            {
                var p = result.get_Point(0);
                result.AddPoint(p.x, p.y);
            }

            return result;
        }

        /// <summary>
        /// Восстанавливает информацию о категориях объектов из специального поля в dbf
        /// </summary>
        public static void RestoreCategoriesFromDbf(this Shapefile sf)
        {
            // Any exception, for example from a cell that does not unbox to int, is swallowed and
            // the method returns quietly.
            try
            {
                int index = sf.Table.FieldIndexByName[CATEGORIES_FIELD];
                
                if (index != -1)
                {
                    for (int i = 0; i < sf.NumShapes; i++)
                    {
                        // Each cell's stored number becomes that shape's category index.
                        int val = (int)sf.get_CellValue(index, i);
                        sf.set_ShapeCategory(i, val);
                    }
                }
                
                // The helper column is then deleted from the table.
                sf.EditDeleteField(index);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Информацию о категориях сохраняет вспомогательный столбец таблицы 
        /// </summary>
        public static void SaveCategoriesMapToDbf(this Shapefile sf)
        {
            // Nothing is written when the shapefile has no categories; otherwise the __ct__ column
            // is reused or added as a 6-digit integer field and filled with each shape's category
            // index.
            if (sf.Categories.Count > 0)
            {
                int index = sf.Table.FieldIndexByName[CATEGORIES_FIELD];
                if (index == -1)
                {
                    index = sf.EditAddField(CATEGORIES_FIELD, FieldType.INTEGER_FIELD, 0, 6);
                }

                if (index != -1)
                {
                    for (int i = 0; i < sf.NumShapes; i++)
                    {
                        int val = sf.get_ShapeCategory(i);
                        sf.EditCellValue(index, i, val);
                    }
                }
            }
        }

        public static void SetSelectionColors(this Shapefile sf)
        {
            // Only the exact SHP_POINT type keeps its default selection look; others get a yellow
            // selection colour at transparency 200.
            if (sf.ShapefileType != ShpfileType.SHP_POINT)
            {
                Utils utils = new Utils();
                sf.SelectionAppearance = tkSelectionAppearance.saSelectionColor;
                sf.SelectionColor = utils.ColorByName(tkMapColor.Yellow);
                sf.SelectionTransparency = 200;
            }
        }

        public static ShpfileType ShapefileType2D(ShpfileType shpType)
        {
            // Multipoint types are grouped with points; anything not listed, such as the null
            // shape type, gives SHP_NULLSHAPE.
            switch (shpType)
            {
                case ShpfileType.SHP_POLYGON:
                case ShpfileType.SHP_POLYGONZ:
                case ShpfileType.SHP_POLYGONM:
                    return ShpfileType.SHP_POLYGON;
                case ShpfileType.SHP_POLYLINE:
                case ShpfileType.SHP_POLYLINEZ:
                case ShpfileType.SHP_POLYLINEM:
                    return ShpfileType.SHP_POLYLINE;
                case ShpfileType.SHP_POINT:
                case ShpfileType.SHP_POINTZ:
                case ShpfileType.SHP_POINTM:
                case ShpfileType.SHP_MULTIPOINT:
                case ShpfileType.SHP_MULTIPOINTZ:
                case ShpfileType.SHP_MULTIPOINTM:
                    return ShpfileType.SHP_POINT;
                default:
                    return ShpfileType.SHP_NULLSHAPE;
            }
        }

        public static void ShowAllShapes(this Shapefile sf)
        {
            for (int i = 0; i < sf.NumShapes; i++)
            {
                sf.set_ShapeVisible(i, true);
            }
        }

        public static void ShowShapes(this Shapefile sf, List<int> indices)
        {
            // The dictionary gives quick lookups while every shape is visited; duplicate indices
            // make ToDictionary throw. Shapes not listed are hidden.
            var set = indices.ToDictionary(item => item);
            for (int i = 0; i < sf.NumShapes; i++)
            {
                sf.set_ShapeVisible(i, set.ContainsKey(i));
            }
        }

        public static ShpfileType ShpfileType2D(this Shapefile sf)
        {
            return ShapefileType2D(sf.ShapefileType);
        }

        public static bool DeleteShapefile(string filename)
        {
            // Deletes the four usual parts of the shapefile next to filename. Each failure shows a
            // warning and sets the result to false, but the remaining files are still tried;
            // absent files are skipped.
            string[] exts = { ".dbf", ".prj", ".shp", ".shx" };
            bool result = true;
            string noext = PathHelper.GetPathWithoutExtension(filename);
            foreach (string ext in exts)
            {
                try
                {
                    string f = noext + ext;
                    if (System.IO.File.Exists(f))
                    {
                        System.IO.File.Delete(f);
                    }
                }
                catch (Exception e)
                {
                    Globals.MessageWarn("Не удалось удалить файл: " + filename + Environment.NewLine + e.Message);
                    result = false;
                }
            }

            return result;
        }

        public static bool SelectShapesAndHighlight(this Shapefile sf, Extents bounds)
        {
            // The previous selection is cleared first, so only shapes meeting bounds stay
            // selected; tolerance 0 with INTERSECTION mode picks any shape whose geometry touches
            // the box.
            sf.SelectNone();
            object results = null;
            if (sf.SelectShapes(bounds, 0, SelectMode.INTERSECTION, ref results))
            {
                int[] shpArray = results as int[];

                if (shpArray != null)
                {
                    foreach (int shp in shpArray)
                    {
                        sf.set_ShapeSelected(shp, true);
                    }
                }

                // Returns true whenever SelectShapes reports success, even if results was not an
                // int array.
                return true;
            }

            return false;
        }
    }
}
