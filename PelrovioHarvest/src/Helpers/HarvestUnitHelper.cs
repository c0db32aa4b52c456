/*
 * Works out map geometry for harvest units: the print area, the bounding box of a forest block, a
 * guessed subcompany, block and next unit number for a new unit, and the edit shapes shown when a
 * unit is opened. Block data comes from the forest-units layer found by name, while unit numbers
 * come from the shared HarvestLayers.Units collection. ShowGeometryForHarvestUnit adds shapes to
 * the map's active shapes and hands each to PopulateEditShape right after adding it.
 * ValidateProject adds missing attribute fields with default values to exclusion layers.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Pelrovio.Core.Helpers;
using Pelrovio.Harvest.Extensions;
using Pelrovio.Harvest.Static;
using Pelrovio.Utilities;
using MapWinGIS;
using Database = Pelrovio.Core.Database;
using Pelrovio.Core.Extensions;
using Pelrovio.Harvest.Model;
using AxMapWinGIS;

namespace Pelrovio.Harvest.Helpers
{
	public static class HarvestUnitHelper
	{
		#region Public Methods ---------------------------
		#region General ----------------------------------
		public static Extents CalcPrintArea(this AxMap map, HarvestUnit unit, Core.PrintArea scope)
		{
			Extents ext = unit.GetExtents();
			
			// For block scope, the block has to be included in the bounding box
			if (scope == Core.PrintArea.UnitAndBlock) {

				Extents blockExtents = GetBlockExtents(map, unit.SubCompany, unit.Block);

				if (blockExtents != null) { // If null, assume unit covers block entirely
					// A block that does not touch the unit only triggers a message and stays out
					// of the print area.
					if (!ShapefileHelper.ExtentsIntersect(blockExtents, unit.GetExtents())) {
						Core.Globals.MessageInfo("Лесосека находится за пределами квартала, заданного в атрибутах: " + unit.Block.ToString());
					} else {
						ShapefileHelper.Combine(ext, blockExtents);
					}
				}
			}

			// Make the box slightly bigger to allow for portrait print and other rounding
			ext.SetBounds(ext.xMin - 50, ext.yMin - 50, 0, ext.xMax + 50, ext.yMax + 50, 0);
			// ext has been grown by 50 map units on each side, e.g. xMin 1000 and xMax 1200 become
			// 950 and 1250, and its z range set to 0.
			return ext;
		}
		/// <summary>
		/// Returns null when the layer, its subcompany or block field is missing, when no shape
		/// matches, or when the scan throws, such as on a cell value that is not a boxed int.
		/// </summary>
		public static Extents GetBlockExtents(this AxMap map, int subCompany, int block)
		{
			var sf = map.ShapefileByLayerName(Core.Constants.LAYER_FOREST_UNITS);
			if (sf == null) { return null; }

			int subC = sf.Table.FieldIndexByName[HarvestUnit.FieldNameByType(HarvestUnitField.SubCompany)];
			int blck = sf.Table.FieldIndexByName[HarvestUnit.FieldNameByType(HarvestUnitField.Block)];

			if (subC == -1 || blck == -1) { return null; }

			Extents ext = null;

			try {
				for (int i = 0; i < sf.NumShapes; i++) {
					if ((int)sf.CellValue[subC, i] == subCompany && (int)sf.CellValue[blck, i] == block) {
						if (ext == null) {
							// The first match seeds ext; later matches are merged into it.
							ext = sf.Shape[i].Extents;
						} else {
							ShapefileHelper.Combine(ext, sf.Shape[i].Extents);
						}
					}
				}
				return ext;
			} catch {
			}
			return null;
		}

		/// <summary>
		/// Returns false only when the stand fields are missing or an exception is thrown; if no
		/// stand intersects the shape, it still returns true with subcompany 1 and block 1.
		/// </summary>
		public static bool GuessBlockId(this AxMap map, Shape shape, out int subCompany, out int block, out int unitNumber)
		{
			unitNumber = -1;
			subCompany = -1;
			block = -1;
			try {
				var sf = map.ShapefileByLayerName(Core.Constants.LAYER_FOREST_UNITS);
				if (sf != null) {
					int subC = sf.Table.FieldIndexByName[Database.StandField.FieldNameByType(Database.StandFieldType.SubCompany)];
					int blck = sf.Table.FieldIndexByName[Database.StandField.FieldNameByType(Database.StandFieldType.Block)];

					if (subC == -1 || blck == -1) { return false; }

					object resultIndices = null;
					// SelectShapes finds candidates by bounding box; Intersects drops those whose
					// geometry does not touch, and the stand with the largest own area wins, not
					// the largest overlap: touching stands of area 4 and 9 give the block of the
					// area-9 stand.
					if (sf.SelectShapes(shape.Extents, 0.0, SelectMode.INTERSECTION, ref resultIndices)) {
						var intersection = resultIndices as int[];
						if (intersection != null && intersection.Length > 0) {
							double maxArea = double.MinValue;
							foreach (var i in intersection) {
								var sh = sf.Shape[i];
								if (sh == null || !shape.Intersects(sh)) { continue; }
								var area = sh.Area;
								if (area <= maxArea) { continue; }
								maxArea = area;
								block = (int)sf.CellValue[blck, i];
								subCompany = (int)sf.CellValue[subC, i];
							}
						}
					}
				}
				// Out parameters cannot be captured by a lambda, so their values are copied to
				// locals first.
				int sc = subCompany;
				int bl = block;
				if (block != -1) {
					var maxUnits = HarvestLayers.Units.Where(u => u.SubCompany == sc && u.Block == bl).ToList();
					// The new number is one past the highest in the block: existing 1, 2 and 5
					// give 6.
					unitNumber = maxUnits.Any() == false ? 1 : maxUnits.Max(u => u.UnitNumber) + 1;
					return true;
				}
				subCompany = 1;
				block = 1;
				// This fallback counts block-1 units of any subcompany.
				var units = HarvestLayers.Units.Where(u => u.Block == 1).Select(u => u.UnitNumber).ToList();
				unitNumber = units.Any() == false ? 1 : units.Max() + 1;
				return true;
			} catch (Exception) { }
			return false;
		}
		/// <summary>
		/// Takes subcompany and block from the selected shape of sf instead of by intersection;
		/// with several selected, the one with the highest index is used.
		/// </summary>
		public static bool GuessBlockIdForManager(this AxMap map, Shapefile sf, out int subCompany, out int block, out int unitNumber)
		{
			unitNumber = -1;
			subCompany = -1;
			block = -1;
			int i = -1;
			try {
				for (int u = 0; u < sf.NumShapes; ++u)
					if (sf.get_ShapeSelected(u) == true) {
						i = u;
					}
				if (sf != null) {
					int subC = sf.Table.FieldIndexByName[Database.StandField.FieldNameByType(Database.StandFieldType.SubCompany)];
					int blck = sf.Table.FieldIndexByName[Database.StandField.FieldNameByType(Database.StandFieldType.Block)];

					if (subC == -1 || blck == -1) { return false; }

					block = (int)sf.CellValue[blck, i];
					subCompany = (int)sf.CellValue[subC, i];

				}
				int sc = subCompany;
				int bl = block;
				if (block != -1) {
					var hu = HarvestLayers.Units.Where(u => u.SubCompany == sc && u.Block == bl).ToList();
					int unitNumb = 1;
					if (hu.Any()) {
						// Picks the lowest free number rather than max plus one: existing 1, 2 and
						// 4 give 3, where GuessBlockId would give 5.
						while (hu.Find(u => u.UnitNumber == unitNumb) != null) {
							unitNumb++;
						}
					}
					unitNumber = unitNumb;
					return true;
				}
				subCompany = 1;
				block = 1;
				unitNumber = HarvestLayers.Units.Where(u => u.Block == 1).Select(u => u.UnitNumber).Max() + 1;
				return true;
			} catch (Exception) { }
			return false;
		}

		/// <summary>
		/// Loads the unit or the given exclusion into editShape and returns whichever was loaded;
		/// in both cases the magnetic correction and input type come from the unit.
		/// </summary>
		public static object PopulateEditShape(this HarvestUnit unit, HarvestExclusion exc, EditShape editShape)
		{
			object returnValue = null;
			HarvestBinding binding = null;
			if (exc != null) {
				returnValue = exc;
				binding = exc.GetBinding();
				editShape.UpdateMagnetCorrection(unit.MagnetAngle, unit.InputType);
			} else {
				returnValue = unit;
				binding = unit.GetBinding();
				editShape.UpdateMagnetCorrection(unit.MagnetAngle, unit.InputType);
			}
			
			Shapefile shp = exc != null ? exc.Shapefile : unit.Shapefile;
			int index = exc != null ? exc.ShapeIndex : unit.ShapeIndex;

			// Create a shape from binding, if it exists
			
			Shape s = null;
			Shape shape = shp.Shape[index];
			int selInd = -1;
			// With a binding, the edit shape is the binding line followed by the polygon's points
			// from index 1 on: a 3-point binding and a 5-point polygon give 7 points, with index
			// 2, the last binding point, marked as the polygon's first point.
			if (binding != null && binding.Shape.ShapeType != MapWinGIS.ShpfileType.SHP_NULLSHAPE) {
				s = binding.Shape.Clone();
				for (int l = 1; l < shape.NumPoints; l++) {
					double x = 0, y = 0;
					shape.get_XY(l, ref x, ref y);
					s.AddPoint(x, y);
				}
				selInd = binding.Shape.NumPoints - 1;  // display point marks for new point
				// selInd is -1 only when the binding shape has no points.
				if (selInd == -1) selInd = 0; // Just a precaution
			} else {
				// no binding
				s = shape.Clone();
				selInd = 0;  // display point marks for first point
			}
			editShape.SetShape(s);

			editShape.FirstPolygonPointIndex = selInd;
			editShape.MixedLinePolyMode = true;
			editShape.CreationMode = false;

			return returnValue;
		}
		public static void ShowGeometryForHarvestUnit(this AxMap axMap1, HarvestUnit unit, bool exclusions, bool labelsOnly)
		{
			axMap1.ActiveShapes.Clear();

			int hLayerH = axMap1.LayerHandleByShapefile(unit.Shapefile);
			axMap1.ActiveShapes.Add(unit.Shape, hLayerH, unit.ShapeIndex);
			// The new EditShape is read from the end of ActiveShapes, so this must follow its Add
			// directly.
			EditShape editShape = axMap1.ActiveShapes[axMap1.ActiveShapes.Count - 1];
			PopulateEditShape(unit, null, editShape);
			if (exclusions) {
				var exs = unit.GetExclusions();
				foreach (HarvestExclusion e in exs) {
					int hLayerE = axMap1.LayerHandleByShapefile(e.Shapefile);
					axMap1.ActiveShapes.Add(e.Shape, hLayerE, e.ShapeIndex);
					EditShape editShape2 = axMap1.ActiveShapes[axMap1.ActiveShapes.Count - 1];
					PopulateEditShape(unit, e, editShape2);
				}

			}
			axMap1.UpdateMapFromProjectSettings(labelsOnly);
		}

		/// <summary>
		/// Every layer whose name matches the exclusion layer name, ignoring case, gets a missing
		/// deviation field filled with 0.0 and a missing input type field filled with 1;
		/// stateChanged tells whether anything was added, and the result is always true.
		/// </summary>
		public static bool ValidateProject(this AxMap map, out bool stateChanged)
		{
			stateChanged = false;
			for (int i = 0; i < map.NumLayers; ++i) {
				int h = map.get_LayerHandle(i);
				if (map.get_LayerName(h).ToLower() == Core.Constants.LAYER_HARVEST_EXCLUSION.ToLower()) {
					Shapefile sf = map.get_Shapefile(h);
					if (sf == null) { continue; }
					if (sf.FieldByName[HarvestExclusion.FIELD_MAGNET_DEV] == null) {
						int fieldInd = ShapefileHelper.AddDoubleField(sf, HarvestExclusion.FIELD_MAGNET_DEV);
						for (int j = 0; j < sf.NumShapes; ++j) {
							sf.EditCellValue(fieldInd, j, 0.0);
						}
						stateChanged = true;
					}
					if (sf.FieldByName[HarvestExclusion.FIELD_INPUT_TYPE] == null) {
						int fieldInd = ShapefileHelper.AddIntegerField(sf, HarvestExclusion.FIELD_INPUT_TYPE);
						for (int j = 0; j < sf.NumShapes; ++j) {
							sf.EditCellValue(fieldInd, j, 1);
						}
						stateChanged = true;
					}
				}
			}
			return true;
		}
		#endregion General
		#endregion Public Methods
	}
}
