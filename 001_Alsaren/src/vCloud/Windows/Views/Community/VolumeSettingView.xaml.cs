/*
 * Displays a volume setting through five dependency properties that a parent can set or bind: a
 * description, a RangeIntOptionViewModel volume, a normal icon, a mute icon and a mute flag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Alsaren.vCloud.Common.Client.Shared.Plugins.System.ViewModels;

namespace vCloud.Windows.Views.Community
{
    public partial class VolumeSettingView : UserControl
    {
        /// <summary>
        /// Description, Volume and both image properties stay null until they are set or bound.
        /// </summary>
        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register("Description", typeof(string), typeof(VolumeSettingView),
                new PropertyMetadata(null));

        public static readonly DependencyProperty VolumeProperty =
            DependencyProperty.Register("Volume", typeof(RangeIntOptionViewModel), typeof(VolumeSettingView),
                new PropertyMetadata(null));

        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(VolumeSettingView),
                new PropertyMetadata(null));

        public static readonly DependencyProperty MuteImageSourceProperty =
            DependencyProperty.Register("MuteImageSource", typeof(ImageSource), typeof(VolumeSettingView),
                new PropertyMetadata(null));

        /// <summary>
        /// IsMute is false when it is not set.
        /// </summary>
        public static readonly DependencyProperty IsMuteProperty =
            DependencyProperty.Register("IsMute", typeof(bool), typeof(VolumeSettingView),
                new PropertyMetadata(false));

        public VolumeSettingView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Each wrapper only calls GetValue or SetValue. WPF bindings and XAML set the dependency
        /// property directly and bypass these accessors, so any logic added here would not run for
        /// bound values.
        /// </summary>
        public ImageSource ImageSource
        {
            get { return (ImageSource)this.GetValue(ImageSourceProperty); }
            set { this.SetValue(ImageSourceProperty, value); }
        }

        public ImageSource MuteImageSource
        {
            get { return (ImageSource)this.GetValue(MuteImageSourceProperty); }
            set { this.SetValue(MuteImageSourceProperty, value); }
        }

        public RangeIntOptionViewModel Volume
        {
            get { return (RangeIntOptionViewModel)this.GetValue(VolumeProperty); }
            set { this.SetValue(VolumeProperty, value); }
        }

        public string Description
        {
            get { return (string)this.GetValue(DescriptionProperty); }
            set { this.SetValue(DescriptionProperty, value); }
        }

        public bool IsMute
        {
            get { return (bool)this.GetValue(IsMuteProperty); }
            set { this.SetValue(IsMuteProperty, value); }
        }
    }
}
