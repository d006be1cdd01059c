/*
 * Hosts the import view model in a sliding window. GenerateViewModel builds an
 * ImportWindowViewModel from the ArchiveWindowHost's local archive panel and the slide container's
 * RearrangeContent callback. It also rearranges the slides again when the view model clears its
 * source exams. Sliding to another page runs ImportContentChanged, and an Enter press on the soft
 * keyboard runs the search panel's command once the checks in the handler pass.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Modules.ArchiveModule.View.Archive;
using Alsaren.Modules.ArchiveModule.View.Import;
using Alsaren.Modules.SoftKeyboardModule;
using Alsaren.Presentation.Controls.Commons;


namespace Alsaren.Presentation.Shell.ArchiveModule.Import
{
    /// <summary>
    /// ImportWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ImportWindow : FunctionWindow, IWindow
    {
        public ImportWindow()
        {
            InitializeComponent();
            SetSlideRoot(root);

            // SoftKeyboard is reached through a shared Instance, so this handler receives Enter
            // presses raised through it from any element, and it filters them itself.
            SoftKeyboard.Instance.EnterKeyExecuted += OnSearchCmdExecuted;
        }

        public override void GenerateViewModel(object dataContext)
        {
            base.GenerateViewModel(dataContext);

            var archiveHost = dataContext as ArchiveWindowHost;
            // When the data context is not an ArchiveWindowHost, no import view model is created
            // and DataContext is not replaced here.
            if(archiveHost != null)
            {
                var archivePanelViewModel = archiveHost.LocalArchivePanel as ArchivePanelViewModel;
                var importVM = new ImportWindowViewModel(archivePanelViewModel, slideContainer.RearrangeContent);

                importVM.ClearSourceExams += OnClearSourceExams;

                DataContext = importVM;
            }
        }

        private void OnClearSourceExams(object sender, System.EventArgs eventArgs)
        {
            slideContainer.RearrangeContent();
        }

        /// <summary>
        /// A slide to the other page switches the view model between importing patients and exams.
        /// </summary>
        private void OnSlideContainerContentChanged(object sender, System.EventArgs e)
        {
            var vm = DataContext as ImportWindowViewModel;
            if (vm != null)
                vm.ImportContentChanged.Execute(null);
        }

        private void OnSearchCmdExecuted(object sender, System.EventArgs e)
        {
            var obj = sender as FrameworkElement;
            // Only elements whose enter-key description is Search, compared ignoring case, can
            // trigger a search.
            if (obj != null && string.Equals(SoftKeyboard.GetEnterKeyDescription(obj), "Search", System.StringComparison.OrdinalIgnoreCase))
            {
                var UiService = ServiceManager.Instance.GetService<IUiService>();
                // The press is ignored unless this window is the top one in the UI service, so a
                // window lying underneath does not search as well.
                if (UiService.Top != this)
                {
                    return;
                }

                var vm = DataContext as ImportWindowViewModel;
                if (vm == null)
                {
                    return;
                }

                var panelViewModel = vm.SearchPanelViewModel;
                if (panelViewModel != null)
                {
                    ((CommandBase)panelViewModel.SearchCommand).Execute(null);
                }
            }
        }
    }
}
