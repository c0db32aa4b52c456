/*
 * Holds harvest unit polygons in a shapefile and creates HarvestUnit objects bound to shape
 * indices. Adding appends a shape and yields null if that fails; removing a unit first removes its
 * bindings and exclusions, then deletes its shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelrovio.Core;
using Pelrovio.Core.Model;
using Pelrovio.Harvest.Extensions;
using Pelrovio.Harvest.Model;
using Pelrovio.Harvest.Static;
using MapWinGIS;

namespace Pelrovio.Harvest.Layers
{
	public class HarvestLayer : HarvestLayerBase<HarvestUnit>
	{
		#region Constructors -----------------------------
		public HarvestLayer(Shapefile sf, int handle) : base(sf, CustomLayerType.HarvestUnits, handle)
		{
		}
		#endregion Constructors

		#region Public Methods ---------------------------
		public HarvestUnit AddHarvestUnit(Shape shape)
		{
			int shpIndex = AddShape(shape);
			if (shpIndex == -1) { return null; }
			return new HarvestUnit(_shapefile, shpIndex);
		}
		/// <summary>
		/// Attributes are set in the initializer after the constructor has bound the unit to its
		/// new shape index.
		/// </summary>
		public HarvestUnit AddHarvestUnit(Shape shape, int company, int subCompany, int block,
			int unitNum, DateTime creationDate, double magnetAngle, PolygonInput inputType)
		{
			int shpIndex = AddShape(shape);
			if (shpIndex == -1) { return null; }
			return new HarvestUnit(_shapefile, shpIndex)
			{
				Company = company,
				SubCompany = subCompany,
				Block = block,
				UnitNumber = unitNum,
				CreationDate = creationDate,
				MagnetAngle = magnetAngle,
				InputType = inputType
			};
		}
		public void RemoveUnit(int shapeIndex)
		{
			// Bindings and exclusions are found through this unit's id, so they go before the
			// unit's shape is deleted.
			var unit = this[shapeIndex];

			// Remove bindings for this unit
			foreach (var b in unit.GetBindings()) { b.SelfRemove(); }

			// Remove exclusions for this shape
			foreach (var exclusion in unit.GetExclusions()) { exclusion.SelfRemove(); }

			// Remove the actual shape
			_shapefile.EditDeleteShape(shapeIndex);

		}
		public List<HarvestUnit> SortCustom()
		{
			// Sorting a copy leaves the layer's own order untouched.
			List<HarvestUnit> sortedUnits = this.ToList();
			sortedUnits.Sort(new HarvestUnitComparer());
			return sortedUnits;
		}
		#endregion Public Methods
	}
}
