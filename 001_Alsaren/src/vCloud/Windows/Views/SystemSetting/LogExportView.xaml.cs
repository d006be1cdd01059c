/*
 * Exports client logs from a modal window. The user picks a folder, the span chosen in
 * SpanSelection is turned into a day count, and ClientLogExportHelper copies the logs there.
 * Failure is reported as a hint. Success closes the window through the view model and shows a
 * message box that names the span. While the copy is awaited, the _isExporting flag turns away
 * further clicks and the submit command shows an exporting caption.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.System.ViewModels;
using vCloud.Windows.Views.Controls;
using Button = System.Windows.Controls.Button;

namespace vCloud.Windows.Views.SystemSetting
{
    /// <summary>
    /// LogExportView.xaml 的交互逻辑
    /// </summary>
    public partial class LogExportView : ModalWindow
    {
        /// <summary>
        /// Set only after a folder has been chosen and cleared when the copy returns, so clicks
        /// during the await return at once.
        /// </summary>
        private bool _isExporting = false;
        public LogExportView() : base(true)
        {
            InitializeComponent();
        }

        private async void submitButton_Click(object sender, RoutedEventArgs e)
        {
            if (_isExporting)
                return;
            // Nothing happens unless the DataContext is a LogExporterViewModel, and cancelling the
            // folder dialog also does nothing.
            if (this.DataContext is LogExporterViewModel vm)
            {
                var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
                if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    vm.SubmitCommand.Description = Alsaren.IUS.Common.Utilities.TranslateHelper.Translate("LogExporting");
                    string path = folderBrowserDialog.SelectedPath;
                    _isExporting = true;
                    // The chosen folder and the day count from GetSelectedSpan are passed to the
                    // helper. A false result leads to the ExportFailed hint.
                    if (! await ClientLogExportHelper.CopyClientLogs(path, GetSelectedSpan()))
                    {
                        AppManager.Instance.GetManager<IUIManager>().ShowHintMessage("ExportFailed");
                    }
                    else
                    {
                        vm.CloseCommand.Execute(null);
                        var ui = AppManager.Instance.GetManager<IUIManager>();
                        // The success message runs on the platform's main dispatcher. Its text is
                        // the selected ComboBoxItem's content followed by the translated success
                        // text.
                        AppManager.Instance.GetManager<Alsaren.vCloud.Common.Client.Shared.Common.Interfaces.IPlatformManager>()
                            .MainDispatcher.Invoke(() =>
                            {
                                var comboxItem = SpanSelection.SelectedItem as ComboBoxItem;
                                ui.ShowMessageBox(Alsaren.IUS.Common.Utilities.TranslateHelper.Translate("SystemTips"),
                                    comboxItem.Content.ToString() + Alsaren.IUS.Common.Utilities.TranslateHelper.Translate("LogExportSuccess"),
                                    Alsaren.vCloud.Common.Client.Shared.Common.Enums.MessageBoxButtonEnum.Ok);
                            });
                       
                    }
                    // Reset after either outcome, so another export can start and the button shows
                    // its normal caption again.
                    _isExporting = false;
                    vm.SubmitCommand.Description = Alsaren.IUS.Common.Utilities.TranslateHelper.Translate("ExportLog");
                }
            }
        }
        /// <summary>
        /// Maps the selected item's Name to a day count: OneDay gives 1, OneWeek gives 7 and
        /// OneMonth gives 30. Any other name falls back to 7.
        /// </summary>
        private int GetSelectedSpan()
        {
            var selection = SpanSelection.SelectedItem as ComboBoxItem;
            if (selection.Name == "OneDay")
            {
                return 1;
            }
            else if (selection.Name.ToString() == "OneWeek")
            {
                return 7;
            }
            else if (selection.Name.ToString() == "OneMonth")
            {
                return 30;
            }
            else
            {
                return 7;
            }
        }
    }
}
