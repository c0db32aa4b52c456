/*
 * Turns angles in decimal degrees into text and parses degree text back into numbers. FormatAngle
 * can first fold the angle into the range -180..180 with AdjustAngle, then FormatAngleCore rounds
 * it to whole, half or tenth degrees, or splits it into degrees, minutes and seconds, carrying any
 * rounding overflow upward. A second FormatAngle overload maps MapWinGIS angle modes onto these
 * formats without folding. NormalizeAzimuth shifts an azimuth by one turn, and ParseDegree reads
 * either plain numbers or degree-and-minute text.
 */
using System;

namespace Pelrovio.Core.Helpers
{
    public static class DegreeHelper
    {
        public static string FormatAngle(double angle, AngleFormat format = AngleFormat.Seconds, bool adjustValue = true)
        {
            // Folding is on by default; callers that pass false get the value formatted as given.
            if (adjustValue)
            {
                angle = AdjustAngle(angle);
            }

            return FormatAngleCore(angle, format);
        }

        private static double AdjustAngle(double angle)
        {
            // Adds or subtracts whole turns until the angle lies in -180..180: 190 becomes -170
            // and -540 becomes -180, while exactly 180 is kept.
            while (angle < -180)
            {
                angle += 360;
            }

            while (angle > 180)
            {
                angle -= 360;
            }

            return angle;
        }

        private static string FormatAngleCore(double angle, AngleFormat format = AngleFormat.Seconds)
        {
            switch (format)
            {
                case AngleFormat.Degrees:
                    {
                        int angleInDegrees = (int)Math.Round(angle, MidpointRounding.AwayFromZero);
                        return string.Format("{0}°", angleInDegrees);
                    }

                case AngleFormat.Degrees05:
                    {
                        // Rounding twice the angle gives the nearest half degree: 12.3 doubles to
                        // 24.6, rounds to 25 and prints as 12.5°. ToString uses the current
                        // culture's decimal separator.
                        int angleInDegrees05 = (int)Math.Round(angle * 2, MidpointRounding.AwayFromZero);
                        return string.Format("{0}°", (angleInDegrees05 / 2.0).ToString("0.0"));
                    }

                case AngleFormat.Degrees01:
                    {
                        // Same idea in tenths: 12.34 becomes 123.4, rounds to 123 and prints as
                        // 12.3°.
                        int angleInDegrees01 = (int)Math.Round(angle * 10, MidpointRounding.AwayFromZero);
                        return string.Format("{0}°", (angleInDegrees01 / 10.0).ToString("0.0"));
                    }

                case AngleFormat.DegreesWithDecimals:
                    {
                        return string.Format("{0:0.000000000}°", angle);
                    }

                default:
                    {
                        // The integer cast truncates toward zero, so the remainder keeps the
                        // angle's sign, and for negative angles the minutes and seconds come out
                        // negative as well.
                        int degrees = (int)angle;
                        double angleCut = angle - degrees;

                        if (format == AngleFormat.Minutes)
                        {
                            int minutes = (int)Math.Round(60 * angleCut, MidpointRounding.AwayFromZero);
                            // Rounding can reach 60 minutes (-60 for negative angles), which is
                            // carried into degrees. Example: 10.9999 gives 59.994, rounded to 60,
                            // shown as 11° 00'.
                            if (Math.Abs(minutes) == 60)
                            {
                                degrees += minutes / 60;
                                minutes = 0;
                            }
                            return string.Format("{0}° {1}'", degrees, minutes.ToString("D2"));
                        }

                        // Example for Seconds: 10.5125 gives degrees 10 and remainder 0.5125;
                        // minutes truncate to 30, the remainder drops to 0.0125 and becomes 45
                        // seconds, shown as 10° 30' 45".
                        int min = (int)(60 * angleCut);
                        angleCut -= min / 60.0;
                        double seconds = angleCut * 3600;
                        // Seconds are rounded to hundredths first, so 44.996 becomes 45.00. The
                        // hundredths then come from the fractional part and the whole seconds are
                        // floored so the two parts do not overlap. The comma separator is fixed
                        // and does not follow the culture.
                        seconds = (format == AngleFormat.SecondsWithDecimals) ? Math.Round(seconds, 2, MidpointRounding.AwayFromZero) : seconds;
                        string secondsPart = (format == AngleFormat.SecondsWithDecimals) ? ((int)(seconds % 1 * 100 + 0.5)).ToString("D2") : "";
                        seconds = (format == AngleFormat.SecondsWithDecimals) ? Math.Floor(seconds) : Math.Round(seconds);
                        // Seconds rounded to a whole minute are carried into minutes, and minutes
                        // into degrees.
                        if (Math.Abs(seconds) == 60)
                        {
                            min += (int)seconds / 60;
                            seconds = 0;
                        }
                        if (Math.Abs(min) == 60)
                        {
                            degrees += min / 60;
                            min = 0;
                        }
                        // Whole-second formats leave secondsPart empty, so the first pattern is
                        // used and its {3} adds nothing.
                        return string.IsNullOrEmpty(secondsPart) ?
                            string.Format("{0}° {1:D2}' {2:D2}\"{3}", degrees, min, (int)seconds, secondsPart) :
                            string.Format("{0}° {1:D2}' {2:D2},{3}\"", degrees, min, (int)seconds, secondsPart);
                    }
            }
        }

