/*
 * Builds the map and its layers, fills this object's three layer properties and only then passes
 * it to HarvestLayers.Init, before any unit, tie line or patch is added. Every shape is an offset
 * in map units from one origin: the stand spans 0 to 2000, the unit 500 to 1000, the patch 600 to
 * 700, and the tie line runs from 100 to the unit's lower-left corner. The EditShape loaded with
 * the tie line is measured for the console and again for the exported table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using AxMapWinGIS;
using MapWinGIS;
using Pelrovio.Core;
using Pelrovio.Core.Database;
using Pelrovio.Core.Extensions;
using Pelrovio.Core.Helpers;
using Pelrovio.Core.Model;
using Pelrovio.Harvest.Extensions;
using Pelrovio.Harvest.Helpers;
using Pelrovio.Harvest.Interfaces;
using Pelrovio.Harvest.Layers;
using Pelrovio.Harvest.Model;
using Pelrovio.Harvest.Static;
using Pelrovio.ThemeMaps;

namespace Pelrovio.Example
{
    /// <summary>
    /// Plays the program's part: a map with the stands and the three harvest layers, one unit with
    /// a tie line and an excluded patch, and what the libraries say of it.
    /// </summary>
    internal class Program : IHarvestLayers
    {
        private const double X0 = 3061286, Y0 = 7170156; // 27.5° E, 54° N in Web Mercator

        public HarvestLayer HarvestUnits { get; private set; }
        public HarvestBindingLayer HarvestBindings { get; private set; }
        public HarvestExclusionLayer HarvestExclusions { get; private set; }

        private static void Main()
        {
            Console.OutputEncoding = new System.Text.UTF8Encoding(false);
            var map = new AxMap { Size = new Size(800, 600) };
            map.SetDefaults();
            // The view is 4000 units wide and high and leaves 1000 to spare around the 2000-unit
            // stand square.
            map.Extents = Box(X0 - 1000, Y0 - 1000, X0 + 3000, Y0 + 3000);
            var stands = Layer(map, Constants.LAYER_FOREST_UNITS, ShpfileType.SHP_POLYGON, "GIR", "KV", "VMR");
            stands.EditAddShape(Box(X0, Y0, X0 + 2000, Y0 + 2000).BoundsToShape());
            // EditCellValue takes field, shape, value, so shape 0 gets GIR=3, KV=12 and VMR=1; the
            // theme rule below relies on KV and the species lookup on VMR.
            for (int f = 0; f < 3; f++) stands.EditCellValue(f, 0, new[] { 3, 12, 1 }[f]);

            var program = new Program();
            var units = Layer(map, Constants.LAYER_HARVEST_UNITS, ShpfileType.SHP_POLYGON, Constants.DEFAULT_FIELD, "Gir", "Kv", "NomDel");
            program.HarvestUnits = new HarvestLayer(units, map.LayerHandleByShapefile(units));
            program.HarvestUnits.CreateMissingFields();
            var bindings = Layer(map, Constants.LAYER_HARVEST_BINDING, ShpfileType.SHP_POLYLINE);
            HarvestExclusion.CreateFields(bindings);
            program.HarvestBindings = new HarvestBindingLayer(bindings, map.LayerHandleByShapefile(bindings));
            var exclusions = Layer(map, Constants.LAYER_HARVEST_EXCLUSION, ShpfileType.SHP_POLYGON, Constants.DEFAULT_FIELD);
            HarvestExclusion.CreateFields(exclusions);
            program.HarvestExclusions = new HarvestExclusionLayer(exclusions, map.LayerHandleByShapefile(exclusions));
            HarvestLayers.Init(program);

            var shape = Box(X0 + 500, Y0 + 500, X0 + 1000, Y0 + 1000).BoundsToShape();
            map.GuessBlockId(shape, out int subCompany, out int block, out int number);
            var unit = program.HarvestUnits.AddHarvestUnit(shape, 1, subCompany, block, number, DateTime.Now, 6.5, PolygonInput.Digitizing);
            // Field 0 is DEFAULT_FIELD, the first field Layer added; the exclusion patch below
            // gets the same value.
            units.EditCellValue(0, unit.ShapeIndex, 1);
            var tieLine = new Shape();
            tieLine.Create(ShpfileType.SHP_POLYLINE);
            // The line ends at the unit's lower-left corner and spans 400 units east and 400
            // north, so its grid bearing is 45° and its plane length about 565.7 units.
            tieLine.AddPoint(X0 + 100, Y0 + 100);
            tieLine.AddPoint(X0 + 500, Y0 + 500);
            program.HarvestBindings.AddBinding(tieLine, 1);
            var patch = program.HarvestExclusions.AddExclusion(Box(X0 + 600, Y0 + 600, X0 + 700, Y0 + 700).BoundsToShape(), 1, 0, PolygonInput.Digitizing);
            exclusions.EditCellValue(0, patch.ShapeIndex, 1);

            Console.WriteLine("Лесосека: " + unit.GetKey());
            Console.WriteLine("Площадь, га: " + HarvestExt.FormatArea(map.CalculateGeoArea(unit.Shape)));
            // Called again once the unit is on the map, so the number printed is guessed with that
            // unit present.
            map.GuessBlockId(shape, out subCompany, out block, out number);
            Console.WriteLine("Следующий номер в квартале " + block + ": " + number);
            var print = map.CalcPrintArea(unit, PrintArea.UnitAndBlock);
            Console.WriteLine($"Область печати: {print.xMin:0} {print.yMin:0} - {print.xMax:0} {print.yMax:0}");
            // Loading the tie line into the EditShape lets segment 0, its only segment, be
            // measured here and again for the table.
            map.EditShape.SetShape(unit.GetBinding().Shape);
            var rumb = Rumb.AzimuthToRumb(map.EditShape.SegmentAngle[0]);
            Console.WriteLine("Привязка: " + rumb.ToLocalString(PelrovioSettings.Instance.GetAngleFormat()) + ", " + HarvestExt.FormatDistance(map.EditShape.SegmentLength[0]) + " м");
            // Field 2 of shape 0 is VMR, set to 1 above, the code that Species inserts into the
            // lookup table.
            Console.WriteLine("Порода выдела: " + Species((int)stands.CellValue[2, 0]));

            // The stand matches [KV]>5 because KV is 12; FillColor 255 is OLE 0x0000FF, pure red
            // in the 0x00BBGGRR order Globals uses.
            var rule = new ThemeMapQuery { Query = "[KV]>5", Shapes = new[] { 0 }, FillColor = 255, CommandList = new SortedDictionary<int, int> { { 0, 4 }, { 4, 1 }, { 5, 1 } } };
            var themeMap = new ThemeMap { LayerHandle = map.LayerHandleByShapefile(stands), ThemeMapQueries = { rule } };
            foreach (var group in new ThemeMap.Groups(map, themeMap))
                Console.WriteLine("Тематическая карта, поле " + group.Name + ":" + group.Values[0].Text);

            var table = new DataTable();
            table.Columns.Add("Точка");
            table.Columns.Add("Длина, м");
            table.Rows.Add("1-2", HarvestExt.FormatDistance(map.EditShape.SegmentLength[0]));
            // No file name is passed; the next line reports excel.csv under the working directory.
            CsvHelper.ExportToCsv(table);
            Console.WriteLine("CSV: " + Path.GetFullPath("excel.csv"));
            var excel = Path.GetFullPath("лесосека.xlsx");
            if (table.ExportToExcel(new List<DataTable>(), excel))
                Console.WriteLine("Excel: " + excel);
        }

        /// <summary>
        /// Makes an unsaved shapefile whose integer fields follow the given order, so each name's
        /// position is its field index, then adds it to the map visible and names it by its handle.
        /// </summary>
        private static Shapefile Layer(AxMap map, string name, ShpfileType type, params string[] intFields)
        {
            var sf = new Shapefile();
            sf.CreateNew("", type);
            foreach (var field in intFields) sf.AddIntegerField(field);
            map.set_LayerName(map.AddLayer(sf, true), name);
            return sf;
        }

        private static Extents Box(double xMin, double yMin, double xMax, double yMax)
        {
            var ext = new ExtentsClass();
            ext.SetBounds(xMin, yMin, 0, xMax, yMax, 0);
            return ext;
        }

        /// <summary>
        /// Decodes the species through a dictionary built from PelrovioCore's shipped schema.
        /// </summary>
        private static string Species(int code)
        {
            var file = Path.Combine(Path.GetTempPath(), "pelrovio-dictionary.db3");
            // Deleting first gives each run an empty database, so the schema and inserts don't
            // meet a previous run's tables; File.Delete does nothing when the file is absent.
            File.Delete(file);
            using (var connection = new SQLiteConnection("Data Source=" + file))
            {
                connection.Open();
                var schema = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Database", "Dictionary.sql");
                new SQLiteCommand(File.ReadAllText(schema), connection).ExecuteNonQuery();
                // Values are positional, so their order has to match the column order of the
                // Fields table in the schema.
                var field = new SQLiteCommand("INSERT INTO Fields VALUES (@name, @text, '', @code, @short)", connection);
                field.Parameters.AddWithValue("@name", StandField.FieldNameByType(StandFieldType.MainSpecies));
                field.Parameters.AddWithValue("@text", "Преобладающая порода");
                field.Parameters.AddWithValue("@code", 10);
                field.Parameters.AddWithValue("@short", "Порода");
                field.ExecuteNonQuery();
                var value = new SQLiteCommand("INSERT INTO Lookup VALUES (@field, @code, @short, @text)", connection);
                // Field 10 ties this lookup row to the Fields row inserted above with code 10.
                value.Parameters.AddWithValue("@field", 10);
                value.Parameters.AddWithValue("@code", 1);
                value.Parameters.AddWithValue("@short", "С");
                value.Parameters.AddWithValue("@text", "Сосна");
                value.ExecuteNonQuery();
                // The Decoder reads through the open connection, so it runs before the using block
                // closes it.
                return new Decoder(connection).TextByValue(StandFieldType.MainSpecies, code);
            }
        }
    }
}
