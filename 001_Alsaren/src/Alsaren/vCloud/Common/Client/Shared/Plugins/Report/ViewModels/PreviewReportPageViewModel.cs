/*
 * Builds a report preview by taking the template and report view model from an editor view model,
 * then processes the report's selected remote images on a worker thread. The constructor starts an
 * async void initialization, so it returns before the preview is ready. Listeners learn that image
 * processing has finished through RemoteImagesCompleted. IsBusy is set through the main dispatcher
 * for the whole initialization, and any exception is logged rather than rethrown. The print
 * command only raises PrintRequest, and its subscriber does the printing.
 */
using System;
using System.Windows.Input;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels
{
    public class PreviewReportPageViewModel : ReportPageViewModelBase, IPreviewReportPageViewModel
    {
        private readonly ReportEditorPageViewModel _reportEditorPageViewModel;

        public event EventHandler RemoteImagesCompleted;
        public ICommand PrintCommand { get; }
        public event EventHandler PrintRequest;
        public string PreviewReportFilePath { get; set; }

        public PreviewReportPageViewModel(ReportEditorPageViewModel reportEditorPageViewModel, bool needInitializeEditor)
        {
            _reportEditorPageViewModel = reportEditorPageViewModel;
            this.PrintCommand = new ButtonCommand(this.OnPrint, "Print");
            this.Initialize(needInitializeEditor);
        }

        /// <summary>
        /// Being async void, this cannot pass exceptions to the constructor's caller, so every
        /// failure is caught and logged here, and the finally block always clears IsBusy.
        /// </summary>
        private async void Initialize(bool needInitializeEditor)
        {
            var platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            try
            {
                platformManager.MainDispatcher.Invoke(() => { IsBusy = true; });
                // The title goes onto the report view model this page currently holds, which is
                // then replaced by the editor's own view model a few lines below.
                this.ReportViewModel.Title = this._reportEditorPageViewModel.Title;
                if (needInitializeEditor)
                {
                    // The editor must be initialized before PrepareReport runs, so this is skipped
                    // only when the caller says that has already been done.
                    await this._reportEditorPageViewModel.InitializeAsync();
                }
                this._reportEditorPageViewModel.PrepareReport(false);

                ReportTemplateInfo = this._reportEditorPageViewModel.ReportTemplateInfo;
                this.ReportViewModel = this._reportEditorPageViewModel.ReportViewModel;
                OnPropertyChanged(() => ReportTemplateInfo);

                // UpdateRomteImages runs on a thread-pool thread, so RemoteImagesCompleted is
                // raised off the UI thread.
                await Task.Run(() => this.UpdateRomteImages());
            }
            catch (Exception exception)
            {
                Logger.WriteLineError($"Initialize preview report page error {exception}");
            }
            finally
            {
                platformManager.MainDispatcher.Invoke(() => { IsBusy = false; });
            }
        }

        private void OnPrint(object obj)
        {
            this.PrintRequest?.Invoke(this, EventArgs.Empty);
        }

        private void UpdateRomteImages()
        {
            // With no template info the method returns without raising RemoteImagesCompleted, so
            // subscribers get no completion event in that case.
            if (ReportTemplateInfo == null)
            {
                return;
            }

            this.ReportViewModel.ProcessSelectedRemoteImages();
            this.RemoteImagesCompleted?.Invoke(this, EventArgs.Empty);
        }
    }
}
