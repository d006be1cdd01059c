/*
 * Code-behind for the results user control; it only builds its visual tree from markup.
 */
using System.Windows.Controls;

namespace vCloud.Windows.Views.Display.CarotidDisplay.Results
{
    public partial class CarotidResultsWindow : UserControl
    {
        public CarotidResultsWindow()
        {
            InitializeComponent();
        }
    }
}
