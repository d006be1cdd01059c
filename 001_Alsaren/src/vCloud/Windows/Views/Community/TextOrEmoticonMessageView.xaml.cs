using System.Windows;
using System.Windows.Controls;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;
using vCloud.Windows.Helpers;

namespace vCloud.Windows.Views.Community
{
    /// <summary>
    /// TextOrEmoticonMessageView.xaml 的交互逻辑
    /// </summary>
    public partial class TextOrEmoticonMessageView
    {
        public TextOrEmoticonMessageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the content once per DataContext change; a text view model wins over an emoticon
        /// one, and any other type leaves the grid empty. Previous children are cleared first.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            myGrid.Children.Clear();
            var textMessage = DataContext as ITextMessageViewModel;
            if (textMessage != null)
            {
                var tb = new TextBlock();
                tb.Text = textMessage.Text;
                tb.TextWrapping = TextWrapping.Wrap;
                myGrid.Children.Add(tb);
                return;
            }
            var emoticonMessage = DataContext as IEmoticonMessageViewModel;
            if (emoticonMessage != null)
            {
                var img = new Image();
                img.Source = BitmapSourceHelper.BytesToBitmapSource(emoticonMessage.ImageBytes);
                // Only the width is fixed at 50, so the height follows the image's aspect ratio.
                img.Width = 50;
                myGrid.Children.Add(img);
            }
        }
    }
}
