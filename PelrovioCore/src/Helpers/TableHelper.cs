/*
 * Field utilities on a shapefile's attribute table. GetOrCreateField returns the index of a named
 * field, adding it through ShapefileHelper.AddField when absent, and CopyFields copies one row's
 * values between shapefiles by matching field names.
 */
using System.Collections.Generic;
using MapWinGIS;

namespace Pelrovio.Core.Helpers
{
    public static class TableHelper
    {
        public static int GetOrCreateField(Shapefile sf, string fieldName, FieldType fieldType)
        {
            int index = sf.Table.FieldIndexByName[fieldName];

            if (index != -1)
            {
                return index;
            }

            bool deleted = sf.Table.EditDeleteField(index);
            if (!deleted)
            {
                // Adding returns -1 for field types other than string, integer and double.
                return ShapefileHelper.AddField(sf, fieldType, fieldName);
            }

            return -1;
        }

        /// <summary>
        /// Копирует значения полей из объекта источника в объект назначения. Поля должны совпадать по имени и типу.
        /// </summary>
        public static void CopyFields(Shapefile src, Shapefile dst, int srcShapeIndex, int dstShapeIndex)
        {
            // Values are copied only for source fields whose name exists in dst; duplicate field
            // names in dst would make Dictionary.Add throw.
            var dstFields = GetFieldDictionary(dst);

            for (int i = 0; i < src.NumFields; i++)
            {
                string fieldName = src.get_Field(i).Name;
                
                if (dstFields.TryGetValue(fieldName, out int j))
                {
                    object val = src.get_CellValue(i, srcShapeIndex);
                    dst.EditCellValue(j, dstShapeIndex, val);
                }
            }
        }

        private static Dictionary<string, int> GetFieldDictionary(Shapefile sf)
        {
            var dictionary = new Dictionary<string, int>();

            for (int i = 0; i < sf.Table.NumFields; i++)
            {
                dictionary.Add(sf.Table.get_Field(i).Name, i);
            }

            return dictionary;
        }
    }
}
