// Stand-in for the ReflectionStudio shell, which hosts the screen as a document: it creates AB45GAAUF,
// sets it up with the shell's parameters, shows it in a window under its Title and the status messages.
using System;
using System.Collections.Generic;
using System.Data.OracleClient;
using System.Windows;
using ReflectionStudio.Core.Events;

namespace WPFExcelReport
{
    public static class Host
    {
        /// <summary>
        /// WPF needs its UI thread to be STA, and creating the Application throws otherwise.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            var application = new Application();
            var document = new AB45GAAUF();
            document.SetUp(new Dictionary<string, object>
            {
                ["OracleDB"] = new OracleConnection(),
                ["proxy"] = new IntexReptServBLClient(),
                ["Company"] = "ZENVAREL",
                ["ExcelFile"] = "ZENVAREL\\ZENVARELPlanningReport.xls",
            });
            // Title is read once, after SetUp, so SetUp must set it first.
            var window = new Window { Title = document.Title, Content = document };
            // Each message replaces the previous one, as "Title - message", rather than
            // accumulating.
            EventDispatcher.Instance.StatusChanged += (message, type) => window.Title = document.Title + " - " + message;
            application.Run(window);
        }
    }
}
