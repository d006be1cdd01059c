/*
 * Exports the report rows that the statistics manager hands back to an Excel file the user picks.
 * The constructor subscribes to the manager's download event and the close request unsubscribes
 * it. An empty row set or any failure is reported through a UI hint message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Statistics.Models;

namespace vCloud.Windows.Views.DataStatistics
{
    /// <summary>
    /// DetailDataStatisticsView.xaml 的交互逻辑
    /// </summary>
    public partial class DetailDataStatisticsView : ClientContentView
    {
        private readonly IDataStatisticsManager _dataStatisticsManager;

        public DetailDataStatisticsView()
        {
            InitializeComponent();
            _dataStatisticsManager = AppManager.Instance.GetManager<IDataStatisticsManager>();
            // The handler runs every time the manager raises this event.
            _dataStatisticsManager.DownloadExcelRowFinished += OnDownloadExcelRowFinished;
        }
        
        protected override void OnClosedRequest(object sender, EventArgs eventArgs)
        {
            // Unhooking before the base close stops the manager from calling back into a closed
            // view.
            _dataStatisticsManager.DownloadExcelRowFinished -= OnDownloadExcelRowFinished;
            base.OnClosedRequest(sender, eventArgs);
        }


        private void OnDownloadExcelRowFinished(object sender, IEnumerable<ReportRowModel> e)
        {
            var uiManager = AppManager.Instance.GetManager<IUIManager>();
            try
            {
                // Skipping the dialog for an empty set means the user sees the ExportExcelNull
                // hint instead of an empty file.
                if (e.Any())
                {
                    using (var sfd = new SaveFileDialog())
                    {
                        // The yyyyMMdd_HHmmss suffix gives each export a default name that differs
                        // down to the second.
                        var fileName = TranslateHelper.Translate("PatientInfoSheet") + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");
                        sfd.DefaultExt = ".xls";
                        sfd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                        sfd.FileName = fileName;
                        sfd.Filter = "Excel文件(*.xlsx;*.xls)|*.xlsx;*.xls";
                        // If the dialog is cancelled, nothing is written and no message appears.
                        if (sfd.ShowDialog() == DialogResult.OK)
                        {
                            ExcelExporter.CarotidExcelExporter.Export(e.ToArray(), sfd.FileName, TranslateHelper.Translate("PatientInfoSheet"));
                        }
                    }
                }
                else
                {
                    uiManager.ShowHintMessage("ExportExcelNull");
                }
            }
            catch (Exception exception)
            {
                // Exceptions from the dialog or the export are logged and shown as a hint, not
                // rethrown to the event raiser.
                Logger.WriteLineError($"Export report fail:{exception}");
                uiManager.ShowHintMessage("ExportExcelFailed");
            }
        }



    }
}
