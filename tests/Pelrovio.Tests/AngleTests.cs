/*
 * Pins down, by example, how angles are formatted, parsed and normalized, how azimuths turn into
 * rumbs, and how plane azimuths, inner angles and segment crossings come out, mostly through
 * DegreeHelper, GeometryHelper and Rumb. One test goes through a new map's edit shape to show a
 * magnetic correction shifting segment angles. D and P build the two point types the geometry
 * overloads take.
 */
using MapWinGIS;
using Pelrovio.Core;
using Pelrovio.Core.Helpers;
using Pelrovio.Core.Model;
using Xunit;

namespace Pelrovio.Tests
{
    public class AngleTests
    {
        [Fact]
        public void AnglesInEveryFormat()
        {
            // Each format rounds its own way: Degrees to whole degrees (12.6 to 13), Degrees05 to
            // half degrees (12.3 to 12,5), Degrees01 to tenths, all with a comma decimal.
            Assert.Equal("13°", DegreeHelper.FormatAngle(12.6, AngleFormat.Degrees));
            Assert.Equal("12,5°", DegreeHelper.FormatAngle(12.3, AngleFormat.Degrees05));
            Assert.Equal("12,3°", DegreeHelper.FormatAngle(12.34, AngleFormat.Degrees01));
            Assert.Equal("12,500000000°", DegreeHelper.FormatAngle(12.5, AngleFormat.DegreesWithDecimals));
            Assert.Equal("10° 30'", DegreeHelper.FormatAngle(10.5, AngleFormat.Minutes));
            // 10.5125 is 10° and 0.5125·60 = 30.75 minutes, so 30' 45"; with no format the seconds
            // form is expected. 10.51251 gives 45.036 seconds, shown as 45,04.
            Assert.Equal("10° 30' 45\"", DegreeHelper.FormatAngle(10.5125));
            Assert.Equal("10° 30' 45,04\"", DegreeHelper.FormatAngle(10.51251, AngleFormat.SecondsWithDecimals));

            // Through tkAngleFormat, afDegrees is expected to round to half degrees, afMinutes to
            // tenths, afSeconds to give degrees and minutes, and the value 9 an empty string.
            Assert.Equal("12,5°", DegreeHelper.FormatAngle(tkAngleFormat.afDegrees, 12.3));
            Assert.Equal("12,3°", DegreeHelper.FormatAngle(tkAngleFormat.afMinutes, 12.34));
            Assert.Equal("10° 30'", DegreeHelper.FormatAngle(tkAngleFormat.afSeconds, 10.5));
            Assert.Equal("", DegreeHelper.FormatAngle((tkAngleFormat)9, 10.5));
        }

        [Fact]
        public void AngleFormattingRules()
        {
            // Minutes rounding up to 60 are carried into degrees.
            Assert.Equal("11° 00'", DegreeHelper.FormatAngle(10.9999, AngleFormat.Minutes));
            // Seconds round to hundredths before they are split.
            Assert.Equal("10° 30' 45,00\"", DegreeHelper.FormatAngle(10.5 + 44.996 / 3600, AngleFormat.SecondsWithDecimals));
            // Angles are wrapped into [-180, 180] unless told not to.
            Assert.Equal("-170°", DegreeHelper.FormatAngle(190, AngleFormat.Degrees));
            // The third argument false turns wrapping off, so 190 stays 190.
            Assert.Equal("190°", DegreeHelper.FormatAngle(190, AngleFormat.Degrees, false));
            // Negative angles keep the sign on every part.
            Assert.Equal("-10° -30' -45\"", DegreeHelper.FormatAngle(-10.5125));

            // 370 comes down to 10 and -30 up to 330, but 360 is kept as 360, not 0.
            Assert.Equal(10, DegreeHelper.NormalizeAzimuth(370));
            Assert.Equal(330, DegreeHelper.NormalizeAzimuth(-30));
            Assert.Equal(360, DegreeHelper.NormalizeAzimuth(360));
        }

        [Fact]
        public void DegreesParseWithAndWithoutMinutes()
        {
            double d;
            Assert.True(DegreeHelper.ParseDegree("12° 30'", out d));
            Assert.Equal(12.5, d, 9);
            Assert.True(DegreeHelper.ParseDegree("-12° 30'", out d));
            Assert.Equal(-12.5, d, 9);
            // -0.5 can only come out if the minus is read from the text, since a degree part of -0
            // carries no sign.
            Assert.True(DegreeHelper.ParseDegree("-0° 30'", out d));
            Assert.Equal(-0.5, d, 9);
            Assert.True(DegreeHelper.ParseDegree("12,25", out d));
            Assert.Equal(12.25, d, 9);
            Assert.True(DegreeHelper.ParseDegree("7,5°", false, out d));
            Assert.Equal(7.5, d, 9);
            Assert.False(DegreeHelper.ParseDegree("СВ° 12'", out d));
            Assert.False(DegreeHelper.ParseDegree("нет", false, out d));
        }

