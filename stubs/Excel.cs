// Stand-in for Microsoft.Office.Interop.Excel: Excel is a host program that can't be had here. Only the
// members that ExcelX.ExcelLib.ExcelAgent calls, in the shapes of Excel's object model, working on real
// .xls files through NPOI. A path on drive C: maps to the folder that the setting INTEX_DRIVE_C names
// (by default the program's own folder); any other path is taken as it is.
using System;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        /// <summary>
        /// In this stub, setting it only stores the flag; in Excel, setting it true shows the
        /// application's window.
        /// </summary>
        public bool Visible { get; set; }
        public Workbooks Workbooks { get; } = new Workbooks();
    }

    public class Workbooks
    {
        public Workbook Open(string Filename)
        {
            using (var file = File.OpenRead(Workbook.MapPath(Filename)))
                return new Workbook(new HSSFWorkbook(file));
        }
    }

    public class Workbook
    {
        private readonly HSSFWorkbook book;

        internal Workbook(HSSFWorkbook book)
        {
            this.book = book;
            Worksheets = new Sheets(book);
        }

        public Sheets Worksheets { get; }

        public void SaveAs(string Filename)
        {
            using (var file = File.Create(MapPath(Filename)))
                book.Write(file);
        }

        internal static string MapPath(string path)
        {
            if (!path.StartsWith("C:\\", StringComparison.OrdinalIgnoreCase))
                return path;
            string drive = Environment.GetEnvironmentVariable("INTEX_DRIVE_C") ?? AppDomain.CurrentDomain.BaseDirectory;
            return Path.Combine(drive, path.Substring(3).Replace('\\', Path.DirectorySeparatorChar));
        }
    }

    public class Sheets
    {
        private readonly HSSFWorkbook book;

        internal Sheets(HSSFWorkbook book)
        {
            this.book = book;
        }

        public int Count => book.NumberOfSheets;

        /// <summary>
        /// In this stub, a name that matches no sheet gives a Worksheet over index -1; Excel throws
        /// instead.
        /// </summary>
        public object this[object Index] =>
            new Worksheet(book, Index is string name ? book.GetSheetIndex(name) : (int)Index - 1);
    }

    public class Worksheet
    {
        private readonly HSSFWorkbook book;
        private readonly int index;

        internal Worksheet(HSSFWorkbook book, int index)
        {
            this.book = book;
            this.index = index;
        }

        public string Name
        {
            set => book.SetSheetName(index, value);
        }

        public Range Cells => new Range(book.GetSheetAt(index), 0);

        /// <summary>Copies the sheet to stand after the sheet After.</summary>
        public void Copy(object Before = null, object After = null)
        {
            // In this stub, Before is ignored and After must be a sheet. Excel puts the copy ahead
            // of Before when Before is given, and with neither argument copies the sheet into a
            // new workbook.
            book.CloneSheet(index);
            book.SetSheetOrder(book.GetSheetName(book.NumberOfSheets - 1), ((Worksheet)After).index + 1);
        }
    }

    public class Range
    {
        private readonly ISheet sheet;
        private readonly int row, column;

        internal Range(ISheet sheet, int row, int column = 0)
        {
            this.sheet = sheet;
            this.row = row;
            this.column = column;
        }

        public object this[object RowIndex, object ColumnIndex] =>
            new Range(sheet, row + (int)RowIndex - 1, column + (int)ColumnIndex - 1);

        public Range EntireRow => new Range(sheet, row);

        public bool Hidden
        {
            set => Row.ZeroHeight = value;
        }

        public object Value2
        {
            get
            {
                ICell cell = sheet.GetRow(row)?.GetCell(column);
                if (cell == null || cell.CellType == CellType.Blank)
                    return null;
                return cell.CellType == CellType.Numeric ? (object)cell.NumericCellValue : cell.StringCellValue;
            }
            set
            {
                ICell cell = Row.GetCell(column) ?? Row.CreateCell(column);
                if (value is double number)
                    cell.SetCellValue(number);
                else
                    cell.SetCellValue(value?.ToString());
            }
        }

        private IRow Row => sheet.GetRow(row) ?? sheet.CreateRow(row);
    }
}
