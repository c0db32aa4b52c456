namespace Pelrovio.Core.GeoCoding
{
    /// <summary>
    /// Status values of a geocoding reply. Members sharing a number are aliases, so a status of 601
    /// converts back to only one of its names.
    /// </summary>
    public enum GeoCoderStatusCode
    {
        /// <summary>
        /// Negative so it can never collide with an HTTP or service status.
        /// </summary>
        Unknow = -1,  // internal status
        G_GEO_SUCCESS = 200,
        G_GEO_BAD_REQUEST = 400,
        G_GEO_SERVER_ERROR = 500,

        /// <summary>
        /// Equal to G_GEO_MISSING_ADDRESS; both names parse to 601.
        /// </summary>
        G_GEO_MISSING_QUERY = 601,
        /// <summary>The HTTP q parameter was either missing or had no value.</summary>
        G_GEO_MISSING_ADDRESS = 601,
        /// <summary>No corresponding geographic location could be found for the specified address. This may be due to the fact that the address is relatively new, or it may be incorrect.</summary>
        G_GEO_UNKNOWN_ADDRESS = 602,
        /// <summary>The geocode for the given address or the route for the given directions query cannot be returned due to legal or contractual reasons.</summary>
        G_GEO_UNAVAILABLE_ADDRESS = 603,
        /// <summary>The GDirections object could not compute directions between the points mentioned in the query. This is usually because there is no route available between the two points, or because we do not have data for routing in that region.</summary>
        G_GEO_UNKNOWN_DIRECTIONS = 604,
        /// <summary>The API key is either invalid or does not match the domain for which it was given.</summary>
        G_GEO_BAD_KEY = 610,
        /// <summary>The given key has gone over the requests limit in the 24 hour period or has submitted too many requests in too short a period of time. If you're sending multiple requests in parallel or in a tight loop, use a timer or pause in your code to make sure you don't send the requests too quickly.</summary>
        G_GEO_TOO_MANY_QUERIES = 620
    }
}
