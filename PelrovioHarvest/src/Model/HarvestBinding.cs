/*
 * Wraps one row of the bindings shapefile and exposes its attribute cells as typed properties.
 * Every getter and setter looks up the column by name through GetFieldIndex on each access, so the
 * named columns must exist in the shapefile. The int casts require each cell to hold a boxed int.
 */
using Pelrovio.Core;
using Pelrovio.Core.Helpers;
using Pelrovio.Core.Model;
using Pelrovio.Harvest.Extensions;
using System;

namespace Pelrovio.Harvest.Model
{
    public class HarvestBinding : LayerObjectBase
    {
        public const string FIELD_HARVEST_UNITID = "UnitId";
        public const string FIELD_BINDING_TYPE = "Type";
        public const string FIELD_EXLUSION_ID = "ExclId";

        public HarvestBinding(MapWinGIS.Shapefile sf, int index) : base(sf, index) { }

        public HarvestUnitType BindingType
        {
            // The type is stored as its integer value and cast back to the enum on read.
            get => (HarvestUnitType)_shapefile.get_CellValue(GetFieldIndex(FIELD_BINDING_TYPE), _index);
            set => _shapefile.EditCellValue(GetFieldIndex(FIELD_BINDING_TYPE), _index, (int)value);
        }

        public int ExclusionId
        {
            get => (int)_shapefile.get_CellValue(GetFieldIndex(FIELD_EXLUSION_ID), _index);
            set => _shapefile.EditCellValue(GetFieldIndex(FIELD_EXLUSION_ID), _index, value);
        }

        public int HarvestUnitId
        {
            get => (int)_shapefile.get_CellValue(GetFieldIndex(FIELD_HARVEST_UNITID), _index);
            set => _shapefile.EditCellValue(GetFieldIndex(FIELD_HARVEST_UNITID), _index, value);
        }
    }
}
