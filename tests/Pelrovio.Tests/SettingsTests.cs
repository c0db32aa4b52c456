/*
 * Checks the settings singleton and the folders PathHelper derives, using a settings file under
 * TestEnvironment.Home. Every test starts as a first start, because the constructor deletes the
 * settings file and drops the loaded instance. Dispose repeats both steps afterwards, so nothing
 * saved reaches another test. A test simulates a restart by calling PelrovioSettings.Save, then
 * Reload, then reading Instance again, which makes the singleton read the file anew.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MapWinGIS;
using Pelrovio.Core;
using Pelrovio.Core.Helpers;
using Pelrovio.Core.Model;
using Xunit;

namespace Pelrovio.Tests
{
    public class SettingsTests : IDisposable
    {
        /// <summary>
        /// Folder of the running test host. Every program folder below is expected under it, so the
        /// assertions hold wherever the tests run.
        /// </summary>
        private static readonly string ExeDir = Path.GetDirectoryName(Application.ExecutablePath);

        public SettingsTests()
        {
            // File.Delete raises no error for an absent file, so this also works before any test
            // has saved.
            File.Delete(PathHelper.GetSettingsPath());
            // Without this, Instance would return the object left by an earlier test instead of
            // loading afresh.
            Reload();
        }

        public void Dispose()
        {
            File.Delete(PathHelper.GetSettingsPath());
            Reload();
        }

        /// <summary>
        /// Drops the loaded settings, so the next Instance reads the file as on a new start.
        /// </summary>
        internal static void Reload()
        {
            // Clears the private static field behind Instance by reflection. If that field is
            // renamed, GetField returns null and this line throws, so every test in the class
            // fails in its constructor.
            typeof(PelrovioSettings).GetField("_settings", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        [Fact]
        public void FoldersOfTheApplication()
        {
            Assert.Equal(Path.Combine(TestEnvironment.Home, "Pelrovio") + "\\settings.xml", PathHelper.GetSettingsPath());
            Assert.True(Directory.Exists(Path.Combine(TestEnvironment.Home, "Pelrovio")));
            Assert.True(Directory.Exists(PathHelper.GetDefaultBackupPath()));
            Assert.EndsWith("Pelrovio\\Backup", PathHelper.GetDefaultBackupPath());
            Assert.EndsWith("Pelrovio\\mwtiles.db3", PathHelper.GetDefaultCachePath());
            Assert.True(Directory.Exists(Path.GetDirectoryName(PathHelper.GetDefaultCachePath().Replace('\\', '/'))));

            // These strings fix which folders end with a separator: the output, template and tiles
            // folders do, and the export folder does not.
            Assert.Equal(ExeDir + "\\Отводы\\", PathHelper.GetWordOutputFolder());
            Assert.Equal(ExeDir + "\\Шаблоны\\Лесосеки\\Rus\\Form5.rtf", PathHelper.GetExportWordTemplateRus());
            Assert.Equal(ExeDir + "\\демо\\Образец.fm5", PathHelper.GetDemoProjectName());
            Assert.Equal(ExeDir + "\\Шаблоны\\", PathHelper.GetTemplatePath());
            Assert.Equal(ExeDir + "\\Экспорт", PathHelper.GetExportPath());
            Assert.Equal(ExeDir + "\\мозаика\\сервисы\\", PathHelper.GetTilesPath());
            // Only the last extension goes, so "/a/b.tar.gz" keeps ".tar". A bare file name comes
            // back with no folder part.
            Assert.Equal("/a/b.tar", PathHelper.GetPathWithoutExtension("/a/b.tar.gz"));
            Assert.Equal("b", PathHelper.GetPathWithoutExtension("b.shp"));
        }

        [Fact]
        public void PrintingTemplatesFollowTheForm()
        {
            var settings = PelrovioSettings.Instance;
            Assert.Equal(ExeDir + "\\Шаблоны\\Лесосеки\\24\\Стандартный.mwl", PathHelper.GetDefaultPrintingTemplatePath());
            settings.HarvestPrintingForm = PrintingForm.Form2016;
            Assert.Equal(ExeDir + "\\Шаблоны\\Лесосеки\\16\\Стандартный.mwl", PathHelper.GetDefaultPrintingTemplatePath());
            settings.HarvestPrintingForm = PrintingForm.Form2017;
            Assert.Equal(ExeDir + "\\Шаблоны\\Лесосеки\\17\\", PathHelper.GetHarvestTemplatePath());
            // The value 0 leads to the same "24" folder as the default form.
            settings.HarvestPrintingForm = 0;
            Assert.Equal(ExeDir + "\\Шаблоны\\Лесосеки\\24\\", PathHelper.GetHarvestTemplatePath());
        }

        [Fact]
        public void MissingOrUncreatableFoldersAreReported()
        {
            // The test expects both folders to be absent. Each getter then returns an empty string
            // and shows one modal window captioned with the application name, which gives two
            // captions.
            string temat = null, filters = null;
            var boxes = TestEnvironment.CloseDialogs(() =>
            {
                temat = PathHelper.GetTematPath();
                filters = PathHelper.GetFiltersPath();
            });
            Assert.Equal(string.Empty, temat);
            Assert.Equal(string.Empty, filters);
            Assert.Equal(new[] { Constants.APP_NAME, Constants.APP_NAME }, boxes);

            var folder = Path.Combine(TestEnvironment.Home, "Экспорт", "Отводы");
            // Both nested levels are created at once. A second call on the existing folder still
            // returns true and shows nothing.
            Assert.True(PathHelper.CreateOutputFolder(folder, "Ошибка"));
            Assert.True(Directory.Exists(folder));
            Assert.True(PathHelper.CreateOutputFolder(folder, "Ошибка"));

            // A plain file stands where a folder level should be, so creating a folder below it
            // must fail, return false and report exactly once.
            var file = Path.Combine(TestEnvironment.Home, "файл");
            File.WriteAllText(file, "");
            bool created = true;
            boxes = TestEnvironment.CloseDialogs(() => created = PathHelper.CreateOutputFolder(Path.Combine(file, "папка"), "Ошибка"));
            Assert.False(created);
            Assert.Single(boxes);

            Assert.Single(TestEnvironment.CloseDialogs(() => PathHelper.ShowFolder(Path.Combine(TestEnvironment.Home, "нет"))));
        }

        [Fact]
        public void FirstStartGivesDefaults()
        {
            // The handler is attached before the first Instance access, because that access loads
            // the settings and raises Deserialized, even with no file. It is detached at once
            // because the event is static and would hold the lambda for the whole run.
            bool raised = false;
            EventHandler<EventArgs> handler = (s, e) => raised = true;
            PelrovioSettings.Deserialized += handler;
            var settings = PelrovioSettings.Instance;
            PelrovioSettings.Deserialized -= handler;

            Assert.True(raised);
            Assert.True(settings.IsFirstStartup);
            Assert.Equal(1, settings.AreaRounding);
            Assert.Equal(PrintingForm.Form2024, settings.HarvestPrintingForm);
            Assert.Equal(tkAngleFormat.afDegrees, settings.GetAngleFormat());
            Assert.Equal((tkAngleDisplay)1, settings.GetAngleType());
            Assert.Equal(BackupFrequency.Week, settings.GetBackupFrequency());
            Assert.Equal(PathHelper.GetDefaultCachePath(), settings.TilesPath);
            Assert.Same(settings, PelrovioSettings.Instance);
        }

        [Fact]
        public void SavedSettingsLoadOnTheNextStart()
        {
            var settings = PelrovioSettings.Instance;
            settings.IsFirstStartup = false;
            settings.AreaRounding = 3;
            settings.AngleFormat = 2;
            settings.BackupInterval = TimeSpan.FromHours(2);
            // A whitespace-only tiles path does not survive the reload; the loaded value is the
            // default cache path.
            settings.TilesPath = "  ";
            settings.AddRecentProject("/проекты/лес.fm5");
            PelrovioSettings.Save();
            Reload();

            var loaded = PelrovioSettings.Instance;
            Assert.NotSame(settings, loaded);
            Assert.False(loaded.IsFirstStartup);
            Assert.Equal(3, loaded.AreaRounding);
            Assert.Equal(tkAngleFormat.afSeconds, loaded.GetAngleFormat());
            Assert.Equal(TimeSpan.FromHours(2), loaded.BackupInterval);
            // The interval is stored as ticks, and BackupInterval is rebuilt from them.
            Assert.Equal(TimeSpan.FromHours(2).Ticks, loaded.BackupIntervalTicks);
            Assert.Equal(PathHelper.GetDefaultCachePath(), loaded.TilesPath);
            Assert.Equal(new[] { "/проекты/лес.fm5" }, loaded.Projects);
        }

        [Fact]
        public void OlderSavedVersionMarksTheFirstStartAfterAnUpdate()
        {
            var settings = PelrovioSettings.Instance;
            settings.IsFirstStartup = false;
            settings.CurrentVersionDate = "01.01.2025";
            PelrovioSettings.Save();
            Assert.Contains("<CurrentVersionDate>01.01.2025</CurrentVersionDate>", File.ReadAllText(PathHelper.GetSettingsPath()));
            Reload();

            // The version dates read the same on a system with month-first dates.
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("en-US");
            try
            {
                // The saved version date is older than the program's, so loading sets
                // IsFirstStartup again despite the saved false.
                Assert.True(PelrovioSettings.Instance.IsFirstStartup);
            }
            finally
            {
                // Restored even on failure, since later tests format numbers with the thread
                // culture.
                Thread.CurrentThread.CurrentCulture = culture;
            }

            // After the load, the saved date has been replaced by the program's own version date.
            Assert.Equal("24.11.2025", PelrovioSettings.Instance.CurrentVersionDate);
        }

        [Fact]
        public void RecentProjects()
        {
            var settings = PelrovioSettings.Instance;
            settings.AllProjects.Add("/старый.fmp");
            foreach (var name in new[] { "/a.fm5", "/b.fm5", "/A.FM5", "/c.fm5", "/d.fm5", "/e.fm5", "/f.fm5" })
            {
                // Trace: after a and b the list is [a, b]. "/A.FM5" matches "/a.fm5" ignoring
                // case, so the old entry goes and the new spelling moves to the end: [b, A]. Then
                // c, d and e fill the five places, and f pushes out the oldest, b.
                settings.AddRecentProject(name);
            }

            // The demo project is never listed, even in another letter case.
            settings.AddRecentProject(PathHelper.GetDemoProjectName().ToUpper());

            Assert.Equal(new[] { "/A.FM5", "/c.fm5", "/d.fm5", "/e.fm5", "/f.fm5" }, settings.Projects);
            // AllProjects has no limit and keeps each distinct name once, in the first spelling
            // seen, so "/a.fm5" stays rather than "/A.FM5".
            Assert.Equal(new[] { "/старый.fmp", "/a.fm5", "/b.fm5", "/c.fm5", "/d.fm5", "/e.fm5", "/f.fm5" }, settings.AllProjects);

            settings.Projects.Add("/g.fm5");
            // Replace builds this name at run time, so it is a different string object from the
            // one in AllProjects and must be matched by value.
            settings.Projects.Add("/OLD.fmp".Replace("OLD", "старый"));
            // GetAllProjects appends the names in Projects that are not yet in AllProjects:
            // "/g.fm5" is added, but the repeat of the old project is not.
            Assert.Equal(new[] { "/старый.fmp", "/a.fm5", "/b.fm5", "/c.fm5", "/d.fm5", "/e.fm5", "/f.fm5", "/g.fm5" }, settings.GetAllProjects());
        }
    }
}
