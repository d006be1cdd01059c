/*
 * Quality-control scoring window that copies five text boxes into matching properties of a
 * ReportQCScoreWindowViewModel. Each box's FocusableChanged handler, raised when its Focusable
 * property changes, writes the text to the view model only when it differs. The window starts at
 * the screen origin and, when owned by a NewPreviewReportWindow, moves to an offset from its owner
 * once loaded.
 */
using System.Windows;

using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels;

namespace vCloud.Windows.Views.Lorvizo.Report
{
    /// <summary>
    /// ReportQCWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ReportQCWindow
    {
        public ReportQCWindow()
        {
            InitializeComponent();
            // Default position is the top-left corner of the screen; the Loaded handler may move
            // it.
            Left = 0;
            Top = 0;
        }


        private void ReportQCWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Any other owner type, or no owner, leaves the window at 0,0.
            if (Owner is NewPreviewReportWindow)
            {
                // For an owner at Left 200 and Top 300, this window moves to 250 and 400.
                Left = Owner.Left + 50;
                Top = Owner.Top + 100;
            }
        }

        private void EssentialInformation_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Nothing is written if the DataContext is not a ReportQCScoreWindowViewModel; the
            // four handlers below follow the same pattern.
            if (DataContext is ReportQCScoreWindowViewModel vm)
            {
                // Comparing first means an unchanged text does not set the property again.
                if (vm.EssentialInformation != EssentialInformation.Text)
                {
                    vm.EssentialInformation = EssentialInformation.Text;
                }
            }
        }

        private void ReportDescriptionAndMeasurement_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is ReportQCScoreWindowViewModel vm)
            {
                if (vm.ReportDescriptionAndMeasurement != ReportDescriptionAndMeasurement.Text)
                {
                    vm.ReportDescriptionAndMeasurement = ReportDescriptionAndMeasurement.Text;
                }
            }
        }

        private void UltrasonicPrompt_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is ReportQCScoreWindowViewModel vm)
            {
                if (vm.UltrasonicPrompt != UltrasonicPrompt.Text)
                {
                    vm.UltrasonicPrompt = UltrasonicPrompt.Text;
                }
            }
        }

        private void TheReportImageIsClear_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is ReportQCScoreWindowViewModel vm)
            {
                if (vm.TheReportImageIsClear != TheReportImageIsClear.Text)
                {
                    vm.TheReportImageIsClear = TheReportImageIsClear.Text;
                }
            }
        }

        private void Other_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is ReportQCScoreWindowViewModel vm)
            {
                if (vm.Other != Other.Text)
                {
                    vm.Other = Other.Text;
                }
            }
        }
    }
}
