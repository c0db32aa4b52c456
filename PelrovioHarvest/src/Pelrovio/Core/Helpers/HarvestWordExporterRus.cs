/*
 * Fills a Word report for one harvest unit from a template. The unit's key and areas go into the
 * first table, and each polygon segment gets a row with bearing, length and point coordinates in
 * the second table. Export drives the sequence through Word automation. It writes the binding's
 * segments before the unit's, so the unit's point numbers continue after the binding's. It then
 * merges header cells whose positions depend on how many binding rows were written. The map's
 * ActiveShapes collection is borrowed briefly for each shape to measure segment angles and
 * lengths.
 */
using MapWinGIS;
using Microsoft.Office.Interop.Word;
using System;
using System.Linq;
using System.Windows.Forms;
using AxMapWinGIS;
using Pelrovio.Utilities;
using Pelrovio.Harvest.Model;
using Pelrovio.Core;
using Pelrovio.Core.Extensions;
using Pelrovio.Core.Helpers;
using Pelrovio.Core.Model;
using Pelrovio.Harvest.Extensions;
using Pelrovio.Harvest;
using Pelrovio.Harvest.Static;
using Pelrovio.Harvest.Layers;
using Pelrovio.Harvest.Interfaces;
using Application = Microsoft.Office.Interop.Word.Application;
using Shape = MapWinGIS.Shape;
using Table = Microsoft.Office.Interop.Word.Table;

namespace Pelrovio.Core.Helpers
{
    public class HarvestWordExporterRus
    {
        private readonly AxMap _map;
        /// <summary>
        /// The map's active shapes list, used only as scratch space by FillCoordinates.
        /// </summary>
        private ActiveShapes _shapes;

        public HarvestWordExporterRus(AxMapWinGIS.AxMap map)
        {
            _map = map ?? throw new ArgumentNullException(nameof(map));
            _shapes = map.ActiveShapes;
        }

        /// <summary>
        /// The millisecond timestamp keeps repeated exports of the same unit from colliding. The
        /// folder string is concatenated as is, so it must end with a separator.
        /// </summary>
        private static string GetOutputFilename(string unitKey)
        {
            return (PathHelper.GetWordOutputFolder()) + unitKey + "_" + $"{DateTime.Now:yyyy-MM-dd_HH-mm-ss-fff}" + ".docx";
        }

