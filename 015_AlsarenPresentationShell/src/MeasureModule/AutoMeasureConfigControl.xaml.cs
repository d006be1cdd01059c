/*
 * Code-behind for a XAML user control; its constructor only loads the markup through
 * InitializeComponent and it holds no logic of its own.
 */
using System.Windows.Controls;

namespace Alsaren.Presentation.Shell.MeasureModule
{
    /// <summary>
    /// Interaction logic for AutoMeasureConfigControl.xaml
    /// </summary>
    public partial class AutoMeasureConfigControl : UserControl
    {
        public AutoMeasureConfigControl()
        {
            InitializeComponent();
        }
    }
}
