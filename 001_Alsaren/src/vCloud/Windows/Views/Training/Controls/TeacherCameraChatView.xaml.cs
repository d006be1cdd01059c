/*
 * Camera-and-chat view whose write-only IsFullScreen flag switches the layout. True collapses
 * ChatView and removes DisplayBorder's border, and false shows ChatView again with a one-unit left
 * border.
 */
using System.Windows.Controls;
using System.Windows;

namespace vCloud.Windows.Views.Training.Controls
{
    /// <summary>
    /// Interaction logic for TeacherCameraChatView.xaml
    /// </summary>
    public partial class TeacherCameraChatView : UserControl
    {
        /// <summary>
        /// No value is stored, so each set reapplies the matching layout and repeated sets give the
        /// same result.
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
        public TeacherCameraChatView()
        {
            InitializeComponent();
        }
    }
}
