// Stand-in for the MapWinGIS component: the spherical (Web) Mercator formulas, EPSG:3857, that
// its projections, measuring and map control use here.
using System;
using System.Collections.Generic;

namespace MapWinGIS
{
    internal static class WebMercator
    {
        internal const double Radius = 6378137.0;

        /// <summary>
        /// Latitude at which the square Web Mercator world ends.
        /// </summary>
        internal const double MaxLatitude = 85.05112877980659;

        internal static bool ToDegrees(double radius, ref double x, ref double y)
        {
            if (double.IsNaN(x) || double.IsNaN(y) || double.IsInfinity(x) || double.IsInfinity(y))
            {
                return false;
            }

            x = x / radius * 180.0 / Math.PI;
            y = (2 * Math.Atan(Math.Exp(y / radius)) - Math.PI / 2) * 180.0 / Math.PI;
            return true;
        }

        internal static bool FromDegrees(double radius, ref double lon, ref double lat)
        {
            if (double.IsNaN(lon) || double.IsNaN(lat) || double.IsInfinity(lon) || Math.Abs(lat) > MaxLatitude)
            {
                return false;
            }

            lon = radius * lon * Math.PI / 180.0;
            lat = radius * Math.Log(Math.Tan(Math.PI / 4 + lat * Math.PI / 360.0));
            return true;
        }

        /// <summary>
        /// Great-circle distance in metres between two points given in degrees.
        /// </summary>
        internal static double Distance(double lat1, double lon1, double lat2, double lon2)
        {
            double f1 = lat1 * Math.PI / 180, f2 = lat2 * Math.PI / 180;
            double df = f2 - f1, dl = (lon2 - lon1) * Math.PI / 180;
            double a = Math.Pow(Math.Sin(df / 2), 2) + Math.Cos(f1) * Math.Cos(f2) * Math.Pow(Math.Sin(dl / 2), 2);
            return 2 * Radius * Math.Asin(Math.Min(1.0, Math.Sqrt(a)));
        }

        /// <summary>
        /// Ground length in metres of a segment given in Web Mercator metres.
        /// </summary>
        internal static double GroundDistance(Point a, Point b)
        {
            double lon1 = a.x, lat1 = a.y, lon2 = b.x, lat2 = b.y;
            ToDegrees(Radius, ref lon1, ref lat1);
            ToDegrees(Radius, ref lon2, ref lat2);
            return Distance(lat1, lon1, lat2, lon2);
        }

        /// <summary>
        /// Ground area in square metres of a ring given in Web Mercator metres, on the sphere.
        /// </summary>
        internal static double GroundArea(IList<Point> ring)
        {
            double sum = 0;
            for (int i = 0; i < ring.Count; i++)
            {
                double lon1 = ring[i].x, lat1 = ring[i].y;
                double lon2 = ring[(i + 1) % ring.Count].x, lat2 = ring[(i + 1) % ring.Count].y;
                ToDegrees(Radius, ref lon1, ref lat1);
                ToDegrees(Radius, ref lon2, ref lat2);
                sum += (lon2 - lon1) * Math.PI / 180
                    * (2 + Math.Sin(lat1 * Math.PI / 180) + Math.Sin(lat2 * Math.PI / 180));
            }

            return Math.Abs(sum * Radius * Radius / 2);
        }
    }
}
