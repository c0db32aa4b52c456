// Stand-in for the MapWinGIS component: the edit shape that measures a tie line and polygon on the
// ground (coordinates in Web Mercator, EPSG:3857), and the list of active shapes. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace MapWinGIS
{
    public class EditShape
    {
        private readonly List<Point> _points = new List<Point>();

        public ShpfileType ShapeType { get; set; }

        /// <summary>
        /// Points before this index are a tie line; the polygon starts here.
        /// </summary>
        public int FirstPolygonPointIndex { get; set; }

        public double AngleCorrection { get; set; }

        public tkAngleFormat AngleFormat { get; set; }

        public int AreaRounding { get; set; }

        public int LengthRounding { get; set; }

        public tkAreaDisplayMode AreaDisplayMode { get; set; }

        public bool MixedLinePolyMode { get; set; }

        public bool CreationMode { get; set; }

        public bool DrawLabelsOnly { get; set; }

        public int NumPoints
        {
            get { return _points.Count; }
        }

        /// <summary>
        /// Ground area in square metres of the polygon from FirstPolygonPointIndex on.
        /// </summary>
        public double Area
        {
            get
            {
                int first = Math.Max(0, FirstPolygonPointIndex);
                return first < _points.Count ? WebMercator.GroundArea(_points.GetRange(first, _points.Count - first)) : 0;
            }
        }

        /// <summary>
        /// Ground length in metres of segment i, from point i to point i + 1.
        /// </summary>
        public IndexedProperty<int, double> SegmentLength
        {
            get { return new IndexedProperty<int, double>(i => IsSegment(i) ? WebMercator.GroundDistance(_points[i], _points[i + 1]) : 0); }
        }

        /// <summary>
        /// Azimuth of segment i in degrees, clockwise from north, plus AngleCorrection.
        /// </summary>
        public IndexedProperty<int, double> SegmentAngle
        {
            get
            {
                return new IndexedProperty<int, double>(i =>
                {
                    if (!IsSegment(i))
                    {
                        return 0;
                    }

                    double azimuth = Math.Atan2(_points[i + 1].x - _points[i].x, _points[i + 1].y - _points[i].y) * 180 / Math.PI;
                    return (azimuth < 0 ? azimuth + 360 : azimuth) + AngleCorrection;
                });
            }
        }

        public bool SetShape(Shape shape)
        {
            _points.Clear();
            foreach (var p in shape.Points)
            {
                _points.Add(new Point { x = p.x, y = p.y });
            }

            return true;
        }

        public void Clear()
        {
            _points.Clear();
            FirstPolygonPointIndex = 0;
        }

        public bool get_PointXY(int pointIndex, out double x, out double y)
        {
            bool exists = pointIndex >= 0 && pointIndex < _points.Count;
            x = exists ? _points[pointIndex].x : 0;
            y = exists ? _points[pointIndex].y : 0;
            return exists;
        }

        private bool IsSegment(int i)
        {
            return i >= 0 && i + 1 < _points.Count;
        }
    }

    public class ActiveShapes
    {
        private readonly List<EditShape> _shapes = new List<EditShape>();

        public int Count
        {
            get { return _shapes.Count; }
        }

        public EditShape this[int index]
        {
            get { return _shapes[index]; }
        }

        /// <summary>
        /// Makes an edit shape of the shape and returns it.
        /// </summary>
        public EditShape Add(Shape shape, int layerHandle, int shapeIndex)
        {
            var editShape = new EditShape { ShapeType = shape.ShapeType };
            editShape.SetShape(shape);
            _shapes.Add(editShape);
            return editShape;
        }

        public void Remove(int index)
        {
            _shapes.RemoveAt(index);
        }

        public void Clear()
        {
            _shapes.Clear();
        }
    }
}
