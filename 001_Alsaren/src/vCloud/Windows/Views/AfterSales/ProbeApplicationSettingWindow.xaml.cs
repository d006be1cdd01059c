/*
 * Code-behind for a modal settings window whose view model, a
 * ProbeApplicationSettingPageViewModel, comes from DataContext. The XAML can bind
 * FinishRenameCommand to key input in a rename TextBox. On Return it copies the box text straight
 * into the selected user-defined application's Name, runs that application's own
 * FinishRenameCommand, and moves focus to the window. Closing the window asks the view model to
 * cancel its current task and then to exit, in that order.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Controls;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels;

namespace vCloud.Windows.Views.AfterSales
{
    /// <summary>
    /// Interaction logic for ProbeApplicationSettingWindow.xaml
    /// </summary>
    public partial class ProbeApplicationSettingWindow : ModalWindow
    {

        public ProbeApplicationSettingWindow()
            : base(true, null)
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[] { Header };
            this.FinishRenameCommand = new RelayCommand(OnFinishRename);
        }

        public ICommand FinishRenameCommand { get; set; }

        private void OnFinishRename(object o)
        {
            var args = o as KeyEventArgs;

            // Expects the raw KeyEventArgs as the command parameter; any other parameter, or any
            // key but Return, does nothing.
            if (args != null && (args.Key == Key.Return))
            {
                ProbeApplicationSettingPageViewModel viewModel = this.DataContext as ProbeApplicationSettingPageViewModel;

                if (viewModel != null)
                {
                    ApplicationViewModel application = viewModel.SelectedProbe.SelectedApplication;
                    if (application != null && application.IsUserDefined)
                    {
                        TextBox txt = args.OriginalSource as TextBox;
                        if (txt != null)
                        {
                            //手動把當前TextBox的資料回傳到來源及去
                            application.Name = txt.Text;
                            application.FinishRenameCommand.Execute(null);
                            //让Textbox控件失去焦点即可
                            this.Focus();
                        }
                    }
                }
            }
        }

        protected async override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);

            if (this.DataContext is ProbeApplicationSettingPageViewModel aSettingPageViewModel)
            {
                // Cancel is awaited before Exit, so Exit starts only after the current task has
                // been cancelled.
                await aSettingPageViewModel.CancelCurrentTask();
                await aSettingPageViewModel.Exit();
            }
        }
    }
}
