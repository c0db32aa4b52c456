// Stand-in for the MapWinGIS component (a native Windows map control that cannot be had here):
// the enumerations its callers name, with the members they use.
namespace MapWinGIS
{
    /// <summary>
    /// Shape types, numbered as in the shapefile format.
    /// </summary>
    public enum ShpfileType
    {
        SHP_NULLSHAPE = 0,
        SHP_POINT = 1,
        SHP_POLYLINE = 3,
        SHP_POLYGON = 5,
        SHP_MULTIPOINT = 8,
        SHP_POINTZ = 11,
        SHP_POLYLINEZ = 13,
        SHP_POLYGONZ = 15,
        SHP_MULTIPOINTZ = 18,
        SHP_POINTM = 21,
        SHP_POLYLINEM = 23,
        SHP_POLYGONM = 25,
        /// <summary>
        /// The component's enumeration also has SHP_MULTIPATCH (31), which is absent here.
        /// </summary>
        SHP_MULTIPOINTM = 28,
    }

    public enum FieldType
    {
        STRING_FIELD,
        INTEGER_FIELD,
        DOUBLE_FIELD,
    }

    public enum SelectMode
    {
        INTERSECTION,
        INCLUSION,
    }

    public enum tkMapColor
    {
        Black,
        Blue,
        LightBlue,
        White,
        Yellow,
    }

    public enum tkFillType
    {
        ftStandard,
        ftHatch,
    }

    public enum tkPointSymbolType
    {
        ptSymbolStandard,
        ptSymbolPicture,
    }

    public enum tkLabelPositioning
    {
        lpCenter,
        lpCentroid,
        lpLongestSegement,
    }

    public enum tkSelectionAppearance
    {
        saSelectionColor,
    }

    public enum tkAngleFormat
    {
        afDegrees,
        afMinutes,
        afSeconds,
    }

    /// <summary>
    /// Empty here, as are tkMeasuringAction and tkShapeEditingAction, while the component gives
    /// each of these members.
    /// </summary>
    public enum tkAngleDisplay
    {
    }

    public enum tkAreaDisplayMode
    {
        admHectars,
    }

    public enum tkCustomState
    {
        csAuto,
        csFalse,
    }

    public enum tkResizeBehavior
    {
        rbModern,
    }

    public enum tkScalebarUnits
    {
        suGoogleStyle,
    }

    public enum tkMapProjection
    {
        PROJECTION_GOOGLE_MERCATOR,
    }

    public enum tkZoomBehavior
    {
        zbUseTileLevels,
    }

    public enum tkCoordinatesDisplay
    {
        cdmNone,
    }

    public enum tkZoomBarVerbosity
    {
        zbvNone,
    }

    public enum tkKnownExtents
    {
        keBelarus,
    }

    public enum tkMeasuringAction
    {
    }

    public enum tkShapeEditingAction
    {
    }
}
