/*
 * Code-behind for a modal window: after loading its markup it passes the Header element to the
 * base window's CaptionElements and closes when cancel is clicked.
 */
using vCloud.Windows.Views.Controls;

namespace vCloud.Windows.Views.Teaching
{
    ///<summary>
    /// Interaction logic for AddExercisesView.xaml
    ///</summary>
    public partial class AddExercisesView : ModalWindow
    {
        public AddExercisesView() : base(true)
        {
            InitializeComponent();

            // Header comes from the markup, so this assignment has to follow InitializeComponent.
            CaptionElements = new System.Windows.FrameworkElement[] { this.Header };
        }

        private void CancelButtonClick(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