        /// <summary>
        /// On success, leaves the filled document open in a visible Word window; on any failure,
        /// reports the message and quits Word without saving changes. The template is opened
        /// read-only and saved at once under a new name, so the edits that follow go to the new
        /// .docx and the template is not modified.
        /// </summary>
        public void Export(HarvestUnit unit, string unitKey)
        {
            var template = PathHelper.GetExportWordTemplateRus();
            if (string.IsNullOrWhiteSpace(template))
            {
                Globals.MessageWarn("Не найден файл шаблона: " + Environment.NewLine + template);
                return;
            }

            if (!PathHelper.CreateOutputFolder(PathHelper.GetWordOutputFolder(), "Не удалось создать папку для отводов"))
            {
                return;
            }

            Application word = null;
            try
            {
                // A wait cursor is set and pending messages are pumped so the cursor appears
                // before Word starts; the finally block restores it.
                Cursor.Current = Cursors.WaitCursor;
                System.Windows.Forms.Application.DoEvents();

                // The COM object is created from a class ID and cast to the Word Application
                // interface. If the cast fails, the exception reaches the catch below.
                var wordType = Type.GetTypeFromCLSID(new Guid("000209FF-0000-0000-C000-000000000046"));
                word = (Application)Activator.CreateInstance(wordType);

                var doc = word.Documents.Open(template, ReadOnly: true);
                var newFilename = GetOutputFilename(unitKey);

                doc.SaveAs(newFilename, WdSaveFormat.wdFormatXMLDocument);

                doc.ActiveWindow.View.Type = WdViewType.wdPrintView;
                // Screen updates stay off while rows are filled and merged, and are turned back on
                // just before Word is shown.
                word.ScreenUpdating = false;

                AddHeaderText(doc, "Тестовый шаблон" + Environment.NewLine + "Формируется по эксплуатационной площади, с округлением градусов до 0,1 градуса");
                ShowUnitInfo(doc, unit, unitKey);

                var binding = unit.GetBinding();
                // Number of binding segments, which becomes the offset for the unit's point
                // numbers. A binding with four stored points gives 3; with no binding, the null
                // propagates and gives 0.
                int numPoints = (binding?.Shape?.NumPoints - 1) ?? 0;
                if (binding != null)
                {
                    FillCoordinates(word, doc, binding.Shape, unitKey, true, 0);
                }
                FillCoordinates(word, doc, unit.Shape, unitKey, false, numPoints);

                // Merging runs only after all rows exist, because the lower merge position depends
                // on the binding's row count.
                MergeVerticalCells(word, doc, 0, true);
                // The offset is binding NumPoints minus 2. Four binding points give 2, so rows 9
                // and 10 are merged; no binding gives 0, so rows 7 and 8 are merged.
                MergeVerticalCells(word, doc, (binding?.Shape?.NumPoints - 2) ?? 0, false);

                word.ScreenUpdating = true;
                word.Visible = true;
            }
            catch (Exception e)
            {
                Globals.MessageWarn("Ошибка при заполнении шаблона:" + Environment.NewLine + e.Message);
                if (word != null)
                {
                    word.Quit(false);
                }
                return;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                System.Windows.Forms.Application.DoEvents();
            }
        }

        private void AddHeaderText(Document doc, string text)
        {
            var header = doc.Sections[1].Headers[WdHeaderFooterIndex.wdHeaderFooterPrimary];
            header.Range.Text = text;
        }

        private void ShowUnitInfo(Document doc, HarvestUnit unit, string unitKey)
        {
            // Both areas come from the map's CalculateGeoArea. The third cell is the unit area
            // minus all its exclusions. Each value is printed with one decimal, so 12.34 with 2.0
            // of exclusions shows as 12.3 and 10.3.
            double areaGeo = _map.CalculateGeoArea(unit.Shape);
            double exArea = unit.GetExclusions().Sum(x => _map.CalculateGeoArea(x.Shape));

            Table layout = doc.Tables[1];
            layout.Rows[3].Cells[1].Range.Text = unitKey;
            layout.Rows[3].Cells[2].Range.Text = $"{areaGeo:0.0}";
            layout.Rows[3].Cells[3].Range.Text = $"{areaGeo - exArea:0.0}";
        }

