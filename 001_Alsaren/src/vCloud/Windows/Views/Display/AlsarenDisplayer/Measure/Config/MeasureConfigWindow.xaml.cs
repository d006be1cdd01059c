/*
 * Code-behind for the measure configuration dialog. It creates its view model and the
 * "UnSelectAll" button text. Closing with an Ok result calls `Submit` and keeps the window open if
 * that fails. When the data context changes, it drops folder panels from the panel list and
 * selects the first remaining one.
 */
using System.Linq;
using System.Windows;
using vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels.Measure;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.IUS.Common.Utilities;
using Alsaren.Modules.MeasureModule.View.Config;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.Config
{
    /// <summary>
    /// MeasureConfigWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MeasureConfigWindow
    {
        public MeasureConfigWindow()
        {
            InitializeComponent();

            GenerateViewModel(new MeasureConfigWindowVm());
            CaptionElements = new FrameworkElement[] { Header };
            DeselectBtn.Content = TranslateHelper.Translate("UnSelectAll");
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            var vm = ViewModel as MeasureConfigWindowVm;
            if (vm != null && ViewModel.Result == ModalUiViewModel.ModalUiResult.Ok)
            {
                // A failed submit cancels the close so the user can correct the input; Cancel and
                // other results close without submitting.
                if (!vm.Application.Submit())
                {
                    e.Cancel = true;
                }
            }
            base.OnClosing(e);
        }

        private void WorkstationWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = DataContext as MeasureConfigWindowVm;
            if (viewModel != null)
            {
                // The selection is cleared first so it never points at a panel about to be
                // removed.
                viewModel.SelectedPanel = null;
                var items = viewModel.ConfigPanels;
                // The loop runs over a copy, because removing from the collection while
                // enumerating it directly would throw.
                var panels = items?.ToList();
                if (panels != null)
                {
                    foreach (var panel in panels)
                    {
                        if (panel is ConfigFoldersPanelVM)
                        {
                            items.Remove(panel);
                        }
                    }
                }
                // The first remaining panel becomes selected, or null if none remain.
                viewModel.SelectedPanel = items?.FirstOrDefault();
            }
        }
    }
}
