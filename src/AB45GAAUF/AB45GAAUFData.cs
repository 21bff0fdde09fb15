/*
 * Loads the rows for one order key from Oracle and enriches them for display and export.
 * BuildWBBST raises progress status and calls GetRawData, which runs one parameterized query keyed
 * by the KRS, LFD and POS columns of the incoming row, re-decodes three text columns, then calls
 * GetABAUFM and GetZUTEI on each row to fill the ARTICLE and SPPART placeholders. Those two
 * helpers write into the row they are given rather than into the dataset they return. Both reuse
 * the instance's orlReadCommand and dsResult fields, so calls on one instance must not overlap.
 * Errors are logged, and an empty or partial dataset is returned.
 */
using System;
using System.Text;
using System.Collections;
using System.Data;
using System.Data.OracleClient;
using System.Diagnostics;
using System.Collections.Generic;
using Excel = Microsoft.Office.Interop.Excel;
using ExcelX;
using ReflectionStudio.Core.Database;
using ReflectionStudio.Core.Events;

namespace WPFExcelReport
{
    public class AB45GAAUFData : BaseFunction
    {       
        /// <summary>
        /// Set by the window from its own flag before each query.
        /// </summary>
        public bool flagRegenerateLastMonthData=false;
        private List<WGSummary> ListWGSummary;
        public int ThreadCount;


        /// <summary>
        /// Filled by BuildTrisList with TrisType entries, each holding a code, a sign and a label.
        /// </summary>
        ArrayList ListTris = new ArrayList();
        /// <summary>
        /// Holds four of the ListTris codes, each followed by a semicolon, including the last one.
        /// </summary>
        string TrisInclude = "";

        /// <summary>
        /// Only this constructor fills ListTris and TrisInclude. The dictionary constructor leaves
        /// them at their field initializers: an empty list and an empty string.
        /// </summary>
        public AB45GAAUFData()
        {
            BuildTrisList();
        }

        /// <summary>
        /// Passes the parameter dictionary to BaseFunction. The window uses this form when it
        /// generates the report.
        /// </summary>
        public AB45GAAUFData(Dictionary<string, object> DicGlobalPara) : base(DicGlobalPara)
        {
        }

        private void BuildTrisList()
        {
            // Replaces the list rather than appending to it, so calling this twice does not
            // duplicate entries. Each entry pairs a code with + or - and a display label.
            ListTris = new ArrayList();
            TrisType trisType = null;
            TrisInclude = "01;10;11;13;";
            trisType = new TrisType("01", "+", "净长");
            ListTris.Add(trisType);
            trisType = new TrisType("10", "+", "货物收入");
            ListTris.Add(trisType);
            trisType = new TrisType("11", "+", "货物收入");
            ListTris.Add(trisType);
            trisType = new TrisType("12", "-", "销售返回");
            ListTris.Add(trisType);
            trisType = new TrisType("13", "+", "产品录入");
            ListTris.Add(trisType);
            trisType = new TrisType("20", "-", "货物发出");
            ListTris.Add(trisType);
            trisType = new TrisType("21", "+", "货物进入");
            ListTris.Add(trisType);
            trisType = new TrisType("26", "-", "旧布卷减少");
            ListTris.Add(trisType);
            trisType = new TrisType("27", "+", "新布卷增加");
            ListTris.Add(trisType);
            trisType = new TrisType("31", "-", "发货");
            ListTris.Add(trisType);
            trisType = new TrisType("32", "+", "退货");
            ListTris.Add(trisType);
            trisType = new TrisType("36", "-", "生产消耗");
            ListTris.Add(trisType);
            trisType = new TrisType("40", "-", "等级修改减少");
            ListTris.Add(trisType);
            trisType = new TrisType("41", "-", "等级修改增加");
            ListTris.Add(trisType);
            trisType = new TrisType("42", "+", "库存修正减少");
            ListTris.Add(trisType);
            trisType = new TrisType("43", "+", "库存修正增加");
            ListTris.Add(trisType);
            trisType = new TrisType("48", "-", "生产差异-");
            ListTris.Add(trisType);
            trisType = new TrisType("49", "+", "生产差异+");
            ListTris.Add(trisType);
            trisType = new TrisType("51", "+", "消耗差异");
            ListTris.Add(trisType);
            trisType = new TrisType("61", "-", "留位");
            ListTris.Add(trisType);
            trisType = new TrisType("62", "+", "取消留位");
            ListTris.Add(trisType);
            trisType = new TrisType("64", "+", "留位剪布");
            ListTris.Add(trisType);
            trisType = new TrisType("65", "+", "锁定");
            ListTris.Add(trisType);
            trisType = new TrisType("66", "+", "解锁");
            ListTris.Add(trisType);
            trisType = new TrisType("69", "+", "其他修正");
            ListTris.Add(trisType);
            trisType = new TrisType("80", "+", "发票数量");
            ListTris.Add(trisType);
            trisType = new TrisType("88", "-", "价值更改-");
            ListTris.Add(trisType);
            trisType = new TrisType("89", "+", "价值更改");
            ListTris.Add(trisType);
            trisType = new TrisType("IN", "+", "系统自动调节");
            ListTris.Add(trisType);
        }



