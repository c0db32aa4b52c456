/*
 * Gives harvest layers upkeep of their attribute fields on top of the generic custom layer.
 * CreateMissingFields adds each listed field only when no field of that name exists, so repeated
 * calls add nothing twice; names come from HarvestUnit's mapping whatever T is.
 */
using Pelrovio.Core;
using Pelrovio.Core.Helpers;
using Pelrovio.Core.Model;
using Pelrovio.Harvest.Model;
using MapWinGIS;

namespace Pelrovio.Harvest.Layers
{
	public class HarvestLayerBase<T> : CustomLayer<T> where T : LayerObjectBase
	{
		protected HarvestLayerBase(Shapefile sf, CustomLayerType layerType, int handle)
			: base(sf, layerType, handle)
		{
		}

		public void CreateMissingFields()
		{
			CreateField(HarvestUnitField.Company, FieldType.INTEGER_FIELD);
			CreateField(HarvestUnitField.CreationDate, FieldType.STRING_FIELD);
			CreateField(HarvestUnitField.CutDate, FieldType.STRING_FIELD);
			CreateField(HarvestUnitField.MagnetAngle, FieldType.DOUBLE_FIELD);
			CreateField(HarvestUnitField.InputType, FieldType.INTEGER_FIELD);
		}
		/// <summary>
		/// A name not in the table gives -1, the value the field checks in HarvestUnitHelper test
		/// for.
		/// </summary>
		public int GetFieldIndex(HarvestUnitField type)
		{
			return _shapefile.Table.FieldIndexByName[HarvestUnit.FieldNameByType(type)];
		}
		#region Private Methods --------------------------
		private void CreateField(HarvestUnitField field, FieldType type)
		{
			string name = HarvestUnit.FieldNameByType(field);
			if (_shapefile.FieldByName[name] != null) { return; }
			switch (type)
			{
				case FieldType.DOUBLE_FIELD:
					ShapefileHelper.AddDoubleField(_shapefile, name);
					break;
				case FieldType.INTEGER_FIELD:
					ShapefileHelper.AddIntegerField(_shapefile, name);
					break;
				case FieldType.STRING_FIELD:
					ShapefileHelper.AddStringField(_shapefile, name);
					break;
				// A field type other than double, integer or string adds no field.
				default:
					return;
			}
		}
		#endregion Private Methods
	}
}
