/*
 * A result node that scrolls itself into view when first loaded and again whenever it becomes
 * visible.
 */
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.Results
{
    /// <summary>
    /// Interaction logic for StringValueNodeControl.xaml
    /// </summary>
    public partial class StringValueNodeControl : UserControl
    {
        public StringValueNodeControl()
        {
            InitializeComponent();

            Loaded += OnLoaded;
            IsVisibleChanged += OnIsVisibleChanged;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Unhooks itself, so only the first Loaded scrolls; later appearances rely on the
            // visibility handler.
            Loaded -= OnLoaded;
            BringIntoView();
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
                BringIntoView();
        }
    }
}