        /// <summary>
        /// Maps afDegrees to half degrees, afMinutes to tenths of a degree and afSeconds to degrees
        /// and minutes; any other mode yields an empty string. The angle is not folded.
        /// </summary>
        public static string FormatAngle(MapWinGIS.tkAngleFormat mode, double angle)
        {
            switch (mode)
            {
                case MapWinGIS.tkAngleFormat.afDegrees:
                    return FormatAngle(angle, AngleFormat.Degrees05, false);
                case MapWinGIS.tkAngleFormat.afMinutes:
                    return FormatAngle(angle, AngleFormat.Degrees01, false);
                case MapWinGIS.tkAngleFormat.afSeconds:
                    return FormatAngle(angle, AngleFormat.Minutes, false);
            }

            return "";
        }

        /// <summary>
        /// Adds or subtracts 360 at most once: 370 becomes 10 and -30 becomes 330, while 360 itself
        /// is returned unchanged.
        /// </summary>
        public static double NormalizeAzimuth(double angle)
        {
            if (angle > 360)
	        {
		        angle -= 360;
	        }
	        if (angle < 0)
	        {
		        angle += 360;
	        }

            return angle;
        }

        public static bool ParseDegree(string s, out double degrees)
        {
            // Defaults to reading degree-and-minute text.
            return ParseDegree(s, true, out degrees);
        }

        public static bool ParseDegree(string s, bool hasMinutes, out double degrees)
        {
            if (hasMinutes)
            {
                s = s.Replace("'", "");

                int i = s.IndexOf('°');
                // After apostrophes are removed, text before the degree sign is the degrees and
                // text after it the minutes; both must parse with the current culture, so 12° with
                // nothing after it returns false.
                if (i != -1)
                {
                    double min;
                    bool r1 = double.TryParse(s.Substring(0, i), out degrees);
                    bool r2 = double.TryParse(s.Substring(i + 1), out min);

                    if (r1 && r2)
                    {
                        // The minutes take the sign of the degrees. For zero degrees the text is
                        // checked instead, since -0 equals 0: -0° 30' gives -0.5, and -12° 30'
                        // gives -12.5.
                        if (degrees > 0 || (degrees == 0 && !s.Substring(0, i).Trim().StartsWith("-")))
                        {
                            degrees += min / 60;
                        }
                        else
                        {
                            degrees -= min / 60;
                        }
                        return true;
                    }
                }
                else
                {
                    // Without a degree sign the whole text is read as decimal degrees.
                    return double.TryParse(s, out degrees);                    
                }
            }
            else
            {
                // In this mode a degree sign is simply dropped before parsing.
                s = s.Replace("°", "");
                if (double.TryParse(s, out degrees))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
