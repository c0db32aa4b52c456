/*
 * Wraps Windows Forms file dialogs and file opening. The save and open dialogs return the chosen
 * path, or an empty string when the user cancels; the shapefile and Excel variants only preset the
 * filter and the starting folder. ViewFile checks that the file exists and hands it to
 * StartProcess, which launches it with its own folder as the working directory.
 */
using System.Windows.Forms;
using Pelrovio.Core.Extensions;

namespace Pelrovio.Core.Helpers
{
    public static class FileUtils
    {
        private const string FILTER_SHAPEFILE = "Файлы ESRI Shapefile|*.shp";
        private const string FILTER_EXCEL = "Excel Files|*.xls;*.xlsx;*.xlsm";

        public static string GetSaveFileName(string filter, string initDirectory = "")
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = filter;
                dialog.InitialDirectory = initDirectory;
                dialog.DefaultExt = "";
                dialog.OverwritePrompt = true;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    return dialog.FileName;
                }
            }

            return string.Empty;
        }

        public static string OpenShapefile(string initDirectory = "")
        {
            using (var dialog = new OpenFileDialog() { Filter = FILTER_SHAPEFILE, InitialDirectory = initDirectory })
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                    return dialog.FileName;
            }

            return string.Empty;
        }

        public static string GetSaveFileNameExcel()
        {
            return GetSaveFileName("Файлы Excel|*.xlsx");
        }

        public static string GetSaveFileNameShapefile(string folderName)
        {
            return GetSaveFileName(FILTER_SHAPEFILE, folderName);
        }

        /// <summary>
        /// Returns false without starting anything when the file does not exist; otherwise returns
        /// what Process.Start reports.
        /// </summary>
        public static bool ViewFile(string fileName)
        {
            if (!System.IO.File.Exists(fileName))
            {
                return false;
            }

            return StartProcess(fileName);
        }

        private static bool StartProcess(string fileName, string arguments = null)
        {
            var process = new System.Diagnostics.Process();
            process.StartInfo.FileName = fileName;
            process.StartInfo.WorkingDirectory = System.IO.Path.GetDirectoryName(fileName);
            // Arguments are set only when given, so a null or empty value leaves the default.
            if (!string.IsNullOrEmpty(arguments))
            {
                process.StartInfo.Arguments = arguments;
            }
            return process.Start();
        }
    }
}
