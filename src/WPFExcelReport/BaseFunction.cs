using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using ExcelX.ExcelLib;

namespace WPFExcelReport
{
    /// <summary>
    /// The data classes' base: reads INTEX's data through the report service and holds the Excel agent of a report.
    /// </summary>
    public class BaseFunction
    {
        public OracleConnection OracleDB;
        public IntexReptServBLClient proxy;
        public OracleCommand orlReadCommand;
        public DataSet dsResult;
        public ExcelAgent exAgent;
        public string ABPOS;

        public BaseFunction()
        {
        }

        public BaseFunction(Dictionary<string, object> DicGlobalPara)
        {
            // OracleDB and proxy are not set here; callers assign them, as the tests do.
            exAgent = new ExcelAgent();
        }

        /// <summary>
        /// Runs the command's statement with its parameters through the report service.
        /// </summary>
        public DataSet Connect2Proxy(OracleCommand orlCommand)
        {
            var parameters = new Dictionary<string, object>();
            // Names pass as they stand, and proxy must already be set.
            foreach (OracleParameter parameter in orlCommand.Parameters)
                parameters[parameter.ParameterName] = parameter.Value;
            return proxy.GetData(orlCommand.CommandText, parameters);
        }

        /// <summary>
        /// Fills the cells that hold DBNull with their column type's empty value.
        /// </summary>
        public void SetDefault(DataTable table)
        {
            foreach (DataRow row in table.Rows)
                foreach (DataColumn column in table.Columns)
                    if (row[column] == DBNull.Value)
                        row[column] = column.DataType == typeof(string) ? "" : Activator.CreateInstance(column.DataType);
        }

        /// <summary>
        /// Copies the table into the set, or adds its rows to the set's table of that name.
        /// </summary>
        public DataSet ImportDataTable(DataSet dsTarget, DataTable table)
        {
            // Tables are matched by TableName. ImportRow copies values by column name and drops
            // the columns the target lacks.
            if (dsTarget.Tables.Contains(table.TableName))
                foreach (DataRow row in table.Rows)
                    dsTarget.Tables[table.TableName].ImportRow(row);
            else
                dsTarget.Tables.Add(table.Copy());
            return dsTarget;
        }

        public string Right(string text, int length)
        {
            // Right("000000101", 6) gives "000101". Shorter text comes back whole, and null text
            // throws.
            return text.Length <= length ? text : text.Substring(text.Length - length);
        }
    }

    public class TrisType
    {
        public string Code, Sign, Description;

        public TrisType(string code, string sign, string description)
        {
            Code = code;
            Sign = sign;
            Description = description;
        }
    }

    public class WGSummary
    {
    }
}
