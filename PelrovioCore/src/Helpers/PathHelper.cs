/*
 * Builds the file and folder paths the application uses: shared data under CommonApplicationData
 * (backups and the tile cache), per-user settings under ApplicationData, and templates, exports
 * and demo data beside the executable. Some getters create their folder first. ValidatePath
 * instead warns and returns an empty string when a folder is missing, and CreateOutputFolder
 * reports failure to its caller. The printing template path follows
 * PelrovioSettings.Instance.HarvestPrintingForm: GetTemplateType turns it into a subfolder and
 * GetTemplateName into a file name.
 */
using System;
using System.Windows.Forms;

namespace Pelrovio.Core.Helpers
{
    using System.Diagnostics;
    using System.IO;

    using Pelrovio.Core.Model;

    public static class PathHelper
    {
        /// <summary>
        /// All four names are the same file name; the printing forms differ only by the subfolder
        /// that GetTemplateType returns.
        /// </summary>
        public const string DEFAULT_PRINTING_TEMPLATE2016 = "Стандартный.mwl";
        public const string DEFAULT_PRINTING_TEMPLATE2017 = "Стандартный.mwl";
        public const string DEFAULT_PRINTING_TEMPLATE2024 = "Стандартный.mwl";
        public const string EXPORT_WORD_TEMPLATE_RUS = "Стандартный.mwl";

        /// <summary>
        /// Creates the folder if it is absent, so the returned path exists unless creation threw.
        /// </summary>
        public static string GetDefaultBackupPath()
        {
            var folder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Pelrovio\\Backup");
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            return folder;
        }

        /// <summary>
        /// Only the folder is created; the returned .db3 file may not exist yet.
        /// </summary>
        public static string GetDefaultCachePath()
        {
            var folder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Pelrovio");
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            return folder + "\\mwtiles.db3";
        }

        /// <summary>
        /// This getter and most of those below only build strings beside the executable and check
        /// nothing on disk.
        /// </summary>
        public static string GetWordOutputFolder()
        {
            return System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Отводы\\";
        }

        public static string GetExportWordTemplateRus()
        {
            return System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Шаблоны\\Лесосеки\\Rus\\Form5.rtf";
        }

        /// <summary>
        /// Example: with Form2017 selected the result is the executable's folder followed by
        /// \Шаблоны\Лесосеки\17\Стандартный.mwl.
        /// </summary>
        public static string GetDefaultPrintingTemplatePath()
        {
            return System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Шаблоны\\Лесосеки\\"
                + GetTemplateType(PelrovioSettings.Instance.HarvestPrintingForm) + "\\"
                + GetTemplateName(PelrovioSettings.Instance.HarvestPrintingForm);
        }

        public static string GetDemoProjectName()
        {
            return System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\демо\\Образец.fm5";
        }

        /// <summary>
        /// The same folder as in GetDefaultPrintingTemplatePath without the file name, ending in a
        /// backslash.
        /// </summary>
        public static string GetHarvestTemplatePath()
        {
            return System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Шаблоны\\Лесосеки\\"
                + GetTemplateType(PelrovioSettings.Instance.HarvestPrintingForm) + "\\";
        }

        /// <summary>
        /// Drops only the extension, so "dir\proj.fm5" gives "dir\proj".
        /// </summary>
        public static string GetPathWithoutExtension(string filename)
        {
            return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(filename), System.IO.Path.GetFileNameWithoutExtension(filename));
        }

        /// <summary>
        /// A per-user folder, unlike the shared folders above; it is created when absent.
        /// </summary>
        public static string GetSettingsPath()
        {
            var executableDirName = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Pelrovio");
            if (!Directory.Exists(executableDirName))
            {
                Directory.CreateDirectory(executableDirName);
            }

            return executableDirName + "\\settings.xml";
        }

        public static string GetTemplatePath()
        {
            return System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Шаблоны\\";
        }

        public static string GetExportPath()
        {
            return System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Экспорт";
        }

        public static string GetTilesPath()
        {
            return System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\мозаика\\сервисы\\";
        }

        /// <summary>
        /// Returns an empty string, after a warning, when the folder is missing, so callers must
        /// handle an empty result.
        /// </summary>
        public static string GetTematPath()
        {
            return ValidatePath(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Temat\\");
        }

        public static string GetFiltersPath()
        {
            return ValidatePath(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Filters\\");
        }

        /// <summary>
        /// silent turns off the warning; the callers here use the default, so they always warn.
        /// </summary>
        private static string ValidatePath(string path, bool silent=false)
        {
            if (!System.IO.Directory.Exists(path))
            {
                if (!silent)
                {
                    Globals.MessageWarn("Не найдена папка: " + path);
                }
                return string.Empty;
            }

            return path;
        }

        /// <summary>
        /// Opens the path through the shell; a failure becomes a warning through
        /// Globals.MessageWarn, not an exception.
        /// </summary>
        public static void ShowFolder(string path)
        {
            try
            {
                Process.Start(path);
            }
            catch (Exception ex)
            {
                Globals.MessageWarn(ex.Message);
            }
        }

        /// <summary>
        /// Returns true when the folder already exists or was created; on failure it shows
        /// errorMessage with the exception text on the next line and returns false.
        /// </summary>
        public static bool CreateOutputFolder(string folderName, string errorMessage)
        {
            if (!Directory.Exists(folderName))
            {
                try
                {
                    Directory.CreateDirectory(folderName);
                }
                catch (Exception exception)
                {
                    Globals.MessageWarn(errorMessage + ": " + Environment.NewLine + exception.Message);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Form2016 gives "16" and Form2017 gives "17"; Form2024 and any other value, such as an
        /// undefined 0, give "24".
        /// </summary>
        private static string GetTemplateType(PrintingForm printingForm)
        {
            var template = "24";

            switch (printingForm)
            {
                case PrintingForm.Form2016:
                    template = "16";
                    break;
                case PrintingForm.Form2017:
                    template = "17";
                    break;
                case PrintingForm.Form2024:
                    template = "24";
                    break;
                default:
                    template = "24";
                    break;
            }

            return template;
        }

        /// <summary>
        /// Any value outside the three forms falls back to the 2017 name.
        /// </summary>
        private static string GetTemplateName(PrintingForm printingForm)
        {
            var template = DEFAULT_PRINTING_TEMPLATE2017;

            switch (printingForm)
            {
                case PrintingForm.Form2016:
                    template = DEFAULT_PRINTING_TEMPLATE2016;
                    break;
                case PrintingForm.Form2017:
                    template = DEFAULT_PRINTING_TEMPLATE2017;
                    break;
                case PrintingForm.Form2024:
                    template = DEFAULT_PRINTING_TEMPLATE2024;
                    break;
                default:
                    template = DEFAULT_PRINTING_TEMPLATE2017;
                    break;
            }

            return template;
        }
    }
}
