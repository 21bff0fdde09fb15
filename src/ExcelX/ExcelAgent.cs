using System.Text;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelX.ExcelLib
{
    /// <summary>
    /// Fills a report workbook: opens a template, copies its standard sheet to a new one, writes that sheet and saves the workbook.
    /// </summary>
    public class ExcelAgent
    {
        /// <summary>
        /// Each agent starts its own Excel instance when it is constructed.
        /// </summary>
        public Excel.Application _app;
        public string Company;
        public string strExcelFile;
        private Excel.Workbook workbook;
        private Excel.Worksheet worksheet;
        private string fileName;

        public ExcelAgent()
        {
            _app = new Excel.Application();
        }

        public void Open(string path)
        {
            workbook = _app.Workbooks.Open(path);
        }

        /// <summary>
        /// Copies the sheet standardSheet to a new last sheet named sheetName, which the calls after it write;
        /// the workbook is saved as fileName. Every caller passes the last two empty: they are not used.
        /// </summary>
        public void CreateNewSheet(string fileName, string standardSheet, string sheetName, string option1, string option2)
        {
            this.fileName = fileName;
            // The standard sheet is looked up by name. Excel's Worksheets collection is 1-based,
            // so Worksheets[Count] is the last sheet.
            Excel.Worksheet standard = (Excel.Worksheet)workbook.Worksheets[standardSheet];
            // The copy goes after the current last sheet, so it becomes the new last one. With 3
            // sheets, the copy is sheet 4, and Worksheets[4] picks it on the next line.
            standard.Copy(After: workbook.Worksheets[workbook.Worksheets.Count]);
            worksheet = (Excel.Worksheet)workbook.Worksheets[workbook.Worksheets.Count];
            // Excel refuses a name that another sheet of the workbook already has.
            worksheet.Name = sheetName;
        }

        public void SetCellValue(int row, int column, string value, bool isNumber)
        {
            // double.Parse uses the current culture and throws FormatException on text that is not
            // a number, including "".
            Cell(row, column).Value2 = isNumber ? (object)double.Parse(value) : value;
        }

        public object GetCellValue(int row, int column)
        {
            return Cell(row, column).Value2;
        }

        /// <summary>
        /// The text of the rows x1 to x2 in the columns y1 to y2.
        /// </summary>
        public string GetRangeValue(int x1, int x2, int y1, int y2)
        {
            var text = new StringBuilder();
            // Cells are joined row by row with no separator. An empty cell adds nothing.
            for (int x = x1; x <= x2; x++)
                for (int y = y1; y <= y2; y++)
                    text.Append(GetCellValue(x, y));
            return text.ToString();
        }

        public void HideRows(int x1, int y1, int x2, int y2)
        {
            // Hides rows x1 to x2 inclusive. The column only picks a cell in each row.
            for (int x = x1; x <= x2; x++)
                Cell(x, y1).EntireRow.Hidden = true;
        }

        public void Save()
        {
            // Uses the fileName given to CreateNewSheet, so CreateNewSheet must run first.
            workbook.SaveAs(fileName);
        }

        private Excel.Range Cell(int row, int column)
        {
            // Excel's Cells is 1-based: Cell(1, 1) is A1.
            return (Excel.Range)worksheet.Cells[row, column];
        }
    }
}
