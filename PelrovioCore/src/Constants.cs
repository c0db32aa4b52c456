/*
 * Holds the project's core enums and the Constants class of string and numeric literals: file
 * extensions and open/save dialog filters, tolerances, group and layer names, export names and a
 * service name. Every member of Constants is a const, and C# copies const values into the
 * assemblies that use them, so a change takes effect only after those assemblies are rebuilt too.
 */
namespace Pelrovio.Core
{
    public enum AngleFormat
    {
        Degrees,
        Minutes,
        Seconds,
        SecondsWithDecimals,
        Degrees05,
        Degrees01,
        DegreesWithDecimals,
    }

    /// <summary>
    /// Backup interval choices, from daily to monthly.
    /// </summary>
    public enum BackupFrequency
    {
        Day,
        Week,
        TwoWeeks,
        Month,
    }

    public static class Constants
    {
        public const string APP_VERSION = "5.4";
        /// <summary>
        /// Joined at compile time, so this is "Pelrovio 5.4".
        /// </summary>
        public const string APP_NAME = "Pelrovio " + APP_VERSION;
        public const string FM5_EXTENTION = ".fm5";
        public const string DEFAULT_PROJ = @"d:\53_3_проблема с таблицей компановки.fm5";
        /// <summary>
        /// Dialog filters use the WinForms "description|pattern" form, and several patterns inside
        /// one filter are separated by semicolons.
        /// </summary>
        public const string FM5_FILTER = "Проекты Pelrovio 5 (*.fm5)|*.fm5";
        public const string FMP_FILTER = "Проекты Pelrovio 4 (*.fmp)|*.fmp";
        public const string PROJ_FILTER = "Все проекты (*.fm5;*.fmp)|*.fm5;*.fmp";
        public const string TILE_CACHE_FILTER = "Кэш мозаики MapWinGIS|*.db3";
        public const string PRINTING_LAYOUT_FILTER = "Файл компоновки (*.mwl)|*.mwl";
        public const int SNAP_TOLERANCE = 15;
        public const int FIRE_POST_RANGE = 200000;
        public const double POLYGON_CLOSE_TOLERANCE = 1.0;

        /// <summary>
        /// Names of the groups that the layers below are placed in.
        /// </summary>
        public const string GROUP_HARVEST_UNITS = "Лесосеки";
        public const string GROUP_FIRE_LEGEND = "Вышки и пожары";
        public const string GROUP_IMAGES = "Снимки";
        public const string GROUP_POINTS = "Точечные объекты";
        public const string GROUP_LINES = "Линейные объекты";
        public const string GROUP_POLYGONS = "Полигоны";
        public const string GROUP_GOOGLE_EARTH = "Импорт Google Earth";

        /// <summary>
        /// Names of the layers that hold fire posts, fires and the harvest data.
        /// </summary>
        public const string LAYER_FIRE_POSTS = "Вышки";
        public const string LAYER_FIRES = "Пожары";
        public const string LAYER_HARVEST_UNITS = "Лесосеки";
        public const string LAYER_HARVEST_BINDING = "Привязки";
        public const string LAYER_HARVEST_EXCLUSION = "Неэксплуатационные участки";
        public const string LAYER_FOREST_UNITS = "Выдела";

        // default project and fields names
        public const string NEW_PROJECT_NAME = "Новый проект";

        public const string DEFAULT_FIELD = "MWShapeId";

        public const string TILE_INFO_FILE_NAME = "info.tileinfo";
        /// <summary>
        /// Column name used for unit numbers in Pelrovio 4 (.fmp) projects.
        /// </summary>
        public const string PELROVIO4_UNIT_NUMBER_FIELD = "_33M333";
        public const int DEFAULT_COMPANY_ID = 0;
        public const string LEGEND_GROUP_NAME = "Условные обозначения";

        public const string BACKUP_SERVICE_NAME = "PelrovioBackup";
        public const bool PROTECT_PRINT_TEMPLATE = true;

        /// <summary>
        /// Names used when harvest units, bindings and exclusions are exported.
        /// </summary>
        public const string ExportHarvestUnits = "lesoseki";

        public const string ExportHarvestBindings = "priviazki";
        public const string ExportHarvestExclusions = "neekspl_plos";
    }

    public enum CustomLayerType
    {
        FirePosts,
        Fires,
        HarvestUnits,
        HarvestBindings,
        HarvestExclusions,
    }

    /// <summary>
    /// Returned by ReaderHelper.GetValueType; ReaderHelper.SetNamedValue copies only Int and Double
    /// columns.
    /// </summary>
    public enum DbValueType
    {
        Unknown,
        Int,
        Double,
        String,
    }

    public enum HarvestUnitType
    {
        Units,
        Exclusions,
    }

    public enum MaxCacheAge
    {
        Never,
        Month1,
        Month3,
        Month6,
        Month12,
    }

    public enum PolygonClosingMode
    {
        AddVertex,
        AdjustCoordinates,
    }

    public enum PolygonInput
    {
        None,
        Digitizing,
        TableEdit,
        GpsImport,
        FmpImport,
        CopyIsolation,
        Coordinates,
    }

    public enum PrintArea
    {
        UnitOnly,
        UnitAndBlock,
    }

    /// <summary>
    /// Numbered from 1, so 0 is not a member; PathHelper maps any value outside these three to the
    /// 2024 template folder.
    /// </summary>
    public enum PrintingForm
    {
        Form2016 = 1,
        Form2017 = 2,
        Form2024 = 3,
    }

    /// <summary>
    /// Four quadrants in clockwise order, starting at NE.
    /// </summary>
    public enum RumbDirection
    {
        NE,
        SE,
        SW,
        NW,
    }

    public enum ShapeClosingMode
    {
        AddVertex,
        AdjustLastPoint
    }

    public enum TableArrangement
    {
        RightRow,
        RightColumn,
        BottomRow,
        BottomColumn,
    }
}
