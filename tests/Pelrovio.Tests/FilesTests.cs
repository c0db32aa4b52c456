/*
 * Covers file helpers: CSV export, starting a file with what opens it, save and open dialogs, temp
 * file tracking and small utilities. The dialog tests drive real Windows Forms dialogs through
 * Choose, which answers them from a timer while the dialog call blocks. The ViewFile test writes a
 * shell script and runs chmod, so it needs a Unix-like system.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Pelrovio.Core;
using Pelrovio.Core.Helpers;
using Xunit;

namespace Pelrovio.Tests
{
    public class FilesTests
    {
        [Fact]
        public void TableExportsToCsvInTheCurrentFolder()
        {
            var table = new DataTable();
            table.Columns.Add("Номер");
            table.Columns.Add("Площадь", typeof(double));
            table.Rows.Add("1", 2.5);
            table.Rows.Add("2а", 10.0);
            table.Rows.Add("урочище \"Бор\"", 1.0);

            // CsvHelper writes excel.csv into the current directory, so the directory is switched
            // for the call and restored in finally even if the export throws.
            var folder = Directory.CreateDirectory(Path.Combine(TestEnvironment.Home, "csv")).FullName;
            var current = Environment.CurrentDirectory;
            try
            {
                Environment.CurrentDirectory = folder;
                CsvHelper.ExportToCsv(table);
            }
            finally
            {
                Environment.CurrentDirectory = current;
            }

            var bytes = File.ReadAllBytes(Path.Combine(folder, "excel.csv"));
            // The file opens with the UTF-16 little-endian byte order mark; every field is quoted,
            // inner quotes doubled, and numbers use a comma decimal, 10.0 becoming 10.
            Assert.Equal(new byte[] { 0xFF, 0xFE }, bytes.Take(2));
            Assert.Equal(new[] { "\"Номер\",\"Площадь\"", "\"1\",\"2,5\"", "\"2а\",\"10\"", "\"урочище \"\"Бор\"\"\",\"1\"" },
                File.ReadAllLines(Path.Combine(folder, "excel.csv"), Encoding.Unicode));
        }

        [Fact]
        public void ViewFileStartsWhatTheFileOpensWith()
        {
            Assert.False(FileUtils.ViewFile(Path.Combine(TestEnvironment.Home, "нет.txt")));

            // An executable file opens as itself; it starts in its own folder.
            var folder = Directory.CreateDirectory(Path.Combine(TestEnvironment.Home, "view")).FullName;
            var script = Path.Combine(folder, "show.sh");
            // pwd writes the working directory to a relative file, so started.txt lands in, and
            // names, the folder the script started in.
            File.WriteAllText(script, "#!/bin/sh\npwd > started.txt\n");
            Process.Start("chmod", "+x " + script).WaitForExit();

            Assert.True(FileUtils.ViewFile(script));
            var marker = Path.Combine(folder, "started.txt");
            // ViewFile does not wait, so the marker is polled up to 100 × 50 ms = 5 s, and until
            // it has content, since the shell creates it empty before pwd writes.
            for (int i = 0; i < 100 && !(File.Exists(marker) && File.ReadAllText(marker).Length > 0); i++)
            {
                Thread.Sleep(50);
            }

            Assert.Equal(folder, File.ReadAllText(marker).Trim());
        }

        [Fact]
        public void FileDialogsGiveTheChosenNameOrNothing()
        {
            // A bare file name is saved in the folder the dialog was opened for.
            var chosen = Path.Combine(TestEnvironment.Home, "карта.shp");
            // A null name cancels the dialog, and an empty string is expected.
            Assert.Equal(chosen, Choose("карта.shp", "Save", () => FileUtils.GetSaveFileNameShapefile(TestEnvironment.Home)));
            Assert.Equal(string.Empty, Choose(null, "Save", FileUtils.GetSaveFileNameExcel));

            // The file is created first so the Open dialog accepts the full path.
            File.WriteAllText(chosen, "");
            Assert.Equal(chosen, Choose(chosen, "Open", () => FileUtils.OpenShapefile(TestEnvironment.Home)));
            Assert.Equal(string.Empty, Choose(null, "Open", () => FileUtils.OpenShapefile()));
        }

        [Fact]
        public void TempFilesAreRemovedTogether()
        {
            var name = TempFilesTracker.GetTempFilename(".shp");
            Assert.EndsWith(".shp", name);
            // GetTempFilename is expected to leave a .tmp file of the same base name, which
            // DeleteAll removes along with the .shp and the file registered twice.
            var created = Path.ChangeExtension(name, ".tmp");
            Assert.True(File.Exists(created));
            File.WriteAllText(name, "");

            var other = Path.Combine(Path.GetTempPath(), "pelrovio-" + Guid.NewGuid().ToString("N") + ".dbf");
            File.WriteAllText(other, "");
            TempFilesTracker.Register(other);
            TempFilesTracker.Register(other);

            TempFilesTracker.DeleteAll();
            Assert.False(File.Exists(created));
            Assert.False(File.Exists(name));
            Assert.False(File.Exists(other));
        }

        [Fact]
        public void SmallHelpers()
        {
            Assert.True(ValidationUtils.HasInvalidCharacters("лес/участок"));
            Assert.False(ValidationUtils.HasInvalidCharacters("участок 1"));
            Assert.Equal("< > : \" / \\ | ? *", ValidationUtils.GetInvalidCharacters());

            // On a duplicate key the later element wins: а maps to 3.
            var dict = new[] { "а1", "б2", "а3" }.ToDictionaryIgnoreDuplicates(s => s[0], s => s[1]);
            Assert.Equal(new Dictionary<char, char> { { 'а', '3' }, { 'б', '2' } }, dict);

            // The value comes first, then the set; an empty set gives false.
            Assert.True(MathHelper.ValueInSet(PrintArea.UnitAndBlock, PrintArea.UnitOnly, PrintArea.UnitAndBlock));
            Assert.False(MathHelper.ValueInSet(3, 1, 2));
            Assert.False(MathHelper.ValueInSet(3));
        }

        /// <summary>
        /// Answers the dialog the call opens: types the name and presses the button, or cancels.
        /// A box the dialog raises to refuse the name is closed, and the dialog with it.
        /// </summary>
        private static string Choose(string fileName, string button, Func<string> show)
        {
            string result = null;
            // The timer ticks on the UI thread; the modal dialog show() opens pumps messages, so
            // ticks run while show() blocks.
            using (var timer = new System.Windows.Forms.Timer { Interval = 200 })
            {
                timer.Tick += (s, e) =>
                {
                    // Before the dialog appears the tick does nothing and waits for the next one.
                    var dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                    if (dialog == null)
                    {
                        return;
                    }

                    // fileName is null from the start to cancel, or after the name was typed, so a
                    // later tick closes a refusal box and then the dialog.
                    if (fileName == null)
                    {
                        dialog.Close();
                        return;
                    }

                    var controls = dialog.Controls.Cast<Control>().ToList();
                    // The last ComboBox on the form is taken as the file name box.
                    controls.Where(c => c.GetType() == typeof(ComboBox)).Last().Text = fileName;
                    fileName = null;
                    // Pressed after this tick, so that a box the dialog raises does not stop the timer.
                    dialog.BeginInvoke((Action)controls.OfType<Button>().First(b => b.Text == button).PerformClick);
                };
                timer.Start();
                result = show();
            }

            return result;
        }
    }
}