        /// <summary>
        /// This method is used to get base data.
        /// </summary>
        public DataSet GetRawData(DataRow dwABPOS)
        {
            DataSet dtsOut = new DataSet();
            DataSet dsTmp = new DataSet();       //used to save data read from proxy
            
            DataTable dtSource = null;
            // The row must have KRS, LFD and POS columns, as the window's UIData table does.
            // Values are trimmed but not padded here, so LFD and POS must already have the stored
            // zero-padded form to match GAAUFLFD and GAAUFPOS.
            string strAUFKRS = dwABPOS["KRS"].ToString().Trim();
            string strAUFLFD = dwABPOS["LFD"].ToString().Trim();
            string strAUFPOS = dwABPOS["POS"].ToString().Trim();

            try
            {
                OracleCommand orlSum = OracleDB.CreateCommand();

                // TO_NUMBER strips leading zeros in ORDERNO: KRS AB, LFD 000123 and POS 005 give
                // AB-123-5. ABPSOLLMENGE1, GAKG1, GAKG3 and the GAKG5 minus GAKG6 difference are
                // multiplied by 0.01, so 12345 becomes 123.45. ORDERDAT is today's date as
                // YYYYMMDD, not a stored value. ARTICLE and SPPART start empty and are filled
                // later. The (+) joins on GSCOLOR keep rows that have no colour record and leave
                // COLORDES null. Only ABFOLGE rows with a non-blank ABFLIEFNR are joined.
                orlSum.CommandText = "SELECT  A.GAAUFKRS||'-'||TO_NUMBER(A.GAAUFLFD)||'-'||TO_NUMBER(A.GAAUFPOS) AS ORDERNO,"
                                        + " TRIM(C.LSNAME1) AS FACTORY,TO_CHAR(SYSDATE,'YYYYMMDD') AS ORDERDAT,'' AS ARTICLE,"
                                        + " D.ABPSOLLMENGE1*0.01 AS ORDERQTY,"
                                        + " TRIM(A.GAART)||'-'||TRIM(A.GAVAR)||'-'||TRIM(A.GAFARBE) AS YARN,"
                                        + " TRIM(E.GSAGARNNR)||TRIM(E.GSGARNBEZ)||TRIM(E.GSHANDLNR) AS YARNDES,"
                                        + " TRIM(F.GSCBEZ) AS COLORDES,A.GAKG1*0.01 AS REQWEI,A.GAKG3*0.01 AS ALLWEI,"
                                        + " (A.GAKG5-A.GAKG6)*0.01 AS REMAINWEI,'' AS SPPART"
                                    + " FROM GAAUF A,(SELECT DISTINCT ABFMANDANT,ABFAUFKRS,ABFAUFLFD,ABFAUFPOS,ABFLIEFNR"
                                        + " FROM ABFOLGE WHERE TRIM(ABFLIEFNR) IS NOT NULL) B,LIEFDAT C,ABPOS D,"
                                        + " GSDAT E,GSCOLOR F"
                                    + " WHERE A.GAMANDANT = B.ABFMANDANT AND A.GAAUFKRS = B.ABFAUFKRS"
                                        + " AND A.GAAUFLFD = B.ABFAUFLFD AND A.GAAUFPOS = B.ABFAUFPOS"
                                        + " AND B.ABFMANDANT = C.LSMANDANT AND B.ABFLIEFNR = C.LSLIEFNR"
                                        + " AND A.GAMANDANT = D.ABPMANDANT AND A.GAAUFKRS = D.ABPAUFKRS"
                                        + " AND A.GAAUFLFD = D.ABPAUFLFD AND A.GAAUFPOS = D.ABPAUFPOS"
                                        + " AND A.GAMANDANT = E.GSMANDANT AND A.GAART = E.GSART"
                                        + " AND A.GAVAR = E.GSVAR AND A.GAMANDANT = F.GSCMANDANT(+)"
                                        + " AND A.GAART = F.GSCART(+) AND A.GAVAR = F.GSCVAR(+)"
                                        + " AND A.GAFARBE = F.GSCFARBE(+) AND A.GASA='723'"
                                        + " AND A.GAAUFKRS = :GAAUFKRS AND A.GAAUFLFD = :GAAUFLFD AND A.GAAUFPOS = :GAAUFPOS";
                // The three key parts are bound as string parameters and are not concatenated into
                // the SQL.
                orlSum.Parameters.Add("GAAUFKRS", OracleType.NVarChar).Value = strAUFKRS;
                orlSum.Parameters.Add("GAAUFLFD", OracleType.NVarChar).Value = strAUFLFD;
                orlSum.Parameters.Add("GAAUFPOS", OracleType.NVarChar).Value = strAUFPOS;
                // If the proxy returns no tables, the block below is skipped and dtsOut comes back
                // empty.
                dsTmp = Connect2Proxy(orlSum);
                if (dsTmp.Tables.Count > 0) {
                    dtSource = dsTmp.Tables[0];
                    // The table name AB45GAAUF is what the later loop, the window's grid binding
                    // and the report's FillInExcelData look up.
                    dtSource.TableName = "AB45GAAUF";
                    SetDefault(dtSource);

                    foreach (DataRow dr in dtSource.Rows) {
                        String fieldName;
                        Byte[] bytes;
                        string strResult;
                        fieldName = "FACTORY";
                        // Each character is turned back into its single Latin-1 byte, and the
                        // bytes are reread as GB2312. This recovers text that arrived as one
                        // character per raw byte. Trimming happens before the round trip.
                        bytes = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(dr[fieldName].ToString().Trim());
                        strResult = System.Text.Encoding.GetEncoding("gb2312").GetString(bytes);
                        dr[fieldName] = strResult;

                        fieldName = "YARNDES";
                        bytes = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(dr[fieldName].ToString().Trim());
                        strResult = System.Text.Encoding.GetEncoding("gb2312").GetString(bytes);
                        dr[fieldName] = strResult;

                        fieldName = "COLORDES";
                        bytes = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(dr[fieldName].ToString().Trim());
                        strResult = System.Text.Encoding.GetEncoding("gb2312").GetString(bytes);
                        dr[fieldName] = strResult;
                    }

                    // Each result table is copied into a fresh dataset, where every row gets its
                    // ARTICLE and SPPART lookups.
                    foreach (DataTable tableData in dsTmp.Tables) {
                        DataSet dsTmp2 = new DataSet();
                        dsTmp2 = ImportDataTable(dsTmp2, tableData);
                        DataTable dtAB45GAAUF = dsTmp2.Tables["AB45GAAUF"];
                        foreach (DataRow dr in dtAB45GAAUF.Rows) {
                            // Both helpers write into dr and return dsTmp2 as given, so these
                            // reassignments do not replace the dataset.
                            dsTmp2 = GetABAUFM(dsTmp2, dr);
                            dsTmp2 = GetZUTEI(dsTmp2, dr);
                        }
                                               
                        // Clearing first removes the unenriched rows before the enriched copy is
                        // imported back into dsTmp.
                        if (dsTmp.Tables.Contains("AB45GAAUF")) {
                            dsTmp.Tables["AB45GAAUF"].Clear();
                        }
                        dsTmp = ImportDataTable(dsTmp, dsTmp2.Tables["AB45GAAUF"]);
                    }
                    
                    // Marks every row Unchanged, so the merge into dtsOut and later into the
                    // window's dataset carries no pending edits.
                    dsTmp.AcceptChanges();
                    dtsOut.Merge(dsTmp);
                }
           }
            catch (Exception excp)
            {
                // Errors are only logged. dtsOut is returned as it stands, which is empty if the
                // failure came before the final merge.
                Tracer.Error(excp.StackTrace, excp);
            }

            return dtsOut;
        }

