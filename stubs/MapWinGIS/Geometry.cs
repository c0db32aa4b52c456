// Stand-in for the MapWinGIS component: points, extents and shapes held in memory. Shape
// relations (Intersects, Within) are handed to NetTopologySuite.
using System;
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Geometries;

namespace MapWinGIS
{
    /// <summary>
    /// The component's point also carries Z and M values; this one holds only x and y.
    /// </summary>
    public class Point
    {
        public double x { get; set; }

        public double y { get; set; }
    }

    public class Extents
    {
        /// <summary>
        /// The component's extents also keep M bounds, which this stub lacks.
        /// </summary>
        public double xMin { get; private set; }

        public double yMin { get; private set; }

        public double zMin { get; private set; }

        public double xMax { get; private set; }

        public double yMax { get; private set; }

        public double zMax { get; private set; }

        public void SetBounds(double xMin, double yMin, double zMin, double xMax, double yMax, double zMax)
        {
            this.xMin = xMin;
            this.yMin = yMin;
            this.zMin = zMin;
            this.xMax = xMax;
            this.yMax = yMax;
            this.zMax = zMax;
        }

        public void GetBounds(out double xMin, out double yMin, out double zMin, out double xMax, out double yMax, out double zMax)
        {
            xMin = this.xMin;
            yMin = this.yMin;
            zMin = this.zMin;
            xMax = this.xMax;
            yMax = this.yMax;
            zMax = this.zMax;
        }

        /// <summary>
        /// Moves each side out by dx or dy.
        /// </summary>
        public void Expand(double dx, double dy)
        {
            SetBounds(xMin - dx, yMin - dy, zMin, xMax + dx, yMax + dy, zMax);
        }

        /// <summary>
        /// Points on the edges count as within.
        /// </summary>
        public bool PointIsWithin(double x, double y)
        {
            return x >= xMin && x <= xMax && y >= yMin && y <= yMax;
        }

        /// <summary>
        /// Bounding box of the points; an empty box when there are none.
        /// </summary>
        internal static Extents Of(IList<Point> points)
        {
            var ext = new ExtentsClass();
            if (points.Count > 0)
            {
                ext.SetBounds(points.Min(p => p.x), points.Min(p => p.y), 0, points.Max(p => p.x), points.Max(p => p.y), 0);
            }

            return ext;
        }

        internal Envelope ToEnvelope()
        {
            return new Envelope(xMin, xMax, yMin, yMax);
        }
    }

    public class ExtentsClass : Extents
    {
    }

    public class Shape
    {
        private static readonly GeometryFactory Factory = new GeometryFactory();

        private readonly List<MapWinGIS.Point> _points = new List<MapWinGIS.Point>();

        public ShpfileType ShapeType { get; private set; }

        public int NumPoints
        {
            get { return _points.Count; }
        }

        /// <summary>
        /// A copy of the point: changing it does not change the shape.
        /// </summary>
        public IndexedProperty<int, MapWinGIS.Point> Point
        {
            get { return new IndexedProperty<int, MapWinGIS.Point>(get_Point); }
        }

        /// <summary>
        /// Bounding box of the points, a new object on each read.
        /// </summary>
        public Extents Extents
        {
            get { return MapWinGIS.Extents.Of(_points); }
        }

        /// <summary>
        /// Planar area of a polygon in map units squared; other types have none.
        /// </summary>
        public double Area
        {
            get
            {
                if (ToGeometry() is Polygon polygon)
                {
                    return polygon.Area;
                }

                return 0;
            }
        }

        internal List<MapWinGIS.Point> Points
        {
            get { return _points; }
        }

        public bool Create(ShpfileType type)
        {
            ShapeType = type;
            _points.Clear();
            return true;
        }

        public int AddPoint(double x, double y)
        {
            _points.Add(new MapWinGIS.Point { x = x, y = y });
            return _points.Count - 1;
        }

        public MapWinGIS.Point get_Point(int pointIndex)
        {
            if (pointIndex < 0 || pointIndex >= _points.Count)
            {
                return null;
            }

            return new MapWinGIS.Point { x = _points[pointIndex].x, y = _points[pointIndex].y };
        }

        public bool put_XY(int pointIndex, double x, double y)
        {
            if (pointIndex < 0 || pointIndex >= _points.Count)
            {
                return false;
            }

            _points[pointIndex].x = x;
            _points[pointIndex].y = y;
            return true;
        }

        public bool get_XY(int pointIndex, ref double x, ref double y)
        {
            if (pointIndex < 0 || pointIndex >= _points.Count)
            {
                return false;
            }

            x = _points[pointIndex].x;
            y = _points[pointIndex].y;
            return true;
        }

        public Shape Clone()
        {
            var shape = new ShapeClass();
            shape.Create(ShapeType);
            foreach (var p in _points)
            {
                shape.AddPoint(p.x, p.y);
            }

            return shape;
        }

        public bool Intersects(Shape other)
        {
            return ToGeometry().Intersects(other.ToGeometry());
        }

        public bool Within(Shape other)
        {
            return ToGeometry().Within(other.ToGeometry());
        }

        /// <summary>
        /// Treats all points as one part, so a polygon is one ring with no holes. The component's
        /// shapes can hold several parts, which this stub does not model, so Area, Intersects and
        /// Within here see only that single ring or line.
        /// </summary>
        internal Geometry ToGeometry()
        {
            var coords = _points.Select(p => new Coordinate(p.x, p.y)).ToList();
            if (coords.Count == 0)
            {
                return Factory.CreateGeometryCollection();
            }

            switch (ShapeType)
            {
                case ShpfileType.SHP_POLYGON:
                case ShpfileType.SHP_POLYGONZ:
                case ShpfileType.SHP_POLYGONM:
                    if (!coords[0].Equals2D(coords[coords.Count - 1]))
                    {
                        coords.Add(coords[0].Copy());
                    }

                    if (coords.Count >= 4)
                    {
                        return Factory.CreatePolygon(coords.ToArray());
                    }

                    coords.RemoveAt(coords.Count - 1);
                    break;
                case ShpfileType.SHP_POINT:
                case ShpfileType.SHP_POINTZ:
                case ShpfileType.SHP_POINTM:
                case ShpfileType.SHP_MULTIPOINT:
                case ShpfileType.SHP_MULTIPOINTZ:
                case ShpfileType.SHP_MULTIPOINTM:
                    return coords.Count == 1 ? (Geometry)Factory.CreatePoint(coords[0]) : Factory.CreateMultiPointFromCoords(coords.ToArray());
            }

            return coords.Count == 1 ? (Geometry)Factory.CreatePoint(coords[0]) : Factory.CreateLineString(coords.ToArray());
        }
    }

    public class ShapeClass : Shape
    {
    }
}
