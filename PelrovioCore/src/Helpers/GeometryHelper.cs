/*
 * Plane geometry with azimuths in degrees measured clockwise from the positive Y axis. GetAzimuth
 * turns a coordinate difference into such an azimuth through GetPointAngle, GetInnerAngle compares
 * the azimuths into and out of a vertex, and AzimuthByInnerAngle reverses that step to get the
 * next azimuth. PointByAzimuth moves a point along an azimuth, and LineIntersection finds where
 * two segments cross.
 */
using System;
using MapWinGIS;
using Pelrovio.Core.Model;
using Pelrovio.Utilities;

namespace Pelrovio.Core.Helpers
{
    public static class GeometryHelper
    {
        const double INTERSECTION_TOLERANCE = 0.0000001;

        #region Методы
        /// <summary>
        /// Inverse of the private GetInnerAngle: with prevAz 350 and inner angle 200,
        /// counterclockwise gives 370 and clockwise gives 330. The result is not brought back into
        /// 0..360.
        /// </summary>
        public static double AzimuthByInnerAngle(double prevAz, double innerAngle, bool clockwise)
        {
            if (!clockwise)
            {
                return prevAz + (innerAngle - 180);
            }
            else
            {
                return prevAz - (innerAngle - 180);
            }
        }

        public static double GetAzimuth(double x, double y)
        {
            return GetPointAngle(x, y) / Math.PI * 180;
        }

        public static double GetInnerAngle(DoublePoint pntBefore, DoublePoint pntThis, DoublePoint pntAfter, bool clockwise)
        {
            double azimuth1 = GetAzimuth(pntBefore, pntThis);
            double azimuth2 = GetAzimuth(pntThis, pntAfter);
            return GetInnerAngle(azimuth1, azimuth2, clockwise);
        }

        public static double GetInnerAngle(Point pnt1, Point pnt2, Point pnt3, bool clockwise)
        {
            return GetInnerAngle(
                new DoublePoint {X = pnt1.x, Y = pnt1.y},
                new DoublePoint {X = pnt2.x, Y = pnt2.y},
                new DoublePoint {X = pnt3.x, Y = pnt3.y},
                clockwise);
        }

        public static bool LineIntersection(DoublePoint a1, DoublePoint a2, DoublePoint b1, DoublePoint b2, out DoublePoint pntCross)
        {
            pntCross = new DoublePoint();

            // r and s are the positions of the crossing along segment a and segment b, as
            // fractions of their lengths.
            double denominator = ((a1.X - a2.X) * (b2.Y - b1.Y) - (a1.Y - a2.Y) * (b2.X - b1.X));
            double numerator1 = ((a1.X - b1.X) * (b2.Y - b1.Y) - (a1.Y - b1.Y) * (b2.X - b1.X));
            double numerator2 = ((a1.X - a2.X) * (a1.Y - b1.Y) - (a1.Y - a2.Y) * (a1.X - b1.X));

            // Detect coincident lines
            if (Math.Abs(denominator) < INTERSECTION_TOLERANCE)
            {
                // Parallel segments also land here, as their denominator is zero too.
                return false;
            }

            double r = numerator1 / denominator;
            double s = numerator2 / denominator;

            // Both fractions in 0..1 means the crossing lies on both segments, endpoints included;
            // lines that would cross only when extended return false.
            if (r >= 0 && r <= 1 && s >= 0 && s <= 1)
            {
                pntCross.X = a1.X + (r * (a2.X - a1.X));
                pntCross.Y = a1.Y + (r * (a2.Y - a1.Y));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Возвращает координаты точки, найденной по азимуту 
        /// </summary>
        /// <param name="x">координаты исходной точки</param>
        /// <param name="distance">расстояние от исходной точки до новой</param>
        /// <returns>координаты искомой точки</returns>
        public static DoublePoint PointByAzimuth(double x, double y, double azimuth, double distance)
        {
            // Sine drives X and cosine drives Y, so azimuth 0 moves along +Y and 90 along +X: from
            // (0, 0) with azimuth 90 and distance 10 the result is (10, about 0).
            x += distance * Math.Sin(azimuth / 180 * Math.PI);
            y += distance * Math.Cos(azimuth / 180 * Math.PI);
            return new DoublePoint { X = x, Y = y };
        }
        #endregion

        #region Методы-помощники
        private static double GetAzimuth(DoublePoint pnt1, DoublePoint pnt2)
        {
            return GetAzimuth(pnt2.X - pnt1.X, pnt2.Y - pnt1.Y);
        }

        private static double GetInnerAngle(double azimuth1, double azimuth2, bool clockwise)
        {
            // Adds a turn to the smaller azimuth when they differ by more than 180, so the
            // difference is taken the short way: 350 and 10 become 350 and 370, giving 200
            // counterclockwise and 160 clockwise.
            if (azimuth2 - 180 > azimuth1)
            {
                azimuth1 += 360;
            }
            if (azimuth1 - 180 > azimuth2)
            {
                azimuth2 += 360;
            }

            if (!clockwise)
            {
                return 180 + (azimuth2 - azimuth1);
            }
            else
            {
                return 180 + (azimuth1 - azimuth2);
            }
        }

        private static double GetPointAngle(double x, double y)
        {
            // Uses atan(x / y) away from y = 0 and fixes the quadrant: y < 0 adds pi, and x < 0
            // with y > 0 adds a full turn, so the result lies in 0..2pi. Example: (-1, 1) gives
            // -pi/4 + 2pi, which is 315 degrees.
            if (Math.Abs(y) > Util.FLOAT_TOLERANCE)
            {
                double a1 = Math.Atan(x / y);
                if (y < 0)
                {
                    return Math.PI + a1;
                }
                if (x >= 0)
                {
                    return a1;
                }
                return 2 * Math.PI + a1;
            }
            // On the X axis the atan is undefined, so +X is 90 degrees, -X is 270, and the origin
            // gives 0.
            if (x > 0)
            {
                return 0.5 * Math.PI;
            }
            if (x < 0)
            {
                return 1.5 * Math.PI;
            }

            return 0;
        }
        #endregion
    }
}