        private void FillCoordinates(Application app, Document doc, Shape shape, string unitKey, bool isBinding, int bindingPointCount)
        {
            if (shape == null)
            {
                return;
            }
            // Adding the shape to the map's active shapes yields an EditShape that reports the
            // angle and length of each segment. The finally block removes the last entry, which
            // assumes nothing else was added in the meantime.
            EditShape editShape = _shapes.Add(shape, -1, -1);

            try
            {
                // The loop stops one short of NumPoints, so a shape with five points gives four
                // rows.
                for (int i = 0; i < shape.NumPoints - 1; i++)
                {
                    var row = GetRow(app, doc, i, isBinding);

                    row.Cells[1].Range.Text = unitKey;
                    row.Cells[2].Range.Text = $"{i + 1 + bindingPointCount}";

                    row.Cells[3].Range.Text = $"{i + 2 + bindingPointCount}";
                    // The unit's last segment closes the ring, so its end number points back to
                    // the unit's first number. With three binding segments and a five-point unit,
                    // the rows read 4-5, 5-6, 6-7 and 7-4, and the binding's last row already
                    // ended at 4.
                    if (i == shape.NumPoints - 2 && !isBinding)
                    {
                        row.Cells[3].Range.Text = $"{bindingPointCount + 1}";
                    }

                    // The segment angle is normalized as an azimuth, then shown as a rumb in
                    // degrees and minutes, followed by the azimuth in parentheses to one decimal.
                    double angle = DegreeHelper.NormalizeAzimuth(editShape.SegmentAngle[i]);
                    Rumb rumb = Rumb.AzimuthToRumb(angle);
                    row.Cells[4].Range.Text = $"{rumb.ToLocalString(tkAngleFormat.afMinutes)}/({angle:0.0})";

                    row.Cells[5].Range.Text = $"{editShape.SegmentLength[i]:0.0}";

                    double x = 0, y = 0;
                    // Points are converted in place with Projections.GoogleMercatorToWgs84. If
                    // reading or converting fails, the two coordinate cells stay empty.
                    if (editShape.get_PointXY(i, out x, out y) && Projections.GoogleMercatorToWgs84.Transform(ref x, ref y))
                    {
                        row.Cells[6].Range.Text = DegreeHelper.FormatAngle(x, AngleFormat.DegreesWithDecimals, true);
                        row.Cells[7].Range.Text = DegreeHelper.FormatAngle(y, AngleFormat.DegreesWithDecimals, true);
                    }
                    SetFontsAndAlignment(row);
                }
            }
            finally
            {
                _shapes.Remove(_shapes.Count - 1);
            }
        }

        /// <summary>
        /// Binding rows start at row 5 of the second table and grow by inserting a row below
        /// through the selection. Unit rows start at the table's last row, and further unit rows
        /// are appended at the end.
        /// </summary>
        private Row GetRow(Application app, Document doc, int i, bool isBinding)
        {
            Table table = doc.Tables[2];
            if (i == 0)
            {
                return isBinding ? table.Rows[5] : table.Rows[table.Rows.Count];
            }
            else
            {
                if (isBinding)
                {
                    table.Rows[5 + i].Select();
                    app.Selection.InsertRowsBelow();
                    return table.Rows[5 + i];
                }
                else
                {
                    // Используем Missing.Value для обязательного параметра
                    object missing = System.Reflection.Missing.Value;
                    return table.Rows.Add(ref missing);
                }
            }
        }

        /// <summary>
        /// Applies one font to all seven cells, with size 12 for the key, point numbers and length,
        /// 10 for the bearing and 8 for the coordinates, centred both vertically and horizontally.
        /// </summary>
        private void SetFontsAndAlignment(Row row)
        {
            for (int i = 1; i <= 7; i++)
            {
                row.Cells[i].Range.Font.Name = "Times New Roman";
                switch (i)
                {
                    case 1: case 2: case 3: case 5:
                        row.Cells[i].Range.Font.Size = 12;
                        break;
                    case 4:
                        row.Cells[i].Range.Font.Size = 10;
                        break;
                    case 6: case 7:
                        row.Cells[i].Range.Font.Size = 8;
                        break;
                }

                row.Cells[i].VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalCenter;
                row.Cells[i].Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphCenter;
            }
        }

        /// <summary>
        /// Merges columns 1 to 5 across two rows: rows 2 and 3 for the binding part, or rows 7 and
        /// 8 shifted down by numPoints for the unit part. A negative offset is clamped to 0.
        /// </summary>
        private void MergeVerticalCells(Application app, Document doc, int numPoints, bool isBinding)
        {
            Table table = doc.Tables[2];
            if (numPoints < 0)
            {
                numPoints = 0;
            }

            for (int i = 1; i <= 5; i++)
            {
                int a = isBinding ? 2 : 7 + numPoints;
                int b = isBinding ? 3 : 8 + numPoints;
                Cell top = table.Cell(a, i);
                Cell bottom = table.Cell(b, i);

                Range range = doc.Range(top.Range.Start, bottom.Range.End);
                // The merge goes through the selection, so it also changes the Word selection.
                range.Select();
                app.Selection.Cells.Merge();
            }
        }
    }
}
