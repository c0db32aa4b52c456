/*
 * Exports a main table and two secondary tables to one worksheet and checks the result two ways:
 * the written file, read back as tab-separated lines, and the formatting left on the sheet,
 * reached through ApplicationClass.Last. A second export under the Form2017 printing form checks
 * that fewer rows are shaded.
 */
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using Pelrovio.Core;
using Pelrovio.Core.Helpers;
using Pelrovio.Core.Model;
using Xunit;

namespace Pelrovio.Tests
{
    public class ExcelExportTests
    {
        [Fact]
        public void GeometryTablesGoToOneSheet()
        {
            // Settings are reloaded before and after the printing form is changed, so the change
            // does not carry into other tests.
            SettingsTests.Reload();
            var file = Path.Combine(TestEnvironment.Home, "лесосека.xlsx");
            var main = Table(3, "Л");
            var secondary = new List<System.Data.DataTable> { Table(2, "Н1"), Table(3, "Н2") };

            Assert.True(main.ExportToExcel(secondary, file));

            var lines = File.ReadAllLines(file);
            Assert.Equal(12, lines.Length);
            Assert.Equal("Л1\t1\t2,5", lines[0]);
            Assert.Equal("Л3\t3\t2,5", lines[2]);
            Assert.Equal("", lines[3].Trim());
            Assert.Equal("Неэксплуат. площадь 1", lines[4].Trim());
            Assert.Equal("Н11\t1\t2,5", lines[5]);
            Assert.Equal("Н12\t2\t2,5", lines[6]);
            Assert.Equal("Неэксплуат. площадь 2", lines[8].Trim());
            Assert.Equal("Н23\t3\t2,5", lines[11]);

            var sheet = (WorksheetClass)ApplicationClass.Last.ActiveSheet;
            Assert.False(ApplicationClass.Last.Running);
            // In row 2 the number and point columns get the text format @, the area column none;
            // rows 1–3, 6–8 and 10–12 are shaded in column 3.
            Assert.Equal(new object[] { "@", "@", null }, Enumerable.Range(1, 3).Select(c => sheet.Cell(2, c).NumberFormat));
            Assert.Equal(new[] { 1, 2, 3, 6, 7, 8, 10, 11, 12 }, ShadedRows(sheet));
            var border = sheet.Cell(6, 2).Borders[XlBordersIndex.xlEdgeTop];
            Assert.Equal(XlLineStyle.xlContinuous, border.LineStyle);
            Assert.Equal(ColorTranslator.ToOle(Color.Gray), border.Color);
            Assert.Equal(21, sheet.ColumnWidths[1]);

            // Older forms have a single header row.
            PelrovioSettings.Instance.HarvestPrintingForm = PrintingForm.Form2017;
            Assert.True(main.ExportToExcel(secondary, file));
            SettingsTests.Reload();
            sheet = (WorksheetClass)ApplicationClass.Last.ActiveSheet;
            // Only rows 1, 6 and 10, the first of each block, stay shaded.
            Assert.Equal(new[] { 1, 6, 10 }, ShadedRows(sheet));
        }

        private static IEnumerable<int> ShadedRows(WorksheetClass sheet)
        {
            return Enumerable.Range(1, 12).Where(r => Equals(sheet.Cell(r, 3).Interior.Color, ColorTranslator.ToOle(Color.LightGray)));
        }

        private static System.Data.DataTable Table(int rows, string prefix)
        {
            var table = new System.Data.DataTable();
            table.Columns.Add("Номер");
            table.Columns.Add("Точка", typeof(int));
            table.Columns.Add("Площадь", typeof(double));
            for (int i = 1; i <= rows; i++)
            {
                // Each row reads prefix+i, i, 2.5, giving file lines such as Л1, 1, 2,5 separated
                // by tabs.
                table.Rows.Add(prefix + i, i, 2.5);
            }

            return table;
        }
    }
}
