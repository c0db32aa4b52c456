/*
 * Formats angles, areas and distances with the angle format and rounding taken from the global
 * project settings, and follows the links between harvest units, exclusions and bindings. Each
 * lookup scans the shared HarvestLayers collections by UnitId, HarvestUnitId or ExclusionId and
 * returns the first match or null. GetExtents builds on these queries to give a unit's full
 * bounding box.
 */
using System.Collections.Generic;
using System.Linq;
using MapWinGIS;
using Pelrovio.Core;
using Pelrovio.Core.Extensions;
using Pelrovio.Core.Helpers;
using Pelrovio.Core.Model;
using Pelrovio.Harvest.Model;
using Pelrovio.Harvest.Static;
using Pelrovio.Utilities;

namespace Pelrovio.Harvest.Extensions
{
	public static class HarvestExt
	{
		#region Shared Methods ---------------------------
		public static string FormatAngle(double angle)
		{
			return DegreeHelper.FormatAngle(PelrovioSettings.Instance.GetAngleFormat(), angle);
		}
		public static string FormatAngleWithLeadingPlus(double angle)
		{
			var str = DegreeHelper.FormatAngle(PelrovioSettings.Instance.GetAngleFormat(), angle);
			// Only strictly positive angles get the plus; zero and negative values are returned as
			// the formatter gives them.
			if (angle > 0) { str = "+" + str; }
			return str;
		}
		public static string FormatArea(double area)
		{
			return Util.FormatDouble(area, PelrovioSettings.Instance.AreaRounding);
		}
		public static string FormatDistance(double dist)
		{
			return Util.FormatDouble(dist, PelrovioSettings.Instance.DistanceRounding);
		}
		public static string FormatMagnetDeviation(double angle)
		{
			// An exact zero is shown as a fixed not-set label, so a zero deviation looks the same
			// as a missing one; ValidateProject fills newly added deviation fields with 0.0.
			if (angle == 0) { return "0 / не задано"; }
			return FormatAngleWithLeadingPlus(angle);
		}
		public static HarvestBinding GetBinding(this HarvestUnit unit)
		{
			// Only bindings of type Units match, so the unit's own binding is found even when
			// exclusion bindings share its HarvestUnitId.
			return HarvestLayers.Bindings.FirstOrDefault(b => b.HarvestUnitId == unit.UnitId
				&& b.BindingType == HarvestUnitType.Units);
		}
		public static HarvestBinding GetBinding(this HarvestExclusion exclusion)
		{
			return HarvestLayers.Bindings.FirstOrDefault(b => b.ExclusionId == exclusion.ExclusionId);
		}

		public static IEnumerable<HarvestBinding> GetBindings(this HarvestUnit unit)
		{
			// Bindings of every type are returned, highest ShapeIndex first; RemoveUnit deletes
			// them in this order.
			return from b in HarvestLayers.Bindings
				   where b.HarvestUnitId == unit.UnitId
				   orderby b.ShapeIndex descending
				   select b;
		}
		public static IEnumerable<HarvestExclusion> GetExclusions(this HarvestUnit unit)
		{
			return from b in HarvestLayers.Exclusions
				   where b.HarvestUnitId == unit.UnitId
				   orderby b.ShapeIndex descending
				   select b;
		}
		public static Extents GetExtents(this HarvestUnit unit)
		{
			Extents ext = unit.Shape.Extents;
			// Combine is called for its effect on ext and its result is not used; null shapes are
			// skipped for bindings, but exclusions below are filtered only for null.
			foreach (Shape bindingShape in unit.GetBindings().Select(b => b.Shape).Where(b => b != null).ToList().Where(b => b.ShapeType != ShpfileType.SHP_NULLSHAPE)) {
				ShapefileHelper.Combine(ext, bindingShape.Extents);
			}
			foreach (Shape exclusionShape in unit.GetExclusions().Select(b => b.Shape).Where(b => b != null)) {
				ShapefileHelper.Combine(ext, exclusionShape.Extents);
			}
			return ext;
		}
		public static HarvestExclusion GetParentExclusion(this HarvestBinding b)
		{
			return HarvestLayers.Exclusions.FirstOrDefault(unit => unit.ExclusionId == b.ExclusionId);
		}
		public static HarvestUnit GetParentUnit(this HarvestBinding b)
		{
			return HarvestLayers.Units.FirstOrDefault(unit => unit.UnitId == b.HarvestUnitId);
		}
		public static HarvestUnit GetUnit(this HarvestExclusion exclusion)
		{
			return HarvestLayers.Units.FirstOrDefault(u => u.UnitId == exclusion.HarvestUnitId);
		}
		#endregion Shared Methods
	}
}
