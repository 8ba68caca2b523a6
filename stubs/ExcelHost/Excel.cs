// Stand-in of Excel (stubs/ExcelHost): an application with one workbook whose active worksheet keeps
// its cells in memory: values (converted as Excel converts typed input), comments, bold, colours,
// column widths, inserted rows and columns. Only what the add-in uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Excel;

namespace ExcelHost
{
    public class ExcelApplication : Application
    {
        public ExcelApplication()
        {
            Workbook = new ExcelWorkbook();
        }

        public ExcelWorkbook Workbook { get; set; }

        public Workbook ActiveWorkbook { get { return Workbook; } }
    }

    public class ExcelWorkbook : Workbook
    {
        public ExcelWorksheet Sheet = new ExcelWorksheet();

        public dynamic ActiveSheet { get { return Sheet; } }
    }

    public class ExcelComment : Comment
    {
        public string Text;
    }

    public class ExcelWorksheet : Worksheet
    {
        public const int MaxRow = 1048576, MaxColumn = 16384;
        public readonly object Sync = new object();
        private Dictionary<Tuple<int, int>, object> values = new Dictionary<Tuple<int, int>, object>();
        private Dictionary<Tuple<int, int>, ExcelComment> comments = new Dictionary<Tuple<int, int>, ExcelComment>();
        private Dictionary<int, double> widths = new Dictionary<int, double>();
        // format rules: rectangle, property and value; the last rule that covers a cell wins
        private List<Tuple<int[], string, object>> formats = new List<Tuple<int[], string, object>>();

        public Range Cells { get { return new ExcelRange(this, 1, 1, MaxRow, MaxColumn, 'C'); } }
        public Range Columns { get { return new ExcelRange(this, 1, 1, MaxRow, MaxColumn, 'K'); } }
        public Range Rows { get { return new ExcelRange(this, 1, 1, MaxRow, MaxColumn, 'R'); } }
        dynamic Worksheet.Range { get { return Cells; } }
        /// <summary>
        /// The second cell argument is ignored and only cell1's address is used, unlike Excel,
        /// where Range[cell1, cell2] spans the rectangle between both.
        /// </summary>
        Range _Worksheet.this[object cell1, object cell2] { get { return Resolve((string)cell1); } }

        public static int ColumnNumber(string letters)
        {
            return letters.ToUpperInvariant().Aggregate(0, (n, c) => n * 26 + (c - 'A' + 1));
        }

        public static string ColumnName(int column)
        {
            string name = "";
            for (; column > 0; column = (column - 1) / 26) name = (char)('A' + (column - 1) % 26) + name;
            return name;
        }

        /// <summary>A range by address: "A1", "A1:C3", "A:A", "1:1".</summary>
        public ExcelRange Resolve(string address)
        {
            Match m = Regex.Match(address.Replace("$", ""), @"^([A-Za-z]*)(\d*)(?::([A-Za-z]*)(\d*))?$");
            if (!m.Success || address.Length == 0) throw new ArgumentException("Bad address: " + address);
            string c1 = m.Groups[1].Value, r1 = m.Groups[2].Value;
            string c2 = m.Groups[3].Success ? m.Groups[3].Value : c1, r2 = m.Groups[3].Success ? m.Groups[4].Value : r1;
            return new ExcelRange(this, r1 == "" ? 1 : int.Parse(r1), c1 == "" ? 1 : ColumnNumber(c1),
                r2 == "" ? MaxRow : int.Parse(r2), c2 == "" ? MaxColumn : ColumnNumber(c2), 'C');
        }

