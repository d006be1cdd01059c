/*
 * User control for the consultation search bar that exposes one dependency property,
 * FilterCheckBoxVisibility, so its XAML and containing views can set or bind a Visibility value.
 */
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.RemoteDiagnosis
{
    /// <summary>
    /// ConsultationSearchBar.xaml 的交互逻辑
    /// </summary>
    public partial class ConsultationSearchBar : UserControl
    {
        public ConsultationSearchBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// It is registered under the wrapper's own name, so XAML setters and bindings resolve to
        /// it. The default is Visible until something sets Collapsed or Hidden.
        /// </summary>
        public static readonly DependencyProperty FilterCheckBoxVisibility1Property = DependencyProperty.Register(nameof(FilterCheckBoxVisibility), typeof(Visibility), typeof(ConsultationSearchBar), new PropertyMetadata(Visibility.Visible));

        public Visibility FilterCheckBoxVisibility
        {
            get { return (Visibility)GetValue(FilterCheckBoxVisibility1Property); }
            set { SetValue(FilterCheckBoxVisibility1Property, value); }
        }
    }
}
