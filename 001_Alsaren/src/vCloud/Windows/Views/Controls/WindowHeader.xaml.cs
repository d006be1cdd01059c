using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using System.Windows;
using System.Windows.Controls;
using vCloud.Windows.Helpers;
using Alsaren.vCloud.Common.Client.Shared.Managers;

namespace vCloud.Windows.Views.Controls
{
    /// <summary>
    /// The window header control component
    /// </summary>
    public partial class WindowHeader : UserControl
    {
        /// <summary>
        /// Gets or sets the state of the max/min button visibility.
        /// </summary>
        public static readonly DependencyProperty MinMaxButtonVisibilityProperty =
            DependencyProperty.Register("MinMaxButtonVisibility", typeof(Visibility), typeof(WindowHeader),
                new PropertyMetadata(Visibility.Collapsed));

        public Visibility MinMaxButtonVisibility
        {
            get { return (Visibility)GetValue(MinMaxButtonVisibilityProperty); }
            set { SetValue(MinMaxButtonVisibilityProperty, value); }
        }

        /// <summary>
        /// Gets or sets the state of the hide button visibility.
        /// </summary>
        public static readonly DependencyProperty HideButtonVisibilityProperty =
            DependencyProperty.Register("HideButtonVisibility", typeof(Visibility), typeof(WindowHeader),
                new PropertyMetadata(Visibility.Collapsed));

        public Visibility HideButtonVisibility
        {
            get { return (Visibility)GetValue(HideButtonVisibilityProperty); }
            set { SetValue(HideButtonVisibilityProperty, value); }
        }

        /// <summary>
        /// 从外部设置TitleArea文本
        /// </summary>
        /// <param name="title">The title.</param>
        public void SetTitleFromOutSide(string title)
        {
            titleArea.Text = title;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowHeader"/> class.
        /// </summary>
        public WindowHeader()
        {
            InitializeComponent();
            // Only OEM builds replace the logo; otherwise the image source set in the markup
            // stays.
            if (OemHelper.IsOemVersion)
            {
                WindowLogo.Source = new System.Windows.Media.Imaging.BitmapImage(OemHelper.WindowLogo);
            }

            // In the cart system version, the buttons are collapsed both on this header and
            // directly on CloseButtonGroup. The header's own values then cannot leave the group's
            // buttons showing.
            if (AppManager.Instance.GetManager<IClientConfigurationManager>().IsCartSystemVersion)
            {
                MinMaxButtonVisibility = Visibility.Collapsed;
                HideButtonVisibility = Visibility.Collapsed;
                CloseButtonGroup.MinMaxButtonVisibility = Visibility.Collapsed;
                CloseButtonGroup.HideButtonVisibility = Visibility.Collapsed;
            }
        }
    }
}
