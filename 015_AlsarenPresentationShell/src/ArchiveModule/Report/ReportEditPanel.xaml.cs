/*
 * Report-editing panel whose IsActivate dependency property brings the patient-info section tab to
 * the front of SectionTabs when it turns true. Setting it to false leaves the tab selection as it
 * is.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Modules.ArchiveModule.View.Reports;
using Alsaren.Modules.ArchiveModule.CustomEventArgs;
using Alsaren.Modules.Dicom.View.ViewModels.Reports;
using Alsaren.Presentation.Controls.Primitives;

namespace Alsaren.Presentation.Shell.ArchiveModule.Report
{
    /// <summary>
    /// Interaction logic for ReportEditPanel.xaml
    /// </summary>
    public partial class ReportEditPanel : UserControl
    {
        /// <summary>
        /// Default is false. The callback fires only when the value actually changes, so setting
        /// true twice in a row selects the tab only once.
        /// </summary>
        public static readonly DependencyProperty IsActivateProperty =
            DependencyProperty.Register("IsActivate", typeof(bool), typeof(ReportEditPanel), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, PropertyChangedCallback));

        public bool IsActivate
        {
            get { return (bool)GetValue(IsActivateProperty); }
            set { SetValue(IsActivateProperty, value); }
        }

        public ReportEditPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Static because dependency property callbacks are registered per type. It forwards to the
        /// instance whose value changed.
        /// </summary>
        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var reportEditPanel = d as ReportEditPanel;
            if (reportEditPanel != null)
            {
                reportEditPanel.OnIsActivatedChanged();
            }
        }

        private void OnIsActivatedChanged()
        {
            //Tab选中第一项
            if (IsActivate)
            {
                this.SectionTabs.SelectedItem = PatientInfoSection;
            }
        }
    }
}
