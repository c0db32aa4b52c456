/*
 * Exercises the harvest layers (cutting units, their tie lines and excluded patches) on one map
 * that the constructor rebuilds for every test, because xUnit creates a new class instance per
 * test. The class implements IHarvestLayers and passes itself to HarvestLayers.Init, so code
 * reached through that static entry works on the three layers held here. Each fact reads or
 * changes these layers through the unit, exclusion and binding objects or the map extensions. It
 * then checks the resulting shapefile cells, visibility flags, extents and edit-shape points. A
 * survey-sheet template read from the build output is checked as well.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using AxMapWinGIS;
using MapWinGIS;
using Pelrovio.Core;
using Pelrovio.Core.Helpers;
using Pelrovio.Harvest.Extensions;
using Pelrovio.Harvest.Helpers;
using Pelrovio.Harvest.Interfaces;
using Pelrovio.Harvest.Layers;
using Pelrovio.Harvest.Model;
using Pelrovio.Harvest.Static;
using Xunit;

namespace Pelrovio.Tests
{
    public class HarvestTests : IHarvestLayers
    {
        /// <summary>
        /// Base corner for all geometry here; every other coordinate is an offset from it, so the
        /// worked extents below read as X0 + n.
        /// </summary>
        private const double X0 = 3061286, Y0 = 7170156;
        /// <summary>
        /// The view spans from 1000 units below the base corner to 9000 above it, which takes in
        /// every shape placed here.
        /// </summary>
        private readonly AxMap _map = Maps.NewMap(X0 - 1000, Y0 - 1000, X0 + 9000, Y0 + 9000);
        private readonly Shapefile _stands;
        /// <summary>
        /// _unit is unit 101, number 1, with a tie line and one patch; _secondUnit is unit 102,
        /// number 4, with neither.
        /// </summary>
        private readonly HarvestUnit _unit;
        private readonly HarvestUnit _secondUnit;
        private readonly HarvestExclusion _exclusion;

        /// <summary>
        /// The layers as a project holds them: stands with their block, one unit with a tie line
        /// and an excluded patch with its own tie line, and a second unit of the same block.
        /// </summary>
        public HarvestTests()
        {
            // Settings are reloaded first, so values another test left on the shared settings
            // instance do not carry into this one.
            SettingsTests.Reload();
            // Maps.Square(x, y, s) spans x..x+s and y..y+s, as GetBlockExtents later shows: stand
            // 0 covers X0..X0+2000, and stand 1 lies apart at X0+5000..X0+6000.
            _stands = Maps.NewShapefile(ShpfileType.SHP_POLYGON, Maps.Square(X0, Y0, 2000), Maps.Square(X0 + 5000, Y0, 1000));
            _stands.AddIntegerField("GIR");
            _stands.AddIntegerField("KV");
            // Writes GIR into field 0 and KV into field 1 for each stand. i = 0..3 gives (field 0,
            // stand 0) = 3, (1, 0) = 12, (0, 1) = 3 and (1, 1) = 13, so stand 0 is block 3/12 and
            // stand 1 is 3/13. ToList forces the lazy Select; without it no cell would be written.
            new[] { 3, 12, 3, 13 }.Select((v, i) => _stands.EditCellValue(i % 2, i / 2, v)).ToList();
            _map.AddLayer(_stands, Constants.LAYER_FOREST_UNITS);

            var units = Maps.NewShapefile(ShpfileType.SHP_POLYGON);
            units.AddIntegerField(Constants.DEFAULT_FIELD);
            units.AddIntegerField("Gir");
            units.AddIntegerField("Kv");
            units.AddIntegerField("NomDel");
            HarvestUnits = new HarvestLayer(units, _map.AddLayer(units, Constants.LAYER_HARVEST_UNITS));
            // Adds the unit fields still missing beyond the four created above; the first test
            // counts nine fields afterwards.
            HarvestUnits.CreateMissingFields();

            var bindings = Maps.NewShapefile(ShpfileType.SHP_POLYLINE);
            // Tie lines get the same extra fields as the patch layer, both created by
            // HarvestExclusion.CreateFields.
            HarvestExclusion.CreateFields(bindings);
            HarvestBindings = new HarvestBindingLayer(bindings, _map.AddLayer(bindings, Constants.LAYER_HARVEST_BINDING));

            var exclusions = Maps.NewShapefile(ShpfileType.SHP_POLYGON);
            exclusions.AddIntegerField(Constants.DEFAULT_FIELD);
            HarvestExclusion.CreateFields(exclusions);
            HarvestExclusions = new HarvestExclusionLayer(exclusions, _map.AddLayer(exclusions, Constants.LAYER_HARVEST_EXCLUSION));
            // Init takes this object as its IHarvestLayers source, so all three layer properties
            // are assigned before the call.
            HarvestLayers.Init(this);

            // Unit 101 covers X0+500..X0+1000 on both axes; AddUnit stores block 3/12 and writes
            // the id into field 0.
            _unit = AddUnit(Maps.Square(X0 + 500, Y0 + 500, 500), 101, 1);
            _unit.MagnetAngle = 6;
            // The tie line starts at (X0+200, Y0+200) and ends at the unit's lower corner, so it
            // widens the unit's extents to begin at X0+200.
            HarvestBindings.AddBinding(Maps.Line(X0 + 200, Y0 + 200, X0 + 300, Y0 + 500, X0 + 500, Y0 + 500), 101);
            _exclusion = HarvestExclusions.AddExclusion(Maps.Square(X0 + 600, Y0 + 600, 100), 101, 2.5, PolygonInput.GpsImport);
            // Patch id 501 is written straight into field 0, the way AddUnit sets unit ids; the
            // patch tie line below refers to it.
            exclusions.EditCellValue(0, _exclusion.ShapeIndex, 501);
            // This line runs from the unit's corner to the patch's corner and becomes shape 1 of
            // the bindings layer.
            HarvestBindings.AddExclusionBinding(Maps.Line(X0 + 500, Y0 + 500, X0 + 600, Y0 + 600), 101, 501);
            // Unit 102 has number 4 and no tie line, which leaves 1 and 4 as the used numbers in
            // block 3/12.
            _secondUnit = AddUnit(Maps.Square(X0 + 1200, Y0 + 1200, 300), 102, 4);
        }

        public HarvestLayer HarvestUnits { get; }

        public HarvestBindingLayer HarvestBindings { get; }

        public HarvestExclusionLayer HarvestExclusions { get; }

        [Fact]
        public void UnitsKeepTheirAttributes()
        {
            var created = new DateTime(2026, 5, 17, 9, 30, 0);
            // After the shape come company, sub-company, block, unit number, creation time, magnet
            // angle and input type, in the order the first assertion reads them back.
            var unit = HarvestUnits.AddHarvestUnit(Maps.Square(X0, Y0, 100), 2, 3, 12, 7, created, -1.5, PolygonInput.Coordinates);
            // Added with a shape only; it lands at shape index 3, after the two constructor units
            // and the one above.
            var bare = HarvestUnits.AddHarvestUnit(Maps.Square(X0, Y0, 100));

            Assert.Equal(new[] { 2, 3, 12, 7 }, new[] { unit.Company, unit.SubCompany, unit.Block, unit.UnitNumber });
            Assert.Equal(created, unit.CreationDate);
            Assert.Equal(-1.5, unit.MagnetAngle);
            Assert.Equal(PolygonInput.Coordinates, unit.InputType);
            Assert.Equal(default(DateTime), unit.DateCut);
            // The setter writes to the shapefile, so a fresh object from the layer indexer sees
            // the new date.
            unit.DateCut = created.AddDays(3);
            Assert.Equal(created.AddDays(3), HarvestUnits[unit.ShapeIndex].DateCut);
            // The key joins sub-company, block and unit number with underscores; company 2 is not
            // part of it.
            Assert.Equal("3_12_7", unit.GetKey());
            Assert.Equal(3, bare.ShapeIndex);
            Assert.Null(HarvestUnits.AddHarvestUnit(null));

            // A second call finds every field present and adds none, so the count stays at nine.
            HarvestUnits.CreateMissingFields();
            Assert.Equal(9, HarvestUnits.Shapefile.NumFields);
            Assert.Equal(HarvestUnits.Shapefile.NumFields - 1, HarvestUnits.GetFieldIndex(HarvestUnitField.InputType));
            // This layer has no Area field, hence -1.
            Assert.Equal(-1, HarvestUnits.GetFieldIndex(HarvestUnitField.Area));
            Assert.Equal("MagnSkl", HarvestUnit.FieldNameByType(HarvestUnitField.MagnetAngle));
            // An enum value with no field name maps to an empty string.
            Assert.Equal("", HarvestUnit.FieldNameByType((HarvestUnitField)99));
            Assert.Equal("Номер лесосеки", HarvestUnit.FieldTextByName("NomDel"));
            // A name without display text comes back unchanged.
            Assert.Equal("PL", HarvestUnit.FieldTextByName("PL"));
        }

        [Fact]
        public void UnitsSortAndCompare()
        {
            // Unit 103 gets company 0 and keeps block 12, while unit 102 moves to block 11.
            var other = AddUnit(Maps.Square(X0, Y0, 100), 103, 2);
            other.Company = 0;
            _secondUnit.Block = 11;

            // SortCustom order traced: 103 comes first on company 0 against 1, then 102 before 101
            // on block 11 against 12. Enumerating the layer itself keeps shape order.
            Assert.Equal(new[] { 103, 102, 101 }, HarvestUnits.SortCustom().Select(u => u.UnitId));
            Assert.Equal(new[] { 101, 102, 103 }, HarvestUnits.Select(u => u.UnitId));
            var comparer = new HarvestUnitComparer();
            // Nulls sort first and two nulls compare equal; _unit against _secondUnit gives 1
            // because block 12 is above 11.
            Assert.Equal(0, comparer.Compare(null, null));
            Assert.Equal(-1, comparer.Compare(null, _unit));
            Assert.Equal(1, comparer.Compare(_unit, _secondUnit));

            _secondUnit.Block = 12;
            // With both blocks back at 12, the block comparer calls them equal, and Distinct by
            // block folds all three units into one.
            Assert.True(new UnitComparer(HarvestUnitField.Block).Equals(_unit, _secondUnit));
            Assert.False(new UnitComparer(HarvestUnitField.UnitNumber).Equals(_unit, _secondUnit));
            // For InputType the comparer reports even a unit as unequal to itself.
            Assert.False(new UnitComparer(HarvestUnitField.InputType).Equals(_unit, _unit));
            Assert.Single(HarvestUnits.Distinct(new UnitComparer(HarvestUnitField.Block)));
        }

        [Fact]
        public void TieLinesAndPatchesBelongToTheirUnit()
        {
            var unitLine = _unit.GetBinding();
            var patchLine = _exclusion.GetBinding();
            // Shape indexes follow insertion order: the unit tie line is 0 and the patch tie line
            // is 1. A unit's own line carries ExclusionId -1.
            Assert.Equal(0, unitLine.ShapeIndex);
            Assert.Equal(HarvestUnitType.Units, unitLine.BindingType);
            Assert.Equal(-1, unitLine.ExclusionId);
            Assert.Equal(1, patchLine.ShapeIndex);
            Assert.Equal(HarvestUnitType.Exclusions, patchLine.BindingType);
            // GetBindings lists the patch tie line before the unit's own.
            Assert.Equal(new[] { 1, 0 }, _unit.GetBindings().Select(b => b.ShapeIndex));
            // Unit 102 was given no tie line, so the lookup yields null.
            Assert.Null(_secondUnit.GetBinding());

            Assert.Equal(new[] { 501 }, _unit.GetExclusions().Select(e => e.ExclusionId));
            Assert.Equal(101, _exclusion.HarvestUnitId);
            Assert.Equal(2.5, _exclusion.GetMagnetAngle());
            Assert.Equal(PolygonInput.GpsImport, _exclusion.InputType);
            Assert.Equal(501, patchLine.GetParentExclusion().ExclusionId);
            Assert.Equal(101, patchLine.GetParentUnit().UnitId);
            Assert.Equal(101, _exclusion.GetUnit().UnitId);

            // Unit extents include the tie line: both axes run from its start at +200 to the
            // square's far corner at +1000, and the patch lies inside.
            var ext = _unit.GetExtents();
            Assert.Equal(new[] { X0 + 200, Y0 + 200, X0 + 1000, Y0 + 1000 }, new[] { ext.xMin, ext.yMin, ext.xMax, ext.yMax });
        }

        [Fact]
        public void TieLineLeadsToItsParent()
        {
            // Binding 0 is the unit tie line, so it resolves to the units shapefile, that layer's
            // handle and the unit's shape index.
            Assert.True(HarvestBindings.GetParentObject(0, out Shapefile sf, out int index, out int handle));
            Assert.Same(HarvestUnits.Shapefile, sf);
            Assert.Equal(HarvestUnits.LayerHandle, handle);
            Assert.Equal(_unit.ShapeIndex, index);

            Assert.True(HarvestBindings.GetParentObject(1, out sf, out index, out handle));
            Assert.Same(HarvestExclusions.Shapefile, sf);
            Assert.Equal(HarvestExclusions.LayerHandle, handle);
            Assert.Equal(_exclusion.ShapeIndex, index);

            // An index past the two bindings returns false and leaves the shapefile out value
            // null.
            Assert.False(HarvestBindings.GetParentObject(5, out sf, out index, out handle));
            Assert.Null(sf);
        }

        [Fact]
        public void RemovingTakesTheTieLinesAndPatchesAlong()
        {
            // Removing the patch also deletes its tie line, leaving only the unit's own line.
            HarvestExclusions.RemoveExclusion(_exclusion.ShapeIndex);
            Assert.Equal(0, HarvestExclusions.Count);
            Assert.Equal(new[] { HarvestUnitType.Units }, HarvestBindings.Select(b => b.BindingType).ToArray());

            // A new patch for unit 101, this time without a tie line, checks that removing the
            // unit deletes patches as well as lines.
            HarvestExclusions.AddExclusion(Maps.Square(X0 + 600, Y0 + 600, 100), 101, 0, PolygonInput.None);
            HarvestUnits.RemoveUnit(_unit.ShapeIndex);
            Assert.Equal(new[] { 102 }, HarvestUnits.Select(u => u.UnitId));
            Assert.Equal(0, HarvestBindings.Count);
            Assert.Equal(0, HarvestExclusions.Count);
        }

        [Fact]
        public void OneUnitIsShownAlone()
        {
            // Unit 102 has no lines or patches, so everything but its own polygon is hidden; each
            // array holds per-shape flags in shape order.
            HarvestLayers.DisplaySingleUnit(_secondUnit);
            Assert.Equal(new[] { false, true }, Visible(HarvestUnits.Shapefile));
            Assert.Equal(new[] { false, false }, Visible(HarvestBindings.Shapefile));
            Assert.Equal(new[] { false }, Visible(HarvestExclusions.Shapefile));

            // Showing unit 101 turns on both of its tie lines and its patch, and hides unit 102.
            HarvestLayers.DisplaySingleUnit(_unit);
            Assert.Equal(new[] { true, false }, Visible(HarvestUnits.Shapefile));
            Assert.Equal(new[] { true, true }, Visible(HarvestBindings.Shapefile));
            Assert.Equal(new[] { true }, Visible(HarvestExclusions.Shapefile));

            // DisplayAllUnits makes every unit visible again.
            HarvestLayers.DisplayAllUnits();
            Assert.Equal(new[] { true, true }, Visible(HarvestUnits.Shapefile));
        }

        [Fact]
        public void HarvestNumbersAsText()
        {
            // Angles and distances round differently: 12.34 reads 12,5° as an angle but 12,3 as a
            // distance. All values use a decimal comma.
            Assert.Equal("12,5°", HarvestExt.FormatAngle(12.34));
            Assert.Equal("+12,5°", HarvestExt.FormatAngleWithLeadingPlus(12.34));
            Assert.Equal("-3,0°", HarvestExt.FormatAngleWithLeadingPlus(-3));
            // A zero deviation shows a text instead of a number; other values carry a sign, as
            // with FormatAngleWithLeadingPlus.
            Assert.Equal("0 / не задано", HarvestExt.FormatMagnetDeviation(0));
            Assert.Equal("+2,5°", HarvestExt.FormatMagnetDeviation(2.5));
            Assert.Equal("2,4", HarvestExt.FormatArea(2.36));
            Assert.Equal("12,3", HarvestExt.FormatDistance(12.34));
        }

        [Fact]
        public void PrintAreaTakesInTheBlock()
        {
            // Unit-only area: the unit extents X0+200..X0+1000, widened by 50 on each side, give
            // X0+150..X0+1050.
            var unitOnly = _map.CalcPrintArea(_unit, PrintArea.UnitOnly);
            Assert.Equal(new[] { X0 + 150, Y0 + 150, X0 + 1050, Y0 + 1050 }, Bounds(unitOnly));
            // With the block, the extents of stand 3/12 (X0..X0+2000) are widened the same way,
            // giving X0-50..X0+2050.
            var withBlock = _map.CalcPrintArea(_unit, PrintArea.UnitAndBlock);
            Assert.Equal(new[] { X0 - 50, Y0 - 50, X0 + 2050, Y0 + 2050 }, Bounds(withBlock));
            Assert.Equal(new[] { X0, Y0, X0 + 2000, Y0 + 2000 }, Bounds(_map.GetBlockExtents(3, 12)));
            // An unknown block, or a map without the stands layer, gives null.
            Assert.Null(_map.GetBlockExtents(3, 99));
            Assert.Null(Maps.NewMap().GetBlockExtents(3, 12));

            // A block that lies apart from the unit is reported and left out.
            _unit.Block = 13;
            Extents apart = null;
            // CloseDialogs closes the message box the call raises; exactly one dialog is recorded,
            // carrying the application name, and the unit-only area is kept.
            var boxes = TestEnvironment.CloseDialogs(() => apart = _map.CalcPrintArea(_unit, PrintArea.UnitAndBlock));
            Assert.Equal(new[] { Constants.APP_NAME }, boxes);
            Assert.Equal(Bounds(unitOnly), Bounds(apart));
        }

        [Fact]
        public void NextUnitNumber()
        {
            // A shape inside stand 0 takes that stand's sub-company and block, 3/12, and gets
            // number 5, one above the highest used number 4.
            Assert.True(_map.GuessBlockId(Maps.Square(X0 + 1500, Y0 + 100, 10), out int sub, out int block, out int number));
            Assert.Equal(new[] { 3, 12, 5 }, new[] { sub, block, number });
            // Stand 1 (block 3/13) has no units yet, so numbering starts at 1.
            Assert.True(_map.GuessBlockId(Maps.Square(X0 + 5500, Y0 + 500, 10), out sub, out block, out number));
            Assert.Equal(new[] { 3, 13, 1 }, new[] { sub, block, number });
            // Outside every stand the call still succeeds and falls back to 1/1/1.
            Assert.True(_map.GuessBlockId(Maps.Square(X0 - 900, Y0 - 900, 10), out sub, out block, out number));
            Assert.Equal(new[] { 1, 1, 1 }, new[] { sub, block, number });

            _stands.set_ShapeSelected(0, true);
            // From a selected stand in the same block the number comes out as 2, the gap between
            // the used numbers 1 and 4, not 5.
            Assert.True(_map.GuessBlockIdForManager(_stands, out sub, out block, out number));
            Assert.Equal(new[] { 3, 12, 2 }, new[] { sub, block, number });
            // With nothing selected there is no stand to read, and the call fails.
            _stands.SelectNone();
            Assert.False(_map.GuessBlockIdForManager(_stands, out sub, out block, out number));
        }

        [Fact]
        public void UnitGeometryOnTheMap()
        {
            var editShape = _map.EditShape;
            // For a unit with a tie line, the edit shape holds line and polygon together. The
            // line's 3 points share their last point with the square's 5, giving 7 points with the
            // polygon starting at index 2.
            Assert.Same(_unit, _unit.PopulateEditShape(null, editShape));
            Assert.Equal(7, editShape.NumPoints);
            Assert.Equal(2, editShape.FirstPolygonPointIndex);
            Assert.True(editShape.MixedLinePolyMode);
            Assert.False(editShape.CreationMode);
            // The correction is the unit's magnet angle 6 with its sign flipped.
            Assert.Equal(-6, editShape.AngleCorrection);
            // Point 3 is the square's second vertex, (X0+500, Y0+1000), so the square is walked up
            // its left side first.
            editShape.get_PointXY(3, out double x, out double y);
            Assert.Equal(new[] { X0 + 500, Y0 + 1000 }, new[] { x, y });

            // Passing the patch loads and returns it instead. Its 2-point tie line shares one
            // point with its 5 corners, giving 6 points with the polygon at index 1.
            Assert.IsType<HarvestExclusion>(_unit.PopulateEditShape(_exclusion, editShape));
            Assert.Equal(6, editShape.NumPoints);
            Assert.Equal(1, editShape.FirstPolygonPointIndex);
            // Unit 102 has no tie line, so its polygon alone fills the shape from index 0.
            _secondUnit.PopulateEditShape(null, editShape);
            Assert.Equal(5, editShape.NumPoints);
            Assert.Equal(0, editShape.FirstPolygonPointIndex);

            // Showing unit 101 puts the unit with its line and the patch with its line onto the
            // active shapes; the patch is drawn with labels only.
            _map.ShowGeometryForHarvestUnit(_unit, true, true);
            Assert.Equal(2, _map.ActiveShapes.Count);
            Assert.Equal(new[] { 7, 6 }, new[] { _map.ActiveShapes[0].NumPoints, _map.ActiveShapes[1].NumPoints });
            Assert.True(_map.ActiveShapes[1].DrawLabelsOnly);
        }

        [Fact]
        public void ProjectCheckAddsTheMissingPatchFields()
        {
            var map = Maps.NewMap();
            // A patch layer of two shapes that carries only the id field.
            var old = Maps.NewShapefile(ShpfileType.SHP_POLYGON, Maps.Square(0, 0, 10), Maps.Square(20, 0, 10));
            old.AddIntegerField(Constants.DEFAULT_FIELD);
            map.AddLayer(Maps.NewShapefile(ShpfileType.SHP_POLYGON), Constants.LAYER_HARVEST_UNITS);
            map.AddLayer(old, "неэксплуатационные участки");

            // The check adds the two missing fields, fills each shape with 0.0 in field 1 and 1 in
            // field 2, and reports the change.
            Assert.True(map.ValidateProject(out bool changed));
            Assert.True(changed);
            Assert.Equal(new object[] { 0.0, 0.0 }, new[] { old.CellValue[1, 0], old.CellValue[1, 1] });
            Assert.Equal(new object[] { 1, 1 }, new[] { old.CellValue[2, 0], old.CellValue[2, 1] });
            Assert.Equal(3, old.NumFields);

            // A second run finds nothing to add, so it reports no change and the field count stays
            // at 3.
            Assert.True(map.ValidateProject(out changed));
            Assert.False(changed);
            Assert.Equal(3, old.NumFields);
        }

        [Fact]
        public void SurveySheetTemplateShipsBesideTheProgram()
        {
            // The helper's path must end in the same relative path from which the file is read
            // below.
            Assert.EndsWith("\\Шаблоны\\Лесосеки\\Rus\\Form5.rtf", PathHelper.GetExportWordTemplateRus());
            var template = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Шаблоны", "Лесосеки", "Rus", "Form5.rtf"));
            // The RTF is split at the paragraph breaks between tables. Within the first two parts,
            // text is cut at each row end, and only pieces containing cells are kept as rows.
            var tables = Regex.Split(template, @"\\pard\\par").Take(2)
                .Select(t => t.Split(new[] { "\\row" }, StringSplitOptions.None).Where(r => r.Contains("\\cell ")).ToList()).ToList();

            Assert.StartsWith("{\\rtf1", template);
            Assert.Contains("{\\header", template);
            // The first table's third row has 3 cells, and the second table has 9 rows of 7 cells
            // each.
            Assert.Equal(3, Regex.Matches(tables[0][2], @"\\cell ").Count);
            Assert.Equal(9, tables[1].Count);
            Assert.All(tables[1], row => Assert.Equal(7, Regex.Matches(row, @"\\cell ").Count));
        }

        /// <summary>
        /// Adds a unit with company 1, sub-company 3, block 12, magnet angle 0 and digitized input.
        /// It then writes the id into field 0, since AddHarvestUnit takes none.
        /// </summary>
        private HarvestUnit AddUnit(Shape shape, int id, int number)
        {
            var unit = HarvestUnits.AddHarvestUnit(shape, 1, 3, 12, number, new DateTime(2026, 1, 10), 0, PolygonInput.Digitizing);
            HarvestUnits.Shapefile.EditCellValue(0, unit.ShapeIndex, id);
            return unit;
        }

        /// <summary>
        /// Reads each shape's visibility flag in shape order.
        /// </summary>
        private static bool[] Visible(Shapefile sf)
        {
            return Enumerable.Range(0, sf.NumShapes).Select(sf.get_ShapeVisible).ToArray();
        }

        private static double[] Bounds(Extents ext)
        {
            return new[] { ext.xMin, ext.yMin, ext.xMax, ext.yMax };
        }
    }
}
