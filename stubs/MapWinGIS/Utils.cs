// Stand-in for the MapWinGIS component: its projection and utility objects, limited to the spherical
// Mercator and geographic definitions the project uses.
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;

namespace MapWinGIS
{
    public class GeoProjection
    {
        private bool _geographic;
        private double _radius;
        private GeoProjection _target;

        /// <summary>
        /// Understands spherical Mercator ("+proj=merc" with its "+a") and "+proj=longlat"; any
        /// other definition gives false.
        /// </summary>
        public bool ImportFromProj4(string proj)
        {
            _radius = 0;
            _geographic = false;
            var radius = Regex.Match(proj ?? string.Empty, @"\+a=([0-9.]+)");
            if (proj != null && proj.Contains("+proj=merc") && radius.Success)
            {
                _radius = double.Parse(radius.Groups[1].Value, CultureInfo.InvariantCulture);
                return true;
            }

            _geographic = proj != null && proj.Contains("+proj=longlat");
            return _geographic;
        }

        public bool StartTransform(GeoProjection target)
        {
            _target = IsDefined && target != null && target.IsDefined ? target : null;
            return _target != null;
        }

        /// <summary>
        /// False when no transform was started or the point cannot be converted.
        /// </summary>
        public bool Transform(ref double x, ref double y)
        {
            if (_target == null || double.IsNaN(x) || double.IsNaN(y))
            {
                return false;
            }

            if (_geographic == _target._geographic)
            {
                return true;
            }

            return _geographic
                ? WebMercator.FromDegrees(_target._radius, ref x, ref y)
                : WebMercator.ToDegrees(_radius, ref x, ref y);
        }

        private bool IsDefined
        {
            get { return _geographic || _radius > 0; }
        }
    }

    public class Utils
    {
        /// <summary>
        /// The colour's OLE value, 0x00BBGGRR.
        /// </summary>
        public uint ColorByName(tkMapColor name)
        {
            return (uint)ColorTranslator.ToWin32(Color.FromName(name.ToString()));
        }

        /// <summary>
        /// Distance in metres between two points given in degrees.
        /// </summary>
        public double GeodesicDistance(double lat1, double lon1, double lat2, double lon2)
        {
            return WebMercator.Distance(lat1, lon1, lat2, lon2);
        }
    }

    public class UtilsClass : Utils
    {
    }
}
