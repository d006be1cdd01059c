using System.Windows.Controls;

namespace vCloud.Windows.Views.Community
{
    /// <summary>
    /// Interaction logic for ChatLiveTalkingView.xaml
    /// </summary>
    public partial class ChatLiveTalkingView : UserControl
    {
        /// <summary>
        /// Carries no logic of its own; the view's content is defined entirely by its XAML.
        /// </summary>
        public ChatLiveTalkingView()
        {
            InitializeComponent();
        }
    }
}
