using System.Collections;
using System.Collections.Generic;
using System.Data;
using ExcelX.ExcelLib;

namespace WPFExcelReport
{
    /// <summary>
    /// The reports' base: the columns to write, the data, and the finishing of the filled workbook.
    /// </summary>
    public class BaseReport
    {
        public ArrayList columns = new ArrayList();
        public DataSet dsSource;
        public string PrintType;
        public ExcelAgent exAgent;

        public BaseReport()
        {
        }

        public BaseReport(Dictionary<string, object> dicParamater)
        {
        }

        /// <summary>
        /// Saves the filled workbook; for "JustExcel" shows it in Excel rather than printing it.
        /// </summary>
        public virtual void WriteExcelReport(string fileType)
        {
            // The workbook is saved before Excel is shown. Any other PrintType only saves here.
            exAgent.Save();
            // The comparison is exact and case-sensitive.
            if (PrintType == "JustExcel")
                exAgent._app.Visible = true;
        }
    }
}
