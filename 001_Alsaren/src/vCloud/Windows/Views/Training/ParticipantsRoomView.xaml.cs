/*
 * Hosts participant player views and holds the bindable IsMainWindow flag, false by default. Each
 * ParticipantMemberPlayerView reads it from its nearest ancestor of this type to decide when to
 * draw frames.
 */
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.Training
{
    /// <summary>
    /// ParticipantsRoomView.xaml 的交互逻辑
    /// </summary>
    public partial class ParticipantsRoomView : UserControl
    {
        public static readonly DependencyProperty IsMainWindowProperty =
          DependencyProperty.Register(nameof(IsMainWindow), typeof(bool), typeof(ParticipantsRoomView), new PropertyMetadata(false));
        public bool IsMainWindow
        {
            get { return (bool)GetValue(IsMainWindowProperty); }
            set { SetValue(IsMainWindowProperty, value); }
        }
        public ParticipantsRoomView()
        {
            InitializeComponent();
        }
    }
}