        [Fact]
        public void PlaneGeometry()
        {
            // With true the result is 350 + 180 − 160 = 370, with false 350 − 180 + 160 = 330;
            // neither is brought back into 0–360.
            Assert.Equal(370, GeometryHelper.AzimuthByInnerAngle(350, 160, true));
            Assert.Equal(330, GeometryHelper.AzimuthByInnerAngle(350, 160, false));

            // The offset (dx, dy) is measured clockwise from +Y: (1, 0) is 90, (−1, 1) is 315, and
            // the zero offset gives 0.
            Assert.Equal(0, GeometryHelper.GetAzimuth(0, 1), 9);
            Assert.Equal(90, GeometryHelper.GetAzimuth(1, 0), 9);
            Assert.Equal(180, GeometryHelper.GetAzimuth(0, -1), 9);
            Assert.Equal(270, GeometryHelper.GetAzimuth(-1, 0), 9);
            Assert.Equal(315, GeometryHelper.GetAzimuth(-1, 1), 9);
            Assert.Equal(0, GeometryHelper.GetAzimuth(0, 0), 9);

            // A square walked clockwise has right inner angles; across north (350 then 10) too.
            Assert.Equal(90, GeometryHelper.GetInnerAngle(D(0, 0), D(0, 10), D(10, 10), true), 9);
            Assert.Equal(270, GeometryHelper.GetInnerAngle(D(0, 0), D(0, 10), D(10, 10), false), 9);
            Assert.Equal(90, GeometryHelper.GetInnerAngle(P(0, 0), P(0, 10), P(10, 10), true), 9);
            // 1.7633 is about 10·tan 10°, so from the vertex the legs lie at azimuths 170 and 10
            // and the angle between them is 160; only 3 places are checked since the coordinate is
            // rounded.
            Assert.Equal(160, GeometryHelper.GetInnerAngle(D(1.7633, -10), D(0, 0), D(1.7633, 10), true), 3);

            var moved = GeometryHelper.PointByAzimuth(100, 200, 90, 10);
            Assert.Equal(110, moved.X, 9);
            Assert.Equal(200, moved.Y, 9);
        }

        [Fact]
        public void SegmentsIntersectOnlyWithinTheirEnds()
        {
            DoublePoint cross;
            Assert.True(GeometryHelper.LineIntersection(D(0, 0), D(10, 10), D(0, 10), D(10, 0), out cross));
            Assert.Equal(5, cross.X, 9);
            Assert.Equal(5, cross.Y, 9);

            // A shared end point (10, 0) counts as a crossing; parallel segments do not, nor do
            // lines crossing at (5, 5), beyond the first segment's end (4, 4).
            Assert.True(GeometryHelper.LineIntersection(D(0, 0), D(10, 0), D(10, 0), D(10, 5), out cross));
            Assert.False(GeometryHelper.LineIntersection(D(0, 0), D(10, 0), D(0, 5), D(10, 5), out cross));
            Assert.False(GeometryHelper.LineIntersection(D(0, 0), D(4, 4), D(0, 10), D(10, 0), out cross));
        }

        [Fact]
        public void EditShapeAnglesAndMagnetCorrection()
        {
            var map = Maps.NewMap();
            var editShape = map.EditShape;
            // The ring repeats its first point; walked (0,0), (0,100), (100,100) it turns
            // clockwise, so vertex 1 has a 90° inner angle and segment 1, heading east, an angle
            // of 90.
            editShape.SetShape(Maps.Polygon(0, 0, 0, 100, 100, 100, 100, 0, 0, 0));

            Assert.Equal(90, editShape.GetInnerAngle(1, true), 9);
            Assert.Equal(90, editShape.SegmentAngle[1], 9);

            // A correction of 5 for digitized input is taken off segment angles: 90 − 5 = 85.
            editShape.UpdateMagnetCorrection(5, PolygonInput.Digitizing);
            Assert.Equal(85, editShape.SegmentAngle[1], 9);
        }

        [Fact]
        public void RumbsAndAzimuths()
        {
            // The rumb angle is measured from north or south, whichever is nearer: 120 gives SE
            // 180 − 120 = 60, 210 gives SW 30, 300 gives NW 360 − 300 = 60; ToAzimuth must return
            // the azimuth.
            var cases = new[] { (30.0, RumbDirection.NE, 30.0), (120, RumbDirection.SE, 60), (210, RumbDirection.SW, 30), (300, RumbDirection.NW, 60) };
            foreach (var (azimuth, direction, angle) in cases)
            {
                var rumb = Rumb.AzimuthToRumb(azimuth);
                Assert.Equal(direction, rumb.Direction);
                Assert.Equal(angle, rumb.Angle, 9);
                Assert.Equal(azimuth, rumb.ToAzimuth(), 9);
            }

            var turned = Rumb.AzimuthToRumb(370);
            Assert.Equal(RumbDirection.NE, turned.Direction);
            Assert.Equal(10, turned.Angle, 9);

            // With afMinutes the rumb angle is written to tenths, as FormatAngle does.
            Assert.Equal("ЮВ", Rumb.AzimuthToRumb(120).LocalName);
            Assert.Equal("ЮВ 60,0°", Rumb.AzimuthToRumb(120).ToLocalString(tkAngleFormat.afMinutes));
            // Local names match regardless of case; a string matching no rumb gives NE.
            Assert.Equal(RumbDirection.SW, Rumb.DirectionByLocalString("юз"));
            Assert.Equal(RumbDirection.NW, Rumb.DirectionByLocalString("СЗ"));
            Assert.Equal(RumbDirection.NE, Rumb.DirectionByLocalString("??"));
        }

        private static DoublePoint D(double x, double y)
        {
            return new DoublePoint { X = x, Y = y };
        }

        private static MapWinGIS.Point P(double x, double y)
        {
            return new MapWinGIS.Point { x = x, y = y };
        }
    }
}
