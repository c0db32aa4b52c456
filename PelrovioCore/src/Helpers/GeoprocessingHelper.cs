/*
 * Writes each shape's area, as computed by the map's CalculateGeoArea, into a double field found
 * or created by TableHelper.GetOrCreateField; returns false only when that field cannot be
 * obtained.
 */
using MapWinGIS;
using Pelrovio.Core.Extensions;

namespace Pelrovio.Core.Helpers
{
    public static class GeoprocessingHelper
    {
        public static bool CalculateArea(AxMapWinGIS.AxMap map, Shapefile sf, string fieldName)
        {
            int index = TableHelper.GetOrCreateField(sf, fieldName, FieldType.DOUBLE_FIELD);
            if (index == -1)
            {
                return false;
            }

            // Вычисляем площадь каждого объекта в слое
            for (int i = 0; i < sf.NumShapes; i++)
            {
                double area = map.CalculateGeoArea(sf.Shape[i]);
                sf.Table.EditCellValue(index, i, area);
            }

            return true;
        }
    }
}
