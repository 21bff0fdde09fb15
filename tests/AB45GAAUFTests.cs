/*
 * Checks AB45GAAUF's order query and report against the report service's data. Query fills a
 * one-row KRS/LFD/POS table and returns the AB45GAAUF table of BuildWBBST's result. Two tests
 * check those rows; the third merges them into an INTEXDataSet, writes the report and reads the
 * saved .xls back through NPOI.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using ReflectionStudio.Core.Database;
using WPFExcelReport;
using Xunit;

public class AB45GAAUFTests
{
    private readonly OracleConnection oracleDB = new OracleConnection();
    private readonly IntexReptServBLClient proxy = new IntexReptServBLClient();

    // As btnQuery_Click: the order number as typed, LFD and POS padded.
    private DataTable Query(string krs, string lfd, string pos)
    {
        var data = new AB45GAAUFData { OracleDB = oracleDB, proxy = proxy };
        var tableUI = new DataTable("UIData");
        tableUI.Columns.Add("KRS", typeof(string));
        tableUI.Columns.Add("LFD", typeof(string));
        tableUI.Columns.Add("POS", typeof(string));
        DataRow dwUI = tableUI.NewRow();
        dwUI["KRS"] = krs;
        // Right keeps the last six characters: "101" becomes "000000101" and then "000101", and
        // POS "1" becomes "001". An empty value stays empty.
        dwUI["LFD"] = lfd.Length > 0 ? data.Right("000000" + lfd, 6) : lfd;
        dwUI["POS"] = pos.Length > 0 ? data.Right("000" + pos, 3) : pos;
        return data.BuildWBBST(dwUI).Tables["AB45GAAUF"];
    }

    [Fact]
    public void QueryReadsEachYarnLineOfTheOrderInChinese()
    {
        // The empty filter keeps every row, and sorting by YARN fixes the order that the indexes
        // below rely on.
        DataRow[] rows = Query("JS", "101", "1").Select("", "YARN");

        Assert.Equal(new[] { "C32-01-RED", "C40-01-WHITE", "T30-02-BLACK" }, rows.Select(r => r["YARN"]));
        DataRow white = rows[1];
        Assert.Equal("JS-101-1", white["ORDERNO"]);
        Assert.Equal("华纺浆纱厂", white["FACTORY"]);
        Assert.Equal("40S精梳棉纱H1", white["YARNDES"]);
        Assert.Equal("漂白", white["COLORDES"]);
        // ARTICLE and SPPART hold several values joined by semicolons in no fixed order, so Parts
        // sorts them before comparing.
        Assert.Equal(new[] { "A1001-BLUE-01", "A1002-GREY-02" }, Parts(white["ARTICLE"]));
        Assert.Equal(new[] { "WARP", "WEFT" }, Parts(white["SPPART"]));
        // Both values are compared as objects, so this passes only if the column holds decimals.
        Assert.Equal(1200m, white["REQWEI"]);
        Assert.Equal(900m, white["REMAINWEI"]);
        Assert.Equal("", rows[2]["COLORDES"]);
        Assert.Equal("", rows[2]["SPPART"]);
    }

    [Fact]
    public void QueryOfAnUnknownOrderGivesNoRows()
    {
        // An unknown order must still give the AB45GAAUF table, only with no rows.
        Assert.Empty(Query("JS", "999", "1").Rows);
    }

    [Fact]
    public void ReportWritesTheQueriedRowsIntoACopyOfTheTemplate()
    {
        var setUI = new INTEXDataSet();
        setUI.Merge(Query("JS", "101", "1").DataSet);
        var dicParamater = new Dictionary<string, object>
        {
            ["OracleDB"] = oracleDB, ["proxy"] = proxy, ["Company"] = "ZENVAREL", ["ExcelFile"] = "ZENVAREL\\ZENVARELPlanningReport.xls",
            ["ABPAUFKRS"] = "JS", ["ABPAUFLFD"] = "101", ["ABPAUFPOS"] = "1",
        };
        var m_DataX = new AB45GAAUFData(dicParamater) { OracleDB = oracleDB, proxy = proxy };
        // The report writes through the data object's Excel agent, so the Visible flag checked at
        // the end is the one set during the report's writing.
        var m_rpt = new AB45GAAUFReport(dicParamater) { dsSource = setUI, PrintType = "JustExcel", exAgent = m_DataX.exAgent };
        m_rpt.WriteExcelReport("EXCEL");

        HSSFWorkbook book;
        // The test expects the workbook in the working directory under a name ending in the order
        // number, with a sheet of that name.
        using (var file = File.OpenRead("浆纱配纱情况JS-101-1.xls"))
            book = new HSSFWorkbook(file);
        var sheet = book.GetSheet("JS-101-1");
        Assert.Equal("订单号", sheet.GetRow(2).GetCell(0).StringCellValue);
        Assert.Equal("已配重量", sheet.GetRow(2).GetCell(10).StringCellValue);
        DataTable rows = setUI.Tables["AB45GAAUF"];
        // Data rows start at index 3, one per table row. Each holds that row's values for the
        // report's columns, in their order, as text.
        for (int i = 0; i < rows.Rows.Count; i++)
            Assert.Equal(m_rpt.columns.Cast<string>().Select(c => rows.Rows[i][c].ToString()),
                sheet.GetRow(3 + i).Cells.Select(c => c.StringCellValue));
        // Nothing is written below the last data row.
        Assert.Null(sheet.GetRow(3 + rows.Rows.Count));
        Assert.True(m_DataX.exAgent._app.Visible);
    }

    private static IEnumerable<string> Parts(object joined)
    {
        // Empty parts are dropped, so a trailing or doubled separator adds nothing.
        return joined.ToString().Split(';').Where(p => p != "").OrderBy(p => p);
    }
}
