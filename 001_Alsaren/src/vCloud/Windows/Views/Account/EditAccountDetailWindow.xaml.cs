/*
 * Code-behind for a modal account-detail editing window; it loads its XAML and sets Header as the
 * window's caption element.
 */
using System.Windows;

namespace vCloud.Windows.Views.Account
{
    /// <summary>
    /// Interaction logic for EditAccountDetailWindow.xaml
    /// </summary>
    public partial class EditAccountDetailWindow : ModalWindow
    {
        public EditAccountDetailWindow() : base()
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[] { Header };
        }
    }
}
