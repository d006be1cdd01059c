/*
 * Code-behind for a modal window that passes its Header element to the base window's
 * CaptionElements after loading its markup, and closes on cancel.
 */
using vCloud.Windows.Views.Controls;
using System.Windows;


namespace vCloud.Windows.Views.Teaching
{
    ///<summary>
    /// Interaction logic for ApplyJoinClassView.xaml
    ///</summary>
    public partial class ApplyJoinClassView : ModalWindow
    {
        public ApplyJoinClassView() : base(true)
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[] { Header };
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
