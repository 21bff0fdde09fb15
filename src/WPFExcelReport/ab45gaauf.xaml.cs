/*
 * Code-behind for a window that queries and exports the rows for one order key. SetUp must run
 * first: it takes the Oracle connection and proxy from the parameter dictionary and creates the
 * AB45GAAUFData used for queries and the three-column UIData table. btnQuery_Click pads the typed
 * LFD and POS, passes them in a UIData row to BuildWBBST, and merges the result into the shared
 * INTEXDataSet that both the grid and the report read. GenerateReport does not query again; it
 * prints what setUI holds, through a second AB45GAAUFData that supplies the Excel agent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OracleClient;
using System.Diagnostics;

using Excel = Microsoft.Office.Interop.Excel;
using ExcelX;

using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Controls;

using ReflectionStudio.Core.Database;
using ReflectionStudio.Core.Events;
using ReflectionStudio.Core.Helpers;
using ReflectionStudio.Components.UserControls;

namespace WPFExcelReport
{
    public partial class AB45GAAUF : DocumentBase
    {
        private int ThreadCount = 0;
        private int finishedcount = 0;
        private int totalrecord = 0;
        public OracleConnection OracleDB;
        public IntexReptServBLClient proxy;
        private Dictionary<string, object> dicParamater = new Dictionary<string, object>();
        public OracleCommand orlReadCommand = new OracleCommand();
        private AB45GAAUFData m_Data;
        private AB45GAAUFData m_DataX;
        public DataSet setResult;
        /// <summary>
        /// Looked up again on every access as the resource keyed iNTEXDataSet, which both the query
        /// and the report handlers use.
        /// </summary>
        public INTEXDataSet setUI => (INTEXDataSet)base.TryFindResource("iNTEXDataSet");
        private DataSet setANINFOR = new DataSet();
        private DataRow dwUI;
        private AB45GAAUFReport m_rpt;
        /// <summary>
        /// Set to true only while btnRegenerateLastInv_Click runs its query, and copied to m_Data
        /// before each query.
        /// </summary>
        private bool flagRegenerateLastMonthData = false;

        private ExcelX.ExcelLib.ExcelAgent m_exAgent;
        private DataTable tableUI;
        private String LASTINVDATE;
        private DatePicker dateChooser;
        public AB45GAAUF()
        {
            InitializeComponent();
            this.Name = "浆纱配纱情况";
            Title = "浆纱配纱情况";
            
        }
        public override void SetUp(Dictionary<string, object> dicParamater)
        {
            try
            {
                base.SetUp(dicParamater);
                this.InitializeComponent();
                this.dicParamater = dicParamater;
                // The dictionary must provide OracleDB and proxy. A failure anywhere in this block
                // is only logged and can leave m_Data or tableUI null, so later handlers then fail
                // inside their own catch blocks.
                OracleDB = (OracleConnection)dicParamater["OracleDB"];
                proxy = (IntexReptServBLClient)dicParamater["proxy"];

                m_Data = new AB45GAAUFData();
                m_Data.OracleDB = OracleDB;
                m_Data.proxy = proxy;

                // KRS, LFD and POS are the column names GetRawData reads from the row it receives.
                tableUI = new DataTable("UIData");
                tableUI.Columns.Add("KRS", typeof(string));
                tableUI.Columns.Add("LFD", typeof(string));
                tableUI.Columns.Add("POS", typeof(string));
                flagRegenerateLastMonthData = false;
            }
            catch (Exception excp)
            {
                Tracer.Error(excp.StackTrace, excp);
            }
        }

        private void btnQuery_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                finishedcount = 0;
                // Clearing and accepting changes first keeps rows from an earlier query out of the
                // merge below.
                setUI.Clear();
                setUI.AcceptChanges();

                string AUFKRS = txtAUFKRS.Text.Trim();
                string AUFLFD = txtAUFLFD.Text.Trim();
                string AUFPOS = txtAUFPOS.Text.Trim();

                // Padding matters because GetRawData compares LFD and POS directly with the stored
                // columns. An LFD of 12 becomes 00000012, and Right is asked for six characters,
                // giving 000012; a POS of 5 becomes 005. Empty entries stay empty.
                if (AUFLFD.Trim().Length > 0)
                {
                    AUFLFD = m_Data.Right("000000" + AUFLFD, 6);
                }
                if (AUFPOS.Trim().Length > 0)
                {
                    AUFPOS = m_Data.Right("000" + AUFPOS, 3);
                }

                // The row is never added to tableUI; it only carries the key to BuildWBBST.
                System.Data.DataRow dwUI;
                dwUI = tableUI.NewRow();
                dwUI["KRS"] = AUFKRS;
                dwUI["LFD"] = AUFLFD;
                dwUI["POS"] = AUFPOS;
                m_Data.flagRegenerateLastMonthData = this.flagRegenerateLastMonthData;
                using (LongOperation lo = new LongOperation(this, "读取符合条件的记录"))
                {
                    setResult = m_Data.BuildWBBST(dwUI);
                    setUI.Merge(setResult);
                    totalrecord = setUI.ABPOS.Rows.Count;
                    // The grid binds to the table by the name that GetRawData assigns.
                    MasterDg.DataContext = setUI.Tables["AB45GAAUF"];
                }
                

            }
            catch (Exception excp)
            {
                Tracer.Error(excp.StackTrace, excp);
            }
        }


        private void Window_Loaded(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // The cast throws if an element named DateChooser exists but is not a DatePicker.
                // The exception is logged.
                dateChooser = (DatePicker)this.FindName("DateChooser");
                dwUI = tableUI.NewRow();
              
            }
            catch (Exception excp)
            {
                Tracer.Error(excp.StackTrace, excp);
            }
        }


        public void ItemsControls_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            DataRowView dwView = null;

            try
            {
                ItemsControl item = sender as ItemsControl;
                ICollectionView view = CollectionViewSource.GetDefaultView(item.ItemsSource);

                if (e.AddedItems.Count > 0)
                {
                    // as yields null when the added item is not a DataRowView. Only the first
                    // added item is read.
                    dwView = e.AddedItems[0] as DataRowView;
                }


            }
            catch (Exception excp)
            {
                Tracer.Error(excp.StackTrace, excp);
            }

        }

        private void Date_GotFocus(object sender, RoutedEventArgs e)
        {
        }


        private void btnReport_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                string PrintType = "JustExcel";
                GenerateReport(PrintType);
            }
            catch (Exception excp)
            {
                Tracer.Error(excp.StackTrace, excp);
            }
        }

        /// <summary>
        /// Writes the Excel report from setUI as the last query left it. The key is re-read from
        /// the text boxes without padding, so the sheet name shows the entries as typed.
        /// </summary>
        public void GenerateReport(string PrintType)
        {
            using (LongOperation lo = new LongOperation(this, "读取符合条件的记录"))
            {
                //利用新的DATA计算PRINT的数据。
                dicParamater["ABPAUFKRS"] = txtAUFKRS.Text.Trim();
                dicParamater["ABPAUFLFD"] = txtAUFLFD.Text.Trim();
                dicParamater["ABPAUFPOS"] = txtAUFPOS.Text.Trim();
                // This instance, built from the dictionary, supplies the exAgent the report uses,
                // and its Excel application is kept hidden.
                m_DataX = new AB45GAAUFData(dicParamater);
                m_DataX.exAgent._app.Visible = false;
                m_DataX.OracleDB = OracleDB;
                m_DataX.proxy = proxy;


                m_rpt = new AB45GAAUFReport(dicParamater);
                // The report reads the AB45GAAUF table from this shared dataset, so the sheet gets
                // no data rows until a query has filled it.
                m_rpt.dsSource = setUI;    //for ABPOS
                m_rpt.PrintType = PrintType;
                // The report and the data object share one Excel agent, and it must be set before
                // WriteExcelReport opens the template through it.
                m_rpt.exAgent = m_DataX.exAgent;
                m_rpt.WriteExcelReport("EXCEL");

            }
        }

        private void txt_KeyDown(System.Object sender, System.Windows.Input.KeyEventArgs e)
        {
            TextBox txtA = sender as TextBox;
        }

        private void btnRegenerateLastInv_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            // The flag is true only for this one synchronous query. btnQuery_Click does not use
            // its null sender and event arguments.
            flagRegenerateLastMonthData = true;
            btnQuery_Click(null, null);
            flagRegenerateLastMonthData = false;
        }

        private void SUMDataGrid_SelectionChanged(System.Object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
