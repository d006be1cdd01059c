/*
 * A user control whose content and behavior come entirely from its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.Results
{
    /// <summary>
    /// Interaction logic for ResultsWindow.xaml
    /// </summary>
    public partial class ResultsWindow : UserControl
    {
        public ResultsWindow()
        {
            InitializeComponent();
        }
    }
}
