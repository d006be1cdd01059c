using System.Windows;
using System.Windows.Controls;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;

namespace vCloud.Windows.Views.Live
{
    /// <summary>
    /// PlayerErrorControl.xaml 的交互逻辑
    /// </summary>
    public partial class PlayerErrorControl : UserControl
    {
        public string ErrorMsg
        {
            get { return (string)GetValue(ErrorMsgProperty); }
            set { SetValue(ErrorMsgProperty, value); }
        }

        /// <summary>
        /// Defaults to an empty string rather than null.
        /// </summary>
        public static readonly DependencyProperty ErrorMsgProperty =
            DependencyProperty.Register("ErrorMsg", typeof(string), typeof(PlayerErrorControl), new PropertyMetadata(string.Empty));

        public PlayerErrorControl()
        {
            InitializeComponent();
        }

        private void OnRetry(object sender, RoutedEventArgs e)
        {
            // Hidden first, and stays hidden even when the DataContext is not a
            // LiveVideoViewModelBase and no retry starts, until the placement's Visibility binding
            // (the player's ErrorText) changes again.
            SetCurrentValue(VisibilityProperty, Visibility.Collapsed);

            if (DataContext is LiveVideoViewModelBase viewModel)
                viewModel.RetryPlay();
        }
    }
}
