/*
 * Wraps one row of the units shapefile, turning its attribute cells into typed properties. Each
 * property maps its HarvestUnitField value to a stored column name through FieldNameByType, then
 * to a column index through the base GetFieldIndex, so every column must exist under that name.
 * Dates are stored as text. GetKey builds a key from three of the numbers, and FieldTextByName
 * supplies display labels for the stored names.
 */
using Pelrovio.Core;
using Pelrovio.Core.Helpers;
using Pelrovio.Core.Model;
using System;

namespace Pelrovio.Harvest.Model
{
    public class HarvestUnit : LayerObjectBase
    {
        public HarvestUnit(MapWinGIS.Shapefile sf, int index) : base(sf, index) { }

        public int Block
        {
            get => (int)_shapefile.get_CellValue(GetFieldIndex(HarvestUnitField.Block), _index);
            set => _shapefile.EditCellValue(GetFieldIndex(HarvestUnitField.Block), _index, value);
        }

        public int Company
        {
            get => (int)_shapefile.get_CellValue(GetFieldIndex(HarvestUnitField.Company), _index);
            set => _shapefile.EditCellValue(GetFieldIndex(HarvestUnitField.Company), _index, value);
        }

        public DateTime CreationDate
        {
            // The date is written with DateTime.ToString and parsed back with TryParse, both using
            // the current culture. An empty, malformed or differently formatted cell yields
            // default(DateTime) instead of throwing.
            get => DateTime.TryParse((string)_shapefile.get_CellValue(GetFieldIndex(HarvestUnitField.CreationDate), _index), out DateTime v) ? v : default(DateTime);
            set => _shapefile.EditCellValue(GetFieldIndex(HarvestUnitField.CreationDate), _index, value.ToString());
        }

        public DateTime DateCut
        {
            get => DateTime.TryParse((string)_shapefile.get_CellValue(GetFieldIndex(HarvestUnitField.CutDate), _index), out DateTime v) ? v : default(DateTime);
            set => _shapefile.EditCellValue(GetFieldIndex(HarvestUnitField.CutDate), _index, value.ToString());
        }

        public PolygonInput InputType
        {
            get => (PolygonInput)_shapefile.get_CellValue(GetFieldIndex(HarvestUnitField.InputType), _index);
            set => _shapefile.EditCellValue(GetFieldIndex(HarvestUnitField.InputType), _index, (int)value);
        }

        public double MagnetAngle
        {
            get => (double)_shapefile.get_CellValue(GetFieldIndex(HarvestUnitField.MagnetAngle), _index);
            set => _shapefile.EditCellValue(GetFieldIndex(HarvestUnitField.MagnetAngle), _index, value);
        }

        public int SubCompany
        {
            get => (int)_shapefile.get_CellValue(GetFieldIndex(HarvestUnitField.SubCompany), _index);
            set => _shapefile.EditCellValue(GetFieldIndex(HarvestUnitField.SubCompany), _index, value);
        }

        public int UnitId
        {
            // Read directly from column 0 rather than by name, and read-only.
            get => (int)_shapefile.get_CellValue(0, _index);
        }

        public int UnitNumber
        {
            get => (int)_shapefile.get_CellValue(GetFieldIndex(HarvestUnitField.UnitNumber), _index);
            set => _shapefile.EditCellValue(GetFieldIndex(HarvestUnitField.UnitNumber), _index, value);
        }

        /// <summary>
        /// Area has a column name here but no property. Any value without a case gets an empty
        /// string.
        /// </summary>
        public static string FieldNameByType(HarvestUnitField type)
        {
            switch (type)
            {
                case HarvestUnitField.Company: return "MUK";
                case HarvestUnitField.SubCompany: return "Gir";
                case HarvestUnitField.Block: return "Kv";
                case HarvestUnitField.UnitNumber: return "NomDel";
                case HarvestUnitField.CreationDate: return "DateOtv";
                case HarvestUnitField.CutDate: return "DateVyr";
                case HarvestUnitField.MagnetAngle: return "MagnSkl";
                case HarvestUnitField.InputType: return "InputTyp";
                case HarvestUnitField.Area: return "PL";
                default: return "";
            }
        }

        /// <summary>
        /// Maps a stored column name to its display label. Unknown names, including the area
        /// column, come back unchanged, so PL stays PL.
        /// </summary>
        public static string FieldTextByName(string name)
        {
            switch (name)
            {
                case "MUK": return "Лесхоз";
                case "Gir": return "Лесничество";
                case "Kv": return "Квартал";
                case "NomDel": return "Номер лесосеки";
                case "DateOtv": return "Дата отвода";
                case "DateVyr": return "Дата вырубки";
                case "MagnSkl": return "Магнитное склонение";
                case "InputTyp": return "Режим ввода";
                default: return name;
            }
        }

        /// <summary>
        /// Hides the base string overload so the properties can pass the enum value directly.
        /// </summary>
        private int GetFieldIndex(HarvestUnitField type)
        {
            return base.GetFieldIndex(FieldNameByType(type));
        }

        /// <summary>
        /// Company is not part of the key: SubCompany 3, Block 12 and UnitNumber 5 give 3_12_5
        /// whatever the Company value.
        /// </summary>
        public override string GetKey()
        {
            return $"{SubCompany}_{Block}_{UnitNumber}";
        }
    }
}
