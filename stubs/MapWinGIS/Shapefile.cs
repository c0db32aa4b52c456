// Stand-in for the MapWinGIS component: an in-memory shapefile, a list of shapes with per-shape
// flags and an attribute table. Spatial selection is handed to NetTopologySuite.
using System;
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Geometries;

namespace MapWinGIS
{
    public class Shapefile
    {
        private static readonly GeometryFactory Factory = new GeometryFactory();

        private readonly List<Record> _records = new List<Record>();

        public Shapefile()
        {
            Table = new Table();
            Categories = new Categories();
            Labels = new Labels();
            DefaultDrawingOptions = new ShapeDrawingOptions();
        }

        public Table Table { get; private set; }

        public ShpfileType ShapefileType { get; private set; }

        public int NumShapes
        {
            get { return _records.Count; }
        }

        public int NumFields
        {
            get { return Table.NumFields; }
        }

        public Categories Categories { get; private set; }

        public Labels Labels { get; private set; }

        public ShapeDrawingOptions DefaultDrawingOptions { get; private set; }

        public bool HotTracking { get; set; }

        public tkSelectionAppearance SelectionAppearance { get; set; }

        public uint SelectionColor { get; set; }

        public int SelectionTransparency { get; set; }

        /// <summary>
        /// The stored shape itself, so edits through it persist.
        /// </summary>
        public IndexedProperty<int, MapWinGIS.Shape> Shape
        {
            get { return new IndexedProperty<int, MapWinGIS.Shape>(get_Shape); }
        }

        public IndexedProperty<int, int, object> CellValue
        {
            get { return new IndexedProperty<int, int, object>(get_CellValue); }
        }

        /// <summary>
        /// Case is ignored; null when there is no such field.
        /// </summary>
        public IndexedProperty<string, Field> FieldByName
        {
            get { return new IndexedProperty<string, Field>(name => Table.get_Field(Table.FieldIndexByName[name])); }
        }

        /// <summary>
        /// Bounding box of all shapes, a new object on each read.
        /// </summary>
        public Extents Extents
        {
            get { return MapWinGIS.Extents.Of(_records.SelectMany(r => r.Shape.Points).ToList()); }
        }

        /// <summary>
        /// Only in-memory shapefiles: the file name is not used.
        /// </summary>
        public bool CreateNew(string shapefileName, ShpfileType shapefileType)
        {
            _records.Clear();
            Table = new Table();
            ShapefileType = shapefileType;
            return true;
        }

        public MapWinGIS.Shape get_Shape(int shapeIndex)
        {
            return IsShape(shapeIndex) ? _records[shapeIndex].Shape : null;
        }

        /// <summary>
        /// Appends the shape with an empty attribute row and returns its index.
        /// </summary>
        public int EditAddShape(MapWinGIS.Shape shape)
        {
            // No editing mode is checked here, for shapes or cells. The component's shapefile
            // takes such edits only while it is in editing mode, which CreateNew turns on.
            if (shape == null)
            {
                return -1;
            }

            _records.Add(new Record { Shape = shape });
            Table.AddRow();
            return _records.Count - 1;
        }

        /// <summary>
        /// Removes the shape and its row; later indices shift down.
        /// </summary>
        public bool EditDeleteShape(int shapeIndex)
        {
            if (!IsShape(shapeIndex))
            {
                return false;
            }

            _records.RemoveAt(shapeIndex);
            Table.RemoveRow(shapeIndex);
            return true;
        }

        public int EditAddField(string name, FieldType type, int precision, int width)
        {
            return Table.EditAddField(name, type, precision, width);
        }

        public bool EditDeleteField(int fieldIndex)
        {
            return Table.EditDeleteField(fieldIndex);
        }

        public Field get_Field(int fieldIndex)
        {
            return Table.get_Field(fieldIndex);
        }

        public bool EditCellValue(int fieldIndex, int shapeIndex, object newVal)
        {
            return Table.EditCellValue(fieldIndex, shapeIndex, newVal);
        }

        public object get_CellValue(int fieldIndex, int shapeIndex)
        {
            return Table.get_CellValue(fieldIndex, shapeIndex);
        }

        public bool get_ShapeSelected(int shapeIndex)
        {
            return IsShape(shapeIndex) && _records[shapeIndex].Selected;
        }

        public void set_ShapeSelected(int shapeIndex, bool selected)
        {
            if (IsShape(shapeIndex))
            {
                _records[shapeIndex].Selected = selected;
            }
        }

        public bool get_ShapeVisible(int shapeIndex)
        {
            return IsShape(shapeIndex) && _records[shapeIndex].Visible;
        }

        public void set_ShapeVisible(int shapeIndex, bool visible)
        {
            if (IsShape(shapeIndex))
            {
                _records[shapeIndex].Visible = visible;
            }
        }

        public int get_ShapeCategory(int shapeIndex)
        {
            return IsShape(shapeIndex) ? _records[shapeIndex].Category : -1;
        }

        public void set_ShapeCategory(int shapeIndex, int category)
        {
            if (IsShape(shapeIndex))
            {
                _records[shapeIndex].Category = category;
            }
        }

        public void SelectNone()
        {
            _records.ForEach(r => r.Selected = false);
        }

        /// <summary>
        /// The box grown by the tolerance: INTERSECTION gives the shapes whose geometry touches it,
        /// INCLUSION those whose extents lie inside it. result is an int[] of shape indices.
        /// </summary>
        public bool SelectShapes(Extents boundBox, double tolerance, SelectMode selectMode, ref object result)
        {
            var box = boundBox.ToEnvelope();
            box.ExpandBy(tolerance);
            var boxGeometry = Factory.ToGeometry(box);
            var selected = new List<int>();
            for (int i = 0; i < _records.Count; i++)
            {
                var shape = _records[i].Shape;
                bool hit = selectMode == SelectMode.INTERSECTION
                    ? shape.NumPoints > 0 && shape.ToGeometry().Intersects(boxGeometry)
                    : shape.NumPoints > 0 && box.Contains(shape.Extents.ToEnvelope());
                if (hit)
                {
                    selected.Add(i);
                }
            }

            result = selected.ToArray();
            return selected.Count > 0;
        }

        /// <summary>
        /// The vertex nearest to (x, y) within maxDistance; false when there is none.
        /// </summary>
        public bool GetClosestVertex(double x, double y, double maxDistance, out int shapeIndex, out int pointIndex, out double distance)
        {
            shapeIndex = -1;
            pointIndex = -1;
            distance = double.MaxValue;
            for (int i = 0; i < _records.Count; i++)
            {
                var points = _records[i].Shape.Points;
                for (int j = 0; j < points.Count; j++)
                {
                    double d = Math.Sqrt(Math.Pow(points[j].x - x, 2) + Math.Pow(points[j].y - y, 2));
                    if (d <= maxDistance && d < distance)
                    {
                        distance = d;
                        shapeIndex = i;
                        pointIndex = j;
                    }
                }
            }

            return shapeIndex != -1;
        }

        private bool IsShape(int shapeIndex)
        {
            return shapeIndex >= 0 && shapeIndex < _records.Count;
        }

        private sealed class Record
        {
            public MapWinGIS.Shape Shape;
            public bool Selected;
            public bool Visible = true;
            public int Category = -1;
        }
    }
}
