using System.Windows.Controls;

namespace vCloud.Windows.Views.Teaching
{
    /// <summary>
    /// Interaction logic for AssistantView.xaml
    /// </summary>
    public partial class AssistantView : UserControl
    {
        /// <summary>
        /// This view has no code-behind logic beyond loading its XAML.
        /// </summary>
        public AssistantView()
        {
            this.InitializeComponent();
        }
    }
}
