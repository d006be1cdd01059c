using System.Windows;

namespace vCloud.Windows.Views.Community
{
    /// <summary>
    /// Interaction logic for LiveTalkingSenderWindow.xaml
    /// </summary>
    public partial class LiveTalkingSenderWindow
    {
        /// <summary>
        /// Initializes an instance of the <see cref="LiveTalkingSenderWindow"/> class.
        /// </summary>
        public LiveTalkingSenderWindow()
            : base(true, null)
        {
            this.InitializeComponent();

            // Only the header acts as the drag area for this window.
            this.CaptionElements = new FrameworkElement[] { this.Header };
        }
    }
}
