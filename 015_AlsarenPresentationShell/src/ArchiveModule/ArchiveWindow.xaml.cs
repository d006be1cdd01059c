/*
 * Code-behind for an archive window: it builds the window's host view model, shows clipped images
 * when preview items are picked, and turns the soft keyboard's Search key into a search.
 * GenerateViewModel creates an ArchiveWindowHost only when DataContext does not already hold one,
 * registering optional panels from product settings. Both paths then run UiElementStateUpdate,
 * which gives every registered panel the pending patient and settles the active panel. Selected
 * and reselected preview items both go through SelectClipImage, which hands the image to the
 * clipboard service inside an audit scope.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Modules.ArchiveModule.View.Archive;
using Alsaren.Modules.ArchiveModule.View.ViewExames;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.Dicom.View.ViewModels;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.Remote.View.ViewModels;
using Alsaren.Modules.SoftKeyboardModule;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Presentation.Controls.Primitives;
using ClipImageSource = Alsaren.Modules.ClipboardModule.Models.ClipImageSource;

namespace Alsaren.Presentation.Shell.ArchiveModule
{
    /// <summary>
    /// ArchiveWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ArchiveWindow : FunctionWindow
    {
        private ArchiveWindowHost _archiveWindowHost;

        public ArchiveWindow()
        {
            InitializeComponent();
            SetSlideRoot(root);

            // The true argument (handledEventsToo) lets these handlers run even when the list box
            // has already marked the selection events handled.
            ImagePreview.AddHandler(ListBoxItem.SelectedEvent, new RoutedEventHandler(OnClipImagesListBoxItemSelected), true);
            ImagePreview.AddHandler(AlsarenListBoxItem.ReselectedEvent, new RoutedEventHandler(OnClipImagesListBoxItemReselected), true);

            // The soft keyboard is a shared singleton, so Enter presses meant for other windows
            // also arrive here; OnSearchCmdExecuted filters them.
            SoftKeyboard.Instance.EnterKeyExecuted += OnSearchCmdExecuted;
        }

        private void OnSearchCmdExecuted(object sender, EventArgs e)
        {
            var source = sender as FrameworkElement;
            if (source != null && string.Equals(SoftKeyboard.GetEnterKeyDescription(source), "Search", StringComparison.OrdinalIgnoreCase))
            {
                var uiService = ServiceManager.Instance.GetService<IUiService>();
                // Only the window on top of the UI service's stack reacts, so a hidden archive
                // window never runs a search.
                if (!ReferenceEquals(uiService.Top, this))
                    return;
                var searchPanelViewModel = searchKeyword.DataContext as SearchPanelViewModel;
                if (searchPanelViewModel != null)
                {
                    // Pushes the text box's current text into the view model first, so the command
                    // searches with what is typed even if the binding has not yet updated its
                    // source.
                    searchKeyword.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
                    searchPanelViewModel.SearchCommand.Execute(null);
                }
            }
        }

        private void OnClipImagesListBoxItemReselected(object sender, RoutedEventArgs e)
        {
            SelectClipImage(e, true);
        }

        private void OnClipImagesListBoxItemSelected(object sender, RoutedEventArgs e)
        {
            SelectClipImage(e, false);
        }

        private void SelectClipImage(RoutedEventArgs e, bool reselect)
        {
            var viewExamImage = ((FrameworkElement)e.OriginalSource).DataContext as ViewModeImage;
            // The single | binds tighter than &&, so this reads as non-null && (not selected |
            // reselect). A plain selection of an image that is already selected is skipped, but a
            // reselection always displays it again.
            if (viewExamImage != null
                && !viewExamImage.IsSelected | reselect)
            {
                //选中当前图，在预览窗口显示
                var clippingService = ServiceManager.Instance.GetService<IClipboardService>();

                // The display call runs inside the audit scope, which records the image's string
                // form.
                using (new AuditTrial("Select image {0} on archive", viewExamImage.Image.ToString()))
                {
                    clippingService.DisplayClipImage((ClipImageSource)viewExamImage.Image);
                }
            }
        }

        public override void GenerateViewModel(object dataContext)
        {
            base.GenerateViewModel(dataContext);

            var pendingPatient = dataContext as PatientInfo;

            // A host already on DataContext is reused, and only its panels' patient and selection
            // state are refreshed.
            var viewModel = DataContext as ArchiveWindowHost;
            if (viewModel != null)
            {
                UiElementStateUpdate(viewModel, pendingPatient);

            }
            else
            {
                _archiveWindowHost = new ArchiveWindowHost();
                // Each optional panel is registered only when its setting equals 1; a missing
                // setting falls back to 0, so the panel is left out.
                var applyJobProcessing = ResourceManager.GetValue<int>("Product-OptionalFeatures", "DICOM export and storage, printer, worklist", 0);
                if (applyJobProcessing == 1)
                {
                    var dicomArchivePanel = new DicomArchivePanelViewModel(_archiveWindowHost);
                    _archiveWindowHost.RegisterArchivePanel(dicomArchivePanel, true);
                }

                var applyRemoteProcessing = ResourceManager.GetValue<int>("Product-OptionalFeatures", "vCloud", 0);
                if (applyRemoteProcessing == 1)
                {
                    var workOrderPackagePanel = new WorkOrderArchivePanelViewModel(_archiveWindowHost);
                    _archiveWindowHost.RegisterArchivePanel(workOrderPackagePanel, true);
                }

                // State is set before the host becomes DataContext, so bindings first see the
                // chosen active panel.
                UiElementStateUpdate(_archiveWindowHost, pendingPatient);
                DataContext = _archiveWindowHost;
            }
        }

        /// <summary>
        /// Gives every registered panel the patient (possibly null) and activates the first panel
        /// that is both applied and active; if none is, the host's current active panel stays. It
        /// then clears the select-button highlight on the active panel and, when that is a
        /// different panel, on the local one too.
        /// </summary>
        private void UiElementStateUpdate(ArchiveWindowHost viewModel, PatientInfo patient)
        {
            foreach (var item in viewModel.RegisteredPanels)
            {
                item.CreatingPatient = patient;
            }

            var applyWorkList = viewModel.ArchivePanels.FirstOrDefault(x => x.IsApplied && x.IsActive);
            if (applyWorkList != null)
            {
                viewModel.ActiveArchivePanel = applyWorkList;
            }

            if (patient == null)
            {
                // With no pending patient, the active panel's scan image cache is refreshed.
                viewModel.ActiveArchivePanel.UpdateScanImageCache();
            }
            viewModel.ActiveArchivePanel.SetSelectBtnHighlight(false);
            if (!ReferenceEquals(viewModel.ActiveArchivePanel, viewModel.LocalArchivePanel))
            {
                viewModel.LocalArchivePanel.SetSelectBtnHighlight(false);
            }
        }

        /// <summary>
        /// The provider list hands its selection to the host's provider command, which takes the
        /// selection change itself.
        /// </summary>
        private void OnProvidersSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var viewModel = DataContext as ArchiveWindowHost;
            if (viewModel != null)
                viewModel.ProviderSelectionChanged.Execute(e);
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Clears the patient selection on unload, so the list starts with nothing selected
            // next time.
            PatientsPanel.lstPatients.SelectedItem = null;
        }
    }
}
