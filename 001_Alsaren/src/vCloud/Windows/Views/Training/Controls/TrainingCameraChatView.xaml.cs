/*
 * Camera-and-chat view with a set-only IsFullScreen switch. Full screen hides ChatView and drops
 * DisplayBorder's edge, and leaving it restores the chat and a one-unit left edge.
 */
namespace vCloud.Windows.Views.Training.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for TrainingCameraChatView.xaml
    /// </summary>
    public partial class TrainingCameraChatView : UserControl
    {
        /// <summary>
        /// There is no getter or backing field, so callers can switch the mode but cannot read
        /// which one is active.
        /// </summary>
        public bool IsFullScreen
        {
            set
            {
                if (value)
                {
                    ChatView.Visibility = Visibility.Collapsed;
                    DisplayBorder.BorderThickness = new Thickness(0);
                }
                else
                {
                    ChatView.Visibility = Visibility.Visible;
                    DisplayBorder.BorderThickness = new Thickness(1, 0, 0, 0);
                }
            }
        }

        public TrainingCameraChatView()
        {
            InitializeComponent();
        }
    }
}
