/*
 * Code-behind for a modal window: it loads its XAML, then passes the Header element, which exists
 * only after loading, as the sole caption element.
 */
using System.Windows;

namespace vCloud.Windows.Views.Teaching
{
    /// <summary>
    /// Interaction logic for AddExamPaperView.xaml
    /// </summary>
    public partial class AddExamPaperView : ModalWindow
    {
        public AddExamPaperView()
            : base(true, null)
        {
            this.InitializeComponent();
            this.CaptionElements = new[] { this.Header };
        }
    }
}
