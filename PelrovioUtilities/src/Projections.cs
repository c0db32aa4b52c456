using System.Linq;
using MapWinGIS;

namespace Pelrovio.Utilities
{
    /// <summary>
    /// Provides commonly used projections.
    /// </summary>
    public static class Projections
    {
        #region Public properties

        /// <summary>
        /// Gets Google Mercator projection in Proj4 format.
        /// </summary>
        public static string GoogleMercator
        {
            // https://en.wikipedia.org/wiki/Web_Mercator_projection#Formulas
            // Identical parameter set as http://epsg.io/900913
            get { return "+proj=merc +a=6378137 +b=6378137 +lat_ts=0.0 +lon_0=0.0 +x_0=0.0 +y_0=0 +k=1.0 +units=m +nadgrids=@null +wktext  +no_defs"; }
        }

        /// <summary>
        /// Gets transfomation from Google Mercator to WGS84
        /// </summary>
        public static GeoProjection GoogleMercatorToWgs84
        {
            // This is a single shared instance that has already been prepared to transform into
            // WGS84.
            get { return _projGoogleMercator; }
        }

        /// <summary>
        /// Gets the WGS84 projection in Proj4 format.
        /// </summary>
        public static string Wgs84
        {
            get { return "+proj=longlat +ellps=WGS84 +datum=WGS84 +no_defs "; }
        }
        
        /// <summary>
        /// Gets transfomation from WGS84 to Google Mercator.
        /// </summary>
        public static GeoProjection Wgs84ToGoogleMercator
        {
            // This is a single shared instance that has already been prepared to transform into
            // Web Mercator.
            get { return _projWgs84; }
        }

        #endregion

        #region Custructors

        /// <summary>
        /// Initializes a new instance of the Projections class.
        /// </summary>
        static Projections()
        {
            // Web Mercator uses a sphere (a = b = 6378137) with no datum shift, so its definition
            // differs from the WGS84 ellipsoid.
            _projGoogleMercator = new GeoProjection();
            _projGoogleMercator.ImportFromProj4(GoogleMercator);
            _projWgs84 = new GeoProjection();
            _projWgs84.ImportFromProj4(Wgs84);

            // Each projection is prepared to transform into the other once, before first use. Both
            // properties rely on this.
            _projGoogleMercator.StartTransform(_projWgs84);
            _projWgs84.StartTransform(_projGoogleMercator);
        }

        #endregion

        #region Private fields

        private static GeoProjection _projGoogleMercator;
        private static GeoProjection _projWgs84;

        #endregion
    }
}
