/*
 * A ComboBox whose content comes from its XAML part. It adds two dependency properties: a summary
 * string and a second item collection, both null by default. This class never reads or writes them
 * itself, so their values come from bindings or setters elsewhere.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.Controls
{
    /// <summary>
    /// VersionMuitiSelectComboBox.xaml 的交互逻辑
    /// </summary>
    public partial class VersionMuitiSelectComboBox : ComboBox
    {

        /// <summary>
        /// The registered name must match the wrapper property's name for XAML to resolve it.
        /// Bindings call SetValue directly rather than the wrapper, so the wrappers must stay plain
        /// GetValue/SetValue calls.
        /// </summary>
        public static readonly DependencyProperty SummaryVersionTextProperty =
         DependencyProperty.Register("SummaryVersionText", typeof(string), typeof(VersionMuitiSelectComboBox),
     new PropertyMetadata(null));
        public static readonly DependencyProperty NewItemsVersionSourceProperty =
         DependencyProperty.Register("NewItemsVersionSource", typeof(IEnumerable), typeof(VersionMuitiSelectComboBox),
   new PropertyMetadata(null));
        public IEnumerable NewItemsVersionSource
        {
            get => (IEnumerable)GetValue(NewItemsVersionSourceProperty);
            set => SetValue(NewItemsVersionSourceProperty, value);
        }
        public string SummaryVersionText
        {
            get => (string)GetValue(SummaryVersionTextProperty);
            set => SetValue(SummaryVersionTextProperty, value);
        }
        public VersionMuitiSelectComboBox()
        {
            InitializeComponent();

        }
    }
}
