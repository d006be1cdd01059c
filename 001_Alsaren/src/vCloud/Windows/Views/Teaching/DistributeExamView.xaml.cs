/*
 * Code-behind for a modal window: after InitializeComponent creates Header, that element is set as
 * the base window's only caption element.
 */
using System.Windows;

namespace vCloud.Windows.Views.Teaching
{
    /// <summary>
    /// Interaction logic for DistributeExamView.xaml
    /// </summary>
    public partial class DistributeExamView : ModalWindow
    {
        public DistributeExamView()
            : base(true, null)
        {
            this.InitializeComponent();
            this.CaptionElements = new[] { this.Header };
        }
    }
}
