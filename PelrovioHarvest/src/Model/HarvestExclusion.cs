/*
 * Wraps one row of the exclusions shapefile, reading and writing its attributes through column
 * names, and defines the column set an exclusion shapefile needs. The unit id, magnetic angle and
 * input type columns use the same names as the matching unit columns. CreateFields also adds the
 * binding's type and exclusion id columns by reusing HarvestBinding's constants.
 */
using Pelrovio.Core;
using Pelrovio.Core.Helpers;
using Pelrovio.Core.Model;

namespace Pelrovio.Harvest.Model
{
    public class HarvestExclusion : LayerObjectBase
    {
        internal const string FIELD_HARVEST_UNITID = "UnitId";
        internal const string FIELD_MAGNET_DEV = "MagnSkl";
        internal const string FIELD_INPUT_TYPE = "InputTyp";

        public HarvestExclusion(MapWinGIS.Shapefile sf, int index) : base(sf, index) { }

        public int ExclusionId
        {
            // The id is read from column 0, the first field, rather than by name, and it has no
            // setter.
            get => (int)_shapefile.get_CellValue(0, _index);
        }

        public int HarvestUnitId
        {
            get => (int)_shapefile.get_CellValue(GetFieldIndex(FIELD_HARVEST_UNITID), _index);
            set => _shapefile.EditCellValue(GetFieldIndex(FIELD_HARVEST_UNITID), _index, value);
        }

        public PolygonInput InputType
        {
            get => (PolygonInput)_shapefile.get_CellValue(GetFieldIndex(FIELD_INPUT_TYPE), _index);
            set => _shapefile.EditCellValue(GetFieldIndex(FIELD_INPUT_TYPE), _index, (int)value);
        }

        public double MagnetAngle
        {
            get => (double)_shapefile.get_CellValue(GetFieldIndex(FIELD_MAGNET_DEV), _index);
            set => _shapefile.EditCellValue(GetFieldIndex(FIELD_MAGNET_DEV), _index, value);
        }

        /// <summary>
        /// Adds five columns: three integer columns, one double column for the angle and one
        /// integer column for the input type.
        /// </summary>
        public static void CreateFields(MapWinGIS.Shapefile sf)
        {
            ShapefileHelper.AddIntegerField(sf, FIELD_HARVEST_UNITID);
            ShapefileHelper.AddIntegerField(sf, HarvestBinding.FIELD_BINDING_TYPE);
            ShapefileHelper.AddIntegerField(sf, HarvestBinding.FIELD_EXLUSION_ID);
            ShapefileHelper.AddDoubleField(sf, FIELD_MAGNET_DEV);
            ShapefileHelper.AddIntegerField(sf, FIELD_INPUT_TYPE);
        }

        public double GetMagnetAngle()
        {
            return MagnetAngle;
        }
    }
}
