/*
 * Extends ComboBox with bindable properties for a multi-select list: a separate item source, a
 * summary text, a select-all flag, and an optional inner search box with its placeholder and text.
 * The code-behind only stores these values, and the select-all check box handlers write the flag.
 * The code shown does no filtering, selection or summary building of its own.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.Controls
{
    /// <summary>
    /// NewMultiSelectComboBox.xaml 的交互逻辑
    /// </summary>
    public partial class NewMultiSelectComboBox : ComboBox
    {
        /// <summary>
        /// SelectAll follows the select-all check box: CheckBox_OnChecked sets it to true and
        /// CheckBox_OnUnchecked sets it to false. Because it is a dependency property, bindings see
        /// each change.
        /// </summary>
        public static readonly DependencyProperty SelectAllProperty = DependencyProperty.Register(
            "SelectAll", typeof(bool), typeof(NewMultiSelectComboBox), new PropertyMetadata(false, OnSelectAllChanged));

        public static readonly DependencyProperty SummaryTextProperty = DependencyProperty.Register(
            "SummaryText", typeof(string), typeof(NewMultiSelectComboBox), new PropertyMetadata(default(string)));

        /// <summary>
        /// This is kept apart from ComboBox.ItemsSource, and nothing here copies values between the
        /// two.
        /// </summary>
        public static readonly DependencyProperty NewItemsSourceProperty = DependencyProperty.Register(
            "NewItemsSource", typeof(IEnumerable), typeof(NewMultiSelectComboBox), new PropertyMetadata(default(IEnumerable)));

        /// <summary>
        /// Defaults to false, so the inner search box flag is off unless a caller sets it.
        /// </summary>
        public static readonly DependencyProperty IsShowInnnerSearchProperty = DependencyProperty.Register(
            "IsShowInnerSearch", typeof(bool), typeof(NewMultiSelectComboBox), new PropertyMetadata(false));

        public static readonly DependencyProperty SearchPlaceHolderProperty = DependencyProperty.Register(
            "SearchPlaceHolder", typeof(string), typeof(NewMultiSelectComboBox), new PropertyMetadata(null));

        /// <summary>
        /// SearchText has no change callback, so a new value only reaches whatever binds to it.
        /// </summary>
        public static readonly DependencyProperty SearchTextProperty = DependencyProperty.Register(
            "SearchText", typeof(string), typeof(NewMultiSelectComboBox), new PropertyMetadata(default(string)));

        public IEnumerable NewItemsSource
        {
            get => (IEnumerable)GetValue(NewItemsSourceProperty);
            set => SetValue(NewItemsSourceProperty, value);
        }

        public string SummaryText
        {
            get { return (string)GetValue(SummaryTextProperty); }
            set { SetValue(SummaryTextProperty, value); }
        }

        public string SearchPlaceHolder
        {
            get { return (string)GetValue(SearchPlaceHolderProperty); }
            set { SetValue(SearchPlaceHolderProperty, value); }
        }

        public bool SelectAll
        {
            get { return (bool)GetValue(SelectAllProperty); }
            set { SetValue(SelectAllProperty, value); }
        }

        public bool IsShowInnerSearch
        {
            get { return (bool)GetValue(IsShowInnnerSearchProperty); }

            set { SetValue(IsShowInnnerSearchProperty, value); }
        }

        public string SearchText
        {
            get { return (string)GetValue(SearchTextProperty); }
            set { SetValue(SearchTextProperty, value); }
        }

        public NewMultiSelectComboBox()
        {
            InitializeComponent();
        }

        private static void OnSelectAllChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Writing through the CLR wrapper sets the dependency property, so two-way bindings on
        /// SelectAll receive the check box state.
        /// </summary>
        private void CheckBox_OnChecked(object sender, RoutedEventArgs e)
        {
            SelectAll = true;
        }

        private void CheckBox_OnUnchecked(object sender, RoutedEventArgs e)
        {
            SelectAll = false;
        }
    }
}
