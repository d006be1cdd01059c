/*
 * Shows a report as a PDF in a Syncfusion PdfViewer and drives the report quality-control controls
 * around it. The view model's RemoteImagesCompleted event is unsubscribed when the view model is
 * about to change and when the window closes, and subscribed again after a new view model is set.
 * That new view model's ReportInfo is loaded at once and loaded again each time the event fires.
 * On Loaded, the window hides some viewer parts and decides from server queries whether the QC
 * command is shown. Text-box handlers copy edited text into the score view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels;
// using Alsaren.vCloud.Core; (a namespace no version declares; nothing here uses it)
using Alsaren.vCloud.Report;
using Alsaren.vCloud.Report.Models;

namespace vCloud.Windows.Views.Lorvizo.Report
{
    using Syncfusion.Windows.PdfViewer;

    public partial class NewPreviewReportWindow : ModalWindow
    {
        public NewPreviewReportWindow() : base(true)
        {
            InitializeComponent();
            // Header is given to ModalWindow as its caption element.
            CaptionElements = new FrameworkElement[] { Header };
            this.NeedShowOnSecondaryScreen = true;

            // The annotation tools are switched off through the viewer settings, so they need no
            // template lookup like the parts hidden below.
            PdfViewer.ToolbarSettings.ShowAnnotationTools = false;
        }

        /// <summary>
        /// Template parts can only be found by name once the control template has been applied,
        /// which is why this runs from the Loaded handler. Each lookup is null-checked, so a
        /// template without one of these parts skips it. Hidden keeps the layout space, unlike
        /// Collapsed.
        /// </summary>
        private void HideUnusedButtonsForPdfViewer()
        {
            var outlinePane = PdfViewer.Template.FindName("PART_OutlinePane", PdfViewer) as OutlinePane;
            if (outlinePane != null)
            {
                outlinePane.Visibility = Visibility.Hidden;
            }

            var toolbar = PdfViewer.Template.FindName("PART_Toolbar", PdfViewer) as DocumentToolbar;
            if (toolbar != null)
            {
                var searchButton = toolbar.Template.FindName("PART_ButtonTextSearch", toolbar) as Button;
                if (searchButton != null)
                {
                    searchButton.Visibility = Visibility.Hidden;
                }

                var editPathButton = toolbar.Template.FindName("PART_Fill", toolbar) as ToggleButton;
                if (editPathButton != null)
                {
                    editPathButton.Visibility = Visibility.Hidden;
                }

                var commentEditButton = toolbar.Template.FindName("PART_ButtonTextBoxFont", toolbar) as Button;
                if (commentEditButton != null)
                {
                    commentEditButton.Visibility = Visibility.Hidden;
                }

                var openButton = toolbar.Template.FindName("PART_ButtonOpen", toolbar) as Button;
                if (openButton != null)
                {
                    openButton.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// The handler is detached from the outgoing view model before it is replaced, so a late
        /// event from it cannot reload this window with stale data.
        /// </summary>
        protected override void OnViewModelChanging()
        {
            base.OnViewModelChanging();

            if (ViewModel is NewPreviewReportPageViewModel vm)
            {
                vm.RemoteImagesCompleted -= RemoteImagesCompleted;
            }
        }

        /// <summary>
        /// The current report loads right away, and the subscription reloads it after remote images
        /// arrive. Paired with the removal in OnViewModelChanging, the window holds one
        /// subscription per assigned view model.
        /// </summary>
        protected override void OnViewModelChanged()
        {
            base.OnViewModelChanged();

            if (ViewModel is NewPreviewReportPageViewModel vm)
            {
                LoadPdfDocument(vm.ReportInfo);
                vm.RemoteImagesCompleted += RemoteImagesCompleted;
            }
        }

        /// <summary>
        /// The sender is ignored and ReportInfo is read again from the current ViewModel, so the
        /// newest report data is what gets loaded.
        /// </summary>
        private void RemoteImagesCompleted(object sender, EventArgs e)
        {
            if (ViewModel is NewPreviewReportPageViewModel vm)
            {
                LoadPdfDocument(vm.ReportInfo);
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            if (this.DataContext is NewPreviewReportPageViewModel viewModel)
            {
                viewModel.RemoteImagesCompleted -= RemoteImagesCompleted;
            }
        }

        /// <summary>
        /// The handler is async void, so any exception, including one from the awaited query, is
        /// caught and logged here rather than escaping to the dispatcher.
        /// </summary>
        private async void NewPreviewReportWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.HideUnusedButtonsForPdfViewer();

                var accountManager = AppManager.Instance.GetManager<IAccountManager>();
                var examRecordManager = AppManager.Instance.GetManager<IExamRecordManager>();
                var vCloudClient = AppManager.Instance.GetManager<IvCloudClientManager>();

                if (examRecordManager.IfFromRemoteDiagnosis)
                {
                    // The id is null-propagated, so a missing selected record still reaches the
                    // query and is not dereferenced here.
                    var datalist = vCloudClient.Lorvizo.GetAllQCInfosOfReportByRecordId(examRecordManager.SelectedExamRecord?.Id);

                    if (this.DataContext is NewPreviewReportPageViewModel viewModel)
                    {
                        // The command starts hidden so it stays hidden while the await below is
                        // pending and when no rule turns it on.
                        viewModel.ReportQCCommand.IsVisible = false;

                        var id = viewModel.ReportInfo.Id;
                        var result = await vCloudClient.Lorvizo.ReportGetQualityControlDatasById(id);
                        // Without QC jurisdiction, the command shows only when this report already
                        // has QC data. With jurisdiction, the result depends on the account's QC
                        // permission and the report's QC group.
                        if (!vCloudClient.Lorvizo.IfCurrenntAccountHasQualityControlJurisdiction())
                        {
                            if (result.QualityControlDatas.Count > 0)
                            {
                                viewModel.ReportQCCommand.IsVisible = true;
                            }
                            else
                            {
                                viewModel.ReportQCCommand.IsVisible = false;
                            }
                        }
                        else
                        {
                            var qualityControlGroup = datalist.QualityControlGroupDatas;
                            // With jurisdiction but without QC permission, the same has-data rule
                            // as above applies.
                            if (!accountManager.ifHasQCPermission)
                            {
                                if (result.QualityControlDatas.Count > 0)
                                {
                                    viewModel.ReportQCCommand.IsVisible = true;
                                }
                                else
                                {
                                    viewModel.ReportQCCommand.IsVisible = false;
                                }
                            }
                            else if (qualityControlGroup.Count == 0)
                            {
                                viewModel.ReportQCCommand.IsVisible = true;
                            }
                            else
                            {
                                // Only the first group entry is compared. For example, with groups
                                // whose first ReportId equals this report's Id the command shows,
                                // and any other first entry hides it, even if a later entry
                                // matches.
                                if (id == qualityControlGroup[0].ReportId)
                                {
                                    viewModel.ReportQCCommand.IsVisible = true;
                                }
                                else
                                {
                                    viewModel.ReportQCCommand.IsVisible = false;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Outside remote diagnosis the QC score view is hidden, and the QC command
                    // keeps whatever visibility it already had.
                    if (this.DataContext is NewPreviewReportPageViewModel viewModel1)
                    {
                        viewModel1.reportScroreWindowViewModel.IsVisible = false;
                    }
                }

            }
            catch (Exception ex)
            {
                Alsaren.IUS.Common.Log.Logger.WriteLineError($"Report loaded error:{ex}");
            }
        }

        private void selectedQualityType_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the overlay toggles the combo's drop-down, so a second click closes it.
            QualityTypeCombo.IsDropDownOpen = !QualityTypeCombo.IsDropDownOpen;
        }

        private void QualityTypeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Once any item is chosen the overlay is hidden. Nothing in this window shows it
            // again.
            selectedQualityType.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// These handlers run when the box's Focusable value changes, not on each keystroke. The
        /// text is written back only when it differs, which avoids a redundant property set and its
        /// change notification. The handler does nothing unless DataContext is a
        /// ReportQCScoreWindowViewModel.
        /// </summary>
        private void EssentialInformation_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext is ReportQCScoreWindowViewModel viewModel)
            {
                if (viewModel.EssentialInformation != EssentialInformation.Text)
                {
                    viewModel.EssentialInformation = EssentialInformation.Text;
                }
            }
        }

        /// <summary>
        /// This follows the same write-back rule as EssentialInformation, for the description and
        /// measurement field.
        /// </summary>
        private void ReportDescriptionAndMeasurement_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext is ReportQCScoreWindowViewModel viewModel)
            {
                if (viewModel.ReportDescriptionAndMeasurement != ReportDescriptionAndMeasurement.Text)
                {
                    viewModel.ReportDescriptionAndMeasurement = ReportDescriptionAndMeasurement.Text;
                }
            }
        }

        /// <summary>
        /// This follows the same write-back rule, for the ultrasonic prompt field.
        /// </summary>
        private void UltrasonicPrompt_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext is ReportQCScoreWindowViewModel viewModel)
            {
                if (viewModel.UltrasonicPrompt != UltrasonicPrompt.Text)
                {
                    viewModel.UltrasonicPrompt = UltrasonicPrompt.Text;
                }
            }
        }

        /// <summary>
        /// This follows the same write-back rule, for the image-clarity field.
        /// </summary>
        private void TheReportImageIsClear_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext is ReportQCScoreWindowViewModel viewModel)
            {
                if (viewModel.TheReportImageIsClear != TheReportImageIsClear.Text)
                {
                    viewModel.TheReportImageIsClear = TheReportImageIsClear.Text;
                }
            }
        }

        /// <summary>
        /// This follows the same write-back rule, for the free-form Other field.
        /// </summary>
        private void Other_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext is ReportQCScoreWindowViewModel viewModel)
            {
                if (viewModel.Other != Other.Text)
                {
                    viewModel.Other = Other.Text;
                }
            }
        }
    }
}
