using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using System.Data;

namespace Pelrovio.Core.Helpers
{
    public static class CsvHelper
    {
        /// <summary>
        /// Every field is wrapped in double quotes, with quotes inside names and values doubled;
        /// the file is written as UTF-16 to "excel.csv" in the current directory.
        /// </summary>
        public static void ExportToCsv(DataTable dt)
        {
            var lines = new List<string>();
            var columnNames = dt.Columns.Cast<DataColumn>().Select(column => column.ColumnName).ToArray();

            var header = string.Join(",", columnNames.Select(name => "\"" + name.Replace("\"", "\"\"") + "\""));
            lines.Add(header);

            var valueLines = dt.AsEnumerable()
               .Select(row => string.Join(",", row.ItemArray.Select(val => $"\"{val.ToString().Replace("\"", "\"\"")}\"")));
            lines.AddRange(valueLines);

            File.WriteAllLines("excel.csv", lines, Encoding.Unicode);
        }
    }
}
