/*
 * User control whose code-behind adds only one bindable flag, IsSpeech, registered as a dependency
 * property that defaults to false; its visuals come from the markup loaded in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.Community
{
    /// <summary>
    /// Interaction logic for ChatLivePlayerView.xaml
    /// </summary>
    public partial class ChatLivePlayerView : UserControl
    {
        public bool IsSpeech
        {
            // Bindings and styles set the value through the property system, not this wrapper, so
            // logic added here would not run for them.
            get => (bool) GetValue(IsSpeechProperty);
            set => SetValue(IsSpeechProperty, value);
        }

        public static readonly DependencyProperty IsSpeechProperty =
            DependencyProperty.Register(nameof(IsSpeech), typeof(bool),
                typeof(ChatLivePlayerView),
                new PropertyMetadata(false));
        
        public ChatLivePlayerView()
        {
            InitializeComponent();
        }
    }
}
