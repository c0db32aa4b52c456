/*
 * Holds the application's user settings as one shared, lazily created object stored on disk as XML
 * through XmlSerializer. The first read of Instance loads the file via Deserialize and falls back
 * to the constructor defaults when nothing usable is read. It then compares the stored version
 * date with ActualVersion to set IsFirstStartup, stamps the running version and raises the static
 * Deserialized event. Save writes that same object back to the settings path. The other members
 * are plain properties, plus helpers that keep the project history and cast stored integers to
 * enums.
 */
using Pelrovio.Core.Helpers;
using Pelrovio.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Pelrovio.Core.Model
{
    /// <summary>
    /// XmlSerializer writes and reads every public read/write property without XmlIgnore, so
    /// renaming one makes its stored value be ignored on the next load.
    /// </summary>
    [Serializable]
    public class PelrovioSettings
    {
        #region Fields

        /// <summary>
        /// Backing object for Instance; it is null until the first access, which loads or creates
        /// it.
        /// </summary>
        private static PelrovioSettings _settings;
        /// <summary>
        /// AddRecentProject appends a path here only when no entry already matches it ignoring
        /// case; nothing in this class removes entries.
        /// </summary>
        private List<string> _allProjects = new List<string>();

        private int _areaRounding;
        private int _distanceRounding;

        /// <summary>
        /// Recent project paths, oldest first; AddRecentProject keeps at most five.
        /// </summary>
        private List<string> _recentProjects = new List<string>();
        private string _tilesPath;
        private bool _useTileCache;

        /// <summary>
        /// Сохраненный текст панели печати карты лесосек до 2024 года
        /// </summary>
        private string[] _newHarvestLayoutControlSavedText;
        private string[] _newHarvestLayoutControlSavedText2024;

        /// <summary>
        /// Актуальная версия приложения
        /// </summary>
        private const string ActualVersion = "24.11.2025";
        /// <summary>
        /// Both version strings are day.month.year text, so they are parsed with this fixed culture
        /// rather than the machine's.
        /// </summary>
        private static readonly CultureInfo VersionCulture = CultureInfo.GetCultureInfo("ru-RU");

        #endregion

        #region Constructors

        /// <summary>
        /// XmlSerializer runs this constructor before filling in properties, so any value absent
        /// from the file keeps the default set here; an array present in the file replaces the
        /// default array instead of merging with it.
        /// </summary>
        public PelrovioSettings()
        {
            MiniMap = true;
            ShowTooltips = true;
            AngleType = 1; //формат отображения азимута
            AngleFormat = 0; //формат угла
            DistanceRounding = 1;
            AreaRounding = 1;
            LineError = 200;
            AnglePrecision = 30;
            // Default cache and backup folders come from PathHelper; TilesPath falls back to the
            // same cache default again if it is later blank.
            _tilesPath = PathHelper.GetDefaultCachePath();
            BackupLocation = PathHelper.GetDefaultBackupPath();
            _useTileCache = true;
            ShowBackupMessage = true;
            PrintingTemplatePath2016 = string.Empty;
            PrintingTemplatePath2017 = string.Empty;
            PrintingTemplatePath2024 = string.Empty;
            HighightNewUnit = true;
            MagnetMask = 1;
            MaxCacheAge = 2;
            MaxCacheSizeMb = 250;
            BackupFrequency = 1;
            HarvestPrintingForm = PrintingForm.Form2024;

            ExcplicationParams = new[] { "Номера точек", "Величина угла", "Координаты точки", "Румбы линий/(азимуты)", "Меры линий" };
            ExcplicationParams2024 = new[]
            {
                "Номера точек", "Величина угла, ° ¹", "Румб линии¹", "Азимут¹", "Длина линии, м¹", "Координата точки²", "Тип линии " + Environment.NewLine + "(привязка или лесосека)"
            };

            NewHarvestLayoutControlSavedText = new[]
            {
                "      Месторасположение лесосеки",
                "      Юридическое лицо, ведущее лесное хозяйство",
                "      Структурное подразделение юридического лица, ведущего лесное хозяйство", "Исполнитель:",
                "(должность, фамилия, инициалы, дата, подпись)",
                "КАРТА – СХЕМА" + Environment.NewLine + "с обозначенными границами участка лесного фонда, предоставляемого" + Environment.NewLine +
                "для лесопользования"
            };

            NewHarvestLayoutControlSavedText2024 = new[]
            {
                "      Месторасположение лесосеки",
                "      Юридическое лицо, ведущее лесное хозяйство",
                "      Структурное подразделение юридического лица, ведущего лесное хозяйство", "Исполнитель:",
                "(должность служащего, фамилия, инициалы, дата, подпись)",
                "КАРТА – СХЕМА" + Environment.NewLine + "с обозначенными границами участка лесного фонда, предоставляемого" + Environment.NewLine +
                "для лесопользования"
            };

            // A fresh object carries the running version, so the comparison in Instance does not
            // flag it; a brand-new settings object gets IsFirstStartup from Instance instead.
            CurrentVersionDate = ActualVersion;
            LastUpdateCheck = "01.01.1980"; //принудительно выполняется проверка обновлений
        }

        #endregion

        #region Events

        /// <summary>
        /// Instance passes this to Util.FireEvent with the loaded settings as sender, once for each
        /// time _settings is filled.
        /// </summary>
        public static event EventHandler<EventArgs> Deserialized;

        #endregion

        #region Properties

        public List<string> AllProjects
        {
            get { return _allProjects; }
            set { _allProjects = value; }
        }

        public int AngleFormat { get; set; }

        public int AnglePrecision { get; set; }

        public int AngleType { get; set; }

        public int AreaRounding
        {
            get { return _areaRounding; }
            set { _areaRounding = value; }
        }

        public int BackupFrequency { get; set; }

        public string BackupLocation { get; set; }

        public int DistanceRounding
        {
            get { return _distanceRounding; }
            set { _distanceRounding = value; }
        }

        public bool HighightNewUnit { get; set; }

        /// <summary>
        /// The whole load-and-check block runs only while _settings is null, so later reads just
        /// return the cached object. If Deserialize leaves _settings null because there is no file
        /// or the XML cannot be read, defaults are used and marked as a first startup.
        /// </summary>
        public static PelrovioSettings Instance
        {
            get
            {
                if (_settings == null)
                {
                    Deserialize();
                    if (_settings == null)
                    {
                        _settings = new PelrovioSettings();
                        _settings.IsFirstStartup = true;
                    }

                    // Both strings are parsed as Russian dates, whatever the current culture; a
                    // stored date older than ActualVersion marks the run as the first after an
                    // update, e.g. a saved value "01.01.2025" against "24.11.2025".
                    if (DateTime.Parse(_settings.CurrentVersionDate, VersionCulture) < DateTime.Parse(ActualVersion, VersionCulture))
                    {
                        _settings.IsFirstStartup = true;
                    }
                    // Stamping the running version means the next Save stores it, so the following
                    // start no longer counts as the first after this update.
                    _settings.CurrentVersionDate = ActualVersion;
                    Util.FireEvent(_settings, Deserialized, EventArgs.Empty);
                }
                return _settings;
            }
        }

        public int LineError { get; set; }

        public int MagnetMask { get; set; }

        public int MaxCacheAge { get; set; }

        public int MaxCacheSizeMb { get; set; }

        public bool MiniMap { get; set; }
        public string PrintingTemplatePath2016 { get; set; }

        public string PrintingTemplatePath2017 { get; set; }

        public string PrintingTemplatePath2024 { get; set; }

        public List<string> Projects
        {
            get { return _recentProjects; }
            set { _recentProjects = value; }
        }

        public bool ShowBackupMessage { get; set; }

        public bool ShowTooltips { get; set; }

        /// <summary>
        /// A null or whitespace path, for example one read from the file, is replaced through the
        /// setter with the default cache folder before it is returned.
        /// </summary>
        public string TilesPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_tilesPath))
                {
                    TilesPath = PathHelper.GetDefaultCachePath();
                }
                return _tilesPath;
            }
            set { _tilesPath = value; }
        }

        /// <summary>
        /// Форма печати карты лесосек
        /// </summary>
        public PrintingForm HarvestPrintingForm { get; set; }

        /// <summary>
        /// Параметры экспликации до 2024 года
        /// </summary>
        public string[] ExcplicationParams { get; set;  }

        /// <summary>
        /// Параметры экспликации после 2024 года
        /// </summary>
        public string[] ExcplicationParams2024 { get; set; }

        /// <summary>
        /// Текст панели печати карты лесосек до 2024 года
        /// </summary>
        public string[] NewHarvestLayoutControlSavedText
        {
            get { return _newHarvestLayoutControlSavedText; }
            set { _newHarvestLayoutControlSavedText = value; }
        }

        /// <summary>
        /// Текст панели печати карты лесосек после 2024 года
        /// </summary>
        public string[] NewHarvestLayoutControlSavedText2024
        {
            get { return _newHarvestLayoutControlSavedText2024; }
            set { _newHarvestLayoutControlSavedText2024 = value; }
        }

        /// <summary>
        /// Последняя дата проверки обновлений
        /// </summary>
        public string LastUpdateCheck { get; set; }

        /// <summary>
        /// Дата актуальной версии
        /// </summary>
        public string CurrentVersionDate { get; set; }

        /// <summary>
        /// Является ли первым запуском программы после установки обновления 
        /// </summary>
        public bool IsFirstStartup { get; set; }

        /// <summary>
        /// Количество тиков в периоде бэкапа
        /// </summary>
        public long BackupIntervalTicks { get; set; }

        /// <summary>
        /// Период, через который автоматически выполняется резервное копирование проекта
        /// </summary>
        [XmlIgnore]
        public TimeSpan BackupInterval
        {
            // Only BackupIntervalTicks is stored; this wraps it, so a one-hour interval is saved
            // as 36000000000 ticks. The constructor leaves the ticks at 0, which reads back as
            // TimeSpan.Zero.
            get { return TimeSpan.FromTicks(BackupIntervalTicks); }
            set { BackupIntervalTicks = value.Ticks; }
        }

        public string BackupPath { get; set; }

        /// <summary>
        /// Используется ли диск для кэширования
        /// </summary>
        public bool UseDiskCache
        {
            get { return _useTileCache; }
            set { _useTileCache = value; }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Moves path to the end of the recent list, trims that list to its five newest entries and
        /// records the path in AllProjects if it is not already there. Comparisons ignore case via
        /// ToLower, and path must not be null; the demo project is never recorded. Example: with
        /// five recent entries, re-adding the third moves it to the end and the count stays five,
        /// while adding a new path makes six, so the oldest at index 0 is dropped.
        /// </summary>
        public void AddRecentProject(string path)
        {
            if (PathHelper.GetDemoProjectName().ToLower() == path.ToLower())
                return;

            var r = _recentProjects.FirstOrDefault(item => item.ToLower() == path.ToLower());
            if (r != null)
            {
                _recentProjects.Remove(r);
            }
            _recentProjects.Add(path);
            while (_recentProjects.Count() > 5)
            {
                _recentProjects.RemoveAt(0);
            }
            if (_allProjects.All(item => item.ToLower() != path.ToLower()))
            {
                _allProjects.Add(path);
            }
        }

        /// <summary>
        /// Создание полного списка проектов в истории
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllProjects()
        {
            // The result is a copy of AllProjects followed by any recent entries missing from it,
            // matched ordinally ignoring case, so changing the returned list does not touch the
            // settings.
            var notInList = Projects.Where(p => !(AllProjects.Contains(p, StringComparer.OrdinalIgnoreCase)));
            var result = AllProjects.ToList();
            result.AddRange(notInList);
            return result;
        }

        /// <summary>
        /// The three Get methods cast stored ints to enums without a range check, so an
        /// out-of-range stored number comes through as an unnamed enum value.
        /// </summary>
        public MapWinGIS.tkAngleFormat GetAngleFormat()
        {
            return (MapWinGIS.tkAngleFormat)AngleFormat;
        }

        public MapWinGIS.tkAngleDisplay GetAngleType()
        {
            return (MapWinGIS.tkAngleDisplay)AngleType;
        }

        public BackupFrequency GetBackupFrequency()
        {
            return (BackupFrequency)BackupFrequency;
        }

        public static void Save()
        {
            try
            {
                var settings = Instance; //чтобы не было перезаписи пустых настроек, когда Save вдруг сработал
                if (_settings != null)
                {
                    var serializer = new XmlSerializer(typeof(PelrovioSettings));
                    // FileMode.Create truncates any existing file, so each save replaces the whole
                    // XML document.
                    using (var stream = new FileStream(PathHelper.GetSettingsPath(), FileMode.Create))
                    {
                        serializer.Serialize(stream, _settings);
                        stream.Flush();
                        stream.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are shown to the user and not rethrown, so callers carry on with the
                // in-memory settings.
                Globals.MessageInfo("Ошибка при сохранении настроек приложения: " + ex.Message);
            }
        }

        /// <summary>
        /// Загрузка настроек с диска
        /// </summary>
        private static void Deserialize()
        {
            // Any exception, such as malformed XML or an unreadable file, is swallowed; _settings
            // then stays null and Instance builds defaults.
            try
            {
                if (File.Exists(PathHelper.GetSettingsPath()))
                {
                    var serializer = new XmlSerializer(typeof(PelrovioSettings));
                    using (var stream = new FileStream(PathHelper.GetSettingsPath(), FileMode.Open))
                    {
                        // The as cast yields null if the deserialized object is not a
                        // PelrovioSettings, which Instance also treats as having no saved
                        // settings.
                        _settings = serializer.Deserialize(stream) as PelrovioSettings;
                        stream.Close();
                    }
                }
            }
            catch
            {
            }
        }

        #endregion
    }
}