        /// <summary>Converts a value as Excel does with typed input: numbers and dates are recognised, a leading ' keeps text.</summary>
        public static object Convert(object value)
        {
            string text = value as string;
            if (text != null)
            {
                double number;
                DateTime date;
                if (text.StartsWith("'")) return text.Substring(1);
                if (text.Length == 0) return null;
                if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number)) return number;
                if (DateTime.TryParseExact(text, new[] { "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)) return date;
                return text;
            }
            if (value is int || value is long || value is float || value is decimal || value is short) return System.Convert.ToDouble(value);
            return value == Missing.Value ? null : value;
        }

        public object GetValue(int row, int column)
        {
            lock (Sync)
            {
                object value;
                return values.TryGetValue(Tuple.Create(row, column), out value) ? value : null;
            }
        }

        public void SetValue(int row, int column, object value)
        {
            lock (Sync)
            {
                value = Convert(value);
                if (value == null) values.Remove(Tuple.Create(row, column));
                else values[Tuple.Create(row, column)] = value;
            }
        }

        public string GetComment(int row, int column)
        {
            lock (Sync)
            {
                ExcelComment comment;
                return comments.TryGetValue(Tuple.Create(row, column), out comment) ? comment.Text : null;
            }
        }

        public Comment AddComment(int row, int column, string text)
        {
            lock (Sync)
            {
                if (comments.ContainsKey(Tuple.Create(row, column))) throw new InvalidOperationException("The cell " + ColumnName(column) + row + " already has a comment.");
                ExcelComment comment = new ExcelComment { Text = text };
                comments[Tuple.Create(row, column)] = comment;
                return comment;
            }
        }

        public object GetFormat(int row, int column, string property)
        {
            lock (Sync)
            {
                Tuple<int[], string, object> rule = formats.LastOrDefault(f => f.Item2 == property && f.Item1[0] <= row && row <= f.Item1[2] && f.Item1[1] <= column && column <= f.Item1[3]);
                return rule == null ? null : rule.Item3;
            }
        }

        public void SetFormat(int[] area, string property, object value)
        {
            lock (Sync) formats.Add(Tuple.Create((int[])area.Clone(), property, value));
        }

        public double GetWidth(int column)
        {
            lock (Sync)
            {
                double width;
                return widths.TryGetValue(column, out width) ? width : 8.43;
            }
        }

        public void SetWidth(int column, double width)
        {
            lock (Sync) widths[column] = width;
        }

        /// <summary>The cells that hold values inside an area.</summary>
        public List<Tuple<int, int>> UsedCells(int[] area)
        {
            lock (Sync) return values.Keys.Where(k => area[0] <= k.Item1 && k.Item1 <= area[2] && area[1] <= k.Item2 && k.Item2 <= area[3]).OrderBy(k => k.Item1).ThenBy(k => k.Item2).ToList();
        }

        public void Clear(int[] area, bool contents, bool comment)
        {
            lock (Sync)
            {
                if (contents) foreach (var key in values.Keys.Where(k => area[0] <= k.Item1 && k.Item1 <= area[2] && area[1] <= k.Item2 && k.Item2 <= area[3]).ToList()) values.Remove(key);
                if (comment) foreach (var key in comments.Keys.Where(k => area[0] <= k.Item1 && k.Item1 <= area[2] && area[1] <= k.Item2 && k.Item2 <= area[3]).ToList()) comments.Remove(key);
            }
        }

        /// <summary>Inserts count rows before row 'at' (rows true) or count columns before column 'at', shifting what follows.</summary>
        public void Insert(bool rows, int at, int count)
        {
            lock (Sync)
            {
                Func<Tuple<int, int>, Tuple<int, int>> move = k => rows
                    ? (k.Item1 >= at ? Tuple.Create(k.Item1 + count, k.Item2) : k)
                    : (k.Item2 >= at ? Tuple.Create(k.Item1, k.Item2 + count) : k);
                values = values.ToDictionary(p => move(p.Key), p => p.Value);
                comments = comments.ToDictionary(p => move(p.Key), p => p.Value);
                if (!rows) widths = widths.ToDictionary(p => p.Key >= at ? p.Key + count : p.Key, p => p.Value);
                int low = rows ? 0 : 1, high = rows ? 2 : 3, max = rows ? MaxRow : MaxColumn;
                foreach (var rule in formats)
                {
                    if (rule.Item1[low] >= at) rule.Item1[low] = Math.Min(rule.Item1[low] + count, max);
                    if (rule.Item1[high] >= at && rule.Item1[high] < max) rule.Item1[high] = Math.Min(rule.Item1[high] + count, max);
                }
            }
        }
    }

    public class ExcelFont : Font
    {
        private readonly ExcelRange range;
        public ExcelFont(ExcelRange range) { this.range = range; }
        public object Bold
        {
            get { return range.Sheet.GetFormat(range.Row, range.Column, "Bold") ?? false; }
            set { range.Sheet.SetFormat(range.Area, "Bold", value); }
        }
    }

    public class ExcelInterior : Interior
    {
        private readonly ExcelRange range;
        public ExcelInterior(ExcelRange range) { this.range = range; }
        public object Color
        {
            get { return range.Sheet.GetFormat(range.Row, range.Column, "Color"); }
            set { range.Sheet.SetFormat(range.Area, "Color", value); }
        }
        public object ColorIndex
        {
            // The getter gives 0 for no fill and 1 for any colour, and the setter ignores its
            // value and always removes the fill, unlike Excel, which reads and applies palette
            // indexes.
            get { return Color == null ? 0 : 1; }
            // index 0 (or none) takes the colour away
            set { range.Sheet.SetFormat(range.Area, "Color", null); }
        }
    }

    public class ExcelRange : Range
    {
        public readonly ExcelWorksheet Sheet;
        public readonly int[] Area;
        private readonly char kind;

        public ExcelRange(ExcelWorksheet sheet, int row1, int column1, int row2, int column2, char kind)
        {
            Sheet = sheet;
            Area = new[] { row1, column1, row2, column2 };
            this.kind = kind;
        }

