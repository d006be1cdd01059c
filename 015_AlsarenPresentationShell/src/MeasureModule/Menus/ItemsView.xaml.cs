/*
 * Code-behind for the items menu view; its handler asks the measurement service, looked up from
 * the service manager, to reselect the current measurement item.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Modules.MeasureModule;
using Alsaren.Infrastructure;
namespace Alsaren.Presentation.Shell.MeasureModule.Menus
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

        void OnItemReselected(object sender, RoutedEventArgs e)
        {
            // The service is resolved on each event rather than cached; if none is registered, the
            // event is ignored.
            var measureService = ServiceManager.Instance.GetService<IMeasureService>();
            if (measureService != null)
            {
                measureService.ReselectCurrentItem();
            }
        }
    }
}
