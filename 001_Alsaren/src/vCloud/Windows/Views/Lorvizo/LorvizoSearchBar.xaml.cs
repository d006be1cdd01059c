/*
 * A search bar user control that exposes one dependency property, FilterCheckBoxVisibility, which
 * defaults to Visible and can be set or bound from XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.Lorvizo
{
    /// <summary>
    /// LorvizoSearchBar.xaml 的交互逻辑
    /// </summary>
    public partial class LorvizoSearchBar : UserControl
    {
        /// <summary>
        /// The registered name is FilterCheckBoxVisibility, matching the wrapper property, and XAML
        /// and bindings resolve by that name, not by the field name.
        /// </summary>
        public static readonly DependencyProperty FilterCheckBoxVisibility1Property =
                                            DependencyProperty.Register("FilterCheckBoxVisibility",
                                               typeof(Visibility), typeof(LorvizoSearchBar),
                                               new PropertyMetadata(Visibility.Visible));


        /// <summary>
        /// WPF sets bound values through SetValue directly, so logic added to this wrapper would
        /// not run for them.
        /// </summary>
        public Visibility FilterCheckBoxVisibility
        {
            set { SetValue(FilterCheckBoxVisibility1Property, value); }
            get { return (Visibility)GetValue(FilterCheckBoxVisibility1Property); }

        }

        public LorvizoSearchBar()
        {
            InitializeComponent();
        }
    }
}