        public int Row { get { return Area[0]; } }
        public int Column { get { return Area[1]; } }
        private bool WholeColumns { get { return Area[0] == 1 && Area[2] == ExcelWorksheet.MaxRow; } }
        private bool WholeRows { get { return Area[1] == 1 && Area[3] == ExcelWorksheet.MaxColumn; } }

        public dynamic this[object rowIndex] { get { return this[rowIndex, Missing.Value]; } }

        /// <summary>By address, or the n-th column of Columns, the n-th row of Rows, a cell of Cells.</summary>
        public dynamic this[object rowIndex, object columnIndex]
        {
            get
            {
                if (rowIndex is string) return Sheet.Resolve((string)rowIndex);
                int n = System.Convert.ToInt32(rowIndex);
                if (kind == 'K') return new ExcelRange(Sheet, 1, Area[1] + n - 1, ExcelWorksheet.MaxRow, Area[1] + n - 1, 'C');
                if (kind == 'R') return new ExcelRange(Sheet, Area[0] + n - 1, 1, Area[0] + n - 1, ExcelWorksheet.MaxColumn, 'C');
                int column = Area[1] + System.Convert.ToInt32(columnIndex) - 1;
                return new ExcelRange(Sheet, Area[0] + n - 1, column, Area[0] + n - 1, column, 'C');
            }
            set { ((ExcelRange)this[rowIndex, columnIndex]).Value = value; }
        }

        public dynamic Value
        {
            // Get and set touch only the top-left cell, unlike Excel, which returns an array for a
            // multi-cell range and writes a value into every cell.
            get { return Sheet.GetValue(Row, Column); }
            set { Sheet.SetValue(Row, Column, value); }
        }

        public object get_Value(object rangeValueDataType) { return Value; }

        public void set_Value(object rangeValueDataType, object value) { Value = value; }

        public Range get_Offset(object rowOffset, object columnOffset)
        {
            int r = rowOffset == null || rowOffset == Missing.Value ? 0 : System.Convert.ToInt32(rowOffset);
            int c = columnOffset == null || columnOffset == Missing.Value ? 0 : System.Convert.ToInt32(columnOffset);
            return new ExcelRange(Sheet, Area[0] + r, Area[1] + c, Area[2] + r, Area[3] + c, kind);
        }

        public dynamic Offset { get { return new OffsetIndexer(this); } }

        public class OffsetIndexer
        {
            private readonly ExcelRange range;
            public OffsetIndexer(ExcelRange range) { this.range = range; }
            public Range this[object rowOffset, object columnOffset] { get { return range.get_Offset(rowOffset, columnOffset); } }
        }

        public Range EntireColumn { get { return new ExcelRange(Sheet, 1, Area[1], ExcelWorksheet.MaxRow, Area[3], 'C'); } }

        public Font Font { get { return new ExcelFont(this); } }

        public Interior Interior { get { return new ExcelInterior(this); } }

        public object ColumnWidth
        {
            get { return Sheet.GetWidth(Column); }
            set { for (int c = Area[1]; c <= Area[3]; c++) Sheet.SetWidth(c, System.Convert.ToDouble(value)); }
        }

        /// <summary>Whole columns shift right, whole rows and cells shift down.</summary>
        public object Insert(object Shift = null, object CopyOrigin = null)
        {
            // Shift and CopyOrigin are ignored, and whole rows move even for a cell range, unlike
            // Excel, which shifts only the cells beside the range in the chosen direction.
            if (WholeColumns && !WholeRows) Sheet.Insert(false, Area[1], Area[3] - Area[1] + 1);
            else Sheet.Insert(true, Area[0], Area[2] - Area[0] + 1);
            return true;
        }

        public object ClearContents()
        {
            Sheet.Clear(Area, true, false);
            return true;
        }

        public void ClearComments()
        {
            Sheet.Clear(Area, false, true);
        }

        public Comment AddComment(object Text = null)
        {
            return Sheet.AddComment(Row, Column, Text as string);
        }

        /// <summary>Fits each column to its longest value.</summary>
        public object AutoFit()
        {
            foreach (var column in Sheet.UsedCells(Area).GroupBy(k => k.Item2))
            {
                // The width is the character count of the stored value plus one, whereas Excel
                // measures the displayed text in its font.
                Sheet.SetWidth(column.Key, column.Max(k => System.Convert.ToString(Sheet.GetValue(k.Item1, k.Item2), CultureInfo.InvariantCulture).Length) + 1);
            }
            return true;
        }

        public IEnumerator GetEnumerator()
        {
            // Only cells holding a value are enumerated, unlike Excel, which visits every cell of
            // the range.
            return Sheet.UsedCells(Area).Select(k => new ExcelRange(Sheet, k.Item1, k.Item2, k.Item1, k.Item2, 'C')).GetEnumerator();
        }
    }
}
