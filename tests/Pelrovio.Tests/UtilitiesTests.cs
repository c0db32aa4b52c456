/*
 * Tests the helpers in Pelrovio.Utilities and Core. Least squares is checked both for the best
 * intersection of lines and for an affine fit between point pairs. WGS84 and Web Mercator
 * conversion is checked directly and through a map object's position in degrees. The rest covers
 * XML and UTF-8 round trips, number text in Russian culture, cross-thread invoke, events and small
 * drawing and control helpers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MapWinGIS;
using Pelrovio.Core.Database;
using Pelrovio.Core.Helpers;
using Pelrovio.Core.Model;
using Pelrovio.Harvest.Model;
using Pelrovio.Utilities;
using Xunit;

namespace Pelrovio.Tests
{
    public class UtilitiesTests
    {
        [Fact]
        public void LinesMeetAtTheirBestIntersection()
        {
            // Read as A*x + B*y = C: after dividing by 2 the first line is x = 2, the second y =
            // 3, and the third x + y = 5. All three meet exactly at (2, 3).
            var x = new LineCoeff { A = 2, B = 0, C = 4 };
            x.DivideBy(2);
            var lines = new List<LineCoeff> { x, new LineCoeff { A = 0, B = 1, C = 3 }, new LineCoeff { A = 1, B = 1, C = 5 } };

            var result = LeastSquares.Calculate(lines);

            Assert.Equal(2, result[0], 9);
            Assert.Equal(3, result[1], 9);
        }

        [Fact]
        public void AffineFitOfPointPairs()
        {
            var source = new List<MapWinGIS.Point> { P(0, 0), P(1, 0), P(0, 1) };
            var target = new List<MapWinGIS.Point> { P(10, 20), P(11, 20), P(10, 21) };

            var result = LeastSquares.Calculate(source, target);

            // The target is the source shifted by (10, 20), so the fit gives x' = 10 + 1x + 0y and
            // y' = 20 + 0x + 1y.
            Assert.Equal(new[] { 10.0, 1, 0, 20, 0, 1 }, result.Select(r => Math.Round(r, 9)).ToArray());
            // Unequal point counts give null.
            Assert.Null(LeastSquares.Calculate(source, target.Take(2).ToList()));
        }

        [Fact]
        public void MinskGoesToWebMercatorAndBack()
        {
            double x = 27.5667, y = 53.9;
            Assert.True(Projections.Wgs84ToGoogleMercator.Transform(ref x, ref y));
            Assert.Equal(3068711, x, 0);
            Assert.Equal(7151240, y, 0);

            Assert.True(Projections.GoogleMercatorToWgs84.Transform(ref x, ref y));
            Assert.Equal(27.5667, x, 6);
            Assert.Equal(53.9, y, 6);

            double lon = 27.5, lat = 90;
            // Latitude 90 has no Mercator y, so Transform reports failure.
            Assert.False(Projections.Wgs84ToGoogleMercator.Transform(ref lon, ref lat));
        }

        [Fact]
        public void MapObjectPositionInDegrees()
        {
            var sf = Maps.NewShapefile(ShpfileType.SHP_POINT, Maps.Point(0, 0));
            var item = new HarvestUnit(sf, 0);

            item.XyDegrees = new DoublePoint { X = 27.5667, Y = 53.9 };
            Assert.Equal(3068711, item.X, 0);
            Assert.Equal(27.5667, item.XyDegrees.X, 6);
            Assert.Equal(53.9, item.XyDegrees.Y, 6);

            item.XyDegrees = new DoublePoint { X = 27.5, Y = 90 };
            // A point that cannot be projected leaves the position as it was.
            Assert.Equal(53.9, item.XyDegrees.Y, 6);
        }

        [Fact]
        public void XmlRoundTrip()
        {
            var xml = Util.SerializeToXml(new ComboValue { Value = 7, Text = "Сосна" });
            var back = Util.DeserializeFromXml<ComboValue>(xml);

            Assert.Equal(7, back.Value);
            Assert.Equal("Сосна", back.Text);
            Assert.Null(Util.DeserializeFromXml<ComboValue>(null));
            Assert.Null(Util.DeserializeFromXml<ComboValue>(string.Empty));
            Assert.Equal("Ель ё", Util.Utf8ByteArrayToString(Util.StringToUtf8ByteArray("Ель ё")));
            // Each Cyrillic letter takes two bytes in UTF-8, so three letters give 6.
            Assert.Equal(6, Util.StringToUtf8ByteArray("Ель").Length);
        }

        [Fact]
        public void NumberTextFollowsTheRussianCulture()
        {
            Assert.Equal(",", Util.DecimalSeparator);
            Assert.Equal("0,50", Util.FormatDouble(0.5, 2));
            // Rounds to the given number of decimals: 5.03198 becomes 5,032.
            Assert.Equal("5,032", Util.FormatDouble(5.03198, 3));
            Assert.Equal("00042", Util.PadWithZeros("42", 5));
            Assert.Equal("123456", Util.PadWithZeros("123456", 5));
            // The point becomes a comma, and the comma already there is left as it is.
            Assert.Equal("1,000,5", Util.FixDecimalSeparator("1,000.5"));
            Assert.Equal(2, Util.IndexOfFirstDigit("кв7"));
            Assert.Equal(-1, Util.IndexOfFirstDigit("нет"));
        }

        [Fact]
        public void InvokeHelpersReachTheControl()
        {
            using (var control = new Control())
            {
                control.CreateControl();
                string got = null;
                Util.SafeInvoke(control, (string s) => got = s, "прямо");
                Assert.Equal("прямо", got);

                bool called = false;
                Util.SafeInvoke(control, () => called = true);
                Assert.True(called);

                // From another thread the call is queued for the control's own thread.
                var worker = new Thread(() => Util.SafeInvoke(control, (string s) => got = s, "очередь"));
                worker.Start();
                // Join can return only because SafeInvoke does not wait for the control's thread.
                // The loop then pumps messages for up to 50 times 10 ms until the queued update
                // arrives.
                worker.Join();
                for (int i = 0; i < 50 && got != "очередь"; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }

                Assert.Equal("очередь", got);

                // Exceptions from the action are swallowed.
                Util.SafeInvoke(control, () => { throw new InvalidOperationException(); });
            }
        }

        [Fact]
        public void EventAndDrawingHelpers()
        {
            EventArgs seen = null;
            var args = new EventArgs();
            Util.FireEvent(this, (s, e) => seen = e, args);
            Assert.Same(args, seen);
            // A null handler is skipped without error.
            Util.FireEvent<EventArgs>(this, null, args);

            var visited = new List<string>();
            var list = new List<string> { "а", "б" };
            Assert.Same(list, list.Run(visited.Add));
            Assert.Equal(list, visited);

            using (var font = new Font(FontFamily.GenericSansSerif, 10))
            using (var scaled = Util.ScaleFont(font, 1.5f))
            {
                // The size is multiplied: 10 * 1.5 = 15.
                Assert.Equal(15, scaled.Size, 3);
            }

            Assert.Null(Util.ScaleFont(null, 2));
            Assert.Same(Util.FakeGraphics, Util.FakeGraphics);
            Assert.Equal(100, Util.FakeGraphics100.DpiX);
            Assert.False(Util.DesignMode);
            Assert.False(Util.IsWinXp());

            var from = new Control { Left = 5, Top = 6, Width = 70, Height = 80 };
            var to = new Control();
            ControlUtils.MakeSameSize(from, to);
            // Position and size are both copied, not only the size.
            Assert.Equal(from.Bounds, to.Bounds);
        }

        /// <summary>
        /// Qualified because both MapWinGIS and System.Drawing declare a Point type and both
        /// namespaces are imported here.
        /// </summary>
        private static MapWinGIS.Point P(double x, double y)
        {
            return new MapWinGIS.Point { x = x, y = y };
        }
    }
}
