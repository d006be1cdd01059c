/*
 * Status icon control that exposes an image, a busy flag and a description as dependency
 * properties, so its XAML and its callers can bind them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Alsaren.Presentation.Shell.MainWindow
{
    /// <summary>
    /// StatusIcon.xaml 的交互逻辑
    /// </summary>
    public partial class StatusIcon
    {
        #region Properties
        /// <summary>
        /// IsBusy defaults to false and Description to an empty string. Both are registered with
        /// AffectsMeasure, so a change makes WPF re-measure the control.
        /// </summary>
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register("IsBusy", typeof(bool), typeof(StatusIcon), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure));
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description", typeof(string), typeof(StatusIcon), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsMeasure));
        /// <summary>
        /// Icon reuses Window's Icon property through AddOwner instead of registering a new one, so
        /// it shares that property's identity and default value.
        /// </summary>
        public static readonly DependencyProperty IconProperty = Window.IconProperty.AddOwner(typeof(StatusIcon));

        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }

        #endregion Properties

        #region Constructor

        public StatusIcon()
        {
            InitializeComponent();
        }

        #endregion Constructor
    }
}
