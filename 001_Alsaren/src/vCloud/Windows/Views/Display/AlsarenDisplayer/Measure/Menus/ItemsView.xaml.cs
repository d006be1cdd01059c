/*
 * Lists measurement items and, when an item is reselected, asks the measure service to reselect
 * the current item.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Infrastructure;
using Alsaren.Modules.MeasureModule;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.Menus
{
    /// <summary>
    /// Interaction logic for ItemsView.xaml
    /// </summary>
    public partial class ItemsView : UserControl
    {
        public ItemsView()
        {
            InitializeComponent();
        }

        private void OnItemReselected(object sender, RoutedEventArgs e)
        {
	        // The service is looked up on every event; if none is registered, the event is
	        // ignored.
	        var _service = ServiceManager.Instance.GetService<IMeasureService>();
			_service?.ReselectCurrentItem();
        }
    }
}
