// Stand-in for Microsoft Excel's interop (Excel is a host program that cannot run here): a workbook
// of one sheet kept in memory, whose SaveAs writes the used range as UTF-8 text, one line a row,
// cells separated by tabs. Workbooks and Range are declared in PelrovioCore's own Excel.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlBordersIndex
    {
        xlEdgeLeft,
        xlEdgeTop,
        xlEdgeBottom,
        xlEdgeRight,
    }

    public enum XlLineStyle
    {
        xlLineStyleNone,
        xlContinuous,
    }

    /// <summary>
    /// `new Application()` makes the managed ApplicationClass directly.
    /// </summary>
    [ComImport, Guid("5C1A3E0B-8E55-4D2B-9D0E-3B7F1B6C2A41"), CoClass(typeof(ApplicationClass))]
    public interface Application
    {
        Workbooks Workbooks { get; }

        object ActiveSheet { get; }

        void Quit();
    }

    public interface Workbook
    {
        object ActiveSheet { get; }

        void Close(object SaveChanges);
    }

    public interface _Worksheet
    {
        /// <summary>
        /// Cells[row, column] gives a dynamic cell, as with the real interop.
        /// </summary>
        dynamic Cells { get; }

        Range UsedRange { get; }

        void SaveAs(string Filename);
    }

    public class ApplicationClass : Application, Workbooks
    {
        private readonly List<WorkbookClass> _workbooks = new List<WorkbookClass>();

        public ApplicationClass()
        {
            Last = this;
        }

        /// <summary>
        /// The application made last, so a test can read the sheet it filled.
        /// </summary>
        public static ApplicationClass Last { get; private set; }

        public Workbooks Workbooks
        {
            get { return this; }
        }

        public object ActiveSheet
        {
            get { return _workbooks.Count > 0 ? _workbooks[_workbooks.Count - 1].ActiveSheet : null; }
        }

        public bool Running { get; private set; } = true;

        /// <summary>
        /// The Template argument is ignored here; Excel bases the new workbook on it.
        /// </summary>
        public Workbook Add(object Template)
        {
            var workbook = new WorkbookClass();
            _workbooks.Add(workbook);
            return workbook;
        }

        /// <summary>
        /// Quit here only clears Running, whereas Excel shuts the application down.
        /// </summary>
        public void Quit()
        {
            Running = false;
        }

        public IEnumerator GetEnumerator()
        {
            return _workbooks.GetEnumerator();
        }
    }

    public class WorkbookClass : Workbook
    {
        private readonly WorksheetClass _sheet = new WorksheetClass();

        public object ActiveSheet
        {
            get { return _sheet; }
        }

        public bool Closed { get; private set; }

        /// <summary>
        /// SaveChanges is ignored and nothing is written here, unlike Excel, which saves the
        /// workbook when it is true.
        /// </summary>
        public void Close(object SaveChanges)
        {
            Closed = true;
        }
    }

    public class WorksheetClass : _Worksheet
    {
        private readonly Dictionary<Tuple<int, int>, CellClass> _cells = new Dictionary<Tuple<int, int>, CellClass>();

        public WorksheetClass()
        {
            ColumnWidths = new Dictionary<int, int>();
        }

        public dynamic Cells
        {
            get { return new RangeClass(this); }
        }

        public Range UsedRange
        {
            get { return new RangeClass(this); }
        }

        /// <summary>
        /// Column widths in characters, set by AutoFit.
        /// </summary>
        public Dictionary<int, int> ColumnWidths { get; private set; }

        public CellClass Cell(int row, int column)
        {
            var key = Tuple.Create(row, column);
            if (!_cells.ContainsKey(key))
            {
                _cells[key] = new CellClass();
            }

            return _cells[key];
        }

        /// <summary>
        /// Here the used cells are written as UTF-8 tab-separated text whatever the file name,
        /// unlike Excel, which saves a workbook file in its own format.
        /// </summary>
        public void SaveAs(string Filename)
        {
            int rows = _cells.Keys.Select(k => k.Item1).DefaultIfEmpty(0).Max();
            int columns = _cells.Keys.Select(k => k.Item2).DefaultIfEmpty(0).Max();
            var lines = Enumerable.Range(1, rows)
                .Select(r => string.Join("\t", Enumerable.Range(1, columns).Select(c => Text(r, c))));
            File.WriteAllLines(Filename, lines, new UTF8Encoding(false));
        }

        internal void AutoFit()
        {
            foreach (var column in _cells.Keys.Select(k => k.Item2).Distinct())
            {
                ColumnWidths[column] = _cells.Where(c => c.Key.Item2 == column).Max(c => Text(c.Key.Item1, column).Length);
            }
        }

        private string Text(int row, int column)
        {
            CellClass cell;
            return _cells.TryGetValue(Tuple.Create(row, column), out cell) ? Convert.ToString(cell.Value) : string.Empty;
        }
    }

    /// <summary>
    /// The whole sheet seen as a range: its cells by row and column, and its columns.
    /// </summary>
    public class RangeClass : Range
    {
        private readonly WorksheetClass _sheet;

        public RangeClass(WorksheetClass sheet)
        {
            _sheet = sheet;
        }

        public Range Columns
        {
            get { return this; }
        }

        public object this[object RowIndex, object ColumnIndex]
        {
            get { return _sheet.Cell(Convert.ToInt32(RowIndex), Convert.ToInt32(ColumnIndex)); }
            set { _sheet.Cell(Convert.ToInt32(RowIndex), Convert.ToInt32(ColumnIndex)).Value = value; }
        }

        public object AutoFit()
        {
            _sheet.AutoFit();
            return true;
        }

        /// <summary>
        /// Enumerating a range throws here, whereas Excel's Range yields its cells.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            throw new NotSupportedException();
        }
    }

    public class CellClass
    {
        public CellClass()
        {
            Interior = new InteriorClass();
            Borders = new BordersClass();
        }

        public object Value { get; set; }

        public object NumberFormat { get; set; }

        public InteriorClass Interior { get; private set; }

        public BordersClass Borders { get; private set; }
    }

    public class InteriorClass
    {
        public object Color { get; set; }
    }

    public class BordersClass
    {
        private readonly Dictionary<XlBordersIndex, BorderClass> _borders = new Dictionary<XlBordersIndex, BorderClass>();

        public BorderClass this[XlBordersIndex index]
        {
            get
            {
                if (!_borders.ContainsKey(index))
                {
                    _borders[index] = new BorderClass();
                }

                return _borders[index];
            }
        }
    }

    public class BorderClass
    {
        public object LineStyle { get; set; }

        public object Color { get; set; }
    }
}
