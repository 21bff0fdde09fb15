/*
 * Writes the rows prepared by AB45GAAUFData into an Excel sheet. The constructor reads the order
 * key and company from the parameter dictionary and fixes the column order. WriteExcelReport opens
 * a template workbook through exAgent, creates a sheet named after the order key, copies the
 * AB45GAAUF table of dsSource into it from row 4, and then hands over to the base class. The
 * caller must set exAgent and dsSource before calling WriteExcelReport.
 */
using System;
using System.Data;
using System.Collections;
using System.Diagnostics;
using Excel = Microsoft.Office.Interop.Excel;
using ExcelX;
using ReflectionStudio.Core.Events;

using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;

using ReflectionStudio.Core.Database;
using ReflectionStudio.Core.Helpers;
using ReflectionStudio.Components.UserControls;

namespace WPFExcelReport
{
    public class AB45GAAUFReport : BaseReport
    {
        private string ABPAUFKRS;
        private string ABPAUFLFD;
        private string ABPAUFPOS;
        private string strCompany = "ZENVAREL";
        private string strExcelFile = "";
        private string sheetName = "";
        private string Standard = "AB45GAAUF";
        private string filePath = "C:\\intex.w\\Report\\ZENVAREL\\ZENVARELPlanningReport.xls";


        public AB45GAAUFReport()
        {
        }



        /// <summary>
        /// 在构造函数中初始 Columns
        /// </summary>
        public AB45GAAUFReport(Dictionary<string, object> dicParamater)
            : base(dicParamater)
        {
            // The dictionary must hold ABPAUFKRS, ABPAUFLFD, ABPAUFPOS, Company and ExcelFile. A
            // missing key throws KeyNotFoundException and a null value throws
            // NullReferenceException, and neither is caught here.
            ABPAUFKRS = dicParamater["ABPAUFKRS"].ToString().Trim();
            ABPAUFLFD = dicParamater["ABPAUFLFD"].ToString().Trim();
            ABPAUFPOS = dicParamater["ABPAUFPOS"].ToString().Trim();

            strCompany = dicParamater["Company"].ToString().Trim();
            strExcelFile = dicParamater["ExcelFile"].ToString().Trim();

            strExcelFile = "ZENVAREL\\ZENVARELPlanningReport.xls";
            // This order fixes the sheet layout: ORDERNO goes to the first column and ALLWEI to
            // the eleventh. Every name must be a column of the AB45GAAUF table.
            columns.Add("ORDERNO");
            columns.Add("FACTORY");
            columns.Add("ORDERDAT");
            columns.Add("ARTICLE");
            columns.Add("ORDERQTY");
            columns.Add("YARN");
            columns.Add("YARNDES");
            columns.Add("COLORDES");
            columns.Add("SPPART");
            columns.Add("REQWEI");
            columns.Add("ALLWEI");

        }

        public void FillInExcelData(ArrayList columns, DataSet setSource, int xStart = 2, int yStart = 1)
        {
            try
            {
                // x is the sheet row and y the column. With xStart 4 and yStart 1, the second data
                // row fills row 5 from column 1 to column 11.
                int x = xStart;
                int y = yStart;
                DataTable dtSource = setSource.Tables["AB45GAAUF"];

                foreach (DataRow dr in dtSource.Rows)
                {
                    y = yStart;
                    foreach (string C in columns)
                    {
                        // A column name missing from the table makes dr[C] throw. The catch only
                        // logs, so the rows already written stay. DBNull values are written as
                        // empty text.
                        exAgent.SetCellValue(x, y, dr[C].ToString(), false);
                        y = y + 1;
                    }
                    x = x + 1;
                }
            }
            catch (System.Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        private void HideNullRows()
        {
            int x, x1, x2, y1, y2, hiddenRows;
            string rangeValue;
            try
            {
                hiddenRows = 0;
                x1 = 1;
                x2 = 500;
                y1 = 1;
                y2 = 2;

                // Scans rows 1 to 500 and hides each row whose first two columns are blank after
                // trimming. Rows beyond 500 are left as they are.
                for (x = x1; x <= x2; x++)
                {
                    rangeValue = exAgent.GetRangeValue(x, x, y1, y2).Trim();
                    if (rangeValue == "")
                    {
                        hiddenRows = hiddenRows + 1;
                        exAgent.HideRows(x, y1, x, y2);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }


        public override void WriteExcelReport(string fileType)
        {
            string fileExcel = "";
            string strWorkSheetName = "";

            strExcelFile = "ZENVAREL\\ZENVARELPlanningReport.xls";
            // The template path is a fixed root plus the relative file name assigned just above.
            string strTemplatePath = "C:\\intex.w\\Report\\" + strExcelFile;

            exAgent.Open(strTemplatePath);
            exAgent.Company = strCompany;
            exAgent.strExcelFile = strExcelFile;


            //First Create new Sheet
            fileExcel = "浆纱配纱情况" + ABPAUFKRS + "-" + ABPAUFLFD + "-" + ABPAUFPOS + ".xls";
            strWorkSheetName = ABPAUFKRS + "-" + ABPAUFLFD + "-" + ABPAUFPOS;
            // The sheet name joins the three key parts as given, so AB, 123 and 5 give AB-123-5.
            // The output file name adds a prefix and .xls.
            exAgent.CreateNewSheet(fileExcel, Standard, strWorkSheetName, "", "");

            // Data starts at row 4, so this method does not touch rows 1 to 3 of the template.
            this.FillInExcelData(columns, dsSource, 4, 1);

            base.WriteExcelReport(fileType);
        }
    }
}
