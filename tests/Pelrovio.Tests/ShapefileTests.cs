/*
 * Exercises the shapefile extension methods, ShapefileHelper, TableHelper and the CustomLayer base
 * that HarvestLayer builds on, using in-memory shapefiles from Maps. Most tests build a shapefile,
 * call one helper and read back geometry, visibility, selection, categories or cell values. Only
 * the deletion test touches disk, in a folder under TestEnvironment.Home. The nested Point and
 * PointLayer classes give the base layer a minimal concrete form, so its protected point adding
 * can be called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MapWinGIS;
using Pelrovio.Core;
using Pelrovio.Core.Helpers;
using Pelrovio.Core.Model;
using Pelrovio.Harvest.Layers;
using Pelrovio.Harvest.Model;
using Xunit;

namespace Pelrovio.Tests
{
    public class ShapefileTests
    {
        [Fact]
        public void FieldsAreAddedByType()
        {
            var sf = Maps.NewShapefile(ShpfileType.SHP_POLYGON, Maps.Square(0, 0, 10));
            // AddField returns the index of the new field, counting from 0 in the order of adding.
            Assert.Equal(0, sf.AddField(FieldType.STRING_FIELD, "Name"));
            Assert.Equal(1, sf.AddField(FieldType.INTEGER_FIELD, "Kv"));
            Assert.Equal(2, sf.AddField(FieldType.DOUBLE_FIELD, "Area"));
            // An unknown field type yields -1 and adds no field, as the list of three names below
            // confirms.
            Assert.Equal(-1, sf.AddField((FieldType)99, "Date"));
            Assert.Equal(new[] { "Name", "Kv", "Area" }, Enumerable.Range(0, sf.NumFields).Select(i => sf.get_Field(i).Name));
        }

        [Fact]
        public void ExtentsHelpers()
        {
            var box = Maps.Box(0, 0, 10, 20);
            var shape = box.BoundsToShape();
            Assert.Equal(5, shape.NumPoints);
            // The closed ring repeats its first point, hence 5 points, and encloses 10 by 20 =
            // 200.
            Assert.Equal(200, shape.Area, 9);
            Assert.Equal(200, box.ExtentsArea(), 9);

            // Combine grows the box in place to the union: xMin min(0,5)=0, yMin min(0,-5)=-5,
            // xMax max(10,30)=30, yMax max(20,8)=20.
            box.Combine(Maps.Box(5, -5, 30, 8));
            Assert.Equal(new[] { 0.0, -5, 30, 20 }, new[] { box.xMin, box.yMin, box.xMax, box.yMax });

            // Boxes that only touch at the corner (10,10) count as intersecting, while a gap of 1
            // does not.
            Assert.True(Maps.Box(0, 0, 10, 10).ExtentsIntersect(Maps.Box(10, 10, 20, 20)));
            Assert.False(Maps.Box(0, 0, 10, 10).ExtentsIntersect(Maps.Box(11, 0, 20, 10)));
        }

        [Fact]
        public void ShapeTypesAndLabelPositions()
        {
            Assert.Equal(ShpfileType.SHP_POLYGON, ShapefileHelper.ShapefileType2D(ShpfileType.SHP_POLYGONZ));
            Assert.Equal(ShpfileType.SHP_POLYLINE, ShapefileHelper.ShapefileType2D(ShpfileType.SHP_POLYLINEM));
            // Multipoint types fall to SHP_POINT, not to a 2D multipoint.
            Assert.Equal(ShpfileType.SHP_POINT, ShapefileHelper.ShapefileType2D(ShpfileType.SHP_MULTIPOINTM));
            Assert.Equal(ShpfileType.SHP_NULLSHAPE, ShapefileHelper.ShapefileType2D(ShpfileType.SHP_NULLSHAPE));

            Assert.Equal(tkLabelPositioning.lpCenter, Maps.NewShapefile(ShpfileType.SHP_POINTZ).LabelPositioning());
            Assert.Equal(tkLabelPositioning.lpLongestSegement, Maps.NewShapefile(ShpfileType.SHP_POLYLINE).LabelPositioning());
            Assert.Equal(tkLabelPositioning.lpCentroid, Maps.NewShapefile(ShpfileType.SHP_POLYGONM).LabelPositioning());
            // A null-shape shapefile falls back to the point placement, lpCenter.
            Assert.Equal(tkLabelPositioning.lpCenter, Maps.NewShapefile(ShpfileType.SHP_NULLSHAPE).LabelPositioning());
        }

        [Fact]
        public void LineBecomesAClosedPolygonOnce()
        {
            // The open line (0,0)-(0,10)-(10,10) gets one closing point, giving 4 points and a
            // triangle of 10*10/2 = 50.
            var polygon = Maps.Line(0, 0, 0, 10, 10, 10).LineToPolygon();
            Assert.Equal(ShpfileType.SHP_POLYGON, polygon.ShapeType);
            Assert.Equal(4, polygon.NumPoints);
            Assert.Equal(50, polygon.Area, 9);

            // A line that already ends at its start gets no extra point, so it still has 4.
            Assert.Equal(4, Maps.Line(0, 0, 0, 10, 10, 10, 0, 0).LineToPolygon().NumPoints);
            // Polygon input and null input both give null.
            Assert.Null(Maps.Square(0, 0, 1).LineToPolygon());
            Assert.Null(ShapefileHelper.LineToPolygon(null));
        }

        [Fact]
        public void VisibilityAndSelection()
        {
            var sf = Maps.NewShapefile(ShpfileType.SHP_POLYGON, Maps.Square(0, 0, 10), Maps.Square(20, 0, 10), Maps.Square(40, 0, 10));
            // The order of the index list does not matter; every shape not listed is hidden.
            sf.ShowShapes(new List<int> { 2, 0 });
            Assert.Equal(new[] { true, false, true }, Enumerable.Range(0, 3).Select(sf.get_ShapeVisible));
            sf.ShowAllShapes();
            Assert.True(Enumerable.Range(0, 3).All(sf.get_ShapeVisible));

            sf.set_ShapeSelected(0, true);
            // The box spans x 25..45 at y 5..6, so it touches the second and third squares. The
            // earlier selection of shape 0 is cleared, and true reports a hit.
            Assert.True(sf.SelectShapesAndHighlight(Maps.Box(25, 5, 45, 6)));
            Assert.Equal(new[] { false, true, true }, Enumerable.Range(0, 3).Select(sf.get_ShapeSelected));
            // A box touching no shape returns false and clears every selection.
            Assert.False(sf.SelectShapesAndHighlight(Maps.Box(100, 100, 110, 110)));
            Assert.DoesNotContain(true, Enumerable.Range(0, 3).Select(sf.get_ShapeSelected));

            sf.SetSelectionColors();
            Assert.Equal(tkSelectionAppearance.saSelectionColor, sf.SelectionAppearance);
            Assert.Equal(0x00FFFFu, sf.SelectionColor);
            Assert.Equal(200, sf.SelectionTransparency);
            var points = Maps.NewShapefile(ShpfileType.SHP_POINT);
            points.SetSelectionColors();
            // A point shapefile ends with selection colour 0 after the same call.
            Assert.Equal(0u, points.SelectionColor);
        }

        [Fact]
        public void DeletingAShapefileRemovesItsFourFiles()
        {
            var folder = Directory.CreateDirectory(Path.Combine(TestEnvironment.Home, "delete")).FullName;
            foreach (var ext in new[] { ".shp", ".shx", ".dbf", ".prj", ".cpg" })
            {
                File.WriteAllText(Path.Combine(folder, "выдела" + ext), "");
            }

            // Only the four companion files go; the .cpg file written alongside stays.
            Assert.True(ShapefileHelper.DeleteShapefile(Path.Combine(folder, "выдела.shp")));
            Assert.Equal(new[] { "выдела.cpg" }, Directory.GetFiles(folder).Select(Path.GetFileName));
        }

        [Fact]
        public void CategoriesAreKeptInTheDbf()
        {
            var sf = Maps.NewShapefile(ShpfileType.SHP_POLYGON, Maps.Square(0, 0, 10), Maps.Square(20, 0, 10), Maps.Square(40, 0, 10));
            sf.SaveCategoriesMapToDbf();
            // With no categories defined, nothing is written and no field is added.
            Assert.Equal(-1, sf.Table.FieldIndexByName[ShapefileHelper.CATEGORIES_FIELD]);

            sf.Categories.Add("Сосна");
            sf.Categories.Add("Ель");
            sf.set_ShapeCategory(0, 1);
            sf.set_ShapeCategory(2, 0);
            sf.SaveCategoriesMapToDbf();
            int field = sf.Table.FieldIndexByName[ShapefileHelper.CATEGORIES_FIELD];
            // Each shape's category index is stored as an integer, and shape 1, which has no
            // category, stores -1.
            Assert.Equal(new object[] { 1, -1, 0 }, Enumerable.Range(0, 3).Select(i => sf.CellValue[field, i]));

            Enumerable.Range(0, 3).ToList().ForEach(i => sf.set_ShapeCategory(i, 1));
            // Restoring overwrites the categories set just before with the stored ones and then
            // removes the helper field.
            sf.RestoreCategoriesFromDbf();
            Assert.Equal(new[] { 1, -1, 0 }, Enumerable.Range(0, 3).Select(sf.get_ShapeCategory));
            Assert.Equal(-1, sf.Table.FieldIndexByName[ShapefileHelper.CATEGORIES_FIELD]);
        }

        [Fact]
        public void TableFields()
        {
            var src = Maps.NewShapefile(ShpfileType.SHP_POLYGON, Maps.Square(0, 0, 10));
            src.AddStringField("A");
            src.AddIntegerField("B");
            src.AddDoubleField("C");
            src.EditCellValue(0, 0, "сосна");
            src.EditCellValue(1, 0, 7);
            src.EditCellValue(2, 0, 1.5);

            var dst = Maps.NewShapefile(ShpfileType.SHP_POLYGON, Maps.Square(0, 0, 10), Maps.Square(0, 0, 10));
            dst.AddIntegerField("B");
            dst.AddDoubleField("D");
            dst.AddStringField("A");

            // An existing field is returned by name even when a different type is asked for.
            Assert.Equal(0, TableHelper.GetOrCreateField(dst, "B", FieldType.STRING_FIELD));
            // A new field is appended after the three existing ones.
            Assert.Equal(3, TableHelper.GetOrCreateField(dst, "Area", FieldType.DOUBLE_FIELD));

            // Values of source row 0 go to destination row 1, matched by field name: B gets 7 and
            // A gets "сосна". D and Area have no source and stay null, source field C has no
            // target and is dropped, and row 0 is untouched.
            TableHelper.CopyFields(src, dst, 0, 1);
            Assert.Equal(new object[] { 7, null, "сосна", null }, Enumerable.Range(0, 4).Select(f => dst.CellValue[f, 1]));
            Assert.Null(dst.CellValue[0, 0]);
        }

        [Fact]
        public void MapObjectsOnTheirLayer()
        {
            var sf = Maps.NewShapefile(ShpfileType.SHP_POLYGON);
            sf.AddIntegerField("MWShapeId");
            var layer = new HarvestLayer(sf, 3);
            int changes = 0;
            layer.LayerChanged += (s, e) => changes++;

            Assert.Equal(0, layer.AddShape(Maps.Square(0, 0, 10)));
            Assert.Equal(1, layer.AddShape(Maps.Square(20, 0, 10)));
            // Each AddShape raises LayerChanged once.
            Assert.Equal(2, changes);
            sf.EditCellValue(0, 0, 11);
            sf.EditCellValue(0, 1, 12);
            Assert.Equal(new[] { 11, 12 }, layer.GetUniqueValues<int>(0));
            Assert.Equal(new[] { 0, 1 }, layer.Select(u => u.ShapeIndex));
            // UnitId is read from the MWShapeId cell of its shape.
            Assert.Equal(12, layer[1].UnitId);
            Assert.Equal(2, layer.Count);
            Assert.Equal(3, layer.LayerHandle);
            Assert.Equal(CustomLayerType.HarvestUnits, layer.LayerType);

            var item = layer[1];
            item.X = 25;
            item.Y = 5;
            // Setting X and Y moves the first point of the item's shape in the shapefile itself.
            Assert.Equal(new[] { 25.0, 5 }, new[] { sf.Shape[1].Point[0].x, sf.Shape[1].Point[0].y });
            Assert.Equal(string.Empty, new PointLayer(sf).First().GetKey());

            // The item removes itself from its layer. Afterwards RemoveItem on index 0 succeeds
            // once and then fails on the empty layer.
            item.SelfRemove();
            Assert.True(layer.RemoveItem(0));
            Assert.False(layer.RemoveItem(0));
            Assert.Equal(0, layer.Count);

            Assert.Throws<NullReferenceException>(() => new HarvestLayer(null, 0));
        }

        [Fact]
        public void PointsAreAddedInDegreesOrMapUnits()
        {
            var layer = new PointLayer(Maps.NewShapefile(ShpfileType.SHP_POINT));
            Assert.Equal(0, layer.Add(27.5, 54));
            // Degrees are projected to Web Mercator metres: (27.5, 54) lands near (3061286,
            // 7170156).
            Assert.Equal(3061286, layer.Shapefile.Shape[0].Point[0].x, 0);
            Assert.Equal(7170156, layer.Shapefile.Shape[0].Point[0].y, 0);
            Assert.Equal(1, layer.Add(100, 200, false));
            Assert.Equal(200, layer[1].Y);
            // Latitude 90 cannot be projected, so nothing is added, -1 is returned and the count
            // stays 2.
            Assert.Equal(-1, layer.Add(27.5, 90));
            Assert.Equal(2, layer.Count);
        }

        private sealed class Point : LayerObjectBase
        {
            public Point(Shapefile sf, int index) : base(sf, index)
            {
            }
        }

        /// <summary>
        /// Passes a fixed layer type and handle 0, since these tests use only the base behaviour.
        /// Add exposes the protected AddPointShape.
        /// </summary>
        private sealed class PointLayer : CustomLayer<Point>
        {
            public PointLayer(Shapefile sf) : base(sf, CustomLayerType.FirePosts, 0)
            {
            }

            public int Add(double x, double y, bool degrees = true)
            {
                return AddPointShape(x, y, degrees);
            }
        }
    }
}
