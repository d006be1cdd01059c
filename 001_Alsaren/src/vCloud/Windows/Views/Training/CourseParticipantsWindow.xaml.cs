/*
 * Modal window that lists course participants. Its constructor loads the XAML, registers Header as
 * its caption element and makes the main window its owner.
 */
using System.Windows;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;
using vCloud.Windows.Utilities;
using vCloud.Windows.Views.Controls;

namespace vCloud.Windows.Views.Training
{
    /// <summary>
    /// CourseParticipantsWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CourseParticipantsWindow : ModalWindow
    {
        public CourseParticipantsWindow()
            : base()
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[] { Header };
            Owner = MainWindow.Instance;
        }
    }
}