        /// <summary>
        /// Finds the articles linked to the row's ORDERNO and stores them in its ARTICLE column.
        /// dsTarget is returned untouched.
        /// </summary>
        public DataSet GetABAUFM(DataSet dsTarget, DataRow dwABPOS) {
            string tableName = "ABAUFM";
            try {
                orlReadCommand = OracleDB.CreateCommand();

                // The ABAUFM key is rebuilt in the same KRS-number-number form as ORDERNO in
                // GetRawData, so both formats must stay identical for any row to match. The join
                // reaches ABPOS through the ABAVKAUF columns, and ABPVAR is not trimmed in the
                // article text.
                orlReadCommand.CommandText = " SELECT DISTINCT TRIM(B.ABPART)||'-'||TRIM(B.ABPFARBE)||'-'||B.ABPVAR AS ARTICLE"
                                           + " FROM ABAUFM A,ABPOS B"
                                           + " WHERE A.ABAMANDANT = B.ABPMANDANT AND A.ABAVKAUFKRS = B.ABPAUFKRS"
                                           + " AND A.ABAVKAUFLFD = B.ABPAUFLFD AND A.ABAVKAUFPOS = B.ABPAUFPOS"
                                           + " AND A.ABAAUFKRS||'-'||TO_NUMBER(A.ABAAUFLFD)||'-'||TO_NUMBER(A.ABAAUFPOS) = :ORDERNO ";

                orlReadCommand.Parameters.Add("ORDERNO", OracleType.NVarChar).Value = dwABPOS["ORDERNO"].ToString();
                dsResult = Connect2Proxy(orlReadCommand);
                if (dsResult.Tables.Count > 0)
                {
                    dsResult.Tables[0].TableName = tableName;
                    string strArticle = "";
                    foreach (DataRow dr in dsResult.Tables[tableName].Rows) {
                        // Every value is followed by a semicolon: rows A-1-X and B-2-Y give
                        // A-1-X;B-2-Y;. With no rows, ARTICLE becomes an empty string.
                        strArticle = strArticle + dr["ARTICLE"].ToString() + ";";
                    }                  
                    dwABPOS["ARTICLE"] = strArticle;
                }

            }
            catch (Exception excp)
            {
                Tracer.Error(excp.StackTrace, excp);
            }

            return dsTarget;
        }

