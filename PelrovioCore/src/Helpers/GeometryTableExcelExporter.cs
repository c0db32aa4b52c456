/*
 * Writes a DataTable and a list of secondary DataTables onto one worksheet of a new Excel workbook
 * through Office interop, then saves it under the given file name. The main table starts at row 1,
 * and each secondary table is stacked below it under a numbered label row. FormatHeader shades the
 * first row of each table, or its first three rows when the harvest printing form setting is
 * Form2024. Returns true on success; any exception is shown as a warning and yields false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using Microsoft.Office.Interop.Excel;
using Pelrovio.Core.Model;

namespace Pelrovio.Core.Helpers
{
    public static class GeometryTableExcelExporter
    {
        public static bool ExportToExcel(this DataTable tbl, List<DataTable> secondaryTables, string filename)
        {
            try
            {
                var app = new Microsoft.Office.Interop.Excel.Application();
                Workbook workBook = app.Workbooks.Add(Type.Missing);
                var workSheet = (_Worksheet)app.ActiveSheet;
                
                // ExportTable writes data rows only, not column names, so the row FormatHeader
                // shades is the table's first data row.
                ExportTable(workSheet, tbl);
                FormatHeader(workSheet, tbl);
                
                if (PelrovioSettings.Instance.HarvestPrintingForm == PrintingForm.Form2024)
                {
                    // Offsets 1 and 2 style worksheet rows 2 and 3, so three leading rows look
                    // like headers.
                    FormatHeader(workSheet, tbl, 1);
                    FormatHeader(workSheet, tbl, 2);
                }

                // Leaves one blank row after the main table. For example, 5 main rows fill rows
                // 1–5, row 6 stays empty and the first label goes in row 7.
                int rowIndex = tbl.Rows.Count + 2;
                for (int i = 0; i < secondaryTables.Count; i++)
                {
                    var secondaryTbl = secondaryTables[i];
                    workSheet.Cells[rowIndex, 1] = "Неэксплуат. площадь " + (i + 1);
                    // The data starts one row below the label, so the label is not overwritten.
                    // With the label in row 7, three rows fill rows 8–10.
                    ExportTable(workSheet, secondaryTbl, rowIndex);
                    FormatHeader(workSheet, secondaryTbl, rowIndex);
                    
                    if (PelrovioSettings.Instance.HarvestPrintingForm == PrintingForm.Form2024)
                    {
                        FormatHeader(workSheet, secondaryTbl, rowIndex + 1);
                        FormatHeader(workSheet, secondaryTbl, rowIndex + 2);
                    }
                    // Moves to the next label row after one blank row. In the example, 7 + 3 + 2
                    // gives 12.
                    rowIndex += secondaryTbl.Rows.Count + 2;
                }

                // Runs after every table is written, so column widths fit all the stacked tables.
                workSheet.UsedRange.Columns.AutoFit();
                workSheet.SaveAs(filename);
                workBook.Close(true);
                app.Quit();
                return true;
            }
            catch (Exception e)
            {
                Globals.MessageWarn("Ошибка эспорта в Excel:" + e.Message);
            }
            return false;
        }

        /// <summary>
        /// Styles worksheet row rowIndex + 1 across the table's columns with a light gray fill and
        /// gray borders on all four edges. The default of 0 styles row 1.
        /// </summary>
        private static void FormatHeader(_Worksheet workSheet, DataTable tbl, int rowIndex = 0)
        {
            for (int i = 0; i < tbl.Columns.Count; i++)
            {
                var headerCell = workSheet.Cells[rowIndex + 1, i + 1];
                headerCell.Interior.Color = ColorTranslator.ToOle(Color.LightGray);
                headerCell.Borders[XlBordersIndex.xlEdgeBottom].LineStyle = XlLineStyle.xlContinuous;
                headerCell.Borders[XlBordersIndex.xlEdgeLeft].LineStyle = XlLineStyle.xlContinuous;
                headerCell.Borders[XlBordersIndex.xlEdgeRight].LineStyle = XlLineStyle.xlContinuous;
                headerCell.Borders[XlBordersIndex.xlEdgeTop].LineStyle = XlLineStyle.xlContinuous;
                headerCell.Borders[XlBordersIndex.xlEdgeBottom].Color = ColorTranslator.ToOle(Color.Gray);
                headerCell.Borders[XlBordersIndex.xlEdgeLeft].Color = ColorTranslator.ToOle(Color.Gray);
                headerCell.Borders[XlBordersIndex.xlEdgeRight].Color = ColorTranslator.ToOle(Color.Gray);
                headerCell.Borders[XlBordersIndex.xlEdgeTop].Color = ColorTranslator.ToOle(Color.Gray);
            }
        }

        /// <summary>
        /// Excel cells are 1-based, so table row i goes to worksheet row rowIndex + 1 + i.
        /// </summary>
        private static void ExportTable(_Worksheet workSheet, DataTable tbl, int rowIndex = 0)
        {
            for (int i = 0; i < tbl.Rows.Count; i++)
            {
                for (int j = 0; j < tbl.Columns.Count; j++)
                {
                    var cell = workSheet.Cells[rowIndex + 1 + i, j + 1];

                    // Every column except the last gets the text format "@" before its value is
                    // set, so Excel keeps the value as entered. The last column keeps its default
                    // format.
                    if (j != tbl.Columns.Count - 1)
                    {
                        cell.NumberFormat = "@";
                        cell.Value = tbl.Rows[i][j];
                    }
                    else
                    {
                        cell.Value = tbl.Rows[i][j];
                    }
                }
            }
        }
    }
}
