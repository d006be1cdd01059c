/*
 * Modal window that shows course details. Its constructor loads the XAML, registers Header as its
 * caption element and makes the main window its owner. When a course-detail view model is
 * attached, the window widens to 670 if that model's submit command is visible.
 */
using System.Windows;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;
using vCloud.Windows.Utilities;
using vCloud.Windows.Views.Controls;

namespace vCloud.Windows.Views.Training
{
    /// <summary>
    /// CourseDetailWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CourseDetailWindow : ModalWindow
    {
        public CourseDetailWindow()
            : base()
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[] { Header };
            Owner = MainWindow.Instance;
        }

        protected override void OnViewModelChanged()
        {
            base.OnViewModelChanged();
            if (ViewModel is CourseDetailPageViewModel viewModel)
            {
                // The width is only ever set here, never reset. If the submit command is hidden,
                // the window keeps the width it already has, which includes a width widened by an
                // earlier view model.
                if (viewModel.SubmitCommand.IsVisible)
                {
                    Width = 670;
                }
            }
        }
    }
}