        /// <summary>
        /// Collects the distinct trimmed ZUSPPART values for the row's order and yarn into SPPART,
        /// in the same semicolon-terminated form that GetABAUFM uses.
        /// </summary>
        public DataSet GetZUTEI(DataSet dsTarget, DataRow dwABPOS) {
            try {
                orlReadCommand = OracleDB.CreateCommand();

                // Both keys must be built exactly as ORDERNO and YARN are in GetRawData, which
                // trims the same three yarn parts; otherwise no rows match.
                orlReadCommand.CommandText = " SELECT DISTINCT TRIM(ZUSPPART) AS ZUSPPART"
                                           + " FROM ZUTEI"
                                           + " WHERE ZUAUFKRS||'-'||TO_NUMBER(ZUAUFLFD)||'-'||TO_NUMBER(ZUAUFPOS) = :ORDERNO"
                                           + " AND TRIM(ZUART)||'-'||TRIM(ZUVAR)||'-'||TRIM(ZUFARBE) = :YARN ";

                orlReadCommand.Parameters.Add("ORDERNO", OracleType.NVarChar).Value = dwABPOS["ORDERNO"].ToString();
                orlReadCommand.Parameters.Add("YARN", OracleType.NVarChar).Value = dwABPOS["YARN"].ToString();
                dsResult = Connect2Proxy(orlReadCommand);
                if (dsResult.Tables.Count > 0)
                {
                    dsResult.Tables[0].TableName = "ZUTEI";
                    string strSPPART = "";
                    foreach (DataRow dr in dsResult.Tables["ZUTEI"].Rows) {
                        strSPPART = strSPPART + dr["ZUSPPART"].ToString() + ";";
                    }
                    dwABPOS["SPPART"] = strSPPART;
                }

            }
            catch (Exception excp)
            {
                Tracer.Error(excp.StackTrace, excp);
            }

            return dsTarget;
        }

        /// <summary>
        /// This method is used as wrapper of GetRawData
        /// </summary>
        public DataSet BuildWBBST(DataRow dwUI)
        {
            string strFinishedInfo = "查询完成";
            DataSet dsSource = new DataSet();
            DataSet dsTmp = new DataSet();
            
            try
            {               
                // StartProgress and StopProgress bracket the GetRawData call. GetRawData catches
                // its own errors, so the stop event follows even a failed query.
                EventDispatcher.Instance.RaiseStatus("查询开始", StatusEventType.StartProgress);


                // dwUI must carry KRS, LFD and POS, which GetRawData reads as the order key.
                dsTmp = GetRawData(dwUI);
                dsSource.Merge(dsTmp);

                EventDispatcher.Instance.RaiseStatus(strFinishedInfo, StatusEventType.StopProgress);

            }
            catch (Exception excp)
            {
                Tracer.Error(ABPOS + excp.StackTrace, excp);
            }

            return dsSource;
        }



    }
}
