// Written for the build: the dialog WorkingItemsControl opens over a ConfigItemWindowVM (declared nowhere in the client).
// Its caller sets the view model as DataContext; the window closes when the view model asks.
using System.Windows;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.Config
{
    public partial class ConfigItemWindow
    {
        public ConfigItemWindow()
        {
            InitializeComponent();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            GenerateViewModel(e.NewValue);
        }
    }
}
