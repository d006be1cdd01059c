/*
 * Code-behind for a diagnosis-term view with export and import buttons. Export asks for a folder
 * and passes it to the bound TermsViewViewModel's ExportTemplate. Import asks for a file through a
 * translated filter string and opens an import page built around that file through the UI manager.
 * Import errors are logged, not shown.
 */
using System;
using System.Windows;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.DiagnosisTerm.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.DiagnosisTerm.ViewModels;

namespace vCloud.Windows.Views.Term
{
    /// <summary>
    /// DiagnosisTermView.xaml 的交互逻辑
    /// </summary>
    public partial class DiagnosisTermView : ClientContentView
    {
        public DiagnosisTermView()
        {
            InitializeComponent();
        }

        private void Export_OnClick(object sender, RoutedEventArgs e)
        {
            // Export does nothing unless the view is bound to a TermsViewViewModel.
            if (DataContext is TermsViewViewModel viewModel)
            {
                var fbd = new System.Windows.Forms.FolderBrowserDialog();
                fbd.ShowDialog();
                var path = fbd.SelectedPath;
                // Export runs only when the dialog returned a folder path.
                if (path != string.Empty)
                {
                    viewModel.ExportTemplate(path);
                }
            }
        }

        private async void Import_OnClick(object sender, RoutedEventArgs e)
        {
            // The handler is async void, so its exceptions are caught and logged here instead of
            // escaping, including those from the awaited page display.
            try
            {
                IUIManager uiManager = AppManager.Instance.GetManager<IUIManager>();

                var ofd = new System.Windows.Forms.OpenFileDialog
                {
                    Filter = TranslateHelper.Translate("DiagnoseFileDialogFilter"),
                    RestoreDirectory = true,
                    FilterIndex = 1
                };

                // Only a confirmed file choice opens the import page, and the chosen file name
                // seeds the new ImportTemplateViewModel.
                if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    await uiManager.ShowPageAsync<IImportTemplateViewModel>(
                        new ImportTemplateViewModel(ofd.FileName), false);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Import_OnClick term ex :{ex}");
            }

        }
    }
}
