/*
 * Code-behind for the exams list of an archive panel. When the data context changes it sets
 * IsDicomExamPanel and the description header by the view model's type. When the list selection
 * changes, the IsItemSelected setter enables or disables the active archive panel's end, delete,
 * view and report buttons on the parent window's ArchiveWindowHost, and then stores the value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.ArchiveModule.View.Archive;
using Alsaren.Modules.Dicom.View.ViewModels;

namespace Alsaren.Presentation.Shell.ArchiveModule
{
    /// <summary>
    /// ArchiveWindowExamsPanel.xaml 的交互逻辑
    /// </summary>
    public partial class ArchiveWindowExamsPanel
    {
        /// <summary>
        /// Bindings and direct SetValue calls skip the CLR setter below, so the button updates
        /// happen only when IsItemSelected is assigned in code, as LstExamesSelectionChanged does.
        /// </summary>
        public static readonly DependencyProperty IsItemSelectedProperty =
            DependencyProperty.Register("IsItemSelected", typeof(bool),
                typeof(ArchiveWindowExamsPanel), new PropertyMetadata(false));

        public static readonly DependencyProperty IsDicomExamPanelProperty =
            DependencyProperty.Register("IsDicomExamPanel", typeof(bool),
                typeof(ArchiveWindowExamsPanel), new PropertyMetadata(false));

        public ArchiveWindowExamsPanel()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // A DICOM exams view model gets the "Desc_App" header; any other context, null
            // included, gets "Application".
            if (DataContext is DicomExamsPanelViewModel)
            {
                IsDicomExamPanel = true;
                txtExamDesc.Text = TranslateHelper.Translate("Desc_App", true);
            }
            else
            {
                IsDicomExamPanel = false;
                txtExamDesc.Text = TranslateHelper.Translate("Application", true);
            }
        }

        public bool IsDicomExamPanel
        {
            get { return (bool)GetValue(IsDicomExamPanelProperty); }
            set { SetValue(IsDicomExamPanelProperty, value); }
        }

        public bool IsItemSelected
        {
            get { return (bool)GetValue(IsItemSelectedProperty); }
            set
            {
                // If there is no parent window, host or active panel, the buttons are left alone,
                // but the value is still stored.
                var rootWindow = Utility.GetParentWindow(this) as FrameworkElement;
                if (rootWindow != null)
                {
                    var viewModel = rootWindow.DataContext as ArchiveWindowHost;
                    if (viewModel != null)
                    {
                        if (viewModel.ActiveArchivePanel != null)
                        {
                            viewModel.ActiveArchivePanel.Container.EndExam.IsEnabled = value;
                            // Delete does not follow value: it is enabled only outside the DICOM
                            // panel and only while the exams panel has a selected exam info.
                            viewModel.ActiveArchivePanel.Container.DeleteExam.IsEnabled = !IsDicomExamPanel && viewModel.ActiveArchivePanel.ExamsPanel.SelectedExamInfo != null;
                            viewModel.ActiveArchivePanel.Container.ViewExam.IsEnabled = value;
                            viewModel.ActiveArchivePanel.Container.ShowReport.IsEnabled = value;
                        }
                    }
                }
                SetValue(IsItemSelectedProperty, value);
            }
        }

        private void LstExamesSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection state follows whether the list has a selected item, and a new selection is
            // scrolled into view.
            IsItemSelected = lstExames.SelectedItem != null;
            if (IsItemSelected)
            {
                lstExames.ScrollIntoView(lstExames.SelectedItem);
            }
        }
    }
}
