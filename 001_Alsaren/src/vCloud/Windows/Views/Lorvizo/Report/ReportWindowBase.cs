/*
 * Base for the report windows, with two helpers. One opens the print page for a generated report
 * file, listing the installed printers. The other builds a report file name from the patient and
 * the current time.
 */
using System;
using System.Linq;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using vCloud.Windows.Report;

namespace vCloud.Windows.Views.Lorvizo.Report
{
    public abstract class ReportWindowBase : ModalWindow
    {
        /// <summary>
        /// 打印报告页面
        /// </summary>
        /// <param name="reportFilePath"></param>
        protected async void ShowPrintReportWindow(string reportFilePath)
        {
            // Callers do not await this. A failure to list printers or to show the page is logged
            // and goes no further.
            try
            {
                var uiManager = AppManager.Instance.GetManager<IUIManager>();
                var viewModel = new PrintReportPageViewModel(PrintHelper.GetPrinters().ToList()) {ReportFilePath = reportFilePath};
                await uiManager.ShowPageAsync<IPrintReportPageViewModel>(viewModel, false, true);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"ShowPrintReportWindow ex:{ex}");
            }
        }

        /// <summary>
        /// Returns a name without an extension. For patient ID P1 with first name First and last
        /// name Last, it gives P1_FirstLast_ followed by a 14-digit timestamp; with no patient, it
        /// gives only the timestamp.
        /// </summary>
        protected string GetSavedReportFileName(Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.PatientInfo patientInfo)
        {
            if (patientInfo==null)
            {
                return DateTime.Now.ToString("yyyyMMddhhmmss");
            }

            return $"{patientInfo.PatientId}_{patientInfo.FirstName}{patientInfo.LastName}_{DateTime.Now:yyyyMMddhhmmss}";
        }
    }
}
